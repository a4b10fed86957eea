using System;
using System.Collections.Generic;
using System.Linq;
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
        /// The position's messages for the flight picked, none while no flight is.
        /// </summary>
        private void ShowMessages()
        {
            var flight = flightsListBox.SelectedIndex >= 0 ? flights[flightsListBox.SelectedIndex] : null;
            messages = flight != null && WorldEntity != null ? WorldEntity.GetCurrentMessages(flight.Entity) : new MessageBase[0];
            messagesListBox.ItemsSource = messages.Select(m => m.ToString()).ToList();
        }

        private void SendSelectedMessage()
        {
            var index = messagesListBox.SelectedIndex;
            if (index < 0 || index >= messages.Length || flightsListBox.SelectedIndex < 0)
                return;
            var message = messages[index];
            message.Emitter = WorldEntity;
            message.FrequencyEntity = WorldEntity;
            message.Receiver = flights[flightsListBox.SelectedIndex].Entity;
            world.SendMessage(message);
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
            flightsListBox.ItemsSource = flights.Select(a => a.Callsign ?? a.ID.ToString()).ToList();
            ShowMessages();
        }
    }
}
