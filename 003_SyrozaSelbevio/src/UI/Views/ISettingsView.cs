/*
 * Declares the settings screen. It raises events for subscribing, sign-out, gift cards, legal
 * pages, refresh, user and download reset. It reports chosen Wi-Fi, cellular and offline stream
 * qualities and the auto-sync setting. Setters drive account details, section visibility, quality
 * options and subscription, trial and gift-card progress.
 */
using System;
using System.Collections.Generic;
using Syroza.Selbevio.Local.Sync;
using Syroza.Selbevio.Player;

namespace Syroza.Selbevio.UI.Views
{
	public interface ISettingsView : IView, IHeaderedView
	{
		event EventHandler SubscribeButtonActivated;
		event EventHandler SignOutButtonActivated;
		event EventHandler GiftCardActivated;
		event EventHandler TermsOfServiceActivated;
		event EventHandler PrivacyPolicyActivated;
        event EventHandler OfflineStreamQualityActivated;
		event EventHandler RefreshNeeded;
		event EventHandler UserActivated;
		event EventHandler ResetDownloadsActivated;

		/// <summary>
		/// Each quality choice is raised with the sender and the chosen StreamQuality, one event
		/// per network type plus offline.
		/// </summary>
		event Action<object, StreamQuality> WifiStreamQualityChosen;
		event Action<object, StreamQuality> CellularStreamQualityChosen;
		event Action<object, StreamQuality> OfflineStreamQualityChosen;
		event Action<object, AutoSyncSetting> AutoSyncSettingChosen;

		void SetUserName (string name);
		void SetUserIcon (Uri uri);

		void SetAccountType (string account_type, string subtitle);

		void SetSubscribeButtonVisible(bool visible);

		void SetSubscribeButtonEnabled(bool enabled);

		void SetGiftCardButtonEnabled(bool enabled);

		void SetSubscribeButtonTitle(string actionTitle);

		void SetSubscriptionHeaders(string title, string message);

		void SetStreamingSectionVisible(bool visible);

		void SetDownloadsSectionVisible(bool visible);

		void SetDownloadsQualityVisible(bool visible);

		void SetAutoSyncStatus(AutoSyncSetting status);

		/// <summary>
		/// Each current quality is paired with an int bitrate, matching the quality-to-bitrate
		/// pairs in the options list.
		/// </summary>
		void SetWifiStreamQuality(StreamQuality quality, int bitrate);

		void SetCellularStreamQuality(StreamQuality quality, int bitrate);

		void SetOfflineStreamQuality(StreamQuality quality, int bitrate);

		/// <summary>
		/// Options come as StreamQuality-to-int pairs. The recommended value per network, the
		/// premium level and the one to mark with an asterisk are passed alongside.
		/// </summary>
		void SetAvailableStreamQualityOptions(IList<KeyValuePair<StreamQuality, int>> options,
			StreamQuality recommendedWifi, StreamQuality recommendedCellular, StreamQuality recommendedOffline,
			StreamQuality premium, StreamQuality asteriskQuality);

        void ShowOfflineQualitySettings();
        void ShowAutoSyncSettings();

        void SetHasAdvancedSettings(bool hasAdvancedSettings);

        /// <summary>
        /// Progress calls come in Started and Finished pairs, and only the mobile trial finish
        /// carries a message.
        /// </summary>
        void OnSubscribeStarted();
        void OnStartMobileTrialStarted();
        void OnSubscribeFinished(bool success);
        void OnStartMobileTrialFinished(bool success, string message);

        void OnGiftCardApplyStarted();
        void OnGiftCardApplyFinished(bool success);

		void SetPremiumStreamQualityAvailable(bool hasUnlimited);

		void SetResetDownloadsVisible(bool visible);
		void SetInTrialQuality(bool isInTrial);
	}
}
