using System;

using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Hyena;

namespace Syroza.Selbevio.Local.Sync
{
    /// <summary>
    /// Terminal state with nothing left to load or sync; reports 100% progress.
    /// </summary>
    sealed class SyncEngineStateIdle : BaseSyncEngineState
    {
        const string TAG = "SyncEngineStateIdle";

        public SyncEngineStateIdle (SyncController controller, SyncEngine.SyncStateCompleteCallback transitionCallback) : base (SyncState.Idle, transitionCallback)
        {
            SyncController = controller;
            Progress = 100;
        }

        public override void OnEnter (SyncState previousState)
        {
            Log.Info (TAG, "OnEnter");

            // If user enabled Manual Sync mode *and* looked at their music, then hit to return
            // to the app, we want to "finalize" their changes and return to Automatic Sync mode.
            if (previousState == SyncState.Syncing) {
                SyncController.ClearManualSyncMode ();
            }
        }

        public override void OnExit (SyncState newState)
        {
        }
    }
}
