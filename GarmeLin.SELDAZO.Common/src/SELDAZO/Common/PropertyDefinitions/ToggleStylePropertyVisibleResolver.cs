/*
 * Adapts the inherited toggle style visibility rule to this package's property bags. The control
 * type is parsed by CommonControlInfo from the bag value whose key GetControlTypePropertyName
 * returns, so changing "controlType" there also changes the key that GetControlType reads.
 */
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
    public class ToggleStylePropertyVisibleResolver : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ToggleStylePropertyVisibleResolver
    {
        protected override Jalnora.SELDAZO.Common.Types.LanviRaControlType_Enum GetControlType(IPropertyBag properties)
        {
            return CommonControlInfo.LoadControlTypeEnumFromString(properties.GetPropertyValue<string>(this.GetControlTypePropertyName()));
        }

        protected override string GetControlTypePropertyName()
        {
            return "controlType";
        }

        public ToggleStylePropertyVisibleResolver()
        {
        }
    }
}
