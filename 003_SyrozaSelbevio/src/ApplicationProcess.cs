/*
 * Defines an abstract base for a running process that reports its name and memory figures, and
 * constants naming the main and audio processes; each constructed instance replaces the static
 * Current.
 */
namespace Syroza.Selbevio
{
	public abstract class ApplicationProcess
	{
		const string TAG = "ApplicationProcess";

		protected ApplicationProcess ()
		{
			Current = this;
		}

		public static ApplicationProcess Current {
			get; private set;
		}

		public abstract string ProcessName { get; }

		public abstract long CurrentMemoryUsage { get; }
		public abstract long MemoryUsageLimit { get; }

		public abstract long DeviceTotalMemory { get; }

		protected void Initialize ()
		{
			Hyena.Log.Info (TAG, "Created '{0}' process", ProcessName);
		}
	}

	public class ApplicationProcessNames
	{
		public const string Main = "main";
		public const string Audio = "audio";
	}
}
