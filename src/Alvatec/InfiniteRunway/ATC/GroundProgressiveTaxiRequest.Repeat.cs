/*
 * Progressive-taxi request for ground and tower with CurrentAircraftController visibility.
 * UpdateMessageOptions fills slots 2 and 3 with one runway choice per airport runway-taxiway pair,
 * or removes both slots when the airport has none.
 */
using System;
using Alvatec.Common;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    /// <summary>
    /// Ground Message Request for Progressive Taxi
    /// </summary>
    [ProtoContract]
    [MessageMetadata(ATCEntityType.Ground, ATCEntityType.Tower)]
    public class GroundProgressiveTaxiRequest: ATCMessage
    {
        public const string ExpectProgressive = "1";
        public const string TurnLeft = "2";
        public const string TurnRight = "3";
        public const string ContinueAhead = "4";
        public const string Make180 = "5";
        public const string ContinueAtDiscretion = "6";
        public const string CrossRunway = "7";
        public const string AlreadyClearedToCross = "8";
        public const string FollowAircraftAhead = "9";

        public override MessageVisibilitySelection Visibility
        {
            get
            {
                return MessageVisibilitySelection.CurrentAircraftController;
            }
        }

        public override void UpdateMessageOptions()
        {
            int index = 0;

            if (Airport.RunwayTaxiways.Count > 0)
            {
                Airport.RunwayTaxiways.
                    ForEach(delegate(string runwayTaxiway)
                            {
                                // Only the part before the first HyphenJoin separator is used,
                                // labelled with the localized runway word.
                                string[] split =
                                    runwayTaxiway.Split(Option.HyphenJoin);

                                // Texts are appended, but identifiers and selection indexes are
                                // inserted at the front, so they run in reverse order. For
                                // example, pairs A then B give texts [..., Runway A, Runway B],
                                // identifiers [Runway B, Runway A, ...] and indexes [1, 0, ...].
                                Options[2].OptionText.Add(
                                    mlResourcesProxy.Instance.GetString(RunwayConstants.Runway) +
                                    " " + split[0]);
                                Options[3].OptionText.Add(
                                    mlResourcesProxy.Instance.GetString(RunwayConstants.Runway) +
                                    " " + split[0]);

                                Options[2].Identifiers.Insert(0,
                                                              mlResourcesProxy.Instance.GetString(RunwayConstants.Runway) +
                                                              " " + split[0]);
                                Options[3].Identifiers.Insert(0,
                                                              mlResourcesProxy.Instance.GetString(RunwayConstants.Runway) +
                                                              " " + split[0]);

                                Options[2].IdentifierSelectionIndex.Insert(0,
                                                                           index);
                                Options[3].IdentifierSelectionIndex.Insert(0,
                                                                           index);
                                index++;
                            });
            }
            else
            {
                // Slots 2 and 3 are dropped by removing index 2 twice, because after the first
                // removal the former slot 3 sits at index 2.
                if (Options.Contains(Options[2]))
                {
                    Options.RemoveAt(2);
                }
                if (Options.Contains(Options[2]))
                {
                    Options.RemoveAt(2);
                }
            }

        }

    }
}
