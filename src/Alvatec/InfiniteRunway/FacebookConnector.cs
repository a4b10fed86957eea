/*
 * Declares a public class with no members.
 */
using Alvatec.Framework;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
	public class FacebookConnector
	{
	}
}
