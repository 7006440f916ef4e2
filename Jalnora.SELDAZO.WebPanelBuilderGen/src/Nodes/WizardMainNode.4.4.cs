/*
 * Generates the GeneXus source for a wizard node's navigation: finishing, advancing, going back
 * and jumping to a step. The class attributes declare the hidden controls, variables and
 * subroutines the node owns, each named from a template holding {InternalName}. The generator
 * methods look those names up through GetPropertyValue and splice them into the text they build.
 * They share one wizard-step variable: the next-event raises it, Previous lowers it, GoToStep
 * lowers it or defers to DoNext, and FinishSub sets it past the last step. Each change of the step
 * is followed by the step-loading code from LoadStepMethodToCall.
 */
using System;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    #region class InternalName controls
    // Hidden controls the node adds to the form; the fourth argument is the name template, with
    // {InternalName} as its placeholder.
    [ControlDef("Finish", ControlType_Enum.TextBox, ControlVisibilityType_Enum.NoVisible, "Finish_{InternalName}", true)]
    [ControlDef("WizardStepComponent", ControlType_Enum.TextBox, ControlVisibilityType_Enum.NoVisible, "StepComponent_{InternalName}", true)]
    [ControlDef("Cancel", ControlType_Enum.TextBox, ControlVisibilityType_Enum.NoVisible, "Cancel_{InternalName}", true)]
    [ControlDef("SELDAZOWizardStepsUC", ControlType_Enum.TextBox, ControlVisibilityType_Enum.NoVisible, "SELDAZOWizardStepsUC_{InternalName}", true)]
    [ControlDef("Previous", ControlType_Enum.TextBox, ControlVisibilityType_Enum.NoVisible, "Previous_{InternalName}", true)]
    [ControlDef("TableMainWizard", ControlType_Enum.TableDesigner, ControlVisibilityType_Enum.NoVisible, "TableMainWizard_{InternalName}", true)]
    [ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.TableDesigner, ControlVisibilityType_Enum.NoVisible, "ResponsiveTable_MainAttributes_{InternalName}", true)]
    [ControlDef("Next", ControlType_Enum.TextBox, ControlVisibilityType_Enum.NoVisible, "Next_{InternalName}", true)]
    [ControlDef("Description", ControlType_Enum.TextBox, ControlVisibilityType_Enum.NoVisible, "Description_{InternalName}", true)]
    #endregion

    #region class InternalName variables
    [VariableDef("StepNumber", VariableVisibilityType_Enum.NoVisible, "StepNumber_{InternalName}", true)]
    [VariableDef("Step", VariableVisibilityType_Enum.NoVisible, "Step_{InternalName}", true)]
    [VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.NoVisible, "IsWizardStepAvailable_{InternalName}", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.NoVisible, "WizardData_{InternalName}", true)]
    [VariableDef("Steps", VariableVisibilityType_Enum.NoVisible, "Steps_{InternalName}", true)]
    [VariableDef("IsFinish", VariableVisibilityType_Enum.NoVisible, "IsFinish_{InternalName}", true)]
    [VariableDef("IsValidWizard", VariableVisibilityType_Enum.NoVisible, "IsValid_{InternalName}", true)]
    [VariableDef("AuxIndex", VariableVisibilityType_Enum.NoVisible, "Index_{InternalName}", true)]
    [VariableDef("WizardSDT", VariableVisibilityType_Enum.NoVisible, "WizardSDT_{InternalName}", true)]
    [VariableDef("IncreaseStep", VariableVisibilityType_Enum.NoVisible, "IncreaseStep_{InternalName}", true)]    
    #endregion

    #region class InternalName methods
    [MethodDef("DoNext", MethodType_Enum.WithoutParameters, MethodVisibilityType_Enum.interface_protected, "'DoNext({InternalName})'", true)]
    [MethodDef("DoPrevious", MethodType_Enum.WithoutParameters, MethodVisibilityType_Enum.interface_protected, "'DoPrevious({InternalName})'", true)]
    [MethodDef("GoToStep", MethodType_Enum.WithoutParameters, MethodVisibilityType_Enum.interface_protected, "'GoToStep({InternalName})'", true)]
    [MethodDef("UserBeforeCompleteWizard", MethodType_Enum.WithoutParameters, MethodVisibilityType_Enum.All, "'U_BeforeComplete({InternalName})'", true)]
    [MethodDef("UserLoadStep", MethodType_Enum.WithoutParameters, MethodVisibilityType_Enum.All, "'U_LoadStep({InternalName})'", true)]
    [MethodDef("GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.interface_protected, "GlobalEvents.SELDAZO_WizardNext", true)]
    [MethodDef("U_GlobalWizardNext", MethodType_Enum.WithoutParameters, MethodVisibilityType_Enum.All, "'U_WizardNext'", true)]
    #endregion
    [NodeDefinitionAttribute("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Wizard")]
    [VariableDef("WizardStep", VariableVisibilityType_Enum.NoVisible, "WizardStep_{InternalName}", true)]
    [MethodDef("FinishSub", MethodType_Enum.WithoutParameters, MethodVisibilityType_Enum.interface_protected, "'FinishSub({InternalName})'", true)]
    
    [MethodDef("UserAfterCompleteSub", MethodType_Enum.WithoutParameters, MethodVisibilityType_Enum.All, "'U_AfterComplete({InternalName})'", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.WithoutParameters, MethodVisibilityType_Enum.All, "'U_ConfirmNo({InternalName})'", false)]
    [MethodDef("LoadConditionalStepControler", MethodType_Enum.WithoutParameters, MethodVisibilityType_Enum.interface_protected, "'LoadConditionalStepController({InternalName})'", true)]
    [MethodDef("InitializeWizardSDT", MethodType_Enum.WithoutParameters, MethodVisibilityType_Enum.All, "'U_InitializeWizardSDT({InternalName})'", true)]
    [MethodDef("LoadStep", MethodType_Enum.WithoutParameters, MethodVisibilityType_Enum.interface_protected, "'LoadStep({InternalName})'", true)]
    [MethodDef("Previous", MethodType_Enum.Event, MethodVisibilityType_Enum.interface_protected, "'Previous({InternalName})'", true)]
    [MethodDef("Finish", MethodType_Enum.Event, MethodVisibilityType_Enum.interface_protected, "'Finish({InternalName})'", true)]
    [MethodDef("Next", MethodType_Enum.Event, MethodVisibilityType_Enum.interface_protected, "'Next({InternalName})'", true)]
    [MethodDef("Cancel", MethodType_Enum.Event, MethodVisibilityType_Enum.interface_protected, "'Cancel({InternalName})'", true)]
    public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands,  IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
    {
        #region Methods
        // Emits the FinishSub body. The validity flag is set True and the user hook runs; only if
        // the hook leaves the flag True is the step moved past the last one and loaded.
        [BaseDesignerNodeMethodImplementerAttribute("FinishSub")]
        public string GenerateFinishSubroutine()
        {
            System.Text.StringBuilder sourceCode = new System.Text.StringBuilder();
            string wizardStep = (string)GetPropertyValue("WizardStep");
            // The flag is set True before the hook on every run, so a False left by an earlier run
            // cannot block this one.
            sourceCode.AppendLine(string.Format("&{0} = True", (string)GetPropertyValue("IsValidWizard")));
            sourceCode.AppendLine(string.Format("Do {0}", (string)GetPropertyValue("UserBeforeCompleteWizard")));
            sourceCode.AppendLine(string.Format("If &{0}", (string)GetPropertyValue("IsValidWizard")));
            // Without a WizardStepsNode child no step assignment is emitted, but the load call and
            // EndIf still are, so the emitted If stays balanced.
            WizardStepsNode wizardSteps = GetChildByType<WizardStepsNode>();
            if (wizardSteps != null)
            {
                // Count() + 1 puts the step one beyond the last: with 3 WizardStepNode children
                // the emitted line sets the step variable to 4.
                sourceCode.AppendLine(string.Format("&{0} = {1}", wizardStep, wizardSteps.GetChildrenByType<WizardStepNode>().Count() + 1));
            }

            // Emitted inside the If, so an invalid wizard keeps its current step and nothing is
            // reloaded.
            LoadStepMethodToCall(sourceCode, true);

            sourceCode.AppendLine("EndIf");
            return sourceCode.ToString();
        }

        // Emits the handler of the global wizard-next event. When IsFinish is true, finishing goes
        // through FinishSub, either directly or behind a confirmation. Otherwise the step is
        // increased, IsFinish is cleared, the new step is loaded and the user hook runs.
        [BaseDesignerNodeMethodImplementerAttribute("GlobalWizardNext")]
        public string GenerateGlobalWizardNextEvent()
        {
            System.Text.StringBuilder sourceCode = new System.Text.StringBuilder();
            string wizardStep = (string)GetPropertyValue("WizardStep");
            string isFinishVariable = (string)GetPropertyValue("IsFinish");
            // The SDT code is emitted first, so it comes before the conditional-step code and the
            // branch.
            LoadSDTCode(sourceCode);
            WebFormNode webFormNode = Node.GetInstance(DesignerObject) as WebFormNode;
            // The conditional-step code is opened here and closed after the whole If/Else, so any
            // code added to this handler must stay between the two calls.
            LoadConditionalStepsCode(webFormNode, sourceCode);

            sourceCode.AppendLine(string.Format("If &{0}", isFinishVariable));
            // With conditional confirmation the emitted code sets the message and runs
            // RequiredConfirm. If confirmation turns out to be required, the dialog is shown
            // instead of finishing; otherwise FinishSub runs at once.
            if (Confirm == ConfirmTypeEnum.Conditional)
            {
                sourceCode.AppendLine(string.Format("&{0} = {1}", (string)webFormNode.GetPropertyValue("ConfirmMessage"), ConfirmMessage));
                sourceCode.AppendLine(string.Format("Do {0}", (string)GetPropertyValue("RequiredConfirm")));
                sourceCode.AppendLine(string.Format("If &{0} = True", (string)webFormNode.GetPropertyValue("ConfirmationRequired")));
                // Stores the FinishSub name as a string literal instead of calling it, so while
                // the dialog is visible nothing finishes in this branch.
                sourceCode.AppendLine(string.Format("&{0} = !\"{1}\"", (string)webFormNode.GetPropertyValue("ConfirmationSubId"), (string)GetPropertyValue("FinishSub")));
                sourceCode.AppendLine(string.Format("{0}.ConfirmMessage = &{1}", (string)webFormNode.GetPropertyValue("ConditionalConfirmDialog"), (string)webFormNode.GetPropertyValue("ConfirmMessage")));
                sourceCode.AppendLine(string.Format("{0}.Visible = True", (string)webFormNode.GetPropertyValue("ConditionalConfirmDialog")));
                sourceCode.AppendLine("Else");
                sourceCode.AppendLine(string.Format("Do {0}", (string)GetPropertyValue("FinishSub")));
                sourceCode.AppendLine("EndIf");
            }
            else
            {
                // Without conditional confirmation FinishSub is called straight away.
                sourceCode.AppendLine(string.Format("Do {0}", (string)GetPropertyValue("FinishSub")));
            }

            sourceCode.AppendLine("Else");
            // Example: step 2 becomes 3; no upper bound is emitted here.
            sourceCode.AppendLine(string.Format("&{0} = &{0} + 1", wizardStep));
            // Cleared so that a later event takes the Next branch again unless IsFinish is set
            // anew.
            sourceCode.AppendLine(string.Format("&{0} = False", isFinishVariable));
            LoadStepMethodToCall(sourceCode, true);
            // The user hook runs only after the new step has been loaded.
            sourceCode.AppendLine(string.Format("Do {0}", (string)GetPropertyValue("U_GlobalWizardNext")));
            sourceCode.AppendLine("EndIf");
            CloseConditionalStepsCode(webFormNode, sourceCode);

            return sourceCode.ToString();
        }

        [BaseDesignerNodeMethodImplementerAttribute("U_GlobalWizardNext")]
        public string GenerateUserGlobalWizardNext()
        {
            // Default body of the user hook: a single comment line for the user to replace.
            return "// This method is executed after the Next action is performed in the wizard.";

        }

        [BaseDesignerNodeMethodImplementerAttribute("UserBeforeCompleteWizard")]
        public string GenerateUserFinishWizardSub()
        {
            System.Text.StringBuilder sourceCode = new System.Text.StringBuilder();
            // Default body of the before-complete hook. The IsValidWizard name is inserted so the
            // hint names the same variable that FinishSub tests.
            sourceCode.AppendLine("// Use this subrutine to execute custom code before the wizard is completed");
            sourceCode.AppendLine(string.Format("// Validations can be performed in this method. Set the &{0} variable to False if the wizard data is invalid", (string)GetPropertyValue("IsValidWizard")));
            return sourceCode.ToString();
        }

        [BaseDesignerNodeMethodImplementerAttribute("DoNext")]
        public string GenerateDoNextSub()
        {
            // DoNext does not touch the step variable; it only emits a call to
            // SELDAZO_WizardConfirm on the name held in WizardMainNodePatternName.
            return string.Format("{0}.SELDAZO_WizardConfirm()", WizardMainNodePatternName);
        }

        [BaseDesignerNodeMethodImplementerAttribute("DoPrevious")]
        public string GenerateDoPreviousSub()
        {
            System.Text.StringBuilder sourceCode = new System.Text.StringBuilder();
            string wizardStep = (string)GetPropertyValue("WizardStep");

            // The guard keeps the step at 1 or above: at step 1 nothing happens; at step 3 the
            // step becomes 2 and is loaded.
            sourceCode.AppendLine(string.Format("If &{0} > 1", wizardStep));
            sourceCode.AppendLine(string.Format(" &{0} =  &{0} - 1", wizardStep));
            // Passes false, while the Finish and Next paths pass true.
            LoadStepMethodToCall(sourceCode, false);
            sourceCode.AppendLine("EndIf");

            return sourceCode.ToString();
        }

        [BaseDesignerNodeMethodImplementerAttribute("GoToStep")]
        public string GenerateGoToStepSub()
        {
            System.Text.StringBuilder sourceCode = new System.Text.StringBuilder();
            string wizardStep = (string)GetPropertyValue("WizardStep");
            // Despite its name, auxIndex holds the name looked up for StepNumber, not for
            // AuxIndex.
            string auxIndex = (string)GetPropertyValue("StepNumber");

            // There are three cases. A target above the current step goes through DoNext instead
            // of jumping there. A target below it is assigned directly and loaded. An equal target
            // emits nothing. Example with the current step at 3: target 5 runs DoNext, target 1
            // sets the step to 1 and loads it, and target 3 does nothing.
            sourceCode.AppendLine(string.Format("If &{0} > &{1}", auxIndex, wizardStep));
            sourceCode.AppendLine(string.Format("Do {0}", (string)GetPropertyValue("DoNext")));
            sourceCode.AppendLine("Else");
            sourceCode.AppendLine(string.Format("If &{0} < &{1}", auxIndex, wizardStep));
            sourceCode.AppendLine(string.Format("&{0} = &{1}", wizardStep, auxIndex));
            LoadStepMethodToCall(sourceCode, false);
            sourceCode.AppendLine("EndIf");
            // The two EndIf lines close the inner and then the outer If.
            sourceCode.AppendLine("EndIf");
            return sourceCode.ToString();

        }
        #endregion

    }
}
