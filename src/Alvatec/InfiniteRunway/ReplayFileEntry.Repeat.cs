namespace Alvatec.InfiniteRunway
{
    using System;

    using Alvatec.Framework;
    using Microsoft.Xna.Framework;

    using Newtonsoft.Json;
    using Microsoft.Xna.Framework.Graphics;
    using Alvatec.InfiniteRunway.Cloud;

    using Foundation;
    using UIKit;

		/// <summary>
		/// Defines the <see cref="ReplayFileEntry" />.
		/// </summary>
    public class ReplayFileEntry
    {
        /// <summary>
        /// Defines the filename.
        /// </summary>
        private string filename;

        /// <summary>
        /// Defines the date.
        /// </summary>
        private string date;

        Coordinate location;
        string details;
        string aircraft;
        /// <summary>
        /// Computed from the date and the end time when either is set.
        /// </summary>
        string totalTime;
        private DateTime startTime;
        string filesize;
        string sessionType;
        bool favorite;
        bool available;
        bool selected;
        string name;
        string comment;
        /// <summary>
        /// Defines the endTime.
        /// </summary>
        private DateTime endTime;

        /// <summary>
        /// Setters <see cref="Filename"/>.
        /// </summary>
        public string Filename
        {
            set
            {
                this.filename = value;
            }
        }

        /// <summary>
        /// Setters <see cref="Date"/>.
        /// </summary>
        public DateTime Date
        {
            // The date is stored as text in the current culture's default format, so DateString
            // depends on the device locale and the DateTime cannot be recovered exactly.
            set
            {
                this.date = value.ToString();
                this.startTime = value;
                this.totalTime = (this.endTime - value).ToString();
            }
        }

        /// <summary>
        /// Getters <see cref="DateString"/>.
        /// </summary>
        public string DateString
        {
            get
            {
                return date;
            }
        }

        /// <summary>
        /// Setters <see cref="Location"/>.
        /// </summary>
        internal Coordinate Location
        {
            set
            {
                this.location = value;
            }
        }

        /// <summary>
        /// Setters <see cref="Details"/>.
        /// </summary>
        public string Details
        {
            set
            {
                this.details = value;
            }
        }

        /// <summary>
        /// Setters <see cref="Aircraft"/>.
        /// </summary>
        public string Aircraft
        {
            set
            {
                this.aircraft = value;
            }
        }

        /// <summary>
        /// Setters <see cref="FileSize"/>.
        /// </summary>
        internal string FileSize
        {
            set
            {
                this.filesize = value;
            }
        }

        /// <summary>
        /// Setters <see cref="EndTime"/>.
        /// </summary>
        internal DateTime EndTime
        {
            set
            {
                this.endTime = value;
                this.totalTime = (value - this.startTime).ToString();
            }
        }

        /// <summary>
        /// Getters <see cref="TotalTime"/>.
        /// </summary>
        public string TotalTime { get { return totalTime; } }

        /// <summary>
        /// Setters <see cref="SessionType"/>.
        /// </summary>
        public string SessionType
        {
            set
            {
                this.sessionType = value;
            }
        }

        /// <summary>
        /// Setters <see cref="Favorite"/>.
        /// </summary>
        public bool Favorite
        {
            set
            {
                this.favorite = value;
            }
        }

        /// <summary>
        /// Setters <see cref="Selected"/>.
        /// </summary>
        public bool Selected
        {
            set
            {
                this.selected = value;
            }
        }

        /// <summary>
        /// Setters <see cref="Available"/>.
        /// </summary>
        internal bool Available
        {
            set
            {
                this.available = value;
            }
        }

        /// <summary>
        /// Setters <see cref="Comments"/>.
        /// </summary>
        public string Comments
        {
            // Stored in the comment field; no other member reads it back.
            set
            {
                this.comment = value;
            }
        }

        /// <summary>
        /// Setters <see cref="Name"/>.
        /// </summary>
        internal string Name
        {
            set
            {
                name = value;
            }
        }
    }
}
