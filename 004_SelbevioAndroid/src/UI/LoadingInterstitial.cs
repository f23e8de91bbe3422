/*
 * Full-screen overlay that inflates its layout into itself and exposes the text, button and icon
 * views it contains. All three constructors run Initialize, so the spinner on the outline icon
 * starts rotating as soon as the view exists. Each text setter shows its view for any non-null
 * string and hides it for null.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;

using Selbevio.Android.UI;
using Selbevio.Android.Util;

namespace Selbevio.Android.UI
{
	public class LoadingInterstitial : FrameLayout
	{
		bool animate_spinner;

		public LoadingInterstitial(Context context) : base(context)
		{
			Initialize();
		}

		public LoadingInterstitial(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Initialize();
		}
		
		public LoadingInterstitial(Context context, IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle)
		{
			Initialize();
		}

		public TextView PrimaryTextView { get; private set; }
		public TextView SecondaryTextView { get; private set; }
		public ImageView Icon { get; private set; }
		public ImageView IconOutline { get; private set; }
		public Button PrimaryButton { get; private set; }
		public TextView SecondaryAction { get; private set; }

		public bool AnimateSpinner
		{
			get
			{
				return animate_spinner;
			}
			set
			{
				// A rotation starts only if none is running, so setting true twice does not
				// restart it; false always clears it.
				if(IconOutline.Animation == null && value)
					IconOutline.StartAnimation(AnimationUtils.LoadAnimation(Context, Resource.Animation.clockwise_rotation_2s));
				else if (!value)
					IconOutline.ClearAnimation();
				animate_spinner = value;
			}
		}

		void Initialize ()
		{
			// A clickable, focusable overlay consumes touches and focus, so views beneath it do
			// not react.
			this.Focusable = true;
			this.Clickable = true;
			this.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
			this.SetBackgroundResource(Resource.Color.selbevio_loading_interstitial_background);
			this.SetPadding(this.Resources.GetDimensionPixelSize(Resource.Dimension.sliding_menu_padding_left), 0, this.Resources.GetDimensionPixelSize(Resource.Dimension.sliding_menu_padding_left), 0);

			// Passing true attaches the inflated views as children of this layout, which lets the
			// FindViewById calls below resolve.
			LayoutInflater.FromContext(Context).Inflate(Resource.Layout.loading_interstitial, this, true);
			this.PrimaryTextView = FindViewById<TextView>(Resource.Id.loading_interstitial_primary_text);
			this.SecondaryTextView = FindViewById<TextView>(Resource.Id.loading_interstitial_secondary_text);
			this.PrimaryButton = FindViewById<Button>(Resource.Id.loading_interstitial_primary_button);
			this.SecondaryAction = FindViewById<TextView>(Resource.Id.loading_interstitial_secondary_action);
			this.Icon = FindViewById<ImageView> (Resource.Id.loading_interstitial_icon);
			this.IconOutline = FindViewById<ImageView> (Resource.Id.loading_interstitial_icon_outline);
			// This must run after IconOutline is assigned, because the setter animates that view.
			AnimateSpinner = true;
		}

		public void SetPrimaryText(string text)
		{
			PrimaryTextView.Text = text;
			// Only null counts as no text, so an empty string still leaves the view shown.
			PrimaryTextView.SetBoolAsViewState(text != null);
		}

		public void SetSecondaryText(string text)
		{
			SecondaryTextView.Text = text;
			SecondaryTextView.SetBoolAsViewState(text != null);
		}

		public void SetPrimaryButtonText(string text)
		{
			PrimaryButton.Text = text;
			PrimaryButton.SetBoolAsViewState(text != null);
		}

		public void SetSecondaryActionText(string text)
		{
			SecondaryAction.Text = text;
			SecondaryAction.SetBoolAsViewState(text != null);
		}
	}
}
