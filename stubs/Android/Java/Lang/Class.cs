// Stand-in of the Android platform: java.lang.Class. There is no Java class path: a class is
// known only through its managed type or a binding's type registration.
using System;
using Android.Runtime;

namespace Java.Lang {

	[Register ("java/lang/Class", DoNotGenerateAcw=true)]
	public sealed class Class : Object {

		Class (string name, Type type)
		{
			Name = name;
			Type = type;
		}

		// The Java name: the type's [Register] name, else its managed name.
		public string Name { get; private set; }

		internal Type Type { get; private set; }

		public static Class FromType (Type type)
		{
			var r = (RegisterAttribute) Attribute.GetCustomAttribute (type, typeof (RegisterAttribute), false);
			return new Class (r != null ? r.Name.Replace ('/', '.') : type.FullName, type);
		}

		public static Class ForName (string className)
		{
			Type type = TypeManager.GetJavaToManagedType (className.Replace ('.', '/'));
			if (type == null)
				throw new ClassNotFoundException (className);
			return new Class (className, type);
		}

		// No Java methods stand behind a class here.
		public Reflect.Method GetMethod (string name, params Class [] parameterTypes)
		{
			throw new NoSuchMethodException (Name + "." + name);
		}

		public override string ToString ()
		{
			return "class " + Name;
		}
	}
}
