/*
 * Mutable holder for the live player widget's current ad, ad-playing flag, track and unknown-state
 * info; every property starts null or false.
 */
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Player;
using Syroza.Selbevio.UI;


namespace Selbevio.Android.Player
{
    public class LivePlayerWidgetState
    {
        public Ad CurrentAd { get; set; }

        public bool IsAdPlaying { get; set; }

        public TrackInfo CurrentTrack { get; set; }

        public UnknownStateInfo CurrentUnknownState { get; set; }

        public LivePlayerWidgetState()
        {         
        }
    }
}
