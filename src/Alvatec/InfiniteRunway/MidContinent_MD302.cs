/*
 * Simulates and draws a standby flight display for each instance, with its own power, boot and
 * page state, stored in a fixed array indexed by InstrumentHandle. Create must run first for a
 * handle: it stores the name, registers the on, booted and page values with StateManager, and
 * resolves the voltage and amp-draw handles for each input. Each Update copies those values into
 * the instance's State, runs CheckPowerStatus and writes on and booted back. It then draws either
 * a timed boot screen or one of two pages into a 320 by 240 area. Page 0 shows attitude and
 * heading, and any other page shows airspeed and altitude tapes with rolling digit reels. Both
 * pages read aircraft values through handles that all instances share, which are resolved on the
 * first Update and cleared by Destroy.
 */
using System;
using Alvatec.Framework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Alvatec.InfiniteRunway.Core;

namespace Alvatec.InfiniteRunway
{
	public static class MidContinent_MD302
	{
		/// <summary>
		/// Handles to live aircraft values, shared by every instance. They stay Invalid until an
		/// Update resolves them, and Destroy sets them back to Invalid.
		/// </summary>
		private static StateHandle bankState = StateHandle.Invalid;
		private static StateHandle pitchState = StateHandle.Invalid;
		private static StateHandle airspeedState = StateHandle.Invalid;
		private static StateHandle courseState = StateHandle.Invalid;
		private static StateHandle groundspeedState = StateHandle.Invalid;
		private static StateHandle altitudeState = StateHandle.Invalid;
		private static StateHandle verticalSpeedState = StateHandle.Invalid;
		private static StateHandle turnRateState = StateHandle.Invalid;
		private static StateHandle headingState = StateHandle.Invalid;
		private static StateHandle trueAirspeedState = StateHandle.Invalid;

		/// <summary>
		/// Handles to the aircraft's configured speed limits, resolved in the same block as the
		/// flight values; RenderAirspeed reads them to place the colored bands.
		/// </summary>
		private static StateHandle mmoState = StateHandle.Invalid;
		private static StateHandle vmoState = StateHandle.Invalid;
		private static StateHandle vsState = StateHandle.Invalid;
		private static StateHandle vs0State = StateHandle.Invalid;
		private static StateHandle vnoState = StateHandle.Invalid;
		private static StateHandle vneState = StateHandle.Invalid;
		private static StateHandle bestglideState = StateHandle.Invalid;
		private static StateHandle vfeState = StateHandle.Invalid;
		private static StateHandle vxState = StateHandle.Invalid;
		private static StateHandle vyState = StateHandle.Invalid;

		/// <summary>
		/// Unregisters the three values that Create registered under this instance's name, then
		/// resets all twenty shared aircraft handles to Invalid. The reset is not limited to this
		/// instance: the next Update from any instance sees bankState as Invalid and looks every
		/// handle up again.
		/// </summary>
		public static void Destroy( InstrumentHandle handle )
		{
			string name = MidContinent_MD302.states[ ( int )handle ].Name;

			StateManager.Unregister( name + "/on" );
			StateManager.Unregister( name + "/isbooted" );
			StateManager.Unregister( name + "/page" );

			MidContinent_MD302.bankState = StateHandle.Invalid;
			MidContinent_MD302.pitchState = StateHandle.Invalid;
			MidContinent_MD302.airspeedState = StateHandle.Invalid;
			MidContinent_MD302.courseState = StateHandle.Invalid;
			MidContinent_MD302.groundspeedState = StateHandle.Invalid;
			MidContinent_MD302.altitudeState = StateHandle.Invalid;
			MidContinent_MD302.verticalSpeedState = StateHandle.Invalid;
			MidContinent_MD302.turnRateState = StateHandle.Invalid;
			MidContinent_MD302.headingState = StateHandle.Invalid;
			MidContinent_MD302.trueAirspeedState = StateHandle.Invalid;

			MidContinent_MD302.mmoState = StateHandle.Invalid;
			MidContinent_MD302.vmoState = StateHandle.Invalid;
			MidContinent_MD302.vsState = StateHandle.Invalid;
			MidContinent_MD302.vs0State = StateHandle.Invalid;
			MidContinent_MD302.vnoState = StateHandle.Invalid;
			MidContinent_MD302.vneState = StateHandle.Invalid;
			MidContinent_MD302.bestglideState = StateHandle.Invalid;
			MidContinent_MD302.vfeState = StateHandle.Invalid;
			MidContinent_MD302.vxState = StateHandle.Invalid;
			MidContinent_MD302.vyState = StateHandle.Invalid;
		}

		/// <summary>
		/// Sets up the State slot for handle and must run before that handle's first Update. The
		/// registered values start as false, false and 0, so a new instance starts off, unbooted
		/// and on page 0. With an empty inputs array, CheckPowerStatus sees 0 and the instance
		/// never powers on.
		/// </summary>
		public static void Create( InstrumentHandle handle, string name, string[] inputs )
		{
			MidContinent_MD302.states[ ( int )handle ].Name = name;

			MidContinent_MD302.states[ ( int )handle ].IsOnState = StateManager.Register<bool>( name + "/on", false );
			MidContinent_MD302.states[ ( int )handle ].IsBootedState = StateManager.Register<bool>( name + "/isbooted", false );
			MidContinent_MD302.states[ ( int )handle ].PageState = StateManager.Register<int>( name + "/page", 0 );

			// Both arrays take their size from inputs, so index i in each refers to the same input
			// name.
			MidContinent_MD302.states[ ( int )handle ].InputVoltageHandle = new StateHandle[ inputs.Length ];
			MidContinent_MD302.states[ ( int )handle ].InputAmpDrawHandle = new StateHandle[ inputs.Length ];

			for ( int i = 0; i < inputs.Length; i++ )
			{
				string input = inputs[ i ];

				MidContinent_MD302.states[ ( int )handle ].InputVoltageHandle[ i ] = StateManager.GetHandle( input + "/voltage" );
				MidContinent_MD302.states[ ( int )handle ].InputAmpDrawHandle[ i ] = StateManager.GetHandle( input + "/amp_draw" );
			}
		}

		/// <summary>
		/// Per-instance data, held by value in the states array and always changed in place in its
		/// slot, because edits to a copy would be lost. IsOn, IsBooted and Page are refreshed from
		/// the registered values at the start of each Update. BootTime counts seconds on the boot
		/// screen since the last power-on.
		/// </summary>
		private struct State
		{
			public string Name;
			public bool IsOn;
			public bool IsBooted;
			public double BootTime;
			public int Page;

			/// <summary>
			/// Parallel arrays filled by Create, with one entry per input name.
			/// </summary>
			public StateHandle[] InputVoltageHandle { get; internal set; }
			public StateHandle[] InputAmpDrawHandle { get; internal set; }

			/// <summary>
			/// CheckPowerStatus sets AmpDraw to 2 while powered; Voltage holds the highest input
			/// reading from the last check.
			/// </summary>
			public float AmpDraw { get; internal set; }
			public float Voltage { get; internal set; }

			public StateHandle PageState { get; internal set; }

			internal StateHandle IsOnState, IsBootedState;
		}

		/// <summary>
		/// Slots indexed by the handle cast to int, so a handle of 2048 or more throws
		/// IndexOutOfRangeException.
		/// </summary>
		private static State[] states = new State[ 2048 ];


