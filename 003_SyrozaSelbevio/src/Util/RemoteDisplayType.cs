/*
 * Remote display targets, each tagged with a display name through StringValueAttribute.
 */
using Hyena;

namespace Syroza.Selbevio.Util
{
  public enum RemoteDisplayType
  {
	[StringValueAttribute("Chromecast")]
	Chromecast,
	[StringValueAttribute("LG WebOS TV")]
	LGTV,
	[StringValueAttribute("Bosch mySpin")]
	BoschMySpin
  }
}
