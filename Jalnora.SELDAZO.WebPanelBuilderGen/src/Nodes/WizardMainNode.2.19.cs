/*
 * Generates the source text for a multi-step wizard node. The attributes register the node's
 * controls, variables and methods under short keys, each paired with a name template containing
 * {InternalName}. AppendStartCode writes the start-up lines: it resets the current step, marks the
 * steps control as not completed, runs the InitializeStepsControl and InitializeWizardSDT
 * subroutines and then loads a step. The two generator methods, tagged with those same subroutine
 * names, build the subroutine bodies as strings. The steps collection built by
 * InitializeStepsControl numbers steps from 1 in child order.
 */
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.Udm.Framework;
using Jalnora.Genexus.Common.Expressions;
using Jalnora.SELDAZO.Common.Helpers;
using System.Drawing;
using LanviRa.Resources.Properties;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The first argument of each ControlDef, VariableDef and MethodDef is the key that code looks
    // up through GetControl, GetVariable or GetMethod, such as "WizardStep" or
    // "InitializeWizardSDT"; the quoted template is the name used in generated code.
    [NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(LanviRa.Resources.Icons), InternalNameVisible=false, InternalNameDescription = "Wizard")]
    [ControlDef("TableMainWizard", ControlType_Enum.Control, ControlVisibilityType_Enum.Generated, "TableMainWizard_{InternalName}", true)]
    [ControlDef("CollapsibleImageContainer", ControlType_Enum.Default, ControlVisibilityType_Enum.Generated, "CollapsibleImageContainer_{InternalName}", true)]
    [ControlDef("CollapsibleImage", ControlType_Enum.Default, ControlVisibilityType_Enum.Generated, "CollapsibleImage_{InternalName}", true)]
    [ControlDef("TitleContainerTable", ControlType_Enum.Default, ControlVisibilityType_Enum.Generated, "TitleContainerTable_{InternalName}", true)]
    [ControlDef("TitleCell", ControlType_Enum.Default, ControlVisibilityType_Enum.Generated, "TitleCell_Title_{InternalName}", true)]
    [ControlDef("TitleTextblock", ControlType_Enum.Default, ControlVisibilityType_Enum.Generated, "TextBlock_Title_{InternalName}", true)]
    [ControlDef("Description", ControlType_Enum.Default, ControlVisibilityType_Enum.Generated, "Description_{InternalName}", true)]
    [ControlDef("Icon", ControlType_Enum.Default, ControlVisibilityType_Enum.Generated, "Icon_{InternalName}", true)]
    [ControlDef("SELDAZOWizardStepsUC", ControlType_Enum.Default, ControlVisibilityType_Enum.Generated, "SELDAZOWizardStepsUC_{InternalName}", true)]
    [ControlDef("WizardStepComponent", ControlType_Enum.Default, ControlVisibilityType_Enum.Generated, "StepComponent_{InternalName}", true)]
    [ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Control, ControlVisibilityType_Enum.Generated, "ResponsiveTable_MainAttributes_{InternalName}", true)]
    [ControlDef("Previous", ControlType_Enum.Default, ControlVisibilityType_Enum.Generated, "Previous_{InternalName}", true)]
    [ControlDef("Next", ControlType_Enum.Default, ControlVisibilityType_Enum.Generated, "Next_{InternalName}", true)]
    [ControlDef("Cancel", ControlType_Enum.Default, ControlVisibilityType_Enum.Generated, "Cancel_{InternalName}", true)]
    [ControlDef("Finish", ControlType_Enum.Default, ControlVisibilityType_Enum.Generated, "Finish_{InternalName}", true)]

    [VariableDef("Step", VariableVisibilityType_Enum.Generated, "Step_{InternalName}", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Generated, "WizardData_{InternalName}", true)]
    [VariableDef("WizardStep", VariableVisibilityType_Enum.Generated, "WizardStep_{InternalName}", true)]
    [VariableDef("StepNumber", VariableVisibilityType_Enum.Generated, "StepNumber_{InternalName}", true)]
    [VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.Generated, "IsWizardStepAvailable_{InternalName}", true)]
    [VariableDef("Steps", VariableVisibilityType_Enum.Generated, "Steps_{InternalName}", true)]
    [VariableDef("IncreaseStep", VariableVisibilityType_Enum.Generated, "IncreaseStep_{InternalName}", true)]
    [VariableDef("IsValidWizard", VariableVisibilityType_Enum.Generated, "IsValid_{InternalName}", true)]
    [VariableDef("WizardSDT", VariableVisibilityType_Enum.Generated, "WizardSDT_{InternalName}", true)]
    [VariableDef("IsFinish", VariableVisibilityType_Enum.Generated, "IsFinish_{InternalName}", true)]
    [VariableDef("AuxIndex", VariableVisibilityType_Enum.Generated, "Index_{InternalName}", true)]

    [MethodDef("ToggleSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Generated, "'ToggleCollapsibleSection({InternalName})'", true)]
    [MethodDef("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Generated, "TextBlock_Title_{InternalName}.Click", true)]
    [MethodDef("CollapsibleImageClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Generated, "CollapsibleImage_{InternalName}.Click", true)]
    [MethodDef("Next", MethodType_Enum.Event, MethodVisibilityType_Enum.Generated, "'Next({InternalName})'", true)]
    [MethodDef("Previous", MethodType_Enum.Event, MethodVisibilityType_Enum.Generated, "'Previous({InternalName})'", true)]
    [MethodDef("Cancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Generated, "'Cancel({InternalName})'", true)]
    [MethodDef("Finish", MethodType_Enum.Event, MethodVisibilityType_Enum.Generated, "'Finish({InternalName})'", true)]

    [MethodDef("LoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Generated, "'LoadStep({InternalName})'", true)]
    [MethodDef("GoToStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Generated, "'GoToStep({InternalName})'", true)]
    [MethodDef("LoadConditionalStepControler", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Generated, "'LoadConditionalStepController({InternalName})'", true)]
    [MethodDef("DoNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Generated, "'DoNext({InternalName})'", true)]
    [MethodDef("DoPrevious", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Generated, "'DoPrevious({InternalName})'", true)]
    [MethodDef("UserAfterCompleteSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hidden, "'U_AfterComplete({InternalName})'", true)]
    [MethodDef("UserBeforeCompleteWizard", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hidden, "'U_BeforeComplete({InternalName})'", true)]
    [MethodDef("UserLoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hidden, "'U_LoadStep({InternalName})'", true)]
    [MethodDef("InitializeWizardSDT", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hidden, "'U_InitializeWizardSDT({InternalName})'", true)]

    [MethodDef("GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.Generated, "GlobalEvents.SELDAZO_WizardNext", true)]
    [MethodDef("U_GlobalWizardNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hidden, "'U_WizardNext'", true)]

    public partial class WizardMainNode : BaseDesignerNode
        , IAbstractWebFormGenerator
        , INodeGetDefaultValue
        , Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands
        , IVariablesGenerator
        , IMethodsGenerator
        , INodeIsVisibleProperty
        , IDynamicMethodsGenerator
        , ICardComponent
    {
        // Appends the wizard's start-up statements to sb; the order matters because the step
        // loaded last relies on the step counter, the steps collection and the wizard data being
        // set up first.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void AppendStartCode(StringBuilder sb)
        {
            // The step counter starts at 1; if GetVariable("WizardStep") yields WizardStep_Main,
            // the emitted line is "&WizardStep_Main = 1".
            sb.AppendLine("&" + GetVariable("WizardStep") + " = 1");
            // Resets the completion flag on the steps user control so the wizard starts in the
            // incomplete state.
            sb.AppendLine(GetControl("SELDAZOWizardStepsUC") + ".WizardCompleted = False");
            // The steps collection is built before the wizard data subroutine and the step load,
            // so both see every registered step.
            sb.AppendLine("Do " + GetMethod("InitializeStepsControl"));
            sb.AppendLine("Do " + GetMethod("InitializeWizardSDT"));
            // Emitted after both initialisation calls so the generated step load runs only once
            // the collection and data exist.
            LoadStepMethodToCall(sb, true);
        }

        // Builds the body of the InitializeStepsControl subroutine: it clears the steps
        // collection, then adds one entry per WizardStepNode child and possibly one more for the
        // after-complete panel.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("InitializeStepsControl")]
        public string GenerateInitializeStepsControlSub()
        {
            StringBuilder sb = new StringBuilder();

            // GetVariable's result is cast to string because these names are concatenated straight
            // into generated lines.
            string stepsCollectionA = (string)GetVariable("Steps");
            string stepSDTA = (string)GetVariable("Step");

            // Emitted before the null check, so a wizard with no WizardStepsNode child still gets
            // a subroutine that leaves the collection empty.
            sb.AppendLine("&" + stepsCollectionA + " = new()");

            // Step numbers are 1-based and follow the order in which GetChildrenByType returns the
            // step nodes.
            int currentStep = 1;

            WizardStepsNode stepsNode = GetChildByType<WizardStepsNode>();
            if (stepsNode == null)
                return sb.ToString();

            foreach (WizardStepNode step in stepsNode.GetChildrenByType<WizardStepNode>())
            {
                // A new Step is created before each group of field assignments and the Add call.
                sb.AppendLine("&" + stepSDTA + " = new()");
                // With three WizardStepNode children this emits StepNumber = 1, 2 and 3 in turn,
                // leaving currentStep at 4.
                sb.AppendLine(string.Format("&{0}.StepNumber = {1}", stepSDTA, currentStep));
                // The step's display name comes from the child's AFPContextName and is written
                // inside double quotes.
                sb.AppendLine("&" + stepSDTA + ".StepName " + "= \"" + step.AFPContextName + "\"");
                // Every generated step starts as available.
                sb.AppendLine("&" + stepSDTA + ".Available " + "= True");
                sb.AppendLine("&" + stepsCollectionA + ".Add(&" + stepSDTA + ")");

                // Incremented after each Add so the next step, or the after-complete step, gets
                // the following number.
                currentStep++;
            }

            // An extra final step is added only when AfterCompletePanelAsNewStep is set and
            // AfterCompletePanel is a WebPanel. Continuing the three-step example, it gets
            // StepNumber 4 and the AfterCompletePanelTitle as its name.
            if (AfterCompletePanelAsNewStep && AfterCompletePanel as WebPanel != null)
            {
                // This mirrors the per-step block; currentStep is not incremented afterwards
                // because nothing follows this step.
                sb.AppendLine("&" + stepSDTA + " = new()");
                sb.AppendLine(string.Format("&{0}.StepNumber = {1}", stepSDTA, currentStep));
                sb.AppendLine("&" + stepSDTA + ".StepName " + "= \"" + AfterCompletePanelTitle + "\"");
                sb.AppendLine("&" + stepSDTA + ".Available " + "= True");
                sb.AppendLine("&" + stepsCollectionA + ".Add(&" + stepSDTA + ")");
            }

            // The finished text is returned rather than appended, unlike AppendStartCode, which
            // writes into the caller's builder.
            return sb.ToString();
        }

        // Builds the default body of the hidden InitializeWizardSDT subroutine, which
        // AppendStartCode calls before the first step loads.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("InitializeWizardSDT")]
        public string GenerateInitializeWizardSDT()
        {
            StringBuilder sb = new StringBuilder();
            // The body is only two comment lines, telling the user where WizardSDT can be filled
            // with preset wizard data.
            sb.AppendLine("// This method is executed before the first step is created.");
            // The comment names the actual generated variable, taken from
            // GetVariable("WizardSDT"), so it matches this node's InternalName.
            sb.AppendLine("// In this method &" + GetVariable("WizardSDT") + " can be initialized to pre load Wizard Data.");
            return sb.ToString();
        }
    }
}
