/*
 * Declares the controls, methods and variables of a web form node through attributes, and builds
 * and tidies the XML of its form. AddHTMLFormSection wraps a caller's XML fragment in a numbered
 * html Form element and keeps the text in htmlFormSections, giving back the new id. The cleanup
 * methods work in place on the form's XmlDocument. They drop empty cells, then rows left with only
 * structural elements, then tables with zero or one non-table subnode, and they keep tables whose
 * class or control name is listed by GetNonDeletableTables. CleanupRedundantTables changes at most
 * one table per pass and repeats its scan until a pass changes nothing.
 */
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Helpers;
using Jalnora.Common.Packages.GXClassFileIntegration;
using Jalnora.Common.Properties;
using Jalnora.Common.UI;
using Jalnora.Common.Entity;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Entities;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Resource;
using Jalnora.Common.Controls;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Interop.Resource;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using SELDAZOWebPanelBuilderGen = Jalnora.SELDAZO.WebPanelBuilderGen.WebPanelBuilder;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using System.Linq;
using System.Xml;
using System.Xml.XPath;
using LanviRa.Resources;
using IconForm = LanviRa.Resources.Icons;
using MethodDefAttribute = Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute;
using MethodVisibilityType_Enum = Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum;
using MethodType_Enum = Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum;
using Jalnora.SELDAZO.ObjectDesigner.GeneratorHelpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using System.Diagnostics.CodeAnalysis;
using Jalnora.Architecture.Common.Objects;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Controls
    [ControlDef("PopOverSection", ControlType_Enum.TextControl, ControlVisibilityType_Enum.NotVisible, "PopOver_Section", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.TextControl, ControlVisibilityType_Enum.NotVisible, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.TextControl, ControlVisibilityType_Enum.NotVisible, "PopOver_WC", true)]
    [ControlDef("ModalWindow", ControlType_Enum.TextControl, ControlVisibilityType_Enum.NotVisible, "K2BT_ModalWindow", true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.TextControl, ControlVisibilityType_Enum.NotVisible, "K2BT_ModalWindowComponent", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.TextControl, ControlVisibilityType_Enum.NotVisible, "PopOver_UC", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.TextControl, ControlVisibilityType_Enum.NotVisible, "ContextHelpUserControl", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.TextControl, ControlVisibilityType_Enum.NotVisible, "K2BT_ConfirmDialog", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.TextControl, ControlVisibilityType_Enum.NotVisible, "LineSeparatorUserControl", true)]

    // Methods
    [MethodDef("OpenPage", MethodType_Enum.Internal, MethodVisibilityType_Enum.Parsed, "'U_OpenPage'", false)]
    [MethodDef("StartPage", MethodType_Enum.Internal, MethodVisibilityType_Enum.Parsed, "'U_StartPage'", false)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Internal, MethodVisibilityType_Enum.Parsed, "'U_WizardConfirm'", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Global, MethodVisibilityType_Enum.ParsedWithVariable, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("RefreshPage", MethodType_Enum.Internal, MethodVisibilityType_Enum.Parsed, "'U_RefreshPage'", false)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Global, MethodVisibilityType_Enum.CallParsed, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Global, MethodVisibilityType_Enum.CallParsed, "PopOver_UC.ClearComponent", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Global, MethodVisibilityType_Enum.CallParsed, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Global, MethodVisibilityType_Enum.CallParsed, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Global, MethodVisibilityType_Enum.CallParsed, "K2BT_ModalWindow.OnClose", true)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.Global, MethodVisibilityType_Enum.ParsedWithVariable, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Global, MethodVisibilityType_Enum.ParsedWithVariable, "'ConfirmNo'", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Global, MethodVisibilityType_Enum.ParsedWithVariable, "'ConfirmYes'", true)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.Global, MethodVisibilityType_Enum.ParsedWithVariable, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDef("Refresh", MethodType_Enum.Global, MethodVisibilityType_Enum.CallParsed, "Refresh", false)]
    [MethodDef("Start", MethodType_Enum.Global, MethodVisibilityType_Enum.CallParsed, "Start", false)]


    // Window Variables
    [VariableDef("Window", VariableVisibilityType_Enum.ExternalClassK2BP, "Window", false)]

    // Variables
    [VariableDef("ActivityList", VariableVisibilityType_Enum.ExtendedTypeGenerated, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.ExtendedTypeGenerated, "ActivityListItem", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.ExternalClassK2BP, "ColumnTitle", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.ExternalClassK2BP, "ConfirmationRequired", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.ExtendedTypeGenerated, "ConfirmationSubId", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.ExternalClassK2BP, "ConfirmMessage", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.ExtendedTypeGenerated, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.ExternalClassK2BP, "ControlsListItem", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.ExternalClassK2BP, "CurrentColumn", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.ExternalClassK2BP, "FoundColumn", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.ExternalClassK2BP, "AttributeName", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.ExternalClassK2BP, "GridColumn", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.ExternalClassK2BP, "GridColumns", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.ExternalClassK2BP, "GridConfiguration", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.ExtendedTypeGenerated, "GridState", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.ExternalClassK2BP, "GridStateFilterValue", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.ExternalClassK2BP, "GridStateKey", true)]
    [VariableDef("Guid")]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.ExternalClassK2BP, "HttpRequest", false)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.ExtendedTypeGenerated, "InCollection", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.ExternalClassK2BP, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.ExternalClassK2BP, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.ExtendedTypeGenerated, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.ExternalClassK2BP, "LineSeparatorControlsListItem", true)]
    [VariableDef("Message", VariableVisibilityType_Enum.ExternalClassK2BP, "Message", false)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.ExternalClassK2BP, "ModalEventProgramName", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.ExternalClassK2BP, "ModalEventReturnValues", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.ExternalClassK2BP, "ModalWindowOrigin", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.ExternalClassK2BP, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.ExtendedTypeGenerated, "MultiRowCurrentIndex", true)]
    [VariableDef("OutFile")]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.ExternalClassK2BP, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.ExternalClassK2BP, "PopOverControlsItem", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.ExternalClassK2BP, "PopOverSelectedUrl", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.ExternalClassK2BP, "SavedGridView", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.ExternalClassK2BP, "GridColumnSelectedByDefault", true)]
    [VariableDef("Session")]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.ExternalClassK2BP, "ServerDateVariable", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.ExternalClassK2BP, "ServerNowVariable", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.ExternalClassK2BP, "WizardStepCompleted", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.ExternalClassK2BP, "TrnContext", false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.ExternalClassK2BP, "TrnContextAtt", false)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.ExternalClassK2BP, "WizardData", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.ExternalClassK2BP, "WizardItemInCollection", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.ExternalClassK2BP, "WizardItemIndex", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.ExternalClassK2BP, "WizardMainSDT", true)]

    [NodeDefinition("WebForm", false, @"LanviRa.Resources.Icons, WebPanel", typeof(IconForm), InternalNameVisible = false, CaptionProperties = "Title")]
    public partial class WebFormNode : BaseDesignerRootNode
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
        // Appends innerXml as it is, without escaping, so the caller must pass a well-formed
        // fragment or the stored section will not parse. For example, with m_maxFormId at 3, the
        // call returns 4 and stores <Form id="4" type="html">…</Form>.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int AddHTMLFormSection(string innerXml)
        {
            int formId;
            StringBuilder formXmlPartSB = new StringBuilder();

            // Pre-increment stores the id just handed out back into m_maxFormId, so successive
            // calls give distinct, rising ids, each one above the previous maximum.
            formId = ++m_maxFormId;

            formXmlPartSB.Append($"<Form id=\"{formId}\" type=\"html\">");
            formXmlPartSB.Append(innerXml);
            formXmlPartSB.Append("</Form>");

            // Only the serialized string is kept, and the returned id is the caller's only link to
            // the stored section.
            htmlFormSections.Add(formXmlPartSB.ToString());

            return formId;
        }

        /// <summary>
        /// Removes the cells of the form that are empty.
        /// </summary>
        /// <param name="xmlDocumentWebForm"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CleanupDisposableCells(XmlDocument xmlDocumentWebForm)
        {
            // Delete cells if they are empty
            RemoveXmlNodesIfEmpty(XPathExpression.Compile("//cell"), xmlDocumentWebForm);
        }

        /// <summary>
        /// Deletes rows if they contain no cells or only containers containing no cells.
        /// </summary>
        /// <param name="xmlDocumentWebForm">The XML document.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CleanupEmptyRows(XmlDocument xmlDocumentWebForm)
        {
            // Delete rows if they're emptied by deleting the excess cells
            List<XmlNode> deletableRows = new List<XmlNode>();
            // Read once per call, because this method only removes rows and does not change which
            // table classes are protected.
            string[] nonDeletableTables = GetNonDeletableTables();
            // Matching rows are gathered first and removed after the loop, so the document does
            // not change while the XPath result is being enumerated.
            foreach (XmlNode row in xmlDocumentWebForm.SelectNodes("//row"))
            {
                // If row doesn't contain any cells or containers with cells inside, remove it
                if (row.SelectNodes(".//*[not(self::row or self::cell or self::table or self::section or self::item)]").Count != 0)
                    continue;

                // Reached only when every descendant of the row is a row, cell, table, section or
                // item element, so any other element, such as a control, keeps the row. The table
                // list covers tables nested at any depth, not just direct children.
                List<XmlNode> nestedTableList = new List<XmlNode>(row.SelectNodes(".//table").OfType<XmlNode>());
                // A row is deletable when it holds no nested tables, or only tables whose class
                // does not mark them as non-deletable. With no tables at all the row holds just structural
                // elements, so the layout loses nothing.
                if (nestedTableList.Count == 0 || nestedTableList.All(currTable => !nonDeletableTables.Any(currTable.HasClass)))
                {
                    // A row with no parent cannot be taken out through RemoveChild, so it is left
                    // in place.
                    if (row.ParentNode == null)
                        continue;

                    // Nested rows can both qualify. When the outer row is removed first, the inner
                    // row stays attached to the detached outer row, so its own RemoveChild call
                    // still has a valid parent.
                    deletableRows.Add(row);
                }
            }
            // Removal runs in document order, which puts outer rows before the rows nested inside
            // them.
            deletableRows.ForEach(deletableRow => deletableRow.ParentNode.RemoveChild(deletableRow));
        }


        /// <summary>
        /// Removes redundant tables from the form.
        /// </summary>
        /// <param name="xmlDocumentWebForm"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CleanupRedundantTables(XmlDocument xmlDocumentWebForm)
        {
            // Set when a pass removes or collapses a table, and that forces another full scan.
            bool removed;
            // Each pass changes at most one table and then breaks out, because editing the
            // document makes the current node list stale. Collapsing a table can leave its parent
            // table with zero or one subnode, so the scan repeats until a pass finds nothing to
            // change.
            do
            {
                removed = false;
                // Recomputed on every pass, although its inputs here do not depend on the
                // document.
                string[] nonDeletableTables = GetNonDeletableTables();
                // Only tables whose direct parent is not an item, group, grid or layout element
                // are considered, so tables directly inside those elements are never removed or
                // collapsed.
                foreach (XmlNode table in xmlDocumentWebForm.SelectNodes("//*[not(self::item) and not(self::group) and not(self::grid) and not(self::layout)]/table"))
                {
                    // Counted before the protection checks, and used only once a table has passed
                    // all of them.
                    XmlNodeList subNodes = table.SelectNodes(NON_TABLE_XPATH_EXPRESSION);

                    // Specific tables are supposed to have at least one child, like 1x1 tables with a title for grids.
                    if (nonDeletableTables.Any(currTableName => table.HasClass(currTableName)))
                        continue;

                    // Inner containing tables for some controls should stay (Ex: Image Viewer)
                    if (nonDeletableTables.Contains(table.GetAttribute("controlName")))
                        continue;

                    // Any table that carries a class attribute is kept, whatever its value, in
                    // addition to the class-name check above.
                    if (table.GetAttributeValue("class") != null)
                        continue;

                    // don't delete tables that are inside static containers
                    if (table.GetAttributeValue("containerSlotName") != null)
                        continue;

                    // don't delete tables that have responsive width groups
                    if (table.GetAttributeValue("responsiveSizes") != null && table.GetAttributeValue("responsiveSizes") != "[]")
                        continue;

                    // A table with no matching subnodes holds nothing worth keeping, so it is
                    // detached outright.
                    if (subNodes.Count == 0)
                    {
                        // Remove empty tables
                        table.ParentNode.RemoveChild(table);
                        // Marks the change, so the do-while runs another pass over a freshly
                        // selected node list.
                        removed = true;
                        // Leaves the pass at once, since the node list no longer reflects the
                        // document.
                        break;
                    }
                    else if (subNodes.Count == 1)
                    {
                        // Exactly one subnode matched NON_TABLE_XPATH_EXPRESSION, and it is handed
                        // to AddSubNode together with the table and the table's parent.
                        XmlNode subNode = subNodes[0];
                        // Remove tables containing a single subnode
                        AddSubNode(table.ParentNode, subNode, table);
                        // The AddSubNode call counts as a change, so the pass restarts and the
                        // parent chain is checked again for tables that are now redundant.
                        removed = true;
                        break;
                    }
                }
            }
            while (removed);
        }
    }
}
