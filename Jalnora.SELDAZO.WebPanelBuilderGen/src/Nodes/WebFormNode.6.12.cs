/*
 * Writes fragments of generated form source text into a caller-supplied StringBuilder and answers
 * a few questions about the node tree. The start-code fragments set each grid's rows per page,
 * start line separators and start the wizard; the refresh-code fragments reload attribute SDTs and
 * SDT-based grids. The emitted lines run in the order they are appended, so the order of the
 * AppendLine calls is the order of execution in the generated code. Child nodes are found by query
 * strings such as "//WizardMain" or ".//Attributes". GetMethodParameters and KeepUserParameters
 * describe how two of the declared events are called.
 */
#region References
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
#endregion

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The MethodDef, VariableDef and ControlDef attributes declare the events, variables and
    // controls the form contributes. GetMethodParameters below builds the argument lists for two
    // of them, ModalCancelledGlobalEvent and TransactionConfirmedGlobalEvent, from the
    // ModalEventProgramName and ModalEventReturnValues variables declared here.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Start", false)]
    [MethodDef("OpenPage", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.UserDefined, "'U_OpenPage'", false)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.K2BT_ModalCancelled", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Internal, "ModalEventReturnValues", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Internal, "ModalEventProgramName", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Internal, "GridConfiguration", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Internal, "CurrentColumn", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Internal, "GridColumns", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Internal, "PopOverSelectedUrl", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Internal, "FoundColumn", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Internal, "AttributeName", true)]
    [VariableDef("Session")]
    [VariableDef("OutFile")]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "PopOver_UC.ClearComponent", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ModalWindow.OnClose", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Internal, "ColumnTitle", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Internal, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Internal, "PopOverControlsItem", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "PopOver_UC.ActivateComponent", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Internal, "ServerDateVariable", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Internal, "ServerNowVariable", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Internal, "WizardData", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Internal, "GridStateFilterValue", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Internal, "TrnContextAtt", false)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Internal, "GridStateKey", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.External, "GridState", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Internal, "SavedGridView", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Internal, "WizardItemIndex", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Internal, "WizardStepCompleted", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Internal, "WizardMainSDT", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Internal, "WizardItemInCollection", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Internal, "TrnContext", false)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Visible, "PopOver_WC", true)]
    [ControlDef("ModalWindow", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Visible, "K2BT_ModalWindow", true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Visible, "K2BT_ModalWindowComponent", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Visible, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("PopOverSection", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Visible, "PopOver_Section", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Visible, "PopOver_UC", true)]
    [MethodDef("StartPage", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.UserDefined, "'U_StartPage'", false)]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Refresh", false)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Internal, "ConfirmMessage", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.External, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Internal, "ControlsListItem", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ConfirmNo'", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ConfirmYes'", true)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.External, "ConfirmationSubId", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.External, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.External, "ActivityListItem", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Internal, "ConfirmationRequired", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Visible, "ContextHelpUserControl", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Visible, "LineSeparatorUserControl", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Visible, "K2BT_ConfirmDialog", true)]
    [MethodDef("RefreshPage", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.UserDefined, "'U_RefreshPage'", false)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.External, "InCollection", true)]
    [VariableDef("Window", VariableVisibilityType_Enum.Internal, "Window", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.Internal, "Message", false)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.External, "MultiRowCurrentIndex", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.External, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Internal, "LineSeparatorControlsListItem", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Internal, "HttpRequest", false)]
    [VariableDef("Guid")]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Internal, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Internal, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Internal, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Internal, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Internal, "GridColumn", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Internal, "ModalWindowOrigin", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.UserDefined, "'U_WizardConfirm'", true)]
    public partial class WebFormNode : BaseDesignerRootNode,
        IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator,
        INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        // For each grid from SelectGrids, three independent checks emit code, so one grid can
        // produce up to seven lines. The steps for one grid keep their order: the rows-per-page
        // value is loaded or defaulted first, then copied and applied. With a control named Grid1
        // and a settings default of 10, the first step emits a load call naming "Grid1", then If
        // not &<loaded flag>, &<rows var> = 10 and EndIf.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendInitializeGridRowsPerPageCode(StringBuilder sb)
        {
            foreach (BaseGridNode gridNode in SelectGrids())
            {
                if (gridNode.HasGridSettings())
                {
                    // The generated call receives &PgmName and the grid control name as a quoted
                    // literal. It fills the rows-per-page variable and sets the loaded flag that
                    // the next line tests.
                    sb.AppendLine("SELDAZOLoadRowsPerPage.Call(&PgmName, !\"" + gridNode.GetControlName("Grid") + "\", &" + gridNode.GetVariableName("RowsPerPage") + ", &" + gridNode.GetVariableName("RowsPerPageLoaded") + ")");
                    // The default from GridSettingsRowsPerPage is used only when the load reports
                    // nothing stored, so a saved value always wins over the configured one.
                    sb.AppendLine("If not &" + gridNode.GetVariableName("RowsPerPageLoaded"));
                    sb.AppendLine(string.Format("&{0} = {1}", gridNode.GetVariableName("RowsPerPage"), gridNode.GridSettingsRowsPerPage()));
                    sb.AppendLine("EndIf");
                }
                // This copy comes after the load block for the same grid, so the settings variable
                // receives the loaded or defaulted value. When HasGridSettings is false, no load
                // code is emitted and it copies whatever the rows variable already holds.
                if (gridNode.IsGridSettingsAvailable() && gridNode.RowsPerPageInGridSettings())
                {
                    sb.AppendLine("&" + gridNode.GetVariableName("GridSettingsRowsPerPage") + " = &" + gridNode.GetVariableName("RowsPerPage"));
                }
                // Only SDTGrid and WithBaseTable grids get their Rows property assigned. Grids of
                // other types keep the variable but do not page by it here.
                if (gridNode.GridType == BaseGridNode.GridType_Enum.SDTGrid || gridNode.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
                {
                    sb.AppendLine(gridNode.GetControlName("Grid") + ".Rows = &" + gridNode.GetVariableName("RowsPerPage"));
                }
            }
        }

        // Emits nothing unless the form's generator is v10Upgrade. In that case each LineSeparator
        // node found appends its own start code, in the order the query returns them.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendLineSeparatorUserControlStartCode(StringBuilder sb)
        {
            if (WebFormGenerator == WebFormGenerators_Enum.v10Upgrade)
            {
                foreach (LineSeparatorNode item in base.SelectElements<LineSeparatorNode>("//LineSeparator"))
                {
                    item.AppendStartCode(sb);
                }
            }
        }

        // Adds a Do call to the UserSDTLoad routine for every Attributes node that has an SDT and
        // whose RestoreSDT converts to true. Nodes without an SDT are skipped before RestoreSDT is
        // read.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CodeUpdateAttributesSDTRoutines(StringBuilder sbRefresh)
        {
            foreach (AttributesNode current in base.SelectElements<AttributesNode>(".//Attributes"))
            {
                if (current.SDT != null)
                {
                    // Convert.ToBoolean turns a null value into false. For a string value it
                    // accepts only "True" or "False", ignoring case, and throws FormatException
                    // otherwise.
                    if (Convert.ToBoolean(current.RestoreSDT))
                    {
                        sbRefresh.AppendLine("Do " + current.GetMethodName("UserSDTLoad"));
                    }
                }
            }
        }

        // Acts only on SDTGrid grids that have a user SDT load routine; for any other grid nothing
        // is appended.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendRefreshCodeForGridsBasedOnSDT(StringBuilder sbRefresh, BaseGridNode baseGridNode)
        {
            if (baseGridNode.GridType == BaseGridNode.GridType_Enum.SDTGrid &&
                baseGridNode.HasUserSDTLoad())
            {
                // The blank line separates this grid's block from the code before it; it has no
                // effect on execution.
                sbRefresh.AppendLine();
                sbRefresh.AppendLine("Do " + baseGridNode.GetMethodName("UserSDTLoad"));
                // The load call is always emitted for a qualifying grid, but the grid's own SDT
                // refresh code follows only when the grid allows it and does not sit inside a
                // multiple table. A grid inside a multiple table therefore gets just the load call
                // here.
                if (baseGridNode.CanAppendRefreshCode() && !baseGridNode.IsInsideMultipleTable())
                {
                    baseGridNode.AppendSDTRefreshCode(sbRefresh);
                }
            }
        }

        // Builds the argument list for the two global events that carry data; any other method
        // yields null. For example, if GetVariableName("ModalEventProgramName") returns "PgmN",
        // the cancelled event gets "&PgmN". The confirmed event gets "&PgmN, &" followed by the
        // return-values variable name.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetMethodParameters(MethodDefAttribute method)
        {
            string name = method.Name;
            if (name == "ModalCancelledGlobalEvent")
            {
                return "&" + this.GetVariableName("ModalEventProgramName");
            }
            else if (name == "TransactionConfirmedGlobalEvent")
            {
                return "&" + this.GetVariableName("ModalEventProgramName") + ", &" + this.GetVariableName("ModalEventReturnValues");
            }
            return null;
        }

        // Returns false for every method, whatever attribute is passed.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        // Delegates to the wizard main node returned by GetWizardMainNode. When the form has none,
        // nothing is appended.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendWizardMainStartCode(StringBuilder sb)
        {
            WizardMainNode wizardMainNode = GetWizardMainNode();
            if (wizardMainNode != null)
            {
                wizardMainNode.AppendStartCode(sb);
            }
        }

        // Counts every WizardMain node the query finds. GetWizardMainNode and the methods built on
        // it use only a single one, so a count above 1 means the others get no start code from
        // AppendWizardMainStartCode.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal int GetWizardNodesQuantity()
        {
            return this.SelectElements<WizardMainNode>("//WizardMain").Count();
        }

        // The as cast gives null both when no node matches and when the match is not a
        // WizardMainNode. Callers must check for null.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal WizardMainNode GetWizardMainNode()
        {
            return this.SelectSingleElement("//WizardMain") as WizardMainNode;
        }

        // Picks the wizard SDT variable by precedence. A form inside a wizard uses its own
        // WizardMainSDT variable; otherwise a form that contains a wizard main node uses that
        // node's WizardSDT variable. Null means neither case applies.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetWizardSDTVariableName()
        {
            if (IsInsideWizard())
                return this.GetVariableName("WizardMainSDT");
            // GetWizardMainNode runs its query twice here, once for the test and once for the
            // name. Both calls return the same node only as long as the tree does not change
            // between them.
            if (this.GetWizardMainNode() != null)
                return this.GetWizardMainNode().GetVariableName("WizardSDT");
            return null;
        }
    }
}
