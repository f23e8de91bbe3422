/*
 * Builds a reusable list row from an inflated layout: SetupResources looks up the optional child
 * views by id once, and callers then fill them through setters. Most setters accept a layout that
 * lacks a given child, because a lookup that finds nothing leaves the field null and the shared
 * SetVisibility helpers skip nulls. SetSource derives the badge, the explicit or clean label and
 * availability from a Source, and availability also swaps the row background. UpdateIconForModel
 * loads the icon and can subscribe to a Source's property changes so the badge follows it while
 * the row shows that model. Clicks on the play or action button come back through this row's
 * OnClick and reach the action listener with the row as the view.
 */
using System;

using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;

using Syroza.Selbevio;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.UI;

namespace Selbevio.Android.UI
{
	public class ListItemView : LayoutView, IListViewItem, View.IOnClickListener
	{
		/// <summary>
		/// Child 0 holds the normal content and child 1 the live-event date icon; SetSource shows
		/// child 1 only for a live event with a null source.
		/// </summary>
		private ViewFlipper view_flipper;
		protected AsyncImageView image_view;
		protected TextView primary_textview;
		protected ExplicitCleanTextView explicit_textview;
		protected TextView unavailable_textview;
		protected TextView secondary_textview;
		protected TextView tertiary_textview;
		protected TextView index_view;
		protected ImageView station_icon_view;
		protected TextView badge_type_text_view;

		protected ImageView live_icon;
		protected TextView live_event_icon_primary_textview;
		protected TextView live_event_icon_secondary_textview;

		protected BadgeImageView action_button;
		protected BadgeImageView badge_view;
		protected FadeOnClickImageButton play_button;

		/// <summary>
		/// Receives OnClick with this row as the view, whichever of the play or action button was
		/// tapped.
		/// </summary>
		protected View.IOnClickListener action_activated_listener;
		protected bool is_header_view;
		/// <summary>
		/// The model whose PropertyChanged this row is subscribed to. It is set only for Source
		/// models when following sync changes was requested, and it is cleared at the start of
		/// every UpdateIconForModel call, so a reused row stops listening to the model it showed
		/// before.
		/// </summary>
		ObjectModel watched_model;

		/// <summary>
		/// Callers passing setBackgroundResource false keep whatever background the layout defines,
		/// as do automotive rows, styled for the car display. SetAvailable still replaces it later.
		/// </summary>
		public ListItemView(Context context, int resource, View.IOnClickListener activatedListener = null,
		                    View.IOnClickListener actionActivatedListener = null, bool setBackgroundResource = true,
		                    bool isHeader = false, bool automotive = false)
			: base(context, resource)
		{
			// Set first so that IsHeaderView is already right for any later SetAvailable call.
			is_header_view = isHeader;
			// Must run before the listener wiring below, because play_button and action_button are
			// only known after the lookup; a layout without them skips that wiring.
			SetupResources();
			UpdatePadding();

			if(setBackgroundResource && !automotive) this.SetBackgroundResource (BackgroundResourceId);

			if(activatedListener != null)
			{
				this.SetOnClickListener(activatedListener);
				// Taps on the row itself go straight to activatedListener.
				this.Clickable = this.Focusable = true;
			}
			if(actionActivatedListener != null)
			{
				action_activated_listener = actionActivatedListener;
				if(play_button != null)
				{
					play_button.Focusable = true;
					// The button's clicks go to this row's OnClick, which forwards them to the
					// action listener with the row as the view.
					play_button.SetOnClickListener(this);
				}
				if(action_button != null)
				{
					action_button.Focusable = true;
					action_button.SetOnClickListener(this);
				}
				// Long presses reach the action listener only if it also implements
				// IOnLongClickListener; otherwise the cast yields null.
				this.SetOnLongClickListener(actionActivatedListener as IOnLongClickListener);
			}
		}

		/// <summary>
		/// Uses the default list_item layout with the item background applied, as a non-header and
		/// non-automotive row.
		/// </summary>
		public ListItemView (Context context, View.IOnClickListener activatedListener = null, View.IOnClickListener actionActivatedListener = null)
			: this(context, Resource.Layout.list_item, activatedListener, actionActivatedListener)
		{
		}

