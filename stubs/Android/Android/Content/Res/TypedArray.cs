// Stand-in of the Android platform: android.content.res.TypedArray, the values a layout element gives
// to a list of attributes (attribute i of the list is index i). App attributes are read in the
// res-auto or package namespace, platform ones in the android namespace; styles and themes are drawn
// by the device, so an attribute the element does not set reads its default.
using Android.Graphics;
using Android.Runtime;
using Android.Util;

namespace Android.Content.Res {

	[Register ("android/content/res/TypedArray", DoNotGenerateAcw=true)]
	public class TypedArray : Java.Lang.Object {

		readonly Resources resources;
		readonly IAttributeSet set;
		readonly int[] attrs;

		internal TypedArray (Resources resources, IAttributeSet set, int[] attrs)
		{
			this.resources = resources;
			this.set = set;
			this.attrs = attrs;
		}

		string Raw (int index)
		{
			if (set == null || index < 0 || index >= attrs.Length)
				return null;
			string name;
			try {
				name = resources.GetResourceName (attrs [index]);
			} catch (Resources.NotFoundException) {
				return null;
			}
			string package = name.Substring (0, name.IndexOf (':'));
			name = name.Substring (name.IndexOf ('/') + 1);
			if (package == "android")
				return set.GetAttributeValue ("http://schemas.android.com/apk/res/android", name);
			return set.GetAttributeValue ("http://schemas.android.com/apk/res-auto", name)
				?? set.GetAttributeValue ("http://schemas.android.com/apk/res/" + package, name);
		}

		public virtual bool GetBoolean (int index, bool defValue)
		{
			string value = Raw (index);
			return value == null ? defValue : bool.Parse (resources.Resolve (value, "bool"));
		}

		public virtual Color GetColor (int index, int defValue)
		{
			string value = Raw (index);
			return new Color (value == null ? defValue : resources.ParseColorStateList (value).DefaultColor);
		}

		public virtual int GetDimensionPixelSize (int index, int defValue)
		{
			string value = Raw (index);
			return value == null ? defValue : Resources.PixelSize (resources.ParseDimension (value));
		}

		public virtual int GetResourceId (int index, int defValue)
		{
			string value = Raw (index);
			if (value == null || !value.StartsWith ("@"))
				return defValue;
			int id = resources.GetIdentifier (value.Substring (1).TrimStart ('+'), null, resources.PackageName);
			return id == 0 ? defValue : id;
		}

		public virtual void Recycle ()
		{
		}
	}
}
