// Stand-in of the Android platform: android.content.ComponentName, a package and a class in it.
using System;
using Android.Runtime;

namespace Android.Content {

	[Register ("android/content/ComponentName", DoNotGenerateAcw=true)]
	public sealed class ComponentName : Java.Lang.Object {

		/// <summary>
		/// Null names are taken as they are here; Android's constructor throws NullPointerException
		/// for a null package or class.
		/// </summary>
		public ComponentName (string pkg, string cls)
		{
			PackageName = pkg;
			ClassName = cls;
		}

		public ComponentName (Context pkg, string cls)
			: this (pkg.PackageName, cls)
		{
		}

		public ComponentName (Context pkg, Java.Lang.Class cls)
			: this (pkg.PackageName, cls.Name)
		{
		}

		public string PackageName { get; private set; }
		public string ClassName { get; private set; }

		public string FlattenToString ()
		{
			return PackageName + "/" + ClassName;
		}

		public override bool Equals (object obj)
		{
			var other = obj as ComponentName;
			return other != null && other.PackageName == PackageName && other.ClassName == ClassName;
		}

		public override int GetHashCode ()
		{
			return FlattenToString ().GetHashCode ();
		}

		public override string ToString ()
		{
			return "ComponentInfo{" + FlattenToString () + "}";
		}
	}
}
