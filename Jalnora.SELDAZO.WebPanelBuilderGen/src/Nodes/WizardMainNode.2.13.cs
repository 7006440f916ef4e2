/*
 * Builds, as text, the GeneXus event and subroutine bodies that drive a wizard's step navigation
 * on a generated web panel. Each public method is bound through BaseDesignerNodeMethodImplementer
 * to one MethodDef declared on the class and returns that method's source as a string. Every
 * generated line refers to the node's variables and methods through GetVariableByType and
 * GetMethodByType, so the emitted code always uses the per-instance names from the attribute
 * templates. The methods call each other only through the generated code: GoToStep runs DoNext,
 * and the global Next event runs the user hooks UserBeforeCompleteWizard and U_GlobalWizardNext.
 */
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Helpers.ExceptionHandling;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Common.Helpers.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Interfaces;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Parts.WebForm.WebControls;
using Artech.Genexus.Common.WebControls;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Utilities;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each ControlDef, VariableDef and MethodDef template embeds {InternalName}, so every control,
    // variable and subroutine this node emits carries the wizard's own name. The MethodDef entries
    // are the keys that the BaseDesignerNodeMethodImplementer attributes below refer to.
    [NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Wizard")]
    [ControlDef( "CollapsibleImageContainer", ControlType_Enum.Reference, ControlVisibilityType_Enum.Private, "CollapsibleImageContainer_{InternalName}", true )]
    [ControlDef( "CollapsibleImage", ControlType_Enum.Reference, ControlVisibilityType_Enum.Private, "CollapsibleImage_{InternalName}", true )]
    [ControlDef( "Icon", ControlType_Enum.Reference, ControlVisibilityType_Enum.Private, "Icon_{InternalName}", true )]
    [ControlDef("TitleCell", ControlType_Enum.Reference, ControlVisibilityType_Enum.Private, "TitleCell_Title_{InternalName}", true)]

    [ControlDef("TitleContainerTable", ControlType_Enum.Reference, ControlVisibilityType_Enum.Private, "TitleContainerTable_{InternalName}", true)]

    [ControlDef("TitleTextblock", ControlType_Enum.Reference, ControlVisibilityType_Enum.Private, "TextBlock_Title_{InternalName}", true)]

    [ControlDef("Previous", ControlType_Enum.Reference, ControlVisibilityType_Enum.Private, "Previous_{InternalName}", true)]

    [ControlDef("Finish", ControlType_Enum.Reference, ControlVisibilityType_Enum.Private, "Finish_{InternalName}", true)]

    [ControlDef("WizardStepComponent", ControlType_Enum.Reference, ControlVisibilityType_Enum.Private, "StepComponent_{InternalName}", true)]

    [ControlDef("Description", ControlType_Enum.Reference, ControlVisibilityType_Enum.Private, "Description_{InternalName}", true)]

    [ControlDef("Cancel", ControlType_Enum.Reference, ControlVisibilityType_Enum.Private, "Cancel_{InternalName}", true)]

    [ControlDef("Next", ControlType_Enum.Reference, ControlVisibilityType_Enum.Private, "Next_{InternalName}", true)]


    [ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "ResponsiveTable_MainAttributes_{InternalName}", true)]

    [ControlDef("TableMainWizard", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "TableMainWizard_{InternalName}", true)]

    [ControlDef("K2BWizardStepsUC", ControlType_Enum.Reference, ControlVisibilityType_Enum.Private, "K2BWizardStepsUC_{InternalName}", true)]

    [VariableDef("WizardSDT", VariableVisibilityType_Enum.Private, "WizardSDT_{InternalName}", true)]

    [VariableDef("Steps", VariableVisibilityType_Enum.Private, "Steps_{InternalName}", true)]

    [VariableDef("WizardStep", VariableVisibilityType_Enum.Private, "WizardStep_{InternalName}", true)]

    [VariableDef("StepNumber", VariableVisibilityType_Enum.Private, "StepNumber_{InternalName}", true)]

    [VariableDef("AuxIndex", VariableVisibilityType_Enum.Private, "Index_{InternalName}", true)]

    [VariableDef("Step", VariableVisibilityType_Enum.Private, "Step_{InternalName}", true)]

    [VariableDef("IncreaseStep", VariableVisibilityType_Enum.Private, "IncreaseStep_{InternalName}", true)]

    [VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData_{InternalName}", true)]

    [VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.Private, "IsWizardStepAvailable_{InternalName}", true)]

    [VariableDef("IsFinish", VariableVisibilityType_Enum.Private, "IsFinish_{InternalName}", true)]

    [VariableDef("IsValidWizard", VariableVisibilityType_Enum.Private, "IsValid_{InternalName}", true)]


    [MethodDef("UserLoadStep", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "'U_LoadStep({InternalName})'", true)]
    [MethodDef("UserAfterCompleteSub", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "'U_AfterComplete({InternalName})'", true)]
    [MethodDef("UserBeforeCompleteWizard", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "'U_BeforeComplete({InternalName})'", true)]
    [MethodDef("InitializeWizardSDT", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "'U_InitializeWizardSDT({InternalName})'", true)]

    [MethodDef("U_GlobalWizardNext", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "'U_WizardNext'", true)]

    [MethodDef("CollapsibleImageClick", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Standard, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Protected, "CollapsibleImage_{InternalName}.Click", true)]
    [MethodDef("ToggleSubroutine", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Protected, "'ToggleCollapsibleSection({InternalName})'", true)]
    [MethodDef("GlobalWizardNext", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Standard, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Protected, "GlobalEvents.K2B_WizardNext", true)]
    [MethodDef("TitleClick", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Standard, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Protected, "TextBlock_Title_{InternalName}.Click", true)]

    [MethodDef("Cancel", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Standard, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Protected, "'Cancel({InternalName})'", true)]
    [MethodDef("Next", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Standard, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Protected, "'Next({InternalName})'", true)]
    [MethodDef("Previous", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Standard, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Protected, "'Previous({InternalName})'", true)]
    [MethodDef("Finish", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Standard, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Protected, "'Finish({InternalName})'", true)]

    [MethodDef("LoadStep", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Protected, "'LoadStep({InternalName})'", true)]
    [MethodDef("DoNext", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Protected, "'DoNext({InternalName})'", true)]

    [MethodDef("DoPrevious", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Protected, "'DoPrevious({InternalName})'", true)]
    [MethodDef("GoToStep", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Protected, "'GoToStep({InternalName})'", true)]

    [MethodDef("LoadConditionalStepControler", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Protected, "'LoadConditionalStepController({InternalName})'", true)]

    public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
    {

        #region Methods

        // Generates only a comment as the body of the user hook that runs after a step loads,
        // which leaves an empty subroutine for the developer to fill in.
        [BaseDesignerNodeMethodImplementer("UserLoadStep")]
        public string GenerateUserLoadStepSub()
        {
            return "// This method is executed after a new step is loaded";
        }

        // Generates the GlobalEvents.K2B_WizardNext handler. When &IsFinish is set it asks the
        // user hook to validate and, if the data is valid, moves one step past the last step.
        // Otherwise it advances one step, clears &IsFinish, reloads, and then runs the
        // U_GlobalWizardNext hook.
        [BaseDesignerNodeMethodImplementer("GlobalWizardNext")]
        public string GenerateGlobalWizardNextEvent()
        {
            StringBuilder strBuilder = new StringBuilder();
            string wizardStepAttribute = (string)GetVariableByType("WizardStep");
            string isFinishAttribute = (string)GetVariableByType("IsFinish");
            // The node needs a WebFormNode ancestor; if none exists, wfNode is null and the
            // BeginEventCode call below throws.
            WebFormNode wfNode = GetFirstAncestorOfType<WebFormNode>() as WebFormNode;
            WizardStepsNode wizardSteps = this.GetChildByType<WizardStepsNode>();

            // The SDT loading code is appended before the event header, so it ends up in the
            // string ahead of the event body.
            LoadSDTCode(strBuilder);
            //webForm
            wfNode.BeginEventCode(strBuilder);
            strBuilder.AppendCodeLine("If &" + isFinishAttribute);
            // IsValidWizard is reset to True before the user hook runs, so the wizard only
            // completes if the hook leaves it True; a value left over from an earlier attempt
            // cannot block completion.
            strBuilder.AppendCodeLine("&" + GetVariableByType("IsValidWizard") + " = True");
            strBuilder.AppendCodeLine("Do " + GetMethodByType("UserBeforeCompleteWizard"));
            strBuilder.AppendCodeLine("If &" + GetVariableByType("IsValidWizard"));
            if (wizardSteps != null)
            {
                // Example: with three WizardStepNode children the generated line sets the step to
                // 4, one past the last step. If there is no WizardStepsNode child this line is
                // skipped and the step variable stays unchanged.
                strBuilder.AppendCodeLine(string.Format("&{0} = {1}", wizardStepAttribute, wizardSteps.GetChildrenByType<WizardStepNode>().Count() + 1));
            }
            // Both Next branches pass true to LoadStepMethodToCall, while the Previous and
            // GoToStep paths pass false.
            LoadStepMethodToCall(strBuilder, true);
            strBuilder.AppendCodeLine("EndIf");
            strBuilder.AppendCodeLine("Else");
            // The step increment has no upper bound check here, so any limit on the step number
            // has to come from the loaded step logic.
            strBuilder.AppendCodeLine("&" + wizardStepAttribute + "=  &" + wizardStepAttribute + " + 1");
            strBuilder.AppendCodeLine("&" + isFinishAttribute + " = False");
            // The step is reloaded before U_GlobalWizardNext runs, so the user hook already sees
            // the new step.
            LoadStepMethodToCall(strBuilder, true);
            strBuilder.AppendCodeLine("Do " + GetMethodByType("U_GlobalWizardNext"));
            strBuilder.AppendCodeLine("EndIf");
            //webForm
            wfNode.EndEventCode(strBuilder);
            return strBuilder.ToString();
        }

        // Body of the user hook that the global Next handler runs after it has advanced and
        // reloaded the step.
        [BaseDesignerNodeMethodImplementer("U_GlobalWizardNext")]
        public string GenerateUserGlobalWizardNext()
        {
            return "// This method is executed after the Next action is performed in the wizard.";
        }

        // Generates guidance comments for the pre-completion hook, naming this instance's validity
        // variable so the developer knows which variable to set.
        [BaseDesignerNodeMethodImplementer("UserBeforeCompleteWizard")]
        public string GenerateUserFinishWizardSub()
        {
            var strBuilder = new StringBuilder();
            strBuilder.AppendCodeLine("// Use this subrutine to execute custom code before the wizard is completed");
            strBuilder.AppendCodeLine($"// Validations can be performed in this method. Set the &{GetVariableByType("IsValidWizard")} variable to False if the wizard data is invalid");
            return strBuilder.ToString();
        }

        // Moving forward does not change the step variable directly; it only raises the global
        // K2B_WizardConfirm event.
        [BaseDesignerNodeMethodImplementer("DoNext")]
        public string GenerateDoNextSub()
        {
            return "GlobalEvents.K2B_WizardConfirm()";
        }

        // Generates the Previous subroutine. The > 1 guard means that at step 1 nothing changes
        // and no step is reloaded. For example, step 3 becomes step 2 and is then loaded.
        [BaseDesignerNodeMethodImplementer("DoPrevious")]
        public string GenerateDoPreviousSub()
        {
            StringBuilder strBuilder = new StringBuilder();
            string wizardStepAttribute = (string)GetVariableByType("WizardStep");
            strBuilder.AppendCodeLine("If &" + wizardStepAttribute + " > 1");
            strBuilder.AppendCodeLine(" &" + wizardStepAttribute + " =  &" + wizardStepAttribute + " - 1");
            LoadStepMethodToCall(strBuilder, false);
            strBuilder.AppendCodeLine("EndIf");
            return strBuilder.ToString();
        }

        // Generates a jump to the step held in &StepNumber. A target after the current step does
        // not assign the step directly; it runs DoNext instead. A target before the current step
        // is assigned and loaded. An equal target emits nothing. Example: current 3, target 1 sets
        // 1 and loads it; current 3, target 5 runs DoNext once.
        [BaseDesignerNodeMethodImplementer("GoToStep")]
        public string GenerateGoToStepSub()
        {
            StringBuilder strBuilder = new StringBuilder();
            string wizardStepAttribute = (string)GetVariableByType("WizardStep");
            string wizardStepItem = (string)GetVariableByType("StepNumber");
            strBuilder.AppendCodeLine($"If &{wizardStepItem} > &{wizardStepAttribute}");
            strBuilder.AppendCodeLine("Do " + GetMethodByType("DoNext"));
            strBuilder.AppendCodeLine("Else");
            strBuilder.AppendCodeLine($"If &{wizardStepItem} < &{wizardStepAttribute}");
            // Only backward jumps assign &StepNumber directly, so the user can return to an
            // earlier step without passing through the forward confirmation path.
            strBuilder.AppendCodeLine($"&{wizardStepAttribute} = &{wizardStepItem}");
            LoadStepMethodToCall(strBuilder, false);
            strBuilder.AppendCodeLine("EndIf");
            strBuilder.AppendCodeLine("EndIf");

            return strBuilder.ToString();
        }

        // Generates the controller that skips unavailable conditional steps and then runs
        // LoadStep. It returns null when ShouldContainConditionalStep is false, so no body is
        // produced for wizards without conditional steps.
        [BaseDesignerNodeMethodImplementer("LoadConditionalStepControler")]
        public string LoadConditionalStepController()
        {
            StringBuilder strBuilder = new StringBuilder();
            if (ShouldContainConditionalStep())
            {
                // When moving backward (&IncreaseStep false), every step after the current one is
                // marked Available again. Example: at step 2 of 4, steps 3 and 4 are reset to
                // available. This means a step skipped on the way forward can be evaluated again.
                strBuilder.AppendCodeLine("If not &" + GetVariableByType("IncreaseStep"));
                strBuilder.AppendCodeLine("&" + GetVariableByType("AuxIndex") + " = 0");
                strBuilder.AppendCodeLine("For &" + GetVariableByType("Step") + " in &" + GetVariableByType("Steps"));
                strBuilder.AppendCodeLine("&" + GetVariableByType("AuxIndex") + " += 1");
                // AuxIndex counts from 1 in the same order the Steps collection is iterated, so it
                // compares directly with the 1-based &WizardStep.
                strBuilder.AppendCodeLine("If &" + GetVariableByType("AuxIndex") + " > &" + GetVariableByType("WizardStep"));
                strBuilder.AppendCodeLine("&" + GetVariableByType("Step") + ".Available = True");
                strBuilder.AppendCodeLine("EndIf");
                strBuilder.AppendCodeLine("EndFor");
                strBuilder.AppendCodeLine("EndIf");
                int index = 0;
                WizardStepsNode stepsNode = this.GetChildByType<WizardStepsNode>();
                // This assumes a WizardStepsNode child is present; the enumeration runs over every
                // WizardStepNode child in order.
                using (IEnumerator<WizardStepNode> steps = stepsNode.GetChildrenByType<WizardStepNode>().GetEnumerator())
                {
                    while (steps.MoveNext())
                    {
                        WizardStepNode step = steps.Current;
                        // The index counts all steps, not only conditional ones, so it keeps the
                        // step's position in the wizard. Example: with steps [A, B conditional,
                        // C], B gets index 2.
                        index++;
                        // Only conditional steps whose check condition is Always get inline code
                        // here: the availability flag is set to True, followed by DisableStepCode
                        // for that position.
                        if (step.IsConditional && step.StepCheckCondition == WizardStepNode.StepCheckConditionEnum.Always)
                        {
                            strBuilder.AppendCodeLine("&" + GetVariableByType("IsWizardStepAvailable") + " = True");
                            DisableStepCode(strBuilder, step, index.ToString());
                        }
                    }
                }

                strBuilder.AppendCodeLine("Do " + GetMethodByType("CheckConditionsInSteps"));
                // The generated loop moves forward when &IncreaseStep is set and backward
                // otherwise, and checks the conditions again after each move. It stops at the
                // first step whose &IsWizardStepAvailable is True. Going backward never drops
                // below step 1.
                strBuilder.AppendCodeLine("Do While not &" + GetVariableByType("IsWizardStepAvailable"));
                strBuilder.AppendCodeLine("If &" + GetVariableByType("IncreaseStep"));
                strBuilder.AppendCodeLine("&" + GetVariableByType("WizardStep") + " +=1");
                strBuilder.AppendCodeLine("Else");
                strBuilder.AppendCodeLine("If &" + GetVariableByType("WizardStep") + " > 1");
                strBuilder.AppendCodeLine("&" + GetVariableByType("WizardStep") + " -=1");
                strBuilder.AppendCodeLine("EndIf");
                strBuilder.AppendCodeLine("EndIf");
                strBuilder.AppendCodeLine("Do " + GetMethodByType("CheckConditionsInSteps"));
                strBuilder.AppendCodeLine("EndDo");
                // LoadStep is emitted after the loop, so it loads the step the loop settled on
                // rather than the step that was originally requested.
                strBuilder.AppendCodeLine("Do " + GetMethodByType("LoadStep"));
                return strBuilder.ToString();
            }
            return null;
        }
        #endregion
    }
}
