/*
 * Lets the user pick a grid rendering in a dialog, then converts the selected pattern element
 * between a grid and a dynamic layout. Exec picks the generator from the root element's
 * webFormDefaults property and shows SelectGridRenderDialog. Only when the dialog returns OK does
 * it choose one of three PatternDynamicLayoutHelper conversions, based on the element's Type
 * ("LayoutContent" or "Attributes") and the chosen render. Query disables the command for an
 * "Attributes" element whose parent already has a "LayoutContent" child, and enables it in every
 * other case.
 */
using System;
using System.Linq;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Custom;
using GarmeLin.GarroTix.Resources;
using Messages = GarmeLin.GarroTix.Resources.Messages;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Common.UI.Framework.Fields;
using System.Windows.Forms;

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

        public override void Exec(Common.Framework.Commands.CommandData cmdData)
        {
            bool showDialog;
            WebFormGenerators_Enum generator;
            // These defaults are replaced only when the dialog returns OK; on Cancel neither value
            // is read.
            GridRenderEnum selectedGrid = GridRenderEnum.Editable;
            DynamicLayoutDefinition dynamicLayoutDefinition = null;

            // Only an exact, case-sensitive match of "Responsive Web Design" selects
            // ResponsiveDesign; any other value, including null, falls back to Stage2.
            generator = (this.BaseElement.Instance.PatternPart.RootElement.Attributes.GetPropertyValue<string>("webFormDefaults") == "Responsive Web Design") ? WebFormGenerators_Enum.ResponsiveDesign : WebFormGenerators_Enum.Stage2;
            // The fourth argument is true when this element is itself "Attributes" or when no
            // child of the parent has that type. For example, a "LayoutContent" element beside an
            // "Attributes" sibling passes false.
            SelectGridRenderDialog dialog = new SelectGridRenderDialog(this.BaseElement.Instance.Model, generator, false, 
                                                                                                    ((string)this.BaseElement.Type == "Attributes" 
                                                                                                       || this.BaseElement.Parent.Children.All(c => (string)c.Type != "Attributes")), true);
            showDialog = (dialog.ShowDialog() == DialogResult.OK);
            if (showDialog)
            {
                // The cast runs before the render kind is checked, so SelectedLayout must be a
                // DynamicLayoutDefinition or null for every choice, or the cast throws.
                dynamicLayoutDefinition = (DynamicLayoutDefinition)dialog.SelectedLayout;
                selectedGrid = dialog.GridRenderEnum;
                if (selectedGrid == GridRenderEnum.Dynamic)
                {
                    // For Dynamic, an existing dynamic layout is updated in place, an attributes
                    // grid is converted, and any other element type is left unchanged.
                    if ((string)this.BaseElement.Type == "LayoutContent")
                        PatternDynamicLayoutHelper.UdpateFromDynamicLayoutToDynamicLayout(this.BaseElement, dynamicLayoutDefinition.DynamicLayoutObject);
                    else if ((string)this.BaseElement.Type == "Attributes")
                        PatternDynamicLayoutHelper.UpdateFromGridToDynamicLayout(this.BaseElement, dynamicLayoutDefinition.DynamicLayoutObject);

                } else if (selectedGrid == GridRenderEnum.Editable && (string)this.BaseElement.Type == "LayoutContent")
                {

                    // Editable acts only on "LayoutContent", turning the dynamic layout back into
                    // a grid; choosing Editable on an "Attributes" element changes nothing.
                    PatternDynamicLayoutHelper.UpdateFromDynamicLayoutToGrid(this.BaseElement);

                }

            }

        }

        public override void Query(Jalnora.Common.Framework.Commands.CommandData cmdData, Jalnora.Common.Framework.Commands.CommandStatus status)
        {
            // The direct cast throws InvalidCastException if the parent is not a
            // PatternInstanceElement.
            var parent = (PatternInstanceElement)this.BaseElement.Parent;
            if ((string)this.BaseElement.Type == "Attributes")
            {
                // This stops an attributes grid from being converted again once a "LayoutContent"
                // sibling exists.
                if (!parent.Children.Any(c => (string)c.Type == "LayoutContent"))
                    status.State = CommandState.Enabled;
                else
                    status.State = CommandState.Disabled;

            }
            else
            {
                status.State = CommandState.Enabled;
            }
        }
    }
}
