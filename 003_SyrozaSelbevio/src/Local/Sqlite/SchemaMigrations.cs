/*
 * Builds and upgrades the SQLite schema that stores object models, their key relations, downloaded
 * audio and the sync and favorite key lists. A database at user version 0 or below gets the
 * current table and index definitions from GenerateCurrentSchema, followed by its views. An older
 * database gets every Migration-tagged private static method above its version, found by
 * reflection and run in ascending order, followed by ANALYZE. The static constructor generates the
 * current definitions once, partly from reflected model properties, and hashes them so
 * VerifySchema can check the generated text against a stored checksum. View helpers drop and
 * recreate each view, so a later definition replaces an earlier one.
 */
using Android.Runtime;
using Syroza.Crypto;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Player;
using Sqlite;
using Hyena;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

namespace Syroza.Selbevio.Local.Sqlite
{
	public static class SchemaMigrations
	{
		private const string TAG = "SchemaMigrations";
		/// <summary>
		/// The model types whose reflected properties are unioned into ObjectModels columns. Their
		/// order also sets the order of the type names written as SQL comments inside the generated
		/// CREATE TABLE text, and that text feeds the checksum.
		/// </summary>
		private static readonly Type[] types_to_store_offline = new Type[] { typeof (Artist), typeof (Album), typeof (Playlist), typeof (Track) };
		/// <summary>
		/// Compared with the hash of the generated schema in VerifySchema. Any change to the
		/// generated definitions, including property names, column types or the SQL comment text,
		/// gives a different hash, so this value has to change along with them.
		/// </summary>
		internal const string ExpectedSchemaChecksum = "cb00fcddfd603715";

		/// <summary>
		/// Tags a private static method taking one SqliteConnection as the step that brings the
		/// database up to Version. Only non-public static methods are searched, and RunMigrations
		/// invokes them with exactly one argument, so a tagged method of another visibility or
		/// signature is skipped or fails on Invoke.
		/// </summary>
		private class MigrationAttribute : Attribute
		{
			public MigrationAttribute (int version)
			{
				Version = version;
			}

			public int Version { get; private set; }
		}

		/// <summary>
		/// Uses type tests, so instances of subclasses of the listed types also return true;
		/// anything else, including null, returns false.
		/// </summary>
		public static bool CanStoreModelOffline (Syroza.Selbevio.Data.ObjectModel model)
		{
			return
				model is Artist ||
				model is Album ||
				model is Playlist ||
				model is Track ||
				model is LimitedDownloads;
		}

		/// <summary>
		/// Recomputed by reflection on every read as the highest Migration version; with the
		/// methods here that is 32. Enumerable.Max throws if no tagged method is found.
		/// </summary>
		public static int CurrentSchemaVersion {
			get {
				Type type = typeof (SchemaMigrations);
				var methods = type.GetMethods (BindingFlags.NonPublic | BindingFlags.Static);
				int max_version = Enumerable.Max (
					(from meth in methods
					 let attr = Attribute.GetCustomAttribute (meth, typeof (MigrationAttribute), false) as MigrationAttribute
					 where attr != null
					 select attr.Version));
				return max_version;
			}
		}

		/// <summary>
		/// Set once by the static constructor from the whitespace-normalized schema text.
		/// </summary>
		public static string CurrentSchemaDefinitionsChecksum {
			get; private set;
		}

		/// <summary>
		/// Holds the materialized output of GenerateCurrentSchema, so the same statements are
		/// hashed and later executed for fresh databases.
		/// </summary>
		private static List <string> current_schema_definitions;
		public static IEnumerable <string> CurrentSchemaDefinitions {
			get { return current_schema_definitions; }
		}

		/// <summary>
		/// Runs once, before the class is first used. Because GenerateCurrentSchema reads model
		/// properties, a name clash with differing types in GetObjectModelsProperties throws here
		/// and surfaces as a TypeInitializationException on any access to the class.
		/// </summary>
		static SchemaMigrations ()
		{
			current_schema_definitions = GenerateCurrentSchema ().ToList ();
			StringBuilder schema_builder = new StringBuilder ();
			// Definitions are joined with no separator between them.
			foreach (var schema in current_schema_definitions) {
				schema_builder.Append (schema);
			}

			string schema_string = schema_builder.ToString ();
			// Collapses every run of whitespace to a single space, so indentation and line breaks
			// do not affect the hash; a newline plus four spaces before TrackKey becomes one
			// space. Other text, such as SQL comments, still counts.
			string normalized_schema = Regex.Replace (schema_string, @"[\s]+", " ");
			CurrentSchemaDefinitionsChecksum = Fnv.GetHashString (normalized_schema);
		}

		/// <summary>
		/// Compares hashes only; no actual database is inspected.
		/// </summary>
		public static bool VerifySchema ()
		{
			return CurrentSchemaDefinitionsChecksum == ExpectedSchemaChecksum;
		}

