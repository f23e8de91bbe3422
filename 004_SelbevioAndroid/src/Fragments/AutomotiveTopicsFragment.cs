/*
 * Lists topics in a paged single-column list. A TopicsPresenter drives it through ITopicsView, and
 * CreateAdapter wraps the topic list model in an AutomotiveTopicsListAdapter. Because it is the
 * ITopicsView destination, navigating here makes the automotive navigation bar select Browse until
 * the user has tapped a segment.
 */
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
using Syroza.Selbevio.UI.Presenters;
using Syroza.Selbevio.UI.Views;

using Syroza.Android;
using Syroza.Android.UI;

using Selbevio.Android.UI;
using Selbevio.Android.UI.Adapters;

namespace Selbevio.Android.Fragments
{
	public class AutomotiveTopicsFragment : BasePagingListModelFragment<AutomotiveTopicsListAdapter, Topic, ListItemView>, ITopicsView
	{
		protected override void CreatePresenters (Bundle savedInstanceState)
		{
			base.CreatePresenters (savedInstanceState);
			AddPresenter (() => new TopicsPresenter(this));
		}
		
		protected override Selbevio.Android.UI.Adapters.AutomotiveTopicsListAdapter CreateAdapter(Syroza.Selbevio.Data.Models.ListModel<Topic> list)
		{
			return new AutomotiveTopicsListAdapter(Activity, list);
		}
		
		/// <summary>
		/// Fixed at one column regardless of screen size.
		/// </summary>
		public int ColumnCount {
			get {
				return 1;
			}
		}
	}
}
