/*
 * Builds the aircraft-side misc menu in a fixed order: the default options from the base, then the
 * four shared misc entries, then a QUESTION entry last.
 */
namespace Alvatec.InfiniteRunway.ATC
{
    [MessageMetadata(new ATCEntityType[] { ATCEntityType.Ground, ATCEntityType.Tower, ATCEntityType.Center, ATCEntityType.Approach, ATCEntityType.Departure })]
    public class AircraftMiscMessageRequest : MiscMessageRequest
	{

        public AircraftMiscMessageRequest()
            : base()
		{
        }

        public override void UpdateMessageOptions()
        {
            base.UpdateMessageOptions();

            AddATCSideMiscMessages(Options);

            Options.Add(new MessageOption("I have a question!", "QUESTION"));

        }
    }

}
