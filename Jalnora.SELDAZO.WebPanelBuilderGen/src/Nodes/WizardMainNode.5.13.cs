/*
 * Defines the designer node for a wizard inside a web panel builder. Its attributes declare the
 * controls, subroutines, events and variables each wizard instance contributes, with names built
 * from a template containing {InternalName}. At run time the node offers designer commands that
 * depend on its current children and properties, and renders its responsive table controls one of
 * two ways depending on the panel's layout object. It also turns a clicked control id into event
 * code text, assigns default CSS classes by key, and contributes one numeric step variable that
 * starts at 1.
 */
using System;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.Collections.Generic;
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using System.Text;
using LanviRa.Resources;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using System.Drawing;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Every control and variable declared here is hidden. Only the user-facing subroutines, such
    // as the 'U_...' entries and InitializeWizardSDT, are marked Show, so those are the only
    // members a user can see and customize.
    [NodeDefinitionAttribute("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Wizard")]
    [ControlDefAttribute("SELDAZOWizardStepsUC", ControlType_Enum.User, ControlVisibilityType_Enum.Hide, "SELDAZOWizardStepsUC_{InternalName}", true)]
    [ControlDefAttribute("TableMainWizard", ControlType_Enum.Internal, ControlVisibilityType_Enum.Hide, "TableMainWizard_{InternalName}", true)]
    [ControlDefAttribute("WizardStepComponent", ControlType_Enum.User, ControlVisibilityType_Enum.Hide, "StepComponent_{InternalName}", true)]
    [ControlDefAttribute("TitleCell", ControlType_Enum.User, ControlVisibilityType_Enum.Hide, "TitleCell_Title_{InternalName}", true)]
    [ControlDefAttribute("TitleTextblock", ControlType_Enum.User, ControlVisibilityType_Enum.Hide, "TextBlock_Title_{InternalName}", true)]
    [ControlDefAttribute("CollapsibleImageContainer", ControlType_Enum.User, ControlVisibilityType_Enum.Hide, "CollapsibleImageContainer_{InternalName}", true)]
    [ControlDefAttribute("CollapsibleImage", ControlType_Enum.User, ControlVisibilityType_Enum.Hide, "CollapsibleImage_{InternalName}", true)]
    [ControlDefAttribute("TitleContainerTable", ControlType_Enum.User, ControlVisibilityType_Enum.Hide, "TitleContainerTable_{InternalName}", true)]
    [ControlDefAttribute("Icon", ControlType_Enum.User, ControlVisibilityType_Enum.Hide, "Icon_{InternalName}", true)]
    [ControlDefAttribute("Description", ControlType_Enum.User, ControlVisibilityType_Enum.Hide, "Description_{InternalName}", true)]
    [ControlDefAttribute("ResponsiveTable_ContainerNode", ControlType_Enum.Internal, ControlVisibilityType_Enum.Hide, "ResponsiveTable_MainAttributes_{InternalName}", true)]
    [ControlDefAttribute("Previous", ControlType_Enum.User, ControlVisibilityType_Enum.Hide, "Previous_{InternalName}", true)]
    [ControlDefAttribute("Next", ControlType_Enum.User, ControlVisibilityType_Enum.Hide, "Next_{InternalName}", true)]
    [ControlDefAttribute("Finish", ControlType_Enum.User, ControlVisibilityType_Enum.Hide, "Finish_{InternalName}", true)]
    [ControlDefAttribute("Cancel", ControlType_Enum.User, ControlVisibilityType_Enum.Hide, "Cancel_{InternalName}", true)]
    [MethodDefAttribute("TitleClick", MethodType_Enum.Internal, MethodVisibilityType_Enum.Hide, "TextBlock_Title_{InternalName}.Click", true)]
    [MethodDefAttribute("CollapsibleImageClick", MethodType_Enum.Internal, MethodVisibilityType_Enum.Hide, "CollapsibleImage_{InternalName}.Click", true)]
    [MethodDefAttribute("ToggleSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hide, "'ToggleCollapsibleSection({InternalName})'", true)]
    [MethodDefAttribute("LoadConditionalStepControler", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hide, "'LoadConditionalStepController({InternalName})'", true)]
    [MethodDefAttribute("LoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hide, "'LoadStep({InternalName})'", true)]
    [MethodDefAttribute("GoToStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hide, "'GoToStep({InternalName})'", true)]
    [MethodDefAttribute("DoNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hide, "'DoNext({InternalName})'", true)]
    [MethodDefAttribute("DoPrevious", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hide, "'DoPrevious({InternalName})'", true)]
    [MethodDefAttribute("Next", MethodType_Enum.Internal, MethodVisibilityType_Enum.Hide, "'Next({InternalName})'", true)]
    [MethodDefAttribute("Previous", MethodType_Enum.Internal, MethodVisibilityType_Enum.Hide, "'Previous({InternalName})'", true)]
    [MethodDefAttribute("Finish", MethodType_Enum.Internal, MethodVisibilityType_Enum.Hide, "'Finish({InternalName})'", true)]
    [MethodDefAttribute("Cancel", MethodType_Enum.Internal, MethodVisibilityType_Enum.Hide, "'Cancel({InternalName})'", true)]
    [MethodDefAttribute("UserAfterCompleteSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Show, "'U_AfterComplete({InternalName})'", true)]
    [MethodDefAttribute("UserBeforeCompleteWizard", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Show, "'U_BeforeComplete({InternalName})'", true)]
    [MethodDefAttribute("UserLoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Show, "'U_LoadStep({InternalName})'", true)]
    [MethodDefAttribute("U_GlobalWizardNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Show, "'U_WizardNext'", true)]
    [MethodDefAttribute("GlobalWizardNext", MethodType_Enum.Internal, MethodVisibilityType_Enum.Hide, "GlobalEvents.SELDAZO_WizardNext", true)]
    [MethodDefAttribute("InitializeWizardSDT", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Show, "'U_InitializeWizardSDT({InternalName})'", true)]
    [VariableDefAttribute("AuxIndex", VariableVisibilityType_Enum.Hide, "Index_{InternalName}", true)]
    [VariableDefAttribute("Step", VariableVisibilityType_Enum.Hide, "Step_{InternalName}", true)]
    [VariableDefAttribute("WizardStep", VariableVisibilityType_Enum.Hide, "WizardStep_{InternalName}", true)]
    [VariableDefAttribute("WizardData", VariableVisibilityType_Enum.Hide, "WizardData_{InternalName}", true)]
    [VariableDefAttribute("IsValidWizard", VariableVisibilityType_Enum.Hide, "IsValid_{InternalName}", true)]
    [VariableDefAttribute("IsWizardStepAvailable", VariableVisibilityType_Enum.Hide, "IsWizardStepAvailable_{InternalName}", true)]
    [VariableDefAttribute("StepNumber", VariableVisibilityType_Enum.Hide, "StepNumber_{InternalName}", true)]
    [VariableDefAttribute("WizardSDT", VariableVisibilityType_Enum.Hide, "WizardSDT_{InternalName}", true)]
    [VariableDefAttribute("IncreaseStep", VariableVisibilityType_Enum.Hide, "IncreaseStep_{InternalName}", true)]
    [VariableDefAttribute("Steps", VariableVisibilityType_Enum.Hide, "Steps_{InternalName}", true)]
    [VariableDefAttribute("IsFinish", VariableVisibilityType_Enum.Hide, "IsFinish_{InternalName}", true)]
    public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
    {
        // Built with yield, so each enumeration re-reads the node's state at that moment rather
        // than at construction.
        public IEnumerable<IBaseDesignerNodeCommand> Commands
        {
            get
            {
                #region Add Wizard Commands

                // Creating a step is always offered, whatever the node's state.
                yield return new Jalnora.SELDAZO.WebPanelBuilderGen.Commands.CommandCreateWizardStep();

                // Opening the after-complete panel is offered only when one is assigned; the SDT
                // command below follows the same rule.
                if (this.AfterCompletePanel != null)
                    yield return new Jalnora.SELDAZO.WebPanelBuilderGen.Commands.CommandOpenAfterCompletePanel();

                if (this.SDT != null)
                    yield return new Jalnora.SELDAZO.WebPanelBuilderGen.Commands.CommandOpenWizardSDT();

                // The three add-attributes commands are offered together, and only while no
                // AttributesNode child exists, so they disappear once attributes have been added.
                if (this.GetChildByType<AttributesNode>() == null)
                {
                    yield return new Jalnora.SELDAZO.WebPanelBuilderGen.Commands.CommandAddAttributesFromTransaction();
                    yield return new Jalnora.SELDAZO.WebPanelBuilderGen.Commands.CommandAddAttributesFromDataProvider();
                    yield return new Jalnora.SELDAZO.WebPanelBuilderGen.Commands.CommandAddAttributesFromSDT();
                }

                #endregion
            }
        }
        
        public override Dictionary<string, string> ControlId2EventHandlerName
        {
            // Returns a new empty dictionary on every read, so no control id is mapped to a
            // handler name through this property.
            get { return new Dictionary<string, string>(); }
        }

        public string GetDefaultValue(string propertyName)
        {
            // No property of this node has a default value; null is returned for every name.
            return null;
        }

        public bool IsVisible(string propertyName)
        {
            // Reports every property as not visible, whatever name is passed.
            return false;
        }

        // The result depends on panelNode.ResponsiveLayoutObject: when it is null, a wizard HTML
        // table is built; otherwise the card-grid builder is used with the layout object's grid
        // layout.
        public List<ControlPart> GetResponsiveTableControl(WebFormNode panelNode)
        {
            List<ControlPart> addedControls = new List<ControlPart>();

            if (panelNode.ResponsiveLayoutObject == null)
            {
                addedControls = Helpers.ResponsiveRenderHelper.CreateWizardHTMLTable(this.TitleTable, panelNode, this.ResponsiveLayout,
                                                                                     this.ShowWizardDescriptionWhenEmpty, this.ShowWizardCancelWhenEmpty, Helpers.ResponsiveRenderHelper.isInDvelop30(this.Model));
                // Error-message controls are appended after the table controls, so they come last
                // in the returned list.
                addedControls.AddRange(Helpers.ResponsiveRenderHelper.SetWizardErrorMessage(this));
            }
            else //When the WI is configured to be rendered with the Grid, the structure must be created in a different way
            {

                addedControls = Helpers.ResponsiveRenderHelper.createWizardCardGridHTMLTable(panelNode, this.ResponsiveLayoutObject.WebPanelDesignerGridLayout, this.TitleTable, "");
            }

            return addedControls;
        }

        public override StringBuilder GetEventCode(string controlID, bool evalToolTip)
        {

            // Stays null unless a branch below assigns it, and null is what the caller receives
            // when no branch matches.
            StringBuilder evtCode = null;
            // Tooltip code is computed first but is only a fallback: the collapsible-image, title,
            // cancel or tabular branches below replace it.
            if (evalToolTip && this.HasToolTip)
            {
                evtCode = this.GetToolTipEventCode();
            }

            // All control-id comparisons here ignore case using the invariant culture, except the
            // aux-step check in the loop.
            if (controlID.Equals(this.CollapsibleImage, StringComparison.InvariantCultureIgnoreCase))
            {
                evtCode = ((ICardComponent)this).GetCollapsibleImageClickEvent();
            }
            else if (controlID.Equals(this.TitleTable, StringComparison.InvariantCultureIgnoreCase) || controlID.Equals(this.TitleTextBlock, StringComparison.InvariantCultureIgnoreCase))
            {
                evtCode = ((ICardComponent)this).GetTitleClickEvent();
            }
            else
            {
                // Only children that are WizardStepNode are examined; children of any other type
                // are skipped.
                foreach (WizardStepNode step in this.Children.OfType<WizardStepNode>())
                {
                    // For a step whose condition is an expression and whose aux-step id equals
                    // controlID (an exact, case-sensitive match), the method returns at once with
                    // whatever evtCode holds, which is the tooltip code or null. Later steps, the
                    // cancel button and the tabular branch are not examined.
                    if (step.HasCondition && step.CheckCondition == WizardStepNode.StepCheckConditionEnum.Expression && step.WizardStepNodeStepAuxStep == controlID)
                        return evtCode;

                    // A step button click emits a call to LoadStep with that step's number. For
                    // StepNumber 3 the text is "'LoadStep(3)'()" followed by "return _OK_", and
                    // the result is returned without checking the cancel button or tabular
                    // branches.
                    if (controlID.Equals(step.StepButton, StringComparison.InvariantCultureIgnoreCase))
                    {
                        StringBuilder sb = new StringBuilder();
                        sb.AppendLine("'LoadStep(" + step.StepNumber + ")'()");
                        sb.AppendLine("return _OK_");
                        return sb;
                    }
                }

                // Unlike the step button case, the cancel code is not returned here. It is stored
                // in evtCode and can still be replaced by the tabular branch below.
                if (controlID.Equals(this.CancelButtonTable, StringComparison.InvariantCultureIgnoreCase))
                {
                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine("'Cancel(" + this.InternalName + ")'()");
                    // A redirect is added only when CancelLink is set and KBObject.Get resolves
                    // it. An unresolved link leaves just the Cancel call and the return.
                    if (this.CancelLink != Guid.Empty)
                    {
                        KBObject obj = KBObject.Get(this.Model, this.CancelLink);
                        if (obj != null)
                        {
                            // The callurl line sits between the Cancel call and "return _OK_", so
                            // the subroutine runs before the redirect.
                            sb.AppendLine("callurl '" + Helpers.RenderHelper.GetKBObjectURL(obj) + "'");
                        }
                    }
                    sb.AppendLine("return _OK_");

                    evtCode = sb;
                }

                if (this.TabularResponsive)
                {
                    // In this class GetEventNameFromId always returns an empty string, so the
                    // customization lookup below is made with an empty event name.
                    string eventName = this.GetEventNameFromId(controlID);
                    var eventAtt = this.GetEventCustomizationAttribute(eventName);

                    StringBuilder sb = new StringBuilder();

                    if (eventAtt != null)
                    {
                        // When a customization attribute is found, the user's code replaces any
                        // tooltip or cancel code already in evtCode. It is copied into a new
                        // builder as the method's result.
                        evtCode = (NodeHelper.GetUserCode(this.Parts, eventAtt.InternalId, evalToolTip));

                        sb.AppendLine(evtCode.ToString());
                        return sb;
                    }

                    // Without a customization, the helper produces step-button code for the id
                    // from the responsive layout.
                    string methodCode = Helpers.ResponsiveRenderHelper.GetWizardStepButtonCode(this, controlID, this.ResponsiveLayout);

                    // Null, empty or whitespace-only helper output counts as no code. In that case
                    // evtCode, which may hold the cancel or tooltip code, is returned below
                    // instead.
                    if (!String.IsNullOrWhiteSpace(methodCode))
                        return sb.Append(methodCode);

                }
            }
            return evtCode;
        }

        public override void SetUserControlDefaultClass(string name, Dictionary<string, string> controlClasses)
        {
            // Writes a default class only for the keys listed below. Any other name leaves
            // controlClasses unchanged, and an existing entry for a listed key is overwritten.
            switch (name)
            {
                case "TitleCell_BaseClass":
                    controlClasses[name] = "WWAddNewTblBKGround";
                    break;
                case "TextBlock_Title_BaseClass":
                    controlClasses[name] = "WWLinkAttGroup";
                    break;
                case "WizardStep_BaseClass":
                    // Step controls take the shared default class list from WebPanelBuilderGen
                    // rather than a literal.
                    controlClasses[name] = WebPanelBuilderGen.DefaultWizardStepClasses;
                    break;
                case "TextBlock_StepDescription_BaseClass":
                    controlClasses[name] = "WWLinkAttGroup";
                    break;
                case "TextBlock_WizardNavigationPrev_BaseClass":
                // All the navigation text blocks (previous, next, icon, description, finish,
                // cancel) default to an empty class.
                case "TextBlock_WizardNavigationNext_BaseClass":
                case "TextBlock_WizardNavigationIcon_BaseClass":
                case "TextBlock_WizardNavigationDescription_BaseClass":
                case "TextBlock_WizardNavigationFinish_BaseClass":
                case "TextBlock_WizardNavigationCancel_BaseClass":
                    controlClasses[name] = "";
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Obtains the Webpanel event name from an HTML id.
        /// </summary>
        /// <param name="htmlControlId">HTML control id.</param>
        /// <returns>Event name or empty if there is no mapping</returns>
        public override string GetEventNameFromId(string htmlControlId)
        {
            // No HTML id is mapped at this level, so every call returns an empty string.
            return String.Empty;
        }

        private IEnumerable<FormVariable> AllVariables
        {
            get
            {
                // The variable name comes from the shared WizardStepLiteral, so any code that
                // refers to the step variable by that literal matches this declaration.
                string wizardStepLiteral = Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.WizardMainNode.WizardStepLiteral;


                // Exactly one variable is yielded: a numeric step counter whose initial value is
                // 1, so the wizard starts on its first step.
                yield return new FormVariable
                {
                    AccessModifier = VariableAccessModifier.Default,
                    Name = wizardStepLiteral,
                    Type = "Numeric",
                    Value = "1",
                };
            }
        }

        public IEnumerable<FormVariable> Variables
        {
            // Exposes AllVariables directly, so each enumeration builds a new FormVariable.
            get { return this.AllVariables; }
        }

    }
}
