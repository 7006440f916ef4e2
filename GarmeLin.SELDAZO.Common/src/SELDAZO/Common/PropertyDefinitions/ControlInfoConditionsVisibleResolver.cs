/*
 * Adapts the inherited conditions-visibility resolver to this package's property bags. Each
 * override reads a string stored under a fixed key ("suggest", "inputType" or "controlType") and
 * turns it into the enum the base class asks for, using a CommonControlInfo loader. The datasource
 * property definition is supplied through its Instance member.
 */
using Artech.Common.Properties;
using static Artech.Genexus.Common.Properties.ATT;
using Jalnora.SELDAZO.Common;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
    public class ControlInfoConditionsVisibleResolver : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ControlInfoConditionsVisibleResolver
    {
        protected override Artech.Genexus.Common.Properties.ATT.Suggest_Enum GetSuggestValue(IPropertyBag properties)
        {
            // The key strings here must match the property names used in the bag, because a
            // misspelled key is not detected by this class.
            return CommonControlInfo.LoadSuggestEnumFromString(properties.GetPropertyValue<string>("suggest"));
        }

        protected override Artech.Genexus.Common.Properties.ATT.InputType_Enum GetInputType(IPropertyBag properties)
        {
            return CommonControlInfo.LoadInputTypeEnumFromString(properties.GetPropertyValue<string>("inputType"));
        }

        protected override Jalnora.SELDAZO.Common.Types.LanviRaControlType_Enum GetControlType(IPropertyBag properties)
        {
            return CommonControlInfo.LoadControlTypeEnumFromString(properties.GetPropertyValue<string>("controlType"));
        }
        protected override Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.DatasourceFromProperty GetDatasourceFromProperty()
        {
            return DatasourceFromProperty.Instance;
        }

        public ControlInfoConditionsVisibleResolver()
        {
        }
    }
}
