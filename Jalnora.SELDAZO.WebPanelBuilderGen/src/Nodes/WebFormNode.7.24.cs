/*
 * Helpers of the WebForm designer node that write generated event source into a caller's
 * StringBuilder, with variables written as &Name, subroutine calls as Do, and blocks as
 * If/Else/EndIf. The class attributes declare the controls, variables and methods this node
 * contributes by a logical key, a visibility and a generated name. The methods take data from the
 * node tree in two ways. Some walk descendant Attribute, Variable, SDTVariable or Combo nodes and
 * let each node write its own code. Others look at one grid node's kind and flags to decide which
 * statements to emit. Since nothing is returned, callers decide where in the output each block
 * lands by the order in which they call these helpers.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Generator;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each ControlDef, VariableDef and MethodDef pairs a logical key with a kind, a visibility and
    // the name used in generated code. Some names carry an {InternalName} token, and a few
    // VariableDef entries give only the key.
    [ControlDef("ModalWindow", ControlType_Enum.Not_Variable, ControlVisibilityType_Enum.Private, "K2BT_ModalWindow", true)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.Not_Variable, ControlVisibilityType_Enum.Private, "TableConditionalConfirm", true)]
    [ControlDef("ButtonConfirmYes", ControlType_Enum.Not_Variable, ControlVisibilityType_Enum.Private, "I_ButtonConfirmYes", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.Not_Variable, ControlVisibilityType_Enum.Private, "I_ButtonConfirmNo", true)]

    [ControlDef("ModalWebComponent", ControlType_Enum.Not_Variable, ControlVisibilityType_Enum.Private, "K2BT_ModalWindowComponent", true)]

    [VariableDef("GridStateKey", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "GridStateKey", true)]
    [VariableDef("GridState", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "GridState", true)]
    [VariableDef("GridStateFilterValue", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "GridStateFilterValue", true)]

    [VariableDef("CurrentColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "CurrentColumn", true)]
    [VariableDef("GridConfiguration", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "GridConfiguration", true)]
    [VariableDef("GridColumns", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "GridColumns", true)]
    [VariableDef("GridColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "GridColumn", true)]
    [VariableDef("AttributeName", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "AttributeName", true)]
    [VariableDef("ColumnTitle", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "ColumnTitle", true)]
    [VariableDef("SelectedByDefault", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "GridColumnSelectedByDefault", true)]
    [VariableDef("FoundColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "FoundColumn", true)]

    //Hidden Actions Controls
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.Not_Variable, ControlVisibilityType_Enum.Private, "Section_CondConf_Dialog", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Not_Variable, ControlVisibilityType_Enum.Private, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Not_Variable, ControlVisibilityType_Enum.Private, "Section_CondConf_Dialog_Inner", true)]

    //Context Help
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Not_Variable, ControlVisibilityType_Enum.Private, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Not_Variable, ControlVisibilityType_Enum.Private, "ContextHelpUserControl", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Not_Variable, ControlVisibilityType_Enum.Private, "LineSeparatorUserControl", true)]

    //UDP WIZARD
    [VariableDef("WizardData", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "WizardData", true)]
    [VariableDef("StepCompleted", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "WizardStepCompleted", true)]
    [VariableDef("WizardItemIndex", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "WizardItemIndex", true)]
    [VariableDef("WizardItemInCollection", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "WizardItemInCollection", true)]
    [VariableDef("WizardMainSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "WizardMainSDT", true)]
    [VariableDef("ServerDateVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "ServerDateVariable", true)]
    [VariableDef("ServerNowVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "ServerNowVariable", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.User_Method, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Predefined_Method, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardConfirm", true)]

    //Activity
    [VariableDef("ActivityList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "ActivityList", true)]
    [VariableDef("ActivityListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "ActivityListItem", true)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("ActivityLogProperties")]

    //Filters
    [VariableDef("SELDAZOFilterValuesSDTItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "MultipleFilterItem_{InternalName}", true)]

    //Pop Over
    [VariableDef("PopOverControlsSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "PopOverControlsItem", true)]
    [VariableDef("PopOverSelectedUrl", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "PopOverSelectedUrl", true)]
    [VariableDef("SavedGridView", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "SavedGridView", true)]

    [ControlDef("PopOverUserControlName", ControlType_Enum.Not_Variable, ControlVisibilityType_Enum.Private, "PopOver_UC", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Not_Variable, ControlVisibilityType_Enum.Private, "PopOver_WC", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Not_Variable, ControlVisibilityType_Enum.Private, "PopOver_Section", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Predefined_Method, MethodVisibilityType_Enum.Internal, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Predefined_Method, MethodVisibilityType_Enum.Internal, "PopOver_UC.ClearComponent", true)]

    //Multi Row
    [VariableDef("InCollection", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "InCollection", true)]
    [VariableDef("MultiRowCurrentIndex", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "MultiRowCurrentIndex", true)]

    //Modal
    //EventHandler
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Predefined_Method, MethodVisibilityType_Enum.Internal, "K2BT_ModalWindow.OnClose", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Predefined_Method, MethodVisibilityType_Enum.Internal, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Predefined_Method, MethodVisibilityType_Enum.Internal, "GlobalEvents.K2BT_ModalCancelled", true)]

    [VariableDef("ModalWindowOrigin", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "ModalWindowOrigin", true)]
    [VariableDef("ModalEventReturnValues", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "ModalEventReturnValues", true)]
    [VariableDef("ModalEventProgramName", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "ModalEventProgramName", true)]

    //Methods
    [MethodDef("Start", MethodType_Enum.Predefined_Method, MethodVisibilityType_Enum.Internal, "Start", false)]
    [MethodDef("Refresh", MethodType_Enum.Predefined_Method, MethodVisibilityType_Enum.Internal, "Refresh", false)]
    [MethodDef("StartPage", MethodType_Enum.User_Method, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.User_Method, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
    [MethodDef("OpenPage", MethodType_Enum.User_Method, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]

    //Confirm
    [VariableDef("Window", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "Window", false)]
    [VariableDef("ConfirmationSubId", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "ConfirmationSubId", true)]
    [VariableDef("ConfirmationRequired", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "ConfirmationRequired", true)]
    [VariableDef("ConfirmMessage", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "ConfirmMessage", true)]

    [MethodDef("ConfirmYes", MethodType_Enum.Predefined_Method, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Predefined_Method, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]

    //Context Help
    [VariableDef("ContextualHelpControlsListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "ControlsListItem", true)]
    [VariableDef("ContextualHelpControlsList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "ControlsList", true)]

    //Line Separator
    [VariableDef("LineSeparatorControlsListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "LineSeparatorControlsListItem", true)]
    [VariableDef("LineSeparatorControlsList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "LineSeparatorControlsList", true)]


    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [VariableDef("HttpRequest", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "HttpRequest", false)]
    [VariableDef("TrnContext", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "TrnContext", false)]
    [VariableDef("TrnContextAtt", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "TrnContextAtt", false)]
    [VariableDef("Message", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "Message", false)]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
		// NoInlining makes the JIT keep a separate call frame for this method and for each helper
		// below.
		[MethodImpl(MethodImplOptions.NoInlining)]
        protected void CodeAttributesInitialization(StringBuilder sb)
        {
            // An empty line is written first so the first initialization does not run onto text
            // already in the builder. The line is written even when no attributes are found.
            sb.AppendLine();

            // The ".//Attribute" path selects Attribute elements at any depth below this node.
            // Because the foreach names AttributeNode, C# casts each selected element, so an
            // element of another type throws InvalidCastException.
            foreach (AttributeNode attribute in SelectElements(".//Attribute"))
            {
                CodeAttributeInitialization(attribute, sb);
            }
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
        protected void CodeVariablesInitialization(StringBuilder sb)
        {
            sb.AppendLine();

            // Plain variables are written before SDT variables, so in the output every
            // plain-variable initialization comes ahead of any SDT one.
            foreach (VariableNode var in SelectElements(".//Variable"))
            {
                CodeVariableInitialization(var, sb);
            }

            // SDT variables are collected in a second pass over the tree and do not mix with the
            // plain variables above.
            foreach (SDTVariableNode varSDT in SelectElements(".//SDTVariable"))
            {
                CodeSDTVariableInitialization(varSDT, sb);
            }
        }
        
		[MethodImpl(MethodImplOptions.NoInlining)]
        protected void CodeUpdatePagingControls(StringBuilder sb, BaseGridNode baseGridNode)
        {
            // A null grid, or a grid that is not of the WithBaseTable kind, emits nothing.
            if (baseGridNode != null)
            {
                if (baseGridNode.GridKind == BaseGridNode.GridType_Enum.WithBaseTable)
                {
                    if (baseGridNode is GridNode)
                    {
                        // Before the paging routine runs, the load counter is reset to 0 and the
                        // next-page flag to False. For example, if LoadCount gives X the line
                        // written is "&X= 0".
                        sb.AppendLine("&" + baseGridNode.LoadCount + "= 0");
                        sb.AppendLine("&" + baseGridNode.HasNextPage + "= False");
                        // The statement starts with CRLF and ends without one. Each Do therefore
                        // opens its own line, and whatever is appended next continues on that line
                        // unless it also starts with a line break.
                        sb.AppendFormat("\r\nDo {0}", (baseGridNode as GridNode).UpdatePagingControls);
                    }
                    else if (baseGridNode is GridMultipleSelectionNode)
                    {
                        // A multiple-selection grid has no paging routine of its own and calls its
                        // BaseGrid's routine instead. The counter and flag resets above are not
                        // written for this kind.
                        sb.AppendFormat("\r\nDo {0}", (baseGridNode as GridMultipleSelectionNode).BaseGrid.UpdatePagingControls);
                    }
                }
            }
        }
        
		[MethodImpl(MethodImplOptions.NoInlining)]
        protected void CodeUpdateMultipleSelectionVariables(StringBuilder sb, BaseGridNode baseGridNode)
        {
            // baseGridNode is used right away with no null check, so callers must pass a grid.
            // Only an UpdateVariables of type MultipleSelectionNode emits code.
            if (baseGridNode.UpdateVariables is MultipleSelectionNode)
            {
                // Writes a statement that rebuilds the Items collection from the XML variable. For
                // example, with Items A and XMLItems B the line is "&A.FromXml(&B)".
                sb.AppendFormat("\r\n&{0}.FromXml(&{1})", baseGridNode.UpdateVariables.Items, baseGridNode.UpdateVariables.XMLItems);
            }
        }
        
		[MethodImpl(MethodImplOptions.NoInlining)]
        protected void CodeUpdateRunTimeSelection(StringBuilder sb, BaseGridNode baseGridNode)
        {
            // Only GridNode exposes the flag and routine used here. Other grid types, and a null
            // argument, fall through and emit nothing.
            if (baseGridNode is GridNode)
            {
                // The grid configuration is applied only when multiple selection is enabled
                // together with record mode, both read from the one
                // MultipleSelectionEnabledAndRecordMode property.
                if (((GridNode)baseGridNode).MultipleSelectionEnabledAndRecordMode)
                {
                    sb.AppendFormat("\r\nDo {0}", (baseGridNode as GridNode).ApplyGridConfiguration);
                }
            }
        }
        
		[MethodImpl(MethodImplOptions.NoInlining)]
        protected void CodeUpdateConditionalConfirmVariables(StringBuilder sb)
        {
            // Forms without a conditional confirm get no statements. Callers can therefore use
            // this for every form.
            if (HasConditionalConfirm())
            {
                // When confirmation is required, the generated code shows the confirm table and
                // hides the ConfirmationSubId variable. Otherwise it hides only the table, and
                // ConfirmationSubId's visibility is left as it was.
                sb.AppendFormat("\r\nIf &{0} = True", ConfirmationRequired);
                sb.AppendFormat("\r\n\t{0}.Visible = True", TableConditionalConfirm);
                sb.AppendFormat("\r\n\t&{0}.Visible = False", ConfirmationSubId);
                // The Else and EndIf lines start at column zero, while branch bodies are indented
                // with a tab, which keeps the block structure visible in the output.
                sb.Append("\r\nElse");
                sb.AppendFormat("\r\n\t{0}.Visible = False", TableConditionalConfirm);
                sb.Append("\r\nEndIf");
            }
        }
        
		[MethodImpl(MethodImplOptions.NoInlining)]
        protected void CodeInitializeComboActions(StringBuilder sb)
        {
            // Combos at any depth below the form are visited in the order SelectElements returns
            // them. Those without actions are skipped.
            foreach (ComboNode combo in SelectElements(".//Combo"))
            {
                if (!combo.HasActions)
                    continue;
                // Each combo writes its own refresh-time initialization, with an empty string as
                // the first argument. The returned text is appended as-is, with no separator added
                // here.
                sb.Append(combo.Initialize("", Event_Type.Refresh));
            }
        }
	}
}
