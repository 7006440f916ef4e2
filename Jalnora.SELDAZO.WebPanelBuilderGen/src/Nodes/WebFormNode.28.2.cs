/*
 * Declares, through attributes on WebFormNode, the controls, variables, events and node definition
 * a generated web panel gets, and adds a set of internal static forwarding helpers. Each helper
 * takes its arguments as object, casts them to a concrete designer, layout, parser, filter, grid
 * or knowledge-base type, and calls one member or static method. It returns that result as object,
 * bool or int, or appends into a StringBuilder and returns nothing. The helpers share no state and
 * need no call order among themselves. Every one is marked NoInlining, so the JIT keeps it as a
 * separate method instead of folding it into its callers.
 */
using System.Text;

using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef gives a control's internal key, its kind and visibility, and the control
	// name used in the generated panel. Several event names further down are written as that
	// control name plus an event, such as K2BT_ModalWindow.OnClose and
	// PopOver_UC.ActivateComponent. Renaming a control here without also changing those MethodDef
	// strings would leave the event names pointing at a control that no longer exists.
	[ControlDef("ModalWebComponent", ControlType_Enum.SubLayout, ControlVisibilityType_Enum.Visible, "K2BT_ModalWindowComponent", true )]
	[ControlDef("ModalWindow", ControlType_Enum.SubLayout, ControlVisibilityType_Enum.Visible, "K2BT_ModalWindow", true )]

	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.SubLayout, ControlVisibilityType_Enum.Visible, "Table_LineSeparator_ContextHelp_Container", true )]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.SubLayout, ControlVisibilityType_Enum.Visible, "ContextHelpUserControl", true )]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.SubLayout, ControlVisibilityType_Enum.Visible, "LineSeparatorUserControl", true )]

	[ControlDef("PopOverWebComponent", ControlType_Enum.SubLayout, ControlVisibilityType_Enum.Visible, "PopOver_WC", true )]
	[ControlDef("PopOverUserControlName", ControlType_Enum.SubLayout, ControlVisibilityType_Enum.Visible, "PopOver_UC", true )]
	[ControlDef("PopOverSection", ControlType_Enum.SubLayout, ControlVisibilityType_Enum.Visible, "PopOver_Section", true )]

	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.LocalVariable, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.LocalVariable, "GridColumn", true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.LocalVariable, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.LocalVariable, "ColumnTitle", true)]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.LocalVariable, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.LocalVariable, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.LocalVariable, "ModalWindowOrigin", true)]

	[MethodDef("Start", MethodType_Enum.GlobalEvent, MethodVisibilityType_Enum.HiddenRuleSupported, "Start", false)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.LocalVariable, "ModalEventProgramName", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.LocalVariable, "ModalEventReturnValues", true)]

	[MethodDef("StartPage", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.Visible, "'U_StartPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.Visible, "'U_OpenPage'", false)]
	[MethodDef("Refresh", MethodType_Enum.GlobalEvent, MethodVisibilityType_Enum.HiddenRuleSupported, "Refresh", false)]
	[NodeDefinition("WebForm", false, "WebPanel", InternalNameVisible = false, CaptionProperties = "Title")]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.GlobalEvent, MethodVisibilityType_Enum.HiddenRuleSupported, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.GlobalEvent, MethodVisibilityType_Enum.HiddenRuleSupported, "PopOver_UC.ClearComponent", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.GlobalEvent, MethodVisibilityType_Enum.HiddenRuleSupported, "PopOver_UC.ActivateComponent", true)]

	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.SubLayout, ControlVisibilityType_Enum.Visible, "K2BT_ConfirmDialog", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.GlobalEvent, MethodVisibilityType_Enum.HiddenRuleSupported, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.GlobalEvent, MethodVisibilityType_Enum.HiddenRuleSupported, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.Visible, "'U_WizardConfirm'", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.GlobalEvent, MethodVisibilityType_Enum.HiddenNoRuleSupported, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.GlobalEvent, MethodVisibilityType_Enum.HiddenNoRuleSupported, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("RefreshPage", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.Visible, "'U_RefreshPage'", false)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.GlobalEvent, MethodVisibilityType_Enum.HiddenNoRuleSupported, "GlobalEvents.K2B_WizardConfirm", true)]
    [MethodDef( "ConfirmYes", MethodType_Enum.GlobalEvent, MethodVisibilityType_Enum.HiddenNoRuleSupported, "'ConfirmYes'", true)]
    [MethodDef( "ConfirmNo", MethodType_Enum.GlobalEvent, MethodVisibilityType_Enum.HiddenNoRuleSupported, "'ConfirmNo'", true)]	

	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.LocalVariable, "TrnContextAtt", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.LocalVariable, "TrnContext", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.LocalVariable, "GridStateKey", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.LocalVariable, "GridStateFilterValue", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.GlobalVariable, "GridState", true)]
	[VariableDef("OutFile")]
	[VariableDef("Session")]
	[VariableDef("Guid")]
	[VariableDef("Message", VariableVisibilityType_Enum.LocalVariable, "Message", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.LocalVariable, "Window", false)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.LocalVariable, "ServerDateVariable", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.LocalVariable, "SavedGridView", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.LocalVariable, "WizardItemIndex", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.GlobalVariable, "ControlsList", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("WizardData", VariableVisibilityType_Enum.LocalVariable, "WizardData", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.LocalVariable, "ServerNowVariable", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.LocalVariable, "WizardStepCompleted", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.LocalVariable, "WizardItemInCollection", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.LocalVariable, "WizardMainSDT", true)]
	[VariableDef("HttpRequest")]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.LocalVariable, "ConfirmationRequired", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.GlobalVariable, "ActivityListItem", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.LocalVariable, "AttributeName", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.LocalVariable, "ControlsListItem", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.LocalVariable, "CurrentColumn", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.GlobalVariable, "MultiRowCurrentIndex", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.LocalVariable, "LineSeparatorControlsListItem", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.GlobalVariable, "LineSeparatorControlsList", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.GlobalVariable, "ActivityList", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.LocalVariable, "ConfirmMessage", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.LocalVariable, "PopOverControlsItem", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.GlobalVariable, "InCollection", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.LocalVariable, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.LocalVariable, "FoundColumn", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.GlobalVariable, "ConfirmationSubId", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.LocalVariable, "PopOverControls", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.LocalVariable, "GridColumns", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.LocalVariable, "GridConfiguration", true)]
	public class WebFormNode : BaseDesignerRootNode, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IVariablesGenerator, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, Jalnora.SELDAZO.Common.IForm
	{
		// Casts to BaseGridNode, so an argument of any other type throws InvalidCastException. A
		// null argument passes the cast and then throws NullReferenceException on the call. The
		// same holds for the cast-and-call helpers below.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool GridLayoutHasTextblockTitle(object grid) => ((BaseGridNode)grid).GridSettingsLayoutHasTextblockTitle();

		// Returns the label as object, so a caller must cast it back to whatever type
		// GridSettingsLabel has.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetGridSettingsLabel(object settings) => ((Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings)settings).GridSettingsLabel;

		// Unlike the other Append helpers, this one takes the builder first. The generated text is
		// appended to the StringBuilder in place, and nothing is returned.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void AppendPopOverCode(object code, object generator, bool option) => Jalnora.SELDAZO.Common.Helpers.PopOver.PopOverHelper.AppendPopOverPlainCode((System.Text.StringBuilder)code, (Jalnora.SELDAZO.Common.Helpers.PopOver.IPopOverGenerator)generator, option);

		// The node comes first and the builder second here, the order every other Append helper in
		// this class keeps.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void AppendAttributesInitializationCode(object attributes, object code) => ((AttributesNode)attributes).AppendInitializationCode((System.Text.StringBuilder)code);

		// Reads HasEventsCode from a LayoutObject without evaluating anything further.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool LayoutHasEventsCode(object layoutObject) => ((Jalnora.SELDAZO.Common.LayoutObject)layoutObject).HasEventsCode;

		// Returns the layout stored on the LayoutObject, typed as object.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetLayout(object layoutObject) => ((Jalnora.SELDAZO.Common.LayoutObject)layoutObject).Layout;

		// Removes leading and trailing white space, so "  Title \t" gives "Title" and "" stays "".
		// A non-string argument fails the cast.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object TrimText(object text) => ((string)text).Trim();

		// Calls AppendGridEventCodeFromLayout on a BaseGridNode. The helper after it calls a
		// method with the same name on CollectionViewNode. Each casts to its own node type, so the
		// two cannot stand in for each other.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void AppendGridEventCode(object grid, object code, object eventName) => ((BaseGridNode)grid).AppendGridEventCodeFromLayout((System.Text.StringBuilder)code, (string)eventName);

		// The event name must be a string or null; any other boxed value fails the cast.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void AppendCollectionViewEventCode(object collectionView, object code, object eventName) => ((CollectionViewNode)collectionView).AppendGridEventCodeFromLayout((System.Text.StringBuilder)code, (string)eventName);

		// Reads Source from a parsed MethodCode.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetMethodSource(object methodCode) => ((Jalnora.SELDAZO.Common.CodeParseHelper.MethodCode)methodCode).Source;

		// Both tag arguments must really be string arrays. An array created as object[] fails the
		// cast even when every element is a string.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void DeleteParserBlocks(object parser, object startTags, object endTags) => ((LanviRa.Utils.Helpers.BasicParser)parser).DeleteBlocks((string[])startTags, (string[])endTags);

		// Passes the parser on without a cast, so any type check is left to
		// FiltersNode.DeleteConditionalBlocks.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void DeleteFilterConditionalBlocks(object parser) => FiltersNode.DeleteConditionalBlocks(parser);

		// Converts a region name string into a slot start expression through ActionLayoutHelper.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetSlotStartExpression(object region) => Jalnora.SELDAZO.Common.BasicLayout.ActionLayoutHelper.GetSlotStartExpressionForRegion((string)region);

		// Returns the parser's current Text as object.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetParserText(object parser) => ((LanviRa.Utils.Helpers.BasicParser)parser).Text;

		// Looks up a standard method's source on a LayoutContentNode by method name.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetStandardMethodSource(object layoutContent, object methodName) => ((LayoutContentNode)layoutContent).GetStandardMethodSource((string)methodName);

		// Returns the node's DynamicLayout as object.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetDynamicLayout(object layoutContent) => ((LayoutContentNode)layoutContent).DynamicLayout;

		// The name is resolved against the KBModel passed in, so the same reference is read
		// through whichever model the caller supplies.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetReferenceName(object reference, object model) => ((Jalnora.Architecture.Common.Objects.KBObjectReference)reference).GetName((Jalnora.Architecture.Common.Objects.KBModel)model);

		// The before-load-state and after-load-state filter code come from separate calls.
		// Whatever is appended first to the same builder comes first in the generated text.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void AppendFiltersBeforeLoadStateCode(object filters, object code) => ((FiltersNode)filters).AppendStartEventBeforeLoadStateFilterInitializationCode((System.Text.StringBuilder)code);

		// Appends the filter initialization code that belongs after the load state step.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void AppendFiltersAfterLoadStateCode(object filters, object code) => ((FiltersNode)filters).AppendStartEventAfterLoadStateInitializationCode((System.Text.StringBuilder)code);

		// Appends the call that updates the filter summary.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void AppendFilterSummaryInvocation(object filters, object code) => ((FiltersNode)filters).AppendUpdateFilterSummaryInvokation((System.Text.StringBuilder)code);

		// Returns the page value as an int, so callers get it without an unboxing cast.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static int GetGridPageValue(object grid) => ((BaseGridNode)grid).GetPageValue();

		// Reports whether the grid generates rows per page.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool GridShouldGenerateRowsPerPage(object grid) => ((BaseGridNode)grid).ShouldGenerateRowsPerPage();

		// string.Concat treats a null argument as empty, so "a", null, "b", "c" gives "abc". Each
		// argument must be a string or null; any other boxed value fails the cast.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ConcatStrings(object first, object second, object third, object fourth) => string.Concat((string)first, (string)second, (string)third, (string)fourth);

		// Appends the line separator's initialization code to the builder.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void AppendLineSeparatorInitializationCode(object lineSeparator, object code) => ((LineSeparatorNode)lineSeparator).AppendLineSeparatorInitializtionCode((System.Text.StringBuilder)code);

		// Returns the attributes node's BasedOnSDT as object.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetBasedOnSDT(object attributes) => ((AttributesNode)attributes).BasedOnSDT;

		// Returns BasedOnSDTLevel as object, leaving the caller to cast it to its real type.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetBasedOnSDTLevel(object attributes) => ((AttributesNode)attributes).BasedOnSDTLevel;

		// Reports whether the grid defines its own SDT.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool GridDefinesSDT(object grid) => ((BaseGridNode)grid).GridDefinesSDT();

		// Reports whether the grid generates the new check-all code.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool GridShouldGenerateNewCheckAll(object grid) => ((BaseGridNode)grid).ShouldGenerateNewCheckAll();

		// Reads the grid's PersistSelectedRows flag directly.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool GridPersistsSelectedRows(object grid) => ((BaseGridNode)grid).PersistSelectedRows;

		// Appends the refresh variable updates that the grid node provides for the case without
		// persistence.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void UpdateGridRefreshVariables(object grid, object code) => ((BaseGridNode)grid).UpdateGridRefreshVariablesWhenNoPersistence((System.Text.StringBuilder)code);

		// Reads InternalId from a MethodDefAttribute instance passed as object.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetMethodInternalId(object methodDef) => ((Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute)methodDef).InternalId;

		// The path is a string handed to SelectSingleElement. The element found, or whatever that
		// call returns when none matches, comes back unchanged as object.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object SelectNodeSingleElement(object node, object path) => ((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)node).SelectSingleElement((string)path);

		// Returns the structure part of an SDT. It is the input GetStructureRoot expects.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetSDTStructure(object sdt) => ((Jalnora.Genexus.Common.Objects.SDT)sdt).SDTStructure;

		// Returns the root of that structure part.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetStructureRoot(object structurePart) => ((Jalnora.Genexus.Common.Parts.SDTStructurePart)structurePart).Root;

		// Generic class types are not variant, so only a LeafItem built over SDTLevelEntity passes
		// this cast. A LeafItem over any other type argument throws InvalidCastException.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetLeafItemName(object item) => ((Jalnora.Common.Helpers.Structure.LeafItem<Jalnora.Genexus.Common.Parts.SDT.SDTLevelEntity>)item).Name;

		// Returns the qualified name of the global events for the given model.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetGlobalEventsQualifiedName(object model) => LanviRa.Utils.Helpers.GlobalEventsHelper.GetGlobalEventsQualifiedName((Jalnora.Architecture.Common.Objects.KBModel)model);

		// Returns the popover activate-component text that PopOverHelper generates for the given
		// generator.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetPopOverActivateComponent(object generator) => Jalnora.SELDAZO.Common.Helpers.PopOver.PopOverHelper.GeneratePopOverActivateComponent((Jalnora.SELDAZO.Common.Helpers.PopOver.IPopOverGenerator)generator);

		// Returns the popover clear-component text that PopOverHelper generates for the given
		// generator.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetPopOverClearComponent(object generator) => Jalnora.SELDAZO.Common.Helpers.PopOver.PopOverHelper.GeneratePopOverClearComponent((Jalnora.SELDAZO.Common.Helpers.PopOver.IPopOverGenerator)generator);

		// VariableNode and SDTVariableNode each get their own cancelled and confirmed helpers.
		// Each helper casts to its own node type.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void AppendVariableModalCancelledCode(object variable, object code) => ((VariableNode)variable).AppendModalCancelledCode((System.Text.StringBuilder)code);

		// Appends the SDT variable's modal cancelled code to the builder.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void AppendSDTVariableModalCancelledCode(object variable, object code) => ((SDTVariableNode)variable).AppendModalCancelledCode((System.Text.StringBuilder)code);

		// Appends the plain variable's modal confirmed code to the builder.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void AppendVariableModalConfirmedCode(object variable, object code) => ((VariableNode)variable).AppendModalConfirmedCode((System.Text.StringBuilder)code);

		// Appends the SDT variable's modal confirmed code to the builder.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void AppendSDTVariableModalConfirmedCode(object variable, object code) => ((SDTVariableNode)variable).AppendModalConfirmedCode((System.Text.StringBuilder)code);

		// Both arguments are cast to KBObjectReference, so the == used is the one resolved for
		// that type. Without an operator overload, that is reference equality.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool ReferencesEqual(object first, object second) => (Jalnora.Architecture.Common.Objects.KBObjectReference)first == (Jalnora.Architecture.Common.Objects.KBObjectReference)second;

		// Takes no arguments and returns the layout-object-not-found message resource as object.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetLayoutObjectNotFoundMessage() => LanviRa.Resources.Messages.PELRETECLayoutObjectNotFound;
	}
}
