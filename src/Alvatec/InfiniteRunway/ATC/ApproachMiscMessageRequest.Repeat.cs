using System.Linq;
using Alvatec.Common;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    /// <summary>
    /// Approach Message Request for miscellaneous message
    /// </summary>
    [MessageMetadata(ATCEntityType.Approach, ATCEntityType.Departure, ATCEntityType.Center)]
    public class ApproachMiscMessageRequest: MiscMessageRequest
    {
        /// <summary>
        /// The base options are built first; the type option is then put at the front, which shifts
        /// every base option one place down.
        /// </summary>
        public override void UpdateMessageOptions()
        {
            base.UpdateMessageOptions();
            
            Options.Insert(0,
                AtcOptionsLibrary.MiscellaneousMessageTypeOption2);

            // The unknown-message option is added only when no option can open the message, at
            // index 2 after the insert above.
            if (Options.All(o => !o.IsOpeningOption))
            {
                Options.Insert(2, AtcOptionsLibrary.UnknownMessageOption);
            }

            // Selection is reset to the first message type after the option list is rebuilt.
            Options[0].Selected = 0;
        }
    }
}
