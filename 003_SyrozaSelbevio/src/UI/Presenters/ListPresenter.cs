/*
 * Base for list screens. The constructor connects session connection-status events and the view's
 * item, load and go-online events, then sets the error text and drag-refresh availability; Dispose
 * removes the same handlers. Connection changes refresh the error text and drag-refresh state.
 * Subclasses supply Load and the item handlers, and opt into drag or scroll loading by overriding
 * SupportsDragLoad or SupportsScrollLoad.
 */
using System;

using Syroza.Selbevio.Localization;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.Net.Secret;
using Syroza.Selbevio.UI.Views;

using Syroza.Data;
using Syroza.Selbevio.Data;

namespace Syroza.Selbevio.UI.Presenters
{
	/// <summary>
	/// List presenter that doesn't necessarily load ListModels.
	/// </summary>
	public abstract class ListPresenter<TModel, TView> : Presenter<TView>
		where TView : class, IListView<TModel>
    {
		/// <summary>
		/// Backing field; the setter also reapplies the error text.
		/// </summary>
		private bool error_screen_tappable;

		protected abstract void view_ItemActivated (object sender, int index, int section, TModel item);

		protected abstract void view_ItemActionActivated (object sender, int index, int section, TModel item, object userData);

		protected abstract void Load ();

		public ListPresenter (TView view) : base (view)
		{
			Session.ConnectionStatusChanged += Session_ConnectionStatusChanged;
			view.ItemActivated += view_ItemActivated;
			view.ItemActionActivated += view_ItemActionActivated;
			view.LoadActivated += view_LoadActivated;
			view.GoOnlineActivated += view_GoOnlineActivated;

			// These calls reach virtual members, so overrides run before subclass constructor
			// bodies.
			SetViewErrorText ();
			RefreshDragLoadState ();
		}

        public bool ErrorScreenTappable {
			get { return error_screen_tappable; }
			set {
				error_screen_tappable = value;
				SetViewErrorText ();
			}
		}

        public override void Dispose ()
        {
			Session.ConnectionStatusChanged -= Session_ConnectionStatusChanged;
			View.ItemActivated -= view_ItemActivated;
			View.ItemActionActivated -= view_ItemActionActivated;
			View.LoadActivated -= view_LoadActivated;
			View.GoOnlineActivated -= view_GoOnlineActivated;
			base.Dispose ();
		}

        protected virtual bool SupportsDragLoad {
            get {
                return false;
            }
        }

        protected virtual bool SupportsScrollLoad {
            get {
                return false;
            }
        }

        protected virtual void view_LoadActivated (object sender, ListLoadType type, int index)
        {
			// Only drag loads are handled here; scroll loads do nothing unless a subclass
			// overrides this.
			if (type == ListLoadType.DragLoad) {
				Load ();
			}
		}

		protected void RefreshDragLoadState ()
		{
			// Lists without drag support never have drag refresh enabled or disabled.
			if (SupportsDragLoad) {
				if (Session.IsSelbevioServiceAccessible) {
					View.EnableDragRefresh ();
				} else {
					View.DisableDragRefresh ();
				}
			}
		}

		private void Session_ConnectionStatusChanged (object sender, ConnectionStatusArgs e)
		{
			// Guards against the event arriving after disposal.
			if (!Disposed) {
				SetViewErrorText ();
				RefreshDragLoadState ();
			}
		}

		private void view_GoOnlineActivated (object sender, EventArgs e)
		{
			// Clears the manual offline flag before reloading.
			Session.IsManuallyOffline = false;
			Load ();
		}

		protected virtual void SetViewErrorText ()
		{
			string text = ErrorScreenTappable ? 
				SelbevioCatalog.CouldntLoadContentTappable : SelbevioCatalog.CouldntLoadContent;

			// Connection flags go with the text so the view can choose how to present the error.
			View.SetErrorText (text, Session.IsSelbevioServiceAccessible, Session.IsManuallyOfflineAndCanGoOnline);
		}
    }
}
