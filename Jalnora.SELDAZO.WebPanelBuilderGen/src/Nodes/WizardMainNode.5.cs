/*
 * Generates the source text of the subroutines behind a wizard node; each method marked with
 * BaseDesignerNodeMethodImplementer returns one subroutine body as a string, or null when the
 * node's settings call for no body. Variable and subroutine names are read back through
 * GetProperty and GetMethodName rather than written out literally. For conditional steps,
 * LoadConditionalStepController and CheckConditionsInSteps both call DisableStepCode, which writes
 * each step's availability into the Steps collection. The controller then loops over
 * CheckConditionsInSteps until it reaches an available step, and only then calls LoadStep.
 * Backward moves change the step variable directly and reload the step, while forward moves go
 * through DoNext.
 */
using System.Text;

using Artech.Common.Framework.Constants;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Errors;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Errors;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.SELDAZO.WebPanelBuilderGen.TypeDescriptors;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Processes;
using Artech.Udm.Framework.References;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Artech.Genexus.Common.Exceptions;
using Artech.Common.Exceptions;
using Artech.Udm.Framework.Utils;
using Artech.Common.Helpers.Structure;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Utils.Node;
using Artech.GXplorer.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Every variable, control and subroutine name here contains the {InternalName} placeholder, so
    // two wizard nodes in one form produce differently named variables, controls and subroutines.
    [NodeDefinition("WizardMain", false, "Wizard_main", InternalNameVisible = false, InternalNameDescription = "Wizard")]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData_{InternalName}")]
    [VariableDef("WizardSDT", VariableVisibilityType_Enum.Private, "WizardSDT_{InternalName}")]
    [VariableDef("IsValidWizard", VariableVisibilityType_Enum.Private, "IsValid_{InternalName}")]
    [VariableDef("Steps", VariableVisibilityType_Enum.Private, "Steps_{InternalName}")]
    [VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.Private, "IsWizardStepAvailable_{InternalName}")]
    [VariableDef("Step", VariableVisibilityType_Enum.Private, "Step_{InternalName}")]
    [VariableDef("AuxIndex", VariableVisibilityType_Enum.Private, "Index_{InternalName}")]
    [VariableDef("WizardStep", VariableVisibilityType_Enum.Private, "WizardStep_{InternalName}")]
    [VariableDef("StepNumber", VariableVisibilityType_Enum.Private, "StepNumber_{InternalName}")]
    [VariableDef("IncreaseStep", VariableVisibilityType_Enum.Private, "IncreaseStep_{InternalName}")]
    [VariableDef("IsFinish", VariableVisibilityType_Enum.Private, "IsFinish_{InternalName}")]
    [ControlDef("TableMainWizard", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "TableMainWizard_{InternalName}")]
    [ControlDef("SELDAZOWizardStepsUC", ControlType_Enum.Button, ControlVisibilityType_Enum.Private, "SELDAZOWizardStepsUC_{InternalName}")]
    [ControlDef("Cancel", ControlType_Enum.Button, ControlVisibilityType_Enum.Private, "Cancel_{InternalName}")]
    [ControlDef("Finish", ControlType_Enum.Button, ControlVisibilityType_Enum.Private, "Finish_{InternalName}")]
    [ControlDef("Previous", ControlType_Enum.Button, ControlVisibilityType_Enum.Private, "Previous_{InternalName}")]
    [ControlDef("Next", ControlType_Enum.Button, ControlVisibilityType_Enum.Private, "Next_{InternalName}")]
    [ControlDef("Description", ControlType_Enum.Button, ControlVisibilityType_Enum.Private, "Description_{InternalName}")]
    [ControlDef("WizardStepComponent", ControlType_Enum.Button, ControlVisibilityType_Enum.Private, "StepComponent_{InternalName}")]
    [ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "ResponsiveTable_MainAttributes_{InternalName}")]
    [MethodDef("InitializeWizardSDT", MethodType_Enum.GeneratedSubroutine, MethodVisibilityType_Enum.User, "'U_InitializeWizardSDT({InternalName})'")]
    [MethodDef("LoadStep", MethodType_Enum.GeneratedSubroutine, MethodVisibilityType_Enum.Private, "'LoadStep({InternalName})'")]
    [MethodDef("LoadConditionalStepControler", MethodType_Enum.GeneratedSubroutine, MethodVisibilityType_Enum.Private, "'LoadConditionalStepController({InternalName})'")]
    [MethodDef("Next", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Next({InternalName})'")]
    [MethodDef("Previous", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Previous({InternalName})'")]
    [MethodDef("DoNext", MethodType_Enum.GeneratedSubroutine, MethodVisibilityType_Enum.Private, "'DoNext({InternalName})'")]
    [MethodDef("DoPrevious", MethodType_Enum.GeneratedSubroutine, MethodVisibilityType_Enum.Private, "'DoPrevious({InternalName})'")]
    [MethodDef("Finish", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Finish({InternalName})'")]
    [MethodDef("FinishSub", MethodType_Enum.GeneratedSubroutine, MethodVisibilityType_Enum.Private, "'FinishSub({InternalName})'")]
    [MethodDef("Cancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Cancel({InternalName})'")]
    [MethodDef("UserAfterCompleteSub", MethodType_Enum.GeneratedSubroutine, MethodVisibilityType_Enum.User, "'U_AfterComplete({InternalName})'")]
    [MethodDef("UserBeforeCompleteWizard", MethodType_Enum.GeneratedSubroutine, MethodVisibilityType_Enum.User, "'U_BeforeComplete({InternalName})'")]
    [MethodDef("ConfirmNo", MethodType_Enum.GeneratedSubroutine, MethodVisibilityType_Enum.User, "'U_ConfirmNo({InternalName})'", false)]
    [MethodDef("U_GlobalWizardNext", MethodType_Enum.GeneratedSubroutine, MethodVisibilityType_Enum.User, "'U_WizardNext'")]
    [MethodDef("GoToStep", MethodType_Enum.GeneratedSubroutine, MethodVisibilityType_Enum.Private, "'GoToStep({InternalName})'")]
    [MethodDef("UserLoadStep", MethodType_Enum.GeneratedSubroutine, MethodVisibilityType_Enum.User, "'U_LoadStep({InternalName})'")]
    [MethodDef("GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardNext")]
    public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IVariablesGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, IMethodsGenerator, ICardComponent
    {

        // The body is only guidance comments for the user to replace. The second comment names the
        // resolved IsValidWizard variable, so the hint matches this wizard's real variable name.
        [BaseDesignerNodeMethodImplementer("UserBeforeCompleteWizard")]
        public string GenerateUserFinishWizardSub()
        {
            StringBuilder strName = new StringBuilder();
            strName.AppendLine("// Use this subrutine to execute custom code before the wizard is completed");
            strName.AppendLine("// Validations can be performed in this method. Set the &" + GetProperty<string>("IsValidWizard") + " variable to False if the wizard data is invalid");
            return strName.ToString();
        }

        // Emits a single call to SELDAZO_WizardConfirm on the form code returned by
        // GetAbstractFormCode(this). Unlike DoPrevious, this body does not change the step
        // variable itself.
        [BaseDesignerNodeMethodImplementer("DoNext")]
        public string GenerateDoNextSub()
        {
            return string.Format("{0}.SELDAZO_WizardConfirm()", GetAbstractFormCode(this));
        }

        [BaseDesignerNodeMethodImplementer("DoPrevious")]
        public string GenerateDoPreviousSub()
        {
            StringBuilder strName = new StringBuilder();
            string wizardStepVarName = GetProperty<string>("WizardStep");

            // The guard keeps the step at 1 or higher. For example, step 3 becomes 2 and is
            // reloaded, while at step 1 the generated code does nothing.
            strName.AppendLine("If &" + wizardStepVarName + " > 1");

            strName.AppendLine(" &" + wizardStepVarName + " =  &" + wizardStepVarName + " - 1");
            // The reload is appended inside the If block, so no reload happens when the step was
            // already 1.
            LoadStepMethodToCall(strName, false);
            strName.AppendLine("EndIf");
            return strName.ToString();
        }

        [BaseDesignerNodeMethodImplementer("GoToStep")]
        public string GenerateGoToStepSub()
        {
            StringBuilder stb = new StringBuilder();
            string wizardStepVarName = GetProperty<string>("WizardStep");
            string stepNumberVarName = GetProperty<string>("StepNumber");

            // A higher target only triggers DoNext, which advances by its own logic rather than
            // jumping straight to the target. A lower target is assigned directly and reloaded. An
            // equal target does nothing. For example, at step 2, a target of 4 runs DoNext, while
            // a target of 1 sets the step to 1 and reloads it.
            stb.AppendLine("If &" + stepNumberVarName + " > &" + wizardStepVarName);
            stb.AppendLine("Do " + GetMethodName("DoNext"));
            stb.AppendLine("Else");
            stb.AppendLine("If &" + stepNumberVarName + " < &" + wizardStepVarName);
            stb.AppendLine("&" + wizardStepVarName + " = &" + stepNumberVarName);
            LoadStepMethodToCall(stb, false);
            stb.AppendLine("EndIf");
            stb.AppendLine("EndIf");
            return stb.ToString();
        }

        [BaseDesignerNodeMethodImplementer("LoadConditionalStepControler")]
        public string LoadConditionalStepController()
        {
            // Returns null instead of a body when ShouldContainConditionalStep is false.
            // CheckConditionsInStepsSub makes the same check, so the two always agree.
            if (!ShouldContainConditionalStep())
            {
                return null;
            }

            StringBuilder stb = new StringBuilder();

            // On a backward move (IncreaseStep false), the generated loop marks every step after
            // the current one as Available again. For example, with 4 steps and the current step
            // 2, the index reaches 3 and 4, and both become available.
            stb.AppendLine("If not &" + GetProperty<string>("IncreaseStep"));
            stb.AppendLine("&" + GetProperty<string>("AuxIndex") + " = 0");
            stb.AppendLine("For &" + GetProperty<string>("Step") + " in &" + GetProperty<string>("Steps"));
            stb.AppendLine("&" + GetProperty<string>("AuxIndex") + " += 1");
            stb.AppendLine("If &" + GetProperty<string>("AuxIndex") + " > &" + GetProperty<string>("WizardStep"));
            stb.AppendLine("&" + GetProperty<string>("Step") + ".Available = True");
            stb.AppendLine("EndIf");
            stb.AppendLine("EndFor");
            stb.AppendLine("EndIf");

            // auxValue is the 1-based position of each child step, which matches the index used by
            // Steps.Item in DisableStepCode.
            int auxValue = 0;
            foreach (WizardStepNode wizardStep in this.GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>())
            {
                auxValue++;
                // Only conditional steps whose ConditionalExecute is Always are re-checked here.
                // Each check first resets IsWizardStepAvailable to True, so one step's result does
                // not carry over to the next.
                if (!wizardStep.IsConditional || wizardStep.ConditionalExecute != WizardStepNode.StepCheckConditionEnum.Always)
                {
                    continue;
                }

                stb.AppendLine("&" + GetProperty<string>("IsWizardStepAvailable") + " = True");
                // The position is passed as a literal number, so the generated line addresses a
                // fixed item, for example Item(3).
                DisableStepCode(stb, wizardStep, auxValue.ToString());
            }

            // The generated loop checks the current step, then keeps moving in the IncreaseStep
            // direction and re-checking while it is unavailable. For example, if step 3 is
            // unavailable and IncreaseStep is True, the step becomes 4; if step 4 is available,
            // the loop ends.
            stb.AppendLine("Do " + GetMethodName("CheckConditionsInSteps"));
            stb.AppendLine("Do While not &" + GetProperty<string>("IsWizardStepAvailable"));
            stb.AppendLine("If &" + GetProperty<string>("IncreaseStep"));
            stb.AppendLine("&" + GetProperty<string>("WizardStep") + " +=1");
            stb.AppendLine("Else");
            // Backward moves stop at step 1; if step 1 itself is unavailable the direction turns
            // forward so the loop goes on to a later available step.
            stb.AppendLine("If &" + GetProperty<string>("WizardStep") + " > 1");
            stb.AppendLine("&" + GetProperty<string>("WizardStep") + " -=1");
            stb.AppendLine("Else");
            stb.AppendLine("&" + GetProperty<string>("IncreaseStep") + " = True");
            stb.AppendLine("EndIf");
            stb.AppendLine("EndIf");
            stb.AppendLine("Do " + GetMethodName("CheckConditionsInSteps"));
            stb.AppendLine("EndDo");

            // LoadStep runs only after the loop has settled on an available step.
            stb.AppendLine("Do " + GetMethodName("LoadStep"));
            return stb.ToString();
        }

        [BaseDesignerNodeMethodImplementer("CheckConditionsInSteps")]
        public string CheckConditionsInStepsSub()
        {
            StringBuilder strName = null;
            // Builds a Do Case with one Case per conditional step, keyed by its 1-based position.
            // For example, with steps 1 to 4 where 2 and 4 are conditional, it yields Case
            // &WizardStep = 2 and Case &WizardStep = 4. Any other step matches no Case, so the
            // flag stays True from the line before.
            if (ShouldContainConditionalStep())
            {
                strName = new StringBuilder();
                strName.AppendLine("&" + GetProperty<string>("IsWizardStepAvailable") + " = True");
                strName.AppendLine("Do Case");
                int auxValue = 0;
                foreach (WizardStepNode wizardStep in this.GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>())
                {
                    auxValue++;
                    if (!wizardStep.IsConditional)
                    {
                        continue;
                    }
                    // FormatWithInvariantCulture keeps the step number free of culture-specific
                    // formatting in the generated source.
                    strName.AppendLine("Case &{0} = {1}".FormatWithInvariantCulture(GetProperty<string>("WizardStep"), auxValue));
                    // Here the index is the step variable itself, not a literal, because the Case
                    // has already matched the current step.
                    DisableStepCode(strName, wizardStep, "&" + GetProperty<string>("WizardStep"));
                }

                strName.AppendLine("EndCase");
            }

            // Yields null when there are no conditional steps, matching
            // LoadConditionalStepController.
            return strName != null ? strName.ToString() : null;
        }

        [BaseDesignerNodeMethodImplementer("UserAfterCompleteSub")]
        public string GenerateAfterCompleteSub()
        {
            // The body is a single explanatory comment for the user to replace with their own
            // code.
            return "// This method is excecuted after the wizard is completed.";
        }

        [BaseDesignerNodeMethodImplementer("ConfirmNo")]
        public string GenerateConfirmNoSubroutineCode()
        {
            // A body is produced only when confirmation is Conditional and
            // GenerateConfirmNoSubroutine is set. Otherwise null is returned.
            if (this.Confirm == ConfirmTypeEnum.Conditional && this.GenerateConfirmNoSubroutine)
            {
                StringBuilder strName = new StringBuilder();
                strName.AppendLine("// This subrutine is executed when the user cancels the confirmation dialog");
                return strName.ToString();
            }
            else
            {
                return null;
            }
        }

        [BaseDesignerNodeMethodImplementer("RequiredConfirm")]
        public string GenerateRequiredConfirmHelperCode()
        {
            // Produces two commented template lines and one active assignment. The names come from
            // the ConfirmationRequired and ConfirmMessage properties of the abstract WebFormNode.
            // For example, the output is "//&A = True", then "//&B = \".........\"", then "&A =
            // True".
            if (this.Confirm == ConfirmTypeEnum.Conditional)
            {
                WebFormNode node = this.AbstractNode as WebFormNode;
                // Lines are joined with explicit CRLF here because the text is built by
                // concatenation rather than with AppendLine.
                string vars = "//&{0} = True" + "\r\n" + "//&{1} = \".........\"";
                vars = vars.FormatWithInvariantCulture(node.GetPropertyValue("ConfirmationRequired"), node.GetPropertyValue("ConfirmMessage"));
                return vars + string.Format("\r\n" + "&{0} = True", node.GetPropertyValue("ConfirmationRequired"));
            }
            else
            {
                return null;
            }
        }


        // Appends to the caller's builder instead of returning text. The generated line fills the
        // WizardSDT variable by parsing the JSON held in the WizardData variable.
        public void LoadSDTCode(StringBuilder sb)
        {
            sb.AppendLine("&" + GetProperty<string>("WizardSDT") + ".FromJson(&" + GetProperty<string>("WizardData") + ")");
        }

        // Despite the name, this can enable as well as disable a step. The step's own
        // IsStepAvailable subroutine sets the flag, and the flag's value is then copied into the
        // Available field of the matching item. indexCode may be a literal position or a variable
        // expression.
        public void DisableStepCode(StringBuilder sb, WizardStepNode wizardStep, string indexCode)
        {
            sb.AppendLine("Do " + wizardStep.GetMethodName("IsStepAvailable"));
            sb.AppendLine("&" + GetProperty<string>("Steps") + ".Item(" + indexCode + ").Available = &" + GetProperty<string>("IsWizardStepAvailable"));
        }
    }
}
