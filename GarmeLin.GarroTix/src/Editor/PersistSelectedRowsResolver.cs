/*
 * Decides whether selected grid rows persist. The default is false while hidden, and otherwise the
 * general settings' PersistSelectedRows value. The property shows only when smooth UX is on and
 * some row can be selected, which means any of these: Update, Delete or Display is enabled with a
 * layout other than "InGrid", MultipleDelete is enabled, or an action has a row selection.
 */
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Entities;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common.Resolvers;

namespace GarmeLin.GarroTix.Editor
{
	public class PersistSelectedRowsResolver : IDefaultResolver, IVisibleResolver
	{
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			// value is always a boxed bool in both branches, so the method returns true.
			if (!this.IsVisible(properties))
			{
				value = false;
			}
			else
			{
				SELDAZOGeneralSettings k2BGeneralSettings = ResolversBasicFunctions.GetK2BGeneralSettingsFromPropertyBag(properties);
				PropertiesObject propertiesObject = k2BGeneralSettings;
				value = propertiesObject.GetPropertyValue<bool>("PersistSelectedRows");
			}
			return value != null;
		}

		public string[] GetDependencies()
		{
			return null;
		}

		public bool IsVisible(IPropertyBag properties)
		{
			SELDAZOGeneralSettings k2BGeneralSettingsFromPropertyBag = ResolversBasicFunctions.GetK2BGeneralSettingsFromPropertyBag(properties);
			if (!k2BGeneralSettingsFromPropertyBag.HasSmoothUX())
			{
				return false;
			}
			PatternInstanceElementAttributes patternInstanceElementAttributes = (PatternInstanceElementAttributes)((PropertyManager)properties).Owner;
			PatternInstance patternInstance = patternInstanceElementAttributes.Element.Instance as PatternInstance;
			// The "modes" child holds the per-mode flags; they are compared as text,
			// case-insensitively, against "true".
			PatternInstanceElement innerelement = patternInstanceElementAttributes.Element.SelectSingleElement("modes");
			GarroTixSettings garroTixSettings = GarroTixSettings.Get(patternInstance.Model);
			// An action laid out "InGrid" does not count toward visibility here, even when
			// enabled.
			if (garroTixSettings.StandardActions.Update.Layout != "InGrid" && ((PropertiesObject)innerelement.Attributes)["Update"].ToString().ToLower() == "true")
			{
				return true;
			}
			if (garroTixSettings.StandardActions.Delete.Layout != "InGrid" && ((PropertiesObject)innerelement.Attributes)["Delete"].ToString().ToLower() == "true")
			{
				return true;
			}
			if (garroTixSettings.StandardActions.Display.Layout != "InGrid" && ((PropertiesObject)innerelement.Attributes)["Display"].ToString().ToLower() == "true")
			{
				return true;
			}
			if (((PropertiesObject)innerelement.Attributes)["MultipleDelete"].ToString().ToLower() == "true")
			{
				return true;
			}
			// Counts the actions whose rowSelection attribute differs from "None"; one such action
			// is enough.
			return patternInstanceElementAttributes.Element.SelectElements("actions/action[@rowSelection!=\"None\"]").Count > 0;
		}
	}
}
