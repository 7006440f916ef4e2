/*
 * Declares, through attributes on the partial WebFormNode class, the variables, controls and
 * response or event methods that a web form node defines, each with a visibility and a name
 * string. The body adds only static helpers that take untyped object arguments. Each helper casts
 * its arguments to one concrete type, calls or reads one member, and hands back the result. Int
 * and bool results are returned directly, and every other result is returned as object. The
 * helpers share no state. They need no call order beyond the usual enumerator rule, though some
 * outputs match other inputs by type, such as an entity key feeding the layout cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Language.CSharp;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Layouts;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Documentation;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Toolbar;
using Jalnora.Udm.Framework;
using LanviRa.Resources;
using LanviRa.Utils;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The attributes register the node as "WebForm" with its caption taken from the Title
	// property, then list each variable, control and method by an id and a second name string.
	// Some names, such as "SELDAZOFilterValuesSDT_{InternalName}", contain an {InternalName}
	// placeholder. Method names appear quoted, as in "'U_RefreshPage'", bare, as in "Start", or
	// qualified, as in "K2BT_ModalWindow.OnClose".
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(global::LanviRa.Resources.Icons), InternalNameVisible=false, CaptionProperties="Title")]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Private, "ModalWindowOrigin", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Private, "ModalEventProgramName", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
	[VariableDef("Session")]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
	[VariableDef("OutFile")]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Private, "GridConfiguration", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Private, "ModalEventReturnValues", true)]
	[VariableDef("Guid")]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
	[ControlDef("ModalWindow", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "K2BT_ModalWindow", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "K2BT_ConfirmDialog", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
	[MethodDef("RefreshPage", MethodType_Enum.Response, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.Response, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.Response, MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Response, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "Refresh", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "Start", false)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "PopOver_UC.ClearComponent", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// NoInlining keeps each helper a separate method that the JIT never folds into its caller,
		// and every helper below has the same shape. A wrong argument type throws
		// InvalidCastException at the cast. A null argument passes a reference-type cast but then
		// fails with NullReferenceException on the member access.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetReferenceName(object reference, object model)
		{
			// The name is obtained with the given KBModel, so both the reference and the model
			// must pass their casts before any lookup runs.
			return ((KBObjectReference)reference).GetName((KBModel)model);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetGridPageValue(object grid)
		{
			// The page value comes back as a plain int, so the caller receives no boxed object
			// here.
			return ((BaseGridNode)grid).GetPageValue();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool ShouldGridGenerateRowsPerPage(object grid)
		{
			// The bool is returned directly, like the other predicate helpers, so it can be tested
			// without unboxing.
			return ((BaseGridNode)grid).ShouldGenerateRowsPerPage();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object ConcatStrings(object first, object second, object third, object fourth)
		{
			// Each argument is cast to string, so a non-string argument throws. Null is allowed,
			// because string.Concat treats null as empty: ("Grid", null, "_", "1") yields
			// "Grid_1".
			return string.Concat((string)first, (string)second, (string)third, (string)fourth);
		}

		// Writes into the caller's StringBuilder instead of returning text, so several Append
		// helpers can fill one shared buffer in the order they are called.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AppendLineSeparatorInitialization(object lineSeparator, object code)
		{
			((LineSeparatorNode)lineSeparator).AppendLineSeparatorInitializtionCode((StringBuilder)code);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetBasedOnSDT(object attributes)
		{
			// BasedOnSDT is read as a property here, and BasedOnSDTLevel by the next helper, so
			// the two values arrive through separate calls.
			return ((AttributesNode)attributes).BasedOnSDT;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetBasedOnSDTLevel(object attributes)
		{
			return ((AttributesNode)attributes).BasedOnSDTLevel;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool GridDefinesSDTOf(object grid)
		{
			// Forwards to GridDefinesSDT on the grid and returns its answer unchanged.
			return ((BaseGridNode)grid).GridDefinesSDT();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool ShouldGridGenerateNewCheckAll(object grid)
		{
			// Same cast-and-forward shape as the other grid predicates, and just as unusable on a
			// non-grid node.
			return ((BaseGridNode)grid).ShouldGenerateNewCheckAll();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool GetGridPersistSelectedRows(object grid)
		{
			// Reads the PersistSelectedRows property rather than calling a method.
			return ((BaseGridNode)grid).PersistSelectedRows;
		}

		// This helper does not itself check PersistSelectedRows. It calls
		// UpdateGridRefreshVariablesWhenNoPersistence whatever that property holds, writing into
		// the supplied buffer.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void UpdateGridRefreshVariables(object grid, object code)
		{
			((BaseGridNode)grid).UpdateGridRefreshVariablesWhenNoPersistence((StringBuilder)code);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetMethodInternalId(object methodDefinition)
		{
			// The argument must be a MethodDefAttribute, like those listed on the class; only its
			// InternalId is read.
			return ((MethodDefAttribute)methodDefinition).InternalId;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AppendWizardStartCode(object wizard, object code)
		{
			((WizardMainNode)wizard).AppendStartCode((StringBuilder)code);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object SelectSingleElementOf(object node, object name)
		{
			// The name is cast to string before SelectSingleElement runs on the node.
			return ((BaseDesignerNode)node).SelectSingleElement((string)name);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetSDTStructure(object sdt)
		{
			// Together with the next three helpers this forms a path: an SDT gives its structure
			// part, the part gives its Root, and a leaf gives its Name.
			return ((SDT)sdt).SDTStructure;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetStructureRoot(object structure)
		{
			// Root is read from an SDTStructurePart, which is the type the previous helper
			// returns.
			return ((SDTStructurePart)structure).Root;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetLeafName(object leaf)
		{
			// The cast targets the closed type LeafItem<SDTLevelEntity>, so a leaf with another
			// type argument fails the cast even though it shares the generic definition.
			return ((LeafItem<SDTLevelEntity>)leaf).Name;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GeneratePopOverActivate(object generator)
		{
			// WebFormNode implements IPopOverGenerator, so an instance of this class passes the
			// cast. The generated activate code is returned as object.
			return PopOverHelper.GeneratePopOverActivateComponent((IPopOverGenerator)generator);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GeneratePopOverClear(object generator)
		{
			// Mirrors the activate helper but asks PopOverHelper for the clear-component code.
			return PopOverHelper.GeneratePopOverClearComponent((IPopOverGenerator)generator);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AppendVariableModalCancelledCode(object variable, object code)
		{
			((VariableNode)variable).AppendModalCancelledCode((StringBuilder)code);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AppendSDTVariableModalCancelledCode(object variable, object code)
		{
			((SDTVariableNode)variable).AppendModalCancelledCode((StringBuilder)code);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AppendVariableModalConfirmedCode(object variable, object code)
		{
			((VariableNode)variable).AppendModalConfirmedCode((StringBuilder)code);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AppendSDTVariableModalConfirmedCode(object variable, object code)
		{
			((SDTVariableNode)variable).AppendModalConfirmedCode((StringBuilder)code);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool ReferencesEqual(object first, object second)
		{
			// The casts make the compiler choose KBObjectReference's own == operator if that type
			// defines one. Comparing the two object arguments directly would only test reference
			// identity.
			return (KBObjectReference)first == (KBObjectReference)second;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetLayoutObjectNotFoundMessage()
		{
			// Message text for a layout reference that cannot be resolved comes from the Messages
			// resources.
			return Messages.PELRETECLayoutObjectNotFound;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetReferenceEntityKey(object reference)
		{
			// The EntityKey read here is the key type that GetCachedLayoutObject expects.
			return ((KBObjectReference)reference).EntityKey;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetCachedLayoutObject(object key, object model)
		{
			// The lookup goes through LayoutObjectCache with both a key and a model, so the key
			// alone is not enough.
			return LayoutObjectCache.GetLayoutObject((EntityKey)key, (KBModel)model);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool IsAbstractLayoutObject(object layout)
		{
			// Returns the layout's IsAbstractLayout flag as a plain bool.
			return ((LayoutObject)layout).IsAbstractLayout;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetNoAbstractFormMessage()
		{
			// Resource message for a layout object without an abstract form.
			return Messages.PELRETECLayoutObjectDoesNotContainAbstractForm;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetLayoutWebFormContent(object layout)
		{
			// Returns the layout's WebFormContent as it stands.
			return ((LayoutObject)layout).WebFormContent;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object CompileXPath(object expression)
		{
			// XPathExpression.Compile throws XPathException for malformed text, so a bad
			// expression fails here rather than at selection time.
			return XPathExpression.Compile((string)expression);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetXPathExpressionText(object expression)
		{
			// The select helpers cast their xpath argument to string, so a compiled expression is
			// passed to them through this Expression text.
			return ((XPathExpression)expression).Expression;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object SelectSingleXmlNode(object node, object xpath)
		{
			// SelectSingleNode returns the first match in document order, or null when nothing
			// matches.
			return ((XmlNode)node).SelectSingleNode((string)xpath);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetNoGlobalGridTableMessage()
		{
			// Resource message for a layout without the global grid table.
			return Messages.PELRETECLayoutNotContainGlobalGridTable;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void RemoveXmlNode(object first, object second)
		{
			// Both arguments are passed on without any cast.
			RemoveNode(first, second);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object SelectXmlNodes(object node, object xpath)
		{
			// SelectNodes returns a list that is empty, not null, when nothing matches.
			return ((XmlNode)node).SelectNodes((string)xpath);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetXmlNodesEnumerator(object nodes)
		{
			// Returns the XmlNodeList enumerator as an untyped object for the next helper.
			return ((XmlNodeList)nodes).GetEnumerator();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetEnumeratorCurrent(object enumerator)
		{
			// Current is valid only after MoveNext on the same enumerator has returned true.
			// Before that, or after the end is reached, reading it is undefined or throws.
			return ((System.Collections.IEnumerator)enumerator).Current;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetXmlNodeAttributes(object node)
		{
			// Attributes is null for node kinds that cannot carry attributes, such as text nodes,
			// so a caller must handle a null result.
			return ((XmlNode)node).Attributes;
		}
	}
}
