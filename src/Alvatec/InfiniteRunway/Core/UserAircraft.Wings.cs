using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Alvatec.Physics;
using Alvatec.Framework;
using System.ComponentModel;

namespace Alvatec.InfiniteRunway.Core
{
    /// <summary>
    /// The wings, whose sections give the aircraft its lift and drag.
    /// </summary>
    public partial class UserAircraft
    {
        private Wing[] wings;

        public Wing[] Wings { get { return wings; } set { wings = value; } }

        /// <summary>
        /// The velocity through the air of a point of the aircraft (in its own axes, from its
        /// centre), in the aircraft's axes: the body's velocity turned by the inverse of its
        /// transformation, and its turning about its centre.
        /// </summary>
        internal Vector3 SectionVelocityVector(ref Matrix inverseAircraftTransformation, Vector3 position)
        {
            return Vector3.TransformNormal(aircraftPhysics.LinearVelocity, inverseAircraftTransformation)
                + Vector3.Cross(Vector3.TransformNormal(aircraftPhysics.AngularVelocity, inverseAircraftTransformation), position);
        }

        /// <summary>
        /// A velocity in the aircraft's axes turned into a section's, by the matrix that turns the
        /// aircraft's axes into the section's.
        /// </summary>
        internal Vector3 LocalSectionVelocityVector(Vector3 velocity, Matrix localMatrixTranspose)
        {
            return Vector3.TransformNormal(velocity, localMatrixTranspose);
        }
    }
}
