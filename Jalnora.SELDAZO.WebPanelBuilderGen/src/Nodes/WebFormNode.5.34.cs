/*
 * Prunes redundant layout tables from a web form's XML and checks or fills abstract-form elements,
 * as part of the WebFormNode designer node whose attributes list the variables, controls and
 * methods tied to it. CleanupRedundantTables walks tables that are not direct children of item,
 * group, grid or layout elements. It deletes a table that holds nothing and replaces a table that
 * holds a single content node with that node, restarting the scan after each change. Tables named
 * in NonDeletableTables, or containing an element with such a controlName, are left in place, so
 * that list must be set before cleanup runs. UpdateTitleAbstractForm writes the node's Title into
 * the form's Title text block, and UpdateErrorViewerAbstractForm rejects a form that keeps the
 * SELDAZO error viewer when NeedErrorView is false.
 */
using System;
using System.Linq;

using System.Xml;
using System.Xml.XPath;

using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;

using Jalnora.SELDAZO.Common.Helpers.PopOver;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The attributes on this class list, by name, the variables, controls and methods tied to this
	// node, grouped by the separator comments into Confirm Panel, Pop Over and Global Wizard
	// Confirm; entries such as MultipleFilterItem_{InternalName} carry an {InternalName}
	// placeholder in their target name.
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Message", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "Message", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("TrnContext", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "TrnContext", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Window", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "Window", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("MultiRowCurrentIndex", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Local, "MultiRowCurrentIndex", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("InCollection", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Local, "InCollection", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("TrnContextAtt", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "TrnContextAtt", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ServerDateVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "ServerDateVariable", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ServerNowVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "ServerNowVariable", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridStateFilterValue", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "GridStateFilterValue", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridStateKey", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "GridStateKey", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridState", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Local, "GridState", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Local, "ActivityListItem", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Local, "ActivityList", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ConfirmationRequired", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "ConfirmationRequired", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ConfirmMessage", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "ConfirmMessage", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ConfirmationSubId", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Local, "ConfirmationSubId", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("LineSeparatorControlsListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "LineSeparatorControlsListItem", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("HttpRequest", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "HttpRequest", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("LineSeparatorControlsList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Local, "LineSeparatorControlsList", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ContextualHelpControlsList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Local, "ControlsList", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ContextualHelpControlsListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "ControlsListItem", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardData", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "WizardData", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ColumnTitle", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "ColumnTitle", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SelectedByDefault", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "GridColumnSelectedByDefault", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("AttributeName", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "AttributeName", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridColumns", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "GridColumns", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("CurrentColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "CurrentColumn", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "GridColumn", true)]
	//-------------------------------- Confirm Panel --------------------------------
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ButtonConfirmYes", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.WC, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "I_ButtonConfirmYes", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ButtonConfirmNo", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.WC, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "I_ButtonConfirmNo", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("LineSeparatorUserControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.WC, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "LineSeparatorUserControl", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ContextHelpUserControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.WC, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "ContextHelpUserControl", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Section_CondConf_Dialog", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.WC, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "Section_CondConf_Dialog", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Table_LineSeparator_ContextHelp_Container", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.WC, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "Table_LineSeparator_ContextHelp_Container", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("PopOverSection", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.WC, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "PopOver_Section", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Section_CondConf_DialogInner", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.WC, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "Section_CondConf_Dialog_Inner", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Confirm_Hidden_ActionsTable", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.WC, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "Confirm_Hidden_ActionsTable", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("TableConditionalConfirm", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.WC, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "TableConditionalConfirm", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("RefreshPage", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.User, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("ConfirmNo", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.PanelEvent, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Local, "'ConfirmNo'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("OpenPage", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.User, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("StartPage", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.User, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("ConfirmYes", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.PanelEvent, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Local, "'ConfirmYes'", true)]
	//-------------------------------- Pop Over --------------------------------
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("PopOverUserControlName", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.WC, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "PopOver_UC", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("PopOverActivateComponent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.PanelEvent, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "PopOver_UC.ActivateComponent", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("PopOverClearComponent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.PanelEvent, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "PopOver_UC.ClearComponent", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("PopOverWebComponent", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.WC, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "PopOver_WC", true)]
	//-------------------------------- Global Wizard Confirm --------------------------------
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("GlobalWizardConfirm", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.PanelEvent, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Local, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("UserWizardConfirm", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.User, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true)]

	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("MultipleFilterItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "MultipleFilterItem_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SELDAZOFilterValuesSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SELDAZOFilterValuesSDTItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("FoundColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "FoundColumn", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("StepCompleted", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "WizardStepCompleted", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SavedGridView", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "SavedGridView", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardItemIndex", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "WizardItemIndex", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardMainSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "WizardMainSDT", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardItemInCollection", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "WizardItemInCollection", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("PopOverControlsSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "PopOverControls", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("PopOverControlsSDTItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "PopOverControlsItem", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("PopOverSelectedUrl", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "PopOverSelectedUrl", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityLogProperties")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityLogProperty")]

	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("Start", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.PanelEvent, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "Start", false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("Refresh", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.PanelEvent, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "Refresh", false)]

	//*****************************************************************
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, Common.IForm
	{
		// Mutates the passed document in place. Recursion ends only after a full pass over the
		// matched tables finds none to remove or unwrap. Each recursing pass changes exactly one
		// table, so the call depth is one more than the number of changes: a form with three
		// collapsible wrapper tables needs four passes.
		private void CleanupRedundantTables(XmlDocument xmlDocumentWebForm)
		{
			// Set only when this pass removed or unwrapped a table, which tells the tail of the
			// method to run another full pass.
			bool bRetry = false;
			// Taken once per pass; each recursive call reads NonDeletableTables again and gets a
			// fresh array.
			string[] aTableNamesToKeeps = GetNonDeletableTables();
			// Matches table elements whose direct parent is any element other than item, group,
			// grid or layout, so tables directly inside those four containers are never pruned
			// here. Nested tables are matched too, because a table's own parent may be another
			// table.
			foreach (XmlNode table in xmlDocumentWebForm.SelectNodes("//*[not(self::item) and not(self::group) and not(self::grid) and not(self::layout)]/table"))
			{
				// A table whose own controlName is on the keep list is skipped outright; a table
				// without a controlName attribute falls through to the remaining checks.
				XmlAttribute controlName = table.Attributes["controlName"];
				if (controlName != null && aTableNamesToKeeps.Contains(controlName.Value))
					continue;
				// Any class attribute, whatever its value, keeps the table.
				if (table.Attributes["class"] != null)
					continue;
				// A responsiveSizes attribute keeps the table unless its value is exactly "[]",
				// which counts as no sizes. For example, responsiveSizes="[]" lets the table be
				// pruned, while any other text, including "[ ]", keeps it.
				XmlAttribute responsiveSizes = table.Attributes["responsiveSizes"];
				if (responsiveSizes != null && responsiveSizes.Value != "[]")
					continue;

				// liControl holds the table's nodes matched by NON_TABLE_XPATH_EXPRESSION. Only
				// counts of zero and one lead to a change, so a table with two or more such nodes
				// is kept.
				XmlNodeList liControl = table.SelectNodes(NON_TABLE_XPATH_EXPRESSION); //Control
				if (liControl.Count == 0 && !aTableNamesToKeeps.Any(t => table.SelectNodes(".//*[@controlName]").Cast<XmlNode>().Any(n => n.Attributes["controlName"].Value == t)))
				{
					// The loop's XPath only matches tables with an element parent, so ParentNode
					// is present for the removal.
					table.ParentNode.RemoveChild(table);
					bRetry = true;
					break;//Restart table checks, since the node collection was modified
				}
				// Single-node case: the same keep-list guard as above, then the table is unwrapped
				// so that its one matched node takes the table's place.
				if (liControl.Count == 1 && !aTableNamesToKeeps.Any(t => table.SelectNodes(".//*[@controlName]").Cast<XmlNode>().Any(n => n.Attributes["controlName"].Value == t)))
				{
					// ReplaceChild takes liControl[0] out of its current spot inside the table
					// before inserting it, so the node keeps its own subtree, while the table and
					// any other children it had are dropped. For example, a table holding one
					// textblock becomes just that textblock under the table's former parent.
					table.ParentNode.ReplaceChild(liControl[0], table);
					bRetry = true;
					break;//Restart table checks, since the node collection was modified
				}
			}
			// Restarts the scan with a fresh SelectNodes result, so tables that this change left
			// empty or down to one node are reconsidered, such as an outer table whose only inner
			// table was just removed.
			if (bRetry)
				CleanupRedundantTables(xmlDocumentWebForm);
		}

		// Names, compared with controlName attributes, of tables that cleanup must never remove or
		// unwrap, whether the name is on the table itself or on an element inside it. It has no
		// initializer here, so it must be assigned before CleanupRedundantTables runs.
		public System.Collections.Generic.List<string> NonDeletableTables { get; set; }

		// Returns a copy taken at call time, so the pass that asked for it is not affected by
		// later edits to the list.
		private string[] GetNonDeletableTables()
		{
			return NonDeletableTables.ToArray();
		}


		// Requires a textblock with controlName "Title" in the given document. When none exists,
		// it throws WebPanelDesignerException with the AbstractFormNoTitleControl resource
		// message.
		private void UpdateTitleAbstractForm(XmlDocument xmlDocument)
		{
			// The expression is compiled, but only its source string reaches SelectSingleNode,
			// which returns the first match in document order. Any later Title textblocks are left
			// untouched.
			XPathExpression xPathExpression = XPathExpression.Compile("//textblock[@controlName=\"Title\"]");
			XmlNode textNodeTitle = xmlDocument.SelectSingleNode(xPathExpression.Expression);
			if (textNodeTitle == null)
				throw new Exception.WebPanelDesignerException(Resources.AbstractFormNoTitleControl);

			// Only overwrites an existing caption attribute. The matched textblock must already
			// have one, because no attribute is created here.
			textNodeTitle.Attributes["caption"].Value = this.Title;
		}

		// Checks the form without changing it. It fails only when this node does not need an error
		// view but the form still contains the errorviewer named SELDAZOErrorViewer; in every
		// other combination it returns without effect.
		private void UpdateErrorViewerAbstractForm(XmlDocument xmlDocument)
		{
			XPathExpression xPathExpression = XPathExpression.Compile("//errorviewer[@controlName=\"SELDAZOErrorViewer\"]");
			// Because of the && order, the document is queried only when NeedErrorView is false.
			if ((!this.NeedErrorView) && (xmlDocument.SelectSingleNode(xPathExpression.Expression) != null))
			{
				// Stops generation with the AbstractFormErrorViewerWithNoAbstractStyle resource
				// message, and the document is left as it was passed in.
				throw new Exception.WebPanelDesignerException(Resources.AbstractFormErrorViewerWithNoAbstractStyle);
			}
		}
	}
}