		/// <summary>
		/// Derives power from the highest input voltage, and the instance counts as powered only
		/// above 23. Example: inputs of 12 and 28 give 28, which powers it; inputs of 23 and 5 give
		/// 23, which does not. Losing power clears both IsOn and IsBooted, so the next power-up
		/// shows the boot screen again.
		/// </summary>
		private static void CheckPowerStatus( ref State state )
		{
			bool hasPower = false;

			// Starting from 0 means negative readings count as 0, and an empty input list yields
			// 0.
			float voltage = 0;

			for ( int i = 0; i < state.InputVoltageHandle.Length; i++ )
			{
				float input;
				StateManager.GetValue( state.InputVoltageHandle[ i ], out input );
				voltage = Math.Max( input, voltage );
			}

			state.Voltage = voltage;

			if ( state.Voltage > 23 )
			{
				hasPower = true;
			}

			if ( !hasPower )
			{
				state.IsOn = false;
				state.IsBooted = false;
			}
			else
			{
				// Only the change from off to on restarts the boot timer; a frame that is already
				// on keeps its count.
				if ( !state.IsOn )
				{
					state.BootTime = 0.0;
					state.IsOn = true;
				}

				state.AmpDraw = 2.0f;
			}

			// A booted flag, as read from the registered value, pushes BootTime far past the
			// 7-second threshold in Update, so the boot screen is skipped.
			if ( state.IsBooted )
			{
				state.BootTime = float.MaxValue;
			}
		}

		/// <summary>
		/// Roll-scale tick offsets in degrees either side of straight up. DrawAttitudeIndicator
		/// adds 270 to each, draws indexes 0, 2, 7 and 9 as long ticks and adds arrow marks at
		/// indexes 1 and 8.
		/// </summary>
		private static float[] degrees = new float[ 10 ]
		{
			-60, -45, -30, -20, -10, 10, 20, 30, 45, 60
		};

		/// <summary>
		/// Logo texture, loaded on the first boot-screen frame that finds it null and reused after
		/// that.
		/// </summary>
		static Texture2D logo;
		/// <summary>
		/// One builder shared by every drawing method for numeric labels, cleared before each use.
		/// </summary>
		static System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
		/// <summary>
		/// Font ids from the rendering context; a 6-point id of 0 means the fonts have not been
		/// fetched yet.
		/// </summary>
		static int fontDejaVuSansCondensedBold6, fontDejaVuSansCondensedBold7, fontDejaVuSansCondensedBold8,
		fontDejaVuSansCondensedBold10, fontDejaVuSansCondensedBold11, fontDejaVuSansCondensedBold12, fontDejaVuSansCondensedBold13,
		fontDejaVuSansCondensedBold14, fontDejaVuSansCondensedBold16, fontDejaVuSansCondensedBold18, fontDejaVuSansCondensedBold22,
		fontDejaVuSansCondensedBold26;

