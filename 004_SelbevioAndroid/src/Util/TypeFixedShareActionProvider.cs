/*
 * Subclasses the support library's share action provider, adding only a constructor that binds an
 * existing Java instance by its JNI handle.
 */
using System;
using Android.Util;
using Android.Content;
using Android.Runtime;

namespace Selbevio.Android.Util
{
	public class TypeFixedShareActionProvider : global::Android.Support.V7.Widget.ShareActionProvider
	{
		/// <summary>
		/// DoNotTransfer leaves ownership of the passed reference with the caller; the wrapper does
		/// not take it over.
		/// </summary>
		public TypeFixedShareActionProvider (IntPtr handle) : base (handle, JniHandleOwnership.DoNotTransfer)
		{

		}
	}
}
