/*
 * Shows a list of collection types that an AutomotiveCollectionPresenter supplies through SetList,
 * and reports which type the user picks. The fragment registers the presenter in CreatePresenters,
 * and the presenter pushes the types into SetList. SetList builds the AutomotiveCollectionAdapter
 * on its first call and switches the view state to Loaded. When a row is activated, the
 * adapter_ItemActivated override wraps the row's type in CollectionNavigationEventArgs and raises
 * NavItemActivated.
 */
using System.Collections.Generic;

using Android.OS;
using Android.Views;

using Syroza.Android;
using Syroza.Selbevio.UI;
using Syroza.Selbevio.UI.Presenters;
using Syroza.Selbevio.UI.Views;

using Selbevio.Android.UI;
using Selbevio.Android.UI.Adapters;

using IList = Java.Util.IList;

namespace Selbevio.Android.Fragments
{
    public class AutomotiveCollectionFragment : BaseListFragment<AutomotiveCollectionAdapter, 
                                                                 AutomotiveCollectionPresenter.CollectionType, 
                                                                 AutomotiveListItemView>, IAutomotiveCollectionView
    {
        protected override View CreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var rootView = base.CreateView(inflater, container, savedInstanceState);
            
            return rootView;
        }
        protected override void CreatePresenters(Bundle savedInstanceState)
        {
            base.CreatePresenters(savedInstanceState);
            AddPresenter(() => new AutomotiveCollectionPresenter(this));
        }
        #region IAutomotiveCollectionView
        /// <summary>
        /// The adapter is created only on the first call. Later calls reuse it and hand it the new
        /// list, so the Adapter property is assigned at most once. The state becomes Loaded in both
        /// cases.
        /// </summary>
        public void SetList(List<AutomotiveCollectionPresenter.CollectionType> types)
        {
            var adapter = Adapter;
            
            if (adapter == null)
            {
                adapter = new AutomotiveCollectionAdapter(Activity);
                adapter.SetList(types);
                Adapter = adapter;
            }
            else
            {
                adapter.SetList(types);
            }
            
            State = ListViewState.Loaded;
        }
        
        public event System.EventHandler<CollectionNavigationEventArgs> NavItemActivated;
        #endregion


	    protected override void adapter_ItemActivated(object sender,
			    int index,
			    int section,
			    AutomotiveCollectionPresenter.CollectionType type)
	    {
		    // The delegate is copied to a local first, so a handler removed between the null check
		    // and the call cannot cause a null reference.
		    var handler = NavItemActivated;

		    if (handler != null)
		    {
			    var args = new CollectionNavigationEventArgs(type);
		        handler(this, args);
		    }
	    }

	    /// <summary>
	    /// Secondary action taps on rows are ignored in this view.
	    /// </summary>
	    protected override void adapter_ItemActionActivated(object sender,
			    int index,
			    int section,
			    AutomotiveCollectionPresenter.CollectionType type,
			    object userData)
	    {
	    }
    }
}