		/// <summary>
		/// Runs one frame for an instance: lazy lookups, power handling, then drawing. All drawing
		/// uses fixed coordinates inside a 320 by 240 face.
		/// </summary>
		public static void Update( InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height )
		{
			// All twenty aircraft handles are fetched together, keyed on bankState alone, so this
			// block runs again after a Destroy resets them.
			if ( MidContinent_MD302.bankState == StateHandle.Invalid )
			{
				MidContinent_MD302.bankState = StateManager.GetHandle( "aircraft/0/bank" );
				MidContinent_MD302.pitchState = StateManager.GetHandle( "aircraft/0/pitch" );
				MidContinent_MD302.airspeedState = StateManager.GetHandle( "aircraft/0/indicated_airspeed" );
				MidContinent_MD302.courseState = StateManager.GetHandle( "aircraft/0/course" );
				MidContinent_MD302.groundspeedState = StateManager.GetHandle( "aircraft/0/groundspeed" );
				MidContinent_MD302.trueAirspeedState = StateManager.GetHandle( "aircraft/0/true_airspeed" );
				MidContinent_MD302.altitudeState = StateManager.GetHandle( "aircraft/0/altitude_msl" );
				MidContinent_MD302.verticalSpeedState = StateManager.GetHandle( "aircraft/0/vertical_speed" );
				MidContinent_MD302.turnRateState = StateManager.GetHandle( "aircraft/0/turn_rate" );
				MidContinent_MD302.headingState = StateManager.GetHandle( "aircraft/0/heading_magnetic" );

				MidContinent_MD302.mmoState = StateManager.GetHandle( "aircraft/0/configuration/mmo" );
				MidContinent_MD302.vmoState = StateManager.GetHandle( "aircraft/0/configuration/vmo" );
				MidContinent_MD302.vsState = StateManager.GetHandle( "aircraft/0/configuration/vs" );
				MidContinent_MD302.vs0State = StateManager.GetHandle( "aircraft/0/configuration/vs0" );
				MidContinent_MD302.vnoState = StateManager.GetHandle( "aircraft/0/configuration/vno" );
				MidContinent_MD302.vneState = StateManager.GetHandle( "aircraft/0/configuration/vne" );
				MidContinent_MD302.bestglideState = StateManager.GetHandle( "aircraft/0/configuration/bestglide" );
				// vfe, vx and vy are read from their own keys here. On the air-data page, vfe bounds
				// the white band drawn in RenderAirspeed.
				MidContinent_MD302.vfeState = StateManager.GetHandle( "aircraft/0/configuration/vfe" );
				MidContinent_MD302.vxState = StateManager.GetHandle( "aircraft/0/configuration/vx" );
				MidContinent_MD302.vyState = StateManager.GetHandle( "aircraft/0/configuration/vy" );
			}

			// Every font is fetched while the 6-point id is still 0.
			if ( fontDejaVuSansCondensedBold6 == 0 )
			{
				fontDejaVuSansCondensedBold6 = rc.GetFont( "DejaVuSansCondensed-Bold", 6 );
				fontDejaVuSansCondensedBold7 = rc.GetFont( "DejaVuSansCondensed-Bold", 7 );
				fontDejaVuSansCondensedBold8 = rc.GetFont( "DejaVuSansCondensed-Bold", 8 );
				fontDejaVuSansCondensedBold10 = rc.GetFont( "DejaVuSansCondensed-Bold", 10 );
				fontDejaVuSansCondensedBold11 = rc.GetFont( "DejaVuSansCondensed-Bold", 11 );
				fontDejaVuSansCondensedBold12 = rc.GetFont( "DejaVuSansCondensed-Bold", 12 );
				fontDejaVuSansCondensedBold13 = rc.GetFont( "DejaVuSansCondensed-Bold", 13 );
				fontDejaVuSansCondensedBold14 = rc.GetFont( "DejaVuSansCondensed-Bold", 14 );
				fontDejaVuSansCondensedBold16 = rc.GetFont( "DejaVuSansCondensed-Bold", 16 );
				fontDejaVuSansCondensedBold18 = rc.GetFont( "DejaVuSansCondensed-Bold", 18 );
				fontDejaVuSansCondensedBold22 = rc.GetFont( "DejaVuSansCondensed-Bold", 22 );
				fontDejaVuSansCondensedBold26 = rc.GetFont( "DejaVuSansCondensed-Bold", 26 );
			}

			// A ref to the slot, so changes made below and inside CheckPowerStatus land in the
			// array and not in a copy.
			ref State state = ref states[ ( int )handle ];

			// get is on and is booted values before checking voltage etc... which could change the is on/boot states.
			StateManager.GetValue( state.IsOnState, out state.IsOn );
			StateManager.GetValue( state.IsBootedState, out state.IsBooted );
			StateManager.GetValue( state.PageState, out state.Page );

			// Changes IsOn, IsBooted and BootTime on the slot. The two SetValue calls after it
			// publish the new on and booted flags in the same frame.
			CheckPowerStatus( ref state );

			// Update values 
			StateManager.SetValue( state.IsOnState, state.IsOn );
			StateManager.SetValue( state.IsBootedState, state.IsBooted );

			// Nothing more to do but update amp draw until this instrument switches itself on 
			if ( !state.IsOn )
				return;

			// Get fresh value for booting
			double bootTime = state.BootTime;

			// Boot screen for the first 7 seconds after power-on. The logo opacity is (bootTime -
			// 2) / 3, capped at 1: it is below 0 for the first 2 seconds, 0.5 at 3.5 seconds and
			// full from 5 seconds on.
			if ( bootTime < 7 )
			{
				// render loading screen 
				if ( logo == null )
				{
					logo = InfiniteRunwayGame.Instance.Content.Load<Texture2D>( "UI/Logo_Full" );
				}

				// The dark fill covers more than the 320 by 240 face before the logo and text are
				// drawn on it.
				rc.FillRectangle( 0, 0, 1280, 768, new Color( 16, 16, 16 ), 0 );
				rc.PushOpacity( (float)Math.Min( ( bootTime - 2 ) / 3, 1 ) );
				// Draws the logo at a quarter of its size, centered on (160, 120), the middle of
				// the face.
				rc.DrawImage( logo, new Rectangle( 160 - logo.Width / 8, 120 - logo.Height / 8, logo.Width / 4, logo.Height / 4 ) );

				rc.DrawString( "Mid Continent MD-302\nCopyright 2016-2017", 0, 0, 320, 240, fontDejaVuSansCondensedBold8, Color.White,
					TextFormatFlags.Center | TextFormatFlags.Middle
				);

				// Pops the opacity pushed above so that later drawing is not faded.
				rc.Pop();

				// Update boot timer 
				state.BootTime += gameTime.ElapsedGameTime.TotalSeconds;

				// BootTime is advanced after drawing, so the pages first appear on the frame after
				// it reaches 7.
				return;
			}
			else
			{
				// Render instrument 
				Rectangle renderBounds = new Rectangle( 0, 0, 320, 240 );

				// Page 0 is the attitude page, and any other page value selects the air-data page.
				if ( state.Page == 0 )
				{
					DrawAttitudeIndicator( ref state, rc, gameTime, ref renderBounds );

					//
					// Draw compass 
					//

					float heading = 0;

					// Heading stays 0 when the handle is Invalid. The value is in radians and is
					// converted to degrees below.
					if ( headingState != StateHandle.Invalid )
					{
						StateManager.GetValue( headingState, out heading );
					}

					// A 27-pixel strip along the bottom of the face.
					Rectangle compassBounds = new Rectangle( renderBounds.X, renderBounds.Bottom - 27, renderBounds.Width, 27 );
					int compassRange = 100;

					float headingDeg = ( float )MathHelper.ToDegrees( heading );
					// The strip spans 100 degrees, 50 on each side of the heading. Example: a
					// heading of 5 gives minDeg -45 and maxDeg 55, and the loop starts at -50.
					float minDeg = headingDeg - compassRange * 0.5f;
					float maxDeg = headingDeg + compassRange * 0.5f;

					int compassUnit = 10;

					double p = Math.Floor( minDeg / compassUnit ) * compassUnit; // We have to start to render earlier to fill the entire space, so start one step down from the minDeg value 

					Vector2 lineStart = Vector2.Zero;
					Vector2 lineEnd = Vector2.Zero;

					// Steps in 10-degree marks; the range check below draws only the marks from
					// minDeg to maxDeg.
					for ( double x = p; x <= maxDeg + 30; x += compassUnit )
					{
						float markSize = 9;
						bool largeMark = false;

						// Every 30 degrees gets a numeric label in place of a tick, and the other
						// marks get a 9-pixel tick.
						if ( x % 30 == 0 )
						{
							largeMark = true;
						}

						if ( x >= minDeg && x <= maxDeg )
						{
							// Render line
							float controlX = InstrumentUtils.ToControlX( minDeg, maxDeg, ref compassBounds, x );

							if ( largeMark )
							{
								// Folds the mark value into 1 to 360 for the label; inside this
								// block the local named degrees hides the static roll table.
								// Example: x = -30 gives -30 % 360 = -30, shown as 330, and both x
								// = 0 and x = 360 show as 360.
								double degrees = x % 360;
								if ( degrees == 0 )
									degrees = 360;
								else if ( degrees < 0 )
									degrees = 360 + degrees;

								stringBuilder.Clear();
								stringBuilder.AppendDecimal( ( long )degrees, 3 );
								Vector2 stringSize = rc.MeasureString( fontDejaVuSansCondensedBold14, stringBuilder );
								// The label is centered on its mark and sits 2 pixels below the
								// strip's bottom edge.
								Rectangle stringBounds = new Rectangle(
									( int )( controlX - stringSize.X / 2 ), ( int )( compassBounds.Bottom - stringSize.Y + 2 ),
									( int )stringSize.X, ( int )stringSize.Y
								);
								rc.DrawString( stringBuilder, ref stringBounds, fontDejaVuSansCondensedBold14, Color.White, VerticalAlignment.Bottom, HorizontalAlignment.Center );
							}
							else
							{
								rc.BeginPath();
								lineStart.X = controlX;
								lineStart.Y = compassBounds.Bottom - markSize;
								lineEnd.X = controlX;
								lineEnd.Y = compassBounds.Bottom;
								rc.MoveTo( lineStart.X, lineStart.Y );
								rc.LineTo( lineEnd.X, lineEnd.Y );
								rc.Stroke( Color.White, 1 );
							}
						}
					}

					// Black box in the middle
					rc.DrawRectangle( compassBounds.Center.X - 26, compassBounds.Bottom - 26, 52f, 26f, Color.Black, Color.White, 2f, 0f, 0, 0, 0 );
					stringBuilder.Clear();
					// The center box shows the heading in degrees, with the fraction dropped by
					// the cast to long.
					stringBuilder.AppendDecimal( ( long )MathHelper.ToDegrees( heading ), 3 );
					rc.DrawString( stringBuilder, compassBounds.Center.X - 26, compassBounds.Bottom - 26, 52f, 26f, fontDejaVuSansCondensedBold16,
						Color.White, TextFormatFlags.Middle | TextFormatFlags.Center );

					// Heading bug 
					Rectangle headingBugBounds = new Rectangle( 6, 202, 98, 14 );

					rc.PushOpacity( 0.6f );
					rc.FillRectangle( headingBugBounds.X, headingBugBounds.Y, headingBugBounds.Width, headingBugBounds.Height, Color.Black, 3f );
					rc.Pop();

					rc.BeginPath();
					rc.AddCircle( headingBugBounds.Center.X, headingBugBounds.Center.Y, 6 );
					rc.Fill( Color.White );
					rc.ClosePath( false );

					rc.DrawRectangle( new Rectangle( headingBugBounds.Center.X - 8, headingBugBounds.Y, 1, headingBugBounds.Height ), Color.White, Color.Transparent, 1.0f, 0 );
					rc.DrawRectangle( new Rectangle( headingBugBounds.Center.X + 8, headingBugBounds.Y, 1, headingBugBounds.Height ), Color.White, Color.Transparent, 1.0f, 0 );
				}
				else
				{
					// Air data page!

					RenderAirspeed( rc, gameTime );

					// The barometric box shows the constant text 29.92, which is not read from any
					// state.
					Rectangle renderingBounds = new Rectangle( 132, 20, 66, 26 );

					rc.DrawRectangle( renderingBounds, Color.Black, Color.White, 1 );
					rc.DrawString( "29.92", ref renderingBounds, fontDejaVuSansCondensedBold16, Color.White, VerticalAlignment.Bottom, HorizontalAlignment.Center );

					rc.DrawString( "BARO", 132, 0, 66, 20, fontDejaVuSansCondensedBold13, Color.White, TextFormatFlags.Center | TextFormatFlags.Middle );

					RenderAltimeter( rc, gameTime );
				}
			}
		}

