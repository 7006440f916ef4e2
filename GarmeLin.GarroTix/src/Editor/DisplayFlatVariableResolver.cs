/*
 * Shows the flat display property only when the shared datepicker check passes and the element
 * uses a datepicker. Its dependencies add the datepicker flag to the based-on, filter type and
 * date range properties.
 */
using Artech.Common.Properties;
using Artech.Packages.Patterns.Objects;
namespace GarmeLin.GarroTix.Editor
{
    public class DisplayFlatVariableResolver : DatepickerPropertiesBase, IVisibleResolver, IResolver
    {
        #region IResolver Members

        public string[] GetDependencies()
        {
            return new string[] { PropertiesNames.BASED_ON, PropertiesNames.FILTER_TYPE, PropertiesNames.DATE_RANGE_TYPE, PropertiesNames.DATE_RANGE_MANUAL_INPUT_TYPE, PropertiesNames.USE_DATEPICKER };
        }

        public bool IsVisible(IPropertyBag properties)
        {
            return ShouldDisplayDatepickerProperties(properties) && properties.GetPropertyValue<bool>(PropertiesNames.USE_DATEPICKER);
        }

        #endregion
    }
}
