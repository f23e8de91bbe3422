/*
 * Toggles whether the current user follows another user. Execute picks Unfollow when
 * user.CanUnfollow is true and Follow otherwise, and each web-service callback updates
 * CanUnfollow, the current user's FollowingCount and the command callback from the result.
 */
using System;

using Syroza.Selbevio.Data;
using Syroza.Selbevio.Net;

namespace Syroza.Selbevio.Commands
{
    public class FollowCommand : BaseCommand
    {
        public FollowCommand (User user, Action<bool> callback = null)
				: base (callback)
		{
			this.user = user;
		}
		
		public override void Execute ()
		{
			if(user == null) {
				return;
			}
			
			if(user.CanUnfollow) {
				Unfollow(user);
			} else {
				Follow(user);
			}
		}
		
		private void Follow(User user)
		{
			SelbevioServices.WebService.AddFriend(delegate(SelbevioResult<bool> result) {
				// A null result counts as failure, so a failed follow leaves CanUnfollow false.
				var success = result != null && result.Result;
				user.CanUnfollow = success;
				
				if(success) {
					if(Session.CurrentUser != null) {
						Session.CurrentUser.FollowingCount++;
					}
					// The follow metric is sent only on success, and only for follows.
					Session.Metrics.UserFollowed();
				}

				if(CommandCallback != null) {
					CommandCallback(success);
				}
			}, user);
		}
		
		private void Unfollow(User user)
		{
			SelbevioServices.WebService.RemoveFriend(delegate(SelbevioResult<bool> result) {
				var success = result != null && result.Result;
				// A failed unfollow sets CanUnfollow back to true, so the next Execute tries to
				// unfollow again.
				user.CanUnfollow = !success;

				if(success && Session.CurrentUser != null) {
					Session.CurrentUser.FollowingCount--;
				}
				
				if(CommandCallback != null) {
					CommandCallback(success);
				}
			}, user);
		}
		
		private User user;
    }
}
