// Stand-in of the Android platform: android.util.AttributeSet, the attributes of one element of a
// layout (the layout inflater gives them to the views it makes).
using Android.Runtime;

namespace Android.Util {

	[Register ("android/util/AttributeSet", "", "")]
	public interface IAttributeSet : IJavaObject {

		string GetAttributeValue (string namespaceUri, string name);
		int GetAttributeResourceValue (string namespaceUri, string attribute, int defaultValue);
	}
}
