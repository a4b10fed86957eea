using System;
using Alvatec.Framework.Sim;

namespace Alvatec.InfiniteRunway.Core
{
    public class SimInterface
    {
        AircraftBase ijd;
        IEnvironment ije;
        IInputService ijf;
        IAviationDataManager ijg;
        Atmosphere ijh;
        static SimInterface iji;

        public AircraftBase Aircraft
        {
            set
            {
            }
        }

        public IEnvironment Environment
        {
            get
            {
                return ije;
            }
            internal set
            {
            }
        }

        public IInputService InputService
        {
            get
            {
                return ijf;
            }
            internal set
            {
            }
        }

        public IAviationDataManager AviationData
        {
            get
            {
                return ijg;
            }
            internal set
            {
            }
        }

        public Atmosphere Atmosphere
        {
            set
            {
            }
        }

        public static SimInterface Instance
        {
            set
            {
            }
        }

        public static double CurrentTime { get; }

        static float totalTime;
        public static void Update(float dt)
        {
        }
    }
}
