/*
 * Generates the source text of a wizard's routines in a web panel. Each method builds one routine
 * as a string, and names come from the class attributes through GetControlName, GetVariableName
 * and GetMethodName. The LoadStep routine holds a Do Case on the current step variable. It places
 * the matching step object in the step component and sets the visibility of Next, Previous, Finish
 * and Cancel. The GlobalWizardNext event reads the IsFinish flag that LoadStep sets on the last
 * step. When the flag is set, it validates through a user hook and moves to the completion case;
 * otherwise it moves one step forward. The remaining routines are user hooks that contain only
 * placeholder comments.
 */
using System;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each attribute pairs a key with a name template containing {InternalName}. The generator
    // methods below pass these keys to GetMethodName, GetControlName or GetVariableName, so a
    // renamed key must be changed in both places.
    [NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(Icons),
    InternalNameVisible = false, InternalNameDescription = "Wizard")]
    [MethodDef("UserLoadStep", MethodType_Enum.Sub, MethodVisibilityType_Enum.LocalUse, "'U_LoadStep({InternalName})'", true)]
    [MethodDef("GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.GlobalUse, "GlobalEvents.SELDAZO_WizardNext", true)]
    [MethodDef("LoadStep", MethodType_Enum.Sub, MethodVisibilityType_Enum.GlobalUse, "'LoadStep({InternalName})'", true)]
    [MethodDef("ToggleSubroutine", MethodType_Enum.Sub, MethodVisibilityType_Enum.GlobalUse, "'ToggleCollapsibleSection({InternalName})'", true)]
    [MethodDef("U_GlobalWizardNext", MethodType_Enum.Sub, MethodVisibilityType_Enum.LocalUse, "'U_WizardNext'", true)]
    [MethodDef("GoToStep", MethodType_Enum.Sub, MethodVisibilityType_Enum.GlobalUse, "'GoToStep({InternalName})'", true)]
    [MethodDef("UserAfterCompleteSub", MethodType_Enum.Sub, MethodVisibilityType_Enum.LocalUse, "'U_AfterComplete({InternalName})'", true)]
    [MethodDef("DoPrevious", MethodType_Enum.Sub, MethodVisibilityType_Enum.GlobalUse, "'DoPrevious({InternalName})'", true)]
    [MethodDef("UserBeforeCompleteWizard", MethodType_Enum.Sub, MethodVisibilityType_Enum.LocalUse, "'U_BeforeComplete({InternalName})'", true)]
    [MethodDef("DoNext", MethodType_Enum.Sub, MethodVisibilityType_Enum.GlobalUse, "'DoNext({InternalName})'", true)]
    [MethodDef("CollapsibleImageClick", MethodType_Enum.Event, MethodVisibilityType_Enum.GlobalUse, "CollapsibleImage_{InternalName}.Click", true)]
    [MethodDef("Cancel", MethodType_Enum.Event, MethodVisibilityType_Enum.GlobalUse, "'Cancel({InternalName})'", true)]
    [MethodDef("InitializeWizardSDT", MethodType_Enum.Sub, MethodVisibilityType_Enum.LocalUse, "'U_InitializeWizardSDT({InternalName})'", true)]
    [MethodDef("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.GlobalUse, "TextBlock_Title_{InternalName}.Click", true)]
    [MethodDef("Next", MethodType_Enum.Event, MethodVisibilityType_Enum.GlobalUse, "'Next({InternalName})'", true)]
    [MethodDef("Previous", MethodType_Enum.Event, MethodVisibilityType_Enum.GlobalUse, "'Previous({InternalName})'", true)]
    [MethodDef("Finish", MethodType_Enum.Event, MethodVisibilityType_Enum.GlobalUse, "'Finish({InternalName})'", true)]
    [MethodDef("LoadConditionalStepControler", MethodType_Enum.Sub, MethodVisibilityType_Enum.GlobalUse, "'LoadConditionalStepController({InternalName})'", true)]
    [ControlDef("Icon", ControlType_Enum.WebControl, ControlVisibilityType_Enum.GlobalUse, "Icon_{InternalName}", true)]
    [ControlDef("CollapsibleImageContainer", ControlType_Enum.WebControl, ControlVisibilityType_Enum.GlobalUse, "CollapsibleImageContainer_{InternalName}", true)]
    [ControlDef("CollapsibleImage", ControlType_Enum.WebControl, ControlVisibilityType_Enum.GlobalUse, "CollapsibleImage_{InternalName}", true)]
    [VariableDef("IncreaseStep", VariableVisibilityType_Enum.GlobalUse, "IncreaseStep_{InternalName}", true)]
    [ControlDef("TitleCell", ControlType_Enum.WebControl, ControlVisibilityType_Enum.GlobalUse, "TitleCell_Title_{InternalName}", true)]
    [ControlDef("TitleContainerTable", ControlType_Enum.WebControl, ControlVisibilityType_Enum.GlobalUse, "TitleContainerTable_{InternalName}", true)]
    [ControlDef("Previous", ControlType_Enum.WebControl, ControlVisibilityType_Enum.GlobalUse, "Previous_{InternalName}", true)]
    [ControlDef("Finish", ControlType_Enum.WebControl, ControlVisibilityType_Enum.GlobalUse, "Finish_{InternalName}", true)]
    [ControlDef("WizardStepComponent", ControlType_Enum.WebControl, ControlVisibilityType_Enum.GlobalUse, "StepComponent_{InternalName}", true)]
    [ControlDef("Description", ControlType_Enum.WebControl, ControlVisibilityType_Enum.GlobalUse, "Description_{InternalName}", true)]
    [ControlDef("Cancel", ControlType_Enum.WebControl, ControlVisibilityType_Enum.GlobalUse, "Cancel_{InternalName}", true)]
    [ControlDef("Next", ControlType_Enum.WebControl, ControlVisibilityType_Enum.GlobalUse, "Next_{InternalName}", true)]
    [VariableDef("WizardSDT", VariableVisibilityType_Enum.GlobalUse, "WizardSDT_{InternalName}", true)]
    [VariableDef("IsValidWizard", VariableVisibilityType_Enum.GlobalUse, "IsValid_{InternalName}", true)]
    [ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Layout, ControlVisibilityType_Enum.GlobalUse, "ResponsiveTable_MainAttributes_{InternalName}", true)]
    [ControlDef("TableMainWizard", ControlType_Enum.Layout, ControlVisibilityType_Enum.GlobalUse, "TableMainWizard_{InternalName}", true)]
    [VariableDef("WizardStep", VariableVisibilityType_Enum.GlobalUse, "WizardStep_{InternalName}", true)]
    [VariableDef("StepNumber", VariableVisibilityType_Enum.GlobalUse, "StepNumber_{InternalName}", true)]
    [VariableDef("AuxIndex", VariableVisibilityType_Enum.GlobalUse, "Index_{InternalName}", true)]
    [VariableDef("Step", VariableVisibilityType_Enum.GlobalUse, "Step_{InternalName}", true)]
    [VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.GlobalUse, "IsWizardStepAvailable_{InternalName}", true)]
    [VariableDef("IsFinish", VariableVisibilityType_Enum.GlobalUse, "IsFinish_{InternalName}", true)]
    [ControlDef("TitleTextblock", ControlType_Enum.WebControl, ControlVisibilityType_Enum.GlobalUse, "TextBlock_Title_{InternalName}", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.GlobalUse, "WizardData_{InternalName}", true)]
    [VariableDef("Steps", VariableVisibilityType_Enum.GlobalUse, "Steps_{InternalName}", true)]
    [ControlDef("SELDAZOWizardStepsUC", ControlType_Enum.WebControl, ControlVisibilityType_Enum.GlobalUse, "SELDAZOWizardStepsUC_{InternalName}", true)]
    public partial class WizardMainNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue
    , IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
    {
        // The generated routine resets every button to its middle-step state, then uses one case
        // per step to override only what differs. It runs the UserLoadStep hook at the end.
        [BaseDesignerNodeMethodImplementer("LoadStep")]
        public string GenerateLoadStepSub()
        {
            StringBuilder builder = new StringBuilder();
            string nextControl = GetControlName((@"Next"));
            string previousControl = GetControlName((@"Previous"));
            string finishControl = GetControlName((@"Finish"));
            // The Cancel control name is only looked up when the wizard has a cancel action, and
            // every Cancel line below is skipped without one.
            bool hasCancel = HasCancelAction();
            string cancelControl = string.Empty;
            if (hasCancel)
            {
                cancelControl = GetControlName((@"Cancel"));
            }
            // This text is the expression that serialises the wizard SDT variable. It is passed to
            // every step's Create call, so all steps receive the same wizard data.
            string sdtJson = GetVariableName((@"WizardSDT")) + (@".ToJson()");

            // These defaults are written before the Do Case, so a step that sets nothing special
            // shows Next and Previous, hides Finish and leaves IsFinish False.
            builder.AppendLineTab(nextControl + (@".Visible = True"));
            builder.AppendLineTab(previousControl + (@".Visible = True"));
            builder.AppendLineTab(finishControl + (@".Visible = False"));
            builder.AppendLineTab((@"&") + GetVariableName((@"IsFinish")) + (@" = False"));
            if (hasCancel)
            {
                builder.AppendLineTab(cancelControl + (@".Visible = True"));
            }

            builder.AppendLineTab((@"Do Case"));
            WizardStepsNode stepsNode = GetChildByType<WizardStepsNode>();
            int stepNumber = 1;
            // Zero when the wizard has no steps container; the null check below then skips the
            // step cases.
            int stepCount = stepsNode != null ? stepsNode.GetChildrenByType<WizardStepNode>().Count() : 0;
            if (stepsNode != null)
            {
                foreach (WizardStepNode step in stepsNode.GetChildrenByType<WizardStepNode>())
                {
                    // Steps are numbered from 1 in child order. With three steps the cases are 1,
                    // 2 and 3, and case 4 becomes the completion case after the loop.
                    builder.AppendLineTab(string.Format((@"Case &{0} = {1}"), GetVariableName((@"WizardStep")), stepNumber));
                    builder.AppendLineTab(string.Format((@"{0}.Object = {1}.Create(&{2})"), GetControlName((@"WizardStepComponent")), step.StepObject.GetObject(Instance.Model).Name, sdtJson));
                    // With a single step, this check and the last-step check both apply to step 1.
                    // Previous and Next are then both hidden and Finish is shown.
                    if (stepNumber == 1)
                    {
                        builder.AppendLineTab(previousControl + (@".Visible = False"));
                    }
                    if (stepNumber == stepCount)
                    {
                        builder.AppendLineTab(nextControl + (@".Visible = False"));
                        builder.AppendLineTab(finishControl + (@".Visible = True"));
                        // The IsFinish flag set here is what the GlobalWizardNext event tests to
                        // choose between completing the wizard and moving to the next step.
                        builder.AppendLineTab((@"&") + GetVariableName((@"IsFinish")) + (@" = True"));
                    }
                    stepNumber++;
                }

                // After the loop, stepNumber is the step count plus one. This matches the value
                // GlobalWizardNext assigns to the step variable when the wizard completes.
                builder.AppendLineTab(string.Format((@"Case &{0} = {1}"), GetVariableName((@"WizardStep")), stepNumber));
                // The after-complete panel is optional. Without it, the completion case leaves the
                // step component showing whatever it already had.
                if (AfterCompletePanel != null && AfterCompletePanel.GetObject(Instance.Model) != null)
                {
                    builder.AppendLineTab(string.Format((@"{0}.Object = {1}.Create(&{2})"), GetControlName((@"WizardStepComponent")), AfterCompletePanel.GetObject(Instance.Model).Name, sdtJson));
                }
                if (hasCancel)
                {
                    builder.AppendLineTab(cancelControl + (@".Visible = False"));
                }
                builder.AppendLineTab(nextControl + (@".Visible = False"));
                builder.AppendLineTab(previousControl + (@".Visible = False"));
                // The completion case marks the steps user control as completed and then runs the
                // UserAfterCompleteSub hook.
                builder.AppendLineTab(GetControlName((@"SELDAZOWizardStepsUC")) + (@".WizardCompleted = True"));
                builder.AppendLineTab((@"Do ") + GetMethodName((@"UserAfterCompleteSub")));
                builder.AppendLineTab((@"EndCase"));
            }
            // The hook is written after the case block, so it runs on every load, including the
            // completion case.
            builder.AppendLineTab((@"Do ") + GetMethodName((@"UserLoadStep")));
            return builder.ToString();
        }

        // The UserLoadStep body is only a comment, and the user fills it in.
        [BaseDesignerNodeMethodImplementer("UserLoadStep")]
        public string GenerateUserLoadStepSub()
        {
            return "// This method is executed after a new step is loaded";
        }

        // The generated event has two branches. On the last step it validates and completes; on
        // any other step it increments the step counter and reloads.
        [BaseDesignerNodeMethodImplementer("GlobalWizardNext")]
        public string GenerateGlobalWizardNextEvent()
        {
            StringBuilder builder = new StringBuilder();
            string wizardStepVariable;
            string isFinishVariable;
            WebFormNode webFormNode;
            WizardStepsNode stepsNode;
            wizardStepVariable = GetVariableName((@"WizardStep"));
            isFinishVariable = GetVariableName((@"IsFinish"));
            LoadSDTCode(builder);
            webFormNode = Instance.RootNode as WebFormNode;
            webFormNode.GenerateEventBegin(builder);
            // The IsFinish branch is only taken when the step just shown was the last one, because
            // LoadStep set the flag in that case.
            builder.AppendLineTab((@"If &") + isFinishVariable);
            // IsValidWizard is reset to True before the user hook, so the wizard completes unless
            // the hook sets it to False.
            builder.AppendLineTab((@"&") + GetVariableName((@"IsValidWizard")) + (@" = True"));
            builder.AppendLineTab((@"Do ") + GetMethodName((@"UserBeforeCompleteWizard")));
            builder.AppendLineTab((@"If &") + GetVariableName((@"IsValidWizard")));
            stepsNode = GetChildByType<WizardStepsNode>();
            // Without a steps container, no assignment is written, and the step variable keeps its
            // value when the load is called.
            if (stepsNode != null)
            {
                // For example, with three steps the variable becomes 4, which selects the
                // completion case in LoadStep.
                builder.AppendLineTab(string.Format((@"&{0} = {1}"), wizardStepVariable, stepsNode.GetChildrenByType<WizardStepNode>().Count() + 1));
            }
            LoadStepMethodToCall(builder, true);
            builder.AppendLineTab((@"EndIf"));
            builder.AppendLineTab((@"Else"));
            // On a middle step, the counter is increased by one before the load. LoadStep then
            // picks the next case and sets IsFinish again if that step is the last.
            builder.AppendLineTab((@"&") + wizardStepVariable + (@"=  &") + wizardStepVariable + (@" + 1"));
            builder.AppendLineTab((@"&") + isFinishVariable + (@" = False"));
            LoadStepMethodToCall(builder, true);
            // The U_GlobalWizardNext hook only runs on this non-final path, not when the wizard
            // completes.
            builder.AppendLineTab((@"Do ") + GetMethodName((@"U_GlobalWizardNext")));
            builder.AppendLineTab((@"EndIf"));
            webFormNode.GenerateEventEnd(builder);
            return builder.ToString();
        }

        // This is a placeholder body for the user's code after a Next action.
        [BaseDesignerNodeMethodImplementer("U_GlobalWizardNext")]
        public string GenerateUserGlobalWizardNext()
        {
            return "// This method is executed after the Next action is performed in the wizard.";
        }

        // The placeholder names the validation variable, so the user knows to set it to False to
        // stop completion in GlobalWizardNext.
        [BaseDesignerNodeMethodImplementer("UserBeforeCompleteWizard")]
        public string GenerateUserFinishWizardSub()
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLineTab("// Use this subrutine to execute custom code before the wizard is completed");
            builder.AppendLineTab(@"// Validations can be performed in this method. Set the &" + GetVariableName((@"IsValidWizard")) + (@" variable to False if the wizard data is invalid"));
            return builder.ToString();
        }

        // The generated DoNext body only invokes the global SELDAZO_WizardConfirm event and
        // changes no step variable itself.
        [BaseDesignerNodeMethodImplementer("DoNext")]
        public string GenerateDoNextSub()
        {
            return "GlobalEvents.SELDAZO_WizardConfirm()";
        }


    }
}
