/*
 * Describes, through attributes, the variables, controls and methods that a web panel form node
 * declares for generation, and adds internal static helpers to the partial WebFormNode class. Each
 * helper takes untyped object arguments and casts them to one concrete type. It then forwards to a
 * single message lookup, property read, string operation, or call on a node, grid, KB object or
 * helper class, and returns the result as object or as a primitive. Callers must pass values of
 * the expected runtime type; a mismatched argument throws InvalidCastException at the cast.
 * Callers must cast object results back before use. Some helpers share types and can be chained,
 * such as reading a part's generator manager, then its rules slot name, then removing that slot
 * from the source.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System;
	using System.Collections.Generic;
	using System.Text;
	using Artech.Architecture.Common.Collections;
	using Artech.Architecture.Common.Descriptors;
	using Artech.Architecture.Common.Events;
	using Artech.Architecture.Common.Objects;
	using Artech.Architecture.Common.Services;
	using Artech.Common.Collections;
	using Artech.Common.Diagnostics;
	using Artech.Common.Properties;
	using Artech.Genexus.Common;
	using Artech.Genexus.Common.Objects;
	using Artech.Genexus.Common.Parts;
	using Artech.Genexus.Common.Parts.WebForm;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.Common.CodeParseHelper;
	using Jalnora.SELDAZO.Common.Diagnostics;
	using Jalnora.SELDAZO.Common.Helpers;
	using Jalnora.SELDAZO.Common.Helpers.Layout;
	using Jalnora.SELDAZO.Common.Helpers.PopOver;
	using Jalnora.SELDAZO.Common.Rules;
	using Jalnora.SELDAZO.ObjectDesigner;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.Managers;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.WebPanelBuilderGen._Sources.Helpers;
	using Jalnora.SELDAZO.WebPanelBuilderGen._Sources.Helpers.I18N;
	using Jalnora.SELDAZO.WebPanelBuilderGen._Sources.Nodes.DataSelectors;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.I18N;
	using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
	using Artech.Udm.Framework;
	using LanviRa.Resources;
	using LanviRa.Utils;
	using LanviRa.Utils;

	// Each VariableDef, ControlDef and MethodDef pairs a key with a visibility setting and a
	// generated name. Three variables embed an {InternalName} placeholder in their generated name;
	// the rest use fixed names. Entries such as HttpRequest, OutFile, Session and Guid pass only
	// the key and fall back on the attribute's defaults for everything else.
	[NodeDefinition("WebForm", false, "WebPanel", CaptionProperties = "Title", InternalNameVisible = false)]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.NotVisible, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.NotVisible, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.NotVisible, "K2BFilterValuesSDT_{InternalName}", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.K2BScreenControl, ControlVisibilityType_Enum.Visible, "PopOver_WC", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.K2BScreenControl, ControlVisibilityType_Enum.Visible, "PopOver_UC", true)]
	[ControlDef("ModalWindow", ControlType_Enum.K2BScreenControl, ControlVisibilityType_Enum.Visible, "K2BT_ModalWindow", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.NotVisible, "ModalWindowOrigin", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.K2BScreenControl, ControlVisibilityType_Enum.Visible, "K2BT_ModalWindowComponent", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.K2BScreenControl, ControlVisibilityType_Enum.Visible, "LineSeparatorUserControl", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.K2BScreenControl, ControlVisibilityType_Enum.Visible, "K2BT_ConfirmDialog", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.K2BScreenControl, ControlVisibilityType_Enum.Visible, "ContextHelpUserControl", true)]
	[ControlDef("PopOverSection", ControlType_Enum.K2BScreenControl, ControlVisibilityType_Enum.Visible, "PopOver_Section", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.K2BScreenControl, ControlVisibilityType_Enum.Visible, "Table_LineSeparator_ContextHelp_Container", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Class, MethodVisibilityType_Enum.Hidden, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Class, MethodVisibilityType_Enum.Hidden, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Class, MethodVisibilityType_Enum.Hidden, "GlobalEvents.K2BT_ModalCancelled", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.NotVisible, "ModalEventReturnValues", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.NotVisible, "ModalEventProgramName", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Visible, "ActivityList", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.NotVisible, "TrnContext", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.NotVisible, "Message", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.NotVisible, "TrnContextAtt", false)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Class, MethodVisibilityType_Enum.NotVisible, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Class, MethodVisibilityType_Enum.NotVisible, "'ConfirmNo'", true)]
	[MethodDef("RefreshPage", MethodType_Enum.User, MethodVisibilityType_Enum.Visible, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Class, MethodVisibilityType_Enum.NotVisible, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Class, MethodVisibilityType_Enum.NotVisible, "GlobalEvents.K2B_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.User, MethodVisibilityType_Enum.Visible, "'U_WizardConfirm'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Class, MethodVisibilityType_Enum.NotVisible, "'ConfirmYes'", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Class, MethodVisibilityType_Enum.Hidden, "PopOver_UC.ClearComponent", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Class, MethodVisibilityType_Enum.Hidden, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("Refresh", MethodType_Enum.Class, MethodVisibilityType_Enum.Hidden, "Refresh", false)]
	[MethodDef("OpenPage", MethodType_Enum.User, MethodVisibilityType_Enum.Visible, "'U_OpenPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.User, MethodVisibilityType_Enum.Visible, "'U_StartPage'", false)]
	[MethodDef("Start", MethodType_Enum.Class, MethodVisibilityType_Enum.Hidden, "Start", false)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.NotVisible, "ServerNowVariable", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.NotVisible, "ServerDateVariable", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.NotVisible, "WizardData", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.NotVisible, "WizardMainSDT", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.NotVisible, "WizardStepCompleted", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Visible, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.NotVisible, "LineSeparatorControlsListItem", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.NotVisible, "ControlsListItem", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.NotVisible, "GridColumn", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.NotVisible, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.NotVisible, "GridColumnSelectedByDefault", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.NotVisible, "ConfirmationRequired", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Visible, "ActivityListItem", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Visible, "ConfirmationSubId", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Visible, "ControlsList", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.NotVisible, "ConfirmMessage", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.NotVisible, "AttributeName", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.NotVisible, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.NotVisible, "PopOverControlsItem", true)]
	[VariableDef("HttpRequest")]
	[VariableDef("OutFile")]
	[VariableDef("Session")]
	[VariableDef("Guid")]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Visible, "MultiRowCurrentIndex", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.NotVisible, "Window", false)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Visible, "InCollection", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.NotVisible, "GridConfiguration", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.NotVisible, "CurrentColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.NotVisible, "GridColumns", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.NotVisible, "GridStateKey", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Visible, "GridState", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.NotVisible, "GridStateFilterValue", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.NotVisible, "WizardItemIndex", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.NotVisible, "WizardItemInCollection", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.NotVisible, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.NotVisible, "FoundColumn", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.NotVisible, "SavedGridView", true)]
	public partial class WebFormNode : BaseDesignerRootNode,
								IMethodsGenerator,
								IWebFormGenerator,
								IRulesGenerator,
								IVariablesDefinitionGenerator,
								IVariablesGenerator,
								INodeGetDefaultValue,
								IAbstractWebFormGenerator,
								ISelectWebFormGenerator,
								INodeIsVisibleProperty,
								ILanviRaPreview,
								IHTMLFormProcessor,
								IDynamicVariablesGenerator,
								IPopOverGenerator,
								IForm
	{
		internal static object GetNoVisibleResolverMessage()
		{
			// Returns the resource string typed as object, so callers cast it back to string
			// before formatting or display.
			return Messages.PELRETECNoVisibleResolverImplemented;
		}

		internal static object GetKBObjectFromReference(object reference, object model)
		{
			// Resolves the reference against the given model. Both arguments are cast first, so a
			// reference of another type or a model that is not a KBModel fails before any lookup
			// happens.
			return ((KBObjectReference)reference).GetKBObject((KBModel)model);
		}

		internal static bool AreDifferentObjects(object left, object right)
		{
			// After the casts, != uses whatever inequality operator KBObject declares, or
			// reference inequality if it declares none. Two null arguments therefore compare as
			// not different under reference semantics.
			return (KBObject)left != (KBObject)right;
		}

		internal static object GetNotBasicLayoutMessage()
		{
			return Messages.ObjectIsNotBasicLayout;
		}

		internal static object GetEntityName(object entity)
		{
			// The name is read straight from the Entity; a null entity throws
			// NullReferenceException here rather than returning null.
			return ((Entity)entity).Name;
		}

		internal static object FormatMessage(object format, object argument)
		{
			// Because argument is statically typed object, the compiler binds to the
			// single-argument string.Format overload. An object[] passed here is therefore
			// formatted as one value, not spread over {0}, {1} and so on. Use
			// FormatMessageWithArguments for spreading. A null format throws
			// ArgumentNullException.
			return string.Format((string)format, argument);
		}

		internal static object GetMoreInformationMessage()
		{
			return Messages.MoreInformation;
		}

		// Adds the message to the output collection. It has no return value, so failures surface
		// only as exceptions from the casts or from Add.
		internal static void AddOutputMessage(object output, object message)
		{
			((OutputMessages)output).Add((BaseMessage)message);
		}

		internal static object GetLayoutNotForPelretecMessage()
		{
			return Messages.ObjectLayoutIsNotForPELRETEC;
		}

		internal static object GetDeprecatedMultirowMessage()
		{
			return Messages.PELRETECPanelUsesDeprecatedMultirow;
		}

		internal static object GetWizardOnlyOneNodeMessage()
		{
			return Messages.WizardOnlyOneNodeSupported;
		}

		internal static bool NodeHasSmoothUX(object node)
		{
			// Delegates to the instance method on the node, so the answer reflects that node's
			// current configuration at the time of the call.
			return ((WebFormNode)node).HasSmoothUX();
		}

		internal static object GetWizardStepOnlySmoothMessage()
		{
			return Messages.WebPanelWizardStepOnlySmooth;
		}

		internal static object GetPartSource(object part)
		{
			// Reads the text held by a SourcePart. The result is typically what SourceHasParmRule
			// and RemoveSourceSlot expect, since both cast their source argument to string.
			return ((SourcePart)part).Source;
		}

		internal static object GetPartGeneratorManager(object part)
		{
			// The manager returned here is the input GetGeneratorRulesSlotName expects, since that
			// helper casts it to IGeneratorManager.
			return ((FormDesignerPart)part).GeneratorManager;
		}

		internal static object GetGeneratorRulesSlotName(object manager)
		{
			return ((IGeneratorManager)manager).GeneratorRulesSlotName;
		}

		// Both arguments are cast to string, so a slot name taken from GetGeneratorRulesSlotName
		// must hold a string at run time. The returned value is whatever
		// FixedSlotHelper.RemoveSlot produces for that source and name.
		internal static object RemoveSourceSlot(object source, object slotName)
		{
			return FixedSlotHelper.RemoveSlot((string)source, (string)slotName);
		}

		internal static bool SourceHasParmRule(object source)
		{
			// Casts the source to string and asks ParametersHelper whether it contains a parm
			// rule; a non-string source throws InvalidCastException.
			return ParametersHelper.HasParmRule((string)source);
		}

		internal static object GetWizardStepHasParmRuleMessage()
		{
			return Messages.WizardStep_HasParmRule;
		}

		internal static object GetObjectQualifiedName(object kbObject)
		{
			return ((KBObject)kbObject).QualifiedName;
		}

		internal static object GetObjectParts(object kbObject)
		{
			// Returns the object's Parts as object; callers must cast it back to the parts
			// collection type before enumerating.
			return ((KBObject)kbObject).Parts;
		}

		internal static object GetMainHasNotDesignerMessage()
		{
			return Messages.WizardStep_MainHasNotDesigner;
		}

		internal static object GetMainReferenceSuggestionMessage()
		{
			return Messages.WizardStep_MainReferenceSuggestion;
		}

		internal static object FormatMessage(object format, object first, object second, object third)
		{
			// Three-argument form that fills placeholders {0} to {2}. A format that references {3}
			// or higher throws FormatException.
			return string.Format((string)format, first, second, third);
		}

		internal static object GetNodeWizardMainNode(object node)
		{
			// Calls the instance lookup on the node; the node must be a WebFormNode, not just any
			// BaseDesignerNode.
			return ((WebFormNode)node).GetWizardMainNode();
		}

		internal static object GetMainHasNotReferenceMessage()
		{
			return Messages.WizardStep_MainHasNotReference;
		}

		internal static object FormatMessageWithArguments(object format, object arguments)
		{
			// The arguments value is cast to object[] and passed as the params array, so each
			// element fills one placeholder. For example, format "{0} of {1}" with new object[] {
			// "Step", "Main" } yields "Step of Main". A non-array argument throws
			// InvalidCastException.
			return string.Format((string)format, (object[])arguments);
		}

		internal static object AppendBuilderLine(object builder, object line)
		{
			// AppendLine returns the same StringBuilder instance, so the returned object can be
			// passed on as the builder to further calls.
			return ((StringBuilder)builder).AppendLine((string)line);
		}

		internal static object GetPermissionFromActivityElementsName()
		{
			// Returns the member value from ActivityLog typed as object; the same value can then
			// be passed as the permission argument of LogUnauthorizedObjectAccess, which casts it
			// to string.
			return ActivityLog.GetPermissionFromActivityElementsName;
		}

		internal static object GetNodeKBObject(object node)
		{
			return ((BaseDesignerNode)node).KBObject;
		}

		internal static void LogUnauthorizedObjectAccess(object name, ActivityLogValue value, ActivityLogDefaultItems defaultItems, object items, object kbObject, object permission, object builder)
		{
			// The value and defaultItems parameters keep their concrete types, while the other
			// arguments are cast to string, ActivityLogItemsCollection, KBObject and
			// StringBuilder. The builder is passed through, so output from ActivityLog lands in
			// the caller's StringBuilder.
			ActivityLog.LogUnauthorizedObjectAccess((string)name, value, defaultItems, (ActivityLogItemsCollection)items, (KBObject)kbObject, (string)permission, (StringBuilder)builder);
		}

		internal static object GetNodeVariableNameFromId(object node, object id)
		{
			// Resolves a variable name from its id through the node. The id must be a string, and
			// the lookup result is whatever the base node returns.
			return ((BaseDesignerNode)node).GetVariableNameFromId((string)id);
		}

		internal static object ConcatStrings(object first, object second, object third)
		{
			// string.Concat treats null parts as empty, so ("a", null, "b") yields "ab"; only a
			// non-string argument fails, at the cast.
			return string.Concat((string)first, (string)second, (string)third);
		}

		internal static bool GridShouldGeneratePreviousValueFilters(object grid)
		{
			// The grid argument must be a BaseGridNode or subclass; the decision is made by the
			// grid itself.
			return ((BaseGridNode)grid).ShouldGeneratePreviousValueFilters();
		}

		internal static void GridRefreshPreviousValueFilters(object grid, object builder)
		{
			((BaseGridNode)grid).GridRefreshPreviousValueFilters((StringBuilder)builder);
		}

		internal static BaseGridNode.GridType_Enum GetGridType(object grid)
		{
			// Returns the enum directly, so no cast back is needed by the caller.
			return ((BaseGridNode)grid).GridType;
		}

		internal static bool GridGeneratesStandardActionsSubroutine(object grid)
		{
			return ((BaseGridNode)grid).GenerateStandardActionsSubroutine();
		}

		internal static object GetNodeEventNameFromId(object node, object id)
		{
			// Like GetNodeVariableNameFromId, but resolves an event name from the id on the same
			// base node type.
			return ((BaseDesignerNode)node).GetEventNameFromId((string)id);
		}

		internal static object ConcatStrings(object first, object second)
		{
			// Two-part form of the concatenation helper; null parts again count as empty strings.
			return string.Concat((string)first, (string)second);
		}

		internal static object GetNodeChildren(object node)
		{
			// Returns the node's children typed as object. GetChildrenCount expects exactly this
			// value, since it casts to BaseCollection<BaseDesignerNode>.
			return ((BaseDesignerNode)node).Children;
		}

		internal static int GetChildrenCount(object children)
		{
			// An empty children collection gives 0; a null argument throws NullReferenceException
			// on Count.
			return ((BaseCollection<BaseDesignerNode>)children).Count;
		}

		internal static bool GridShouldGenerateNewRowSelection(object grid)
		{
			return ((BaseGridNode)grid).ShouldGenerateNewRowSelection();
		}

		internal static object GetGridActionsNode(object grid)
		{
			// Returns the grid's actions node as object, so it can be passed to helpers taking a
			// node argument such as GetNodeChildren.
			return ((BaseGridNode)grid).ActionsNode;
		}

		internal static bool GridShouldIncludeRowSelection(object grid)
		{
			return ((BaseGridNode)grid).ShouldIncludeRowSelection();
		}

		internal static object ConcatStringArray(object values)
		{
			// A null array makes string.Concat throw ArgumentNullException. Null elements inside
			// the array count as empty, so { "x", null, "y" } gives "xy".
			return string.Concat((string[])values);
		}

		internal static bool MoveEnumeratorNext(object enumerator)
		{
			// Follows the IEnumerator contract: MoveNext must return true before Current is read,
			// and it returns false once the sequence is exhausted.
			return ((System.Collections.IEnumerator)enumerator).MoveNext();
		}

		// Pairs with MoveEnumeratorNext when the enumerator also implements IDisposable. Calling
		// it on an object that does not implement IDisposable throws InvalidCastException.
		internal static void DisposeObject(object disposable)
		{
			((IDisposable)disposable).Dispose();
		}
	}
}
