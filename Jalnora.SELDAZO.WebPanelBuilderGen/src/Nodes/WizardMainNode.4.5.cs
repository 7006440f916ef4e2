/*
 * Builds the source text of the wizard's generated subroutines and events as strings, one method
 * per routine declared in the MethodDef attributes. The generated code moves through the steps
 * with one shared step-counter variable, named by the WizardStep property. Next either finishes or
 * adds one to the counter. Previous subtracts one while the counter is above 1. GoToStep sets the
 * counter directly only for backward jumps. Finishing raises a validity flag, runs the user's
 * before-complete hook, and only if the flag is still set moves the counter past the last step and
 * loads it.
 */
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using LanviRa.Resources;
using System.Text;
using System.Linq;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each name template holds {InternalName}, so two wizards on the same form get distinct names
    // for their controls, variables and routines.
    [NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main",
          typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Wizard")]

    //Controls
    [ControlDef("Finish", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Finish_{InternalName}")]
    [ControlDef("TableMainWizard", ControlType_Enum.Container, ControlVisibilityType_Enum.Private, "TableMainWizard_{InternalName}")]
    [ControlDef("WizardStepComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "StepComponent_{InternalName}")]
    [ControlDef("Cancel", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Cancel_{InternalName}")]
    [ControlDef("SELDAZOWizardStepsUC", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "SELDAZOWizardStepsUC_{InternalName}")]
    [ControlDef("Previous", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Previous_{InternalName}")]
    [ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Container, ControlVisibilityType_Enum.Private, "ResponsiveTable_MainAttributes_{InternalName}")]
    [ControlDef("Next", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Next_{InternalName}")]
    [ControlDef("Description", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Description_{InternalName}")]

    //Variables
    [VariableDef("StepNumber", VariableVisibilityType_Enum.Private, "StepNumber_{InternalName}")]
    [VariableDef("Step", VariableVisibilityType_Enum.Private, "Step_{InternalName}")]
    [VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.Private, "IsWizardStepAvailable_{InternalName}")]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData_{InternalName}")]
    [VariableDef("Steps", VariableVisibilityType_Enum.Private, "Steps_{InternalName}")]
    [VariableDef("IsFinish", VariableVisibilityType_Enum.Private, "IsFinish_{InternalName}")]
    [VariableDef("IsValidWizard", VariableVisibilityType_Enum.Private, "IsValid_{InternalName}")]
    [VariableDef("AuxIndex", VariableVisibilityType_Enum.Private, "Index_{InternalName}")]
    [VariableDef("WizardSDT", VariableVisibilityType_Enum.Private, "WizardSDT_{InternalName}")]
    [VariableDef("IncreaseStep", VariableVisibilityType_Enum.Private, "IncreaseStep_{InternalName}")]
    [VariableDef("WizardStep", VariableVisibilityType_Enum.Private, "WizardStep_{InternalName}")]

    //Methods
    [MethodDef("LoadConditionalStepControler", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'LoadConditionalStepController({InternalName})'")]
    [MethodDef("GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardNext")]
    [MethodDef("U_GlobalWizardNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Standard, "'U_WizardNext'")]
    [MethodDef("FinishSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'FinishSub({InternalName})'")]
    [MethodDef("UserBeforeCompleteWizard", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Standard, "'U_BeforeComplete({InternalName})'")]
    [MethodDef("UserLoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Standard, "'U_LoadStep({InternalName})'")]
    [MethodDef("UserAfterCompleteSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Standard, "'U_AfterComplete({InternalName})'")]
    [MethodDef("ConfirmNo", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Standard, "'U_ConfirmNo({InternalName})'", visible: false)]
    [MethodDef("InitializeWizardSDT", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Standard, "'U_InitializeWizardSDT({InternalName})'")]
    [MethodDef("LoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'LoadStep({InternalName})'")]
    [MethodDef("DoPrevious", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'DoPrevious({InternalName})'")]
    [MethodDef("DoNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'DoNext({InternalName})'")]
    [MethodDef("GoToStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'GoToStep({InternalName})'")]
    [MethodDef("Previous", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Previous({InternalName})'")]
    [MethodDef("Next", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Next({InternalName})'")]
    [MethodDef("Finish", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Finish({InternalName})'")]
    [MethodDef("Cancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Cancel({InternalName})'")]

    public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
    {
        // The generated finish sequence is: set the validity flag to True, run the user hook,
        // then, only while the flag is still True, move the step counter and load the step.
        [BaseDesignerNodeMethodImplementer("FinishSub")]
        public string GenerateFinishSubroutine()
        {
            StringBuilder sb = new StringBuilder();
            string wizardStepVariable = (string)GetProperty("WizardStep");

            // The flag is set to True before the hook runs, so the user code only has to set it to
            // False to reject the data, and a value left over from an earlier attempt cannot block
            // this one.
            sb.AppendLine("&{0} = True".FormatInvariant((string)GetProperty("IsValidWizard")));

            sb.AppendLine("Do " + ((string)GetProperty("UserBeforeCompleteWizard")));

            sb.AppendLine("If &{0}".FormatInvariant((string)GetProperty("IsValidWizard")));

            WizardStepsNode wizardStepsNode = base.GetChildByType<WizardStepsNode>();
            if (wizardStepsNode != null)
            {
                // The counter is set one past the step count, so three WizardStepNode children
                // give a step value of 4. With no WizardStepsNode child, this line is skipped, but
                // the load call below is still emitted inside the If.
                sb.AppendLine("&{0} = {1}".FormatInvariant(wizardStepVariable, wizardStepsNode.GetChildrenByType<WizardStepNode>().Count() + 1));
            }

            // The load call is appended before the EndIf, so a step is loaded only when the wizard
            // passed validation.
            LoadStepMethodToCall(sb, true);
            
            sb.AppendLine("EndIf");
            
            return sb.ToString();
        }

        // The emitted event has two branches: when the IsFinish variable is set it completes the
        // wizard, and otherwise it advances one step. The whole body is wrapped in the form's
        // container open and close code.
        [BaseDesignerNodeMethodImplementer("GlobalWizardNext")]
        public string GenerateGlobalWizardNextEvent()
        {
            StringBuilder events = new StringBuilder();
            string variableWizardStep = (string)GetProperty("WizardStep");
            string variableIsFinishName = (string)GetProperty("IsFinish");

            LoadSDTCode(events);

            // The form is taken from two levels up the node tree, and the same node is passed to
            // both the open and close container calls.
            WebFormNode webForm = ParentNode.ParentNode as WebFormNode;

            AddContainerToEvent(webForm, events);

            events.AppendLine("If &" + variableIsFinishName);

            // With conditional confirmation, the event stores this node's ConfirmMessage in the
            // form's message variable and runs the RequiredConfirm routine. When confirmation is
            // then required, it shows the dialog instead of finishing. Any other Confirm value
            // calls FinishSub directly.
            if (Confirm == ConfirmTypeEnum.Conditional)
            {
                WebFormNode wf = ParentNode.ParentNode as WebFormNode;
                events.AppendLine("&{0} = {1}".FormatInvariant((string)wf.GetProperty("ConfirmMessage"), ConfirmMessage));
                events.AppendLine("Do " + (string)GetProperty("RequiredConfirm"));
                events.AppendLine("If &{0} = True".FormatInvariant((string)wf.GetProperty("ConfirmationRequired")));
                // In the confirmation path, the FinishSub routine's name is written as a string
                // literal into the form's ConfirmationSubId variable, and FinishSub is not called
                // in this branch.
                events.AppendLine("&{0} = !\"{1}\"".FormatInvariant((string)wf.GetProperty("ConfirmationSubId"), (string)GetProperty("FinishSub")));
                events.AppendLine("{0}.ConfirmMessage = &{1}".FormatInvariant((string)wf.GetProperty("ConditionalConfirmDialog"), (string)wf.GetProperty("ConfirmMessage")));
                events.AppendLine("{0}.Visible = True".FormatInvariant((string)wf.GetProperty("ConditionalConfirmDialog")));
                events.AppendLine("Else");
                events.AppendLine("Do " + (string)GetProperty("FinishSub"));
                events.AppendLine("EndIf");
            }
            else
            {
                events.AppendLine("Do " + (string)GetProperty("FinishSub"));
            }

            events.AppendLine("Else");
            // The counter is incremented before the load, so the load sees the new step. For
            // example, a step of 2 becomes 3, and step 3 is loaded. IsFinish is cleared again
            // after each advance.
            events.AppendLine("&" + variableWizardStep + " = &" + variableWizardStep + " + 1");
            events.AppendLine("&" + variableIsFinishName + " = False");
            LoadStepMethodToCall(events, true);
            // The user hook is emitted after the load, so it runs with the new step already
            // loaded.
            events.AppendLine("Do " + (string)GetProperty("U_GlobalWizardNext"));
            events.AppendLine("EndIf");

            // This must mirror the AddContainerToEvent call above, and it uses the same form node.
            CloseContainerInEvent(webForm, events);

            return events.ToString();
        }
        // Only a comment is emitted as the default body, so the user routine compiles and does
        // nothing until it is edited.
        [BaseDesignerNodeMethodImplementer("U_GlobalWizardNext")]
        public string GenerateUserGlobalWizardNext() 
        {
            return "// This method is executed after the Next action is performed in the wizard.";
        }

        // The default body only explains the hook's contract: setting the IsValidWizard variable
        // to False makes FinishSub skip the step change and the load.
        [BaseDesignerNodeMethodImplementer("UserBeforeCompleteWizard")]
        public string GenerateUserFinishWizardSub()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("// Use this subrutine to execute custom code before the wizard is completed");
            sb.AppendLine("// Validations can be performed in this method. Set the &{0} variable to False if the wizard data is invalid".FormatInvariant((string)GetProperty("IsValidWizard")));
            return sb.ToString();
        }

        // No step arithmetic happens here. The emitted line only calls SELDAZO_WizardConfirm on
        // the parent module's action panel, whose name is built by the action panel naming
        // convention. The cast requires this node's Parent to be a ModuleNode.
        [BaseDesignerNodeMethodImplementer("DoNext")]
        public string GenerateDoNextSub()
        {
            return "{0}.SELDAZO_WizardConfirm()".FormatInvariant(SELDAZOConventions.ActionPanelNameConvention.Invoke(((ModuleNode)this.Parent).ActionPanel));
        }
        // The greater-than-1 guard keeps the counter at 1 or above. A step of 3 becomes 2 and is
        // reloaded, while a step of 1 emits no change and no load.
        [BaseDesignerNodeMethodImplementer("DoPrevious")]
        public string GenerateDoPreviousSub()
        {
            StringBuilder sb = new StringBuilder();
            string variableWizardStepName = (string)GetProperty("WizardStep");

            sb.AppendLine("If &{0} > 1".FormatInvariant(variableWizardStepName));

            sb.AppendLine(" &{0} =  &{0} - 1".FormatInvariant(variableWizardStepName));

            LoadStepMethodToCall(sb, false);

            sb.AppendLine("EndIf");

            return sb.ToString();
        }

        // The emitted code compares the requested StepNumber with the current step. A higher
        // target only runs DoNext and does not set the counter to the target, so going from 2 to 4
        // does not jump straight to 4 here. A lower target sets the counter and reloads, so going
        // from 3 to 1 loads step 1. An equal target does nothing.
        [BaseDesignerNodeMethodImplementer("GoToStep")]
        public string GenerateGoToStepSub()
        {
            StringBuilder sb = new StringBuilder();
            string variableWizardStepName = (string)GetProperty("WizardStep");
            string variableStepNumberName = (string)GetProperty("StepNumber");

            sb.AppendLine("If &{0} > &{1}".FormatInvariant(variableStepNumberName, variableWizardStepName));

            sb.AppendLine("Do " + (string)GetProperty("DoNext"));

            sb.AppendLine("Else");
            sb.AppendLine("If &{0} < &{1}".FormatInvariant(variableStepNumberName, variableWizardStepName));

            sb.AppendLine("&{0} = &{1}".FormatInvariant(variableWizardStepName, variableStepNumberName));

            LoadStepMethodToCall(sb, false);

            // This closes the inner backward-jump If. The next EndIf closes the outer If/Else, so
            // the two must stay in this order to keep the emitted blocks balanced.
            sb.AppendLine("EndIf");

            sb.AppendLine("EndIf");

            return sb.ToString();
        }
    }
}
