/*
 * Shows the list of sources to sync under a status header with a progress bar and a sync button,
 * and acts as the ISyncManagerView for a SyncManagerPresenter. CreateView finds the header,
 * progress and button views in the sync_manager_fragment layout. The presenter then drives them
 * through the setters and listens to the button through SyncButtonActivated. All of these views
 * are nulled in DestroyView, so the setters and the event accessors work only while the view
 * exists.
 */
using System;

using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Support.V7.Widget;

using Syroza.Data;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.UI.Presenters;
using Syroza.Selbevio.UI.Views;
using Syroza.Selbevio.UI;

using Selbevio.Android.Localization;
using Selbevio.Android.UI;
using Selbevio.Android.UI.Adapters;

namespace Selbevio.Android.Fragments
{
	public class SyncManagerFragment
		: BaseListModelFragment<SyncListAdapter, Source, ListItemView>
		, ISyncManagerView
	{
		TextView header_primary;
		TextView header_secondary;
		ProgressBar progress_bar;
		Button sync_button;

		public SyncManagerFragment ()
			: base ()
		{
		}

		protected override int ListLayout { get { return Resource.Layout.sync_manager_fragment; } }


		// ====== Presenter Methods ======


		protected override void CreatePresenters ( Bundle savedInstanceState )
		{
			base.CreatePresenters ( savedInstanceState );

			AddPresenter ( () => new SyncManagerPresenter (this) );
		}


		// ====== View Methods ======


		protected override View CreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = base.CreateView (inflater, container, savedInstanceState);

			header_primary = view.FindViewById<TextView> (Resource.Id.header_primary);
			header_secondary = view.FindViewById<TextView> (Resource.Id.header_secondary);
			// Builds new RelativeLayout parameters from the primary header's parameters, adds a
			// rule placing the secondary text below the primary one, and assigns them.
			var layout = new RelativeLayout.LayoutParams (header_primary.LayoutParameters);
			layout.AddRule (LayoutRules.Below, header_primary.Id);
			header_secondary.LayoutParameters = layout;
			progress_bar = view.FindViewById<ProgressBar> (Resource.Id.progress_bar);
			sync_button = view.FindViewById<Button> (Resource.Id.sync_button);
			var footer = view.FindViewById<ImageView> (Resource.Id.footer);
			// The footer image in the layout is always hidden on this screen.
			footer.Visibility = ViewStates.Gone;

			return view;
		}

		protected override void DestroyView ()
		{
			header_primary = null;
			header_secondary = null;
			progress_bar = null;
			sync_button = null;

			base.DestroyView ();
		}

		protected override SyncListAdapter CreateAdapter (ListModel<Source> list)
		{
			return new SyncListAdapter(Activity, list);
		}

		protected override void ModifyAdapterView (AbsListView adapterView)
		{
			var listView = adapterView as ListView;
			// Footer dividers are turned off only when the adapter view is a ListView.
			if (listView != null)
				listView.SetFooterDividersEnabled( false );
		}




		// ====== ISyncManagerView Methods ======


		public event EventHandler SyncButtonActivated
		{
			// Attaches directly to the button's Click, so subscription must come after CreateView.
			add { sync_button.Click += value; }
			remove { sync_button.Click -= value; }
		}

		public void SetPrimaryStatusText( string primary )
		{
			header_primary.Text = primary;
		}

		public void SetSecondaryStatusText( string secondary )
		{
			header_secondary.Text = secondary;
		}

		public void SetProgress( bool visible, bool isIndeterminate, int progress )
		{
			// When visible, both header texts are left-aligned next to the bar and progress is
			// applied. When hidden, the texts are centered and the bar is removed from the layout.
			// isIndeterminate is not read.
			if (visible == true) {
				header_primary.Gravity = header_secondary.Gravity = GravityFlags.Left;
				progress_bar.Visibility = ViewStates.Visible;
				progress_bar.Progress = progress;
			} else {
				header_primary.Gravity = header_secondary.Gravity = GravityFlags.CenterHorizontal;
				progress_bar.Visibility = ViewStates.Gone;
			}	
		}

		public void SetFooterHidden(bool hidden)
		{
			// Hiding the footer here means removing the sync button from the layout.
			sync_button.Visibility = hidden ? ViewStates.Gone : ViewStates.Visible;
		}

		public void SetSyncButtonEnabled(bool enabled)
		{
			sync_button.Enabled = enabled;
		}

		public void SetSyncButtonText(string text)
		{
			sync_button.Text = text;
		}

	}
}
