using System;
using System.Linq;

namespace Alvatec.InfiniteRunway
{
    /// <summary>Defines the type of message to display.</summary>
    [Flags]
    public enum MessageType
    {
        /// <summary>Message from other ATC user.</summary>
        ATCOthers = 1 << 0,
        /// <summary>General information message.</summary>
        Information = 1 << 1,
        /// <summary>Warning message including yellow color.</summary>
        Warning = 1 << 2,
        /// <summary>Message from a human ATC controller.</summary>
        ATCSelf = 1 << 3,
        /// <summary>Message from automated ATC.</summary>
        ATCController = 1 << 4,
        /// <summary>General error message including red color and max duration.</summary>
        Error = 1 << 5,
        /// <summary>Violation warning.</summary>
        ViolationWarning = 1 << 6,
        /// <summary>Violation information.</summary>
        ViolationReport = 1 << 7,
        /// <summary>Violation information.</summary>
        Reported = 1 << 8,
        /// <summary>General warning shown in planning view.</summary>
        MasterWarning = 257,
        /// <summary>General error shown in planning view.</summary>
        MasterError = 258,
        /// <summary>General info shown in planning view.</summary>
        MasterInformation = 259
    }
}
