/*
 * Post-processes the XML layout generated for a WebForm node and checks it. CleanupRedundantTables
 * repeatedly prunes layout tables that add no structure: it removes empty ones and replaces
 * single-child ones with their child, until a full pass changes nothing. Tables named in the
 * NonDeletableTables list are skipped, as are tables that carry a class, non-empty responsive
 * sizes or a container slot name. The list must be assigned before cleanup runs, because
 * GetNonDeletableTables calls ToArray on it. UpdateTitleAbstractForm copies the node's Title into
 * the layout's title textblock. UpdateErrorViewerAbstractForm only checks that an error viewer is
 * present when NeedErrorView requires one; both throw WebPanelDesignerException when the expected
 * control is missing.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Linq;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;

using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Front;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Grid;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Section;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Columns;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.MultipleColumn;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.MultipleSectionColumn;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Sections;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.SubSections;
using Jalnora.SELDAZO.WebPanelBuilderGen.Settings;
using System.Xml;
using System.Xml.XPath;
using Jalnora.Core;
using Jalnora.SELDAZO.Common.Reports.Factories;
using Jalnora.SELDAZO.Common.Reports;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Udm.Framework;
using Jalnora.Architecture.Common.Descriptors;
using System.Xml.Serialization;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Messages;

using LanviRa.Utils;
using LanviRa.Resources;
using Jalnora.Architecture.Common.Collections;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// These attributes register the node under the name "WebForm" and declare, by name, the
	// variables, methods and controls that belong to the generated form. The first argument is the
	// key and the last string is the generated name. Three variable names carry an {InternalName}
	// placeholder in that name, so they differ per node.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), CaptionProperties = "Title", InternalNameVisible = false)]
    [VariableDef("GridColumns", VariableVisibilityType.Private, "GridColumns", addCodeIfExists = true)]
    [VariableDef("FoundColumn", VariableVisibilityType.Private, "FoundColumn", addCodeIfExists = true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType.Private, "GridColumnSelectedByDefault", addCodeIfExists = true)]
    [VariableDef("GridConfiguration", VariableVisibilityType.Private, "GridConfiguration", addCodeIfExists = true)]
    [VariableDef("GridColumn", VariableVisibilityType.Private, "GridColumn", addCodeIfExists = true)]
    [VariableDef("StepCompleted", VariableVisibilityType.Private, "WizardStepCompleted", addCodeIfExists = true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType.Private, "WizardItemInCollection", addCodeIfExists = true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType.Private, "WizardItemIndex", addCodeIfExists = true)]
    [VariableDef("CurrentColumn", VariableVisibilityType.Private, "CurrentColumn", addCodeIfExists = true)]


    [VariableDef("ConfirmationSubId", VariableVisibilityType.Public, "ConfirmationSubId", addCodeIfExists = true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType.Private, "ConfirmMessage", addCodeIfExists = true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType.Private, "ConfirmationRequired", addCodeIfExists = true)]
	[VariableDef("InCollection", VariableVisibilityType.Public, "InCollection", addCodeIfExists = true)]

    [VariableDef("PopOverSelectedUrl", VariableVisibilityType.Private, "PopOverSelectedUrl", addCodeIfExists = true)]

    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("ActivityList", VariableVisibilityType.Public, "ActivityList", addCodeIfExists = true)]
    [VariableDef("ActivityListItem", VariableVisibilityType.Public, "ActivityListItem", addCodeIfExists = true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType.Private, "GridStateFilterValue", addCodeIfExists = true)]
    [VariableDef("GridStateKey", VariableVisibilityType.Private, "GridStateKey", addCodeIfExists = true)]
    [VariableDef("GridState", VariableVisibilityType.Public, "GridState", addCodeIfExists = true)]

    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType.Public, "MultiRowCurrentIndex", addCodeIfExists = true)]

    [VariableDef("SavedGridView", VariableVisibilityType.Private, "SavedGridView", addCodeIfExists = true)]


    [VariableDef("LineSeparatorControlsList", VariableVisibilityType.Public, "LineSeparatorControlsList", addCodeIfExists = true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType.Private, "LineSeparatorControlsListItem", addCodeIfExists = true)]

    [VariableDef("ContextualHelpControlsList", VariableVisibilityType.Public, "ControlsList", addCodeIfExists = true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType.Private, "ControlsListItem", addCodeIfExists = true)]

    [VariableDef("ModalEventProgramName", VariableVisibilityType.Private, "ModalEventProgramName", addCodeIfExists = true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType.Private, "ModalEventReturnValues", addCodeIfExists = true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType.Private, "ModalWindowOrigin", addCodeIfExists = true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType.Private, "PopOverControls", addCodeIfExists = true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType.Private, "PopOverControlsItem", addCodeIfExists = true)]

    [VariableDef("Session")]
    [VariableDef("ColumnTitle", VariableVisibilityType.Private, "ColumnTitle", addCodeIfExists = true)]
    [VariableDef("HttpRequest", VariableVisibilityType.Private, "HttpRequest")]
    [VariableDef("Guid")]
    [VariableDef("AttributeName", VariableVisibilityType.Private, "AttributeName", addCodeIfExists = true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType.Private, "WizardMainSDT", addCodeIfExists = true)]
    [VariableDef("WizardData", VariableVisibilityType.Private, "WizardData", addCodeIfExists = true)]
    [VariableDef("Window", VariableVisibilityType.Private, "Window")]
    [VariableDef("Message", VariableVisibilityType.Private, "Message")]
    [VariableDef("TrnContext", VariableVisibilityType.Private, "TrnContext")]
    [VariableDef("TrnContextAtt", VariableVisibilityType.Private, "TrnContextAtt")]
    [VariableDef("ServerDateVariable", VariableVisibilityType.Private, "ServerDateVariable", addCodeIfExists = true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType.Private, "ServerNowVariable", addCodeIfExists = true)]
    [VariableDef("OutFile")]

    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType.Private, "SELDAZOFilterValuesSDT_{InternalName}", addCodeIfExists = true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType.Private, "MultipleFilterItem_{InternalName}", addCodeIfExists = true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType.Private, "SELDAZOFilterValuesSDTItem_{InternalName}", addCodeIfExists = true)]

	[MethodDef("TransactionConfirmedGlobalEvent", MethodType.Global, MethodVisibilityType.Utility, "GlobalEvents.K2BT_ModalConfirmed", addCodeIfExists = true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType.Global, MethodVisibilityType.Utility, "GlobalEvents.K2BT_ModalCancelled", addCodeIfExists = true)]
	[MethodDef("ModalWindowCloseEvent", MethodType.Global, MethodVisibilityType.Utility, "K2BT_ModalWindow.OnClose", addCodeIfExists = true)]


    [MethodDef("Start", MethodType.Global, MethodVisibilityType.Utility, "Start")]
    [MethodDef("Refresh", MethodType.Global, MethodVisibilityType.Utility, "Refresh")]
	[ControlDef("LineSeparatorUserControl", ControlType.Normal, ControlVisibilityType.Private, "LineSeparatorUserControl", addCodeIfExists = true)]
    [ControlDef("ContextHelpUserControl", ControlType.Normal, ControlVisibilityType.Private, "ContextHelpUserControl", addCodeIfExists = true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType.Normal, ControlVisibilityType.Private, "Table_LineSeparator_ContextHelp_Container", addCodeIfExists = true)]

    [MethodDef("PopOverClearComponent", MethodType.Global, MethodVisibilityType.Utility, "PopOver_UC.ClearComponent", addCodeIfExists = true)]
    [MethodDef("PopOverActivateComponent", MethodType.Global, MethodVisibilityType.Utility, "PopOver_UC.ActivateComponent", addCodeIfExists = true)]
    [MethodDef("ConfirmYes", MethodType.Global, MethodVisibilityType.Private, "'ConfirmYes'", addCodeIfExists = true)]
    [MethodDef("ConfirmNo", MethodType.Global, MethodVisibilityType.Private, "'ConfirmNo'", addCodeIfExists = true)]
	[MethodDef("GlobalWizardConfirm", MethodType.Global, MethodVisibilityType.Private, "GlobalEvents.SELDAZO_WizardConfirm", addCodeIfExists = true)]
	[MethodDef("UserWizardConfirm", MethodType.UserDefined, MethodVisibilityType.UserDefined, "'U_WizardConfirm'", addCodeIfExists = true)]
    [MethodDef("StartPage", MethodType.UserDefined, MethodVisibilityType.UserDefined, "'U_StartPage'")]
    [MethodDef("OpenPage", MethodType.UserDefined, MethodVisibilityType.UserDefined, "'U_OpenPage'")]
    [MethodDef("RefreshPage", MethodType.UserDefined, MethodVisibilityType.UserDefined, "'U_RefreshPage'")]


    [ControlDef("ModalWindow", ControlType.Normal, ControlVisibilityType.Private, "K2BT_ModalWindow", addCodeIfExists = true)]
    [ControlDef("ModalWebComponent", ControlType.Normal, ControlVisibilityType.Private, "K2BT_ModalWindowComponent", addCodeIfExists = true)]
    [ControlDef("ConditionalConfirmDialog", ControlType.Normal, ControlVisibilityType.Private, "K2BT_ConfirmDialog", addCodeIfExists = true)]

    [ControlDef("PopOverUserControlName", ControlType.Normal, ControlVisibilityType.Private, "PopOver_UC", addCodeIfExists = true)]
    [ControlDef("PopOverWebComponent", ControlType.Normal, ControlVisibilityType.Private, "PopOver_WC", addCodeIfExists = true)]
    [ControlDef("PopOverSection", ControlType.Normal, ControlVisibilityType.Private, "PopOver_Section", addCodeIfExists = true)]

    [MethodDef("ConfirmDialogOK", MethodType.Global, MethodVisibilityType.Private, "K2BT_ConfirmDialog.OnOKClicked", addCodeIfExists = true)]
    [MethodDef("ConfirmDialogCancel", MethodType.Global, MethodVisibilityType.Private, "K2BT_ConfirmDialog.OnCancelClicked", addCodeIfExists = true)]

    public
	partial
	class WebFormNode : BaseDesignerRootNode
        , IVariablesGenerator
        , IMethodsGenerator
        , IWebFormGenerator
        , IRulesGenerator
        , IVariablesDefinitionGenerator
        , IGetCommands
        , INodeGetDefaultValue
	    , IAbstractWebFormGenerator
	    , ISelectWebFormGenerator
	    , INodeIsVisibleProperty
        , ILanviRaPreview
        , IHTMLFormProcessor
        , IDynamicVariablesGenerator
        , IPopOverGenerator
        , IForm
	{
		// Mutates the given document in place and returns nothing. Each pass removes or unwraps at
		// most one table and then starts over. Every change takes at least one table element out
		// of the tree, so the loop ends once a pass finds nothing left to simplify.
		private void CleanupRedundantTables(XmlDocument xmlDocumentWebForm)
		{
			// Takes one array snapshot of the protected names so each pass checks against the same
			// list; this throws if NonDeletableTables was never assigned.
			string[] nonDeletableTables = this.GetNonDeletableTables();

			bool hasEmptyTables;

		    // Scanning starts again after every change rather than going on with the old node
		    // list. That way iteration never continues over a list taken before the tree changed,
		    // and a parent that only became empty or single-child after its child was removed gets
		    // checked on the next pass.
		    do
		    {
		        // Reset at the top of every pass; only a removal or unwrap sets it again, and a
		        // pass with no change ends the loop.
		        hasEmptyTables = false;
		        // Only tables whose direct parent is not an item, group, grid or layout element
		        // are candidates, so tables placed directly under those four element kinds are
		        // never touched here.
		        foreach (XmlNode table in xmlDocumentWebForm.SelectNodes(@"//*[not(self::item) and not(self::group) and not(self::grid) and not(self::layout)]/table"))
		        {
		            // A table whose controlName appears in the protected list is kept whatever it
		            // contains.
		            if (table.Attributes["controlName"] != null &&
		                nonDeletableTables.Contains(table.Attributes["controlName"].Value))
		            {
		                continue;
		            }

		            // Any class attribute, even an empty one, marks the table as styled, so it is
		            // kept.
		            if (table.Attributes["class"] != null)
		            {
		                continue;
		            }

		            // A responsiveSizes value of exactly "[]" counts as no sizing, so such a table
		            // can still be pruned; a missing attribute is treated the same way.
		            if (table.Attributes["responsiveSizes"] != null &&
		                table.Attributes["responsiveSizes"].Value != "[]")
		            {
		                continue;
		            }

		            // Tables that fill a named container slot are kept, since removing them would
		            // leave that slot without content.
		            if (table.Attributes["containerSlotName"] != null)
		            {
		                continue;
		            }

		            // The relative XPath is evaluated from this table, so only elements within it
		            // are counted; that count decides between removal, unwrapping and keeping.
		            XmlNodeList containedElements = table.SelectNodes(NON_TABLE_XPATH_EXPRESSION);

		            // No matched content means the table contributes nothing to the layout, so it
		            // is dropped outright together with anything else it still holds.
		            if (containedElements.Count == 0 &&
		                !nonDeletableTables.Any(tableName => table.Name == tableName))
		            {
		                hasEmptyTables = true;
		                table.ParentNode.RemoveChild(table);
		                // Stops the foreach right after the tree changes; the outer do-while then
		                // starts a fresh scan.
		                break;
		            }

		            // With exactly one matched element the wrapper table is redundant. For
		            // example, a bare table holding a single textblock is replaced in its parent
		            // by that textblock. Two or more matched elements leave the table untouched.
		            if (containedElements.Count == 1)
		            {
		                bool hasNonDeletableTables = nonDeletableTables.Any(tableName => table.Name == tableName);
		                // A classed table anywhere inside blocks unwrapping, because the
		                // replacement would keep only the one matched element and drop any other
		                // content in the table.
		                bool hasNestedContainers = table.SelectNodes(".//table[@class]").Count > 0;

		                if (!hasNonDeletableTables && !hasNestedContainers)
		                {
		                    hasEmptyTables = true;
		                    // ReplaceChild detaches the contained element from its old position
		                    // inside the table and puts it where the table was; the table and
		                    // whatever else it held leave the document.
		                    table.ParentNode.ReplaceChild(containedElements[0], table);
		                    break;
		                }
		            }
		        }
		    } while (hasEmptyTables);
		}

	    // Holds controlName values of tables that cleanup must keep. It must be set to a non-null
	    // list before CleanupRedundantTables is called.
	    public List<string> NonDeletableTables { get; set; }

	    // Returns a new array, so later edits to the list do not affect a cleanup that has already
	    // taken its snapshot.
	    private string[] GetNonDeletableTables()
	    {
	        return NonDeletableTables.ToArray();
	    }

        // When Title is null or empty the layout is left as is. Otherwise the first textblock
        // whose controlName is "Title" gets its caption attribute overwritten with Title, and the
        // method throws if no such textblock exists.
        private void UpdateTitleAbstractForm(XmlDocument xmlDocument)
        {
            if (!String.IsNullOrEmpty(Title))
            {
                // The expression is compiled here, but only its string form is passed to
                // SelectSingleNode.
                XPathExpression xpathTitleLabel = XPathExpression.Compile("//textblock[@controlName=\"Title\"]");
                XmlNode titleLabelNode = xmlDocument.SelectSingleNode(xpathTitleLabel.Expression);
                if (titleLabelNode == null)
                {
                    throw new WebPanelDesignerException("A valid Title label control wasn't found in WebForm Layout.");
                }
                // Only the caption attribute's value is replaced; the textblock keeps its other
                // attributes and its position.
                titleLabelNode.Attributes["caption"].Value = this.Title;
            }
            return;
        }

        // Only checks the layout and never modifies it. When NeedErrorView is set, the form must
        // contain an errorviewer element with controlName "SELDAZOErrorViewer". When
        // NeedErrorView is false, the check is skipped entirely.
        private void UpdateErrorViewerAbstractForm(XmlDocument xmlDocument)
        {
            if (NeedErrorView)
            {
                XPathExpression xpathErrorViewer = XPathExpression.Compile(@"//errorviewer[@controlName=""SELDAZOErrorViewer""]");
                // Any count of one or more passes, so duplicate error viewers are accepted and
                // none of them is changed.
                if (xmlDocument.SelectNodes(xpathErrorViewer.Expression).Count == 0)
                {
                    throw new WebPanelDesignerException("Error Viewer control wasn't found in WebForm Layout.");
                }
            }
        }
    }
}
