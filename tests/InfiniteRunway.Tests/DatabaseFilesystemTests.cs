using System;
using System.IO;
using System.Linq;
using Alvatec.Framework;
using ProtoBuf;
using Xunit;

namespace InfiniteRunway.Tests
{
    public class DatabaseFilesystemTests
    {
        [ProtoContract]
        public class Info
        {
            [ProtoMember(1)] public int MinLevel { get; set; }
            [ProtoMember(2)] public string Name { get; set; }
        }

        [Fact]
        public void FilesAndNameTablesWrittenByTheFactoryReadBack()
        {
            string path = Path.Combine(Path.GetTempPath(), "db_" + Guid.NewGuid().ToString("N"), "aviation.db");
            // The reader's type sets up SQLite for the process, the factory's does not.
            var database = new DatabaseFilesystem();
            try
            {
                using (var factory = new DatabaseFilesystem.DatabaseFactory(path, true))
                {
                    factory.AddFile("plain", new Info { MinLevel = 4, Name = "EGLL" });
                    // Compressed: a 4-byte length, then one LZ4 block.
                    factory.AddFile("packed", new Info { MinLevel = 7, Name = new string('x', 500) }, true);
                    factory.AddNameLocationTable("airports", new[] { "KSFO", "EGLL", "LFPG" });
                    // A file added again under its name replaces the one added before.
                    factory.AddFile("again", new Info { MinLevel = 4 });
                    factory.AddFile("again", new Info { MinLevel = 5 });
                }

                using (database)
                {
                    database.Open(path);
                    Info plain = database.ReadFile<Info>("plain");
                    Assert.Equal(4, plain.MinLevel);
                    Assert.Equal("EGLL", plain.Name);
                    Info packed = database.ReadFile<Info>("packed", true);
                    Assert.Equal(7, packed.MinLevel);
                    Assert.Equal(500, packed.Name.Length);
                    Assert.Equal(5, database.ReadFile<Info>("again").MinLevel);
                    // Ids are 0-based row numbers; names match without case.
                    Assert.Equal(1, database.GetIdForName("airports", "egll"));
                    Assert.Equal("LFPG", database.GetNameFromId("airports", 2));
                    Assert.Equal(-1, database.GetIdForName("airports", "KJFK"));
                    // Counted again on each pooled connection, and once more on the first.
                    for (int i = 0; i <= DatabaseFilesystem.MAX_CONCURRENCY; i++)
                        Assert.Equal(3, database.CountAllItems("airports"));
                }
            }
            finally
            {
                Directory.Delete(Path.GetDirectoryName(path), true);
            }
        }

        // A database of a names table and an items array holding one item named after each name.
        static string WriteNamedItems(params string[] names)
        {
            string path = Path.Combine(Path.GetTempPath(), "db_" + Guid.NewGuid().ToString("N"), "aviation.db");
            using (var factory = new DatabaseFilesystem.DatabaseFactory(path, true))
            {
                factory.AddNameLocationTable("names", names);
                factory.AddArray("items", names.Select(n => Alvatec.Framework.Serializer.CreatePBFArray(new Info { Name = n }, false)).ToArray());
            }
            return path;
        }

        // The names' rows and the items' rows go together: the second name is the second item.
        [Fact]
        public void AnItemLookedUpByNameIsTheArrayRowOfThatName()
        {
            var database = new DatabaseFilesystem();
            string path = WriteNamedItems("KSFO", "EGLL");
            try
            {
                using (database)
                {
                    database.Open(path);
                    Assert.Equal("EGLL", database.GetItemFromNameAndArray<Info>("names", "items", "EGLL").Name);
                }
            }
            finally
            {
                Directory.Delete(Path.GetDirectoryName(path), true);
            }
        }

        // As many searches as read connections (here one) still read their items.
        [Fact]
        public void ASearchFinishesWhenEachReadConnectionIsTaken()
        {
            var database = new DatabaseFilesystem();
            string path = WriteNamedItems("EGLL");
            try
            {
                int concurrency = DatabaseFilesystem.MAX_CONCURRENCY;
                DatabaseFilesystem.MAX_CONCURRENCY = 1;
                try { database.Open(path); } finally { DatabaseFilesystem.MAX_CONCURRENCY = concurrency; }
                var results = new System.Collections.Generic.List<Info>();
                Assert.True(System.Threading.Tasks.Task.Run(() => database.GetItemsFromSearch("names", "items", "GL", results)).Wait(10000));
                Assert.Equal("EGLL", results[0].Name);
                database.Dispose();
            }
            finally
            {
                Directory.Delete(Path.GetDirectoryName(path), true);
            }
        }
    }
}
