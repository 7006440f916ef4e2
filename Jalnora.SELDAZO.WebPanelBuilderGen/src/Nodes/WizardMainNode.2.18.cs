/*
 * Generates the source text for several of the wizard's generated routines, one public method per
 * routine slot; the second attribute argument pairs each method with a name declared by the class
 * attributes. GenerateLoadStepSub builds a Do Case over the step variable, with one case for each
 * WizardStepNode under the WizardStepsNode child and one extra completion case after the last
 * step. GenerateGlobalWizardNextEvent either moves the step variable forward by one or, when
 * IsFinish is set, validates and jumps to that completion case, then emits the step-loading call.
 * The generated routines share state through generated variables rather than through C# fields:
 * LoadStep sets IsFinish on the last step, and the Next event reads it. The remaining methods
 * return fixed comment text or a single call that the user fills in or that relays control
 * elsewhere.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes {
    using System.Text;
    using System.Collections.Generic;
    using System.Linq;
    
    
    // Each attribute pairs a key with a name pattern containing {InternalName}. Code in this file
    // passes these keys, such as "Next", "WizardSDT" or "UserAfterCompleteSub", to GetControlName,
    // GetVariableName and GetMethodName. Renaming a key here means changing every such lookup that
    // uses it.
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ResponsiveTable_ContainerNode", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Virtual, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Protected, "ResponsiveTable_MainAttributes_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("WizardStep", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Protected, "WizardStep_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("StepNumber", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Protected, "StepNumber_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("AuxIndex", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Protected, "Index_{InternalName}", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("GoToStep", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Virtual, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Protected, "\'GoToStep({InternalName})\'", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("Step", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Protected, "Step_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("WizardData", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Protected, "WizardData_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("IsValidWizard", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Protected, "IsValid_{InternalName}", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("TitleClick", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Protected, "TextBlock_Title_{InternalName}.Click", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("TableMainWizard", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Virtual, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Protected, "TableMainWizard_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("TitleTextblock", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Event, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Protected, "TextBlock_Title_{InternalName}", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("UserAfterCompleteSub", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Virtual, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "\'U_AfterComplete({InternalName})\'", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("ToggleSubroutine", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Virtual, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Protected, "\'ToggleCollapsibleSection({InternalName})\'", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("IsWizardStepAvailable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Protected, "IsWizardStepAvailable_{InternalName}", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("LoadStep", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Virtual, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Protected, "\'LoadStep({InternalName})\'", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("UserLoadStep", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Virtual, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "\'U_LoadStep({InternalName})\'", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("GlobalWizardNext", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Protected, "GlobalEvents.K2B_WizardNext", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("InitializeWizardSDT", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Virtual, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "\'U_InitializeWizardSDT({InternalName})\'", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("LoadConditionalStepControler", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Virtual, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Protected, "\'LoadConditionalStepController({InternalName})\'", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("U_GlobalWizardNext", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Virtual, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "\'U_WizardNext\'", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("IncreaseStep", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Protected, "IncreaseStep_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("WizardSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Protected, "WizardSDT_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("IsFinish", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Protected, "IsFinish_{InternalName}", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("UserBeforeCompleteWizard", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Virtual, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "\'U_BeforeComplete({InternalName})\'", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("DoNext", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Virtual, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Protected, "\'DoNext({InternalName})\'", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("DoPrevious", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Virtual, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Protected, "\'DoPrevious({InternalName})\'", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("Steps", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Protected, "Steps_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("Finish", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Event, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Protected, "Finish_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("WizardStepComponent", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Event, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Protected, "StepComponent_{InternalName}", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("Finish", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Protected, "\'Finish({InternalName})\'", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("Cancel", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Protected, "\'Cancel({InternalName})\'", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("Previous", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Protected, "\'Previous({InternalName})\'", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("K2BWizardStepsUC", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Event, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Protected, "K2BWizardStepsUC_{InternalName}", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("Next", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Protected, "\'Next({InternalName})\'", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("Previous", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Event, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Protected, "Previous_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("Description", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Event, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Protected, "Description_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("Cancel", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Event, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Protected, "Cancel_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("Icon", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Event, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Protected, "Icon_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("CollapsibleImageContainer", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Event, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Protected, "CollapsibleImageContainer_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("CollapsibleImage", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Event, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Protected, "CollapsibleImage_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("Next", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Event, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Protected, "Next_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("TitleCell", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Event, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Protected, "TitleCell_Title_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinitionAttribute("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(LanviRa.Resources.Icons), InternalNameVisible=false, InternalNameDescription="Wizard")]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("CollapsibleImageClick", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Protected, "CollapsibleImage_{InternalName}.Click", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("TitleContainerTable", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Event, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Protected, "TitleContainerTable_{InternalName}", true)]
    public partial class WizardMainNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode, Jalnora.SELDAZO.ObjectDesigner.Interop.IAbstractWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeGetDefaultValue, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands, Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IMethodsGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeIsVisibleProperty, Jalnora.SELDAZO.ObjectDesigner.Interop.IDynamicMethodsGenerator, ICardComponent {
        
        // Produces the body of the LoadStep routine, which shows the component for the current
        // step and sets the navigation buttons. For three steps it emits cases 1, 2 and 3 for the
        // step components, then case 4 for completion.
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementerAttribute("LoadStep")]
        public string GenerateLoadStepSub() {
            // The generated text is built one line at a time, so the order of the AppendLine calls
            // below is the order of the generated statements.
            System.Text.StringBuilder source = new System.Text.StringBuilder();
            bool hasCancelAction;
            string nextControlName;
            string previousControlName;
            string finishControlName;
            string cancelControlName;
            string sdtAttributeName;
            WizardStepsNode stepNode;
            int counter;
            int stepCount;
            System.Collections.Generic.IEnumerator<WizardStepNode> enumerator;
            nextControlName = ((string)(this.GetControlName("Next")));
            previousControlName = ((string)(this.GetControlName("Previous")));
            finishControlName = ((string)(this.GetControlName("Finish")));
            // The cancel control name is looked up only when a cancel action exists. Otherwise it
            // stays empty, and every line that uses it is guarded by the same flag.
            hasCancelAction = this.HasCancelAction();
            cancelControlName = string.Empty;
            if (hasCancelAction) {
                cancelControlName = ((string)(this.GetControlName("Cancel")));
            }
            // Each step component is created with the wizard SDT variable serialized by ToJson.
            // This single expression is reused for every step and for the after-complete panel, so
            // they all receive the same wizard data.
            sdtAttributeName = ((string)(this.GetVariableName("WizardSDT") + ".ToJson()"));
            // These statements set the defaults for a middle step: Next and Previous visible,
            // Finish hidden, IsFinish cleared. They run before Do Case, so each case only has to
            // override what differs for the first or the last step.
            source.AppendLine(nextControlName + ".Visible = True");
            source.AppendLine(previousControlName + ".Visible = True");
            source.AppendLine(finishControlName + ".Visible = False");
            source.AppendLine("&" + this.GetVariableName("IsFinish") + " = False");
            if (hasCancelAction) {
                source.AppendLine(cancelControlName + ".Visible = True");
            }
            source.AppendLine("Do Case");
            // The steps come from the single WizardStepsNode child. When it is missing, stepCount
            // is zero and no cases are emitted.
            stepNode = this.GetChildByType<WizardStepsNode>();
            counter = 1;
            // The count is taken before the loop so the loop can recognise the last step by
            // position. The loop does not look ahead in the enumerator.
            stepCount = stepNode != null ? stepNode.GetChildrenByType<WizardStepNode>().Count() : 0;
            if ((stepNode != null)) {
                enumerator = stepNode.GetChildrenByType<WizardStepNode>().GetEnumerator();
                try {
                    for (; enumerator.MoveNext(); ) {
                        WizardStepNode step = enumerator.Current;
                        // Cases are numbered from 1 in child order. The step variable therefore
                        // holds a 1-based position, and reordering the child nodes renumbers the
                        // steps.
                        source.AppendLine(string.Format("Case &{0} = {1}", this.GetVariableName("WizardStep"), counter));
                        // The component is resolved from the step's Component through the model,
                        // and its object name is written into the Create call.
                        source.AppendLine(string.Format("{0}.Object = {1}.Create(&{2})", this.GetControlName("WizardStepComponent"), step.Component.GetKBObject(this.Root.Model).Name, sdtAttributeName));
                        // On the first step Previous is hidden, because there is nowhere to go
                        // back to.
                        if ((counter == 1)) {
                            source.AppendLine(previousControlName + ".Visible = False");
                        }
                        // On the last step Next is swapped for Finish and IsFinish is set to True.
                        // The Next event reads IsFinish to decide between completing and
                        // advancing. With a single step, counter is 1 and stepCount is 1, so both
                        // this block and the first-step block apply to the same case.
                        if ((counter == stepCount)) {
                            source.AppendLine(nextControlName + ".Visible = False");
                            source.AppendLine(finishControlName + ".Visible = True");
                            source.AppendLine("&" + this.GetVariableName("IsFinish") + " = True");
                        }
                        counter = (counter + 1);
                    }
                }
                finally {
                    // The enumerator is disposed in finally, so it is released even if resolving a
                    // step component throws during generation.
                    if (enumerator != null) enumerator.Dispose();
                }
                // After the loop, counter equals stepCount plus one. This completion case matches
                // the value the Next event assigns with Count() + 1 when the wizard finishes, so
                // both must keep counting the same children.
                source.AppendLine(string.Format("Case &{0} = {1}", this.GetVariableName("WizardStep"), counter));
                // The after-complete panel is loaded into the step component only when it is set
                // and resolves to an object in the model. Otherwise the completion case only
                // changes visibility and calls the hook.
                if (this.AfterCompletePanel != null && this.AfterCompletePanel.GetKBObject(this.Root.Model) != null) {
                    source.AppendLine(string.Format("{0}.Object = {1}.Create(&{2})", this.GetControlName("WizardStepComponent"), this.AfterCompletePanel.GetKBObject(this.Root.Model).Name, sdtAttributeName));
                }
                if (hasCancelAction) {
                    source.AppendLine(cancelControlName + ".Visible = False");
                }
                // On completion every navigation button is hidden. Finish was already hidden by
                // the defaults before Do Case, and the steps control is marked as completed.
                source.AppendLine(nextControlName + ".Visible = False");
                source.AppendLine(previousControlName + ".Visible = False");
                source.AppendLine(this.GetControlName("K2BWizardStepsUC") + ".WizardCompleted = True");
                // The user's after-complete routine runs only in the completion case, after the
                // panel and visibility changes.
                source.AppendLine("Do " + this.GetMethodName("UserAfterCompleteSub"));
                source.AppendLine("EndCase");
            }
            // The user's load-step hook is emitted after Do Case, so it runs after every step
            // change, including the completion case.
            source.AppendLine("Do " + this.GetMethodName("UserLoadStep"));
            return source.ToString();
        }
        
        // Supplies the initial body of the user load-step routine: only a comment line, left for
        // the user to fill in.
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementerAttribute("UserLoadStep")]
        public string GenerateUserLoadStepSub() {
            return "// This method is executed after a new step is loaded";
        }
        
        // Produces the handler for the global wizard-next event. This handler decides between
        // finishing the wizard and moving to the next step.
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementerAttribute("GlobalWizardNext")]
        public string GenerateGlobalWizardNextEvent() {
            System.Text.StringBuilder source = new System.Text.StringBuilder();
            string wizardStepControlName;
            string isFinishControlName;
            WebFormNode webFormComponent;
            WizardStepsNode stepNode;
            wizardStepControlName = ((string)(this.GetVariableName("WizardStep")));
            isFinishControlName = ((string)(this.GetVariableName("IsFinish")));
            // The SDT-loading code is appended first, before the main web form's event prologue,
            // so it precedes the prologue in the generated handler.
            this.LoadSDTCode(source);
            // The prologue and epilogue come from the root's main node, seen as a WebFormNode, and
            // wrap the whole handler body.
            webFormComponent = this.Root.MainNode as WebFormNode;
            webFormComponent.GenerateEventPrologue(source);
            // IsFinish was set by LoadStep on the last step. It selects the completion branch
            // here, and otherwise the handler advances one step.
            source.AppendLine("If &" + isFinishControlName);
            // IsValidWizard is reset to True just before the user's before-complete routine, so
            // that routine can cancel completion by setting it to False. If it does, the step
            // stays unchanged.
            source.AppendLine("&" + this.GetVariableName("IsValidWizard") + " = True");
            source.AppendLine("Do " + this.GetMethodName("UserBeforeCompleteWizard"));
            source.AppendLine("If &" + this.GetVariableName("IsValidWizard"));
            stepNode = this.GetChildByType<WizardStepsNode>();
            if ((stepNode != null)) {
                // Completing sets the step to the number of steps plus one, which is the
                // completion case emitted by LoadStep. For three steps this writes 4.
                source.AppendLine(string.Format("&{0} = {1}", wizardStepControlName, stepNode.GetChildrenByType<WizardStepNode>().Count() + 1));
            }
            // The step-loading call is emitted only inside the validity check, so an invalid
            // wizard reloads nothing.
            this.LoadStepMethodToCall(source, true);
            source.AppendLine("EndIf");
            source.AppendLine("Else");
            // In the non-finishing branch the step moves forward by exactly one, and IsFinish is
            // cleared before the step loads. LoadStep sets IsFinish again if the new step is the
            // last one.
            source.AppendLine(string.Concat(new string[] { "&", wizardStepControlName, "=  &", wizardStepControlName, " + 1" }));
            source.AppendLine("&" + isFinishControlName + " = False");
            this.LoadStepMethodToCall(source, true);
            // The user's next hook is called only in the advancing branch, after the new step is
            // loaded. It is not called when the wizard completes.
            source.AppendLine("Do " + this.GetMethodName("U_GlobalWizardNext"));
            source.AppendLine("EndIf");
            webFormComponent.GenerateEventEpilogue(source);
            return source.ToString();
        }
        
        // Supplies the initial body of the user routine that follows a Next action: a single
        // comment line.
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementerAttribute("U_GlobalWizardNext")]
        public string GenerateUserGlobalWizardNext() {
            return "// This method is executed after the Next action is performed in the wizard.";
        }
        
        // Supplies the initial body of the before-complete routine. It names the generated
        // validity variable, so the hint matches whatever name this node resolves for it.
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementerAttribute("UserBeforeCompleteWizard")]
        public string GenerateUserFinishWizardSub() {
            System.Text.StringBuilder source = new System.Text.StringBuilder();
            source.AppendLine("// Use this subrutine to execute custom code before the wizard is completed");
            source.AppendLine(("// Validations can be performed in this method. Set the &" + (this.GetVariableName("IsValidWizard") + " variable to False if the wizard data is invalid")));
            return source.ToString();
        }
        
        // The DoNext routine does not change the step itself. Its body is a single call to the
        // global wizard-confirm event, so step advancing goes through the global events instead.
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementerAttribute("DoNext")]
        public string GenerateDoNextSub() {
            return "GlobalEvents.K2B_WizardConfirm()";
        }
    }
}
