/*
 * Connects the common datasource resolver to this builder's nodes. It reads the type information
 * and control type from the ControlInfoNode that owns the property bag, and from that node's
 * parent.
 */
using Jalnora.SELDAZO.Common.Types;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
    class DatasourceFromPropertyResolver : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.DatasourceFromPropertyResolver
    {
        protected override ITypedObject GetBasedOn(IPropertyBag properties)
        {
            // The type comes from the node the control info belongs to, not from the
            // ControlInfoNode itself.
            BaseDesignerNode controlInfoOwner = Jalnora.SELDAZO.ObjectDesigner.Resolvers.ObjectDesignerResolverHelper.GetOwnerNode<ControlInfoNode>(properties).Parent;
            // Attribute, variable and SDT variable parents each expose TypeInfo; for any other
            // kind of parent there is no type and the result is null.
            return controlInfoOwner is AttributeNode ? ((AttributeNode)controlInfoOwner).TypeInfo :
                (controlInfoOwner is VariableNode ? ((VariableNode)controlInfoOwner).TypeInfo :
                (controlInfoOwner is SDTVariableNode? ((SDTVariableNode)controlInfoOwner).TypeInfo : null));
        }

        protected override LanviRaControlType_Enum GetControlType(IPropertyBag properties)
        {
            return Jalnora.SELDAZO.ObjectDesigner.Resolvers.ObjectDesignerResolverHelper.GetOwnerNode<ControlInfoNode>(properties).ControlType;
        }
        /// <summary>
        /// Returns the literal name "ControlType" for the base class to use as the control-type
        /// property name.
        /// </summary>
        protected override string GetControlTypePropertyName() { return "ControlType"; }
    }
}
