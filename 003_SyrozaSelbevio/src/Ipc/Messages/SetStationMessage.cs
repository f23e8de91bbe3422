/*
 * Master-taking message that stores a station's source key as a JSON string and converts it back
 * to ObjectKey on read.
 */
using System;

namespace Syroza.Selbevio.Ipc.Messages
{
    public class SetStationMessage : TakeOverMasterMessage
    {   
        public SetStationMessage (string sender) : base (sender) {}
        
        public override int Type { get { return ( int ) MessageType.SetStation; } }
        
        // SourceKey param
        public Syroza.Data.ObjectKey SourceKey {
            get { return GetJsonData <string> ("SourceKey"); }
            set { SetJsonData ("SourceKey", ( string ) value); }
        } 
    }
}
