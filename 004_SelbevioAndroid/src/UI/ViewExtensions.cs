/*
 * Extension helpers for Android views: starting animations with one-shot callbacks, setting alpha
 * and height across API levels, walking view trees to theme search widgets or update image views,
 * and answering measuring and margin queries. The blurred-background path is the largest.
 * SetBlurredBackground(Uri) finds a cached image or loads one, the drawable overload blurs it off
 * the main thread and caches the blur under a derived key, and SetCompletedBlurAsBackground
 * installs it on the main thread through SetBackgroundSelfDisposingDrawable. That last method
 * keeps the displayed flag of every SelfDisposingBitmapDrawable it reaches in step with what the
 * view shows, recursing into layered drawables.
 */
using System;
using System.Drawing;
using System.Linq;

using Android.Animation;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Views;
using Android.Views.Animations;
using Android.Views.InputMethods;
using Android.Widget;

using Hyena;

using Syroza.Android.UI.Drawables;
using Syroza.Selbevio;
using Syroza.Selbevio.Local;
using Syroza.Util;

using Selbevio.Android.Util;

namespace Selbevio.Android.UI
{
    public static class ViewExtensions
    {
        static string TAG = "ViewExtensions";

        /// <summary>
        /// Derives from Java.Lang.Object because a managed class must do so to implement a Java
        /// listener interface such as IAnimatorUpdateListener.
        /// </summary>
        class HeightAnimatorListener : Java.Lang.Object, ValueAnimator.IAnimatorUpdateListener
        {
            View view;
            int end_value;

            public HeightAnimatorListener (View view, int endValue)
            {
                this.view = view;
                this.end_value = endValue;
            }

            public void OnAnimationUpdate (ValueAnimator animation)
            {
                var lp = view.LayoutParameters;
                if (lp != null) {
                    // Each frame writes the animated integer into the height and then reassigns
                    // LayoutParameters, which makes the view lay itself out again at the new
                    // height.
                    lp.Height = (int)animation.AnimatedValue;
                    view.LayoutParameters = lp;
                }

                // The listener detaches itself once the animated value equals the target height,
                // for example when an animation from 0 to 200 reaches 200.
                if ((int)animation.AnimatedValue == end_value) {
                    animation.RemoveUpdateListener (this);
                }
            }
        }

        public static void RunAnimation (this View view, Animation animation,
            EventHandler<Animation.AnimationStartEventArgs> animationStart = null,
            EventHandler<Animation.AnimationRepeatEventArgs> animationRepeat = null,
            EventHandler<Animation.AnimationEndEventArgs> animationEnd = null)
        {

            // The animation is checked before the view, so a null animation is handled by this
            // check even when the view is also null.
            Conditions.CheckNotNull (animation, "Animation");
            // A null view logs the current stack trace and returns without starting anything or
            // attaching any handlers.
            if (view == null) {
                Log.Error (TAG, Environment.StackTrace);
                Log.Wtf (TAG, "RunAnimation called on null view.");
                return;
            }

            if (animationStart != null) {
                // The handler variable is declared first and assigned afterwards so the lambda can
                // refer to itself and unsubscribe. Each callback therefore runs at most once, and
                // the repeat callback fires only on the first repeat.
                EventHandler<Animation.AnimationStartEventArgs> startAction = null;
                startAction = new EventHandler<Animation.AnimationStartEventArgs> ((s, e) => {
                    animationStart (s, e);
                    animation.AnimationStart -= startAction;
                });
                animation.AnimationStart += startAction;
            }

            if (animationRepeat != null) {
                EventHandler<Animation.AnimationRepeatEventArgs> repeatAction = null;
                repeatAction = new EventHandler<Animation.AnimationRepeatEventArgs> ((s, e) => {
                    animationRepeat (s, e);
                    animation.AnimationRepeat -= repeatAction;
                });
                animation.AnimationRepeat += repeatAction;
            }

            if (animationEnd != null) {
                EventHandler<Animation.AnimationEndEventArgs> endAction = null;
                endAction = new EventHandler<Animation.AnimationEndEventArgs> ((s, e) => {
                    animationEnd (s, e);
                    animation.AnimationEnd -= endAction;
                });
                animation.AnimationEnd += endAction;
            }

            view.StartAnimation (animation);
        }

        public static void ChangeAlpha (this View view, float alpha)
        {
            // API level 11 introduced View.Alpha.
            if ((int)global::Android.OS.Build.VERSION.SdkInt >= 11) {
                view.Alpha = alpha;
            } else {
                // Older versions get a zero-length animation from alpha to the same alpha.
                // FillAfter keeps that transparency in place after the animation finishes.
                var alphaAnimation = new AlphaAnimation (alpha, alpha);
                alphaAnimation.Duration = 0;
                alphaAnimation.FillAfter = true;
                view.StartAnimation (alphaAnimation);
            }
        }

