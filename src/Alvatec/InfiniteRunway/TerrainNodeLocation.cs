/*
 * Names the four compass quadrants a terrain node can occupy, with implicit values 0 to 3.
 */
namespace Alvatec.InfiniteRunway
{
	public enum TerrainNodeLocation
	{
		NorthEast,
		NorthWest,
		SouthEast,
		SouthWest,
	}
}
