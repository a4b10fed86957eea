/*
 * Tests the ATC message model: which messages a pilot and a ground controller offer, how a chosen
 * message reads as text and as speech, and that a message survives serialization through its base
 * type. xUnit builds a new instance for each test, so the constructor resets the static message
 * and aviation data managers and the current airplane every time. PushbackRequest builds the
 * filled-in request that several tests start from. The ATC collection keeps these tests from
 * running in parallel with others in that collection, which matters because they share static
 * state.
 */
using System;
using System.IO;
using System.Linq;
using Alvatec.InfiniteRunway;
using Alvatec.InfiniteRunway.ATC;
using RenleLix.Cloud.Multiplayer.Shared;
using Xunit;

namespace InfiniteRunway.Tests
{
    [Collection("ATC")]
    public class ATCMessageTests
    {
        /// <summary>
        /// Stub data source: no ghosting, no active frequencies anywhere, and any frequency ID
        /// resolves to a ground frequency named San Francisco Ground at integer 12180.
        /// </summary>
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

        /// <summary>
        /// Runs before every test, so it also undoes the approach-frequency data source that
        /// HandoffSpellsOutAnAbbreviatedApproachFrequencyOnce installs.
        /// </summary>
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
            // Single fails the test if the plane offers ground no pushback request or more than
            // one.
            var request = plane.GetCurrentMessages(ground).OfType<AircraftPushbackRequest>().Single();
            request.ATISInformation = "B";
            // The runway choice takes two levels, the parent option coded RunwayRequest and then
            // one of its children. Both go into SelectedOptions, parent first.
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
            // The spoken form swaps in FullSynthetizableName and "push back", and reads 28L digit
            // by digit with L as Left.
            Assert.Equal("San Francisco Ground, November one two three alpha bravo, ready for push back with information B, requesting Runway 2 8 Left", request.ToString(true));
        }

        [Fact]
        public void InboundCallGivesDistanceAndBearingFromTheTower()
        {
            // Coordinate takes longitude first and latitude second, as the 37.6 N in the comment
            // below shows.
            var airport = new ATCAirportDefinition { ICAO = "KSFO", Location = new Coordinate(-122.4, 37.6) };
            airport.Runways.Add(new ATCRunway { HighEndIdentifier = "28L", LowEndIdentifier = "10R" });
            var tower = new TowerEntity { ID = Guid.NewGuid(), Name = "San Francisco Tower", AirportDefinition = airport };
            // 0.21 degrees east at 37.6 N: 0.21 * pi / 180 * cos(37.6) * 6371009 m = 18501 m = 9.99 NM,
            // initial bearing 89.9 degrees.
            plane.Location = new Coordinate(-122.19, 37.6);
            // An altitude of 3040 reads as 3,000 feet, and the 9.99 NM distance reads as 10.
            plane.LastPosition = new PositionReport { Altitude = 3040 };
            var inbound = plane.GetCurrentMessages(tower).OfType<AircraftInboundRequest>().Single();
            // The first option is landing, and its first child completes the selection.
            var landing = inbound.MessageOptions[0];
            inbound.SelectedOptions.Add(landing);
            inbound.SelectedOptions.Add(landing.Children[0]);

            Assert.Equal("San Francisco Tower, N123AB is 10 Nautical Miles to the East at 3,000 feet, inbound for landing", inbound.ToString(false));
            Assert.Equal("San Francisco Tower, November one two three alpha bravo is 10 Nautical Miles to the East at 3,000 feet, inbound for Landing", inbound.ToString(true));
        }

        [Fact]
        public void GroundOffersPushbackApprovalFirstThenAcknowledgementsThenTheRest()
        {
            // Setting the pilot's pushback request as the last message ground received puts the
            // approval response at the head of ground's menu.
            ground.LastReceivedMessage = PushbackRequest();

            // Only the first five entries are compared, so anything after them may change freely.
            var menu = ground.GetCurrentMessages(plane).Select(x => x.GetType()).Take(5);

            Assert.Equal(new[] { typeof(GroundPushbackResponse), typeof(RogerRequest), typeof(WilcoRequest), typeof(UnableRequest), typeof(GroundTaxiResponse) }, menu);
        }

        [Fact]
        public void PilotMiscMessagesOfferTheirOwnPhrasesBeforeTheCourtesyOnes()
        {
            var misc = plane.GetCurrentMessages(ground).OfType<AircraftMiscMessageRequest>().Single();

            Assert.Equal(new[] { "Excellent Service, Thanks!", "Back with you", "Thank you" }, misc.MessageOptions.Take(3).Select(x => x.Label));
        }

        /// <summary>
        /// Derives from the stub so that only the active frequencies differ: a single approach
        /// frequency at 13510.
        /// </summary>
        class AviationDataWithApproach : AviationData
        {
            public override ATCFrequencyDefinition[] GetActiveFrequencies(Coordinate coordinate)
            {
                return new[] { new ATCFrequencyDefinition { FrequencyID = Guid.NewGuid(), Name = "NorCal Appr", Type = ATCEntityType.Approach, IntegerFrequency = 13510 } };
            }
        }

        [Fact]
        public void HandoffSpellsOutAnAbbreviatedApproachFrequencyOnce()
        {
            // Replaces the static data source for this test only, and the next constructor run
            // puts the stub back.
            ATCAviationDataManager.AviationDataManger = new AviationDataWithApproach();

            var handoff = ground.GetCurrentMessages(plane).OfType<ContactOtherFrequencyRequest>().Single();

            // "NorCal Appr" must become "Norcal Approach". The frequency 13510 / 100 = 135.1 is
            // formatted "#0.00" as 135.10, in the same culture as the label.
            Assert.Equal("Norcal Approach on " + (13510 / 100f).ToString("#0.00"), handoff.MessageOptions[0].Label);
        }

        [Fact]
        public void MessageSurvivesProtobufRoundTripThroughPacketBase()
        {
            var request = PushbackRequest();
            var stream = new MemoryStream();
            // Both ends are typed as PacketBase, so the concrete message type and the emitter and
            // receiver entity subtypes can only come from what the stream carries.
            Serializer.Serialize<PacketBase>(stream, request);
            // Rewinds the stream, since reading starts from its current position.
            stream.Position = 0;

            var copy = Assert.IsType<AircraftPushbackRequest>(Serializer.Deserialize<PacketBase>(stream));

            Assert.IsType<AirplaneEntity>(copy.Emitter);
            Assert.IsType<GroundEntity>(copy.Receiver);
            Assert.Equal(plane.ID, copy.Emitter.ID);
            // The same text after the round trip shows that the ATIS letter and both selected
            // options survived.
            Assert.Equal("San Francisco Ground, N123AB, ready for pushback with information B, requesting Runway 28L", copy.ToString(false));
        }
    }
}
