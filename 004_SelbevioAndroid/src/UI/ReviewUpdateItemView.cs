/*
 * Extends the update row with a review text view, which the constructor finds by id and SetReview
 * fills.
 */
using Android.Content;
using Android.Text;
using Android.Text.Style;
using Android.Widget;
using Syroza.Selbevio.Data;
using Android.Views;

namespace Selbevio.Android.UI
{
	public class ReviewUpdateItemView : UpdateWithSourcesItemView
	{	
		private TextView review_textview;
		public ReviewUpdateItemView (Context context, int resource) : base(context, resource)
		{
			review_textview = FindViewById<TextView>(Resource.Id.album_review_id);
		}

		public void SetReview(string review)
		{
			review_textview.Text = review;
		}
	}
}
