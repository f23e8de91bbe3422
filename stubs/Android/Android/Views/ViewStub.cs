// Stand-in of the Android platform: android.view.ViewStub, a place in a layout that, inflated, is replaced
// by the layout it names.
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Views {

	[Register ("android/view/ViewStub", DoNotGenerateAcw=true)]
	public sealed class ViewStub : View {

		public ViewStub (Context context, IAttributeSet attrs)
			: base (context, attrs)
		{
			Visibility = ViewStates.Gone;
			var a = attrs as LayoutInflater.AttributeSet;
			if (a != null) {
				LayoutResource = a.GetAttributeResourceValue (LayoutInflater.AttributeSet.AndroidNamespace, "layout", 0);
				InflatedId = a.GetAttributeResourceValue (LayoutInflater.AttributeSet.AndroidNamespace, "inflatedId", -1);
			}
		}

		public int LayoutResource { get; set; }
		public int InflatedId { get; set; }

		/// <summary>
		/// This stub does not check for a zero LayoutResource, where Android throws
		/// IllegalArgumentException.
		/// </summary>
		public View Inflate ()
		{
			var parent = (ViewGroup) Parent;
			View view = LayoutInflater.From (Context).Inflate (LayoutResource, parent, false);
			if (InflatedId != -1)
				view.Id = InflatedId;
			int index = parent.IndexOfChild (this);
			parent.RemoveViewAt (index);
			parent.AddView (view, index, LayoutParameters ?? view.LayoutParameters);
			return view;
		}
	}
}
