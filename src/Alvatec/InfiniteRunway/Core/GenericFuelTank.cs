/*
 * Holds one fuel tank's state: its name, capacity, remaining and consumed fuel, weight point and
 * dump rate. Several properties are write-only. Consumed can be zeroed through ResetConsumption.
 * Dumping starts by storing a per-minute rate and stops by setting that rate to zero.
 */
using System;
using Alvatec.InfiniteRunway;
using Alvatec.Physics;

namespace Alvatec.InfiniteRunway.Core
{
    public partial class GenericFuelTank : AircraftSubSystemsBase
    {
        /// <summary>
        /// Static, so setting DisableFuelUsage through any tank changes it for every
        /// GenericFuelTank instance.
        /// </summary>
        static bool disableFuelUsage = false;
        private string name;
        private double _capacity;
        public double ConsumptionStartValue = 0.47;
        private double _remaining;
        private double _level;
        private Alvatec.Physics.WeightPointDefinition weightPoint;
        private bool disableFuelConsumption;
        private int index;
        private float maxDumpPerMin;

        public static bool DisableFuelUsage
        {
            set
            {
                disableFuelUsage = value;
            }
        }

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        public double Capacity
        {
            get
            {
                return _capacity;
            }
            set
            {
                _capacity = value;
            }
        }

        public double Consumed
        {
            get;
            // Only code in the same assembly can change the consumed amount. Outside callers can
            // only read it, or zero it through ResetConsumption.
            internal set;
        }

        public void ResetConsumption()
        {
            Consumed = 0;
        }

        public double Remaining
        {
            get
            {
                return _remaining;
            }
            set
            {
                _remaining = value;
            }
        }

        public double Level
        {
            set
            {
                _level = value;
            }
        }

        public Alvatec.Physics.WeightPointDefinition WeightPoint
        {
            get
            {
                return weightPoint;
            }
            set
            {
                weightPoint = value;
            }
        }

        public bool DisableFuelComsumption
        {
            set
            {
                disableFuelConsumption = value;
            }
        }

        internal int Index
        {
            set
            {
                index = value;
            }
        }

        /// <summary>
        /// The rate is stored as given, with no range check. StopDumping sets it back to 0.
        /// </summary>
        internal void StartDumping(float maxDumpPerMin)
        {
            this.maxDumpPerMin = maxDumpPerMin;
        }

        internal void StopDumping()
        {
            maxDumpPerMin = 0;
        }
    }
}
