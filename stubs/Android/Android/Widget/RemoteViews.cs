// Stand-in of the Android platform: android.widget.RemoteViews, a layout and the changes to make to its
// views, for a notification or a home-screen widget: Apply inflates the layout and makes the changes, as
// the process that shows them does.
using System;
using System.Collections.Generic;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Views;

namespace Android.Widget {

	[Register ("android/widget/RemoteViews", DoNotGenerateAcw=true)]
	public class RemoteViews : Java.Lang.Object {

		readonly List<Action<View>> actions = new List<Action<View>> ();

		public RemoteViews (string packageName, int layoutId)
		{
			Package = packageName;
			LayoutId = layoutId;
		}

		public virtual string Package { get; private set; }
		public virtual int LayoutId { get; private set; }

		public virtual View Apply (Context context, ViewGroup parent)
		{
			View root = LayoutInflater.From (context).Inflate (LayoutId, parent, false);
			foreach (var action in actions)
				action (root);
			return root;
		}

		void Add<T> (int viewId, Action<T> action)
			where T : View
		{
			actions.Add (root => action (root.FindViewById<T> (viewId)));
		}

		public void SetTextViewText (int viewId, string text)
		{
			Add<TextView> (viewId, v => v.Text = text);
		}

		public virtual void SetTextViewText (int viewId, Java.Lang.ICharSequence text)
		{
			Add<TextView> (viewId, v => v.TextFormatted = text);
		}

		public virtual void SetImageViewResource (int viewId, int srcId)
		{
			Add<ImageView> (viewId, v => v.SetImageResource (srcId));
		}

		public virtual void SetImageViewBitmap (int viewId, Bitmap bitmap)
		{
			Add<ImageView> (viewId, v => v.SetImageBitmap (bitmap));
		}

		public virtual void SetImageViewUri (int viewId, Android.Net.Uri uri)
		{
			Add<ImageView> (viewId, v => v.SetImageURI (uri));
		}

		public virtual void SetViewVisibility (int viewId, ViewStates visibility)
		{
			Add<View> (viewId, v => v.Visibility = visibility);
		}

		public virtual void SetProgressBar (int viewId, int max, int progress, bool indeterminate)
		{
			Add<ProgressBar> (viewId, v => {
				v.Max = max;
				v.Progress = progress;
			});
		}

		public virtual void SetOnClickPendingIntent (int viewId, PendingIntent pendingIntent)
		{
			Add<View> (viewId, v => v.Click += (sender, e) => pendingIntent.Send ());
		}

		// A call by name of a one-argument method of the view ("setBackgroundResource").
		public virtual void SetInt (int viewId, string methodName, int value)
		{
			Add<View> (viewId, v => Call (v, methodName, value));
		}

		public virtual void SetBoolean (int viewId, string methodName, bool value)
		{
			Add<View> (viewId, v => Call (v, methodName, value));
		}

		static void Call (View view, string methodName, object value)
		{
			string name = char.ToUpperInvariant (methodName [0]) + methodName.Substring (1);
			MethodInfo method = view.GetType ().GetMethod (name, new [] { value.GetType () });
			if (method != null) {
				method.Invoke (view, new [] { value });
				return;
			}
			PropertyInfo property = view.GetType ().GetProperty (name.StartsWith ("Set", StringComparison.Ordinal) ? name.Substring (3) : name);
			if (property == null)
				throw new ActionException ("view: " + view.GetType ().Name + " doesn't have method: " + methodName);
			property.SetValue (view, value);
		}

		// The list of a collection widget is filled by the launcher from the intent's RemoteViewsService,
		// and its clicks fill in the template: the launcher's part.
		public virtual void SetRemoteAdapter (int appWidgetId, int viewId, Intent intent)
		{
		}

		public virtual void SetPendingIntentTemplate (int viewId, PendingIntent pendingIntentTemplate)
		{
		}

		public virtual void SetOnClickFillInIntent (int viewId, Intent fillInIntent)
		{
		}

		public virtual void SetEmptyView (int viewId, int emptyViewId)
		{
		}

		[Register ("android/widget/RemoteViews$ActionException", DoNotGenerateAcw=true)]
		public class ActionException : Java.Lang.Exception {

			public ActionException (string message)
				: base (message)
			{
			}
		}
	}
}
