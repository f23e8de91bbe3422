/*
 * Specializes ListItemView for player rows. It supplies the layout, background drawable,
 * unavailable-state color and header layout that the base class should use. Its code-side
 * constructors always pass true as the base's final argument.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Support.V7.Widget;



namespace Selbevio.Android.UI {
  public class PlayerListItemView : ListItemView {

    /// <summary>
    /// Uses Resource.Layout.list_item as the layout. The next constructor lets a caller substitute
    /// another layout while keeping the same listeners and flag.
    /// </summary>
    public PlayerListItemView(
      Context context, 
      View.IOnClickListener activated_listener=null, View.IOnClickListener action_activated_listener=null
    ): base(context, Resource.Layout.list_item, activated_listener, action_activated_listener, true) { }

    public PlayerListItemView(
      Context context, 
      int layout_res_id,
      View.IOnClickListener activated_listener=null, View.IOnClickListener action_activated_listener=null
    ): base(context, layout_res_id, activated_listener, action_activated_listener, true) { }

    /// <summary>
    /// These attribute-set constructors match the signatures Android's layout inflater calls when
    /// this view is declared in XML.
    /// </summary>
    public PlayerListItemView(
      Context context,
      IAttributeSet attrs
    ): base(context, attrs) { }

    public PlayerListItemView(
      Context context,
      IAttributeSet attrs,
      int defStyle
    ): base(context, attrs, defStyle) { }


    protected override int UnavailableBackgroundResource {
      get { return Resource.Color.unavailable_list_item; }
    }


    protected override int BackgroundResourceId {
      get { return Resource.Drawable.list_item_background; }
    }


    protected override int HeaderLayoutId {
      get { return Resource.Layout.list_item_header; }
    }

  }
}
