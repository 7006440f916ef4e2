/*
 * Fills in the abstract-form XML document of a web panel by finding placeholder elements through
 * their controlName attribute and replacing them with generated markup, or removing them when
 * there is nothing to generate. Child nodes that implement IAbstractWebFormGenerator each become
 * one row and cell inside the ContentTable. The conditional-confirm and hidden-items fragments are
 * built as strings, parsed into a temporary XmlDocument and imported into the target document.
 * Each update method throws WebPanelDesignerException when its placeholder is absent, so the
 * document must already contain that structure before these methods are called.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using Jalnora.Elderen.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The attributes map logical keys to generated control, variable and method names; keys such
	// as ConditionalConfirmDialog, ModalWindow, ModalWebComponent and
	// Table_LineSeparator_ContextHelp_Container are the ones passed to GetControlName below, and
	// several variable names carry a literal {InternalName} token.
	[NodeDefinition("WebForm", false, "WebPanel", CaptionProperties = "Title", InternalNameVisible = false)]
	[ControlDef("ModalWebComponent", ControlType_Enum.PragmaBlock, ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent", true)]
	[ControlDef("ModalWindow", ControlType_Enum.PragmaBlock, ControlVisibilityType_Enum.Public, "K2BT_ModalWindow", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.PragmaBlock, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.PragmaBlock, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.PragmaBlock, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.PragmaBlock, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.PragmaBlock, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
	[ControlDef("PopOverSection", ControlType_Enum.PragmaBlock, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Hidden, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Hidden, "GridColumn", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Hidden, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Hidden, "ColumnTitle", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Hidden, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Hidden, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Hidden, "ModalWindowOrigin", true)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.OnlyNonvisualCode, "Start", false)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Hidden, "ModalEventProgramName", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Hidden, "ModalEventReturnValues", true)]
	[MethodDef("StartPage", MethodType_Enum.UserCode, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.UserCode, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.OnlyNonvisualCode, "Refresh", false)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.OnlyNonvisualCode, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.OnlyNonvisualCode, "PopOver_UC.ClearComponent", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.OnlyNonvisualCode, "PopOver_UC.ActivateComponent", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.PragmaBlock, ControlVisibilityType_Enum.Public, "K2BT_ConfirmDialog", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.OnlyNonvisualCode, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.OnlyNonvisualCode, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.UserCode, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("RefreshPage", MethodType_Enum.UserCode, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ConfirmYes'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ConfirmNo'", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Hidden, "TrnContextAtt", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Hidden, "TrnContext", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Hidden, "GridStateKey", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Hidden, "GridStateFilterValue", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
	[VariableDef("OutFile")]
	[VariableDef("Session")]
	[VariableDef("Guid")]
	[VariableDef("Message", VariableVisibilityType_Enum.Hidden, "Message", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.Hidden, "Window", false)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Hidden, "ServerDateVariable", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Hidden, "SavedGridView", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Hidden, "WizardItemIndex", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Hidden, "WizardData", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Hidden, "ServerNowVariable", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Hidden, "WizardStepCompleted", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Hidden, "WizardItemInCollection", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Hidden, "WizardMainSDT", true)]
	[VariableDef("HttpRequest")]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Hidden, "ConfirmationRequired", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Hidden, "AttributeName", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Hidden, "ControlsListItem", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Hidden, "CurrentColumn", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Hidden, "LineSeparatorControlsListItem", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Hidden, "ConfirmMessage", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Hidden, "PopOverControlsItem", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Hidden, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Hidden, "FoundColumn", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Hidden, "PopOverControls", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Hidden, "GridColumns", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Hidden, "GridConfiguration", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IWebFormGenerator, IForm, IRulesGenerator, IVariablesDefinitionGenerator, IVariablesGenerator, INodeIsVisibleProperty, IMethodsGenerator, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator
	{
		// Rebuilds the whole body of the ContentTable placeholder from the children, in Children
		// order; any content already inside the table is discarded.
		void UpdateChildrenContentAbstractForm(XmlDocument xmlDocument, WebFormPart webFormPart)
		{
			XPathExpression xPath = XPathExpression.Compile("//table[@controlName=\"ContentTable\"]");
			// SelectSingleNode returns only the first match in document order, so if several
			// tables share this controlName, only the first is rebuilt.
			XmlNode contentTableNode = xmlDocument.SelectSingleNode(xPath.Expression);
			if (contentTableNode == null)
			{
				// A missing ContentTable is treated as a malformed document rather than skipped.
				throw new WebPanelDesignerException(MsgResources.DocumentDoesNotContainStructureError);
			}
			StringBuilder childrenContent = new StringBuilder();
			foreach (BaseDesignerNode child in Children)
			{
				// Children that do not implement the interface add nothing, so with no such
				// children the table ends up with empty content.
				if (child is IAbstractWebFormGenerator)
				{
					childrenContent.Append(HtmlDocumentHelper.CONTENTROW_START);
					childrenContent.Append(HtmlDocumentHelper.CONTENTCELL_START);
					// The child's markup is appended verbatim between the row and cell wrappers,
					// so it must be well-formed for the InnerXml assignment below to parse.
					childrenContent.Append((child as IAbstractWebFormGenerator).GenerateContentAbstractForm(webFormPart));
					childrenContent.Append(HtmlDocumentHelper.CONTENTCELL_END);
					childrenContent.Append(HtmlDocumentHelper.CONTENTROW_END);
				}
			}
			// Assigning InnerXml parses the concatenated string as an XML fragment and replaces
			// the table's existing children; malformed markup from any child makes this assignment
			// throw.
			contentTableNode.InnerXml = childrenContent.ToString();
			// The same compiled expression is passed on, so the element replaced is the one
			// matched by the ContentTable query.
			ReplaceXPathWithNode(xPath, contentTableNode, xmlDocument);
		}

		// Returns null rather than an empty string when there is no conditional confirm, and the
		// caller tests for that with IsNullOrEmpty.
		string GenerateConditionalConfirmHiddenAbstractForm()
		{
			if (HasConditionalConfirm())
			{
				StringBuilder result = new StringBuilder();
				// ModalHiddenItems writes into the builder passed to it, using the node's
				// InternalName and the control name resolved for the ConditionalConfirmDialog key.
				HtmlDocumentHelper.ModalHiddenItems(result, InternalName, GetControlName("ConditionalConfirmDialog"));
				return result.ToString();
			}
			return null;
		}

		// Either fills or removes the ConditionalConfirm placeholder, so no bare placeholder
		// remains afterwards.
		private void UpdateConditionalConfirmAbstractForm(XmlDocument xmlDocument)
		{
			// The fragment is generated before the placeholder check, but the check below still
			// runs whether or not there is anything to insert.
			string conditionalConfirmHidden = GenerateConditionalConfirmHiddenAbstractForm();
			XPathExpression signedOutMessageAreaNodeXPath = XPathExpression.Compile("//textblock[@controlName=\"ConditionalConfirm\"]");
			// The placeholder is required even when no conditional confirm exists: a document
			// without it throws instead of being left unchanged.
			if (xmlDocument.SelectNodes(signedOutMessageAreaNodeXPath.Expression).Count == 0)
			{
				throw new WebPanelDesignerException(MsgResources.DocumentDoesNotContainOrganizationalElementError);
			}
			if (!string.IsNullOrEmpty(conditionalConfirmHidden))
			{
				XmlDocument tempDocument = new XmlDocument();
				// LoadXml requires exactly one root element, so the generated fragment has to be a
				// single wrapped element.
				tempDocument.LoadXml(conditionalConfirmHidden);
				// The parsed node belongs to tempDocument and cannot be inserted into xmlDocument
				// directly; ImportNode with deep set to true copies it and its whole subtree into
				// xmlDocument's context.
				XmlNode signedOutMessageAreaNode = xmlDocument.ImportNode(tempDocument.DocumentElement, true);
				ReplaceXPathWithNode(signedOutMessageAreaNodeXPath, signedOutMessageAreaNode, xmlDocument);
			}
			else
			{
				// With no conditional confirm, the placeholder is removed instead of being left
				// empty.
				RemoveXPathNode(signedOutMessageAreaNodeXPath, xmlDocument);
			}
		}

		// True when the panel is security protected, when it holds a control with an add-item
		// action, or both; each condition is evaluated again inside UpdateHiddenItemsAbstractForm
		// to decide which parts go in.
		private bool ShouldGenerateHiddenItemsAbstractForm()
		{
			return IsSecurityProtected() || ContainsSELDAZOControlWithAddItem();
		}

		void UpdateHiddenItemsAbstractForm(XmlDocument xmlDocument)
		{
			// Same placeholder contract as the conditional confirm: the HiddenItems textblock must
			// exist, and it is either replaced or removed.
			XPathExpression hiddenItemsXPath = XPathExpression.Compile("//textblock[@controlName=\"HiddenItems\"]");
			if (xmlDocument.SelectNodes(hiddenItemsXPath.Expression).Count == 0)
			{
				throw new WebPanelDesignerException(MsgResources.DocumentDoesNotContainOrganizationalElementError);
			}

			// For example, a protected panel with no add-item control gets a hidden table holding
			// only the pop-over controls; a panel with neither condition has its placeholder
			// removed.
			if (ShouldGenerateHiddenItemsAbstractForm())
			{
				StringBuilder hiddenItems = new StringBuilder();
				// Everything generated here goes inside a single hidden table, which gives the
				// string the single root element that LoadXml requires.
				hiddenItems.Append(HtmlDocumentHelper.HiddenTableStart(GetControlName("Table_LineSeparator_ContextHelp_Container"), "LanviRaTable_Invisible"));

				// Pop-over controls are added only for security-protected panels.
				if (IsSecurityProtected())
					hiddenItems.Append(GetAbstractPopOverControls());

				if (ContainsSELDAZOControlWithAddItem())
				{
					hiddenItems.Append(HtmlDocumentHelper.HIDDENROW_START);
					HtmlDocumentHelper.ModalHiddenItems(hiddenItems, InternalName, GetControlName("ModalWindow"), GetControlName("ModalWebComponent"));
					hiddenItems.Append(HtmlDocumentHelper.HIDDENROW_END);
				}

				// This closing tag must pair with the table opened above; without it the string is
				// not well-formed and LoadXml throws.
				hiddenItems.Append(HtmlDocumentHelper.HIDDENTABLE_END);

				XmlDocument tempDocument = new XmlDocument();
				tempDocument.LoadXml(hiddenItems.ToString());
				// As above, the node is imported so it can be placed into xmlDocument in place of
				// the placeholder.
				XmlNode hiddenItemsNode = xmlDocument.ImportNode(tempDocument.DocumentElement, true);
				ReplaceXPathWithNode(hiddenItemsXPath, hiddenItemsNode, xmlDocument);
			}
			else
			{
				// When neither condition holds, the placeholder is dropped and no hidden table is
				// emitted.
				RemoveXPathNode(hiddenItemsXPath, xmlDocument);
			}
		}
	}
}
