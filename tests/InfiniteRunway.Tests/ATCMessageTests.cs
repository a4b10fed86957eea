using System;
using System.IO;
using System.Linq;
using Alvatec.InfiniteRunway.ATC;
using RenleLix.Cloud.Multiplayer.Shared;
using Xunit;

namespace InfiniteRunway.Tests
{
    [Collection("ATC")]
    public class ATCMessageTests
    {
        class AviationData : ATCAviationDataManager
        {
            public override bool CanSoftGhost { get { return false; } }
            public override bool CanHardGhost { get { return false; } }

            public override ATCFrequencyDefinition[] GetActiveFrequencies(Coordinate coordinate)
            {
                return new ATCFrequencyDefinition[0];
            }

            public override ATCFrequencyDefinition GetFrequencyDefinition(Guid frequencyID)
            {
                return new ATCFrequencyDefinition { FrequencyID = frequencyID, Name = "San Francisco Ground", Type = ATCEntityType.Ground, IntegerFrequency = 12180 };
            }
        }

        readonly GroundEntity ground;
        readonly AirplaneEntity plane;

        public ATCMessageTests()
        {
            new ATCMessageManager().Initialize();
            ATCAviationDataManager.AviationDataManger = new AviationData();
            var airport = new ATCAirportDefinition { ICAO = "KSFO" };
            airport.Runways.Add(new ATCRunway { HighEndIdentifier = "28L", LowEndIdentifier = "10R" });
            ground = new GroundEntity { ID = Guid.NewGuid(), Name = "San Francisco Ground", AirportDefinition = airport };
            plane = new AirplaneEntity { ID = Guid.NewGuid(), Name = "N123AB", FullSynthetizableName = "November one two three alpha bravo", Type = ATCEntityType.Aircraft };
            ATCUtilities.CurrentAirplaneEntity = plane;
        }

        // The pilot's pushback request with ATIS B, asking for runway 28L (the first runway option).
        AircraftPushbackRequest PushbackRequest()
        {
            var request = plane.GetCurrentMessages(ground).OfType<AircraftPushbackRequest>().Single();
            request.ATISInformation = "B";
            var runwayRequest = request.MessageOptions.Single(x => x.Code == AircraftPushbackRequest.RunwayRequest);
            request.SelectedOptions.Add(runwayRequest);
            request.SelectedOptions.Add(runwayRequest.Children[0]);
            return request;
        }

        [Fact]
        public void PushbackRequestReadsAsTextAndAsSpeech()
        {
            var request = PushbackRequest();

            Assert.Equal("San Francisco Ground, N123AB, ready for pushback with information B, requesting Runway 28L", request.ToString(false));
            Assert.Equal("San Francisco Ground, November one two three alpha bravo, ready for push back with information B, requesting Runway 2 8 Left", request.ToString(true));
        }

        [Fact]
        public void GroundOffersPushbackApprovalFirstThenAcknowledgementsThenTheRest()
        {
            ground.LastReceivedMessage = PushbackRequest();

            var menu = ground.GetCurrentMessages(plane).Select(x => x.GetType()).Take(5);

            Assert.Equal(new[] { typeof(GroundPushbackResponse), typeof(RogerRequest), typeof(WilcoRequest), typeof(UnableRequest), typeof(GroundTaxiResponse) }, menu);
        }

        [Fact]
        public void MessageSurvivesProtobufRoundTripThroughPacketBase()
        {
            var request = PushbackRequest();
            var stream = new MemoryStream();
            Serializer.Serialize<PacketBase>(stream, request);
            stream.Position = 0;

            var copy = Assert.IsType<AircraftPushbackRequest>(Serializer.Deserialize<PacketBase>(stream));

            Assert.IsType<AirplaneEntity>(copy.Emitter);
            Assert.IsType<GroundEntity>(copy.Receiver);
            Assert.Equal(plane.ID, copy.Emitter.ID);
            Assert.Equal("San Francisco Ground, N123AB, ready for pushback with information B, requesting Runway 28L", copy.ToString(false));
        }
    }
}
