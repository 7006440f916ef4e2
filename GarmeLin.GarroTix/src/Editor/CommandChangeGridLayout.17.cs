/*
 * Offers a grid-layout command on pattern-instance nodes. Query hides it except on Attributes and
 * LayoutContent nodes, and disables it on an Attributes node whose parent already holds a
 * LayoutContent child. Exec chooses a form generator from the root element's webFormDefaults
 * property and passes it to the selection dialog. On OK it sends the node to
 * PatternDynamicLayoutHelper: to a dynamic layout from either node type, or from LayoutContent to
 * a read-only grid. Other combinations leave the node unchanged.
 */
using System;
using System.Linq;
using System.Windows.Forms;

using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;

using Messages = GarmeLin.GarroTix.Resources.Messages;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandChangeGridLayout : PatternEditorCommand
	{
        public override string Text
        {
            get
            {
                return Messages.CmdChangeGridLayout;
            }
        }
        

        public override void Exec(CommandData cmdData)
        {
            // HTML is the default, so only the exact string "Responsive Web Design" selects
            // AbstractLayout; any other value, including null, keeps HTML.
            WebFormGenerators_Enum generator = WebFormGenerators_Enum.HTML;
            if (BaseElement.Instance.PatternPart.RootElement.Attributes.GetPropertyValue<string>("webFormDefaults") == "Responsive Web Design")
                generator = WebFormGenerators_Enum.AbstractLayout;

            // The fourth argument is true for an Attributes node, or for a LayoutContent node with
            // no Attributes sibling; a LayoutContent node beside an Attributes node passes false.
            SelectGridRenderDialog dialog = new SelectGridRenderDialog(BaseElement.Instance.Model, generator, false, BaseElement.Type == "Attributes" || BaseElement.Parent.Children.All(c => c.Type != "Attributes"), true);
            dialog.ShowDialog();
            // Any result other than OK, such as Cancel, returns before the element is touched.
            if (dialog.DialogResult != DialogResult.OK)
                return;

            // The selected layout is used only in the DynamicLayout branch below; the ReadOnlyGrid
            // branch does not read it.
            DynamicLayoutDefinition dynamicLayout = dialog.SelectedLayout;
            GridRenderEnum layout = dialog.GridRenderEnum;

            // Any other render choice, or ReadOnlyGrid chosen on an Attributes node, falls through
            // and changes nothing.
            if (layout == GridRenderEnum.DynamicLayout)
            {
                if (BaseElement.Type == "LayoutContent")
                    PatternDynamicLayoutHelper.UdpateFromDynamicLayoutToDynamicLayout(BaseElement, dynamicLayout.DynamicLayoutObject);
                else if (BaseElement.Type == "Attributes")
                    PatternDynamicLayoutHelper.UpdateFromGridToDynamicLayout(BaseElement, dynamicLayout.DynamicLayoutObject);
            }
            else if (layout == GridRenderEnum.ReadOnlyGrid)
            {
                if (BaseElement.Type == "LayoutContent")
                    PatternDynamicLayoutHelper.UpdateFromDynamicLayoutToGrid(BaseElement);
            }
        }

        /// <summary>
        /// The command stays invisible unless this is an Attributes or LayoutContent node; an
        /// Attributes node with a LayoutContent sibling shows it disabled.
        /// </summary>
        public override void Query(CommandData cmdData, CommandStatus status)
        {
            if (BaseElement.Type != "Attributes" && BaseElement.Type != "LayoutContent")
            {
                status.State = CommandState.Invisible;
                return;
            }

            if (BaseElement.Type == "Attributes" && BaseElement.Parent.Children.Any(c => c.Type == "LayoutContent"))
            {
                status.State = CommandState.Disabled;
                return;
            }

            status.State = CommandState.Enabled;
        }
	}
}
