/*
 * Answers device capability questions for playback and layout. Some answers compare the SDK level.
 * Others match lowercased Build fields by substring against lists of known devices, and some are
 * read from settings overrides. Native audio output parameters, image sizes, the kernel version
 * and some detection results are computed on first access and then cached in static fields, with
 * null or -1 meaning not yet computed. Several answers build on others: SupportsAudioFx and
 * RequiresHttpProxy rest on HasMediaDecoder, and DeviceRequiresChunkedEncoding feeds
 * DeviceCannotSeekPastBuffer.
 */
using Android.Content;
using Android.Media;
using Android.OS;
using Hyena;
using Java.Lang;
using Java.Lang.Reflect;
using Syroza;
using System;
using System.Linq;

namespace Selbevio.Android.Util
{
    internal class DeviceHelper
    {
        const string TAG = "DeviceHelper";
        /// <summary>
        /// Filled by GetNativePlaybackParams, and left at 0 when the device or the context cannot
        /// supply them.
        /// </summary>
        static int sample_rate;
        static int buffer_size;
        /// <summary>
        /// Settings keys through which the stored user values override detection or defaults.
        /// </summary>
        public const string ChunkedEncodingPrefsKey = "chunkedEncoding";
        public const string UseNativePlaybackKey = "useNativePlayback";
        public const string PlaybackNumFramesFactorKey = "playbackNumFramesFactor";

        public DeviceHelper ()
        {
        }

        static bool IsMatch (string property, string valueToMatch)
        {
            return IsMatch (property, new string[] { valueToMatch });
        }

        /// <summary>
        /// Calls the getter, then lowercases and trims the result. Any exception, including a null
        /// value, yields an empty string. For example, " GT-I9500 " becomes "gt-i9500".
        /// </summary>
        static Func<System.Func<string>, string> safe_clean_property = x => {
            try {
                return x ().ToLowerInvariant ().Trim ();
            } catch (System.Exception) {
                return string.Empty;
            }
        };

        /// <summary>
        /// Uses substring containment, not equality. For example, a model of "SAMSUNG-SGH-I337"
        /// matches "sgh-i337". A null property becomes empty and so matches none of the non-empty
        /// values used here.
        /// </summary>
        static bool IsMatch (string property, string[] valuesToMatch)
        {
            var cleanProperty = safe_clean_property (() => property);
            return valuesToMatch.Any (value => cleanProperty.Contains (value));
        }

        public static bool UserAgentRequiresOctetContentType (string userAgent)
        {
            // Unlike IsMatch, this check is case-sensitive, and userAgent must not be null.
            return userAgent.Contains ("NexPlayer");
        }

        public static string CurrentRuntime {
            get {
                try {
                    // Calls SystemProperties.get(key, default) through reflection on
                    // persist.sys.dalvik.vm.lib, which yields "libdvm.so" when the property is
                    // unset. Any failure is logged and reported as "Unknown".
                    var system_properties_class = Class.ForName ("android.os.SystemProperties");
                    var string_class = new Java.Lang.String ().Class;
                    Method method = system_properties_class.GetMethod ("get", string_class, string_class);
                    return method.Invoke (system_properties_class, new Java.Lang.String ("persist.sys.dalvik.vm.lib"),
                        new Java.Lang.String ("libdvm.so")).ToString ();
                } catch (System.Exception e) {
                    Log.Error (TAG, e, "Couldn't discern runtime.");
                    return "Unknown";
                }
            }
        }

        /// <summary>
        /// A tri-state cache, where null means the native parameters have not been probed yet.
        /// </summary>
        static bool? has_native_playback_params = null;

