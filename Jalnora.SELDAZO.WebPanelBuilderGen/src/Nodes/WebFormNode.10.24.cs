/*
 * Post-processes the XML of a generated web form for a root designer node. It drops rows whose
 * subtree holds only row, cell and table elements. It then repeatedly removes or unwraps tables
 * that carry no class or responsive sizes, and finally keeps or strips the title and error viewer
 * controls. Both cleanups read NonDeletableTables, which shields tables by control name, so that
 * list has to be filled before either runs. The attributes on the class declare the hidden
 * controls, methods and variables this node contributes to the panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.XPath;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Entities;
using Jalnora.Architecture.Common.Helpers;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Objects.Webform;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Common.SourceCode;
using Jalnora.Architecture.Helpers;
using Jalnora.Common.Properties;
using Jalnora.Core.UI;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CodeSnippets;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonResources;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.UDP;
using Jalnora.SELDAZO.Entities;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Common;
using Jalnora.SELDAZO.ObjectDesigner.Entities;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Rules;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDP;
using Jalnora.SELDAZO.ObjectDesigner.WinForm;
using Jalnora.SELDAZO.Uml.Profile;
using Jalnora.SELDAZO.Uml.Profile.Entities;
using Jalnora.SELDAZO.WebPanelBuilderGen.Configuration;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generators;
using Jalnora.SELDAZO.WebPanelBuilderGen.Layout;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutData.Control;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.Attributes;
using Jalnora.Udm.Framework.Handlers;
using Jalnora.Udm.Framework.Model;
using Jalnora.Udm.Framework.Rules;
using Jalnora.Udm.Framework.Rules.EntryPoints;
using Jalnora.Udm.Framework.RulesEntryPoints;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.Node, ControlVisibilityType_Enum.Hidden, "Section_CondConf_Dialog")]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Node, ControlVisibilityType_Enum.Hidden, "Section_CondConf_Dialog_Inner")]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.Node, ControlVisibilityType_Enum.Hidden, "I_ButtonConfirmYes")]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.Node, ControlVisibilityType_Enum.Hidden, "I_ButtonConfirmNo")]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Node, ControlVisibilityType_Enum.Hidden, "Confirm_Hidden_ActionsTable")]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Node, ControlVisibilityType_Enum.Hidden, "Table_LineSeparator_ContextHelp_Container")]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Node, ControlVisibilityType_Enum.Hidden, "ContextHelpUserControl")]
	[MethodDef("ConfirmNo", MethodType_Enum.Node, MethodVisibilityType_Enum.Hidden, "'ConfirmNo'")]
	[MethodDef("ConfirmYes", MethodType_Enum.Node, MethodVisibilityType_Enum.Hidden, "'ConfirmYes'")]
	[MethodDef("StartPage", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Node, ControlVisibilityType_Enum.Hidden, "TableConditionalConfirm")]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Node, ControlVisibilityType_Enum.Hidden, "LineSeparatorUserControl")]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Node, MethodVisibilityType_Enum.Hidden, "GlobalEvents.SELDAZO_WizardConfirm")]
	[MethodDef("UserWizardConfirm", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'")]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), CaptionProperties = "Title", InternalNameVisible = false)]
	[VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Hidden, "MultiRowCurrentIndex")]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Hidden, "InCollection")]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Hidden, "GridState")]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue")]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey")]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired")]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Hidden, "ActivityListItem")]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage")]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Hidden, "ConfirmationSubId")]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Hidden, "ActivityList")]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Hidden, "LineSeparatorControlsList")]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem")]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Hidden, "ControlsList")]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem")]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable")]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn")]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}")]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle")]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault")]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}")]

	[MethodDef("Refresh", MethodType_Enum.Node, MethodVisibilityType_Enum.Standard, "Refresh", false)]
	[MethodDef("OpenPage", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}")]
	[MethodDef("Start", MethodType_Enum.Node, MethodVisibilityType_Enum.Standard, "Start", false)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName")]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted")]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT")]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable")]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData")]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection")]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns")]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex")]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn")]

	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator
	{
		// Holds control names of tables that neither cleanup may remove or collapse. It is read
		// through GetNonDeletableTables each time a cleanup starts.
		public List<string> NonDeletableTables { get; set; }

		#region Private methods
		// Removes rows that carry no real content. The rows are collected in a list first and
		// detached only after the XPath loop has finished, so the document is not edited while its
		// node list is still being walked.
		void CleanupEmptyRows(XmlDocument xmlDocumentWebForm)
		{
			List<XmlNode> deletableRows = new List<XmlNode>();
			string[] nonDeletableTables = GetNonDeletableTables();
			foreach (XmlNode row in xmlDocumentWebForm.SelectNodes("//row"))
			{
				// Any descendant other than row, cell or table, such as a textblock, marks the row
				// as having content, so the row stays.
				if (row.SelectNodes(".//*[not(self::row or self::cell or self::table)]").Count != 0)
					continue;
				List<XmlNode> tables = new List<XmlNode>(row.SelectNodes(".//table").OfType<XmlNode>());
				if (tables != null && tables.Count != 0)
				{
					// A row is kept if even one table nested in it has a protected control name. A
					// row with no nested tables at all counts as empty. For example, row > cell >
					// table named "X" is removed unless "X" is in NonDeletableTables.
					if (!tables.All(((t) => !nonDeletableTables.Contains(t.GetControlName()))))
						continue;
				}
				// A row without a parent cannot be detached, so it is left out of the removal
				// list.
				if (row.ParentNode == null)
					continue;
				deletableRows.Add(row);
			}
			deletableRows.ForEach((deletableRow) =>
			{
				deletableRow.ParentNode.RemoveChild(deletableRow);
			});
		}
		// Repeats passes until one pass changes nothing. Each pass edits at most one table and
		// then breaks out, because the node list was selected before the edit. Removing one table
		// can leave another table empty or with a single child, and the next pass then picks that
		// table up.
		private void CleanupRedundantTables(XmlDocument xmlDocumentWebForm)
		{
			bool cleaned;
			string[] nonDeletableTables = GetNonDeletableTables();
			do
			{
				cleaned = false;
				// Only tables whose parent is not an item, group, grid or layout element are
				// candidates, so tables directly under those containers are never collapsed.
				foreach (XmlNode _table in xmlDocumentWebForm.SelectNodes("//*[not(self::item) and not(self::group) and not(self::grid) and not(self::layout)]/table"))
				{
					XmlNode table = _table;
					// The name-based protection is checked only when the table has a controlName
					// attribute.
					if (table.GetAttributeValue("controlName") != null)
					{
						if (nonDeletableTables.Contains(table.GetControlName()))
							continue;
					}
					// Any class attribute keeps the table, even an empty one. A responsiveSizes
					// value other than the empty list "[]" also keeps it.
					if (table.GetAttributeValue("class") != null)
						continue;
					if (table.GetAttributeValue("responsiveSizes") != null && table.GetAttributeValue("responsiveSizes") != "[]")
						continue;
					// The number of children selected by NON_TABLE_XPATH_EXPRESSION decides what
					// happens. Zero children means the table is deleted, one means that child
					// takes the table's place, and two or more leave the table untouched.
					XmlNodeList children = table.SelectNodes(NON_TABLE_XPATH_EXPRESSION);
					if (children.Count == 0)
					{
						// leaf table
						if (nonDeletableTables.Any((t) => table.GetControlName() == t))
							continue;
						// After deleting, the loop breaks and sets cleaned, so the do-while starts
						// a fresh selection over the changed document.
						table.ParentNode.RemoveChild(table);
						cleaned = true;
						break;
					}
					else if (children.Count == 1)
					{
						// Here protection is checked on the child's control name. A protected
						// child keeps its wrapping table instead of moving up into the table's
						// position.
						if (nonDeletableTables.Any((t) => children[0].GetControlName() == t))
							continue;
						// Just one (non table) child: it takes the place of the table
						XmlNode child = children[0];
						// ReplaceChild moves the child out of the table into the table's slot. The
						// table is dropped along with anything else it held that the expression
						// did not select.
						table.ParentNode.ReplaceChild(child, table);
						cleaned = true;
						break;
					}
				}
			} while (cleaned);
		}
		// Returns an array copy of NonDeletableTables on every call. Because ToArray is called
		// directly on the list, the list must be set before CleanupEmptyRows or
		// CleanupRedundantTables runs.
		private string[] GetNonDeletableTables()
		{
			return NonDeletableTables.ToArray();
		}
		// Keeps or removes the textblock whose control name is Title. With a non-empty Title and
		// GeneratePanelTitles enabled in the model's general settings, the textblock's caption is
		// set to Title. For example, Title "Customers" gives caption="Customers". RemoveOtherNodes
		// is then given the kept node together with the expression. In every other case,
		// RemoveNodes is called with the expression.
		private void UpdateTitleAbstractForm(XmlDocument xmlDocument)
		{
			SELDAZOGeneralSettings generalSettings = SELDAZOGeneralSettings.Get(KBObject.Model);
			XPathExpression titleExpression = XPathExpression.Compile("//textblock[@controlName=\"Title\"]");
			if (!string.IsNullOrEmpty(Title) && generalSettings.GetPropertyValue<bool>("GeneratePanelTitles"))
			{
				XmlNode titleNode = xmlDocument.SelectSingleNode(titleExpression.Expression);
				// The Title textblock has to exist only when a title is to be shown. If it is
				// missing in that case, a WebPanelDesignerException is thrown with the
				// TitleControlNotFound message.
				if (titleNode == null)
					throw new WebPanelDesignerException(Messages.TitleControlNotFound);
				// The caption attribute is overwritten in place, so whatever caption the template
				// carried is replaced by the node's Title.
				titleNode.Attributes["caption"].Value = Title;
				RemoveOtherNodes(titleExpression, titleNode, xmlDocument);
			}
			else
			{
				// With no title, or with titles turned off in the general settings, RemoveNodes is
				// called with the Title expression.
				RemoveNodes(titleExpression, xmlDocument);
			}
		}
		// When the panel needs the error viewer, the form is left as it is. Otherwise the
		// SELDAZOErrorViewer control must exist and is removed; an absent control is reported as
		// an error, not skipped.
		private void UpdateErrorViewerAbstractForm(XmlDocument xmlDocument)
		{
			if (NeedErrorView)
				return;
			XPathExpression errorViewerExpression = XPathExpression.Compile("//errorviewer[@controlName=\"SELDAZOErrorViewer\"]");
			// The count and the removal use the same compiled expression text, so the node whose
			// presence is checked is the same node that is then removed.
			if (xmlDocument.SelectNodes(errorViewerExpression.Expression).Count == 0)
				throw new WebPanelDesignerException(Messages.ErrorViewerControlNotFound);
			RemoveNodes(errorViewerExpression, xmlDocument);
		}
		#endregion
	}
}
