using System.Linq;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Moving through the pages on the window container's stack: forwards to a new page, back to
    /// the one before, or back to the first.
    /// </summary>
    public static class AlvatecNavigator
    {
        public static void NavigateForwards(PageBase page)
        {
            WindowContainer.Instance.Navigate(page);
        }

        public static void PushModalPage(PageBase page)
        {
            WindowContainer.Instance.Navigate(page);
        }

        public static void NavigateBackwards()
        {
            WindowContainer.Instance.GoBack();
        }

        public static void Reset()
        {
            WindowContainer.Instance.GoBack(WindowContainer.Instance.Pages.Last().GetType());
        }
    }
}
