/*
 * Animates a view's layout height between a full height and zero, in either direction.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Views.Animations;

namespace Selbevio.Android.UI
{
    public class CollapseExpandAnimation : Animation
    {
        private View view;
        private int view_height;
        
        public CollapseExpandAnimation (View v, bool collapse = true, int targetHeight = 0)
        {
            view = v;
            // A targetHeight of zero or less falls back to the view's current Height, so expanding
            // a view that is now zero tall needs an explicit target.
            view_height = targetHeight > 0 ? targetHeight : view.Height;
            Collapsing = collapse;
            Duration = view.Resources.GetInteger (global::Android.Resource.Integer.ConfigMediumAnimTime);
        }

        public bool Collapsing
        {
            get;
            set;
        }

        protected override void ApplyTransformation(float interpolatedTime, Transformation t)
        {
            var layoutParams = view.LayoutParameters;
            // With view_height 200 at interpolatedTime 0.25, collapsing gives 150 and expanding
            // gives 50.
            layoutParams.Height = (int)(view_height * (Collapsing ? (1f - interpolatedTime) : interpolatedTime));
            view.LayoutParameters = layoutParams;
        }
        
        public override bool WillChangeBounds()
        {
            return true;
        }
    }
}
