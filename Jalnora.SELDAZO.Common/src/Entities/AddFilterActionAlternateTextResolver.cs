/*
 * Defaults the alternate text to the current AddFilterActionTooltip value, which is its only
 * dependency.
 */
using Artech.Common.Properties;
using Artech.Common.Collections;

namespace Jalnora.SELDAZO.Common.Entities
{
	class AddFilterActionAlternateTextResolver : IDefaultResolver
	{
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			value = properties.GetPropertyValue<string>("AddFilterActionTooltip");
			// Returns true even when the tooltip is null or empty.
			return true;
		}

		public string[] GetDependencies()
		{
			return new string[] { "AddFilterActionTooltip" };
		}
	}
}
