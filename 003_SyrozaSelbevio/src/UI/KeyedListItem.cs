/*
 * Flattens an ObjectModel into display text, an icon and keys. The constructor fills anything only
 * when the item is a Source; a null item or a non-Source item leaves every property at its
 * default. For a Station, ArtistKey comes from the station's artist key, or from its own key when
 * that is null. For an Artist, ArtistKey is the artist's own key, and a LiveRadioStream only sets
 * its flag. The constructor never sets BadgeState.
 */
using System;

using Hyena;

using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.UI.Presenters;
using Syroza.Selbevio.Reporting;

namespace Syroza.Selbevio.UI
{
	public class KeyedListItem
	{
		/// <summary>
		/// A single shared instance built from null, so every property starts at its default.
		/// </summary>
		public static KeyedListItem Empty = new KeyedListItem (null);

		public KeyedListItem (ObjectModel item = null)
		{
			if (item == null)
				return;

			var station = item as Station;
			var artist = item as Artist;
			var lrs = item as LiveRadioStream;
			
			var source = item as Source;
			// A Station, Artist or LiveRadioStream that is not also a Source returns here, and the
			// matches above have no effect.
			if (source == null)
				return;

			if (station != null) {
				IsStation = true;
				ArtistKey = (string)station.ArtistKey;
				if (ArtistKey == null) {
					ArtistKey = (string)station.ObjectKey;
				}
			} else if (artist != null) {
				ArtistKey = (string)artist.ObjectKey;
			} else if (lrs != null) {
				IsLiveRadioStream = true;
			}

			PrimaryText = source.GetPrimaryText ();
			SecondaryText = source.GetSecondary ();
			TertiaryText = source.GetTertiaryText (true);
			IconUri = source.IconUri;
			Key = (string)source.ObjectKey;
		}

		public string PrimaryText {
			get; set;
		}

		public string SecondaryText {
			get; set;
		}

		public string TertiaryText {
			get; set;
		}

		public Uri IconUri {
			get; set;
		}
			
		public string Key {
			get; set;
		}

		public string ArtistKey {
			get; set;
		}

		public SourceBadgeState BadgeState {
			get; set;
		}

		public bool IsStation {
			get; set;
		}

		public bool IsLiveRadioStream {
			get; set;
		}
	}
}
