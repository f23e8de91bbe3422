/*
 * Receives media button broadcasts, from hardware keys or from the remote control client's pending
 * intent, and turns each key press into one playback command. Play, pause and toggle go through
 * the frontend proxy instance, while stop and track skipping call the player frontend directly.
 * Key codes not listed are ignored.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Syroza.Selbevio.Player;

namespace Selbevio.Android.Player
{
    [BroadcastReceiver(Label="Remote Control Receiver")]
    [IntentFilter(new[] { Intent.ActionMediaButton })]
    public class RemoteControlReceiver : BroadcastReceiver
    {
        public RemoteControlReceiver()
        {
        }

        public override void OnReceive (Context context, Intent intent)
        {
            var proxy = FrontendPlaybackControlProxy.Instance;
            KeyEvent key_event = (KeyEvent)intent.Extras.Get(Intent.ExtraKeyEvent);

            // Action 0 is the key-down event; the matching key-up is skipped, so one press runs
            // one command.
            if (key_event.Action != 0) {
                return;
            }

            switch (key_event.KeyCode)
            {
                case Keycode.MediaPlayPause:
                // The headset hook button toggles playback in the same way as the play/pause key.
                case Keycode.Headsethook:
                    proxy.TogglePlay ();
                    break;
                case Keycode.MediaPlay:
                    proxy.Play ();
                    break;
                case Keycode.MediaPause:
                    proxy.Pause ();
                    break;
                case Keycode.MediaStop:
                    SelbevioPlayerFrontend.Stop ();
                    break;
                case Keycode.MediaNext:
                    SelbevioPlayerFrontend.SkipNext ();
                    break;
                case Keycode.MediaPrevious:
                    SelbevioPlayerFrontend.SkipPrevious ();
                    break;
            }
        }
    }
}
