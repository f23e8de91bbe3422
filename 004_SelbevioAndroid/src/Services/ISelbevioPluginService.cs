/*
 * Contract for a plugin that a service drives through command intents, destruction, foreground
 * changes and session status events.
 */
using Android.Content;
using Syroza.Selbevio.Net.Secret;

namespace Selbevio.Android.Services
{
	public interface ISelbevioPluginService
	{
		void HandleCommand (Intent intent, int startId);

		void OnDestroy ();

		void OnForegroundStateChanged (bool isForeground);

		void OnSessionStatusChanged (object sender, SessionStatusArgs eventArgs);
	}
}
