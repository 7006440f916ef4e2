/*
 * Adds grid behaviour to the designer's grid node, working from the per-grid controls, variables
 * and events that the class attributes declare. During grid refresh it emits code that fills a
 * totals collection from the aggregated columns. It yields form variables and runtime
 * column-selection entries that depend on the export, freeze-titles, paging, totals and
 * row-selection settings, and then passes on the base class's items. ExportHelperCode,
 * ExportGenerator and GetObjectGenerators share the lazily created _exportObject and
 * _exportGenerator, so the export generator always wraps the same export object the helper
 * returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Interop.NodePlugins;
using Jalnora.Architecture.Common.Objects.Code;
using Jalnora.Architecture.Common.Source;
using Jalnora.Genexus.Common;
using Jalnora.Common.Diagnostics;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Grids;
using Jalnora.Common.Exceptions;
using Jalnora.Common.Helpers;
using Jalnora.SELDAZO.Common.BusinessAnalysisView;
using Jalnora.SELDAZO.Common.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Every control, variable and method name template here contains {InternalName}. For a grid
    // whose internal name is Orders, the totals container would read GridTotalsUC_Orders once the
    // placeholder is filled. Events and subroutines are wrapped in single quotes by the '\''
    // concatenation. OrderByUCClick and OnLineActivateEvent are left unquoted because they name
    // control events in Control.Event form.
    [NodeDefinition("Grid", InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true
        , IconResourceString = "LanviRa.Resources.Icons, Grid"
        , IconAssembly = typeof(LanviRa.Resources.Icons)
        )]
    [ControlDef("OverflowMenuUC", ControlType = ControlType_Enum.ContainerDiv, VisibilityType = ControlVisibilityType_Enum.GeneratedDesign, ControlInternalName = "OverflowMenuUC_{InternalName}", AddNodeInInferedGrids = false)]
    [ControlDef("GridFiltersUC", ControlType = ControlType_Enum.ContainerDiv, VisibilityType = ControlVisibilityType_Enum.GeneratedDesign, ControlInternalName = "GridFiltersUC_{InternalName}", AddNodeInInferedGrids = false)]
    [ControlDef("GridTotalsUC", ControlType = ControlType_Enum.ContainerDiv, VisibilityType = ControlVisibilityType_Enum.GeneratedDesign, ControlInternalName = "GridTotalsUC_{InternalName}", AddNodeInInferedGrids = false)]
    [ControlDef("SelectColumns", ControlType = ControlType_Enum.ContainerDiv, VisibilityType = ControlVisibilityType_Enum.GeneratedDesign, ControlInternalName = "SELDAZOSelectColumns{InternalName}", AddNodeInInferedGrids = false)]
    [ControlDef("OrderByUC", ControlType = ControlType_Enum.ContainerDiv, VisibilityType = ControlVisibilityType_Enum.GeneratedDesign, ControlInternalName = "OrderByUC_{InternalName}", AddNodeInInferedGrids = false)]
    [ControlDef("ExportControl", ControlType = ControlType_Enum.ContainerDiv, VisibilityType = ControlVisibilityType_Enum.GeneratedDesign, ControlInternalName = "Export_{InternalName}", AddNodeInInferedGrids = false)]
    [ControlDef("FreezeColumnTitlesControlContainer", ControlType = ControlType_Enum.ContainerDiv, VisibilityType = ControlVisibilityType_Enum.GeneratedDesign, ControlInternalName = "FreezeColumnTitlesContainer_{InternalName}", AddNodeInInferedGrids = false)]
    [ControlDefAttribute("ColumnFilterSections", ControlType = ControlType_Enum.ContainerDiv, VisibilityType = ControlVisibilityType_Enum.GeneratedDesign, ControlInternalName = "ColumnFilterSections_{InternalName}", AddNodeInInferedGrids = false)]
    [VariableDef("SelectedOrderBy", VariableInternalName = "SelectedOrderBy_{InternalName}", VisibilityType = VariableVisibilityType_Enum.GeneratedDesign, NeededForFilterProcedures = true)]
    [VariableDef("GridOrder", VariableInternalName = "GridOrder_{InternalName}", VisibilityType = VariableVisibilityType_Enum.GeneratedDesign, NeededForFilterProcedures = true)]
    [VariableDef("GridColumn", VariableInternalName = "GridColumn_{InternalName}", VisibilityType = VariableVisibilityType_Enum.GeneratedDesign, NeededForFilterProcedures = true)]
    [VariableDef("GridColumns", VariableInternalName = "GridColumns_{InternalName}", VisibilityType = VariableVisibilityType_Enum.GeneratedDesign, NeededForFilterProcedures = true)]
    [VariableDef("GridTotals", VariableInternalName = "GridTotals_{InternalName}", VisibilityType = VariableVisibilityType_Enum.GeneratedDesign, NeededForFilterProcedures = true)]
    [VariableDef("ErrorMesasge", VariableInternalName = "ExcelErr_{InternalName}", VisibilityType = VariableVisibilityType_Enum.GeneratedDesign, NeededForFilterProcedures = true)]
    [VariableDef("GridTotal", VariableInternalName = "GridTotal_{InternalName}", VisibilityType = VariableVisibilityType_Enum.GeneratedDesign, NeededForFilterProcedures = true)]
    [VariableDef("GridOrders", VariableInternalName = "GridOrders_{InternalName}", VisibilityType = VariableVisibilityType_Enum.GeneratedDesign, NeededForFilterProcedures = true)]
    [VariableDef("FreezeColumnTitles", VariableInternalName = "FreezeColumnTitles_{InternalName}", VisibilityType = VariableVisibilityType_Enum.GeneratedDesign, NeededForFilterProcedures = true)]
    [MethodDef("ApplyFreezeColumnTitles", '\'' + "E_ApplyFreezeColumnTitles({InternalName})" + '\'', VisibilityType = MethodVisibilityType_Enum.GeneratedDesign, MethodType = MethodType_Enum.Subroutine, ConsiderConditionalVisibility=true)]
    [MethodDef("ApplyGridConfiguration", '\'' + "E_ApplyGridConfiguration({InternalName})" + '\'', VisibilityType = MethodVisibilityType_Enum.GeneratedDesign, MethodType = MethodType_Enum.Subroutine, ConsiderConditionalVisibility=true)]
    [MethodDef("HideShowColumns", '\'' + "E_HideShowColumns({InternalName})" + '\'', MethodType = MethodType_Enum.Subroutine, VisibilityType = MethodVisibilityType_Enum.GeneratedDesign, ConsiderConditionalVisibility = true)]
    [MethodDef("SwitchToGridView", '\'' + "ToggleContentView_{InternalName}" + '\'', MethodType = MethodType_Enum.Event, VisibilityType = MethodVisibilityType_Enum.DisabledBySystem, ConsiderConditionalVisibility = true)]
    [MethodDef("SelectColumns", '\'' + "E_SelectColumns({InternalName})" + '\'', ConsiderConditionalVisibility = true)]
    [MethodDef("OrderByUCClick", "OrderByUC_{InternalName}.OrderByChanged", ConsiderConditionalVisibility = true)]
    [MethodDef("ExportEvent", '\'' + "Export_{InternalName}" + '\'', ConsiderConditionalVisibility = true)]
    [MethodDef("OnLineActivateEvent", "{InternalName}.OnLineActivate", ConsiderConditionalVisibility = true)]
    [MethodDef("OnLineActivateSubroutine", '\'' + "U_OnLineActivate({InternalName})" + '\'', MethodType=MethodType_Enum.Subroutine, VisibilityType=MethodVisibilityType_Enum.GeneratedCodeOnly, ConsiderConditionalVisibility=true)]
    [VariableDef("ExcelFileName", VariableInternalName = "ExcelFileName_{InternalName}", VisibilityType = VariableVisibilityType_Enum.GeneratedDesign, NeededForFilterProcedures = true)]
    public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IGenerateObject
    {
        // Emits the base aggregation code and binds the totals control to this grid. It then
        // clears &GridTotals and adds one GridTotal item per aggregated column, with the column's
        // position, an aggregation caption key and the formatted aggregate value. The emitted
        // statements reuse the GridTotals and GridTotal variables that GetVariables declares when
        // the totals control is generated.
        internal override void AppendGridRefreshAggregationSpecificCode(StringBuilder sb)
        {
            // Running column index written into each total; it is seeded below rather than here.
            int count = 0;
            base.AppendGridRefreshAggregationSpecificCode(sb);
            sb.AppendLine(this.GetControlNameFromId("GridTotalsUC") + ".GridControlName = " + this.GetControlNameFromId("Grid") + ".InternalName");
            sb.AppendLine("&" + this.GetVariableNameFromId("GridTotals") + ".Clear()");

            // With row selection the selection column sits in front of the data columns, so the
            // first data column is index 2 instead of 1.
            if (ShouldIncludeRowSelection()) count = 2;
            else count = 1;

            // Children are walked in order, so the index reflects a column's position among the
            // GridColumnsNode children.
            foreach (BaseDesignerNode child in this.GetChildByType<GridColumnsNode>().Children)
            {
                IGridItem column = child as IGridItem;
                // Children that are not IGridItem, or whose IncludeAggregation is None, emit
                // nothing but still advance the index.
                if (column != null && column.IncludeAggregation != IncludeAggregation_Enum.None)
                {
                    string aggType;

                    // Only Sum maps to the sum caption; every other non-None aggregation value
                    // gets the average caption.
                    if (column.IncludeAggregation == IncludeAggregation_Enum.Sum)
                        aggType = "K2BT_ColumnAggregation_Sum";
                    else
                        aggType = "K2BT_ColumnAggregation_Average";

                    string gridTotal = this.GetVariableNameFromId("GridTotal");

                    // The item is re-created for each column, because each Add must receive a
                    // fresh object.
                    sb.AppendLine("&" + gridTotal + " = new()");
                    // Example: row selection on, children A (no aggregation) then B (Sum). A is
                    // skipped at index 2, and B is emitted with ColumnIndex = 3 and the sum
                    // caption.
                    sb.AppendLine(string.Format("&{0}.ColumnIndex = {1}", gridTotal, count));
                    sb.AppendLine("&" + gridTotal + ".Caption = \"" + aggType + "\"");
                    // The value comes from the column's own aggregation variable, formatted as
                    // text for display.
                    sb.AppendLine("&" + gridTotal + ".Value = &" + column.AggregationVariableName + ".ToFormattedString()");
                    sb.AppendLine("&" + this.GetVariableNameFromId("GridTotals") + ".Add(&" + gridTotal + ")");
                }
                // Incremented outside the if, so skipped columns still occupy their slot.
                count++;
            }
        }

        // Lazy iterator: the settings are read while the caller enumerates. This node's variables
        // come first, in a fixed order, followed by everything the base class yields for the same
        // part. Each variable is attached to varPart and to its parent's Implementation node.
        public override IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            // The has-records flag is shared by export visibility and runtime freeze titles, so it
            // is declared once when either is active.
            if (ShouldGenerateExport() || UseFreezeColumnTitle(FreezeColumnTitlesEnum.UseRuntimeProperty))
            {
                yield return new FormVariable()
                {
                    Name = GridHasRecordsVariableName,
                    Type = Types.Boolean,
                    VarsPart = varPart,
                    Node = varPart.Parent.Implementation
                };
            }
            // Order options and the chosen order are declared unconditionally, whatever the grid
            // settings.
            yield return new FormVariable()
            {
                Name = GridOrderOptionsVariableName,
                Type = Types.GXBasicCollection + Types.RepresentativeVariable1,
                VarsPart = varPart,
                Node = varPart.Parent.Implementation
            };
            yield return new FormVariable()
            {
                Name = GridOrderVariableName,
                Type = Types.GXBasicCollection + Types.RepresentativeVariable2,
                VarsPart = varPart,
                Node = varPart.Parent.Implementation
            };
            // Matches the row-selection check in AppendGridRefreshAggregationSpecificCode, which
            // shifts the column index when this variable exists.
            if (ShouldIncludeRowSelection())
            {
                yield return new FormVariable()
                {
                    Name = WebPanelBuilderGenResources.RowSelectionVariableName,
                    Type = Types.Boolean,
                    VarsPart = varPart,
                    Node = varPart.Parent.Implementation
                };
            }

            // Declares the collection and the single item that the refresh aggregation code
            // clears, fills and adds to.
            if (ShouldGenerateTotalsControl())
            {
                yield return new FormVariable()
                {
                    Name = this.GetVariableNameFromId("GridTotals"),
                    Type = Types.GXBasicCollection + DataItemFullTypes.WebTotalsVariableName,
                    VarsPart = varPart,
                    Node = varPart.Parent.Implementation
                };
                yield return new FormVariable()
                {
                    Name = this.GetVariableNameFromId("GridTotal"),
                    Type = DataItemFullTypes.WebTotalsVariableName,
                    VarsPart = varPart,
                    Node = varPart.Parent.Implementation
                };
            }

            // The out-of-bounds, paging-limit and locator variables exist only when searching
            // across all results with ordinary paging; infinite scrolling skips all three.
            if (SearchInAllGridResultsPropertyValue == SearchInAllGridResults_Enum.True && !IsInfiniteScrolling)
            {
                yield return new FormVariable()
                {
                    Name = GridAiOutOfBoundsVariableName,
                    Type = Types.Numeric + Types.RepresentativeVariable3,
                    VarsPart = varPart,
                    Node = varPart.Parent.Implementation
                };

                yield return new FormVariable()
                {
                    Name = GridPagingLimitVariableName,
                    Type = Types.Integer,
                    VarsPart = varPart,
                    Node = varPart.Parent.Implementation
                };

                yield return new FormVariable()
                {
                    Name = GridPagingLocatorVariableName,
                    Type = Types.Number + Types.LocatorNIDs + Types.RepresentativeVariable3,
                    VarsPart = varPart,
                    Node = varPart.Parent.Implementation,
                    Description = GridPagingLocatorVariableNameDescription
                };
            }

            if (IsSelectedShowMode())
            {
                yield return new FormVariable()
                {
                    Name = GridColumnVariableName,
                    Type = Types.RepresentativeVariable2,
                    VarsPart = varPart,
                    Node = varPart.Parent.Implementation
                };

                yield return new FormVariable()
                {
                    Name = GridColumnsVariablesName,
                    Type = Types.GXBasicCollection + Types.RepresentativeVariable2,
                    VarsPart = varPart,
                    Node = varPart.Parent.Implementation
                };
            }

            if (UseFreezeColumnTitle(FreezeColumnTitlesEnum.UseRuntimeProperty))
            {
                // Coalescing null to empty lets the single IsNullOrEmpty check below skip the
                // variable when no name resolves.
                string freezeColumnTitlesVariableName = FreezeGridColumnTitleVariableName ?? string.Empty;
                if (!string.IsNullOrEmpty(freezeColumnTitlesVariableName))
                {
                    yield return new FormVariable()
                    {
                        Name = freezeColumnTitlesVariableName,
                        Type = Types.Boolean,
                        VarsPart = varPart,
                        Node = varPart.Parent.Implementation
                    };
                }
            }

            // The page variable is declared in every configuration.
            yield return new FormVariable()
            {
                Name = GridPageVariableName,
                Type = Types.Integer,
                VarsPart = varPart,
                Node = varPart.Parent.Implementation
            };

            // Base variables are forwarded after this node's, preserving the order callers see.
            foreach (var variable in base.GetVariables(varPart))
            {
                yield return variable;
            }
        }

        // Adds export and freeze-titles columns ahead of the base columns, but only in selected
        // show mode with an actions node present. Enumerating this also assigns this grid as the
        // actions node's DummyActionsGridNode, so that side effect happens only when the sequence
        // is actually iterated.
        public override IEnumerable<ICustomizableColumn> GetRuntimeColumnSelectionColumns()
        {
            IWebFormActionsContainer wfActionsContainer = this.IWebFormActionsContainer;

            if (IsSelectedShowMode() && wfActionsContainer != null && wfActionsContainer.ActionsNode != null)
            {
                ActionsNode actionsNode = wfActionsContainer.ActionsNode;
                ExportAction exportAction = actionsNode.ExportAction();
                // Conditional export visibility counts only when export will be generated and an
                // export action exists.
                bool exportHasConditionalVisibility = ShouldGenerateExport() && exportAction != null && exportAction.HasConditionalVisibility();

                if (exportHasConditionalVisibility || UseFreezeColumnTitle(FreezeColumnTitlesEnum.UseRuntimeProperty))
                {
                    actionsNode.DummyActionsGridNode = this;
                    // The has-records column is offered only if the export action's visibility
                    // code text actually mentions that variable name; a plain substring check
                    // decides this.
                    if (exportHasConditionalVisibility && exportAction.ActionVisibilityCode().StrCode.Contains(GridHasRecordsVariableName))
                    {
                        yield return new ExportActionColumn()
                        {
                            ColumnName = GridHasRecordsVariableName
                        };
                    }

                    if (UseFreezeColumnTitle(FreezeColumnTitlesEnum.UseRuntimeProperty))
                    {
                        // Receives the same variable name that GetVariables declares under the
                        // same runtime-property condition.
                        yield return new FreezeColumnTitlesActionColumn(FreezeGridColumnTitleVariableName);
                    }
                }
            }

            // Base columns always follow, even when the branch above yields nothing.
            foreach (ICustomizableColumn column in base.GetRuntimeColumnSelectionColumns())
            {
                yield return column;
            }
        }

        public override string FreezeGridColumnTitles
        {
            // Resolves the FreezeColumnTitlesControlContainer control declared in the class
            // attributes.
            get => this.GetControlNameFromId("FreezeColumnTitlesControlContainer");
        }

        // Resolves the FreezeColumnTitles variable declared in the class attributes.
        public override string FreezeGridColumnTitleVariableName => this.GetVariableNameFromId("FreezeColumnTitles");

        public IBaseReportHelper ExportHelperCode
        {
            get
            {
                // Created on first access and then reused; InitializeExportObjects checks the same
                // field, so both paths share one instance.
                if (_exportObject == null)
                {
                    _exportObject = new ExportObject(this);
                }
                return _exportObject;
            }
        }
        public bool ShouldGenerateExport()
        {
            // Requires both the Export setting and platform support; if either is false, no export
            // generator or export variables are produced.
            return Export && IsExportSupported();
        }

        public bool IsExportSupported()
        {
            // Supported only under the Fenix web form generator, and only for grids with a base
            // table or for WithoutBaseTableForEachInfered grids.
            return (this.FormDesignerPart.Parent as WebFormNode).WebFormObjectGenerator == WebFormGenerators_Enum.Fenix && (GridType == GridType_Enum.WithBaseTable || GridType == GridType_Enum.WithoutBaseTableForEachInfered);
        }

        // Yields up to two generators, export first and then the PDF report; the sequence is empty
        // when neither applies.
        public IEnumerable<IObjectGenerator> GetObjectGenerators()
        {
            if (ShouldGenerateExport())
            {
                // Ensures the generator exists before it is yielded, since _exportGenerator is
                // otherwise only set through the ExportGenerator getter.
                InitializeExportObjects();
                yield return _exportGenerator;
            }

            if (ShouldGeneratePDFReport())
                yield return InitializePDFrReport(); ;
        }

        // Idempotent: each field is created only when null. The object is created first because
        // the generator's constructor takes it.
        private void InitializeExportObjects()
        {
            if (_exportObject == null)
            {
                _exportObject = new ExportObject(this);
            }

            if (_exportGenerator == null)
            {
                _exportGenerator = new ExportGenerator(this, _exportObject);
            }
        }

        private ExportGenerator _exportGenerator;
        // Creates the export objects on first read, so callers never see a null generator.
        public ExportGenerator ExportGenerator
        {
            get
            {
                InitializeExportObjects();
                return _exportGenerator;
            }
        }

       
        // True when a default order exists, or when any grid attribute or variable uses the given
        // show option; the two Any calls stop at the first match.
        private bool NeedsOrderNodes(OrderOption or)
        {
            return 
                DefaultOrder != null ||
                this.GridAttributes.Any(n => n.ShowOption == or) ||
                this.GridVariables.Any(n => n.ShowOption == or);
        }
    }


}
