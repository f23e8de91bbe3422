// Stand-in of the Android platform: android.app.Application, the app's process-wide context. The first
// one made is the app's (Application.Context).
using System;
using Android.Content;
using Android.Runtime;

namespace Android.App {

	[Register ("android/app/Application", DoNotGenerateAcw=true)]
	public class Application : ContextWrapper {

		static Context context;

		public Application ()
			: base ((Context) null)
		{
			Register ();
		}

		protected Application (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
			Register ();
		}

		void Register ()
		{
			lock (typeof (Application)) {
				if (context == null)
					context = this;
			}
		}

		public static Context Context {
			get { return context; }
		}

		public override Context ApplicationContext {
			get { return this; }
		}

		public virtual void OnCreate ()
		{
		}

		public virtual void OnLowMemory ()
		{
		}

		public virtual void OnTerminate ()
		{
		}
	}
}
