/*
 * Exercises UI-layer rules against the shared core test session: which views navigation lets
 * through offline or on free radio, expiry of persisted navigation, the download-to-mobile
 * command's upgrade and success paths, presenters opened with nobody signed in, and the
 * translation catalog. The constructor starts the session and routes the static navigation and
 * dialog managers to recording doubles, so tests assert on the view types reached and the
 * notification texts shown. Dispose resets the current user, the free-radio override and persisted
 * navigation, so tests in the shared collection start from the same state.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

using Hyena;
using Syroza;
using Syroza.Data;
using Syroza.Selbevio;
using Syroza.Selbevio.Commands;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Local;
using Syroza.Selbevio.Local.Sqlite;
using Syroza.Selbevio.UI;
using Syroza.Selbevio.UI.Presenters;
using Syroza.Selbevio.UI.Views;
using Vernacular;
using Xunit;
using static Selbevio.Tests.CoreTestSession;

namespace Selbevio.Tests
{
	/// <summary>
	/// Navigation rules, a command's licence branch and the translation catalog, on the core test
	/// session (no network: the service is not accessible).
	/// </summary>
	[Collection ("Session")]
	public class UiTests : IDisposable
	{
		/// <summary>
		/// Records each requested destination type instead of showing a view, and ignores the other
		/// navigation calls, so Shown lists only the views the navigation rules passed on, in call
		/// order.
		/// </summary>
		class Navigator : NavigationManagerImplementationBase
		{
			public readonly List<Type> Shown = new List<Type> ();
			public override void Navigate (Type destination, ObjectModel item, IDictionary<string, string> extras) { Shown.Add (destination); }
			public override void NavigateToExternalUri (Uri uri) { }
			public override void NavigateAfterManualOffline () { }
			public override void PopView () { }
		}

		/// <summary>
		/// Keeps only the primary text of each notification; every other dialog call does nothing
		/// and no current dialog is ever reported.
		/// </summary>
		class Dialogs : DialogManagerImplementationBase
		{
			public readonly List<string> Notifications = new List<string> ();
			public override DialogInfo CurrentDialogInfo { get { return null; } }
			public override void Show (string title, string message, IDictionary<DialogButtonType, DialogButtonAttributes> buttons, IList<DialogInputField> inputFields, bool canCancel) { }
			public override void ShowProgress (string title) { }
			public override void ShowProgress (string title, int progress) { }
			public override void ShowWebAlert (string title, string url, IDictionary<DialogButtonType, DialogButtonAttributes> buttons, bool canCancel) { }
			public override void ShowToast (ToastType type, string message, bool isShort = true) { }
			public override void ShowNotification (string primaryText, string secondaryText, EventHandler actionHandler, EventHandler dismissHandler = null) { Notifications.Add (primaryText); }
			public override void Cancel () { }
			public override void Hide () { }
			public override void Purge () { }
			public override void Redisplay () { }
		}

		/// <summary>
		/// A translation with its own plural rule: the singular form up to 1, so also for 0.
		/// </summary>
		class NorwegianCatalog : Catalog
		{
			/// <summary>
			/// Translates exactly one message and returns any other unchanged, so the test can see
			/// both the translated and the pass-through path.
			/// </summary>
			protected override string CoreGetString (string message) { return message == "Play [product_name]" ? "Spill [product_name]" : message; }
			/// <summary>
			/// Ignores the given forms: n below 2 gives the singular template, so n = 0 yields "{0}
			/// sang", where the English rule would pick the plural.
			/// </summary>
			protected override string CoreGetPluralString (string singular, string plural, int n) { return n < 2 ? "{0} sang" : "{0} sanger"; }
		}

		/// <summary>
		/// xUnit builds a new instance for each test, so both recorders start empty every time.
		/// </summary>
		readonly Navigator navigator = new Navigator ();
		readonly Dialogs dialogs = new Dialogs ();

		public UiTests ()
		{
			CoreTestSession.Start ();
			// Routes the static managers to this instance's recorders, so calls made by the code
			// under test land in navigator.Shown and dialogs.Notifications.
			NavigationManager.ImplementationMutable = true;
			NavigationManager.Implementation = navigator;
			DialogManager.ImplementationMutable = true;
			DialogManager.Implementation = dialogs;
		}

		public void Dispose ()
		{
			// Undoes the user, free-radio and persisted-navigation state that tests may have set.
			SetCurrentUser (null);
			Session.OverrideToFreeRadio = false;
			NavigationManager.ClearPersistedNavigationData ();
		}



		/// <summary>
		/// Signs in an unlimited subscription user and returns that user, so tests can change its
		/// flags afterwards.
		/// </summary>
		static User Subscriber ()
		{
			return SetCurrentUser (new User ((ObjectKey)"s9001") {
				SubscriptionType = SubscriptionType.Unlimited,
				SubscriptionAccessType = SubscriptionAccessType.Subscription
			});
		}

		[Fact]
		public void OfflineOnlyWhitelistedViewsAreReached ()
		{
			// Precondition: the session has no service access, which is the offline case this test
			// checks.
			Assert.False (Session.IsSelbevioServiceAccessible);

			NavigationManager.Navigate (typeof (ISettingsView));
			NavigationManager.Navigate<IPlayerView> ();
			NavigationManager.Navigate (typeof (IArtistView));
			NavigationManager.Navigate<IUserView> (new Dictionary<string, string> { { NavigationManager.EXTRAS_KEY, "s1" } });

			// Only the settings and player views get through; the artist view and the user view
			// with an extras key are dropped.
			Assert.Equal (new [] { typeof (ISettingsView), typeof (IPlayerView) }, navigator.Shown);
		}

		[Fact]
		public void DownloadsSendFreeRadioUserToUpgradeAndSubscriberThrough ()
		{
			// A subscriber reaches downloads directly, with no notification.
			Subscriber ();
			NavigationManager.Navigate (typeof (IDownloadsView));
			Assert.Equal (new [] { typeof (IDownloadsView) }, navigator.Shown);
			Assert.Empty (dialogs.Notifications);

			// With the free-radio override on, the same navigation is blocked: Shown keeps its
			// single earlier entry and an upgrade notification appears instead.
			Session.OverrideToFreeRadio = true;
			NavigationManager.Navigate (typeof (IDownloadsView));
			Assert.Single (navigator.Shown);
			Assert.Equal (new [] { "Upgrade to download music." }, dialogs.Notifications);
		}

		[Fact]
		public void PersistedNavigationExpiresAfterTenHours ()
		{
			Services.Settings [NavigationManager.LAST_NAVIGATION_ROOT] = typeof (IArtistView).ToString ();
			// A root stamped nine hours ago is inside the limit, so reading the initial view type
			// keeps it stored.
			Services.Settings [NavigationManager.LAST_NAVIGATION_TIMESTAMP] = DateTime.UtcNow.AddHours (-9).ToSecondsSinceEpoch ();
			NavigationManager.GetInitialNavigationViewType ();
			Assert.Equal (typeof (IArtistView).ToString (), Services.Settings.Get (NavigationManager.LAST_NAVIGATION_ROOT, (string)null));

			// At eleven hours the stamp is past the limit, and the same read clears the stored
			// root.
			Services.Settings [NavigationManager.LAST_NAVIGATION_TIMESTAMP] = DateTime.UtcNow.AddHours (-11).ToSecondsSinceEpoch ();
			NavigationManager.GetInitialNavigationViewType ();
			Assert.Null (Services.Settings.Get (NavigationManager.LAST_NAVIGATION_ROOT, (string)null));
		}

		[Fact]
		public void DownloadToMobileAsksAFreeUserToUpgrade ()
		{
			var user = Subscriber ();
			// A subscriber with the free-radio override on is handled as a free user for
			// downloading.
			Session.OverrideToFreeRadio = true;
			bool? done = null;

			new DownloadToMobileCommand (new Track ((ObjectKey)"t9601"), "test", ok => done = ok).Execute ();

			Assert.Equal (new [] { "Upgrade to download music." }, dialogs.Notifications);
			// On the upgrade path the completion callback is never called: done stays null rather
			// than becoming false.
			Assert.Null (done);

			user.CanGetNegativeOptionTrial = true;
			new DownloadToMobileCommand (new Track ((ObjectKey)"t9601"), "test").Execute ();
			// With a trial available the prompt switches to trial wording; Last is needed because
			// the first notification is still in the list.
			Assert.Equal ("Start a free trial to download music.", dialogs.Notifications.Last ());
		}

		/// <summary>
		/// Roots file storage in a new, uniquely named temp directory; free space is read from the
		/// drive that holds it.
		/// </summary>
		class TempStorageProvider : FileStorageProvider
		{
			/// <summary>
			/// The "N" format gives the GUID as 32 hex digits without hyphens, keeping the
			/// directory name plain.
			/// </summary>
			readonly string root = Path.Combine (Path.GetTempPath (), "selbevio-ui-" + Guid.NewGuid ().ToString ("N"));

			public override string RootPath { get { return root; } }
			public override long AvailableFreeSpace { get { return new DriveInfo (Path.GetPathRoot (root)).AvailableFreeSpace; } }
		}

		/// <summary>
		/// A subscriber whose collection keeps its keys in the object database.
		/// </summary>
		class SubscriberWithCollection : User
		{
			public SubscriberWithCollection () : base ((ObjectKey)"s9002")
			{
				SubscriptionType = SubscriptionType.Unlimited;
				SubscriptionAccessType = SubscriptionAccessType.Subscription;
			}

			/// <summary>
			/// Must be set before Collection is first read: the collection is built once, lazily,
			/// from whatever Keys holds then, and later changes to Keys are not seen.
			/// </summary>
			public ICollectionKeyDatabase Keys;
			Collection collection;

			public override Collection Collection {
				get { return collection ?? (collection = new Collection (Keys, this)); }
			}
		}

		[Fact]
		public void DownloadToMobileAddsASubscribersTrackToSynced ()
		{
			var user = (SubscriberWithCollection)SetCurrentUser (new SubscriberWithCollection ());
			var storage = new TempStorageProvider ();
			// Storage is created and registered before the database is opened over it; Keys is set
			// only once the database reports offline availability.
			Directory.CreateDirectory (storage.RootPath);
			FileStorage.Initialize (storage);
			var database = new SqliteObjectDatabase (Session.Implementation, false);
			WaitFor (() => database.IsOfflineAvailable);
			user.Keys = database;
			// ObjectModels is replaced through reflection on the base type with models over the
			// new database; the old value is kept for the finally block.
			var object_models = typeof (SessionImplementationBase).GetProperty ("ObjectModels");
			var previous_models = Session.ObjectModels;
			object_models.SetValue (Session.Implementation, new ObjectModels (database));
			((Hyena.Net.OAuth.OAuth2Credentials)SelbevioServices.WebService.Credentials).SetAuthorizationString ("access1:refresh1:" + DateTime.UtcNow.AddHours (1).Ticks);
			((Syroza.Selbevio.Net.Secret.SelbevioOAuth2Service)SelbevioServices.WebService).IsConnectionAvailable = true;
			// Before this, the web service got a token expiring an hour from now and was marked
			// connected; maintenance mode is cleared so requests go out.
			SelbevioServices.WebService.ResetMaintenanceMode ();
			try {
				// The local server answers "true" to addToSynced and an empty JSON array to any
				// other method, and records every request.
				using (var server = new StandInServer (request => StandInServer.Ok (request.Form ["method"] == "addToSynced" ? "true" : "[]"))) {
					var done = new TaskCompletionSource<bool> ();

					new DownloadToMobileCommand (new Track ((ObjectKey)"t9601"), "test", ok => done.TrySetResult (ok)).Execute ();

					// Waits up to 30 seconds for the callback; a timeout or a false result fails
					// the test.
					Assert.True (done.Task.Wait (TimeSpan.FromSeconds (30)) && done.Task.Result);
					Assert.Empty (dialogs.Notifications);
					// Single also fails if addToSynced was sent more than once; its keys field
					// must be the track key alone.
					Assert.Equal ("t9601", server.Requests.Single (r => r.Form ["method"] == "addToSynced").Form ["keys"]);
					// The offline marks appear after the callback, so both the collection and the
					// database are polled until the key shows up.
					WaitFor (() => user.Collection.IsSetOffline ((ObjectKey)"t9601"));
					WaitFor (() => ((ICollectionKeyDatabase)database).SyncedExists ((ObjectKey)"t9601"));
				}
			} finally {
				// Restores the session's own object models even when an assertion fails, so later
				// tests don't run against this database.
				object_models.SetValue (Session.Implementation, previous_models);
			}
		}

		/// <summary>
		/// A view that takes every call: an interface-typed getter gives another such view, any
		/// other getter its type's default.
		/// </summary>
		public class AnyView : DispatchProxy
		{
			/// <summary>
			/// For example, a getter returning an interface gets a new AnyView proxy of that
			/// interface, an int getter returns 0, and void methods and reference-type getters
			/// return null.
			/// </summary>
			protected override object Invoke (MethodInfo method, object [] args)
			{
				var type = method.ReturnType;
				if (type.IsInterface)
					return DispatchProxy.Create (type, typeof (AnyView));
				return type.IsValueType && type != typeof (void) ? Activator.CreateInstance (type) : null;
			}
		}

		/// <summary>Recent Activity with no key is the signed-in user's; with nobody signed in it
		/// still opens.</summary>
		[Fact]
		public void RecentActivityOpensWithNobodySignedIn ()
		{
			var view = DispatchProxy.Create<IActivityStreamView, AnyView> ();
			// Passes if construction and disposal with a null key and no signed-in user don't
			// throw.
			OnMain (() => new ActivityStreamPresenter (null, view).Dispose ());
		}

		/// <summary>Favorites with no key are the signed-in user's; with nobody signed in they
		/// still open and take a tap on their station's button.</summary>
		[Fact]
		public void FavoritesOpenWithNobodySignedIn ()
		{
			var view = DispatchProxy.Create<IFavoritesView, AnyView> ();
			OnMain (() => {
				// The null argument is the key, so the presenter falls back to the absent
				// signed-in user.
				var presenter = new FavoritesPresenter (view, null);
				// Tapping the station's button with nobody signed in must not throw either.
				presenter.OnPersonalizedRadioActivated ();
				presenter.Dispose ();
			});
		}

		[Fact]
		public void CatalogGivesEnglishPluralsAndFormatsWithoutTranslation ()
		{
			// With no implementation set, the catalog returns the source text.
			Assert.Equal ("Songs", Catalog.GetString ("Songs", "a title"));
			Assert.Equal ("{0} song", Catalog.GetPluralString ("{0} song", "{0} songs", 1));
			// English rule: only 1 takes the singular, so 0 takes the plural, unlike the catalog
			// in the next test.
			Assert.Equal ("{0} songs", Catalog.GetPluralString ("{0} song", "{0} songs", 0));
			Assert.Equal ("{0} songs", Catalog.GetPluralString ("{0} song", "{0} songs", 2));
			// The form is picked by gender in argument order: masculine, feminine, unspecified.
			Assert.Equal ("her", Catalog.GetGenderString (LanguageGender.Feminine, "his", "her", "their"));
			Assert.Equal ("their", Catalog.GetGenderString (LanguageGender.Unspecified, "his", "her", "their"));

			var culture = CultureInfo.CurrentCulture;
			try {
				// Format follows the current culture: under de-DE, N1 of 1234.5 gives "1.234,5",
				// with a dot for grouping and a comma for decimals.
				CultureInfo.CurrentCulture = new CultureInfo ("de-DE");
				Assert.Equal ("Ann: 1.234,5", Catalog.Format ("{0}: {1:N1}", "Ann", 1234.5));
			} finally {
				// Restores the culture so later tests format as before.
				CultureInfo.CurrentCulture = culture;
			}
		}

		[Fact]
		public void CatalogUsesItsImplementationAndFilter ()
		{
			try {
				// The filter runs on the translated text: "Play [product_name]" becomes "Spill
				// [product_name]" and then gets the branded name, and the asserted result shows
				// that order.
				Catalog.Implementation = new NorwegianCatalog { MessageFilter = Partner.GetBrandedString };
				Assert.Equal ("Spill Selbevio", Catalog.GetString ("Play [product_name]"));
				Assert.Equal ("Songs", Catalog.GetString ("Songs"));
				// Zero gives the singular here, because this catalog uses its own plural rule.
				Assert.Equal ("{0} sang", Catalog.GetPluralString ("{0} song", "{0} songs", 0));
				// For 3 the plural template "{0} sanger" is chosen, and Format fills it to "3
				// sanger".
				Assert.Equal ("3 sanger", Catalog.Format (Catalog.GetPluralString ("{0} song", "{0} songs", 3), 3));
			} finally {
				// A null implementation brings back the untranslated behaviour for other tests.
				Catalog.Implementation = null;
			}
		}
	}
}
