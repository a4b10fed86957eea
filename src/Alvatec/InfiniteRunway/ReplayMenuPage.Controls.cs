using System;
using System.IO;
using Alvatec.InfiniteRunway.UI;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// The replay menu's layout and controls, and the menu state the page reads.
    /// </summary>
    public partial class ReplayMenuPage
    {
        int buttonMode;
        DateTime extraActionTime;
        readonly ContextMenuEx.Menu actionMenu = new ContextMenuEx.Menu();
        readonly Color replayFilePinapple = Color.Gold, replayFileCarrot = Color.Orange, replayFileIncomplete = Color.Red * 0.3f;
        readonly LimitedFeatureInfo LimitedFeatureInfoControl = new LimitedFeatureInfo();

        /// <summary>
        /// Time since the action menu was last shown.
        /// </summary>
        TimeSpan lastExtraAction { get { return DateTime.UtcNow - extraActionTime; } set { extraActionTime = DateTime.UtcNow - value; } }

        public ReplayMenuPage() : base("UI/Pages/ReplayMenuPage.xml", PlayMode.Replay)
        {
            Instance = this;
            noReplayFoundTextBlock = FindElement<TextBlock>("noReplayFoundTextBlock");
            replayFilesDataGrid = FindElement<DataGrid>("replayFilesDataGrid");
            replayFilesDataGrid.AddColumn(new DataGridColumnDefinition { Binding = "DateString", HasStar = true });
            replayFilesDataGrid.AddColumn(new DataGridColumnDefinition { Binding = "TotalTime", HasStar = true });
            replayFilesDataGrid.AddColumn(new DataGridColumnDefinition { Binding = "Comment", HasStar = true });
            replayFilesDataGrid.AddColumn(new DataGridColumnDefinition { Binding = "Name", HasStar = true });
            replayFilesDataGrid.ListBox.ItemHeight = 68;
            replayFilesDataGrid.SelectedIndexChanged += ReplayFilesDataGrid_SelectedIndexChanged;
            replayFilesDataGrid.CellRendering += ReplayFilesDataGrid_CellRendering;
            replayFilesDataGrid.CellTapped += ListBox_ItemTapped;
            deleteButton = FindElement<Button>("deleteButton");
            deleteButton.Text = "Delete";
            deleteButton.ButtonClicked += DeleteSelectedButton_ButtonClicked;
            shareSelectedButton = FindElement<Button>("shareSelectedButton");
            shareSelectedButton.Text = "Share";
            shareSelectedButton.ButtonClicked += ShareSelectedButton_ButtonClicked;
            editButton = FindElement<Button>("editButton");
            editButton.Text = "Edit Comment";
            editButton.ButtonClicked += EditButton_ButtonClicked;
            FindElement<Button>("importButton").Text = "Import";
            FindElement<Button>("importButton").ButtonClicked += ImportButton_ButtonClicked;
            contextMenu = new ContextMenuEx();
            contextMenu.ItemClicked += ContextMenu_ItemClicked;
            CloudService.Instance.AuthenticationCompleted += CloudService_AuthenticationCompleted;
        }

        /// <summary>
        /// Deletes the selected recording and its manifest from the replay folder and lists the files again.
        /// </summary>
        void DeleteSelected()
        {
            ReplayFileEntry entry = files[replayFilesDataGrid.SelectedIndex];
            File.Delete(entry.FullName);
            File.Delete(Path.ChangeExtension(entry.FullName, ReplayFileEntry.MetaDataExtension));
            ListFiles();
        }

        void SharingFinished()
        {
        }

        enum MessageBoxButtons { OK }

        /// <summary>
        /// The store products whose replays the list marks.
        /// </summary>
        static class Purchase
        {
            public const string EID_DYING_STAR_PINEAPPLE = "dying_star_pineapple";
            public const string EID_BIG_BUNNY_CARROT = "big_bunny_carrot";
        }

        /// <summary>
        /// The message line and game the page reaches through the current flight.
        /// </summary>
        class Flight
        {
            public static Flight CurrentInstance { get; } = new Flight();
            public Flight Game => this;
            public Random Random { get; } = new Random();

            public static void AddMessage(string message, MessageBoxButtons buttons = MessageBoxButtons.OK, Action closed = null, object item = null)
            {
                ModalAlert.Show(message);
            }
        }

        /// <summary>
        /// Runs actions on the game's thread after a delay.
        /// </summary>
        static class Timer
        {
            public static void RunAction(TimeSpan delay, Action action)
            {
                Dispatcher.BeginInvoke(action, (int)delay.TotalMilliseconds);
            }

            /// <summary>
            /// Steps at once and completes once the delay has passed.
            /// </summary>
            public static void RunAction(TimeSpan delay, Action<float> step, Action completed)
            {
                step(0);
                Dispatcher.BeginInvoke(completed, (int)delay.TotalMilliseconds);
            }
        }

        /// <summary>
        /// The notice of features limited in live mode; the desktop shows none.
        /// </summary>
        class LimitedFeatureInfo
        {
            public void SetLicensed(bool licensed)
            {
            }

            public void InitRbase(string key)
            {
            }
        }
    }
}
