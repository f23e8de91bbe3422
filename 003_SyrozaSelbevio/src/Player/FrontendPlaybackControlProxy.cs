/*
 * Singleton that picks which player receives playback controls: the ad player during a local ad
 * segment, otherwise the main frontend implementation.
 */
using System;
using Syroza.Selbevio.AdPlayer;

namespace Syroza.Selbevio.Player {
    public class FrontendPlaybackControlProxy : BasePlaybackControlProxy {
        static readonly Lazy<FrontendPlaybackControlProxy> instance = 
                                                new Lazy<FrontendPlaybackControlProxy>(() => new FrontendPlaybackControlProxy());
        
        AdPlayerFrontend                    ad_player;

        // Constructor
        FrontendPlaybackControlProxy ()
        {
            ad_player = AdPlayerFrontend.Instance;
            
            ad_player.StatusChanged += OnPlayerStatusChanged;
            ad_player.PositionChanged += OnPlayerPositionChanged;
            
            // Frontend events are subscribed only once ImplementationReady fires; the handler then
            // removes itself, so this happens once.
            SelbevioPlayerFrontend.ImplementationReady += OnPlayerFrontendImplementationReady;
        }
        
        public static FrontendPlaybackControlProxy Instance { get { return instance.Value; } }

		void OnPlayerFrontendImplementationReady ()
		{
			SelbevioPlayerFrontend.ImplementationReady -= OnPlayerFrontendImplementationReady;
			
			SelbevioPlayerFrontend.StatusChanged += OnPlayerStatusChanged;
			SelbevioPlayerFrontend.PositionChanged += OnPlayerPositionChanged;
		}

		public override bool IsControllingAd {
			get {
				// An ad counts as controlled here only when playback is local, not Elsewhere, and
				// the ad player reports a segment in progress.
				var isRemote = SelbevioPlayerFrontend.MasterStatus == MasterStatus.Elsewhere;
				return (!isRemote && ad_player.IsAdSegmentInProgress);
			}
		}
		
		protected override IPlaybackControl ActivePlayer {
			get {
				if (IsControllingAd) {
					return ad_player;
				}
				
				// Casts the implementation, so it must implement IPlaybackControl.
				return (IPlaybackControl)SelbevioPlayerFrontend.Implementation;
			}
		}
    }
}
