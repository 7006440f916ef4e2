/*
 * Builds the source text of the wizard's events and subroutines as strings, for a designer node
 * whose controls, methods and variables are declared by the attributes on the class. Each method
 * marked with BaseDesignerNodeMethodImplementer fills a StringBuilder and returns the text, or
 * returns null when its condition is not met. Variables are referenced in the emitted code as "&"
 * followed by the name taken from a node property such as WizardStep or Steps. The Previous, Next
 * and Finish events delegate to the DoPrevious and DoNext subroutines. For conditional steps,
 * LoadConditionalStepController emits a loop that calls CheckConditionsInSteps, whose Do Case
 * calls DisableStepCode once per step.
 */
using System;
using System.Text;
using System.Windows.Forms;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.DBSSource;
using Jalnora.Udm.Framework;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Common.Collections;
using Jalnora.SELDAZO.Common.Managers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Common.Helpers;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Common.Managers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.Common.Collections.Generic;
using Jalnora.SELDAZO.Common.Nodes;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.Nodes.ControlsLibraryNodes;
using Jalnora.SELDAZO.ObjectDesigner.Commands;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Every control, method and variable name template here carries the {InternalName} token.
    // Subroutine entries use quoted names such as 'LoadStep({InternalName})', while Object entries
    // name events such as a control's Click or GlobalEvents.SELDAZO_WizardNext. The PublicReadOnly
    // entries, such as U_LoadStep and U_AfterComplete, are the user-facing hooks. The rest are
    // Protected.
    [
    NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Wizard")

    , ControlDef("TableMainWizard", ControlType_Enum.Table, ControlVisibilityType_Enum.Protected, "TableMainWizard_{InternalName}", true)
    , ControlDef("TitleTextblock", ControlType_Enum.Textblock, ControlVisibilityType_Enum.Protected, "TextBlock_Title_{InternalName}", true)
    , ControlDef("CollapsibleImage", ControlType_Enum.Textblock, ControlVisibilityType_Enum.Protected, "CollapsibleImage_{InternalName}", true)
    , ControlDef("CollapsibleImageContainer", ControlType_Enum.Textblock, ControlVisibilityType_Enum.Protected, "CollapsibleImageContainer_{InternalName}", true)
    , ControlDef("Cancel", ControlType_Enum.Textblock, ControlVisibilityType_Enum.Protected, "Cancel_{InternalName}", true)
    , ControlDef("Description", ControlType_Enum.Textblock, ControlVisibilityType_Enum.Protected, "Description_{InternalName}", true)
    , ControlDef("Finish", ControlType_Enum.Textblock, ControlVisibilityType_Enum.Protected, "Finish_{InternalName}", true)
    , ControlDef("Previous", ControlType_Enum.Textblock, ControlVisibilityType_Enum.Protected, "Previous_{InternalName}", true)
    , ControlDef("Next", ControlType_Enum.Textblock, ControlVisibilityType_Enum.Protected, "Next_{InternalName}", true)
    , ControlDef("Icon", ControlType_Enum.Textblock, ControlVisibilityType_Enum.Protected, "Icon_{InternalName}", true)
    , ControlDef("SELDAZOWizardStepsUC", ControlType_Enum.Textblock, ControlVisibilityType_Enum.Protected, "SELDAZOWizardStepsUC_{InternalName}", true)
    , ControlDef("WizardStepComponent", ControlType_Enum.Textblock, ControlVisibilityType_Enum.Protected, "StepComponent_{InternalName}", true)
    , ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.Protected, "ResponsiveTable_MainAttributes_{InternalName}", true)
    , ControlDef("TitleContainerTable", ControlType_Enum.Textblock, ControlVisibilityType_Enum.Protected, "TitleContainerTable_{InternalName}", true)
    , ControlDef("TitleCell", ControlType_Enum.Textblock, ControlVisibilityType_Enum.Protected, "TitleCell_Title_{InternalName}", true)

    , MethodDef("TitleClick", MethodType_Enum.Object, MethodVisibilityType_Enum.Protected, "TextBlock_Title_{InternalName}.Click", true)
    , MethodDef("CollapsibleImageClick", MethodType_Enum.Object, MethodVisibilityType_Enum.Protected, "CollapsibleImage_{InternalName}.Click", true)
    , MethodDef("UserAfterCompleteSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PublicReadOnly, "'U_AfterComplete({InternalName})'", true)
    , MethodDef("ToggleSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'ToggleCollapsibleSection({InternalName})'", true)
    , MethodDef("LoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'LoadStep({InternalName})'", true)
    , MethodDef("UserLoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PublicReadOnly, "'U_LoadStep({InternalName})'", true)
    , MethodDef("GlobalWizardNext", MethodType_Enum.Object, MethodVisibilityType_Enum.Protected, "GlobalEvents.SELDAZO_WizardNext", true)
    , MethodDef("InitializeWizardSDT", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PublicReadOnly, "'U_InitializeWizardSDT({InternalName})'", true)
    , MethodDef("LoadConditionalStepControler", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'LoadConditionalStepController({InternalName})'", true)
    , MethodDef("U_GlobalWizardNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PublicReadOnly, "'U_WizardNext'", true)
    , MethodDef("UserBeforeCompleteWizard", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PublicReadOnly, "'U_BeforeComplete({InternalName})'", true)
    , MethodDef("DoNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'DoNext({InternalName})'", true)
    , MethodDef("DoPrevious", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'DoPrevious({InternalName})'", true)
    , MethodDef("Finish", MethodType_Enum.Object, MethodVisibilityType_Enum.Protected, "'Finish({InternalName})'", true)
    , MethodDef("Cancel", MethodType_Enum.Object, MethodVisibilityType_Enum.Protected, "'Cancel({InternalName})'", true)
    , MethodDef("Previous", MethodType_Enum.Object, MethodVisibilityType_Enum.Protected, "'Previous({InternalName})'", true)
    , MethodDef("Next", MethodType_Enum.Object, MethodVisibilityType_Enum.Protected, "'Next({InternalName})'", true)
    , MethodDef("GoToStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'GoToStep({InternalName})'", true)

    , VariableDef("WizardStep", VariableVisibilityType_Enum.Protected, "WizardStep_{InternalName}", true)
    , VariableDef("StepNumber", VariableVisibilityType_Enum.Protected, "StepNumber_{InternalName}", true)
    , VariableDef("Step", VariableVisibilityType_Enum.Protected, "Step_{InternalName}", true)
    , VariableDef("WizardData", VariableVisibilityType_Enum.Protected, "WizardData_{InternalName}", true)
    , VariableDef("IsValidWizard", VariableVisibilityType_Enum.Protected, "IsValid_{InternalName}", true)
    , VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.Protected, "IsWizardStepAvailable_{InternalName}", true)
    , VariableDef("IncreaseStep", VariableVisibilityType_Enum.Protected, "IncreaseStep_{InternalName}", true)
    , VariableDef("WizardSDT", VariableVisibilityType_Enum.Protected, "WizardSDT_{InternalName}", true)
    , VariableDef("IsFinish", VariableVisibilityType_Enum.Protected, "IsFinish_{InternalName}", true)
    , VariableDef("Steps", VariableVisibilityType_Enum.Protected, "Steps_{InternalName}", true)
    , VariableDef("AuxIndex", VariableVisibilityType_Enum.Protected, "Index_{InternalName}", true)
    
    ]
    public partial class WizardMainNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode,
    IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
    {
        #region Subroutines and method event implementation
        // Produces the body of the CheckConditionsInSteps subroutine. It is one Do Case with a
        // branch per wizard step, and each branch refreshes that step's availability flag.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("CheckConditionsInSteps")]
        public string CheckConditionsInStepsSub()
        {
            // Returning null rather than an empty string signals that no conditional step exists,
            // so nothing is emitted for this subroutine.
            if (!HasConditionalStep())
                return null;

            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Do Case");
            int i = 1;
            // Steps are found by going up to the nearest WizardNode ancestor, then to its
            // WizardStepsNode child, then to that node's WizardStepNode children. Their order
            // fixes the case numbers.
            foreach (WizardStepNode wizardStep in GetTypedParent<WizardNode>().GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>())
            {
                // The case index comes from the order of the WizardStep children, starting at 1.
                // For three steps this emits "Case &WizardStep_X = 1", then "= 2", then "= 3".
                sb.AppendFormatLine("Case &{0} = {1}", WizardStep, i);
                // The index passed is the expression "&" plus the WizardStep variable, not the
                // literal i. The Available flag is therefore written to the Steps item at the
                // current step number, inside the case that matched it.
                DisableStepCode(sb, wizardStep, "&" + WizardStep);
                i++;
            }
            sb.AppendFormatLine("EndCase");
            return sb.ToString();

        }


        #endregion

        #region Global methods event implementation
        // Emits GoToStep, which compares the requested step (StepNumber) with the current step
        // (WizardStep) to choose how to move.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("GoToStep")]
        public string GenerateGoToStepSub()
        {
            StringBuilder sb = new StringBuilder();

            // Both values are node properties cast to string; a non-string value would throw
            // InvalidCastException here.
            string vStep = (string)base.GetPropertyValue("StepNumber");
            string vWizardStep = (string)GetPropertyValue("WizardStep");
            #region Availability

            // When the target is below the current step, the emitted code comes from
            // LoadStepMethodToCall with false. Otherwise a nested If chooses between the
            // DoPrevious and DoNext subroutines.
            sb.AppendLine("If &" + vStep + " < &" + vWizardStep);
            LoadStepMethodToCall(sb, false);
            sb.AppendLine("Else");

            // Strictly greater emits DoPrevious; equal values fall through to the Else and emit
            // DoNext.
            sb.AppendLine("If &" + vStep + " > &" + vWizardStep);
            sb.AppendLine("Do " + base.GetPropertyValueString("DoPrevious"));
            sb.AppendLine("Else");

            sb.AppendLine("Do " + base.GetPropertyValueString("DoNext"));
            sb.AppendLine("EndIf");

            sb.AppendLine("EndIf");
            #endregion
            // The emitted code always ends by assigning the target to the current step, whichever
            // branch ran. For example, StepNumber 2 with WizardStep 4 takes the first branch and
            // then sets WizardStep to 2.
            sb.AppendLine("&" + vWizardStep + " = &" + vStep);

            return sb.ToString();
        }
        // Virtual, so a derived node can change how a step's availability is computed. The emitted
        // lines first run the step's IsStepAvailable subroutine, then copy &IsWizardStepAvailable
        // into the Available field of the Steps item at indexCode. Swapping the two lines would
        // store the value left over from the previous step.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual void DisableStepCode(StringBuilder sb, WizardStepNode wizardStep, string indexCode)
        {
            sb.AppendLine("Do " + wizardStep.GetPropertyValueString("IsStepAvailable"));
            sb.AppendLine("&" + Steps + ".Item(" + indexCode + ").Available = &" + IsWizardStepAvailable);
        }

        // Emits the conditional-step controller only when ShouldContainConditionalStep is true,
        // and returns null otherwise.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("LoadConditionalStepControler")]

        public string LoadConditionalStepController()
        {
            if (ShouldContainConditionalStep())
            {
                StringBuilder sb = new StringBuilder();
                // The outer emitted loop repeats until the current step is marked available. The
                // For walks every item of the Steps collection, with AuxIndex reset to 0 on each
                // item.
                sb.AppendLine("Do While not &" + IsWizardStepAvailable);
                sb.AppendLine("&" + Step + ".Available = True");
                sb.AppendLine("For &" + Step + " in &" + Steps);
                sb.AppendLine("&" + AuxIndex + " = 0");

                sb.AppendLine("If &" + AuxIndex + " > &" + WizardStep);
                // When steps carry conditions, the loop calls the CheckConditionsInSteps
                // subroutine to refresh availability. Without them it calls the plain step-loading
                // subroutine named by LoadStepSubroutineName.
                if (HasConditionalStep())
                {
                    sb.AppendLine("Do " + CheckConditionsInSteps);
                }
                else
                {
                    sb.AppendLine("Do " + LoadStepSubroutineName);                    
                }
                sb.AppendLine("Else");

                // When IncreaseStep is false, the emitted code counts the item in AuxIndex and
                // moves the current step back by one.
                sb.AppendLine("If not &" + IncreaseStep);
                sb.AppendLine("&" + AuxIndex + " +=1");
                // The guard keeps the step number from dropping below 1: at step 1 it stays 1, and
                // at step 3 it becomes 2.
                sb.AppendLine("If &" + WizardStep + " > 1");
                sb.AppendLine("&" + WizardStep + " -=1");
                sb.AppendLine("EndIf");
                sb.AppendLine("EndIf");
                sb.AppendLine("EndIf");

                sb.AppendLine("EndFor");
                sb.AppendLine("EndDo");
                // Emitted after the While loop closes, so the current step is advanced by one once
                // an available step has been reached.
                sb.AppendLine("&" + WizardStep + " +=1");

                return sb.ToString();
            }
            return null;
        }

        #endregion

        #region Methods implementation

        // Emits the default body of the public U_AfterComplete subroutine: a single comment line
        // and no statements.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("UserAfterCompleteSub")]
        public string GenerateAfterCompleteSub()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("// This method is excecuted after the wizard is completed.");
            return sb.ToString();
        }
        #endregion


        #region Variables implementation

        /// <summary>
        /// Loads the data type that the wizard uses.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void LoadSDTCode(StringBuilder sb)
        {
            // Appends to the caller's builder instead of returning a string, adding one line that
            // fills the wizard's structured variable by parsing the JSON in &WizardData.
            sb.AppendLine("&" + WizardSDT + ".FromJson(&" + WizardData + ")");
        }

        #endregion


        #region events

        // The Cancel event body is a bare return, emitted only when HasCancelAction is true;
        // otherwise null is returned and the event gets no generated code.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("Cancel")]
        public string GenerateCancelEvent()
        {
            if (HasCancelAction())
			{
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("return");
                return sb.ToString();
            }
            return null;
        }
        // Previous only calls the DoPrevious subroutine, so the navigation logic lives in that
        // subroutine alone.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("Previous")]
        public string GeneratePreviousEvent()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("Do " + GetPropertyValueString("DoPrevious"));
            return sb.ToString();
        }

        // Next only calls the DoNext subroutine, the same one GoToStep uses when moving forward.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("Next")]
        public string GenerateNextEvent()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("Do " + GetPropertyValueString("DoNext"));
            return sb.ToString();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("Finish")]
        public string GenerateFinishEvent()
        {
            StringBuilder sb = new StringBuilder();

            // Finish delegates to DoNext, the same subroutine as Next, rather than to a separate
            // completion routine.
            sb.AppendLine("Do " + GetPropertyValueString("DoNext"));
            return sb.ToString();
        }
        #endregion

        // Supplies the parameter list for a declared method. Only a method whose name matches
        // GlobalWizardNext gets one, the &WizardData variable; every other method gets null,
        // meaning no parameters are emitted.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetMethodParameters(Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute method)
        {
            if (method.Name.Matches("GlobalWizardNext")) { 
				                return "&" + WizardData;

            }            
            return null;            
        }
    
    }
				
}
