/*
 * Master-taking message that carries a station vote: the station and track keys as JSON strings
 * and the vote as an integer.
 */
using System;

using Syroza.Selbevio.Data;

namespace Syroza.Selbevio.Ipc.Messages
{
    public class StationVoteMessage : TakeOverMasterMessage
    {
        public StationVoteMessage (string sender) : base (sender) {}
        
        public override int Type { get { return ( int ) MessageType.StationVote; } }
        
        // StationKey param
        public Syroza.Data.ObjectKey StationKey {
            get { return GetJsonData <string> ("StationKey"); }
            set { SetJsonData ("StationKey", ( string ) value); }
        }  
        
        // TrackKey param
        public Syroza.Data.ObjectKey TrackKey {
            get { return GetJsonData <string> ("TrackKey"); }
            set { SetJsonData ("TrackKey", ( string ) value); }
        } 
        
        // StationVote param
        public StationVote Vote {
            // The vote is stored as its integer value and cast back on read, so both sides must
            // share the StationVote numbering.
            get { return ( StationVote ) GetJsonData <int> ("StationVote"); }
            set { SetJsonData ("StationVote", ( int ) value); }
        }        
    }
}
