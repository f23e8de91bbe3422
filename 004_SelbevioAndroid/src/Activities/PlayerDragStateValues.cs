using System;
using Android.Support.V4.Widget;

namespace Selbevio.Android.Activities
{
	/// <summary>
	/// The bits of <see cref="Selbevio.Android.UI.PlayerSlider.PlayerDragState"/> (the ViewDragHelper
	/// state): the slider collapses while it settles.
	/// </summary>
	[Flags]
	public enum PlayerDragStateValues
	{
		Collapsing = ViewDragHelper.StateSettling
	}
}
