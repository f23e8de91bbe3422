// Stand-in of the Android platform: android.view.MenuInflater, which adds the items of a menu resource
// (items and groups of items) to a menu.
using System.Xml;
using System.Xml.Linq;
using Android.Content;
using Android.Runtime;

namespace Android.Views {

	[Register ("android/view/MenuInflater", DoNotGenerateAcw=true)]
	public class MenuInflater : Java.Lang.Object {

		readonly Context context;

		public MenuInflater (Context context)
		{
			this.context = context;
		}

		public virtual void Inflate (int menuRes, IMenu menu)
		{
			using (XmlReader parser = context.Resources.GetXml (menuRes))
				AddItems (XElement.Load (parser), menu, 0);
		}

		void AddItems (XElement element, IMenu menu, int groupId)
		{
			foreach (XElement child in element.Elements ()) {
				var attrs = new LayoutInflater.AttributeSet (child, context);
				int id = attrs.GetAttributeResourceValue (LayoutInflater.AttributeSet.AndroidNamespace, "id", 0);
				if (child.Name.LocalName == "group") {
					AddItems (child, menu, id);
					string behavior = attrs.GetText ("checkableBehavior");
					if (behavior == "single" || behavior == "all")
						menu.SetGroupCheckable (id, true, behavior == "single");
					continue;
				}
				if (child.Name.LocalName != "item")
					continue;
				// An item's nested menu element is not read here; Android adds it to the item as a
				// submenu.
				IMenuItem item = menu.Add (groupId, id, int.Parse (attrs.GetText ("orderInCategory") ?? "0"), new Java.Lang.String (attrs.GetText ("title") ?? ""));
				int icon = attrs.GetAttributeResourceValue (LayoutInflater.AttributeSet.AndroidNamespace, "icon", 0);
				if (icon != 0)
					item.SetIcon (icon);
				item.SetEnabled (attrs.GetText ("enabled") != "false");
				item.SetChecked (attrs.GetText ("checked") == "true");
			}
		}
	}
}
