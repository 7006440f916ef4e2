/*
 * Extends the partial WebFormNode class with its class-level declaration attributes and a set of
 * internal static helpers. Each helper takes its operands typed as object, casts them to concrete
 * types and forwards to exactly one property read, instance method or static method. Helpers that
 * produce a value hand back object, bool or int, and callers must cast object results back
 * themselves. The helpers share no fields and depend on no call order. Any state they touch
 * belongs to the instances passed in, such as a StringBuilder that an Append helper writes into.
 */
using System;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.Text;


using Jalnora.Common.Helpers.Structure;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Helpers.Kb;
using Jalnora.Genexus.Common.Entities;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.BasicLayout;
using Jalnora.Common.Framework.Commands;
using Jalnora.SELDAZO.Common.Framework.Commands;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Framework.Helpers;
using Jalnora.SELDAZO.Common.SDTParserHelper;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.GenerationHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Attributes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Grid;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.WebForm.Actions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.WebForm.Rules;
using Jalnora.SELDAZO.WebPanelBuilderGen.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.SDView;
using Jalnora.Architecture.Common.Services;
using Jalnora.Common.Helpers.Encoding;
using Jalnora.Genexus.Common;
using Jalnora.Architecture.Common.Collections;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Controls;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Layout;
using Jalnora.SELDAZO.Common.Helpers.Images;
using LanviRa.Utils.Helpers;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each VariableDef, MethodDef and ControlDef below pairs a key with a second name string. The
	// entries for SELDAZOFilterValuesSDT, SELDAZOFilterValuesSDTItem and MultipleFilterItem carry
	// an {InternalName} token in that name. NodeDefinition sets InternalNameVisible to false and
	// takes the node caption from the Title property.
	[VariableDef("ColumnTitle", (VariableVisibilityType_Enum)2, "ColumnTitle", true)]
    [VariableDef("AttributeName", (VariableVisibilityType_Enum)2, "AttributeName", true)]
    [VariableDef("SelectedByDefault", (VariableVisibilityType_Enum)2, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridConfiguration", (VariableVisibilityType_Enum)2, "GridConfiguration", true)]
    [VariableDef("CurrentColumn", (VariableVisibilityType_Enum)2, "CurrentColumn", true)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("PopOverControlsSDT", (VariableVisibilityType_Enum)2, "PopOverControls", true)]
    [VariableDef("SavedGridView", (VariableVisibilityType_Enum)2, "SavedGridView", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("FoundColumn", (VariableVisibilityType_Enum)2, "FoundColumn", true)]
    [VariableDef("GridColumns", (VariableVisibilityType_Enum)2, "GridColumns", true)]
    [VariableDef("PopOverControlsSDTItem", (VariableVisibilityType_Enum)2, "PopOverControlsItem", true)]
    [VariableDef("PopOverSelectedUrl", (VariableVisibilityType_Enum)2, "PopOverSelectedUrl", true)]
	[MethodDef("Refresh", (MethodType_Enum)0, (MethodVisibilityType_Enum)3, "Refresh", false)]
	[MethodDef("Start", (MethodType_Enum)0, (MethodVisibilityType_Enum)3, "Start", false)]
	[VariableDef("ModalEventProgramName", (VariableVisibilityType_Enum)2, "ModalEventProgramName", true)]
	[MethodDef("RefreshPage", (MethodType_Enum)1, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
	[MethodDef("StartPage", (MethodType_Enum)1, MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
	[MethodDef("OpenPage", (MethodType_Enum)1, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
	[VariableDef("ModalEventReturnValues", (VariableVisibilityType_Enum)2, "ModalEventReturnValues", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", (VariableVisibilityType_Enum)2, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", (VariableVisibilityType_Enum)2, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("GridColumn", (VariableVisibilityType_Enum)2, "GridColumn", true)]
	[VariableDef("ModalWindowOrigin", (VariableVisibilityType_Enum)2, "ModalWindowOrigin", true)]
	[MethodDef("ConfirmNo", (MethodType_Enum)0, (MethodVisibilityType_Enum)0, "'ConfirmNo'", true)]
	[VariableDef("MultipleFilterItem", (VariableVisibilityType_Enum)2, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("ActivityListItem", (VariableVisibilityType_Enum)0, "ActivityListItem", true)]
	[VariableDef("ConfirmationRequired", (VariableVisibilityType_Enum)2, "ConfirmationRequired", true)]
	[VariableDef("ConfirmMessage", (VariableVisibilityType_Enum)2, "ConfirmMessage", true)]
	[VariableDef("Window", (VariableVisibilityType_Enum)2, "Window", false)]
	[VariableDef("ConfirmationSubId", (VariableVisibilityType_Enum)0, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", (VariableVisibilityType_Enum)0, "ActivityList", true)]
	[VariableDef("ContextualHelpControlsList", (VariableVisibilityType_Enum)0, "ControlsList", true)]
	[VariableDef("HttpRequest", (VariableVisibilityType_Enum)2, "HttpRequest", false)]
	[VariableDef("MultiRowCurrentIndex", (VariableVisibilityType_Enum)0, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", (VariableVisibilityType_Enum)0, "InCollection", true)]
	[VariableDef("ContextualHelpControlsListItem", (VariableVisibilityType_Enum)2, "ControlsListItem", true)]
	[VariableDef("LineSeparatorControlsList", (VariableVisibilityType_Enum)0, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", (VariableVisibilityType_Enum)2, "LineSeparatorControlsListItem", true)]
	[VariableDef("StepCompleted", (VariableVisibilityType_Enum)2, "WizardStepCompleted", true)]
	[VariableDef("WizardData", (VariableVisibilityType_Enum)2, "WizardData", true)]
	[VariableDef("ServerNowVariable", (VariableVisibilityType_Enum)2, "ServerNowVariable", true)]
	[VariableDef("WizardItemIndex", (VariableVisibilityType_Enum)2, "WizardItemIndex", true)]
	[VariableDef("WizardItemInCollection", (VariableVisibilityType_Enum)2, "WizardItemInCollection", true)]
	[VariableDef("WizardMainSDT", (VariableVisibilityType_Enum)2, "WizardMainSDT", true)]
	[VariableDef("ServerDateVariable", (VariableVisibilityType_Enum)2, "ServerDateVariable", true)]
	[VariableDef("TrnContextAtt", (VariableVisibilityType_Enum)2, "TrnContextAtt", false)]
	[VariableDef("TrnContext", (VariableVisibilityType_Enum)2, "TrnContext", false)]
	[VariableDef("Message", (VariableVisibilityType_Enum)2, "Message", false)]
	[VariableDef("GridStateFilterValue", (VariableVisibilityType_Enum)2, "GridStateFilterValue", true)]
	[VariableDef("GridState", (VariableVisibilityType_Enum)0, "GridState", true)]
	[VariableDef("GridStateKey", (VariableVisibilityType_Enum)2, "GridStateKey", true)]
	[MethodDef("ConfirmYes", (MethodType_Enum)0, (MethodVisibilityType_Enum)0, "'ConfirmYes'", true)]
	[ControlDef("ModalWebComponent", (ControlType_Enum)0, (ControlVisibilityType_Enum)0, "K2BT_ModalWindowComponent", true)]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[MethodDef("ModalWindowCloseEvent", (MethodType_Enum)0, (MethodVisibilityType_Enum)3, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("ModalCancelledGlobalEvent", (MethodType_Enum)0, (MethodVisibilityType_Enum)3, "GlobalEvents.K2BT_ModalCancelled", true)]
	[ControlDef("TableConditionalConfirm", (ControlType_Enum)0, (ControlVisibilityType_Enum)0, "TableConditionalConfirm", true)]
	[ControlDef("ContextHelpUserControl", (ControlType_Enum)0, (ControlVisibilityType_Enum)0, "ContextHelpUserControl", true)]
	[ControlDef("LineSeparatorUserControl", (ControlType_Enum)0, (ControlVisibilityType_Enum)0, "LineSeparatorUserControl", true)]
	[MethodDef("UserWizardConfirm", (MethodType_Enum)1, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true)]
	[MethodDef("GlobalWizardConfirm", (MethodType_Enum)0, (MethodVisibilityType_Enum)0, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("PopOverActivateComponent", (MethodType_Enum)0, (MethodVisibilityType_Enum)3, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", (MethodType_Enum)0, (MethodVisibilityType_Enum)3, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("PopOverClearComponent", (MethodType_Enum)0, (MethodVisibilityType_Enum)3, "PopOver_UC.ClearComponent", true)]
	[ControlDef("PopOverSection", (ControlType_Enum)0, (ControlVisibilityType_Enum)0, "PopOver_Section", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", (ControlType_Enum)0, (ControlVisibilityType_Enum)0, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverUserControlName", (ControlType_Enum)0, (ControlVisibilityType_Enum)0, "PopOver_UC", true)]
	[ControlDef("ModalWindow", (ControlType_Enum)0, (ControlVisibilityType_Enum)0, "K2BT_ModalWindow", true)]
	[ControlDef("PopOverWebComponent", (ControlType_Enum)0, (ControlVisibilityType_Enum)0, "PopOver_WC", true)]
	[ControlDef("ButtonConfirmNo", (ControlType_Enum)0, (ControlVisibilityType_Enum)0, "I_ButtonConfirmNo", true)]
	[ControlDef("ButtonConfirmYes", (ControlType_Enum)0, (ControlVisibilityType_Enum)0, "I_ButtonConfirmYes", true)]
	[ControlDef("Section_CondConf_Dialog", (ControlType_Enum)0, (ControlVisibilityType_Enum)0, "Section_CondConf_Dialog", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", (ControlType_Enum)0, (ControlVisibilityType_Enum)0, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Section_CondConf_DialogInner", (ControlType_Enum)0, (ControlVisibilityType_Enum)0, "Section_CondConf_Dialog_Inner", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IMethodsGenerator, IVariablesGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// Casts to LayoutObject and returns its Layout as object. The same failure rules hold for
		// every helper here: an argument of the wrong type throws InvalidCastException, while null
		// passes a reference cast and then throws NullReferenceException on the member access.
		// MethodImplOptions.NoInlining keeps each helper as its own call frame rather than letting
		// the JIT fold it into the caller.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetLayoutOf(object a)
		{
			return ((LayoutObject)a).Layout;
		}

		// string.Trim strips leading and trailing whitespace, so "  Refresh \n" becomes "Refresh"
		// and an all-whitespace string becomes "". A null argument throws NullReferenceException.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object TrimText(object a)
		{
			return ((string)a).Trim();
		}

		// Returns nothing; the grid node writes its event code into the StringBuilder passed as b,
		// so the caller reads the result from that same builder. c is passed through as a string.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AppendGridEventCodeFromLayoutOf(object a, object b, object c)
		{
			((BaseGridNode)a).AppendGridEventCodeFromLayout((StringBuilder)b, (string)c);
		}

		// Reads the Source of a MethodCode instance and returns it untyped.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetMethodSource(object a)
		{
			return ((MethodCode)a).Source;
		}

		// Both b and c must really be string[]; passing a List<string> fails the cast even with
		// the same contents. The call acts on the parser instance a, so GetParserText later reads
		// whatever DeleteBlocks left on that same instance.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void DeleteParserBlocks(object a, object b, object c)
		{
			((LanviRa.Utils.Helpers.BasicParser)a).DeleteBlocks((string[])b, (string[])c);
		}

		// Unlike most helpers this one calls no instance member. It forwards a region name to the
		// static ActionLayoutHelper method, and because casting null to string succeeds, a null
		// region reaches that method unchanged.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetSlotStartExpression(object a)
		{
			return ActionLayoutHelper.GetSlotStartExpressionForRegion((string)a);
		}

		// Returns the Text of a BasicParser, usually read after DeleteParserBlocks has run on the
		// same instance.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetParserText(object a)
		{
			return ((LanviRa.Utils.Helpers.BasicParser)a).Text;
		}

		// The string in b selects which standard method source the layout content node returns.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetStandardMethodSourceOf(object a, object b)
		{
			return ((LayoutContentNode)a).GetStandardMethodSource((string)b);
		}

		// Returns the DynamicLayout of a LayoutContentNode as object.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetDynamicLayoutOf(object a)
		{
			return ((LayoutContentNode)a).DynamicLayout;
		}

		// The name is resolved against the KBModel given in b, so both arguments are required and
		// must match their cast types.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetReferenceName(object a, object b)
		{
			return ((KBObjectReference)a).GetName((KBModel)b);
		}

		// Returns bool directly rather than object, so the caller needs no cast on the result.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool ShouldGridGenerateRowsPerPage(object a)
		{
			return ((BaseGridNode)a).ShouldGenerateRowsPerPage();
		}

		// Returns the grid's page value as an int, with no boxing back to object.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetGridPageValue(object a)
		{
			return ((BaseGridNode)a).GetPageValue();
		}

		// string.Concat treats null parts as empty, so ("a", null, "b", "c") gives "abc". A boxed
		// int or any other non-string argument throws InvalidCastException instead of being
		// formatted.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object ConcatFour(object a, object b, object c, object d)
		{
			return string.Concat((string)a, (string)b, (string)c, (string)d);
		}

		// Forwards to AppendLineSeparatorInitializtionCode, which writes into the StringBuilder b.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AppendLineSeparatorInitialization(object a, object b)
		{
			((LineSeparatorNode)a).AppendLineSeparatorInitializtionCode((StringBuilder)b);
		}

		// Returns the BasedOnSDT value of an AttributesNode.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetBasedOnSDT(object a)
		{
			return ((AttributesNode)a).BasedOnSDT;
		}

		// Returns the BasedOnSDTLevel value, read from the same kind of node as GetBasedOnSDT.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetBasedOnSDTLevel(object a)
		{
			return ((AttributesNode)a).BasedOnSDTLevel;
		}

		// Predicate that reports whether the grid node is a nested SDT grid.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool IsGridNestedSDTGrid(object a)
		{
			return ((BaseGridNode)a).IsNestedSDTGrid();
		}

		// Predicate wrapping ShouldGeneratePreviousValueFiltersInGlobalRefresh on the grid node.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool ShouldGridGeneratePreviousValueFilters(object a)
		{
			return ((BaseGridNode)a).ShouldGeneratePreviousValueFiltersInGlobalRefresh();
		}

		// Appends the grid's previous-value filter refresh code into the StringBuilder b.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AppendGridRefreshPreviousValueFilters(object a, object b)
		{
			((BaseGridNode)a).GridRefreshPreviousValueFilters((StringBuilder)b);
		}

		// Predicate that reports whether the grid should produce a filter summary.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool ShouldGridGenerateFilterSummary(object a)
		{
			return ((BaseGridNode)a).ShouldGenerateFilterSummary();
		}

		// Predicate that reports whether the grid should produce the new check-all code.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool ShouldGridGenerateNewCheckAll(object a)
		{
			return ((BaseGridNode)a).ShouldGenerateNewCheckAll();
		}

		// Reads the PersistSelectedRows property rather than calling a method.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool GridPersistsSelectedRows(object a)
		{
			return ((BaseGridNode)a).PersistSelectedRows;
		}

		// Writes into b through UpdateGridRefreshVariablesWhenNoPersistence on the grid node.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void UpdateGridRefreshVariables(object a, object b)
		{
			((BaseGridNode)a).UpdateGridRefreshVariablesWhenNoPersistence((StringBuilder)b);
		}

		// Predicate that reports whether the grid should produce a no-results-found block.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool ShouldGridGenerateNoResultsFoundBlock(object a)
		{
			return ((BaseGridNode)a).ShouldGenerateNoResultsFoundBlock();
		}

		// Reads InternalId from a MethodDefAttribute, the same attribute type applied to this
		// class above.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetMethodInternalId(object a)
		{
			return ((MethodDefAttribute)a).InternalId;
		}

		// Appends the wizard's start code into the StringBuilder b.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AppendWizardStartCode(object a, object b)
		{
			((WizardMainNode)a).AppendStartCode((StringBuilder)b);
		}

		// Returns the single element that the BaseDesignerNode selects for the string in b, as
		// object.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object SelectSingleElementOf(object a, object b)
		{
			return ((BaseDesignerNode)a).SelectSingleElement((string)b);
		}

		// Returns the SDTStructure of an SDT. This helper, GetStructureRoot and GetLeafItemName
		// chain only when each returned object has the type the next helper casts to.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetSDTStructure(object a)
		{
			return ((SDT)a).SDTStructure;
		}

		// Casts to SDTStructurePart and returns its Root as object.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetStructureRoot(object a)
		{
			return ((SDTStructurePart)a).Root;
		}

		// The cast targets the closed type LeafItem<SDTLevelEntity>, so a LeafItem with any other
		// type argument throws InvalidCastException.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetLeafItemName(object a)
		{
			return ((LeafItem<SDTLevelEntity>)a).Name;
		}

		// Casts to the IPopOverGenerator interface, which WebFormNode itself implements, so an
		// instance of this class is valid input.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GeneratePopOverActivate(object a)
		{
			return PopOverHelper.GeneratePopOverActivateComponent((IPopOverGenerator)a);
		}

		// Same interface cast as GeneratePopOverActivate, forwarding instead to the
		// clear-component generator.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GeneratePopOverClear(object a)
		{
			return PopOverHelper.GeneratePopOverClearComponent((IPopOverGenerator)a);
		}

		// Casts to exactly VariableNode, so callers pick this helper or the SDTVariableNode
		// version by the node's concrete type. Code is appended into b.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AppendVariableModalCancelledCode(object a, object b)
		{
			((VariableNode)a).AppendModalCancelledCode((StringBuilder)b);
		}

		// SDTVariableNode counterpart of the modal-cancelled helper above, also appending into b.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AppendSDTVariableModalCancelledCode(object a, object b)
		{
			((SDTVariableNode)a).AppendModalCancelledCode((StringBuilder)b);
		}

		// Appends a VariableNode's modal-confirmed code into the StringBuilder b.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AppendVariableModalConfirmedCode(object a, object b)
		{
			((VariableNode)a).AppendModalConfirmedCode((StringBuilder)b);
		}

		// SDTVariableNode counterpart of the modal-confirmed helper, writing into the same kind of
		// builder.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AppendSDTVariableModalConfirmedCode(object a, object b)
		{
			((SDTVariableNode)a).AppendModalConfirmedCode((StringBuilder)b);
		}
	}
}
