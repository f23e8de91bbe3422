/*
 * Lists four connection states. It is internal, so it is visible only inside its assembly, and
 * Offline is value zero and so the default.
 */
using Android.Content;
using Syroza.Data;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Reporting;
using JsonObject = Hyena.Json.JsonObject;
using JsonArray = Hyena.Json.JsonArray;

namespace Syroza.Selbevio.Player.StateManagement {
	internal enum PlayerStateManagerConnectionStatus {
		Offline,
		Online,
		OfflineToOnlineTransitioning,
		OnlineAwaitingServerState
	}
	
}
