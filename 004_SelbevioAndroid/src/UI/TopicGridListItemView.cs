/*
 * Grid item view for topics, with a two-line primary text and a headline drawn over the image. On
 * first use, SetTextOverlay creates a centered white TextView on an opaque_black background inside
 * corner_image_frame. On every call it sizes that view to a square no bigger than
 * DeviceHelper.MaxGridImageSize, centers it with equal margins and sets its text.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Widget;
using Selbevio.Android.Util;

namespace Selbevio.Android.UI
{
    public class TopicGridListItemView : GridListItemView
    {
        private TextView headline_text_view;
        
        public TopicGridListItemView (Context context, int resource, View.IOnClickListener activated_listener, View.IOnClickListener action_activated_listener) : base(context, resource, activated_listener, action_activated_listener)
        {
            // Each constructor path reaches Initialize exactly once: the code-created ones through
            // this constructor, the attribute ones through the defStyle constructor.
            Initialize();
        }

        public TopicGridListItemView (Context context, View.IOnClickListener activated_listener = null, View.IOnClickListener action_activated_listener = null) : this(context, Resource.Layout.grid_item_view_topic, activated_listener, action_activated_listener)
        {
        }

        public TopicGridListItemView (Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {
        }
        
        public TopicGridListItemView (Context context, IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle)
        {
            Initialize();
        }

        private void Initialize()
        {
            if (ImageView != null)
            {
                ImageView.ShouldFadeImage = false;
            }
            
            primary_textview.SetSingleLine(false);
            primary_textview.SetLines(2);
        }

        public void SetTextOverlay(string text)
        {
            if (headline_text_view == null)
            {
                headline_text_view = new TextView(Context);
                headline_text_view.SetBackgroundResource(Resource.Color.opaque_black);
                headline_text_view.SetTextColor(Color.White);
                headline_text_view.Gravity = GravityFlags.Center;
                headline_text_view.SetTextSize(ComplexUnitType.Px, Resources.GetDimension(Resource.Dimension.textsize_extra_large));
                var frameLayout = FindViewById<FrameLayout>(Resource.Id.corner_image_frame);
                frameLayout.AddView(headline_text_view);
            }

            // The existing layout parameters are reused and assigned again on each call, so a cell
            // whose computed image size has changed picks up the new size.
            headline_text_view.LayoutParameters = GetLayoutParameters(headline_text_view.LayoutParameters as ViewGroup.MarginLayoutParams);
            headline_text_view.Text = text;
        }

        private ViewGroup.MarginLayoutParams GetLayoutParameters (ViewGroup.MarginLayoutParams layout_parameters)
        {
            int imageSize = Math.Min(ComputedImageSize, DeviceHelper.MaxGridImageSize);
            
            if (layout_parameters == null)
            {
                layout_parameters = new ViewGroup.MarginLayoutParams (imageSize, imageSize);
            }
            else
            {
                layout_parameters.Height = imageSize;
                layout_parameters.Width = imageSize;
            }
            
            // With ComputedImageSize 400 and a maximum of 300, the overlay is 300 square with a
            // margin of 50 on each side; an odd difference rounds down, and a computed size within
            // the maximum gives margin 0.
            int margin = (ComputedImageSize - imageSize) / 2;
            layout_parameters.SetMargins (margin, margin, margin, margin);
            
            return layout_parameters;
        }
    }
}
