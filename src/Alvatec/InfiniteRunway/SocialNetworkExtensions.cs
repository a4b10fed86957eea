namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// A social network as the main menu shows it: a short name that names its button images, no
    /// image of its own, and opening it.
    /// </summary>
    static class SocialNetworkExtensions
    {
        extension(SocialMediaManager.SocialNetwork network)
        {
            public string Name => network switch
            {
                SocialMediaManager.SocialNetwork.Facebook => "fb",
                SocialMediaManager.SocialNetwork.Instagram => "ig",
                SocialMediaManager.SocialNetwork.Twitter => "tw",
                SocialMediaManager.SocialNetwork.Forum => "forum",
                SocialMediaManager.SocialNetwork.Website => "web",
                SocialMediaManager.SocialNetwork.SupportEmail => "mail",
                _ => "yt"
            };

            public string Icon => null;

            public void Activity()
            {
                SocialMediaManager.OpenSocialNetwork(network);
            }
        }
    }
}
