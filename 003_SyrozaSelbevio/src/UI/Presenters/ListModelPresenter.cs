using System;
using System.Collections.Generic;

using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.Net.Secret;
using Syroza.Selbevio.UI.Views;

namespace Syroza.Selbevio.UI.Presenters
{
	/// <summary>
	/// List presenter that that loads ListModels.
	/// </summary>
	public abstract class ListModelPresenter<TModel, TView> : ListPresenter<TModel, TView>
		where TModel : ObjectModel
		where TView : class, IListModelView<TModel>
	{
		/// <summary>
		/// Holds the model that is currently being awaited. Callbacks compare against it and drop
		/// any result that is not the latest request.
		/// </summary>
		private ListModel<TModel> list;
		private Source listSource;

		protected abstract ListModel<TModel> Load(SelbevioResultCallback<ListModel<TModel>> callback, int index = 0, bool useCache = false);

		/// <summary>
		/// The enableCaching parameter is passed to the Load method that builds the model from the web service
		/// </summary>
		/// <param name="view">
		/// A <see cref="TView"/>
		/// </param>
		/// <param name="enableCaching">
		/// A <see cref="System.Boolean"/>
		/// </param>
		public ListModelPresenter (TView view, bool enableCaching = false) : base (view)
		{
			EnableCaching = enableCaching;
			view.CollectionChanged += view_CollectionChanged;
		}

		public bool EnableCaching {
			get; set;
		}

		public override void Dispose ()
		{
			View.CollectionChanged -= view_CollectionChanged;
			if (list != null) {
				list.Loaded -= list_Loaded;
			}
			list = null;
			base.Dispose ();
		}

		protected virtual void view_CollectionChanged (object sender, ListModel<TModel> list)
		{
			// Listener for the Changed signal on the sender view.
			TView view = View;
			view.State = GetState (list);
		}

		protected override void Load ()
		{
			// The callback is empty because SetList subscribes to Loaded, which delivers the
			// result instead.
			ListModel<TModel> list = Load (delegate(SelbevioResult<ListModel<TModel>> callback) {
				// Since we were notified, we don't need to worry about this callback, DefaultModel will update
				// so long as the models don't change (but these models will change when we reload.)
			}, 0, EnableCaching);
			SetList (list);
		}

		protected void ReloadAndReset (bool fromDragLoad = false)
		{
			if (SupportsDragLoad && fromDragLoad) {
				View.ShowDragLoadingIndicator = true;
			}
			list = Load (delegate(SelbevioResult<ListModel<TModel>> callback) {
				if (Disposed) {
					return;
				}
				// A response counts only if it belongs to the latest request. Results from an
				// overridden reload are ignored.
				if (list == callback.Result && callback.Success && callback.Result != null) {
					SetList (callback.Result);
				}
				if (SupportsDragLoad && fromDragLoad) {
					View.ShowDragLoadingIndicator = false;
				}
			});
		}
		
		protected void Reload ()
		{
			list = Load (delegate(SelbevioResult<ListModel<TModel>> callback) {
				if (Disposed || !callback.Success || callback.Result == null) {
					return;
				}
				// If list is null, the earlier load has already completed and been cleared, so the
				// result is set in full rather than updated.
				if (list == null) {
					SetList (callback.Result);
				} else if (list == callback.Result) {
					UpdateList (callback.Result);
				}
			});
		}

		protected override void view_LoadActivated (object sender, ListLoadType type, int index)
		{
			switch (type) {
				case ListLoadType.DragLoad:
					if (SupportsDragLoad) {
						ReloadAndReset (true);
					}
					break;
				case ListLoadType.ScrollLoad:
					if (SupportsScrollLoad) {
						View.SetScrollLoadIndicatorEnabled (true);
						View.ShowScrollLoadingIndicator = true;
						// Loads from index + 1, the item after the last one shown, and the new
						// items are appended instead of replacing the list.
						list = Load (delegate(SelbevioResult<ListModel<TModel>> callback) {
							if (!Disposed) {
								if (list == callback.Result && callback.Success && callback.Result != null) {
									AddRangeToList (callback.Result);
								}
								View.ShowScrollLoadingIndicator = false;
							}
						}, index + 1);
					}
					break;
				default:
					base.view_LoadActivated (sender, type, index);
					break;
			}
		}

		private void InternalSetList (ListModel<TModel> list, Source headerSource = null)
		{
			if (this.list != null) {
				this.list.Loaded -= list_Loaded;
			}
			// Only a model that is not yet loaded is tracked and subscribed. An already loaded
			// model is shown directly by the caller.
			if (list != null && !list.IsLoaded) {
				this.list = list;
				listSource = headerSource;
				list.Loaded += list_Loaded;
			}
			// A null list maps to the Error state.
			ListViewState state = GetState (list);

			SetViewState (state);
		}

		protected virtual void SetList (ListModel<TModel> list, Source headerSource = null)
		{
			InternalSetList (list, headerSource);
			if (list != null && list.IsLoaded) {
				SetListOnViews (list);
			}
		}

		protected virtual void UpdateList (ListModel<TModel> list)
		{
			InternalSetList (list);
			if (list != null && list.IsLoaded) {
				UpdateListOnViews (list);
			}
		}

		protected virtual void SetViewState (ListViewState state)
		{
			TView view = View;
			view.State = state;
		}

		protected virtual void SetListOnViews (ListModel<TModel> list)
		{
			View.SetList (list);
		}

		protected virtual void UpdateListOnViews (ListModel<TModel> list)
		{
			View.UpdateList (list);
		}

		protected virtual void AddRangeToList (ListModel<TModel> list)
		{
			View.AddRangeToList (list);
		}

		protected void Cancel ()
		{
			if (list != null) {
				list.Loaded -= list_Loaded;
				list = null;
				listSource = null;
			}
		}

		private void list_Loaded (object sender, ModelLoadedEventArgs args)
		{
			// Really the model should be cached now
			SetList (list, listSource);
			// Loaded can fire more than once. The handler is detached and list cleared so the same
			// model is not applied twice.
			if (list != null) {
				list.Loaded -= list_Loaded;
			}
			// Now that the load has completed lets set the list to null
			// This makes us resilient to mulitiple signals on this model.
			list = null;
			listSource = null;
		}

		protected ListViewState GetState (ListModel<TModel> list)
		{
			if (list == null) {
				return ListViewState.Error;
			}
			if (list.IsLoaded) {
				if (list.HasErrors) {
					return ListViewState.Error;
				} else if (list.Count == 0) {
					return ListViewState.Empty;
				} else {
					return ListViewState.Loaded;
				}
			} else {
				return ListViewState.Loading;
			}
		}
	}
}
