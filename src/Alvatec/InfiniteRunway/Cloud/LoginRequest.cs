namespace Alvatec.InfiniteRunway.Cloud
{
    /// <summary>
    /// The sign-in of the older API (API/Login): a login and password, or a provider's token as
    /// the password.
    /// </summary>
    public class LoginRequest
    {
        public string login { get; set; }

        public string password { get; set; }

        public AuthProvider type { get; set; }

        public bool overwriteConfig { get; set; }
    }
}
