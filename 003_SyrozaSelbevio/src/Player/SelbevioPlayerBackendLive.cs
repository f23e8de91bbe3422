/*
 * Keeps one static IPlaybackControl that any caller can read or replace; the protected constructor
 * lets only subclasses create instances.
 */
namespace Syroza.Selbevio.Player {
    public class SelbevioPlayerBackendLive {
		private static IPlaybackControl instance;

		protected SelbevioPlayerBackendLive () {}

		public static IPlaybackControl Instance {
			get { return instance; } 
			set { instance = value; }
		}
	}
}
