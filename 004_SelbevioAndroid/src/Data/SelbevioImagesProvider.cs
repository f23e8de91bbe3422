using System;
using System.Threading;

using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Database;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Provider;

using Java.IO;

using Hyena;

using Syroza.Android;
using Syroza.Android.UI;
using Syroza.Android.UI.Drawables;
using Syroza.Data;
using Syroza.Selbevio;
using Syroza.Selbevio.Local;

using Selbevio.Android.UI;

using Uri = Android.Net.Uri;

namespace Selbevio.Android.Data {
    /// <summary>
    /// This class is used to retrieve and store Images.
    /// </summary>
    public class SelbevioImagesProvider : ContentProvider {
        #region Constants
        /// <summary>
        /// The tag for this class.
        /// </summary>
        public const string TAG = "SelbevioImagesProvider";

        /// <summary>
        /// The query parameter holding the object key.
        /// </summary>
        private const string ObjectKeyParam = "key";

        /// <summary>
        /// The query parameter holding the height.
        /// </summary>
        private const string HeightParam = "height";

        /// <summary>
        /// The query parameter holding the width.
        /// </summary>
        private const string WidthParam = "width";
        #endregion Constants

        #region Constructors

        #region SelbevioImagesProvider
        /// <summary>
        /// Creates a new instance of the SelbevioImagesProvider instance.
        /// </summary>
        public SelbevioImagesProvider() : base() {
        }
        #endregion SelbevioImagesProvider

        #endregion Constructors

        #region Methods
        #region ContentProvider Implementation

        #region OnCreate
        /// <summary>
        /// Called when the provider is started and about to be configured.  The Context will be ready to
        /// use by this function and nothing else.
        /// </summary>
        /// <returns>True if the provider was created properly, false otherwise.</returns>
        public override bool OnCreate(){
            Log.Info(TAG, "Creating Image Provider {0}", this.GetType().Name);
            return true;
        }
        #endregion OnCreate

        #region OpenFile
        /// <summary>
        /// Opens the requested file.
        /// </summary>
        /// <param name="uri">The uri for the file.</param>
        /// <param name="mode">The file mode.</param>
        /// <returns>The file if it could be properly opened, or null otherwise.</returns>
        public override ParcelFileDescriptor OpenFile(Uri uri, string mode) {
            try {
                // Runs before the URI is parsed, so an unauthenticated caller gets a
                // SecurityException whatever the URI holds.
                if(!Session.IsAuthenticated) {
                    Log.Error(TAG, "OpenFile: Session is not authenticated");                    
                    throw new global::Java.Lang.SecurityException("Session is not authenticated");
                }
            }
            catch(NullReferenceException) {
                // This can occur at startup and is totally ignorable, just return null
                return null;
            }

            var objKeyStr = uri.GetQueryParameter(ObjectKeyParam);
            // Convert.ToInt32 turns a missing parameter into 0, which the check below rejects; a
            // value that is present but not a number throws FormatException instead of
            // FileNotFoundException.
            int height = Convert.ToInt32(uri.GetQueryParameter(HeightParam));
            int width = Convert.ToInt32(uri.GetQueryParameter(WidthParam));

            // Key, width and height must all be valid before any lookup starts, for example key
            // set with 0x64 is refused.
            if((ObjectKey)objKeyStr == ObjectKey.Empty || width <= 0 || height <= 0) {
                Log.Error(TAG, "OpenFile: Invalid arguments to open file: {0}:({1}x{2})", objKeyStr, width, height);
                throw new FileNotFoundException(uri.ToString());
            }

            Log.Info(TAG, "OpenFile: Attempting to open file for {0}:({1}x{2})", objKeyStr, width, height);

            File file = null;
            var wait = new ManualResetEvent(false);
            // The lookup and the image fetch both finish in callbacks, so the path is carried out
            // through the captured file variable and the wait handle.
            Session.ObjectModels.Get<global::Syroza.Selbevio.Data.ObjectModel>((ObjectKey)objKeyStr, model => {
                if(model != null && !model.HasErrors) {
                    // Only this branch starts the image fetch; its callback signals the wait
                    // whether or not a path came back, so a failed fetch still ends in the check
                    // below.
                    Session.Images.GetPath(model.IconUri, width, height, (innerUri, path, cancelled) => {
                        if(path != null) {
                            file = new File(path);
                        }
                        else {
                            Log.Error(TAG, "OpenFile: Failed to fetch image for {0}:({1}x{2})", objKeyStr, width, height);
                        }
                        wait.Set();
                    });
                }
                else {
                    // A missing model or one with errors signals straight away, since no image
                    // fetch is started, and the null file then turns into FileNotFoundException.
                    Log.Error(TAG, "OpenFile: Failed to fetch object for {0}:({1}x{2})", objKeyStr, width, height);
                    wait.Set();
                }
            }, ObjectModelLoadBehavior.PreferCache);

            // Blocks the calling binder thread until a callback signals. Every callback path must
            // call Set, or this call never returns.
            wait.WaitOne();

            if(file == null) {
                Log.Error(TAG, "OpenFile: Could not open file for {0}:({1}x{2})", objKeyStr, width, height);
                throw new FileNotFoundException(uri.ToString());
            }

            // The descriptor is always read-only, whatever mode the caller asked for.
            return ParcelFileDescriptor.Open(file, ParcelFileMode.ReadOnly);
        }
        #endregion OpenFile

