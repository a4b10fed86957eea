/*
 * Decides which packet types a client may receive, based on the client's version. The static
 * constructor registers minimum versions per type before first use. IsCompatible checks a client
 * version against the registered minimum and, unless minVersionOnly is set, against a registered
 * maximum.
 */
using System;
using System.Collections.Generic;

namespace Alvatec.InfiniteRunway.ATC
{
    public static class PacketVersionManager
    {
        static Dictionary<Type, Version> minVersionByType = new Dictionary<Type, Version>();
        static Dictionary<Type, Version> maxVersionByType = new Dictionary<Type, Version>();

        public static Version DefaultVersion = new Version(15,8);

        static PacketVersionManager()
        {
            minVersionByType[typeof(TowerSequencingRequest)] = new Version(16,3);
            minVersionByType[typeof(AircraftSequencingResponse)] = new Version(16,3);
            minVersionByType[typeof(TowerGoAroundResponse)] = new Version(16,3);

            minVersionByType[typeof(AircraftApproachRequestEx2)] = new Version(18, 1);
            minVersionByType[typeof(ApproachApproachResponseEx2)] = new Version(18, 1);

            minVersionByType[typeof(ApproachReportFieldInSightRequest)] = new Version(18, 1);

            minVersionByType[typeof(AircraftAirportInSightRequest)] = new Version(18, 1);

            minVersionByType[typeof(GroundProgressiveTaxiRequest)] = new Version(19, 2);
        }

        public static Version GetMinVersionForPacket(Type type)
        {
            Version min = DefaultVersion;
            minVersionByType.TryGetValue(type, out min);
            return min;
        }

        public static bool IsCompatible(Type type, Version clientVersion, bool minVersionOnly = false)
        {
            Version min = DefaultVersion;
            Version max = DefaultVersion;

            // A client that reports no version is treated as version 15.8.
            if (clientVersion == null)
                clientVersion = DefaultVersion;

            bool isCompatible = true;

            // Types with no entry pass the minimum check. For example, TowerSequencingRequest
            // needs 16.3, so a client at 15.8 fails and one at 16.3 passes, while
            // GroundProgressiveTaxiRequest needs 19.2 and rejects a client at 18.1.
            if (minVersionByType.TryGetValue(type, out min))
            {
                if (clientVersion >= min)
                    isCompatible = true;
                else
                    isCompatible = false;
            }

            // Setting minVersionOnly skips the upper-bound lookup entirely.
            if (!minVersionOnly && maxVersionByType.TryGetValue(type, out max))
            {
                if (clientVersion <= max)
                    isCompatible = true;
                else
                    isCompatible = false;
            }

            return isCompatible;
        }
    }
}
