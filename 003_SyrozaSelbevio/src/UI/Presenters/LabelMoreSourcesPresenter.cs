/*
 * Pages through either the albums or the artists of one label, picked by the type string given at
 * construction. The constructor stores the key and type, fetches the label (preferring the cache)
 * only to title the header, and starts the first load. The base list presenter then calls the Load
 * override with a start index, asking for the next page on scroll.
 */
using Syroza.Data;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Local;
using Syroza.Selbevio.Localization;
using Syroza.Selbevio.UI;
using Syroza.Selbevio.UI.Views;
using Syroza.Selbevio.Net;
using Hyena;

namespace Syroza.Selbevio.UI.Presenters
{
	public class LabelMoreSourcesPresenter : ListModelPresenter<Source, ILabelMoreSourcesView>
	{
		private const string TAG = "LabelMoreSourcesPresenter";
		/// <summary>
		/// Page size for every request, including scroll loads.
		/// </summary>
		private const int ITEMS_PER_REQUEST = 30;
		private ObjectKey label_key;
		private string type;
		
		public LabelMoreSourcesPresenter (ILabelMoreSourcesView view, ObjectKey labelKey, string type) : base (view)
		{

			// Both fields must be set before Load() below, which reads them.
			this.type = type;
			label_key = labelKey;
			Session.ObjectModels.Get<Label> (label_key, (Label label) => {
				if (Disposed) {
					return;
				}
				if (label != null){
					view.HeaderView.Title = label.Name;
				}
			}, ObjectModelLoadBehavior.PreferCache);
			Load ();
		}

		/// <summary>
		/// Returns null for an unrecognized type; the base list presenter's GetState turns a null
		/// model into the Error state.
		/// </summary>
		protected override ListModel<Source> Load (SelbevioResultCallback<ListModel<Source>> callback, int index = 0, bool useCache = false)
		{
			ListModel<Source> model = null;
			switch (type){
				case "Album":
					model = SelbevioServices.WebService.GetAlbumsForLabel (callback, label_key, index, ITEMS_PER_REQUEST, null, null, null);
				break;
				case "Artist":
					model = SelbevioServices.WebService.GetArtistsForLabel(callback, label_key, index, ITEMS_PER_REQUEST, "Artist.albumCount");
				break;
				default:
				Log.Error(TAG, "Unknown Label View Category {0}", type);
				break;
			}

			return model;
		}

		protected override void view_ItemActivated (object sender, int index, int section, Source item)
		{
			NavigationManager.Navigate (item);
		}

		protected override void view_ItemActionActivated (object sender, int index, int section, Source item, object userData)
		{
			// The view's userData is passed through unchanged.
			View.ShowSourceMenu (item, index, userData);
		}

		protected override bool SupportsScrollLoad {
			get {
				return true;
			}
		}
	}
}
