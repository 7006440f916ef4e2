/*
 * Lets the user switch a pattern element between a plain grid and a dynamic layout. Exec shows a
 * render-selection dialog and, only on OK, hands the element and the chosen layout to
 * PatternDynamicLayoutHelper according to the element's type. Query dims the command for an
 * "Attributes" element whose parent already has a "LayoutContent" child.
 */
using System;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Packages.Patterns.Services;
using GarmeLin.GarroTix.Resources;
using System.Linq;
using Jalnora.SELDAZO.Common.Properties;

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
            bool result = true;
            GridRenderEnum gridRender = GridRenderEnum.Grid;
            DynamicLayoutDefinition dynamicLayout = null;

            // The generator is Responsive only when the root's "webFormDefaults" value equals
            // "Responsive Web Design" exactly; any other value, null included, selects GeneXus.
            WebFormGenerators_Enum webFormGenerator = BaseElement.Instance.PatternPart.RootElement.Attributes.GetPropertyValue<string>("webFormDefaults") == "Responsive Web Design" ? WebFormGenerators_Enum.Responsive : WebFormGenerators_Enum.GeneXus;
            // The fourth argument is true when this element is "Attributes" or when none of the
            // parent's children has that type.
            SelectGridRenderDialog frm = new SelectGridRenderDialog(BaseElement.Instance.Model, webFormGenerator, false, BaseElement.Type == "Attributes" || BaseElement.Parent.Children.All(c => c.Type != "Attributes"), true);
            frm.ShowDialog();
            // Any dialog result other than OK leaves result false, so the element is left
            // unchanged.
            if (frm.DialogResult == System.Windows.Forms.DialogResult.OK)
            {
                result = true;
                dynamicLayout = frm.SelectedLayout;
                gridRender = frm.GridRenderEnum;
            }
            else
                result = false;

            if (result)
            {
                // For a dynamic layout, a "LayoutContent" element is moved to the newly chosen
                // layout and an "Attributes" element is converted from grid; elements of other
                // types are not touched.
                if (gridRender == GridRenderEnum.DynamicLayout)
                {
                    if (BaseElement.Type == "LayoutContent")
                        PatternDynamicLayoutHelper.UdpateFromDynamicLayoutToDynamicLayout(BaseElement, dynamicLayout.DynamicLayoutObject);
                    else if (BaseElement.Type == "Attributes")
                        PatternDynamicLayoutHelper.UpdateFromGridToDynamicLayout(BaseElement, dynamicLayout.DynamicLayoutObject);
                }
                else if (gridRender == GridRenderEnum.Grid)
                {
                    // Choosing Grid only acts on a "LayoutContent" element; for an "Attributes"
                    // element, which is already a grid, nothing happens.
                    if (BaseElement.Type == "LayoutContent")
                        PatternDynamicLayoutHelper.UpdateFromDynamicLayoutToGrid(BaseElement);
                }
            }
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            PatternInstanceElement element = BaseElement.Parent;
            // The command is dimmed so a grid whose sibling already holds layout content cannot be
            // converted again; every other case, other element types included, is active.
            if (BaseElement.Type == "Attributes" && element.Children.Any(c => c.Type == "LayoutContent"))
                status.State = CommandState.Dimmed;
            else
                status.State = CommandState.Active;
        }
    }
}
