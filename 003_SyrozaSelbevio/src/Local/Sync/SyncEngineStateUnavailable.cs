/*
 * Sync engine state for when syncing is unavailable. It only logs on entry, does nothing on exit
 * and keeps no state of its own.
 */
using Hyena;

namespace Syroza.Selbevio.Local.Sync
{
	internal sealed class SyncEngineStateUnavailable : BaseSyncEngineState
	{
		const string TAG = "SyncEngineStateUnavailable";

		public SyncEngineStateUnavailable(SyncEngine.SyncStateCompleteCallback transitionCallback)
			: base(SyncState.Unavailable, transitionCallback) { }

		public override void OnEnter (SyncState previousState)
		{
			Log.Info (TAG, "OnEnter");
		}

		public override void OnExit (SyncState newState)
		{

		}
	}
}
