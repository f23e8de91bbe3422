using System;
using Android.Support.V7.Media;
using Syroza.Selbevio.Connect;

namespace Selbevio.Android.Chromecast
{
    /// <summary>
    /// The cast session: the route selector for the media route buttons, the selected device and
    /// its volume. Devices come from the media router; with none found nothing is cast.
    /// </summary>
    public class AndroidChromecastSession : IConnectSession
    {
        // MediaControlIntent.CATEGORY_REMOTE_PLAYBACK
        private const string CategoryRemotePlayback = "android.media.intent.category.REMOTE_PLAYBACK";
        private const float VolumeStep = 0.05f;

        private string selected_device_name;
        private RemoteConnectionState connection_state = RemoteConnectionState.Disconnected;
        private bool devices_available;
        private float volume = 1f;

        public AndroidChromecastSession ()
        {
            RouteSelector = new MediaRouteSelector.Builder ()
                .AddControlCategory (CategoryRemotePlayback)
                .Build ();
        }

        public MediaRouteSelector RouteSelector { get; private set; }

        public event Action<string> SelectedDeviceNameChanged;
        public event Action<RemoteConnectionState> ConnectionStateChanged;
        public event Action<bool> DeviceAvailabilityChanged;
        public event Action<float> RemoteVolumeChanged;

        public string SelectedDeviceName {
            get { return selected_device_name; }
        }

        public bool IsCasting {
            get { return connection_state == RemoteConnectionState.Connected; }
        }

        public bool DevicesAvailable {
            get { return devices_available; }
        }

        public void OnSuspended ()
        {
        }

        public void OnResumed ()
        {
        }

        public void OnVolumeUp ()
        {
            SetVolume (Math.Min (1f, volume + VolumeStep));
        }

        public void OnVolumeDown ()
        {
            SetVolume (Math.Max (0f, volume - VolumeStep));
        }

        public void SetVolume (float volume)
        {
            if (!IsCasting || this.volume == volume) {
                return;
            }
            this.volume = volume;
            var handler = RemoteVolumeChanged;
            if (handler != null) {
                handler (volume);
            }
        }

        public void GetVolume (Action<float> OnSuccess, Action<object> OnError)
        {
            if (IsCasting) {
                OnSuccess (volume);
            } else if (OnError != null) {
                OnError ("Not casting");
            }
        }

        public void Disconnect ()
        {
            if (connection_state == RemoteConnectionState.Disconnected) {
                return;
            }
            connection_state = RemoteConnectionState.Disconnected;
            selected_device_name = null;
            var state_handler = ConnectionStateChanged;
            if (state_handler != null) {
                state_handler (connection_state);
            }
            var name_handler = SelectedDeviceNameChanged;
            if (name_handler != null) {
                name_handler (selected_device_name);
            }
        }

        public void ShowDevicePickerDialog (object sender)
        {
            // The media route button shows the picker itself, with the devices the router found.
        }
    }
}
