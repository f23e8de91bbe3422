/*
 * Shows or hides the now-playing footer from the player state and opens the now-playing screen
 * when the footer is tapped. The constructor subscribes UpdateViewVisibility to both the playback
 * proxy's StatusChanged and the frontend's PlayerStateDataChanged. It then runs that method once
 * so the footer starts in the right state, and Dispose removes all three handlers.
 */
using System;
using Hyena;
using Syroza.Selbevio.Player;
using Syroza.Selbevio.UI.Views;

namespace Syroza.Selbevio.UI.Presenters
{
    public class NowPlayingFooterPresenter : Presenter<INowPlayingFooterView>
    {
        FrontendPlaybackControlProxy playback_control_proxy;

        public NowPlayingFooterPresenter(INowPlayingFooterView view) : base(view)
        {
            playback_control_proxy = FrontendPlaybackControlProxy.Instance;
            playback_control_proxy.StatusChanged += UpdateViewVisibility;
            SelbevioPlayerFrontend.PlayerStateDataChanged += UpdateViewVisibility;
          
            view.FooterActivated += OnActivated;
            UpdateViewVisibility(this, EventArgs.Empty);
        }

        void UpdateViewVisibility(object sender, EventArgs e)
        {
            // The work is moved to the main thread, so the Disposed check runs there as well and
            // an update queued before Dispose does nothing afterwards.
            ThreadAssist.ProxyToMain(() => {
                if (Disposed || View == null) {
                    return;
                }
                    
                var source = SelbevioPlayerFrontend.CurrentSource;
                var track = SelbevioPlayerFrontend.CurrentTrack;
                // With a source but no track, the visibility is left as it was.
                if (source == null) {
                    View.SetVisible(false);
                } else if (track != null) {
                    View.SetVisible(true);
                }
            });
        }

        void OnActivated(object sender, EventArgs e)
        {
            NavigationManager.NavigateToNowPlaying(false);
        }

        public override void Dispose()
        {
            playback_control_proxy.StatusChanged -= UpdateViewVisibility;
            SelbevioPlayerFrontend.PlayerStateDataChanged -= UpdateViewVisibility;
            View.FooterActivated -= OnActivated;
            
            base.Dispose();
        }
    }
}
