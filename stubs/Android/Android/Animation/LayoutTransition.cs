// Stand-in of the Android platform: android.animation.LayoutTransition, the animations a group runs when its
// children change (drawing only).
using Android.Runtime;

namespace Android.Animation {

	[Register ("android/animation/LayoutTransition", DoNotGenerateAcw=true)]
	public class LayoutTransition : Java.Lang.Object {

		public virtual void SetAnimateParentHierarchy (bool animateParentHierarchy)
		{
		}
	}
}
