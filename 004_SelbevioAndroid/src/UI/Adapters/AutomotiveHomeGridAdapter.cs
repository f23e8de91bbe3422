/*
 * Binds home screen models to grid cells. CreateView builds each cell with a single line of
 * secondary text that is cut off with an ellipsis at the end. PopulateView fills a cell only when
 * the model is a Source. It sets the image, name and secondary text, shows the station icon for
 * stations, and clears the badge and the explicit-content marker.
 */
using System;

using Android.Content;
using Android.Text;
using Android.Views;

using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.UI;

namespace Selbevio.Android.UI.Adapters
{
    public class AutomotiveHomeGridAdapter : ModelListAdapter<ObjectModel, AutomotiveGridListItemView>
    {
        public AutomotiveHomeGridAdapter(Context context, ListModel<ObjectModel> list) 
            : base(context, list)
        {
        }
        
        protected override AutomotiveGridListItemView CreateView(int position, 
                                                                 View.IOnClickListener activated_listener, 
                                                                 View.IOnClickListener action_activated_listener)
        {
            var view = new AutomotiveGridListItemView(Context, activated_listener, action_activated_listener);
            view.SetSecondaryTextLines(1);
            view.SetSecondaryTextTruncation(TextUtils.TruncateAt.End);
            
            return view;
        }
        
        protected override void PopulateView(ObjectModel model, AutomotiveGridListItemView view)
        {
            // Models that are not a Source leave the cell as it was.
            var source = model as Source;
            
            if (source != null)
            {
                view.SetSource(source);
            
                view.SetImageUri(source.IconUri);
            
                var secondary = source.GetSecondary();

                var station = source as Station;
                // A station keeps its GetSecondary text here, but its station icon is shown. The
                // icon is only ever turned on in this method.
                if (station != null)
                {
                    view.SetStationIconVisible(true);
                }

				// A null secondary text becomes an empty string.
				view.SetText(source.Name, secondary ?? String.Empty);
                
                // Home cells show no badge and no explicit-content container for any source.
                view.SetBadgeIcon(SourceBadgeState.None);
                view.SetTertiaryExplicitContainerVisibility(false);
            }
        }
    }
}
