/*
 * A grid row with the controls for one FlightCommandAxis: a name label, a tappable binding label,
 * dead-zone and sensitivity sliders, an invert check box, an axis value display, and reset and
 * delete buttons. Only two handlers have bodies. A tap on the binding label calls BeginBinding,
 * and a dead-zone slider move writes its value into the axis command.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Alvatec.Assets;
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;
using Alvatec.Input;

namespace Alvatec.InfiniteRunway
{
	public class GameControlsAxisSetup : Grid
	{
        private TextBlock commandNameTextBlock;
		private TextBlock buttonCommandTextBlock;
		private Slider deadZoneSlider;
		private FlightCommandAxis axisCommand;
		private Grid axisConfigurationGrid;
		private bool assignmentPending;
		private List<JoystickMotionDetectionItem> motionItems;
		private Slider sensitivitySlider;
		private AxisValueControl axisValueControl;
		private CheckBox invertCheckBox;
		private Button resetButton;
		private Button deleteButton;

		public GameControlsAxisSetup() {
        }

		void resetButton_ButtonClicked(object sender, EventArgs e) {
            
		}

		void deleteButton_ButtonClicked(object sender, EventArgs e) {
			
		}

		public GameControlsAxisSetup(FlightCommandAxis axisCommand) {
		}

		void buttonCommandTextBlock_Tapped(object sender, EventArgs e) {
			BeginBinding();
		}

		void BeginBinding()
		{
        }

		private void Keyboard_ButtonPressed(object sender, EventArgs e)
        {
            // The as cast yields null when the sender is not a KeyboardDevice.
            Alvatec.Inputs.KeyboardDevice keyboard = sender as Alvatec.Inputs.KeyboardDevice;

        }

		protected override void UpdateDataContext()
		{
		}


		public override void Update(float p)
		{
		}

		void deadZoneSlider_SliderPositionChanged(object sender, SliderPositionChangedEventArgs e)
		{
			// The parameterless constructor leaves axisCommand null, and then a slider move
			// changes nothing; the int cast truncates, so 12.7 becomes 12.
			if ( axisCommand != null ) {
				axisCommand.DeadZone = (int)e.Value;
			}

		}

		private void EndBinding()
		{
		}

        public override void Render(RenderingContext context)
        {
        }
	}
}
