/*
 * Rewrites a web form XML document in place. CleanupRedundantTables removes or unwraps layout
 * tables in repeated passes and spares those listed in NonDeletableTables. The title textblock is
 * filled from Title or removed, and the K2BErrorViewer control is removed when NeedErrorView is
 * false. ContentTable is rebuilt from the child nodes that can produce abstract form XML. Each
 * Update method throws WebPanelDesignerException when its anchor control is missing, before it
 * changes anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Text;
using System.Xml;
using System.Xml.XPath;

using Artech.Common.Properties;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common.CodeParseHelper;

using Artech.Genexus.Common.Parts;

using Jalnora.SELDAZO.WebPanelBuilderGen.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Deploy;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.xslt;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common.Serializable;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers.PopOver;

using LanviRa.Resources;
using Xslt_Resources = LanviRa.Resources.Xslt;
using Artech.Common.Helpers.Structure;
using Artech.Common.Framework.Services;
using Artech.Core.UI.Presentation;
using Artech.Architecture.UI.Framework.Grid.FilterAssistant;
using Artech.Architecture.Common.Objects.QueryViewer;
using Jalnora.SELDAZO.Common.Helpers.Constants;
using Jalnora.SELDAZO.WebPanelBuilderGen.Data;
using Artech.Common.Helpers.Collections;
using ConsolidationRuleYesNo = Artech.Genexus.Common.Consolidations.ConsolidationRuleYesNo;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Grid;
using Artech.Architecture.Common.Interactions;
using Jalnora.SELDAZO.Common.Helpers.Generator.Delegates;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.Grid;
using Artech.Genexus.Common.Collections;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.WizardGrid;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each VariableDef, ControlDef and MethodDef pairs a key with a visibility kind and a
	// generated name. Names such as MultipleFilterItem_{InternalName} contain an {InternalName}
	// placeholder, and the last two VariableDef entries give only a key.
	[VariableDef("Message", VariableVisibilityType_Enum.Hidden, "Message", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Hidden, "TrnContext", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.Hidden, "Window", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Mandatory, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Mandatory, "InCollection", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Hidden, "TrnContextAtt", false)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Hidden, "ServerDateVariable", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Hidden, "ServerNowVariable", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Hidden, "GridStateFilterValue", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Hidden, "GridStateKey", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Mandatory, "GridState", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Mandatory, "ActivityListItem", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Mandatory, "ActivityList", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Hidden, "ConfirmationRequired", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Hidden, "ConfirmMessage", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Mandatory, "ConfirmationSubId", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Hidden, "LineSeparatorControlsListItem", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Hidden, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Mandatory, "LineSeparatorControlsList", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Mandatory, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Hidden, "ControlsListItem", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Hidden, "WizardData", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Hidden, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Hidden, "GridColumnSelectedByDefault", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Hidden, "AttributeName", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Hidden, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Hidden, "CurrentColumn", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Hidden, "GridColumn", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Hidden, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Hidden, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Hidden, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Hidden, "FoundColumn", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Hidden, "WizardStepCompleted", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Hidden, "SavedGridView", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Hidden, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Hidden, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Hidden, "WizardItemInCollection", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Hidden, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Hidden, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Hidden, "PopOverSelectedUrl", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Default, ControlVisibilityType_Enum.Mandatory, "PopOver_UC", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.Default, ControlVisibilityType_Enum.Mandatory, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.Default, ControlVisibilityType_Enum.Mandatory, "I_ButtonConfirmNo", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Default, ControlVisibilityType_Enum.Mandatory, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Default, ControlVisibilityType_Enum.Mandatory, "ContextHelpUserControl", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.Default, ControlVisibilityType_Enum.Mandatory, "Section_CondConf_Dialog", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Default, ControlVisibilityType_Enum.Mandatory, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Default, ControlVisibilityType_Enum.Mandatory, "PopOver_Section", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Default, ControlVisibilityType_Enum.Mandatory, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Default, ControlVisibilityType_Enum.Mandatory, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Default, ControlVisibilityType_Enum.Mandatory, "TableConditionalConfirm", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Default, ControlVisibilityType_Enum.Mandatory, "PopOver_WC", true)]
	[MethodDef("OpenPage", MethodType_Enum.Event, MethodVisibilityType_Enum.HiddenAndNotAbstract, "'U_OpenPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.Event, MethodVisibilityType_Enum.HiddenAndNotAbstract, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.Event, MethodVisibilityType_Enum.HiddenAndNotAbstract, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmYes", MethodType_Enum.Part, MethodVisibilityType_Enum.Mandatory, "'ConfirmYes'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Part, MethodVisibilityType_Enum.Mandatory, "'ConfirmNo'", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.HiddenAndNotAbstract, "'U_WizardConfirm'", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Part, MethodVisibilityType_Enum.Mandatory, "GlobalEvents.K2B_WizardConfirm", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Part, MethodVisibilityType_Enum.HiddenAndAbstract, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Part, MethodVisibilityType_Enum.HiddenAndAbstract, "PopOver_UC.ClearComponent", true)]
	[MethodDef("Start", MethodType_Enum.Part, MethodVisibilityType_Enum.HiddenAndAbstract, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.Part, MethodVisibilityType_Enum.HiddenAndAbstract, "Refresh", false)]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false,
		CaptionProperties = "Title")]
	public partial class WebFormNode : BaseDesignerRootNode,
									   IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue,
									   IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor,
									   IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// Repeats full passes until a pass changes nothing. A removal or unwrap can leave an
		// enclosing table empty or holding a single match, so one pass is not enough.
		private void CleanupRedundantTables(XmlDocument xmlDocumentWebForm)
		{
			// Set only when a table is removed or unwrapped in the current pass; it drives the
			// do-while exit.
			bool hasChanges;

			do
			{
				hasChanges = false;
				// Takes a fresh array on each pass. NonDeletableTables must be set before this
				// runs, because a null list makes ToArray throw.
				string[] tableNames = GetNonDeletableTables();

				// Tables directly under item, group, grid or layout elements are never candidates.
				// Only tables whose parent is some other element are considered.
				XmlNodeList tables = xmlDocumentWebForm.SelectNodes("//*[not(self::item) and not(self::group) and not(self::grid) and not(self::layout)]/table");
				foreach (XmlNode tableNode in tables)
				{
					XmlNode table = tableNode;
					// A table named in the non-deletable list is kept whatever it contains.
					if (table.Attributes["controlName"] != null && tableNames.Contains(table.Attributes["controlName"].Value))
					{
						continue;
					}

					// Any class attribute marks the table as styled, even an empty one, so it is
					// kept.
					if (table.Attributes["class"] != null)
					{
						continue;
					}

					// The value "[]" counts as having no responsive sizes. Any other value keeps
					// the table.
					if (table.Attributes["responsiveSizes"] != null && table.Attributes["responsiveSizes"].Value != "[]")
					{
						continue;
					}

					// The count of nodes matched here decides the outcome. Zero means the table is
					// removed, one means the table is replaced by that node, and two or more leave
					// it untouched.
					XmlNodeList xmlListTrs = table.SelectNodes(NON_TABLE_XPATH_EXPRESSION);

					// The table is still kept if a tr/td/item directly inside it has a controlName
					// from the list. For example, a table with a cell holding item controlName="X"
					// survives when "X" is listed.
					if (xmlListTrs.Count == 0 && !tableNames.Any(t => table.SelectNodes("tr/td/item[@controlName=\"" + t + "\"]").Count > 0))
					{
						table.ParentNode.RemoveChild(table);
						hasChanges = true;
						// Editing the document invalidates the node list being enumerated, so the
						// loop stops here and the next pass selects the tables again.
						break;
					}

					// With exactly one match, the match takes the table's place in its parent. The
					// same item check as above applies.
					if (xmlListTrs.Count == 1 && !tableNames.Any(t => table.SelectNodes("tr/td/item[@controlName=\"" + t + "\"]").Count > 0))
					{
						XmlNode xmlTd = xmlListTrs[0];
						// ReplaceChild moves the matched node out of the table into the table's
						// former position. The rest of the table is discarded.
						table.ParentNode.ReplaceChild(xmlTd, table);
						hasChanges = true;
						break;
					}
				}
			}
			while (hasChanges == true);
		}

		// Wraps the _ndt list that GetNonDeletableTables copies on each cleanup pass. Assigning a
		// new list changes the exemptions for later passes.
		public List<string> NonDeletableTables
		{
			get
			{
				return _ndt;
			}

			set
			{
				_ndt = value;
			}
		}

		// List.ToArray copies the list, so changes to NonDeletableTables during a pass do not
		// affect the array already taken.
		private string[] GetNonDeletableTables()
		{
			return NonDeletableTables.ToArray();
		}

		private void UpdateTitleAbstractForm(XmlDocument xmlDocument)
		{
			// Matches textblock elements whose controlName is "Title". The same compiled
			// expression is used for the update and for the removal.
			XPathExpression xpTitle = XPathExpression.Compile("//textblock[@controlName=\"Title\"]");

			// The title is shown only when Title is non-empty and ShowTitleInAbstractForm is true.
			// Otherwise every matching textblock is removed.
			if (!String.IsNullOrEmpty(Title) && ShowTitleInAbstractForm)
			{
				XmlNode tableNode = xmlDocument.SelectSingleNode(xpTitle.Expression);

				if (tableNode == null)
				{
					// A missing title textblock is an error only when the title should be shown.
					// The else branch tolerates zero matches.
					throw new WebPanelDesignerException(Resources.webFormNodeTitleControlXMLNotFound);
				}

				// Only the first matching textblock is edited, and it must carry a caption
				// attribute or this line throws a NullReferenceException.
				tableNode.Attributes["caption"].Value = Title;
				XHTMLHelper.UpdateNode(xpTitle, tableNode, xmlDocument);
			}
			else
			{
				// Removes every node that matches the expression, which can be none.
				XHTMLHelper.RemoveNodes(xpTitle, xmlDocument);
			}
		}

		private void UpdateErrorViewerAbstractForm(XmlDocument xmlDocument)
		{
			// When NeedErrorView is true, the document is left untouched.
			if (!NeedErrorView)
			{
				XPathExpression xpErrorViewer = XPathExpression.Compile("//errorviewer[@controlName=\"K2BErrorViewer\"]");
				// At least one K2BErrorViewer must exist before removal. Its absence is treated as
				// a malformed document, not as nothing to do.
				if (xmlDocument.SelectNodes(xpErrorViewer.Expression).Count == 0)
				{
					throw new WebPanelDesignerException(Resources.webFormNodeErrorViewerControlXMLNotFound);
				}

				// Removes all matching error viewers, not just the first.
				XHTMLHelper.RemoveNodes(xpErrorViewer, xmlDocument);
			}
		}

		private void UpdateChildrenContentAbstractForm(XmlDocument xmlDocument, WebFormPart webFormPart)
		{
			// Only the first table with controlName "ContentTable" is rebuilt. It must exist, or
			// the exception below is thrown.
			XPathExpression xpContentTable = XPathExpression.Compile("//table[@controlName=\"ContentTable\"]");
			XmlNode contentTable = xmlDocument.SelectSingleNode(xpContentTable.Expression);

			if (contentTable == null)
			{
				throw new WebPanelDesignerException(Resources.webFormNodeContentControlXMLNotFound);
			}

			StringBuilder stringBuilder = new StringBuilder();
			// Children are visited in order, so the rows appear in the same order as the nodes.
			foreach (BaseDesignerNode node in Children)
			{
				// Children that do not implement IAbstractWebFormGenerator add nothing. Each one
				// that does gets its own row with a single cell around its XML.
				if (node is IAbstractWebFormGenerator)
				{
					stringBuilder.Append(XHTMLHelper.RowStart);
					stringBuilder.Append(XHTMLHelper.CellStart);
					stringBuilder.Append(((IAbstractWebFormGenerator)node).IAbstractWebFormGenerator_GetControlXml(webFormPart));
					stringBuilder.Append(XHTMLHelper.CellEnd);
					stringBuilder.Append(XHTMLHelper.RowEnd);
				}
			}

			// Replaces the table's whole previous content. If no child qualifies, the table ends
			// up empty.
			contentTable.InnerXml = stringBuilder.ToString();
			XHTMLHelper.UpdateNode(xpContentTable, contentTable, xmlDocument);
		}
	}
}
