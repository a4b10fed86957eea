/*
 * Builds, resets and edits the replay list page. InitializeControls creates the toolbar items, the
 * top row with the export-folder button, the replay grid, the empty-list text and the Live button,
 * and wires their handlers. ResetPage points both files and the grid at one new empty list and
 * clears the listing flags before the page is filled again. RemoveDeletedEntries drops rows
 * flagged Deleted, starts their deletion and refreshes the buttons and the empty-list text.
 * OpenSelectedReplay flies the last replay file when it is encrypted and otherwise shows an export
 * notice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Alvatec.InfiniteRunway;
using Alvatec.InfiniteRunway.UI;
using Microsoft.Xna.Framework;
using Alvatec.RenleLix.Client;
using Alvatec.Framework.Navdata;
using Alvatec.Framework.Component.Ifc;
using Alvatec.Framework.Threading;
using Alvatec.InfiniteRunway.Game;
using System.Threading.Tasks;
using ModalAlert;
using System.IO.Compression;

namespace Alvatec.InfiniteRunway
{
    partial class ReplayMenuPage
    {
        static int RequestFilePermission;
        /// <summary>
        /// Set to null each time InitializeControls runs.
        /// </summary>
        ReplayFileEntry editedEntry;
        /// <summary>
        /// Holds the Edit Comment toolbar item, which ResetPage hides.
        /// </summary>
        Button editButton;

        void InitializeControls()
        {
            this.editedEntry = null;
            var items = new List<ImageButtonItem>();
            // A new context menu is made on each call. The grid's ContextMenuOpenedDelegate below
            // checks and hides this same instance.
            contextMenu = new UI.ContextMenuEx(this);
            contextMenu.ItemClicked += ContextMenu_ItemClicked;
            AddControl(contextMenu);
            containerControl.Focus();

            // The assignment inside Add keeps the toolbar item and the deleteButton field as the
            // same object.
            items.Add(deleteButton = new ImageButtonItem("Delete", "\uE74D", 
				DeleteSelectedButton_ButtonClicked, 
                GlyphProvider.Default.FontTitle,
                IRColors.Error,
                250, 0, true, Color.White));
            editButton = new ImageButtonItem("Edit Comment", "\uEDA7", EditButton_ButtonClicked, GlyphProvider.Default.FontTitle, IRColors.Primary);
            // The field is typed Button, so the item is cast back to ImageButtonItem to fit the
            // list.
            items.Add((ImageButtonItem)editButton);
            // Kept in shareSelectedButton. Its click starts the export flow in
            // ShareSelectedButton_ButtonClicked.
            shareSelectedButton = new ImageButtonItem("Share", "\uEE35", ShareSelectedButton_ButtonClicked, GlyphProvider.Default.FontTitle, IRColors.Primary, 250, 0, true);

            items.Add(shareSelectedButton);
            items.Add(new ImageButtonItem("Import", "\uEC06", ImportButton_ButtonClickedAsync, GlyphProvider.Default.FontTitle, IRColors.Primary, 250, 0, true));
            // The toolbar shows the items in the order they were added: Delete, Edit Comment,
            // Share, Import.
            toolsControl.Items = items;

            var versionText = new TextBlock()
            {
				Foreground = IRColors.TextCaption,
                TextSize = 20,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                Text = $"IR {AppInfo.Version} Build {AppInfo.Build}",
            };
            versionText.SetPadding(12);

            // The grid spans the full coordinate width with two equal columns. The title panel
            // sits left in column 0, and the export-folder button is right-aligned in column 1.
            var topLeftButtonsGrid = new Grid() { Width = SharedGame.CoordinateSize.Width };
            topLeftButtonsGrid.SetColumnDefinitions(Length.Star(1), Length.Star(1));
            topLeftButtonsGrid.SetRowDefinitions(Length.Star(1));
            containerControl.Add(topLeftButtonsGrid, 0, 0);
            topLeftButtonsGrid.Add(titleControlsPanel, 0, 0);
            titleControlsPanel.HorizontalAlignment = HorizontalAlignment.Left;
            topLeftButtonsGrid.Add(new ImageButton("Go To Export Folder", "\uEDE1", (asrg) => TransitionCommands.GotoShareFolder(), GlyphProvider.Default.FontCaption, IRColors.Primary, 250, 16 + 64, true)
            {
                HorizontalAlignment = HorizontalAlignment.Right
            }, 1, 0);

            replayFilesDataGrid = new DataGrid();
            // These grid settings are fixed values used only on this page.
            replayFilesDataGrid.IndexPickup = -50;
            replayFilesDataGrid.Alpha = 0;
            replayFilesDataGrid.ScrollingDisabled = true;
            // Returns true when this call hid an open context menu, and false when no menu was
            // visible.
            replayFilesDataGrid.ContextMenuOpenedDelegate = () =>
            {
                if (contextMenu.IsVisible) {
                    contextMenu.Hide();
                    return true;
                }
                return false;
            };
            replayFilesDataGrid.CellRendering += ReplayFilesDataGrid_CellRendering;
            replayFilesDataGrid.SelectedIndexChanged += ReplayFilesDataGrid_SelectedIndexChanged;
            containerControl.Add(replayFilesDataGrid);

            UpdateButtons();

            // Starts hidden. RemoveDeletedEntries sets Alpha to 1 when the last row is removed,
            // and ResetPage sets it back to 0.
            noReplayFoundTextBlock = new TextBlock()
            {
                Alpha = 0.0f,
                Foreground = IRColors.TextBody2,
                TextSize = 22,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                Text = "No replay found. Get out there and fly!",
            };
            containerControl.Add(noReplayFoundTextBlock, 0, 0);

            AddClickListener(containerControl);
            containerControl.ClickTest = (p) => {
                // Clicks are accepted only above ScrollDisableMinY.
                return p.Y < ScrollDisableMinY;
            };

            containerControl.SuspendUpdate = () => {
                // Updates are suspended only once the list has been built and the last touch fell
                // outside the container.
                return listedOnce && containerControl.LastTouchOutOfBounds;
            };

            liveModeButton = new ImageButton("Live", "\uEFA5", LiveModeButton_Clicked, GlyphProvider.Default.FontCaption)
            {
                Foreground = new Color(210, 210, 252),
            };
            liveModeButtonBottomMargin = 36;

            // The Live button is moved out of the live-mode view and into this page's container.
            liveModeViewControl.RemoveView(liveModeButton);
            containerControl.Add(liveModeButton);

            containerControl.Add(versionText, 0, -10);
        }

        /// <summary>
        /// Example: files [A (deleted), B, C (deleted)] gives entries [A, C] and files2 [B]. files2
        /// never holds A or C, so the Remove calls leave it as [B]. The notice reports Delete, 2,
        /// "file".
        /// </summary>
        void RemoveDeletedEntries()
        {
            // Must run on the main thread, because it replaces the grid items.
            Thread.CurrentThreadIsMain.ShouldBeTrue();

            var entries = files.Where(a => a.Deleted).ToArray();
            if (entries.Any()) {
                // files is replaced before the loop, so later reads see only the entries that were
                // not deleted.
                var files2 = files.Where(a => !a.Deleted).ToList();
                files = files2;
                // entries.Any() is already known to be true, so this is always true and the
                // message always uses "file".
                var isEntries = entries.Distinct().Any();
    			containerControl.Control.BeginUpdates();
                // Clearing the items first means the grid never shows an entry whose delete has
                // started.
                replayFilesDataGrid.Items = null;
                foreach (var entry in entries) {
                    files2.Remove(entry);
                    // Deletion is started but not awaited, so a failure is not seen here.
                    ReplayManager.DeleteAsync(entry).ConfigureAwait(false);
                }
                replayFilesDataGrid.Items = files2;
                TransitionCommands.NotifyUserOfOperationCompletion("Delete", entries.Length, isEntries ? "file" : "files", isEntries);
                UpdateButtons();
                // Only the empty case changes the text here; a non-empty grid leaves its Alpha as
                // it was.
                if (replayFilesDataGrid.Items.Count() == 0) {
                    noReplayFoundTextBlock.Alpha = 1;
                }
            }
        }
        /// <summary>
        /// Works on lastReplayFile, not on the grid's selection. A null entry does nothing.
        /// </summary>
        void OpenSelectedReplay()
        {
            ReplayFileEntry entry = lastReplayFile;
            if (entry != null)
            {
                try
                {
                    // Only encrypted replays fly. Any exception from this check also falls through
                    // to Fly.
                    if (MultiReplayEncrypter.IsOriginalReplayFileEncrypted(entry.FilePath))
                    {
                        // The coroutine is started before Fly in both the encrypted path and the
                        // exception path.
                        StartCoroutine(coroutine);
                        Fly();
                    }
                    else
                    {
                        // Example: a file last written 40 days ago gives timeDiff 40. That is at
                        // least 30, so the message adds the deadline time.AddDays(30), which is
                        // already 10 days past.
                        DateTime time = entry.LastWriteTime.ToLocalTime();
                        double timeDiff = (DateTime.Now - time).TotalDays;
                        string message =
                            $"The file '{entry.FilePath}' is an unencrypted replay file. Please export this file by encrypting it."
                            + (timeDiff >= 30 ? $" Any files that are unencrypted that weren't exported by {time.AddDays(30).ToString()} will be deleted." : "");

                        ModalAlert.AlertUtil.ShowAlertWithMultipleButtons(
                            "Export File",
                            message,
                            ModalAlert.AlertButton.FromResource("OK", (buttonArgs) =>
                            {
                                // The OK button re-runs the selection handler with null sender and
                                // args.
                                ReplayFilesDataGrid_SelectedIndexChanged(null, null);
                            }));
                    }
                }
                catch(Exception ex)
                {
                    StartCoroutine(coroutine);
                    Fly();
                }
            }
        }
        /// <summary>
        /// Sets the static Instance to this page, so it is the current instance once the reset
        /// starts.
        /// </summary>
        void ResetPage()
        {
            Instance = this;

            // New list: the grid and files share this instance until they are next reassigned.
            files = new List<ReplayFileEntry>();

            replayFilesDataGrid.Items = files;
            this.editButton.Visible = false;
            contextMenu.Hide();

            // The scroll position restarts at the top.
            currentY = 0;

            listedOnce = false;
            fileListPending = false;

            noReplayFoundTextBlock.Alpha = 0;

            // Keeps the most recently created replay for the next listing.
            lastReplay = ReplayMenu.LastReplayCreated;

            return;
        }
    }
}
