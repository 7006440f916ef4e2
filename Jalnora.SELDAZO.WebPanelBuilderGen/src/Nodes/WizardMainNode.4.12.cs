/*
 * Generates the source text for a wizard inside a web panel, one routine per wizard method, each
 * returned as a string built line by line with AddLine. The strings read with GetPropertyValue and
 * GetMethodName are spliced into the emitted lines as the names of controls, variables and
 * subroutines. The LoadStep generator emits a Do Case on the step variable that loads one
 * component per WizardStepNode child and sets the button visibility. The GlobalWizardNext
 * generator either moves the step variable forward by one or, on the last step, validates and
 * jumps to the completion case. The remaining generators return short bodies or placeholder
 * comments for the user-defined hooks.
 */
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System;
using System.Linq;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each ControlDef, VariableDef and MethodDef pairs a key with a name pattern containing
    // {InternalName}; the generators below look up these keys, for example "WizardStep",
    // "IsFinish" and "UserAfterCompleteSub", with GetPropertyValue and GetMethodName.
    [ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Rest, ControlVisibilityType_Enum.Internal, "ResponsiveTable_MainAttributes_{InternalName}", true)]
    [VariableDef("WizardStep", VariableVisibilityType_Enum.Internal, "WizardStep_{InternalName}", true)]
    [VariableDef("StepNumber", VariableVisibilityType_Enum.Internal, "StepNumber_{InternalName}", true)]
    [VariableDef("AuxIndex", VariableVisibilityType_Enum.Internal, "Index_{InternalName}", true)]
    [MethodDef("GoToStep", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Internal, "'GoToStep({InternalName})'", true)]
    [VariableDef("Step", VariableVisibilityType_Enum.Internal, "Step_{InternalName}", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Internal, "WizardData_{InternalName}", true)]
    [VariableDef("IsValidWizard", VariableVisibilityType_Enum.Internal, "IsValid_{InternalName}", true)]
    [MethodDef("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "TextBlock_Title_{InternalName}.Click", true)]
    [ControlDef("TableMainWizard", ControlType_Enum.Rest, ControlVisibilityType_Enum.Internal, "TableMainWizard_{InternalName}", true)]
    [ControlDef("TitleTextblock", ControlType_Enum.Label, ControlVisibilityType_Enum.Internal, "TextBlock_Title_{InternalName}", true)]
    [MethodDef("UserAfterCompleteSub", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.External, "'U_AfterComplete({InternalName})'", true)]
    [MethodDef("ToggleSubroutine", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Internal, "'ToggleCollapsibleSection({InternalName})'", true)]
    [VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.Internal, "IsWizardStepAvailable_{InternalName}", true)]
    [MethodDef("LoadStep", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Internal, "'LoadStep({InternalName})'", true)]
    [MethodDef("UserLoadStep", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.External, "'U_LoadStep({InternalName})'", true)]
    [MethodDef("GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "GlobalEvents.K2B_WizardNext", true)]
    [MethodDef("InitializeWizardSDT", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.External, "'U_InitializeWizardSDT({InternalName})'", true)]
    [MethodDef("LoadConditionalStepControler", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Internal, "'LoadConditionalStepController({InternalName})'", true)]
    [MethodDef("U_GlobalWizardNext", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.External, "'U_WizardNext'", true)]
    [VariableDef("IncreaseStep", VariableVisibilityType_Enum.Internal, "IncreaseStep_{InternalName}", true)]
    [VariableDef("WizardSDT", VariableVisibilityType_Enum.Internal, "WizardSDT_{InternalName}", true)]
    [VariableDef("IsFinish", VariableVisibilityType_Enum.Internal, "IsFinish_{InternalName}", true)]
    [MethodDef("UserBeforeCompleteWizard", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.External, "'U_BeforeComplete({InternalName})'", true)]
    [MethodDef("DoNext", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Internal, "'DoNext({InternalName})'", true)]
    [MethodDef("DoPrevious", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Internal, "'DoPrevious({InternalName})'", true)]
    [VariableDef("Steps", VariableVisibilityType_Enum.Internal, "Steps_{InternalName}", true)]
    [ControlDef("Finish", ControlType_Enum.Label, ControlVisibilityType_Enum.Internal, "Finish_{InternalName}", true)]
    [ControlDef("WizardStepComponent", ControlType_Enum.Label, ControlVisibilityType_Enum.Internal, "StepComponent_{InternalName}", true)]
    [MethodDef("Finish", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'Finish({InternalName})'", true)]
    [MethodDef("Cancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'Cancel({InternalName})'", true)]
    [MethodDef("Previous", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'Previous({InternalName})'", true)]
    [ControlDef("K2BWizardStepsUC", ControlType_Enum.Label, ControlVisibilityType_Enum.Internal, "K2BWizardStepsUC_{InternalName}", true)]
    [MethodDef("Next", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'Next({InternalName})'", true)]
    [ControlDef("Previous", ControlType_Enum.Label, ControlVisibilityType_Enum.Internal, "Previous_{InternalName}", true)]
    [ControlDef("Description", ControlType_Enum.Label, ControlVisibilityType_Enum.Internal, "Description_{InternalName}", true)]
    [ControlDef("Cancel", ControlType_Enum.Label, ControlVisibilityType_Enum.Internal, "Cancel_{InternalName}", true)]
    [ControlDef("Icon", ControlType_Enum.Label, ControlVisibilityType_Enum.Internal, "Icon_{InternalName}", true)]
    [ControlDef("CollapsibleImageContainer", ControlType_Enum.Label, ControlVisibilityType_Enum.Internal, "CollapsibleImageContainer_{InternalName}", true)]
    [ControlDef("CollapsibleImage", ControlType_Enum.Label, ControlVisibilityType_Enum.Internal, "CollapsibleImage_{InternalName}", true)]
    [ControlDef("Next", ControlType_Enum.Label, ControlVisibilityType_Enum.Internal, "Next_{InternalName}", true)]
    [NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Wizard")]
    [MethodDef("CollapsibleImageClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "CollapsibleImage_{InternalName}.Click", true)]
    [ControlDef("TitleCell", ControlType_Enum.Label, ControlVisibilityType_Enum.Internal, "TitleCell_Title_{InternalName}", true)]
    [ControlDef("TitleContainerTable", ControlType_Enum.Label, ControlVisibilityType_Enum.Internal, "TitleContainerTable_{InternalName}", true)]
    public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, ObjectDesigner.Commands.IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
    {
        /// <summary>
        /// The implementer attribute binds this generator to the "LoadStep" MethodDef key; the
        /// routine it emits picks the component and button state for the current value of the step
        /// variable.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("LoadStep")]
        public string GenerateLoadStepSub()
        {
            StringBuilder outputBuilder = new StringBuilder();
            string nextControl = (string)GetPropertyValue("Next");
            string previousControl = (string)GetPropertyValue("Previous");
            string finishControl = (string)GetPropertyValue("Finish");
            // The cancel control is read and its lines are emitted only when HasCancelAction
            // returns true; otherwise continueControl stays empty and is never written out.
            bool hasCancelacion = HasCancelAction();
            string continueControl = string.Empty;
            if (hasCancelacion)
            {
                continueControl = (string)GetPropertyValue("Cancel");
            }

            // Every Create call receives the SDT as JSON; if the property value were
            // "WizardSDT_W", the argument would be "&WizardSDT_W.ToJson()".
            string wizardSDT = GetPropertyValue("WizardSDT") + ".ToJson()";

            // These defaults are emitted before the Do Case, so each case only overrides what
            // differs: Next and Previous are shown, Finish is hidden and IsFinish is False. The
            // completion case depends on Finish already being hidden here.
            AddLine(outputBuilder, nextControl + ".Visible = True");
            AddLine(outputBuilder, previousControl + ".Visible = True");
            AddLine(outputBuilder, finishControl + ".Visible = False");
            AddLine(outputBuilder, "&" + GetPropertyValue("IsFinish") + " = False");
            if (hasCancelacion)
            {
                AddLine(outputBuilder, continueControl + ".Visible = True");
            }
            AddLine(outputBuilder, "Do Case");

            // Steps are numbered from 1 in the order GetChildrenByType returns the WizardStepNode
            // children.
            WizardStepsNode wizardSteps = GetChildByType<WizardStepsNode>();
            int i = 1;
            if (wizardSteps != null)
            {
                // The count is taken once so the loop can tell when it reaches the last step.
                int wizardStepsCount = wizardSteps.GetChildrenByType<WizardStepNode>().Count();
                foreach (WizardStepNode childStep in wizardSteps.GetChildrenByType<WizardStepNode>())
                {
                    AddLine(outputBuilder, string.Format("Case &{0} = {1}", GetPropertyValue("WizardStep"), i));
                    // Each case assigns a new object, created from the step's C# reference name,
                    // to the step component.
                    AddLine(outputBuilder, string.Format("{0}.Object = {1}.Create(&{2})",
                                                         GetPropertyValue("WizardStepComponent"),
                                                         EncloseInQuotesIfNecessary(UniqueName.GetReferenceName(childStep.Name, Language_Enum.CSharp)),
                                                         wizardSDT));
                    // The first step hides Previous, since there is no step before it.
                    if (i == 1)
                    {
                        AddLine(outputBuilder, previousControl + ".Visible = False");
                    }
                    // The last step swaps Next for Finish and sets IsFinish True. With a single
                    // step, both branches run, so Previous and Next are hidden and Finish is
                    // shown.
                    if (i == wizardStepsCount)
                    {
                        AddLine(outputBuilder, nextControl + ".Visible = False");
                        AddLine(outputBuilder, finishControl + ".Visible = True");
                        AddLine(outputBuilder, "&" + GetPropertyValue("IsFinish") + " = True");
                    }
                    i++;
                }
                // After the loop, i equals count + 1. With three steps, Cases 1 to 3 load the
                // steps and Case 4 is the completed state. GlobalWizardNext jumps to this same
                // number.
                AddLine(outputBuilder, string.Format("Case &{0} = {1}", GetPropertyValue("WizardStep"), i));
                // The after-complete panel is loaded only when it is set and its reference name
                // resolves; otherwise this case just hides the buttons and runs the completion
                // hook.
                if (AfterCompletePanel != null && UniqueName.GetReferenceName(AfterCompletePanel, Language_Enum.CSharp) != null)
                {
                    AddLine(outputBuilder, string.Format("{0}.Object = {1}.Create(&{2})",
                                                         GetPropertyValue("WizardStepComponent"),
                                                         EncloseInQuotesIfNecessary(UniqueName.GetReferenceName(AfterCompletePanel, Language_Enum.CSharp)),
                                                         wizardSDT));
                }
                if (hasCancelacion)
                {
                    AddLine(outputBuilder, continueControl + ".Visible = False");
                }
                // Finish needs no line here because the defaults above already hide it, so every
                // navigation button ends up hidden once the wizard is complete.
                AddLine(outputBuilder, nextControl + ".Visible = False");
                AddLine(outputBuilder, previousControl + ".Visible = False");
                // The steps control is flagged as completed before the user's after-complete hook
                // runs.
                AddLine(outputBuilder, GetPropertyValue("K2BWizardStepsUC") + ".WizardCompleted = True");
                AddLine(outputBuilder, "Do " + GetMethodName("UserAfterCompleteSub"));
                AddLine(outputBuilder, "EndCase");
            }
            // The user hook runs after every load, including the completed state, because this
            // line sits outside the Do Case.
            AddLine(outputBuilder, "Do " + GetMethodName("UserLoadStep"));
            return outputBuilder.ToString();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("UserLoadStep")]
        public string GenerateUserLoadStepSub()
        {
            // The body is only a placeholder comment for the user to replace.
            return "// This method is executed after a new step is loaded";
        }

        /// <summary>
        /// The implementer attribute binds this generator to the global next event; the emitted
        /// handler decides between advancing one step and completing the wizard.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("GlobalWizardNext")]
        public string GenerateGlobalWizardNextEvent()
        {
            StringBuilder outputBuilder = new StringBuilder();
            string wizardStep = (string)GetPropertyValue("WizardStep");
            string isFinish = (string)GetPropertyValue("IsFinish");
            WebFormNode parentWebForm;

            // The SDT load code and the form's context load code are emitted before the branch, so
            // both precede any step change.
            LoadSDTCode(outputBuilder);
            // Parent is expected to be a WebFormNode; with any other parent the as-cast yields
            // null and the call on the next line throws.
            parentWebForm = this.Parent as WebFormNode;
            parentWebForm.InsertContextLoadCode(outputBuilder);

            // On the last step, IsValid is set True and the user's before-complete hook may set it
            // to False. The jump to the completion case happens only if the flag is still True, so
            // an invalid wizard stays on its current step.
            AddLine(outputBuilder, "If &" + isFinish);
            AddLine(outputBuilder, "&" + GetPropertyValue("IsValidWizard") + " = True");
            AddLine(outputBuilder, "Do " + GetMethodName("UserBeforeCompleteWizard"));
            AddLine(outputBuilder, "If &" + GetPropertyValue("IsValidWizard"));
            WizardStepsNode wizardSteps = GetChildByType<WizardStepsNode>();
            if (wizardSteps != null)
            {
                // The step becomes the step count plus one. With three steps it is set to 4, which
                // is the completion case emitted by the LoadStep generator.
                AddLine(outputBuilder, string.Format("&{0} = {1}", wizardStep, wizardSteps.GetChildrenByType<WizardStepNode>().Count() + 1));
            }
            LoadStepMethodToCall(outputBuilder, true);
            AddLine(outputBuilder, "EndIf");
            AddLine(outputBuilder, "Else");
            // On any other step, the step variable is incremented and IsFinish is cleared;
            // LoadStep sets it True again if the new step is the last one.
            AddLine(outputBuilder, "&" + wizardStep + "=  &" + wizardStep + " + 1");
            AddLine(outputBuilder, "&" + isFinish + " = False");
            LoadStepMethodToCall(outputBuilder, true);
            // The user's next hook runs only on an ordinary advance, after the new step is loaded,
            // and not on completion.
            AddLine(outputBuilder, "Do " + GetMethodName("U_GlobalWizardNext"));
            AddLine(outputBuilder, "EndIf");

            // The refresh call is appended after the whole If/Else, so it runs on both paths.
            parentWebForm.InsertCustomRefreshSubAndAddCallToIt(outputBuilder);

            return outputBuilder.ToString();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("U_GlobalWizardNext")]
        public string GenerateUserGlobalWizardNext()
        {
            // The body is only a placeholder comment for the user to replace.
            return "// This method is executed after the Next action is performed in the wizard.";
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("UserBeforeCompleteWizard")]
        public string GenerateUserFinishWizardSub()
        {
            StringBuilder outputBuilder = new StringBuilder();
            AddLine(outputBuilder, "// Use this subrutine to execute custom code before the wizard is completed");
            // The hint names the actual validity variable through its property value, so the
            // generated comment matches the variable the GlobalWizardNext handler tests.
            AddLine(outputBuilder, "// Validations can be performed in this method. Set the &" + GetPropertyValue("IsValidWizard") + " variable to False if the wizard data is invalid");
            return outputBuilder.ToString();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("DoNext")]
        public string GenerateDoNextSub()
        {
            // DoNext does not change the step itself; its body only calls
            // GlobalEvents.K2B_WizardConfirm.
            return "GlobalEvents.K2B_WizardConfirm()";
        }
    }
}
