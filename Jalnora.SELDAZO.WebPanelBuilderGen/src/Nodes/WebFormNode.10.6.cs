/*
 * Post-processes the XML layout of a web form held by this designer node. It strips wrapper tables
 * that add no structure, writes the node's Title into the template's title text block, and checks
 * that the template has the expected error viewer. Table cleanup reads the NonDeletableTables
 * list, which must already hold a list when cleanup runs, and never removes or unwraps a table
 * named in it. The title and error-viewer steps throw WebPanelDesignerException when the template
 * lacks the control they need, so a missing template control surfaces as an exception rather than
 * a silent skip.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.XPath;
using Artech.Architecture.Common.Diagnostics;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Controls.DTLN;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Resources;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Enums;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Helpers.VersionMgmt;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Commands.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.IconsConstants;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.LogHelper;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Validations;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.HtmlHelpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Udm.Utils.Array;
using LanviRa.Utils;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Udm.Framework.References;
using LanviRa.Resources;

using ServerTrkNode = Artech.Genexus.Common.Nodes.Server;
using PopOverControlsToken = SELDAZO.Packages.Editors.UI.Helper.PopOverControlsTokenParser.PopOverControlsToken;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The attributes declare the variables, methods and controls this node contributes, each with
	// a visibility and a target name. Names such as "SELDAZOFilterValuesSDT_{InternalName}"
	// contain an {InternalName} token rather than a fixed name.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDefAttribute("ActivityLogProperty")]
	[VariableDefAttribute("ActivityLogProperties")]
	[VariableDefAttribute("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
	[VariableDefAttribute("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
	[VariableDefAttribute("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
	[VariableDefAttribute("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
	[VariableDefAttribute("Session")]
	[VariableDefAttribute("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
	[VariableDefAttribute("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
	[VariableDefAttribute("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
	[VariableDefAttribute("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
	[VariableDefAttribute("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
	[VariableDefAttribute("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
	[VariableDefAttribute("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
	[VariableDefAttribute("Message", VariableVisibilityType_Enum.Private, "Message", false)]
	[VariableDefAttribute("OutFile")]
	[VariableDefAttribute("Window", VariableVisibilityType_Enum.Private, "Window", false)]
	[VariableDefAttribute("ModalEventReturnValues", VariableVisibilityType_Enum.Private, "ModalEventReturnValues", true)]
	[VariableDefAttribute("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
	[VariableDefAttribute("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
	[VariableDefAttribute("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
	[VariableDefAttribute("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
	[VariableDefAttribute("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
	[VariableDefAttribute("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
	[VariableDefAttribute("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
	[VariableDefAttribute("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
	[VariableDefAttribute("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
	[VariableDefAttribute("ModalWindowOrigin", VariableVisibilityType_Enum.Private, "ModalWindowOrigin", true)]
	[VariableDefAttribute("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDefAttribute("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDefAttribute("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
	[VariableDefAttribute("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
	[VariableDefAttribute("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
	[VariableDefAttribute("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
	[VariableDefAttribute("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
	[VariableDefAttribute("GridConfiguration", VariableVisibilityType_Enum.Private, "GridConfiguration", true)]
	[VariableDefAttribute("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView", true)]
	[VariableDefAttribute("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
	[VariableDefAttribute("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
	[VariableDefAttribute("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
	[VariableDefAttribute("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
	[VariableDefAttribute("Guid")]
	[VariableDefAttribute("ModalEventProgramName", VariableVisibilityType_Enum.Private, "ModalEventProgramName", true)]
	[VariableDefAttribute("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
	[VariableDefAttribute("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
	[VariableDefAttribute("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
	[MethodDef("Start", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "Start", false)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "PopOver_UC.ClearComponent", true)]
	[MethodDef("Refresh", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "Refresh", false)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("RefreshPage", MethodType_Enum.ActionEvent, MethodVisibilityType_Enum.ActionEvent, "'U_RefreshPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.ActionEvent, MethodVisibilityType_Enum.ActionEvent, "'U_StartPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.ActionEvent, MethodVisibilityType_Enum.ActionEvent, "'U_OpenPage'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.ActionEvent, MethodVisibilityType_Enum.ActionEvent, "'U_WizardConfirm'", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent", true)]
	[ControlDef("ModalWindow", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Public, "K2BT_ModalWindow", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
	[ControlDef("PopOverSection", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Public, "K2BT_ConfirmDialog", true)]
	[VariableDefAttribute("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
	[VariableDefAttribute("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
	[VariableDefAttribute("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator,
		IMethodsGenerator, IWebFormGenerator,
		IRulesGenerator, IVariablesDefinitionGenerator,
		IGetCommands, INodeGetDefaultValue,
		IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty,
		ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator,
		IForm
	{

		// Repeatedly removes or unwraps tables until a full pass changes nothing. Each pass stops
		// at the first change and queries the document again, so it never keeps iterating a node
		// list after the tree has changed. Every change removes one table element, so the count of
		// tables falls each pass and the loop ends.
		private void CleanupRedundantTables(XmlDocument xmlDocumentWebForm)
		{
			bool someTableWasRemoved;
			// The list is copied to an array once per call, so changes to NonDeletableTables
			// during cleanup do not affect this run.
			string[] NDT = GetNonDeletableTables();

			// someTableWasRemoved is reset each pass. A pass that reaches the end of the node list
			// without breaking leaves it false and ends the loop.
			do
			{
				someTableWasRemoved = false;
				// Only tables whose parent element is not an item, group, grid or layout are
				// candidates. Tables directly under those elements are never touched here.
				foreach (XmlNode table in xmlDocumentWebForm.SelectNodes("//*[not(self::item) and not(self::group) and not(self::grid) and not(self::layout)]/table"))
				{
					// A table is kept when any of the following holds: its controlName is
					// protected, it has a class, it has non-empty responsiveSizes, or it fills a
					// container slot. For example, responsiveSizes="[]" does not protect a table,
					// but any other value does.
					if (table.Attributes["controlName"] != null && NDT.Contains(table.Attributes["controlName"].Value))
						continue;
					if (table.Attributes["class"] != null)
						continue;
					if (table.Attributes["responsiveSizes"] != null && table.Attributes["responsiveSizes"].Value != "[]")
						continue;
					if (table.Attributes["containerSlotName"] != null)
						continue;

					// The candidates are the nodes the NON_TABLE_XPATH_EXPRESSION query selects
					// relative to this table. Their count decides whether the table is dropped
					// (zero), unwrapped (one) or kept (two or more).
					var childNodes = table.SelectNodes(NON_TABLE_XPATH_EXPRESSION);
					// A table with no matching nodes is deleted together with its whole subtree.
					if (childNodes.Count == 0 && !NDT.Any(x => x == table.GetAttribute("controlName")))
					{
						table.ParentNode.RemoveChild(table);
						someTableWasRemoved = true;
						break;
					}
					// With exactly one matching node, the table is only a wrapper. That node takes
					// the table's place, so a table holding just one text block becomes that text
					// block in the same position.
					if (childNodes.Count == 1)
					{
						var isNDT = NDT.Any(x => x == table.GetAttribute("controlName"));
						// Unwrapping is skipped when any descendant table has a class, which keeps
						// styled inner tables under their original wrapper.
						var hasTableWithClass = table.SelectNodes(".//table[@class]").Count > 0;
						if (!isNDT && !hasTableWithClass)
						{
							// ReplaceChild first detaches the node from its current place inside
							// the table, then puts it where the table was. The table and any other
							// content it held leave the document.
							table.ParentNode.ReplaceChild(childNodes[0], table);
							someTableWasRemoved = true;
							break;
						}
					}
				}
			} while (someTableWasRemoved);
		}

		// Holds the controlName values of tables that cleanup must never remove or unwrap. The
		// setter stores the given list reference as is.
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

		private string[] GetNonDeletableTables()
		{
			// Converts to an array so that CleanupRedundantTables can test membership against a
			// fixed snapshot.
			return NonDeletableTables.ToArray();
		}

		// Copies Title into the caption attribute of the first textblock whose controlName is
		// "Title". When Title is null or empty, the template is left as is and is not checked at
		// all.
		private void UpdateTitleAbstractForm(XmlDocument xmlDocument)
		{
			XPathExpression xpathExprToolbar = XPathExpression.Compile("//textblock[@controlName=\"Title\"]");

			if (!string.IsNullOrEmpty(Title))
			{
				XmlNode titleTextBlockNode = xmlDocument.SelectSingleNode(xpathExprToolbar.Expression);
				if (titleTextBlockNode != null)
				{
					titleTextBlockNode.Attributes["caption"].Value = Title;
				}
				else
				{
					// A non-empty Title with no matching text block is treated as a broken
					// template rather than ignored.
					throw new WebPanelDesignerException(Constants.Messages.TitleControlNotFoundInTemplate);
				}
			}
		}

		// Throws when NeedErrorView is false and the template has no errorviewer named
		// "SELDAZOErrorViewer". When NeedErrorView is true, nothing is checked.
		private void UpdateErrorViewerAbstractForm(XmlDocument xmlDocument)
		{

			// The query searches the whole document, so an error viewer at any depth with this
			// controlName satisfies the check.
			XPathExpression xpathError = XPathExpression.Compile("//errorviewer[@controlName=\"SELDAZOErrorViewer\"]");

			if (!NeedErrorView && xmlDocument.SelectNodes(xpathError.Expression).Count == 0)
			{
				throw new WebPanelDesignerException(Constants.Messages.ErrorControlNotFoundInTemplate);
			}
		}
	}
}
