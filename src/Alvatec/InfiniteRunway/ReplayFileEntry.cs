/*
 * Stores the metadata of one saved replay, set through write-only properties. The readable values
 * are Name, Location, and two that are derived: DateString formats the start date, and TotalTime
 * formats the span from the start date to the end time.
 */
using System;
using System.Runtime.CompilerServices;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Metadata for one saved replay. Most properties are write-only, and only DateString,
    /// TotalTime, Name and Location can be read.
    /// </summary>
    public partial class ReplayFileEntry
    {
        private string filename = null;
        private DateTime date;
        private Coordinate location;
        private string details = null;
        private string aircraft = null;
        private string fileSize = null;
        private DateTime endTime;
        private string sessionType = null;

        private bool favorite = false;
        private bool selected = false;
        private bool available = false;
        private string comments = null;
        private string name = null;

        public string Filename { [MethodImpl(MethodImplOptions.NoInlining)] set { filename = value; } }

        public DateTime Date { [MethodImpl(MethodImplOptions.NoInlining)] set { date = value; } }

        /// <summary>
        /// DateTime.ToString uses the current culture's format.
        /// </summary>
        public string DateString { [MethodImpl(MethodImplOptions.NoInlining)] get { return this.date.ToString(); } }

        public Coordinate Location { get { return this.location; } [MethodImpl(MethodImplOptions.NoInlining)] set { this.location = value; } }

        public string Details { [MethodImpl(MethodImplOptions.NoInlining)] set { this.details = value; } }

        public string Aircraft { [MethodImpl(MethodImplOptions.NoInlining)] set { this.aircraft = value; } }

        public string FileSize { [MethodImpl(MethodImplOptions.NoInlining)] set { this.fileSize = value; } }

        public DateTime EndTime { [MethodImpl(MethodImplOptions.NoInlining)] set { this.endTime = value; } }

        /// <summary>
        /// With a start of 10:00:00 and an end of 11:30:15 this gives "01:30:15". If EndTime is
        /// left at its default value, the span is negative.
        /// </summary>
        public string TotalTime { [MethodImpl(MethodImplOptions.NoInlining)] get { return (this.endTime - this.date).ToString(); } }

        public string SessionType { [MethodImpl(MethodImplOptions.NoInlining)] set { this.sessionType = value; } }

        public bool Favorite { [MethodImpl(MethodImplOptions.NoInlining)] set { this.favorite = value; } }

        public bool Selected { [MethodImpl(MethodImplOptions.NoInlining)] set { this.selected = value; } }

        public bool Available { [MethodImpl(MethodImplOptions.NoInlining)] set { this.available = value; } }

        public string Comments { [MethodImpl(MethodImplOptions.NoInlining)] set { this.comments = value; } }

        public string Name { get { return this.name; } [MethodImpl(MethodImplOptions.NoInlining)] set { this.name = value; } }
    }
}
