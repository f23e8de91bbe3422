/*
 * Binds the two effect seek bars to an AudioFxSettingsPresenter in both directions. The
 * presenter's strength setters move the bars, and a drag by the user comes back through
 * OnProgressChanged as the matching strength event. The presenter is queued in CreatePresenters,
 * and BaseFragment builds it only after CreateView has found the views, so its first setter calls
 * land on live widgets. The visibility and strength setters use those widgets directly.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using Syroza.Selbevio.UI.Presenters;
using Syroza.Selbevio.UI.Views;

namespace Selbevio.Android.Fragments
{
	/// <summary>
	/// Audio effects screen: a bass boost and a virtualizer strength slider, each hidden when the
	/// player offers no such effect. A strength the user drags to is reported to the presenter.
	/// </summary>
	public class AudioFxSettingsFragment : BaseFragment, IAudioFxSettingsView, SeekBar.IOnSeekBarChangeListener
	{
		View bass_boost;
		SeekBar bass_boost_seekbar;
		View virtualizer;
		SeekBar virtualizer_seekbar;

		public AudioFxSettingsFragment ()
		{
		}

		protected override void CreatePresenters (Bundle savedInstanceState)
		{
			base.CreatePresenters (savedInstanceState);
			AddPresenter (() => new AudioFxSettingsPresenter (this));
		}

		protected override View CreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = inflater.Inflate (Resource.Layout.audio_effects, container, false);
			bass_boost = view.FindViewById (Resource.Id.bass_boost);
			bass_boost_seekbar = view.FindViewById<SeekBar> (Resource.Id.bass_boost_seekbar);
			virtualizer = view.FindViewById (Resource.Id.virtualizer);
			virtualizer_seekbar = view.FindViewById<SeekBar> (Resource.Id.virtualizer_seekbar);
			// One listener serves both bars, and OnProgressChanged tells them apart by reference.
			bass_boost_seekbar.SetOnSeekBarChangeListener (this);
			virtualizer_seekbar.SetOnSeekBarChangeListener (this);
			return view;
		}

		protected override void DestroyView ()
		{
			// The listeners are detached before the fields are cleared. BaseFragment disposes the
			// presenter before it calls DestroyView.
			bass_boost_seekbar.SetOnSeekBarChangeListener (null);
			virtualizer_seekbar.SetOnSeekBarChangeListener (null);
			bass_boost = bass_boost_seekbar = null;
			virtualizer = virtualizer_seekbar = null;
		}

		public bool BassBoostVisible {
			set { bass_boost.Visibility = value ? ViewStates.Visible : ViewStates.Gone; }
		}

		public bool VirtualizerVisible {
			set { virtualizer.Visibility = value ? ViewStates.Visible : ViewStates.Gone; }
		}

		public int BassBoostStrength {
			set { bass_boost_seekbar.Progress = value; }
		}

		public int VirtualizerStrength {
			set { virtualizer_seekbar.Progress = value; }
		}

		public event EventHandler<BassBoostStrengthChangedArgs> BassBoostStrengthChanged;

		public event EventHandler<VirtualizerStrengthChangedArgs> VirtualizerStrengthChanged;

		public void OnProgressChanged (SeekBar seekBar, int progress, bool fromUser)
		{
			// Setting Progress through BassBoostStrength or VirtualizerStrength also calls this
			// method, with fromUser false. Returning here keeps the presenter's own values from
			// being reported back to it as changes.
			if (!fromUser)
				return;

			if (seekBar == bass_boost_seekbar) {
				var handler = BassBoostStrengthChanged;
				if (handler != null)
					handler (this, new BassBoostStrengthChangedArgs { Strength = progress });
			} else if (seekBar == virtualizer_seekbar) {
				var handler = VirtualizerStrengthChanged;
				if (handler != null)
					handler (this, new VirtualizerStrengthChangedArgs { Strength = progress });
			}
		}

		public void OnStartTrackingTouch (SeekBar seekBar)
		{
		}

		public void OnStopTrackingTouch (SeekBar seekBar)
		{
		}
	}
}
