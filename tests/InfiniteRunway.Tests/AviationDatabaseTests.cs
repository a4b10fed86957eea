/*
 * Builds airport and airspace records with protobuf-net and checks that they come back, once
 * through a database stream assembled by hand and looked up by id, and twice through plain
 * serialize-and-deserialize round trips.
 */
using System.IO;
using Alvatec.Framework;
using Alvatec.InfiniteRunway;
using Xunit;

namespace InfiniteRunway.Tests
{
    public class AviationDatabaseTests
    {
        [Fact]
        public void AirportRecordIsReadByItsIdFromTheRecordSectionOfItsTopBits()
        {
            var record = new MemoryStream();
            ProtoBuf.Serializer.Serialize(record, new AirportDefinition { ICAO = "LSZH", Name = "Zurich" });
            byte[] bytes = record.ToArray();

            // Header: 11 sections (only section 10, the airports, is used), then the array area.
            var file = new MemoryStream();
            var writer = new BinaryWriter(file);
            // 96 bytes: the 4-byte section count, eleven 8-byte section offsets and the 8-byte
            // array-area offset, so the section data starts right after the header.
            long table = 4 + 11 * 8 + 8;
            writer.Write(11);
            for (int i = 0; i < 11; i++)
                writer.Write(table);
            writer.Write(table + 64);
            // The section: two records, the first empty, the second the airport.
            writer.Write(2);
            // Record offsets count from the section's start. The 4-byte count and two 8-byte
            // offsets put the first record at 20, and that record's 4-byte zero length puts the
            // second at 24.
            writer.Write(4L + 16);
            writer.Write(4L + 16 + 4);
            writer.Write(0);
            writer.Write(bytes.Length);
            writer.Write(bytes);
            writer.Flush();

            var database = new DatabaseFilesystem(file);
            // The top bits 0xA pick section 10 and the low bits pick record 1, the airport.
            // 0xA0000002 asks for a third record, which this section lacks, so it gives null.
            AirportDefinition airport = AirportDefinition.GetById(database, 0xA0000001);

            Assert.Equal("LSZH", airport.ICAO);
            // The record was written without an Id, so this value comes from the lookup.
            Assert.Equal(0xA0000001u, airport.Id);
            Assert.Null(AirportDefinition.GetById(database, 0xA0000002));
        }

        // A record holds each frequency twice, in thousandths and in MHz; the MHz value, read last, gives 128.010 back.
        [Fact]
        public void AnAirportRecordsFrequencyIsReadAsStored()
        {
            var airport = new AirportDefinition { ICAO = "LSZH", Name = "Zurich" };
            airport.Frequencies.Add(new Frequency(128010, FrequencyType.Tower, "Zurich Tower"));
            var record = new MemoryStream();
            ProtoBuf.Serializer.Serialize(record, airport);
            // Rewound so the read starts at the record's first byte.
            record.Position = 0;

            Assert.Equal(128010, ProtoBuf.Serializer.Deserialize<AirportDefinition>(record).Frequencies[0].IntegerFrequency);
        }

        // An airspace record keeps its outline's drawing steps, each of its own kind.
        [Fact]
        public void AnAirspaceRecordsOutlineIsReadAsStored()
        {
            var airspace = new Airspace { Name = "Schiphol CTR" };
            airspace.Commands.Add(new PointCommand { Location = new Coordinate(4.7, 52.3) });
            airspace.Commands.Add(new CircleCommand { Center = new Coordinate(4.8, 52.3), Radius = 5 });
            var record = new MemoryStream();
            ProtoBuf.Serializer.Serialize(record, airspace);
            record.Position = 0;

            var commands = ProtoBuf.Serializer.Deserialize<Airspace>(record).Commands;
            Assert.Equal(4.7, Assert.IsType<PointCommand>(commands[0]).Location.Longitude, 6);
            Assert.Equal(5, Assert.IsType<CircleCommand>(commands[1]).Radius);
        }
    }
}