		// default xml initializer
		public ListItemView (Context context, IAttributeSet attrs, int defStyle)
			: base(context, attrs, defStyle)
		{
			// The XML path always inflates the header layout, and it leaves padding and background
			// as they are, unlike the resource constructor.
			LayoutInflater.From(context).Inflate (HeaderLayoutId, this, true);
			SetupResources();

			var array = context.ObtainStyledAttributes(attrs, Resource.Styleable.ListItemView, defStyle, 0);
			is_header_view = array.GetBoolean(Resource.Styleable.ListItemView_isHeaderView, false);
			// The TypedArray goes back to the pool here and must not be read afterwards.
			array.Recycle();
		}

		public ListItemView (Context context, IAttributeSet attrs) : this(context, attrs, 0)  {}

		public Source Source { get; private set; }
		protected virtual int HeaderLayoutId { get { return Resource.Layout.list_header_item; } }
		protected virtual int HeaderBackgroundResource { get { return Resource.Drawable.list_header_bkg; } }
		protected virtual int BackgroundResourceId { get { return Resource.Drawable.list_item_bkg; } }
		protected virtual int UnavailableBackgroundResource { get { return Resource.Color.list_item_unavailable; } }
		protected virtual int ImagePlaceholderResource { get { return Resource.Drawable.placeholder_image_small; } }

		public AsyncImageView ImageView { get { return image_view; } }

		public event EventHandler PlayButtonClick;
		/// <summary>
		/// Raises the event with this row as sender rather than the button.
		/// </summary>
		void OnPlayButtonClick(object sender, EventArgs e)
		{
			var handler = PlayButtonClick;
			if (handler != null) handler (this, EventArgs.Empty);
		}

		public event EventHandler ImageClick
		{
			// Adding a handler makes the row and the image focusable. Removing any handler clears
			// that focus even if other handlers remain.
			add { if(image_view != null) { this.Focusable = image_view.Focusable = true; image_view.Click += value; } }
			remove { if(image_view != null) { this.Focusable = image_view.Focusable = false; image_view.Click -= value; } }
		}
		public event EventHandler ActionButtonClick
		{
			add { if(action_button != null) { action_button.Click += value; } }
			remove { if(action_button != null) { action_button.Click -= value; } }
		}
		/// <summary>
		/// These setters go through SetVisibility, so a child the layout lacks is ignored.
		/// </summary>
		public ViewStates ImageVisibility { set { SetVisibility(value, image_view); } }
		public ViewStates FlipperVisibility { set { SetVisibility(value, view_flipper); } }
		public ViewStates IndexVisibility { set { SetVisibility(value, index_view); } }
		public bool IsSingleLine { get; set; }
		/// <summary>
		/// True if the flag came from the constructor or the XML attribute, or if this view's Id
		/// equals the header layout id. SetAvailable uses it to pick the header background.
		/// </summary>
		public bool IsHeaderView { get { return Id == HeaderLayoutId || is_header_view; } }
		public bool SyncedOnly { get; set; }

		protected void SetupResources()
		{
			image_view = FindViewById<AsyncImageView> (Resource.Id.list_item_image_view);
			if(image_view != null)
			{
				// The fade_images boolean resource decides whether loaded images fade in.
				image_view.ShouldFadeImage = this.Resources.GetBoolean(Resource.Boolean.fade_images);
			}
			primary_textview = FindViewById<TextView> (Resource.Id.list_item_primary_textview);
			explicit_textview = FindViewById<ExplicitCleanTextView> (Resource.Id.list_item_explicit_textview);
			unavailable_textview = FindViewById<TextView> (Resource.Id.list_item_unavailable_textview);
			secondary_textview = FindViewById<TextView> (Resource.Id.list_item_secondary_textview);
			tertiary_textview = FindViewById<TextView> (Resource.Id.list_item_tertiary_textview);
			action_button = FindViewById<BadgeImageView> (Resource.Id.list_item_action_button);
			index_view = FindViewById<TextView> (Resource.Id.list_item_index_view);
			if(index_view != null)
			{
				// Index numbers are never cut off with an ellipsis.
				index_view.Ellipsize = null;
			}
			badge_view = FindViewById<BadgeImageView> (Resource.Id.list_item_badge_view);
			station_icon_view = FindViewById<ImageView> (Resource.Id.list_item_station_icon_view);
			play_button = FindViewById<FadeOnClickImageButton> (Resource.Id.list_item_play_button);
			badge_type_text_view = FindViewById<TextView> (Resource.Id.list_item_badge_type_text_view);
			view_flipper = FindViewById<ViewFlipper>(Resource.Id.list_item_view_flipper);

			if(view_flipper != null)
			{
				// These are searched only inside the flipper and stay null without one; SetSource
				// touches them only after checking view_flipper.
				live_event_icon_primary_textview = view_flipper.FindViewById<TextView>(Resource.Id.live_event_icon_primary_textview);
				live_event_icon_secondary_textview = view_flipper.FindViewById<TextView>(Resource.Id.live_event_icon_secondary_textview);
				live_icon = view_flipper.FindViewById<ImageView>(Resource.Id.live_event_icon);
			}
		}

