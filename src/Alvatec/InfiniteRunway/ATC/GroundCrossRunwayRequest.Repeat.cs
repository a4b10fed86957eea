/*
 * Cross-runway request for ground and tower with CurrentAircraftController visibility.
 * UpdateMessageOptions appends one option per airport crossing runway. Each option is labelled
 * with the localized runway word, a space and the id, and it also passes the bare id as its second
 * argument.
 */
using Alvatec.Common;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    /// <summary>
    /// Ground Message Request for Cross Runway
    /// </summary>
    [ProtoContract]
    [MessageMetadata(ATCEntityType.Ground, ATCEntityType.Tower)]
    public class GroundCrossRunwayRequest: ATCMessage
    {
        public const string Expedite = "4";
        public const string AlreadyInstructed = "5";

        public override MessageVisibilitySelection Visibility
        {
            get
            {
                return MessageVisibilitySelection.CurrentAircraftController;
            }
        }

        public override void UpdateMessageOptions()
        {
            // An airport with no crossing runways adds nothing, which leaves only the base
            // options.
            Airport.CrossingRunways.ForEach(
                delegate(string runwayId)
                {
                    Options.Add(
                        new MessageOption(mlResourcesProxy.Instance.GetString(RunwayConstants.Runway)
                              + " " + runwayId, runwayId, true));
                });
        }
    }
}
