/*
 * Pages horizontally through up to three track artworks (previous, current, next), held in the
 * scroll view's first child container. The owner pushes track info through SetSingleTrackInfo or
 * SetMulitpleTrackInfo. The latter compares the new icon URIs with the last ones recorded, then
 * rebuilds every page, promotes the next page, fills in the next page, or steps back to the
 * previous one. Scrolling runs on a private Scroller advanced by posted animation frames, and a
 * global layout pass starts the scroll that puts the current page one side padding from the left
 * edge. On touch release and at the end of a fling, the drag distance decides whether the view
 * flings, swipes or snaps back. Completion callbacks report whether the current bitmap is shown,
 * and are held back until the scroll is done and no load is pending.
 */
using System;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Android.Content.Res;
using Android.Support.V4.View;
using Java.Lang;
using Syroza.Selbevio;
using Syroza.Selbevio.Local;
using Syroza.Selbevio.UI;
using Selbevio.Android.Extensions;
using Selbevio.Android.Util;
using Android.Animation;
using Android.Content;
using Android.Util;
using Syroza.Android.UI.Drawables;
using Object = Java.Lang.Object;


namespace Selbevio.Android.UI
{
	public class PlayerArtworkScrollView : HorizontalScrollView, ViewTreeObserver.IOnGlobalLayoutListener
	{
		const int MAX_ARTWORK_COUNT = 3;
		int player_side_padding;
		/// <summary>
		/// Static, so every instance and the nested holder share the size set by the last
		/// Initialize call; for example, a 1080 px portrait screen with 48 px padding gives 1080 -
		/// 96 = 984.
		/// </summary>
		static int artwork_size;
		int station_player_artwork_margin;
		/// <summary>
		/// Resolved on first use instead of in Initialize.
		/// </summary>
		Lazy<ViewGroup> artwork_container;


		public event EventHandler SwipeForward;
		public event EventHandler SwipeBackward;
		/// <summary>
		/// Set by ScheduleScroll, read once by OnGlobalLayout, and cleared when
		/// InternalComputeScroll finishes.
		/// </summary>
		bool needs_scroll;
		/// <summary>
		/// The owner's pending callback; OnAutoScrollCompleted calls it only once no artwork load
		/// is running, and a later ScheduleScroll replaces it.
		/// </summary>
		Action<bool> load_and_scroll_completed;
		/// <summary>
		/// Raises SwipeForward or SwipeBackward after the next auto scroll finishes.
		/// </summary>
		Action internal_scroll_completed;

		public event EventHandler NextArtworkClick;
		public event EventHandler PreviousArtworkClick;
		PlayerArtworkViewHolder prev_artwork_holder, next_artwork_holder, current_artwork_holder;

		bool swipe_forward_enabled, swipe_backward_enabled;
		bool is_loading_current_artwork;
		/// <summary>
		/// True while a touch gesture is under way; ScheduleScroll starts no auto scroll during
		/// that time.
		/// </summary>
		bool is_under_user_control;
		Scroller scroller;
		VelocityTracker velocity_tracker;

		public EventHandler CurrentTrackArtworkClick;
		public EventHandler<LongClickEventArgs> CurrentTrackArtworkLongClick;

		Uri last_previous_uri;
		Uri last_current_uri;
		Uri last_next_uri;
		/// <summary>
		/// The URI whose bitmap is shown in the current page, used to skip a reload of the same
		/// image.
		/// </summary>
		Uri last_loaded_uri;
		/// <summary>
		/// Applied to each holder created later, as well as to the existing ones.
		/// </summary>
		bool track_metadata_visible = true;

		public PlayerArtworkScrollView(Context context) : base (context)
		{
			Initialize();
		}

		public PlayerArtworkScrollView(Context context, IAttributeSet attrs) : this(context, attrs, 0)
		{}

		public PlayerArtworkScrollView(Context context, IAttributeSet attrs, int defStyle)
			: base(context, attrs, defStyle)
		{
			Initialize();
		}

		ViewGroup ArtworkContainer
		{
			get { return artwork_container.Value; }
		}

