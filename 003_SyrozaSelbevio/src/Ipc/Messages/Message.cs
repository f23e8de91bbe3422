/*
 * Base for every bus message. It has two integer slots, IntArg1 and IntArg2, plus a JSON object
 * for named data; subclasses map their properties onto these. The Sender is stored inside the JSON
 * under "Sender", so it is carried along with the JSON text.
 */
using System;
using System.Collections.Generic;

using Hyena.Json;

namespace Syroza.Selbevio.Ipc.Messages
{
    public abstract class Message
    {
        public Message (string sender)
        {
            // json_data must exist before Sender is assigned, because the Sender setter writes
            // into it.
            json_data = new JsonObject ();
            Sender = sender;
        }
        
        public abstract int Type { get; }
        
        public DateTime Timestamp { get; set; }
        
        public int IntArg1 { get; protected internal set; }
        public int IntArg2 { get; protected internal set; }
        
        public string JsonString {
            get { return json_data == null ? null : json_data.ToString (); }
            // Replaces the whole JSON object, Sender included.
            protected internal set { json_data = JsonObject.FromString (value); }
        }
        
        public string Sender {
            get { return GetJsonData <string> ("Sender"); }
            private set {
                if (!String.IsNullOrEmpty (value)) {
                    SetJsonData ("Sender", value);
                } else {
                    // A null or empty sender leaves no "Sender" key at all, rather than storing an
                    // empty value.
                    json_data.Remove ("Sender");
                }
            }
        }
        
        protected T GetJsonData <T> (string key)
        {
            return json_data.GetValueOrDefault <T> (key);
        }
        
        protected void SetJsonData (string key, object value)
        {
            json_data [key] = value;
        }
        
        private JsonObject json_data;
        
        public override string ToString ()
        {
            return String.Format ("[Message Type:{0} Sender:{1} IntArg1:{2} IntArg2:{3} Json: {4}]",
                this.GetType ().Name, Sender, IntArg1, IntArg2, json_data);
        }   
    }
}
