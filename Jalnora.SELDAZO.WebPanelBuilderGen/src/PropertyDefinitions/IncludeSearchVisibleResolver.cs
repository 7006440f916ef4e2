/*
 * Adapts the shared include-search visibility resolver to web panel nodes. It reads the control
 * type from the control info node that owns the property bag and names "ControlType" as the
 * property that holds it.
 */
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
    public class IncludeSearchVisibleResolver : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.IncludeSearchVisibleResolver
    {
        protected override LanviRaControlType_Enum GetControlType(IPropertyBag properties)
        {
            ControlInfoNode ownerNode = Jalnora.SELDAZO.ObjectDesigner.Resolvers.ObjectDesignerResolverHelper.GetOwnerNode<ControlInfoNode>(properties);
            return ownerNode.ControlType;
        }
        protected override string GetControlTypePropertyName()
        {
            return "ControlType";
        }

    }

}
