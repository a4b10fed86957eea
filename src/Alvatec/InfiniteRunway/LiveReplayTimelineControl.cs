using System;
using Alvatec.Framework;
using RenleLix.Cloud.Multiplayer.Shared;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Alvatec.InfiniteRunway.ATC;
using Alvatec.InfiniteRunway.Resources;
using Alvatec.InfiniteRunway.Core;
using System.Threading.Tasks;
#if ANDROID
using Android.OS;
#endif

namespace Alvatec.InfiniteRunway
{
	/// <summary>
	/// The live replay timeline control.
	/// </summary>
	public class LiveReplayTimelineControl : Grid
	{
		/// <summary>
		/// toggle to show stats on the timeline.
		/// </summary>
		public bool ShowStats
		{
			get;
			set;
		}

		/// <summary>
		/// The total time.
		/// </summary>
		private TimeSpan totalTime = TimeSpan.Zero;
		/// <summary>
		/// The start time.
		/// </summary>
		private DateTime startTime = DateTime.MinValue;
		/// <summary>
		/// The end time.
		/// </summary>
		private DateTime endTime = DateTime.MinValue;

		/// <summary>
		/// The fonts.
		/// </summary>
		private int waitingTextFont;
		/// <summary>
		/// The tentative seek time.
		/// </summary>
		private TimeSpan tentativeSeekTime = TimeSpan.Zero;

		/// <summary>
		/// initializes a new instance of the <see cref="LiveReplayTimelineControl"/> class.
		/// </summary>
		public LiveReplayTimelineControl()
		{
			waitingTextFont = UIUtils.GetFontForCurrentResolution("SegoeWP", 6);

			LiveReplaySystem.TimeReset += LiveReplaySystem_TimeReset;
		}

		/// <summary>
		/// Live replays the system time reset.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">E.</param>
		private void LiveReplaySystem_TimeReset(object sender, ReplayTimeResetEventArgs e)
		{
			var entityIDs = new Dictionary<Guid, AirplaneEntity>();

			foreach (var entity in e.EntityInfoUpdateList.Entities)
			{
				if (entity is AirplaneEntity airplaneEntity)
					entityIDs[entity.ID] = airplaneEntity;
			}


			foreach (var aircraft in InfiniteRunwayCore.Instance.ATCManager.Airplanes.ToArray())
			{
				bool remove = false;

				if (entityIDs.TryGetValue(aircraft.ID, out var entity))
				{
					if (aircraft.Entity != null)
					{
						if (aircraft.Entity.FlightID == entity.FlightID)
							aircraft.PositionReset(e.NewTime);
						else
							remove = true;
					}
					else
						remove = true;
				}
				else
				{
					remove = true;
				}

				if (remove && !aircraft.KeepAircraftLoaded)
				{
					InfiniteRunwayCore.Instance.ATCManager.RemoveAircraft(aircraft);
				}
			}
		}

		/// <summary>
		/// Raises the finger pressed event.
		/// </summary>
		/// <param name="e">E.</param>
		internal override void OnFingerPressed(TouchActionEventArgs e)
		{	
			UIManager.CaptureInput(e.ID, this);

			base.OnFingerPressed(e);
		}

		/// <summary>
		/// Raises the finger released event.
		/// </summary>
		/// <param name="e">E.</param>
		internal override void OnFingerReleased(TouchActionEventArgs e)
		{	
			if (UIManager.IsInputCapturedByFingerID(e.ID))
			{
				UIManager.ReleaseCapture(e.ID, this);

				var finalX = e.Position.X;

				if (finalX < TransformedBounds.X)
					finalX = TransformedBounds.X;

				var time = ToTime((int)(finalX - TransformedBounds.X));

				Task.Run(() =>
				{
					var speechSystem = InfiniteRunwayGame.Instance.Services.GetService(typeof(SpeechSystem)) as SpeechSystem;
					if (speechSystem is object)
						speechSystem.CancelCurrent(Guid.Empty);
				});

				LiveReplaySystem.SetCurrentTime(startTime + time);
			}

			base.OnFingerReleased(e);
		}

