using System;
using Android.App;
using Android.Views;
using Syroza.Data;
using Syroza.Selbevio;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.Player;
using Syroza.Selbevio.Util;
using Selbevio.Android.UI;
using Selbevio.Android.Util;

namespace Selbevio.Android {
    public class SelbevioDebugHelper {
        /// <summary>
        /// Kept away from the other menu IDs handled below so that the toggle does not collide with
        /// them.
        /// </summary>
        public const int ToggleNativePlaybackID = 99999;

        public static IMenuItem TogglePlaybackMenuItem { get; set; }

        /// <summary>
        /// Returns true only for IDs handled here; other IDs return false so the caller can handle
        /// them.
        /// </summary>
        public static bool HandleDebugMenuSelection(Activity activity, int itemID) {
            switch (itemID) {
                // These are generated Android resource IDs and must match the current resource
                // build; after the resources change, cases can stop matching.
                case 2131559062:
                    AndroidDialogManager.DisplayDeviceInfo();
                    break;
                case 2131559066:
                    SelbevioPlayerFrontend.AddGorilla();
                    break;
                case 2131559069:
                    // The load and navigation run inside the callback; result.Result is passed on
                    // without a null check.
                    SelbevioServices.WebService.GetSource(
                        "a320309",
                        new SelbevioResultCallback<Source>(result => {
                            Source source = result.Result;
                            SelbevioPlayerFrontend.Load(source, -1, false);
                            Syroza.Selbevio.UI.NavigationManager.NavigateToNowPlaying(true);
                        }));
                    break;
                case 2131559070:
                    SelbevioServices.WebService.GetSource(
                        "p54900",
                        new SelbevioResultCallback<Source>(result => {
                            Source source = result.Result;
                            SelbevioPlayerFrontend.Load(source, -1, false);
                            Syroza.Selbevio.UI.NavigationManager.NavigateToNowPlaying(true);
                        }));
                    break;
                case 2131559071:
                    Session.SignOutCurrentUser(
                        DeauthenticationReason.TestDeauth);
                    break;
                case 2131559072:
                    Session.Deauthenticate(
                        DeauthenticationReason.TestDeauth,
                        false,
                        null);
                    break;
                case 2131559074:
                    AndroidSession.Kill(
                        false,
                        true);
                    break;
                // Each Kill case passes a different pair of flags; the case order does not match
                // the numeric order of the IDs.
                case 2131559073:
                    AndroidSession.Kill(
                        true,
                        false);
                    break;
                case 2131559075:
                    AndroidSession.Kill(
                        true,
                        true);
                    break;
                case ToggleNativePlaybackID:
                    // The title shows the mode the next tap switches to, not the current one.
                    DeviceHelper.UseNativePlayback = !DeviceHelper.UseNativePlayback;
                    if (TogglePlaybackMenuItem != null) {
                        TogglePlaybackMenuItem.SetTitle(DeviceHelper.UseNativePlayback
                            ? AudioTrackTitle
                            : NativeAudioTitle);
                    }

                    break;

                default:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Java strings, because IMenuItem.SetTitle takes an ICharSequence.
        /// </summary>
        public static Java.Lang.String NativeAudioTitle = new Java.Lang.String("Native Audio Playback");
        public static Java.Lang.String AudioTrackTitle = new Java.Lang.String("Audio Track Playback");
    }
}
