/*
 * Appends fragments of generated form event code, as text, to a StringBuilder the caller supplies.
 * Each helper first checks a condition on the form or on one grid, and it appends nothing when
 * that condition fails. Grid-level helpers build every name they emit through the grid's
 * GetVariableName, GetMethodName or GetControlName, so the emitted text matches the names that
 * node declares. Form-level helpers walk descendant nodes with SelectElements path queries and
 * append each node's own initialization text. The caller decides where each fragment lands in the
 * event body, because every helper writes at the builder's current end.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Artech.Common.Collections;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.IO;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.IO;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Services.IO;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // These attributes declare the variables, events, subroutines and controls the node
    // contributes to generated output. Several names carry an {InternalName} placeholder.
    // Variables marked DoNotGenerateDeclaration, such as ActivityList and ConfirmationSubId, are
    // still referenced by the code emitted below.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), CaptionProperties = "Title", InternalNameVisible = false)]
    [VariableDefAttribute("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
    [VariableDefAttribute("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
    [VariableDefAttribute("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
    [VariableDefAttribute("Message", VariableVisibilityType_Enum.Private, "Message", false)]
    [VariableDefAttribute("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
    [VariableDefAttribute("Window", VariableVisibilityType_Enum.Private, "Window", false)]
    [VariableDefAttribute("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
    [VariableDefAttribute("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
    [VariableDefAttribute("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
    [VariableDefAttribute("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
    [VariableDefAttribute("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
    [VariableDefAttribute("GridState", VariableVisibilityType_Enum.DoNotGenerateDeclaration, "GridState", true)]
    [VariableDefAttribute("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
    [VariableDefAttribute("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
    [VariableDefAttribute("K2BFilterValuesSDT", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDT_{InternalName}", true)]
    [VariableDefAttribute("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDTItem_{InternalName}", true)]
    [VariableDefAttribute("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
    [VariableDefAttribute("ConfirmationSubId", VariableVisibilityType_Enum.DoNotGenerateDeclaration, "ConfirmationSubId", true)]
    [VariableDefAttribute("ActivityLogProperty")]
    [VariableDefAttribute("ActivityLogProperties")]
    [VariableDefAttribute("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
    [VariableDefAttribute("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
    [VariableDefAttribute("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
    [VariableDefAttribute("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
    [VariableDefAttribute("InCollection", VariableVisibilityType_Enum.DoNotGenerateDeclaration, "InCollection", true)]
    [VariableDefAttribute("MultiRowCurrentIndex", VariableVisibilityType_Enum.DoNotGenerateDeclaration, "MultiRowCurrentIndex", true)]
    [VariableDefAttribute("ActivityList", VariableVisibilityType_Enum.DoNotGenerateDeclaration, "ActivityList", true)]
    [VariableDefAttribute("ActivityListItem", VariableVisibilityType_Enum.DoNotGenerateDeclaration, "ActivityListItem", true)]
    [VariableDefAttribute("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
    [VariableDefAttribute("LineSeparatorControlsList", VariableVisibilityType_Enum.DoNotGenerateDeclaration, "LineSeparatorControlsList", true)]
    [VariableDefAttribute("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
    [VariableDefAttribute("ContextualHelpControlsList", VariableVisibilityType_Enum.DoNotGenerateDeclaration, "ControlsList", true)]
    [VariableDefAttribute("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
    [VariableDefAttribute("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
    [VariableDefAttribute("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
    [VariableDefAttribute("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
    [VariableDefAttribute("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
    [VariableDefAttribute("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
    [VariableDefAttribute("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
    [VariableDefAttribute("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
    [VariableDefAttribute("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
    [MethodDefAttribute("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Refresh", false)]
    [MethodDefAttribute("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Start", false)]
    [MethodDefAttribute("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Default, "GlobalEvents.K2B_WizardConfirm", true)]
    [MethodDefAttribute("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Default, "'ConfirmYes'", true)]
    [MethodDefAttribute("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Default, "'ConfirmNo'", true)]
    [MethodDefAttribute("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
    [MethodDefAttribute("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
    [MethodDefAttribute("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true)]
    [MethodDefAttribute("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
    [MethodDefAttribute("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "PopOver_UC.ActivateComponent", true)]
    [MethodDefAttribute("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "PopOver_UC.ClearComponent", true)]
    [ControlDefAttribute("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Control, ControlVisibilityType_Enum.Default, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDefAttribute("LineSeparatorUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Default, "LineSeparatorUserControl", true)]
    [ControlDefAttribute("ContextHelpUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Default, "ContextHelpUserControl", true)]
    [ControlDefAttribute("ButtonConfirmNo", ControlType_Enum.Control, ControlVisibilityType_Enum.Default, "I_ButtonConfirmNo", true)]
    [ControlDefAttribute("ButtonConfirmYes", ControlType_Enum.Control, ControlVisibilityType_Enum.Default, "I_ButtonConfirmYes", true)]
    [ControlDefAttribute("Confirm_Hidden_ActionsTable", ControlType_Enum.Control, ControlVisibilityType_Enum.Default, "Confirm_Hidden_ActionsTable", true)]
    [ControlDefAttribute("Section_CondConf_DialogInner", ControlType_Enum.Control, ControlVisibilityType_Enum.Default, "Section_CondConf_Dialog_Inner", true)]
    [ControlDefAttribute("Section_CondConf_Dialog", ControlType_Enum.Control, ControlVisibilityType_Enum.Default, "Section_CondConf_Dialog", true)]
    [ControlDefAttribute("TableConditionalConfirm", ControlType_Enum.Control, ControlVisibilityType_Enum.Default, "TableConditionalConfirm", true)]
    [ControlDefAttribute("PopOverSection", ControlType_Enum.Control, ControlVisibilityType_Enum.Default, "PopOver_Section", true)]
    [ControlDefAttribute("PopOverUserControlName", ControlType_Enum.Control, ControlVisibilityType_Enum.Default, "PopOver_UC", true)]
    [ControlDefAttribute("PopOverWebComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Default, "PopOver_WC", true)]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator,
                                       IWebFormGenerator, IRulesGenerator, IGetCommands,
                                       INodeGetDefaultValue, IAbstractWebFormGenerator,
                                       ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor,
                                       IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        // Emits the paging refresh for one grid, but only when the grid reads from a base table
        // and HasLateLoading reports true; for any other grid it writes nothing.
        protected void CodeUpdatePagingControls(StringBuilder sb, BaseGridNode baseGridNode)
        {
            if (baseGridNode.GridType == BaseGridNode.GridType_Enum.WithBaseTable && HasLateLoading(baseGridNode))
            {
                // Non-multirow grids get LoadCount reset to 0 and HasNextPage set to False before
                // the subroutine call. Multirow grids go straight to the call without this reset.
                if (!IsMultirow(baseGridNode))
                {
                    sb.AppendLine("&" + baseGridNode.GetVariableName("LoadCount") + "= 0");
                    sb.AppendLine("&" + baseGridNode.GetVariableName("HasNextPage") + "= False");
                }
                // The leading line break keeps the Do statement on its own line, whether or not
                // the reset lines were written before it.
                sb.AppendFormat("\r\nDo {0}", baseGridNode.GetMethodName("UpdatePagingControls"));
            }
        }

        // Restores the multiple-selection collection from its serialized XML form, so the emitted
        // event works with the Items collection rather than raw XML.
        protected void CodeUpdateMultipleSelectionVariables(StringBuilder sb, BaseGridNode baseGridNode)
        {
            // The type test also rejects a null MultipleSelectionDetail, so grids without multiple
            // selection emit nothing.
            if (baseGridNode.MultipleSelectionDetail is MultipleSelectionNode)
            {
                sb.AppendFormat("\r\n&{0}.FromXml(&{1})", baseGridNode.MultipleSelectionDetail.GetVariableName("Items"), baseGridNode.MultipleSelectionDetail.GetVariableName("XMLItems"));
            }
        }

        // Emits a call to the grid's HideShowColumns subroutine, but only for a GridNode with
        // RuntimeColumnSelection on and at least one hideable column.
        protected void CodeUpdateRunTimeSelection(StringBuilder sb, BaseGridNode baseGridNode)
        {            
            // The cast to GridNode happens only after the type test succeeds, so other
            // BaseGridNode kinds never reach it.
            if (baseGridNode is GridNode && ((GridNode)baseGridNode).RuntimeColumnSelection)
            {
                IEnumerable<AttributeNode> firstColumnsToHide;
                IEnumerable<VariableNode> secondColumnsToHide;
                IEnumerable<SDTVariableNode> thirdColumnsToHide;
                ((GridNode)baseGridNode).GetHideableColumns(out firstColumnsToHide, out secondColumnsToHide, out thirdColumnsToHide);
                // The call is emitted if any one of the three groups is non-empty. For example,
                // zero attributes, one variable and zero SDT variables still produce it; only when
                // all three are empty is nothing written.
                if (!firstColumnsToHide.IsEmpty() || !secondColumnsToHide.IsEmpty() || !thirdColumnsToHide.IsEmpty())
                {
                    sb.AppendFormat("\r\nDo {0}", baseGridNode.GetMethodName("HideShowColumns"));
                }
            }
        }

        // Only forms with a conditional confirm get this block. It switches the confirmation table
        // on the value of ConfirmationRequired each time the emitted code runs.
        protected void CodeUpdateConditionalConfirmVariables(StringBuilder sb)
        {             
            if (HasConditionalConfirm())
            {
                // When confirmation is required, the emitted branch shows TableConditionalConfirm
                // and sets Visible to False on ConfirmationSubId. The Else branch only hides the
                // table.
                sb.AppendFormat("\r\nIf &{0} = True", this.GetVariableName("ConfirmationRequired"));
                sb.AppendFormat("\r\n\t{0}.Visible = True", this.GetControlName("TableConditionalConfirm"));
                sb.AppendFormat("\r\n\t&{0}.Visible = False", this.GetVariableName("ConfirmationSubId"));
                AppendLine(sb, "\r\nElse");
                sb.AppendFormat("\r\n\t{0}.Visible = False", this.GetControlName("TableConditionalConfirm"));
                AppendLine(sb, "\r\nEndIf");
            }
        }

        // Emits Refresh-event initialization for every descendant Combo node whose EnableSearch is
        // set. The path query reaches combos at any depth under the form.
        protected void CodeInitializeComboActions(StringBuilder sb)
        {
            foreach (ComboNode element in this.SelectElements(".//Combo"))
            {
                // Combos without search are skipped entirely and add no line to the output.
                if (!element.EnableSearch)
                    continue;
                // AppendLine adds a line break after each result, so every included combo adds one
                // line, even when Initialize returns empty text.
                sb.AppendLine(element.Initialize("", Event_Type.Refresh, ""));
            }
        }

        // Emits the form-wide authorization check, but only when GetSecurityCode returns true. The
        // error count it reports is not used here.
        protected void CodeCheckAllSecurity(StringBuilder sb)
        {
            string security;
            string securityDeclaration;
            int errorCount;
            // On success, GetSecurityCode fills security with statements and securityDeclaration
            // with extra text; both are placed into the output below.
            if (this.GetSecurityCode("", GXSecurityManager.SecurityType.Web, out security, out securityDeclaration, out errorCount))
            {
                // The list is created first, so the security statements that follow act on a fresh
                // list. The statements are placed before K2BIsAuthorizedActivityList.Call, so the
                // call receives the list they produced. The declaration text goes last.
                sb.AppendFormat("\r\n&{0} = new K2BActivityList()", this.GetVariableName("ActivityList"));
                sb.AppendFormat("\r\n{0}", security);
                sb.AppendFormat("\r\nK2BIsAuthorizedActivityList.Call(&{0})", this.GetVariableName("ActivityList"));
                sb.AppendFormat("\r\n{0}", securityDeclaration);
            }
        }

        // Emits Start-event initialization for standalone Action nodes and Actions groups. It uses
        // the class's AppendLine helper rather than the builder's own method.
        protected void AppendStandaloneActionStartEventInitializationCode(StringBuilder sb)
        {
            // Every node matched by .//Action must implement IInitialize. The foreach cast throws
            // InvalidCastException at run time for a matched node that does not.
            foreach (IInitialize initializeNode in SelectElements(".//Action"))
                AppendLine(sb, initializeNode.Initialize("", Event_Type.Start, null, null));

            // A second query runs for Actions nodes, so every single Action's initialization is
            // written before any Actions group's, whatever their order in the form.
            foreach (IInitialize initializeNode in SelectElements(".//Actions"))
                AppendLine(sb, initializeNode.Initialize("", Event_Type.Start, null, null));
        }
    }
}