		public virtual void SetImageUri(System.Uri uri)
		{
			// Negative layout sizes are MATCH_PARENT (-1) or WRAP_CONTENT (-2), so there is no
			// fixed pixel size to hand to the loader, and the image is hidden instead.
			if(image_view == null || image_view.LayoutParameters.Width < 0 || image_view.LayoutParameters.Height < 0)
			{
				SetVisibility (false, image_view);
				return;
			}

			SetVisibility (uri != null, image_view);
			// An equal URI skips the reload, so rebinding a row to the same item keeps its current
			// image.
			if(uri != null && image_view.Uri != uri)
			{
				// The placeholder is shown first so that a reused row does not show the previous
				// item's image while the new one loads.
				image_view.SetImageResource(ImagePlaceholderResource);
				image_view.LoadUriFromImageStore(uri, image_view.LayoutParameters.Width, image_view.LayoutParameters.Height);
			}
		}

		/// <summary>
		/// Shows the model's icon. With respond_to_sync_changes the badge follows the model's sync
		/// state while this row shows it; with tintWhenNoImage a model without icon shows the
		/// placeholder instead of no image.
		/// </summary>
		public void UpdateIconForModel (ObjectModel model, bool respond_to_sync_changes = false, bool tintWhenNoImage = false)
		{
			// Unsubscribes from the previous model before anything else, including on a null
			// model, so at most one model is watched at a time.
			if (watched_model != null) {
				watched_model.PropertyChanged -= OnWatchedModelChanged;
				watched_model = null;
			}

			if (model == null) {
				SetImageUri (null);
				return;
			}

			if (model.IconUri == null && tintWhenNoImage && image_view != null) {
				SetVisibility (true, image_view);
				image_view.SetImageResource (ImagePlaceholderResource);
			} else {
				SetImageUri (model.IconUri);
			}

			// Only Source models are watched, because the handler reads their badge state.
			if (respond_to_sync_changes && model is Source) {
				watched_model = model;
				model.PropertyChanged += OnWatchedModelChanged;
			}
		}

		void OnWatchedModelChanged (object sender, System.ComponentModel.PropertyChangedEventArgs args)
		{
			var source = sender as Source;
			// The sender check drops events from any model other than the one currently shown.
			if (source != null && source == watched_model) {
				// Passes a null context source, unlike SetSource, and reads SyncedOnly as it
				// stands when the event fires.
				SetBadgeIcon (source.GetBadgeState (null, SyncedOnly));
			}
		}

		public void SetBottomBorderVisible (bool visible)
		{
			// Layouts without a border view ignore the call.
			SetVisibility (visible, FindViewById<View> (Resource.Id.bottom_border));
		}

		public virtual void SetText (string primary, string secondary = null, string tertiary = null)
		{
			// A null or empty string hides its view, so SetText("Title") hides the secondary and
			// tertiary lines.
			SetTextViewState(primary_textview, primary);
			SetTextViewState(secondary_textview, secondary);
			SetTextViewState(tertiary_textview, tertiary);
		}

		public void SetPrimaryTextColor(Color color)
		{
			if(primary_textview != null)
			{
				primary_textview.SetTextColor(color);
			}
		}

		public void SetPrimaryTextColor(ColorStateList colors)
		{
			if(primary_textview != null)
			{
				primary_textview.SetTextColor(colors);
			}
		}

		public void SetSecondaryTextColor(Color color)
		{
			if(secondary_textview != null)
			{
				secondary_textview.SetTextColor(color);
			}
		}

