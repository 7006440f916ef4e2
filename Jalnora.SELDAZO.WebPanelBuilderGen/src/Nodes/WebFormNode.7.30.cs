/*
 * Tidies a web form's XML layout and sets its title. CleanupEmptyRows deletes rows whose subtree
 * holds only structural elements, and CleanupRedundantTables repeatedly removes tables that wrap
 * nothing or unwraps tables that wrap a single node. Both methods read the NonDeletableTables list
 * through GetNonDeletableTables, and any table whose controlName appears in that list blocks
 * either cleanup. UpdateTitleAbstractForm writes Title into the caption of the textblock whose
 * controlName is "Title" and hands the rest to UpdateTitleNode or SpecialUpdateNode.
 */
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Properties.Folders;
using Jalnora.Common.Properties.UDM;
using Jalnora.Common.Properties.UDM.TypeDesciptor;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CodeParseHelper.Wizards.Grid;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.StyleSheetProperty;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UI.Framework;
using Jalnora.SELDAZO.WebPanelBuilderGen.Definitions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Udm.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;
using System.Xml.XPath;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each VariableDef, MethodDef and ControlDef below pairs a key with a visibility and a name
	// string. Names like MultipleFilterItem_{InternalName} carry a brace placeholder, and the last
	// two VariableDef entries give only a key.
	[VariableDef("Message", VariableVisibilityType_Enum.Public, "Message", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Public, "TrnContext", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.Public, "Window", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Private, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Private, "InCollection", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Public, "TrnContextAtt", false)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Public, "ServerDateVariable", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Public, "ServerNowVariable", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Public, "GridStateFilterValue", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Public, "GridStateKey", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Private, "GridState", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Private, "ActivityListItem", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Private, "ActivityList", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Public, "ConfirmationRequired", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Public, "ConfirmMessage", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Private, "ConfirmationSubId", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Public, "LineSeparatorControlsListItem", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Public, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Private, "LineSeparatorControlsList", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Private, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Public, "ControlsListItem", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Public, "WizardData", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Public, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Public, "GridColumnSelectedByDefault", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Public, "AttributeName", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Public, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Public, "CurrentColumn", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Public, "GridColumn", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Public, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Public, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Public, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Public, "FoundColumn", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Public, "WizardStepCompleted", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Public, "SavedGridView", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Public, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Public, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Public, "WizardItemInCollection", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Public, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Public, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Public, "PopOverSelectedUrl", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[MethodDef("RefreshPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.Regular, ControlVisibilityType_Enum.Public, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.Regular, ControlVisibilityType_Enum.Public, "I_ButtonConfirmNo", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Regular, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Regular, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Regular, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
	[MethodDef("OpenPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
	[MethodDef("ConfirmYes", MethodType_Enum.Regular, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Regular, MethodVisibilityType_Enum.Native, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Regular, MethodVisibilityType_Enum.Native, "PopOver_UC.ClearComponent", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Regular, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true)]
	[MethodDef("Start", MethodType_Enum.Regular, MethodVisibilityType_Enum.Native, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.Regular, MethodVisibilityType_Enum.Native, "Refresh", false)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.Regular, ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Regular, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Regular, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Regular, ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Regular, ControlVisibilityType_Enum.Public, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Regular, ControlVisibilityType_Enum.Public, "TableConditionalConfirm", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Regular, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Regular, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, Jalnora.SELDAZO.Common.IForm
	{
		// Deletes every row that holds no content element and no protected table, without touching
		// rows that are already detached.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CleanupEmptyRows(XmlDocument xmlDocumentWebForm)
		{
			// Snapshot of the protected names, taken once, so a later change to NonDeletableTables
			// does not affect this pass.
			string[] nonDeletableTables = this.GetNonDeletableTables();
			List<XmlNode> deletableRows = new List<XmlNode>();
			foreach (XmlNode row in xmlDocumentWebForm.SelectNodes("//row"))
			{
				// A row is only a candidate when every descendant element is row, cell, table,
				// section or item. For example, a row whose cell holds a textblock is kept, while
				// a row holding only nested cells and tables may be deleted.
				if (row.SelectNodes(".//*[not(self::row or self::cell or self::table or self::section or self::item)]").Count != 0)
				{
					continue;
				}
				List<XmlNode> tables = new List<XmlNode>(row.SelectNodes(".//table").OfType<XmlNode>());
				if (tables != null && tables.Count() != 0)
				{
					// Keeps the row when any descendant table has a controlName in the protected
					// list. Tables without a controlName never protect a row.
					if (!tables.All((XmlNode table) => table.Attributes["controlName"] == null || !nonDeletableTables.Contains(table.Attributes["controlName"].Value)))
					{
						continue;
					}
				}
				if (row.ParentNode == null)
				{
					continue;
				}
				// Nested empty rows are both collected, outer one first, because "//row" yields
				// document order.
				deletableRows.Add(row);
			}
			// Removal runs after the scan so the tree is not changed while the node list is
			// enumerated. An inner row whose outer row was already removed still has its parent
			// cell inside the detached subtree, so RemoveChild still works there.
			deletableRows.ForEach((XmlNode deletableRow) => deletableRow.ParentNode.RemoveChild(deletableRow));
		}

		// Collapses wrapper tables until one full scan makes no change. Each change takes at least
		// one table element out of the document, so the loop ends once no collapsible table
		// remains.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CleanupRedundantTables(XmlDocument xmlDocumentWebForm)
		{
			bool changed = false;
			string[] nonDeletableTables = this.GetNonDeletableTables();
			do
			{
				changed = false;
				// Only tables whose parent is not item, group, grid or layout are considered, so
				// tables directly under those elements are never removed or unwrapped here.
				foreach (XmlNode table in xmlDocumentWebForm.SelectNodes("//*[not(self::item) and not(self::group) and not(self::grid) and not(self::layout)]/table"))
				{
					// Checks whether any descendant with a controlName attribute has the given
					// name. It is called once per protected name, so each call rescans the whole
					// subtree of the table.
					Func<string, bool> containsNonDeletable = (string name) => table.SelectNodes(".//*[@controlName]").OfType<XmlNode>().Any((XmlNode node) => node.Attributes["controlName"].Value == name);
					// A table that is itself protected is left as is.
					if (table.Attributes["controlName"] != null && nonDeletableTables.Contains(table.Attributes["controlName"].Value))
					{
						continue;
					}
					// Any class attribute, even an empty one, keeps the table.
					if (table.Attributes["class"] != null)
					{
						continue;
					}
					// A responsiveSizes value of "[]" counts the same as a missing attribute. Any
					// other value keeps the table.
					if (table.Attributes["responsiveSizes"] != null && table.Attributes["responsiveSizes"].Value != "[]")
					{
						continue;
					}
					// The number of nodes matched by NON_TABLE_XPATH_EXPRESSION decides the
					// outcome: zero means the table is deleted, one means it is unwrapped, and
					// more means it stays.
					XmlNodeList selectNodes = table.SelectNodes(NON_TABLE_XPATH_EXPRESSION);
					// With zero matches and no protected descendant, the whole table, including
					// any nested tables, is removed.
					if (selectNodes.Count == 0 && !nonDeletableTables.Any(containsNonDeletable))
					{
						table.ParentNode.RemoveChild(table);
						changed = true;
						// The scan restarts with a fresh query after each change. Removing an
						// inner table can leave its outer table with zero or one match, and the
						// restart lets a later pass collapse it.
						break;
					}
					// More than one match, or a protected descendant, keeps the table.
					if (selectNodes.Count != 1 || nonDeletableTables.Any(containsNonDeletable))
					{
						continue;
					}
					XmlNode child = selectNodes[0];
					// The single matched node leaves its old position and takes the table's place
					// in the parent. The table is dropped together with anything else it still
					// held.
					table.ParentNode.ReplaceChild(child, table);
					changed = true;
					break;
				}
			}
			while (changed);
		}

		// Names of tables that both cleanup methods must keep. The list has to be set before
		// either cleanup runs, because GetNonDeletableTables reads it directly.
		public List<string> NonDeletableTables
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this._ndt;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this._ndt = value;
			}
		}

		// Returns an array copy, so later edits to the list do not reach a cleanup that is already
		// running.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string[] GetNonDeletableTables()
		{
			return this.NonDeletableTables.ToArray();
		}

		// When Title is non-empty and TitleEditableInAbstractForm() allows it, the Title textblock
		// must exist and its caption is overwritten. Otherwise the same expression goes to
		// SpecialUpdateNode.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateTitleAbstractForm(XmlDocument xmlDocument)
		{
			// The compiled expression is passed on to UpdateTitleNode or SpecialUpdateNode, while
			// the lookup here uses its text.
			XPathExpression xpathExpression = XPathExpression.Compile("//textblock[@controlName=\"Title\"]");
			if (!string.IsNullOrEmpty(this.Title) && TitleEditableInAbstractForm())
			{
				XmlNode xmlNode = xmlDocument.SelectSingleNode(xpathExpression.Expression);
				if (xmlNode == null)
				{
					// Without a Title textblock the editable title cannot be applied, so the
					// method stops with a resource message instead of skipping the update.
					throw new WebPanelDesignerException(WizardResources.getValue("ContentPageButtonShowMasterPageQuestion"));
				}
				// Replaces the value of the existing caption attribute; it does not add the
				// attribute.
				xmlNode.Attributes["caption"].Value = this.Title;
				UpdateTitleNode(xpathExpression, xmlNode, xmlDocument);
				// Returning here means SpecialUpdateNode runs only when the editable-title branch
				// is not taken.
				return;
			}
			SpecialUpdateNode(xpathExpression, xmlDocument);
		}
	}
}
