/*
 * Describes one grid on a generated web panel as a designer node. The class attributes declare the
 * events, subroutines, variables and controls the grid contributes, each keyed by an id and
 * carrying a name template built on {InternalName}. Most grid data is read from child nodes looked
 * up by type: columns, orders, filters, actions, calendar and business analysis views. Export and
 * import behaviour comes from an ImportExportGenerators collection that is created on first use.
 * That collection decides whether a standard actions subroutine is emitted and what code it holds.
 * The id-based getters let generators ask this node for its actual variable, control and event
 * names.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using System.Text;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using LanviRa.Utils;
using System.Runtime.CompilerServices;
using static Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each MethodDef binds an id used by the generators to a name template. Quoted templates name
    // user events or subroutines. Unquoted ones such as
    // ExtendedGridUC_{InternalName}.ColumnOrderChanged name an event raised by a control declared
    // below, so ColumnOrderChanged and OrderByUCClick both hang off the same extended grid
    // control.
    [MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'", true)]
    [MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ExportToCsv_{InternalName}'", true)]
    [MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
    [MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_ApplyGridConfiguration({InternalName})'", true)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", true)]
    [MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true)]
    [MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ImportFromCsv_{InternalName}'", true)]
    [VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Private, "GridMetadataColumnGroup_{InternalName}", true)]
    [VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Private, "SelectedColumnOrder_{InternalName}", true)]
    [VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Private, "GridMetadataActionGroup_{InternalName}", true)]
    [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Private, "FreezeColumnTitles_{InternalName}", true)]
    [VariableDef("GridMetadata", VariableVisibilityType_Enum.Private, "GridMetadata_{InternalName}", true)]
    [VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Private, "GridMetadataColumn_{InternalName}", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", true)]

    [NodeDefinition("Grid", false, "Grid", InternalNameVisible = true, InternalNameDescription = "Name", ManagesChildrenSet = true,
    CaptionProperties = "InternalName:GridSDT:LevelGridSDT")]

    [ControlDef("ExportControl", ControlType_Enum.Content, ControlVisibilityType_Enum.Private, "Export_{InternalName}", false)]
    [ControlDef("ExportToCsvControl", ControlType_Enum.Content, ControlVisibilityType_Enum.Private, "ExportToCsv_{InternalName}", false)]
    [ControlDef("OrderByUC", ControlType_Enum.Content, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}", false)]
    [ControlDef("ExtendedGridUC", ControlType_Enum.Content, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}", false)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.Content, ControlVisibilityType_Enum.Private, "ColumnFilterSections_{InternalName}", false)]
    [ControlDef("ImportFromCsvCtl", ControlType_Enum.Content, ControlVisibilityType_Enum.Private, "ImportFromCsvControl_{InternalName}", false)]
    [ControlDef("SelectColumns", ControlType_Enum.Content, ControlVisibilityType_Enum.Private, "SELDAZOSelectColumns{InternalName}", false)]
    [ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Content, ControlVisibilityType_Enum.Private, "FreezeColumnTitlesContainer_{InternalName}", false)]
    public class GridNode : BaseGridNode,
                            IGrid,
                            IStandardActionsSecurity,
                            IFilterContext,
                            ICollectionView,
                            Jalnora.SELDAZO.Common.Interop.IGenerateObject,
                            IVariablesDefinitionGenerator,
                            IVariablesGenerator
    {
        // Takes the form designer part from the parent node; the explicit cast throws if the
        // parent's part is not a FormDesignerPart.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public GridNode(BaseDesignerNode parent) : base(parent, (FormDesignerPart)parent.FormDesignerPart) { }

        // Used when the caller already has the FormDesignerPart and should not rely on the
        // parent's.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public GridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart) { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool GenerateStandardActionsSubroutine()
        {
            // True when at least one generator both emits subroutines and has ExcelSecurity set;
            // StandardActionSubroutineCode uses this as its gate.
            return ExportGenerators.List.FirstOrDefault(x => x.IsExcelGeneratorOfSubroutines && x.ExcelSecurity) != null;
        }

        // Built on the first read and cached in m_ExportGenerators, so this getter does not return
        // null and later reads reuse the same collection.
        public ImportExportGenerators ExportGenerators
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (m_ExportGenerators == null)
                {
                    m_ExportGenerators = new ImportExportGenerators(this);
                }
                return m_ExportGenerators;
            }
        }

        // Column layout properties live on the GridColumnsNode child; null when that child is
        // absent.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override IContentPageProperties GetContentPageProperties() { return GetChildByType<GridColumnsNode>(); }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override IGridElementContent GetMainGridView() { return GetChildByType<GridColumnsNode>(); }

        // Once the security gate passes, every generator flagged as a subroutine generator is
        // included, whether or not it has ExcelSecurity.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string StandardActionSubroutineCode()
        {
            if (GenerateStandardActionsSubroutine())
            {
                // Example: with generators A (subroutines, security), B (subroutines, no security)
                // and C (no subroutines), the result is A's code followed by B's. With only B, the
                // gate fails and null is returned.
                StringBuilder sourceCode = new StringBuilder();
                // Output order follows the order of ExportGenerators.List.
                foreach (ImportExportGenerator exportGenerator in ExportGenerators.List)
                {
                    if (!exportGenerator.IsExcelGeneratorOfSubroutines)
                        continue;
                    sourceCode.Append(exportGenerator.GenerateExportSubroutine());
                }
                return sourceCode.ToString();
            }
            // Null rather than an empty string tells callers no subroutine is needed.
            return null;
        }

        // Callers get a usable ActionsNode even when the grid has no actions child, so export
        // generators can still attach their actions.
        public override ActionsNode ActionsNode
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (ExportGenerators != null && GetChildByType<ActionsNode>() == null)
                {
                    // The placeholder is built once and kept in _dummyActionsNode. If a real
                    // ActionsNode child exists, that child is returned instead.
                    if (_dummyActionsNode == null)
                    {
                        _dummyActionsNode = new ActionsNode(this, (FormDesignerPart)this.FormDesignerPart);
                        // Links the placeholder back to this grid through UDMParent, since it is
                        // not found as one of this grid's children.
                        _dummyActionsNode.UDMParent = this;
                    }
                    return _dummyActionsNode;
                }
                return GetChildByType<ActionsNode>();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override bool HasActionWithPosition(string region)
        {
            // A region counts as used if the grid's own actions or any export generator places an
            // action there.
            return base.HasActionWithPosition(region) || ExportGenerators.List.Any(x => x.HasActionWithPosition(region));
        }

        // IGrid interface
        IForm IGrid.Form => GetParentOfType<IForm>(this);

        string IGrid.ControlName => (string)this.FormDesignerPart.ControlName;

        // Only grids with a base table, or whose for-each is inferred without one, iterate a
        // for-each collection.
        public bool ForEachCollection => GridType == GridType_Enum.WithBaseTable || GridType == GridType_Enum.WithoutBaseTableForEachInfered;

        public bool DataProviderCollection => GridType == GridType_Enum.DataProviderGrid;

        IStandardGridContent IGrid.StandardGridContent => GetChildByType<GridColumnsNode>() as IStandardGridContent;

        IGridElementContent IGrid.LayoutContent => null;

        IGridElementContent IGrid.CalendarView => GetChildByType<CalendarViewNode>() as IGridElementContent;

        IGridElementContent IGrid.BusinessAnalysisView => GetChildByType<BusinessAnalysisViewNode>() as IGridElementContent;

        bool IGrid.AllowColumnSelection => GetAllowRuntimeColumnSelectionValue();

        // Decides whether end users may reorder columns at run time for the generated grid.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public RuntimeColumnReorderValue GetAllowRuntimeColumnOrderCustomizationEffectiveValue()
        {
            //When Generating SDA's, the user won't be allowed to reorder grid columns
            if (RootNode.GetWebFormGenerator() != WebFormGenerators_Enum.Web)
                return RuntimeColumnReorderValue.NO;

            // NO also results when the columns child is missing or is not a
            // BaseGridNodeWithColumns.
            BaseGridNodeWithColumns gridWithColumns = this.GetChildByType<GridColumnsNode>() as BaseGridNodeWithColumns;
            return gridWithColumns != null ? gridWithColumns.AllowRuntimeColumnReorder : RuntimeColumnReorderValue.NO;
        }
        // Null when no advanced conditions are defined.
        string IGrid.Conditions => (string)this.AdvancedConditions?.SourceCode;

        // Standard action security needs a base transaction; the generator collection is never
        // null through its getter.
        public bool GenerateStandardActionsSecurity => BaseTrn != null && ExportGenerators != null;

        // IFilterContext interface
        IFiltersComponent IFilterContext.Filters => GetChildByType<FiltersNode>();

        IGridOrders IGrid.OrdersComponent => (IGridOrders)GetChildByType<OrdersNode>();

        // The GridMetadata variable names are resolved from the VariableDef ids declared on the
        // class.
        [MethodImpl(MethodImplOptions.NoInlining)]
        string IGrid.GetGridMetadataVariableName()
        {
            return GetVariableNameFromId("GridMetadata");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        string IGrid.GetGridMetadataActionGroupVariableName()
        {
            return GetVariableNameFromId("GridMetadataActionGroup");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        string IGrid.GetGridMetadataColumnVariableName()
        {
            return GetVariableNameFromId("GridMetadataColumn");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        string IGrid.GetMetadataColumnGroupVariableName()
        {
            return GetVariableNameFromId("GridMetadataColumnGroup");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        string IGrid.GetMultiRowItemSelectedVariableName()
        {
            // ItemSelected is resolved the same way as the other ids, through
            // GetVariableNameFromId.
            return GetVariableNameFromId("ItemSelected");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        string IGrid.GetGridExtensionsUCControlName()
        {
            return GetControlNameFromId("ExtendedGridUC");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        bool IGrid.IsGeneratingResponsive()
        {
            // Responsive generation is taken to mean the Web form generator.
            return RootNode.GetWebFormGenerator() == WebFormGenerators_Enum.Web;
        }

        public bool UseBaseTrn
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // A base transaction alone is not enough; its base table must also resolve in the
                // current model.
                return BaseTrn != null && GetBaseTable(BaseTrn, this.FormDesignerPart.Model) != null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Genexus.Common.Objects.Transaction GetBaseTrn()
        {
            // GetBaseTable is called once for the check and again for the result.
            if (BaseTrn != null && GetBaseTable(BaseTrn, this.FormDesignerPart.Model) != null)
                return GetBaseTable(BaseTrn, this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Transaction;

            return null;
        }

        public Genexus.Common.Objects.DataSelector FormDataSelector => null;

        public string[] DataSelectorParameterValues => null;

        // Null when no layout object is set or when it resolves to something other than a
        // Procedure.
        public Genexus.Common.Objects.Procedure ExportToCsvLayoutProcedure => this.ExportToCsvLayoutObject?.Resolve(this.FormDesignerPart.Model) as Genexus.Common.Objects.Procedure;

        public Genexus.Common.Objects.Procedure ImportFromCsvLayoutProcedure => this.ImportFromCsvLayoutObject?.Resolve(this.FormDesignerPart.Model) as Genexus.Common.Objects.Procedure;

        // True when an OrdersNode child exists. Use HasOrderSelection to find out whether that
        // child has an order selection.
        public bool HasOrders => GetChildByType<OrdersNode>() != null;

        // Lazy iterator, so the grid's flags are read when the caller enumerates, not when the
        // method is called.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<VariableDefinition> VariablesForGrid()
        {
            GridNode grid = this;
            // Old-style grids contribute no variables here.
            if (grid.IsNewStyle)
            {

                // Example: a new-style grid with administration shown and freeze choice allowed
                // yields five definitions: column group, action group, freeze flag, metadata and
                // metadata column. With administration hidden and no freeze choice it yields only
                // the last two.
                if (!grid.HideVariablesAdministration)
                {
                    yield return new VariableDefinition(grid.GetVariableNameFromId("GridMetadataColumnGroup"), eDBType.VARCHAR);
                    yield return new VariableDefinition(grid.GetVariableNameFromId("GridMetadataActionGroup"), eDBType.SMALLINT);
                }

                if (grid.AllowUserColumnsChoiceToFreezeColumnTitles)
                {
                    yield return new VariableDefinition(grid.GetVariableNameFromId("FreezeColumnTitles"), eDBType.BOOLEAN);
                }

                yield return new VariableDefinition(grid.GetVariableNameFromId("GridMetadata"), eDBType.VARCHAR);
                yield return new VariableDefinition(grid.GetVariableNameFromId("GridMetadataColumn"), eDBType.VARCHAR);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DefineOrderVariables(List<VariableDefinition> varDefinition)
        {
            // Appends without checking for an existing entry, so calling twice adds OrderedBy
            // twice.
            varDefinition.Add(new VariableDefinition(GetVariableNameFromId("OrderedBy"), eDBType.VARCHAR) { Description = string.Empty });
        }

        // The ampersand prefix gives the form used to reference the variable inside generated
        // source.
        string IGrid.OrderByVariableName => $"&{GetVariableNameFromId("OrderedBy")}";

        [MethodImpl(MethodImplOptions.NoInlining)]
        string IGrid.GetUserControlSelectedOrderByVariableName()
        {
            return GetVariableNameFromId("SelectedOrderBy");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        string IGrid.GetUserControlSelectedColumnOrderVariableName()
        {
            return GetVariableNameFromId("SelectedColumnOrder");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        string IGrid.GetGridConfigurationVariableName()
        {
            // Resolved on the root node rather than on this grid, so every grid on the panel gets
            // the same configuration variable name.
            return RootNode.GetVariableNameFromId("GridConfiguration");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DefineGridViewVariables(List<VariableDefinition> variableDefinition)
        {
            // The variables part of the edited object hosts the temporary Variable instances built
            // below.
            Jalnora.Genexus.Common.Parts.VariablesPart variablesPart = this.FormDesignerPart.KBObject.Parts.Get<Jalnora.Genexus.Common.Parts.VariablesPart>();

            foreach (VariableNode var in GridVariables)
            {
                // A transient Variable carries the name and based-on type so a definition can be
                // built from it.
                Jalnora.Genexus.Common.Variable variable = new Jalnora.Genexus.Common.Variable(variablesPart);
                variable.Name = var.VariableName;
                // A based-on reference takes priority; the definition is typed from the KB object
                // it resolves to.
                if (var.BasedOn != null)
                {
                    var.SetBasedOnToVariable(variable);
                    variableDefinition.Add(new VariableDefinition(variable.Name, var.BasedOn.GetKBObject(var.FormDesignerPart.Model) as Jalnora.Genexus.Common.ITypedObject));
                }
                else if (var.UseExistingVariable && var.TypeInfo != null)
                {
                    // Without a based-on reference, only nodes that reuse an existing variable and
                    // have type info produce a definition; all others are skipped.
                    variableDefinition.Add(new VariableDefinition(variable.Name, var.TypeInfo));
                }
            }
        }

        public bool HasOrderSelection
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // With no OrdersNode child there is nothing to select, so false.
                if (GetChildByType<OrdersNode>() == null)
                    return false;

                return GetChildByType<OrdersNode>().HasOrderSelection;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<string> GetParameters()
        {
            // The grid takes no parameters; a new empty list is returned on each call.
            return new List<string>();
        }

        // Left empty: the grid adds no parameter definitions.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DefineParameters(List<VariableDefinition> variableDefinitions, KBModel model)
        {
        }

        // Generators reach this node's id-to-name mapping through these public wrappers.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetVariableActualName(string variableId)
        {
            return GetVariableNameFromId(variableId);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetControlActualName(string controlId)
        {
            return GetControlNameFromId(controlId);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetEventActualName(string eventId)
        {
            return GetEventNameFromId(eventId);
        }
        // Left empty: the grid adds no variables here beyond those from the other Define methods.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DefineAdditionalVariables(List<VariableDefinition> variableDefinitions)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        bool IGrid.ShouldUseBaseTrn()
        {
            // Same rule as UseBaseTrn: a base transaction whose base table resolves in the model.
            return this.UseBaseTrn;
        }
    }
}
