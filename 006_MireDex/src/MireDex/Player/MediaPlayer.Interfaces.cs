/*
 * Lets Java and managed code exchange the player's cue-point and state-change callbacks. Each Java
 * listener interface has a managed interface plus an invoker that wraps a Java object implementing
 * it. The invoker's constructor checks the handle against the interface and keeps a global
 * reference to the object's class. Outgoing calls resolve and cache a method ID against that
 * class, and a static n_ handler turns an incoming Java call into a call on the managed peer.
 */
using System;
using Android.Runtime;

namespace MireDex.Player {

	public partial class MediaPlayer {

		// Metadata.xml XPath interface reference: path="/api/package[@name='com.miredex.player']/interface[@name='MediaPlayer$OnCuePointReceivedListener']"
		[Register ("com/miredex/player/MediaPlayer$OnCuePointReceivedListener", "", "MireDex.Player.MediaPlayer/IOnCuePointReceivedListenerInvoker")]
		public partial interface IOnCuePointReceivedListener : IJavaObject {

			/// <summary>
			/// Signature is a MediaPlayer and a Bundle, returning void; both are object references,
			/// so the handler below receives two handles.
			/// </summary>
			[Register ("onCuePointReceived", "(Lcom/miredex/player/MediaPlayer;Landroid/os/Bundle;)V", "GetOnCuePointReceived_Lcom_miredex_player_MediaPlayer_Landroid_os_Bundle_Handler:MireDex.Player.MediaPlayer/IOnCuePointReceivedListenerInvoker, MireDex")]
			void OnCuePointReceived (global::MireDex.Player.MediaPlayer p0, global::Android.OS.Bundle p1);
		}

		[global::Android.Runtime.Register ("com/miredex/player/MediaPlayer$OnCuePointReceivedListener", DoNotGenerateAcw=true)]
		internal class IOnCuePointReceivedListenerInvoker : global::Java.Lang.Object, IOnCuePointReceivedListener {

			/// <summary>
			/// Shared by all instances and read only by Validate.
			/// </summary>
			static IntPtr java_class_ref = JNIEnv.FindClass ("com/miredex/player/MediaPlayer$OnCuePointReceivedListener");
			IntPtr class_ref;

			public static IOnCuePointReceivedListener GetObject (IntPtr handle, JniHandleOwnership transfer)
			{
				return global::Java.Lang.Object.GetObject<IOnCuePointReceivedListener> (handle, transfer);
			}

			/// <summary>
			/// Runs inside the constructor initializer. An object that does not implement
			/// OnCuePointReceivedListener throws InvalidCastException before any peer binds to the
			/// handle.
			/// </summary>
			static IntPtr Validate (IntPtr handle)
			{
				if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
					throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
								JNIEnv.GetClassNameFromInstance (handle), "com.miredex.player.MediaPlayer.OnCuePointReceivedListener"));
				return handle;
			}

			/// <summary>
			/// Releases the class global reference and zeroes the field, so a repeat Dispose skips
			/// it, before the base releases the object handle.
			/// </summary>
			protected override void Dispose (bool disposing)
			{
				if (this.class_ref != IntPtr.Zero)
					JNIEnv.DeleteGlobalRef (this.class_ref);
				this.class_ref = IntPtr.Zero;
				base.Dispose (disposing);
			}

			public IOnCuePointReceivedListenerInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
			{
				// The local class reference lasts only for the current native frame. It is
				// promoted to a global one for later method-ID lookups, and the local is freed.
				IntPtr local_ref = JNIEnv.GetObjectClass (((global::Java.Lang.Object) this).Handle);
				this.class_ref = JNIEnv.NewGlobalRef (local_ref);
				JNIEnv.DeleteLocalRef (local_ref);
			}

			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return typeof (IOnCuePointReceivedListenerInvoker); }
			}

			static Delegate cb_onCuePointReceived_Lcom_miredex_player_MediaPlayer_Landroid_os_Bundle_;
			/// <summary>
			/// Built on the first request and kept in the static field, so later requests reuse the
			/// same delegate.
			/// </summary>
			static Delegate GetOnCuePointReceived_Lcom_miredex_player_MediaPlayer_Landroid_os_Bundle_Handler ()
			{
				if (cb_onCuePointReceived_Lcom_miredex_player_MediaPlayer_Landroid_os_Bundle_ == null)
					cb_onCuePointReceived_Lcom_miredex_player_MediaPlayer_Landroid_os_Bundle_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, IntPtr>) n_OnCuePointReceived_Lcom_miredex_player_MediaPlayer_Landroid_os_Bundle_);
				return cb_onCuePointReceived_Lcom_miredex_player_MediaPlayer_Landroid_os_Bundle_;
			}

			/// <summary>
			/// Both arguments become managed peers without taking ownership, since the references
			/// belong to the JNI call. The player peer comes from the handle Java passes, not from
			/// the listener itself.
			/// </summary>
			static void n_OnCuePointReceived_Lcom_miredex_player_MediaPlayer_Landroid_os_Bundle_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
			{
				MireDex.Player.MediaPlayer.IOnCuePointReceivedListener __this = global::Java.Lang.Object.GetObject<MireDex.Player.MediaPlayer.IOnCuePointReceivedListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				global::MireDex.Player.MediaPlayer p0 = global::Java.Lang.Object.GetObject<global::MireDex.Player.MediaPlayer> (native_p0, JniHandleOwnership.DoNotTransfer);
				global::Android.OS.Bundle p1 = global::Java.Lang.Object.GetObject<global::Android.OS.Bundle> (native_p1, JniHandleOwnership.DoNotTransfer);
				__this.OnCuePointReceived (p0, p1);
			}

			IntPtr id_onCuePointReceived_Lcom_miredex_player_MediaPlayer_Landroid_os_Bundle_;
			public void OnCuePointReceived (global::MireDex.Player.MediaPlayer p0, global::Android.OS.Bundle p1)
			{
				// Looked up against this instance's class on first use and cached per instance.
				if (id_onCuePointReceived_Lcom_miredex_player_MediaPlayer_Landroid_os_Bundle_ == IntPtr.Zero)
					id_onCuePointReceived_Lcom_miredex_player_MediaPlayer_Landroid_os_Bundle_ = JNIEnv.GetMethodID (class_ref, "onCuePointReceived", "(Lcom/miredex/player/MediaPlayer;Landroid/os/Bundle;)V");
				// JValues go in signature order: player first, Bundle second.
				JNIEnv.CallVoidMethod (Handle, id_onCuePointReceived_Lcom_miredex_player_MediaPlayer_Landroid_os_Bundle_, new JValue (p0), new JValue (p1));
			}
		}

		// Metadata.xml XPath interface reference: path="/api/package[@name='com.miredex.player']/interface[@name='MediaPlayer$OnMediaPlayerStateChangedListener']"
		[Register ("com/miredex/player/MediaPlayer$OnMediaPlayerStateChangedListener", "", "MireDex.Player.MediaPlayer/IOnMediaPlayerStateChangedListenerInvoker")]
		public partial interface IOnMediaPlayerStateChangedListener : IJavaObject {

			/// <summary>
			/// The state is a Java object of type MediaPlayer$State, not an int, so it crosses as a
			/// reference.
			/// </summary>
			[Register ("onMediaPlayerStateChanged", "(Lcom/miredex/player/MediaPlayer;Lcom/miredex/player/MediaPlayer$State;)V", "GetOnMediaPlayerStateChanged_Lcom_miredex_player_MediaPlayer_Lcom_miredex_player_MediaPlayer_State_Handler:MireDex.Player.MediaPlayer/IOnMediaPlayerStateChangedListenerInvoker, MireDex")]
			void OnMediaPlayerStateChanged (global::MireDex.Player.MediaPlayer p0, global::MireDex.Player.MediaPlayer.State p1);
		}

		/// <summary>
		/// Same wrapping pattern as IOnCuePointReceivedListenerInvoker, with a state object as the
		/// second argument instead of a Bundle.
		/// </summary>
		[global::Android.Runtime.Register ("com/miredex/player/MediaPlayer$OnMediaPlayerStateChangedListener", DoNotGenerateAcw=true)]
		internal class IOnMediaPlayerStateChangedListenerInvoker : global::Java.Lang.Object, IOnMediaPlayerStateChangedListener {

			static IntPtr java_class_ref = JNIEnv.FindClass ("com/miredex/player/MediaPlayer$OnMediaPlayerStateChangedListener");
			IntPtr class_ref;

			public static IOnMediaPlayerStateChangedListener GetObject (IntPtr handle, JniHandleOwnership transfer)
			{
				return global::Java.Lang.Object.GetObject<IOnMediaPlayerStateChangedListener> (handle, transfer);
			}

			static IntPtr Validate (IntPtr handle)
			{
				if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
					throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
								JNIEnv.GetClassNameFromInstance (handle), "com.miredex.player.MediaPlayer.OnMediaPlayerStateChangedListener"));
				return handle;
			}

			protected override void Dispose (bool disposing)
			{
				if (this.class_ref != IntPtr.Zero)
					JNIEnv.DeleteGlobalRef (this.class_ref);
				this.class_ref = IntPtr.Zero;
				base.Dispose (disposing);
			}

			public IOnMediaPlayerStateChangedListenerInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
			{
				IntPtr local_ref = JNIEnv.GetObjectClass (((global::Java.Lang.Object) this).Handle);
				this.class_ref = JNIEnv.NewGlobalRef (local_ref);
				JNIEnv.DeleteLocalRef (local_ref);
			}

			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return typeof (IOnMediaPlayerStateChangedListenerInvoker); }
			}

			static Delegate cb_onMediaPlayerStateChanged_Lcom_miredex_player_MediaPlayer_Lcom_miredex_player_MediaPlayer_State_;
			static Delegate GetOnMediaPlayerStateChanged_Lcom_miredex_player_MediaPlayer_Lcom_miredex_player_MediaPlayer_State_Handler ()
			{
				if (cb_onMediaPlayerStateChanged_Lcom_miredex_player_MediaPlayer_Lcom_miredex_player_MediaPlayer_State_ == null)
					cb_onMediaPlayerStateChanged_Lcom_miredex_player_MediaPlayer_Lcom_miredex_player_MediaPlayer_State_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, IntPtr>) n_OnMediaPlayerStateChanged_Lcom_miredex_player_MediaPlayer_Lcom_miredex_player_MediaPlayer_State_);
				return cb_onMediaPlayerStateChanged_Lcom_miredex_player_MediaPlayer_Lcom_miredex_player_MediaPlayer_State_;
			}

			static void n_OnMediaPlayerStateChanged_Lcom_miredex_player_MediaPlayer_Lcom_miredex_player_MediaPlayer_State_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
			{
				MireDex.Player.MediaPlayer.IOnMediaPlayerStateChangedListener __this = global::Java.Lang.Object.GetObject<MireDex.Player.MediaPlayer.IOnMediaPlayerStateChangedListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				global::MireDex.Player.MediaPlayer p0 = global::Java.Lang.Object.GetObject<global::MireDex.Player.MediaPlayer> (native_p0, JniHandleOwnership.DoNotTransfer);
				// The state handle is wrapped as a MediaPlayer.State peer like any other Java
				// object, again without taking ownership.
				global::MireDex.Player.MediaPlayer.State p1 = global::Java.Lang.Object.GetObject<global::MireDex.Player.MediaPlayer.State> (native_p1, JniHandleOwnership.DoNotTransfer);
				__this.OnMediaPlayerStateChanged (p0, p1);
			}

			IntPtr id_onMediaPlayerStateChanged_Lcom_miredex_player_MediaPlayer_Lcom_miredex_player_MediaPlayer_State_;
			public void OnMediaPlayerStateChanged (global::MireDex.Player.MediaPlayer p0, global::MireDex.Player.MediaPlayer.State p1)
			{
				if (id_onMediaPlayerStateChanged_Lcom_miredex_player_MediaPlayer_Lcom_miredex_player_MediaPlayer_State_ == IntPtr.Zero)
					id_onMediaPlayerStateChanged_Lcom_miredex_player_MediaPlayer_Lcom_miredex_player_MediaPlayer_State_ = JNIEnv.GetMethodID (class_ref, "onMediaPlayerStateChanged", "(Lcom/miredex/player/MediaPlayer;Lcom/miredex/player/MediaPlayer$State;)V");
				// The state reaches Java as its object handle, after the player handle.
				JNIEnv.CallVoidMethod (Handle, id_onMediaPlayerStateChanged_Lcom_miredex_player_MediaPlayer_Lcom_miredex_player_MediaPlayer_State_, new JValue (p0), new JValue (p1));
			}
		}
	}
}
