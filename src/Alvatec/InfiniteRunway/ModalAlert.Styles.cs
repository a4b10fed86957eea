using System;
using Alvatec.InfiniteRunway.Resources;

namespace Alvatec.InfiniteRunway
{
    public enum AlertStyle
    {
        Ok,
        OkCancel
    }

    /// <summary>
    /// An alert shown as it is made, under the generic title: its text (a text key, or the text
    /// itself) with the style's buttons. ShowModal shows one with its own title.
    /// </summary>
    partial class ModalAlert
    {
        public enum Types
        {
            SimpleOkButton,
            OkCancelButtons
        }

        public enum ModalButtons
        {
            Ok,
            OkCancel
        }

        public ModalAlert()
        {
        }

        public ModalAlert(AlertStyle style, string message, Action<ModalAlertResult> completed)
        {
            Show(AppResources.Global_Message, PageBase.Localizer.Instance.GetString(message), AppResources.Global_Ok, style == AlertStyle.OkCancel ? AppResources.Global_Cancel : null, completed);
        }

        /// <summary>
        /// An alert under its own title (drawn in the theme's colours, whatever colour is asked).
        /// </summary>
        public ModalAlert(string title, Microsoft.Xna.Framework.Color color, string message, ModalButtons buttons = ModalButtons.Ok, Action<ModalAlertResult> completed = null)
        {
            Show(title, message, AppResources.Global_Ok, buttons == ModalButtons.OkCancel ? AppResources.Global_Cancel : null, completed ?? (result => { }));
        }

        public static void ShowModal(Types type, string titleText, string messageText, Action<ModalAlertResult> completed)
        {
            Show(titleText, messageText, AppResources.Global_Ok, type == Types.OkCancelButtons ? AppResources.Global_Cancel : null, completed);
        }
    }
}
