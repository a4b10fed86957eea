// Stands in for the iOS host view: its UI-thread calls run on the game's Dispatcher.
using System;

namespace Alvatec.InfiniteRunway
{
    public class MainRunwayView
    {
        public static MainRunwayView Instance { get; } = new MainRunwayView();
        public static object whenGetFocus;

        public void RunOnUIThread(Action action) => Dispatcher.BeginInvoke(action);
        public void CallOnUpdate(Action action) => Dispatcher.BeginInvoke(action);
        public void ShowSpinner() { }
    }
}
