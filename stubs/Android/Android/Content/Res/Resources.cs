// Stand-in of the Android platform: android.content.res.Resources. The app's resources are its
// project's Resources folder as packaged beside the app assembly (values*/ *.xml, layout*/, drawable*/,
// menu*/, xml*/, color*/, anim*/), named by the constants of its Resource class; a folder with
// qualifiers (-land, -v11, -sw600dp, -hdpi, -fr ...) counts when the host's configuration matches it.
// The host's display is the platform's baseline one: 320x480 pixels at 160 dpi, portrait.
// Platform resources (Android.Resource) are the few values the platform itself defines.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;

namespace Android.Content.Res {

	[Register ("android/content/res/Resources", DoNotGenerateAcw=true)]
	public class Resources : Java.Lang.Object {

		const string AndroidNamespace = "http://schemas.android.com/apk/res/android";
		/// <summary>
		/// Version qualifiers are tested against this fixed API level; a device tests them against
		/// its own.
		/// </summary>
		const int SdkInt = 19;

		// What the platform defines, by (type, name).
		static readonly Dictionary<string, string> platform_values = new Dictionary<string, string> {
			{ "color/black", "#ff000000" },
			{ "color/white", "#ffffffff" },
			{ "color/primary_text_light", "#ff000000" },
			{ "integer/config_shortAnimTime", "200" },
			{ "integer/config_mediumAnimTime", "400" },
			{ "layout/simple_list_item_1", "<TextView xmlns:android=\"" + AndroidNamespace + "\" android:layout_width=\"match_parent\" android:layout_height=\"wrap_content\" />" },
		};

		static readonly Dictionary<Assembly, Table> tables = new Dictionary<Assembly, Table> ();

		readonly Context context;
		readonly DisplayMetrics metrics;
		readonly Configuration configuration;

		internal Resources (Context context)
		{
			this.context = context;
			metrics = new DisplayMetrics { WidthPixels = 320, HeightPixels = 480, DensityDpi = DisplayMetricsDensity.Medium, Density = 1f, ScaledDensity = 1f };
			configuration = new Configuration { Orientation = Orientation.Portrait };
		}

		public virtual DisplayMetrics DisplayMetrics {
			get { return metrics; }
		}

		public virtual Configuration Configuration {
			get { return configuration; }
		}

		internal string PackageName {
			get { return context.PackageName; }
		}

		Table App {
			get {
				Assembly app = context.ApplicationContext.GetType ().Assembly;
				lock (tables) {
					Table table;
					// The table is built once per app assembly from the first instance's metrics,
					// so a later change to Configuration chooses no other folders, unlike a
					// device, which reloads after a configuration change.
					if (!tables.TryGetValue (app, out table))
						tables [app] = table = new Table (app, this);
					return table;
				}
			}
		}

		public virtual int GetIdentifier (string name, string defType, string defPackage)
		{
			int colon = name.IndexOf (':');
			if (colon >= 0) {
				defPackage = name.Substring (0, colon);
				name = name.Substring (colon + 1);
			}
			int slash = name.IndexOf ('/');
			if (slash >= 0) {
				defType = name.Substring (0, slash);
				name = name.Substring (slash + 1);
			}
			if (defPackage == "android")
				return PlatformId (defType, name);
			int id;
			return App.Ids.TryGetValue (defType + "/" + name, out id) ? id : 0;
		}

		public virtual string GetResourceName (int resid)
		{
			return Name (resid).Replace ("@", "");
		}

		// "@package:type/name" of an id.
		string Name (int id)
		{
			string name;
			if (App.Names.TryGetValue (id, out name))
				return "@" + context.PackageName + ":" + name;
			foreach (var nested in typeof (Android.Resource).GetNestedTypes ())
				foreach (var field in nested.GetFields (BindingFlags.Public | BindingFlags.Static))
					if (field.IsLiteral && field.FieldType == typeof (int) && (int) field.GetRawConstantValue () == id)
						return "@android:" + ResType (nested.Name) + "/" + PlatformName (field.Name);
			throw new NotFoundException ("Resource ID #0x" + id.ToString ("x"));
		}

		static int PlatformId (string type, string name)
		{
			foreach (var nested in typeof (Android.Resource).GetNestedTypes ()) {
				if (ResType (nested.Name) != type)
					continue;
				foreach (var field in nested.GetFields (BindingFlags.Public | BindingFlags.Static))
					if (field.IsLiteral && (PlatformName (field.Name) == name || Pascal (name) == field.Name))
						return (int) field.GetRawConstantValue ();
			}
			return 0;
		}

