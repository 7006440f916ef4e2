/*
 * Builds, as text, the panel code for a wizard node: the start code, a subroutine that fills the
 * step collection, a stub that initializes the wizard SDT, and a LoadStep subroutine that picks
 * the component and button states for the current step. The attributes declare variables, controls
 * and methods by logical key, and the generators get their concrete names through GetVariableName,
 * GetControlName and GetMethodName. The start code sets the step to 1, runs InitializeStepsControl
 * and then InitializeWizardSDT, and only after that adds the step load. Both the collection and
 * the LoadStep cases number steps from 1 in child order, so the two lists line up.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Collections;
using Artech.Common.Helpers.Structure;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Common.Helpers.Errors;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common.BasicNodes;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Entities;
using Artech.Genexus.Common.Types;
using Artech.Common.Helpers.Types;
using Artech.Genexus.Common;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.ObjectDesigner.Nodes.Components;
using Jalnora.SELDAZO.ObjectDesigner.Nodes.SDPanel;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.Common.BasicNodes.Structure;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Every name template carries {InternalName}, so two wizard nodes on the same panel get
    // different variable, control and subroutine names. The generators below refer only to the
    // logical keys, such as "WizardStep", "Next" or "UserLoadStep", and never to the templates.
    [NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Wizard")]
    [VariableDef("IncreaseStep", VariableVisibilityType_Enum.Protected, "IncreaseStep_{InternalName}", true)]
    [ControlDef("Cancel", ControlType_Enum.Common, ControlVisibilityType_Enum.Protected, "Cancel_{InternalName}", true)]
    [ControlDef("Next", ControlType_Enum.Common, ControlVisibilityType_Enum.Protected, "Next_{InternalName}", true)]
    [ControlDef("Previous", ControlType_Enum.Common, ControlVisibilityType_Enum.Protected, "Previous_{InternalName}", true)]
    [ControlDef("Finish", ControlType_Enum.Common, ControlVisibilityType_Enum.Protected, "Finish_{InternalName}", true)]
    [ControlDef("Description", ControlType_Enum.Common, ControlVisibilityType_Enum.Protected, "Description_{InternalName}", true)]
    [MethodDef("UserLoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_LoadStep({InternalName})'", true)]
    [MethodDef("LoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'LoadStep({InternalName})'", true)]
    [MethodDef("ToggleSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'ToggleCollapsibleSection({InternalName})'", true)]
    [MethodDef("UserAfterCompleteSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_AfterComplete({InternalName})'", true)]
    [MethodDef("GoToStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'GoToStep({InternalName})'", true)]
    [MethodDef("DoPrevious", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'DoPrevious({InternalName})'", true)]
    [MethodDef("UserBeforeCompleteWizard", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_BeforeComplete({InternalName})'", true)]
    [MethodDef("DoNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'DoNext({InternalName})'", true)]
    [MethodDef("Cancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'Cancel({InternalName})'", true)]
    [MethodDef("InitializeWizardSDT", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_InitializeWizardSDT({InternalName})'", true)]
    [MethodDef("GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "GlobalEvents.SELDAZO_WizardNext", true)]
    [MethodDef("Next", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'Next({InternalName})'", true)]
    [MethodDef("Previous", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'Previous({InternalName})'", true)]
    [MethodDef("Finish", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'Finish({InternalName})'", true)]
    [MethodDef("CollapsibleImageClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "CollapsibleImage_{InternalName}.Click", true)]
    [MethodDef("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "TextBlock_Title_{InternalName}.Click", true)]
    [MethodDef("U_GlobalWizardNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_WizardNext'", true)]
    [MethodDef("LoadConditionalStepControler", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'LoadConditionalStepController({InternalName})'", true)]
    [VariableDef("StepNumber", VariableVisibilityType_Enum.Protected, "StepNumber_{InternalName}", true)]
    [VariableDef("AuxIndex", VariableVisibilityType_Enum.Protected, "Index_{InternalName}", true)]
    [VariableDef("IsValidWizard", VariableVisibilityType_Enum.Protected, "IsValid_{InternalName}", true)]
    [ControlDef("SELDAZOWizardStepsUC", ControlType_Enum.Common, ControlVisibilityType_Enum.Protected, "SELDAZOWizardStepsUC_{InternalName}", true)]

    [VariableDef("WizardData", VariableVisibilityType_Enum.Protected, "WizardData_{InternalName}", true)]
    [VariableDef("WizardSDT", VariableVisibilityType_Enum.Protected, "WizardSDT_{InternalName}", true)]
    [VariableDef("Step", VariableVisibilityType_Enum.Protected, "Step_{InternalName}", true)]
    [VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.Protected, "IsWizardStepAvailable_{InternalName}", true)]
    [VariableDef("IsFinish", VariableVisibilityType_Enum.Protected, "IsFinish_{InternalName}", true)]
    [VariableDef("WizardStep", VariableVisibilityType_Enum.Protected, "WizardStep_{InternalName}", true)]
    [VariableDef("Steps", VariableVisibilityType_Enum.Protected, "Steps_{InternalName}", true)]
    [ControlDef("TitleCell", ControlType_Enum.Common, ControlVisibilityType_Enum.Protected, "TitleCell_Title_{InternalName}", true)]
    [ControlDef("TitleTextblock", ControlType_Enum.Common, ControlVisibilityType_Enum.Protected, "TextBlock_Title_{InternalName}", true)]
    [ControlDef("TitleContainerTable", ControlType_Enum.Common, ControlVisibilityType_Enum.Protected, "TitleContainerTable_{InternalName}", true)]
    [ControlDef("Icon", ControlType_Enum.Common, ControlVisibilityType_Enum.Protected, "Icon_{InternalName}", true)]
    [ControlDef("TableMainWizard", ControlType_Enum.Web, ControlVisibilityType_Enum.Protected, "TableMainWizard_{InternalName}", true)]
    [ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Web, ControlVisibilityType_Enum.Protected, "ResponsiveTable_MainAttributes_{InternalName}", true)]
    [ControlDef("CollapsibleImageContainer", ControlType_Enum.Common, ControlVisibilityType_Enum.Protected, "CollapsibleImageContainer_{InternalName}", true)]
    [ControlDef("CollapsibleImage", ControlType_Enum.Common, ControlVisibilityType_Enum.Protected, "CollapsibleImage_{InternalName}", true)]
    [ControlDef("WizardStepComponent", ControlType_Enum.Common, ControlVisibilityType_Enum.Protected, "StepComponent_{InternalName}", true)]

    public partial class WizardMainNode : BaseDesignerNode,
                                  IAbstractWebFormGenerator,
                                  INodeGetDefaultValue,
                                  IGetCommands,
                                  IVariablesGenerator,
                                  IMethodsGenerator,
                                  INodeIsVisibleProperty,
                                  IDynamicMethodsGenerator, ICardComponent
    {
        #region Interface Methods

        // The order of the emitted lines matters. WizardStep is set to 1 first, so the first Case
        // of LoadStep is the one that matches. WizardCompleted is reset to False because LoadStep
        // sets it to True only in its completion case. LoadStepMethodToCall runs last, with true,
        // so whatever it emits comes after the step collection and the SDT have been set up.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AppendStartCode(StringBuilder sb)
        {
            WizardHelper.AppendLoadParameters(sb, this, KBObject);
            sb.AppendLine("&" + GetVariableName("WizardStep") + " = 1");
            sb.AppendLine(GetControlName("SELDAZOWizardStepsUC") + ".WizardCompleted = False");
            sb.AppendLine("Do " + GetMethodName("InitializeStepsControl"));
            sb.AppendLine("Do " + GetMethodName("InitializeWizardSDT"));
            LoadStepMethodToCall(sb, true);
        }

        // Emits code that rebuilds the Steps collection from scratch. It adds one item for each
        // WizardStepNode child, numbered from 1 in child order and named by its quoted Title. For
        // example, three steps give StepNumber 1, 2 and 3, and an after-complete panel shown as a
        // step gets 4. With no WizardStepsNode, only the line that empties the collection is
        // emitted.
        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("InitializeStepsControl")]
        public string GenerateInitializeStepsControlSub()
        {
            StringBuilder intStepSB = new StringBuilder();

            string stepCollectionPref = GetVariableName("Steps");
            string stepPref = GetVariableName("Step");

            intStepSB.AppendLine("&" + stepCollectionPref + " = new()");

            int stepNumber = 1;

            WizardStepsNode stepsNode = GetChildByType<WizardStepsNode>();

            if (stepsNode != null)
            {
                foreach (WizardStepNode step in stepsNode.GetChildrenByType<WizardStepNode>())
                {
                    // The Step variable is assigned new() before each Add. Each item added to the
                    // collection therefore starts as a fresh object rather than a reuse of the
                    // previous one.
                    intStepSB.AppendLine("&" + stepPref + " = new()");
                    intStepSB.AppendLine(String.Format("&{0}.StepNumber = {1}", stepPref, stepNumber));
                    intStepSB.AppendLine("&" + stepPref + ".StepName = " + CodeHelper.QuoteString(step.Title));
                    intStepSB.AppendLine("&" + stepPref + ".Available = True");
                    intStepSB.AppendLine("&" + stepCollectionPref + ".Add(&" + stepPref + ")");
                    stepNumber = stepNumber + 1;
                }

                // The extra step is added only when the flag is set and AfterCompletePanel
                // resolves in the model to a WebPanel. Any other object type, or a reference that
                // does not resolve, adds no step. stepNumber is not increased afterwards, because
                // this is always the final item.
                if (AfterCompletePanelAsNewStep && AfterCompletePanel != null
                    && (ObjectHelper.GetObject(AfterCompletePanel, KBObject.Model) as WebPanel) != null)
                {
                    intStepSB.AppendLine("&" + stepPref + " = new()");
                    intStepSB.AppendLine(String.Format("&{0}.StepNumber = {1}", stepPref, stepNumber));
                    intStepSB.AppendLine("&" + stepPref + ".StepName = " + CodeHelper.QuoteString(AfterCompletePanelTitle));
                    intStepSB.AppendLine("&" + stepPref + ".Available = True");
                    intStepSB.AppendLine("&" + stepCollectionPref + ".Add(&" + stepPref + ")");
                }
            }

            return intStepSB.ToString();
        }

        // The generated body holds only two comment lines that name the WizardSDT variable and
        // contains no statements. The start code runs this subroutine after InitializeStepsControl
        // and before the step is loaded, so anything added here can prefill the SDT before the
        // first component is created.
        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("InitializeWizardSDT")]
        public string GenerateInitializeWizardSDT()
        {
            StringBuilder intStepSB = new StringBuilder();
            intStepSB.AppendLine("// This method is executed before the first step is created.");
            intStepSB.AppendLine("// In this method &" + GetVariableName("WizardSDT") + " can be initialized to pre load Wizard Data.");
            return intStepSB.ToString();
        }

        // Emits a Do Case on WizardStep. Before the Case, Next and Previous are shown, Finish is
        // hidden, IsFinish is cleared and Cancel is shown if the node has one. Each case then
        // overrides only what differs. With three steps, Case 1 hides Previous, Case 3 hides Next,
        // shows Finish and sets IsFinish, and Case 4 is the completion case. With a single step,
        // Case 1 applies both the first-step and the last-step changes.
        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("LoadStep")]
        public string GenerateLoadStepSub()
        {
            StringBuilder intUserLoadStep = new StringBuilder();

            string showPref = GetControlName("Next");
            string hidePref = GetControlName("Previous");
            string finishPref = GetControlName("Finish");
            bool hasCancel = HasCancelAction();
            // cancelPref stays empty when there is no cancel action. Every line that uses it is
            // guarded by the same hasCancel test, so an empty control name is never written into
            // the output.
            string cancelPref = String.Empty;
            if (hasCancel)
                cancelPref = GetControlName("Cancel");

            // This text becomes the argument to each Create call, written as
            // &WizardSDT_<name>.ToJson(). Every step component therefore receives the wizard data
            // serialized as JSON.
            string sdt = GetVariableName("WizardSDT") + ".ToJson()";
            int cases;

            intUserLoadStep.AppendLine(showPref + ".Visible = True");
            intUserLoadStep.AppendLine(hidePref + ".Visible = True");
            intUserLoadStep.AppendLine(finishPref + ".Visible = False");
            intUserLoadStep.AppendLine("&" + GetVariableName("IsFinish") + " = False");
            if (hasCancel)
                intUserLoadStep.AppendLine(cancelPref + ".Visible = True");

            intUserLoadStep.AppendLine("Do Case");

            WizardStepsNode wizardSteps = GetChildByType<WizardStepsNode>();

            cases = 1;
            // The children are counted in a separate pass so that the loop can detect the last
            // step. The last-step case is marked only when the loop reaches the same count.
            int stepCount = wizardSteps != null ? wizardSteps.GetChildrenByType<WizardStepNode>().Count() : 0;

            // Without a WizardStepsNode, the Do Case ... EndCase block contains no Case at all.
            // Only the default visibility lines and the UserLoadStep call take effect.
            if (wizardSteps != null)
            {
                foreach (WizardStepNode step in wizardSteps.GetChildrenByType<WizardStepNode>())
                {
                    intUserLoadStep.AppendLine(String.Format("Case &{0} = {1}", GetVariableName("WizardStep"), cases));
                    // The component is created only when the step's Component resolves in the
                    // model. The resolved object's Name becomes the component that is created.
                    var stepObject = step.Component != null ? ObjectHelper.GetObject(step.Component, KBObject.Model) : null;
                    // A step whose Component is null or does not resolve still gets its Case and
                    // its button settings. It just assigns no new object to the component control.
                    if (stepObject != null)
                        intUserLoadStep.AppendLine(String.Format("{0}.Object = {1}.Create(&{2})", GetControlName("WizardStepComponent"), stepObject.Name, sdt));

                    if (cases == 1)
                        intUserLoadStep.AppendLine(hidePref + ".Visible = False");

                    if (cases == stepCount)
                    {
                        intUserLoadStep.AppendLine(showPref + ".Visible = False");
                        intUserLoadStep.AppendLine(finishPref + ".Visible = True");
                        intUserLoadStep.AppendLine("&" + GetVariableName("IsFinish") + " = True");
                    }

                    cases++;
                }

                // After the loop, cases equals the step count plus one. This Case is therefore
                // reached when WizardStep moves past the last step. It is emitted whether or not
                // an after-complete panel exists, and it does not depend on
                // AfterCompletePanelAsNewStep.
                intUserLoadStep.AppendLine(String.Format("Case &{0} = {1}", GetVariableName("WizardStep"), cases));

                // Unlike InitializeStepsControl, this check accepts any object type that resolves,
                // not only a WebPanel. It also resolves the reference a second time on the next
                // line to get the object's Name.
                if (AfterCompletePanel != null && ObjectHelper.GetObject(AfterCompletePanel, KBObject.Model) != null)
                {
                    intUserLoadStep.AppendLine(String.Format("{0}.Object = {1}.Create(&{2})", GetControlName("WizardStepComponent"), ObjectHelper.GetObject(AfterCompletePanel, KBObject.Model).Name, sdt));
                }

                if (hasCancel)
                    intUserLoadStep.AppendLine(cancelPref + ".Visible = False");

                // In the completion case, Next and Previous are hidden here and Cancel is hidden
                // above. Finish keeps the hidden state set before the Do Case, so no navigation
                // buttons remain. The steps control is then marked completed, and
                // UserAfterCompleteSub runs.
                intUserLoadStep.AppendLine(showPref + ".Visible = False");
                intUserLoadStep.AppendLine(hidePref + ".Visible = False");
                intUserLoadStep.AppendLine(GetControlName("SELDAZOWizardStepsUC") + ".WizardCompleted = True");
                intUserLoadStep.AppendLine("Do " + GetMethodName("UserAfterCompleteSub"));

            }

            intUserLoadStep.AppendLine("EndCase");

            // Placed after EndCase, so the user hook runs on every load, including the completion
            // case. It runs after that case's visibility changes, which means the hook's own
            // settings take precedence.
            intUserLoadStep.AppendLine("Do " + GetMethodName("UserLoadStep"));

            return intUserLoadStep.ToString();
        }
        #endregion
    }
}