		/// <summary>
		/// Draws the altitude tape in the right-hand column and a readout made of four reels. The
		/// tape spans 500 units, 250 on each side of the altitude, with a tick every 20, a longer
		/// tick every 50 and a labeled long tick every 100. The lowest reel moves continuously in
		/// steps of 20. The hundreds, thousands and ten-thousands reels roll only while the value
		/// passes through the last 20 units below their next step.
		/// </summary>
		private static void RenderAltimeter( RenderingContext rc, GameTime gameTime )
		{
			Rectangle renderingBounds = new Rectangle( 228, 0, 92, 240 );

			float altitude = 0;

			if ( altitudeState != StateHandle.Invalid )
			{
				// Altitude stays 0 when the handle is Invalid.
				StateManager.GetValue( altitudeState, out altitude );
			}

			int altitudeRange = 500;

			float altitudeReal = altitude;

			float minAlt = altitudeReal - altitudeRange * 0.5f;
			float maxAlt = altitudeReal + altitudeRange * 0.5f;

			int unit = 20;

			double p = Math.Floor( minAlt / unit ) * unit; // We have to start to render earlier to fill the entire space, so start one step down from the minDeg value 

			Vector2 lineStart = Vector2.Zero;
			Vector2 lineEnd = Vector2.Zero;

			// Example: altitude 1000 gives minAlt 750, maxAlt 1250 and p 740. The range check
			// skips 740, ticks are drawn from 760 to 1240, and 800 through 1200 get labels.
			for ( double x = p; x <= maxAlt; x += unit )
			{
				float markSize = 7;
				bool largeMark = false;

				// 100 is tested before 50, so multiples of 100 get the 19-pixel labeled tick, and
				// only the other multiples of 50 get the 14-pixel tick.
				if ( x % 100 == 0 )
				{
					markSize = 19;
					largeMark = true;
				}
				else if ( x % 50 == 0 )
				{
					markSize = 14;
				}

				if ( x >= minAlt && x <= maxAlt )
				{
					// Render line
					float controlX = InstrumentUtils.ToControl( minAlt, maxAlt, ref renderingBounds, x );

					// The value mapped by ToControl is used as the Y of a horizontal tick that
					// ends 11 pixels left of the column's right edge.
					lineStart.X = renderingBounds.Right - 11 - markSize;
					lineStart.Y = controlX;
					lineEnd.X = renderingBounds.Right - 11;
					lineEnd.Y = controlX;
					rc.BeginPath();
					rc.MoveTo( lineStart.X, lineStart.Y );
					rc.LineTo( lineEnd.X, lineEnd.Y );
					rc.Stroke( Color.White, 3 );
					rc.ClosePath( false );

					if ( largeMark )
					{
						// The label box runs from the face's left edge to 5 pixels left of the
						// tick and is centered on it vertically, with the text right-aligned.
						Rectangle _r0 = new Rectangle( 0, ( int )lineStart.Y - 10, ( int )( renderingBounds.Right - 11 - markSize - 5 ), 20 );

						stringBuilder.Clear();
						stringBuilder.AppendDecimal( ( long )x, 0 );
						rc.DrawString( stringBuilder, ref _r0, fontDejaVuSansCondensedBold14, Color.White, VerticalAlignment.Bottom, HorizontalAlignment.Right );
					}
				}
			}

			// Readout background and outline: a 44-pixel box with a taller 76-pixel window on its
			// right, plus a white pointer triangle at the window's right side.
			rc.FillRectangle( renderingBounds.Center.X + 2, renderingBounds.Center.Y - 22, 100, 44, Color.Black );
			rc.FillRectangle( renderingBounds.Center.X + 77, renderingBounds.Center.Y - 38, 42, 76, Color.Black );

			rc.DrawString( "KTS", renderingBounds.Center.X + 2, renderingBounds.Center.Y + 41, 100, 20, fontDejaVuSansCondensedBold12, Color.White, TextFormatFlags.Right | TextFormatFlags.Bottom );

			rc.BeginPath();
			rc.AddTriangle( renderingBounds.Center.X + 77 + 48, renderingBounds.Center.Y, renderingBounds.Center.X + 77 + 48 - 9, renderingBounds.Center.Y + 9, renderingBounds.Center.X + 77 + 48 - 9, renderingBounds.Center.Y - 9 );
			rc.Fill( Color.White );
			rc.ClosePath( false );

			rc.BeginPath();
			rc.MoveTo( renderingBounds.Center.X + 2, renderingBounds.Center.Y - 22 );
			rc.LineTo( renderingBounds.Center.X + 77, renderingBounds.Center.Y - 22 );
			rc.LineTo( renderingBounds.Center.X + 77, renderingBounds.Center.Y - 38 );
			rc.LineTo( renderingBounds.Center.X + 77 + 41, renderingBounds.Center.Y - 38 );
			rc.LineTo( renderingBounds.Center.X + 77 + 41, renderingBounds.Center.Y + 38 );
			rc.LineTo( renderingBounds.Center.X + 77, renderingBounds.Center.Y + 38 );
			rc.LineTo( renderingBounds.Center.X + 77, renderingBounds.Center.Y + 22 );
			rc.LineTo( renderingBounds.Center.X + 2, renderingBounds.Center.Y + 22 );
			rc.LineTo( renderingBounds.Center.X + 2, renderingBounds.Center.Y - 22 );
			rc.Stroke( Color.White, 2 );
			rc.ClosePath( false );

			// Hundrets reel 
			Rectangle airspeedBounds = new Rectangle( renderingBounds.X + 166, renderingBounds.Y + renderingBounds.Center.Y - 22, 100, 44 );
			// The three upper digit reels clip to airspeedBounds and the 20-step reel clips to the
			// taller window. Each clip is pushed before its reel and popped after it.
			Rectangle airspeedReelBounds = new Rectangle( renderingBounds.X + 166 + 75, renderingBounds.Y + renderingBounds.Center.Y - 38, 42, 76 );

			int reelFont = fontDejaVuSansCondensedBold26;

			// The height of a digit in the reel font sets the vertical spacing between the stacked
			// values of every reel.
			Vector2 reel_characterSize = rc.MeasureString( reelFont, "0" );

			// This flag is only ever switched from false to true below, so once one reel sets it,
			// every higher reel also hides its current digit. Example: at altitude 500 the
			// hundreds reel shows 5, and the thousands and ten-thousands reels leave their center
			// empty.
			bool reelStart = false;

			rc.PushClip( airspeedReelBounds );

			//
			// draw last value (progressive)
			float nextUnit = ( float )Math.Floor( altitudeReal / 20 );
			// nextUnit counts whole 20-unit steps, and nextFloatUnit is the progress into the next
			// step. Example: altitude 1290 gives 64 and 0.5, so the reel is centered on 1280 and
			// shifted half a row toward the next value.
			float nextFloatUnit = altitudeReal / 20 - nextUnit;

			Rectangle lastNumberBounds = new Rectangle( airspeedReelBounds.X - ( int )( 0 * reel_characterSize.X ), ( int )( airspeedBounds.Center.Y - reel_characterSize.Y * 0.5f ), airspeedReelBounds.Width, ( int )reel_characterSize.Y );
			RenderReelAltitudeNumber( rc, nextUnit * 20, nextFloatUnit, reel_characterSize, lastNumberBounds, reelStart );

			rc.Pop();


			rc.PushClip( airspeedBounds );

			//
			// draw 1 reel 
			float currentUnit = ( float )Math.Floor( altitudeReal / 100 );
			// The hundreds digit holds still until the last 20 units of each hundred, then rolls
			// across them: a fraction f of 0.8 or more becomes (f - 0.8) / 0.2. Example: altitude
			// 1290 gives 12 and 0.9, which maps to 0.5, so the 2 is halfway to 3.
			float currentFloatUnit = altitudeReal / 100 - currentUnit;

			if ( currentFloatUnit >= 0.8 )
			{
				currentFloatUnit = 1 - ( 1 - currentFloatUnit ) / ( 1 - 0.8f );
			}
			else
			{
				currentFloatUnit = 0;
			}

			// Get 1st numberBounds 
			if ( altitudeReal < 100 )
				reelStart = true;

			// Each higher reel sits one digit width further left of the window.
			Rectangle numberBounds = new Rectangle( airspeedReelBounds.X - ( int )( 1 * reel_characterSize.X ), ( int )( airspeedBounds.Center.Y - reel_characterSize.Y * 0.5f ), 16, ( int )reel_characterSize.Y );

			// The hundreds reel uses the 22-point font, while the thousands and ten-thousands
			// reels use reelFont.
			RenderReelNumber( rc, currentUnit, currentFloatUnit, reel_characterSize, numberBounds, reelStart, fontDejaVuSansCondensedBold22 );

			rc.Pop();


			rc.PushClip( airspeedBounds );

			//
			// draw 1 reel 
			float currentHundretsUnit = ( float )Math.Floor( altitudeReal / 1000 );
			// The same rule applied to the last 20 units of each thousand: f of 0.98 or more
			// becomes (f - 0.98) / 0.02. Example: altitude 1990 gives a fraction of 0.99, which
			// maps to 0.5.
			float currentHundretsFloatUnit = altitudeReal / 1000 - currentHundretsUnit;

			if ( currentHundretsFloatUnit >= 0.98 )
			{
				currentHundretsFloatUnit = 1 - ( 1 - currentHundretsFloatUnit ) / ( 1 - 0.98f );
			}
			else
			{
				currentHundretsFloatUnit = 0;
			}

			// Get 1st numberBounds 
			if ( altitudeReal < 1000 )
				reelStart = true;

			Rectangle hundretsNumberBounds = new Rectangle( airspeedReelBounds.X - ( int )( 2 * reel_characterSize.X ), ( int )( airspeedBounds.Center.Y - reel_characterSize.Y * 0.5f ), 16, ( int )reel_characterSize.Y );

			RenderReelNumber( rc, currentHundretsUnit, currentHundretsFloatUnit, reel_characterSize, hundretsNumberBounds, reelStart, reelFont );

			rc.Pop();


			rc.PushClip( airspeedBounds );

			// 
			// draw 3rd reel 
			float currentTensUnit = ( float )Math.Floor( altitudeReal / 10000 );
			// Rolls across the last 20 units of each ten thousand, with a threshold of 0.998.
			// Example: altitude 9990 gives 0.999, which maps to 0.5. Below 10000 this reel hides
			// its current digit, so a 1 shows halfway into view.
			float currentTensFloatUnit = altitudeReal / 10000 - currentTensUnit;

			if ( currentTensFloatUnit >= 0.998 )
			{
				currentTensFloatUnit = 1 - ( 1 - currentTensFloatUnit ) / ( 1 - 0.998f );
			}
			else
			{
				currentTensFloatUnit = 0;
			}

			// Get 1st numberBounds 
			if ( altitudeReal < 10000 )
				reelStart = true;

			Rectangle tensNumberBounds = new Rectangle( airspeedReelBounds.X - ( int )( 3 * reel_characterSize.X ), ( int )( airspeedBounds.Center.Y - reel_characterSize.Y * 0.5f ), 16, ( int )reel_characterSize.Y );

			RenderReelNumber( rc, currentTensUnit, currentTensFloatUnit, reel_characterSize, tensNumberBounds, reelStart, reelFont );

			rc.Pop();
		}

