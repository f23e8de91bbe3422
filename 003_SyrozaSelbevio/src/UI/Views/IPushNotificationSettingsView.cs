/*
 * Settings list filled by SetOptions. It exposes whether OS push notifications are enabled and a
 * dialog guide string, with a toggle-all event and label.
 */
using System;
using System.Collections.Generic;

namespace Syroza.Selbevio.UI.Views
{
	public interface IPushNotificationSettingsView : IHeaderedView, IListView<PushNotificationSetting>
	{
		string EnablePushNotificationsDialogGuide { get; }
		bool OSPushNotificationsEnabled { get; }

		void SetToggleAllNotificationsText(string text);

		event EventHandler ToggleAllNotificationsActivated;

		void SetOptions(IList<PushNotificationSetting> options);
	}
}
