/*
 * A grid row for one SimulatorCommand, with a name label, primary and alternate binding labels,
 * reset and delete buttons, and a list of joystick motion items. Every method body is empty, so
 * neither constructor builds children and all fields keep their defaults.
 */
using System;
using System.Collections.Generic;
using Md = Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Alvatec.Assets;
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;
using Alvatec.Input;

namespace Alvatec.InfiniteRunway
{
	public class GameControlsKeySetup : Grid
	{
		private TextBlock commandNameTextBlock;
		private TextBlock buttonCommandTextBlock;
		private TextBlock altButtonCommandTextBlock;
		private SimulatorCommand simulatorCommand;
		private List<JoystickMotionDetectionItem> motionItems;
		private bool assignmentPending;
		private bool alternateButton;
		private Button resetButton;
		private Button deleteButton;

		public GameControlsKeySetup ()
		{
		}

		void deleteButton_ButtonClicked (object sender, EventArgs e)
		{
		}

		void resetButton_ButtonClicked (object sender, EventArgs e)
		{
		}

		/// <summary>
		/// The argument is not copied to the simulatorCommand field, which stays null after this
		/// constructor.
		/// </summary>
		public GameControlsKeySetup(SimulatorCommand simulatorCommand)
		{
		}

		void buttonCommandTextBlock_Tapped(object sender, EventArgs e)
		{
		}

		void altButtonCommandTextBlock_Tapped(object sender, EventArgs e)
		{
		}

		private void BeginBinding()
		{

		}

		void Keyboard_ButtonPressed (object sender, EventArgs e)
		{
		}

		protected override void UpdateDataContext()
		{
		}


		public override void Update(float p)
		{
		}

		private void ValidateCommands()
		{
		}

		void deadZoneSlider_SliderPositionChanged(object sender, SliderPositionChangedEventArgs e)
		{

		}

		private void EndBinding()
		{
		}

		public override void Render(RenderingContext context)
		{
		}
	}
}
