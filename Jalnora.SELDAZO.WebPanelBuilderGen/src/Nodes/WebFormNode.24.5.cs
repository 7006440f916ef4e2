/*
 * Exposes a set of static helpers on the web-form designer node, while the attributes on the class
 * register the node type and the variables, controls and events it declares. Each helper is a
 * single statement that forwards to one member of another object: a grid, parser, layout, SDT,
 * variable or XML node. Several return object rather than the callee's own type, so callers must
 * cast before chaining one helper into the next. Examples are the SDT chain and the layout chain
 * (reference, then key, then layout, then content). The helpers hold no state of their own. Any
 * effect lands on the objects or StringBuilder the caller passes in.
 */
using System;
using System.Text;
using System.Collections;
using System.Xml;
using System.Xml.XPath;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.BasicLayout;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.WebPanelBuilderGen.ActionNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.WizardNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.WorkWithNodes;
using Jalnora.SELDAZO.ObjectDesigner.Generator.HelperClasses;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.PopOverNodes;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Location;
using Artech.Architecture.Common.Collections.Generic;
using Artech.Architecture.UI.Framework.Nodes;
using System.Collections.Generic;
using Artech.Architecture.Common.PropTypes;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Validation;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Framework;
using Artech.Udm.Framework.Handlers.EntityDefinitions;
using Artech.Udm.Framework.Structure;
using Artech.Architecture.Common.Descriptors;
using Artech.Common.Framework.References;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using LanviRa.Resources;
using SELDAZO.Packages.Editors.UI.Export.Docx;
using SELDAZO.Packages.PackagesEditors.WP.WPDesigner.Nodes;
using LanviRa.Utils.UI;
using LanviRa.Utils.Helpers;
using Jalnora.SELDAZO.Common.Api.NetSdt;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Registers the node under the type name "WebForm", with its caption taken from the Title
	// property. The VariableDef, ControlDef and MethodDef entries map an internal id to a
	// visibility and a generated name. For example, the id "Start" maps to the public event
	// "Start", and "UserWizardConfirm" maps to the private subroutine 'U_WizardConfirm'. Three
	// filter variable names carry the {InternalName} placeholder, unlike all the other names.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Private, "ModalEventProgramName", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Private, "ModalWindowOrigin", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Private, "ModalEventReturnValues", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
	[VariableDef("Session")]
	[VariableDef("Guid")]
	[VariableDef("OutFile")]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Private, "GridConfiguration", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]


	[ControlDef("PopOverSection", ControlType_Enum.Panel, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Panel, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Panel, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Panel, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Panel, ControlVisibilityType_Enum.Public, "K2BT_ConfirmDialog", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Panel, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Panel, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
	[ControlDef("ModalWindow", ControlType_Enum.Panel, ControlVisibilityType_Enum.Public, "K2BT_ModalWindow", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.Panel, ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent", true)]

	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "PopOver_UC.ClearComponent", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'ConfirmYes'", true)]
	[MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Refresh", false)]
	[MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'ConfirmNo'", true)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Start", false)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ModalWindow.OnClose", true)]

	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm

	{
		// Removes leading and trailing white space, so "  Title " becomes "Title". A null argument
		// throws NullReferenceException, because Trim is called on it directly.
		internal static string TrimText(string text)
		{
			return text.Trim();
		}

		// Writes into the builder the caller supplies, so the caller decides where in the
		// generated code the grid's event code lands.
		internal static void AppendGridEventCode(BaseGridNode grid, StringBuilder code, string eventName)
		{
			grid.AppendGridEventCodeFromLayout(code, eventName);
		}

		// Returns the method's Source as object, so callers must cast it to use it as its real
		// type.
		internal static object GetMethodSource(MethodCode method)
		{
			return method.Source;
		}

		// Returns nothing. Any effect is on the parser passed in, and callers read its text back
		// through GetParserText.
		internal static void DeleteParserBlocks(BasicParser parser, string[] startTokens, string[] endTokens)
		{
			parser.DeleteBlocks(startTokens, endTokens);
		}

		// The region string goes unchanged to ActionLayoutHelper, which builds the slot start
		// expression for that region.
		internal static object GetSlotStartExpression(string region)
		{
			return ActionLayoutHelper.GetSlotStartExpressionForRegion(region);
		}

		internal static object GetParserText(BasicParser parser)
		{
			return parser.Text;
		}

		internal static object GetStandardMethodSource(LayoutContentNode content, string methodName)
		{
			return content.GetStandardMethodSource(methodName);
		}

		internal static object GetDynamicLayout(LayoutContentNode content)
		{
			return content.DynamicLayout;
		}

		// A reference name is resolved against a model, so the same reference can only be named
		// once a KBModel is at hand.
		internal static object GetReferenceName(KBObjectReference reference, KBModel model)
		{
			return reference.GetName(model);
		}

		// Unlike most helpers here, this one keeps the int type, so callers can use the grid's
		// page value in arithmetic without casting.
		internal static int GetGridPageValue(BaseGridNode grid)
		{
			return grid.GetPageValue();
		}

		// Returns the grid's own decision on whether rows-per-page code is generated.
		internal static bool ShouldGenerateRowsPerPage(BaseGridNode grid)
		{
			return grid.ShouldGenerateRowsPerPage();
		}

		// string.Concat treats null arguments as empty strings. For example, ("a", null, "b", "c")
		// gives "abc", not an exception.
		internal static string ConcatStrings(string first, string second, string third, string fourth)
		{
			return string.Concat(first, second, third, fourth);
		}

		// Appends the separator's initialization code to the caller's builder, after whatever the
		// builder already holds.
		internal static void AppendLineSeparatorInitializationCode(LineSeparatorNode separator, StringBuilder code)
		{
			separator.AppendLineSeparatorInitializtionCode(code);
		}

		// BasedOnSDT and BasedOnSDTLevel are read by two separate helpers, so a caller needing
		// both makes two calls on the same attributes node.
		internal static object GetBasedOnSDT(AttributesNode attributes)
		{
			return attributes.BasedOnSDT;
		}

		internal static object GetBasedOnSDTLevel(AttributesNode attributes)
		{
			return attributes.BasedOnSDTLevel;
		}

		// Passes through the grid's answer on whether it defines its own SDT.
		internal static bool GridDefinesSDT(BaseGridNode grid)
		{
			return grid.GridDefinesSDT();
		}

		internal static bool ShouldGenerateNewCheckAll(BaseGridNode grid)
		{
			return grid.ShouldGenerateNewCheckAll();
		}

		// Exposes the grid's PersistSelectedRows flag. UpdateGridRefreshVariables below forwards
		// to a callee named for the case where selected rows are not persisted.
		internal static bool GetPersistSelectedRows(BaseGridNode grid)
		{
			return grid.PersistSelectedRows;
		}

		// Appends to the caller's builder; the grid decides what refresh-variable code to write.
		internal static void UpdateGridRefreshVariables(BaseGridNode grid, StringBuilder code)
		{
			grid.UpdateGridRefreshVariablesWhenNoPersistence(code);
		}

		// Reads the internal id of a MethodDef attribute such as the ones on this class, for
		// example "ConfirmYes" or "ModalWindowCloseEvent".
		internal static object GetMethodInternalId(MethodDefAttribute method)
		{
			return method.InternalId;
		}

		// Appends the wizard's Start-event code to the caller's builder.
		internal static void AppendWizardStartCode(WizardMainNode wizard, StringBuilder code)
		{
			wizard.AppendStartCode(code);
		}

		// The path is interpreted by the designer node's SelectSingleElement, and the match comes
		// back as object.
		internal static object SelectSingleDesignerElement(BaseDesignerNode node, string path)
		{
			return node.SelectSingleElement(path);
		}

		// First link of a chain: the structure returned here is object and must be cast to
		// SDTStructurePart before GetStructureRoot accepts it. From there, a level typed as
		// LeafItem of SDTLevelEntity goes to GetLevelName.
		internal static object GetSDTStructure(SDT sdt)
		{
			return sdt.SDTStructure;
		}

		internal static object GetStructureRoot(SDTStructurePart structure)
		{
			return structure.Root;
		}

		// Returns the level's Name as object. It is the last step of the SDT chain that starts at
		// GetSDTStructure.
		internal static object GetLevelName(LeafItem<SDTLevelEntity> level)
		{
			return level.Name;
		}

		// WebFormNode itself implements IPopOverGenerator, so it can pass itself here. That
		// matches the PopOverActivateComponent event declared on the class.
		internal static object GeneratePopOverActivateComponent(IPopOverGenerator generator)
		{
			return PopOverHelper.GeneratePopOverActivateComponent(generator);
		}

		// Counterpart of the activate helper, tied to the PopOverClearComponent event declared on
		// the class.
		internal static object GeneratePopOverClearComponent(IPopOverGenerator generator)
		{
			return PopOverHelper.GeneratePopOverClearComponent(generator);
		}

		// The cancelled and confirmed helpers come in pairs, one for VariableNode and one for
		// SDTVariableNode. Each forwards to the matching method on its own type.
		internal static void AppendVariableModalCancelledCode(VariableNode variable, StringBuilder code)
		{
			variable.AppendModalCancelledCode(code);
		}

		internal static void AppendSDTVariableModalCancelledCode(SDTVariableNode variable, StringBuilder code)
		{
			variable.AppendModalCancelledCode(code);
		}

		// Appends the variable's code for the modal-confirmed case to the caller's builder.
		internal static void AppendVariableModalConfirmedCode(VariableNode variable, StringBuilder code)
		{
			variable.AppendModalConfirmedCode(code);
		}

		internal static void AppendSDTVariableModalConfirmedCode(SDTVariableNode variable, StringBuilder code)
		{
			variable.AppendModalConfirmedCode(code);
		}

		// Uses the == operator of the declared type KBObjectReference. If that type defines no
		// overload, this is identity, so two distinct but equal instances compare false, while two
		// nulls compare true.
		internal static bool AreSameReference(KBObjectReference first, KBObjectReference second)
		{
			return first == second;
		}

		// Returns the resource message for a layout object that cannot be found, for use in the
		// layout lookup chain below.
		internal static string GetLayoutObjectNotFoundMessage()
		{
			return Messages.PELRETECLayoutObjectNotFound;
		}

		// Start of the layout chain: the key comes back as object and must be cast to EntityKey
		// before GetLayoutObject accepts it.
		internal static object GetReferenceEntityKey(KBObjectReference reference)
		{
			return reference.EntityKey;
		}

		// The lookup goes through LayoutObjectCache and needs both the key and the model.
		internal static object GetLayoutObject(EntityKey key, KBModel model)
		{
			return LayoutObjectCache.GetLayoutObject(key, model);
		}

		// Callers can test this flag before reading WebFormContent. GetNoAbstractFormMessage
		// supplies the matching message when the layout is not abstract.
		internal static bool IsAbstractLayout(LayoutObject layout)
		{
			return layout.IsAbstractLayout;
		}

		internal static string GetNoAbstractFormMessage()
		{
			return Messages.PELRETECLayoutObjectDoesNotContainAbstractForm;
		}

		// Returns the layout's web form content as object.
		internal static object GetWebFormContent(LayoutObject layout)
		{
			return layout.WebFormContent;
		}

		// Compiling parses the XPath once for reuse. A malformed expression throws XPathException
		// here rather than at selection time.
		internal static XPathExpression CompileXPath(string xpath)
		{
			return XPathExpression.Compile(xpath);
		}

		// Returns the source text the expression was compiled from.
		internal static string GetXPathExpressionText(XPathExpression expression)
		{
			return expression.Expression;
		}

		// Returns null when nothing matches, so callers must check the result before using it.
		internal static XmlNode SelectSingleXmlNode(XmlNode node, string xpath)
		{
			return node.SelectSingleNode(xpath);
		}

		// Returns the resource message for a layout that lacks a global grid table.
		internal static string GetNoGlobalGridTableMessage()
		{
			return Messages.PELRETECLayoutNotContainGlobalGridTable;
		}

		// Both arguments are untyped and pass straight to RemoveNode, which decides what is
		// removed from where.
		internal static void RemoveXmlNode(object node, object target)
		{
			RemoveNode(node, target);
		}

		// Evaluates the XPath relative to the given node, and returns the matches in document
		// order.
		internal static XmlNodeList SelectXmlNodes(XmlNode node, string xpath)
		{
			return node.SelectNodes(xpath);
		}

		internal static IEnumerator GetNodesEnumerator(XmlNodeList nodes)
		{
			// The enumerator is non-generic, so each item is object and must be cast to XmlNode.
			return nodes.GetEnumerator();
		}
	}
}