        static bool GetNativePlaybackParams ()
        {
            // The probe runs once per process. If Application.Instance is null on that first call,
            // the rate and buffer size stay 0 for good.
            if (has_native_playback_params == null) {
                // AudioManager.GetProperty is available only from API 17, which is JellyBeanMr1.
                has_native_playback_params = Build.VERSION.SdkInt >= BuildVersionCodes.JellyBeanMr1;
                sample_rate = 0;
                buffer_size = 0;
                var context = Application.Instance;
                if (has_native_playback_params.Value && context != null) {
                    var audio_manager = context.GetSystemService (Context.AudioService) as AudioManager;
                    if (audio_manager != null) {
                        // Convert.ToInt32 turns a null property string into 0.
                        sample_rate =
                            Convert.ToInt32 (audio_manager.GetProperty (AudioManager.PropertyOutputSampleRate));
                        buffer_size =
                            Convert.ToInt32 (audio_manager.GetProperty (AudioManager.PropertyOutputFramesPerBuffer));
                    }
                }
            }
            return has_native_playback_params.Value;
        }

        public static int NativeSamplingRateHz {
            get {
                // Called only for its side effect of filling the cached sample rate and buffer
                // size.
                GetNativePlaybackParams ();
                return sample_rate;
            }
        }

        public static int NativeBufferSizeFrames {
            get {
                GetNativePlaybackParams ();
                return buffer_size;
            }
        }

        public static bool SupportsAudioFx {
            get {
                // All three conditions must hold: a media decoder, no CyanogenMod kernel, and
                // native playback enabled.
                return HasMediaDecoder && !IsCyanogenmod && UseNativePlayback;
            }
        }

        public static bool HasMediaDecoder {
            get {
                return IsJellyBeanOrHigher;
            }
        }

        public static bool IsMediaDecoderReconfigurable {
            get {
                return IsJellyBeanMr2OrHigher;
            }
        }

        public static bool UseNativePlayback {
            get {
                bool val = true;
                // When nothing is stored, native playback defaults to true.
                return Syroza.Services.Settings.TryGetValue (UseNativePlaybackKey, out val) ? val : true;
            }
            set {
                Syroza.Services.Settings [UseNativePlaybackKey] = value;
            }
        }

        public static uint PlaybackNumFramesFactor {
            get {
                uint val = 4;
                // When nothing is stored, the factor defaults to 4.
                return Syroza.Services.Settings.TryGetValue (PlaybackNumFramesFactorKey, out val) ? val : 4;
            }
            set {
                Syroza.Services.Settings [PlaybackNumFramesFactorKey] = value;
            }
        }

        public static string AudioOutputDeviceName {
            get {
                string str = "Unknown";
                var context = Application.Instance;
                if (context != null) {
                    var audio_manager = context.GetSystemService (Context.AudioService) as AudioManager;
                    // Outputs are checked in a fixed order: wired headset, then Bluetooth A2DP,
                    // then speakerphone. When Application.Instance is null, the result stays
                    // "Unknown".
                    if (audio_manager.WiredHeadsetOn) {
                        str = "Wired Headset";
                    } else if (audio_manager.BluetoothA2dpOn) {
                        str = "Bluetooth A2DP";
                    } else if (audio_manager.SpeakerphoneOn) {
                        str = "Speaker";
                    } else {
                        str = "Probably Speaker";
                    }
                }
                return str;
            }
        }

        public static bool RequiresHttpProxy {
            get {
                // Devices below API 16, the ones without a media decoder, take the proxy path.
                return !HasMediaDecoder;
            }
        }

        /// <summary>
        /// Divides the shorter screen side by the portrait column count and the longer side by the
        /// landscape count. For example, on a 1080x1920 screen with 3 and 5 columns, the sizes are
        /// 1080/3 = 360 and 1920/5 = 384, with integer division truncating any remainder.
        /// </summary>
        static void CalculateImageSize ()
        {
            Application application = Application.Instance;
            var max_size = System.Math.Max (application.Resources.DisplayMetrics.WidthPixels,
                application.Resources.DisplayMetrics.HeightPixels);
            var min_size = System.Math.Min (application.Resources.DisplayMetrics.WidthPixels,
                application.Resources.DisplayMetrics.HeightPixels);

            if (IsTablet) {
                portrait_size = min_size / application.Resources.GetInteger (Resource.Integer.tablet_cols_portrait);
                landscape_size = max_size / application.Resources.GetInteger (Resource.Integer.tablet_cols_landscape);
            } else {
                portrait_size = min_size / application.Resources.GetInteger (Resource.Integer.cols_portrait);
                landscape_size = max_size / application.Resources.GetInteger (Resource.Integer.cols_landscape);
            }
        }

