/*
 * An ImageView that loads bitmaps asynchronously through Session.Images, either from a raw web URI
 * or from the image store at a requested size, and cancels any pending request before it starts a
 * new one. The completion callbacks drop results that were cancelled, empty or (for store loads)
 * no longer match image_uri; otherwise they set the drawable and raise ImageLoaded on the main
 * thread. SetImageDrawable can wrap the new drawable in a TransitionDrawable that fades from the
 * previous image, and in a LayerDrawable with an overlay resource on top. It also reports
 * displayed/not-displayed state to every SelfDisposingBitmapDrawable inside. On detach the bitmap
 * is released, and the kept URI and size let OnAttachedToWindow request it again. Focusable
 * instances tint the image while touched or focused.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Android.Views;
using Android.OS;

using Hyena;

using Syroza.Selbevio;
using Syroza.Selbevio.UI;
using Syroza.Selbevio.Local;
using Syroza.Android.UI.Drawables;

using Util;

using Log = Hyena.Log;

namespace Selbevio.Android.UI
{
    public class AsyncImageView : ImageView
    {
        const string TAG = "AsyncImageView";

        /// <summary>
        /// URI of the image-store load currently expected; OnSourceUriLoaded discards any result
        /// whose URI differs, and a non-null value triggers a reload on reattach.
        /// </summary>
        Uri image_uri;

        /// <summary>
        /// Requested size, remembered so OnAttachedToWindow can repeat the same store request.
        /// </summary>
        int width;
        int height;
        bool is_fixed_size;
        bool force_square;
        bool should_fade_image;
        bool cross_fade_image;

        /// <summary>
        /// 0 means no overlay; otherwise a drawable resource id layered above every non-null image.
        /// </summary>
        int overlayResource;

        /// <summary>
        /// Handle of the pending load, cancelled before a different load replaces it.
        /// </summary>
        ICancelable image_request;

        /// <summary>
        /// Chooses the short instead of the medium fade duration; reset to false on detach.
        /// </summary>
        public bool IsCurrentlyFlinging;

        public AsyncImageView (Context context) : base (context)
        {
            // Views created from code read no styled attributes, so every flag keeps its false/0
            // default.
            is_fixed_size = should_fade_image = false;
        }

        public AsyncImageView (Context context, IAttributeSet attrs) : this (context, attrs, 0)
        {
        }

        public AsyncImageView (Context context, IAttributeSet attrs, int defStyle) :
            base (context, attrs, defStyle)
        {
            InitalizeAttributes (context, attrs, defStyle);
        }

        protected AsyncImageView (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer)
        {
            is_fixed_size = should_fade_image = false;
        }

        public Uri Uri {
            get { return image_uri; }
        }

        public int OverlayResource {
            get { return overlayResource; }
            set { overlayResource = value; }
        }

        public bool ForceSquare {
            get { return force_square; }
            set { force_square = value; }
        }

        /// <summary>
        /// Unlike the XML path, this setter does not enforce exclusion with CrossFadeImage;
        /// SetImageDrawable fades when either flag is true.
        /// </summary>
        public bool ShouldFadeImage {
            get { return should_fade_image; }
            set {
                if (should_fade_image != value) {
                    should_fade_image = value;
                }
            }
        }

        public bool CrossFadeImage {
            get { return cross_fade_image; }
            set {
                if (cross_fade_image != value) {
                    cross_fade_image = value;
                }
            }
        }

        void InitalizeAttributes (Context context, IAttributeSet attrs, int defStyle)
        {
            // defStyle is passed as the default style attribute; attributes absent from XML fall
            // back to the defaults given in each Get call.
            var attr = context.ObtainStyledAttributes (attrs, Resource.Styleable.AsyncImageView, defStyle, 0);
            is_fixed_size = attr.GetBoolean (Resource.Styleable.AsyncImageView_isFixedSize, false);
            force_square = attr.GetBoolean (Resource.Styleable.AsyncImageView_forceSquare, false);

            should_fade_image = attr.GetBoolean (Resource.Styleable.AsyncImageView_fadeImageInOnLoad, false);
            cross_fade_image = attr.GetBoolean (Resource.Styleable.AsyncImageView_crossFadeImage, false);

            // When both are set in XML, cross-fading wins and the plain fade-in flag is cleared.
            if (cross_fade_image && should_fade_image) {
                Log.Warning (TAG, "fadeImageInOnLoad and crossFadeImage cannot be used together. Ignoring fadeImageInOnLoad");
                should_fade_image = false;
            }

            overlayResource = attr.GetResourceId (Resource.Styleable.AsyncImageView_overlayResource, 0);

            // The TypedArray must be recycled only after the last attribute read.
            attr.Recycle ();
        }

        /// <summary>
        /// A web load clears image_uri, so a pending store callback will mismatch and be ignored,
        /// and a reattach will not reload; on failure only a warning is logged and the current
        /// image stays.
        /// </summary>
        public void LoadUriFromWeb (Uri imageUri)
        {
            if (image_request != null)
                image_request.Cancel ();

            image_uri = null;

            image_request = Session.Images.GetFromRawUri (imageUri, (uri, bitmapDrawable, cancelled) => {

                if (cancelled || bitmapDrawable == null || bitmapDrawable.Bitmap == null) {

                    Log.Warning (TAG, "Couldn't get external image: cancelled = {0}, null bitmap = {1}",
                        cancelled, (bitmapDrawable == null || bitmapDrawable.Bitmap == null));

                    return;
                }

                SetImageDrawable (bitmapDrawable);
                ImageLoaded.SafeRaiseOnMainThread (this, EventArgs.Empty);
            });
        }

        public void LoadUriFromImageStore (Uri imageUri, int width, int height)
        {
            // A repeated call with the same URI does not cancel the pending request, but
            // image_request is overwritten with the new handle.
            if (imageUri != image_uri && image_request != null)
                image_request.Cancel ();

            image_uri = imageUri;

            this.width = width;
            this.height = height;

            // Makes ClearUri a no-op from now on, so SetImageDrawable keeps image_uri for
            // reattach; nothing shown sets it back to false.
            KeepImageUri = true;

            image_request = Session.Images.Get (imageUri, width, height, OnSourceUriLoaded);
        }

        /// <summary>
        /// Only ShouldFadeImage is switched off for this call and then restored; CrossFadeImage
        /// stays as it was.
        /// </summary>
        public void DirectlySetImageResource (int resId)
        {
            var fade_image = ShouldFadeImage;
            ShouldFadeImage = false;
            SetImageResource (resId);
            ShouldFadeImage = fade_image;
        }

        public event EventHandler ImageLoaded;

        #region Image loading

        /// <summary>
        /// Clearing image_request only on a matching URI keeps a late callback for an older URI
        /// from dropping the handle of the newer request.
        /// </summary>
        void OnSourceUriLoaded (Uri imageUri, BitmapDrawable bitmapDrawable, bool cancelled)
        {
            // Clear the image request if we're currently processing it.
            if (image_uri == imageUri)
                image_request = null;

            // Example: load A, then B before A finishes; A's callback sees image_uri == B and is
            // discarded.
            if (cancelled || bitmapDrawable == null || bitmapDrawable.Bitmap == null || image_uri != imageUri) {

                Log.Warning (TAG, "Uri loaded and will be ignored: request was cancelled, delivered bitmap was null, or uri does not match expected uri. cancelled = {0}, wrong uri = {1}", cancelled, image_uri != imageUri);

                return;
            }

            SetImageDrawable (bitmapDrawable);
            // Reassigned because SetImageDrawable calls ClearUri, which nulls image_uri when
            // KeepImageUri is false.
            image_uri = imageUri;

            ImageLoaded.SafeRaiseOnMainThread (this, EventArgs.Empty);
        }

        /// <summary>
        /// Walks nested layers recursively; null and other drawable types are left untouched.
        /// </summary>
        void UpdateDrawableDisplayedState (Drawable drawable, bool isDisplayed)
        {
            if (drawable is SelfDisposingBitmapDrawable) {
                ((SelfDisposingBitmapDrawable) drawable).SetIsDisplayed (isDisplayed);
            } else if (drawable is LayerDrawable) {
                var layerDrawable = (LayerDrawable) drawable;

                for (int i = 0; i < layerDrawable.NumberOfLayers; i++) {
                    UpdateDrawableDisplayedState (layerDrawable.GetDrawable (i), isDisplayed);
                }
            }
        }

        Drawable ExtractBottomLayerDrawable (LayerDrawable drawable)
        {
            return ExtractDrawableLayer (drawable, 0);
        }

        Drawable ExtractTopLayerDrawable (LayerDrawable drawable)
        {
            // With zero layers the index is 0 and ExtractDrawableLayer returns null, so no fade is
            // built.
            var layerIndex = drawable.NumberOfLayers > 1 ? drawable.NumberOfLayers - 1 : 0;
            return ExtractDrawableLayer (drawable, layerIndex);
        }

        // If the drawable is a layer drawable, go down through the given layer and return the drawable found there.
        Drawable ExtractDrawableLayer (Drawable drawable, int layer)
        {
            // Do NOT dispose the wrapper layer drawable - the getDrawable() call can return the drawable
            // that was set on another view, and disposing it here will cause exceptions.
            if (!(drawable is LayerDrawable))
                return drawable;

            var layerDrawable = (LayerDrawable) drawable;
            // The same index is reused at each nesting level, so a nested layer with too few
            // layers yields null.
            if (layerDrawable.NumberOfLayers > layer)
                return ExtractDrawableLayer (layerDrawable.GetDrawable (layer), layer);

            return null;
        }

        public override void SetImageDrawable (Drawable drawable)
        {
            // Runs before anything else, so callers that must keep the URI reassign it afterwards.
            ClearUri ();

            var oldDrawable = Drawable;
            var actualOldDrawable = oldDrawable;

            // We want to cross fade, but the previous image was set directly without cross
            // fading, so the layer drawable would NOT contain the layer, and we'd fade in
            // against black.
            if (overlayResource != 0 && oldDrawable is LayerDrawable && !(oldDrawable is TransitionDrawable))
                actualOldDrawable = ((LayerDrawable) oldDrawable).GetDrawable (0);

	        // Unwrapping the previous transition avoids nesting transitions: cross-fading reuses
	        // the top layer (the image faded to), otherwise the bottom layer is used.
	        if (actualOldDrawable is TransitionDrawable) {

	            var transitionDrawable = (TransitionDrawable) actualOldDrawable;

		        actualOldDrawable = CrossFadeImage ?
                    ExtractTopLayerDrawable (transitionDrawable) :
                    ExtractBottomLayerDrawable (transitionDrawable);
	        }

            // Example: A is shown and B arrives with fading on, so Transition[A, B] is set; with
            // no previous image, or when clearing to null, B is set directly.
            var drawableToSet = (ShouldFadeImage || CrossFadeImage) && drawable != null && actualOldDrawable != null ?
                new TransitionDrawable (new[] { actualOldDrawable, drawable }) :
                drawable;

            // A null drawable is never wrapped, so clearing leaves no overlay behind.
            if (overlayResource == 0 || drawableToSet == null) {
                base.SetImageDrawable (drawableToSet);
            } else {
                Drawable overlayDrawable = Resources.GetDrawable (overlayResource);
                base.SetImageDrawable (new LayerDrawable (new [] { drawableToSet, overlayDrawable }));
            }

            // Display state is reported for every SelfDisposingBitmapDrawable in both the new and
            // the old drawable, including nested layers.
            UpdateDrawableDisplayedState (drawableToSet, true);
            UpdateDrawableDisplayedState (oldDrawable, false);

            if (drawableToSet is TransitionDrawable) {
                // Both values are resource ids; Resources.GetInteger turns the chosen one into
                // milliseconds.
                var fadeTime = IsCurrentlyFlinging ? global::Android.Resource.Integer.ConfigShortAnimTime : global::Android.Resource.Integer.ConfigMediumAnimTime;
                ((TransitionDrawable) drawableToSet).StartTransition (Resources.GetInteger (fadeTime));
            }

            // Only the old wrapper drawables are disposed here; the bitmap drawables inside are
            // not.
            if (oldDrawable is TransitionDrawable || oldDrawable is LayerDrawable) {
                oldDrawable.Dispose ();
            }
        }

        /// <summary>
        /// image_uri is cleared directly, ignoring KeepImageUri, so a resource image is never
        /// replaced by a reload on reattach.
        /// </summary>
        public override void SetImageResource (int resId)
        {
            var oldDrawable = Drawable;
            UpdateDrawableDisplayedState (oldDrawable, false);
            image_uri = null;

            base.SetImageResource (resId);
        }

        public override void SetImageURI (global::Android.Net.Uri uri)
        {
            var oldDrawable = Drawable;
            ClearUri ();

            base.SetImageURI (uri);
            UpdateDrawableDisplayedState (oldDrawable, false);
        }

        /// <summary>
        /// For fixed-size views, image changes skip the layout pass entirely.
        /// </summary>
        public override void RequestLayout ()
        {
            if(!is_fixed_size)
                base.RequestLayout ();
        }

        #endregion

        #region Activity lifecycle

        protected override void OnAttachedToWindow ()
        {
            base.OnAttachedToWindow ();

            // Restores an image released by OnDetachedFromWindow, using the remembered size.
            if (image_uri != null) {
                LoadUriFromImageStore (image_uri, width, height);
            }
        }

        /// <summary>
        /// True when any SelfDisposingBitmapDrawable is found, at any nesting depth.
        /// </summary>
        bool DrawableHasBitmap (Drawable drawable)
        {
            if (drawable is SelfDisposingBitmapDrawable)
                return true;

            var layerDrawable = drawable as LayerDrawable;

            if (layerDrawable != null) {
                for (var i = 0; i < layerDrawable.NumberOfLayers; i++) {
                    if (DrawableHasBitmap (layerDrawable.GetDrawable (i)))
                        return true;
                }
            }

            return false;
        }

        public bool KeepImageUri { get; set; }
 
        void ClearUri ()
        {
            if (!KeepImageUri)
                image_uri = null;
        }

        protected override void OnDetachedFromWindow ()
        {
            IsCurrentlyFlinging = false;

            // Clearing through SetImageDrawable marks the old bitmaps as not displayed; image_uri
            // survives when KeepImageUri is true.
            if (DrawableHasBitmap (Drawable))
                SetImageDrawable (null);

            base.OnDetachedFromWindow ();
        }

        /// <summary>
        /// If a load is pending it is only cancelled; otherwise a shown bitmap is released.
        /// </summary>
        public void Detach ()
        {
            if (image_request != null)
                image_request.Cancel ();
            else if (DrawableHasBitmap (Drawable))
                SetImageDrawable (null);
        }

        #endregion
        
        public override bool OnTouchEvent (MotionEvent e)
        {
            // Only set the overlay for focusable images (on the mash up screen)
            if (Focusable) {
                bool hover = false;
                // Down turns the tint on; Move keeps it only while the point lies inside the hit
                // rect; any other action clears it.
                if (e.Action == MotionEventActions.Down) {
                    hover = true;
                } else if (e.Action == MotionEventActions.Move) {
                    var r = new Rect ();
                    this.GetHitRect(r);
                    hover = r.Contains ((int)e.GetX (), (int)e.GetY ());
                }
                SetImageOverlay (hover);
            }
            return base.OnTouchEvent (e);
        }

        protected override void OnFocusChanged (bool gainFocus, FocusSearchDirection direction, Rect previouslyFocusedRect)
        {
            if (Focusable) {
                SetImageOverlay (gainFocus);
            }
            base.OnFocusChanged (gainFocus, direction, previouslyFocusedRect);
        }

        protected override void OnMeasure (int widthMeasureSpec, int heightMeasureSpec)
        {
            base.OnMeasure (widthMeasureSpec, heightMeasureSpec);

            // Height is replaced by the measured width, e.g. 120×80 becomes 120×120.
            if (force_square) {
                SetMeasuredDimension (MeasuredWidth, MeasuredWidth); // Supply width for both dimensions.
            }
        }

        /// <summary>
        /// Multiplies the image_overlay color over the current drawable; null removes the filter.
        /// Nothing happens when no drawable is set.
        /// </summary>
        private void SetImageOverlay (bool on)
        {
            if (Drawable != null) {
                if (on) {
                    Drawable.SetColorFilter (Resources.GetColor (Resource.Color.image_overlay), PorterDuff.Mode.Multiply);
                } else {
                    Drawable.SetColorFilter (null);
                }
            }
        }
    }
}
