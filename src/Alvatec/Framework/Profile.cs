/*
 * Records timing and managed-memory statistics for named code blocks arranged as a tree. Each
 * Profile adds up call count, total, minimum and maximum time, and heap growth between a Begin and
 * the matching End, and reports its share of its parent's total time. ProfileCollection keys
 * children by Name and keeps Parent links in step: an inserted profile is first taken out of its
 * previous parent's collection, and a removed or replaced one loses its Parent. Profile is
 * serialized with reference tracking so the Parent and child links can form a cycle.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;

namespace Alvatec.Framework
{
    /// <summary>
    /// Profile is a node in a ProfileTree.
    /// </summary>
    [DataContract(IsReference = true)]
    public class Profile
    {
        [DataMember]
        public Profile Parent { get; internal set; }
        [DataMember]
        public ProfileCollection Profiles { get; private set; }
        [DataMember]
        public string Name { get; private set; }
        [DataMember]
        public int CallCount { get; private set; }
        [DataMember]
        private TimeSpan StartTime { get; set; }
        [DataMember]
        public TimeSpan TotalTime { get; internal set; }
        /// <summary>
        /// Root reports 100; a child with 30 ticks under a parent with 120 gives 25. A parent with
        /// zero ticks gives a float NaN or infinity rather than an exception.
        /// </summary>
        public float TotalTimePercent
        {
            get
            {
                if (Parent == null) return 100;
                return 100f * TotalTime.Ticks / Parent.TotalTime.Ticks;
            }
        }
        public TimeSpan MaximumTime { get; private set; }
        public TimeSpan MinimumTime { get; private set; }
        public TimeSpan AverageTime
        {
            get
            {
                // Integer tick division: 10 ticks over 3 calls averages 3 ticks; with no calls it
                // is zero.
                return new TimeSpan(CallCount > 0 ? TotalTime.Ticks / CallCount : 0);
            }
        }
        private long StartMemory { get; set; }
        public long TotalMemory { get; private set; }
        public long AverageMemory
        {
            get
            {
                if (CallCount <= 0)
                    return 0;
                // Integer division; the result can be negative when collections freed more than a
                // block allocated.
                return TotalMemory / CallCount;
            }
        }

        internal Profile(string name)
        {
            this.Profiles = new ProfileCollection(this);
            this.Name = name;
            // Starting at MaxValue lets the first End's frame time become the minimum; until then
            // it reads MaxValue.
            this.MinimumTime = TimeSpan.MaxValue;
        }

        internal void Begin(TimeSpan startTime)
        {
            this.StartTime = startTime;

            // Passing false does not force a collection, so a collection inside the block can make
            // the measured growth negative.
            this.StartMemory = GC.GetTotalMemory(false);
        }

        internal void End(TimeSpan endTime)
        {
            var endMemory = GC.GetTotalMemory(false);

            // StartMemory stays 0 until the first Begin, so an End before any Begin adds no memory.
            if (StartMemory != 0)
                TotalMemory += endMemory - StartMemory;

            // Time from the latest Begin to this End; a second End without a new Begin measures
            // from the same start again.
            TimeSpan frameTime = (endTime - StartTime);

            MaximumTime = new TimeSpan(Math.Max(frameTime.Ticks, MaximumTime.Ticks));
            MinimumTime = new TimeSpan(Math.Min(frameTime.Ticks, MinimumTime.Ticks));

            TotalTime += frameTime;

            CallCount++;
        }

        public override string ToString()
        {
            return Name;
        }

        public override int GetHashCode()
        {
            return Name.GetHashCode();
        }
    }

    /// <summary>
    /// A collection of profile objects, keyed by name.
    /// </summary>
    [DataContract]
    public class ProfileCollection : KeyedCollection<string, Profile>
    {
        [DataMember]
        public Profile Owner { get; private set; }

        public ProfileCollection(Profile owner)
        {
            this.Owner = owner;
        }

        #region KeyedCollection methods
        protected override string GetKeyForItem(Profile item)
        {
            return item.Name;
        }

        /// <summary>
        /// Detaching from the old parent first keeps a profile in only one collection at a time.
        /// </summary>
        protected override void InsertItem(int index, Profile item)
        {
            if (item.Parent != null)
                item.Parent.Profiles.Remove(item);

            base.InsertItem(index, item);

            item.Parent = Owner;
        }

        protected override void RemoveItem(int index)
        {
            Profile item = Items[index];

            base.RemoveItem(index);

            item.Parent = null;
        }

        /// <summary>
        /// The replaced profile is orphaned and the new one adopts this collection's Owner.
        /// </summary>
        protected override void SetItem(int index, Profile item)
        {
            Profile oldItem = Items[index];

            if (item.Parent != null)
                item.Parent.Profiles.Remove(item);

            base.SetItem(index, item);

            oldItem.Parent = null;
            item.Parent = Owner;
        }

        #endregion
    }
}