        /// <summary>
        /// -1 means not yet computed.
        /// </summary>
        static int max_image_size = -1;

        public static int MaxGridImageSize {
            get {
                if (max_image_size == -1) {
                    CalculateImageSize ();
                    // The larger of the two sizes fits both orientations, and it is fixed after
                    // the first call.
                    max_image_size = System.Math.Max (portrait_size, landscape_size);
                }
                return max_image_size;
            }
        }

        static int portrait_size = -1;
        static int landscape_size = -1;

        public static int GridImageSize {
            get {
                // Sizes are computed once, but the orientation is read on each call, so the result
                // follows rotation.
                if (landscape_size == -1 || portrait_size == -1) {
                    CalculateImageSize ();
                }
                return IsLandscape ? landscape_size : portrait_size;
            }
        }

        static string kernel_version;

        public static string KernelVersion {
            get {
                // The value is cached on first read. A null property is not cached and is read
                // again on each call.
                return kernel_version ?? (kernel_version = JavaSystem.GetProperty ("os.version"));
            }
        }

        static bool? is_cyanogenmod = null;

        public static bool IsCyanogenmod {
            get {
                // Detection runs once, and the answer is kept for the process lifetime.
                return (bool)(is_cyanogenmod ?? (is_cyanogenmod = CheckIsCyanogenmod ()));
            }
        }

        static bool CheckIsCyanogenmod ()
        {
            return KernelVersion != null && KernelVersion.ToLower ().Contains ("cyanogenmod");
        }

        static bool? dev_req_chunked_enc = null;

        public static bool DeviceRequiresChunkedEncoding {
            get {
                // Devices that do not need the proxy never need chunked encoding.
                if (!RequiresHttpProxy)
                    return false;

                bool result = false;
                // A stored user setting wins over detection, and only the detected value is
                // cached.
                if (Syroza.Services.Settings.TryGetValue (ChunkedEncodingPrefsKey, out result)) {
                    return result;
                }
                return (bool)(dev_req_chunked_enc ?? (dev_req_chunked_enc = CheckReqChunkedEncoding ()));
            }
        }

        static bool CheckReqChunkedEncoding ()
        {
            // Both switches below compare these lowercased, trimmed values exactly, unlike the
            // substring checks in IsMatch.
            var product = safe_clean_property (() => Build.Product);
            var model = safe_clean_property (() => Build.Model);
            if (IsKindleFire
                || IsKoboVox
                || IsKoboVoxTwo
                || IsEvo3D
                || IsNookHd
                || IsNookHdPlus
                || IsAscendU9200
                || IsHuaweiH866C
                || IsSamsungGalaxyS4
                || IsAsusMemo
                || IsXperiaL4_2_2
                || IsToshibaLima
                || IsGalaxyNote2_4_3
                || IsGalaxyTab3_4_2_2) {
                return true;
            }

            switch (product) {
                case "htc_ruby":
                case "htc_vigor":
                case "htc_holiday":
                case "htc_saga":
                case "htc_vivo":
                case "endeavoru":
                case "htc_blissc":
                    return true;
            }

            switch (model) {
                case "adr6350":
                case "desire hd":
                case "htc desire hd a9191":
                case "htc glacier":
                case "htc sensation 4g":
                    return true;
                default:
                    // Because && binds tighter than ||, this is true for JellyBean, or for
                    // JellyBeanMr1 when the release contains "4.2.1" or equals "4.2".
                    if (Build.VERSION.SdkInt == BuildVersionCodes.JellyBean
                        || Build.VERSION.SdkInt == BuildVersionCodes.JellyBeanMr1 &&
                        (Build.VERSION.Release.Contains ("4.2.1") || Build.VERSION.Release == "4.2")) {
                        return true;
                    }
                    return false;
            }
        }

