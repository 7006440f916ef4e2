/*
 * Defaults the alternate text to the current RemoveFilterActionTooltip value, its only dependency,
 * mirroring the add-filter resolver.
 */
using Artech.Common.Properties;
using Artech.Common.Collections;

namespace Jalnora.SELDAZO.Common.Entities
{
	class RemoveFilterActionAlternateTextResolver : IDefaultResolver
	{
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			value = properties.GetPropertyValue<string>("RemoveFilterActionTooltip");
			// Reports success even for a null tooltip.
			return true;
		}

		public string[] GetDependencies()
		{
			return new string[] { "RemoveFilterActionTooltip" };
		}
	}
}
