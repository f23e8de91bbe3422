/*
 * Binds the SDK's Java stream player to .NET through JNI. Each member gets the Java class from a
 * handle cached in a static field, looks up its method ID on first use, and then calls that method
 * on the peer's Handle. The nested Error, RequestedAction and State classes are peers of Java
 * enums, each with its own cached class handle. ErrorCode wraps the returned Java reference in a
 * managed Error, while Play, Stop and the two listener setters pass their arguments through as
 * JValue and return nothing.
 */
using System;
using Android.Runtime;

namespace MireDex.Player {

	/// <summary>
	/// Managed peer of the SDK's stream player. Its Java enums State, Error and RequestedAction
	/// are bound as classes with one peer per constant, so callers compare them by reference.
	/// </summary>
	// Metadata.xml XPath class reference: path="/api/package[@name='com.miredex.player']/class[@name='MediaPlayer']"
	[global::Android.Runtime.Register ("com/miredex/player/MediaPlayer", DoNotGenerateAcw=true)]
	public partial class MediaPlayer : global::Java.Lang.Object {

		// Metadata.xml XPath class reference: path="/api/package[@name='com.miredex.player']/class[@name='MediaPlayer.Error']"
		[global::Android.Runtime.Register ("com/miredex/player/MediaPlayer$Error", DoNotGenerateAcw=true)]
		public sealed partial class Error : global::Java.Lang.Enum {
			/// <summary>
			/// Filled by JNIEnv.FindClass on the first read of class_ref and reused after that, so
			/// the Java class is looked up once for this type.
			/// </summary>
			internal static IntPtr java_class_handle;

			internal static IntPtr class_ref {
				get {
					return JNIEnv.FindClass ("com/miredex/player/MediaPlayer$Error", ref java_class_handle);
				}
			}

			/// <summary>
			/// ThresholdClass and ThresholdType tell the binding runtime which Java class and which
			/// managed type this peer class covers.
			/// </summary>
			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return typeof (Error); }
			}

			/// <summary>
			/// The runtime uses this to wrap an existing Java reference; transfer says whether the
			/// new peer takes over that reference or leaves it with the caller.
			/// </summary>
			internal Error (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
			{
			}

			// No Java class loads here to make the constant, so its one peer is made with the type.
			static readonly MediaPlayer.Error geoblocked_constant = new MediaPlayer.Error (JNIEnv.AllocObject (typeof (MediaPlayer.Error)), JniHandleOwnership.TransferLocalRef);
			/// <summary>
			/// The Register name ties this property to the Java constant GEOBLOCKED; the getter
			/// returns the same static instance on every read.
			/// </summary>
			[Register ("GEOBLOCKED")]
			public static MediaPlayer.Error Geoblocked {
				get { return geoblocked_constant; }
			}
		}

		// Metadata.xml XPath class reference: path="/api/package[@name='com.miredex.player']/class[@name='MediaPlayer.RequestedAction']"
		[global::Android.Runtime.Register ("com/miredex/player/MediaPlayer$RequestedAction", DoNotGenerateAcw=true)]
		public sealed partial class RequestedAction : global::Java.Lang.Enum {
			internal static IntPtr java_class_handle;

