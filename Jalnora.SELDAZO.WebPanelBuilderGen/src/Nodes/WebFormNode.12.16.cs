/*
 * Post-processes the XML layout of a web form within the WebFormNode designer node. Two cleanup
 * passes prune the layout tree. One deletes rows that hold only layout structure. The other
 * removes empty tables and replaces single-child tables with their child, repeating until nothing
 * changes. Both read the NonDeletableTables list through GetNonDeletableTables, so that list must
 * be set before they run, and a separate step copies the node's Title into the caption of the
 * textblock whose controlName is Title, failing when that textblock is missing.
 */
using System;
using System.Xml;
using System.Xml.XPath;
using System.Collections.Generic;

using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Architecture.Common.Services.Helpers;

using LanviRa.Utils.General;
using LanviRa.Resources;

using Artech.Common.Framework.Commands;
using Artech.Architecture.UI.Framework.Packages.elements;
using Artech.Architecture.UI.Framework.Packages;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Common.Framework;
using Jalnora.SELDAZO.WebPanelBuilderGen.Attributes;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Help;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

using Artech.Genexus.Common.Entities;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Construction;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties.elements;
using Artech.Common.Helpers.Structure.Collections;
using Jalnora.SELDAZO.WebPanelBuilderGen.Extension;
using Artech.Genexus.Common.Types;
using Artech.Architecture.UI.Framework.Helpers;
using System.Linq;
using Artech.Architecture.Common.Services.elements.ServiceOperations;
using System.Collections.Concurrent;
using Artech.Common.Controls.Data;
using Artech.Common.Diagnostics;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Descriptors.Metadata;
using Artech.Udm.Utils.CommonAttributes;
using Artech.Architecture.Common.Descriptors;
using Artech.Common.Helpers.Texts;
using LanviRa.UIControls;
using Artech.Genexus.Common;
using RuntimePath = Jalnora.SELDAZO.Common.Services.RuntimePath;
using Artech.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helper.Classes;
using Artech.Core.UI.Guids;
using Artech.Common.Resources;
using Artech.Genexus.Common.Interfaces;
using Artech.Genexus.Common.Properties;
using static Jalnora.SELDAZO.WebPanelBuilderGen.Consts.Consts;
using Artech.Genexus.Common.Helpers;
using Artech.Common.Diagnostics.Exceptions;
using Artech.Common.Data;
using Artech.Genexus.Common.Helpers.Theme;
using Artech.Core.ToolWindows;
using Artech.Common.Notifications.Enumerations;
using static Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.AbstractFormNode;
using Artech.Genexus.Common.Helpers.Rule;
using LanviRa.Utils.Helpers;
using Artech.Architecture.UI.Framework.Helpers.CommandProgressIndicator;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Architecture.UI.Framework.ToolWindows;
using Artech.Genexus.Common.Helpers.Pro;
using Artech.Genexus.Common.Helpers.GenerationPreview;
using Artech.Architecture.Common.Helpers;
using Artech.Genexus.Common.Interfaces.Generators;
using Artech.Udm.Framework.Locators;
using Artech.Architecture.Common.Interactions;
using Artech.Genexus.Common.Interfaces.UDM;
using Obj = Artech.Genexus.Common.Objects;
using Descriptors = Artech.Architecture.Common.Descriptors;
using Interop = Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.Helpers.Theme.Switcher;
using Jalnora.SELDAZO.Common.Helpers.Preview;
using static Jalnora.SELDAZO.WebPanelBuilderGen.Helper.WebPanelActivityDifferenceHelper;
using Artech.Genexus.Common.Helpers.AI;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helper.Constants;
using Jalnora.SELDAZO.WebPanelBuilderGen.Grid.Controls;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helper;
using LanviRa.Resources;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.Compiler;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// These attributes register the node as "WebForm" with its caption taken from the Title
	// property. They also declare the variables, controls and methods the node contributes, each
	// mapped from a key to a generated name. Names such as "K2BFilterValuesSDT_{InternalName}"
	// carry an {InternalName} placeholder rather than a fixed text.
	[NodeDefinitionAttribute("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDefAttribute("ActivityLogProperties")]
	[VariableDefAttribute("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
	[VariableDefAttribute("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
	[VariableDefAttribute("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
	[VariableDefAttribute("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
	[VariableDefAttribute("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
	[VariableDefAttribute("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
	[VariableDefAttribute("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
	[VariableDefAttribute("ContextualHelpControlsList", VariableVisibilityType_Enum.Protected, "ControlsList", true)]
	[VariableDefAttribute("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
	[VariableDefAttribute("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
	[VariableDefAttribute("LineSeparatorControlsList", VariableVisibilityType_Enum.Protected, "LineSeparatorControlsList", true)]
	[VariableDefAttribute("ActivityListItem", VariableVisibilityType_Enum.Protected, "ActivityListItem", true)]
	[VariableDefAttribute("ActivityList", VariableVisibilityType_Enum.Protected, "ActivityList", true)]
	[VariableDefAttribute("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
	[VariableDefAttribute("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
	[VariableDefAttribute("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
	[VariableDefAttribute("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
	[VariableDefAttribute("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
	[VariableDefAttribute("GridState", VariableVisibilityType_Enum.Protected, "GridState", true)]
	[VariableDefAttribute("InCollection", VariableVisibilityType_Enum.Protected, "InCollection", true)]
	[VariableDefAttribute("MultiRowCurrentIndex", VariableVisibilityType_Enum.Protected, "MultiRowCurrentIndex", true)]
	[VariableDefAttribute("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
	[VariableDefAttribute("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
	[VariableDefAttribute("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
	[VariableDefAttribute("ActivityLogProperty")]
	[VariableDefAttribute("ConfirmationSubId", VariableVisibilityType_Enum.Protected, "ConfirmationSubId", true)]
	[VariableDefAttribute("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
	[VariableDefAttribute("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
	[VariableDefAttribute("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
	[VariableDefAttribute("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
	[VariableDefAttribute("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
	[VariableDefAttribute("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
	[VariableDefAttribute("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
	[VariableDefAttribute("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
	[VariableDefAttribute("K2BFilterValuesSDT", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDefAttribute("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[VariableDefAttribute("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
	[VariableDefAttribute("Window", VariableVisibilityType_Enum.Private, "Window", false)]
	[VariableDefAttribute("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
	[VariableDefAttribute("Message", VariableVisibilityType_Enum.Private, "Message", false)]
	[ControlDefAttribute("PopOverUserControlName", ControlType_Enum.Protected, ControlVisibilityType_Enum.Friend, "PopOver_UC", true)]
	[ControlDefAttribute("PopOverSection", ControlType_Enum.Protected, ControlVisibilityType_Enum.Friend, "PopOver_Section", true)]
	[ControlDefAttribute("PopOverWebComponent", ControlType_Enum.Protected, ControlVisibilityType_Enum.Friend, "PopOver_WC", true)]
	[MethodDefAttribute("GlobalWizardConfirm", MethodType_Enum.Private, MethodVisibilityType_Enum.Protected, "GlobalEvents.K2B_WizardConfirm", true)]
	[MethodDefAttribute("PopOverActivateComponent", MethodType_Enum.Private, MethodVisibilityType_Enum.Friend, "PopOver_UC.ActivateComponent", true)]
	[MethodDefAttribute("UserWizardConfirm", MethodType_Enum.Public, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
	[MethodDefAttribute("ConfirmYes", MethodType_Enum.Private, MethodVisibilityType_Enum.Protected, "'ConfirmYes'", true)]
	[MethodDefAttribute("ConfirmNo", MethodType_Enum.Private, MethodVisibilityType_Enum.Protected, "'ConfirmNo'", true)]
	[MethodDefAttribute("Refresh", MethodType_Enum.Private, MethodVisibilityType_Enum.Friend, "Refresh", false)]
	[MethodDefAttribute("Start", MethodType_Enum.Private, MethodVisibilityType_Enum.Friend, "Start", false)]
	[MethodDefAttribute("OpenPage", MethodType_Enum.Public, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
	[MethodDefAttribute("RefreshPage", MethodType_Enum.Public, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
	[MethodDefAttribute("StartPage", MethodType_Enum.Public, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
	[MethodDefAttribute("PopOverClearComponent", MethodType_Enum.Private, MethodVisibilityType_Enum.Friend, "PopOver_UC.ClearComponent", true)]
	[ControlDefAttribute("LineSeparatorUserControl", ControlType_Enum.Protected, ControlVisibilityType_Enum.Friend, "LineSeparatorUserControl", true)]
	[ControlDefAttribute("Confirm_Hidden_ActionsTable", ControlType_Enum.Protected, ControlVisibilityType_Enum.Friend, "Confirm_Hidden_ActionsTable", true)]
	[ControlDefAttribute("ButtonConfirmNo", ControlType_Enum.Protected, ControlVisibilityType_Enum.Friend, "I_ButtonConfirmNo", true)]
	[ControlDefAttribute("ButtonConfirmYes", ControlType_Enum.Protected, ControlVisibilityType_Enum.Friend, "I_ButtonConfirmYes", true)]
	[ControlDefAttribute("TableConditionalConfirm", ControlType_Enum.Protected, ControlVisibilityType_Enum.Friend, "TableConditionalConfirm", true)]
	[ControlDefAttribute("Section_CondConf_DialogInner", ControlType_Enum.Protected, ControlVisibilityType_Enum.Friend, "Section_CondConf_Dialog_Inner", true)]
	[ControlDefAttribute("Section_CondConf_Dialog", ControlType_Enum.Protected, ControlVisibilityType_Enum.Friend, "Section_CondConf_Dialog", true)]
	[ControlDefAttribute("ContextHelpUserControl", ControlType_Enum.Protected, ControlVisibilityType_Enum.Friend, "ContextHelpUserControl", true)]
	[ControlDefAttribute("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Protected, ControlVisibilityType_Enum.Friend, "Table_LineSeparator_ContextHelp_Container", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator
	{
		#region #9 | Technical Debt - Private Methods

		/// <summary>
		/// Cleanup the rows that hold nothing but layout elements and whose tables, if any, are all deletable
		/// </summary>
		private void CleanupEmptyRows(XmlDocument xmlDocumentWebForm)
        {
			// Rows are gathered first and removed only after the scan, so the document is not
			// changed while the SelectNodes result is being enumerated.
			List<XmlNode> deletableRows = new List<XmlNode>();

            // "//row" matches rows at any depth, so each nested row is tested on its own, and a
            // row and a row inside it can both be listed.
            foreach (XmlNode xmlNode in xmlDocumentWebForm.SelectNodes("//row"))
            {
				// Collects every table at any depth under the row, for the deletable-flag test
				// below.
				List<XmlNode> tables = new List<XmlNode>(xmlNode.SelectNodes(".//table").OfType<XmlNode>());

				// A row qualifies only if every descendant element is a row, cell, table, section
				// or item. A row/cell/table/cell tree passes, while row/cell/textblock fails
				// because the textblock makes the count 1. The second test then requires either no
				// tables at all or every table's DELETABLE_ROW property to equal the TRUE
				// constant, so a single table without that value keeps the whole row.
				if (xmlNode.SelectNodes(".//*[not(self::row or self::cell or self::table or self::section or self::item)]").Count == 0)
					if (tables.Count == 0 || tables.All(row => String.Equals(WebPanelObjectPropertyUtil.GetValue(row, XmlConstants.XmlProperties.DELETABLE_ROW), XmlConstants.XmlVariables.TRUE)))
						deletableRows.Add(xmlNode);
			}

			var nonDeletableTables = GetNonDeletableTables();

			// Rows are removed in document order, so an outer row goes before any listed row
			// inside it. That inner row is then only detached from the already removed subtree,
			// which leaves the document unchanged.
			deletableRows.ForEach(deletableRow => deletableRow.ParentNode.RemoveChild(deletableRow));
		}

		/// <summary>
		/// Removes empty tables and unwraps tables holding a single element, unless they are styled, sized or marked as non deletable
		/// </summary>
		private void CleanupRedundantTables(XmlDocument xmlDocumentWebForm)
        {
			// The array is read once for the whole loop, so later changes to NonDeletableTables
			// are not seen by this cleanup.
			var nonDeletableTables = GetNonDeletableTables();

            // Each pass changes at most one table and then restarts. A removal or replacement can
            // leave the node list out of step with the document, and it can also leave a parent
            // table newly empty or with one child. The loop ends after a full pass with no change,
            // and every change takes one table element out of the document, so it cannot repeat
            // forever.
            while (true)
            {
				bool updated = false;

				// Only tables directly under an element other than item, group, grid or layout are
				// considered; tables that are the direct content of those elements are left as
				// they are.
				foreach (XmlNode table in xmlDocumentWebForm.SelectNodes($"//*[not(self::item) and not(self::group) and not(self::grid) and not(self::layout)]/table"))
                {
					// A table whose controlName is in the non-deletable list is never removed or
					// unwrapped.
					if (WebPanelObjectPropertyUtil.GetValue(table, "controlName") != null && nonDeletableTables.Contains(WebPanelObjectPropertyUtil.GetValue(table, "controlName")))
						continue;

					// Any non-null class value keeps the table, whatever its child count.
					if (WebPanelObjectPropertyUtil.GetValue(table, "class") != null)
						continue;

					// A responsiveSizes value keeps the table unless it is exactly "[]", which is
					// treated like having no sizes. For example, "[]" lets the table be removed or
					// unwrapped, while any other list keeps it.
					if (WebPanelObjectPropertyUtil.GetValue(table, "responsiveSizes") != null && !String.Equals(WebPanelObjectPropertyUtil.GetValue(table, "responsiveSizes"), "[]"))
						continue;

					// The children selected by NON_TABLE_XPATH_EXPRESSION decide the outcome: 0
					// removes the table, 1 unwraps it, and 2 or more leave it in place.
					XmlNodeList tableChildren = table.SelectNodes(NON_TABLE_XPATH_EXPRESSION);

                    if (tableChildren.Count == 0 && !nonDeletableTables.Any(nonDeletableTable => String.Equals(nonDeletableTable, WebPanelObjectPropertyUtil.GetValue(table, "controlName"))))
                    {
						table.ParentNode.RemoveChild(table);
						updated = true;
						// The foreach stops right after the removal, and the outer loop starts a
						// fresh scan of the changed document.
						break;
				    }

                    // Tables with two or more children are kept, since no single child could take
                    // their place.
                    if (tableChildren.Count != 1)
						continue;

					if (nonDeletableTables.Any(nonDeletableTable => String.Equals(nonDeletableTable, WebPanelObjectPropertyUtil.GetValue(table, "controlName"))))
						continue;

					var table_child = tableChildren[0];

					// The single child takes the table's position in the parent. For example, a
					// table holding only a textblock is replaced by that textblock, and if that
					// parent is itself a table now left with one child, the next pass unwraps it
					// too.
					table.ParentNode.ReplaceChild(table_child, table);
					updated = true;
					break;
				}

				// A pass that ran to the end without a removal or replacement means no table is
				// left to prune.
				if (!updated)
					break;
            }
		}

		/// <summary>
		/// Processes the List of Non Deletable Tables into an Array
		/// </summary>
		private string[] GetNonDeletableTables()
        {
			// Copies the list into an array for both cleanups; NonDeletableTables must be assigned
			// before either cleanup runs, since a null list fails here.
			return NonDeletableTables.ToArray();
        }

		#endregion

		// Holds the controlName values of tables that the cleanup must keep. Matching uses exact,
		// case-sensitive string comparison.
		public List<string> NonDeletableTables { get; set; }

		#region Private Methods

		private void UpdateTitleAbstractForm(XmlDocument xmlDocument)
		{
			// Matches only a textblock whose controlName attribute is exactly "Title". The
			// compiled expression is used only for its text, and SelectSingleNode returns the
			// first match in document order, so only one textblock is updated even if several
			// match.
			XPathExpression xe = XPathExpression.Compile("//textblock[@controlName=\"Title\"]");   //an exact title field match
			XmlNode n = xmlDocument.SelectSingleNode(xe.Expression);

			// Throws WebPanelDesignerException with NO_TEXT_BLOCK_TITLE_ERROR when the layout has
			// no such textblock, so an abstract form must contain it before this runs.
			if (n == null)
				throw new WebPanelDesignerException(NO_TEXT_BLOCK_TITLE_ERROR);

			// Overwrites that textblock's caption property with the node's current Title value.
			WebPanelObjectPropertyUtil.EditValue(n, "caption", Title);
		}

		#endregion
	}
}
