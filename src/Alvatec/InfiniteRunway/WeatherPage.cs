/*
 * Shows the run situation's weather and lets the user change visibility with a slider. The
 * constructor loads the layout and moves ButtonsGrid into the scroll view. Each visit calls
 * InitializeUI, which sets the slider range and value and attaches the handlers once. Udpate then
 * refreshes the visibility, rain and temperature readouts every frame. Dragging the slider writes
 * the new visibility into the run situation's weather at once, and lifting the finger rebuilds the
 * atmosphere a single time for the whole drag.
 */
#define UI_ENABLED
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;
using Alvatec.InfiniteRunway.UI;
using Alvatec.InfiniteRunway.Weather;
using Microsoft.Xna.Framework;
using System;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Weather page: visibility slider plus visibility, rain and temperature readouts, refreshed
    /// every frame.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class WeatherPage : PageBase
    {
        /// <summary>
        /// Read from the core when the page is built; UpdateData takes visibility, rain and
        /// temperature from it, while the Custom/Auto flag always comes from the run situation.
        /// </summary>
        private Situation situation = InfiniteRunwayCore.Instance.RunSituation;
        private Slider visibilitySlider;
        private bool shouldUpdateAtmosphere;

        public Situation Situation { set { situation = value; } }

        public WeatherPage()
        {
            LoadFromXaml("Xaml/WeatherPage.xaml");

            var scrollView = resizeGrid.Get<ScrollViewer>("ScrollView");
            scrollView.OverlayButton = resizeGrid.Get<OverlayButton>("BackButton");

            // Gives the scroll view a new content grid using the same layout and moves ButtonsGrid
            // into it, so the buttons scroll with the content.
            var grid = new Grid();
            grid.Layout = scrollView.Content.Layout;
            scrollView.Content = grid;
            grid.Add(resizeGrid.Get<Grid>("ButtonsGrid"));
            // The grid is removed from resizeGrid by name after being added to the scroll view, so
            // it is not in both places at once.
            resizeGrid.Children.RemoveAll(x => x.Name == "ButtonsGrid");
        }

        private void InitializeUI()
        {
            var stack = resizeGrid.Get<Grid>("PanelStack");
            var visibilityTextBlock = stack.Get<TextBlock>("VisibilityTextBlock");
            visibilitySlider = stack.Get<Slider>("VisibilitySlider");
            // Set up again on every visit: the handlers are removed first so that each is there once.
            visibilitySlider.SliderPositionChanged -= visibilitySlider_SliderPositionChanged;
            visibilitySlider.SliderPositionChanged += visibilitySlider_SliderPositionChanged;
            visibilitySlider.FingerReleased -= visibilitySlider_FingerReleased;
            visibilitySlider.FingerReleased += visibilitySlider_FingerReleased;
            shouldUpdateAtmosphere = false;

            var maxVisibility = InfiniteRunwayCore.Instance.RunSituation.Weather.MaximumVisibility;
            var visibility = InfiniteRunwayCore.Instance.RunSituation.Weather.Visibility;
            var minVis = maxVisibility / Distance.MeterPerStatuteMile;
            var maxVis = visibility / Distance.MeterPerStatuteMile;
            visibilitySlider.Minimum = 0;
            // The slider works in meters from 0 to the weather's maximum visibility; the label
            // converts to statute miles.
            visibilitySlider.Maximum = (float)maxVisibility;
            // The slider starts at the current visibility; the label uses the format 0.##, so 2.5
            // mi shows as "2.5" and 3 mi as "3".
            visibilitySlider.Value = (float)visibility;
            visibilityTextBlock.Text = string.Format("Visibility: {0:0.##} mi", visibility / Distance.MeterPerStatuteMile);

            // The ATIS button is wired the same way, removed and then added, so repeat visits
            // still leave one handler; each click opens a new AtisPage.
            stack.Get<OverlayButton>("ATISDataButton").ButtonClicked -= atisDataButton_ButtonClicked;
            stack.Get<OverlayButton>("ATISDataButton").ButtonClicked += atisDataButton_ButtonClicked;
        }

        void atisDataButton_ButtonClicked(object sender, EventArgs e)
        {
            UIManager.AddPage(new AtisPage());
        }

        private void UpdateData()
        {
            // The run situation's weather, unless the Situation property names another.
            var weather = situation.Weather;

            var runSituation = InfiniteRunwayCore.Instance.RunSituation;

            var visibility = situation.Weather.Visibility;
            var visText = string.Format("{0:0.##} mi", visibility / Distance.MeterPerStatuteMile);
            // The Custom or Auto suffix comes from the run situation's flag, even when another
            // situation's visibility is shown.
            if (runSituation.Weather.UseCustomVisibility)
                visText += " (Custom)";
            else
                visText += " (Auto)";
            resizeGrid.Get<TextBlock>("VisibilityValueTextBlock").Text = visText;

			// An unlisted visibility type makes GetImageNameFromType throw, and that happens on
			// every frame that calls this method.
			var imageName = GetImageNameFromType(weather.VisibilityType);
            resizeGrid.Get<UIControl>("VisibilityImage").BackgroundImage = UIManager.GetImage ("Images/Weather/" + imageName);

            var rainIntensity = weather.RainIntensity;
            // Intensities within 0.1 of zero show as Dry; otherwise e.g. 0.35 shows as 35%.
            if (Math.Abs(rainIntensity - 0) < 0.1)
                resizeGrid.Get<TextBlock>("RainValueTextBlock").Text = "Dry";
            else
                resizeGrid.Get<TextBlock>("RainValueTextBlock").Text
                    = string.Format("{0}%", (int)(rainIntensity * 100));

            // The stored setting is cast to the unit enum; the converted temperature is rounded to
            // a whole number, e.g. 21.6 shows as 22.
            TemperatureUnit unitType = (TemperatureUnit)Settings.Instance.TemperatureUnit;
            resizeGrid.Get<TextBlock>("TemperatureValueTextBlock").Text
                = Math.Round(Temperature.ConvertCelsius(weather.Temperature, unitType)) + "° " + Temperature.GetUnitName(unitType);
        }

		/// <summary>
		/// Maps a visibility type to its image name under Images/Weather; any type not listed
		/// throws.
		/// </summary>
		private string GetImageNameFromType(VisibilityTypes type)
		{
			switch (type)
			{
				case VisibilityTypes.Heavy_Rain:
					return "Heavy_Rain";
				case VisibilityTypes.Heavy_Snow:
					return "Heavy_Snow";
				case VisibilityTypes.Heavy_Snow_Blizzard:
					return "Heavy_Snow_Blizzard";
				case VisibilityTypes.Heavy_Snow_Blowing_Snow:
					return "Heavy_Snow_Blowing_Snow";
				case VisibilityTypes.Snow:
					return "Snow";
				case VisibilityTypes.Thunderstorm:
					return "Thunderstorm";
				case VisibilityTypes.Fog:
					return "Fog";
				case VisibilityTypes.Shallow_Fog:
					return "Shallow_Fog";
				case VisibilityTypes.Mist:
					return "Mist";
				case VisibilityTypes.Unlimited_Visibility:
					return "Unlimited_Visibility";
				default:
					throw new Exception("bug detected in " + ToString());
			}
		}

        /// <summary>
        /// Visibility is changed while dragging, but the atmosphere is only rebuilt once, when the
        /// finger is lifted.
        /// </summary>
        void visibilitySlider_SliderPositionChanged(object sender, SliderPositionChangedEventArgs e)
        {
            var stack = resizeGrid.Get<Grid>("PanelStack");
            var visibilityTextBlock = stack.Get<TextBlock>("VisibilityTextBlock");
            var runSituation = InfiniteRunwayCore.Instance.RunSituation;

            var value = e.Value;
            // Written straight into the run situation's weather, not into the page's situation
            // field, so the change is live while dragging.
            runSituation.Weather.Visibility = value;

            var miles = value / Distance.MeterPerStatuteMile;
            visibilityTextBlock.Text = string.Format("Visibility: {0:0.##} mi", miles);
			shouldUpdateAtmosphere = true;
        }

        void visibilitySlider_FingerReleased(object sender, EventArgs e)
        {
			// The flag is only set by a position change, so a tap that does not move the slider
			// does not rebuild the atmosphere.
			if (shouldUpdateAtmosphere)
            	InfiniteRunwayCore.Instance.RunSituation.Weather.UpdateAtmosphere();
            shouldUpdateAtmosphere = false;
        }

        #region Overloaded Methods
        public override void OnNavigatedTo()
        {
            base.OnNavigatedTo();
            // InitializeUI runs on every visit, so the slider range and value are reread from the
            // current weather each time the page shows.
            InitializeUI();
        }

        public override void Udpate(float dt)
        {
            base.Udpate(dt);
            // UpdateData runs after the base update on every frame, so the readouts follow weather
            // changes made elsewhere.
            UpdateData();
        }

        public override void Render(RenderingContext context)
        {
            base.Render(context);
        }
        #endregion
    }

}
