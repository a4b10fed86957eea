/*
 * Each frame, Update reads the shared on and booted flags, runs CheckPowerStatus against the bus
 * voltages resolved in Create, and writes the on flag back. When unpowered it returns before
 * drawing anything. When powered it looks up the shared COM1 and day-state handles and the fonts
 * once, fills the background with the day or night colour, and right-aligns two lines of text: the
 * live COM1 frequency on top and a fixed frequency string below. Create must run for a handle
 * before its first Update, because the power check reads the input handle array that Create
 * allocates.
 */
using System;
using System.Runtime.CompilerServices;
using Alvatec.Framework.Audio;
using Alvatec.Framework;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
	/// <summary>
	/// Radio display with the same bus-voltage power logic and day and night colours as the
	/// transponder, showing the COM1 frequency above a second frequency.
	/// </summary>
	public static class TrigTY91Com
	{
		enum Status
		{
			Off,
			Booting,
			On,
		}

		/// <summary>
		/// One state per instrument handle; handles must stay below 2048.
		/// </summary>
		static State[] states = new State[2048];
		/// <summary>
		/// The struct sits by value in the array, so Update takes a ref to the slot and passes it
		/// by ref to CheckPowerStatus to keep their changes.
		/// </summary>
		struct State
		{
			public string Name;
			public bool IsOn;
			public double BootTime;
			public bool IsBooted;
			public StateHandle IsOnState;
			public StateHandle IsBootedState;
			/// <summary>
			/// Sized to the number of inputs in Create; with no inputs it is an empty array, not
			/// null.
			/// </summary>
			public StateHandle[] InputVoltageHandle { get; internal set; }
			public StateHandle[] InputAmpDrawHandle { get; internal set; }
			public float AmpDraw { get; internal set; }
			public float Voltage { get; internal set; }
		};
		/// <summary>
		/// These handles are shared by all instances and looked up on the first update; Destroy
		/// clears them so the lookup runs again.
		/// </summary>
		private static StateHandle isDayState = StateHandle.Invalid;
		static StateHandle com1FrequencyState = StateHandle.Invalid;

		static System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();

		static int fontDejaVuSansCondensedBold6;
		static int fontDejaVuSansCondensedBold7;
		static int fontDejaVuSansCondensedBold8;
		static int fontDejaVuSansCondensedBold10;
		static int fontDejaVuSansCondensedBold11;
		static int fontDejaVuSansCondensedBold12;
		static int fontDejaVuSansCondensedBold13;
		static int fontDejaVuSansCondensedBold14;
		static int fontDejaVuSansCondensedBold16;
		static int fontDejaVuSansCondensedBold18;
		static int fontDejaVuSansCondensedBold22;

		/// <summary>
		/// Only the shared handles are cleared here; the per-handle on and isbooted registrations
		/// stay in place.
		/// </summary>
		public static void Destroy(InstrumentHandle handle)
		{
			isDayState = StateHandle.Invalid;
			com1FrequencyState = StateHandle.Invalid;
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
				// Names are joined per input, so an input named "bus1" reads "bus1/voltage" and
				// "bus1/amp_draw".
				states[(int)handle].InputVoltageHandle[i] = StateManager.GetHandle(input + "/voltage");
				states[(int)handle].InputAmpDrawHandle[i] = StateManager.GetHandle(input + "/amp_draw");
			}
		}

		/// <summary>
		/// Any one input above 23 V turns the unit on; with no inputs it stays off.
		/// </summary>
		private static void CheckPowerStatus(ref State state)
		{
			bool inputOk = false;
			float voltage = 0.0f;

			for (int i = 0; i < state.InputVoltageHandle.Length; i++)
			{
				float inputVoltage;
				StateManager.GetValue(state.InputVoltageHandle[i], out inputVoltage);

				// For example, inputs of 12 V and 24.5 V give 24.5 V, which passes the check
				// below; exactly 23 V does not, since the test is strictly greater.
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
					// BootTime is reset only on the off-to-on transition.
					state.BootTime = 0;
					state.IsOn = true;
				}

				// Set to a fixed 2.0 on every powered frame.
				state.AmpDraw = 2.0f;
			}
			else
			{
				state.IsOn = false;
				// Losing power also clears IsBooted, so the next power-up starts unbooted.
				state.IsBooted = false;
			}

			if (state.IsBooted)
			{
				// Once booted, BootTime is pinned at float.MaxValue on every call.
				state.BootTime = float.MaxValue;
			}
		}

		public static void Update(InstrumentHandle handle, Microsoft.Xna.Framework.GameTime gameTime, Alvatec.Framework.RenderingContext rc, int width, int height)
		{
			ref State state = ref states[(int)handle];

			// Seeding the flags from shared state lets a value set elsewhere feed into this
			// frame's power check.
			StateManager.GetValue(state.IsOnState, out state.IsOn);
			StateManager.GetValue(state.IsBootedState, out state.IsBooted);

			CheckPowerStatus(ref state);

			// Only the on flag is written back; IsBooted is not stored to its shared state here.
			StateManager.SetValue(state.IsOnState, state.IsOn);

			if (!state.IsOn)
			{
				return;
			}

			// The COM1 handle also guards the day-state lookup, so both are resolved together, and
			// again after Destroy resets them.
			if (com1FrequencyState == StateHandle.Invalid)
			{
				com1FrequencyState = StateManager.GetHandle("aircraft/0/systems/comm_radios/com_1/frequency");
				isDayState = StateManager.GetHandle("atmosphere/isday");
			}

			// Fonts load once; a zero first handle means they are not loaded yet.
			if (fontDejaVuSansCondensedBold6 == 0)
			{
				fontDejaVuSansCondensedBold6 = rc.GetFont("DejaVuSansCondensed-Bold", 6);
				fontDejaVuSansCondensedBold7 = rc.GetFont("DejaVuSansCondensed-Bold", 7);
				fontDejaVuSansCondensedBold8 = rc.GetFont("DejaVuSansCondensed-Bold", 8);
				fontDejaVuSansCondensedBold10 = rc.GetFont("DejaVuSansCondensed-Bold", 10);
				fontDejaVuSansCondensedBold11 = rc.GetFont("DejaVuSansCondensed-Bold", 11);
				fontDejaVuSansCondensedBold12 = rc.GetFont("DejaVuSansCondensed-Bold", 12);
				fontDejaVuSansCondensedBold13 = rc.GetFont("DejaVuSansCondensed-Bold", 13);
				fontDejaVuSansCondensedBold14 = rc.GetFont("DejaVuSansCondensed-Bold", 14);
				fontDejaVuSansCondensedBold16 = rc.GetFont("DejaVuSansCondensed-Bold", 16);
				fontDejaVuSansCondensedBold18 = rc.GetFont("DejaVuSansCondensed-Bold", 18);
				fontDejaVuSansCondensedBold22 = rc.GetFont("DejaVuSansCondensed-Bold", 22);
			}

			// Defaults to true, giving day colours, when the day-state handle did not resolve.
			bool isDay = true;
			if (isDayState != StateHandle.Invalid)
			{
				StateManager.GetValue(isDayState, out isDay);
			}

			Color drawBackgroundColor = Microsoft.Xna.Framework.Color.Black;

			Color textColor = Microsoft.Xna.Framework.Color.White;

			if (states[(int)handle].IsOn)
			{
				if (isDay)
				{
					drawBackgroundColor = new Microsoft.Xna.Framework.Color(0x92, 0x96, 0x85);
					textColor = new Microsoft.Xna.Framework.Color(0x5f, 0x61, 0x5c);
				}
				else
				{
					drawBackgroundColor = new Microsoft.Xna.Framework.Color(0xa9, 0xde, 0xfe);
					textColor = new Microsoft.Xna.Framework.Color(0x3b, 0x6e, 0xbd);
				}
			}
			else
			{
				drawBackgroundColor = Microsoft.Xna.Framework.Color.Black;
			}

			Microsoft.Xna.Framework.Rectangle displayBounds = new Microsoft.Xna.Framework.Rectangle(0, 0, width, height);

			rc.DrawRectangle(displayBounds, drawBackgroundColor, Microsoft.Xna.Framework.Color.Transparent, 1.0f, 0);

			if (!states[(int)handle].IsOn)
			{
				return;
			}

			// 120.0 is shown only when the COM1 handle did not resolve; a resolved handle
			// overwrites it.
			float com1Freq = 120.0f;
			if (com1FrequencyState != StateHandle.Invalid)
			{
				StateManager.GetValue(com1FrequencyState, out com1Freq);
			}

			// A zero frequency is treated as unset and shown as 118.6.
			if (com1Freq == 0.0f)
			{
				com1Freq = 118.6f;
			}

			stringBuilder.Clear();
			// Three decimal places; for example, 121.5 shows as 121.500.
			stringBuilder.AppendFixedPoint(com1Freq, 3);

			// Top half of the display, right-aligned with a 3 px inset from the right edge.
			rc.DrawString(stringBuilder, displayBounds.X, displayBounds.Y, displayBounds.Width - 3, displayBounds.Height / 2, fontDejaVuSansCondensedBold11, textColor, TextFormatFlags.Top | TextFormatFlags.Right);
			// The lower half always shows this fixed string; it is not read from any state.
			rc.DrawString("135.275", displayBounds.X, displayBounds.Y + displayBounds.Height / 2, displayBounds.Width - 3, displayBounds.Height / 2, fontDejaVuSansCondensedBold11, textColor, TextFormatFlags.Top | TextFormatFlags.Right);
		}
	}
}
