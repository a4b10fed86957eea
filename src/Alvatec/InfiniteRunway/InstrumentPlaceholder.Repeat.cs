/*
 * Has the same Create, Update and Destroy signatures as the other instrument classes here, each
 * taking an InstrumentHandle, but holds no fields and no per-instrument State.
 */
namespace Alvatec.InfiniteRunway
{
	using System.Runtime.CompilerServices;
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Graphics;
	using Alvatec.Framework;

	public static class InstrumentPlaceholder
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Update(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Destroy(InstrumentHandle handle)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Create(InstrumentHandle handle, string name, string[] inputs)
		{

		}
	}
}
