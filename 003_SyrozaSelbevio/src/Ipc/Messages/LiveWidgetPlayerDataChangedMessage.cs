/*
 * Message of type 50 that carries the live widget's track info and unknown-state info as JSON
 * entries under the keys TrackInfo and UnknownState.
 */
namespace Syroza.Selbevio.Ipc.Messages
{
    using Hyena.Json;
    using Syroza.Selbevio.Player;
    using Syroza.Selbevio.UI;
    using System;

    public class LiveWidgetPlayerDataChangedMessage : Message
    {
        public LiveWidgetPlayerDataChangedMessage(string tag) : base(tag)
        {
        }

        public override int Type
        {
            get
            {
                return 50;
            }
        }

        public TrackInfo TrackInfo
        {
            get
            {
                return (TrackInfo)GetJsonData<JsonObject>("TrackInfo");
            }
            set
            {
                SetJsonData("TrackInfo", (JsonObject)value);
            }
        }

        public UnknownStateInfo UnknownState
        {
            get
            {
                // The JsonObject passes through UnknownStateInfo's implicit conversion, so a null
                // entry reads as null rather than as an empty info.
                return (UnknownStateInfo)GetJsonData<JsonObject>("UnknownState");
            }
            set
            {
                // Setting null stores a null JsonObject, because the conversion returns null for a
                // null info.
                SetJsonData("UnknownState", (JsonObject)value);
            }
        }
    }
}
