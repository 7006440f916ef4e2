/*
 * Builds the source text of the generated event and subroutine bodies that move a web panel wizard
 * between steps. Each generator method is tied to a method key by
 * BaseDesignerNodeMethodImplementer and returns lines written with a StringBuilder, or null when
 * the node's settings leave that body out. Names are never hard-coded: every variable and method
 * reference is resolved through GetVariablePropertyPlace or GetMethodPropertyPlace, with the key
 * as the argument. The shared runtime state is the current step number in WizardStep, the Steps
 * collection with its Available flags, and the IsWizardStepAvailable and IncreaseStep flags that
 * the step-skipping loop reads and writes.
 */
using System.Text;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Artech.Udm.Framework;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The first argument of each ControlDef, VariableDef and MethodDef is the key that the
    // generator methods below pass to GetVariablePropertyPlace or GetMethodPropertyPlace. The last
    // string is the name template, which carries the {InternalName} placeholder. Method templates
    // written in single quotes, such as 'DoNext({InternalName})', are named user events and
    // subroutines, while entries such as TextBlock_Title_{InternalName}.Click are control events.
    [NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Wizard")]
    [ControlDef("TitleTextblock", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Protected, "TextBlock_Title_{InternalName}", true)]
    [MethodDef("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "TextBlock_Title_{InternalName}.Click", true)]

    [VariableDef("WizardData", VariableVisibilityType_Enum.Protected, "WizardData_{InternalName}", true)]
    [VariableDef("WizardSDT", VariableVisibilityType_Enum.Protected, "WizardSDT_{InternalName}", true)]
    [VariableDef("Steps", VariableVisibilityType_Enum.Protected, "Steps_{InternalName}", true)]
    [VariableDef("IsValidWizard", VariableVisibilityType_Enum.Protected, "IsValid_{InternalName}", true)]

    [ControlDef("K2BWizardStepsUC", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Protected, "K2BWizardStepsUC_{InternalName}", true)]
    [ControlDef("TableMainWizard", ControlType_Enum.WinControl, ControlVisibilityType_Enum.Protected, "TableMainWizard_{InternalName}", true)]
    [ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.WinControl, ControlVisibilityType_Enum.Protected, "ResponsiveTable_MainAttributes_{InternalName}", true)]
    [ControlDef("Description", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Protected, "Description_{InternalName}", true)]

    [ControlDef("Previous", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Protected, "Previous_{InternalName}", true)]
    [VariableDef("WizardStep", VariableVisibilityType_Enum.Protected, "WizardStep_{InternalName}", true)]
    [VariableDef("StepNumber", VariableVisibilityType_Enum.Protected, "StepNumber_{InternalName}", true)]
    [VariableDef("AuxIndex", VariableVisibilityType_Enum.Protected, "Index_{InternalName}", true)]
    [MethodDef("Previous", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'Previous({InternalName})'", true)]

    [ControlDef("Next", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Protected, "Next_{InternalName}", true)]
    [MethodDef("Next", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'Next({InternalName})'", true)]

    [ControlDef("Cancel", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Protected, "Cancel_{InternalName}", true)]
    [MethodDef("Cancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'Cancel({InternalName})'", true)]

    [ControlDef("Finish", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Protected, "Finish_{InternalName}", true)]
    [MethodDef("Finish", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'Finish({InternalName})'", true)]
    [ControlDef("WizardStepComponent", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Protected, "StepComponent_{InternalName}", true)]

    [MethodDef("DoPrevious", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'DoPrevious({InternalName})'", true)]
    [MethodDef("DoNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'DoNext({InternalName})'", true)]
    [MethodDef("InitializeWizardSDT", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_InitializeWizardSDT({InternalName})'", true)]

    [VariableDef("Step", VariableVisibilityType_Enum.Protected, "Step_{InternalName}", true)]
    [VariableDef("IsFinish", VariableVisibilityType_Enum.Protected, "IsFinish_{InternalName}", true)]
    [VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.Protected, "IsWizardStepAvailable_{InternalName}", true)]

    [MethodDef("LoadConditionalStepControler", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'LoadConditionalStepController({InternalName})'", true)]
    [MethodDef("GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "GlobalEvents.K2B_WizardNext", true)]
    [MethodDef("U_GlobalWizardNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_WizardNext'", true)]
    [MethodDef("GoToStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'GoToStep({InternalName})'", true)]

    [MethodDef("LoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'LoadStep({InternalName})'", true)]
    [MethodDef("UserLoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_LoadStep({InternalName})'", true)]
    [MethodDef("UserBeforeCompleteWizard", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_BeforeComplete({InternalName})'", true)]
    [MethodDef("UserAfterCompleteSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_AfterComplete({InternalName})'", true)]
    
    [MethodDef("CollapsibleImageClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "CollapsibleImage_{InternalName}.Click", true)]
    [ControlDef("CollapsibleImage", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Protected, "CollapsibleImage_{InternalName}", true)]
    [ControlDef("CollapsibleImageContainer", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Protected, "CollapsibleImageContainer_{InternalName}", true)]
    [MethodDef("ToggleSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'ToggleCollapsibleSection({InternalName})'", true)]
    [ControlDef("Icon", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Protected, "Icon_{InternalName}", true)]
    
    [ControlDef("TitleCell", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Protected, "TitleCell_Title_{InternalName}", true)]
    [ControlDef("TitleContainerTable", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Protected, "TitleContainerTable_{InternalName}", true)]
    [VariableDef("IncreaseStep", VariableVisibilityType_Enum.Protected, "IncreaseStep_{InternalName}", true)]
    public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands,
        IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
    {
        [BaseDesignerNodeMethodImplementer("DoPrevious")]
        public string GenerateDoPreviousSub()
        {
            // The generated body only moves back when the current step is above 1. For example,
            // WizardStep 3 becomes 2 and then loads that step, while at step 1 nothing runs, so
            // the step number never drops below 1.
            StringBuilder sb = new StringBuilder();
            string stepVarPlace = (string)GetVariablePropertyPlace("WizardStep");
            sb.AppendLine($"If &{stepVarPlace} > 1");
            sb.AppendLine($" &{stepVarPlace} =  &{stepVarPlace} - 1");
            // Appended inside the If block, so the step-loading call runs only when the step
            // number has actually changed.
            LoadStepMethodToCall(sb, false);
            sb.AppendLine("EndIf");
            return sb.ToString();
        }

        [BaseDesignerNodeMethodImplementer("GoToStep")]
        public string GenerateGoToStepSub()
        {
            // Produces a three-way branch on the requested StepNumber against the current
            // WizardStep.
            StringBuilder sb = new StringBuilder();
            string wizardStepVarPlace = (string)GetVariablePropertyPlace("WizardStep");
            string stepNumberVarPlace = (string)GetVariablePropertyPlace("StepNumber");
            sb.AppendLine($"If &{stepNumberVarPlace} > &{wizardStepVarPlace}");
            // A forward jump does not assign the step directly; it calls the DoNext subroutine, so
            // whatever DoNext does on each forward move also applies here. For example, with
            // WizardStep 2 and StepNumber 5, DoNext runs once.
            sb.AppendLine($"Do {GetMethodPropertyPlace("DoNext")}");
            sb.AppendLine("Else");
            // Backward jumps assign the target step directly and then reload it. For example, with
            // WizardStep 4 and StepNumber 2, WizardStep becomes 2. When the two numbers are equal,
            // neither branch runs and the current step stays loaded.
            sb.AppendLine($"If &{stepNumberVarPlace} < &{wizardStepVarPlace}");
            sb.AppendLine($"&{wizardStepVarPlace} = &{stepNumberVarPlace}");
            LoadStepMethodToCall(sb, false);
            sb.AppendLine($"EndIf");
            sb.AppendLine($"EndIf");
            return sb.ToString();
        }

        [BaseDesignerNodeMethodImplementer("LoadConditionalStepControler")]
        public string LoadConditionalStepController()
        {
            StringBuilder stepController = new StringBuilder();
            // When ShouldContainConditionalStep is false, the method emits nothing and returns
            // null.
            if (ShouldContainConditionalStep())
            {
                // When moving backwards (IncreaseStep false), every step after the current one is
                // marked Available again. AuxIndex counts the 1-based position. For example, with
                // WizardStep 2 and four steps, steps 3 and 4 are reset to True, so conditions
                // evaluated earlier do not keep hiding them.
                stepController.AppendLine($"If not &{GetVariablePropertyPlace("IncreaseStep")}");
                stepController.AppendLine($"&{GetVariablePropertyPlace("AuxIndex")} = 0");
                stepController.AppendLine($"For &{GetVariablePropertyPlace("Step")} in &{GetVariablePropertyPlace("Steps")}");
                stepController.AppendLine($"&{GetVariablePropertyPlace("AuxIndex")} += 1");
                stepController.AppendLine($"If &{GetVariablePropertyPlace("AuxIndex")} > &{GetVariablePropertyPlace("WizardStep")}");
                stepController.AppendLine($"&{GetVariablePropertyPlace("Step")}.Available = True");
                stepController.AppendLine("EndIf");
                stepController.AppendLine("EndFor");
                stepController.AppendLine("EndIf");

                // stepIndex counts every WizardStepNode child, including steps without a
                // condition. The literal written for a step is therefore its 1-based position
                // among the children, not its position among conditional steps. For example, a
                // conditional second child gets index 2.
                int stepIndex = 0;
                foreach (var wizardStep in GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>())
                {
                    stepIndex++;
                    // Only conditional steps whose check setting is Always are evaluated here, up
                    // front. The flag is preset to True, so a step stays available unless the
                    // step's IsStepAvailable subroutine changes the flag.
                    if (wizardStep.HasCondition() && GetStepCheckConditionValidValue(wizardStep) == WizardStepNode.StepCheckConditionEnum.Always)
                    {
                        stepController.AppendLine($"&{GetVariablePropertyPlace("IsWizardStepAvailable")} = True");
                        DisableStepCode(stepController, wizardStep, stepIndex.ToString());
                    }
                }

                // Checks the current step first. The loop then keeps moving the step in the
                // IncreaseStep direction until CheckConditionsInSteps reports the step as
                // available.
                stepController.AppendLine($"Do {GetMethodPropertyPlace("CheckConditionsInSteps")}");
                stepController.AppendLine($"Do While not &{GetVariablePropertyPlace("IsWizardStepAvailable")}");
                stepController.AppendLine($"If &{GetVariablePropertyPlace("IncreaseStep")}");
                stepController.AppendLine($"&{GetVariablePropertyPlace("WizardStep")} +=1");
                stepController.AppendLine($"Else");
                // While moving backwards and already at step 1, the direction is flipped to
                // forward instead of going below 1. The next pass then searches upward for an
                // available step.
                stepController.AppendLine($"If &{GetVariablePropertyPlace("WizardStep")} > 1");
                stepController.AppendLine($"&{GetVariablePropertyPlace("WizardStep")} -=1");
                stepController.AppendLine("Else");
                stepController.AppendLine($"&{GetVariablePropertyPlace("IncreaseStep")} = True");
                stepController.AppendLine("EndIf");
                stepController.AppendLine("EndIf");
                stepController.AppendLine($"Do {GetMethodPropertyPlace("CheckConditionsInSteps")}");
                stepController.AppendLine("EndDo");
                // LoadStep runs only after the loop has settled on an available step number.
                stepController.AppendLine($"Do {GetMethodPropertyPlace("LoadStep")}");
                return stepController.ToString();
            }
            return null;
        }

        [BaseDesignerNodeMethodImplementer("CheckConditionsInSteps")]
        public string CheckConditionsInStepsSub()
        {
            // Returns null when ShouldContainConditionalStep is false, the same gate that
            // LoadConditionalStepController uses.
            if (ShouldContainConditionalStep())
            {
                StringBuilder sb = new StringBuilder();
                // The flag starts as True, so a current step with no matching Case, meaning a step
                // without a condition, is treated as available.
                sb.AppendLine($"&{GetVariablePropertyPlace("IsWizardStepAvailable")} = True");

                sb.AppendLine("Do Case");

                int stepCount = 0;
                WizardStepsNode wizardStepsNode = GetChildByType<WizardStepsNode>();
                foreach (var wizardStep in wizardStepsNode.GetChildrenByType<WizardStepNode>())
                {
                    // stepCount advances before the condition test, so each Case number is the
                    // step's 1-based position among all WizardStepNode children. Steps without a
                    // condition are skipped but still counted.
                    stepCount++;
                    if (!wizardStep.HasCondition())
                    {
                        continue;
                    }
                    sb.AppendLine($"Case &{GetVariablePropertyPlace("WizardStep")} = {stepCount}");
                    // The index is passed as the WizardStep variable rather than a literal. Inside
                    // its Case, that variable already equals stepCount, so the same Steps item is
                    // updated.
                    DisableStepCode(sb, wizardStep, $"&{GetVariablePropertyPlace("WizardStep")}");
                }

                sb.AppendLine("EndCase");
                return sb.ToString();
            }
            return null;
        }

        // Appends one line that fills the WizardSDT variable from the JSON held in WizardData,
        // writing into the caller's builder instead of returning a string.
        public void LoadSDTCode(StringBuilder sb)
        {
            sb.AppendLine($"&{GetVariablePropertyPlace("WizardSDT")}.FromJson(&{GetVariablePropertyPlace("WizardData")})");
        }

        // Appends a call to the given step's own IsStepAvailable method, then copies the resulting
        // IsWizardStepAvailable value into that step's Available flag in Steps. indexCode is
        // inserted verbatim into the generated Item call. It can be a literal position, as in
        // LoadConditionalStepController, or a variable reference, as in CheckConditionsInStepsSub.
        public void DisableStepCode(StringBuilder sb, WizardStepNode wizardStep, string indexCode)
        {
            sb.AppendLine($"Do {wizardStep.GetMethodPropertyPlace("IsStepAvailable")}");
            sb.AppendLine($"&{GetVariablePropertyPlace("Steps")}.Item({indexCode}).Available = &{GetVariablePropertyPlace("IsWizardStepAvailable")}");
        }

        [BaseDesignerNodeMethodImplementer("Cancel")]
        public string GenerateCancelEvent()
        {
            // The Cancel event gets a body that only returns when HasCancelAction is true;
            // otherwise the method returns null.
            if (HasCancelAction())
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("return");
                return sb.ToString();
            }
            return null;
        }

        [BaseDesignerNodeMethodImplementer("Previous")]
        public string GeneratePreviousEvent()
        {
            // The Previous event only calls DoPrevious, so the check against step 1 and the reload
            // are both kept in the DoPrevious subroutine.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine($"Do {GetMethodPropertyPlace("DoPrevious")}");
            return sb.ToString();
        }

        [BaseDesignerNodeMethodImplementer("UserAfterCompleteSub")]
        public string GenerateAfterCompleteSub()
        {
            // The body generated for U_AfterComplete is just this single comment line, with no
            // statements.
            return "// This method is excecuted after the wizard is completed.";
        }
    }
}
