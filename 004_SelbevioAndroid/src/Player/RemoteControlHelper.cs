/*
 * Connects playback to the platform's audio focus, media button and lock-screen remote control
 * services. The constructor picks the starting focus state by SDK level. RequestFocus and
 * AbandonFocus change that state only on a granted result, and the nested listener changes it when
 * the system reports a focus change, then raises AudioFocusChange. SetCurrentViewData and
 * SetStatus do nothing until RegisterMediaButtons has created the remote control client. Artwork
 * is kept in current_artwork and shared by SetCurrentViewData, the image-loaded callback and
 * ReleaseCurrentArtwork.
 */
using System;
using System.Text;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Widget;
using Hyena;
using Java.IO;
using Selbevio.Android.Util;
using Uri = System.Uri;
using Syroza.Selbevio;
using Syroza.Selbevio.Local;
using Vernacular;
using Syroza.Selbevio.Player;
using Syroza.Android.UI.Drawables;

namespace Selbevio.Android.Player
{
    public class RemoteControlHelper : IDisposable
    {
        private const string TAG = "RemoteControlHelper";

        private Context context;
        private AudioManager audio_manager;
        private ComponentName media_button_receiver;

        /// <summary>
        /// Set by the first Dispose call; any later call sees it and returns.
        /// </summary>
        private volatile bool disposed = false;

        private FocusListener focus_listener;
        /// <summary>
        /// Last metadata passed to SetCurrentViewData; the image callback compares its IconUri
        /// against the loaded image to drop images for a track no longer shown.
        /// </summary>
        private RemoteViewsData current_remote_views_data;
        /// <summary>
        /// Bitmap held by this helper, either a decoded placeholder or a copy of a loaded image; it
        /// is reused when the next track has the same icon URI.
        /// </summary>
        private Bitmap current_artwork;

        /// <summary>
        /// Created by the first RegisterMediaButtons call that includes remote controls, and
        /// cleared by UnregisterMediaButtons; while it is null, metadata and status calls return at
        /// once.
        /// </summary>
        private RemoteControlClient rc_client;

        public RemoteControlHelper (Context context, ComponentName mediaButtonReceiver)
        {
            this.context = context;
            this.audio_manager = (AudioManager)this.context.GetSystemService (Context.AudioService);
            this.media_button_receiver = mediaButtonReceiver;

            // Before Froyo there is no focus API, so the helper counts as always focused and
            // RequestFocus and AbandonFocus return without doing anything.
            if (SupportsAudioFocus)
            {
                // Starts without focus; Focus reads Focused only after a granted RequestFocus or a
                // gain reported to the listener.
                Focus = SelbevioAudioFocus.NoFocusNoDuck;
                focus_listener = new FocusListener (this);
            }
            else
            {
                Focus = SelbevioAudioFocus.Focused;
            }
        }

        public SelbevioAudioFocus Focus { get; private set; }
        public event EventHandler<SelbevioAudioFocusEventArgs> AudioFocusChange;

        public bool SupportsAudioFocus
        {
            get { return Build.VERSION.SdkInt >= BuildVersionCodes.Froyo; }
        }

        public bool SupportsMediaButtons
        {
            // Media button registration is tied to the same SDK level as audio focus.
            get { return SupportsAudioFocus; }
        }

        public bool SupportsRemoteControls
        {
            get { return Build.VERSION.SdkInt >= BuildVersionCodes.IceCreamSandwich; }
        }

        public void Dispose ()
        {
            Dispose (true);
        }

        protected virtual void Dispose (bool disposing)
        {
            // A call with disposing false, or any call after the first, returns without changing
            // anything.
            if (disposed || !disposing) {
                return;
            }

            disposed = true;
            this.audio_manager = null;
            this.context = null;
            this.media_button_receiver = null;

            focus_listener = null;
        }

        public void RequestFocus ()
        {
            if (!SupportsAudioFocus) {
                return;
            }

            // If we don't already have audio focus, request it
            if (Focus != SelbevioAudioFocus.Focused)
            {
                Hyena.Log.Info (TAG, "Requesting audio focus");
                // A denied request leaves Focus unchanged, so callers can read Focus afterwards to
                // learn the outcome.
                AudioFocusRequest result = audio_manager.RequestAudioFocus (focus_listener,
                                        // Use the music stream.
                                        Stream.Music,
                                        // Request permanent focus.
                                        AudioFocus.Gain);

                if (result == AudioFocusRequest.Granted)
                {
                    Focus = SelbevioAudioFocus.Focused;
                }
            }
        }