		internal override void OnFingerMoved(TouchActionEventArgs e)
		{	
			var finalX = e.Position.X;

			if (finalX < TransformedBounds.X)
				finalX = TransformedBounds.X;

			tentativeSeekTime = ToTime((int)(finalX - TransformedBounds.X));

			base.OnFingerMoved(e);
		}

		/// <summary>
		/// To the time.
		/// </summary>
		/// <returns>The time.</returns>
		/// <param name="x">The x coordinate.</param>
		private TimeSpan ToTime(int x)
		{
			var totalMilliseconds = this.totalTime.TotalMilliseconds;
			var time = TimeSpan.FromMilliseconds((x * totalMilliseconds) / TransformedBounds.Width);
			return time;
		}

		/// <summary>
		/// To the control.
		/// </summary>
		/// <returns>The control.</returns>
		/// <param name="time">Time.</param>
		private int ToControl(DateTime time)
		{
			if (time > endTime)
			{
				time = endTime;
			}

			var ts = time - startTime;

			var value = Math.Round(TransformedBounds.Width * (ts.TotalSeconds / totalTime.TotalSeconds));

			return (int)value;
		}

		/// <summary>
		/// Render the specified context.
		/// </summary>
		/// <param name="context">Context.</param>
		public override void Render(RenderingContext context)
		{
			context.DrawRectangle(TransformedBounds, new Color(0, 0, 0, (int)(255 * 0.35f)), Color.Transparent);

			waitingTextFont = UIUtils.GetFontForCurrentDpi("Consolas", 8);

			if (LiveReplaySystem.IsReady)
			{
				var bottomBounds = new Rectangle(
					TransformedBounds.X,
					TransformedBounds.Y + TransformedBounds.Height / 3,
					TransformedBounds.Width,
					TransformedBounds.Height / 2
				);

				var topBounds = new Rectangle(
					TransformedBounds.X,
					TransformedBounds.Y,
					TransformedBounds.Width,
					TransformedBounds.Height / 3
				);

				context.DrawRectangle(bottomBounds, new Color(0, 0, 0, 32), Color.Transparent);

				context.PushClip(transformedBounds);

				startTime = LiveReplaySystem.TimeList[0];
				endTime = LiveReplaySystem.TimeList[^1];

				totalTime = (endTime - startTime);

				TimeSpan interval = TimeSpan.FromMinutes(5);

				if (totalTime.TotalMinutes < 5)
				{
					interval = TimeSpan.FromSeconds(15);
				}
				else if (totalTime.TotalMinutes < 30)
				{
					interval = TimeSpan.FromSeconds(60);
				}
				else if (totalTime.TotalMinutes < 60)
				{
					interval = TimeSpan.FromSeconds(300);
				}
				else if (totalTime.TotalMinutes < 300)
				{
					interval = TimeSpan.FromSeconds(900);
				}
				else if (totalTime.TotalMinutes < 600)
				{
					interval = TimeSpan.FromSeconds(7200);
				}
				else
				{
					interval = TimeSpan.FromSeconds(3600);
				}

				var timeToRender = startTime;

				while (timeToRender < endTime)
				{
					var interval1 = timeToRender - startTime;

					var x = ToControl(timeToRender);

					context.DrawLine(new Vector2(topBounds.X + x, bottomBounds.Top), new Vector2(topBounds.X + x, bottomBounds.Bottom), new Color(32, 32, 32), 1f);


					string timeString = String.Format("{0:#00}:{1:#00}:{2:#00}", interval1.Hours, interval1.Minutes, interval1.Seconds);

					var size = context.MeasureString(waitingTextFont, timeString);
					var collisionRect = new Rectangle(
						Math.Max(transformedBounds.X, (topBounds.X + (int)(x - size.X / 2.0))),
						(int)(topBounds.Y + size.Y / 2.0),
						(int)size.X,
						(int)size.Y);

					if (collisionRect.Right > transformedBounds.Right)
						collisionRect.Offset(transformedBounds.Right - collisionRect.Right, 0);

					context.DrawString(timeString, ref collisionRect, waitingTextFont, Color.White, VerticalAlignment.Center, HorizontalAlignment.Left);

					timeToRender += interval;
				}

				if (LiveReplaySystem.Manifest.RecordingType == LiveReplaySystem.RecordingType.ATC)
				{
					foreach (var item in LiveReplaySystem.EmittedATCMessages)
					{
						var color = new Color(128, 128, 128);


						if (item.IsWarning)
							color = Color.Orange;

						var xx = ToControl(item.StartTime);

						context.DrawLine(new Vector2(bottomBounds.X + xx, bottomBounds.Y), new Vector2(bottomBounds.X + xx, bottomBounds.Bottom), color, 1f);
					}
				}

				if (LiveReplaySystem.UserAircraftStory != null)
				{
					foreach (var item in LiveReplaySystem.UserAircraftStory.GroundStateEvents)
					{
						if (item.OnGround == true)
						{
							var x = ToControl(item.StartTime);
							var xe = ToControl(item.EndTime);

							context.PushOpacity(0.1f);
							context.DrawRectangle(
								new Rectangle(
									bottomBounds.X + x,
									bottomBounds.Y,
									xe - x,
									bottomBounds.Height
								), Color.White, Color.Transparent);
							context.Pop();
						}
					}

					foreach (var item in LiveReplaySystem.UserAircraftStory.GhostingEvents)
					{
						var x = ToControl(item.StartTime);

						context.DrawLine(new Vector2(bottomBounds.X + x, bottomBounds.Y), new Vector2(bottomBounds.X + x, bottomBounds.Bottom), new Color(255, 64, 64), 2f);
					}

					if (LiveReplaySystem.Manifest.RecordingType != LiveReplaySystem.RecordingType.ATC)
						foreach (var item in LiveReplaySystem.UserAircraftStory.WarningMessages)
						{
							MessageType type = (MessageType)item.MessageType;
							var color = Color.White;

							switch (type)
							{
								case MessageType.MasterWarning:
								case MessageType.Warning:
								case MessageType.ViolationWarning:
									color = Color.Orange;
									break;
								case MessageType.MasterError:
								case MessageType.Error:
								case MessageType.ViolationReport:
									color = Color.Red;
									break;
							}

							var x = ToControl(item.StartTime);

							context.DrawLine(new Vector2(bottomBounds.X + x, bottomBounds.Y), new Vector2(bottomBounds.X + x, bottomBounds.Bottom), color, 1f);
						}


					foreach (var item in LiveReplaySystem.UserAircraftStory.ReplayEvents)
					{
						var x = ToControl(item.StartTime);

						context.DrawLine(new Vector2(bottomBounds.X + x, bottomBounds.Y), new Vector2(bottomBounds.X + x, bottomBounds.Bottom), Color.Pink, 1f);
					}
				}

				var timeRelative = (LiveReplaySystem.CurrentTime - startTime);




				{
					var x = ToControl(LiveReplaySystem.CurrentTime);

					context.DrawLine(new Vector2(bottomBounds.X + x, bottomBounds.Y), new Vector2(bottomBounds.X + x, bottomBounds.Bottom), new Color(255, 255, 255), 2f);

					var renleLixFont = UIUtils.GetFontForCurrentResolution("RenleLix", Theme.TextSizes.Small);
					{
						var textSize = context.MeasureString(renleLixFont, "\uE837");
						context.DrawString("\uE837", bottomBounds.X + x - textSize.X / 2, bottomBounds.Y - textSize.Y / 3.0f, renleLixFont, Color.White);

						if (fingerDown)
						{
							timeRelative = tentativeSeekTime;
							x = ToControl(startTime + tentativeSeekTime);

							context.DrawLine(new Vector2(bottomBounds.X + x, bottomBounds.Y), new Vector2(bottomBounds.X + x, bottomBounds.Bottom), Theme.OrangeColor, 2f);
						}

						string time = String.Format("{0:#00}:{1:#00}:{2:#00}", timeRelative.Hours, timeRelative.Minutes, timeRelative.Seconds);

						if (fingerDown)
						{
							time += " - " + (startTime + tentativeSeekTime).ToLongTimeString();
						}
						else
						{
							time += " - " + LiveReplaySystem.CurrentTime.ToLongTimeString();
						}

						const int BOX_PADDING = 3;

						var scaledPadding = UIUtils.ScaleForCurrentDPI(BOX_PADDING);

						var size = context.MeasureString(waitingTextFont, time);

						var boxSizeX = (int)size.X + scaledPadding * 3;

						int boxX = Math.Max(transformedBounds.X, (bottomBounds.X + (int)(x - size.X / 2.0)) - scaledPadding);

						if (boxX + boxSizeX > transformedBounds.Right)
							boxX = transformedBounds.Right - boxSizeX;

						var collisionRect = new Rectangle(boxX, (topBounds.Y + UIUtils.ScaleForCurrentDPI(2)), boxSizeX, (topBounds.Height - UIUtils.ScaleForCurrentDPI(4)));

						context.DrawRectangle(collisionRect, new Color(0, 0, 0, 200), Color.Transparent);
						context.DrawString(time, ref collisionRect, waitingTextFont, Color.White, VerticalAlignment.Center, HorizontalAlignment.Center);

						context.Pop();

						if (ShowStats)
						{
							var statsBounds = new Rectangle(
								TransformedBounds.X,
								topBounds.Y - 100,
								topBounds.Width,
								50
							);

							context.DrawRectangle(statsBounds, new Color(Color.Black, 0.45f), Color.LightGray);

							var t = startTime;
							var lastPoint = new Vector2(statsBounds.X, statsBounds.Bottom);
							int lastX = 0;

							while (t < endTime)
							{
								t += TimeSpan.FromSeconds((endTime - startTime).TotalSeconds / 20f);

								var x1 = ToControl(t);

								if (Math.Abs(lastX - x1) >= 5)
								{
									lastX = x1;


									int count = 0;

									foreach (var item in LiveReplaySystem.AircraftStories)
									{
										foreach (var vv in item.Value.EntityInfoEvents)
										{
											if (t >= vv.StartTime && t < vv.EndTime)
												count++;
										}
									}

									var point = new Vector2(statsBounds.X + x1, statsBounds.Bottom - (count * statsBounds.Height) / 500);


									context.DrawLine(ref lastPoint, ref point, Color.LightGreen, 1);

									lastPoint = point;
								}
							}
						}

					}

				}

				if (ShowStats)
				{
					if (LiveReplaySystem.UserAircraftStory != null)
					{
						var statsBounds = new Rectangle(
							TransformedBounds.X,
							topBounds.Y - 50,
							topBounds.Width,
							50
						);

						context.DrawRectangle(statsBounds, new Color(Color.Black, 0.45f), Color.LightGray);

						foreach (var item in LiveReplaySystem.UserAircraftStory.AltitudeEvents)
						{
							var x1 = ToControl(item.StartTime);
							var x2 = ToControl(item.EndTime);

							var p1 = new Vector2(statsBounds.X + x1, statsBounds.Bottom - (item.Altitude * 3.28084f * statsBounds.Height / (LiveReplaySystem.UserAircraftStory.MaxAltitude * 1.1f * 3.28084f)));
							var p2 = new Vector2(statsBounds.X + x2, statsBounds.Bottom - (item.Altitude * 3.28084f * statsBounds.Height / (LiveReplaySystem.UserAircraftStory.MaxAltitude * 1.1f * 3.28084f)));

							context.DrawLine(ref p1, ref p2, Color.Orange, 1);
						}

						foreach (var item in LiveReplaySystem.UserAircraftStory.SpeedEvents)
						{
							var x1 = ToControl(item.StartTime);
							var x2 = ToControl(item.EndTime);

							var p1 = new Vector2(statsBounds.X + x1, statsBounds.Bottom - (item.Speed * 1.944f * statsBounds.Height / (LiveReplaySystem.UserAircraftStory.MaxSpeed * 1.1f * 1.944f)));
							var p2 = new Vector2(statsBounds.X + x2, statsBounds.Bottom - (item.Speed * 1.944f * statsBounds.Height / (LiveReplaySystem.UserAircraftStory.MaxSpeed * 1.1f * 1.944f)));

							context.DrawLine(ref p1, ref p2, Color.LightGreen, 1);
						}
					}
				}
			}
			else
			{
				context.DrawString("Loading... " + Math.Round(LiveReplaySystem.CurrentLoadingPercentage) + "%", ref transformedBounds, waitingTextFont, Color.White, VerticalAlignment.Center, HorizontalAlignment.Center);
			}

			base.Render(context);
		}
	}
}
