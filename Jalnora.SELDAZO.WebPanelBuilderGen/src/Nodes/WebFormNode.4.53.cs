/*
 * Emits generated procedural source text (with &-prefixed variables, Do calls and If/EndIf blocks)
 * for a web form node, each method writing lines into a StringBuilder supplied by its caller. The
 * methods look up child nodes with path queries (grids, line separators, Attributes nodes,
 * WizardMain nodes) and either write lines themselves or hand the same builder to those nodes to
 * write their own parts. The generated program follows the order of the AppendLine calls, so
 * reordering them reorders the emitted code. The two interface members return fixed values.
 */
#region Imports

using System;
using System.IO;
using System.Text;

using Jalnora.Architecture.Common.Properties;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Helpers.FileFilter;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Resources;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.DataSelectors;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Helpers.WebComponent;
using Jalnora.SELDAZO.Common.SELDAZOSerialization;
using Jalnora.SELDAZO.Common.Nodes;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Normalization;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Rules;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebComponents;
using Jalnora.Packages.Genexus.Common;
using Jalnora.Udm.Framework;
using Jalnora.Common.Properties;

using LanviRa.Resources;
using LanviRa.Utils;
using Access = Jalnora.Udm.Framework.Access;
using File = System.IO.File;
using StringUtil = Jalnora.Packages.Genexus.Common.CodeGeneration.StringUtil;
using Jalnora.Udm.Framework.Catalogs;
using Jalnora.Common.Properties.Categories;
using Jalnora.Common.Properties.TypeDescriptor;
using Jalnora.Udm.Framework.UDMRelationships;
using Jalnora.Common.Helpers;

