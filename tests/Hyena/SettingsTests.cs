/*
 * Checks which PropertyChanged events Settings raises on reload, set and remove, and that secure
 * values are stored as bytes other than their plain UTF-8 text yet read back intact. A subclass
 * keeps the saved settings in a dictionary.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;

using Syroza.Settings;
using Xunit;

namespace Selbevio.Tests
{
	public class SettingsTests
	{
		class MemorySettings : Settings
		{
			public Dictionary<string, object> Disk = new Dictionary<string, object> ();

			protected override void OnReloadFromDisk (out IDictionary<string, object> settings, out bool isMigration)
			{
				// The copy keeps the settings object from holding the Disk dictionary itself.
				settings = new Dictionary<string, object> (Disk);
				isMigration = false;
			}

			protected override void OnSave ()
			{
				Disk = Snapshot ();
			}
		}

		[Fact]
		public void ChangesRaiseEvents ()
		{
			var settings = new MemorySettings ();
			settings.Disk["kept"] = 1;
			var changes = new List<(string, bool)> ();
			settings.PropertyChanged += (o, e) => {
				var args = (SettingChangedEventArgs)e;
				changes.Add ((args.PropertyName, args.FromCacheInvalidation));
			};

			// Loading raises one change per stored key, here "kept", flagged as coming from cache
			// invalidation.
			settings.InvalidateCache ();
			settings.Set ("name", "value");
			// Removing an absent key raises no event, so three events are expected in all.
			settings.Remove ("missing");
			settings.Remove ("name");

			// The events reach the main thread that a session test may have started.
			SpinWait.SpinUntil (() => changes.Count == 3, 5000);
			Assert.Equal (new [] { ("kept", true), ("name", false), ("name", false) }, changes);
			Assert.Equal (new Dictionary<string, object> { { "kept", 1 } }, settings.Disk);
		}

		[Fact]
		public void SecureValuesAreStoredEncrypted ()
		{
			var settings = new MemorySettings ();
			settings.InvalidateCache ();

			settings.SecureSet ("secret", "pass word");

			// The stored value is a byte array that differs from the plain UTF-8 bytes.
			Assert.NotEqual (System.Text.Encoding.UTF8.GetBytes ("pass word"), settings.Get<byte []> ("secret"));
			Assert.Equal ("pass word", settings.SecureGetString ("secret"));
			Assert.Equal ("fallback", settings.SecureGetString ("other", "fallback"));
		}
	}
}
