/*
 * Binds models to automotive list rows, filling only those that are a Source. Each such row shows
 * the source's icon and name. The secondary line comes from GetSecondary, except for stations,
 * which use their descriptive text and show the station icon.
 */
using System;

using Android.Content;
using Android.Views;

using Selbevio.Android.UI;

using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.UI;

namespace Selbevio.Android.UI.Adapters
{
    public class AutomotiveSourceListAdapter : ModelListAdapter<ObjectModel, ListItemView>
    {
        public AutomotiveSourceListAdapter(Context context, ListModel<ObjectModel> list) : base(context, list)
        {
        }
        
        protected override ListItemView CreateView(int position, 
            					                   View.IOnClickListener activated_listener, 
                                                   View.IOnClickListener action_activated_listener)
        {
            return new AutomotiveListItemView(Context, activated_listener, action_activated_listener);
        }
        
        protected override void PopulateView(ObjectModel item, ListItemView view)
        {
            // Models that are not a Source leave the row unchanged.
            var source = item as Source;
            
            if (source != null)
            {
                view.SetSource(source);

                view.SetImageUri(source.IconUri);

                var secondary = source.GetSecondary();

                var station = source as Station;
                if (station != null)
                {
                    // Unlike the home grid adapter, a station's secondary line is replaced with
                    // its descriptive text.
                    secondary = station.GetDescriptiveText();
                    view.SetStationIconVisible(true);
                }

				// A null secondary text becomes an empty string.
				view.SetText(source.Name, secondary ?? String.Empty);
            }
        }
    }
}
