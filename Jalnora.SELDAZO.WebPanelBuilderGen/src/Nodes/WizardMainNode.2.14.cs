/*
 * Generates the bodies of the wizard's events and subroutines as lines of procedural code, built
 * in StringBuilders from control, variable and method names looked up by key. The class attributes
 * declare the wizard's controls, hidden variables and methods with {InternalName} name patterns,
 * and each generator method is bound to one method key by its implementer attribute. LoadStep
 * emits a Do Case over the WizardStep variable: one case per WizardStep child, plus a completion
 * case numbered one past the last step. The Next handler and DoPrevious change WizardStep and then
 * reload the step, so they rely on that numbering. The placeholder subroutines return only comment
 * text.
 */
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using System.Linq;
using System.Text;
using System.Runtime.CompilerServices;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The first string of each ControlDef, VariableDef and MethodDef is the key the generator
    // methods below pass to Helper.GetControlName, GetVariableName or GetMethodName, such as
    // "Next", "WizardStep" or "UserLoadStep". The fourth string is the name pattern, with
    // {InternalName} inside it.
    [NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(LanviRa.Resources.Icons),
        InternalNameVisible = false, InternalNameDescription = "Wizard")]

    [ControlDef("Icon", ControlType_Enum.Label, ControlVisibilityType_Enum.User, "Icon_{InternalName}", true)]
    [ControlDef("CollapsibleImageContainer", ControlType_Enum.Label, ControlVisibilityType_Enum.User, "CollapsibleImageContainer_{InternalName}", true)]
    [ControlDef("CollapsibleImage", ControlType_Enum.Label, ControlVisibilityType_Enum.User, "CollapsibleImage_{InternalName}", true)]
    [ControlDef("TitleCell", ControlType_Enum.Label, ControlVisibilityType_Enum.User, "TitleCell_Title_{InternalName}", true)]
    [ControlDef("TitleContainerTable", ControlType_Enum.Label, ControlVisibilityType_Enum.User, "TitleContainerTable_{InternalName}", true)]
    [ControlDef("TitleTextblock", ControlType_Enum.Label, ControlVisibilityType_Enum.User, "TextBlock_Title_{InternalName}", true)]

    [ControlDef("Previous", ControlType_Enum.Label, ControlVisibilityType_Enum.User, "Previous_{InternalName}", true)]
    [ControlDef("Finish", ControlType_Enum.Label, ControlVisibilityType_Enum.User, "Finish_{InternalName}", true)]
    [ControlDef("Cancel", ControlType_Enum.Label, ControlVisibilityType_Enum.User, "Cancel_{InternalName}", true)]
    [ControlDef("Next", ControlType_Enum.Label, ControlVisibilityType_Enum.User, "Next_{InternalName}", true)]
    [ControlDef("Description", ControlType_Enum.Label, ControlVisibilityType_Enum.User, "Description_{InternalName}", true)]
    [ControlDef("WizardStepComponent", ControlType_Enum.Label, ControlVisibilityType_Enum.User, "StepComponent_{InternalName}", true)]
    [ControlDef("K2BWizardStepsUC", ControlType_Enum.Label, ControlVisibilityType_Enum.User, "K2BWizardStepsUC_{InternalName}", true)]

    [ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.User, "ResponsiveTable_MainAttributes_{InternalName}", true)]
    [ControlDef("TableMainWizard", ControlType_Enum.Table, ControlVisibilityType_Enum.User, "TableMainWizard_{InternalName}", true)]

    [VariableDef("IncreaseStep", VariableVisibilityType_Enum.HiddenUser, "IncreaseStep_{InternalName}", true)]
    [VariableDef("WizardSDT", VariableVisibilityType_Enum.HiddenUser, "WizardSDT_{InternalName}", true)]
    [VariableDef("IsValidWizard", VariableVisibilityType_Enum.HiddenUser, "IsValid_{InternalName}", true)]
    [VariableDef("WizardStep", VariableVisibilityType_Enum.HiddenUser, "WizardStep_{InternalName}", true)]
    [VariableDef("StepNumber", VariableVisibilityType_Enum.HiddenUser, "StepNumber_{InternalName}", true)]
    [VariableDef("AuxIndex", VariableVisibilityType_Enum.HiddenUser, "Index_{InternalName}", true)]
    [VariableDef("Step", VariableVisibilityType_Enum.HiddenUser, "Step_{InternalName}", true)]
    [VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.HiddenUser, "IsWizardStepAvailable_{InternalName}", true)]
    [VariableDef("IsFinish", VariableVisibilityType_Enum.HiddenUser, "IsFinish_{InternalName}", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.HiddenUser, "WizardData_{InternalName}", true)]
    [VariableDef("Steps", VariableVisibilityType_Enum.HiddenUser, "Steps_{InternalName}", true)]

    [MethodDef("UserLoadStep", MethodType_Enum.GenerateSubroutine, MethodVisibilityType_Enum.Private, "'U_LoadStep({InternalName})'", true)]
    [MethodDef("GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.User, "GlobalEvents.K2B_WizardNext", true)]
    [MethodDef("LoadStep", MethodType_Enum.GenerateSubroutine, MethodVisibilityType_Enum.User, "'LoadStep({InternalName})'", true)]
    [MethodDef("ToggleSubroutine", MethodType_Enum.GenerateSubroutine, MethodVisibilityType_Enum.User, "'ToggleCollapsibleSection({InternalName})'", true)]
    [MethodDef("U_GlobalWizardNext", MethodType_Enum.GenerateSubroutine, MethodVisibilityType_Enum.Private, "'U_WizardNext'", true)]
    [MethodDef("CollapsibleImageClick", MethodType_Enum.Event, MethodVisibilityType_Enum.User, "CollapsibleImage_{InternalName}.Click", true)]
    [MethodDef("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.User, "TextBlock_Title_{InternalName}.Click", true)]
    [MethodDef("GoToStep", MethodType_Enum.GenerateSubroutine, MethodVisibilityType_Enum.User, "'GoToStep({InternalName})'", true)]
    [MethodDef("UserAfterCompleteSub", MethodType_Enum.GenerateSubroutine, MethodVisibilityType_Enum.Private, "'U_AfterComplete({InternalName})'", true)]
    [MethodDef("DoPrevious", MethodType_Enum.GenerateSubroutine, MethodVisibilityType_Enum.User, "'DoPrevious({InternalName})'", true)]
    [MethodDef("UserBeforeCompleteWizard", MethodType_Enum.GenerateSubroutine, MethodVisibilityType_Enum.Private, "'U_BeforeComplete({InternalName})'", true)]
    [MethodDef("DoNext", MethodType_Enum.GenerateSubroutine, MethodVisibilityType_Enum.User, "'DoNext({InternalName})'", true)]
    [MethodDef("Cancel", MethodType_Enum.Event, MethodVisibilityType_Enum.User, "'Cancel({InternalName})'", true)]
    [MethodDef("InitializeWizardSDT", MethodType_Enum.GenerateSubroutine, MethodVisibilityType_Enum.Private, "'U_InitializeWizardSDT({InternalName})'", true)]
    [MethodDef("Next", MethodType_Enum.Event, MethodVisibilityType_Enum.User, "'Next({InternalName})'", true)]
    [MethodDef("Previous", MethodType_Enum.Event, MethodVisibilityType_Enum.User, "'Previous({InternalName})'", true)]
    [MethodDef("Finish", MethodType_Enum.Event, MethodVisibilityType_Enum.User, "'Finish({InternalName})'", true)]
    [MethodDef("LoadConditionalStepControler", MethodType_Enum.GenerateSubroutine, MethodVisibilityType_Enum.User, "'LoadConditionalStepController({InternalName})'", true)]

    public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
    {
        #region Code Generator
        #region Subroutines

        #region LoadStep
        // The key in the implementer attribute matches the MethodDef "LoadStep", which binds this
        // method's output to the 'LoadStep({InternalName})' subroutine.
        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("LoadStep")]
        public string GenerateLoadStepSub()
        {
            StringBuilder stringBuilder = new StringBuilder();
            // Each control name is resolved once here and reused, because the same three buttons
            // are shown or hidden in several places of the generated text.
            string strNext = Helper.GetControlName(this, "Next");
            string strPrevious = Helper.GetControlName(this, "Previous");
            string strFinish = Helper.GetControlName(this, "Finish");

            // Se pregunea si el wizard tiene CancelAction para agregar el codigo
            string strCancelAction = string.Empty;
            // The Cancel lines are emitted only when HasCancelAction is true, both here and in the
            // completion case, so a wizard without a cancel action never refers to the Cancel
            // control.
            bool wizardHasCancelAction = this.HasCancelAction();
            if (wizardHasCancelAction)
            {
                // Has Cancel Action
                strCancelAction = Helper.GetControlName(this, "Cancel");
            }

            // This holds the variable name followed by .ToJson(). It is later written with a
            // leading &, so every step component and the after-complete panel gets the wizard data
            // serialized as JSON.
            string strLoadSDT = $"{Helper.GetVariableName(this, "WizardSDT")}.ToJson()";

            // These defaults come before the Do Case, and each case overrides only what differs
            // from them. A middle step therefore keeps Next and Previous visible, with Finish
            // hidden and IsFinish False.
            stringBuilder.AppendLine($"{strNext}.Visible = True");
            stringBuilder.AppendLine($"{strPrevious}.Visible = True");
            stringBuilder.AppendLine($"{strFinish}.Visible = False");
            stringBuilder.AppendLine($"&{Helper.GetVariableName(this, "IsFinish")} = False");

            if (wizardHasCancelAction)
            {
                // Has Cancel Action
                stringBuilder.AppendLine($"{strCancelAction}.Visible = True");
            }

            // The Do Case opened here is closed by the EndCase emitted after the completion case
            // inside the null check below.
            stringBuilder.AppendLine("Do Case");

            // Steps are taken in child order, so the order of the WizardStep children decides
            // their case numbers.
            WizardStepsNode wizardStepsNode = GetChildByType<WizardStepsNode>();
            int stepIndex = 1;
            // Counted before the null check below; a wizard without a WizardSteps child counts
            // zero steps and skips the Do Case block.
            int intWizardStepsCount = wizardStepsNode == null ? 0 : Enumerable.Count(wizardStepsNode.GetChildrenByType<WizardStepNode>());

            if (wizardStepsNode != null)
            {
                //Por cada Step hay que agregar
                foreach (WizardStepNode wizardStepNode in wizardStepsNode.GetChildrenByType<WizardStepNode>())
                {
                    // Case numbers begin at 1 and follow the child order. With three steps the
                    // cases are 1, 2 and 3, and the completion case below becomes 4.
                    stringBuilder.AppendLine($"Case &{Helper.GetVariableName(this, "WizardStep")} = {stepIndex}");

                    //Con este codigo se llama al componente del step de la iteracion
                    stringBuilder.AppendLine($"{Helper.GetControlName(this, "WizardStepComponent")}.Object = {wizardStepNode.ComponentProperty.GetKBObject(KBObject.Model).Name}.Create(&{strLoadSDT})");

                    //Si el step es el primero deshabilita el boton de back
                    if (stepIndex == 1)
                    {
                        // The first step hides Previous, so there is no step before 1 to go back
                        // to.
                        stringBuilder.AppendLine($"{strPrevious}.Visible = False");
                    }

                    //Si el step es el ultimo step tiene que deshabilitar el boton de next
                    if (stepIndex == intWizardStepsCount)
                    {
                        // For the last step, Finish takes the place of Next and IsFinish is set to
                        // True. The generated Next handler reads IsFinish to choose between
                        // completing and advancing. With a single step, the step is both first and
                        // last, so both Previous and Next are hidden.
                        stringBuilder.AppendLine($"{strNext}.Visible = False");
                        stringBuilder.AppendLine($"{strFinish}.Visible = True");
                        stringBuilder.AppendLine($"&{Helper.GetVariableName(this, "IsFinish")} = True");
                    }

                    // After the loop, stepIndex equals the step count plus one. The generated Next
                    // handler assigns that same value when the wizard completes.
                    stepIndex++;
                }

                // Wizard Completed
                stringBuilder.AppendLine($"Case &{Helper.GetVariableName(this, "WizardStep")} = {stepIndex}");

                // Show the AfterCompletePanel
                if (AfterCompletePanel != null && AfterCompletePanel.GetKBObject(KBObject.Model) != null)
                {
                    // The after-complete panel is loaded only when it is set and resolves to an
                    // object in the model. Otherwise the completion case leaves the component
                    // unchanged.
                    stringBuilder.AppendLine($"{Helper.GetControlName(this, "WizardStepComponent")}.Object = {AfterCompletePanel.GetKBObject(KBObject.Model).Name}.Create(&{strLoadSDT})");
                }

                if (wizardHasCancelAction)
                {
                    // Has Cancel Action
                    stringBuilder.AppendLine($"{strCancelAction}.Visible = False");
                }

                // Once the wizard is complete, Next and Previous are both hidden. Finish is left
                // as the last step set it.
                stringBuilder.AppendLine($"{strNext}.Visible = False");
                stringBuilder.AppendLine($"{strPrevious}.Visible = False");
                stringBuilder.AppendLine($"{Helper.GetControlName(this, "K2BWizardStepsUC")}.WizardCompleted = True");
                // The user's after-complete subroutine runs only inside the completion case, not
                // when an ordinary step loads.
                stringBuilder.AppendLine($"Do {Helper.GetMethodName(this, "UserAfterCompleteSub")}");
                stringBuilder.AppendLine("EndCase");
            }

            // This call is emitted after the Do Case, so the user's load-step subroutine runs
            // after every step load, including the completion case.
            stringBuilder.AppendLine($"Do {Helper.GetMethodName(this, "UserLoadStep")}");
            return stringBuilder.ToString();
        }
        #endregion LoadStep

        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("UserLoadStep")]
        public string GenerateUserLoadStepSub()
        {
            // The generated subroutine body is a single comment line that the user can replace.
            return "// This method is executed after a new step is loaded";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("GlobalWizardNext")]
        public string GenerateGlobalWizardNextEvent()
        {
            StringBuilder stringBuilder = new StringBuilder();
            string strWizardStepVar = Helper.GetVariableName(this, "WizardStep");
            string strIsFinish = Helper.GetVariableName(this, "IsFinish");

            // The SDT loading code is emitted first, before the form header component, so the
            // wizard data is in place before the branching below.
            LoadSDTCode(stringBuilder);

            // This method expects the topmost parent to be a WebFormNode, because it uses that
            // node for both the header and the footer component code.
            WebFormNode webFormNode = this.GetTopParent() as WebFormNode;
            webFormNode.GenerateFormHeaderComponent(stringBuilder);

            // IsFinish was set by LoadStep on the last step. The If branch completes the wizard,
            // and the Else branch moves to the next step.
            stringBuilder.AppendLine($"If &{strIsFinish}");

            // IsValidWizard is reset to True before the user's before-complete subroutine runs. If
            // that subroutine sets it to False, the completion step below is skipped and the
            // wizard stays on its last step.
            stringBuilder.AppendLine($"&{Helper.GetVariableName(this, "IsValidWizard")} = True");

            stringBuilder.AppendLine($"Do {Helper.GetMethodName(this, "UserBeforeCompleteWizard")}");

            stringBuilder.AppendLine($"If &{Helper.GetVariableName(this, "IsValidWizard")}");

            WizardStepsNode wizardStepsNode = GetChildByType<WizardStepsNode>();

            if (wizardStepsNode != null)
            {
                // This jumps to the completion case that LoadStep numbers one past the last step.
                // With three steps, WizardStep becomes 4.
                stringBuilder.AppendLine($"&{strWizardStepVar} = {Enumerable.Count(wizardStepsNode.GetChildrenByType<WizardStepNode>()) + 1}");
            }

            LoadStepMethodToCall(stringBuilder, true);

            stringBuilder.AppendLine($"EndIf");
            stringBuilder.AppendLine($"Else");
            // On any step other than the last, the step number goes up by one. IsFinish is
            // cleared, and the new step's case sets it again if that step is the last one.
            stringBuilder.AppendLine($"&{strWizardStepVar}=  &{strWizardStepVar} + 1");
            stringBuilder.AppendLine($"&{strIsFinish} = False");
            LoadStepMethodToCall(stringBuilder, true);

            // The user's after-next subroutine is emitted only in the advancing branch, so it does
            // not run when the wizard finishes.
            stringBuilder.AppendLine($"Do {Helper.GetMethodName(this, "U_GlobalWizardNext")}");

            stringBuilder.AppendLine($"EndIf");

            // The footer is emitted after the closing EndIf, so it wraps both branches together
            // with the header.
            webFormNode.GenerateFormFooterComponent(stringBuilder);

            return stringBuilder.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("U_GlobalWizardNext")]
        public string GenerateUserGlobalWizardNext()
        {
            // This is a comment-only body for the user subroutine that the Next handler calls
            // after it advances a step.
            return "// This method is executed after the Next action is performed in the wizard.";
        }

        #endregion Subroutines

        #region User subroutines

        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("UserBeforeCompleteWizard")]
        public string GenerateUserFinishWizardSub()
        {
            StringBuilder stringBuilder = new StringBuilder();

            stringBuilder.AppendLine("// Use this subrutine to execute custom code before the wizard is completed");
            // The comment names the IsValidWizard variable, which the Next handler checks right
            // after this subroutine runs.
            stringBuilder.AppendLine($"// Validations can be performed in this method. Set the &{Helper.GetVariableName(this, "IsValidWizard")} variable to False if the wizard data is invalid");
            return stringBuilder.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("DoNext")]
        public string GenerateDoNextSub()
        {
            // DoNext only raises a global event with a single line. The change of step is not
            // emitted here.
            return "GlobalEvents.K2B_WizardConfirm()";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("DoPrevious")]
        public string GenerateDoPreviousSub()
        {
            StringBuilder stringBuilder = new StringBuilder();

            string wizardStep = Helper.GetVariableName(this, "WizardStep");
            // The guard keeps the step at or above 1. From step 2 the step becomes 1 and is
            // reloaded, and at step 1 the generated code does nothing.
            stringBuilder.AppendLine($"If &{wizardStep} > 1");
            stringBuilder.AppendLine($" &{wizardStep} =  &{wizardStep} - 1");
            LoadStepMethodToCall(stringBuilder, false);
            stringBuilder.AppendLine("EndIf");
            return stringBuilder.ToString();
        }
        #endregion User subroutines

        #endregion Code Generator
    }
}
