/*
 * Post-processes the XML document of a web form held by the WebFormNode designer node. One routine
 * repeatedly strips layout tables that hold at most one content control and carry no styling,
 * sizing or slot attributes. It skips any table whose controlName appears in the
 * NonDeletableTables list. Two other routines work on the same document: one writes the node's
 * Title into the caption of the textblock named Title, and the other only checks that an error
 * viewer named K2BErrorViewer exists when NeedErrorView is set. Both raise
 * WebPanelDesignerException when the control they need is absent, so the document must already
 * contain those controls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml;


using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Objects.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Architecture.Common.Services;
using Artech.Common.Helpers.Structure;
using Artech.Architecture.Common.Descriptors;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.UI.Controls;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using System.Xml.XPath;
using System.Xml.Xsl;
using Jalnora.SELDAZO.WebPanelBuilderGen.Grid;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common.Utility;
using Artech.Architecture.Common.Entities;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Architecture.UIFramework;
using System.Xml.Serialization;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common.Filters;
using Artech.Genexus.Common.Parts.WebPanel;
using Jalnora.SELDAZO.Common.ModalWindow;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using SELDAZO.Packages.Editors.UI.Base.Properties;

using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.FormNodeOperations;
using Artech.Genexus.Common.Properties;
using Artech.Architecture.UI.Framework.Services;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using Jalnora.SELDAZO.Common.Patterns.GridState;
    using GxPart = Artech.Genexus.Common.Parts.WebPanel;
    using GxModule = Artech.Genexus.Common.Objects.WebPanel;

    // Registers the node type as WebForm with its icon, hides the internal name and uses Title as
    // the caption property. The attributes below list the controls, events and variables tied to
    // this node, each with a visibility and a target name.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = nameof(Title))]

    [ControlDefAttribute("ContextHelpUserControl", ControlType_Enum.INSERT, ControlVisibilityType_Enum.Private, "ContextHelpUserControl", true)]
    [ControlDefAttribute("LineSeparatorUserControl", ControlType_Enum.INSERT, ControlVisibilityType_Enum.Private, "LineSeparatorUserControl", true)]
    [ControlDefAttribute("ConditionalConfirmDialog", ControlType_Enum.INSERT, ControlVisibilityType_Enum.Private, "K2BT_ConfirmDialog", true)]
    [ControlDefAttribute("PopOverWebComponent", ControlType_Enum.INSERT, ControlVisibilityType_Enum.Private, "PopOver_WC", true)]
    [ControlDefAttribute("ModalWindow", ControlType_Enum.INSERT, ControlVisibilityType_Enum.Private, "K2BT_ModalWindow", true)]
    [ControlDefAttribute("ModalWebComponent", ControlType_Enum.INSERT, ControlVisibilityType_Enum.Private, "K2BT_ModalWindowComponent", true)]
    [ControlDefAttribute("PopOverSection", ControlType_Enum.INSERT, ControlVisibilityType_Enum.Private, "PopOver_Section", true)]
    [ControlDefAttribute("PopOverUserControlName", ControlType_Enum.INSERT, ControlVisibilityType_Enum.Private, "PopOver_UC", true)]
    [ControlDefAttribute("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.INSERT, ControlVisibilityType_Enum.Private, "Table_LineSeparator_ContextHelp_Container", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.K2B_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Form, MethodVisibilityType_Enum.Form, "'U_WizardConfirm'", true)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ModalWindow.OnClose", true)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]
    [MethodDef("StartPage", MethodType_Enum.Form, MethodVisibilityType_Enum.Form, "'U_StartPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.Form, MethodVisibilityType_Enum.Form, "'U_RefreshPage'", false)]
    [MethodDef("OpenPage", MethodType_Enum.Form, MethodVisibilityType_Enum.Form, "'U_OpenPage'", false)]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Refresh", false)]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Start", false)]

    ///I-VARIABLES

    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Private, "ModalEventReturnValues", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Private, "ModalEventProgramName", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
    [VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
    [VariableDef("OutFile")]
    [VariableDef("Session")]
    [VariableDef("Guid")]
    [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDT_{InternalName}", true)]

    //Grid Config
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Private, "GridConfiguration", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Private, "ModalWindowOrigin", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator
#pragma warning disable 1591
        , IPopOverGenerator, IForm
#pragma warning restore 1591
    {
        // Collapses layout tables that add nothing: a table with no content is removed, and one
        // holding exactly one content element is replaced by that element. It runs to a fixed
        // point, one change per pass.
        private void CleanupRedundantTables(XmlDocument xmlDocumentWebForm)
        {
            // Copied to an array at the start of every pass, since each change restarts the method
            // through recursion; each pass sees whatever NonDeletableTables holds at that moment.
            string[] nonRemovableControlName = this.GetNonDeletableTables();
            // Selects tables whose parent is not an item, group, grid or layout element; tables
            // directly under those are left alone.
            const string NON_TABLE_XPATH_EXPRESSION = "//*[not(self::item) and not(self::group) and not(self::grid) and not(self::layout)]/table";

            // Set only when a table is removed or replaced; it decides whether another pass runs.
            bool itemsWereRemoved = false;

            XmlNodeList lastTables;
            // Each table is tested against four keep rules in turn, and the first that matches
            // skips it. Only one table is changed per scan: after a change the loop breaks, and
            // the recursion at the end starts a new scan with a fresh query, so nodes moved or
            // dropped by that change are never visited from the old result.
            foreach (XmlNode table in xmlDocumentWebForm.SelectNodes(NON_TABLE_XPATH_EXPRESSION))
            {
                XmlAttribute controlName = table.Attributes["controlName"];
                // A protected name keeps the table even if it is empty or wraps a single control.
                if (controlName != null && nonRemovableControlName.Contains(controlName.Value))
                    continue;
                // Any class attribute, even an empty one, marks the table as styled and keeps it.
                if (table.Attributes["class"] != null)
                    continue;

                XmlAttribute responsiveSizes = table.Attributes["responsiveSizes"];
                // The literal value "[]" counts as no sizes, so such a table may still be
                // collapsed. For example, responsiveSizes="[]" goes on to the content count, while
                // any other value, including an empty string, skips the table.
                if (responsiveSizes != null && !string.Equals(responsiveSizes.Value, "[]"))
                    continue;
                // A table that fills a named container slot stays, whatever it holds.
                if (table.Attributes["containerSlotName"] != null)
                    continue;

                // Counts the content elements (anything but rows, cells and tables) at any depth.
                // A table holding two or more of them is never collapsed.
                lastTables = table.SelectNodes(".//*[not(self::row or self::cell or self::table)]");
                // No content at all, for example a table whose only descendants are rows, cells
                // and nested empty tables, so the whole table is deleted from its parent.
                if (lastTables.Count == 0 && !nonRemovableControlName.Any(name => name == table.Attributes["controlName"]?.Value))
                {
                    table.ParentNode.RemoveChild(table);
                    itemsWereRemoved = true;
                    break;
                }

                // Nested tables are not counted. For table > row > cell > table > row > cell >
                // textblock the count is 1, so the outer table is replaced by the textblock and
                // the inner table is dropped with it, whatever attributes the inner table has.
                if (lastTables.Count == 1 && !nonRemovableControlName.Any(name => name == table.Attributes["controlName"]?.Value))
                {
                    // Descendants of this element are counted too, so it qualifies only when it
                    // has no child elements other than rows, cells or tables. A group holding one
                    // textblock counts as 2 and keeps the outer table.
                    XmlNode lastElement = lastTables[0];

                    // Moves the single content element, with its whole subtree, into the outer
                    // table's position; the rows and cells around it are discarded.
                    table.ParentNode.ReplaceChild(lastElement, table);
                    itemsWereRemoved = true;
                    break;
                }
            }

            // Recursion runs to a fixed point: its depth equals the number of tables changed, and
            // it ends on the first scan that changes nothing, including a document with no
            // matching tables.
            if (itemsWereRemoved)
                CleanupRedundantTables(xmlDocumentWebForm);
        }

        /// <summary>
        /// Non deletable tables
        /// </summary>
        public List<string> NonDeletableTables
        {
            get 
            {
                // Returns the stored list itself, so a caller that edits it changes which tables
                // later cleanup passes protect.
                return this._ndt;
            }

            set 
            {
                // Replaces the whole list; the new names take effect at the next pass of
                // CleanupRedundantTables, since that method takes its array at the start of each
                // pass.
                this._ndt = value;
            }
        }

        private string[] GetNonDeletableTables()
        {
            // List.ToArray copies the names, so changes made to the list after this call are not
            // seen until the next cleanup pass.
            return this.NonDeletableTables.ToArray();
        }

        private void UpdateTitleAbstractForm(XmlDocument xmlDocument)
        {
            XPathExpression xpathForTitleNode;

            // With no title there is nothing to write and no search for a Title control, so the
            // missing-control exception arises only when a title is set.
            if (string.IsNullOrEmpty(this.Title))
                return;

            // The compiled expression is used only for its text, which SelectSingleNode takes as a
            // string. It matches the first textblock in document order whose controlName is
            // exactly Title.
            xpathForTitleNode = XPathExpression.Compile(@"//textblock[@controlName=""Title""]");
            XmlNode titleContol = ((XmlNode)xmlDocument).SelectSingleNode(xpathForTitleNode.Expression);
            if (titleContol != null)
            {
                // Overwrites the caption with the node's Title; any later textblocks with the same
                // controlName keep their captions.
                titleContol.Attributes["caption"].Value = Title;
            }
            else
            {
                // Raised when a title is set but the document has no textblock named Title.
                throw new WebPanelDesignerException("Page title must be contained within !");
            }
        }

        private void UpdateErrorViewerAbstractForm(XmlDocument xmlDocument)
        {
            XPathExpression xpathForErrorViewerNode;

            // When no error view is required, the document is not inspected at all.
            if (!(NeedErrorView))
                return;
            xpathForErrorViewerNode = XPathExpression.Compile(@"//errorviewer[@controlName=""K2BErrorViewer""]");
            // Only presence is checked, and the document is never edited here. The viewer must
            // carry exactly controlName K2BErrorViewer, because XPath string comparison is
            // case-sensitive.
            if (((XmlNode)xmlDocument).SelectSingleNode(xpathForErrorViewerNode.Expression) == null)
            {
                throw new WebPanelDesignerException("Include error messages option must have an error viewer !");
            }
        }
    }
}
