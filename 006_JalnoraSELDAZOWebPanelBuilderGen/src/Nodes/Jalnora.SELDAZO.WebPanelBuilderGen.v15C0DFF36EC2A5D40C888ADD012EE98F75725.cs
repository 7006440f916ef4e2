namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes {
	/// <summary>
	/// Defines a web panel.
	/// </summary>
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinitionAttribute("WebForm", false, "WebPanel", InternalNameVisible=false, CaptionProperties="Title")]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("ConfirmDialogCancel", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.EventMethod, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("ConfirmNo", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.EventMethod, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "\'ConfirmNo\'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("RefreshPage", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "\'U_RefreshPage\'", false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("ConfirmDialogOK", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.EventMethod, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("GlobalWizardConfirm", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.EventMethod, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "GlobalEvents.K2B_WizardConfirm", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("UserWizardConfirm", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "\'U_WizardConfirm\'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("ConfirmYes", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.EventMethod, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "\'ConfirmYes\'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("PopOverClearComponent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.EventMethod, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Internal, "PopOver_UC.ClearComponent", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("StartPage", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "\'U_StartPage\'", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("K2BFilterValuesSDTItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ControlEventCalled, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("MultipleFilterItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ControlEventCalled, "MultipleFilterItem_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("K2BFilterValuesSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ControlEventCalled, "K2BFilterValuesSDT_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ModalWindowOrigin", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ControlEventCalled, "ModalWindowOrigin", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("Refresh", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.EventMethod, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Internal, "Refresh", false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("OpenPage", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "\'U_OpenPage\'", false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("Start", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.EventMethod, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Internal, "Start", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ModalEventReturnValues", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ControlEventCalled, "ModalEventReturnValues", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ModalEventProgramName", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ControlEventCalled, "ModalEventProgramName", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("PopOverWebComponent", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Generic, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Declared, "PopOver_WC", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("PopOverUserControlName", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Generic, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Declared, "PopOver_UC", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ModalWindow", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Generic, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Declared, "K2BT_ModalWindow", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ModalWebComponent", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Generic, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Declared, "K2BT_ModalWindowComponent", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("LineSeparatorUserControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Generic, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Declared, "LineSeparatorUserControl", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ConditionalConfirmDialog", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Generic, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Declared, "K2BT_ConfirmDialog", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ContextHelpUserControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Generic, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Declared, "ContextHelpUserControl", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("PopOverSection", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Generic, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Declared, "PopOver_Section", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("Table_LineSeparator_ContextHelp_Container", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Generic, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Declared, "Table_LineSeparator_ContextHelp_Container", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("ModalWindowCloseEvent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.EventMethod, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Internal, "K2BT_ModalWindow.OnClose", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("TransactionConfirmedGlobalEvent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.EventMethod, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Internal, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("ModalCancelledGlobalEvent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.EventMethod, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Internal, "GlobalEvents.K2BT_ModalCancelled", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ActivityList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.EventDefine, "ActivityList", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("TrnContext", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ControlEventCalled, "TrnContext", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("Message", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ControlEventCalled, "Message", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("TrnContextAtt", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ControlEventCalled, "TrnContextAtt", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridState", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.EventDefine, "GridState", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridStateKey", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ControlEventCalled, "GridStateKey", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("LineSeparatorControlsListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ControlEventCalled, "LineSeparatorControlsListItem", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("Guid")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("MultiRowCurrentIndex", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.EventDefine, "MultiRowCurrentIndex", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("Window", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ControlEventCalled, "Window", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("InCollection", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.EventDefine, "InCollection", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridStateFilterValue", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ControlEventCalled, "GridStateFilterValue", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("WizardItemIndex", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ControlEventCalled, "WizardItemIndex", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("WizardItemInCollection", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ControlEventCalled, "WizardItemInCollection", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("SavedGridView", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ControlEventCalled, "SavedGridView", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ActivityLogProperty")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ActivityLogProperties")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ServerNowVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ControlEventCalled, "ServerNowVariable", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ServerDateVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ControlEventCalled, "ServerDateVariable", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("WizardData", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ControlEventCalled, "WizardData", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("WizardMainSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ControlEventCalled, "WizardMainSDT", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("StepCompleted", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ControlEventCalled, "WizardStepCompleted", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("LineSeparatorControlsList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.EventDefine, "LineSeparatorControlsList", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ContextualHelpControlsListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ControlEventCalled, "ControlsListItem", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ControlEventCalled, "GridColumn", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ColumnTitle", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ControlEventCalled, "ColumnTitle", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("SelectedByDefault", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ControlEventCalled, "GridColumnSelectedByDefault", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ConfirmationRequired", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ControlEventCalled, "ConfirmationRequired", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ActivityListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.EventDefine, "ActivityListItem", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ConfirmationSubId", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.EventDefine, "ConfirmationSubId", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ContextualHelpControlsList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.EventDefine, "ControlsList", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ConfirmMessage", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ControlEventCalled, "ConfirmMessage", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("AttributeName", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ControlEventCalled, "AttributeName", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("PopOverControlsSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ControlEventCalled, "PopOverControls", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("PopOverControlsSDTItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ControlEventCalled, "PopOverControlsItem", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("HttpRequest")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("OutFile")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("Session")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridConfiguration", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ControlEventCalled, "GridConfiguration", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("CurrentColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ControlEventCalled, "CurrentColumn", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridColumns", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ControlEventCalled, "GridColumns", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("PopOverSelectedUrl", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ControlEventCalled, "PopOverSelectedUrl", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("FoundColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ControlEventCalled, "FoundColumn", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("PopOverActivateComponent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.EventMethod, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Internal, "PopOver_UC.ActivateComponent", true)]
	public partial class WebFormNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerRootNode, Jalnora.SELDAZO.ObjectDesigner.Interop.IMethodsGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IRulesGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesDefinitionGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeGetDefaultValue, Jalnora.SELDAZO.ObjectDesigner.Interop.IAbstractWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.ISelectWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeIsVisibleProperty, Jalnora.SELDAZO.ObjectDesigner.Interop.ILanviRaPreview, Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.IHTMLFormProcessor, Jalnora.SELDAZO.ObjectDesigner.Interop.IDynamicVariablesGenerator, Jalnora.SELDAZO.Common.Helpers.PopOver.IPopOverGenerator, Jalnora.SELDAZO.Common.IForm
	{
		/// <summary>
		/// Adds the node.
		/// </summary>
		/// <param name="parentXPathExprssion">The parent XPath exprssion.</param>
		/// <param name="newNodeDocument">The new node document.</param>
		/// <param name="webPanelDocument">The web panel document.</param>
		/// <param name="removeIdAttribute">The remove id attribute.</param>
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void AddNode(object parentXPathExprssion, object newNodeDocument, object webPanelDocument, bool removeIdAttribute) {
			// Replaces all existing content of the node matched by the XPath with the root element
			// of newNodeDocument. The parent must exist; a missing parent throws, except for the
			// runtime columns manager container.
			System.Xml.XmlDocument document = (System.Xml.XmlDocument)webPanelDocument;
			System.Xml.XmlNode parentNode = document.SelectSingleNode(parentXPathExprssion.ToString());
			if (parentNode == null) {
				// A missing runtime columns manager container is tolerated: the General output
				// pane is shown with a warning and the document is left unchanged, instead of the
				// exception thrown for every other missing parent.
				if (parentXPathExprssion.ToString() == "K2BSectionRuntimeColumnsManagerContainer") {
					Jalnora.Architecture.Common.Services.CommonServices.Output.SelectOutput("General");
					Jalnora.Architecture.Common.Services.CommonServices.Output.Show();
					Jalnora.Architecture.Common.Services.CommonServices.Output.AddWarningLine(GetWarningMessage());
					return;
				}
				// The XPath text is passed as the format argument, so the message returned by
				// GetMessage is expected to contain a {0} placeholder for it.
				throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(string.Format(GetMessage(), parentXPathExprssion.ToString()));
			}
			// ImportNode with deep=true copies the new node's whole subtree into this document's
			// owner context, which is required before AppendChild; appending a node owned by
			// another XmlDocument throws.
			System.Xml.XmlNode newNode = document.ImportNode(((System.Xml.XmlDocument)newNodeDocument).DocumentElement, true);
			// The child list is copied into a new List before removal because removing nodes while
			// iterating the live ChildNodes collection would skip entries; the copy lets every
			// existing child be removed.
			foreach (System.Xml.XmlNode childNode in new System.Collections.Generic.List<System.Xml.XmlNode>(System.Linq.Enumerable.Cast<System.Xml.XmlNode>(parentNode.ChildNodes))) {
				parentNode.RemoveChild(childNode);
			}
			// The new node is appended only after the old children are gone, so afterwards it is
			// the parent's only child.
			parentNode.AppendChild(newNode);
			// When requested, the id attribute is taken off the parent, not off the inserted node;
			// a parent without an id is left as is.
			if (removeIdAttribute && parentNode.Attributes["id"] != null) {
				parentNode.Attributes.Remove(parentNode.Attributes["id"]);
			}
		}

		/// <summary>
		/// Replaces the node.
		/// </summary>
		/// <param name="nodeToReplaceXPathExpresison">The node to replace X path expresison.</param>
		/// <param name="newNode">The new node.</param>
		/// <param name="webPanelDocument">The web panel document.</param>
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void ReplaceNode(object nodeToReplaceXPathExpresison, object newNode, object webPanelDocument) {
			// The XPath is evaluated against webPanelDocument cast to XmlNode, so any node, not
			// only a whole document, can serve as the search root. If nothing matches,
			// nodeToReplace is null and the next line throws a NullReferenceException rather than
			// a WebPanelDesignerException.
			System.Xml.XmlNode nodeToReplace = ((System.Xml.XmlNode)webPanelDocument).SelectSingleNode(nodeToReplaceXPathExpresison.ToString());
			// newNode must already belong to the same owner document as nodeToReplace; unlike
			// AddNode, no ImportNode is done here. Only the first match of the XPath is replaced.
			nodeToReplace.ParentNode.ReplaceChild((System.Xml.XmlNode)newNode, nodeToReplace);
		}

		/// <summary>
		/// Removes the node.
		/// </summary>
		/// <param name="xPathExprssion">The X path exprssion.</param>
		/// <param name="webPanelDocument">The web panel document.</param>
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void RemoveNode(object xPathExprssion, object webPanelDocument) {
			// This overload always treats a missing node as an error, except for the runtime
			// columns manager container, which only produces a warning.
			Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.WebFormNode.RemoveNode(xPathExprssion, webPanelDocument, true);
		}

		/// <summary>
		/// Removes the node.
		/// </summary>
		/// <param name="xPathExprssion">The X path exprssion.</param>
		/// <param name="webPanelDocument">The web panel document.</param>
		/// <param name="errorIfNotFound">if set to <c>true</c> [error if not found].</param>
		/// <exception cref="Artech.K2B.WebPanelBuilderGen.Exception.WebPanelDesignerException">The node or its parent node could not be found.</exception>
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void RemoveNode(object xPathExprssion, object webPanelDocument, bool errorIfNotFound) {
			// Only the first node matching the XPath is removed; further matches stay in the
			// document.
			System.Xml.XmlNode xmlNode = ((System.Xml.XmlNode)webPanelDocument).SelectSingleNode(xPathExprssion.ToString());
			if (xmlNode == null) {
				// For the runtime columns manager container a missing node never throws. The
				// warning is written only when errorIfNotFound is true, and the method returns
				// silently otherwise.
				if (xPathExprssion.ToString() == "K2BSectionRuntimeColumnsManagerContainer") {
					if (errorIfNotFound) {
						Jalnora.Architecture.Common.Services.CommonServices.Output.SelectOutput("General");
						Jalnora.Architecture.Common.Services.CommonServices.Output.Show();
						Jalnora.Architecture.Common.Services.CommonServices.Output.AddWarningLine(GetWarningMessage());
					}
					return;
				}
				// When errorIfNotFound is false, any other missing node is ignored and the call
				// does nothing.
				if (errorIfNotFound) {
					throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(string.Format(GetMessage(), xPathExprssion.ToString()));
				}
				return;
			}
			System.Xml.XmlNode parentNode = xmlNode.ParentNode;
			// The non-short-circuit & evaluates both sides, but with bool operands the result is
			// the same as &&. A throw happens only when the parent is null, the XPath is not the
			// container name, and errorIfNotFound is true.
			if ((parentNode == null && xPathExprssion.ToString() != "K2BSectionRuntimeColumnsManagerContainer") & errorIfNotFound) {
				throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(string.Format(GetMessage(), xPathExprssion.ToString()));
			}
			// A node found through SelectSingleNode on a document normally has a parent, since
			// even the root element's parent is the document itself.
			parentNode.RemoveChild(xmlNode);
		}

		/// <summary>
		/// Removes the XML nodes if empty.
		/// </summary>
		/// <param name="xPathExpression">The X path expression.</param>
		/// <param name="webPanelDocument">The web panel document.</param>
		/// <exception cref="Artech.K2B.WebPanelBuilderGen.Exception.WebPanelDesignerException">The parent node of an empty node could not be found.</exception>
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void RemoveXmlNodesIfEmpty(System.Xml.XPath.XPathExpression xPathExpression, System.Xml.XmlNode webPanelDocument) {
			// The XPathExpression is turned back into text with ToString and evaluated by
			// SelectNodes. That list is a snapshot of the matches taken before any removal, so
			// removing nodes inside the loop does not disturb the iteration.
			foreach (System.Xml.XmlNode xmlNode in webPanelDocument.SelectNodes(xPathExpression.ToString())) {
				// Only nodes with no child nodes at all are removed. Whitespace or text children
				// count as children, so a node holding only whitespace is kept. The pass is not
				// repeated, so a parent emptied by these removals stays unless a later call
				// matches it.
				if (xmlNode == null || xmlNode.ChildNodes.Count != 0) {
					continue;
				}
				System.Xml.XmlNode parentNode = xmlNode.ParentNode;
				if (parentNode == null) {
					// A matched node without a parent means it is the document itself or is
					// detached; this is reported with the XPath text in the message.
					throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(string.Format(GetMessage(), xPathExpression.ToString()));
				}
				parentNode.RemoveChild(xmlNode);
			}
		}

		/// <summary>
		/// Selects the filters.
		/// </summary>
		/// <returns></returns>
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private System.Collections.Generic.IEnumerable<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.FiltersNode> SelectFilters() {
			// The // axis selects Filters elements at any depth, not only direct children of this
			// node.
			return base.SelectElements<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.FiltersNode>("//Filters");
		}

		/// <summary>
		/// Gets the variables.
		/// </summary>
		/// <returns></returns>
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public System.Collections.Generic.IEnumerable<LanviRa.Utils.VariableDefinition> GetVariables() {
			// Starts from an empty sequence, so a page that neither uses add-item controls nor
			// activity logging declares no extra variables here.
			System.Collections.Generic.IEnumerable<LanviRa.Utils.VariableDefinition> variableDefinitions = System.Linq.Enumerable.Empty<LanviRa.Utils.VariableDefinition>();
			// The modal window variables are needed only when some K2B control on the page offers
			// an add-item action, which opens a modal.
			if (ContainsK2BControlWithAddItem()) {
				// Union removes duplicates between the combined sets, using the equality defined
				// by VariableDefinition.
				variableDefinitions = System.Linq.Enumerable.Union(variableDefinitions, Jalnora.SELDAZO.Common.Helpers.ModalWindowHelper.GetVariableDefinitions(base.Model));
			}
			// Activity-log variables are added when logging is on for the whole page, or when at
			// least one action node has logging on by itself. Any single action with logging
			// turned on is enough.
			if ((ActivityLogValue == LanviRa.Utils.ActivityLogValue.Yes) || System.Linq.Enumerable.Any(GetActionNodes(), x => (x.ActivityLogValue == LanviRa.Utils.ActivityLogValue.Yes))) {
				// Union is lazy, so both helper sets are evaluated only when the caller enumerates
				// the result.
				variableDefinitions = System.Linq.Enumerable.Union(variableDefinitions, LanviRa.Utils.ActivityLog.Variables());
			}
			return variableDefinitions;
		}

	}
}
