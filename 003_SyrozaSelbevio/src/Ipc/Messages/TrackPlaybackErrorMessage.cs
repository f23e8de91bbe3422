/*
 * Playback error that carries a TrackPlaybackInfoError code in IntArg2 and the failing track index
 * in JSON under "TrackIndex".
 */
using System;

using Syroza.Selbevio.Player;

namespace Syroza.Selbevio.Ipc.Messages
{
    public class TrackPlaybackErrorMessage : ErrorMessage
    {
        public TrackPlaybackErrorMessage (string sender) : base (sender) {}

        public override int Type { get { return (int) MessageType.TrackPlaybackError; } }
        
        public TrackPlaybackInfoError PlaybackInfoError {
            get { return ( TrackPlaybackInfoError) IntArg2; }
            set { IntArg2 = (int) value; }
        }
        
        public int Index {
            get { return GetJsonData <int> ("TrackIndex"); }
            set { SetJsonData ("TrackIndex", value); }
        }
    }
}
