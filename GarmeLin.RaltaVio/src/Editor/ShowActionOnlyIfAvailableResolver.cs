/*
 * Defaults the flag from ShowActionsOnlyIfAvailable in the model's general settings. It is shown
 * only when "layout" is not "InGrid" and "rowSelection" is not "None", and both are dependencies.
 * The bool is boxed into value, so value is never null and true is always returned.
 */
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns.Objects;
using Artech.Common.Properties;
using GarmeLin.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Entities;

namespace GarmeLin.RaltaVio.Editor
{
	internal class ShowActionOnlyIfAvailableResolver : IDefaultResolver, IVisibleResolver
	{
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			var instance = ((properties as PropertyManager).Owner as PatternInstanceElementAttributes).Element.Instance;
			var settings = SELDAZOGeneralSettings.Get(instance.Model);
			value = settings.GetPropertyValue<bool>("ShowActionsOnlyIfAvailable");
			return value != null;
		}

		public string[] GetDependencies()
		{
			return new string[]
			{
                "layout",
                "rowSelection"
			};
		}


        public bool IsVisible(IPropertyBag properties)
		{
			string layoutValue = properties.GetPropertyValue<string>("layout");
			string rowSelectionValue = properties.GetPropertyValue<string>("rowSelection");
			// A null layout or rowSelection passes both inequality tests, so unset values still
			// show the property.
			return (layoutValue != "InGrid" && rowSelectionValue != "None");
        }
	}

}
