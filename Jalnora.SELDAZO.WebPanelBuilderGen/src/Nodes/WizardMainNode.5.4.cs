/*
 * Produces the text of event and subroutine code for a wizard placed on a web form, one body for
 * each declared method id. The class attributes declare the controls, variables and methods the
 * wizard owns, and the methods here return the code for those ids, or null when no body is
 * produced. Conditional-step code is built from the child step nodes, numbered by their 1-based
 * position so that the emitted cases and indexes line up with the Steps collection. The button
 * events hand off to DoNext or DoPrevious, and the map methods rewrite generic variable and method
 * references to this wizard's own names.
 */
using System.Collections.Generic;
using System.Text;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.SELDAZO.ObjectDesigner.Generator;

using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Every control, variable and method name template below embeds {InternalName}, so each wizard
    // instance gets its own set of names; the methods marked BaseDesignerNodeMethodImplementer
    // supply bodies for these ids.
    [ControlDef("Finish", ControlType_Enum.OnEventHandler

    , ControlVisibilityType_Enum.VisibleInDesignerOnly

    , "Finish_{InternalName}", true)]

    [ControlDef("WizardStepComponent", ControlType_Enum.OnEventHandler

    , ControlVisibilityType_Enum.VisibleInDesignerOnly

    , "StepComponent_{InternalName}", true)]

    [ControlDef("Cancel", ControlType_Enum.OnEventHandler

    , ControlVisibilityType_Enum.VisibleInDesignerOnly

    , "Cancel_{InternalName}", true)]

    [ControlDef("SELDAZOWizardStepsUC", ControlType_Enum.OnEventHandler

    , ControlVisibilityType_Enum.VisibleInDesignerOnly

    , "SELDAZOWizardStepsUC_{InternalName}", true)]

    [ControlDef("Previous", ControlType_Enum.OnEventHandler

    , ControlVisibilityType_Enum.VisibleInDesignerOnly

    , "Previous_{InternalName}", true)]

    [ControlDef("TableMainWizard", ControlType_Enum.Table

    , ControlVisibilityType_Enum.VisibleInDesignerOnly

    , "TableMainWizard_{InternalName}", true)]

    [ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Table

    , ControlVisibilityType_Enum.VisibleInDesignerOnly

    , "ResponsiveTable_MainAttributes_{InternalName}", true)]

    [ControlDef("Next", ControlType_Enum.OnEventHandler

    , ControlVisibilityType_Enum.VisibleInDesignerOnly

    , "Next_{InternalName}", true)]

    [ControlDef("Description", ControlType_Enum.OnEventHandler

    , ControlVisibilityType_Enum.VisibleInDesignerOnly

    , "Description_{InternalName}", true)]

    [VariableDef("StepNumber", VariableVisibilityType_Enum.Protected

    , "StepNumber_{InternalName}", true)]

    [VariableDef("Step", VariableVisibilityType_Enum.Protected

    , "Step_{InternalName}", true)]

    [VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.Protected

    , "IsWizardStepAvailable_{InternalName}", true)]

    [VariableDef("WizardData", VariableVisibilityType_Enum.Protected

    , "WizardData_{InternalName}", true)]

    [VariableDef("Steps", VariableVisibilityType_Enum.Protected

    , "Steps_{InternalName}", true)]

    [VariableDef("IsFinish", VariableVisibilityType_Enum.Protected

    , "IsFinish_{InternalName}", true)]

    [VariableDef("IsValidWizard", VariableVisibilityType_Enum.Protected

    , "IsValid_{InternalName}", true)]

    [VariableDef("AuxIndex", VariableVisibilityType_Enum.Protected

    , "Index_{InternalName}", true)]

    [VariableDef("WizardSDT", VariableVisibilityType_Enum.Protected

    , "WizardSDT_{InternalName}", true)]

    [VariableDef("IncreaseStep", VariableVisibilityType_Enum.Protected

    , "IncreaseStep_{InternalName}", true)]

    [MethodDef("DoNext", MethodType_Enum.Call, MethodVisibilityType_Enum.Protected

    , "'DoNext({InternalName})'", true)]

    [MethodDef("DoPrevious", MethodType_Enum.Call, MethodVisibilityType_Enum.Protected

    , "'DoPrevious({InternalName})'", true)]

    [MethodDef("GoToStep", MethodType_Enum.Call, MethodVisibilityType_Enum.Protected

    , "'GoToStep({InternalName})'", true)]

    [MethodDef("UserBeforeCompleteWizard", MethodType_Enum.Call, MethodVisibilityType_Enum.Public

    , "'U_BeforeComplete({InternalName})'", true)]

    [MethodDef("UserLoadStep", MethodType_Enum.Call, MethodVisibilityType_Enum.Public

    , "'U_LoadStep({InternalName})'", true)]

    [MethodDef("GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected

    , "GlobalEvents.SELDAZO_WizardNext", true)]

    [MethodDef("U_GlobalWizardNext", MethodType_Enum.Call, MethodVisibilityType_Enum.Public

    , "'U_WizardNext'", true)]

    [VariableDef("WizardStep", VariableVisibilityType_Enum.Protected

    , "WizardStep_{InternalName}", true)]

    [NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(Icons)

    , InternalNameVisible = false, InternalNameDescription = "Wizard")]

    [MethodDef("UserAfterCompleteSub", MethodType_Enum.Call, MethodVisibilityType_Enum.Public

    , "'U_AfterComplete({InternalName})'", true)]

    [MethodDef("ConfirmNo", MethodType_Enum.Call, MethodVisibilityType_Enum.Public

    , "'U_ConfirmNo({InternalName})'", false)]

    [MethodDef("LoadConditionalStepControler", MethodType_Enum.Call, MethodVisibilityType_Enum.Protected

    , "'LoadConditionalStepController({InternalName})'", true)]

    [MethodDef("InitializeWizardSDT", MethodType_Enum.Call, MethodVisibilityType_Enum.Public

    , "'U_InitializeWizardSDT({InternalName})'", true)]

    [MethodDef("LoadStep", MethodType_Enum.Call, MethodVisibilityType_Enum.Protected

    , "'LoadStep({InternalName})'", true)]

    [MethodDef("Previous", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected

    , "'Previous({InternalName})'", true)]

    [MethodDef("Finish", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected

    , "'Finish({InternalName})'", true)]

    [MethodDef("Next", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected

    , "'Next({InternalName})'", true)]

    [MethodDef("Cancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected

    , "'Cancel({InternalName})'", true)]

    [MethodDef("FinishSub", MethodType_Enum.Call, MethodVisibilityType_Enum.Protected

    , "'FinishSub({InternalName})'", true)]

    public partial class WizardMainNode : BaseDesignerNode,

    IAbstractWebFormGenerator,

    INodeGetDefaultValue,

    IGetCommands,

    IVariablesGenerator,

    IMethodsGenerator,

    INodeIsVisibleProperty,

    IDynamicMethodsGenerator,

    ICardComponent
    {
        #region Conditional steps

        // Emits the controller that finds an available step before loading it, reusing
        // CheckConditionsInSteps for each candidate and calling LoadStep only when the search
        // ends.
        [BaseDesignerNodeMethodImplementer("LoadConditionalStepControler")]
        public string LoadConditionalStepController()
        {
            StringBuilder sb = new StringBuilder();

            // No controller code is produced for a wizard without conditional steps.
            if (!ShouldContainConditionalStep())
            {
                return null;
            }

            // When not moving forward (IncreaseStep false), the emitted loop marks every step
            // after the current WizardStep as available again. For example, with four steps and
            // WizardStep = 2, steps 3 and 4 get Available = True while steps 1 and 2 keep their
            // flags.
            sb.WriteLine("If not &" + GetVariableNameFromId("IncreaseStep"));
            sb.WriteLine("&" + GetVariableNameFromId("AuxIndex") + " = 0");
            sb.WriteLine("For &" + GetVariableNameFromId("Step") + " in &" + GetVariableNameFromId("Steps"));
            sb.WriteLine("&" + GetVariableNameFromId("AuxIndex") + " += 1");
            sb.WriteLine("If &" + GetVariableNameFromId("AuxIndex") + " > &" + GetVariableNameFromId("WizardStep"));
            sb.WriteLine("&" + GetVariableNameFromId("Step") + ".Available = True");
            sb.WriteLine("EndIf");
            sb.WriteLine("EndFor");
            sb.WriteLine("EndIf");

            // index counts every step, conditional or not, so it equals the step's position in
            // Steps. Only conditional steps whose check condition is Always emit code here, and
            // that code uses the literal position.
            int index = 0;
            foreach (WizardStepNode wizardStep in GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>())
            {
                index++;
                if (wizardStep.IsConditional && wizardStep.StepCheckCondition == WizardStepNode.StepCheckConditionEnum.Always)
                {
                    sb.WriteLine("&" + GetVariableNameFromId("IsWizardStepAvailable") + " = True");
                    DisableStepCode(sb, wizardStep, index.ToString());
                }
            }

            // The emitted search checks the current step, then moves WizardStep one place at a
            // time in the current direction while it is unavailable. Going backward from step 1
            // flips IncreaseStep to True instead of going below 1. Example: moving back from 3
            // with steps 2 and 1 unavailable gives 2, then 1, then a flip, then 2, then 3.
            sb.WriteLine("Do " + GetEventNameFromId("CheckConditionsInSteps"));
            sb.WriteLine("Do While not &" + GetVariableNameFromId("IsWizardStepAvailable"));
            sb.WriteLine("If &" + GetVariableNameFromId("IncreaseStep"));
            sb.WriteLine("&" + GetVariableNameFromId("WizardStep") + " +=1");
            sb.WriteLine("Else");
            sb.WriteLine("If &" + GetVariableNameFromId("WizardStep") + " > 1");
            sb.WriteLine("&" + GetVariableNameFromId("WizardStep") + " -=1");
            sb.WriteLine("Else");
            sb.WriteLine("&" + GetVariableNameFromId("IncreaseStep") + " = True");
            sb.WriteLine("EndIf");
            sb.WriteLine("EndIf");
            sb.WriteLine("Do " + GetEventNameFromId("CheckConditionsInSteps"));
            sb.WriteLine("EndDo");
            // LoadStep is reached only after the loop has found an available step.
            sb.WriteLine("Do " + GetEventNameFromId("LoadStep"));

            return sb.ToString();
        }
        // Emits one Do Case that re-evaluates availability for whichever conditional step
        // WizardStep currently points at. It returns null when the wizard has no conditional
        // steps.
        [BaseDesignerNodeMethodImplementer("CheckConditionsInSteps")]
        public string CheckConditionsInStepsSub()
        {
            if (!ShouldContainConditionalStep())
            {
                return null;
            }

            StringBuilder sb = new StringBuilder();
            // The flag starts as True, so a WizardStep that matches no case, such as a
            // non-conditional step, counts as available.
            sb.WriteLine("&" + GetVariableNameFromId("IsWizardStepAvailable") + " = True");
            sb.WriteLine("Do Case");

            int index = 0;
            foreach (WizardStepNode wizardStep in GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>())
            {
                index++;
                if (wizardStep.IsConditional)
                {
                    // Positions come from all steps. For steps plain, conditional, conditional,
                    // the cases are "= 2" and "= 3".
                    sb.WriteLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("WizardStep"), index));
                    // Passing the variable expression makes the Available write target
                    // Steps.Item(&WizardStep), which equals this case's position at runtime.
                    DisableStepCode(sb, wizardStep, "&" + GetVariableNameFromId("WizardStep"));
                }
            }
            sb.WriteLine("EndCase");

            return sb.ToString();
        }
        #endregion

        #region Events

        // The default user body is a single comment line.
        [BaseDesignerNodeMethodImplementer("UserAfterCompleteSub")]
        public string GenerateAfterCompleteSub()
        {
            return "// This method is excecuted after the wizard is completed.";
        }

        [BaseDesignerNodeMethodImplementer("ConfirmNo")]
        public string GenerateConfirmNoSubroutineCode()
        {
            // The ConfirmNo body is produced only when confirmation is conditional and the option
            // to generate this subroutine is set; otherwise null.
            if ((this.Confirm == ConfirmTypeEnum.Conditional) && this.GenerateConfirmNoSubroutine)
            {
                StringBuilder sb = new StringBuilder();
                sb.WriteLine("// This subrutine is executed when the user cancels the confirmation dialog");

                return sb.ToString();
            }

            return null;
        }


        [BaseDesignerNodeMethodImplementer("RequiredConfirm")]
        public string GenerateRequiredConfirmHelperCode()
        {
            if (this.Confirm == ConfirmTypeEnum.Conditional)
            {
                // The form's ConfirmationRequired and ConfirmMessage property values are used as
                // variable names. The result is three lines joined by CRLF: two commented-out
                // sample assignments and one live assignment that sets ConfirmationRequired to
                // True.
                WebFormNode webFormNode = this.TopParent as WebFormNode;
                return string.Format("//&{0} = True\r\n//&{1} = \".........\"", webFormNode.GetPropertyValue("ConfirmationRequired"), webFormNode.GetPropertyValue("ConfirmMessage"))
                    + string.Format("\r\n&{0} = True", webFormNode.GetPropertyValue("ConfirmationRequired"));
            }

            return null;
        }
        #endregion

        #region Code generator helper methods
        public void LoadSDTCode(StringBuilder sb)
        {
            // Emits a statement that deserializes the JSON held in WizardData into the WizardSDT
            // variable.
            sb.WriteLine("&" + GetVariableNameFromId("WizardSDT") + ".FromJson(&" + GetVariableNameFromId("WizardData") + ")");
        }
        // indexCode is inserted verbatim, either a literal position or an expression such as
        // "&WizardStep_x". The step's own IsStepAvailable event is called first, and then the
        // Steps item copies IsWizardStepAvailable, so whatever that event leaves in the flag is
        // what gets stored.
        public void DisableStepCode(StringBuilder sb, WizardStepNode wizardStep, string indexCode)
        {
            sb.WriteLine("Do " + wizardStep.GetEventNameFromId("IsStepAvailable"));
            sb.WriteLine("&" + GetVariableNameFromId("Steps") + ".Item(" + indexCode + ").Available = &" + GetVariableNameFromId("IsWizardStepAvailable"));
        }
        #endregion

        #region Button events

        [BaseDesignerNodeMethodImplementer("Cancel")]
        public string GenerateCancelEvent()
        {
            // The Cancel event gets a body that returns only when the node has a cancel action;
            // otherwise null.
            if (this.HasCancelAction())
            {
                StringBuilder sb = new StringBuilder();
                sb.WriteLine("return");
                return sb.ToString();
            }

            return null;
        }

        [BaseDesignerNodeMethodImplementer("Previous")]
        public string GeneratePreviousEvent()
        {
            StringBuilder sb = new StringBuilder();
            sb.WriteLine("Do " + GetEventNameFromId("DoPrevious"));

            return sb.ToString();
        }

        [BaseDesignerNodeMethodImplementer("Next")]
        public string GenerateNextEvent()
        {
            StringBuilder sb = new StringBuilder();
            sb.WriteLine("Do " + GetEventNameFromId("DoNext"));

            return sb.ToString();
        }

        // Finish emits the same DoNext call as Next, so finishing goes through the same
        // step-advance subroutine.
        [BaseDesignerNodeMethodImplementer("Finish")]
        public string GenerateFinishEvent()
        {
            StringBuilder sb = new StringBuilder();
            sb.WriteLine("Do " + GetEventNameFromId("DoNext"));

            return sb.ToString();
        }

        #endregion


        // Only GlobalWizardNext takes a parameter, the wizard's WizardData variable. Every other
        // method gets null.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            if (method.Id == "GlobalWizardNext")
            {
                return "&" + GetVariableNameFromId("WizardData");
            }

            return null;
        }

        // No method keeps user-entered parameters.
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        // Maps the generic names &Steps and &StepNumber to this wizard's variables. For example,
        // if Steps resolves to Steps_W1, then "&Steps" becomes "&Steps_W1".
        public Dictionary<string, string> GetVariableNameMap()
        {
            return new Dictionary<string, string>()
            {
                {"&Steps", "&" + GetVariableNameFromId("Steps")},
                {"&StepNumber", "&" + GetVariableNameFromId("StepNumber")},
            };
        }

        // Rewrites references to the quoted layout event 'GoToStep' to this wizard's own GoToStep
        // event name.
        public Dictionary<string, string> GetMethodNameTransformationMap()
        {
            return new Dictionary<string, string>()
            {
                {GetWizardLayoutEvent("GoToStep"), GetEventNameFromId("GoToStep")},
            };
        }

        // Wraps the name in single quotes, the same quoted form used by the MethodDef name
        // templates. For example, GoToStep becomes 'GoToStep'.
        public string GetWizardLayoutEvent(string internalName)
        {
            return "'" + internalName + "'";
        }
    }
}
