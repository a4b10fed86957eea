using System;

namespace Alvatec.InfiniteRunway
{
    public enum ATCSelectionStage { Airplane, Frequency, Message, Options, Send, None, AirportGroundInit, AirportArrival, AirportDeparture, Frequencies, Airlines, Aircraft }
    /// <summary>
    /// Error is its own terminal value, separate from Offline.
    /// </summary>
    public enum ConnectionStatus
    {
        Offline,
        Connecting,
        Online,
        Error
    } 

    /// <summary>
    /// Classification of aircraft
    /// </summary>
    public enum AircraftClass
    {
        /// <summary>
        /// Single Engine Piston
        /// </summary>
        SingleEnginePiston,
        /// <summary>
        /// Multi Engine Piston
        /// </summary>
        MultiEnginePiston,
        /// <summary>
        /// Single Engine TurboProp
        /// </summary>
        SingleEngineTurboProp,
        /// <summary>
        /// Multi Engine TurboProp
        /// </summary>
        MultiEngineTurboProp,
        /// <summary>
        /// Multi Engine Military TurboProp
        /// </summary>
        MultiEngineMilitaryTurboProp,
        /// <summary>
        /// Warbird
        /// </summary>
        Warbird,
        /// <summary>
        /// MilitaryJet
        /// </summary>
        MilitaryJet,
        /// <summary>
        /// LightJet
        /// </summary>
        LightJet,
        /// <summary>
        /// MediumJet
        /// </summary>
        MediumJet,
        /// <summary>
        /// HeavyJet
        /// </summary>
        HeavyJet,
        /// <summary>
        /// JumboJet
        /// </summary>
        JumboJet,
        /// <summary>
        /// RegionalJet
        /// </summary>
        RegionalJet,
        /// <summary>
        /// Unknown
        /// </summary>
        Unknown,
    }
}
