using System;
using Alvatec.InfiniteRunway.ATC;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// A message added to the message list: its kind, the entity it is from, its text, summary
    /// and address.
    /// </summary>
    public class MessageListUpdatedEventArgs : EventArgs
    {
        public int MessageType { get; set; }
        public WorldEntity Entity { get; set; }
        public string Description { get; set; }
        public string Name { get; set; }
        public string Address { get; set; }
    }
}
