/*
 * Lets the user switch a pattern instance element between a plain grid and a dynamic layout. Exec
 * asks for a render mode and a layout through a dialog, then passes the element to
 * PatternDynamicLayoutHelper for the matching conversion. Cancelling the dialog changes nothing.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Language;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.GarroTix.Resources;
using System;
using System.Linq;
using System.Windows.Forms;

namespace GarmeLin.GarroTix.Editor
{
    class CommandChangeGridLayout : PatternEditorCommand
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
            Jalnora.SELDAZO.ObjectDesigner.DynamicLayoutDefinition ddl = null;
            Jalnora.SELDAZO.WebPanelBuilderGen.GridRenderEnum gridRenderEnum = GridRenderEnum.Grid;

            bool grid = true;
            // The dialog gets the Responsive generator only when the root element's
            // webFormDefaults property is exactly "Responsive Web Design". Any other value,
            // including null, yields Grid.
            WebFormGenerators_Enum generator = this.BaseElement.Instance.PatternPart.RootElement.Attributes.GetPropertyValue<string>("webFormDefaults") == "Responsive Web Design" ? WebFormGenerators_Enum.Responsive : WebFormGenerators_Enum.Grid;
            // The fourth argument is true when this element is the "Attributes" node, or when none
            // of its siblings is one.
            SelectGridRenderDialog dialog = new SelectGridRenderDialog(this.BaseElement.Instance.Model, generator, false, this.BaseElement.Type.Equals("Attributes") || this.BaseElement.Parent.Children.All(c => c.Type != "Attributes"), true);
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                grid = true;
                gridRenderEnum = dialog.GridRenderEnum;
                ddl = (Jalnora.SELDAZO.ObjectDesigner.DynamicLayoutDefinition)dialog.SelectedLayout;
            }
            else
                return;

            // Only three type and mode pairs do any work: LayoutContent to dynamic layout,
            // Attributes to dynamic layout, and LayoutContent to grid. An Attributes element that
            // picks Grid, or an element of any other type, is left unchanged.
            if (gridRenderEnum == GridRenderEnum.DynamicLayout)
            {
                if (this.BaseElement.Type.Equals("LayoutContent") == true)
                    PatternDynamicLayoutHelper.UdpateFromDynamicLayoutToDynamicLayout(this.BaseElement, ddl.DynamicLayoutObject);
                else if (this.BaseElement.Type.Equals("Attributes") == true)
                    PatternDynamicLayoutHelper.UpdateFromGridToDynamicLayout(this.BaseElement, ddl.DynamicLayoutObject);
            }
            else if (gridRenderEnum == GridRenderEnum.Grid)
            {
                if (this.BaseElement.Type.Equals("LayoutContent") == true)
                    PatternDynamicLayoutHelper.UpdateFromDynamicLayoutToGrid(this.BaseElement);
            }
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            PatternInstanceElement element = this.BaseElement.Parent;
            // Example: an "Attributes" element whose parent also holds a "LayoutContent" child is
            // disabled. An element of any other type is enabled.
            if (this.BaseElement.Type.Equals("Attributes") == false || element.Children.Any(c => c.Type.Equals("LayoutContent")) == false)
            {
                status.State = CommandState.Enabled;
            }
            else
            {
                status.State = CommandState.Disabled;
            }
        }
    }
}
