/*
 * Shows a summary of the player's last ATC session on a page loaded from XAML. The constructor
 * loads the layout, wires the OK button to navigate back, sets the localized titles, and puts a
 * please-wait text in the five value blocks. If the last ATC entity is an ATCEntity, it requests
 * that session's group summary and, when the call completes, fills the blocks with the returned
 * figures or with "-" on error. With no such entity the blocks show "-" at once. The value block
 * fields must be assigned before the request starts, because its callback writes to them.
 */
using System;
using Alvatec.InfiniteRunway.Resources;
using RenleLix.Cloud.Multiplayer.Shared;
using Alvatec.InfiniteRunway.Cloud;
using Alvatec.InfiniteRunway.ATC;
using ApiErrorCode = Alvatec.InfiniteRunway.ErrorCode;

namespace Alvatec.InfiniteRunway
{
    class ATCPageRating : PageBase
    {
        #region Private Fields

        TextBlock frequencyCountTextBlock;
        TextBlock totalTimeTextBlock;
        TextBlock operationsTextBlock;
        TextBlock reportsTextBlock;
        TextBlock totalOperationsTextBlock;

        /// <summary>
        /// Both reputation values start equal, read from the signed-in user's total XP when the
        /// page is constructed.
        /// </summary>
        float currentReputation = RenleLixCloudService.CurrentUserInfo.TotalXP;
        float targetReputation = RenleLixCloudService.CurrentUserInfo.TotalXP;

        #endregion

        #region Constructor

        public ATCPageRating()
        {
            // Dpi scaling applies only to this XAML load. The setting is then forced to
            // Resolution, whatever it was before.
            UIUtils.ScalingType = ScalingType.Dpi;
            LoadFromXaml("UI/Pages/ATCRatingPage.xaml");
            UIUtils.ScalingType = ScalingType.Resolution;

            // Close button.
            var okButton = UIManager.FindControl("okButton") as Button;
            UIUtils.SetButtonStyle(okButton);
            // Navigating back passes null as the argument.
            okButton.ButtonClicked += (a, b) =>
            {
                WindowContainer.Instance.GoBack(null);
            };

            string pleaseWait = Resources.AppResources.Global_PleaseWait;
            // Placeholder for every value block whenever no summary data is available.
            string noInfoText = "-";

            // Setup localization.
            (UIManager.FindControl("sessionSummaryTitle") as TextBlock).Text = AppResources.ATCRatingPage_Title;
            (UIManager.FindControl("frequencyCountTitleTextBlock") as TextBlock).Text = AppResources.ATCRatingPage_FrequencyCount;
            (UIManager.FindControl("totalTimeTitleTextBlock") as TextBlock).Text = AppResources.ATCRatingPage_TotalTime;
            (UIManager.FindControl("operationsTitleTextBlock") as TextBlock).Text = AppResources.ATCRatingPage_Operations;
            (UIManager.FindControl("reportsTitleTextBlock") as TextBlock).Text = AppResources.ATCRatingPage_Reports;
            (UIManager.FindControl("totalOperationsTitleTextBlock") as TextBlock).Text = AppResources.ATCRatingPage_TotalOperations;

            // Each value block starts with the please-wait text until the summary request
            // resolves.
            frequencyCountTextBlock = UIManager.FindControl("frequencyCountTextBlock") as TextBlock;
            frequencyCountTextBlock.Text = pleaseWait;
            totalTimeTextBlock = UIManager.FindControl("totalTimeTextBlock") as TextBlock;
            totalTimeTextBlock.Text = pleaseWait;
            operationsTextBlock = UIManager.FindControl("operationsTextBlock") as TextBlock;
            operationsTextBlock.Text = pleaseWait;
            reportsTextBlock = UIManager.FindControl("reportsTextBlock") as TextBlock;
            reportsTextBlock.Text = pleaseWait;
            totalOperationsTextBlock = UIManager.FindControl("totalOperationsTextBlock") as TextBlock;
            totalOperationsTextBlock.Text = pleaseWait;

            // The type test is also false when LastEntity is null, so that case takes the "-"
            // branch below.
            if (ATCManager.LastEntity is ATCEntity)
            {
                // The summary is keyed by the entity's ATCSessionID. The lambda runs after the
                // request finishes, not during the constructor.
                ApiCall.GetATCSessionGroupSummary((ATCManager.LastEntity as ATCEntity).ATCSessionID).ContinueWith((res) =>
                {
                    var result = res.Result;
                    // Any error code other than None blanks all five blocks together, so partial
                    // data is never shown.
                    if (result.ErrorCode == ApiErrorCode.None)
                    {
                        frequencyCountTextBlock.Text = string.Format("{0}", result.Data.FrequenciesCount);
                        // Total time is converted to display text by TimeUtils before formatting,
                        // unlike the other counts.
                        totalTimeTextBlock.Text = string.Format("{0}", TimeUtils.GetTimeString(result.Data.TotalTime));
                        operationsTextBlock.Text = string.Format("{0}", result.Data.Operations);
                        reportsTextBlock.Text = string.Format("{0}", result.Data.Reports);
                        totalOperationsTextBlock.Text = string.Format("{0}", result.Data.TotalOperations);
                    }
                    else
                    {
                        frequencyCountTextBlock.Text = noInfoText;
                        totalTimeTextBlock.Text = noInfoText;
                        operationsTextBlock.Text = noInfoText;
                        reportsTextBlock.Text = noInfoText;
                        totalOperationsTextBlock.Text = noInfoText;
                    }
                });
            }
            else
            {
                frequencyCountTextBlock.Text = noInfoText;
                totalTimeTextBlock.Text = noInfoText;
                operationsTextBlock.Text = noInfoText;
                reportsTextBlock.Text = noInfoText;
                totalOperationsTextBlock.Text = noInfoText;
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Closes the dialog on whichever page is current at click time, not necessarily this one.
        /// </summary>
        void control_Clicked(object sender, EventArgs e)
        {
            WindowContainer.Instance.CurrentPage.UIManager.CloseDialog();
        }

        #endregion


        #region Overridden Methods

        /// <summary>
        /// Only forwards the frame delta to the base page.
        /// </summary>
        public override void Udpate(float dt)
        {
            base.Udpate(dt);
        }

        #endregion
    }
}
