/*
 * Search results split by model type. Counts and Groups are each seeded with the same six types,
 * counts at zero and groups as empty lists, so lookups for these types find an entry without a
 * prior add.
 */
using System;
using System.Collections.Generic;

using Syroza.Data;
using Syroza.Selbevio.Data.Models;

namespace Syroza.Selbevio.Data {
	public class SplitSearchResult {
		/// <summary>
		/// The capacity of 6 matches the six seeded entries.
		/// </summary>
		public readonly IDictionary<Type, long> Counts =
			new Dictionary<Type, long> (6) {
				{ typeof (Artist), 0},
				{ typeof (Album), 0},
				{ typeof (Track), 0},
				{ typeof (Playlist), 0},
				{ typeof (User), 0},
				{ typeof (Label), 0}
			};
		public readonly IDictionary<Type, ListModel<ObjectModel>> Groups =
			new Dictionary<Type, ListModel<ObjectModel>>(6) {
				{ typeof (Artist), new ListModel<ObjectModel>()},
				{ typeof (Album), new ListModel<ObjectModel>()},
				{ typeof (Track), new ListModel<ObjectModel>()},
				{ typeof (Playlist), new ListModel<ObjectModel>()},
				{ typeof (User), new ListModel<ObjectModel>()},
				{ typeof (Label), new ListModel<ObjectModel>()}
			};

		/// <summary>
		/// Null until a caller sets it.
		/// </summary>
		public Type Top { get; set; }
	}
}
