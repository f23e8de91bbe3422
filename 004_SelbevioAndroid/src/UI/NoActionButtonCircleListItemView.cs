/*
 * Circle list row whose GetBadgeDrawable override returns null instead of a badge drawable. Every
 * constructor passes its arguments straight to the base class, and the overloads that take only a
 * context or attributes chain to the three-argument one with defStyle 0.
 */
using Android.Util;
using Android.Graphics.Drawables;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;


namespace Selbevio.Android.UI
{
    public class NoActionButtonCircleListItemView : CircleListItemView
    {
        public NoActionButtonCircleListItemView (Context context, int resource, IOnClickListener activated_listener = null, IOnClickListener action_activated_listener = null, bool setBackgroundResource = true) : base (context, resource, activated_listener, action_activated_listener, setBackgroundResource)
        {
        }
        public NoActionButtonCircleListItemView (Context context, IOnClickListener activated_listener, IOnClickListener action_activated_listener) : base (context, activated_listener, action_activated_listener)
        {
        }

        public NoActionButtonCircleListItemView (Context context, IAttributeSet attrs, int defStyle)
            : base (context, attrs, defStyle)
        {
        }

        public NoActionButtonCircleListItemView (Context context, IAttributeSet attrs)
            : this (context, attrs, 0)
        {
        }

        public NoActionButtonCircleListItemView (Context context)
            : this (context, null, 0)
        {
        }

        protected override CircleDrawable GetBadgeDrawable ()
        {
            return null;
        }
    }
}
