// Stand-in of the Android support library v4: android.support.v4.app.Fragment. Its FragmentManager
// attaches it to the activity and moves it through the lifecycle; arguments, tag and view are kept.
using System;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.Support.V4.App {

	using View = global::Android.Views.View;

	[Register ("android/support/v4/app/Fragment", DoNotGenerateAcw=true)]
	public class Fragment : Java.Lang.Object, View.IOnCreateContextMenuListener {

		internal FragmentActivity activity;
		internal FragmentManager manager;
		internal Fragment parent;
		internal FragmentManager child_manager;
		internal int container_id;
		internal string tag;
		internal bool added;
		internal int state;
		View view;

		public Fragment ()
		{
		}

		protected Fragment (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		public FragmentActivity Activity {
			get { return activity; }
		}

		/// <summary>
		/// Arguments can be set at any time here; the support library throws IllegalStateException
		/// when arguments are set on a fragment that is already active.
		/// </summary>
		public Bundle Arguments { get; set; }

		public virtual View View {
			get { return view; }
		}

		public string Tag {
			get { return tag; }
		}

		public Fragment ParentFragment {
			get { return parent; }
		}

		// Made on first use; it follows this fragment through the lifecycle.
		public FragmentManager ChildFragmentManager {
			get {
				if (child_manager == null) {
					child_manager = new FragmentManager (null, this);
					child_manager.state = state;
				}
				return child_manager;
			}
		}

		public bool IsAdded {
			get { return activity != null && added; }
		}

		// The stand-in's transactions offer no Detach, so a fragment is never detached.
		public bool IsDetached {
			get { return false; }
		}

		public Resources Resources {
			get {
				if (activity == null)
					throw new Java.Lang.IllegalStateException ("Fragment " + this + " not attached to Activity");
				return activity.Resources;
			}
		}

		public virtual void OnAttach (Android.App.Activity activity)
		{
		}

		public virtual void OnCreate (Bundle savedInstanceState)
		{
		}

		public virtual View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			return null;
		}

		public virtual void OnViewCreated (View view, Bundle savedInstanceState)
		{
		}

		public virtual void OnActivityCreated (Bundle savedInstanceState)
		{
		}

		public virtual void OnStart ()
		{
		}

		public virtual void OnResume ()
		{
		}

		public virtual void OnPause ()
		{
		}

		public virtual void OnStop ()
		{
		}

		public virtual void OnDestroyView ()
		{
		}

		public virtual void OnDestroy ()
		{
		}

		public virtual void OnSaveInstanceState (Bundle outState)
		{
		}

		public virtual void OnConfigurationChanged (Configuration newConfig)
		{
		}

		public virtual void OnActivityResult (int requestCode, int resultCode, Intent data)
		{
		}

		// Whether the fragment adds items to its activity's options menu.
		public bool HasOptionsMenu { get; set; }

		public void SetHasOptionsMenu (bool hasMenu)
		{
			// Only the flag is stored; the support library also has the host redraw its options
			// menu when the value changes on an added fragment that is shown.
			HasOptionsMenu = hasMenu;
		}

		public virtual void OnCreateOptionsMenu (IMenu menu, MenuInflater inflater)
		{
		}

		public virtual void OnPrepareOptionsMenu (IMenu menu)
		{
		}

		public virtual bool OnOptionsItemSelected (IMenuItem item)
		{
			return false;
		}

		public virtual void OnCreateContextMenu (IContextMenu menu, View v, IContextMenuContextMenuInfo menuInfo)
		{
			Activity.OnCreateContextMenu (menu, v, menuInfo);
		}

		public virtual bool OnContextItemSelected (IMenuItem item)
		{
			return false;
		}

		public virtual void RegisterForContextMenu (View view)
		{
			view.SetOnCreateContextMenuListener (this);
		}

		public virtual void UnregisterForContextMenu (View view)
		{
			view.SetOnCreateContextMenuListener (null);
		}

		public virtual void StartActivityForResult (Intent intent, int requestCode)
		{
			if (activity == null)
				throw new Java.Lang.IllegalStateException ("Fragment " + this + " not attached to Activity");
			activity.StartActivityFromFragment (this, intent, requestCode);
		}

		internal virtual LayoutInflater GetLayoutInflater (Bundle savedInstanceState)
		{
			return LayoutInflater.From (activity);
		}

		// Steps the fragment up or down to the given state: 0 none, 1 created (view made and put in
		// its container), 2 started, 3 resumed. Its child fragments follow.
		internal void MoveToState (int newState)
		{
			while (state < newState) {
				state++;
				if (state == 1) {
					activity = manager.Host;
					OnAttach (activity);
					// The saved state is always null here, whereas Android passes a re-created
					// fragment its saved state in these callbacks.
					OnCreate (null);
					ViewGroup container = manager.FindContainer (container_id);
					view = OnCreateView (GetLayoutInflater (null), container, null);
					if (view != null) {
						if (container != null)
							container.AddView (view);
						OnViewCreated (view, null);
					}
					OnActivityCreated (null);
				} else if (state == 2) {
					OnStart ();
				} else {
					OnResume ();
				}
				if (child_manager != null)
					child_manager.DispatchState (state);
			}
			while (state > newState) {
				if (child_manager != null)
					child_manager.DispatchState (state - 1);
				if (state == 3) {
					OnPause ();
				} else if (state == 2) {
					OnStop ();
				} else {
					OnDestroyView ();
					if (view != null && view.Parent is ViewGroup)
						((ViewGroup) view.Parent).RemoveView (view);
					view = null;
					OnDestroy ();
					activity = null;
				}
				state--;
			}
		}
	}
}
