/*
 * Declares a help screen whose button, description and toggle texts and toggle visibility are set
 * by the caller. It raises help-center, contact-support and free-radio toggle events.
 */
using System;

namespace Syroza.Selbevio.UI.Views
{
	public interface IHelpView : IView, IHeaderedView
	{
		void SetContactSupportButtonText(string text);
		void SetVisitHelpCenterButtonText(string text);
		void SetSendLogDescriptionText(string text);

		event EventHandler VisitHelpCenterActivated;
		event EventHandler ContactSupportActivated;
		event EventHandler FreeRadioToggleActivated;

		void SetFreeRadioToggleText(string text);
		void SetFreeRadioToggleVisible(bool show);
	}
}
