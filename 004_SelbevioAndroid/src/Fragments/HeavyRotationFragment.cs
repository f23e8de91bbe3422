/*
 * Shows a grid of heavy-rotation items for one user, acting as the view for a
 * HeavyRotationPresenter. A SlideOverHeaderHandler manages a banner header over the grid and
 * receives the grid's scroll callbacks to slide it. The presenter sets the banner text and
 * visibility. Taps on the dismiss and find-people buttons reach the presenter through events bound
 * directly to those buttons. New lists become HeavyRotationListAdapter instances via
 * CreateAdapter.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Vernacular;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.UI;
using Syroza.Selbevio.UI.Presenters;
using Syroza.Selbevio.UI.Views;
using Selbevio.Android.UI;
using Selbevio.Android.UI.Adapters;
using ObjectModel = Syroza.Selbevio.Data.ObjectModel;

namespace Selbevio.Android.Fragments
{
    public class HeavyRotationFragment :
        BaseGridModelFragment<HeavyRotationListAdapter, ObjectModel, GridListItemView>, IHeavyRotationView
    {
        SlideOverHeaderHandler header_handler;
        View header_dismiss;
        Button header_find_people;
        TextView header_title;
        TextView header_body;

        protected override void CreatePresenters(Bundle savedInstanceState)
        {
            base.CreatePresenters(savedInstanceState);
            var user_key = Arguments == null ? null : Arguments.GetString(NavigationManager.EXTRAS_KEY);
            // The column count is read from an integer resource, so the presenter is sized to the
            // grid as configured for the current device.
            AddPresenter<HeavyRotationPresenter>(() => new HeavyRotationPresenter(
                user_key, this, Resources.GetInteger(Resource.Integer.column_count)));
        }

        protected override HeavyRotationListAdapter CreateAdapter(ListModel<ObjectModel> list)
        {
            return new HeavyRotationListAdapter(Activity, list);
        }

        protected override View CreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.CreateView(inflater, container, savedInstanceState);

            var header = view.FindViewById<ViewGroup>(Resource.Id.header);
            // Wraps the layout's header container, using the explore banner layout; the banner's
            // child views are then found inside the handler's HeaderView.
            header_handler = new SlideOverHeaderHandler(AdapterView, header, Resource.Layout.ExploreBanner);

            header_dismiss = header_handler.HeaderView.FindViewById(Resource.Id.action_dismiss);
            header_find_people = header_handler.HeaderView.FindViewById<Button>(Resource.Id.action);
            header_title = header_handler.HeaderView.FindViewById<TextView>(Resource.Id.title);
            header_body = header_handler.HeaderView.FindViewById<TextView>(Resource.Id.body);

            return view;
        }

        public override void OnScroll(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount)
        {
            base.OnScroll(view, firstVisibleItem, visibleItemCount, totalItemCount);
            // The handler exists only after CreateView, so scroll callbacks arriving earlier are
            // only passed to the base.
            if (header_handler != null)
                header_handler.OnScroll(firstVisibleItem, visibleItemCount, totalItemCount);
        }

        public override void OnScrollStateChanged(AbsListView view, ScrollState state)
        {
            base.OnScrollStateChanged(view, state);
            if (header_handler != null)
                header_handler.OnScrollStateChanged(state);
        }

        /// <summary>
        /// Bound directly to the dismiss view's Click; subscribing before CreateView would find
        /// header_dismiss null.
        /// </summary>
        public event EventHandler DismissBannerActivated
        {
            add { header_dismiss.Click += value; }
            remove { header_dismiss.Click -= value; }
        }

        public event EventHandler FindPeopleActivated
        {
            add { header_find_people.Click += value; }
            remove { header_find_people.Click -= value; }
        }

        public void SetBannerText(string title, string body, string action)
        {
            header_title.Text = title;
            header_body.Text = body;
            // The action text is placed on the find-people button itself.
            header_find_people.Text = action;
        }

        public void SetBannerVisible(bool visible)
        {
            header_handler.ShowHeader(visible, false);
        }
    }
}
