/*
 * Tracks how long one displayed message has been shown. A stopwatch started at construction
 * measures its age, and HasTimedOut compares that age with a limit derived from Severity.
 */
using Alvatec;
using Alvatec.Framework;
using Alvatec.InfiniteRunway;
using Alvatec.Inputs;
using Microsoft.Xna.Framework;
using Alvatec.Graphics;
using System;
using Alvatec.Calculations;
using Alvatec.Content;
using Alvatec.InfiniteRunway.Core;

namespace Alvatec.InfiniteRunway
{
	public class MessageItem
	{
		System.Diagnostics.Stopwatch timer;

		#region Public properties

		/// <summary>
		/// The setter discards its value; the time limit comes only from Severity.
		/// </summary>
		public TimeSpan Timeout { set { } }
		public string Message { set; private get; }

		public MessageType Severity { set; private get; }

		/// <summary>
		/// The limit is MessageDuration times the severity's enum value plus one; for example, a
		/// value of 2 allows three times MessageDuration.
		/// </summary>
		public bool HasTimedOut => timer.Elapsed > ((int)Severity + 1) * UIConfiguration.MessageDuration;

        #endregion

        #region Constructors

        public MessageItem()
        {
            timer = System.Diagnostics.Stopwatch.StartNew();
        }

        #endregion

        #region Inherited methods
        internal void ResetTimeout()
		{

		}

		public Action Action { set; private get; }

		public int MessageID { set; private get; }
	}
    #endregion
}
