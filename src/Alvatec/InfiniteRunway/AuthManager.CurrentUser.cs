using System.Threading.Tasks;
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Cloud;

namespace Alvatec.InfiniteRunway
{
  public enum AuthManagerResult
  {
    OK,
    Failed
  }

  /// <summary>
  /// The account the intro sign-in page found for this device's purchases: its token is kept as
  /// the refresh token, and signing in with it is the refresh sign-in.
  /// </summary>
  public partial class AuthManager
  {
    public UserInfo CurrentUser { get; set; }

    public void SaveAuthentication()
    {
      Platform.SecureStorageSet(RefreshTokenKey, CurrentUser.AuthenticationToken);
    }

    public async Task<AuthManagerResult> Authenticate(bool manualSignIn)
    {
      await AuthenticateWithRefreshToken(GetRefreshToken());
      return Status.LoggedIn ? AuthManagerResult.OK : AuthManagerResult.Failed;
    }
  }
}
