using System;
using System.Collections.Generic;
using Android.OS;
using Android.Widget;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.UI.Presenters;
using Syroza.Selbevio.UI.Views;
using Syroza.Selbevio.UI;
using Selbevio.Android.UI;
using Selbevio.Android.UI.Adapters;
using Selbevio.Android.Util;

namespace Selbevio.Android.Fragments
{
	/// <summary>
	/// Recommendation grid where the group of cards in the current region stays bright and the rest
	/// fade to 0.1 alpha while scrolling.
	/// </summary>
	public class RecommendationFragment : BaseGridModelFragment<RecommendationsListAdapter, Source, GridListItemView>,
                                          IRecommendedView
	{
		float previous_raw_region;
		int previous_first_item;
		int previous_visible_items;

		List<RecommendationRow> list_data;
		ScrollState current_state;

		// we want this intentionally as a field instance that gets initialized
		// so that we can toggle between 4 items and 6 items whenever we want
		// explicitly on scrolling state changing.
		int group_count = 4;

		protected override void CreatePresenters(Bundle savedInstanceState)
		{
			base.CreatePresenters(savedInstanceState);

			AddPresenter(() =>
			{
				var p = new RecommendationsPresenter(this, 0, 8);
				HeaderView.ResetScopeButton();
				return p;
			});
		}

		protected override RecommendationsListAdapter CreateAdapter(Syroza.Selbevio.Data.Models.ListModel<Source> list)
		{
			return new RecommendationsListAdapter(Activity, list);
		}

		public void SetCurrentScope(ScopeAction scope)
		{
		}

		public void SetSection(List<RecommendationRow> list)
		{
			list_data = list;

			// set if the resource does not pick up on switching to and from landscape to portrait
			group_count = Resources.GetInteger(Resource.Integer.recommendations_phone_per_page) * 2;

			// Each row contributes at most group_count cards, so region N covers items
			// N*group_count up to (N+1)*group_count-1.
			SetList(CreateList(list_data, group_count));

			if (list_data != null && list_data.Count > 0)
				HeaderView.Subtitle = list_data[0].GetPhoneHeader();
		}

		#region IRecommendedView implementation
		public void SetRows(System.Collections.Generic.IEnumerable<RecommendationRow> rows)
		{
		}
		#endregion

		public float ClampAlpha(float rawAlpha)
		{
			// Keeps alpha between 0.1 and 1 so faded cards never vanish completely.
			return Math.Min(1.0f, Math.Max(.1f, rawAlpha));
		}


		/// <summary>
		/// True when child i, offset by the first visible position, falls in region's block; with
		/// group_count 8 and region 1 that is positions 8 to 15.
		/// </summary>
		public bool IsSelected(int firstVisibleItem, int region, int i)
		{
			return (i + firstVisibleItem >= (region * group_count) &&
			        i + firstVisibleItem < ((region * group_count) + group_count));
		}

		public override void OnScroll(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount)
		{
			// this fires when changing pages...
			base.OnScroll(view, firstVisibleItem, visibleItemCount, totalItemCount);

			// Dirty exit way too often, especiallly during rotations.
			if (view.GetChildAt(0) == null)
				return;

			// we only want to correct the offset when we're finished scrolling.
			// since it doesn't snap correctly, we need to resize these on stopped
			// scrolling so that we get back a better listview recalc.
			if (list_data != null && current_state == ScrollState.Idle && group_count != Resources.GetInteger(Resource.Integer.recommendations_phone_per_page) * 2)
			{
				// group_count should always square with screen rotation.
				group_count = Resources.GetInteger(Resource.Integer.recommendations_phone_per_page) * 2;
				// Only rebuilt while idle, because replacing the list mid-scroll would reset the
				// position under the finger.
				SetList(CreateList(list_data, group_count));
			}

			var firstVisibleView = view.GetChildAt(0);
			// Pixel offset of the first visible row within its region; group_count / 2 is the
			// number of cards per row.
			float offset = -(firstVisibleItem / (group_count / 2)) * firstVisibleView.Height + firstVisibleView.Top;

			float raw_region;

			// 3 cases here:
			//
			// First page always should render the first recomendation no matter the scroll position
			// Last page always should render the last recommendation no matter the scroll position
			// The rest of the pages should render the middle recommendation (region) unless the user has scrolled past that point

			if (firstVisibleItem == 0 && DeviceHelper.IsTablet)
			{
				// half because we want the piece in the middle of the scroll to determine the selected item
				raw_region = .5f;
			}
			else if ((firstVisibleItem + visibleItemCount) >= totalItemCount && DeviceHelper.IsTablet)
				raw_region = (totalItemCount / group_count) - .5f;
			else
				raw_region = (-offset + View.Height / 4.0f) / (firstVisibleView.Height * 2.0f);

			// Integer part is the region index, the fraction is how far into it the scroll is.
			var region = (int)raw_region;
			// Fraction scaled by 10 across the .95 to 1.05 band around a boundary, e.g. raw 2.98
			// gives about 0.3 and raw 3.02 gives about 0.7, used as a crossfade weight.
			var offset_normalize = (raw_region + .05f - (int)(raw_region + .05f)) * 10;
			// Just below the next region: the following group is the one fading in.
			var snapped_upwards = ((raw_region - region > .95f) && (raw_region - region < 1));
			var snapped_downwards = (raw_region - region < .05f && !(region < 0));

			var previous_region = (int)previous_raw_region;

			// manually calculate the pixel offset to determine which item is selected
			var end_of_previous_region = (previous_raw_region - previous_region > .95f && previous_raw_region - previous_region < 1);
			// Boundaries are also checked on the previous event so a fast jump across one still
			// updates alpha.
			var beginning_of_previous_region = (previous_raw_region - previous_region < .05f && previous_region > 0);

			// the region changed between two scroll events while neither of them was at a region boundary
			var dereferenced_stack = ((previous_raw_region - previous_region < .95f && (raw_region - region) > .05f && (region - previous_region) > 0) ||
                                     (previous_raw_region - previous_region > .05f && raw_region - region < .95f && previous_region - region > 0));

			// SELECTED
			for (int i = 0; i < totalItemCount; i++)
			{
				var v = view.GetChildAt(i);

				if (v == null)
					continue;

				// i is a child index, so it is only meaningful for views currently attached.
				var selected = IsSelected(firstVisibleItem, region, i);
				var is_upcoming = IsSelected(firstVisibleItem, snapped_upwards ? region + 1 : region - 1, i);

				var alpha = .1f;

				if (selected)
				{
					alpha = ClampAlpha(snapped_upwards ? 1.0f - offset_normalize : offset_normalize);

				}
				else if (is_upcoming)
				{
					alpha = ClampAlpha(snapped_upwards ? offset_normalize : 1.0f - offset_normalize);

				}

				// Alpha is only touched near a boundary or on a region jump, to avoid flicker in
				// the middle of a region.
				if (snapped_upwards || snapped_downwards || end_of_previous_region || beginning_of_previous_region || dereferenced_stack)
					v.ChangeAlpha(alpha);

				// This code sets the right header in case we're going slowly and
				// it wants to update
				//
				if (region < list_data.Count)
				{
					HeaderView.Subtitle = list_data[region].GetPhoneHeader();

					// Once the finger lifts, crossfade values are replaced by plain on/off alpha.
					if (current_state == ScrollState.Fling || current_state == ScrollState.Idle)
					{
						v.ChangeAlpha(selected ? 1.0f : .1f);
					}
				}
			}

			if (previous_first_item + previous_visible_items < firstVisibleItem + visibleItemCount)
			{
				// setting alpha for last two views on scroll down
				//
				for (int n = 0; n < (group_count / 2); n++)
				{
					// Rows newly revealed at the bottom are recycled views that may keep an old
					// alpha, so they are set explicitly.
					view.GetChildAt((visibleItemCount - 1) - n).ChangeAlpha(IsSelected(firstVisibleItem, region, visibleItemCount - 1 - n) ? 1.0f : .1f);
				}
			}

			previous_visible_items = visibleItemCount;

			if (previous_first_item > firstVisibleItem)
			{
				// setting alpha for last two views on scroll up
				//
				for (int n = 0; n < (group_count / 2); n++)
				{
					// Top row is set by position 0's selection, treating the whole row as one.
					view.GetChildAt(n).ChangeAlpha(IsSelected(firstVisibleItem, region, 0) ? 1.0f : .1f);
				}
			}

			previous_first_item = firstVisibleItem;
			// Kept for boundary detection on the next scroll event.
			previous_raw_region = raw_region;
		}

		public override void OnScrollStateChanged(AbsListView view, ScrollState state)
		{

			// state codes:
			//
			// Idle (0), TouchScroll (1), Fling (2)
			//
			// set state for use in onscroll.  onscroll is more of a watcher/updater
			// than the scroll listener with respect to the swipe changes.  We still
			// need this to fix the alpha states for a better UX.
			current_state = state;
			// State is stored before the base call so OnScroll sees the new state if the base
			// triggers a scroll pass.
			base.OnScrollStateChanged(view, state);
		}

		// create a list where every recommendation row contributes at most
		// count of its recommendations, in order
		//
		// expects a raw list of List<RecommendationRow> based off SetSection(list)
		public ListModel<Source> CreateList(List<RecommendationRow> data, int count)
		{
			var list = new ListModel<Source>();

			if (data != null)
				foreach (var recommendation in data)
				{
					// Counter resets per row so each row is truncated on its own.
					var j = 0;
					foreach (var item in recommendation.Recommendations)
					{
						// only add selected counts of recommendations
						if (j < count)
							list.Add(item);
						else
							continue;
						j++;
					}
				}

			return list;
		}
	}
}
