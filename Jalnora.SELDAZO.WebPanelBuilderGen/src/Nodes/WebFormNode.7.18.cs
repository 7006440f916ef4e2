/*
 * Declares, through the attribute stack on the partial WebFormNode class, the events, variables,
 * controls and user methods the designer gets for a web form node. The members here wrap caller
 * XML into numbered HTML form sections and tidy a generated web form XmlDocument in place.
 * AddHTMLFormSection shares the class's m_maxFormId counter and htmlFormSections list across
 * calls. The three cleanup methods each edit the tree directly: the first drops empty cells and
 * section items, the second collapses wrapper tables, and the third deletes rows holding only
 * layout elements. Both table and row cleanup exempt the names returned by GetNonDeletableTables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Design;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.Serialization;
using Jalnora.SELDAZO.Common;
using System.Xml.XPath;
using LanviRa.Utils;



namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each MethodDef, VariableDef and ControlDef pairs a key with a name string; a few names, such
	// as the SELDAZOFilterValuesSDT and MultipleFilterItem ones, embed the braced token
	// {InternalName} as part of that string.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	#region Methods
	[MethodDef("RefreshPage", MethodType_Enum.EventUser, MethodVisibilityType_Enum.User, "'U_RefreshPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.EventUser, MethodVisibilityType_Enum.User, "'U_StartPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.EventUser, MethodVisibilityType_Enum.User, "'U_OpenPage'", false)]
	#endregion

	#region Variables
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Private, "GridConfiguration", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
	[VariableDef("Guid")]
	[VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Private, "ModalEventProgramName", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Private, "ModalWindowOrigin", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Private, "ModalEventReturnValues", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("OutFile")]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
	[VariableDef("Session")]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
	[VariableDef("HttpRequest",VariableVisibilityType_Enum.Private, "HttpRequest", false)]
	#endregion

	#region Controls
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Embedded, ControlVisibilityType_Enum.Embedded, "K2BT_ConfirmDialog", true)]	
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Embedded, ControlVisibilityType_Enum.Embedded, "ContextHelpUserControl", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Embedded, ControlVisibilityType_Enum.Embedded, "LineSeparatorUserControl", true)]
	[ControlDef("ModalWindow", ControlType_Enum.Embedded, ControlVisibilityType_Enum.Embedded, "K2BT_ModalWindow", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.Embedded, ControlVisibilityType_Enum.Embedded, "K2BT_ModalWindowComponent", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Embedded, ControlVisibilityType_Enum.Embedded, "PopOver_UC", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Embedded, ControlVisibilityType_Enum.Embedded, "PopOver_WC", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Embedded, ControlVisibilityType_Enum.Embedded, "PopOver_Section", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Embedded, ControlVisibilityType_Enum.Embedded, "Table_LineSeparator_ContextHelp_Container", true)]
	#endregion

    #region Events
    [MethodDef("Start", MethodType_Enum.EventStandard, MethodVisibilityType_Enum.Hide, "Start", false)]
    [MethodDef("Refresh", MethodType_Enum.EventStandard, MethodVisibilityType_Enum.Hide, "Refresh", false)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.EventStandard, MethodVisibilityType_Enum.Hide, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.EventStandard, MethodVisibilityType_Enum.Hide, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.EventStandard, MethodVisibilityType_Enum.Hide, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.EventStandard, MethodVisibilityType_Enum.Hide, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.EventStandard, MethodVisibilityType_Enum.Hide, "PopOver_UC.ClearComponent", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.EventStandard, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.EventUser, MethodVisibilityType_Enum.User, "'U_WizardConfirm'", true)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.EventStandard, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.EventStandard, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.EventStandard, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.EventStandard, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
    #endregion
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		#region HTMLFormProcessor
		// Wraps the given XML in a Form element of type html with a fresh id, stores the markup in
		// htmlFormSections and returns the id so the caller can refer to that section.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public int AddHTMLFormSection(string innerXml)
		{
			// The counter is bumped before use, so ids keep rising across calls; with m_maxFormId
			// at 4 the section gets id 5 and the counter becomes 5.
			int formSectionId = m_maxFormId + 1;
			m_maxFormId = formSectionId;

			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			// innerXml is appended verbatim with no escaping, so it must already be well formed
			// for the stored markup to parse.
			sb.Append(string.Format("<Form id=\"{0}\" type=\"html\">", formSectionId));

			// A null or empty innerXml still yields a section, as an empty Form element with its
			// id.
			if (!string.IsNullOrEmpty(innerXml))
				sb.Append(innerXml);

			sb.Append("</Form>");

			htmlFormSections.Add(sb.ToString());

			return formSectionId;
		}
		#endregion

		#region cleanup methods
		// Cells anywhere in the document are handled first, then items, so the item check sees the
		// tree after cell removal.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void CleanupDisposableCells(XmlDocument xmlDocumentWebForm)
		{
			// eliminates empty cells and items
			RemoveXmlNodesIfEmpty(XPathExpression.Compile("//cell"), xmlDocumentWebForm);
			// Only items whose direct parent is a section are matched; items under other elements
			// are left alone.
			RemoveXmlNodesIfEmpty(XPathExpression.Compile("//section/item"), xmlDocumentWebForm);
		}

		// Repeats passes over the tables until a whole pass changes nothing; each change collapses
		// one table, either by deleting it or by swapping it for its single matched content node.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void CleanupRedundantTables(XmlDocument xmlDocumentWebForm)
		{
			XmlNodeList childNodes;
			bool anyChanges = false;

			// Tables should not have only table elements inside, except some controls
			string[] nonDeletableTables = GetNonDeletableTables();
			// After each edit the loop breaks out and rebuilds the node list from scratch, so the
			// enumeration never keeps walking a tree it has just changed.
			do
			{
				anyChanges = false;
				// Tables placed directly in an item, group, grid or layout are never selected, so
				// those wrappers survive even when redundant.
				foreach (XmlNode table in xmlDocumentWebForm.SelectNodes("//*[not(self::item) and not(self::group) and not(self::grid) and not(self::layout)]/table"))
				{
					// Tables whose controlName is on the non-deletable list are kept as they are.
					if (table.Attributes["controlName"] != null && nonDeletableTables.Contains(table.Attributes["controlName"].Value))
						continue;

					// Any class attribute, whatever its value, keeps the table, since removing it
					// would lose that styling hook.
					if (table.Attributes["class"] != null)
						continue;

					// A responsiveSizes value of "[]" is treated like a missing attribute; any
					// other value keeps the table.
					if (table.Attributes["responsiveSizes"] != null && table.Attributes["responsiveSizes"].Value != "[]")
						continue;

					// A containerSlotName attribute also exempts the table from both removal and
					// collapsing.
					if (table.Attributes["containerSlotName"] != null)
						continue;

					// The count of nodes matching NON_TABLE_XPATH_EXPRESSION decides the case:
					// zero removes the table, one replaces it, two or more keep it.
					childNodes = table.SelectNodes(NON_TABLE_XPATH_EXPRESSION);
					if (childNodes.Count == 0 && !nonDeletableTables.Any(nonDeletableName => table.Attributes["controlName"]?.Value == nonDeletableName))
					{
						// Removing the table also drops every node under it, including nested
						// tables the expression did not match.
						table.ParentNode.RemoveChild(table);
						anyChanges = true;
						break;
					}

					// Exactly one match is needed to treat the table as a mere wrapper; any other
					// count moves on to the next table.
					if (childNodes.Count != 1 || nonDeletableTables.Any(nonDeletableName => table.Attributes["containerSlotName"]?.Value == nonDeletableName))
						continue;

					XmlNode childNode = childNodes[0];
					// ReplaceChild moves the matched node out of the table into the table's place;
					// anything else inside the table is discarded with it.
					table.ParentNode.ReplaceChild(childNode, table);
					anyChanges = true;
					break;
				}
			}
			while (anyChanges);
		}
		// Gathers rows that contain only layout elements and deletes them after the scan, so the
		// node list being enumerated is never edited mid-loop.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void CleanupEmptyRows(XmlDocument xmlDocumentWebForm)
		{
			// Rows holding a table whose controlName is on this list are kept even when otherwise
			// empty.
			string[] nonDeletableTables = GetNonDeletableTables();
			List<XmlNode> deletableRows = new List<XmlNode>();

			foreach (XmlNode row in xmlDocumentWebForm.SelectNodes("//row"))
			{
				// Only elements are checked, so a row whose cells contain just text or attributes
				// still counts as empty and is removed.
				if (row.SelectNodes(".//*[not(self::row or self::cell or self::table or self::section or self::item)]").Count != 0)
					continue;

				// Tables at any depth below the row are gathered, not just direct children.
				List<XmlNode> childTables = new List<XmlNode>(row.SelectNodes(".//table").OfType<XmlNode>());
				if (childTables != null && childTables.Count() != 0)
				{
					// One protected table anywhere inside is enough to keep the row; tables
					// without a controlName never match the list.
					if (!childTables.All(childTable => !nonDeletableTables.Contains(childTable.Attributes["controlName"]?.Value)))
						continue;
				}

				// Removal works through the parent node, so a row with no parent cannot be
				// detached and is skipped.
				if (row.ParentNode == null)
					continue;

				deletableRows.Add(row);
			}
			// When nested empty rows are both collected, the outer one is removed first; the inner
			// one is then detached from the already removed outer row, which does no harm.
			deletableRows.ForEach(deletableRow => deletableRow.ParentNode.RemoveChild(deletableRow));
		}
		#endregion
	}
}
