using System;
using System.Threading.Tasks;
using Alvatec.InfiniteRunway.Cloud;
using ResponseMessage = RenleLix.DataTypes.ResponseMessage;

namespace Alvatec.InfiniteRunway
{
	/// <summary>
	/// The e-mail and password account of the older account pages: the player is online while the
	/// AuthManager holds a signed-in user. The outcome events are raised when the server has answered, as the
	/// AuthManager's are.
	/// </summary>
	public partial class RenleLixCloudService
	{
		public event EventHandler AuthenticationCompleted;
		public event EventHandler<AuthenticationEventArgs> AuthenticationFailed;
		public event EventHandler UserCreationCompleted;
		public event EventHandler<AuthenticationEventArgs> UserCreationFailed;
		public event EventHandler UsernameChangeStarted;
		public event EventHandler UsernameChangedSuccessfully;
		public event EventHandler<UsernameChangedEventArgs> UsernameChangedFailed;

		public bool IsAuthenticated => InfiniteRunwayGame.Instance.AuthManager.Status.LoggedIn;

		public ConnectionStatus ConnectionStatus => IsAuthenticated ? ConnectionStatus.Online : ConnectionStatus.Offline;

		public User User => InfiniteRunwayGame.Instance.AuthManager.Status.User;

		public bool IsLoggedIn => IsAuthenticated;

		public CurrentUserInfo CurrentUser => CurrentUserInfo;

		/// <summary>
		/// Signs in with the e-mail and the password's hash (CryptoHelper.GetHash).
		/// </summary>
		public async void Authenticate(string email, byte[] password)
		{
			var error = await InfiniteRunwayGame.Instance.AuthManager.AuthenticateWithPassword(email, password);
			if (error == ErrorCode.None)
				AuthenticationCompleted?.Invoke(this, EventArgs.Empty);
			else
				AuthenticationFailed?.Invoke(this, new AuthenticationEventArgs(error == ErrorCode.UserNotFound ? ResponseMessage.UnknownUser :
					error == ErrorCode.AuthProviderFailure ? ResponseMessage.IncorrectPassword : ResponseMessage.UnknownError));
		}

		public void LogOut()
		{
			InfiniteRunwayGame.Instance.AuthManager.Logout();
		}

		/// <summary>
		/// The answer's code is the older API's ResponseMessage (OK, EmailAlreadyInUse, UsernameTaken, ...).
		/// </summary>
		public async void CreateUser(string email, string password, string username)
		{
			var status = ResponseMessage.UnknownError;
			try
			{
				var response = await ApiCall.CreateUser(new UserInfo { Email = email, Password = password, DisplayName = username });
				if (response != null)
					status = (ResponseMessage)response.Code;
			}
			catch (Exception)
			{
			}

			if (status == ResponseMessage.OK)
				UserCreationCompleted?.Invoke(this, EventArgs.Empty);
			else
				UserCreationFailed?.Invoke(this, new AuthenticationEventArgs(status));
		}

		internal override async void UpdateDisplayName(string username)
		{
			UsernameChangeStarted?.Invoke(this, EventArgs.Empty);
			if (await InfiniteRunwayGame.Instance.AuthManager.UpdateUsername(username))
				UsernameChangedSuccessfully?.Invoke(this, EventArgs.Empty);
			else
				UsernameChangedFailed?.Invoke(this, new UsernameChangedEventArgs());
		}
	}
}
