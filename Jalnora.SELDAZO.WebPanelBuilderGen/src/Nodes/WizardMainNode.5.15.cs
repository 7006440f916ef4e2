/*
 * Builds the source text for a wizard node's generated events and subroutines. The class
 * attributes declare the node's controls, variables and methods, and the generator methods get
 * those names back through GetVariableValue by key. LoadStep emits a Do Case over the step
 * variable. Each case swaps the step component object and sets the Previous, Next, Finish and
 * Cancel visibility, and one extra case handles the completed wizard. GlobalWizardNext either
 * moves to the next step or, when the current step is the last, runs a validation hook before
 * jumping to the completion case. The User* generators return only comment text for the developer
 * to fill in.
 */
using System.Drawing;
using System.Linq;
using System.Text;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Categories;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Expressions;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Collections;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{

    // Each name template embeds {InternalName}, and the generators below refer to these entries by
    // their first argument (for example "Next" or "WizardStep") rather than by the final name.
    [NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Wizard")]
    [ControlDef("TableMainWizard", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, visible: true, name: "TableMainWizard_{InternalName}")]
    [ControlDef("TitleCell", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, visible: true, name: "TitleCell_Title_{InternalName}")]
    [ControlDef("TitleTextblock", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, visible: true, name: "TextBlock_Title_{InternalName}")]
    [ControlDef("TitleContainerTable", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, visible: true, name: "TitleContainerTable_{InternalName}")]
    [ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, visible: true, name: "ResponsiveTable_MainAttributes_{InternalName}")]
    [ControlDef("WizardStepComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, visible: true, name: "StepComponent_{InternalName}")]
    [ControlDef("Previous", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, visible: true, name: "Previous_{InternalName}")]
    [ControlDef("Next", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, visible: true, name: "Next_{InternalName}")]
    [ControlDef("Cancel", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, visible: true, name: "Cancel_{InternalName}")]
    [ControlDef("Finish", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, visible: true, name: "Finish_{InternalName}")]
    [ControlDef("CollapsibleImage", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, visible: true, name: "CollapsibleImage_{InternalName}")]
    [ControlDef("Description", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, visible: true, name: "Description_{InternalName}")]
    [ControlDef("Icon", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, visible: true, name: "Icon_{InternalName}")]
    [ControlDef("SELDAZOWizardStepsUC", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, visible: true, name: "SELDAZOWizardStepsUC_{InternalName}")]
    [ControlDef("CollapsibleImageContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, visible: true, name: "CollapsibleImageContainer_{InternalName}")]
    [VariableDef("Step", VariableVisibilityType_Enum.Private, visible: true, name: "Step_{InternalName}")]
    [VariableDef("WizardSDT", VariableVisibilityType_Enum.Private, visible: true, name: "WizardSDT_{InternalName}")]
    [VariableDef("IsValidWizard", VariableVisibilityType_Enum.Private, visible: true, name: "IsValid_{InternalName}")]
    [VariableDef("IsFinish", VariableVisibilityType_Enum.Private, visible: true, name: "IsFinish_{InternalName}")]
    [VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.Private, visible: true, name: "IsWizardStepAvailable_{InternalName}")]
    [VariableDef("Steps", VariableVisibilityType_Enum.Private, visible: true, name: "Steps_{InternalName}")]    
    [VariableDef("StepNumber", VariableVisibilityType_Enum.Private, visible: true, name: "StepNumber_{InternalName}")]
    [VariableDef("AuxIndex", VariableVisibilityType_Enum.Private, visible: true, name: "Index_{InternalName}")]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Private, visible: true, name: "WizardData_{InternalName}")]
    [VariableDef("WizardStep", VariableVisibilityType_Enum.Private, visible: true, name: "WizardStep_{InternalName}")]
    [VariableDef("IncreaseStep", VariableVisibilityType_Enum.Private, visible: true, name: "IncreaseStep_{InternalName}")]
    [MethodDef("GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardNext", visible: true)]
    [MethodDef("DoNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'DoNext({InternalName})'", visible: true)]
    [MethodDef("Next", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Next({InternalName})'", visible: true)]
    [MethodDef("GoToStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'GoToStep({InternalName})'", visible: true)]
    [MethodDef("DoPrevious", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'DoPrevious({InternalName})'", visible: true)]
    [MethodDef("Previous", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Previous({InternalName})'", visible: true)]
    [MethodDef("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "TextBlock_Title_{InternalName}.Click", visible: true)]
    [MethodDef("Finish", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Finish({InternalName})'", visible: true)]
    [MethodDef("Cancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Cancel({InternalName})'", visible: true)]
    [MethodDef("CollapsibleImageClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "CollapsibleImage_{InternalName}.Click", visible: true)]
    [MethodDef("ToggleSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'ToggleCollapsibleSection({InternalName})'", visible: true)]
    [MethodDef("LoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'LoadStep({InternalName})'", visible: true)]
    [MethodDef("LoadConditionalStepControler", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'LoadConditionalStepController({InternalName})'", visible: true)]
    [MethodDef("UserLoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_LoadStep({InternalName})'", visible: true)]
    [MethodDef("UserBeforeCompleteWizard", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_BeforeComplete({InternalName})'", visible: true)]
    [MethodDef("UserAfterCompleteSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_AfterComplete({InternalName})'", visible: true)]
    [MethodDef("U_GlobalWizardNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_WizardNext'", visible: true)]
    [MethodDef("InitializeWizardSDT", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_InitializeWizardSDT({InternalName})'", visible: true)]
    public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
    {
        // Supplies the body of the LoadStep subroutine declared above, so whatever the WizardStep
        // variable holds when it runs decides which step is shown.
        [BaseDesignerNodeMethodImplementer("LoadStep")]
        public string GenerateLoadStepSub()
        {
            StringBuilder builder = null;
            string previous = null;
            string next = null;
            string cancel = null;
            string finish = null;
            bool cancelRasterDeclared = false;
            string stringBuilder = null;
            WizardStepsNode wizardSteps = null;
            int increaseStep = 0;
            int totalSteps = 0;

            builder = new StringBuilder();

            // These calls turn definition keys into the control names used in the emitted
            // assignments.
            next = GetVariableValue(VariableControlType_Enum.Control, "Next");
            previous = GetVariableValue(VariableControlType_Enum.Control, "Previous");
            finish = GetVariableValue(VariableControlType_Enum.Control, "Finish");

            // Cancel is looked up and emitted only when the node has a cancel action. Otherwise
            // cancel stays empty and no line in the output refers to it.
            cancelRasterDeclared = this.HasCancelAction();

            if (cancelRasterDeclared)
            {
                cancel = GetVariableValue(VariableControlType_Enum.Control, "Cancel");
            }
            else
            {
                cancel = string.Empty;
            }

            // This holds expression text, not data. It is later written as &<WizardSDT
            // name>.ToJson() inside each Create call, so every step component receives the wizard
            // SDT serialized as JSON.
            stringBuilder = $"{GetVariableValue(VariableControlType_Enum.Variable, "WizardSDT")}.ToJson()";

            // These defaults are emitted before the Do Case, so any case that does not set a
            // control leaves it at these values.
            builder.AppendLine($"{next}.Visible = True");
            builder.AppendLine($"{previous}.Visible = True");
            builder.AppendLine($"{finish}.Visible = False");
            builder.AppendLine($"&{GetVariableValue(VariableControlType_Enum.Variable, "IsFinish")} = False");

            if (cancelRasterDeclared)
            {
                builder.AppendLine($"{cancel}.Visible = True");
            }

            builder.AppendLine("Do Case");

            wizardSteps = GetChildByType<WizardStepsNode>();
            // Step numbers are 1-based to match the values the WizardStep variable is compared
            // with in each Case.
            increaseStep = 1;
            // totalSteps is zero when the wizard has no WizardStepsNode child, and the Case block
            // below is skipped.
            totalSteps = wizardSteps != null ? wizardSteps.GetChildrenByType<WizardStepNode>().Count() : 0;

            if (wizardSteps != null)
            {
                // Each step child yields one Case, numbered in child order.
                foreach (WizardStepNode wizardStepNode in wizardSteps.GetChildrenByType<WizardStepNode>())
                {
                    builder.AppendLine($"Case &{GetVariableValue(VariableControlType_Enum.Variable, "WizardStep")} = {increaseStep}");
                    // The step's component is created from the KB object bound to its question
                    // panel, by that object's name.
                    builder.AppendLine($"{GetVariableValue(VariableControlType_Enum.Control, "WizardStepComponent")}.Object = {wizardStepNode.ControlUDPQuestionPanel.GetKBObject(Designer.Model).Name}.Create(&{stringBuilder})");

                    // Only the first step hides Previous.
                    if (increaseStep == 1)
                    {
                        builder.AppendLine($"{previous}.Visible = False");
                    }

                    // Only the last step hides Next and shows Finish, and it sets IsFinish so that
                    // GlobalWizardNext takes its completion branch. With a single step, both this
                    // branch and the one above apply: Previous and Next are hidden and Finish is
                    // shown.
                    if (increaseStep == totalSteps)
                    {
                        builder.AppendLine($"{next}.Visible = False");
                        builder.AppendLine($"{finish}.Visible = True");
                        builder.AppendLine($"&{GetVariableValue(VariableControlType_Enum.Variable, "IsFinish")} = True");
                    }

                    increaseStep = increaseStep + 1;
                }

                // After the loop, increaseStep is totalSteps + 1. For example, three steps produce
                // Cases 1, 2 and 3, and this line adds Case 4 as the completion case.
                // GlobalWizardNext reaches it by setting WizardStep to Count() + 1.
                builder.AppendLine($"Case &{GetVariableValue(VariableControlType_Enum.Variable, "WizardStep")} = {increaseStep}");

                // The after-complete panel is optional. When it is absent or its KB object is not
                // found, the completion case keeps whatever component object was loaded before.
                if (AfterCompletePanel != null && AfterCompletePanel.GetKBObject(Designer.Model) != null)
                {
                    builder.AppendLine($"{GetVariableValue(VariableControlType_Enum.Control, "WizardStepComponent")}.Object = {AfterCompletePanel.GetKBObject(Designer.Model).Name}.Create(&{stringBuilder})");
                }

                // The completion case hides every navigation button. Finish is not touched here,
                // so it keeps the hidden default emitted before the Do Case.
                if (cancelRasterDeclared)
                {
                    builder.AppendLine($"{cancel}.Visible = False");
                }

                builder.AppendLine($"{next}.Visible = False");
                builder.AppendLine($"{previous}.Visible = False");
                // This marks the steps user control as completed and then runs the developer's
                // after-complete hook, in that order.
                builder.AppendLine($"{GetVariableValue(VariableControlType_Enum.Control, "SELDAZOWizardStepsUC")}.WizardCompleted = True");
                builder.AppendLine($"Do {GetVariableValue(VariableControlType_Enum.Method, "UserAfterCompleteSub")}");

                builder.AppendLine("EndCase");
            }

            // The user load-step hook runs after every load, including the completion case.
            builder.AppendLine($"Do {GetVariableValue(VariableControlType_Enum.Method, "UserLoadStep")}");

            return builder.ToString();
        }

        // Returns only a comment, which becomes the initial body of the public U_LoadStep
        // subroutine for the developer to edit.
        [BaseDesignerNodeMethodImplementer("UserLoadStep")]
        public string GenerateUserLoadStepSub()
        {
            return "// This method is executed after a new step is loaded";
        }       

        // Builds the handler for the global wizard Next event. Its branch depends on the IsFinish
        // flag that LoadStep set for the current step.
        [BaseDesignerNodeMethodImplementer("GlobalWizardNext")]
        public string GenerateGlobalWizardNextEvent()
        {
            StringBuilder builder = new StringBuilder();

            string wizardStepName = GetVariableValue(VariableControlType_Enum.Variable, "WizardStep");
            string IsFinish = GetVariableValue(VariableControlType_Enum.Variable, "IsFinish");

            // The SDT loading code is appended before the form's event start code, so it appears
            // first in the handler.
            LoadSDTCode(builder);

            // The designer root must be a WebFormNode, because the start and end code below come
            // from it.
            WebFormNode webForm = Designer.RootNode as WebFormNode;

            webForm.AppendEventStartCode(builder);

            // On the last step, IsValidWizard is reset to True and the before-complete hook may
            // set it to False. The wizard jumps to the completion case only if the flag is still
            // True afterwards.
            builder.AppendLine($"If &{IsFinish}");
            builder.AppendLine($"&{GetVariableValue(VariableControlType_Enum.Variable, "IsValidWizard")} = True");
            builder.AppendLine($"Do {GetVariableValue(VariableControlType_Enum.Method, "UserBeforeCompleteWizard")}");
            builder.AppendLine($"If &{GetVariableValue(VariableControlType_Enum.Variable, "IsValidWizard")}");

            WizardStepsNode wizardStepsNode = GetChildByType<WizardStepsNode>();

            // Without a steps node, WizardStep is left unchanged, but the step-loading code is
            // still appended.
            if (wizardStepsNode != null)
            {
                builder.AppendLine($"&{wizardStepName} = {wizardStepsNode.GetChildrenByType<WizardStepNode>().Count() + 1}");
            }

            // The step-loading code is appended from LoadStepMethodToCall, in both the completion
            // path and the ordinary path below.
            LoadStepMethodToCall(builder, true);

            builder.AppendLine("EndIf");
            builder.AppendLine("Else");
            // On an ordinary step, the step number goes up by one and IsFinish is cleared before
            // reloading. For example, moving from step 2 of 3 makes WizardStep 3, and LoadStep's
            // Case 3 sets IsFinish back to True.
            builder.AppendLine($"&{wizardStepName}=  &{wizardStepName} + 1");
            builder.AppendLine($"&{IsFinish} = False");

            LoadStepMethodToCall(builder, true);

            // The user Next hook runs only on the ordinary path, after the new step has loaded.
            builder.AppendLine($"Do {GetVariableValue(VariableControlType_Enum.Method, "U_GlobalWizardNext")}");
            builder.AppendLine("EndIf");

            // This closes the handler with the form's end code, matching the start code appended
            // earlier.
            webForm.AppendEventEndCode(builder);
                        
            return builder.ToString();
        }

        // Returns only a comment, which becomes the body of the public U_WizardNext hook.
        [BaseDesignerNodeMethodImplementer("U_GlobalWizardNext")]
        public string GenerateUserGlobalWizardNext()
        {
            return "// This method is executed after the Next action is performed in the wizard.";
        }
        
        // The returned comment names the resolved IsValidWizard variable, which GlobalWizardNext
        // checks right after calling this hook.
        [BaseDesignerNodeMethodImplementer("UserBeforeCompleteWizard")]
        public string GenerateUserFinishWizardSub()
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("// Use this subrutine to execute custom code before the wizard is completed");
            builder.AppendLine($"// Validations can be performed in this method. Set the &{GetVariableValue(VariableControlType_Enum.Variable, "IsValidWizard")} variable to False if the wizard data is invalid");
            return builder.ToString();
        }

        // The DoNext subroutine body is a single call that raises the global SELDAZO_WizardConfirm
        // event.
        [BaseDesignerNodeMethodImplementer("DoNext")]
        public string GenerateDoNextSub()
        {
            return "GlobalEvents.SELDAZO_WizardConfirm()";
        }

    }
}
