/*
 * Draws evenly spaced marks across a seek bar's track and, when a touch ends, reports which mark
 * the progress is nearest to. The bar registers itself as its own change listener and forwards
 * each callback to whatever listener a caller sets. SetCurrentMark maps a mark index to a progress
 * value, and OnStopTrackingTouch maps progress back to the nearest index, raising
 * UserChangedCurrentMark only when that index differs from the stored one. The thumb is drawn
 * again after the marks so they do not cover it.
 */
using System;

using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Widget;

using Hyena;

namespace Selbevio.Android.UI
{
	public class GraduatedSeekBar : SeekBar, SeekBar.IOnSeekBarChangeListener
	{
		public class CurrentMarkChangedEventArgs : EventArgs
		{
			public int MarkIndex;
		}

		public event EventHandler<CurrentMarkChangedEventArgs> UserChangedCurrentMark;
		
		SeekBar.IOnSeekBarChangeListener seek_bar_change_listener;
		Drawable mark_drawable;
		Drawable thumb_drawable;
		int current_mark_index;
	
		public int MarkCount {
			get { return mark_count;}
			set { 
				mark_count = value;
				this.Invalidate();
			}
		}
		
		int mark_count = 0;
		
		public int MarkResource {
			get {return mark_res_id;}
			set {
				mark_res_id = value;
				mark_drawable = this.Resources.GetDrawable(mark_res_id);
				
				if (mark_drawable != null && mark_drawable.IntrinsicWidth > 0) {
					mark_size = mark_drawable.IntrinsicWidth;
				}

				this.Invalidate();
			}
		}
		
		int mark_res_id;
		
		public int MarkSize {
			get {return mark_size;}
			set {
				mark_size = value;
				this.Invalidate();
			}
		}
		
		int mark_size;
		public void SetCurrentMark(int markPosition) {
			if (markPosition < 0 || markPosition >= mark_count) {
				return;
			}

			// Progress is Max times index over (count minus 1), rounded: with Max 100 and 5 marks,
			// index 3 gives 75. No event is raised here.
			this.Progress = (int)System.Math.Round(this.Max * ((float)markPosition / (float)(mark_count - 1)));
			current_mark_index = markPosition;
		}
		
		public GraduatedSeekBar(Context context) : this(context, null, 0) {
		}
		
		public GraduatedSeekBar(Context context, IAttributeSet attrs) : this(context, attrs, 0) {
		}

		public GraduatedSeekBar(Context context, IAttributeSet attrs, int defStlye) : base(context, attrs, defStlye) {
			// Goes through base because the override below only stores the caller's listener; this
			// keeps the bar receiving the callbacks itself.
			base.SetOnSeekBarChangeListener(this);
		}
		
		public GraduatedSeekBar(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) {
		}

		public override void SetOnSeekBarChangeListener(SeekBar.IOnSeekBarChangeListener l) {
			seek_bar_change_listener = l;
		}

		protected override void OnDraw(Canvas canvas) {
			base.OnDraw(canvas);

			if (mark_drawable == null) {
				return;
			}
			
			int yTop = (Height - mark_size) / 2;
			int width = Width - (this.PaddingLeft + this.PaddingRight);
			
			// With a usable width of 300 and 4 marks the spacing is 100, so marks sit at 0, 100,
			// 200 and 300 from the left padding.
			int markSpacing = (int)System.Math.Round((float)width / (float)(mark_count - 1));
			
			for (int i = 0; i < mark_count; i++) {
				// Subtracting half the mark size centers each mark on its position.
				int xLeft = markSpacing * i + (this.PaddingLeft - mark_size / 2);
				
				mark_drawable.SetBounds(xLeft, yTop, xLeft + mark_size, yTop + mark_size);
				mark_drawable.Draw(canvas);
			}
			
			if (thumb_drawable != null) {
				canvas.Save();
				// Translated by the left padding less ThumbOffset and by the top padding, then
				// restored so later drawing is unaffected.
				canvas.Translate(this.PaddingLeft - this.ThumbOffset, this.PaddingTop);
				thumb_drawable.Draw(canvas);
				canvas.Restore();
			}
		}
		
		void OnUserChangedCurrentMark(int markIndex) {
			ThreadAssist.ProxyToMainIfNotNull(UserChangedCurrentMark, h => h(this, new CurrentMarkChangedEventArgs() { MarkIndex = markIndex } ));
		}
		
		public override void SetThumb(Drawable thumb) {
			thumb_drawable = thumb;
			base.SetThumb(thumb);
			
			if (thumb != null && thumb.IntrinsicWidth > 0) {
				// Half the thumb's width lets the thumb center on the progress point.
				ThumbOffset = thumb.IntrinsicWidth / 2;
			}
		}		
		
		public void OnProgressChanged(SeekBar seekBar, int progress, bool fromUser) {
			if (seek_bar_change_listener != null) {
				seek_bar_change_listener.OnProgressChanged(seekBar, progress, fromUser);
			}
		}		
		
		public void OnStartTrackingTouch(SeekBar seekBar) {
			if (seek_bar_change_listener != null) {
				seek_bar_change_listener.OnStartTrackingTouch(seekBar);
			}
		}

		public void OnStopTrackingTouch(SeekBar seekBar) {
			if (MarkCount > 1) {
				float normalized_progress = (float)Progress / (float)Max;
				// Rounds to the nearest mark: progress 60 of 100 with 5 marks gives 0.6 times 4,
				// 2.4, so index 2.
				int mark_index = (int)System.Math.Round(normalized_progress * (mark_count - 1));
				
				// Releasing on the mark already current raises nothing; the caller's listener is
				// still told the touch stopped.
				if (current_mark_index != mark_index) {
					current_mark_index = mark_index;
					OnUserChangedCurrentMark(mark_index);
				}
			}
		
			if (seek_bar_change_listener != null) {
				seek_bar_change_listener.OnStopTrackingTouch(seekBar);
			}
		}
	}
}
