/*
 * Shows the settings on a TabControl that every constructor adds as Controls[0], with an about
 * button beside it that navigates to AboutPage. The constructors that take a tab index fill that
 * control in LoadPage with general, live, network and controls tabs, add a graphics tab when
 * AdvancedOptions returns true, and select the requested index. While the page is shown, each
 * finger release sets saveSettings, and the next Udpate writes the settings once. Product restore
 * callbacks, run on the main thread, navigate to a new SettingsPage opened at tab index 4.
 */
using Alvatec.Framework;
using Alvatec.Input;
using Alvatec.InfiniteRunway.Core;
using Alvatec.InfiniteRunway.Resources;
using Alvatec.InfiniteRunway.UI;
using Alvatec.InfiniteRunway.Utils;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace Alvatec.InfiniteRunway
{
    public partial class SettingsPage : PageBase
	{
		private Slider airplaneSoundsSlider;
        private Slider atcSoundsSlider;
        private Button useNetworkJoystickButton;

		private Button aboutButton;
		private UserAccountControl userAccountControl;
        private PropertyGrid generalOptionsPropertyGrid;
        private bool previousLog;
        private VoicePitchSteps currentPitchStep;

        public SettingsPage() : base()
        {
            this.AllowsModalInteraction = true;
            // Must stay the first control, since LoadPage finds it as Controls[0].
            Controls.Add(new TabControl());
            // The about button stands in the tab strip's free end.
            aboutButton = new Button() { Name = "aboutButton", Text = AppResources.Settings_About, ShowBackground = true, ImageGlyph = Theme.Glyphs.InfoCircle, HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Bottom, Width = 200, Height = 100 };
            aboutButton.ButtonClicked += about_ButtonClicked;
            Controls.Add(aboutButton);
        }

        /// <summary>
        /// While the page shows, each touch ends with the settings written, so a change is kept
        /// when the program ends.
        /// </summary>
        private bool saveSettings;

        private void Settings_FingerReleased(object sender, TouchActionEventArgs e)
        {
            // Only marks the request; the write happens in Udpate, on the frame after the release.
            saveSettings = true;
        }

        public SettingsPage(int tabIndex) : this()
        {
            // The parameterless constructor adds an empty tab control; only this path fills it.
            LoadPage(tabIndex);
        }

        /// <summary>
        /// The parts of the settings other pages open it at; each is shown on the tab of its index.
        /// </summary>
        public enum Sections
        {
            /// <summary>
            /// Cast to int, this value is 0, so it opens the first tab.
            /// </summary>
            Membership_ProDashboard
        }

        public SettingsPage(Sections section) : this((int)section)
        {
        }
		
        private void LoadPage(int tabIndex)
        {
            // Tabs get indices in the order they are added: general 0, live 1, network 2, controls
            // 3, and graphics 4 only when AdvancedOptions returns true.
            var tabControl = (TabControl)this.Controls[0];

            var tabItem = new TabItem();
            tabItem.IconWidth = 64;
            tabItem.IconHeight = 64;
            tabItem.StringID = "Lbl.General";
            tabControl.AddTab(AppResources.Settings_General, SetupGeneralPage());

            var tabItem2 = new TabItem();
            tabItem2.IconWidth = 64;
            tabItem2.IconHeight = 64;
            tabItem2.StringID = "Lbl.Live";
            tabControl.AddTab(AppResources.Settings_Multiplayer, LiveOptions());

            var tabItem5 = new TabItem();
            tabItem5.IconWidth = 64;
            tabItem5.IconHeight = 64;
            tabItem5.StringID = "Lbl.Network";
            tabControl.AddTab(AppResources.Settings_Controls_UseNetworkJoystick, NetworkControls.SetupNetworkControls());

            var tabItem3 = new TabItem();
            tabItem3.IconWidth = 64;
            tabItem3.IconHeight = 64;
            tabItem3.StringID = "Lbl.General";
            tabControl.AddTab(AppResources.Settings_Controls, SetupControlsPage());

            if (AdvancedOptions())
            {
                var tabItem4 = new TabItem();
                tabItem4.IconWidth = 64;
                tabItem4.IconHeight = 64;
                tabItem4.StringID = "Lbl.Advanced";
                tabControl.AddTab(AppResources.Settings_Graphics, SetupAdvanced());
            }

            // Set after every tab exists, so SetSelectedTab can make the chosen content visible.
            // An index with no tab leaves every content hidden.
            tabControl.SelectedTabIndex = tabIndex;

            Application_ResumingGameHandler();
        }

        private void about_ButtonClicked(object sender, EventArgs e)
        {
            WindowContainer.Instance.Navigate(new AboutPage());
        }

        private void propertyGrid_CanAddEnumItem(object sender, PropertyGridItemEventArgs e)
        {
            
        }
        
        /// <summary>
        /// Shows the settings again only once no restore tasks remain. The navigation runs on the
        /// main thread because this callback may arrive on another thread.
        /// </summary>
        private void Callback(IAsyncResult ar)
        {
            // The async state is expected to be the list of pending restore tasks.
            List<Task> restoreTasks = ar.AsyncState as List<Task>;

            if (restoreTasks.Count == 0)
            {
                InfiniteRunwayGame.Instance.RunOnMainThread(() =>
                {
                    var restored = AppData.CurrentAppData.GetRestoredProducts();
                    // Shows the settings again with the restored products in force.
                    WindowContainer.Instance.Navigate(new SettingsPage(4), true);
                });
            }
        }

        public override void OnNavigatedTo()
        {
            // Change the button on mac when switching
            this.Application_ResumingGameHandler();
            // Attached here and detached in OnNavigatedFrom, so releases save settings only while
            // this page is current.
            Alvatec.InfiniteRunway.UIManager.FingerReleased += Settings_FingerReleased;
        }

        public override void OnNavigatedFrom(PageBase nextPage)
        {
            Alvatec.InfiniteRunway.UIManager.FingerReleased -= Settings_FingerReleased;
        }

        private void LiveOptionsPropertyGrid_AddingItem(object sender, PropertyGridItemEventArgs e)
        {
            // The APIServer property is never shown, and the two velocity properties are hidden on
            // Mac.
            if (e.PropertyInfo.Name == "APIServer")
            {
                e.AllowAdd = false;
            }

            if (UIManager.IsMac && (e.PropertyName == "ForwardVelocity" || e.PropertyName == "VerticalVelocity"))
            {
                e.AllowAdd = false;
            }
        }

        private void advancedOptionsPropertyGrid_AddingItem(object sender, PropertyGridItemEventArgs e)
        {
   
        }

        private void ProductsRestoreComplete(object sender, RestoreTransactionEventArgs e)
        {
            // Runs on the main thread, as Callback does, before it touches app data and
            // navigation.
            InfiniteRunwayGame.Instance.RunOnMainThread(() =>
            {
                // Keeps only the entries equal to the product this event reports; the first match
                // is restored and the settings reopen at tab 4.
                var result = e.RestoredProducts.Where(i => i == e.ProductRestored);
                if (result.Count() > 0)
                {
                    AppData.CurrentAppData.RestoreProduct(result.FirstOrDefault());
                    var restored = AppData.CurrentAppData.GetRestoredProducts();
                    WindowContainer.Instance.Navigate(new SettingsPage(4), true);
                }
            });
        }

        public override void Render(RenderingContext context)
        {
            base.Render(context);
        }

        public override void Resize(int width, int height)
        {
            base.Resize(width, height);
        }

        public override void Udpate(float dt)
        {
            base.Udpate(dt);
            // After the page's controls took the touch.
            if (saveSettings)
            {
                // Cleared before saving, so several releases within one frame cause a single save.
                saveSettings = false;
                InfiniteRunwayGame.Instance.SaveSettings();
            }
        }
    }
}
