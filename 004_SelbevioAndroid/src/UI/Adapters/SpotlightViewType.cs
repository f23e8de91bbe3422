/*
 * Numbered kinds of spotlight sections; zero marks an unsupported kind.
 */
namespace Selbevio.Android.UI.Adapters
{
	public enum SpotlightViewType
	{
		Unsupported = 0,
		HorizontalListSmall = 1,
		HorizontalListLarge = 2,
		GridView = 3,
		ListView = 4,
		Singlet = 5,
		KeepListening = 6,
		EducationFollow = 7,
	}
}
