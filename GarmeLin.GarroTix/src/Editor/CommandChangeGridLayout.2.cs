/*
 * Lets the user switch a pattern element between a grid and a dynamic layout. Exec picks the form
 * generator from the root element's webFormDefaults setting and shows a layout selection dialog.
 * On OK, it calls the PatternDynamicLayoutHelper conversion that matches the chosen render and the
 * element's Type. Query disables the command for an Attributes element that already has a
 * LayoutContent sibling.
 */
using Artech.Architecture.Common;
using Artech.Architecture.UI.Framework.Commands;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.UI.Commands;
using Artech.Packages.Patterns.Objects;
using System.Linq;
using System.Windows.Forms;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix.Editor
{
    internal class CommandChangeGridLayout : PatternEditorCommand
    {
        public override string Text
        {
            get
            {
                return GarmeLin.GarroTix.Resources.Messages.CmdChangeGridLayout;
            }
        }

        public override void Exec(CommandData cmdData)
        {
            // Only the exact value "Responsive Web Design" selects UIBlocks; any other value falls
            // back to Legacy.
            WebFormGenerators_Enum generatorEnum = (BaseElement).Instance.PatternPart.RootElement.Attributes.GetPropertyValue<string>("webFormDefaults") == "Responsive Web Design" ? WebFormGenerators_Enum.UIBlocks : WebFormGenerators_Enum.Legacy;

            // The fourth argument is true when this element is Attributes or when no sibling is
            // Attributes. For example, a LayoutContent element with an Attributes sibling passes
            // false.
            SelectGridRenderDialog selectLayoutDialog = new SelectGridRenderDialog((BaseElement).Instance.Model, generatorEnum, false, (BaseElement).Type == "Attributes" || (BaseElement).Parent.Children.All(c => c.Type != "Attributes"), true);

            if (selectLayoutDialog.ShowDialog() == DialogResult.OK)
            {
                // The selected layout is cast before the render choice is known; its
                // DynamicLayoutObject is only read in the DynamicLayout branch.
                var selectedDynamicLayout = (DynamicLayoutDefinition)selectLayoutDialog.SelectedLayout;

                var gridRender = selectLayoutDialog.GridRenderEnum;

                // Combinations not matched below, such as Legacy on an Attributes element or any
                // render on another Type, leave the element unchanged.
                if (gridRender == GridRenderEnum.DynamicLayout )
                {
                    if (BaseElement.Type == "LayoutContent")
                    {
                        PatternDynamicLayoutHelper.UdpateFromDynamicLayoutToDynamicLayout((BaseElement), selectedDynamicLayout.DynamicLayoutObject);
                        return;
                    }

                    if ((BaseElement).Type == "Attributes")
                    {
                        PatternDynamicLayoutHelper.UpdateFromGridToDynamicLayout((BaseElement), selectedDynamicLayout.DynamicLayoutObject);
                        return;
                    }
                }
                else if (gridRender == GridRenderEnum.Legacy)
                {
                    if (BaseElement.Type == "LayoutContent")
                        PatternDynamicLayoutHelper.UpdateFromDynamicLayoutToGrid((BaseElement));
                }
            }
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            // Disabled only when this element is Attributes and a LayoutContent sibling exists;
            // every other element is enabled.
            if ((BaseElement).Type == "Attributes" && System.Linq.Enumerable.Any<Jalnora.Packages.Patterns.Objects.PatternInstanceElement>(((BaseElement)).Parent.Children, c => c.Type == "LayoutContent"))
                status.State = CommandState.Disabled;
            else
                status.State = CommandState.Enabled;
        }
    }
}
