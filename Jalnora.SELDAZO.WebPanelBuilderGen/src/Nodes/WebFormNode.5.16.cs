/*
 * Builds and prunes the XML of a generated web form. AddHTMLFormSection wraps caller-supplied
 * markup in a numbered html Form element and stores it in htmlFormSections, taking the next id
 * from the shared counter m_maxFormId. Three cleanup passes edit an XmlDocument in place.
 * CleanupDisposableCells hands cell and section item nodes to RemoveXmlNodesIfEmpty.
 * CleanupEmptyRows removes rows that contain only layout structure, and CleanupRedundantTables
 * removes tables that are empty or that wrap a single node. The row and table passes both use
 * GetNonDeletableTables to keep listed tables in place.
 */
using System;
using System.Xml;
using System.Xml.XPath;
using System.Linq;
using System.Collections.Generic;
using System.Text;

using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// These attributes register the node type as "WebForm", with its caption taken from the Title
	// property. They also declare the controls, variables and methods the node brings, each with a
	// visibility and a target name.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[ControlDef("PopOverSection", ControlType_Enum.USER_CONTROL, ControlVisibilityType_Enum.PUBLIC, "PopOver_Section", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.USER_CONTROL, ControlVisibilityType_Enum.PUBLIC, "PopOver_UC", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.USER_CONTROL, ControlVisibilityType_Enum.PUBLIC, "PopOver_WC", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.USER_CONTROL, ControlVisibilityType_Enum.PUBLIC, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.USER_CONTROL, ControlVisibilityType_Enum.PUBLIC, "K2BT_ConfirmDialog", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.USER_CONTROL, ControlVisibilityType_Enum.PUBLIC, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.USER_CONTROL, ControlVisibilityType_Enum.PUBLIC, "ContextHelpUserControl", true)]
	[ControlDef("ModalWindow", ControlType_Enum.USER_CONTROL, ControlVisibilityType_Enum.PUBLIC, "K2BT_ModalWindow", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.USER_CONTROL, ControlVisibilityType_Enum.PUBLIC, "K2BT_ModalWindowComponent", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.INHERITED, "ServerNowVariable", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.INHERITED, "WizardData", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.INHERITED, "ServerDateVariable", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.PUBLIC, "GridState", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.INHERITED, "GridStateFilterValue", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.INHERITED, "ConfirmMessage", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.INHERITED, "WizardStepCompleted", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.INHERITED, "SavedGridView", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.INHERITED, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.INHERITED, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.INHERITED, "WizardItemInCollection", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.INHERITED, "GridStateKey", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.INHERITED, "LineSeparatorControlsListItem", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.INHERITED, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.PUBLIC, "LineSeparatorControlsList", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.PUBLIC, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.INHERITED, "ControlsListItem", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.PUBLIC, "MultiRowCurrentIndex", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.INHERITED, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.INHERITED, "TrnContextAtt", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.INHERITED, "Message", false)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.PUBLIC, "InCollection", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.INHERITED, "Window", false)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.INHERITED, "ModalEventProgramName", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.INHERITED, "ConfirmationRequired", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.PUBLIC, "ActivityListItem", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.PUBLIC, "ConfirmationSubId", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.INHERITED, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.INHERITED, "GridColumn", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.PUBLIC, "ActivityList", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.INHERITED, "ModalWindowOrigin", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.INHERITED, "ModalEventReturnValues", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.INHERITED, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.INHERITED, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.INHERITED, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.INHERITED, "ColumnTitle", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.INHERITED, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.INHERITED, "PopOverControlsItem", true)]
	[VariableDef("Session")]
	[VariableDef("Guid")]
	[VariableDef("OutFile")]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.INHERITED, "PopOverSelectedUrl", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.INHERITED, "CurrentColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.INHERITED, "AttributeName", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.INHERITED, "GridConfiguration", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.INHERITED, "FoundColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.INHERITED, "GridColumns", true)]

	[MethodDef("GlobalWizardConfirm", MethodType_Enum.SUB, MethodVisibilityType_Enum.PUBLIC, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.SUB, MethodVisibilityType_Enum.PRIVATE, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.SUB, MethodVisibilityType_Enum.PRIVATE, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.SUB, MethodVisibilityType_Enum.PRIVATE, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.WEBMETHOD, MethodVisibilityType_Enum.TEST, "'U_WizardConfirm'", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.SUB, MethodVisibilityType_Enum.PRIVATE, "PopOver_UC.ClearComponent", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.SUB, MethodVisibilityType_Enum.PUBLIC, "'ConfirmYes'", true)]
	[MethodDef("RefreshPage", MethodType_Enum.WEBMETHOD, MethodVisibilityType_Enum.TEST, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.SUB, MethodVisibilityType_Enum.PUBLIC, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("OpenPage", MethodType_Enum.WEBMETHOD, MethodVisibilityType_Enum.TEST, "'U_OpenPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.WEBMETHOD, MethodVisibilityType_Enum.TEST, "'U_StartPage'", false)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.SUB, MethodVisibilityType_Enum.PUBLIC, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("Refresh", MethodType_Enum.SUB, MethodVisibilityType_Enum.PRIVATE, "Refresh", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.SUB, MethodVisibilityType_Enum.PUBLIC, "'ConfirmNo'", true)]
	[MethodDef("Start", MethodType_Enum.SUB, MethodVisibilityType_Enum.PRIVATE, "Start", false)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.SUB, MethodVisibilityType_Enum.PRIVATE, "K2BT_ModalWindow.OnClose", true)]

	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// Each call uses a new id from m_maxFormId, so ids from one node grow by one per section.
		// For example, if m_maxFormId is 3, the section is written as Form id="4" and 4 is
		// returned.
		public int AddHTMLFormSection(string innerXml)
		{
			// The counter is incremented before it is read, so the returned id is always one past
			// the previous maximum. Repeated calls never reuse an id.
			int nextId = ++m_maxFormId;

			StringBuilder formSection = new StringBuilder();

			formSection.AppendFormat(@"<Form id=""{0}"" type=""html"">", nextId);
			// innerXml is appended verbatim with no escaping. The caller must pass a well-formed
			// fragment, or the stored Form string will not parse as XML.
			formSection.Append(innerXml);
			formSection.Append("</Form>");

			// Only the finished string is kept. The returned id is the caller's handle for
			// referring to this section later.
			htmlFormSections.Add(formSection.ToString());

			return nextId;
		}

		private void CleanupDisposableCells(XmlDocument xmlDocumentWebForm)
		{
			// Cells are passed to RemoveXmlNodesIfEmpty before section items, in separate calls.
			// Each compiled expression is applied to the whole document.
			RemoveXmlNodesIfEmpty(XPathExpression.Compile(@"//cell"), xmlDocumentWebForm);
			RemoveXmlNodesIfEmpty(XPathExpression.Compile(@"//section/item"), xmlDocumentWebForm);
		}

		// Collects every qualifying row first and removes them afterwards, so the node list
		// returned by SelectNodes is not changed while it is being enumerated.
		private void CleanupEmptyRows(XmlDocument xmlDocumentWebForm)
		{
			string[] nonDeletableTables = GetNonDeletableTables();

			// Collection with rows to be deleted
			List<XmlNode> listDeletableRow = new List<XmlNode>();

			foreach (XmlNode row in xmlDocumentWebForm.SelectNodes(@"//row"))
			{
				// Collection that contains all the nested table nodes
				List<XmlNode> nestedTables = null;

				if (row.SelectNodes(@".//*[not(self::row or self::cell or self::table or self::section or self::item)]").Count == 0)
				{
					nestedTables = new List<XmlNode>(row.SelectNodes(@".//table").OfType<XmlNode>());

					// All returns true on an empty list, so a structurally empty row with no
					// nested tables always qualifies. A single nested table that IsNotDeletable
					// reports against nonDeletableTables keeps the whole row.
					if (nestedTables.All(t => !IsNotDeletable(t, nonDeletableTables)))
					{
						// A row already detached from the tree has no parent, and RemoveChild
						// would fail on it later. Such a row is therefore never collected.
						if (row.ParentNode != null)
						{
							// We must remove empty rows whose nested tables can be deleted
							listDeletableRow.Add(row);
						}
					}
				}
			}

			// Nested empty rows can both be collected. Removing the outer row first still leaves
			// the inner row attached to its own detached parent, so its RemoveChild call still
			// succeeds.
			listDeletableRow.ForEach(deletableRow => deletableRow.ParentNode.RemoveChild(deletableRow));
		}

		// Repeats passes until a full pass changes nothing. Unwrapping one table can expose its
		// parent table as redundant in turn, so a single pass is not enough.
		private void CleanupRedundantTables(XmlDocument xmlDocumentWebForm)
		{
			bool removedNewTable = false;

			// We must obtain non deletable table names
			string[] nonDeletableTables = GetNonDeletableTables();

			// We remove "redundant" tables. We do this by iterating all GX tables recursively
			// until we find that no tables have been removed in a full iteration
			do
			{
				removedNewTable = false;

				// Only tables whose direct parent element is not an item, group, grid or layout
				// are candidates. Tables directly inside those containers are never removed here.
				foreach (XmlNode table in xmlDocumentWebForm.SelectNodes(@"//*[not(self::item) and not(self::group) and not(self::grid) and not(self::layout)]/table"))
				{
					// A controlName that exactly matches a non-deletable name protects the table.
					// Tables without a controlName skip this check.
					if (table.Attributes["controlName"] != null && nonDeletableTables.Contains(table.Attributes["controlName"].Value))
						continue;

					// Any class attribute keeps the table, whatever its value.
					if (table.Attributes["class"] != null)
						continue;

					// A responsiveSizes value of "[]" is treated like a missing attribute. Any
					// other value, such as "[6,6]", keeps the table.
					if (table.Attributes["responsiveSizes"] != null && table.Attributes["responsiveSizes"].Value != "[]")
						continue;

					if (table.Attributes["containerSlotName"] != null)
						continue;

					// The count of nodes this expression matches inside the table decides the
					// case. Zero matches remove the table, one match is promoted in its place, and
					// two or more leave the table untouched.
					XmlNodeList childNodesWithoutTable = table.SelectNodes(NON_TABLE_XPATH_EXPRESSION);

					// This table must be deleted only if it is "redundant"; it can only be redundant if it is empty or holds a single row or cell
					if (childNodesWithoutTable.Count == 0)
					{
						// Unlike the exact-name check above, this is a prefix test. A listed name
						// "TableMain" also protects a table named "TableMain2". A table without a
						// controlName always passes this test.
						if (!nonDeletableTables.Any(tableName => table.Attributes["controlName"] != null && table.Attributes["controlName"].Value.StartsWith(tableName)))
						{
							// The redundant empty table is removed
							table.ParentNode.RemoveChild(table);
							// The live node list is stale after the tree changes, so the loop
							// breaks and the do-while selects tables again from scratch.
							removedNewTable = true;

							// We must search again after new transformations
							break;
						}
					}
					else if (childNodesWithoutTable.Count == 1)
					{
						if (!nonDeletableTables.Any(tableName => table.Attributes["controlName"] != null && table.Attributes["controlName"].Value.StartsWith(tableName)))
						{
							// ReplaceChild moves this node out of the table into the table's
							// position. The table is detached, together with any other content it
							// still holds.
							XmlNode rowOrCell = childNodesWithoutTable[0];

							// The redundant table is replaced by its only row or cell
							table.ParentNode.ReplaceChild(rowOrCell, table);
							removedNewTable = true;

							// We must search again after new transformations
							break;
						}
					}
				}
			} while (removedNewTable);
		}
	}
}
