using System;
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Resources;
using Alvatec.InfiniteRunway.UI;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// The contents of the settings tabs: the account, the general options and the sound volumes;
    /// the live and the graphics options; the input options.
    /// </summary>
    public partial class SettingsPage
    {
        private UIControl SetupGeneralPage()
        {
            var settings = ApplicationSettings.Instance;
            userAccountControl = new UserAccountControl() { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch };
            generalOptionsPropertyGrid = new PropertyGrid() { Category = "General", SelectedObject = settings };
            generalOptionsPropertyGrid.CanAddEnumItem += propertyGrid_CanAddEnumItem;
            // Each slider writes its value to the setting named by its Label.
            airplaneSoundsSlider = new Slider() { DataContext = settings, Label = "GeneralVolume", Text = "Airplane sounds", Minimum = 0, Maximum = 1, Value = settings.GeneralVolume };
            atcSoundsSlider = new Slider() { DataContext = settings, Label = "TextToSpeechVolume", Text = "ATC sounds", Minimum = 0, Maximum = 1, Value = settings.TextToSpeechVolume };

            // The account list is as high as its five rows; the options scroll below it.
            var grid = new Grid() { RowSizes = new double[] { UIUtils.ScaleForCurrentDPI(400), -1, 60, 60 } };
            grid.AddChild(0, 0, userAccountControl);
            grid.AddChild(0, 1, generalOptionsPropertyGrid);
            grid.AddChild(0, 2, airplaneSoundsSlider);
            grid.AddChild(0, 3, atcSoundsSlider);
            return grid;
        }

        private UIControl LiveOptions()
        {
            return OptionsGrid("Live", LiveOptionsPropertyGrid_AddingItem);
        }

        /// <summary>
        /// A property grid of the settings in the given category.
        /// </summary>
        private UIControl OptionsGrid(string category, EventHandler<PropertyGridItemEventArgs> addingItem)
        {
            var grid = new PropertyGrid();
            grid.AddingItem += addingItem;
            grid.CanAddEnumItem += propertyGrid_CanAddEnumItem;
            grid.Category = category;
            grid.SelectedObject = ApplicationSettings.Instance;
            return grid;
        }

        private UIControl SetupControlsPage()
        {
            useNetworkJoystickButton = new Button() { Text = AppResources.Settings_Controls_UseNetworkJoystick, ShowBackground = true };
            useNetworkJoystickButton.ButtonClicked += (sender, e) => WindowContainer.Instance.Navigate(new ControllerLayoutPage());
            var grid = new Grid() { RowSizes = new double[] { 40, -1 } };
            grid.AddChild(0, 0, useNetworkJoystickButton);
            return grid;
        }

        /// <summary>
        /// The desktop build renders the scenery itself, so its graphics options always apply.
        /// </summary>
        private bool AdvancedOptions()
        {
            return true;
        }

        private UIControl SetupAdvanced()
        {
            return OptionsGrid("Advanced", advancedOptionsPropertyGrid_AddingItem);
        }

        /// <summary>
        /// On showing or resuming, the sliders take the volumes the settings hold now.
        /// </summary>
        private void Application_ResumingGameHandler()
        {
            if (airplaneSoundsSlider == null)
                return;
            airplaneSoundsSlider.Value = ApplicationSettings.Instance.GeneralVolume;
            atcSoundsSlider.Value = ApplicationSettings.Instance.TextToSpeechVolume;
        }

        /// <summary>
        /// The network tab: the network joystick is set up on the controller layout page.
        /// </summary>
        private static class NetworkControls
        {
            public static UIControl SetupNetworkControls()
            {
                var button = new Button() { Text = AppResources.Settings_Controls, ShowBackground = true };
                button.ButtonClicked += (sender, e) => WindowContainer.Instance.Navigate(new ControllerLayoutPage());
                var grid = new Grid() { RowSizes = new double[] { 40, -1 } };
                grid.AddChild(0, 0, button);
                return grid;
            }
        }
    }
}
