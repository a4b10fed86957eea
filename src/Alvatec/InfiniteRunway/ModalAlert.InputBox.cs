using System;
using System.Linq;
using Alvatec.InfiniteRunway.Resources;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
    partial class ModalAlert
    {
        public class InputBoxResult
        {
            public bool Ok { get; set; }
            public string Text { get; set; }
        }

        /// <summary>
        /// Asks for a text in an alert whose message is the text, starting from the one given and
        /// typed into from the keyboard; Ok answers it, and an empty answer is refused with
        /// badLengthText.
        /// </summary>
        public static void MultilineInputBox(PageBase page, string text, string prompt, string title, Action<InputBoxResult> completed, string badLengthText = null)
        {
            TextBlock entry = null;
            Show(title, text ?? string.Empty, AppResources.Global_Ok, AppResources.Global_Cancel, true, result =>
            {
                Game.DisableSimpleTextInput(entry, entry.Text);
                if (result != ModalAlertResult.MainAction)
                    return;
                if (string.IsNullOrEmpty(entry.Text))
                    Show(badLengthText);
                else
                    completed(new InputBoxResult { Ok = true, Text = entry.Text });
            });
            entry = (TextBlock)((ContainerControl)WindowContainer.Instance.CurrentPage.UIManager.Children.Last()).FindControl("message");
            entry.IsEditable = true;
            entry.SetFocus();
        }
    }
}
