/*
 * Reports playback position and duration as whole milliseconds in IntArg1 and IntArg2, and whether
 * the position came from a seek in JSON.
 */
using System;

namespace Syroza.Selbevio.Ipc.Messages
{
    public sealed class PositionProgressMessage : Message
    {
        public PositionProgressMessage (string sender) : base (sender) {}
        
        public override int Type { get { return ( int ) MessageType.PositionProgress; } }
        
        public TimeSpan Position {
            get { return TimeSpan.FromMilliseconds (IntArg1); }
            // The value is rounded to the nearest millisecond: 1234.6 ms is stored as 1235. Spans
            // longer than int.MaxValue milliseconds, about 24.8 days, do not fit.
            set { IntArg1 = ( int ) Math.Round (value.TotalMilliseconds); }
        }
        
        public TimeSpan Duration {
            get { return TimeSpan.FromMilliseconds (IntArg2); }
            set { IntArg2 = ( int ) Math.Round (value.TotalMilliseconds); }
        }
        
        public bool FromSeek {
            get { return GetJsonData <bool> ("PositionFromSeek"); }
            set { SetJsonData ("PositionFromSeek", value); }
        }
    }
}
