/*
 * Declares the Events layout node, which uses the same event icon as the single event node and
 * hides its internal name. Beyond BaseDesignerNode it only overrides the help page id it reports.
 */
namespace Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes
{
    using Artech.Architecture.Common.Objects;
    using Artech.Genexus.Common.Objects;
    using GarmeLin.WorkWithDevices.Parts;

    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.CodeParseHelper;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using ConstDesigner = LanviRa.Resources;

    [NodeDefinitionAttribute("Events", true, "LanviRa.Resources.Icons, Event", typeof(ConstDesigner.Icons), InternalNameVisible = false, InternalNameDescription = "Name")]
    internal class LayoutDefinitionEventsNode : BaseDesignerNode
    {
        public override int GetHelpPageId()
        {
            return 20789;
        }
    }
}