		/// <summary>
		/// Draws the airspeed tape in the left column and a four-reel readout. Indicated airspeed
		/// is read in meters per second, converted to knots and raised to at least 20, so the tape
		/// never centers below 20, and at 20 the two lowest reels show dashes. The tape spans 60
		/// knots, with a tick every 5 and a labeled longer tick every 10. Behind the ticks, a
		/// 15-pixel strip shows speed bands placed at the configured limits, which are used on the
		/// knot scale without conversion.
		/// </summary>
		private static void RenderAirspeed( RenderingContext rc, GameTime gameTime )
		{
			float airspeed = 0;

			if ( airspeedState != StateHandle.Invalid )
			{
				StateManager.GetValue( airspeedState, out airspeed );
			}

			Rectangle renderingBounds = new Rectangle( 0, 0, 78, 240 );

			// Tape graph

			int ts = 15;
			// A local floor for the tape and the readout, separate from the configured vs0, which
			// is read into vs0Config.
			int vs0 = 20;

			int airspeedRange = 60;

			// Example: 10 m/s converts to about 19.4 knots and is raised to 20.
			float airspeedReal = Math.Max( vs0, ( float )FlightSimUtils.ConvertMetersPerSecToKnots( airspeed ) );

			// Example: 100 knots gives a tape from 70 to 130, and the loop below starts at 70.
			float minAirspeed = airspeedReal - airspeedRange * 0.5f;
			float maxAirspeed = airspeedReal + airspeedRange * 0.5f;

			int unit = 5;

			double p = Math.Floor( minAirspeed / unit );
			p *= unit; // We have to start to render earlier to fill the entire space, so start one step down from the minDeg value 

			Vector2 lineStart = Vector2.Zero;
			Vector2 lineEnd = Vector2.Zero;

			#region SpeedLimits
			{
				// Dynamic speed limits.
				float v0 = 0;

				float mmo = 0;

				float vs = 0;
				float vs0Config = 0;
				float vno = 0;

				float vne = 0;

				float bestglide = 0;

				float vfe = 0;
				float vx = 0;
				float vy = 0;

				// The nine limits are read together, and only when the mmo handle is valid;
				// otherwise every limit stays 0. The vmo value is stored in v0.
				if ( mmoState != StateHandle.Invalid )
				{
					StateManager.GetValue( mmoState, out mmo );
					StateManager.GetValue( vmoState, out v0 );
					StateManager.GetValue( vsState, out vs );
					StateManager.GetValue( vs0State, out vs0Config );
					StateManager.GetValue( vnoState, out vno );
					StateManager.GetValue( bestglideState, out bestglide );
					StateManager.GetValue( vfeState, out vfe );
					StateManager.GetValue( vxState, out vx );
					StateManager.GetValue( vyState, out vy );
				}

				Color colorNormalOperationRange = new Color( 66, 182, 73 );
				Color colorCautionOperationRange = Color.Yellow;


				{
					// Landing flight speed limitation

					float _a = InstrumentUtils.ToControl( minAirspeed, maxAirspeed, ref renderingBounds, vs0Config );
					float _b = InstrumentUtils.ToControl( minAirspeed, maxAirspeed, ref renderingBounds, vfe );

					// White band between the configured vs0 and vfe. Each band is a rectangle
					// spanning the mapped Y positions of its two limits.
					rc.BeginPath(); // white 
					rc.AddRectangle( renderingBounds.X, _b, ts, _a - _b );
					rc.Fill( Color.White );
					rc.ClosePath( false );
				}

				{
					// normal operations 

					float _c = InstrumentUtils.ToControl( minAirspeed, maxAirspeed, ref renderingBounds, vs );
					float _d = InstrumentUtils.ToControl( minAirspeed, maxAirspeed, ref renderingBounds, vno );

					// Green band from vs to vno; vno is also the lower edge of the yellow band.
					rc.BeginPath(); // green 
					rc.AddRectangle( renderingBounds.X, _d, ts, _c - _d );
					rc.Fill( colorNormalOperationRange );

					// Yellow 
					if ( vno != 0 )
					{
						// When the limits were not read, vno stays 0 and this yellow band from vno
						// to vmo is skipped.
						float _e = InstrumentUtils.ToControl( minAirspeed, maxAirspeed, ref renderingBounds, vno );
						float _f = InstrumentUtils.ToControl( minAirspeed, maxAirspeed, ref renderingBounds, v0 );

						rc.BeginPath();
						rc.AddRectangle( renderingBounds.X, _f, ts, _e - _f );
						rc.Fill( colorCautionOperationRange );
						rc.ClosePath( false );
					}

				}

				{
					// Red
					float _g = InstrumentUtils.ToControl( minAirspeed, maxAirspeed, ref renderingBounds, v0 );
					// Red band from vmo to a fixed 500 knots. When the limits were not read, it
					// spans 0 to 500 and is drawn over the bands before it.
					float _h = InstrumentUtils.ToControl( minAirspeed, maxAirspeed, ref renderingBounds, 500 );
					rc.BeginPath();
					rc.AddRectangle( renderingBounds.X, _h, ts, _g - _h );
					rc.Fill( Color.Red );
					rc.ClosePath( false );
				}

				{
					// lower white arc wings misc limits.
					float _i = InstrumentUtils.ToControl( minAirspeed, maxAirspeed, ref renderingBounds, vs0 );
					// Red band between the fixed 20-knot floor and the configured vs0.
					float _j = InstrumentUtils.ToControl( minAirspeed, maxAirspeed, ref renderingBounds, vs0Config );
					rc.BeginPath();
					rc.AddRectangle( renderingBounds.X, _j, ts, _i - _j );
					rc.Fill( Color.Red );
				}
			}
			#endregion

			lineStart = Vector2.Zero;
			lineEnd = Vector2.Zero;

			// Ticks are drawn with image snapping off, and the Pop after the loop restores it.
			rc.PushSnapImageToGrid( false );

			for ( double x = Math.Max( 0, p ); x <= maxAirspeed; x += unit )
			{
				// No ticks are drawn below the 20-knot floor.
				if ( x < vs0 ) continue;

				float markSize = 10;
				bool largeMark = false;

				if ( x % 10 == 0 )
				{
					markSize = 15;
					largeMark = true;
				}

				if ( x >= minAirspeed && x <= maxAirspeed )
				{
					// Render line
					float controlX = InstrumentUtils.ToControl( minAirspeed, maxAirspeed, ref renderingBounds, x );

					lineStart.X = renderingBounds.X + ts;
					lineStart.Y = controlX;
					lineEnd.X = renderingBounds.X + ts + markSize;
					lineEnd.Y = controlX;
					rc.BeginPath();
					rc.MoveTo( lineStart.X, lineStart.Y );
					rc.LineTo( lineEnd.X, lineEnd.Y );
					rc.Stroke( Color.White, 3 );
					rc.ClosePath( false );

					if ( largeMark )
					{
						stringBuilder.Clear();
						stringBuilder.AppendDecimal( ( long )x, 0 );
						
						// The label starts 10 pixels right of the tick's end and is centered on it
						// vertically.
						Rectangle numBounds = new Rectangle( ( int )( renderingBounds.X + ts + markSize + 10 ), ( int )lineStart.Y - 10, renderingBounds.Width, 20 );
						rc.DrawString( stringBuilder, ref numBounds, fontDejaVuSansCondensedBold12, Color.White, VerticalAlignment.Bottom, HorizontalAlignment.Left );
					}
				}
			}

			rc.Pop();

			// Readout background, outline and pointer: a 44-pixel box for the upper digits and a
			// taller 83-pixel window on its right for the ones reel.
			rc.FillRectangle( 37, renderingBounds.Center.Y - 22, 56, 44, Color.Black );
			rc.FillRectangle( 92, renderingBounds.Center.Y - 41, 30, 83, Color.Black );

			rc.DrawString( "KTS", 92, renderingBounds.Center.Y + 41, 100, 20, fontDejaVuSansCondensedBold12, Color.White, TextFormatFlags.Right | TextFormatFlags.Bottom );


			rc.BeginPath();
			rc.AddTriangle( 37 + 56 - 26 - 9, renderingBounds.Center.Y, 37 + 56 - 26, renderingBounds.Center.Y - 9, 37 + 56 - 26, renderingBounds.Center.Y + 9 );
			rc.Fill( Color.White );
			rc.ClosePath( false );

			rc.BeginPath();
			rc.MoveTo( 37, renderingBounds.Center.Y - 22 );
			rc.LineTo( 37 + 55, renderingBounds.Center.Y - 22 );
			rc.LineTo( 37 + 55, renderingBounds.Center.Y - 41 );
			rc.LineTo( 37 + 55 - + 55 + 85, renderingBounds.Center.Y - 41 );
			rc.LineTo( 37 + 55 - + 55 + 85, renderingBounds.Center.Y + 41 );
			rc.LineTo( 37 + 55, renderingBounds.Center.Y + 41 );
			rc.LineTo( 37 + 55, renderingBounds.Center.Y + 22 );
			rc.LineTo( 37, renderingBounds.Center.Y + 22 );
			rc.LineTo( 37, renderingBounds.Center.Y - 22 );
			rc.Stroke( Color.White, 2 );
			rc.ClosePath( false );

			// Hundrets reel 
			Rectangle airspeedBounds = new Rectangle( 37, renderingBounds.Center.Y - 22, 56, 44 );
			// The ones reel fills the tall window, and each higher reel sits one window width (30
			// pixels) further left.
			Rectangle airspeedReelBounds = new Rectangle( 92, renderingBounds.Center.Y - 41, 30, 83 );

			int reelFont = fontDejaVuSansCondensedBold26;

			Vector2 reel_characterSize = rc.MeasureString( reelFont, "0" );

			bool reelStart = false;

			rc.PushClip( airspeedReelBounds );

			//
			// draw last value (progressive)
			float nextUnit = ( float )Math.Floor( airspeedReal / 1 );
			// The ones reel scrolls continuously with the fractional knots. Example: 123.4 knots
			// centers the 3 and moves it 0.4 of a row toward 4.
			float nextFloatUnit = airspeedReal / 1 - nextUnit;

			Rectangle lastNumberBounds = new Rectangle( airspeedReelBounds.X - ( int )( 0 * reel_characterSize.X ), ( int )( airspeedBounds.Center.Y - reel_characterSize.Y * 0.5f ), airspeedReelBounds.Width, ( int )reel_characterSize.Y );

			// At the 20-knot floor, a dash replaces the digits.
			if ( airspeedReal <= vs0 )
			{
				rc.DrawString( "-",
					lastNumberBounds.X, lastNumberBounds.Y, lastNumberBounds.Width, lastNumberBounds.Height, reelFont, Color.White, TextFormatFlags.Middle | TextFormatFlags.Center );
			}
			else
			{
				RenderReelNumber( rc, nextUnit, nextFloatUnit, reel_characterSize, lastNumberBounds, reelStart, reelFont );
			}

			rc.Pop();


			rc.PushClip( airspeedBounds );

			//
			// draw 1 reel 
			float currentUnit = ( float )Math.Floor( airspeedReal / 10 );
			// The tens digit rolls only during the last knot of each ten: a fraction f of 0.9 or
			// more becomes (f - 0.9) / 0.1. Example: 149.5 knots gives 14 and 0.95, which maps to
			// 0.5, so the 4 is halfway to 5.
			float currentFloatUnit = airspeedReal / 10 - currentUnit;

			if ( currentFloatUnit >= 0.9 )
			{
				currentFloatUnit = 1 - ( 1 - currentFloatUnit ) / ( 1 - 0.9f );
			}
			else
			{
				currentFloatUnit = 0;
			}

			// Get 1st numberBounds 
			if ( airspeedReal < 10 )
				reelStart = true;

			Rectangle numberBounds = new Rectangle( airspeedReelBounds.X - ( int )( 1 * airspeedReelBounds.Width ), ( int )( airspeedBounds.Center.Y - reel_characterSize.Y * 0.5f ), airspeedReelBounds.Width, ( int )reel_characterSize.Y );

			if ( airspeedReal <= vs0 )
			{
				rc.DrawString( "-",
					numberBounds.X, numberBounds.Y, numberBounds.Width, numberBounds.Height, reelFont, Color.White, TextFormatFlags.Middle | TextFormatFlags.Center );
			}
			else
			{
				RenderReelNumber( rc, currentUnit, currentFloatUnit, reel_characterSize, numberBounds, reelStart, reelFont );
			}

			rc.Pop();


			rc.PushClip( airspeedBounds );

			//
			// draw 1 reel 
			float currentHundretsUnit = ( float )Math.Floor( airspeedReal / 100 );
			// The hundreds digit rolls during the last knot of each hundred, with a threshold of
			// 0.99, and below 100 knots reelStart hides its current digit. Example: 99.5 knots
			// gives 0.995, which maps to 0.5, so a 1 is halfway into view.
			float currentHundretsFloatUnit = airspeedReal / 100 - currentHundretsUnit;

			if ( currentHundretsFloatUnit >= 0.99 )
			{
				currentHundretsFloatUnit = 1 - ( 1 - currentHundretsFloatUnit ) / ( 1 - 0.99f );
			}
			else
			{
				currentHundretsFloatUnit = 0;
			}

			// Get 1st numberBounds 
			if ( airspeedReal < 100 )
				reelStart = true;

			Rectangle hundretsNumberBounds = new Rectangle( airspeedReelBounds.X - ( int )( 2 * airspeedReelBounds.Width ), ( int )( airspeedBounds.Center.Y - reel_characterSize.Y * 0.5f ), airspeedReelBounds.Width, ( int )reel_characterSize.Y );

			RenderReelNumber( rc, currentHundretsUnit, currentHundretsFloatUnit, reel_characterSize, hundretsNumberBounds, reelStart, reelFont );

			rc.Pop();


			rc.PushClip( airspeedBounds );

			// 
			// draw 3rd reel 
			float currentTensUnit = ( float )Math.Floor( airspeedReal / 1000 );
			// The thousands digit rolls during the last knot of each thousand, with a threshold of
			// 0.999, and it shows no current digit below 1000 knots.
			float currentTensFloatUnit = airspeedReal / 1000 - currentTensUnit;

			if ( currentTensFloatUnit >= 0.999 )
			{
				currentTensFloatUnit = 1 - ( 1 - currentTensFloatUnit ) / ( 1 - 0.999f );
			}
			else
			{
				currentTensFloatUnit = 0;
			}

			// Get 1st numberBounds 
			if ( airspeedReal < 1000 )
				reelStart = true;

			Rectangle tensNumberBounds = new Rectangle( airspeedReelBounds.X - ( int )( 3 * airspeedReelBounds.Width ), ( int )( airspeedBounds.Center.Y - reel_characterSize.Y * 0.5f ), airspeedReelBounds.Width, ( int )reel_characterSize.Y );

			RenderReelNumber( rc, currentTensUnit, currentTensFloatUnit, reel_characterSize, tensNumberBounds, reelStart, reelFont );

			rc.Pop();
		}

