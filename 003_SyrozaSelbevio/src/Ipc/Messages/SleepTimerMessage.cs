/*
 * Message that carries the sleep timer's remaining seconds in IntArg1 and its enabled flag in JSON
 * under "enabled".
 */
using System;

using Hyena.Json;

namespace Syroza.Selbevio.Ipc.Messages
{
    public class SleepTimerMessage : Message
    {
        public SleepTimerMessage (string sender) : base (sender) {}
        
        public override int Type { get { return ( int ) MessageType.SleepTimerMessage; } }
        
        public int SecondsRemaining {
            get { return IntArg1; }
            set { IntArg1 = value; }
        }
        
        public bool Enabled {
            get { return GetJsonData <bool> ("enabled"); }
            set { SetJsonData ("enabled", value); }
        }
    }
}