		// The binding's name of a platform resource (ConfigMediumAnimTime) as the platform spells it (config_mediumAnimTime).
		static string PlatformName (string field)
		{
			foreach (var key in platform_values.Keys) {
				string name = key.Substring (key.IndexOf ('/') + 1);
				if (Pascal (name) == field)
					return name;
			}
			return Regex.Replace (field, "(?<=[a-z0-9])([A-Z0-9])", "_$1").ToLowerInvariant ();
		}

		static string Pascal (string name)
		{
			var sb = new StringBuilder ();
			foreach (string part in name.Split ('_'))
				if (part.Length > 0)
					sb.Append (char.ToUpperInvariant (part [0])).Append (part.Substring (1));
			return sb.ToString ();
		}

		// The folder name of a class of the generated Resource class.
		static string ResType (string nested)
		{
			switch (nested) {
			case "Animation": return "anim";
			case "Attribute": return "attr";
			case "Boolean": return "bool";
			case "Dimension": return "dimen";
			default: return nested.ToLowerInvariant ();
			}
		}

		// The value of a resource, following references to other resources.
		internal string Value (int id, string type)
		{
			return Resolve (Name (id), type);
		}

		internal string Resolve (string value, string type)
		{
			for (int depth = 0; value != null && value.StartsWith ("@", StringComparison.Ordinal) && depth < 16; depth++) {
				var m = Regex.Match (value, "^@\\+?(?:([\\w.]+):)?(?:(\\w+)/)?(.+)$");
				string package = m.Groups [1].Value, rtype = m.Groups [2].Success ? m.Groups [2].Value : type, name = m.Groups [3].Value;
				string key = rtype + "/" + name, next;
				if (package == "android" ? !platform_values.TryGetValue (key, out next) : !App.Values.TryGetValue (key, out next)) {
					string file = package == "android" ? null : App.File (key);
					if (file != null)
						return file;
					throw new NotFoundException ("Resource " + value + " has no value of type " + type);
				}
				value = next;
			}
			return value;
		}

		public virtual string GetString (int id)
		{
			string value = Value (id, "string");
			// A value quoted as a whole comes back without its escapes processed, and whitespace
			// in unquoted text is not collapsed, whereas the platform does both when it compiles
			// strings.
			if (value.Length >= 2 && value [0] == '"' && value [value.Length - 1] == '"')
				return value.Substring (1, value.Length - 2);
			return Regex.Replace (value, "\\\\(u[0-9a-fA-F]{4}|.)", m => {
				string e = m.Groups [1].Value;
				switch (e [0]) {
				case 'n': return "\n";
				case 't': return "\t";
				case 'u': return ((char) Convert.ToInt32 (e.Substring (1), 16)).ToString ();
				default: return e;
				}
			});
		}

		public virtual int GetInteger (int id)
		{
			return ParseInt (Value (id, "integer"));
		}

		public virtual bool GetBoolean (int id)
		{
			return bool.Parse (Value (id, "bool"));
		}

		public virtual float GetDimension (int id)
		{
			return ParseDimension (Value (id, "dimen"));
		}

		public virtual int GetDimensionPixelSize (int id)
		{
			return PixelSize (GetDimension (id));
		}

		public virtual Color GetColor (int id)
		{
			return new Color (GetColorStateList (id).DefaultColor);
		}

		public virtual ColorStateList GetColorStateList (int id)
		{
			return ParseColorStateList (Value (id, "color"));
		}

		public virtual Drawable GetDrawable (int id)
		{
			return ParseDrawable (Value (id, "drawable"));
		}

		public virtual XmlReader GetLayout (int id)
		{
			return Xml (Value (id, "layout"));
		}

		public virtual XmlReader GetXml (int id)
		{
			return Xml (Value (id, "xml"));
		}

		// A file path, or the text of a platform layout.
		static XmlReader Xml (string value)
		{
			if (value.StartsWith ("<", StringComparison.Ordinal))
				return XmlReader.Create (new StringReader (value));
			return XmlReader.Create (value);
		}

		internal static int PixelSize (float value)
		{
			// Negative sizes round toward zero here, so -1.7 gives -1, whereas the platform rounds
			// them away from zero and gives -2.
			int size = (int) (value + 0.5f);
			if (size != 0 || value == 0)
				return size;
			return value > 0 ? 1 : -1;
		}

		internal static int ParseInt (string value)
		{
			if (value.StartsWith ("0x", StringComparison.OrdinalIgnoreCase))
				return Convert.ToInt32 (value.Substring (2), 16);
			return int.Parse (value, CultureInfo.InvariantCulture);
		}

