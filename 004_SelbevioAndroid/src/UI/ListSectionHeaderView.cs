using Android.Content;
using Android.Views;
using Android.Widget;

namespace Selbevio.Android.UI
{
    /// <summary>
    /// Section header row of sectioned lists: a title and an optional action button whose
    /// visibility is given as a ViewStates value.
    /// </summary>
    public class ListSectionHeaderView : LayoutView
    {
        readonly TextView title_view;

        public ListSectionHeaderView (Context context, int visibilityOfSectionActionButton)
            : base (context, Resource.Layout.list_section_header)
        {
            title_view = FindViewById<TextView> (Resource.Id.list_header_text);
            var action_button = FindViewById<View> (Resource.Id.action_button);
            if (action_button != null) {
                action_button.Visibility = (ViewStates)visibilityOfSectionActionButton;
            }
        }

        public string Title {
            set { title_view.Text = value; }
        }

        public void Hide ()
        {
            Visibility = ViewStates.Gone;
        }
    }
}
