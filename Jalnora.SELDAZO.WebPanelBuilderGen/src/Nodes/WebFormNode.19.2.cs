/*
 * Post-processes the generated web form XML for this node. CleanupRedundantTables flattens the
 * layout by deleting table elements that hold nothing and replacing single-cell tables with that
 * cell. Tables named in the NonDeletableTables list are left alone, and so are tables whose inner
 * XML mentions one of those names. The two abstract-form updaters edit named controls: the Title
 * textblock takes the node's Title or is removed, and the SELDAZOErrorViewer control is removed
 * unless NeedErrorView is set. NonDeletableTables is the only state these methods share, and it
 * must be assigned before the cleanup runs.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;

using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.Others;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The attribute list declares, by name, the variables, methods and controls tied to this node;
    // the comment lines between them group the declarations by the feature they belong to.
    [NodeDefinition("WebForm", false, "WebPanel", InternalNameVisible = false, CaptionProperties = "Title")]
    [VariableDef("OutFile")]
    [VariableDef("Session")]
    [VariableDef("Guid")]
    [VariableDef("Message", VariableVisibilityType_Enum.Trn, "Message", false)]
    [VariableDef("Window", VariableVisibilityType_Enum.Trn, "Window", false)]

    // GRID BASIC FILTER
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Trn, "ServerNowVariable", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Trn, "ServerDateVariable", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Trn, "GridStateKey", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Trn, "GridStateFilterValue", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Loc, "GridState", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Trn, "SavedGridView", true)]

    //WIZARD + acitiviy LOG
    [VariableDef("ActivityLogProperty")]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Loc, "ActivityListItem", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Trn, "WizardData", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Trn, "WizardItemIndex", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Trn, "WizardStepCompleted", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Trn, "WizardItemInCollection", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Trn, "WizardMainSDT", true)]

    [VariableDef("HttpRequest")]

    //PopOver
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Trn, "AttributeName", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Trn, "PopOverControlsItem", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Loc, "InCollection", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Trn, "PopOverControls", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Trn, "PopOverSelectedUrl", true)]

    [VariableDef("GridColumns", VariableVisibilityType_Enum.Trn, "GridColumns", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Trn, "GridConfiguration", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Trn, "CurrentColumn", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Trn, "FoundColumn", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Loc, "MultiRowCurrentIndex", true)]

    //CONTEXTUAL HELP
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Loc, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Trn, "ControlsListItem", true)]
    //line separator
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Trn, "LineSeparatorControlsListItem", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Loc, "LineSeparatorControlsList", true)]
    //activity log
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Loc, "ActivityList", true)]

    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Trn, "ConfirmationRequired", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Trn, "ConfirmMessage", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Loc, "ConfirmationSubId", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.WEB_USER_CONTROL, ControlVisibilityType_Enum.Variable, "K2BT_ConfirmDialog", true)]

    [ControlDef("ContextHelpUserControl", ControlType_Enum.WEB_USER_CONTROL, ControlVisibilityType_Enum.Variable, "ContextHelpUserControl", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.WEB_USER_CONTROL, ControlVisibilityType_Enum.Variable, "LineSeparatorUserControl", true)]

    // GRID BASIC FILTER
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Trn, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Trn, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Trn, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Trn, "GridColumn", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Trn, "ColumnTitle", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Trn, "GridColumnSelectedByDefault", true)]

    //MODAL
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "Start", false)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Trn, "ModalEventProgramName", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Trn, "ModalWindowOrigin", true)]
    [ControlDef("ModalWindow", ControlType_Enum.WEB_USER_CONTROL, ControlVisibilityType_Enum.Variable, "K2BT_ModalWindow", true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.WEB_USER_CONTROL, ControlVisibilityType_Enum.Variable, "K2BT_ModalWindowComponent", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.WEB_USER_CONTROL, ControlVisibilityType_Enum.Variable, "Table_LineSeparator_ContextHelp_Container", true)]

    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Trn, "ModalEventReturnValues", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.WEB_USER_CONTROL, ControlVisibilityType_Enum.Variable, "PopOver_WC", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.WEB_USER_CONTROL, ControlVisibilityType_Enum.Variable, "PopOver_UC", true)]
    [ControlDef("PopOverSection", ControlType_Enum.WEB_USER_CONTROL, ControlVisibilityType_Enum.Variable, "PopOver_Section", true)]

    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Trn, "TrnContextAtt", false)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Trn, "TrnContext", false)]

    [MethodDef("StartPage", MethodType_Enum.Predefined, MethodVisibilityType_Enum.Api, "'U_StartPage'", false)]
    [MethodDef("OpenPage", MethodType_Enum.Predefined, MethodVisibilityType_Enum.Api, "'U_OpenPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.Predefined, MethodVisibilityType_Enum.Api, "'U_RefreshPage'", false)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Predefined, MethodVisibilityType_Enum.Api, "'U_WizardConfirm'", true)]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "Refresh", false)]

    //WIZARD
    [MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Event, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Event, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Event, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Event, "'ConfirmYes'", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Event, "'ConfirmNo'", true)]

    // Modals
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "K2BT_ModalWindow.OnClose", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "GlobalEvents.K2BT_ModalCancelled", true)]

    //PopOver
    [MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "PopOver_UC.ClearComponent", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "PopOver_UC.ActivateComponent", true)]

    public partial class WebFormNode : BaseDesignerRootNode, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IVariablesGenerator, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        // Works as a fixed-point loop: each pass makes at most one change (a delete or a collapse)
        // and then rescans the document, until a full pass changes nothing. Every change takes one
        // table element out of the document, so the loop always ends.
        private void CleanupRedundantTables(XmlDocument xmlDocumentWebForm)
        {
            // Set by a pass that changed the document, which tells the do/while to run another
            // pass.
            bool found = false;
            string[] nonDeletableTables = GetNonDeletableTables();

            // The scan restarts after every edit because the XmlNodeList was built before the edit
            // and can hold nodes that are already detached. Breaking out and querying again keeps
            // the loop working on the current tree.
            do
            {
                found = false;
                // Picks every table whose direct parent is not an item, group, grid or layout
                // element; tables under those four element types are never touched.
                XmlNodeList tables = xmlDocumentWebForm.SelectNodes("//*[not(self::item) and not(self::group) and not(self::grid) and not(self::layout)]/table");

                foreach (XmlNode table in tables)
                {
                    // A table whose own controlName is on the protected list is kept exactly as it
                    // is.
                    XmlAttribute controlName = table.Attributes["controlName"];
                    if (controlName != null && nonDeletableTables.Contains(controlName.Value))
                        continue;

                    // Any class attribute, even an empty one, marks the table as styled, so it is
                    // kept.
                    if (table.Attributes["class"] != null)
                        continue;

                    // The value "[]" counts the same as a missing attribute; any other value marks
                    // the table as carrying its own responsive sizing.
                    XmlAttribute responsiveSizes = table.Attributes["responsiveSizes"];
                    if (responsiveSizes != null && responsiveSizes.Value != "[]")
                        continue;

                    // A table that declares a containerSlotName is kept no matter what it
                    // contains.
                    if (table.Attributes["containerSlotName"] != null)
                        continue;

                    // The nodes matched by NON_TABLE_XPATH_EXPRESSION, evaluated relative to this
                    // table, are treated as its cells; their count decides between deleting the
                    // table, collapsing it or keeping it.
                    XmlNodeList cells = table.SelectNodes(NON_TABLE_XPATH_EXPRESSION);
                    // A table with no cells is deleted only if no protected name appears anywhere
                    // in its inner XML. The test is a plain substring match, so a protected name
                    // that occurs inside a longer attribute value or name also blocks the delete.
                    if (cells.Count == 0 && !nonDeletableTables.Any(t => table.InnerXml.Contains(t)))
                    {
                        // The break that follows stops the scan right after the edit so the next
                        // pass starts from a fresh query.
                        table.ParentNode.RemoveChild(table);
                        found = true;
                        break;
                    }

                    // A table with two or more cells still does layout work and is kept.
                    if (cells.Count != 1)
                        continue;

                    // Both values are computed before either check. The substring test matches the
                    // one in the delete branch, and the second value is true when any descendant
                    // table has a class attribute.
                    bool foundInInternalListSubstring = nonDeletableTables.Any(t => table.InnerXml.Contains(t));
                    bool hasMoreThanOneCell = table.SelectNodes(".//table[@class]").Count > 0;
                    // A single-cell table that mentions a protected name, or that wraps a styled
                    // inner table, is kept. This way protected and styled content is never lifted
                    // into a different parent.
                    if (foundInInternalListSubstring) continue;

                    if (hasMoreThanOneCell) continue;

                    // The one cell takes the table's place in its parent. For example, parent >
                    // table > cell becomes parent > cell, and the next pass may then collapse the
                    // parent in the same way if it now qualifies.
                    table.ParentNode.ReplaceChild(cells[0], table);
                    found = true;
                    break;
                }
            } while (found);
        }

        ///<summary>
        /// Gets/sets the <see cref="List{String}"/> that contains the <see cref="XmlNode"/> names that are not deletable by the function <see cref="WebFormNode.CleanupRedundantTables"/>.
        ///</summary>
        public List<string> NonDeletableTables { get; set; }

        // Builds a snapshot array once per cleanup call. Because NonDeletableTables is read
        // through an instance call, a null list throws before any table is examined, so the
        // property has to be set first.
        private string[] GetNonDeletableTables() => NonDeletableTables.ToArray();

        //Method for updating the title in the AbstractForm. When there is no title, the title control is removed.
        private void UpdateTitleAbstractForm(XmlDocument xmlDocument)
        {
            // The same compiled expression feeds both branches: it drives the removal when there
            // is no title, and the lookup when there is one.
            XPathExpression expression = XPathExpression.Compile("//textblock[@controlName=\"Title\"]");
            // A title made only of whitespace counts as no title, so the textblock is dropped
            // instead of showing a blank caption.
            if (String.IsNullOrWhiteSpace(Title))
            {
                expression.RemoveChild(xmlDocument);
                return;
            }

            // The Title textblock is required in the abstract form template whenever a title
            // exists, and a missing one raises a WebPanelDesignerException that names the control.
            XmlNode nodeInfoSection = xmlDocument.SelectSingleNode(expression.Expression);
            if (nodeInfoSection == null)
                throw new WebPanelDesignerException("Title textBlock control (Title) must exist in AbstractForm.");

            // Only the caption attribute is rewritten; the textblock is expected to already carry
            // that attribute.
            nodeInfoSection.Attributes["caption"].Value = Title;
            expression.CleanupContolsName(nodeInfoSection, xmlDocument);
        }

        private void UpdateErrorViewerAbstractForm(XmlDocument xmlDocument)
        {
            // When the node needs an error view, the control is left in place and the template is
            // not checked at all.
            if (NeedErrorView)
                return;

            XPathExpression expression = XPathExpression.Compile("//errorviewer[@controlName=\"SELDAZOErrorViewer\"]");

            // The control must be present before it can be removed, so a template that lacks
            // SELDAZOErrorViewer makes generation fail with a named error.
            if (xmlDocument.SelectNodes(expression.Expression).Count == 0)
                throw new WebPanelDesignerException("Error Viewer control (SELDAZOErrorViewer) must exist in AbstractForm.");

            // Every node the expression matches is passed to the removal helper, not only the
            // first.
            expression.RemoveChild(xmlDocument);
        }
    }
}
