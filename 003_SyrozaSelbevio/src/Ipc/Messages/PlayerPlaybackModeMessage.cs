/*
 * Master-taking message that carries the repeat mode in IntArg1 and packs the shuffle and autoplay
 * flags as bits of IntArg2.
 */
using System;

namespace Syroza.Selbevio.Ipc.Messages
{
    public sealed class PlayerPlaybackModeMessage : TakeOverMasterMessage
    {
        public PlayerPlaybackModeMessage (string sender) : base (sender) {}
        
        public override int Type { get { return ( int ) MessageType.PlaybackMode; } }

        /// <summary>
        /// Shuffle is bit value 1 and AutoPlay is bit value 2. With both on, IntArg2 is 3; clearing
        /// Shuffle computes 3 &amp; ~1, which gives 2 and leaves AutoPlay set.
        /// </summary>
        [Flags]
        enum BoolOptions
        {
            Shuffle   = 1 << 0,
            AutoPlay  = 1 << 1
        }
        
        public Player.RepeatMode RepeatMode {
            get { return ( Player.RepeatMode ) IntArg1; }
            set { IntArg1 = ( int ) value; }
        }
        
        public bool Shuffle {
            get { return ( ( BoolOptions ) IntArg2 ).HasFlag (BoolOptions.Shuffle); }
            // Each setter changes only its own bit, so the two flags can be set in either order.
            set { IntArg2 = value ? IntArg2 | ( int ) BoolOptions.Shuffle : IntArg2 & ~( int ) BoolOptions.Shuffle; }
        }
        
        public bool AutoPlay {
            get { return ( ( BoolOptions ) IntArg2 ).HasFlag (BoolOptions.AutoPlay); }
            set { IntArg2 = value ? IntArg2 | ( int ) BoolOptions.AutoPlay : IntArg2 & ~( int ) BoolOptions.AutoPlay; }
        }            
    }
}
