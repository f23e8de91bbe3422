/*
 * Scoped object-model list with a second, top-level scope chosen by index among caller-supplied
 * titles.
 */
using System;
using System.Collections.Generic;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;

namespace Syroza.Selbevio.UI.Views
{
	/// <summary>
	/// A list view showing a list 
	/// </summary>
	public interface IPopularView : IListModelScopeView<ObjectModel>, IContextMenuView, IHeaderedView
	{
		/// <summary>
		/// TopLevelScopeChanged reports the user's pick, while SetTopLevelScopeIndex sets it from
		/// code.
		/// </summary>
		event EventHandler<TopLevelScopeArgs> TopLevelScopeChanged;

		void SetTopLevelScopeTitles (IList<string> scopeTitles);
		void SetTopLevelScopeIndex (int scopeIndex);
		void SetPeopleYouFollowEnabled (bool enabled);
	}
}