		/// <summary>
		/// Draws the attitude face in three layers. The sky, ground, horizon line and pitch ladder
		/// are rotated by bank and shifted by pitch. A roll scale turns with bank against a fixed
		/// pointer, and the aircraft symbol stays fixed. The render stack balances: the snap push
		/// at the start is popped after the fixed pointer, so the wing bars and chevron are drawn
		/// with snapping back on.
		/// </summary>
		private static void DrawAttitudeIndicator( ref State state, RenderingContext rc, GameTime gameTime, ref Rectangle bounds )
		{
			rc.PushSnapImageToGrid( false );

			int verticalPointerHeight = 240;

			Rectangle horizonBounds = new Rectangle( bounds.X, bounds.Y + verticalPointerHeight, bounds.Width, bounds.Height );

			// Determine roll 
			float roll = 0;
			if ( bankState != StateHandle.Invalid )
			{
				StateManager.GetValue( bankState, out roll );
			}

			float pitch = 0;
			if ( pitchState != StateHandle.Invalid )
			{
				StateManager.GetValue( pitchState, out pitch );
			}

			float d = 0;


			float v = MathHelper.ToDegrees( pitch );
			Vector2 center = new Vector2( bounds.Center.X, bounds.Y + 120 );
			// d is the pitch offset in pixels, with 40 degrees of pitch moving half the bounds
			// height. Example: 10 degrees nose up in a 240-pixel area gives d = -30.
			d += -( v ) * ( bounds.Height / 2f ) / 40f;

			// The first two translations add up to the center, which becomes the rotation pivot.
			// The third moves the horizon by -d along the rotated vertical, so with d = -30 it
			// sits 30 pixels below center.
			rc.PushTranslation( center.X, center.Y - d );

			rc.PushTranslation( 0, d );

			rc.PushRotation( -roll );

			rc.PushTranslation( 0, -d );
			rc.FillRectangle( -750, -1500, 1500, 1500, new Color( 48, 184, 234 ) ); // top // sky
			rc.FillRectangle( -750, 0, 1500, 1500, new Color( 141, 26, 31 ) ); // bottom // dirt
			rc.DrawLine( new Vector2( -1024, 0 ), new Vector2( 1024, 0 ), Color.White, 4f );

			// The ladder is built around the pitch floored to a multiple of 5, from 20 below it to
			// 20 above. Example: 12.3 degrees gives v = 10 and rungs from -10 to 30, skipping 0,
			// where the horizon line is.
			v = ( float )Math.Floor( v / 5 );
			v *= 5;
			float e = ( bounds.Height / 2f ) / 30f * 5;

			float y = verticalPointerHeight;
			for ( float f = v - 20; f <= v + 20; f += 5 )
			{
				if ( f != 0 )
				{
					int length = 18;
					bool displayNumber = false;

					// Multiples of 10 get a 72-pixel rung with labels, and the other rungs are 18
					// pixels long.
					if ( f % 10 == 0 )
					{
						length = 72;
						displayNumber = true;
					}

					// Opacity drops with distance from the floored pitch: 1.5 on that rung, 1.1 at
					// 10 degrees away and 0.7 at 20.
					float t = 0.5f + ( 1 - Math.Abs( f - v ) / 25f );

					if ( t > 0.1f )
					{
						// Rungs use the same scale as d, so each rung sits where the horizon would
						// be at that pitch. Labels on both sides show the absolute angle.
						y = -( f * ( bounds.Height / 2f / 40f ) );

						rc.PushOpacity( t );

						rc.BeginPath();
						rc.MoveTo( 0 - length / 2, y );
						rc.LineTo( length / 2, y );
						rc.Stroke( Color.White, 4 );
						rc.ClosePath( false );

						if ( displayNumber )
						{
							stringBuilder.Clear();
							stringBuilder.AppendDecimal( ( long )Math.Abs( f ), 0 );
							rc.DrawString( stringBuilder, -120, ( int )y - 10, 120 - length / 2 - 7, 20, fontDejaVuSansCondensedBold14, Color.White,
								TextFormatFlags.Middle | TextFormatFlags.Right
							);
							rc.DrawString( stringBuilder, length / 2 + 8, y - 10, 65, 20, fontDejaVuSansCondensedBold14, Color.White,
								TextFormatFlags.Middle | TextFormatFlags.Left
							);
						}

						rc.Pop();
					}

					y += e;
				}
			}

			// Pops the three translations and the rotation pushed for the horizon, leaving only
			// the snap setting.
			rc.Pop();
			rc.Pop();
			rc.Pop();
			rc.Pop();


			float indicatorWidth = 21;
			float indicatorHeight = 96;

			// The roll scale frame is rotated by bank about the center, so the top triangle and
			// the ticks turn together.
			rc.PushTranslation( center.X, center.Y );
			rc.PushRotation( -roll );
			rc.PushTranslation( 0, 0 );

			rc.BeginPath();
			// A triangle outside the scale at radius 96, with its tip pointing toward the center.
			rc.AddTriangle( 0, -indicatorHeight, -8, -indicatorHeight - indicatorWidth, 8, -indicatorHeight - indicatorWidth );
			rc.Fill( Color.White );
			rc.ClosePath( false );

			float startAngle = ( float )MathHelperD.ToRadians( 210 );
			float endAngle = ( float )MathHelperD.ToRadians( 330 );

			float cx = 0;
			float cy = 0;
			for ( int i = 0; i < degrees.Length; ++i )
			{
				// Adding 270 turns the table's offsets into angles around straight up, because
				// with Y pointing down, 270 degrees points up. Example: -60 becomes 210 and 60
				// becomes 330.
				float currDeg = degrees[ i ] + 270;

				int lineLength = 10;

				// Indexes 0, 2, 7 and 9 hold -60, -30, 30 and 60 and are drawn 20 pixels long; the
				// other ticks are 10 pixels.
				if ( i == 0 || i == 2 || i == 7 || i == 9 ) // Large 
				{
					lineLength = 20;
				}

				float currRad = MathHelper.ToRadians( currDeg );

				// 
				double x = Math.Cos( currRad );
				double n = Math.Sin( currRad );
				float x1 = ( float )( cx + x * indicatorHeight );
				float y1 = ( float )( cy + n * indicatorHeight );
				float x2 = ( float )( cx + x * ( indicatorHeight + lineLength ) );
				float y2 = ( float )( cy + n * ( indicatorHeight + lineLength ) );

				rc.BeginPath();
				rc.MoveTo( x1, y1 );
				rc.LineTo( x2, y2 );
				rc.Stroke( Color.White, 4 );
				rc.ClosePath( false );

				// Render arrow 
				if ( i == 1 || i == 8 )
				{
					// Indexes 1 and 8 (-45 and 45) also get a small triangle reaching from radius
					// 99 out to 104, spread 0.025 radians to each side.
					lineLength = 8;

					currRad = MathHelper.ToRadians( currDeg );
					x = Math.Cos( currRad );
					n = Math.Sin( currRad );
					x1 = ( float )( cx + x * ( indicatorHeight + 3 ) );
					y1 = ( float )( cy + n * ( indicatorHeight + 3 ) );

					float arrowFactor = 0.025f;

					currRad = MathHelper.ToRadians( currDeg ) + arrowFactor;
					x = Math.Cos( currRad );
					n = Math.Sin( currRad );
					float arrowX2 = ( float )( cx + x * ( indicatorHeight + lineLength ) );
					float arrowY2 = ( float )( cy + n * ( indicatorHeight + lineLength ) );

					currRad = MathHelper.ToRadians( currDeg ) - arrowFactor;
					x = Math.Cos( currRad );
					n = Math.Sin( currRad );
					float arrowX3 = ( float )( cx + x * ( indicatorHeight + lineLength ) );
					float arrowY3 = ( float )( cy + n * ( indicatorHeight + lineLength ) );

					// Fill triangle 
					rc.BeginPath();
					rc.AddTriangle( x1, y1, arrowX2, arrowY2, arrowX3, arrowY3 );
					rc.Fill( Color.White );
					rc.ClosePath( false );
				}
			}

			// Ends the roll scale frame; the pointer below stays fixed while the scale turns.
			rc.Pop();
			rc.Pop();
			rc.Pop();



			// Center airplane pointer 
			rc.BeginPath();
			// A fixed triangle whose tip is 96 pixels above the center, pointing up at the scale's
			// triangle. At zero bank the two tips meet, and bank shows as the angle between them.
			rc.AddTriangle( center.X, center.Y - indicatorHeight, center.X + 8, center.Y + indicatorWidth - indicatorHeight, center.X - 8, center.Y + indicatorWidth - indicatorHeight );
			rc.Fill( Color.White );
			rc.ClosePath( false );

			// Ends the snap-disabled state pushed at the start of the method.
			rc.Pop();

			// The right wing bar sits 64 pixels from center, in two tones split along its length,
			// with a pointed inner end. The left bar uses the same shape rotated 180 degrees with
			// the tones swapped, so the lighter half stays on top.
			rc.PushTranslation( center.X + 64, center.Y );
			float widthBar = 41;
			rc.BeginPath();
			rc.AddRectangle( 4, -5, widthBar, 5 );
			rc.AddTriangle( 0, 0, 4, -5, 4, 0 );
			rc.Fill( new Color( 251, 242, 117 ) );
			rc.ClosePath( false );
			rc.BeginPath();
			rc.AddRectangle( 4, 0, widthBar, 5 );
			rc.AddTriangle( 0, 0, 4, 0, 4, 5 );
			rc.Fill( new Color( 245, 225, 47 ) );
			rc.ClosePath( false );
			rc.Pop();

			rc.PushTranslation( center.X - 64, center.Y );
			rc.PushRotation( MathHelper.ToRadians( 180 ) );
			rc.BeginPath();
			rc.AddRectangle( 4, -5, widthBar, 5 );
			rc.AddTriangle( 0, 0, 4, -5, 4, 0 );
			rc.Fill( new Color( 245, 225, 47 ) );
			rc.ClosePath( false );
			rc.BeginPath();
			rc.AddRectangle( 4, 0, widthBar, 5 );
			rc.AddTriangle( 0, 0, 4, 0, 4, 5 );
			rc.Fill( new Color( 251, 242, 117 ) );
			rc.ClosePath( false );
			rc.Pop();

			rc.Pop();


			// Airplane pointer in the center 
			rc.BeginPath();
			// Aircraft chevron at the center, 84 pixels wide, in the same two tones as the wing
			// bars.
			rc.AddTriangle( center.X, center.Y, center.X, center.Y + 17, center.X - 42, center.Y + 20 );
			rc.AddTriangle( center.X, center.Y, center.X + 42, center.Y + 20, center.X, center.Y + 17 );
			rc.Fill( new Color( 251, 242, 117 ) );
			rc.ClosePath( false );

			rc.BeginPath();
			rc.AddTriangle( center.X, center.Y + 20, center.X, center.Y + 14, center.X + 42, center.Y + 20 );
			rc.AddTriangle( center.X, center.Y + 20, center.X - 42, center.Y + 20, center.X, center.Y + 14 );
			rc.Fill( new Color( 245, 225, 47 ) );
			rc.ClosePath( false );
		}

