/*
 * Registers Java package type lookups with TypeManager; RegisterPackages passes empty arrays, and
 * Lookup turns a mapped type name into a Type or null.
 */
using System;
using Android.Runtime;

namespace Java.Interop {
	internal class __TypeRegistrations {
		public __TypeRegistrations ()
		{
		}

		public static void RegisterPackages ()
		{
			TypeManager.RegisterPackages (new string[0] {}, new Converter<string, Type> [0] {});
		}
		static Type Lookup (string[] mappings, string javaType)
		{
			string type = TypeManager.LookupTypeMapping (mappings, javaType);
			return type != null ? Type.GetType (type) : null;
		}
	}
}
