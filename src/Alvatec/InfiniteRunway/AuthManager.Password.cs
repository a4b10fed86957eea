using System;
using System.Threading.Tasks;
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway
{
  /// <summary>
  /// The e-mail and password sign-in of the older API (API/Login); its tokens are kept as a
  /// provider's are.
  /// </summary>
  public partial class AuthManager
  {
    public async Task<ErrorCode> AuthenticateWithPassword(string email, byte[] password)
    {
      LoginResponse response;
      try
      {
        response = await ApiCall.Login(null, email, Convert.ToBase64String(password));
      }
      catch (Exception)
      {
        return ErrorCode.NetworkError;
      }

      if (response == null || response.ErrorCode != ErrorCode.None)
        return response == null ? ErrorCode.EndpointError : response.ErrorCode;

      SetAccessToken(response.Access);
      Platform.SecureStorageSet(RefreshTokenKey, response.Refresh);
      await DidChangeUserAccount();
      return ErrorCode.None;
    }

    public async Task<bool> UpdateUsername(string username)
    {
      return await UpdateApiCall(new UserUpdateRequest { Username = username });
    }
  }
}
