namespace Syroza.Selbevio.UI.Views
{
	/// <summary>
	/// Marker of every view a presenter drives; the navigation manager maps each view interface to its screen.
	/// </summary>
	public interface IView
	{
	}
}