		/// <summary>
		/// Draws one digit reel as a column of digits, one row higher for each step up in value,
		/// with the whole column moved down by floating rows. Row i shows (unit + i) mod 10, and i
		/// = 0 is centered in numberBounds. Without reelStart, i runs from -3 to 2; with reelStart
		/// it runs from 1 to 2, so the current digit is blank and only the next digits can roll in.
		/// Example: unit 14 with floating 0.5 puts the 4 half a row below center and the 5 half a
		/// row above it.
		/// </summary>
		private static void RenderReelNumber( RenderingContext rc, double unit, float floating, Vector2 size, Rectangle numberBounds, bool reelStart, int font )
		{
			int from = -3;

			if ( reelStart )
			{
				from = 1;
			}

			for ( int i = from; i < 3; i++ )
			{
				double u = unit + i;
				// The result of C#'s % keeps the dividend's sign, so a negative result gets 10
				// added. Example: unit 0 with i = -3 gives -3, shown as 7.
				u %= 10;

				if ( u < 0 )
					u = 10 + u;

				rc.DrawString( u.ToString(), numberBounds.X, numberBounds.Center.Y - size.Y * 0.5f - i * size.Y + size.Y * floating, numberBounds.Width, size.Y, font, Color.White, TextFormatFlags.Middle | TextFormatFlags.Center );
			}
		}

