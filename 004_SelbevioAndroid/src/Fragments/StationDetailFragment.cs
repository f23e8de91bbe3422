/*
 * Adds a station page on top of the shared catalog fragment, driven by a StationPresenter. Clicks
 * on the header buttons, the tuning slider and its two labels become IStationView events for the
 * presenter, and the presenter pushes state back through the setter methods. Section texts arrive
 * apart from the section list. They are kept in section_texts, which SectionListAdapter shares by
 * reference, so a text shows up whether it was set before or after the list. Several view methods
 * have empty bodies, so those presenter calls change nothing on this screen.
 */
using System;
using System.Collections.Generic;
using Util;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.UI;
using Syroza.Selbevio.UI.Presenters;
using Syroza.Selbevio.UI.Views;
using Selbevio.Android.UI;
using Selbevio.Android.UI.Adapters;

namespace Selbevio.Android.Fragments
{
	/// <summary>
	/// Station page: the catalog header with play, share and favorite, the tuning slider over the
	/// station's presets, then one row per section the presenter lists (about, the artists in the
	/// station, more by its owner...). Tapping the "more by" row opens the owner or artist.
	/// </summary>
	public class StationDetailFragment : BaseCatalogFragment<StationDetailFragment.SectionListAdapter, StationSection, ListItemView>, IStationView, SeekBar.IOnSeekBarChangeListener
	{
		View tune_view;
		SeekBar preset_control;
		TextView preset_min;
		TextView preset_max;
		/// <summary>
		/// Maps each section type to the text shown under its title; a null value or missing key
		/// gives no text. Every SectionListAdapter gets this same instance, so SetSectionText
		/// updates reach it without a rebuild.
		/// </summary>
		readonly Dictionary<StationSectionType, string> section_texts = new Dictionary<StationSectionType, string> ();

		public StationDetailFragment ()
		{
		}

		protected override void CreatePresenters (Bundle savedInstanceState)
		{
			base.CreatePresenters (savedInstanceState);
			// Without arguments, both type and key stay null and are passed to the presenter that
			// way.
			string type = null, key = null;
			if (Arguments != null) {
				type = Arguments.GetString (NavigationManager.EXTRAS_TYPE);
				key = Arguments.GetString (NavigationManager.EXTRAS_KEY);
			}
			AddPresenter (() => new StationPresenter (this, type, key));
		}

		protected override View CreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			// The buttons subscribed below and AdapterView are members of the base fragment, so
			// they are used only after the base view is built.
			var view = base.CreateView (inflater, container, savedInstanceState);
			play_button.Click += OnPlayActivated;
			share_button.Click += OnShareActivated;
			favorite_button.Click += OnFavoriteActivated;

			// The slider row is inflated with a null root because it becomes a list header, not a
			// child of container.
			tune_view = inflater.Inflate (Resource.Layout.station_section_tune_item, null);
			preset_control = tune_view.FindViewById<SeekBar> (Resource.Id.preset_control);
			preset_min = tune_view.FindViewById<TextView> (Resource.Id.preset_min);
			preset_max = tune_view.FindViewById<TextView> (Resource.Id.preset_max);
			preset_control.SetOnSeekBarChangeListener (this);
			preset_min.Click += OnMinimumPresetLabelClick;
			preset_max.Click += OnMaximumPresetLabelClick;
			var list = AdapterView as ListView;
			if (list != null)
				list.AddHeaderView (tune_view, null, false);
			// Clearing drops texts from an earlier view, so a recreated view shows no section text
			// until the presenter sets it again.
			section_texts.Clear ();
			return view;
		}

		protected override void DestroyView ()
		{
			// These lines mirror the subscriptions in CreateView; without them, the next
			// CreateView would add the same handlers again and each event would fire twice.
			play_button.Click -= OnPlayActivated;
			share_button.Click -= OnShareActivated;
			favorite_button.Click -= OnFavoriteActivated;
			// The listener was this fragment; clearing it keeps the slider from calling back after
			// the view is gone.
			preset_control.SetOnSeekBarChangeListener (null);
			preset_min.Click -= OnMinimumPresetLabelClick;
			preset_max.Click -= OnMaximumPresetLabelClick;
			tune_view = null;
			preset_control = null;
			preset_min = preset_max = null;
			base.DestroyView ();
		}

