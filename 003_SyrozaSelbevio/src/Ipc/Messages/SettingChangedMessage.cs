/*
 * Message naming a changed setting in JSON under "SettingName"; the new value is not included.
 */
using System;

namespace Syroza.Selbevio.Ipc.Messages
{
    public sealed class SettingChangedMessage : Message
    {
        public SettingChangedMessage (string sender) : base (sender) {}
        
        public override int Type { get { return ( int ) MessageType.SettingChanged; } }
        
        public string SettingName {
            get { return GetJsonData <string> ("SettingName"); }
            set { SetJsonData ("SettingName", value); }
        }
    }
}
