// Stand-in of the Android platform: android.content.Intent, an action, data, flags, a target
// component and a bundle of extras.
using System;
using Android.OS;
using Android.Runtime;

namespace Android.Content {

	[Register ("android/content/Intent", DoNotGenerateAcw=true)]
	public class Intent : Java.Lang.Object {

		public const string ActionGetContent = "android.intent.action.GET_CONTENT";
		public const string ActionMain = "android.intent.action.MAIN";
		public const string ActionMediaButton = "android.intent.action.MEDIA_BUTTON";
		public const string ActionSearch = "android.intent.action.SEARCH";
		public const string ActionSend = "android.intent.action.SEND";
		public const string ActionView = "android.intent.action.VIEW";
		public const string CategoryLauncher = "android.intent.category.LAUNCHER";
		public const string ActionChooser = "android.intent.action.CHOOSER";
		public const string ExtraIntent = "android.intent.extra.INTENT";
		public const string ExtraKeyEvent = "android.intent.extra.KEY_EVENT";
		public const string ExtraSubject = "android.intent.extra.SUBJECT";
		public const string ExtraText = "android.intent.extra.TEXT";
		public const string ExtraTitle = "android.intent.extra.TITLE";

		Bundle extras;

		public Intent ()
		{
		}

		public Intent (string action)
		{
			Action = action;
		}

		public Intent (string action, Android.Net.Uri uri)
		{
			Action = action;
			Data = uri;
		}

		public Intent (Context packageContext, System.Type type)
		{
			SetClass (packageContext, type);
		}

		public Intent (Intent o)
		{
			Action = o.Action;
			Data = o.Data;
			Type = o.Type;
			Flags = o.Flags;
			Component = o.Component;
			if (o.extras != null)
				extras = new Bundle (o.extras);
		}

		// As another process gets it (see Android.OS.ProcessChannel).
		internal Intent (string action, Android.Net.Uri data, string type, ActivityFlags flags, ComponentName component, Bundle extras)
		{
			Action = action;
			Data = data;
			Type = type;
			Flags = flags;
			Component = component;
			this.extras = extras;
		}

		public virtual string Action { get; private set; }
		public virtual Android.Net.Uri Data { get; private set; }
		public virtual string Type { get; private set; }
		public virtual ActivityFlags Flags { get; private set; }
		public virtual ComponentName Component { get; private set; }

		// A copy, as on a device; null while the intent has no extras.
		public virtual Bundle Extras {
			get { return extras == null ? null : new Bundle (extras); }
		}

		public static Intent CreateChooser (Intent target, string title)
		{
			var chooser = new Intent (ActionChooser);
			chooser.Extra.Put (ExtraIntent, target);
			if (title != null)
				chooser.Extra.PutString (ExtraTitle, title);
			return chooser;
		}

		internal Bundle Extra {
			get { return extras ?? (extras = new Bundle ()); }
		}

		public virtual Intent AddFlags (ActivityFlags flags)
		{
			Flags |= flags;
			return this;
		}

		public virtual Intent SetFlags (ActivityFlags flags)
		{
			Flags = flags;
			return this;
		}

		public virtual Intent SetAction (string action)
		{
			Action = action;
			return this;
		}

		public Intent SetClass (Context packageContext, System.Type type)
		{
			return SetComponent (new ComponentName (packageContext, Java.Lang.Class.FromType (type)));
		}

		public virtual Intent SetComponent (ComponentName component)
		{
			Component = component;
			return this;
		}

		// As on a device, setting the data clears the type and setting the type clears the data.
		public virtual Intent SetData (Android.Net.Uri data)
		{
			Data = data;
			Type = null;
			return this;
		}

		public virtual Intent SetType (string type)
		{
			Type = type;
			Data = null;
			return this;
		}

		public virtual bool HasExtra (string name)
		{
			return extras != null && extras.ContainsKey (name);
		}

		public virtual bool GetBooleanExtra (string name, bool defaultValue)
		{
			return extras == null ? defaultValue : extras.GetBoolean (name, defaultValue);
		}

		public virtual int GetIntExtra (string name, int defaultValue)
		{
			return extras == null ? defaultValue : extras.GetInt (name, defaultValue);
		}

		public virtual string GetStringExtra (string name)
		{
			return extras == null ? null : extras.GetString (name);
		}

		// Adds the bundle's values to the extras.
		public virtual Intent PutExtras (Bundle extras)
		{
			foreach (var key in extras.KeySet ())
				Extra.Put (key, extras.GetValue (key));
			return this;
		}

		public virtual Intent PutExtra (string name, Bundle value)
		{
			Extra.PutBundle (name, value);
			return this;
		}

		public virtual Intent PutExtra (string name, bool value)
		{
			Extra.PutBoolean (name, value);
			return this;
		}

		public virtual Intent PutExtra (string name, double value)
		{
			Extra.PutDouble (name, value);
			return this;
		}

		public virtual Intent PutExtra (string name, int value)
		{
			Extra.PutInt (name, value);
			return this;
		}

		public virtual Intent PutExtra (string name, int[] value)
		{
			Extra.PutIntArray (name, value);
			return this;
		}

		public virtual Intent PutExtra (string name, string value)
		{
			Extra.PutString (name, value);
			return this;
		}

		public override string ToString ()
		{
			// The platform's text also shows the type, categories, flags and whether extras are
			// set; this one shows only the action, data and component.
			return "Intent { act=" + Action + (Data != null ? " dat=" + Data : "") + (Component != null ? " cmp=" + Component.FlattenToString () : "") + " }";
		}
	}
}
