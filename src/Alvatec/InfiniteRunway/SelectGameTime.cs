using System;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// The flight's time page: the game time's hour of day on a slider from midnight to midnight;
    /// OK hands the day at the hour picked to AppliedHandler, back leaves the time as it was.
    /// </summary>
    public class SelectGameTime : PageBase
    {
        private readonly Slider timeSlider;
        private readonly TextBlock timeTextBlock;
        private DateTime dateTime;

        public DateTime DateTime
        {
            get { return dateTime; }
            set
            {
                dateTime = value;
                timeSlider.Value = (float)value.TimeOfDay.TotalHours;
                ShowTime();
            }
        }

        public Action<DateTime> AppliedHandler { get; set; }

        public SelectGameTime()
        {
            Load("UI/Pages/SelectGameTime.xml");

            timeTextBlock = FindElement<TextBlock>("timeTextBlock");
            timeSlider = FindElement<Slider>("timeSlider");
            timeSlider.Minimum = 0;
            timeSlider.Maximum = 24;
            timeSlider.SliderPositionChanged += (s, e) =>
            {
                dateTime = dateTime.Date.AddHours(e.Value);
                ShowTime();
            };

            FindElement<Button>("okButton").ButtonClicked += (s, e) => AppliedHandler?.Invoke(dateTime);
            FindElement<Button>("backButton").ButtonClicked += (s, e) => OnBackClicked();
        }

        private void ShowTime()
        {
            timeTextBlock.Text = dateTime.ToString("yyyy-MM-dd HH:mm");
        }
    }
}
