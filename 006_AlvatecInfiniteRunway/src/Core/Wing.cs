using System;
using Alvatec.Framework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Alvatec.InfiniteRunway.Core
{
    public partial class Wing : IDisposable
    {
        public UserAircraft Aircraft
        {
            set { aircraft = value; }
        }

        UserAircraft aircraft;

        public bool Enabled
        {
            set { enabled = value; }
        }

        bool enabled = false;

        public double TotalLift { get; private set; }
        public double TotalDrag { get; private set; }

        public WingSection[] Sections
        {
            set { wingSections = value; }
        }

        WingSection[] wingSections;

        public WingDefinition WingDefinition
        {
            set { _wingDefinition = value; }
        }

        WingDefinition _wingDefinition;

        void PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            UpdateAirfoil();
        }

        /// <summary>
        /// The wingDefinition argument is passed straight on and not stored in _wingDefinition, so
        /// RecreateSubdivisions later uses whatever the WingDefinition property was set to.
        /// </summary>
        public Wing(WingDefinition wingDefinition, UserAircraft aircraft)
        {
            this.aircraft = aircraft;
            
            CreateSubdivisions(wingDefinition, null);
            
            UpdateAirfoil();
        }

        /// <summary>
        /// Disposes the sections but leaves the array in place, so a second call disposes them
        /// again.
        /// </summary>
        void DestroySubdvisions()
        {
            if (wingSections != null)
            {
                foreach (var section in wingSections)
                {
                    section.Dispose();
                }
            }
        }

        void UpdateAirfoil()
        {
            
        }

        public void RecreateSubdivisions()
        {
            CreateSubdivisions(_wingDefinition);
        }

        public void CreateSubdivisions()
        {
            CreateSubdivisions(_wingDefinition);
        }

        public void Update(float dt, ref Matrix inverseAircraftTransformation, ref Vector3 wind)
        {
            
        }

        internal void ApplyForces()
        {
            
        }

        /// <summary>
        /// Only the sections are released; the aircraft reference and the definition are left as
        /// they are.
        /// </summary>
        public void Dispose()
        {
            DestroySubdvisions();
        }
    }

}
