/*
 * Static display class that keeps a State per instrument in the shared states array, with Create,
 * Update, Destroy and a by-ref CheckPowerStatus. Its static layout data (itemsX, itemsY, the items
 * array and barPosition) and a single Stopwatch are shared by every instance. A single altitude
 * handle serves the whole class.
 */
namespace Alvatec.InfiniteRunway
{
	using System.Text;
	using System.Runtime.CompilerServices;
	using System.Diagnostics;
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Graphics;
	using Alvatec.Framework;

	public static class InfotainmentDisplay
	{
		static StateHandle altitudeState;
		static State[] states;

		static StringBuilder stringBuilder;
		/// <summary>
		/// Six font ids declared together, all shared class-wide.
		/// </summary>
		static int fontB6128, fontB61211, fontB61212, fontB61216, fontRenleLix12, fontDejaVuSansCondensedBold10;
		/// <summary>
		/// Field initializers give 30 and 10; they run before the static constructor body.
		/// </summary>
		static int itemsX = 30;
		static int itemsY = 10;
		/// <summary>
		/// Eleven entries, each from 1 to 4.
		/// </summary>
		static int[] items = new int[] { 1, 2, 1, 4, 4, 3, 2, 2, 1, 4, 2 };
		/// <summary>
		/// Starts at 0 and is shared by every instance.
		/// </summary>
		static int barPosition = 0;
		/// <summary>
		/// A new Stopwatch starts out stopped with zero elapsed time, so reading it before Start
		/// returns zero.
		/// </summary>
		static Stopwatch watch = new Stopwatch();

		/// <summary>
		/// Off is 0, Booting 1 and On 2, matching the Status enum in A350EFISCP.
		/// </summary>
		enum Status
		{
			Off = 0,
			Booting,
			On,
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static InfotainmentDisplay()
		{
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Create(InstrumentHandle handle, string name, string[] inputs)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void CheckPowerStatus(ref State state)
		{

		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Update(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Destroy(InstrumentHandle handle)
		{
		}

		private struct State
		{
			public string Name;
			public bool IsOn;
			public double BootTime;
			public bool IsBooted;
			public StateHandle IsOnState;
			public StateHandle IsBootedState;
			public StateHandle[] InputVoltageHandle
			{
				get;
				[MethodImpl(MethodImplOptions.NoInlining)]
				internal set;
			}
			public StateHandle[] InputAmpDrawHandle
			{
				get;
				[MethodImpl(MethodImplOptions.NoInlining)]
				internal set;
			}
			public float AmpDraw
			{
				get;
				[MethodImpl(MethodImplOptions.NoInlining)]
				internal set;
			}
			public float Voltage
			{
				get;
				[MethodImpl(MethodImplOptions.NoInlining)]
				internal set;
			}
		}
	}
}
