/*
 * Feeds the Jalnora base resolver this pattern's inputs for deciding whether item description
 * properties are visible: the control type and input type are parsed from the string properties
 * "controlType" and "inputType", and the data-source property comes from a shared instance.
 */
namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
    using Artech.Common.Properties;
    using static Artech.Genexus.Common.Properties.ATT;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
    using Jalnora.SELDAZO.Common.Types;

    public class ItemDescriptionFromAttributesVisibleResolver : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ItemDescriptionFromAttributesVisibleResolver
    {
        protected override LanviRaControlType_Enum GetControlType(IPropertyBag properties)
        {
            // The key is written here directly rather than read from a GetControlTypePropertyName
            // override, so renaming the property means changing this literal too.
            return CommonControlInfo.LoadControlTypeEnumFromString(properties.GetPropertyValue<string>("controlType"));
        }

        protected override InputType_Enum GetInputType(IPropertyBag properties)
        {
            return CommonControlInfo.LoadInputTypeEnumFromString(properties.GetPropertyValue<string>("inputType"));
        }

        protected override Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.DatasourceFromProperty GetDatasourceFromProperty()
        {
            return DatasourceFromProperty.Instance;
        }
    }
}
