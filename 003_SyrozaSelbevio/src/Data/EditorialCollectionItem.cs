/*
 * Models one entry of an editorial collection: a nested content model or its key, a blurb, an
 * index and an ordering flag. CopyData loads the content through ModelFactory and moves the
 * PropertyChanged subscription from the old content to the new one. OnContentPropertyChanged then
 * re-raises each change of the content on this item under the same property name. Setters raise
 * NotifyPropertyChanged only when the value differs, and ObjectModelProperties adds typed
 * delegates for the five item properties to the base table.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Syroza.Data;
using Hyena.Json;
using Hyena;
using Syroza.Selbevio.Data.Models;
using System.ComponentModel;

namespace Syroza.Selbevio.Data
{
	public class EditorialCollectionItem : ObjectModel
	{
		ObjectModel content;
		ObjectKey content_key;
		bool ordering_required;
		string blurb;
		int index;

		/// <summary>
		/// Obsolete with error set to true, so direct source calls do not compile; only
		/// reflection-based construction can use it.
		/// </summary>
		[Obsolete ("Moq", true)]
		public EditorialCollectionItem () : base ()
		{
		}
		
		public EditorialCollectionItem (ObjectKey key) : base (key)
		{
		}

		public EditorialCollectionItem (JsonObject data) : base (data)
		{
		}

		protected override void CopyData (JsonObject data)
		{
			base.CopyData (data);

			// Content is replaced only when "content" holds a JSON object. Detaching the old
			// handler before attaching the new one keeps exactly one subscription, even if
			// ModelFactory returns the current instance.
			if (data.ContainsKey ("content")) {
				var content_data = data.GetValueOrDefault<JsonObject> ("content");

				if (content_data != null) {
					if (Content != null) {
						Content.PropertyChanged -= OnContentPropertyChanged;
					}

					Content = ModelFactory.Load<ObjectModel> (content_data);
					Content.PropertyChanged += OnContentPropertyChanged;
				}
			}

			// A contentKey that is not a string is ignored, and the previous ContentKey is kept.
			if (data.ContainsKey ("contentKey") && data ["contentKey"] is string) {
				ContentKey = new ObjectKey ((string)data ["contentKey"]);
			}
			
			// These three scalars pass their current value as the fallback for a missing key.
			OrderingRequired = data.GetValueOrFallback (OrderingRequired, "orderingRequired");
			Blurb = data.GetValueOrFallback (Blurb, "blurb");
			Index = data.GetValueOrFallback (Index, "index");
		}

		/// <summary>
		/// Forwards the content's property name unchanged. For example, a "Name" change on the
		/// content is reported as "Name" on this item, not as "Content".
		/// </summary>
		void OnContentPropertyChanged (object sender, PropertyChangedEventArgs e)
		{
			NotifyPropertyChanged (e.PropertyName);
		}

		#region General EditorialCollectionItem Properties
		/// <summary>
		/// Assigning Content directly does not attach OnContentPropertyChanged; only CopyData
		/// manages that subscription.
		/// </summary>
		[SelbevioField ("content")]		
		public virtual ObjectModel Content {
			get { return content; }
			set {
				if (value != content) {
					content = value;
					NotifyPropertyChanged ("Content");
				}
			}
		}

		[SelbevioField ("contentKey")]		
		public virtual ObjectKey ContentKey {
			get { return content_key; }
			set {
				if (value != content_key) {
					content_key = value;
					NotifyPropertyChanged ("ContentKey");
				}
			}
		}
		
		[SelbevioField ("orderingRequired")]		
		public virtual bool OrderingRequired {
			get { return ordering_required; }
			set {
				if (value != ordering_required) {
					ordering_required = value;
					NotifyPropertyChanged ("OrderingRequired");
				}
			}
		}
		
		[SelbevioField ("blurb")]		
		public virtual string Blurb {
			get { return blurb; }
			set {
				if (value != blurb) {
					blurb = value;
					NotifyPropertyChanged ("Blurb");
				}
			}
		}
		
		[SelbevioField ("index")]		
		public virtual int Index {
			get { return index; }
			set {
				if (value != index) {
					index = value;
					NotifyPropertyChanged ("Index");
				}
			}
		}
		#endregion
		
		static new Dictionary<string, ObjectModelReflectionProperty> object_model_properties;
		
		/// <summary>
		/// Lazily built once per type by copying ObjectModel's table and adding these entries. A
		/// name clash with a base entry would throw ArgumentException, and setter casts throw on
		/// mismatched value types.
		/// </summary>
		public new static Dictionary<string, ObjectModelReflectionProperty> ObjectModelProperties {
			get {
				if (object_model_properties == null) {
					object_model_properties = new Dictionary<string, ObjectModelReflectionProperty> (ObjectModel.ObjectModelProperties) {
						{ "Content", new ObjectModelReflectionProperty ("Content", typeof (EditorialCollectionItem),
							typeof (ObjectModel), 
							(o, v) => ((EditorialCollectionItem)o).Content = (ObjectModel) v, 
							o => ((EditorialCollectionItem)o).Content,
							"content") },
						{ "ContentKey", new ObjectModelReflectionProperty ("ContentKey", typeof (EditorialCollectionItem),
							typeof (ObjectKey), 
							(o, v) => ((EditorialCollectionItem)o).ContentKey = (ObjectKey) v, 
							o => ((EditorialCollectionItem)o).ContentKey,
							"contentKey") },
						{ "OrderingRequired", new ObjectModelReflectionProperty ("OrderingRequired", typeof (EditorialCollectionItem), 
							typeof (bool), 
							(o, v) => ((EditorialCollectionItem)o).OrderingRequired = (bool) v, 
							o => ((EditorialCollectionItem)o).OrderingRequired, 
							"orderingRequired") },
						{ "Blurb", new ObjectModelReflectionProperty ("Blurb", typeof (EditorialCollectionItem), 
							typeof (string), 
							(o, v) => ((EditorialCollectionItem)o).Blurb = (string) v, 
							o => ((EditorialCollectionItem)o).Blurb, 
							"blurb") },
						{ "Index", new ObjectModelReflectionProperty ("Index", typeof (EditorialCollectionItem), 
							typeof (int), 
							(o, v) => ((EditorialCollectionItem)o).Index = (int) v, 
							o => ((EditorialCollectionItem)o).Index, 
							"index") },
					};
				}
				return object_model_properties;
			}
		}
	}
}
