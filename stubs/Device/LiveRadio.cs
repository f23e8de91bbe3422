// Stand-in of the Java side of the app's live-radio SDK binding (006_MireDex, com.miredex.player.SyvoraPlayer):
// a player made from a station's settings bundle (its Callsign, else its Id: the stream's mount) plays the
// server stand-in's live stream (/live/MOUNT) through the platform's MediaPlayer, so its sound goes to the
// device's speaker-mediaplayer.wav, and while it plays it asks the server for the cue point on air
// (/live/MOUNT/cue) every two seconds: each new one goes to the cue point listener as the SDK's bundle.
// A stream that can't be played puts the player in its Error state, which its state listener hears.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text.Json.Nodes;
using System.Threading;
using Android.OS;
using Android.Runtime;
using Player = MireDex.Player.MediaPlayer;

namespace Device {

	static class LiveRadio {

		const string PlayerClass = "com/miredex/player/SyvoraPlayer";
		const int CueIntervalMsec = 2000;

		static readonly object sync = new object ();
		static readonly Dictionary<IntPtr, Stream> players = new Dictionary<IntPtr, Stream> ();
		static readonly HttpClient http = new HttpClient ();
		static string server;

		class Stream : Java.Lang.Object, Android.Media.MediaPlayer.IOnPreparedListener, Android.Media.MediaPlayer.IOnErrorListener {
			public IntPtr Player;
			public string Mount;
			public IntPtr CueListener, StateListener;
			public Android.Media.MediaPlayer Audio;
			public Timer Cues;
			public string LastCue;

			public void OnPrepared (Android.Media.MediaPlayer mp)
			{
				mp.Start ();
			}

			public bool OnError (Android.Media.MediaPlayer mp, Android.Media.MediaError what, int extra)
			{
				Failed (this);
				return true;
			}
		}

		// Plays com.miredex.player.SyvoraPlayer for the binding's JNI calls, with the live streams of the
		// server at HOST:PORT.
		public static string Server {
			get { return server; }
		}

		public static void Install (string serverAddress)
		{
			server = serverAddress;
			JNIEnv.RegisterJavaClass (PlayerClass, Call);
		}

		static object Call (IntPtr jobject, string name, JValue[] args)
		{
			Stream stream;
			lock (sync) {
				if (name == "<init>") {
					var settings = Java.Lang.Object.GetObject<Bundle> ((IntPtr) args [1].Value, JniHandleOwnership.DoNotTransfer);
					players [jobject] = new Stream { Player = jobject, Mount = settings?.GetString ("Callsign") ?? settings?.GetString ("Id") };
					return null;
				}
				if (!players.TryGetValue (jobject, out stream))
					return null;
				switch (name) {
				case "setOnCuePointReceivedListener":
					stream.CueListener = (IntPtr) args [0].Value;
					return null;
				case "setOnMediaPlayerStateChangedListener":
					stream.StateListener = (IntPtr) args [0].Value;
					return null;
				case "getErrorCode":
					return IntPtr.Zero;
				}
			}
			if (name == "play")
				Play (stream);
			else if (name == "stop")
				Stop (stream);
			return null;
		}

		static void Play (Stream stream)
		{
			Stop (stream);
			var audio = new Android.Media.MediaPlayer ();
			audio.SetOnPreparedListener (stream);
			audio.SetOnErrorListener (stream);
			lock (sync) {
				stream.Audio = audio;
				stream.LastCue = null;
				stream.Cues = new Timer (_ => AskCue (stream), null, 0, CueIntervalMsec);
			}
			audio.SetDataSource ("http://" + server + "/live/" + Uri.EscapeDataString (stream.Mount ?? ""));
			audio.PrepareAsync ();
		}

		static void Stop (Stream stream)
		{
			Android.Media.MediaPlayer audio;
			lock (sync) {
				audio = stream.Audio;
				stream.Audio = null;
				stream.Cues?.Dispose ();
				stream.Cues = null;
			}
			audio?.Release ();
		}

		static void Failed (Stream stream)
		{
			Stop (stream);
			new Handler (Looper.MainLooper).Post (() => {
				var player = Java.Lang.Object.GetObject<Player> (stream.Player, JniHandleOwnership.DoNotTransfer);
				Java.Lang.Object.GetObject<Player.IOnMediaPlayerStateChangedListener> (stream.StateListener, JniHandleOwnership.DoNotTransfer)
					?.OnMediaPlayerStateChanged (player, Player.State.Error);
			});
		}

		// The cue point on air; a new one goes to the listener as the SDK's bundle, on the main thread.
		static void AskCue (Stream stream)
		{
			string text;
			try {
				text = http.GetStringAsync ("http://" + server + "/live/" + Uri.EscapeDataString (stream.Mount ?? "") + "/cue").Result;
			} catch (Exception) {
				return;
			}
			lock (sync) {
				if (stream.Audio == null || text == stream.LastCue)
					return;
				stream.LastCue = text;
			}
			var cue = new Bundle ();
			foreach (var field in JsonNode.Parse (text).AsObject ()) {
				var value = field.Value?.AsValue ();
				if (value == null)
					continue;
				if (value.TryGetValue (out bool flag))
					cue.PutBoolean (field.Key, flag);
				else if (value.TryGetValue (out long number))
					cue.PutLong (field.Key, number);
				else
					cue.PutString (field.Key, value.ToString ());
			}
			if (cue.ContainsKey ("cue_time_duration"))
				cue.PutInt ("cue_time_duration", (int) cue.GetLong ("cue_time_duration"));
			new Handler (Looper.MainLooper).Post (() => {
				var player = Java.Lang.Object.GetObject<Player> (stream.Player, JniHandleOwnership.DoNotTransfer);
				Java.Lang.Object.GetObject<Player.IOnCuePointReceivedListener> (stream.CueListener, JniHandleOwnership.DoNotTransfer)
					?.OnCuePointReceived (player, cue);
			});
		}
	}
}
