/*
 * Lets the user pick a grid render mode and layout in a dialog, then converts the selected pattern
 * element between a plain grid and a dynamic layout. Exec builds the Responsive or Old flavor of
 * SelectGridRenderDialog depending on the root element's "webFormDefaults" property. It keeps the
 * choice only when the dialog returns OK, then calls a PatternDynamicLayoutHelper conversion
 * chosen by the picked render and the element's Type. Query disables the command for an
 * "Attributes" element whose parent already holds a "LayoutContent" child.
 */
using System.Windows.Forms;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.GarroTix.Resources;
using System.Linq;

namespace GarmeLin.GarroTix.Editor
{
    internal class CommandChangeGridLayout : PatternEditorCommand
    {
        public override string Text
        {
            get { return Messages.CmdChangeGridLayout; }
        }

        public override void Exec(CommandData cmdData)
        {
            // changedLayout stays false when the dialog is cancelled, so the conversion block
            // below is skipped and the element is left untouched.
            bool changedLayout = false;
            DynamicLayoutDefinition dynamicLayoutDefinition = null;
            GridRenderEnum gridRender = GridRenderEnum.HTML;

            // Only the exact string "Responsive Web Design" selects the Responsive dialog; any
            // other value, including a missing one, falls to the Old branch.
            if (BaseElement.Instance.PatternPart.RootElement.Attributes.GetPropertyValue<string>("webFormDefaults") == "Responsive Web Design")
            {
                // The fourth argument is true when the element itself is "Attributes" or no
                // sibling has Type "Attributes". For example, a "LayoutContent" element with an
                // "Attributes" sibling passes false. Both branches compute it the same way.
                SelectGridRenderDialog dialog = new SelectGridRenderDialog
                    (BaseElement.Instance.Model, WebFormGenerators_Enum.Responsive, false,
                    BaseElement.Type == "Attributes" ||
                    BaseElement.Parent.Children.All(c => c.Type != "Attributes"),
                    true);
                    
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    dynamicLayoutDefinition = dialog.SelectedLayout;
                    gridRender = dialog.GridRenderEnum;
                    changedLayout = true;
                }
            }
            else
            {
                SelectGridRenderDialog dialog =
                    new SelectGridRenderDialog(BaseElement.Instance.Model, WebFormGenerators_Enum.Old, false,
                    BaseElement.Type == "Attributes" ||
                    BaseElement.Parent.Children.All(c => c.Type != "Attributes"),
                    true);
                   
                    
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    dynamicLayoutDefinition = dialog.SelectedLayout;
                    gridRender = dialog.GridRenderEnum;
                    changedLayout = true;
                }
            }

            // DynamicLayout on "LayoutContent" moves to the newly chosen layout object, and
            // DynamicLayout on "Attributes" turns the grid into a dynamic layout. HTML on
            // "LayoutContent" turns it back into a grid. Every other pairing, such as HTML on
            // "Attributes", does nothing.
            if (changedLayout)
            {
                // dynamicLayoutDefinition is read only on this branch; it holds whatever
                // SelectedLayout the dialog returned with OK.
                if (gridRender == GridRenderEnum.DynamicLayout)
                {
                    if (BaseElement.Type == "LayoutContent")
                        PatternDynamicLayoutHelper.UdpateFromDynamicLayoutToDynamicLayout(BaseElement, dynamicLayoutDefinition.DynamicLayoutObject);
                    else if (BaseElement.Type == "Attributes")
                        PatternDynamicLayoutHelper.UpdateFromGridToDynamicLayout(BaseElement, dynamicLayoutDefinition.DynamicLayoutObject);
                }
                else if (gridRender == GridRenderEnum.HTML && BaseElement.Type == "LayoutContent")
                    PatternDynamicLayoutHelper.UpdateFromDynamicLayoutToGrid(BaseElement);
            }
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            // The parent's children are the element's siblings, plus the element itself, and the
            // check below scans them.
            PatternInstanceElement elem = BaseElement.Parent;

            // Exec is not offered for a grid element whose parent already holds a dynamic layout
            // content; every other case is enabled.
            if (BaseElement.Type == "Attributes" && elem.Children.Any(c => c.Type == "LayoutContent"))
            {
                status.State = CommandState.Disabled;
                return;
            }
            status.State = CommandState.Enabled;
        }
    }
}
