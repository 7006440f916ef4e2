/*
 * Supplies the default condition text for a filter element. It reads the filter's name, filter
 * type and BASED_ON from the property bag, then passes them to a ConditionsHelper builder chosen
 * per case. Every property listed by GetDependencies feeds one of the branches, so the default
 * follows edits to any of them.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Types;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using VariableIsCollectionProperty = GarmeLin.SELDAZO.Common.PropertyDefinitions.VariableIsCollectionProperty;

namespace GarmeLin.GarroTix.Editor
{
	public class ConditionResolver : IDefaultResolver
    {
        #region IDefaultResolver Members

        /// <summary>
        /// Collection variables take priority over the filter type. Otherwise the condition depends
        /// on the filter type, and an unknown type leaves value null, so the method returns false
        /// and sets no default.
        /// </summary>
        public bool GetDefaultValue(IPropertyBag properties, out object value)
        {
            string name = properties.GetPropertyValue<string>(PropertiesNames.NAME),
                   filterType = properties.GetPropertyValue<string>(PropertiesNames.FILTER_TYPE);
            KBObject basedOn = properties.GetPropertyValue<KBObject>(PropertiesNames.BASED_ON);
            // The cast assumes the bag is a PropertyManager owned by element attributes. Its
            // Element, or that element's model, is what each builder receives.
            PatternInstanceElementAttributes currentPatternInstanceElementAttributes = (properties as PropertyManager).Owner as PatternInstanceElementAttributes;

            if (VariableIsCollectionProperty.Instance.GetValue(properties))
            {
                value = ConditionsHelper.GetDefaultConditionForCollectionFilter(currentPatternInstanceElementAttributes.Element, name, basedOn);
            }
            else
            {
                // Value is reset before the switch. A filter type that matches no case, including
                // a null FILTER_TYPE, leaves it null.
                value = null;
                switch (filterType)
                {
                    case FilterTypes.Standard:
                        value = ConditionsHelper.GetDefaultCondition(currentPatternInstanceElementAttributes.Element, name, basedOn);
                        break;
                    // The StringSearch condition is built from CONDITION_ATTRIBUTES, and that
                    // property is among the dependencies, so changing the attributes alone
                    // recomputes it.
                    case FilterTypes.StringSearch:
                        AttributeReferenceList conditionAttributes = properties.GetPropertyValue<AttributeReferenceList>(PropertiesNames.CONDITION_ATTRIBUTES);
                        // Unlike the other builders, this one receives the model rather than the
                        // element, and the attribute list instead of BASED_ON.
                        value = ConditionsHelper.GetDefaultConditionForStringSearch(currentPatternInstanceElementAttributes.Element.Instance.Model, name, conditionAttributes);
                        break;
                    case FilterTypes.Multiple:
                        value = ConditionsHelper.GetDefaultConditionForMultipleFilterType(currentPatternInstanceElementAttributes.Element, name, basedOn);
                        break;
					case FilterTypes.DateRange:
						value = ConditionsHelper.GetDefaultConditionForDateRangeFilterType(currentPatternInstanceElementAttributes.Element, name, basedOn);
						break;
                    case FilterTypes.NumericRange:
                        value = ConditionsHelper.GetDefaultConditionForNumericRangeFilterType(currentPatternInstanceElementAttributes.Element, name, basedOn);
                        break;
                }
            }

            // If the chosen builder returns null, the result is also false, so no default is set.
            return value != null;
        }

        #endregion

        #region IResolver Members

        public string[] GetDependencies()
        {
            // NAME is passed to the builder in every branch, and FILTER_TYPE selects the branch.
            // Both must trigger recomputation along with BASED_ON and the attribute list.
            return new string[] { PropertiesNames.NAME, PropertiesNames.BASED_ON, PropertiesNames.FILTER_TYPE, PropertiesNames.CONDITION_ATTRIBUTES};
        }

        #endregion
    }
}
