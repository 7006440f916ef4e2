/*
 * Adds a secondary grid view to a pattern instance through a pattern editor command. Exec asks the
 * user to pick a grid layout in a dialog, then adds a "layoutContent" child that points at that
 * layout. The dialog's default generator comes from the root element's "webFormDefaults" property.
 * Query turns the command off once the pattern has a child of type "LayoutContent".
 */
using System.Linq;
using System.Windows.Forms;

using LanviRa.Resources;

using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Toolbox;
using Artech.Common.Framework.Commands;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.UI;
using Artech.Packages.Patterns;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Common.Properties;

namespace GarmeLin.GarroTix.Editor
{
    internal class CommandAddSecondaryGridView : PatternEditorCommand
    {
        public override string Text { get { return Messages.CmdAddSecondaryGridView; } }

        public override void Exec(CommandData cmdData)
        {
            PatternInstanceElement pattern = this.BaseElement as PatternInstanceElement;
            // When the command is invoked on an "Attributes" element, the code works on its
            // parent, so the new child is added at the pattern level.
            if (pattern.Type == "Attributes")
            {
                pattern = pattern.Parent;
            }


            DynamicLayoutDefinition selectedDynamicLayout = null;

            WebFormGenerators_Enum defaultGenerator;
            // Only the exact value "Responsive Web Design" picks the smart devices generator; any
            // other value falls back to Web_Classic.
            if (((PropertiesObject)(pattern.Instance.PatternPart.RootElement.Attributes)).GetPropertyValue<string>("webFormDefaults") == "Responsive Web Design")
                defaultGenerator = WebFormGenerators_Enum.SmartDevicesRenderFactory;
            else
                defaultGenerator = WebFormGenerators_Enum.Web_Classic;


            SelectGridRenderDialog dialog = new SelectGridRenderDialog(((PatternInstanceElement)(this.BaseElement)).Instance.Model, defaultGenerator, false, false);


            dialog.ShowDialog();
            // If the dialog is cancelled or closed, the pattern is left unchanged; the selected
            // layout is read only on OK.
            if(dialog.DialogResult==DialogResult.OK)
            {
                selectedDynamicLayout = dialog.SelectedLayout;

                PatternInstanceElement dynamicLayoutContent = pattern.Children.AddNewElement("layoutContent");
                dynamicLayoutContent.Attributes.SetPropertyValue("code", "SecondaryGridView");
                dynamicLayoutContent.Attributes.SetPropertyValue("dynamicLayoutReference", selectedDynamicLayout.DynamicLayoutObject);
                dynamicLayoutContent.Attributes.SetPropertyValue("lastDynamicLayoutStructureVersionNumber", -1);
                // The helper runs after the code, the layout reference and the -1 version number
                // are all set on the new element.
                PatternDynamicLayoutHelper.UpdateLayoutContent(dynamicLayoutContent);
            }
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            PatternInstanceElement pattern = this.BaseElement as PatternInstanceElement;
            // This is the same parent step as in Exec, so Query and Exec inspect the same element.
            if (pattern.Type == "Attributes")
            {
                pattern = pattern.Parent;
            }

            //Gets all the secondary grids inside the pattern
            if (pattern.Children.Any(c => c.Type == "LayoutContent"))
            {
                // The command is disabled as soon as any child has type "LayoutContent".
                status.State = Jalnora.Common.Framework.Commands.CommandState.Disabled;
            }
            else
            {
                status.State = Jalnora.Common.Framework.Commands.CommandState.Enabled;
            }

        }


    }
}
