/*
 * Contract for a billing request, which exposes only its integer Id.
 */
namespace play.billing.v3
{
	public interface IBillingRequest
	{
		int Id { get; }
	}
}
