/*
 * Master-taking message that carries a preset index in IntArg1.
 */
using System;

namespace Syroza.Selbevio.Ipc.Messages
{
    public class SetStationPresetMessage : TakeOverMasterMessage
    {
        public SetStationPresetMessage (string sender) : base (sender) {}
        
        public override int Type { get { return ( int ) MessageType.SetStationPreset; } }

        public int PresetIndex {
            get { return IntArg1; }
            set { IntArg1 = value; }
        }
    }
}
