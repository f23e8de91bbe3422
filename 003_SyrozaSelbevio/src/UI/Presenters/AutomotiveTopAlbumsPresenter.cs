/*
 * Reuses the personal top-albums presenter unchanged, except that it reports scroll loading as
 * unsupported.
 */
using Syroza.Selbevio.UI.Views;

namespace Syroza.Selbevio.UI.Presenters
{
    public class AutomotiveTopAlbumsPresenter : PersonalTopAlbumsPresenter
    {
        /// <summary>
        /// The count defaults to 10 and is passed unchanged to the base presenter.
        /// </summary>
        public AutomotiveTopAlbumsPresenter(ITopAlbumsView view, int count = 10)
            : base(view, count)
        {
        }

        protected override bool SupportsScrollLoad
        {
            get { return false; }
        }
    }
}
