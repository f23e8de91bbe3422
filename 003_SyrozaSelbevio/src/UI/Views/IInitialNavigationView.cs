using System.Collections.Generic;
using Syroza.Data;
using Syroza.Selbevio.Data;

namespace Syroza.Selbevio.UI.Views
{
	/// <summary>
	/// Defines a view that is capable of doing its own 'initial' navigation. 
	/// Many views will delegate this behavior to their containing Activity, 
	/// whereas some (e.g. FacebookSignInView) will handle (some of) it themselves.
	/// </summary>
	public interface IInitialNavigationView : IView
	{
		/// <summary>
		/// Presents the view
		/// </summary>
		/// <param name="extras">The intent extras, if any</param>
		void DoInitialNavigation(IDictionary<string, string> extras);
	}
}
