/*
 * Keeps an ordered list of slots, each an ObjectKey with an optional model, and presents it as a
 * list of the bound models. Inserting a key whose model is not yet available leaves an unbound
 * slot. While any unbound slot exists, the list listens to ModelFactory and fills every slot for a
 * key once that model has loaded. A count of unbound slots and a key-to-indices map track what is
 * pending, and the loading flags plus the Loaded event tell callers when the list is complete.
 * Changes raise CollectionChanged and PropertyChanged through ProxyToMainIfNotNull, and a running
 * Duration sums the items that are Sources.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

using Hyena;
using Hyena.Collections;
using Hyena.Json;

using Syroza;
using Syroza.Data;
using Syroza.Util;

namespace Syroza.Selbevio.Data.Models
{
    public class ListModel<T> : IList<T>, IList, IServerListModel, IServerModel, INotifyCollectionChanged, INotifyPropertyChanged where T : ObjectModel
    {
        private const string TAG = "ListModel";

        /// <summary>
        /// Slot order is list order. Count counts every slot, bound or not, while enumeration
        /// yields only bound values.
        /// </summary>
        private List<ListModelSlot<T>> items = new List<ListModelSlot<T>> ();
        /// <summary>
        /// Maps each pending key to the indices of its unbound slots so that one loaded model can
        /// fill all of them. It is created lazily on the first unbound insertion.
        /// </summary>
        private OneToManyMap<ObjectKey, int> unbound_slots_by_key;
        /// <summary>
        /// Number of slots whose Value is null. RefUnbound throws if it leaves the range 0..Count.
        /// </summary>
        private int unbound_slot_count;

        /// <summary>
        /// Guards unbound_slots_by_key and is separate from the lock taken on items. Both are
        /// ordinary Monitor locks, so nested use on one thread does not deadlock.
        /// </summary>
        private object monitor = new object ();

        /// <summary>
        /// Re-entrancy flag for OnModelLoaded.
        /// </summary>
        private bool is_list_model_loading;

        private bool is_loaded;
        private bool is_loading;
        private bool has_errors;

        /// <summary>
        /// Cleared by any real change to IsLoaded, IsLoading or HasErrors, and by IntegrateData.
        /// </summary>
        private bool initial_state = true;

        private TimeSpan duration;

        #region Constructors

        /// <summary>
        /// A new list starts in the loading state, so IsLoaded stays false until DoneLoading is
        /// called or the last unbound slot is bound.
        /// </summary>
        public ListModel ()
        {
            StartLoading ();
        }

        /// <summary>
        /// Shallow copy: slot structs are copied, so both lists point at the same model objects,
        /// and the state flags are taken over without raising any events.
        /// </summary>
        public ListModel (ListModel<T> model)
        {
            unbound_slot_count = model.unbound_slot_count;
            items.AddRange (model.items);
            is_loaded = model.is_loaded;
            is_loading = model.is_loading;
            has_errors = model.has_errors;
            initial_state = model.initial_state;
            duration = model.duration;
        }

        /// <summary>
        /// Keys are added without CollectionChanged. Each key whose model Session.ObjectModels
        /// cannot supply becomes an unbound slot, and the first such slot subscribes the list to
        /// ModelFactory.
        /// </summary>
        public ListModel (IEnumerable<ObjectKey> keys)
        {
            if (keys != null) {
                foreach (var key in keys) {
                    AddInternal (key, false);
                }
            }

            StartLoading ();
        }

        /// <summary>
        /// Items are appended without events before loading starts. Because these slots are bound,
        /// DoneLoading must be called for this list to report itself loaded.
        /// </summary>
        public ListModel (IEnumerable<T> items)
        {
            if (items != null) {
                foreach (var item in items) {
                    AddInternal (item, false);
                }
            }

            StartLoading ();
        }

        public ListModel<T> Clone ()
        {
            return new ListModel<T> (this);
        }

        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Attached to a model that was created but not yet loaded. It ignores changes until
        /// IsLoaded is true, then detaches itself before binding the model.
        /// </summary>
        private void OnLoadingItemPropertyChanged (object sender, PropertyChangedEventArgs e)
        {
            var model = (ObjectModel)sender;
            if (model.IsLoaded) {
                model.PropertyChanged -= OnLoadingItemPropertyChanged;
                OnModelLoaded (model);
            }
        }

        /// <summary>
        /// Subscription follows the unbound count. The first unbound slot (0 to 1) attaches to
        /// ModelFactory, removing the handler first so it is never attached twice. The last slot
        /// bound (1 to 0), or any call on an empty list, detaches and completes loading. Example:
        /// Clear on a list with 5 unbound slots calls this with (5, 0) after emptying items, so
        /// Count is 0 and the second branch runs.
        /// </summary>
        protected void OnUnboundSlotCountChanged (int oldCount, int newCount)
        {
            if (oldCount == 0 && newCount == 1) {
                ModelFactory.ObjectCreated -= OnModelCreated;
                ModelFactory.ObjectCreated += OnModelCreated;
                ModelFactory.ObjectCreationFailed -= ModelCreationFailed;
                ModelFactory.ObjectCreationFailed += ModelCreationFailed;
            } else if ((oldCount == 1 && newCount == 0) || Count == 0) {
                ModelFactory.ObjectCreated -= OnModelCreated;
                ModelFactory.ObjectCreationFailed -= ModelCreationFailed;
                DoneLoading (!HasErrors);
            }
        }

        /// <summary>
        /// Loads each JSON object through ModelFactory.Load, skipping objects that yield null. The
        /// callback sees each model before it is kept, and a model with errors sets HasErrors. The
        /// kept models are appended with one AddRange, which gives a single Add notification.
        /// </summary>
        private void CopyData (IJsonCollection json, Action<T> iteratedItemCallback)
        {
            var json_array = ListModelHelper.GetArrayFromJson (json);
            var temp = new List<T> ();

            foreach (JsonObject json_object in json_array) {
                var model = ModelFactory.Load<T> (json_object);
                if (model == null) {
                    continue;
                }

                if (iteratedItemCallback != null) {
                    iteratedItemCallback (model);
                }

                temp.Add (model);

                if (model.HasErrors) {
                    HasErrors = true;
                }
            }

            AddRange (temp);
        }

        /// <summary>
        /// Appends the models from data to the existing slots rather than replacing them, then
        /// completes loading. A parse failure is logged and completes loading with errors. Calling
        /// StartLoading first resets IsLoaded, so the DoneLoading below does not return early on a
        /// list that has already loaded.
        /// </summary>
        public virtual void IntegrateData (IJsonCollection data, Action<T> iteratedItemCallback = null)
        {
            // Reload the model if it has not been expressly loading
            if (!initial_state) {
                StartLoading ();
            }
            initial_state = false;

            try {
                CopyData (data, iteratedItemCallback);
                DoneLoading (true);
            } catch (Exception e) {
                Log.Error (TAG, e, "Could not unpack json array");
                DoneLoading (false);
            }
        }

        protected virtual void OnPropertyChanged (PropertyChangedEventArgs args)
        {
            PropertyChanged.ProxyToMainIfNotNull ((handler) => handler (this, args));
        }

        /// <summary>
        /// Called by Clear, which removes slots without per-item callbacks, so the key map and the
        /// Duration total are reset here in one step.
        /// </summary>
        protected void OnItemsCleared ()
        {
            lock (monitor) {
                if (unbound_slots_by_key != null) {
                    unbound_slots_by_key.Clear ();
                }
            }
            Duration = TimeSpan.Zero;
        }

        #endregion

        #region Loaded Events and Status

        private event EventHandler<ModelLoadedEventArgs> loaded;
        /// <summary>
        /// A handler added after the list has loaded is also called once straight away, posted
        /// through ThreadAssist.ProxyToMain with the current success value. It stays subscribed for
        /// later loads.
        /// </summary>
        public event EventHandler<ModelLoadedEventArgs> Loaded {
            add {
                loaded += value;
                if (IsLoaded) {
                    ThreadAssist.ProxyToMain (() =>  {
                        value (this, new ModelLoadedEventArgs (!HasErrors));
                    });
                }
            }
            remove {
                loaded -= value;
            }
        }

        /// <summary>
        /// One-shot subscription: the wrapper removes itself after its first call. That call may
        /// come from a later load or from the immediate call made when the list has already loaded.
        /// </summary>
        public void NotifyOnLoaded (EventHandler<ModelLoadedEventArgs> callback)
        {
            EventHandler<ModelLoadedEventArgs> wrapper = null;
            wrapper = (o, e) => {
                callback (o, e);
                Loaded -= wrapper;
            };
            Loaded += wrapper;
        }

        /// <summary>
        /// Resets the flags so that a following DoneLoading is not skipped. HasErrors reads false
        /// while IsLoading is true.
        /// </summary>
        public void StartLoading ()
        {
            HasErrors = false;
            IsLoaded = false;
            IsLoading = true;
        }

        /// <summary>
        /// Only the first call after StartLoading takes effect; later calls return without changing
        /// flags or raising Loaded. Setting IsLoaded also clears IsLoading, so OnLoaded reports the
        /// real error flag. Returns this so the call can be chained.
        /// </summary>
        public ListModel<T> DoneLoading (bool success)
        {
            if (IsLoaded) {
                return this;
            }

            HasErrors = !success;
            IsLoaded = true;

            OnLoaded ();

            return this;
        }

        void IServerModel.DoneLoading (bool success)
        {
            DoneLoading (success);
        }

        protected virtual void OnLoaded ()
        {
            loaded.ProxyToMainIfNotNull ((handler) => handler (this, new ModelLoadedEventArgs (!HasErrors)));
        }

        #endregion

        #region ITrackModel

        /// <summary>
        /// Source items add their Duration on insertion and subtract it on removal; other models
        /// leave the total unchanged. Example: inserting a 3-minute Source into a list totalling 10
        /// minutes gives 13 minutes.
        /// </summary>
        private void UpdateDuration (Source source, bool increment)
        {
            if (source != null) {
                Duration += increment ? source.Duration : -source.Duration;
            }
        }

        /// <summary>
        /// Runs after the slot is already in items. An unbound slot records its key and index in
        /// the map.
        /// </summary>
        protected void OnItemInserted (int index, ListModelSlot<T> slot)
        {
            if (slot.Value == null) {
                UpdateUnboundSlotList (index, slot.Key, true);
            }
            UpdateDuration (slot.Value as Source, true);
        }

        protected void OnItemRemoved (int index, ListModelSlot<T> slot)
        {
            if (slot.Value == null) {
                UpdateUnboundSlotList (index, slot.Key, false);
            }
            UpdateDuration (slot.Value as Source, false);
        }

        /// <summary>
        /// The new slot keeps the old key. Binding a slot therefore unmaps that key at this index,
        /// and unbinding maps it again. Duration moves from the old value to the new one.
        /// </summary>
        protected void OnItemReplaced (int index, ListModelSlot<T> oldSlot, ListModelSlot<T> newSlot)
        {
            if (oldSlot.Value == null) {
                UpdateUnboundSlotList (index, oldSlot.Key, false);
            }
            if (newSlot.Value == null) {
                UpdateUnboundSlotList (index, newSlot.Key, true);
            }
            UpdateDuration (oldSlot.Value as Source, false);
            UpdateDuration (newSlot.Value as Source, true);
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        private void OnCollectionChanged (NotifyCollectionChangedEventArgs args)
        {
            CollectionChanged.ProxyToMainIfNotNull ((handler) => handler (this, args));
        }

        #endregion

        #region Load Helpers
        /// <summary>
        /// Called when ModelFactory creates any object. The handler is removed first so a model
        /// seen twice is not watched twice. A model that is already loaded is bound at once;
        /// otherwise binding waits for its IsLoaded change.
        /// </summary>
        public void OnModelCreated (ObjectModel item)
        {
            item.PropertyChanged -= OnLoadingItemPropertyChanged;

            if (item.IsLoaded) {
                OnModelLoaded (item);
            } else {
                item.PropertyChanged += OnLoadingItemPropertyChanged;
            }
        }

        /// <summary>
        /// Writes item into every unbound slot for its key through the indexer, which lowers the
        /// unbound count and may finish loading. A call made while another is running returns
        /// without binding anything. Indices outside the list are logged, unmapped and taken off
        /// the unbound count.
        /// </summary>
        private void OnModelLoaded (ObjectModel item)
        {
            if (is_list_model_loading) {
                return;
            }
            is_list_model_loading = true;
            int int_count = 0;
            lock (monitor) {
                foreach (int index in unbound_slots_by_key.Get (item.ObjectKey)) {
                    // Somehow, some ObjectKeys have been mapped to the Index
                    // values where the index is greater than number of items.
                    // The following if else statement verifies index is within range
                    if (index >= 0 && index < items.Count) {
                        int_count ++;
                        this[index] = item as T;
                    } else {
                        Log.Wtf (TAG, "ListModel contains {0} items, the index " +
                                        "being access is {1}. Since the item is " +
                                        "not present in ListModel, its index should be " +
                                        "unmaped", items.Count, index);
                        // Unmap ObjectKey on invalid index values
                        UpdateUnboundSlotList (index, item.ObjectKey, false);
                        // Update unbound_slot_count
                        RefUnbound(-1);
                    }
                }
            }
            // HasErrors is true only if count is Greater than zero and HasErrors is true
            if (int_count > 0 && item.HasErrors) {
                HasErrors = true;
            }
            is_list_model_loading = false;
        }

        /// <summary>
        /// Ends loading with errors when a key that failed to be created is in this list. While the
        /// list is not loading, such failures are ignored.
        /// </summary>
        private void ModelCreationFailed (ObjectKey key)
        {
            if (IsLoading && (new List<ObjectKey>(this.Keys).Contains(key))) {
                DoneLoading (false);
            }
        }

        #endregion

        #region State Properties

        /// <summary>
        /// Each of these state setters raises PropertyChanged only on an actual change, and each
        /// such change clears initial_state.
        /// </summary>
        public bool IsLoaded {
            get {
                return is_loaded;
            }
            private set {
                if (is_loaded != value) {
                    initial_state = false;
                    is_loaded = value;
                    OnPropertyChanged ((new  PropertyChangedEventArgs ("IsLoaded")));
                    // Becoming loaded also ends loading.
                    if (is_loading && is_loaded) {
                        IsLoading = false;
                    }
                }
            }
        }

        public bool IsLoading {
            get {
                return is_loading;
            }
            private set {
                if (is_loading != value) {
                    initial_state = false;
                    is_loading = value;
                    OnPropertyChanged ((new  PropertyChangedEventArgs ("IsLoading")));
                }
            }
        }

        /// <summary>
        /// Errors are hidden while loading, so readers see false until loading ends.
        /// </summary>
        public bool HasErrors {
            get {
                return IsLoading ? false : has_errors;
            }
            private set {
                if (has_errors != value) {
                    initial_state = false;
                    has_errors = value;
                    OnPropertyChanged ((new PropertyChangedEventArgs ("HasErrors")));
                }
            }
        }

        public TimeSpan Duration {
            get {
                return duration;
            }
            private set {
                if (duration != value) {
                    duration = value;
                    OnPropertyChanged ((new PropertyChangedEventArgs ("Duration")));
                }
            }
        }

        #endregion

        #region IList Implementation

        public int Count {
            get {
                lock (items) {
                    return items.Count;
                }
            }
        }

        public bool IndexExists (int index)
        {
            return index >= 0 && index < Count;
        }

        /// <summary>
        /// Number of slots that hold a model. Example: 10 slots with 3 unbound give 7.
        /// </summary>
        public int InflatedCount {
            get {
                lock (items) {
                    return items.Count - unbound_slot_count;
                }
            }
        }

        public bool IsFullyInflated {
            get { return unbound_slot_count == 0; }
        }

        /// <summary>
        /// The snapshot is taken under the lock when enumeration starts, not when the property is
        /// read. It is then yielded outside the lock, so callers can change the list while
        /// iterating.
        /// </summary>
        public IEnumerable<ObjectKey> Keys {
            get {
                List<ObjectKey> keys;

                lock (items) {
                    keys = new List<ObjectKey> (Count);
                    foreach (ListModelSlot<T> kvp in items) {
                        keys.Add (kvp.Key);
                    }
                }

                foreach (var key in keys) {
                    yield return key;
                }
            }
        }

        #region Unbound Slot Tracking

        /// <summary>
        /// Adds or removes one key-to-index pair. The map is created on the first unbound
        /// insertion, and a removal before that does nothing.
        /// </summary>
        private void UpdateUnboundSlotList (int index, ObjectKey key, bool unbound)
        {
            lock (monitor) {
                if (unbound) {
                    if (unbound_slots_by_key == null) {
                        unbound_slots_by_key = new OneToManyMap<ObjectKey, int> (100);
                    }
                    unbound_slots_by_key.Map (key, index);
                } else if (unbound_slots_by_key != null) {
                    unbound_slots_by_key.Unmap (key, index);
                }
            }
        }

        /// <summary>
        /// Per-slot changes to the unbound count pass through here, so that subscription and
        /// loading completion follow them. Because the count must stay within 0..Count, callers
        /// change items first. Example: adding 1 to an empty list before items.Insert would exceed
        /// Count 0 and throw.
        /// </summary>
        private void RefUnbound (int delta)
        {
            int old_count = unbound_slot_count;
            unbound_slot_count += delta;
            if (unbound_slot_count < 0) {
                throw new InvalidOperationException ("unbound_slot_count dropped below 0");
            } else if (unbound_slot_count > Count) {
                throw new InvalidOperationException ("unbound_slot_count is larger than Count");
            }
            OnUnboundSlotCountChanged (old_count, unbound_slot_count);
        }

        #endregion

        #region IList Accessors

        /// <summary>
        /// An unbound slot gives a pair with a null value.
        /// </summary>
        public KeyValuePair<ObjectKey, T> KeyValuePairAt (int index)
        {
            lock (items) {
                var slot = items[index];
                return new KeyValuePair<ObjectKey, T> (slot.Key, slot.Value);
            }
        }

        public T this[int index] {
            get {
                T value;
                lock (items) {
                    value = items[index].Value;
                }
                return value;
            }
            // The slot keeps its key even if the new value has a different ObjectKey. Assigning a
            // model to an unbound slot lowers the unbound count by one, assigning null to a bound
            // slot raises it, and other cases leave it unchanged. The map, Duration and the
            // Replace event are updated after the lock is released.
            set {
                ListModelSlot<T> new_slot, old_slot;
                lock (items) {
                    old_slot = items[index];
                    new_slot = new ListModelSlot<T> (old_slot.Key) { Value = value };
                    items[index] = new_slot;
                    if (old_slot.Value == null && value != null) {
                        RefUnbound (-1);
                    } else if (old_slot.Value != null && value == null) {
                        RefUnbound (1);
                    }
                }
                OnItemReplaced (index, old_slot, new_slot);
                OnCollectionChanged (new NotifyCollectionChangedEventArgs (NotifyCollectionChangedAction.Replace, value, old_slot.Value, index));
            }
        }

        /// <summary>
        /// Uses the first slot with this key. The getter returns null for an unbound slot and
        /// throws only when no slot has the key.
        /// </summary>
        public T this[ObjectKey key] {
            get {
                T value;
                if (!TryGetValue (key, out value)) {
                    throw new KeyNotFoundException ();
                }
                return value;
            }
            set {
                int index = IndexOf (key);
                if (index < 0) {
                    throw new KeyNotFoundException ();
                }
                this[index] = value;
            }
        }

        /// <summary>
        /// Returns true with a null value when the key's slot is unbound.
        /// </summary>
        public bool TryGetValue (ObjectKey key, out T value)
        {
            lock (items) {
                int index = IndexOf (key);
                if (index < 0) {
                    value = null; return false;
                }
                value = items[index].Value;
                return true;
            }
        }

        #endregion

        #region Index Lookup

        /// <summary>
        /// Matches slot values with ==, so passing null finds the first unbound slot.
        /// </summary>
        public int IndexOf (T item)
        {
            lock (items) {
                return items.FindIndex (slot => slot.Value == item);
            }
        }

        public int IndexOf (ObjectKey key)
        {
            lock (items) {
                return items.FindIndex (slot => slot.Key == key);
            }
        }

        #endregion

        #region Iterators

        #region Contains

        public bool Contains (T item)
        {
            return IndexOf (item) >= 0;
        }

        public bool Contains (ObjectKey key)
        {
            return IndexOf (key) >= 0;
        }

        #endregion

        #region Sort

        /// <summary>
        /// Reorders slots in place and raises a single Reset rather than one event per moved item.
        /// </summary>
        public void Sort (Comparison<ListModelSlot<T>> comparison)
        {
            lock (items) {
                items.Sort (comparison);
            }

            OnCollectionChanged (new NotifyCollectionChangedEventArgs (NotifyCollectionChangedAction.Reset));
        }

        #endregion

        #region Filter

        /// <summary>
        /// Returns at once; the filtered list fills and completes with the same success flag when
        /// this list has loaded. Only bound models are tested, since enumeration skips unbound
        /// slots.
        /// </summary>
        public ListModel<T> Filter (Func<T, bool> predicate)
        {
            var filtered = new ListModel<T> ();
            Action<bool> filter = (success) => {
                filtered.AddRange (this.Where (predicate));
                filtered.DoneLoading (success);
            };

            if (IsLoaded) {
                filter (!HasErrors);
            } else {
                NotifyOnLoaded ((s, e) => filter (e.Success));
            }

            return filtered;
        }

        #endregion

        #endregion

        #region ICollection Implementation

        #region Add

        /// <summary>
        /// The conversion from T or ObjectKey to a slot lets the public Add overloads and the
        /// constructors share this path.
        /// </summary>
        private void AddInternal (ListModelSlot<T> slot, bool emitChanged = true)
        {
            Insert (Count, slot, emitChanged);
        }

        public void Add (T item)
        {
            AddInternal (item);
        }

        public void Add (ObjectKey key)
        {
            AddInternal (key);
        }

        public void AddRange (IEnumerable<T> items)
        {
            InsertRange (Count, items);
        }

        #endregion

        #region Insert

        /// <summary>
        /// An unbound slot is first offered to Session.ObjectModels.GetCheckedInstance. Only if
        /// that yields null does the slot stay unbound and count toward unbound_slot_count. The
        /// count is raised after items.Insert so it never exceeds Count.
        /// </summary>
        private void Insert (int index, ListModelSlot<T> slot, bool emitChanged)
        {
            if (slot.Value == null) {
                slot.Value = Session.ObjectModels.GetCheckedInstance<T> (slot.Key);
            }

            lock (items) {
                items.Insert (index, slot);
                if (slot.Value == null) {
                    RefUnbound (1);
                }
            }

            OnItemInserted (index, slot);
            if (emitChanged) {
                NotifySingleItemInsertion (slot.Value, index);
            }
        }

        public void Insert (int index, T item)
        {
            Insert (index, item, true);
        }

        public void Insert (int index, ObjectKey key)
        {
            Insert (index, key, true);
        }

        /// <summary>
        /// The input is copied to a list first, so it is enumerated once and its size is known.
        /// Items go in one by one at consecutive indices without events, and then one Add event
        /// covers all of them. Example: three items inserted at index 2 land at 2, 3 and 4, with
        /// one event for index 2. An empty input raises nothing.
        /// </summary>
        public void InsertRange (int index, IEnumerable<T> items)
        {
            var new_items = new List<T> ();
            foreach (var item in items) {
                new_items.Add (item);
            }

            int insert_index = index;
            foreach (var item in new_items) {
                Insert (insert_index++, item, false);
            }

            if (new_items.Count > 0) {
                NotifyRangeInsertion (new_items, index);
            }
        }

        private void NotifySingleItemInsertion (object item, int index)
        {
            OnCollectionChanged (new NotifyCollectionChangedEventArgs (NotifyCollectionChangedAction.Add, item, index));
        }

        private void NotifyRangeInsertion (IList newItems, int index)
        {
            OnCollectionChanged (new NotifyCollectionChangedEventArgs (NotifyCollectionChangedAction.Add, newItems, index));
        }

        #endregion

        #region Remove

        /// <summary>
        /// Returns false instead of throwing for an out-of-range index. This includes -1 from a
        /// failed IndexOf, which is how both Remove overloads report a missing entry. The Remove
        /// event carries the slot's key, not its value.
        /// </summary>
        private bool RemoveAtInternal (int index)
        {
            ListModelSlot<T> slot;
            lock (items) {
                if (index < 0 || index >= Count) {
                    return false;
                }
                slot = items[index];
                items.RemoveAt (index);
                if (slot.Value == null) {
                    RefUnbound (-1);
                }
            }
            OnItemRemoved (index, slot);
            OnCollectionChanged (new NotifyCollectionChangedEventArgs (NotifyCollectionChangedAction.Remove, slot.Key, index));
            return true;
        }

        public virtual void RemoveAt (int index)
        {
            if (!RemoveAtInternal (index)) {
                throw new ArgumentOutOfRangeException ("index");
            }
        }

        public bool Remove (ObjectKey key)
        {
            return RemoveAtInternal (IndexOf (key));
        }

        public bool Remove (T item)
        {
            return RemoveAtInternal (IndexOf (item));
        }

        /// <summary>
        /// The unbound count is reset directly. Because items is already empty, the change handler
        /// then detaches from ModelFactory and completes loading.
        /// </summary>
        public void Clear ()
        {
            lock (items) {
                items.Clear ();
            }

            if (unbound_slot_count > 0) {
                int old_count = unbound_slot_count;
                unbound_slot_count = 0;
                OnUnboundSlotCountChanged (old_count, unbound_slot_count);
            }

            OnItemsCleared ();
            OnCollectionChanged (new NotifyCollectionChangedEventArgs (NotifyCollectionChangedAction.Reset));
        }
        #endregion
        #endregion

        #region IEnumerator
        /// <summary>
        /// Yields only bound models, from a snapshot taken when enumeration starts, so the number
        /// yielded can be smaller than Count.
        /// </summary>
        public IEnumerator<T> GetEnumerator ()
        {
            List<T> values;

            lock (items) {
                values = new List<T> ();
                foreach (ListModelSlot<T> slot in items) {
                    if (slot.Value != null) {
                        values.Add (slot.Value);
                    }
                }
            }

            foreach (var value in values) {
                yield return value;
            }
        }

        IEnumerator IEnumerable.GetEnumerator ()
        {
            return GetEnumerator ();
        }
        #endregion

        #endregion

        #region IList Explicit

        /// <summary>
        /// Action form of the dispatcher below; each action is wrapped in a function that returns
        /// null.
        /// </summary>
        private void WithTOrKey (object value, Action<T> withTAction, Action<ObjectKey> withKeyAction)
        {
            Func<T, object> t_wrapper = (t) => { withTAction (t); return null; };
            Func<ObjectKey, object> key_wrapper = (key) => { withKeyAction (key); return null; };
            WithTOrKey<object> (value, t_wrapper, key_wrapper);
        }

        /// <summary>
        /// ObjectKey is tested before T. Null throws ArgumentNullException, and any other type
        /// throws InvalidCastException.
        /// </summary>
        private TResult WithTOrKey<TResult> (object value, Func<T, TResult> withTAction, Func<ObjectKey, TResult> withKeyAction)
        {
            if (value == null) {
                throw new ArgumentNullException ("value");
            } else if (value is ObjectKey) {
                return withKeyAction ((ObjectKey)value);
            } else if (value is T) {
                return withTAction ((T)value);
            }
            throw new InvalidCastException (string.Format ("value is not of type '{0}' or 'ObjectKey'", typeof (T)));
        }

        /// <summary>
        /// Returns the index of the appended slot, read from Count after the add.
        /// </summary>
        int IList.Add (object value)
        {
            WithTOrKey (value, Add, Add);
            return Count - 1;
        }

        void IList.Clear ()
        {
            Clear ();
        }

        /// <summary>
        /// Null gives false here, and -1 in IndexOf below, instead of the exception WithTOrKey
        /// would throw.
        /// </summary>
        bool IList.Contains (object value)
        {
            return (value == null) ? false : WithTOrKey (value, Contains, Contains);
        }

        int IList.IndexOf (object value)
        {
            return (value == null) ? -1 : WithTOrKey (value, IndexOf, IndexOf);
        }

        void IList.Insert (int index, object value)
        {
            WithTOrKey (value, t => Insert (index, t), key => Insert (index, key));
        }

        void IList.Remove (object value)
        {
            WithTOrKey (value, Remove, Remove);
        }

        void IList.RemoveAt (int index)
        {
            RemoveAt (index);
        }

        bool IList.IsFixedSize {
            get { return false; }
        }

        bool IList.IsReadOnly {
            get { return false; }
        }

        /// <summary>
        /// The setter casts to T, so an ObjectKey throws InvalidCastException here, while null
        /// unbinds the slot.
        /// </summary>
        object IList.this[int index] {
            get { return this[index]; }
            set { this[index] = (T)value; }
        }
        #endregion

        #region ICollection Explicit

        /// <summary>
        /// Unbound slots are copied as null, so this writes Count entries, unlike enumeration.
        /// </summary>
        void ICollection<T>.CopyTo (T[] array, int arrayIndex)
        {
            foreach (var slot in items) {
                array[arrayIndex++] = slot.Value;
            }
        }

        bool ICollection<T>.IsReadOnly {
            get { return false; }
        }

        void ICollection.CopyTo (Array array, int index)
        {
            foreach (var slot in items) {
                array.SetValue (slot.Value, index++);
            }
        }

        int ICollection.Count {
            get { return Count; }
        }

        bool ICollection.IsSynchronized {
            get { return false; }
        }

        /// <summary>
        /// Returns the object the list's own members lock on, so outside code that locks SyncRoot
        /// excludes those members. The unbound-key map uses a separate lock.
        /// </summary>
        object ICollection.SyncRoot {
            get { return items; }
        }
        #endregion
    }
}
