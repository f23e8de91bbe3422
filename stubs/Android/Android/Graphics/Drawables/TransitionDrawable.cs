// Stand-in of the Android platform: android.graphics.drawable.TransitionDrawable, a cross-fade
// from its first layer to its second. The fade is animation, which only a device shows.
using Android.Runtime;

namespace Android.Graphics.Drawables {

	[Register ("android/graphics/drawable/TransitionDrawable", DoNotGenerateAcw=true)]
	public class TransitionDrawable : LayerDrawable {

		public TransitionDrawable (Drawable [] layers)
			: base (layers)
		{
		}

		public virtual bool CrossFadeEnabled { get; set; }

		public virtual void StartTransition (int durationMillis)
		{
		}
	}
}
