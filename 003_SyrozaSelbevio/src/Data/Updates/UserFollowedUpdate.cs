/*
 * Feed update that also carries the users listed under people.items.
 */
using System.Linq;
using Hyena.Json;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;

namespace Syroza.Selbevio.Data.Updates
{

	public class UserFollowedUpdate : Update
	{
		private User[] people;

		public UserFollowedUpdate (JsonObject data) : base(data)
		{
			object data_people;
			object data_items;

			// People stays null unless data has a people object that contains items. Each item is
			// loaded as a User.
			if (data.TryGetValue("people", out data_people) == true &&
			    ((JsonObject)data_people).TryGetValue("items", out data_items))
			{
				People =
					((JsonArray)data_items).Select(person=>ModelFactory.Load<User>((JsonObject)person)).ToArray();
			}
		}

		public User[] People
		{
			get
			{
				return people;
			}
			set
			{
				if (people != value)
				{
					people = value;
					NotifyPropertyChanged("People");
				}
			}
		}
	}

}
