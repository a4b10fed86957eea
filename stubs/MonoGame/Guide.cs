// Stands in for XNA's message box (Microsoft.Xna.Framework.GamerServices.Guide), which MonoGame lacks: it shows the game's ModalAlert.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Alvatec.InfiniteRunway;

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum MessageBoxIcon
    {
        None,
        Error,
        Warning,
        Alert
    }

    public static class Guide
    {
        /// <summary>
        /// The first button is the alert's main action, a second its secondary one; the result is the button's index.
        /// </summary>
        public static IAsyncResult BeginShowMessageBox(string title, string text, IEnumerable<string> buttons, int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            var names = buttons.ToArray();
            var completion = new TaskCompletionSource<int?>(state);
            ModalAlert.Show(title, text, names[0], names.Length > 1 ? names[1] : null, true, result =>
            {
                completion.SetResult((int)result);
                callback?.Invoke(completion.Task);
            });
            return completion.Task;
        }

        public static int? EndShowMessageBox(IAsyncResult result)
        {
            return ((Task<int?>)result).Result;
        }
    }
}
