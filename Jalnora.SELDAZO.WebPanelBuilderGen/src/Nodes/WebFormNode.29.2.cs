/*
 * Adds a set of static forwarding helpers to the WebFormNode designer class, covering the XML DOM,
 * XPath, layout objects, resource messages and layout markup. Each helper takes untyped
 * System.Object arguments, casts them to the concrete type it needs, and makes one call or
 * property access, returning reference results typed as System.Object. Passing an argument of the
 * wrong type throws InvalidCastException at the cast, and passing null throws
 * NullReferenceException once a member is used. None of the helpers keeps state, so they can be
 * called in any order, but callers must keep track of which concrete type each returned object
 * holds.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Common.Framework.Actions;
using Jalnora.Common.Collections;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.SD.Security;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UI;
using Jalnora.SELDAZO.Common.Generation.CodeNodes;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;

using Jalnora.Architecture.Common.Objects;

using Jalnora.Architecture.Common.Descriptors;

using Jalnora.Elderen.Common;
using Jalnora.Elderen.Common.Parts;
using Jalnora.Elderen.Common.Entities.Collections;
using Jalnora.Elderen.Common.Entities;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Common.Diagnostics;
using Jalnora.SELDAZO.ObjectDesigner.Source;
using Jalnora.SELDAZO.ObjectDesigner.Menu;
using Jalnora.Common;
using Jalnora.Common.Controls;
using Jalnora.Common.Helpers;
using Jalnora.Common.Properties;
using Jalnora.Common.Util;

using Jalnora.Udm.Framework;
using Jalnora.Common.Services;
using Jalnora.Architecture.Common.Events;
using Jalnora.Elderen.Common.Types;
using Jalnora.Common.Message;
using Jalnora.SELDAZO.Common.CodeParseHelper.JavaScript;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Engine;
using Jalnora.SELDAZO.ObjectDesigner.Predefined;


using System.ComponentModel.Design;
using Jalnora.Architecture.Common.Wrappers;
using Jalnora.Common.Exceptions;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner.GeneratorCodeParser.Definitions;
using Jalnora.SELDAZO.ObjectDesigner.GeneratorCodeParser.Engine;
using Jalnora.SELDAZO.Common.ControlHelpers.Transformers;

using Jalnora.SELDAZO.Common.Helpers.PopOver;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The attributes declare, by name, the controls, variables and methods attached to this node,
    // with the fourth argument giving the name as generated; entries such as the filter-value
    // variables keep an {InternalName} placeholder inside that string, and each entry ends with a
    // boolean flag whose effect is decided by the code that reads these attributes.
    [ControlDef("ModalWebComponent", ControlType_Enum.Form, ControlVisibilityType_Enum.None, "K2BT_ModalWindowComponent", true)]
    [ControlDef("ModalWindow", ControlType_Enum.Form, ControlVisibilityType_Enum.None, "K2BT_ModalWindow", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Form, ControlVisibilityType_Enum.None, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Form, ControlVisibilityType_Enum.None, "ContextHelpUserControl", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Form, ControlVisibilityType_Enum.None, "LineSeparatorUserControl", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Form, ControlVisibilityType_Enum.None, "PopOver_WC", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Form, ControlVisibilityType_Enum.None, "PopOver_UC", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Form, ControlVisibilityType_Enum.None, "PopOver_Section", true)]

    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Private, "ModalWindowOrigin", true)]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Start", false)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Private, "ModalEventProgramName", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Private, "ModalEventReturnValues", true)]
    [MethodDef("StartPage", MethodType_Enum.Custom, MethodVisibilityType_Enum.Protected, "'U_StartPage'", false)]
    [MethodDef("OpenPage", MethodType_Enum.Custom, MethodVisibilityType_Enum.Protected, "'U_OpenPage'", false)]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Refresh", false)]
    [NodeDefinition("WebForm", false, "WebPanel", InternalNameVisible = false, CaptionProperties = "Title")]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "PopOver_UC.ClearComponent", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "PopOver_UC.ActivateComponent", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.Form, ControlVisibilityType_Enum.None, "K2BT_ConfirmDialog", true)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ModalWindow.OnClose", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Custom, MethodVisibilityType_Enum.Protected, "'U_WizardConfirm'", true)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDef("RefreshPage", MethodType_Enum.Custom, MethodVisibilityType_Enum.Protected, "'U_RefreshPage'", false)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Default, "GridState", true)]
    [VariableDef("OutFile")]
    [VariableDef("Session")]
    [VariableDef("Guid")]
    [VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
    [VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Default, "ControlsList", true)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
    [VariableDef("HttpRequest")]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Default, "ActivityListItem", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Default, "MultiRowCurrentIndex", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Default, "LineSeparatorControlsList", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Default, "ActivityList", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Default, "InCollection", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Default, "ConfirmationSubId", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Private, "GridConfiguration", true)]
    public partial class WebFormNode : BaseDesignerRootNode, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IVariablesGenerator, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        // All the helpers below are marked NoInlining, so the JIT keeps each one as its own call
        // rather than folding its body into the caller.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static System.Object GetReferenceEntityKey(System.Object a)
        {
            // A null reference passes the cast but fails on the EntityKey access with
            // NullReferenceException; any other non-KBObjectReference argument fails at the cast.
            return ((KBObjectReference)a).EntityKey;
        }

        // Looks up a layout object from an entity key and a model, in that argument order; what
        // the lookup returns when nothing matches depends on LayoutObjectCache.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static System.Object GetCachedLayoutObject(System.Object a, System.Object b)
        {
            return LayoutObjectCache.GetLayoutObject((EntityKey)a, (KBModel)b);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static System.Boolean IsAbstractLayoutObject(System.Object a)
        {
            // Reads the abstract-layout flag of a layout object, typically one obtained through
            // GetCachedLayoutObject, which returns its result as System.Object.
            return ((LayoutObject)a).IsAbstractLayout;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static System.Object GetNoAbstractFormMessage()
        {
            // Returns the resource message for a layout object that has no abstract form; the
            // message getters only fetch text and do not test the layout themselves.
            return Messages.PELRETECLayoutObjectDoesNotContainAbstractForm;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static System.Object GetWebFormContent(System.Object a)
        {
            // Returns the web form content of a layout object as System.Object; its concrete type
            // comes from LayoutObject.WebFormContent.
            return ((LayoutObject)a).WebFormContent;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static System.Object CompileXPath(System.Object a)
        {
            // XPathExpression.Compile parses the string at once, so malformed XPath throws
            // XPathException here rather than later when the expression is evaluated.
            return System.Xml.XPath.XPathExpression.Compile((System.String)a);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static System.Object GetXPathText(System.Object a)
        {
            // Returns the source text of a compiled expression, which lets the string-based
            // selectors below use an expression compiled through CompileXPath.
            return ((System.Xml.XPath.XPathExpression)a).Expression;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static System.Object SelectSingleXmlNode(System.Object a, System.Object b)
        {
            // SelectSingleNode returns the first match in document order, or null when nothing
            // matches, so callers must check for null before passing the result to the other node
            // helpers.
            return ((System.Xml.XmlNode)a).SelectSingleNode((System.String)b);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static System.Object GetNoGlobalGridTableMessage()
        {
            // Returns the resource message used when the layout has no global grid table.
            return Messages.PELRETECLayoutNotContainGlobalGridTable;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void CallRemoveNode(System.Object a, System.Object b)
        {
            // Forwards to the class's static RemoveNode with the same two arguments in the same
            // order.
            RemoveNode(a, b);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static System.Object SelectXmlNodes(System.Object a, System.Object b)
        {
            // SelectNodes returns an XmlNodeList that is empty, not null, when nothing matches, so
            // GetNodeListCount returns 0 in that case.
            return ((System.Xml.XmlNode)a).SelectNodes((System.String)b);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static System.Object GetNodeListEnumerator(System.Object a)
        {
            // The returned enumerator starts before the first node; MoveNext must be called on it
            // before GetEnumeratorCurrent reads a value.
            return ((System.Xml.XmlNodeList)a).GetEnumerator();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static System.Object GetEnumeratorCurrent(System.Object a)
        {
            // Reading Current before the first MoveNext, or after MoveNext has returned false, is
            // not valid for the enumerator.
            return ((System.Collections.IEnumerator)a).Current;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static System.Object GetXmlAttributes(System.Object a)
        {
            // XmlNode.Attributes is null for nodes that are not elements, such as text nodes, and
            // GetXmlAttribute would then fail at the indexer.
            return ((System.Xml.XmlNode)a).Attributes;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static System.Object GetXmlAttribute(System.Object a, System.Object b)
        {
            // The string indexer looks an attribute up by qualified name and returns null when the
            // element has no such attribute.
            return ((System.Xml.XmlAttributeCollection)a)[(System.String)b];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static System.Object GetXmlNodeValue(System.Object a)
        {
            // Value holds the text of attribute and text nodes and is null for element nodes, so
            // read attributes through GetXmlAttribute first.
            return ((System.Xml.XmlNode)a).Value;
        }

        // Int32.Parse uses the current culture; a null string throws ArgumentNullException,
        // non-numeric text throws FormatException, and a value outside the int range, such as
        // "3000000000", throws OverflowException.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int ParseInteger(System.Object a)
        {
            return System.Int32.Parse((System.String)a);
        }

        // Reads the list's Count; for a list from SelectNodes this is 0 when the XPath matched
        // nothing.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetNodeListCount(System.Object a)
        {
            return ((System.Xml.XmlNodeList)a).Count;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static System.Object GetNextSibling(System.Object a)
        {
            // Returns null for the last child of its parent, which is how a sibling walk knows it
            // has reached the end.
            return ((System.Xml.XmlNode)a).NextSibling;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static System.Object GetParentXmlNode(System.Object a)
        {
            // Returns null for a node that has no parent, for example a node created or imported
            // but not yet inserted.
            return ((System.Xml.XmlNode)a).ParentNode;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static System.Object RemoveXmlChild(System.Object a, System.Object b)
        {
            // The parent is the first argument and the child the second; RemoveChild throws
            // ArgumentException if the second node is not a child of the first, and returns the
            // removed node.
            return ((System.Xml.XmlNode)a).RemoveChild((System.Xml.XmlNode)b);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static System.Object GetNodeListItem(System.Object a, int b)
        {
            // The XmlNodeList indexer returns null for an index outside 0 to Count - 1 instead of
            // throwing, so a loop from 0 to GetNodeListCount stays in range.
            return ((System.Xml.XmlNodeList)a)[b];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static System.Object ReplaceXmlChild(System.Object a, System.Object b, System.Object c)
        {
            // Argument order follows XmlNode.ReplaceChild: b is the new node and c is the node
            // being replaced, and the replaced node is returned; the new node must belong to the
            // same document, which is what ImportXmlNode provides.
            return ((System.Xml.XmlNode)a).ReplaceChild((System.Xml.XmlNode)b, (System.Xml.XmlNode)c);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static System.Object StringListToArray(System.Object a)
        {
            // ToArray copies the list, so changes made to the list later do not show up in the
            // returned array.
            return ((System.Collections.Generic.List<System.String>)a).ToArray();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static System.Boolean GetGeneratePanelTitles()
        {
            // Reads the panel-title setting from SELDAZOGeneralSettings each time it is called.
            return SELDAZOGeneralSettings.GeneratePanelTitles;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static System.Object GetNoTitleMessage()
        {
            // Returns the resource message used when the layout has no title.
            return Messages.PELRETECLayoutNotContainTitle;
        }

        // Setting Value works for attribute and text nodes; on an element node XmlNode.Value
        // throws InvalidOperationException, so attributes must be reached through GetXmlAttribute
        // first.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetXmlNodeValue(System.Object a, System.Object b)
        {
            ((System.Xml.XmlNode)a).Value = (System.String)b;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void CallReplaceNode(System.Object a, System.Object b, System.Object c)
        {
            // Forwards to the class's static ReplaceNode with all three arguments passed on in the
            // same order.
            ReplaceNode(a, b, c);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static System.Object GetNoErrorViewerMessage()
        {
            // Returns the resource message used when the layout has no error viewer.
            return Messages.PELRETECLayoutNotContainSELDAZOErrorViewer;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static System.Object GetNoGlobalContentTableMessage()
        {
            // Returns the resource message used when the layout has no global content table.
            return Messages.PELRETECLayoutNotContainGlobalContentTable;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static System.Object GetNodeChildren(System.Object a)
        {
            // Returns the child collection of any designer node, not only of a WebFormNode, as an
            // untyped object.
            return ((BaseDesignerNode)a).Children;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static System.Object GetBeginTableRow()
        {
            // Returns the markup WebLayoutHelper produces to open a table row; GetEndTableRow
            // supplies the closing piece.
            return WebLayoutHelper.BeginTableRow();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static System.Object GetBeginTableCell()
        {
            // Returns WebLayoutHelper's opening markup for a table cell; GetEndTableCell supplies
            // the closing piece.
            return WebLayoutHelper.BeginTableCell();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static System.Object GetAbstractWebFormOf(System.Object a, System.Object b)
        {
            // The call goes through the IAbstractWebFormGenerator interface, so the first argument
            // can be any node implementing it, including a WebFormNode itself, and the second must
            // be a WebFormPart.
            return ((IAbstractWebFormGenerator)a).GetAbstractWebForm((WebFormPart)b);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static System.Object GetEndTableCell()
        {
            // Returns WebLayoutHelper's closing markup for a table cell.
            return WebLayoutHelper.EndTableCell();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static System.Object GetEndTableRow()
        {
            // Returns WebLayoutHelper's closing markup for a table row.
            return WebLayoutHelper.EndTableRow();
        }

        // Setting InnerXml parses the string and replaces every existing child of the node with
        // the result; malformed markup throws XmlException.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetInnerXml(System.Object a, System.Object b)
        {
            ((System.Xml.XmlNode)a).InnerXml = (System.String)b;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AppendConfirmAction(System.Object a, System.Object b, System.Object c)
        {
            // Appends the confirm action's web form markup to the StringBuilder passed first,
            // using the model and the string in that order.
            CommonGenerationHelpers.Actions.AppendConfirmActionWebForm((System.Text.StringBuilder)a, (KBModel)b, (System.String)c);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static System.Object GetNoConditionalConfirmMessage()
        {
            // Returns the resource message used when the layout has no conditional confirm dialog.
            return Messages.PELRETECLayoutNotContainConditionalConfirm;
        }

        // LoadXml replaces the document's whole content with the parsed string; malformed XML
        // throws XmlException.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void LoadXmlDocument(System.Object a, System.Object b)
        {
            ((System.Xml.XmlDocument)a).LoadXml((System.String)b);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static System.Object GetDocumentElement(System.Object a)
        {
            // DocumentElement is the root element of the document, or null if the document has
            // none.
            return ((System.Xml.XmlDocument)a).DocumentElement;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static System.Object ImportXmlNode(System.Object a, System.Object b, System.Boolean c)
        {
            // ImportNode makes a copy of a node from another document that is owned by this
            // document, with the boolean choosing a deep copy of its children; the copy has no
            // parent until it is inserted, for example through ReplaceXmlChild.
            return ((System.Xml.XmlDocument)a).ImportNode((System.Xml.XmlNode)b, c);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static System.Object GetNoHiddenItemsMessage()
        {
            // Returns the resource message used when the layout has no hidden items element.
            return Messages.PELRETECLayoutNotContainHiddenItems;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static System.Object GetBeginSection(System.Object a, System.Object b)
        {
            // Passes its two strings to WebLayoutHelper.BeginSection in the order given and
            // returns the markup that opens the section.
            return WebLayoutHelper.BeginSection((System.String)a, (System.String)b);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static System.Object GetBeginSectionItem()
        {
            // Returns WebLayoutHelper's opening markup for a section item, which GetEndSectionItem
            // closes.
            return WebLayoutHelper.BeginSectionItem();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AppendModalWindow(System.Object a, System.Object b, System.Object c, System.Object d)
        {
            // Appends the modal window markup to the StringBuilder passed first, passing on the
            // model and both strings in the order given.
            ModalWindowHelper.AppendModalWindowWebForm((System.Text.StringBuilder)a, (KBModel)b, (System.String)c, (System.String)d);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static System.Object GetEndSectionItem()
        {
            // Returns WebLayoutHelper's closing markup for a section item.
            return WebLayoutHelper.EndSectionItem();
        }
    }
}
