// Stand-in of Google Play services' Cast API (Android.Gms.Cast): the cast devices on the network, each
// offered as a media route (as the Cast SDK's route provider does), and the calls a sender makes to the
// receiver application it launches there: launch, messages on a namespace, volume and stop. A cast
// device is whatever the host puts on its network (ICastReceiver); there is no wire between them.
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.Media;

namespace Android.Gms.Cast {

	// What runs on a cast device: the receiver application a sender launches and messages.
	public interface ICastReceiver {
		string FriendlyName { get; }
		void Launch (string applicationId);
		void OnMessage (string nameSpace, string message);
		double Volume { get; set; }
		void Stop ();
	}

	[Register ("com/google/android/gms/cast/CastDevice", DoNotGenerateAcw=true)]
	public class CastDevice : Java.Lang.Object {

		const string ExtraDeviceId = "com.google.android.gms.cast.EXTRA_CAST_DEVICE_ID";
		static readonly Dictionary<string, CastDevice> devices = new Dictionary<string, CastDevice> ();

		internal readonly ICastReceiver Receiver;

		CastDevice (string id, ICastReceiver receiver)
		{
			DeviceId = id;
			Receiver = receiver;
		}

		public string DeviceId { get; private set; }

		public string FriendlyName {
			get { return Receiver.FriendlyName; }
		}

		// The cast device of a media route, or null for a route that is no cast device.
		public static CastDevice GetFromBundle (Bundle extras)
		{
			string id = extras == null ? null : extras.GetString (ExtraDeviceId);
			lock (devices) {
				CastDevice device;
				return id != null && devices.TryGetValue (id, out device) ? device : null;
			}
		}

		// A cast device found on the network: offered as a remote-playback route.
		public static CastDevice Publish (string id, ICastReceiver receiver)
		{
			var device = new CastDevice (id, receiver);
			lock (devices)
				devices [id] = device;
			var extras = new Bundle ();
			extras.PutString (ExtraDeviceId, id);
			MediaRouter.AddProviderRoute (new MediaRouter.RouteInfo (id, receiver.FriendlyName,
				new [] { "android.media.intent.category.REMOTE_PLAYBACK" }, extras));
			return device;
		}
	}

	public static class Cast {

		public static readonly ICastApi CastApi = new CastApiImpl ();

		public interface ICastApi {
			void LaunchApplication (CastDevice device, string applicationId);
			void SendMessage (CastDevice device, string nameSpace, string message);
			void SetVolume (CastDevice device, double volume);
			double GetVolume (CastDevice device);
			void StopApplication (CastDevice device);
		}

		class CastApiImpl : ICastApi {

			public void LaunchApplication (CastDevice device, string applicationId)
			{
				device.Receiver.Launch (applicationId);
			}

			public void SendMessage (CastDevice device, string nameSpace, string message)
			{
				device.Receiver.OnMessage (nameSpace, message);
			}

			public void SetVolume (CastDevice device, double volume)
			{
				device.Receiver.Volume = Math.Max (0, Math.Min (1, volume));
			}

			public double GetVolume (CastDevice device)
			{
				return device.Receiver.Volume;
			}

			public void StopApplication (CastDevice device)
			{
				device.Receiver.Stop ();
			}
		}
	}
}
