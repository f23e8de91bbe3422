// Stand-in of the Android platform: maps Java class names to the managed types of the bindings.
using System;
using System.Collections.Generic;

namespace Android.Runtime {

	public static class TypeManager {

		static readonly Dictionary<string, Converter<string, Type>> packages = new Dictionary<string, Converter<string, Type>> ();

		public static void RegisterPackages (string[] packages, Converter<string, Type>[] lookups)
		{
			lock (TypeManager.packages) {
				for (int i = 0; i < packages.Length; i++)
					TypeManager.packages [packages [i]] = lookups [i];
			}
		}

		// Each mapping is "java/Name:Managed.Name", nested types written Outer/Inner.
		public static string LookupTypeMapping (string[] mappings, string javaType)
		{
			string prefix = javaType + ":";
			foreach (string m in mappings)
				if (m.StartsWith (prefix, StringComparison.Ordinal))
					return m.Substring (prefix.Length).Replace ('/', '+');
			return null;
		}

		// The managed type registered for a Java class name ("a/b/C"), or null.
		public static Type GetJavaToManagedType (string javaClass)
		{
			if (javaClass == null)
				return null;
			int slash = javaClass.LastIndexOf ('/');
			string package = slash < 0 ? "" : javaClass.Substring (0, slash);
			Converter<string, Type> lookup;
			lock (packages) {
				if (!packages.TryGetValue (package, out lookup))
					return null;
			}
			return lookup (javaClass);
		}
	}
}
