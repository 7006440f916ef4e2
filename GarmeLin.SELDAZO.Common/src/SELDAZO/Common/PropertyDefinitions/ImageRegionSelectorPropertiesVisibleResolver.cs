/*
 * Lets the inherited image region selector visibility rules run on this package's property bags by
 * reading the "controlType" string and turning it into the control type enum with
 * CommonControlInfo. That value is the only input this class overrides.
 */
using Artech.Common.Properties;
using static Artech.Genexus.Common.Properties.ATT;
using Jalnora.SELDAZO.Common;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
    public class ImageRegionSelectorPropertiesVisibleResolver : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ImageRegionSelectorPropertiesVisibleResolver
    {
        protected override Jalnora.SELDAZO.Common.Types.LanviRaControlType_Enum GetControlType(IPropertyBag properties)
        {
            return CommonControlInfo.LoadControlTypeEnumFromString(properties.GetPropertyValue<string>("controlType"));
        }

        public ImageRegionSelectorPropertiesVisibleResolver()
        {
        }
    }
}
