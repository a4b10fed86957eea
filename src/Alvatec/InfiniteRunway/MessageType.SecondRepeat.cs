namespace Alvatec.InfiniteRunway {
	using System;

	/// <summary>
	/// The Master values combine bits: MasterWarning 257 is Reported | ATCOthers, MasterError 258
	/// is Reported | Information, and MasterInformation 259 sets all three bits.
	/// </summary>
	[Flags]
    public enum MessageType {
        ATCOthers = 1,
        Information = 2,
        Warning = 4,
        ATCSelf = 8,
        ATCController = 16,
        Error = 32,
        ViolationWarning = 64,
        ViolationReport = 128,
        Reported = 256,
        MasterWarning = 257,
        MasterError = 258,
        MasterInformation = 259
    }
}
