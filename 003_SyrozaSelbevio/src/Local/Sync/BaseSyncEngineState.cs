/*
 * Base for the sync engine's states. A state is built with its SyncState and a callback into the
 * engine, and may also get the sync services it works with. It signals its result through
 * Complete, which passes its own state and the success flag to that callback. Setting Progress
 * raises OnProgress together with the state.
 */
using System;

namespace Syroza.Selbevio.Local.Sync
{
    /// <summary>
    /// One state of the SyncEngine. A state reports that its step is done through Complete, and
    /// its progress (0 to 100) through OnProgress.
    /// </summary>
    abstract class BaseSyncEngineState
    {
        readonly SyncEngine.SyncStateCompleteCallback transition_callback;
        int progress;

        protected BaseSyncEngineState (SyncState state, SyncEngine.SyncStateCompleteCallback transitionCallback)
        {
            State = state;
            transition_callback = transitionCallback;
        }

        /// <summary>
        /// Only this overload fills the service properties; a state built with the short one sees
        /// them as null.
        /// </summary>
        protected BaseSyncEngineState (SyncState state, SyncController controller, SyncList list,
            IObjectModelsInternal objectModels, IImages images, IOfflineAudio audio,
            SyncEngine.SyncStateCompleteCallback transitionCallback) : this (state, transitionCallback)
        {
            SyncController = controller;
            SyncList = list;
            ObjectModels = objectModels;
            Images = images;
            Audio = audio;
        }

        public event Action<SyncState, int> OnProgress;

        public SyncState State { get; private set; }

        public int Progress {
            get { return progress; }
            protected set {
                progress = value;
                // Copying the handler first keeps an unsubscribe between the null check and the
                // call from ending in a null call.
                var handler = OnProgress;
                if (handler != null) {
                    handler (State, value);
                }
            }
        }

        /// <summary>
        /// Unlike the others, this property has a protected setter, so a derived state can replace
        /// its controller.
        /// </summary>
        protected SyncController SyncController { get; set; }
        protected SyncList SyncList { get; private set; }
        protected IObjectModelsInternal ObjectModels { get; private set; }
        protected IImages Images { get; private set; }
        protected IOfflineAudio Audio { get; private set; }

        public abstract void OnEnter (SyncState previousState);
        public abstract void OnExit (SyncState newState);

        protected void Complete (bool success)
        {
            transition_callback (State, success);
        }
    }
}
