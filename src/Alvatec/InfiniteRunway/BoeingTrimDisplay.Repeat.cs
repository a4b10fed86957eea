/*
 * Runs a trim display in two passes. Create fills the per-handle State with power bindings,
 * reloads the static fonts and binds the shared elevator-trim handle. Update only syncs IsOn, runs
 * CheckPowerStatus and stores the slot. Render reads the stored slot, clears by boot phase and,
 * once past 1.5 s, sends wider-than-tall surfaces to RenderHorizontalView and the rest to
 * RenderVerticalView. Those two build layout rectangles from a 768-square design scaled to the
 * surface. Render therefore depends on Update having run for current boot state.
 */
using System.Runtime.CompilerServices;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway {
	public static class BoeingTrimDisplay {
		private static System.Text.StringBuilder stringBuilder;
		private static int font6, font7, font8, font10, font11, font12, font13, font14, font16, font18, font22;

		/// <summary>
		/// Kept by value in states. Create and Update write it back, while Render only reads it.
		/// </summary>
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

		private enum Status {
			Off,
			Booting,
			On
		}

		private static State[] states;

		/// <summary>
		/// Static and bound to a fixed path, so all instances share it.
		/// </summary>
		private static StateHandle elevatorTrimState;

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

			state.InputVoltageHandle = new StateHandle[PluginApi.Framework.Wasm.UiApi.NumberOfInputs];
			state.InputAmpDrawHandle = new StateHandle[PluginApi.Framework.Wasm.UiApi.NumberOfInputs];

			for (int i = 0; i < PluginApi.Framework.Wasm.UiApi.NumberOfInputs; i++) {
				state.InputVoltageHandle[i] = StateManager.Bind<float>(string.Format("{0}/Input{1}/{2}/Voltage", name, i, inputs[i]));
				state.InputAmpDrawHandle[i] = StateManager.Bind<float>(string.Format("{0}/Input{1}/{2}/AmpDraw", name, i, inputs[i]));
			}

			state.IsOnState = StateManager.Bind<bool>(name + "/IsOn");
			state.IsBootedState = StateManager.Bind<bool>(name + "/IsBooted");

			elevatorTrimState = StateManager.Bind<double>("Control/ElevatorTrim");

			states[(int)handle] = state;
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
			// 0.8 V or 20 V with a positive draw counts as powered anywhere. 12 V counts only when
			// airborne with time outside 0..30.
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
			var state = handle == InstrumentHandle.Invalid ? new State() : states[(int)handle];

			var isOn = state.IsOnState.GetBoolean();
			var isBooted = state.IsBootedState.GetBoolean();

			if (isOn != state.IsOn) {
				state.IsOn = isOn;
			}
			// IsBooted and BootTime come from the slot, since the bound IsBooted value read above
			// is not applied.
			CheckPowerStatus(ref state);

            states[(int)handle] = state;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Render(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height) {
			// Render never runs the power check. A handle whose Update has not run this frame is
			// drawn from its previous stored state.
			var state = handle == InstrumentHandle.Invalid ? new State() : states[(int)handle];

			if (state.IsBooted) {
				double timeSinceADIRUStart = StateManager.Current.Time - state.BootTime;

				// Clears red for the first 0.5 s after boot, then black until 1.5 s, then black
				// with the view layout.
				if (timeSinceADIRUStart <= 0.5) {
					rc.Clear(gameTime, Color.Red, width, height);
				} else if (timeSinceADIRUStart <= 1.5) {
					rc.Clear(gameTime, Color.Black, width, height);
				} else {
					rc.Clear(gameTime, Color.Black, width, height);

					// DETERMINE VIEW MODE
					if (width > height) {
						// HORIZONTAL VIEW
						RenderHorizontalView(rc, width, height);
					} else {
						// VERTICAL VIEW
						RenderVerticalView(rc, width, height);
					}
				}
			} else {
                rc.Clear(gameTime, Color.Black, width, height);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void RenderHorizontalView(RenderingContext rc, int width, int height) {
			const int fullScreenWidth = 768;
			const int fullScreenHeight = 768;

			// Each rectangle multiplies design coordinates by the scale and truncates. At width
			// 1024 scaleX is 4/3, so x 559 becomes 745 and width 209 becomes 278.
			var scaleX = width / ((float)fullScreenWidth);
			var scaleY = height / ((float)fullScreenHeight);

			// WINDOWS
			var windowNoseCornerRect1 = new Rectangle((int)(0 * scaleX), (int)(0 * scaleY), (int)(209 * scaleX), (int)(9 * scaleY));
			var windowNoseCornerRect2 = new Rectangle((int)(559 * scaleX), (int)(0 * scaleY), (int)(209 * scaleX), (int)(9 * scaleY));
			var windowNoseCornerRect3 = new Rectangle((int)(0 * scaleX), (int)(759 * scaleY), (int)(209 * scaleX), (int)(9 * scaleY));
			var windowNoseCornerRect4 = new Rectangle((int)(559 * scaleX), (int)(759 * scaleY), (int)(209 * scaleX), (int)(9 * scaleY));
			var windowRect = new Rectangle((int)(3 * scaleX), (int)(3 * scaleY), (int)(762 * scaleX), (int)(762 * scaleY));
			var windowBarRect1 = new Rectangle((int)(195 * scaleX), (int)(12 * scaleY), (int)(374 * scaleX), (int)(10 * scaleY));
			var windowBarRect2 = new Rectangle((int)(11 * scaleX), (int)(396 * scaleY), (int)(345 * scaleX), (int)(10 * scaleY));
			var windowBarRect3 = new Rectangle((int)(396 * scaleX), (int)(396 * scaleY), (int)(10 * scaleX), (int)(345 * scaleY));
			var windowBarRect4 = new Rectangle((int)(578 * scaleX), (int)(396 * scaleY), (int)(180 * scaleX), (int)(10 * scaleY));
			var windowBarRect5 = new Rectangle((int)(645 * scaleX), (int)(609 * scaleY), (int)(10 * scaleX), (int)(147 * scaleY));

			// BACKGROUND
			var bounds = new Rectangle(12, 12, 586, 745);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void RenderVerticalView(RenderingContext rc, int width, int height) {
			const int fullScreenWidth = 768;
			const int fullScreenHeight = 768;

			var scaleX = width / ((float)fullScreenWidth);
			var scaleY = height / ((float)fullScreenHeight);

			// WINDOWS
			var windowNoseTopRect = new Rectangle((int)(0 * scaleX), (int)(0 * scaleY), (int)(573 * scaleX), (int)(9 * scaleY));
			// The nose strips differ in width: 573 design units at the top and 738 at the bottom.
			var windowNoseBottomRect = new Rectangle((int)(0 * scaleX), (int)(759 * scaleY), (int)(738 * scaleX), (int)(9 * scaleY));
			var windowRect = new Rectangle((int)(3 * scaleX), (int)(3 * scaleY), (int)(762 * scaleX), (int)(762 * scaleY));
			var windowBarRect = new Rectangle((int)(358 * scaleX), (int)(12 * scaleY), (int)(10 * scaleX), (int)(747 * scaleY));

			// BACKGROUND
			var elevatorTrimInBounds = new Rectangle(12, 12, 346, 672);
			var elevatorTrimOutBounds = new Rectangle(12, 712, 346, 45);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Destroy(InstrumentHandle handle) {
			// Clears the slot to a default State; the static fonts and elevator-trim handle stay
			// bound.
			states[(int)handle] = default;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static BoeingTrimDisplay() {
		}


	}
}
