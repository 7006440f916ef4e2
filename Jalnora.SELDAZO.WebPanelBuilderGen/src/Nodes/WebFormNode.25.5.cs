/*
 * Adapts the WebForm designer node's layout-building code to XML DOM, designer-model and
 * layout-helper calls through small internal static members that take and return plain object
 * values. Each helper casts its arguments to the concrete type it needs, such as XmlNode,
 * XmlDocument, StringBuilder, KBModel or string, and forwards to a single framework or helper
 * call. A wrong argument type therefore surfaces as an InvalidCastException inside the helper
 * rather than at the caller. Callers combine them in a typical sequence: load or import XML,
 * locate nodes, then replace, append or remove them, and read results back as markup text.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Xml;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The attributes declare the variables, events, user events and controls the node contributes
	// to the generated object, each with a visibility and an object-side name. Three variable
	// names carry the {InternalName} token, while the others use fixed names. The Refresh and
	// Start method definitions pass false as their last argument, and GlobalWizardConfirm passes
	// true.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("WizardData", VariableVisibilityType_Enum.SubKBObject, "WizardData", true)]
	[VariableDef("Guid")]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.SubKBObject, "ServerDateVariable", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.SubKBObject, "ServerNowVariable", true)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.PrivateRef, "Refresh", false)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.PrivateRef, "Start", false)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.SubKBObject, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.SubKBObject, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.SubKBObject, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.SubKBObject, "SavedGridView", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.SubKBObject, "GridStateFilterValue", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.SubKBObject, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.SubKBObject, "WizardItemInCollection", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.SubKBObject, "WizardItemIndex", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.SubKBObject, "WizardStepCompleted", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.SubKBObject, "GridStateKey", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.SubKBObject, "ModalEventProgramName", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.SubKBObject, "ModalEventReturnValues", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.PrivateRef, "K2BT_ModalWindow.OnClose", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.SubKBObject, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.SubKBObject, "TrnContextAtt", false)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.SubKBObject, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.SubKBObject, "GridColumns", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.SubKBObject, "GridColumn", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.SubKBObject, "ColumnTitle", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.PrivateRef, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.PrivateRef, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[VariableDef("Message", VariableVisibilityType_Enum.SubKBObject, "Message", false)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.SubKBObject, "ConfirmMessage", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.SubKBObject, "Window", false)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.SubKBObject, "ModalWindowOrigin", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.SubKBObject, "HttpRequest", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
	[MethodDef("RefreshPage", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.SubKBObject, "ControlsListItem", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.SubKBObject, "CurrentColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.SubKBObject, "AttributeName", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.SubKBObject, "GridConfiguration", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.SubKBObject, "FoundColumn", true)]

	[VariableDef("Session")]

	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.SubKBObject, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.SubKBObject, "PopOverControlsItem", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Standard, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Standard, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Standard, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.SubKBObject, "PopOverSelectedUrl", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.PrivateRef, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.PrivateRef, "PopOver_UC.ClearComponent", true)]

	[VariableDef("OutFile")]

	[MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Standard, ControlVisibilityType_Enum.Public, "K2BT_ConfirmDialog", true)]

	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Standard, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Standard, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Standard, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.SubKBObject, "LineSeparatorControlsListItem", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.SubKBObject, "ConfirmationRequired", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]

	[ControlDef("ModalWindow", ControlType_Enum.Standard, ControlVisibilityType_Enum.Public, "K2BT_ModalWindow", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.Standard, ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator
		, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview
		, LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// Reads Current from a non-generic enumerator, so it is only meaningful after MoveNext has
		// returned true. Passing anything that is not an IEnumerator throws InvalidCastException.
		internal static object GetEnumeratorCurrent(object enumerator)
		{
			return ((IEnumerator)enumerator).Current;
		}
		// Returns the node's attribute collection, which XmlNode reports as null for nodes that
		// are not elements. Callers that index the result should check it first.
		internal static object GetNodeAttributes(object node)
		{
			return ((XmlNode)node).Attributes;
		}
		// Looks an attribute up by its qualified name through the XmlAttributeCollection string
		// indexer. A missing attribute yields null rather than an exception. The name is cast to
		// string, so a null name passes the cast.
		internal static object GetAttributeByName(object attributes, object name)
		{
			return ((XmlAttributeCollection)attributes)[(string)name];
		}
		// Returns the node's Value, which XmlNode defines as null for element and document nodes
		// and as the text for attribute and text nodes.
		internal static object GetNodeValue(object node)
		{
			return ((XmlNode)node).Value;
		}
		// Parses text with int.Parse and no culture argument, so "42" gives 42, and " 42 " also
		// parses because surrounding whitespace is allowed. "4.2" throws FormatException,
		// "3000000000" throws OverflowException, and null throws ArgumentNullException.
		internal static int ParseInt(object text)
		{
			return int.Parse((string)text);
		}
		// Count of an XmlNodeList. A live list from ChildNodes or GetElementsByTagName changes as
		// the document is edited, so a count read before removals can go stale.
		internal static int GetNodeListCount(object nodeList)
		{
			return ((XmlNodeList)nodeList).Count;
		}
		// Returns null when the node is the last child or has no parent, which lets callers walk
		// siblings until null.
		internal static object GetNextSibling(object node)
		{
			return ((XmlNode)node).NextSibling;
		}
		// Null for a node that is detached or is a document, so a result taken before
		// RemoveChildNode differs from one taken after it.
		internal static object GetParentNode(object node)
		{
			return ((XmlNode)node).ParentNode;
		}
		// Removes child from parent and returns the removed node. XmlNode throws ArgumentException
		// if child is not a direct child of parent.
		internal static object RemoveChildNode(object parent, object child)
		{
			return ((XmlNode)parent).RemoveChild((XmlNode)child);
		}
		// The XmlNodeList indexer returns null for an out-of-range index instead of throwing, so a
		// loop running past Count reads null items.
		internal static object GetNodeListItem(object nodeList, int index)
		{
			return ((XmlNodeList)nodeList)[index];
		}
		// The argument order follows XmlNode.ReplaceChild, with the new node first and the old
		// node second, and the replaced node is returned. newChild must belong to the same
		// XmlDocument, which is why nodes from another document go through ImportXmlNode first.
		internal static object ReplaceChildNode(object parent, object newChild, object oldChild)
		{
			return ((XmlNode)parent).ReplaceChild((XmlNode)newChild, (XmlNode)oldChild);
		}
		// ToArray copies the list, so later changes to the List<string> do not show in the
		// returned array.
		internal static object StringListToArray(object list)
		{
			return ((List<string>)list).ToArray();
		}
		// Reads the general setting that decides whether panel titles are generated. It is re-read
		// on every call, so changes to the setting apply to the next call.
		internal static bool GetGeneratePanelTitles()
		{
			return SELDAZOGeneralSettings.GeneratePanelTitles;
		}
		// Returns the resource message for a layout that lacks a title. The error-viewer, global
		// content table, conditional confirm, hidden items and abstract form messages below are
		// fetched the same way.
		internal static object GetLayoutNotContainTitleMessage()
		{
			return Messages.PELRETECLayoutNotContainTitle;
		}
		// Setting Value is valid for attribute, text and similar nodes, but XmlNode throws
		// InvalidOperationException for element nodes.
		internal static void SetNodeValue(object node, object value)
		{
			((XmlNode)node).Value = (string)value;
		}
		// Forwards its three arguments unchanged to ReplaceNode, so their order and types are
		// whatever ReplaceNode expects.
		internal static void CallReplaceNode(object first, object second, object third)
		{
			ReplaceNode(first, second, third);
		}
		internal static object GetLayoutNotContainErrorViewerMessage()
		{
			return Messages.PELRETECLayoutNotContainSELDAZOErrorViewer;
		}
		internal static object GetLayoutNotContainGlobalContentTableMessage()
		{
			return Messages.PELRETECLayoutNotContainGlobalContentTable;
		}
		// Casts to BaseDesignerNode, so it works for any designer node in the tree, not just
		// WebForm nodes.
		internal static object GetNodeChildren(object node)
		{
			return ((BaseDesignerNode)node).Children;
		}
		// Returns the opening fragment of a table row from WebLayoutHelper. Each Begin helper here
		// pairs with the matching End helper, and mixing an unmatched pair breaks the nesting of
		// the generated markup.
		internal static object GetBeginTableRow()
		{
			return WebLayoutHelper.BeginTableRow();
		}
		internal static object GetBeginTableCell()
		{
			return WebLayoutHelper.BeginTableCell();
		}
		// Asks the generator for the abstract web form of the given part. The generator may be
		// this node itself, since WebFormNode implements IAbstractWebFormGenerator.
		internal static object GetAbstractWebFormFrom(object generator, object webFormPart)
		{
			return ((IAbstractWebFormGenerator)generator).GetAbstractWebForm((WebFormPart)webFormPart);
		}
		internal static object GetEndTableCell()
		{
			return WebLayoutHelper.EndTableCell();
		}
		internal static object GetEndTableRow()
		{
			return WebLayoutHelper.EndTableRow();
		}
		// Assigning InnerXml parses the string and replaces all existing children of the node.
		// Malformed markup throws XmlException and leaves the children as they were.
		internal static void SetInnerXml(object node, object xml)
		{
			((XmlNode)node).InnerXml = (string)xml;
		}
		// Returns the KBModel of the designer node, which AppendConfirmAction and
		// AppendModalWindow then take as their model argument.
		internal static object GetNodeModel(object node)
		{
			return ((BaseDesignerNode)node).Model;
		}
		// Appends the confirm action markup for the named element into the supplied StringBuilder
		// and builds no string of its own.
		internal static void AppendConfirmAction(object builder, object model, object name)
		{
			Actions.AppendConfirmActionWebForm((StringBuilder)builder, (KBModel)model, (string)name);
		}
		internal static object GetLayoutNotContainConditionalConfirmMessage()
		{
			return Messages.PELRETECLayoutNotContainConditionalConfirm;
		}
		// LoadXml discards any previous content of the document and throws XmlException on
		// malformed input.
		internal static void LoadXmlDocument(object document, object xml)
		{
			((XmlDocument)document).LoadXml((string)xml);
		}
		// Null when the document has no root element, for example before a successful
		// LoadXmlDocument.
		internal static object GetDocumentElement(object document)
		{
			return ((XmlDocument)document).DocumentElement;
		}
		// Creates a copy owned by the target document but does not insert it, so the result still
		// has to go through AppendChildNode or ReplaceChildNode. With deep false only the node
		// itself is copied, without its children.
		internal static object ImportXmlNode(object document, object node, bool deep)
		{
			return ((XmlDocument)document).ImportNode((XmlNode)node, deep);
		}
		internal static object GetLayoutNotContainHiddenItemsMessage()
		{
			return Messages.PELRETECLayoutNotContainHiddenItems;
		}
		// Opens a section through WebLayoutHelper and needs a closing GetEndSection, with
		// GetBeginSectionItem and GetEndSectionItem pairs nested inside it.
		internal static object GetBeginSection(object first, object second)
		{
			return WebLayoutHelper.BeginSection((string)first, (string)second);
		}
		internal static object GetBeginSectionItem()
		{
			return WebLayoutHelper.BeginSectionItem();
		}
		// Writes the modal window markup into the builder for the given model, passing the two
		// string arguments through in order.
		internal static void AppendModalWindow(object builder, object model, object first, object second)
		{
			ModalWindowHelper.AppendModalWindowWebForm((StringBuilder)builder, (KBModel)model, (string)first, (string)second);
		}
		internal static object GetEndSectionItem()
		{
			return WebLayoutHelper.EndSectionItem();
		}
		internal static object GetEndSection()
		{
			return WebLayoutHelper.EndSection();
		}
		// If child is already in the tree, AppendChild moves it rather than copying it, and a
		// child from another document throws ArgumentException.
		internal static object AppendChildNode(object parent, object child)
		{
			return ((XmlNode)parent).AppendChild((XmlNode)child);
		}
		// OuterXml includes the node's own tags, while InnerXml, set in SetInnerXml, covers only
		// its children.
		internal static object GetOuterXml(object node)
		{
			return ((XmlNode)node).OuterXml;
		}
		internal static object GetLayoutContainsAbstractFormMessage()
		{
			return Messages.PELRETECLayoutObjectContainsAbstractForm;
		}
		// Builds text block markup from three strings, in the order the WebForm TextBlock helper
		// defines.
		internal static object GetTextBlock(object first, object second, object third)
		{
			return Jalnora.Genexus.Common.Helpers.WebForm.TextBlock((string)first, (string)second, (string)third);
		}
		// Passes removeIdAttribute through to AddNode together with the three object arguments,
		// unchanged.
		internal static void CallAddNode(object first, object second, object third, bool removeIdAttribute)
		{
			AddNode(first, second, third, removeIdAttribute);
		}
		internal static object GetErrorViewer(object first, object second)
		{
			return Jalnora.Genexus.Common.Helpers.WebForm.ErrorViewer((string)first, (string)second);
		}
		// Like the other Begin helpers, the returned opening markup needs a matching closing
		// fragment from the caller.
		internal static object GetBeginTable(object first, object second)
		{
			return Jalnora.Genexus.Common.Helpers.WebForm.BeginTable((string)first, (string)second);
		}
		// Uses WebFormHelper.BeginSection rather than WebLayoutHelper.BeginSection, which
		// GetBeginSection calls, so the two produce section markup through different helpers.
		internal static object GetBeginFormSection(object first, object second)
		{
			return WebFormHelper.BeginSection((string)first, (string)second);
		}
	}
}
