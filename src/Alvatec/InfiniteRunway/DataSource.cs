using System.IO;
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// A kind of record of the aviation database. Each kind has a static GetById(DatabaseFilesystem,
    /// uint) that reads one record by its id.
    /// </summary>
    public abstract class DataSource
    {
        /// <summary>
        /// The record of that id, or null when the database has none.
        /// </summary>
        protected static T ReadRecord<T>(DatabaseFilesystem dataSource, uint id) where T : DataSource
        {
            byte[] record = dataSource.ReadRecord(id);
            return record == null ? null : ProtoBuf.Serializer.Deserialize<T>(new MemoryStream(record));
        }
    }
}
