/*
 * Sync engine state for waiting. It only logs on entry, does nothing on exit and holds no state of
 * its own.
 */
using Hyena;

namespace Syroza.Selbevio.Local.Sync
{
	internal sealed class SyncEngineStateWaiting : BaseSyncEngineState
	{
		const string TAG = "SyncEngineStateWaiting";

		public SyncEngineStateWaiting(SyncEngine.SyncStateCompleteCallback transitionCallback)
			: base(SyncState.Waiting, transitionCallback) { }

		public override void OnEnter (SyncState previousState)
		{
			Log.Info (TAG, "OnEnter");
		}

		public override void OnExit (SyncState newState)
		{

		}
	}
}
