// Stand-in of the Android platform: android.widget.SeekBar, whose listener hears each change of progress
// (a person's drag through Drag).
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Widget {

	[Register ("android/widget/SeekBar", DoNotGenerateAcw=true)]
	public class SeekBar : AbsSeekBar {

		IOnSeekBarChangeListener listener;
		bool dragging;

		public SeekBar (Context context)
			: this (context, null, 0)
		{
		}

		public SeekBar (Context context, IAttributeSet attrs)
			: this (context, attrs, 0)
		{
		}

		public SeekBar (Context context, IAttributeSet attrs, int defStyleAttr)
			: base (context, attrs, defStyleAttr)
		{
		}

		protected SeekBar (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		public virtual void SetOnSeekBarChangeListener (IOnSeekBarChangeListener l)
		{
			listener = l;
		}

		internal override void OnProgressRefresh (int progress)
		{
			if (listener != null)
				listener.OnProgressChanged (this, progress, dragging);
		}

		// A person drags the thumb to the progress: the listener hears the touch, the change as the
		// user's, and the touch's end.
		internal void Drag (int progress)
		{
			listener?.OnStartTrackingTouch (this);
			dragging = true;
			try {
				Progress = progress;
			} finally {
				dragging = false;
			}
			listener?.OnStopTrackingTouch (this);
		}

		[Register ("android/widget/SeekBar$OnSeekBarChangeListener", "", "")]
		public interface IOnSeekBarChangeListener : IJavaObject {
			void OnProgressChanged (SeekBar seekBar, int progress, bool fromUser);
			void OnStartTrackingTouch (SeekBar seekBar);
			void OnStopTrackingTouch (SeekBar seekBar);
		}
	}
}
