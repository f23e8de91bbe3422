/*
 * Shows Android dialogs, progress spinners, web-page alerts, toasts and slider notifications
 * against whichever activity is set in CurrentActivity. A simple dialog requested while no
 * activity is set is held and replayed by the CurrentActivity setter. current_dialog_info records
 * the last dialog requested through Show, ShowProgress or ShowWebAlert, so that Redisplay can
 * rebuild it after Hide. ShowDialog keeps one dialog in a field, dismissing the previous one, and
 * posts the actual Show to the main thread. Button clicks clear current_dialog_info before running
 * the button's handler with the text typed into any input fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Views.Animations;
using Android.Webkit;
using Android.Widget;

using Hyena;
using Vernacular;
using Syroza.Selbevio.UI;
using Selbevio.Android.Util;

namespace Selbevio.Android.UI
{
    /// <summary>
    /// Builds every dialog with the activity held in current_activity.
    /// </summary>
    class AndroidDialogManager : DialogManagerImplementationBase
    {
        /// <summary>
        /// Guards current_activity and held_dialog between the CurrentActivity setter and the
        /// activity check in Show.
        /// </summary>
        private readonly Object monitor = new Object();
        /// <summary>
        /// The dialog last passed to ShowDialog; Hide dismisses it and sets it back to null.
        /// </summary>
        private Dialog dialog;
        /// <summary>
        /// Read by Redisplay to rebuild the dialog; cleared by Purge and by every wrapped button
        /// click.
        /// </summary>
        private DialogInfo current_dialog_info;
        /// <summary>
        /// A simple dialog requested while no activity was set; only one is kept, and a later
        /// request replaces it.
        /// </summary>
        private DialogInfo held_dialog;

        private Activity current_activity;

        public AndroidDialogManager()
        {
        }

        public override DialogInfo CurrentDialogInfo {
            get { return current_dialog_info; }
        }

        public Activity CurrentActivity {
            get { return current_activity; }

            // Any assignment, even of the same activity, replays a held dialog. Show takes the
            // same lock again, which works because C# locks are reentrant for the owning thread.
            set {
                lock(monitor) {
                    if (current_activity != value) {
                        current_activity = value;
                    }

                    if (held_dialog != null) {
                        Show (held_dialog.Title, held_dialog.Message, held_dialog.Buttons,
                              held_dialog.InputFields, held_dialog.CanCancel);

                        // Cleared after the replay so that the held dialog is shown once.
                        held_dialog = null;
                    }
                }
            }
        }

        /// <summary>
        /// Builds a device report and passes it to the shared DialogManager.Show.
        /// </summary>
        public static void DisplayDeviceInfo ()
        {
            // Runs a probe and returns its exception message on failure, so one throwing property
            // yields a line of error text instead of aborting the whole report.
            Func<Func<string>, string> validate = delegate (Func<string> x) {
                try {
                    return x ();
                } catch (Exception e) {
                    return e.Message;
                }
            };

            var title = "Android Device Info";
            var info = new StringBuilder();
            info.AppendLine ("OS Version: " + validate (() => global::Android.OS.Build.VERSION.Release));
            info.AppendLine ();
            info.AppendLine ("Manufacturer: " + validate (() => global::Android.OS.Build.Manufacturer));
            info.AppendLine ("Display: " + validate (() => global::Android.OS.Build.Display));
            info.AppendLine ("Model: " + validate (() => global::Android.OS.Build.Model));
            info.AppendLine ("Product: " + validate (() => global::Android.OS.Build.Product));
            info.AppendLine ("Device: " + validate (() => global::Android.OS.Build.Device));
            // This line is not wrapped in validate, so an exception from the settings lookup
            // leaves this method.
            info.AppendLine ("User Agent: " + Syroza.Services.Settings.Get<string> ("background.useragent"));
            info.AppendLine ("Runtime: " + validate (() => DeviceHelper.CurrentRuntime));
            info.AppendLine ();
            // With no media decoder the label is MediaPlayer; with a decoder it is NativeAudio
            // when native playback is on, otherwise AudioTrack.
            info.AppendLine ("Playback Engine : " + validate (() => DeviceHelper.HasMediaDecoder ? (DeviceHelper.UseNativePlayback ? "NativeAudio" : "AudioTrack") : "MediaPlayer"));
            info.AppendLine ("Sampling Rate   : " + validate (() => DeviceHelper.NativeSamplingRateHz.ToString ()));
            info.AppendLine ("Buffer Frames   : " + validate (() => DeviceHelper.NativeBufferSizeFrames.ToString ()));
            DialogManager.Show (title, info.ToString (), true);
        }

        /// <summary>
        /// With no activity the request is stored in held_dialog and current_dialog_info is left as
        /// it was. Otherwise the dialog is recorded so Redisplay can rebuild it, then built and
        /// shown.
        /// </summary>
        public override void Show(string title, string message,
            IDictionary<DialogButtonType, DialogButtonAttributes> buttons,
            IList<DialogInputField> input_fields, bool canCancel)
        {
            lock(monitor) {
                if(current_activity == null) {
                    held_dialog = new DialogInfo (DialogType.Simple, title, message, buttons,
                                                  input_fields, canCancel);
                    return;
                }
            }

            var builder = new AlertDialog.Builder(current_activity);
            builder.SetTitle(title);
            builder.SetMessage(message);
            builder.SetCancelable(canCancel);

            current_dialog_info = new DialogInfo (DialogType.Simple, title, message, buttons,
                                                  input_fields, canCancel);
            CreateAndShowDialog(builder, buttons, input_fields);
        }

        /// <summary>
        /// Returns without recording anything when no activity is set. The spinner cannot be
        /// cancelled by the user. It is recorded as a Progress dialog, so Redisplay calls this
        /// method again with the same title.
        /// </summary>
        public override void ShowProgress(string title)
        {
            if (current_activity == null) {
                return;
            }

            // This local shadows the dialog field; ShowDialog stores it in the field.
            var dialog = new ProgressDialog(current_activity);
            dialog.SetProgressStyle(ProgressDialogStyle.Spinner);
            dialog.SetMessage(title);
            dialog.SetCancelable(false);

            current_dialog_info = new DialogInfo (DialogType.Progress, title, null,
                                                  null, null, true);

            ShowDialog(dialog);
        }

        public override void ShowProgress (string title, int progress)
        {
        }

        /// <summary>
        /// Dismisses the dialog and forgets it, so a later Redisplay shows nothing.
        /// </summary>
        public override void Cancel()
        {
            Hide();
            Purge();
        }

        /// <summary>
        /// Leaves current_dialog_info in place, so Redisplay can bring the same dialog back.
        /// </summary>
        public override void Hide ()
        {
            if(dialog == null) {
               return;
           }

           dialog.Dismiss();
           dialog = null;
        }

        public override void Purge ()
        {
            current_dialog_info = null;
        }

        /// <summary>
        /// Dismisses any shown dialog and rebuilds the recorded one by its type, and each call
        /// records a fresh DialogInfo. For a web alert the stored Message holds the URL, so it is
        /// passed back to ShowWebAlert as the url.
        /// </summary>
        public override void Redisplay()
        {
            if (current_dialog_info != null) {
                this.Hide ();
                if (current_dialog_info.DialogType == DialogType.Simple) {
                    this.Show (current_dialog_info.Title, current_dialog_info.Message,
                               current_dialog_info.Buttons, current_dialog_info.InputFields,
                               current_dialog_info.CanCancel);
                } else if (current_dialog_info.DialogType == DialogType.Progress) {
                    this.ShowProgress (current_dialog_info.Title);
                } else if (current_dialog_info.DialogType == DialogType.WebBrowser) {
                    this.ShowWebAlert (current_dialog_info.Title, current_dialog_info.Message,
                                       current_dialog_info.Buttons, current_dialog_info.CanCancel);
                }
            }
        }

        /// <summary>
        /// Public entry for callers that supply their own builder and no input fields.
        /// </summary>
        public AlertDialog CreateAndShowDialog(AlertDialog.Builder builder, IDictionary<DialogButtonType, DialogButtonAttributes> buttons)
        {
            return CreateAndShowDialog(builder, buttons, null);
        }

        /// <summary>
        /// An exception raised while the dialog is built or handed to ShowDialog is logged, and the
        /// method then returns null.
        /// </summary>
        private AlertDialog CreateAndShowDialog(AlertDialog.Builder builder,
            IDictionary<DialogButtonType, DialogButtonAttributes> buttons, IList<DialogInputField> input_fields)
        {
            try {
                var dialog = CreateDialog(builder, buttons, input_fields);
                ShowDialog(dialog);
                return dialog;
            } catch(Exception e) {
                Log.Error("DialogManager", e, "Failed to create dialog!");
            }

            return null;
        }

        /// <summary>
        /// Adds one EditText per input field to a shared container and keys it by the field's Name.
        /// A duplicate Name makes Dictionary.Add throw, which CreateAndShowDialog logs.
        /// </summary>
        private AlertDialog CreateDialog(
            AlertDialog.Builder builder,
            IDictionary<DialogButtonType, DialogButtonAttributes> buttons, IList<DialogInputField> input_fields)
        {
            IDictionary<string, EditText> edit_text_fields = null;
            if (input_fields != null && input_fields.Count > 0) {
                edit_text_fields = new Dictionary<string, EditText> (input_fields.Count);
                if (input_fields != null && input_fields.Count > 0) {
                    // Match-parent width and wrap-content height, used for the container and for
                    // each field.
                    var layout_params = new LinearLayout.LayoutParams (
                        ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                    var pic_layout = new LinearLayout (current_activity);
                    pic_layout.LayoutParameters = layout_params;
                    foreach (var input_field in input_fields) {
                        var edit_text = new EditText (current_activity);
                        edit_text.LayoutParameters = layout_params;
                        if (!String.IsNullOrEmpty (input_field.Hint)) {
                            edit_text.Hint = input_field.Hint;
                        }

                        if (!String.IsNullOrEmpty (input_field.Value)) {
                            edit_text.Text = input_field.Value;
                        }

                        pic_layout.AddView (edit_text);
                        edit_text_fields.Add (input_field.Name, edit_text);
                    }

                    builder.SetView (pic_layout);
                }
            }

            // A null dictionary gets a single localized OK button. An empty dictionary adds no
            // buttons.
            if(buttons == null) {
                buttons = new Dictionary<DialogButtonType, DialogButtonAttributes> {
                    { DialogButtonType.OK, new DialogButtonAttributes {
                        Title = Catalog.GetString("OK") }
                    }
                };
            }

            // OK maps to the positive button, Cancel to the neutral one and Other to the negative
            // one. No other button type is read.
            DialogButtonAttributes ok;
            if (buttons.TryGetValue (DialogButtonType.OK, out ok)) {
                builder.SetPositiveButton (ok.Title, WrapButtonEventHandler (ok, edit_text_fields));
            }

            DialogButtonAttributes cancel;
            if (buttons.TryGetValue (DialogButtonType.Cancel, out cancel)) {
                builder.SetNeutralButton (cancel.Title, WrapButtonEventHandler (cancel, edit_text_fields));
            }

            DialogButtonAttributes other;
            if (buttons.TryGetValue (DialogButtonType.Other, out other)) {
                builder.SetNegativeButton (other.Title, WrapButtonEventHandler (other, edit_text_fields));
            }

            // Cancelling by back press or outside touch goes to AlertCancelListener.
            builder.SetOnCancelListener (new AlertCancelListener ());
            return builder.Create();
        }

        /// <summary>
        /// With no activity the method returns, and the dialog passed in is neither stored nor
        /// shown.
        /// </summary>
        public void ShowDialog(Dialog dialog)
        {
            if (current_activity == null) {
                return;
            }

            // Only one dialog is kept at a time, so any dialog already showing is dismissed
            // before the new one takes its place.
            if (this.dialog != null) {
                Hide ();
            }

            // The field is replaced before the main-thread post, so a Hide that runs before the
            // post dismisses the new dialog.
            this.dialog = dialog;
            ThreadAssist.ProxyToMain (delegate {
                dialog.Show ();
                // Keeps the soft keyboard open, so input fields can be typed into straight away.
                dialog.Window.SetSoftInputMode(SoftInput.StateAlwaysVisible);
            });
        }

        /// <summary>
        /// The returned handler reads the field texts when the button is clicked, not when the
        /// dialog is built. Values stay null for a dialog without input fields.
        /// </summary>
        private EventHandler<DialogClickEventArgs> WrapButtonEventHandler (
            DialogButtonAttributes button, IDictionary<string, EditText> input_fields)
        {
            return delegate (object sender, DialogClickEventArgs e) {
                IDictionary<string, string> values = null;
                if (input_fields != null) {
                    values = new Dictionary<string, string>(input_fields.Count);
                    foreach (var key in input_fields.Keys) {
                        values.Add (key, input_fields[key].Text);
                    }
                }
                // Cleared so a later Redisplay does not bring back a dialog that has already been
                // answered.
                current_dialog_info = null;

                // e.Which is the Android identifier of the pressed button.
                var args = new DialogButtonEventArgs (e.Which, values);
                if (button.Activated != null) {
                    button.Activated (sender, args);
                }
            };
        }

        /// <summary>
        /// Fills the spinner from sourceArray and adds a free-text entry. The dialog goes through
        /// ShowDialog, so it replaces any other dialog. It is not recorded in current_dialog_info,
        /// so Redisplay does not rebuild it.
        /// </summary>
        public void ShowSpinnerDialog(string title, string desc, string[] sourceArray, string textHint, Action<string> positiveClickHandler, Action negativeClickHandler)
        {
            var builder = new AlertDialog.Builder(CurrentActivity);
            var view = CurrentActivity.LayoutInflater.Inflate(Resource.Layout.AndroidSpinnerDialog, null, false);
            var titleView = view.FindViewById<TextView>(Resource.Id.dialogTitle);
            titleView.Text = title;
			var descView = view.FindViewById<TextView>(Resource.Id.bodyText);
			descView.Text = desc;
            var spinner = view.FindViewById<Spinner>(Resource.Id.spinner);
            var textEntry = view.FindViewById<EditText>(Resource.Id.textEntry);
            textEntry.Hint = textHint;

            var adapter = new ArrayAdapter<string>(CurrentActivity, Resource.Layout.AndroidDropDownItem, sourceArray);
            adapter.SetDropDownViewResource(Resource.Layout.AndroidDropDownItem);

            spinner.Adapter = adapter;

            builder.SetView(view);
            builder.SetPositiveButton(Catalog.GetString("Set"), (o, e) =>
            {
                // We want the text-entry field to override the spinner, if set.
                var str = textEntry.Text.Length > 0
                    ? textEntry.Text
                    : spinner.GetItemAtPosition(spinner.SelectedItemPosition).ToString();
                // For example, typed text "abc" is passed as "abc"; with an empty field the string
                // of the selected spinner item is passed instead.
                positiveClickHandler(str);
            });
            builder.SetNegativeButton(Catalog.GetString("Cancel"), (o, e) =>
            {
                negativeClickHandler();
            });

            ShowDialog(builder.Create());
        }

        /// <summary>
        /// Buttons stay disabled until the page has loaded. When the load finishes,
        /// AlertWebViewClient switches the flipper to child 1. When the flipper's in-animation then
        /// ends, the listener sees child 1 and enables the buttons.
        /// </summary>
        public override void ShowWebAlert(string title, string url,
            IDictionary<DialogButtonType, DialogButtonAttributes> buttons, bool canCancel)
        {
            var layout = CurrentActivity.LayoutInflater.Inflate (Resource.Layout.WebAlert, null);
            var web_view = layout.FindViewById<WebView> (Resource.Id.WebAlertFlipperWebView);
            var flipper = layout.FindViewById<ViewFlipper> (Resource.Id.WebAlertFlipper);

            var builder = new AlertDialog.Builder (CurrentActivity);
            builder.SetView (layout);
            builder.SetTitle (title);
            builder.SetCancelable (canCancel);
            // The URL is stored in the Message slot, which Redisplay passes back as url.
            current_dialog_info = new DialogInfo (DialogType.WebBrowser, title, url,
                                                  buttons, null, canCancel);

            var dialog = CreateDialog (builder, buttons, null);
            Action<bool> enable_buttons = delegate (bool enabled) {
                foreach (var b in new [] { DialogButtonType.OK,
                    DialogButtonType.Cancel, DialogButtonType.Other }) {
                    // Uses the same button mapping as CreateDialog. GetButton yields null for a
                    // button that was never added, and such buttons are skipped.
                    var which = b == DialogButtonType.OK ? DialogButton.Positive
                        : b == DialogButtonType.Cancel ? DialogButton.Neutral : DialogButton.Negative;
                    var button = dialog.GetButton ((int)which);
                    if (button != null) {
                        button.Enabled = enabled;
                    }
                }
            };

            // Checking for child 1 keeps any other flipper transition from enabling the buttons.
            flipper.InAnimation.SetAnimationListener (new AlertWebViewFlipperAnimationListener (delegate {
                    if (flipper.DisplayedChild == 1) {
                        enable_buttons (true);
                    }
                }));

            ShowDialog (dialog);

            // Runs after ShowDialog because AlertDialog creates its button views when it is shown;
            // any button not found here is skipped.
            enable_buttons (false);
            // The client is attached before LoadUrl, so the page-finished callback is not missed.
            web_view.SetWebViewClient (new AlertWebViewClient (flipper));
            web_view.LoadUrl (url);
        }

        public override void ShowToast(ToastType type, string message, bool isShort = true)
        {
            // Blank or whitespace-only messages and a missing activity produce no toast.
            if(CurrentActivity != null && !String.IsNullOrWhiteSpace(message)) {
                var length = isShort ? ToastLength.Short : ToastLength.Long;

                Toast.MakeText(CurrentActivity, message, length).Show();
            }
        }

        /// <summary>
        /// Fills the activity's shelf slider with both texts and the action handler, then shows it.
        /// It returns quietly when no activity or slider is present.
        /// </summary>
        public override void ShowNotification(string primaryText, string secondaryText, EventHandler actionHandler, EventHandler dismissHandler = null)
        {
            if (current_activity == null)
                return;

            // The activity is cast to BaseFragmentActivity to reach its shelf slider.
            var slider = (current_activity as Activities.BaseFragmentActivity).ShelfSlider;
            if (slider == null)
                return;

            slider.ActionHandler = actionHandler;

            slider.PrimaryTextView.Text = primaryText;
            slider.SecondaryTextView.Text = secondaryText;

            slider.Show();
        }

        /// <summary>
        /// Adapts Android animation callbacks to an Action; only the end of an animation runs it.
        /// </summary>
        private class AlertWebViewFlipperAnimationListener : Java.Lang.Object, global::Android.Views.Animations.Animation.IAnimationListener
        {
            private Action animation_end_handler;

            public AlertWebViewFlipperAnimationListener (Action animationEndHandler)
            {
                animation_end_handler = animationEndHandler;
            }

            public void OnAnimationEnd (global::Android.Views.Animations.Animation animation)
            {
                animation_end_handler ();
            }

            public void OnAnimationRepeat (global::Android.Views.Animations.Animation animation)
            {
            }

            public void OnAnimationStart (global::Android.Views.Animations.Animation animation)
            {
            }
        }

        /// <summary>
        /// When a page finishes loading it switches the flipper to its second child, which starts
        /// the flipper's in-animation.
        /// </summary>
        private class AlertWebViewClient : WebViewClient
        {
            private ViewFlipper flipper;

            public AlertWebViewClient(ViewFlipper flipper)
            {
                this.flipper = flipper;
            }

            public override void OnPageFinished (WebView view, string url)
            {
                base.OnPageFinished (view, url);
                flipper.DisplayedChild = 1;
            }
        }

        /// <summary>
        /// Passes a user cancel to the static DialogManager.Cancel.
        /// </summary>
        private class AlertCancelListener : Java.Lang.Object, IDialogInterfaceOnCancelListener
        {
            public AlertCancelListener ()
            {
            }

            public void OnCancel (IDialogInterface dialog)
            {
                DialogManager.Cancel ();
            }
        }
    }
}
