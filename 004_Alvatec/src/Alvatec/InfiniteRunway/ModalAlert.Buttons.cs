using System;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// An alert set up before it is shown: its title, text, Yes and No buttons and the callback
    /// that gets the answer (Yes is the main action).
    /// </summary>
    partial class ModalAlert
    {
        public enum ModalAlertButton
        {
            Yes,
            No
        }

        private string yesText, noText;

        public string Title { get; set; }

        public string Description { get; set; }

        public Action<ModalAlertResult> ResultCallback { get; set; }

        public void AddButton(ModalAlertButton button, string text)
        {
            if (button == ModalAlertButton.Yes)
                yesText = text;
            else
                noText = text;
        }

        public void Show()
        {
            Show(Title, Description, yesText, noText, ResultCallback);
        }
    }
}
