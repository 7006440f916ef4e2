/*
 * Tidies an XML web form document in place. It removes or collapses wrapper table elements, fills
 * or removes the Title text block, and drops the SELDAZOErrorViewer element when no error view is
 * needed. The NonDeletableTables list is the shared state that steers the table cleanup. A table
 * whose controlName is in that list is kept, and so is any table that contains such a table at any
 * depth. The title and error viewer steps throw WebPanelDesignerException when an element they
 * must change is absent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;
using System.Xml.XPath;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// WebPanel Node
	/// </summary>
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ButtonConfirmYes", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "I_ButtonConfirmYes", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ButtonConfirmNo", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "I_ButtonConfirmNo", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("LineSeparatorUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "LineSeparatorUserControl", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ContextHelpUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "ContextHelpUserControl", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Section_CondConf_Dialog", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Section_CondConf_Dialog", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Table_LineSeparator_ContextHelp_Container", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("PopOverSection", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "PopOver_Section", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Section_CondConf_Dialog_Inner", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Confirm_Hidden_ActionsTable", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("TableConditionalConfirm", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "TableConditionalConfirm", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.External, "PopOver_UC.ActivateComponent", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.External, "PopOver_UC.ClearComponent", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("PopOverUserControlName", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "PopOver_UC", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("PopOverWebComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "PopOver_WC", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Message", VariableVisibilityType_Enum.Public, "Message", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("TrnContext", VariableVisibilityType_Enum.Public, "TrnContext", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Window", VariableVisibilityType_Enum.Public, "Window", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Private, "MultiRowCurrentIndex", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("InCollection", VariableVisibilityType_Enum.Private, "InCollection", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Public, "TrnContextAtt", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Public, "ServerDateVariable", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Public, "ServerNowVariable", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Public, "GridStateFilterValue", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridStateKey", VariableVisibilityType_Enum.Public, "GridStateKey", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridState", VariableVisibilityType_Enum.Private, "GridState", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityListItem", VariableVisibilityType_Enum.Private, "ActivityListItem", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityList", VariableVisibilityType_Enum.Private, "ActivityList", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Public, "ConfirmationRequired", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Public, "ConfirmMessage", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Private, "ConfirmationSubId", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Public, "LineSeparatorControlsListItem", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("HttpRequest", VariableVisibilityType_Enum.Public, "HttpRequest", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Private, "LineSeparatorControlsList", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Private, "ControlsList", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Public, "ControlsListItem", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardData", VariableVisibilityType_Enum.Public, "WizardData", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ColumnTitle", VariableVisibilityType_Enum.Public, "ColumnTitle", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Public, "GridColumnSelectedByDefault", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("AttributeName", VariableVisibilityType_Enum.Public, "AttributeName", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridColumns", VariableVisibilityType_Enum.Public, "GridColumns", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("CurrentColumn", VariableVisibilityType_Enum.Public, "CurrentColumn", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridColumn", VariableVisibilityType_Enum.Public, "GridColumn", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.External, "Start", false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.External, "Refresh", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Public, "MultipleFilterItem_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Public, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Public, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("FoundColumn", VariableVisibilityType_Enum.Public, "FoundColumn", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("StepCompleted", VariableVisibilityType_Enum.Public, "WizardStepCompleted", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SavedGridView", VariableVisibilityType_Enum.Public, "SavedGridView", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Public, "WizardItemIndex", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Public, "WizardMainSDT", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Public, "WizardItemInCollection", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Public, "PopOverControls", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Public, "PopOverControlsItem", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Public, "PopOverSelectedUrl", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityLogProperties")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityLogProperty")]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// Repeats passes over the document until a pass changes nothing. Each pass takes the first
		// qualifying table that passes every keep check and acts on its matches of
		// NON_TABLE_XPATH_EXPRESSION. With no matches the table is deleted. With one match the
		// table is replaced by that matched node. Example: a bare table wrapping one matched
		// control becomes just that control, and the next pass then re-checks the outer tables
		// against the changed tree.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CleanupRedundantTables(XmlDocument xmlDocumentWebForm)
		{
			// Read once before the loop, so the same protected names apply to every pass.
			string[] nonDeletableTables = GetNonDeletableTables();
			bool redundantTableRemoved;
			do
			{
				// Reset at the start of each pass. Only a removal or replacement sets it, so the
				// loop ends after a full pass that changes nothing.
				redundantTableRemoved = false;
				// Only tables whose direct parent is not an item, group, grid or layout element
				// are candidates. Tables directly under those four are never touched here.
				foreach (XmlNode tableNode in xmlDocumentWebForm.SelectNodes("//*[not(self::item) and not(self::group) and not(self::grid) and not(self::layout)]/table"))
				{
					// A table named in the protected list is kept as it is, whatever it contains.
					XmlNode controlNameAttribute = tableNode.Attributes.GetNamedItem("controlName");
					if (controlNameAttribute != null && nonDeletableTables.Contains(controlNameAttribute.Value))
					{
						continue;
					}
					// Any class attribute keeps the table, even one with an empty value.
					if (tableNode.Attributes.GetNamedItem("class") != null)
					{
						continue;
					}
					// A responsiveSizes attribute keeps the table unless its value is exactly
					// "[]". A missing attribute counts the same as "[]".
					XmlNode responsiveSizesAttribute = tableNode.Attributes.GetNamedItem("responsiveSizes");
					if (responsiveSizesAttribute != null && responsiveSizesAttribute.Value != "[]")
					{
						continue;
					}

					// Tests whether any table nested at any depth inside this one carries the
					// given controlName. Used with Any over the protected names, it runs one XPath
					// query per name and stops at the first hit.
					Func<string, bool> containsNonDeletableTable = name => tableNode.SelectNodes(".//table/@controlName").Cast<XmlNode>().Any(attribute => attribute.Value == name);
					// The query is relative to this table. Its match count decides the outcome: 0
					// deletes the table, 1 replaces it, and 2 or more keep it.
					XmlNodeList controlNodes = tableNode.SelectNodes(NON_TABLE_XPATH_EXPRESSION);
					// A table with no matches is dropped together with its whole subtree, but only
					// if no protected table sits inside it.
					if (controlNodes.Count == 0 && !nonDeletableTables.Any(containsNonDeletableTable))
					{
						tableNode.ParentNode.RemoveChild(tableNode);
						redundantTableRemoved = true;
						// The node list was selected before the change and may now hold detached
						// nodes. Breaking here makes the next pass select again from the altered
						// tree.
						break;
					}
					// With exactly one match, and again no protected table inside, ReplaceChild
					// moves that node out of the table into the table's position. The table and
					// anything else it held are discarded.
					if (controlNodes.Count == 1 && !nonDeletableTables.Any(containsNonDeletableTable))
					{
						tableNode.ParentNode.ReplaceChild(controlNodes[0], tableNode);
						redundantTableRemoved = true;
						break;
					}
				}
			}
			while (redundantTableRemoved);
		}

		/// <summary>
		/// Get the names of the controls that won't be removed in any case.
		/// </summary>
		public List<string> NonDeletableTables
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _ndt;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_ndt = value;
			}
		}

		// Returns an array copy of the list. A null NonDeletableTables makes ToArray throw
		// NullReferenceException, so the list must be set before cleanup runs.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string[] GetNonDeletableTables()
		{
			return NonDeletableTables.ToArray();
		}

		// Keeps the Title text block only when Title is non-empty and ShowTitleInForm returns
		// true. Otherwise every textblock with controlName Title is removed. When the block is
		// kept, the first match gets Title as its caption and is passed to UpdateNode together
		// with the same XPath.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateTitleAbstractForm(XmlDocument xmlDocument)
		{
			XPathExpression xPath = XPathExpression.Compile("//textblock[@controlName=\"Title\"]");
			if (string.IsNullOrEmpty(Title) || !ShowTitleInForm())
			{
				RemoveNodes(xPath, xmlDocument);
				return;
			}
			XmlNode textBlockNode = xmlDocument.SelectSingleNode(xPath.Expression);
			// When a title is to be shown, the document must contain this text block. Without it
			// the step fails with XPathNotFound rather than leaving the title out.
			if (textBlockNode == null)
			{
				throw new WebPanelDesignerException(LanviRa.Resources.WebPanel.Messages.XPathNotFound);
			}
			// The text block must already carry a caption attribute. Otherwise GetNamedItem
			// returns null and setting Value throws NullReferenceException.
			textBlockNode.Attributes.GetNamedItem("caption").Value = Title;
			UpdateNode(xPath, textBlockNode, xmlDocument);
		}

		// Leaves the document untouched when NeedErrorView is true. Otherwise it requires at least
		// one SELDAZOErrorViewer element and removes every match.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateErrorViewerAbstractForm(XmlDocument xmlDocument)
		{
			if (NeedErrorView)
			{
				return;
			}
			XPathExpression xPath = XPathExpression.Compile("//errorviewer[@controlName=\"SELDAZOErrorViewer\"]");
			// A missing error viewer is treated as a broken template and raises XPathNotFound
			// rather than being skipped.
			if (xmlDocument.SelectNodes(xPath.Expression).Count == 0)
			{
				throw new WebPanelDesignerException(LanviRa.Resources.WebPanel.Messages.XPathNotFound);
			}
			RemoveNodes(xPath, xmlDocument);
		}
	}
}
