/*
 * A playlist model built on Source that stores its fields in change-notifying properties and fills
 * them from a JSON object. Each setter raises PropertyChanged only when the new value differs from
 * the stored one. The two owner Uri properties are parsed lazily from their string forms and
 * cached, and the string setters clear that cache. A static table, built once from the base table,
 * pairs each property with a getter, a casting setter and its JSON field name. Several read-only
 * properties answer questions about favorites, offline state and ownership by asking the current
 * session user's collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Hyena.Json;

using Syroza.Data;
using Syroza.Selbevio;

namespace Syroza.Selbevio.Data
{
    public class Playlist : Source
    {

#region Constructors

        public Playlist(ObjectKey key) : base(key)
        {

        }

        public Playlist(JsonObject data) : base(data)
        {
        }

        /// <summary>
        /// Marked obsolete with the error flag set, so any direct call in compiled code fails to
        /// build. It stays reachable through reflection, and because the properties are virtual,
        /// generated subclasses can override them.
        /// </summary>
        [Obsolete("Moq", true)]
        protected Playlist() : base()
        {
        }

#endregion
#region Properties

        [SelbevioField ("canEdit")]
        public virtual bool CanEdit {
            get { return can_edit; }
            // The equality check means assigning the current value raises no notification, so a
            // CopyData run that changes nothing stays silent.
            set { if (value != can_edit) {
                    can_edit = value;
                    NotifyPropertyChanged ("CanEdit");
                }
            }
        }
        bool can_edit;

        [SelbevioField ("allowCollaboration")]
        public virtual bool AllowCollaboration {
            get { return allow_collaboration; }
            set { if (value != allow_collaboration) {
                    allow_collaboration = value;
                    NotifyPropertyChanged ("AllowCollaboration");
                }
            }
        }

        bool allow_collaboration;

        [SelbevioField ("isCollaborating")]
        public virtual bool IsCollaborating {
            get { return is_collaborating; }
            set { if (value != is_collaborating) {
                    is_collaborating = value;
                    NotifyPropertyChanged ("IsCollaborating");
                }
            }
        }

        bool is_collaborating;

        [SelbevioField ("isSubscribed")]
        public virtual bool IsSubscribed {
            get { return is_subscribed; }
            set { if (value != is_subscribed) {
                    is_subscribed = value;
                    NotifyPropertyChanged ("IsSubscribed");
                }
            }
        }

        bool is_subscribed;

        [SelbevioField ("ownerKey")]
        public virtual ObjectKey OwnerKey {
            get { return owner_key; }
            set { if (value != owner_key) {
                    owner_key = value;
                    NotifyPropertyChanged ("OwnerKey");
                }
            }
        }

        ObjectKey owner_key;

        [SelbevioField ("ownerUrl")]
        public virtual string OwnerUriString {
            get { return owner_uri_string; }
            // Clearing owner_uri forces the next OwnerUri read to parse this string again. The
            // notification names OwnerUri rather than OwnerUriString, so listeners bound to the
            // string property hear nothing.
            set { if (value != owner_uri_string) {
                    owner_uri_string = value;
                    owner_uri = null;
                    NotifyPropertyChanged ("OwnerUri");
                }
            }
        }

        string owner_uri_string;

        [SelbevioField ("ownerIcon")]
        public virtual string OwnerIconString {
            get { return owner_icon_string; }
            // Same pattern as OwnerUriString: owner_icon is cleared so OwnerIcon reparses on the
            // next read, and the notification uses the Uri property's name.
            set { if (value != owner_icon_string) {
                    owner_icon_string = value;
                    owner_icon = null;
                    NotifyPropertyChanged ("OwnerIcon");
                }
            }
        }

        string owner_icon_string;

        [SelbevioField ("owner")]
        public virtual string OwnerName {
            get { return owner_name; }
            set { if (value != owner_name) {
                    owner_name = value;
                    NotifyPropertyChanged ("OwnerName");
                }
            }
        }

        string owner_name;

        [SelbevioField ("artistsTooltip")]
        public virtual string ArtistsTooltip {
            get { return artists_tooltip; }
            set { if (value != artists_tooltip) {
                    artists_tooltip = value;
                    NotifyPropertyChanged ("ArtistsTooltip");
                }
            }
        }

        string artists_tooltip;

        [SelbevioField ("lastUpdated")]
        public virtual DateTime LastUpdated {
            get { return last_updated; }
            set { if (value != last_updated) {
                    last_updated = value;
                    NotifyPropertyChanged ("LastUpdated");
                }
            }
        }

        DateTime last_updated;

        [SelbevioField("description")]
        public virtual string Description {
            get { return description; }
            set { if (value != description) {
                    description = value;
                    NotifyPropertyChanged ("Description");
                }
            }
        }

        string description;

        [SelbevioField ("isPublished")]
        public virtual bool IsPublished {
            get { return is_published; }
            set { if (value != is_published) {
                    is_published = value;
                    NotifyPropertyChanged ("IsPublished");
                }
            }
        }

        bool is_published;

        [SelbevioField("collaborationMode")]
        public virtual int CollaborationMode {
            get { return collaboration_mode; }
            set { if (value != collaboration_mode) {
                    collaboration_mode = value;
                    NotifyPropertyChanged ("CollaborationMode");
                }
            }
        }

        int collaboration_mode;

        public System.Uri OwnerUri {
            // The cached Uri is built on the first read after a reset. If GetUri returns null,
            // nothing is cached and the next read calls it again. The second argument is false
            // here and true for OwnerIcon.
            get { return owner_uri ?? (owner_uri = GetUri (OwnerUriString, false)); }
            // This writes the backing string directly, bypassing OwnerUriString's setter, so the
            // freshly set Uri is not discarded. A non-null Uri is expected, since OriginalString
            // is read from it.
            set { if (owner_uri != value) {
                    owner_uri_string = value.OriginalString;
                    owner_uri = value;
                    NotifyPropertyChanged ("OwnerUri");
                }
            }
        }

        Uri owner_uri;

        public System.Uri OwnerIcon {
            get { return owner_icon ?? (owner_icon = GetUri (OwnerIconString, true)); }
            // Mirrors the OwnerUri setter: the string field is written directly so the new cached
            // Uri survives, and value must be non-null.
            set { if (owner_icon != value) {
                    owner_icon_string = value.OriginalString;
                    owner_icon = value;
                    NotifyPropertyChanged ("OwnerIcon");
                }
            }
        }

        Uri owner_icon;

#endregion
#region Object Model Properties

        /// <summary>
        /// Hides Source.ObjectModelProperties with a table built on the first read. It copies the
        /// base entries and then adds 13 Playlist entries. The collection initializer calls Add, so
        /// a name the base table already holds would make the build throw. Each setter unboxes with
        /// a direct cast, so the boxed type must match exactly: a boxed long passed for
        /// CollaborationMode throws InvalidCastException rather than converting. Each entry's last
        /// argument matches its property's SelbevioField name.
        /// </summary>
        public new static Dictionary<string, ObjectModelReflectionProperty> ObjectModelProperties {
            get {
                return object_model_properties ?? (object_model_properties = new Dictionary<string, ObjectModelReflectionProperty> (Source.ObjectModelProperties) {
                    { "CanEdit", new ObjectModelReflectionProperty ("CanEdit", typeof (Playlist), typeof (bool),
                      (o, v) => { ((Playlist)o).CanEdit = (bool)v; },
                      o => ((Playlist)o).CanEdit, "canEdit")
                    },

                    { "AllowCollaboration", new ObjectModelReflectionProperty ("AllowCollaboration", typeof (Playlist), typeof (bool),
                      (o, v) => { ((Playlist)o).AllowCollaboration = (bool)v; },
                      o => ((Playlist)o).AllowCollaboration, "allowCollaboration")
                    },

                    { "IsCollaborating", new ObjectModelReflectionProperty ("IsCollaborating", typeof (Playlist), typeof (bool),
                      (o, v) => { ((Playlist)o).IsCollaborating = (bool)v; },
                      o => ((Playlist)o).IsCollaborating, "isCollaborating")
                    },

                    { "IsSubscribed", new ObjectModelReflectionProperty ("IsSubscribed", typeof (Playlist), typeof (bool),
                      (o, v) => { ((Playlist)o).IsSubscribed = (bool)v; },
                      o => ((Playlist)o).IsSubscribed, "isSubscribed")
                    },

                    { "OwnerKey", new ObjectModelReflectionProperty ("OwnerKey", typeof (Playlist), typeof (ObjectKey),
                      (o, v) => { ((Playlist)o).OwnerKey = (ObjectKey)v; },
                      o => ((Playlist)o).OwnerKey, "ownerKey")
                    },

                    { "OwnerUriString", new ObjectModelReflectionProperty ("OwnerUriString", typeof (Playlist), typeof (string),
                      (o, v) => { ((Playlist)o).OwnerUriString = (string)v; },
                      o => ((Playlist)o).OwnerUriString, "ownerUrl")
                    },

                    { "OwnerIconString", new ObjectModelReflectionProperty ("OwnerIconString", typeof (Playlist), typeof (string),
                      (o, v) => { ((Playlist)o).OwnerIconString = (string)v; },
                      o => ((Playlist)o).OwnerIconString, "ownerIcon")
                    },

                    { "OwnerName", new ObjectModelReflectionProperty ("OwnerName", typeof (Playlist), typeof (string),
                      (o, v) => { ((Playlist)o).OwnerName = (string)v; },
                      o => ((Playlist)o).OwnerName, "owner")
                    },

                    { "ArtistsTooltip", new ObjectModelReflectionProperty ("ArtistsTooltip", typeof (Playlist), typeof (string),
                      (o, v) => { ((Playlist)o).ArtistsTooltip = (string)v; },
                      o => ((Playlist)o).ArtistsTooltip, "artistsTooltip")
                    },

                    { "LastUpdated", new ObjectModelReflectionProperty ("LastUpdated", typeof (Playlist), typeof (DateTime),
                      (o, v) => { ((Playlist)o).LastUpdated = (DateTime)v; },
                      o => ((Playlist)o).LastUpdated, "lastUpdated")
                    },

                    { "Description", new ObjectModelReflectionProperty ("Description", typeof (Playlist), typeof (string),
                      (o, v) => { ((Playlist)o).Description = (string)v; },
                      o => ((Playlist)o).Description, "description")
                    },

                    { "IsPublished", new ObjectModelReflectionProperty ("IsPublished", typeof (Playlist), typeof (bool),
                      (o, v) => { ((Playlist)o).IsPublished = (bool)v; },
                      o => ((Playlist)o).IsPublished, "isPublished")
                    },

                    { "CollaborationMode", new ObjectModelReflectionProperty ("CollaborationMode", typeof (Playlist), typeof (int),
                      (o, v) => { ((Playlist)o).CollaborationMode = (int)v; },
                      o => ((Playlist)o).CollaborationMode, "collaborationMode")
                    },
                });
            }
        }

        /// <summary>
        /// Null until ObjectModelProperties is first read, then shared by all Playlist instances.
        /// </summary>
        static Dictionary<string, ObjectModelReflectionProperty> object_model_properties;

#endregion

#region Copy Data from Json
        /// <summary>
        /// Log tag passed to Hyena.Log when the owner name cannot be built.
        /// </summary>
        const string TAG = "Playlist";

        protected override void CopyData (JsonObject data)
        {
            // The base fields are copied first, so the Playlist fields below are set after them.
            base.CopyData (data);

            // The current OwnerKey is passed in alongside the field name.
            OwnerKey = data.GetKey (OwnerKey, "ownerKey");

            object owner;
            // When "owner" is absent, OwnerName keeps its value. When it is present but is neither
            // a string nor a usable object, OwnerName becomes null.
            if (data.TryGetValue<object> ("owner", out owner)) {
                if (owner is JsonObject) {
                    try {
                        var o = owner as JsonObject;
                        // Joins the two name parts with a space. For example, firstName "Ana" and
                        // lastName "Ruiz" give "Ana Ruiz", and a null lastName gives "Ana "
                        // because string concatenation treats null as empty. A missing key makes
                        // the indexer throw.
                        owner = o["firstName"] + " " + o["lastName"];
                    } catch (Exception e) {
                        // After the catch, owner still holds the JsonObject, so the "as string"
                        // below yields null and OwnerName is cleared.
                        Hyena.Log.Error (TAG, e, "Could not get owner name for playlist");
                    }
}
                OwnerName = owner as string;
            }

            // Every remaining field passes its current value as the fallback, and each assignment
            // goes through the property setter, so only real changes notify.
            OwnerUriString = data.GetValueOrFallback<string> (OwnerUriString, new string[] { "ownerUrl" });
            OwnerIconString = data.GetValueOrFallback<string> (OwnerIconString, new string[] { "ownerIcon" });
            LastUpdated = data.GetValueOrFallback<DateTime> (LastUpdated, new string[] { "lastUpdated" });
            AllowCollaboration = data.GetValueOrFallback<bool> (AllowCollaboration, new string[] { "allowCollaboration" });
            IsCollaborating = data.GetValueOrFallback<bool> (IsCollaborating, new string[] { "isCollaborating" });
            IsSubscribed = data.GetValueOrFallback<bool> (IsSubscribed, new string[] { "isSubscribed" });
            ArtistsTooltip = data.GetValueOrFallback<string> (ArtistsTooltip, new string[] { "artistsTooltip" });
            CanEdit = data.GetValueOrFallback<bool> (CanEdit, new string[] { "canEdit" });
            Description = data.GetValueOrFallback<string> (Description, new string[] { "description" });
            IsPublished = data.GetValueOrFallback<bool> (IsPublished, new string[] { "isPublished" });
            CollaborationMode = data.GetValueOrFallback<int> (CollaborationMode, new string[] { "collaborationMode" });
        }

#endregion
#region Session Data

        /// <summary>
        /// False when there is no signed-in user or the user has no collection. Otherwise the
        /// lookup uses this playlist's ObjectKey.
        /// </summary>
        public override bool IsInFavorites {
            get { return Session.CurrentUser != null && Session.CurrentUser.Collection != null
                ? Session.CurrentUser.Collection.IsInFavorites (ObjectKey)
                : false;
            }
        }

        /// <summary>
        /// Same answer as IsInFavorites, with no per-track check.
        /// </summary>
        public override bool IsFullyInFavorites {
            get { return IsInFavorites; }
        }

        /// <summary>
        /// Like IsInFavorites, this is false without a user or collection, but the whole playlist
        /// object is passed to the collection rather than just its key.
        /// </summary>
        public override bool IsSetAvailableOffline {
            get { return Session.CurrentUser != null && Session.CurrentUser.Collection != null
                ? Session.CurrentUser.Collection.IsSetOffline (this)
                : false;
            }
        }

        public virtual bool IsOwner {
            // False when no user is signed in. Otherwise OwnerKey is compared with the user's key
            // using the == operator.
            get { return Session.CurrentUser != null && OwnerKey == Session.CurrentUser.ObjectKey; }
        }
#endregion
        public override bool CanStream {
            // Before tracks are loaded this answers true. Once loaded, it is true if at least one
            // track can stream, so an empty loaded list gives false. For example, three loaded
            // tracks of which only one can stream give true.
            get { return HasLoadedTracks ? Tracks.Any (track => track.CanStream) : true; }
        }
    }
}
