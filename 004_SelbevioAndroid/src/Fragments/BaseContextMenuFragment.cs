/*
 * Shows Android context menus for tracks, sources and the current station, and turns the picked
 * item into events for presenters. A Show* method stores the menu's subject and indexes in private
 * fields, registers a view and opens its context menu. Android then calls OnCreateContextMenu,
 * which reads those fields to build either a station menu or a source menu. OnContextItemSelected
 * reads the same fields again to choose which events to raise, so the fields must stay unchanged
 * until the selection arrives. Opening a menu also sends a metrics event.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Graphics.Drawables;
using Syroza.Android.UI.Drawables;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Player;
using Syroza.Selbevio.UI;
using Syroza.Selbevio.UI.Presenters;
using Syroza.Selbevio.UI.Views;
using Syroza.Selbevio.Util;

namespace Selbevio.Android.Fragments
{
	public abstract class BaseContextMenuFragment : BaseFragment, IContextMenuView
	{
		/// <summary>
		/// Set by each Show* method just before a menu opens. OnCreateContextMenu and
		/// OnContextItemSelected read it later, so every Show* call resets the fields it does not
		/// use.
		/// </summary>
		private Syroza.Selbevio.Data.Source context_source;
		/// <summary>
		/// Holds -1 for source and station menus. A real index is stored only by ShowTrackMenu.
		/// </summary>
		private int track_index;
		private int source_index;
		/// <summary>
		/// When this or station_presets is non-null, the station menu is built and selections go to
		/// StationOptionSelected. Both are null for track and source menus.
		/// </summary>
		private IDictionary<StationOptions, string> station_options;
		private IList<string> station_presets;
		
		protected BaseContextMenuFragment () : base ()
		{
		}
		
        public Syroza.Selbevio.Data.Source SourceContextForTracks
        {
            get;
            set;
        }

        protected virtual int MenuGroupId
        {
            get {
                // The identity hash is a per-instance value, so menu items built by different
                // fragments in the same activity get different group ids. OnContextItemSelected
                // uses this to ignore items that belong to another fragment.
                return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode (this);
            }
        }

        public event Action<Source, int, ContextMenuItemAction> SourceContextActionActivated;

        public event Action<Track, ObjectModel, int, ContextMenuItemAction> TrackContextActionActivated;

        public event Action<StationOptions> StationOptionSelected;

        private void RegisterAndShowMenu (object userData)
		{
			// Falls back to the fragment's root view when userData is not an Android view.
			global::Android.Views.View view = userData as global::Android.Views.View ?? this.View;
			if (view != null && this.Activity != null) {
				this.RegisterForContextMenu (view);
	
				// Setting the context menu on a long clickable view immediately displays it,
				// which we don't want. We show it on demand instead.
				view.LongClickable = false;
	
				((global::Android.App.Activity)this.Activity).OpenContextMenu (view);
				// The root view is unregistered once its menu is open. A view passed in through
				// userData stays registered.
				if (view == this.View) {
					this.UnregisterForContextMenu (this.View);
				}
			}

			// Sent even when no view or activity was available and no menu opened.
			SendMenuShownEvent ();
		}
		
		protected override void CreatePresenters (global::Android.OS.Bundle savedInstanceState)
		{
			base.CreatePresenters(savedInstanceState);

			// The presenter gets this fragment as its IContextMenuView.
			AddPresenter (() => new SourceContextPresenter (this));
		}

		private void SetupStationOptionsMenu (global::Android.Views.IContextMenu menu)
		{
			menu.SetHeaderTitle (Vernacular.Catalog.GetString ("[product_name] Station"));

			if (station_options != null) {
				foreach (var item in station_options) {
					// Each item id is the StationOptions value, so OnContextItemSelected can cast
					// it straight back.
					menu.Add (MenuGroupId, ((int)item.Key), 0, item.Value);
				}
			} else {
				// Presets have no enum keys, so each item id is the preset's position in the list.
				for (int i = 0; i < station_presets.Count; ++i) {
					menu.Add (MenuGroupId, i, 0, station_presets[i]);
				}
			}
		}
		
		private void SetupSourceOptionsMenu (global::Android.Views.IContextMenu menu)
		{
			menu.SetHeaderTitle(context_source.Name);
			
			SetIcon (menu);

			// Each entry's key is cast to int to become the item id, which OnContextItemSelected
			// casts back to ContextMenuItemAction.
			var entries = new SourceContextMenuEntries (context_source, SourceContextForTracks, this);

			foreach (var item in entries) {
				menu.Add (MenuGroupId, ((int)item.Key), 0, item.Value);
			}
		}
		
		/// <summary>
		/// Builds the station menu when station options or presets are set, otherwise the source menu.
		/// </summary>
		public override void OnCreateContextMenu(global::Android.Views.IContextMenu menu, global::Android.Views.View v, global::Android.Views.IContextMenuContextMenuInfo menuInfo)
		{
			base.OnCreateContextMenu(menu, v, menuInfo);
			if (station_options != null || station_presets != null) {
				SetupStationOptionsMenu (menu);
			} else {
				SetupSourceOptionsMenu (menu);
			}
		}
		
		public override bool OnContextItemSelected (global::Android.Views.IMenuItem item)
		{
			// Returning false lets Android offer the item to other fragments whose groups match.
			if (item.GroupId != this.MenuGroupId) {
				return false;
			}

			base.OnContextItemSelected (item);
			bool handled = false;

			// For presets, the value passed is the preset's list position cast to StationOptions.
			// The method returns true even when nothing is subscribed.
			if (station_options != null || station_presets != null) {
				var station_handler = StationOptionSelected;
				if (station_handler != null) {
					station_handler ((StationOptions) item.ItemId);
				}
				return true;
			}

			var action = (ContextMenuItemAction) item.ItemId;

			var source_handler = SourceContextActionActivated;
			var track_handler = TrackContextActionActivated;
			
			var track = this.context_source as Track;
			// Assigning a Track to context_source compiles, so Track is a Source. For a track
			// menu, this handler and the source handler below can both fire, and the source
			// handler then gets source_index -1.
			if (track != null && track_handler != null) {
				track_handler (track, this.SourceContextForTracks, track_index, action);
				handled = true;
			}

			if (context_source != null && source_handler != null) {
				source_handler (context_source, source_index, action);
				handled = true;
			}

			return handled;
		}
		
		private void SetIcon (global::Android.Views.IContextMenu menu)
		{
			// Without an icon URI the header keeps only its title.
			if (context_source.IconUri == null) {
				return;
			}

			// Requests a square image whose side is the cover-art list dimension.
			int image_dimension = (int) this.Resources.GetDimension (Resource.Dimension.cover_art_list_size);

			Syroza.Selbevio.Session.Images.Get (context_source.IconUri, image_dimension, image_dimension,
				(uri, bitmapDrawable, cancelled) => {
				// The image loads asynchronously, so the fragment may be detached by the time the
				// callback runs.
				if (this.IsDetached) {
					return;
				}
				
				if (bitmapDrawable != null && bitmapDrawable.Bitmap != null) {
					menu.SetHeaderIcon (bitmapDrawable);
					((BitmapDrawable)bitmapDrawable).TypeCheckedSetIsDisplayed(false);
				}
			});
		}
		
		public void SendSourceCardSegmentEvent(string navName, string navDisplayType, string originatingContext) {
			// The originating UI is always "Player", and the position fields are sent as null.
			Dictionary<string, object> segment_event_params = new Dictionary<string, object> {
				{ "navName", navName },
				{ "navDisplayType", navDisplayType },
				{ "originatingContext", originatingContext },
				{ "originatingUI", "Player" },
				{ "index", null },
		        { "rowIndex", null },
		        { "colIndex", null },
				{ "originatingKey", null }
			};
			Syroza.Selbevio.Session.Metrics.SendSegmentEvent(SegmentIOEventType.NavSearchSourceCard, segment_event_params, null);
		}

		#region IContextMenuView

		public void ShowTrackMenu (Syroza.Selbevio.Data.Track track, int index, object userData)
		{
			// When the service is not accessible, no menu opens and no metrics are sent.
			if (!Syroza.Selbevio.Session.IsSelbevioServiceAccessible) {
				return;
			}

			context_source = track;
			track_index = index;
			source_index = -1;
			station_options = null;
			station_presets = null;
			RegisterAndShowMenu (userData);
		}
		
		public bool ShowSourceMenu (Syroza.Selbevio.Data.Source source, int index, object userData)
		{
			// Returns false, with nothing opened, for a null source or an inaccessible service.
			if (source == null || !Syroza.Selbevio.Session.IsSelbevioServiceAccessible) {
				return false;
			}

			context_source = source;
			source_index = index;
			track_index = -1;
			station_options = null;
			station_presets = null;
			RegisterAndShowMenu (userData);
			return true;
		}

		public void ShowStationMenu (IDictionary<StationOptions, string> options, object userData)
		{
			// Only shows station context menu for current station.
			context_source = SelbevioPlayerFrontend.Station;
			track_index = -1;
			source_index = -1;
			station_options = options;
			station_presets = null;
			RegisterAndShowMenu (userData);
		}

		public void ShowStationPresetsMenu (Syroza.Selbevio.Data.Station station, IList<string> presets, object userData)
		{
			// Resolved before the thread hop, so the callback uses the fragment's root view when
			// none was given.
			userData = userData ?? View;

			// Both the field updates and the menu display run inside the proxied callback.
			// OnCreateContextMenu therefore sees the preset state only once it has been set there.
			Hyena.ThreadAssist.ProxyToMainAlways (() => {
				context_source = station;
				track_index = -1;
				source_index = -1;
				station_options = null;
				station_presets = presets;
				RegisterAndShowMenu (userData);
			});
		}

        public void SendMenuShownEvent()
        {
			// The type name is lowercased for the payload; for a Track subject this gives "track".
			if (Syroza.Selbevio.Session.Metrics != null && context_source != null) {
				Syroza.Selbevio.Session.Metrics.SendSegmentEvent(SegmentIOEventType.SearchCardInteract,
					new Dictionary<string, object> {
					{ "objectKey", context_source.ObjectKey.ToString() },
					{ "objectName", context_source.Name },
					{ "objectTypeName", context_source.GetType().Name.ToLower() }
				}, null);
			}
        }

		#endregion IContextMenuView
	}
}
