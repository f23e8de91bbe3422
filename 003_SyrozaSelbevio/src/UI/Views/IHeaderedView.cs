namespace Syroza.Selbevio.UI.Views
{
	/// <summary>
	/// Used for classes that have a header view
	/// </summary>
	public interface IHeaderedView
	{
		/// <summary>
		/// The header view
		/// </summary>
		IHeaderView HeaderView { get; }
	}
}
