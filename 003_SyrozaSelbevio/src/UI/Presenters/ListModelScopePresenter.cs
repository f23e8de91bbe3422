/*
 * Adds a scope selector in the list header to a list-model presenter. The constructor listens for
 * connection changes and, when offline scopes are supported, keeps the Scopes list as the offline
 * set. A subclass calls InitScope to register the header button with the online or offline list,
 * replacing a requested scope that the list does not contain. Picking a scope reloads the list,
 * and a connection change pushes CurrentScope back to the header.
 */
using System;
using System.Collections.Generic;

using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.Net.Secret;
using Syroza.Selbevio.UI.Views;

using Syroza.Data;

namespace Syroza.Selbevio.UI.Presenters
{
	public abstract class ListModelScopePresenter<TModel, TView> : ListModelPresenter<TModel, TView>
		where TModel : ObjectModel
		where TView : class, IListModelScopeView<TModel>, IHeaderedView
	{
		protected abstract ScopeAction CurrentScope { get; }
		protected abstract IList<ScopeAction> Scopes { get; }

		public ListModelScopePresenter (TView view, bool enableCaching = false) : base (view, enableCaching)
		{
			Session.ConnectionStatusChanged += OnSessionConnectionStatusChanged;
			if (SupportsOfflineScopes) {
				// Read during base construction, before the subclass constructor body runs, so a
				// Scopes override must not depend on state that body sets.
				OfflineScopes = Scopes;
			}
		}

		protected virtual bool SupportsOfflineScopes {
			get { return true; }
		}

		public override void Dispose ()
		{
			Session.ConnectionStatusChanged -= OnSessionConnectionStatusChanged;
			// The scope handler is attached only when HeaderView was non-null in InitScope.
			if (View.HeaderView != null) {
				View.HeaderView.ScopeChanged -= view_ScopeChanged;
				View.HeaderView.ResetScopeButton ();
			}
			base.Dispose ();
		}

		protected virtual IList<ScopeAction> OfflineScopes {
			get;
			private set;
		}

		protected virtual IList<ScopeAction> PossibleScopes {
			get { return this.Scopes; }
		}

		protected void InitScope (ScopeAction scope)
		{
			if (View.HeaderView != null) {

				if (Session.IsSelbevioServiceAccessible) {

					// A null or empty list keeps the requested scope; otherwise an unlisted scope
					// becomes Scopes[0].
					if (PossibleScopes != null && PossibleScopes.Count > 0 && !PossibleScopes.Contains (scope)) {
						scope = Scopes[0];
					}

					View.HeaderView.RegisterScopeButton (Scopes, scope);

				} else if (SupportsOfflineScopes) {
					if (OfflineScopes != null && OfflineScopes.Count > 0 && !OfflineScopes.Contains (scope)) {
						scope = OfflineScopes[0];
					}
					View.HeaderView.RegisterScopeButton (OfflineScopes, scope);
				}

				View.HeaderView.ScopeChanged += view_ScopeChanged;
				View.SetCurrentScope (scope);
			}
		}

		protected virtual void view_ScopeChanged (ScopeAction scope)
		{
			View.SetCurrentScope (scope);
			// Reloads through the base Load, which passes EnableCaching.
			Load ();
		}

		protected virtual void OnSessionConnectionStatusChanged (object sender, ConnectionStatusArgs args)
		{
			UpdateScope ();
		}

		protected virtual void UpdateScope ()
		{
			if (View.HeaderView != null) {
				// Only the header's current scope is resynced; the registered scope list is left
				// as it is.
				View.HeaderView.CurrentScope = CurrentScope;
			}
		}

	}
}
