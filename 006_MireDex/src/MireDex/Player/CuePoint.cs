/*
 * Managed binding for the abstract Java class com/miredex/player/CuePoint. It finds and caches the
 * JNI class reference on first use. It has two constructors: one wraps an existing Java object,
 * and one creates a new Java object through JNI. ThresholdClass and ThresholdType report the Java
 * class and managed type to the Java.Lang.Object base. The rest of the class is string constants
 * that copy the Java class's static fields, mostly key names for cue point data plus a set of
 * TYPE_ category words.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace MireDex.Player {

	[global::Android.Runtime.Register ("com/miredex/player/CuePoint", DoNotGenerateAcw=true)]
	public abstract class CuePoint : global::Java.Lang.Object {
		/// <summary>
		/// Zero until class_ref is first read; JNIEnv.FindClass fills it through the ref argument
		/// and returns it on later reads without another lookup.
		/// </summary>
		internal static IntPtr java_class_handle;

		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/miredex/player/CuePoint", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (CuePoint); }
		}

		/// <summary>
		/// Wraps a Java object that already exists; transfer tells the base whether the wrapper
		/// takes ownership of the passed reference or leaves it with the caller.
		/// </summary>
		protected CuePoint (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		/// <summary>
		/// JNI method ID of the Java no-argument constructor, looked up once on first direct
		/// construction and reused afterwards.
		/// </summary>
		static IntPtr id_ctor;
		[global::Android.Runtime.Register (".ctor", "()V", "")]
		public unsafe CuePoint () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A nonzero Handle means a Java peer is already attached to this instance, so creating
			// another Java object would orphan it.
			if (Handle != IntPtr.Zero)
				return;


			// For a managed subclass, the Java object is created from the Java type registered for
			// that subclass, so the Java side is the subclass rather than bare CuePoint.
			if (GetType () != typeof (CuePoint)) {
				// TransferLocalRef makes the wrapper own the local reference returned by
				// StartCreateInstance.
				SetHandle (
						JNIEnv.StartCreateInstance (GetType (), "()V"),
						JniHandleOwnership.TransferLocalRef);
				// The Java constructor runs only here, after SetHandle has attached the handle, so
				// the managed peer is linked before constructor code on the Java side executes.
				JNIEnv.FinishCreateInstance (Handle, "()V");
				return;
			}

			// "<init>" with signature "()V" is the JNI name for the constructor that takes no
			// arguments.
			if (id_ctor == IntPtr.Zero)
				id_ctor = JNIEnv.GetMethodID (class_ref, "<init>", "()V");
			SetHandle (
					JNIEnv.StartCreateInstance (class_ref, id_ctor),
					JniHandleOwnership.TransferLocalRef);
			JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor);
		}

		/// <summary>
		/// Each constant has the value of the Java static field named in its Register attribute.
		/// Being C# consts, the values are compiled into any assembly that uses them, so a change
		/// here reaches callers only after they are rebuilt.
		/// </summary>
		[Register ("BOOL_AD_REPLACE")]
		public const string BoolAdReplace = (string) "ad_replace";

		[Register ("BOOL_CUE_DISPLAY")]
		public const string BoolCueDisplay = (string) "cue_display";

		[Register ("INT_CUE_TIME_DURATION")]
		public const string IntCueTimeDuration = (string) "cue_time_duration";

		[Register ("INT_PROGRAM_TIME_DURATION")]
		public const string IntProgramTimeDuration = (string) "program_time_duration";

		[Register ("LONG_CUE_TIME_START")]
		public const string LongCueTimeStart = (string) "cue_time_start";

		[Register ("LONG_PROGRAM_TIME_START")]
		public const string LongProgramTimeStart = (string) "program_time_start";

		[Register ("STR_AD_ID")]
		public const string StrAdId = (string) "ad_id";

		[Register ("STR_AD_TYPE")]
		public const string StrAdType = (string) "ad_type";

		[Register ("STR_AD_URL")]
		public const string StrAdUrl = (string) "ad_url";

		[Register ("STR_AD_URL_1")]
		public const string StrAdUrl1 = (string) "ad_url_1";

		[Register ("STR_AD_URL_2")]
		public const string StrAdUrl2 = (string) "ad_url_2";

		[Register ("STR_AD_URL_3")]
		public const string StrAdUrl3 = (string) "ad_url_3";

		[Register ("STR_AD_URL_4")]
		public const string StrAdUrl4 = (string) "ad_url_4";

		[Register ("STR_AD_VAST")]
		public const string StrAdVast = (string) "ad_vast";

		[Register ("STR_AD_VAST_URL")]
		public const string StrAdVastUrl = (string) "ad_vast_url";

		[Register ("STR_CUE_TITLE")]
		public const string StrCueTitle = (string) "cue_title";

		[Register ("STR_CUE_TYPE")]
		public const string StrCueType = (string) "cue_type";

		[Register ("STR_LEGACY_AD_IMG_URL")]
		public const string StrLegacyAdImgUrl = (string) "legacy_ad_image_url";

		[Register ("STR_LEGACY_BUY_URL")]
		public const string StrLegacyBuyUrl = (string) "legacy_buy_url";

		[Register ("STR_LEGACY_TYPE")]
		public const string StrLegacyType = (string) "legacy_type";

		/// <summary>
		/// These values contain the letter N exactly as written; nothing in this class replaces it.
		/// </summary>
		[Register ("STR_PROGRAM_GUEST_N_HOMEPAGE_URL")]
		public const string StrProgramGuestNHomepageUrl = (string) "program_guest_N_homepage_url";

		[Register ("STR_PROGRAM_GUEST_N_ID")]
		public const string StrProgramGuestNId = (string) "program_guest_N_id";

		[Register ("STR_PROGRAM_GUEST_N_NAME")]
		public const string StrProgramGuestNName = (string) "program_guest_N_name";

		[Register ("STR_PROGRAM_GUEST_N_PICTURE_URL")]
		public const string StrProgramGuestNPictureUrl = (string) "program_guest_N_picture_url";

		[Register ("STR_PROGRAM_HOMEPAGE_URL")]
		public const string StrProgramHomepageUrl = (string) "program_homepage_url";

		[Register ("STR_PROGRAM_HOST_N_HOMEPAGE_URL")]
		public const string StrProgramHostNHomepageUrl = (string) "program_host_N_homepage_url";

		[Register ("STR_PROGRAM_HOST_N_ID")]
		public const string StrProgramHostNId = (string) "program_host_N_id";

		[Register ("STR_PROGRAM_HOST_N_NAME")]
		public const string StrProgramHostNName = (string) "program_host_N_name";

		[Register ("STR_PROGRAM_HOST_N_PICTURE_URL")]
		public const string StrProgramHostNPictureUrl = (string) "program_host_N_picture_url";

		[Register ("STR_PROGRAM_ID")]
		public const string StrProgramId = (string) "program_id";

		[Register ("STR_PROGRAM_IMAGE_URL")]
		public const string StrProgramImageUrl = (string) "program_image_url";

		[Register ("STR_PROGRAM_TITLE")]
		public const string StrProgramTitle = (string) "program_title";

		[Register ("STR_SWEEPER_ID")]
		public const string StrSweeperId = (string) "sweeper_id";

		[Register ("STR_SWEEPER_TYPE")]
		public const string StrSweeperType = (string) "sweeper_type";

		/// <summary>
		/// The value is "track_genre", without the "album" part that the Java field name carries.
		/// </summary>
		[Register ("STR_TRACK_ALBUM_GENRE")]
		public const string StrTrackAlbumGenre = (string) "track_genre";

		[Register ("STR_TRACK_ALBUM_NAME")]
		public const string StrTrackAlbumName = (string) "track_album_name";

		[Register ("STR_TRACK_ALBUM_PUBLISHER")]
		public const string StrTrackAlbumPublisher = (string) "track_album_publisher";

		[Register ("STR_TRACK_ALBUM_YEAR")]
		public const string StrTrackAlbumYear = (string) "track_album_year";

		[Register ("STR_TRACK_ARTIST_NAME")]
		public const string StrTrackArtistName = (string) "track_artist_name";

		[Register ("STR_TRACK_COVER_URL")]
		public const string StrTrackCoverUrl = (string) "track_cover_url";

		[Register ("STR_TRACK_FORMAT")]
		public const string StrTrackFormat = (string) "track_format";

		[Register ("STR_TRACK_ID")]
		public const string StrTrackId = (string) "track_id";

		[Register ("STR_TRACK_ISRC")]
		public const string StrTrackIsrc = (string) "track_isrc";

		[Register ("STR_TRACK_NOWPLAYING_URL")]
		public const string StrTrackNowplayingUrl = (string) "track_nowplaying_url";

		[Register ("STR_TRACK_PRODUCT_URL")]
		public const string StrTrackProductUrl = (string) "track_product_url";

		/// <summary>
		/// Unlike the key names above, the TYPE_ values are bare category words such as "ad" and
		/// "track", with "unknown" as one of the set.
		/// </summary>
		[Register ("TYPE_AD")]
		public const string TypeAd = (string) "ad";

		[Register ("TYPE_AUDIO")]
		public const string TypeAudio = (string) "audio";

		[Register ("TYPE_CUSTOM")]
		public const string TypeCustom = (string) "custom";

		[Register ("TYPE_PROFANITY")]
		public const string TypeProfanity = (string) "profanity";

		[Register ("TYPE_RECORDING")]
		public const string TypeRecording = (string) "recording";

		[Register ("TYPE_SIDEKICK")]
		public const string TypeSidekick = (string) "sidekick";

		[Register ("TYPE_SPEECH")]
		public const string TypeSpeech = (string) "speech";

		[Register ("TYPE_SWEEPER")]
		public const string TypeSweeper = (string) "sweeper";

		[Register ("TYPE_TRACK")]
		public const string TypeTrack = (string) "track";

		[Register ("TYPE_UNKNOWN")]
		public const string TypeUnknown = (string) "unknown";

	}
}