		protected override void adapter_ItemActivated (object sender, int index, int section, StationSection item)
		{
			base.adapter_ItemActivated (sender, index, section, item);
			// Only the ViewProfile ("more by") row raises MoreRowActivated; other rows get just
			// the base handling.
			if (item.Type == StationSectionType.ViewProfile)
				MoreRowActivated.SafeRaise (this);
		}

		void OnPlayActivated (object sender, EventArgs args)
		{
			PlayActivated.SafeRaise (this);
		}

		void OnShareActivated (object sender, EventArgs args)
		{
			ShareActivated.SafeRaise (this);
		}

		void OnFavoriteActivated (object sender, EventArgs args)
		{
			FavoriteActivated.SafeRaise (this);
		}

		void OnMinimumPresetLabelClick (object sender, EventArgs args)
		{
			MinimumPresetLabelActivated.SafeRaise (this);
		}

		void OnMaximumPresetLabelClick (object sender, EventArgs args)
		{
			MaximumPresetLabelActivated.SafeRaise (this);
		}

		/// <summary>
		/// Before SetSectionList creates an adapter, the text is only stored, and it appears once
		/// the list is set.
		/// </summary>
		void SetSectionText (StationSectionType type, string text)
		{
			section_texts [type] = text;
			if (Adapter != null)
				Adapter.NotifyDataSetChanged ();
		}

		#region SeekBar.IOnSeekBarChangeListener

		/// <summary>
		/// Progress during a drag is ignored; see OnStopTrackingTouch.
		/// </summary>
		public void OnProgressChanged (SeekBar seekBar, int progress, bool fromUser)
		{
		}

		public void OnStartTrackingTouch (SeekBar seekBar)
		{
		}

		// The preset is chosen where the user lets go of the slider.
		public void OnStopTrackingTouch (SeekBar seekBar)
		{
			// The slider's progress is the preset index, because SetPresetCount makes the range 0
			// to count - 1.
			var handler = PresetSelected;
			if (handler != null)
				handler (this, new PresetSelectedArgs { Value = seekBar.Progress });
		}

		#endregion

		#region IStationView

		/// <summary>
		/// Maps straight onto the base fragment's State.
		/// </summary>
		public ListViewState StationState {
			get { return State; }
			set { State = value; }
		}

		public event EventHandler RetryActivated;

		public event EventHandler PlayActivated;

		public event EventHandler ShareActivated;

		public event EventHandler FavoriteActivated;

		public event EventHandler<PresetSelectedArgs> PresetSelected;

		public event EventHandler MinimumPresetLabelActivated;

		public event EventHandler MaximumPresetLabelActivated;

		public event EventHandler MoreRowActivated;

		public void SetFavoriteStatus (bool isFavorited)
		{
			// The null check lets the presenter call this while no header button exists.
			if (favorite_button != null)
				favorite_button.SetImageResource (isFavorited ? Resource.Drawable.ic_favorited : Resource.Drawable.ic_favorite);
		}

		public void SetStationErrorText (string primary, bool canRetry)
		{
			SetErrorText (primary, canRetry, false);
		}

		public void SetSectionList (IList<StationSection> sectionList)
		{
			// Each new list gets a new adapter that shares section_texts, so texts stored earlier
			// show at once.
			Adapter = new SectionListAdapter (Activity, sectionList, section_texts);
			State = ListViewState.Loaded;
		}

		public void SetArtistNames (IList<string> artistNames)
		{
			// The names are joined with ", ": ["A", "B"] gives "A, B", and an empty list gives an
			// empty string.
			SetSectionText (StationSectionType.InThisStation, string.Join (", ", artistNames));
		}