		/// <summary>
		/// userVersion is the version the database currently reports. This method executes
		/// statements but writes no version number back itself.
		/// </summary>
		public static void RunMigrations (global::Sqlite.SqliteConnection connection, int userVersion)
		{
			// Zero or negative means an empty database: every current definition is created
			// directly, migrations are skipped, and views are added on top. ANALYZE is not run on
			// this path.
			if (userVersion <= 0) {
				foreach (var schema in current_schema_definitions) {
					connection.CreateCommand (schema).ExecuteNonQuery ();
				}

				// CreateViews runs first, then CreateCollectionViews drops and recreates
				// SyncedPlaylists and SyncedAlbums, so the collection-view definitions of those
				// two remain.
				CreateViews (connection);
				CreateCollectionViews (connection);
				return;
			} else if (userVersion == CurrentSchemaVersion) {
				// Already current: nothing runs, not even ANALYZE.
				return;
			}

			// Collects tagged methods above the stored version in ascending order. Example:
			// userVersion 29 yields 30, 31 and 32, run in that order. A userVersion above the
			// highest tag matches nothing, so only ANALYZE runs.
			var migrations = (from method in typeof (SchemaMigrations).GetMethods (BindingFlags.NonPublic | BindingFlags.Static)
				let attrs = ((MemberInfo)method).GetCustomAttributes (typeof (MigrationAttribute), false)
				where attrs != null && attrs.Length > 0
				let version = ((MigrationAttribute)attrs[0]).Version
				where version > userVersion
				orderby version
				select new { Version = version, Method = method }).ToList ();

			foreach (var m in migrations) {
				Log.Info (TAG, "Performing v{0} migration", m.Version);
				// The target is null because the methods are static. An exception inside a step
				// arrives wrapped in a TargetInvocationException and stops the remaining steps,
				// while earlier steps stay applied.
				m.Method.Invoke (null, new object[] { connection });
			}
			// Refreshes SQLite's query planner statistics after the schema change.
			connection.CreateCommand ("ANALYZE").ExecuteNonQuery ();
		}

		/// <summary>
		/// Rebuilds ObjectKeys into a two-column table by copy, drop and rename. SELECT * maps
		/// columns by position, so the old table must have these two columns in this order.
		/// </summary>
		[Migration (2)]
		private static void Migration_v1_to_v2 (global::Sqlite.SqliteConnection connection)
		{
			connection.CreateCommand ("CREATE TABLE NewObjectKeys (ObjectKey TEXT NOT NULL, ParentObjectKey TEXT)").ExecuteNonQuery ();
			connection.CreateCommand ("INSERT INTO NewObjectKeys SELECT * FROM ObjectKeys").ExecuteNonQuery ();
			connection.CreateCommand ("DROP TABLE ObjectKeys").ExecuteNonQuery ();
			connection.CreateCommand ("ALTER TABLE NewObjectKeys RENAME TO ObjectKeys").ExecuteNonQuery ();
		}

		/// <summary>
		/// Adds OfflineAudio in its first form; migrations v28 and v30 later add MediaType and
		/// MediaQuality.
		/// </summary>
		[Migration (3)]
		private static void Migration_v2_to_v3 (global::Sqlite.SqliteConnection connection)
		{
			string new_table_sql = "CREATE TABLE OfflineAudio (\n    TrackKey TEXT NOT NULL PRIMARY KEY,\n    Version INT NOT NULL,\n    PlaybackKey BLOB NOT NULL\n);";
			connection.CreateCommand (new_table_sql).ExecuteNonQuery ();
		}

		/// <summary>
		/// Sets TrackKeys on each ObjectModels row except Type 'r' and 'rl' to a comma-separated
		/// list of the ObjectKeys whose ParentObjectKey is that row's key. A row with no children
		/// gets NULL, because GROUP_CONCAT over no rows is NULL.
		/// </summary>
		[Migration (4)]
		private static void Migration_v3_to_v4 (global::Sqlite.SqliteConnection connection)
		{
			connection.CreateCommand ("UPDATE ObjectModels SET TrackKeys = (SELECT GROUP_CONCAT(ObjectKey) FROM ObjectKeys WHERE ObjectKeys.ParentObjectKey = ObjectModels.ObjectKey) WHERE Type NOT IN ('r', 'rl')").ExecuteNonQuery ();
		}

		/// <summary>
		/// Rebuilds ObjectKeys, copying ParentType and ArtistKey from the parent's ObjectModels row
		/// by correlated subqueries; a key whose parent has no ObjectModels row gets NULL in both.
		/// Indexes are created after the rename so they attach to the final ObjectKeys table.
		/// </summary>
		[Migration (5)]
		private static void Migration_v4_to_v5 (global::Sqlite.SqliteConnection connection)
		{
			connection.CreateCommand (GenerateObjectKeysTable_v5 ("NewObjectKeys")).ExecuteNonQuery ();
			connection.CreateCommand ("INSERT INTO NewObjectKeys SELECT k.ObjectKey, k.ParentObjectKey, (SELECT Type FROM ObjectModels m WHERE m.ObjectKey = k.ParentObjectKey), (SELECT ArtistKey FROM ObjectModels m WHERE m.ObjectKey = k.ParentObjectKey) FROM ObjectKeys k").ExecuteNonQuery ();
			connection.CreateCommand ("DROP TABLE ObjectKeys").ExecuteNonQuery ();
			connection.CreateCommand ("ALTER TABLE NewObjectKeys RENAME TO ObjectKeys").ExecuteNonQuery ();

			foreach (var index in GenerateObjectKeysIndexes_v5()) {
				connection.CreateCommand (index).ExecuteNonQuery ();
			}
		}

		/// <summary>
		/// Also used by GenerateCurrentSchema, so a change here alters both this migration and
		/// fresh schemas, and therefore the checksum.
		/// </summary>
		private static string GenerateObjectKeysTable_v5 (string name)
		{
			string table_sql = "CREATE TABLE {0} (\n    ObjectKey TEXT,\n    ParentObjectKey TEXT,\n    ParentType TEXT,\n    ArtistKey TEXT\n);".FormatInvariant (name);

			return table_sql;
		}

