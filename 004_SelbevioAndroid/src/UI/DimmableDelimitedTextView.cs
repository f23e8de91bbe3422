/*
 * Shows a list of strings joined by a delimiter in a centered, multi-line text view, and can
 * restyle a contiguous range of those items with a text appearance resource. The constructor or
 * SetStringList stores the list and delimiter and shows the plain joined text. DimItems rebuilds
 * the text from that stored list, and UndimAllItems restores the plain joined text.
 */
using System;
using System.Collections.Generic;

using Android.Runtime;
using Android.Content;
using Android.Text.Style;
using Android.Util;
using Android.Widget;
using Android.Views;
using Android.Text;

namespace Selbevio.Android.UI
{
	public class DimmableDelimitedTextView : TextView
	{
		IList<string> string_list;
		string delimiter;

		public DimmableDelimitedTextView(Context context) : base(context) {
			Initialize();
		}
		
		public DimmableDelimitedTextView(Context context, String delimiter, IList<String> stringList) : base(context) {
			Initialize();
			string_list = stringList;
			this.delimiter = delimiter;
			SetText(string.Join(delimiter, string_list), BufferType.Normal);
		}
		
		void Initialize() {
			SetSingleLine(false);
			this.Gravity = GravityFlags.Center;
		}
		
		public void SetStringList(String delimiter, IList<String> stringList) {
			this.delimiter = delimiter;
			string_list = stringList;
			SetText(string.Join(delimiter, string_list), BufferType.Normal);
		}

		/// <summary>
		/// Needs a list set first. Each item after the first carries its leading delimiter, so a
		/// dimmed item's span also covers the delimiter before it: with items a, b, c, delimiter ",
		/// " and range 1 to 1, the span covers ", b". The range is inclusive, and indices outside
		/// the list match no item.
		/// </summary>
		public void DimItems(int startItemIndex, int endItemIndex, int dimStyleResId) {
			var builder = new SpannableStringBuilder();
			for (int i = 0; i < string_list.Count; i++) {
				var item = string_list[i];
				if (i > 0) {
					item = delimiter + item;
				}
			
				if (i >= startItemIndex && i <= endItemIndex) {
					ISpannable dimmed_item = SpannableFactory.Instance.NewSpannable(item);
					dimmed_item.SetSpan(new TextAppearanceSpan(Context, dimStyleResId),
						0, item.Length, SpanTypes.InclusiveExclusive);
					builder.Append(dimmed_item);
				} else {
					builder.Append(item);
				}
			}
			SetText(builder, TextView.BufferType.Spannable);
		}
		
		public void UndimAllItems() {
			// Without a stored list there is nothing to restore, so the current text is left
			// unchanged.
			if (string_list != null) {
				SetText(string.Join(delimiter, string_list), BufferType.Normal);
			}
		}
	}
}
