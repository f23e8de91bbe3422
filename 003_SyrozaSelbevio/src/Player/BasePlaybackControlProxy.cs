using System;

namespace Syroza.Selbevio.Player
{
    /// <summary>
    /// Forwards playback calls to ActivePlayer, which is re-evaluated on every call, so the target
    /// can change from one call to the next.
    /// </summary>
    public abstract class BasePlaybackControlProxy
    {
        private readonly String TAG = "BasePlaybackControlProxy";

        /// <summary>
        /// The Active Player. Determined by the subclass, the two examples
        /// of this being the Live Player backend and the general
        /// PlayerBackend.
        /// </summary>
        protected abstract IPlaybackControl ActivePlayer { get; }
        public abstract bool IsControllingAd { get; }

        protected BasePlaybackControlProxy()
        {
        }

        public event EventHandler PositionChanged;
        public event EventHandler StatusChanged;

        public void TogglePlay()
        { this.ActivePlayer.TogglePlay(); }

        public void Play()
        {
            Hyena.Log.Info(TAG, "Play(): ActivePlayer is: {0}",
                           this.ActivePlayer);

            this.ActivePlayer.Play();
        }

        public void Pause()
        {
            Hyena.Log.Info(TAG, "Pause(): ActivePlayer is: {0}",
                           this.ActivePlayer);

            // Logs the calling stack so the origin of each pause can be traced.
            Hyena.Log.Info(TAG, Environment.StackTrace);

            this.ActivePlayer.Pause();
        }

        /// <summary>
        /// Determines whether the current player is playing.
        /// </summary>
        /// <value><c>true</c> if current player is playing; otherwise, <c>false</c>.</value>
        public bool IsPlaying { get { return this.ActivePlayer.IsPlaying; } }

        /// <summary>
        /// The Duration of the current audio, as reported by the
        /// underlying Active Player.
        /// </summary>
        /// <value>The duration of the current audio.</value>
        public TimeSpan Duration { get { return this.ActivePlayer.Duration; } }

        #region Freeform Player Specific
        /// <summary>
        /// The Position of the current audio, as reported by the
        /// underlying Active Player.
        /// </summary>
        /// <value>The position.</value>
        public TimeSpan Position { get { return this.ActivePlayer.Position; } }
        #endregion Freeform Player Specific

        /// <summary>
        /// Skips to the next audio on the underlying active player.
        /// </summary>
        public void SkipNext()
        { this.ActivePlayer.SkipNext(); }

        /// <summary>
        /// Plays Previous Track on the underlying active player.
        /// </summary>
        public void SkipPrevious()
        { this.ActivePlayer.SkipPrevious(); }

        #region Player Events
        protected void OnPlayerStatusChanged(object sender, EventArgs args)
        {
            // This OnPlayerStatusChanged relays StatusChanged to other
            // listeners, as long as the sender was the actually Active Player.
            if (sender == this.ActivePlayer) {
                if (this.StatusChanged != null) {
                    this.StatusChanged(sender, args);
                }
            }
        }

        protected void OnPlayerPositionChanged(object sender, EventArgs args)
        {
            // This OnPlayerPositionChanged relays PositionChanged to other
            // listeners, as long as the sender was the actually Active Player.
            if (sender == this.ActivePlayer) {
                if (this.PositionChanged != null) {
                    this.PositionChanged(sender, args);
                }
            }
        }
        #endregion Player Events
    }
}
