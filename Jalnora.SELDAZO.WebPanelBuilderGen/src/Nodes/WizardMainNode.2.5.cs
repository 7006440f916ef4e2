/*
 * A wizard designer node declares, through its attributes, the controls, variables and subroutines
 * it generates, each named from a pattern holding {InternalName}. It decides which properties to
 * show from the after-complete panel, the active web version and the title, and it validates the
 * layout reference and SDT before generation. It also offers node commands and yields the form
 * variables it needs. ShouldContainConditionalStep is the shared switch: it adds one extra
 * variable in GetVariables and makes LoadStepMethodToCall emit the conditional controller call
 * instead of plain LoadStep. AppendStartCode writes the initialization text and ends through that
 * same switch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Location;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.FormControls.Extensibility;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common.Commands;
using Jalnora.SELDAZO.Common.Commands.Extensibility;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.Genexus.Common.Parts;
using LanviRa.Resources;
using LanviRa.ResponsiveLayout.Constants;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Entities;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
   

    // The {InternalName} placeholder in each name pattern ties every generated control, variable
    // and subroutine to this node's internal name.
    [ControlDef("Next", ControlType_Enum.Control, ControlVisibilityType_Enum.OnlyWhenReal, "Next_{InternalName}", true)]
    [ControlDef("Previous", ControlType_Enum.Control, ControlVisibilityType_Enum.OnlyWhenReal, "Previous_{InternalName}", true)]
    [ControlDef("Finish", ControlType_Enum.Control, ControlVisibilityType_Enum.OnlyWhenReal, "Finish_{InternalName}", true)]
    [ControlDef("Cancel", ControlType_Enum.Control, ControlVisibilityType_Enum.OnlyWhenReal, "Cancel_{InternalName}", true)]
    [ControlDef("SELDAZOWizardStepsUC", ControlType_Enum.Control, ControlVisibilityType_Enum.OnlyWhenReal, "SELDAZOWizardStepsUC_{InternalName}", true)]
    [ControlDef("WizardStepComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.OnlyWhenReal, "StepComponent_{InternalName}", true)]
    [ControlDef("TableMainWizard", ControlType_Enum.Container, ControlVisibilityType_Enum.OnlyWhenReal, "TableMainWizard_{InternalName}", true)]


    [ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Container, ControlVisibilityType_Enum.OnlyWhenReal, "ResponsiveTable_MainAttributes_{InternalName}", true)]
    [ControlDef("Description", ControlType_Enum.Control, ControlVisibilityType_Enum.OnlyWhenReal, "Description_{InternalName}", true)]


    [VariableDef("Step", VariableVisibilityType_Enum.OnlyWhenReal, "Step_{InternalName}", true)]
    [VariableDef("StepNumber", VariableVisibilityType_Enum.OnlyWhenReal, "StepNumber_{InternalName}", true)]
    [VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.OnlyWhenReal, "IsWizardStepAvailable_{InternalName}", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.OnlyWhenReal, "WizardData_{InternalName}", true)]
    [VariableDef("Steps", VariableVisibilityType_Enum.OnlyWhenReal, "Steps_{InternalName}", true)]
    [VariableDef("IsFinish", VariableVisibilityType_Enum.OnlyWhenReal, "IsFinish_{InternalName}", true)]
    [VariableDef("IsValidWizard", VariableVisibilityType_Enum.OnlyWhenReal, "IsValid_{InternalName}", true)]
    [VariableDef("AuxIndex", VariableVisibilityType_Enum.OnlyWhenReal, "Index_{InternalName}", true)]
    [VariableDef("WizardSDT", VariableVisibilityType_Enum.OnlyWhenReal, "WizardSDT_{InternalName}", true)]
    [VariableDef("IncreaseStep", VariableVisibilityType_Enum.OnlyWhenReal, "IncreaseStep_{InternalName}", true)]

    [MethodDef("DoNext", MethodType_Enum.UserAllowed, MethodVisibilityType_Enum.OnlyWhenReal, "'DoNext({InternalName})'", true)]
    [MethodDef("DoPrevious", MethodType_Enum.UserAllowed, MethodVisibilityType_Enum.OnlyWhenReal, "'DoPrevious({InternalName})'", true)]
    [MethodDef("GoToStep", MethodType_Enum.UserAllowed, MethodVisibilityType_Enum.OnlyWhenReal, "'GoToStep({InternalName})'", true)]
    [MethodDef("UserBeforeCompleteWizard", MethodType_Enum.UserAllowed, MethodVisibilityType_Enum.HiddenWhenNotReal, "'U_BeforeComplete({InternalName})'", true)]
    [MethodDef("UserLoadStep", MethodType_Enum.UserAllowed, MethodVisibilityType_Enum.HiddenWhenNotReal, "'U_LoadStep({InternalName})'", true)]

    [MethodDef("GlobalWizardNext", MethodType_Enum.SystemConnected, MethodVisibilityType_Enum.OnlyWhenReal, "GlobalEvents.SELDAZO_WizardNext", true)]
    [MethodDef("U_GlobalWizardNext", MethodType_Enum.UserAllowed, MethodVisibilityType_Enum.HiddenWhenNotReal, "'U_WizardNext'", true)]


    [VariableDef("WizardStep", VariableVisibilityType_Enum.OnlyWhenReal, "WizardStep_{InternalName}", true)]
    [NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Wizard")]
    [MethodDef("UserAfterCompleteSub", MethodType_Enum.UserAllowed, MethodVisibilityType_Enum.HiddenWhenNotReal, "'U_AfterComplete({InternalName})'", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.UserAllowed, MethodVisibilityType_Enum.HiddenWhenNotReal, "'U_ConfirmNo({InternalName})'", false)]
    [MethodDef("LoadConditionalStepControler", MethodType_Enum.UserAllowed, MethodVisibilityType_Enum.OnlyWhenReal, "'LoadConditionalStepController({InternalName})'", true)]
    [MethodDef("InitializeWizardSDT", MethodType_Enum.UserAllowed, MethodVisibilityType_Enum.HiddenWhenNotReal, "'U_InitializeWizardSDT({InternalName})'", true)]
    [MethodDef("LoadStep", MethodType_Enum.UserAllowed, MethodVisibilityType_Enum.OnlyWhenReal, "'LoadStep({InternalName})'", true)]
    [MethodDef("Previous", MethodType_Enum.SystemConnected, MethodVisibilityType_Enum.OnlyWhenReal, "'Previous({InternalName})'", true)]
    [MethodDef("Finish", MethodType_Enum.SystemConnected, MethodVisibilityType_Enum.OnlyWhenReal, "'Finish({InternalName})'", true)]
    [MethodDef("Next", MethodType_Enum.SystemConnected, MethodVisibilityType_Enum.OnlyWhenReal, "'Next({InternalName})'", true)]
    [MethodDef("Cancel", MethodType_Enum.SystemConnected, MethodVisibilityType_Enum.OnlyWhenReal, "'Cancel({InternalName})'", true)]
    [MethodDef("FinishSub", MethodType_Enum.UserAllowed, MethodVisibilityType_Enum.OnlyWhenReal, "'FinishSub({InternalName})'", true)]
    public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
    {

        // Answers visibility for each property name this node exposes, and throws for any other
        // name.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Computed once up front, this is true only when a panel reference is set and it
            // resolves in the model, so a reference to an object that no longer resolves counts as
            // no panel.
            bool afterCompletePanelResult = AfterCompletePanel != null && AfterCompletePanel.Resolve(this.RootModule.Model) != null;
            switch (propertyName) {
                case "AfterCompletePanelAsNewStep":
                    return afterCompletePanelResult;
                case "AfterCompletePanelTitle":
                    {
                        // The title is shown only when the panel resolves and the panel is also
                        // set to appear as a new step.
                        if (!afterCompletePanelResult)
                            return false;
                        else
                            return AfterCompletePanelAsNewStep;
                    }
                case "SectionClass":
                    // The cast with "as" assumes the active web version is a WebFormNode, and the
                    // property is shown only for the Bootstrap generator.
                    return (this.RootModule.GetActiveWebVersion() as WebFormNode).WebVersion == WebFormGenerators_Enum.Bootstrap;
                case "IconImage":
                // Both properties share one rule: a Bootstrap generator and a non-empty Title.
                case "Collapsible":
                    {
                        if ((this.RootModule.GetActiveWebVersion() as WebFormNode).WebVersion != WebFormGenerators_Enum.Bootstrap)
                            return false;
                        else
                            return string.IsNullOrEmpty(Title) == false;
                    }
                case "StartCollapsed":
                    {
                        // StartCollapsed adds a third condition. For example, with Bootstrap,
                        // Title "Data" and Collapsible false, the result is false.
                        if ((this.RootModule.GetActiveWebVersion() as WebFormNode).WebVersion != WebFormGenerators_Enum.Bootstrap)
                            return false;
                        if (string.IsNullOrEmpty(Title))
                            return false;
                        else
                            return Collapsible;
                    }
                default:
                    // Any property name the switch does not list ends here, so a new visible-aware
                    // property needs its own case.
                    throw new WebPanelDesignerException(string.Format("{0} (PropertyName={1}; Type={2}).", WebPanelBuilderGen.Exception.StringConstants.ErrorAccessControlPropertyUnexistent, propertyName, this.GetType().Name));
            }
        }

        // The checks run in a fixed order, and each error returns false at once, which skips every
        // later check. The two layout-kind warnings are recorded without stopping, so validation
        // can still pass with warnings in the output.
        protected override bool InternalValidateData(OutputMessages output)
        {
            KBObjectReference keyResponsiveLayout = ResponsiveLayoutObject;
            if (keyResponsiveLayout == null)
            {
                output.Add(new OutputError(LanviRa.ResponsiveLayout.Constants.MessageText.LayoutDoesNotExists, MessageLevel.Error, new FormDesignerPosition(this)));
                return false;
            }

            // An unresolved reference produces the same message as a missing one.
            KBObject keySdt = keyResponsiveLayout.Resolve(this.RootModule.Model);
            if (keySdt == null)
            {
                output.Add(new OutputError(LanviRa.ResponsiveLayout.Constants.MessageText.LayoutDoesNotExists, MessageLevel.Error, new FormDesignerPosition(this)));
                return false;
            }

            // This is an if/else-if, so the layout-type check runs only for objects flagged as
            // layouts. A non-layout object gets only the first warning.
            if (!keySdt.GetPropertyValue<bool>(global::SELDAZO.Packages.SELDAZOCommonProperties.PropertiesConstants.IsLayout))
            {
                output.Add(new OutputError(String.Format(LanviRa.ResponsiveLayout.Constants.MessageText.ReferenceIsNotLayout, keySdt.Name), MessageLevel.Warning,
                new FormDesignerPosition(this), new UrlPosition("http://wiki.example/article?20802", LanviRa.ResponsiveLayout.Constants.MessageText.urlToArticle)));
            }
            else if (keySdt.GetPropertyValue<LanviRa.Utils.Constants.LayoutType_Enum>("LanviRa_LayoutType") != LanviRa.Utils.Constants.LayoutType_Enum.Wizard)
            {
                output.Add(new OutputError(String.Format(LanviRa.ResponsiveLayout.Constants.MessageText.LayoutBadType, keySdt.Name), MessageLevel.Warning,
                new FormDesignerPosition(this), new UrlPosition("http://wiki.example/article?20802", LanviRa.ResponsiveLayout.Constants.MessageText.urlToArticle)));
            }

            // SDT is checked after the layout warnings, so those warnings are still reported when
            // this error stops validation.
            if (SDT == null)
            {
                output.Add(new OutputError(LanviRa.ResponsiveLayout.Constants.MessageText.LayoutRequired, MessageLevel.Error, new FormDesignerPosition(this, "SDT"), new UrlPosition("http://wiki.example/article?21514", LanviRa.ResponsiveLayout.Constants.MessageText.urlToArticle)));
                return false;
            }

            // The active web version must itself have an SDT selected. This error carries no
            // designer position.
            if (!(this.RootModule.GetActiveWebVersion() as WebFormNode).HasSDT)
            {
                output.Add(new OutputError(Exception.StringConstants.NotSelectedSDT, MessageLevel.Error));
                return false;
            }
            // The result is true even when warnings were added above.
            return true;

        }

        // The commands are yielded lazily, and only when IsKB15 is false. In the other case the
        // sequence is empty.
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            if (LanviRa.ProjectUtils.KBObject.Utility.IsKB15() == false)
            {
                yield return new CommandParameterNodeGroup(this, this);
                yield return new CommandGroupGenerator();
                // This command lets the designer add WizardStepsNode children under this node.
                yield return new CommandAddDataview(typeof(WizardStepsNode), Icons.StepComponentAdd);
            }
        }

        // The result is true only when a WizardStepsNode child exists and at least one of its
        // WizardStepNode children has a non-empty ConditionExpression. With no steps container, or
        // with no step conditions, it is false.
        public bool ShouldContainConditionalStep()
        {
            // GetChildByType is called twice, once for the null test and once to read the steps.
            if (GetChildByType<WizardStepsNode>() != null)
                return GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>().Any(w => { return !(string.IsNullOrEmpty((w).ConditionExpression)); });
            return false;
        }

        // Yields ten fixed variables plus one more when conditional steps exist.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            yield return new FormVariable(new FormControlData(this.Control, VariableIds.Variables.WizardStep));
            // Formatting with string.Empty fills any placeholder in the id with nothing, so the
            // name carries no suffix.
            yield return new FormVariable(new FormControlData(this.Control, string.Format(VariableIds.Variables.StepNumber, string.Empty)));
            // Unlike most entries, this one and the WizardSDT entry are built from the node itself
            // rather than this.Control, and DEFAULT_SEPARATOR is appended to the id.
            yield return new FormVariable(new FormControlData(this, string.Format(VariableIds.Variables.Gen_IsWizardStepAvailable, string.Empty) + ControlIds.DEFAULT_SEPARATOR));
            yield return new FormVariable(new FormControlData(this.Control ,string.Format(VariableIds.Variables.WizardData, string.Empty)));
            yield return new FormVariable(new FormControlData(this.Control ,string.Format(VariableIds.Variables.Steps, string.Empty)));
            yield return new FormVariable(new FormControlData(this.Control ,string.Format(VariableIds.Variables.IsFinish, string.Empty)));
            yield return new FormVariable(new FormControlData(this.Control ,string.Format(VariableIds.Variables.IsValidWizard, string.Empty)));
            yield return new FormVariable(new FormControlData(this.Control, string.Format(VariableIds.Variables.AuxIndex, string.Empty)));
            yield return new FormVariable(new FormControlData(this, string.Format(VariableIds.Variables.WizardSDT, string.Empty) + ControlIds.DEFAULT_SEPARATOR));
            yield return new FormVariable(new FormControlData(this.Control, string.Format(VariableIds.Variables.IncreaseStep, string.Empty)));


            // The conditional variable is added under the same condition that makes
            // LoadStepMethodToCall emit the conditional controller call, so the generated code can
            // use it.
            if (GetChildByType<WizardStepsNode>() != null && ShouldContainConditionalStep())
            {
                yield return new FormVariable(new FormControlData(this.Control, string.Format(VariableIds.Variables.Gen_WizardStep, string.Empty)));
            }
        }

        // Appends the source line that loads the current step, and the caller supplies the
        // StringBuilder that collects generated code.
        public void LoadStepMethodToCall(StringBuilder sb, bool increaseStep)
        {
            if (this.ShouldContainConditionalStep())
            {
                // A .NET bool formats as "True" or "False". For example, increaseStep true yields
                // "&" plus the full IncreaseStep name, then " = True", which is set before the
                // controller runs.
                sb.AppendLine(string.Format("&{0} = {1}", this.GetFullVariableName("IncreaseStep"), increaseStep));
                sb.AppendLine(" Do " + this.GetFullMethodName("LoadConditionalStepControler"));
            }
            else
            {
                // Without conditional steps, increaseStep is ignored and the plain LoadStep
                // subroutine is called.
                sb.AppendLine("Do " + this.GetFullMethodName("LoadStep"));
            }
        }

        // Writes the wizard start-up code in a fixed order: initialization, step reset, completion
        // flag, control and SDT setup, then the first step load.
        public void AppendStartCode(StringBuilder sb)
        {
            sb.AppendWizardInitialization(this, this.RootModule);
            // The step variable is set to 1 before the subroutines below run, so the first load
            // starts at step one.
            sb.AppendLine("&" + this.GetFullVariableName("WizardStep") + " = 1");
            // The steps control is marked as not completed each time the start code runs.
            sb.AppendLine(this.GetFullControlName("SELDAZOWizardStepsUC") + ".WizardCompleted = False");
            sb.AppendLine("Do " + this.GetFullMethodName("InitializeStepsControl"));
            sb.AppendLine("Do " + this.GetFullMethodName("InitializeWizardSDT"));
            // Passing true sets the increase flag when conditional steps are in use. Without them,
            // the flag is not written.
            LoadStepMethodToCall(sb, true);
        }


    }
}
