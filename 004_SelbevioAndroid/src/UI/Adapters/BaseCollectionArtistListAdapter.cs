/*
 * Shows artists split into sections, each made of one header row followed by that group's artists,
 * and gives section data to a fast-scroll index. BuildGroups runs FilterOnceArtistGroups over the
 * list, keeps only non-empty groups and caches their titles as the section objects; it runs in the
 * constructor and again whenever the data set observer reports a change. A flat position maps to a
 * section by walking the groups, where each group takes its count + 1 positions. With groups of 2
 * and 3 artists, Count is 3 + 4 = 7: 0 is header A, 1–2 are artists, 3 is header B and 4–6 are
 * artists. OnDestroy unregisters and disposes the observer.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Database;
using Android.Views;
using Android.Widget;
using Android.OS;

using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;

using Vernacular;

using Selbevio.Android.UI.Adapters;

namespace Selbevio.Android.UI.Adapters
{
    public class BaseCollectionArtistListAdapter : ModelListAdapter<ObjectModel, ListItemView>, ISectionIndexer
    {
        public BaseCollectionArtistListAdapter (Context context, ListModel<ObjectModel> list)
            : base (context, list)
        {
            BuildGroups (list);

            observer = new BaseCollectionDataSetObserver (this);
            RegisterDataSetObserver (observer);
        }

        public override void OnDestroy ()
        {
            base.OnDestroy ();

            UnregisterDataSetObserver (observer);
            observer.Dispose ();
            observer = null;

            // Clears the section titles but keeps the array, so its length stays the same.
            for (int i = 0; i < sections.Length; ++i) {
                sections[i] = null;
            }
        }

#region Section Group Logic

        void BuildGroups (ListModel<ObjectModel> list)
        {
            filter = new FilterOnceArtistGroups (list);

            // Empty groups are dropped so that no header appears without rows under it.
            groups = filter.Groups.FindAll (group => group.Count > 0);

            sections = new Java.Lang.Object[groups.Count];
            for (int i = 0; i < groups.Count; ++i) {
                sections[i] = groups[i].DisplayTitle;
            }
        }

#endregion

        /// <summary>
        /// Returns null for header rows and for positions past the end. For example, with groups of
        /// 2 and 3 artists, position 4 is past the first block of 3, becomes 1 in the second block,
        /// and returns that group's first artist.
        /// </summary>
        public override ObjectModel this[int position] {
            get {
                foreach (var group in groups) {
                    if (position == 0) {
                        return null;
                    }
                    int size = group.Count + 1;
                    if (position < size) {
                        return group[position - 1];
                    } else {
                        position -= size;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Each group counts one header row plus its artists; before groups exist the count is 0.
        /// </summary>
        public override int Count {
            get {
                if (groups == null) {
                    return 0;
                } else {
                    int count = 0;
                    foreach (var group in groups) {
                        count += 1 + group.Count;
                    }
                    return count;
                }
            }
        }

        /// <summary>
        /// Counts the underlying models only, with no header rows.
        /// </summary>
        public int ListCount {
            get {
                if (List == null) {
                    return 0;
                } else {
                    return List.Count;
                }
            }
        }

#region List Adapter Overrides

        public override bool AreAllItemsEnabled ()
        {
            return false;
        }

        /// <summary>
        /// Header rows are disabled so they can't be clicked.
        /// </summary>
        public override bool IsEnabled (int position)
        {
            if (GetItemViewType (position) == (int)ViewType.Header) {
                return false;
                
            } else {
                return true;
            }
        }

        enum ViewType
        {
            Header = 0,
            Artist,
        }

        /// <summary>
        /// Two view types: header and artist.
        /// </summary>
        public override int ViewTypeCount {
            get {
                return Enum.GetValues (typeof(ViewType)).Length;
            }
        }

        /// <summary>
        /// Reports a header when there are no groups yet; positions past the last group fall back
        /// to the base type.
        /// </summary>
        public override int GetItemViewType (int position)
        {
            if (groups == null) {
                return (int)ViewType.Header;
                
            } else {
                foreach (var group in groups) {
                    if (position == 0) {
                        return (int)ViewType.Header;
                    }
                    int size = group.Count + 1;
                    if (position < size) {
                        return (int)ViewType.Artist;
                    } else {
                        position -= size;
                    }
                }
                return base.GetItemViewType (position);
            }
        }

        /// <summary>
        /// A recycled view is reused only if it is already a section header; otherwise a new one is
        /// made, and rows of the artist type go to the base adapter.
        /// </summary>
        public override View GetView (int position, View convertView, ViewGroup parent)
        {
            if (GetItemViewType (position) == (int)ViewType.Header) {
                var header = convertView as ListSectionHeaderView ?? new ListSectionHeaderView (Context, 0);
                var group = GetGroup (position);
                if (group != null) {
                    header.Title = group.DisplayTitle;
                }
                return header;
                
            } else {
                return base.GetView (position, convertView, parent);
            }
        }

        protected override ListItemView CreateView (int position, View.IOnClickListener activated_listener, View.IOnClickListener action_activated_listener)
        {
            var view = new ListItemView (Context, activated_listener, action_activated_listener);
            view.IsSingleLine = true;
            return view;
        }

        /// <summary>
        /// Sources and artists are filled in differently; a compilation artist shows the localized
        /// "Compilations" instead of its name.
        /// </summary>
        protected override void PopulateView (ObjectModel model, ListItemView view)
        {
            Source source = model as Source;
            Artist artist = model as Artist;
            if (source != null) {
                view.SetSource (source);
            }
            if (artist != null) {
                string name = artist.IsCompilationArtist ? Catalog.GetString ("Compilations") : model.Name;
                view.SetText (name);
            }
        }

        ArtistGroup GetGroup (int position)
        {
            int group_index;
            return GetGroup (position, out group_index);
        }

        /// <summary>
        /// Finds the group whose block holds the position and also returns that group's index. With
        /// groups of 2 and 3 artists, position 5 skips the first block of 3, becomes 2 in the
        /// second block of 4, and gives index 1. Positions past the end return null with the index
        /// set to groups.Count.
        /// </summary>
        ArtistGroup GetGroup (int position, out int group_index)
        {
            group_index = 0;

            if (groups == null) {
                return null;
            }

            foreach (var group in groups) {
                int size = group.Count + 1;
                if (position < size) {
                    return group;
                }
                group_index += 1;
                position -= size;
            }

            group_index = groups.Count;

            return null;
        }

#endregion

#region Section Indexer

        /// <summary>
        /// Sums the block sizes of all earlier groups, so with groups of 2 and 3 artists section 1
        /// starts at 3. The section must be no larger than groups.Count.
        /// </summary>
        int ISectionIndexer.GetPositionForSection (int section)
        {
            int position = 0;
            for (int i = 0; i < section; i++) {
                position += groups[i].Count + 1;
            }
            return position;
        }

        /// <summary>
        /// Positions past the last group map to groups.Count.
        /// </summary>
        int ISectionIndexer.GetSectionForPosition (int position)
        {
            int section_index;
            GetGroup (position, out section_index);
            return section_index;
        }

        Java.Lang.Object[] ISectionIndexer.GetSections ()
        {
            return sections;
        }

#endregion

        private IList<ArtistGroup> groups;
        Java.Lang.Object[] sections;

        private DataSetObserver observer;

        private FilterOnceArtistGroups filter;

        /// <summary>
        /// Rebuilds the groups and sections whenever the adapter reports a data change, and drops
        /// its adapter reference when disposed.
        /// </summary>
        class BaseCollectionDataSetObserver : DataSetObserver
        {
            BaseCollectionArtistListAdapter adapter;

            public BaseCollectionDataSetObserver (BaseCollectionArtistListAdapter adapter)
            {
                this.adapter = adapter;
            }

            public override void OnChanged ()
            {
                adapter.BuildGroups (adapter.List);
            }

            protected override void Dispose (bool disposing)
            {
                base.Dispose (disposing);

                this.adapter = null;
            }
        }
    }
}
