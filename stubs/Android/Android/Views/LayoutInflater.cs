// Stand-in of the Android platform: android.view.LayoutInflater, which makes a view tree from a layout
// resource: each element becomes the view class it names, made with (Context, IAttributeSet), and goes into
// its parent with the layout parameters the parent makes of its attributes.
using System;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Xml;
using System.Xml.Linq;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Views {

	[Register ("android/view/LayoutInflater", DoNotGenerateAcw=true)]
	public class LayoutInflater : Java.Lang.Object {

		readonly Context context;

		protected LayoutInflater (Context context)
		{
			this.context = context;
		}

		public virtual Context Context {
			get { return context; }
		}

		public static LayoutInflater From (Context context)
		{
			return new LayoutInflater (context);
		}

		public static LayoutInflater FromContext (Context context)
		{
			return From (context);
		}

		public virtual LayoutInflater CloneInContext (Context newContext)
		{
			return new LayoutInflater (newContext);
		}

		public virtual View Inflate (int resource, ViewGroup root)
		{
			return Inflate (resource, root, root != null);
		}

		public virtual View Inflate (int resource, ViewGroup root, bool attachToRoot)
		{
			using (XmlReader parser = context.Resources.GetLayout (resource))
				return Inflate (parser, root, attachToRoot);
		}

		public virtual View Inflate (XmlReader parser, ViewGroup root, bool attachToRoot)
		{
			XElement element = XElement.Load (parser);
			// Android throws an InflateException for merge unless root is non-null and
			// attachToRoot is true; this stub inflates its children into root without that check.
			if (element.Name.LocalName == "merge") {
				InflateChildren (element, root);
				return root;
			}
			View view = CreateView (element);
			if (root != null) {
				ViewGroup.LayoutParams lp = root.GenerateLayoutParams (new AttributeSet (element, context));
				if (attachToRoot)
					root.AddView (view, lp);
				else
					view.LayoutParameters = lp;
			}
			InflateChildren (element, view as ViewGroup);
			view.FinishInflate ();
			return attachToRoot && root != null ? root : view;
		}

		void InflateChildren (XElement element, ViewGroup parent)
		{
			foreach (XElement child in element.Elements ()) {
				var attrs = new AttributeSet (child, context);
				if (child.Name.LocalName == "include") {
					int layout = attrs.GetAttributeResourceValue (null, "layout", 0);
					// Android lets the include element's own layout_ attributes set the included
					// view's layout parameters; this stub ignores them.
					View included = Inflate (layout, parent, false);
					int id = attrs.GetAttributeResourceValue (AttributeSet.AndroidNamespace, "id", 0);
					if (id != 0)
						included.Id = id;
					if (included != parent)
						parent.AddView (included);
					continue;
				}
				View view = CreateView (child);
				parent.AddView (view, parent.GenerateLayoutParams (attrs));
				InflateChildren (child, view as ViewGroup);
				view.FinishInflate ();
			}
		}

		View CreateView (XElement element)
		{
			// Android handles requestFocus, tag and blink elements itself; here they are looked up
			// as view classes and fail.
			string name = element.Name.LocalName;
			if (name == "view")
				name = (string) element.Attribute ("class");
			Type type = FindViewType (name);
			if (type == null)
				throw new InflateException ("Binary XML file: Error inflating class " + name);
			var attrs = new AttributeSet (element, context);
			try {
				return (View) Activator.CreateInstance (type, context, attrs);
			} catch (TargetInvocationException e) {
				// The constructor's exception is rethrown as it is, where Android wraps it in an
				// InflateException.
				ExceptionDispatchInfo.Capture (e.InnerException).Throw ();
				throw;
			}
		}

		// A plain name is a platform view (android.widget, android.view, android.webkit); a dotted one is the
		// Java name of a bound or app view class.
		static Type FindViewType (string name)
		{
			if (name.IndexOf ('.') < 0) {
				foreach (string package in new [] { "Android.Widget.", "Android.Views.", "Android.Webkit." }) {
					Type t = typeof (View).Assembly.GetType (package + name);
					if (t != null)
						return t;
				}
				return null;
			}
			string java = name.Replace ('.', '/');
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies ()) {
				Type[] types;
				try {
					types = assembly.GetTypes ();
				} catch (ReflectionTypeLoadException e) {
					types = e.Types;
				}
				foreach (Type t in types) {
					if (t == null || t.IsAbstract || !typeof (View).IsAssignableFrom (t))
						continue;
					if (string.Equals (t.FullName, name, StringComparison.OrdinalIgnoreCase))
						return t;
					var register = t.GetCustomAttribute<RegisterAttribute> (false);
					if (register != null && register.Name == java)
						return t;
				}
			}
			return null;
		}

		// The attributes of one layout element, as the view classes read them.
		internal class AttributeSet : Java.Lang.Object, IAttributeSet {

			internal const string AndroidNamespace = "http://schemas.android.com/apk/res/android";

			readonly XElement element;
			readonly Context context;

			public AttributeSet (XElement element, Context context)
			{
				this.element = element;
				this.context = context;
			}

			public string GetAttributeValue (string namespaceUri, string name)
			{
				XAttribute a = element.Attribute (XName.Get (name, namespaceUri ?? ""));
				return a == null ? null : a.Value;
			}

			// "@type/name", "@android:type/name" or "@+id/name" is the id of that resource.
			public int GetAttributeResourceValue (string namespaceUri, string attribute, int defaultValue)
			{
				string value = GetAttributeValue (namespaceUri, attribute);
				if (value == null || !value.StartsWith ("@", StringComparison.Ordinal))
					return defaultValue;
				return context.Resources.GetIdentifier (value.Substring (1).TrimStart ('+'), null, context.PackageName);
			}

			// An android: attribute that is a text or a string resource.
			internal string GetText (string name)
			{
				int id = GetAttributeResourceValue (AndroidNamespace, name, 0);
				return id != 0 ? context.Resources.GetString (id) : GetAttributeValue (AndroidNamespace, name);
			}

			// An android: size in pixels: match_parent / wrap_content, a dimension resource, or "<n>dp", "<n>sp", "<n>px".
			internal int GetDimension (string name, int defaultValue)
			{
				string value = GetAttributeValue (AndroidNamespace, name);
				if (value == null)
					return defaultValue;
				if (value == "match_parent" || value == "fill_parent")
					return ViewGroup.LayoutParams.MatchParent;
				if (value == "wrap_content")
					return ViewGroup.LayoutParams.WrapContent;
				int id = GetAttributeResourceValue (AndroidNamespace, name, 0);
				if (id != 0)
					return context.Resources.GetDimensionPixelSize (id);
				string number = value.TrimEnd ('a', 'b', 'c', 'd', 'e', 'f', 'g', 'h', 'i', 'j', 'k', 'l', 'm', 'n', 'o', 'p', 'q', 'r', 's', 't', 'u', 'v', 'w', 'x', 'y', 'z');
				float n;
				if (!float.TryParse (number, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out n))
					return defaultValue;
				// Every unit but px is scaled by Density here, sp too, and px is truncated;
				// Android scales sp by ScaledDensity and pt, in and mm by their own factors.
				return value.EndsWith ("px", StringComparison.Ordinal) ? (int) n : (int) (n * context.Resources.DisplayMetrics.Density + 0.5f);
			}
		}
	}
}
