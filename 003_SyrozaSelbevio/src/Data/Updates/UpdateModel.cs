/*
 * Observable list of updates that tracks its load state. It starts out loading, DoneLoading
 * records success and notifies, and Loaded subscribers are called on the main thread.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Android.Content;
using Android.OS;
using Hyena;
using Hyena.Json;
using Syroza.Selbevio.Data.Models;

namespace Syroza.Selbevio.Data.Updates
{
	public class UpdateModel
		: ObservableCollection<Update>, IServerModel
	{
		public UpdateModel() {
			StartLoading();
		}

		/// <summary>
		/// HasErrors is only set here, so StartLoading keeps the last result until the next
		/// DoneLoading.
		/// </summary>
		public void DoneLoading(bool success)
		{
			IsLoading = false;
			IsLoaded = true;
			HasErrors = !success;
			OnLoaded();
		}

		public bool HasErrors { get; private set; }

		public bool IsLoading { get; private set; }

		public bool IsLoaded { get; private set; }

		public void StartLoading()
		{
			IsLoading = true;
			IsLoaded = false;
		}

		private event EventHandler<ModelLoadedEventArgs> loaded;
		public event EventHandler<ModelLoadedEventArgs> Loaded
		{
			add
			{
				loaded += value;
				// A subscriber added after loading has finished is still called once, queued to
				// the main thread.
				if (IsLoaded)
				{
					ThreadAssist.ProxyToMain(delegate { value(this, new ModelLoadedEventArgs(!this.HasErrors)); });
				}
			}
			remove
			{
				loaded -= value;
			}
		}


		private void OnLoaded()
		{
			this.OnPropertyChanged(new PropertyChangedEventArgs("IsLoaded"));
			ThreadAssist.ProxyToMainIfNotNull(loaded,
				delegate(EventHandler<ModelLoadedEventArgs> handler)
				{
					handler.Invoke(this, new ModelLoadedEventArgs(!this.HasErrors));
				});
		}
	}
}
