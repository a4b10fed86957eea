/*
 * Shows a landing-altitude panel. Create fills the per-handle State with the name, the IsOn and
 * IsBooted bindings and a voltage and amp-draw binding for each power input, and it reloads the
 * static LED and text fonts. Update copies the slot, syncs IsOn, runs CheckPowerStatus and then
 * draws by time since boot: red, then black, then a black face with an OFFSET label and a 100 FT
 * readout. Storing the slot at the end is what carries IsBooted and BootTime from one frame to the
 * next.
 */
using System.Runtime.CompilerServices;
using System.Text;
using Microsoft.Xna.Framework;
using Alvatec;
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway {
	public static class BoeingLandingAltitudeDisplay {
		private static System.Text.StringBuilder stringBuilder;
		private static int font6;
		private static int lcd;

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
			// An Invalid handle starts from a blank State. Any other handle keeps its slot's
			// earlier fields.
			var state = handle == InstrumentHandle.Invalid ? new State() : states[(int)handle];

			state.Name = name;

			stringBuilder = new System.Text.StringBuilder();

			font6 = IFace.LoadFont("DejaVuSansCondensedBold25");
			lcd = IFace.LoadFont("LED");

			state.InputVoltageHandle = new StateHandle[PluginApi.Framework.Wasm.UiApi.NumberOfInputs];
			state.InputAmpDrawHandle = new StateHandle[PluginApi.Framework.Wasm.UiApi.NumberOfInputs];

			for (int i = 0; i < PluginApi.Framework.Wasm.UiApi.NumberOfInputs; i++) {
				// Paths follow name/Input{i}/{inputs[i]}/Voltage and /AmpDraw, so inputs needs
				// NumberOfInputs entries.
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
			state.AmpDraw = ampDraw * (state.IsOn ? 2.0f : 0.15f);
			state.Voltage = voltage;

			bool inApu = StateManager.Current.Time <= 30 && StateManager.Current.Time >= 0;
			// On the ground, 28 V with positive draw counts as powered because 28 exceeds 17. At 5
			// V the panel is powered only when airborne with time outside 0..30.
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
			var altBackgroundBounds = new Rectangle(0, 712, 196, 56);
			var altDigitsBounds = new Rectangle(5, 716, 100, 33);
			var offsetBounds = new Rectangle(137, 712, 118, 33);

			var state = handle == InstrumentHandle.Invalid ? new State() : states[(int)handle];

			var isOn = state.IsOnState.GetBoolean();
			var isBooted = state.IsBootedState.GetBoolean();

			// Only IsOn is taken from its binding. The IsBooted value read above is not applied,
			// so boot state comes from the stored slot.
			if (isOn != state.IsOn) {
				state.IsOn = isOn;
			}
			CheckPowerStatus(ref state);

			if (state.IsBooted) {
				double timeSinceADIRUStart = StateManager.Current.Time - state.BootTime;

				// If booted at 10.0, time 10.4 fills red, 11.0 fills black, and from just past
				// 11.5 the full face is drawn.
				if (timeSinceADIRUStart <= 0.5) {
					IFace.FillRectangle(fullScreenBounds, Color.Red);
				} else if (timeSinceADIRUStart <= 1.5) {
					IFace.FillRectangle(fullScreenBounds, Color.Black);
				} else {
					IFace.FillRectangle(fullScreenBounds, Color.Black);

					// ALT BACKGROUND
					IFace.FillRectangle(altBackgroundBounds, Color.Black);
					IFace.FillRectangle(offsetBounds, Color.Black);

					// OFFSET
					IFace.DrawString(lcd, "OFFSET", new Vector2(offsetBounds.Center.X, offsetBounds.Center.Y), Color.YellowGreen, HorizontalAlign.Center);

					// {0:#0} formats 100 as "100", giving "100 FT". It is placed 30·scaleX right
					// of and 15·scaleY below the digit box center, which is (85, 747) on a
					// 768-square surface.
					rc.DrawString(lcd, string.Format("{0:#0}", 100) + " FT", new Vector2(altDigitsBounds.Center.X + 30 * scaleX, altDigitsBounds.Center.Y + 15 * scaleY), Color.YellowGreen, HorizontalAlign.Center);

					var stencilMasks = rc.GetStencilMasks();

					rc.SetStencilMasks(stencilMasks);
				}
			} else {
				IFace.FillRectangle(fullScreenBounds, Color.Black);
			}

			// Without this store IsBooted would not persist and BootTime would be restamped every
			// frame, so the face would stay red.
			states[(int)handle] = state;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static BoeingLandingAltitudeDisplay() {
		}


	}
}