		public AsyncImageView CurrentTrackArtwork
		{
			get { return current_artwork_holder.Artwork; }
		}

		void Initialize()
		{
			// Gingerbread or lower keeps the Scroller's default interpolator; newer devices get
			// the ease-out PagingInterpolator.
			if (DeviceHelper.IsGingerbreadOrLower)
			{
				scroller = new Scroller(Context);
			}
			else
			{
				var interpolator = new PagingInterpolator();
				scroller = new Scroller(Context, interpolator);
			}
			artwork_container = new Lazy<ViewGroup>(() => (ViewGroup)GetChildAt(0));
			player_side_padding = Resources.GetDimensionPixelSize(Resource.Dimension.artwork_player_padding);
			station_player_artwork_margin = Resources.GetDimensionPixelSize(Resource.Dimension.artwork_player_station_padding);
			// In landscape a page takes half the width: a 1920 px screen with 48 px padding gives
			// 960 - 96 = 864.
			if (Resources.Configuration.Orientation == global::Android.Content.Res.Orientation.Landscape)
			{
				artwork_size = Resources.DisplayMetrics.WidthPixels / 2 - (player_side_padding * 2);
			}
			else
			{
				artwork_size = Resources.DisplayMetrics.WidthPixels - (player_side_padding * 2);
			}

			DescendantFocusability = DescendantFocusability.AfterDescendants;
			Focusable = true;
			FocusableInTouchMode = true;
			// Posted so that it runs after layout params exist; the view's height is made equal to
			// one square page.
			Post(() =>
			{
				if (LayoutParameters == null)
				{
					return;
				}
				((ViewGroup.MarginLayoutParams) LayoutParameters).Height = artwork_size;
			});
		}

		public void SetSwipeForwardEnabled(bool enabled)
		{
			swipe_forward_enabled = enabled;
		}

		public void SetSwipeBackwardEnabled(bool enabled)
		{
			swipe_backward_enabled = enabled;
		}


		public void SetSingleTrackInfo (TrackInfo current, Action<bool> completed)
		{
			// Single-track mode keeps only the current page: the side holders are dropped, and the
			// loop removes each child that is not the current root.
			next_artwork_holder = prev_artwork_holder = null;
			if (current_artwork_holder != null)
			{
				for (var i = 0; i < ArtworkContainer.ChildCount; i++)
				{
					if (ArtworkContainer.GetChildAt(i) != current_artwork_holder.Root) {
						ArtworkContainer.RemoveViewAt(i);
					}
				}
			}
			else
			{
				CreateCurrentTrackArtwork();
			}
			current_artwork_holder.TrackInfo = current;
			current_artwork_holder.SetMetadataContainerVisible(false, true);
			SetArtworkHolderMargins(current_artwork_holder, player_side_padding, player_side_padding);

			LoadCurrentTrackLargeIcon(current.IconUri, completed);
		}

		public void ClearLastUriInfo()
		{
			last_previous_uri = null;
			last_current_uri = null;
			last_next_uri = null;
		}

		/// <summary>
		/// True only when no load is pending, the image view holds a BitmapDrawable with a bitmap,
		/// and that image's Uri matches last_current_uri.
		/// </summary>
		bool IsCurrentArtworkLoaded
		{
			get
			{
				var has_bitmap = false;
				if (current_artwork_holder.Artwork.Drawable is BitmapDrawable)
				{
					var bitmap_drawable = (BitmapDrawable) current_artwork_holder.Artwork.Drawable;
					has_bitmap = bitmap_drawable.Bitmap != null;
				}

				return !is_loading_current_artwork && has_bitmap && current_artwork_holder.Artwork.Uri == last_current_uri;
			}
		}

