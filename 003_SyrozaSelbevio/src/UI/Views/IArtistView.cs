/*
 * ArtistViewCategory wraps one of six ValueType values for an artist page section. ArtistInfo
 * holds one ListModel for each of those sections.
 */
using System;

using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.UI.Presenters;
using Syroza.Data;
using Syroza.Selbevio.Localization;

namespace Syroza.Selbevio.UI.Views
{
	public class ArtistViewCategory
	{
		public enum ValueType
		{
			Tracks = 0,
			Albums = 1,
			Influenced = 2,
			Influential = 3,
			Related = 4,
			LiveEvent = 5,
		}
			
		public ArtistViewCategory (ValueType value)
		{
			Value = value;
		}

		public ValueType Value {
			get; private set;
		}
	}

	public class ArtistInfo
	{
		public ArtistInfo ()
		{
		}

		/// <summary>
		/// No logic; each list stays null until a caller assigns it.
		/// </summary>
		public ListModel<Track> Tracks {
			get; set;
		}

		public ListModel<Album> Albums {
			get; set;
		}

		public ListModel<Artist> Related {
			get; set;
		}

		public ListModel<Artist> Influenced {
			get; set;
		}

		public ListModel<Artist> Influential {
			get; set;
		}

		public ListModel<LiveEvent> LiveEvents {
			get; set;
		}
	}
}
