using System;

namespace Syroza.Selbevio.UI.Views
{
	/// <summary>
	/// A view for the Personalized Radio station. Defines the display of the Personalized Radio text.
	/// </summary>
	public interface IPersonalizedRadioView
	{
		/// <summary>
		/// Raised when the user taps the Personalized Radio entry.
		/// </summary>
		event EventHandler PersonalizedRadioActivated;

		/// <summary>
		/// Sets the display text of the Personalized Radio.
		/// </summary>
		/// <param name="primary">The Personalized Radio text.</param>
		/// <param name="secondary">Whether or not Personalized Radio is available.</param>
		void SetStationText(string primary, string secondary);

		/// <summary>
		/// Enabled and Loading are separate so the entry can be disabled without showing a spinner.
		/// </summary>
		void SetPersonalizedRadioEnabled(bool enabled);
		void SetPersonalizedRadioLoading(bool loading);
	}
}
