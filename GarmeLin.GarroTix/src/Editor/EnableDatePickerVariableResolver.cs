/*
 * Shows the datepicker flag when the shared datepicker check passes, and defaults it from the
 * pattern instance parent's USE_WEB_DATEPICKER setting.
 */
using Artech.Common.Properties;
using Artech.Packages.Patterns.Objects;
namespace GarmeLin.GarroTix.Editor
{
    internal class EnableDatePickerVariableResolver : DatepickerPropertiesBase, IVisibleResolver, IDefaultResolver
    {
        #region IVisibleResolver Members

        public bool IsVisible(IPropertyBag properties)
        {
            return ShouldDisplayDatepickerProperties(properties);
        }

        #endregion

        #region IResolver Members

        public string[] GetDependencies()
        {
            return new string[] { PropertiesNames.BASED_ON, PropertiesNames.FILTER_TYPE, PropertiesNames.DATE_RANGE_TYPE, PropertiesNames.DATE_RANGE_MANUAL_INPUT_TYPE };
        }

        #endregion

        #region IDefaultResolver Members

        public bool GetDefaultValue(IPropertyBag properties, out object value)
        {
            // The setting is read as a string and mapped to a boolean below.
            string defaultValue = (((properties as PropertyManager).Owner as PatternInstanceElementAttributes).Element.Instance as PatternInstance).Parent.GetPropertyValue<string>("idUSE_WEB_DATEPICKER");
            
            // Only "No" gives false. "Yes", null or any other text gives true.
            if (defaultValue == "Yes")
            {
                value = true;
            }
            else if (defaultValue == "No")
            {
                value = false;
            }
            else
            {
                value = true;
            }
            return true;
        }

        #endregion
    }
}
