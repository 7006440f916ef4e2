/*
 * Builds the source text of a wizard's generated code by appending lines to StringBuilder
 * instances, with every variable, control and subroutine name read from node properties.
 * AppendStartCode emits start code that sets the current step to 1, clears the steps control's
 * completion flag, runs the steps-control and wizard-data initialization subroutines, and then
 * loads the step. The two generator methods tagged with BaseDesignerNodeMethodImplementer return
 * the bodies of those subroutines. One body fills the step collection from the child step nodes
 * and can add a completion step. The other body is only commented text.
 */
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Consistency;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Common.Services;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Framework.Services;
using Jalnora.SELDAZO.Sender.PanelCollapsibleControl;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Helper;
using Artech.Udm.Framework;
using LanviRa.Resources;
using Artech.Architecture.UI.Framework.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Framework.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Interop.WebPanel;
using Jalnora.SELDAZO.ObjectDesigner.Interop.WebPanel.Commands.Runtime;
using System.Windows.Forms;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
 
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each name template carries the {InternalName} placeholder, so the generated variables,
    // controls and subroutines of one wizard node get names specific to that node instance and can
    // sit beside those of another wizard.
    [NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Wizard")]
    [MethodDef("ToggleSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hidden, "'ToggleCollapsibleSection({InternalName})'", true)]
    [MethodDef("UserLoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'U_LoadStep({InternalName})'", true)]
    [MethodDef("LoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hidden, "'LoadStep({InternalName})'", true)]
    [MethodDef("GoToStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hidden, "'GoToStep({InternalName})'", true)]
    [MethodDef("DoPrevious", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hidden, "'DoPrevious({InternalName})'", true)]
    [MethodDef("DoNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hidden, "'DoNext({InternalName})'", true)]
    [MethodDef("InitializeWizardSDT", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'U_InitializeWizardSDT({InternalName})'", true)]
    [MethodDef("UserBeforeCompleteWizard", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'U_BeforeComplete({InternalName})'", true)]
    [MethodDef("UserAfterCompleteSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'U_AfterComplete({InternalName})'", true)]
    [MethodDef("U_GlobalWizardNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'U_WizardNext'", true)]
    [MethodDef("GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "GlobalEvents.SELDAZO_WizardNext", true)]
    [MethodDef("CollapsibleImageClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "CollapsibleImage_{InternalName}.Click", true)]
    [MethodDef("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "TextBlock_Title_{InternalName}.Click", true)]
    [MethodDef("Next", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "'Next({InternalName})'", true)]
    [MethodDef("Previous", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "'Previous({InternalName})'", true)]
    [MethodDef("Finish", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "'Finish({InternalName})'", true)]
    [MethodDef("Cancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "'Cancel({InternalName})'", true)]
    [MethodDef("LoadConditionalStepControler", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hidden, "'LoadConditionalStepController({InternalName})'", true)]
    [ControlDef("TitleTextblock", ControlType_Enum.Other, ControlVisibilityType_Enum.Hidden, "TextBlock_Title_{InternalName}", true)]
    [ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "ResponsiveTable_MainAttributes_{InternalName}", true)]
    [ControlDef("TitleCell", ControlType_Enum.Other, ControlVisibilityType_Enum.Hidden, "TitleCell_Title_{InternalName}", true)]
    [ControlDef("TitleContainerTable", ControlType_Enum.Other, ControlVisibilityType_Enum.Hidden, "TitleContainerTable_{InternalName}", true)]
    [ControlDef("Icon", ControlType_Enum.Other, ControlVisibilityType_Enum.Hidden, "Icon_{InternalName}", true)]
    [ControlDef("CollapsibleImageContainer", ControlType_Enum.Other, ControlVisibilityType_Enum.Hidden, "CollapsibleImageContainer_{InternalName}", true)]
    [ControlDef("CollapsibleImage", ControlType_Enum.Other, ControlVisibilityType_Enum.Hidden, "CollapsibleImage_{InternalName}", true)]
    [ControlDef("Previous", ControlType_Enum.Other, ControlVisibilityType_Enum.Hidden, "Previous_{InternalName}", true)]
    [ControlDef("Cancel", ControlType_Enum.Other, ControlVisibilityType_Enum.Hidden, "Cancel_{InternalName}", true)]
    [ControlDef("Next", ControlType_Enum.Other, ControlVisibilityType_Enum.Hidden, "Next_{InternalName}", true)]
    [ControlDef("Finish", ControlType_Enum.Other, ControlVisibilityType_Enum.Hidden, "Finish_{InternalName}", true)]
    [ControlDef("SELDAZOWizardStepsUC", ControlType_Enum.Other, ControlVisibilityType_Enum.Hidden, "SELDAZOWizardStepsUC_{InternalName}", true)]
    [ControlDef("TableMainWizard", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "TableMainWizard_{InternalName}", true)]
    [ControlDef("WizardStepComponent", ControlType_Enum.Other, ControlVisibilityType_Enum.Hidden, "StepComponent_{InternalName}", true)]
    [ControlDef("Description", ControlType_Enum.Other, ControlVisibilityType_Enum.Hidden, "Description_{InternalName}", true)]
    [VariableDef("WizardSDT", VariableVisibilityType_Enum.Hidden, "WizardSDT_{InternalName}", true)]
    [VariableDef("IsValidWizard", VariableVisibilityType_Enum.Hidden, "IsValid_{InternalName}", true)]
    [VariableDef("IncreaseStep", VariableVisibilityType_Enum.Hidden, "IncreaseStep_{InternalName}", true)]
    [VariableDef("WizardStep", VariableVisibilityType_Enum.Hidden, "WizardStep_{InternalName}", true)]
    [VariableDef("StepNumber", VariableVisibilityType_Enum.Hidden, "StepNumber_{InternalName}", true)]
    [VariableDef("AuxIndex", VariableVisibilityType_Enum.Hidden, "Index_{InternalName}", true)]
    [VariableDef("Step", VariableVisibilityType_Enum.Hidden, "Step_{InternalName}", true)]
    [VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.Hidden, "IsWizardStepAvailable_{InternalName}", true)]
    [VariableDef("IsFinish", VariableVisibilityType_Enum.Hidden, "IsFinish_{InternalName}", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Hidden, "WizardData_{InternalName}", true)]
    [VariableDef("Steps", VariableVisibilityType_Enum.Hidden, "Steps_{InternalName}", true)]
    public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
    {
        #region Block Wizard Variables & Methods

        /// <summary>
        /// Generates the WizardMain Start method
        /// </summary>
        public void AppendStartCode(StringBuilder sb)
        {
            // Steps are numbered from 1, which matches the first StepNumber that
            // GenerateInitializeStepsControlSub assigns.
            sb.AppendLine("&" + (string)GetPropertyValue("WizardStep") + " = 1");
            // The steps control starts in a not-completed state every time the start code runs.
            sb.AppendLine((string)GetPropertyValue("SELDAZOWizardStepsUC") + ".WizardCompleted = False");
            // The order matters: the step collection and the wizard data are set up before the
            // step is loaded, so the loading code runs against both of them.
            sb.AppendLine("Do " + GetPropertyValue("InitializeStepsControl"));
            sb.AppendLine("Do " + GetPropertyValue("InitializeWizardSDT"));
            LoadStepMethodToCall(sb, true);
        }

        /// <summary>
        /// Generates the InitializeStepsControl Subroutine
        /// </summary>
        [BaseDesignerNodeMethodImplementer("InitializeStepsControl")]
        public string GenerateInitializeStepsControlSub()
        {
            // allSteps and steps hold the generated variable names for the step collection and for
            // the single step item used to fill it.
            StringBuilder sbAux = new StringBuilder();
            string allSteps = (string)GetPropertyValue("Steps");
            string steps = (string)GetPropertyValue("Step");
            // The collection is recreated before it is filled, so running the subroutine again
            // rebuilds the list instead of appending to it.
            sbAux.AppendLine("&" + allSteps + " = new()");
            // The counter is shared by the loop and by the completion step. For example, three
            // child steps get numbers 1, 2 and 3, and the completion step gets 4.
            int i = 1;
            WizardStepsNode wizardSteps = GetChildByType<WizardStepsNode>();
            // Without a WizardStepsNode child no regular steps are emitted. The completion step
            // can still be added, and it then takes number 1.
            if (wizardSteps != null)
            {
                // Step numbers follow the order in which GetChildrenByType returns the child step
                // nodes.
                foreach (WizardStepNode child in wizardSteps.GetChildrenByType<WizardStepNode>())
                {
                    // A fresh item is created for each step, so each Add call receives its own
                    // item.
                    sbAux.AppendLine("&" + steps + " = new()");
                    sbAux.AppendLine("&" + steps + ".StepNumber = " + i);
                    // The step name is the child node's Name written between single quotes.
                    sbAux.AppendLine("&" + steps + ".StepName = " + "'" + child.Name + "'");
                    // Every step, including the completion step, starts out marked as available.
                    sbAux.AppendLine("&" + steps + ".Available = True");
                    sbAux.AppendLine("&" + allSteps + ".Add(&" + steps + ")");
                    i++;
                }
            }
            // A completion step is added only when the option is on and a panel reference is set.
            // Both conditions are needed.
            if (AfterCompletePanelAsNewStep && AfterCompletePanel != null)
            {
                // The reference is resolved relative to this node's model. If it does not resolve
                // to a WebPanel, the as-cast yields null and no completion step is emitted.
                WebPanel wppaComplete = AfterCompletePanel.Get(ModelUtils.GetExportKeyForRelativeReference(this)) as WebPanel;
                if (wppaComplete != null)
                {
                    sbAux.AppendLine("&" + (string)GetPropertyValue("Step") + " = new()");
                    // The counter is used here without being incremented, because it already holds
                    // the number that follows the last regular step.
                    sbAux.AppendLine("&" + (string)GetPropertyValue("Step") + ".StepNumber = " + i);
                    // The title is delimited as a literal with each of its quotes concatenated in,
                    // so a quote in the title stays part of the string.
                    sbAux.AppendLine("&" + (string)GetPropertyValue("Step") + ".StepName = " + StringHelper.DelimitText(AfterCompletePanelTitle));
                    sbAux.AppendLine("&" + (string)GetPropertyValue("Step") + ".Available = True");
                    // The completion step is added last, so it always comes after all regular
                    // steps in the collection.
                    sbAux.AppendLine("&" + (string)GetPropertyValue("Steps") + ".Add(&" + (string)GetPropertyValue("Step") + ")");
                }
            }

            // The result always contains at least the collection creation line, even when no steps
            // are found.
            return sbAux.ToString();
        }

        /// <summary>
        /// Generates the InitializeWizardSDT Subroutine
        /// </summary>
        [BaseDesignerNodeMethodImplementer("InitializeWizardSDT")]
        public string GenerateInitializeWizardSDT()
        {
            // The body is made only of generated comment lines, so by default the subroutine does
            // nothing when it is called from the start code.
            StringBuilder sbAux = new StringBuilder("");
            // The property value is kept as object and concatenated into the text. It names the
            // wizard data variable in the second comment line.
            var wizardSDT = GetPropertyValue("WizardSDT");

            sbAux.AppendLine("// This method is executed before the first step is created.");
            sbAux.AppendLine("// In this method &" + wizardSDT + " can be initialized to pre load Wizard Data.");

            return sbAux.ToString();
        }
        #endregion

    }
}
