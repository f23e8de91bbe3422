// Stand-in of the Android platform: android.widget.AbsSeekBar; its thumb is drawn only.
using System;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;

namespace Android.Widget {

	/// <summary>
	/// SetThumb keeps nothing in this stub; Android stores the drawable and draws the thumb with
	/// it.
	/// </summary>
	[Register ("android/widget/AbsSeekBar", DoNotGenerateAcw=true)]
	public abstract class AbsSeekBar : ProgressBar {

		protected AbsSeekBar (Context context, IAttributeSet attrs, int defStyleAttr)
			: base (context, attrs, defStyleAttr)
		{
		}

		protected AbsSeekBar (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		public virtual int ThumbOffset { get; set; }

		public virtual void SetThumb (Drawable thumb)
		{
		}
	}
}
