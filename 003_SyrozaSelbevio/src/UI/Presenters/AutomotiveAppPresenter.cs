/*
 * Drives the top-level automotive shell: it tells the cloud server a display is attached, fills
 * the view's navigation sections and status flags, and reacts to session and player events. When
 * the automotive session reports a connection, it claims the master player role and picks a first
 * screen from the user's authentication, subscription and connectivity state. If another device
 * later takes master while still connected, it retries becoming master on a short timer, with a
 * limit. On the way it starts one background thread that refreshes cached favorites, playlists and
 * topics.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using Hyena;
using Util;

using Syroza.Data;
using Syroza.Selbevio;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.Net.Secret;
using Syroza.Selbevio.Player;
using Syroza.Selbevio.UI.Views;
using Syroza.Selbevio.Util;



namespace Syroza.Selbevio.UI.Presenters
{	
	public class AutomotiveAppPresenter : Presenter<IAutomotiveAppView>
	{
		/// <summary>
		/// Retry limit for reclaiming master per connection; the counter is reset to zero each time
		/// the automotive session connects.
		/// </summary>
		private const int MAX_FORCE_MASTER_ATTEMPTS = 10;
		private int force_master_counter;
		private bool currently_connected;
		/// <summary>
		/// Set by PrimeCache so the background cache refresh starts at most once per presenter
		/// instance.
		/// </summary>
		private bool has_primed_cache;

		/// <summary>
		/// The view state is filled before the session and player handlers are attached, so the
		/// first events land on an already initialised view.
		/// </summary>
		public AutomotiveAppPresenter (IAutomotiveAppView view) : base(view)
		{
			// Inform the cloud server that we are connected to a display.
			RemoteDisplayUtil.SendDisplayConnectedEvent (RemoteDisplayType.BoschMySpin);

            // Subscribe to the navigation activated event
            view.NavigationActivated += view_NavigationActivated;

			// Set the presenter state
			view.SetIsAuthenticated (Session.IsAuthenticated);
            // NavigationSelected casts the view's index to AutomotiveNavigationSection, so the
            // order of these labels has to match that enum's values.
            List<string> sections = new List<string>();
            sections.Add(Vernacular.Catalog.GetString("Home"));
            sections.Add(Vernacular.Catalog.GetString("Collection"));
            sections.Add(Vernacular.Catalog.GetString("Stations"));
            sections.Add(Vernacular.Catalog.GetString("Now Playing"));
			view.SetNavigationSections (sections);
			view.SetNowPlayingEnabled (SelbevioPlayerFrontend.IsPlayingLocally);
			view.SetConnectionStatus (Session.IsSelbevioServiceAccessible);

			// Signup for automotive session status events.
			Session.ConnectionStatusChanged += HandleConnectionStatusChanged;
			Session.AutomotiveConnectionStatusChanged += SessionStatusChanged;
			SelbevioPlayerFrontend.MasterPlayerChanged += HandleMasterPlayerChanged;
        }
		
		/// <summary>
		/// Detaches every handler attached in the constructor, because each one references this
		/// presenter and would otherwise keep firing after disposal.
		/// </summary>
		public override void Dispose ()
		{
			if (View != null) {
				View.NavigationActivated -= view_NavigationActivated;
			}
			Session.ConnectionStatusChanged -= HandleConnectionStatusChanged;
			Session.AutomotiveConnectionStatusChanged -= SessionStatusChanged;
			SelbevioPlayerFrontend.MasterPlayerChanged -= HandleMasterPlayerChanged;

			// Inform the cloud server that we have disconnected.
			RemoteDisplayUtil.SendDisplayDisconnectedEvent (RemoteDisplayType.BoschMySpin);

			base.Dispose ();
		}
		
		#region Automotive Session Status
		/// <summary>
		/// A disconnect only clears currently_connected, which stops HandleMasterPlayerChanged from
		/// scheduling further master retries.
		/// </summary>
		private void SessionStatusChanged (object sender, EventArgs<bool> connectionStatus)
		{
			currently_connected = connectionStatus.Value;

			if (currently_connected) {
				force_master_counter = 0;
				BecomeMasterPlayer ();
				DoInitialNavigation ();
			}
		}

		/// <summary>
		/// Decision order: unauthenticated goes to the intro; no unlimited subscription goes to the
		/// roadblock; service unreachable goes to downloads; an existing source resumes and opens
		/// now playing; otherwise home if a taste profile station exists, else topics.
		/// </summary>
		private void DoInitialNavigation ()
		{
			Type navigateTo = typeof (IIntroView);

			if (Session.IsAuthenticated) {
				
				if (Session.CurrentUser.HasUnlimited) {
					
					if (Session.IsSelbevioServiceAccessible) {
						PrimeCache ();
						
						if (SelbevioPlayerFrontend.CurrentSource != null) {
							// Resumes the source left from before the connection and returns,
							// skipping the Navigate call at the end.
							FrontendPlaybackControlProxy.Instance.Play ();
							NavigationManager.NavigateToNowPlaying (true);
							return;
						}
						
						// We only have to run the onboarding prompts once
						navigateTo = Session.CurrentUser.TasteProfileRadioKey != ObjectKey.Empty ? typeof(IAutomotiveHomeView) : typeof(ITopicsView);
					} else {
						navigateTo = typeof (IDownloadsView);
					}
				} else {
					
					// Users without an unlimited subscription are stopped here
					navigateTo = typeof (IAutomotiveRoadblockView);
				}
			}

			NavigationManager.Navigate (navigateTo);
		}
		#endregion // Automotive Session Status
		
		#region Session Handling
		/// <summary>
		/// Any connection change resets to spotlight when the service is reachable, or to downloads
		/// plus an error toast when it is not, then updates the status indicator.
		/// </summary>
		private void HandleConnectionStatusChanged (object sender, ConnectionStatusArgs e)
		{
			// During any connection state change, navigate to the default screen
			if (Session.IsSelbevioServiceAccessible) {
				NavigationManager.Navigate (typeof(ISpotlightView));
			} else {
				NavigationManager.Navigate (typeof(IDownloadsView));
				var message = Vernacular.Catalog.GetString("Internet connection has been lost.");
				DialogManager.ShowToast (ToastType.Error, message, true);
			}
			View.SetConnectionStatus (Session.IsSelbevioServiceAccessible);
		}

		/// <summary>
		/// Example: while connected, another device takes master; a claim runs 500 ms later and the
		/// counter goes to 1. After 10 such retries nothing more is scheduled until the next
		/// connect resets the counter.
		/// </summary>
		private void HandleMasterPlayerChanged (object sender, EventArgs e)
		{
			// Check to see if we are still master, if we were forced master
			var masterStatus = SelbevioPlayerFrontend.MasterStatus;

			if (currently_connected && masterStatus != MasterStatus.Me) {
				if (force_master_counter < MAX_FORCE_MASTER_ATTEMPTS) {
					Future.ScheduleOnce (TimeSpan.FromMilliseconds (500), () => BecomeMasterPlayer ());
					force_master_counter++;
				}
			}
		}

		private void BecomeMasterPlayer () {
			SelbevioPlayerFrontend.BecomeMaster ();
		}
		#endregion // Session Handling

		#region Navigation Handling
		/// <summary>
		/// Indices outside the listed cases fall to the default and open spotlight; Collection
		/// opens downloads instead when the service is unreachable.
		/// </summary>
		public void NavigationSelected(object sender, int index)
		{
            switch ((AutomotiveNavigationSection)index)
            {
                case AutomotiveNavigationSection.Home:
                    NavigationManager.Navigate(typeof(ISpotlightView));
                    break;
                case AutomotiveNavigationSection.Browse:
                    NavigationManager.Navigate(typeof(ITopicsView));
                    break;
                case AutomotiveNavigationSection.NowPlaying:
                    NavigationManager.Navigate(typeof(IPlayerView));
                    break;
                case AutomotiveNavigationSection.Collection:
                    var navType = Session.IsSelbevioServiceAccessible ?
                    	typeof (IAutomotiveCollectionView) : typeof (IDownloadsView);

                    NavigationManager.Navigate(navType);
                    break;
                default:
                    NavigationManager.Navigate(typeof(ISpotlightView));
                    break;
            }
		}

        void view_NavigationActivated(object sender, TopLevelScopeArgs args)
        {
            NavigationSelected(sender, args.ScopeIndex);
        }
		#endregion // Navigation Handling
		
		#region Prime cache
		/// <summary>
		/// The conditions repeat DoInitialNavigation's checks, and the flag stops a second thread
		/// from starting on a later connect.
		/// </summary>
		private void PrimeCache ()
		{  
			if (!has_primed_cache && Session.CurrentUser.HasUnlimited && Session.IsSelbevioServiceAccessible) {
				// Each RemoveCacheItems drops earlier cached responses before its request, so the
				// fetch that follows gets current data: 30 favorites, 50 owned playlists and the
				// topic list.
				ThreadStart prime_cache = delegate {
					
					const int PLAYLIST_COUNT = 50;
					const int FAVORITE_COUNT = 30;
					
					// Prime favorites
					SelbevioServices.WebService.RemoveCacheItems ("getFavorites"); // make sure we get the latest
					Session.CurrentUser.Collection.GetFavorites (null, null, null, null, FAVORITE_COUNT, true);
					
					// Prime playlists
					SelbevioServices.WebService.RemoveCacheItems ("getUserPlaylists"); // make sure we get the latest
					SelbevioServices.WebService.GetUserPlaylists (null, Session.CurrentUser, GetUserPlaylists_Kind.Owned, null, 0, PLAYLIST_COUNT, null, true);
					
					// Prime the taste profile cache
					SelbevioServices.WebService.RemoveCacheItems ("getTopics");
					SelbevioServices.WebService.GetTopics (null, true);
					
				};
				
				Thread cache_thread = new Thread (prime_cache);
				// Lowest priority keeps this refresh from competing with playback and UI work.
				cache_thread.Priority = ThreadPriority.Lowest;
				cache_thread.Start ();
			}
			// The flag is set even when the guard failed, so a later call never primes the cache
			// for this instance.
			has_primed_cache = true;
		}
		#endregion // Prime cache
	}
}
