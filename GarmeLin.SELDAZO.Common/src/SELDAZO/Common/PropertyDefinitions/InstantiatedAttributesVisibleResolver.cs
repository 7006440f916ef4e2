/*
 * Feeds the inherited instantiated-attributes visibility rules from this package's property bags.
 * The "inputType" and "controlType" strings are each parsed into their enum through
 * CommonControlInfo, and the datasource property definition is handed over through its Instance
 * member.
 */
using Artech.Common.Properties;
using static Artech.Genexus.Common.Properties.ATT;
using Jalnora.SELDAZO.Common;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
    public class InstantiatedAttributesVisibleResolver : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.InstantiatedAttributesVisibleResolver
    {
        protected override Artech.Genexus.Common.Properties.ATT.InputType_Enum GetInputType(IPropertyBag properties)
        {
            // Input type and control type are read from separate keys, so each is parsed on its
            // own and one can be set without the other.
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

        public InstantiatedAttributesVisibleResolver()
        {
        }
    }
}
