/*
 * Lists the steps of the controller-message selection flow, in order.
 */
namespace Alvatec.InfiniteRunway
{
    public enum ATCSelectionStage
    {
        Airplane,
        Frequency,
        Message,
        Options,
        Send
    }
}