        #region Unimplemented

        #region OpenAssetFile
        /// <summary>
        /// Opens the requested file as an Asset File.
        /// </summary>
        /// <param name="uri">The uri for the file.</param>
        /// <param name="mode">The file mode.</param>
        /// <returns>The file if it could be properly opened, or null otherwise.</returns>
        public override AssetFileDescriptor OpenAssetFile(Uri uri, string mode) {
            var fileDescriptor = OpenFile(uri, mode);
            // A length of -1 lets the asset descriptor run from offset 0 to the end of the file.
            return fileDescriptor == null ? null : new AssetFileDescriptor(fileDescriptor, 0, -1);
        }
        #endregion OpenAssetFile

        #region Query
        /// <summary>
        /// Not implemented.
        /// </summary>
        public override ICursor Query(Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder) {
            throw new global::Java.Lang.UnsupportedOperationException();
        }
        #endregion Query

        #region GetType
        /// <summary>
        /// Not implemented.
        /// </summary>
        public override string GetType(Uri uri) {
            throw new global::Java.Lang.UnsupportedOperationException();
        }
        #endregion GetType

        #region Insert
        /// <summary>
        /// Not implemented.
        /// </summary>
        public override Uri Insert(Uri uri, ContentValues values) {
            throw new global::Java.Lang.UnsupportedOperationException();
        }
        #endregion Insert

        #region Update
        /// <summary>
        /// Not implemented.
        /// </summary>
        public override int Update(Uri uri, ContentValues values, string selection, string[] selectionArgs) {
            throw new global::Java.Lang.UnsupportedOperationException();
        }
        #endregion Update

        #region Delete
        /// <summary>
        /// Not implemented.
        /// </summary>
        public override int Delete(Uri uri, string selection, string[] selectionArgs) {
            throw new global::Java.Lang.UnsupportedOperationException();
        }
        #endregion Delete
        #endregion Unimplemented
        #endregion ContentProvider Implementation

        #region Static
        /// <summary>
        /// Generates a uri for an Image parameterized by object key (of the object that this image
        /// belongs to), width, and height.
        /// </summary>
        /// <param name="key">The key for the object that this image belongs to.</param>
        /// <param name="width">The desired width of the image.</param>
        /// <param name="height">The desired height of the image.</param>
        /// <returns>A uri to the image.</returns>
        public static Uri GenerateUriForImage(ObjectKey key, int width, int height) {
            // Uses the same rules OpenFile checks, so a bad URI fails here with
            // InvalidOperationException instead of later in the provider.
            if(key == ObjectKey.Empty || width <= 0 || height <= 0) {
                throw new InvalidOperationException(String.Format("Invalid parameters passed in {0}:({1}x{2})", key, width, height));
            }

            bool isBackground = Session.IsInBackgroundProcess;
            // Callers in the background process get the ".BG" authority, so a generated URI points
            // at the provider for the process that made it.
            string authority = isBackground ? "com.selbevio.android.ui.Images.BG" : "com.selbevio.android.ui.Images";
            Uri.Builder builder = new Uri.Builder()
                .Scheme("content")
                .Authority(authority)
                .Path("/")
                .AppendQueryParameter(ObjectKeyParam, (string)key)
                .AppendQueryParameter(WidthParam, Convert.ToString(width))
                .AppendQueryParameter(HeightParam, Convert.ToString(height));

            Uri uri = builder.Build();

            Log.Info(TAG, "GenerateUriForImage: Uri for {0}:({1}x{2}): {3}", key, width, height, uri);
            return uri;
        }
        #endregion Static

        #endregion Methods
    }
}
