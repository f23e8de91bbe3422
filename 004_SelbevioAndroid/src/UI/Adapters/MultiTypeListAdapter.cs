/*
 * Lays out several categories of results as one sectioned list. Each shown category, in `types`
 * order, gets a header row, up to InitialDisplayCount entries and, when more exist, a "more" row.
 * Subclasses supply counts, entries and strings through the abstract members.
 * SetupDisplayedResults fills `displayed`, and the list shows no rows until it has run. The
 * indexer, Count, GetType and ConvertListPositionToIndexPath all walk the same header-plus-entries
 * layout. GetItemViewType derives the row kind from what the indexer returns, and tapping a more
 * row raises MoreActionActivated with that row's category.
 */
using System;
using System.Collections.Generic;

using Android.Content;
using Android.Views;

using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;

using Util;

namespace Selbevio.Android.UI.Adapters
{
    public abstract class MultiTypeListAdapter<T> : BaseModelListAdapter<ObjectModel, ListItemView>
    {
        /// <summary>
        /// The order of this list fixes the section order; the constructor replaces the initial
        /// empty list with the caller's list.
        /// </summary>
        private readonly IList<T> types = new List<T> ();
        /// <summary>
        /// Rows shown per category, rebuilt by SetupDisplayedResults; a category missing from this
        /// dictionary produces no rows at all.
        /// </summary>
        private readonly IDictionary<T, ListModel<ObjectModel>> displayed = new Dictionary<T, ListModel<ObjectModel>> ();

        public MultiTypeListAdapter (Context context, IList<T> types) : base (context)
        {
            this.types = types;
        }

        protected abstract void GetMoreResultsStrings (T type, long count, out string title, out string description);
        protected abstract string GetHeaderTitle (T type);
        /// <summary>
        /// GetSizeForType bounds how many entries are read through GetObjectEntry. GetCountForType
        /// is the total that decides whether the category is shown and whether a more row follows.
        /// </summary>
        protected abstract long GetCountForType (T type);
        protected abstract long GetSizeForType (T type);
        protected abstract ObjectModel GetObjectEntry (T type, int offset);

        /// <summary>
        /// A value of zero or less lists every entry up to the size.
        /// </summary>
        protected virtual int InitialDisplayCount {
            get { return 3; }
        }

        /// <summary>
        /// When true, categories with a zero count still get a header row.
        /// </summary>
        protected virtual bool ShowEmptySectionHeaders {
            get { return false; }
        }

        /// <summary>
        /// Example: size 10, count 25 and InitialDisplayCount 3 read entries 0 to 2 and append a
        /// more row carrying 25; size 2 and count 2 give two rows and no more row.
        /// </summary>
        protected void SetupDisplayedResults ()
        {
            var used = new List<T> (types).FindAll (type => {
                return GetCountForType (type) > 0 || ShowEmptySectionHeaders;
            });
            
            displayed.Clear ();
            
            foreach (T type in used) {
                ListModel<ObjectModel> category_list = new ListModel<ObjectModel> ();
                displayed[type] = category_list;

                long size = GetSizeForType (type);
                long to_be_displayed = size;

                if (InitialDisplayCount > 0) {
                    to_be_displayed = Math.Min (size, InitialDisplayCount);
                }
                
                long actual_count = GetCountForType (type);

                for (int i = 0; i < to_be_displayed; i++) {
                    ObjectModel entry = GetObjectEntry (type, i);
                    // Null entries are logged and skipped, so a section can hold fewer rows than
                    // to_be_displayed, while the more-row test below still compares
                    // to_be_displayed.
                    if (entry != null) {
                        category_list.Add (entry);
                    } else {
                        Hyena.Log.Warning ("MultiTypeListAdapter", "Null entry in list at index {0}", i);
                    }
                }

                if (to_be_displayed < actual_count) {
                    category_list.Add (new More () { CategoryType = type, Count = actual_count });
                }
            }
        }
        
        public event Action<object, T> MoreActionActivated;
        
        /// <summary>
        /// Placeholder row appended to a category's list; it carries the category and the total
        /// count that GetMoreResultsStrings formats.
        /// </summary>
        private class More : ObjectModel
        {
            public More () : base (true) {}
            public T CategoryType { get; set; }
            public long Count { get; set; }
        }

        /// <summary>
        /// Uses the show-more layout; CategoryType is reassigned on each bind because a recycled
        /// view can move between categories.
        /// </summary>
        private class MoreListItemView : ListItemView
        {
            public T CategoryType { get; set; }
            public MoreListItemView (Context context) : 
                base (context, Resource.Layout.show_more_list_item, null, null, true)
            {
            }
        }

        /// <summary>
        /// Raises MoreActionActivated with the Context as sender and the category of the tapped
        /// row.
        /// </summary>
        void more_view_Click (object sender, System.EventArgs e)
        {
            var view = sender as MoreListItemView;
            var handler = MoreActionActivated;
            if (handler != null) {
                handler (Context, view.CategoryType);
            }
        }

        protected enum ViewType
        {
            Header,
            Result,
            More
        }