        public void AbandonFocus ()
        {
            if (!SupportsAudioFocus) {
                return;
            }

            if (Focus == SelbevioAudioFocus.Focused)
            {
                Hyena.Log.Info (TAG, "Abandoning audio focus");
                // Passes the same listener that was used for the request; Focus drops to
                // NoFocusNoDuck only when the platform grants the abandon.
                AudioFocusRequest result = audio_manager.AbandonAudioFocus (focus_listener);

                if (result == AudioFocusRequest.Granted)
                {
                    Focus = SelbevioAudioFocus.NoFocusNoDuck;
                }
            }
        }

        public void RegisterMediaButtons (bool includeRemoteControls = true, bool isLive = false)
        {
            // Media buttons enabled, register the media button events listener
            if (SupportsMediaButtons)
            {
                Hyena.Log.Info (TAG, "Registering media buttons");
                // Routes hardware media key broadcasts to the receiver component given to the
                // constructor.
                audio_manager.RegisterMediaButtonEventReceiver (media_button_receiver);
            }

            // Media buttons enabled, create the remote control client and register it
            if (includeRemoteControls && SupportsRemoteControls)
            {
                Hyena.Log.Info (TAG, "Registering remote controls");
                // Repeat calls reuse the existing client and only refresh the transport flags
                // below.
                if (rc_client == null)
                {
                    Intent button_intent = new Intent (Intent.ActionMediaButton);
                    button_intent.SetComponent (media_button_receiver);
                    // The pending intent names the receiver component explicitly, so remote
                    // control presses arrive as the same media button broadcasts that hardware
                    // keys send.
                    var button_pending_intent = PendingIntent.GetBroadcast (context, 0, button_intent, 0);
                    rc_client = new RemoteControlClient (button_pending_intent);
                    audio_manager.RegisterRemoteControlClient (rc_client);
                }

                // Flags to tell the OS which media controls this media application supports
                var buttons = RemoteControlFlags.PlayPause |
                              RemoteControlFlags.Play |
                              RemoteControlFlags.Pause |
                              RemoteControlFlags.Stop |
                              RemoteControlFlags.Next |
                              RemoteControlFlags.Previous;

                // Live content gets only play and stop, with no pause and no track skipping.
                var liveButtons = RemoteControlFlags.Play |
                                  RemoteControlFlags.Stop;

                // Update the controls to reflect what we are currently showing
                rc_client.SetTransportControlFlags (isLive ? liveButtons : buttons);
            }
        }

        public void UnregisterMediaButtons (bool includeRemoteControls = true)
        {
            if (includeRemoteControls && SupportsRemoteControls)
            {
                Hyena.Log.Info (TAG, "Unregistering remote controls");
                // Clearing the client makes the next registration build a new one; until then,
                // SetCurrentViewData and SetStatus return early.
                audio_manager.UnregisterRemoteControlClient (rc_client);
                rc_client = null;
            }

            // Runs after the remote control client is removed, the reverse of the registration
            // order.
            if (SupportsMediaButtons)
            {
                Hyena.Log.Info (TAG, "Unregistering media buttons");
                audio_manager.UnregisterMediaButtonEventReceiver (media_button_receiver);
            }
        }

