/*
 * Handles the radar-vectors reply for approach, departure and center. It relabels the ident
 * option, and on the flight strip it clears the vectoring entries and all three approach-clearance
 * flags.
 */
using System;
using Alvatec.Common;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    /// <summary>
    /// Approach Message Request for Radar Vectors Response
    /// </summary>
    [ProtoContract]
    [MessageMetadata(ATCEntityType.Approach, ATCEntityType.Departure, ATCEntityType.Center)]
    public class ApproachRadarVectorsResponse: ATCMessage
    {
        public override void UpdateMessageOptions()
        {
            // Any option that lists the localized IDENT text anywhere in OptionText gets its first
            // text replaced, so the match and the replacement may sit at different indexes.
            Options.ForEach(delegate(MessageOption o)
                                {
                                    if (o.OptionText.Contains(
                                        mlResourcesProxy.Instance.GetString("ML_Approach_IDENT")))
                                    {
                                        o.OptionText[0] =
                                            mlResourcesProxy.Instance.GetString(
                                                "ML_Approach_Responses9");
                                    }
                                });
        }

        internal override void UpdateFlightStrip(ATCFlightStrip flightStrip)
        {
            if (flightStrip == null)
            {
                return;
            }

            // Resets the strip to no vectoring: fixed heading text, choice 0, MaintainSame, and
            // the ILS, GPS and visual clearances all false.
            flightStrip.VectoringHeading = "no change in heading";
            flightStrip.VectoringHeadingSelection = 0;
            flightStrip.VectoringAltitudeChange = AltitudeChange.MaintainSame;
            flightStrip.ClearedILS = false;
            flightStrip.ClearedGPS = false;
            flightStrip.ClearedVisual = false;
        }
    }
}
