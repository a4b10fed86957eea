/*
 * Shows coded errors as modal alerts, and defines an exception that carries a message and an
 * optional title for failures shown to the user.
 */
using System;

namespace Alvatec.InfiniteRunway
{
	public class ErrorManager
	{
		public static void HandleErrorMessage(ErrorCode error, bool canRetry, Action callback)
		{
			var errorText = ErrorCodes.GetUserErrorText(error);
			var errorTitle = ErrorCodes.GetUserErrorTitle(error);
			// The alert is dismissed before the callback runs; with a null callback the alert only
			// closes.
			ModalAlert.Show(errorText, errorTitle, (result) =>
			{
				result.Dissmiss();
				if (callback != null)
				{
					callback();
				}
			});
		}
	}



	/// <summary>
	/// This can use for logic that required to display user alerts.
	/// </summary>
	public class RenleLixUserException : Exception
	{
        string errorTitle;


        public string ErrorTitle {
            get{return errorTitle;}
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set{errorTitle=value;}
        }

		/// <summary>
		/// Title defaults to null when only a message is given.
		/// </summary>
		public RenleLixUserException(string msg, string title=null):base(msg)
		{
			this.ErrorTitle=title;
		}
	}
}
