using System;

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
        /// Asks for a text, starting from the one given; an empty answer is refused with badLengthText.
        /// </summary>
        public static void MultilineInputBox(PageBase page, string text, string prompt, string title, Action<InputBoxResult> completed, string badLengthText = null)
        {
            InputDialog.BeginShowKeyboardInput(title, prompt, text, result =>
            {
                string answer = InputDialog.EndShowKeyboardInput(result);
                if (string.IsNullOrEmpty(answer))
                    Show(badLengthText);
                else
                    completed(new InputBoxResult { Ok = true, Text = answer });
            }, null, false);
        }
    }
}
