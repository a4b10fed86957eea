/*
 * Data contracts for saved input bindings. InputSettings groups per-command entries into flight
 * and simulator lists. Each CommandSettings names its command and holds its keys, its controller
 * bindings and its axis tuning. The controller bindings are stored as text identifiers rather than
 * device objects.
 */
using System.Collections.Generic;
using Alvatec.Input;
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.Core
{
    /// <summary>
    /// Marked with DataContract, so only the DataMember properties are taken up by the data
    /// contract serializer.
    /// </summary>
    [DataContract]
    public class InputSettings
    {
        List<CommandSettings> iig;
        List<CommandSettings> iih;

        [DataMember]
        public List<CommandSettings> FlightCommands
        {
            set
            {
            }
        }

        [DataMember]
        public List<CommandSettings> SimulatorCommands
        {
            set
            {
            }
        }
    }

    [DataContract]
    public class CommandSettings
    {
        string iii;
        string iij;
        string iik;
        string iil;
        string iim;
        Key iin;
        Key iio;
        Key iip;
        int iiq;
        float iir;
        bool iis;

        [DataMember]
        public string CommandName
        {
            set
            {
            }
        }

        /// <summary>
        /// A button binding is stored as a device ID plus an object name on that device, and axis
        /// bindings use the same pair below.
        /// </summary>
        [DataMember]
        public string ButtonControllerDeviceID
        {
            set
            {
            }
        }

        [DataMember]
        public string ButtonControllerObjectName
        {
            set
            {
            }
        }

        [DataMember]
        public string AxisControllerDeviceID
        {
            set
            {
            }
        }

        [DataMember]
        public string AxisControllerObjectName
        {
            set
            {
            }
        }

        /// <summary>
        /// KeyboardKey and AlternateKey match the two key slots that AssignKey fills in
        /// InputService; ModifierKey has no counterpart there.
        /// </summary>
        [DataMember]
        public Key KeyboardKey
        {
            set
            {
            }
        }

        [DataMember]
        public Key AlternateKey
        {
            set
            {
            }
        }

        [DataMember]
        public Key ModifierKey
        {
            set
            {
            }
        }

        /// <summary>
        /// DeadZone is a whole number, while Sensitivity is a float and Invert a flag; together
        /// these three tune an axis binding.
        /// </summary>
        [DataMember]
        public int DeadZone
        {
            set
            {
            }
        }

        [DataMember]
        public float Sensitivity
        {
            set
            {
            }
        }

        [DataMember]
        public bool Invert
        {
            set
            {
            }
        }
    }
}
