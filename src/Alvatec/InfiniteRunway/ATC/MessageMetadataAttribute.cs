/*
 * Attribute tagging a message with the ATC entity types it applies to, a label, and optional
 * choices.
 */
using System;

namespace Alvatec.InfiniteRunway.ATC {
    public class MessageMetadataAttribute : Attribute {
        internal ATCEntityType[] ATCTypes { get; set; }
        public MessageMetadataAttribute(ATCEntityType type) {
            this.ATCTypes = new ATCEntityType[] { type };
        }

        public MessageMetadataAttribute(params ATCEntityType[] types) {
            this.ATCTypes = types;
        }

        public string Label { get; set; }

        /// <summary>
        /// Base GetOptions returns null, so this is false unless a subclass overrides it.
        /// </summary>
        public bool HasOptions => GetOptions() != null;

        public virtual string[] GetOptions() {
            return null;
        }
    }
}