        public static void SetBlurredBackground (this View view, Uri uri, bool animated)
        {
            var size = view.Resources.GetDimensionPixelSize (Resource.Dimension.now_playing_large_artwork_max_size);

            // The cached image is used only if it exists and belongs to the requested uri, which
            // discards a callback that answers a different request.
            Session.Images.GetCachedImage (uri, size, (cached_uri, cached_drawable, cancelled) => {
                if (cached_drawable != null && cached_uri == uri) {
                    view.SetBlurredBackground (cached_drawable, animated, false);
                } else {
                    var session = Session.Implementation as Selbevio.Android.AndroidSession;
                    // On a cache miss the image is loaded at the largest offline store image size,
                    // in place of the artwork size computed above.
                    size = session.OfflineStoreImageSizes.Max ();

                    Session.Images.Get (uri, size, size, (loaded_uri, result, cc) => {
                        if (uri == loaded_uri && result != null) {
                            view.SetBlurredBackground (result, animated, false);
                        }

                        result.TypeCheckedSetIsDisplayed (false);
                    });
                }
            });
        }

        public static void SetBlurredBackground (this View view, SelfDisposingBitmapDrawable bitmapDrawable, bool animated, bool compositeProminentColor = false)
        {
            // The blurred copy is cached under the source drawable's cache key with only its
            // scheme swapped to selbevio-blurred, so the blur and the source never share an entry.
            var blurCacheKey = new UriBuilder (bitmapDrawable.InCacheKey) { Scheme = "selbevio-blurred" };
            var possiblePreprocessed = ((Images)Session.Images).GetFromMemoryCache (blurCacheKey.Uri);

            if (possiblePreprocessed != null) {
                SetCompletedBlurAsBackground (view, possiblePreprocessed, animated);
                return;
            }

            // The size is read here, on the calling thread, before the work moves off the main
            // thread.
            System.Drawing.Size blurSize = new System.Drawing.Size (view.Width, view.Height);

            Hyena.ThreadAssist.InvokeOffMainThread (() => {
                System.Drawing.Color prominentColor = System.Drawing.Color.Black;
                var blur = bitmapDrawable.Bitmap.GetWestinghouseBlur (blurSize, out prominentColor, compositeProminentColor);

                if (blur == null) {
                    // A mutable default artwork bitmap is decoded when blurring yields nothing. It
                    // has to be mutable because the Canvas below may draw on it.
                    blur = BitmapFactory.DecodeResource (view.Resources, Resource.Drawable.playerart_default, new BitmapFactory.Options { InMutable = true });
                }

                SelfDisposingBitmapDrawable finalDrawable = new SelfDisposingBitmapDrawable (view.Resources, blur);
                global::Android.Graphics.Color darkFilter = view.Resources.GetColor (Resource.Color.black_42pct);

                ((Images)Session.Images).AddToMemoryCache (blurCacheKey.Uri, finalDrawable);
                // The drawable is cached first and tinted afterwards, so the cached entry carries
                // the same darkening filter.
                finalDrawable.SetColorFilter (darkFilter, PorterDuff.Mode.Darken);

                if (compositeProminentColor) {
                    // An alpha of 179 out of 255 gives about 70 percent opacity. The colour is
                    // drawn straight onto the blur bitmap, which the cached drawable also wraps.
                    global::Android.Graphics.Color translucentColor = new global::Android.Graphics.Color (prominentColor.R, prominentColor.G, prominentColor.B, 179);
                    Canvas c = new Canvas (blur);
                    c.DrawColor (translucentColor);
                }

                // The background may only be changed on the main thread, so the finished drawable
                // is posted back there.
                ThreadAssist.ProxyToMain (() => {
                    SetCompletedBlurAsBackground (view, finalDrawable, animated);
                });
            });
        }

        private static void SetCompletedBlurAsBackground (View view, SelfDisposingBitmapDrawable blurredDrawable, bool animated)
        {
            if (view == null) {
                return;
            }

            // The cross-fade needs an existing background to fade from. Without one, or when not
            // animated, the blur is set directly.
            if (animated && view.Background != null) {
                Drawable[] layers = new[] { view.Background, blurredDrawable };
                TransitionDrawable transition = new TransitionDrawable (layers) { CrossFadeEnabled = true };

                // TransitionDrawable is a LayerDrawable. The old background is first marked not
                // displayed as view.Background and then marked displayed again as layer 0 of the
                // transition.
                view.SetBackgroundSelfDisposingDrawable (transition);

                transition.StartTransition (view.Resources.GetInteger (global::Android.Resource.Integer.ConfigShortAnimTime));
            } else {
                view.SetBackgroundSelfDisposingDrawable (blurredDrawable);
            }
        }

