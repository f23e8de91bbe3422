using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

using Hyena;


namespace Syroza.Selbevio.Data.Models
{
    /// <summary>
    /// Observable collection with the same loading state as ServerModel; collection and property
    /// events are raised on the main thread.
    /// </summary>
    public class ServerModelObservableCollection<T> : ObservableCollection<T>, IServerModel
    {
        #region Constructor
        public ServerModelObservableCollection ()
        {
            // A new collection starts out loading until DoneLoading is called.
            StartLoading ();
        }
        #endregion

        #region Loaded EventHandler

        private event EventHandler<ModelLoadedEventArgs> loaded;
        /// <summary>
        /// Event dispatched when all information about the object has been loaded
        /// </summary>
        public event EventHandler<ModelLoadedEventArgs> Loaded {
            add {
                loaded += value;
                if (IsLoaded) {
                    // Dispatch this event to the *calling* delegate only:
                    ThreadAssist.ProxyToMain (() => value (this, new ModelLoadedEventArgs (!HasErrors)));
                }
            }

            remove {
                loaded -= value;
            }
        }

        #endregion

        #region Loading state methods (IsLoading, IsLoaded, HasErrors)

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
        /// Explicit this method as DoneLoading is invoked by the interface IServerModel (which doesn't known on type T)
        /// </summary>
        /// <param name="success">If set to <c>true</c> success.</param>
        void IServerModel.DoneLoading (bool success)
        {
            DoneLoading (success);
        }

        /// <summary>
        /// Sets the model state to Loaded and dispatches the Loaded event
        /// </summary>
        /// <param name="success">If set to <c>true</c> success.</param>
        public ServerModelObservableCollection<T> DoneLoading(bool success)
        {
            if (IsLoaded) {
                return this;
            }
            // HasErrors is set before IsLoaded so listeners reacting to IsLoaded already see the
            // result.
            HasErrors = !success;
            IsLoaded = true;
            OnLoaded ();
            return this;
        }

        protected virtual void OnLoaded()
        {
            // The handler is read on the main thread when the post runs, so listeners added in the
            // meantime are also called.
            ThreadAssist.ProxyToMain(() => {
                var handle = loaded;
                if (handle != null) {
                    handle(this, new ModelLoadedEventArgs(!HasErrors));
                }
            });                
        }
        #endregion

        #region OnPropertyChanged

        protected override void OnPropertyChanged (PropertyChangedEventArgs e)
        {
            // Property change events are posted to the main thread, so they arrive after the
            // setter has returned.
            ThreadAssist.ProxyToMain (() => base.OnPropertyChanged (e));
        }

        #endregion

        #region Public Properties
        public bool IsLoaded {
            get { return is_loaded; }
            private set {
                if (is_loaded != value) {
                    is_loaded = value;
                    OnPropertyChanged (new PropertyChangedEventArgs ("IsLoaded"));
                    if (is_loading && is_loaded) {
                        IsLoading = false;
                    }
                }
            }
        }

        public bool IsLoading {
            get { return is_loading; }
            private set {
                if (is_loading != value) {
                    is_loading = value;
                    OnPropertyChanged (new PropertyChangedEventArgs ("IsLoading"));
                }
            }
        }

        public bool HasErrors {
            // While loading, errors are reported as false even if has_errors is still set.
            get{ return is_loading ? false : has_errors; }
            private set {
                if (has_errors != value) {
                    has_errors = value;
                    OnPropertyChanged (new PropertyChangedEventArgs ("HasErrors"));
                }
            }
        }
        #endregion

        #region Private Attributes
        private bool is_loaded;
        private bool is_loading;
        private bool has_errors;
        #endregion
    }
}
