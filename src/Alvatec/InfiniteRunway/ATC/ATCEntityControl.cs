using System;
using System.Collections.Generic;
using System.Linq;
using Alvatec.InfiniteRunway.UI;
using Microsoft.Xna.Framework.Graphics;
using RenleLix.Cloud.Multiplayer.Shared;

namespace Alvatec.InfiniteRunway.ATC
{
    /// <summary>
    /// The panel of one controller position (tower, ground, approach...) that the map is told of:
    /// the session's flights by callsign, and for the flight picked the messages the position has
    /// for it; tapping one sends it to the flight.
    /// </summary>
    public class ATCEntityControl : ATCEntityControlBase
    {
        private readonly NetworkedATCWorld world;
        private readonly ListBox flightsListBox = new ListBox();
        private readonly ListBox messagesListBox = new ListBox();
        private List<NetworkedAircraft> flights = new List<NetworkedAircraft>();
        private MessageBase[] messages = new MessageBase[0];

        public ATCEntityControl(NetworkedATCWorld world, string id, ATCEntityType type, string name, string callsign, Texture2D image, Coordinate location, bool selected, bool madeMistakes)
        {
            ID = id;
            Name = name;
            this.world = world;
            WorldEntity = world.ATCJobBoard.Jobs.Find(job => job.ZonedFrequency == id)?.Entity;
            ColumnDefinitions.Add(new ColumnDefinition());
            ColumnDefinitions.Add(new ColumnDefinition());
            AddChild(0, 0, flightsListBox);
            AddChild(1, 0, messagesListBox);
            flightsListBox.SelectedIndexChanged += (sender, e) => ShowMessages();
            messagesListBox.ItemTapped += (sender, e) => SendSelectedMessage();
        }

        /// <summary>
        /// The position's messages for the flight picked (none while no flight is), as the message
        /// manager makes them for the position's kind.
        /// </summary>
        private void ShowMessages()
        {
            var flight = flightsListBox.SelectedIndex >= 0 ? flights[flightsListBox.SelectedIndex] : null;
            MessageClass kind = null;
            if (flight == null || WorldEntity == null || !ATCMessageManager.Instance.ATCMessagesByState.TryGetValue(WorldEntity.Type, out kind))
                messages = new MessageBase[0];
            else
                messages = kind.Messages.Select(m => Whole(m, flight.Entity)).Where(m => m != null).ToArray();
            Show(messagesListBox, messages.Select(m => m.ToString()));
        }

        /// <summary>
        /// The message to the flight when it is whole as it stands (no option left to pick), else
        /// null; so is one whose options need what this session has not given (the aviation data's
        /// frequencies, the session's controller rules).
        /// </summary>
        private MessageBase Whole(MessageBase prototype, WorldEntity flight)
        {
            var message = (MessageBase)Activator.CreateInstance(prototype.GetType());
            message.Emitter = WorldEntity;
            message.FrequencyEntity = WorldEntity;
            message.Receiver = flight;
            try
            {
                message.UpdateMessageOptions();
                return message.MessageOptions.Count == 0 && message.ToString() != null ? message : null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private void SendSelectedMessage()
        {
            var index = messagesListBox.SelectedIndex;
            if (index < 0 || index >= messages.Length)
                return;
            world.SendMessage(messages[index]);
        }

        /// <summary>
        /// The flights the session has told of (its aircraft with who and where they are).
        /// </summary>
        public override void Update(float p)
        {
            base.Update(p);
            var current = world.NetworkedAircraft.Where(a => a.IsDataComplete).ToList();
            if (current.SequenceEqual(flights))
                return;
            flights = current;
            Show(flightsListBox, flights.Select(a => a.Callsign ?? a.ID.ToString()));
            ShowMessages();
        }

        private static void Show(ListBox list, IEnumerable<string> rows)
        {
            list.Items.Clear();
            foreach (var row in rows)
                list.Items.Add(new ListBoxItem { Text = row });
        }
    }
}