        /// <summary>
        /// Walks the shown categories in `types` order. Offset 0 in a section is its header and
        /// returns null; offsets 1 onward map to the section's entries, and positions past the end
        /// also return null.
        /// </summary>
        public override ObjectModel this [int position] {
            get {
                foreach (var key in types) {
                    if (!displayed.ContainsKey (key)) {
                        continue;
                    }
                    if (position == 0) {
                        return null;
                    }
                    if (!displayed.ContainsKey (key)) {
                        continue;
                    }
                    int count = displayed[key].Count + 1;
                    if (position < count) {
                        return displayed[key][position - 1];
                    }
                    position -= count;
                }
                return null;
            }
        }

        /// <summary>
        /// Adds one header plus the rows of each shown category; the order of the dictionary keys
        /// does not affect the sum.
        /// </summary>
        public override int Count {
            get {
                int count = 0;
                foreach (var key in displayed.Keys) {
                    count += 1 + displayed[key].Count;
                }
                return count;
            }
        }

        public override bool AreAllItemsEnabled ()
        {
            return false;
        }

        public override bool IsEnabled (int position)
        {
            return GetItemViewType (position) != ((int)ViewType.Header);
        }

        public override int ViewTypeCount {
            get { return Enum.GetValues (typeof (ViewType)).Length; }
        }

        /// <summary>
        /// Each call walks the sections through the indexer: a More instance is a more row, null is
        /// a header, and any other object is a result.
        /// </summary>
        public override int GetItemViewType (int position)
        {
            ObjectModel o = this[position];
            if (o is More) {
                return (int)ViewType.More;
            }
            return o != null ? ((int)ViewType.Result) : ((int)ViewType.Header);
        }

        public override global::Android.Views.View GetView (int position, global::Android.Views.View convertView, ViewGroup parent)
        {
            switch ((ViewType) GetItemViewType (position)) {
            case ViewType.Header:
                T type = GetType (position);
                // Reuses a recycled header view when one is passed in; otherwise
                // CreateSectionHeaderView builds a new one.
                var view = (convertView as ListSectionHeaderView) ?? CreateSectionHeaderView ();
                PopulateSectionHeaderView (type, GetHeaderTitle (type), view);
                return view;
            case ViewType.More:
                var more_view = (convertView as MoreListItemView);
                // The click handler is attached only when the view is created, so a recycled view
                // is not subscribed twice.
                if (more_view == null) {
                    more_view = new MoreListItemView (Context);
                    more_view.Click += more_view_Click;
                    more_view.Focusable = true;
                    more_view.Clickable = true;
                }
                More more = (this[position] as More);
                string title;
                string description;
                GetMoreResultsStrings (more.CategoryType, more.Count, out title, out description);
                
                more_view.CategoryType = more.CategoryType;
                more_view.SetText (title, description);
                return more_view;
            }

            return base.GetView (position, convertView, parent);
        }
        
        /// <summary>
        /// Headers and more rows keep the base position info; result rows also get their offset in
        /// the section and the section index from ConvertListPositionToIndexPath.
        /// </summary>
        protected override ListItemPositionInfo UpdatePositionInfo (ListItemPositionInfo info)
        {
            info = base.UpdatePositionInfo (info);

            var index = info.PositionInList;
            switch ((ViewType) GetItemViewType (index)) {
            case ViewType.Header:
            case ViewType.More:
                break;
            default:
                var index_path = ConvertListPositionToIndexPath (index);
                info.PositionInSource = index_path[0];
                info.Section = index_path[1];
                break;
            }

            return info;
        }
        
        protected override ListItemView CreateView (int position, global::Android.Views.View.IOnClickListener activated_listener, global::Android.Views.View.IOnClickListener action_activated_listener)
        {
            return new ListItemView (Context, activated_listener, action_activated_listener);
        }
        
        protected virtual ListSectionHeaderView CreateSectionHeaderView ()
        {
            return new ListSectionHeaderView (Context, 0);
        }
        
        protected virtual void PopulateSectionHeaderView (T type, string title, ListSectionHeaderView headerView)
        {
            headerView.Title = title;
        }
        
        #region gross stuff to deal with uneven lists
        
        /// <summary>
        /// Returns the category whose header or entries cover the position, or default(T) past the
        /// end.
        /// </summary>
        protected T GetType (int position)
        {
            foreach (var type in types) {
                if (!displayed.ContainsKey (type)) {
                    continue;
                }
                var list = displayed[type];
                // the count (number of actual elements) plus the header.
                int count = list.Count + 1;
                if (position < count) {
                    return type;
                }
                position -= count;
            }

            return default (T);
        }
        
        /// <summary>
        /// Returns {offset in section, section}, with -1 as the offset for a header. Sections count
        /// every entry of `types`, shown or not, so the section number equals the type's index.
        /// Example with types A, B, C, where B is not shown and A has two rows: position 4 passes
        /// A's 3 rows to 1, skips B, and yields {0, 2}.
        /// </summary>
        public int[] ConvertListPositionToIndexPath (int listPosition)
        {
            var section = 0;
            foreach (var type in types) {
                if (listPosition == 0) {
                    return new int[] { -1, section };
                }
                
                if (!displayed.ContainsKey (type)) {
                    section++;
                    continue;
                }

                int count = displayed[type].Count + 1;
                if (listPosition < count) {
                    return new int[] { listPosition - 1, section };
                }
                listPosition -= count;

                section++;
            }
            
            return new int[] { -1, section };
        }
        
        #endregion
    }
}
