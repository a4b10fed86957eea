/*
 * Defines a heading knob on top of ValueKnobControl that stores a UI name and a state binding
 * path. Its overrides only call the base behaviour.
 */
using Alvatec.Framework;
using Microsoft.Xna.Framework;
using Alvatec.InfiniteRunway;
using UIKit;
using Point = Microsoft.Xna.Framework.Point;
using Rectangle=Microsoft.Xna.Framework.Rectangle;




namespace Alvatec.InfiniteRunway
{
	public class HeadingKnobControl:ValueKnobControl
	{
		string uiName;
		string stateBindingPath;
		public string StateBingingPath
		{
			get
			{
				return stateBindingPath;
			}
			// The binding path can only be set from within this assembly.
			internal set
			{
				stateBindingPath = value;
			}
		}



		public HeadingKnobControl(string uiName){
			this.uiName = uiName;

		}



		protected override void OnValueUpdated ()
		{

			base.OnValueUpdated ();
		}

		protected override void UpdateControlStateFromBinding ()
		{
			base.UpdateControlStateFromBinding ();
		}




		public override void Render (RenderingContext context)
		{
			base.Render (context);

		}




	}
}
