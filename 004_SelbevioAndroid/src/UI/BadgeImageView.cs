/*
 * Draws an image view that shows a status badge. SetBadgeState maps each SourceBadgeState to a
 * drawable or hides the view, and changing the drawable plays a short shrink-and-restore bounce.
 * The bounce is skipped on the first image and limited to once a second. The Loading state spins
 * through a view animation instead.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;

using State = Syroza.Selbevio.UI.SourceBadgeState;
using Android.Runtime;

namespace Selbevio.Android.UI
{
	public class BadgeImageView : ImageView
	{
		/// <summary>
		/// Shared by all instances; a tension of 5 gives a strong pull back before the overshoot.
		/// </summary>
		static readonly AnticipateOvershootInterpolator aoi = new AnticipateOvershootInterpolator(5.0f);

		protected State current_state;
		/// <summary>
		/// The last drawable id applied, so setting the same id again neither reloads the image nor
		/// bounces.
		/// </summary>
		int last_resource;
		/// <summary>
		/// Starts true so the first image a view receives does not bounce; ResetBadgeAnimationState
		/// re-arms this.
		/// </summary>
		bool skip_animation = true;
		DateTime last_bounce_animation = DateTime.MinValue;

		public BadgeImageView (Context context) : base (context) {}
		public BadgeImageView (Context context, IAttributeSet attrs) : base (context, attrs) {}
		public BadgeImageView (Context context, IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle) {}
		protected BadgeImageView (System.IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer) {}

		/// <summary>
		/// Layout requests from this view are swallowed, so changing the badge image never triggers
		/// a relayout of the hierarchy.
		/// </summary>
		public override void RequestLayout ()
		{
		}

		public override void SetImageResource (int resId)
		{
			if (last_resource != resId) {
				base.SetImageResource (resId);
				last_resource = resId;

				// Clearing the image with id 0 never animates.
				if (resId != 0)
					TryBounceAnimate ();
			}
		}

		void TryBounceAnimate ()
		{
			// The bounce relies on ViewPropertyAnimator.WithEndAction, which needs Jelly Bean (API
			// 16) or later.
			if (!Android.Util.DeviceHelper.IsJellyBeanOrHigher)
				return;

			if (skip_animation) {
				skip_animation = false;
				return;
			}

			// The timestamp is set to the end of the second step, so a bounce that finishes at
			// time T blocks new bounces until T plus 1 s.
			if (DateTime.Now - last_bounce_animation < TimeSpan.FromSeconds (1))
				return;

			// Scales down by 0.25 over 100 ms and then back up by 0.25 over 100 ms, returning to
			// the starting scale.
			Animate ().ScaleXBy (-0.25f).ScaleYBy (-0.25f)
				.SetInterpolator (aoi).SetDuration (100)
				.WithEndAction (new Java.Lang.Runnable (() => {
					Animate().ScaleXBy (0.25f).ScaleYBy (0.25f)
						.SetInterpolator (aoi).SetDuration (100);

					last_bounce_animation = DateTime.Now + TimeSpan.FromMilliseconds (100);
				}));
		}

		public virtual void ResetBadgeAnimationState ()
		{
			skip_animation = true;
		}

		public virtual void SetBadgeState (State state)
		{
			current_state = state;
			if (state == State.None)
			{
				// Resetting to 0 clears last_resource, so the next visible state always counts as
				// a change. Clearing skip_animation makes that reappearance bounce.
				SetImageResource (0);
				skip_animation = false;
				Visibility = ViewStates.Invisible;
			}
			else
			{
				// Any running spin is stopped when leaving Loading. Loading itself leaves a
				// running spin alone, so repeated Loading calls do not restart it.
				if (state != State.Loading && Animation != null)
					ClearAnimation ();

				switch (state)
				{
				case State.RadioSeedAdd:
					SetImageResource (Resource.Drawable.track_list_item_radio_add);
					break;
				case State.SourceUnavailable:
					SetImageResource (Resource.Drawable.icon_synced);
					break;
				case State.Loading:
					// The spin starts only when no animation is attached.
					if (Animation == null)
					{
						SetImageResource (Resource.Drawable.icon_synced);
						StartAnimation (global::Android.Views.Animations.AnimationUtils.LoadAnimation (base.Context, Resource.Animation.badge_update_loading));
					}
					break;
				case State.AnonymousPlaylist:
					SetImageResource (Resource.Drawable.playlist_icon_temp);
					break;
				case State.Following:
					SetImageResource (Resource.Drawable.checkmark_white);
					break;
				}

				// A state with no case here keeps the previous image but is still made visible.
				Visibility = ViewStates.Visible;
			}
		}

		public State GetCurrentState ()
		{
			return current_state;
		}
	}
}
