/*
 * Shows one topic as a paged list of EditorialCollectionItem rows with a header line above it.
 * CreatePresenters passes the topic key from the fragment arguments to an
 * AutomotiveTopicPresenter, which sets the header text through TopicHeader. The base class builds
 * the list, and CreateAdapter wraps the list model in an AutomotiveTopicListAdapter.
 */
using System.Text;

using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Graphics;

using Vernacular;
using Syroza;
using Syroza.Data;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.UI;
using Syroza.Selbevio.UI.Presenters;
using Syroza.Selbevio.UI.Views;

using Syroza.Android;
using Syroza.Android.UI;

using Selbevio.Android.UI;
using Selbevio.Android.UI.Adapters;

namespace Selbevio.Android.Fragments
{
	public class AutomotiveTopicFragment : BasePagingListModelFragment<AutomotiveTopicListAdapter, EditorialCollectionItem, ListItemView>, IAutomotiveTopicView
	{
		TextView header_text;
		/// <summary>
		/// Write-only. A value set before CreateView has found header_text is dropped, not stored
		/// for later.
		/// </summary>
		public string TopicHeader { 
			set {
				if (header_text != null) {
					header_text.Text = value;
				}
			}
		}
		
		protected override View CreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = base.CreateView (inflater, container, savedInstanceState);
					
			var stub_header = view.FindViewById<ViewStub> (Resource.Id.stub_header);
			// The stub's layout must be set before Inflate, which replaces the stub in the
			// hierarchy and can only be done once.
			stub_header.LayoutResource = Resource.Layout.list_item__automotive_header;
			
			var header_view = stub_header.Inflate ();
			header_text = header_view.FindViewById<TextView> (Resource.Id.text);
			
			return view;
		}
		
		protected override void CreatePresenters (Bundle savedInstanceState)
		{
			base.CreatePresenters (savedInstanceState);
			// Without arguments the key is null, and it is still passed through the ObjectKey
			// conversion to the presenter.
			string key = Arguments == null ? null : Arguments.GetString (NavigationManager.EXTRAS_KEY);
			AddPresenter (() => new AutomotiveTopicPresenter (this, (ObjectKey)key));
		}
		
		protected override AutomotiveTopicListAdapter CreateAdapter (ListModel<EditorialCollectionItem> list)
		{
			return new AutomotiveTopicListAdapter (Activity, list);
		}
	}
}
