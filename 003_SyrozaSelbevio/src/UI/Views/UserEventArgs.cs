/*
 * Carries one User, fixed at construction.
 */
using System;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.UI.Presenters;

namespace Syroza.Selbevio.UI.Views
{
	public class UserEventArgs : EventArgs
	{
		public UserEventArgs (User user)
		{
			User = user;
		}

		public User User { get; private set; }
	}
}
