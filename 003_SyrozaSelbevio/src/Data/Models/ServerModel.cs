/*
 * Tracks a model's load state in three flags and raises PropertyChanged for each change on the
 * main thread through ThreadAssist. StartLoading clears errors and marks the model as loading.
 * DoneLoading records success and sets IsLoaded, which also clears IsLoading, and then raises
 * Loaded once. While the model is not loaded, change notifications other than "IsLoaded" are
 * dropped.
 */
using System;
using System.ComponentModel;

using Hyena;


namespace Syroza.Selbevio.Data.Models
{
    public abstract class ServerModel : IServerModel, INotifyPropertyChanged
    {
        private bool is_loaded;
        private bool is_loading;
        private bool has_errors;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsLoaded
        {
            get { return is_loaded; }
            set
            {
                if (is_loaded != value) {
                    is_loaded = value;
                    NotifyPropertyChanged ("IsLoaded");
                    // Setting IsLoaded to true during a load also clears IsLoading, so DoneLoading
                    // never resets it itself; the IsLoaded notification goes out before the
                    // IsLoading one.
                    if (is_loading && is_loaded) {
                        IsLoading = false;
                    }
                }
            }
        }

        public bool IsLoading
        {
            get { return is_loading; }
            set
            {
                if (is_loading!= value) {
                    is_loading = value;
                    NotifyPropertyChanged ("IsLoading");
                }
            }
        }

        public bool HasErrors
        {
            get { return has_errors; }
            set
            {
                if (has_errors != value) {
                    has_errors = value;
                    NotifyPropertyChanged ("HasErrors");
                }
            }
        }

        private event EventHandler<ModelLoadedEventArgs> loaded;
        /// <summary>
        /// Event dispatched when all information about the object has been loaded
        /// </summary>
        public event EventHandler<ModelLoadedEventArgs> Loaded {
            add {
                loaded += value;
                // A handler added after loading has finished is called at once, and only that
                // handler, so it never waits for a load that already happened.
                if (IsLoaded) {
                    // Dispatch this event to the *calling* delegate only:
                    ThreadAssist.ProxyToMain (() => value (this, new ModelLoadedEventArgs (!HasErrors)));
                }
            }

            remove {
                loaded -= value;
            }
        }

        /// <summary>
        /// Sets the model state to loading (not loaded)
        /// </summary>
        public void StartLoading()
        {
            HasErrors = false;
            IsLoaded = false;
            IsLoading = true;
        }

        /// <summary>
        /// Sets the model state to Loaded and dispatches the Loaded event
        /// </summary>
        /// <param name="success">If set to <c>true</c> success.</param>
        public void DoneLoading(bool success)
        {
            // Once loaded, further calls do nothing until StartLoading sets IsLoaded back to
            // false. For example, DoneLoading(false) called twice raises Loaded once, with
            // HasErrors true.
            if (IsLoaded) {
                return;
            }
            HasErrors = !success;
            IsLoaded = true;
            OnLoaded ();
        }

        private void OnLoaded()
        {
            ThreadAssist.ProxyToMainIfNotNull (loaded, handler => handler (this, new ModelLoadedEventArgs (!HasErrors)));
        }

        protected void NotifyPropertyChanged(string propertyName)
        {
            // For example, StartLoading on a loaded model sends HasErrors and IsLoaded, but drops
            // the IsLoading change because is_loaded is already false by then.
            if (!is_loaded && propertyName != "IsLoaded") {
                return;
            }
            ThreadAssist.ProxyToMainIfNotNull (PropertyChanged,
                handler => handler (this, new PropertyChangedEventArgs (propertyName)));
        }
    }
}
