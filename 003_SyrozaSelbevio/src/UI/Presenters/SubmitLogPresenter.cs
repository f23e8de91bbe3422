/*
 * Lets the user send the app log with an optional reason. The view's submit action opens a dialog
 * with one reason field, and its OK button calls back into the same method with the typed text. An
 * empty reason reopens the dialog unless AllowEmptyLogReasons is set, in which case the log is
 * sent anyway. Sending shows a progress dialog, submits the log, and then shows a success or error
 * dialog on the main thread.
 */
using System;
using System.Collections.Generic;
using Hyena;
using Syroza.Selbevio.Local;
using Syroza.Selbevio.Localization;
using Syroza.Selbevio.UI.Views;
using Syroza.Selbevio.Util;
using Vernacular;

namespace Syroza.Selbevio.UI.Presenters
{
	public class SubmitLogPresenter : Presenter<ISubmitLogView>
	{
		public SubmitLogPresenter(ISubmitLogView view) : base(view)
		{
			view.SubmitLogActivated += view_SubmitLogActivated;
		}

		/// <summary>
		/// When true, pressing OK with an empty reason sends the log instead of prompting again.
		/// </summary>
		public bool AllowEmptyLogReasons
		{
			get; set;
		}

		public override void Dispose()
		{
			View.SubmitLogActivated -= view_SubmitLogActivated;
			base.Dispose();
		}

		void view_SubmitLogActivated(object sender, EventArgs e)
		{
			PromptForLogSubmission();
		}

		void PromptForLogSubmission(String reason = null, bool forceSend = false)
		{
			// Prompts or sends. For example, pressing OK on an empty field with
			// AllowEmptyLogReasons false calls back with an empty reason and forceSend false,
			// which shows the prompt again.
			if (String.IsNullOrEmpty(reason) && !forceSend)
			{
				var inputFields = new List<DialogInputField> {
					new DialogInputField { Name = "reason", Hint = SelbevioCatalog.SubmitLogHint }
				};
				var okButton = new DialogButtonAttributes { Title = SelbevioCatalog.Ok,
					Activated = (o, args) => PromptForLogSubmission(args.FieldData["reason"], AllowEmptyLogReasons)
				};
				var cancelButton = new DialogButtonAttributes {
					Title = SelbevioCatalog.Cancel
				};
				var buttons = new Dictionary<DialogButtonType, DialogButtonAttributes>{
					{ DialogButtonType.Positive, okButton },
					{ DialogButtonType.Negative, cancelButton }
				};
				DialogManager.Show(SelbevioCatalog.SubmitLog, null, buttons, inputFields);
			}
			else
			{
				DialogManager.ShowProgress(Catalog.GetString("Sending log…"));
				string body = Catalog.Format("{0} manually submitted log {1}",
					Session.Email, DateTime.Now.ToString());
				LogSubmitter.SubmitAppLog(body, reason, result =>
				{
					// No result dialog is shown once the presenter is disposed.
					if (Disposed)
						return;

					string dialogTitle = Catalog.GetString("Error");
					string dialogMessage = Catalog.GetString("[product_name] encountered an error.  Please try again later.");
					if (result)
					{
						dialogTitle = Catalog.GetString("Log Submitted");
						dialogMessage = Catalog.GetString("Thank you for helping us troubleshoot and improve [product_name].");
					}

					// The submit callback is not assumed to run on the main thread, so the dialog
					// calls are proxied there.
					ThreadAssist.ProxyToMain(() => {
						DialogManager.Purge();
						DialogManager.Show(dialogTitle, dialogMessage, true);
					});
				});
			}
		}
	}
}
