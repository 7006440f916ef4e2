/*
 * Builds the source text for a wizard node's events and subroutines, plus the variables, controls
 * and methods it declares through attributes. Each generator method is tied to a declared method
 * name by BaseDesignerNodeMethodImplementer and returns code as a string. The code resolves names
 * through GetVariableValue, GetControlValue and MethodCall instead of hard-coding them. The
 * generated code tracks the current position in the WizardStep variable: the global next event
 * either finishes or advances it, DoPrevious moves it back, and GoToStep moves it either way. Each
 * path that changes WizardStep then emits the step-loading code through LoadStepMethodToCall.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Runtime.CompilerServices;
using Artech.Architecture.Common.Design.Types;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Common;
using Jalnora.SELDAZO.Common;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using System.Text;
using Artech.Genexus.Common.Objects;
using System.Windows.Forms;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.WebPanelBuilderGen.Design.EditorComponents;
using Jalnora.SELDAZO.Packages.Editors.UI.PropertyEditors;
using SELDAZO.Packages.Editors.UI.PropertyEditorAttributes;
using Jalnora.SELDAZO.Core.UI.PropertyEditorAttributes;
using Jalnora.SELDAZO.Packages.Editors.UI;
using Artech.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.CoreComponents;
using Jalnora.SELDAZO.Common.UDM;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    #region "Variables"

    // Each entry pairs a logical name that the generators look up, such as "IsFinish" or
    // "StepNumber", with a name template containing {InternalName}. The WizardStep variable, which
    // every generator below reads, is declared next to the node definition instead of in this
    // region.
    [VariableDef("WizardData", VariableVisibilityType_Enum.Local, "WizardData_{InternalName}", true)]
    [VariableDef("Step", VariableVisibilityType_Enum.Local, "Step_{InternalName}", true)]
    [VariableDef("StepNumber", VariableVisibilityType_Enum.Local, "StepNumber_{InternalName}", true)]
    [VariableDef("Steps", VariableVisibilityType_Enum.Local, "Steps_{InternalName}", true)]
    [VariableDef("IsFinish", VariableVisibilityType_Enum.Local, "IsFinish_{InternalName}", true)]
    [VariableDef("IsValidWizard", VariableVisibilityType_Enum.Local, "IsValid_{InternalName}", true)]
    [VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.Local, "IsWizardStepAvailable_{InternalName}", true)]
    [VariableDef("AuxIndex", VariableVisibilityType_Enum.Local, "Index_{InternalName}", true)]
    [VariableDef("WizardSDT", VariableVisibilityType_Enum.Local, "WizardSDT_{InternalName}", true)]
    [VariableDef("IncreaseStep", VariableVisibilityType_Enum.Local, "IncreaseStep_{InternalName}", true)]
    #endregion
    #region "Controls"
    [ControlDef("Previous", ControlType_Enum.Action, ControlVisibilityType_Enum.Local, "Previous_{InternalName}", true)]
    [ControlDef("Cancel", ControlType_Enum.Action, ControlVisibilityType_Enum.Local, "Cancel_{InternalName}", true)]
    [ControlDef("WizardStepComponent", ControlType_Enum.Action, ControlVisibilityType_Enum.Local, "StepComponent_{InternalName}", true)]
    [ControlDef("Next", ControlType_Enum.Action, ControlVisibilityType_Enum.Local, "Next_{InternalName}", true)]
    [ControlDef("Finish", ControlType_Enum.Action, ControlVisibilityType_Enum.Local, "Finish_{InternalName}", true)]
    [ControlDef("Description", ControlType_Enum.Action, ControlVisibilityType_Enum.Local, "Description_{InternalName}", true)]
    [ControlDef("K2BWizardStepsUC", ControlType_Enum.Action, ControlVisibilityType_Enum.Local, "K2BWizardStepsUC_{InternalName}", true)]
    [ControlDef("TableMainWizard", ControlType_Enum.Table, ControlVisibilityType_Enum.Local, "TableMainWizard_{InternalName}", true)]
    [ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.Local, "ResponsiveTable_MainAttributes_{InternalName}", true)]
    #endregion

    #region "Methods"
    [MethodDef("LoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Local, "'LoadStep({InternalName})'", true)]
    [MethodDef("DoNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Local, "'DoNext({InternalName})'", true)]
    [MethodDef("DoPrevious", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Local, "'DoPrevious({InternalName})'", true)]
    [MethodDef("GoToStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Local, "'GoToStep({InternalName})'", true)]
    [MethodDef("Next", MethodType_Enum.Event, MethodVisibilityType_Enum.Local, "'Next({InternalName})'", true)]
    [MethodDef("Previous", MethodType_Enum.Event, MethodVisibilityType_Enum.Local, "'Previous({InternalName})'", true)]
    [MethodDef("Finish", MethodType_Enum.Event, MethodVisibilityType_Enum.Local, "'Finish({InternalName})'", true)]
    [MethodDef("Cancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Local, "'Cancel({InternalName})'", true)]
    [MethodDef("UserAfterCompleteSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_AfterComplete({InternalName})'", true)]
    [MethodDef("UserBeforeCompleteWizard", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_BeforeComplete({InternalName})'", true)]
    [MethodDef("UserLoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_LoadStep({InternalName})'", true)]
    [MethodDef("LoadConditionalStepControler", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Local, "'LoadConditionalStepController({InternalName})'", true)]
    [MethodDef("FinishSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Local, "'FinishSub({InternalName})'", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_ConfirmNo({InternalName})'", false)]
    [MethodDef("GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.Local, "GlobalEvents.K2B_WizardNext", true)]
    [MethodDef("U_GlobalWizardNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_WizardNext'", true)]
    [MethodDef("InitializeWizardSDT", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_InitializeWizardSDT({InternalName})'", true)]
    #endregion
    [NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(Icons), InternalNameVisible = false, 
        InternalNameDescription = "Wizard")]
    [VariableDef("WizardStep", VariableVisibilityType_Enum.Local, "WizardStep_{InternalName}", true)]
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
        #region "Methods generation"


        // Emits the handler for the global wizard-next event. If IsFinish is set, the code
        // finishes, possibly after a confirmation dialog. Otherwise it advances WizardStep by one,
        // clears IsFinish, loads the new step and runs the user hook U_GlobalWizardNext.
        [MethodImplAttribute(MethodImplOptions.NoInlining), BaseDesignerNodeMethodImplementer("GlobalWizardNext")]
        public string GenerateGlobalWizardNextEvent()
        {
            StringBuilder result = new StringBuilder();
            string wizardStep;
            string isFinish;
            WebFormNode webForm;
            WebFormNode masterWeb;

            // These calls return bare variable names, so every emitted reference adds the & prefix
            // itself.
            wizardStep = (string)GetVariableValue("WizardStep");
            isFinish = (string)GetVariableValue("IsFinish");
            // The SDT code is appended before GenerateEventStart, so it lands ahead of the event
            // header in the output.
            LoadSDTCode(result);
            webForm = WebFormNode.GetWebForm(Parent) as WebFormNode;
            // GenerateEventStart opens the event and GenerateEventEnd at the end closes it.
            // Everything appended between them becomes the event body, so the two calls must stay
            // paired around it.
            webForm.GenerateEventStart(result);

            result.AppendLine(String.Format("If &{0}", isFinish));

            // With a conditional confirm, the emitted code sets the form's ConfirmMessage and runs
            // RequiredConfirm. If confirmation turns out to be required, it shows the dialog and
            // defers finishing. If not, it calls FinishSub right away.
            if (Confirm == ConfirmTypeEnum.Conditional)
            {
                masterWeb = WebFormNode.GetWebForm(Parent) as WebFormNode;

                // The ConfirmMessage property value is inserted as written after the equals sign,
                // so it must already be valid expression text such as a quoted string.
                result.AppendLine(String.Format("&{0} = {1}", masterWeb.GetVariableValue("ConfirmMessage"), ConfirmMessage));
                result.AppendLine(String.Format("Do {0}", MethodCall("RequiredConfirm")));
                result.AppendLine(String.Format("If &{0} = True", masterWeb.GetVariableValue("ConfirmationRequired")));
                // The FinishSub call is stored as a !"..." string in ConfirmationSubId, so the
                // dialog's handler can find which subroutine to run after the user confirms.
                result.AppendLine(String.Format("&{0} = !\"{1}\"", masterWeb.GetVariableValue("ConfirmationSubId"), MethodCall("FinishSub")));
                result.AppendLine(String.Format("{0}.ConfirmMessage = &{1}", masterWeb.GetControlValue("ConditionalConfirmDialog"), masterWeb.GetVariableValue("ConfirmMessage")));
                result.AppendLine(String.Format("{0}.Visible = True", masterWeb.GetControlValue("ConditionalConfirmDialog")));
                result.AppendLine("Else");
                result.AppendLine(String.Format("Do {0}", MethodCall("FinishSub")));
                result.AppendLine("EndIf");
            }
            else
            {
                // Any Confirm value other than Conditional finishes straight away with no dialog.
                result.AppendLine(String.Format("Do {0}", MethodCall("FinishSub")));
            }

            result.AppendLine("Else");
            // For example, a WizardStep of 2 becomes 3. No upper bound is checked in this text.
            result.AppendLine(String.Format("&{0} = &{0} + 1", wizardStep));
            // IsFinish is reset before the new step loads.
            result.AppendLine(String.Format("&{0} = False", isFinish));
            // This passes true, whereas DoPrevious and GoToStep pass false to the same helper.
            LoadStepMethodToCall(result, true);
            // The user hook runs after the new step has been loaded.
            result.AppendLine(String.Format("Do {0}", MethodCall("U_GlobalWizardNext")));
            result.AppendLine("EndIf");

            webForm.GenerateEventEnd(result);
            return result.ToString();
        }

        // The user subroutine body starts as this single comment line, as guidance for custom
        // code.
        [MethodImplAttribute(MethodImplOptions.NoInlining), BaseDesignerNodeMethodImplementer("U_GlobalWizardNext")]
        public string GenerateUserGlobalWizardNext()
        {
            return @"// This method is executed after the Next action is performed in the wizard.";
        }

        // Produces only two comment lines as the initial body of the user's before-complete
        // subroutine. The second line names the resolved IsValidWizard variable, which the user
        // clears to reject the wizard data.
        [MethodImplAttribute(MethodImplOptions.NoInlining), BaseDesignerNodeMethodImplementer("UserBeforeCompleteWizard")]
        public string GenerateUserFinishWizardSub()
        {
            StringBuilder result = new StringBuilder();
            result.AppendLine(@"// Use this subrutine to execute custom code before the wizard is completed");
            result.AppendLine(String.Format("// Validations can be performed in this method. Set the &{0} variable to False if the wizard data is invalid", GetVariableValue("IsValidWizard")));
            return result.ToString();
        }

        // The DoNext body is one call to K2B_WizardConfirm on the step component named by
        // StepComponent.Name. This text does not change WizardStep.
        [MethodImplAttribute(MethodImplOptions.NoInlining), BaseDesignerNodeMethodImplementer("DoNext")]
        public string GenerateDoNextSub()
        {
            return String.Format("{0}.K2B_WizardConfirm()", StepComponent.Name);
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining), BaseDesignerNodeMethodImplementer("DoPrevious")]
        public string GenerateDoPreviousSub()
        {
            StringBuilder result;
            string wizardStep;

            result = new StringBuilder();
            wizardStep = (string)GetVariableValue("WizardStep");

            // The guard keeps the step at 1 or above: from 3 the code moves to 2 and loads it,
            // while at 1 it does nothing.
            result.AppendLine(String.Format("If &{0} > 1", wizardStep));
            result.AppendLine(String.Format(" &{0} =  &{0} - 1", wizardStep));

            LoadStepMethodToCall(result, false);

            result.AppendLine("EndIf");

            return result.ToString();
        }

        // Compares the requested StepNumber with the current WizardStep. A larger number only runs
        // DoNext, without assigning the target step. A smaller number sets WizardStep to it and
        // loads that step. An equal number emits no action. For example, with WizardStep 4, a
        // StepNumber of 2 sets the step to 2 and loads it, while a StepNumber of 6 runs DoNext.
        [MethodImplAttribute(MethodImplOptions.NoInlining), BaseDesignerNodeMethodImplementer("GoToStep")]
        public string GenerateGoToStepSub()
        {
            StringBuilder result;
            string wizardStep;
            string newStep;

            result = new StringBuilder();
            wizardStep = (string)GetVariableValue("WizardStep");
            newStep = (string)GetVariableValue("StepNumber");

            result.AppendLine(String.Format("If &{0} > &{1}", newStep, wizardStep));
            result.AppendLine(String.Format("Do {0}", MethodCall("DoNext")));
            result.AppendLine("Else");
            // The inner If sits in the outer Else, so the two EndIf lines below close the inner
            // block first and the outer block second.
            result.AppendLine(String.Format("If &{0} < &{1}", newStep, wizardStep));
            result.AppendLine(String.Format("&{0} = &{1}", wizardStep, newStep));
            LoadStepMethodToCall(result, false);
            result.AppendLine("EndIf");
            result.AppendLine("EndIf");

            return result.ToString();
        }

        #endregion
    }
}
