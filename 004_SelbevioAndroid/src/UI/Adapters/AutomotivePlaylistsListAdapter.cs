/*
 * Binds Playlist models to automotive list rows. Each row shows the playlist's icon and name, plus
 * a localized "by" line with the owner name.
 */
using Android.Content;
using Android.Views;


using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.UI;

using Vernacular;

namespace Selbevio.Android.UI.Adapters
{
    public class AutomotivePlaylistsListAdapter
        : ModelListAdapter<Playlist, ListItemView>
    {
        public AutomotivePlaylistsListAdapter(Context context, ListModel<Playlist> list) 
            	:  base(context, list)
        {
        }
        
        protected override ListItemView CreateView(int position, 
            					                   View.IOnClickListener activated_listener, 
                                                   View.IOnClickListener action_activated_listener)
        {
            return new AutomotiveListItemView(Context, activated_listener, action_activated_listener);
        }
        
        protected override void PopulateView(Playlist playlist, ListItemView view)
        {
            view.SetSource(playlist);

            view.SetImageUri(playlist.IconUri);
            
            // The second GetString argument is a note for translators. Format puts OwnerName into
            // {0}, so owner X gives "by X".
            var secondary = Catalog.Format(Catalog.GetString("by {0}", "{0} is a user name"), playlist.OwnerName);

			view.SetText(playlist.Name, secondary);
        }
    }
}
