/*
 * Generates the source text that a web form designer node adds to its generated object, written
 * into caller-supplied StringBuilders. The class attributes declare the variables, controls and
 * methods the form contributes. The code-generation helpers emit several kinds of text:
 * rows-per-page setup for each grid, line separator control lists, and the "Do" calls that reload
 * SDTs during refresh. The wizard helpers find the WizardMain node by querying the node tree, and
 * either write its start code or pick which SDT variable name to use. GetMethodParameters supplies
 * the argument text for the two modal global-event subroutines declared in the attributes.
 */
using System;
using System.Drawing.Design;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Descriptors.Node;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Helpers.QuickAccess;
using Jalnora.SELDAZO.Common.Helpers.Refactoring;
using Jalnora.SELDAZO.Common.Helpers.Synchronization;
using Jalnora.SELDAZO.Common.Helpers.Variables;
using Jalnora.SELDAZO.Common.PROT;
using Jalnora.SELDAZO.Common.WebUtilities;
using Jalnora.SELDAZO.ObjectDesigner.Common;
using Jalnora.SELDAZO.ObjectDesigner.Common.Configuration.Options;
using Jalnora.SELDAZO.ObjectDesigner.Common.Model;
using Jalnora.SELDAZO.ObjectDesigner.Common.PROT;
using Jalnora.SELDAZO.ObjectDesigner.Common.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop.Configuration;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Model;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.PROT;
using Jalnora.LanviRa.Utils;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.Common.WebUtilities.WebControls.CCReceivingNode;
using Jalnora.SELDAZO.Common.WebUtilities.WebControls.CCSendingNode;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.WebUtilities.WebControls.MultipleFilter;
using Jalnora.SELDAZO.Common.WebUtilities.WebControls;
using Jalnora.SELDAZO.Common.WebUtilities.WebControls.FilterPanel;
using Jalnora.SELDAZO.Common.WebUtilities.WebControls.FilterPanel.FilterPanelColumnsList;
using Jalnora.SELDAZO.Common.WebUtilities.WebControls.FileManagement;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Resources.ActivityPage;
using Jalnora.SELDAZO.Common.WebUtilities.WebControls.Grid;
using Jalnora.SELDAZO.WebPanelBuilderGen.PROT.ViewModel.WebPanel.Node;
using Jalnora.SELDAZO.WebPanelBuilderGen.PROT.Messages.WebPanel;
using Jalnora.SELDAZO.Common.PROT.Messages.WebForm;
using Jalnora.SELDAZO.Common.PROT.Messages.ActivityPage;
using Jalnora.SELDAZO.Common.WebUtilities.WebControls.KPITracker;
using Jalnora.SELDAZO.WebPanelBuilderGen.Phases.ProcessorPhases;
using Jalnora.SELDAZO.WebPanelBuilderGen.Phases.ProcessorPhases.Structure;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Resources.GridAsUnit;
using Jalnora.SELDAZO.Common.WebUtilities.WebControls.AutoComplete;
using Jalnora.GXplorer.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.PROT.Messages.SDM.RuleExtensions;
using Jalnora.SELDAZO.WebPanelBuilderGen.PROT.Messages.SDM.ObjRefactoring;
using Jalnora.Common.Helpers;
using System.Security.Policy;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The first argument of each VariableDef is the key the methods below pass to Get, for example
    // ModalEventProgramName, ModalEventReturnValues and WizardMainSDT. The MethodDef entries for
    // TransactionConfirmedGlobalEvent and ModalCancelledGlobalEvent are the two names that
    // GetMethodParameters answers for.
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Hide_Private, "WizardStepCompleted", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Hide_Private, "PopOverSelectedUrl", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Hide_Private, "FoundColumn", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Hide_Private, "PopOverControlsItem", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Hide_Private, "ModalWindowOrigin", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Hide_Private, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Hide_Private, "GridColumns", true)]
    [NodeDefinitionAttribute("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Hide_Private, "CurrentColumn", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Hide_Private, "AttributeName", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Hide_Private, "WizardItemInCollection", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Hide_Private, "WizardItemIndex", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Hide_Private, "SavedGridView", true)]
    [VariableDef("Session")]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Hide_Private, "ColumnTitle", true)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("Guid")]
    [VariableDef("OutFile")]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Hide_Private, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Hide_Private, "WizardMainSDT", true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.LiteralControl, ControlVisibilityType_Enum.Code_ReadWrite, "K2BT_ModalWindowComponent", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Hide_Private, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Hide_Private, "GridConfiguration", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Hide_Private, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Hide_Private, "GridColumn", true)]
    [ControlDef("ModalWindow", ControlType_Enum.LiteralControl, ControlVisibilityType_Enum.Code_ReadWrite, "K2BT_ModalWindow", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.SubMethod, MethodVisibilityType_Enum.Public, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.SubMethod, MethodVisibilityType_Enum.Public, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.SubMethod, MethodVisibilityType_Enum.Public, "PopOver_UC.ClearComponent", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.EventMethod, MethodVisibilityType_Enum.Protected, "'U_WizardConfirm'", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.SubMethod, MethodVisibilityType_Enum.Public, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.SubMethod, MethodVisibilityType_Enum.Public, "K2BT_ModalWindow.OnClose", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Show, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Hide_Private, "ControlsListItem", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Hide_Private, "ConfirmMessage", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.LiteralControl, ControlVisibilityType_Enum.Code_ReadWrite, "K2BT_ConfirmDialog", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Show, "ConfirmationSubId", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.SubMethod, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Hide_Private, "ConfirmationRequired", true)]
    [MethodDef("OpenPage", MethodType_Enum.EventMethod, MethodVisibilityType_Enum.Protected, "'U_OpenPage'", false)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Show, "ActivityListItem", true)]
    [MethodDef("Refresh", MethodType_Enum.SubMethod, MethodVisibilityType_Enum.Public, "Refresh", false)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Show, "ActivityList", true)]
    [MethodDef("StartPage", MethodType_Enum.EventMethod, MethodVisibilityType_Enum.Protected, "'U_StartPage'", false)]
    [MethodDef("ConfirmNo", MethodType_Enum.SubMethod, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.SubMethod, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.SubMethod, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [MethodDef("RefreshPage", MethodType_Enum.EventMethod, MethodVisibilityType_Enum.Protected, "'U_RefreshPage'", false)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.SubMethod, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Show, "LineSeparatorControlsList", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.LiteralControl, ControlVisibilityType_Enum.Code_ReadWrite, "PopOver_WC", true)]
    [MethodDef("Start", MethodType_Enum.SubMethod, MethodVisibilityType_Enum.Public, "Start", false)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.LiteralControl, ControlVisibilityType_Enum.Code_ReadWrite, "PopOver_UC", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Show, "GridState", true)]
    [ControlDef("PopOverSection", ControlType_Enum.LiteralControl, ControlVisibilityType_Enum.Code_ReadWrite, "PopOver_Section", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Hide_Private, "ModalEventProgramName", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Hide_Private, "WizardData", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Hide_Private, "ModalEventReturnValues", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Hide_Private, "ServerNowVariable", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Hide_Private, "GridStateFilterValue", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Hide_Private, "ServerDateVariable", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Hide_Private, "GridStateKey", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.LiteralControl, ControlVisibilityType_Enum.Code_ReadWrite, "ContextHelpUserControl", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.LiteralControl, ControlVisibilityType_Enum.Code_ReadWrite, "Table_LineSeparator_ContextHelp_Container", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Hide_Private, "HttpRequest", false)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.LiteralControl, ControlVisibilityType_Enum.Code_ReadWrite, "LineSeparatorUserControl", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Hide_Private, "LineSeparatorControlsListItem", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Show, "MultiRowCurrentIndex", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Hide_Private, "TrnContext", false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Hide_Private, "TrnContextAtt", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.Hide_Private, "Message", false)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Show, "InCollection", true)]
    [VariableDef("Window", VariableVisibilityType_Enum.Hide_Private, "Window", false)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Hide_Private, "PopOverControls", true)]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {


        #region Code Generation Bodies

        // Writes rows-per-page setup for every grid whose HasRowsPerPage is true; other grids add
        // nothing. For each such grid, the emitted code first calls SELDAZOLoadRowsPerPage to fill
        // the RowsPerPage variable. An emitted If then tests RowsPerPageLoaded and, when it is
        // false, assigns the value from GetRowsPerPageForLoad. For example, if Get("RowsPerPage")
        // gives Grid1_RowsPerPage and the load value is 10, the fallback line reads
        // "&Grid1_RowsPerPage = 10".
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendInitializeGridRowsPerPageCode(StringBuilder sb)
        {
            foreach (BaseGridNode baseGridNode in this.SelectGrids())
            {
                if (!baseGridNode.HasRowsPerPage())
                    continue;
                // The grid's control name goes in as a string literal written !"..." and the three
                // variables go in with an & prefix. All variable names come from the grid node's
                // Get, so each grid uses its own set.
                sb.AppendLine("SELDAZOLoadRowsPerPage.Call(&PgmName, !\"" + baseGridNode.GetControlName("Grid") + "\", &" + baseGridNode.Get("RowsPerPage") + ", &" + baseGridNode.Get("RowsPerPageLoaded") + ")");
                sb.AppendLine("If not &" + baseGridNode.Get("RowsPerPageLoaded"));
                sb.AppendLine(string.Format("&{0} = {1}", baseGridNode.Get("RowsPerPage"), baseGridNode.GetRowsPerPageForLoad()));
                sb.AppendLine("EndIf");
                // The grid settings copy is emitted after the EndIf, so it receives the final
                // value: the loaded one or the fallback. It is written only when the grid includes
                // grid settings and those settings include rows per page.
                if (baseGridNode.IncludeGridSettings() && baseGridNode.IncludeRowsPerPageInGridSettings())
                    sb.AppendLine("&" + baseGridNode.Get("GridSettingsRowsPerPage") + " = &" + baseGridNode.Get("RowsPerPage"));
                // Only base-table grids and SDT grids get their Rows property set in the emitted
                // code. The other grid types keep RowsPerPage in the variable alone.
                if (baseGridNode.GetGridType() == BaseGridNode.GridType_Enum.WithBaseTable || baseGridNode.GetGridType() == BaseGridNode.GridType_Enum.SDTGrid)
                    sb.AppendLine(baseGridNode.GetControlName("Grid") + ".Rows = &" + baseGridNode.Get("RowsPerPage"));
            }
        }

        // Emits nothing unless WebFormGenerator is Default. Otherwise each LineSeparator node
        // matched by the "//LineSeparator" query appends its own controls-list code to sb, in the
        // order the query returns them. Callers need no check of their own, because the early
        // return already handles non-default generators.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendLineSeparatorUserControlStartCode(StringBuilder sb)
        {
            if (this.WebFormGenerator != WebFormGenerators_Enum.Default)
                return;

            foreach (LineSeparatorNode lineSeparatorNode in base.SelectElements<LineSeparatorNode>("//LineSeparator"))
                lineSeparatorNode.AppendControlsListCode(sb);
        }

        // Adds a "Do" of the UserSDTLoad subroutine to the refresh code for each Attributes node
        // under this node, using the relative ".//Attributes" query. A node qualifies only when
        // both conditions hold: it has a transaction parent navigation, and its SDT definition
        // reports IsFromGridStateObject. A node failing either check adds no line.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CodeUpdateAttributesSDTRoutines(StringBuilder sbRefresh)
        {
            foreach (AttributesNode userDefinedSDT in base.SelectElements<AttributesNode>(".//Attributes"))
            {
                if (userDefinedSDT.GetTransactionParentNavigation() != null && userDefinedSDT.GetSDTDefinition().IsFromGridStateObject())
                    sbRefresh.AppendLine("Do " + userDefinedSDT.Get("UserSDTLoad"));
            }
        }

        // Writes nothing unless the grid is an SDT grid that loads its SDT from the grid state
        // record; both conditions are checked in a single early return. When it does write, the
        // emitted text is a blank separator line and then the grid's UserSDTLoad call.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendRefreshCodeForGridsBasedOnSDT(StringBuilder sbRefresh, BaseGridNode baseGridNode)
        {
            if (baseGridNode.GetGridType() != BaseGridNode.GridType_Enum.SDTGrid || !baseGridNode.LoadSDTFromGridStateRecord())
                return;
            sbRefresh.AppendLine();
            sbRefresh.AppendLine("Do " + baseGridNode.Get("UserSDTLoad"));
            // Any filter invocations are placed after the load call in the emitted text. They are
            // added only when the grid has filters and is not a user-defined grid loaded in form
            // load.
            if (baseGridNode.HasFilters() && !baseGridNode.IsUserDefinedGridInFormLoad())
                baseGridNode.AppendApplyFilterInvocations(sbRefresh);
        }

        #endregion

        // Returns the argument text for the two modal global-event subroutines, matched by the
        // method's Name, and null for any other method. TransactionConfirmedGlobalEvent gets two
        // variables and ModalCancelledGlobalEvent gets only the program name. For example, with
        // Get returning ModalEventProgramName and ModalEventReturnValues, the confirmed event
        // receives "&ModalEventProgramName, &ModalEventReturnValues" and the cancelled event
        // receives "&ModalEventProgramName".
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetMethodParameters(MethodDefAttribute method)
        {
            string methodName = method.Name;
            if (methodName == "TransactionConfirmedGlobalEvent")
                return "&" + this.Get("ModalEventProgramName") + ", &" + this.Get("ModalEventReturnValues");
            if (methodName == "ModalCancelledGlobalEvent")
                return "&" + this.Get("ModalEventProgramName");
            return null;
        }

        // Returns false for every method, whatever its name or definition.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        #region Wizard

        // Delegates to the WizardMain node's AppendStartCode when GetWizardMainNode finds one.
        // When no WizardMain node exists, sb is left unchanged.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendWizardMainStartCode(StringBuilder sb)
        {
            WizardMainNode wizardMainNode = this.GetWizardMainNode();
            if (wizardMainNode != null)
                wizardMainNode.AppendStartCode(sb);
        }
        // Counts every element that the "//WizardMain" query returns. The result is zero when the
        // form has no wizard.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal int GetWizardNodesQuantity()
        {
            return this.SelectElements<WizardMainNode>("//WizardMain").Count();
        }
        // The SelectElement result is cast with "as". The method therefore returns null when
        // nothing matches, and also when the match is not a WizardMainNode.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal WizardMainNode GetWizardMainNode()
        {
            return this.SelectElement("//WizardMain") as WizardMainNode;
        }
        #endregion

        // Picks the wizard SDT variable name in a fixed order. When IsInsideWizard is true, the
        // result is this node's own WizardMainSDT variable. Otherwise, if a WizardMain node
        // exists, the result is that node's WizardSDT variable. With neither, the result is null,
        // so callers must handle null. GetWizardMainNode runs its query twice on the second path,
        // once for the test and once for the value.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetWizardSDTVariableName()
        {
            if (this.IsInsideWizard())
                return this.Get("WizardMainSDT");
            if(this.GetWizardMainNode() != null)
                return this.GetWizardMainNode().Get("WizardSDT");
            return null;
        }
    }
}
