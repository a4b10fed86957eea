/*
 * Static instrument class that keeps a State per instrument in a shared states array and adds a
 * Render entry point with the same parameters as Update. Unlike the altimeter setting class, its
 * State holds AmpDraw and Voltage as plain public fields, so any code that can reach the struct
 * may write them. It also pairs a Page number with a PageState handle.
 */
namespace Alvatec.InfiniteRunway
{
	using System.Text;
	using System.Runtime.CompilerServices;
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Graphics;
	using Alvatec.Framework;

	public static class A320COM
	{
		/// <summary>
		/// Static, so a single COM1 frequency handle is shared by all instances, not one per State.
		/// </summary>
		static StateHandle com1FrequencyState;

		/// <summary>
		/// Static, so every instance of this instrument shares one text buffer.
		/// </summary>
		static StringBuilder stringBuilder;

		static int lcd;

		static State[] states;


		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Create(InstrumentHandle handle, string name, string[] inputs)
		{

		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Destroy(InstrumentHandle handle)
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
		public static void Render(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height)
		{

		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static A320COM()
		{

		}

		/// <summary>
		/// Declared with no access modifier, which for a nested type means private to A320COM.
		/// </summary>
		struct State
		{
			public string Name;
			public bool IsOn;
			public double BootTime;
			public StateHandle IsOnState;
			public StateHandle IsBootedState;
			public StateHandle PageState;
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
			public float AmpDraw;
			public float Voltage;
			public bool IsBooted;
			/// <summary>
			/// An int beside PageState, so the page can be held locally as well as through the
			/// handle.
			/// </summary>
			public int Page;
		}
	}
}
