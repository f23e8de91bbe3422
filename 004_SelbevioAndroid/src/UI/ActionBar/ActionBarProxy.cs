/*
 * Wraps the activity's support action bar and keeps its own copy of title, subtitle, tabs,
 * selected tab and current scope, so the bar can be rebuilt each time OnStart runs and cleared by
 * OnStop. While the proxy is inactive, setters only record state. UpdateTitle then puts the bar in
 * one of three modes: a scope drop-down list fed by ScopeAdapter, tabs, or a plain title.
 * NavListener and TabListener carry the user's choices from the bar back into the proxy, which
 * raises ScopeChanged or TabSelected. OnStart throws once Dispose has run.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Syroza.Selbevio;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.UI;
using Syroza.Selbevio.UI.Views;
using Selbevio.Android.Activities;
using Android.Widget;
using Android.Support.V4.App;
using Android.Support.V7.App;

namespace Selbevio.Android.UI.ActionBar
{
	public class ActionBarProxy : IAndroidHeaderView
	{
		private bool show_navigation;
		private bool is_active;
		private Drawable logo;
		private bool is_top_view;
		/// <summary>
		/// Created by RegisterScopeButton together with scope_adapter and handed to the bar in list
		/// mode; ResetScopeButton clears both.
		/// </summary>
		private NavListener nav_listener;
		private ScopeAdapter scope_adapter;
		/// <summary>
		/// Tabs the proxy owns; they outlive OnStop, which empties only the bar, and RestoreTabs
		/// adds them back on OnStart.
		/// </summary>
		private IList<global::Android.Support.V7.App.ActionBar.Tab> tabs;
		private TabListener tab_listener;
		/// <summary>
		/// Last tab position chosen through SelectTab or by the user; UpdateTitle reapplies it
		/// whenever it enters tab mode.
		/// </summary>
		private int selected_tab;
		private string title;
		private string subtitle;
		private ScopeAction current_scope;
		private bool disposed;

		public ActionBarProxy(BaseFragmentActivity activity, bool isTopView, bool showNavigation)
		{
			Activity = activity;
			is_top_view = isTopView;

			// Checked after Activity is assigned because ActionBar reads
			// Activity.SupportActionBar, so a missing bar fails here rather than on first use.
			if (ActionBar == null)
			{
				throw new ArgumentException("Activity.SupportActionBar is null");
			}

			tabs = new List<global::Android.Support.V7.App.ActionBar.Tab>();
			show_navigation = showNavigation;
			// Without navigation the plain logo is used; with navigation, an arrow drawable that
			// differs between the top view and other views.
			int iconId = Resource.Drawable.action_bar_logo;
			if (show_navigation)
			{
				iconId = isTopView ? Resource.Drawable.arrow_toparea_with_text_normal : Resource.Drawable.arrow_otherarea_with_text_normal;
			}
			logo = Activity.Resources.GetDrawable(iconId);
		}

		protected BaseFragmentActivity Activity { get; private set; }

		private global::Android.Support.V7.App.ActionBar ActionBar
		{
			get { return Activity.SupportActionBar; }
		}

		public string Title
		{
			get { return title; }
			set 
			{
				if (title != value)
				{
					title = value;
					// Passing false skips re-selecting the scope list entry, since only the text
					// changed.
					UpdateTitle(false);
				}
			}
		}

		public int Height
		{
			get { return ActionBar.Height; }
		}

		public bool IsShowing
		{
			get { return ActionBar.IsShowing; }
		}

		public string Subtitle
		{
			get { return subtitle; }
			set 
			{
				if (subtitle != value)
				{
					subtitle = value;
					UpdateTitle(false);
				}
			}
		}

		public IList<ScopeAction> Actions { get; private set; }

		public ScopeAction CurrentScope
		{
			get { return current_scope; }
			set { SetCurrentScope(value, true); }
		}

		public void Dispose()
		{
			disposed = true;
			// OnStop touches the bar, so it runs only when OnStart left the proxy active; the
			// references are dropped afterwards and a later OnStart throws.
			if (is_active)
			{
				OnStop();
			}

			logo = null;
			nav_listener = null;
			scope_adapter = null;
			Activity = null;
		}

		public void OnStart()
		{
			if (disposed)
			{
				throw new ObjectDisposedException("Using ABProxy after it's been disposed");
			}

			// Set first because UpdateTitle returns early while is_active is false.
			is_active = true;

			ActionBar.SetHomeButtonEnabled(Session.IsAuthenticated);
			if (Session.IsAuthenticated)
			{
				ActionBar.SetDisplayHomeAsUpEnabled(true);
				ActionBar.SetDisplayHomeAsUpEnabled(false);
			}

			ActionBar.SetLogo(logo);

			// Tabs are re-added without being selected; UpdateTitle then selects selected_tab if
			// it switches to tab mode.
			RestoreTabs();
			UpdateTitle();
		}

		public void OnStop()
		{
			is_active = false;
			// Detaches the scope list and the tabs from the bar; the tabs list itself is kept so
			// RestoreTabs can add them back.
			ActionBar.SetListNavigationCallbacks(null, null);
			ActionBar.NavigationMode = (int)global::Android.App.ActionBarNavigationMode.Standard;

			ActionBar.RemoveAllTabs();
		}
		#region Show/Hide

		public void Hide()
		{
			ActionBar.Hide();
		}

		public void Show()
		{
			ActionBar.Show();
		}

		#endregion

		#region Colors
		public void SetDominantColor(DominantColor dominantColor)
		{
			// The System.Drawing color feeds IsHighContrast for the text and logo choices, while
			// the Android color paints the background.
			var colorDrawing = System.Drawing.Color.FromArgb(dominantColor.A, dominantColor.R, dominantColor.G, dominantColor.B);
			var color = global::Android.Graphics.Color.Argb(dominantColor.A, dominantColor.R, dominantColor.G, dominantColor.B);
			ChangeActionBarTextColor(colorDrawing);

			ChangeBackArrow(colorDrawing);
			var colorDrawable = new ColorDrawable(color);
			ActionBar.SetBackgroundDrawable(colorDrawable);
		}

		private void ChangeActionBarTextColor(System.Drawing.Color backgroundColor)
		{
			// Looks up the platform's own title and subtitle view ids; GetIdentifier returns 0
			// when no such id exists, hence the checks below.
			int titleId = Activity.Resources.GetIdentifier("action_bar_title", "id", "android");
			int subTitleId = Activity.Resources.GetIdentifier("action_bar_subtitle", "id", "android");

			bool isHighContrast = backgroundColor.IsHighContrast();

			// When IsHighContrast reports true, both texts turn black; otherwise they turn white.
			global::Android.Graphics.Color titleTextColor = isHighContrast ? global::Android.Graphics.Color.Black : global::Android.Graphics.Color.White;
			global::Android.Graphics.Color subHeaderTextColor = isHighContrast ? global::Android.Graphics.Color.Black : global::Android.Graphics.Color.White;

			if (titleId > 0)
			{
				var titleView = (global::Android.Widget.TextView)Activity.FindViewById(titleId);
				if (titleView != null)
				{
					titleView.SetTextColor(titleTextColor);
				}
			}
			if (subTitleId > 0)
			{
				var subTitle = (global::Android.Widget.TextView)Activity.FindViewById(subTitleId);
				if (subTitle != null)
				{
					subTitle.SetTextColor(subHeaderTextColor);
				}
			}
		}

		private void ChangeBackArrow(System.Drawing.Color backgroundColor)
		{
			bool isHighContrast = backgroundColor.IsHighContrast();
			int resourceId = Resource.Drawable.action_bar_logo;
			if (is_top_view)
			{
				resourceId = (isHighContrast) ? Resource.Drawable.arrow_toparea_normal : Resource.Drawable.arrow_toparea_with_text_white;
			}
			else
			{
				resourceId = (isHighContrast) ? Resource.Drawable.arrow_otherarea_normal : Resource.Drawable.arrow_otherarea_with_text_white;
			}
			// Replaces the logo field too, so a later OnStart keeps the recoloured arrow.
			logo = Activity.Resources.GetDrawable(resourceId);
			ActionBar.SetLogo(logo);
		}

		public void ResetBarColor()
		{
			// Undoes SetDominantColor's background, and takes the text colours from the header and
			// subtitle colour resources.
			global::Android.Graphics.Color barColor = global::Android.Graphics.Color.White;
			ResetActionBarTextColor();

			var colorDrawable = new ColorDrawable(barColor);
			ActionBar.SetBackgroundDrawable(colorDrawable);
		}

		private void ResetActionBarTextColor()
		{
			int titleId = Activity.Resources.GetIdentifier("action_bar_title", "id", "android");
			int subTitleId = Activity.Resources.GetIdentifier("action_bar_subtitle", "id", "android");


			if (titleId > 0)
			{
				var titleView = (TextView)Activity.FindViewById(titleId);
				if (titleView != null)
				{
					titleView.SetTextColor(Activity.Resources.GetColor(Resource.Color.header));
				}
			}
			if (subTitleId > 0)
			{
				var subTitle = (TextView)Activity.FindViewById(subTitleId);
				if (subTitle != null)
				{
					subTitle.SetTextColor(Activity.Resources.GetColor(Resource.Color.subtitle));
				}
			}
		}

		public void UpdateOfflineButtonInsets()
		{
		} 
		#endregion

		#region Scopes
		private void SetCurrentScope(ScopeAction action, bool updateActionBar)
		{

			// Returns early when the scope is unchanged, so neither the bar nor ScopeChanged
			// listeners see repeated values. updateActionBar is false when the choice came from
			// the bar's own list through NavListener, which already shows it.
			if (current_scope == action)
			{
				return;
			}
			current_scope = action;

			if (updateActionBar)
			{
				UpdateTitle();
			}

			#pragma warning disable 0612, 0618
			if (ScopeChanged != null)
			{
				ScopeChanged(action);
			}
			#pragma warning restore 0612, 0618
		}
		#endregion

		#region Tabs
		public global::Android.Support.V7.App.ActionBar.Tab NewTab()
		{
			// One TabListener is created lazily and shared by every tab made here; ResetTabs drops
			// it so the next tab gets a fresh one.
			if (tab_listener == null)
			{
				tab_listener = new TabListener(this);
			}
			var tab = ActionBar.NewTab();
			tab.SetTabListener(tab_listener);

			return tab;
		}
		public int TabCount
		{
			get { return tabs.Count; }
		}

		public void RemoveAllTabs()
		{
			// Each tab's listener is detached first so removed tabs no longer call back into this
			// proxy.
			foreach (var tab in tabs)
			{
				tab.SetTabListener(null);
			}
			tabs.Clear();

			// While inactive, the bar holds none of these tabs because OnStop removed them, so
			// only the local list is cleared.
			if (!is_active)
			{
				return;
			}

			if (ActionBar != null)
			{
				if (ActionBar.TabCount > 0)
				{
					ActionBar.RemoveAllTabs();
				}
			}
		}

		public void ResetTabs()
		{
			RemoveAllTabs();
			tab_listener = null;
		}

		private void RestoreTabs()
		{
			foreach (var tab in tabs)
			{
				ActionBar.AddTab(tab, false);
			}
		}

		public void AddTab(global::Android.Support.V7.App.ActionBar.Tab tab)
		{
			// The tab is always recorded; it reaches the bar now only if the proxy is active,
			// otherwise RestoreTabs adds it on OnStart.
			tabs.Add(tab);
			if (!is_active)
			{
				return;
			}
			ActionBar.AddTab(tab);
			UpdateTitle();
		}

		public void SelectTab(int position)
		{
			// Stored even when inactive so that UpdateTitle can select it once the bar is back in
			// tab mode.
			selected_tab = position;
			if (!is_active)
			{
				return;
			}
			ActionBar.SetSelectedNavigationItem(position);
		}

		public event Action<global::Android.Support.V7.App.ActionBar.Tab, FragmentTransaction> TabSelected;

		private void OnTabSelected(global::Android.Support.V7.App.ActionBar.Tab tab, FragmentTransaction ft)
		{
			// Records the user's choice so a later UpdateTitle reselects the same tab.
			selected_tab = tab.Position;
			#pragma warning disable 0612, 0618
			if (TabSelected != null)
			{
				TabSelected(tab, ft);
			}
			#pragma warning restore 0612, 0618
		}
		#endregion Tabs

		#region Update UI
		public void ResetTitles()
		{
			ActionBar.Title = null;
			ActionBar.Subtitle = null;
		}

		public event Action<string> TitleChanged;

		public event Action<ScopeAction> ScopeChanged;

		public event Action<string> SubtitleChanged;

		/// <summary>
		/// Picks the bar's mode from the current state: list mode when a scope other than None is
		/// set and the adapter holds it; otherwise title and subtitle, with tabs if any exist, else
		/// standard mode.
		/// </summary>
		private void UpdateTitle(bool updateScopeIndex = true)
		{
			if (!is_active)
			{
				return;
			}

			var scope = CurrentScope;
			if (scope != ScopeAction.None && scope_adapter != null && scope_adapter.ContainsScopeAction(scope))
			{
				// The title is cleared because in list mode ScopeAdapter.GetView draws the proxy's
				// Title above the scope name.
				ActionBar.Title = null;
				ActionBar.Subtitle = null;
				ActionBar.SetListNavigationCallbacks(scope_adapter, nav_listener);
				ActionBar.NavigationMode = (int)global::Android.App.ActionBarNavigationMode.List;

				if (updateScopeIndex && scope_adapter != null)
				{
					int selectedIndex = ActionBar.SelectedNavigationIndex;
					// Example: the adapter holds three scopes and the current scope is the second.
					// If the bar reports index 0, the item there differs, so the loop finds index
					// 1 and selects it. An out-of-range index triggers the same search.
					if (selectedIndex < 0 || selectedIndex >= scope_adapter.Count || scope_adapter.GetItem(selectedIndex) != scope)
					{
						for (int i = 0; i < scope_adapter.Count; i++)
						{
							if (scope_adapter.GetItem(i) == scope)
							{
								ActionBar.SetSelectedNavigationItem(i);
								break;
							}
						}
					}
				}
			}
			else
			{
				ActionBar.Title = Title;
				ActionBar.Subtitle = Subtitle;
				ActionBar.SetListNavigationCallbacks(null, null);

				if (TabCount > 0)
				{
					ActionBar.NavigationMode = (int)global::Android.App.ActionBarNavigationMode.Tabs;
					ActionBar.SetSelectedNavigationItem(selected_tab);
				}
				else
				{
					ActionBar.NavigationMode = (int)global::Android.App.ActionBarNavigationMode.Standard;
				}
			}

			// The logo shows whenever navigation is on, and otherwise only when there is no title.
			ActionBar.SetDisplayUseLogoEnabled(show_navigation || string.IsNullOrEmpty(Title));
		}
		#endregion

		#region Scope Actions
		public void RegisterScopeButton(IList<ScopeAction> actions, ScopeAction selected = ScopeAction.None)
		{
			// A fresh adapter and listener replace any earlier registration; setting CurrentScope
			// then refreshes the bar and raises ScopeChanged if the scope differs.
			scope_adapter = new ScopeAdapter(Activity, this);
			nav_listener = new NavListener(this);

			foreach (var action in actions)
			{
				scope_adapter.Add(action);
			}
			Actions = actions;
			CurrentScope = selected;
		}

		public void ResetScopeButton()
		{
			Actions = null;
			// Setting the scope to None while the adapter still exists makes UpdateTitle switch
			// the bar back to title mode before the adapter is dropped.
			CurrentScope = ScopeAction.None;
			scope_adapter = null;
			nav_listener = null;
		}

		public void UpdateScopeActions(IList<ScopeAction> actions)
		{
			// Keeps the existing nav_listener and current scope. UpdateTitle rebinds the new
			// adapter, or falls back to title mode when the current scope is no longer among the
			// actions.
			scope_adapter = new ScopeAdapter(Activity, this);

			foreach (var action in actions)
			{
				scope_adapter.Add(action);
			}
			Actions = actions;
			UpdateTitle();
		}

		private class NavListener : Java.Lang.Object, global::Android.Support.V7.App.ActionBar.IOnNavigationListener
		{
			private ActionBarProxy proxy;

			public NavListener(ActionBarProxy proxy)
			{
				this.proxy = proxy;
			}

			public bool OnNavigationItemSelected(int itemPosition, long itemId)
			{
				// itemId is the scope's integer value as produced by ScopeAdapter.GetItemId, so
				// the cast recovers the scope; false avoids rebuilding the list that just reported
				// it.
				proxy.SetCurrentScope((ScopeAction)itemId, false);
				return true;
			}
		}		
		#endregion

		#region TabListener Class
		/// <summary>
		/// Only selection is forwarded to the proxy; reselect and unselect do nothing.
		/// </summary>
		private class TabListener : Java.Lang.Object, global::Android.Support.V7.App.ActionBar.ITabListener
		{
			private ActionBarProxy proxy;

			public TabListener(ActionBarProxy proxy)
			{
				this.proxy = proxy;
			}

			public void OnTabReselected(global::Android.Support.V7.App.ActionBar.Tab tab, FragmentTransaction ft)
			{}

			public void OnTabSelected(global::Android.Support.V7.App.ActionBar.Tab tab, FragmentTransaction ft)
			{
				proxy.OnTabSelected(tab, ft);
			}

			public void OnTabUnselected(global::Android.Support.V7.App.ActionBar.Tab tab, FragmentTransaction ft)
			{}
		}
		#endregion
	}
}
