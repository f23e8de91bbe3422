/*
 * Queue modification that adds a list of item indices, stored as a JSON array, to the inherited
 * source keys.
 */
using System;
using System.Collections.Generic;

using Hyena.Json;

namespace Syroza.Selbevio.Ipc.Messages
{
    public class RemoveSourcesFromQueueMessage : ModifyQueueMessage
    {
        public RemoveSourcesFromQueueMessage (string sender) : base (sender) {}
        
        public override int Type { get { return ( int ) MessageType.RemoveSourcesFromQueue; } }
        
        // Indices array
        public IEnumerable <int> Indices {
            get {
                foreach (object index in GetJsonData <JsonArray> ("Indices")) {
                    // Convert.ToInt32 accepts whatever numeric type the array element holds, so an
                    // index parsed back from JSON text as a different number type still comes out
                    // as an int.
                    yield return Convert.ToInt32 (index);
                }
            }
            set {
                JsonArray arr = new JsonArray ();
                foreach (int index in value) {
                    arr.Add (index);
                }
                SetJsonData ("Indices", arr);
            }
        }
    }
}
