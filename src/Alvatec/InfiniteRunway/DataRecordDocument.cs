using System.Collections.Generic;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// A flight recording with the recordings filed under it.
    /// </summary>
    public class DataRecordDocument
    {
        public string Name { get; set; }

        public DataRecord Document { get; set; } = new DataRecord();

        public List<DataRecordDocument> DataRecordDocuments { get; } = new List<DataRecordDocument>();
    }
}
