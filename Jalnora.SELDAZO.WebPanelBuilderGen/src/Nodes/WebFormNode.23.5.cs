/*
 * Gathers small static bridges that take loosely typed object arguments, cast each one to the
 * concrete type it expects, and forward to a single member, property or library call. The result
 * comes back as object, bool, an enum or nothing. None of the helpers keeps state: each works only
 * on its arguments or on static members such as Messages and ActivityLog. A wrong argument type
 * fails at the cast with InvalidCastException, while a null reference passes the cast and then
 * fails at the member access that follows. The attributes on the class declare the node kind, plus
 * the variables, controls and events it contributes to generated web panels.
 */
using System;
using System.Collections;
using System.Text;
using Jalnora.Common.Diagnostics;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Messages = LanviRa.Resources.Messages;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Createorfind;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Udm.Framework;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Description;
using Jalnora.Architecture.Common.Exceptions;

using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

using Jalnora.SELDAZO.ObjectDesigner.UDM.Lib;
using Jalnora.Common.Collections;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{

	// Registers the class as the WebForm node, with its icon taken from the Icons resource type,
	// the internal name hidden and the caption read from the Title property. Each VariableDef,
	// ControlDef and MethodDef that follows pairs a key with a visibility, a generated name and a
	// flag. Five VariableDef entries give only the key, and three generated names embed an
	// {InternalName} token in braces.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible=false, CaptionProperties = "Title")]

	
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Public, "ModalEventProgramName", true)]
	
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Public, "ModalEventReturnValues", true)]
	
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Public, "ConfirmMessage", true)]
	
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Public, "ModalWindowOrigin", true)]
	
	[ControlDef("PopOverSection", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
	
	[ControlDef("PopOverUserControlName", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
	
	[ControlDef("PopOverWebComponent", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
	
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
	
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "K2BT_ConfirmDialog", true)]
	
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
	
	[ControlDef("ContextHelpUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
	
	[ControlDef("ModalWindow", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "K2BT_ModalWindow", true)]
	
	[ControlDef("ModalWebComponent", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent", true)]
	
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Public, "ServerNowVariable", true)]
	
	[VariableDef("WizardData", VariableVisibilityType_Enum.Public, "WizardData", true)]
	
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Public, "ServerDateVariable", true)]
	
	[VariableDef("GridState", VariableVisibilityType_Enum.Global, "GridState", true)]
	
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Public, "ConfirmationRequired", true)]
	
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Public, "GridStateFilterValue", true)]
	
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Public, "WizardStepCompleted", true)]
	
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Public, "SavedGridView", true)]
	
	[VariableDef("ActivityLogProperties")]
	
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Public, "WizardItemIndex", true)]
	
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Public, "WizardMainSDT", true)]
	
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Public, "WizardItemInCollection", true)]
	
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Public, "GridStateKey", true)]
	
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Public, "LineSeparatorControlsListItem", true)]
	
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Public, "HttpRequest", false)]
	
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Global, "LineSeparatorControlsList", true)]
	
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Global, "ControlsList", true)]
	
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Public, "ControlsListItem", true)]
	
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Global, "MultiRowCurrentIndex", true)]
	
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Public, "TrnContext", false)]
	
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Public, "TrnContextAtt", false)]
	
	[VariableDef("Message", VariableVisibilityType_Enum.Public, "Message", false)]
	
	[VariableDef("InCollection", VariableVisibilityType_Enum.Global, "InCollection", true)]
	
	[VariableDef("Window", VariableVisibilityType_Enum.Public, "Window", false)]
	
	[VariableDef("ActivityLogProperty")]
	
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Global, "ActivityListItem", true)]
	
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Global, "ConfirmationSubId", true)]
	
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Public, "GridColumnSelectedByDefault", true)]
	
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Public, "GridColumn", true)]
	
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Global, "ActivityList", true)]
	
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Public, "MultipleFilterItem_{InternalName}", true)]
	
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Public, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Public, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]

	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Refresh", false)]
	
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Public, "ColumnTitle", true)]
	
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Public, "PopOverControls", true)]
	
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Public, "PopOverControlsItem", true)]
	
	[VariableDef("Session")]
	
	[VariableDef("Guid")]
	
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Start", false)]
	
	[VariableDef("OutFile")]
	
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Public, "PopOverSelectedUrl", true)]
	
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Public, "CurrentColumn", true)]
	
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Public, "AttributeName", true)]
	
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Public, "GridConfiguration", true)]
	
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Public, "FoundColumn", true)]
	
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Public, "GridColumns", true)]
	
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]

	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalCancelled", true)]

	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ModalWindow.OnClose", true)]

	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]

	[MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]

	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalConfirmed", true)]

	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]

	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]

	[MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_WizardConfirm'", true)]

	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]

	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]

	[MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_RefreshPage'", false)]

	[MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_OpenPage'", false)]

	[MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_StartPage'", false)]

	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, Jalnora.SELDAZO.Common.IForm
	{
		// This getter and the other Messages getters return a member of the Messages alias as
		// object, without formatting it. The Format helpers below take such a value as their first
		// argument and cast it to string.
		internal static object GetObjectIsNotBasicLayoutMessage()
		{
			return Messages.ObjectIsNotBasicLayout;
		}

		// Casts to Entity and reads Name. A null argument passes the cast and then throws
		// NullReferenceException.
		internal static object GetEntityName(object a)
		{
			return ((Entity)a).Name;
		}

		// Uses the first argument as a composite format string with one value. For example, "{0}
		// not found" with "Order" yields "Order not found". A null format throws
		// ArgumentNullException, and a format that uses {1} throws FormatException because only
		// one value is supplied.
		internal static object FormatWithOneArgument(object a, object b)
		{
			return string.Format((string)a, b);
		}

		internal static object GetMoreInformationMessage()
		{
			return Messages.MoreInformation;
		}

		// Adds the message to the collection and returns nothing. The second argument must be a
		// BaseMessage or the cast throws.
		internal static void AddOutputMessage(object a, object b)
		{
			((OutputMessages)a).Add((BaseMessage)b);
		}

		internal static object GetObjectLayoutIsNotForPELRETECMessage()
		{
			return Messages.ObjectLayoutIsNotForPELRETEC;
		}

		internal static object GetDeprecatedMultirowMessage()
		{
			return Messages.PELRETECPanelUsesDeprecatedMultirow;
		}

		internal static object GetWizardOnlyOneNodeSupportedMessage()
		{
			return Messages.WizardOnlyOneNodeSupported;
		}

		// Returns bool directly, so a caller can branch on it without unboxing. The other bool
		// helpers in this class work the same way.
		internal static bool NodeHasSmoothUX(object a)
		{
			return ((WebFormNode)a).HasSmoothUX();
		}

		internal static object GetWizardStepOnlySmoothMessage()
		{
			return Messages.WebPanelWizardStepOnlySmooth;
		}

		internal static object GetPartSource(object a)
		{
			return ((SourcePart)a).Source;
		}

		internal static object GetPartGeneratorManager(object a)
		{
			return ((FormDesignerPart)a).GeneratorManager;
		}

		// The argument must implement IGeneratorManager, such as a value from
		// GetPartGeneratorManager. The slot name is returned boxed as object.
		internal static object GetGeneratorRulesSlotName(object a)
		{
			return ((IGeneratorManager)a).GeneratorRulesSlotName;
		}

		// Both arguments are cast to string, so a null passes through to
		// FixedSlotHelper.RemoveSlot and any non-string throws InvalidCastException. Whatever
		// RemoveSlot returns is handed back unchanged.
		internal static object RemoveFixedSlot(object a, object b)
		{
			return FixedSlotHelper.RemoveSlot((string)a, (string)b);
		}

		// The argument is cast to string before ParametersHelper.HasParmRule checks it. The answer
		// is returned as a plain bool.
		internal static bool SourceHasParmRule(object a)
		{
			return ParametersHelper.HasParmRule((string)a);
		}

		internal static object GetWizardStepHasParmRuleMessage()
		{
			return Messages.WizardStep_HasParmRule;
		}

		// The argument must be a KBObject. QualifiedName and, in the next helper, Parts come back
		// as object, so the caller casts again before using them.
		internal static object GetObjectQualifiedName(object a)
		{
			return ((KBObject)a).QualifiedName;
		}

		internal static object GetObjectParts(object a)
		{
			return ((KBObject)a).Parts;
		}

		internal static object GetWizardStepMainHasNotDesignerMessage()
		{
			return Messages.WizardStep_MainHasNotDesigner;
		}

		internal static object GetWizardStepMainReferenceSuggestionMessage()
		{
			return Messages.WizardStep_MainReferenceSuggestion;
		}

		// Takes four arguments: the first is the format, and the other three fill {0}, {1} and
		// {2}. For example, "{0}.{1} ({2})" with "A", "B", "C" gives "A.B (C)". A placeholder of
		// {3} or higher throws FormatException.
		internal static object FormatWithThreeArguments(object a, object b, object c, object d)
		{
			return string.Format((string)a, b, c, d);
		}

		internal static object GetNodeWizardMainNode(object a)
		{
			return ((WebFormNode)a).GetWizardMainNode();
		}

		internal static object GetWizardStepMainHasNotReferenceMessage()
		{
			return Messages.WizardStep_MainHasNotReference;
		}

		// The argument must be a string array. string.Concat treats null elements as empty, so
		// {"Grid", null, "Load"} yields "GridLoad", while a null array throws
		// ArgumentNullException.
		internal static object ConcatStrings(object a)
		{
			return string.Concat((string[])a);
		}

		// StringBuilder.AppendLine returns the same builder instance, so the object handed back is
		// the first argument itself and further appends can chain on it.
		internal static object AppendLineText(object a, object b)
		{
			return ((StringBuilder)a).AppendLine((string)b);
		}

		// Reads a static ActivityLog member. No instance is involved.
		internal static object GetPermissionFromActivityElementsName()
		{
			return ActivityLog.GetPermissionFromActivityElementsName;
		}

		internal static object GetNodeKBObject(object a)
		{
			return ((BaseDesignerNode)a).KBObject;
		}

		// Only a, d, e, f and g are cast; b and c are already typed and pass through unchanged.
		// The argument order is kept exactly as ActivityLog.LogUnauthorizedObjectAccess expects
		// it: a string, the log value, the default items, the item collection, the KB object, a
		// second string and the builder.
		internal static void LogUnauthorizedObjectAccess(object a, ActivityLogValue b, ActivityLogDefaultItems c, object d, object e, object f, object g)
		{
			ActivityLog.LogUnauthorizedObjectAccess((string)a, b, c, (ActivityLogItemsCollection)d, (KBObject)e, (string)f, (StringBuilder)g);
		}

		// Looks up a name on the node by a string id and returns the node's answer boxed as
		// object. GetNodeEventNameFromId below follows the same pattern for event names.
		internal static object GetNodeVariableNameFromId(object a, object b)
		{
			return ((BaseDesignerNode)a).GetVariableNameFromId((string)b);
		}

		// Joins exactly three strings in order, with null parts counted as empty. For example,
		// "Grid", null, "Refresh" gives "GridRefresh".
		internal static object ConcatThreeStrings(object a, object b, object c)
		{
			return string.Concat((string)a, (string)b, (string)c);
		}

		internal static bool GridShouldGeneratePreviousValueFilters(object a)
		{
			return ((BaseGridNode)a).ShouldGeneratePreviousValueFilters();
		}

		// Hands the builder to the grid, which appends its own code into it. Nothing is returned,
		// so the caller keeps using its own builder reference.
		internal static void AppendGridRefreshPreviousValueFilters(object a, object b)
		{
			((BaseGridNode)a).GridRefreshPreviousValueFilters((StringBuilder)b);
		}

		// The grid type is an enum, a value type, so it comes back as the enum itself rather than
		// boxed as object.
		internal static global::Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.BaseGridNode.GridType_Enum GetGridType(object a)
		{
			return ((BaseGridNode)a).GridType;
		}

		internal static bool GridGeneratesStandardActionsSubroutine(object a)
		{
			return ((BaseGridNode)a).GenerateStandardActionsSubroutine();
		}

		internal static object GetNodeEventNameFromId(object a, object b)
		{
			return ((BaseDesignerNode)a).GetEventNameFromId((string)b);
		}

		// Two-string form of the concatenation helpers. Null parts again count as empty, so "Grid"
		// and null give "Grid".
		internal static object ConcatTwoStrings(object a, object b)
		{
			return string.Concat((string)a, (string)b);
		}

		internal static object GetNodeChildren(object a)
		{
			return ((BaseDesignerNode)a).Children;
		}

		// The cast names BaseCollection of BaseDesignerNode exactly, so a collection with another
		// element type throws. A value from GetNodeChildren can be counted here only if Children
		// is such a collection.
		internal static int GetChildrenCount(object a)
		{
			return ((BaseCollection<Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode>)a).Count;
		}

		internal static bool GridShouldGenerateNewRowSelection(object a)
		{
			return ((BaseGridNode)a).ShouldGenerateNewRowSelection();
		}

		// Returns the grid's IWebFormActionsContainer property boxed as object. The caller must
		// cast it before calling anything on it.
		internal static object GetGridActionsContainer(object a)
		{
			return ((BaseGridNode)a).IWebFormActionsContainer;
		}

		internal static bool GridShouldIncludeRowSelection(object a)
		{
			return ((BaseGridNode)a).ShouldIncludeRowSelection();
		}

		// Together with DisposeObject, this covers the steps of a foreach over a non-generic
		// IEnumerator: advance until MoveNext returns false, then dispose. Reading Current is left
		// to the caller.
		internal static bool EnumeratorMoveNext(object a)
		{
			return ((IEnumerator)a).MoveNext();
		}

		// Requires the argument to implement IDisposable. A plain IEnumerator does not guarantee
		// that, and the cast throws when it is absent.
		internal static void DisposeObject(object a)
		{
			((IDisposable)a).Dispose();
		}

		internal static void AppendMultipleSelectionInitializationCode(object a, object b)
		{
			((MultipleSelectionNode)a).AppendInitializationCode((StringBuilder)b);
		}

		// Appends only the line terminator, Environment.NewLine, and returns the same builder.
		internal static object AppendEmptyLine(object a)
		{
			return ((StringBuilder)a).AppendLine();
		}

		// Like the multiple-selection helper above, this gives the node the builder so the node
		// writes its own initialization code into it. The node's output lands wherever the
		// builder's current end is, so the order of calls decides the order of the generated code.
		internal static void AppendAttributeInitializationCode(object a, object b)
		{
			((AttributeNode)a).AppendInitializationCode((StringBuilder)b);
		}
	}
}
