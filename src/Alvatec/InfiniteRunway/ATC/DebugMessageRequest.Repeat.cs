/*
 * Message type with no fields of its own; it fills its reply options from the base defaults.
 */
namespace Alvatec.InfiniteRunway.ATC
{
    [MessageMetadata(new ATCEntityType[] { ATCEntityType.Tower, ATCEntityType.Approach, ATCEntityType.Center, ATCEntityType.Departure })]
    public class DebugMessageRequest : ATCMessage
	{

        public DebugMessageRequest() : base()
        {

        }

        public override void UpdateMessageOptions()
        {
            UpdateDefaultMessageOptions();
        }

    }

}
