/*
 * Declares the controls, events, subroutines and variables that a web form node contributes to
 * generated code, then emits that code as text lines into StringBuilders. The attribute lists pair
 * a key with the name used in the emitted code, and several events are written against those names
 * (for example "PopOver_UC.ActivateComponent" uses the control named "PopOver_UC"). The private
 * methods walk the node tree: each selects grids, line separators or Attributes nodes and appends
 * code for each match. Paginated grids get code that sets their rows per page. SDT-based grids get
 * refresh code that loads data, updates the grid, toggles the no-results table and then the paging
 * controls. Whether and where each block is written is decided by the flags and properties of each
 * grid.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Resources;
using System.Windows.Forms;

using Artech.Common.Framework.Updates;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers.Controls;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UI;
using Jalnora.SELDAZO.ObjectDesigner.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Mappings;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UI.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Model;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.ExternalProviders;
using Jalnora.SELDAZO.Common.Helpers.CodeParser.ExportImport;
using Artech.Common.Helpers.Ide.SmartParsing;
using Artech.Common.Framework.Structure;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Udm.Framework;
using Artech.Genexus.Common.ColumnBuilders;
using Artech.Genexus.Common.Collections;
using Artech.Genexus.Common.Entities;
using Artech.Udm.Framework.Types;

using LanviRa.Resources;
using LanviRa.Utils;

using VersionAssemblyReference;

using StructureInterfacesAssemblyReference;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Definitions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Definitions.Forms;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common;
using Jalnora.SELDAZO.ObjectDesigner.Interactions;
using Artech.Core.UI.GxUI;
using Jalnora.SELDAZO.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.AdditionalProperties;
using Jalnora.SELDAZO.Common.Helpers.ConditionalEvents;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region control definitions
	// Each ControlDef maps a key to the control name that appears in generated code, such as
	// "ModalWindow" to "K2BT_ModalWindow". The method definitions that follow refer to these names
	// ("K2BT_ModalWindow.OnClose", "K2BT_ConfirmDialog.OnOKClicked"), so renaming a control here
	// without also changing those event names would make them point at a control that is not
	// generated.
	[ControlDef("PopOverSection", ControlType_Enum.Control, ControlVisibilityType_Enum.Generated, "PopOver_Section", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Control, ControlVisibilityType_Enum.Generated, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Generated, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Generated, "ContextHelpUserControl", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Control, ControlVisibilityType_Enum.Generated, "PopOver_UC", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Generated, "PopOver_WC", true)]
	[ControlDef("ModalWindow", ControlType_Enum.Control, ControlVisibilityType_Enum.Generated, "K2BT_ModalWindow", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Generated, "K2BT_ModalWindowComponent", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Control, ControlVisibilityType_Enum.Generated, "K2BT_ConfirmDialog", true)]
	#endregion
	#region method definitions
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Shared, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Shared, "Refresh", false)]
	[MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, "'U_OpenPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, "'U_RefreshPage'", false)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Generated, "GlobalEvents.K2B_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, "'U_WizardConfirm'", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Shared, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Shared, "PopOver_UC.ClearComponent", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Shared, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Shared, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Shared, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Generated, "'ConfirmYes'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Generated, "'ConfirmNo'", true)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Generated, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Generated, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	#endregion
	#region variables definitions
	[VariableDef("Session")]
	[VariableDef("GridState", VariableVisibilityType_Enum.WriteGlobal, "GridState", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.WriteLocal, "GridStateKey", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.WriteLocal, "GridStateFilterValue", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.WriteLocal, "GridColumns", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.WriteLocal, "GridColumn", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.WriteLocal, "GridConfiguration", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.WriteLocal, "CurrentColumn", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.WriteLocal, "FoundColumn", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.WriteLocal, "SavedGridView", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.WriteGlobal, "MultiRowCurrentIndex", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.WriteGlobal, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.WriteGlobal, "ActivityListItem", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.WriteLocal, "ModalEventReturnValues", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.WriteLocal, "ModalEventProgramName", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.WriteLocal, "ColumnTitle", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.WriteLocal, "AttributeName", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.WriteLocal, "GridColumnSelectedByDefault", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.WriteLocal, "ModalWindowOrigin", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.WriteGlobal, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.WriteLocal, "ControlsListItem", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.WriteGlobal, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.WriteLocal, "LineSeparatorControlsListItem", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.WriteLocal, "Window")]
	[VariableDef("Guid")]
	[VariableDef("Message", VariableVisibilityType_Enum.WriteLocal, "Message")]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.WriteLocal, "ServerNowVariable", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.WriteLocal, "ServerDateVariable", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.WriteGlobal, "InCollection", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.WriteLocal, "WizardMainSDT", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.WriteLocal, "WizardData", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.WriteLocal, "WizardStepCompleted", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.WriteLocal, "WizardItemInCollection", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.WriteLocal, "WizardItemIndex", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.WriteLocal, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.WriteLocal, "TrnContextAtt", false)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.WriteLocal, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.WriteLocal, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.WriteLocal, "PopOverSelectedUrl", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.WriteLocal, "HttpRequest")]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.WriteLocal, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.WriteLocal, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.WriteLocal, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("OutFile")]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.WriteLocal, "ConfirmationRequired", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.WriteGlobal, "ConfirmationSubId", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.WriteLocal, "ConfirmMessage", true)]
	#endregion

	#region NodeDefinition decorators

	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	#endregion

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
		#region Private methods

        // Emits start-up code that gives each paginated grid its rows-per-page value: load a
        // stored value, fall back to the designer default, then copy it into the grid settings
        // and, for some grid types, into the grid itself. For example, with Grid = Grid1,
        // RowsPerPage = RPP1, RowsPerPageLoaded = Loaded1 and a designer default of 10, it writes
        // K2BLoadRowsPerPage.Call(&PgmName, !"Grid1", &RPP1, &Loaded1), If not &Loaded1, &RPP1 =
        // 10, EndIf, then the settings copy and Grid1.Rows = &RPP1.
        private void AppendInitializeGridRowsPerPageCode(StringBuilder sb)
        {
            // Grids are handled in the order SelectGrids returns them, so each grid's block of
            // lines appears in that order.
            foreach (BaseGridNode grid in SelectGrids())
            {
                // Both tests must pass; a grid that is not paginated, or that should not load rows
                // per page, gets no lines at all.
                if (!IsPaginatedGrid(grid) || !ShouldLoadRowsPerPage(grid))
                    continue;

                // The grid name goes in as a quoted literal prefixed with "!", while the other two
                // arguments are written as & variables that the call fills in.
                AppendLine(sb, @"K2BLoadRowsPerPage.Call(&PgmName, !""" +
                                        grid.GetPropertyValue<string>("Grid") + @""", &" +
                                        grid.GetPropertyValue("RowsPerPage") + ", &" +
                                        grid.GetPropertyValue("RowsPerPageLoaded") + ")");
                // The fallback applies only when the call reports that nothing was loaded.
                // grid.RowsPerPage is pasted in as raw text, so it has to render as a valid number
                // in the generated code.
                AppendLine(sb, "If not &" + grid.GetPropertyValue("RowsPerPageLoaded"));
                AppendLine(sb, "&" + grid.GetPropertyValue("RowsPerPage") + " = " + grid.RowsPerPage);
                AppendLine(sb, "EndIf");
                // This copy comes after the EndIf, so the settings variable receives either the
                // loaded value or the default.
                AppendLine(sb, "&"+grid.GetPropertyValue("GridSettingsRowsPerPage")+" = &" + grid.GetPropertyValue("RowsPerPage"));

                // Only grids with a base table and SDT grids get a Rows assignment. Other grid
                // types still get the load and settings lines but leave Rows unset.
                if (grid.GridType == BaseGridNode.GridType_Enum.WithBaseTable || grid.GridType == BaseGridNode.GridType_Enum.SDTGrid)
                {
                    AppendLine(sb, grid.GetPropertyValue<string>("Grid") + ".Rows = &" + grid.GetPropertyValue("RowsPerPage"));
                }
            }
        }

        // Writes line separator start code only under the Smart web form generator; with any other
        // generator the method emits nothing.
        private void AppendLineSeparatorUserControlStartCode(StringBuilder sb)
        {
            if (WebFormGenerator == WebFormGenerators_Enum.Smart)
            {
                // "//LineSeparator" selects every LineSeparator node in the tree, each handled in
                // turn by GenerateLineSeparatorUserControlStartEvent.
                foreach (LineSeparatorNode lineSeparator in base.SelectElements("//LineSeparator"))
                {
                    GenerateLineSeparatorUserControlStartEvent(lineSeparator, sb);
                }
            }
        }


        #region CodeUpdate SDTGrid procedures

        // Appends one "Do <UserSDTLoad>" call to the refresh code for each Attributes node found
        // below this node.
        private void CodeUpdateAttributesSDTRoutines(StringBuilder sbRefresh)
        {
            // The ".//" path makes the search relative to this node, unlike the "//" search used
            // for line separators.
            foreach (AttributesNode attributes in base.SelectElements(".//Attributes"))
            {
                // Nodes without a parent and nodes that have a ForeignKey are skipped, so only
                // these kinds of Attributes nodes get a load call.
                if (attributes.ParentNode == null || attributes.ForeignKey != null)
                    continue;

                AppendLine(sbRefresh, "Do " + attributes.GetPropertyValue("UserSDTLoad"));
            }
        }

        // Builds the refresh block for one SDT grid, in a fixed order: optional filter summary,
        // the user load subroutine, default load code, grid update code, no-results toggle, and
        // the paging control update. The no-results check reads the SDT's Count, so it has to come
        // after both load steps.
        private void AppendRefreshCodeForGridsBasedOnSDT(StringBuilder sbRefresh, BaseGridNode baseGridNode)
        {
            // Non-SDT grids and grids flagged to skip return here before anything is written, not
            // even the blank separator line.
            if (baseGridNode.GridType != BaseGridNode.GridType_Enum.SDTGrid || ShouldSkipRefreshCodeForGrid(baseGridNode))
                return;

            // The blank line only separates this grid's block from earlier text in the generated
            // source.
            sbRefresh.AppendLine();
            // The filter summary update comes before the data load.
            if (ShouldUpdateFilterSummaryForGrid(baseGridNode))
            {
                AppendLine(sbRefresh, "Do " + baseGridNode.GetPropertyValue("UpdateFilterSummary"));
            }
            // The user load subroutine call is written for every grid that reaches this point,
            // before any generated load code.
            AppendLine(sbRefresh, "Do " + baseGridNode.GetPropertyValue("UserSDTLoad"));

            // Generated load code is added only when the grid asks for it and has no user load
            // code, so the default load is emitted only when the user has not supplied their own.
            if (ShouldGenerateLoadCodeForGrid(baseGridNode) && !HasUserLoadCode(baseGridNode))
            {
                GenerateLoadCode(baseGridNode, sbRefresh);
            }

            // GridRule decides whether a grid update step is needed and writes it. A blank line
            // precedes it only when it is emitted.
            if (GridRule.ShouldGenerateRefreshCode(baseGridNode))
            {
                sbRefresh.AppendLine();
                GridRule.AppendGridUpdateCode(baseGridNode, sbRefresh);
            }

            // The no-results table is shown only on the first page of an empty collection. With
            // CurrentPage = 1 and Count = 0 it becomes visible; with CurrentPage = 2 and Count =
            // 0, or with any non-empty collection, it is hidden.
            if (ShouldGenerateFetchCodeForGrid(baseGridNode))
            {
                AppendLine(sbRefresh, "If &" + baseGridNode.GetPropertyValue("CurrentPage") + " = 1 and &" + baseGridNode.GetPropertyValue("SDTVariable") + ".Count = 0");
                {
                    // The braces around these calls only group the emitted branch lines; they add
                    // no scope to the generated text.
                    AppendLine(sbRefresh, baseGridNode.GetPropertyValue("NoResultsFoundTableName") + ".Visible = True");
                }
                AppendLine(sbRefresh, "Else");
                {
                    AppendLine(sbRefresh, baseGridNode.GetPropertyValue("NoResultsFoundTableName") + ".Visible = False");
                }
                AppendLine(sbRefresh, "EndIf");
            }

            // The paging controls are updated last, after loading and the no-results check, so
            // they reflect the data just loaded.
            if (ShouldUpdateControlForGrid(baseGridNode))
            {
                AppendLine(sbRefresh, "Do " + baseGridNode.GetPropertyValue("UpdatePagingControls"));
            }
        }


        #endregion
		#endregion
	}
}
