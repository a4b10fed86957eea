/*
 * A page control built on ATCEntityControlBase for one frequency. When an active-ATC list arrives,
 * the control keeps a cloned copy if it holds none yet, or if the new list reports more active ATC
 * than its copy has frequencies. It then queues AddFrequencies through Dispatcher.BeginInvoke
 * rather than calling it inside the event handler. Each Update refreshes the information
 * drop-down's overlay label from World.CurrentATISInfo before the base update runs.
 */
namespace Alvatec.InfiniteRunway
{
    using Alvatec.Framework;
    using System;
    using System.Collections.Generic;
    using System.Text;
    using Alvatec.InfiniteRunway.ATC;
    using Alvatec.InfiniteRunway.Core;
    using System.Diagnostics;
    using System.Net.Http;
    using Alvatec.InfiniteRunway.UI;

    public class ATCEntityControlATIS : ATCEntityControlBase
    {
        private ContextMenuEx informationContextMenu;
        private Dictionary<string, string> informationLetters;
        private List<RunwayATISSelection> runways;
        private ATISRemarks remarkList;
        private ATISInformation atisInformation;
        private Stopwatch AtisStopwatch;
        private TextBlock atisMsgTextBlock;
        private Grid atisLayoutGrid;
        private Button informationDropDown;
        private FlowLayoutControl frequenciesList;
        private TextBlock noMultipleFrequenciesTextBlock;
        private FlowLayoutControl runwayList;
        private TextBlock windsTextBlock;
        private FlowLayoutControl remarksItemsList;
        private Button publishButton;
        private FlowLayoutControl notamsItemsList;
        private FlowLayoutControl proceduresList;
        private string textMessage;
        private string synthMessage;
        /// <summary>
        /// The last accepted active-ATC list. It stays null until the first list arrives, and that
        /// first list is always accepted.
        /// </summary>
        private ActiveATCList2 currentFacilities;

        public ATCEntityControlATIS(Frequency frequency) : base(frequency)
        {
        }
        protected override void LoadPageUI()
        {

        }
        private void World_ActiveATCListReceived(object sender, ActiveATCListEventArgs e)
        {
            // Only growth replaces the copy. For example, while holding 3 frequencies, an event
            // with ActiveATCCount 3 is ignored and one with 4 is taken.
            if (currentFacilities == null || e.ActiveATCCount > currentFacilities.Frequencies.Length)
            {
                // The event's list is cloned rather than kept by reference.
                this.currentFacilities = (ATC.ActiveATCList2)e.List.Clone();
                Dispatcher.BeginInvoke(() =>
                {
                    AddFrequencies();
                });
            }
        }

        private void PublishButton_ButtonClicked(object sender, EventArgs e)
        {
        }
        private static void AppendRunwayInfo(StringBuilder builder, RunwayATISSelection[] landingRunways, RunwayATISSelection[] departingRunways, bool synthesizable)
        {

        }

        protected override void ShowWeatherReport()
        {

        }

        private void AddRunways()
        {

        }
        private void InformationContextMenu_ItemClicked(object sender, EventArgs e)
        {

        }

        private void InformationDropDown_ButtonClicked(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// This property is static with a private setter, so one value is shared by every instance
        /// and only this class assigns it.
        /// </summary>
        public static ATISMessage AtisMessage
        {
            get;
            private set;
        }
        public override void Update(float p)
        {
            // Both null checks are needed because the drop-down may not be built yet and World may
            // have no current ATIS info. In either case the label keeps its previous text.
            if (informationDropDown != null && World.CurrentATISInfo != null)
            {
                informationDropDown.OverlayText = $"Information: {World.CurrentATISInfo}";
            }
            base.Update(p);
        }
        private void AddProcedures()
        {

        }

        private void AddFrequencies()
        {

        }
    }
}
