/*
 * Draws a standby engine indicator. Create fills the per-handle State with the name, the IsOn
 * binding and one voltage and one amp-draw binding for each power input, and it replaces the
 * static font and StringBuilder that all instruments of this type share. Update paints the surface
 * black and writes the N1 label. Only when the current interface engine exists and its Running
 * collection is non-empty does it add four fixed zero readouts. CheckPowerStatus turns the input
 * bindings into a booted flag and a boot time on a State passed by reference, but Update neither
 * reads nor stores the per-handle State.
 */
using System.Runtime.CompilerServices;
using System.Text;
using Microsoft.Xna.Framework;
using Alvatec;
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway {
	public static class BoeingEngineStandbyIndicator {
		private static System.Text.StringBuilder stringBuilder;
		private static int font14;

		/// <summary>
		/// Kept by value in states, so a method copies a record out and edits the copy. The change
		/// lasts only once the copy is stored back at the same index.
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

		private static State[] states;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Create(InstrumentHandle handle, string name, string[] inputs) {
			// An Invalid handle starts from a blank State instead of reading states. Any other
			// handle keeps whatever its slot already held, and only the fields set below are
			// replaced.
			var state = handle == InstrumentHandle.Invalid ? new State() : states[(int)handle];

			state.Name = name;

			stringBuilder = new System.Text.StringBuilder();

			font14 = IFace.LoadFont("DejaVuSansMono28");

			state.InputVoltageHandle = new StateHandle[PluginApi.Framework.Wasm.UiApi.NumberOfInputs];
			state.InputAmpDrawHandle = new StateHandle[PluginApi.Framework.Wasm.UiApi.NumberOfInputs];

			for (int i = 0; i < PluginApi.Framework.Wasm.UiApi.NumberOfInputs; i++) {
				// Paths join the instrument name, the input index and that input's name. For
				// example, name "Panel" with i 1 and inputs[1] "BusB" gives
				// "Panel/Input1/BusB/Voltage". inputs needs at least NumberOfInputs entries or
				// inputs[i] throws.
				state.InputVoltageHandle[i] = StateManager.Bind<float>(string.Format("{0}/Input{1}/{2}/Voltage", name, i, inputs[i]));
				state.InputAmpDrawHandle[i] = StateManager.Bind<float>(string.Format("{0}/Input{1}/{2}/AmpDraw", name, i, inputs[i]));
			}

			state.IsOnState = StateManager.Bind<bool>(name + "/IsOn");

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
			// Voltage ends as the last positive reading, not a sum or a maximum, while draw sums
			// only the inputs with positive voltage. Input 0 at 28 V / 1.5 A and input 1 at 0 V /
			// 3 A give voltage 28 and draw 1.5.
			for (int i = 0; i < PluginApi.Framework.Wasm.UiApi.NumberOfInputs; i++) {
				float v = state.InputVoltageHandle[i].GetSingle();

				if (v > 0.0f) {
					voltage = v;
					ampDraw += state.InputAmpDrawHandle[i].GetSingle();
				}
			}
			// The stored draw is the sum times 2 when on and times 0.15 when off, so 1.5 becomes
			// 3.0 or 0.225. The power test below uses the unscaled sum.
			state.AmpDraw = ampDraw * (state.IsOn ? 2.0f : 0.15f);
			state.Voltage = voltage;

			bool inApu = StateManager.Current.Time <= 30 && StateManager.Current.Time >= 0;
			// Power needs a positive draw plus one of three conditions: voltage under 1.5, voltage
			// over 17, or airborne with time outside 0..30. So 28 V passes on the ground, while 12
			// V passes only when airborne after 30.
			bool powerAvailable = ampDraw > 0.0f && (voltage < 1.5f || voltage > 17.0f || (!StateManager.Current.OnGround && !inApu));

			if (!powerAvailable && state.IsBooted) state.IsBooted = false;

			// Booting happens only on the first powered frame while on. BootTime is not restamped
			// while the flag stays set, so the time since boot keeps growing until power or the
			// switch drops.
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

			// Layout is written for a 768-square surface. A 384-wide target gives scaleX 0.5, so
			// the label at x 36 lands at 18. The rectangles below stay in raw pixels.
			var scaleX = width / ((float)fullScreenWidth);
			var scaleY = height / ((float)fullScreenHeight);

			var fullScreenBounds = new Rectangle(0, 0, width, height);
			var engineBounds = new Rectangle(8, 712, 127, 33);

			IFace.FillRectangle(fullScreenBounds, Color.Black);
			IFace.FillRectangle(engineBounds, Color.Black);

			// ENGINE N1
			rc.DrawString(font14, "N1", new Vector2(36 * scaleX, 716 * scaleY), Color.GreenYellow);

			stringBuilder.Clear();

			// The null test comes first, so Running.Count is read only when an interface engine
			// exists.
			if (StateManager.Current.InterfaceEngine != null && StateManager.Current.InterfaceEngine.Running.Count > 0) {
				rc.DrawString(font14, (0).ToString("0.0"), new Vector2(65 * scaleX, 716 * scaleY), Color.GreenYellow);
				rc.DrawString(font14, (0).ToString("0.0"), new Vector2(113 * scaleX, 716 * scaleY), Color.GreenYellow);
				rc.DrawString(font14, (0).ToString("0"), new Vector2(64 * scaleX, 697 * scaleY), Color.GreenYellow);
				rc.DrawString(font14, (0).ToString("0"), new Vector2(110 * scaleX, 697 * scaleY), Color.GreenYellow);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static BoeingEngineStandbyIndicator() {
		}


	}
}
