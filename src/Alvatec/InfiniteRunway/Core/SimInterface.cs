/*
 * A shared access point to the running simulation's aircraft, environment, input service, aviation
 * data and atmosphere, reached through the static Instance. Outside this assembly, code can
 * replace only the aircraft and atmosphere; the environment, input service and aviation data are
 * set inside the assembly. The static Update takes a frame time step.
 */
using System;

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
            get
            {
                return ijd;
            }
            set
            {
                ijd = value;
            }
        }

        public IEnvironment Environment
        {
            get
            {
                return ije;
            }
            // The setter is internal, so only code in this assembly can swap the environment;
            // InputService and AviationData follow the same rule.
            internal set
            {
                ije = value;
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
                ijf = value;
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
                ijg = value;
            }
        }

        public Atmosphere Atmosphere
        {
            get
            {
                return ijh;
            }
            set
            {
                ijh = value;
            }
        }

        /// <summary>
        /// Publicly settable and never checked, so whichever code assigns last decides what every
        /// caller of Instance sees.
        /// </summary>
        public static SimInterface Instance
        {
            get
            {
                return iji;
            }
            set
            {
                iji = value;
            }
        }

        public static double CurrentTime { get; }

        static float totalTime;
        /// <summary>
        /// Static, like CurrentTime, so it is called on the type and needs no Instance.
        /// </summary>
        public static void Update(float dt)
        {
        }
    }
}
