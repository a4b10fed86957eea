// Stand-in for the customised MonoGame's text entry on Game (native edit box, simple text input): on the desktop the keys typed go into the text, Enter ends the entry, Escape takes it back.
using System;
using System.Text;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Xna.Framework
{
    public static class GameTextInput
    {
        private const string Shifted = ")!@#$%^&*(";
        private static readonly StringBuilder text = new StringBuilder();
        private static string original;
        private static Action<string> result;

        /// <summary>
        /// Whether an entry takes the keys now.
        /// </summary>
        public static bool IsActive { get; private set; }

        extension(Game)
        {
            /// <summary>
            /// Starts an entry of the text; result gets the text after each key and at the end.
            /// </summary>
            public static void GetNativeEditBoxResult(object owner, string title, string prefix, string value, Action<string> done)
            {
                Begin(value, done);
            }

            public static void EnableSimpleTextInput(object owner, string value)
            {
                Begin(value, null);
            }

            public static void DisableSimpleTextInput(object owner, string value)
            {
                IsActive = false;
                result = null;
            }

            public static void SetEditTextContent(object owner, string value)
            {
                text.Clear().Append(value);
            }

            public static void GetEditTextContent(Action<KeyboardState> read)
            {
                read(Keyboard.GetState());
            }
        }

        private static void Begin(string value, Action<string> done)
        {
            original = value ?? string.Empty;
            text.Clear().Append(original);
            result = done;
            IsActive = true;
        }

        /// <summary>
        /// One key going down: letters, digits, space and punctuation are typed (shifted as on a
        /// US keyboard), Back removes the last character.
        /// </summary>
        public static void KeyPressed(Keys key, bool shift)
        {
            if (!IsActive)
                return;
            if (key == Keys.Enter || key == Keys.Escape)
            {
                if (key == Keys.Escape)
                    text.Clear().Append(original);
                IsActive = false;
            }
            else if (key == Keys.Back && text.Length > 0)
                text.Length--;
            else if (key >= Keys.A && key <= Keys.Z)
                text.Append((char)((shift ? 'A' : 'a') + (key - Keys.A)));
            else if (key >= Keys.D0 && key <= Keys.D9)
                text.Append(shift ? Shifted[key - Keys.D0] : (char)('0' + (key - Keys.D0)));
            else if (key >= Keys.NumPad0 && key <= Keys.NumPad9)
                text.Append((char)('0' + (key - Keys.NumPad0)));
            else if (key == Keys.Space)
                text.Append(' ');
            else if (key == Keys.OemPeriod || key == Keys.Decimal)
                text.Append('.');
            else if (key == Keys.OemComma)
                text.Append(',');
            else if (key == Keys.OemMinus || key == Keys.Subtract)
                text.Append(shift ? '_' : '-');
            else if (key == Keys.OemPlus)
                text.Append(shift ? '+' : '=');
            else if (key == Keys.OemQuestion || key == Keys.Divide)
                text.Append(shift ? '?' : '/');
            else
                return;
            result?.Invoke(text.ToString());
            if (!IsActive)
                result = null;
        }
    }
}