        public static void SetBackgroundSelfDisposingDrawable (this View view, Drawable drawable)
        {
            // The old background is cleared before the new one is marked, so a drawable that is
            // both old and new ends up marked as displayed.
            UpdateDrawableDisplayedState (view.Background, false);
            view.SafeSetBackground (drawable);
            UpdateDrawableDisplayedState (drawable, true);
        }

        private static void UpdateDrawableDisplayedState (Drawable drawable, bool isDisplayed)
        {
            // A null drawable fails both type tests and is ignored, as are all drawable types
            // other than these two.
            if (drawable is SelfDisposingBitmapDrawable) {
                ((SelfDisposingBitmapDrawable)drawable).SetIsDisplayed (isDisplayed);
            } else if (drawable is LayerDrawable) {
                var layeredDrawable = (LayerDrawable)drawable;
                for (int i = 0; i < layeredDrawable.NumberOfLayers; i++) {
                    UpdateDrawableDisplayedState (layeredDrawable.GetDrawable (i), isDisplayed);
                }
            }
        }

        public static void SafeSetBackground (this View view, Drawable drawable)
        {
            // JellyBean and later assign the Background property, and earlier versions use
            // SetBackgroundDrawable.
            if (DeviceHelper.IsJellyBeanOrHigher) {
                view.Background = drawable;
            } else {
                view.SetBackgroundDrawable (drawable);
            }
        }

        public static void SetBoolAsViewState (this View view, bool visible, ViewStates nonVisibleState = ViewStates.Invisible)
        {
            // False maps to nonVisibleState, which defaults to Invisible and keeps the view's
            // space. Pass Gone to collapse it.
            view.Visibility = visible ? ViewStates.Visible : nonVisibleState;
        }

        public static Bitmap GetBitmapFromView (this View v, Bitmap reuseBitmap)
        {
            // The passed bitmap is reused only when its width and height both match the view
            // exactly; otherwise a new ARGB_8888 bitmap is created. The view must have a non-zero
            // size, because CreateBitmap rejects zero dimensions.
            reuseBitmap = reuseBitmap != null && reuseBitmap.Height == v.Height && reuseBitmap.Width == v.Width ? reuseBitmap : Bitmap.CreateBitmap (v.Width, v.Height, Bitmap.Config.Argb8888);
            var canvas = new Canvas (reuseBitmap);
            v.Draw (canvas);
            return reuseBitmap;
        }

        public static void TryDismissKeyboard (this View view)
        {
            InputMethodManager imm = (InputMethodManager)view.Context.GetSystemService (Context.InputMethodService);
            // The keyboard is hidden for the window the view is attached to, which is identified
            // by its window token.
            imm.HideSoftInputFromWindow (view.WindowToken, HideSoftInputFlags.None);
        }

        public static void ForceThemeSearchView (this View view,
                                                GravityFlags textGravity = GravityFlags.Left | GravityFlags.CenterVertical,
                                                int textColorResId = global::Android.Resource.Color.PrimaryTextLight,
                                                int hintTextColorResId = 0,
                                                int magIconResId = Resource.Drawable.ic_action_search,
                                                int closeIconResId = Resource.Drawable.ic_action_remove_file,
                                                int searchPlateDrawableResId = Resource.Drawable.search_plate_bg,
                                                int index = 0)
        {
            // The method walks the view tree depth first and themes children by the resource entry
            // names of their ids.
            var viewGroup = view is ViewGroup ? view as ViewGroup : null;

            // ViewGroups are tested first, so a container only has its search plate background set
            // and is never themed as text or an icon.
            if (viewGroup != null) { //ViewGroup

                // Grab search plate
                if (view.Id > 0 && viewGroup.Context.Resources.GetResourceName (view.Id).Contains ("id/search_plate")) {
                    view.SetBackgroundResource (searchPlateDrawableResId);
                }

                for (var i = 0; i < viewGroup.ChildCount; i++) {
                    var child = viewGroup.GetChildAt (i);
                    ForceThemeSearchView (child, textGravity, textColorResId, hintTextColorResId, magIconResId, closeIconResId, searchPlateDrawableResId, i);
                }
            } else if (view is TextView) { // TextView

                var tv = view as TextView;
                tv.SetTextColor (view.Context.Resources.GetColor (textColorResId));
                tv.Gravity = textGravity;

                // Zero means no hint colour was requested, and in that case the current hint
                // colour stays.
                if (hintTextColorResId != 0) {
                    tv.SetHintTextColor (view.Context.Resources.GetColor (hintTextColorResId));
                }

                // The text size is applied in raw pixels from the mini player text dimension,
                // whatever size the caller's theme uses.
                tv.SetTextSize (global::Android.Util.ComplexUnitType.Px, view.Context.Resources.GetDimensionPixelSize (Resource.Dimension.mini_player_text_size));
            } else if (view is ImageView && view.Id > 0 && view.Context.Resources.GetResourceName (view.Id).Contains ("id/search_mag_icon")) {
                // Fix some spacing issues
                var imageViewLp = view.LayoutParameters as ViewGroup.MarginLayoutParams;
                // The left margin of the magnifier icon is zeroed, and the changed params are
                // assigned back so the layout picks them up.
                imageViewLp.LeftMargin = 0;
                view.LayoutParameters = imageViewLp;

                (view as ImageView).SetImageResource (magIconResId);
            } else if (view is ImageView && view.Id > 0 && view.Context.Resources.GetResourceName (view.Id).Contains ("id/search_close_btn")) {
                (view as ImageView).SetImageResource (closeIconResId);
            }
        }

