/*
 * Exposes a set of internal static forwarders on the web form designer node: each takes its inputs
 * as object, casts them to the concrete designer, grid, layout, parser or helper types, and calls
 * one member or static helper on them. Most of them append generated event code into a
 * StringBuilder passed in as object, while the rest read a single value back, also typed as object
 * where the underlying member is. The forwarders share no state and need no call order among
 * themselves; every one is marked NoInlining, so the JIT keeps each as its own call and stack
 * frame. A wrong argument type fails at the cast with InvalidCastException.
 */
using System.Runtime.CompilerServices;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.BasicLayout;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Utils;
using LanviRa.Utils.Helpers;
using LanviRa.Utils.PropertiesDefinition;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The class-level attributes register the node as the WebForm root and declare the variables,
	// methods and controls it brings into the generated object, each with a visibility and a
	// generated name. Names such as MultipleFilterItem_{InternalName} carry a placeholder in
	// braces. User events are named in single quotes, while other events are qualified by a
	// control or by GlobalEvents.
	[NodeDefinitionAttribute("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDefAttribute("ActivityListItem", VariableVisibilityType_Enum.System, "ActivityListItem", true)]
	[VariableDefAttribute("ActivityList", VariableVisibilityType_Enum.System, "ActivityList", true)]
	[MethodDefAttribute("Refresh", MethodType_Enum.Predefined, MethodVisibilityType_Enum.Published, "Refresh", false)]
	[VariableDefAttribute("ActivityLogProperties")]
	[VariableDefAttribute("ActivityLogProperty")]
	[VariableDefAttribute("MultiRowCurrentIndex", VariableVisibilityType_Enum.System, "MultiRowCurrentIndex", true)]

	[VariableDefAttribute("MultipleFilterItem", VariableVisibilityType_Enum.Public, "MultipleFilterItem_{InternalName}", true)]
	[VariableDefAttribute("WizardData", VariableVisibilityType_Enum.Public, "WizardData", true)]
	[VariableDefAttribute("WizardMainSDT", VariableVisibilityType_Enum.Public, "WizardMainSDT", true)]

	[VariableDefAttribute("GridState", VariableVisibilityType_Enum.System, "GridState", true)]
	[VariableDefAttribute("GridStateFilterValue", VariableVisibilityType_Enum.Public, "GridStateFilterValue", true)]
	[VariableDefAttribute("GridStateKey", VariableVisibilityType_Enum.Public, "GridStateKey", true)]

	[VariableDefAttribute("ContextualHelpControlsList", VariableVisibilityType_Enum.System, "ControlsList", true)]
	[VariableDefAttribute("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Public, "ControlsListItem", true)]

	[MethodDefAttribute("UserWizardConfirm", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
	[VariableDefAttribute("PopOverControlsSDT", VariableVisibilityType_Enum.Public, "PopOverControls", true)]
	[VariableDefAttribute("PopOverControlsSDTItem", VariableVisibilityType_Enum.Public, "PopOverControlsItem", true)]

	[VariableDefAttribute("Session")]
	[VariableDefAttribute("Window", VariableVisibilityType_Enum.Public, "Window", false)]
	
	[VariableDefAttribute("TrnContext", VariableVisibilityType_Enum.Public, "TrnContext", false)]
	[VariableDefAttribute("TrnContextAtt", VariableVisibilityType_Enum.Public, "TrnContextAtt", false)]
	[VariableDefAttribute("Message", VariableVisibilityType_Enum.Public, "Message", false)]
	[VariableDefAttribute("HttpRequest", VariableVisibilityType_Enum.Public, "HttpRequest", false)]

	[VariableDefAttribute("InCollection", VariableVisibilityType_Enum.System, "InCollection", true)]
	[VariableDefAttribute("AttributeName", VariableVisibilityType_Enum.Public, "AttributeName", true)]
	[VariableDefAttribute("FoundColumn", VariableVisibilityType_Enum.Public, "FoundColumn", true)]
	[VariableDefAttribute("Guid")]
	[VariableDefAttribute("OutFile")]
	[VariableDefAttribute("WizardItemInCollection", VariableVisibilityType_Enum.Public, "WizardItemInCollection", true)]
	[VariableDefAttribute("WizardItemIndex", VariableVisibilityType_Enum.Public, "WizardItemIndex", true)]
	[MethodDefAttribute("GlobalWizardConfirm", MethodType_Enum.Predefined, MethodVisibilityType_Enum.Private, "GlobalEvents.K2B_WizardConfirm", true)]


	[VariableDefAttribute("SavedGridView", VariableVisibilityType_Enum.Public, "SavedGridView", true)]
	[VariableDefAttribute("CurrentColumn", VariableVisibilityType_Enum.Public, "CurrentColumn", true)]
	[VariableDefAttribute("GridColumn", VariableVisibilityType_Enum.Public, "GridColumn", true)]
	[VariableDefAttribute("ColumnTitle", VariableVisibilityType_Enum.Public, "ColumnTitle", true)]
	[VariableDefAttribute("SelectedByDefault", VariableVisibilityType_Enum.Public, "GridColumnSelectedByDefault", true)]
	[VariableDefAttribute("GridConfiguration", VariableVisibilityType_Enum.Public, "GridConfiguration", true)]
	[VariableDefAttribute("GridColumns", VariableVisibilityType_Enum.Public, "GridColumns", true)]

	[VariableDefAttribute("K2BFilterValuesSDT", VariableVisibilityType_Enum.Public, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDefAttribute("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Public, "K2BFilterValuesSDTItem_{InternalName}", true)]

	//Pop-over controls event generation
	[ControlDefAttribute("PopOverUserControlName", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "PopOver_UC", true)]
	[ControlDefAttribute("PopOverWebComponent", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "PopOver_WC", true)]
	[ControlDefAttribute("PopOverSection", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "PopOver_Section", true)]

	[VariableDefAttribute("StepCompleted", VariableVisibilityType_Enum.Public, "WizardStepCompleted", true)]
	[VariableDefAttribute("ServerDateVariable", VariableVisibilityType_Enum.Public, "ServerDateVariable", true)]
	[VariableDefAttribute("ServerNowVariable", VariableVisibilityType_Enum.Public, "ServerNowVariable", true)]
	[VariableDefAttribute("ModalEventProgramName", VariableVisibilityType_Enum.Public, "ModalEventProgramName", true)]
	[VariableDefAttribute("ModalWindowOrigin", VariableVisibilityType_Enum.Public, "ModalWindowOrigin", true)]
	[ControlDefAttribute("ModalWebComponent", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "K2BT_ModalWindowComponent", true)]
	[ControlDefAttribute("ModalWindow", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "K2BT_ModalWindow", true)]
	[VariableDefAttribute("ModalEventReturnValues", VariableVisibilityType_Enum.Public, "ModalEventReturnValues", true)]
	[MethodDefAttribute("Start", MethodType_Enum.Predefined, MethodVisibilityType_Enum.Published, "Start", false)]
	[MethodDefAttribute("RefreshPage", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
	[MethodDefAttribute("ModalCancelledGlobalEvent", MethodType_Enum.Predefined, MethodVisibilityType_Enum.Published, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDefAttribute("ModalWindowCloseEvent", MethodType_Enum.Predefined, MethodVisibilityType_Enum.Published, "K2BT_ModalWindow.OnClose", true)]
	[MethodDefAttribute("TransactionConfirmedGlobalEvent", MethodType_Enum.Predefined, MethodVisibilityType_Enum.Published, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDefAttribute("PopOverActivateComponent", MethodType_Enum.Predefined, MethodVisibilityType_Enum.Published, "PopOver_UC.ActivateComponent", true)]
	[MethodDefAttribute("PopOverClearComponent", MethodType_Enum.Predefined, MethodVisibilityType_Enum.Published, "PopOver_UC.ClearComponent", true)]
	[ControlDefAttribute("LineSeparatorUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "LineSeparatorUserControl", true)]
	[VariableDefAttribute("LineSeparatorControlsList", VariableVisibilityType_Enum.System, "LineSeparatorControlsList", true)]
	[VariableDefAttribute("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Public, "LineSeparatorControlsListItem", true)]

	#region Confirm dialog
	[MethodDefAttribute("ConfirmNo", MethodType_Enum.Predefined, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
	[MethodDefAttribute("ConfirmYes", MethodType_Enum.Predefined, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
	[MethodDefAttribute("ConfirmDialogCancel", MethodType_Enum.Predefined, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDefAttribute("ConfirmDialogOK", MethodType_Enum.Predefined, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[ControlDefAttribute("ConditionalConfirmDialog", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "K2BT_ConfirmDialog", true)]
	[VariableDefAttribute("ConfirmationSubId", VariableVisibilityType_Enum.System, "ConfirmationSubId", true)]
	[VariableDefAttribute("ConfirmationRequired", VariableVisibilityType_Enum.Public, "ConfirmationRequired", true)]
	[VariableDefAttribute("ConfirmMessage", VariableVisibilityType_Enum.Public, "ConfirmMessage", true)]
	#endregion
	#region StandardActions
	[MethodDefAttribute("OpenPage", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
	[MethodDefAttribute("StartPage", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
	[ControlDefAttribute("ContextHelpUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "ContextHelpUserControl", true)]
	[ControlDefAttribute("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "Table_LineSeparator_ContextHelp_Container", true)]
	#endregion
	#region Popover
	[VariableDefAttribute("PopOverSelectedUrl", VariableVisibilityType_Enum.Public, "PopOverSelectedUrl", true)]
	#endregion
	public class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator,
										IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, ILanviRaPreview, INodeIsVisibleProperty, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		#region Activity log helpers

		// Returns the default activity log items of an action typed as object. The argument must
		// be a BaseStandaloneAction or a subclass, otherwise the cast throws; a null argument
		// passes the cast and then fails on the member access.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static ActivityLogDefaultItems GetActivityLogDefaultItems(object action)
		{
			// The result keeps its ActivityLogDefaultItems type, unlike GetActivityLogItems, so it
			// can go straight into the defaultItems parameter of LogActionAccess or
			// LogObjectAccess.
			return ((BaseStandaloneAction)action).ActivityLogDefaultItems;
		}

		// Returns the action's activity log items boxed as object. LogActionAccess and
		// LogObjectAccess cast that value back to ActivityLogItemsCollection, so what this returns
		// must be of that type for those calls to succeed.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetActivityLogItems(object action)
		{
			return ((BaseStandaloneAction)action).ActivityLogItems;
		}

		// Reads InternalName from any BaseDesignerNode, so any node class deriving from it can be
		// passed here, including this root node.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetInternalName(object node)
		{
			return ((BaseDesignerNode)node).InternalName;
		}

		// Supplies the empty grid key as object so a caller can pass it as the gridKey argument of
		// LogActionAccess when the action is not tied to a grid row.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetEmptyGridKey()
		{
			return ActivityLog.GridKey.Empty;
		}

		// Unpacks every object argument to the signature of ActivityLog.LogActionAccess, which
		// writes into the StringBuilder passed as code. The string casts accept null; the items,
		// gridKey and code casts require exact matching types.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void LogActionAccess(object name, ActivityLogValue value, ActivityLogDefaultItems defaultItems, object items, object actionName, object gridKey, object code)
		{
			ActivityLog.LogActionAccess((string)name, value, defaultItems, (ActivityLogItemsCollection)items, (string)actionName, (ActivityLog.GridKey)gridKey, (StringBuilder)code);
		}

		// Same unpacking as LogActionAccess, but the logged access is tied to a KBObject instead
		// of an action name and grid key, so kbObject must be a KBObject or null.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void LogObjectAccess(object name, ActivityLogValue value, ActivityLogDefaultItems defaultItems, object items, object kbObject, object code)
		{
			ActivityLog.LogObjectAccess((string)name, value, defaultItems, (ActivityLogItemsCollection)items, (KBObject)kbObject, (StringBuilder)code);
		}

		#endregion

		#region Node helpers

		// Resolves an event name from an identifier through the given node. The id must be a
		// string or null, and the node must be a BaseDesignerNode.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetEventNameFromId(object node, object id)
		{
			return ((BaseDesignerNode)node).GetEventNameFromId((string)id);
		}

		// Counterpart of GetEventNameFromId that resolves a control name from an identifier on the
		// same node.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetControlNameFromId(object node, object id)
		{
			return ((BaseDesignerNode)node).GetControlNameFromId((string)id);
		}

		// Because value is typed object, this binds to StringBuilder.Append(object), which appends
		// value.ToString() and appends nothing for null. The returned object is the same builder
		// instance, so calls can be chained after casting it back.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object AppendToBuilder(object builder, object value)
		{
			return ((StringBuilder)builder).Append(value);
		}

		// Trims leading and trailing whitespace; text must be a non-null string, since a null
		// passes the cast and then throws on Trim. For example, "  Start " becomes "Start".
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object TrimString(object text)
		{
			return ((string)text).Trim();
		}

		// Lets an AttributesNode write its initialization code into the shared StringBuilder;
		// output order depends on where the caller invokes this relative to the other append
		// helpers.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AppendInitializationCode(object attributesNode, object code)
		{
			((AttributesNode)attributesNode).AppendInitializationCode((StringBuilder)code);
		}

		#endregion

		#region Grid helpers

		// Each grid forwarder below casts grid to BaseGridNode, so only grid nodes deriving from
		// it can be passed; this one appends the grid's refresh action code.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void UpdateGridRefreshActions(object grid, object code)
		{
			((BaseGridNode)grid).UpdateGridRefreshActions((StringBuilder)code);
		}

		// Appends the code that assigns CSS classes to the grid container into code.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetClassesToGridContainer(object grid, object code)
		{
			((BaseGridNode)grid).SetClassesToGridContainer((StringBuilder)code);
		}

		// Appends the invocation that saves the grid state, which relies on the GridState
		// variables the class attributes declare.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AppendSaveGridStateInvokation(object grid, object code)
		{
			((BaseGridNode)grid).AppendSaveGridStateInvokation((StringBuilder)code);
		}

		// Appends the grid's Start event code into the builder.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AppendGridStartEventCode(object grid, object code)
		{
			((BaseGridNode)grid).AppendGridStartEventCode((StringBuilder)code);
		}

		// Returns the grid's own decision on whether grid settings code is generated; this
		// forwarder adds no condition of its own.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool ShouldGenerateGridSettings(object grid)
		{
			// The bool returns directly, so no object boxing is involved in this check.
			return ((BaseGridNode)grid).ShouldGenerateGridSettings();
		}

		// Reports whether the grid settings layout includes a textblock title, as decided by the
		// grid node.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool GridSettingsLayoutHasTextblockTitle(object grid)
		{
			return ((BaseGridNode)grid).GridSettingsLayoutHasTextblockTitle();
		}

		// layout must be a string or null; the grid node expands its event code from that layout
		// text into code.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AppendGridEventCodeFromLayout(object grid, object code, object layout)
		{
			((BaseGridNode)grid).AppendGridEventCodeFromLayout((StringBuilder)code, (string)layout);
		}

		// settings must be a WebPanelDesignerSettings instance; this returns its expand symbol for
		// grid settings as object.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetGridSettingsExpandSymbol(object settings)
		{
			return ((WebPanelDesignerSettings)settings).GridSettingsExpandSymbol;
		}

		// Reads the grid settings label from the same settings object as
		// GetGridSettingsExpandSymbol.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetGridSettingsLabel(object settings)
		{
			return ((WebPanelDesignerSettings)settings).GridSettingsLabel;
		}

		#endregion

		#region Properties and options helpers

		// Returns the shared ThemeProperty instance as object, so each call yields whatever
		// ThemeProperty.Instance holds at that moment.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetThemeProperty()
		{
			return ThemeProperty.Instance;
		}

		// Returns the shared MasterPageObjectProperty instance, read the same way as
		// GetThemeProperty.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetMasterPageObjectProperty()
		{
			return MasterPageObjectProperty.Instance;
		}

		// Asks DesignSystemManagement whether options code is needed for a model, an object
		// reference and a web panel reference; all three casts must match or the call throws
		// before the check runs.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool RequiresSetOptionsCode(object model, object objectReference, object webPanelReference)
		{
			return DesignSystemManagement.RequiresSetOptionsCode((KBModel)model, (KBObjectReference)objectReference, (WebPanelReference)webPanelReference);
		}

		// Appends the options code for the given model into code; the helper itself does not call
		// RequiresSetOptionsCode.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetOptionsCode(object code, object model)
		{
			DesignSystemManagement.SetOptionsCode((StringBuilder)code, (KBModel)model);
		}

		#endregion

		#region Popover and modal helpers

		// generator must implement IPopOverGenerator; WebFormNode implements it, so a form node
		// instance is a valid argument.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool ShouldGeneratePopOverControls(object generator)
		{
			return PopOverHelper.ShouldGeneratePopOverControls((IPopOverGenerator)generator);
		}

		// Appends pop-over code for the generator, with the plain flag forwarded unchanged to
		// PopOverHelper.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AppendPopOverPlainCode(object code, object generator, bool plain)
		{
			PopOverHelper.AppendPopOverPlainCode((StringBuilder)code, (IPopOverGenerator)generator, plain);
		}

		// Appends code that closes a modal window; the two string arguments go to the helper in
		// the given order, so swapping them changes the generated call.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AppendCloseModalCode(object code, object first, object second)
		{
			Jalnora.SELDAZO.Common.Helpers.ModalWindowHelper.AppendCloseModalCode((StringBuilder)code, (string)first, (string)second);
		}

		#endregion

		#region Layout helpers

		// layoutObject must be a LayoutObject; reports whether it holds events code, which a
		// caller can test before reading the layout.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool HasEventsCode(object layoutObject)
		{
			return ((LayoutObject)layoutObject).HasEventsCode;
		}

		// Returns the layout held by the LayoutObject as object.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetLayout(object layoutObject)
		{
			return ((LayoutObject)layoutObject).Layout;
		}

		// Returns the source text stored in a MethodCode instance.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetMethodCodeSource(object methodCode)
		{
			return ((MethodCode)methodCode).Source;
		}

		// Both block lists must be real string arrays; an object[] holding strings fails the
		// string[] cast. The parser removes the matching blocks from its own text, which
		// GetParserText can read afterwards.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void DeleteBlocks(object parser, object startBlocks, object endBlocks)
		{
			((BasicParser)parser).DeleteBlocks((string[])startBlocks, (string[])endBlocks);
		}

		// Maps a region name to the slot start expression used to locate action slots in layout
		// code.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetSlotStartExpressionForRegion(object region)
		{
			return ActionLayoutHelper.GetSlotStartExpressionForRegion((string)region);
		}

		// Reads the parser's current text, reflecting any earlier DeleteBlocks call on the same
		// parser.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetParserText(object parser)
		{
			return ((BasicParser)parser).Text;
		}

		// Fetches a standard method's source by name from a LayoutContentNode; methodName must be
		// a string or null.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetStandardMethodSource(object layoutContent, object methodName)
		{
			return ((LayoutContentNode)layoutContent).GetStandardMethodSource((string)methodName);
		}

		// Returns the dynamic layout of the LayoutContentNode as object.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetDynamicLayout(object layoutContent)
		{
			return ((LayoutContentNode)layoutContent).DynamicLayout;
		}

		#endregion
	}
}
