using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Views;
using Syroza.Selbevio.Localization;
using Syroza.Selbevio.UI;
using Syroza.Selbevio.UI.Views;
using Selbevio.Android.Activities;
using Selbevio.Android.UI.ActionBar;

namespace Selbevio.Android.Fragments
{
	/// <summary>
	/// Root of every screen. Subclasses build their views in CreateView and name their presenters
	/// in CreatePresenters; the presenters are made once the view exists and disposed with it.
	/// A fragment with a header drives the activity's action bar through HeaderView.
	/// </summary>
	public abstract class BaseFragment : global::Android.Support.V4.App.Fragment, IHeaderedView
	{
		private readonly List<Func<IDisposable>> presenter_factories = new List<Func<IDisposable>> ();
		private readonly List<IDisposable> presenters = new List<IDisposable> ();
		private bool view_created;

		protected BaseFragment ()
		{
		}

		public IAndroidHeaderView HeaderView { get; private set; }

		IHeaderView IHeaderedView.HeaderView {
			get { return HeaderView; }
		}

		/// <summary>
		/// True when shown inside a ModalFragmentWrapper.
		/// </summary>
		public bool IsModal {
			get { return ParentFragment is ModalFragmentWrapper; }
		}

		/// <summary>
		/// Layout the ModalFragmentWrapper uses around this fragment; 0 keeps the wrapper's own.
		/// </summary>
		public virtual int ModalLayoutResource {
			get { return 0; }
		}

		public virtual bool ReloadOnOrientationChange {
			get { return false; }
		}

		public virtual bool ShouldBeTransparent {
			get { return false; }
		}

		public virtual bool IsFooterEnabled {
			get { return true; }
		}

		public virtual bool RequiresActionBarMargin {
			get { return true; }
		}

		protected virtual bool ViewHasHeader {
			get { return true; }
		}

		/// <summary>
		/// False for the fragments that sit beside the content (navigation, player): they leave
		/// the activity's action bar, footer and margins alone.
		/// </summary>
		protected virtual bool IsMainFragment {
			get { return true; }
		}

		protected virtual View CreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			return null;
		}

		protected virtual void DestroyView ()
		{
		}

		protected virtual void CreatePresenters (Bundle savedInstanceState)
		{
		}

		/// <summary>
		/// Before the view exists the factory is kept and run right after CreateView; afterwards
		/// it runs at once.
		/// </summary>
		protected void AddPresenter<TPresenter> (Func<TPresenter> factory) where TPresenter : IDisposable
		{
			if (view_created) {
				presenters.Add (factory ());
			} else {
				presenter_factories.Add (() => factory ());
			}
		}

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var activity = Activity as BaseFragmentActivity;
			HasOptionsMenu = activity != null && activity.ShouldHaveOptionsMenu;
			if (ViewHasHeader && IsMainFragment && HeaderView == null && activity != null && activity.SupportActionBar != null) {
				var arguments = Arguments;
				bool is_top_view = arguments != null && arguments.GetString (NavigationManager.EXTRAS_TOP_VIEW) == true.ToString ();
				HeaderView = new ActionBarProxy (activity, is_top_view, activity.ShouldHaveSlidingMenu);
			}

			presenter_factories.Clear ();
			CreatePresenters (savedInstanceState);

			var view = CreateView (inflater, container, savedInstanceState);

			view_created = true;
			foreach (var factory in presenter_factories) {
				presenters.Add (factory ());
			}
			presenter_factories.Clear ();

			return view;
		}

		public override void OnStart ()
		{
			base.OnStart ();

			if (HeaderView != null && !IsModal) {
				var proxy = HeaderView as ActionBarProxy;
				if (proxy != null) {
					proxy.OnStart ();
				}
			}
		}

		public override void OnResume ()
		{
			base.OnResume ();

			var activity = Activity as BaseFragmentActivity;
			if (activity != null && IsMainFragment && !IsModal) {
				if (RequiresActionBarMargin) {
					activity.EnableContainerTopMargin ();
				} else {
					activity.DisableContainerTopMargin ();
				}
				activity.IsFooterEnabled = IsFooterEnabled;
			}
		}

		public override void OnStop ()
		{
			if (HeaderView != null && !IsModal) {
				var proxy = HeaderView as ActionBarProxy;
				if (proxy != null) {
					proxy.OnStop ();
				}
			}

			base.OnStop ();
		}

		public override void OnDestroyView ()
		{
			view_created = false;
			presenter_factories.Clear ();

			// Presenters go first so none of them calls into views being torn down.
			foreach (var presenter in presenters) {
				presenter.Dispose ();
			}
			presenters.Clear ();

			DestroyView ();

			base.OnDestroyView ();
		}

		public override void OnDestroy ()
		{
			if (HeaderView != null) {
				var proxy = HeaderView as ActionBarProxy;
				if (proxy != null) {
					proxy.Dispose ();
				}
				HeaderView = null;
			}

			base.OnDestroy ();
		}

		/// <summary>
		/// A modal fragment dismisses its wrapper; any other goes back as the Back key would.
		/// </summary>
		public virtual void Close ()
		{
			var wrapper = ParentFragment as ModalFragmentWrapper;
			if (wrapper != null) {
				wrapper.Dismiss ();
			} else if (Activity != null) {
				Activity.OnBackPressed ();
			}
		}

		public virtual string MenuTitleForScopeAction (ScopeAction action)
		{
			return SelbevioCatalog.GetScopeActionTitle (action);
		}

		/// <summary>
		/// Forwarded from the activity; true when the key was handled here.
		/// </summary>
		public virtual bool OnKeyUp (Keycode keyCode, KeyEvent keyEvent)
		{
			return false;
		}

		public virtual bool OnTouchEventIntercepted (MotionEvent e)
		{
			return false;
		}

		public virtual void OnSideNavOpen ()
		{
		}

		public virtual void OnSideNavClose ()
		{
		}

		public virtual void OnKeyboardShown ()
		{
		}

		public virtual void OnKeyboardHidden ()
		{
		}

		protected virtual void OnReloadPressed (IMenuItem item)
		{
		}
	}
}
