/*
 * Builds a controller's own reminder, triggered by time, by location, or by whichever comes first.
 * UpdateMessageOptions offers fixed delays and, when Minutes holds a usable value, two location
 * options. SetParameters must run after a choice to turn the selected option's group and code into
 * ReminderType, Location and ReminderTime. ToString then reports what was set; UserID, Tag and
 * Triggered are per-reminder state that this class only stores.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    /// <summary>
    /// Received reminder request
    /// </summary>
    [MessageMetadata(new ATCEntityType[] {
        ATCEntityType.Approach,
        ATCEntityType.Departure,
        ATCEntityType.Center,
        ATCEntityType.Ground,
        ATCEntityType.Tower
    })]
    public class ReminderMessage : ATCMessage
    {
        #region Constructors

        public ReminderMessage()
        {
            // Message label
            Label = "Reminder";
        }

        #endregion

        #region Methods

        public override void UpdateMessageOptions()
        {
            List<MessageOption> options = new List<MessageOption>();

            // int.MaxValue and values of zero or less count as no minutes value: the location
            // options are left out and only the seven fixed delays remain.
            if (Minutes != int.MaxValue && Minutes > 0 )
            {
                options.Add(new MessageOption() { Label = "At this location", Code = "0", MessageGroup = 1 });
                // The code carries the minutes; for example, Minutes = 15 gives code "15" and the
                // label 'At this location or 15 minutes'.
                options.Add(new MessageOption() { Label = string.Format("At this location or {0} minutes", Minutes), Code = Minutes.ToString(), MessageGroup = 2 });
            }
            
            options.Add(new MessageOption() { Label = "In 1 minute", Code = "1", MessageGroup = 0 });
            options.Add(new MessageOption() { Label = "In 2 minutes", Code = "2", MessageGroup = 0 });
            options.Add(new MessageOption() { Label = "In 3 minutes", Code = "3", MessageGroup = 0 });
            options.Add(new MessageOption() { Label = "In 5 minutes", Code = "5", MessageGroup = 0 });
            options.Add(new MessageOption() { Label = "In 10 minutes", Code = "10", MessageGroup = 0 });
            options.Add(new MessageOption() { Label = "In 20 minutes", Code = "20", MessageGroup = 0 });
            options.Add(new MessageOption() { Label = "In 30 minutes", Code = "30", MessageGroup = 0 });

            this.MessageOptions.AddRange(options);
        }

        // Reads SelectedOptions[0], so a choice must exist. The location argument is stored only
        // for location-based types and ignored for pure time reminders.
        public void SetParameters(Coordinate location)
        {
            // Get reminder type
            ReminderType = (Alvatec.InfiniteRunway.ATC.ReminderType)SelectedOptions[0].MessageGroup;

            // Is location based, set location
            if (ReminderType == Alvatec.InfiniteRunway.ATC.ReminderType.Location || ReminderType == Alvatec.InfiniteRunway.ATC.ReminderType.TimeOrLocation)
            {
                this.Location = location;
            }

            // Is time based, set time
            if (ReminderType == Alvatec.InfiniteRunway.ATC.ReminderType.TimeOrLocation ||
                ReminderType == Alvatec.InfiniteRunway.ATC.ReminderType.Time)
            {
                // Adds the option's code in minutes to local time, so code "5" sets ReminderTime
                // five minutes from now; a code that is not an integer throws here.
                this.ReminderTime = DateTime.Now + TimeSpan.FromMinutes(int.Parse(SelectedOptions[0].Code));
            }
        }

        // Overrides the parameterless ToString, not the synth version. Any type other than the
        // three checked returns an empty string, and times are shown converted to UTC in short
        // form.
        public override string ToString()
        {
            string result = string.Empty;
            if (ReminderType == Alvatec.InfiniteRunway.ATC.ReminderType.Location)
            {
                result = string.Format("Location Reminder added");
            }

            if (ReminderType == Alvatec.InfiniteRunway.ATC.ReminderType.TimeOrLocation)
            {
                result = string.Format("Location/Time Reminder added (for {0} UTC)", this.ReminderTime.ToUniversalTime().ToShortTimeString());
            }

            if (ReminderType == Alvatec.InfiniteRunway.ATC.ReminderType.Time)
            {
                result = string.Format("Time Reminder added (for {0} UTC)", this.ReminderTime.ToUniversalTime().ToShortTimeString());
            }

            return result;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Get location
        /// </summary>
        public Coordinate Location { get; set; }

        /// <summary>
        /// Get reminder time
        /// </summary>
        public DateTime ReminderTime { get; set; }

        // Computed on each read from local time, so it turns negative once ReminderTime has
        // passed.
        public TimeSpan TimeRemaining { get { return ReminderTime - DateTime.Now; } }

        /// <summary>
        /// Gets reminder type
        /// </summary>
        public ReminderType ReminderType { get; set; }

        /// <summary>
        /// The target user
        /// </summary>
        public Guid UserID { get; set; }

        /// <summary>
        /// Gets or sets the tag object
        /// </summary>
        public object Tag { get; set; }

        /// <summary>
        /// Gets or sets time in minutes
        /// </summary>
        public int Minutes { get; set; }

        /// <summary>
        /// Gets or sets whether reminder has been triggered
        /// </summary>
        public bool Triggered { get; set; }

        #endregion
    }
}
