/*
 * Event arguments for player-screen controls: bass boost and virtualizer strength, the equalizer
 * switch and its band levels, collection navigation and keyed item selection. The audio-effect
 * types have empty constructors and settable properties, so they are filled in after construction.
 * The other types take their value in the constructor.
 */
using System;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.UI.Presenters;
using Android.Media.Audiofx;
using Syroza;

namespace Syroza.Selbevio.UI.Views
{
	public class BassBoostStrengthChangedArgs : EventArgs
	{
		public BassBoostStrengthChangedArgs()
		{
		}

		public int Strength { get; set; }
	}

	public class VirtualizerStrengthChangedArgs : EventArgs
	{
		public VirtualizerStrengthChangedArgs()
		{
		}

		public int Strength { get; set; }
	}

	public class CollectionNavigationEventArgs : EventArgs
	{
		public CollectionNavigationEventArgs (AutomotiveCollectionPresenter.CollectionType type)
		{
			NavigationType = type;
		}

		public AutomotiveCollectionPresenter.CollectionType NavigationType { get; private set; }
	}

	public class EqualizerEnabledArgs : EventArgs
	{
		public EqualizerEnabledArgs ()
		{
		}

		public bool Enabled { get; set; }
	}

	public class BandLevelChangedArgs : EventArgs
	{
		public BandLevelChangedArgs ()
		{
		}

		/// <summary>
		/// Holds one level per band, and nothing here checks the count or the range.
		/// </summary>
		public int[] BandLevels { get; set; }
	}
		
	public class KeyedListItemEventArgs : EventArgs
	{
		/// <summary>
		/// A public field that can be replaced after construction.
		/// </summary>
		public KeyedListItem Item;
		public KeyedListItemEventArgs (KeyedListItem key)
		{
			Item = key;
		}
	}
}
