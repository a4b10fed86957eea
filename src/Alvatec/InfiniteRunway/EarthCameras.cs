/*
 * Two CameraBase types. EarthCamera resets its zoom state each time it is activated, and
 * SpaceCamera only keeps the altitude it was built with. Neither Update changes anything, so both
 * cameras stay where activation left them.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;
using Alvatec.Framework;
using Alvatec.Framework.AviationData;
using Alvatec.InfiniteRunway.Core;

namespace Alvatec.InfiniteRunway
{
    public class EarthCamera : CameraBase
    {
        double maxDistance;
        double distance;
        double targetDistance;
        bool initialized;

        public EarthCamera()
        {

        }

        internal override void Activate()
        {
            // Activation always resets the zoom, starting 35,000 km out with a target of 100 km.
            distance = 35000000;
            targetDistance = 100000;
        }

        /// <summary>
        /// Empty, so the distances set in Activate stay unchanged between frames.
        /// </summary>
        public override void Update(double dt)
        {
        }
    }

    public class SpaceCamera : CameraBase
    {
        double maxDistance;
        double distance;
        double targetDistance;
        bool initialized;
        double latitude;
        double longitude;
        double counter;
        double altitude;

        /// <summary>
        /// The altitude defaults to 131000 when no value is passed.
        /// </summary>
        public SpaceCamera(double altitude = 131000)
        {
            this.altitude = altitude;
        }

        internal override void Activate()
        {
        }

        public override void Update(double dt)
        {
        }
    }
}
