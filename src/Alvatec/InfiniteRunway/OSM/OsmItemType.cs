/*
 * OSM item kinds with implicit values: Node = 0, Relation = 1, Way = 2.
 */
namespace Alvatec.InfiniteRunway.OSM
{
	public enum OsmItemType
	{
		Node,
		Relation,
		Way,
	}
}
