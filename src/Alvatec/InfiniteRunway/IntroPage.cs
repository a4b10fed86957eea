/*
 * Builds the main menu page and routes each menu choice to a new page. A four-column, two-row grid
 * inside the resize grid holds the mode, replay, logbook, settings and help buttons. Most of them
 * are made by one helper that styles, wires and places a button. The social buttons come from the
 * social media manager's network list and are placed by network name. The menu click handlers go
 * through one navigation helper that hands a freshly built page to the window container.
 */
using System;
using Alvatec.Framework;
using Alvatec.InfiniteRunway;

using Microsoft.Xna.Framework;


namespace Alvatec.InfiniteRunway
{
    public class IntroPage : PageBase
    {
        Button soloButton;
        Button multiplayerButton;
        Button atcButton;
        Button logbookButton;
        Button settingsButton;
        Button helpButton;
        Button socialOneButton;
        Button socialTwoButton;
        Button socialThreeButton;
        Button socialFourButton;

        Button replaysButton;

        Grid menuGrid;

        public IntroPage() : base()
        {
            // Created first because InitializeOptionButtons styles and places this button rather
            // than building it.
            replaysButton = new Button();

            // Must run before PrepareFlightModeButtons: it creates menuGrid, which AddMenuButton
            // adds every button to.
            InitializeOptionButtons();
            PrepareFlightModeButtons();
            InitializeSocialButtons();

            // The replay handler is attached here since this button is not made through
            // AddMenuButton, which wires the others.
            replaysButton.ButtonClicked += replay_ButtonClicked;
        }

        public override void OnNavigatedTo()
        {
            base.OnNavigatedTo();
        }

        void PrepareFlightModeButtons()
        {
            soloButton = AddMenuButton("soloButton", "Solo", 0, 0, soloTextBlock_ButtonClicked);
            multiplayerButton = AddMenuButton("multiplayerButton", "Multiplayer", 1, 0, multiplayerTextBlock_ButtonClicked);
            atcButton = AddMenuButton("atcButton", "ATC", 2, 0, atcTextBlock_ButtonClicked);
        }

        void UpdateFlightModeButtons()
        {
        }

        /// <summary>
        /// The menu is a grid of four columns in the middle of the page: the flight modes and the
        /// replays on the first row, the logbook, settings and help on the second.
        /// </summary>
        private void InitializeOptionButtons()
        {
            // Called before resizeGrid is used below to hold the menu grid.
            InitializeResizeGrid();
            menuGrid = new Grid();
            // All four insets are scaled for the current DPI.
            menuGrid.Margin = new Margin(UIUtils.ScaleForCurrentDPI(80), UIUtils.ScaleForCurrentDPI(180), UIUtils.ScaleForCurrentDPI(80), UIUtils.ScaleForCurrentDPI(120));
            // Every column and every row has the same size value, so the cells are sized alike.
            menuGrid.ColumnSizes = new double[] { -1, -1, -1, -1 };
            menuGrid.RowSizes = new double[] { -1, -1 };
            resizeGrid.AddChild(menuGrid);

            logbookButton = AddMenuButton("logbookButton", "Logbook", 0, 1, logbook_ButtonClicked);
            settingsButton = AddMenuButton("settingsButton", "Settings", 1, 1, settings_ButtonClicked);
            helpButton = AddMenuButton("helpButton", "Help", 2, 1, help_ButtonClicked);

            // Same name, text, background and margin setup that AddMenuButton gives the others,
            // placed in the last column of the first row.
            replaysButton.Name = "replaysButton";
            replaysButton.Text = "Replays";
            replaysButton.ShowBackground = true;
            replaysButton.Margin = new Margin(UIUtils.ScaleForCurrentDPI(8));
            menuGrid.AddChild(3, 0, replaysButton);
        }

