/*
 * Turns error codes into localized messages and shows them in a modal alert, optionally labelled
 * as a retry that runs a caller's callback. HandleErrorMessage builds on the lookup in
 * GetErrorMessage. The file also defines an exception that carries a display title next to its
 * message.
 */
using Alvatec.InfiniteRunway.Resources;
using System;

namespace Alvatec.InfiniteRunway
{
	public class ErrorManager
	{
		/// <summary>
		/// Read from the resources once, when the class is initialized, so a later change of UI
		/// culture does not update it.
		/// </summary>
		public static string TileSystemDiskFull = AppResources.Error_TileSystemDiskFull;
		/// <summary>
		/// Starts from the generic server-connection message and swaps in a specific resource for
		/// each of thirteen listed codes. Every template gets the numeric code as its only format
		/// argument, so any unlisted code still yields the generic text with its number.
		/// </summary>
		public static string GetErrorMessage(ErrorCode error)
		{
			string result = string.Format(AppResources.Error_GenericServerConnection, (int)error);
			if (error == ErrorCode.AccountAlreadyInUse)
			{
				result = string.Format(AppResources.Error_AccountAlreadyInUse, (int)error);
			}
			else if (error == ErrorCode.AuthProviderFailure)
			{
				result = string.Format(AppResources.Error_AuthProviderFailure, (int)error);
			}
			else if (error == ErrorCode.InvalidToken)
			{
				result = string.Format(AppResources.Error_InvalidToken, (int)error);
			}
			else if (error == ErrorCode.MissingRequestParameters)
			{
				result = string.Format(AppResources.Error_MissingRequestParameters, (int)error);
			}
			else if (error == ErrorCode.NetworkError)
			{
				result = string.Format(AppResources.Error_NetworkError, (int)error);
			}
			else if (error == ErrorCode.UserNotFound)
			{
				result = string.Format(AppResources.Error_UserNotFound, (int)error);
			}
			else if (error == ErrorCode.EndpointError)
			{
				result = string.Format(AppResources.Error_EndpointError, (int)error);
			}
			else if (error == ErrorCode.EndpointNotAuthorized)
			{
				result = string.Format(AppResources.Error_EndpointNotAuthorized, (int)error);
			}
			else if (error == ErrorCode.EndpointTimeout)
			{
				result = string.Format(AppResources.Error_EndpointTimeout, (int)error);
			}
			else if (error == ErrorCode.InvalidInput)
			{
				result = string.Format(AppResources.Error_InvalidInput, (int)error);
			}
			else if (error == ErrorCode.AccountSuspended)
			{
				result = string.Format(AppResources.Error_AccountSuspended, (int)error);
			}
			else if (error == ErrorCode.DataNotLoaded)
			{
				result = string.Format(AppResources.Error_DataNotLoaded, (int)error);
			}
			else if (error == ErrorCode.ATCSessionNotFound)
			{
				result = string.Format(AppResources.Error_ATCSessionNotFound, (int)error);
			}
			return result;
		}
		/// <summary>
		/// The button reads Retry when canRetry is true and Ok otherwise. In both cases, pressing
		/// it (the main action) invokes callback; a null callback or any other result does nothing.
		/// </summary>
		public static void HandleErrorMessage(ErrorCode error, bool canRetry, Action callback)
		{
			ModalAlert.Show(AppResources.Error_Error, ErrorManager.GetErrorMessage(error), canRetry ? AppResources.Global_Retry : AppResources.Global_Ok, null, delegate(ModalAlert.ModalAlertResult result)
			{
				if (result == ModalAlert.ModalAlertResult.MainAction && callback != null)
				{
					callback();
				}
			});
		}
	}
	/// <summary>
	/// Carries a message plus a title for display, and the constructor keeps any non-empty title
	/// exactly as given.
	/// </summary>
	public class RenleLixUserException : Exception
	{
		public string ErrorTitle
		{
			get;
			set;
		}
		/// <summary>
		/// A null or empty title falls back to "RenleLix".
		/// </summary>
		public RenleLixUserException(string msg, string title = null) : base(msg)
		{
			if (!string.IsNullOrEmpty(title))
			{
				ErrorTitle = title;
				return;
			}
			ErrorTitle = "RenleLix";
		}
	}
}
