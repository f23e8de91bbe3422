/*
 * When the view reports the tutorial finished, shows the source card; the handler is removed on
 * Dispose.
 */
using System;

using Syroza.Selbevio.UI.Views;

namespace Syroza.Selbevio.UI.Presenters
{
    public class TutorialPresenter : Presenter<ITutorialView>
    {
        public TutorialPresenter (ITutorialView view) : base (view)
        {
            view.TutorialCompleted += view_TutorialCompleted;
        }

        void view_TutorialCompleted (object Sender, EventArgs args)
        {
            View.ShowSourceCard ();
        }

        public override void Dispose ()
        {
            View.TutorialCompleted -= view_TutorialCompleted;

            base.Dispose ();
        }
    }
}