		public void SetMulitpleTrackInfo (TrackInfo previous, TrackInfo current, TrackInfo next, Action<bool> completed)
		{
			// previous, current and next must be non-null. An unchanged triple returns at once,
			// without calling completed.
			if (last_previous_uri == previous.IconUri && last_current_uri == current.IconUri && last_next_uri == next.IconUri)
			{
				return;
			}

			// Worked cases with last (A,B,C): the new triple (B,C,D) sets swipe_back, and (X,A,B)
			// sets swipe_previous. With last (A,B,null), the new triple (A,B,D) sets
			// swipe_forward.
			var swipe_back = previous.IconUri == last_current_uri && current.IconUri == last_next_uri;
			var swipe_forward = last_previous_uri == previous.IconUri
			                    && current.IconUri == last_current_uri
			                    && last_next_uri == null
			                    && next.IconUri != null;
			var swipe_previous = current.IconUri == last_previous_uri && next.IconUri == last_current_uri;

			last_previous_uri = previous.IconUri;
			last_current_uri = current.IconUri;
			last_next_uri = next.IconUri;

			// With one page or none there is nothing to shift, so all pages are rebuilt.
			if (ArtworkContainer.ChildCount <= 1)
			{
				UpdateAllArtworks(previous, current, next, completed);
				return;
			}

			if (swipe_back)
			{
				UpdateNextToCurrent(current, next, completed);
				return;
			}

			if (swipe_forward)
			{
				// Only the next page is filled, in place; passing the same holder as old and new
				// unsubscribes and then resubscribes its click, so the handler is not doubled.
				UpdateArtworkHolder(ref next_artwork_holder, next_artwork_holder, NextArtworkClick, next);
				if (completed != null)
				{
					completed(IsCurrentArtworkLoaded);
				}
			}
			else if (swipe_previous)
			{
				// ScrollToPrevious leaves the left slot empty, so no previous uri is recorded: the
				// owner's next update with that previous is then not ignored, and fills the slot.
				last_previous_uri = null;
				ScrollToPrevious(completed, current);
			}
			else
			{
				UpdateAllArtworks(previous, current, next, completed);
			}
		}


		void UpdateAllArtworks(TrackInfo previous, TrackInfo current, TrackInfo next, Action<bool> completed)
		{
			// Pages are added left to right: previous, then current, then next. A missing side
			// page just gets no view.
			var has_previous = !previous.Equals(TrackInfo.Empty);
			var has_next = !next.Equals(TrackInfo.Empty);

			// Cleared because the current page is newly inflated, so LoadCurrentTrackLargeIcon
			// must fetch the image again.
			last_loaded_uri = null;
			ArtworkContainer.RemoveAllViews();
			if (has_previous)
			{
				UpdateArtworkHolder(ref prev_artwork_holder, CreateAndAddArtwork(), PreviousArtworkClick, previous);
			}
			else
			{
				UpdateArtworkHolder(ref prev_artwork_holder, null, PreviousArtworkClick, TrackInfo.Empty);
			}

			CreateCurrentTrackArtwork();
			current_artwork_holder.TrackInfo = current;
			current_artwork_holder.SetMetadataContainerVisible(false, true);

			if (DeviceHelper.IsLandscape)
			{
				SetArtworkHolderMargins(current_artwork_holder, player_side_padding, player_side_padding);
			}
			else
			{
				// In portrait, the current page sits flush left when there is no previous page,
				// and closer to its neighbour when one exists.
				var side_margin = has_previous
					? station_player_artwork_margin
					: player_side_padding;
				SetArtworkHolderMargins(current_artwork_holder, side_margin, station_player_artwork_margin);
			}

			if (has_next)
			{
				UpdateArtworkHolder(ref next_artwork_holder, CreateAndAddArtwork(), NextArtworkClick, next);
				SetArtworkHolderMargins(next_artwork_holder, 0, player_side_padding);
			}
			else
			{
				UpdateArtworkHolder(ref next_artwork_holder, null, NextArtworkClick, TrackInfo.Empty);
			}

			// The scroll gets no callback; completed is reported by the image load.
			ScheduleScroll(null);
			LoadCurrentTrackLargeIcon(current.IconUri, completed);
		}


