using System;
using Android.OS;
using Android.Support.V4.App;
using Tab = Android.Support.V7.App.ActionBar.Tab;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.UI.Views;

namespace Selbevio.Android.UI.ActionBar
{
	/// <summary>
	/// Android header view with tab management and colouring on top of the shared header contract.
	/// </summary>
	public interface IAndroidHeaderView : IHeaderView, IView
	{
		Tab NewTab ();

		int TabCount { get; }

		void RemoveAllTabs ();

		void ResetTabs ();

		void AddTab (Tab tab);

		/// <summary>
		/// Position is a zero-based tab index, below TabCount.
		/// </summary>
		void SelectTab (int position);

		// Proxy hack to abstract Android specific type... because there are some Platform-specific requirements around
		// Tabs & Pager as well as Switches and other behaviors.
		event Action<Tab, FragmentTransaction> TabSelected;

		int Height { get; }

		void ResetTitles ();

		void SetDominantColor (DominantColor dominantColor);

		/// <summary>
		/// Undoes SetDominantColor, restoring the default bar colour.
		/// </summary>
		void ResetBarColor ();
	}
}
