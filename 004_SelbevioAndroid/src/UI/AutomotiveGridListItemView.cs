/*
 * Grid cell view for automotive screens. The constructor that takes only a context and listeners
 * uses the automotive_grid_list_item layout. The attribute-set constructors pass straight to the
 * base class for inflation from XML, and HeaderLayoutId reports the same layout.
 */
using Android.Content;
using Android.Views;
using Android.Util;

namespace Selbevio.Android.UI
{
    public class AutomotiveGridListItemView : GridListItemView
    {
        public AutomotiveGridListItemView(Context context, 
            						      int resource, 
            						      View.IOnClickListener activated_listener, 
                                          View.IOnClickListener action_activated_listener) 
            : base(context, resource, activated_listener, action_activated_listener)
        {
        }
        
        /// <summary>
        /// Both listeners default to null, so a cell can be built with only a context.
        /// </summary>
        public AutomotiveGridListItemView(Context context, 
                                          View.IOnClickListener activated_listener = null,
                                          View.IOnClickListener action_activated_listener = null) 
            : this(context,
                   Resource.Layout.automotive_grid_list_item,
                   activated_listener, 
                   action_activated_listener)
        {
        }
        
        /// <summary>
        /// A defStyle of 0 means no default style attribute is applied.
        /// </summary>
        public AutomotiveGridListItemView(Context context, IAttributeSet attrs) 
            : this(context, attrs, 0)
        {
        }
        
        public AutomotiveGridListItemView(Context context, IAttributeSet attrs, int defStyle) 
            : base(context, attrs, defStyle)
        {
        }       
        
        override protected int HeaderLayoutId { get { return Resource.Layout.automotive_grid_list_item; } }
    }
}
