/*
 * Base row shape with public fields for three text lines, an icon and a badge type;
 * CommentListItem extends it.
 */
using System;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;

namespace Syroza.Selbevio.UI
{
	public class ListItem
	{
		public string PrimaryText;
		public string SecondaryText;
		public string TertiaryText;
		public Uri IconUri;
		public BadgeType BadgeType;
	}
}