		/// <summary>
		/// Both indexes lead with ObjectKey. The views built with INDEXED BY name them, so those
		/// views depend on these exact names when native indexing is on.
		/// </summary>
		private static IEnumerable <string> GenerateObjectKeysIndexes_v5 ()
		{
			yield return "CREATE INDEX ObjectKeys_ArtistKey_Index ON ObjectKeys (ObjectKey, ArtistKey);";
			yield return "CREATE INDEX ObjectKeys_ParentObjectKey_Index ON ObjectKeys (ObjectKey, ParentObjectKey, ParentType);";
		}

		[Migration (6)]
		private static void Migration_v5_to_v6 (global::Sqlite.SqliteConnection connection)
		{
			connection.CreateCommand ("ALTER TABLE ObjectModels ADD COLUMN CanEdit INTEGER").ExecuteNonQuery ();
		}

		[Migration (7)]
		private static void Migration_v6_to_v7 (global::Sqlite.SqliteConnection connection)
		{
			connection.CreateCommand ("ALTER TABLE ObjectModels ADD COLUMN IapProductId STRING").ExecuteNonQuery ();
		}

		/// <summary>
		/// Runs no SQL; the tag alone keeps version 8 in the sequence, so a database at 7 passes
		/// straight on to 9. Versions 10, 18, 20 and 21 work the same way.
		/// </summary>
		[Migration (8)]
		private static void Migration_v7_to_v8 (global::Sqlite.SqliteConnection connection)
		{
			// nothing important...
		}

		/// <summary>
		/// Adds two ObjectModels indexes whose leading column is Type.
		/// </summary>
		[Migration (9)]
		private static void Migration_v8_to_v9 (global::Sqlite.SqliteConnection connection)
		{
			foreach (var index in GenerateObjectModelsIndexes_v9()) {
				connection.CreateCommand (index).ExecuteNonQuery ();
			}
		}

		[Migration (10)]
		private static void Migration_v9_to_v10 (global::Sqlite.SqliteConnection connection)
		{
			// nothing important...
		}

		private static IEnumerable <string> GenerateObjectModelsIndexes_v9 ()
		{
			yield return "CREATE INDEX ObjectModels_ArtistKey_Index ON ObjectModels (Type, ArtistKey);";
			yield return "CREATE INDEX ObjectModels_AlbumKey_Index ON ObjectModels (Type, AlbumKey);";
		}

		/// <summary>
		/// Rebuilds ObjectModels from the properties reflected at run time. Properties listed in
		/// StringPropertyRenames take their data from the older column without the String suffix.
		/// </summary>
		[Migration (11)]
		private static void Migration_v10_to_v11 (global::Sqlite.SqliteConnection connection)
		{
			var StringPropertyRenames = new Dictionary <string, string> {
				  { "AlbumUriString", "AlbumUri" },
				  { "BaseIconUriString", "BaseIconUri" },
				  { "BigIconString", "BigIcon" },
				  { "EmbedUriString", "EmbedUri" },
				  { "IconUriString", "IconUri" },
				  { "OwnerIconString", "OwnerIcon" },
				  { "OwnerUriString", "OwnerUri" },
				  { "ShortUriString", "ShortUri" },
				  { "UriString", "Uri" },
            };

			// The new table gets a temporary name so the old one can still be read by the INSERT
			// ... SELECT below.
			connection.CreateCommand (GenerateObjectModelsTable_v11 ("NewObjectModels")).ExecuteNonQuery ();

			var properties = GetObjectModelsProperties ();

			StringBuilder insert_sql = new StringBuilder ();
			insert_sql.Append ("INSERT INTO NewObjectModels (ObjectKey");
			// Both loops order by the same key and skip the same entry, so the target and source
			// column lists line up by position; ObjectKey is written first explicitly.
			foreach (var property in properties.OrderBy (property => property.Value.Name)) {
				if (property.Value.Name == "ObjectKey") {
					continue;
				}

				insert_sql.AppendFormat (",{0}\n", property.Value.Name);
			}

			insert_sql.Append (") SELECT ObjectKey");
			foreach (var property in properties.OrderBy (property => property.Value.Name)) {
				if (property.Value.Name == "ObjectKey") {
					continue;
				}

				string sql_column_name;
				// Example: property AlbumUriString is inserted into column AlbumUriString but read
				// from old column AlbumUri. A property absent from the map is read from a column
				// of the same name.
				if (!StringPropertyRenames.TryGetValue (property.Value.Name, out sql_column_name)) {
					sql_column_name = property.Value.Name;
				}

				insert_sql.AppendFormat (",{0}", sql_column_name);
			}

			insert_sql.Append (" FROM ObjectModels");

			connection.CreateCommand (insert_sql.ToString ()).ExecuteNonQuery ();
			// Dropping the old table also drops its indexes, which frees the index names recreated
			// below.
			connection.CreateCommand ("DROP TABLE ObjectModels").ExecuteNonQuery ();
			connection.CreateCommand ("ALTER TABLE NewObjectModels RENAME TO ObjectModels").ExecuteNonQuery ();

			foreach (var index in GenerateObjectModelsIndexes_v9()) {
				connection.CreateCommand (index).ExecuteNonQuery ();
			}
		}

		/// <summary>
		/// Additive step: ALTER TABLE ADD COLUMN leaves existing rows with NULL in the new column,
		/// as in the neighbouring single-column migrations.
		/// </summary>
		[Migration (12)]
		private static void Migration_v11_to_v12 (global::Sqlite.SqliteConnection connection)
		{
			connection.CreateCommand ("ALTER TABLE ObjectModels ADD COLUMN ItemTrackKeys TEXT").ExecuteNonQuery ();
		}

