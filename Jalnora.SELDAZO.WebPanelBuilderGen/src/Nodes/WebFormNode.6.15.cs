/*
 * Turns the WebForm root node into its abstract web form XML. GetAbstractWebForm clears two
 * per-run lists, loads the base abstract XML from the knowledge base model, then runs a fixed
 * series of passes over that one XmlDocument and returns it as a string. The hidden-items pass
 * either deletes a required HiddenItems placeholder or replaces it with a generated invisible
 * table. That table holds pop-over controls and, when a combo box or checklist allows adding
 * items, the modal window parts. Any strings in htmlFormSections are appended under the document's
 * first node before three cleanup passes run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using LanviRa.Resources;
using CodeParseHelper = Jalnora.SELDAZO.Common.CodeParseHelper;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Represents the main node of WebForm.
	/// </summary>
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.GENERATED, "GridColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.GENERATED, "GridColumns", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.EXTERN, "GridState", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.GENERATED, "GridStateFilterValue", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.GENERATED, "GridStateKey", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.GENERATED, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.GENERATED, "TrnContextAtt", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.GENERATED, "Message", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.GENERATED, "Window", false)]
	[CodeParseHelper.MethodDef("Start", CodeParseHelper.MethodType_Enum.Regular, CodeParseHelper.MethodVisibilityType_Enum.Private, "Start", false)]
	[CodeParseHelper.MethodDef("UserWizardConfirm", CodeParseHelper.MethodType_Enum.Subroutine, CodeParseHelper.MethodVisibilityType_Enum.User, "'U_WizardConfirm'", true)]
	[CodeParseHelper.MethodDef("GlobalWizardConfirm", CodeParseHelper.MethodType_Enum.Regular, CodeParseHelper.MethodVisibilityType_Enum.EventGlobal, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[CodeParseHelper.MethodDef("ModalCancelledGlobalEvent", CodeParseHelper.MethodType_Enum.Regular, CodeParseHelper.MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalCancelled", true)]
	[CodeParseHelper.MethodDef("TransactionConfirmedGlobalEvent", CodeParseHelper.MethodType_Enum.Regular, CodeParseHelper.MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[CodeParseHelper.MethodDef("Refresh", CodeParseHelper.MethodType_Enum.Regular, CodeParseHelper.MethodVisibilityType_Enum.Private, "Refresh", false)]
	[CodeParseHelper.MethodDef("RefreshPage", CodeParseHelper.MethodType_Enum.Subroutine, CodeParseHelper.MethodVisibilityType_Enum.User, "'U_RefreshPage'", false)]
	[CodeParseHelper.MethodDef("OpenPage", CodeParseHelper.MethodType_Enum.Subroutine, CodeParseHelper.MethodVisibilityType_Enum.User, "'U_OpenPage'", false)]
	[CodeParseHelper.MethodDef("StartPage", CodeParseHelper.MethodType_Enum.Subroutine, CodeParseHelper.MethodVisibilityType_Enum.User, "'U_StartPage'", false)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.GENERATED, "ModalEventProgramName", true)]
	[CodeParseHelper.MethodDef("ModalWindowCloseEvent", CodeParseHelper.MethodType_Enum.Regular, CodeParseHelper.MethodVisibilityType_Enum.Private, "K2BT_ModalWindow.OnClose", true)]
	[CodeParseHelper.MethodDef("ConfirmYes", CodeParseHelper.MethodType_Enum.Regular, CodeParseHelper.MethodVisibilityType_Enum.EventGlobal, "'ConfirmYes'", true)]
	[CodeParseHelper.MethodDef("ConfirmNo", CodeParseHelper.MethodType_Enum.Regular, CodeParseHelper.MethodVisibilityType_Enum.EventGlobal, "'ConfirmNo'", true)]
	[CodeParseHelper.MethodDef("ConfirmDialogOK", CodeParseHelper.MethodType_Enum.Regular, CodeParseHelper.MethodVisibilityType_Enum.EventGlobal, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[CodeParseHelper.MethodDef("ConfirmDialogCancel", CodeParseHelper.MethodType_Enum.Regular, CodeParseHelper.MethodVisibilityType_Enum.EventGlobal, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.GENERATED, "ConfirmMessage", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Undefined, ControlVisibilityType_Enum.GENERATED, "K2BT_ConfirmDialog", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.GENERATED, "ModalWindowOrigin", true)]
	[CodeParseHelper.MethodDef("PopOverActivateComponent", CodeParseHelper.MethodType_Enum.Regular, CodeParseHelper.MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
	[CodeParseHelper.MethodDef("PopOverClearComponent", CodeParseHelper.MethodType_Enum.Regular, CodeParseHelper.MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Undefined, ControlVisibilityType_Enum.GENERATED, "PopOver_UC", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Undefined, ControlVisibilityType_Enum.GENERATED, "PopOver_Section", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Undefined, ControlVisibilityType_Enum.GENERATED, "PopOver_WC", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.GENERATED, "PopOverSelectedUrl", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.GENERATED, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.GENERATED, "PopOverControlsItem", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.GENERATED, "SavedGridView", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.GENERATED, "WizardData", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.GENERATED, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.GENERATED, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.GENERATED, "WizardItemInCollection", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.GENERATED, "GridConfiguration", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.GENERATED, "FoundColumn", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.GENERATED, "CurrentColumn", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.GENERATED, "WizardStepCompleted", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Undefined, ControlVisibilityType_Enum.GENERATED, "ContextHelpUserControl", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Undefined, ControlVisibilityType_Enum.GENERATED, "LineSeparatorUserControl", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Undefined, ControlVisibilityType_Enum.GENERATED, "Table_LineSeparator_ContextHelp_Container", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.EXTERN, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.GENERATED, "LineSeparatorControlsListItem", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.EXTERN, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.GENERATED, "ControlsListItem", true)]
	[ControlDef("ModalWindow", ControlType_Enum.Undefined, ControlVisibilityType_Enum.GENERATED, "K2BT_ModalWindow", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.Undefined, ControlVisibilityType_Enum.GENERATED, "K2BT_ModalWindowComponent", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.GENERATED, "AttributeName", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("InCollection", VariableVisibilityType_Enum.EXTERN, "InCollection", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.GENERATED, "ConfirmationRequired", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.EXTERN, "ActivityListItem", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.EXTERN, "ConfirmationSubId", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.GENERATED, "GridColumnSelectedByDefault", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.EXTERN, "ActivityList", true)]
	[VariableDef("Guid")]
	[VariableDef("Session")]
	[VariableDef("OutFile")]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.GENERATED, "HttpRequest", false)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.GENERATED, "ServerNowVariable", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.GENERATED, "ServerDateVariable", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.GENERATED, "ColumnTitle", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.GENERATED, "ModalEventReturnValues", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.GENERATED, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.GENERATED, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.GENERATED, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.EXTERN, "MultiRowCurrentIndex", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator,
		IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator,
								   INodeIsVisibleProperty, ILanviRaPreview, LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator,
		IForm
	{
		// Rewrites the HiddenItems placeholder in place. It throws if the placeholder is missing
		// and removes it when nothing has to be generated. Otherwise it builds the replacement as
		// one XML string: the invisible table opening, optional pop-over markup, optional add-item
		// markup, then the closing element. That string is parsed and put where the placeholder
		// was.
		private void UpdateHiddenItemsAbstractForm(XmlDocument xmlDocument)
		{
			// Matches every textblock element at any depth whose controlName attribute is exactly
			// HiddenItems. Only its Expression string is used below, so the compiled form is just
			// a holder for the path.
			XPathExpression hiddenItemsPath = XPathExpression.Compile("//textblock[@controlName=\"HiddenItems\"]");

			// A missing placeholder is treated as an error rather than skipped, and the exception
			// is thrown before the document is changed.
			if (xmlDocument.SelectNodes(hiddenItemsPath.Expression).Count == 0)
			{
				throw new WebPanelDesignerException(Resources.HiddenItemsCanNotBeRemoved);
			}

			// When no hidden items are needed, the placeholder is dropped and no markup is built.
			if (!ShouldGenerateHiddenItemsAbstractForm())
			{
				RemoveElement(hiddenItemsPath, xmlDocument);
				return;
			}

			StringBuilder stringBuilder = new StringBuilder();

			// The table opening is named after the control registered as
			// Table_LineSeparator_ContextHelp_Container and carries the LanviRaTable_Invisible
			// value. It must be the first thing appended, because everything after it forms its
			// content.
			stringBuilder.Append(GetAbstractTableOpening(this["Table_LineSeparator_ContextHelp_Container"], "LanviRaTable_Invisible"));

			if (HasPopOverControls())
			{
				stringBuilder.Append(GetAbstractPopOverControls());
			}

			// Within this block the order is fixed: static combo items, then the modal window
			// markup, then the manager combo container.
			if (ContainsSELDAZOControlWithAddItem())
			{
				stringBuilder.Append(COMBOBOX_ABSTRACT_STATIC_ITEMS);
				// The format string takes two arguments, filled with the generated names of the
				// ModalWindow control and the ModalWebComponent control, in that order.
				stringBuilder.AppendFormat(GetModalWindowAbstractFormat(), this["ModalWindow"], this["ModalWebComponent"]);
				stringBuilder.Append(MANAGER_COMBO_CONTAINER_ABSTRACT_CONTROL);
			}

			// This closing element has to pair with the opening from the table-opening call.
			// Without it the string is not well-formed and LoadXml throws an XmlException.
			stringBuilder.Append(BASE_HIDDEN_ITEMS_CLOSING_ELEMENT);

			XmlDocument newDocument = new XmlDocument();
			// The fragment is parsed in a separate document because XmlDocument can only load text
			// as a whole document.
			newDocument.LoadXml(stringBuilder.ToString());

			// ImportNode with deep set to true copies the whole parsed subtree into xmlDocument.
			// This step is required because XmlDocument refuses to insert a node owned by another
			// document.
			XmlNode hiddenItemsChild = xmlDocument.ImportNode(newDocument.FirstChild, true);

			// The imported node is passed together with the placeholder path, so the placeholder's
			// position in the layout decides where the generated content ends up.
			ReplaceElementWithItsChildren(hiddenItemsPath, hiddenItemsChild, xmlDocument);
		}

		// Looks at every ControlInfo node anywhere in the tree. The result is true as soon as one
		// is a ComboBox or GeneXusCheckList with ExistsAddItem set, and false when no ControlInfo
		// nodes exist.
		private bool ContainsSELDAZOControlWithAddItem()
		{
			return SelectElements<ControlInfoNode>("//ControlInfo").Any(c => (c.ControlType == ControlType.ComboBox || c.ControlType == ControlType.GeneXusCheckList) && c.ExistsAddItem);
		}

		// Appends each stored section, in list order, as a new last child of the document's first
		// node. An empty list leaves the document as it is. Each string is parsed separately, so
		// each one must be a well-formed document, and only its first node is copied over.
		private void UpdateHtmlFormSections(XmlDocument xmlDocument)
		{
			foreach (string xml in htmlFormSections)
			{
				XmlDocument sectionDocument = new XmlDocument();
				sectionDocument.LoadXml(xml);

				// Each section is imported first for the same reason as the hidden-items fragment:
				// its nodes belong to sectionDocument until they are copied.
				XmlNode sectionNode = xmlDocument.ImportNode(sectionDocument.FirstChild, true);

				xmlDocument.FirstChild.AppendChild(sectionNode);
			}
		}

		// Runs the passes in a fixed order against one XmlDocument. The placeholder passes come
		// first, then the appended sections, then the three cleanups. Because the cleanups run
		// last, they also see the hidden items, the confirm markup and the appended sections. The
		// result is the serialized document.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			// A fresh list on each call keeps sections from an earlier call on the same node out
			// of this result. UpdateHtmlFormSections appends whatever has been added to the list
			// since this reset.
			this.htmlFormSections = new System.Collections.Generic.List<string>();

			// This is reset for the same reason, so table names recorded in a previous run do not
			// affect this one.
			this.NonDeletableTables = new List<string>();

			XmlDocument xmlDocument = this.GetAbstractXML(webFormPart.KBModel);

			UpdateTitleAbstractForm(xmlDocument);
			UpdateErrorViewerAbstractForm(xmlDocument);
			UpdateChildrenContentAbstractForm(xmlDocument, webFormPart);
			// This pass runs after the children content has been written. It throws when the
			// HiddenItems placeholder is absent, which stops the whole build.
			UpdateHiddenItemsAbstractForm(xmlDocument);
			UpdateConditionalConfirmAbstractForm(xmlDocument);
			// Sections are appended only after every placeholder has been handled, so they are
			// never the target of those rewrites.
			UpdateHtmlFormSections(xmlDocument);
			CleanupDisposableCells(xmlDocument);
			CleanupEmptyRows(xmlDocument);
			CleanupRedundantTables(xmlDocument);

			// OuterXml serializes the whole document, including any XML declaration the base
			// abstract XML contains.
			return xmlDocument.OuterXml;
		}
	}
}