        public static bool DeviceCanSeek {
            get {
                // Seeking is disabled only on Kobo Vox and Motorola Atrix devices.
                return !IsKoboVox && !IsMotorolaAtrix;
            }
        }

        public static bool DeviceCannotSeekPastBuffer {
            get {
                // Only proxy devices can be flagged. The checks run in order: API below 8, chunked
                // encoding, a stored user agent naming NexPlayer, the LG thunderc device, and the
                // two listed products.
                if (RequiresHttpProxy) {
                    string userAgent = Syroza.Services.Settings.Get<string> ("background.useragent");
                    if (((int)Build.VERSION.SdkInt) < 8) {
                        return true;
                    } else if (DeviceRequiresChunkedEncoding) {
                        return true;
                    } else if (!string.IsNullOrEmpty (userAgent) && userAgent.Contains ("NexPlayer")) {
                        return true;
                    } else if (IsMatch (Build.Device, "thunderc")
                        && IsMatch (Build.Product, "lge")) {
                        return true;
                    } else if (IsMatch (Build.Product, new string[] { "sgh-t959p", "lge_hazel" })) {
                        return true;
                    }
                }
                return false;
            }
        }

        public static bool DeviceSupportsSyncWhilePlaying {
            get {
                // True from API 9 upward.
                return (int)Build.VERSION.SdkInt > 8;
            }
        }

        public static int AvailableMediaPlayers {
            get {
                // Proxy devices that are below API 8 or match one of the listed models get a
                // single player, and all others get two.
                if (RequiresHttpProxy) {
                    if (((int)Build.VERSION.SdkInt) < 8) {
                        return 1;
                    } else if (IsMotorolaAtrix) {
                        return 1;
                    } else if (IsMatch (Build.Device, "daytona") && IsMatch (Build.Model, "droid x2")) {
                        return 1;
                    } else if (IsMatch (Build.Device, "lgp970")) {
                        return 1;
                    }
                }
                return 2;
            }
        }

        public static bool NeedsSimpleVendorSharing {
            get {
                return IsKoboVox || IsKoboVoxTwo;
            }
        }

        static bool IsKoboVox {
            get {
                var product = safe_clean_property (() => Build.Product);
                // Matches a model containing "vox", or a model containing "k080" whose product
                // starts with "pegasus".
                return IsMatch (Build.Model, "vox") || (IsMatch (Build.Model, "k080") && product.StartsWith ("pegasus"));
            }
        }

        static bool IsKoboVoxTwo {
            get {
                return IsMatch (Build.Model, "arc") || IsMatch (Build.Product, "zeus");
            }
        }

        static bool IsAscendU9200 {
            get {
                return IsMatch (Build.Manufacturer, "huawei")
                    && (IsMatch (Build.Model, "u9200") || IsMatch (Build.Product, "u9200"));
            }
        }

        static bool IsHuaweiH866C {
            get {
                return IsMatch (Build.Manufacturer, "huawei")
                    && (IsMatch (Build.Model, "h866c") || IsMatch (Build.Product, "h866c"));
            }
        }

        static bool IsNookHd {
            get {
                return IsMatch (Build.Model, "bntv400") && IsMatch (Build.Product, "hd");
            }
        }

        static bool IsNookHdPlus {
            get {
                // "hd+" is matched as a plain substring, since Contains does not treat "+"
                // specially.
                return IsMatch (Build.Model, "bntv600")
                    && (IsMatch (Build.Product, "hd+") || IsMatch (Build.Product, "hdplus"));
            }
        }

        static bool IsKindleFire {
            get {
                return IsMatch (Build.Model, "kindle") || IsMatch (Build.Product, "kindle");
            }
        }

        static bool IsMotorolaAtrix {
            get {
                return IsMatch (Build.Model, "mb860");
            }
        }

        static bool IsEvo3D {
            get {
                return IsMatch (Build.Product, "htc_shooter");
            }
        }

