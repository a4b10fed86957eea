/*
 * Runs the aircraft selection page. The constructor loads the XML layout, looks up the controls,
 * wires the filter checkboxes, back button and list taps, and then fills the list once.
 * ShowAircraftList builds the list of aircraft names from a group filter and a Level tier, where
 * the tier comes from whichever filter checkbox is checked. ValidateAircraftSelection turns the
 * selected name back into an aircraft and makes it the situation's aircraft.
 * aircraftsListbox_RenderingItem is a row-drawing callback: when a different aircraft's row is
 * drawn while the list is focused, it swaps the preview, livery menu and description, and it
 * places the livery buttons from the row's position. Thumbnails come from a local cache, a
 * first-party path or a package manager request, and LoadThumbnail shows them.
 * previousSelectedAirplane is shared by the tap handler, the checkbox handlers and the render
 * callback.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Alvatec.Framework;
using Alvatec.InfiniteRunway.UI;

namespace Alvatec.InfiniteRunway
{
    #region AircraftPage
    public class AircraftPage : PageBase
    {
        private Image aircraftPreviewImage;
        private Alvatec.InfiniteRunway.Button liverySelectButton;
        private ContextMenuEx liverySelectContext;
        private GroupedListBox aircraftsListbox;
        private Alvatec.InfiniteRunway.Button previousLiveryButton;
        private Alvatec.InfiniteRunway.Button nextLiveryButton;
        private TextBlock aircraftNameTextBlock;
        /// <summary>
        /// These font values are ints read once while the page is constructed, so later changes on
        /// the instance do not reach these fields.
        /// </summary>
        private int textFont = InfiniteRunway.Instance.Scaled17NormalFont;
        private int smallTextFont = InfiniteRunway.Instance.Scaled13NormalFont;
        private int glyphFont = InfiniteRunway.Instance.Scaled13SmallFont;
        private int smallLiveryFontSize = InfiniteRunway.Instance.Scaled19NormalFont;
        private int normalLiveryFontSize = InfiniteRunway.Instance.Scaled23NormalFont;
        /// <summary>
        /// UpdateCurrentLivery uses this trimming length for the livery label; the render callback
        /// later sets the same text block to 16.
        /// </summary>
        private int liveryFontTrimmingLength = 30;
 
        public Alvatec.InfiniteRunway.Button okButton;
        private Alvatec.InfiniteRunway.Button restorePurchasesButton;
		private Alvatec.InfiniteRunway.UpgradeButton upgradeButton;
        public Alvatec.InfiniteRunway.Button backButton;

        private Canvas waitCanvas;

		/// <summary>
		/// Holds the most recent thumbnail request. A completion whose task is no longer this one
		/// does not load its file, so a slow older download cannot replace a newer preview.
		/// </summary>
		private DownloadTask currentDownloadTask;

		/// <summary>
		/// Rebuilt by the render callback from the selected aircraft's liveries, keeping only those
		/// whose .mod file, or the same name with a trailing underscore, exists on disk.
		/// </summary>
		private List<LiveryDefinition> currentLiveries;
		public LiveryDefinition CurrentLivery { get; private set; }

        /// <summary>
        /// Set by the tap handler and the render callback. The checkbox handlers pass it to
        /// ShowAircraftList so a rebuilt list stays in that aircraft's group, and the render
        /// callback compares against it to skip a row it has already handled.
        /// </summary>
        private AircraftDataModel previousSelectedAirplane;
        /// <summary>
        /// Layout state for the render callback. A row at or above the top sets it to 3 (compact
        /// layout), and the full layout sets it to 1. Starting at -1 makes the first lower row
        /// apply the full layout.
        /// </summary>
        private int previousSelectedInt = -1;
        private TextBlock descriptionTextBlock;
        private Spinner spinner;
        private Spinner previewImageSpinner;
		private bool hasSub = false;
        private System.Text.StringBuilder sb;
        private bool spinnerBoundsLoaded;
        private CheckBox showLegacyAircraftButton;
        private CheckBox showProAircraftButton;
        private Grid featurePanel1;
        /// <summary>
        /// The render callback renders these controls on every row, shows them when an aircraft is
        /// picked and hides them when a row lies fully outside the screen.
        /// </summary>
        private Dictionary<UIControl, int> listItemControls = new Dictionary<UIControl, int>();
        private string liveryThumbnail;
        private string liveryThumbnailName;
        private ResourceType liveryThumbnailType;
        private string currentLivory;
        private string liveryName;
        private LiveryDefinition currentFile;

        public override void Destroy()
        {
            
        }

        private void PurchaseFailed(object sender, GameItemPurchaseEventArgs e)
        {

        }
        private void PurchaseStarted(object sender, GameItemPurchaseEventArgs e)
        {

        }
        private void PurchaseCompleted(object sender, GameItemPurchaseEventArgs e)
        {

        }

        /// <summary>
        /// The list shows the aircraft of the tier picked; tapping one makes it the situation's
        /// aircraft.
        /// </summary>
        public AircraftPage()
        {
            // Loads the page layout; the FindElement lookups that follow search the controls this
            // creates, so it has to run first.
            Load("UI/Pages/AircraftPage.xml");

            aircraftsListbox = FindElement<GroupedListBox>("aircraftsListbox");
            aircraftPreviewImage = FindElement<Image>("aircraftPreviewImage");
            aircraftNameTextBlock = FindElement<TextBlock>("aircraftNameTextBlock");
            descriptionTextBlock = FindElement<TextBlock>("descriptionTextBlock");
            descriptionTextBlock.TextWrapping = TextWrapping.Wrap;
            showLegacyAircraftButton = FindElement<CheckBox>("showLegacyAircraftButton");
            showProAircraftButton = FindElement<CheckBox>("showProAircraftButton");
            backButton = FindElement<Button>("backButton");

            showLegacyAircraftButton.ButtonClicked += ShowLegacyAircraftButton_ButtonClicked;
            showProAircraftButton.ButtonClicked += ShowProAircraftButton_ButtonClicked;
            // ValidateAircraftSelection reads the list's SelectedItem at the moment of the tap
            // rather than anything carried in the event.
            aircraftsListbox.ItemTapped += (s, e) => ValidateAircraftSelection();
            backButton.ButtonClicked += (s, e) => OnBackClicked();

			upgradeButton = new UpgradeButton();
            // With no aircraft given, the first fill applies only the Level tier chosen by the
            // checkboxes.
            ShowAircraftList(null);
		}
		
		async void RefreshReceipt()
		{
			spinner.IsHidden = false;
        }

		/// <summary>
		/// Filters InfiniteRunway.Instance.Airplanes. With a selected aircraft in "Experimental",
		/// "Third Party (Basic)", "Third Party (Pro)" or "First Party (Pro)", the list holds only
		/// that group and the checkboxes are ignored. Any other group drops "Legacy" and those four
		/// groups and then filters by Level. For example, a selected aircraft in group "Jets" with
		/// the Pro box checked leaves only ungrouped-by-those-names aircraft whose Level is "Pro".
		/// </summary>
		void ShowAircraftList(AircraftDataModel selectedItem)
		{
			var allAircraft = InfiniteRunway.Instance.Airplanes;
			var aircraftsToDisplay = allAircraft;

			// Each call adds another spinner over the preview image, in its cell.
			spinner = new Spinner { Bounds = new Rectangle(32, -26, 80, 80) };
			spinner.Z = 5;
			Grid.SetColumn(spinner, 1);

			Controls.Add(spinner);

			if (selectedItem != null)
			{
				// Filter out based on group

				if (selectedItem.GroupName == "Experimental")
					aircraftsToDisplay = allAircraft.Where(x => x.GroupName == "Experimental").ToList();
				else if (selectedItem.GroupName == "Third Party (Basic)")
					aircraftsToDisplay = allAircraft.Where(x => x.GroupName == "Third Party (Basic)").ToList();
				else if (selectedItem.GroupName == "Third Party (Pro)")
					aircraftsToDisplay = allAircraft.Where(x => x.GroupName == "Third Party (Pro)").ToList();
				else if (selectedItem.GroupName == "First Party (Pro)")
					aircraftsToDisplay = allAircraft.Where(x => x.GroupName == "First Party (Pro)").ToList();
				else
				{
					// An aircraft whose GroupName is "Legacy" never survives this branch, even
					// when the Legacy checkbox asks for Level "Legacy".
					aircraftsToDisplay = allAircraft.Where(x => x.GroupName != "Legacy" && x.GroupName != "Third Party (Basic)" && x.GroupName != "Third Party (Pro)" && x.GroupName != "First Party (Pro)" && x.GroupName != "Experimental").ToList();

					// Filter now based on filterbutton
					if (showLegacyAircraftButton.Checked)
						aircraftsToDisplay = aircraftsToDisplay.Where(x => x.Level == "Legacy").ToList();
					else if (showProAircraftButton.Checked)
						aircraftsToDisplay = aircraftsToDisplay.Where(x => x.Level == "Pro").ToList();
					else
						aircraftsToDisplay = aircraftsToDisplay.Where(x => x.Level == "Basic").ToList();
				}
			}
			else
			{
				// With no selected aircraft there is no group filtering. The Legacy checkbox wins
				// over the Pro checkbox, and with neither checked the list shows Level "Basic".
				if (showLegacyAircraftButton.Checked)
					aircraftsToDisplay = aircraftsToDisplay.Where(x => x.Level == "Legacy").ToList();
				else if (showProAircraftButton.Checked)
					aircraftsToDisplay = aircraftsToDisplay.Where(x => x.Level == "Pro").ToList();
				else
					aircraftsToDisplay = aircraftsToDisplay.Where(x => x.Level == "Basic").ToList();
			}

			hasSub = runway.AuthManager.Status.IsSubscriptionValid;

			// Rows carry only names. ValidateAircraftSelection maps a name back with
			// FirstOrDefault, so when two aircraft share a name the first in Airplanes wins.
			var aircrafts = aircraftsToDisplay.Select(x => x.Name).ToArray();
			aircraftsListbox.ItemsSource = aircrafts.Select(x => new GroupedListBox.ListItem { Item = x }).ToList();

			if (selectedItem != null)
				aircraftsListbox.SelectedItem = selectedItem.Name;
			else
				aircraftsListbox.SelectedIndex = 5;
		}

        /// <summary>
        /// Makes the Pro checkbox the visible one and rebuilds the list around the last selected
        /// aircraft's group. The tier filter itself comes from the checkboxes' Checked state, which
        /// this handler does not change.
        /// </summary>
        private void ShowLegacyAircraftButton_ButtonClicked(object sender, EventArgs e)
        { 
            showLegacyAircraftButton.IsHidden = true;
            showProAircraftButton.IsHidden = false;
            InfiniteRunway.Instance.PlayClick();
            ShowAircraftList(previousSelectedAirplane);
        }

        /// <summary>
        /// Mirror of the Legacy handler: makes the Legacy checkbox the visible one, then rebuilds
        /// the list around the last selected aircraft's group.
        /// </summary>
        private void ShowProAircraftButton_ButtonClicked(object sender, EventArgs e)
        {
            showLegacyAircraftButton.IsHidden = false;
            showProAircraftButton.IsHidden = true;
            InfiniteRunway.Instance.PlayClick();
            ShowAircraftList(previousSelectedAirplane);
        }

        /// <summary>
        /// Returns with nothing changed when no aircraft has the selected name. Otherwise it
        /// updates the remembered selection, the situation's aircraft and the description together.
        /// </summary>
        void ValidateAircraftSelection()
        {
            var selected = InfiniteRunway.Instance.Airplanes.FirstOrDefault(x => x.Name == (string)aircraftsListbox.SelectedItem);
            if (selected == null)
                return;

            previousSelectedAirplane = selected;
            runway.CurrentSituation.AircraftModel = selected;
            descriptionTextBlock.Text = selected.Description;
        }

        void LiverySelectContext_ItemAdded(object sender, EventArgs e)
        {
            Rectangle bounds = ((ContextMenuItemEx)sender).Bounds;
            // Right-aligns each added menu item with a 10 px margin. For example, on a 1280 px
            // wide screen a 300 px item gets X = 1280 - 300 - 10 = 970.
            bounds.X = InfiniteRunway.Instance.ScreenBounds.Width - bounds.Width - 10;

            ((ContextMenuItemEx)sender).Bounds = bounds;
        }

        void HandleProductsSynchronizationComplete(object sender, EventArgs e)
        {
			// Casts the event args to ProductFetchCompletedEventArgs, so any other args type
			// raises InvalidCastException here. Only the monthly subscription product runs the
			// Legacy handler, which swaps the visible checkbox and rebuilds the list.
			ProductFetchCompletedEventArgs ppccea = (ProductFetchCompletedEventArgs)e;
			ClientProduct product = ppccea.Product;

			if (product != null && product.productId == "Alvatec.InfiniteRunway.Aircraft.Subscription.Monthly")
			{
                ShowLegacyAircraftButton_ButtonClicked(null, null);
			}
        }

        public override void Udpate(float dt)
        {

        }

        public override void OnNavigatedTo()
        {
			// Each call adds one subscription; OnNavigatedFrom removes it. The two must stay
			// paired so the handler does not run twice or after the page is left.
			InfiniteRunway.Instance.IAPManager.ProductsSychronizationComplete += HandleProductsSynchronizationComplete;
        }

        private void CycleAircraft(bool previous)
        {
            
        }

        public override void OnNavigatedFrom(PageBase nextPage)
        {
			InfiniteRunway.Instance.IAPManager.ProductsSychronizationComplete -= HandleProductsSynchronizationComplete;
        }

        private void UpdateCurrentLivery(object sender, EventArgs e)
        {
			// Needs CurrentLivery to be set. A label containing the localized custom-provider
			// string is shown as just that string.
			aircraftNameTextBlock.TrimmingLength = liveryFontTrimmingLength;
			aircraftNameTextBlock.Text = CurrentLivery.Label.Contains(Localizer.Instance.GetString("$lcl_liveryProvider_custom")) ? Localizer.Instance.GetString("$lcl_liveryProvider_custom") : CurrentLivery.Label;

            // Prefers a copy under AppDataRoot/Liveries and otherwise passes ThumbnailFilename on
            // as given.
            string cachedThumbnail = Path.Combine(FileSystem.AppDataRoot, "Liveries", CurrentLivery.ThumbnailFilename);
            LoadThumbnail(File.Exists(cachedThumbnail) ? cachedThumbnail : CurrentLivery.ThumbnailFilename);
        }

		void DownloadThumbnail(AircraftDataModel dm, LiveryDefinition livery)
		{
            // Uses a cached file when present. Otherwise a first-party aircraft uses its built-in
            // thumbnail name, and any other aircraft asks the package manager to fetch the
            // thumbnail to filePath.
            string filePath = Path.Combine(FileSystem.AppDataRoot, "Liveries", livery.ThumbnailFilename);
            
            if (File.Exists(filePath))
			{
                LoadThumbnail(filePath);
			}
			else
			{
                previewImageSpinner.IsHidden = false;

				if (dm.IsFirstParty)
				{
                    previewImageSpinner.IsHidden = true;
					LoadThumbnail(LiveryDefinition.GetFirstPartyThumbnailFileName(livery.ThumbnailFilename));
				}
				else
				{
					var dlTask = new DownloadTask { Package = dm.PackageManifest };

					currentDownloadTask = dlTask;

					Action<bool> completed = (fail) =>
					{
						// The spinner is hidden on every completion, even a stale one, while only
						// the latest request loads its file. The fail flag is not consulted before
						// loading.
						previewImageSpinner.IsHidden = true;

						if (currentDownloadTask == dlTask)
						{
							LoadThumbnail(filePath);
						}
					};

					InfiniteRunwayGame.Instance.PackageManager.RequestThumbnail(dlTask.Package, livery.TexturePrefix, filePath, completed);
				}
			}
		}

        void LoadThumbnail(string filename)
        {
            // Loading and assigning both go through DispatchOnMainThread, so callers such as the
            // download completion do not have to be on the main thread. When the texture fails to
            // load, the preview stays as it was and only a debug line is written.
            InfiniteRunway.Instance.DispatchOnMainThread(() =>
            {
				Texture2D bitmap = InfiniteRunway.Instance.ContentManager.LoadTexture2D(filename);

                if (bitmap != null)
                {
                    // Setting Source first matters: Image's Source setter disposes the current
                    // bitmap and loads its own texture. Bitmap is assigned afterwards so the
                    // texture loaded here is the one drawn. An unchanged Source skips that reload.
                    aircraftPreviewImage.Source = filename;
                    aircraftPreviewImage.Bitmap = bitmap;
                    aircraftPreviewImage.CurrentResourceType = ResourceType.Local;
                }
                else
                {
                    Debug.WriteLine("Failed to load " + filename);
                }
            });
        }

        void UpdateCurrentAircraft()
        {
            // Reads InfiniteRunway.Instance.CurrentAircraft rather than the list selection, then
            // restarts the preview's opacity animation with the range 0 to 1.
            descriptionTextBlock.Text               = InfiniteRunway.Instance.CurrentAircraft.Description;
            aircraftPreviewImage.OpacityAnimation   = new FloatRange(0, 1, 0.6f);
        }

        void ShowFeatures(AircraftDataModel dm)
        {
		
        }

        /// <summary>
        /// Runs once for each drawn row. It first nudges the spinner away from the row, and then,
        /// while the list is focused, switches the preview, livery and description when a
        /// non-header row names a different aircraft than the remembered one. Finally it chooses a
        /// compact or full layout and places the livery buttons according to the row's Y.
        /// </summary>
        void aircraftsListbox_RenderingItem(GroupedListBox list, RenderingContext context, object item, Rectangle bounds, Color foreground, int rowIndex)
        {
			int maxLength = 20;
            aircraftPreviewImage.Opacity = 1;

			spinner.Color = Color.White;
			spinner.OpacityAnimation = new FloatRange(0, 1, 0.8f);

            // If the spinner covers the point 100 px above the row's bottom, it moves down by that
            // point's distance from the spinner's centre plus 5. For example, with bounds.Bottom
            // 400 the point is y 300; a spinner centred at y 280 moves by 20 + 5 = 25.
            if (spinner.Bounds.Contains(new Vector2(bounds.Center.X, bounds.Bottom - 100)))
            {
                int difference = Math.Abs((bounds.Bottom - 100) - spinner.Bounds.Center.Y);
                spinner.Position = new Vector2((bounds.Center.X - spinner.Bounds.Width / 2), spinner.Bounds.Y + difference + 5);
            }

            if (spinner.Bounds.Contains(new Vector2(bounds.Center.X, bounds.Top + 100)))
            {
                int difference = Math.Abs((bounds.Top + 100) - spinner.Bounds.Center.Y);
                spinner.Position = new Vector2((bounds.Center.X - spinner.Bounds.Width / 2), spinner.Bounds.Y - difference - 5);
            }

            if (list.IsFocused)
            {
                // Assumes ItemsSource is the List<ListItem> that ShowAircraftList assigns; group
                // header rows are skipped.
                if (((List<GroupedListBox.ListItem>)list.ItemsSource)[rowIndex].IsGroupHeader)
                    return;

                string selectedAircraft = item.ToString();
                AircraftDataModel[] availableAircrafts = null;

                if (previousSelectedAirplane != null && selectedAircraft == previousSelectedAirplane.Name)
                    return;

				if (previousSelectedAirplane != null)
				{
					// Leaving a Legacy-group aircraft that is not Level "Pro" frees its preview
					// texture and its audio under Common/Audio/<name> before the next aircraft is
					// looked up.
					if (previousSelectedAirplane.GroupName == "Legacy" && previousSelectedAirplane.Level != "Pro")
					{
						InfiniteRunway.Instance.GraphicsDevice.Textures[0] = null;

						InfiniteRunway.Instance.DisplayList.Remove(aircraftPreviewImage.Bitmap);
						aircraftPreviewImage.Bitmap = null;
						InfiniteRunway.Instance.ContentManager.UnloadFile($"Common/Audio/{previousSelectedAirplane.Name}");
					}
				}

				// This is the same tier filter ShowAircraftList uses. A name outside the checked
				// tier gives null below and the method returns, after texture slot 0 has already
				// been cleared.
				if (showLegacyAircraftButton.Checked)
					availableAircrafts = InfiniteRunway.Instance.Airplanes.Where(x => x.Level == "Legacy").ToArray();
				else if (showProAircraftButton.Checked)
					availableAircrafts = InfiniteRunway.Instance.Airplanes.Where(x => x.Level == "Pro").ToArray();
				else
					availableAircrafts = InfiniteRunway.Instance.Airplanes.Where(x => x.Level == "Basic").ToArray();

                AircraftDataModel selectedItem = availableAircrafts.Where(x => x.Name == selectedAircraft).FirstOrDefault();

                if (InfiniteRunway.Instance.GraphicsDevice.Textures[0] != null)
                    InfiniteRunway.Instance.GraphicsDevice.Textures[0] = null;

				if (selectedItem == null)
					return;

				previousSelectedAirplane = selectedItem;

				// Deferred to the main thread. CurrentLivery must be assigned before
				// UpdateCurrentLivery, which reads its label and thumbnail name.
				InfiniteRunway.Instance.DispatchOnMainThread(() =>
				{
					var selectedLivery = selectedItem.DefaultLivery;

					liveryThumbnail = selectedLivery.ThumbnailFilename;
					liveryThumbnailName = selectedLivery.ThumbnailFilename;
					liveryThumbnailType = ResourceType.Net;

                    currentLivory = selectedLivery.Label;

					CurrentLivery = selectedLivery;
			
					UpdateCurrentLivery(null, null);

					liveryName = selectedLivery.Name;

					currentFile = selectedLivery;

					foreach (var ctrl in listItemControls)
					{
						ctrl.Key.Show();
					}

					// Centres the preview horizontally and lifts it by half of (Height - Y). For
					// example, with a 1280 px screen and a 400x300 preview at Y 100, the position
					// is (440, -100).
					aircraftPreviewImage.Position = new Vector2((InfiniteRunway.Instance.ScreenBounds.Width / 2) - (aircraftPreviewImage.Bounds.Width / 2), -(aircraftPreviewImage.Bounds.Height - aircraftPreviewImage.Bounds.Y) / 2);

					// A fully opaque preview first drops to half opacity, so the 0.5-to-1
					// animation starts from where it is shown.
					if (aircraftPreviewImage.Opacity == 1.0f)
						aircraftPreviewImage.Opacity = 0.5f;
					aircraftPreviewImage.OpacityAnimation = new FloatRange(0.5f, 1f, 0.6f);

					int initSize = (35);
					// Centres the spinner using a fixed 35 px size rather than the spinner's own
					// width. For a 400 px preview, X = 200 - 17 = 183 (integer division).
					spinner.Position = new Vector2(aircraftPreviewImage.Bounds.Width / 2 - initSize / 2, spinner.Bounds.Y);
					spinner.IsHidden = false;
				});

                if (descriptionTextBlock != null) {
                    // Unlike the livery updates, the description is set at once, not through the
                    // main-thread dispatch.
                    descriptionTextBlock.Text = selectedItem.Description;
				}
                
                currentLiveries = selectedItem.Liveries.Where((livery) => {
                    // Builds Liveries/<aircraft Path>/<Component>s/<Component>-<LongName>.mod
                    // under AppDataRoot and lowercases the whole path, root included, before
                    // checking it. For example, Component "Paint" and LongName "Blue" give
                    // .../paints/paint-blue.mod.
                    string file = Path.Combine(FileSystem.AppDataRoot, "Liveries", selectedItem.Path, livery.Component + "s", livery.Component + "-" + livery.LongName + ".mod").ToLowerInvariant();

                    if (File.Exists(file))
                    {
                        return true;
                    }

                    if (File.Exists(file + "_"))
                    {
                        return true;
                    }

                    return false;
                }).ToList();

                // The menu is cleared and refilled so its entries follow currentLiveries in order,
                // each added with the livery's label and name.
                liverySelectContext.ClearItems();

                foreach (var livery in currentLiveries)
                    liverySelectContext.AddItem(livery.Label, livery.Name);
            }

            // A row at or above the top edge switches to the compact layout: small text, hidden
            // livery controls and an invisible feature panel. Any lower row reapplies the full
            // layout only when the previous state was not 1, so the full layout is set once per
            // switch.
            if (bounds.Y <= 0)
            {
                aircraftPreviewImage.Opacity            = 0.0f;
                aircraftNameTextBlock.TrimmingLength    = 16;
                aircraftNameTextBlock.SmallText         = true;
                previousLiveryButton.IsHidden           = true;
                nextLiveryButton.IsHidden               = true;
                liverySelectButton.IsHidden             = true;
                featurePanel1.Opacity                   = 0.0f;
                previousSelectedInt                     = 3;
            }
            else
            {
                if (previousSelectedInt != 1)
                {
                    aircraftPreviewImage.Opacity            = 0.0f;
                    aircraftNameTextBlock.SmallText         = false;
                    aircraftNameTextBlock.TrimmingLength    = 16;
                    previousLiveryButton.IsHidden           = false;
                    nextLiveryButton.IsHidden               = false;
                    liverySelectButton.IsHidden             = false;
                    descriptionTextBlock.Opacity            = 0.4f;
                    descriptionTextBlock.OpacityAnimation   = new FloatRange(0.4f, 1.0f, 0.8f);
                    previousSelectedInt                     = 1;
                }
            }
            

            // Hides the spinner whenever a drawn row starts below y 360.
            if (bounds.Y > 360)
            {
                if (spinner != null)
                    spinner.IsHidden = true;
            }
            
            if (bounds.Y > 145)
            {
                // Below y 145 the buttons follow the row, 48 px above it. For example, with a 1280
                // px screen and a 400 px preview, next goes to X = 840 - 360 = 480 and previous to
                // X = 450, with previous taking next's Y. Otherwise they sit at the fixed y 85.
                nextLiveryButton.Position = new Vector2(((InfiniteRunway.Instance.ScreenBounds.Width / 2) + (aircraftPreviewImage.Bounds.Width / 2)) - (aircraftPreviewImage.Bounds.Width - 40), bounds.Y - 48);
                previousLiveryButton.Position = new Vector2(((InfiniteRunway.Instance.ScreenBounds.Width / 2) - (aircraftPreviewImage.Bounds.Width / 2)) + 10, nextLiveryButton.Bounds.Y);
                liverySelectButton.Position = new Vector2(nextLiveryButton.Bounds.X - (liverySelectButton.Bounds.Width - 10), nextLiveryButton.Y);
            }
            else
            {
                nextLiveryButton.Position = new Vector2(((InfiniteRunway.Instance.ScreenBounds.Width / 2) + (aircraftPreviewImage.Bounds.Width / 2)) - (aircraftPreviewImage.Bounds.Width - 60), 85);
                previousLiveryButton.Position = new Vector2(((InfiniteRunway.Instance.ScreenBounds.Width / 2) - (aircraftPreviewImage.Bounds.Width / 2)) + 30, nextLiveryButton.Bounds.Y);
                liverySelectButton.Position = new Vector2(nextLiveryButton.Bounds.X - (liverySelectButton.Bounds.Width - 10), nextLiveryButton.Y);
            }

            // Controls are hidden when the row lies fully below the screen or fully above it, and
            // are rendered on every call either way.
            foreach (var ctrl in listItemControls)
            {
                if (bounds.Y > InfiniteRunway.Instance.ScreenBounds.Height || bounds.Y + bounds.Height < 0)
                {
                    ctrl.Key.Hide();
                }

                ctrl.Key.Render(InfiniteRunway.Instance.RenderingContext);
            }
        }
    }
    #endregion
}
