/*
 * A grid with a group-name label field; the constructor neither creates the label nor uses name.
 */
using Alvatec.Assets;
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway
{
	public class GameControlSetupGroup : Grid
	{
		private TextBlock groupNameTextBlock;

		public GameControlSetupGroup (string name)
		{
		}
	}
}
