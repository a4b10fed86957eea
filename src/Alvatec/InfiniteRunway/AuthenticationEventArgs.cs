using System;
using RenleLix.DataTypes;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Why a sign-in or an account creation failed.
    /// </summary>
    public class AuthenticationEventArgs : EventArgs
    {
        public ResponseMessage Status { get; }

        public AuthenticationEventArgs(ResponseMessage status)
        {
            Status = status;
        }
    }
}
