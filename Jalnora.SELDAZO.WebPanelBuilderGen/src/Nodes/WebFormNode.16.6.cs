/*
 * Rewrites a web form's XML in place after generation. It collapses layout tables that add no
 * structure, fills in or drops the title text block, and drops the error viewer when it is not
 * wanted. Table cleanup removes or unwraps one table per pass and calls itself again until a pass
 * finds nothing to change, so each step works on a fresh query of the current tree. The title step
 * reads the node's Title, the error viewer step reads NeedErrorView, and table cleanup spares
 * tables named in NonDeletableTables. Both the title and error viewer steps throw
 * WebPanelDesignerException when the form lacks the element they expect.
 */
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using System.Collections.Generic;
using System;
using System.Linq;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Attribute;
using Jalnora.Udm.Framework.References;
using Jalnora.Udm.Framework.Models;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.LanviRa.BPMS.Integration;
using Jalnora.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.DataSelector;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Contexts;
using Jalnora.SELDAZO.ObjectDesigner.Interop.Generator.PropertyGridDefinition;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.PopOver;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.LineSeparator;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Page;
using Jalnora.SELDAZO.ObjectDesigner.Interop.Impl;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Dialog;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using System.Xml;
using Jalnora.Core;
using Jalnora.Core.Interfaces.Enums;
using Jalnora.Core.Helpers;
using Jalnora.SELDAZO.Common;
using MessageBoxIcon = Jalnora.Architecture.Common.Services.MessageBoxIcon;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.MultiRow;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ContextHelp;
using Jalnora.Common.Framework.Services;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.RulePromptDesigner;
using Jalnora.Architecture.Common.Exceptions;
using Jalnora.LanviRa.Helpers;
using System.Xml.XPath;
using Jalnora.Architecture.UI.Framework.Helpers;
using Jalnora.Architecture.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.QuickEdit;
using Jalnora.Genexus.Common.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.Common.Framework;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.FlexGrid;
using Jalnora.Udm.Framework.Core.References;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ActivityLog;
using Jalnora.Genexus.Common.CoreServices;
using Jalnora.Common.Framework.Preview;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// These attributes declare the variables, events, subroutines and controls the node
	// contributes to the generated object, each with a visibility and a generated name; a few
	// generated names embed the {InternalName} token.
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Internal, "ConfirmMessage")]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Internal, "ModalEventProgramName")]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "Refresh", false)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "PopOver_UC.ClearComponent", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Standard, ControlVisibilityType_Enum.Internal, "PopOver_Section")]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Standard, ControlVisibilityType_Enum.Internal, "PopOver_UC")]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Standard, ControlVisibilityType_Enum.Internal, "PopOver_WC")]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Standard, ControlVisibilityType_Enum.Internal, "Table_LineSeparator_ContextHelp_Container")]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Standard, ControlVisibilityType_Enum.Internal, "K2BT_ConfirmDialog")]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Standard, ControlVisibilityType_Enum.Internal, "LineSeparatorUserControl")]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Standard, ControlVisibilityType_Enum.Internal, "ContextHelpUserControl")]
	[ControlDef("ModalWindow", ControlType_Enum.Standard, ControlVisibilityType_Enum.Internal, "K2BT_ModalWindow")]
	[ControlDef("ModalWebComponent", ControlType_Enum.Standard, ControlVisibilityType_Enum.Internal, "K2BT_ModalWindowComponent")]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Announce, "'ConfirmYes'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Announce, "'ConfirmNo'", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Internal, "ServerNowVariable")]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Internal, "WizardData")]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Internal, "ServerDateVariable")]
	[VariableDef("GridState", VariableVisibilityType_Enum.Announce, "GridState")]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Internal, "GridStateFilterValue")]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Internal, "WizardStepCompleted")]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Internal, "SavedGridView")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Internal, "WizardItemIndex")]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Internal, "WizardMainSDT")]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Internal, "WizardItemInCollection")]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Internal, "GridStateKey")]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Internal, "LineSeparatorControlsListItem")]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "Start", false)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Announce, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.NotAnnounce, "'U_WizardConfirm'", true)]
	[MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.NotAnnounce, "'U_StartPage'", false)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Announce, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Announce, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.NotAnnounce, "'U_OpenPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.NotAnnounce, "'U_RefreshPage'", false)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Announce, "LineSeparatorControlsList")]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Announce, "ControlsList")]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Internal, "ControlsListItem")]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Announce, "MultiRowCurrentIndex")]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Internal, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Internal, "TrnContextAtt", false)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Internal, "HttpRequest", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Internal, "Message", false)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Announce, "InCollection")]
	[VariableDef("Window", VariableVisibilityType_Enum.Internal, "Window", false)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Internal, "ConfirmationRequired")]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Announce, "ActivityListItem")]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Announce, "ConfirmationSubId")]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Internal, "GridColumnSelectedByDefault")]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Internal, "GridColumn")]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Announce, "ActivityList")]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Internal, "ModalWindowOrigin")]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Internal, "ModalEventReturnValues")]
	// Multiple Filter
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Internal, "MultipleFilterItem_{InternalName}")]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Internal, "SELDAZOFilterValuesSDT_{InternalName}")]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Internal, "SELDAZOFilterValuesSDTItem_{InternalName}")]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Internal, "ColumnTitle")]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Internal, "PopOverControls")]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Internal, "PopOverControlsItem")]
	[VariableDef("Session")]
	[VariableDef("Guid")]
	[VariableDef("OutFile")]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Internal, "PopOverSelectedUrl")]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Internal, "CurrentColumn")]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Internal, "AttributeName")]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Internal, "GridConfiguration")]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Internal, "FoundColumn")]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Internal, "GridColumns")]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = nameof(Title))]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		private void CleanupRedundantTables(XmlDocument xmlDocumentWebForm)
		{
			// Set only when this pass removes or replaces a table; it decides whether another pass
			// runs.
			bool changesMade = false;
			string[] tables = null;

			// Taken once per pass as an array, so every check below reads the same protected
			// names.
			tables = GetNonDeletableTables();
			// Only tables whose parent is not an item, group, grid or layout element are
			// candidates; tables directly under those four are never touched.
			foreach (XmlNode xmlNodeTable in xmlDocumentWebForm.SelectNodes("//*[not(self::item) and not(self::group) and not(self::grid) and not(self::layout)]/table"))
			{
				// A table whose controlName is on the protected list is kept; a table with no
				// controlName skips this test and goes on to the others.
				if (xmlNodeTable.Attributes.GetNamedItem("controlName") != null)
				{
					if (tables.Contains(xmlNodeTable.Attributes.GetNamedItem("controlName").Value))
					{
						continue;
					}
				}

				// Any class attribute, even an empty one, keeps the table.
				if (!(xmlNodeTable.Attributes.GetNamedItem("class") == null))
				{
					continue;
				}

				// Keeps tables with real responsive sizes; a missing attribute and the literal
				// "[]" both count as none, so such a table can still be removed.
				if (xmlNodeTable.Attributes.GetNamedItem("responsiveSizes") != null && xmlNodeTable.Attributes.GetNamedItem("responsiveSizes").Value != "[]")
				{
					continue;
				}

				// A table that names a container slot is kept whatever its content.
				if (!(xmlNodeTable.Attributes.GetNamedItem("containerSlotName") == null))
				{
					continue;
				}

				// Counts the nodes matched by NON_TABLE_XPATH_EXPRESSION relative to this table;
				// the count picks the action below, and two or more matches leave the table alone.
				XmlNodeList xmlNodeTableList = xmlNodeTable.SelectNodes(NON_TABLE_XPATH_EXPRESSION);
				// With zero matches the table is deleted outright, as long as its element name is
				// not in the protected list.
				if (xmlNodeTableList.Count == 0 && !tables.Any(table => xmlNodeTable.LocalName == table))
				{
					xmlNodeTable.ParentNode.RemoveChild(xmlNodeTable);
					changesMade = true;
					// The loop stops after one change because the tree has just been altered under
					// the node list; the recursive call below starts over with a fresh query.
					break;
				}

				if (xmlNodeTableList.Count == 1 && !tables.Any(table => xmlNodeTable.LocalName == table))
				{
					// With exactly one match, that node takes the table's place: ReplaceChild
					// first detaches it from inside the table, then puts it where the table was,
					// so a table wrapping one matched node becomes just that node.
					xmlNodeTable.ParentNode.ReplaceChild(xmlNodeTableList[0], xmlNodeTable);
					changesMade = true;
					break;
				}
			}

			// A pass with no change ends the recursion; each earlier pass changed exactly one
			// table, so the call depth equals the number of tables removed or unwrapped.
			if (!changesMade)
			{
				return;
			}

			// Works on the same document, which has already been modified in place; nothing is
			// returned.
			CleanupRedundantTables(xmlDocumentWebForm);
		}

		// Names listed here protect tables from cleanup, matched against both controlName and
		// element name; the list must be set before cleanup runs, because the copy below reads it
		// directly.
		public List<string> NonDeletableTables { get => _ndt; set => _ndt = value; }

		private string[] GetNonDeletableTables()
		{
			// List ToArray returns a new array, so later edits to the list do not affect a pass
			// already running.
			string[] ret = NonDeletableTables.ToArray();
			return ret;
		}

		private void UpdateTitleAbstractForm(XmlDocument xmlDocument)
		{
			// Matches every textblock whose controlName is exactly "Title".
			XPathExpression expression = XPathExpression.Compile("//textblock[@controlName=\"Title\"]");

			// An empty or whitespace-only Title drops the matched text block instead of showing a
			// blank caption.
			if (string.IsNullOrWhiteSpace(Title))
			{
				xmlDocument.RemoveNode(expression);
				return;
			}

			// Only the first match is updated when several exist.
			XmlNode xmlNodeTitle = xmlDocument.SelectSingleNode(expression.Expression);
			
			// Unlike the empty-title case, a non-empty Title requires the form to have the text
			// block; otherwise generation stops with WEB_FORM_NO_TITLE.
			if (xmlNodeTitle == null)
			{
				throw new WebPanelDesignerException(MsgGetString.WEB_FORM_NO_TITLE);
			}

			// The matched text block must carry a caption attribute, because GetNamedItem returns
			// null otherwise and this line fails.
			xmlNodeTitle.Attributes.GetNamedItem("caption").Value = Title;

			// Runs only after the caption is set, passing the updated node along with the
			// expression to the two-argument RemoveNode.
			xmlDocument.RemoveNode(expression, xmlNodeTitle);
		}

		// Keeps the error viewer when NeedErrorView is true. Otherwise it removes every
		// errorviewer whose controlName is "SELDAZOErrorViewer".
		private void UpdateErrorViewerAbstractForm(XmlDocument xmlDocument) 
		{
			if (NeedErrorView)
			{
				return;
			}

			XPathExpression expression = XPathExpression.Compile("//errorviewer[@controlName=\"SELDAZOErrorViewer\"]");
			// When the viewer is not needed, the form must still contain at least one matching
			// viewer; a form with none is treated as an error rather than left as it is.
			if (xmlDocument.SelectNodes(expression.Expression).Count == 0)
			{
				throw new WebPanelDesignerException(MsgGetString.WEB_FORM_NO_ERRORVIEWER);
			}

			xmlDocument.RemoveNode(expression);
		}
	}
}
