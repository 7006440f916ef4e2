/*
 * Strips leftover layout structure from a generated web form XML document. It belongs to the
 * WebFormNode designer node, whose class attributes declare the controls, variables and methods
 * that node works with. CleanupDisposableCells passes every cell element to RemoveXmlNodesIfEmpty.
 * CleanupEmptyRows deletes row elements that hold only layout elements and whose inner tables, if
 * any, are all of the kinds it may discard. Both methods change the XmlDocument they are given in
 * place, return nothing, share no state and never call each other.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;
using Artech.Architecture.UI.Framework.Images;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.NodeProperties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.NodeList;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Artech.Udm.Framework.References;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands.NewGenericCommands;
using Artech.Common.Properties;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.NodeProperties.Help;
using Jalnora.SELDAZO.ObjectDesigner.NodeProperties.Designer;
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner.NodeProperties.Data;
using Jalnora.SELDAZO.ObjectDesigner.NodeProperties.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.NodeProperties.Navigation;
using Jalnora.SELDAZO.ObjectDesigner.DialogWindows.Miselaneous;
using Jalnora.SELDAZO.ObjectDesigner.DialogWindows.WebForms;
using Jalnora.SELDAZO.Common.WebControlsHelpers.ModalWindow;
using Jalnora.SELDAZO.Common.Help.ModalWindow.ExternalAPI;
using Jalnora.SELDAZO.Common.Helpers.WebControlsHelpers.TableConditionalConfirm;
using Jalnora.SELDAZO.Common.Helpers.WebControlsHelpers.ContextHelpUserControl;
using Jalnora.SELDAZO.Common.Helpers.WebControlsHelpers.LineSeparatorUserControl;
using Jalnora.SELDAZO.Common.Help.ConditionalConfirm;
using Jalnora.SELDAZO.Common.Help.ContextHelpUserControl;
using Jalnora.SELDAZO.Common.Helpers.WebControlsHelpers.Maximize;
using MethodDefAttribute = Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute;
using MethodType_Enum = Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum;
using MethodVisibilityType_Enum = Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each ControlDef, VariableDef and MethodDef attribute pairs a key with a name string, and
    // some names carry an {InternalName} placeholder. NodeDefinition registers the node as
    // WebForm, with an icon resource and Title listed under CaptionProperties. This part of the
    // partial class adds only the XML cleanup helpers below.
    [ControlDef("ModalWindow", ControlType_Enum.TABLE, ControlVisibilityType_Enum.VISIBLE, "K2BT_ModalWindow", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.REQUIRED, "FoundColumn", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.REQUIRED, "GridConfiguration", true)]
    [VariableDef("Window", VariableVisibilityType_Enum.REQUIRED, "Window", false)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.REQUIRED, "ModalEventReturnValues", true)]
    [MethodDef("RefreshPage", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.PUBLIC, "'U_RefreshPage'", false)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.HIDDEN, "ActivityList", true)]
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.TABLE, ControlVisibilityType_Enum.VISIBLE, "Section_CondConf_Dialog", true)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PRIVATE, "K2BT_ModalWindow.OnClose", true)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("ActivityLogProperties")]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.TABLE, ControlVisibilityType_Enum.VISIBLE, "Section_CondConf_Dialog_Inner", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PRIVATE, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.REQUIRED, "ModalWindowOrigin", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.REQUIRED, "PopOverControlsItem", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.REQUIRED, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.REQUIRED, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [MethodDef("Refresh", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PRIVATE, "Refresh", false)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PRIVATE, "PopOver_UC.ActivateComponent", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.TABLE, ControlVisibilityType_Enum.VISIBLE, "Table_LineSeparator_ContextHelp_Container", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.PUBLIC, "'U_WizardConfirm'", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.EVENT, MethodVisibilityType_Enum.HIDDEN, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.EVENT, MethodVisibilityType_Enum.HIDDEN, "'ConfirmNo'", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.REQUIRED, "ControlsListItem", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.REQUIRED, "GridColumn", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.REQUIRED, "SavedGridView", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.REQUIRED, "GridColumns", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.TABLE, ControlVisibilityType_Enum.VISIBLE, "ContextHelpUserControl", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PRIVATE, "GlobalEvents.K2BT_ModalCancelled", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.REQUIRED, "TrnContextAtt", false)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.REQUIRED, "TrnContext", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.REQUIRED, "Message", false)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.REQUIRED, "HttpRequest", false)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.REQUIRED, "PopOverSelectedUrl", true)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.TABLE, ControlVisibilityType_Enum.VISIBLE, "TableConditionalConfirm", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.HIDDEN, "MultiRowCurrentIndex", true)]
    [MethodDef("StartPage", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.PUBLIC, "'U_StartPage'", false)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.REQUIRED, "ConfirmationRequired", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.REQUIRED, "GridStateFilterValue", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.HIDDEN, "GridState", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.TABLE, ControlVisibilityType_Enum.VISIBLE, "I_ButtonConfirmNo", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.HIDDEN, "ConfirmationSubId", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.REQUIRED, "ModalEventProgramName", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.REQUIRED, "WizardData", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.REQUIRED, "WizardStepCompleted", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.REQUIRED, "PopOverControls", true)]
    [ControlDef("PopOverSection", ControlType_Enum.TABLE, ControlVisibilityType_Enum.VISIBLE, "PopOver_Section", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.REQUIRED, "ConfirmMessage", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.REQUIRED, "ColumnTitle", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.HIDDEN, "ActivityListItem", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.REQUIRED, "AttributeName", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.REQUIRED, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.REQUIRED, "WizardItemIndex", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.REQUIRED, "GridStateKey", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.HIDDEN, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.REQUIRED, "LineSeparatorControlsListItem", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.HIDDEN, "ControlsList", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.REQUIRED, "WizardItemInCollection", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.REQUIRED, "CurrentColumn", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.REQUIRED, "ServerNowVariable", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.REQUIRED, "WizardMainSDT", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.REQUIRED, "ServerDateVariable", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.REQUIRED, "GridColumnSelectedByDefault", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.HIDDEN, "InCollection", true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.TABLE, ControlVisibilityType_Enum.VISIBLE, "K2BT_ModalWindowComponent", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.TABLE, ControlVisibilityType_Enum.VISIBLE, "PopOver_UC", true)]
    [ControlDef("ButtonConfirmYes", ControlType_Enum.TABLE, ControlVisibilityType_Enum.VISIBLE, "I_ButtonConfirmYes", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.TABLE, ControlVisibilityType_Enum.VISIBLE, "LineSeparatorUserControl", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.TABLE, ControlVisibilityType_Enum.VISIBLE, "PopOver_WC", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.EVENT, MethodVisibilityType_Enum.HIDDEN, "'ConfirmYes'", true)]
    [MethodDef("OpenPage", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.PUBLIC, "'U_OpenPage'", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [MethodDef("Start", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PRIVATE, "Start", false)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PRIVATE, "PopOver_UC.ClearComponent", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.TABLE, ControlVisibilityType_Enum.VISIBLE, "Confirm_Hidden_ActionsTable", true)]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator,
        IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty,
        ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {

        // Makes a single pass over the whole document and hands all removal decisions to
        // RemoveXmlNodesIfEmpty.
        void CleanupDisposableCells(XmlDocument xmlDocumentWebForm)
        {
            // The expression is compiled on every call. The leading "//" matches cell elements at
            // any depth, including cells inside nested tables.
            RemoveXmlNodesIfEmpty(XPathExpression.Compile("//cell"), xmlDocumentWebForm);
        }

        // A row is removed when two tests pass. First, every element below it must be a row, cell,
        // table, section or item. Second, it must hold no table, or only tables that are
        // conditional-confirm, maximize-section or non-deletable tables. Rows are collected during
        // the scan and removed only after the scan ends.
        void CleanupEmptyRows(XmlDocument xmlDocumentWebForm)
        {
            var nonDeletableTables = GetNonDeletableTables();
            // Rows are gathered here instead of being removed inside the loop. This leaves the
            // document unchanged while the node list returned by SelectNodes is still being
            // walked.
            var deletableRows = new List<XmlNode>();

            // The enumerator is driven by hand, and the finally block disposes it when it is
            // disposable, just as a foreach loop would.
            IEnumerator rowEnumeration = xmlDocumentWebForm.SelectNodes("//row").GetEnumerator();
            try
            {
                while (rowEnumeration.MoveNext())
                {
                    XmlNode potentialDeletableRow = (XmlNode)rowEnumeration.Current;

                    // Any other element type anywhere below the row keeps the row. For example, a
                    // row whose cell holds a textblock element stops here, because textblock is
                    // not one of the five layout names.
                    if (potentialDeletableRow.SelectNodes(".//*[not(self::row or self::cell or self::table or self::section or self::item)]").Count > 0)
                    {
                        continue;
                    }

                    // ".//table" finds tables at every depth, so a table nested inside another
                    // table in this row is also tested. The results are copied into a list so that
                    // Count and All can run over them.
                    List<XmlNode> innerTables = new List<XmlNode>(potentialDeletableRow.SelectNodes(".//table").OfType<XmlNode>());

                    // This check keeps the row when it holds at least one table whose tableName
                    // matches neither informative name, case-insensitively, and which
                    // IsNonDeletableTable rejects. Example: a row containing only the
                    // conditional-confirm table passes on toward deletion. A row that also
                    // contains a table with a different tableName that is not non-deletable stops
                    // here. A row with no tables skips this test entirely.
                    if (innerTables.Count() != 0 && innerTables.All(table => string.Equals(table.GetAttributeValue("tableName"), GetInformativeTableName(Constants.AdvancedWebOptionsWC.CONDITIONAL_CONFIRM), StringComparison.OrdinalIgnoreCase)
                                                      || string.Equals(table.GetAttributeValue("tableName"), GetInformativeTableName(Constants.AdvancedWebOptionsWC.MAXIMIZE_SECTION), StringComparison.OrdinalIgnoreCase)
                                                      || IsNonDeletableTable(table)) == false)
                    {
                        continue;
                    }

                    // A row with no parent cannot be detached by the RemoveChild call used later,
                    // so it is left alone.
                    if (potentialDeletableRow.ParentNode == null)
                    {
                        continue;
                    }

                    // Nested rows can both be added here, because rows are visited in document
                    // order. The outer row is removed first. The inner row still has its cell as
                    // parent inside the detached subtree, so its own removal still succeeds.
                    deletableRows.Add(potentialDeletableRow);
                }
            }
            finally
            {
                (rowEnumeration as IDisposable)?.Dispose();
            }

            // Removal happens only now that the walk over the node list has finished. Each row is
            // detached from whatever parent it has at this moment.
            deletableRows.ForEach(deletableRow => deletableRow.ParentNode.RemoveChild(deletableRow));
        }
    }
}
