/*
 * Contracts for models filled from a server. They raise Loaded and property changes and expose
 * loading and error flags; list models also report collection changes and whether they hold a key.
 */
namespace Syroza.Selbevio.Data.Models {
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System;
    using Syroza.Data;

    public interface IServerModel : INotifyPropertyChanged {
        event EventHandler<ModelLoadedEventArgs> Loaded;

        bool IsLoaded { get; }
        bool IsLoading { get; }
        bool HasErrors { get; }

        void StartLoading();
        void DoneLoading(bool success);
    }

    public interface IServerListModel : IServerModel, INotifyCollectionChanged {
        bool Contains(ObjectKey key);
    }
}
