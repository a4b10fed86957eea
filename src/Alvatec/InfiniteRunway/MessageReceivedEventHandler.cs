namespace Alvatec.InfiniteRunway
{
	/// <summary>
	/// Method for handling the <see cref="MessageReceivedEventArgs"/>.
	/// </summary>
	/// <param name="sender">Entity that dispatched the event.</param>
	/// <param name="e">An object that indicates which message was received.</param>
	public delegate void MessageReceivedEventHandler (object sender, MessageReceivedEventArgs e);
}
