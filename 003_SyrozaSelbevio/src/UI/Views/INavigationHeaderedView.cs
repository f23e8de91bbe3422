using Syroza.Selbevio.Data;

namespace Syroza.Selbevio.UI.Views
{
	/// <summary>
	/// A header that also supports a dominant background color.
	/// </summary>
	public interface INavigationHeaderedView : IHeaderedView
	{
		void SetTitle(string title);
		void SetSubtitle(string subtitle);

		/// <summary>
		/// Sets a "dominant" background color for this view.
		/// </summary>
		/// <param name="dominantColor">The desired dominant color.</param>
		void SetDominantColor(DominantColor dominantColor);
	}
}