		[Migration (13)]
		private static void Migration_v12_to_v13 (global::Sqlite.SqliteConnection connection)
		{
			connection.CreateCommand ("ALTER TABLE ObjectModels ADD COLUMN Copyright TEXT").ExecuteNonQuery ();
		}

		[Migration (14)]
		private static void Migration_v13_to_v14 (global::Sqlite.SqliteConnection connection)
		{
			connection.CreateCommand ("ALTER TABLE ObjectModels ADD COLUMN LabelName TEXT").ExecuteNonQuery ();
		}

		[Migration (15)]
		private static void Migration_v14_to_v15 (global::Sqlite.SqliteConnection connection)
		{
			connection.CreateCommand ("ALTER TABLE ObjectModels ADD COLUMN PlaylistCount INTEGER").ExecuteNonQuery ();
		}

		[Migration (16)]
		private static void Migration_v15_to_v16 (global::Sqlite.SqliteConnection connection)
		{
			connection.CreateCommand ("ALTER TABLE ObjectModels ADD COLUMN HasReview INTEGER").ExecuteNonQuery ();
			connection.CreateCommand ("ALTER TABLE ObjectModels ADD COLUMN Review STRING").ExecuteNonQuery ();
			connection.CreateCommand ("ALTER TABLE ObjectModels ADD COLUMN AlbumKeys STRING").ExecuteNonQuery ();
			connection.CreateCommand ("ALTER TABLE ObjectModels ADD COLUMN RelatedArtists STRING").ExecuteNonQuery ();
			connection.CreateCommand ("ALTER TABLE ObjectModels ADD COLUMN InfluentialArtists STRING").ExecuteNonQuery ();
			connection.CreateCommand ("ALTER TABLE ObjectModels ADD COLUMN InfluencedArtists STRING").ExecuteNonQuery ();
		}

		[Migration (17)]
		private static void Migration_v16_to_v17 (global::Sqlite.SqliteConnection connection)
		{
			connection.CreateCommand ("ALTER TABLE ObjectModels ADD COLUMN LabelKey TEXT").ExecuteNonQuery ();
		}

		[Migration (18)]
		private static void Migration_v17_to_v18 (global::Sqlite.SqliteConnection connection)
		{
			// nothing important...
		}

		/// <summary>
		/// Creates CollectionKeys, which migration v28 splits into FavoriteKeys and SyncKeys and
		/// then drops.
		/// </summary>
		[Migration (19)]
		private static void Migration_v18_to_v19 (global::Sqlite.SqliteConnection connection)
		{
			connection.CreateCommand (GenerateCollectionKeysTable_v19 ()).ExecuteNonQuery ();
		}

		[Migration (20)]
		private static void Migration_v19_to_v20 (global::Sqlite.SqliteConnection connection)
		{
			// nothing important...
		}

		[Migration (21)]
		private static void Migration_v20_to_v21 (global::Sqlite.SqliteConnection connection)
		{
		}

		/// <summary>
		/// Creates SyncedTracks, SyncedArtists and SyncedAlbums, relying on the ObjectKeys indexes
		/// from v5 when native indexing is on.
		/// </summary>
		[Migration (22)]
		private static void Migration_v21_to_v22 (global::Sqlite.SqliteConnection connection)
		{
			CreateViews_v22 (connection);
		}

		[Migration (23)]
		private static void Migration_v22_to_v23 (global::Sqlite.SqliteConnection connection)
		{
			// migration for unmatched schema...
			connection.CreateCommand ("ALTER TABLE ObjectModels ADD COLUMN Badges TEXT").ExecuteNonQuery ();
		}

		[Migration (24)]
		private static void Migration_v23_to_v24 (global::Sqlite.SqliteConnection connection)
		{
			// Redo views for unmatched schema
			CreateViews_v22 (connection);
		}

		[Migration (25)]
		private static void Migration_v24_to_v25 (global::Sqlite.SqliteConnection connection)
		{
			// Redo views for altered schema
			CreateViews_v22 (connection);
		}

		[Migration (26)]
		private static void Migration_v25_to_v26 (global::Sqlite.SqliteConnection connection)
		{
			connection.CreateCommand ("ALTER TABLE ObjectModels ADD COLUMN MiniReview TEXT").ExecuteNonQuery ();
		}

		[Migration (27)]
		private static void Migration_v26_to_v27 (global::Sqlite.SqliteConnection connection)
		{
			connection.CreateCommand ("ALTER TABLE ObjectModels ADD COLUMN IsPublished INTEGER").ExecuteNonQuery ();
			connection.CreateCommand ("ALTER TABLE ObjectModels ADD COLUMN CollaborationMode INTEGER").ExecuteNonQuery ();
		}

