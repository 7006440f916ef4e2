/*
 * Generates part of a web panel's wizard as source text for the panel's own language. The
 * attribute tables declare the controls, variables and subroutines this node adds, and the methods
 * below build the bodies of some of those subroutines and events. The global Next event either
 * moves &WizardStep forward, or on the last step validates and jumps to a completion number, then
 * emits the step-loading call. LoadStep's Do Case block then sets the step component and button
 * visibility for the new step number. Step numbers are 1-based, follow the order of WizardStepNode
 * children under the WizardStepsNode child, and reserve one number past the last step for
 * completion.
 */
using System;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.FWHelper;
using Jalnora.SELDAZO.ObjectDesigner.Layout;
using Jalnora.SELDAZO.ObjectDesigner.Generator.ResponsiveTable;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using SdtDataBind;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    #region Controls

    // Each ControlDef pairs a key with a control type, a visibility and a name template that
    // contains {InternalName}. The methods below look controls up by that key through
    // GetControlName, for example "Next" or "WizardStepComponent". The VariableDef and MethodDef
    // lists work the same way for GetVariableName and GetMethodName. A key need not match its
    // generated name: "IsValidWizard" becomes IsValid_{InternalName}, and "UserLoadStep" becomes
    // U_LoadStep.
    [ControlDef("TableMainWizard", ControlType_Enum.Div, ControlVisibilityType_Enum.Public, "TableMainWizard_{InternalName}", true)]
    [ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Div, ControlVisibilityType_Enum.Public, "ResponsiveTable_MainAttributes_{InternalName}", true)]
    [ControlDef("TitleContainerTable", ControlType_Enum.EXternTags, ControlVisibilityType_Enum.Public, "TitleContainerTable_{InternalName}", true)]
    [ControlDef("TitleCell", ControlType_Enum.EXternTags, ControlVisibilityType_Enum.Public, "TitleCell_Title_{InternalName}", true)]
    [ControlDef("TitleTextblock", ControlType_Enum.EXternTags, ControlVisibilityType_Enum.Public, "TextBlock_Title_{InternalName}", true)]
    [ControlDef("CollapsibleImageContainer", ControlType_Enum.EXternTags, ControlVisibilityType_Enum.Public, "CollapsibleImageContainer_{InternalName}", true)]
    [ControlDef("CollapsibleImage", ControlType_Enum.EXternTags, ControlVisibilityType_Enum.Public, "CollapsibleImage_{InternalName}", true)]
    [ControlDef("Icon", ControlType_Enum.EXternTags, ControlVisibilityType_Enum.Public, "Icon_{InternalName}", true)]
    [ControlDef("Description", ControlType_Enum.EXternTags, ControlVisibilityType_Enum.Public, "Description_{InternalName}", true)]
    [ControlDef("Cancel", ControlType_Enum.EXternTags, ControlVisibilityType_Enum.Public, "Cancel_{InternalName}", true)]
    [ControlDef("Previous", ControlType_Enum.EXternTags, ControlVisibilityType_Enum.Public, "Previous_{InternalName}", true)]
    [ControlDef("Next", ControlType_Enum.EXternTags, ControlVisibilityType_Enum.Public, "Next_{InternalName}", true)]
    [ControlDef("Finish", ControlType_Enum.EXternTags, ControlVisibilityType_Enum.Public, "Finish_{InternalName}", true)]
    [ControlDef("WizardStepComponent", ControlType_Enum.EXternTags, ControlVisibilityType_Enum.Public, "StepComponent_{InternalName}", true)]
    [ControlDef("SELDAZOWizardStepsUC", ControlType_Enum.EXternTags, ControlVisibilityType_Enum.Public, "SELDAZOWizardStepsUC_{InternalName}", true)]
    #endregion // Controls
    #region Variables

    [VariableDef("WizardStep", VariableVisibilityType_Enum.Public, "WizardStep_{InternalName}", true)]
    [VariableDef("StepNumber", VariableVisibilityType_Enum.Public, "StepNumber_{InternalName}", true)]
    [VariableDef("AuxIndex", VariableVisibilityType_Enum.Public, "Index_{InternalName}", true)]
    [VariableDef("Step", VariableVisibilityType_Enum.Public, "Step_{InternalName}", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Public, "WizardData_{InternalName}", true)]
    [VariableDef("Steps", VariableVisibilityType_Enum.Public, "Steps_{InternalName}", true)]
    [VariableDef("IsValidWizard", VariableVisibilityType_Enum.Public, "IsValid_{InternalName}", true)]
    [VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.Public, "IsWizardStepAvailable_{InternalName}", true)]
    [VariableDef("IncreaseStep", VariableVisibilityType_Enum.Public, "IncreaseStep_{InternalName}", true)]
    [VariableDef("WizardSDT", VariableVisibilityType_Enum.Public, "WizardSDT_{InternalName}", true)]
    [VariableDef("IsFinish", VariableVisibilityType_Enum.Public, "IsFinish_{InternalName}", true)]
    #endregion // Variables
    #region Methods

    [MethodDef("CollapsibleImageClick", MethodType_Enum.CLICK_EVENT, MethodVisibilityType_Enum.Public, "CollapsibleImage_{InternalName}.Click", true)]
    [MethodDef("ToggleSubroutine", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.Public, "'ToggleCollapsibleSection({InternalName})'", true)]
    [MethodDef("Next", MethodType_Enum.CLICK_EVENT, MethodVisibilityType_Enum.Public, "'Next({InternalName})'", true)]
    [MethodDef("Previous", MethodType_Enum.CLICK_EVENT, MethodVisibilityType_Enum.Public, "'Previous({InternalName})'", true)]
    [MethodDef("Finish", MethodType_Enum.CLICK_EVENT, MethodVisibilityType_Enum.Public, "'Finish({InternalName})'", true)]
    [MethodDef("Cancel", MethodType_Enum.CLICK_EVENT, MethodVisibilityType_Enum.Public, "'Cancel({InternalName})'", true)]
    [MethodDef("GoToStep", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.Public, "'GoToStep({InternalName})'", true)]
    [MethodDef("LoadStep", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.Public, "'LoadStep({InternalName})'", true)]
    [MethodDef("UserLoadStep", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.Internal, "'U_LoadStep({InternalName})'", true)]
    [MethodDef("LoadConditionalStepControler", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.Public, "'LoadConditionalStepController({InternalName})'", true)]
    [MethodDef("GlobalWizardNext", MethodType_Enum.CLICK_EVENT, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardNext", true)]
    [MethodDef("U_GlobalWizardNext", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.Internal, "'U_WizardNext'", true)]
    [MethodDef("InitializeWizardSDT", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.Internal, "'U_InitializeWizardSDT({InternalName})'", true)]
    [MethodDef("UserBeforeCompleteWizard", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.Internal, "'U_BeforeComplete({InternalName})'", true)]
    [MethodDef("TitleClick", MethodType_Enum.CLICK_EVENT, MethodVisibilityType_Enum.Public, "TextBlock_Title_{InternalName}.Click", true)]
    [MethodDef("UserAfterCompleteSub", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.Internal, "'U_AfterComplete({InternalName})'", true)]
    [MethodDef("DoNext", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.Public, "'DoNext({InternalName})'", true)]
    [MethodDef("DoPrevious", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.Public, "'DoPrevious({InternalName})'", true)]
    #endregion // Mathods

    [NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Wizard")]
    public partial class WizardMainNode : ObjectDesigner.UDM.BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
    {
        // Builds the LoadStep subroutine body. It first emits a baseline: Next and Previous
        // visible, Finish hidden, &IsFinish cleared, and Cancel shown when a cancel action exists.
        // Each case then states only what differs from that baseline. One Case per WizardStepNode
        // assigns that step's component, and a final case handles completion. The body always ends
        // by calling the user LoadStep hook.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("LoadStep")]
        public string GenerateLoadStepSub()
        {
            StringBuilder lCode = new StringBuilder();

            string btnNextContainer = GetControlName("Next");
            string btnPreviousContainer = GetControlName("Previous");
            string btnFinishContainer = GetControlName("Finish");
            // The Cancel control is looked up only when HasCancelAction is true. Otherwise
            // btncancelcontainer stays empty and no Cancel line is emitted anywhere in the body.
            bool hasCancelAction = HasCancelAction();
            string btncancelcontainer = string.Empty;
            if (hasCancelAction)
                btncancelcontainer = GetControlName("Cancel");

            // This expression is the Create argument in every case, so each step component and the
            // completion panel receive the WizardSDT variable serialized with ToJson.
            string sdt = GetVariableName("WizardSDT") + ".ToJson()";

            lCode.AppendLine(btnNextContainer + ".Visible = True");
            lCode.AppendLine(btnPreviousContainer + ".Visible = True");
            lCode.AppendLine(btnFinishContainer + ".Visible = False");
            lCode.AppendLine("&" + GetVariableName("IsFinish") + " = False");
            if (hasCancelAction)
                lCode.AppendLine(btncancelcontainer + ".Visible = True");

            lCode.AppendLine("Do Case");

            WizardStepsNode wizardStepsNode = base.GetChildByType<WizardStepsNode>();
            // Numbering starts at 1 and follows the enumeration order of the WizardStepNode
            // children.
            int stepNumber = 1;
            // The count is zero when there is no steps node, so the case block below is skipped.
            int stepsCount = wizardStepsNode != null ? wizardStepsNode.GetChildrenByType<WizardStepNode>().Count() : 0;

            if (wizardStepsNode != null)
            {
                foreach (WizardStepNode wizardStep in wizardStepsNode.GetChildrenByType<WizardStepNode>())
                {
                    // Each case matches &WizardStep against the step's position. With three steps
                    // the cases are 1, 2 and 3, and 4 is the completion case added after the loop.
                    lCode.AppendLine(string.Format("Case &{0} = {1}", GetVariableName("WizardStep"), stepNumber));
                    lCode.AppendLine(string.Format("{0}.Object = {1}.Create(&{2})", GetControlName("WizardStepComponent"), wizardStep.Component.GetKBObject(Root.Model).Name, sdt));

                    // Step 1 hides Previous; every other step keeps the visible baseline set
                    // above.
                    if (stepNumber == 1)
                    {
                        lCode.AppendLine(btnPreviousContainer + ".Visible = False");
                    }

                    // On the last step, Next is swapped for Finish and &IsFinish is set to True,
                    // which makes the Next event validate and complete instead of advancing. With
                    // a single step, both this block and the one above apply to step 1.
                    if (stepNumber == stepsCount)
                    {
                        lCode.AppendLine(btnNextContainer + ".Visible = False");
                        lCode.AppendLine(btnFinishContainer + ".Visible = True");
                        lCode.AppendLine("&" + GetVariableName("IsFinish") + " = True");
                    }

                    stepNumber++;
                }

                // After the loop, stepNumber equals stepsCount + 1, the same value the Next event
                // assigns on completion.
                lCode.AppendLine(string.Format("Case &{0} = {1}", GetVariableName("WizardStep"), stepNumber));
                // The completion panel is optional. When it is absent or GetKBObject returns null,
                // this case still updates the buttons but leaves the step component unchanged.
                if (AfterCompletePanel != null && AfterCompletePanel.GetKBObject(Root.Model) != null)
                {
                    lCode.AppendLine(string.Format("{0}.Object = {1}.Create(&{2})", GetControlName("WizardStepComponent"), AfterCompletePanel.GetKBObject(Root.Model).Name, sdt));
                }
                if (hasCancelAction)
                    lCode.AppendLine(btncancelcontainer + ".Visible = False");
                // Finish is not touched here; it stays hidden because of the baseline reset at the
                // top of the body.
                lCode.AppendLine(btnNextContainer + ".Visible = False");
                lCode.AppendLine(btnPreviousContainer + ".Visible = False");
                lCode.AppendLine(GetControlName("SELDAZOWizardStepsUC") + ".WizardCompleted = True");
                lCode.AppendLine("Do " + GetMethodName("UserAfterCompleteSub"));
                lCode.AppendLine("EndCase");
            }

            // This call is emitted after EndCase, so the user hook runs after every step load,
            // including the completion case.
            lCode.AppendLine("Do " + GetMethodName("UserLoadStep"));

            return lCode.ToString();
        }

        // Supplies only a comment as the default body of the user hook called at the end of
        // LoadStep.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("UserLoadStep")]
        public string GenerateUserLoadStepSub()
        {

            return "// This method is executed after a new step is loaded";
        }

        // Builds the handler body for the global wizard Next event. The SDT load code and the web
        // form's refresh begin and end code surround the step logic, which branches on the
        // &IsFinish value that LoadStep set.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("GlobalWizardNext")]
        public string GenerateGlobalWizardNextEvent()
        {
            StringBuilder lCode = new StringBuilder();

            string wizardStepVariable = GetVariableName("WizardStep");
            string isFinish = GetVariableName("IsFinish");

            LoadSDTCode(lCode);

            // Expects the root's main node to be a WebFormNode, whose refresh begin and end code
            // enclose everything emitted between these two calls.
            WebFormNode webform = Root.MainNode as WebFormNode;
            webform.AddRefreshBeginCode(lCode);

            // On the last step, &IsValidWizard is set to True before the before-complete hook
            // runs. The hook can therefore block completion by setting it to False, and only a
            // still-valid wizard moves to the completion step.
            lCode.AppendLine("If &" + isFinish);
            lCode.AppendLine("&" + GetVariableName("IsValidWizard") + " = True");
            lCode.AppendLine("Do " + GetMethodName("UserBeforeCompleteWizard"));
            lCode.AppendLine("If &" + GetVariableName("IsValidWizard"));

            WizardStepsNode wizardStepsNode = base.GetChildByType<WizardStepsNode>();
            // Jumps to one past the step count: with three steps, &WizardStep becomes 4, matching
            // the completion case LoadStep emits. Without a steps node, no assignment is emitted.
            if (wizardStepsNode != null)
                lCode.AppendLine(string.Format("&{0} = {1}", wizardStepVariable, wizardStepsNode.GetChildrenByType<WizardStepNode>().Count() + 1));
            LoadStepMethodToCall(lCode, true);
            lCode.AppendLine("EndIf");
            lCode.AppendLine("Else");
            // On any other step, the step advances by one and &IsFinish is cleared before loading;
            // LoadStep sets it again if the new step is the last. The user U_GlobalWizardNext hook
            // runs only in this branch, after the load.
            lCode.AppendLine("&" + wizardStepVariable + "=  &" + wizardStepVariable + " + 1");
            lCode.AppendLine("&" + isFinish + " = False");
            LoadStepMethodToCall(lCode, true);
            lCode.AppendLine("Do " + GetMethodName("U_GlobalWizardNext"));
            lCode.AppendLine("EndIf");

            webform.AddRefreshEndCode(lCode);

            return lCode.ToString();
        }

        // Placeholder body for the user hook that runs after a normal Next move, not after
        // completion.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("U_GlobalWizardNext")]
        public string GenerateUserGlobalWizardNext()
        {
            return "// This method is executed after the Next action is performed in the wizard.";
        }

        // Default body of the before-complete hook: two comment lines telling the user to set the
        // IsValidWizard variable to False to stop completion. The generated variable name is
        // inserted so the comment matches the real name.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("UserBeforeCompleteWizard")]
        public string GenerateUserFinishWizardSub()
        {
            StringBuilder lCode = new StringBuilder();

            lCode.AppendLine("// Use this subrutine to execute custom code before the wizard is completed");
            lCode.AppendLine("// Validations can be performed in this method. Set the &" + GetVariableName("IsValidWizard") + " variable to False if the wizard data is invalid");

            return lCode.ToString();
        }

        // DoNext's body is a single call to the global WizardConfirm event, with nothing specific
        // to this node added.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("DoNext")]
        public string GenerateDoNextSub()
        {
            return "GlobalEvents.SELDAZO_WizardConfirm()";
        }
    }
}