        public void SetCurrentViewData (RemoteViewsData remoteViewsData, Bitmap artwork = null)
        {
            // Returns early when no client exists, so metadata sent before RegisterMediaButtons is
            // dropped, not queued.
            if (!SupportsRemoteControls || rc_client == null) {
                return;
            }

            Log.Info (TAG, "Setting track to {0}", remoteViewsData.ObjectKey);

            // When the icon is the same as last time and the caller gave no bitmap, the held
            // bitmap is reused if it has not been recycled, which avoids a reload.
            if (current_remote_views_data.IconUri == remoteViewsData.IconUri)
            {
                Log.Info (TAG, "Reusing last artwork");
                if (artwork == null && current_artwork != null && !current_artwork.IsRecycled)
                {
                    artwork = current_artwork;
                }
            }

            // Stored before any load starts, so ImageLoadedCallback can tell whether its image
            // still belongs to the shown track.
            current_remote_views_data = remoteViewsData;

            // Passing true starts from empty metadata, so every field has to be written again on
            // each call.
            var edit = rc_client.EditMetadata (true);

            Log.Info (TAG, "Updating track metadata");

            var artist_name = remoteViewsData.GetArtistName ();
            var artist = artist_name;
            var album = remoteViewsData.GetAlbumName ();

            // While casting from the foreground process, the album artist line shows the cast
            // device name and the album is blanked, but the Artist field keeps the real artist
            // name.
            if (!Session.IsInBackgroundProcess &&
                ImplementationContainer<Syroza.Selbevio.Connect.IConnectSession>.Implementation.IsCasting)
            {
                var export = Catalog.GetString("Casting to {0}", "{0} is the chromecast device name.");
                artist = Catalog.Format (export, ImplementationContainer<Syroza.Selbevio.Connect.IConnectSession>.Implementation.SelectedDeviceName);
                album = null;
            }

            edit.PutString (MetadataKey.Album, album ?? string.Empty)
                .PutString (MetadataKey.AlbumArtist, artist ?? string.Empty)
                .PutString (MetadataKey.Title, remoteViewsData.GetTrackName ())
                .PutString (MetadataKey.Artist, artist_name)
                .PutLong (MetadataKey.Duration, (long)remoteViewsData.Duration.TotalMilliseconds);

            // With no icon, a blurred placeholder is decoded off the main thread and the metadata
            // is applied from there; the return skips the apply at the end so it does not run
            // twice.
            if (remoteViewsData.IconUri == null)
            {
                Log.Info (TAG, "Using loader blur for artwork");
                ReleaseCurrentArtwork ();

                ThreadAssist.InvokeOffMainThread (() => {

                    BitmapFactory.Options options = new BitmapFactory.Options ();
                    // A sample size of 4 keeps one pixel in four along each side, so a 1600 by 400
                    // resource decodes to 400 by 100.
                    options.InSampleSize = 4;
                    current_artwork = BitmapFactory.DecodeResource (context.Resources, Selbevio.Android.Resource.Drawable.loader_blur_wide, options);
                    edit.PutBitmap (BitmapKey.Artwork, current_artwork);

                    edit.Apply ();
                });
                return;
            }
            else if (artwork != null)
            {
                // The bitmap comes from the caller or from the reuse step above, and is sent with
                // the apply at the end.
                Log.Info (TAG, "Updating track artwork");
                edit.PutBitmap (BitmapKey.Artwork, artwork);
            }
            else if (remoteViewsData.IconUri != null)
            {
                // Metadata is applied now without artwork; when the image arrives,
                // ImageLoadedCallback calls this method again with it.
                Log.Info (TAG, "Fetching track artwork");
                current_artwork = null;

                // The display width in pixels is used for both requested dimensions, so the
                // request is for square artwork as wide as the screen.
                var wm = context.GetSystemService(Context.WindowService).JavaCast<global::Android.Views.IWindowManager>();
                global::Android.Util.DisplayMetrics metrics = new global::Android.Util.DisplayMetrics ();
                wm.DefaultDisplay.GetMetrics (metrics);

                if (remoteViewsData.UseRawUri)
                {
                    // Raw URIs are loaded as given, without the size request used in the other
                    // branch.
                    Session.Images.GetFromRawUri (remoteViewsData.IconUri, ImageLoadedCallback);
                }
                else
                {
                    Session.Images.Get (remoteViewsData.IconUri, metrics.WidthPixels, metrics.WidthPixels, ImageLoadedCallback);
                }
            }

            Log.Info (TAG, "Applying metadata");
            edit.Apply ();
        }

