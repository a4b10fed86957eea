/*
 * One row in a list of ATC frequencies. It shows the entity type, the user, the nearest airport's
 * ICAO code, the frequency and a tune button. Each Update, skipped in controller mode, recomputes
 * whether the button may be used from range and ground rules, then scans the world's current
 * frequencies to mark the row as tuned. Clicking sends this row's frequency ID to the
 * set-COM-frequencies command.
 */
using System;
using System.Linq;
using Alvatec.Framework;
using Alvatec.InfiniteRunway.ATC;
using RenleLix.Cloud.Multiplayer.Shared;
using Microsoft.Xna.Framework;
using Alvatec.InfiniteRunway.Core;

namespace Alvatec.InfiniteRunway
{
	public class FrequencyInfoItemControl : Grid
	{
		TextBlock typeTextBlock;
		TextBlock atcNameTextBlock;
		Button button;
		string frequencyInfoString;
		AirportDefinition locationAirport;
		Guid frequencyID;
		Coordinate entityLocation;
		ATCEntityType type;
		float updateTime;
		bool isTuned;

		/// <summary>
		/// The fields are assigned before UpdateTuneButton runs because it reads type and
		/// entityLocation.
		/// </summary>
		public FrequencyInfoItemControl (ATCEntityType type, string username, string frequency, Guid frenquencyID, int index, Coordinate entityLocation)
		{
			
			UIUtils.ScalingType = ScalingType.Dpi;
			var canvas = XamlLoader.Load ("UI/Pages/FrequencyInfoItemControl.xaml") as Canvas;
			UIUtils.ScalingType = ScalingType.Resolution;
			
			AddChild (0, 0, canvas.Children.First ());
			
			typeTextBlock = canvas.FindControl ("typeTextBlock") as TextBlock;
			atcNameTextBlock = canvas.FindControl ("atcName") as TextBlock;
			button = canvas.FindControl ("tuneButton") as Button;
			button.ButtonClicked += Button_ButtonClicked;
			button.ShowOutline = false;
			button.ShowBackground = true;

			if (CloudService.ControllerMode) {
				button.Visibility = false;
			}

			locationAirport = InfiniteRunwayCore.Instance.AviationDataManager.GetNearestAirport (entityLocation);
			
			typeTextBlock.Text = type.ToString ();
			// With no nearby airport, the ICAO part is empty. For example, user "ctr1" on "121.5"
			// becomes "ctr1 at " followed by a newline and "121.5MHz".
			frequencyInfoString = string.Format ("{0} at {2}\n{1}MHz", username, frequency, locationAirport != null ? locationAirport.ICAO : string.Empty);
			atcNameTextBlock.ClipToBounds = true;
			
			this.frequencyID = frenquencyID;
			this.entityLocation = entityLocation;
			this.type = type;
			UpdateTuneButton ();
		}
		
		protected void UpdateTuneButton ()
		{
			// The button is only ever hidden here, never made visible again.
			if (InfiniteRunwayCore.Instance.GameState != GameState.Playing) {
				button.Visibility = false;
			}

			double range = SimInterface.Instance.AviationData.GetMaxRange (type);
			// Without an aircraft the distance stays at MaxValue, so the range check below always
			// disables the button.
			double distance = double.MaxValue;
			if (SimInterface.Instance.Aircraft != null) {
				distance = Coordinate.Distance (entityLocation, SimInterface.Instance.Aircraft.State.Location);
			}

			button.Enabled = true;

			// Allowed range is the base range times this factor: 1.5 by default, 3 for ATIS, 1 for
			// departure, approach and center. For example, an ATIS base of 50,000 m allows 150,000
			// m.
			float multiplier = 1.5f;
			if (type == ATCEntityType.ATIS) {
				// ATIS
				multiplier = 3f;
			} else if (type == ATCEntityType.Departure || type == ATCEntityType.Approach) {
				// Departures/Arrivals
				multiplier = 1f;
			} else if (type == ATCEntityType.Center) {
				multiplier = 1f;
			}

			if (distance > range * multiplier) {
				button.Enabled = false;
			} else {
				button.Enabled = true;
			}


			if (type == ATCEntityType.Center) {
				// Only center rows show the live distance and the allowed maximum, converted to
				// nautical miles and rounded.
				atcNameTextBlock.Text = string.Format ("{0} ({1} NM - {2} NM Max)", frequencyInfoString, Math.Round (FlightSimUtils.ConvertMetersToNauticalMiles ((float)distance)), Math.Round (FlightSimUtils.ConvertMetersToNauticalMiles ((float)range * multiplier)));
			} else {
				atcNameTextBlock.Text = string.Format ("{0}", frequencyInfoString);
			}

			// These rules run after the range check and can only disable the button further.
			// Ground is tunable only on the ground; approach, departure and center only in the
			// air.
			if (type == ATCEntityType.Ground) {
				// Can only tune when on the ground
				if (SimInterface.Instance.Aircraft != null && SimInterface.Instance.Aircraft.State.IsOnGround == false) {
					button.Enabled = false;
				}
			} else if (type == ATCEntityType.Approach || type == ATCEntityType.Departure || type == ATCEntityType.Center) {
				if (SimInterface.Instance.Aircraft != null && SimInterface.Instance.Aircraft.State.IsOnGround == true) {
					button.Enabled = false;
				}
			}
		}
		
		public override void Update (float p)
		{
			if (CloudService.ControllerMode == false) {
				UpdateTuneButton ();

				// Reset every frame so the row loses its tuned state once the frequency leaves the
				// current list.
				isTuned = false;
				if (InfiniteRunwayCore.Instance.ATCManager != null && InfiniteRunwayCore.Instance.ATCManager.World != null && InfiniteRunwayCore.Instance.ATCManager.World.CurrentFrequencies != null) {
					// When the world is offline the row is greyed out and the method returns
					// early, which also skips base.Update for that frame.
					if (InfiniteRunwayCore.Instance.ATCManager.World.ConnectionState != ConnectionState.Online) {
						button.Enabled = false;
						typeTextBlock.Enabled = false;
						atcNameTextBlock.Enabled = false;
						return;
					}
					for (int i = 0; i < InfiniteRunwayCore.Instance.ATCManager.World.CurrentFrequencies.Length; i++) {
						FrequencyInfo frequency = InfiniteRunwayCore.Instance.ATCManager.World.CurrentFrequencies [i];
						if (frequency != null) {
							if (frequency.FrequencyID == frequencyID) {
								isTuned = true;
							}
						}
					}
				}
				// A tuned row cannot be tuned again. Its button reads "COM 1" and its text turns
				// green.
				if (isTuned) {

					button.Enabled = false;
					button.Text = "COM 1";
					typeTextBlock.Foreground = Microsoft.Xna.Framework.Color.LightGreen;
					atcNameTextBlock.Foreground = Microsoft.Xna.Framework.Color.LightGreen;
				} else {
					typeTextBlock.Foreground = Microsoft.Xna.Framework.Color.White;
					atcNameTextBlock.Foreground = Microsoft.Xna.Framework.Color.White;
					button.Text = "TUNE";
				}
			}

			base.Update (p);
		}
		
		public override void Render (RenderingContext context)
		{
			base.Render (context);
		}

		private void Button_ButtonClicked (object sender, EventArgs e)
		{
			// The ID is passed as a string in a single command parameter.
			InfiniteRunwayGame.Instance.CommandManager.SetCOMFrequenciesCommand.Execute (new[] { new CommandParameter (){ Value = frequencyID.ToString ()} });
		}
	}
}
