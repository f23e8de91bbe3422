/*
 * Derives from ImplementationContainer over IChromecastSession and adds no members of its own.
 */
using Android.Content;
using Android.OS;
using Hyena;
using Syroza.Selbevio.Chromecast;

namespace Syroza.Selbevio.Chromecast
{
	public class ChromecastSession : ImplementationContainer <IChromecastSession>
	{
	}
}
