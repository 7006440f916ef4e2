/*
 * Simplifies the generated web form XML for a WebFormNode and fills in parts of it.
 * CleanupRedundantTables scans table elements outside item, group, grid and layout elements. It
 * removes a table with no matches for NON_TABLE_XPATH_EXPRESSION and hands a table with exactly
 * one match to ReplaceTableByChild. It spares tables listed in NonDeletableTables and tables that
 * carry responsive sizes, a slot name or a class. UpdateTitleAbstractForm writes Title into the
 * caption of the textblock named Title, and UpdateErrorViewerAbstractForm checks for the
 * K2BErrorViewer control. All three edit the XmlDocument in place, and the two update methods
 * throw WebPanelDesignerException when a control they require is missing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.XPath;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers;
using Artech.Common.Helpers.XML;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.UFlex;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.UFlex.Components;
using Jalnora.SELDAZO.WebPanelBuilderGen.SDT.Enums;
using Jalnora.SELDAZO.WebPanelBuilderGen.SDT.Groups;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebPanelDesignerHelpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebPanelDesignerHelpers.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebPanelDesignerHelpers.Tables;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebPanelDesignerHelpers.Text;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebPanelsStructure;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebPanelsStructure.Nodes;
using Artech.Udm.Comparison;
using Artech.Udm.Framework;
using Artech.Udm.Framework.GenexusHelpers;
using Artech.Udm.Framework.Interfaces.Transaction;
using NodeRegionDesigner = Jalnora.SELDAZO.WebPanelBuilderGen.WebPanelDesignerHelpers.Nodes.NodeRegionDesigner;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each MethodDef, VariableDef and ControlDef attribute pairs a key with a kind or visibility
    // and a target name. Some target names embed {InternalName}. The ActivityLogProperty,
    // ActivityLogProperties, OutFile, Guid and Session variables give only the key.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [MethodDef("StartPage", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
    [MethodDef("Start", MethodType_Enum.System, MethodVisibilityType_Enum.Private, "Start", false)]
    [MethodDef("Refresh", MethodType_Enum.System, MethodVisibilityType_Enum.Private, "Refresh", false)]
    [MethodDef("OpenPage", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]

    [MethodDef("GlobalWizardConfirm", MethodType_Enum.System, MethodVisibilityType_Enum.Protected, "GlobalEvents.K2B_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]

    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.System, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.System, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalCancelled", true)]

    [MethodDef("ConfirmYes", MethodType_Enum.System, MethodVisibilityType_Enum.Protected, "'ConfirmYes'", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.System, MethodVisibilityType_Enum.Protected, "'ConfirmNo'", true)]
    
    [VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]

    [VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]

    [VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]

    [VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]

    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Private, "ModalWindowOrigin", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Private, "ModalEventReturnValues", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Private, "ModalEventProgramName", true)]

    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]

    [VariableDef("ActivityLogProperty")]
    [VariableDef("ActivityLogProperties")]

    [VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]

    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]

    [VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDT_{InternalName}", true)]
    [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]

    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Private, "GridConfiguration", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]

    [ControlDef("ModalWindow", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "K2BT_ModalWindow", true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent", true)]

    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "K2BT_ConfirmDialog", true)]

    [ControlDef("PopOverUserControlName", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
    [ControlDef("PopOverSection", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]

    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.System, MethodVisibilityType_Enum.Private, "K2BT_ModalWindow.OnClose", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.System, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.System, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.System, MethodVisibilityType_Enum.Protected, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.System, MethodVisibilityType_Enum.Protected, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    #region Context Help

    [ControlDef("ContextHelpUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]

    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
    [VariableDef("OutFile")]
    [VariableDef("Guid")]
    [VariableDef("Session")]

    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]

    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]

    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]

    #endregion Context Help
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        #region NodesCopyPaste
        // Works on the document in passes, making at most one change per pass. Each pass runs a
        // fresh query, so every change is judged against the current shape of the tree. Example:
        // an outer table whose only match is an inner table that has no matches. Pass 1 removes
        // the inner table. If the outer table now has no matches, pass 2 removes it. Pass 3 finds
        // nothing to change, and the loop ends.
        private void CleanupRedundantTables(System.Xml.XmlDocument xmlDocumentWebForm)
        {
            bool somethingCleaned = false;

            // The list is copied into an array once, before any pass runs. Changes to
            // NonDeletableTables made during the cleanup are therefore not seen by it.
            string[] nonDeletableTables = this.GetNonDeletableTables();

            // Removing or replacing one table can leave its parent empty or with a single match.
            // Repeating the pass until nothing changes lets such parents be cleaned too.
            do
            {
                somethingCleaned = false;
                // Only table elements whose direct parent is not item, group, grid or layout are
                // candidates. Tables directly inside those containers are never touched here.
                foreach (XmlNode cell in xmlDocumentWebForm.SelectNodes("//*[not(self::item) and not(self::group) and not(self::grid) and not(self::layout)]/table"))
                {
                    // The controlName match uses the array's Contains, which is exact and case
                    // sensitive. This differs from the case-insensitive element-name checks
                    // further down.
                    if (cell.Attributes["controlName"] != null && nonDeletableTables.Contains(cell.Attributes["controlName"].Value))
                        continue;

                    // The match count decides the outcome: zero removes the table, one replaces
                    // it, and two or more leave it in place. It is computed before the skip
                    // checks, but none of those checks use it.
                    XmlNodeList trNodes = cell.SelectNodes(NON_TABLE_XPATH_EXPRESSION);

                    // A responsiveSizes attribute of exactly "[]" counts as no sizes, so such a
                    // table can still be cleaned. Any other value keeps the table.
                    if (cell.Attributes["responsiveSizes"] != null && cell.Attributes["responsiveSizes"].Value != "[]")
                        continue;

                    if (cell.Attributes["containerSlotName"] != null)
                        continue;

                    if (cell.Attributes["class"] != null)
                        continue;

                    // cell.Name is the element name, which the query above limits to table. This
                    // test therefore asks whether NonDeletableTables holds "table" in any letter
                    // case; if it does, no table is removed or replaced.
                    if (trNodes.Count == 0 && !nonDeletableTables.Any(x => cell.Name.Equals(x, StringComparison.OrdinalIgnoreCase)))
                    {
                        DomHelper.RemoveFromParent(cell.ParentNode, cell);
                        somethingCleaned = true;
                        // The node list from SelectNodes was built before this edit. Leaving the
                        // foreach and starting a new pass avoids walking a list that no longer
                        // matches the document.
                        break;
                    }
                    if (nonDeletableTables.Any(x => cell.Name.Equals(x, StringComparison.OrdinalIgnoreCase)))
                    {
                        continue;
                    }
                    // With exactly one match, the table, its parent and that single node go to
                    // ReplaceTableByChild. A new pass then follows, as after a removal.
                    if ((trNodes.Count == 1))
                    {
                        XmlNode tr = trNodes[0];
                        ReplaceTableByChild(cell.ParentNode, tr, cell);
                        somethingCleaned = true;
                        break;
                    }
                }
            }
            while (somethingCleaned);
        }
        // Must be assigned before CleanupRedundantTables runs, because GetNonDeletableTables reads
        // it without a null check. Entries are compared both to a table's controlName attribute
        // and to its element name.
        public System.Collections.Generic.List<string> NonDeletableTables { get; set; } 
        private string[] GetNonDeletableTables()
        {
            return this.NonDeletableTables.ToArray();
        }

        // The XPath is compiled so that it can be passed as an XPathExpression to
        // RuleErrorViewerControl and RuleSetTitle. The lookup here uses only its Expression text.
        private void UpdateTitleAbstractForm(XmlDocument xmlDocument)
        {
            XPathExpression xPath = XPathExpression.Compile("//textblock[@controlName=\"Title\"]");

            // An empty or null Title, or ShowTitle set to false, hands the title XPath to
            // RuleErrorViewerControl and stops there. In that case the caption is not written, and
            // a missing title control raises no error.
            if (String.IsNullOrEmpty(this.Title) || !ShowTitle)
            {
                RuleErrorViewerControl(xPath, xmlDocument);
                return;
            }

            XmlNode xmlTitleNode = xmlDocument.SelectSingleNode(xPath.Expression);

            // The throw happens only when a title is to be shown. A form without the Title
            // textblock is accepted as long as no title is requested.
            if (xmlTitleNode == null)
                throw new WebPanelDesignerException(Jalnora.SELDAZO.WebPanelBuilderGen.Resources.Web_Form_HTML_Does_Not_Contain_A_Title_Control);

            // The caption is written before RuleSetTitle runs, so that method sees the updated
            // node.
            DomHelper.SetNodeAttributeValue(xmlTitleNode.Attributes["caption"], this.Title);
            RuleSetTitle(xPath, xmlTitleNode, xmlDocument);
        }

        private void UpdateErrorViewerAbstractForm(XmlDocument xmlDocument)
        {
            // The method returns at once when NeedErrorView is true. The existence check and the
            // RuleErrorViewerControl call below run only when it is false.
            if (NeedErrorView)
                return;

            XPathExpression xPath = XPathExpression.Compile("//errorviewer[@controlName=\"K2BErrorViewer\"]");

            // Matching is by element name and by the exact controlName "K2BErrorViewer". An error
            // viewer with any other control name does not satisfy the check.
            if (xmlDocument.SelectNodes(xPath.Expression).Count == 0)
                throw new WebPanelDesignerException(Jalnora.SELDAZO.WebPanelBuilderGen.Resources.Web_Form_HTML_Does_Not_Contain_A_ErrorViewer_Control);

            RuleErrorViewerControl(xPath, xmlDocument);
        }
       #endregion

    }
}
