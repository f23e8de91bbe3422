// Stand-in of the Android support library v4: android.support.v4.app.FragmentActivity. It carries its
// fragments through its own lifecycle and hands back each fragment its activity results.
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Android.Views;

namespace Android.Support.V4.App {

	[Register ("android/support/v4/app/FragmentActivity", DoNotGenerateAcw=true)]
	public class FragmentActivity : Activity {

		FragmentManager fragments;
		readonly List<Fragment> requesting = new List<Fragment> ();

		public FragmentManager SupportFragmentManager {
			get { return fragments ?? (fragments = new FragmentManager (this, null)); }
		}

		protected override void OnStart ()
		{
			base.OnStart ();
			SupportFragmentManager.DispatchState (2);
		}

		protected override void OnResume ()
		{
			base.OnResume ();
			SupportFragmentManager.DispatchState (3);
		}

		protected override void OnPause ()
		{
			base.OnPause ();
			SupportFragmentManager.DispatchState (2);
		}

		protected override void OnStop ()
		{
			base.OnStop ();
			SupportFragmentManager.DispatchState (1);
		}

		protected override void OnDestroy ()
		{
			base.OnDestroy ();
			SupportFragmentManager.DispatchState (0);
		}

		public override void OnConfigurationChanged (Configuration newConfig)
		{
			base.OnConfigurationChanged (newConfig);
			foreach (var fragment in AllFragments (SupportFragmentManager))
				fragment.OnConfigurationChanged (newConfig);
		}

		public override void OnBackPressed ()
		{
			if (!SupportFragmentManager.PopBackStackImmediate ())
				base.OnBackPressed ();
		}

		// The fragments that have an options menu add their items after the activity's.
		public override bool OnCreatePanelMenu (int featureId, IMenu menu)
		{
			bool show = base.OnCreatePanelMenu (featureId, menu);
			// Fragments add their items for every featureId here; the support library asks them
			// only for the options panel.
			foreach (var fragment in AllFragments (SupportFragmentManager)) {
				if (fragment.HasOptionsMenu && fragment.View != null) {
					fragment.OnCreateOptionsMenu (menu, MenuInflater);
					show = true;
				}
			}
			return show;
		}

		public override bool OnPreparePanel (int featureId, Android.Views.View view, IMenu menu)
		{
			bool show = base.OnPreparePanel (featureId, view, menu);
			// As above, fragments prepare their items for every featureId, where the support
			// library does this only for the options panel.
			foreach (var fragment in AllFragments (SupportFragmentManager)) {
				if (fragment.HasOptionsMenu && fragment.View != null) {
					fragment.OnPrepareOptionsMenu (menu);
					show = true;
				}
			}
			return show;
		}

		public override bool OnMenuItemSelected (int featureId, IMenuItem item)
		{
			if (base.OnMenuItemSelected (featureId, item))
				return true;
			// Fragments get the item for any featureId here; the support library hands it to their
			// options handlers only for the options panel.
			foreach (var fragment in AllFragments (SupportFragmentManager))
				if (fragment.HasOptionsMenu && fragment.View != null && fragment.OnOptionsItemSelected (item))
					return true;
			return false;
		}

		public override bool OnContextItemSelected (IMenuItem item)
		{
			if (base.OnContextItemSelected (item))
				return true;
			foreach (var fragment in AllFragments (SupportFragmentManager))
				if (fragment.OnContextItemSelected (item))
					return true;
			return false;
		}

		// The fragment's number (from 1) goes in the upper 16 bits of the request code.
		internal void StartActivityFromFragment (Fragment fragment, Intent intent, int requestCode)
		{
			if (requestCode == -1) {
				StartActivityForResult (intent, -1);
				return;
			}
			if ((requestCode & unchecked ((int) 0xffff0000)) != 0)
				throw new Java.Lang.IllegalArgumentException ("Can only use lower 16 bits for requestCode");
			if (!requesting.Contains (fragment))
				requesting.Add (fragment);
			StartActivityForResult (intent, ((requesting.IndexOf (fragment) + 1) << 16) + (requestCode & 0xffff));
		}

		protected override void OnActivityResult (int requestCode, Result resultCode, Intent data)
		{
			int index = (requestCode >> 16) - 1;
			if (index >= 0 && index < requesting.Count) {
				requesting [index].OnActivityResult (requestCode & 0xffff, (int) resultCode, data);
				return;
			}
			base.OnActivityResult (requestCode, resultCode, data);
		}

		static IEnumerable<Fragment> AllFragments (FragmentManager manager)
		{
			foreach (var fragment in new List<Fragment> (manager.Added)) {
				yield return fragment;
				if (fragment.child_manager != null)
					foreach (var child in AllFragments (fragment.child_manager))
						yield return child;
			}
		}
	}
}
