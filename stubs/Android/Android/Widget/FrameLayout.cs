// Stand-in of the Android platform: android.widget.FrameLayout, children stacked over each other.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget {

	[Register ("android/widget/FrameLayout", DoNotGenerateAcw=true)]
	public class FrameLayout : ViewGroup {

		public FrameLayout (Context context)
			: base (context)
		{
		}

		public FrameLayout (Context context, IAttributeSet attrs)
			: base (context, attrs)
		{
		}

		public FrameLayout (Context context, IAttributeSet attrs, int defStyleAttr)
			: base (context, attrs, defStyleAttr)
		{
		}

		protected FrameLayout (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		/// <summary>
		/// Children are not placed here; Android lays out each one by its gravity.
		/// </summary>
		protected override void OnLayout (bool changed, int left, int top, int right, int bottom)
		{
		}

		protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams ()
		{
			return new LayoutParams (LayoutParams.MatchParent, LayoutParams.MatchParent);
		}

		public override ViewGroup.LayoutParams GenerateLayoutParams (IAttributeSet attrs)
		{
			return new LayoutParams (attrs);
		}

		[Register ("android/widget/FrameLayout$LayoutParams", DoNotGenerateAcw=true)]
		public new class LayoutParams : MarginLayoutParams {

			public LayoutParams (int width, int height)
				: base (width, height)
			{
			}

			/// <summary>
			/// layout_gravity is not read here, unlike Android.
			/// </summary>
			internal LayoutParams (IAttributeSet attrs)
				: base (attrs)
			{
			}

			public GravityFlags Gravity { get; set; }
		}
	}
}
