/*
 * Gives the common numeric-input visibility resolver its control type, read from the
 * ControlInfoNode that owns the property bag, so visibility follows the node's current
 * ControlType.
 */
using Jalnora.SELDAZO.Common.Types;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
    public class NumericInputPropertiesVisibleResolver : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.NumericInputPropertiesVisibleResolver
    {
        protected override LanviRaControlType_Enum GetControlType(IPropertyBag properties)	   { return Jalnora.SELDAZO.ObjectDesigner.Resolvers.ObjectDesignerResolverHelper.GetOwnerNode<ControlInfoNode>(properties).ControlType; }
    }
}
