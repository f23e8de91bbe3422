/*
 * Event arguments for the spotlight feed: a tapped card item, a tapped list item, a selected
 * artist key, a reporting item with its originating context, and a chosen product.
 */
using System;
using System.Collections.Generic;
using Syroza.Data;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.UI.Presenters;
using Syroza.Selbevio.Reporting;

namespace Syroza.Selbevio.UI.Views
{
	public class SpotlightContentEventArgs : EventArgs
	{
		/// <summary>
		/// cardType defaults to null and storyPosition to 0 when they are not given.
		/// </summary>
		public SpotlightContentEventArgs (SpotlightContentItem contentItem, string cardType = null, int storyPosition = 0)
		{
			ContentItem = contentItem;
			CardType = cardType;
			StoryPosition = storyPosition;
		}

		public SpotlightContentItem ContentItem { get; private set; }
		public IDictionary<string, string> FieldData { get; private set; }
		public string CardType { get; private set; }
		/// <summary>
		/// StoryPosition has a public setter, so handlers can change it after construction; the
		/// other properties here cannot be changed.
		/// </summary>
		public int StoryPosition { get; set; }
	}

	public class SpotlightListItemEventArgs : EventArgs
	{
		public SpotlightListItemEventArgs (SpotlightListItem listItem)
		{
			ListItem = listItem;
		}

		public SpotlightListItem ListItem { get; private set; }
		public IDictionary<string, string> FieldData { get; private set; }
	}

	public class SpotlightArtistSelectedEventArgs : EventArgs
	{
		public SpotlightArtistSelectedEventArgs (ObjectKey artist)
		{
			Artist = artist;
		}

		public ObjectKey Artist { get; private set; }
	}

	/// <summary>
	/// Pairs a row item with the context type it came from.
	/// </summary>
	public class SpotlightReportingEventArgs : EventArgs
	{
		public SpotlightReportingEventArgs (KeyedListItem item, OriginatingContextType contextType)
		{
			this.Item = item;
			this.ContextType = contextType;
		}

		public KeyedListItem Item { get; private set; }
		public OriginatingContextType ContextType { get; private set; }
	}

	public class UpgradedActivatedEventArgs : EventArgs
	{
		public UpgradedActivatedEventArgs (ProductDescription product)
		{
			Product = product;
		}

		public ProductDescription Product { get; private set; }
	}
}
