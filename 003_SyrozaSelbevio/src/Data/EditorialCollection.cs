/*
 * Models a dated, country-scoped editorial collection as an observable ObjectModel filled from
 * JSON. CopyData first lets the base class copy its fields, then sets the country code, type, name
 * and headline. It rebuilds Contents as a ListModel of EditorialCollectionItem whenever "contents"
 * is present, then parses the start and end dates. A format error in the dates is logged rather
 * than thrown. Setters raise NotifyPropertyChanged only on a real change, and the static
 * ObjectModelProperties table adds typed delegates for the five collection-specific properties.
 */
using System;
using System.Collections.Generic;
using Syroza.Data;
using Syroza.Selbevio.Data.Models;
using Hyena.Json;
using Hyena;

namespace Syroza.Selbevio.Data
{
	public class EditorialCollection : ObjectModel
	{
		const string TAG = "EditorialCollection";
		
		string country_code;
		string collection_type;
		string headline;
		DateTime start_at;
		DateTime ends_at;

		/// <summary>
		/// Marked obsolete with error set to true, so any direct call in source fails to compile;
		/// only reflection-based creation can reach it.
		/// </summary>
		[Obsolete ("Moq", true)]
		public EditorialCollection () : base ()
		{
		}
		
		public EditorialCollection (ObjectKey key) : base (key)
		{
		}

		public EditorialCollection (JsonObject data) : base (data)
		{
		}

		/// <summary>
		/// Null until CopyData sees a "contents" key. Its private setter means only CopyData
		/// replaces it, each time with a fresh list.
		/// </summary>
		public ListModel<EditorialCollectionItem> Contents {
			get; private set;
		}
		
		/// <summary>
		/// Scalars pass their current value as the fallback. Name is set here but belongs to the
		/// base type and is absent from this class's reflection table.
		/// </summary>
		protected override void CopyData (JsonObject data)
		{
			base.CopyData (data);

			CountryCode = data.GetValueOrFallback (CountryCode, "countryCode");
			CollectionType = data.GetValueOrFallback (CollectionType, "collectionType");
			Name = data.GetValueOrFallback (Name, "name");
			Headline = data.GetValueOrFallback (Headline, "headline");
			
			// If the value is not an IJsonCollection, the as cast hands null to IntegrateData. A
			// JSON update without "contents" keeps the existing list.
			if (data.ContainsKey ("contents")) {
				var list = new ListModel<EditorialCollectionItem> ();
				list.IntegrateData (data ["contents"] as IJsonCollection);
				Contents = list;
			}

			// The two dates are parsed in order inside one try block. If startAt throws
			// FormatException, neither date changes; if only endsAt throws, StartAt is already
			// updated and EndsAt keeps its old value.
			try {
				StartAt = data.GetValueOrFallback (StartAt, "startAt");
				EndsAt = data.GetValueOrFallback (EndsAt, "endsAt");
			} catch (FormatException) {
				Log.Info (TAG, "Unable to parse EditorialCollection.startAt and endsAt due to T19498");
			}
		}
		#region General EditorialCollection Properties
		[SelbevioField ("countryCode")]		
		public virtual string CountryCode {
			get { return country_code; }
			set {
				if (value != country_code) {
					country_code = value;
					NotifyPropertyChanged ("CountryCode");
				}
			}
		}
		
		[SelbevioField ("collectionType")]		
		public virtual string CollectionType {
			get { return collection_type; }
			set {
				if (value != collection_type) {
					collection_type = value;
					NotifyPropertyChanged ("CollectionType");
				}
			}
		}
		
		[SelbevioField ("headline")]		
		public virtual string Headline {
			get { return headline; }
			set {
				if (value != headline) {
					headline = value;
					NotifyPropertyChanged ("Headline");
				}
			}
		}
		
		[SelbevioField ("startAt")]		
		public virtual DateTime StartAt {
			get { return start_at; }
			set {
				if (value != start_at) {
					start_at = value;
					NotifyPropertyChanged ("StartAt");
				}
			}
		}
		
		[SelbevioField ("endsAt")]		
		public virtual DateTime EndsAt {
			get { return ends_at; }
			set {
				if (value != ends_at) {
					ends_at = value;
					NotifyPropertyChanged ("EndsAt");
				}
			}
		}
		#endregion
		
		/// <summary>
		/// Hides the base cache with new, giving this type a table of its own.
		/// </summary>
		static new Dictionary<string, ObjectModelReflectionProperty> object_model_properties;
		
		public new static Dictionary<string, ObjectModelReflectionProperty> ObjectModelProperties {
			get {
				if (object_model_properties == null) {
					// Created once on first access from a copy of the base table. A key that
					// duplicates a base entry would make Add throw ArgumentException.
					object_model_properties = new Dictionary<string, ObjectModelReflectionProperty> (ObjectModel.ObjectModelProperties) {
						{ "CountryCode", new ObjectModelReflectionProperty ("CountryCode", typeof (EditorialCollection),
							typeof (string), 
							(o, v) => ((EditorialCollection)o).CountryCode = (string) v, 
							o => ((EditorialCollection)o).CountryCode,
							"countryCode") },
						{ "CollectionType", new ObjectModelReflectionProperty ("CollectionType", typeof (EditorialCollection), 
							typeof (string), 
							(o, v) => ((EditorialCollection)o).CollectionType = (string) v, 
							o => ((EditorialCollection)o).CollectionType, 
							"collectionType") },
						{ "Headline", new ObjectModelReflectionProperty ("Headline", typeof (EditorialCollection), 
							typeof (string), 
							(o, v) => ((EditorialCollection)o).Headline = (string) v, 
							o => ((EditorialCollection)o).Headline, 
							"headline") },
						{ "StartAt", new ObjectModelReflectionProperty ("StartAt", typeof (EditorialCollection), 
							typeof (DateTime), 
							(o, v) => ((EditorialCollection)o).StartAt = (DateTime) v, 
							o => ((EditorialCollection)o).StartAt, 
							"startAt") },
						{ "EndsAt", new ObjectModelReflectionProperty ("EndsAt", typeof (EditorialCollection), 
							typeof (DateTime), 
							(o, v) => ((EditorialCollection)o).EndsAt = (DateTime) v, 
							o => ((EditorialCollection)o).EndsAt, 
							"endsAt") },
					};
				}
				return object_model_properties;
			}
		}
	}
}
