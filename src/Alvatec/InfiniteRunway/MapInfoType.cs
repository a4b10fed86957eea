/*
 * Three map information kinds; MapItem is fixed at 0, the default.
 */
namespace Alvatec.InfiniteRunway
{
	public enum MapInfoType
	{
		MapItem =0,
		Weather,
		Airspace
	}
}
