// Stand-in of the Android platform: android.media.AudioManager. No sound is made here: the
// manager keeps stream volumes, the audio focus owner and the registered remote controls, for
// the whole process as a device keeps them for the system.
using System.Collections.Generic;
using System.Threading;
using Android.Content;
using Android.Runtime;

namespace Android.Media {

	[Register ("android/media/AudioManager", DoNotGenerateAcw=true)]
	public class AudioManager : Java.Lang.Object {

		public const string ActionAudioBecomingNoisy = "android.media.AUDIO_BECOMING_NOISY";
		public const string PropertyOutputSampleRate = "android.media.property.OUTPUT_SAMPLE_RATE";
		public const string PropertyOutputFramesPerBuffer = "android.media.property.OUTPUT_FRAMES_PER_BUFFER";

		// The stand-in's output mixer, as a device reports its own.
		internal const int OutputSampleRate = 44100;
		internal const int OutputFramesPerBuffer = 256;

		// A device's default music volume steps.
		const int MaxVolume = 15;
		const int DefaultVolume = 11;

		static readonly object sync = new object ();
		static readonly Dictionary<Stream, int> volumes = new Dictionary<Stream, int> ();
		static readonly List<RemoteControlClient> remote_control_clients = new List<RemoteControlClient> ();
		static IOnAudioFocusChangeListener focus_owner;
		static ComponentName media_button_receiver;
		static int last_session_id;

		internal AudioManager ()
		{
		}

		public virtual bool BluetoothA2dpOn { get; set; }
		public virtual bool SpeakerphoneOn { get; set; }
		public virtual bool WiredHeadsetOn { get; set; }

		internal static int NewAudioSessionId ()
		{
			return Interlocked.Increment (ref last_session_id);
		}

		public virtual string GetProperty (string key)
		{
			switch (key) {
			case PropertyOutputSampleRate:
				return OutputSampleRate.ToString ();
			case PropertyOutputFramesPerBuffer:
				return OutputFramesPerBuffer.ToString ();
			default:
				return null;
			}
		}

		public virtual int GetStreamMaxVolume (Stream streamType)
		{
			return MaxVolume;
		}

		public virtual int GetStreamVolume (Stream streamType)
		{
			lock (sync) {
				int volume;
				return volumes.TryGetValue (streamType, out volume) ? volume : DefaultVolume;
			}
		}

		public virtual void SetStreamVolume (Stream streamType, int index, VolumeNotificationFlags flags)
		{
			lock (sync)
				volumes [streamType] = System.Math.Max (0, System.Math.Min (MaxVolume, index));
		}

		// A new owner takes the focus; the one before hears the matching loss (Gain -> Loss),
		// later and on another thread, as a device tells it from its main loop.
		public virtual AudioFocusRequest RequestAudioFocus (IOnAudioFocusChangeListener l, Stream streamType, AudioFocus durationHint)
		{
			Android.Telephony.TelephonyManager.FollowDeviceCalls ();
			IOnAudioFocusChangeListener previous;
			lock (sync) {
				previous = focus_owner;
				focus_owner = l;
			}
			if (previous != null && previous != l)
				ThreadPool.QueueUserWorkItem (_ => previous.OnAudioFocusChange ((AudioFocus) (-(int) durationHint)));
			return AudioFocusRequest.Granted;
		}

		// Another app takes the focus (Loss, LossTransient or LossTransientCanDuck): the owner hears it;
		// Gain gives it back to the owner of a transient loss.
		internal static void ChangeFocus (AudioFocus change)
		{
			IOnAudioFocusChangeListener owner;
			lock (sync) {
				owner = focus_owner;
				if (change == AudioFocus.Loss)
					focus_owner = null;
			}
			if (owner != null)
				ThreadPool.QueueUserWorkItem (_ => owner.OnAudioFocusChange (change));
		}

		public virtual AudioFocusRequest AbandonAudioFocus (IOnAudioFocusChangeListener l)
		{
			lock (sync) {
				if (focus_owner == l)
					focus_owner = null;
			}
			return AudioFocusRequest.Granted;
		}

		// The last receiver registered gets the media buttons.
		public virtual void RegisterMediaButtonEventReceiver (ComponentName eventReceiver)
		{
			lock (sync)
				media_button_receiver = eventReceiver;
		}

		public virtual void UnregisterMediaButtonEventReceiver (ComponentName eventReceiver)
		{
			lock (sync) {
				if (Equals (media_button_receiver, eventReceiver))
					media_button_receiver = null;
			}
		}

		public virtual void RegisterRemoteControlClient (RemoteControlClient rcClient)
		{
			lock (sync) {
				if (!remote_control_clients.Contains (rcClient))
					remote_control_clients.Add (rcClient);
			}
		}

		public virtual void UnregisterRemoteControlClient (RemoteControlClient rcClient)
		{
			lock (sync)
				remote_control_clients.Remove (rcClient);
		}

		public interface IOnAudioFocusChangeListener : IJavaObject {
			void OnAudioFocusChange (AudioFocus focusChange);
		}
	}
}
