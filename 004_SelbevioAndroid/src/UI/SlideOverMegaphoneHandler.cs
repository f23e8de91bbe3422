/*
 * Slide-over header that uses the megaphone alert layout. It finds the title, content, dismiss and
 * link views in the header and fills the three texts through SetText. Its two events attach
 * directly to the dismiss and link clicks.
 */
using System;

using Android.Views;
using Android.Widget;


using Selbevio.Android.Util;

namespace Selbevio.Android.UI
{
	public class SlideOverMegaphoneHandler : SlideOverHeaderHandler
	{
		View megaphone_dismiss;
		TextView megaphone_title;
		TextView megaphone_content;
		TextView megaphone_link;

		public SlideOverMegaphoneHandler (AbsListView listView, ViewGroup container) 
			: base (listView, container, Resource.Layout.in_alert_megaphone)
		{
			megaphone_dismiss = HeaderView.FindViewById<View> (Resource.Id.nevermind_button);
			megaphone_title = HeaderView.FindViewById<TextView> (Resource.Id.alert_title);
			megaphone_content = HeaderView.FindViewById<TextView> (Resource.Id.alert_content);
			megaphone_link = HeaderView.FindViewById<TextView> (Resource.Id.alert_secondary_link);
		}

		public void SetText(string title, string content, string learnMoreButtonText)
		{
			megaphone_title.Text = title;
			megaphone_content.Text = content;
			megaphone_link.Text = learnMoreButtonText;
		}

		public event EventHandler DismissActivated
		{
			add { megaphone_dismiss.Click += value; }
			remove { megaphone_dismiss.Click -= value; }
		}

		public event EventHandler LearnMoreActivated
		{
			add { megaphone_link.Click += value; }
			remove { megaphone_link.Click -= value; }
		}

		public bool IsVisible
		{
			// Only Gone counts as hidden, so an Invisible header still reports true.
			get { return HeaderView.Visibility != ViewStates.Gone; }
		}
	}
}
