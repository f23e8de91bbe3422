/*
 * Base for collection screens that show items in a grid, or in a list for the Artists scope. Item
 * events from the adapter are re-raised as this fragment's own events. Subscription happens in
 * OnCreateAdapter and is undone in OnDestroyAdapter, so a discarded adapter stops feeding them. In
 * list mode on KitKat or later, a long list keeps its fast-scroll thumb visible while scrolling
 * and hides it FADE_TIMEOUT milliseconds after scrolling stops.
 */
using System;

using Android.Views;
using Android.Widget;
using Android.Util;
using Android.OS;

using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Localization;
using Syroza.Selbevio.UI;
using Syroza.Selbevio.UI.Presenters;
using Syroza.Selbevio.UI.Views;


using Selbevio.Android.Util;
using Selbevio.Android.UI;
using Selbevio.Android.UI.Adapters;

using Stream = System.IO.Stream;

namespace Selbevio.Android.Fragments
{
	public abstract class BaseCollectionFragment<TAdapter, TModel, TView> : BaseGridModelFragment<TAdapter, TModel, TView> 
		where TAdapter : ModelListAdapter<TModel, TView> 
		where TModel : ObjectModel 
		where TView : View
	{
		/// <summary>
		/// A list counts as long at four screenfuls. With integer division, 10 visible rows and 40
		/// items give 4 and count as long, while 39 items give 3 and do not.
		/// </summary>
		private const int MIN_PAGES = 4;
		/// <summary>
		/// Delay in milliseconds before the fast-scroll thumb is hidden once scrolling goes idle.
		/// </summary>
		private const int FADE_TIMEOUT = 300;
		
		protected ScopeAction current_scope;
		private Handler scroll_handler;

		public override event Action<object, int, int, TModel> ItemActivated;
		public override event Action<object, int, int, TModel, object> ItemActionActivated;

		protected bool ShowGrid
		{
			get
			{
				// Only the Artists scope uses the list; every other scope shows the grid.
				return current_scope != ScopeAction.Artists;
			}
		}

		protected override void OnCreateAdapter (TAdapter adapter)
		{			
			adapter.CollectionChanged += adapter_CollectionChanged;
			adapter.ItemActivated += HandleItemActivated;
			adapter.ItemActionActivated += HandleItemActionActivated;
		}
		
		protected override void OnDestroyAdapter (TAdapter adapter)
		{			
			adapter.CollectionChanged -= adapter_CollectionChanged;
			adapter.ItemActivated -= HandleItemActivated;
			adapter.ItemActionActivated -= HandleItemActionActivated;
			base.OnDestroyAdapter (adapter);
		}
		
		void HandleItemActionActivated (object sender, int index, int section, TModel item, object userData)
		{
			// Copying the delegate to a local keeps an unsubscribe between the null check and the
			// call from nulling it.
			var handler = ItemActionActivated;
			if(handler != null)
			{
				handler(sender, index, section, item, userData);
			}
		}

		void HandleItemActivated (object sender, int index, int section, TModel item)
		{
			var handler = ItemActivated;
			if (handler != null) {
				handler (sender, index, section, item);
			}
		}
		
		protected override int GetScrollLoadIndex (AbsListView view)
		{
			// For the artist list adapter, more items start loading at its last row, measured by
			// ListCount.
			if (Adapter is BaseCollectionArtistListAdapter)
				return (Adapter as BaseCollectionArtistListAdapter).ListCount - 1;

			return base.GetScrollLoadIndex (view);
		}
		
		public override void OnScrollStateChanged (AbsListView view, ScrollState state)
		{
			base.OnScrollStateChanged (view, state);
			// Created lazily on the first scroll callback, so it binds to the thread that delivers
			// scroll events.
			if(scroll_handler == null)
				scroll_handler = new Handler();
				
			if(!ShowGrid && DeviceHelper.IsKitKatOrHigher && IsLongList(view.ChildCount, view.Count))
			{
				if(state != ScrollState.Idle)
				{
					// Scrolling again cancels any pending hide, so the thumb does not vanish
					// mid-scroll.
					scroll_handler.RemoveCallbacksAndMessages(null);
					AdapterView.FastScrollAlwaysVisible = true;
				}
				else
				{
					scroll_handler.PostDelayed(() => {
							AdapterView.FastScrollAlwaysVisible = false;
					}, FADE_TIMEOUT);
				}
			}
		}
		
		bool IsLongList(int visibleItemCount, int totalItemCount)
		{
			// The zero check avoids dividing by zero before any rows have been laid out.
			return (visibleItemCount > 0 && (totalItemCount/visibleItemCount) >= MIN_PAGES);
		}

	}
}
