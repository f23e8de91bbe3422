/*
 * Base for messages that change a queue. It stores source keys in JSON as an array of their string
 * forms, in order.
 */
using System.Collections.Generic;

using Hyena.Json;

namespace Syroza.Selbevio.Ipc.Messages
{
    public abstract class ModifyQueueMessage : TakeOverMasterMessage
    {
        public ModifyQueueMessage (string sender) : base (sender) {}
        
        // SourceKeys array
        public IEnumerable <Syroza.Data.ObjectKey> SourceKeys {
            get {
                // This is a lazy iterator, so keys are rebuilt from the stored strings each time
                // it is enumerated rather than when the getter is called.
                foreach (string str_key in GetJsonData <JsonArray> ("SourceKeys")) {
                    yield return new Syroza.Data.ObjectKey (str_key);
                }
            }
            set {
                JsonArray arr = new JsonArray ();
                foreach (Syroza.Data.ObjectKey key in value) {
                    arr.Add (key.ToString ());
                }
                SetJsonData ("SourceKeys", arr);
            }
        }
    }
}
