/*
 * Renders the player's home-screen widgets from a RemoteViewsData snapshot of either the ad
 * backend or the main player backend, and wires their buttons to service pending intents carrying
 * PlayerCommand values. OnUpdate and the public UpdatePlayerWidget overloads collect widget ids
 * from the size-specific providers, build one RemoteViews per widget from its provider's initial
 * layout, and push it. Artwork arrives asynchronously: a new icon URI starts an image fetch, the
 * blur is computed off the main thread, and the result re-enters CreateWidgetViews with the
 * content URI and bitmaps before updating that single widget. Static fields hold the current
 * bitmaps, per-size caches and the last vote state, shared by every provider instance and every
 * call.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Appwidget;
using Android.Content;
using Android.Graphics;
using Android.Net;
using Android.Views;
using Android.Widget;
using Selbevio.Android.Activities;
using Syroza.Selbevio.AdPlayer;
using Selbevio.Android.Data;
using Selbevio.Android.Player;
using Selbevio.Android.Services;
using Syroza.Selbevio;
using Syroza.Selbevio.Player;
using Syroza.Selbevio.UI.Views;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Local;
using Syroza.Selbevio.Ipc.Messages;
using Java.Lang;
using Syroza.Data;
using Environment = System.Environment;
using Exception = System.Exception;
using Uri = Android.Net.Uri;
using Syroza.Android.UI.Drawables;
using Hyena;
using File = System.IO.File;
using Selbevio.Android.Util;
using Android.Provider;

namespace Selbevio.Android.Widget
{
	/// <summary>
	/// Base provider for the size-specific widgets; the subclasses add only manifest attributes, so
	/// all rendering and caching lives in these static members.
	/// </summary>
	public class PlayerWidgetBase : AppWidgetProvider
	{
		private const string TAG = "PlayerWidget";
		
		/// <summary>
		/// Keyed by the artwork pixel size from GetArtworkSizeForWidget. Each value pairs the icon
		/// URI last blurred for that size with the content URI generated for it; CreateWidgetViews
		/// compares the key with the incoming IconUri to decide whether the art is unchanged.
		/// Written only in the blur completion callback.
		/// </summary>
		static IDictionary<int, KeyValuePair<System.Uri, Uri>> artwork_size_path_map = new Dictionary<int, KeyValuePair<System.Uri, Uri>>(3);
		/// <summary>
		/// Blurred bitmap per artwork size, stored as a separate copy so it outlives the bitmap
		/// handed to the view, and reused when the same icon URI is rendered again without a
		/// content URI.
		/// </summary>
		static IDictionary<int, Bitmap> blurred_artworks_cache = new Dictionary<int, Bitmap>(3);
		
		/// <summary>
		/// Bitmaps from the latest load; each is recycled and disposed before being replaced.
		/// </summary>
		static Bitmap current_blurred_artwork;
		static Bitmap current_source_artwork;
		
		/// <summary>
		/// Last known vote state, reset to None when new art arrives; it picks the voting
		/// backgrounds and decides whether thumbs-up sends Unfavorite or VoteUp.
		/// </summary>
		static VoteState vote_state;
		
		public PlayerWidgetBase()
		{
		}
		/// <summary>
		/// Rebuilds the requested widgets unless the proxy is controlling the live backend; the
		/// refresh message is sent in both cases.
		/// </summary>
		public override void OnUpdate(Context context, AppWidgetManager appWidgetManager, int[] widgetIds)
		{
			if (!BackendPlaybackControlProxy.Instance.IsControllingLiveBackend) {
				// During an ad segment the widget shows ad backend data, constructed with the
				// extra true argument; otherwise it shows the main player backend.
				var data = AdPlayerBackend.Instance.IsAdSegmentInProgress
						   ? new RemoteViewsData(AdPlayerBackend.Instance, true)
	                       : new RemoteViewsData(ImplementationContainer<SelbevioPlayerBackend>.Implementation);
	
				UpdatePlayerWidget(context, data, widgetIds);
			}
			Session.MessageBus.Send(new PlayerWidgetRefreshMessage(TAG));
		}

		/// <summary>
		/// The views are rebuilt from the initial layout, which contains only the voting state and
		/// pending intents. Other controls keep their current state until the next full update.
		/// </summary>
		public static void UpdateVotingControlsAppearance(bool isRemote, Context context, VoteState voteState)
		{
			// Stored before the loop because UpdateVotingPendingIntents reads the static field,
			// not the parameter.
			vote_state = voteState;
			
			var widgetManager = AppWidgetManager.GetInstance(context);
			var widgetIds = GetAppWidgetIds(context, widgetManager);
			
			foreach (var widgetId in widgetIds) {
				var providerInfo = widgetManager.GetAppWidgetInfo(widgetId);
				
				if (providerInfo == null) {
					continue;
				}

				// A partial update only applies the actions recorded on this RemoteViews, so
				// building from the initial layout touches just the voting backgrounds and voting
				// intents.
				var view = new RemoteViews(context.PackageName, providerInfo.InitialLayout);
				UpdateVotingControlsAppearance(view, voteState);
				UpdateVotingPendingIntents(isRemote, context, view);
				widgetManager.PartiallyUpdateAppWidget(widgetId, view);
			}
		}
		
		/// <summary>
		/// Favorite and Ban each switch their own button to the focused background; any other state
		/// leaves both unfocused.
		/// </summary>
		static void UpdateVotingControlsAppearance(RemoteViews views, VoteState voteState)
		{
			var favoriteButtonResource = (voteState == VoteState.Favorite)
					? Resource.Drawable.favorite_player_widget_button_background_dark_focused_state
					: Resource.Drawable.favorite_player_widget_button_background_dark;
								
			var banButtonResource = (voteState == VoteState.Ban)
					? Resource.Drawable.ban_player_widget_button_background_dark_focused_state
					: Resource.Drawable.favorite_player_widget_button_background_dark;
			
			views.SetInt(Resource.Id.voting_buttons_thums_up, "setBackgroundResource", favoriteButtonResource);
			views.SetInt(Resource.Id.voting_buttons_thums_down, "setBackgroundResource", banButtonResource);
		}
		
		/// <summary>
		/// Same ad-or-backend choice as OnUpdate, without the live backend check, applied to every
		/// placed widget; returns false when no widget exists.
		/// </summary>
		public static bool UpdatePlayerWidget(Context context)
		{
			bool updateResult = false;
			
			// if ad state.
			if (AdPlayerBackend.Instance.IsAdSegmentInProgress)
			{
				// set widgets to ad state.
				var adData = new RemoteViewsData(AdPlayerBackend.Instance, true);	
				
				updateResult = UpdatePlayerWidget(context, adData, null);
			} else {
				// else set widgets to backend state.
				var backendData = new RemoteViewsData(ImplementationContainer<SelbevioPlayerBackend>.Implementation);
				
				updateResult = UpdatePlayerWidget(context, backendData, null);
			}
			return updateResult;
		}
		
		/// <summary>
		/// A null id array means every placed widget of the three providers. Returns false only for
		/// an empty id list; ids whose provider info is null are skipped but still yield true.
		/// </summary>
		public static bool UpdatePlayerWidget(Context context, RemoteViewsData remoteViewsData, int[] widgetIds = null)
		{	
			var widgetManager = AppWidgetManager.GetInstance(context);
			
			if (widgetIds == null) {
				widgetIds = GetAppWidgetIds(context, widgetManager);
			}
			
			if (widgetIds.Length > 0) {
				foreach (var widgetId in widgetIds) {
					var providerInfo = widgetManager.GetAppWidgetInfo(widgetId);

					if (providerInfo == null) {
						continue;
					}

					var view = CreateWidgetViews(context, remoteViewsData, providerInfo, widgetId);

					widgetManager.UpdateAppWidget(widgetId, view);
				}	
			} else {
				return false;
			}
			return true;
				
		}
		
		/// <summary>
		/// Concatenates the ids of the small, intermediate and large providers in that order, so
		/// one update pass reaches every size.
		/// </summary>
		static int[] GetAppWidgetIds(Context context, AppWidgetManager widgetManager)
		{
			int[] smallIds = widgetManager.GetAppWidgetIds(new ComponentName(context, Class.FromType(typeof(PlayerWidgetSmall))));
			int[] mediumIds = widgetManager.GetAppWidgetIds(new ComponentName(context, Class.FromType(typeof(PlayerWidgetIntermediate))));
			int[] largeIds = widgetManager.GetAppWidgetIds(new ComponentName(context, Class.FromType(typeof(PlayerWidgetLarge))));
			
			var widgetIds = new List<int>();
			widgetIds.AddRange(smallIds);
			widgetIds.AddRange(mediumIds);
			widgetIds.AddRange(largeIds);
			
			return widgetIds.ToArray();
		}
				
		static void UpdatePlayerWidgetInstanceWithView(Context context, RemoteViews view, int widgetId)
		{
			var widgetManager = AppWidgetManager.GetInstance(context);
			widgetManager.UpdateAppWidget(widgetId, view);
		}
	
		/// <summary>
		/// The first threshold that the provider's minimum height does not exceed picks the size,
		/// e.g. a height at or below widget_min_height gets the small art; one above it but within
		/// widget_medium_min_height gets the medium art; anything taller gets the large art.
		/// </summary>
		static int GetArtworkSizeForWidget(Context context, AppWidgetProviderInfo providerInfo)
		{
			var smallHeight = context.Resources.GetDimensionPixelSize(Resource.Dimension.widget_min_height);
			var mediumHeight = context.Resources.GetDimensionPixelSize(Resource.Dimension.widget_medium_min_height);
			
			if (providerInfo.MinHeight <= smallHeight) {
				return context.Resources.GetDimensionPixelSize(Resource.Dimension.widget_album_art_small_size);
			}
			if (providerInfo.MinHeight <= mediumHeight) {
				return context.Resources.GetDimensionPixelSize(Resource.Dimension.widget_album_art_medium_size);
			}
			return context.Resources.GetDimensionPixelSize(Resource.Dimension.widget_album_art_large_size);
		}
		
		/// <summary>
		/// Called with only the first four arguments on the normal path; the blur callback supplies
		/// contentUri and both bitmaps so the rebuilt view shows the processed art.
		/// </summary>
		static RemoteViews CreateWidgetViews(Context context, RemoteViewsData remoteViewsData, AppWidgetProviderInfo providerInfo, int widgetId, Uri contentUri = null, Bitmap blurredArtwork = null, Bitmap sourceArtwork = null)
		{
			var isPlaying = remoteViewsData.IsPlaying; 
			var view = new RemoteViews(context.PackageName, providerInfo.InitialLayout);
			
			var artworkSize = GetArtworkSizeForWidget(context, providerInfo);
									
			KeyValuePair<System.Uri, Uri> artworkSizePath; 
			// With no cached entry the pair's key is null, so a null IconUri also takes the
			// existing-art branch below and simply finds no content.
			artwork_size_path_map.TryGetValue(artworkSize, out artworkSizePath);
			
			Bitmap cachedBlurredArtwork;
			blurred_artworks_cache.TryGetValue(artworkSize, out cachedBlurredArtwork);
			
			// backend state.
			if (remoteViewsData.ObjectKey != ObjectKey.Empty) {
				// A non-empty ObjectKey means there is a current item: artwork shown, placeholder
				// overlay hidden, remote overlay visible only for remote playback.
				view.SetViewVisibility(Resource.Id.widget_placeholder_overlay, ViewStates.Gone);
				view.SetViewVisibility(Resource.Id.widget_artwork_image, ViewStates.Visible);
				var remoteInfoOverlayVisibility = ViewStates.Gone;
				if (remoteViewsData.IsRemote){
					remoteInfoOverlayVisibility = ViewStates.Visible;
				}
				view.SetViewVisibility(Resource.Id.remote_info_overlay_layout, remoteInfoOverlayVisibility);
				
				// Only these two layouts get title and subtitle text.
				if (providerInfo.InitialLayout == Resource.Layout.widget_player_4x0
					|| providerInfo.InitialLayout == Resource.Layout.widget_player_2x0)
				{
					view.SetTextViewText(Resource.Id.title_textview, remoteViewsData.Title);
					view.SetTextViewText(Resource.Id.subtitle_textview, remoteViewsData.Subtitle);
				}
				
				// Unchanged art: a first pass (contentUri null) reuses the cached content URI and
				// blurred bitmap, and both passes take the current source bitmap, so no new fetch
				// starts.
				if (Equals(artworkSizePath.Key, remoteViewsData.IconUri)) {
					// existing art.
					
					if (contentUri == null){
						// use path and blurred artwork.
						contentUri = artworkSizePath.Value;
						blurredArtwork = cachedBlurredArtwork;
						
					}
					
					// use source.
					sourceArtwork = current_source_artwork;
					
				} else if (remoteViewsData.IconUri != null) {
					// new art!
					
					vote_state = VoteState.None;
					
					// Copied into a local that the path callback below captures.
					int imageSize = artworkSize;
					
					// Image store is available, state URI must be fetched.
					if (Session.Images.StoreAvailable && !remoteViewsData.UseRawUri) {
						// With the image store available, waits until the image has a stored path,
						// then runs the blur pipeline for this widget and size.
						Session.Images.GetPath(remoteViewsData.IconUri, imageSize, imageSize, delegate(System.Uri uri, string path, bool cancelled) {
							if (null != path && !cancelled) {
								UpdateWidgetWithBlur(context, remoteViewsData, providerInfo, widgetId, imageSize);
							}
						});
					
					// URI is raw. Use the full size asset.
					} else if (remoteViewsData.UseRawUri) {
						// Raw URIs skip the blur: the loaded bitmap is copied and placed on this
						// same view object, which is then pushed to the one widget, carrying every
						// action added to it by the time the callback runs.
						Session.Images.GetFromRawUri(remoteViewsData.IconUri, (System.Uri uri, SelfDisposingBitmapDrawable bitmapDrawable, bool cancelled) => {
							
							if (cancelled || bitmapDrawable == null || bitmapDrawable.Bitmap == null) {
								return;
							}
							
							// Both current bitmaps are released before the new copy is taken, and
							// a collection is forced before allocating it.
							if (current_blurred_artwork != null) {
								current_blurred_artwork.Recycle();
								current_blurred_artwork.Dispose();
								current_blurred_artwork = null;
							}	
							
							if (current_source_artwork != null) {		
								current_source_artwork.Recycle();
								current_source_artwork.Dispose();
							}
							
							System.GC.Collect();
													
						   	// The widget keeps its own ARGB_8888 copy, not the drawable's bitmap.
						   	current_source_artwork = bitmapDrawable.Bitmap.Copy(Bitmap.Config.Argb8888, false);
							
							view.SetImageViewBitmap(Resource.Id.widget_artwork_image, current_source_artwork);
							
							UpdatePlayerWidgetInstanceWithView(context, view, widgetId);
							
						});
						
					// Start proccessing asynchronously.
					} else {
						// Neither store nor raw URI: loads the image at artwork size, then runs
						// the same blur pipeline.
						Session.Images.Get(remoteViewsData.IconUri, artworkSize, artworkSize, delegate(System.Uri uri, SelfDisposingBitmapDrawable bitmapDrawable, bool cancelled) {
							if (null != bitmapDrawable && null != bitmapDrawable.Bitmap && !cancelled && !remoteViewsData.UseRawUri) {
	
								UpdateWidgetWithBlur(context, remoteViewsData, providerInfo, widgetId, artworkSize);
							}
						});
					}
				}
			} else {
				// non backend state.
				view.SetViewVisibility(Resource.Id.widget_placeholder_overlay, ViewStates.Visible);
				// Empty ObjectKey: only the placeholder overlay and default placeholder image are
				// shown.
				view.SetViewVisibility(Resource.Id.widget_artwork_image, ViewStates.Gone);
				view.SetViewVisibility(Resource.Id.remote_info_overlay_layout, ViewStates.Gone);
				view.SetImageViewResource(Resource.Id.widget_placeholder_image, Resource.Drawable.player_widget_placeholder);
			}
			
			// pending intents.
			var intent = new Intent(context, typeof(MainActivity));
			// Different request codes (0 and 10) keep these two activity PendingIntents distinct,
			// because extras do not count when Android matches PendingIntents.
			intent.AddFlags(ActivityFlags.NewTask | ActivityFlags.ClearTop);
			var activityPendingIntent = PendingIntent.GetActivity(context, 0, intent, 0);
			view.SetOnClickPendingIntent(Resource.Id.widget_placeholder_overlay, activityPendingIntent);
			view.SetOnClickPendingIntent(Resource.Id.widget_artwork_image, activityPendingIntent);
			
			intent = new Intent(context, typeof(GeneralFragmentActivity));
			// Tells GeneralFragmentActivity to show the IPlayerView fragment when the info area is
			// tapped.
			intent.PutExtra("shouldReplaceFragmentContainerWithThisType", typeof(IPlayerView).AssemblyQualifiedName);
			intent.AddFlags(ActivityFlags.NewTask | ActivityFlags.ClearTop);
			activityPendingIntent = PendingIntent.GetActivity(context, 10, intent, 0);
			view.SetOnClickPendingIntent(Resource.Id.widget_info_layout, activityPendingIntent);

			// play/pause.
			var pauseResId = remoteViewsData.IsLive 
								? Resource.Drawable.stream_live_icon_green
								: Resource.Drawable.widget_playpause_button_pause_selector;
			// While playing, a live stream shows the green live icon instead of the pause
			// selector; when not playing both show play.
			var playPauseResId = isPlaying ? pauseResId : Resource.Drawable.widget_playpause_button_play_selector;
							
			view.SetImageViewResource(Resource.Id.widget_playpause, playPauseResId);
			
			// pending intents.
			SetPlayerControlPendingIntents(context, view, remoteViewsData);
			
			// resources
			SetPlayerControlResources(view, remoteViewsData);
						
			// art.
			if (contentUri != null && Session.Images.StoreAvailable) {
				// Prefers the content URI while the store is available, falling back to the
				// in-memory source bitmap.
				view.SetImageViewUri(Resource.Id.widget_artwork_image, contentUri);
			} else if (sourceArtwork != null) {
				view.SetImageViewBitmap(Resource.Id.widget_artwork_image, sourceArtwork);
			}
			
			// blurred art.
			if (blurredArtwork != null) {
				// The blurred bitmap fills the placeholder image; without one the default
				// placeholder drawable is used.
				view.SetImageViewBitmap(Resource.Id.widget_placeholder_image, blurredArtwork);
			} else {
				view.SetImageViewResource(Resource.Id.widget_placeholder_image, Resource.Drawable.player_widget_placeholder);
			}
			return view;
		}
		
		/// <summary>
		/// Builds a service PendingIntent for one command, addressed to the remote or local
		/// service.
		/// </summary>
		public static PendingIntent CreatePlayerAction(bool isRemote, Context context, PlayerCommand command, int value = 0)
		{
			var type = isRemote ? typeof(SelbevioMasterService) : typeof(PlayerService);
			var componentName = new ComponentName(context, Class.FromType(type));

			// The action string and target component depend on isRemote: remote commands go to
			// SelbevioMasterService, local ones to PlayerService.
			var intent = new Intent(isRemote ? "com.selbevio.android.api.services.ISelbevioService" : "com.selbevio.android.ui.playerservice.command");
			intent.SetComponent(componentName);
			intent.PutExtra("selbevio.playerservice.command.key", (int)command);
			intent.PutExtra("selbevio.playerservice.command.value", value);
			// The request code 5000 plus the command value gives each command one PendingIntent;
			// UpdateCurrent replaces its extras, so the value from the latest call for that
			// command wins across all widgets.
			var pendingIntent = PendingIntent.GetService(context, 5000 + (int)command, intent, PendingIntentFlags.UpdateCurrent);
			
			return pendingIntent;
		}
		
		static void SetPlayerControlPendingIntents(Context context, RemoteViews views, RemoteViewsData remoteViewsData)
		{
			bool isRemote = remoteViewsData.IsRemote;
			bool isLive = remoteViewsData.IsLive;
			
			// The button sends the opposite of the current state: playing yields Pause, otherwise
			// Play.
			views.SetOnClickPendingIntent(Resource.Id.widget_playpause, CreatePlayerAction(isRemote, context, remoteViewsData.IsPlaying ? PlayerCommand.Pause : PlayerCommand.Play));
			// Live streams get no next or skip action, and the buttons are disabled below.
			views.SetOnClickPendingIntent(Resource.Id.widget_next, isLive ? null : CreatePlayerAction(isRemote, context, PlayerCommand.SkipNext));
			views.SetOnClickPendingIntent(Resource.Id.widget_skip, isLive ? null : CreatePlayerAction(isRemote, context, PlayerCommand.VoteSkip));
			views.SetBoolean(Resource.Id.widget_next, "setEnabled", !isLive);
			views.SetBoolean(Resource.Id.widget_skip, "setEnabled", !isLive);
			
			// Sends the inverted flag: shuffle on sends 0, off sends 1.
			views.SetOnClickPendingIntent(Resource.Id.widget_shuffle, CreatePlayerAction(isRemote, context, PlayerCommand.SetShuffle, remoteViewsData.Shuffle ? 0 : 1));
			// Sends the next mode in the cycle, e.g. RepeatMode.All sends One.
			views.SetOnClickPendingIntent(Resource.Id.widget_repeat, CreatePlayerAction(isRemote, context, PlayerCommand.SetRepeatMode, (int)CycleRepeatMode(remoteViewsData.RepeatMode)));
			
			UpdateVotingPendingIntents(isRemote, context, views);
		}
		
		static void SetPlayerControlResources(RemoteViews views, RemoteViewsData remoteViewsData)
		{
			// Voting shows only for non-live stations, repeat and shuffle only for non-live
			// non-stations, and neither for live streams.
			bool isStation = remoteViewsData.IsStation;
			bool isLive = remoteViewsData.IsLive;
			
			var shouldVotingControlsBeVisible = isStation && !isLive;
			var shouldRepeatShuffleControlsBeVisible = !isStation && !isLive;
			
			SetVotingControlsVisible(views, shouldVotingControlsBeVisible);
			SetRepeatShuffleControlsVisible(views, shouldRepeatShuffleControlsBeVisible);
			
			// Live streams.
			if (isLive) {
				// Live streams stop here, leaving the icons of the hidden controls unchanged.
				return;
			}
			
			// shuffle, repeat and voting.
			if (!isStation) {
				// shuffle.
				var shuffleResId = remoteViewsData.Shuffle ? Resource.Drawable.widget_player_shuffle_on_selector : Resource.Drawable.widget_player_shuffle_off_selector;
				views.SetImageViewResource(Resource.Id.widget_shuffle, shuffleResId);
				
				// repeat.
				var repeatResId = Resource.Drawable.widget_player_repeat_off_selector;
				// Off unless the mode is All or One, each with its own selector.
				if (remoteViewsData.RepeatMode == RepeatMode.All) {
					repeatResId = Resource.Drawable.widget_player_repeat_all_selector;
				} else if (remoteViewsData.RepeatMode == RepeatMode.One) {
					repeatResId = Resource.Drawable.widget_player_repeat_track_selector;
				}
				views.SetImageViewResource(Resource.Id.widget_repeat, repeatResId);
				
			}
			// voting controls state.
			else
			{
				// Stations reapply the backgrounds from the stored vote state.
				UpdateVotingControlsAppearance(views, vote_state);
			}
		}
		
		static void SetVotingControlsVisible(RemoteViews views, bool isVisible)
		{
			// Invisible rather than Gone, so hidden buttons keep their space in the layout.
			views.SetViewVisibility(Resource.Id.voting_buttons_thums_up, isVisible ? ViewStates.Visible : ViewStates.Invisible);
			views.SetViewVisibility(Resource.Id.voting_buttons_thums_down, isVisible ? ViewStates.Visible : ViewStates.Invisible);
		}

		static void SetRepeatShuffleControlsVisible(RemoteViews views, bool isVisible)
		{
			views.SetViewVisibility(Resource.Id.widget_repeat, isVisible ? ViewStates.Visible : ViewStates.Invisible);
			views.SetViewVisibility(Resource.Id.widget_shuffle, isVisible ? ViewStates.Visible : ViewStates.Invisible);
		}
		
				
		static void UpdateVotingPendingIntents(bool isRemote, Context context, RemoteViews views)
		{
			// Thumbs-up toggles: with Favorite already set it sends Unfavorite, otherwise VoteUp.
			// Thumbs-down always sends VoteDown.
			views.SetOnClickPendingIntent(Resource.Id.voting_buttons_thums_up, CreatePlayerAction(isRemote, context, vote_state == VoteState.Favorite ? PlayerCommand.Unfavorite : PlayerCommand.VoteUp));
			views.SetOnClickPendingIntent(Resource.Id.voting_buttons_thums_down, CreatePlayerAction(isRemote, context, PlayerCommand.VoteDown));
		}
		
		/// <summary>
		/// Runs the blur pipeline and, on completion, rebuilds and pushes the view for one widget
		/// with the new art.
		/// </summary>
		static void UpdateWidgetWithBlur(Context context, RemoteViewsData remoteViewsData, AppWidgetProviderInfo providerInfo, int widgetId, int imageSize)
		{
			// Used for the key, and is created in a generic way. Therefore this is what we're going with.
			var contentUri = SelbevioImagesProvider.GenerateUriForImage(remoteViewsData.ObjectKey, imageSize, imageSize);
			
			ProcessBlur(context, remoteViewsData, imageSize, delegate(Bitmap original, Bitmap blurred) {
				
				// cleanup widget instance.
				if (current_source_artwork != null) {
					current_source_artwork.Recycle();
					current_source_artwork.Dispose();
					current_source_artwork = null;
				}
				if (current_blurred_artwork != null) {
					current_blurred_artwork.Recycle();
					current_blurred_artwork.Dispose();
					current_source_artwork = null;
				}
				
				// cleanup and create blurred background cache.
				if (blurred_artworks_cache.ContainsKey(imageSize) && blurred_artworks_cache[imageSize] != null) {
					blurred_artworks_cache[imageSize].Recycle();
					blurred_artworks_cache[imageSize].Dispose();
					blurred_artworks_cache[imageSize] = null;
				}
				
				// These bitmaps become the shared current artwork until the next load releases
				// them.
				current_source_artwork = original;
				current_blurred_artwork = blurred;
				
				// cache this size and path.
				artwork_size_path_map[imageSize] = new KeyValuePair<System.Uri, Uri>(remoteViewsData.IconUri, contentUri);
				blurred_artworks_cache[imageSize] = blurred.Copy(blurred.GetConfig(), false);
				
				// finally update the widget view.
				var view = CreateWidgetViews(context, remoteViewsData, providerInfo, widgetId, contentUri, blurred, original);
				
				UpdatePlayerWidgetInstanceWithView(context, view, widgetId);
			});
		}
		
		/// <summary>
		/// Loads the image, blurs it off the main thread, and hands the source copy and blurred
		/// bitmap to the callback back on the main thread.
		/// </summary>
		static void ProcessBlur(Context context, RemoteViewsData remoteViewsData, int imageSize, Action<Bitmap, Bitmap> completed)
		{
			Session.Images.Get(remoteViewsData.IconUri, imageSize, imageSize, delegate(System.Uri innerUri, SelfDisposingBitmapDrawable bitmapDrawable, bool innerCancelled) {
				
				// Results that are missing, cancelled or for another URI than the current icon are
				// dropped, so a late response cannot overwrite newer art.
				if (null == bitmapDrawable || null == bitmapDrawable.Bitmap || innerCancelled || !remoteViewsData.IconUri.Equals(innerUri)) {
					return;
				}
				
				ThreadAssist.InvokeOffMainThread(delegate {
					
					Bitmap original = null;
					
					// A source copy is kept only without the image store; with the store the view
					// uses the content URI, and original stays null.
					if (!Session.Images.StoreAvailable) {
						original = bitmapDrawable.Bitmap.Copy(bitmapDrawable.Bitmap.GetConfig(), false);
					}

					var blurred = BitmapUtil.GetWestinghouseBlur(bitmapDrawable.Bitmap, new System.Drawing.Size(imageSize, imageSize));

					// Called only after the copy and blur are taken from the drawable's bitmap.
					bitmapDrawable.TypeCheckedSetIsDisplayed(false);

					ThreadAssist.ProxyToMain(delegate {
						
						if (completed != null) {
							completed(original, blurred);
						}
					});
				});
			});
		}

		/// <summary>
		/// Cycles None to All to One and back to None.
		/// </summary>
		static RepeatMode CycleRepeatMode(RepeatMode mode)
		{
			switch (mode)
			{
			case RepeatMode.None:
				return RepeatMode.All;
			case RepeatMode.All:
				return RepeatMode.One;
			case RepeatMode.One:
				return RepeatMode.None;
			default:
				return RepeatMode.None; //Should not happen, default to off.
			}
		}
	}
	
	/// <summary>
	/// Explicit android manifest entry needed as widgets this size cannot be registered in code.
	/// </summary>
	/// <see href="http://developer.android.com/reference/android/appwidget/AppWidgetManager.html#updateAppWidget(int,%20android.widget.RemoteViews)"/>
	[BroadcastReceiver (Name = "com.selbevio.android.ui.SelbevioAppWidgetProviderSmall", Label = "@string/widget_small")]
	[IntentFilter(new [] { "android.appwidget.action.APPWIDGET_UPDATE" })]
	[MetaData("android.appwidget.provider", Resource = "@xml/player_widget_small")]
	public class PlayerWidgetSmall : PlayerWidgetBase
	{
		public PlayerWidgetSmall()
		{
		}
	}

	/// <summary>
	/// Explicit android manifest entry needed as widgets this size cannot be registered in code.
	/// </summary>
	/// <see href="http://developer.android.com/reference/android/appwidget/AppWidgetManager.html#updateAppWidget(int,%20android.widget.RemoteViews)"/>
	[BroadcastReceiver (Name = "com.selbevio.android.ui.SelbevioAppWidgetProviderLarge", Label = "@string/widget_large")]
	[IntentFilter(new [] { "android.appwidget.action.APPWIDGET_UPDATE" })]
	[MetaData("android.appwidget.provider", Resource = "@xml/player_widget_large")]
	public class PlayerWidgetLarge : PlayerWidgetBase
	{
		public PlayerWidgetLarge()
		{
		}
	}
}
