using System;
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// A page as the live pages write it: its layout named by file, loaded by Initialize, its
    /// controls found by id, work posted to the game's thread.
    /// </summary>
    public partial class PageBase
    {
        protected bool ignoreTranslation;
        protected string file;

        protected void Initialize()
        {
            LoadFromXaml("UI/" + file);
        }

        protected UIControl GetElementById(string id)
        {
            return resizeGrid.FindControl(id);
        }

        protected void InvokeOnMainThread(Action action)
        {
            Dispatcher.BeginInvoke(action);
        }
    }
}
