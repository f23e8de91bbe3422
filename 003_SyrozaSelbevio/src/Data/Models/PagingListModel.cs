using System;
using System.Collections.Generic;
using System.Linq;

using Syroza.Data;
using Syroza.Selbevio.Local;
using Syroza.Util;

using Hyena;


namespace Syroza.Selbevio.Data.Models
{
    /// <summary>
    /// Loads items in batches, taking keys first from a fixed key list and then from an optional
    /// generator called with (offset past the list, count).
    /// </summary>
    public class PagingListModel<T> : ListModel<T> where T : ObjectModel
    {
        private readonly object monitor = new object ();
        private List<ObjectKey> keys_to_page;
        private int position;
        private int batch_size;
        private Func<int, int, IEnumerable<ObjectKey>> key_generator;
        private Action<bool> loaded_callback;
        private bool loading;

        public PagingListModel(Action<bool> callback,
                               int batch = 10,
                               Func<int, int, IEnumerable<ObjectKey>> keyGenerator = null,
                               IEnumerable<ObjectKey> keys = null)
        {
            Conditions.CheckNotNull (callback);
            // At least one key source is required; with both present, the list is used first.
            Conditions.Check (keys != null || keyGenerator != null,
                "You must provide a key generator or key list");
            Conditions.CheckGreater (batch, 0, "batch");

            this.batch_size = batch;
            this.position = 0;
            this.key_generator = keyGenerator;
            this.loaded_callback = callback;

            if (keys != null) {
                // work with a copy so that keys can be deleted
                this.keys_to_page = new List<ObjectKey> (keys);
            }

            // The model starts out loaded, so Loaded listeners fire at once and report success
            // before any batch is requested.
            DoneLoading (true);
        }

        /// <summary>
        /// The last index of the list that has been loaded.
        /// </summary>
        public int LastLoadedIndex
        {
            get { return position; }
        }

        /// <summary>
        /// Removes the item at the given index.
        /// </summary>
        /// <param name="index">Element index.</param>
        public override void RemoveAt(int index)
        {
            base.RemoveAt(index);
            if (keys_to_page != null && index < keys_to_page.Count) {
                keys_to_page.RemoveAt (index);
            }
            // position counts loaded items, so removing one shifts the next page start back by one
            // and keeps it lined up with keys_to_page.
            position--;
        }

        /// <summary>
        /// Starts to load more list items.
        /// </summary>
        /// <param name="optionalAdditionalCallback">on the main thread, loaded = true
        /// if the list has more items to load</param>
        /// <param name="newBatchSize">Size of the new batch.</param>
        public void LoadMore (int newBatchSize = 0,
                              Action<bool> optionalAdditionalCallback = null)
        {
            IEnumerable<ObjectKey> keys;
            lock (monitor) {
                // Only one load runs at a time; a second call while a batch is pending throws
                // instead of queuing.
                if (loading) {
                    throw new InvalidOperationException (
                        "Cannot call LoadMore() until previous call completes.");
                }

                loading = true;
            }
            // If there is a batch size, change it
            if (newBatchSize > 0) {
                batch_size = newBatchSize;
            }

            // If all of the keys from the list have already been loaded with the key generators
            // then there are no more entities to load
            if (keys_to_page == null || keys_to_page.Count () <= position) {
                if (key_generator == null) {
                    lock (monitor) {
                        loading = false;
                    }
                    ThreadAssist.ProxyToMain(() => loaded_callback(false));
                    ThreadAssist.ProxyToMainIf(optionalAdditionalCallback != null, () => optionalAdditionalCallback(false));
                    return;
                }
                // The generator offset is the number of items loaded past the fixed list, e.g. 12
                // loaded from a 10-key list gives offset 2.
                IEnumerable<ObjectKey> generated_keys = key_generator(position - (
                    keys_to_page == null ? 0 : keys_to_page.Count ()),
                    batch_size);

                // A null result from the generator means the end was reached; this reports false,
                // which callers treat as "no more items".
                if (generated_keys != null) {
                    keys = new List<ObjectKey> (generated_keys);
                } else {
                    lock (monitor) {
                        loading = false;
                    }
                    ThreadAssist.ProxyToMain(() => loaded_callback(false));
                    ThreadAssist.ProxyToMainIf(optionalAdditionalCallback != null,
                        () => optionalAdditionalCallback(false));
                    return;
                }
            } else if (keys_to_page.Count () <= position + batch_size) {
                // If there are fewer keys left in the page list that the batch size
                // then load those and check the key generator
                int count_left = keys_to_page.Count () - position;
                keys = new List<ObjectKey> (keys_to_page.GetRange (position, count_left));
                if (key_generator != null) {
                    // The generator fills the rest of the batch, e.g. batch 10 with 3 list keys
                    // left asks for 7 keys at offset 0.
                    IEnumerable<ObjectKey> generated_keys = key_generator(
                        position + count_left - keys_to_page.Count (),
                        batch_size - count_left);

                    if (generated_keys != null) {
                        ((List<ObjectKey>)keys).AddRange (generated_keys);
                    }
                }
            } else {
                keys = keys_to_page.GetRange (position, batch_size);
            }

            // StartLoading clears IsLoaded so that DoneLoading below raises Loaded again for this
            // batch.
            StartLoading ();
            Session.ObjectModels.Get<T> (keys, delegate (ListModel<T> o)
            {
                var success = !o.HasErrors;
                if (success) {
                    AddRange (o);
                    // position only moves forward on success, so a failed batch is requested again
                    // by the next LoadMore.
                    position += keys.Count ();
                }

                // The flag is cleared before the callbacks run, so a callback can call LoadMore
                // for the next batch.
                lock (monitor) {
                    loading = false;
                }

                DoneLoading (success);

                loaded_callback (success);

                if (optionalAdditionalCallback != null) {
                    optionalAdditionalCallback (success);
                }
            }, ObjectModelLoadBehavior.PreferCache);
        }
    }
}
