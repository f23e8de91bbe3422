// Stand-in of the Android platform: android.widget.RemoteViews, a layout and the changes to make to its
// views, for a notification or a home-screen widget: Apply inflates the layout and makes the changes, as
// the process that shows them does. The calls are kept too, for a parcel to another process.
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
		// Each call made, its method's name and then its arguments: what another process gets.
		internal readonly List<object[]> Calls = new List<object[]> ();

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

		void Record (string method, params object[] args)
		{
			var call = new object [args.Length + 1];
			call [0] = method;
			args.CopyTo (call, 1);
			Calls.Add (call);
		}

		// Adds the changes of views sent as a partial update to these, the views last sent in full.
		internal void Merge (RemoteViews partial)
		{
			actions.AddRange (partial.actions);
			Calls.AddRange (partial.Calls);
		}

		// Makes again, in another process, a call made on the views (see Android.OS.ProcessChannel).
		internal void Replay (string method, object[] args)
		{
			foreach (MethodInfo m in typeof (RemoteViews).GetMethods ()) {
				ParameterInfo[] parameters = m.GetParameters ();
				if (m.Name != method || parameters.Length != args.Length)
					continue;
				var values = new object [args.Length];
				int i;
				for (i = 0; i < args.Length; i++) {
					Type type = parameters [i].ParameterType;
					if (args [i] == null || type.IsInstanceOfType (args [i]))
						values [i] = args [i];
					else if (type.IsEnum && args [i] is int)
						values [i] = Enum.ToObject (type, args [i]);
					else
						break;
				}
				if (i == args.Length) {
					m.Invoke (this, values);
					return;
				}
			}
		}

		void Add<T> (int viewId, Action<T> action)
			where T : View
		{
			actions.Add (root => action (root.FindViewById<T> (viewId)));
		}

		public void SetTextViewText (int viewId, string text)
		{
			Record ("SetTextViewText", viewId, text);
			Add<TextView> (viewId, v => v.Text = text);
		}

		public virtual void SetTextViewText (int viewId, Java.Lang.ICharSequence text)
		{
			Record ("SetTextViewText", viewId, text);
			Add<TextView> (viewId, v => v.TextFormatted = text);
		}

		public virtual void SetImageViewResource (int viewId, int srcId)
		{
			Record ("SetImageViewResource", viewId, srcId);
			Add<ImageView> (viewId, v => v.SetImageResource (srcId));
		}

		public virtual void SetImageViewBitmap (int viewId, Bitmap bitmap)
		{
			Record ("SetImageViewBitmap", viewId, bitmap);
			Add<ImageView> (viewId, v => v.SetImageBitmap (bitmap));
		}

		public virtual void SetImageViewUri (int viewId, Android.Net.Uri uri)
		{
			Record ("SetImageViewUri", viewId, uri);
			Add<ImageView> (viewId, v => v.SetImageURI (uri));
		}

		public virtual void SetViewVisibility (int viewId, ViewStates visibility)
		{
			Record ("SetViewVisibility", viewId, visibility);
			Add<View> (viewId, v => v.Visibility = visibility);
		}

		public virtual void SetProgressBar (int viewId, int max, int progress, bool indeterminate)
		{
			Record ("SetProgressBar", viewId, max, progress, indeterminate);
			Add<ProgressBar> (viewId, v => {
				v.Max = max;
				v.Progress = progress;
			});
		}

		public virtual void SetOnClickPendingIntent (int viewId, PendingIntent pendingIntent)
		{
			Record ("SetOnClickPendingIntent", viewId, pendingIntent);
			Add<View> (viewId, v => v.Click += (sender, e) => pendingIntent.Send ());
		}

		// A call by name of a one-argument method of the view ("setBackgroundResource").
		public virtual void SetInt (int viewId, string methodName, int value)
		{
			Record ("SetInt", viewId, methodName, value);
			Add<View> (viewId, v => Call (v, methodName, value));
		}

		public virtual void SetBoolean (int viewId, string methodName, bool value)
		{
			Record ("SetBoolean", viewId, methodName, value);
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
			Record ("SetRemoteAdapter", appWidgetId, viewId, intent);
		}

		public virtual void SetPendingIntentTemplate (int viewId, PendingIntent pendingIntentTemplate)
		{
			Record ("SetPendingIntentTemplate", viewId, pendingIntentTemplate);
		}

		public virtual void SetOnClickFillInIntent (int viewId, Intent fillInIntent)
		{
			Record ("SetOnClickFillInIntent", viewId, fillInIntent);
		}

		public virtual void SetEmptyView (int viewId, int emptyViewId)
		{
			Record ("SetEmptyView", viewId, emptyViewId);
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
