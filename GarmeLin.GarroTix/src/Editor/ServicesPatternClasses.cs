/*
 * Three pattern editor commands, each supplying its menu text through Text and its action through
 * Exec: adding a secondary grid view, restoring generated objects to their defaults, and opening
 * the instance generator wizard. The first two also override Query to hide themselves when their
 * action does not apply. Query runs the same element checks or object filter that Exec relies on,
 * so a command is only offered when it has something to do.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Properties;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.UI.Commands;
using LanviRa.Utils.UI;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandAddSecondaryGridView : PatternEditorCommand
	{
        public override string Text
        {
            get 
            {
                return global::LanviRa.Resources.Messages.CmdAddSecondaryGridView; 
            }
        }

        public override void Exec(CommandData cmdData)
        {
            // When invoked on an "Attributes" node, the parent element becomes the target,
            // matching the redirection in Query.
            Jalnora.Packages.Patterns.Objects.PatternInstanceElement rootElement = this.BaseElement as Jalnora.Packages.Patterns.Objects.PatternInstanceElement;
            if (this.BaseElement.Type == "Attributes")
                rootElement = this.BaseElement.Parent as Jalnora.Packages.Patterns.Objects.PatternInstanceElement;

            WebFormGenerators_Enum webFormGenerator;
            // Only the exact value "Responsive Web Design" selects ResponsiveWebDesign; any other
            // value, including an unset one, falls back to AbstractLayout.
            if ((this.BaseElement.Instance.PatternPart.RootElement.Attributes).GetPropertyValue<string>("webFormDefaults") == "Responsive Web Design")
                webFormGenerator = WebFormGenerators_Enum.ResponsiveWebDesign;
            else
                webFormGenerator = WebFormGenerators_Enum.AbstractLayout;
            SelectGridRenderDialog renderDialog = new SelectGridRenderDialog(this.BaseElement.Instance.Model, webFormGenerator, false, false, true);

            // Cancelling the dialog leaves the element unchanged; the view is added only on OK.
            if (renderDialog.ShowDialog() == DialogResult.OK)
                PatternDynamicLayoutHelper.AddSecondaryView(rootElement, renderDialog.SelectedLayout.DynamicLayoutObject);
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            PatternInstanceElement element = this.BaseElement;
            if (this.BaseElement.Type == "Attributes")
                element = this.BaseElement.Parent;

            // Once any child of type "LayoutContent" exists the command is hidden, so it is
            // offered only while the target has no such child.
            if (element.Children.Any(c => c.Type == "LayoutContent"))
                status.State = CommandState.Hidden;
            else
                status.State = CommandState.Enabled;
        }
    }

    internal class CommandRestoreKBObjectDefaults : PatternEditorCommand
    {
        public override string Text
        {
            get { return global::LanviRa.Resources.Messages.CmdRestoreKBObjectDefaults; }
        }

        public override void Exec(CommandData cmdData)
        {
            // Only objects with at least one non-default part are processed; Query applies the
            // same filter, so the command is visible exactly when this list is non-empty.
            IEnumerable<KBObject> allObjs = K2BESPattern.GetGeneratedObjectsForElement((PatternInstanceElement)this.BaseElement).Where(o => o.HasNonDefaultPart());

            foreach (var o in allObjs)
            {
                // A line is written to the output only when ApplyDefaultAllParts returns true for
                // that object.
                if (o.ApplyDefaultAllParts())
                    CommonServices.Output.AddLine(string.Format(global::LanviRa.Resources.Messages.DefaultValueRestoredForObject, o.QualifiedNameString));
            }

            // A default description is simply reset, while a non-default one is read first, reset,
            // and then written back, so the user's text survives the reset.
            if (this.BaseElement.Attributes.IsPropertyDefault("description"))
                this.BaseElement.Attributes.ResetProperty("description");
            else
            {
                string patternDescription = BaseElement.Attributes.GetPropertyValue<string>("description");
                this.BaseElement.Attributes.ResetProperty("description");
                this.BaseElement.Attributes.SetPropertyValue("description", patternDescription);
            }
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            status.State = K2BESPattern.GetGeneratedObjectsForElement((PatternInstanceElement)this.BaseElement).Any(o => o.HasNonDefaultPart()) ?
                                        CommandState.Enabled : CommandState.Hidden;
        }
    }

    public class CommandRunInstanceGeneratorWizard : PatternEditorCommand
    {
        public override string Text
        {
            get
            {
                // Only the name "workWith" gets the work-with caption; every other element name
                // shows the entity manager caption.
                if (((PatternInstanceElement)this.BaseElement).Name != "workWith")
                    return Resources.Messages.CmdChangeEntityManager;
                else
                    return Resources.Messages.CmdChangeWorkWith;
            }
        }

        // Executed by command
        public override void Exec(CommandData cmdData)
        {
            InstanceGeneratorWizardForm oFrm = null;

            // Settings keyed by "DesignSystemConfiguration" are restored onto the form before it
            // is shown and saved after it closes, whatever button was pressed.
            var frmWindowSize = new FormSizeAndPositionSettings("DesignSystemConfiguration");

            // Creates the modal form
            oFrm = new InstanceGeneratorWizardForm(((PatternInstanceElement)this.BaseElement));

            frmWindowSize.Restore(oFrm);

            // The Cancel default is overwritten immediately by the dialog's actual result.
            DialogResult oResult = DialogResult.Cancel;
            oResult = oFrm.ShowDialog(Jalnora.Architecture.UI.Framework.Services.UIServices.Environment.MainWindow);

            frmWindowSize.Save(oFrm);

            // If OK button pressed...
            if (oResult == DialogResult.OK)
                oFrm.ApplyOption();
        }
    }
}
