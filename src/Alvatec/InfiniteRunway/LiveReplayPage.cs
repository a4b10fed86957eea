/*
 * Builds and runs the replay viewer page. It loads a XAML layout and wires its buttons, two maps,
 * camera selector and two message logs to the replay system. Handlers for ATC, camera, speech and
 * replay events scroll the logs, cancel speech or store aircraft state values. The message log is
 * rebuilt from the recording's stories when the aircraft filter list changes or when the replay
 * first becomes ready. Update syncs pause state, enabled flags and the clock on each frame, and
 * Render prints the recording user's tracked state values as aligned text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Alvatec.Framework;
using HUDControl = Alvatec.InfiniteRunway.HudControl;
using Alvatec.InfiniteRunway.Core;
using RenleLix.Cloud.Multiplayer.Shared;
using System.Threading.Tasks;
using Alvatec.InfiniteRunway.Resources;
using Microsoft.Xna.Framework;
using Alvatec.InfiniteRunway.ATC;

namespace Alvatec.InfiniteRunway
{
	public class LiveReplayPage : Grid
	{
		/// <summary>
		/// One context menu is shared by both message logs; its items are rebuilt on every long
		/// press, so it holds no per-log state.
		/// </summary>
		protected UI.ContextMenuEx contextMenu = new UI.ContextMenuEx();

		public LiveReplayPage()
		{
			// Set before Initialize so the flag is in place while the page builds its child
			// controls.
			DisableSmartScaling = true;
			Initialize();
		}

		/// <summary>
		/// A state ID with this bit set is read as an API state; Render tests the bit and subtracts
		/// this value to get the handle used in the name tables. For example, ID 1048576 + 7 gives
		/// handle 7.
		/// </summary>
		private const int ApiStateStartIndex = 1048576;

		private JogControl cameraJog;
		private LiveReplayTimelineControl liveReplayTimeline;
		private Button playPauseButton;
		private MapControl mapControl;
		private Grid mapGrid;
		private MapControl fullMapControl;
		private Grid fullMapGrid;
		private Grid messageLogGrid;
		private MessageLogListBox messagesListBox;
		private TabControl tabControl;
		private TextBlock statesTextBlock;
		private Button statsButton;
		private Button atcButton;
		private JogControl layoutJogControl;
		private Button seekFordwardButton;
		private Button seekBackButton;
		private HUDControl hudControl;
		private Grid sideBarGrid;
		private Grid allControlsGrid;
		private Grid resizableGrid;
		private Grid fullMessageLogGrid;
		private MessageLogListBox fullMessagesListBox;
		/// <summary>
		/// Volume to restore on unmute and on Dispose. UpdateMute takes it by ref, so the mute
		/// buttons update this field directly.
		/// </summary>
		private float backupVolume = 0;
		Button muteATCButton, fullMuteATCButton;
		/// <summary>
		/// Shared by both autoscroll checkboxes and read by every handler that scrolls the logs; it
		/// starts on.
		/// </summary>
		private bool autoScroll = true;

		private void Initialize()
		{
			// Controls set up from here on are scaled by DPI. The setting is switched to
			// resolution scaling at the end of this method, so new control setup belongs between
			// the two assignments.
			UIUtils.ScalingType = ScalingType.Dpi;
			var page = XamlLoader.LoadPage("UI/Pages/LiveReplayPage.xaml");
			// The filter list drives the log contents: adding, removing or clearing entries raises
			// ListChanged, which rebuilds both logs. Both maps get the same list instance below.
			FilteredUsers = new BindingList<Guid>();
			FilteredUsers.AllowNew = true;
			FilteredUsers.AllowEdit = true;
			FilteredUsers.AllowRemove = true;
			FilteredUsers.ListChanged += FilteredUsers_ListChanged;
			layoutRoot = page.Children.First();

			// A 3x3 grid whose fixed outer rows and columns start at zero size and whose star
			// middle cell holds the loaded layout.
			RowDefinitions.Clear();
			RowDefinitions.Add(new RowDefinition() { Percentage = 0, HasStar = false });
			RowDefinitions.Add(new RowDefinition() { Percentage = double.PositiveInfinity, HasStar = true });
			RowDefinitions.Add(new RowDefinition() { Percentage = 0, HasStar = false });

			ColumnDefinitions.Clear();
			ColumnDefinitions.Add(new ColumnDefinition() { Percentage = 0, HasStar = false });
			ColumnDefinitions.Add(new ColumnDefinition() { Percentage = double.PositiveInfinity, HasStar = true });
			ColumnDefinitions.Add(new ColumnDefinition() { Percentage = 0, HasStar = false });
			AddChild(1, 1, layoutRoot);

			// Long presses on the panning area toggle all controls. The timeout is 2000 and the
			// distance is 20 DPI-scaled units.
			JoystickPanningArea.Instance.LongPressTimeout = 2000;
			JoystickPanningArea.Instance.LongPressDistance = UIUtils.ScaleForCurrentDPI(20);

			JoystickPanningArea.Instance.FingerDoubleTap += Instance_FingerDoubleTap;
			JoystickPanningArea.Instance.LongPress += Instance_LongPress;

			liveReplayTimeline = (LiveReplayTimelineControl)FindControl("liveReplayTimeline");
			playPauseButton = FindControl("playPauseButton") as Button;
			playPauseButton.ButtonClicked += PlayPauseButton_ButtonClicked;
			playPauseButton.ImageGlyph = '\ue848'.ToString();
			playPauseButton.ImageGlyphFontSize = 30;
			playPauseButton.IconAlignment = Dock.Center;
			playPauseButton.Text = string.Empty;
			playPauseButton.ShowBackground = false;
			playPauseButton.ShowOutline = false;

			seekBackButton = (Button)FindControl("seekBackButton");
			// Seeks 15 seconds back from the current replay time. SetCurrentTime also cancels any
			// speech that is playing.
			seekBackButton.ButtonClicked += (a, b) => SetCurrentTime(LiveReplaySystem.CurrentTime - TimeSpan.FromSeconds(15f));
			seekBackButton.ImageGlyph = '\ue85B'.ToString();
			seekBackButton.ImageGlyphFontSize = 30;
			seekBackButton.IconAlignment = Dock.Center;
			seekBackButton.Text = string.Empty;
			seekBackButton.ShowBackground = false;
			seekBackButton.ShowOutline = false;

			seekFordwardButton = (Button)FindControl("seekFordwardButton");
			seekFordwardButton.ButtonClicked += (a, b) => SetCurrentTime(LiveReplaySystem.CurrentTime + TimeSpan.FromSeconds(15f));
			seekFordwardButton.ImageGlyph = '\ue85C'.ToString();
			seekFordwardButton.ImageGlyphFontSize = 30;
			seekFordwardButton.IconAlignment = Dock.Center;
			seekFordwardButton.Text = string.Empty;
			seekFordwardButton.ShowBackground = false;
			seekFordwardButton.ShowOutline = false;

			var speedButton = (Button)FindControl("speedControlButton");
			// Toggles the core time multiplier between 1 and 0.25. Any value other than exactly 1
			// resets it to 1. The button itself is hidden below.
			speedButton.ButtonClicked += (a, b) =>
			{
				if (InfiniteRunwayCore.Instance.TimeMultiplier == 1)
				{
					InfiniteRunwayCore.Instance.TimeMultiplier = 1.0f / 4.0f;
				}
				else
				{
					InfiniteRunwayCore.Instance.TimeMultiplier = 1;
				}
			};
			speedButton.FontSize = Theme.TextSizes.ExtraLarge;
			speedButton.Text = "1x";
			speedButton.ShowBackground = false;
			speedButton.ShowOutline = false;
			speedButton.Visibility = false;

			layoutJogControl = (JogControl)FindControl("layoutJogControl");
			layoutJogControl.ImageGlyph = '\ue807'.ToString();
			layoutJogControl.ImageGlyphFontSize = 30;
			layoutJogControl.ShowOutline = false;
			layoutJogControl.ShowBackground = false;
			layoutJogControl.Text.Clear();
			layoutJogControl.ShowHeader = true;
			layoutJogControl.EnableSingleTapBrowse = true;
			layoutJogControl.EnableSwipe = true;
			layoutJogControl.SelectionMethod = SelectionMethod.Jog;
			layoutJogControl.HeaderPosition = HeaderPosition.Bottom;
			layoutJogControl.EnableLongPress = false;
			layoutJogControl.HeaderText = "Layouts";
			layoutJogControl.EnableHorizontalSlideRollover = true;
			layoutJogControl.EnableSwipeRollover = true;
			layoutJogControl.EnableVerticalSlideRollover = true;
			layoutJogControl.AlwaysShowItemFlyout = false;
			layoutJogControl.ItemsAlignment = JogItemsAlignment.Horizontal;
			layoutJogControl.AutoSquareItemSize = false;
			layoutJogControl.FontFamily = "SegoeWP";
			layoutJogControl.FlyoutFontSize = Theme.TextSizes.Small;
			layoutJogControl.HeaderFontSize = Theme.TextSizes.Small;
			layoutJogControl.SquareSizeX = UIUtils.ScaleValue(ScalingType.Dpi, 30);
			layoutJogControl.SquareSizeY = UIUtils.ScaleValue(ScalingType.Dpi, 30);
			// Each item's Tag is the layout index that UpdateLayout takes: 0 is small map, 1 is
			// large map, 2 hides the panels.
			layoutJogControl.Items = new List<JogControlItem>
			{
				new JogControlItem() {Text="Small Map", Tag=0 },
				new JogControlItem() {Text="Large Map", Tag=1 },
				new JogControlItem() {Text="No UI", Tag=2 },
			};
			// The first item is selected before the change handler is attached, so this does not
			// trigger a layout update.
			layoutJogControl.SelectedItem = layoutJogControl.Items.First();
			layoutJogControl.SelectedItemChanged += LayoutJogControl_SelectedItemChanged;

			statsButton = (Button)FindControl("statsButton");
			statsButton.ButtonClicked += (a, b) => liveReplayTimeline.ShowStats = !liveReplayTimeline.ShowStats;
			statsButton.ImageGlyphFontSize = 30;
			statsButton.Text = string.Empty;
			statsButton.ShowBackground = false;
			statsButton.ShowOutline = false;
			statsButton.Visibility = false;

			screenshotButton = FindControl("screenshotButton") as Button;
			screenshotButton.ButtonClicked += ScreenshotButton_ButtonClicked;
			screenshotButton.ShowOutline = false;
			screenshotButton.ShowBackground = false;
			screenshotButton.ImageGlyph = '\ue86d'.ToString();
			screenshotButton.ImageGlyphFontSize = 30;

			// The starting mute state comes from the saved volume. This local is captured by both
			// mute lambdas, so both buttons share one flag.
			var isMuted = ApplicationSettings.Instance.TextToSpeechVolume == 0;
			backupVolume = ApplicationSettings.Instance.TextToSpeechVolume;

			muteATCButton = (Button)FindControl("muteATCButton");
			// Both mute buttons call the same toggle with the same captured flag and field, so
			// their glyphs stay in step whichever one is tapped.
			muteATCButton.ButtonClicked += (a, b) => UpdateMute(ref isMuted, ref backupVolume);
			muteATCButton.ImageGlyph = isMuted ? '\ue85d'.ToString() : '\ue85e'.ToString();
			muteATCButton.ImageGlyphFontSize = 15;
			muteATCButton.Text = string.Empty;
			muteATCButton.ShowBackground = false;
			muteATCButton.ShowOutline = false;

			fullMuteATCButton = (Button)FindControl("fullMuteATCButton");
			fullMuteATCButton.ButtonClicked += (a, b) => UpdateMute(ref isMuted, ref backupVolume);
			fullMuteATCButton.ImageGlyph = isMuted ? '\ue85d'.ToString() : '\ue85e'.ToString();
			fullMuteATCButton.ImageGlyphFontSize = 15;
			fullMuteATCButton.Text = string.Empty;
			fullMuteATCButton.ShowBackground = false;
			fullMuteATCButton.ShowOutline = false;

			// Needs the page's controls to be loadable; it also fills the camera list from the
			// core's current containers.
			InitializeCameraButton();

			menuButton = (Button)FindControl("menuButton");
			// The menu button toggles the core pause flag. Update detects that change and pauses
			// or resumes the replay to match.
			menuButton.ButtonClicked += (a, b) => InfiniteRunwayCore.Instance.IsPaused = !InfiniteRunwayCore.Instance.IsPaused;
			menuButton.ImageGlyph = '\ue828'.ToString();
			menuButton.ImageGlyphFontSize = 30;
			menuButton.Text = string.Empty;
			menuButton.ShowBackground = false;
			menuButton.ShowOutline = false;

			var liveButton = (Button)FindControl("liveButton");
			liveButton.Enabled = false;

			mapControl = FindControl("mapControl") as MapControl;
			mapControl.Name = "liveReplayMapControl";
			// Both maps share the filter list, so filtering an aircraft from a log's context menu
			// changes both maps as well as the log.
			mapControl.FilteredUsers = FilteredUsers;
			mapControl.Settings.DisableAirportSelection = true;
			mapControl.EnableMapItemInfo = true;
			mapControl.ShowBackground = false;
			mapControl.Settings.ShowRunwayNumbers = true;

			mapGrid = FindControl("mapGrid") as Grid;

			fullMapControl = FindControl("fullMapControl") as MapControl;
			fullMapControl.Name = "liveReplayFullMapControl";
			fullMapControl.FilteredUsers = FilteredUsers;
			fullMapControl.Settings.DisableAirportSelection = true;
			fullMapControl.EnableMapItemInfo = true;
			fullMapControl.ShowBackground = false;
			fullMapControl.Settings.ShowRunwayNumbers = true;

			fullMapGrid = FindControl("fullMapGrid") as Grid;

			// Centers both maps on the active camera when one exists; with no camera the maps keep
			// their own default position.
			if (InfiniteRunwayCore.Instance.CurrentCameraContainer != null && InfiniteRunwayCore.Instance.CurrentCameraContainer.CurrentCamera != null)
			{
				CameraBase camera = InfiniteRunwayCore.Instance.CurrentCameraContainer.CurrentCamera;
				mapControl.Camera.CenterToLocation(
				camera.Position, false, double.MaxValue);

				fullMapControl.Camera.CenterToLocation(camera.Position,
					false, double.MaxValue);
			}

			messageLogGrid = FindControl("messageLogGrid") as Grid;
			var autoscrollCheckbox = FindControl("autoscrollCheckbox") as CheckBox;
			autoscrollCheckbox.IconAlignment = Dock.Left;
			autoscrollCheckbox.SetNewCheckboxStyle();
			autoscrollCheckbox.ImageGlyphFontSize = Theme.TextSizes.Medium;

			var fullAutoscrollCheckbox = FindControl("fullAutoscrollCheckbox") as CheckBox;
			fullAutoscrollCheckbox.IconAlignment = Dock.Left;
			fullAutoscrollCheckbox.SetNewCheckboxStyle();
			fullAutoscrollCheckbox.ImageGlyphFontSize = Theme.TextSizes.Medium;

			messagesListBox = FindControl("messageLog") as MessageLogListBox;
			messagesListBox.FontSize = Theme.TextSizes.Normal;
			messagesListBox.AlternateBackground = true;
			messagesListBox.ItemClicked += MessagesListBox_ItemClicked;

			fullMessageLogGrid = FindControl("fullMessageLogGrid") as Grid;
			fullMessagesListBox = FindControl("fullMessageLog") as MessageLogListBox;
			fullMessagesListBox.FontSize = Theme.TextSizes.Normal;
			fullMessagesListBox.AlternateBackground = true;
			fullMessagesListBox.ItemClicked += FullMessagesListBox_ItemClicked;

			// Each autoscroll checkbox copies its state to the other and to autoScroll. Turning it
			// on jumps both logs to the current message at once.
			fullAutoscrollCheckbox.ButtonClicked += (a, b) =>
			{
				autoScroll = fullAutoscrollCheckbox.Checked;
				autoscrollCheckbox.Checked = autoScroll;
				if (autoScroll)
					ScrollToCurrentMsg();
			};
			autoscrollCheckbox.ButtonClicked += (a, b) =>
			{
				autoScroll = autoscrollCheckbox.Checked;
				fullAutoscrollCheckbox.Checked = autoScroll;
				if (autoScroll)
					ScrollToCurrentMsg();
			};

			// Applies the starting autoscroll value to both boxes after their handlers are
			// attached.
			fullAutoscrollCheckbox.Checked = autoScroll;
			autoscrollCheckbox.Checked = autoScroll;

			tabControl = FindControl("tabControl") as TabControl;
			tabControl.TabHeaderSize = UIUtils.ScaleForCurrentDPI(30);

			statesTextBlock = FindControl("statesTextBlock") as TextBlock;
			statesTextBlock.FontFamily = "Consolas";
			statesTextBlock.FontSize = Theme.TextSizes.Normal;
			statesTextBlock.VerticalTextAlignment = VerticalAlignment.Top;

			currentTimeTextBlock = FindControl("currentTimeTextBlock") as TextBlock;
			currentTimeTextBlock.Text = "00:00:00";

			hudControl = FindControl("hudControl") as HUDControl;
			hudControl.Visibility = false;

			// These subscriptions are undone in Dispose, except the aircraft state list handler.
			InfiniteRunwayCore.Instance.ATCManager.MessageReceived += ATCManager_MessageReceived;
			InfiniteRunwayCore.Instance.ATCManager.MessageSent += ATCManager_MessageSent;
			InfiniteRunwayCore.Instance.CameraListChanged += Instance_CameraListChanged;
			InfiniteRunwayCore.Instance.CameraChanged += Instance_CameraChanged;
			InfiniteRunwayCore.Instance.ATCManager.World.AircraftStateUpdateListReceived += World_AircraftStateUpdateListReceived;

			// Restores resolution scaling; controls created after this point are not DPI-scaled.
			UIUtils.ScalingType = ScalingType.Resolution;

			// Starts in the small-map layout: the side log and map are shown and the full-size
			// ones hidden, matching layout 0.
			messagesListBox.Visibility = true;
			mapControl.Visibility = true;
			fullMessagesListBox.Visibility = false;
			fullMapControl.Visibility = false;
			fullMessageLogGrid.Visibility = false;
			fullMapGrid.Visibility = false;

			sideBarGrid = FindControl("sideBarGrid") as Grid;
			sideBarGrid.Visibility = true;

			// A time reset on seek refreshes the scroll position, cancels speech and reloads state
			// values.
			LiveReplaySystem.TimeReset += LiveReplaySystem_TimeReset;

			allControlsGrid = FindControl("allControlsGrid") as Grid;
			resizableGrid = FindControl("resizeGrid") as Grid;
			var speechService = (InfiniteRunwayGame.Instance.Services.GetService(typeof(SpeechSystem)) as SpeechSystem);
			speechService.SoundPlaying += SpeechService_SoundPlaying;

			// A long press on either log opens the shared context menu for the pressed row's
			// aircraft.
			fullMessagesListBox.LongPress += listBox_LongPress;
			messagesListBox.LongPress += listBox_LongPress;

			contextMenu.ItemClicked += ContextMenu_ItemClicked;
		}

		/// <summary>
		/// Only changes to list membership rebuild the log; other list change types are ignored.
		/// </summary>
		private void FilteredUsers_ListChanged(object sender, ListChangedEventArgs e)
		{
			switch (e.ListChangedType)
			{
				case ListChangedType.Reset:
				case ListChangedType.ItemAdded:
				case ListChangedType.ItemDeleted:
					AddMessageLogItems();
					break;
			}
		}

		/// <summary>
		/// Pauses the replay and hides the page so it is left out of the capture, then shows it
		/// again once capture ends. The replay is left paused afterwards.
		/// </summary>
		private async void ScreenshotButton_ButtonClicked(object sender, EventArgs e)
		{
			LiveReplaySystem.Paused = true;
			Visibility = false;
			var dialog = new WaitDialog("Taking Screenshot");
			await WaitForScreenshot(dialog);
			dialog.Hide();
			Visibility = true;
		}

		private async Task<bool> WaitForScreenshot(WaitDialog waitDialog)
		{
			// The resolution factor is a power of two taken from settings; a scale setting of 2
			// gives 1 << 2 = 4.
			InfiniteRunwayGame.Instance.Screenshot(1 << (int)ApplicationSettings.Instance.ScreenshotResolutionScale);
			double amount;
			// Polls the capture state every 100 ms and shows progress as a percentage; 0.42 shows
			// as 42%.
			while (InfiniteRunwayGame.Instance.IsCapturingScreenshot(out amount))
			{
				waitDialog.UpdateMessage($"Taking Screenshot ({(int)(amount * 100)}%)");
				await Task.Delay(100);
			}
			return true;
		}

		private void LayoutJogControl_SelectedItemChanged(object sender, JogControlItemChangedEventArgs e)
		{
			// A null item is ignored; otherwise the item's Tag is cast to int and used as the
			// layout index.
			if (e.Item == null) return;
			UpdateLayout((int)e.Item.Tag);
		}

		private void listBox_LongPress(object sender, TouchActionEventArgs e)
		{
			// Does nothing unless the press landed on a row. That row's tag is cast to Guid and
			// looked up in the aircraft stories.
			var listBox = sender as MessageLogListBox;
			if (listBox.ClickedEntry != null)
			{
				var i = (MessageLogListBox.LogEntry)listBox.ClickedEntry;
				if (LiveReplaySystem.AircraftStories.TryGetValue((Guid)i.tag, out var aircraftStory))
				{
					if (aircraftStory.EntityInfoEvents.Any())
					{
						// The aircraft's latest entity info event supplies the plane. If the story
						// has no such events, or the latest item is not a plane, no menu opens.
						if (aircraftStory.EntityInfoEvents.LastOrDefault().Item is AirplaneEntity plane)
						{
							// Two entries for the same plane: one only locates it on the maps, the
							// other adds it to the filter list.
							contextMenu.ItemsSource = new List<object>
							{
								new FilterItem() {AircraftID = plane.ID, Name = plane.Name, LocateOnly = true },
								new FilterItem() {AircraftID = plane.ID, Name = plane.Name, LocateOnly = false }
							};
							// Opening is queued on the dispatcher so it runs after the current
							// touch handling returns.
							Dispatcher.BeginInvoke(new Action(() =>
							{
								contextMenu.Open(e.Position);
							}));
						}
					}
				}
			}
		}

		private void ContextMenu_ItemClicked(object sender, EventArgs e)
		{
			// The menu passes the clicked item as the sender; anything that is not a FilterItem is
			// ignored.
			var item = sender as FilterItem;
			if (item != null)
			{
				if (item.LocateOnly)
				{
					// Locate-only looks up the live aircraft by entity ID and centers both maps on
					// it.
					var plane = InfiniteRunwayCore.Instance.ATCManager.GetAircraftByEntityID(item.AircraftID);
					fullMapControl.LocateAirplane(plane);
					mapControl.LocateAirplane(plane);
				}
				else
				{
					// Adding to the filter raises ListChanged, which rebuilds both logs to show
					// only this aircraft's traffic.
					FilterAirplane(item.AircraftID);
				}
			}
		}

		private void MessagesListBox_ItemClicked(object sender, EventArgs e)
		{
			// The logs hand a tapped row's tag to both handlers: the row is the one of this log holding it.
			var item = messagesListBox.Entries.Find(x => x.tag == sender);
			// Untagged rows do not seek. The entry's time is a UTC file time, so it is converted
			// back before seeking.
			if (item.tag == null) return;
			SetCurrentTime(DateTime.FromFileTimeUtc(item.time));
		}

		private void FullMessagesListBox_ItemClicked(object sender, EventArgs e)
		{
			// Same lookup as the small log, applied to the full-size log's entries.
			var item = fullMessagesListBox.Entries.Find(x => x.tag == sender);
			if (item.tag == null) return;
			SetCurrentTime(DateTime.FromFileTimeUtc(item.time));
		}

		private void SetCurrentTime(DateTime dateTime)
		{
			// Speech is cancelled on a worker task while the seek runs on this thread, so the two
			// are not ordered against each other.
			Task.Run(() =>
			{
				var speechService = (InfiniteRunwayGame.Instance.Services.GetService(typeof(SpeechSystem)) as SpeechSystem);
				speechService.CancelCurrent(Guid.Empty);
			});
			LiveReplaySystem.SetCurrentTime(dateTime);
		}

		/// <summary>
		/// Any speech item whose full text matches the last ATIS text recorded by the message
		/// handler is blocked from playing.
		/// </summary>
		private void SpeechService_SoundPlaying(object sender, SpeechPlayingEventArgs e)
		{
			// remove replayed ATIS.
			if (e.SpeechItem.Message.ToString(true) == lastAtis)
			{
				e.CanPlaySound = false;
			}
		}

		private void UpdateMute(ref bool isMuted, ref float backupVolume)
		{
			// Muting saves the current volume, sets it to 0 and cancels any speech. Unmuting
			// restores the saved volume.
			var speechService = (InfiniteRunwayGame.Instance.Services.GetService(typeof(SpeechSystem)) as SpeechSystem);
			if (!isMuted)
			{
				backupVolume = ApplicationSettings.Instance.TextToSpeechVolume;
				ApplicationSettings.Instance.TextToSpeechVolume = 0;
				isMuted = true;
				speechService.CancelCurrent(Guid.Empty);
			}
			else
			{
				// When the saved volume is 0, as when the page opened already muted, unmuting uses
				// 0.5 so sound actually returns.
				if (backupVolume == 0) backupVolume = .5f;
				ApplicationSettings.Instance.TextToSpeechVolume = backupVolume;
				isMuted = false;
			}
			// Both buttons get the same glyph so they always show the shared state.
			fullMuteATCButton.ImageGlyph = isMuted ? '\ue85d'.ToString() : '\ue85e'.ToString();
			muteATCButton.ImageGlyph = isMuted ? '\ue85d'.ToString() : '\ue85e'.ToString();
		}

		private void UpdateLayout(int layoutIndex)
		{
			// Setting SelectedItem below raises SelectedItemChanged, which calls back into this
			// method. The flag makes that nested call return at once, so each layout is applied
			// once.
			if (ignoreLayoutChanges) return;
			ignoreLayoutChanges = true;
			layoutJogControl.SelectedItem = layoutJogControl.Items[layoutIndex];
			ignoreLayoutChanges = false;
			// List item bounds are refreshed 200 after the layout change, once the newly shown
			// panels have been laid out.
			Dispatcher.BeginInvoke(new Action(() =>
			{
				messagesListBox.RefreshItemBounds();
				fullMessagesListBox.RefreshItemBounds();
			}), 200);

			// Panning is on by default and turned off only for the large-map layout, where the
			// full map takes the touches.
			JoystickPanningArea.Instance.Enabled = true;

			// Any open map info dialog is closed on every layout change, whichever map is visible.
			fullMapControl.CloseInfoDialog();
			mapControl.CloseInfoDialog();
			// Layout 1 hides the side panels and shows the full-size log and map.
			if (layoutIndex == 1)
			{
				messagesListBox.Visibility = false;
				mapControl.Visibility = false;
				messageLogGrid.Visibility = false;
				mapGrid.Visibility = false;
				tabControl.Visibility = false;

				fullMessagesListBox.Visibility = true;
				fullMapControl.Visibility = true;
				fullMessageLogGrid.Visibility = true;
				fullMapGrid.Visibility = true;
				JoystickPanningArea.Instance.Enabled = false;
			}
			else if (layoutIndex == 0)
			{
				messagesListBox.Visibility = true;
				mapControl.Visibility = true;
				messageLogGrid.Visibility = true;
				mapGrid.Visibility = true;
				tabControl.Visibility = true;

				fullMessagesListBox.Visibility = false;
				fullMapControl.Visibility = false;
				fullMessageLogGrid.Visibility = false;
				fullMapGrid.Visibility = false;
			}
			else if (layoutIndex == 2)
			{
				messagesListBox.Visibility = false;
				mapControl.Visibility = false;
				messageLogGrid.Visibility = false;
				mapGrid.Visibility = false;
				tabControl.Visibility = false;

				fullMessagesListBox.Visibility = false;
				fullMapControl.Visibility = false;
				fullMessageLogGrid.Visibility = false;
				fullMapGrid.Visibility = false;
			}
		}

		public void HandleResize()
		{
			// Applies the safe-zone padding first, then marks the resizable grid dirty and
			// re-measures it against the page's current bounds.
			OnBoundsChanged();
			if (resizableGrid != null)
			{
				resizableGrid.IsLayoutDirty = true;
				resizableGrid.Measure(new Size(Bounds.Width, Bounds.Height));
			}
		}

		protected override void OnBoundsChanged()
		{
			// The touch-safe zone becomes the sizes of the resizable grid's outer rows and
			// columns. The grid must have at least three row and three column definitions.
			var paddingRectangle = WindowContainer.Instance.TouchSafeZone;
			if (resizableGrid != null)
			{
				resizableGrid.RowDefinitions[0].Height = paddingRectangle.Top;
				resizableGrid.RowDefinitions[2].Height = paddingRectangle.Bottom;
				resizableGrid.ColumnDefinitions[0].Width = paddingRectangle.Left;
				resizableGrid.ColumnDefinitions[2].Width = paddingRectangle.Right;
			}
			base.OnBoundsChanged();
		}

		private void Instance_LongPress(object sender, TouchActionEventArgs e)
		{
			// A long press on the panning area shows or hides the whole control overlay.
			allControlsGrid.Visibility = !allControlsGrid.Visibility;
		}

		private void Instance_FingerDoubleTap(object sender, TouchActionEventArgs e)
		{
		}

		/// <summary>
		/// Filled from the handle-to-name pairs in the recording; Render needs a handle in both
		/// this and the next table.
		/// </summary>
		Dictionary<StateHandle, string> StatesByHandle = new Dictionary<StateHandle, string>();
		Dictionary<StateHandle, string> StatePathByStateHandle = new Dictionary<StateHandle, string>();

		/// <summary>
		/// Maps a state path to its label, value type, unit and optional multiplier. It is filled
		/// while the log is built.
		/// </summary>
		private Dictionary<string, StateInfo> statePathToFriendlyName = new Dictionary<string, StateInfo>();

		private void World_AircraftStateUpdateListReceived(object sender, AircraftStateUpdateListEventArgs e)
		{
			// Locked because Render reads the same dictionary under this lock.
			lock (currentAircraftStateInfos)
			{
				foreach (var state in e.StateUpdates)
				{
					// Only states from the recording user are kept. The ID is cast to a handle and
					// a newer value replaces the older one.
					if (state.EmitterID == currentUserID)
					{
						currentAircraftStateInfos[(StateHandle)state.ID] = state;
					}
				}
			}
		}

		/// <summary>
		/// Sorted by handle, so Render lists state rows in handle order.
		/// </summary>
		public SortedDictionary<StateHandle, AircraftStateInfo> currentAircraftStateInfos = new SortedDictionary<StateHandle, AircraftStateInfo>();

		private void LiveReplaySystem_TimeReset(object sender, ReplayTimeResetEventArgs e)
		{
			// Scrolling is started on a worker task so this handler does not wait for it.
			if (autoScroll)
			{
				Task.Run(() => ScrollToCurrentMsg());
			}

			// cancel all pending speech (ATC)
			var speechService = (InfiniteRunwayGame.Instance.Services.GetService(typeof(SpeechSystem)) as SpeechSystem);
			speechService.CancelCurrent(Guid.Empty);

			// Loads every state update in the reset list, from any emitter. Render still shows
			// only the recording user's states.
			lock (currentAircraftStateInfos)
			{
				for (int i = 0; i < e.AircraftStateUpdateList.StateUpdates.Length; i++)
				{
					currentAircraftStateInfos[(StateHandle)e.AircraftStateUpdateList.StateUpdates[i].ID] = e.AircraftStateUpdateList.StateUpdates[i];
				}
			}
		}

		public override void Dispose()
		{
			InfiniteRunwayCore.Instance.ATCManager.MessageReceived -= ATCManager_MessageReceived;
			InfiniteRunwayCore.Instance.ATCManager.MessageSent -= ATCManager_MessageSent;
			InfiniteRunwayCore.Instance.CameraListChanged -= Instance_CameraListChanged;
			InfiniteRunwayCore.Instance.CameraChanged -= Instance_CameraChanged;
			FilteredUsers.ListChanged -= FilteredUsers_ListChanged;
			JoystickPanningArea.Instance.FingerDoubleTap -= Instance_FingerDoubleTap;
			// If the page is left while muted, the volume saved at mute time is put back in the
			// settings.
			if (ApplicationSettings.Instance.TextToSpeechVolume == 0)
			{
				ApplicationSettings.Instance.TextToSpeechVolume = backupVolume;
			}
			base.Dispose();
		}

		private void ATCManager_MessageSent(object sender, ATCMessageReceivedEventArgs e)
		{
			// ignore
		}

		/// <summary>
		/// Holds the text of the last ATIS heard, so repeated ATIS messages can be skipped.
		/// </summary>
		string lastAtis = string.Empty;

		private void ATCManager_MessageReceived(object sender, ATCMessageReceivedEventArgs e)
		{
			if (LiveReplaySystem.Manifest == null) return;
			// lets also not include repeated ATIS messages.
			if (LiveReplaySystem.Manifest.RecordingType == LiveReplaySystem.RecordingType.ATC && e.Message.FrequencyEntity.Type == ATCEntityType.ATIS)
			{
				var text = e.Message.ToString(true);

				if (lastAtis == text) return;
				lastAtis = text;
			}

			if (autoScroll)
				ScrollToCurrentMsg();
		}

		private void ScrollToCurrentMsg()
		{
			// Does nothing while the replay clock is before 2018.
			if (LiveReplaySystem.CurrentTime.Year < 2018) return;
			var current = LiveReplaySystem.CurrentTime.ToFileTimeUtc();
			int index = -1;
			// Scans the full log for the last entry whose time is at or before the replay time.
			// With entry times 10, 20, 30 and current 25, index is 1 and both logs scroll to index
			// 2.
			var list = fullMessagesListBox.Entries;
			for (int i = 0; i < list.Count; i++)
			{
				if (list[i].time > current) break;
				index = i;
			}
			if (index >= 0)
			{
				// A log the user is touching is not moved, so it does not jump under their finger.
				if (!messagesListBox.FingerDown)
					messagesListBox.ScrollToIndex(index + 1, true);
				if (!fullMessagesListBox.FingerDown)
					fullMessagesListBox.ScrollToIndex(index + 1, true);
			}
		}

		private void PlayPauseButton_ButtonClicked(object sender, EventArgs e)
		{
			LiveReplaySystem.Paused = !LiveReplaySystem.Paused;
		}

		/// <summary>
		/// The core pause flag seen on the previous Update, used to detect when it changes.
		/// </summary>
		bool lastPausedState = false;
		/// <summary>
		/// The replay's own pause state saved when the core pause started; it is put back when the
		/// core resumes.
		/// </summary>
		bool pauseStateToRestore = true;
		Button screenshotButton;
		Button menuButton;

		private void Instance_CameraListChanged(object sender, EventArgs e)
		{
			CreateCameraList();
		}

		private void CreateCameraList()
		{
			// Rebuilt from scratch: one top item per container ordered by Index, with that
			// container's cameras as child items. The current container becomes the selected item.
			cameraJog.Items.Clear();
			foreach (var cameraContainer in InfiniteRunwayCore.Instance.CameraContainers.OrderBy(x => x.Index))
			{
				var containerItem = new JogControlItem() { Text = cameraContainer.ToString(), Tag = cameraContainer };
				cameraJog.Items.Add(containerItem);
				if (InfiniteRunwayCore.Instance.CurrentCameraContainer.Equals(cameraContainer))
				{
					cameraJog.SelectedItem = containerItem;
				}
				for (int i = 0; i < cameraContainer.Cameras.Count; i++)
				{
					var camera = cameraContainer.Cameras[i];
					var cameraItem = new JogControlItem() { Text = camera.ToString(), Tag = camera };
					cameraItem.Parent = containerItem;
					containerItem.Children.Add(cameraItem);
				}
			}
			cameraJog.InvalidateLayout();
		}

		private void InitializeCameraButton()
		{
			cameraJog = (JogControl)FindControl("cameraButton");
			cameraJog.ItemsAlignment = JogItemsAlignment.Horizontal;
			// The arrows let the user move between a container's child cameras; vertical rollover
			// is off, horizontal rollover is on.
			cameraJog.ForceShowVerticalArrows = true;
			cameraJog.EnableSingleTapBrowse = true;
			cameraJog.EnableSwipeRollover = true;
			cameraJog.EnableVerticalSlideRollover = false;
			cameraJog.HeaderPosition = HeaderPosition.Bottom;
			cameraJog.ImageGlyph = '\ue822'.ToString();
			cameraJog.ImageGlyphFontSize = 25;

			CreateCameraList();

			cameraJog.SelectionMethod = SelectionMethod.Jog;
			cameraJog.HoveredItemChanged += (sender, e) =>
			{
				// The hovered item's Tag is either a container or a single camera, and the header
				// text is built to match.
				var container = e.Item.Tag as CameraContainer;
				var cameraContainer = e.Item.Tag as CameraBase;

				if (container != null)
				{
					// A container shows as its name and its current camera in upper case,
					// separated by a slash.
					cameraJog.HeaderText = string.Format("{0}/{1}", container.Name, container.CurrentCamera.ToString().ToUpper());
				}
				else if (cameraContainer != null)
				{
					cameraJog.HeaderText = string.Format("{0}", cameraContainer.ToString().ToUpper());
				}
			};

			cameraJog.PopupShowing += (a, b) =>
			{
				var selectedItem = cameraJog.SelectedItem;
				var container = selectedItem.Tag as CameraContainer;
				// When the popup opens, the hover moves to the container's current camera. If that
				// camera is not in the list, IndexOf gives -1 and the first child is used.
				if (selectedItem.Children.Count != 0)
				{
					var index = container.Cameras.IndexOf(container.CurrentCamera);
					index = Math.Max(0, index);
					cameraJog.HoveredItem = selectedItem.Children[index];
				}
			};

			cameraJog.SelectedItemChanged += (sender, e) =>
			{
				if (e.Item == null)
					return;

				if (disableSelectionChangeUpdates)
					return;

				// Choosing a camera makes it current and then moves the selection back to its
				// parent container. The flag stops that reselection from running this handler
				// again.
				if (e.Item.Tag is CameraBase)
				{
					var camera = e.Item.Tag as CameraBase;
					// A camera attached to a plane but with no target aircraft is ignored.
					if (camera.TargetAircraft == null && camera.AttachedToPlane)
					{
						return;
					}
					InfiniteRunwayCore.Instance.SetCurrentCamera(camera);
					disableSelectionChangeUpdates = true;
					cameraJog.SelectedItem = e.Item.Parent;
					disableSelectionChangeUpdates = false;
				}
				else
				{
					// Choosing a container switches by its type, not by the instance.
					InfiniteRunwayCore.Instance.SetCurrentCameraContainer(e.Item.Tag.GetType());
				}
			};
		}

		private void Instance_CameraChanged(object sender, EventArgs e)
		{
			UpdateHudStatus();
		}

		private void UpdateHudStatus()
		{
			// The HUD is shown only when the current camera container allows it.
			hudControl.Visibility = InfiniteRunwayCore.Instance.CurrentCameraContainer.CanShowHUD;
		}

		private void UpdateInitialWindowState()
		{
			// The log is built as soon as the replay is ready, and only while the full log is
			// still empty.
			if (LiveReplaySystem.IsReady && fullMessagesListBox.Entries.Count == 0)
				AddMessageLogItems();

			// The rest runs once: it waits for a manifest, then sets initialized.
			if (LiveReplaySystem.Manifest == null || initialized) return;

			if (LiveReplaySystem.Manifest.RecordingType == LiveReplaySystem.RecordingType.ATC)
			{
				initialized = true;
				// default to the ground cameras, no-render
				var cameraContainer = InfiniteRunwayCore.Instance.CameraContainers.Where(x => x is GroundCameras).FirstOrDefault();
				cameraContainer.CurrentCamera = cameraContainer.Cameras.Where(x => x is NoRenderCamera).FirstOrDefault();
				InfiniteRunwayCore.Instance.SetCurrentCameraContainer(typeof(GroundCameras));
				currentUserID = new Guid(LiveReplaySystem.Manifest.UserID);

				UpdateLayout(1);
			}
			else
			{
				initialized = true;
				currentUserID = new Guid(LiveReplaySystem.Manifest.UserID);
				UpdateLayout(0);
			}
		}

		Guid currentUserID;
		TextBlock currentTimeTextBlock;
		private BindingList<Guid> FilteredUsers;
		bool ignoreLayoutChanges, disableSelectionChangeUpdates;
		bool initialized;
		private UIControl layoutRoot;

		private bool IsFiltered(Guid id)
		{
			// An empty filter list lets every ID through; otherwise only listed IDs pass.
			if (FilteredUsers.Count == 0) return true;
			return FilteredUsers.Contains(id);
		}

		private void AddMessageLogItems()
		{
			// Keyed by UTC file time so all sources merge in time order. The comparer never
			// reports equality, so entries with the same time are all kept and Add does not throw.
			SortedList<long, object> items = new SortedList<long, object>(new DuplicateKeyComparer<long>());
			if (LiveReplaySystem.UserAircraftStory != null)
			{
				foreach (var item in LiveReplaySystem.UserAircraftStory.WarningMessages)
				{
					// Warning-type messages are orange, error-type messages red, and all other
					// types white.
					var messageType = (MessageType)item.MessageType;
					var color = Microsoft.Xna.Framework.Color.White;
					switch (messageType)
					{
						case MessageType.Warning:
						case MessageType.ViolationWarning:
						case MessageType.MasterWarning:
							color = Microsoft.Xna.Framework.Color.Orange;
							break;
						case MessageType.Error:
						case MessageType.ViolationReport:
						case MessageType.MasterError:
							color = Microsoft.Xna.Framework.Color.Red;
							break;
					}
					items.Add(item.StartTime.ToFileTimeUtc(), new MessageLogItem
					{
						text = $"{item.StartTime.ToShortTimeString()}: {item.Message}",
						color = color
					});
				}
			}

			// When filters are set, a violet header listing the filtered aircraft names is added
			// at key 0, so it sorts before every timed entry.
			if (FilteredUsers.Any())
			{
				StringBuilder builder = new StringBuilder();
				builder.Append("Filtering on: ");

				foreach (var user in FilteredUsers)
				{
					if (LiveReplaySystem.AircraftStories.TryGetValue(user, out var aircraftStory))
					{
						if (aircraftStory.EntityInfoEvents.LastOrDefault().Item is AirplaneEntity plane)
						{
							builder.AppendFormat("{0}, ", plane.Name);
						}
					}
				}

				items.Add(0, new MessageLogItem()
				{
					text = builder.ToString().Trim().TrimEnd(','),
					color = Microsoft.Xna.Framework.Color.Violet
				});
			}

			foreach (var messageEvent in LiveReplaySystem.ATCMessages)
			{
				// A message is kept if either the sender or the receiver passes the filter.
				if (IsFiltered(messageEvent.Item.Emitter.ID) || IsFiltered(messageEvent.Item.Receiver.ID))
				{
					var message = messageEvent.Item;
					var freq = InfiniteRunwayCore.Instance.AviationDataManager.GetFrequencyById(message.FrequencyEntity.ID);

					var freqName = string.Empty;
					// A frequency ID not in the aviation data is shown as a staff broadcast when
					// the ID is empty, and as Unknown otherwise.
					if (freq == null)
					{
						if(message.FrequencyEntity.ID == Guid.Empty)
                        {
							freqName = "Staff Broadcast";
						}
                        else
                        {
							freqName = "Unknown";
						}
					}
					else if (freq.Airport == null)
					{
						freqName = $"{freq.FriendlyName} ({Frequency.ConvertFrequencyToText(freq.FrequencyValue)})";
					}
					else
					{
						freqName = $"{freq.Airport.ICAO} ({Frequency.ConvertFrequencyToText(freq.FrequencyValue)})";
					}

					// The sender's name is used when it has a speakable name, otherwise the
					// frequency name. The receiver is named only when it is an aircraft; otherwise
					// the frequency name is used.
					string routing = $"{(string.IsNullOrEmpty(message.Emitter.FullSynthetizableName) ? freqName : message.Emitter.ToString())} -> {(message.Receiver.Type == ATCEntityType.Aircraft ? message.Receiver.ToString(): freqName)}";
					// Rows are attributed to the aircraft side: the sender, or the receiver when
					// the sender is not an aircraft.
					var primaryID = messageEvent.Item.Emitter.ID;
					if (message.Emitter.Type != ATCEntityType.Aircraft)
					{
						primaryID = messageEvent.Item.Receiver.ID;
					}

					// The routing line is keyed one tick earlier than its message, so it always
					// sorts just above it. A message at time T gives keys T-1 and T.
					items.Add(messageEvent.StartTime.ToFileTimeUtc() - 1, new MessageLogItem
					{
						text = routing,
						color = Microsoft.Xna.Framework.Color.LightGray,
						userID = primaryID
					});


					// Messages sent by aircraft are light green; those from any other sender are
					// orange.
					var itemColor = Microsoft.Xna.Framework.Color.LightGreen;
					if (message.Emitter.Type != ATCEntityType.Aircraft)
					{
						itemColor = Microsoft.Xna.Framework.Color.Orange;
					}
					items.Add(messageEvent.StartTime.ToFileTimeUtc(), new MessageLogItem
					{
						text = message.GetStringWithTimestamp(),
						color = itemColor,
						userID = primaryID
					});
				}
			}

			foreach (var storyKey in LiveReplaySystem.AircraftStories)
			{
				// Frequency changes are shown for aircraft that pass the filter, and always for
				// the recording's own user.
				if (IsFiltered(storyKey.Key) || storyKey.Key == LiveReplaySystem.UserID)
				{
					foreach (var item in storyKey.Value.FrequencyChanges)
					{
						var frequencyInfo = item.Item as FrequencyInfo;

						var text = $"{item.StartTime.ToShortTimeString()}: {item.Name} Tuned to {frequencyInfo.FacilityCode} {frequencyInfo.Type} ({Frequency.ConvertFrequencyToText(frequencyInfo.IntegerFrequency)})";
						items.Add(item.StartTime.ToFileTimeUtc(), new MessageLogItem
						{
							text = text,
							color = Microsoft.Xna.Framework.Color.Violet,
							userID = storyKey.Key
						});
					}
				}
			}

			if (LiveReplaySystem.UserAircraftStory != null)
			{
				foreach (var item in LiveReplaySystem.UserAircraftStory.ReplayEvents)
				{
					// Replay events appear as pink lines; an event with no message text is
					// labelled as a bookmark.
					items.Add(item.StartTime.ToFileTimeUtc(), new MessageLogItem
					{
						text = $"{item.StartTime.ToShortTimeString()}: {(string.IsNullOrEmpty(item.Message) ? "Bookmark" : item.Message)}",
						color = Microsoft.Xna.Framework.Color.Pink
					});
				}

				// These entries are rewritten with the same values on every rebuild. Render uses
				// them to label and format state values by path.
				statePathToFriendlyName["aircraft/0/systems/autopilot/alt/on"] = new StateInfo { StateUnit = StateUnit.Boolean, Name = "AP ALT", StateType = typeof(bool) };
				statePathToFriendlyName["aircraft/0/systems/autopilot/alt/target"] = new StateInfo { StateUnit = StateUnit.Meters, Name = "AP ALT TARGET", StateType = typeof(float) };

				statePathToFriendlyName["aircraft/0/systems/autopilot/hdg/on"] = new StateInfo { StateUnit = StateUnit.Boolean, Name = "AP HDG", StateType = typeof(bool) };
				statePathToFriendlyName["aircraft/0/systems/autopilot/hdg/target"] = new StateInfo { StateUnit = StateUnit.Radians, Name = "AP HDG TARGET", StateType = typeof(float) };


				statePathToFriendlyName["aircraft/0/systems/autopilot/vs/on"] = new StateInfo { StateUnit = StateUnit.Boolean, Name = "AP VS", StateType = typeof(bool) };
				statePathToFriendlyName["aircraft/0/systems/autopilot/vs/target"] = new StateInfo { StateUnit = StateUnit.MetersPerMinute, Name = "AP VS TARGET", StateType = typeof(float) };


				statePathToFriendlyName["aircraft/0/systems/autopilot/spd/on"] = new StateInfo { StateUnit = StateUnit.Boolean, Name = "AP SPD", StateType = typeof(bool) };
				statePathToFriendlyName["aircraft/0/systems/autopilot/spd/target"] = new StateInfo { StateUnit = StateUnit.MetersPerSecond, Name = "AP SPD TARGET", StateType = typeof(float) };

				statePathToFriendlyName["aircraft/0/systems/autopilot/nav/on"] = new StateInfo { StateUnit = StateUnit.Boolean, Name = "AP NAV", StateType = typeof(bool) };
				statePathToFriendlyName["aircraft/0/systems/autopilot/approach/on"] = new StateInfo { StateUnit = StateUnit.Boolean, Name = "AP APPR", StateType = typeof(bool) };
				statePathToFriendlyName["aircraft/0/systems/autopilot/vnav/on"] = new StateInfo { StateUnit = StateUnit.Boolean, Name = "AP VNAV", StateType = typeof(bool) };
				statePathToFriendlyName["aircraft/0/systems/autopilot/on"] = new StateInfo { StateUnit = StateUnit.Boolean, Name = "AP STATE", StateType = typeof(bool) };
				statePathToFriendlyName["aircraft/0/flightplan/route"] = new StateInfo { StateUnit = StateUnit.Unitless, Name = "FPL ROUTE", StateType = typeof(string) };
				statePathToFriendlyName["aircraft/0/systems/selected_nav_source"] = new StateInfo { StateUnit = StateUnit.Unitless, Name = "NAV SOURCE", StateType = typeof(int) };
				// The trim multiplier scales the raw value before display: 5 is shown as 0.5.
				statePathToFriendlyName["aircraft/0/systems/axes/elevator_trim"] = new StateInfo { StateUnit = StateUnit.Unitless, Name = "TRIM", StateType = typeof(float), Multiplier = .1 };
				statePathToFriendlyName["aircraft/0/systems/nav_sources/nav/1/fullname"] = new StateInfo { StateUnit = StateUnit.Unitless, Name = "NAV 1 NAME", StateType = typeof(string) };
				statePathToFriendlyName["aircraft/0/systems/nav_sources/nav/1/frequency"] = new StateInfo { StateUnit = StateUnit.Frequency, Name = "NAV 1 FREQ", StateType = typeof(float) };
				statePathToFriendlyName["aircraft/0/systems/nav_sources/nav/2/fullname"] = new StateInfo { StateUnit = StateUnit.Unitless, Name = "NAV 2 NAME", StateType = typeof(string) };
				statePathToFriendlyName["aircraft/0/systems/nav_sources/nav/2/frequency"] = new StateInfo { StateUnit = StateUnit.Frequency, Name = "NAV 2 FREQ", StateType = typeof(float) };
				statePathToFriendlyName["aircraft/0/systems/comm_radios/com_1/name"] = new StateInfo { StateUnit = StateUnit.Unitless, Name = "COM 1 NAME", StateType = typeof(string) };
				statePathToFriendlyName["aircraft/0/systems/comm_radios/com_1/atc_name"] = new StateInfo { StateUnit = StateUnit.Unitless, Name = "COM 1 ATC NAME", StateType = typeof(string) };
				statePathToFriendlyName["aircraft/0/systems/comm_radios/com_1/frequency"] = new StateInfo { StateUnit = StateUnit.Frequency, Name = "COM 1 FREQ", StateType = typeof(float) };
				statePathToFriendlyName["simulator/time_scale"] = new StateInfo { StateUnit = StateUnit.Unitless, Name = "SIM TIME SCALE", StateType = typeof(float) };

				for (int i = 0; i < LiveReplaySystem.UserAircraftStory.StateUpdateEvents.Count; i++)
				{
					foreach (var state in LiveReplaySystem.UserAircraftStory.StateUpdateEvents[i].States)
					{
						// State 14's value holds pairs of handle and name separated by commas.
						// "3,a,7,b" maps handle 3 to a and handle 7 to b, and a trailing unpaired
						// item is skipped.
						if (state.ID == 14)
						{
							var data = state.Value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
							for (int n = 0; n + 1 < data.Length; n += 2)
							{
								var handle = int.Parse(data[n]);
								var name = data[n + 1];

								StatesByHandle[(StateHandle)handle] = name;
								StatePathByStateHandle[(StateHandle)handle] = name;
							}
						}
					}
				}

				foreach (var e in LiveReplaySystem.UserAircraftStory.GhostingEvents)
				{
					// User reports are added only when the reported user passes the filter. Report
					// types 0 to 3 select the message wording.
					if (e.Item is UserReportingMessage)
					{
						var item = e.Item as UserReportingMessage;
						if (IsFiltered(item.ReportedUserID))
						{
							string text = string.Empty;
							if (item.ReportType == 0)
							{
								text = string.Format("{2}: {0} received a level 3 violation for {1}", e.Name, item.Description, e.StartTime.ToShortTimeString());
							}
							else if (item.ReportType == 1)
							{
								text = string.Format("{2}: {0} received a level 2 violation for {1}", e.Name, item.Description, e.StartTime.ToShortTimeString());
							}
							else if (item.ReportType == 2)
							{
								text = string.Format("{2}: {0} received a level 1 violation for {1}", e.Name, item.Description, e.StartTime.ToShortTimeString());
							}
							else if (item.ReportType == 3)
							{
								text = string.Format("{2}: {0} disconnected for {1}", e.Name, item.Description, e.StartTime.ToShortTimeString());
							}
							items.Add(e.StartTime.ToFileTimeUtc(), new MessageLogItem
							{
								text = text,
								color = Microsoft.Xna.Framework.Color.Red,
								userID = item.ReportedUserID
							});
						}
					}
					else if (e.Item is DisciplinaryActionNotification)
					{
						var item = e.Item as DisciplinaryActionNotification;
						string text = string.Empty;
						if ((int)item.Action == 0)
						{
							text = string.Format("{3}: {0} received a Level 3 Violation by {1} for {2}", e.Name, item.InitiatorName, item.Message, e.StartTime.ToShortTimeString());
						}
						else if (item.Action == DisciplinaryActionType.Level2)
						{
							text = string.Format("{3}: {0} received a Level 2 Violation by {1} for {2}", e.Name, item.InitiatorName, item.Message, e.StartTime.ToShortTimeString());
						}
						else if (item.Action == DisciplinaryActionType.Level1)
						{
							text = string.Format("{3}: {0} received a Level 1 Violation by {1} for {2}", e.Name, item.InitiatorName, item.Message, e.StartTime.ToShortTimeString());
						}
						else if (item.Action == DisciplinaryActionType.Level0)
						{
							text = string.Format("{3}: {0} disconnected by {1} for {2}", e.Name, item.InitiatorName, item.Message, e.StartTime.ToShortTimeString());
						}
						// Disciplinary actions are attributed to the recording's user and are
						// filtered by that ID.
						var userId = new Guid(LiveReplaySystem.Manifest.UserID);
						if (IsFiltered(userId))
						{
							items.Add(e.StartTime.ToFileTimeUtc(), new MessageLogItem
							{
								text = text,
								color = Microsoft.Xna.Framework.Color.Red,
								userID = userId
							});
						}
					}
				}
			}

			// Both logs are cleared and refilled from the same ordered list, so their rows match
			// index for index; ScrollToCurrentMsg relies on this.
			fullMessagesListBox.Clear();
			messagesListBox.Clear();
			foreach (var item in items)
			{
				var logItem = (MessageLogItem)item.Value;
				fullMessagesListBox.AddItem(logItem.userID, logItem.text, logItem.color, false, item.Key);
				messagesListBox.AddItem(logItem.userID, logItem.text, logItem.color, false, item.Key);
			}
			fullMessagesListBox.ScrollOffset = 0;
			messagesListBox.ScrollOffset = 0;
			// With no rows at all, a gray placeholder is added at the recording's end time so the
			// log is never empty.
			if (fullMessagesListBox.Entries.Count == 0)
			{
				var endTime = DateTime.FromFileTimeUtc(LiveReplaySystem.Manifest.EndTime);
				fullMessagesListBox.AddItem(Guid.Empty, "No Events", Microsoft.Xna.Framework.Color.Gray, false, endTime.ToFileTimeUtc());
				messagesListBox.AddItem(Guid.Empty, "No Events", Microsoft.Xna.Framework.Color.Gray, false, endTime.ToFileTimeUtc());
			}
		}

		public override void Render(RenderingContext context)
		{
			if (LiveReplaySystem.Manifest != null)
			{
				// Non-ATC recordings show the loading splash and hide the layout until the sim has
				// an aircraft. The first frame after that unloads the splash once and shows the
				// layout again.
				if (LiveReplaySystem.Manifest.RecordingType != LiveReplaySystem.RecordingType.ATC && SimInterface.Instance.Aircraft == null)
				{
					SplashScreenControl.Render(context, AppResources.SplashScreen_LoadingReplay, true, true);
					layoutRoot.Visibility = false;
				}
				else
				{
					if (showSplash)
					{
						SplashScreenControl.UnloadImage();
						showSplash = false;
						layoutRoot.Visibility = true;
					}
				}
			}

			base.Render(context);
			var safeBoundsRight = messagesListBox.TransformedBounds.Right;
			var padding = UIUtils.ScaleForCurrentDPI(10);
			var startY = UIUtils.ScaleForCurrentDPI(5);

			lock (currentAircraftStateInfos)
			{
				if (currentAircraftStateInfos.Count != 0)
				{
					int count = 0;
					// The text block is cleared and refilled on every frame from the stored state
					// values, one line per state that has a label.
					var builder = statesTextBlock.TextBuilder;
					statesTextBlock.Clear();
					foreach (var item in currentAircraftStateInfos)
					{
						// Only API states from the recording user are shown, and only when the
						// handle has a name and that name has a label entry.
						if ((item.Value.ID & ApiStateStartIndex) == ApiStateStartIndex && item.Value.EmitterID == currentUserID)
						{
							count++;
							var stateHandle = (StateHandle)(item.Value.ID - ApiStateStartIndex);
							if (StatesByHandle.ContainsKey(stateHandle) && StatePathByStateHandle.ContainsKey(stateHandle))
							{
								var statePath = StatePathByStateHandle[stateHandle];
								if (statePathToFriendlyName.TryGetValue(statePath, out var friendlyName))
								{
									// Labels are padded to 20 characters so the values line up in
									// the fixed-width font.
									builder.AppendFormat("{0,-20}", friendlyName.Name);
									builder.Append(": ");
									if (friendlyName.StateType == typeof(bool))
									{
										// Booleans compare to "true" ignoring case and show ON or
										// OFF. String states are printed as they are only when
										// unitless.
										builder.AppendFormat("{0}", string.Compare(item.Value.Value, "true", true) == 0 ? "ON" : "OFF");
									}
									else if (friendlyName.StateType == typeof(string))
									{
										if (friendlyName.StateUnit == StateUnit.Unitless)
											builder.Append(item.Value.Value);
									}
									else
									{
										// A numeric value that does not parse ends its row at
										// once, leaving the label with no value.
										if (!decimal.TryParse(item.Value.Value, out var value))
										{
											builder.Append('\n');
											continue;
										}
										if (friendlyName.Multiplier != 0)
										{
											value *= (decimal)friendlyName.Multiplier;
										}
										if (friendlyName.StateUnit == StateUnit.Meters)
										{
											// Altitudes are stored in meters and shown in feet:
											// 3048 m shows as 10000ft.
											builder.AppendDecimal((long)Math.Round(FlightSimUtils.ConvertMetersToFeet((double)value)));
											builder.Append("ft");
										}
										else if (friendlyName.StateUnit == StateUnit.MetersPerMinute)
										{
											builder.AppendDecimal((long)Math.Round(FlightSimUtils.ConvertMetersToFeet((double)value)));
											builder.Append("ft/mn");
										}
										else if (friendlyName.StateUnit == StateUnit.MetersPerSecond)
										{
											// Values above 0 and below 5 are shown as a Mach
											// number with two decimals, such as M0.78. Others are
											// converted to knots, so 100 m/s shows about 194kts.
											if (value > 0 && value < 5)
											{
												builder.Append("M");
												builder.AppendFixedPoint((double)value, 2);
											}
											else
											{
												builder.AppendDecimal((long)Math.Round(FlightSimUtils.ConvertMetersPerSecToKnots((float)value)));
												builder.Append("kts");
											}
										}
										else if (friendlyName.StateUnit == StateUnit.Radians)
										{
											// Radians become degrees wrapped by % 360: 7.0 rad is
											// about 401.07°, which becomes 41. The true heading
											// comes from the same degree value.
											var degrees = MathHelperD.ToDegrees((double)value) % 360.0;
											builder.AppendDecimal((long)Math.Round(degrees), 0, false);
											builder.Append("°M");
											builder.Append(" - ");
											builder.AppendDecimal((long)Math.Round(FlightSimUtils.ConvertMagneticHeadingToTrue((float)degrees)), 0, false);
											builder.Append("°T");
										}
										else if (friendlyName.StateUnit == StateUnit.Frequency)
										{
											// Values over 200 are divided by 100 first, so 11830
											// shows as 118.300MHz.
											if (value > 200) value = value / 100;
											builder.AppendFixedPoint((double)value, 3);
											builder.Append("MHz");
										}
										else if (friendlyName.StateUnit == StateUnit.Unitless)
										{
											// Nav source values are cast to the NavSource enum and
											// printed as its name. Time scale is printed as a
											// whole number with x appended.
											if (friendlyName.Name.EndsWith("NAV SOURCE"))
											{
												builder.AppendFormat("{0}", (NavSource)(int)value);
											}
											else if (string.Compare(friendlyName.Name, "SIM TIME SCALE", false) == 0)
											{
												builder.AppendDecimal((long)value);
												builder.Append("x");
											}
											else
											{
												builder.Append(value);
											}
										}
										else
										{
											builder.Append("Unknown Type");
										}
									}
									builder.Append('\n');
								}
							}
						}
					}
					var font = context.GetFont("Consolas", 9);
				}
			}
		}

		bool showSplash = true;

		public override void Update(float p)
		{
			if (LiveReplaySystem.IsReady)
			{
				// A DateTime left at its default has year 1, so the logs' clock is updated only
				// once the replay time has been set.
				if (LiveReplaySystem.CurrentTime.Year > 1)
				{
					fullMessagesListBox.CurrentTime = LiveReplaySystem.CurrentTime.ToFileTimeUtc();
					messagesListBox.CurrentTime = fullMessagesListBox.CurrentTime;
				}
			}

			// During screenshot capture the replay is held paused.
			if (InfiniteRunwayCore.Instance.ScreenshotCapture)
			{
				LiveReplaySystem.Paused = true;
			}

			bool isPaused = InfiniteRunwayCore.Instance.IsPaused;
			// On the frame the core pauses, the replay's own pause state is saved and the replay
			// is paused. On the frame it resumes, that state is restored and planes are unfrozen.
			if (isPaused && !lastPausedState)
			{
				pauseStateToRestore = LiveReplaySystem.Paused;
				LiveReplaySystem.Paused = true;
			}
			else if (!isPaused && lastPausedState)
			{
				LiveReplaySystem.Paused = pauseStateToRestore;
				InfiniteRunwayCore.Instance.ATCManager.UnfreezePlanes();
			}

			lastPausedState = isPaused;
			// The layout is hidden for as long as the core is paused.
			layoutRoot.Visibility = !InfiniteRunwayCore.Instance.IsPaused;

			UpdateInitialWindowState();

			liveReplayTimeline.Enabled = LiveReplaySystem.IsReady;
			mapControl.Enabled = LiveReplaySystem.IsReady;
			playPauseButton.Enabled = LiveReplaySystem.IsReady;
			seekFordwardButton.Enabled = LiveReplaySystem.IsReady;
			seekBackButton.Enabled = LiveReplaySystem.IsReady;
			layoutJogControl.Enabled = LiveReplaySystem.IsReady;
			currentTimeTextBlock.Enabled = LiveReplaySystem.IsReady;
			cameraJog.Enabled = LiveReplaySystem.IsReady;
			layoutJogControl.Enabled = LiveReplaySystem.IsReady;
			// Screenshots are disabled while the no-render camera is active.
			screenshotButton.Enabled = LiveReplaySystem.IsReady && !(InfiniteRunwayCore.Instance.CurrentCamera is NoRenderCamera);
			menuButton.Enabled = LiveReplaySystem.IsReady;
			currentTimeTextBlock.Enabled = LiveReplaySystem.IsReady;

			if (SimInterface.Instance.Aircraft != null)
			{
				// Just override so that it goes away after we leave.
				hudControl.Visibility = InfiniteRunwayCore.Instance.CurrentCameraContainer.CanShowHUD;
			}
			// The play/pause glyph follows the replay's pause state, including pauses set by other
			// code.
			if (LiveReplaySystem.Paused)
			{
				playPauseButton.ImageGlyph = '\ue846'.ToString();
			}
			else
			{
				playPauseButton.ImageGlyph = '\ue848'.ToString();
			}
			currentTimeTextBlock.Text = LiveReplaySystem.CurrentTime.ToLongTimeString();
			currentTimeTextBlock.FontFamily = "Consolas";
			currentTimeTextBlock.VerticalTextAlignment = VerticalAlignment.Center;
			base.Update(p);
		}

		internal void FilterAirplane(Guid id)
		{
			// Adding an ID raises ListChanged, which rebuilds both logs.
			FilteredUsers.Add(id);
		}

		internal void ClearFilters()
		{
			// Clearing raises a reset, which rebuilds the logs with every entry let through again.
			FilteredUsers.Clear();
		}

		/// <summary>
		/// Lets a SortedList hold duplicate keys. Since equal keys are reported as greater,
		/// equality is never returned, so lookups by key do not find a match.
		/// </summary>
		public class DuplicateKeyComparer<TKey> : IComparer<TKey> where TKey : IComparable
		{
			public int Compare(TKey x, TKey y)
			{
				int result = x.CompareTo(y);

				if (result == 0)
					return 1;   // Handle equality as beeing greater
				else
					return result;
			}
		}

		public enum StateUnit
		{
			Unitless,
			Boolean,
			Centimeters,
			Meters,
			MetersPerMinute,
			MetersPerSecond,
			Kilometers,
			Feet,
			FeetPerMinute,
			FeetPerSecond,
			Radians,
			Degrees,
			Seconds,
			Milliseconds,
			Minutes,
			Hours,
			Days,
			Frequency
		}

		/// <summary>
		/// One entry of the path-to-label table. A multiplier of 0 means the value is not scaled.
		/// </summary>
		struct StateInfo
		{
			public Type StateType;
			public StateUnit StateUnit;
			public string Name;
			public double Multiplier;
		}

		/// <summary>
		/// One pending log row before it is copied into both list boxes; userID stays empty for
		/// rows not tied to an aircraft.
		/// </summary>
		struct MessageLogItem
		{
			public string text;
			public Guid userID;
			public Microsoft.Xna.Framework.Color color;
		}
	}
}
