/*
 * Shows a one-time dialog about the web version of the service, no earlier than three days after
 * the user first qualifies. MaybeShowPrompt can be called repeatedly: the first qualifying call
 * only stores a UTC time in Session. A later call past that time shows the dialog and sets
 * Session.HasSeenWebPrompt so it never appears again.
 */
using System;
using System.Collections.Generic;
using Syroza.Data;
using Syroza.Selbevio.Data;
using Vernacular;

namespace Syroza.Selbevio.UI
{
	public class WebPrompt
	{
		private const String TAG = "WebPrompt";

		public WebPrompt ()
		{
		}

		public void MaybeShowPrompt()
		{
			if (Session.HasSeenWebPrompt || !ShouldUserSeePrompt(Session.CurrentUser))
				return;

			// default(DateTime) means no time has been stored yet.
			if (Session.ShowWebPromptDateTime == default(DateTime))
			{
				SchedulePrompt();
			}
			else if(DateTime.UtcNow > Session.ShowWebPromptDateTime)
			{
				ShowPrompt();
			}
		}

		private bool ShouldUserSeePrompt(User user)
		{
			if (user == null || user.UserPrefs == null)
				return false;

			// A user qualifies only with a taste profile radio key and before they have visited.
			return user.TasteProfileRadioKey != ObjectKey.Empty && !user.UserPrefs.HasVisitedSelbevio;
		}

		private void ShowPrompt()
		{
			Hyena.Log.Info(TAG, "Showing prompt");
			String title = Catalog.GetString("Did you know?");
			String message = Catalog.GetString ("[product_name] is on the web, too. It’s big, bold, beautiful, and accessible on any browser, so you can tap into [product_name] anywhere there’s a computer.");

			var choices = new Dictionary<DialogButtonType, DialogButtonAttributes> { { DialogButtonType.Positive, new DialogButtonAttributes { Title = Catalog.GetString("Got it") } } };
			DialogManager.Show(title, message, choices, true);

			Session.HasSeenWebPrompt = true;
		}

		private void SchedulePrompt()
		{
			var showAfterDate = DateTime.UtcNow + TimeSpan.FromDays(3);
			Hyena.Log.Info(TAG, "Scheduling web prompt to appear at {0}", showAfterDate);
			Session.ShowWebPromptDateTime = showAfterDate;
		}
	}
}
