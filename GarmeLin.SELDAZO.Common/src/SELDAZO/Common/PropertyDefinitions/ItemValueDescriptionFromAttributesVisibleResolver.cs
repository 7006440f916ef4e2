/*
 * Adapts a base visibility resolver by overriding its two hooks: the control type is parsed from
 * the bag's "controlType" string, and the datasource helper is one shared instance.
 */
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using Jalnora.SELDAZO.Common.Types;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
    public class ItemValueDescriptionFromAttributesVisibleResolver : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ItemValueDescriptionFromAttributesVisibleResolver
    {
        protected override LanviRaControlType_Enum GetControlType(IPropertyBag properties) => CommonControlInfo.LoadControlTypeEnumFromString(properties.GetPropertyValue<string>("controlType"));
        /// <summary>
        /// The unqualified name binds first to a type in this namespace, ahead of the imported
        /// ControlInfo one, so its Instance must still fit the base return type.
        /// </summary>
        protected override Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.DatasourceFromProperty GetDatasourceFromProperty() => DatasourceFromProperty.Instance;
    }
}
