using System;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Asks the signed-in player for a new username and hands it to the cloud service.
    /// </summary>
    public static class IdentityHelper
    {
        public static void ShowUsernameDialog()
        {
            InputDialog.BeginShowKeyboardInput("Username", "Enter your new username", ApplicationSettings.Instance.Username, result =>
            {
                var username = InputDialog.EndShowKeyboardInput(result);
                if (!string.IsNullOrEmpty(username))
                    InfiniteRunwayGame.Instance.CloudService.UpdateDisplayName(username);
            }, null, false);
        }
    }
}
