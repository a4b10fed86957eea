/*
 * Signs the client in against the authentication server and keeps the resulting session in the
 * Status struct. Each path (stored refresh token, Play Store subscription receipt, social provider
 * token, anonymous) serializes a request, sends it through ApiCall and reads back a LoginResponse.
 * On success it passes the access token to SetAccessToken, which decodes its claims into
 * Status.User and Status.Subscription, and usually then calls DidChangeUserAccount, which
 * refreshes grade info and builds the profile picture. Refresh tokens are kept in platform secure
 * storage under RefreshTokenKey, so InitializeAuthentication can resume the session on a later
 * launch. Failures go through HandleErrorMessage or HandleHttpError, which forward to ErrorManager
 * and stamp Status.LastUpdated.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;
using Alvatec.InfiniteRunway.Utils;
using RenleLix.Cloud.Models.DataTransfer;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Alvatec.InfiniteRunway
{
  public partial class AuthManager
  {
    /// <summary>
    /// A public field, so callers such as UpdateCallsign can change its members in place. Because
    /// AuthStatus is a struct, code that copies it to a local must assign the copy back before the
    /// changes take effect.
    /// </summary>
    public AuthStatus Status;

    public AuthProviders AuthProviders { get; set; }
    /// <summary>
    /// Secure-storage key for the refresh token; GetRefreshToken reads it and Logout removes it.
    /// </summary>
    public string RefreshTokenKey = "AuthRefresh";

    public AuthManager()
    {
      AuthProviders = new AuthProviders();
    }

    /// <summary>
    /// A stored refresh token takes priority and ends the method, since that path falls back on its
    /// own. Otherwise the newest subscription purchase by PurchaseTime (null when there is none) is
    /// tried as a receipt login. An anonymous login runs only if that returns false.
    /// </summary>
    public async Task InitializeAuthentication()
    {
      var refreshToken = GetRefreshToken();
      if (refreshToken != null)
      {
        await AuthenticateWithRefreshToken(refreshToken);
        return;
      }

      // Uses the purchase list the Play Store manager already holds; unlike Reauthenticate, it
      // does not restore purchases first.
      var inAppPurchaseManager = InfiniteRunwayCore.Instance.InAppPurchaseManager as PlayStoreManager;
      var purchasedProducts = inAppPurchaseManager.purchasedSubscriptions;   

      var success = await InfiniteRunwayGame.Instance.AuthManager.AuthenticateWithReceipt(AuthProvider.PlayStoreReceipt, null, purchasedProducts.OrderByDescending(o => o.PurchaseTime).FirstOrDefault());      

      if(!success)
        await AuthenticateAnonymously();
    }

    /// <summary>
    /// Logs in with LoginMethod None. On success only the access token is applied: nothing is
    /// written to secure storage, so any earlier refresh token stays there.
    /// </summary>
    public async Task AuthenticateAnonymously()
    {
      var serializedLogin = new LoginRequest { LoginMethod = AuthProvider.None };
      string loginString = Serializer.SerializeJsonDataContract(serializedLogin);

      var responseFromServer = await ApiCall.CallMethod(ApiCall.AuthenticationServer, "login", loginString, false);
      if (responseFromServer == null)
      {
        HandleErrorMessage(ErrorCode.NetworkError, false, null);

        return;
      }

      // The body is read before the status code is checked because an error response can also
      // carry a LoginResponse with a server ErrorCode.
      var resultString = await new StreamReader(await responseFromServer.Content.ReadAsStreamAsync()).ReadToEndAsync();
      LoginResponse response = null;

      if (resultString != null)
        response = Serializer.DeserializeJsonDataContract<LoginResponse>(resultString);

      if (responseFromServer.IsSuccessStatusCode)
      {
        SetAccessToken(response.Access);
        await DidChangeUserAccount();

        return;
      }

      // A server-supplied error code takes precedence; the HTTP status is mapped to a generic code
      // only when no body was deserialized.
      if (response != null)
        HandleErrorMessage(response.ErrorCode, false, null);
      else
        HandleHttpError(responseFromServer.StatusCode);
    }

    /// <summary>
    /// Branches on the body's ErrorCode rather than on the HTTP status. None applies the session,
    /// ExpiredToken falls back to a receipt login through Reauthenticate, and any other code drops
    /// to an anonymous login. A network failure, or an exception while deserializing or applying
    /// the result, shows a retryable error whose callback reruns InitializeAuthentication.
    /// </summary>
    public async Task AuthenticateWithRefreshToken(string token)
    {
      var refreshRequest = new RefreshRequest
      {
        RefreshToken = token
      };

      var serializedRefresh = Serializer.SerializeJsonDataContract(refreshRequest);

      HttpResponseMessage responseFromServer = await ApiCall.CallMethod(ApiCall.AuthenticationServer, "refresh", serializedRefresh, false);
      if (responseFromServer == null)
      {
        HandleErrorMessage(ErrorCode.NetworkError, true, async () => { await InitializeAuthentication(); });
        return;
      }
      var resultString = await new StreamReader(await responseFromServer.Content.ReadAsStreamAsync()).ReadToEndAsync();
      try
      {
        var response = Serializer.DeserializeJsonDataContract<LoginResponse>(resultString);

        if (response.ErrorCode == ErrorCode.None)
        {
          SetAccessToken(response.Access, true);
          // The server may omit a new refresh token; the stored one is then kept rather than
          // overwritten.
          if (!string.IsNullOrEmpty(response.Refresh))
          {
            Platform.SecureStorageSet(RefreshTokenKey, response.Refresh);
          }

          await DidChangeUserAccount();
        }
        else
        {
          if(response.ErrorCode == ErrorCode.ExpiredToken)
          {
            // if the refresh token has expired, we attempt to reauthenticate
            await Reauthenticate();
          }
          else
          {
            await AuthenticateAnonymously();
          }
        }
      }
      catch (Exception)
      {
        HandleErrorMessage(ErrorCode.NetworkError, true, async () => { await InitializeAuthentication(); });
      }
    }

    /// <summary>
    /// Refreshes the purchase list from the store before reading it, then tries a receipt login. If
    /// that fails, the user is sent to the login page in session-refresh mode.
    /// </summary>
    async Task Reauthenticate()
    {
      var inAppPurchaseManager = InfiniteRunwayCore.Instance.InAppPurchaseManager as PlayStoreManager;
      await inAppPurchaseManager.RestorePurchasedProducts();
      var purchasedProducts = inAppPurchaseManager.purchasedSubscriptions;

      var success = await InfiniteRunwayGame.Instance.AuthManager.AuthenticateWithReceipt(AuthProvider.PlayStoreReceipt, null, purchasedProducts.OrderByDescending(o => o.PurchaseTime).FirstOrDefault());

      if (!success)
      {
        WindowContainer.Instance.Navigate(new LoginAuthPage("The credentials for your account have expired. Please sign in again", isLinking: false, isRefreshingSession: true));
      }
    }

    /// <summary>
    /// The bool result tells callers whether to fall back. A success stores the returned refresh
    /// token and reloads the account. UserNotFound returns false with no message, so the anonymous
    /// fallback in InitializeAuthentication runs silently. Other server codes show an error
    /// carrying InitializeAuthentication as its callback.
    /// </summary>
    public async Task<bool> AuthenticateWithReceipt(AuthProvider provider, string rawReceipt = null, Purchase purchase = null)
    {
      var serializedLogin = new LoginRequest { LoginMethod = provider, Receipt = rawReceipt, Purchase = purchase };
      string loginString = Serializer.SerializeJsonDataContract(serializedLogin);

      var responseFromServer = await ApiCall.CallMethod(ApiCall.AuthenticationServer, "login", loginString, false);
      if (responseFromServer == null)
      {
        HandleErrorMessage(ErrorCode.NetworkError, false, null);

        return false;
      }

      var resultString = await new StreamReader(await responseFromServer.Content.ReadAsStreamAsync()).ReadToEndAsync();
      LoginResponse response = null;

      if (resultString != null)
        response = Serializer.DeserializeJsonDataContract<LoginResponse>(resultString);

      if (responseFromServer.IsSuccessStatusCode)
      {
        SetAccessToken(response.Access);
        Platform.SecureStorageSet(RefreshTokenKey, response.Refresh);

        await DidChangeUserAccount();
        return true;
      }

      if (response != null)
      {
        if (response.ErrorCode != ErrorCode.UserNotFound)
        {
          HandleErrorMessage(response.ErrorCode, false, async () => { await InitializeAuthentication(); });
          return false;
        }
        else
          return false;
      }

      HandleHttpError(responseFromServer.StatusCode);
      return false;
    }

    /// <summary>
    /// Uses the same request as AuthenticateWithReceipt but sends it to the register endpoint. The
    /// final CallMethod argument is true only when a user is already logged in, whereas the login
    /// calls pass false. Every failure is reported and returns false, with no UserNotFound special
    /// case.
    /// </summary>
    public async Task<bool> RegisterWithReceipt(AuthProvider provider, string rawReceipt = null, Purchase purchase = null)
    {
      var serializedLogin = new LoginRequest { LoginMethod = provider, Receipt = rawReceipt, Purchase = purchase };
      string loginString = Serializer.SerializeJsonDataContract(serializedLogin);
      var userIsLoggedIn = false;
      if (Status.LoggedIn)
        userIsLoggedIn = true;

      var responseFromServer = await ApiCall.CallMethod(ApiCall.AuthenticationServer, "register", loginString, userIsLoggedIn);
      if (responseFromServer == null)
      {
        HandleErrorMessage(ErrorCode.NetworkError, false, null);

        return false;
      }

      var resultString = await new StreamReader(await responseFromServer.Content.ReadAsStreamAsync()).ReadToEndAsync();
      LoginResponse response = null;

      if (resultString != null)
        response = Serializer.DeserializeJsonDataContract<LoginResponse>(resultString);

      if (responseFromServer.IsSuccessStatusCode)
      {
        SetAccessToken(response.Access);
        Platform.SecureStorageSet(RefreshTokenKey, response.Refresh);

        await DidChangeUserAccount();
        return true;
      }

      if (response != null)
      {
        HandleErrorMessage(response.ErrorCode, false, null);
      }
      else
      {
        HandleHttpError(responseFromServer.StatusCode);
      }

      return false;
    }

    /// <summary>
    /// Raised only by the login request in AuthenticateWithAuthProvider; the linking branch raises
    /// neither. Failed fires before the error message is shown, and Succeeded fires only after
    /// DidChangeUserAccount completes.
    /// </summary>
    public event EventHandler AuthProviderLoginSucceeded;
    public event EventHandler AuthProviderLoginFailed;

    /// <summary>
    /// When a user is already logged in, the provider token is linked to that account instead of
    /// starting a new login.
    /// </summary>
    public async Task AuthenticateWithAuthProvider(AuthProvider provider, string accessToken)
    {
      if (Status.LoggedIn)
      {
        await LinkAccount(provider, accessToken);

        return;
      }

      var serializedLogin = new LoginRequest { LoginMethod = provider, SocialAccessToken = accessToken };
      string loginString = Serializer.SerializeJsonDataContract(serializedLogin);

      var responseFromServer = await ApiCall.CallMethod(ApiCall.AuthenticationServer, "login", loginString, false);
      if (responseFromServer == null)
      {
        AuthProviderLoginFailed?.Invoke(this, null);
        HandleErrorMessage(ErrorCode.NetworkError, true, null);
        return;
      }

      var resultString = await new StreamReader(await responseFromServer.Content.ReadAsStreamAsync()).ReadToEndAsync();
      try
      {
        var response = Serializer.DeserializeJsonDataContract<LoginResponse>(resultString);
        if (response.ErrorCode == ErrorCode.None)
        {
          SetAccessToken(response.Access);
          Platform.SecureStorageSet(RefreshTokenKey, response.Refresh);

          await DidChangeUserAccount();
          AuthProviderLoginSucceeded?.Invoke(this, null);
        }
        else
        {
          AuthProviderLoginFailed?.Invoke(this, null);
          HandleErrorMessage(response.ErrorCode, false, null);
        }
      }
      catch (Exception)
      {
        AuthProviderLoginFailed?.Invoke(this, null);
        HandleErrorMessage(ErrorCode.NetworkError, false, null);
      }
    }

    /// <summary>
    /// Attaches a provider identity to the current user through link/{user id} and throws
    /// UnauthorizedAccessException when nobody is logged in. On success the returned tokens replace
    /// the current ones and the account is reloaded.
    /// </summary>
    public async Task LinkAccount(AuthProvider provider, string token)
    {
      if (!Status.LoggedIn)
        throw new UnauthorizedAccessException("User isn't logged in and cannot be linked");

      var refreshRequest = new LinkUserAccountRequest { Provider = provider, SocialAccessToken = token };
      var serializedRequest = Serializer.SerializeJsonDataContract(refreshRequest);

      var responseFromServer = await ApiCall.CallMethod(ApiCall.AuthenticationServer, string.Format("link/{0}", Status.User.Id.ToString()), serializedRequest);
      if (responseFromServer == null)
      {
        HandleErrorMessage(ErrorCode.NetworkError, false, null);

        return;
      }

      var resultString = await new StreamReader(await responseFromServer.Content.ReadAsStreamAsync()).ReadToEndAsync();
      LoginResponse response = null;

      if (resultString != null)
        response = Serializer.DeserializeJsonDataContract<LoginResponse>(resultString);

      if (responseFromServer.IsSuccessStatusCode)
      {
        SetAccessToken(response.Access);
        Platform.SecureStorageSet(RefreshTokenKey, response.Refresh);

        // SetAccessToken has already copied ShowUsernameInFlight from the token; for
        // AuthProvider.Discourse the line below then forces the setting on after the reload.
        await DidChangeUserAccount();

        // Default new discourse connects to be visible
        if (provider == AuthProvider.Discourse)
          ApplicationSettings.Instance.ShowUsernameInFlight = true;
      }
      else
      {
        if (response != null)
          HandleErrorMessage(response.ErrorCode, false, null);
        else
          HandleHttpError(responseFromServer.StatusCode);
      }
    }

    /// <summary>
    /// Works like LinkAccount but posts to unlink/{user id} and sends only the provider. It reads
    /// Status.User.Id directly, so it expects a logged-in user.
    /// </summary>
    public async Task UnlinkAccount(AuthProvider provider)
    {
      var refreshRequest = new LinkUserAccountRequest { Provider = provider };
      var serializedRequest = Serializer.SerializeJsonDataContract(refreshRequest);

      var responseFromServer = await ApiCall.CallMethod(ApiCall.AuthenticationServer, string.Format("unlink/{0}", Status.User.Id.ToString()), serializedRequest);
      if (responseFromServer == null)
      {
        HandleErrorMessage(ErrorCode.NetworkError, false, null);

        return;
      }

      var resultString = await new StreamReader(await responseFromServer.Content.ReadAsStreamAsync()).ReadToEndAsync();
      LoginResponse response = null;

      if (resultString != null)
        response = Serializer.DeserializeJsonDataContract<LoginResponse>(resultString);

      if (responseFromServer.IsSuccessStatusCode)
      {
        SetAccessToken(response.Access);
        Platform.SecureStorageSet(RefreshTokenKey, response.Refresh);

        await DidChangeUserAccount();
      }
      else
      {
        if (response != null)
          HandleErrorMessage(response.ErrorCode, false, null);
        else
          HandleHttpError(responseFromServer.StatusCode);
      }
    }

    #region User Account Updates
    /// <summary>
    /// Applies the callsign locally first (ATC manager if present, then Status.User in place) and
    /// then sends it to the server. The local change stays even when the server call returns false.
    /// Any exception shows an alert and returns false.
    /// </summary>
    public async Task<bool> UpdateCallsign(string callsign)
    {
      try
      {
        // Update ATC Callsign
        if (InfiniteRunwayCore.Instance.ATCManager != null)
          InfiniteRunwayCore.Instance.ATCManager.UpdateCallsign(callsign);

        // Update Authentication Callsign
        InfiniteRunwayGame.Instance.AuthManager.Status.User.Callsign = callsign;

        return await UpdateApiCall(new UserUpdateRequest { Callsign = callsign });
      }
      catch (Exception)
      {
        ModalAlert.Show("Error", "Error updating callsign, try again later", "OK", string.Empty, res => { });
      }

      return false;
    }

    /// <summary>
    /// Follows the same pattern for the username-visibility flag: the ATC manager and
    /// Status.ShowUsernameInFlight are set before the server update, whose result is returned.
    /// </summary>
    public async Task<bool> UpdateUsernameInGameSetting(bool showUsernameInGame)
    {
      try
      {
        // Update ATC Name
        if (InfiniteRunwayCore.Instance.ATCManager != null)
          InfiniteRunwayCore.Instance.ATCManager.SetUsernameVisibility(showUsernameInGame);

        // Update Authentication Name
        InfiniteRunwayGame.Instance.AuthManager.Status.ShowUsernameInFlight = showUsernameInGame;

        return await UpdateApiCall(new UserUpdateRequest { ShowUsernameInGame = showUsernameInGame });
      }
      catch (Exception)
      {
        ModalAlert.Show("Error", "Error updating username setting, try again later", "OK", string.Empty, res => { });
      }

      return false;
    }

    /// <summary>
    /// Sends a partial user update to update/{user id}; when nobody is logged in it returns false
    /// without making a request. A success applies the returned tokens with reloadProfilePicture
    /// false and skips DidChangeUserAccount, so IsProfilePictureLoading is not raised and nothing
    /// is refetched.
    /// </summary>
    async Task<bool> UpdateApiCall(UserUpdateRequest request)
    {
      if(!Status.LoggedIn)
      { 
        return false;
      }

      var serializedRequest = Serializer.SerializeJsonDataContract(request);

      var responseFromServer = await ApiCall.CallMethod(ApiCall.AuthenticationServer, string.Format("update/{0}", Status.User.Id.ToString()), serializedRequest);
      if (responseFromServer == null)
      {
        HandleErrorMessage(ErrorCode.NetworkError, false, null);

        return false;
      }

      var resultString = await new StreamReader(await responseFromServer.Content.ReadAsStreamAsync()).ReadToEndAsync();
      LoginResponse response = null;

      if (resultString != null)
        response = Serializer.DeserializeJsonDataContract<LoginResponse>(resultString);

      if (responseFromServer.IsSuccessStatusCode)
      {
        SetAccessToken(response.Access, false);
        Platform.SecureStorageSet(RefreshTokenKey, response.Refresh);

        return true;
      }
      else
      {
        if (response != null)
          HandleErrorMessage(response.ErrorCode, false, null);
        else
          HandleHttpError(responseFromServer.StatusCode);
      }

      return false;
    }
    #endregion User Account Updates

    #region Discourse/Profile Picture

    /// <summary>
    /// Runs after a session change to bring dependent state in line with Status: grade info, the
    /// scenery manifest for SceneryEditors, and the profile picture. The picture is cached as
    /// ProfilePicture.png and keyed by the avatar template saved in ApplicationSettings. It is
    /// downloaded again only when the template differs, none was saved, or the file is missing.
    /// Both branches end by clearing IsProfilePictureLoading and stamping LastUpdated.
    /// </summary>
    async Task DidChangeUserAccount()
    {
      if (Status.LoggedIn)
      {
        await InfiniteRunwayGame.Instance.CloudService.RefreshGradeInfo();

        if(InfiniteRunwayCore.Instance.AviationDataManager != null && Status.User!= null  && Status.User.HasRole(Role.SceneryEditors))
        {
           InfiniteRunwayCore.Instance.AviationDataManager.DownloadSceneryManifest();
        }

        if (Status.IsConnectedWithDiscourse && !string.IsNullOrEmpty(Status.User.DiscourseUser.AvatarTemplate))
        {
          var path = Path.Combine(FileSystem.AppDataRoot, "ProfilePicture.png");

          if (Status.User.DiscourseUser.AvatarTemplate != ApplicationSettings.Instance.ProfilePictureTemplate ||
              string.IsNullOrEmpty(ApplicationSettings.Instance.ProfilePictureTemplate) || !FileSystem.FileExists(path))
          {
            // File has changed delete old and download new profile picture
            var picture = await ApiCall.DownloadUserProfileImage(Status.User.DiscourseUser.AvatarTemplate);

            // If file no longer exists delete file if present and set avatar to null
            if (picture == null)
            {
              if (FileSystem.FileExists(path))
                FileSystem.DeleteFile(path);

              Status.ProfilePictureRenderTarget = null;
            }
            else
            {
              // The file is written before the template setting is saved, so a write that throws
              // leaves the old template and the next run downloads again.
              using (var stream = FileSystem.OpenWrite(path))
              {
                await picture.CopyToAsync(stream);
              }

              // Update profile template value
              ApplicationSettings.Instance.ProfilePictureTemplate = Status.User.DiscourseUser.AvatarTemplate;

              // Save the setting for next launch
              InfiniteRunwayGame.Instance.SaveSettings();
            }
          }

          // Reached after a fresh download or a cache hit. A null download deleted the file above,
          // so nothing is built then.
          if (FileSystem.FileExists(path))
          {
            using (var stream = FileSystem.OpenFile(path))
            {
              // The masked render target is assigned later on the dispatcher, so
              // IsProfilePictureLoading below can clear before the picture appears.
              InitializeProfilePicture(128, 128, Texture2D.FromStream(InfiniteRunwayGame.Instance.GraphicsDevice, stream));
            }
          }
        }
        else
        {
          Status.ProfilePictureRenderTarget = null;
        }

        Status.IsProfilePictureLoading = false;
        Status.LastUpdated = DateTime.UtcNow;
      }
      else
      {
        Status.ProfilePictureRenderTarget = null;
        Status.IsProfilePictureLoading = false;
        Status.LastUpdated = DateTime.UtcNow;
      }
    }

    /// <summary>
    /// Composites the picture through the avatar mask into a new rtWidth by rtHeight render target
    /// on the dispatcher, then publishes it on Status.
    /// </summary>
    void InitializeProfilePicture(int rtWidth, int rtHeight, Texture2D picture)
    {
      Dispatcher.BeginInvoke(() =>
      {
        var graphicsDevice = InfiniteRunwayGame.Instance.GraphicsDevice;
        var renderer = InfiniteRunwayGame.Instance.RenderingContext;
        var renderTarget = new RenderTarget2D(graphicsDevice, rtWidth, rtHeight);
        var fullSize = new Rectangle(0, 0, rtWidth, rtHeight);

        graphicsDevice.SetRenderTarget(renderTarget);
        // The transparent clear gives every pixel alpha 0 before the mask is drawn; the blend
        // below relies on that.
        graphicsDevice.Clear(Color.TransparentBlack);

        var mask = InfiniteRunwayGame.Instance.Content.Load<Texture2D>("UI\\Avatar_Mask");

        renderer.Begin();
        renderer.DrawImage(mask, fullSize);
        renderer.End(1); // Pre-multiplied images are being generated which changes the default Alpha Blending

        // Computes result = picture × destination alpha + existing pixel. A pixel outside the mask
        // (alpha 0 over the clear) gives picture × 0 + 0 = 0 and stays transparent. Inside the
        // mask the picture is added at full weight.
        using (var blend = new BlendState { ColorSourceBlend = Blend.DestinationAlpha, AlphaSourceBlend = Blend.DestinationAlpha, ColorDestinationBlend = Blend.One, AlphaDestinationBlend = Blend.One })
        {
          renderer.Begin(blend);
          renderer.DrawImage(picture, fullSize);
          renderer.End(1); // Pre-multiplied images are being generated which changes the default Alpha Blending
        }

        // Assigned on the live Status field; copies of Status taken earlier do not see it.
        Status.ProfilePictureRenderTarget = renderTarget;
        Status.LastUpdated = DateTime.UtcNow;
      });
    }
    #endregion Discourse/Profile Picture

    /// <summary>
    /// Clears cloud cache and cookies, the cached user info and the in-memory token, and removes
    /// the stored refresh token so the next InitializeAuthentication cannot resume this session. No
    /// anonymous login follows.
    /// </summary>
    public void Logout()
    {
      InfiniteRunwayGame.Instance.CloudService.DeleteCacheAndCookies();
      RenleLixCloudService.CurrentUserInfo = null;
      ClearAccessToken();
      Platform.SecureStorageRemove(RefreshTokenKey);
    }

    /// <summary>
    /// Maps an HTTP status to a client error code when no body was usable: 401 or 403 become
    /// EndpointNotAuthorized, 504 or 408 become EndpointTimeout, and anything else, e.g. 500,
    /// becomes EndpointError.
    /// </summary>
    public void HandleHttpError(System.Net.HttpStatusCode code, bool retry = false, Action callback = null)
    {
      if (code == System.Net.HttpStatusCode.Forbidden || code == System.Net.HttpStatusCode.Unauthorized)
        HandleErrorMessage(ErrorCode.EndpointNotAuthorized, retry, callback);
      else if (code == System.Net.HttpStatusCode.GatewayTimeout || code == System.Net.HttpStatusCode.RequestTimeout)
        HandleErrorMessage(ErrorCode.EndpointTimeout, retry, callback);
      else
        HandleErrorMessage(ErrorCode.EndpointError, retry, callback);

      Status.LastUpdated = DateTime.UtcNow;
    }

    /// <summary>
    /// Every error path funnels here, so LastUpdated advances even when nothing else in Status
    /// changed.
    /// </summary>
    public void HandleErrorMessage(ErrorCode error, bool canRetry = false, Action callback = null)
    {
      ErrorManager.HandleErrorMessage(error, canRetry, callback);
      Status.LastUpdated = DateTime.UtcNow;
    }

    #region Access Token
    /// <summary>
    /// Returns null when no refresh token has been stored; callers use that to choose between
    /// refreshing and a fresh login.
    /// </summary>
    public string GetRefreshToken()
    {
      return Platform.SecureStorageGet(InfiniteRunwayGame.Instance.AuthManager.RefreshTokenKey);
     }

    /// <summary>
    /// Returns the cached raw token while the parsed JWT is unexpired. Otherwise it refreshes when
    /// a user is logged in and a refresh token exists, or else logs in anonymously, then returns
    /// whatever RawAccessToken holds. If those calls fail, that value can be the earlier expired
    /// token or null.
    /// </summary>
    public async Task<string> GetAccessToken()
    {
      if (Status.HasValidAccessToken)
        return Status.RawAccessToken;

      string previousRefreshToken = InfiniteRunwayGame.Instance.AuthManager.GetRefreshToken();
      if (Status.LoggedIn && previousRefreshToken != null)
        await InfiniteRunwayGame.Instance.AuthManager.AuthenticateWithRefreshToken(previousRefreshToken);
      else
        await InfiniteRunwayGame.Instance.AuthManager.AuthenticateAnonymously();

      return Status.RawAccessToken;
    }

    /// <summary>
    /// Decodes the JWT's claims into a local copy of the struct, which the final assignment writes
    /// back to Status. Without a user-id claim, only the token fields, LastUpdated and the settings
    /// sync change, and the previous User stays.
    /// </summary>
    public void SetAccessToken(string accessToken, bool reloadProfilePicture = true)
    {
      var status = Status;
      status.AccessToken = new JwtSecurityToken(accessToken);
      status.RawAccessToken = accessToken;

      var userId = Jwt.GetClaim(status.AccessToken, AuthClaims.UserId);
      if (userId != null)
      {
        var userRoles = Jwt.GetClaim(status.AccessToken, AuthClaims.Roles);
        List<Role> enumRoles = new List<Role>();
        if (!string.IsNullOrEmpty(userRoles))
        {
          // Roles arrive comma-separated, so two names joined by one comma yield two Role entries.
          // A name that doesn't parse still adds the enum's default value.
          string[] roles = userRoles.Split(',');
          foreach (string role in roles)
          {
            Role parsedRole;
            Enum.TryParse(role, out parsedRole);
            enumRoles.Add(parsedRole);
          }
        }

        status.User = new User
        {
          Id = new Guid(Jwt.GetClaim(status.AccessToken, AuthClaims.UserId)),
          Callsign = Jwt.GetClaim(status.AccessToken, AuthClaims.Callsign),
          Username = Jwt.GetClaim(status.AccessToken, AuthClaims.Username),
          LoginId = Jwt.GetClaim(status.AccessToken, AuthClaims.LoginId),
          Provider = User.GetAuthProvider(Jwt.GetClaim(status.AccessToken, AuthClaims.LoginId)),
          UserRoles = enumRoles
        };

        // Set Analytics UserId
        Analytics.SetUserId(status.User.Id.ToString());

        var username = Jwt.GetClaim(status.AccessToken, AuthClaims.DiscourseUsername);
        if (username != null)
        {
          var path = Jwt.GetClaim(status.AccessToken, AuthClaims.DiscourseAvatarTemplate);
          // The first character of the avatar template is dropped; DidChangeUserAccount compares
          // against and downloads with this trimmed form.
          if (!string.IsNullOrEmpty(path))
            path = path.Substring(1);

          status.User.DiscourseUser = new DiscourseUser
          {
            Username = username,
            VirtualOrganization = Jwt.GetClaim(status.AccessToken, AuthClaims.VirtualOrganization),
            AvatarTemplate = path
          };

          // Only the exact claim value "1" turns the flag on; a missing claim or any other value
          // leaves it off.
          status.ShowUsernameInFlight = Jwt.GetClaim(status.AccessToken, AuthClaims.ShowDiscourseUsernameInGame) == "1";
          status.IsProfilePictureLoading = reloadProfilePicture; // don't reload the profile picture if we aren't logged in, the profile page should take care of that
        }
        else
        {
          status.ShowUsernameInFlight = false;
        }

        var status_ = Jwt.GetClaim(status.AccessToken, AuthClaims.SubscriptionStatus);
        // A subscription-status claim of 0 or more counts as subscribed and unlocks all regions
        // and airplanes; a negative value skips the block.
        var hasSub = int.Parse(status_) >= 0;

        if (hasSub)
        {
          InfiniteRunwayGame.Instance.CloudService.HasAllRegions = true;
          InfiniteRunwayGame.Instance.CloudService.HasAllAirplanes = true;
          long expiryTime;
          // The expiry is Unix milliseconds; a missing or unparsable value leaves expiryTime at 0,
          // which converts to the Unix epoch.
          long.TryParse(Jwt.GetClaim(status.AccessToken, AuthClaims.SubscriptionExpiry), out expiryTime);
          status.Subscription = new Subscription
          {
            TransactionId = Jwt.GetClaim(status.AccessToken, AuthClaims.SubscriptionId),
            ExpirationTime = DateTimeOffset.FromUnixTimeMilliseconds(expiryTime).UtcDateTime,
            Status = (PurchaseStatus)int.Parse(Jwt.GetClaim(status.AccessToken, AuthClaims.SubscriptionStatus)),
            Platform = (SubscriptionPurchasePlatform)int.Parse(Jwt.GetClaim(status.AccessToken, AuthClaims.SubscriptionSource))
          };
        }
      }

      status.LastUpdated = DateTime.UtcNow;
      Status = status;

      // Copies the token's username flag into the app setting, writing only when the two differ.
      if (ApplicationSettings.Instance.ShowUsernameInFlight != status.ShowUsernameInFlight)
        ApplicationSettings.Instance.ShowUsernameInFlight = status.ShowUsernameInFlight;
    }

    /// <summary>
    /// Resets the session to logged out with the same copy-and-assign pattern, then revokes the
    /// region and airplane unlocks and hides the username in flight.
    /// </summary>
    public void ClearAccessToken()
    {
      var status = Status;
      status.AccessToken = null;
      status.RawAccessToken = null;
      status.User = null;
      status.Subscription = null;
      status.LastUpdated = DateTime.UtcNow;
      Status = status;

      InfiniteRunwayGame.Instance.CloudService.HasAllRegions = false;
      InfiniteRunwayGame.Instance.CloudService.HasAllAirplanes = false;

      ApplicationSettings.Instance.ShowUsernameInFlight = false;
    }
    #endregion Access Token
  }
}
