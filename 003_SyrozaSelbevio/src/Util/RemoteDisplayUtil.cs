using System.Collections.Generic;

namespace Syroza.Selbevio.Util
{
	/// <summary>
	/// Reports to the metrics service when the app starts or stops showing on an external display.
	/// </summary>
	public static class RemoteDisplayUtil
	{
		public static void SendDisplayConnectedEvent (RemoteDisplayType displayType)
		{
			SendDisplayEvent (SegmentIOEventType.ConnectedToDisplay, displayType);
		}

		public static void SendDisplayDisconnectedEvent (RemoteDisplayType displayType)
		{
			SendDisplayEvent (SegmentIOEventType.DisconnectedFromDisplay, displayType);
		}

		static void SendDisplayEvent (SegmentIOEventType eventType, RemoteDisplayType displayType)
		{
			Session.Metrics.SendSegmentEvent (eventType, new Dictionary<string, object> {
				{ "displayType", StringEnum.GetStringValue (displayType) }
			});
		}
	}
}