		void UpdateNextToCurrent(TrackInfo current, TrackInfo newTrackInfo, Action<bool> completed)
		{
			// Appends a page for the new next. The former next page, just right of the old
			// current, becomes current, and the old current becomes previous. The container can
			// briefly hold four pages, and InternalComputeScroll trims the leftmost one once the
			// scroll ends.
			UpdateArtworkHolder(ref next_artwork_holder, CreateAndAddArtwork(), NextArtworkClick, newTrackInfo);
			SetArtworkHolderMargins(next_artwork_holder, 0, player_side_padding);
			SetArtworkHolderMargins(current_artwork_holder, 0, 0);

			var current_index = ArtworkContainer.IndexOfChild(current_artwork_holder.Root);
			var new_current = new PlayerArtworkViewHolder((ViewGroup)ArtworkContainer.GetChildAt(current_index + 1));

			prev_artwork_holder = current_artwork_holder;
			UpdateCurrentTrackArtwork(new_current, current);
			prev_artwork_holder.SetMetadataContainerVisible(true, true);

			var side_margin = DeviceHelper.IsLandscape ? player_side_padding : station_player_artwork_margin;
			SetArtworkHolderMargins(current_artwork_holder, side_margin, side_margin);

			// If the promoted page already shows the right bitmap, completion waits for the
			// scroll; otherwise the large icon load reports it.
			if (IsCurrentArtworkLoaded)
			{
				ScheduleScroll(completed);
			}
			else
			{
				ScheduleScroll(null);
				if (last_current_uri != null)
				{
					LoadCurrentTrackLargeIcon(last_current_uri, completed);
				}
				else if (completed != null)
				{
					completed(false);
				}
			}
		}


		void ScrollToPrevious(Action<bool> completed, TrackInfo trackInfo)
		{
			// With no previous page nothing moves, and only the load state is reported.
			if (prev_artwork_holder == null)
			{
				if (completed != null)
				{
					completed(IsCurrentArtworkLoaded);
				}
				return;
			}
			next_artwork_holder = current_artwork_holder;
			UpdateCurrentTrackArtwork(prev_artwork_holder, trackInfo);
			next_artwork_holder.SetMetadataContainerVisible(true, true);
			prev_artwork_holder = null;

			SetArtworkHolderMargins(current_artwork_holder, player_side_padding, 0);

			// Drops the rightmost page, the one that was next before this step.
			if (ArtworkContainer.ChildCount > 2)
			{
				ArtworkContainer.RemoveViewAt(ArtworkContainer.ChildCount - 1);
			}

			ScheduleScroll(completed);
		}


		void CreateCurrentTrackArtwork ()
		{
			DestroyCurrentTrackArtwork();
			current_artwork_holder = new PlayerArtworkViewHolder (
				(ViewGroup)View.Inflate (Context, Resource.Layout.list_item_track_artwork, null)
			);
			current_artwork_holder.SetMetadataContainerVisible(track_metadata_visible, false);
			ArtworkContainer.AddView (current_artwork_holder.Root);
			// The handler's value at this moment is subscribed, so assigning
			// CurrentTrackArtworkClick or CurrentTrackArtworkLongClick later does not reach pages
			// that already exist.
			current_artwork_holder.Root.LongClick += CurrentTrackArtworkLongClick;
			current_artwork_holder.Root.Click += CurrentTrackArtworkClick;
		}

		/// <summary>
		/// Clears the bitmap and detaches the handlers, but leaves the root in the container;
		/// callers remove views themselves.
		/// </summary>
		void DestroyCurrentTrackArtwork ()
		{
			if (current_artwork_holder == null) {
				return;
			}
			current_artwork_holder.Artwork.SetImageBitmap(null);
			current_artwork_holder.Root.LongClick -= CurrentTrackArtworkLongClick;
			current_artwork_holder.Root.Click -= CurrentTrackArtworkClick;
			current_artwork_holder = null;
		}

		/// <summary>
		/// Moves the current-artwork click handlers from the old current page to newArtwork,
		/// un-hides its track and fades its metadata out; it does nothing while no current page
		/// exists.
		/// </summary>
		void UpdateCurrentTrackArtwork(PlayerArtworkViewHolder newArtwork, TrackInfo trackInfo)
		{
			if (current_artwork_holder == null) {
				return;
			}
			current_artwork_holder.Root.LongClick -= CurrentTrackArtworkLongClick;
			current_artwork_holder.Root.Click -= CurrentTrackArtworkClick;
			newArtwork.Root.Click += CurrentTrackArtworkClick;
			newArtwork.Root.LongClick += CurrentTrackArtworkLongClick;
			current_artwork_holder = newArtwork;
			current_artwork_holder.TrackInfo = trackInfo;
			current_artwork_holder.TrackInfo.Hidden = false;
			current_artwork_holder.SetMetadataContainerVisible(false, true);
		}

