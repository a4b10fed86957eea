using System;
using System.Collections.Generic;
using System.Timers;
using Alvatec.Framework;
using Alvatec.InfiniteRunway.ATC;
using Alvatec.InfiniteRunway.Core;
using RenleLix.Cloud.Multiplayer.Shared;
using Control = Alvatec.InfiniteRunway.UIControl;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
    public partial class MessageEntriesListBox : FlowLayoutControl
    {
        /// <summary>
        /// A comparer that never reports two keys as equal: equal keys compare as 1. This lets a
        /// sorted collection keep duplicate keys, but the same key cannot then be found or removed
        /// by lookup.
        /// </summary>
        public class DuplicateKeyComparer<TKey> : IComparer<TKey> where TKey : IComparable
        {
            public DuplicateKeyComparer() { }

            public int Compare(TKey x, TKey y)
            {
                int result = x.CompareTo(y);
                // When keys are equal, x is placed after y. This breaks symmetry, so use it only
                // for inserting, never for searching.
                return result == 0 ? 1 : result;
            }
        }

        private static ATCMessagingItemButtonCache cache;
        int SelectedIndex;
        object SelectedItem;
        NetworkedATCWorld world;
        List<SelectionEntry> entries = new List<SelectionEntry>();
        ATCSelectionStage currentStage = ATCSelectionStage.None;
        protected MessageBase currentMessage;
        protected List<MessageOptionSelectionEntry> fullMessageOptions;
        protected List<MessageOption> currentMessageOptions;
        protected ATCSelectionStage defaultStage;
        protected int listFont;

        Timer messageRateTimer;
        int rateLimitBucket = 0;

        protected WorldEntity currentEntity = null;
        WorldEntity currentTunedEntity = null;
        public static ATCMessagingItemButtonCache Cache
        {
            set
            {
                cache = value;
            }
        }
        protected bool isOnGround = true;
        bool initialFrequencySet = false;
        int lastAutoSwitchMessageID = 0;

        /// <summary>
        /// When a new world is assigned, handlers are moved off the old one so events do not fire
        /// twice. A null value throws on the subscribe.
        /// </summary>
        public NetworkedATCWorld World
        {
            get { return world; }
            set
            {
                if (world != null)
                {
                    world.MessageReceived -= World_MessageReceived;
                    world.ConnectionEstablished -= WorldConnectionEstablished;
                }
                world = value;
                world.MessageReceived += World_MessageReceived;
                world.ConnectionEstablished += WorldConnectionEstablished;
            }
        }

        private Color transparentBackground = new Color(0, 0, 0, 22);

        public List<SelectionEntry> Entries
        {
            set
            {
                entries = value;
            }
        }

        public ATCSelectionStage CurrentStage
        {
            set
            {
                // Changing the stage also resets listFont to 1 and defaultStage to None.
                currentStage = value;
                listFont = 1;
                defaultStage = ATCSelectionStage.None;
            }
        }

        public virtual WorldEntity CurrentEntity
        {
            get { return currentEntity; }
            set
            {
                currentEntity = value;
                UpdateEntry();
            }
        }

        public WorldEntity CurrentTunedEntity
        {
            set
            {
                currentTunedEntity = value;
            }
        }

        int headerfont = 1;
        int subTextFont = 1;

        bool headerInitialized = false;
        bool shouldUpdateList = false;
        FrequencyInfo[] currentFrequencies;

        public static event EventHandler<MessageListUpdatedEventArgs> GlobalMessageListUpdated;
        public event EventHandler<MessageListUpdatedEventArgs> MessageListUpdated;
        public event EventHandler MessageSent;

        public MessageEntriesListBox()
        {
            UpdateOnPause = false;

            IsHitTestVisible = true;
            IsHitTestVisible = true;

            //define events
            InitializeEvents();

            messageRateTimer = new Timer(1000);
            messageRateTimer.Elapsed += messageRateTimer_Elapsed;
            messageRateTimer.Start();
        }

        /// <summary>
        /// Each tick removes one token from the send bucket and never lets it go below zero.
        /// SendMessageInternal adds one token per attempt and refuses once five are held.
        /// </summary>
        private void messageRateTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (rateLimitBucket - 1 < 0)
            {
                rateLimitBucket = 0;
            }
            else
            {
                rateLimitBucket--;
            }
        }

        /// <summary>
        /// Unsubscribe before disposing so the world does not keep this control alive or call it
        /// after disposal. Setting CurrentAirport to null triggers one more UpdateList.
        /// </summary>
        public override void Dispose()
        {
            if (world != null)
            {
                world.MessageReceived -= World_MessageReceived;
                world.ConnectionEstablished -= WorldConnectionEstablished;
            }
            CurrentAirport = null;
            messageRateTimer.Dispose();
            base.Dispose();
        }

        private void WorldConnectionEstablished(object sender, EventArgs e)
        {
            UpdateList();
        }

        /// <summary>
        /// At construction entries is still the empty default list, so this loop finds nothing.
        /// Entries assigned later get no click handler from here.
        /// </summary>
        private void InitializeEvents()
        {
            foreach (var entry in entries)
            {
                if (entry is FrequencySelectionEntry)
                {
                    var item = (FrequencySelectionEntry)entry;
                    item.Clicked += (i, ev) =>
                    {
                        // The list is refreshed on the next Update instead of inside the click
                        // handler.
                        TuneFrequency(item);
                        shouldUpdateList = true;
                    };
                }
            }
        }

        #region Entries


        private void SelectItem(int index)
        {
        }

        #endregion

        public void SetInitialFrequency()
        {
            // Tunes the first frequency of the entity that sent the first received message.
            // Nothing happens while the stage is None or no messages exist.
            if (currentStage != ATCSelectionStage.None && world.Messages != null && world.Messages.Count > 0)
            {
                // Find returns null when no entity matches, and no frequency is then tuned.
                currentEntity = world.AllEntities.Find(x => x.EntityID == world.Messages[0].ATCEntityID);
                FrequencyInfo[] freqs = currentEntity?.GetFrequenciesForAgent(world.Agent);
                if (freqs != null && freqs.Length > 0 && freqs[0].Frequency != null)
                {
                    TuneFrequency(new FrequencySelectionEntry() { Frequency = freqs[0].Frequency });
                    UpdateEntry();
                }
            }
        }

        private void UpdateActiveFrequencyInfo()
        {
            if (world == null)
            {
                return;
            }

            if (currentFrequencySelection != null)
            {
                for (int k = 0; k < entries.Count; k++)
                {
                    if (entries[k] is FrequencySelectionEntry)
                    {
                        UpdateEntry();
                    }
                }
            }
        }

        private void World_MessageReceived(object sender, ATCMessageReceivedEventArgs e)
        {
            // A failed sign-in shows an error and stops here unless dev mode or the release
            // override is on. In either of those modes the reply is processed like any other.
            if (e.Message.ReplyValue.HasValue && e.Message.ReplyValue == AtcMessageReplyValue.AUTHENTICATION_INVALID)
            {
                if (SessionUtility.DevMode == false && SessionUtility.ReleaseOverride == false)
                {
                    ShowError("Authentication Failed", "ATC Authentication failed. This feature can only be used with Account.", NativeBehaviours.View.View.TryGetRootViewController(), true);
                    return;
                }
            }
            ProcessMessage(e);
        }

        private void ProcessMessage(ATCMessageReceivedEventArgs e)
        {            
            // A delayed message is processed again after its delay. Delay is assumed to be a
            // property of the message, so if it stays above zero this keeps rescheduling forever.
            var updateDelay = e.Message.Delay;
            if (updateDelay > 0)
            {
                Delay.RunDelay(updateDelay, delegate ()
                {
                    ProcessMessage(e);
                });
                return;
            }

            // The aircraft counts as on the ground only while its entity has an airport. This runs
            // before the switch, so NUMBER_UPDATE sees the same value.
            isOnGround = e.Entity?.Airport != null;
            // This records the count from before this message changes it.
            lastAutoSwitchMessageID = messagesSinceLastChange;
            switch (e.Message.Code)
            {
                case AtcMessageType.GROUND_TAXI_TO_RUNWAY:
                    {
                        if (currentStage == ATCSelectionStage.None)
                        {
                            CurrentStage = ATCSelectionStage.AirportGroundInit;
                        }
                        shouldUpdateList = true;
                        messagesSinceLastChange = 0;
                        break;
                    }

                case AtcMessageType.NUMBER_UPDATE:
                    {
                        messagesSinceLastChange = 0;
                        if (e.Entity != null && e.Entity.Airport == null)
                        {
                            CurrentStage = ATCSelectionStage.AirportArrival;
                            shouldUpdateList = true;
                        }
                        break;
                    }

                case AtcMessageType.AIRCRAIT_CONTACT_OTHER:
                    {
                        messagesSinceLastChange = 0;
                        var msg = (AircraftContactOtherFrequencyResponse)e.Message;

                        // A frequency the current airport already knows is reused. Otherwise a new
                        // one is made from the reply's name alone.
                        Frequency f = currentAirport?.Frequencies.Find(fr => fr.Name == msg.Name);
                        if (f == null)
                        {
                            f = new Frequency(msg.Name);
                        }

                        f.CurrentRoute = msg.Route;

                        world.Agent.Flight.AddFrequency(f);
                        shouldUpdateList = true;

                        shouldUpdateList = true;
                        break;
                    }

                default:
                    {
                        messagesSinceLastChange++;
                        break;
                    }
            }

            // Active frequency info is refreshed half a second after every processed message, so
            // the flight's frequency changes have time to apply first.
            Delay.RunDelay(0.5f, () =>
            {
                UpdateActiveFrequencyInfo();
            });
        }

        protected override void OnBoundsChanged()
        {
            base.OnBoundsChanged();
        }


        protected override void OnTransformedBoundsChanged()
        {
            base.OnTransformedBoundsChanged();
        }

        public override void Render(RenderingContext context)
        {
            if (headerInitialized == false)
            {
                headerInitialized = true;
            }

            base.Render(context);
        }

        /// <summary>
        /// List has render item event that allows you to modify the rendered rectangle and how the text is aligned
        /// </summary>
        /// <param name="list"></param>
        /// <param name="context"></param>
        /// <param name="item"></param>
        /// <param name="bounds"></param>
        /// <param name="foreground"></param>
        private void this_RenderingItem(
            ListBox list,
            RenderingContext context,
            object item,
            Rectangle bounds,
            Color foreground,
            int rowIndex)
        {
            if (rowIndex < list.Items.Count)
            {
                bool controlFreq = true;
                int freqY = list.GetRowIndex(rowIndex);

                // Draws only the first frequency while the stage is None, and the first two
                // otherwise, so currentFrequencies must hold at least that many items. The first
                // non-null frequency on the matching row gets the filled marker and later ones get
                // the hollow marker.
                for (int i = 0; i <= (currentStage == ATCSelectionStage.None ? 0 : 1); i++)
                {
                    FrequencyInfo f = currentFrequencies[i];
                    if (f.Frequency == null)
                    {
                        continue;
                    }

                    string tether = freqY == rowIndex ? (controlFreq ? "‚ö´Ô∏è " : "‚ö™Ô∏è ") : "";
                    controlFreq = false;
                    context.DrawText(((object[])item)[0] + " " + tether + f.Frequency.ToFreqString(), list.Bounds.X + 10, bounds.Y);
                }
            }
            else
            {
                context.DrawText(((object[])item)[0].ToString(), list.Bounds.X + 10, bounds.Y);
            }

            context.DrawText(((object[])item)[1].ToString(), list.Bounds.X + list.Bounds.Width - 10, bounds.Y, HorizontalAlignment.Right);
        }
        #region STAGE LOGIC

        private void TuneFrequency(FrequencySelectionEntry entry)
        {
            if (world == null || world.Agent == null || world.Agent.Flight == null)
                return;

            // Only active rows do anything here; any other row just becomes the current selection.
            if (entry.Active == true)
            {
                ATCFrequency[] currentActiveFreqs = world.Agent.Flight.ActiveFrequencies;
                ATCFrequency activeFreq = Array.Find(currentActiveFreqs, entry.Frequency.Equals);

                // Tapping a frequency that is already active disconnects it and clears the tuned
                // entity, leaving the selection unchanged.
                if (activeFreq != null || string.IsNullOrEmpty(entry.Frequency.FrequencyID.ToString()))
                {
                    currentTunedEntity = null;
                    activeFreq?.DisconnectActiveFrequency();
                    return;
                }
                else
                {
                    // A snapshot of every displayed frequency is passed when connecting. Slots
                    // without a Frequency keep only their type.
                    ATCFrequencyInfo[] frequencies = new ATCFrequencyInfo[currentFrequencies.Length];
                    for (var i = 0; i < currentFrequencies.Length; i++)
                    {
                        frequencies[i] = currentFrequencies[i].Frequency != null ? new ATCFrequencyInfo(){AtcType = currentFrequencies[i].FrequencyName, FrequencyID = currentFrequencies[i].Frequency.FrequencyID, Name=currentFrequencies[i].Name} : new ATCFrequencyInfo() { AtcType=currentFrequencies[i].FrequencyName};
                    }
                    // All active frequencies are dropped first, so only one set is tuned at a
                    // time.
                    foreach (var frequency2 in world.Agent.Flight.ActiveFrequencies)
                    {
                        frequency2.DisconnectActiveFrequency();
                    }
                    entry.Frequency.ConnectToFrequency(frequencies);
                    // The tower entity wins. Otherwise the last frequency listed decides, and an
                    // EntityID with no match sets the tuned entity to null.
                    foreach (ATCFrequencyInfo freqInfo in entry.Frequency.CurrentFrequencies)
                    {
                        if (freqInfo.AtcType == "TWR")
                        {
                            currentTunedEntity = world.AllEntities.Find(x => x.EntityID == freqInfo.EntityID);
                            break;
                        }
                        else
                        {
                            currentTunedEntity = world.AllEntities.Find(x => x.EntityID == freqInfo.EntityID);
                        }
                    }
                }
            }
            CurrentFrequencySelection = entry;
        }

        /// <summary>
        /// Toggles each displayed frequency: one not yet active is connected, and one already
        /// active is disconnected.
        /// </summary>
        private void TuneToCurrentFrequencies()
        {
            if (currentFrequencies == null)
                return;

            ATCFrequency[] currentActiveFreqs = world.Agent.Flight.ActiveFrequencies;

            for (var i = 0; i < currentFrequencies.Length; i++)
            {
                if (currentFrequencies[i] == null)
                    continue;

                ATCFrequency activeFreq = Array.Find(currentActiveFreqs, x => object.Equals(x.FrequencyID, currentFrequencies[i].FrequencyID));
                if (activeFreq == null)
                {
                    currentFrequencies[i].ConnectToFrequency(currentFrequencies);
                }
                else
                {
                    activeFreq.DisconnectActiveFrequency();
                }
            }
        }

        private void UpdateSelectedItem(bool quickReply = false)
        {
            if (world == null)
                return;

            switch (currentStage)
            {
                case ATCSelectionStage.None:
                    {
                        TuneToCurrentFrequencies();
                        currentMessageOptions = null;
                        currentMessage = null;
                        break;
                    }
            }
        }

        private void SendCurrentMessage()
        {
            if (currentMessage == null)
                return;

            if (currentFrequencySelection != null)
            {
                var msg = currentMessage.Clone();
                msg.Frequency = world.Agent.Flight.SelectedFrequency;
                SendMessage(msg);
            }
        }

        public void SendMessage(MessageBase msg)
        {
            SendMessageInternal(msg);
        }

        private void SendMessageInternal(MessageBase msg)
        {
            // The counter goes up even when the send is refused, so spamming keeps the bucket full
            // until the timer drains it. Attempts from the sixth on are dropped without any
            // notice.
            if (rateLimitBucket++ >= 5)
            {
                return;
            }

            var description = "";
            // The busy reply is never sent. "Standing by" is sent with an explanation added for
            // the message list.
            if (msg.UISummary == "One moment, I'm currently busy with other aircraft.")
            {
                return;
            }
            else if (msg.UISummary == "Standing by")
            {
                description = "I am currently busy with other arrivals. I'll get back to you soon.";
            }
            // This is built before sending, but it is raised only after world.SendMessage returns
            // without throwing.
            var e = new MessageListUpdatedEventArgs { MessageType = 3, Entity = world.Agent, Description = description, Name = msg.UISummary, Address = "" };
            try
            {
                world.SendMessage(msg);
                currentMessage = null;
                currentMessageOptions = null;
                // On success the pending message and its options are cleared, so a second send
                // needs a new selection.
                lastAutoSwitchMessageID = messagesSinceLastChange;
                if (!string.IsNullOrEmpty(msg.UISummary))
                {
                    MessageListUpdated?.Invoke(this, e);
                    GlobalMessageListUpdated?.Invoke(null, e);
                }
                MessageSent?.Invoke(this, new EventArgs());
            }
            catch (InvalidOperationException)
            {
            }
        }

        public bool UseListView { set; private get; }

        #endregion
        #region LIST MANAGEMENT
        public void UpdateList()
        {
            // SelectedItem is saved before ClearItems so the selection can be restored after the
            // rebuild.
            object selectedItem = SelectedItem;
            ClearItems();

            if (world == null || world.Agent == null || world.Agent.Flight == null)
            {
                return;
            }

            if (currentMessageOptions != null && currentMessageOptions.Count > 0)
            {
                for (int i = 0; i != -1 && i < currentMessageOptions.Count; i++)
                {
                    MessageOption option = currentMessageOptions[i];
                    var height = option.HasComment ? 2 : 1;
                    AddItem(option.UIString, 400, height);
                }

                // Options are matched by reference. An option that is gone, or no earlier
                // selection, falls back to index 0.
                var index = selectedItem == null ? 0 : currentMessageOptions.FindIndex(x => x == selectedItem);
                SelectedIndex = index = index >= 0 ? index : 0;
            }
            else
            {
                AddItems(entries);

                var index = currentFrequencySelection == null
                    ? 0
                    : entries.FindIndex(x => x == currentFrequencySelection);
                SelectedIndex = index >= 0 ? index : 0;
                SelectedItem = GetVisibleItem(SelectedIndex);

            }
        }

        public void ItemClicked(SelectionEntry entry, bool quickReply = false)
        {
            switch (entry.Stage)
            {
                default:
                    {
                        if (entry is MessageOptionSelectionEntry)
                        {
                            var msgOption = (MessageOptionSelectionEntry)entry;
                            // The row's option is found in currentMessageOptions by reference,
                            // and its index is used for the message and the selection.
                            var idx = currentMessageOptions.FindIndex(x => x == msgOption.MessageOption);
                            if (idx < 0)
                                break;
                            currentMessage = currentMessageOptions[idx].Index;
                            SelectedIndex = idx;
                        }
                        break;
                    }
                case ATCSelectionStage.Frequencies:
                    {
                        if (entry is FrequencySelectionEntry)
                        {
                            TuneFrequency((FrequencySelectionEntry)entry);
                        }

                        UpdateList();

                        if (currentStage == ATCSelectionStage.None)
                        {
                            currentMessageOptions = null;
                            currentMessage = null;
                        }

                        shouldUpdateList = true;
                        break;
                    }


            }
            UpdateSelectedItem(quickReply);
        }

        void Control_Clicked(object sender, EventArgs e)
        {
            if (((Control)sender).Hit(CurrentMouseEvent))
            {
                ((Control)sender).Deselect();
            }
        }
        #endregion

        protected virtual void AddFrequencies()
        {
            entries.Clear();

            if (world == null)
                return;

            // On a flight plan the flight's active frequencies are listed. Otherwise the rows come
            // from the current airport, or from an airport built at the map centre.
            bool isInFlightPlan = world.Agent.IsInFlightPlan();
            if (isInFlightPlan)
            {
                foreach (ATCFrequencyInfo f in world.Agent.Flight.ActiveFrequencies)
                {
                    if (f.FrequencyName == "CENTER")
                    {
                        FrequencySelectionEntry newEntry = new ControlCenterFrequencySelectionEntry()
                        {
                            FrequencyInfo = f,
                            Active = true,
                        };
                        AddEntry(newEntry);
                        continue;
                    }
                    var newFreqEntry = new FrequencySelectionEntry();
                    newFreqEntry.FrequencyInfo = f;
                    newFreqEntry.Active=true;
                    AddEntry(newFreqEntry);
                }
            }
            else
            {
                bool defaultAirportFreqs = false;

                Airport current = currentAirport != null ? currentAirport : new Airport(world.CenterOfMap());
                // The ground state is worked out again from the agent's position. When the airport
                // has no frequencies, the row added depends on whether GPS is present.
                isOnGround =   current.IsOnAirport(world.Agent.Location.Location);
                if (current.Frequencies.Count > 0 && isOnGround)
                {
                    isOnGround = true;
                    foreach (Frequency f in current.Frequencies)
                    {
                        defaultAirportFreqs = true;
                        AddFrequencyButton(f);
                    }
                }
                else
                {
                    if (world.Agent.Location.Location == null)
                    {
                        AddEntry(new EmptySelectionEntry() { Name = Messages.NOGPS });
                    }
                }

                // A centre row is added only when no airport frequencies were listed, so the two
                // never show together.
                if (currentAirport != null && currentAirport.Frequencies.Exists(x => x.FrequencyType == FrequencyType.CTR) && !defaultAirportFreqs)
                {
                    ControlCenterFrequencySelectionEntry entry = new ControlCenterFrequencySelectionEntry() { Frequency = currentAirport.Frequencies.Find(x => x.FrequencyType == FrequencyType.CTR) };
                    entry.CoveredAirports = currentAirport.Name;
                    AddEntry(entry);
                }
            }
        }

        protected virtual void AddOptions()
        {

            fullMessageOptions = new List<MessageOptionSelectionEntry>();
            if (world == null || world.LocalAirline == null || world.Agent == null)
            {
                return;
            }

            if (currentMessage != null)
            {
            }
            else if (currentMessageOptions != null && currentMessageOptions.Count > 0)
            {
                List<MessageOption> options = currentMessageOptions;
                for (int i = 0; i < options.Count; i++)
                {
                    MessageOption option = options[i];
                    var height = option.HasComment ? 2 : 1;
                    fullMessageOptions.Add(new MessageOptionSelectionEntry()
                    {
                        ParentList = options,
                        MessageOption = option,
                        Stage = currentStage,
                        RowHeight = height,                        
                    });
                }
                // A header option with index -1 is put in front of the real options, labelled with
                // the first frequency row's text, and the header row is drawn two lines high.
                currentMessageOptions = new List<MessageOption>() { new MessageOption() { Index = new MessageIndex((MessageOptionIndex)(-1)) } };
                var _freqEntry = entries.Find(_ => _ is FrequencySelectionEntry);
                if(_freqEntry != null)
                    currentMessageOptions[0].UIString = _freqEntry.Text;
                
                currentMessageOptions.AddRange(options);

                var entry = new MessageOptionSelectionEntry
                {
                    RowHeight = 2,
                    ParentList = currentMessageOptions,
                    MessageOption = currentMessageOptions[0],
                    Stage = currentStage
                };

                AddEntry(entry);
                if (currentStage == ATCSelectionStage.Frequencies)
                {
                    foreach (var option in currentMessageOptions)
                    {
                        if (option.Index == MessageOptionIndex.COMMON_COMMENTS)
                        {
                            // A blank comment option shows a prompt instead of its bare label.
                            string comment = option.UIString == "Comments: " ? "Type in a comment." : option.UIString;
                            AddEntry(new MessageOptionSelectionEntry { ParentList = currentMessageOptions, MessageOption = option, DefaultText = comment, Stage = currentStage });
                        }
                        else
                        {
                            var height = option.HasComment ? 2 : 1;
                            AddEntry(new MessageOptionSelectionEntry { ParentList = currentMessageOptions, MessageOption = option, RowHeight=height, Stage = currentStage });
                        }
                    }
                
                    int index = currentFrequencySelection == null ? 0 : entries.FindIndex(x => x == currentFrequencySelection);
                    SelectedIndex = index >= 0 ? index : 0;
                    SelectedItem = GetVisibleItem(SelectedIndex);                    
                }
            }
            else
            {
                List<MessageBase> defMessages = MessageOptions.GetCommonDefinitions(world.LocalAirline);
                MessageBase defMessage;
                for (int i = 0; i < defMessages.Count; i++)
                {
                    defMessage = defMessages[i];
                    switch (currentStage)
                    {
                        case ATCSelectionStage.AirportDeparture:
                            if (defMessage is AircraftRequestIFR || defMessage is AircraftRequestVFR)
                            {
                                AddEntry(new MessageSelectionEntry() { Message = defMessage });
                            }
                            break;
                        case ATCSelectionStage.AirportArrival:
                            if (defMessage is AircraftAtTakeoffRequest)
                            {
                                AddEntry(new MessageSelectionEntry() { Message = defMessage, Name = "aircraft.enter_tower" });
                            }
                            break;
                        default:
                            AddEntry(new MessageSelectionEntry() { Message = defMessage });
                            break;
                    }
                }
            }

            if (currentStage == ATCSelectionStage.Airlines)
            {
                foreach (NetworkedAirline airline in world.Airlines)
                {
                    AddEntry(new MessageSelectionEntry() { Message = (new AcceptFlight(airline) { AircraftCount = airline.CateredAircraft.Count }) });
                }

            }
            else if (currentStage == ATCSelectionStage.Aircraft)
            {
                foreach (var aircraft in world.NetworkedAircraft)
                {
                    AddEntry(new AirplaneSelectionEntry()
                    {
                        Aircraft = aircraft,
                        Stage = ATCSelectionStage.Aircraft,
                        ATCEntity = null
                    });
                }

            }

            if (!UseListView)
            {
                var cnt = 0;
                foreach (var entry in entries)
                {
                    cnt += entry.RowHeight;
                }

                // Outside list view the rows are shown two per line, so an odd total row height is
                // made even with a blank one-line row.
                if (cnt % 2 != 0)
                {
                    AddEntry(new MessageOptionSelectionEntry { ParentList = currentMessageOptions, MessageOption = new MessageOption() {}, RowHeight = 1, Stage = currentStage });
                }
            }


        }

        protected virtual void AddMessages()
        {

        }

        /// <summary>
        /// A frequency row goes straight into entries and gets no fixed width, unlike other rows,
        /// which go through AddItem.
        /// </summary>
        protected void AddEntry(FrequencySelectionEntry newEntry)
        {
            newEntry.Stage = currentStage;
            entries.Add(newEntry);
        }

        protected void AddEntry(SelectionEntry entry)
        {
            entry.Width = 400;
            entry.Stage = currentStage;

            AddItem(entry);
        }

        List<FrequencyInfo> lastSentFrequencies = null;
        int messagesSinceLastChange = 0;

        public override void Update(float p)
        {
            base.Update(p);

            // This fires on every frame while the agent is in flight, which resets the frequency
            // snapshot and rebuilds the list each frame.
            if ((lastSentFrequencies != null && world == null) || (world != null && world.Agent.State == UserState.Flight))
            {
                lastSentFrequencies = null;
                UpdateList();
            }

            bool freqEntriesChanged = false;
            if (world != null && world.Agent != null && world.Agent.Flight != null)
            {
                FrequencyInfo[] freqs = world.Agent.Flight.ActiveFrequencies;
                // A rebuild happens only when the active frequencies differ from the last copy, or
                // when there is no copy yet.
                if (lastSentFrequencies == null || FrequencyInfo.FrequenciesChanged(freqs, lastSentFrequencies.ToArray()))
                {
                    freqEntriesChanged = true;
                    lastSentFrequencies = new List<FrequencyInfo>();

                    for (int i = 0; i < freqs.Length; i++)
                    {
                        lastSentFrequencies.Add(freqs[i]);
                    }

                    UpdateList();
                }
            }

            // The Airlines stage rebuilds on every frame so airline counts stay current.
            if (shouldUpdateList || freqEntriesChanged || currentStage == ATCSelectionStage.Airlines)
            {
                shouldUpdateList = false;
                UpdateList();
            }
        }

        public Airport CurrentAirport
        {
            set
            {
                // The list is rebuilt only when a different airport is assigned.
                if (currentAirport != value)
                {
                    currentAirport = value;
                    UpdateList();
                }
            }
        }

        private Airport currentAirport;

        FrequencySelectionEntry currentFrequencySelection = null;

        public FrequencySelectionEntry CurrentFrequencySelection
        {
            set
            {
                if (currentFrequencySelection != value)
                {
                    currentFrequencySelection = value;
                    UpdateList();
                }
            }
        }

        private MessageBase lastSentMessage = null;

        public MessageBase LastSentMessage
        {
            set
            {
                lastSentMessage = value;
                UpdateList();
            }
        }
    }

    // A repeat, built from 004 ATCMessagingItemButtonCache.cs
#if REPEATED_TYPES
    /// <summary>
    /// A pool of item buttons. Recycled buttons have their size set to zero before being stored,
    /// and disposing the pool disposes every button it holds.
    /// </summary>
    public class ATCMessagingItemButtonCache : IDisposable
    {
        Stack<ATCMessagingItemButton> cache;
        bool disposed;

        public ATCMessagingItemButtonCache()
        {
            cache = new Stack<ATCMessagingItemButton>();

            disposed = false;
        }

        public void RecycleItem(ATCMessagingItemButton item)
        {
            item.Width = 0;
            item.Height = 0;

            cache.Push(item);
        }


        public void Dispose()
        {
            RemoveAll();
        }

        public void RemoveAll()
        {
            foreach (ATCMessagingItemButton item in cache)
            {
                item.Dispose();
            }
            cache.Clear();
        }
    }
#endif
}
