/*
 * Defaults a pattern element's include-in-menu flag from the IncludeWorkWithInMenu template
 * setting of the model that owns the element's instance.
 */
using Artech.Common.Properties;
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.GarroTix.Editor
{
	public class IncludeInMenuResolver : IDefaultResolver
	{
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			PatternInstance instance = ((properties as PropertyManager).Owner as PatternInstanceElementAttributes).Element.Instance as PatternInstance;
			GarroTixSettings settings = GarroTixSettings.Get(instance.Model);
			// The setting is lowercased before the comparison, so "True" also gives true and any
			// other text gives false.
			if (settings.Template.IncludeWorkWithInMenu.ToLower() == "true")
			{
				value = true;
			}
			else
			{
				value = false;
			}
			// value is always a boxed bool here, so this always returns true.
			return value != null;
		}

		public string[] GetDependencies()
		{
			return null;
		}
	}
}
