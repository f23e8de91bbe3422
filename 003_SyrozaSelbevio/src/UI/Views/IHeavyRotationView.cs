/*
 * Adds to a header-bearing ObjectModel list a banner set by title, body and action text, with
 * dismiss and find-people events.
 */
using System;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;

namespace Syroza.Selbevio.UI.Views
{
	public interface IHeavyRotationView : IListModelView<ObjectModel>, IContextMenuView, IHeaderedView
	{
		event EventHandler DismissBannerActivated;
		event EventHandler FindPeopleActivated;

		void SetBannerText(string title, string body, string action);

		void SetBannerVisible(bool visible);
	}
}
