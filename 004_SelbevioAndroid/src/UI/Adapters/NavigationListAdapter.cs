/*
 * Feeds an ExpandableListView with navigation groups, where each group holds an Entries array of
 * destinations. Group headers show the group's title, or hide it when the title is empty, and
 * every group is expanded as its header is drawn. A child row shows the destination's description
 * and is highlighted when NavigationFragment.PreviousDestination equals the destination type's
 * name. Only the user destination shows an icon. That icon is loaded asynchronously through
 * Session.Images and cached in user_icon, which later draws reuse. Item and group IDs are the
 * runtime identity hashes of the objects.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using Syroza.Android.UI.Drawables;
using Syroza.Selbevio;
using Syroza.Selbevio.Local;
using Selbevio.Android.Fragments;
using Android.Graphics.Drawables;

namespace Selbevio.Android.UI.Adapters
{
    using AppNavigationDestination = NavigationFragment.NavigationDestination;
    using AppNavigationGroup = NavigationFragment.NavigationGroup;

    public class NavigationListAdapter: BaseExpandableListAdapter
    {
        private List<AppNavigationGroup> groups;
        protected Context Context;

        /// <summary>
        /// Filled by the first accepted image load. Once set, it is used for every later draw of
        /// the user row, and it keeps the icon visible even when Session.CurrentUser is null.
        /// </summary>
        protected BitmapDrawable user_icon;

        public NavigationListAdapter (Context context, List<AppNavigationGroup> groups)
        {
            this.groups = groups;
            this.Context = context;
        }

        protected LayoutInflater Inflater {
            get {
                return LayoutInflater.From (Context);
            }
        }

        /// <summary>
        /// Drops the group list and the context. Every other member dereferences them, so OnDestroy
        /// must be the last call made on the adapter.
        /// </summary>
        public virtual void OnDestroy ()
        {
            groups = null;
            Context = null;
        }

        #region Overriden Base Expandable Adapter Methods

        public override Java.Lang.Object GetChild (int groupPosition, int childPosition)
        {
            return groups[groupPosition].Entries[childPosition];
        }

        public override long GetChildId (int groupPosition, int childPosition)
        {
            // The identity hash of the entry object identifies the instance rather than its
            // contents, and it is not guaranteed to be unique.
            return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode (groups[groupPosition].Entries[childPosition]);
        }

        public override int GetChildrenCount (int groupPosition)
        {
            return groups[groupPosition].Entries.Length;
        }

        public override bool IsChildSelectable (int groupPosition, int childPosition)
        {
            return true;
        }

        public override bool HasStableIds {
            get {
                return false;
            }
        }

        public override Java.Lang.Object GetGroup (int groupPosition)
        {
            return groups[groupPosition];
        }

        public override long GetGroupId (int groupPosition)
        {
            return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode (groups[groupPosition]);
        }

        public override int GroupCount {
            get {
                return groups.Count;
            }
        }

        public override View GetChildView (int groupPosition, int childPosition, bool isLastChild, View convertView,
            ViewGroup parent)
        {
            var dest = GetChild (groupPosition, childPosition) as AppNavigationDestination;
            // A recycled row is assumed to be a NavigationItemView; a new one is created only when
            // the list has none to reuse.
            convertView = convertView ?? new NavigationItemView (Context);
            var nav_item_view = convertView as NavigationItemView;
            var text_view = nav_item_view.TextView;
            text_view.Text = dest.Description;
            var highlighted = false;
            // Compares against the destination type's short Name. For example, a destination of
            // typeof(IUserView) is highlighted when PreviousDestination is "IUserView".
            if (!string.IsNullOrEmpty (NavigationFragment.PreviousDestination)
                && NavigationFragment.PreviousDestination.Equals (dest.Destination.Name)) {
                highlighted = true;
            }
            nav_item_view.SetHighlighted (highlighted);
            if (dest.Destination == typeof(Syroza.Selbevio.UI.Views.IUserView)) {
                // The icon is shown when a user is signed in or an icon is already cached;
                // otherwise the icon view is removed from layout.
                if (Session.CurrentUser != null || user_icon != null) {
                    nav_item_view.IconView.Visibility = ViewStates.Visible;
                    if (user_icon != null) {
                        nav_item_view.IconView.SetImageDrawable (user_icon);
                    } else {
                        // A user without an IconUri gets the bundled user_picture drawable instead
                        // of a network load.
                        if (Session.CurrentUser.IconUri != null) {
                            int icon_height = Context.Resources.GetDimensionPixelSize (Resource.Dimension.user_icon_item_height);
                            int icon_width = Context.Resources.GetDimensionPixelSize (Resource.Dimension.user_icon_item_width);
                            // Height is passed before width, and the image is requested at the
                            // item icon size from dimension resources.
                            Session.Images.Get (Session.CurrentUser.IconUri, icon_height, icon_width,
                                delegate(System.Uri uri, SelfDisposingBitmapDrawable img, bool cancelled) {
                                    var current_user = Session.CurrentUser;
                                    // Discards a result that was cancelled or empty, or that
                                    // arrives after sign-out or after the user's IconUri has
                                    // changed since the request.
                                    if (cancelled || img == null || current_user == null || uri != current_user.IconUri) {
                                        return;
                                    }
                                    // The drawable is set on the main thread, while user_icon is
                                    // assigned on the callback's own thread.
                                    Hyena.ThreadAssist.ProxyToMainAlways (() => {
                                        nav_item_view.IconView.SetImageDrawable (img);
                                    });
                                    user_icon = img;
                                });
                        } else {
                            nav_item_view.IconView.SetImageResource (Resource.Drawable.user_picture);
                        }
                    }
                } else {
                    nav_item_view.IconView.Visibility = ViewStates.Gone;
                }
            } else {
                nav_item_view.IconView.Visibility = ViewStates.Gone;
            }
            
            return convertView;
        }

        public override View GetGroupView (int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
        {
            // Inflating with attachToRoot false leaves attaching the header to the list view.
            convertView = convertView ?? Inflater.Inflate (Resource.Layout.navigation_group, parent, false);
            var text_view = convertView.FindViewById<TextView> (Resource.Id.navigation_group_title);
            var has_title = ! string.IsNullOrEmpty (groups[groupPosition].Title);
            // A group with an empty or null title shows no header text.
            if (! has_title) {
                text_view.Visibility = ViewStates.Gone;
            } else {
                text_view.Visibility = ViewStates.Visible;
                text_view.Text = groups[groupPosition].Title;
                // Clean out the list selector
                text_view.SetBackgroundResource (0);
                // The header is made non-interactive, so it cannot be selected, focused or
                // long-pressed.
                text_view.Enabled = text_view.Focusable = false;
                text_view.SetOnLongClickListener (null);
                int padding = 0;
                // Only the top padding changes: the first group uses the header offset and later
                // groups use the vertical offset, while left, right and bottom keep their current
                // values.
                if (groupPosition == 0) {
                    padding = Context.Resources.GetDimensionPixelSize (Resource.Dimension.navigation_group_header_offset);
                } else {
                    padding = Context.Resources.GetDimensionPixelSize (Resource.Dimension.navigation_group_vertical_offset);
                }
                text_view.SetPadding (
                    text_view.PaddingLeft, 
                    padding,
                    text_view.PaddingRight, 
                    text_view.PaddingBottom);
            }

            // Expand all groups
            (parent as ExpandableListView).ExpandGroup (groupPosition);
            return convertView;
        }
        #endregion
    }
}
