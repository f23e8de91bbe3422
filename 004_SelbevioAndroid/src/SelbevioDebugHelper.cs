/*
 * Handles picks from a debug tools menu by matching the item ID and running one action. The
 * actions show device info, play a fixed source, sign out, kill parts of the session or switch the
 * playback mode. The static menu item and the two title strings let the playback toggle relabel
 * its own entry.
 */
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
        /// Matched in the same switch as the Resource.Id values, so it must not equal any of them.
        /// </summary>
        public const int ToggleNativePlaybackID = 99999;

        /// <summary>
        /// Set from outside. When it is null, toggling still changes the mode but no title is
        /// updated.
        /// </summary>
        public static IMenuItem TogglePlaybackMenuItem { get; set; }

        /// <summary>
        /// Returns true when the ID matched a case and false otherwise, so the caller can handle
        /// the item another way.
        /// </summary>
        public static bool HandleDebugMenuSelection(Activity activity, int itemID) {
            switch (itemID) {
                case Resource.Id.elite_tools_device_info:
                    AndroidDialogManager.DisplayDeviceInfo();
                    break;
                case Resource.Id.elite_tools_add_gorilla:
                    SelbevioPlayerFrontend.AddGorilla();
                    break;
                case Resource.Id.elite_tools_play_13_gross_farts:
                    // The lambda runs when the web service delivers the result; it loads the
                    // source and then moves to the now-playing screen.
                    SelbevioServices.WebService.GetSource(
                        "a320309",
                        new SelbevioResultCallback<Source>(result => {
                            Source source = result.Result;
                            SelbevioPlayerFrontend.Load(source, -1, false);
                            Syroza.Selbevio.UI.NavigationManager.NavigateToNowPlaying(true);
                        }));
                    break;
                case Resource.Id.elite_tools_play_billy_madison:
                    SelbevioServices.WebService.GetSource(
                        "p54900",
                        new SelbevioResultCallback<Source>(result => {
                            Source source = result.Result;
                            SelbevioPlayerFrontend.Load(source, -1, false);
                            Syroza.Selbevio.UI.NavigationManager.NavigateToNowPlaying(true);
                        }));
                    break;
                case Resource.Id.elite_tools_deauthenticate_full:
                    Session.SignOutCurrentUser(
                        DeauthenticationReason.TestDeauth);
                    break;
                case Resource.Id.elite_tools_deauthenticate_partial:
                    Session.Deauthenticate(
                        DeauthenticationReason.TestDeauth,
                        false,
                        null);
                    break;
                case Resource.Id.elite_tools_kill_foreground:
                    // The three kill items pass the two flags as false/true, true/false and
                    // true/true.
                    AndroidSession.Kill(
                        false,
                        true);
                    break;
                case Resource.Id.elite_tools_kill_background:
                    AndroidSession.Kill(
                        true,
                        false);
                    break;
                case Resource.Id.elite_tools_kill_all:
                    AndroidSession.Kill(
                        true,
                        true);
                    break;
                case ToggleNativePlaybackID:
                    DeviceHelper.UseNativePlayback = !DeviceHelper.UseNativePlayback;
                    if (TogglePlaybackMenuItem != null) {
                        // The title names the mode the next tap switches to: after native playback
                        // is turned on it reads Audio Track Playback, and the reverse after it is
                        // turned off.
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

        public static Java.Lang.String NativeAudioTitle = new Java.Lang.String("Native Audio Playback");
        public static Java.Lang.String AudioTrackTitle = new Java.Lang.String("Audio Track Playback");
    }
}