		public void SetPlayable(bool playable)
		{
			if(play_button != null)
			{
				// The alpha is reset to a fixed 0.7 on each call.
				play_button.ButtonAlpha = 0.7f;
				// Removing before adding keeps a single handler across repeated calls, so
				// PlayButtonClick fires once per tap.
				play_button.Click -= OnPlayButtonClick;
				play_button.Click += OnPlayButtonClick;
				SetVisibility(playable, play_button);
				// Play and action buttons are shown one at a time, but only when the layout has a
				// play button; otherwise action_button stays as it is.
				SetVisibility (!playable, action_button);
			}
		}

		public void ShowExplicitLabel(bool show_explicit)
		{
			if(explicit_textview != null)
			{
				SetVisibility(show_explicit, explicit_textview);
				// The parent container is hidden as well, so its space also collapses.
				SetVisibility(show_explicit, (View)explicit_textview.Parent);
			}
		}

		public void SetSecondaryTextColor(ColorStateList colors)
		{
			if(secondary_textview != null)
			{
				secondary_textview.SetTextColor(colors);
			}
		}

		private void SetStyleForLiveEvent()
		{
			primary_textview.SetTextAppearance(Context, Resource.Style.LiveEventPrimaryTextView );
			secondary_textview.SetTextAppearance(Context, Resource.Style.LiveEventSecondaryTextView );
			live_event_icon_primary_textview.SetTextAppearance(Context, Resource.Style.ListItemLiveEventPrimaryTextView);
			live_event_icon_secondary_textview.SetTextAppearance(Context, Resource.Style.ListItemLiveEventSecondaryTextView);
			live_event_icon_primary_textview.SetIncludeFontPadding(false);
			live_event_icon_secondary_textview.SetIncludeFontPadding(false);

		}

		private void ResetStyleForLiveEvent()
		{
			// Restores the title styles on the main text views but only the font padding on the
			// icon views, whose text appearance stays as last set.
			primary_textview.SetTextAppearance(Context, Resource.Style.TitleItemPrimaryTextView );
			secondary_textview.SetTextAppearance(Context, Resource.Style.TitleItemSecondaryTextView );
			live_event_icon_primary_textview.SetIncludeFontPadding(true);
			live_event_icon_secondary_textview.SetIncludeFontPadding(true);
		}

		public void SetSource (Source source, Source context_source = null, bool isLiveEvent = false)
		{
			// Stored before the null check, so a null source also clears the property.
			Source = source;
			if(source == null)
			{
				// A null source resets the row to neutral: no badge, no explicit label, available,
				// and an empty index.
				SetBadgeIcon(SourceBadgeState.None);
				SetExplicitOrClean(ExplicitState.None);
				SetAvailable(true);
				SetIndex(-1);

				if (view_flipper != null)
				{
					if (isLiveEvent)
					{
						// A live event shows flipper child 1 with the live icon and the live-event
						// text styles.
						view_flipper.DisplayedChild = 1;
						live_icon.Visibility = ViewStates.Visible;
						SetStyleForLiveEvent ();
					} else 
					{
						ResetStyleForLiveEvent ();
						live_icon.Visibility = ViewStates.Gone;
						view_flipper.DisplayedChild = 0;
					}
				}
				return;
			} else if(view_flipper != null)
			{
				ResetStyleForLiveEvent ();
				live_icon.Visibility = ViewStates.Gone;
				view_flipper.DisplayedChild = 0;
			}

			SetBadgeIcon(source.GetBadgeState(context_source, SyncedOnly));

			var explicit_state = ExplicitState.None;
			// Explicit takes precedence over clean when both flags are set.
			if(source.IsExplicit) explicit_state = ExplicitState.Explicit;
			else if(source.IsClean) explicit_state = ExplicitState.Clean;
			SetExplicitOrClean(explicit_state);
			
			// Only tracks and albums are shown as unavailable when they cannot stream; every other
			// kind of source stays available.
			if((source is Track || source is Album)
				&& (source.CanStream == false))
			{
				SetAvailable(false);
			} else
			{
				SetAvailable (true);
			}
		}

