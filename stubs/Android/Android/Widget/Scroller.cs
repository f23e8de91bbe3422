// Stand-in of the Android platform: android.widget.Scroller, which works out where a scroll or a fling ends.
// As on a device with animations off, the first ComputeScrollOffset goes to the end.
using System;
using Android.Content;
using Android.Runtime;
using Android.Views.Animations;

namespace Android.Widget {

	[Register ("android/widget/Scroller", DoNotGenerateAcw=true)]
	public class Scroller : Java.Lang.Object {

		// Android's fling: friction 0.015, a deceleration rate of ln 0.78 / ln 0.9, inflexion at 0.35.
		const double Friction = 0.015, Inflexion = 0.35;
		static readonly double DecelerationRate = Math.Log (0.78) / Math.Log (0.9);
		readonly double physical_coeff;

		public Scroller (Context context)
			: this (context, null)
		{
		}

		public Scroller (Context context, IInterpolator interpolator)
		{
			float ppi = context.Resources.DisplayMetrics.Density * 160;
			physical_coeff = 9.80665 * 39.37 * ppi * 0.84;
			IsFinished = true;
		}

		public int CurrX { get; private set; }
		public int FinalX { get; set; }
		public bool IsFinished { get; private set; }

		public virtual void StartScroll (int startX, int startY, int dx, int dy, int duration)
		{
			CurrX = startX;
			FinalX = startX + dx;
			IsFinished = false;
		}

		public virtual void Fling (int startX, int startY, int velocityX, int velocityY, int minX, int maxX, int minY, int maxY)
		{
			CurrX = startX;
			FinalX = Math.Max (minX, Math.Min (maxX, startX + Math.Sign (velocityX) * FlingDistance (velocityX)));
			IsFinished = false;
		}

		int FlingDistance (int velocity)
		{
			if (velocity == 0)
				return 0;
			double l = Math.Log (Inflexion * Math.Abs (velocity) / (Friction * physical_coeff));
			return (int) Math.Round (Friction * physical_coeff * Math.Exp (DecelerationRate / (DecelerationRate - 1) * l));
		}

		// Only the time the scroll takes.
		public virtual void ExtendDuration (int extend)
		{
		}

		public void ForceFinished (bool finished)
		{
			IsFinished = finished;
		}

		public virtual bool ComputeScrollOffset ()
		{
			if (IsFinished)
				return false;
			CurrX = FinalX;
			IsFinished = true;
			return true;
		}
	}
}
