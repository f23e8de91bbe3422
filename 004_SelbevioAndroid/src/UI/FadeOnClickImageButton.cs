/*
 * An image button that dims itself to ButtonAlpha while a finger is down and goes back to full
 * opacity when the touch ends or is cancelled, while the base class still handles clicks.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Selbevio.Android.UI
{
    public class FadeOnClickImageButton : ImageButton
    {
        /// <summary>
        /// Opacity used during a press, from 0 (invisible) to 1 (unchanged); it can be changed per
        /// instance.
        /// </summary>
        public float ButtonAlpha = 0.4f;

        public FadeOnClickImageButton(Context context) : base(context)
        {
        }

        public FadeOnClickImageButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public FadeOnClickImageButton(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        public override bool OnTouchEvent (MotionEvent e)
        {
            switch (e.ActionMasked) {
                case MotionEventActions.Down:
                    Alpha = ButtonAlpha;
                    break;
                case MotionEventActions.Up:
                case MotionEventActions.Cancel:
                    Alpha = 1;
                    break;
            }

            // The fade is only visual; the base result still decides clicks and whether the event
            // was consumed.
            return base.OnTouchEvent (e);
        }
    }
}
