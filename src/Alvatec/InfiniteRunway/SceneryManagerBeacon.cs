/*
 * Beacon item: the constructor tags it with the Beacon object type, and it adds a beacon type.
 */
using System;

using Alvatec.Framework.Utils;

namespace Alvatec.InfiniteRunway
{
    public class SceneryManagerBeacon : SceneryManagerItemBase
    {
        public SceneryManagerBeacon()
        {
            ObjectType = SceneryObjectType.Beacon;
        }

        [PropertyName("Type", "", 1)]
        public BeconType BeaconType { get; set; }
    }
}
