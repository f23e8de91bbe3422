using System;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.Net.Secret;
using Syroza.Selbevio.UI.Views;

namespace Syroza.Selbevio.UI.Presenters {
	public class AutomotiveHomePresenter : ListModelPresenter<ObjectModel, IAutomotiveHomeView> {
		/// <summary>
		/// Sets up the car home screen: buttons for personal radio and heavy rotation, the station
		/// name, empty-list text, then a first load of recent listens.
		/// </summary>
		public AutomotiveHomePresenter (IAutomotiveHomeView view) : base(view,false) {
			view.PlayPersonalRadioPressed += HandlePlayPersonalRadioPressed;
			view.NavigateToPersonalHeavyRotationPressed += HandleNavigateToPersonalHeavyRotationPressed;

			// When there is no current user, the station label is left empty.
			string stationName = Session.CurrentUser != null ?
				Session.CurrentUser.LockedStationName :
				string.Empty;

			view.SetPersonalRadioName(stationName);
			view.SetEmptyText(Vernacular.Catalog.GetString("As you keep playing music, your recent listens will show up right here."), null);
			Load ();
		}

		public override void Dispose ()
		{
			if (View != null) {
				View.PlayPersonalRadioPressed -= HandlePlayPersonalRadioPressed;
				View.NavigateToPersonalHeavyRotationPressed -= HandleNavigateToPersonalHeavyRotationPressed;
			}
			base.Dispose ();
		}

		protected override ListModel<ObjectModel> Load (SelbevioResultCallback<ListModel<ObjectModel>> callback, int index = 0, bool useCache = false) {
			// Only 9 recent items are requested, and with drag and scroll loading switched off
			// below, the list never requests further pages.
			return SelbevioServices.WebService.GetKeepListening (callback, 9);
		}

		protected override void view_ItemActivated (object sender, int index, int section, ObjectModel item) {
			var result = item as Source;
			if (item != null) {
				NavigationManager.PlaySource (result, -1);
			}
		}

		protected override void view_ItemActionActivated (object sender, int index, int section, ObjectModel item, object userData) {
		}
		
		/// <summary>
		/// Opens the user's taste profile station when a radio key is set.
		/// </summary>
		void HandlePlayPersonalRadioPressed (object sender, EventArgs e)
		{
			if (Session.CurrentUser.TasteProfileRadioKey != null)
				Session.CurrentUser.NavigateToTasteProfileStation();
		}

		/// <summary>
		/// The heavy rotation button opens the top albums view.
		/// </summary>
		void HandleNavigateToPersonalHeavyRotationPressed (object sender, EventArgs e)
		{
			NavigationManager.Navigate (typeof (ITopAlbumsView));
		}
		
		protected override bool SupportsDragLoad {
			get { return false; }
		}

		protected override bool SupportsScrollLoad {
			get { return false; }
		}
	}
}
