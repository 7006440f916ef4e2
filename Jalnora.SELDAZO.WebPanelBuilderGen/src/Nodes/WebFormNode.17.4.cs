/*
 * Post-processes the XML form of a web panel. It collapses redundant nested table elements, fills
 * in or removes the Title text block, and removes the error viewer when the page does not need it.
 * The table cleanup re-runs one XPath query after every single deletion or move, and stops when a
 * pass changes nothing. It skips tables named in NonDeletableTables and tables carrying a class,
 * non-empty responsiveSizes or containerSlotName attribute. The title and error-viewer steps each
 * select elements by controlName and throw WebPanelDesignerException when the element they must
 * change is missing.
 */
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
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The class-level attributes register the node kind and declare, by name, the variables,
    // methods and controls tied to this node.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons),
        InternalNameVisible = false,
        CaptionProperties = "Title")]
    [VariableDef("ConfirmMessage", VariableVisibilityType.Private, "ConfirmMessage", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType.Private, "ConfirmationRequired", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType.Private, "ServerDateVariable", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType.Private, "ServerNowVariable", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType.Private, "WizardItemIndex", true)]
    [VariableDef("WizardData", VariableVisibilityType.Private, "WizardData", true)]
    [VariableDef("StepCompleted", VariableVisibilityType.Private, "WizardStepCompleted", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType.Private, "WizardMainSDT", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType.Private, "WizardItemInCollection", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType.Private, "PopOverSelectedUrl", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType.Private, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType.Private, "PopOverControlsItem", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType.Private, "ModalWindowOrigin", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType.Private, "ModalEventProgramName", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType.Private, "ModalEventReturnValues", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType.Private, "GridConfiguration", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType.Private, "CurrentColumn", true)]
    [VariableDef("GridColumns", VariableVisibilityType.Private, "GridColumns", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType.Private, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType.Private, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType.Private, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType.Private, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridColumn", VariableVisibilityType.Private, "GridColumn", true)]
    [VariableDef("ActivityList", VariableVisibilityType.Public, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType.Public, "ActivityListItem", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("GridStateFilterValue", VariableVisibilityType.Private, "GridStateFilterValue", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType.Private, "TrnContextAtt", false)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType.Public, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType.Private, "LineSeparatorControlsListItem", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType.Public, "ConfirmationSubId", true)]
    [VariableDef("InCollection", VariableVisibilityType.Public, "InCollection", true)]
    [VariableDef("TrnContext", VariableVisibilityType.Private, "TrnContext", false)]
    [VariableDef("GridStateKey", VariableVisibilityType.Private, "GridStateKey", true)]
    [VariableDef("GridState", VariableVisibilityType.Public, "GridState", true)]
    [VariableDef("SavedGridView", VariableVisibilityType.Private, "SavedGridView", true)]
    [VariableDef("Window", VariableVisibilityType.Private, "Window", false)]
    [VariableDef("Message", VariableVisibilityType.Private, "Message", false)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType.Public, "MultiRowCurrentIndex", true)]
    [VariableDef("HttpRequest", VariableVisibilityType.Private, "HttpRequest", false)]
    [VariableDef("Guid")]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType.Public, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType.Private, "ControlsListItem", true)]
    [VariableDef("FoundColumn", VariableVisibilityType.Private, "FoundColumn", true)]
    [VariableDef("AttributeName", VariableVisibilityType.Private, "AttributeName", true)]
    [VariableDef("Session")]
    [VariableDef("OutFile")]
    [VariableDef("ColumnTitle", VariableVisibilityType.Private, "ColumnTitle", true)]

    [MethodDef("StartPage", MethodType.Public, MethodVisibilityType.Private, "'U_StartPage'", false)]
    [MethodDef("ConfirmDialogCancel", MethodType.Private, MethodVisibilityType.Object, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [MethodDef("Refresh", MethodType.Private, MethodVisibilityType.Any, "Refresh", false)]
    [MethodDef("ConfirmYes", MethodType.Private, MethodVisibilityType.Object, "'ConfirmYes'", true)]
    [MethodDef("ConfirmNo", MethodType.Private, MethodVisibilityType.Object, "'ConfirmNo'", true)]
    [MethodDef("ConfirmDialogOK", MethodType.Private, MethodVisibilityType.Object, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDef("GlobalWizardConfirm", MethodType.Private, MethodVisibilityType.Object, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType.Public, MethodVisibilityType.Private, "'U_WizardConfirm'", true)]
    [MethodDef("PopOverClearComponent", MethodType.Private, MethodVisibilityType.Any, "PopOver_UC.ClearComponent", true)]
    [MethodDef("PopOverActivateComponent", MethodType.Private, MethodVisibilityType.Any, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType.Private, MethodVisibilityType.Any, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType.Private, MethodVisibilityType.Any, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDef("ModalWindowCloseEvent", MethodType.Private, MethodVisibilityType.Any, "K2BT_ModalWindow.OnClose", true)]
    [MethodDef("RefreshPage", MethodType.Public, MethodVisibilityType.Private, "'U_RefreshPage'", false)]
    [MethodDef("OpenPage", MethodType.Public, MethodVisibilityType.Private, "'U_OpenPage'", false)]
    [MethodDef("Start", MethodType.Private, MethodVisibilityType.Any, "Start", false)]

    [ControlDef("ModalWindow", ControlType.HtmlDesigner, ControlVisibilityType.User, "K2BT_ModalWindow", true)]
    [ControlDef("PopOverUserControlName", ControlType.HtmlDesigner, ControlVisibilityType.User, "PopOver_UC", true)]
    [ControlDef("PopOverWebComponent", ControlType.HtmlDesigner, ControlVisibilityType.User, "PopOver_WC", true)]
    [ControlDef("ModalWebComponent", ControlType.HtmlDesigner, ControlVisibilityType.User, "K2BT_ModalWindowComponent", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType.HtmlDesigner, ControlVisibilityType.User, "K2BT_ConfirmDialog", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType.HtmlDesigner, ControlVisibilityType.User, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("ContextHelpUserControl", ControlType.HtmlDesigner, ControlVisibilityType.User, "ContextHelpUserControl", true)]
    [ControlDef("LineSeparatorUserControl", ControlType.HtmlDesigner, ControlVisibilityType.User, "LineSeparatorUserControl", true)]
    [ControlDef("PopOverSection", ControlType.HtmlDesigner, ControlVisibilityType.User, "PopOver_Section", true)]

    public partial class WebFormNode : BaseDesignerRootNode,
        IVariablesGenerator,
        IMethodsGenerator,
        IWebFormGenerator,
        IRulesGenerator,
        IVariablesDefinitionGenerator,
        IGetCommands,
        INodeGetDefaultValue,
        IAbstractWebFormGenerator,
        ISelectWebFormGenerator,
        INodeIsVisibleProperty,
        ILanviRaPreview,
        IHTMLFormProcessor,
        IDynamicVariablesGenerator,
        IPopOverGenerator,
        IForm
    {
        // Makes repeated passes over every table whose parent is not an item, group, grid or
        // layout element, changing at most one table per pass. An unprotected table with no
        // matching children is deleted, and one with exactly one match has that node moved out in
        // front of it. After a move the table itself stays, so a later pass can find it with no
        // matching children and delete it. The loop ends on the first pass that changes nothing.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CleanupRedundantTables(XmlDocument xmlDocumentWebForm)
        {
            bool deleteMore = false;
            // The protected names are copied to an array once, before any pass, so changes to
            // NonDeletableTables during the loop are not seen here.
            string[] nonDeletableTables = GetNonDeletableTables();
            do
            {
                // Reset at the start of each pass; only a deletion or a move sets it again, and
                // that alone keeps the loop going.
                deleteMore = false;
                foreach (XmlNode table in xmlDocumentWebForm
                    .SelectNodes("//*[not(self::item) and not(self::group) and not(self::grid) and not(self::layout)]/table"))
                {
                    // Ignore library tables added by the library or the user to keep it
                    if (table.Attributes["controlName"] != null && nonDeletableTables.Contains(table.Attributes["controlName"].Value))
                        continue;
                    // A table carrying any class attribute is kept, whatever its content.
                    if (table.Attributes["class"] != null)
                        continue;
                    // tables with responsiveSizes="[]" are always leftover
                    if (table.Attributes["responsiveSizes"] != null && table.Attributes["responsiveSizes"].Value != "[]")
                        continue;
                    // A missing responsiveSizes attribute passes the check above; a
                    // containerSlotName attribute on its own is enough to keep the table.
                    if (table.Attributes["containerSlotName"] != null)
                        continue;

                    // The query is evaluated relative to this table, and only its match count
                    // picks the action: zero means delete, one means lift the match out, two or
                    // more means leave the table alone.
                    XmlNodeList children = table.SelectNodes(NON_TABLE_XPATH_EXPRESSION);
                    if (children.Count == 0)
                    {
                        // Even an empty table is kept when HasChildControlGeneratingTables reports
                        // true for any protected name.
                        if (nonDeletableTables.Any(name => table.HasChildControlGeneratingTables(name)))
                            continue;
                        table.ParentNode.RemoveChild(table);
                        deleteMore = true;
                        // After a change the foreach stops and the whole query runs again, so the
                        // next pass works on the updated tree, including a parent that may now be
                        // empty itself.
                        break;
                    }
                    // Tables with two or more matches are left unchanged.
                    if (children.Count != 1)
                        continue;
                    // A single match is not lifted out when HasParentWithResponsiveSizes reports
                    // true for any protected name.
                    if (nonDeletableTables.Any(name => table.HasParentWithResponsiveSizes(name)))
                        continue;

                    XmlNode child = children[0];
                    // InsertBefore detaches the node from inside the table and makes it the
                    // table's previous sibling, with its subtree intact. The table is left in
                    // place without it.
                    table.ParentNode.InsertBefore(child, table);
                    deleteMore = true;
                    break;
                }
            } while (deleteMore);
        }

        // The names here are compared with a table's controlName attribute and passed to the two
        // table extension checks in the cleanup loop.
        public List<string> NonDeletableTables { get => this._ndt; set => this._ndt = value; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string[] GetNonDeletableTables()
        {
            // Each call returns a new array copy of the list; if the list is null, this call
            // throws.
            return this.NonDeletableTables.ToArray();
        }

        // Shows or drops the Title text block. With an empty Title, or when
        // HtmlFormHelper.IsTitleVisible returns false, every matching textblock is removed.
        // Otherwise the first match gets Title as its caption.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateTitleAbstractForm(XmlDocument xmlDocument)
        {
            // Matches textblock elements anywhere in the document whose controlName is exactly
            // Title.
            XPathExpression topicHeader = XPathExpression.Compile("//textblock[@controlName=\"Title\"]");
            if (string.IsNullOrEmpty(Title) || !HtmlFormHelper.IsTitleVisible())
            {
                HtmlFormHelper.RemoveElements(topicHeader, xmlDocument);
                return;
            }
            // SelectSingleNode returns only the first match in document order, so any further
            // matches keep their old caption.
            XmlNode header = xmlDocument.SelectSingleNode(topicHeader.Expression);
            if (header == null)
                throw new WebPanelDesignerException("Unable to find element in HTML page for Element \"Title\"");
            // The caption attribute must already exist on the element: the indexer yields null for
            // a missing attribute, and this assignment would then throw.
            header.Attributes["caption"].Value = Title;
            HtmlFormHelper.UpdateElement(topicHeader, header, xmlDocument);
        }

        // When NeedErrorView is false, the page must contain at least one errorviewer element
        // whose controlName is SELDAZOErrorViewer, and every such element is then removed.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateErrorViewerAbstractForm(XmlDocument xmlDocument)
        {
            // When the page needs the error viewer it is left in place; otherwise the
            // SELDAZOErrorViewer element is removed below.
            if (NeedErrorView)
                return;
            XPathExpression errorView = XPathExpression.Compile("//errorviewer[@controlName=\"SELDAZOErrorViewer\"]");
            // A page lacking the element is rejected with WebPanelDesignerException before
            // anything is removed.
            if (xmlDocument.SelectNodes(errorView.Expression).Count == 0)
                throw new WebPanelDesignerException("Unable to find element in HTML page for Element \"ErrorViewControl\"");
            HtmlFormHelper.RemoveElements(errorView, xmlDocument);
        }
    }

}
