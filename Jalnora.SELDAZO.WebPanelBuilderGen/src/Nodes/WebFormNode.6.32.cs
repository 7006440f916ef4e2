/*
 * Tidies the XML of a generated web form and fills in its title, as part of the WebForm designer
 * node. Both cleanup passes work on the same XmlDocument and share one survival rule: a table
 * whose controlName is listed in NonDeletableTables is kept, and that list is re-read through
 * GetNonDeletableTables on every call or pass. CleanupEmptyRows deletes rows that hold nothing but
 * layout elements and bare tables. CleanupRedundantTables keeps deleting empty unstyled tables, or
 * pulling a single matched node out in front of its table, until a whole pass changes nothing.
 * UpdateTitleAbstractForm writes Title into the caption of the textblock named Title and throws
 * WebPanelDesignerException when that textblock is missing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Entities;
using Artech.Common.Attributes;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Core.Code;
using Jalnora.SELDAZO.Common.Compression;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.JavaScriptProvider.Util;
using Jalnora.SELDAZO.ObjectDataProvider.Extensibility;
using Jalnora.SELDAZO.ObjectDataProvider.OData;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Interaction;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Patterns;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Patterns;
using Jalnora.SELDAZO.SmartDevices.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Design;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.FormLayout;
using Jalnora.SELDAZO.WebPanelBuilderGen.GridActions;
using Jalnora.SELDAZO.WebPanelBuilderGen.GridColumns;
using Jalnora.SELDAZO.WebPanelBuilderGen.GridPropertiesDefaults;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Navigation;
using Jalnora.SELDAZO.WebPanelBuilderGen.NodesUserControl;
using Jalnora.SELDAZO.WebPanelBuilderGen.Personalization;
using Jalnora.SELDAZO.WebPanelBuilderGen.Strings;
using Jalnora.SELDAZO.WebPanelBuilderGen.TemplateModel;
using Jalnora.SELDAZO.WebPanelBuilderGen.UDM.Exceptions;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Handlers;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Interop;
using Artech.Udm.Framework.Descriptors;
using System.Windows.Forms;
using Jalnora.SELDAZO.WebPanelBuilderGen.Pipeline;
using System.Runtime.CompilerServices;
using Jalnora.SELDAZO.Common.ODataData;
using Jalnora.SELDAZO.WebPanelBuilderGen.NodesUserControl.Filters;
using Jalnora.SELDAZO.WebPanelBuilderGen.Patterns.Grid;
using Jalnora.SELDAZO.WebPanelBuilderGen.ObjectDesigner;
using Artech.Common.Util;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Architecture.UI.Framework.Explorer.NavigationSearch;
using System.Xml.XPath;
using Jalnora.SELDAZO.ObjectDesigner.KBManagement.Interop;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.Common.EventBus;
using Artech.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Registers the class as the "WebForm" designer node, captioned by its Title property. The
    // ControlDef, MethodDef and VariableDef attributes declare the controls, events and variables
    // that are generated with the form; where a mappingName is given, it is the name used instead
    // of the declared one.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false,
                        CaptionProperties = "Title")]
    [ControlDef("PopOverUserControlName", ControlType_Enum.SingleInstance, ControlVisibilityType_Enum.Always, "PopOver_UC")]
    [ControlDef("ButtonConfirmYes", ControlType_Enum.SingleInstance, ControlVisibilityType_Enum.Always, "I_ButtonConfirmYes")]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.SingleInstance, ControlVisibilityType_Enum.Always, "I_ButtonConfirmNo")]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.SingleInstance, ControlVisibilityType_Enum.Always, "LineSeparatorUserControl")]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.SingleInstance, ControlVisibilityType_Enum.Always, "ContextHelpUserControl")]
    [ControlDef("Section_CondConf_Dialog", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.SingleInstance, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Always, "Section_CondConf_Dialog")]
    [ControlDef("PopOverWebComponent", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.SingleInstance, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Always, "PopOver_WC")]
    [ControlDef("PopOverSection", ControlType_Enum.SingleInstance, ControlVisibilityType_Enum.Always, "PopOver_Section")]
    [ControlDef("Section_CondConf_DialogInner", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.SingleInstance, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Always, "Section_CondConf_Dialog_Inner")]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.SingleInstance, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Always, "Table_LineSeparator_ContextHelp_Container")]
    [ControlDef("Confirm_Hidden_ActionsTable", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.SingleInstance, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Always, "Confirm_Hidden_ActionsTable")]
	[ControlDef("TableConditionalConfirm", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.SingleInstance, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Always, "TableConditionalConfirm")]
    #region Methods

    [MethodDef("RefreshPage", MethodType_Enum.I, MethodVisibilityType_Enum.D, "'U_RefreshPage'", false)]
    [MethodDef("OpenPage", MethodType_Enum.I, MethodVisibilityType_Enum.D, "'U_OpenPage'", false)]
    [MethodDef("StartPage", MethodType_Enum.I, MethodVisibilityType_Enum.D, "'U_StartPage'", false)]
    // Wizard
    [MethodDef("ConfirmNo", MethodType_Enum.S, MethodVisibilityType_Enum.I, "'ConfirmNo'", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.S, MethodVisibilityType_Enum.I, "'ConfirmYes'", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.S, MethodVisibilityType_Enum.P, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.S, MethodVisibilityType_Enum.P, "PopOver_UC.ClearComponent", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.I, MethodVisibilityType_Enum.D, "'U_WizardConfirm'", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.S, MethodVisibilityType_Enum.I, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    #endregion

    #region Variables
    [VariableDef("Message", VariableVisibilityType_Enum.P, IsGenerated = false)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.I)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.P, IsGenerated = false)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.P, IsGenerated = false)]
    [VariableDef("Window", VariableVisibilityType_Enum.P, IsGenerated = false)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.I)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.P)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.P)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.P)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.P)]
    [VariableDef("GridState", VariableVisibilityType_Enum.I)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.I)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.I)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.P)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.P)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.I)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.P)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.P, IsGenerated = false)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.I)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.I, mappingName: "ControlsList")]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.P, mappingName: "ControlsListItem")]
    [VariableDef("WizardData", VariableVisibilityType_Enum.P)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.P)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.P, mappingName: "GridColumnSelectedByDefault")]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.P)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.P)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.P)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.P)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.P, mappingName: "MultipleFilterItem_{InternalName}")]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.P, mappingName: "SELDAZOFilterValuesSDT_{InternalName}")]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.P, mappingName: "SELDAZOFilterValuesSDTItem_{InternalName}")]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.P)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.P, mappingName: "WizardStepCompleted")]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.P)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.P)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.P)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.P)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.P, mappingName: "PopOverControls")]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.P, mappingName: "PopOverControlsItem")]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.P)]
    #endregion

    [MethodDef("Start", MethodType_Enum.S, MethodVisibilityType_Enum.P, "Start", false)]
    [MethodDef("Refresh", MethodType_Enum.S, MethodVisibilityType_Enum.P, "Refresh", false)]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator,
                               IRulesGenerator, IGetCommands, INodeGetDefaultValue,
                               IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        // Holds the controlName values of tables that both cleanup passes must keep, even when
        // those tables look empty or redundant.
        public List<string> NonDeletableTables
        {

            get { return _ndt; }

            // Stores the given list itself, so later changes to it are seen by the next
            // GetNonDeletableTables call.
            set { _ndt = value; }
        }

        #region CleanUps
        /// <summary>
        /// Remueve las filas vacias y solo con propiedades por default
        /// </summary>
        private void CleanupEmptyRows(XmlDocument xmlDocumentWebForm)
        {

            // Rows are only gathered here and removed after the scan, so the document is not
            // changed while its row list is being enumerated.
            List<XmlNode> deletableRows = new List<XmlNode>();
            var nonDeletableTables = GetNonDeletableTables();

            var xpathExpression = "//row";
            // "//row" matches rows at any depth, so an outer row and a row nested in it can both
            // be collected.
            foreach (XmlNode row in xmlDocumentWebForm.SelectNodes(xpathExpression))
            {
                // Any descendant that is not a row, cell, table, section or item counts as
                // content, and one such node keeps the row. For example, row > cell > table > cell
                // > textblock matches the textblock, so the row stays.
                string xExpression = ".//*[not(self::row or self::cell or self::table or self::section or self::item)]";
                XmlNodeList nl = row.SelectNodes(xExpression);
                if (nl.Count != 0)
                    continue;
                
                var rowTables = new List<XmlNode>(row.SelectNodes(".//table").OfType<XmlNode>());
                // A row that holds tables is deletable only if every table has at most two
                // attributes and none is protected by name. A table with controlName="X" and one
                // other attribute is removable unless X is listed; a third attribute such as class
                // keeps the row. A row with no tables passes this check.
                if (rowTables != null && rowTables.Count() != 0
                    && !rowTables.All(table => table.Attributes.Count <= 2 && !nonDeletableTables.Contains(table.Attributes["controlName"]?.Value)))
                    continue;
                // A row with no parent cannot be removed through ParentNode, so it is skipped.
                if (row.ParentNode == null)
                    continue;
                deletableRows.Add(row);
            }
            // Runs in document order, so an outer row is detached first and a listed inner row is
            // then removed from its detached parent without error.
            deletableRows.ForEach(deletableRow => deletableRow.ParentNode.RemoveChild(deletableRow));
        }

        /// <summary>
        /// Remueve las tablas vacías y solo con propiedades por default
        /// </summary>
        private void CleanupRedundantTables(XmlDocument xmlDocumentWebForm)
        {
            // Set whenever a pass changes the tree; the loop repeats until one full pass makes no
            // change.
            bool cleanup;
            do
            {
                cleanup = false;
                // Re-read on every pass, so each pass sees the current protected list.
                var NON_DELETABLE_TABLES = GetNonDeletableTables();

                // Only tables whose parent is not an item, group, grid or layout are candidates.
                // Tables directly inside those elements are never touched.
                var xpathExpression = "//*[not(self::item) and not(self::group) and not(self::grid) and not(self::layout)]/table";
                var tables = xmlDocumentWebForm.SelectNodes(xpathExpression);
                foreach (XmlNode table in tables)
                {
                    // A table protected by its own controlName is kept.
                    if (table.Attributes["controlName"] != null && NON_DELETABLE_TABLES.Contains(table.Attributes["controlName"].Value))
                        continue;
                    // Any class attribute, whatever its value, keeps the table.
                    if (table.Attributes["class"] != null)
                        continue;
                    if (table.Attributes["responsiveSizes"] != null)
                    {
                        // A table with responsiveSizes is treated as default only when the value
                        // is exactly "[]". Any other text, even "[ ]", keeps the table.
                        if (!("[]".Equals(table.Attributes["responsiveSizes"].Value)))
                            continue;
                    }

                    // The number of matches decides the outcome: 0 removes the table, 1 moves the
                    // match out, and 2 or more leave the table as it is.
                    XmlNodeList nl = table.SelectNodes(NON_TABLE_XPATH_EXPRESSION);

                    // Also looks for protected controlName values at any depth below the table, so
                    // a table that wraps a protected control survives even when it is otherwise
                    // empty.
                    if (nl.Count == 0 && !NON_DELETABLE_TABLES.Any(t => table.SelectSingleNode(".//*[@controlName='" + t + "']") != null))
                    {
                        table.ParentNode.RemoveChild(table);
                        cleanup = true;
                        // Removing the table makes the current node list stale, so the pass stops
                        // here and the do-while starts over with a fresh query.
                        break;
                    }

                    if (nl.Count == 1 && !NON_DELETABLE_TABLES.Any(t => table.SelectSingleNode(".//*[@controlName='" + t + "']") != null))
                    {
                        var temp = nl[0];
                        // XmlNode.InsertBefore first removes a node that is already in the tree,
                        // so the single match moves out to sit just before its table. The table
                        // stays in place and is looked at again on the next pass.
                        table.ParentNode.InsertBefore(temp, table);
                        cleanup = true;
                        // Same restart as in the removal case, because the tree has just changed.
                        break;
                    }
                }
            } while (cleanup);

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string[] GetNonDeletableTables()
        {
            // Returns a copy, so each cleanup pass works on a snapshot of the list. If
            // NonDeletableTables is null, ToArray throws ArgumentNullException, so the list must
            // be set before either cleanup runs.
            return this.NonDeletableTables.ToArray();
        }
        #endregion

        #region Methods
        // Writes the node's Title into the page title textblock of an abstract form. The textblock
        // and its caption attribute must already exist in the document.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateTitleAbstractForm(XmlDocument xmlDocument)
        {
            //Para los formularios abstractos agregamos el titulo en la pagina
            XPathExpression xPathExpressionTitle = XPathExpression.Compile("//textblock[@controlName=\"Title\"]");
            // Only the compiled expression's text is used here. SelectSingleNode returns the first
            // Title textblock in document order, so any others are left unchanged.
            XmlNode titleNode = xmlDocument.SelectSingleNode(xPathExpressionTitle.Expression);
            if (titleNode == null)
                throw new WebPanelDesignerException(Messages.TitleNodeNotFound);
            // The caption is set to Title first. When Title.IsNotEmpty() returns false, the next
            // line overwrites the caption with an empty string, so the page shows no title.
            titleNode.Attributes["caption"].Value = Title;
            //Si no se muestra el titulo lo dejamos en blanco
            if (!Title.IsNotEmpty())
                titleNode.Attributes["caption"].Value = "";
        }
        #endregion


    }

}