        static bool IsHtcOneXl {
            get {
                return IsMatch (Build.Product, "evita") && IsMatch (Build.Device, "evita");
            }
        }

        static bool IsAsusMemo {
            get {
                return IsMatch (Build.Model, "me173x")
                    && (IsMatch (Build.Product, "ww_memo") || IsMatch (Build.Product, "us_memo"));
            }
        }

        static bool IsSamsungGalaxyS4 {
            get {
                var models = new string[] { "gt-i9500", "gt-i9505", "sph-l720", "sch-i545", "sgh-i337", "sgh-m919" };
                // A match on any one model code in the list is enough.
                return IsMatch (Build.Model, models);
            }
        }

        public static bool IsXperiaL4_2_2 {
            get {
                return IsMatch (Build.Model, "c2105")
                    && IsMatch (Build.Device, "c2105")
                    && IsMatch (Build.VERSION.Release, "4.2.2");
            }
        }

        public static bool IsGalaxyNote2_4_3 {
            get {
                var is_match = IsMatch (Build.Manufacturer, "samsung")
                    && (IsMatch (Build.Model, "sgh-i317")
                        || IsMatch (Build.Model, "sph-l900")
                        || IsMatch (Build.Model, "sch-r950")
                        || IsMatch (Build.Model, "gt-n7100")
                        || IsMatch (Build.Model, "sch-i605"));
                // JellyBeanMr2 is API 18 exactly, so other releases of the same models do not
                // match.
                return is_match && Build.VERSION.SdkInt == BuildVersionCodes.JellyBeanMr2;
            }
        }

        public static bool IsGalaxyS3_4_3 {
            get {
                var is_match = IsMatch (Build.Manufacturer, "samsung")
                    && (IsMatch (Build.Model, "gt-i9300")
                        || IsMatch (Build.Model, "gt-i9305")
                        || IsMatch (Build.Model, "sm-n900"));
                return is_match && Build.VERSION.SdkInt == BuildVersionCodes.JellyBeanMr2;
            }
        }

        public static bool IsGalaxyTab3_4_2_2 {
            get {
                var is_match = IsMatch (Build.Manufacturer, "samsung")
                    && (IsMatch (Build.Model, "gt-p5200")
                        || IsMatch (Build.Model, "gt-p5210"));
                // Matches any release from API 17 upward, not one single version.
                return is_match && Build.VERSION.SdkInt >= BuildVersionCodes.JellyBeanMr1;
            }
        }

        public static bool IsToshibaLima {
            get {
                return IsMatch (Build.Model, "at7-a") && IsMatch (Build.Device, "tost7t");
            }
        }

        public static bool IsTablet {
            get {
                Application app = Application.Instance;
                // Requires Application.Instance to be set and reads the isTablet boolean resource.
                return app.Resources.GetBoolean (Resource.Boolean.isTablet);
            }
        }

        public static bool CanTrustMediaPlayerBufferPercent {
            get {
                return (int)Build.VERSION.SdkInt >= 14;
            }
        }

        public static bool IsGingerbreadOrLower {
            get {
                return (int)Build.VERSION.SdkInt <= 10;
            }
        }

        public static bool IsIceCreamSandwichOrHigher {
            get {
                return (int)Build.VERSION.SdkInt >= 14;
            }
        }

        public static bool IsJellyBeanOrHigher {
            get {
                return (int)Build.VERSION.SdkInt >= 16;
            }
        }

        public static bool IsJellyBeanMr2OrHigher {
            get {
                return (int)Build.VERSION.SdkInt >= 18;
            }
        }

        public static bool IsKitKatOrHigher {
            get {
                // A strict comparison, so this is true from API 19 upward.
                return (int)Build.VERSION.SdkInt > 18;
            }
        }

        public static bool IsLandscape {
            get {
                Application app = Application.Instance;
                // Read on every call, so the result reflects the current configuration.
                return app.Resources.Configuration.Orientation == global::Android.Content.Res.Orientation.Landscape;
            }
        }
    }
}
