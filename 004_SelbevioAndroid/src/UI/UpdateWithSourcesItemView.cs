/*
 * Extends the update row with a horizontally scrolling strip of source cards for albums, tracks,
 * playlists and artists, each opening its source when tapped. A single card fills the available
 * width; once a second card is added, every card shrinks by a fixed offset and the strip gains
 * right padding, so part of the next card shows. PagingTouchListener snaps the scroll to the
 * nearest card when a touch ends, animating with an overshoot, and its began and ended events are
 * exposed here as SourcesBeganScrolling and SourcesEndedScrolling. ClearUpdate empties the strip
 * for reuse.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.Views.Animations;

using Syroza.Selbevio.Data;
using Syroza.Selbevio.Localization;
using System;

using Selbevio.Android.Util;
using Syroza.Selbevio.UI;

namespace Selbevio.Android.UI
{
    public class UpdateWithSourcesItemView : UpdateItemViewBase
    {
        LinearLayout sources_container;
        HorizontalScrollView scroll_view;

        /// <summary>
        /// Screen width minus the first child's horizontal padding: the width of a lone card.
        /// </summary>
        int max_source_width;
        int source_width_constant_offset; // int to avoid Dimension value not being constant error
        /// <summary>
        /// Amount each card shrinks once there are several: this view's horizontal padding plus the
        /// constant offset.
        /// </summary>
        int source_width_computed_offset;

        PagingTouchListener paging_touch_listener;

        public UpdateWithSourcesItemView (Context context, int resource) : base (context, resource)
        {
            sources_container = FindViewById<LinearLayout> (Resource.Id.sources_container);
            scroll_view = FindViewById<HorizontalScrollView> (Resource.Id.scroll_view);

            source_width_constant_offset = (int)Resources.GetDimension (Resource.Dimension.update_scroll_offset);
            // Example: a screen 1080 px wide and a first child with 20 px padding on each side
            // give 1040.
            max_source_width = Context.Resources.DisplayMetrics.WidthPixels - (GetChildAt (0).PaddingLeft + GetChildAt (0).PaddingRight);
            source_width_computed_offset = PaddingLeft + PaddingRight + source_width_constant_offset;

            // The listener's page width is max_source_width minus the computed offset, the same
            // width the cards get once there are several.
            paging_touch_listener = new PagingTouchListener (scroll_view, max_source_width, source_width_computed_offset);
            scroll_view.SetOnTouchListener (paging_touch_listener);
        }

        #region Events
        public event EventHandler SourcesBeganScrolling {
            add { paging_touch_listener.ScrollingBeganHandler += value; }
            remove { paging_touch_listener.ScrollingBeganHandler -= value; }
        }

        public event EventHandler SourcesEndedScrolling {
            add { paging_touch_listener.ScrollingEndedHandler += value; }
            remove { paging_touch_listener.ScrollingEndedHandler -= value; }
        }
        #endregion

        public void AddSource (Source source)
        {
            var source_view = new ListItemView (Context, new SourceClickedListener (source));
            source_view.SetImageUri (source.IconUri);
            source_view.SetSource (source, null, false);
            string primary = null;
            string secondary = null;

            // Artists get no secondary text, and any other source type gets neither line.
            if (source is Album) {
                var album = source as Album;
                primary = album.Name;
                secondary = album.ArtistName;
            } else if (source is Track) {
                var track = source as Track;
                primary = track.Name;
                secondary = track.ArtistName;
            } else if (source is Playlist) {
                var playlist = source as Playlist;
                primary = playlist.Name;
                secondary = SelbevioCatalog.GetPlaylistCreatorString (playlist);
            } else if (source is Artist) {
                var artist = source as Artist;
                primary = artist.Name;
            }
            source_view.SetText (primary, secondary, null);
            source_view.SetWidth (max_source_width);

            // need to set the width offsets on any existing children items
            if (sources_container.ChildCount > 0) {
                // The right padding leaves room at the end so the last card can scroll fully into
                // place.
                sources_container.SetPadding (0, 0, source_width_constant_offset, 0);
                for (int i = 0; i < sources_container.ChildCount; i++) {
                    ((ListItemView)sources_container.GetChildAt (i)).SetWidth (max_source_width - source_width_computed_offset);
                }
                source_view.SetWidth (max_source_width - source_width_computed_offset);
            }
            sources_container.AddView (source_view);
        }

        public override void ClearUpdate ()
        {
            // Clears the text, removes every card, drops the peek padding and scrolls back to the
            // start.
            base.ClearUpdate ();
            sources_container.RemoveAllViews ();
            sources_container.SetPadding (0, 0, 0, 0);
            scroll_view.ScrollTo (0, 0);
        }

        #region Touch handlers

        /// <summary>
        /// Advances and reverts source pages using a gesture-like scrolling movement
        /// </summary>
        class PagingTouchListener : Java.Lang.Object, View.IOnTouchListener
        {
            HorizontalScrollView scroll_view;
            LinearLayout items_container;
            /// <summary>
            /// Drives the snap animation; its overshoot interpolator carries the scroll a little
            /// past the target before it settles.
            /// </summary>
            Scroller scroller;
            Action scroll_view_action;

            int max_page_width;
            int page_offset;
            int current_page;

            public PagingTouchListener (HorizontalScrollView scroll_view, int max_page_width, int page_offset)
            {
                this.scroll_view = scroll_view;
                this.max_page_width = max_page_width;
                this.page_offset = page_offset;

                items_container = (LinearLayout)scroll_view.GetChildAt (0);
                scroller = new Scroller (scroll_view.Context, new OvershootInterpolator ());
                // Each run advances the scroller and applies its x position, posting itself again
                // until the animation ends.
                scroll_view_action = () => {
                    scroller.ComputeScrollOffset ();
                    scroll_view.ScrollTo (scroller.CurrX, 0);

                    // if not done, recall this action immediately
                    if (!scroller.IsFinished)
                        scroll_view.Post (scroll_view_action);
                };
            }

            public event EventHandler ScrollingBeganHandler;
            public event EventHandler ScrollingEndedHandler;

            bool View.IOnTouchListener.OnTouch (View v, MotionEvent e)
            {
                // cancel any other scroll
                scroller.ForceFinished (true);
                scroll_view.RemoveCallbacks (scroll_view_action);

                // snap to closest page, checking for move to the right
                if (e.Action == MotionEventActions.Up || e.Action == MotionEventActions.Cancel) {
                    int true_page_width = max_page_width - page_offset;
                    int true_start = items_container.PaddingLeft;
                    int true_end = items_container.Width - items_container.PaddingRight; // account for padding on each end
                    int last_page_start = true_end - true_page_width;

                    int original_scrollx = scroll_view.ScrollX;
                    // Adding half a page before dividing rounds to the nearest page. Example: page
                    // width 940, start 0, ScrollX 500 give (500 + 470) / 940 = 1, so the target is
                    // 940.
                    int scrollx_offset_for_closest_page = original_scrollx + (true_page_width / 2) - true_start;
                    current_page = (int)(scrollx_offset_for_closest_page / true_page_width);
                    int page_offset_px = (int)(current_page * true_page_width);
                    int new_page_start = true_start + page_offset_px;
                    // The target is clamped between the strip's start and the start of its last
                    // page.
                    int new_scroll_x = Math.Max (Math.Min (last_page_start, new_page_start), true_start); // in case it jumps past an end

                    // Animates from the current position to the target over 500 ms.
                    scroller.StartScroll (original_scrollx, 0, new_scroll_x - original_scrollx, 0, 500);
                    scroll_view.Post (scroll_view_action);

                    if (ScrollingEndedHandler != null)
                        ScrollingEndedHandler (this, null);

                    // Consuming the release keeps the scroll view from running its own fling over
                    // the snap.
                    return true;
                } else if (e.Action == MotionEventActions.Down && ScrollingBeganHandler != null) {
                    ScrollingBeganHandler (this, null);
                }
                // Other events return false, so the scroll view still follows the finger.
                return false;
            }
        }

        class SourceClickedListener : Java.Lang.Object, View.IOnClickListener
        {
            Source source;

            public SourceClickedListener (Source source)
            {
                this.source = source;
            }

            void View.IOnClickListener.OnClick (View v)
            {
                // Navigates to the source this listener was created with.
                NavigationManager.Navigate (source);
            }
        }

        #endregion
    }
}
