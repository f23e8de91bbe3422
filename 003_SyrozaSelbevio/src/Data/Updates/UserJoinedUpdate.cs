/*
 * Carries only the owner and date that the base constructor reads.
 */
using Hyena.Json;

namespace Syroza.Selbevio.Data.Updates
{
	public class UserJoinedUpdate : Update
	{
		public UserJoinedUpdate (JsonObject data) : base(data)
		{

		}
	}
}
