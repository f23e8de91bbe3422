/*
 * Decides when to show a billing-failure reminder from two timestamps in the current user's prefs:
 * when the failure banner started and when the user last dismissed it temporarily.
 * ShowNotificationIfBillingFailure reads the injected clock, calls the display callback inside the
 * allowed window, and clears both timestamps once the maximum span has passed. The dismissal
 * methods write those timestamps, both in memory and through the user service, and each sends a
 * metrics event. UserPrefsExtensions turns the stored timestamps into the next and final reminder
 * times.
 */
using System;
using System.Collections.Generic;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Net.Secret;
using Syroza.Selbevio.Util;

namespace Syroza.Selbevio
{
	public class BillingNotificationService : IBillingNotificationService
	{
		const string TAG = "BillingNotificationService";

		const string LogDateFormat = "yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fff'Z'";

		public BillingNotificationService(IUserService userService
			, IMetrics metricsService
			, IClockService clockService
			, Action notificationDisplayHandler
			, TimeSpan? notificationNextTimeSpan = null
			, TimeSpan? notificationMaxTimeSpan = null)
		{
			this.UserService = userService;
			this.MetricsService = metricsService;
			this.ClockService = clockService;
			this.NotificationDisplayHandler = notificationDisplayHandler;

			// A null argument falls back to the defaults: one day between reminders and a
			// seven-day window.
			this.NotificationNextTimeSpan = notificationNextTimeSpan.HasValue
				? notificationNextTimeSpan.Value
				: BillingNotificationService.DefaultNotificationNextTimeSpan;

			this.NotificationMaxTimeSpan = notificationMaxTimeSpan.HasValue
				? notificationMaxTimeSpan.Value
				: BillingNotificationService.DefaultNotificationMaxTimeSpan;
		}

		// ---

		IUserService UserService { get; set; }

		IMetrics MetricsService { get; set; }

		IClockService ClockService { get; set; }

		Action NotificationDisplayHandler { get; set; }

		// ---

		static readonly TimeSpan DefaultNotificationNextTimeSpan = TimeSpan.FromDays(1);

		public TimeSpan NotificationNextTimeSpan { get; private set; }

		static readonly TimeSpan DefaultNotificationMaxTimeSpan = TimeSpan.FromDays(7);

		public TimeSpan NotificationMaxTimeSpan { get; private set; }

		// ---

		public void ShowNotificationIfBillingFailure()
		{
			var user = this.UserService.CurrentUser;
			// Nothing happens until a banner start date exists, which also lets the extension
			// methods below read .Value safely.
			if (user == null || user.UserPrefs == null || !user.UserPrefs.BillingFailureBannerStartedOn.HasValue)
			{
				return;
			}

			var userPrefs = this.UserService.CurrentUser.UserPrefs;
			var nowDateUtc = this.ClockService.UtcNow;

			// Assure some values.
			if (userPrefs.BillingFailureBannerStartedOn.HasValue && 
				!userPrefs.BillingFailureNotificationDismissedOn.HasValue)
			{
				userPrefs.BillingFailureBannerStartedOn = nowDateUtc;
				this.UserService.UpdateUserPref(UserPrefs.BillingFailureBannerStartedOnKey, nowDateUtc);
			}

			// Determine if within valid range to display notification.
			var maxNotificationDateUtc = userPrefs.GetMaxNotificationDateUtc(NotificationMaxTimeSpan);

			var nextNotificationDateUtc = nowDateUtc; // Assume, we are starting at first failure.
			if (userPrefs.BillingFailureNotificationDismissedOn.HasValue) // Otherwise, we need now to next notification.
			{
				nextNotificationDateUtc = userPrefs.GetNextNotificationDateUtc(NotificationNextTimeSpan);
			}
			// Example: dismissed on day 2 with a one-day span gives a next date of day 3, so a
			// call on day 2.5 shows nothing, day 3 shows, and day 7 or later shows nothing.
			var shouldShowNotification = nowDateUtc >= nextNotificationDateUtc && nowDateUtc < maxNotificationDateUtc;

			var shouldClearNotificationUserPrefs = nowDateUtc >= maxNotificationDateUtc;

			// Notification
			if (shouldShowNotification)
			{
				this.NotificationDisplayHandler();
				MetricsService.SendSegmentEvent(SegmentIOEventType.BillingNotificationSeen);
			}

			// User Prefs
			if (shouldClearNotificationUserPrefs)
			{
				ClearBillingNotificationUserPrefs();
			}
		}

		// ---

		public void NotificationDismissedPermanently()
		{
			ClearBillingNotificationUserPrefs();
			MetricsService.SendSegmentEvent(SegmentIOEventType.BillingNotificationPermDismissed);
		}

		/// <summary>
		/// Clears the timestamps in memory and in storage; it reads the prefs without a null check,
		/// so callers need a current user that has prefs.
		/// </summary>
		void ClearBillingNotificationUserPrefs()
		{
			var userPrefs = this.UserService.CurrentUser.UserPrefs;
			userPrefs.BillingFailureBannerStartedOn = null;
			userPrefs.BillingFailureNotificationDismissedOn = null;

			this.UserService.UpdateUserPrefs(new Dictionary<string, object> {
				{ UserPrefs.BillingFailureBannerStartedOnKey, null },
				{ UserPrefs.BillingFailureNotificationDismissedOnKey, null }
			});
		}

		// ---

		public void NotificationDismissedTemporarily()
		{
			// The recorded time starts the wait of NotificationNextTimeSpan before the next
			// reminder.
			var notificationDismissedDate = this.ClockService.UtcNow;

			var userPrefs = this.UserService.CurrentUser.UserPrefs;
			userPrefs.BillingFailureNotificationDismissedOn = notificationDismissedDate;
			this.UserService.UpdateUserPref(UserPrefs.BillingFailureNotificationDismissedOnKey,
				notificationDismissedDate);

			MetricsService.SendSegmentEvent(SegmentIOEventType.BillingNotificationTempDismissed);
		}
	}

	internal static class UserPrefsExtensions
	{
		/// <summary>
		/// Value throws if the timestamp is null, so callers check HasValue first.
		/// </summary>
		public static DateTime GetMaxNotificationDateUtc(this UserPrefs userPrefs, TimeSpan maxTimeSpan)
		{
			return userPrefs.BillingFailureBannerStartedOn.Value.Add(maxTimeSpan);
		}

		public static DateTime GetNextNotificationDateUtc(this UserPrefs userPrefs, TimeSpan nextTimeSpan)
		{
			return userPrefs.BillingFailureNotificationDismissedOn.Value.Add(nextTimeSpan);
		}
	}
}
