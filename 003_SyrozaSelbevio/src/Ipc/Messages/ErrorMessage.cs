using System;

namespace Syroza.Selbevio.Ipc.Messages
{
    /// <summary>
    /// StopPlayback travels in IntArg1 as 0 or 1; the text and the track key are JSON.
    /// </summary>
    public abstract class ErrorMessage : Message
    {
        public ErrorMessage (string sender) : base (sender) {}

        public bool StopPlayback {
            get { return IntArg1 != 0; }
            set { IntArg1 = value ? 1 : 0; }
        }

        public string Message {
            get { return GetJsonData <string> ("Message"); }
            set { SetJsonData ("Message", value); }
        }

        public Syroza.Data.ObjectKey TrackKey {
            get { return GetJsonData <string> ("TrackKey"); }
            set { SetJsonData ("TrackKey", ( string ) value); }
        }
    }
}
