using AuthenticationServices;
using Facebook.CoreKit;
using Facebook.LoginKit;
using Foundation;
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using UIKit;

using static Alvatec.RenleLix.Atc.MessageStrings;
using static Alvatec.RenleLix.Atc.Settings;

namespace Alvatec.InfiniteRunway
{
    public class AuthProviders :
        NSObject,
        Google.SignIn.ISignInDelegate,
        IASAuthorizationControllerDelegate,
        IASAuthorizationControllerPresentationContextProviding
    {
        #region Fields
        private LoginManager facebookLoginManager;
        private DiscourseLoginClient discourseLoginClient;
        #endregion

        #region Events
        public event EventHandler? AuthProviderLoginFailed;
        #endregion

        #region Private Methods
        void PrepareClients()
        {
            ClientApplication.Instance.ClientSettings.ServerUrl = new Uri(KeyValueStore.GetString(SETTINGS, "framework_url"));

#if PRODUCTION_RELEASE
            ClientApplication.Instance.ClientSettings.ClientId = "YOUR_PRODUCTION_CLIENT_ID";
#else
            if (ClientApplication.Instance.ClientSettings.Debug)
                ClientApplication.Instance.ClientSettings.ClientId = "YOUR_DEBUG_CLIENT_ID";
            else
                ClientApplication.Instance.ClientSettings.ClientId = "YOUR_CLIENT_ID";
#endif
        }
        #endregion

        #region Public Methods
        public async void FacebookLogin()
        {
            // If signed into the RenleLix Framework
            if (ClientApplication.Instance.State == ClientApplication.ClientState.Running)
            {
                // Perform Facebook login
                var loginManager = new LoginManager();
                loginManager.LogOut();
                PerformFacebookLogin(AccessToken.CurrentAccessToken);
            }
            // If the authentication failed for some reason
            else if (ClientApplication.Instance.State != ClientApplication.ClientState.Running)
            {
                NSError error = null;

                // Clear cached Facebook session
                LoginManager loginManager = new LoginManager();
                loginManager.LogOut();

                try
                {
                    // Wait for client to login with Framework
                    await ClientApplication.Instance.Login();

                    // Register for push notifications after sign in
                    ClientApplication.Instance.UserNotificationCenter.UserNotificationCenterDelegate = new PushNotificationCenterDelegate();
                    await ClientApplication.Instance.UserNotificationCenter.RegisterForRemoteNotificationsAsync();
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Debug.WriteLine(ex.ToString());
                }

                // Check if login succeeded
                if (ClientApplication.Instance.State == ClientApplication.ClientState.Running)
                {
                    PerformFacebookLogin(AccessToken.CurrentAccessToken);
                }
                // If login had some errors
                else
                {
                    UIApplication.SharedApplication.BeginInvokeOnMainThread(() =>
                    {
                        AuthProviderLoginFailed?.Invoke(error, EventArgs.Empty);
                    });
                    Logout();
                }
            }
        }

        void PerformFacebookLogin(AccessToken accessToken)
        {
            //Link the signed in Facebook account
            var socialLinkRequest = (new SocialLinkRequest() { SocialProvider = "facebook", Token = accessToken?.TokenString });
            Task.Run(async () =>
            {
                bool result = false;
                try
                {
                    result = await ClientApplication.Instance.MyAccount.LinkSocialAccountAsync(socialLinkRequest);
                    if (result)
                        Debug.WriteLine($"User succeded {nameof(PerformFacebookLogin)}");
                    else
                        Debug.WriteLine($"User failed {nameof(PerformFacebookLogin)}");
                }
                catch (HttpRequestException ex)
                {
                    if (ex.InnerException is WebException exception
                        && exception.Response is HttpWebResponse webResponse
                        && webResponse is not null)
                    {
                        UIApplication.SharedApplication.BeginInvokeOnMainThread(() =>
                        {
                            AuthProviderLoginFailed?.Invoke(webResponse.StatusCode, EventArgs.Empty);
                        });
                    }
                    else
                    {
                        UIApplication.SharedApplication.BeginInvokeOnMainThread(() =>
                        {
                            AuthProviderLoginFailed?.Invoke(null, EventArgs.Empty);
                        });
                        Logout();
                    }
                }
                catch (Exception ex)
                {
                    UIApplication.SharedApplication.BeginInvokeOnMainThread(() =>
                    {
                        AuthProviderLoginFailed?.Invoke(null, EventArgs.Empty);
                    });
                    Logout();
                }
                finally
                {
                    if (ClientApplication.Instance.State != ClientApplication.ClientState.Running || !result)
                    {
                        UIApplication.SharedApplication.BeginInvokeOnMainThread(() =>
                        {
                            AuthProviderLoginFailed?.Invoke(null, EventArgs.Empty);
                        });
                        Logout();
                    }
                }
            });
        }

        public async void GoogleLogin()
        {
            // If signed into the RenleLix Framework
            if (ClientApplication.Instance.State == ClientApplication.ClientState.Running)
            {
                // Perform Google login
                Google.SignIn.SignIn.SharedInstance.Delegate = this;
                Google.SignIn.SignIn.SharedInstance.PresentingViewController = UIApplication.SharedApplication.Windows[0].RootViewController;
                Google.SignIn.SignIn.SharedInstance.SignOutUser();
                Google.SignIn.SignIn.SharedInstance.SignInUser();
            }
            // If the authentication failed for some reason
            else if (ClientApplication.Instance.State != ClientApplication.ClientState.Running)
            {
                NSError error = null;

                // Clear cached Google session
                Google.SignIn.SignIn.SharedInstance.Delegate = this;
                Google.SignIn.SignIn.SharedInstance.PresentingViewController = UIApplication.SharedApplication.Windows[0].RootViewController;
                Google.SignIn.SignIn.SharedInstance.SignOutUser();

                try
                {
                    // Wait for client to login with Framework
                    await ClientApplication.Instance.Login();

                    // Register for push notifications after sign in
                    ClientApplication.Instance.UserNotificationCenter.UserNotificationCenterDelegate = new PushNotificationCenterDelegate();
                    await ClientApplication.Instance.UserNotificationCenter.RegisterForRemoteNotificationsAsync();
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Debug.WriteLine(ex.ToString());
                }

                // Check if login succeeded
                if (ClientApplication.Instance.State == ClientApplication.ClientState.Running)
                {
                    // Perform Google login
                    Google.SignIn.SignIn.SharedInstance.Delegate = this;
                    Google.SignIn.SignIn.SharedInstance.PresentingViewController = UIApplication.SharedApplication.Windows[0].RootViewController;
                    Google.SignIn.SignIn.SharedInstance.SignInUser();
                }
                // If login had some errors
                else
                {
                    UIApplication.SharedApplication.BeginInvokeOnMainThread(() =>
                    {
                        AuthProviderLoginFailed?.Invoke(error, EventArgs.Empty);
                    });
                    Logout();
                }
            }
        }

        public void DidSignIn(Google.SignIn.SignIn signIn, Google.SignIn.GoogleUser user, NSError? error)
        {
            // Perform any operations on signed in user here.
            if (error is not null)
            {
                // Error has occurd while sign in, notify user.
                UIApplication.SharedApplication.BeginInvokeOnMainThread(() =>
                {
                    AuthProviderLoginFailed?.Invoke(error, EventArgs.Empty);
                });
                Logout();
                return;
            }

            //User successfully signed in with Google
            var socialLinkRequest = (new SocialLinkRequest() { SocialProvider = "google", Token = user.Authentication?.IdToken ?? string.Empty });
            Task.Run(async () =>
            {
                bool result = false;
                try
                {
                    result = await ClientApplication.Instance.MyAccount.LinkSocialAccountAsync(socialLinkRequest);
                    if (result)
                        Debug.WriteLine($"User succeded {nameof(DidSignIn)}");
                    else
                        Debug.WriteLine($"User failed {nameof(DidSignIn)}");
                }
                catch (HttpRequestException ex)
                {
                    if (ex.InnerException is WebException exception
                        && exception.Response is HttpWebResponse webResponse
                        && webResponse is not null)
                    {
                        UIApplication.SharedApplication.BeginInvokeOnMainThread(() =>
                        {
                            AuthProviderLoginFailed?.Invoke(webResponse.StatusCode, EventArgs.Empty);
                        });
                    }
                    else
                    {
                        UIApplication.SharedApplication.BeginInvokeOnMainThread(() =>
                        {
                            AuthProviderLoginFailed?.Invoke(null, EventArgs.Empty);
                        });
                        Logout();
                    }
                }
                catch (Exception ex)
                {
                    UIApplication.SharedApplication.BeginInvokeOnMainThread(() =>
                    {
                        AuthProviderLoginFailed?.Invoke(null, EventArgs.Empty);
                    });
                    Logout();
                }
                finally
                {
                    if (ClientApplication.Instance.State != ClientApplication.ClientState.Running || !result)
                    {
                        UIApplication.SharedApplication.BeginInvokeOnMainThread(() =>
                        {
                            AuthProviderLoginFailed?.Invoke(null, EventArgs.Empty);
                        });
                        Logout();
                    }
                }
            });
        }

        public async void SignInWithApple()
        {
            // If signed into the RenleLix Framework
            if (ClientApplication.Instance.State == ClientApplication.ClientState.Running)
            {
                using var appleIDProvider = new ASAuthorizationAppleIdProvider();
                using ASAuthorizationAppleIdRequest request = appleIDProvider.CreateRequest();
                request.RequestedScopes = new ASAuthorizationScope[] { ASAuthorizationScope.Email, ASAuthorizationScope.FullName };

                using ASAuthorizationController authorizationController = new ASAuthorizationController(new ASAuthorizationRequest[] { request });
                authorizationController.Delegate = this;
                authorizationController.PresentationContextProvider = this;
                authorizationController.PerformRequests();
            }
            // If the authentication failed for some reason
            else if (ClientApplication.Instance.State != ClientApplication.ClientState.Running)
            {
                NSError error = null;
                try
                {
                    // Wait for client to login with Framework
                    await ClientApplication.Instance.Login();

                    // Register for push notifications after sign in
                    ClientApplication.Instance.UserNotificationCenter.UserNotificationCenterDelegate = new PushNotificationCenterDelegate();
                    await ClientApplication.Instance.UserNotificationCenter.RegisterForRemoteNotificationsAsync();
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Debug.WriteLine(ex.ToString());
                }

                // Check if login succeeded
                if (ClientApplication.Instance.State == ClientApplication.ClientState.Running)
                {
                    using var appleIDProvider = new ASAuthorizationAppleIdProvider();
                    using ASAuthorizationAppleIdRequest request = appleIDProvider.CreateRequest();
                    request.RequestedScopes = new ASAuthorizationScope[] { ASAuthorizationScope.Email, ASAuthorizationScope.FullName };
                    using ASAuthorizationController authorizationController = new ASAuthorizationController(new ASAuthorizationRequest[] { request });
                    authorizationController.Delegate = this;
                    authorizationController.PresentationContextProvider = this;
                    authorizationController.PerformRequests();
                }
                // If login had some errors
                else
                {
                    UIApplication.SharedApplication.BeginInvokeOnMainThread(() =>
                    {
                        AuthProviderLoginFailed?.Invoke(error, EventArgs.Empty);
                    });
                    Logout();
                }
            }
        }

        [Export("authorizationController:didCompleteWithAuthorization:")]
        public void DidComplete(ASAuthorizationController controller, ASAuthorization authorization)
        {
            var appleIdCredential = authorization.GetCredential<ASAuthorizationAppleIdCredential>();
            if (appleIdCredential is not null)
            {
                //User successfully signed in with Apple
                var socialLinkRequest = (new SocialLinkRequest() { SocialProvider = "apple", Token = new NSString(appleIdCredential.IdentityToken, NSStringEncoding.UTF8).ToString() });
                Task.Run(async () =>
                {
                    bool result = false;
                    try
                    {
                        result = await ClientApplication.Instance.MyAccount.LinkSocialAccountAsync(socialLinkRequest);
                    }
                    catch (Exception ex)
                    {
                        Debug.WriteLine(ex.ToString());
                    }
                    if (result)
                    {
                        Debug.WriteLine($"User succeded {nameof(DidComplete)}");
                    }
                    else if (!result)
                    {
                        UIApplication.SharedApplication.BeginInvokeOnMainThread(() =>
                        {
                            AuthProviderLoginFailed?.Invoke(null, EventArgs.Empty);
                        });
                        Debug.WriteLine($"User failed {nameof(DidComplete)}");
                        Logout();
                    }
                });
            }
        }
        [Export("authorizationController:didCompleteWithError:")]
        public void DidComplete(ASAuthorizationController controller, NSError error)
        {
            // Handle error.
            UIApplication.SharedApplication.BeginInvokeOnMainThread(() =>
            {
                AuthProviderLoginFailed?.Invoke(error, EventArgs.Empty);
            });
        }

        #pragma warning disable CA1822 // Mark members as static
        public async void DiscourseLogin()
        #pragma warning restore CA1822 // Mark members as static
        {
            // If signed into the RenleLix Framework
            if (ClientApplication.Instance.State == ClientApplication.ClientState.Running)
            {
                var device = DeviceInfo.Instance;
                // Get the UID of the logged in user from the Framework
                var uid = ClientApplication.Instance.MyAccount.Uid;
                // Check if client is already logged
                var response = await discourseLoginClient.PreLogin(uid, device?.Manufacturer ?? "Unknown", device?.Name ?? "Unknown");
                // If successful
                if (response?.UserApiKey is not null && response.Nonce is not null)
                {
                    // Send the encrypted payload to Discourse for validation
                    var authActivity = new Discourse.Mobile.Connect.DiscourseAuthenticationActivity(response.UserApiKey, response.Nonce);

                    _ = await authActivity.Authenticate();
                }
            }
        }

        public void Logout()
        {
            LoginManager manager = new LoginManager();
            manager.LogOut();
            Google.SignIn.SignIn.SharedInstance.SignOutUser();
        }
        #endregion
    }
}