#endregion


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// WebPanel
	/// </summary>
    [NodeDefinitionAttribute("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons),
        CaptionProperties = "Title", InternalNameVisible = false)]
	

    [MethodDefAttribute("Start", MethodType_Enum.Server, MethodVisibilityType_Enum.Private, "Start")]
    [MethodDefAttribute("Refresh", MethodType_Enum.Server, MethodVisibilityType_Enum.Private,("Refresh"))]
    #region Wizard Methods
    [MethodDefAttribute("UserWizardConfirm", MethodType_Enum.SubmitNoServer, MethodVisibilityType_Enum.User, ("'U_WizardConfirm'"), KeepUserParameters = true)]
    [MethodDefAttribute("GlobalWizardConfirm", MethodType_Enum.Server, MethodVisibilityType_Enum.Event, "GlobalEvents.SELDAZO_WizardConfirm", KeepUserParameters = true)]
    #endregion

    #region OpenPage methods
    [MethodDefAttribute("StartPage", MethodType_Enum.SubmitNoServer, MethodVisibilityType_Enum.User, ("'U_StartPage'"))]
    [MethodDefAttribute("RefreshPage", MethodType_Enum.SubmitNoServer, MethodVisibilityType_Enum.User, ("'U_RefreshPage'"))]
    [MethodDefAttribute("OpenPage", MethodType_Enum.SubmitNoServer, MethodVisibilityType_Enum.User, ("'U_OpenPage'"))]
    #endregion
    #region PopOver methods
    [MethodDefAttribute("PopOverActivateComponent", MethodType_Enum.Server, MethodVisibilityType_Enum.Private, ("PopOver_UC.ActivateComponent"), KeepUserParameters = true)]
    [MethodDefAttribute("PopOverClearComponent", MethodType_Enum.Server, MethodVisibilityType_Enum.Private, ("PopOver_UC.ClearComponent"), KeepUserParameters = true)]
    #endregion
    #region ConditionalConfirm
    [MethodDefAttribute("ConfirmNo", MethodType_Enum.Server, MethodVisibilityType_Enum.Event, ("'ConfirmNo'"), KeepUserParameters = true)]
    [MethodDefAttribute("ConfirmYes", MethodType_Enum.Server, MethodVisibilityType_Enum.Event, ("'ConfirmYes'"), KeepUserParameters = true)]
    #endregion
    #region Controls
    [ControlDefAttribute("PopOverUserControlName", ControlType_Enum.WebControl, ControlVisibilityType_Enum.User, ("PopOver_UC"), KeepUserImplementation = true)]
    [ControlDefAttribute("PopOverWebComponent", ControlType_Enum.WebControl, ControlVisibilityType_Enum.User,"PopOver_WC", KeepUserImplementation = true)]
    [ControlDefAttribute("PopOverSection", ControlType_Enum.WebControl, ControlVisibilityType_Enum.User, "PopOver_Section", KeepUserImplementation = true)]
    #endregion
    #region PopUp ControlDefAttribute
    [ControlDefAttribute("Section_CondConf_Dialog", ControlType_Enum.WebControl, ControlVisibilityType_Enum.User, ("Section_CondConf_Dialog"), KeepUserImplementation = true)]
    [ControlDefAttribute("Section_CondConf_DialogInner", ControlType_Enum.WebControl, ControlVisibilityType_Enum.User, ("Section_CondConf_Dialog_Inner"), KeepUserImplementation = true)]
    [ControlDefAttribute("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.WebControl, ControlVisibilityType_Enum.User, ("Table_LineSeparator_ContextHelp_Container"), KeepUserImplementation = true)]
    [ControlDefAttribute("Confirm_Hidden_ActionsTable", ControlType_Enum.WebControl, ControlVisibilityType_Enum.User, ("Confirm_Hidden_ActionsTable"), KeepUserImplementation = true)]
    [ControlDefAttribute("ButtonConfirmNo", ControlType_Enum.WebControl, ControlVisibilityType_Enum.User, ("I_ButtonConfirmNo"), KeepUserImplementation = true)]
    [ControlDefAttribute("ButtonConfirmYes", ControlType_Enum.WebControl, ControlVisibilityType_Enum.User, ("I_ButtonConfirmYes"), KeepUserImplementation = true)]
    [ControlDefAttribute("TableConditionalConfirm", ControlType_Enum.WebControl, ControlVisibilityType_Enum.User, ("TableConditionalConfirm"), KeepUserImplementation = true)]
    [ControlDefAttribute("LineSeparatorUserControl", ControlType_Enum.WebControl, ControlVisibilityType_Enum.User, ("LineSeparatorUserControl"), KeepUserImplementation = true)]
    [ControlDefAttribute("ContextHelpUserControl", ControlType_Enum.WebControl, ControlVisibilityType_Enum.User, ("ContextHelpUserControl"), KeepUserImplementation = true)]
    #endregion

    #region Variables
    [VariableDefAttribute("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", KeepUserImplementation = false)]
    [VariableDefAttribute("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", KeepUserImplementation = false)]

    [VariableDefAttribute("Message", VariableVisibilityType_Enum.Private, "Message", KeepUserImplementation = false)]
    [VariableDefAttribute("Window", VariableVisibilityType_Enum.Private, "Window", KeepUserImplementation = false)]

    [VariableDefAttribute("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", KeepUserImplementation = false)]
    [VariableDefAttribute("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", KeepUserImplementation = true)]
    [VariableDefAttribute("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", KeepUserImplementation = true)]
    [VariableDefAttribute("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", KeepUserImplementation = true)]
    [VariableDefAttribute("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", KeepUserImplementation = true)]
    [VariableDefAttribute("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", KeepUserImplementation = true)]
    [VariableDefAttribute("GridState", VariableVisibilityType_Enum.User, "GridState", KeepUserImplementation = true)]
    [VariableDefAttribute("ActivityLogProperty")]
    [VariableDefAttribute("ActivityLogProperties")]


    [VariableDefAttribute("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", KeepUserImplementation = true)]
    [VariableDefAttribute("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", KeepUserImplementation = true)]
    [VariableDefAttribute("WizardData", VariableVisibilityType_Enum.Private, "WizardData", KeepUserImplementation = true)]
    [VariableDefAttribute("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", KeepUserImplementation = true)]
    [VariableDefAttribute("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", KeepUserImplementation = true)]

    #region PopUp Variables

    [VariableDefAttribute("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", KeepUserImplementation = true)]
    [VariableDefAttribute("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", KeepUserImplementation = true)]
    [VariableDefAttribute("ContextualHelpControlsList", VariableVisibilityType_Enum.User, "ControlsList", KeepUserImplementation = true)]
    [VariableDefAttribute("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", KeepUserImplementation = true)]


    [VariableDefAttribute("ConfirmationSubId", VariableVisibilityType_Enum.User, "ConfirmationSubId", KeepUserImplementation = true)]
    [VariableDefAttribute("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", KeepUserImplementation = true)]
    #endregion

    #region ActivityLog Variables

    [VariableDefAttribute("ActivityList", VariableVisibilityType_Enum.User, "ActivityList", KeepUserImplementation = true)]
    [VariableDefAttribute("ActivityListItem", VariableVisibilityType_Enum.User, "ActivityListItem", KeepUserImplementation = true)]
    [VariableDefAttribute("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", KeepUserImplementation = true)]
    [VariableDefAttribute("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", KeepUserImplementation = true)]
    [VariableDefAttribute("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", KeepUserImplementation = true)]
    [VariableDefAttribute("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", KeepUserImplementation = true)]
    [VariableDefAttribute("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", KeepUserImplementation = true)]


    [VariableDefAttribute("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", KeepUserImplementation = true)]

    [VariableDefAttribute("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", KeepUserImplementation = true)]
    [VariableDefAttribute("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", KeepUserImplementation = true)]


    #region SELDAZOFilters and MultipleFilters

    [VariableDefAttribute("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}", KeepUserImplementation = true)]
    [VariableDefAttribute("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}", KeepUserImplementation = true)]
    [VariableDefAttribute("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", KeepUserImplementation = true)]
    #endregion


    [VariableDefAttribute("InCollection", VariableVisibilityType_Enum.User, "InCollection", KeepUserImplementation = true)]
    [VariableDefAttribute("MultiRowCurrentIndex", VariableVisibilityType_Enum.User, "MultiRowCurrentIndex", KeepUserImplementation = true)]
    [VariableDefAttribute("LineSeparatorControlsList", VariableVisibilityType_Enum.User, "LineSeparatorControlsList", KeepUserImplementation = true)]
    [VariableDefAttribute("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", KeepUserImplementation = true)]
    #endregion
    #endregion
	

	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IDynamicVariablesGenerator, IHTMLFormProcessor, IPopOverGenerator
	{
        // For each grid that both has a rows-per-page setting and allows the user to select it,
        // emits a block that loads a saved row count, falls back to the grid's design-time value
        // when nothing was loaded, and copies the result into the grid settings variable. For
        // base-table and SDT grids it also copies the result into the grid's Rows. Grids that fail
        // either check contribute no lines.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AppendInitializeGridRowsPerPageCode(StringBuilder sb)
        {
            // Blocks are emitted in the order SelectGrids returns the grids, one block per
            // qualifying grid.
            foreach (BaseGridNode grid in SelectGrids())
            {
                // Both checks must pass: a grid with a rows-per-page setting but without user
                // selection is skipped like a grid that has no setting at all.
                if (!grid.HasRowsPerPage)
                {
                    continue;
                }
                if (!grid.AllowsRowsPerPageSelection)
                {
                    continue;
                }

                // The grid control name is written as a !"..." literal, while the row count and
                // the loaded flag are & variables named by the grid's properties. For example, the
                // properties Grid="GridA", RowsPerPage="RPP" and RowsPerPageLoaded="RPPLoaded"
                // give SELDAZOLoadRowsPerPage.Call(&PgmName, !"GridA", &RPP, &RPPLoaded).
                AppendLine(sb, "SELDAZOLoadRowsPerPage.Call(&PgmName, !\"" + grid.GetPropertyValue("Grid") + "\", &" + grid.GetPropertyValue("RowsPerPage") + ", &" + grid.GetPropertyValue("RowsPerPageLoaded") + ")");
                AppendLine(sb, "If not &" + grid.GetPropertyValue("RowsPerPageLoaded"));
                // The numeric design value is written inline, for example RowsPerPage 10 gives
                // "&RPP = 10". The assignment sits inside the If-not-loaded block, so a loaded
                // value is not overwritten.
                AppendLine(sb, String.Format("&{0} = {1}", grid.GetPropertyValue("RowsPerPage"), grid.RowsPerPage));
                AppendLine(sb, "EndIf");
                // This line is emitted outside the If block, so the settings variable receives the
                // row count whether it came from the load call or from the design-time default.
                AppendLine(sb, "&" + grid.GetPropertyValue("GridSettingsRowsPerPage") + " = &" + grid.GetPropertyValue("RowsPerPage"));

                // Only WithBaseTable and SDTGrid grids get a Rows assignment, and both branches
                // write the same line. Grids of any other type stop after the settings variable.
                if (grid.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
                {
                    AppendLine(sb, grid.GetPropertyValue("Grid") + ".Rows = &" + grid.GetPropertyValue("RowsPerPage"));
                }
                else if (grid.GridType == BaseGridNode.GridType_Enum.SDTGrid)
                {
                    AppendLine(sb, grid.GetPropertyValue("Grid") + ".Rows = &" + grid.GetPropertyValue("RowsPerPage"));
                }
            }
        }

        // Emits nothing unless ShouldGenerateLineSeparatorUserControl returns true. When it does,
        // the list variable is assigned a new collection first, and then each LineSeparator node
        // appends its own start code after that assignment.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AppendLineSeparatorUserControlStartCode(StringBuilder sb)
        {
            if (ShouldGenerateLineSeparatorUserControl())
            {
                AppendLine(sb, String.Format("&{0} = new()", GetVariableName("LineSeparatorControlsList")));
                // The path starts with "//", so it matches LineSeparator elements anywhere in the
                // document, not only those under this node. With no matches, only the new() line
                // is emitted.
                foreach (LineSeparatorNode lineSeparatorNode in base.SelectElements("//LineSeparator"))
                {
                    lineSeparatorNode.AppendLineSeparatorUserControlStartCode(sb);
                }
            }
        }

        // Writes one "Do" call into the refresh code for each Attributes node under this node that
        // has an attribute and a user load configuration. The path starts with ".//", so the
        // search is limited to this node's descendants.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CodeUpdateAttributesSDTRoutines(StringBuilder sbRefresh)
        {
            // this function appends code for attributes SDT routines
            foreach (AttributesNode attributesNode in this.SelectElements(".//Attributes"))
            {
                // Nodes without an attribute are skipped before their load configuration is read.
                if (attributesNode.Attribute == null)
                {
                    continue;
                }
                if (!attributesNode.SDTLoadConfiguration.HasUserLoad)
                {
                    continue;
                }
                // The leading \r\n puts a blank line before each call. For example, a UserSDTLoad
                // value "LoadAttrs" gives an empty line followed by "Do LoadAttrs".
                AppendLine(sbRefresh, String.Format("\r\nDo {0}", attributesNode.GetPropertyValue("UserSDTLoad")));
            }
        }

        // Writes the refresh sequence for one grid. The emitted order is filter code, the filter
        // summary update, the user load call, sort code, pagination code, the no-results toggle
        // and the paging-control update. Each step after the load call depends on its own flag, so
        // a grid can produce anything from the single Do line up to the full sequence.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CodeUpdateSDTRoutines(StringBuilder sbRefresh, BaseGridNode baseGridNode)
        {
            // Grids that are not SDT grids, and SDT grids backed by a data provider, return before
            // anything is written, not even the blank line.
            if (baseGridNode.GridType != BaseGridNode.GridType_Enum.SDTGrid)
            {
                return;
            }
            if (baseGridNode.IsSDTDataProvider)
            {
                return;
            }

            // Every grid that passes both checks starts its section with a blank line.
            sbRefresh.AppendLine();
            if (baseGridNode.HasFilters)
            {
                baseGridNode.AppendFiltersSDTRoutineCode(sbRefresh);
            }
            if (baseGridNode.HasFilterSummary)
            {
                AppendLine(sbRefresh, "Do " + baseGridNode.GetPropertyValue("UpdateFilterSummary"));
            }

            // The user load call is emitted for every qualifying grid, with no flag controlling
            // it.
            AppendLine(sbRefresh, "Do " + baseGridNode.GetPropertyValue("UserSDTLoad"));
            // Sort code is emitted only when the grid has orders and the order is not chosen by
            // the user.
            if (baseGridNode.HasOrders && !baseGridNode.IsOrderedByUser)
            {
                baseGridNode.AppendOrderSDTRoutineCode(sbRefresh);
            }
            // Pagination code gets its own blank line before it.
            if (baseGridNode.HasPagination)
            {
                sbRefresh.AppendLine();
                baseGridNode.AppendPaginationSDTRoutineCode(sbRefresh);
            }
            if (baseGridNode.HasNoResultsFoundTable)
            {
                // For example, CurrentPage="Page", SDTVariable="Items" and
                // NoResultsFoundTableName="TblNoResults" give "If &Page = 1 and &Items.Count = 0"
                // and then TblNoResults.Visible = True. The table is shown only when the first
                // page has an empty collection, and the Else branch hides it in every other case,
                // including a later page that is empty.
                AppendLine(sbRefresh, "If &" + baseGridNode.GetPropertyValue("CurrentPage") + " = 1 and &" + baseGridNode.GetPropertyValue("SDTVariable") + ".Count = 0");
                AppendLine(sbRefresh, baseGridNode.GetPropertyValue("NoResultsFoundTableName") + ".Visible = True");
                AppendLine(sbRefresh, "Else");
                AppendLine(sbRefresh, baseGridNode.GetPropertyValue("NoResultsFoundTableName") + ".Visible = False");
                AppendLine(sbRefresh, "EndIf");
            }
            // The paging-control update is emitted only for a positive RowsPerPage, so a grid with
            // 0 rows per page gets no such call.
            if (baseGridNode.RowsPerPage > 0)
            {
                AppendLine(sbRefresh, "Do " + baseGridNode.GetPropertyValue("UpdatePagingControls"));
            }
        }

        // Returns null for every method definition passed in, whatever its name or type.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        // Returns false for every method definition passed in. The KeepUserParameters values set
        // on the class's MethodDef attributes are not read here.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        // Hands the builder to the first WizardMain node, which writes the code that fills the
        // wizard main SDT. When the form has no WizardMain node, nothing is written.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AppendWizardMainStartCode(StringBuilder sb)
        {
            // Append code for wizard main SDT filling in Start routine
            WizardMainNode wizardMainNode = GetWizardMainNode();
            if (wizardMainNode != null)
            {
                wizardMainNode.AppendCodeFillWizardMainSDT(sb);
            }
        }

        // Counts WizardMain elements anywhere in the document, because the path starts with "//".
        // The result is 0 when there are none.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal int GetWizardNodesQuantity()
        {
            return base.SelectElements("//WizardMain").Count;
        }

        // Uses the same path as the count but returns only the first match. The "as" cast gives
        // null both when nothing matches and when the match is not a WizardMainNode.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal WizardMainNode GetWizardMainNode()
        {
            return SelectSingleElement("//WizardMain") as WizardMainNode;
        }

	}
}
