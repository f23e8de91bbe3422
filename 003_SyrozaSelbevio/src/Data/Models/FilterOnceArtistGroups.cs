/*
 * Sorts the artists of a list model into a fixed set of ArtistGroup buckets and keeps them in step
 * with that list. The constructor builds the groups, fills them from the base model and then
 * subscribes to its CollectionChanged event. Added artists go into the group at their group index,
 * removed ones are taken out, and a reset clears every group and refills it. An artist is added or
 * removed only if its group's OnFilter accepts it.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;

using Syroza.Data;

namespace Syroza.Selbevio.Data.Models
{
    public class FilterOnceArtistGroups
    {
        public FilterOnceArtistGroups (ListModel<ObjectModel> list, Predicate<ObjectModel> filter = null)
        {
            base_model = list;
            this.filter = filter;
            BuildGroups ();
            InitializeFromBaseModel ();
        }

        public List<ArtistGroup> Groups { get; private set; }

        private ListModel<ObjectModel> base_model;
        private Predicate<ObjectModel> filter;
        /// <summary>
        /// Groups indexed by ArtistGroup.GetGroupIndex, so an artist's bucket is found by a single
        /// array lookup; a group whose index is -1 stays in Groups but is not placed in the array.
        /// </summary>
        private ArtistGroup[] group_array;

        private void BuildGroups ()
        {
            Groups = ArtistGroup.BuildGroups (filter);
            group_array = new ArtistGroup[Groups.Count];
            foreach (var group in Groups) { 
                int index = ArtistGroup.GetGroupIndex (group);
                if (index != -1)
                    group_array[index] = group;
            }
        }

        private void InitializeFromBaseModel ()
        {
            // Fills first, then subscribes, so later changes are applied on top of the initial
            // contents.
            Rebuild ();
            base_model.CollectionChanged += OnBaseModelCollectionChanged;
        }

        private void Rebuild ()
        {
            // Clearing every group before refilling keeps a Reset from duplicating artists that
            // are still in the list.
            foreach (var group in group_array)
                group.Clear (); 

            ForEachItemAdd (base_model);
        }

        private void ForEachItemAdd (System.Collections.IEnumerable items)
        {
            foreach (var item in items) {
                // Each item is cast to Artist, so the base model is expected to hold only artists.
                Artist artist = (Artist)item;
                ArtistGroup group = group_array [ArtistGroup.GetGroupIndex (artist)];
                if (group.OnFilter (artist))
                    group.Add (artist); 
            }
        }

        private void ForEachItemRemove (System.Collections.IEnumerable items)
        {
            foreach (object item in items)
            {
                Action<Artist> perform_remove = delegate (Artist artist)
                {
                    if (artist != null) {
                        ArtistGroup group = group_array [ArtistGroup.GetGroupIndex (artist)];
                        if (group.OnFilter (artist))
                            group.Remove (artist);
                    }
                };
                
                // Removed items may arrive as bare ObjectKeys; these are resolved to an Artist
                // through the object models, preferring cached copies, and the removal happens in
                // the callback passed to Get.
                if (!(item is Artist) && (item is ObjectKey)) {
                    Session.ObjectModels.Get<Artist>((ObjectKey)item, delegate (Artist model) {
                        perform_remove (model);
                    }, Local.ObjectModelLoadBehavior.PreferCache);
                } else {
                    perform_remove (item as Artist);
                }
            }
        }

        private void OnBaseModelCollectionChanged (object o, NotifyCollectionChangedEventArgs args)
        {
            // Only Remove, Add and Reset change the groups; any other action, such as Replace or
            // Move, leaves them as they are.
            switch (args.Action) {
                case NotifyCollectionChangedAction.Remove:
                    ForEachItemRemove (args.OldItems);
                    break;
                case NotifyCollectionChangedAction.Add:
                    ForEachItemAdd (args.NewItems);
                    break;
                case NotifyCollectionChangedAction.Reset:
                    Rebuild ();
                    break;
            }
        }
    }
}
