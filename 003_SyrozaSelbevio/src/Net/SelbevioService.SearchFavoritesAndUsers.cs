/*
 * Wraps one call each of the remote service's API for an artist's tracks, search, favorites,
 * synced items, activity, charts and users. Each method turns its nullable enum options into the
 * lowercase or camelCase strings the service expects and throws ArgumentException for any enum
 * value its switch does not list. It replaces extras with the result of GetExtras, then builds an
 * alternating name/value list with QP(true, ...). That list goes to Invoke, InvokeCached,
 * InvokeSearch or InvokeGetActivityStream together with the caller's callback. List-returning
 * methods hand back the ListModel those helpers return; void methods deliver their result only
 * through the callback.
 */
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using System;
using System.Collections.Generic;
using System.Linq;

using Hyena.Data;
using Hyena.Json;
using Hyena.Net;
using Syroza.Data;
using Hyena;
using Hyena.Net.OAuth;
using Syroza.Selbevio.Data.Updates;

namespace Syroza.Selbevio.Net
{
    public abstract partial class SelbevioService : OAuthWebService
    {
/// <summary>
/// Lists an artist's tracks as Track items through the remote getTracksForArtist call. The overload
/// below sends exactly the same request but yields Source items, so the callback's generic type
/// alone picks the overload, and a bare null callback needs a cast to compile.
/// </summary>
public virtual ListModel<Track> GetTracksForArtist(SelbevioResultCallback<ListModel<Track>> callback, ObjectKey artist, bool? appears_on = null, int? start = null, int? count = null, GetTracksForArtist_Sort? sort = null, string query = null, string extras = null)
{string sort_value = null;
// A null sort leaves sort_value null, so QP receives a null value for "sort" and the service's
// default order applies. For example, GetTracksForArtist_Sort.PlayCount becomes "playCount".
if (sort != null) {
switch (sort.Value) {
case GetTracksForArtist_Sort.ReleaseDate: sort_value = "releaseDate"; break;
case GetTracksForArtist_Sort.PlayCount: sort_value = "playCount"; break;
case GetTracksForArtist_Sort.Name: sort_value = "name"; break;
default:
// This branch is reached only by an enum value outside the three listed members, such as an
// integer cast to the enum type.
throw new ArgumentException("sort", "invalid value: " + sort.ToString());
}
}
// Every method here that takes extras passes it through GetExtras first and sends the returned
// string rather than the caller's value.
extras = GetExtras(extras);
// The true first argument to QP is passed unchanged by every call in this class. The pairs that
// follow are wire name, then value; the nullable ints and bools go in as they are.
return Invoke<Track>("getTracksForArtist", QP(true, "artist", artist, "appears_on", appears_on, "start", start, "count", count, "sort", sort_value, "query", query, "extras", extras), callback);
}
/// <summary>
/// Sends the same getTracksForArtist request as the Track overload above, with identical sort
/// mapping, but asks Invoke for Source elements, so the result list is typed for playback sources.
/// </summary>
public virtual ListModel<Source> GetTracksForArtist(SelbevioResultCallback<ListModel<Source>> callback, ObjectKey artist, bool? appears_on = null, int? start = null, int? count = null, GetTracksForArtist_Sort? sort = null, string query = null, string extras = null)
{string sort_value = null;
if (sort != null) {
switch (sort.Value) {
case GetTracksForArtist_Sort.ReleaseDate: sort_value = "releaseDate"; break;
case GetTracksForArtist_Sort.PlayCount: sort_value = "playCount"; break;
case GetTracksForArtist_Sort.Name: sort_value = "name"; break;
default:
throw new ArgumentException("sort", "invalid value: " + sort.ToString());
}
}
extras = GetExtras(extras);
return Invoke<Source>("getTracksForArtist", QP(true, "artist", artist, "appears_on", appears_on, "start", start, "count", count, "sort", sort_value, "query", query, "extras", extras), callback);
}
/// <summary>
/// Runs a free-text search over the given object types. Unlike the other list calls, the result
/// goes through InvokeSearch rather than Invoke&lt;T&gt;, so the parsing of mixed result kinds is
/// left to that helper.
/// </summary>
public virtual ListModel<ObjectModel> Search(SelbevioResultCallback<ListModel<ObjectModel>> callback, string query, IEnumerable<string> types, bool? never_or = null, int? start = null, int? count = null, string extras = null)
{extras = GetExtras(extras);
// types is required here and is flattened with Join(",") into a single parameter. For example, the
// types "artists" and "tracks" yield one "types" value holding both, separated by a comma.
return InvokeSearch("search", QP(true, "query", query, "types", types.Join(","), "never_or", never_or, "start", start, "count", count, "extras", extras), callback);
}
/// <summary>
/// Fetches suggestions for a partial query, optionally limited to one country. The country enum is
/// mapped member by member to the same two-letter text, so SearchSuggestions_CountryCode.GB is sent
/// as "GB".
/// </summary>
public virtual ListModel<ObjectModel> SearchSuggestions(SelbevioResultCallback<ListModel<ObjectModel>> callback, string query, IEnumerable<string> types = null, SearchSuggestions_CountryCode? countryCode = null, string extras = null)
{string countryCode_value = null;
// A null countryCode sends no country value. Each member added to the enum also needs a case
// below, or calls with it will throw.
if (countryCode != null) {
switch (countryCode.Value) {
case SearchSuggestions_CountryCode.BE: countryCode_value = "BE"; break;
case SearchSuggestions_CountryCode.FR: countryCode_value = "FR"; break;
case SearchSuggestions_CountryCode.BB: countryCode_value = "BB"; break;
case SearchSuggestions_CountryCode.BM: countryCode_value = "BM"; break;
case SearchSuggestions_CountryCode.BO: countryCode_value = "BO"; break;
case SearchSuggestions_CountryCode.JM: countryCode_value = "JM"; break;
case SearchSuggestions_CountryCode.WS: countryCode_value = "WS"; break;
case SearchSuggestions_CountryCode.BR: countryCode_value = "BR"; break;
case SearchSuggestions_CountryCode.FI: countryCode_value = "FI"; break;
case SearchSuggestions_CountryCode.FJ: countryCode_value = "FJ"; break;
case SearchSuggestions_CountryCode.NI: countryCode_value = "NI"; break;
case SearchSuggestions_CountryCode.NL: countryCode_value = "NL"; break;
case SearchSuggestions_CountryCode.NO: countryCode_value = "NO"; break;
case SearchSuggestions_CountryCode.VU: countryCode_value = "VU"; break;
case SearchSuggestions_CountryCode.NZ: countryCode_value = "NZ"; break;
case SearchSuggestions_CountryCode.LU: countryCode_value = "LU"; break;
case SearchSuggestions_CountryCode.AI: countryCode_value = "AI"; break;
case SearchSuggestions_CountryCode.NR: countryCode_value = "NR"; break;
case SearchSuggestions_CountryCode.GT: countryCode_value = "GT"; break;
case SearchSuggestions_CountryCode.CO: countryCode_value = "CO"; break;
case SearchSuggestions_CountryCode.GR: countryCode_value = "GR"; break;
case SearchSuggestions_CountryCode.CL: countryCode_value = "CL"; break;
case SearchSuggestions_CountryCode.CA: countryCode_value = "CA"; break;
case SearchSuggestions_CountryCode.GY: countryCode_value = "GY"; break;
case SearchSuggestions_CountryCode.CZ: countryCode_value = "CZ"; break;
case SearchSuggestions_CountryCode.CY: countryCode_value = "CY"; break;
case SearchSuggestions_CountryCode.GD: countryCode_value = "GD"; break;
case SearchSuggestions_CountryCode.GB: countryCode_value = "GB"; break;
case SearchSuggestions_CountryCode.CR: countryCode_value = "CR"; break;
case SearchSuggestions_CountryCode.HU: countryCode_value = "HU"; break;
case SearchSuggestions_CountryCode.SR: countryCode_value = "SR"; break;
case SearchSuggestions_CountryCode.SV: countryCode_value = "SV"; break;
case SearchSuggestions_CountryCode.SK: countryCode_value = "SK"; break;
case SearchSuggestions_CountryCode.SI: countryCode_value = "SI"; break;
case SearchSuggestions_CountryCode.KY: countryCode_value = "KY"; break;
case SearchSuggestions_CountryCode.SG: countryCode_value = "SG"; break;
case SearchSuggestions_CountryCode.SE: countryCode_value = "SE"; break;
case SearchSuggestions_CountryCode.DO: countryCode_value = "DO"; break;
case SearchSuggestions_CountryCode.DM: countryCode_value = "DM"; break;
case SearchSuggestions_CountryCode.DK: countryCode_value = "DK"; break;
case SearchSuggestions_CountryCode.HR: countryCode_value = "HR"; break;
case SearchSuggestions_CountryCode.DE: countryCode_value = "DE"; break;
case SearchSuggestions_CountryCode.HT: countryCode_value = "HT"; break;
case SearchSuggestions_CountryCode.KN: countryCode_value = "KN"; break;
case SearchSuggestions_CountryCode.HK: countryCode_value = "HK"; break;
case SearchSuggestions_CountryCode.CH: countryCode_value = "CH"; break;
case SearchSuggestions_CountryCode.HN: countryCode_value = "HN"; break;
case SearchSuggestions_CountryCode.LC: countryCode_value = "LC"; break;
case SearchSuggestions_CountryCode.PT: countryCode_value = "PT"; break;
case SearchSuggestions_CountryCode.TT: countryCode_value = "TT"; break;
case SearchSuggestions_CountryCode.PY: countryCode_value = "PY"; break;
case SearchSuggestions_CountryCode.LI: countryCode_value = "LI"; break;
case SearchSuggestions_CountryCode.LV: countryCode_value = "LV"; break;
case SearchSuggestions_CountryCode.TO: countryCode_value = "TO"; break;
case SearchSuggestions_CountryCode.LT: countryCode_value = "LT"; break;
case SearchSuggestions_CountryCode.PA: countryCode_value = "PA"; break;
case SearchSuggestions_CountryCode.PG: countryCode_value = "PG"; break;
case SearchSuggestions_CountryCode.TH: countryCode_value = "TH"; break;
case SearchSuggestions_CountryCode.PE: countryCode_value = "PE"; break;
case SearchSuggestions_CountryCode.PH: countryCode_value = "PH"; break;
case SearchSuggestions_CountryCode.TC: countryCode_value = "TC"; break;
case SearchSuggestions_CountryCode.PL: countryCode_value = "PL"; break;
case SearchSuggestions_CountryCode.VC: countryCode_value = "VC"; break;
case SearchSuggestions_CountryCode.VE: countryCode_value = "VE"; break;
case SearchSuggestions_CountryCode.AG: countryCode_value = "AG"; break;
case SearchSuggestions_CountryCode.VG: countryCode_value = "VG"; break;
case SearchSuggestions_CountryCode.EE: countryCode_value = "EE"; break;
case SearchSuggestions_CountryCode.IS: countryCode_value = "IS"; break;
case SearchSuggestions_CountryCode.IT: countryCode_value = "IT"; break;
case SearchSuggestions_CountryCode.EC: countryCode_value = "EC"; break;
case SearchSuggestions_CountryCode.ZA: countryCode_value = "ZA"; break;
case SearchSuggestions_CountryCode.AR: countryCode_value = "AR"; break;
case SearchSuggestions_CountryCode.AU: countryCode_value = "AU"; break;
case SearchSuggestions_CountryCode.AT: countryCode_value = "AT"; break;
case SearchSuggestions_CountryCode.AW: countryCode_value = "AW"; break;
case SearchSuggestions_CountryCode.IN: countryCode_value = "IN"; break;
case SearchSuggestions_CountryCode.IE: countryCode_value = "IE"; break;
case SearchSuggestions_CountryCode.ID: countryCode_value = "ID"; break;
case SearchSuggestions_CountryCode.ES: countryCode_value = "ES"; break;
case SearchSuggestions_CountryCode.UY: countryCode_value = "UY"; break;
case SearchSuggestions_CountryCode.MC: countryCode_value = "MC"; break;
case SearchSuggestions_CountryCode.US: countryCode_value = "US"; break;
case SearchSuggestions_CountryCode.MY: countryCode_value = "MY"; break;
case SearchSuggestions_CountryCode.MX: countryCode_value = "MX"; break;
case SearchSuggestions_CountryCode.IL: countryCode_value = "IL"; break;
default:
// Any enum value without a case, including a cast integer, ends here before a request is built.
throw new ArgumentException("countryCode", "invalid value: " + countryCode.ToString());
}
}
extras = GetExtras(extras);
// The types default of null is handed to Join unchanged, so what is sent for it depends entirely
// on that extension method.
return Invoke<ObjectModel>("searchSuggestions", QP(true, "query", query, "types", types.Join(","), "countryCode", countryCode_value, "extras", extras), callback);
}
/// <summary>
/// Requests a playback token, optionally for a domain. The string result arrives only through the
/// callback, since the method returns nothing.
/// </summary>
public virtual void GetPlaybackToken(SelbevioResultCallback<string> callback, string domain = null)
{Invoke("getPlaybackToken", QP(true, "domain", domain), callback);
}
/// <summary>
/// Sends all given keys in one request as a single comma-joined "keys" parameter; the bool result
/// comes back through the callback.
/// </summary>
public virtual void AddToFavorites(SelbevioResultCallback<bool> callback, IEnumerable<ObjectKey> keys)
{Invoke("addToFavorites", QP(true, "keys", keys.Join(",")), callback);
}
/// <summary>
/// The same single-request pattern as AddToFavorites, aimed at the addToSynced call.
/// </summary>
public virtual void AddToSynced(SelbevioResultCallback<bool> callback, IEnumerable<ObjectKey> keys)
{Invoke("addToSynced", QP(true, "keys", keys.Join(",")), callback);
}
/// <summary>
/// Lists artists drawn from a user's favorite tracks. A null user sends no user value. This is one
/// of the calls routed through InvokeCached, where useCache (default false) lets the caller opt
/// into a cached result.
/// </summary>
public virtual ListModel<ObjectModel> GetArtistsFromFavoriteTracks(SelbevioResultCallback<ListModel<ObjectModel>> callback, ObjectKey? user = null, string query = null, GetArtistsFromFavoriteTracks_Sort? sort = null, int? start = null, int? count = null, string extras = null, bool useCache = false)
{string sort_value = null;
if (sort != null) {
switch (sort.Value) {
case GetArtistsFromFavoriteTracks_Sort.DateAdded: sort_value = "dateAdded"; break;
case GetArtistsFromFavoriteTracks_Sort.Name: sort_value = "name"; break;
default:
throw new ArgumentException("sort", "invalid value: " + sort.ToString());
}
}
extras = GetExtras(extras);
// Unlike the synced counterpart below, this call goes through InvokeCached and types its elements
// as ObjectModel.
return InvokeCached<ObjectModel>("getArtistsFromFavoriteTracks", QP(true, "user", user, "query", query, "sort", sort_value, "start", start, "count", count, "extras", extras), callback, useCache);
}
/// <summary>
/// Mirrors GetArtistsFromFavoriteTracks for synced tracks, with the same two sort options, but
/// takes no useCache flag and asks Invoke for Artist elements directly.
/// </summary>
public virtual ListModel<Artist> GetArtistsFromSyncedTracks(SelbevioResultCallback<ListModel<Artist>> callback, ObjectKey? user = null, string query = null, GetArtistsFromSyncedTracks_Sort? sort = null, int? start = null, int? count = null, string extras = null)
{string sort_value = null;
if (sort != null) {
switch (sort.Value) {
case GetArtistsFromSyncedTracks_Sort.DateAdded: sort_value = "dateAdded"; break;
case GetArtistsFromSyncedTracks_Sort.Name: sort_value = "name"; break;
default:
throw new ArgumentException("sort", "invalid value: " + sort.ToString());
}
}
extras = GetExtras(extras);
return Invoke<Artist>("getArtistsFromSyncedTracks", QP(true, "user", user, "query", query, "sort", sort_value, "start", start, "count", count, "extras", extras), callback);
}
/// <summary>
/// Gets a user's favorites, optionally filtered to several kinds at once. Each kind is translated
/// on its own and the results are joined into one comma-separated "types" value; for example,
/// Artists and Playlists become "artists" and "playlists".
/// </summary>
public virtual ListModel<ObjectModel> GetFavorites(SelbevioResultCallback<ListModel<ObjectModel>> callback, ObjectKey? user = null, IEnumerable<GetFavorites_Types> types = null, GetFavorites_Sort? sort = null, int? start = null, int? count = null, string extras = null, bool useCache = false)
{List<string> types_value = new List<string>();
if (types != null) {
// The enum values are translated in the order given. A duplicate enum value is added twice,
// because nothing here removes repeats.
foreach (var x in types) {
string elem = null;
switch (x) {
case GetFavorites_Types.Artists: elem = "artists"; break;
case GetFavorites_Types.Labels: elem = "labels"; break;
case GetFavorites_Types.Playlists: elem = "playlists"; break;
case GetFavorites_Types.Stations: elem = "stations"; break;
case GetFavorites_Types.TracksAndAlbums: elem = "tracksAndAlbums"; break;
default:
throw new ArgumentException("types", "invalid value: " + x.ToString());
}
if (elem != null) {
types_value.Add(elem);
}
}
}
// The sort mapping runs only after every types entry has been validated, so an invalid kind throws
// before sort is looked at.
string sort_value = null;
if (sort != null) {
switch (sort.Value) {
case GetFavorites_Sort.PlayCount: sort_value = "playCount"; break;
case GetFavorites_Sort.DateAdded: sort_value = "dateAdded"; break;
case GetFavorites_Sort.Name: sort_value = "name"; break;
default:
throw new ArgumentException("sort", "invalid value: " + sort.ToString());
}
}
extras = GetExtras(extras);
// Goes through InvokeCached, so useCache decides whether a cached result may be used for this same
// parameter set.
return InvokeCached<ObjectModel>("getFavorites", QP(true, "user", user, "types", types_value.Join(","), "sort", sort_value, "start", start, "count", count, "extras", extras), callback, useCache);
}
/// <summary>
/// Lists a user's favorites by one artist as ObjectModel elements. The following overload sends the
/// identical request but types the result as Source, and again only the callback type distinguishes
/// the two.
/// </summary>
public virtual ListModel<ObjectModel> GetFavoritesByArtist(SelbevioResultCallback<ListModel<ObjectModel>> callback, ObjectKey artist, ObjectKey? user = null, GetFavoritesByArtist_Sort? sort = null, int? start = null, int? count = null, string extras = null)
{string sort_value = null;
if (sort != null) {
switch (sort.Value) {
case GetFavoritesByArtist_Sort.PlayCount: sort_value = "playCount"; break;
case GetFavoritesByArtist_Sort.DateAdded: sort_value = "dateAdded"; break;
case GetFavoritesByArtist_Sort.Name: sort_value = "name"; break;
default:
throw new ArgumentException("sort", "invalid value: " + sort.ToString());
}
}
extras = GetExtras(extras);
return Invoke<ObjectModel>("getFavoritesByArtist", QP(true, "artist", artist, "user", user, "sort", sort_value, "start", start, "count", count, "extras", extras), callback);
}
/// <summary>
/// Same request and sort mapping as the ObjectModel overload above; only the element type given to
/// Invoke differs.
/// </summary>
public virtual ListModel<Source> GetFavoritesByArtist(SelbevioResultCallback<ListModel<Source>> callback, ObjectKey artist, ObjectKey? user = null, GetFavoritesByArtist_Sort? sort = null, int? start = null, int? count = null, string extras = null)
{string sort_value = null;
if (sort != null) {
switch (sort.Value) {
case GetFavoritesByArtist_Sort.PlayCount: sort_value = "playCount"; break;
case GetFavoritesByArtist_Sort.DateAdded: sort_value = "dateAdded"; break;
case GetFavoritesByArtist_Sort.Name: sort_value = "name"; break;
default:
throw new ArgumentException("sort", "invalid value: " + sort.ToString());
}
}
extras = GetExtras(extras);
return Invoke<Source>("getFavoritesByArtist", QP(true, "artist", artist, "user", user, "sort", sort_value, "start", start, "count", count, "extras", extras), callback);
}
/// <summary>
/// Lists synced items, optionally limited to one kind and sorted. Unlike GetFavorites, only a
/// single type may be given, so type maps to one string rather than a joined list.
/// </summary>
public virtual ListModel<ObjectModel> GetSynced(SelbevioResultCallback<ListModel<ObjectModel>> callback, ObjectKey? user = null, GetSynced_Type? type = null, GetSynced_Sort? sort = null, int? start = null, int? count = null, string extras = null)
{string type_value = null;
// Both type and sort are optional and are validated separately, with type first, so an invalid
// type throws before sort is examined.
if (type != null) {
switch (type.Value) {
case GetSynced_Type.TracksAndAlbums: type_value = "tracksAndAlbums"; break;
case GetSynced_Type.Playlists: type_value = "playlists"; break;
default:
throw new ArgumentException("type", "invalid value: " + type.ToString());
}
}
string sort_value = null;
if (sort != null) {
switch (sort.Value) {
case GetSynced_Sort.PlayCount: sort_value = "playCount"; break;
case GetSynced_Sort.DateAdded: sort_value = "dateAdded"; break;
case GetSynced_Sort.Name: sort_value = "name"; break;
default:
throw new ArgumentException("sort", "invalid value: " + sort.ToString());
}
}
extras = GetExtras(extras);
// The user, type and sort values are passed as they are; null values go to QP like any other.
return Invoke<ObjectModel>("getSynced", QP(true, "user", user, "type", type_value, "sort", sort_value, "start", start, "count", count, "extras", extras), callback);
}
/// <summary>
/// Lists a user's synced items by one artist. Only DateAdded and Name are accepted for sort here,
/// with no PlayCount member.
/// </summary>
public virtual ListModel<ObjectModel> GetSyncedByArtist(SelbevioResultCallback<ListModel<ObjectModel>> callback, ObjectKey artist, ObjectKey? user = null, GetSyncedByArtist_Sort? sort = null, int? start = null, int? count = null, string extras = null)
{string sort_value = null;
if (sort != null) {
switch (sort.Value) {
case GetSyncedByArtist_Sort.DateAdded: sort_value = "dateAdded"; break;
case GetSyncedByArtist_Sort.Name: sort_value = "name"; break;
default:
throw new ArgumentException("sort", "invalid value: " + sort.ToString());
}
}
extras = GetExtras(extras);
return Invoke<ObjectModel>("getSyncedByArtist", QP(true, "artist", artist, "user", user, "sort", sort_value, "start", start, "count", count, "extras", extras), callback);
}
/// <summary>
/// Removes every given key in one request, using the same comma-joined "keys" form as
/// AddToFavorites.
/// </summary>
public virtual void RemoveFromFavorites(SelbevioResultCallback<bool> callback, IEnumerable<ObjectKey> keys)
{Invoke("removeFromFavorites", QP(true, "keys", keys.Join(",")), callback);
}
/// <summary>
/// Counterpart of AddToSynced: the keys go out as one comma-joined parameter and the bool result
/// comes through the callback.
/// </summary>
public virtual void RemoveFromSynced(SelbevioResultCallback<bool> callback, IEnumerable<ObjectKey> keys)
{Invoke("removeFromSynced", QP(true, "keys", keys.Join(",")), callback);
}
/// <summary>
/// Fetches an activity stream for a user and scope. The result is an UpdateSet rather than a list,
/// delivered through the callback by the dedicated InvokeGetActivityStream helper.
/// </summary>
public virtual void GetActivityStream(SelbevioResultCallback<UpdateSet> callback, ObjectKey user, string scope, string last_id = null, int? count = null, IEnumerable<int> types = null, string extras = null)
{extras = GetExtras(extras);
// types is a list of integer codes joined with commas. As with SearchSuggestions, its null default
// reaches Join unchanged.
InvokeGetActivityStream("getActivityStream", QP(true, "user", user, "scope", scope, "last_id", last_id, "count", count, "types", types.Join(","), "extras", extras), callback);
}
/// <summary>
/// Gets heavy-rotation items for a user or for their friends, optionally of one kind. It is cached
/// on request through useCache like GetFavorites.
/// </summary>
public virtual ListModel<ObjectModel> GetHeavyRotation(SelbevioResultCallback<ListModel<ObjectModel>> callback, ObjectKey? user = null, GetHeavyRotation_Type? type = null, bool? friends = null, int? limit = null, int? index = null, int? count = null, string extras = null, bool useCache = false)
{string type_value = null;
if (type != null) {
switch (type.Value) {
case GetHeavyRotation_Type.Albums: type_value = "albums"; break;
case GetHeavyRotation_Type.Stations: type_value = "stations"; break;
case GetHeavyRotation_Type.Playlists: type_value = "playlists"; break;
case GetHeavyRotation_Type.Tracks: type_value = "tracks"; break;
case GetHeavyRotation_Type.Artists: type_value = "artists"; break;
default:
throw new ArgumentException("type", "invalid value: " + type.ToString());
}
}
extras = GetExtras(extras);
// The method's index parameter is sent under the wire name "start", while limit and count go out
// as separate parameters under their own names.
return InvokeCached<ObjectModel>("getHeavyRotation", QP(true, "user", user, "type", type_value, "friends", friends, "limit", limit, "start", index, "count", count, "extras", extras), callback, useCache);
}
/// <summary>
/// Takes only a count and extras and sends no user, so the request relies on whichever account the
/// service is authenticated for. It is cached on request through useCache.
/// </summary>
public virtual ListModel<ObjectModel> GetKeepListening(SelbevioResultCallback<ListModel<ObjectModel>> callback, int? count = null, string extras = null, bool useCache = false)
{extras = GetExtras(extras);
return InvokeCached<ObjectModel>("getKeepListening", QP(true, "count", count, "extras", extras), callback, useCache);
}
/// <summary>
/// Lists new album releases for an optional time window; for example, GetNewReleases_Time.Twoweeks
/// is sent as "twoweeks".
/// </summary>
public virtual ListModel<Album> GetNewReleases(SelbevioResultCallback<ListModel<Album>> callback, GetNewReleases_Time? time = null, int? start = null, int? count = null, string extras = null)
{string time_value = null;
if (time != null) {
switch (time.Value) {
case GetNewReleases_Time.Thisweek: time_value = "thisweek"; break;
case GetNewReleases_Time.Overview: time_value = "overview"; break;
case GetNewReleases_Time.Lastweek: time_value = "lastweek"; break;
case GetNewReleases_Time.Twoweeks: time_value = "twoweeks"; break;
default:
throw new ArgumentException("time", "invalid value: " + time.ToString());
}
}
// After the time value is validated, the request is typed to Album elements, unlike the
// ObjectModel lists elsewhere.
extras = GetExtras(extras);
return Invoke<Album>("getNewReleases", QP(true, "time", time_value, "start", start, "count", count, "extras", extras), callback);
}
/// <summary>
/// Gets top charts for an object type. type is required and is not run through a switch here, so
/// turning the ObjectType into text is left entirely to QP.
/// </summary>
public virtual ListModel<ObjectModel> GetTopCharts(SelbevioResultCallback<ListModel<ObjectModel>> callback, ObjectType type, int? start = null, int? count = null, string extras = null)
{extras = GetExtras(extras);
return Invoke<ObjectModel>("getTopCharts", QP(true, "type", type, "start", start, "count", count, "extras", extras), callback);
}
/// <summary>
/// Adds a single user as a friend; the bool result comes back through the callback.
/// </summary>
public virtual void AddFriend(SelbevioResultCallback<bool> callback, ObjectKey user)
{Invoke("addFriend", QP(true, "user", user), callback);
}
/// <summary>
/// Fetches the signed-in user under the wire name "currentUser". ignoreMaintenanceMode is the only
/// flag in this class passed as an extra Invoke argument instead of a query parameter.
/// </summary>
public virtual void GetCurrentUser(SelbevioResultCallback<User> callback, string extras = null, bool ignoreMaintenanceMode = false)
{extras = GetExtras(extras);
Invoke<User>("currentUser", QP(true, "extras", extras), callback, ignoreMaintenanceMode);
}
/// <summary>
/// Looks up a user by email or vanity name. Nothing here requires either to be set, so both may be
/// sent null, and the service decides how to match when both are present.
/// </summary>
public virtual void FindUser(SelbevioResultCallback<User> callback, string email = null, string vanityName = null, string extras = null)
{extras = GetExtras(extras);
Invoke<User>("findUser", QP(true, "email", email, "vanityName", vanityName, "extras", extras), callback);
}
/// <summary>
/// Counterpart of AddFriend: it sends one user key to removeFriend and reports the bool result
/// through the callback.
/// </summary>
public virtual void RemoveFriend(SelbevioResultCallback<bool> callback, ObjectKey user)
{Invoke("removeFriend", QP(true, "user", user), callback);
}
    }
}
