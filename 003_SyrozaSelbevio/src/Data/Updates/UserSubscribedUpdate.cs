/*
 * Adds nothing beyond the owner and date that the base constructor parses.
 */
using Hyena.Json;


namespace Syroza.Selbevio.Data.Updates
{
	public class UserSubscribedUpdate : Update
	{
		public UserSubscribedUpdate (JsonObject data) : base(data)
		{

		}
	}
}
