/*
 * Message marked Obsolete, so references to it are flagged; it has no MessageMetadata attribute,
 * reports Public visibility and keeps base option building.
 */
using System;

namespace Alvatec.InfiniteRunway.ATC
{
    [Obsolete]
    public class TowerInboundResponse : ATCMessage
    {
        public TowerInboundResponse() : base()
        {

        }

        public override MessageVisibilitySelection Visibility
        {
            get { return MessageVisibilitySelection.Public; }
        }

        public override void UpdateMessageOptions()
        {
            base.UpdateMessageOptions();
        }
    }
}