        private void ImageLoadedCallback (Uri uri, SelfDisposingBitmapDrawable bitmapDrawable, bool cancelled)
        {
            // Drops results that are missing or cancelled, or that belong to a different icon than
            // the current track's, such as a slow load that finishes after a skip.
            if (bitmapDrawable == null || bitmapDrawable.Bitmap == null || cancelled || current_remote_views_data.IconUri != uri) {
                Log.Info (TAG, "ImageLoadedCallback: ignoring loaded image, was null, cancelled, or had incorrect URI");
                return;
            }

            // Frees the bitmap held so far before the new copy takes its place.
            ReleaseCurrentArtwork();

            // Copies the bitmap so the helper owns its own copy, apart from the loader's drawable,
            // which is then marked as no longer displayed.
            current_artwork = bitmapDrawable.Bitmap.Copy(bitmapDrawable.Bitmap.GetConfig(), false);
            // Calls SetCurrentViewData again with the copy; since artwork is now non-null, that
            // call attaches it and applies the metadata.
            SetCurrentViewData (current_remote_views_data, current_artwork);

            bitmapDrawable.TypeCheckedSetIsDisplayed(false);
        }

        private void ReleaseCurrentArtwork()
        {
            if (current_artwork != null)
            {
                // On Gingerbread and lower, the bitmap is recycled explicitly before its handle is
                // disposed.
                if (DeviceHelper.IsGingerbreadOrLower)
                {
                    current_artwork.Recycle ();
                }

                current_artwork.Dispose ();
                current_artwork = null;

                Hyena.Log.Info (TAG, "RemoteControl artwork changed, kicking the GC");
                // Collects generation 0 only, right after the old bitmap has been dropped.
                System.GC.Collect(0);
            }
        }

        public void SetStatus (PlayerStatus remoteControlStatus)
        {
            if (!SupportsRemoteControls || rc_client == null) {
                return;
            }

            Log.Info (TAG, "Setting status to {0}", remoteControlStatus);

            // Three statuses map to Buffering; any status not listed here leaves the client's play
            // state as it was.
            switch (remoteControlStatus)
            {
            case PlayerStatus.Contacting:
            case PlayerStatus.PausedBuffering:
            case PlayerStatus.PausedInBackground:
                rc_client.SetPlaybackState (RemoteControlPlayState.Buffering);
                break;
            case PlayerStatus.Paused:
                rc_client.SetPlaybackState (RemoteControlPlayState.Paused);
                break;
            case PlayerStatus.Playing:
                rc_client.SetPlaybackState (RemoteControlPlayState.Playing);
                break;
            case PlayerStatus.Stopped:
                rc_client.SetPlaybackState (RemoteControlPlayState.Stopped);
                break;
            }
        }

        /// <summary>
        /// Maps platform focus changes onto SelbevioAudioFocus. It raises AudioFocusChange only for
        /// the four mapped kinds.
        /// </summary>
        private class FocusListener : Java.Lang.Object, AudioManager.IOnAudioFocusChangeListener
        {
            /// <summary>
            /// Back-reference used to update Focus, whose private setter this nested class can
            /// reach.
            /// </summary>
            private RemoteControlHelper helper;

            public FocusListener(RemoteControlHelper helper)
            {
                this.helper = helper;
            }

            public void OnAudioFocusChange (AudioFocus focus)
            {
                Log.Info (TAG, "Audio Focus changed to {0}", focus);

                switch (focus)
                {
                    case AudioFocus.Gain:
                        helper.Focus = SelbevioAudioFocus.Focused;
                        break;
                    case AudioFocus.LossTransientCanDuck:
                        helper.Focus = SelbevioAudioFocus.NoFocusCanDuck;
                        break;
                    case AudioFocus.Loss:
                    // Full and transient loss both map to NoFocusNoDuck; only the loss that allows
                    // ducking maps to NoFocusCanDuck.
                    case AudioFocus.LossTransient:
                        helper.Focus = SelbevioAudioFocus.NoFocusNoDuck;
                        break;
                    default:
                        Log.Info(TAG, "Ignoring audio focus change: {0}", focus);
                        return;
                }

                // The handler is copied first, so a subscriber removed between the check and the
                // call cannot cause a null invoke; the event args carry the new Focus value.
                var handler = helper.AudioFocusChange;

                if (handler != null) {
                    handler (helper, new SelbevioAudioFocusEventArgs () {
                        Value = helper.Focus
                    });
                }
            }
        }
    }
}
