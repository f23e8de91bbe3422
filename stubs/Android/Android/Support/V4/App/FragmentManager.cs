// Stand-in of the Android support library v4: android.support.v4.app.FragmentManager. It keeps the
// added fragments and the back stack, and holds its fragments at the host's lifecycle state.
// A committed transaction runs on a later turn of the main looper while the host is started, else
// when it starts; a back stack pop runs the pending ones first.
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.Support.V4.App {

	[Register ("android/support/v4/app/FragmentManager", DoNotGenerateAcw=true)]
	public class FragmentManager : Java.Lang.Object {

		public const int PopBackStackInclusive = 1;

		readonly FragmentActivity host;
		readonly Fragment parent;
		internal int state;
		readonly List<Fragment> added = new List<Fragment> ();
		readonly List<FragmentTransaction> back_stack = new List<FragmentTransaction> ();
		readonly List<FragmentTransaction> pending = new List<FragmentTransaction> ();

		internal FragmentManager (FragmentActivity host, Fragment parent)
		{
			this.host = host;
			this.parent = parent;
		}

		// The activity, for a fragment's child manager the one its fragment is attached to.
		internal FragmentActivity Host {
			get { return parent != null ? parent.activity : host; }
		}

		public virtual FragmentTransaction BeginTransaction ()
		{
			return new FragmentTransaction (this);
		}

		public virtual Fragment FindFragmentById (int id)
		{
			for (int i = added.Count - 1; i >= 0; i--)
				if (added [i].container_id == id)
					return added [i];
			return null;
		}

		public virtual Fragment FindFragmentByTag (string tag)
		{
			for (int i = added.Count - 1; i >= 0; i--)
				if (tag != null && added [i].tag == tag)
					return added [i];
			return null;
		}

		public virtual void PopBackStack ()
		{
			PopBackStackImmediate ();
		}

		// Without a name: pops the top entry, or all with PopBackStackInclusive. With one: pops the
		// entries above the last of that name, and that one too with PopBackStackInclusive.
		public virtual void PopBackStack (string name, int flags)
		{
			ExecutePendingTransactions ();
			bool inclusive = (flags & PopBackStackInclusive) != 0;
			int index = back_stack.Count - 1;
			if (name == null && inclusive) {
				index = 0;
			} else if (name != null) {
				index = back_stack.FindLastIndex (t => t.name == name);
				if (index < 0)
					return;
				if (!inclusive)
					index++;
			}
			// As on Android, only the fragments left at the end come up again, not those the pop passes.
			popping = true;
			try {
				while (back_stack.Count > Math.Max (index, 0))
					PopBackStackImmediate ();
			} finally {
				popping = false;
			}
			foreach (var fragment in added.ToArray ())
				fragment.MoveToState (state);
		}

		bool popping;

		internal bool PopBackStackImmediate ()
		{
			ExecutePendingTransactions ();
			if (back_stack.Count == 0)
				return false;
			var transaction = back_stack [back_stack.Count - 1];
			back_stack.RemoveAt (back_stack.Count - 1);
			transaction.Revert ();
			return true;
		}

		// Gives the index the transaction gets on the back stack, or -1.
		internal int Enqueue (FragmentTransaction transaction)
		{
			int index = transaction.AddsToBackStack ? back_stack.Count + pending.FindAll (t => t.AddsToBackStack).Count : -1;
			pending.Add (transaction);
			if (state >= 2)
				new Handler (Looper.MainLooper).Post (() => {
					if (state >= 2)
						ExecutePendingTransactions ();
				});
			return index;
		}

		internal void ExecutePendingTransactions ()
		{
			while (pending.Count > 0) {
				var transaction = pending [0];
				pending.RemoveAt (0);
				transaction.Run ();
				if (transaction.AddsToBackStack)
					back_stack.Add (transaction);
			}
		}

		internal IList<Fragment> Added {
			get { return added; }
		}

		internal void AddFragment (Fragment fragment, int containerId, string tag)
		{
			fragment.manager = this;
			fragment.parent = parent;
			fragment.container_id = containerId;
			if (tag != null)
				fragment.tag = tag;
			fragment.added = true;
			added.Add (fragment);
			if (!popping)
				fragment.MoveToState (state);
		}

		internal void RemoveFragment (Fragment fragment)
		{
			if (!added.Remove (fragment))
				return;
			fragment.MoveToState (0);
			fragment.added = false;
		}

		// A container is looked up in the parent fragment's view, or else in the activity.
		internal ViewGroup FindContainer (int id)
		{
			if (id == 0)
				return null;
			if (parent != null)
				return parent.View == null ? null : parent.View.FindViewById (id) as ViewGroup;
			return host == null ? null : host.FindViewById (id) as ViewGroup;
		}

		internal void DispatchState (int newState)
		{
			state = newState;
			if (state >= 2)
				ExecutePendingTransactions ();
			foreach (var fragment in added.ToArray ())
				fragment.MoveToState (newState);
		}
	}
}
