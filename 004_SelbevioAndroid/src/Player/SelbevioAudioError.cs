/*
 * Carries a playback error's description, its TrackPlaybackInfoError and whether playback should
 * stop. These are set once in a constructor and are read-only afterwards. One constructor takes
 * the message from an exception; the other takes text and defaults StopPlayback to false.
 */
using System;
using Syroza.Selbevio.Player;

namespace Selbevio.Android.Player
{
    class SelbevioAudioError : IAudioError
    {
		public SelbevioAudioError(Exception xcp, TrackPlaybackInfoError info, bool stopPlayback)
        {
            this.Description = xcp.Message;
            this.Info = info;
            this.StopPlayback = stopPlayback;
        }

        public SelbevioAudioError(string description, TrackPlaybackInfoError info, bool stopPlayback = false)
        {
            this.Description = description;
            this.Info = info;
            this.StopPlayback = stopPlayback;
        }

        public string Description
        {
            get;
            private set;
        }

        public bool StopPlayback { get; private set; }

        public TrackPlaybackInfoError Info { get; private set; }
    }
}
