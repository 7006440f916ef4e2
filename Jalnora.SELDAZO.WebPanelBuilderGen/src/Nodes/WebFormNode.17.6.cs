/*
 * Post-processes the XML layout of a web form node. CleanupRedundantTables repeatedly rescans the
 * document, deleting wrapper tables that hold nothing and collapsing those that hold a single
 * element, while sparing tables protected by name or by certain attributes. The title and
 * error-viewer updates each locate a fixed control by XPath, then pass that expression to
 * HandleCondition. The title update first writes the node's Title into the caption. The
 * error-viewer update acts only when NeedErrorView is false, and it throws if the control is
 * absent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Xml;
using System.Xml.XPath;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Exceptions;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Core;
using Jalnora.SELDAZO.ObjectDesigner.Infrastructure;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.GXObjectProxies;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Configurations;
using Jalnora.SELDAZO.ObjectDesigner.Infrastructure.ProgramSpecIntegration;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.StructureDefinitions.Modules;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Predicates;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Wizards;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.UDM.StructureDefinitions.Modules.ProgramSpec;
using Jalnora.SELDAZO.ObjectDesigner.UDM.StructureDefinitions.Modules.MasterPage;
using Jalnora.SELDAZO.Common.Helpers.PopOver;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The attribute list declares the node itself and, by name, the methods, controls and
    // variables tied to it. Each entry gives a target name, some quoted or with an {InternalName}
    // placeholder, and most end with a true or false flag.
    [NodeDefinition
    (
       "WebForm",
        false,
       "LanviRa.Resources.Icons, WebPanel",
        typeof(LanviRa.Resources.Icons),
        CaptionProperties = "Title",
        InternalNameVisible = false)]
    [MethodDef("Start", MethodType_Enum.Jalnora, MethodVisibilityType_Enum.Jalnora, "Start", false)]
    [MethodDef("Refresh", MethodType_Enum.Jalnora, MethodVisibilityType_Enum.Jalnora, "Refresh", false)]
    [MethodDef("OpenPage", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
    [ControlDef("ModalWindow", ControlType_Enum.Jalnora, ControlVisibilityType_Enum.Jalnora, "K2BT_ModalWindow", true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.Jalnora, ControlVisibilityType_Enum.Jalnora, "K2BT_ModalWindowComponent", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Private, "ModalWindowOrigin", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Private, "ModalEventReturnValues", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Private, "ModalEventProgramName", true)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Jalnora, MethodVisibilityType_Enum.Jalnora, "K2BT_ModalWindow.OnClose", true)]
    [VariableDef("OutFile")]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Jalnora, Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true)]
    [VariableDef("Session")]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Jalnora, Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("Guid")]
    [ControlDef("PopOverSection", ControlType_Enum.Jalnora, ControlVisibilityType_Enum.Jalnora, "PopOver_Section", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Jalnora, Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.Jalnora, ControlVisibilityType_Enum.Jalnora, "K2BT_ConfirmDialog", true)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.Jalnora, Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.Jalnora, Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Jalnora, MethodVisibilityType_Enum.Jalnora, "GlobalEvents.K2BT_ModalCancelled", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Jalnora, ControlVisibilityType_Enum.Jalnora, "PopOver_WC", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Jalnora, ControlVisibilityType_Enum.Jalnora, "PopOver_UC", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Jalnora, MethodVisibilityType_Enum.Jalnora, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Jalnora, MethodVisibilityType_Enum.Jalnora, "PopOver_UC.ClearComponent", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Jalnora, MethodVisibilityType_Enum.Jalnora, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Jalnora, ControlVisibilityType_Enum.Jalnora, "LineSeparatorUserControl", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Jalnora, ControlVisibilityType_Enum.Jalnora, "ContextHelpUserControl", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Jalnora, ControlVisibilityType_Enum.Jalnora, "Table_LineSeparator_ContextHelp_Container", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Private, "GridConfiguration", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
    [MethodDef("StartPage", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
    [VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        /// <summary>
        /// In a WebForm we cannot delete the group/item/grid tables. This method removes those that are not allowed
        /// to avoid changes the users might have done to be reverted by the designer.
        /// </summary>
        private void CleanupRedundantTables(XmlDocument xmlDocumentWebForm)
        {
            // Taken once as an array before the loop, so every pass checks against the same set of
            // control names.
            string[] nonDeletableTables = this.GetNonDeletableTables();

            // The scan repeats until a full pass changes nothing. Removing or collapsing one table
            // can leave its enclosing table with no content or a single child, and that table only
            // becomes a candidate on a later pass.
            bool found = true;
            while (found)
            {
                found = false;
                // Only tables whose parent element is not item, group, grid or layout are
                // candidates. Tables placed directly in those containers are never touched here,
                // while tables nested in other tables are.
                XmlNodeList tables = xmlDocumentWebForm.SelectNodes("//*[not(self::item) and not(self::group) and not(self::grid) and not(self::layout)]/table");
                foreach (XmlNode table in tables)
                {
                    // A table whose own controlName is in the protected list is kept. The match
                    // uses the exact, case-sensitive string.
                    if (table.Attributes["controlName"] != null)
                    {
                        if (nonDeletableTables.Contains(table.Attributes["controlName"].Value))
                        {
                            continue;
                        }
                    }

                    // Any class attribute, even an empty one, marks the table as styled and keeps
                    // it.
                    if (table.Attributes["class"] != null)
                    {
                        continue;
                    }

                    // A responsiveSizes value other than the literal "[]" keeps the table. An
                    // absent attribute or "[]" lets the checks go on.
                    if (table.Attributes["responsiveSizes"] != null && table.Attributes["responsiveSizes"].Value != "[]")
                    {
                        continue;
                    }

                    // A table that names a container slot is kept whatever its content.
                    if (table.Attributes["containerSlotName"] != null)
                    {
                        continue;
                    }

                    // The number of nodes this relative expression finds decides the action. A
                    // count of zero removes the table, exactly one collapses it, and two or more
                    // leave it alone.
                    XmlNodeList nonTables = table.SelectNodes(NON_TABLE_XPATH_EXPRESSION);
                    // Removal also requires that no descendant table, at any depth, has a
                    // protected controlName, so a protected table buried inside keeps all of its
                    // ancestors.
                    if (nonTables.Count == 0 && !nonDeletableTables.Any(ndt => table.SelectNodes(".//table").Cast<XmlNode>().Any(t => t.Attributes["controlName"] != null && t.Attributes["controlName"].Value == ndt)))
                    {
                        table.ParentNode.RemoveChild(table);
                        found = true;
                        // The pass ends right after a change, and the outer loop re-queries, so
                        // the remaining candidates are judged against the updated document rather
                        // than the list taken before the edit.
                        break;
                    }

                    // The same descendant check guards collapsing. Anything in the table besides
                    // the single node goes away with the table, so protected tables inside must
                    // block this step too.
                    if (nonTables.Count == 1 && !nonDeletableTables.Any(ndt => table.SelectNodes(".//table").Cast<XmlNode>().Any(t => t.Attributes["controlName"] != null && t.Attributes["controlName"].Value == ndt)))
                    {
                        XmlNode child = nonTables[0];
                        // ReplaceChild with a node already in the document first detaches it, so
                        // the child moves up into the table's place instead of being copied.
                        table.ParentNode.ReplaceChild(child, table);
                        found = true;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// In a WebForm we track no-deletable tables (elements that cannot be removed or moved). 
        /// </summary>
        public List<string> NonDeletableTables
        {
            // CleanupRedundantTables reads this list through GetNonDeletableTables, which calls
            // ToArray on it, so it must hold a list, possibly empty, before cleanup runs.
            get { return _ndt; }
            set { _ndt = value; }
        }
        

        private string[] GetNonDeletableTables()
        {
            // Returns a fresh array, so later changes to the list do not affect a cleanup already
            // running.
            return NonDeletableTables.ToArray();
        }
       

        private void UpdateTitleAbstractForm(XmlDocument xmlDocument)
        {
            // Compiled only to share one expression string between the lookup below and
            // HandleCondition.
            XPathExpression xpTitle = XPathExpression.Compile("//textblock[@controlName=\"Title\"]");
            // An empty or null Title, or a form that CheckAbstractWF rejects, skips the caption
            // update. Such a form goes straight to HandleCondition with the expression and
            // document only.
            if (String.IsNullOrEmpty(Title) || !WebFormNodeGeneratorHelper.CheckAbstractWF(this))
            {
                HandleCondition(xpTitle, xmlDocument);
                return;
            }

            XmlNode title = xmlDocument.SelectSingleNode(xpTitle.Expression);
            // When a title is due, the Title textblock must exist. Its absence is treated as an
            // error instead of being added.
            if (title == null)
            {
                throw new WebPanelDesignerException(Literals.E_CastASet);
            }

            // The textblock must already carry a caption attribute. Its value is overwritten with
            // Title, and no attribute is created.
            title.Attributes["caption"].Value = Title;
            // This overload also receives the located node, unlike the early-exit call above.
            HandleCondition(xpTitle, title, xmlDocument);
        }

        private void UpdateErrorViewerAbstractForm(XmlDocument xmlDocument)
        {
            // When an error view is needed, the method does nothing and the viewer stays as it is.
            if (!NeedErrorView)
            {
                // Matches errorviewer elements whose controlName is SELDAZOErrorViewer, whatever
                // the variable's name says.
                XPathExpression xpTitle = XPathExpression.Compile("//errorviewer[@controlName=\"SELDAZOErrorViewer\"]");
                XmlNodeList errorviewer = xmlDocument.SelectNodes(xpTitle.Expression);
                // With no matching viewer, the update cannot proceed, so it throws instead of
                // silently continuing.
                if (errorviewer.Count == 0)
                {
                    throw new WebPanelDesignerException(Literals.E_ErrorViewerNotFound);
                }
                else
                {
                    // One or more matches go to HandleCondition with the expression and document.
                    // Duplicates are not told apart here.
                    HandleCondition(xpTitle, xmlDocument);
                }
            }
        }
    }
}
