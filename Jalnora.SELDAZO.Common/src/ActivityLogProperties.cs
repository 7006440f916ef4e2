/*
 * Registers the activity log property definitions into a property collection. It also offers read
 * helpers that return a fixed fallback when the property bag is null instead of reading a
 * property. AddActivityLogProperties adds four definitions: the activity log flag, default items
 * and items first, then the class.
 */
using Artech.Common.Properties;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common
{
	public static class ActivityLogProperties
	{
		public static void AddActivityLogProperties(PropDefinitionCollection properties)
		{
			AddActivityLogDefaultProperties(properties);
			AddActivityLogClassProperty(properties);
		}

		/// <summary>
		/// Public so callers can register the three default definitions without the class property,
		/// which can only be added through AddActivityLogProperties.
		/// </summary>
		public static void AddActivityLogDefaultProperties(PropDefinitionCollection properties)
		{
			properties.Add(LanviRa.Utils.PropertiesDefinition.ActivityLogProperty.Instance.Definition);
			properties.Add(ActivityLogDefaultItemsProperty.PropertyDefinition);
			properties.Add(ActivityLogItemsProperty.PropertyDefinition);
		}

		static void AddActivityLogClassProperty(PropDefinitionCollection properties)
		{
			properties.Add(ActivityLogClassProperty.PropertyDefinition);
		}
		
		public static ActivityLogValue ActivityLogValue(IPropertyBag ItemProperties) {
			if (ItemProperties != null) {
				return LanviRa.Utils.PropertiesDefinition.ActivityLogProperty.Instance.GetValue(ItemProperties);
			} else {
				// With no bag the log is treated as Disabled.
				return LanviRa.Utils.ActivityLogValue.Disabled;
			}

		}
  
		public static ActivityLogDefaultItems ActivityLogDefaultItems(IPropertyBag ItemProperties) {
			if (ItemProperties != null) {
				return ActivityLogDefaultItemsProperty.Instance.GetValue(ItemProperties);
			} else {
				// This null fallback, ObjectParameters, is the same value GetValue returns when
				// the property is hidden. It is not the property's None default.
				return LanviRa.Utils.ActivityLogDefaultItems.ObjectParameters;
			}
		}
			
		public static ActivityLogItemsCollection ActivityLogItemsCollection(IPropertyBag ItemProperties) {
			if (ItemProperties != null) {
				return ActivityLogItemsProperty.Instance.GetValue(ItemProperties);
			} else {
				// Returns the shared Empty collection, so callers must not assume they own a new
				// list.
				return LanviRa.Utils.ActivityLogItemsCollection.Empty;
			}
		}
		
		public static string ActivityLogClass(IPropertyBag ItemProperties) {
			if (ItemProperties != null) {
				return ActivityLogClassProperty.Instance.GetValue(ItemProperties);
			} else {
				// The literal "ObjectAccess" is returned only for a null bag; otherwise the class
				// property's own value or default applies.
				return "ObjectAccess";
			}
		}
	}
}
