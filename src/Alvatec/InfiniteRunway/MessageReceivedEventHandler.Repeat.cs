/*
 * Event delegate signature passing the raising object and a MessageReceivedEventArgs.
 */
namespace Alvatec.InfiniteRunway
{
    public delegate void MessageReceivedEventHandler(object sender, MessageReceivedEventArgs e);
}
