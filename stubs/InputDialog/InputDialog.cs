// Stand-in for the platform's keyboard input dialog (XNA Guide style): no dialog here, the entry ends at once with the text given.
using System;
using System.Threading.Tasks;

namespace Alvatec.InfiniteRunway
{
    public static class InputDialog
    {
        public static IAsyncResult BeginShowKeyboardInput(string title, string description, string defaultText, AsyncCallback callback, object state, bool usePasswordMode, object inputScope = null)
        {
            var completion = new TaskCompletionSource<string>(state);
            completion.SetResult(defaultText);
            callback?.Invoke(completion.Task);
            return completion.Task;
        }

        public static string EndShowKeyboardInput(IAsyncResult result)
        {
            return ((Task<string>)result).Result;
        }
    }
}
