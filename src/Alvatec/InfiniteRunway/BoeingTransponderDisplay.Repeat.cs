/*
 * Shows a transponder face. Create fills the per-handle State with the name, the IsOn and IsBooted
 * bindings and a voltage and amp-draw binding for each power input, and it reloads static fonts
 * shared by every instrument of this type. Update copies the slot, syncs IsOn, runs
 * CheckPowerStatus, draws by time since boot and stores the slot back. After the boot phases it
 * shows a black face, the code 1200 in the LED font and a grey line along the bottom strip.
 */
using System.Runtime.CompilerServices;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Alvatec;
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway {
	public static class BoeingTransponderDisplay {
		private static System.Text.StringBuilder stringBuilder;
		private static int font6, font7, font8, font10, font11, font12, font13, font14, font16, font18, font22, lcd;

		private struct State {
			public string Name;
			public bool IsOn, IsBooted;
			public double BootTime;
			public StateHandle IsOnState;
			public StateHandle IsBootedState;
			public StateHandle[] InputVoltageHandle { get; internal set; }
			public StateHandle[] InputAmpDrawHandle { get; internal set; }
			public float AmpDraw { get; internal set; }
			public float Voltage { get; internal set; }
		}

		private static State[] states;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Create(InstrumentHandle handle, string name, string[] inputs) {
			var state = handle == InstrumentHandle.Invalid ? new State() : states[(int)handle];

			state.Name = name;

			stringBuilder = new System.Text.StringBuilder();

			font6 = IFace.LoadFont("DIN_Alternate12");
			font7 = IFace.LoadFont("DejaVuSansMono26");
			font8 = IFace.LoadFont("Helvetica8_MultiWidth");
			font10 = IFace.LoadFont("DejaVuSansCondensedBold25");
			font11 = IFace.LoadFont("DejaVuSans25");
			font12 = IFace.LoadFont("DejaVuSans32");
			font13 = IFace.LoadFont("DejaVuSansCondensedBold15");
			font14 = IFace.LoadFont("HelveticaNeueMed18");
			font16 = IFace.LoadFont("DejaVuSansCondensed29");
			font18 = IFace.LoadFont("DejaVuSans26");
			font22 = IFace.LoadFont("DejaVuSansCondensed30.spritefont");
			lcd = IFace.LoadFont("LED");

			state.InputVoltageHandle = new StateHandle[PluginApi.Framework.Wasm.UiApi.NumberOfInputs];
			state.InputAmpDrawHandle = new StateHandle[PluginApi.Framework.Wasm.UiApi.NumberOfInputs];

			for (int i = 0; i < PluginApi.Framework.Wasm.UiApi.NumberOfInputs; i++) {
				state.InputVoltageHandle[i] = StateManager.Bind<float>(string.Format("{0}/Input{1}/{2}/Voltage", name, i, inputs[i]));
				state.InputAmpDrawHandle[i] = StateManager.Bind<float>(string.Format("{0}/Input{1}/{2}/AmpDraw", name, i, inputs[i]));
			}

			state.IsOnState = StateManager.Bind<bool>(name + "/IsOn");
			state.IsBootedState = StateManager.Bind<bool>(name + "/IsBooted");

			states[(int)handle] = state;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Destroy(InstrumentHandle handle) {
			states[(int)handle] = default;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void CheckPowerStatus(ref State state) {
			float voltage = 0.0f;
			float ampDraw = 0.0f;
			for (int i = 0; i < PluginApi.Framework.Wasm.UiApi.NumberOfInputs; i++) {
				float v = state.InputVoltageHandle[i].GetSingle();

				if (v > 0.0f) {
					voltage = v;
					ampDraw += state.InputAmpDrawHandle[i].GetSingle();
				}
			}
			// Input 0 at 24 V drawing 0.5 A and input 1 at 27 V drawing 0.25 A give voltage 27,
			// the last positive reading. The draw is 0.75, stored as 1.5 when on.
			state.AmpDraw = ampDraw * (state.IsOn ? 2.0f : 0.15f);
			state.Voltage = voltage;

			bool inApu = StateManager.Current.Time <= 30 && StateManager.Current.Time >= 0;
			// Airborne after the first 30 s of simulation time, any positive draw counts. On the
			// ground the voltage must be under 1.5 or over 17.
			bool powerAvailable = ampDraw > 0.0f && (voltage < 1.5f || voltage > 17.0f || (!StateManager.Current.OnGround && !inApu));

			if (!powerAvailable && state.IsBooted) state.IsBooted = false;

			if (state.IsOn) {
				if (powerAvailable && !state.IsBooted) {
					state.BootTime = StateManager.Current.Time;
					state.IsBooted = true;
				}
			} else {
				if (state.IsBooted) state.IsBooted = false;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Update(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height) {
			const int fullScreenWidth = 768;
			const int fullScreenHeight = 768;

			var scaleX = width / ((float)fullScreenWidth);
			var scaleY = height / ((float)fullScreenHeight);

			var fullScreenBounds = new Rectangle(0, 0, width, height);
			// These rectangles are raw pixels; only the text positions use scaleX and scaleY.
			var viewResetButtonRect = new Rectangle(418, 78, 24, 24);
			var menuRect = new Rectangle(517, 311, 35, 30);
			var avionixRect = new Rectangle(0, 705, 768, 9);

			var state = handle == InstrumentHandle.Invalid ? new State() : states[(int)handle];

			var isOn = state.IsOnState.GetBoolean();
			var isBooted = state.IsBootedState.GetBoolean();

			// Only IsOn is copied from its binding. The IsBooted read is not applied, so boot
			// state carries over in states from the previous frame.
			if (isOn != state.IsOn) {
				state.IsOn = isOn;
			}
			CheckPowerStatus(ref state);

			if (state.IsBooted) {
				double timeSinceADIRUStart = StateManager.Current.Time - state.BootTime;

				// XPDR is issued on every booted frame, ahead of the phase fill below.
				IFace.DrawString(font22, "XPDR", new Vector2(45 * scaleX, 30 * scaleY), Color.White);

				// Boot phases are measured in seconds since BootTime: red up to 0.5, black up to
				// 1.5, then the working face. If booted at 40.0, time 40.3 is red and 41.2 is
				// black.
				if (timeSinceADIRUStart <= 0.5) {
					IFace.FillRectangle(fullScreenBounds, Color.Red);
				} else if (timeSinceADIRUStart <= 1.5) {
					IFace.FillRectangle(fullScreenBounds, Color.Black);
				} else {
					rc.FillRectangle(fullScreenBounds, Color.Black);
					// The text position scales with the surface and sits at 30,100 on a 768-square
					// face. The colour is RGBA 255,201,14,255.
					rc.DrawString(lcd, "1200", new Vector2(30 * scaleX, 100 * scaleY), new Color(255, 201, 14, 255));
					// The line runs from the strip's top-left (0,705) to its bottom-right
					// (768,714), so it slopes 9 px across the width at thickness 2.
					rc.DrawLine(avionixRect.Left, avionixRect.Top, avionixRect.Right, avionixRect.Bottom, Color.Gray, 2);
				}
			} else {
				IFace.FillRectangle(fullScreenBounds, Color.Black);
			}

			// Without this store IsBooted would not persist and BootTime would be restamped every
			// frame, keeping the face in its red phase.
			states[(int)handle] = state;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static BoeingTransponderDisplay() {
		}


	}
}
