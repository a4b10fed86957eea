/*
 * Callbacks told when the billing connection is made and when it is lost.
 */
namespace play.billing.v3
{
	public interface IPlayListener
	{
		void Connected();
		void Disconnected();
	}
}