		internal float ParseDimension (string value)
		{
			var m = Regex.Match (Resolve (value, "dimen").Trim (), "^(-?[0-9.]+)\\s*(dp|dip|sp|px|pt|in|mm)?$");
			if (!m.Success)
				throw new NotFoundException ("Not a dimension: " + value);
			float n = float.Parse (m.Groups [1].Value, CultureInfo.InvariantCulture);
			float dpi = (float) metrics.DensityDpi;
			switch (m.Groups [2].Value) {
			case "dp": case "dip": return n * metrics.Density;
			case "sp": return n * metrics.ScaledDensity;
			case "pt": return n * dpi / 72f;
			case "in": return n * dpi;
			case "mm": return n * dpi / 25.4f;
			default: return n;
			}
		}

		internal ColorStateList ParseColorStateList (string value)
		{
			value = Resolve (value, "color").Trim ();
			if (!value.StartsWith ("#", StringComparison.Ordinal)) {
				// A <selector> of colors: the item with no state is the default.
				foreach (XElement item in XElement.Load (value).Elements ("item"))
					if (!HasState (item))
						return ParseColorStateList ((string) item.Attribute (XName.Get ("color", AndroidNamespace)));
				// With no stateless item, the platform uses the first item's color as the default;
				// this stub throws instead.
				throw new NotFoundException ("No default color in " + value);
			}
			string hex = value.Substring (1);
			if (hex.Length <= 4) {
				var sb = new StringBuilder ();
				foreach (char c in hex)
					sb.Append (c).Append (c);
				hex = sb.ToString ();
			}
			if (hex.Length == 6)
				hex = "ff" + hex;
			return ColorStateList.ValueOf (unchecked ((int) Convert.ToUInt32 (hex, 16)));
		}

		static bool HasState (XElement item)
		{
			foreach (XAttribute a in item.Attributes ())
				if (a.Name.LocalName.StartsWith ("state_", StringComparison.Ordinal))
					return true;
			return false;
		}

		// A color, an image file, or a drawable XML file (selector, shape, layer-list, bitmap and the wrappers).
		internal Drawable ParseDrawable (string value)
		{
			value = Resolve (value, "drawable").Trim ();
			if (value.StartsWith ("#", StringComparison.Ordinal))
				return new ColorDrawable (new Color (ParseColorStateList (value).DefaultColor));
			if (!value.EndsWith (".xml", StringComparison.OrdinalIgnoreCase))
				return new BitmapDrawable (this, BitmapFactory.DecodeFile (value));
			return ParseDrawable (XElement.Load (value), value);
		}

		Drawable ParseDrawable (XElement e, string file)
		{
			switch (e.Name.LocalName) {
			// Only the first stateless item is returned, not a drawable that changes with state,
			// and none gives null, whereas the platform builds a StateListDrawable of every item.
			case "selector":
				foreach (XElement item in e.Elements ("item"))
					if (!HasState (item))
						return ItemDrawable (item, file);
				return null;
			// Only the solid fill is kept: the corners, strokes, gradients and padding of the
			// platform's GradientDrawable are dropped.
			case "shape":
				XElement solid = e.Element ("solid");
				string color = solid == null ? null : (string) solid.Attribute (XName.Get ("color", AndroidNamespace));
				return new ColorDrawable (color == null ? Color.Transparent : new Color (ParseColorStateList (color).DefaultColor));
			case "layer-list":
			case "transition":
				var layers = new List<Drawable> ();
				foreach (XElement item in e.Elements ("item"))
					layers.Add (ItemDrawable (item, file));
				return e.Name.LocalName == "transition" ? new TransitionDrawable (layers.ToArray ()) : new LayerDrawable (layers.ToArray ());
			// Gravity, tiling and the other bitmap attributes are ignored.
			case "bitmap":
				return ParseDrawable ((string) e.Attribute (XName.Get ("src", AndroidNamespace)));
			case "color":
				return new ColorDrawable (new Color (ParseColorStateList ((string) e.Attribute (XName.Get ("color", AndroidNamespace))).DefaultColor));
			// The inner drawable is returned bare, without the insets, clipping, scaling or
			// rotation that the platform's wrapper applies.
			case "inset":
			case "clip":
			case "scale":
			case "rotate":
				return ItemDrawable (e, file);
			}
			throw new NotFoundException ("File " + file + ": unknown drawable <" + e.Name.LocalName + ">");
		}

		Drawable ItemDrawable (XElement item, string file)
		{
			var reference = (string) item.Attribute (XName.Get ("drawable", AndroidNamespace));
			if (reference != null)
				return ParseDrawable (reference);
			foreach (XElement child in item.Elements ())
				return ParseDrawable (child, file);
			throw new NotFoundException ("File " + file + ": <item> without a drawable");
		}

		[Register ("android/content/res/Resources$NotFoundException", DoNotGenerateAcw=true)]
		public class NotFoundException : Java.Lang.RuntimeException {

			public NotFoundException (string name)
				: base (name)
			{
			}
		}

