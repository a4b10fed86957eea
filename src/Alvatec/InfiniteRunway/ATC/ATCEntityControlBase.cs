namespace Alvatec.InfiniteRunway.ATC
{
    /// <summary>
    /// A controller position's tab on the controller's page: its facility's id and entity, the
    /// frequencies it works and the mistakes counted on it.
    /// </summary>
    public class ATCEntityControlBase : Grid
    {
        public string ID { get; protected set; }

        public WorldEntity WorldEntity { get; protected set; }

        public FrequencyInfo[] FrequencyInfos { get; protected set; } = new FrequencyInfo[0];

        public int ErrorCount { get; set; }

        public ATCEntityControlBase()
        {
        }

        /// <summary>
        /// The tab of the facility on the frequency; its page is laid out by LoadPageUI.
        /// </summary>
        public ATCEntityControlBase(Frequency frequency)
        {
            ID = frequency.ID;
            LoadPageUI();
        }

        protected virtual void LoadPageUI()
        {
        }

        protected virtual void ShowWeatherReport()
        {
        }
    }
}
