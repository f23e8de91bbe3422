/*
 * Checks the core data model on a started test session. ModelFactory turns server JSON into the
 * model class named by its "type" field and keeps one instance per key. Key types compare by
 * value. List models raise collection events and fill slots that hold only a key once a model with
 * that key is loaded anywhere. Paging lists load a fixed number of keys per call. String
 * attributes on enums map their values both ways. The "Session" collection stops xUnit from
 * running these tests in parallel with other tests that share the process-wide session.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;

using Hyena.Json;
using Syroza.Data;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.MobileCarrier;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.Util;
using Xunit;

namespace Selbevio.Tests
{
	/// <summary>
	/// The data model: models built from the server's JSON, keys, list models and the value
	/// attributes on the code's enums.
	/// </summary>
	[Collection ("Session")]
	public class DataTests
	{
		public DataTests ()
		{
			CoreTestSession.Start ();
		}

		/// <summary>
		/// Parses the text and lets ModelFactory pick the class. For example, type "a" yields an
		/// Album.
		/// </summary>
		static T Load<T> (string json) where T : ObjectModel
		{
			return ModelFactory.Load<T> (JsonObject.FromString (json));
		}

		[Fact]
		public void ServerObjectBecomesModelOfItsTypeWithKeysListsAndUrls ()
		{
			// The icon is a relative path resolved against SelbevioService.MediaBaseUri, while url
			// is absolute and used as given. A duration of 185 becomes 185 seconds.
			var album = Load<ObjectModel> (@"{""type"":""a"",""key"":""a9001"",""name"":""Blue"",""icon"":""album/a9001.jpg"",
				""url"":""http://www.service.example/album/a9001"",""duration"":185,
				""tracks"":[{""type"":""t"",""key"":""t9001"",""name"":""One""},{""type"":""t"",""key"":""t9002"",""name"":""Two""}]}");

			var a = Assert.IsType<Album> (album);
			Assert.Equal ((ObjectKey)"a9001", a.ObjectKey);
			Assert.Equal ((ObjectType)"a", a.Type);
			Assert.Equal ("Blue", a.Name);
			Assert.Equal (TimeSpan.FromSeconds (185), a.Duration);
			Assert.Equal (new Uri (SelbevioService.MediaBaseUri, "album/a9001.jpg"), a.IconUri);
			Assert.Equal (new Uri ("http://www.service.example/album/a9001"), a.Uri);
			Assert.Equal (new[] { "t9001", "t9002" }, a.Tracks.Select (t => t.ObjectKey.ToString ()));
			Assert.IsType<Track> (a.Tracks[1]);
			Assert.Equal ("Two", a.Tracks[1].Name);
			// Loading registers the model by key, so a lookup returns the very same object.
			Assert.Same (a, ModelFactory.GetInstance<Album> ((ObjectKey)"a9001"));

			Assert.IsType<ArtistStation> (Load<ObjectModel> (@"{""type"":""rr"",""key"":""rr9001""}"));
			var concert = Assert.IsType<LiveEvent> (Load<ObjectModel> (@"{""type"":""le"",""key"":""le9001"",""eventName"":""Tour"",
				""venue"":""Hall"",""location"":""Oslo"",""purchaseUrl"":""http://tickets.example/1"",""startDate"":""2015-06-01T19:00:00Z""}"));
			Assert.Equal (new[] { "Tour", "Hall", "Oslo", "http://tickets.example/1" }, new[] { concert.EventName, concert.Venue, concert.Location, concert.PurchaseUrl });
			// The UTC start time is compared after conversion to local time, so the test holds in
			// any time zone.
			Assert.Equal (new DateTime (2015, 6, 1, 19, 0, 0, DateTimeKind.Utc).ToLocalTime (), concert.LocalStartDate);
		}

		[Fact]
		public void UnknownTypeMissingKeyAndTrackRemovalsFromServer ()
		{
			// An unknown type gives null rather than an exception. A missing key throws. A model
			// built directly without a key reports HasErrors instead.
			Assert.Null (Load<ObjectModel> (@"{""type"":""zz"",""key"":""zz9001""}"));
			Assert.Throws<ArgumentException> (() => Load<ObjectModel> (@"{""type"":""a""}"));
			Assert.True (new Album (JsonObject.FromString (@"{""name"":""no key""}")).HasErrors);

			var playlist = Load<Playlist> (@"{""type"":""p"",""key"":""p9001"",""tracks"":[{""type"":""t"",""key"":""t9101""},
				{""type"":""t"",""key"":""t9102""},{""type"":""t"",""key"":""t9103""},{""type"":""t"",""key"":""t9104""}]}");
			// Integrating data that has only trackKeys keeps just the listed tracks, in that
			// order: four tracks become t9101 and t9103.
			playlist.IntegrateData (JsonObject.FromString (@"{""type"":""p"",""key"":""p9001"",""trackKeys"":[""t9101"",""t9103""]}"));
			Assert.Equal (new[] { "t9101", "t9103" }, playlist.Tracks.Select (t => t.ObjectKey.ToString ()));
		}

		[Fact]
		public void KeysCompareByValueAndParseFromStrings ()
		{
			Assert.Equal (new ObjectKey ("t1"), (ObjectKey)"t1");
			// Both the empty string and null convert to ObjectKey.Empty.
			Assert.True ((ObjectKey)"" == ObjectKey.Empty && (ObjectKey)(string)null == ObjectKey.Empty);
			Assert.NotEqual ((ObjectKey)"t1", (ObjectKey)"t2");
			Assert.Equal (typeof (Album), ((ObjectType)"a").RealType);
			Assert.Equal ((ObjectType)ObjectType.LiveEvent, ObjectType.FromRealType (typeof (LiveEvent)));

			var key = new TypedObjectKey { Type = "a", Key = "a1" };
			Assert.Equal (key, new TypedObjectKey { Type = (ObjectType)"a", Key = new ObjectKey ("a1") });
			Assert.NotEqual (key, new TypedObjectKey { Type = "r", Key = "a1" });
			// The default value equals a key whose type and key are both empty strings.
			Assert.Equal (new TypedObjectKey (), new TypedObjectKey { Type = "", Key = "" });
			// Keys that differ only in type stay separate entries, and a newly built equal key
			// finds its entry, so hashing follows equality.
			var seen = new Dictionary<TypedObjectKey, int> { { key, 1 }, { new TypedObjectKey { Type = "p", Key = "a1" }, 2 } };
			Assert.Equal (1, seen[new TypedObjectKey { Type = "a", Key = "a1" }]);
			// ToString joins type and key with a colon. Casting to ObjectKey drops the type.
			Assert.Equal ("a:a1", key.ToString ());
			Assert.Equal ((ObjectKey)"a1", (ObjectKey)key);
			Assert.Equal (new TypedObjectKey { Type = "a", Key = "a9001" }, Load<Album> (@"{""type"":""a"",""key"":""a9001""}").TypedObjectKey);
		}

		[Fact]
		public void ListModelRaisesChangesAndFillsKeySlotsAsModelsArrive ()
		{
			// List models live on the main thread, where their change events are raised inline.
			CoreTestSession.OnMain (() => {
				var list = new ListModel<Track> ();
				var events = new List<NotifyCollectionChangedEventArgs> ();
				list.CollectionChanged += (o, e) => events.Add (e);
				var one = new Track ((ObjectKey)"t9201");
				list.Add (one);
				list.InsertRange (0, new[] { new Track ((ObjectKey)"t9202"), new Track ((ObjectKey)"t9203") });
				Assert.True (list.Remove (one));
				list.Clear ();
				// InsertRange raises a single Add carrying both tracks, and Clear raises Reset
				// rather than one Remove per item.
				Assert.Equal (new[] { NotifyCollectionChangedAction.Add, NotifyCollectionChangedAction.Add, NotifyCollectionChangedAction.Remove, NotifyCollectionChangedAction.Reset },
					events.Select (e => e.Action));
				Assert.Equal (2, events[1].NewItems.Count);
				// The two inserted tracks push the first one to index 2, and its removal reports
				// that index.
				Assert.Equal (2, events[2].OldStartingIndex);
				Assert.Equal ((ObjectKey)"t9201", events[2].OldItems[0]);

				// A list built from keys alone has a count but null slots. Loading t9802 fills
				// slot 1 only. Loaded fires once, when the last slot fills.
				var paged = new ListModel<Track> (new ObjectKey[] { "t9801", "t9802" });
				var loaded = 0;
				paged.Loaded += (o, e) => loaded++;
				Assert.Equal (2, paged.Count);
				Assert.False (paged.IsLoaded || paged.IsFullyInflated);
				Assert.True (paged.IndexExists (1) && !paged.IndexExists (2) && !paged.IndexExists (-1));
				Load<Track> (@"{""type"":""t"",""key"":""t9802"",""name"":""Late""}");
				Assert.Equal ("Late", paged[1].Name);
				Assert.Null (paged[0]);
				Assert.False (paged.IsLoaded);
				Load<Track> (@"{""type"":""t"",""key"":""t9801""}");
				Assert.True (paged.IsLoaded && paged.IsFullyInflated && !paged.HasErrors);
				Assert.Equal (1, loaded);

				// The filtered view follows changes to its source. After t9803 (also "Late") is
				// added and t9802 is removed, only t9803 matches.
				var filtered = new FilteredListModel<Track> (paged, t => t.Name == "Late");
				Assert.Equal (new[] { paged[1] }, filtered);
				paged.Add (Load<Track> (@"{""type"":""t"",""key"":""t9803"",""name"":""Late""}"));
				var late = paged[1];
				paged.RemoveAt (1);
				Assert.Equal (new[] { "t9803" }, filtered.Select (t => t.ObjectKey.ToString ()));
				GC.KeepAlive (late);
			});

			var results = new List<bool> ();
			// The page size is 2 over three keys. The first LoadMore gives two tracks and true,
			// the second gives the third track and true, and the third finds nothing left and
			// gives false. Results arrive through the callback, so each step waits up to five
			// seconds.
			var pages = new PagingListModel<Track> (results.Add, 2, null, new ObjectKey[] { "t9801", "t9803", "t9802" });
			pages.LoadMore ();
			SpinWait.SpinUntil (() => results.Count == 1, 5000);
			Assert.Equal (new[] { "t9801", "t9803" }, pages.Select (t => t.ObjectKey.ToString ()));
			Assert.Equal (2, pages.LastLoadedIndex);
			pages.LoadMore ();
			SpinWait.SpinUntil (() => results.Count == 2, 5000);
			Assert.Equal (3, pages.Count);
			pages.LoadMore ();
			SpinWait.SpinUntil (() => results.Count == 3, 5000);
			Assert.Equal (new[] { true, true, false }, results);
		}

		[Fact]
		public void ValueAttributesMapRealEnums ()
		{
			Assert.Equal ("exclusive-tracks", StringEnum.GetStringValue (BadgeType.ExclusiveTracks));
			// BadgeType.None maps to an empty string, not null.
			Assert.Equal ("", StringEnum.GetStringValue (BadgeType.None));
			Assert.Equal ("Web", StringEnum.GetStringValue (SubscriptionType.Web));
			Assert.Equal ("Bosch mySpin", StringEnum.GetStringValue (RemoteDisplayType.BoschMySpin));

			SubscriptionAccessType access;
			Assert.True (StringEnum.TryParse ("subscription", out access));
			Assert.Equal (SubscriptionAccessType.Subscription, access);
			Assert.True (StringEnum.TryParse ("NEGATIVE_OPTION_30_DAY_TRIAL", out EligibleTrialType trial));
			Assert.Equal (EligibleTrialType.NegativeOption30DayTrial, trial);
			// On failure, TryParse returns false and leaves the default value, including for null
			// input.
			Assert.False (StringEnum.TryParse ("gold", out access));
			Assert.Equal (default (SubscriptionAccessType), access);
			Assert.False (StringEnum.TryParse (null, out access));

			// ToMappedValue reads a separate mapping: None gives "", and an enum value with only a
			// string value gives null.
			Assert.Equal ("AT&T", MobileCarrierType.Att.ToMappedValue ());
			Assert.Equal ("", MobileCarrierType.None.ToMappedValue ());
			Assert.Null (SubscriptionType.Web.ToMappedValue ());
		}
	}
}