		/// <summary>
		/// Moves clickHandler from the old holder to the new one and writes the new holder back
		/// into the referenced field. Null as newHolder clears that field. A hidden track gets no
		/// image or names, and an empty track gets names but no image.
		/// </summary>
		void UpdateArtworkHolder (ref PlayerArtworkViewHolder oldHolder, PlayerArtworkViewHolder newHolder, EventHandler clickHandler, TrackInfo trackInfo)
		{
			if (oldHolder != null)
			{
				oldHolder.Root.Click -= clickHandler;
			}
			if (newHolder != null)
			{
				newHolder.Root.Click += clickHandler;

				newHolder.TrackInfo = trackInfo;
				if (!trackInfo.Hidden)
				{
					if (!trackInfo.Equals(TrackInfo.Empty))
					{
						newHolder.Artwork.LoadUriFromImageStore(trackInfo.IconUri, artwork_size, artwork_size);
					}
					newHolder.SetTrackAndArtistNames(trackInfo.TrackName, trackInfo.ArtistName);
				}
			}
			oldHolder = newHolder;
		}

		void SetArtworkHolderMargins(PlayerArtworkViewHolder holder, int leftMargin, int rightMargin)
		{
			// The cast relies on the root having been added to the container, which supplies its
			// layout params.
			var lp = (ViewGroup.MarginLayoutParams)holder.Root.LayoutParameters;
			lp.LeftMargin = leftMargin;
			lp.RightMargin = rightMargin;
		}

		PlayerArtworkViewHolder CreateAndAddArtwork ()
		{
			var holder = new PlayerArtworkViewHolder ((ViewGroup) View.Inflate (Context, Resource.Layout.list_item_track_artwork, null));
			holder.SetMetadataContainerVisible(track_metadata_visible, false);
			ArtworkContainer.AddView (holder.Root);
			return holder;
		}

		void LoadCurrentTrackLargeIcon (Uri uri, Action<bool> completed)
		{
			// A repeat request for the image already loaded reports success at once, unless the
			// URI is null.
			if (last_loaded_uri == uri)
			{
				if (completed != null)
				{
					completed(uri != null);
				}
				return;
			}
			is_loading_current_artwork = true;
			current_artwork_holder.Artwork.SetImageResource(Resource.Drawable.chart_placeholder);
			Session.Images.Get(uri, artwork_size, artwork_size, (imgUri, bitmapDrawable, cancelled) =>
			{
				is_loading_current_artwork = false;
				// A cancelled or empty result, a reply for another URI, or a destroyed current
				// page reports false and leaves the placeholder; last_loaded_uri changes only on
				// success.
				if (cancelled || bitmapDrawable == null ||
					uri != imgUri || current_artwork_holder == null)
				{
					if (completed != null)
					{
						completed(false);
					}
					return;
				}
				current_artwork_holder.Artwork.SetImageDrawable(bitmapDrawable);
				last_loaded_uri = uri;

				if (completed != null)
				{
					completed(true);
				}
			});
		}

		public void SetCurrentTrackArtworkBadgeState(SourceBadgeState state)
		{
			if (current_artwork_holder != null)
			{
				current_artwork_holder.Badge.SetBadgeState(state);
			}
		}
		public void SetPrevTrackArtworkBadgeState(SourceBadgeState state)
		{
			if (prev_artwork_holder != null)
			{
				prev_artwork_holder.Badge.SetBadgeState(state);
			}
		}
		public void SetNextTrackArtworkBadgeState(SourceBadgeState state)
		{
			if (next_artwork_holder != null)
			{
				next_artwork_holder.Badge.SetBadgeState(state);
			}
		}

