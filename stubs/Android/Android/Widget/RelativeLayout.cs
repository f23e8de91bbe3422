// Stand-in of the Android platform: android.widget.RelativeLayout, children placed by rules relative to
// each other (only the layout, which is not done here, uses them).
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget {

	[Register ("android/widget/RelativeLayout", DoNotGenerateAcw=true)]
	public class RelativeLayout : ViewGroup {

		public RelativeLayout (Context context)
			: base (context)
		{
		}

		public RelativeLayout (Context context, IAttributeSet attrs)
			: base (context, attrs)
		{
		}

		public RelativeLayout (Context context, IAttributeSet attrs, int defStyleAttr)
			: base (context, attrs, defStyleAttr)
		{
		}

		protected RelativeLayout (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		protected override void OnLayout (bool changed, int l, int t, int r, int b)
		{
		}

		public virtual void SetHorizontalGravity (GravityFlags horizontalGravity)
		{
		}

		protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams ()
		{
			return new LayoutParams (LayoutParams.WrapContent, LayoutParams.WrapContent);
		}

		public override ViewGroup.LayoutParams GenerateLayoutParams (IAttributeSet attrs)
		{
			return new LayoutParams (attrs);
		}

		[Register ("android/widget/RelativeLayout$LayoutParams", DoNotGenerateAcw=true)]
		public new class LayoutParams : MarginLayoutParams {

			public LayoutParams (int w, int h)
				: base (w, h)
			{
			}

			public LayoutParams (ViewGroup.LayoutParams source)
				: base (source)
			{
			}

			internal LayoutParams (IAttributeSet attrs)
				: base (attrs)
			{
			}

			/// <summary>
			/// The rule is dropped here, where Android stores it in these params, to be read back
			/// through GetRules.
			/// </summary>
			public virtual void AddRule (LayoutRules verb, int subject)
			{
			}
		}
	}
}
