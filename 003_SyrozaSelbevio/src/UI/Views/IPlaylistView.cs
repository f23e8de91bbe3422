/*
 * Track list built on the source list view. It adds edit events for privacy, title and
 * description, image, collaboration, order, track removal and addition, plus icon results and an
 * editable switch.
 */
using System;
using Syroza.Selbevio.Data;

namespace Syroza.Selbevio.UI.Views
{
	public interface IPlaylistView : ISourceListView, IListModelView<Track>
	{
		event PrivacyChangedHandler PrivacyChanged;
		event TitleDescriptionChangedHandler TitleDescriptionChanged;
		event ImageChangedHandler ImageChanged;

		event CollabChangedHandler CollabChanged;

		event PlaylistOrderChangedHandler PlaylistOrderChanged;
        event TrackDeletedHandler TrackDeleted;
        event TrackAddedHandler TrackAdded;

        event EditingToggledHandler EditingToggled;

		void UpdateIconUri(Uri icon);
        void UpdateIconUriFailed();
		void SetPlaylistEditable(bool editable);
    }
}
