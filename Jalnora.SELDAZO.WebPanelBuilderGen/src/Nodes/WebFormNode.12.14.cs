/*
 * Post-processes the XmlDocument of a web form that WebFormNode builds. It prunes rows that hold
 * only layout containers and collapses tables that are empty or wrap a single node. It sets or
 * drops the Title textblock, and drops the SELDAZOErrorViewer node when the error view is not
 * needed. The two cleanup methods share the NonDeletableTables list, read through
 * GetNonDeletableTables, and keep tables whose controlName is on it. CleanupRedundantTables is
 * documented to run on the output of CleanupEmptyRows. Every method edits the document in place,
 * and the Title and error viewer updates throw WebPanelDesignerException when a node they need is
 * absent.
 */
using System;
using System.Linq;
using System.Xml;
using System.Xml.XPath;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Framework;
using Jalnora.SELDAZO.UIFramework;
using Jalnora.SELDAZO.Common.Properties;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Web.Common.IntelliSense;
using Artech.Common.IntelliSense;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Ext;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutParts;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutParts.Boolean;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutParts.Checkbox;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutParts.Combobox;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutParts.CSS;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutParts.Date;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutParts.Datetime;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutParts.Html;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutParts.ImageHtmlEditor;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutParts.Numeric;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutParts.Radio;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutParts.RadioImage;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutParts.Text;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutParts.Time;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutParts.Version;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.LayoutNodes.Layout;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.UDM;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using LanviRa.Resources;
using LanviRa.Utils;
using Jalnora.SELDAZO.Web.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// These attributes declare the controls, methods and variables each generated page may use.
	// Names holding {InternalName}, such as "SELDAZOFilterValuesSDT_{InternalName}", take this
	// node's internal name, so each form gets its own copy.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title"),
		ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType.GENERIC, ControlVisibilityType.PRIVATE, "Table_LineSeparator_ContextHelp_Container", true),
		ControlDef("Section_CondConf_Dialog", ControlType.GENERIC, ControlVisibilityType.PRIVATE, "Section_CondConf_Dialog", true),
		ControlDef("Section_CondConf_DialogInner", ControlType.GENERIC, ControlVisibilityType.PRIVATE, "Section_CondConf_Dialog_Inner", true),
		ControlDef("TableConditionalConfirm", ControlType.GENERIC, ControlVisibilityType.PRIVATE, "TableConditionalConfirm", true),
		ControlDef("ContextHelpUserControl", ControlType.GENERIC, ControlVisibilityType.PRIVATE, "ContextHelpUserControl", true),
		ControlDef("LineSeparatorUserControl", ControlType.GENERIC, ControlVisibilityType.PRIVATE, "LineSeparatorUserControl", true),
		ControlDef("ButtonConfirmYes", ControlType.GENERIC, ControlVisibilityType.PRIVATE, "I_ButtonConfirmYes", true),
		ControlDef("ButtonConfirmNo", ControlType.GENERIC, ControlVisibilityType.PRIVATE, "I_ButtonConfirmNo", true),
		ControlDef("Confirm_Hidden_ActionsTable", ControlType.GENERIC, ControlVisibilityType.PRIVATE, "Confirm_Hidden_ActionsTable", true),
		ControlDef("PopOverSection", ControlType.GENERIC, ControlVisibilityType.PRIVATE, "PopOver_Section", true),
		ControlDef("PopOverUserControlName", ControlType.GENERIC, ControlVisibilityType.PRIVATE, "PopOver_UC", true),
		ControlDef("PopOverWebComponent", ControlType.GENERIC, ControlVisibilityType.PRIVATE, "PopOver_WC", true),
		MethodDef("Refresh", MethodType.PRIVATE, MethodVisibilityType.READONLY, "Refresh", false),
		MethodDef("Start", MethodType.PRIVATE, MethodVisibilityType.READONLY, "Start", false),
		MethodDef("UserWizardConfirm", MethodType.USER, MethodVisibilityType.PUBLIC, "'U_WizardConfirm'", true),
		MethodDef("GlobalWizardConfirm", MethodType.PRIVATE, MethodVisibilityType.PRIVATE, "GlobalEvents.SELDAZO_WizardConfirm", true),
		MethodDef("StartPage", MethodType.USER, MethodVisibilityType.PUBLIC, "'U_StartPage'", false),
		MethodDef("RefreshPage", MethodType.USER, MethodVisibilityType.PUBLIC, "'U_RefreshPage'", false),
		MethodDef("OpenPage", MethodType.USER, MethodVisibilityType.PUBLIC, "'U_OpenPage'", false),
		MethodDef("ConfirmYes", MethodType.PRIVATE, MethodVisibilityType.PRIVATE, "'ConfirmYes'", true),
		MethodDef("ConfirmNo", MethodType.PRIVATE, MethodVisibilityType.PRIVATE, "'ConfirmNo'", true),
		MethodDef("PopOverClearComponent", MethodType.PRIVATE, MethodVisibilityType.READONLY, "PopOver_UC.ClearComponent", true),
		MethodDef("PopOverActivateComponent", MethodType.PRIVATE, MethodVisibilityType.READONLY, "PopOver_UC.ActivateComponent", true),
		VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType.GLOBAL, "SELDAZOFilterValuesSDT_{InternalName}", true),
		VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType.GLOBAL, "SELDAZOFilterValuesSDTItem_{InternalName}", true),
		VariableDef("MultipleFilterItem", VariableVisibilityType.GLOBAL, "MultipleFilterItem_{InternalName}", true),
		VariableDef("TrnContext", VariableVisibilityType.GLOBAL, "TrnContext", false),
		VariableDef("TrnContextAtt", VariableVisibilityType.GLOBAL, "TrnContextAtt", false),
		VariableDef("Window", VariableVisibilityType.GLOBAL, "Window", false),
		VariableDef("ConfirmMessage", VariableVisibilityType.GLOBAL, "ConfirmMessage", true),
		VariableDef("Message", VariableVisibilityType.GLOBAL, "Message", false),
		VariableDef("ConfirmationRequired", VariableVisibilityType.GLOBAL, "ConfirmationRequired", true),
		VariableDef("GridStateKey", VariableVisibilityType.GLOBAL, "GridStateKey", true),
		VariableDef("GridState", VariableVisibilityType.LOCAL, "GridState", true),
		VariableDef("GridStateFilterValue", VariableVisibilityType.GLOBAL, "GridStateFilterValue", true),
		VariableDef("GridColumn", VariableVisibilityType.GLOBAL, "GridColumn", true),
		VariableDef("SelectedByDefault", VariableVisibilityType.GLOBAL, "GridColumnSelectedByDefault", true),
		VariableDef("AttributeName", VariableVisibilityType.GLOBAL, "AttributeName", true),
		VariableDef("ColumnTitle", VariableVisibilityType.GLOBAL, "ColumnTitle", true),
		VariableDef("MultiRowCurrentIndex", VariableVisibilityType.LOCAL, "MultiRowCurrentIndex", true),
		VariableDef("InCollection", VariableVisibilityType.LOCAL, "InCollection", true),
		VariableDef("StepCompleted", VariableVisibilityType.GLOBAL, "WizardStepCompleted", true),
		VariableDef("WizardItemIndex", VariableVisibilityType.GLOBAL, "WizardItemIndex", true),
		VariableDef("WizardData", VariableVisibilityType.GLOBAL, "WizardData", true),
		VariableDef("WizardMainSDT", VariableVisibilityType.GLOBAL, "WizardMainSDT", true),
		VariableDef("WizardItemInCollection", VariableVisibilityType.GLOBAL, "WizardItemInCollection", true),
		VariableDef("ServerDateVariable", VariableVisibilityType.GLOBAL, "ServerDateVariable", true),
		VariableDef("ServerNowVariable", VariableVisibilityType.GLOBAL, "ServerNowVariable", true),
		VariableDef("ContextualHelpControlsList", VariableVisibilityType.LOCAL, "ControlsList", true),
		VariableDef("ContextualHelpControlsListItem", VariableVisibilityType.GLOBAL, "ControlsListItem", true),
		VariableDef("ConfirmationSubId", VariableVisibilityType.LOCAL, "ConfirmationSubId", true),
		VariableDef("ActivityList", VariableVisibilityType.LOCAL, "ActivityList", true), VariableDef("ActivityListItem", VariableVisibilityType.LOCAL, "ActivityListItem", true),
		VariableDef("ActivityLogProperties"), VariableDef("ActivityLogProperty"),
		VariableDef("LineSeparatorControlsList", VariableVisibilityType.LOCAL, "LineSeparatorControlsList", true), VariableDef("LineSeparatorControlsListItem", VariableVisibilityType.GLOBAL, "LineSeparatorControlsListItem", true),
		VariableDef("HttpRequest", VariableVisibilityType.GLOBAL, "HttpRequest", false),
		VariableDef("PopOverControlsSDT", VariableVisibilityType.GLOBAL, "PopOverControls", true),
		VariableDef("PopOverControlsSDTItem", VariableVisibilityType.GLOBAL, "PopOverControlsItem", true),
		VariableDef("PopOverSelectedUrl", VariableVisibilityType.GLOBAL, "PopOverSelectedUrl", true),
		VariableDef("GridColumns", VariableVisibilityType.GLOBAL, "GridColumns", true),
		VariableDef("CurrentColumn", VariableVisibilityType.GLOBAL, "CurrentColumn", true),
		VariableDef("FoundColumn", VariableVisibilityType.GLOBAL, "FoundColumn", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		/// <summary>
		/// Removes every row that only holds rows, cells, tables, sections or items,
		/// unless one of its nested tables is not deletable.
		/// </summary>
		/// <param name="xmlDocumentWebForm">An <see cref="XmlDocument"/> with the content of the web form being built</param>
		private void CleanupEmptyRows(XmlDocument xmlDocumentWebForm)
		{
			// Rows are collected during the scan and removed only after it, so the document does
			// not change while the //row result is still being enumerated.
			List<XmlNode> tablesToDelete = new List<XmlNode>();
			string[] nonDeletableTables = GetNonDeletableTables();

			IEnumerator nodesEnumerator = xmlDocumentWebForm.SelectNodes("//row").GetEnumerator();
			while (nodesEnumerator.MoveNext())
			{
				XmlNode rowNode = (XmlNode)nodesEnumerator.Current;
				// The XPath counts descendants other than row, cell, table, section or item, and
				// zero means the row holds only layout scaffolding. For example, row > cell >
				// table > row > cell qualifies, while a row whose cell holds a textblock does not.
				if (rowNode.SelectNodes(
						$".//*[not(self::row or self::cell or self::table or self::section or self::item)]").Count == 0)
				{
					// Tables at any depth under the row are gathered, so a protected table nested
					// deep inside still keeps the outer row.
					List<XmlNode> nestedTables = new List<XmlNode>(rowNode.SelectNodes(".//table").OfType<XmlNode>());
					// Going by the code, a row is collected only when it has no nested tables, or
					// when no nested table's controlName is in NonDeletableTables. A nested
					// table without a controlName never matches the list, so it does not keep the row.
					if (nestedTables == null || nestedTables.Count() == 0 ||
					    !nestedTables.Any(deletableTable => nonDeletableTables.Any(value => value == deletableTable?.Attributes?["controlName"]?.Value)))
					{
						// Only rows that carry a stored attribute, whatever its value, are
						// removed. A row without it stays even when it is empty.
						if (rowNode?.Attributes?["stored"] != null)
							tablesToDelete.Add(rowNode);
					}
				}
			}
			// Rows are removed in document order. When both an outer row and an inner row were
			// collected, the inner one is taken from the already detached outer row, and that call
			// still succeeds.
			tablesToDelete.ForEach(deletableRow =>
				deletableRow.ParentNode.RemoveChild(deletableRow)
			);
		}

		/// <summary>
		/// Removes tables that have no content and replaces tables with a single cell by that cell.
		/// Tables that are not deletable, have a class or have responsive sizes other than "[]" are kept.
		/// The document is scanned again after each change until nothing changes.
		/// </summary>
		/// <param name="xmlDocumentWebForm">An <see cref="XmlDocument"/> with the content after the remove empty rows method has run</param>
		private void CleanupRedundantTables(XmlDocument xmlDocumentWebForm)
		{
			// Each pass makes at most one change and then restarts with a fresh query, because
			// removing or replacing a node changes the set that the enumerator walks. The loop
			// ends after a pass with no change, and it cannot run forever because every change
			// takes one table out of the document.
			bool hasChanges = false;
			string[] nonDeletableTables = null;

			while (true)
			{
				hasChanges = false;
				nonDeletableTables = GetNonDeletableTables();
				// Tables that sit directly under item, group, grid or layout are never considered,
				// so those containers keep their table child. Only tables under other parents,
				// such as cell or section, are candidates.
				IEnumerator nodesEnumerator = xmlDocumentWebForm.SelectNodes(@"//*[not(self::item) and not(self::group) and not(self::grid) and not(self::layout)]/table")
					.GetEnumerator();
				while (nodesEnumerator.MoveNext())
				{
					var table = (XmlNode)nodesEnumerator.Current;
					// Protection by name uses exact, case-sensitive string equality between
					// controlName and the list entries.
					if (table.Attributes["controlName"] != null && nonDeletableTables.Contains(table.Attributes["controlName"].Value))
						continue;

					// Any class attribute, even an empty one, keeps the table, because removing or
					// replacing the table would discard that attribute.
					if (table.Attributes["class"] != null)
						continue;

					// A missing responsiveSizes attribute and the literal value "[]" both count as
					// having no responsive sizes. Any other text, including "" or "[ ]", keeps the
					// table.
					if (table.Attributes["responsiveSizes"] != null && table.Attributes["responsiveSizes"].Value != "[]")
						continue;

					// The expression is evaluated relative to the table, and its match count picks
					// the case. Zero matches removes the table, one match replaces the table with
					// that node, and two or more leave it alone.
					XmlNodeList cellNodes = table.SelectNodes(NON_TABLE_XPATH_EXPRESSION);
					// Tables with a class were already skipped above, so this branch removes every
					// remaining table whose expression matches nothing.
					if (cellNodes.Count == 0 && !nonDeletableTables.Any(value => table.Attributes?["class"] != null))
					{
						table.ParentNode.RemoveChild(table);
						hasChanges = true;
						break;
					}
					else if (cellNodes.Count == 1)
					{
						// Any is true only when the list has at least one entry and the table has
						// no controlName. An unnamed one-match table is therefore kept when
						// NonDeletableTables is non-empty and replaced when it is empty. A named
						// table that reaches this point is not on the list and is replaced.
						if (nonDeletableTables.Any(value => table.Attributes["controlName"] == null))
							continue;

						XmlNode cellNode = cellNodes[0];
						XmlNode parentNode = table.ParentNode;
						// ReplaceChild moves the matched node out of the table into the table's
						// position, and the table leaves the document with everything else it
						// held. For example, cell > table > (one matched node C plus unmatched
						// nodes) becomes cell > C.
						parentNode.ReplaceChild(cellNode, table);
						hasChanges = true;
						break;
					}
				}

				if (hasChanges)
				{
					hasChanges = false;
					continue;
				}

				break;
			}
		}

		// Holds the control names of tables that the cleanups must keep. It must be set before
		// either cleanup runs, because GetNonDeletableTables calls ToArray on it and a null list
		// makes ToArray throw ArgumentNullException.
		public List<string> NonDeletableTables { get; set; }

		private string[] GetNonDeletableTables()
		{
			return NonDeletableTables.ToArray();
		}

		private void UpdateTitleAbstractForm(XmlDocument xmlDocument)
		{
			// Only the Expression string of the compiled XPath is used. SelectSingleNode returns
			// the first textblock with controlName "Title" in document order, so any later
			// duplicates are neither updated nor removed.
			XPathExpression titleAbstractNodeExpression = XPathExpression.Compile(@"//textblock[@controlName=""Title""]");
			XmlNode titleNode = xmlDocument.SelectSingleNode(titleAbstractNodeExpression.Expression);
			// A null or empty Title removes the title textblock if one exists. A missing textblock
			// is not an error in this case.
			if (Title == null || Title.Length == 0)
			{
				if (titleNode != null)
				{
					titleNode.ParentNode.RemoveChild(titleNode);
				}
				return;
			}

			if (titleNode == null)
			{
				throw new WebPanelDesignerException("Missing required abstract node: Title in function WebFormNode@UpdateTitleAbstractForm");
			}

			// The node must already carry a caption attribute, because only its value is set here.
			// A textblock without caption makes this line throw NullReferenceException rather than
			// a designer exception.
			titleNode.Attributes["caption"].Value = Title;
		}

		private void UpdateErrorViewerAbstractForm(XmlDocument xmlDocument)
		{
			// When the error view is needed, the node is left in place and the method does not
			// check whether it exists.
			if (NeedErrorView)
			{
				return;
			}

			XPathExpression errorViewerAbstractNodeExpression = XPathExpression.Compile(@"//errorviewer[@controlName=""SELDAZOErrorViewer""]");
			XmlNode errorViewerNode = xmlDocument.SelectSingleNode(errorViewerAbstractNodeExpression.Expression);
			// Once removal is needed, the "SELDAZOErrorViewer" node must be present. A form
			// without it is treated as an error, not as already clean.
			if (errorViewerNode == null)
			{
				throw new WebPanelDesignerException("Missing required abstract node: ErrorViewer in function WebFormNode@UpdateErrorViewerAbstractForm");
			}

			errorViewerNode.ParentNode.RemoveChild(errorViewerNode);
		}
	}
}