		// The app's resource ids (from its Resource class) and values (from its packaged folder).
		sealed class Table {

			public readonly Dictionary<string, int> Ids = new Dictionary<string, int> ();
			public readonly Dictionary<int, string> Names = new Dictionary<int, string> ();
			public readonly Dictionary<string, string> Values = new Dictionary<string, string> ();
			readonly Dictionary<string, string> files = new Dictionary<string, string> ();

			public Table (Assembly app, Resources res)
			{
				foreach (Type type in app.GetTypes ()) {
					if (type.Name != "Resource" || type.IsNested)
						continue;
					foreach (Type nested in type.GetNestedTypes ()) {
						string rtype = ResType (nested.Name);
						foreach (FieldInfo field in nested.GetFields (BindingFlags.Public | BindingFlags.Static)) {
							if (field.FieldType != typeof (int) || rtype == "styleable")
								continue;
							int id = (int) field.GetValue (null);
							Ids [rtype + "/" + field.Name] = id;
							Names [id] = rtype + "/" + field.Name;
						}
					}
				}
				string root = Path.Combine (Path.GetDirectoryName (app.Location), "Resources");
				if (!Directory.Exists (root))
					return;
				var dirs = new List<KeyValuePair<int, string>> ();
				foreach (string dir in Directory.GetDirectories (root)) {
					int score = Match (Path.GetFileName (dir).Split ('-'), res);
					if (score >= 0)
						dirs.Add (new KeyValuePair<int, string> (score, dir));
				}
				dirs.Sort ((a, b) => a.Key.CompareTo (b.Key));
				foreach (var entry in dirs) {
					string rtype = Path.GetFileName (entry.Value).Split ('-') [0];
					foreach (string file in Directory.GetFiles (entry.Value)) {
						if (rtype == "values")
							LoadValues (file);
						else
							files [rtype + "/" + Path.GetFileName (file).Split ('.') [0]] = file;
					}
				}
			}

			public string File (string key)
			{
				string file;
				return files.TryGetValue (key, out file) ? file : null;
			}

			void LoadValues (string file)
			{
				foreach (XElement e in XElement.Load (file).Elements ()) {
					string name = (string) e.Attribute ("name");
					string type = e.Name.LocalName == "item" ? (string) e.Attribute ("type") : e.Name.LocalName;
					if (name == null || type == null)
						continue;
					// Other value types, such as string-array, plurals, style and fraction, are
					// skipped.
					if (type == "dimen" || type == "color" || type == "string" || type == "integer" || type == "bool" || type == "drawable")
						Values [type + "/" + name] = e.Value.Trim ();
				}
			}

			// How well the qualifiers of a folder fit the host's configuration (more is more specific),
			// or -1 when one does not. Images of any density count, the nearest to 160 dpi the most.
			static int Match (string[] parts, Resources res)
			{
				int score = 0;
				int width = res.metrics.WidthPixels, height = res.metrics.HeightPixels;
				for (int i = 1; i < parts.Length; i++) {
					string q = parts [i];
					Match m;
					if (q == "land" || q == "port") {
						if ((q == "land") != (width > height))
							return -1;
					} else if ((m = Regex.Match (q, "^v(\\d+)$")).Success) {
						if (int.Parse (m.Groups [1].Value) > SdkInt)
							return -1;
					} else if ((m = Regex.Match (q, "^(sw|w|h)(\\d+)dp$")).Success) {
						int need = int.Parse (m.Groups [2].Value);
						int have = m.Groups [1].Value == "sw" ? Math.Min (width, height) : m.Groups [1].Value == "w" ? width : height;
						if (have / res.metrics.Density < need)
							return -1;
					} else if (q == "normal" || q == "small") {
						// The baseline screen is a normal one and also fits small layouts.
					} else if ((m = Regex.Match (q, "^(l|m|h|xh|xxh|xxxh|tv|no|any)dpi$")).Success) {
						score += m.Groups [1].Value == "m" || m.Groups [1].Value == "no" ? 10 : m.Groups [1].Value == "h" ? 9 : m.Groups [1].Value == "xh" ? 8 : 7;
						continue;
					} else if (Regex.IsMatch (q, "^[a-z]{2}$")) {
						if (q != CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
							return -1;
					} else if (Regex.IsMatch (q, "^r[A-Z]{2}$")) {
						if (RegionInfo.CurrentRegion.TwoLetterISORegionName != q.Substring (1))
							return -1;
					} else {
						// A qualifier not handled here, such as notnight or finger, rules the
						// folder out, though some of these match on a device.
						return -1;
					}
					// Each matching qualifier adds the same 100, so a -fr folder and a -land
					// folder rank alike, whereas the platform ranks language above orientation.
					score += 100;
				}
				return score;
			}
		}
	}
}
