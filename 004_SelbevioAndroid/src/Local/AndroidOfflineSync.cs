/*
 * Adds a one-time notice and a cleanup step to the sync engine's state changes, for files left by
 * an older app. On the move from Idle to Syncing it shows an informational dialog if migration is
 * still possible. On the move from Stopping to Idle it asks the migration helper to delete any old
 * files that remain.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Hyena;
using Syroza.Selbevio.Local;
using Syroza.Selbevio.Local.Sync;

using Syroza.Selbevio.Localization;
using Syroza.Selbevio.UI;
namespace Selbevio.Android.Local
{
	class AndroidOfflineSync : OfflineSync
	{
		const string TAG = "AndroidOfflineStore";
		
		/// <summary>
		/// Kept per instance, so the dialog appears at most once for each AndroidOfflineSync,
		/// however many syncs it starts.
		/// </summary>
		private bool seen_migration_dialog = false;
		
		public AndroidOfflineSync (IOfflineAudio audio) : base (audio)
		{
			
		}
		
		protected override void OnSyncEngineStateChanged (SyncState oldstate, SyncState newstate)
		{
			base.OnSyncEngineStateChanged (oldstate, newstate);
			if (oldstate == SyncState.Idle && newstate == SyncState.Syncing)
			{
				if (OldAppFileMigrationHelper.Instance.CanMigrate() && !seen_migration_dialog)
				{
					seen_migration_dialog = true;
		            string title = Vernacular.Catalog.GetString("Updating Synced Music", null);
		            string message = Vernacular.Catalog.GetString("The music will not be re-synced, but is being converted to a new format. Text-only information will be re-synced.", null);
		            var buttons = new Dictionary<DialogButtonType, DialogButtonAttributes> {
		                {
		                    DialogButtonType.Positive,
		                    new DialogButtonAttributes {
		                        Title = SelbevioCatalog.Ok
		                    }
		                }
		            };
		            // The only button is a positive one with no handler, so the dialog just
		            // informs and the sync carries on regardless.
		            DialogManager.Show(title, message, buttons, true);
				}
			}
			else if (oldstate == SyncState.Stopping && newstate == SyncState.Idle)
			{
				Hyena.Log.Info(TAG, "Finished syncing.");
				// Delete old files from the old app, if they haven't already been deleted
				OldAppFileMigrationHelper.Instance.CleanUpOldFiles();
			}
		}
	}
}
