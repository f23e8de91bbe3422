/*
 * Drives a live radio stream through an AndroidTritonPlayerSession created in the constructor, and
 * mirrors each command into the base class's playing, stopped or contacting state. Load turns the
 * stream source into a Bundle of Triton parameters, reloads the session with it and starts
 * playback. Pause and Stop both halt the session in the same way.
 */
using Android.Content;
using Android.OS;
using Hyena;
using Syroza.Selbevio.Data;

namespace Syroza.Selbevio.Player
{
	/// <summary>
	/// Android live player backend.
	/// </summary>
	public class AndroidLivePlayerBackend : SelbevioLiveBackendPlayerBase
	{
		const string TAG = "AndroidLivePlayerBackend";

		AndroidTritonPlayerSession triton_session;

		public AndroidLivePlayerBackend (Context context) 
		{
			triton_session = new AndroidTritonPlayerSession (context, this, adAcceptableSizes);
		}

		public override void Play ()
		{
			if (triton_session == null)
				return;

			triton_session.Play ();

			SetIsPlaying ();
		}
			
		public override void Pause ()
		{
			if (triton_session != null) {
				triton_session.Pause ();
				SetIsStopped ();
			}
		}

		public override void Stop ()
		{
			if (triton_session != null) {
				triton_session.Pause ();
				SetIsStopped ();
			}
		}

		public override void Load (Source liveStreamSource)
		{
			SetIsContacting ();

			// A source that is not a LiveRadioStream converts to null, so Load returns after
			// SetIsContacting and leaves the session as it was.
			var bundle = ConvertLiveStreamSourceToBundle (liveStreamSource as LiveRadioStream);
			if (bundle == null)
				return;

			triton_session.LoadFromBundle (bundle);
			triton_session.Play ();

			Play ();
		}



		Bundle ConvertLiveStreamSourceToBundle (LiveRadioStream liveStreamSource)
		{
			if (liveStreamSource == null)
				return null;


			User user = Session.CurrentUser;

			// The current user's gender and birth year are sent along with the mount point id.
			var gender = user.Gender.ToTritonSimpleString ();
			var yearOfBirth = user.Birthday.Year.ToString ();

			Bundle args = new Bundle ();
			args.PutString ("AppId", TRITON_APP_ID);
			args.PutString ("BroadcasterId", TRITON_BROADCASTER_ID);
			args.PutString ("Callsign", liveStreamSource.MountPointId);
			args.PutString ("Id", liveStreamSource.MountPointId);
			args.PutString ("gender", gender);
			args.PutString ("yob", yearOfBirth);

			return args;
		}

	}
}
