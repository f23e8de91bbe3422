/*
 * Provides a home-screen widget that lists the playlists that are fully playable offline. For each
 * widget id, OnUpdate builds RemoteViews whose list is filled by SyncedPlaylistsWidgetService, and
 * the service hands out a SyncedPlaylistsWidgetViewsFactory. Row clicks combine a pending-intent
 * template aimed at PlayerService with per-row fill-in intents for play or shuffle. The refresh
 * button sends REFRESH_ACTION back to the provider, which tells the widget manager to reload the
 * factory data. On the keyguard the refresh button is hidden.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Appwidget;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using Java.Lang;


using Syroza.Selbevio.Local;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;

using Syroza.Android;
using Syroza.Android.UI;
using Syroza.Android.UI.Drawables;

using Selbevio.Android.Services;
using Selbevio.Android.Util;

namespace Selbevio.Android.Widget
{
	// http://developer.android.com/guide/practices/ui_guidelines/widget_design.html#back_up
	// http://developer.android.com/guide/topics/appwidgets/index.html
	// https://github.com/android/platform_development/tree/master/samples/StackWidget

	[BroadcastReceiver (Name = "selbevio.android.widget.SyncedPlaylistsWidget", Label = "@string/app_name")]
	[IntentFilter (new [] { "android.appwidget.action.APPWIDGET_UPDATE" })]
	[MetaData ("android.appwidget.provider", Resource = "@xml/widget_synced_playlists")]
	public class SyncedPlaylistsWidget : AppWidgetProvider
	{
		const string TAG = "SyncedPlaylistsWidget";

		public const string REFRESH_ACTION = "com.selbevio.android.widget.REFRESH";

		public override void OnReceive (Context context, Intent intent)
		{
			string action = intent.Action;
			// A refresh is handled entirely here and returns before base.OnReceive, so it does not
			// run the normal update dispatch.
			if (action.Equals (REFRESH_ACTION))
			{
				AppWidgetManager mgr = AppWidgetManager.GetInstance (context);
				ComponentName cn = new ComponentName (context, Java.Lang.Class.FromType(typeof(SyncedPlaylistsWidget)));

				// Asks the manager to call OnDataSetChanged on the factories of every instance of
				// this widget, which rebuilds their playlist lists.
				mgr.NotifyAppWidgetViewDataChanged (mgr.GetAppWidgetIds (cn), Resource.Id.synced_playlist_list);
				Toast.MakeText (context, Vernacular.Catalog.GetString ("Synced playlists refreshed!"), ToastLength.Short).Show ();
				return;   
			}

			base.OnReceive (context, intent);
		}

		public override void OnUpdate (Context context, AppWidgetManager appWidgetManager, int[] widgetIds)
		{			
			for (int i = 0; i < widgetIds.Length; i++)
			{
				Intent adapter_intent = new Intent (context, typeof (SyncedPlaylistsWidgetService));
				// Putting the widget id in the data URI makes each widget's adapter intent
				// distinct, because Intent equality ignores extras; without it, widgets could
				// share one factory.
				adapter_intent.SetData (global::Android.Net.Uri.FromParts ("content", widgetIds [i].ToString (), string.Empty)); 

				RemoteViews rv = new RemoteViews (context.PackageName, Resource.Layout.widget_synced_playlists);
				rv.SetRemoteAdapter (widgetIds [i], Resource.Id.synced_playlist_list, adapter_intent);
				rv.SetEmptyView (Resource.Id.synced_playlist_list, Resource.Id.synced_playlist_empty_view);

				Intent player_intent = new Intent ("com.selbevio.android.ui.playerservice.command");
				player_intent.SetComponent(new ComponentName (context, Java.Lang.Class.FromType (typeof (PlayerService))));					
				// Using the widget id as the request code gives each widget its own PendingIntent.
				// UpdateCurrent replaces the extras of an existing one.
				PendingIntent player_service_intent = PendingIntent.GetService (context, widgetIds[i], player_intent, PendingIntentFlags.UpdateCurrent);
				// Each row's fill-in intent from GetViewAt is merged into this template when the
				// row is clicked.
				rv.SetPendingIntentTemplate (Resource.Id.synced_playlist_list, player_service_intent);

				// Set up the refresh button

				bool isKeyguard = false;

				if (DeviceHelper.IsJellyBeanOrHigher)
				{
					// Determine whether or not we are embedded in the KEYGUARD
					Bundle myOptions = appWidgetManager.GetAppWidgetOptions (widgetIds[i]);
					// Defaults to -1 when the host reports no category, which counts as not
					// keyguard.
					int category = myOptions.GetInt (AppWidgetManager.OptionAppwidgetHostCategory, -1);
					isKeyguard = category == (int) AppWidgetCategory.Keyguard;
				}

				if (isKeyguard)
				{
					rv.SetViewVisibility (Resource.Id.synced_playlist_refresh, ViewStates.Gone);
				}
				else
				{
					Intent refresh_intent = new Intent (context, typeof (SyncedPlaylistsWidget));
					refresh_intent.SetAction (SyncedPlaylistsWidget.REFRESH_ACTION);
					// A broadcast back to this provider carrying REFRESH_ACTION, which OnReceive
					// handles.
					PendingIntent refresh_service_intent = PendingIntent.GetBroadcast (context, widgetIds [i], refresh_intent, PendingIntentFlags.UpdateCurrent);
					rv.SetOnClickPendingIntent (Resource.Id.synced_playlist_refresh, refresh_service_intent);
				}

				appWidgetManager.UpdateAppWidget (widgetIds [i], rv);
			}

			base.OnUpdate (context, appWidgetManager, widgetIds);
		}
	}

	public class SyncedPlaylistsWidgetViewsFactory : Java.Lang.Object, RemoteViewsService.IRemoteViewsFactory
	{
		const string TAG = "SyncedPlaylistsWidgetViewsFactory";

		/// <summary>
		/// Null until the first OnDataSetChanged and again after OnDestroy; Count reports 0 in both
		/// cases.
		/// </summary>
		ListModel<Playlist> synced_playlists;

		Context context;

		public SyncedPlaylistsWidgetViewsFactory (Context context, Intent intent)
		{
			this.context = context;
		}

		public int Count
		{
			get { return this.synced_playlists != null ? this.synced_playlists.Count : 0; }
		}

		public int ViewTypeCount
		{
			get { return 1; }
		}

		public bool HasStableIds
		{
			get { return true; }
		}

		public RemoteViews LoadingView
		{
			// Returning null lets the host show its default loading view.
			get { return null; }
		}
		
		public void OnCreate ()
		{ 
		}

		public void OnDataSetChanged ()
		{
			// The list is rebuilt from scratch each time, and it stays empty when no user is
			// signed in.
			this.synced_playlists = new ListModel<Playlist> ();

			if (Syroza.Selbevio.Session.CurrentUser != null)
			{
				var playlist_groups = Syroza.Selbevio.Session.CurrentUser.Playlists.GetPlaylists (true);
				playlist_groups.ForEach (pg => {
					this.synced_playlists.AddRange (pg.Playlists);
				});
			}

			// Walks backwards so removing an item does not shift the ones not yet checked. For
			// example, with [A, B, C] where only B is not fully offline-playable, index 1 is
			// removed and the result is [A, C].
			for (int i = this.synced_playlists.Count - 1; i >= 0; i--)
			{
				Playlist p = this.synced_playlists [i];
				if (!p.IsFullyOfflinePlayable)
				{
					this.synced_playlists.Remove (p);
				}
			}
		}

		public void OnDestroy ()
		{
			this.synced_playlists = null;
		}

		public long GetItemId (int position)
		{
			return position;
		}

		public RemoteViews GetViewAt (int position)
		{
			// Positions past the end return null, which can happen if the list shrank after the
			// count was read.
			if (this.synced_playlists == null || position >= this.synced_playlists.Count)
				return null;

			RemoteViews rv = new RemoteViews (context.PackageName, Resource.Layout.list_synced_playlist_widget);
			var playlist = this.synced_playlists[position];
			rv.SetTextViewText (Resource.Id.synced_playlist_text, playlist.Name);

			// The load intent carries the playlist key. The shuffle button gets a copy of it with
			// the shuffle extra added, so both buttons share the same target.
			Intent test = Services.PlayerService.CreatePlayerLoadIntent (context, (string) playlist.ObjectKey, false);
			rv.SetOnClickFillInIntent (Resource.Id.synced_playlist_widget_root, test);

			Intent shuffle_intent = new Intent (test);
			shuffle_intent.PutExtra ("selbevio.playerservice.command.shuffle", true);
			rv.SetOnClickFillInIntent (Resource.Id.synced_playlist_shuffle_btn, shuffle_intent);

			int artSize = this.context.Resources.GetDimensionPixelSize (Resource.Dimension.synced_playlists_widget_image_size);
			// Waits at most 200 ms for the cached-image callback. If it has not arrived by then,
			// outImage is still null and the placeholder is used.
			System.Threading.ManualResetEvent wait = new System.Threading.ManualResetEvent (false);
			BitmapDrawable outImage = null;

			Syroza.Selbevio.Session.Images.GetCachedImage (playlist.IconUri, artSize, (imgURI, b, cancelled) => {
				outImage = (b != null) ? b : null;
				wait.Set ();
			});
			wait.WaitOne(TimeSpan.FromMilliseconds (200));

			if (outImage != null)
			{
				// A separate bitmap copy is sent in the RemoteViews, and the cached drawable is
				// then flagged with TypeCheckedSetIsDisplayed(false).
				Bitmap outBit = outImage.Bitmap.Copy (outImage.Bitmap.GetConfig (), false);
				rv.SetImageViewBitmap (Resource.Id.synced_playlist_image, outBit);
				outImage.TypeCheckedSetIsDisplayed(false);
			}
			else
			{
				rv.SetImageViewResource (Resource.Id.synced_playlist_image, Resource.Drawable.ic_selbevio_album_placeholder);
			}

			return rv; 
		}
	}

	[Service(Permission="android.permission.BIND_REMOTEVIEWS")]
	public class SyncedPlaylistsWidgetService : RemoteViewsService
	{
		public override IRemoteViewsFactory OnGetViewFactory (Intent intent)
		{
			// Each request gets a new factory built on the application context; the intent is
			// passed on but not read by the factory.
			return new SyncedPlaylistsWidgetViewsFactory (this.ApplicationContext, intent);
		}
	}
}
