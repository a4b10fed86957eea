/*
 * Declares a static instrument class whose Create, Update and Destroy entry points each take an
 * InstrumentHandle, with Update also given a GameTime, a RenderingContext and a pixel width and
 * height. Data for each instrument lives in the private State struct, and all of them are kept in
 * the shared static states array. CheckPowerStatus takes a State by ref, so its writes reach the
 * caller's variable, such as an array element, and not a copy.
 */
namespace Alvatec.InfiniteRunway
{
	using System.Runtime.CompilerServices;
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Graphics;
	using Alvatec.Framework;

	public static class A320AltimeterSetting
	{
		static int lcd;

		/// <summary>
		/// Static, so one array serves every instance of this instrument.
		/// </summary>
		static State[] states;


		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Create(InstrumentHandle handle, string name, string[] inputs)
		{

		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Destroy(InstrumentHandle handle)
		{
		}

		/// <summary>
		/// State is a struct, and only passing it by ref lets changes to IsOn, IsBooted or BootTime
		/// outlive the call.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void CheckPowerStatus(ref State state)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Update(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height)
		{

		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static A320AltimeterSetting()
		{

		}
		/// <summary>
		/// AmpDraw and Voltage have internal setters, so only code in this assembly can assign
		/// them, while any code that can see the struct can read them.
		/// </summary>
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