		public void SetIndex(int index)
		{
			// A negative index becomes an empty string, which hides the index view; 0 and above
			// are shown as digits, e.g. 3 gives "3".
			SetIndex(index < 0 ? string.Empty : "" + index);
		}

		public void SetIndex(string index)
		{
			SetTextViewState(index_view, index);
		}

		public void SetScrollState(ScrollState state)
		{
			// Only the Fling state sets the flag; idle and touch scrolling both clear it.
			if(ImageView != null) ImageView.IsCurrentlyFlinging = (state == ScrollState.Fling);
		}

		public virtual void SetAvailable (bool isEnabled)
		{
			if(primary_textview != null) primary_textview.Enabled = isEnabled;
			if(secondary_textview != null) secondary_textview.Enabled = isEnabled;
			if(tertiary_textview != null) tertiary_textview.Enabled = isEnabled;
			if(explicit_textview != null) explicit_textview.Enabled = isEnabled;
			if(index_view != null) index_view.Enabled = isEnabled;

			// The unavailable label is visible only when the row is disabled.
			SetVisibility (!isEnabled, unavailable_textview);
			int background_id = IsHeaderView ? HeaderBackgroundResource : BackgroundResourceId;
			// A disabled row takes the unavailable color instead of the header or item background,
			// replacing any background the constructor left in place.
			this.SetBackgroundResource(isEnabled ? background_id : UnavailableBackgroundResource);
		}

		protected void SetVisibility (bool is_visible, params View[] views)
		{
			// False maps to Gone rather than Invisible, so hidden views take no space.
			var visibility = is_visible ? ViewStates.Visible : ViewStates.Gone;
			SetVisibility(visibility, views);
		}

		protected void SetVisibility (ViewStates visibility, params View[] views)
		{
			foreach (var view in views) 
			{
				if(view == null) continue;
				view.Visibility = visibility;
			}
		}

		private void SetTextViewState (TextView view, string text)
		{
			if(view == null) return;

			view.Text = text;
			// The text is assigned even when the view ends up hidden.
			SetVisibility (!string.IsNullOrEmpty(text), view);
		}

		public void SetStationIconVisible(bool visible)
		{
			if(station_icon_view != null)
			{
				var vis = visible ? ViewStates.Visible : ViewStates.Gone;
				station_icon_view.Visibility = vis;
			}
		}

		protected void ChangeAlpha(float alpha, params View[] views)
		{
			foreach(var view in views)
			{
				if(view != null)
				{
					view.ChangeAlpha(alpha);
				}
			}
		}

		public void SetExplicitOrClean (ExplicitState explicitState)
		{
			if(explicit_textview != null)
			{
				explicit_textview.ExplicitState = explicitState;
			}
		}

		public void ResetBadgeAnimationState ()
		{
			if(action_button != null)  action_button.ResetBadgeAnimationState();
			if(badge_view != null)  badge_view.ResetBadgeAnimationState();
		}

		public virtual void SetBadgeIcon (SourceBadgeState state)
		{
			if(action_button != null)  action_button.SetBadgeState(state);
			if(badge_view != null)  badge_view.SetBadgeState(state);
		}

		public virtual void SetLiveEventIconText(DateTime date)
		{
			// Live Event both list views
			live_event_icon_primary_textview.Text = date.Day.ToString();
			// "MMM" gives the abbreviated month name for the current culture, then uppercased,
			// e.g. March gives "MAR" in English; the day has no leading zero, e.g. 5.
			live_event_icon_secondary_textview.Text = date.ToString("MMM").ToUpper();
		}

		public virtual void SetWidth(int width)
		{
			// Replaces the layout params with a fixed width and a wrap-content height.
			LayoutParameters = new LinearLayout.LayoutParams (width, ViewGroup.LayoutParams.WrapContent);
		}

		protected virtual void UpdatePadding()
		{
			// The same medium padding goes on all four sides; subclasses can override it.
			var padding = this.Resources.GetDimensionPixelSize (Resource.Dimension.padding_medium);
			this.SetPadding(padding, padding, padding, padding);
		}

		#region IOnClickListener implementation

		/// <summary>
		/// The clicked button v is not passed on; the listener always receives this row.
		/// </summary>
		public void OnClick (View v)
		{
			if(action_activated_listener != null)
			{
				action_activated_listener.OnClick(this);
			}
		}

		#endregion
	}
}