		/// <summary>
		/// Splits CollectionKeys: every row goes to FavoriteKeys, and only rows with Offline true
		/// go to SyncKeys, each stamped with the current time as text. CollectionKeys is dropped
		/// afterwards, and the collection views are rebuilt over SyncKeys.
		/// </summary>
		[Migration (28)]
		private static void Migration_v27_to_v28 (global::Sqlite.SqliteConnection connection)
		{
			connection.CreateCommand (GenerateFavoriteKeysTable_v28 ()).ExecuteNonQuery ();
			connection.CreateCommand ("INSERT INTO FavoriteKeys SELECT ObjectKey, datetime('now'), Version FROM CollectionKeys").ExecuteNonQuery ();
			connection.CreateCommand (GenerateSyncKeysTable_v28 ()).ExecuteNonQuery ();
			connection.CreateCommand ("INSERT INTO SyncKeys SELECT ObjectKey, datetime('now'), Version FROM CollectionKeys where Offline").ExecuteNonQuery ();
			connection.CreateCommand ("DROP TABLE CollectionKeys").ExecuteNonQuery ();

			DropView ("SyncedPlaylists", connection);
			CreateCollectionViews (connection);

			// A NOT NULL column can only be added with a default, so existing OfflineAudio rows
			// receive the MP3 server string through it.
			connection.CreateCommand ("ALTER TABLE OfflineAudio ADD COLUMN MediaType STRING NOT NULL DEFAULT '{0}'".FormatInvariant (
				MediaType.MP3.ToServerString ())).ExecuteNonQuery ();
		}

		[Migration (29)]
		private static void Migration_v28_to_v29 (global::Sqlite.SqliteConnection connection)
		{
			connection.CreateCommand ("ALTER TABLE ObjectModels ADD COLUMN GridIconUri STRING").ExecuteNonQuery ();
		}

		/// <summary>
		/// Adds MediaQuality with default 192 for existing OfflineAudio rows, then rebuilds
		/// ObjectModels without BackgroundImageUrlString, which v31 adds back as a plain column.
		/// </summary>
		[Migration (30)]
		private static void Migration_v29_to_v30 (global::Sqlite.SqliteConnection connection)
		{
			connection.CreateCommand ("ALTER TABLE OfflineAudio ADD COLUMN MediaQuality INT NOT NULL DEFAULT '{0}'".FormatInvariant (
				192)).ExecuteNonQuery ();

			connection.CreateCommand (GenerateObjectModelsTable_v30 ("NewObjectModels")).ExecuteNonQuery ();

			var properties = GetObjectModelsProperties ();

			// A lazy query, enumerated twice below, each time in the same name order; Except keeps
			// that order. GridIconUriString is created in the new table but not copied, so it
			// starts as NULL there.
			var fields_to_copy = properties
				.Select (property => property.Value.Name)
				.OrderBy (property => property)
				.Except (MIGRATION_30_EXCLUDE_FIELDS_UPDATE);

			StringBuilder insert_sql = new StringBuilder ();
			insert_sql.Append ("INSERT INTO NewObjectModels (ObjectKey");
			foreach (var property in fields_to_copy) {
				insert_sql.AppendFormat (",{0}\n", property);
			}

			insert_sql.Append (") SELECT ObjectKey");
			foreach (var property in fields_to_copy) {
				insert_sql.AppendFormat (",{0}", property);
			}

			insert_sql.Append (" FROM ObjectModels");

			connection.CreateCommand(insert_sql.ToString ()).ExecuteNonQuery ();
			// As in v11, dropping ObjectModels removes its indexes, so the same index names can be
			// created again.
			connection.CreateCommand ("DROP TABLE ObjectModels").ExecuteNonQuery ();
			connection.CreateCommand ("ALTER TABLE NewObjectModels RENAME TO ObjectModels").ExecuteNonQuery ();

			foreach (var index in GenerateObjectModelsIndexes_v9 ()) {
				connection.CreateCommand (index).ExecuteNonQuery ();
			}
		}

		[Migration (31)]
		private static void Migration_v30_to_v31(SqliteConnection connection)
		{
			// Additive-only changes don't break old Selbevio versions (since they use
			// SELECT * instead of naming columns to do queries)
			connection.CreateCommand("ALTER TABLE ObjectModels ADD COLUMN BackgroundImageUrlString STRING").ExecuteNonQuery ();
		}

		/// <summary>
		/// Rewrites SyncKeys and FavoriteKeys with an integer DateTimeAdded, a SortId column and a
		/// replace-on-conflict unique constraint, keeping each row's key and version.
		/// </summary>
		[Migration (32)]
		private static void Migration_v31_to_v32 (SqliteConnection connection)
		{
			ConvertDateTimeAddedAndAddSortId ("SyncKeys", connection, true);
			ConvertDateTimeAddedAndAddSortId ("FavoriteKeys", connection, true);
		}

		/// <summary>
		/// Accepts only SyncKeys or FavoriteKeys; any other name is logged and nothing changes.
		/// Builds {name}Temp, optionally copies ObjectKey and Version into it, then drops the
		/// original and renames the temp table. With importData false, the table is replaced empty.
		/// </summary>
		private static void ConvertDateTimeAddedAndAddSortId (string baseTableName, SqliteConnection connection, bool importData = false)
		{
			if (baseTableName != "SyncKeys" && baseTableName != "FavoriteKeys") {
				Log.Error(TAG, "{0} used; must be used with SyncKeys or FavoriteKeys", baseTableName);
				return;
			}

			string tempTableSql = "CREATE TABLE {0}Temp (ObjectKey TEXT NOT NULL PRIMARY KEY, DateTimeAdded INT NOT NULL, SortId INT, Version INT NOT NULL, UNIQUE(ObjectKey, Version) ON CONFLICT REPLACE);".FormatInvariant(baseTableName);
			connection.CreateCommand(tempTableSql).ExecuteNonQuery();

			if (importData) {
				var results = SelectAllCollectionTable_v32 (baseTableName, connection);
				if (results.Count > 0) {
					// Default parameter values. Only objectKey and version are overwritten per
					// row, so every imported row gets DateTimeAdded 0 and a NULL SortId, and the
					// old text timestamps are not carried over.
					var commandArgs = new Dictionary<string, object> {
						{ "objectKey", string.Empty },
						{ "dateTimeAdded", 0 },
						{ "sortId", null },
						{ "version", -1 },
					};

					tempTableSql = "INSERT OR REPLACE INTO {0}Temp VALUES (:objectKey, :dateTimeAdded, :sortId, :version);".FormatInvariant(baseTableName);
					// One prepared command is reused for all rows inside a single transaction.
					var command = connection.CreateCommand(tempTableSql, commandArgs);

					connection.RunInTransaction(() => {
						foreach (var result in results) {
							command.Parameters["objectKey"] = result.ObjectKey;
							command.Parameters["version"] = result.Version;
							command.ExecuteNonQuery();
						}
					});
				}
			}

			// The original is dropped whether or not all rows were read; if reading stopped early,
			// only the rows read before the failure are in the temp table.
			tempTableSql = "DROP TABLE {0}".FormatInvariant(baseTableName);
			connection.CreateCommand (tempTableSql).ExecuteNonQuery ();

			// Renames, for example, SyncKeysTemp back to SyncKeys.
			tempTableSql = "ALTER TABLE {0}Temp RENAME TO {1}".FormatInvariant(baseTableName, baseTableName);
			connection.CreateCommand (tempTableSql).ExecuteNonQuery ();
		}

