/*
 * Exposes a callback URI field and an event for failed logins.
 */
namespace Alvatec.InfiniteRunway
{
    using System;

    public class DiscourseLoginClient
    {
        public Uri CallbackScheme;
        public event EventHandler DiscourseLoginFailed;

        private void HandleError()
        {
        }
    }
}
