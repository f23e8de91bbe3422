/*
 * A grid cell for SpotlightContentItem that loads its image only while it lies within the
 * horizontally scrolled parent's visible width, and shows a placeholder colour otherwise. The
 * parent reports its scroll offset and width through OnParentScrolled, and the check is repeated
 * after each layout with the last reported values.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Widget;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.UI.Presenters;

namespace Selbevio.Android.UI
{
    public class SpotlightContentGridItemView : GridListItemView 
    {
		bool is_image_set;
		Uri image_uri;
		int parent_scroll_x;
        public int ParentWidth;

        public SpotlightContentGridItemView(Context context, View.IOnClickListener activatedListener = null, View.IOnClickListener actionActivatedListener = null)
        	: base(context, activatedListener, actionActivatedListener)
        {
        }

		public void OnParentScrolled(int scrollX, int parentWidth) {
			if (parent_scroll_x != scrollX || ParentWidth != parentWidth) {
				parent_scroll_x = scrollX;
				ParentWidth = parentWidth;

                CheckShouldLoadImage (scrollX, parentWidth);
			}
		}

		void CheckShouldLoadImage (int scrollX, int parentWidth) {
            if (parentWidth == 0) {
                // lazy loading disabled
                is_image_set = true;
                SetImageUri (image_uri); // just load it, ImageUri will ignore if the same
                return;
            }

			// check should load view condition
			if (scrollX < (Left + MeasuredWidth) && Left - scrollX < parentWidth && !is_image_set) {
				is_image_set = true;

				if (image_uri != null) {
					SetImageUri (image_uri); // just load it, ImageUri will ignore if the same
				}
			}
			// check unload condition
			else if ((scrollX >= (Left + MeasuredWidth) && is_image_set) || (Left - scrollX >= parentWidth)) {
				is_image_set = false;
				ImageView.SetImageResource(Resource.Color.image_placeholder_color);
			}
		}

        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            base.OnLayout(changed, left, top, right, bottom);
            CheckShouldLoadImage(parent_scroll_x, ParentWidth);
        }
		
		public void SetItem (SpotlightContentItem item) {
			// A new ContentUri clears is_image_set so the next visibility check loads it; the same
			// uri keeps the current state.
			if (image_uri != item.ContentUri) {
				image_uri = item.ContentUri;
				is_image_set = false;
			}

            SetText(item.Primary, item.Secondary ?? " ", null);
            SetBadgeIcon(item.BadgeState);
			
			if (item.IsLiveRadio) {
				SetBadgeType (BadgeType.Live);
			} else {
				SetBadgeType (BadgeType.None);
			}
		}
    }
}
