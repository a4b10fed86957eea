/*
 * A Grid for one runway's ATIS settings. It is built from a RunwayATISSelection, an
 * ATCAirportDefinition and a landing flag. It holds check boxes for ILS, GPS, visual, departing
 * and landing, plus a name label and a wind text block. Heading, WeatherReport, WeatherDataPoint
 * and RunwayInfo are write-only inputs, and magneticDeviation and heading are kept as floats
 * alongside the weather fields declared near Render.
 */
namespace Alvatec.InfiniteRunway
{
    using Alvatec.Framework;
    using Alvatec.InfiniteRunway.ATC;
    using Alvatec.InfiniteRunway.Cloud;

    class ATISRunwaySelectorControl : Grid
    {
        private TextBlock windInfoTextBlock;
        private CheckBox ilsCheckBox;
        private CheckBox gpsCheckBox;
        private CheckBox visualCheckBox;
        private CheckBox departingCheckbox;
        private CheckBox landingCheckbox;
        private TextBlock nameTextBlock;
        private float magneticDeviation;
        private RunwayATISSelection runwayInfo;
        private ATCAirportDefinition airport;
        private CheckBox button;
        private bool isLanding;
        private float heading;

        public float Heading
        {
            set
            {
            }
        }
        public WeatherReport WeatherReport
        {
            set
            {
            }
        }

        internal RunwayATISSelection RunwayInfo
        {
            set
            {
            }
        }
        public WeatherDataPoint WeatherDataPoint
        {
            set
            {
            }
        }

        public ATISRunwaySelectorControl(RunwayATISSelection runwayInfo, ATCAirportDefinition airport, bool isLanding)
        {
        }

        public override void Update(float p)
        {
        }
        private WeatherDataPoint weatherDataPoint;
        private WeatherReport weatherReport;
        public override void Render(RenderingContext context)
        {

        }
    }
}
