/*
 * Designer node named "Components" with the Layout icon and a hidden internal name, adding only a
 * fixed help page id to its base.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
    using LanviRa.Resources;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;

    [NodeDefinition("Components", false, "LanviRa.Resources.Icons, Layout", typeof(Icons), InternalNameVisible = false)]
    public class LayoutDefinitionUIElementsNode : BaseDesignerNode
    {
        public override int GetHelpPageId()
        {
            return 20788;
        }
    }
}
