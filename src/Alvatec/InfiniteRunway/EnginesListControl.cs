/*
 * Builds a list holding one EngineControl per engine of the user aircraft, with rows 70 DPI-scaled
 * units tall. The list is filled only once, in the constructor.
 */
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
	public class EnginesListControl : Grid
	{
		ControlsListBox listControl;

		public EnginesListControl ()
		{
			listControl = new ControlsListBox ();
			listControl.ItemHeight = UIUtils.ScaleForCurrentDPI (70);
			AddChild (0, 0, listControl);

			foreach (var engine in Core.UserAircraft.Instance.Systems.Engines) {
				listControl.AddControl (new EngineControl (engine));
			}
		}


	}

}
