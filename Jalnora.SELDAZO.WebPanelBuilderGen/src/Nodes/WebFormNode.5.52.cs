/*
 * Post-processes the XML of a generated web form. Rows that hold nothing but rows, cells, tables,
 * sections and items are dropped. Tables that wrap nothing, or only one node, are removed or
 * replaced by that node. The title caption is filled in, and the form is checked for the error
 * viewer it needs. Both cleanup passes read the shared NonDeletableTables list through a fresh
 * array copy, and they edit the document in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.XPath;
using Jalnora.Architecture.Common.Entities;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Layout;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Theme;
using Jalnora.Udm.Framework.Handlers;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Declares the controls, methods and variables this node contributes, each mapped to a
	// generated name. Three variable names carry an {InternalName} placeholder where the others
	// are fixed text, and user method names are wrapped in single quotes while event names are
	// not.
	[ControlDef("PopOverUserControlName", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "PopOver_UC")]
	[ControlDef("PopOverWebComponent", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Public, "PopOver_WC")]
	[ControlDef("PopOverSection", ControlType_Enum.Section, ControlVisibilityType_Enum.Public, "PopOver_Section")]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container")]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "ContextHelpUserControl")]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl")]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.Button, ControlVisibilityType_Enum.Public, "I_ButtonConfirmYes")]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.Button, ControlVisibilityType_Enum.Public, "I_ButtonConfirmNo")]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "Confirm_Hidden_ActionsTable")]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "TableConditionalConfirm")]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.Section, ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog")]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Section, ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog_Inner")]
	[MethodDef("OpenPage", MethodType_Enum.User, MethodVisibilityType_Enum.Protected, "'U_OpenPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.User, MethodVisibilityType_Enum.Protected, "'U_RefreshPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.User, MethodVisibilityType_Enum.Protected, "'U_StartPage'", false)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Refresh", false)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Start", false)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.User, MethodVisibilityType_Enum.Protected, "'U_WizardConfirm'")]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent")]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent")]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm")]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmYes'")]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmNo'")]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), CaptionProperties = "Title", InternalNameVisible = false)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn")]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList")]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem")]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName")]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage")]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired")]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId")]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList")]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem")]
	[VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue")]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection")]
	[VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns")]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn")]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable")]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle")]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}")]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}")]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}")]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault")]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn")]
	[VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState")]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey")]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable")]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl")]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT")]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData")]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection")]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex")]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls")]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem")]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList")]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem")]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator
	{
		#region scripts overrides

		// Removes every row whose descendants are only row, cell, table, section or item elements,
		// as long as each table inside it passes RenderEngine.IsTableDeletable against the
		// non-deletable list.
		private void CleanupEmptyRows(XmlDocument xmlDocumentWebForm)
		{
			//Detect only deletable tables that doesn't have any 
			//other controls out of rows and cells.

			var deletableRows = new List<XmlNode>();
			// Taken once as an array snapshot, so the same list is used for every row checked in
			// this pass.
			var nonDeletableTables = GetNonDeletableTables();

			//Non-Deletable tables are excluded.
			var nodes = xmlDocumentWebForm.SelectNodes("//row");
			foreach (XmlNode node in nodes)
			{
				List<XmlNode> parentTables = null;

				// Any other descendant element, such as a textblock, keeps the row and everything
				// under it.
				if (node.SelectNodes(".//*[not(self::row or self::cell or self::table or self::section or self::item)]").Count != 0)
					continue; //contains other controls besides rows, cells or tables in cells

				parentTables = new List<XmlNode>(node.SelectNodes(".//table").OfType<XmlNode>());

				// A row holding no tables at all counts as empty. Otherwise a single protected
				// table anywhere inside the row keeps the whole row.
				if (parentTables.Count == 0 || parentTables.All(table => RenderEngine.IsTableDeletable(table, nonDeletableTables)))
				{
					// Only rows with a parent are queued, because removal goes through ParentNode.
					if (node.ParentNode != null)
					{
						deletableRows.Add(node);
					}
				}
			}

			//Actually, delete the rows
			deletableRows.ForEach(delegate(XmlNode deletableRow)
			{
				// Removal waits until after the scan, so the node list returned by SelectNodes is
				// not edited while it is being enumerated. A nested row can also be queued after
				// its outer row; its own parent link still holds once the outer row is detached.
				deletableRow.ParentNode.RemoveChild(deletableRow);
			});
		}


		// Repeatedly removes empty tables, or replaces a table with its only matched child, until
		// a full pass makes no change.
		private void CleanupRedundantTables(XmlDocument xmlDocumentWebForm)
		{
			bool isModified = false;
			string[] tablesThatShouldNotBeDeleted = GetNonDeletableTables();
			do
			{
				// Reset on each pass. Only a removal or a replacement sets it again and triggers
				// another scan.
				isModified = false;

				// Tables placed directly under item, group, grid or layout elements are never
				// candidates, whatever they contain.
				var nodes = xmlDocumentWebForm.SelectNodes("//*[not(self::item) and not(self::group) and not(self::grid) and not(self::layout)]/table");


				foreach (XmlNode table in nodes)
				{
					var tableXml = table;

					// A table whose controlName appears in the list exactly is kept.
					if (tableXml.Attributes["controlName"] != null && tablesThatShouldNotBeDeleted.Contains(tableXml.Attributes["controlName"].Value))
						continue;
					// Any class attribute, even an empty one, keeps the table, because styling
					// would be lost.
					if (tableXml.Attributes["class"] != null)
						continue;
					// Responsive sizes other than the literal "[]" keep the table. An absent
					// attribute or "[]" lets the table go on to the content checks.
					if (tableXml.Attributes["responsiveSizes"] != null && tableXml.Attributes["responsiveSizes"].Value != "[]")
						continue;

					var nonTables = tableXml.SelectNodes(NON_TABLE_XPATH_EXPRESSION);

					// List entries are also searched as text for the quoted control name. For
					// example, an entry reading Show('Table1') keeps an empty Table1 even though
					// that entry is not an exact name.
					if (nonTables.Count == 0 && !tablesThatShouldNotBeDeleted.Any(delegate(string script) { return script.Contains("'" + tableXml.GetAttributeValue("controlName") + "'"); }))
					{
						tableXml.ParentNode.RemoveChild(tableXml);
						isModified = true;
						// The scan stops right after a change because the node list was built
						// before the tree changed. The do loop then selects afresh, so a table
						// whose content has just changed gets checked again.
						break;
					}

					if (nonTables.Count == 1)
					{
						// The setting text from GetAnySetting is matched the same way; if any list
						// entry contains it, the table is left as it is.
						if (tablesThatShouldNotBeDeleted.Any(delegate(string script) { return script.Contains(tableXml.GetAnySetting()); })) continue;

						var lastNonTableNode = nonTables[0];

						// ReplaceChild first detaches the child from inside the table and then
						// puts it where the table was. The table and any other content it still
						// holds drop out of the document.
						tableXml.ParentNode.ReplaceChild(lastNonTableNode, tableXml);
						isModified = true;
						break;
					}
				}
			}
			while (isModified); //We repeat the loop while it's needed
		}



		// Names, or script text, of tables the cleanup passes must keep. The cleanups check
		// entries both for exact control names and for text containing a quoted name.
		public List<string> NonDeletableTables
		{
			get { return _ndt; }
			set { _ndt = value; }
		}

		private string[] GetNonDeletableTables()
		{
			// Returns a copy, so changes made to the list after this call do not affect a pass
			// already running. A null list makes the call throw.
			return NonDeletableTables.ToArray();
		}

		// Writes the node's Title into the caption of the textblock named Title.
		private void UpdateTitleAbstractForm(XmlDocument xmlDocument)
		{
			string path = "//textblock[@controlName=\"Title\"]";

			var titleNodePath = XPathExpression.Compile(path);

			// With an empty or null Title the method returns before the lookup, so a form with no
			// title textblock is accepted in that case.
			if (string.IsNullOrEmpty(Title))
				return;

			var titleNode = xmlDocument.SelectSingleNode(titleNodePath.Expression);
			if (titleNode == null)
			{
				// Thrown only when a title is set but the form has nowhere to show it.
				throw new WebPanelDesignerException("The web panel needs a title to be used as default web form");
			}

			// The textblock must already have a caption attribute. The indexer returns null
			// otherwise, and the assignment then fails.
			titleNode.Attributes["caption"].Value = Title;
		}

		// Checks that the errorviewer named SELDAZOErrorViewer is still in the document. Nothing
		// in the document is changed.
		private void UpdateErrorViewerAbstractForm(XmlDocument xmlDocument)
		{
			// When NeedErrorView is true the check is skipped altogether, so the check applies
			// only when NeedErrorView is false.
			if (NeedErrorView)
				return;

			// Matches any errorviewer with that controlName at any depth. More than one match
			// still passes.
			string path = "//errorviewer[@controlName=\"SELDAZOErrorViewer\"]";

			var errorViewerNodePath = XPathExpression.Compile(path);

			// Throws when no errorviewer named SELDAZOErrorViewer remains, which stops a layout
			// that lost that section.
			if (xmlDocument.SelectNodes(errorViewerNodePath.Expression).Count == 0)
			{
				throw new WebPanelDesignerException("The error viewer section should not be removed");
			}
		}
		#endregion
	}
}
