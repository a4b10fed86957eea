/*
 * Say-intentions request shared by every listed controller type. UpdateMessageOptions looks for
 * options whose first text is one of two fixed English phrases. It replaces both that text and the
 * option's Model with the matching localized resource, leaving other options untouched.
 */
using System;
using Alvatec.Common;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    /// <summary>
    /// Approach Message Request for Say Intentions
    /// </summary>
    [ProtoContract]
    [MessageMetadata(ATCEntityType.Approach, ATCEntityType.Departure,
        ATCEntityType.Center, ATCEntityType.Clearance,
        ATCEntityType.Ground, ATCEntityType.Tower)]
    public class SayIntentionsRequest: ATCMessage
    {
        public override void UpdateMessageOptions()
        {
            foreach (MessageOption o in Options)
            {
                // Options with no text are skipped before indexing. The match is exact and
                // case-sensitive, so a phrase is replaced only when it appears exactly as written.
                if (o.OptionText.Count > 0 &&
                    (o.OptionText[0].Equals("request missed appoach") ||
                     o.OptionText[0].Equals("Request circle to land")))
                {
                    string resourceId = string.Empty;
                    if (o.OptionText[0].Equals("request missed appoach"))
                    {
                        resourceId = "ML_Approach_AI_MissedApproach";
                    }
                    else if (o.OptionText[0].Equals("Request circle to land"))
                    {
                        resourceId = "ML_Approach_AI_CircleToLand";
                    }

                    o.OptionText[0] =
                        mlResourcesProxy.Instance.GetString(resourceId);
                    o.Model =
                        mlResourcesProxy.Instance.GetString(resourceId);
                }
            }
        }
    }
}
