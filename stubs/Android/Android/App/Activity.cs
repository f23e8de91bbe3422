// Stand-in of the Android platform: android.app.Activity, a screen of the app. ActivityThread makes it
// and runs its lifecycle; its content sits in its window's decor view.
using System;
using Android.Content;
using Android.Content.Res;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App {

	[Register ("android/app/Activity", DoNotGenerateAcw=true)]
	public class Activity : ContextThemeWrapper {

		const int Created = 1, Started = 2, ResumedState = 3;

		int state;
		Window window;
		LoaderManager loader_manager;

		public Activity ()
		{
		}

		protected Activity (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		internal void Attach (Context application, Intent intent, Activity resultTo, int requestCode)
		{
			AttachBaseContext (application);
			Intent = intent;
			ResultTo = resultTo;
			RequestCode = requestCode;
		}

		internal Activity ResultTo { get; private set; }
		internal int RequestCode { get; private set; }
		internal Result ResultCode { get; private set; }
		internal Intent ResultData { get; private set; }

		internal bool Resumed {
			get { return state == ResumedState; }
		}

		public Application Application {
			get { return ApplicationContext as Application; }
		}

		public virtual Intent Intent { get; set; }

		public virtual bool IsFinishing { get; private set; }

		public virtual ComponentName ComponentName {
			get { return new ComponentName (this, Java.Lang.Class.FromType (GetType ())); }
		}

		public virtual Window Window {
			get { return window ?? (window = new Window (this)); }
		}

		public virtual LayoutInflater LayoutInflater {
			get { return (LayoutInflater) GetSystemService (LayoutInflaterService); }
		}

		public virtual MenuInflater MenuInflater {
			get { return new MenuInflater (this); }
		}

		public virtual LoaderManager LoaderManager {
			get { return loader_manager ?? (loader_manager = new LoaderManager ()); }
		}

		public Stream VolumeControlStream { get; set; }

		public virtual View FindViewById (int id)
		{
			return Window.DecorView.FindViewById (id);
		}

		public T FindViewById<T> (int id) where T : View
		{
			return (T) FindViewById (id);
		}

		public virtual void SetContentView (View view)
		{
			var decor = (ViewGroup) Window.DecorView;
			decor.RemoveAllViews ();
			decor.AddView (view);
		}

		public virtual void SetContentView (int layoutResID)
		{
			var decor = (ViewGroup) Window.DecorView;
			decor.RemoveAllViews ();
			LayoutInflater.Inflate (layoutResID, decor);
		}

		public virtual void Finish ()
		{
			if (IsFinishing)
				return;
			IsFinishing = true;
			ActivityThread.Finish (this);
		}

		public void SetResult (Result resultCode)
		{
			SetResult (resultCode, null);
		}

		public void SetResult (Result resultCode, Intent data)
		{
			ResultCode = resultCode;
			ResultData = data;
		}

		public virtual void StartActivityForResult (Intent intent, int requestCode)
		{
			ActivityThread.StartActivity (this, intent, requestCode);
		}

		// The menu is made from the view's context menu listener; the user picks from it.
		public virtual void OpenContextMenu (View view)
		{
			view.ShowContextMenu ();
		}

		// The callback fills the mode's menu; a callback that declines leaves no mode. A new mode ends the one shown.
		public virtual ActionMode StartActionMode (ActionMode.ICallback callback)
		{
			if (ShownActionMode != null)
				ShownActionMode.Finish ();
			var menu = new MenuBuilder ();
			var mode = new ActionMode { Activity = this, Callback = callback, Menu = menu };
			if (!callback.OnCreateActionMode (mode, menu))
				return null;
			callback.OnPrepareActionMode (mode, menu);
			ShownActionMode = mode;
			return mode;
		}

		// The contextual action bar shown over the action bar, if any.
		internal ActionMode ShownActionMode;

		// The options menu is made afresh each time the device shows it, so there is nothing to redo.
		public virtual void InvalidateOptionsMenu ()
		{
		}

		// The options menu panel (feature 0): the device makes it when a person opens the menu and hands
		// it the item picked.
		public virtual bool OnCreatePanelMenu (int featureId, IMenu menu)
		{
			return OnCreateOptionsMenu (menu);
		}

		public virtual bool OnPreparePanel (int featureId, View view, IMenu menu)
		{
			return OnPrepareOptionsMenu (menu);
		}

		public virtual bool OnMenuItemSelected (int featureId, IMenuItem item)
		{
			return OnOptionsItemSelected (item);
		}

		public virtual bool OnCreateOptionsMenu (IMenu menu)
		{
			return true;
		}

		public virtual bool OnPrepareOptionsMenu (IMenu menu)
		{
			return true;
		}

		public virtual bool OnOptionsItemSelected (IMenuItem item)
		{
			return false;
		}

		public virtual void OverridePendingTransition (int enterAnim, int exitAnim)
		{
		}

		internal void PerformNewIntent (Intent intent)
		{
			OnNewIntent (intent);
		}

		// One that finishes in OnCreate is neither started nor resumed, only destroyed.
		internal void PerformCreate ()
		{
			OnCreate (null);
			state = Created;
			if (!IsFinishing)
				PerformResume ();
		}

		internal void PerformResume ()
		{
			if (state == Created) {
				OnStart ();
				state = Started;
			}
			if (state == Started) {
				OnResume ();
				state = ResumedState;
				Window.DecorView.DispatchAttachedToWindow (true);
			}
		}

		internal void PerformPause ()
		{
			if (state != ResumedState)
				return;
			OnPause ();
			state = Started;
		}

		internal void PerformStop ()
		{
			PerformPause ();
			if (state != Started)
				return;
			OnStop ();
			state = Created;
		}

		internal void PerformDestroy ()
		{
			PerformStop ();
			if (state != Created)
				return;
			OnDestroy ();
			if (loader_manager != null)
				loader_manager.Destroy ();
			state = 0;
			Window.DecorView.DispatchAttachedToWindow (false);
		}

		protected virtual void OnCreate (Bundle savedInstanceState)
		{
		}

		protected virtual void OnStart ()
		{
		}

		protected virtual void OnResume ()
		{
		}

		protected virtual void OnPause ()
		{
		}

		protected virtual void OnStop ()
		{
		}

		protected virtual void OnDestroy ()
		{
		}

		protected virtual void OnNewIntent (Intent intent)
		{
		}

		protected virtual void OnActivityResult (int requestCode, Result resultCode, Intent data)
		{
		}

		internal void DispatchActivityResult (int requestCode, Result resultCode, Intent data)
		{
			OnActivityResult (requestCode, resultCode, data);
		}

		public virtual void OnConfigurationChanged (Configuration newConfig)
		{
		}

		public virtual void OnBackPressed ()
		{
			Finish ();
		}

		// Back is taken when pressed and acted on when released.
		public virtual bool OnKeyDown (Keycode keyCode, KeyEvent e)
		{
			return keyCode == Keycode.Back;
		}

		public virtual bool OnKeyUp (Keycode keyCode, KeyEvent e)
		{
			if (keyCode != Keycode.Back)
				return false;
			OnBackPressed ();
			return true;
		}

		// There is no search dialog on this host: nothing starts.
		public virtual bool OnSearchRequested ()
		{
			return false;
		}

		public virtual void OnCreateContextMenu (IContextMenu menu, View v, IContextMenuContextMenuInfo menuInfo)
		{
		}

		public virtual bool OnContextItemSelected (IMenuItem item)
		{
			return false;
		}
	}
}
