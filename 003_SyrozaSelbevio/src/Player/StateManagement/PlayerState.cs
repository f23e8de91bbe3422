/*
 * Holds the player's current source, the station kept beside it, playback keys, mode flags,
 * positions and the queue, and converts all of it to and from JSON. Loading runs through the
 * JsonObject constructor (also reached by implicit conversion), which reads an optional
 * "playerState" section and an optional "queue" section. Saving runs through the implicit
 * conversion to JsonObject, which rebuilds those sections and serializes each model by reflection
 * in SerializeSource. GetCondensedState builds a smaller form that carries keys instead of full
 * models. While the station is the current source, the two positions move together.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Hyena;
using Hyena.Json;

using Syroza.Data;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.UI;
using Math = System.Math;

namespace Syroza.Selbevio.Player.StateManagement {
    internal sealed class PlayerState {
	const string TAG = "PlayerState";
	/// <summary>
	/// ShouldPersistTracks uses this limit: the current source's tracks are written inline only
	/// when there are at most this many, or when the source has no track keys.
	/// </summary>
	const int MAX_SOURCE_TRACK_COUNT = 20;
	
	public PlayerState ()
	{
	    // A version of -1 marks a section that was never loaded; LoadPlayerState and LoadQueue set
	    // -1 again when their section is missing.
	    Version = -1;
	    QueueVersion = -1;
	}

	public PlayerState (JsonObject jsonData)
	    : this ()
	{
	    // A null document leaves an empty state with both versions at -1 and no station.
	    if (jsonData == null)
		return;

	    LoadPlayerState (jsonData.GetValueOrDefault<JsonObject> ("playerState"));
	    LoadQueue (jsonData.GetValueOrDefault<JsonObject> ("queue"));
	}
	
	public Source CurrentSource { get; private set; }
	public List<PlaybackKey> PlaybackKeys { get; private set; }
	public bool OfflineOnly { get; private set; }
	/// <summary>
	/// Yields the current source's tracks only when they are loaded, fully inflated and match the
	/// key count (or there are no keys); for example, 30 keys with 25 tracks yields null, so
	/// partial lists are never persisted.
	/// </summary>
	Data.Models.ListModel<Track> Tracks {
	    get {
		var source = CurrentSource;
		if (source != null && source.HasLoadedTracks && source.Tracks.IsFullyInflated) {
		    if (source.TrackKeys == null || source.Tracks.Count == source.TrackKeys.Length)
			return source.Tracks;
		}

		return null;
	    }
	}
	public List<ObjectKey> Queue { get; set; }
	public RepeatMode Repeat { get; set; }
	public bool Shuffle { get; set; }
	public bool AutoPlay { get; set; }
	public int Version { get; set; }
	public int QueueVersion { get; set; }
	int current_source_position;
	/// <summary>
	/// Setting this while the station is the current source also moves the station position, so
	/// setting it to 7 leaves both at 7.
	/// </summary>
	public int CurrentSourcePosition {
	    get { return current_source_position; }
	    set {
		if (value < 0)
		    throw new ArgumentOutOfRangeException ("negative position");
		
		current_source_position = value;
		if (IsStationCurrentSource)
		    current_station_position = value;
	    }
	}
	
	int current_station_position;
	/// <summary>
	/// The station position can be set directly only while another source is current; otherwise it
	/// must change through CurrentSourcePosition.
	/// </summary>
	public int CurrentStationPosition {
	    get { return current_station_position; }
	    set {
		if (value < 0)
		    throw new ArgumentOutOfRangeException ("negative position");
		if (IsStationCurrentSource)
		    throw new InvalidOperationException ("Adjusting station position while it is the current source");

		current_station_position = value;
	    }
	}

	/// <summary>
	/// Reads 0 when there is no station or it has no presets; the setter silently ignores
	/// out-of-range values, so with 3 presets a value of 3 is dropped.
	/// </summary>
	public int PresetIndex {
	    get {
		return Station != null && Station.HasPresets
		    ? Station.PresetIndex : 0;
	    }
	    set {
		if (Station != null && Station.HasPresets
		    && value >= 0 && value < Station.AvailablePresets.Count)
		    Station.PresetIndex = value;
	    }
	}

	public Station Station { get; private set; }
	/// <summary>
	/// A station with an empty name counts as no station, and an Empty current key never matches,
	/// so two Empty keys do not make this true.
	/// </summary>
	public bool IsStationCurrentSource {
	    get {
		var current_key = CurrentSource == null
		    ? ObjectKey.Empty
		    : CurrentSource.ObjectKey;

		var station_key = ObjectKey.Empty;
		if (Station != null && !String.IsNullOrEmpty (Station.Name))
		    station_key = Station.ObjectKey;

		return current_key != ObjectKey.Empty && current_key == station_key;
	    }
	}

	public void SetCurrentSource (Source source, List<PlaybackKey> keys, bool offlineOnly)
	{
	    // Keys must be null exactly when the source is null.
	    if (source != null && keys == null)
		throw new ArgumentNullException ("keys");
	    if (source == null && keys != null)
		throw new ArgumentException ("If our source is null, keys should be null");
	    
	    var key = source != null ? source.ObjectKey : ObjectKey.Empty;
	    // IsStationCurrentSource is read before CurrentSource changes, so the station position
	    // resets to 0 only when a station was current and a station with a different key replaces
	    // it.
	    if (IsStationCurrentSource && source is Station) {
		if (Station == null || Station.ObjectKey != key)
		    current_station_position = 0;
	    }

	    CurrentSource = source;
	    PlaybackKeys = keys;
	    OfflineOnly = offlineOnly;

	    // Only station sources replace Station; any other source leaves the remembered station in
	    // place.
	    var station = source as Station;
	    if (station != null)
		Station = station;
	}

	public void SetStation (ObjectKey key, Action callback)
	{
	    // The position resets before the lookup, and the callback runs only after Station has been
	    // assigned in either branch; a failed lookup falls back to a model loaded by key.
	    current_station_position = 0;
	    if (key != ObjectKey.Empty) {
		Session.ObjectModels.GetSource<Station> (key, station => {
			Station = station ?? ModelFactory.Load<Station> (
				ObjectType.FromRealType (typeof (Station), false),
				key, o => {});
			
			callback ();
		}, true);
	    } else {
		Station = new Station (key);
		callback ();
	    }
	}

	/// <summary>
	/// Station track keys are written as strings, and when the station is the current source the
	/// same array is reused as the current source's tracks; queue entries become objects holding
	/// only a "key".
	/// </summary>
	public void GetCondensedState (out JsonObject playerState, out JsonArray queuedSources)
	{
	    var jsonStationState = new JsonObject ();
	    var jsonStationTracks = new JsonArray ();
	    // A station without track keys is written as a null "station" entry.
	    if (Station != null && Station.TrackKeys != null) {
		foreach (var key in Station.TrackKeys)
		    jsonStationTracks.Add (key.ToString ());

		var jsonStation = new JsonObject {
		    {"key", Station.ObjectKey.ToString ()},
		    {"tracks", jsonStationTracks},
		    {"count", Station.TrackKeys.Length},
		    {"currentPosition", CurrentStationPosition},
		};

		if (Station.HasPresets)
		    jsonStation ["presetIndex"] = PresetIndex;
		if (Station.HasRestrictions)
		    jsonStation ["restrictions"] = Station.GetRestrictionsJson ();

		jsonStationState ["station"] = jsonStation;
	    } else {
		jsonStationState ["station"] = null;
	    }
	    
	    jsonStationState ["shuffle"] = Shuffle;
	    jsonStationState ["repeat"] = Repeat;
	    jsonStationState ["autoPlay"] = AutoPlay;
	    
	    if (CurrentSource != null) {
		var current_source = new JsonObject {
		    {"key", CurrentSource.ObjectKey.ToString ()},
		    {"currentPosition", CurrentSourcePosition}
		};

		if (IsStationCurrentSource) {
		    current_source ["tracks"] = jsonStationTracks;
		    if (Station.HasPresets)
			current_source ["presetIndex"] = PresetIndex;
		}

		jsonStationState ["currentSource"] = current_source;
	    }

	    var jsonQueuedSources = new JsonArray ();
	    if (Queue != null)
		foreach (var source in Queue)
		    jsonQueuedSources.Add (new Dictionary<string, string> { {"key", source.ToString ()} });
	    
	    queuedSources = jsonQueuedSources;
	    playerState = jsonStationState;
	}

	void LoadPlayerState (JsonObject json)
	{
	    if (json == null) {
		Version = -1;
		return;
	    }
	    
	    Version = json.GetValueOrDefault<int> ("version");
	    Repeat = (RepeatMode)json.GetValueOrDefault<int> ("repeat");
	    Shuffle = json.GetValueOrDefault<bool> ("shuffle");
	    AutoPlay = json.GetValueOrDefault<bool> ("autoPlay");

	    // The current source is rebuilt by ModelFactory from the stored "currentSource" object.
	    var json_source = json.GetValueOrDefault<JsonObject> ("currentSource");
	    var source = json_source == null ? null : ModelFactory.Load<Source> (json_source);
	    if (source != null) {
		var offline_only = json.GetValueOrDefault<bool> ("offlineOnly");
		var json_playbackkeys = json.GetValueOrDefault<JsonArray> ("mobilePlaybackKeys");
		if (source is TasteProfileStation) {
		    var is_offline_generated = json_source.GetValueOrDefault<bool> ("isOfflineGenerated");
		    Log.Info (TAG, "Loading {0} generated taste profile station",
			      is_offline_generated ? "offline" : "online");
		    (source as TasteProfileStation).IsOfflineGenerated = is_offline_generated;
		}
		    
		Log.Info (TAG, "Loading source: {0}, has playbackKeys: {1}, has tracks: {2}, offline only: {3}",
			  source, json_playbackkeys != null, source.HasTracks, offline_only);
		var keys = new List<PlaybackKey> ();
		// Stored playback keys win; otherwise they are taken from the source, using its offline
		// keys when the state was offline-only.
		if (json_playbackkeys != null) {
		    foreach (JsonObject jk in json_playbackkeys)
			keys.Add ((PlaybackKey)jk);
		} else {
		    try {
			keys = offline_only ? source.OfflinePlaybackKeys : source.PlaybackKeys;
		    } catch (Exception ex) {
			Log.Warning (TAG, ex, "Exception when tyring to get PlaybackKeys for CurrentSource");
			// If reading keys from the source throws, the source is dropped, except a
			// LiveRadioStream, which keeps an empty key list.
			if (!(source is LiveRadioStream))
			    source = null;
		    }
		}
		
		if (source != null) {
		    SetCurrentSource (source, keys, offline_only);
		    var position = json_source.GetValueOrDefault<int> ("currentPosition");
		    // Stored positions are clamped to 0 because the setter throws on negatives.
		    CurrentSourcePosition = Math.Max (position, 0);
		}
	    }
	    
	    // A station current source becomes Station and shares its position; otherwise a separate
	    // "station" section is read, and one without a key gives a placeholder.
	    if (CurrentSource is Station) {
		Station = (Station)CurrentSource;
		current_station_position = CurrentSourcePosition;
	    } else {
		var jsonStation = json.GetValueOrDefault<JsonObject> ("station");
		if (jsonStation != null) {
		    current_station_position = jsonStation.GetValueOrDefault<int> ("currentPosition");
		    var key = jsonStation.GetValueOrDefault<string> ("key");
		    if (!String.IsNullOrEmpty (key))
			Station = ModelFactory.Load<Station> (jsonStation);
		    else
			Station = new Station (ObjectKey.Empty);
		}
	    }
	    
	    // After loading, Station is never null, so later code can read its properties without a
	    // null check.
	    if (Station == null)
		Station = new Station (ObjectKey.Empty);
	    
	    // An auto-play station forces AutoPlay on, whatever the stored flag says.
	    if (CurrentSource is AutoPlayStation || Station is AutoPlayStation)
		AutoPlay = true;
	}

	void LoadQueue (JsonObject json)
	{
	    // A missing queue section leaves Queue untouched and marks its version -1.
	    if (json == null) {
		QueueVersion = -1;
		return;
	    }
	    
	    QueueVersion = json.GetValueOrDefault<int> ("version");
	    
	    var data = json.GetValueOrDefault<JsonArray> ("data");
	    // Missing "data" yields an empty queue rather than null; each entry's "key" string is
	    // wrapped in an ObjectKey.
	    if (data != null) {
		var queue = new List<ObjectKey> (data.Count);
		foreach (JsonObject jobj in data) {
		    var key_string = jobj.GetValueOrDefault<string> ("key");
		    queue.Add (new ObjectKey (key_string));
		}
		
		Queue = queue;
	    } else {
		Queue = new List<ObjectKey> ();
	    }
	}
	
	public static implicit operator PlayerState (JsonObject state)
	{
	    return new PlayerState (state);
	}

	/// <summary>
	/// With 25 tracks and 25 keys the tracks are skipped because the keys suffice; with 25 tracks
	/// and no keys they are kept; null tracks are never persisted.
	/// </summary>
	static bool ShouldPersistTracks(IList<Track> tracks, ObjectKey[] trackKeys)
	{
	    if(tracks == null)
		return false;

	    return tracks.Count <= MAX_SOURCE_TRACK_COUNT || trackKeys == null || trackKeys.Length == 0;
	}
	
	public static implicit operator JsonObject (PlayerState state)
	{
	    // A null state serializes to an empty object.
	    if (state == null)
		return new JsonObject ();

	    var jsonState = new JsonObject ();
	    
	    var jsonStationState = new JsonObject ();
	    var jsonQueue = new JsonObject ();
	    var jsonPlayerState = new JsonObject ();
	    
	    if (state.CurrentSource != null) {
		var current_source = SerializeSource (state.CurrentSource);
		current_source ["currentPosition"] = state.CurrentSourcePosition;
		// Presets and restrictions are attached to the current source only when it is the station.
		if (state.IsStationCurrentSource) {
		    if (state.Station.HasPresets)
			current_source ["availablePresets"] = new JsonArray (
			    state.Station.AvailablePresets.Select (preset => (object)(JsonObject)preset)
			    );
		    if (state.Station.HasRestrictions)
			current_source ["restrictions"] = state.Station.GetRestrictionsJson ();
		}
		if (ShouldPersistTracks (state.Tracks, state.CurrentSource.TrackKeys)) {
		    var tracks = new JsonArray ();
		    foreach (Track track in state.Tracks)
			tracks.Add (SerializeSource (track));
		    current_source ["tracks"] = tracks;
		}
		if (state.CurrentSource is TasteProfileStation)
		    current_source ["isOfflineGenerated"] = (state.CurrentSource as TasteProfileStation).IsOfflineGenerated;
		jsonState ["currentSource"] = current_source;

		var playback_keys = new JsonArray ();
		// PlaybackKeys is non-null here whenever SetCurrentSource set a source, since it rejects a
		// non-null source with null keys.
		foreach (var playback_key in state.PlaybackKeys)
		    playback_keys.Add ((JsonObject)playback_key);
		jsonState ["offlineOnly"] = state.OfflineOnly;
		jsonState ["mobilePlaybackKeys"] = playback_keys;
	    } else {
		jsonState ["currentSource"] = null;
	    }

	    // A placeholder station with an empty name is not written, and loading then creates a
	    // fresh placeholder.
	    if (state.Station != null && !String.IsNullOrEmpty (state.Station.Name)) {
		var station = SerializeSource (state.Station);
		// The station position is written only together with the station's tracks, so a station
		// without tracks loads with position 0.
		if (state.Station.Tracks != null && state.Station.Tracks.Count > 0) {
		    var jsonTracks = new JsonArray ();
		    foreach (Track track in state.Station.Tracks)
			jsonTracks.Add (SerializeSource (track));
		    station ["tracks"] = jsonTracks;
		    station ["currentPosition"] = state.CurrentStationPosition;
		}
		if (state.Station.HasPresets)
		    station ["availablePresets"] = new JsonArray (
			state.Station.AvailablePresets.Select (preset => (object)(JsonObject)preset)
			);
		if (state.Station.HasRestrictions)
		    station ["restrictions"] = state.Station.GetRestrictionsJson ();
		jsonState ["station"] = station;
	    }

	    jsonState ["shuffle"] = state.Shuffle;
	    jsonState ["repeat"] = state.Repeat;
	    jsonState ["autoPlay"] = state.AutoPlay;
	    
	    jsonState ["version"] = state.Version;
	    jsonPlayerState ["playerState"] = jsonState;
	    
	    // Without a queue the "queue" section is omitted, and loading then gives QueueVersion -1.
	    if (state.Queue != null) {
		var jsonQueuedSources = new JsonArray ();
		foreach (ObjectKey queueKey in state.Queue)
		    jsonQueuedSources.Add (new JsonObject {
			{ "key", queueKey.ToString () }
		    });
		
		jsonQueue ["data"] = jsonQueuedSources;
		jsonQueue ["version"] = state.QueueVersion;
		jsonPlayerState ["queue"] = jsonQueue;
	    }

	    return jsonPlayerState;
	}

	/// <summary>
	/// Walks the properties reported by ObjectModelReflection, skipping nested models and model
	/// arrays; other arrays become string lists, numbers and booleans stay as-is, dates use
	/// StringForJsonSerialization, and everything else falls through to the special cases below.
	/// </summary>
	static JsonObject SerializeSource (Source source) {
	    var allowed_props = ObjectModelReflection.GetPropertiesForType (source.GetType ());
	    var stream = new JsonObject ();
	    
	    foreach(var ormp in allowed_props.Values) {
		if (typeof (ObjectModel).IsAssignableFrom (ormp.PropertyType)
		    || typeof (ObjectModel[]).IsAssignableFrom (ormp.PropertyType))
		    continue;
		if (ormp.PropertyType.IsArray) {
		    var val = new JsonArray ();
		    var array_val = ormp.GetValue (source) as Array;
		    if (array_val != null) {
			for (int i = 0; i < array_val.Length; ++i)
			    val.Add (array_val.GetValue (i).ToString ());
		    }

		    stream[ormp.FieldName] = val;
		} else {
		    var val = ormp.GetValue (source);
		    if (val == null) {
			stream[ormp.FieldName] = val;
			continue;
		    }
		    
		    switch (Type.GetTypeCode (val.GetType ())) {
		    case TypeCode.Int16:
		    case TypeCode.UInt16:
		    case TypeCode.Int32:
		    case TypeCode.UInt32:
		    case TypeCode.Int64:
		    case TypeCode.UInt64:
		    case TypeCode.Single:
		    case TypeCode.Double:
		    case TypeCode.Boolean:
			stream[ormp.FieldName] = val;
			break;
		    case TypeCode.DateTime:
			stream[ormp.FieldName] = ((DateTime)val).StringForJsonSerialization ();
			break;
		    default:
			if (val.GetType () == typeof (TimeSpan)) {
			    var time = (TimeSpan)val;
			    // TimeSpans are stored as total seconds, so three and a half minutes becomes 210.
			    stream[ormp.FieldName] = time.TotalSeconds;
			} else if (ormp.FieldName == "badges" && val is string) {
			    // A comma-separated "badges" string becomes an array with empty entries dropped,
			    // so "a,,b," gives ["a","b"].
			    var badges = ((string)(val)).Split (',');
			    stream[ormp.FieldName] = new JsonArray (badges.Where (x => !String.IsNullOrEmpty (x)));
			} else {
			    stream[ormp.FieldName] = val.ToString ();
			}
			break;
		    }
		}
	    }

	    if (source is Station) {
		var station = source as Station;
		int skips;
		int secondsUntilSkipsReset;
		// When both skip fields were written, the pair is replaced by the station's restrictions
		// object.
		if (stream.TryGetValue ("skips", out skips) && stream.TryGetValue ("secondsUntilSkipsReset", out secondsUntilSkipsReset)) {
		    stream.Remove ("skips");
		    stream.Remove ("secondsUntilSkipsReset");
		    stream.Add ("restrictions", station.GetRestrictionsJson ());
		}		
	    }

	    if (source is LiveRadioStream) {
		var live_radio_station = source as LiveRadioStream;
		// Live radio streams also carry their market.
		stream.Add ("market", live_radio_station.Market);
	    }
	    
	    return stream;
	}
    }
}
