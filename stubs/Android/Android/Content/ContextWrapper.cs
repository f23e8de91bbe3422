// Stand-in of the Android platform: android.content.ContextWrapper, a context that answers from the
// context it wraps (when it has one) for what belongs to that context.
using System;
using Android.Content.Res;
using Android.Runtime;

namespace Android.Content {

	[Register ("android/content/ContextWrapper", DoNotGenerateAcw=true)]
	public class ContextWrapper : Context {

		Context base_context;

		public ContextWrapper (Context @base)
		{
			base_context = @base;
		}

		protected ContextWrapper (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		public virtual Context BaseContext {
			get { return base_context; }
		}

		protected virtual void AttachBaseContext (Context @base)
		{
			base_context = @base;
		}

		public override Resources Resources {
			get { return base_context != null ? base_context.Resources : base.Resources; }
		}

		// A layout inflater is the wrapper's own, so that the views it makes have this context.
		public override Java.Lang.Object GetSystemService (string name)
		{
			return base_context != null && name != LayoutInflaterService ? base_context.GetSystemService (name) : base.GetSystemService (name);
		}
	}
}
