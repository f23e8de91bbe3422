/*
 * Keeps track of which views show which model, allowing many views per model and one model per
 * view. When a model raises PropertyChanged through the EventThrottler, the populate callback runs
 * again for each of that model's views. A model is added to the throttler when its first view is
 * associated and removed when its last view is dissociated. After Dispose, every public call
 * returns at once.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;

using Hyena;

using Syroza.Selbevio.Data;
using Syroza.Selbevio.UI.Presenters;

namespace Syroza.Selbevio.UI
{
	public class ModelViewMap<TModel, TView> : IDisposable
		where TModel : ObjectModel
	{
		const string TAG = "ModelViewMap";

		private readonly EventThrottler throttler;
		/// <summary>
		/// The two dictionaries are kept in step, with views mapping a model to its views and
		/// models mapping a view back. Dissociate relies on this when it looks up views[m] without
		/// checking.
		/// </summary>
		private readonly IDictionary<TModel, List<TView>> views  = new Dictionary<TModel, List<TView>> ();
		private readonly IDictionary<TView, TModel> models = new Dictionary<TView, TModel> ();
		private EventHandler<PopulateViewEventArgs> populate_view;
		private volatile bool is_disposed;

		public ModelViewMap (EventHandler<PopulateViewEventArgs> populateView)
		{
			this.populate_view = populateView;
			throttler = new EventThrottler (model_PropertyChanged);
		}
		
		public virtual void Dispose ()
		{
			if (is_disposed) {
				return;
			}

			is_disposed = true;
			throttler.Dispose ();
			models.Clear ();
			views.Clear ();
		}
		
		/// <summary>
		/// The throttler delivers the changed model as the sender.
		/// </summary>
		private void model_PropertyChanged (object sender, PropertyChangedEventArgs e)
		{
			if (is_disposed) {
				return;
			}

			var m = sender as TModel;
			List<TView> l;
			if (views.TryGetValue(m, out l)) {
				// The loop runs over a copy, so the populate handler can Associate or Dissociate
				// without changing the list during the foreach, which would throw.
				var viewsArray = l.ToArray();
				foreach (var view in viewsArray) {
					EventHandler<PopulateViewEventArgs> h = populate_view;
					if (h != null) {
						h (this, new PopulateViewEventArgs (m, view));
					}
				}
			}
		}

		public void Associate (TModel model, TView view)
		{
			if (is_disposed) {
				return;
			}

			if (model == null) {
				Log.Warning (TAG, "You cannot associate a null model with a view!");
				return;
			}
			List<TView> list;
			if (!views.TryGetValue(model, out list)) {
				list = new List<TView>();
				views[model] = list;
				// The model must implement INotifyPropertyChanged, otherwise this cast throws.
				throttler.Add((INotifyPropertyChanged)model);			
			}

			list.Add (view);
			models[view] = model;
		}
		
		public void Dissociate (TView view)
		{
			if (is_disposed) {
				return;
			}

			TModel m;
			if (models.TryGetValue(view, out m)) {
				List<TView> l = views [m];
				l.Remove (view);
				// The model is unsubscribed from the throttler only when its last view is gone.
				if (l.Count == 0) {
					views.Remove (m);
					throttler.Remove ((INotifyPropertyChanged)m);
				}
				models.Remove(view);
			}
		}
		
		public class PopulateViewEventArgs : EventArgs
		{
			public TModel Model { get; private set; }
			public TView View { get; private set; }

			public PopulateViewEventArgs (TModel model, TView view)
			{
				this.Model = model;
				this.View = view;
			}
		}
	}
}
