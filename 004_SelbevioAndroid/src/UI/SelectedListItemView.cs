/*
 * Specializes ListItemView for selected items. It overrides only the background drawable, using
 * the action-button background, and leaves the other resources to the base class.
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
  public class SelectedListItemView : ListItemView {

    /// <summary>
    /// Unlike PlayerListItemView, this passes no layout id or flag, so the choice of layout rests
    /// with that base constructor overload.
    /// </summary>
    public SelectedListItemView(
      Context context, 
      View.IOnClickListener activated_listener=null, View.IOnClickListener action_activated_listener=null
    ): base(context, activated_listener, action_activated_listener) { }

    public SelectedListItemView(
      Context context,
      IAttributeSet attrs
    ): base(context, attrs) { }

    public SelectedListItemView(
      Context context,
      IAttributeSet attrs,
      int defStyle
    ): base(context, attrs, defStyle) { }


    protected override int BackgroundResourceId {
      get { return Resource.Drawable.action_button_background; }
    }

  }
}
