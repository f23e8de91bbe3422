// Stand-in of the Selbevio web service (see Server.cs): accounts. Sign-up (a new account is what the
// data's "newAccount" says, never more), the account's own fields, password, address, preferences, terms
// of service version, connected services, the active player, and the applications that may ask for a
// token. Nothing here grants a subscription, a trial or a purchase: only the data file gives an account one.
using System;
using System.Linq;
using System.Net.Mail;
using System.Text.Json.Nodes;

namespace Server {

	static partial class Server {

		static bool IsAddress (string email) => email != null && MailAddress.TryCreate (email, out MailAddress address) && address.Address == email && email.Contains ('.');

		static JsonObject ByEmail (string email)
		{
			return Objects ("s").FirstOrDefault (u => String.Equals ((string) u ["email"], email, StringComparison.OrdinalIgnoreCase));
		}

		static (int, string) WrongPassword () => Failure (400, "wrong password");

		// Answered true when the address is free; a taken (488) or malformed (496) one is an error.
		static (int, string) CheckEmailAddress ()
		{
			var email = Param ("email");
			if (!IsAddress (email))
				return Failure (496, "not an e-mail address: " + email);
			if (ByEmail (email) != null)
				return Failure (488, "an account with this address exists already");
			return Ok (JsonValue.Create (true));
		}

		static (int, string) LetMeKnow ()
		{
			if (!IsAddress (Param ("email")))
				return Failure (496, "not an e-mail address: " + Param ("email"));
			ListIn (data.AsObject (), "waitlist").Add (Param ("email"));
			return Ok (JsonValue.Create (true));
		}

		// A failed sign-up is answered with the fields at fault: {"success":false,"errors":{field:[...]}}.
		static (int, string) SignUp ()
		{
			var errors = new JsonObject ();
			var email = Param ("email");
			if ((bool?) data ["inviteAllowed"] == false)
				errors ["region"] = new JsonArray ("Sign-up is not open where you are.");
			if (!IsAddress (email))
				errors ["email"] = new JsonArray ("Enter a valid e-mail address.");
			else if (ByEmail (email) != null)
				errors ["email"] = new JsonArray ("An account with this address exists already.");
			if ((Param ("password1") ?? "").Length < 6)
				errors ["password1"] = new JsonArray ("The password needs at least 6 characters.");
			if (Param ("firstName") == null || Param ("lastName") == null)
				errors ["name"] = new JsonArray ("Enter your name.");
			if (Bool ("acceptTerms") != true)
				errors ["acceptTerms"] = new JsonArray ("Accept the terms of service.");
			if (errors.Count > 0)
				return Ok (new JsonObject { ["success"] = false, ["errors"] = errors });
			var user = data ["newAccount"]?.DeepClone ().AsObject () ?? new JsonObject ();
			user ["key"] = NewKey ("s");
			user ["type"] = "s";
			user ["email"] = email;
			user ["password"] = Param ("password1");
			user ["username"] = email.Split ('@') [0] + user ["key"];
			user ["acceptedTOS"] = data ["clientDefaultSettings"]["tosVersion"].DeepClone ();
			foreach (var field in new [] { "firstName", "lastName", "birthdate", "gender" })
				user [field] = Param (field);
			data ["users"].AsArray ().Add (user);
			return Ok (new JsonObject { ["success"] = true });
		}

		// The fields sent (an empty one is left as it was); the vanity name is the username, one per account.
		static (int, string) SetUserInfo ()
		{
			var vanity = Param ("vanityName");
			if (vanity != null && Objects ("s").Any (u => u != me && (string) u ["username"] == vanity))
				return Failure (400, "the name " + vanity + " is taken");
			if (vanity != null)
				me ["username"] = vanity;
			foreach (var field in new [] { "firstName", "lastName", "location", "gender" }) {
				if (Param (field) != null)
					me [field] = Param (field);
			}
			return Ok (JsonValue.Create (true));
		}

		static (int, string) ChangeEmail ()
		{
			var email = Param ("newEmail");
			if ((string) me ["password"] != Param ("currentPassword"))
				return WrongPassword ();
			if (!IsAddress (email))
				return Failure (496, "not an e-mail address: " + email);
			if (ByEmail (email) is JsonObject other && other != me)
				return Failure (488, "an account with this address exists already");
			me ["email"] = email;
			return Ok (JsonValue.Create (true));
		}

		static (int, string) ChangePassword ()
		{
			if ((string) me ["password"] != Param ("currentPassword"))
				return WrongPassword ();
			if ((Param ("newPassword") ?? "").Length < 6)
				return Failure (400, "the password needs at least 6 characters");
			me ["password"] = Param ("newPassword");
			return Ok (JsonValue.Create (true));
		}

		// The preferences sent are merged into the account's.
		static (int, string) SavePref ()
		{
			var prefs = me ["prefs"] as JsonObject ?? (JsonObject) (me ["prefs"] = new JsonObject ());
			foreach (var pref in JsonNode.Parse (Param ("prefs") ?? "{}").AsObject ().ToList ())
				prefs [pref.Key] = pref.Value?.DeepClone ();
			return Ok (JsonValue.Create (true));
		}

		static (int, string) SetUserTOSVersion ()
		{
			if (Int ("timestamp") == null)
				return NotFound ("timestamp");
			me ["acceptedTOS"] = Int ("timestamp");
			return Ok (JsonValue.Create (true));
		}

		// A picture for the account or a playlist: kept as a new address of its icon.
		static (int, string) SetPicture (JsonObject owner)
		{
			if (owner == null)
				return NotEditable ();
			var version = ((int?) owner ["iconVersion"] ?? 0) + 1;
			owner ["iconVersion"] = version;
			owner ["icon"] = "/images/" + Key (owner) + ".png?v=" + version;
			// A playlist's new artwork comes back as its icon field, which the app reads.
			if (Type (owner) == "p")
				return Ok (new JsonObject { ["icon"] = "http://" + host + owner ["icon"] });
			return Ok (JsonValue.Create ("http://" + host + owner ["icon"]));
		}

		static (int, string) Connect (string field)
		{
			if (Param ("accessToken") == null && Param ("tokenKey") == null)
				return NotFound ("accessToken");
			// A Twitter token is one Twitter's sign-in gave.
			if (field == "hasTwitter" && !oauth1_tokens.ContainsKey (Param ("tokenKey") ?? ""))
				return NotFound ("tokenKey");
			me [field] = true;
			// Connecting Facebook joins the account to the Facebook login the token names.
			if (field == "hasFacebook" && FacebookAccount (Param ("accessToken")) != null)
				me ["facebookId"] = FacebookAccount (Param ("accessToken"));
			return Ok (new JsonObject { ["result"] = true });
		}

		static (int, string) ApplicationMetadata ()
		{
			var application = (data ["applications"] as JsonArray)?.FirstOrDefault (a => (string) a ["consumerKey"] == Param ("consumer_key"));
			return application == null ? NotFound ("consumer_key") : Ok (new JsonObject { ["name"] = application ["name"].DeepClone () });
		}

		// One player per account: a manual play takes the account over, any other play only when no
		// other player has it.
		static (int, string) UpdateActivePlayer ()
		{
			var player = Param ("deviceid");
			var active = (string) me ["activePlayer"];
			var granted = player != null && (Bool ("manual") == true || active == null || active == player);
			if (granted)
				me ["activePlayer"] = player;
			return Ok (new JsonObject { ["activePlayer"] = granted });
		}

		static (int, string) NotGranted ()
		{
			return Ok (new JsonObject { ["success"] = false, ["message"] = "Only the account's own data gives it a subscription here." });
		}
	}
}
