using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using Syroza.Selbevio.UI.Presenters;
using Syroza.Selbevio.UI.Views;
using Vernacular;

namespace Selbevio.Android.Fragments
{
	/// <summary>
	/// The long-press tutorial shown over the player. Its button completes the tutorial, after
	/// which the player with its source card is shown again.
	/// </summary>
	public class TutorialFragment : BaseFragment, ITutorialView
	{
		TextView tutorial_text;
		Button done_button;

		public TutorialFragment ()
		{
		}

		protected override void CreatePresenters (Bundle savedInstanceState)
		{
			base.CreatePresenters (savedInstanceState);
			AddPresenter (() => new TutorialPresenter (this));
		}

		protected override View CreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = inflater.Inflate (Resource.Layout.tutorial, container, false);
			tutorial_text = view.FindViewById<TextView> (Resource.Id.tutorial_text);
			done_button = view.FindViewById<Button> (Resource.Id.tutorial_done_button);
			tutorial_text.Text = Catalog.GetString ("Press and hold the artwork to see where the song comes from.");
			done_button.Text = Catalog.GetString ("Got it");
			return view;
		}

		protected override void DestroyView ()
		{
			tutorial_text = null;
			done_button = null;
		}

		/// <summary>
		/// Forwards to the button's Click event, so it is subscribed once the view exists.
		/// </summary>
		public event EventHandler TutorialCompleted {
			add { done_button.Click += value; }
			remove { if (done_button != null) done_button.Click -= value; }
		}

		public void ShowSourceCard ()
		{
			Close ();
		}
	}
}
