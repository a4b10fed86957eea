#region

using System;
using System.IO;
using System.Net;
using System.Net.Http;
using Alvatec.BuildType;
using Alvatec.Ui.Alerts;
#if ANDROID
using System.Json;
using Alvatec.Framework.Helpers;
using Alvatec.InfiniteRunway.Android.Auth;
#else
using Newtonsoft.Json;
#endif

#endregion

namespace Alvatec.InfiniteRunway
{
    public partial class AuthManager
    {
        private AuthProviders _authProviders;

        public AuthProviders AuthProviders
        {
            set => _authProviders = value;
        }

        public string RefreshTokenKey;

        public event EventHandler AuthProviderLoginSucceeded;
        public event EventHandler AuthProviderLoginFailed;

        public void Logout()
        {
            _authProviders.Logout();

            if (IrGame.Instance.IrConnect.IsConnecting)
                IrGame.Instance.IrConnect.Stop();

            ClearAccessToken();
            DeleteLegacyAuthentication("authToken");
            DeleteLegacyAuthentication("lastAuthToken");

            IrGame.Instance.NextPreAuthenticationScreen();
        }

        public void DeleteLegacyAuthentication(string path)
        {
            if (FileExists(path))
                File.Delete(FileResolvePath(path));
        }

        public void HandleHttpError(HttpStatusCode code, bool retry = false, Action callback = null)
        {
            if (code == HttpStatusCode.Unauthorized || code == HttpStatusCode.InternalServerError)
                ClearAccessToken();

            Device.Platform.RunOnUiThread(() => {
                if (code == HttpStatusCode.Unauthorized)
                {
                    ModalAlert.Request(IrText.Auth, "INVALID_TOKEN",
                        result => {
                            // ignored
                        });
                    AuthenticateWithRefreshToken();
                }
                else
                {
                    ModalAlert.DisplayMessage(IrText.Auth, IrText.AuthenticationFailed);
                    DeleteLegacyAuthentication("lastAuthToken");
                    DeleteLegacyAuthentication("authToken");
                    IrGame.Instance.NextPreAuthenticationScreen();
                    AuthenticationFailed();
                }
            });
        }

        public void HandleErrorMessage(ErrorCode error, bool canRetry, Action callback)
        {
            if (!canRetry)
                ClearAccessToken();

            Device.Platform.RunOnUiThread(() => {
                switch (error)
                {
                    case ErrorCode.TokenExpired:
                        ModalAlert.Request(IrText.Auth, "INVALID_TOKEN",
                            result => {
                                // ignored
                            });
                        AuthenticateWithRefreshToken();
                        break;
                    case ErrorCode.UnsupportedVersion:
                        ModalAlert.Request(IrText.Error, "UNSUPPORTED_VERSION",
                            result2 => {
                                IrGame.Instance.ExitGame();
                            });
                        break;
                    case ErrorCode.UserLocked:
                        ModalAlert.Request("Locked", "LOCKED_ACCOUNT",
                            result => {
                                DeleteLegacyAuthentication("lastAuthToken");
                                DeleteLegacyAuthentication("authToken");
                                IrGame.Instance.NextPreAuthenticationScreen();
                                AuthenticationFailed();
                            });
                        break;
                    case ErrorCode.NotLoggedIn:
                        ModalAlert.Request(IrText.Auth, "INVALID_TOKEN",
                            result => {
                                // ignored
                            });
                        AuthenticateWithRefreshToken();
                        break;
                    default:
                        ModalAlert.Request(IrText.Error, "UNEXPECTED_ERROR", result => {
                            callback?.Invoke();
                        });
                        break;
                }
            });
        }

        public void SetAccessToken(string accessToken)
        {
            AppData.Set("accessToken", accessToken);
        }

        public void ClearAccessToken()
        {
            AppData.Delete("accessToken");
        }
    }
}
