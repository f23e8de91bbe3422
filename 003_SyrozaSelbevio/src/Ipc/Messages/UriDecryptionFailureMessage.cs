/*
 * Track playback error whose constructor presets the UriDecryptionFailure error code and sets
 * StopPlayback, under its own type id.
 */
using System;

using Syroza.Selbevio.Player;

namespace Syroza.Selbevio.Ipc.Messages
{
    public sealed class UriDecryptionFailureMessage : TrackPlaybackErrorMessage
    {
        public UriDecryptionFailureMessage (string sender) : base (sender) 
        {
            PlaybackInfoError = TrackPlaybackInfoError.UriDecryptionFailure;
            StopPlayback = true;
        }
        
        public override int Type { get { return ( int ) MessageType.UriDecryptionFailure; } }
    }
}
