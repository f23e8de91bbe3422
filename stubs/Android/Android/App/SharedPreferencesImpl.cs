// Stand-in of the Android platform: android.app.SharedPreferencesImpl, a preferences store kept in a
// file in the platform's format (<map> of <string>, <boolean>, <int>, <long>, <float> entries).
// A typed read of a value of another type throws ClassCastException, as on a device.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml.Linq;
using Android.Content;

namespace Android.App {

	sealed class SharedPreferencesImpl : Java.Lang.Object, ISharedPreferences {

		readonly string path;
		readonly Dictionary<string, object> map = new Dictionary<string, object> ();

		/// <summary>
		/// The file is read at once, in the constructor; on Android the file is read on a
		/// background thread, and each read waits until that load is done.
		/// </summary>
		public SharedPreferencesImpl (string path)
		{
			this.path = path;
			if (!File.Exists (path))
				return;
			foreach (XElement e in XDocument.Load (path).Root.Elements ()) {
				string name = (string) e.Attribute ("name");
				string value = (string) e.Attribute ("value");
				// Only these five element kinds are read here; others, such as the platform's
				// <set> of strings, are skipped.
				switch (e.Name.LocalName) {
				case "string": map [name] = e.Value; break;
				case "boolean": map [name] = bool.Parse (value); break;
				case "int": map [name] = int.Parse (value, CultureInfo.InvariantCulture); break;
				case "long": map [name] = long.Parse (value, CultureInfo.InvariantCulture); break;
				case "float": map [name] = float.Parse (value, CultureInfo.InvariantCulture); break;
				}
			}
		}

		T Get<T> (string key, T defValue)
		{
			lock (map) {
				object value;
				if (!map.TryGetValue (key, out value))
					return defValue;
				if (!(value is T))
					throw new Java.Lang.ClassCastException (value.GetType ().Name + " cannot be cast to " + typeof (T).Name);
				return (T) value;
			}
		}

		public bool Contains (string key)
		{
			lock (map)
				return map.ContainsKey (key);
		}

		public bool GetBoolean (string key, bool defValue)
		{
			return Get (key, defValue);
		}

		public int GetInt (string key, int defValue)
		{
			return Get (key, defValue);
		}

		public long GetLong (string key, long defValue)
		{
			return Get (key, defValue);
		}

		public string GetString (string key, string defValue)
		{
			return Get (key, defValue);
		}

		public ISharedPreferencesEditor Edit ()
		{
			return new Editor (this);
		}

		void Write ()
		{
			var root = new XElement ("map");
			foreach (var entry in map) {
				object v = entry.Value;
				string type = v is bool ? "boolean" : v is int ? "int" : v is long ? "long" : v is float ? "float" : "string";
				var e = new XElement (type, new XAttribute ("name", entry.Key));
				if (type == "string")
					e.Value = (string) v;
				else
					e.Add (new XAttribute ("value", type == "boolean" ? ((bool) v ? "true" : "false") : System.Convert.ToString (v, CultureInfo.InvariantCulture)));
				root.Add (e);
			}
			Directory.CreateDirectory (Path.GetDirectoryName (path));
			new XDocument (new XDeclaration ("1.0", "utf-8", "yes"), root).Save (path);
		}

		sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor {

			readonly SharedPreferencesImpl prefs;
			bool clear;

			public Editor (SharedPreferencesImpl prefs)
			{
				this.prefs = prefs;
			}

			public ISharedPreferencesEditor Clear ()
			{
				clear = true;
				return this;
			}

			public bool Commit ()
			{
				lock (prefs.map) {
					if (clear)
						prefs.map.Clear ();
					clear = false;
					try {
						// The file is written on every commit here; Android skips the write when
						// the commit changed nothing.
						prefs.Write ();
						return true;
					} catch (IOException) {
						return false;
					}
				}
			}
		}
	}
}
