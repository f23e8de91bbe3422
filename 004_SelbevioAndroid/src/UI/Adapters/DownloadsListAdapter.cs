/*
 * List adapter for downloads that shows each model's name with a sync-aware icon and no secondary
 * text. The grid adapter derives from it and replaces both the view creation and the population
 * step.
 */
using Android.Content;
using Android.Views;

using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.UI.Presenters;

namespace Selbevio.Android.UI.Adapters
{
	public class DownloadsListAdapter : ModelListAdapter<ObjectModel, ListItemView>
	{
		public DownloadsListAdapter(Context context, ListModel<ObjectModel> list)
			: base(context, list)
		{
		}

		protected override ListItemView CreateView (int position, View.IOnClickListener activated_listener, View.IOnClickListener action_activated_listener)
		{
			return new ListItemView(this.Context, activated_listener, action_activated_listener);
		}
		
		protected override void PopulateView (ObjectModel model, ListItemView view)
		{
			view.UpdateIconForModel (model, respond_to_sync_changes: true);
			view.SetText (model.Name, null, null);
			// The as-cast passes null for models that are not a Source.
			view.SetSource (model as Source, null);
		}
	}
}