		public void SetTrackMetadataVisibility(bool visible)
		{
			track_metadata_visible = visible;
			if (current_artwork_holder != null)
			{
				current_artwork_holder.SetMetadataContainerVisible(visible, false);
			}
			if (prev_artwork_holder != null)
			{
				prev_artwork_holder.SetMetadataContainerVisible(visible, false);
			}
			if (next_artwork_holder != null)
			{
				next_artwork_holder.SetMetadataContainerVisible(visible, false);
			}
		}

		void PerformFling ()
		{
			// Velocity is in px per second. It is negated because a finger moving left scrolls the
			// content right.
			velocity_tracker.ComputeCurrentVelocity(1000);
			scroller.ForceFinished(true);
			// The fling is clamped between 0 and the current page's right edge minus twice the
			// padding.
			var right_end = current_artwork_holder.Root.Right - player_side_padding * 2;
			scroller.Fling(ScrollX, 0, (int)(-velocity_tracker.XVelocity), 0, 0, right_end, 0, 0);

			if (scroller.FinalX >= right_end)
			{
				var diff = System.Math.Abs(ScrollX - right_end);
				// When the fling reaches the end, its time is stretched by the remaining distance
				// over the speed: 300 px at 1500 px/s adds 200 ms.
				var extend = 1000 * (diff / System.Math.Abs(velocity_tracker.XVelocity));
				scroller.ExtendDuration((int)extend);
			}
			// The tracker is released here, and OnTouchEvent obtains a new one on the next event.
			velocity_tracker.Recycle();
			velocity_tracker.Dispose();
			velocity_tracker = null;

			ViewCompat.PostOnAnimation(this, new ActionRunnable(ComputeFling));
		}

		void VelocityScrollTo(int x)
		{
			// Runs over the system's medium animation time, and InternalComputeScroll drives the
			// frames.
			var scroll_duration = Resources.GetInteger(global::Android.Resource.Integer.ConfigMediumAnimTime);
			scroller.ForceFinished(true);
			scroller.StartScroll(ScrollX, 0, x - ScrollX, 0, scroll_duration);
			ViewCompat.PostOnAnimation(this, new ActionRunnable(InternalComputeScroll));
		}

		/// <summary>
		/// Outside a gesture, the scroll waits for the next global layout so that page positions
		/// are final. During a gesture, completed runs at once unless a load is pending.
		/// </summary>
		void ScheduleScroll(Action<bool> completed)
		{
			if (!is_under_user_control)
			{
				load_and_scroll_completed = completed;
				needs_scroll = true;
				ViewTreeObserver.AddOnGlobalLayoutListener(this);
			}
			else if (completed != null && !is_loading_current_artwork)
			{
				completed(IsCurrentArtworkLoaded);
			}
		}

		void OnAutoScrollCompleted()
		{
			// Held back while a load is pending, so the owner callback fires only once both the
			// scroll and the image are ready.
			if (load_and_scroll_completed != null && !is_loading_current_artwork)
			{
				load_and_scroll_completed(IsCurrentArtworkLoaded);
				load_and_scroll_completed = null;
			}

			if (internal_scroll_completed != null)
			{
				internal_scroll_completed();
				internal_scroll_completed = null;
			}
		}

		void OnFlingCompleted()
		{
			// Half a page: with 984 px artwork, a next page whose left edge is under 492 px from
			// the viewport's left counts as a forward swipe.
			var pivot = artwork_size / 2;
			// next_artwork_holder may be null here, because two children can be a previous and a
			// current page on the last track.
			if (next_artwork_holder != null && next_artwork_holder.Root.Left - ScrollX < pivot)
			{
				OnSwipeForward();
			} else if (prev_artwork_holder != null && prev_artwork_holder.Root.Right - ScrollX > pivot)
			{
				OnSwipeBackward();
			}
			else
			{
				VelocityScrollTo(current_artwork_holder.Root.Left - player_side_padding);
			}
		}

