// Stand-in of the Android platform: android.widget.RemoteViewsService, the service that gives a collection
// widget the factory of its items.
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Android.Widget {

	[Register ("android/widget/RemoteViewsService", DoNotGenerateAcw=true)]
	public abstract class RemoteViewsService : Service {

		public abstract IRemoteViewsFactory OnGetViewFactory (Intent intent);

		public override IBinder OnBind (Intent intent)
		{
			return new FactoryBinder (OnGetViewFactory (intent));
		}

		// What the launcher binds to: the factory of the widget's items.
		internal sealed class FactoryBinder : Binder {

			internal FactoryBinder (IRemoteViewsFactory factory)
			{
				Factory = factory;
			}

			internal IRemoteViewsFactory Factory { get; private set; }
		}

		[Register ("android/widget/RemoteViewsService$RemoteViewsFactory", "", "")]
		public interface IRemoteViewsFactory : IJavaObject {
			int Count { get; }
			bool HasStableIds { get; }
			RemoteViews LoadingView { get; }
			int ViewTypeCount { get; }
			long GetItemId (int position);
			RemoteViews GetViewAt (int position);
			void OnCreate ();
			void OnDataSetChanged ();
			void OnDestroy ();
		}
	}
}
