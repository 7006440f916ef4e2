/*
 * Declares a web form root node for the object designer, with many generator interfaces. The
 * attributes on the class list the variables, controls, events and subroutines this node defines.
 * The body is a set of internal static helpers, each marked NoInlining. They take untyped object
 * arguments, cast them to XML DOM, StringBuilder, designer node or interface types, and forward to
 * a single library member, static setting or resource message. No helper keeps state; each reads
 * or changes only the objects it is given, or returns a static value.
 */
using System;
using System.Text;
using System.Linq;
using System.Xml;

using System.Collections.Generic;

using Artech.Common.Diagnostics;
using Artech.Common.Framework.Selection;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.VariableCollections;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.Rules;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Permissions;
using Artech.Common.Properties;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Tools;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;

using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CodeParseHelper.Host;
using Jalnora.SELDAZO.Common.CodeParseHelper.Scripts;

using Jalnora.SELDAZO.ObjectDesigner.Interop;

using Jalnora.SELDAZO.Common.CommonGenerationHelpers;

using LanviRa.Utils;
using LanviRa.Resources;
using LanviRa.Utils.UI;
using Jalnora.SELDAZO.Common.Batch;
using Jalnora.SELDAZO.Common.Entities.PELRETEC;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common.Helpers.PopOver;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each VariableDef gives a definition name, a visibility, a name string and a flag. Five of
	// them (Session, Guid, OutFile, ActivityLogProperty, ActivityLogProperties) pass only the
	// definition name. Three names (K2BFilterValuesSDTItem, K2BFilterValuesSDT,
	// MultipleFilterItem) carry an {InternalName} token in the name string, unlike the rest.
	// MethodDef names follow GeneXus event syntax: quoted for user events and subroutines,
	// Control.Event for control events, GlobalEvents.Name for global events, and bare Start and
	// Refresh. Those two, StartPage, OpenPage and RefreshPage are the only entries whose flag is
	// false.
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Internal, "PopOverControlsItem", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Internal, "PopOverControls", true)]
	[VariableDef("Session")]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
	[VariableDef("Guid")]
	[VariableDef("OutFile")]
	[VariableDef("Window", VariableVisibilityType_Enum.Internal, "Window", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Internal, "GridStateKey", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Internal, "GridConfiguration", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Internal, "ColumnTitle", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Internal, "CurrentColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Internal, "GridColumns", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Internal, "GridColumn", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Internal, "WizardMainSDT", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Internal, "WizardData", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Internal, "WizardItemIndex", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Internal, "WizardStepCompleted", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Internal, "FoundColumn", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Internal, "WizardItemInCollection", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Internal, "AttributeName", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Internal, "GridColumnSelectedByDefault", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Internal, "ModalEventProgramName", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Internal, "ModalEventReturnValues", true)]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Internal, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Internal, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Internal, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Internal, "ModalWindowOrigin", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Internal, "PopOverSelectedUrl", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Internal, "GridStateFilterValue", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Internal, "ServerDateVariable", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Internal, "ServerNowVariable", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Internal, "SavedGridView", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Internal, "ControlsListItem", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Internal, "ConfirmMessage", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Internal, "ConfirmationRequired", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Internal, "LineSeparatorControlsListItem", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Internal, "HttpRequest", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Internal, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Internal, "TrnContextAtt", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Internal, "Message", false)]
	[ControlDef("ModalWebComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent", true)]
	[ControlDef("ModalWindow", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "K2BT_ModalWindow", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "K2BT_ConfirmDialog", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_WizardConfirm'", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.K2B_WizardConfirm", true)]
	[MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_OpenPage'", false)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Refresh", false)]
	[MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_StartPage'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Start", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	public partial class WebFormNode : ObjectDesigner.UDM.BaseDesignerRootNode,
		IVariablesGenerator,
		IMethodsGenerator,
		IRulesGenerator,
		IWebFormGenerator,
		IVariablesDefinitionGenerator,
		Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands,
		INodeGetDefaultValue,
		INodeIsVisibleProperty,
		IAbstractWebFormGenerator,
		ISelectWebFormGenerator,
		ILanviRaPreview,
		IHTMLFormProcessor,
		IDynamicVariablesGenerator,
		IPopOverGenerator,
		Jalnora.SELDAZO.Common.IForm
	{
		// NoInlining tells the JIT never to inline this method, so each helper stays a separate
		// frame in stack traces. Because the parameters are object, a wrong argument type fails
		// with InvalidCastException at the cast. Current is only meaningful after MoveNext has
		// returned true.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetEnumeratorCurrent(object a)
		{
			return ((System.Collections.IEnumerator)a).Current;
		}
		// Attributes is null for any node that is not an element, such as text or comment nodes. A
		// caller that passes the result on to GetAttributeByName therefore needs a null check
		// first.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetNodeAttributes(object a)
		{
			return ((System.Xml.XmlNode)a).Attributes;
		}
		
		// The string indexer matches the attribute's qualified name. It returns null when no
		// attribute has that name, rather than throwing.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetAttributeByName(object a, object b)
		{
			return ((System.Xml.XmlAttributeCollection)a)[(string)b];
		}
		
		// Value is null for element and document nodes; attribute, text and comment nodes return
		// their text. Read an attribute's value by passing the attribute node here, not its owning
		// element.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetNodeValue(object a)
		{
			return ((System.Xml.XmlNode)a).Value;
		}
		
		// int.Parse uses the current culture and accepts surrounding whitespace and a leading
		// sign. For example, " -7 " gives -7. A non-numeric string throws FormatException, and
		// "2147483648" throws OverflowException because it exceeds Int32.MaxValue.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static int ParseInteger(object a)
		{
			return int.Parse((string)a);
		}
		
		// Count reflects the list as evaluated by the XmlNodeList implementation. Removing nodes
		// from the tree while indexing by count can skip items.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static int GetNodeListCount(object a)
		{
			return ((System.Xml.XmlNodeList)a).Count;
		}
		
		// NextSibling is null for the last child, which is the usual end condition when walking
		// siblings one by one.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetNextSibling(object a)
		{
			return ((System.Xml.XmlNode)a).NextSibling;
		}
		
		// ParentNode is null for the document itself, for nodes not yet attached, and for
		// attribute nodes. An attribute's owner is not reachable this way.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetParentNode(object a)
		{
			return ((System.Xml.XmlNode)a).ParentNode;
		}
		
		// RemoveChild returns the removed node, which still belongs to the same document and can
		// be appended elsewhere. It throws ArgumentException if b is not a child of a.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object RemoveChildNode(object a, object b)
		{
			return ((System.Xml.XmlNode)a).RemoveChild((System.Xml.XmlNode)b);
		}
		
		// The XmlNodeList indexer returns null for an index at or past Count instead of throwing.
		// For example, index 3 on a two-item list gives null.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetNodeListItem(object a, int b)
		{
			return ((System.Xml.XmlNodeList)a)[b];
		}
		
		// Argument order matters: b is the new node and c is the node being replaced, matching
		// XmlNode.ReplaceChild(newChild, oldChild). The return value is the old node c. A new node
		// from another XmlDocument must first be imported, for instance through ImportXmlNode, or
		// the call throws ArgumentException.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ReplaceChildNode(object a, object b, object c)
		{
			return ((System.Xml.XmlNode)a).ReplaceChild((System.Xml.XmlNode)b,(System.Xml.XmlNode)c);
		}
		
		// ToArray copies the list into a new array, so later changes to the list do not affect the
		// returned array.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object StringListToArray(object a)
		{
			return ((System.Collections.Generic.List<string>)a).ToArray();
		}
		
		// Reads the static GeneratePanelTitles setting at the time of each call.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool GetGeneratePanelTitles()
		{
			return K2BGeneralSettings.GeneratePanelTitles;
		}
		
		// Returns a resource string typed as object, so the caller casts it back to string before
		// use.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetLayoutNotContainTitleMessage()
		{
			return LanviRa.Resources.Messages.PELRETECLayoutNotContainTitle;
		}
		
		// Setting Value on an element or document node throws InvalidOperationException. Use
		// SetInnerXml to change an element's content.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetNodeValue(object a,object b)
		{
			((System.Xml.XmlNode)a).Value=(string)b;
		}
		
		// Casts a and c to BaseDesignerNode and b to XmlNode, then passes them to ReplaceNode in
		// the same order.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void CallReplaceNode(object a,object b,object c)
		{
			ReplaceNode((ObjectDesigner.UDM.BaseDesignerNode)a,(System.Xml.XmlNode)b,(ObjectDesigner.UDM.BaseDesignerNode)c);
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetLayoutNotContainErrorViewerMessage()
		{
			return LanviRa.Resources.Messages.PELRETECLayoutNotContainK2BErrorViewer;
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetLayoutNotContainGlobalContentTableMessage()
		{
			return LanviRa.Resources.Messages.PELRETECLayoutNotContainGlobalContentTable;
		}
		
		// Returns the designer node's Children collection itself as object, not a copy.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetNodeChildren(object a)
		{
			return ((ObjectDesigner.UDM.BaseDesignerNode)a).Children;
		}
		
		// Returns the row-opening fragment from WebLayoutHelper. GetEndTableRow returns its
		// closing counterpart.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetBeginTableRow()
		{
			return WebLayoutHelper.BeginTableRow();
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetBeginTableCell()
		{
			return WebLayoutHelper.BeginTableCell();
		}
		
		// Casts a to the designer-interop IAbstractWebFormGenerator interface and b to
		// WebFormPart, then returns whatever GetAbstractWebForm builds. An object that does not
		// implement the interface fails at the cast.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetAbstractWebFormFrom(object a,object b)
		{
			return ((ObjectDesigner.Interop.IAbstractWebFormGenerator)a).GetAbstractWebForm((Jalnora.Genexus.Common.Parts.WebFormPart)b);
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetEndTableCell()
		{
			return WebLayoutHelper.EndTableCell();
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetEndTableRow()
		{
			return WebLayoutHelper.EndTableRow();
		}
		
		// Setting InnerXml parses b as a markup fragment and replaces all existing children of a.
		// Malformed markup throws XmlException.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetInnerXml(object a,object b)
		{
			((System.Xml.XmlNode)a).InnerXml=(string)b;
		}
		
		// Forwards the builder, model and string to Actions.AppendConfirmActionWebForm, which
		// writes into the given StringBuilder.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void AppendConfirmAction(object a,object b,object c)
		{
			Jalnora.SELDAZO.Common.CommonGenerationHelpers.Actions.AppendConfirmActionWebForm((System.Text.StringBuilder)a,(KBModel)b,(string)c);
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetLayoutNotContainConditionalConfirmMessage()
		{
			return LanviRa.Resources.Messages.PELRETECLayoutNotContainConditionalConfirm;
		}
		
		// LoadXml replaces the whole document content with the parsed string. The string must be
		// well formed with a single root element, or XmlException is thrown.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void LoadXmlDocument(object a,object b)
		{
			((System.Xml.XmlDocument)a).LoadXml((string)b);
		}
		
		// DocumentElement is null when the document has no root element, for instance before any
		// load.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetDocumentElement(object a)
		{
			return ((System.Xml.XmlDocument)a).DocumentElement;
		}
		
		// ImportNode copies b into document a's context but does not attach it. The result still
		// has to be appended or used in ReplaceChildNode. When c is true, the whole subtree is
		// copied; when false, only the node and, for elements, its attributes. Importing a
		// document node throws InvalidOperationException.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ImportXmlNode(object a,object b,bool c)
		{
			return ((System.Xml.XmlDocument)a).ImportNode((System.Xml.XmlNode)b,c);
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetLayoutNotContainHiddenItemsMessage()
		{
			return LanviRa.Resources.Messages.PELRETECLayoutNotContainHiddenItems;
		}
		
		// Passes the two strings to WebLayoutHelper.BeginSection. The section item and end helpers
		// below return the related fragments.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetBeginSection(object a,object b)
		{
			return WebLayoutHelper.BeginSection((string)a,(string)b);
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetBeginSectionItem()
		{
			return WebLayoutHelper.BeginSectionItem();
		}
		
		// Forwards the builder, model and two strings, in that order, to
		// ModalWindowHelper.AppendModalWindowWebForm.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void AppendModalWindow(object a,object b,object c,object d)
		{
			ModalWindowHelper.AppendModalWindowWebForm((System.Text.StringBuilder)a,(KBModel)b,(string)c,(string)d);
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetEndSectionItem()
		{
			return WebLayoutHelper.EndSectionItem();
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetEndSection()
		{
			return WebLayoutHelper.EndSection();
		}
		
		// If b is already in the tree, AppendChild moves it rather than copying it. A node from
		// another document throws ArgumentException unless it is imported first. The appended node
		// is returned.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object AppendChildNode(object a,object b)
		{
			return ((System.Xml.XmlNode)a).AppendChild((System.Xml.XmlNode)b);
		}
		
		// OuterXml includes the node's own tag and attributes along with its children, whereas
		// InnerXml covers the children only.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetOuterXml(object a)
		{
			return ((System.Xml.XmlNode)a).OuterXml;
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetLayoutContainsAbstractFormMessage()
		{
			return LanviRa.Resources.Messages.PELRETECLayoutObjectContainsAbstractForm;
		}
		
		// Passes the three strings, in order, to WebForm.TextBlock and returns its result as
		// object.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object CreateTextBlock(object a,object b,object c)
		{
			return Jalnora.Genexus.Common.Helpers.WebForm.TextBlock((string)a,(string)b,(string)c);
		}
	}
}
