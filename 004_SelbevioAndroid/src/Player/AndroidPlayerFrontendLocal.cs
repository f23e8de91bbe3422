/*
 * Adapts the shared local player frontend to Android. Track playback errors become either a
 * sign-out or one localized error toast, chosen by the error kind, the manual offline state and
 * whether the service can be reached. Close unbinds the service connection held by the Android
 * message bus. Whenever player state updates while a live radio stream is the current source, the
 * current track and unknown-state data are sent over the message bus for the live widget. Volume
 * is fixed, pausing is always reported as possible and seeking follows a device flag.
 */
using Android.Content;
using Syroza.Selbevio;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Ipc.Messages;
using Syroza.Selbevio.Net.Secret;
using Syroza.Selbevio.Player;
using Syroza.Selbevio.Player.StateManagement;
using Syroza.Selbevio.UI;
using Selbevio.Android.Ipc;
using Vernacular;

namespace Selbevio.Android.Player
{
    public class AndroidPlayerFrontendLocal : SelbevioPlayerFrontendLocal
    {
        /// <summary>
        /// Android context kept from construction; Close uses it to unbind the service connection.
        /// </summary>
        private Context context;

        public AndroidPlayerFrontendLocal(
            Context context, PlayerStateManager playerStateManager)
            : base(playerStateManager)
        {
            this.context = context;
        }

        /// <summary>
        /// Requires the session's message bus to be an AndroidMessageBus: the as-cast yields null
        /// for any other bus type, and reading ConnectionManager from that null throws.
        /// </summary>
        private IServiceConnection ConnectionManager
        {
            get { return (Session.MessageBus as AndroidMessageBus).ConnectionManager; }
        }

        /// <summary>
        /// Success returns without feedback, and NotAllowed signs the user out with PlaybackDenied
        /// instead of showing a toast. Every other error falls through to pick exactly one message
        /// and show it as an error toast.
        /// </summary>
        protected override void HandleTrackPlaybackErrorMessage(TrackPlaybackErrorMessage message)
        {
            switch (message.PlaybackInfoError) {
                case TrackPlaybackInfoError.Success:
                    return;
                case TrackPlaybackInfoError.NotAllowed:
                    Session.SignOutCurrentUser(DeauthenticationReason.PlaybackDenied);
                    return;
            }
            string msg;
            // When the user is manually offline, only two messages are possible: live stream
            // failures ask the user to go online, and everything else gets a generic problem
            // message.
            if (Session.IsManuallyOffline) {
                switch (message.PlaybackInfoError) {
                    case TrackPlaybackInfoError.LiveStreamFailed:
                        msg = Catalog.GetString("Go online to listen to live radio.");
                        break;
                    default:
                        msg = Catalog.GetString("There was a problem playing this song.");
                        break;
                }
            } else {
                switch (message.PlaybackInfoError) {
                    case TrackPlaybackInfoError.NotFound:
                    case TrackPlaybackInfoError.HTTPResponseNotFound:
                        msg = Catalog.GetString("There was an error playing this song.");
                        break;
                    case TrackPlaybackInfoError.FileNotFoundBadConnection:
                        // If the service can still be reached, a missing file on a bad connection
                        // is reported as a plain playback error. For example,
                        // FileNotFoundBadConnection with the service unreachable shows the
                        // no-connection text instead.
                        msg = Session.IsSelbevioServiceAccessible
                            ? Catalog.GetString("There was an error playing this song.")
                            : Catalog.GetString("You don't have an Internet connection.");
                        break;
                    case TrackPlaybackInfoError.Network:
                    case TrackPlaybackInfoError.ExcessiveConnectTime:
                    case TrackPlaybackInfoError.NoInternetConnectivity:
                        msg = Session.IsSelbevioServiceAccessible
                            ? Catalog.GetString("Unreliable Internet connection.")
                            : Catalog.GetString("No Internet connection.");
                        break;
                    case TrackPlaybackInfoError.LiveStreamFailed:
                        msg = Catalog.GetString("There was an error playing this station.");
                        break;
                    case TrackPlaybackInfoError.LiveStreamGeoblocked:
                        msg = Catalog.GetString("This live station is not available to stream in your area.");
                        break;
                    default:
                        msg = Catalog.GetString(
                            "Please try again, or report the problem to [product_name] support.");
                        break;
                }
            }
            DialogManager.ShowToast(ToastType.Error, msg, true);
        }

        public override void Close()
        {
            // The flag is cleared before unbinding, so a second Close finds IsConnected false and
            // does not unbind again.
            if (Session.MessageBus.IsConnected) {
                Session.MessageBus.IsConnected = false;
                context.UnbindService(ConnectionManager);
            }
        }

        protected override void OnPlayerStateDataUpdated()
        {
            // Base handling runs first for every source; the widget message is added only for live
            // radio.
            base.OnPlayerStateDataUpdated();

            if (CurrentSource is LiveRadioStream) {
                Session.MessageBus.Send(new LiveWidgetPlayerDataChangedMessage(TAG) {
                    TrackInfo = GetTrackInfo(),
                    UnknownState = GetUnknownState()
                });
            }
        }

        private TrackInfo GetTrackInfo()
        {
            // A null current track maps to TrackInfo.Empty rather than null, so the message always
            // carries a track value.
            return CurrentTrack == null ? TrackInfo.Empty : TrackInfo.FromTrack(CurrentTrack);
        }

        private UnknownStateInfo GetUnknownState()
        {
            // Unknown-state info is passed on only when there is no current track; with a track
            // present, or with no info at all, the message carries null.
            if (CurrentUnknownStateInfo == null || CurrentTrack != null) {
                return null;
            }
            return CurrentUnknownStateInfo;
        }

        protected override void OnMasterPlayerChanged(MasterStatus oldStatus, MasterStatus newStatus)
        {
            base.OnMasterPlayerChanged(oldStatus, newStatus);
        }

        /// <summary>
        /// The empty body means session status changes trigger nothing in this frontend.
        /// </summary>
        protected override void OnSessionStatusChanged(object sender, SessionStatusArgs args)
        {
        }

        public override double Volume
        {
            // Reads always give 100.0, and assigned values are discarded.
            get { return 100.0; }
            set {}
        }

        public override bool CanPause
        {
            get { return true; }
        }

        public override bool CanSeek
        {
            // Seek support comes from a device flag, whereas pause is always reported as
            // available.
            get { return Android.Util.DeviceHelper.DeviceCanSeek; }
        }
    }
}
