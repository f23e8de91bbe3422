// Stand-in of the Android platform: the JNI calls of the bindings. There is no Java behind it:
// a new object or class gets a fresh handle, strings live in a table, fields keep what is set,
// and method calls answer the default of their return type, unless a stand-in plays that Java
// class (RegisterJavaClass): then the stand-in answers its calls, by method name.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Android.Runtime {

	public static class JNIEnv {

		static long last_handle;
		static readonly object sync = new object ();
		static readonly Dictionary<string, IntPtr> classes = new Dictionary<string, IntPtr> ();
		static readonly Dictionary<IntPtr, string> class_names = new Dictionary<IntPtr, string> ();
		static readonly Dictionary<IntPtr, IntPtr> object_classes = new Dictionary<IntPtr, IntPtr> ();
		static readonly Dictionary<IntPtr, string> strings = new Dictionary<IntPtr, string> ();
		static readonly Dictionary<KeyValuePair<IntPtr, IntPtr>, object> fields = new Dictionary<KeyValuePair<IntPtr, IntPtr>, object> ();
		static readonly Dictionary<IntPtr, string> method_names = new Dictionary<IntPtr, string> ();
		static readonly Dictionary<IntPtr, JavaMethod> java_classes = new Dictionary<IntPtr, JavaMethod> ();

		// A Java method played by a stand-in: the object (the class for a static call), the method's
		// name and its arguments; the answer is the method's value (a handle for an object).
		public delegate object JavaMethod (IntPtr jobject, string name, JValue[] args);

		public static void RegisterJavaClass (string classname, JavaMethod call)
		{
			IntPtr klass = FindClass (classname);
			lock (sync)
				java_classes [klass] = call;
		}

		public static IntPtr Handle {
			// No JNI environment exists here, so this is always IntPtr.Zero; on a device it is the
			// calling thread's JNIEnv pointer.
			get { return IntPtr.Zero; }
		}

		static IntPtr NewHandle ()
		{
			return new IntPtr (Interlocked.Add (ref last_handle, 4));
		}

		static IntPtr NewObject (IntPtr klass)
		{
			IntPtr handle = NewHandle ();
			lock (sync)
				object_classes [handle] = klass;
			return handle;
		}

		// Classes

		public static IntPtr FindClass (string classname)
		{
			lock (sync) {
				IntPtr klass;
				// Any name, even one no Java class has, gets a handle here, where JNI raises an
				// error for a class it cannot find.
				if (!classes.TryGetValue (classname, out klass)) {
					klass = NewHandle ();
					classes [classname] = klass;
					class_names [klass] = classname;
				}
				return klass;
			}
		}

		public static IntPtr FindClass (string classname, ref IntPtr cachedJniClassHandle)
		{
			if (cachedJniClassHandle == IntPtr.Zero)
				cachedJniClassHandle = FindClass (classname);
			return cachedJniClassHandle;
		}

		public static IntPtr FindClass (Type type)
		{
			return FindClass (GetJniName (type));
		}

		// The Java name given by [Register] on the type or its nearest base, else its managed name.
		static string GetJniName (Type type)
		{
			for (Type t = type; t != null; t = t.BaseType) {
				var r = (RegisterAttribute) Attribute.GetCustomAttribute (t, typeof (RegisterAttribute), false);
				if (r != null)
					return t == type ? r.Name : type.FullName.Replace ('.', '/');
			}
			return type.FullName.Replace ('.', '/');
		}

		public static IntPtr GetObjectClass (IntPtr jobject)
		{
			lock (sync) {
				IntPtr klass;
				if (object_classes.TryGetValue (jobject, out klass))
					return klass;
			}
			// A handle made by NewString reads as java/lang/String and any other handle not made
			// by NewObject as java/lang/Object, where JNI reports the object's real class.
			return FindClass (strings.ContainsKey (jobject) ? "java/lang/String" : "java/lang/Object");
		}

		public static string GetClassNameFromInstance (IntPtr jobject)
		{
			IntPtr klass = GetObjectClass (jobject);
			lock (sync)
				return class_names [klass].Replace ('/', '.');
		}

		public static bool IsInstanceOf (IntPtr jobject, IntPtr jclass)
		{
			// No class hierarchy is known here: any live object passes.
			return jobject != IntPtr.Zero;
		}

		public static bool IsSameObject (IntPtr ref1, IntPtr ref2)
		{
			return ref1 == ref2;
		}

		// Members: each lookup answers a fresh id.

		public static IntPtr GetMethodID (IntPtr kls, string name, string signature)
		{
			return NewMethod (name);
		}

		public static IntPtr GetStaticMethodID (IntPtr jclass, string name, string signature)
		{
			return NewMethod (name);
		}

		static IntPtr NewMethod (string name)
		{
			IntPtr id = NewHandle ();
			lock (sync)
				method_names [id] = name;
			return id;
		}

		public static IntPtr GetFieldID (IntPtr jclass, string name, string sig)
		{
			// Each lookup gives a new id, even for the same field, so a value set through one
			// lookup is not seen through another, unlike JNI, where one field keeps one id.
			return NewHandle ();
		}

		public static IntPtr GetStaticFieldID (IntPtr jclass, string name, string sig)
		{
			return NewHandle ();
		}

		// Objects

		// A class a stand-in plays hears its constructor's arguments as a call of "<init>".
		public static IntPtr StartCreateInstance (IntPtr jclass, IntPtr constructorId, params JValue[] constructorParameters)
		{
			IntPtr instance = NewObject (jclass);
			Call (jclass, instance, constructorId, constructorParameters);
			return instance;
		}

		public static IntPtr StartCreateInstance (Type type, string jniCtorSignature, params JValue[] constructorParameters)
		{
			return NewObject (FindClass (type));
		}

		public static IntPtr StartCreateInstance (string jniClassName, string jniCtorSignature, params JValue[] constructorParameters)
		{
			return NewObject (FindClass (jniClassName));
		}

		public static void FinishCreateInstance (IntPtr instance, IntPtr jclass, IntPtr constructorId, params JValue[] constructorParameters)
		{
		}

		public static void FinishCreateInstance (IntPtr instance, string jniCtorSignature, params JValue[] constructorParameters)
		{
		}

		public static IntPtr AllocObject (Type type)
		{
			return NewObject (FindClass (type));
		}

		public static IntPtr NewGlobalRef (IntPtr jobject)
		{
			// The same handle comes back and the Delete*Ref calls do nothing, so no handle here is
			// ever freed, unlike JNI, where a global reference is a new handle that must be
			// deleted.
			return jobject;
		}

		public static void DeleteGlobalRef (IntPtr jobject)
		{
		}

		public static void DeleteLocalRef (IntPtr jobject)
		{
		}

		public static void DeleteWeakGlobalRef (IntPtr jobject)
		{
		}

		public static IntPtr ToJniHandle (IJavaObject value)
		{
			return value == null ? IntPtr.Zero : value.Handle;
		}

		public static IntPtr ToLocalJniHandle (IJavaObject value)
		{
			return value == null ? IntPtr.Zero : value.Handle;
		}

		// Strings

		public static IntPtr NewString (string text)
		{
			if (text == null)
				return IntPtr.Zero;
			IntPtr handle = NewHandle ();
			lock (sync)
				strings [handle] = text;
			return handle;
		}

		public static string GetString (IntPtr value, JniHandleOwnership transfer)
		{
			// The transfer argument is ignored and the string stays in the table, unlike the
			// bindings, which delete a local reference passed with DeleteLocalRef ownership.
			if (value == IntPtr.Zero)
				return null;
			lock (sync) {
				string text;
				return strings.TryGetValue (value, out text) ? text : null;
			}
		}

		// Method calls: no Java runs them, so each answers its type's default, or what the stand-in
		// playing the class answers.

		static object Call (IntPtr jclass, IntPtr jobject, IntPtr jmethod, JValue[] parms)
		{
			JavaMethod call;
			string name;
			lock (sync) {
				if (!java_classes.TryGetValue (jclass, out call) || !method_names.TryGetValue (jmethod, out name))
					return null;
			}
			return call (jobject, name, parms);
		}

		static T Call<T> (IntPtr jclass, IntPtr jobject, IntPtr jmethod, JValue[] parms)
		{
			object value = Call (jclass, jobject, jmethod, parms);
			return value is T ? (T) value : default (T);
		}

		public static void CallVoidMethod (IntPtr jobject, IntPtr jmethod, params JValue[] parms) { Call (GetObjectClass (jobject), jobject, jmethod, parms); }
		public static bool CallBooleanMethod (IntPtr jobject, IntPtr jmethod, params JValue[] parms) { return Call<bool> (GetObjectClass (jobject), jobject, jmethod, parms); }
		public static int CallIntMethod (IntPtr jobject, IntPtr jmethod, params JValue[] parms) { return Call<int> (GetObjectClass (jobject), jobject, jmethod, parms); }
		public static long CallLongMethod (IntPtr jobject, IntPtr jmethod, params JValue[] parms) { return Call<long> (GetObjectClass (jobject), jobject, jmethod, parms); }
		public static float CallFloatMethod (IntPtr jobject, IntPtr jmethod, params JValue[] parms) { return Call<float> (GetObjectClass (jobject), jobject, jmethod, parms); }
		public static double CallDoubleMethod (IntPtr jobject, IntPtr jmethod, params JValue[] parms) { return Call<double> (GetObjectClass (jobject), jobject, jmethod, parms); }
		public static IntPtr CallObjectMethod (IntPtr jobject, IntPtr jmethod, params JValue[] parms) { return Call<IntPtr> (GetObjectClass (jobject), jobject, jmethod, parms); }

		public static void CallNonvirtualVoidMethod (IntPtr jobject, IntPtr jclass, IntPtr jmethod, params JValue[] parms) { Call (jclass, jobject, jmethod, parms); }
		public static bool CallNonvirtualBooleanMethod (IntPtr jobject, IntPtr jclass, IntPtr jmethod, params JValue[] parms) { return Call<bool> (jclass, jobject, jmethod, parms); }
		public static int CallNonvirtualIntMethod (IntPtr jobject, IntPtr jclass, IntPtr jmethod, params JValue[] parms) { return Call<int> (jclass, jobject, jmethod, parms); }
		public static long CallNonvirtualLongMethod (IntPtr jobject, IntPtr jclass, IntPtr jmethod, params JValue[] parms) { return Call<long> (jclass, jobject, jmethod, parms); }
		public static float CallNonvirtualFloatMethod (IntPtr jobject, IntPtr jclass, IntPtr jmethod, params JValue[] parms) { return Call<float> (jclass, jobject, jmethod, parms); }
		public static IntPtr CallNonvirtualObjectMethod (IntPtr jobject, IntPtr jclass, IntPtr jmethod, params JValue[] parms) { return Call<IntPtr> (jclass, jobject, jmethod, parms); }

		public static void CallStaticVoidMethod (IntPtr jclass, IntPtr jmethod, params JValue[] parms) { Call (jclass, jclass, jmethod, parms); }
		public static bool CallStaticBooleanMethod (IntPtr jclass, IntPtr jmethod, params JValue[] parms) { return Call<bool> (jclass, jclass, jmethod, parms); }
		public static int CallStaticIntMethod (IntPtr jclass, IntPtr jmethod, params JValue[] parms) { return Call<int> (jclass, jclass, jmethod, parms); }
		public static long CallStaticLongMethod (IntPtr jclass, IntPtr jmethod, params JValue[] parms) { return Call<long> (jclass, jclass, jmethod, parms); }
		public static IntPtr CallStaticObjectMethod (IntPtr jclass, IntPtr jmethod, params JValue[] parms) { return Call<IntPtr> (jclass, jclass, jmethod, parms); }

		// Fields keep what is set, per object and field id.

		static T GetField<T> (IntPtr jobject, IntPtr jfieldID)
		{
			lock (sync) {
				object value;
				return fields.TryGetValue (new KeyValuePair<IntPtr, IntPtr> (jobject, jfieldID), out value) ? (T) value : default (T);
			}
		}

		static void PutField (IntPtr jobject, IntPtr jfieldID, object value)
		{
			lock (sync)
				fields [new KeyValuePair<IntPtr, IntPtr> (jobject, jfieldID)] = value;
		}

		public static IntPtr GetObjectField (IntPtr jobject, IntPtr jfieldID) { return GetField<IntPtr> (jobject, jfieldID); }
		public static bool GetBooleanField (IntPtr jobject, IntPtr jfieldID) { return GetField<bool> (jobject, jfieldID); }
		public static int GetIntField (IntPtr jobject, IntPtr jfieldID) { return GetField<int> (jobject, jfieldID); }
		public static long GetLongField (IntPtr jobject, IntPtr jfieldID) { return GetField<long> (jobject, jfieldID); }
		public static float GetFloatField (IntPtr jobject, IntPtr jfieldID) { return GetField<float> (jobject, jfieldID); }

		public static void SetField (IntPtr jobject, IntPtr jfieldID, IntPtr val) { PutField (jobject, jfieldID, val); }
		public static void SetField (IntPtr jobject, IntPtr jfieldID, bool val) { PutField (jobject, jfieldID, val); }
		public static void SetField (IntPtr jobject, IntPtr jfieldID, int val) { PutField (jobject, jfieldID, val); }
		public static void SetField (IntPtr jobject, IntPtr jfieldID, long val) { PutField (jobject, jfieldID, val); }
		public static void SetField (IntPtr jobject, IntPtr jfieldID, float val) { PutField (jobject, jfieldID, val); }
	}
}