		/// <summary>
		/// Holds the two columns carried over from each row.
		/// </summary>
		private struct SetMeta_v32
		{
			public string ObjectKey;
			public int Version;
		}

		private static List<SetMeta_v32> SelectAllCollectionTable_v32 (string baseTableName, SqliteConnection connection)
		{
			var matches = new List<SetMeta_v32>();

			var command = connection.CreateCommand("SELECT ObjectKey, Version FROM {0}".FormatInvariant(baseTableName));

			// A failure while reading is logged, and the rows read so far are returned instead of
			// throwing.
			try {
				using (var reader = command.ExecuteReader()) {
					while (reader.Read()) {
						var objectKey = reader.GetValue<string>(0);
						var version = reader.GetValue<int>(1);
						matches.Add(new SetMeta_v32 { ObjectKey = objectKey, Version = version });
					}
				}
			} catch(Exception e) {
				Log.Info(TAG, "Processing {0} failed midway: {1}", baseTableName, e.Message);
			}

			Log.Info(TAG, "{0} rows in {1}", matches.Count, baseTableName);
			return matches;
		}

		/// <summary>
		/// Platform.Native.CanUseIndex decides whether INDEXED BY hints go into the view SQL. When
		/// it is false the hints become empty strings and SQLite picks its own plan.
		/// </summary>
		private static void CreateViews_v22 (SqliteConnection connection)
		{
			bool native_sqlite = Platform.Native.CanUseIndex;
			RecreateView ("SyncedTracks", @"
                SELECT DISTINCT ObjectModels.ObjectKey
                FROM ObjectModels, OfflineAudio
                WHERE ObjectModels.ObjectKey = OfflineAudio.TrackKey
            ", connection);

			// Distinct artist keys of ObjectKeys rows whose key is in OfflineAudio. NULL and empty
			// artist keys are skipped, and the artist must have a matching ObjectModels row.
			RecreateView ("SyncedArtists", @"
                SELECT DISTINCT ObjectKeys.ArtistKey AS ObjectKey
                FROM ObjectKeys" + (native_sqlite ? " INDEXED BY ObjectKeys_ArtistKey_Index" : String.Empty) + @", OfflineAudio, ObjectModels
                WHERE
                    ObjectKeys.ArtistKey NOT NULL AND
                    ObjectKeys.ArtistKey != '' AND
                    ObjectKeys.ObjectKey = OfflineAudio.TrackKey AND
                    ObjectKeys.ArtistKey = ObjectModels.ObjectKey
            ", connection);

			// Distinct parent keys with ParentType 'a' that have at least one child key in
			// OfflineAudio.
			RecreateView ("SyncedAlbums", @"
                SELECT DISTINCT ParentObjectKey AS ObjectKey
                FROM ObjectKeys" + (native_sqlite ? " INDEXED BY ObjectKeys_ParentObjectKey_Index" : String.Empty) + @", OfflineAudio
                WHERE
                    ObjectKeys.ParentType = 'a' AND
                    ObjectKeys.ObjectKey = OfflineAudio.TrackKey
                ", connection);
		}

		/// <summary>
		/// Called only on the fresh-database path of RunMigrations.
		/// </summary>
		private static void CreateViews (SqliteConnection connection)
		{
			CreateViews_v22 (connection);

			// Parent keys with ParentType 'p' that are in SyncKeys and have a child in
			// OfflineAudio; CreateCollectionViews later replaces this view.
			RecreateView ("SyncedPlaylists", @"
                SELECT DISTINCT ParentObjectKey AS ObjectKey
                FROM ObjectKeys, OfflineAudio JOIN SyncKeys
                ON
                    ParentObjectKey = SyncKeys.ObjectKey AND
                    ObjectKeys.ParentType = 'p' AND
                    ObjectKeys.ObjectKey = OfflineAudio.TrackKey", connection);
		}

		/// <summary>
		/// Views built over SyncKeys. InferredWillSyncArtists and WillSyncPlaylists are created
		/// before the views that select from them.
		/// </summary>
		private static void CreateCollectionViews (SqliteConnection connection)
		{
			RecreateView ("RecentSyncKeys", @"
                SELECT *
                FROM SyncKeys
                ORDER BY DateTimeAdded
                DESC", connection);

			RecreateView ("InferredWillSyncArtists", @"
                SELECT DISTINCT ArtistKey
                FROM ObjectKeys JOIN SyncKeys
                    ON ObjectKeys.ObjectKey = SyncKeys.ObjectKey", connection);

			// Without DISTINCT, a SyncKeys row appears once per 'p' child in ObjectKeys;
			// SyncedPlaylists below removes the duplicates.
			RecreateView ("WillSyncPlaylists", @"
                SELECT SyncKeys.* FROM SyncKeys JOIN ObjectKeys
                    ON ObjectKeys.ParentObjectKey = SyncKeys.ObjectKey
                WHERE ObjectKeys.ParentType = 'p'", connection);

			// Inferred artists that have at least one ObjectKeys row with that ArtistKey whose key
			// is in OfflineAudio.
			RecreateView ("InferredSyncedArtists", @"
                SELECT DISTINCT InferredWillSyncArtists.ArtistKey AS ArtistKey
                FROM InferredWillSyncArtists JOIN ObjectKeys
                    ON InferredWillSyncArtists.ArtistKey = ObjectKeys.ArtistKey
                JOIN OfflineAudio
                    ON ObjectKeys.ObjectKey = OfflineAudio.TrackKey", connection);

			RecreateView ("SyncedPlaylists", @"
                SELECT DISTINCT WillSyncPlaylists.ObjectKey
                FROM WillSyncPlaylists JOIN ObjectKeys
                    ON WillSyncPlaylists.ObjectKey = ObjectKeys.ParentObjectKey
                JOIN OfflineAudio
                    ON ObjectKeys.ObjectKey = OfflineAudio.TrackKey", connection);

			bool native_sqlite = Platform.Native.CanUseIndex;

			// Same definition as SyncedAlbums in CreateViews_v22, recreated here so the v28
			// migration path also gets it.
			RecreateView ("SyncedAlbums", @"
                SELECT DISTINCT ParentObjectKey AS ObjectKey
                FROM ObjectKeys" + (native_sqlite ? " INDEXED BY ObjectKeys_ParentObjectKey_Index" : String.Empty) + @", OfflineAudio
                WHERE
                    ObjectKeys.ParentType = 'a' AND
                    ObjectKeys.ObjectKey = OfflineAudio.TrackKey
                ", connection);
		}

		/// <summary>
		/// Dropping first matters: CREATE VIEW IF NOT EXISTS on its own would keep an existing view
		/// with an older definition.
		/// </summary>
		private static void RecreateView (string viewName, string selectStatement, SqliteConnection connection)
		{
			DropView(viewName, connection);
			CreateView(viewName, selectStatement, connection);
		}

		private static void CreateView (string viewName, string selectStatement, SqliteConnection connection)
		{
			connection.CreateCommand ("CREATE VIEW IF NOT EXISTS {0} AS {1}".FormatInvariant(viewName, selectStatement)).ExecuteNonQuery ();
		}

		private static void DropView (string viewName, SqliteConnection connection)
		{
			connection.CreateCommand ("DROP VIEW IF EXISTS {0}".FormatInvariant (viewName)).ExecuteNonQuery ();
		}

		/// <summary>
		/// Unions the named properties of every type in types_to_store_offline into a map keyed by
		/// property name. When several types share a name, the last property seen is kept; if their
		/// property types differ, it throws instead.
		/// </summary>
		private static Dictionary <string, ObjectModelReflectionProperty> GetObjectModelsProperties ()
		{
			var distinct_properties = types_to_store_offline.SelectMany (ObjectModelReflection.GetNamedPropertiesForType, (type, prop) => prop.Value)
				.Distinct ();

			var name_to_df_mapping = new Dictionary <string, ObjectModelReflectionProperty> ();

			foreach (var property in distinct_properties) {
				ObjectModelReflectionProperty old_prop;
				if (name_to_df_mapping.TryGetValue (property.Name, out old_prop) && property.PropertyType != old_prop.PropertyType) {
					throw new Exception (String.Format ("different classes have same property with differing types: {0}.{1} ({2}) vs {3}.{4} ({5})",
						property.DeclaringType.FullName, property.Name, property.PropertyType,
						old_prop.DeclaringType.FullName, old_prop.Name, old_prop.PropertyType));
				}

				name_to_df_mapping [property.Name] = property;
			}

			return name_to_df_mapping;
		}

		/// <summary>
		/// Used for fresh databases through GenerateCurrentSchema as well as by migration v11.
		/// Columns come from the reflected properties sorted by name, excluding ObjectKey and Type,
		/// which the header already declares.
		/// </summary>
		private static string GenerateObjectModelsTable_v11 (string name)
		{
			StringBuilder sb = new StringBuilder ();

			var properties = GetObjectModelsProperties ();

			// The SQL comments are part of the statement text, so they end up in the stored table
			// definition and in the schema checksum.
			sb.AppendFormat (
@"CREATE TABLE {0} (
    Type TEXT NOT NULL,
    ObjectKey TEXT PRIMARY KEY NOT NULL,

    -- The following fields are generated by unioning CIL properties
    -- marked with SelbevioSerializableAttribute found on the types:
    --
", name);

			foreach (var type in types_to_store_offline) {
				sb.AppendFormat ("    --    {0}\n", type.FullName);
			}

			sb.AppendLine ();

			foreach (var property in properties.OrderBy (property => property.Value.Name)) {
				switch (property.Value.Name) {
				case "ObjectKey":
				case "Type":
					continue;
				}

				sb.AppendFormat ("    {0} {1},\n", property.Value.Name, SqliteTypeConverter.GetSqliteColumnType (property.Value.PropertyType));
			}

			// Removes the comma and newline after the last column: its line "Name Type," plus
			// newline becomes "Name Type", followed by a newline and ");".
			sb.Length -= 2;
			sb.Append ("\n);");

			return sb.ToString ();
		}

		/// <summary>
		/// Names left out of the v30 data copy: ObjectKey is written explicitly first, and the
		/// other two are not read from the old table.
		/// </summary>
		private static readonly List <string> MIGRATION_30_EXCLUDE_FIELDS_UPDATE = new List <string> {
			"ObjectKey",
			"GridIconUriString",
			"BackgroundImageUrlString"
		};

		/// <summary>
		/// Names left out of the v30 column list: ObjectKey and Type come from the header, and
		/// BackgroundImageUrlString is added later by v31.
		/// </summary>
		private static readonly List <string> MIGRATION_30_EXCLUDE_FIELDS_CREATE = new List <string> {
			"ObjectKey",
			"Type",
			"BackgroundImageUrlString"
		};

		private static string GenerateObjectModelsTable_v30 (string name)
		{
			StringBuilder sb = new StringBuilder ();

			var properties = GetObjectModelsProperties ();

			sb.AppendFormat (
@"CREATE TABLE {0} (
    Type TEXT NOT NULL,
    ObjectKey TEXT PRIMARY KEY NOT NULL,

    -- The following fields are generated by unioning CIL properties
    -- marked with SelbevioSerializableAttribute found on the types:
    --
", name);

			foreach (var type in types_to_store_offline) {
				sb.AppendFormat ("    --    {0}\n", type.FullName);
			}

			sb.AppendLine ();

			foreach (var property in properties.OrderBy (property => property.Value.Name)) {
				if (MIGRATION_30_EXCLUDE_FIELDS_CREATE.Contains (property.Value.Name)) {
					continue;
				}

				sb.AppendFormat ("    {0} {1},\n", property.Value.Name, SqliteTypeConverter.GetSqliteColumnType (property.Value.PropertyType));
			}

			sb.Length -= 2;
			sb.Append ("\n);");

			return sb.ToString ();
		}

		/// <summary>
		/// OfflineAudio as it stands after v30, used for fresh databases. Here MediaType and
		/// MediaQuality have no DEFAULT clause, unlike the columns added by migrations v28 and v30.
		/// </summary>
		private static string GenerateOfflineAudioTable_v30 ()
		{
			return "CREATE TABLE OfflineAudio (\n    TrackKey TEXT NOT NULL PRIMARY KEY,\n    Version INT NOT NULL,\n    PlaybackKey BLOB NOT NULL,\n    MediaType STRING NOT NULL,\n    MediaQuality INT NOT NULL\n);";
		}

		/// <summary>
		/// Used only by migration v19; GenerateCurrentSchema does not include it.
		/// </summary>
		private static string GenerateCollectionKeysTable_v19 ()
		{
			return "CREATE TABLE CollectionKeys (ObjectKey TEXT NOT NULL PRIMARY KEY, Offline BOOL NOT NULL, Version INT NOT NULL);";
		}

		/// <summary>
		/// Used by migration v28; IF NOT EXISTS lets the create pass if the table is already there.
		/// </summary>
		private static string GenerateSyncKeysTable_v28 ()
		{
			return "CREATE TABLE IF NOT EXISTS SyncKeys (ObjectKey TEXT NOT NULL PRIMARY KEY, DateTimeAdded TEXT NOT NULL, Version INT NOT NULL);";
		}

		private static string GenerateFavoriteKeysTable_v28 ()
		{
			return "CREATE TABLE IF NOT EXISTS FavoriteKeys (ObjectKey TEXT NOT NULL PRIMARY KEY, DateTimeAdded TEXT NOT NULL, Version INT NOT NULL);";
		}

		/// <summary>
		/// The v32 layout, used for fresh databases; it matches the temp tables built in
		/// ConvertDateTimeAddedAndAddSortId.
		/// </summary>
		private static string GenerateSyncKeysTable_v32 ()
		{
			return "CREATE TABLE SyncKeys (ObjectKey TEXT NOT NULL PRIMARY KEY, DateTimeAdded INT NOT NULL, SortId INT, Version INT NOT NULL, UNIQUE(ObjectKey, Version) ON CONFLICT REPLACE);";
		}

		private static string GenerateFavoriteKeysTable_v32 ()
		{
			return "CREATE TABLE FavoriteKeys (ObjectKey TEXT NOT NULL PRIMARY KEY, DateTimeAdded INT NOT NULL, SortId INT, Version INT NOT NULL, UNIQUE(ObjectKey, Version) ON CONFLICT REPLACE);";
		}

		/// <summary>
		/// Statement order for fresh databases, with each table before its indexes. ObjectModels
		/// uses the v11 generator over the current reflected properties. This same sequence is what
		/// the static constructor hashes.
		/// </summary>
		private static IEnumerable <string> GenerateCurrentSchema ()
		{
			yield return GenerateObjectKeysTable_v5 ("ObjectKeys");
			foreach (var index in GenerateObjectKeysIndexes_v5()) {
				yield return index;
			}

			yield return GenerateObjectModelsTable_v11 ("ObjectModels");
			foreach (var index in GenerateObjectModelsIndexes_v9 ()) {
				yield return index;
			}

			yield return GenerateOfflineAudioTable_v30 ();
			yield return GenerateSyncKeysTable_v32 ();
			yield return GenerateFavoriteKeysTable_v32 ();
		}
	}
}
