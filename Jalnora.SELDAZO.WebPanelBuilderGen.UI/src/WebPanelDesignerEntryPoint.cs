/*
 * Sets up the web panel designer's UI. It creates designer commands and files each under a node
 * name, keyed by this generator's id, adds the list and detail generators built from knowledge
 * base objects, and ties a creation process to layout content nodes. All of this registration
 * happens inside InitializeUIGenerator. The other two members serve later requests: one hands out
 * a layout extraction wizard, and the other runs a modal template dialog and returns its chosen
 * option as a string.
 */
using System;
using System.Collections.Generic;

using Artech.Architecture.UI.Framework.Services;

using LanviRa.Utils.UI;

using Jalnora.SELDAZO.ObjectDesigner.UI.GeneratorsManagement;
using Jalnora.SELDAZO.ObjectDesigner.UI.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.UI.BasedOnTemplateWizard;
using Jalnora.SELDAZO.WebPanelBuilderGen.UI.Commands;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.UI
{
    /// <summary>
    /// Uses the id from the same-named type in the non-UI namespace; every registration below is
    /// keyed by that id.
    /// </summary>
    public class WebPanelDesignerEntryPoint : IGeneratorUIEntryPoint
    {
        #region IGeneratorUIEntryPoint Members

        public Guid ObjectGeneratorId
        {
            get { return Jalnora.SELDAZO.WebPanelBuilderGen.WebPanelDesignerEntryPoint._Id; }
        }


        /// <summary>
        /// Builds the commands first, then registers them grouped by node name; each registration
        /// gets its own object, and only the add-content set is built more than once, once per
        /// content node name.
        /// </summary>
        public void InitializeUIGenerator()
        {
            IBaseDesignerNodeCommand l_commandAddMultipleSelectionGridFromTransaction = new CommandAddMultipleSelectionGridFromTransaction();
            IBaseDesignerNodeCommand l_commandAddMultipleSelectionGridFromDataProvider = new CommandAddMultipleSelectionGridFromDataProvider();
            IBaseDesignerNodeCommand l_commandAddMultipleSelectionGridFromSDT = new CommandAddMultipleSelectionGridFromSDT();
            IBaseDesignerNodeCommand l_commandGenerateDataSDT = new CommandGenerateDataSDT();

            IBaseDesignerNodeCommand l_commandAddColumnFilter = new AddColumnFilterFromAttributeCommand();

            // Grid, FreeStyleGrid and LayoutGrid use the same command types, but each receives a
            // distinct instance created here rather than one shared object.
            IBaseDesignerNodeCommand l_commandChangeGridLayout = new CommandChangeGridLayout();
            IBaseDesignerNodeCommand l_commandChangeFreeStyleGridLayout = new CommandChangeGridLayout();
            IBaseDesignerNodeCommand l_commandChangeLayoutGridLayout = new CommandChangeGridLayout();

            IBaseDesignerNodeCommand l_commandConfigureSelectionSummary = new CommandConfigureSelectionSummary();
            IBaseDesignerNodeCommand l_commandConfigureFreeStyleGridSelectionSummary = new CommandConfigureSelectionSummary();
            IBaseDesignerNodeCommand l_commandConfigureLayoutGridSelectionSummary = new CommandConfigureSelectionSummary();

            // Attribute and Variable nodes likewise get separate objects of the same filter types;
            // Variable gets no order command.
            IBaseDesignerNodeCommand l_commandAddOrder = new AddOrderFromAttributeCommand();
            IBaseDesignerNodeCommand l_commandAddFilter = new AddFilterFromAttributeCommand();
            IBaseDesignerNodeCommand l_commandAddFilterVariable = new AddFilterFromAttributeCommand();
            IBaseDesignerNodeCommand l_commandAddColumnFilterVariable = new AddColumnFilterFromAttributeCommand();

            IBaseDesignerNodeCommand l_commandChangeLayout = new CommandChangeLayout();
            IBaseDesignerNodeCommand l_commandOpenLayout = new CommandOpenLayout();
            IBaseDesignerNodeCommand l_commandOpenSelectionSummaryLayout = new CommandOpenLayout();

            IBaseDesignerNodeCommand l_commandOpenQueryObject = new CommandOpenQueryObject();

            IBaseDesignerNodeCommand l_commandOpenPopOver = new CommandOpenPopOverPanel();

            //Wizard main
            IBaseDesignerNodeCommand l_commandCreateWizardStep = new CommandCreateWizardStep();

            IBaseDesignerNodeCommand l_commandOpenAfterCompletePanel = new CommandOpenAfterCompletePanel();

            IBaseDesignerNodeCommand l_commandOpenSDT = new CommandOpenWizardSDT();

            //Wizard Main attributes SDT
            IBaseDesignerNodeCommand l_commandAddWizardAttributesFromTransaction = new CommandAddWizardAttributesFromTransaction();

            IBaseDesignerNodeCommand l_commandAddWizardAttributesFromDataProvider = new CommandAddWizardAttributesFromDataProvider();

            IBaseDesignerNodeCommand l_commandAddWizardAttributesFromSDT = new CommandAddWizardAttributesFromSDT();

            //wizardstep
            IBaseDesignerNodeCommand l_commandOpenStep = new CommandOpenStep();

            IBaseDesignerNodeCommand l_commandCreateWizardStepOnSteps = new CommandCreateWizardStep();

            #region AvailableCommand

            // Within a node name, commands are registered in the order listed; for example,
            // Attribute gets order, then filter, then column filter.
            RegisterCommand("Attribute", l_commandAddOrder);
            RegisterCommand("Attribute", l_commandAddFilter);
            RegisterCommand("Attribute", l_commandAddColumnFilter);

            RegisterCommand("Variable", l_commandAddFilterVariable);
            RegisterCommand("Variable", l_commandAddColumnFilterVariable);

            RegisterCommand("Grid", l_commandChangeGridLayout);
            RegisterCommand("Grid", l_commandConfigureSelectionSummary);
            RegisterCommand("FreeStyleGrid", l_commandChangeFreeStyleGridLayout);
            RegisterCommand("FreeStyleGrid", l_commandConfigureFreeStyleGridSelectionSummary);
            RegisterCommand("LayoutGrid", l_commandChangeLayoutGridLayout);
            RegisterCommand("LayoutGrid", l_commandConfigureLayoutGridSelectionSummary);
    
            // Each of these seven content node names gets a fresh set of eleven add-content
            // commands from RegisterAddContentCommands, which makes 77 registrations from these
            // lines.
            RegisterAddContentCommands("Attributes");
            RegisterAddContentCommands("Column");
            RegisterAddContentCommands("FreeStyleSection");
            RegisterAddContentCommands("Group");
            RegisterAddContentCommands("LineSeparator");
            RegisterAddContentCommands("Tab");
            RegisterAddContentCommands("WebForm");

            RegisterCommand("LayoutContent", l_commandChangeLayout);
            RegisterCommand("LayoutContent", l_commandOpenLayout);

            // MultipleSelection nodes get three grid sources plus the data SDT generation command.
            RegisterCommand("MultipleSelection", l_commandAddMultipleSelectionGridFromTransaction);
            RegisterCommand("MultipleSelection", l_commandAddMultipleSelectionGridFromDataProvider);
            RegisterCommand("MultipleSelection", l_commandAddMultipleSelectionGridFromSDT);
            RegisterCommand("MultipleSelection", l_commandGenerateDataSDT);

            RegisterCommand("PopOver", l_commandOpenPopOver);

            RegisterCommand("QueryObject", l_commandOpenQueryObject);

            RegisterCommand("SelectionSummary", l_commandOpenSelectionSummaryLayout);

            // WizardMain gets step creation, two open commands and three attribute sources;
            // WizardSteps gets its own CommandCreateWizardStep instance further down.
            RegisterCommand("WizardMain", l_commandCreateWizardStep);
            RegisterCommand("WizardMain", l_commandOpenAfterCompletePanel);
            RegisterCommand("WizardMain", l_commandOpenSDT);
            RegisterCommand("WizardMain", l_commandAddWizardAttributesFromTransaction);
            RegisterCommand("WizardMain", l_commandAddWizardAttributesFromDataProvider);
            RegisterCommand("WizardMain", l_commandAddWizardAttributesFromSDT);


            RegisterCommand("WizardStep", l_commandOpenStep);

            RegisterCommand("WizardSteps", l_commandCreateWizardStepOnSteps);
            #endregion

            #region AvailableGenerators 
            
            // The iterator creates each generator object only when the loop reaches it, so six
            // generators are added, detail generators first and then list generators.
            IEnumerable<IGenerateFromKBObjectImplementation> l_availableGenerator = GetGenerateFromKBObjectImplementation();

            foreach (IGenerateFromKBObjectImplementation l_implementation in l_availableGenerator)
            {
                GeneratorSpecificObjectGeneratorManager.AddGenerator(l_implementation);
            }

            #endregion

            #region CreationProcess

            // Only LayoutContent nodes get a creation process, and it is registered under the same
            // generator id as the commands.
            NodeCreationProcessManager.AddCreationProcesManager(Jalnora.SELDAZO.WebPanelBuilderGen.WebPanelDesignerEntryPoint._Id, "LayoutContent", new LayoutContentNodeCreationProcess());


            #endregion
        }
        #region Generation on Panel

        /// <summary>
        /// Called once per content node name; it creates four grid commands and seven
        /// attribute-related commands and registers them under nodeName, grid commands first.
        /// </summary>
        private void RegisterAddContentCommands(string nodeName)
        {
            #region Grid Commands

            IBaseDesignerNodeCommand l_commandAddGridFromTransaction = new CommandAddGridFromTransaction();

            IBaseDesignerNodeCommand l_commandAddGridFromDataProvider = new CommandAddGridFromDataProvider();

            IBaseDesignerNodeCommand l_commandAddGridFromSDT = new CommandAddGridFromSDT();
            IBaseDesignerNodeCommand l_commandAddGridFromBC = new CommandAddGridFromBC();

            RegisterCommand(nodeName, l_commandAddGridFromTransaction);
            RegisterCommand(nodeName, l_commandAddGridFromDataProvider);
            RegisterCommand(nodeName, l_commandAddGridFromSDT);
            RegisterCommand(nodeName, l_commandAddGridFromBC);

            #endregion

            #region AttributesControlCommands


            IBaseDesignerNodeCommand l_commandAddAttributesFromTransaction = new CommandAddAttributesFromTransaction();

            IBaseDesignerNodeCommand l_commandAddAttributesFromDataProvider = new CommandAddAttributesFromDataProvider();

            IBaseDesignerNodeCommand l_commandAddAttributesFromSDT = new CommandAddAttributesFromSDT();
            IBaseDesignerNodeCommand l_commandAddAttributesFromBC = new CommandAddAttributesFromBC();

            IBaseDesignerNodeCommand l_commandAddSDT = new CommandAddSDT();

            IBaseDesignerNodeCommand l_commandAddBC = new CommandAddBC();

            IBaseDesignerNodeCommand l_commandAddMultipleSelection = new CommandAddMultipleSelection();

            RegisterCommand(nodeName, l_commandAddAttributesFromTransaction);
            RegisterCommand(nodeName, l_commandAddAttributesFromDataProvider);
            RegisterCommand(nodeName, l_commandAddAttributesFromSDT);
            RegisterCommand(nodeName, l_commandAddAttributesFromBC);
            RegisterCommand(nodeName, l_commandAddSDT);
            RegisterCommand(nodeName, l_commandAddBC);
            RegisterCommand(nodeName, l_commandAddMultipleSelection);

            #endregion
        }

        #endregion

        /// <summary>
        /// Binds a command to this generator's id in one place, so every registration in this class
        /// uses the same key.
        /// </summary>
        private void RegisterCommand(string nodeName, IBaseDesignerNodeCommand command)
        {
            GeneratorSpecificCommandManager.AddCommand(Jalnora.SELDAZO.WebPanelBuilderGen.WebPanelDesignerEntryPoint._Id, nodeName, command);
        }

        /// <summary>
        /// Lazy sequence: nothing is constructed until InitializeUIGenerator enumerates it, and
        /// enumerating it again would yield new objects.
        /// </summary>
        private IEnumerable<IGenerateFromKBObjectImplementation> GetGenerateFromKBObjectImplementation()
        {
            yield return new GenerateDetailFromDataProviderCommand();
            yield return new GenerateDetailFromSDTCommand();
            yield return new GenerateDetailFromTransactionCommand();

            yield return new GenerateListFromTransactionCommand();
            yield return new GenerateListFromSDTCommand();
            yield return new GenerateListFromDataProviderCommand();
        }

        /// <summary>
        /// Returns a new wizard on each call, the same as the dynamic layout entry point's method.
        /// </summary>
        public ObjectDesigner.LayoutExtraction.DynamicLayoutExtractionWizardImplementation GetDynamicLayoutExtractor()
        {
            return new LayoutExtraction.LayoutExtractionWizard();
        }

        /// <summary>
        /// Shows the template wizard modally and returns the option string it produces on OK, or
        /// null when the dialog closes any other way, such as Cancel.
        /// </summary>
        public string CreateBasedOnTemplate(ObjectDesigner.FormDesignerPart formDesignerPart)
        {
            BasedOnTemplateWizardForm l_form = new BasedOnTemplateWizardForm(formDesignerPart);
            // The key names the stored size and position, so restoring before showing and saving
            // afterwards reuses the user's last placement.
            FormSizeAndPositionSettings l_formSettings = new FormSizeAndPositionSettings("WebPanelDesignerTemplateEditor");

            l_formSettings.Restore(l_form);

            // The main environment window is the owner, so the dialog is modal to it.
            System.Windows.Forms.DialogResult l_result = l_form.ShowDialog(UIServices.Environment.MainWindow);

            // Saved whatever the result, so a cancelled dialog still keeps its new size and
            // position.
            l_formSettings.Save(l_form);

            if (l_result == System.Windows.Forms.DialogResult.OK)
            {
                return l_form.ApplyOption();
            }

            return null;
        }
        #endregion
    }
}
