/*
 * Gives each pilot status report a code equal to a PatternInstructionRequest value, so a report
 * and its instruction convert into each other by an integer cast.
 */
namespace Alvatec.InfiniteRunway.ATC
{
    /// <summary>
    /// Codes of the single pattern instructions a pilot reads back (PatternInstructionRequest).
    /// </summary>
    public static class PatternStatusReport
    {
        public enum StatusReport
        {
            /// <summary>
            /// Each member takes its paired instruction's value, so
            /// (StatusReport)PatternInstructionRequest.TurnBase yields AskCallLeftBase.
            /// </summary>
            AskCallRightDownWind = PatternInstructionRequest.ExtendDownwind,
            AskCallLeftBase = PatternInstructionRequest.TurnBase,
            AskCallBase = PatternInstructionRequest.CallYourBase,
            AskCallFinal = PatternInstructionRequest.ContinueInboud,
            AskCallPatternAltitude = PatternInstructionRequest.DescentToPatternAltitude,
            AskCallUpWind = PatternInstructionRequest.ExtendUpwind,
            AskCallUpCrossWind = PatternInstructionRequest.TurnCrosswind
        }
    }
}
