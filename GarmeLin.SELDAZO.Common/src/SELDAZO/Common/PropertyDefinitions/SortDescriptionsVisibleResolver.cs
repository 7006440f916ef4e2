/*
 * Subclasses the Jalnora sort-descriptions visibility resolver and changes only how the Suggest
 * setting is read.
 */
using Artech.Common.Properties;

using static Artech.Genexus.Common.Properties.ATT;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using Jalnora.SELDAZO.Common.PropertyDefinitions;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
	public class SortDescriptionsVisibleResolver : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.SortDescriptionsVisibleResolver
	{
		protected override Suggest_Enum GetSuggestValue(IPropertyBag properties)
		{
			// Reads the value stored under the key "Suggest" from the given property bag as a
			// Suggest_Enum.
			return properties.GetPropertyValue<Suggest_Enum>("Suggest");
		}
	}
}
