/*
 * Shows downloaded items as a paged list through AutomotiveSourceListAdapter, under a header whose
 * text comes from outside through HeaderText. The header can be set before or after the view
 * exists. header_text keeps the latest value, and UpdateHeaderText copies it into the TextView
 * once CreateView has found that TextView. Either order ends with the same text on screen. Syncing
 * state and the manage-downloads event are accepted but have no effect.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using Selbevio.Android.UI;
using Selbevio.Android.UI.Adapters;

using Syroza.Android;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.UI;
using Syroza.Selbevio.UI.Presenters;
using Syroza.Selbevio.UI.Views;

using SupportFragment = Android.Support.V4.App.Fragment;

namespace Selbevio.Android.Fragments
{
    public class AutomotiveDownloadsFragment :
        BasePagingListModelFragment<AutomotiveSourceListAdapter, ObjectModel, ListItemView>, IAutomotiveDownloadsView
    {
        /// <summary>
        /// Stays null until CreateView inflates the header. Until then header_text holds the
        /// pending value.
        /// </summary>
        TextView header_text_view;
        private string header_text;

        protected override View CreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var rootView = base.CreateView(inflater, container, savedInstanceState);
            
            // The shared list layout holds a ViewStub. The stub is pointed at the automotive
            // header layout and inflated, which replaces it with the header view.
            var vs = rootView.FindViewById<ViewStub>(Resource.Id.list_header_stub);
            vs.LayoutResource = Resource.Layout.automotive_list_header;
            var childView = vs.Inflate();
            
            header_text_view = childView.FindViewById<TextView>(Resource.Id.list_header_text);
            // Applies any header text that was set before the view existed.
            UpdateHeaderText();
            
            // This image is shown when the downloads list is empty.
            SetEmptyImage(Resource.Drawable.automotive_empty_downloads);

            return rootView;
        }
        
        protected override void CreatePresenters(Bundle savedInstanceState)
        {
            base.CreatePresenters(savedInstanceState);
            AddPresenter(() => new AutomotiveDownloadsPresenter(this, 20, false));
        }

        protected override AutomotiveSourceListAdapter CreateAdapter(ListModel<ObjectModel> list)
        {
            return new AutomotiveSourceListAdapter(Activity, list);
        }
        
        #region IBaseCollectionView implementation
        public virtual void SetCurrentScope(ScopeAction scope)
        {
        }
        #endregion

        #region IAutomotiveDownloadsView implementation
        public void SetSyncing(bool syncing)
        {
            // Syncing state is not shown in this view.
            return;
        }

        /// <summary>
        /// Both accessors throw the handler away, so subscribers to ManageDownloadsActivated are
        /// never called.
        /// </summary>
        event EventHandler IDownloadsView.ManageDownloadsActivated
        {
            add
            {
                return;
            }

            remove
            {
                return;
            }
        }
        #endregion

        /// <summary>
        /// The property is write-only. The value is stored first so that it survives until the
        /// header view exists.
        /// </summary>
        public string HeaderText
        {
            set
            {
                header_text = value;
                UpdateHeaderText();
            }
        }
        
        /// <summary>
        /// The null check covers calls to HeaderText that arrive before CreateView.
        /// </summary>
        private void UpdateHeaderText()
        {
            if (header_text_view != null)
            {
                header_text_view.Text = header_text;
            }
        }
    }
}
