// Stand-in of the Android support library v7 (appcompat): android.support.v7.app.ActionBar. It keeps
// title, visibility, tabs and the navigation list, and tells the tab and navigation listeners about
// selections as the real bar does; logo and background are only drawn, so they are not kept.
using System.Collections.Generic;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Widget;
using FragmentTransaction = Android.Support.V4.App.FragmentTransaction;

namespace Android.Support.V7.App {

	[Register ("android/support/v7/app/ActionBar", DoNotGenerateAcw=true)]
	public class ActionBar : Java.Lang.Object {

		const int NavigationModeStandard = 0;
		const int NavigationModeList = 1;
		const int NavigationModeTabs = 2;

		readonly ActionBarActivity activity;
		readonly List<Tab> tabs = new List<Tab> ();
		Tab selected_tab;
		int saved_tab_position = -1;
		int navigation_mode;
		ISpinnerAdapter list_adapter;
		IOnNavigationListener list_callback;
		int list_position = -1;
		bool showing = true;

		internal ActionBar (ActionBarActivity activity)
		{
			this.activity = activity;
		}

		// What the bar shows in its navigation mode (for the device's screen): its tabs, or its list.
		internal IList<Tab> Tabs {
			get { return navigation_mode == NavigationModeTabs ? tabs : new List<Tab> (); }
		}

		internal ISpinnerAdapter List {
			get { return navigation_mode == NavigationModeList ? list_adapter : null; }
		}

		public string Title { get; set; }

		public string Subtitle { get; set; }

		// Measuring is done by a real device only.
		public int Height {
			get { return 0; }
		}

		public bool IsShowing {
			get { return showing; }
		}

		public void Show ()
		{
			showing = true;
		}

		public void Hide ()
		{
			showing = false;
		}

		public void SetLogo (Drawable logo)
		{
		}

		public void SetBackgroundDrawable (Drawable d)
		{
		}

		/// <summary>
		/// Display options are ignored here; in the library these turn the home area's up arrow,
		/// its clickability and the logo on and off.
		/// </summary>
		public void SetDisplayHomeAsUpEnabled (bool showHomeAsUp)
		{
		}

		public void SetHomeButtonEnabled (bool enabled)
		{
		}

		public void SetDisplayUseLogoEnabled (bool useLogo)
		{
		}

		// Leaving tab mode unselects the tab and keeps its place; coming back selects it again.
		public int NavigationMode {
			get { return navigation_mode; }
			set {
				if (navigation_mode == NavigationModeTabs) {
					saved_tab_position = SelectedNavigationIndex;
					SelectTab (null);
				}
				navigation_mode = value;
				if (value == NavigationModeTabs && saved_tab_position != -1) {
					SetSelectedNavigationItem (saved_tab_position);
					saved_tab_position = -1;
				}
			}
		}

		public void SetListNavigationCallbacks (ISpinnerAdapter adapter, IOnNavigationListener callback)
		{
			list_adapter = adapter;
			list_callback = callback;
			// Unlike the library, whose spinner reports the first row to the listener once it is
			// laid out, this stub does not call the listener here.
			list_position = adapter != null && adapter.Count > 0 ? 0 : -1;
		}

		public int SelectedNavigationIndex {
			get {
				if (navigation_mode == NavigationModeTabs)
					return selected_tab != null ? selected_tab.Position : -1;
				return navigation_mode == NavigationModeList ? list_position : -1;
			}
		}

		public void SetSelectedNavigationItem (int position)
		{
			if (navigation_mode == NavigationModeTabs) {
				SelectTab (tabs [position]);
			} else if (navigation_mode == NavigationModeList) {
				if (list_position == position)
					return;
				list_position = position;
				if (list_callback != null)
					list_callback.OnNavigationItemSelected (position, list_adapter.GetItemId (position));
			} else {
				throw new Java.Lang.IllegalStateException ("setSelectedNavigationIndex not valid for current navigation mode");
			}
		}

		public Tab NewTab ()
		{
			return new Tab ();
		}

		public int TabCount {
			get { return tabs.Count; }
		}

		public void AddTab (Tab tab)
		{
			AddTab (tab, tabs.Count == 0);
		}

		public void AddTab (Tab tab, bool setSelected)
		{
			if (tab.listener == null)
				throw new Java.Lang.IllegalStateException ("Action Bar Tab must have a Callback");
			tabs.Add (tab);
			tab.position = tabs.Count - 1;
			if (setSelected)
				SelectTab (tab);
		}

		public void RemoveAllTabs ()
		{
			if (selected_tab != null)
				SelectTab (null);
			foreach (var tab in tabs)
				tab.position = -1;
			tabs.Clear ();
			saved_tab_position = -1;
		}

		// Outside tab mode the choice is only kept for when tab mode comes.
		void SelectTab (Tab tab)
		{
			if (navigation_mode != NavigationModeTabs) {
				saved_tab_position = tab != null ? tab.Position : -1;
				return;
			}
			// The library disallows the back stack on this transaction and commits it only when a
			// listener added something; this stub does neither, so a listener's AddToBackStack is
			// accepted here.
			var transaction = activity.SupportFragmentManager.BeginTransaction ();
			if (selected_tab == tab) {
				if (tab != null)
					tab.listener.OnTabReselected (tab, transaction);
			} else {
				if (selected_tab != null)
					selected_tab.listener.OnTabUnselected (selected_tab, transaction);
				selected_tab = tab;
				if (tab != null)
					tab.listener.OnTabSelected (tab, transaction);
			}
			transaction.Commit ();
		}

		[Register ("android/support/v7/app/ActionBar$Tab", DoNotGenerateAcw=true)]
		public class Tab : Java.Lang.Object {

			internal ITabListener listener;
			internal int position = -1;

			internal Tab ()
			{
			}

			public int Position {
				get { return position; }
			}

			public string Text { get; private set; }

			public string ContentDescription { get; private set; }

			public Tab SetText (string text)
			{
				Text = text;
				return this;
			}

			public Tab SetContentDescription (string contentDesc)
			{
				ContentDescription = contentDesc;
				return this;
			}

			public Tab SetTabListener (ITabListener listener)
			{
				this.listener = listener;
				return this;
			}
		}

		[Register ("android/support/v7/app/ActionBar$TabListener", DoNotGenerateAcw=true)]
		public interface ITabListener : IJavaObject {
			void OnTabReselected (Tab tab, FragmentTransaction ft);
			void OnTabSelected (Tab tab, FragmentTransaction ft);
			void OnTabUnselected (Tab tab, FragmentTransaction ft);
		}

		[Register ("android/support/v7/app/ActionBar$OnNavigationListener", DoNotGenerateAcw=true)]
		public interface IOnNavigationListener : IJavaObject {
			bool OnNavigationItemSelected (int itemPosition, long itemId);
		}
	}
}
