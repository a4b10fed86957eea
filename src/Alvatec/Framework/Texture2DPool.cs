/*
 * Closes the generic BufferPool over Texture2D and adds no members of its own.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Alvatec.Framework
{
	public class Texture2DPool : BufferPool<Texture2D>
	{
	}
}
