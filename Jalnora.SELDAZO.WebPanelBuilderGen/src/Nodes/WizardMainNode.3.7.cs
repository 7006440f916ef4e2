/*
 * Generates event-language source text for a wizard node from its child step nodes. One generator
 * fills a collection variable with one record per step, and another emits a Do Case that attaches
 * the current step's component and sets which navigation buttons are visible. Two further
 * generators return comment-only bodies for user hook events. Both step generators number the
 * WizardStepNode children from 1 in the same enumeration order, so the after-complete panel falls
 * on number count+1 in each.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using System;
    using System.Linq;
    using System.Text;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Artech.Architecture.Common.Objects;
    using Artech.Genexus.Common.Objects;
    using Artech.Architecture.Common.Properties;
    using Jalnora.SELDAZO.Common.CodeParseHelper;
    using Artech.Udm.Framework;
    using Jalnora.SELDAZO.ObjectDesigner.Commands;
    using Artech.Common.Properties;
    using LanviRa.Resources;

    // The keys that the generators below pass to GetProperty, such as Steps, Step, Next, WizardSDT
    // or WizardStep, match the first argument of these definitions, and each definition carries a
    // name pattern containing {InternalName}.
    [NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Wizard")]
    [ControlDef("Finish", ControlType_Enum.Event, ControlVisibilityType_Enum.Edit, "Finish_{InternalName}", true)]
    [ControlDef("WizardStepComponent", ControlType_Enum.Event, ControlVisibilityType_Enum.Edit, "StepComponent_{InternalName}", true)]
    [ControlDef("Cancel", ControlType_Enum.Event, ControlVisibilityType_Enum.Edit, "Cancel_{InternalName}", true)]
    [ControlDef("SELDAZOWizardStepsUC", ControlType_Enum.Event, ControlVisibilityType_Enum.Edit, "SELDAZOWizardStepsUC_{InternalName}", true)]
    [ControlDef("Previous", ControlType_Enum.Event, ControlVisibilityType_Enum.Edit, "Previous_{InternalName}", true)]
    [ControlDef("TableMainWizard", ControlType_Enum.Table, ControlVisibilityType_Enum.Edit, "TableMainWizard_{InternalName}", true)]
    [ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.Edit, "ResponsiveTable_MainAttributes_{InternalName}", true)]
    [ControlDef("Next", ControlType_Enum.Event, ControlVisibilityType_Enum.Edit, "Next_{InternalName}", true)]
    [ControlDef("Description", ControlType_Enum.Event, ControlVisibilityType_Enum.Edit, "Description_{InternalName}", true)]

    [VariableDef("StepNumber", VariableVisibilityType_Enum.Edit, "StepNumber_{InternalName}", true)]
    [VariableDef("Step", VariableVisibilityType_Enum.Edit, "Step_{InternalName}", true)]
    [VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.Edit, "IsWizardStepAvailable_{InternalName}", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Edit, "WizardData_{InternalName}", true)]
    [VariableDef("Steps", VariableVisibilityType_Enum.Edit, "Steps_{InternalName}", true)]
    [VariableDef("IsFinish", VariableVisibilityType_Enum.Edit, "IsFinish_{InternalName}", true)]
    [VariableDef("IsValidWizard", VariableVisibilityType_Enum.Edit, "IsValid_{InternalName}", true)]
    [VariableDef("AuxIndex", VariableVisibilityType_Enum.Edit, "Index_{InternalName}", true)]
    [VariableDef("WizardSDT", VariableVisibilityType_Enum.Edit, "WizardSDT_{InternalName}", true)]
    [VariableDef("IncreaseStep", VariableVisibilityType_Enum.Edit, "IncreaseStep_{InternalName}", true)]

    [MethodDef("LoadConditionalStepControler", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.Edit, "'LoadConditionalStepController({InternalName})'", true)]
    [MethodDef("DoNext", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.Edit, "'DoNext({InternalName})'", true)]
    [MethodDef("DoPrevious", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.Edit, "'DoPrevious({InternalName})'", true)]
    [MethodDef("GoToStep", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.Edit, "'GoToStep({InternalName})'", true)]

    [MethodDef("Finish", MethodType_Enum.Event, MethodVisibilityType_Enum.Edit, "'Finish({InternalName})'", true)]
    [MethodDef("FinishSub", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.Edit, "'FinishSub({InternalName})'", true)]
    [MethodDef("Next", MethodType_Enum.Event, MethodVisibilityType_Enum.Edit, "'Next({InternalName})'", true)]
    [MethodDef("Previous", MethodType_Enum.Event, MethodVisibilityType_Enum.Edit, "'Previous({InternalName})'", true)]
    [MethodDef("Cancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Edit, "'Cancel({InternalName})'", true)]
    [MethodDef("LoadStep", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.Edit, "'LoadStep({InternalName})'", true)]
    [MethodDef("InitializeWizardSDT", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.System, "'U_InitializeWizardSDT({InternalName})'", true)]

    [MethodDef("UserBeforeCompleteWizard", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.System, "'U_BeforeComplete({InternalName})'", true)]
    [MethodDef("UserAfterCompleteSub", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.System, "'U_AfterComplete({InternalName})'", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.System, "'U_ConfirmNo({InternalName})'", false)]
    [MethodDef("GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.Edit, "GlobalEvents.SELDAZO_WizardNext", true)]
    [MethodDef("U_GlobalWizardNext", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.System, "'U_WizardNext'", true)]

    [VariableDef("WizardStep", VariableVisibilityType_Enum.Edit, "WizardStep_{InternalName}", true)]
    [MethodDef("UserLoadStep", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.System, "'U_LoadStep({InternalName})'", true)]
    public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands,
                                  IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
    {
        // Emits statements that rebuild the steps collection variable with one record per
        // WizardStepNode child, holding its number, title, minor flag, optional icon link and an
        // Available flag of True.
        [BaseDesignerNodeMethodImplementer("InitializeStepsControl")]
        public string GenerateInitializeStepsControlSub()
        {
            StringBuilder response = new StringBuilder();
            string variableSteps;
            string emptyStep;

            // These are variable names without the ampersand, so the emitted lines prefix them
            // with "&" themselves.
            variableSteps = (string)GetProperty("Steps");
            emptyStep = (string)GetProperty("Step");

            // The collection is always recreated first, so an earlier list never carries over into
            // this one.
            response.AppendLine($"&{variableSteps} = new()");
            // Step numbers start at 1 and go up by one per child step node, in enumeration order.
            int iterParam = 1;

            WizardStepsNode wizardSteps = GetChildByType<WizardStepsNode>();
            // Without a steps child node, the output is only the collection reset line.
            if (wizardSteps == null)
            {
                return response.ToString();
            }

            foreach (WizardStepNode wizardStep in wizardSteps.GetChildrenByType<WizardStepNode>())
            {
                // A new record is created for each step, so the values of one step are not carried
                // into the next.
                response.AppendLine($"&{emptyStep} = new()");

                response.AppendFormat("&{0}.StepNumber = {1}", emptyStep, iterParam);
                response.AppendLine("");

                // The icon property is read first and then resolved against the main pattern. Only
                // a result that is an Image produces an IconURL line, so steps without an icon
                // simply omit it.
                object controlObject = (wizardStep).GetPropertyValue(DesignPropertyDefinitions.ICON);
                Image stepIconObject = controlObject != null ? controlObject.GetPropertyValueObject(GetMainPattern()) as Image : null;
                response.AppendLine($"&{emptyStep}.StepName = {wizardStep.GetPropertyValueString("StepTitle").Quoted()}");
                // The property value is inserted through string interpolation without quoting, so
                // its text form becomes the emitted literal.
                response.AppendLine($"&{emptyStep}.IsMinor = {wizardStep.GetPropertyValue("MinorStepFrequency")}");
                if (stepIconObject != null)
                {
                    response.AppendLine($"&{emptyStep}.IconURL = {stepIconObject.Name}.Link()");
                }
                response.AppendLine($"&{emptyStep}.Available = True");
                response.AppendLine($"&{variableSteps}.Add(&{emptyStep})");
                iterParam++;
            }

            // The after-complete panel becomes an extra record only when both the as-new-step
            // option and the panel reference are set. After the loop iterParam is already count+1,
            // so with three steps this record is numbered 4.
            if (AfterCompletePanelAsNewStep && AfterCompletePanel != null)
            {
                // The reference is resolved against the target KB version, and if no WebPanel
                // comes back no extra record is emitted.
                WebPanel webPanel = AfterCompletePanel.Resolve<WebPanel>(this.GetKBModel().Environment.TargetKBVersion.GUID) as WebPanel;
                if (webPanel != null)
                {
                    // This record gets no IsMinor or IconURL line, only a number, the configured
                    // title and Available.
                    response.AppendLine($"&{emptyStep} = new()");
                    response.AppendLine($"&{emptyStep}.StepNumber = {iterParam}");
                    response.AppendLine($"&{emptyStep}.StepName = {AfterCompletePanelTitle.Quoted()}");
                    response.AppendLine($"&{emptyStep}.Available = True");
                    response.AppendLine($"&{variableSteps}.Add(&{emptyStep})");
                }
            }
            return response.ToString();
        }

        // Returns a comment-only body that names the WizardSDT variable, as a placeholder where
        // user code can preload wizard data before the first step.
        [BaseDesignerNodeMethodImplementer("InitializeWizardSDT")]
        public string GenerateInitializeWizardSDT()
        {
            StringBuilder response = new StringBuilder();
            response.AppendLine("// This method is executed before the first step is created.");
            response.AppendLine($"// In this method &{GetProperty("WizardSDT")} can be initialized to pre load Wizard Data.");

            return response.ToString();
        }

        // Emits the step-loading sub. It first sets default button visibility and resets the
        // finish flag, then emits a Do Case keyed on the WizardStep variable that creates the
        // current step's component from the serialized wizard data and overrides visibility at the
        // edges. It then calls the user load-step hook.
        [BaseDesignerNodeMethodImplementer("LoadStep")]
        public string GenerateLoadStepSub()
        {
            StringBuilder response;
            string next;
            string previous;
            string finish;
            string cancel;
            string wizardData;
            bool hasCancelAction;

            response = new StringBuilder();

            next = (string)GetProperty("Next");
            previous = (string)GetProperty("Previous");
            finish = (string)GetProperty("Finish");
            // The cancel control name is read only when a cancel action exists, and every cancel
            // line below is emitted under the same check.
            hasCancelAction = HasCancelAction();
            cancel = string.Empty;
            if (hasCancelAction)
            {
                cancel = (string)GetProperty("Cancel");
            }
            // This holds the SDT variable name followed by ".ToJson()". Because later lines prefix
            // it with "&", the generated code passes the serialized wizard data to each Create
            // call.
            wizardData = $"{GetProperty("WizardSDT")}.ToJson()";

            // These defaults come before the case block, so each case only needs to emit what
            // differs from them.
            response.AppendLine($"{next}.Visible = True");
            response.AppendLine($"{previous}.Visible = True");
            response.AppendLine($"{finish}.Visible = False");
            response.AppendLine($"&{GetProperty("IsFinish")} = False");
            if (hasCancelAction)
            {
                response.AppendLine($"{cancel}.Visible = True");
            }
            response.AppendLine("Do Case");

            WizardStepsNode wizardSteps = GetChildByType<WizardStepsNode>();
            if (wizardSteps != null)
            {
                // The children are counted once here and enumerated again below, and the last-step
                // check depends on both passes seeing the same sequence.
                int totalSteps = wizardSteps.GetChildrenByType<WizardStepNode>().Count();
                int currentStep = 1;

                foreach (var wizardStep in wizardSteps.GetChildrenByType<WizardStepNode>())
                {
                    response.AppendLine($"Case &{GetProperty("WizardStep")} = {currentStep}");

                    // If the step's object does not resolve, its case still appears but attaches
                    // no component.
                    WebUserControl stepComponent = wizardStep.Resolve<WebUserControl>(this.GetKBModel().Environment.TargetKBVersion.GUID);
                    if (stepComponent != null)
                    {
                        response.AppendLine($"{GetProperty("WizardStepComponent")}.Object = {stepComponent.GetFullyQualifiedName()}.Create(&{wizardData})");
                    }

                    // With three steps, case 1 hides Previous and case 3 hides Next, shows Finish
                    // and sets IsFinish to True. With a single step, both branches fire in case 1.
                    if (currentStep == 1)
                    {
                        response.AppendLine($"{previous}.Visible = False");
                    }
                    if (currentStep == totalSteps)
                    {
                        response.AppendLine($"{next}.Visible = False");
                        response.AppendLine($"{finish}.Visible = True");
                        response.AppendLine($"&{GetProperty("IsFinish")} = True");
                    }
                    currentStep++;
                }

                // After the loop currentStep equals totalSteps+1, so this case is the completion
                // step. It is emitted whether or not an after-complete panel is configured.
                response.AppendLine($"Case &{GetProperty("WizardStep")} = {currentStep}");

                // Unlike the collection generator, this check ignores the as-new-step option and
                // only needs the panel reference to resolve.
                if (AfterCompletePanel != null)
                {
                    WebPanel webPanel = AfterCompletePanel.Resolve<WebPanel>(this.GetKBModel().Environment.TargetKBVersion.GUID);
                    if (webPanel != null)
                    {
                        response.AppendLine($"{GetProperty("WizardStepComponent")}.Object = {webPanel.GetFullyQualifiedName()}.Create(&{wizardData})");
                    }
                }

                // In the completion case every navigation button is hidden and Finish keeps its
                // default of not visible. The steps user control is marked completed before the
                // after-complete hook runs.
                if (hasCancelAction)
                {
                    response.AppendLine($"{cancel}.Visible = False");
                }
                response.AppendLine($"{next}.Visible = False");
                response.AppendLine($"{previous}.Visible = False");
                response.AppendLine($"{GetProperty("SELDAZOWizardStepsUC")}.WizardCompleted = True");
                response.AppendLine($"Do {GetProperty("UserAfterCompleteSub")}");
            }
            // EndCase is emitted even when there is no steps node, which leaves an empty Do Case
            // block.
            response.AppendLine("EndCase");

            // The user hook is called after the case block, so it sees the component and
            // visibility already set for the new step.
            response.AppendLine($"Do {GetProperty("UserLoadStep")}");
            return response.ToString();
        }

        // Returns a single comment line as the default body of the user load-step event, which the
        // LoadStep sub calls after each step is loaded.
        [BaseDesignerNodeMethodImplementer("UserLoadStep")]
        public string GenerateUserLoadStepSub()
        {
            return "// This method is executed after a new step is loaded";
        }
    }
}
