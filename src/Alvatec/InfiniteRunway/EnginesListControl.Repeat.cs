/*
 * A grid subclass with a ControlsListBox field; its constructor adds no children, so every
 * instance starts empty.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Alvatec.Assets;
using Alvatec.Framework;
using Glyphs = Alvatec.Assets.Glyphs;

namespace Alvatec.InfiniteRunway
{
	public class EnginesListControl : Grid
	{
		private ControlsListBox listControl;

		public EnginesListControl()
		{
		}
	}
}
