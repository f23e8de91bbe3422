/*
 * Same roadblock screen as its base fragment, with only the message replaced by a sign-in prompt.
 */
namespace Selbevio.Android.Fragments {
	public class AutomotiveUnauthedUserRoadblockFragment : AutomotiveRoadblockFragment {

		protected override string Message {
			get { return Vernacular.Catalog.GetString ("Please disconnect and sign into your [product_name] account on your phone. Then reconnect, and start listening."); }
		}
	}
}
