/*
 * Base for resolvers that default a theme class from the model's general settings. Each subclass
 * names the settings property to read through GetClassProperty. The model is reached through the
 * owner element's pattern instance cast to pattern settings, and a null setting reports no
 * default.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.GarroTix.Editor
{
	public abstract class ComponentThemeClassResolver : IDefaultResolver
	{
		protected abstract string GetClassProperty();

		#region IDefaultResolver Members

		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			KBModel model = (((properties as PropertyManager).Owner as PatternInstanceElementAttributes).Element.Instance as PatternSettings).Model;
			value = SELDAZOGeneralSettings.Get(model).GetPropertyValue<string>(GetClassProperty());
			return value != null;
		}

		#endregion

		#region IResolver Members

		public string[] GetDependencies()
		{
			// Returns null, so no dependencies are declared.
			return null;
		}

		#endregion
	}
}
