/*
 * Builds the rows for an unlock list: a search view row first, then one slot per required unlock,
 * each showing a chosen artist or a numbered placeholder, and in portrait an optional blank filler
 * row that pads the list below the keyboard. Setting UnlockCount or ArtistListItems rebuilds the
 * rows and notifies the list view. GetView picks a view by row type, and only Artist rows go
 * through the base adapter's CreateView and PopulateView.
 */
using System;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using Syroza.Selbevio.UI;
using Android.Media;
using System.Collections.Generic;
using Selbevio.Android.Util;
using Fragment = Android.Support.V4.App.Fragment;
using Android.Content;

namespace Selbevio.Android.UI.Adapters
{
	public class UnlockTasteProfileAdapter : BaseListAdapter
		<UnlockTasteProfileAdapter.TasteProfileListItem, UnlockListItemView>	
	{
		/// <summary>
		/// One row: its type and, for Artist rows only, the artist's list item. The static fields
		/// are shared rows that carry no item.
		/// </summary>
		public struct TasteProfileListItem
		{
			public TasteProfileListItemType Type;
			public ListItem Item;

			public static TasteProfileListItem SearchView = new TasteProfileListItem 
				{ Type = TasteProfileListItemType.SearchView };
			public static TasteProfileListItem Placeholder = new TasteProfileListItem 
				{ Type = TasteProfileListItemType.Placeholder };
			public static TasteProfileListItem Filler = new TasteProfileListItem 
				{ Type = TasteProfileListItemType.Filler };
		}

		public enum TasteProfileListItemType
		{
			Placeholder,
			Artist,
			SearchView,
			Filler,
		}

		private IList<TasteProfileListItem> list_items;
		private int unlock_count;
		private IList<ListItem> artist_list_items;
		private int filler_item_height;
		private bool requires_filler_item; // to fill in space below keyboard

		/// <summary>
		/// Example in portrait: 3 unlocks of 100 px in a 500 px list leave 200 px; subtracting an
		/// 80 px search view and adding 8 px of spacing gives a 128 px filler. When the rows fill
		/// the list, or in landscape, no filler is used.
		/// </summary>
		public UnlockTasteProfileAdapter(Context context, int unlockCount, ViewGroup searchContainer, int listItemHeight, 
			int listHeight)
			: base(context)
		{
			// Runs the first row build before requires_filler_item is computed below, so the
			// filler slot appears on the next assignment of UnlockCount or ArtistListItems.
			UnlockCount = unlockCount;
			SearchContainer = searchContainer;
			if ((listItemHeight * unlockCount) < listHeight && !DeviceHelper.IsLandscape)
			{
				filler_item_height = listHeight - (listItemHeight *unlockCount);
				// need to subtract the height of the search view
				searchContainer.MeasureSelf();
				filler_item_height -= searchContainer.MeasuredHeight;
				filler_item_height += context.Resources.GetDimensionPixelSize(Resource.Dimension.grid_item_spacing);
				// Clamped so a tall search view cannot produce a negative height; a height of zero
				// turns the filler off.
				filler_item_height = Math.Max(filler_item_height, 0);
				requires_filler_item = filler_item_height > 0;
			}
		}

		public int UnlockCount 
		{ 
			get 
			{ 
				return unlock_count; 
			}
			set
			{
				unlock_count = value;
				UpdateListItems();
			}
		}

		public IList<ListItem> ArtistListItems
		{
			get
			{
				return artist_list_items;
			}
			set
			{
				artist_list_items = value;
				UpdateListItems();
			}
		}

		private ViewGroup SearchContainer { get; set; }

		public void UpdateUnlockCount (int unlockCount)
		{
			UnlockCount = unlockCount;
		}

		private void UpdateListItems()
		{
			if (list_items == null)
			{
				// Capacity covers the search row plus one slot per unlock.
				list_items = new List<TasteProfileListItem>(UnlockCount + 1);
			}
			else
			{
				list_items.Clear();
			}

			list_items.Add(TasteProfileListItem.SearchView);

			// Example: UnlockCount 3 with a filler and 2 artists builds Search, Artist, Artist,
			// Placeholder, Filler; with 4 artists the last slot holds the fourth artist and no
			// filler is added.
			var list_count = requires_filler_item ? UnlockCount + 1 : UnlockCount;

			for (var i = 0; i < list_count; i++)
			{
				if (ArtistListItems != null && ArtistListItems.Count > i)
				{
					var item = new TasteProfileListItem
						{
							Type = TasteProfileListItemType.Artist,
							Item = ArtistListItems[i],
						};
					list_items.Add(item);
				}
				else
				{
					if (i == list_count - 1 && requires_filler_item)
					{
						list_items.Add(TasteProfileListItem.Filler);
					}
					else
					{
						list_items.Add(TasteProfileListItem.Placeholder);
					}
				}
			}

			NotifyDataSetChanged();
		}

		private PlaceholderView CreatePlaceholderView()
		{
			return new PlaceholderView(Context);
		}

		private void PopulatePlaceholderView(int index, PlaceholderView view)
		{
			// Labels a placeholder with its list position, which counts the search row, so the
			// first slot reads 1.
			view.Text = Convert.ToString(index);
		}

		public override int GetItemViewType(int position)
		{
			// The enum values 0 to 3 serve as view type ids, which Android requires to lie below
			// ViewTypeCount.
			return (int)this[position].Type;
		}

		public override int ViewTypeCount
		{
			// Counts the enum members, so adding a row type raises the count automatically.
			get { return Enum.GetNames(typeof(TasteProfileListItemType)).Length; }
		}

		public override int Count
		{
			get { return list_items.Count; }
		}

		public override TasteProfileListItem this[int index]
		{
			get { return list_items[index]; }
		}

		public override bool AreAllItemsEnabled()
		{
			// Must be false because placeholder rows are reported as disabled below.
			return false;
		}
	
		public override bool IsEnabled(int position)
		{
			return this[position].Type != TasteProfileListItemType.Placeholder;
		}

		public override View GetView (int position, View convertView, ViewGroup parent)
		{
			switch (this[position].Type)
			{
				case TasteProfileListItemType.Placeholder:
					{
						var placeholderView = convertView as PlaceholderView;
						if (placeholderView == null)
						{
							placeholderView = CreatePlaceholderView();
						}
						PopulatePlaceholderView(position, placeholderView);
						return placeholderView;
					}
				case TasteProfileListItemType.SearchView:
					// The same search container instance is returned every time, whatever
					// convertView holds.
					return SearchContainer;
				case TasteProfileListItemType.Filler:
					var fillerView = convertView as FillerView;
					if (fillerView == null)
					{
						// Height is fixed at construction, so a recycled filler keeps the height
						// it was created with.
						fillerView = new FillerView(Context, filler_item_height);
					}
					return fillerView;
				default:
					return base.GetView(position, convertView, parent);
			}
		}

		protected override ListItemPositionInfo UpdatePositionInfo(ListItemPositionInfo info)
		{
			if (info != null)
			{
				// Shifts the index down by one for the search row, so the first artist row, at
				// position 1, reports 0.
				info.PositionInList--;
				return info;
			}
			return base.UpdatePositionInfo(info);
		}

		protected override UnlockListItemView CreateView(int position, View.IOnClickListener activatedListener, 
			View.IOnClickListener actionActivatedListener)
		{
			return new UnlockListItemView(Context, activatedListener, actionActivatedListener);
		}

		protected override void PopulateView(TasteProfileListItem listItem, UnlockListItemView view)
		{
			// Item is filled only for Artist rows, and only the Artist branch of GetView hands
			// rows to the base adapter.
			view.SetImageUri(listItem.Item.IconUri);
			view.SetText(listItem.Item.PrimaryText, listItem.Item.SecondaryText, null);
		}

		private class PlaceholderView : LinearLayout
		{
			private TextView text_view;

			public PlaceholderView(Context context) 
				: base(context)	
			{
				var view = LayoutInflater.From(context).Inflate(Resource.Layout.grid_list_item, this, true);
				
				this.SetBackgroundResource(Resource.Color.white);

				text_view = this.FindViewById<TextView>(Resource.Id.toolbar_title);
			}


			public string Text
			{
				set
				{
					// The setter skips the update when the inflated layout has no view with this
					// id.
					if (text_view != null)
					{
						this.text_view.Text = value;
					}
				}
			}
		}

		private class FillerView : FrameLayout
		{
			public FillerView(Context context, int height)
				: base(context)
			{
				// Sets only a minimum height; the view has no content.
				SetMinimumHeight(height);
				SetBackgroundResource(Resource.Color.white);
			}
		}
	}
}
