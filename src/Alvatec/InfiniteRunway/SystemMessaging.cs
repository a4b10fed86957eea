using System;
using System.Collections.Generic;
using System.Threading;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// The messages the game shows the player for a while (alerts of the systems, the session's
    /// notices): each gets an id, by which it can be taken down before its time ends.
    /// </summary>
    public static partial class SystemMessaging
    {
        public class SystemMessage
        {
            public int ID { get; set; }
            public string Text { get; set; }
            public DateTime Expires { get; set; }
            public MessageType Type { get; set; }
        }

        private static readonly List<SystemMessage> messages = new List<SystemMessage>();

        static SystemMessaging()
        {
            MessageDeleted += (s, e) => { lock (messages) messages.RemoveAll(x => x.ID == e.MessageID); };
        }

        public static int Send(string text, TimeSpan duration, MessageType type)
        {
            int id = Interlocked.Increment(ref messageID);
            lock (messages)
                messages.Add(new SystemMessage { ID = id, Text = text, Expires = DateTime.UtcNow + duration, Type = type });
            NewMessage?.Invoke(null, new MessageEventArgs { MessageID = id, Message = text, Severity = type, Timeout = duration });
            return id;
        }

        /// <summary>
        /// The oldest message of that type still showing, or null.
        /// </summary>
        public static SystemMessage GetFirstMessageByType(MessageType type)
        {
            lock (messages)
                return messages.Find(x => x.Type == type && x.Expires > DateTime.UtcNow);
        }
    }
}
