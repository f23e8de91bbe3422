// Stand-in of the Android platform: android.widget.LinearLayout, children in a row or a column.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget {

	[Register ("android/widget/LinearLayout", DoNotGenerateAcw=true)]
	public class LinearLayout : ViewGroup {

		public LinearLayout (Context context)
			: this (context, null, 0)
		{
		}

		public LinearLayout (Context context, IAttributeSet attrs)
			: this (context, attrs, 0)
		{
		}

		// From a layout: its orientation.
		public LinearLayout (Context context, IAttributeSet attrs, int defStyleAttr)
			: base (context, attrs, defStyleAttr)
		{
			var a = attrs as LayoutInflater.AttributeSet;
			if (a != null && a.GetText ("orientation") == "vertical")
				Orientation = Orientation.Vertical;
		}

		protected LinearLayout (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		public virtual Orientation Orientation { get; set; }

		// Where the children go in the free space: only changes the layout.
		public virtual void SetGravity (GravityFlags gravity)
		{
		}

		protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams ()
		{
			return Orientation == Orientation.Vertical
				? new LayoutParams (LayoutParams.MatchParent, LayoutParams.WrapContent)
				: new LayoutParams (LayoutParams.WrapContent, LayoutParams.WrapContent);
		}

		public override ViewGroup.LayoutParams GenerateLayoutParams (IAttributeSet attrs)
		{
			return new LayoutParams (attrs);
		}

		[Register ("android/widget/LinearLayout$LayoutParams", DoNotGenerateAcw=true)]
		public new class LayoutParams : MarginLayoutParams {

			public LayoutParams (int width, int height)
				: base (width, height)
			{
			}

			public LayoutParams (int width, int height, float weight)
				: base (width, height)
			{
				Weight = weight;
			}

			internal LayoutParams (IAttributeSet attrs)
				: base (attrs)
			{
				// Any other attribute set throws InvalidCastException here, and layout_gravity is
				// not read; Android takes both from any attribute set.
				string weight = ((LayoutInflater.AttributeSet) attrs).GetText ("layout_weight");
				if (weight != null)
					Weight = float.Parse (weight, System.Globalization.CultureInfo.InvariantCulture);
			}

			public float Weight { get; set; }
		}
	}
}
