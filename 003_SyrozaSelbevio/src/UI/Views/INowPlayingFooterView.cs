/*
 * Footer view with a visibility setter and one activation event.
 */
using System;
namespace Syroza.Selbevio.UI.Views
{
	public interface INowPlayingFooterView : IView
	{
		event EventHandler FooterActivated;

 		void SetVisible(bool visible);
	}
}
