/*
 * Reduces dialog handling to short-lived message popups tied to a MySpinSession. Show (only when
 * given no buttons) and ShowNotification route into ShowToast. ShowToast builds a custom Dialog,
 * registers it with the session and schedules its own dismissal. The progress, web alert and
 * lifecycle methods do nothing, and CurrentDialogInfo is always null.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;

using Hyena;

using Syroza.Selbevio.UI;

using Selbevio.Android.Fragments;

using Com.Selbevio.Myspin;

namespace Selbevio.Android.UI {
    internal class AndroidAutomotiveDialogManager : AndroidDialogManager {
        private static System.Action<System.Action> ro;

        /// <summary>
        /// Both durations are in milliseconds: 8 seconds for short toasts and 10 seconds for long
        /// ones.
        /// </summary>
        private const int SHORT_TOAST_DURATION = 8000;
        private const int LONG_TOAST_DURATION = 10000;

        public AndroidAutomotiveDialogManager() : base() {
        }

        public override void Show (string title, string message, IDictionary<DialogButtonType, DialogButtonAttributes> buttons, IList<DialogInputField> inputFields, bool canCancel) {
            // A dialog without buttons becomes a long notice toast of the message alone; the title
            // is dropped.
            if (buttons == null || buttons.Count == 0) {
                ShowToast(ToastType.Notice, message, false);
                return;
            }

            if (inputFields != null && inputFields.Count > 0) {
                return;
            }
        }

        public override void ShowToast(ToastType type, string message, bool isShort = true) {
            // With no current activity, or with a null or blank message, nothing is shown and
            // nothing is scheduled.
            if (CurrentActivity != null && !string.IsNullOrWhiteSpace(message)) {
                Dialog alert = new Dialog(CurrentActivity);
                alert.RequestWindowFeature((int) WindowFeatures.NoTitle);
                alert.Window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));
                alert.SetContentView(Resource.Layout.toast_message_dialog_myspin);
                alert.SetCanceledOnTouchOutside(true);

                //Set Message
                TextView toast_msg_text = (TextView)alert.FindViewById(Resource.Id.toast_msg_text);
                toast_msg_text.Text = message;

                //Set Resource Image for Toast Message
                ImageView toast_msg_image = (ImageView)alert.FindViewById(Resource.Id.toast_msg_image);
                // Only Success gets the success icon; every other toast type, including Notice,
                // gets the error icon.
                int resId_toast_msg_image = type == ToastType.Success ? Resource.Drawable.toast_msg_success : Resource.Drawable.toast_msg_error;
                toast_msg_image.SetImageResource(resId_toast_msg_image);
                // The dialog is registered with MySpinSession before it is shown.
                MySpinSession.Instance.RegisterDialog(alert);
                alert.Show();

                int duration_milis = isShort ? SHORT_TOAST_DURATION : LONG_TOAST_DURATION;
                // The dismissal is proxied to the main thread because Dismiss touches the UI. The
                // user can also close the dialog earlier by touching outside it.
                Hyena.Future.ScheduleOnce(TimeSpan.FromMilliseconds(duration_milis), delegate {
                    alert.Dismiss();
                }, Hyena.ThreadAssist.ProxyToMain);
            }
        }

        public override void ShowNotification(string primaryText, string secondaryText, EventHandler actionHandler, EventHandler dismissHandler = null) {
            // Joins both texts as "primary. secondary"; the action and dismiss handlers are never
            // invoked.
            string message = string.Format("{0}. {1}", primaryText, secondaryText);
            ShowToast(ToastType.Notice, message, false);
        }

        public override DialogInfo CurrentDialogInfo {
            get {
                return null;
            }
        }

        public override void ShowProgress (string title) {
        }

        public override void ShowProgress (string title, int progress) {
        }

        public override void ShowWebAlert (string title, string url, IDictionary<DialogButtonType, DialogButtonAttributes> buttons, bool canCancel) {
        }

        public override void Redisplay () {
        }

        public override void Cancel () {
        }

        public override void Hide () {
        }

        public override void Purge () {
        }
    }
}
