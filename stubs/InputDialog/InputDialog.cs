// Stand-in for the platform's keyboard input dialog (XNA Guide style): no dialog here, the entry ends at once with the text given.
using System;
using System.Threading.Tasks;

namespace Alvatec.InfiniteRunway
{
    public static class InputDialog
    {
        public static IAsyncResult BeginShowKeyboardInput(string title, string description, string defaultText, AsyncCallback callback, object state, bool usePasswordMode, object inputScope = null)
        {
            var result = Task.FromResult(defaultText);
            var asyncResult = new TaskAsyncResult(result, state);
            callback?.Invoke(asyncResult);
            return asyncResult;
        }

        public static string EndShowKeyboardInput(IAsyncResult result)
        {
            return ((TaskAsyncResult)result).Text.Result;
        }

        private class TaskAsyncResult : IAsyncResult
        {
            public TaskAsyncResult(Task<string> text, object state) { Text = text; AsyncState = state; }
            public Task<string> Text { get; }
            public object AsyncState { get; }
            public System.Threading.WaitHandle AsyncWaitHandle { get { return ((IAsyncResult)Text).AsyncWaitHandle; } }
            public bool CompletedSynchronously { get { return true; } }
            public bool IsCompleted { get { return true; } }
        }
    }
}
