/*
 * Builds and prunes the XML layout of a web form. AddHTMLFormSection wraps a caller's XML fragment
 * in a numbered HTML Form element, keeps the string in htmlFormSections and returns the new id,
 * which it takes from the counter m_maxFormId. The cleanup methods edit a web form XmlDocument in
 * place. They drop empty cells, rows that contain nothing but layout structure, and tables that
 * wrap zero or one piece of content. Tables whose controlName appears in GetNonDeletableTables are
 * never removed. A row or wrapper table that has such a table nested inside it is also kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// These attributes declare the standard controls, variables and events for the web form node.
	// A name containing {InternalName}, such as "SELDAZOFilterValuesSDT_{InternalName}", points
	// to a placeholder in the declared name, so each node can get its own variable.
	[ControlDefAttribute("PopOverSection", ControlType_Enum.Math, ControlVisibilityType_Enum.Private, "PopOver_Section", true)]
	[ControlDefAttribute("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Math, ControlVisibilityType_Enum.Private, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDefAttribute("ContextHelpUserControl", ControlType_Enum.Math, ControlVisibilityType_Enum.Private, "ContextHelpUserControl", true)]
	[VariableDefAttribute("TrnContext", VariableVisibilityType_Enum.Private, 
						  "TrnContext", false)]
	[MethodDefAttribute("GlobalWizardConfirm", MethodType_Enum.Math, MethodVisibilityType_Enum.Math, 
						"GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDefAttribute("UserWizardConfirm", MethodType_Enum.Private, MethodVisibilityType_Enum.Private, 
						"'U_WizardConfirm'", true)]
	[MethodDefAttribute("PopOverActivateComponent", MethodType_Enum.Math, MethodVisibilityType_Enum.Friendly, 
						"PopOver_UC.ActivateComponent", true)]
	[MethodDefAttribute("ConfirmYes", MethodType_Enum.Math, MethodVisibilityType_Enum.Math, 
						"'ConfirmYes'", true)]
	[MethodDefAttribute("ConfirmDialogOK", MethodType_Enum.Math, MethodVisibilityType_Enum.Math, 
						"K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDefAttribute("ConfirmDialogCancel", MethodType_Enum.Math, MethodVisibilityType_Enum.Math, 
						"K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDefAttribute("ConfirmNo", MethodType_Enum.Math, MethodVisibilityType_Enum.Math, 
						"'ConfirmNo'", true)]
	[ControlDefAttribute("ConditionalConfirmDialog", ControlType_Enum.Math, ControlVisibilityType_Enum.Private, "K2BT_ConfirmDialog", true)]
	[ControlDefAttribute("LineSeparatorUserControl", ControlType_Enum.Math, ControlVisibilityType_Enum.Private, "LineSeparatorUserControl", true)]
	[MethodDefAttribute("RefreshPage", MethodType_Enum.Private, MethodVisibilityType_Enum.Private, 
						"'U_RefreshPage'", false)]
	[MethodDefAttribute("ModalWindowCloseEvent", MethodType_Enum.Math, MethodVisibilityType_Enum.Friendly, 
			"K2BT_ModalWindow.OnClose", true)]
	[MethodDefAttribute("PopOverClearComponent", MethodType_Enum.Math, MethodVisibilityType_Enum.Friendly, 
			"PopOver_UC.ClearComponent", true)]
	[MethodDefAttribute("TransactionConfirmedGlobalEvent", MethodType_Enum.Math, MethodVisibilityType_Enum.Friendly, 
			"GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDefAttribute("ModalCancelledGlobalEvent", MethodType_Enum.Math, MethodVisibilityType_Enum.Friendly, 
			"GlobalEvents.K2BT_ModalCancelled", true)]
	[VariableDefAttribute("Message", VariableVisibilityType_Enum.Private, 
						  "Message", false)]
	[VariableDefAttribute("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, 
						  "ControlsListItem", true)]
	[VariableDefAttribute("ContextualHelpControlsList", VariableVisibilityType_Enum.Math, 
						  "ControlsList", true)]
	[VariableDefAttribute("LineSeparatorControlsList", VariableVisibilityType_Enum.Math, 
						  "LineSeparatorControlsList", true)]
	[VariableDefAttribute("InCollection", VariableVisibilityType_Enum.Math, 
						  "InCollection", true)]
	[NodeDefinitionAttribute("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible=false, CaptionProperties = "Title")]
	[VariableDefAttribute("MultiRowCurrentIndex", VariableVisibilityType_Enum.Math, 
						  "MultiRowCurrentIndex", true)]
	[VariableDefAttribute("HttpRequest", VariableVisibilityType_Enum.Private, 
						  "HttpRequest", false)]
	[VariableDefAttribute("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, 
					  "LineSeparatorControlsListItem", true)]
	[ControlDefAttribute("ModalWebComponent", ControlType_Enum.Math, ControlVisibilityType_Enum.Private, "K2BT_ModalWindowComponent", true)]
	[ControlDefAttribute("PopOverUserControlName", ControlType_Enum.Math, ControlVisibilityType_Enum.Private, "PopOver_UC", true)]
	[VariableDefAttribute("Window", VariableVisibilityType_Enum.Private, 
						  "Window", false)]
	[ControlDefAttribute("ModalWindow", ControlType_Enum.Math, ControlVisibilityType_Enum.Private, "K2BT_ModalWindow", true)]
	[ControlDefAttribute("PopOverWebComponent", ControlType_Enum.Math, ControlVisibilityType_Enum.Private, 
						  "PopOver_WC", true)]
	[VariableDefAttribute("ConfirmMessage", VariableVisibilityType_Enum.Private, 
						  "ConfirmMessage", true)]
	[VariableDefAttribute("ConfirmationSubId", VariableVisibilityType_Enum.Math, 
						  "ConfirmationSubId", true)]
	[VariableDefAttribute("ConfirmationRequired", VariableVisibilityType_Enum.Private, 
						  "ConfirmationRequired", true)]
	[VariableDefAttribute("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, 
					  "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDefAttribute("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, 
					  "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDefAttribute("MultipleFilterItem", VariableVisibilityType_Enum.Private, 
					  "MultipleFilterItem_{InternalName}", true)]
	[VariableDefAttribute("ColumnTitle", VariableVisibilityType_Enum.Private, 
					  "ColumnTitle", true)]
	[VariableDefAttribute("SelectedByDefault", VariableVisibilityType_Enum.Private, 
					  "GridColumnSelectedByDefault", true)]
	[VariableDefAttribute("GridColumn", VariableVisibilityType_Enum.Private,
		"GridColumn", true)]
	[VariableDefAttribute("ModalWindowOrigin", VariableVisibilityType_Enum.Private,
		"ModalWindowOrigin", true)]
	[MethodDefAttribute("Refresh", MethodType_Enum.Math, MethodVisibilityType_Enum.Friendly, 
						"Refresh", false)]
	[MethodDefAttribute("OpenPage", MethodType_Enum.Private, MethodVisibilityType_Enum.Private, 
						"'U_OpenPage'", false)]
	[MethodDefAttribute("StartPage", MethodType_Enum.Private, MethodVisibilityType_Enum.Private, 
						"'U_StartPage'", false)]
	[VariableDefAttribute("ModalEventReturnValues", VariableVisibilityType_Enum.Private,
		"ModalEventReturnValues", true)]
	[VariableDefAttribute("ModalEventProgramName", VariableVisibilityType_Enum.Private,
		"ModalEventProgramName", true)]
	[MethodDefAttribute("Start", MethodType_Enum.Math, MethodVisibilityType_Enum.Friendly,
		"Start", false)]
	[VariableDefAttribute("OutFile")]
	[VariableDefAttribute("Session")]
	[VariableDefAttribute("PopOverControlsSDT", VariableVisibilityType_Enum.Private,
		"PopOverControls", true)]
	[VariableDefAttribute("ActivityLogProperties")]
	[VariableDefAttribute("ActivityLogProperty")]
	[VariableDefAttribute("Guid")]
	[VariableDefAttribute("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
	[VariableDefAttribute("GridConfiguration", VariableVisibilityType_Enum.Private,
							"GridConfiguration", true)]
	[VariableDefAttribute("CurrentColumn", VariableVisibilityType_Enum.Private,
		"CurrentColumn", true)]
	[VariableDefAttribute("AttributeName", VariableVisibilityType_Enum.Private,
		"AttributeName", true)]
	[VariableDefAttribute("PopOverSelectedUrl", VariableVisibilityType_Enum.Private,
		"PopOverSelectedUrl", true)]
	[VariableDefAttribute("FoundColumn", VariableVisibilityType_Enum.Private,
		"FoundColumn", true)]
	[VariableDefAttribute("GridColumns", VariableVisibilityType_Enum.Private,
		"GridColumns", true)]
	[VariableDefAttribute("WizardItemInCollection", VariableVisibilityType_Enum.Private,
		"WizardItemInCollection", true)]
	[VariableDefAttribute("WizardMainSDT", VariableVisibilityType_Enum.Private,
		"WizardMainSDT", true)]
	[VariableDefAttribute("StepCompleted", VariableVisibilityType_Enum.Private,
		"WizardStepCompleted", true)]
	[VariableDefAttribute("ActivityListItem", VariableVisibilityType_Enum.Math,
		"ActivityListItem", true)]
	[VariableDefAttribute("SavedGridView", VariableVisibilityType_Enum.Private,
		"SavedGridView", true)]
	[VariableDefAttribute("WizardItemIndex", VariableVisibilityType_Enum.Private,
		"WizardItemIndex", true)]
	[VariableDefAttribute("GridStateFilterValue", VariableVisibilityType_Enum.Private,
		"GridStateFilterValue", true)]
	[VariableDefAttribute("GridState", VariableVisibilityType_Enum.Math,
		"GridState", true)]
	[VariableDefAttribute("GridStateKey", VariableVisibilityType_Enum.Private,
		"GridStateKey", true)]
	[VariableDefAttribute("WizardData", VariableVisibilityType_Enum.Private,
		"WizardData", true)]
	[VariableDefAttribute("TrnContextAtt", VariableVisibilityType_Enum.Private,
		"TrnContextAtt", false)]
	[VariableDefAttribute("ServerDateVariable", VariableVisibilityType_Enum.Private,
		"ServerDateVariable", true)]
	[VariableDefAttribute("ActivityList", VariableVisibilityType_Enum.Math,
		"ActivityList", true)]
	[VariableDefAttribute("ServerNowVariable", VariableVisibilityType_Enum.Private,
		"ServerNowVariable", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, 
		IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, 
		ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, 
		IPopOverGenerator, IForm
	{
		// Exposes the _ndt field directly, so the setter stores the caller's list reference and
		// later changes to that list are seen through this property.
		public List<string> NonDeletableTables { get => _ndt; set => _ndt = value; }

		// Each call claims the next id by pre-incrementing m_maxFormId. If the counter is 3, this
		// call stores a Form with id 4 and returns 4, and the next call returns 5. Ids stay unique
		// within this node only while nothing else lowers the counter.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public int AddHTMLFormSection(string innerXml)
		{
			int formId;
			StringBuilder builder;
			this.m_maxFormId++;
			formId = this.m_maxFormId;
			builder = new StringBuilder();

			builder.Append("<Form id=\"" + formId + "\" type=\"html\">");
			// innerXml is appended as given, with no escaping, so the stored section is
			// well-formed XML only if the fragment passed in already is.
			builder.Append(innerXml);
			builder.Append("</Form>");
			this.htmlFormSections.Add(builder.ToString());
			return formId;
		}

		// Passes a compiled XPath that matches every cell element at any depth.
		// RemoveXmlNodesIfEmpty decides which of those cells count as empty and removes them.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CleanupDisposableCells(XmlDocument xmlDocumentWebForm)
		{
			RemoveXmlNodesIfEmpty(XPathExpression.Compile("//cell"), xmlDocumentWebForm);
		}

		// Removes rows that carry no visible content, and keeps any row that has a protected table
		// somewhere inside it.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CleanupEmptyRows(XmlDocument xmlDocumentWebForm)
		{
			XmlNodeList rows = xmlDocumentWebForm.SelectNodes("//row");

			// Matching rows are collected first and removed only after the loop. This way the
			// document is not changed while the node list from SelectNodes is still being
			// enumerated.
			List<XmlNode> deletableRows = new List<XmlNode>();

			string[] nonDeletableTables = GetNonDeletableTables();

			foreach (XmlNode row in rows)
			{
				// A row whose descendants include anything other than row, cell, table, section or
				// item holds real content and is kept. For example, a row whose only descendants
				// are cell, table, row and cell qualifies for removal. A row with a cell that
				// holds a text block does not.
				if (row.SelectNodes(".//*[not(self::row or self::cell or self::table or self::section or self::item)]").Count != 0)
					continue;

				// SelectNodes returns a list, possibly empty, so contentTree is never null. The
				// null check is not needed to reach the next test.
				List<XmlNode> contentTree = new List<XmlNode>(row.SelectNodes(".//table").OfType<XmlNode>());

				// The double negation means the row is skipped when any nested table's controlName
				// is in the protected list. A table with no controlName attribute gives a null
				// lookup value, so it is not protected.
				if (contentTree != null && contentTree.Count != 0 && !contentTree.All(t => !nonDeletableTables.Contains(t.Attributes["controlName"]?.Value)))
					continue;

				// The document element has no parent and is never queued. Nested rows can both be
				// queued. Rows come in document order, so the outer row is removed first. The
				// inner row still has its parent cell inside the detached subtree, so its own
				// RemoveChild call still succeeds.
				if (row.ParentNode != null)
				{
					deletableRows.Add(row);
				}
			}

			deletableRows.ForEach(deletableRow => deletableRow.ParentNode.RemoveChild(deletableRow));
		}

		// Repeats full passes until one pass changes nothing. Each removal or replacement ends the
		// pass at once, because the node list being enumerated no longer matches the document. The
		// next pass runs a fresh query, so chains of wrappers collapse one level per pass.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CleanupRedundantTables(XmlDocument xmlDocumentWebForm)
		{
			bool cleaned = false;

			string[] nonDeletableTables = GetNonDeletableTables();

			do
			{
				cleaned = false;

				// Only tables whose direct parent is not an item, group, grid or layout element
				// are considered. Tables placed directly in those containers are always left
				// alone.
				foreach (XmlNode table in xmlDocumentWebForm.SelectNodes("//*[not(self::item) and not(self::group) and not(self::grid) and not(self::layout)]/table"))
				{
					// A table is kept as it is if it has a class, a containerSlotName, a protected
					// controlName, or a responsiveSizes value other than the empty list "[]". A
					// responsiveSizes attribute equal to "[]" is treated the same as having none.
					if (table.Attributes["class"] != null
					|| table.Attributes["containerSlotName"] != null
					|| nonDeletableTables.Contains(table.Attributes["controlName"]?.Value)
					|| (table.Attributes["responsiveSizes"] != null && !string.Equals(table.Attributes["responsiveSizes"].Value, "[]")))
						continue;

					// childNodes holds whatever NON_TABLE_XPATH_EXPRESSION selects relative to
					// this table. The next two branches act only on how many nodes it returns:
					// zero or exactly one.
					XmlNodeList childNodes = table.SelectNodes(NON_TABLE_XPATH_EXPRESSION);

					// With nothing selected, the table is removed with its whole subtree. The
					// exception is when a descendant table carries a protected controlName,
					// because removing the wrapper would take that table with it.
					if (childNodes.Count == 0
						&& !nonDeletableTables.Any(name => table.SelectNodes(".//table").OfType<XmlNode>().Any(t => t.Attributes["controlName"]?.Value == name)))
					{
						table.ParentNode.RemoveChild(table);
						cleaned = true;
						break;
					}

					// With exactly one node selected and no protected table inside, that node
					// takes the table's place in the parent. The table goes away together with
					// everything else it held, such as wrapper rows and cells. For example, parent
					// cell, table, row, cell, text block becomes parent cell, text block, if the
					// expression selects that text block.
					if (childNodes.Count == 1
						&& !nonDeletableTables.Any(name => table.SelectNodes(".//table").OfType<XmlNode>().Any(t => t.Attributes["controlName"]?.Value == name)))
					{
						XmlNode firstWebChild = childNodes[0];

						// Move children from redundant table 
						table.ParentNode.ReplaceChild(firstWebChild, table);
						// Setting cleaned and breaking restarts the search from the top. Replacing
						// a table can leave its former parent as a new redundant wrapper that a
						// later pass must see.
						cleaned = true;
						break;
					}
				}
			}
			while (cleaned);
		}
	}
}