		void OnSwipeForward()
		{
			// Set before the enabled check, so the event also fires after the snap-back scroll.
			internal_scroll_completed = () =>
			{
				var handler = SwipeForward;
				if (handler != null)
				{
					handler (this, EventArgs.Empty);
				}
			};
			if (!swipe_forward_enabled)
			{
				VelocityScrollTo(current_artwork_holder.Root.Left - player_side_padding);
			} else
			{
				// Posted as (current, next, Empty). This matches the swipe_back case, which
				// promotes the next page and appends an empty one.
				Post(()
				=> SetMulitpleTrackInfo(current_artwork_holder.TrackInfo, next_artwork_holder.TrackInfo, TrackInfo.Empty, load_and_scroll_completed));
			}
		}

		void OnSwipeBackward()
		{
			internal_scroll_completed = () =>
			{
				var handler = SwipeBackward;
				if (handler != null)
				{
					handler (this, EventArgs.Empty);
				}
			};
			if (!swipe_backward_enabled)
			{
				VelocityScrollTo(current_artwork_holder.Root.Left - player_side_padding);
			} else
			{
				// The recorded URIs are left unchanged here. The owner's next call with (x,
				// previous, current) then matches swipe_previous, and since no previous page is
				// left it only reports completion.
				ScrollToPrevious(null, prev_artwork_holder.TrackInfo);
			}
		}


		public override bool OnTouchEvent (MotionEvent e)
		{
			velocity_tracker = velocity_tracker ?? VelocityTracker.Obtain();
			velocity_tracker.AddMovement(e);
			is_under_user_control = true;
			if (ArtworkContainer.ChildCount <= 1)
			{
				if (e.ActionMasked == MotionEventActions.Up ||
					e.ActionMasked == MotionEventActions.Cancel)
				{
					is_under_user_control = false;
				}
				return base.OnTouchEvent(e);
			}
			// The first Move records where the drag began; -1 means no drag start is recorded yet.
			if (e.ActionMasked == MotionEventActions.Move && scroll_start_x == -1)
			{
				scroll_start_x = ScrollX;
				return base.OnTouchEvent(e);
			}
			if (e.ActionMasked == MotionEventActions.Up ||
				e.ActionMasked == MotionEventActions.Cancel)
			{
				is_under_user_control = false;
				var delta = scroll_start_x - ScrollX;
				// Forward drags need an extra side padding past the middle: with 984 px artwork
				// and 48 px padding that is 540 px, against 492 px backward.
				var pivot = delta < 0 ? artwork_size / 2 + player_side_padding : artwork_size / 2;

				scroll_start_x = -1;

				if (delta < 0)
				{
					if (next_artwork_holder == null || next_artwork_holder.Root.Left - ScrollX > pivot)
					{
						PerformFling();
					}
					else
					{
						OnSwipeForward();
					}
				} else if (prev_artwork_holder != null && prev_artwork_holder.Root.Right - ScrollX < pivot)
				{
					PerformFling();
				} else if (prev_artwork_holder != null)
				{
					OnSwipeBackward();
				}
			}
			return false;
		}

		/// <summary>
		/// Left empty so that the base class runs no scroll animation of its own; content moves
		/// only through InternalComputeScroll and ComputeFling.
		/// </summary>
		public override void ComputeScroll ()
		{
		}

		int scroll_start_x = -1;

		void InternalComputeScroll()
		{
			var not_finished = scroller.ComputeScrollOffset();
			if (not_finished)
			{
				ViewCompat.PostOnAnimation(this, new ActionRunnable(() =>
				{
					ScrollTo(scroller.CurrX, 0);
					InternalComputeScroll();
				}));
			} else
			{
				needs_scroll = false;
				// A fourth page exists only after UpdateNextToCurrent. Dropping the leftmost page,
				// re-laying out at once, and moving back by artwork_size keeps the visible page in
				// place.
				if (ArtworkContainer.ChildCount > 3)
				{
					ArtworkContainer.RemoveViewAt(0);
					ArtworkContainer.Measure(MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified),
											 MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified));
					ArtworkContainer.Layout(ArtworkContainer.Left, ArtworkContainer.Top, ArtworkContainer.Right, ArtworkContainer.Bottom);
					ScrollTo(ScrollX - artwork_size, 0);
				}

