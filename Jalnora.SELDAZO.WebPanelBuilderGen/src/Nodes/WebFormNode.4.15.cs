/*
 * Post-processes the XML of a generated web form in place and returns nothing, so callers see the
 * changes through the XmlDocument they pass in. It flattens wrapper tables that carry no layout
 * information. It either fills in or strips the Title textblock, and either keeps or strips the
 * SELDAZOErrorViewer. Table flattening reads the NonDeletableTables list once per call, title
 * handling depends on Title and AddAbstractWebForm, and error viewer handling depends on
 * NeedErrorView. A missing Title textblock or error viewer is reported by throwing
 * WebPanelDesignerException with a message from Constants.
 */
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework;
using Artech.Architecture.UI.Framework.Progress;
using Artech.Common.Helpers.Errors;
using Artech.Common.Helpers.Types;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.UI.Procedures;
using Artech.Genexus.Common.UI.WebPanels;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Common;
using Jalnora.SELDAZO.Common.Dirty.ObjectReference;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Common.UI;
using Jalnora.SELDAZO.ObjectDesigner.Common.Web.GridsConfiguration;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Diff;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Settings;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Refactor;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Diff;
using Artech.Udm.Framework.References;
using LanviRa.Resources;
using LanviRa.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;
using CodeParseHelper = Jalnora.SELDAZO.Common.CodeParseHelper;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The attributes below register, by key, the variables, events, form methods and controls that
    // WebFormNode works with, each with a visibility and a target name. Some target names carry an
    // {InternalName} placeholder, such as MultipleFilterItem_{InternalName}. Several VariableDef
    // entries, such as Session and Guid, give only a key.
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Private, "ModalEventProgramName", true)]
    [CodeParseHelper.MethodDef("GlobalWizardConfirm",
                                CodeParseHelper.MethodType_Enum.Event,
                                CodeParseHelper.MethodVisibilityType_Enum.Public,
                                "GlobalEvents.SELDAZO_WizardConfirm",
                                true)]
    [CodeParseHelper.MethodDef("ModalCancelledGlobalEvent",
                                CodeParseHelper.MethodType_Enum.Event,
                                CodeParseHelper.MethodVisibilityType_Enum.Internal,
                                "GlobalEvents.K2BT_ModalCancelled",
                                true)]
    [CodeParseHelper.MethodDef("TransactionConfirmedGlobalEvent",
                                CodeParseHelper.MethodType_Enum.Event,
                                CodeParseHelper.MethodVisibilityType_Enum.Internal,
                                "GlobalEvents.K2BT_ModalConfirmed",
                                true)]
    [CodeParseHelper.MethodDef("PopOverActivateComponent",
                                CodeParseHelper.MethodType_Enum.Event,
                                CodeParseHelper.MethodVisibilityType_Enum.Internal,
                                "PopOver_UC.ActivateComponent",
                                true)]
    [CodeParseHelper.MethodDef("UserWizardConfirm",
                                CodeParseHelper.MethodType_Enum.Form,
                                CodeParseHelper.MethodVisibilityType_Enum.Form,
                                "'U_WizardConfirm'",
                                true)]
    [CodeParseHelper.MethodDef("PopOverClearComponent",
                                CodeParseHelper.MethodType_Enum.Event,
                                CodeParseHelper.MethodVisibilityType_Enum.Internal,
                                "PopOver_UC.ClearComponent",
                                true)]
    [CodeParseHelper.MethodDef("ConfirmYes",
                                CodeParseHelper.MethodType_Enum.Event,
                                CodeParseHelper.MethodVisibilityType_Enum.Public,
                                "'ConfirmYes'",
                                true)]
    [CodeParseHelper.MethodDef("RefreshPage",
                                CodeParseHelper.MethodType_Enum.Form,
                                CodeParseHelper.MethodVisibilityType_Enum.Form,
                                "'U_RefreshPage'",
                                false)]
    [CodeParseHelper.MethodDef("ConfirmDialogOK",
                                CodeParseHelper.MethodType_Enum.Event,
                                CodeParseHelper.MethodVisibilityType_Enum.Public,
                                "K2BT_ConfirmDialog.OnOKClicked",
                                true)]
    [CodeParseHelper.MethodDef("OpenPage",
                                CodeParseHelper.MethodType_Enum.Form,
                                CodeParseHelper.MethodVisibilityType_Enum.Form,
                                "'U_OpenPage'",
                                false)]
    [CodeParseHelper.MethodDef("StartPage",
                                CodeParseHelper.MethodType_Enum.Form,
                                CodeParseHelper.MethodVisibilityType_Enum.Form,
                                "'U_StartPage'",
                                false)]
    [CodeParseHelper.MethodDef("ConfirmDialogCancel",
                                CodeParseHelper.MethodType_Enum.Event,
                                CodeParseHelper.MethodVisibilityType_Enum.Public,
                                "K2BT_ConfirmDialog.OnCancelClicked",
                                true)]
    [CodeParseHelper.MethodDef("Refresh",
                                CodeParseHelper.MethodType_Enum.Event,
                                CodeParseHelper.MethodVisibilityType_Enum.Internal,
                                "Refresh",
                                false)]
    [CodeParseHelper.MethodDef("ConfirmNo",
                                CodeParseHelper.MethodType_Enum.Event,
                                CodeParseHelper.MethodVisibilityType_Enum.Public,
                                "'ConfirmNo'",
                                true)]
    [CodeParseHelper.MethodDef("Start",
                                CodeParseHelper.MethodType_Enum.Event,
                                CodeParseHelper.MethodVisibilityType_Enum.Internal,
                                "Start",
                                false)]
    [CodeParseHelper.MethodDef("ModalWindowCloseEvent",
                                CodeParseHelper.MethodType_Enum.Event,
                                CodeParseHelper.MethodVisibilityType_Enum.Internal,
                                "K2BT_ModalWindow.OnClose",
                                true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
    [ControlDef("PopOverSection",
                ControlType_Enum.Section,
                ControlVisibilityType_Enum.Private,
                "PopOver_Section",
                true)]
    [ControlDef("PopOverUserControlName",
                ControlType_Enum.Section,
                ControlVisibilityType_Enum.Private,
                "PopOver_UC",
                true)]
    [ControlDef("PopOverWebComponent",
                ControlType_Enum.Section,
                ControlVisibilityType_Enum.Private,
                "PopOver_WC",
                true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container",
                ControlType_Enum.Section,
                ControlVisibilityType_Enum.Private,
                "Table_LineSeparator_ContextHelp_Container",
                true)]
    [ControlDef("ConditionalConfirmDialog",
                ControlType_Enum.Section,
                ControlVisibilityType_Enum.Private,
                "K2BT_ConfirmDialog",
                true)]
    [ControlDef("LineSeparatorUserControl",
                ControlType_Enum.Section,
                ControlVisibilityType_Enum.Private,
                "LineSeparatorUserControl",
                true)]
    [ControlDef("ContextHelpUserControl",
                ControlType_Enum.Section,
                ControlVisibilityType_Enum.Private,
                "ContextHelpUserControl",
                true)]
    [ControlDef("ModalWindow",
                ControlType_Enum.Section,
                ControlVisibilityType_Enum.Private,
                "K2BT_ModalWindow",
                true)]
    [ControlDef("ModalWebComponent",
                ControlType_Enum.Section,
                ControlVisibilityType_Enum.Private,
                "K2BT_ModalWindowComponent",
                true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
    [VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Private, "ModalWindowOrigin", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Private, "ModalEventReturnValues", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
    [VariableDef("Session")]
    [VariableDef("Guid")]
    [VariableDef("OutFile")]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Private, "GridConfiguration", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
    [NodeDefinition("WebForm",
                    false,
                    "LanviRa.Resources.Icons, WebPanel",
                    typeof(Icons),
                    InternalNameVisible = false,
                    CaptionProperties = "Title")]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        /// <summary>
        /// Repeats passes over the document until a pass changes nothing. Each pass either deletes
        /// one empty unprotected table or replaces one table that has exactly one direct match of
        /// NON_TABLE_XPATH_EXPRESSION with that match, then starts over with a fresh query. Every
        /// change removes one table node from the tree, so the loop ends. For example, a bare table
        /// holding one matched child is replaced by that child, while a bare table holding two is
        /// left in place.
        /// </summary>
        private void CleanupRedundantTables(XmlDocument xmlDocumentWebForm)
        {
            // Starts true so the first pass runs; each pass resets it, and only a removal or
            // replacement sets it again.
            bool cleanupRedundantTables = true;
            // NonDeletableTables must be assigned before this runs, because ToArray is called on
            // the list itself rather than through a null-tolerant helper.
            string[] nonDeletableTables = GetNonDeletableTables();
            while (cleanupRedundantTables)
            {
                cleanupRedundantTables = false;
                // Only tables whose parent is not an item, group, grid or layout element are
                // candidates, so tables directly under those elements are never touched. The query
                // is rerun on every pass because the previous pass changed the tree.
                XmlNodeList xmlNodeList = xmlDocumentWebForm.SelectNodes("//*[not(self::item) and not(self::group) and not(self::grid) and not(self::layout)]/table");
                foreach (XmlNode table in xmlNodeList)
                {
                    // Tables whose controlName is in the protected list are kept as they are,
                    // whatever they contain.
                    if (null != table.Attributes["controlName"] && nonDeletableTables.Contains(table.Attributes["controlName"].Value))
                    {
                        continue;
                    }
                    // Any class attribute, even an empty one, keeps the table, since only its
                    // presence is tested.
                    if (null != table.Attributes["class"])
                    {
                        continue;
                    }
                    // A responsiveSizes value of "[]" counts the same as having no responsiveSizes
                    // and does not protect the table; any other value, including an empty string,
                    // does.
                    if (null != table.Attributes["responsiveSizes"] && table.Attributes["responsiveSizes"].Value != "[]")
                    {
                        continue;
                    }
                    // A table that names a container slot is kept whatever its content.
                    if (null != table.Attributes["containerSlotName"])
                    {
                        continue;
                    }
                    // Counts the matches of NON_TABLE_XPATH_EXPRESSION relative to this table; the
                    // steps below only care whether that count is zero, one, or more.
                    XmlNodeList directChildrenNodeList = table.SelectNodes(NON_TABLE_XPATH_EXPRESSION);
                    // This lookup checks controlName for null, as the earlier check on line 241
                    // does; a table with no controlName reaching this point is not protected.
                    if (0 == directChildrenNodeList.Count && !nonDeletableTables.Any(s => null != table.Attributes["controlName"] && s == table.Attributes["controlName"].Value))
                    {
                        // An empty unprotected table is removed outright rather than replaced.
                        table.ParentNode.RemoveChild(table);
                        cleanupRedundantTables = true;
                        // Leaves the foreach after a single change, because the node list was
                        // built from a tree that has just been modified; the while loop then
                        // queries again.
                        break;
                    }
                    // With two or more matches there is no single node that could take the table's
                    // place, so the table stays.
                    if (1 != directChildrenNodeList.Count)
                    {
                        continue;
                    }
                    // Same protection as the first controlName check, applied again before the
                    // table is unwrapped.
                    if (nonDeletableTables.Any(s => null != table.Attributes["controlName"] && s == table.Attributes["controlName"].Value))
                    {
                        continue;
                    }
                    // ReplaceChild moves the single child out of the table into the table's
                    // position in its parent, so the child keeps its place among the parent's
                    // other children and the table is dropped.
                    XmlNode directChild = directChildrenNodeList[0];
                    table.ParentNode.ReplaceChild(directChild, table);
                    cleanupRedundantTables = true;
                    break;
                }
            }
        }

        /// <summary>
        /// Control names of tables that CleanupRedundantTables must never remove or unwrap. The
        /// setter stores the caller's list itself, so later edits to that list are seen by the next
        /// cleanup call.
        /// </summary>
        public List<string> NonDeletableTables
        {
            get { return _ndt; }
            set { _ndt = value; }
        }

        /// <summary>
        /// Copies the list into an array once per cleanup call, so every check in that call works
        /// against the same set of names.
        /// </summary>
        private string[] GetNonDeletableTables()
        {
            return NonDeletableTables.ToArray();
        }

        /// <summary>
        /// Writes Title into the caption of the textblock whose controlName is Title and passes
        /// that node on to RemoveOtherNodes. When there is no title to show, it hands the same
        /// expression to RemoveNodes instead.
        /// </summary>
        private void UpdateTitleAbstractForm(XmlDocument xmlDocument)
        {
            // The compiled expression is used only for its Expression string, which both branches
            // share.
            XPathExpression xPathExpression = XPathExpression.Compile("//textblock[@controlName=\"Title\"]");
            // Both conditions must hold to fill in the title: an empty Title with
            // AddAbstractWebForm true still takes the removal branch, as does a non-empty Title
            // with AddAbstractWebForm false.
            if (!string.IsNullOrEmpty(this.Title) && this.AddAbstractWebForm)
            {
                // SelectSingleNode returns the first matching textblock in document order; that is
                // the node that receives the caption.
                XmlNode xmlNode = xmlDocument.SelectSingleNode(xPathExpression.Expression);
                // When a title is to be shown, a form without the Title textblock is an error
                // rather than something to skip.
                if (xmlNode == null)
                    throw new WebPanelDesignerException(Constants.ErrNoTitleTextBlockInMasterPage);
                // The textblock is expected to already have a caption attribute; its existing
                // value is overwritten with Title.
                xmlNode.Attributes["caption"].Value = this.Title;
                RemoveOtherNodes(xPathExpression, xmlNode, xmlDocument);
            }
            else
            {
                RemoveNodes(xPathExpression, xmlDocument);
            }
        }

        /// <summary>
        /// Leaves the error viewer in place when NeedErrorView is true. Otherwise it requires at
        /// least one matching errorviewer and then passes the expression to RemoveNodes.
        /// </summary>
        private void UpdateErrorViewerAbstractForm(XmlDocument xmlDocument)
        {
            if (NeedErrorView)
                return;
            // Matches errorviewer elements by controlName only, wherever they sit in the document.
            XPathExpression xpathExpression = XPathExpression.Compile("//errorviewer[@controlName=\"SELDAZOErrorViewer\"]");
            // The master page must define the SELDAZOErrorViewer; a missing viewer is treated as
            // a broken master page and raises an error instead of being ignored.
            if (xmlDocument.SelectNodes(xpathExpression.Expression).Count == 0)
                throw new WebPanelDesignerException(Constants.ErrNoErrorViewerInMasterPage);
            // Only reached when NeedErrorView is false and at least one matching errorviewer
            // exists, so RemoveNodes always receives an expression with matches here.
            RemoveNodes(xpathExpression, xmlDocument);
        }
    }
}
