using System;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// The time of day the flight goes to: a slider over the hours of the day given (DateTime);
    /// Apply hands the time chosen to AppliedHandler.
    /// </summary>
    public class SelectGameTime : PageBase
    {
        private readonly Slider hourSlider = new Slider { Minimum = 0, Maximum = 24 };

        public DateTime DateTime { get; set; }

        public Action<DateTime> AppliedHandler { get; set; }

        public SelectGameTime()
        {
            Orientation = Orientation.Vertical;
            Control = hourSlider;
            var applyButton = new Button { Text = "Apply" };
            applyButton.ButtonClicked += (s, e) => AppliedHandler(DateTime.Date.AddHours(hourSlider.Value));
            Footer.Control = applyButton;
        }

        public override void OnNavigatedTo()
        {
            base.OnNavigatedTo();
            hourSlider.Value = (float)DateTime.TimeOfDay.TotalHours;
        }
    }
}
