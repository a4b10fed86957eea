/*
 * Holds the client's authentication state: the parsed and raw access token, the user, the
 * subscription, the profile picture render target and flags. Derived properties answer whether the
 * token is usable and whether the user is logged in, linked or connected.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using System.Text.Json.Serialization;
using System.IdentityModel.Tokens.Jwt;
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// As a struct, reading it yields a copy, so changes must be assigned back to the owner's
    /// field.
    /// </summary>
    public struct AuthStatus
	{
    [JsonIgnore]
    public JwtSecurityToken AccessToken;

    public string RawAccessToken;
    public User User;
    [JsonIgnore]
    public Subscription Subscription;

    [JsonIgnore]
    public RenderTarget2D ProfilePictureRenderTarget;

    [JsonIgnore]
    public bool IsProfilePictureLoading;

    public DateTime LastUpdated;

    public bool ShowUsernameInFlight;
    #region Status
    [JsonIgnore]
    public bool HasValidAccessToken
    {
      get { return AccessToken != null && !Jwt.IsExpired(AccessToken); }
    }

    [JsonIgnore]
    public bool LoggedIn
    {
      get { return User != null; }
    }

    [JsonIgnore]
    public bool IsSubscriptionValid
    {
      get { return Subscription != null; }
    }

    [JsonIgnore]
    public bool IsConnectedWithDiscourse
    {
      get { return User != null && User.DiscourseUser != null; }
    }

    [JsonIgnore]
    public bool IsLinked
    {
      get { return User != null && User.LoginId != null; }
    }

    [JsonIgnore]
    public string Username
    {
      get
      {
        // Exposes DiscourseUser's name only when the account is connected and the app setting
        // allows it; otherwise returns null.
        if (IsConnectedWithDiscourse && ApplicationSettings.Instance.ShowUsernameInFlight)
        {
          return User.DiscourseUser.Username;
        }

        return null;
      }
    }
    #endregion Status
  }
}
