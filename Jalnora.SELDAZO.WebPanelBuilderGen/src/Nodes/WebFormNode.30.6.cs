/*
 * Declares the designer's web form root node; the code here is a layer of internal static helpers
 * that each forward one call to a grid, variable, layout, combo, action, settings or generic node
 * object, or to the static ModalWindowHelper, PopOverHelper and ActivityLog helpers. The helpers
 * keep no state of their own and need no call order. Each value-returning helper passes back its
 * callee's result unchanged. Helpers that take a StringBuilder hand the caller's builder straight
 * through, so text from many helpers collects in one buffer in the order the caller invokes them.
 */
using System;
using System.Text;

using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    #region Node Definition Attribute   
    // The node definition passes "WebForm", a boolean flag, an icon given both as a resource
    // string and as a type, InternalNameVisible set to false and Title as the caption property. In
    // the ControlDefAttribute, VariableDefAttribute and MethodDefAttribute lists that follow, each
    // entry pairs an identifier with a visibility and a name. Every control entry is Custom and
    // Invisible. Some variable names carry the literal token {InternalName}, and two variable
    // entries give only an identifier. Every subroutine name, and the ConfirmYes and ConfirmNo
    // event names, are wrapped in single quotes.
    [Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinitionAttribute(
       "WebForm",
       false,
       "LanviRa.Resources.Icons, WebPanel",
       typeof(LanviRa.Resources.Icons),       
       InternalNameVisible = false,
       CaptionProperties = "Title")]
    #endregion
    #region Control Definition Attribute    
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ButtonConfirmYes", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Custom, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Invisible, "I_ButtonConfirmYes", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ButtonConfirmNo", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Custom, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Invisible, "I_ButtonConfirmNo", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ModalWindow", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Custom, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Invisible, "K2BT_ModalWindow", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ModalWebComponent", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Custom, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Invisible, "K2BT_ModalWindowComponent", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("PopOverSection", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Custom, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Invisible, "PopOver_Section", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("PopOverUserControlName", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Custom, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Invisible, "PopOver_UC", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("PopOverWebComponent", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Custom, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Invisible, "PopOver_WC", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("Section_CondConf_Dialog", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Custom, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Invisible, "Section_CondConf_Dialog", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("TableConditionalConfirm", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Custom, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Invisible, "TableConditionalConfirm", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("Confirm_Hidden_ActionsTable", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Custom, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Invisible, "Confirm_Hidden_ActionsTable", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("Section_CondConf_DialogInner", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Custom, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Invisible, "Section_CondConf_Dialog_Inner", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ContextHelpUserControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Custom, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Invisible, "ContextHelpUserControl", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("LineSeparatorUserControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Custom, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Invisible, "LineSeparatorUserControl", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("Table_LineSeparator_ContextHelp_Container", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Custom, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Invisible, "Table_LineSeparator_ContextHelp_Container", true)]
    #endregion
    #region Variable Definition Attribute    
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ModalEventProgramName", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Invisible, "ModalEventProgramName", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ModalEventReturnValues", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Invisible, "ModalEventReturnValues", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ModalWindowOrigin", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Invisible, "ModalWindowOrigin", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("SELDAZOFilterValuesSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Invisible, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("SELDAZOFilterValuesSDTItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Invisible, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ConfirmationSubId", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Visible, "ConfirmationSubId", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ActivityList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Visible, "ActivityList", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ContextualHelpControlsList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Visible, "ControlsList", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ActivityListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Visible, "ActivityListItem", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ContextualHelpControlsListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Invisible, "ControlsListItem", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("InCollection", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Visible, "InCollection", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("LineSeparatorControlsList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Visible, "LineSeparatorControlsList", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("MultiRowCurrentIndex", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Visible, "MultiRowCurrentIndex", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("LineSeparatorControlsListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Invisible, "LineSeparatorControlsListItem", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("MultipleFilterItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Invisible, "MultipleFilterItem_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("TrnContextAtt", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Invisible, "TrnContextAtt", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("TrnContext", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Invisible, "TrnContext", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridState", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Visible, "GridState", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("AttributeName", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Invisible, "AttributeName", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ColumnTitle", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Invisible, "ColumnTitle", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("SelectedByDefault", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Invisible, "GridColumnSelectedByDefault", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridConfiguration", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Invisible, "GridConfiguration", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridColumns", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Invisible, "GridColumns", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("CurrentColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Invisible, "CurrentColumn", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("FoundColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Invisible, "FoundColumn", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Invisible, "GridColumn", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridStateKey", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Invisible, "GridStateKey", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridStateFilterValue", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Invisible, "GridStateFilterValue", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ConfirmationRequired", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Invisible, "ConfirmationRequired", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ConfirmMessage", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Invisible, "ConfirmMessage", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("WizardMainSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Invisible, "WizardMainSDT", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("WizardItemInCollection", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Invisible, "WizardItemInCollection", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("WizardItemIndex", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Invisible, "WizardItemIndex", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("WizardData", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Invisible, "WizardData", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("StepCompleted", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Invisible, "WizardStepCompleted", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ActivityLogProperty")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ActivityLogProperties")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("HttpRequest", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Invisible, "HttpRequest", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("Window", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Invisible, "Window", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("PopOverControlsSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Invisible, "PopOverControls", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("PopOverControlsSDTItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Invisible, "PopOverControlsItem", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("PopOverSelectedUrl", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Invisible, "PopOverSelectedUrl", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ServerNowVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Invisible, "ServerNowVariable", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ServerDateVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Invisible, "ServerDateVariable", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("Message", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Invisible, "Message", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("SavedGridView", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Invisible, "SavedGridView", true)]
    #endregion
    #region Method Definition Attribute    
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("Start", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Invisible, "Start", false)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("Refresh", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Invisible, "Refresh", false)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("RefreshPage", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Subroutine, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("StartPage", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Subroutine, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("OpenPage", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Subroutine, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("ConfirmNo", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Protected, "'ConfirmNo'", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("ConfirmYes", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Protected, "'ConfirmYes'", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("ModalWindowCloseEvent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Invisible, "K2BT_ModalWindow.OnClose", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("ModalCancelledGlobalEvent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Invisible, "GlobalEvents.K2BT_ModalCancelled", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("UserWizardConfirm", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Subroutine, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("GlobalWizardConfirm", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Protected, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("PopOverActivateComponent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Invisible, "PopOver_UC.ActivateComponent", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("PopOverClearComponent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Invisible, "PopOver_UC.ClearComponent", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("TransactionConfirmedGlobalEvent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Invisible, "GlobalEvents.K2BT_ModalConfirmed", true)]
    #endregion
    public class WebFormNode : BaseDesignerRootNode,
                                       IVariablesGenerator,
                                       IMethodsGenerator,
                                       IWebFormGenerator,
                                       IRulesGenerator,
                                       IVariablesDefinitionGenerator,
                                       IGetCommands,
                                       INodeGetDefaultValue,
                                       IAbstractWebFormGenerator,
                                       ISelectWebFormGenerator,
                                       INodeIsVisibleProperty,
                                       ILanviRaPreview,
                                       LayoutNodes.IHTMLFormProcessor,
                                       IDynamicVariablesGenerator,
                                       Jalnora.SELDAZO.Common.Helpers.PopOver.IPopOverGenerator,
                                       IForm
    {
	#region Grid helpers

	// Returns the paging decision computed by the grid itself; this wrapper adds no logic, so a
	// change to when paging is generated belongs in ShouldGeneratePaging, not here.
	internal static bool GridShouldGeneratePaging(BaseGridNode grid)
	{
		return grid.ShouldGeneratePaging();
	}

	// Same pattern for showing the page count: the answer comes from the grid's
	// ShouldDisplayPageCount and is returned as is.
	internal static bool GridShouldDisplayPageCount(BaseGridNode grid)
	{
		return grid.ShouldDisplayPageCount();
	}

	// Unlike its neighbours this takes a GridNode rather than a BaseGridNode, so a caller holding
	// only the base type must have a GridNode to call it; the decision comes from
	// ShouldGenerateGridConfiguration.
	internal static bool GridShouldGenerateGridConfiguration(GridNode grid)
	{
		return grid.ShouldGenerateGridConfiguration();
	}

	// Returns the grid's own ShouldGenerateGridSettings result, without combining it with any
	// setting held by the form.
	internal static bool GridShouldGenerateGridSettings(BaseGridNode grid)
	{
		return grid.ShouldGenerateGridSettings();
	}

	// The helper's name differs from the callee's: the result is whatever
	// GridSettingsLayoutHasTextblockTitle reports for this grid.
	internal static bool GridSettingsLayoutHasTitle(BaseGridNode grid)
	{
		return grid.GridSettingsLayoutHasTextblockTitle();
	}

	// Passes the caller's builder to the grid's UpdateGridRefreshActions; StringBuilder is a
	// reference type, so the grid works on the caller's buffer itself, not a copy, and whatever it
	// writes is seen by the caller.
	internal static void AppendGridRefreshActions(BaseGridNode grid, StringBuilder Result)
	{
		grid.UpdateGridRefreshActions(Result);
	}

	// Hands Result to SetClassesToGridContainer; nothing is returned, so the caller sees the
	// outcome only through the builder.
	internal static void SetGridClassesToGridContainer(BaseGridNode grid, StringBuilder Result)
	{
		grid.SetClassesToGridContainer(Result);
	}

	// The builder is shared by reference, so output for several grids can be gathered in one
	// Result by calling this once per grid.
	internal static void AppendGridSaveGridStateInvokation(BaseGridNode grid, StringBuilder Result)
	{
		grid.AppendSaveGridStateInvokation(Result);
	}

	// Lets the grid write its start event code through AppendGridStartEventCode into the caller's
	// builder.
	internal static void AppendGridStartCode(BaseGridNode gridnode, StringBuilder Result)
	{
		gridnode.AppendGridStartEventCode(Result);
	}

	#endregion

	#region Node helpers

	// The variable writes its own initialization code into result.
	// AppendAttributesInitializationCode below calls a method of the same name on AttributesNode,
	// so the two helpers differ only in which node type does the writing.
	internal static void AppendSDTInitializationCode(SDTVariableNode variable, StringBuilder result)
	{
		variable.AppendInitializationCode(result);
	}

	// Lets the attributes node write its initialization code into the caller's builder, in the
	// same way as the SDT variable helper above.
	internal static void AppendAttributesInitializationCode(AttributesNode nodeAttributes, StringBuilder result)
	{
		nodeAttributes.AppendInitializationCode(result);
	}

	// Reads the layout's HasEventsCode property and returns it; a null layout is not checked here.
	internal static bool LayoutHasEventsCode(LayoutObject layout)
	{
		return layout.HasEventsCode;
	}

	// Returns whether the combo's IsInitializedInLoadEvent reports it as initialized in its load
	// event.
	internal static bool ComboIsInitializedInLoadEvent(ComboNode combo)
	{
		return combo.IsInitializedInLoadEvent();
	}

	// The parent comes back typed as object, so callers must cast it to the node type they expect;
	// a null node is not checked here.
	internal static object GetNodeParent(BaseDesignerNode node)
	{
		return node.Parent;
	}

	// Returns the node's InternalName exactly as stored, with no formatting or fallback for null
	// or empty values.
	internal static string GetNodeInternalName(BaseDesignerNode node)
	{
		return node.InternalName;
	}

	// Resolves an id to a variable name through the node's GetVariableNameFromId; the node and the
	// id are passed through unchanged.
	internal static string GetNodeVariableName(BaseDesignerNode node, string id)
	{
		return node.GetVariableNameFromId(id);
	}

	// GetNodeControlName and GetNodeControlNameFromId both call GetControlNameFromId with the same
	// arguments, so for the same node and id they return the same name.
	internal static string GetNodeControlName(BaseDesignerNode node, string id)
	{
		return node.GetControlNameFromId(id);
	}

	internal static string GetNodeControlNameFromId(BaseDesignerNode node, string id)
	{
		return node.GetControlNameFromId(id);
	}

	// Resolves an id to an event name through the node's GetEventNameFromId, in the same way as
	// the variable and control lookups above.
	internal static string GetNodeEventName(BaseDesignerNode node, string id)
	{
		return node.GetEventNameFromId(id);
	}

	// Reads GridSettingsExpandSymbol from the designer settings and returns it as object, so
	// callers either cast it or use it where any object is accepted, such as AppendToBuilder.
	internal static object GetGridSettingsExpandSymbol(WebPanelDesignerSettings settings)
	{
		return settings.GridSettingsExpandSymbol;
	}

	// Like the expand symbol, the label is handed back as object, with no conversion to string.
	internal static object GetGridSettingsLabel(WebPanelDesignerSettings settings)
	{
		return settings.GridSettingsLabel;
	}

	// Joins three strings with string.Concat, which treats a null argument as empty. For example,
	// "a", null and "c" give "ac", and three nulls give an empty string, never null.
	internal static string ConcatStrings(string first, string second, string third)
	{
		return string.Concat(first, second, third);
	}

	// Appends through StringBuilder.Append(object), which writes value.ToString() and writes
	// nothing for null. For example, appending 5 to a builder holding "x" leaves "x5".
	internal static StringBuilder AppendToBuilder(StringBuilder sb, object value)
	{
		// Append returns the builder it was called on, so the result is sb itself and calls can be
		// chained on it.
		return sb.Append(value);
	}

	#endregion

	#region Modal and PopOver helpers

	// Arguments keep their order: Result, then the cancel JSON variable name, then the OK one,
	// exactly as AppendCloseModalCode receives them.
	internal static void AppendModalCloseCode(StringBuilder Result, string CancelJsonVar, string OkJsonVar)
	{
		ModalWindowHelper.AppendCloseModalCode(Result, CancelJsonVar, OkJsonVar);
	}

	// The answer comes entirely from PopOverHelper.ShouldGeneratePopOverControls for the generator
	// passed in; this wrapper adds no check of its own.
	internal static bool ShouldGeneratePopOverControlsFor(IPopOverGenerator generator)
	{
		return PopOverHelper.ShouldGeneratePopOverControls(generator);
	}

	// Writes the popover plain code into sb through PopOverHelper.AppendPopOverPlainCode, passing
	// appendMultipleSelectionJSVariable along unchanged.
	internal static void AppendPopOverPlainCodeFor(StringBuilder sb, IPopOverGenerator generator, bool appendMultipleSelectionJSVariable)
	{
		PopOverHelper.AppendPopOverPlainCode(sb, generator, appendMultipleSelectionJSVariable);
	}

	#endregion

	#region IActivityLoggerGenerator Members

	// Returns the action's NeedSetRowPositionSubrutine property as is; a null action is not
	// checked here.
	internal static bool ActionNeedsSetRowPositionSubrutine(BaseStandaloneAction a)
	{
		return a.NeedSetRowPositionSubrutine;
	}

	// Returns the action's ActivityLogClass string with no fallback for null or empty values.
	internal static string GetActionActivityLogClass(BaseStandaloneAction a)
	{
		return a.ActivityLogClass;
	}

	// This getter and the two after it return the value, default items and items that
	// LogActionAccessWithGridKey and LogObjectAccessForObject take as parameters of the same
	// types, so a caller can read them from one action and pass them straight on.
	internal static ActivityLogValue GetActionActivityLogValue(BaseStandaloneAction a)
	{
		return a.ActivityLogValue;
	}

	internal static ActivityLogDefaultItems GetActionActivityLogDefaultItems(BaseStandaloneAction a)
	{
		return a.ActivityLogDefaultItems;
	}

	internal static ActivityLogItemsCollection GetActionActivityLogItems(BaseStandaloneAction a)
	{
		return a.ActivityLogItems;
	}

	// Returns ActivityLog.GridKey.Empty, which has the type LogActionAccessWithGridKey expects for
	// its gridKey parameter.
	internal static ActivityLog.GridKey GetEmptyGridKey()
	{
		return ActivityLog.GridKey.Empty;
	}

	// Forwards every argument, in the same order, to ActivityLog.LogActionAccess, which writes
	// through sb. Here the object is named by a string plus a grid key, while
	// LogObjectAccessForObject below takes a KBObject instead.
	internal static void LogActionAccessWithGridKey(string action, ActivityLogValue value, ActivityLogDefaultItems defaultItems, ActivityLogItemsCollection items, string objectName, ActivityLog.GridKey gridKey, StringBuilder sb)
	{
		ActivityLog.LogActionAccess(action, value, defaultItems, items, objectName, gridKey, sb);
	}

	// Counterpart of the grid-key variant: it passes a KBObject and no grid key to
	// ActivityLog.LogObjectAccess, and output again goes through the caller's builder.
	internal static void LogObjectAccessForObject(string action, ActivityLogValue value, ActivityLogDefaultItems defaultItems, ActivityLogItemsCollection items, KBObject obj, StringBuilder sb)
	{
		ActivityLog.LogObjectAccess(action, value, defaultItems, items, obj, sb);
	}

	#endregion
    }
}
