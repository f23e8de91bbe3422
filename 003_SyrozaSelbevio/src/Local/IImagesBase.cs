/*
 * Generic contract for fetching images by URI at a requested size, with the callback types left
 * open. Get, GetPath and GetFromRawUri return an ICancelable.
 */
using System;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Net;
using Hyena;

namespace Syroza.Selbevio.Local
{
    /// <summary>
    /// Both type parameters are marked in, so an implementation for a general callback type can
    /// stand where a more specific one is expected.
    /// </summary>
    public interface IImagesBase<in TImageCallback, in TPathCallback>
    {
        bool StoreAvailable { get; }
        event Action StoreStateChanged;
        
        ICancelable Get (Uri originalUri, int width, int height, TImageCallback callback);
        ICancelable Get (Uri originalUri, int width, int height, TImageCallback callback, bool isOffline);
        
        ICancelable GetPath (Uri originalUri, int width, int height, TPathCallback callback);
        ICancelable GetFromRawUri (Uri uri, TImageCallback callback);

        void GetCachedImage (Uri uri, int minSize, TImageCallback callback);
        
        void StoreImagesForSource (Source source, Action<Source, bool> callback);
    }
}
