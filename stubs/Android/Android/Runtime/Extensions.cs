// Stand-in of the Android platform: JavaCast, the cast of a peer to another binding type.
using System;

namespace Android.Runtime {

	public static class Extensions {

		public static TResult JavaCast<TResult> (this IJavaObject instance)
			where TResult : class, IJavaObject
		{
			if (instance == null)
				return null;
			return instance as TResult ?? Java.Lang.Object.GetObject<TResult> (instance.Handle, JniHandleOwnership.DoNotTransfer);
		}
	}
}
