/*
 * Generates source text for the web form's generated events and answers questions about the node
 * tree, appending lines to a StringBuilder that the caller owns and passes in. Grid, attributes
 * and line-separator nodes are found with path queries: "//" paths search the whole tree, while
 * ".//" searches only below this node. Each append method writes either its full block or nothing,
 * depending on flags read from the nodes, so callers control the order of the blocks. The wizard
 * helpers locate the first WizardMain node and hand work to it or read its SDT name.
 */
using System;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using Artech.Architecture.UI.Framework.Wizards;
    using Artech.Architecture.UI.Framework.Wizards.Pages;
    using Artech.Architecture.UI.Framework.Services;
    using Artech.Architecture.Common.Describers;
    using Artech.Architecture.Common.Entities;
    using Artech.Architecture.Common.Enums;
    using Artech.Architecture.Common.Events;
    using Artech.Architecture.Common.Objects;
    using Artech.Architecture.Common.Properties;
    using Artech.Architecture.Common.Services;
    using Artech.Genexus.Common;
    using Artech.Genexus.Common.Dialogs;
    using Artech.Genexus.Common.Objects;
    using Artech.Udm.Framework;
    using Artech.Udm.Framework.References;
    using Jalnora.SELDAZO.ObjectDesigner;
    using Jalnora.SELDAZO.ObjectDesigner.Commands;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Generator.Conventions;
    using Jalnora.SELDAZO.ObjectDesigner.Generator.Utils;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.CodeParseHelper;
    using Artech.Common.Helpers;
    using Jalnora.SELDAZO.Common.Helpers.Packages;
    using Jalnora.SELDAZO.Common.Extensibility.Packages;
    using Jalnora.SELDAZO.Common.Helpers.Infrastructure;
    using Jalnora.SELDAZO.Common.Log;
    using Jalnora.SELDAZO.Common.Packages;
    using Jalnora.SELDAZO.ObjectDesigner.Generator.Generators.Helpers;
    using Jalnora.SELDAZO.ObjectDesigner.Generator.Generators.WebPanel;
    using Jalnora.SELDAZO.ObjectDesigner.Helpers.Security;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.ObjectDesigner.UDM.SDT;
    using Jalnora.SELDAZO.Packages.Editors.UI.Helpers;
    using Jalnora.SELDAZO.Common.Helpers.Models;
    using Jalnora.SELDAZO.ObjectDesigner.Helpers.Wizards.WebControlConfiguration;
    using Jalnora.SELDAZO.ObjectDesigner.Helpers.Languages;
    using Jalnora.SELDAZO.ObjectDesigner.Editors.UI.Model;
    using Jalnora.SELDAZO.ObjectDesigner.Helpers.PopOverGenerator;
    using Jalnora.SELDAZO.ObjectDesigner.Helpers.PublicAPI;
    using Jalnora.SELDAZO.ObjectDesigner.Interop.Helpers;
    using Jalnora.SELDAZO.ObjectDesigner.Module;
    using Jalnora.SELDAZO.ObjectDesigner.Helpers.Wizard;
    using Jalnora.SELDAZO.Common.Helpers.PopOver;
    using Jalnora.SELDAZO.ObjectDesigner.Helpers.Wizards;
    using Jalnora.SELDAZO.ObjectDesigner.Model.Nodes.Layouts;
    using Artech.Architecture.UI.Framework.UIActions;
    using Jalnora.SELDAZO.ObjectDesigner.Helpers;
    using Artech.Common.Framework.Backup.Helpers;
    using Artech.Common.Helpers.FileSystem;
    using Artech.Genexus.Common.Parts;
    using Artech.Common.Framework.Backup;
    using Artech.Architecture.Common.Locations;
    using Artech.Architecture.UI.Framework.Helper.SaveAs;
    using Artech.Architecture.UI.Framework.UIActionsFramework;
    using Artech.Architecture.UI.Framework.UIActionsFramework.Arguments;
    using Artech.Genexus.Common.Types;
    using Artech.Common.Framework;
    using System.Resources;
    using Artech.Architecture.Common.Packages;
    using LanviRa.Resources;
    using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
    using Jalnora.SELDAZO.ObjectDesigner.Model.Nodes.EventNodes;
    using System.Text;
    using Jalnora.SELDAZO.Common.Helpers.WebControlConfiguration;
    using Jalnora.SELDAZO.ObjectDesigner.Helpers.Members.Wizards;
    using Artech.Architecture.Common.Web;
    using Jalnora.SELDAZO.Common.Helpers.Validation;

    // The node definition and the Control, Method and Variable declarations register names that
    // the form's generated code uses, such as the confirm buttons, the pop-over component and the
    // grid-state and wizard variables. In several declarations the fourth argument differs from
    // the first, for example StepCompleted and WizardStepCompleted, so the first argument cannot
    // be assumed to equal the emitted name.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons),InternalNameVisible=false, CaptionProperties="Title")]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Generic, ControlVisibilityType_Enum.Private, "Section_CondConf_Dialog_Inner", true)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.Generic, ControlVisibilityType_Enum.Private, "TableConditionalConfirm", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Generic, ControlVisibilityType_Enum.Private, "LineSeparatorUserControl", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Generic, ControlVisibilityType_Enum.Private, "ContextHelpUserControl", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Standard, "PopOver_UC.ClearComponent", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2B_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Standard, "PopOver_UC.ActivateComponent", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Generic, ControlVisibilityType_Enum.Private, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Generic, ControlVisibilityType_Enum.Private, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Generic, ControlVisibilityType_Enum.Private, "PopOver_Section", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Generic, ControlVisibilityType_Enum.Private, "PopOver_WC", true)]
    [ControlDef("ButtonConfirmYes", ControlType_Enum.Generic, ControlVisibilityType_Enum.Private, "I_ButtonConfirmYes", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.Generic, ControlVisibilityType_Enum.Private, "I_ButtonConfirmNo", true)]
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.Generic, ControlVisibilityType_Enum.Private, "Section_CondConf_Dialog", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Generic, ControlVisibilityType_Enum.Private, "PopOver_UC", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
    [MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
    [MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Public, "TrnContextAtt", false)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Public, "GridStateKey", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Public, "TrnContext", false)]
    [VariableDef("Window", VariableVisibilityType_Enum.Public, "Window", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.Public, "Message", false)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Private, "GridState", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Public, "WizardData", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Public, "WizardStepCompleted", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Public, "ServerNowVariable", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Public, "GridStateFilterValue", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Public, "ServerDateVariable", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Public, "ConfirmMessage", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Private, "ControlsList", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Private, "ConfirmationSubId", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Private, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Private, "ActivityListItem", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Public, "ControlsListItem", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Private, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Private, "InCollection", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Public, "HttpRequest", false)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Private, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Public, "LineSeparatorControlsListItem", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Public, "GridColumn", true)]
    [VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Public, "K2BFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Public, "GridColumnSelectedByDefault", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Public, "AttributeName", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Public, "ColumnTitle", true)]
    [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Public, "K2BFilterValuesSDTItem_{InternalName}", true)]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Standard, "Refresh", false)]
    [MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Standard, "Start", false)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Public, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Public, "ConfirmationRequired", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Public, "WizardItemIndex", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Public, "WizardMainSDT", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Public, "WizardItemInCollection", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Public, "PopOverControls", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Public, "GridColumns", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Public, "CurrentColumn", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Public, "FoundColumn", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Public, "PopOverControlsItem", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Public, "PopOverSelectedUrl", true)]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator,IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator,INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        #region Private Methods
        // Emits code that restores a grid's saved rows-per-page setting before the grid is shown.
        // With Grid = G, RowsPerPage = R, RowsPerPageLoaded = L, GridSettingsRowsPerPage = S and
        // ShowRows = 20, the output is: K2BLoadRowsPerPage.Call(&PgmName, !"G", &R, &L), If not
        // &L, &R = 20, EndIf, &S = &R, and then G.Rows = &R for base-table and SDT grids.
        private void AppendInitializeGridRowsPerPageCode(StringBuilder sb)
        {
            foreach (BaseGridNode grid in SelectGrids())
            {
                // Only grids that are both cached and scrollers get this block; every other grid
                // produces no output here.
                if (grid.IsCached && grid.IsScroller)
                {
                    AppendLine(sb, "K2BLoadRowsPerPage.Call(&PgmName, !\"" + grid.Grid + "\", &" + grid.RowsPerPage + ", &" + grid.RowsPerPageLoaded + ")");
                    // If no stored value was loaded, the grid's design-time ShowRows becomes the
                    // default, so R always holds a value before it is copied.
                    AppendLine(sb, "If not &" + grid.RowsPerPageLoaded);
                    AppendLine(sb, string.Format("&{0} = {1}", grid.RowsPerPage, grid.ShowRows));
                    AppendLine(sb, "EndIf");
                    // The settings variable is set after the fallback, so it receives the value
                    // actually in effect, whether loaded or defaulted.
                    AppendLine(sb, "&" + grid.GridSettingsRowsPerPage + " = &" + grid.RowsPerPage);
                    // Only base-table and SDT grids get a Rows assignment; other grid types keep
                    // only the variable values.
                    if (grid.Type == BaseGridNode.GridType_Enum.WithBaseTable || grid.Type == BaseGridNode.GridType_Enum.SDTGrid)
                    {
                        AppendLine(sb, grid.Grid + ".Rows = &" + grid.RowsPerPage);
                    }
                }
            }
        }
        // Adds each line separator's default start code, but only when WebFormGenerator equals its
        // enum default; any other generator value makes this method append nothing.
        private void AppendLineSeparatorUserControlStartCode(StringBuilder sb)
        {
            if (WebFormGenerator == default(WebFormGenerators_Enum))
            {
                // The "//" path searches the whole tree, so line separators anywhere in the
                // document are included, each adding its own code in turn.
                foreach (LineSeparatorNode lineSeparatorNode in SelectElements("//LineSeparator"))
                {
                    lineSeparatorNode.AppendLineSeparatorDefaultStartCode(sb);
                }
            }
        }

        // Adds a call to the user load routine of every Attributes node below this form that has
        // an SDT with loading enabled.
        private void CodeUpdateAttributesSDTRoutines(StringBuilder sbRefresh)
        {
            foreach (AttributesNode attributesNode in this.SelectElements(".//Attributes"))
            {
                // Attributes nodes with no SDT are skipped before SDTLoad is read.
                if (attributesNode.SDT != null)
                {
                    if (attributesNode.SDTLoad.Enabled)
                    {
                        // AppendFormat puts the line break before the call and adds none after it,
                        // unlike AppendLine. With UserSDTLoad = 'LoadX' the text added is a
                        // newline followed by Do 'LoadX'.
                        sbRefresh.AppendFormat("\r\nDo {0}", attributesNode.UserSDTLoad);
                    }
                }
            }
        }

        // Builds the refresh steps for one SDT grid that this code loads itself. The order is:
        // filter values, filter summary, user load, row selection, ordered combo, empty-result
        // table and paging. Filters are in place before the load runs, and the steps after the
        // load read the collection it filled.
        private void CodeUpdateSDTRoutines(StringBuilder sbRefresh, BaseGridNode baseGridNode)
        {
            // Grids of any other type, and SDT grids the user loads, get no refresh code at all,
            // not even the leading blank line.
            if (baseGridNode.Type != BaseGridNode.GridType_Enum.SDTGrid || baseGridNode.LoadedByUser)
            {
                return;
            }
            sbRefresh.AppendLine();
            if (baseGridNode.WithFilter)
            {
                AppendFilterValuesCode(baseGridNode, sbRefresh);
            }
            if (baseGridNode.ShowFilterSummary)
            {
                AppendLine(sbRefresh, "Do " + baseGridNode.UpdateFilterSummary);
            }
            AppendLine(sbRefresh, "Do " + baseGridNode.UserSDTLoad);
            // Row selection code is added only when selected rows are not kept. When
            // KeepSelectedRows is set, this method writes no selection code.
            if (baseGridNode.WithRowSelection && !baseGridNode.KeepSelectedRows)
            {
                AppendRowSelectionCode(baseGridNode, sbRefresh);
            }
            if (baseGridNode.WithOrderedCombo)
            {
                sbRefresh.AppendLine();
                AppendOrderedComboCode(baseGridNode, sbRefresh);
            }
            if (baseGridNode.NoResultFoundMessageEnabled)
            {
                // The no-results table shows only when the first page is empty. If page 3 comes
                // back empty, the Else branch hides the table.
                AppendLine(sbRefresh, "If &" + baseGridNode.CurrentPage + " = 1 and &" + baseGridNode.SDTVariable + ".Count = 0");
                AppendLine(sbRefresh, baseGridNode.NoResultsFoundTableName + ".Visible = True");
                AppendLine(sbRefresh, "Else");
                AppendLine(sbRefresh, baseGridNode.NoResultsFoundTableName + ".Visible = False");
                AppendLine(sbRefresh, "EndIf");
            }
            // Paging controls are updated only when ShowRows is positive, so a grid with ShowRows
            // of 0 gets no paging update.
            if (baseGridNode.ShowRows > 0)
            {
                AppendLine(sbRefresh, "Do " + baseGridNode.UpdatePagingControls);
            }
        }

        #endregion
        
        #region ISelectWebformGenerator implementation
        // Returns null for every method passed in, without reading the argument.
        public string GetMethodParameters(Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute method)
        {
            return default;
        }

        // Returns false for every method passed in, without reading the argument.
        public bool KeepUserParameters(Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute method)
        {
            return default;
        }
        #endregion

        #region Private Methods

        // Passes the builder to the form's first WizardMain node to append its start code. When
        // the form has no such node, nothing is appended.
        private void AppendWizardMainStartCode(StringBuilder sb)
        {
            WizardMainNode wizardMainNode = GetWizardMainNode();

            if (wizardMainNode != null)
            {
                wizardMainNode.AppendWizardMainStartCode(sb);
            }
        }

        #endregion

        #region API

        // Counts every WizardMain element in the whole tree, so nested wizards are included in the
        // total.
        internal int GetWizardNodesQuantity()
        {
            return Linq.CountListGen(SelectElements("//WizardMain"));
        }

        // Returns the first WizardMain element in the tree. The result is null when there is none,
        // or when the match is not a WizardMainNode, because the "as" cast yields null.
        internal WizardMainNode GetWizardMainNode()
        {
            return SelectFirst("//WizardMain") as WizardMainNode;
        }

        // Inside a wizard, the name comes from the WizardMainSDT member. Otherwise it is the first
        // WizardMain node's WizardSDT, or null when the form has no wizard.
        private string GetWizardSDTVariableName()
        {
            if (IsInsideWizard())
            {
                return WizardMainSDT;
            }

            // GetWizardMainNode runs twice here, so the tree is searched twice when a wizard node
            // exists.
            return GetWizardMainNode() != null ? GetWizardMainNode().WizardSDT : null;
        }

        #endregion
    }
}