			internal static IntPtr class_ref {
				get {
					return JNIEnv.FindClass ("com/miredex/player/MediaPlayer$RequestedAction", ref java_class_handle);
				}
			}

			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return typeof (RequestedAction); }
			}

			/// <summary>
			/// RequestedAction binds no constants here, so its instances are made through this
			/// constructor when the runtime wraps a Java reference.
			/// </summary>
			internal RequestedAction (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
			{
			}
		}

		// Metadata.xml XPath class reference: path="/api/package[@name='com.miredex.player']/class[@name='MediaPlayer.State']"
		[global::Android.Runtime.Register ("com/miredex/player/MediaPlayer$State", DoNotGenerateAcw=true)]
		public sealed partial class State : global::Java.Lang.Enum {
			internal static IntPtr java_class_handle;

			internal static IntPtr class_ref {
				get {
					return JNIEnv.FindClass ("com/miredex/player/MediaPlayer$State", ref java_class_handle);
				}
			}

			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return typeof (State); }
			}

			internal State (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
			{
			}

			// No Java class loads here to make the constant, so its one peer is made with the type.
			static readonly MediaPlayer.State error_constant = new MediaPlayer.State (JNIEnv.AllocObject (typeof (MediaPlayer.State)), JniHandleOwnership.TransferLocalRef);
			/// <summary>
			/// Inside State, the name Error means this property, so the nested error class has to
			/// be written as MediaPlayer.Error within State.
			/// </summary>
			[Register ("ERROR")]
			public static MediaPlayer.State Error {
				get { return error_constant; }
			}
		}

		/// <summary>
		/// The outer player's class handle. SyvoraPlayer hides it with a new field of the same
		/// name, so each class caches its own lookup.
		/// </summary>
		internal static IntPtr java_class_handle;

		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/miredex/player/MediaPlayer", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (MediaPlayer); }
		}

		/// <summary>
		/// Protected, so only subclasses can call it: a peer comes from the runtime wrapping a Java
		/// object, or from a subclass such as SyvoraPlayer whose public constructor creates one.
		/// </summary>
		protected MediaPlayer (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		/// <summary>
		/// Stays zero until the first ErrorCode read looks up getErrorCode; every later read reuses
		/// the ID.
		/// </summary>
		static IntPtr id_getErrorCode;
		public MediaPlayer.Error ErrorCode {
			[Register ("getErrorCode", "()Lcom/miredex/player/MediaPlayer$Error;", "")]
			get {
				if (id_getErrorCode == IntPtr.Zero)
					id_getErrorCode = JNIEnv.GetMethodID (class_ref, "getErrorCode", "()Lcom/miredex/player/MediaPlayer$Error;");
				// TransferLocalRef hands the local reference returned by CallObjectMethod to
				// GetObject, which gives back a managed Error for it, or null when the Java method
				// returns null.
				return global::Java.Lang.Object.GetObject<MediaPlayer.Error> (JNIEnv.CallObjectMethod (Handle, id_getErrorCode), JniHandleOwnership.TransferLocalRef);
			}
		}

		static IntPtr id_play;
		[Register ("play", "()V", "")]
		public void Play ()
		{
			if (id_play == IntPtr.Zero)
				id_play = JNIEnv.GetMethodID (class_ref, "play", "()V");
			// Calls the Java play() on this peer's object, matching the ()V signature: no
			// arguments and no return value.
			JNIEnv.CallVoidMethod (Handle, id_play);
		}

		static IntPtr id_setOnCuePointReceivedListener_Lcom_miredex_player_MediaPlayer_OnCuePointReceivedListener_;
		[Register ("setOnCuePointReceivedListener", "(Lcom/miredex/player/MediaPlayer$OnCuePointReceivedListener;)V", "")]
		public void SetOnCuePointReceivedListener (MediaPlayer.IOnCuePointReceivedListener p0)
		{
			if (id_setOnCuePointReceivedListener_Lcom_miredex_player_MediaPlayer_OnCuePointReceivedListener_ == IntPtr.Zero)
				id_setOnCuePointReceivedListener_Lcom_miredex_player_MediaPlayer_OnCuePointReceivedListener_ = JNIEnv.GetMethodID (class_ref, "setOnCuePointReceivedListener", "(Lcom/miredex/player/MediaPlayer$OnCuePointReceivedListener;)V");
			// new JValue(p0) passes the listener's Java handle, or a null reference when p0 is
			// null, so the Java player is then given null.
			JNIEnv.CallVoidMethod (Handle, id_setOnCuePointReceivedListener_Lcom_miredex_player_MediaPlayer_OnCuePointReceivedListener_, new JValue (p0));
		}

		static IntPtr id_setOnMediaPlayerStateChangedListener_Lcom_miredex_player_MediaPlayer_OnMediaPlayerStateChangedListener_;
		[Register ("setOnMediaPlayerStateChangedListener", "(Lcom/miredex/player/MediaPlayer$OnMediaPlayerStateChangedListener;)V", "")]
		public void SetOnMediaPlayerStateChangedListener (MediaPlayer.IOnMediaPlayerStateChangedListener p0)
		{
			if (id_setOnMediaPlayerStateChangedListener_Lcom_miredex_player_MediaPlayer_OnMediaPlayerStateChangedListener_ == IntPtr.Zero)
				id_setOnMediaPlayerStateChangedListener_Lcom_miredex_player_MediaPlayer_OnMediaPlayerStateChangedListener_ = JNIEnv.GetMethodID (class_ref, "setOnMediaPlayerStateChangedListener", "(Lcom/miredex/player/MediaPlayer$OnMediaPlayerStateChangedListener;)V");
			// The state-change listener is handed over the same way, through its Java handle.
			JNIEnv.CallVoidMethod (Handle, id_setOnMediaPlayerStateChangedListener_Lcom_miredex_player_MediaPlayer_OnMediaPlayerStateChangedListener_, new JValue (p0));
		}

		static IntPtr id_stop;
		[Register ("stop", "()V", "")]
		public void Stop ()
		{
			if (id_stop == IntPtr.Zero)
				id_stop = JNIEnv.GetMethodID (class_ref, "stop", "()V");
			// Stop uses the same pattern as Play: a lazily cached ID, then a void call on Handle.
			JNIEnv.CallVoidMethod (Handle, id_stop);
		}
	}
}
