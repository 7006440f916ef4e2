/*
 * Connects the abstract switch-visibility resolver to this builder's nodes. It reads the control
 * type from the ControlInfoNode that owns the property bag and names that property "ControlType".
 */
using Jalnora.SELDAZO.Common.Types;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
    public class SwitchPropertyVisibleResolver : AbstractSwitchPropertyVisibleResolver
    {
        protected override LanviRaControlType_Enum GetControlType(IPropertyBag properties) { return Jalnora.SELDAZO.ObjectDesigner.Resolvers.ObjectDesignerResolverHelper.GetOwnerNode<ControlInfoNode>(properties).ControlType; }
        protected override string GetControlTypePropertyName() { return "ControlType"; }
    }
}
