/*
 * Shows one engine as a button labelled with its serial number and state, and starts or stops that
 * engine through the player's current aircraft controller when clicked. Render rebuilds the label
 * only when the engine's state differs from the last state it saw, then draws the button as usual.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;
using System.Text;

namespace Alvatec.InfiniteRunway
{
	public class EngineControl : Button
	{
		private IAircraftEngine engine;

		private string startText;

		private string stopText;

		private StringBuilder builder;

		private EngineState lastEngineState;

		public EngineControl(IAircraftEngine engine)
		{
			this.stopText = "Master";
			this.startText = "Master";
			this.builder = new StringBuilder(50);
			// The initial content is set here; Render refreshes it when the state changes.
			this.lastEngineState = EngineState.Off;
			this.engine = engine;
			this.SetContent(engine.SerialNo.ToString() + ": " + engine.State.ToString());
			base.ButtonClicked += new EventHandler(this.startStopButton_ButtonClicked);
			base.ContentAlign = HorizontalAlignment.Middle;
		}

		private void startStopButton_ButtonClicked(object sender, EventArgs e)
		{
			// Only the Off state starts the engine, and every other state sends a stop. ViewModel
			// must be a PlayerViewModel, or the cast throws.
			if (engine.State == EngineState.Off)
			{
				((PlayerViewModel)ViewModel).Controllers.CurrentAircraftController.StartEngine(engine);
				return;
			}
			((PlayerViewModel)ViewModel).Controllers.CurrentAircraftController.StopEngine(engine);
		}

		public override void Render(RenderingContext context)
		{
			if (lastEngineState != engine.State)
			{
				this.SetContent(engine.SerialNo.ToString() + ": " + engine.State.ToString());
				this.lastEngineState = engine.State;
			}
			base.Render(context);
		}
	}
}
