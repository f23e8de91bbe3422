// Stand-in of the Android platform: android.animation.ObjectAnimator, which sets a property of its target
// ("alpha" is the Alpha property); started, it sets the last value at once.
using System.Reflection;
using Android.Runtime;

namespace Android.Animation {

	[Register ("android/animation/ObjectAnimator", DoNotGenerateAcw=true)]
	public sealed class ObjectAnimator : ValueAnimator {

		Java.Lang.Object target;
		PropertyInfo property;
		float end;

		public static ObjectAnimator OfFloat (Java.Lang.Object target, string propertyName, params float[] values)
		{
			return new ObjectAnimator {
				target = target,
				property = target.GetType ().GetProperty (char.ToUpperInvariant (propertyName [0]) + propertyName.Substring (1)),
				end = values [values.Length - 1],
			};
		}

		public override void Start ()
		{
			if (property != null)
				property.SetValue (target, end);
			base.Start ();
		}
	}
}
