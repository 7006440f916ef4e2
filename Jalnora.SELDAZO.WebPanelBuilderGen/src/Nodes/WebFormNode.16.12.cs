/*
 * Declares the WebFormNode designer node. Its class attributes register the internal variables,
 * controls and GX or event methods of the web form, and its body is a set of static internal
 * helpers. Each helper takes untyped object arguments, casts them to a concrete designer, grid,
 * layout, parser or StringBuilder type, and forwards exactly one call or property read, returning
 * the result as object, bool or an enum. No helper keeps state, so call order matters only through
 * the objects passed in, such as a StringBuilder that several append helpers write into in turn.
 * Every helper is marked NoInlining, and a wrong argument type surfaces as InvalidCastException at
 * the cast.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics.CodeAnalysis;
	using System.Linq;
	using System.Runtime.CompilerServices;
	using System.Text;

	using LanviRa.Resources;

	using Jalnora.Architecture.UI.Framework.SolutionsExplorer;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.ObjectDesigner.Commands;
	using Jalnora.SELDAZO.ObjectDesigner.XPaths;
	using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.Common.CodeParseHelper;
	using Jalnora.SELDAZO.ObjectDesigner;
	using Jalnora.Common.Helpers.Structure;
	using Jalnora.Genexus.Common.Types;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.Common.Helpers;
    using Jalnora.Common;
    using Jalnora.SELDAZO.Common.Helpers;
    using Jalnora.SELDAZO.Common.Helpers.PopOver;
    using LanviRa.Utils;
    using LanviRa.Utils.Generator;
    using Jalnora.Common.Properties;
    using Jalnora.Udm.Framework;
    using System.Web;
    using Jalnora.Common.Collections;

	// The attributes register the node as "WebForm" with a WebPanel icon and Title as its caption,
	// then declare each variable, control and method by an id (the first argument) and a generated
	// name. Three variable names embed an {InternalName} token. ActivityLogProperties and
	// ActivityLogProperty use the one-argument form, with no visibility or name. Event names are
	// quoted, such as 'U_StartPage', whereas PopOver_UC.ClearComponent and
	// GlobalEvents.SELDAZO_WizardConfirm are dotted member names.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof (Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Internal, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Internal, "GridStateKey", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Internal, "TrnContext", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.Internal, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Internal, "Message", false)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Internal, "WizardData", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Internal, "WizardStepCompleted", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Internal, "ServerNowVariable", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Internal, "GridStateFilterValue", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Internal, "ServerDateVariable", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Internal, "ConfirmMessage", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Internal, "ControlsListItem", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Internal, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Internal, "LineSeparatorControlsListItem", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Internal, "GridColumn", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Internal, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Internal, "GridColumnSelectedByDefault", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Internal, "AttributeName", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Internal, "ColumnTitle", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Internal, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Internal, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Internal, "ConfirmationRequired", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Internal, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Internal, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Internal, "WizardItemInCollection", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Internal, "PopOverControls", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Internal, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Internal, "CurrentColumn", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Internal, "FoundColumn", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Internal, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Internal, "PopOverSelectedUrl", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "TableConditionalConfirm", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "I_ButtonConfirmNo", true)]
	[MethodDef("Start", MethodType_Enum.GX, MethodVisibilityType_Enum.Private, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.GX, MethodVisibilityType_Enum.Private, "Refresh", false)]
	[MethodDef("StartPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'U_StartPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'U_OpenPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'U_RefreshPage'", false)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'U_WizardConfirm'", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.GX, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.GX, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.GX, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.GX, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.GX, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
	public class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
        #region Node helpers

        // Casts node to BaseDesignerNode and variableId to string, then lets GetVariableNameFromId
        // map the id to the variable's name. A node that is not a BaseDesignerNode throws
        // InvalidCastException, and a null node throws NullReferenceException. A null id passes
        // the string cast as null and is handed on unchanged.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetNodeVariableName(object node, object variableId)
        {
            return ((BaseDesignerNode)node).GetVariableNameFromId((string)variableId);
        }

        // Makes the same GetVariableNameFromId call as GetNodeVariableName, so both helpers give
        // the same result for the same node and id.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetNodeVariableNameById(object node, object variableId)
        {
            return ((BaseDesignerNode)node).GetVariableNameFromId((string)variableId);
        }

        // Resolves an event id to its name through GetEventNameFromId. The result comes back as
        // object, so callers cast it to the type they need.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetNodeEventName(object node, object eventId)
        {
            return ((BaseDesignerNode)node).GetEventNameFromId((string)eventId);
        }

        // Makes the same GetEventNameFromId call as GetNodeEventName, so the two are
        // interchangeable.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetNodeEventNameById(object node, object eventId)
        {
            return ((BaseDesignerNode)node).GetEventNameFromId((string)eventId);
        }

        // Control ids go through GetControlNameFromId, with the same cast rules as the
        // variable-name helper.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetNodeControlName(object node, object controlId)
        {
            return ((BaseDesignerNode)node).GetControlNameFromId((string)controlId);
        }

        // Returns the node's Children collection untyped. Pass this value, not a node, to
        // GetNodeChildrenCount.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetNodeChildren(object node)
        {
            return ((BaseDesignerNode)node).Children;
        }

        // Takes the collection, not the node. The argument must be a
        // BaseCollection<BaseDesignerNode> or the cast throws InvalidCastException, so the value
        // from GetNodeChildren works here only if Children is of that type.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetNodeChildrenCount(object children)
        {
            return ((BaseCollection<BaseDesignerNode>)children).Count;
        }

        // Reads Parent untyped, so a caller can walk up the tree by feeding the result back in as
        // the next node.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetNodeParent(object node)
        {
            return ((BaseDesignerNode)node).Parent;
        }

        #endregion

        #region Text helpers

        // AppendFormat substitutes arg for {0} in format and returns the same StringBuilder, so
        // calls can be chained. A placeholder beyond {0}, such as {1}, throws FormatException
        // because only one argument is supplied. For example, format "&{0} = ''" with arg
        // "Message" appends "&Message = ''".
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object AppendFormatted(object sb, object format, object arg)
        {
            return ((StringBuilder)sb).AppendFormat((string)format, arg);
        }

        // This is the two-argument form: format "{0}.{1}" with "Grid" and "Refresh" appends
        // "Grid.Refresh". A placeholder of {2} or higher throws FormatException.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object AppendFormattedPair(object sb, object format, object arg0, object arg1)
        {
            return ((StringBuilder)sb).AppendFormat((string)format, arg0, arg1);
        }

        // Appends only Environment.NewLine, which ends the current generated line.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object AppendEmptyLine(object sb)
        {
            return ((StringBuilder)sb).AppendLine();
        }

        // Uses the object overload of Append, which writes value.ToString(). A null value appends
        // nothing, and the builder is returned as is.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object AppendValue(object sb, object value)
        {
            return ((StringBuilder)sb).Append(value);
        }

        // string.Concat treats a null operand as empty, so ("Grid", null) yields "Grid" and two
        // nulls yield an empty string. An argument that is not a string throws
        // InvalidCastException.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ConcatStrings(object first, object second)
        {
            return string.Concat((string)first, (string)second);
        }

        // Trim removes leading and trailing white space, so "  Start \r\n" becomes "Start". A null
        // text throws NullReferenceException.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object TrimString(object text)
        {
            return ((string)text).Trim();
        }

        #endregion

        #region Enumeration helpers

        // Advances a non-generic IEnumerator. A result of false means the sequence is exhausted
        // and Current must not be read.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool MoveNextItem(object enumerator)
        {
            return ((System.Collections.IEnumerator)enumerator).MoveNext();
        }

        // A null argument casts to null and then throws NullReferenceException at Dispose, so
        // callers must guard against null themselves.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void DisposeObject(object disposable)
        {
            ((IDisposable)disposable).Dispose();
        }

        #endregion

        #region Grid helpers

        // Reads GridType. Every grid helper in this region casts to BaseGridNode except
        // GridAllowsRuntimeColumnSelection.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static BaseGridNode.GridType_Enum GetGridType(object grid)
        {
            return ((BaseGridNode)grid).GridType;
        }

        // Returns the grid's own GenerateStandardActionsSubroutine decision unchanged.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool GridGeneratesStandardActionsSubroutine(object grid)
        {
            return ((BaseGridNode)grid).GenerateStandardActionsSubroutine();
        }

        // Forwards to ShouldGenerateNewRowSelection. This is a separate check from
        // GridShouldIncludeRowSelection, and the two may differ for the same grid.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool GridShouldGenerateNewRowSelection(object grid)
        {
            return ((BaseGridNode)grid).ShouldGenerateNewRowSelection();
        }

        // Returns the grid's IWebFormActionsContainer untyped, so callers must cast it before use.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetGridActionsContainer(object grid)
        {
            return ((BaseGridNode)grid).IWebFormActionsContainer;
        }

        // Forwards to ShouldIncludeRowSelection on the same BaseGridNode cast.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool GridShouldIncludeRowSelection(object grid)
        {
            return ((BaseGridNode)grid).ShouldIncludeRowSelection();
        }

        // Returns the grid's ShouldGeneratePaging answer, unchanged.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool GridShouldGeneratePaging(object grid)
        {
            return ((BaseGridNode)grid).ShouldGeneratePaging();
        }

        // Forwards to ShouldDisplayPageCount, which is queried separately from the paging check
        // above.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool GridShouldDisplayPageCount(object grid)
        {
            return ((BaseGridNode)grid).ShouldDisplayPageCount();
        }

        // Unlike the other grid helpers, this casts to GridNode. An object the others accept as
        // BaseGridNode throws InvalidCastException here unless it is also a GridNode.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool GridAllowsRuntimeColumnSelection(object grid)
        {
            return ((GridNode)grid).AllowRuntimeColumnSelection;
        }

        // Returns nothing: the grid writes its refresh-action code into the supplied
        // StringBuilder, so the caller sees the output only through that builder.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void UpdateGridRefreshActionsCode(object grid, object sb)
        {
            ((BaseGridNode)grid).UpdateGridRefreshActions((StringBuilder)sb);
        }

        // Follows the same pattern: the grid's save-state invocation text is produced into sb, and
        // nothing is returned.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AppendGridSaveStateInvocation(object grid, object sb)
        {
            ((BaseGridNode)grid).AppendSaveGridStateInvokation((StringBuilder)sb);
        }

        // The grid's start-event code goes into sb. A builder that is not a StringBuilder fails
        // the cast before the grid is called.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AppendGridStartEvent(object grid, object sb)
        {
            ((BaseGridNode)grid).AppendGridStartEventCode((StringBuilder)sb);
        }

        // Passes the source text as a string to GetMappedSourceFromLayout and returns the mapped
        // text untyped.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetGridMappedSourceFromLayout(object grid, object source)
        {
            return ((BaseGridNode)grid).GetMappedSourceFromLayout((string)source);
        }

        // Returns the grid's layout object untyped. GetLayoutName and LayoutSupportsGenericFilters
        // accept it only if it is a LayoutObject.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetGridLayoutObject(object grid)
        {
            return ((BaseGridNode)grid).GetLayoutObject();
        }

        #endregion

        #region Initialization helpers

        // The five Append...Initialization helpers each cast to a different node type before
        // calling that type's AppendInitializationCode. The caller must pick the helper that
        // matches the node's runtime type, since a mismatch throws InvalidCastException.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AppendMultipleSelectionInitialization(object node, object sb)
        {
            ((MultipleSelectionNode)node).AppendInitializationCode((StringBuilder)sb);
        }

        // Requires an AttributeNode; writes its initialization code into sb.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AppendAttributeInitialization(object node, object sb)
        {
            ((AttributeNode)node).AppendInitializationCode((StringBuilder)sb);
        }

        // Requires a VariableNode; writes its initialization code into sb.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AppendVariableInitialization(object node, object sb)
        {
            ((VariableNode)node).AppendInitializationCode((StringBuilder)sb);
        }

        // Requires an SDTVariableNode, which is a separate cast from the VariableNode helper
        // above.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AppendSDTVariableInitialization(object node, object sb)
        {
            ((SDTVariableNode)node).AppendInitializationCode((StringBuilder)sb);
        }

        // Requires an AttributesNode, not a single AttributeNode.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AppendAttributesInitialization(object node, object sb)
        {
            ((AttributesNode)node).AppendInitializationCode((StringBuilder)sb);
        }

        // Casts to ComboNode and returns its IsInitializedInLoadEvent answer.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsComboInitializedInLoadEvent(object combo)
        {
            return ((ComboNode)combo).IsInitializedInLoadEvent();
        }

        // Reads NeedSetRowPositionSubrutine from a BaseStandaloneAction; the property name is used
        // exactly as it is spelled.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool NeedsSetRowPositionSubroutine(object action)
        {
            return ((BaseStandaloneAction)action).NeedSetRowPositionSubrutine;
        }

        #endregion

        #region PopOver and activity log helpers

        // The argument must implement IPopOverGenerator, which WebFormNode itself does, so a form
        // node can be passed directly.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool NeedsPopOverControls(object generator)
        {
            return PopOverHelper.ShouldGeneratePopOverControls((IPopOverGenerator)generator);
        }

        // Passes the bool flag through unchanged to AppendPopOverPlainCode, together with the
        // builder and generator.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AppendPlainPopOverCode(object sb, object generator, bool value)
        {
            PopOverHelper.AppendPopOverPlainCode((StringBuilder)sb, (IPopOverGenerator)generator, value);
        }

        // value and defaultItems arrive already typed. Only name, items, kbObject and sb are cast,
        // to string, ActivityLogItemsCollection, KBObject and StringBuilder respectively, before
        // LogObjectAccess runs.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void LogActivityObjectAccess(object name, LanviRa.Utils.ActivityLogValue value, LanviRa.Utils.ActivityLogDefaultItems defaultItems, object items, object kbObject, object sb)
        {
            LanviRa.Utils.ActivityLog.LogObjectAccess((string)name, value, defaultItems, (LanviRa.Utils.ActivityLogItemsCollection)items, (Jalnora.Architecture.Common.Objects.KBObject)kbObject, (StringBuilder)sb);
        }

        #endregion

        #region Layout and filter helpers

        // Reads the Layout property of a LayoutObject and returns it untyped.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetLayoutName(object layout)
        {
            return ((LayoutObject)layout).Layout;
        }

        // Returns SupportsGenericFilters from the same LayoutObject cast.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool LayoutSupportsGenericFilters(object layout)
        {
            return ((LayoutObject)layout).SupportsGenericFilters;
        }

        // Casts to FiltersNode and asks whether any detailed filter is visible.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool FiltersHaveVisibleDetailedFilters(object filters)
        {
            return ((FiltersNode)filters).HasVisibleDetailedFilters();
        }

        // Returns the FilterLayoutEnum value directly rather than as an untyped object.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static FilterLayoutEnum GetFiltersNodeLayout(object filters)
        {
            return ((FiltersNode)filters).GetFiltersLayout();
        }

        // Extracts the named slot's content from source through
        // DynamicLayoutConditionalSlotHelper. Both arguments must be strings.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetConditionalSlotContent(object source, object slotName)
        {
            return DynamicLayoutConditionalSlotHelper.GetSlotContent((string)source, (string)slotName);
        }

        // Maps a region name to its slot name. It pairs with GetRegionSlotStartExpression for the
        // same region string.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetRegionSlotName(object region)
        {
            return Jalnora.SELDAZO.Common.BasicLayout.ActionLayoutHelper.GetSlotNameForRegion((string)region);
        }

        // Gives the slot start expression for a region through ActionLayoutHelper, using the same
        // region string as GetRegionSlotName.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetRegionSlotStartExpression(object region)
        {
            return Jalnora.SELDAZO.Common.BasicLayout.ActionLayoutHelper.GetSlotStartExpressionForRegion((string)region);
        }

        // Asks the LayoutContentNode for the source of the named standard method and returns it
        // untyped.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetLayoutStandardMethodSource(object layoutContent, object methodName)
        {
            return ((LayoutContentNode)layoutContent).GetStandardMethodSource((string)methodName);
        }

        #endregion

        #region Parser helpers

        // Both token lists must be real string[] arrays. An object[] holding strings still fails
        // the cast with InvalidCastException, even though each element is a string.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetParserBlocks(object parser, object startTokens, object endTokens)
        {
            return ((BasicParser)parser).GetBlocks((string[])startTokens, (string[])endTokens);
        }

        // Takes the same start and end token pair as GetParserBlocks, so one pair of arrays can
        // serve both to list and to remove blocks.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void DeleteParserBlocks(object parser, object startTokens, object endTokens)
        {
            ((BasicParser)parser).DeleteBlocks((string[])startTokens, (string[])endTokens);
        }

        // Returns the parser's current Text untyped.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetParserText(object parser)
        {
            return ((BasicParser)parser).Text;
        }

        // Reads Source from a MethodCode and returns it untyped.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetMethodCodeSource(object methodCode)
        {
            return ((MethodCode)methodCode).Source;
        }

        #endregion
    }
}
