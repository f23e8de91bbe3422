// Stand-in of the Android support library v4: android.support.v4.app.FragmentTransaction. It records
// its operations; Commit hands it to its manager, which runs it, and a back stack pop undoes it.
// Animations and transitions are not played.
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Android.Support.V4.App {

	[Register ("android/support/v4/app/FragmentTransaction", DoNotGenerateAcw=true)]
	public class FragmentTransaction : Java.Lang.Object {

		public const int TransitFragmentOpen = 4097;
		public const int TransitFragmentFade = 4099;

		enum Command { Add, Replace, Remove }

		class Op {
			public Command Command;
			public Fragment Fragment;
			public int ContainerId;
			public string Tag;
			public List<Fragment> Removed = new List<Fragment> ();
		}

		readonly FragmentManager manager;
		readonly List<Op> ops = new List<Op> ();
		internal string name;
		bool add_to_back_stack, committed;

		internal FragmentTransaction (FragmentManager manager)
		{
			this.manager = manager;
		}

		/// <summary>
		/// Unlike the support library, which throws IllegalStateException when a fragment that
		/// already has another tag or container id is given a new one, this stub records the
		/// operation without checking.
		/// </summary>
		FragmentTransaction AddOp (Command command, int containerId, Fragment fragment, string tag)
		{
			ops.Add (new Op { Command = command, ContainerId = containerId, Fragment = fragment, Tag = tag });
			return this;
		}

		public virtual FragmentTransaction Add (int containerViewId, Fragment fragment, string tag)
		{
			return AddOp (Command.Add, containerViewId, fragment, tag);
		}

		internal FragmentTransaction Add (Fragment fragment, string tag)
		{
			return AddOp (Command.Add, 0, fragment, tag);
		}

		/// <summary>
		/// Both Replace overloads accept a containerViewId of zero here; the support library throws
		/// IllegalArgumentException for it.
		/// </summary>
		public virtual FragmentTransaction Replace (int containerViewId, Fragment fragment)
		{
			return AddOp (Command.Replace, containerViewId, fragment, null);
		}

		public virtual FragmentTransaction Replace (int containerViewId, Fragment fragment, string tag)
		{
			return AddOp (Command.Replace, containerViewId, fragment, tag);
		}

		public virtual FragmentTransaction Remove (Fragment fragment)
		{
			return AddOp (Command.Remove, 0, fragment, null);
		}

		public virtual FragmentTransaction AddToBackStack (string name)
		{
			add_to_back_stack = true;
			this.name = name;
			return this;
		}

		public virtual FragmentTransaction SetCustomAnimations (int enter, int exit, int popEnter, int popExit)
		{
			return this;
		}

		public virtual FragmentTransaction SetTransition (int transit)
		{
			return this;
		}

		public virtual int Commit ()
		{
			if (committed)
				throw new Java.Lang.IllegalStateException ("commit already called");
			committed = true;
			return manager.Enqueue (this);
		}

		// The stand-in keeps no saved state, so there is no state to lose.
		public virtual int CommitAllowingStateLoss ()
		{
			return Commit ();
		}

		internal bool AddsToBackStack {
			get { return add_to_back_stack; }
		}

		internal void Run ()
		{
			foreach (var op in ops) {
				if (op.Command == Command.Remove) {
					if (manager.Added.Contains (op.Fragment))
						op.Removed.Add (op.Fragment);
					manager.RemoveFragment (op.Fragment);
					continue;
				}
				if (op.Command == Command.Replace) {
					foreach (var old in new List<Fragment> (manager.Added)) {
						if (old.container_id == op.ContainerId && old != op.Fragment) {
							op.Removed.Add (old);
							manager.RemoveFragment (old);
						}
					}
				}
				manager.AddFragment (op.Fragment, op.ContainerId, op.Tag);
			}
		}

		// Undoes the operations, last first: added fragments go, removed ones come back.
		internal void Revert ()
		{
			for (int i = ops.Count - 1; i >= 0; i--) {
				var op = ops [i];
				if (op.Command != Command.Remove)
					manager.RemoveFragment (op.Fragment);
				foreach (var old in op.Removed)
					manager.AddFragment (old, old.container_id, old.tag);
			}
		}
	}
}
