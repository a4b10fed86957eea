/*
 * Write-only properties for an airspace's location, floor, ceiling, radius, class and airport,
 * next to private fields of the same kinds.
 */
using ProtoBuf;

namespace Alvatec.InfiniteRunway
{
    public class ATCAirspace
    {
        float floor, ceiling, radius;
        AirportClassification cls;
        AirportDefinition airport;


        public Coordinate Location
        {
            set { ; }
        }

        public float Floor
        {
            set { ; }
        }

        public float Ceiling
        {
            set { ; }
        }

        public float Radius
        {
            set { ; }
        }

        public AirportClassification Class
        {
            set { ; }
        }

        public AirportDefinition Airport
        {
            set { ; }
        }
    }
}
