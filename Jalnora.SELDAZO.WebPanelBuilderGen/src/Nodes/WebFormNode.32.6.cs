/*
 * Declares part of the WebForm designer node. Its class attributes register the node with its icon
 * and caption property, and name the variables, controls and events it adds to the generated web
 * panel. The body adds static helpers around layout and form processing. Each helper takes plain
 * object arguments, casts them to the concrete type it needs, and forwards to one member of the
 * XML DOM, the layout object cache, the resource messages, the web layout helper or this class's
 * own node methods. NoInlining keeps every helper a separate call at run time, and a wrong
 * argument type raises InvalidCastException inside the helper.
 */
#pragma warning disable 1591

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.Common.CodeParseHelper;
	using Jalnora.SELDAZO.Common.Helpers.PopOver;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.Commands;

	/// <summary>
	/// <para> WebForm node plugin that does code generation </para>	
	/// </summary>
	[NodeDefinition("WebForm" ,false , "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible=false, CaptionProperties="Title")]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Public, "ColumnTitle", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Public, "AttributeName", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Public, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Public, "GridConfiguration", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Public, "CurrentColumn", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Public, "PopOverControls", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Public, "SavedGridView", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Public, "FoundColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Public, "GridColumns", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Public, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Public, "PopOverSelectedUrl", true)]
	[MethodDef("Refresh",MethodType_Enum.Standard, MethodVisibilityType_Enum.Protected ,"Refresh")]
	[MethodDef("Start",MethodType_Enum.Standard, MethodVisibilityType_Enum.Protected, "Start")]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Public, "ModalEventProgramName", true)]
	[MethodDef("RefreshPage",MethodType_Enum.User, MethodVisibilityType_Enum.UserCodeOnly, "'U_RefreshPage'")]
	[MethodDef("StartPage",MethodType_Enum.User, MethodVisibilityType_Enum.UserCodeOnly, "'U_StartPage'")]
	[MethodDef("OpenPage",MethodType_Enum.User, MethodVisibilityType_Enum.UserCodeOnly, "'U_OpenPage'")]
	[MethodDef("ModalWindowCloseEvent" , MethodType_Enum.Standard, MethodVisibilityType_Enum.Protected, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Standard, MethodVisibilityType_Enum.Protected, "GlobalEvents.K2BT_ModalCancelled", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Public, "ModalEventReturnValues", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Public, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT",	VariableVisibilityType_Enum.Public, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Public, "GridColumn", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Public, "ModalWindowOrigin", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.ProgramLocal, ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.ProgramLocal, ControlVisibilityType_Enum.Public, "TableConditionalConfirm", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Standard, MethodVisibilityType_Enum.Protected, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Standard, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
	[VariableDef("MultipleFilterItem",VariableVisibilityType_Enum.Public, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Private, "ActivityListItem", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Public, "ConfirmationRequired", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Public, "ConfirmMessage", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.Public, "Window", false)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Private, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Private, "ActivityList", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Private, "ControlsList", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Public, "HttpRequest", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Private, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Private, "InCollection", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Public, "ControlsListItem", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Private, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Public, "LineSeparatorControlsListItem", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Public, "WizardStepCompleted", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Public, "WizardData", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.ProgramLocal, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.ProgramLocal, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Public, "ServerNowVariable", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.User, MethodVisibilityType_Enum.UserCodeOnly, "'U_WizardConfirm'", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Public, "WizardItemIndex", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Public, "WizardItemInCollection", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Public, "WizardMainSDT", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Public, "ServerDateVariable", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Standard, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Public, "TrnContextAtt", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Public, "TrnContext", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Public, "Message", false)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Public, "GridStateFilterValue", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Private, "GridState", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Public, "GridStateKey", true)]
	[ControlDef("PopOverSection", ControlType_Enum.ProgramLocal, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.ProgramLocal, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Standard, MethodVisibilityType_Enum.Protected, "PopOver_UC.ActivateComponent", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.ProgramLocal, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
	[ControlDef("ModalWindow", ControlType_Enum.ProgramLocal, ControlVisibilityType_Enum.Public, "K2BT_ModalWindow", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.ProgramLocal, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Standard, MethodVisibilityType_Enum.Protected, "PopOver_UC.ClearComponent", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.ProgramLocal, ControlVisibilityType_Enum.Public, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.ProgramLocal, ControlVisibilityType_Enum.Public, "I_ButtonConfirmNo", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.ProgramLocal, ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog", true)]
	[MethodDef("ConfirmYes",MethodType_Enum.Standard, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.ProgramLocal, ControlVisibilityType_Enum.Public, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.ProgramLocal, ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog_Inner", true)]
	public partial class WebFormNode : BaseDesignerRootNode,
								IVariablesGenerator,
								IMethodsGenerator,
								IWebFormGenerator,
								IRulesGenerator,
								IVariablesDefinitionGenerator,
								IGetCommands,
								INodeGetDefaultValue,
								IAbstractWebFormGenerator,
								ISelectWebFormGenerator,
								INodeIsVisibleProperty,
								ILanviRaPreview,
								LayoutNodes.IHTMLFormProcessor,
								IDynamicVariablesGenerator,
								IPopOverGenerator,
								IForm
	{
		// Casts both arguments to KBObjectReference before comparing, so the == used is the one
		// resolved for that type, including any equality operator it declares, rather than
		// identity of the object-typed arguments. Two nulls cast without error, while an argument
		// of any other type throws InvalidCastException.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool AreSameReference(object a, object b)
		{
			return ((Jalnora.Architecture.Common.Objects.KBObjectReference)a == (Jalnora.Architecture.Common.Objects.KBObjectReference)b);
		}
		
		// Returns the resource message for a layout object that cannot be found, read from
		// Messages on each call and handed back as object.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetLayoutObjectNotFoundMessage()
		{
			return LanviRa.Resources.Messages.PELRETECLayoutObjectNotFound;
		}
		
		// Reads EntityKey from an argument cast to KBObjectReference; a null argument passes the
		// cast and then throws NullReferenceException on the property read.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetReferenceEntityKey(object a)
		{
			return ((Jalnora.Architecture.Common.Objects.KBObjectReference)a).EntityKey;
		}
		
		// Looks a layout object up through LayoutObjectCache by entity key and model. The first
		// argument must be an EntityKey and the second a KBModel. IsAbstractLayout and
		// GetWebFormContent cast the object returned here back to LayoutObject.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetCachedLayoutObject(object a, object b)
		{
			return Jalnora.SELDAZO.Common.LayoutObjectCache.GetLayoutObject(((Jalnora.Udm.Framework.EntityKey)a), ((Jalnora.Architecture.Common.Objects.KBModel)b));
		}
		
		// Reports the IsAbstractLayout flag of an argument cast to LayoutObject; a null layout
		// throws NullReferenceException here rather than yielding false.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool IsAbstractLayout(object a)
		{
			return ((Jalnora.SELDAZO.Common.LayoutObject)a).IsAbstractLayout;
		}
		
		// Returns the resource message for a layout object that does not contain an abstract form.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetLayoutWithoutAbstractFormMessage()
		{
			return LanviRa.Resources.Messages.PELRETECLayoutObjectDoesNotContainAbstractForm;
		}
		
		// Returns WebFormContent of an argument cast to LayoutObject, typed as object, so the
		// caller must cast it to whatever it holds.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetWebFormContent(object a)
		{
			return ((Jalnora.SELDAZO.Common.LayoutObject)a).WebFormContent;
		}
		
		// Compiles an XPath string with XPathExpression.Compile; malformed syntax throws
		// XPathException here, before any document is queried.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object CompileXPath(object a)
		{
			return System.Xml.XPath.XPathExpression.Compile(((string)a));
		}
		
		// Returns the Expression text of a compiled XPathExpression, so an expression from
		// CompileXPath can be passed to the string-based SelectSingleXmlNode or SelectXmlNodes.
		// For example, compiling "//table" and reading it back yields "//table".
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetXPathText(object a)
		{
			return ((System.Xml.XPath.XPathExpression)a).Expression;
		}
		
		// Evaluates an XPath string against an XmlNode and returns the first match, or null when
		// nothing matches, so a result must be checked before it is used as a node.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object SelectSingleXmlNode(object a, object b)
		{
			return ((System.Xml.XmlNode)a).SelectSingleNode(((string)b));
		}
		
		// Returns the resource message for a layout that lacks the global grid table.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetMissingGlobalGridTableMessage()
		{
			return LanviRa.Resources.Messages.PELRETECLayoutNotContainGlobalGridTable;
		}
		
		// Casts both arguments to XmlNode and passes them, in the same order, to this class's
		// RemoveNode; nothing is returned.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void RemoveXmlNode(object a, object b)
		{
			RemoveNode(((System.Xml.XmlNode)a), ((System.Xml.XmlNode)b));
		}
		
		// Evaluates an XPath string against an XmlNode and returns the matches as object.
		// GetNodeListEnumerator, GetNodeListCount and GetNodeAt all cast such a result back to
		// XmlNodeList.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object SelectXmlNodes(object a, object b)
		{
			return ((System.Xml.XmlNode)a).SelectNodes(((string)b));
		}
		
		// Returns an enumerator over an XmlNodeList. Under the IEnumerator contract, MoveNext must
		// return true before GetEnumeratorCurrent reads a value from it.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetNodeListEnumerator(object a)
		{
			return ((System.Xml.XmlNodeList)a).GetEnumerator();
		}
		
		// Reads Current from any IEnumerator as object. Reading it before the first successful
		// MoveNext, or after MoveNext has returned false, breaks the enumerator contract.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetEnumeratorCurrent(object a)
		{
			return ((System.Collections.IEnumerator)a).Current;
		}
		
		// Returns the attribute collection of an XmlNode. XmlNode.Attributes is null for node
		// types that carry no attributes, such as text nodes, so GetAttributeByName would then
		// fail on the null collection.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetNodeAttributes(object a)
		{
			return ((System.Xml.XmlNode)a).Attributes;
		}
		
		// Looks an attribute up by name in an XmlAttributeCollection; the indexer returns null
		// when no attribute has that name rather than throwing.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetAttributeByName(object a, object b)
		{
			return ((System.Xml.XmlAttributeCollection)a)[((string)b)];
		}
		
		// Returns the Value of an XmlNode. For an attribute node this is its text, for example
		// "3", while for an element node Value is null.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetNodeValue(object a)
		{
			return ((System.Xml.XmlNode)a).Value;
		}
		
		// Parses a string with int.Parse. For example, "12" yields 12, "12px" throws
		// FormatException, null throws ArgumentNullException, and a number outside the Int32 range
		// throws OverflowException.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static int ParseInt(object a)
		{
			return int.Parse(((string)a));
		}
		
		// Returns the Count of an XmlNodeList; valid indexes for GetNodeAt run from 0 to Count
		// minus 1.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static int GetNodeListCount(object a)
		{
			return ((System.Xml.XmlNodeList)a).Count;
		}
		
		// Returns the next sibling of an XmlNode, which is null for the last child of its parent.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetNextSibling(object a)
		{
			return ((System.Xml.XmlNode)a).NextSibling;
		}
		
		// Returns the ParentNode of an XmlNode, which is null for a detached node, for the
		// document itself and for attribute nodes.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetParentNode(object a)
		{
			return ((System.Xml.XmlNode)a).ParentNode;
		}
		
		// Removes the second node from the first node's children and returns the removed node.
		// ArgumentException is thrown when the second node is not a child of the first, so the
		// first argument is normally its ParentNode.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object RemoveChildNode(object a, object b)
		{
			return ((System.Xml.XmlNode)a).RemoveChild(((System.Xml.XmlNode)b));
		}
		
		// Indexes an XmlNodeList. The indexer returns null instead of throwing once the index
		// reaches Count, so in a list of three nodes, index 3 yields null.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetNodeAt(object a, int b)
		{
			return ((System.Xml.XmlNodeList)a)[b];
		}
		
		// Calls ReplaceChild, which takes the new node first and the old node second. The second
		// argument is therefore put in place of the third, and the detached third node is
		// returned. The third node must be a child of the first, or ArgumentException follows.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ReplaceChildNode(object a, object b, object c)
		{
			return ((System.Xml.XmlNode)a).ReplaceChild(((System.Xml.XmlNode)b), ((System.Xml.XmlNode)c));
		}
		
		// Copies a List<string> into a new string array, so later changes to the list do not reach
		// the returned array.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ToStringArray(object a)
		{
			return ((System.Collections.Generic.List<string>)a).ToArray();
		}
		
		// Reads GeneratePanelTitles from SELDAZOGeneralSettings on every call; nothing is cached
		// here, so a changed setting is seen on the next call.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool ShouldGeneratePanelTitles()
		{
			return Jalnora.SELDAZO.Common.Entities.SELDAZOGeneralSettings.GeneratePanelTitles;
		}
		
		// Returns the resource message for a layout that does not contain a title.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetMissingTitleMessage()
		{
			return LanviRa.Resources.Messages.PELRETECLayoutNotContainTitle;
		}
		
		// Assigns the Value of an XmlNode. This works for attribute and text nodes, but an element
		// node has no value to set, so XmlNode throws InvalidOperationException.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetNodeValue(object a, object b)
		{
			((System.Xml.XmlNode)a).Value = ((string)b);
		}
		
		// Casts the first two arguments to XmlNode and the third to string, then passes them in
		// that order to this class's ReplaceNode.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void ReplaceXmlNode(object a, object b, object c)
		{
			ReplaceNode(((System.Xml.XmlNode)a), ((System.Xml.XmlNode)b), ((string)c));
		}
		
		// Returns the resource message for a layout that lacks the error viewer.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetMissingErrorViewerMessage()
		{
			return LanviRa.Resources.Messages.PELRETECLayoutNotContainSELDAZOErrorViewer;
		}
		
		// Returns the resource message for a layout that lacks the global content table.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetMissingGlobalContentTableMessage()
		{
			return LanviRa.Resources.Messages.PELRETECLayoutNotContainGlobalContentTable;
		}
		
		// Returns the Children of an argument cast to BaseDesignerNode; a null node throws
		// NullReferenceException on the property read.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetNodeChildren(object a)
		{
			return ((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)a).Children;
		}
		
		// Returns opening row markup from WebLayoutHelper. HTML nesting needs the order begin row,
		// begin cell, content, end cell, end row, so each Begin helper pairs with its End helper
		// in reverse order.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object BeginTableRowHtml()
		{
			return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow();
		}
		
		// Returns opening cell markup from WebLayoutHelper, which belongs inside a row opened by
		// BeginTableRowHtml.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object BeginTableCellHtml()
		{
			return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell();
		}
		
		// Casts the first argument to IAbstractWebFormGenerator, an interface this class also
		// implements, and the second to WebFormPart. It then returns GetAbstractWebForm of that
		// part, so any implementing node can be asked for its abstract form without knowing its
		// concrete type.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetAbstractWebFormOf(object a, object b)
		{
			return ((Jalnora.SELDAZO.ObjectDesigner.Interop.IAbstractWebFormGenerator)a).GetAbstractWebForm(((Jalnora.Genexus.Common.Parts.WebFormPart)b));
		}
		
		// Returns closing cell markup from WebLayoutHelper, which must come before EndTableRowHtml
		// closes the enclosing row.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object EndTableCellHtml()
		{
			return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell();
		}
		
		// Returns closing row markup from WebLayoutHelper, which closes a row only after every
		// cell in it has been closed.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object EndTableRowHtml()
		{
			return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow();
		}
		
		// Assigns InnerXml, which parses the string as XML markup and replaces all existing
		// children of the node; malformed markup throws XmlException and leaves the assignment
		// unapplied.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetInnerXml(object a, object b)
		{
			((System.Xml.XmlNode)a).InnerXml = ((string)b);
		}
	}
}
#pragma warning restore 1591
