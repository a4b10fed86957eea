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
            No,
            Cancel
        }

        private string yesText, noText;

        public string Title { get; set; }

        public string Description { get; set; }

        public Action<ModalAlertResult> ResultCallback { get; set; }

        public string Instruction { get { return Title; } set { Title = value; } }

        public string Message { get { return Description; } set { Description = value; } }

        public string OKButtonText { set { yesText = value; } }

        public string CancelButtonText { set { noText = value; } }

        /// <summary>
        /// The alert's layout colours its buttons itself.
        /// </summary>
        public Microsoft.Xna.Framework.Color OKButtonColor { get; set; }

        public Microsoft.Xna.Framework.Color CancelButtonColor { get; set; }

        public void Show(Action<ModalAlertResult> resultCallback)
        {
            ResultCallback = resultCallback;
            Show();
        }

        /// <summary>
        /// Choices listed under the text; the alert shows its Yes and No buttons.
        /// </summary>
        public void AddButtons(System.Collections.Generic.List<string> choices)
        {
            Description += "\n" + string.Join("\n", choices);
        }

        public void AddButton(ModalAlertButton button, string text)
        {
            if (button == ModalAlertButton.Yes)
                yesText = text;
            else
                noText = text;
        }

        public void Show()
        {
            // With one button it is the main one.
            Show(Title, Description, yesText ?? noText, yesText == null ? null : noText, ResultCallback ?? (result => { }));
        }
    }
}
