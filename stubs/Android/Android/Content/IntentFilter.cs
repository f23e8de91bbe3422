// Stand-in of the Android platform: android.content.IntentFilter, the actions a receiver takes.
using System.Collections.Generic;
using Android.Runtime;

namespace Android.Content {

	[Register ("android/content/IntentFilter", DoNotGenerateAcw=true)]
	public class IntentFilter : Java.Lang.Object {

		/// <summary>
		/// Only actions are kept; the platform's filter also holds categories, data schemes and
		/// types.
		/// </summary>
		readonly List<string> actions = new List<string> ();

		public IntentFilter ()
		{
		}

		public IntentFilter (string action)
		{
			AddAction (action);
		}

		public void AddAction (string action)
		{
			if (!actions.Contains (action))
				actions.Add (action);
		}

		public bool HasAction (string action)
		{
			return action != null && actions.Contains (action);
		}
	}
}
