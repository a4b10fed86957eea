/*
 * Wraps a single Google Analytics tracker for screen views, events and purchases. Start must run
 * before the logging methods, and until it succeeds the tracker stays null. Each logging method
 * catches all exceptions, so any failure, including a missing tracker, is silently ignored.
 */
using System;
using Android.Gms.Analytics;
using Android.Gms.Analytics.HitBuilders;
using Android.Util;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
	public static class Analytics
	{
		static Tracker tracker;
		private const string trackerID = "YOUR_TRACKER_ID";

		public static void Start()
		{
			try
			{
				GoogleAnalytics analytics = GoogleAnalytics.GetInstance(Game.Activity);
				// Queued hits are dispatched every 30 seconds.
				analytics.SetLocalDispatchPeriod(30);
				tracker = analytics.NewTracker(trackerID);
				tracker.EnableAutoActivityTracking(true);
				tracker.EnableExceptionReporting(false);
			}
			catch (Exception e)
			{
				
			}
		}

		public static void Stop()
		{
			
		}

		public static void LogViewChange(string view)
		{
			try
			{
				// The screen name stays set on the tracker, so later hits carry it as well.
				tracker.SetScreenName(view);
				tracker.Send(new ScreenViewBuilder().Build());
			}
			catch (Exception e)
			{
				
			}
		}

		/// <summary>
		/// Shared category strings for LogEvent callers.
		/// </summary>
		public const string CategoryIAP = "InAppPurchaseComplete";
		public const string CategoryFlightStatistics = "Flight Statistics";

		public static void LogEvent(string category, string action, string label, long value)
		{
			try
			{
				tracker.Send(new EventBuilder()
					.SetCategory(category)
					.SetAction(action)
					.SetLabel(label)
					.SetValue(value)
					.Build());
			}
			catch (Exception e)
			{
				
			}

		}

		/// <summary>
		/// Sends a transaction hit and then an item hit that share transactionId, with revenue
		/// computed as price times quantity, so 0.99 × 3 gives 2.97.
		/// </summary>
		public static void LogTransaction(string transactionId, string affiliation, string currencyCode,
			string productName, string productCode, string productCategory, float productPrice, int quantity)
		{
			try
			{
				tracker.Send(new TransactionBuilder()
					.SetTransactionId(transactionId)
					.SetAffiliation(affiliation)
					.SetRevenue(productPrice * quantity)
					.SetCurrencyCode(currencyCode)
					.Build());

				tracker.Send(new ItemBuilder()
					.SetTransactionId(transactionId)
					.SetCurrencyCode(currencyCode)
					.SetName(productName)
					.SetSku(productCode)
					.SetCategory(productCategory)
					.SetPrice(productPrice)
					.SetQuantity(quantity)
					.Build());
			}
			catch (Exception e)
			{
				
			}
		}
	}
}
