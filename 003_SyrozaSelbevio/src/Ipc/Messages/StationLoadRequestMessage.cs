/*
 * Source load request for a station, with its own type id and a RegenerateTracks flag that the
 * constructor sets to true.
 */
using System;

namespace Syroza.Selbevio.Ipc.Messages
{
    public class StationLoadRequestMessage : SourceLoadRequestMessage
    {        
        public StationLoadRequestMessage (string sender) : base (sender)
        {
            // The flag is true unless the sender clears it afterward.
            RegenerateTracks = true;
        }
        
        public override int Type { get { return ( int ) MessageType.StationLoadRequest; } }
        
        public bool RegenerateTracks {
            get { return GetJsonData <bool> ("RegenerateTracks"); }
            set { SetJsonData ("RegenerateTracks", value); }
        }
    }
}
