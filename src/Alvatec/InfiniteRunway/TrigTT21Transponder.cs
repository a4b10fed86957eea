/*
 * Simulates a powered transponder display per instrument instance. Create registers on and booted
 * states and resolves voltage and amp-draw handles for each named input. Update reads those
 * states, recomputes power, writes the on state back and draws only while powered. Static aircraft
 * and atmosphere handles and fonts are resolved lazily on the first powered frame and shared by
 * all instances; Destroy clears the handles so the next Update resolves them again. The screen
 * uses day or night colours and shows the fixed text 1200 above a flight-level readout from
 * pressure altitude.
 */
using System;
using System.Runtime.CompilerServices;
using Alvatec.Framework;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
	public static class TrigTT21Transponder
	{
		enum Status
		{
			Off,
			Booting,
			On,
		}

		/// <summary>
		/// Indexed by the handle's integer value; handles must be below 2048.
		/// </summary>
		static State[] states = new State[2048];
		struct State
		{
			public string Name;
			public bool IsOn;
			public double BootTime;
			public bool IsBooted;
			public StateHandle IsOnState;
			public StateHandle IsBootedState;
			public StateHandle[] InputVoltageHandle { get; internal set; }
			public StateHandle[] InputAmpDrawHandle { get; internal set; }
			public float AmpDraw {	get; internal set; }
			public float Voltage { get; internal set; }
		};

		static StateHandle isDayState = StateHandle.Invalid;
		static StateHandle com1FrequencyState = StateHandle.Invalid;
		static StateHandle pressureAltitudeState = StateHandle.Invalid;

		static System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();

		static int fontDejaVuSansCondensedBold6;
		static int fontDejaVuSansCondensedBold10;
		static int fontDejaVuSansCondensedBold12;

		public static void Destroy(InstrumentHandle handle)
		{
			StateManager.Unregister(states[(int)handle].Name + "/on");
			isDayState = StateHandle.Invalid;
			com1FrequencyState = StateHandle.Invalid;
			pressureAltitudeState = StateHandle.Invalid;
		}

		public static void Create(InstrumentHandle handle, string name, string[] inputs)
		{
			states[(int)handle].Name = name;
			states[(int)handle].IsOnState = StateManager.Register(name + "/on", false);
			states[(int)handle].IsBootedState = StateManager.Register(name + "/isbooted", false);

			states[(int)handle].InputVoltageHandle = new StateHandle[inputs.Length];
			states[(int)handle].InputAmpDrawHandle = new StateHandle[inputs.Length];

			for (int i = 0; i < inputs.Length; i++)
			{
				var input = inputs[i];
				states[(int)handle].InputVoltageHandle[i] = StateManager.GetHandle(input + "/voltage");
				states[(int)handle].InputAmpDrawHandle[i] = StateManager.GetHandle(input + "/amp_draw");
			}
		}

		/// <summary>
		/// Takes the highest voltage among the inputs and needs more than 23 to power on; with no
		/// inputs the voltage stays 0 and the unit turns off. E.g. inputs 12 and 24.5 give 24.5, so
		/// it is on. Turning on resets BootTime to 0, losing power clears both flags, and a booted
		/// unit pins BootTime at float.MaxValue.
		/// </summary>
		private static void CheckPowerStatus(ref State state)
		{
			bool inputOk = false;
			float voltage = 0.0f;

			for (int i = 0; i < state.InputVoltageHandle.Length; i++)
			{
				float inputVoltage;
				StateManager.GetValue(state.InputVoltageHandle[i], out inputVoltage);

				voltage = Math.Max(inputVoltage, voltage);
			}

			state.Voltage = voltage;

			if (state.Voltage > 23)
			{
				inputOk = true;
			}

			if (inputOk)
			{
				if (state.IsOn == false)
				{
					state.BootTime = 0;
					state.IsOn = true;
				}

				// Set only while powered; after power is lost the previous value is kept.
				state.AmpDraw = 2.0f;
			}
			else
			{
				state.IsOn = false;
				state.IsBooted = false;
			}

			if (state.IsBooted)
			{
				state.BootTime = float.MaxValue;
			}
		}

		public static void Update(InstrumentHandle handle, Microsoft.Xna.Framework.GameTime gameTime, Alvatec.Framework.RenderingContext rc, int width, int height)
		{
			ref State state = ref states[(int)handle];

			StateManager.GetValue(state.IsOnState, out state.IsOn);
			StateManager.GetValue(state.IsBootedState, out state.IsBooted);

			CheckPowerStatus(ref state);

			// Only the on flag is written back; IsBooted changes stay in the array state.
			StateManager.SetValue(state.IsOnState, state.IsOn);

			if (!state.IsOn) return;

			if (com1FrequencyState == StateHandle.Invalid)
			{
				com1FrequencyState = StateManager.GetHandle("aircraft/0/systems/comm_radios/com_1/frequency");
				pressureAltitudeState = StateManager.GetHandle("aircraft/0/pressure_altitude");
				isDayState = StateManager.GetHandle("atmosphere/isday");
			}

			// Font ids are cached on first use, with 0 taken to mean not yet loaded.
			if (fontDejaVuSansCondensedBold6 == 0)
			{
				fontDejaVuSansCondensedBold6 = rc.GetFont("DejaVuSansCondensed-Bold", 6);
				fontDejaVuSansCondensedBold10 = rc.GetFont("DejaVuSansCondensed-Bold", 10);
				fontDejaVuSansCondensedBold12 = rc.GetFont("DejaVuSansCondensed-Bold", 12);
			}

			// Day colours are the default when the day state cannot be resolved.
			bool isDay = true;
			if (isDayState != StateHandle.Invalid)
			{
				StateManager.GetValue(isDayState, out isDay);
			}

			Color drawBackgroundColor = Color.Black;
			Color textColor = Color.White;

			if (states[(int)handle].IsOn)
			{
				if(isDay)
				{
					drawBackgroundColor = new Color(0x92, 0x96, 0x85);
					textColor = new Color(0x5f, 0x61, 0x5c);
				}
				else
				{
					drawBackgroundColor = new Color(0xa9, 0xde, 0xfe);
					textColor = new Color(0x3b, 0x6e, 0xbd);
				}
			}
			else
			{
				drawBackgroundColor = Color.Black;
			}

			var displayBounds = new Rectangle(0, 0, width, height);
			rc.DrawRectangle(displayBounds, drawBackgroundColor, Color.Transparent, 1.0f, 0);

			float com1Freq = 120.0f;

			float pressureAlt = 0.0f;

			if (states[(int)handle].IsOn)
			{
				if (com1FrequencyState != StateHandle.Invalid)
				{
					StateManager.GetValue(com1FrequencyState, out com1Freq);
				}

				if(com1Freq == 0.0f)
				{
					com1Freq = 118.6f;
				}

				if (states[(int)handle].IsOn)
				{
					rc.DrawString("1200", displayBounds.X, displayBounds.Y, displayBounds.Width - 3, displayBounds.Height / 2, fontDejaVuSansCondensedBold12, textColor, TextFormatFlags.Top | TextFormatFlags.Right);

					if (pressureAltitudeState != StateHandle.Invalid)
					{
						StateManager.GetValue(pressureAltitudeState, out pressureAlt);
					}

					stringBuilder.Clear();
					stringBuilder.Append("ALT FL");
					// Flight level is pressure altitude in hundreds, rounded to an integer and
					// appended with a digit count of 3; e.g. 12340 gives 123.
					stringBuilder.AppendDecimal((int)Math.Round(pressureAlt / 100), 3, false);

					rc.DrawString(stringBuilder, displayBounds.X, displayBounds.Y + displayBounds.Height / 2, displayBounds.Width - 2, height / 2, fontDejaVuSansCondensedBold10, textColor, TextFormatFlags.Top | TextFormatFlags.Right);
				}
			}
		}
	}
}
