/*
 * Provides the in-car search entry screen. When the view is created, the text field and the clear
 * and cancel buttons are wired to handlers and the activity's navigation is hidden. The field is
 * then focused and the soft keyboard is requested. OnStop brings the navigation back, and
 * DestroyView detaches the same handlers and drops the view references. Typing shows or hides the
 * clear button. A Search IME action with non-blank text opens the results view with the query as
 * an extra. Cancel returns to the home view or to downloads, depending on whether the service is
 * reachable.
 */
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Hyena;
using Syroza.Selbevio;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.UI;
using Syroza.Selbevio.UI.Presenters;
using Syroza.Selbevio.UI.Views;
using Selbevio.Android.Activities;
using Selbevio.Android.UI;
using System;
using System.Collections.Generic;
using Util;

namespace Selbevio.Android.Fragments {

	public class AutomotiveSearchFragment : BaseFragment, ISearchView {

		EditText search_text_field;
		ImageView search_clear_button;
		TextView search_cancel_button;

		protected override View CreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = inflater.Inflate (Resource.Layout.automotive_search, container, false);

			search_text_field = view.FindViewById<EditText> (Resource.Id.search_text_field);
			search_clear_button = view.FindViewById<ImageView> (Resource.Id.clear_button);
			search_cancel_button = view.FindViewById<TextView> (Resource.Id.cancel_button);

			search_text_field.TextChanged += HandleQueryTextChanged;
			search_text_field.EditorAction += HandleQueryTextSubmit;
			search_clear_button.Click += HandleSearchClear;
			search_cancel_button.Click += HandleSearchClose;

			( Activity as AutomotiveActivity).SetNavigationVisibility ( false );

			return view;
		}

		public override void OnViewCreated (View view, Bundle savedInstanceState)
		{
			base.OnViewCreated (view, savedInstanceState);
			// The field has to hold focus before ShowSoftInput, because the input method attaches
			// to the focused view. Implicit asks for the keyboard without forcing it.
			search_text_field.RequestFocus ();
			var input_method_manager = Activity.GetSystemService (global::Android.Content.Context.InputMethodService) as InputMethodManager;
			input_method_manager.ShowSoftInput (search_text_field, ShowFlags.Implicit);
		}

		/// <summary>
		/// Pairs with CreateView hiding the navigation, so leaving this screen restores it.
		/// </summary>
		public override void OnStop ()
		{
			base.OnStop ();
			( Activity as AutomotiveActivity).SetNavigationVisibility ( true );
		}

		protected override void DestroyView ()
		{
			// Removes exactly the four handlers added in CreateView. The fields are nulled
			// afterwards, so none of these handlers may run after this point.
			search_text_field.TextChanged -= HandleQueryTextChanged;
			search_text_field.EditorAction -= HandleQueryTextSubmit;
			search_clear_button.Click -= HandleSearchClear;
			search_cancel_button.Click -= HandleSearchClose;

			search_clear_button = null;
			search_cancel_button = null;
			search_text_field = null;
		}

		void HandleQueryTextChanged (object sender, TextChangedEventArgs e)
		{
			var current_text = search_text_field.Text.ToString();
			// Invisible rather than Gone keeps the button's space reserved in the layout.
			// Whitespace-only text such as "   " counts as empty and hides the button.
			search_clear_button.Visibility = current_text.IsNullOrWhiteSpace () ? ViewStates.Invisible : ViewStates.Visible;
		}

		void HandleQueryTextSubmit (object sender, TextView.EditorActionEventArgs e)
		{
			// Starts as unhandled so other editor actions keep their default behaviour. Only a
			// Search action with non-blank text is consumed.
			e.Handled = false;
			if (e.ActionId == ImeAction.Search && !search_text_field.Text.IsNullOrWhiteSpace ()) {
				NavigateToSearchResults (search_text_field.Text);
				e.Handled = true;
			}
		}

		void HandleSearchClose (object sender, EventArgs e)
		{
			// With service access the user goes to the automotive home view; without it, to the
			// downloads view.
			var view_type = Session.IsSelbevioServiceAccessible ? typeof (IAutomotiveHomeView) : typeof (IDownloadsView);
			NavigationManager.Navigate (view_type);
		}

		void HandleSearchClear (object sender, EventArgs e)
		{
			search_text_field.Text = string.Empty;
			search_clear_button.Visibility = ViewStates.Invisible;
		}

		void NavigateToSearchResults (string query)
		{
			// Uses the same EXTRAS_QUERY key that AutomotiveSearchResultFragment reads from its
			// Arguments.
			var extras = new Dictionary<string, string> () {
				{ NavigationManager.EXTRAS_QUERY, query }
			};
			NavigationManager.Navigate (typeof (ISearchResultsView), extras);
		}
	}
}
