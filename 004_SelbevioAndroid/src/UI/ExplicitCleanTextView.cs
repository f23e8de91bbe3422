/*
 * Shows an explicit or clean content label. Setting ExplicitState chooses the text and visibility,
 * applies a color pair chosen by HasOneColor, and records the text's pixel width in MeasuredSize.
 */
using System;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

using Syroza.Selbevio.UI;

namespace Selbevio.Android.UI
{
	public class ExplicitCleanTextView : TextView
	{
		/// <summary>
		/// The rounded-up pixel width of the current text, updated only when ExplicitState is set.
		/// </summary>
		double measured_size;

		bool has_one_color = false;

		ExplicitState explicit_state = ExplicitState.None;

		public ExplicitCleanTextView (Context context) : base (context) {}
		public ExplicitCleanTextView (Context context, IAttributeSet attrs) : base (context, attrs) {}
		public ExplicitCleanTextView (Context context, IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle) {}

		public string ExplicitText { get { return "EXPLICIT"; } }
		public string CleanText { get { return "CLEAN"; } }

		public double MeasuredSize { get { return measured_size; } }

		public bool HasOneColor
		{
			get { return has_one_color; }
			set
			{
				has_one_color = value;
				// Reapplies the color for the current state, so the two properties can be set in
				// either order.
				SetTextColor ();
			}
		}

		public ExplicitState ExplicitState
		{
			get { return explicit_state; }
			set
			{
				explicit_state = value;
				// The text is cleared first, so the None state leaves it empty and MeasuredSize
				// becomes 0.
				Text = string.Empty;

				if (explicit_state == ExplicitState.Explicit)
				{
					Text = ExplicitText;
					Visibility = ViewStates.Visible;
				}
				else if (explicit_state == ExplicitState.Clean)
				{
					Text = CleanText;
					Visibility = ViewStates.Visible;
				}
				else
				{
					Visibility = ViewStates.Gone;
				}

				SetTextColor ();

				// Measured with the view's current Paint and rounded up. For example, a width of
				// 41.2 px is stored as 42.
				measured_size = (double) System.Math.Ceiling (Paint.MeasureText (Text));
			}
		}

		void SetTextColor ()
		{
			// For states other than Explicit and Clean the existing text color is left unchanged.
			if (explicit_state == ExplicitState.Explicit)
			{
				int color_resource = HasOneColor ? Resource.Color.light_grey_selector : Resource.Color.black_grey_selector;
				SetTextColor (Resources.GetColorStateList (color_resource));
			}
			else if (explicit_state == ExplicitState.Clean)
			{
				int color_resource = HasOneColor ? Resource.Color.selbevio_blue_selector : Resource.Color.purple_blue_selector;
				SetTextColor (Resources.GetColorStateList (color_resource));
			}
		}
	}
}
