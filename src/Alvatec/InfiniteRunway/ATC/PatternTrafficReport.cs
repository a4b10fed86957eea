namespace Alvatec.InfiniteRunway.ATC
{
    /// <summary>
    /// Codes of the pattern instructions that carry a sequence number and traffic to follow
    /// (PatternInstructionRequest).
    /// </summary>
    public static class PatternTrafficReport
    {
        public enum TrafficReport
        {
            RepeatTheNumbers = PatternInstructionRequest.Sequencing,
            CancelLandingClranceForIn = PatternInstructionRequest.CancelLandingClearance
        }
    }
}
