/*
 * A button that shows one engine's state and toggles it on click. Each Render picks a top label
 * and a bottom readout, which is N1 for the two advanced engine types and RPM as a share of MaxRPM
 * for any other. The readout blinks every half second while the engine is starting, and also while
 * it is off or stopping in the air. The button's own Text is cleared every frame, and both strings
 * are drawn into the top and bottom halves of its bounds after the base render.
 */
using System;
using System.Text;
using Alvatec.InfiniteRunway.Core;
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Resources;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
	public class EngineControl : Button
	{
		IAircraftEngine engine;
		EngineState lastEngineState;
		string startText = string.Empty;
		string stopText = string.Empty;
		StringBuilder builder = new StringBuilder();

		public EngineControl (IAircraftEngine engine)
		{
			UIUtils.ScalingType = ScalingType.Dpi;

			this.engine = engine;
			startText = string.Format ("ENG {0}", engine.EngineIndex + 1);
			stopText = string.Format ("ENG {0}", engine.EngineIndex + 1);
			
			this.ButtonClicked += startStopButton_ButtonClicked;

			// Sets the initial label. A Stopping engine matches none of these branches, so Text
			// keeps its default until Render clears it.
			if (engine.EngineState == EngineState.Runnning) {
				this.Text = stopText;
			} else if (engine.EngineState == EngineState.Starting) {
				this.Text = stopText;
			} else if (engine.EngineState == EngineState.Off) {
				this.Text = startText;
			}
			this.lastEngineState = engine.EngineState;
		}

		void startStopButton_ButtonClicked(object sender, EventArgs e)
		{
			// Starting counts as on, so a click during start-up stops the engine. Stopping counts
			// as off, so a click while winding down starts it again.
			if (engine.EngineState == EngineState.Runnning || engine.EngineState == EngineState.Starting) {
				engine.AutoStop ();
			} else if (engine.EngineState == EngineState.Off || engine.EngineState == EngineState.Stopping) {
				engine.AutoStart (false);
			}
		}

		public override void Render (RenderingContext context)
		{
			builder.Clear ();
			// Text comes out empty only if the state matches none of the four branches below.
			string text = string.Empty;
			
			if (engine.EngineState == EngineState.Runnning) {
				text = stopText;
			} else if (engine.EngineState == EngineState.Starting) {
				text = stopText;
			} else if (engine.EngineState == EngineState.Stopping) {
				text = startText;
			} else if (engine.EngineState == EngineState.Off) {
				text = startText;
			}
			
			bool isOn = false;
			
			if (engine.EngineState == EngineState.Starting) {
				// Integer division makes the result flip every 500 ms. For example, TickCount 1200
				// gives 2, which is even, so the readout is hidden; 1700 gives 3, which is odd, so
				// it is shown in orange.
				if (Environment.TickCount / 500 % 2 == 0) {
					isOn = false;
				} else {
					isOn = true;
					ForegroundColor = Microsoft.Xna.Framework.Color.Orange;
				}
			} else if (engine.EngineState == EngineState.Runnning) {
				isOn = true;
				ForegroundColor = Microsoft.Xna.Framework.Color.LightGreen;
			} else if (engine.EngineState == EngineState.Off || engine.EngineState == EngineState.Stopping) {
				// An off engine on the ground shows a steady white readout. In the air it blinks
				// red as a warning.
				if (UserAircraft.Instance.State.IsOnGround) {
					isOn = true;
					ForegroundColor = Microsoft.Xna.Framework.Color.White;
				} else {
					if (Environment.TickCount / 500 % 2 == 0) {
						isOn = false;
					} else {
						isOn = true;
						ForegroundColor = Microsoft.Xna.Framework.Color.Red;
					}
				}
			}
			
			// When isOn is false the builder stays empty, so the bottom line is blank for that
			// frame. This is how the blink is produced. ForegroundColor then keeps its last value.
			if (isOn) {
				if (engine is GenericAdvancedJetEngine) {
					// N1 is a fraction of 1. Above 1.0 the colour is forced to orange. For
					// example, N1 0.873 rounds to 87 and is shown as "87% N1".
					if ((engine as GenericAdvancedJetEngine).N1 > 1.0f) {
						ForegroundColor = Microsoft.Xna.Framework.Color.Orange;
					}
					builder.AppendDecimal ((Int64)Math.Round ((engine as GenericAdvancedJetEngine).N1 * 100.0), 0);
					builder.Append ("% N1");
				} else if (engine is GenericAdvancedTurbineEngine) {
					if ((engine as GenericAdvancedTurbineEngine).N1 > 1.0f) {
						ForegroundColor = Microsoft.Xna.Framework.Color.Orange;
					}
					builder.AppendDecimal ((Int64)Math.Round ((engine as GenericAdvancedTurbineEngine).N1 * 100.0), 0);
					builder.Append ("%");
				} else {
					// For example, RPM 1800 with MaxRPM 2400 gives 75 and is shown as "75%".
					builder.AppendDecimal ((Int64)Math.Round (engine.RPM / engine.MaxRPM * 100.0), 0);
					builder.Append ("%");
				}
			}
			// Clearing Text keeps base.Render from drawing its own label over the two strings
			// drawn below.
			Text = string.Empty;
			
			lastEngineState = engine.EngineState;
			base.Render (context);
			
			Rectangle titleRectangle = new Rectangle (TransformedBounds.X, TransformedBounds.Y, TransformedBounds.Width, TransformedBounds.Height / 2);
			// Both halves use Height / 2. With a height of 71, each half is 35 tall and the bottom
			// half starts at Y + 35.
			Rectangle descriptionRectangle = new Rectangle (TransformedBounds.X, TransformedBounds.Y + TransformedBounds.Height / 2, TransformedBounds.Width, TransformedBounds.Height / 2);

			context.DrawString (text, ref titleRectangle, Font, Microsoft.Xna.Framework.Color.White, VerticalAlignment.Center, HorizontalAlignment.Center);
			context.DrawString (builder.ToString(), ref descriptionRectangle, Font, ForegroundColor, VerticalAlignment.Bottom, HorizontalAlignment.Center);

		}
	}
}
