using Google.Cast;
using Android.Content;
using Android.OS;
using Android.Support.V7.Media;
using Hyena;
using Syroza.Selbevio.Utils;
using Syroza.Selbevio.Chromecast;

namespace Syroza.Selbevio.Chromecast
{
	/// <summary>
	/// Empty subclass; the cast session behaviour comes from whatever IChromecastSession
	/// implementation the container holds.
	/// </summary>
	public class ChromecastSession : ImplementationContainer <IChromecastSession>
	{
	}
}