		public void SetStationDescriptionText (string descriptionText)
		{
			SetSectionText (StationSectionType.AboutThisStation, descriptionText);
		}

		public void SetMoreByMeta (string prefixText, string userOrArtistName, Uri iconUri)
		{
			// For example, the prefix "More by" and the name "X" give "More by X".
			SetSectionText (StationSectionType.ViewProfile, prefixText + " " + userOrArtistName);
		}

		public void SetShowMoreBy (bool showMoreBy)
		{
			// Only hiding is handled here: true leaves whatever SetMoreByMeta stored, and false
			// clears it to null.
			if (!showMoreBy)
				SetSectionText (StationSectionType.ViewProfile, null);
		}

		public void SetHasArtistNames (bool hasArtistNames)
		{
			// Works like SetShowMoreBy: false clears the artist text, and true keeps it.
			if (!hasArtistNames)
				SetSectionText (StationSectionType.InThisStation, null);
		}

		public void SetShowAttribution (bool showAttribution)
		{
		}

		public void DimArtistNames (int startIndex, int endIndex)
		{
		}

		public void LightAllArtistNames ()
		{
		}

		public void SetPresetCount (int count)
		{
			// A SeekBar runs from 0 to Max, so 5 presets need Max 4 and give positions 0 to 4.
			// Math.Max keeps 0 presets at Max 0 instead of -1.
			preset_control.Max = Math.Max (0, count - 1);
		}

		public void SetHasPresets (bool hasPresets)
		{
			// Gone also removes the header's space in the list, not just its drawing.
			tune_view.Visibility = hasPresets ? ViewStates.Visible : ViewStates.Gone;
		}

		public void SetCurrentPresetIndex (int index)
		{
			// preset_control and the labels are set in CreateView and nulled in DestroyView, so
			// the preset setters expect a live view.
			preset_control.Progress = index;
		}

		public void SetPresetLabels (string minLabel, string maxLabel)
		{
			preset_min.Text = minLabel;
			preset_max.Text = maxLabel;
		}

		public void SetPresetEnabled (int index, bool enabled)
		{
		}

		public void SetPresetMaxEnabled (bool enabled)
		{
			// When disabled, the label no longer takes clicks, so the matching label event is not
			// raised.
			preset_max.Enabled = enabled;
		}

		public void SetPresetMinEnabled (bool enabled)
		{
			preset_min.Enabled = enabled;
		}

		public void SetStationAttributionSourceType (StationAttributionSourceType attributionType)
		{
		}

		public void SetHasStationAttribution (bool hasAttribution)
		{
		}

		public void SetShowCatalogLabels (bool showLabels)
		{
		}

		#endregion

		/// <summary>
		/// One row per station section: its title, and under it the text the presenter gave for
		/// that section, if any.
		/// </summary>
		public class SectionListAdapter : BaseListAdapter<StationSection, ListItemView>
		{
			/// <summary>
			/// Both are held by reference, not copied, so later changes show on the next redraw.
			/// </summary>
			readonly IList<StationSection> sections;
			readonly IDictionary<StationSectionType, string> texts;

			public SectionListAdapter (Context context, IList<StationSection> sections, IDictionary<StationSectionType, string> texts) : base (context)
			{
				this.sections = sections;
				this.texts = texts;
			}

			public override int Count {
				get { return sections.Count; }
			}

			public override StationSection this [int position] {
				get { return sections [position]; }
			}

			protected override ListItemView CreateView (int position, View.IOnClickListener activatedListener, View.IOnClickListener actionActivatedListener)
			{
				return new ListItemView (Context, activatedListener, actionActivatedListener);
			}

			protected override void PopulateView (StationSection model, ListItemView view)
			{
				string text;
				// When the type has no entry, TryGetValue leaves text null, and null is passed to
				// the view as is.
				texts.TryGetValue (model.Type, out text);
				view.SetText (model.Title, text);
			}
		}
	}
}
