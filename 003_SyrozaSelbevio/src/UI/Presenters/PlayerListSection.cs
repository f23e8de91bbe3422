/*
 * Holds which kind of player list section this is, fixed when constructed and readable only;
 * Normal shares NowPlaying's underlying value, so they compare equal.
 */
using System;
using System.Collections.Generic;

namespace Syroza.Selbevio.UI.Presenters
{
    public class PlayerListSection
    {
        public PlayerListSection (ValueType value)
        {
            Value = value;
        }
        
        public ValueType Value {
            get;
            private set;
        }
        
        public enum ValueType {
            NowPlaying,
            Queue,
            Station,
            // the now playing tracks
            Normal = NowPlaying
        }
    }
}
