/*
 * Reshapes a generated web form XML document for the WebFormNode designer node.
 * CleanupRedundantTables repeatedly unwraps or drops table elements, sparing any whose control
 * name appears in NonDeletableTables or that carry layout attributes. UpdateTitleAbstractForm and
 * UpdateErrorViewerAbstractForm adjust the Title textblock and the K2BErrorViewer placeholder,
 * using the node's Title and NeedErrorView values. Both throw WebPanelDesignerException when a
 * placeholder they expect to edit is absent. NonDeletableTables must hold a list before cleanup
 * runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;
using System.Xml.XPath;

using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The attributes below declare, by name, the variables, methods, events and controls tied to
	// this node; some names carry an {InternalName} placeholder, and several entries take a
	// visibility and a trailing boolean flag.
	[NodeDefinition("WebForm", false,
					"LanviRa.Resources.Icons, WebPanel",
					typeof(LanviRa.Resources.Icons),
					InternalNameVisible = false,
					CaptionProperties = "Title")]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]

	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.HelperPart, "Refresh", false)]
	[MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_OpenPage'", false)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.NotReusable, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.HelperPart, "PopOver_UC.ClearComponent", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.NotReusable, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
	[MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_RefreshPage'", false)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.K2B_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_WizardConfirm'", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.HelperPart, "PopOver_UC.ActivateComponent", true)]
	[ControlDef("PopOverSection", ControlType_Enum.NotReusable, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]

	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.HelperPart, "Start", false)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.NotReusable, ControlVisibilityType_Enum.Public, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.NotReusable, ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.NotReusable, ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.NotReusable, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.NotReusable, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.NotReusable, ControlVisibilityType_Enum.Public, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.NotReusable, ControlVisibilityType_Enum.Public, "I_ButtonConfirmNo", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.NotReusable, ControlVisibilityType_Enum.Public, "TableConditionalConfirm", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.NotReusable, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]

	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator,
		IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty,
		ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// Each pass makes at most one change and then breaks out to run the XPath query again, so
		// the loop never keeps enumerating a node list whose tree it has just edited. It ends
		// after the first pass that changes nothing.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CleanupRedundantTables(System.Xml.XmlDocument xmlDocumentWebForm)
		{
			bool haveDeletedTables = false;
			// Snapshot of the protected control names, taken once for the whole cleanup rather
			// than on every pass.
			string[] tableNonDeletable = GetNonDeletableTables();
			do
			{
				// Reset per pass so that the do-while only repeats when this pass removed or
				// replaced a table.
				haveDeletedTables = false;
				// Remove unnecessary tables from the web form xml file.
				foreach (XmlNode table in xmlDocumentWebForm.SelectNodes("//*[not(self::item) and not(self::group) and not(self::grid) and not(self::layout)]/table"))
				{
					// The query only selects table elements whose parent is not an item, group,
					// grid or layout, so tables directly under those elements are never touched.
					XmlNodeList tableChildren;
					// A table whose controlName is in the protected list is kept whatever its
					// contents.
					if (table.Attributes["controlName"] != null)
					{
						if (tableNonDeletable.Contains(table.Attributes["controlName"].Value))
							continue;
					}
					// Any class attribute, even an empty one, marks the table as meaningful, so it
					// is kept.
					if (table.Attributes["class"] != null)
						continue;
					// A missing responsiveSizes attribute or the literal value "[]" still lets the
					// table go; any other value keeps it.
					if (table.Attributes["responsiveSizes"] != null && table.Attributes["responsiveSizes"].Value != "[]")
						continue;

					// The count of nodes matched by NON_TABLE_XPATH_EXPRESSION relative to this
					// table decides which of the cases below applies.
					tableChildren = table.SelectNodes(NON_TABLE_XPATH_EXPRESSION);
					// With zero matches, the table is dropped entirely unless its inner XML
					// mentions a protected name. The check is a plain substring test, so a
					// protected name "Grid" also spares a table containing "GridTitle".
					if (tableChildren.Count == 0 && !tableNonDeletable.Any(nonDeletableName => table.InnerXml.Contains(nonDeletableName)))
					{
						table.ParentNode.RemoveChild(table);
						haveDeletedTables = true;
						break;
					}
					// Two or more matches mean the table is doing real grouping work, so it stays.
					if (tableChildren.Count != 1)
						continue;
					// Even with a single match, any mention of a protected name inside the table
					// keeps it, so protected controls nested deeper are never moved.
					if (tableNonDeletable.Any(nonDeletableName => table.InnerXml.Contains(nonDeletableName)))
						continue;

					// Exactly one match: that node takes the table's place in its parent. The
					// wrapper and any content not matched by the expression are discarded.
					XmlNode currentChildOfTable = tableChildren[0];
					table.ParentNode.ReplaceChild(currentChildOfTable, table);
					haveDeletedTables = true;
					break;
				}
			}
			while (haveDeletedTables);
		}

		// Backs the cleanup's protected-name list. It must be assigned before
		// CleanupRedundantTables runs, because a null list makes the copy in GetNonDeletableTables
		// throw.
		public List<string> NonDeletableTables
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return _ndt; }
			[MethodImpl(MethodImplOptions.NoInlining)] set { _ndt = value; }
		}

		// Returns an array copy, so later changes to NonDeletableTables do not affect a cleanup
		// already in progress.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string[] GetNonDeletableTables()
		{
			// Add tables that shouldn't be deleted, on case there's conditional code into the tag. (e.g. logic from ff: in tags)
			return NonDeletableTables.ToArray();
		}

		// A null or empty Title removes the title placeholders. Otherwise the first Title
		// textblock gets the caption and the rest are handled by RemoveOtherNodes.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateTitleAbstractForm(System.Xml.XmlDocument xmlDocument)
		{
			// Find web form title abstract.
			XPathExpression xpathTitle = XPathExpression.Compile("//textblock[@controlName=\"Title\"]");
			// No title to show, so the expression is handed to RemoveNodes and nothing else is
			// done.
			if (string.IsNullOrEmpty(Title))
			{
				RemoveNodes(xpathTitle, xmlDocument);
				return;
			}
			// SelectSingleNode takes the first textblock with controlName "Title" in document
			// order.
			XmlNode titleNode = xmlDocument.SelectSingleNode(xpathTitle.Expression);
			if (titleNode != null)
			{
				// Assumes the placeholder has a caption attribute; without one, the indexer
				// returns null and the assignment throws.
				titleNode.Attributes["caption"].Value = Title;
				// The matched node is passed along so that RemoveOtherNodes can act on the other
				// matches and leave this one in place.
				RemoveOtherNodes(xpathTitle, titleNode, xmlDocument);
			}
			else
			{
				// A non-empty Title with no placeholder to receive it is treated as a broken form
				// template.
				throw new WebPanelDesignerException(TitleNotFoundMessage);
			}
		}

		// When NeedErrorView is true the document is left as is. Otherwise the K2BErrorViewer
		// placeholders are removed, and their absence is an error only in this removal case.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateErrorViewerAbstractForm(System.Xml.XmlDocument xmlDocument)
		{
			if (NeedErrorView)
				return;

			// Find web form error viewer abstract.
			XPathExpression xpathError = XPathExpression.Compile("//errorviewer[@controlName=\"K2BErrorViewer\"]");
			// The count of matching errorviewer elements decides whether to remove them or report
			// the missing placeholder.
			if (xmlDocument.SelectNodes(xpathError.Expression).Count != 0)
				RemoveNodes(xpathError, xmlDocument);
			else
				throw new WebPanelDesignerException(ErrorViewerNotFoundMessage);
		}
	}
}
