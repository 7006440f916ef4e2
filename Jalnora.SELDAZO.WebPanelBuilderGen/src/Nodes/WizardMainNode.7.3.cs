/*
 * Produces GeneXus event and subroutine source text for a wizard node of a web panel designer,
 * with each method marked BaseDesignerNodeMethodImplementer returning the body for one named
 * method slot, or null when that slot gets no code. Every variable and subroutine reference is
 * resolved through GetVariableNameFromId, GetMethodNameFromId or GetEventNameFromId, so the
 * emitted text points at the names declared by the attributes on the class. The conditional step
 * flow is built from three methods. LoadConditionalStepController emits a loop that calls
 * CheckConditionsInSteps, and both rely on DisableStepCode to run a step's own IsStepAvailable
 * subroutine and copy its result into the Steps collection. The Next, Finish and Previous events
 * only delegate to the DoNext and DoPrevious subroutines, and the two dictionary methods give the
 * names used to rewrite generic tokens into this node's own names.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Nodes.Designer;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// WizardMain node.
    /// </summary>    
    [ControlDef("Finish", ControlType_Enum.Button, ControlVisibilityType_Enum.NoVisible, "Finish_{InternalName}", true)]
    [ControlDef("WizardStepComponent", ControlType_Enum.Button, ControlVisibilityType_Enum.NoVisible, "StepComponent_{InternalName}", true)]
    [ControlDef("Cancel", ControlType_Enum.Button, ControlVisibilityType_Enum.NoVisible, "Cancel_{InternalName}", true)]
    [ControlDef("K2BWizardStepsUC", ControlType_Enum.Button, ControlVisibilityType_Enum.NoVisible, "K2BWizardStepsUC_{InternalName}", true)]
    [ControlDef("Previous", ControlType_Enum.Button, ControlVisibilityType_Enum.NoVisible, "Previous_{InternalName}", true)]
    [ControlDef("TableMainWizard", ControlType_Enum.DataBlock, ControlVisibilityType_Enum.NoVisible, "TableMainWizard_{InternalName}", true)]
    [ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.DataBlock, ControlVisibilityType_Enum.NoVisible, "ResponsiveTable_MainAttributes_{InternalName}", true)]
    [ControlDef("Next", ControlType_Enum.Button, ControlVisibilityType_Enum.NoVisible, "Next_{InternalName}", true)]
    [ControlDef("Description", ControlType_Enum.Button, ControlVisibilityType_Enum.NoVisible, "Description_{InternalName}", true)]
    [VariableDef("StepNumber", VariableVisibilityType_Enum.NoVisible, "StepNumber_{InternalName}", true)]
    [VariableDef("Step", VariableVisibilityType_Enum.NoVisible, "Step_{InternalName}", true)]
    [VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.NoVisible, "IsWizardStepAvailable_{InternalName}", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.NoVisible, "WizardData_{InternalName}", true)]
    [VariableDef("Steps", VariableVisibilityType_Enum.NoVisible, "Steps_{InternalName}", true)]
    [VariableDef("IsFinish", VariableVisibilityType_Enum.NoVisible, "IsFinish_{InternalName}", true)]
    [VariableDef("IsValidWizard", VariableVisibilityType_Enum.NoVisible, "IsValid_{InternalName}", true)]
    [VariableDef("AuxIndex", VariableVisibilityType_Enum.NoVisible, "Index_{InternalName}", true)]
    [VariableDef("WizardSDT", VariableVisibilityType_Enum.NoVisible, "WizardSDT_{InternalName}", true)]
    [VariableDef("IncreaseStep", VariableVisibilityType_Enum.NoVisible, "IncreaseStep_{InternalName}", true)]
    [MethodDef("DoNext", MethodType_Enum.UserExtension, MethodVisibilityType_Enum.NoVisible, "'DoNext({InternalName})'", true)]
    [MethodDef("DoPrevious", MethodType_Enum.UserExtension, MethodVisibilityType_Enum.NoVisible, "'DoPrevious({InternalName})'", true)]
    [MethodDef("GoToStep", MethodType_Enum.UserExtension, MethodVisibilityType_Enum.NoVisible, "'GoToStep({InternalName})'", true)]
    [MethodDef("UserBeforeCompleteWizard", MethodType_Enum.UserExtension, MethodVisibilityType_Enum.Visible, "'U_BeforeComplete({InternalName})'", true)]
    [MethodDef("UserLoadStep", MethodType_Enum.UserExtension, MethodVisibilityType_Enum.Visible, "'U_LoadStep({InternalName})'", true)]
    [MethodDef("GlobalWizardNext", MethodType_Enum.System, MethodVisibilityType_Enum.NoVisible, "GlobalEvents.K2B_WizardNext", true)]
    [MethodDef("U_GlobalWizardNext", MethodType_Enum.UserExtension, MethodVisibilityType_Enum.Visible, "'U_WizardNext'", true)]
    [VariableDef("WizardStep", VariableVisibilityType_Enum.NoVisible, "WizardStep_{InternalName}", true)]
    [NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Wizard")]
    [MethodDef("UserAfterCompleteSub", MethodType_Enum.UserExtension, MethodVisibilityType_Enum.Visible, "'U_AfterComplete({InternalName})'", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.UserExtension, MethodVisibilityType_Enum.Visible, "'U_ConfirmNo({InternalName})'", false)]
    [MethodDef("LoadConditionalStepControler", MethodType_Enum.UserExtension, MethodVisibilityType_Enum.NoVisible, "'LoadConditionalStepController({InternalName})'", true)]
    [MethodDef("InitializeWizardSDT", MethodType_Enum.UserExtension, MethodVisibilityType_Enum.Visible, "'U_InitializeWizardSDT({InternalName})'", true)]
    [MethodDef("LoadStep", MethodType_Enum.UserExtension, MethodVisibilityType_Enum.NoVisible, "'LoadStep({InternalName})'", true)]
    [MethodDef("Previous", MethodType_Enum.System, MethodVisibilityType_Enum.NoVisible, "'Previous({InternalName})'", true)]
    [MethodDef("Finish", MethodType_Enum.System, MethodVisibilityType_Enum.NoVisible, "'Finish({InternalName})'", true)]
    [MethodDef("Next", MethodType_Enum.System, MethodVisibilityType_Enum.NoVisible, "'Next({InternalName})'", true)]
    [MethodDef("Cancel", MethodType_Enum.System, MethodVisibilityType_Enum.NoVisible, "'Cancel({InternalName})'", true)]
    [MethodDef("FinishSub", MethodType_Enum.UserExtension, MethodVisibilityType_Enum.NoVisible, "'FinishSub({InternalName})'", true)]
    public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, ICardComponent, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator
    {
        #region IAbstractWebFormGenerator

        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("LoadConditionalStepControler")]
        public String LoadConditionalStepController()
        {
            // When ShouldContainConditionalStep is false, no controller body is produced at all,
            // so the loop and the LoadStep call below are never emitted.
            if (!ShouldContainConditionalStep())
            {
                return null;
            }
            StringBuilder sb = new StringBuilder();
            // When moving backwards, every step after the current WizardStep is marked Available
            // again, so steps hidden earlier can be reached once more; with WizardStep 2 and four
            // steps, AuxIndex runs 1 to 4 and steps 3 and 4 are reset.
            sb.AppendLine("If not &" + GetVariableNameFromId("IncreaseStep"));
            sb.AppendLine("&" + GetVariableNameFromId("AuxIndex") + " = 0");
            sb.AppendLine("For &" + GetVariableNameFromId("Step") + " in &" + GetVariableNameFromId("Steps"));
            sb.AppendLine("&" + GetVariableNameFromId("AuxIndex") + " += 1");
            sb.AppendLine("If &" + GetVariableNameFromId("AuxIndex") + " > &" + GetVariableNameFromId("WizardStep"));
            sb.AppendLine("&" + GetVariableNameFromId("Step") + ".Available = True");
            sb.AppendLine("EndIf");
            sb.AppendLine("EndFor");
            sb.AppendLine("EndIf");
            // count is the 1-based position of each step among all WizardStepNode children, and it
            // is incremented before the skip checks so the literal index stays right even when
            // earlier steps are skipped.
            Int32 count = 0;
            foreach (WizardStepNode child in GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>())
            {
                count++;
                // Only steps that have an availability subroutine and whose CheckCondition is
                // Always are evaluated here, once, before the loop.
                if (child.IsStepAvailable == null) continue;
                if (child.CheckCondition != WizardStepNode.StepCheckConditionEnum.Always) continue;
                // The flag is reset to True before each check, so a step whose subroutine leaves
                // it untouched is treated as available and one step's result does not carry over
                // to the next.
                sb.AppendLine("&" + GetVariableNameFromId("IsWizardStepAvailable") + " = True");
                DisableStepCode(sb, child, count.ToString());
            }
            // The emitted loop first checks the current step; while it is unavailable, WizardStep
            // moves forward if IncreaseStep is true, or back by one but never below 1, and is
            // checked again; going forward from step 3 with step 3 unavailable gives WizardStep 4,
            // which is then checked.
            sb.AppendLine("Do " + GetMethodNameFromId("CheckConditionsInSteps"));
            sb.AppendLine("Do While not &" + GetVariableNameFromId("IsWizardStepAvailable"));
            sb.AppendLine("If &" + GetVariableNameFromId("IncreaseStep"));
            sb.AppendLine("&" + GetVariableNameFromId("WizardStep") + " +=1");
            sb.AppendLine("Else");
            sb.AppendLine("If &" + GetVariableNameFromId("WizardStep") + " > 1");
            sb.AppendLine("&" + GetVariableNameFromId("WizardStep") + " -=1");
            sb.AppendLine("EndIf");
            sb.AppendLine("EndIf");
            sb.AppendLine("Do " + GetMethodNameFromId("CheckConditionsInSteps"));
            sb.AppendLine("EndDo");
            // LoadStep is called only once the loop has settled on an available step.
            sb.AppendLine("Do " + GetMethodNameFromId("LoadStep"));
            return sb.ToString();
        }

        // Emits a Do Case keyed on the current WizardStep, with one Case for each step that has an
        // IsStepAvailable subroutine; steps without one match no case and keep
        // IsWizardStepAvailable at True.
        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("CheckConditionsInSteps")]
        public String CheckConditionsInStepsSub()
        {
            if (!ShouldContainConditionalStep())
            {
                return null;
            }
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("&" + GetVariableNameFromId("IsWizardStepAvailable") + " = True");
            sb.AppendLine("Do Case");
            Int32 caseIndex = 0;
            foreach (WizardStepNode child in GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>())
            {
                // caseIndex is incremented before the skip, so each Case number is the step's
                // position; with a first step lacking a condition and a second having one, only
                // the case for 2 is written.
                caseIndex++;
                if (child.IsStepAvailable == null) continue;
                sb.AppendLine("Case &" + GetVariableNameFromId("WizardStep") + " = " + caseIndex);
                // Passing the WizardStep variable rather than a literal makes the generated code
                // update the Steps item for whichever step is current at run time.
                DisableStepCode(sb, child, "&" + GetVariableNameFromId("WizardStep"));
            }
            sb.AppendLine("EndCase");
            return sb.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("UserAfterCompleteSub")]
        public String GenerateAfterCompleteSub()
        {
            // A fixed placeholder body for the user-editable subroutine that runs after
            // completion.
            return "// This method is excecuted after the wizard is completed.";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("ConfirmNo")]
        public String GenerateConfirmNoSubroutineCode()
        {
            // The ConfirmNo placeholder is produced only for conditional confirmation with
            // GenerateConfirmNoSubroutine set; in every other case no body is returned.
            if ((Confirm == ConfirmTypeEnum.Conditional) && (GenerateConfirmNoSubroutine))
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("// This subrutine is executed when the user cancels the confirmation dialog");
                return sb.ToString();
            }
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("RequiredConfirm")]
        public String GenerateRequiredConfirmHelperCode()
        {
            // Only conditional confirmation gets this helper body.
            if (Confirm == ConfirmTypeEnum.Conditional)
            {
                // The confirmation variable names come from properties of the nearest ObjectNode
                // ancestor, read as a WebFormNode. The result is two commented template lines, for
                // the required flag and the message, then one live line that sets
                // ConfirmationRequired to True.
                WebFormNode otherPart = GetFirstParentByType<ObjectNode>() as WebFormNode;
                return "//&" + otherPart.GetPropertyValue("ConfirmationRequired") + " = True" + Environment.NewLine + "//&" + otherPart.GetPropertyValue("ConfirmMessage") + " = \".........\"" + Environment.NewLine + "&" + otherPart.GetPropertyValue("ConfirmationRequired") + " = True";
            }
            return null;
        }

        #endregion IAbstractWebFormGenerator

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LoadSDTCode(StringBuilder sb)
        {
            // Deserializes the JSON text held in WizardData into the WizardSDT variable, appending
            // the line to the caller's builder.
            sb.AppendLine("&" + GetVariableNameFromId("WizardSDT") + ".FromJson(&" + GetVariableNameFromId("WizardData") + ")");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DisableStepCode(StringBuilder sb, WizardStepNode wizardStep, string indexCode)
        {
            // The IsStepAvailable name is resolved on the step node, not on this node, so each
            // step calls its own subroutine.
            sb.AppendLine("Do " + wizardStep.GetMethodNameFromId("IsStepAvailable"));
            // indexCode is inserted as written, so it can be a literal position such as 3 or a
            // variable reference such as the WizardStep variable.
            sb.AppendLine("&" + GetVariableNameFromId("Steps") + ".Item(" + indexCode + ").Available = &" + GetVariableNameFromId("IsWizardStepAvailable"));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("Cancel")]
        public string GenerateCancelEvent()
        {
            // A Cancel body, a single return, is produced only when HasCancelAction is true;
            // otherwise null is returned.
            if (HasCancelAction())
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("return");
                return sb.ToString();
            }
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("Previous")]
        public string GeneratePreviousEvent()
        {
            StringBuilder sb = new StringBuilder();
            // The Previous event only calls DoPrevious.
            sb.AppendLine("Do " + GetMethodNameFromId("DoPrevious"));
            return sb.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("Next")]
        public string GenerateNextEvent()
        {
            StringBuilder sb = new StringBuilder();
            // The Next event only calls DoNext.
            sb.AppendLine("Do " + GetMethodNameFromId("DoNext"));
            return sb.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("Finish")]
        public String GenerateFinishEvent()
        {
            StringBuilder sb = new StringBuilder();
            // Finish also calls DoNext, so finishing takes the same step-advance path as Next.
            sb.AppendLine("Do " + GetMethodNameFromId("DoNext"));
            return sb.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetMethodParameters(MethodDefAttribute method)
        {
            // GlobalWizardNext is the only method given a parameter, the WizardData variable;
            // every other method gets null.
            if (GetInternalNameFromMethodDefAttribute(method) == "GlobalWizardNext")
            {
                return "&" + GetVariableNameFromId("WizardData");
            }
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            // Returns false for every method, whatever is passed in.
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Dictionary<string, string> GetVariableNameMap()
        {
            // Maps the generic tokens &Steps and &StepNumber to this node's own variable names, so
            // code written with the generic tokens can be rewritten for this instance.
            return new Dictionary<string, string>()
                {
                    {"&Steps", "&" + base.GetVariableNameFromId("Steps")},
                    {"&StepNumber", "&" + base.GetVariableNameFromId("StepNumber")}
                };
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Dictionary<string, string> GetMethodNameTransformationMap()
        {
            // Maps the quoted layout event 'GoToStep' to this node's own GoToStep event name.
            return new Dictionary<string, string>()
                {
                    {GetWizardLayoutEvent("GoToStep"), base.GetEventNameFromId("GoToStep")}
                };
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public String GetWizardLayoutEvent(String internalName)
        {
            // Wraps the name in single quotes, the form used by the quoted method names in the
            // attributes; "GoToStep" becomes "'GoToStep'".
            return "'" + internalName + "'";
        }
    }
}
