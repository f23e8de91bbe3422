/*
 * Drives casting through the Android media router. The constructor registers a callback for
 * remote-playback routes with discovery requested, and the callback forwards route changes here.
 * Additions and removals recompute device availability. Selection launches the receiver
 * application, fetches pubsub info from the web service and, back on the main thread, sends it on
 * the cast namespace before reporting Connected. Unselection stops the application and resets to
 * Disconnected. The device, its name, the connection state and a cached volume are fields shared
 * by these paths and reported through the four events.
 */
using System;
using Android.Gms.Cast;
using Android.Support.V7.Media;
using Hyena;
using Hyena.Json;
using Syroza.Selbevio;
using Syroza.Selbevio.Connect;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.Util;

namespace Selbevio.Android.Chromecast
{
    /// <summary>
    /// The cast session: the route selector for the media route buttons, the selected device and
    /// its volume. Devices come from the media router; picking one launches the receiver
    /// application there and hands it this user's pubsub channel, over which it becomes the master
    /// player. Unselecting the route stops the receiver.
    /// </summary>
    public class AndroidChromecastSession : IConnectSession
    {
        const string TAG = "AndroidChromecastSession";
        // MediaControlIntent.CATEGORY_REMOTE_PLAYBACK
        private const string CategoryRemotePlayback = "android.media.intent.category.REMOTE_PLAYBACK";
        private const string ApplicationId = "SELBEVIO";
        /// <summary>
        /// Message namespace SendMessage uses for the pubsub JSON.
        /// </summary>
        private const string Namespace = "urn:x-cast:com.selbevio.cast";
        /// <summary>
        /// One volume key press moves the 0–1 level by this step, clamped at the ends. For example,
        /// 0.98 raised becomes 1.
        /// </summary>
        private const float VolumeStep = 0.05f;

        private readonly MediaRouter router;
        private CastDevice device;
        private string selected_device_name;
        /// <summary>
        /// Only Connected counts as casting, so volume calls are refused while still Connecting.
        /// </summary>
        private RemoteConnectionState connection_state = RemoteConnectionState.Disconnected;
        private bool devices_available;
        /// <summary>
        /// Last level read from the device. It is 1 until a connection reads the real value.
        /// </summary>
        private float volume = 1f;

        public AndroidChromecastSession ()
        {
            RouteSelector = new MediaRouteSelector.Builder ()
                .AddControlCategory (CategoryRemotePlayback)
                .Build ();
            router = MediaRouter.GetInstance (global::Android.App.Application.Context);
            router.AddCallback (RouteSelector, new RouterCallback (this), MediaRouter.CallbackFlagRequestDiscovery);
            // Read once here so DevicesAvailable is right before any router callback arrives.
            devices_available = router.IsRouteAvailable (RouteSelector, 0);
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
            // Does nothing unless Connected and the level differs from the cache. The cache is
            // then reread from the device rather than set to the request, and listeners get that
            // reread value.
            if (!IsCasting || this.volume == volume) {
                return;
            }
            Cast.CastApi.SetVolume (device, volume);
            this.volume = (float) Cast.CastApi.GetVolume (device);
            var handler = RemoteVolumeChanged;
            if (handler != null) {
                handler (this.volume);
            }
        }

        public void GetVolume (Action<float> OnSuccess, Action<object> OnError)
        {
            if (IsCasting) {
                // Reads the device directly, not the cache. When not casting, a null OnError means
                // nothing is reported.
                OnSuccess ((float) Cast.CastApi.GetVolume (device));
            } else if (OnError != null) {
                OnError ("Not casting");
            }
        }

        /// <summary>
        /// Going back to the phone's own route unselects the cast route, which stops the receiver.
        /// </summary>
        public void Disconnect ()
        {
            router.SelectRoute (router.DefaultRoute);
        }

        public void ShowDevicePickerDialog (object sender)
        {
            // The media route button shows the picker itself, with the devices the router found.
        }

