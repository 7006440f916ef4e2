/*
 * Builds the default condition for a multiple-value combo filter. A condition is requested only
 * when "filterType" is "Multiple" and "multipleFilterType" is unset or "MultipleCombo". In that
 * case ConditionsHelper builds it from the owner element, the "name" property and the "basedOn"
 * object. Both filter-type properties are listed as dependencies.
 */
using Artech.Common.Properties;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.Common.Helpers;

namespace GarmeLin.RaltaVio.Editor
{
	public class MultipleFilterComboConditionResolver : IDefaultResolver
	{
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			value = null;

			PropertyManager pm = properties as PropertyManager;
			string propertyName = properties.GetPropertyValue<string>("name");
			KBObject basedOn = properties.GetPropertyValue<KBObject>("basedOn");
			PatternInstanceElementAttributes owner = pm.Owner as PatternInstanceElementAttributes;
			if (properties.GetPropertyValue<string>("filterType") == "Multiple")
			{
				// A null multipleFilterType is treated like "MultipleCombo", so an unset subtype
				// still gets the combo condition.
				if (properties.GetPropertyValue<string>("multipleFilterType") == null || properties.GetPropertyValue<string>("multipleFilterType") == "MultipleCombo")
					{
						value = ConditionsHelper.GetDefaultMultipleComboSearchListCondition(owner.Element, propertyName, basedOn);
					}
			}

			// False is returned when the filter types don't match or the helper yields no
			// condition.
			return value != null;
		}

		public string[] GetDependencies()
		{
			return new string[]
			{
                "filterType",
                "multipleFilterType"
			};
		}
	}
}
