namespace Alvatec.InfiniteRunway.ATC
{
    /// <summary>
    /// Tower's response to an aircraft regarding pattern instructions
    /// </summary>
    [MessageMetadata(ATCEntityType.Tower)]
    public class AircraftPatternInstructionResponse : ATCMessage
    {
        /// <summary>
        /// Pattern-instruction reply, counted as an acknowledgement.
        /// </summary>
        public AircraftPatternInstructionResponse():base()
        {

        }

        public override bool IsAcknowledge
        {
            get { return true; }
        }
    }
}
