/*
 * Describes a wizard node for a web panel designer. The class attributes declare its private
 * controls, variables and events, each named from a pattern that includes the node's InternalName.
 * IsVisibleProperty and InternalValidateData read the enclosing form through GetNonEmpty: its KB
 * model, its generator and its NewUX flag. GetCommands looks at the web panel's wizard step
 * children and offers the matching commands for adding steps. GetVariables, LoadStepMethodToCall
 * and AppendStartCode write the form variables and the startup code lines.
 * ShouldContainConditionalStep decides whether a per-node step variable is added and which
 * step-loading routine the generated code calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Genexus.Common.Parts;
using LanviRa.Resources;
using LanviRa.Utils.Constants;
using Artech.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Controls
    [ControlDef("Description", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Description_{InternalName}")]
    [ControlDef("Next", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Next_{InternalName}")]
    [ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Container, ControlVisibilityType_Enum.Private, "ResponsiveTable_MainAttributes_{InternalName}")]
    [ControlDef("TableMainWizard", ControlType_Enum.Container, ControlVisibilityType_Enum.Private, "TableMainWizard_{InternalName}")]
    [ControlDef("Previous", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Previous_{InternalName}")]
    [ControlDef("K2BWizardStepsUC", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "K2BWizardStepsUC_{InternalName}")]
    [ControlDef("Cancel", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Cancel_{InternalName}")]
    [ControlDef("WizardStepComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "StepComponent_{InternalName}")]
    [ControlDef("Finish", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Finish_{InternalName}")]

    // Variables
    [VariableDef("WizardStep", VariableVisibilityType_Enum.Private, "WizardStep_{InternalName}")]
    [VariableDef("IncreaseStep", VariableVisibilityType_Enum.Private, "IncreaseStep_{InternalName}")]
    [VariableDef("WizardSDT", VariableVisibilityType_Enum.Private, "WizardSDT_{InternalName}")]
    [VariableDef("AuxIndex", VariableVisibilityType_Enum.Private, "Index_{InternalName}")]
    [VariableDef("IsValidWizard", VariableVisibilityType_Enum.Private, "IsValid_{InternalName}")]
    [VariableDef("IsFinish", VariableVisibilityType_Enum.Private, "IsFinish_{InternalName}")]
    [VariableDef("Steps", VariableVisibilityType_Enum.Private, "Steps_{InternalName}")]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData_{InternalName}")]
    [VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.Private, "IsWizardStepAvailable_{InternalName}")]
    [VariableDef("Step", VariableVisibilityType_Enum.Private, "Step_{InternalName}")]
    [VariableDef("StepNumber", VariableVisibilityType_Enum.Private, "StepNumber_{InternalName}")]

    // Methods
    [MethodDef("GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2B_WizardNext")]
    [MethodDef("Cancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Cancel({InternalName})'")]
    [MethodDef("Next", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Next({InternalName})'")]
    [MethodDef("Finish", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Finish({InternalName})'")]
    [MethodDef("Previous", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Previous({InternalName})'")]
    [MethodDef("LoadStep", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Private, "'LoadStep({InternalName})'")]
    [MethodDef("InitializeWizardSDT", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.User, "'U_InitializeWizardSDT({InternalName})'")]
    [MethodDef("LoadConditionalStepControler", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Private, "'LoadConditionalStepController({InternalName})'")]
    [MethodDef("U_GlobalWizardNext", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.User, "'U_WizardNext'")]
    [MethodDef("ConfirmNo", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.User, "'U_ConfirmNo({InternalName})'", false)]
    [MethodDef("UserAfterCompleteSub", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.User, "'U_AfterComplete({InternalName})'")]
    [MethodDef("FinishSub", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Private, "'FinishSub({InternalName})'")]
    [MethodDef("GoToStep", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Private, "'GoToStep({InternalName})'")]
    [MethodDef("UserLoadStep", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.User, "'U_LoadStep({InternalName})'")]
    [MethodDef("UserBeforeCompleteWizard", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.User, "'U_BeforeComplete({InternalName})'")]
    [MethodDef("DoNext", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Private, "'DoNext({InternalName})'")]
    [MethodDef("DoPrevious", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Private, "'DoPrevious({InternalName})'")]
    
    [NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(Icons), InternalNameDescription = "Wizard", InternalNameVisible = false)]
    public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
    {
        #region Public methods
        /// <summary>
        /// Indicates if a property is visible.
        /// </summary>
        /// <param name="propertyName">The name of the property.</param>
        /// <param name="propertyBag">The property bag.</param>
        /// <returns>True if the property is to be visible, false if not.</returns>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // The flag is true only when a panel reference is set and that reference resolves to
            // an object in the KB model of the node from GetNonEmpty. A reference that is set but
            // does not resolve counts as no panel.
            bool hasAfterCompletePanel = (AfterCompletePanel != null) ? (AfterCompletePanel.Get(((BaseDesignerNode)this.GetNonEmpty()).KBModel) != null) : false;
            switch (propertyName)
            {
                // The "as new step" option is shown only once an after-complete panel actually
                // resolves.
                case "AfterCompletePanelAsNewStep":
                    return hasAfterCompletePanel;

                // The title needs both conditions, for example a resolved panel with
                // AfterCompletePanelAsNewStep false still hides it.
                case "AfterCompletePanelTitle":
                    return hasAfterCompletePanel && AfterCompletePanelAsNewStep;

                // The section class matters only when the enclosing form uses the Responsive
                // generator.
                case "SectionClass":
                    return (((BaseDesignerNode)this.GetNonEmpty()) as WebFormNode).Generator == WebFormGenerators_Enum.Responsive;

                // IconImage and Collapsible share one rule: Responsive generator and a non-empty
                // Title. With Title "" or null, both stay hidden even under Responsive.
                case "IconImage":
                case "Collapsible":
                    return ((((BaseDesignerNode)this.GetNonEmpty()) as WebFormNode).Generator == WebFormGenerators_Enum.Responsive) && !String.IsNullOrEmpty(this.Title);

                // StartCollapsed adds a third condition on top of the Collapsible rule, so it
                // appears only after Collapsible is switched on.
                case "StartCollapsed":
                    return ((((BaseDesignerNode)this.GetNonEmpty()) as WebFormNode).Generator == WebFormGenerators_Enum.Responsive) && !String.IsNullOrEmpty(this.Title) && Collapsible;

                // Any property name without a case throws, so each property that asks for
                // visibility through this method needs its own case here.
                default:
                    throw new WebPanelDesignerException(String.Format(Messages.IsVisibleProperty_NotRecognize, propertyName, this.InternalName));
            }
        }
        #endregion
        #region Protected methods
        // Checks run in order and return false at the first hard error, so later checks are
        // skipped. The two layout-type findings are warnings and let validation continue.
        protected override bool InternalValidateData(OutputMessages output)
        {
            KBObjectReference layoutReference = ResponsiveLayoutObject;
            // A missing layout reference is an error that stops validation before the model
            // lookup.
            if (layoutReference == null)
            {
                output.Add(new OutputError(Messages.ERROR_NOLAYOUT_TRANSACTION,
                                           MessageLevel.Error,
                                           new FormDesignerPosition(this)));
                return false;
            }

            // A reference can be set yet fail to resolve in the model. That case gets the same
            // error as a missing reference.
            KBObject layoutObject = layoutReference.Get(((BaseDesignerNode)this.GetNonEmpty()).KBModel);
            if (layoutObject == null)
            {
                output.Add(new OutputError(Messages.ERROR_NOLAYOUT_TRANSACTION,
                                           MessageLevel.Error,
                                           new FormDesignerPosition(this)));
                return false;
            }

            // The resolved object is cast to PropertiesObject. Only one of the two warnings can
            // appear: the wizard layout-type check runs only when the object is marked as a
            // layout.
            if (!((PropertiesObject)layoutObject).GetPropertyValue<bool>(global::SELDAZO.Packages.K2BCommonProperties.PropertiesConstants.IsLayout))
            {
                output.Add(new OutputError(string.Format(Messages.ERROR_OBJECT_IS_NOT_LAYOUT,
                                                         layoutObject.QualifiedName),
                                           MessageLevel.Warning,
                                           new FormDesignerPosition(this),
                                           new UrlPosition("http://wiki.docs.example/servlet/hwikibypageid?20802",
                                                           Messages.Wiki)));
            }
            else if (((PropertiesObject)layoutObject).GetPropertyValue<LayoutType_Enum>
                ("LanviRa_LayoutType") != LayoutType_Enum.Wizard)
            {
                output.Add(new OutputError(string.Format(Messages.WIZARD_IS_NOT_WIZARD_LAYOUT,
                                                         layoutObject.QualifiedName),
                                           MessageLevel.Warning,
                                           new FormDesignerPosition(this),
                                           new UrlPosition("http://wiki.docs.example/servlet/hwikibypageid?20802",
                                                           Messages.Wiki)));
            }

            // A missing SDT is an error positioned on the node's "SDT" property, so the designer
            // can point at that field.
            if (SDT == null)
            {
                output.Add(new OutputError(Messages.ERROR_SDT_NOT_DEFINED, MessageLevel.Error,
                                    new FormDesignerPosition(this, "SDT"),
                                    new UrlPosition("http://wiki.docs.example/servlet/wiki?21514",
                                                    Messages.Wiki)));
                return false;
            }

            // The enclosing form must use NewUX. This error carries no designer position, unlike
            // the ones above.
            if (!(((BaseDesignerNode)this.GetNonEmpty()) as WebFormNode).IsNewUX)
            {
                output.Add(new OutputError(Messages.ERROR_WIZARD_REQUIRES_NEWUX, MessageLevel.Error));
                return false;
            }
            return true;
        }

        // Builds the command list from the web panel's children. With no WizardStepsNode, only
        // AddWizardStepsCommand is offered. If a WizardStepsNode exists without groups, the
        // grouped-steps and add-step commands are offered. With groups, the main-group or
        // after-complete command is offered as appropriate, plus the add-step command.
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            WebPanelNode webPanel = this.GetWebPanel();
            List<IBaseDesignerNodeCommand> availableCommands = new List<IBaseDesignerNodeCommand>();
            if (webPanel != null)
            {
                // The lookup runs before the existence check, but stepsNode is only used in the
                // else branch, where a WizardStepsNode child exists.
                WizardStepsNode stepsNode = webPanel.GetChildByType<WizardStepsNode>();
                if (!webPanel.HasChild(typeof(WizardStepsNode)))
                {
                    availableCommands.Add(new AddWizardStepsCommand(this));
                }
                else
                {
                    // Grouped layouts need a main step group before anything else, so the
                    // after-complete command is offered only once a WizardMainStepNode exists.
                    if (stepsNode.HasChild(typeof(WizardStepGroupNode)))
                    {
                        if (!stepsNode.HasChild(typeof(WizardMainStepNode)))
                        {
                            availableCommands.Add(new AddMainWizardStepGroupCommand(this));
                        }
                        else if (!stepsNode.HasChild(typeof(AfterCompleteStepGroupNode))
                          && AfterCompletePanelAsNewStep)
                        {
                            availableCommands.Add(new AddAfterCompleteStepCommand(this));
                        }
                    }
                    else
                    {
                        // Steps with no groups yet get the command that switches them to grouped
                        // steps.
                        availableCommands.Add(new AddGroupedWizardStepsCommand(this));
                    }
                    // Whenever a steps node exists, a single-step command is offered whatever the
                    // grouping state, and it targets the steps node rather than this node.
                    availableCommands.Add(new AddWizardStepCommand(stepsNode));
                }
            }
            // Returns an empty list when the node has no web panel.
            return availableCommands;                
        }

        // Searches this node's own WizardStepsNode child, not the web panel's. Returns false when
        // that child is absent or none of its WizardStepNode children is conditional.
        public bool ShouldContainConditionalStep()
        {
            if (this.GetChildByType<WizardStepsNode>() != null)
            {
                // Any stops at the first conditional step, so a single conditional step is enough.
                return this.GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>().Any(w => w.StepIsConditional());
            }
            return false;
        }
        #endregion

        // A lazy iterator: each condition and the SDT lookup are evaluated only when the caller
        // enumerates the sequence. The variable set is fixed except for &IncreaseStep, which needs
        // NewUX, and the per-node step variable, which needs a conditional step.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            yield return new FormVariable("&WizardStep", Messages.VARIABLE_WIZARDSTEP_DESC, DataTypes.numeric);
            if (((WebFormNode)this.GetNonEmpty()).IsNewUX)
            {
                yield return new FormVariable("&IncreaseStep", Messages.VARIABLE_INCREASESTEP_DESC, DataTypes.boolean);
            }
            // The SDT variable's type is the relative qualified name of the SDT set on the
            // enclosing form's Wizard, read at enumeration time.
            yield return new FormVariable("&WizardSDT", Messages.VARIABLE_WIZARDSDT_DESC, DataTypes.SDT, false, ((WebFormNode)base.GetNonEmpty()).Wizard.SDT.RelativeQualifiedName, false);
            yield return new FormVariable("&Index", Messages.VARIABLE_INDEX_DESC, DataTypes.numeric);
            yield return new FormVariable("&IsValidWizard", Messages.VARIABLE_ISVALIDWIZARD_DESC, DataTypes.boolean);
            yield return new FormVariable("&IsFinish", Messages.VARIABLE_ISFINISH_DESC, DataTypes.boolean);
            yield return new FormVariable("&Steps", Messages.VARIABLE_STEPS_DESC, DataTypes.character, true, null, false);
            yield return new FormVariable("&WizardData", Messages.VARIABLE_WIZARDDATA_DESC, DataTypes.SDT);
            yield return new FormVariable("&IsWizardStepAvailable", Messages.VARIABLE_ISWIZARDSTEPAVAILABLE_DESC, DataTypes.boolean);
            yield return new FormVariable("&Step", Messages.VARIABLE_STEP_DESC, DataTypes.character, true, null, false);
            yield return new FormVariable("&StepNumber", Messages.VARIABLE_STEPNUMBER_DESC, DataTypes.numeric);
            // The per-node variable name is built from InternalName, for example InternalName
            // "Main" gives "&WizardStep_Main". This keeps several wizard nodes from sharing one
            // step counter.
            if(this.ShouldContainConditionalStep())
            {
                yield return new FormVariable("&WizardStep_" + this.InternalName, Messages.VARIABLE_WIZARDSTEP_DESC_BYNODE, DataTypes.numeric);
            }
        }

        // Appends the line that loads the current step. Conditional wizards go through the
        // controller routine, which first gets the step direction. Non-conditional wizards call
        // LoadStep directly.
        public void LoadStepMethodToCall(StringBuilder sb, bool increaseStep)
        {
            if (this.ShouldContainConditionalStep())
            {
                // The bool is formatted with String.Format, so the emitted line reads like
                // "&<IncreaseStep variable> = True" or "= False". The value is written before the
                // Do line so the controller sees it.
                CodeParser.AppendFormattedLine(sb, String.Format("&{0} = {1}", this.GetVariableName("IncreaseStep"), increaseStep));
                CodeParser.AppendFormattedLine(sb, " Do " + this.GetMethodName("LoadConditionalStepControler"));
            }
            else
            {
                CodeParser.AppendFormattedLine(sb, "Do " + this.GetMethodName("LoadStep"));
            }
        }

        // Emits wizard start-up code in a fixed order. The card component start code comes first.
        // Then the step variable is set to 1, the steps user control is marked as not completed,
        // the steps control is initialized and the SDT is initialized. Last, the first step is
        // loaded with increaseStep true.
        public void AppendStartCode(StringBuilder sb)
        {
            CardComponentHelper.AppendStartCode(sb, this, this.GetNonEmpty());
            // The step counter starts at 1, so the first generated load targets step one.
            CodeParser.AppendFormattedLine(sb, "&" + this.GetVariableName("WizardStep") + " = 1");
            CodeParser.AppendFormattedLine(sb, this.GetControlName("K2BWizardStepsUC") + ".WizardCompleted = False");
            CodeParser.AppendFormattedLine(sb, "Do " + this.GetMethodName("InitializeStepsControl"));
            CodeParser.AppendFormattedLine(sb, "Do " + this.GetMethodName("InitializeWizardSDT"));
            // Passing true means that, for conditional wizards, the controller is told to move
            // forward from the starting step.
            this.LoadStepMethodToCall(sb, true);
        }
    }
}
