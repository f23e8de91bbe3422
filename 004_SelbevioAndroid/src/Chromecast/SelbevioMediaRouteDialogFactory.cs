/*
 * Supplies the media route dialogs used when casting, swapping in a controller dialog fragment
 * whose dialog has volume control turned off. The Default property creates one shared factory on
 * first read, and each OnCreateControllerDialogFragment call returns a new fragment that builds
 * its dialog through the base class and then disables volume.
 */
using Android.Content;
using Android.OS;
using Android.Support.V7.App;

namespace Selbevio.Android.Chromecast
{
    public class SelbevioMediaRouteDialogFactory : MediaRouteDialogFactory
	{
        private static SelbevioMediaRouteDialogFactory instance;

        public SelbevioMediaRouteDialogFactory ()
		{
		}

        public static SelbevioMediaRouteDialogFactory Default
        {
            get
            {
                // The first read finds the field null and creates the instance; later reads return
                // the same stored object.
                var randomInstance = instance;
                if (randomInstance == null)
                {
                    randomInstance = new SelbevioMediaRouteDialogFactory();
                }
                instance = randomInstance;
                return randomInstance;
            }
        }

        public override MediaRouteControllerDialogFragment OnCreateControllerDialogFragment()
        {
            return new SelbevioMediaRouteControllerDialogFragment();
        }
    }

    public class SelbevioMediaRouteControllerDialogFragment : MediaRouteControllerDialogFragment
    {

        public SelbevioMediaRouteControllerDialogFragment ()
		{
		}

        public override MediaRouteControllerDialog OnCreateControllerDialog(Context context, Bundle bundle)
        {
            var dialog = base.OnCreateControllerDialog(context, bundle);
            // Set on the dialog the base class returned, before it is handed back to be shown.
            dialog.VolumeControlEnabled = false;

            return dialog;
        }
	}
}
