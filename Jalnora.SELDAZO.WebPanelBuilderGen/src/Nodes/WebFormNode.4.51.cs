/*
 * Declares the generator definitions for the WebForm designer node and prunes its generated XML
 * layout before output. CleanupEmptyRows and CleanupRedundantTables both take a snapshot of the
 * NonDeletableTables list through GetNonDeletableTables and leave any table whose controlName
 * appears there in the document. CleanupEmptyRows drops rows that hold only structural elements.
 * CleanupRedundantTables repeatedly removes empty tables or collapses single-child tables until a
 * full scan changes nothing. UpdateTitleAbstractForm either removes the Title textblock or writes
 * the node's Title into its caption.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;
using System.Xml.XPath;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The first argument is the designer-side name and the third is the name it is given in the
	// form; they can differ, as with ContextualHelpControlsListItem mapping to ControlsListItem,
	// and several targets embed an {InternalName} token.
	[VariableDef("Message", VariableVisibilityType_Enum.NonConditional, "Message", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.NonConditional, "TrnContext", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.NonConditional, "Window", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Conditional, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Conditional, "InCollection", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.NonConditional, "GridStateFilterValue", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.NonConditional, "ServerDateVariable", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Conditional, "GridState", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.NonConditional, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.NonConditional, "GridStateKey", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.NonConditional, "HttpRequest", false)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.NonConditional, "ConfirmationRequired", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Conditional, "ConfirmationSubId", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Conditional, "ActivityListItem", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Conditional, "ActivityList", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Conditional, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.NonConditional, "LineSeparatorControlsListItem", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.NonConditional, "ControlsListItem", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.NonConditional, "ConfirmMessage", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Conditional, "ControlsList", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.NonConditional, "CurrentColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.NonConditional, "AttributeName", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.NonConditional, "GridColumns", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.NonConditional, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.NonConditional, "FoundColumn", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.NonConditional, "ColumnTitle", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.NonConditional, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.NonConditional, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.NonConditional, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.NonConditional, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.NonConditional, "GridColumn", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.NonConditional, "ServerNowVariable", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.NonConditional, "WizardItemInCollection", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.NonConditional, "WizardMainSDT", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.NonConditional, "WizardData", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.NonConditional, "WizardStepCompleted", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.NonConditional, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.NonConditional, "PopOverControlsItem", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.NonConditional, "WizardItemIndex", true)]
	[VariableDef("ActivityLogProperties")]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Property, ControlVisibilityType_Enum.Readonly, "ContextHelpUserControl", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.Property, ControlVisibilityType_Enum.Readonly, "I_ButtonConfirmYes", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Property, ControlVisibilityType_Enum.Readonly, "LineSeparatorUserControl", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Public, MethodVisibilityType_Enum.ClientCall, "PopOver_UC.ClearComponent", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Property, ControlVisibilityType_Enum.Readonly, "TableConditionalConfirm", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Property, ControlVisibilityType_Enum.Readonly, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Property, ControlVisibilityType_Enum.Readonly, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Property, ControlVisibilityType_Enum.Readonly, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.Property, ControlVisibilityType_Enum.Readonly, "I_ButtonConfirmNo", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.Property, ControlVisibilityType_Enum.Readonly, "Section_CondConf_Dialog", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Property, ControlVisibilityType_Enum.Readonly, "PopOver_Section", true)]
	[MethodDef("StartPage", MethodType_Enum.Event, MethodVisibilityType_Enum.User, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.Event, MethodVisibilityType_Enum.User, "'U_RefreshPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.Event, MethodVisibilityType_Enum.User, "'U_OpenPage'", false)]
	[MethodDef("Start", MethodType_Enum.Public, MethodVisibilityType_Enum.ClientCall, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.Public, MethodVisibilityType_Enum.ClientCall, "Refresh", false)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Property, ControlVisibilityType_Enum.Readonly, "PopOver_UC", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.User, "'U_WizardConfirm'", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Public, MethodVisibilityType_Enum.ClientCall, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Public, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Public, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Public, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Property, ControlVisibilityType_Enum.Readonly, "PopOver_WC", true)]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	public partial class WebFormNode : BaseDesignerRootNode,
		IVariablesGenerator,
		IMethodsGenerator,
		IWebFormGenerator,
		IRulesGenerator,
		IGetCommands,
		INodeGetDefaultValue,
		IAbstractWebFormGenerator,
		ISelectWebFormGenerator, INodeIsVisibleProperty,
		ILanviRaPreview, IHTMLFormProcessor
		, IDynamicVariablesGenerator, IPopOverGenerator
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CleanupEmptyRows(XmlDocument xmlDocumentWebForm)
		{
			// Rows are gathered first and detached only after the loop, so the document is not
			// modified while its node list is being enumerated.
			List<XmlNode> deletableRows = new List<XmlNode>();
			string[] nonDeletableTables = GetNonDeletableTables();

			// Nested rows are all matched here; if both an outer and an inner row qualify, both
			// are queued, and removing the inner one later still works because it keeps its parent
			// inside the detached subtree.
			foreach (XmlNode row in xmlDocumentWebForm.SelectNodes("//row"))
			{
				// Any descendant other than row, cell, table, section or item counts as real
				// content, so a row containing even one control is kept.
				if (row.SelectNodes(".//*[not(self::row or self::cell or self::table or self::section or self::item)]").Count != 0)
				{
					continue;
				}

				List<XmlNode> tables = new List<XmlNode>(row.SelectNodes(".//table").OfType<XmlNode>());
				// The row is kept when any nested table has a controlName found in the protected
				// list; tables without a controlName never protect a row.
				if (tables.Count != 0 && !tables.All(table => table.Attributes["controlName"] == null || !nonDeletableTables.Contains(table.Attributes["controlName"].Value)))
				{
					continue;
				}

				// A row without a parent cannot be detached through RemoveChild, so it is not
				// queued.
				if (row.ParentNode != null)
				{
					deletableRows.Add(row);
				}
			}

			deletableRows.ForEach(deletableRow => deletableRow.ParentNode.RemoveChild(deletableRow));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CleanupRedundantTables(XmlDocument xmlDocumentWebForm)
		{
			// Taken once per call, so the same protected names apply on every pass of the loop
			// below.
			string[] nonDeletableTables = GetNonDeletableTables();
			// Set whenever a table is removed or replaced; the scan then starts over on a fresh
			// node list, because the old one is stale and the change may have made an enclosing
			// table redundant.
			bool changed;
			do
			{
				changed = false;
				// Tables directly under item, group, grid or layout elements are never candidates,
				// so only tables nested in other layout containers are flattened.
				foreach (XmlNode table in xmlDocumentWebForm.SelectNodes("//*[not(self::item) and not(self::group) and not(self::grid) and not(self::layout)]/table"))
				{
					XmlAttribute controlName = table.Attributes["controlName"];
					if (controlName != null && nonDeletableTables.Contains(controlName.Value))
					{
						continue;
					}

					// A table carrying a class attribute keeps its styling wrapper and is left as
					// is.
					if (table.Attributes["class"] != null)
					{
						continue;
					}

					XmlAttribute responsiveSizes = table.Attributes["responsiveSizes"];
					// A responsiveSizes value of exactly "[]" counts as no sizes, so such a table
					// can still be removed; any other value keeps it.
					if (responsiveSizes != null && responsiveSizes.Value != "[]")
					{
						continue;
					}

					// The number of nodes matched by NON_TABLE_XPATH_EXPRESSION decides the
					// action: zero removes the table, one replaces the table with that node, and
					// two or more keep it.
					XmlNodeList content = table.SelectNodes(NON_TABLE_XPATH_EXPRESSION);
					// ContainsTable only searches descendants; the table's own controlName was
					// already checked above, so a protected table nested anywhere inside also
					// blocks removal.
					if (content.Count == 0 && !nonDeletableTables.Any(tableName => ContainsTable(table, tableName)))
					{
						table.ParentNode.RemoveChild(table);
						changed = true;
						break;
					}

					if (content.Count == 1 && !nonDeletableTables.Any(tableName => ContainsTable(table, tableName)))
					{
						// ReplaceChild moves this node out of its current place inside the table
						// and puts it where the table stood, so the wrapper and any other
						// structure around the node are discarded.
						XmlNode replacement = content[0];
						table.ParentNode.ReplaceChild(replacement, table);
						changed = true;
						break;
					}
				}
			}
			while (changed);
		}

		// Returns true at the first descendant table whose controlName equals tableName exactly
		// (case-sensitive); tables without a controlName are skipped by the XPath predicate.
		private static bool ContainsTable(XmlNode table, string tableName)
		{
			foreach (XmlNode innerTable in table.SelectNodes(".//table[@controlName]"))
			{
				if (innerTable.Attributes["controlName"].Value == tableName)
				{
					return true;
				}
			}
			return false;
		}

		// The list of controlName values that the cleanup methods must not remove; both methods
		// read it through GetNonDeletableTables, so it has to be set before either one runs.
		public List<string> NonDeletableTables
		{
			get { return _ndt; }
			set { _ndt = value; }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string[] GetNonDeletableTables()
		{
			// List.ToArray returns a copy, so later changes to the list do not affect a cleanup
			// already in progress.
			return NonDeletableTables.ToArray();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateTitleAbstractForm(XmlDocument xmlDocument)
		{
			// Compiled only to carry the expression text; the same expression is handed to both
			// the remove and the update helpers so that they target the same control.
			XPathExpression titleExpression = XPathExpression.Compile("//textblock[@controlName=\"Title\"]");
			// A null or empty Title removes the title control entirely instead of leaving a
			// textblock with a blank caption.
			if (string.IsNullOrEmpty(Title))
			{
				RemoveTitleControl(titleExpression, xmlDocument);
				return;
			}

			// SelectSingleNode returns only the first textblock named Title in document order.
			XmlNode titleNode = xmlDocument.SelectSingleNode(titleExpression.Expression);
			if (titleNode == null)
			{
				// A non-empty Title with no matching textblock is treated as a designer error
				// rather than being silently skipped.
				throw new WebPanelDesignerException(TitleControlNotFoundMessage());
			}

			// Assumes the title textblock already has a caption attribute; its value is
			// overwritten with the node's Title before UpdateTitleControl runs.
			titleNode.Attributes["caption"].Value = Title;
			UpdateTitleControl(titleExpression, titleNode, xmlDocument);
		}
	}
}