        public static void AnimateHeight (this View view, int fromHeight, int toHeight, int duration)
        {
            // ValueAnimator needs API level 11, so on older devices the height is left unchanged.
            if (DeviceHelper.IsGingerbreadOrLower) {
                return;
            }
            ValueAnimator animator = ValueAnimator.OfInt (fromHeight, toHeight);
            animator.AddUpdateListener (new HeightAnimatorListener (view, toHeight));
            animator.SetDuration (duration);
            animator.Start ();
        }

        public static void MeasureSelf (this View view,
                                       MeasureSpecMode widthMode = MeasureSpecMode.Unspecified,
                                       MeasureSpecMode heightMode = MeasureSpecMode.Unspecified,
                                       int width = ViewGroup.LayoutParams.MatchParent,
                                       int height = ViewGroup.LayoutParams.WrapContent)
        {
            // Each spec packs the given size together with its mode. The results can be read from
            // MeasuredWidth and MeasuredHeight afterwards.
            var widthMeasureSpec = View.MeasureSpec.MakeMeasureSpec (width, widthMode);
            var heightMeasureSpec = View.MeasureSpec.MakeMeasureSpec (height, heightMode);
            view.Measure (widthMeasureSpec, heightMeasureSpec);
        }

        public static int GetTopMargin (this View view)
        {
            // Zero is returned when the params are null or are not margin params.
            if (view.LayoutParameters is ViewGroup.MarginLayoutParams) {
                return ((ViewGroup.MarginLayoutParams)view.LayoutParameters).TopMargin;
            }
            return 0;
        }

        public static int GetBottomMargin (this View view)
        {
            if (view.LayoutParameters is ViewGroup.MarginLayoutParams) {
                return ((ViewGroup.MarginLayoutParams)view.LayoutParameters).BottomMargin;
            }
            return 0;
        }

        public static int GetTextViewMeasuredHeightOrTextSize (this TextView textView)
        {
            if (textView.MeasuredHeight > 0) {
                return textView.MeasuredHeight;
            }
            // Before the first measure pass, TextSize in pixels is returned truncated, for example
            // 14.7 becomes 14.
            return (int)textView.TextSize;
        }

        public static void RemoveFromParent (this View view)
        {
            // A detached view, or one whose parent is not a ViewGroup, is left as it is.
            if (view.Parent is ViewGroup) {
                ((ViewGroup)view.Parent).RemoveView (view);
            }
        }

        public static void KeepImageUri (this View view, bool keepImageUri)
        {
            // An AsyncImageView ends the walk at that branch, so views inside it are not visited.
            // Other containers pass the flag to every child recursively.
            var iView = view as Selbevio.Android.UI.AsyncImageView;
            if (iView != null) {
                iView.KeepImageUri = keepImageUri;
                return;
            }

            var group = view as ViewGroup;
            if (group != null) {
                for (int i = 0; i < group.ChildCount; i++) {
                    var child = group.GetChildAt (i);
                    KeepImageUri (child, keepImageUri);
                }
            }
        }

        public static void DetachAllAsyncImageViews (this View view)
        {
            // The walk is depth first like KeepImageUri: each AsyncImageView reached is detached
            // and its subtree is not entered.
            var iView = view as Selbevio.Android.UI.AsyncImageView;
            if (iView != null) {
                iView.Detach ();
                return;
            }

            var group = view as ViewGroup;
            if (group != null) {
                for (int i = 0; i < group.ChildCount; i++) {
                    var child = group.GetChildAt (i);
                    DetachAllAsyncImageViews (child);
                }
            }
        }
    }
}