				Post(OnAutoScrollCompleted);
			}
		}

		void ComputeFling()
		{
			var not_finished = scroller.ComputeScrollOffset();
			if (not_finished)
			{
				ViewCompat.PostOnAnimation(this, new ActionRunnable(()=> {
					ScrollTo(scroller.CurrX, 0);
					ComputeFling();
				}));
				return;
			}

			Post(OnFlingCompleted);
		}

		public void OnGlobalLayout()
		{
			// Removed first so that each ScheduleScroll leads to one scroll, which is measured
			// from the current page's laid-out position.
			ViewTreeObserver.SafeRemoveOnGlobalLayoutListener(this);
			if (needs_scroll)
			{
				VelocityScrollTo(current_artwork_holder.Root.Left - player_side_padding);
			}

		}

		class PagingInterpolator : Object, IInterpolator
		{
			public float GetInterpolation(float input)
			{
				// Computes (t - 1)^5 + 1, which starts fast and eases out: t = 0.5 gives 0.96875.
				input -= 1.0f;
				return (float)System.Math.Pow(input, 5) + 1.0f;
			}
		}

		class PlayerArtworkViewHolder
		{
			public ViewGroup Root;
			public AsyncImageView Artwork;
			public BadgeImageView Badge;
			TextView Title;
			TextView Subtitle;
			public TrackInfo TrackInfo;
			View artwork_shield;

			public PlayerArtworkViewHolder(ViewGroup root)
			{
				Root = root;
				Artwork = root.FindViewById<AsyncImageView>(Resource.Id.artwork);
				Title = root.FindViewById<TextView>(Resource.Id.title);
				Subtitle = root.FindViewById<TextView>(Resource.Id.subtitle);
				Badge = root.FindViewById<BadgeImageView>(Resource.Id.artwork_source_badge);
				var badge_width = root.Resources.GetDimensionPixelSize(Resource.Dimension.artwork_badge_size);
				var metadata_padding = root.Resources.GetDimensionPixelSize(Resource.Dimension.artwork_metadata_padding);
				// Metadata width is the page minus padding and two badge widths: 984 - 32 - 80 =
				// 872 for 16 px padding and a 40 px badge.
				var artwork_image_width = artwork_size - metadata_padding * 2;
				var metadata_max_width = artwork_image_width - badge_width * 2;
				Title.SetMaxWidth(metadata_max_width);
				Subtitle.SetMaxWidth(metadata_max_width);
				Artwork.LayoutParameters.Width = artwork_size;
				Artwork.LayoutParameters.Height = artwork_size;
				artwork_shield = root.FindViewById<View>(Resource.Id.artwork_shield);
				if (artwork_shield != null)
				{
					artwork_shield.LayoutParameters.Width = artwork_size;
				}
			}

			public void SetTrackAndArtistNames(string trackName, string artistName)
			{
				Subtitle.Text = artistName;
				Title.Text = trackName;
			}

			public void SetMetadataContainerVisible(bool visible, bool animated = false)
			{
				var alpha_value = visible ? 1f : 0f;
				// Without animation the alpha is set at once; otherwise each view fades from its
				// current alpha to the target.
				if (!animated)
				{
					artwork_shield.Alpha = alpha_value;
					Title.Alpha = alpha_value;
					Subtitle.Alpha = alpha_value;
					return;
				}
				ObjectAnimator.OfFloat(artwork_shield, "alpha", alpha_value).Start();
				ObjectAnimator.OfFloat(Title, "alpha", alpha_value).Start();
				ObjectAnimator.OfFloat(Subtitle, "alpha", alpha_value).Start();
			}
		}

		class ActionRunnable : Object, IRunnable
		{
			Action action;

			public ActionRunnable(Action action)
			{
				this.action = action;
			}

			public void Run()
			{
				if (action != null)
				{
					action();
				}
			}

			protected override void Dispose(bool disposing)
			{
				// Clears the action, so a runnable that runs after disposal does nothing.
				action = null;
				base.Dispose(disposing);
			}
		}
	}
}
