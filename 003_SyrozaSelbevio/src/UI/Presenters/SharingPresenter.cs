/*
 * Drives a share dialog for one catalog item. It lists the available share channels, loads the
 * item's model until it has a short URL, then fills the view with the link, the title, the
 * subtitles and a default tweet. Posts go to the Selbevio web service with the selected service
 * name. A failed Facebook or Twitter post can trigger a reconnect and one automatic repost once
 * authorization succeeds. View events and the current user's property changes are subscribed in
 * the constructor and must be removed in Dispose. Every asynchronous callback checks Disposed
 * before touching the view.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using Hyena;
using Hyena.Json;

using Syroza;
using Syroza.Data;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.UI.Views;
using Syroza.Selbevio.Local;
using Syroza.Selbevio.Localization;

namespace Syroza.Selbevio.UI.Presenters {
    public class SharingPresenter: Presenter<ISharingView> {
        private const string TAG = "SharingPresenter";
        /// <summary>
        /// Tweet length limit used for both the remaining-character counter and the post button
        /// rule; for example, a 150-character message shows "-10" and disables posting.
        /// </summary>
        private const int TWITTER_CHARS = 140;

        private const string FACEBOOK_SERVICE = "facebook";
        private const string TWITTER_SERVICE = "twitter";
        private const string SELBEVIO_SERVICE = "selbevio";

        /// <summary>
        /// Null until ModelLoaded receives a model with a short URI; posting, copying and SMS all
        /// do nothing while it is null.
        /// </summary>
        private Source source;
        private ShareType current_type;

        /// <summary>
        /// The connecting flags are true while an authorization round trip is in progress, so user
        /// property changes do not overwrite the Connect state. The can_connect flags decide
        /// whether a failed post may start a reconnect.
        /// </summary>
        private bool connecting_facebook, can_connect_facebook;
        private bool connecting_twitter, can_connect_twitter;
        /// <summary>
        /// True between sending a share request and receiving its result; it keeps the post button
        /// disabled so the same item is not posted twice.
        /// </summary>
        private bool is_posting;

        private bool is_artist_program;
        private ObjectKey source_key;
        /// <summary>
        /// Stays null until view_UserChanged receives an affiliate link; it is then sent with every
        /// later share request.
        /// </summary>
        private ObjectKey artist_affiliate_key;

        /// <summary>
        /// Extra field requested on the second load when the first model arrives without a short
        /// URI.
        /// </summary>
        private static readonly string[] SharingExtras = new string[] { "shortUrl" };

        public SharingPresenter (ISharingView view, ObjectType type, ObjectKey sourceKey,
            bool canConnectFacebook = false, bool canConnectTwitter = false,
            bool canSelbevioShare = false, bool supportsSMS = false,
            bool isArtistProgram = false) : base (view, null)
        {
            // The constructor sets up the whole view before any data exists. The source loads
            // asynchronously and reaches the view through ModelLoaded.
            Log.Info (TAG, "Sharing object {0}", sourceKey);

            view.SetTitle (GetShareTitle (type));

            can_connect_facebook = canConnectFacebook;
            can_connect_twitter = canConnectTwitter;

            source_key = sourceKey;
            is_artist_program = isArtistProgram;

            // SMS is offered only when the caller allows it and the view reports that the device
            // can send messages right now.
            supportsSMS &= View.CanSendSMS;

            var shareTypes = new List<LabeledShareType> ();
            if (supportsSMS) {
                shareTypes.Add (new LabeledShareType {
                    Type = ShareType.SMS,
                    Label = Vernacular.Catalog.GetString ("Send as a Text")
                });
            }
            if (canSelbevioShare) {
                shareTypes.Add (new LabeledShareType {
                    Type = ShareType.Selbevio,
                    Label = "Selbevio"
                });
            }
            // Facebook and Twitter appear either when connecting is allowed or when the user
            // already has the account linked, so a linked account is always offered.
            if (canConnectFacebook || Session.CurrentUser.HasFacebook) {
                shareTypes.Add (new LabeledShareType {
                    Type = ShareType.Facebook,
                    Label = "Facebook",
                    HeaderLabel = Vernacular.Catalog.GetString ("Share on Facebook")
                });
            }
            if (canConnectTwitter || Session.CurrentUser.HasTwitter) {
                shareTypes.Add (new LabeledShareType {
                    Type = ShareType.Twitter,
                    Label = "Twitter",
                    HeaderLabel = Vernacular.Catalog.GetString ("Share on Twitter")
                });
            }
            // Link is always added, and it is added last.
            shareTypes.Add (new LabeledShareType {
                Type = ShareType.Link,
                Label = Vernacular.Catalog.GetString ("Link")
            });
            view.SetAvailableTypes (shareTypes);

            view.SetSourceHeaderTitle (Vernacular.Catalog.GetString ("Share"));

            view.SetFacebookShareState (GetShareState (Session.CurrentUser.HasFacebook));
            view.SetConnectFacebookLoading (false);

            view.SetTwitterShareState (GetShareState (Session.CurrentUser.HasTwitter));
            view.SetConnectTwitterLoading (false);

            // Link is the starting selection, which hides the post button.
            SetCurrentType (ShareType.Link);

            view.SetCancelText (Vernacular.Catalog.GetString ("Cancel"));
            // The copy button stays disabled until UpdateSource runs, because there is no URL to
            // copy before then.
            view.SetCopyButtonEnabled (false);

            view.CancelActivated += new System.EventHandler (view_CancelActivated);
            view.CopyActivated += new System.EventHandler (view_CopyActivated);
            view.CopyFinished += new System.EventHandler<CopyEventArgs> (view_CopyFinished);

            view.ShareTypeChanged += new Action<object, ShareType> (view_shareTypeChanged);
            view.PostActivated += new EventHandler (view_PostActivated);

            view.TwitterMessageEdited += new EventHandler (view_TwitterMessageEdited);

            view.ConnectFacebookActivated += new EventHandler (view_ConnectFacebookActivated);
            view.OnFacebookAuthorized += new EventHandler<FacebookLoggedInEventArgs> (view_OnFacebookAuthorized);
            view.OnConnectFacebookFailed += new EventHandler (view_OnConnectFacebookFailed);

            view.ConnectTwitterActivated += new EventHandler (view_ConnectTwitterActivated);
            view.OnTwitterAuthorized += new EventHandler<TwitterEventArgs> (view_OnTwitterAuthorized);
            view.OnConnectTwitterFailed += new EventHandler (view_OnConnectTwitterFailed);

            view.UserChanged += new Action<object, Artist> (view_UserChanged);
            view.SendSMSActivated += new EventHandler (view_SendSMSActivated);

            // The current user outlives this dialog, so this subscription must be removed in
            // Dispose or the user would keep calling into a closed presenter.
            Session.CurrentUser.PropertyChanged += new PropertyChangedEventHandler (user_PropertyChanged);
            // Artist-program sharing always reloads the source, which may matter because affiliate
            // links can change its short URL. Other shares reuse the cached model unless it has
            // expired.
            var load_type = isArtistProgram ? ObjectModelLoadBehavior.Force : ObjectModelLoadBehavior.ForceIfCachedExpired;
            Session.ObjectModels.Get<Source> (source_key, ModelLoaded, load_type);
        }

        /// <summary>
        /// Removes every handler the constructor added. In C#, removing a new delegate with the
        /// same target and method detaches the original subscription.
        /// </summary>
        public override void Dispose ()
        {
            View.CancelActivated -= new System.EventHandler (view_CancelActivated);
            View.CopyActivated -= new System.EventHandler (view_CopyActivated);
            View.CopyFinished -= new System.EventHandler<CopyEventArgs> (view_CopyFinished);

            View.ShareTypeChanged -= new Action<object, ShareType> (view_shareTypeChanged);
            View.PostActivated -= new EventHandler (view_PostActivated);

            View.TwitterMessageEdited -= new EventHandler (view_TwitterMessageEdited);

            View.ConnectFacebookActivated -= new EventHandler (view_ConnectFacebookActivated);
            View.OnFacebookAuthorized -= new EventHandler<FacebookLoggedInEventArgs> (view_OnFacebookAuthorized);
            View.OnConnectFacebookFailed -= new EventHandler (view_OnConnectFacebookFailed);

            View.OnTwitterAuthorized -= new EventHandler<TwitterEventArgs> (view_OnTwitterAuthorized);
            View.ConnectTwitterActivated -= new EventHandler (view_ConnectTwitterActivated);
            View.OnConnectTwitterFailed -= new EventHandler (view_OnConnectTwitterFailed);

            View.UserChanged -= new Action<object, Artist> (view_UserChanged);
            View.SendSMSActivated -= new EventHandler (view_SendSMSActivated);

            Session.CurrentUser.PropertyChanged -= new PropertyChangedEventHandler (user_PropertyChanged);
            base.Dispose ();
        }

        /// <summary>
        /// A linked account shows the Share state; an unlinked one shows Connect.
        /// </summary>
        private ShareServiceState GetShareState(bool hasService)
        {
            return hasService ? ShareServiceState.Share : ShareServiceState.Connect;
        }

        /// <summary>
        /// Picks the dialog title from the object type. For any type not listed it returns null.
        /// </summary>
        private string GetShareTitle (ObjectType type)
        {
            if (type.IsTrack) {
                return Vernacular.Catalog.GetString ("Share this Song");
            } else if (type.IsAlbum) {
                return Vernacular.Catalog.GetString ("Share this Album");
            } else if (type.IsPlaylist) {
                return Vernacular.Catalog.GetString ("Share this Playlist");
            } else if (type.IsArtist) {
                return Vernacular.Catalog.GetString ("Share this Artist");
            } else if (type.IsStation) {
                return Vernacular.Catalog.GetString ("Share this Station");
            } else if (type.IsLiveStation) {
                return Vernacular.Catalog.GetString ("Share this Live Station");
            }

            return null;
        }

        private void UpdateTwitterRemainingChars ()
        {
            // Shows the difference between the limit and the current message length as text, so an
            // over-long message shows a negative number.
            View.SetTwitterRemainingChars ((TWITTER_CHARS - View.TwitterMessage.Length).ToString ());
        }

        /// <summary>
        /// Enables posting only when a source is loaded and no post is in flight. Facebook also
        /// needs a linked account, and Twitter needs a linked account plus a message of 1 to 140
        /// characters. Every other type is always enabled, including Link, whose button is hidden
        /// anyway.
        /// </summary>
        private void UpdatePostButtonEnabled ()
        {
            if (source == null || is_posting) {
                View.SetPostButtonEnabled (false);
            } else if (current_type == ShareType.Facebook) {
                View.SetPostButtonEnabled (Session.CurrentUser.HasFacebook);
            } else if (current_type == ShareType.Twitter) {
                var hasTwitter = Session.CurrentUser.HasTwitter;
                if (hasTwitter) {
                    var len = View.TwitterMessage.Length;
                    hasTwitter = len <= TWITTER_CHARS && len > 0;
                }
                View.SetPostButtonEnabled (hasTwitter);
            } else {
                View.SetPostButtonEnabled (true);
            }
        }

        private void user_PropertyChanged (object sender, PropertyChangedEventArgs e)
        {
            // While a connect is running, the view stays in its Connect/loading state. The
            // authorization callbacks set the final state themselves.
            if (e.PropertyName == "HasFacebook") {
                if (!connecting_facebook) {
                    View.SetFacebookShareState (GetShareState (Session.CurrentUser.HasFacebook));
                }
            } else if (e.PropertyName == "HasTwitter") {
                if (!connecting_twitter) {
                    View.SetTwitterShareState (GetShareState (Session.CurrentUser.HasTwitter));
                }
            }
        }

        private void view_TwitterMessageEdited (object sender, EventArgs args)
        {
            UpdateTwitterRemainingChars ();
            UpdatePostButtonEnabled ();
        }

        /// <summary>
        /// Stores the selection and refreshes the share state of the chosen social service. Then it
        /// shows or hides the post button and recomputes whether the button is enabled.
        /// </summary>
        private void SetCurrentType(ShareType type)
        {
            current_type = type;

            if (type == ShareType.Facebook) {
                View.SetFacebookShareState (GetShareState (Session.CurrentUser.HasFacebook));
            } else if (type == ShareType.Twitter) {
                View.SetTwitterShareState (GetShareState (Session.CurrentUser.HasTwitter));
            }

            View.SetCurrentType (type);

            View.SetPostButtonVisible (type != ShareType.Link);

            UpdatePostButtonEnabled ();
        }

        /// <summary>
        /// Posts to the explicitly given type, or to the current selection when none is given.
        /// Reconnect callbacks pass the type so that a repost goes to the right service whatever
        /// tab is showing.
        /// </summary>
        void Post (ShareType? shareType = null) {
            if (!shareType.HasValue) {
                shareType = current_type;
            }

            // The cancel button turns into "Done" and the keyboard is hidden even when nothing is
            // sent below, for example for SMS or Link.
            View.SetCancelText (Vernacular.Catalog.GetString ("Done"));
            View.HideKeyboard ();

            string service = null;
            string message = null;
            if (shareType == ShareType.Facebook) {
                service = FACEBOOK_SERVICE;
                message = View.FacebookMessage;
            } else if (shareType == ShareType.Twitter) {
                service = TWITTER_SERVICE;
                message = View.TwitterMessage;
            } else if (shareType == ShareType.Selbevio) {
                service = SELBEVIO_SERVICE;
                message = View.SelbevioMessage;
            }

            // Only Facebook, Twitter and Selbevio map to a service. Other types, or a source that
            // is still loading, end here without a request.
            if (service == null || source == null) {
                return;
            }

            is_posting = true;
            UpdatePostButtonEnabled ();

            // The share request carries the user currently chosen in the view as its single
            // target.
            var callToPerform = new List<ObjectKey> { View.ShareUser};

            SelbevioServices.WebService.ShareItem (new SelbevioResultCallback<object> (result => {
                // The result can arrive after the dialog has closed; in that case it is ignored.
                if (Disposed) {
                    return;
                }

                is_posting = false;
                UpdatePostButtonEnabled ();

                // A share counts as successful only when the result is a boxed bool with the value
                // true. A null result or any other payload counts as failure.
                bool success = result != null && result.Result is bool && (bool) result.Result;
                if (success) {
                    string shareMessage = null;
                    // The toast text follows the runtime type of the source. For a type not
                    // listed, the message stays null.
                    if (source is Track) {
                        shareMessage = Vernacular.Catalog.GetString ("Shared song");
                    } else if (source is Album) {
                        shareMessage = Vernacular.Catalog.GetString ("Shared album");
                    } else if (source is Playlist) {
                        shareMessage = Vernacular.Catalog.GetString ("Shared playlist");
                    } else if (source is Artist) {
                        shareMessage = Vernacular.Catalog.GetString ("Shared artist");
                    } else if (source is Station) {
                        shareMessage = Vernacular.Catalog.GetString ("Shared station");
                    } else if (source is LiveRadioStream) {
                        shareMessage = Vernacular.Catalog.GetString ("Shared live station");
                    } else if (source is Label) {
                        shareMessage = Vernacular.Catalog.GetString ("Shared label");
                    }

                    DialogManager.ShowToast (ToastType.Success, shareMessage);
                } else if (service == FACEBOOK_SERVICE && can_connect_facebook && !posting_facebook) {
                    posting_facebook = true;
                    Session.ClearFacebookCredentials ();
                    ConnectFacebook ();
                } else if (service == TWITTER_SERVICE && can_connect_twitter && !posting_twitter) {
                    posting_twitter = true;
                    Session.CurrentUser.HasTwitter = false;
                    ConnectTwitter ();
                } else {
                    // Any other failure shows the service-specific error if the result payload has
                    // one, and clears both retry flags.
                    ShowError (result != null ? result.Result as JsonObject : null, service);
                    posting_facebook = false;
                    posting_twitter = false;
                }
            }), source.ObjectKey, message, service, callToPerform, artist_affiliate_key);
        }

        void view_PostActivated (object sender, EventArgs e) {
            Post ();
        }

        /// <summary>
        /// Set when a failed post started a reconnect; the authorization callbacks read them to
        /// decide whether to call Post again.
        /// </summary>
        bool posting_facebook, posting_twitter;

        /// <summary>
        /// Looks for a message under serviceErrors and then the service name, for example
        /// jsonResponse["serviceErrors"]["twitter"]. If either level is missing or the entry is not
        /// a string, it shows the generic error text.
        /// </summary>
        void ShowError (JsonObject jsonResponse, string service) {
            string title = Vernacular.Catalog.GetString ("Error");
            string displayMessage = null;

            if (jsonResponse != null && jsonResponse.ContainsKey ("serviceErrors")) {
                var serviceErrors = jsonResponse["serviceErrors"] as JsonObject;
                if (serviceErrors != null && serviceErrors.ContainsKey (service)) {
                    displayMessage = serviceErrors[service] as string;
                }
            }

            if (displayMessage == null) {
                displayMessage = Vernacular.Catalog.GetString ("[product_name] encountered an error. Please try again later.");
            }

            DialogManager.Show (title, displayMessage);
        }

        private void view_shareTypeChanged (object sender, ShareType type)
        {
            SetCurrentType (type);
        }

        /// <summary>
        /// Builds the default tweet from a localized template chosen by the runtime type of the
        /// source. Each template gets the hashtag, the item name, and, where one applies, an artist
        /// or owner, followed by the partner Twitter account and the short URL. It returns null for
        /// types not handled here.
        /// </summary>
        private string GetInitialTwitterText(Source source)
        {
            string initialTwitterMessage = null;

            var hashtagText = Vernacular.Catalog.GetString ("#NowPlaying",
                "The hashtag text to be used on Twitter.");

            var type1 = source is Album;
            var type2 = source is Track;

            // For albums and tracks, the artist's Twitter name is used when present, which makes
            // it a mention; otherwise the plain artist name is used.
            if (type1 || type2) {
                var artistName = String.Empty;
                if (type1) {
                    var album = source as Album;
                    artistName = String.IsNullOrEmpty (album.ArtistTwitterName) ?
                        album.ArtistName : album.ArtistTwitterName;
                }
                else if (type2) {
                    var track = source as Track;
                    artistName = String.IsNullOrEmpty (track.ArtistTwitterName) ?
                        track.ArtistName : track.ArtistTwitterName;
                }
                initialTwitterMessage = Vernacular.Catalog.Format (
                    Vernacular.Catalog.GetString ("{0} \"{1}\" by {2} on {3}: {4}",
                    "Default tweet text for sharing an album or track. First parameter is the hashtag, " +
                    "second paramter is album or track, third parameter is artist, fourth parameter " +
                    "is Selbevio Twitter handle, fifth parameter is short URL"),
                    hashtagText, source.Name, artistName,
                    Partner.GetTwitterAccount (Session.CurrentUser), source.ShortUriString);
            } else if (source is Artist) {
                var artist = source as Artist;
                var artistName = String.IsNullOrEmpty (artist.TwitterName) ? artist.Name :
                    artist.TwitterName;
                initialTwitterMessage = Vernacular.Catalog.Format (
                    Vernacular.Catalog.GetString ("{0} {1} on {2}: {3}",
                    "Default tweet text for sharing an artist. First parameter is the hashtag, " +
                    "second parameter is artist name, third parameter is Selbevio Twitter handle," +
                    " fourth parameter is short URL"),
                    hashtagText, artistName, Partner.GetTwitterAccount (Session.CurrentUser),
                    source.ShortUriString);
            } else if (source is Playlist) {
                var playlist = source as Playlist;
                initialTwitterMessage = Vernacular.Catalog.Format (
                    Vernacular.Catalog.GetString ("{0} the playlist \"{1}\" by {2} on {3}: {4}",
                    "Default tweet text for sharing a playlist. First parameter is the hashtag, " +
                    "second parameter is playlist name, third parameter is the playlist author, " +
                    "fourth parameter is Selbevio Twitter handle, fifth parameter is short URL"),
                    hashtagText, playlist.Name, playlist.OwnerName,
                    Partner.GetTwitterAccount (Session.CurrentUser), playlist.ShortUriString);
            } else if (source is Station || source is LiveRadioStream) {
                initialTwitterMessage = Vernacular.Catalog.Format (
                    Vernacular.Catalog.GetString ("{0} {1} on {2}: {3}",
                    "Default tweet text for sharing an station. First parameter is the hashtag, " +
                    "second parameter is station name, third parameter is Selbevio Twitter handle, " +
                    "fourth parameter is short URL"),
                    hashtagText, source.Name, Partner.GetTwitterAccount (Session.CurrentUser),
                    source.ShortUriString);
            } else if (source is Label) {
                initialTwitterMessage = Vernacular.Catalog.Format (
                    Vernacular.Catalog.GetString ("{0} {1} on {2}: {3}",
                    "Default tweet text for sharing a label. First parameter is the hashtag, " +
                    "second parameter is label name, third parameter is Selbevio Twitter handle, " +
                    "fourth parameter is short URL"),
                    hashtagText, source.Name, Partner.GetTwitterAccount (Session.CurrentUser),
                    source.ShortUriString);
            }

            return initialTwitterMessage;
        }

        /// <summary>
        /// Runs as the load callback, possibly twice. The first model may lack a short URI, so the
        /// item is requested again by a typed key with the shortUrl extra, and that result comes
        /// back here. Only a model that has a short URI is stored and shown.
        /// </summary>
        private void ModelLoaded(Source model)
        {
            if (Disposed) {
                return;
            }

            if (model.ShortUri == null) {
                var key = new TypedObjectKey { 
                    Type = "r",
                    Key = source_key
                };
                Session.ObjectModels.GetWithExtras<Source> (key, SharingExtras, ModelLoaded);
            } else {
                source = model;
                UpdateSource ();
            }
        }

        /// <summary>
        /// Pushes the loaded source into the view and resets the tweet text to the default for this
        /// source. This replaces any edits, because view_UserChanged also calls this method after
        /// the link changes.
        /// </summary>
        private void UpdateSource()
        {
            View.ShareSource = source;
            View.TwitterMessage = GetInitialTwitterText (source);
            UpdateTwitterRemainingChars ();
            UpdatePostButtonEnabled ();

            View.SetSourceUri (source.ShortUriString);
            View.SetSourceTitle (source.Name);

            // The track subtitle is "Artist - Album". For an album, the subtitle is the artist and
            // the header reads "Album - Artist". For a playlist, the subtitle is its creator
            // string. Other types get a null subtitle and keep the plain name as the header.
            string subtitle = null;
            string shareHeaderSubtitle = source.Name;
            var track = source as Track;
            var album = source as Album;
            var playlist = source as Playlist;
            if (track != null) {
                subtitle = String.Format ("{0} - {1}", track.ArtistName, track.AlbumName);
            } else if (album != null) {
                subtitle = album.ArtistName;
                shareHeaderSubtitle = String.Format ("{0} - {1}", album.Name, album.ArtistName);
            } else if (playlist != null) {
                subtitle = SelbevioCatalog.GetPlaylistCreatorString (playlist);
            }

            // The source now has a short URL, so copying becomes possible.
            View.SetCopyButtonEnabled (true);
            View.SetSourceSubtitle (subtitle);
            View.SetSourceHeaderSubtitle (shareHeaderSubtitle);
            View.SetSourceIconUri (source.IconUri);
        }

        private void view_CancelActivated(object sender, EventArgs e)
        {
            View.Close ();
        }

        private void view_CopyActivated(object sender, EventArgs e)
        {
            // Before the source loads there is nothing to copy, but the cancel button still
            // changes to "Done".
            if (source != null) {
                View.Copy (source.ShortUriString);
            }

            View.SetCancelText (Vernacular.Catalog.GetString ("Done"));
        }

        /// <summary>
        /// Puts the Facebook row into a loading Connect state and asks the view to log in with the
        /// publish permission. The outcome arrives through OnFacebookAuthorized or
        /// OnConnectFacebookFailed.
        /// </summary>
        private void ConnectFacebook()
        {
            connecting_facebook = true;
            View.SetFacebookShareState (ShareServiceState.Connect);
            View.SetConnectFacebookLoading (true);
            View.ConnectFacebook (new string[] { "publish_actions" });
        }

        private void view_ConnectFacebookActivated(object sender, EventArgs e)
        {
            ConnectFacebook ();
        }

        /// <summary>
        /// Sends the Facebook access token to the web service so it is linked to the account.
        /// Success means the JSON field "result" is true.
        /// </summary>
        private void view_OnFacebookAuthorized(object sender, FacebookLoggedInEventArgs e)
        {
            string accessToken = e.AccessToken;

            SelbevioServices.WebService.ConnectFacebook (new SelbevioResultCallback<JsonObject> (result => {
                bool success = result.Result != null && result.Result.GetValueOrDefault<bool> ("result");
                if (success) {
                    // The linked state is recorded on the user even when the dialog has closed,
                    // because the account link exists whatever the dialog's state.
                    Session.CurrentUser.HasFacebook = true;
                    if (!Disposed) {
                        View.SetFacebookShareState (ShareServiceState.Share);
                        // The repost happens only when this connect was started by a failed post.
                        if (posting_facebook) {
                            Post (ShareType.Facebook);
                        }
                    }
                } else {
                    Log.Warning (TAG, "Error calling connectFacebook");
                    if (!Disposed) {
                        DialogManager.Show (Vernacular.Catalog.GetString ("Error"), Vernacular.Catalog.GetString ("[product_name] encountered an error. Please try again later."));
                    }
                }
                if (!Disposed) {
                    View.SetConnectFacebookLoading (false);
                }
                // Both flags reset after every reply, including after a repost has just been sent.
                connecting_facebook = false;
                posting_facebook = false;
            }), accessToken);
        }

        /// <summary>
        /// Covers login cancelled or failed on the device: it stops the spinner, and no error
        /// dialog is shown.
        /// </summary>
        private void view_OnConnectFacebookFailed(object sender, EventArgs e)
        {
            View.SetConnectFacebookLoading (false);
            connecting_facebook = false;
            posting_facebook = false;
        }

        /// <summary>
        /// Sets connecting_twitter before the view starts authorization, so property changes made
        /// in the meantime do not reset the Twitter row.
        /// </summary>
        private void ConnectTwitter()
        {
            connecting_twitter = true;
            View.ConnectTwitter ();
            View.SetConnectTwitterLoading (true);
        }

        private void view_ConnectTwitterActivated(object sender, EventArgs e)
        {
            ConnectTwitter ();
        }

        /// <summary>
        /// Sends the Twitter token key and secret to the web service. Success means the JSON field
        /// "result" is true, and it can only be recorded while the dialog is open.
        /// </summary>
        private void view_OnTwitterAuthorized(object sender, TwitterEventArgs args)
        {
            SelbevioServices.WebService.ConnectTwitter (new SelbevioResultCallback<JsonObject> (result => {
                connecting_twitter = false;
                if (!Disposed) {
                    Log.Info (TAG, "ConnectTwitter finished");
                    View.SetConnectTwitterLoading (false);

                    var success = false;
                    if (result != null && result.Result != null) {
                        success = result.Result.GetValueOrDefault<bool> ("result");
                    }
                    if (success) {
                        Session.CurrentUser.HasTwitter = true;
                        View.SetTwitterShareState (ShareServiceState.Share);
                        // The post button is recomputed because Twitter posting depends on
                        // HasTwitter, which has just changed.
                        UpdatePostButtonEnabled ();
                        if (posting_twitter) {
                            Post (ShareType.Twitter);
                        }
                    } else if (result != null) {
                        ShowError (result.Result, TWITTER_SERVICE);
                    }
                }
            }), args.TokenKey, args.TokenSecret);
        }

        /// <summary>
        /// Covers authorization abandoned on the device; the spinner stops and the state is
        /// otherwise left as it was.
        /// </summary>
        private void view_OnConnectTwitterFailed(object sender, EventArgs args)
        {
            connecting_twitter = false;
            View.SetConnectTwitterLoading (false);
        }

        /// <summary>
        /// Shows a toast for the outcome of the platform copy that view_CopyActivated started.
        /// </summary>
        private void view_CopyFinished(object sender, CopyEventArgs e)
        {
            if (e.Success) {
                DialogManager.ShowToast (ToastType.Success, Vernacular.Catalog.GetString ("Link copied"));
            } else {
                DialogManager.ShowToast (ToastType.Error,
                                         Vernacular.Catalog.GetString ("There was an error copying this link. Please try again."));
            }
        }

        /// <summary>
        /// Choosing an artist asks the service for an affiliate link to the current short URL. A
        /// successful, non-null reply replaces the source's short URL, redraws the source, and
        /// records the artist's key for later posts. The artist's Facebook and Twitter flags then
        /// decide whether a failed post may reconnect.
        /// </summary>
        private void view_UserChanged (object sender, Artist a)
        {
            if (a != null && source != null) {
                var callback = new SelbevioResultCallback<string> (response => {
                    if (!Disposed && source != null && response.Success && response.Result != null) {
                        source.ShortUriString = response.Result;
                        UpdateSource ();

                        artist_affiliate_key = a.ObjectKey;
                        can_connect_twitter = a.HasTwitter;
                        can_connect_facebook = a.HasFacebook;
                    }
                });
                SelbevioServices.WebService.CreateArtistAffiliateLink (callback, a, a, source.ShortUriString);
            }
        }

        private void view_SendSMSActivated (object sender, EventArgs e) {
            if (source == null) {
                return;
            }
            // CanSendSMS is checked again at tap time because the device's ability to send may
            // have changed since the dialog opened.
            if (View.CanSendSMS) {
                string message = source.GetSmsString ();
                View.SendSMS (message);
            } else {
                DialogManager.ShowToast (ToastType.Error, Vernacular.Catalog.GetString ("Your device cannot currently send a message."));
            }
        }
   }
}