		/// <summary>
		/// Draws the lowest altitude reel as six stacked two-digit values 20 apart, using the
		/// shared builder and the 22-point font. With unit a multiple of 20, the values run from
		/// unit - 60 to unit + 40. unit sits at the center, higher values are above it, and all
		/// rows move down by floating rows. Example: unit 1280 with floating 0.5 shows 20, 40, 60,
		/// 80, 00, 20 from bottom to top, with 80 and 00 straddling the center.
		/// </summary>
		private static void RenderReelAltitudeNumber( RenderingContext rc, double unit, float floating, Vector2 size, Rectangle numberBounds, bool reelStart )
		{
			int from = 0;
			if ( reelStart )
			{
				from = 0;
			}


			// Rounding unit / 20 keeps from on the 20-unit grid, 60 below unit.
			from = ( ( int )Math.Round( unit / 20, MidpointRounding.AwayFromZero ) ) * 20 - 60;

			float y = -3;
			for ( int i = from; i < from + 120; i += 20 )
			{
				int u = i;
				// Keeps the last two digits. For a negative value the result is negative, and the
				// check below leaves that row empty.
				u %= 100;

				Rectangle textRect = new Rectangle( numberBounds.X, ( int )( numberBounds.Center.Y - size.Y * 0.5f - y * size.Y + size.Y * floating ), numberBounds.Width, ( int )size.Y );

				stringBuilder.Clear();
				stringBuilder.AppendDecimal( ( long )u, 2 );

				if ( u >= 0 )
					rc.DrawString( stringBuilder, textRect.X, textRect.Y, textRect.Width, textRect.Height, fontDejaVuSansCondensedBold22, Color.White,
						TextFormatFlags.Center | TextFormatFlags.Middle
					);

				y++;
			}
		}
	}
}
