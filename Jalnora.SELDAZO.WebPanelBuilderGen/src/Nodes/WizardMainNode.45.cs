/*
 * Builds the source text of the wizard's routines. Each method is tied to one routine declared in
 * the MethodDef attributes by the name in its BaseDesignerNodeMethodImplementer attribute.
 * GenerateLoadStepSub writes a Do Case over the step variable, with one Case per WizardStepNode
 * plus a final completion Case. GenerateGlobalWizardNextEvent writes the Next handler, which
 * either adds one to the step variable or, when the finish flag is set and user validation passes,
 * jumps to that completion Case. The remaining generators return guidance comments that the
 * developer replaces with custom logic.
 */
using System;
using System.Text;
using System.Linq;
using Jalnora.Common.Collections;
using Jalnora.Architecture.Common.Entities;
using Jalnora.Architecture.Common.AST;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Diagnostics;
using Jalnora.Elderen.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.Architecture.Common.Resources;
using Jalnora.Common;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The keys in these attribute lists (Next, Finish, WizardStep, IsFinish and so on) are the
    // names the generators below pass to GetValue to get the control, variable and routine names
    // they write into generated code.
    [NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Wizard")]
    [ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Grid, ControlVisibilityType_Enum.Yes, "ResponsiveTable_MainAttributes_{InternalName}", true)]
    [ControlDef("Icon", ControlType_Enum.Html, ControlVisibilityType_Enum.Yes, "Icon_{InternalName}", true)]
    [ControlDef("TitleCell", ControlType_Enum.Html, ControlVisibilityType_Enum.Yes, "TitleCell_Title_{InternalName}", true)]
    [ControlDef("Description", ControlType_Enum.Html, ControlVisibilityType_Enum.Yes, "Description_{InternalName}", true)]
    [ControlDef("TitleContainerTable", ControlType_Enum.Html, ControlVisibilityType_Enum.Yes, "TitleContainerTable_{InternalName}", true)]
    [ControlDef("CollapsibleImageContainer", ControlType_Enum.Html, ControlVisibilityType_Enum.Yes, "CollapsibleImageContainer_{InternalName}", true)]
    [ControlDef("CollapsibleImage", ControlType_Enum.Html, ControlVisibilityType_Enum.Yes, "CollapsibleImage_{InternalName}", true)]
    [ControlDef("TableMainWizard", ControlType_Enum.Grid, ControlVisibilityType_Enum.Yes, "TableMainWizard_{InternalName}", true)]
    [ControlDef("SELDAZOWizardStepsUC", ControlType_Enum.Html, ControlVisibilityType_Enum.Yes, "SELDAZOWizardStepsUC_{InternalName}", true)]
    [ControlDef("Previous", ControlType_Enum.Html, ControlVisibilityType_Enum.Yes, "Previous_{InternalName}", true)]
    [ControlDef("Cancel", ControlType_Enum.Html, ControlVisibilityType_Enum.Yes, "Cancel_{InternalName}", true)]
    [ControlDef("Next", ControlType_Enum.Html, ControlVisibilityType_Enum.Yes, "Next_{InternalName}", true)]
    [ControlDef("TitleTextblock", ControlType_Enum.Html, ControlVisibilityType_Enum.Yes, "TextBlock_Title_{InternalName}", true)]
    [ControlDef("Finish", ControlType_Enum.Html, ControlVisibilityType_Enum.Yes, "Finish_{InternalName}", true)]
    [ControlDef("WizardStepComponent", ControlType_Enum.Html, ControlVisibilityType_Enum.Yes, "StepComponent_{InternalName}", true)]
    [VariableDef("WizardStep", VariableVisibilityType_Enum.Yes, "WizardStep_{InternalName}", true)]
    [VariableDef("StepNumber", VariableVisibilityType_Enum.Yes, "StepNumber_{InternalName}", true)]
    [VariableDef("AuxIndex", VariableVisibilityType_Enum.Yes, "Index_{InternalName}", true)]
    [VariableDef("Step", VariableVisibilityType_Enum.Yes, "Step_{InternalName}", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Yes, "WizardData_{InternalName}", true)]
    [VariableDef("IsValidWizard", VariableVisibilityType_Enum.Yes, "IsValid_{InternalName}", true)]
    [VariableDef("IncreaseStep", VariableVisibilityType_Enum.Yes, "IncreaseStep_{InternalName}", true)]
    [VariableDef("WizardSDT", VariableVisibilityType_Enum.Yes, "WizardSDT_{InternalName}", true)]
    [VariableDef("IsFinish", VariableVisibilityType_Enum.Yes, "IsFinish_{InternalName}", true)]
    [VariableDef("Steps", VariableVisibilityType_Enum.Yes, "Steps_{InternalName}", true)]
    [MethodDef("TitleClick", MethodType_Enum.TriggerMethod, MethodVisibilityType_Enum.Yes, "TextBlock_Title_{InternalName}.Click", true)]
    [MethodDef("GoToStep", MethodType_Enum.EventMethod, MethodVisibilityType_Enum.Yes, "'GoToStep({InternalName})'", true)]
    [MethodDef("LoadStep", MethodType_Enum.EventMethod, MethodVisibilityType_Enum.Yes, "'LoadStep({InternalName})'", true)]
    [MethodDef("UserLoadStep", MethodType_Enum.EventMethod, MethodVisibilityType_Enum.Hidden, "'U_LoadStep({InternalName})'", true)]
    [MethodDef("GlobalWizardNext", MethodType_Enum.TriggerMethod, MethodVisibilityType_Enum.Yes, "GlobalEvents.SELDAZO_WizardNext", true)]
    [MethodDef("U_GlobalWizardNext", MethodType_Enum.EventMethod, MethodVisibilityType_Enum.Hidden, "'U_WizardNext'", true)]
    [MethodDef("InitializeWizardSDT", MethodType_Enum.EventMethod, MethodVisibilityType_Enum.Hidden, "'U_InitializeWizardSDT({InternalName})'", true)]
    [MethodDef("LoadConditionalStepControler", MethodType_Enum.EventMethod, MethodVisibilityType_Enum.Yes, "'LoadConditionalStepController({InternalName})'", true)]
    [MethodDef("UserBeforeCompleteWizard", MethodType_Enum.EventMethod, MethodVisibilityType_Enum.Hidden, "'U_BeforeComplete({InternalName})'", true)]
    [MethodDef("UserAfterCompleteSub", MethodType_Enum.EventMethod, MethodVisibilityType_Enum.Hidden, "'U_AfterComplete({InternalName})'", true)]
    [MethodDef("DoNext", MethodType_Enum.EventMethod, MethodVisibilityType_Enum.Yes, "'DoNext({InternalName})'", true)]
    [MethodDef("DoPrevious", MethodType_Enum.EventMethod, MethodVisibilityType_Enum.Yes, "'DoPrevious({InternalName})'", true)]
    [MethodDef("Finish", MethodType_Enum.TriggerMethod, MethodVisibilityType_Enum.Yes, "'Finish({InternalName})'", true)]
    [MethodDef("Cancel", MethodType_Enum.TriggerMethod, MethodVisibilityType_Enum.Yes, "'Cancel({InternalName})'", true)]
    [MethodDef("Previous", MethodType_Enum.TriggerMethod, MethodVisibilityType_Enum.Yes, "'Previous({InternalName})'", true)]
    [MethodDef("Next", MethodType_Enum.TriggerMethod, MethodVisibilityType_Enum.Yes, "'Next({InternalName})'", true)]
    [MethodDef("ToggleSubroutine", MethodType_Enum.EventMethod, MethodVisibilityType_Enum.Yes, "'ToggleCollapsibleSection({InternalName})'", true)]
    [MethodDef("CollapsibleImageClick", MethodType_Enum.TriggerMethod, MethodVisibilityType_Enum.Yes, "CollapsibleImage_{InternalName}.Click", true)]
    [VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.Yes, "IsWizardStepAvailable_{InternalName}", true)]
    public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
    {
        // Writes the LoadStep routine, which shows the user control for the current value of the
        // step variable. First it resets the buttons to their middle-step state, then lets each
        // Case override it. With three steps it emits Case 1, 2 and 3 for the steps and Case 4 for
        // completion.
        [BaseDesignerNodeMethodImplementer("LoadStep")]
        public string GenerateLoadStepSub()
        {
            StringBuilder resultCode = new StringBuilder();

            string nextSubs;
            string previouSubs;
            string cancelSub;
            bool hasCancel;
            string wizardDataAttribute;
            string description;
            WizardStepsNode wizardSteps;
            int stepNumber;
            int stepsCount;

            nextSubs = GetValue<string>("Next");
            previouSubs = GetValue<string>("Previous");
            // Despite its name, description holds the Finish key's value, and every later use
            // toggles the Finish control's visibility.
            description = GetValue<string>("Finish");
            // The Cancel name is looked up only when a cancel action exists, so cancelSub stays
            // empty and is never written otherwise.
            hasCancel = HasCancelAction();
            cancelSub = string.Empty;
            if (hasCancel)
                cancelSub = GetValue<string>("Cancel");

            // Every step control is created from the serialized wizard data. The leading "&" is
            // added where this text is used.
            wizardDataAttribute = GetValue<string>("WizardSDT") + ".ToJson()";

            // These defaults hold for middle steps: Next and Previous are shown, Finish is hidden
            // and the finish flag is cleared. The first and last Cases then override them.
            AppendLine(resultCode, nextSubs + ".Visible = True");
            AppendLine(resultCode, previouSubs + ".Visible = True");
            AppendLine(resultCode, description + ".Visible = False");
            AppendLine(resultCode, "&" + GetValue<string>("IsFinish") + " = False");
            if (hasCancel)
                AppendLine(resultCode, cancelSub + ".Visible = True");
            AppendLine(resultCode, "Do Case");

            wizardSteps = GetChildByType<WizardStepsNode>();
            stepNumber = 1;
            // The count is taken once so the loop can tell which step is last. Without a steps
            // node it is 0 and no Cases are written.
            stepsCount = wizardSteps != null ? wizardSteps.GetChildrenByType<WizardStepNode>().Count() : 0;

            if (wizardSteps != null)
            {
                foreach (WizardStepNode step in wizardSteps.GetChildrenByType<WizardStepNode>())
                {
                    // Case numbers start at 1 and follow the order in which the step children are
                    // enumerated.
                    AppendLine(resultCode, "Case &" + GetValue<string>("WizardStep") + " = " + stepNumber);
                    // The user control is chosen for the model's target platform, so one node can
                    // produce different controls per platform.
                    AppendLine(resultCode, GetValue<string>("WizardStepComponent") + ".Object = " + step.UserControlToLoadForTargetPlatform(generator.KBModel.TargetPlatform) + ".Create(&" + wizardDataAttribute + ")");
                    // With a single step, this check and the last-step check below both apply:
                    // Previous and Next are hidden, and Finish is shown on that one step.
                    if (stepNumber == 1)
                        AppendLine(resultCode, previouSubs + ".Visible = False");
                    if (stepNumber == stepsCount)
                    {
                        // On the last step, Next gives way to Finish, and setting the finish flag
                        // makes the Next handler complete the wizard instead of advancing.
                        AppendLine(resultCode, nextSubs + ".Visible = False");
                        AppendLine(resultCode, description + ".Visible = True");
                        AppendLine(resultCode, "&" + GetValue<string>("IsFinish") + " = True");
                    }
                    stepNumber++;
                }

                // After the loop, stepNumber is one past the last step (4 for three steps). This
                // is the value GenerateGlobalWizardNextEvent assigns on completion.
                AppendLine(resultCode, "Case &" + GetValue<string>("WizardStep") + " = " + stepNumber);
                // If no after-complete panel is set, or it has no object for the target platform,
                // the completion Case leaves the step component unchanged.
                if (AfterCompletePanel != null && AfterCompletePanel.GetObject(generator.KBModel.TargetPlatform) != null)
                    AppendLine(resultCode, GetValue<string>("WizardStepComponent") + ".Object = " + AfterCompletePanel.GetObject(generator.KBModel.TargetPlatform).Name + ".Create(&" + wizardDataAttribute + ")");
                if (hasCancel)
                    AppendLine(resultCode, cancelSub + ".Visible = False");
                AppendLine(resultCode, nextSubs + ".Visible = False");
                AppendLine(resultCode, previouSubs + ".Visible = False");
                // The completion Case hides every navigation button, marks the steps control as
                // completed and then runs the user's after-complete routine.
                AppendLine(resultCode, GetValue<string>("SELDAZOWizardStepsUC") + ".WizardCompleted = True");
                AppendLine(resultCode, "Do " + GetValue<string>("UserAfterCompleteSub"));
                AppendLine(resultCode, "EndCase");
            }

            // The user load routine is called after the whole case block, so it runs for every
            // step value, including completion.
            AppendLine(resultCode, "Do " + GetValue<string>("UserLoadStep"));

            return resultCode.ToString();
        }

        [BaseDesignerNodeMethodImplementer("UserLoadStep")]
        public string GenerateUserLoadStepSub()
        {
            // This text is the default body of the user load routine, which LoadStep calls after
            // each step is loaded.
            return "// This method is executed after a new step is loaded";
        }

        // Writes the Next handler. SDT loading code and the web form's before-next code come
        // first, then the finish-or-advance branch, then the web form's after-next code.
        [BaseDesignerNodeMethodImplementer("GlobalWizardNext")]
        public string GenerateGlobalWizardNextEvent()
        {
            StringBuilder resultCode = new StringBuilder();
            string stepVariable;
            string isFinishVariable;
            // The web form is looked up by the owning object's internal name, because it
            // contributes code around the wizard logic.
            WebFormNode webForm = GetComponentByInternalName(OwnerKBObject.InternalName) as WebFormNode;
            WizardStepsNode wizardSteps = GetChildByType<WizardStepsNode>();

            stepVariable = GetValue<string>("WizardStep");
            isFinishVariable = GetValue<string>("IsFinish");

            LoadSDTCode(resultCode);
            webForm.AppendBeforeWizardNextCode(resultCode);

            // The finish flag set by the last Case of LoadStep selects the completion path. The
            // validity flag is set to True before the user routine runs, so the wizard completes
            // unless that routine sets it to False.
            AppendLine(resultCode, "If &" + isFinishVariable);
            AppendLine(resultCode, "&" + GetValue<string>("IsValidWizard") + " = True");
            AppendLine(resultCode, "Do " + GetValue<string>("UserBeforeCompleteWizard"));
            AppendLine(resultCode, "If &" + GetValue<string>("IsValidWizard"));

            // The step is set to the step count plus one, which matches the completion Case in
            // LoadStep. Without a steps node, no assignment is written here.
            if (wizardSteps != null)
                AppendLine(resultCode, "&" + stepVariable + " = " + (wizardSteps.GetChildrenByType<WizardStepNode>().Count() + 1));

            LoadStepMethodToCall(resultCode, true);
            AppendLine(resultCode, "EndIf");
            AppendLine(resultCode, "Else");
            // Outside the finish path, the step simply advances by one and the finish flag is
            // cleared. LoadStep then sets the flag again if the new step is the last one.
            AppendLine(resultCode, "&" + stepVariable + "=  &" + stepVariable + " + 1");
            AppendLine(resultCode, "&" + isFinishVariable + " = False");
            LoadStepMethodToCall(resultCode, true);
            // The user's Next routine runs only on the advancing path, after the new step is
            // loaded.
            AppendLine(resultCode, "Do " + GetValue<string>("U_GlobalWizardNext"));
            AppendLine(resultCode, "EndIf");

            webForm.AppendAfterWizardNextCode(resultCode);

            return resultCode.ToString();
        }

        [BaseDesignerNodeMethodImplementer("U_GlobalWizardNext")]
        public string GenerateUserGlobalWizardNext()
        {
            // This text is the default body of the user routine that the Next handler calls after
            // advancing a step.
            return "// This method is executed after the Next action is performed in the wizard.";
        }

        #region WizardCompleteUserRoutine
        // Writes the default body of the user routine that the Next handler runs before
        // completing. It names the validity flag that this routine must set to False to stop
        // completion.
        [BaseDesignerNodeMethodImplementer("UserBeforeCompleteWizard")]
        public string GenerateUserFinishWizardSub()
        {
            StringBuilder resultCode = new StringBuilder();
            AppendLine(resultCode, "// Use this subrutine to execute custom code before the wizard is completed");
            AppendLine(resultCode, "// Validations can be performed in this method. Set the &" + GetValue<string>("IsValidWizard") + " variable to False if the wizard data is invalid");

            return resultCode.ToString();
        }
        #endregion

        [BaseDesignerNodeMethodImplementer("DoNext")]
        public string GenerateDoNextSub()
        {
            // DoNext's body is a single call to the global wizard confirm event, with no step
            // logic of its own.
            return "GlobalEvents.SELDAZO_WizardConfirm()";
        }
    }
}
