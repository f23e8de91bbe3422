/*
 * Declares a header with a title, a subtitle and a scope selector. RegisterScopeButton supplies
 * the available ScopeActions and the selected one, which is None when omitted. Change events
 * report title, subtitle and scope updates.
 */
using System;
using System.Collections.Generic;

namespace Syroza.Selbevio.UI.Views
{
	public interface IHeaderView : IView
	{
		event Action<string> TitleChanged;

		string Title { get; set; }
		string Subtitle { get; set; }
		ScopeAction CurrentScope { get; set; }
		IList<ScopeAction> Actions { get; }

		event Action<ScopeAction> ScopeChanged;
		event Action<string> SubtitleChanged;

		void RegisterScopeButton(IList<ScopeAction> actions, ScopeAction selected = ScopeAction.None);

		void ResetScopeButton();

		void UpdateScopeActions(IList<ScopeAction> actions);

		void UpdateOfflineButtonInsets();
	}
}
