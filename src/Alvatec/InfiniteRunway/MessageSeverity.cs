/*
 * Three message severity levels, with implicit values 0, 1 and 2 in declaration order.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Alvatec.InfiniteRunway
{
	public enum MessageSeverity
	{
		Information,
		Warning,
		Error,
	}
}
