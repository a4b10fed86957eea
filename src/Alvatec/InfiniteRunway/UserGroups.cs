/*
 * Declares an empty public class with no members, state or behaviour.
 */
namespace Alvatec.InfiniteRunway
{
	public class UserGroups
	{
	}
}
