/*
 * Builds the source text of a wizard's start code and subroutines as plain strings, using the
 * names registered in the class attributes. AppendStartCode emits the startup sequence: set the
 * current step to 1, reset the steps control, build the step list, run the user's data
 * initialization, then load the step. GenerateInitializeStepsControlSub walks the child step nodes
 * to emit one step record per step. GenerateLoadStepSub walks the same children in the same order
 * to emit a Do Case over the current step number, so position N in one list matches case N in the
 * other. One extra position after the last step represents the completed wizard.
 */
using System;
using System.Linq;
using System.Text;
using Artech.Common.Helpers.Structure;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using LanviRa.Resources;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common;
using Artech.GXplorer.Common;
using System.Drawing;
using System.Windows.Forms;
using Jalnora.SELDAZO.WebPanelBuilderGen.UI.Forms;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Abstraction;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Methods;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Attribute;
using Artech.Genexus.Common.Objects;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The first argument of each ControlDef, VariableDef and MethodDef is the key that the
    // generator methods below pass to GetDesignerControl, GetDesignerVariable and MethodName, such
    // as "Next", "WizardStep" or "UserLoadStep". Renaming a key here without changing those
    // lookups leaves them without a match.
    [NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Wizard")]
    [ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Responsive, ControlVisibilityType_Enum.Public, "ResponsiveTable_MainAttributes_{InternalName}", true)]
    [ControlDef("TableMainWizard", ControlType_Enum.Responsive, ControlVisibilityType_Enum.Public, "TableMainWizard_{InternalName}", true)]
    [ControlDef("TitleContainerTable", ControlType_Enum.Otro, ControlVisibilityType_Enum.Public, "TitleContainerTable_{InternalName}", true)]
    [ControlDef("TitleCell", ControlType_Enum.Otro, ControlVisibilityType_Enum.Public, "TitleCell_Title_{InternalName}", true)]
    [ControlDef("TitleTextblock", ControlType_Enum.Otro, ControlVisibilityType_Enum.Public, "TextBlock_Title_{InternalName}", true)]
    [ControlDef("Cancel", ControlType_Enum.Otro, ControlVisibilityType_Enum.Public, "Cancel_{InternalName}", true)]
    [ControlDef("Previous", ControlType_Enum.Otro, ControlVisibilityType_Enum.Public, "Previous_{InternalName}", true)]
    [ControlDef("Next", ControlType_Enum.Otro, ControlVisibilityType_Enum.Public, "Next_{InternalName}", true)]
    [ControlDef("Finish", ControlType_Enum.Otro, ControlVisibilityType_Enum.Public, "Finish_{InternalName}", true)]
    [ControlDef("K2BWizardStepsUC", ControlType_Enum.Otro, ControlVisibilityType_Enum.Public, "K2BWizardStepsUC_{InternalName}", true)]
    [ControlDef("WizardStepComponent", ControlType_Enum.Otro, ControlVisibilityType_Enum.Public, "StepComponent_{InternalName}", true)]
    [ControlDef("Description", ControlType_Enum.Otro, ControlVisibilityType_Enum.Public, "Description_{InternalName}", true)]
    [ControlDef("Icon", ControlType_Enum.Otro, ControlVisibilityType_Enum.Public, "Icon_{InternalName}", true)]
    [ControlDef("CollapsibleImage", ControlType_Enum.Otro, ControlVisibilityType_Enum.Public, "CollapsibleImage_{InternalName}", true)]
    [ControlDef("CollapsibleImageContainer", ControlType_Enum.Otro, ControlVisibilityType_Enum.Public, "CollapsibleImageContainer_{InternalName}", true)]
    [VariableDef("IsValidWizard", VariableVisibilityType_Enum.Public, "IsValid_{InternalName}", true)]
    [VariableDef("WizardSDT", VariableVisibilityType_Enum.Public, "WizardSDT_{InternalName}", true)]
    [VariableDef("WizardStep", VariableVisibilityType_Enum.Public, "WizardStep_{InternalName}", true)]
    [VariableDef("StepNumber", VariableVisibilityType_Enum.Public, "StepNumber_{InternalName}", true)]
    [VariableDef("AuxIndex", VariableVisibilityType_Enum.Public, "Index_{InternalName}", true)]
    [VariableDef("Step", VariableVisibilityType_Enum.Public, "Step_{InternalName}", true)]
    [VariableDef("IncreaseStep", VariableVisibilityType_Enum.Public, "IncreaseStep_{InternalName}", true)]
    [VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.Public, "IsWizardStepAvailable_{InternalName}", true)]
    [VariableDef("IsFinish", VariableVisibilityType_Enum.Public, "IsFinish_{InternalName}", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Public, "WizardData_{InternalName}", true)]
    [VariableDef("Steps", VariableVisibilityType_Enum.Public, "Steps_{InternalName}", true)]
    [MethodDef("InitializeWizardSDT", MethodType_Enum.Dr, MethodVisibilityType_Enum.Private, "'U_InitializeWizardSDT({InternalName})'", true)]
    [MethodDef("LoadStep", MethodType_Enum.Dr, MethodVisibilityType_Enum.Public, "'LoadStep({InternalName})'", true)]
    [MethodDef("LoadConditionalStepControler", MethodType_Enum.Dr, MethodVisibilityType_Enum.Public, "'LoadConditionalStepController({InternalName})'", true)]
    [MethodDef("UserLoadStep", MethodType_Enum.Dr, MethodVisibilityType_Enum.Private, "'U_LoadStep({InternalName})'", true)]
    [MethodDef("UserAfterCompleteSub", MethodType_Enum.Dr, MethodVisibilityType_Enum.Private, "'U_AfterComplete({InternalName})'", true)]
    [MethodDef("UserBeforeCompleteWizard", MethodType_Enum.Dr, MethodVisibilityType_Enum.Private, "'U_BeforeComplete({InternalName})'", true)]
    [MethodDef("InitializeStepsControl", MethodType_Enum.Dr, MethodVisibilityType_Enum.Private, "'U_InitializeStepsControl({InternalName})'", true)]
    [MethodDef("CollapsibleImageClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "CollapsibleImage_{InternalName}.Click", true)]
    [MethodDef("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "TextBlock_Title_{InternalName}.Click", true)]
    [MethodDef("Cancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Cancel({InternalName})'", true)]
    [MethodDef("Next", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Next({InternalName})'", true)]
    [MethodDef("Previous", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Previous({InternalName})'", true)]
    [MethodDef("DoNext", MethodType_Enum.Dr, MethodVisibilityType_Enum.Public, "'DoNext({InternalName})'", true)]
    [MethodDef("GoToStep", MethodType_Enum.Dr, MethodVisibilityType_Enum.Public, "'GoToStep({InternalName})'", true)]
    [MethodDef("DoPrevious", MethodType_Enum.Dr, MethodVisibilityType_Enum.Public, "'DoPrevious({InternalName})'", true)]
    [MethodDef("Finish", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Finish({InternalName})'", true)]
    [MethodDef("ToggleSubroutine", MethodType_Enum.Dr, MethodVisibilityType_Enum.Public, "'ToggleCollapsibleSection({InternalName})'", true)]
    [MethodDef("GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.K2B_WizardNext", true)]
    [MethodDef("U_GlobalWizardNext", MethodType_Enum.Dr, MethodVisibilityType_Enum.Private, "'U_WizardNext'", true)]
    public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
    {
        // The emitted order matters: the step number and the steps control must be set before the
        // step is loaded. The final call passes sb and true on to LoadStepMethodToCall, which
        // appends the load call itself.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void AppendStartCode(StringBuilder sb)
        {
            // Starting at 1 makes the first "Case &WizardStep = 1" branch from GenerateLoadStepSub
            // match on the first load.
            sb.AppendLine("&" + this.K2B().GetDesignerVariable("WizardStep") + " = 1");
            // Clears the completed flag that the extra final case in GenerateLoadStepSub sets to
            // True.
            sb.AppendLine(K2B().GetDesignerControl("K2BWizardStepsUC") + ".WizardCompleted = False");
            sb.AppendLine("Do " + K2B().MethodName("InitializeStepsControl"));
            sb.AppendLine("Do " + K2B().MethodName("InitializeWizardSDT"));
            this.LoadStepMethodToCall(sb, true);
        }

        // The generated body holds only two comment lines, which give the user an empty place to
        // pre-fill the wizard data before the first step is created.
        [BaseDesignerNodeMethodImplementer("InitializeWizardSDT")]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GenerateInitializeWizardSDT()
        {
            StringBuilder code = new StringBuilder();

            code.AppendLine("// This method is executed before the first step is created.");
            code.AppendLine("// In this method &" + K2B().GetDesignerVariable("WizardSDT") + " can be initialized to pre load Wizard Data.");

            return code.ToString();
        }

        // Emits code that fills the Steps collection with one record per WizardStepNode child,
        // numbered in child order, for the steps control to display.
        [BaseDesignerNodeMethodImplementer("InitializeStepsControl")]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GenerateInitializeStepsControlSub()
        {
            StringBuilder code;
            string stepsVariableName, stepVariableName;
            int positionCounter;

            code = new StringBuilder();

            stepsVariableName = K2B().GetDesignerVariable("Steps");
            stepVariableName = K2B().GetDesignerVariable("Step");

            // Recreating the collection first means running the subroutine again rebuilds the list
            // instead of appending duplicate records.
            code.AppendLine("&" + stepsVariableName + " = new()");

            positionCounter = 1;

            WizardStepsNode steps = GetChildByType<WizardStepsNode>();
            // Without a WizardStepsNode child, the output is only the empty collection, and no
            // after-complete record is added either, because that check sits inside this block.
            if (steps != null)
            {
                foreach (WizardStepNode step in steps.GetChildrenByType<WizardStepNode>())
                {
                    code.AppendLine("&" + stepVariableName + " = new()");
                    // With three step children, the records get StepNumber 1, 2 and 3. An
                    // after-complete record would then get 4, because positionCounter has already
                    // moved past the last step.
                    code.AppendLine(string.Format("&{0}.StepNumber = {1}", stepVariableName, positionCounter));
                    code.AppendLine("&" + stepVariableName + ".StepName = " + step.StepName.ToLiteral());
                    code.AppendLine("&" + stepVariableName + ".Available = True");
                    code.AppendLine("&" + stepsVariableName + ".Add(&" + stepVariableName + ")");
                    positionCounter++;
                }

                // All three conditions must hold: the flag is set, a panel is referenced, and that
                // reference resolves to a WebPanel in the working version. Otherwise no record is
                // added for the after-complete page.
                if (AfterCompletePanelAsNewStep && AfterCompletePanel != null && (AfterCompletePanel.Get(this.KBase().WorkingVersion) as WebPanel) != null)
                {
                    code.AppendLine("&" + stepVariableName + " = new()");
                    code.AppendLine(string.Format("&{0}.StepNumber = {1}", stepVariableName, positionCounter));
                    code.AppendLine("&" + stepVariableName + ".StepName = " + AfterCompletePanelTitle.ToLiteral());
                    code.AppendLine("&" + stepVariableName + ".Available = True");
                    code.AppendLine("&" + stepsVariableName + ".Add(&" + stepVariableName + ")");
                }
            }

            return code.ToString();
        }

        // Produces the LoadStep subroutine: it first resets the button visibility to mid-wizard
        // defaults, then adds one Case per step and a final completion case, and always ends with
        // a call to the user's load hook.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("LoadStep")]
        public string GenerateLoadStepSub()
        {
            StringBuilder code;
            string btnNext, btnPrevious, btnFinish, btnCancel, wizardSDT;
            bool hasCancel;
            WizardStepsNode stepsNode;

            code = new StringBuilder();

            btnNext = (string)this.K2B().GetDesignerControl("Next");
            btnPrevious = (string)this.K2B().GetDesignerControl("Previous");
            btnFinish = (string)this.K2B().GetDesignerControl("Finish");
            // When there is no cancel action, btnCancel stays empty and is only read inside the
            // hasCancel branches, so no Cancel visibility line is emitted at all.
            hasCancel = HasCancelAction();
            btnCancel = (!hasCancel) ? string.Empty : (string)this.K2B().GetDesignerControl("Cancel");

            // Every component creation receives the wizard data as JSON. The "&{2}" in the format
            // strings below yields "&" plus the variable name plus ".ToJson()".
            wizardSDT = (string)this.K2B().GetDesignerVariable("WizardSDT") + ".ToJson()";

            // These defaults fit a middle step. The Case branches below override only what differs
            // for the first step, the last step or the completion case.
            code.AppendLine(btnNext + ".Visible = True");
            code.AppendLine(btnPrevious + ".Visible = True");
            code.AppendLine(btnFinish + ".Visible = False");
            code.AppendLine("&" + this.K2B().GetDesignerVariable("IsFinish") + " = False");
            if (hasCancel)
            {
                code.AppendLine(btnCancel + ".Visible = True");
            }

            code.AppendLine("Do Case");

            if ((stepsNode = GetChildByType<WizardStepsNode>()) != null)
            {
                int positionCounter = 1;
                // The step count is taken up front so the loop can recognize the last step by
                // comparing it with positionCounter.
                int stepsCount = stepsNode.GetChildrenByType<WizardStepNode>().Count();

                foreach (WizardStepNode wizardStep in stepsNode.GetChildrenByType<WizardStepNode>())
                {
                    code.AppendLine(string.Format("Case &{0} = {1}", this.K2B().GetDesignerVariable("WizardStep"), positionCounter));
                    code.AppendLine(string.Format("{0}.Object = {1}.Create(&{2})", this.K2B().GetDesignerControl("WizardStepComponent"), wizardStep.StepPanel.Get(this.KBase().WorkingVersion).Name, wizardSDT));

                    // In a single-step wizard, both this branch and the last-step branch apply to
                    // case 1. Previous and Next are hidden, Finish is shown and IsFinish becomes
                    // True.
                    if (positionCounter == 1)
                    {
                        code.AppendLine(btnPrevious + ".Visible = False");
                    }

                    // The last real step swaps Next for Finish and sets IsFinish, so the generated
                    // code can tell that completing this step finishes the wizard.
                    if (positionCounter == stepsCount)
                    {
                        code.AppendLine(btnNext + ".Visible = False");
                        code.AppendLine(btnFinish + ".Visible = True");
                        code.AppendLine("&" + this.K2B().GetDesignerVariable("IsFinish") + " = True");
                    }

                    positionCounter++;
                }

                // After the loop, positionCounter is stepsCount + 1, so with three steps this case
                // is "= 4". It is emitted even when no after-complete panel is set, in which case
                // it only updates visibility and completion.
                code.AppendLine(string.Format("Case &{0} = {1}", this.K2B().GetDesignerVariable("WizardStep"), positionCounter));
                // Unlike the check in GenerateInitializeStepsControlSub, this one tests neither
                // AfterCompletePanelAsNewStep nor whether the object is a WebPanel. It only
                // requires a referenced object that resolves in the working version.
                if (AfterCompletePanel != null && AfterCompletePanel.Get(this.KBase().WorkingVersion) != null)
                {
                    code.AppendLine(string.Format("{0}.Object = {1}.Create(&{2})", this.K2B().GetDesignerControl("WizardStepComponent"), AfterCompletePanel.Get(this.KBase().WorkingVersion).Name, wizardSDT));
                }

                if (hasCancel)
                {
                    code.AppendLine(btnCancel + ".Visible = False");
                }
                // In the completion case, all navigation buttons are hidden. Finish keeps the
                // hidden default set before Do Case.
                code.AppendLine(btnNext + ".Visible = False");
                code.AppendLine(btnPrevious + ".Visible = False");
                // Marks the steps control as completed and then runs the user's after-complete
                // hook, so the hook sees the completed state.
                code.AppendLine(K2B().GetDesignerControl("K2BWizardStepsUC") + ".WizardCompleted = True");
                code.AppendLine("Do " + this.K2B().MethodName("UserAfterCompleteSub"));

                code.AppendLine("EndCase");
            }

            // The user's load hook sits outside the Case, so it runs after whichever step or
            // completion branch matched. It also runs when no branch matched.
            code.AppendLine("Do " + this.K2B().MethodName("UserLoadStep"));
            return code.ToString();
        }
    }
}
