/*
 * Gives the web form node two jobs: numbering raw HTML form sections, and pruning the layout tree
 * of a generated web form held in an XmlDocument. AddHTMLFormSection raises the shared counter
 * m_maxFormId, wraps the given markup in a numbered Form element and stores it in
 * htmlFormSections. The three cleanup methods edit the document in place. They remove empty cells
 * and section items, rows with no real content, and tables that hold nothing or only one preserved
 * node. Rows and tables are protected by the same rules: a controlName listed by
 * GetNonDeletableTables, a containerSlotName, or a responsiveSizes value other than "[]".
 */
using System;
using System.Collections.Generic;
using System.Text;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebConnectionImplementations;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner.Model.EditorPanels;
using System.Drawing.Design;
using System.Linq;
using Jalnora.SELDAZO.Common.Helpers;
using K2BT.GX.RuleParser;
using LanviRa.Utils;
using LanviRa.Contracts;
using LanviRa.Contracts.WebPanel;
using Route = LanviRa.Contracts.Route;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers.HTMLParsingUtils;
using Artech.Genexus.Common;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner.Interop.Utilities.GXPreviewer;
using Artech.Architecture.Common.Diagnostics;
using LanviRa.ConvertersManager;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using System.Xml.XPath;
using SELDAZO.Packages.Editors.UI.Common;
using LanviRa.Utils.UI.Common;
using Artech.Genexus.Common.Parts;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[MethodDef("OpenPage", MethodType.Private, MethodVisibilityType.Open, "'U_OpenPage'", false)]
	[MethodDef("StartPage", MethodType.Private, MethodVisibilityType.Open, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType.Private, MethodVisibilityType.Open, "'U_RefreshPage'", false)]
	[MethodDef("UserWizardConfirm", MethodType.Private, MethodVisibilityType.Open, "'U_WizardConfirm'", true)]
	[MethodDef("Start", MethodType.Generator, MethodVisibilityType.Hidden, "Start", false)]
	[MethodDef("Refresh", MethodType.Generator, MethodVisibilityType.Hidden, "Refresh", false)]
	[MethodDef("ModalWindowCloseEvent", MethodType.Generator, MethodVisibilityType.Hidden, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("PopOverActivateComponent", MethodType.Generator, MethodVisibilityType.Hidden, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType.Generator, MethodVisibilityType.Hidden, "PopOver_UC.ClearComponent", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType.Generator, MethodVisibilityType.Hidden, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType.Generator, MethodVisibilityType.Hidden, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("ConfirmDialogOK", MethodType.Generator, MethodVisibilityType.Private, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("ConfirmDialogCancel", MethodType.Generator, MethodVisibilityType.Private, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("GlobalWizardConfirm", MethodType.Generator, MethodVisibilityType.Private, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("ConfirmYes", MethodType.Generator, MethodVisibilityType.Private, "'ConfirmYes'", true)]
	[MethodDef("ConfirmNo", MethodType.Generator, MethodVisibilityType.Private, "'ConfirmNo'", true)]
	[ControlDef("ContextHelpUserControl", ControlType.Control, ControlVisibilityType.Public, "ContextHelpUserControl", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType.Control, ControlVisibilityType.Public, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("ModalWindow", ControlType.Control, ControlVisibilityType.Public, "K2BT_ModalWindow", true)]
	[ControlDef("ModalWebComponent", ControlType.Control, ControlVisibilityType.Public, "K2BT_ModalWindowComponent", true)]
	[ControlDef("PopOverUserControlName", ControlType.Control, ControlVisibilityType.Public, "PopOver_UC", true)]
	[ControlDef("PopOverSection", ControlType.Control, ControlVisibilityType.Public, "PopOver_Section", true)]
	[ControlDef("PopOverWebComponent", ControlType.Control, ControlVisibilityType.Public, "PopOver_WC", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType.Control, ControlVisibilityType.Public, "K2BT_ConfirmDialog", true)]
	[ControlDef("LineSeparatorUserControl", ControlType.Control, ControlVisibilityType.Public, "LineSeparatorUserControl", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType.Public, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType.Hidden, "ControlsListItem", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType.Public, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType.Hidden, "LineSeparatorControlsListItem", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType.Hidden, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType.Hidden, "PopOverControlsItem", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("Session")]
	[VariableDef("OutFile")]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType.Public, "MultiRowCurrentIndex", true)]
	[VariableDef("HttpRequest", VariableVisibilityType.Hidden, "HttpRequest", false)]
	[VariableDef("Guid")]
	[VariableDef("ServerDateVariable", VariableVisibilityType.Hidden, "ServerDateVariable", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType.Hidden, "ServerNowVariable", true)]
	[VariableDef("WizardData", VariableVisibilityType.Hidden, "WizardData", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType.Hidden, "GridStateFilterValue", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType.Hidden, "PopOverSelectedUrl", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType.Hidden, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType.Hidden, "GridStateKey", true)]
	[VariableDef("GridState", VariableVisibilityType.Public, "GridState", true)]
	[VariableDef("SavedGridView", VariableVisibilityType.Hidden, "SavedGridView", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType.Hidden, "WizardItemIndex", true)]
	[VariableDef("StepCompleted", VariableVisibilityType.Hidden, "WizardStepCompleted", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType.Hidden, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType.Hidden, "WizardItemInCollection", true)]
	[VariableDef("TrnContext", VariableVisibilityType.Hidden, "TrnContext", false)]
	[VariableDef("ConfirmMessage", VariableVisibilityType.Hidden, "ConfirmMessage", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType.Public, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType.Public, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType.Public, "ActivityListItem", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType.Hidden, "ConfirmationRequired", true)]
	[VariableDef("InCollection", VariableVisibilityType.Public, "InCollection", true)]
	[VariableDef("Window", VariableVisibilityType.Hidden, "Window", false)]
	[VariableDef("Message", VariableVisibilityType.Hidden, "Message", false)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType.Hidden, "ModalEventReturnValues", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType.Hidden, "ModalEventProgramName", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType.Hidden, "GridConfiguration", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType.Hidden, "CurrentColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType.Hidden, "GridColumns", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType.Hidden, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType.Hidden, "GridColumn", true)]
	[VariableDef("FoundColumn", VariableVisibilityType.Hidden, "FoundColumn", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType.Hidden, "ModalWindowOrigin", true)]
	[VariableDef("AttributeName", VariableVisibilityType.Hidden, "AttributeName", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType.Hidden, "ColumnTitle", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType.Hidden, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType.Hidden, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType.Hidden, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]

	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// Returns the id given to the new section, so the caller can refer to it. Consecutive
		// calls on the same node get consecutive ids.
		public int AddHTMLFormSection(String innerXml)
		{
			int formId;
			StringBuilder result;

			// The counter is raised before it is read. The new section therefore gets the previous
			// maximum plus one: with m_maxFormId at 3, the section becomes id 4 and the counter
			// stays at 4.
			m_maxFormId++;
			formId = m_maxFormId;
			result = new StringBuilder();
			result.Append(String.Format("<Form id=\"{0}\" type=\"html\">", formId));
			// The inner markup is inserted verbatim, with no escaping or checking. The caller must
			// pass well-formed XML for the stored section to parse.
			result.Append(innerXml);
			result.Append("</Form>");
			// The section is kept as a finished string in htmlFormSections.
			htmlFormSections.Add(result.ToString());

			return formId;
		}

		// Cells are processed over the whole document before any section item is. What counts as
		// empty is decided by RemoveXmlNodesIfEmpty.
		private void CleanupDisposableCells(XmlDocument xmlDocumentWebForm)
		{
			RemoveXmlNodesIfEmpty(XPathExpression.Compile("//cell"), xmlDocumentWebForm);
			RemoveXmlNodesIfEmpty(XPathExpression.Compile("//section/item"), xmlDocumentWebForm);
		}

		// Removes every row that holds only layout elements (rows, cells, tables, sections, items)
		// and no protected table. For example, a row whose only content is an empty cell is
		// removed. A row with a cell holding any other element is kept, and so is a row with a
		// nested table whose responsiveSizes is "[1,2]".
		private void CleanupEmptyRows(XmlDocument xmlDocumentWebForm)
		{
			List<XmlNode> deletableRows = new List<XmlNode>();
			// Fetched once per call and shared by every row test below.
			string[] nonDeletableTables = GetNonDeletableTables();

			// Rows are only collected during the walk and removed after it ends. The document is
			// therefore not changed while the selected node list is still being read.
			foreach (XmlNode row in xmlDocumentWebForm.SelectNodes("//row"))
			{
				// An empty row is a row that doesn't have any nested element
				// other than <row>, <cell>, <table>, <section> or <item> elements.
				if (row.SelectNodes(".//*[not(self::row or self::cell or self::table or self::section or self::item)]").Count != 0)
					continue;

				// A row that has <table> elements inside is only deleted when no table meets the condition below.
				List<XmlNode> tableNodes = new List<XmlNode>(row.SelectNodes(".//table").OfType<XmlNode>());
				// When a row contains no table at all, it goes straight on to removal once it has
				// passed the content test above.
				if (tableNodes.Count() > 0)
				{
					// The row is kept if any nested table is protected: a non-deletable
					// controlName, a containerSlotName, or responsiveSizes other than "[]". The &&
					// binds tighter than the ||, so the controlName test stands alone as the first
					// alternative.
					if (tableNodes.Any(table => table.Attributes["controlName"] != null &&
						nonDeletableTables.Contains(table.Attributes["controlName"].InnerText) ||
						(table.Attributes["containerSlotName"] != null) ||
						(table.Attributes["responsiveSizes"] != null && table.Attributes["responsiveSizes"].InnerText != "[]")))
						continue;
				}

				// Removal below goes through ParentNode, so a row without a parent is left out of
				// the list.
				if (row.ParentNode == null)
					continue;

				deletableRows.Add(row);
			}

			// Rows are gathered in document order, so an outer empty row is removed before any
			// empty row nested in it. The inner row's parent is still the detached outer row, so
			// its RemoveChild call still succeeds.
			deletableRows.ForEach(deletableRow => deletableRow.ParentNode.RemoveChild(deletableRow));
		}

		// Unwraps or deletes layout tables that add nothing. A table with no preserved child is
		// deleted. A table with exactly one preserved child is replaced by that child. Tables with
		// two or more preserved children are left in place.
		private void CleanupRedundantTables(XmlDocument xmlDocumentWebForm)
		{
			bool thereAreTablesToRemove = false;
			string[] nonDeletableTables = GetNonDeletableTables();

			// We cleanup the WebForm again until there are not redundant tables.
			// Sometimes there are tables that contain another table inside;
			// after removing the inner table the table that contains it may become redundant too.
			do
			{
				// Reset on each pass, so the loop stops after the first pass that changes nothing.
				thereAreTablesToRemove = false;

				// Tables placed directly under an item, group, grid or layout element are never
				// selected, so they are never removed or unwrapped here.
				foreach (XmlNode table in xmlDocumentWebForm.SelectNodes("//*[not(self::item) and not(self::group) and not(self::grid) and not(self::layout)]/table"))
				{
					// Each of these checks protects a table outright: a listed controlName, any
					// class attribute, a responsiveSizes value other than "[]", or a
					// containerSlotName.
					if (table.Attributes["controlName"] != null && nonDeletableTables.Contains(table.Attributes["controlName"].InnerText))
						continue;
					if (table.Attributes["class"] != null)
						continue;
					if (table.Attributes["responsiveSizes"] != null && table.Attributes["responsiveSizes"].InnerText != "[]")
						continue;
					if (table.Attributes["containerSlotName"] != null)
						continue;

					// The number of nodes matched by NON_TABLE_XPATH_EXPRESSION decides what
					// happens to the table: zero, one, or more.
					XmlNodeList tablePreservedChildNodes = table.SelectNodes(NON_TABLE_XPATH_EXPRESSION);
					if (tablePreservedChildNodes.Count == 0 &&
						!nonDeletableTables.Any(nonDeletableTable => nonDeletableTable == table.Attributes["controlName"]?.InnerText))
					{
						// The document has now changed, so the loop over the old node list stops.
						// The do-while then runs a fresh query. Each pass removes at most one
						// table.
						table.ParentNode.RemoveChild(table);
						thereAreTablesToRemove = true;
						break;
					}

					// Reached only when at least one preserved node exists. With two or more,
					// neither branch applies and the table stays.
					if (tablePreservedChildNodes.Count == 1 &&
						!nonDeletableTables.Any(nonDeletableTable => nonDeletableTable == table.Attributes["controlName"]?.InnerText))
					{
						XmlNode tablePreservedChildNode = tablePreservedChildNodes.Item(0);
						// The preserved node already sits inside the table, so ReplaceChild first
						// takes it out of its current place. It then puts it where the table was,
						// and the table is dropped with the rest of its contents.
						table.ParentNode.ReplaceChild(tablePreservedChildNode, table);
						thereAreTablesToRemove = true;
						// Unwrapping can leave the parent table redundant as well, which is why
						// the outer loop runs again after each change.
						break;
					}
				}
			} while (thereAreTablesToRemove);
		}
	}
}