        /// <summary>
        /// Arguments run column then row: Settings at (1, 1) lands in the second column of the
        /// second row. Each caller keeps the returned button in a field.
        /// </summary>
        private Button AddMenuButton(string name, string text, int column, int row, EventHandler clicked)
        {
            var button = new Button();
            button.Name = name;
            button.Text = text;
            button.ShowBackground = true;
            button.Margin = new Margin(UIUtils.ScaleForCurrentDPI(8));
            button.ButtonClicked += clicked;
            menuGrid.AddChild(column, row, button);
            return button;
        }

        private void replay_ButtonClicked(object sender, EventArgs e)
        {
            NavigateToPage(new ReplayMenuPage());
        }

        public override void Udpate(float dt)
        {
        }

        void InitializeSocialButtons()
        {
            // Buttons are made in the order the manager lists its networks, which decides which
            // other network takes the third and which the fourth slot.
            foreach (SocialMediaManager.SocialNetwork socialNetwork in SocialMediaManager.Instance.SocialNetworks)
            {
                Button button = new Button();

                // The foreach variable is fresh each pass, so each button calls Activity on its
                // own network.
                button.ButtonClicked += delegate (object a, EventArgs b)
                {
                    socialNetwork.Activity();
                };

                if (socialNetwork.Icon != null) button.ImageName = socialNetwork.Icon;

                // Image names come from the network name: "yt" gives UI/Buttons/menubtn_social_yt,
                // with _pressed appended for the pressed image.
                button.ImageName = @"UI/Buttons/menubtn_social_" + socialNetwork.Name;
                button.PressedImageName = @"UI/Buttons/menubtn_social_" + socialNetwork.Name + "_pressed";

                button.Opacity = Opacities.ButtonMainMenu;
                button.TextBlock.Padding.Top = 10;
                button.TextBlock.Redraw();

                // Every social button gets the same long-press handler, whatever its network.
                button.LongPress += TwitterButton_LongPress;

                // "tw" and "yt" take the first two slots at fixed positions; any other network
                // fills the third slot, then the fourth, and only the third gets a position and
                // text. A fifth or later network still gets a button, but no field keeps it.
                if (socialNetwork.Name == "tw")
                {

                    socialOneButton = button;

                    button.Position = new Vector2(5f, 252f);
                    button.Text = "Flight of the\nWeek";
                }
                else if (socialNetwork.Name == "yt")
                {
                    socialTwoButton = button;
                    button.Position = new Vector2(5f, 369f);
                    button.Text = "Developer\nYouTube";
                }
                else if (socialThreeButton == null)
                {
                    socialThreeButton = button;
                    button.Position = new Vector2(177f, 487f);
                    button.Text = "Track My IF\nFlights";
                }
                else if (socialFourButton == null)
                {
                    socialFourButton = button;
                }
            }
        }

        private void TwitterButton_LongPress(object sender, TouchActionEventArgs e)
        {
        }

        /// <summary>
        /// Each call passes a newly built page, so returning and choosing the same item again gives
        /// a fresh page rather than the earlier one.
        /// </summary>
        private void NavigateToPage(PageBase page)
        {
            WindowContainer.Instance.Navigate(page);
        }

        private void atcTextBlock_ButtonClicked(object sender, EventArgs e)
        {
            NavigateToPage(new ATCMenuPage());
        }

        private void multiplayerTextBlock_ButtonClicked(object sender, EventArgs e)
        {
            NavigateToPage(new MultiplayerMenuPage());
        }

        private void soloTextBlock_ButtonClicked(object sender, EventArgs e)
        {
            // Solo opens the generic menu page with its XML layout and the world map play mode.
            NavigateToPage(new MenuPageBase("UI/Pages/MenuPage.xml", PlayMode.WorldMap));
        }

        private void logbook_ButtonClicked(object sender, EventArgs e)
        {
            NavigateToPage(new LogbookPage());
        }

        private void settings_ButtonClicked(object sender, EventArgs e)
        {
            NavigateToPage(new SettingsPage(0));
        }

        /// <summary>
        /// Help shows how the controls are laid out.
        /// </summary>
        private void help_ButtonClicked(object sender, EventArgs e)
        {
            NavigateToPage(new ControllerLayoutPage());
        }
    }
}
