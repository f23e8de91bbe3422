/*
 * Master-taking request to load a source: the manual-play flag in IntArg1, the track index in
 * IntArg2, and the source key and synced-only scope flag in JSON.
 */
using System;

using Syroza.Selbevio.Player;
using Syroza.Data;

namespace Syroza.Selbevio.Ipc.Messages
{
    public class SourceLoadRequestMessage : TakeOverMasterMessage, ISourceLoadRequest
    {        
        public SourceLoadRequestMessage (string sender) : base (sender) {}
        
        public override int Type { get { return ( int ) MessageType.SourceLoadRequest; } }

        public bool IsManualPlay {
            // Any nonzero IntArg1 reads as true; the setter writes only 0 or 1.
            get { return IntArg1 != 0; }
            set { IntArg1 = value ? 1 : 0; }
        }
        
        public int TrackIndex {
            get { return IntArg2; }
            set { IntArg2 = value; }
        }

        public ObjectKey SourceKey {
            // The key is stored as its string form, and the getter converts that string back to
            // ObjectKey.
            get { return GetJsonData <string> ("SourceKey"); }
            set { SetJsonData ("SourceKey", ( string ) value); }
        }
        
        // IsSyncedOnlyScope property
        public bool IsSyncedOnlyScope {
            get { return GetJsonData <bool> ("IsSyncedOnlyScope"); }
            set { SetJsonData ("IsSyncedOnlyScope", value); }
        }
    }
}