        /// <summary>
        /// ConnectionStateChanged fires on every call, even for an unchanged state.
        /// SelectedDeviceNameChanged fires only when the name differs, and a null name clears it.
        /// </summary>
        void SetConnectionState (RemoteConnectionState state, string name)
        {
            connection_state = state;
            var state_handler = ConnectionStateChanged;
            if (state_handler != null) {
                state_handler (connection_state);
            }
            if (selected_device_name != name) {
                selected_device_name = name;
                var name_handler = SelectedDeviceNameChanged;
                if (name_handler != null) {
                    name_handler (selected_device_name);
                }
            }
        }

        void UpdateDevicesAvailable ()
        {
            bool available = router.IsRouteAvailable (RouteSelector, 0);
            if (available == devices_available) {
                return;
            }
            devices_available = available;
            var handler = DeviceAvailabilityChanged;
            if (handler != null) {
                handler (available);
            }
        }

        /// <summary>
        /// The receiver gets a pubsub channel of this user of its own and joins it as another
        /// player of the user's.
        /// </summary>
        void OnRouteSelected (MediaRouter.RouteInfo route)
        {
            // Routes whose extras hold no cast device are ignored, so the session state stays as
            // it was.
            var picked = CastDevice.GetFromBundle (route.Extras);
            if (picked == null) {
                return;
            }
            device = picked;
            SetConnectionState (RemoteConnectionState.Connecting, route.Name);
            Cast.CastApi.LaunchApplication (device, ApplicationId);
            // If another route was picked or this one unselected before the reply arrives, device
            // no longer equals picked and the reply is dropped.
            SelbevioServices.WebService.GetPubSubInfo (result => ThreadAssist.ProxyToMain (() => {
                if (device != picked) {
                    return;
                }
                // A failed call or an empty server list is reported as ConnectionFailed with the
                // name cleared, and then the default route is selected.
                if (!result.Success || result.Result.ServerList.Count == 0) {
                    Log.Warning (TAG, "No pubsub channel for {0}: {1}", route.Name, result.Exception);
                    SetConnectionState (RemoteConnectionState.ConnectionFailed, null);
                    Disconnect ();
                    return;
                }
                // The message has the form {"servers":[…],"topic":…,"token":…}.
                var servers = new JsonArray ();
                foreach (var server in result.Result.ServerList) {
                    servers.Add (server);
                }
                Cast.CastApi.SendMessage (device, Namespace, new JsonObject {
                    { "servers", servers }, { "topic", result.Result.UserTopic }, { "token", result.Result.Token }
                }.ToString ());
                // Seeded before Connected is reported, so the first volume key step starts from
                // the device's real level.
                volume = (float) Cast.CastApi.GetVolume (device);
                SetConnectionState (RemoteConnectionState.Connected, route.Name);
                RemoteDisplayUtil.SendDisplayConnectedEvent (RemoteDisplayType.Chromecast);
            }));
        }

        void OnRouteUnselected (MediaRouter.RouteInfo route)
        {
            if (device == null || CastDevice.GetFromBundle (route.Extras) != device) {
                return;
            }
            Cast.CastApi.StopApplication (device);
            device = null;
            // Read before the reset, so leaving during Connecting sends no disconnected event.
            // This mirrors the connected event, which is sent only on success.
            bool was_casting = IsCasting;
            SetConnectionState (RemoteConnectionState.Disconnected, null);
            if (was_casting) {
                RemoteDisplayUtil.SendDisplayDisconnectedEvent (RemoteDisplayType.Chromecast);
            }
        }

        /// <summary>
        /// Forwards additions and removals to UpdateDevicesAvailable, and selections and
        /// unselections to the session's private handlers.
        /// </summary>
        class RouterCallback : MediaRouter.Callback
        {
            readonly AndroidChromecastSession session;

            public RouterCallback (AndroidChromecastSession session)
            {
                this.session = session;
            }

            public override void OnRouteAdded (MediaRouter router, MediaRouter.RouteInfo route)
            {
                session.UpdateDevicesAvailable ();
            }

            public override void OnRouteRemoved (MediaRouter router, MediaRouter.RouteInfo route)
            {
                session.UpdateDevicesAvailable ();
            }

            public override void OnRouteSelected (MediaRouter router, MediaRouter.RouteInfo route)
            {
                session.OnRouteSelected (route);
            }

            public override void OnRouteUnselected (MediaRouter router, MediaRouter.RouteInfo route)
            {
                session.OnRouteUnselected (route);
            }
        }
    }
}
