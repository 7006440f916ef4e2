/*
 * Declares the designer root node for a web form and, through class attributes, the controls,
 * variables and methods it registers, each with the name it generates. The class body is a set of
 * internal static helpers. Each takes untyped object arguments, casts them to a concrete node,
 * builder, model or settings type, and forwards to exactly one member of that type. The helpers
 * share no state and need no call order. Their only fixed rule is the argument type: a mismatch
 * throws InvalidCastException at the cast, before the target member runs.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Entities;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Architecture.Common.Services;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region Add Controls

	// Every ControlDef here registers a hidden button-type control under a generated name. For
	// example, "ModalWindow" maps to K2BT_ModalWindow and "PopOverUserControlName" to PopOver_UC.
	// The #region directives between the attributes only group them in the editor; all attributes
	// apply to WebFormNode alike. Some names repeat across regions, such as Hints, Popovers and
	// Wizards. VariableDef entries with a single argument, like "Session" or "Guid", take the
	// attribute's other values from its defaults. MethodDef entries passing
	// default(MethodVisibilityType_Enum) use the enum's zero member. The three filter variables
	// carry an {InternalName} token in their names, unlike the rest.
	[ControlDef ("ModalWebComponent", ControlType_Enum.Button, ControlVisibilityType_Enum.Hidden, "K2BT_ModalWindowComponent", true)]
	[ControlDef ("ModalWindow", ControlType_Enum.Button, ControlVisibilityType_Enum.Hidden, "K2BT_ModalWindow", true)]
	[ControlDef ("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Button, ControlVisibilityType_Enum.Hidden, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef ("ContextHelpUserControl", ControlType_Enum.Button, ControlVisibilityType_Enum.Hidden, "ContextHelpUserControl", true)]
	[ControlDef ("LineSeparatorUserControl", ControlType_Enum.Button, ControlVisibilityType_Enum.Hidden, "LineSeparatorUserControl", true)]
	[ControlDef ("PopOverWebComponent", ControlType_Enum.Button, ControlVisibilityType_Enum.Hidden, "PopOver_WC", true)]
	[ControlDef ("PopOverUserControlName", ControlType_Enum.Button, ControlVisibilityType_Enum.Hidden, "PopOver_UC", true)]
	[ControlDef ("PopOverSection", ControlType_Enum.Button, ControlVisibilityType_Enum.Hidden, "PopOver_Section", true)]

	#endregion

	#region Add VARIABLES

	[VariableDef ("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
	[VariableDef ("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
	[VariableDef ("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef ("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
	[VariableDef ("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef ("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]

	[VariableDef ("ModalWindowOrigin", VariableVisibilityType_Enum.Private, "ModalWindowOrigin", true)]
	[MethodDef ("Start", MethodType_Enum.Action, MethodVisibilityType_Enum.Private, "Start", false)]
	[VariableDef ("ModalEventProgramName", VariableVisibilityType_Enum.Private, "ModalEventProgramName", true)]
	[VariableDef ("ModalEventReturnValues", VariableVisibilityType_Enum.Private, "ModalEventReturnValues", true)]
	[MethodDef ("StartPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
	[MethodDef ("OpenPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
	[MethodDef ("Refresh", MethodType_Enum.Action, MethodVisibilityType_Enum.Private, "Refresh", false)]

	#endregion

	[NodeDefinition("WebForm", false, "WebPanel", InternalNameVisible = false, CaptionProperties = "Title")]

	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Action, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalConfirmed", true)]
	#region Popovers

	[MethodDef("PopOverClearComponent", MethodType_Enum.Action, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Action, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]

	#endregion

	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Button, ControlVisibilityType_Enum.Hidden, "K2BT_ConfirmDialog", true)]
	#region Modals

	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Action, MethodVisibilityType_Enum.Private, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Action, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalCancelled", true)]
	#endregion

	[MethodDef("UserWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Action, default(MethodVisibilityType_Enum), "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Action, default(MethodVisibilityType_Enum), "K2BT_ConfirmDialog.OnOKClicked", true)]

	#region Timer

	[MethodDef("RefreshPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]

	#endregion

	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Action, default(MethodVisibilityType_Enum), "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Action, default(MethodVisibilityType_Enum), "'ConfirmYes'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Action, default(MethodVisibilityType_Enum), "'ConfirmNo'", true)]
	#region Transaction Context
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
	#endregion
	#region Grid
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
	#endregion
	[VariableDef("OutFile")]
	#region Session
	[VariableDef("Session")]
	#endregion
	[VariableDef("Guid")]
	#region Message
	[VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
	#endregion
	#region Window
	[VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
	#endregion
	#region Dates
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
	#endregion
	#region Polymorphic Grids
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView", true)]
	#endregion
	#region Async
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
	#endregion
	#region Hints
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
	#endregion
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
	#region Wizards
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
	#endregion
	[VariableDef("HttpRequest")]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
	#region Activity Log
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
	#endregion
	#region Dynamic Parameters
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
	#endregion
	#region Hints
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
	#endregion
	#region Paging
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
	#endregion
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
	#region Separator Collection
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
	#endregion
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
	#region Messages
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
	#endregion
	#region Popovers
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
	#endregion
	#region ContextHelp
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
	#endregion
	#region Wizards
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
	#endregion
	#region Popovers
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
	#endregion
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Private, "GridConfiguration", true)]
	public class WebFormNode : BaseDesignerRootNode, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IVariablesGenerator, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, Jalnora.SELDAZO.Common.IForm
	{
		// The variable must be a VariableNode and the builder a StringBuilder. The node writes
		// into that same builder and nothing is returned, so the caller keeps using its own
		// builder reference afterwards.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AppendVariableInitializationCode(object variable, object builder)
		{
			((VariableNode)variable).AppendInitializationCode((StringBuilder)builder);
		}
		// This is the SDT counterpart of AppendVariableInitializationCode. The cast only succeeds
		// for an SDTVariableNode or a type derived from it, so callers must choose between the two
		// helpers by node type.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AppendSDTVariableInitializationCode(object variable, object builder)
		{
			((SDTVariableNode)variable).AppendInitializationCode((StringBuilder)builder);
		}
		// Works on any BaseGridNode, whereas GridShouldGenerateGridConfiguration accepts only a
		// GridNode.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool GridShouldGeneratePaging(object grid)
		{
			// Returns the bool directly, so the caller can branch without unboxing.
			return ((BaseGridNode)grid).ShouldGeneratePaging();
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool GridShouldDisplayPageCount(object grid)
		{
			// The decision belongs entirely to the grid node; this wrapper adds no condition of
			// its own.
			return ((BaseGridNode)grid).ShouldDisplayPageCount();
		}
		// Writes a formatted string into the builder and returns that same builder as object,
		// allowing further appends after a cast back to StringBuilder.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object AppendFormatted(object builder, object format, object argument)
		{
			// Only placeholder {0} is valid, because a single argument is passed. For example,
			// format "Grid{0}" with argument "Orders" appends "GridOrders", while a format
			// containing {1} throws FormatException. A null format throws ArgumentNullException.
			return ((StringBuilder)builder).AppendFormat((string)format, argument);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object NodeGetParent(object node)
		{
			// Returns the node's Parent typed as object; callers cast it back to the node type
			// they expect.
			return ((BaseDesignerNode)node).Parent;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool GridShouldGenerateGridConfiguration(object grid)
		{
			// Narrower than the other grid helpers: the argument must be a GridNode, not just a
			// BaseGridNode.
			return ((GridNode)grid).ShouldGenerateGridConfiguration();
		}
		// Converts a designer id into the generated variable name. It belongs with the
		// control-name and event-name lookups below, which follow the same pattern.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object NodeGetVariableNameFromId(object node, object id)
		{
			// A null id reaches GetVariableNameFromId as a null string, because casting null to
			// string succeeds. A non-string id throws InvalidCastException instead.
			return ((BaseDesignerNode)node).GetVariableNameFromId((string)id);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object NodeGetControlNameFromId(object node, object id)
		{
			// Identical to NodeGetControlName: both call GetControlNameFromId, so the same node
			// and id give the same result through either helper.
			return ((BaseDesignerNode)node).GetControlNameFromId((string)id);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool ActionGroupIsInitializedInLoadEvent(object actionGroup)
		{
			// The action group itself decides whether it is initialized in the Load event; the
			// result is passed through unchanged.
			return ((ActionGroupNode)actionGroup).IsInitializedInLoadEvent();
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object AppendText(object builder, object text)
		{
			// Appending a null string adds nothing. The same builder is still returned.
			return ((StringBuilder)builder).Append((string)text);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool ActionNeedsSetRowPositionSubroutine(object action)
		{
			// Reads the NeedSetRowPositionSubrutine property, whose name stands as declared on
			// BaseStandaloneAction.
			return ((BaseStandaloneAction)action).NeedSetRowPositionSubrutine;
		}
		// This helper and the three getters after it read an action's activity-log class, value,
		// default items and items. Those are the first four inputs that LogActionAccess expects.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object ActionGetActivityLogClass(object action)
		{
			return ((BaseStandaloneAction)action).ActivityLogClass;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static ActivityLogValue ActionGetActivityLogValue(object action)
		{
			// ActivityLogValue and ActivityLogDefaultItems come back in their own types rather
			// than as object, matching the typed parameters of LogActionAccess and
			// LogObjectAccess.
			return ((BaseStandaloneAction)action).ActivityLogValue;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static ActivityLogDefaultItems ActionGetActivityLogDefaultItems(object action)
		{
			return ((BaseStandaloneAction)action).ActivityLogDefaultItems;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object ActionGetActivityLogItems(object action)
		{
			// The items come back as object and are cast to ActivityLogItemsCollection again
			// inside the logging helpers.
			return ((BaseStandaloneAction)action).ActivityLogItems;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object NodeGetInternalName(object node)
		{
			// InternalName is also available for use as the actionName argument of
			// LogActionAccess.
			return ((BaseDesignerNode)node).InternalName;
		}
		// Supplies the empty GridKey for LogActionAccess calls where no grid key is used.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetEmptyGridKey()
		{
			return ActivityLog.GridKey.Empty;
		}
		// Logs access to a single action, whereas LogObjectAccess logs access to a whole KB
		// object. Arguments are cast in order: class to string, items to
		// ActivityLogItemsCollection, actionName to string, gridKey to ActivityLog.GridKey, and
		// builder to StringBuilder.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void LogActionAccess(object activityLogClass, ActivityLogValue value, ActivityLogDefaultItems defaultItems, object items, object actionName, object gridKey, object builder)
		{
			// The gridKey must be an ActivityLog.GridKey, such as the one GetEmptyGridKey returns.
			// Any other object fails the cast.
			ActivityLog.LogActionAccess((string)activityLogClass, value, defaultItems, (ActivityLogItemsCollection)items, (string)actionName, (ActivityLog.GridKey)gridKey, (StringBuilder)builder);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object NodeGetEventNameFromId(object node, object id)
		{
			// Completes the id lookups: this one returns the event name generated for the id.
			return ((BaseDesignerNode)node).GetEventNameFromId((string)id);
		}
		// The grid writes its refresh-action code into the caller's builder; nothing is returned.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void GridUpdateRefreshActions(object grid, object builder)
		{
			((BaseGridNode)grid).UpdateGridRefreshActions((StringBuilder)builder);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object FieldDefinitionGetName(object field)
		{
			// Returns only the field's Name, typed as object.
			return ((FieldDefinition)field).Name;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object AppendValue(object builder, object value)
		{
			// Uses Append(object), which appends the value's ToString() result. A boxed int 3
			// appends "3", and a null value appends nothing.
			return ((StringBuilder)builder).Append(value);
		}
		// This helper and the next two each let the grid write one piece of its own code into the
		// shared builder. Callers decide the order in which the pieces appear.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void GridAppendAddContainerStaticClassesForRuntime(object grid, object builder)
		{
			((BaseGridNode)grid).AppendAddGridContainerStaticClassesForRuntime((StringBuilder)builder);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void GridSetClassesToContainer(object grid, object builder)
		{
			((BaseGridNode)grid).SetClassesToGridContainer((StringBuilder)builder);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void GridAppendSaveGridStateInvocation(object grid, object builder)
		{
			((BaseGridNode)grid).AppendSaveGridStateInvokation((StringBuilder)builder);
		}
		// Returns whatever GetFiltersNode yields, typed as object.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GridGetFiltersNode(object grid)
		{
			return ((BaseGridNode)grid).GetFiltersNode();
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GridGetBaseTrnObject(object grid)
		{
			// Exposes the grid's BaseTrnObject untyped, for callers that pass it on.
			return ((BaseGridNode)grid).BaseTrnObject;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object NodeGetModel(object node)
		{
			// The returned Model can serve as the model argument of RequiresSetOptionsCode and
			// SetOptionsCode.
			return ((BaseDesignerNode)node).Model;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetThemePropertyInstance()
		{
			// Both this helper and GetMasterPageObjectPropertyInstance return a shared Instance
			// property rather than creating a new object.
			return ThemeProperty.Instance;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetMasterPageObjectPropertyInstance()
		{
			return MasterPageObjectProperty.Instance;
		}
		// Arguments are cast in a fixed order: KBModel, then KBObjectReference, then
		// WebPanelReference. Passing them in any other order fails at the first cast that
		// mismatches.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool RequiresSetOptionsCode(object model, object objectReference, object webPanelReference)
		{
			// The answer comes from DesignSystemManagement; this helper only unwraps the three
			// arguments.
			return DesignSystemManagement.RequiresSetOptionsCode((KBModel)model, (KBObjectReference)objectReference, (WebPanelReference)webPanelReference);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetOptionsCode(object builder, object model)
		{
			// Writes the options code into the builder for the given model. Callers use
			// RequiresSetOptionsCode first to decide whether this is needed.
			DesignSystemManagement.SetOptionsCode((StringBuilder)builder, (KBModel)model);
		}
		// WebFormNode implements IPopOverGenerator, so passing a WebFormNode instance passes the
		// cast.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool ShouldGeneratePopOverControls(object generator)
		{
			return PopOverHelper.ShouldGeneratePopOverControls((IPopOverGenerator)generator);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void LogObjectAccess(object activityLogClass, ActivityLogValue value, ActivityLogDefaultItems defaultItems, object items, object kbObject, object builder)
		{
			// Unlike LogActionAccess, this takes no action name or grid key; the KBObject itself
			// identifies what is logged.
			ActivityLog.LogObjectAccess((string)activityLogClass, value, defaultItems, (ActivityLogItemsCollection)items, (KBObject)kbObject, (StringBuilder)builder);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AppendCloseModalCode(object builder, object first, object second)
		{
			// The two strings are forwarded in the order given, as ModalWindowHelper's second and
			// third parameters.
			ModalWindowHelper.AppendCloseModalCode((StringBuilder)builder, (string)first, (string)second);
		}
		// Adds the grid's Start-event code to the builder.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void GridAppendStartEventCode(object grid, object builder)
		{
			((BaseGridNode)grid).AppendGridStartEventCode((StringBuilder)builder);
		}
		// This and the next helper split a collection view's initialization between the Start
		// event and the Refresh event. Each writes only its own event's part.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void CollectionViewAppendInitializationCodeStartEvent(object collectionView, object builder)
		{
			((CollectionViewNode)collectionView).AppendInitializationCodeStartEvent((StringBuilder)builder);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void CollectionViewAppendInitializationCodeRefreshEvent(object collectionView, object builder)
		{
			((CollectionViewNode)collectionView).AppendInitializationCodeRefreshEvent((StringBuilder)builder);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object NodeGetControlName(object node, object id)
		{
			// Same call as NodeGetControlNameFromId.
			return ((BaseDesignerNode)node).GetControlNameFromId((string)id);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool GridShouldGenerateGridSettings(object grid)
		{
			// Returns the BaseGridNode's own decision on whether grid settings are generated.
			return ((BaseGridNode)grid).ShouldGenerateGridSettings();
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object SettingsGetGridSettingsExpandSymbol(object settings)
		{
			// The settings object must be a WebPanelDesignerSettings. The expand symbol is
			// returned typed as object.
			return ((WebPanelDesignerSettings)settings).GridSettingsExpandSymbol;
		}
	}
}
