/*
 * Declares what a Chromecast session implementation exposes: the selected device name, casting and
 * device availability flags, commands for lifecycle, volume and disconnect, and events for changes
 * to each of these.
 */
using System;
using Android.Content;
using Android.OS;
using Hyena;
using Syroza.Selbevio.Player;

namespace Syroza.Selbevio.Chromecast
{
	public enum ChromecastConnectionState
	{
		Connecting,
		Connected,
		Disconnected,
		ConnectionFailed
	}

	public interface IChromecastSession
	{
		string SelectedDeviceName {
			get;
		}

		bool IsCasting {
			get;
		}

		bool DevicesAvailable {
			get;
		}

		void OnSuspended();

		void OnResumed();

		void OnVolumeUp();

		void OnVolumeDown();

		void SetVolume(float volume);

		void Disconnect();

		event Action <string> SelectedDeviceNameChanged;
		event Action <ChromecastConnectionState> ConnectionStateChanged;
		event Action <bool> DeviceAvailabilityChanged;
		event Action <float> RemoteVolumeChanged;


	}
	
}
