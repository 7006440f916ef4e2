/*
 * Part of the partial WebFormNode class, this code checks a panel's link to its wizard main panel
 * and writes authorization-check source text into a StringBuilder. ValidateWizardReferences
 * follows WizardMainPanel to that panel's designer root node and its Wizard node. It reports
 * problems as messages in the OutputMessages collection it is given, and its bool result says
 * whether the checks could continue. AppendStartObjectSecurityCode and AppendEndObjectSecurityCode
 * are a pair: the first opens an If/Else around the object's start code and the second closes it.
 * Both are gated by HasSecurity, so the emitted blocks balance only when that result stays the
 * same between the two calls. ShouldGenerateDeprecatedMultirowLogic combines a flag with the
 * smooth-UX state to choose which multirow logic to generate.
 */
using System;
using System.Text;
using Jalnora.Common.Properties;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.Common.Util;
using Jalnora.SELDAZO.Common;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Location;
using Jalnora.Common;
using Jalnora.Common.Helpers.Structure;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The attributes below declare what this node contributes to the generated object: its
    // variables, its controls and its events or subroutines. Each entry pairs a key with a
    // visibility kind and a generated name, such as the ConfirmYes method mapped to 'ConfirmYes'
    // or the ModalWindow control mapped to K2BT_ModalWindow. Three variable names
    // (SELDAZOFilterValuesSDT, SELDAZOFilterValuesSDTItem and MultipleFilterItem) carry an
    // {InternalName} placeholder, so their final names differ from node to node. A few VariableDef
    // entries, such as Session, Guid and OutFile, give only a key.
    [Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("StepCompleted", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PARM, "WizardStepCompleted", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardData", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PARM, "WizardData", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardMainSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PARM, "WizardMainSDT", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Window", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PARM, "Window", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("InCollection", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PROTECTED, "InCollection", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Message", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PARM, "Message", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridState", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PROTECTED, "GridState", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridStateKey", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PARM, "GridStateKey", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("TrnContext", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PARM, "TrnContext", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("TrnContextAtt", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PARM, "TrnContextAtt", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridStateFilterValue", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PARM, "GridStateFilterValue", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ServerNowVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PARM, "ServerNowVariable", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ServerDateVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PARM, "ServerDateVariable", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("HttpRequest", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PARM, "HttpRequest", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ConfirmationRequired", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PARM, "ConfirmationRequired", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ConfirmationSubId", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PROTECTED, "ConfirmationSubId", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ConfirmMessage", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PARM, "ConfirmMessage", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ModalEventReturnValues", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PARM, "ModalEventReturnValues", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ModalEventProgramName", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PARM, "ModalEventProgramName", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ModalWindowOrigin", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PARM, "ModalWindowOrigin", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridColumns", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PARM, "GridColumns", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridConfiguration", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PARM, "GridConfiguration", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PROTECTED, "ActivityList", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("CurrentColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PARM, "CurrentColumn", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PROTECTED, "ActivityListItem", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("PopOverControlsSDTItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PARM, "PopOverControlsItem", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("PopOverSelectedUrl", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PARM, "PopOverSelectedUrl", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("FoundColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PARM, "FoundColumn", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("AttributeName", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PARM, "AttributeName", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SELDAZOFilterValuesSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PARM, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SELDAZOFilterValuesSDTItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PARM, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("MultipleFilterItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PARM, "MultipleFilterItem_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ColumnTitle", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PARM, "ColumnTitle", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SelectedByDefault", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PARM, "GridColumnSelectedByDefault", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PARM, "GridColumn", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("PopOverControlsSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PARM, "PopOverControls", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Session")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("LineSeparatorControlsList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PROTECTED, "LineSeparatorControlsList", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SavedGridView", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PARM, "SavedGridView", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardItemIndex", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PARM, "WizardItemIndex", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("OutFile")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Guid")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("MultiRowCurrentIndex", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PROTECTED, "MultiRowCurrentIndex", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardItemInCollection", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PARM, "WizardItemInCollection", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ContextualHelpControlsList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PROTECTED, "ControlsList", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ContextualHelpControlsListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PARM, "ControlsListItem", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityLogProperty")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityLogProperties")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("LineSeparatorControlsListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PARM, "LineSeparatorControlsListItem", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ConditionalConfirmDialog", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.PANEL, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.PARM, "K2BT_ConfirmDialog", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ContextHelpUserControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.PANEL, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.PARM, "ContextHelpUserControl", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("LineSeparatorUserControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.PANEL, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.PARM, "LineSeparatorUserControl", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ModalWebComponent", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.PANEL, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.PARM, "K2BT_ModalWindowComponent", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("PopOverUserControlName", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.PANEL, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.PARM, "PopOver_UC", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Table_LineSeparator_ContextHelp_Container", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.PANEL, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.PARM, "Table_LineSeparator_ContextHelp_Container", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ModalWindow", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.PANEL, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.PARM, "K2BT_ModalWindow", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("PopOverWebComponent", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.PANEL, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.PARM, "PopOver_WC", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("PopOverSection", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.PANEL, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.PARM, "PopOver_Section", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("Refresh", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.METHOD, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.EVENT, "Refresh", false)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("Start", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.METHOD, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.EVENT, "Start", false)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("OpenPage", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.SUB, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.SUBROUTINE, "'U_OpenPage'", false)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("RefreshPage", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.SUB, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.SUBROUTINE, "'U_RefreshPage'", false)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ConfirmYes", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.METHOD, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.PUBLIC, "'ConfirmYes'", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ConfirmNo", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.METHOD, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.PUBLIC, "'ConfirmNo'", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("UserWizardConfirm", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.SUB, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.SUBROUTINE, "'U_WizardConfirm'", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("StartPage", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.SUB, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.SUBROUTINE, "'U_StartPage'", false)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("GlobalWizardConfirm", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.METHOD, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.PUBLIC, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ConfirmDialogCancel", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.METHOD, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.PUBLIC, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ConfirmDialogOK", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.METHOD, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.PUBLIC, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("TransactionConfirmedGlobalEvent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.METHOD, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.EVENT, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ModalCancelledGlobalEvent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.METHOD, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.EVENT, "GlobalEvents.K2BT_ModalCancelled", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ModalWindowCloseEvent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.METHOD, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.EVENT, "K2BT_ModalWindow.OnClose", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("PopOverActivateComponent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.METHOD, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.EVENT, "PopOver_UC.ActivateComponent", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("PopOverClearComponent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.METHOD, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.EVENT, "PopOver_UC.ClearComponent", true)]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator, Jalnora.SELDAZO.Common.Helpers.PopOver.IPopOverGenerator, Jalnora.SELDAZO.Common.IForm
    {
        // Checks that the panel named by WizardMainPanel is a designed web panel whose root node
        // has a wizard that lists this object as one of its related panels. It returns false only
        // when the main panel has no designer definition or its root node has no Wizard, and each
        // of those cases adds two Warning messages. In every other case it returns true, including
        // when it adds Error messages because this panel is missing from the wizard's related
        // panels. A caller therefore has to read the messages in output as well as the bool
        // result.
        private bool ValidateWizardReferences(Jalnora.Common.Diagnostics.OutputMessages output)
        {
            // The result is used on the next line without a null check, so WizardMainPanel has to
            // resolve to a WebPanel inside this part's model.
            WebPanel wizardMainPanel = WizardMainPanel.GetObject(Part.Model) as WebPanel;
            FormDesignerPart fDesignerPart = wizardMainPanel.Parts.Get<FormDesignerPart>();
            // A missing FormDesignerPart or a null Definition means the main panel was not built
            // with this designer, so its wizard cannot be inspected. The first message is tied to
            // this node's WizardMainPanel property through FormDesignerPosition, so it can be
            // located in the designer. The second message names the missing link and has no
            // position.
            if (fDesignerPart == null || fDesignerPart.Definition == null)
            {
                output.Add(new Jalnora.Common.Diagnostics.OutputError(String.Format(Constants.Wizard_WizardMainPanel_NotADesignedWebPanel, Part.KBObject.QualifiedName.ToString(), wizardMainPanel.QualifiedName.ToString()), Jalnora.Common.Diagnostics.MessageLevel.Warning, new FormDesignerPosition(this, "WizardMainPanel")));
                output.Add(new Jalnora.Common.Diagnostics.OutputError(String.Format(Constants.Wizard_WizardMainPanel_MissingWebPanelLink, wizardMainPanel.QualifiedName.ToString(), "WizardMainPanel", Part.KBObject.QualifiedName.ToString()), Jalnora.Common.Diagnostics.MessageLevel.Warning));
                return false;
            }

            // If the designer root of the main panel is not a WebFormNode, the method stops
            // checking and reports success with no messages.
            WebFormNode mainWebFormNode = fDesignerPart.GetNode() as WebFormNode;
            if (mainWebFormNode == null)
            {
                return true;
            }

            // The main panel is a designed WebFormNode but has no wizard configured, so this panel
            // cannot belong to one. Two warnings are added and false is returned, the same pattern
            // as the designer-part case.
            if (mainWebFormNode.Wizard == null)
            {
                output.Add(new Jalnora.Common.Diagnostics.OutputError(String.Format(Constants.Wizard_WizardMainPanel_NotFound, Part.KBObject.QualifiedName.ToString(), wizardMainPanel.QualifiedName.ToString()), Jalnora.Common.Diagnostics.MessageLevel.Warning, new FormDesignerPosition(this, "WizardMainPanel")));
                output.Add(new Jalnora.Common.Diagnostics.OutputError(String.Format(Constants.Wizard_WizardMainPanel_MissingWebPanelLink, wizardMainPanel.QualifiedName.ToString(), "WizardMainPanel", Part.KBObject.QualifiedName.ToString()), Jalnora.Common.Diagnostics.MessageLevel.Warning));
                return false;
            }

            // The explicit cast requires the main panel's Wizard node to be a WizardMainNode.
            // Membership is tested against this part's KBObject viewed as a WebPanel. Unlike the
            // earlier branches, this one adds its two messages at Error level and then still
            // reaches the final return true.
            if (!((WizardMainNode)mainWebFormNode.Wizard).GetWizardRelatedPanels().Contains(Part.KBObject as WebPanel))
            {
                output.Add(new Jalnora.Common.Diagnostics.OutputError(String.Format(Constants.Wizard_WizardMainPanel_NotFound, Part.KBObject.QualifiedName.ToString(), wizardMainPanel.QualifiedName.ToString()), Jalnora.Common.Diagnostics.MessageLevel.Error, new FormDesignerPosition(this, "WizardMainPanel")));
                output.Add(new Jalnora.Common.Diagnostics.OutputError(String.Format(Constants.Wizard_WizardMainPanel_MissingWebPanelLink, wizardMainPanel.QualifiedName.ToString(), "WizardMainPanel", Part.KBObject.QualifiedName.ToString()), Jalnora.Common.Diagnostics.MessageLevel.Error));
            }
            return true;
        }
        // Returns true if either the UseDeprecatedMultirowLogic flag is set or HasSmoothUX() is
        // false. For example, with the flag false and smooth UX off, the result is still true, so
        // disabling smooth UX is enough to force the deprecated multirow logic.
        public bool ShouldGenerateDeprecatedMultirowLogic()
        {
            return (UseDeprecatedMultirowLogic || !HasSmoothUX());
        }
        // Emits the opening half of the authorization wrapper for the object's start code, and
        // does nothing when HasSecurity() is false. When security applies, it writes an If that
        // tests the authorization procedure, then the activity-log code and the not-authorized
        // call for the denied branch, then a bare Else. The Else leaves the caller to append the
        // authorized start code, and AppendEndObjectSecurityCode must then be called to emit the
        // matching EndIf.
        protected void AppendStartObjectSecurityCode(StringBuilder sb)
        {
            if (HasSecurity())
            {
                // The four values are pasted between !" and " as GeneXus-style literals, with
                // &PgmName added as the fifth argument. For example, EntityName "Customer",
                // TransactionName "Customer", StandardActivityType "Update" and ActivityName
                // "Edit" produce: If (SELDAZOIsAuthorizedActivityName.Udp(!"Customer",!"Customer",
                // SELDAZOStandardActivityType.Update, !"Edit" , &PgmName) = False).
                sb.AppendLine("If (SELDAZOIsAuthorizedActivityName.Udp(!\"" + EntityName + "\",!\"" + TransactionName + "\", SELDAZOStandardActivityType." + StandardActivityType + ", !\"" + ActivityName + "\" , &PgmName) = False)");
                // Builds the text of the same authorization call, but it starts from
                // SELDAZOIsAuthorizedActivityNameSdt.NAME instead of the .Udp form written above.
                // The call is kept as a string and passed to AddActivityLog as the value of the
                // logged activity-name property. Nothing is written to sb at this point.
                string activityLogActivityNamePropertyValue = SELDAZOIsAuthorizedActivityNameSdt.NAME + "( !\"" + EntityName + "\", !\"" + TransactionName + "\", SELDAZOStandardActivityType." + StandardActivityType + ", !\"" + ActivityName + "\"" + ", &PgmName)";
                // The activity log is written inside the unauthorized branch and before
                // SELDAZONotAuthorized is called, so a denied access is logged before the
                // not-authorized handling runs.
                AddActivityLog(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, Settings, activityLogActivityNamePropertyValue, sb);
                // The denied branch ends by calling SELDAZONotAuthorized with the same entity,
                // transaction, activity type, activity name and program name used in the check.
                // This way the handler receives exactly what was tested.
                sb.AppendLine("SELDAZONotAuthorized.Call(!\"" + EntityName + "\", !\"" + TransactionName + "\", SELDAZOStandardActivityType." + StandardActivityType + ", !\"" + ActivityName + "\", &PgmName)");
                // The generated Else starts the authorized branch, which stays open when this
                // method returns. Whatever the caller appends next to sb becomes the body that
                // runs only for authorized users.
                sb.AppendLine("Else");
            }
        }
        // Closes the If/Else opened by AppendStartObjectSecurityCode by writing EndIf, after the
        // caller has appended the authorized start code. It checks the same HasSecurity()
        // condition as the opening method, so the pair emits either both halves or neither.
        // Calling this method without the matching start call, while security applies, writes an
        // EndIf with no opening If.
        protected void AppendEndObjectSecurityCode(StringBuilder sb)
        {
            if (HasSecurity())
            {
                sb.AppendLine("EndIf");
            }
        }
        // Security code is generated if any one of ActivityName, TransactionName or EntityName is
        // non-empty, with null and empty both counting as absent. For example, only EntityName set
        // to "Customer" is enough to make this true. In that case the emitted calls still pass the
        // other two names as literals built from their unset values.
        protected bool HasSecurity()
        {
            return !String.IsNullOrEmpty(ActivityName) || !String.IsNullOrEmpty(TransactionName) || !String.IsNullOrEmpty(EntityName);
        }
    }
}
