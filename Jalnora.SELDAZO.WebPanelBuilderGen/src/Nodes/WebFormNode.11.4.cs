/*
 * Collects raw HTML form sections and trims a web form's XML layout in place. AddHTMLFormSection
 * gives each section that opens with a form tag a new number by advancing the shared m_maxFormId
 * counter, wraps it in a Form element, and stores it in htmlFormSections; text that does not open
 * a form is stored under the latest number. The cleanup methods each take the layout XmlDocument
 * and edit it directly: one hands cells and section items to RemoveXmlNodesIfEmpty, one deletes
 * rows that hold only layout elements, and one removes or collapses tables that add nothing. The
 * row and table passes both use GetNonDeletableTables, whose control names protect listed tables
 * and the rows around them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;
using System.Text;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop.Exceptions;

using LanviRa.Utils;
using LanviRa.Resources;
using LanviRa.UI.Processes;

using Artech.Udm.Framework;
using Artech.Common.Framework;
using Artech.Common;
using SELDAZO.Packages.Editors.UI.Helpers;
using Artech.Core.UI;
using Artech.Core.UI.Commands;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Helpers.Collections;
using Artech.Genexus.Common.Communication;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.CodeMetrics;
using Artech.Genexus.Common.Parts.SDT;

using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertiesHandlers;
using LanviRa.Utils.UI;
using LanviRa.UI.Controls;
using BaseInfoItem = Jalnora.SELDAZO.ObjectDesigner.Generator.BaseInfoItem;
using LanviRa.Resources.WebPanel;
using Jalnora.SELDAZO.ObjectDesigner.Generator.CodeGenerationDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator.CodeGenerationDesigner.Events;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The class-level attributes list the variables, controls and methods tied to this node, each
	// under the name given in its last string argument. This partial part adds only the HTML form
	// bookkeeping and the layout cleanup.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), CaptionProperties = "Title", InternalNameVisible = false)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.InternalMember, "ModalWindowOrigin", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.InternalMember, "HttpRequest", false)]
	[VariableDef("Session")]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.InternalMember, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.InternalMember, "TrnContextAtt", false)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.InternalMember, "GridConfiguration", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.InternalMember, "GridColumns", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.InternalMember, "GridColumn", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.InternalMember, "CurrentColumn", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.InternalMember, "FoundColumn", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.InternalMember, "ColumnTitle", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.InternalMember, "AttributeName", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.PublicMember, "GridState", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.InternalMember, "GridStateFilterValue", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.InternalMember, "GridStateKey", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.InternalMember, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.InternalMember, "PopOverControlsItem", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.InternalMember, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.InternalMember, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.InternalMember, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.InternalMember, "PopOverSelectedUrl", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.InternalMember, "GridColumnSelectedByDefault", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.InternalMember, "SavedGridView", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.InternalMember, "Window", false)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.InternalMember, "ServerNowVariable", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.InternalMember, "ServerDateVariable", true)]
	[VariableDef("Message", VariableVisibilityType_Enum.InternalMember, "Message", false)]
	[VariableDef("Guid")]
	[VariableDef("InCollection", VariableVisibilityType_Enum.PublicMember, "InCollection", true)]
	[VariableDef("OutFile")]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.PublicMember, "MultiRowCurrentIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.InternalMember, "WizardMainSDT", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.InternalMember, "WizardItemIndex", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.InternalMember, "WizardItemInCollection", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.InternalMember, "WizardData", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.InternalMember, "ModalEventProgramName", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.InternalMember, "ModalEventReturnValues", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.InternalMember, "WizardStepCompleted", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.PublicMember, "ConfirmationSubId", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.InternalMember, "ConfirmMessage", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.InternalMember, "ConfirmationRequired", true)]
	[ControlDef("ModalWindow", ControlType_Enum.WebControl, ControlVisibilityType_Enum.InternalMember, "K2BT_ModalWindow", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.WebControl, ControlVisibilityType_Enum.InternalMember, "K2BT_ModalWindowComponent", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.WebControl, ControlVisibilityType_Enum.InternalMember, "K2BT_ConfirmDialog", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.WebControl, ControlVisibilityType_Enum.InternalMember, "PopOver_WC", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.WebControl, ControlVisibilityType_Enum.InternalMember, "PopOver_UC", true)]
	[ControlDef("PopOverSection", ControlType_Enum.WebControl, ControlVisibilityType_Enum.InternalMember, "PopOver_Section", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.WebControl, ControlVisibilityType_Enum.InternalMember, "ContextHelpUserControl", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.WebControl, ControlVisibilityType_Enum.InternalMember, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.WebControl, ControlVisibilityType_Enum.InternalMember, "LineSeparatorUserControl", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.PublicMember, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.InternalMember, "ControlsListItem", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.PublicMember, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.InternalMember, "LineSeparatorControlsListItem", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.PublicMember, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.PublicMember, "ActivityListItem", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Code, MethodVisibilityType_Enum.InheritedMember, "'ConfirmYes'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Code, MethodVisibilityType_Enum.InheritedMember, "'ConfirmNo'", true)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Code, MethodVisibilityType_Enum.InheritedMember, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Code, MethodVisibilityType_Enum.InheritedMember, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Code, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Code, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Code, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Code, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Code, MethodVisibilityType_Enum.Private, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Code, MethodVisibilityType_Enum.InheritedMember, "GlobalEvents.K2B_WizardConfirm", true)]
	[MethodDef("StartPage", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
	[MethodDef("Start", MethodType_Enum.Code, MethodVisibilityType_Enum.Private, "Start", false)]
	[MethodDef("OpenPage", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
	[MethodDef("Refresh", MethodType_Enum.Code, MethodVisibilityType_Enum.Private, "Refresh", false)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// Returns the form id that the text is filed under. Example: with m_maxFormId at 2, "
		// <form action='x'>" trims to start with "<FORM" once uppercased, so it gets id 3 and is
		// stored as <Form id="3" type="html"> followed by the text and </Form>. A later "<input/>"
		// is stored unwrapped under id 2's successor, 3.
		public int AddHTMLFormSection(string innerXml)
		{
			// The same trimmed, uppercased prefix test is repeated below to choose the id, the
			// opening tag and the closing tag, so those three steps always agree for one input.
			int formId;
			if (StringUtil.Trim(innerXml).ToUpper().StartsWith("<FORM"))
			{
				// Only a form-opening text advances the counter, so ids start at one more than the
				// initial m_maxFormId and rise by one per form.
				formId = this.m_maxFormId + 1;
				this.m_maxFormId = formId;
			}
			else
			{
				// Fragments that are not a form reuse the current id, which ties them to the most
				// recent form; before any form this is the counter's initial value.
				formId = this.m_maxFormId;
			}
			StringBuilder formSection = new StringBuilder();
			if (StringUtil.Trim(innerXml).ToUpper().StartsWith("<FORM"))
			{
				// The id is written into the wrapper, so the same number returned to the caller
				// can be matched against the stored section.
				formSection.Append(string.Format("<Form id=\"{0}\" type=\"html\">", formId));
			}
			formSection.Append(innerXml);
			if (StringUtil.Trim(innerXml).ToUpper().StartsWith("<FORM"))
			{
				formSection.Append("</Form>");
			}
			// Sections are kept in call order; the list keeps growing with every call, including
			// fragments.
			this.htmlFormSections.Add(formSection.ToString());
			return formId;
		}

		// Passes every cell and then every item directly under a section to RemoveXmlNodesIfEmpty.
		// Cells go first, so an item whose cells were removed is judged after that change.
		private void CleanupDisposableCells(XmlDocument xmlDocumentWebForm)
		{
			RemoveXmlNodesIfEmpty(XPathExpression.Compile("//cell"), xmlDocumentWebForm);
			RemoveXmlNodesIfEmpty(XPathExpression.Compile("//section/item"), xmlDocumentWebForm);
		}

		// Deletes each row whose element descendants are all rows, cells, tables, sections or
		// items. Only element nodes are checked by "*", so text inside a row does not keep it. A
		// row is still kept when any table inside it has a controlName listed by
		// GetNonDeletableTables.
		private void CleanupEmptyRows(XmlDocument xmlDocumentWebForm)
		{
			string[] nonDeletableTables = this.GetNonDeletableTables();
			List<XmlNode> deletableRows = new List<XmlNode>();
			foreach (XmlNode row in xmlDocumentWebForm.SelectNodes("//row"))
			{
				// Zero matches means the row carries no control, only nested layout structure.
				if (row.SelectNodes(".//*[not(self::row or self::cell or self::table or self::section or self::item)]").Count == 0)
				{
					List<XmlNode> tablesContainedInCurrentRow = new List<XmlNode>(row.SelectNodes(".//table").OfType<XmlNode>());
					// A table with no controlName attribute never protects its row; one with a
					// controlName does so only if that name is in the protected list.
					if (tablesContainedInCurrentRow.All((XmlNode tableContainedInCurrentRow) => tableContainedInCurrentRow.Attributes["controlName"] == null || Array.IndexOf(nonDeletableTables, tableContainedInCurrentRow.Attributes["controlName"].Value) < 0))
					{
						// Rows without a parent are skipped, as RemoveChild below needs a parent
						// to call.
						if (row.ParentNode == null)
						{
							continue;
						}
						deletableRows.Add(row);
					}
				}
			}
			// Removal waits until the selection has been walked so the node list is not changed
			// while it is being enumerated. A nested row removed after its outer row still has
			// that outer row as parent, so its RemoveChild call succeeds on the detached subtree.
			deletableRows.ForEach(delegate(XmlNode deletableRow)
			{
				deletableRow.ParentNode.RemoveChild(deletableRow);
			});
		}

		// Repeats passes until none changes the document. Each pass handles at most one table,
		// either deleting it or putting the single node matched by NON_TABLE_XPATH_EXPRESSION in
		// its place, then restarts because the edit invalidates the current node list. Every
		// change removes one table element, so the loop ends.
		private void CleanupRedundantTables(XmlDocument xmlDocumentWebForm)
		{
			bool removedEmpty;
			string[] nonDeletableTables = this.GetNonDeletableTables();
			do
			{
				removedEmpty = false;
				// Tables directly under item, group, grid or layout elements are never candidates,
				// whatever their attributes.
				foreach (XmlNode table in xmlDocumentWebForm.SelectNodes("//*[not(self::item) and not(self::group) and not(self::grid) and not(self::layout)]/table"))
				{
					// A table is kept as it is when its controlName is protected, it has a class,
					// it has responsiveSizes other than "[]", or it has a containerSlotName. An
					// empty "[]" list does not count as styling.
					if (table.Attributes["controlName"] != null && nonDeletableTables.Contains((string)table.Attributes["controlName"].Value)) continue;
					if (table.Attributes["class"] != null) continue;
					if (table.Attributes["responsiveSizes"] != null && !string.Equals(table.Attributes["responsiveSizes"].Value, "[]")) continue;
					if (table.Attributes["containerSlotName"] != null)
					{
						continue;
					}
					// The match count decides the action: zero deletes the table, one collapses it
					// into that node, two or more leave it in place.
					XmlNodeList navigationElementsContainingCurrentTable = table.SelectNodes(WebFormNode.NON_TABLE_XPATH_EXPRESSION);
					if (navigationElementsContainingCurrentTable.Count == 0 && (table.Attributes["controlName"] == null || !nonDeletableTables.Any((string deletableControlName) => string.Equals(deletableControlName, table.Attributes["controlName"].Value))))
					{
						// With nothing matched, the table is dropped together with its whole
						// subtree.
						table.ParentNode.RemoveChild(table);
						removedEmpty = true;
						// The break starts a fresh pass, since the node list was selected before
						// this removal.
						break;
					}
					if (navigationElementsContainingCurrentTable.Count != 1)
					{
						continue;
					}
					// The lambda does not use its parameter, so this is true exactly when the
					// table has no controlName attribute and the protected list holds at least one
					// name. With an empty list it is false for every table.
					bool emptyControlName = nonDeletableTables.Any((string emptyControlNameCandidate) => table.Attributes["controlName"] == null);
					// A descendant table with a class carries styling that would be lost if the
					// outer table were replaced, so such tables are kept.
					bool hasChildTable = table.SelectNodes(".//table[@class]").Count > 0;
					if (emptyControlName)
					{
						continue;
					}
					if (hasChildTable)
					{
						continue;
					}
					// ReplaceChild takes the matched node out of its current place and puts it
					// where the table was, so the rest of the table's content goes away. Example:
					// a section holding a table whose only match is one button ends up holding
					// that button directly.
					table.ParentNode.ReplaceChild(navigationElementsContainingCurrentTable[0], table);
					removedEmpty = true;
					break;
				}
			}
			while (removedEmpty);
		}
	}
}
