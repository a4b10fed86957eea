/*
 * Plain message type whose reply options are the base defaults.
 */
namespace Alvatec.InfiniteRunway.ATC
{
    public class ControllerRatingRequest : ATCMessage
	{

		public ControllerRatingRequest()
		{
		}
        public override void UpdateMessageOptions()
        {
            UpdateDefaultMessageOptions();
        }

	}

}
