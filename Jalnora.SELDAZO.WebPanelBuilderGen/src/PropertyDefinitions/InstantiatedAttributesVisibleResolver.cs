/*
 * Connects the common instantiated-attributes visibility resolver to this builder's nodes. The
 * control type and input type are read from the ControlInfoNode that owns the property bag.
 */
using Jalnora.SELDAZO.Common.Types;
using Artech.Common.Properties;
using static Artech.Genexus.Common.Properties.ATT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
    public class InstantiatedAttributesVisibleResolver : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.InstantiatedAttributesVisibleResolver
    {
        protected override LanviRaControlType_Enum GetControlType(IPropertyBag properties) { return Jalnora.SELDAZO.ObjectDesigner.Resolvers.ObjectDesignerResolverHelper.GetOwnerNode<ControlInfoNode>(properties).ControlType; }
        protected override InputType_Enum GetInputType(IPropertyBag properties){return Jalnora.SELDAZO.ObjectDesigner.Resolvers.ObjectDesignerResolverHelper.GetOwnerNode<ControlInfoNode>(properties).InputType; }
        /// <summary>
        /// The shared DatasourceFromProperty instance is returned, so every bag uses the same
        /// property definition.
        /// </summary>
        protected override Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.DatasourceFromProperty GetDatasourceFromProperty() { return DatasourceFromProperty.Instance;}
    }
}
