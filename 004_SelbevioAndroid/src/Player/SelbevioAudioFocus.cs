/*
 * Three audio focus states: focused, or unfocused with or without ducking.
 */
namespace Selbevio.Android.Player
{
	public enum SelbevioAudioFocus
	{
		Focused,
		NoFocusCanDuck,
		NoFocusNoDuck
	}
}
