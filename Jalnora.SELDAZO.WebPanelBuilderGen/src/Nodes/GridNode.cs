/*
 * Builds one grid of a web panel designer: a tree node that holds columns, filters, orders,
 * actions and views, and turns them into grid markup and the event and subroutine source the panel
 * runs. The class attributes declare the events, subroutines, controls and variables the node
 * adds, each named by a template filled with the node's InternalName. Methods tagged with
 * BaseDesignerNodeMethodImplementer return those bodies, or null when the feature is off. A lazily
 * built ImportExportGenerators object drives spreadsheet export, CSV export and CSV import across
 * visibility code, variables, generated objects and actions. Runtime column selection, frozen
 * titles and column reordering share the root form's grid configuration variable, which generated
 * code loads, applies and saves in a fixed order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Artech.Common;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Jalnora.SELDAZO.Common;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.ExtendProperties;
using Artech.Common.Properties;
using Artech.Genexus.Common.Properties.HTMLSFL;
using Artech.Genexus.Common.CustomTypes;
using LanviRa.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using LanviRa.Utils.PropertiesDefinition;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Utils.Helpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions.GeneralSettings;
using LanviRa.Resources;
using static Jalnora.SELDAZO.Common.BusinessAnalysisView;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.Types;
using MethodType_Enum = Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum;
using MethodVisibilityType_Enum = Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum;
using Messages = LanviRa.Resources.Messages;
using OutputError = Artech.Common.Diagnostics.OutputError;
using Strings = LanviRa.Utils.Helpers.Strings;
using WebForm = Artech.Genexus.Common.Helpers.WebForm;
using ClassType = Jalnora.SELDAZO.ObjectDesigner.Types.ClassType;
using Report = Jalnora.SELDAZO.Common.Report;
using ImportErrorManagementPolicyOptions = Jalnora.SELDAZO.Common.PropertyDefinitions.ImportErrorManagementPolicyOptions;
using ExportToSpreadsheetProperty = Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.ExportToSpreadsheetProperty;
using ExportToCsvProperty = Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.ExportToCsvProperty;
using ExportToCsvGeneratedObjectNameProperty = Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.ExportToCsvGeneratedObjectNameProperty;
using ExportToCsvConditionProperty = Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.ExportToCsvConditionProperty;
using ExportToCsvLayoutObjectProperty = Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.ExportToCsvLayoutObjectProperty;
using ImportFromCsvProperty = Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.ImportFromCsvProperty;
using ImportFromCsvGeneratedObjectNameProperty = Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.ImportFromCsvGeneratedObjectNameProperty;
using ImportFromCsvPreviewGeneratedObjectNameProperty = Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.ImportFromCsvPreviewGeneratedObjectNameProperty;
using ImportFromCsvPreviewPanelGeneratedObjectNameProperty = Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.ImportFromCsvPreviewPanelGeneratedObjectNameProperty;
using ImportErrorManagementPolicyProperty = Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.ImportErrorManagementPolicyProperty;
using ImportFromCsvLayoutObjectProperty = Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.ImportFromCsvLayoutObjectProperty;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each template replaces {InternalName} with the node's name, so a grid named Grid1 gets
    // events such as 'ExportToCsv_Grid1' and 'E_HideShowColumns(Grid1)'. Ids taken from EventIds
    // are shared with the BaseDesignerNodeMethodImplementer tags on the generator methods below,
    // so a rename must happen in the constants and not in either place alone.
    [MethodDef("OnLineActivateEvent", MethodType_Enum.EventImplementer, MethodVisibilityType_Enum.PublicNotStandardAction, "{InternalName}.OnLineActivate", true)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.SubroutineImplementer, MethodVisibilityType_Enum.PrivateNotOverridable, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("ApplyGridConfiguration", MethodType_Enum.SubroutineImplementer, MethodVisibilityType_Enum.PublicNotStandardAction, "'E_ApplyGridConfiguration({InternalName})'", true)]
    [MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.SubroutineImplementer, MethodVisibilityType_Enum.PublicNotStandardAction, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
    [MethodDef("LoadAvailableColumns", MethodType_Enum.SubroutineImplementer, MethodVisibilityType_Enum.PublicNotStandardAction, "'E_LoadAvailableColumns({InternalName})'", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.SubroutineImplementer, MethodVisibilityType_Enum.PublicNotStandardAction, "'E_HideShowColumns({InternalName})'", true)]
    [MethodDef("SelectColumns", MethodType_Enum.EventImplementer, MethodVisibilityType_Enum.PublicNotStandardAction, "'E_SelectColumns({InternalName})'", true)]
    [MethodDef(Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.GridNode.EventIds.ColumnOrderChanged, MethodType_Enum.EventImplementer, MethodVisibilityType_Enum.PublicNotStandardAction, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
    [MethodDef(Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.GridNode.EventIds.OrderByUCClick, MethodType_Enum.EventImplementer, MethodVisibilityType_Enum.PublicNotStandardAction, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
    [MethodDef(Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.GridNode.EventIds.ExportEvent, MethodType_Enum.EventImplementer, MethodVisibilityType_Enum.PublicNotStandardAction, "'Export_{InternalName}'", true)]
    [MethodDef(Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.GridNode.EventIds.ExportToCsv, MethodType_Enum.EventImplementer, MethodVisibilityType_Enum.PublicNotStandardAction, "'ExportToCsv_{InternalName}'", true)]
    [MethodDef(Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.GridNode.EventIds.ImportFromCsv, MethodType_Enum.EventImplementer, MethodVisibilityType_Enum.PublicNotStandardAction, "'ImportFromCsv_{InternalName}'", true)]

    [ControlDef("SelectColumns", ControlType_Enum.WebControl, ControlVisibilityType_Enum.PublicStandardAction, "K2BSelectColumns{InternalName}", false)]
    [ControlDef("ExtendedGridUC", ControlType_Enum.WebControl, ControlVisibilityType_Enum.PublicStandardAction, "ExtendedGridUC_{InternalName}", false)]
    [ControlDef(Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.GridNode.ControlIds.OrderByUC, ControlType_Enum.WebControl, ControlVisibilityType_Enum.PublicStandardAction, "ExtendedGridUC_{InternalName}", false)]
    [ControlDef(Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.GridNode.ControlIds.ExportControl, ControlType_Enum.WebControl, ControlVisibilityType_Enum.PublicStandardAction, "Export_{InternalName}", false)]
    [ControlDef(Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.GridNode.ControlIds.ExportToCsvControl, ControlType_Enum.WebControl, ControlVisibilityType_Enum.PublicStandardAction, "ExportToCsv_{InternalName}", false)]
    [ControlDef(Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.GridNode.ControlIds.ImportFromCsvControl, ControlType_Enum.WebControl, ControlVisibilityType_Enum.PublicStandardAction, "ImportFromCsvControl_{InternalName}", false)]
    [ControlDef(Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.GridNode.ControlIds.ColumnFilterSections, ControlType_Enum.WebControl, ControlVisibilityType_Enum.PublicStandardAction, Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.GridNode.ControlIds.ColumnFilterSections + "_{InternalName}", false)]
    [ControlDef(Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.GridNode.ControlIds.FreezeColumnTitlesControlContainer, ControlType_Enum.WebControl, ControlVisibilityType_Enum.PublicStandardAction, "FreezeColumnTitlesContainer_{InternalName}", false)]

    [VariableDef("GridOrders", VariableVisibilityType_Enum.PrivateNotStandardAction, "GridOrders_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.PrivateNotStandardAction, "GridOrder_{InternalName}", true)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.PrivateNotStandardAction, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.PrivateNotStandardAction, "ExcelFileName_{InternalName}", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.PrivateNotStandardAction, "ExcelErr_{InternalName}", true)]
    [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.PrivateNotStandardAction, "FreezeColumnTitles_{InternalName}", true)]
    [VariableDef("GridMetadata", VariableVisibilityType_Enum.PrivateNotStandardAction, "GridMetadata_{InternalName}", true)]
    [VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.PrivateNotStandardAction, "GridMetadataColumn_{InternalName}", true)]
    [VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.PrivateNotStandardAction, "GridMetadataActionGroup_{InternalName}", true)]
    [VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.PrivateNotStandardAction, "GridMetadataColumnGroup_{InternalName}", true)]
    [VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.PrivateNotStandardAction, "SelectedColumnOrder_{InternalName}", true)]

    [ChildDefinition(typeof(GridColumnsNode), false, false)]
    [ChildDefinition(typeof(FiltersNode), false, true)]
    [ChildDefinition(typeof(OrdersNode), false, true)]
    [ChildDefinition(typeof(ActionsNode), false, true)]
    [ChildDefinition("Summary", typeof(AttributesNode), false, true)]
    [ChildDefinition(typeof(SelectionSummaryNode), false, true)]
    [ChildDefinition(typeof(CalendarViewNode), false, true)]
    [ChildDefinition(typeof(BusinessAnalysisViewNode), false, true)]
    [NodeDefinition("Grid", false, "Grid",
        InternalNameVisible = true,
        InternalNameDescription = "Name",
        ManagesChildrenSet = true,
        CaptionProperties = "InternalName:GridSDT:LevelGridSDT")]
    public class GridNode : BaseGridNode, IGrid, IStandardActionsSecurity, IFilterContext, ICollectionView, IGenerateObject, IVariablesDefinitionGenerator, IVariablesGenerator
    {
        #region Constructors

        // Reuses the parent's own FormDesignerPart, so the new node joins the same designer part
        // as its parent; the parent is dereferenced while the base call is built, so it must not
        // be null.
        public GridNode(BaseDesignerNode parent) : base(parent, parent.FormDesignerPart)
        {
        }

        // Takes the designer part separately from the parent instead of reading it from
        // parent.FormDesignerPart.
        public GridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart)
        {
        }

        #endregion

        #region Private members
        // Backing field for ExportGenerators; null until the first read, after which one instance
        // serves validation, variable listing, event generation and object generation alike.
        private ImportExportGenerators m_ExportGenerators = null;
        // ActionsNode built on demand when the grid has no ActionsNode child but an import or
        // export generator is active; cached so every read of ActionsNode returns the same object.
        private ActionsNode _dummyActionsNode;

        // True when at least one generator that will be generated also has conditional visibility;
        // FirstOrDefault with a null test is the same as Any with this predicate. When every
        // generator is off, or every active one is shown unconditionally,
        // StandardActionSubroutineCode returns null.
        public override bool GenerateStandardActionsSubroutine()
        {
            return ExportGenerators.List.FirstOrDefault(x => x.ShouldBeGenerated && x.HasConditionalVisibility()) != null;
        }

        // Created with this node as owner on first access and kept for the node's lifetime, so the
        // generators' state is shared by every caller.
        public ImportExportGenerators ExportGenerators
        {
            get
            {
                if (m_ExportGenerators == null)
                {
                    m_ExportGenerators = new ImportExportGenerators(this);
                }
                return m_ExportGenerators;
            }
        }

        // The GridColumnsNode child supplies the content-page settings; the result is null when
        // the grid has no columns child.
        public override IContentPageProperties GetContentPageProperties()
        {
            return GetChildByType<GridColumnsNode>();
        }

        // The columns child is the main grid view; the calendar and business analysis children are
        // exposed through their own IGrid members below.
        protected override IGridElementContent GetMainGridView()
        {
            return GetChildByType<GridColumnsNode>();
        }

        // Appends the visibility code of each active generator, one per line, in List order. The
        // guard at the top decides between text and null. If no active generator has conditional
        // visibility, the method returns null rather than an empty string. Once it passes, active
        // generators without conditional visibility are included too.
        public override string StandardActionSubroutineCode()
        {
            if (GenerateStandardActionsSubroutine())
            {
                StringBuilder sb = new StringBuilder();
                foreach (ImportExportGenerator generator in ExportGenerators.List)
                {
                    if (generator.ShouldBeGenerated)
                    {
                        sb.AppendLine(generator.ActionVisibilityCode());
                    }
                }
                return sb.ToString();
            }

            return null;
        }

        #endregion
        #region IGrid Members

        // A real ActionsNode child always wins; GetChildByType runs twice, once to test and once
        // to return. Without one, any active import or export generator yields the cached
        // ActionsNode from _dummyActionsNode, whose ParentGridNode points back here so export
        // actions have a container. With neither, the result is null and callers must handle it.
        public override ActionsNode ActionsNode
        {
            get
            {
                if (GetChildByType<ActionsNode>() != null)
                    return GetChildByType<ActionsNode>();

                if (ExportGenerators.AnyShouldBeGenerated)
                {
                    if (_dummyActionsNode == null)
                    {
                        _dummyActionsNode = new ActionsNode(this, FormDesignerPart)
                        {
                            ParentGridNode = this
                        };
                    }
                    return _dummyActionsNode;
                }

                return null;
            }
        }

        // A region is reported as used if the base class finds an action in it or if any active
        // import or export generator is positioned there. This way a region holding only export
        // buttons still counts as occupied.
        internal override bool HasActionWithPosition(string region)
        {
            return base.HasActionWithPosition(region) || ExportGenerators.List.Any(x => x.ShouldBeGenerated && x.Position == region);
        }

        // Walks up the designer tree to the nearest ancestor that implements IForm.
        IForm IGrid.Form
        {
            get { return BaseDesignerNode.GetParentOfType<IForm>(this); }
        }

        string IGrid.ControlName
        {
            get { return InternalName; }
        }

        // Resolves the name of the table control that wraps the grid in the responsive layout.
        string IGrid.GridContainerControlName
        {
            get { return GetControlNameFromId("MainGridResponsiveTable"); }
        }

        // Base-table grids and grids with an inferred for-each but no base table load rows through
        // a for-each. Data-provider grids are covered by DataProviderCollection instead, and other
        // kinds, such as SDT grids, are neither.
        public bool ForEachCollection
        {
            get { return GridType == GridType_Enum.WithBaseTable || GridType == GridType_Enum.WithoutBaseTableForEachInfered; }
        }

        public bool DataProviderCollection
        {
            get { return GridType == GridType_Enum.DataProviderGrid; }
        }

        IStandardGridContent IGrid.StandardGridContent
        {
            get { return GetChildByType<GridColumnsNode>(); }
        }

        // This node has no separate layout content, so IGrid consumers receive null.
        IGridElementContent IGrid.LayoutContent
        {
            get { return null; }
        }

        IGridElementContent IGrid.CalendarView
        {
            get { return GetChildByType<CalendarViewNode>(); }
        }

        IGridElementContent IGrid.BusinessAnalysisView
        {
            get { return GetChildByType<BusinessAnalysisViewNode>(); }
        }

        // Returns the raw designer setting from GetAllowRuntimeColumnSelectionValue; it does not
        // check that any column is actually hideable, which
        // ShouldGenerateAllowRuntimeColumnSelection adds.
        bool IGrid.AllowColumnSelection
        {
            get { return GetAllowRuntimeColumnSelectionValue(); }
        }

        // Column reordering exists only under the Responsive generator, and any other generator
        // yields No whatever the columns say. Under Responsive the value comes from the columns
        // child, or No when there is none. ShouldGenerateGridConfiguration treats any value other
        // than No as needing configuration. ApplyGridConfiguration and
        // GenerateColumnOrderChangedEvent act only on Yes.
        public RuntimeColumnReorderValue GetAllowRuntimeColumnOrderCustomizationEffectiveValue()
        {
            if (RootNode.WebFormGenerator != WebFormGenerators_Enum.Responsive)
                return RuntimeColumnReorderValue.No;

            GridColumnsNode gridCols = GetChildByType<GridColumnsNode>();

            return gridCols != null ? gridCols.AllowRuntimeColumnReorder : RuntimeColumnReorderValue.No;
        }

        // The null-conditional gives null, not an exception, when no advanced conditions are set.
        string IGrid.Conditions
        {
            get { return AdvancedConditions?.StrCode; }
        }

        #endregion

        // Security code for standard actions is needed only when a base transaction is referenced
        // and at least one import or export generator is active. BaseTrn is not resolved here, so
        // a reference to a missing object still counts; UseBaseTrn is the stricter test.
        public bool GenerateStandardActionsSecurity
        {
            get { return BaseTrn != null && ExportGenerators.AnyShouldBeGenerated; }
        }

        IFiltersComponent IFilterContext.Filters
        {
            get { return GetChildByType<FiltersNode>(); }
        }

        IGridOrders IGrid.OrdersComponent
        {
            get { return GetChildByType<OrdersNode>(); }
        }

        // These getters map fixed ids to this grid's per-instance names as declared by the
        // GridMetadata* VariableDef attributes, so callers never build the names themselves.
        string IGrid.GetGridMetadataVariableName()
        {
            return GetVariableNameFromId("GridMetadata");
        }
        string IGrid.GetGridMetadataActionGroupVariableName()
        {
            return GetVariableNameFromId("GridMetadataActionGroup");
        }
        string IGrid.GetGridMetadataColumnVariableName()
        {
            return GetVariableNameFromId("GridMetadataColumn");
        }
        string IGrid.GetMetadataColumnGroupVariableName()
        {
            return GetVariableNameFromId("GridMetadataColumnGroup");
        }
        // ItemSelected is the per-row selection check box; GridWebForm, GetGridAbstractWebForm and
        // the conditional class code use the same id.
        string IGrid.GetMultiRowItemSelectedVariableName()
        {
            return GetVariableNameFromId("ItemSelected");
        }
        // ExtendedGridUC and OrderByUC resolve to the same control name, so this is also the
        // control that raises the order-by and column-order events.
        string IGrid.GetGridExtensionsUCControlName()
        {
            return GetControlNameFromId("ExtendedGridUC");
        }

        bool IGrid.IsGeneratingResponsive()
        {
            return RootNode.WebFormGenerator == WebFormGenerators_Enum.Responsive;
        }

        // False without a columns child; otherwise the helper decides from the columns node's
        // settings.
        bool IGrid.GridContainsRowDetailWebComponent()
        {
            GridColumnsNode gridCols = GetChildByType<GridColumnsNode>();

            if (gridCols == null)
            {
                return false;
            }

            return RowDetailWebComponentHelper.ShouldGenerateRowDetailComponent(gridCols);
        }

        // Returns the columns child itself as the container, or null when it is absent.
        IRowDetailWebComponentContainer IGrid.RowDetailWebComponentContainer
        {
            get
            {
                GridColumnsNode gridCols = GetChildByType<GridColumnsNode>();

                if (gridCols == null)
                {
                    return null;
                }

                return gridCols;
            }
        }

        // True only when a base transaction is referenced and the reference resolves in the
        // current model, so a dangling reference counts as no base transaction.
        public bool UseBaseTrn
        {
            get
            {
                return BaseTrn != null && BaseTrn.GetKBObject(FormDesignerPart.Model) != null;
            }
        }

        // Resolves the reference up to three times. The result is null when the reference is
        // missing or does not resolve, or when it resolves to something other than a Transaction,
        // since the as cast fails.
        public Transaction GetBaseTrn()
        {
            if (BaseTrn != null && BaseTrn.GetKBObject(FormDesignerPart.Model) != null)
            {
                return BaseTrn.GetKBObject(FormDesignerPart.Model) as Transaction;
            }

            return null;
        }

        // This grid has no data selector, so both members are always null.
        public DataSelector FormDataSelector => null;
        public string[] DataSelectorParameterValues => null;

        // The three layout getters share one pattern: a missing reference, an unresolved one, or
        // an object that is not a Procedure all give null.
        public Procedure ExportLayoutProcedure
        {
            get { return ExportLayout?.GetKBObject(FormDesignerPart.Model) as Procedure; }
        }

        public Procedure ExportToCsvLayoutProcedure
        {
            get { return ExportToCsvLayoutObject?.GetKBObject(FormDesignerPart.Model) as Procedure; }
        }

        public Procedure ImportFromCsvLayoutProcedure
        {
            get { return ImportFromCsvLayoutObject?.GetKBObject(FormDesignerPart.Model) as Procedure; }
        }

        public bool HasOrders
        {
            // True when the grid has an Orders child.
            get { return GetChildByType<OrdersNode>() != null; }
        }

        // Lazily yields a definition for each grid variable column that is based on a KB object,
        // or that reuses an existing variable with a known type. Columns matching neither are
        // skipped. When an Orders child exists, a character OrderedBy variable with an empty
        // description comes last. As an iterator, nothing runs until enumeration, and each
        // enumeration rebuilds the sequence.
        public IEnumerable<VariableDefinition> VariablesForGrid()
        {
            foreach (VariableNode variableNode in this.GridVariables.OfType<VariableNode>())
            {
                if (variableNode.BasedOn != null)
                {
                    // The as cast passes null to VariableDefinition when the based-on object does
                    // not implement ITypedObject.
                    yield return new VariableDefinition(variableNode.VariableName, variableNode.BasedOn.GetKBObject(variableNode.FormDesignerPart.Model) as ITypedObject);
                }
                else if (variableNode.ShouldUseExistingVariable() && variableNode.TypeInfo != null)
                {
                    yield return new VariableDefinition(variableNode.VariableName, variableNode.TypeInfo);
                }
            }

            if (HasOrders)
            {
                yield return new VariableDefinition(GetVariableNameFromId("OrderedBy"), eDBType.CHARACTER)
                    { Description = string.Empty };
            }
        }

        // Unlike VariablesForGrid, this adds OrderedBy without checking for an Orders child; the
        // caller decides when it applies.
        public void DefineOrderVariables(List<VariableDefinition> varDefinition)
        {
            varDefinition.Add(new VariableDefinition(GetVariableNameFromId("OrderedBy"), eDBType.CHARACTER) { Description = string.Empty });
        }

        // The leading & gives the variable reference form used in the generated source, unlike the
        // bare names returned by the other getters.
        string IGrid.OrderByVariableName
        {
            get { return "&" + GetVariableNameFromId("OrderedBy"); }
        }

        string IGrid.GetUserControlSelectedOrderByVariableName()
        {
            return GetVariableNameFromId("SelectedOrderBy");
        }

        string IGrid.GetUserControlSelectedColumnOrderVariableName()
        {
            return GetVariableNameFromId("SelectedColumnOrder");
        }

        // Reads the name from RootNode, not this node: the grid configuration variable belongs to
        // the web form and is shared by every grid on it. Each grid tells its stored configuration
        // apart by passing its own InternalName to the load and save calls.
        string IGrid.GetGridConfigurationVariableName()
        {
            return RootNode.GetVariableNameFromId("GridConfiguration");
        }

        // Uses the same filter as VariablesForGrid but appends to the caller's list, and builds a
        // Variable on the object's VariablesPart for each grid variable. Based-on columns copy
        // their based-on settings into that Variable before the definition is added.
        // Existing-variable columns use only its name. OrderedBy is not added here, and the
        // Variable built for a column matching neither branch is not used.
        public void DefineGridViewVariables(List<VariableDefinition> variableDefinition)
        {
            var varPart = this.FormDesignerPart.KBObject.Parts.Get<VariablesPart>();
            foreach (VariableNode variableNode in this.GridVariables.OfType<VariableNode>())
            {
                var variable = new Variable(varPart);
                variable.Name = variableNode.VariableName;

                if (variableNode.BasedOn != null)
                {
                    variableNode.SetBasedOnToVariable(variable);
                    variableDefinition.Add(new VariableDefinition(variable.Name, variableNode.BasedOn.GetKBObject(variableNode.FormDesignerPart.Model) as ITypedObject));
                }
                else if (variableNode.ShouldUseExistingVariable() && variableNode.TypeInfo != null)
                {
                    variableDefinition.Add(new VariableDefinition(variable.Name, variableNode.TypeInfo));
                }
            }
        }

        // False when there is no Orders child; otherwise it asks the Orders node whether the user
        // must choose an order.
        public bool HasOrderSelection
        {
            get { return GetChildByType<OrdersNode>()?.NeedsUserChoice() ?? false; }
        }

        #region IVariablesGenerator Members
        // This grid takes no parameters: a new empty list is returned, and DefineParameters and
        // DefineAdditionalVariables add nothing.
        public IEnumerable<string> GetParameters()
        {
            return new List<string>();
        }

        public void DefineParameters(List<VariableDefinition> variableDefinitions, KBModel model)
        {
        }

        // The three Get*ActualName methods expose this node's id-to-name resolution to code that
        // sees only the IVariablesGenerator interface.
        public string GetVariableActualName(string variableId)
        {
            return GetVariableNameFromId(variableId);
        }

        public string GetControlActualName(string controlId)
        {
            return GetControlNameFromId(controlId);
        }

        public string GetEventActualName(string eventId)
        {
            return GetEventNameFromId(eventId);
        }

        public void DefineAdditionalVariables(List<VariableDefinition> a)
        {
        }

        bool IGrid.ShouldUseBaseTrn()
        {
            return UseBaseTrn;
        }

        #endregion

        #region Validation
        // Each check runs only if the earlier checks passed, so only the first group of errors is
        // reported. The aggregations-with-infinite-scroll error clears valid; the frozen-titles
        // check in the same block still runs.
        protected override bool InternalValidateData(OutputMessages output)
        {
            // Base validation runs first, and a failure there skips every check below.
            bool valid = base.InternalValidateData(output);

            if (valid)
            {
                // The paging bar control checked here comes from the model's general settings, not
                // from this grid; any error is still reported at this grid's position.
                valid = PagingBarUserControlProperty.ValidateSelectedUserControl(SELDAZOGeneralSettings.Get(Model).PagingBarUserControl, Model, output, new FormDesignerPosition(this));
            }

            if (valid)
            {
                if (GetPagingMode() == PagingMode.InfiniteScrolling && GridContainsAggregations())
                {
                    output.Add(new OutputError(Messages.AggregationsWithInfiniteScrollingnotSupported, MessageLevel.Error, new FormDesignerPosition(this)));
                    valid = false;
                }

                // Runtime is the only mode that adds the frozen-titles variable and the
                // ApplyFreezeColumnTitles body (see IncludeFreezeColumnTitlesUI), so only that
                // mode requires GenerateGridSettings.
                if (GetEffectiveFreezeColumnTitles() == FreezeColumnTitlesEnum.Runtime)
                {
                    if (!GenerateGridSettings)
                    {
                        output.Add(new OutputError(Messages.FreezeColumnTitlesRuntimeNeedsGridSettings, MessageLevel.Error, new FormDesignerPosition(this)));
                        valid = false;
                    }
                }
            }

            // Validates that a business analysis view is not added the grid if theres a layout and it is not supported
            valid = valid && (!this.HasChildNodeType(typeof(BusinessAnalysisViewNode)) ||
                                Validate.LayoutSupported(this.GetLayoutObject(), output));


            if (valid)
            {
                // The CSV import check receives the responsive layout object looked up in the
                // cache (the ?. passes a null key when none is set), this node's attributes, and
                // whether the root form uses the Responsive generator. It runs only when every
                // earlier check passed.
                valid = ImportFromCsvProperty.Instance.IsValid(LayoutObjectCache.GetLayoutObject(ResponsiveLayoutObject?.EntityKey, Model), Attributes, ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive), output, new FormDesignerPosition(this));
            }


            return valid;

        }
        #endregion
        #region Properties

        // The getter resolves the stored value through GetClassType instead of reading the raw
        // property; GridWebForm and GetGridAbstractWebForm use its ToString() as the grid class.
        [Category("Appearance"),
        DefaultValue("Grid_WorkWith"),
        BaseClassType(BaseClassTypesEnum.Grid),
        BaseDesignerNodeVisibleResolver("Scroll"),
        Description("Class"),
        NodePropertyDefinition()]
        public override ClassType Theme
        {
            get
            {
                return GetClassType(this, "Theme");
            }
            set { SetPropertyValue("Theme", value); }
        }

        // IsVisibleProperty shows this only when the form does not use the Responsive generator;
        // when set, GridWebForm passes its Id as the SflRender grid property.
        [BaseDesignerNodeVisibleResolver(""),
        NodePropertyDefinition]
        public UserControlReference CustomRender
        {
            get { return GetPropertyValue<UserControlReference>("CustomRender"); }
            set { SetPropertyValue("CustomRender", value); }
        }

        // AllowSelection sets the grid's AllowSelection property in both markup builders, adds the
        // Grid_AllowSelection class in the abstract form, and, together with
        // GenerateOnLineActivateEvent, turns on the OnLineActivate event and subroutine.
        [Category("Behavior"),
        DefaultValue(false),
        NodePropertyDefinition()]
        public bool AllowSelection
        {
            get { return GetPropertyValue<bool>("AllowSelection"); }
            set { SetPropertyValue("AllowSelection", value); }
        }

        // Defaults to true but matters only while AllowSelection is on; IsVisibleProperty hides it
        // otherwise.
        [Category("Behavior"),
        BaseDesignerNodeVisibleResolver("AllowSelection"),
        DefaultValue(true),
        NodePropertyDefinition()]
        public bool GenerateOnLineActivateEvent
        {
            get { return GetPropertyValue<bool>("GenerateOnLineActivateEvent"); }
            set { SetPropertyValue("GenerateOnLineActivateEvent", value); }
        }

        // This property and the CSV ones below keep their values in Attributes through shared
        // property-definition singletons, so the definition class, not this node, owns storage and
        // defaults.
        [NodePropertyDefinition(Definition = typeof(ExportToSpreadsheetProperty))]
        public bool Export
        {
            get { return ExportToSpreadsheetProperty.Instance.GetValue(Attributes); }
            set { ExportToSpreadsheetProperty.Instance.SetValue(Attributes, value); }
        }

        // GetDefaultValue computes the default from the general settings name format; the
        // OnParentChange resolver re-evaluates it when the parent changes.
        [Category("Export to spreadsheet"),
        BaseDesignerNodeVisibleResolver("Export"),
        BaseDesignerNodeDefaultValueResolver("OnParentChange"),
        NodePropertyDefinition()]
        public string GeneratedExportObjectName
        {
            get { return GetPropertyValue<string>("GeneratedExportObjectName"); }
            set { SetPropertyValue("GeneratedExportObjectName", value); }
        }

        [Category("Export to spreadsheet"),
        BaseDesignerNodeVisibleResolver("Export"),
        NodePropertyDefinition()]
        public string ExportCondition
        {
            get { return GetPropertyValue<string>("ExportCondition"); }
            set { SetPropertyValue("ExportCondition", value); }
        }

        // GetDefaultValue takes the default from the export layout in global settings;
        // ExportLayoutProcedure resolves the reference for generation.
        [Category("Export to spreadsheet"),
        KBObjectReferenceSettings(typeof(Procedure)),
        NodePropertyDefinition(),
        BaseDesignerNodeVisibleResolver("Export"),
        BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public KBObjectReference ExportLayout
        {
            get { return GetPropertyValue<KBObjectReference>("ExportLayout"); }
            set { SetPropertyValue("ExportLayout", value); }
        }

        [NodePropertyDefinition(Definition = typeof(ExportToCsvProperty))]
        public bool ExportToCsv
        {
            get { return ExportToCsvProperty.Instance.GetValue(Attributes); }
            set { ExportToCsvProperty.Instance.SetValue(Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(ExportToCsvGeneratedObjectNameProperty))]
        public string ExportToCsvGeneratedObjectName
        {
            get { return ExportToCsvGeneratedObjectNameProperty.Instance.GetValue(Attributes); }
            set { ExportToCsvGeneratedObjectNameProperty.Instance.SetValue(Attributes, value); }
        }

        // Held as Code, unlike ExportCondition, which is a plain string.
        [NodePropertyDefinition(Definition = typeof(ExportToCsvConditionProperty))]
        public Code ExportToCsvCondition
        {
            get { return ExportToCsvConditionProperty.Instance.GetValue(Attributes); }
            set { ExportToCsvConditionProperty.Instance.SetValue(Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(ExportToCsvLayoutObjectProperty))]
        public KBObjectReference ExportToCsvLayoutObject
        {
            get { return ExportToCsvLayoutObjectProperty.Instance.GetValue(Attributes); }
            set { ExportToCsvLayoutObjectProperty.Instance.SetValue(Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(ImportFromCsvProperty))]
        public bool ImportFromCsvEnabled
        {
            get { return ImportFromCsvProperty.Instance.GetValue(Attributes); }
            set { ImportFromCsvProperty.Instance.SetValue(Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(ImportFromCsvGeneratedObjectNameProperty))]
        public string ImportFromCsvGeneratedObjectName
        {
            get { return ImportFromCsvGeneratedObjectNameProperty.Instance.GetValue(Attributes); }
            set { ImportFromCsvGeneratedObjectNameProperty.Instance.SetValue(Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(ImportFromCsvPreviewGeneratedObjectNameProperty))]
        public string ImportFromCsvPreviewGeneratedObjectName
        {
            get { return ImportFromCsvPreviewGeneratedObjectNameProperty.Instance.GetValue(Attributes); }
            set { ImportFromCsvPreviewGeneratedObjectNameProperty.Instance.SetValue(Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(ImportFromCsvPreviewPanelGeneratedObjectNameProperty))]
        public string ImportFromCsvPreviewPanelGeneratedObjectName
        {
            get { return ImportFromCsvPreviewPanelGeneratedObjectNameProperty.Instance.GetValue(Attributes); }
            set { ImportFromCsvPreviewPanelGeneratedObjectNameProperty.Instance.SetValue(Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(ImportErrorManagementPolicyProperty))]
        public ImportErrorManagementPolicyOptions ImportErrorManagementPolicy
        {
            get { return ImportErrorManagementPolicyProperty.Instance.GetValue(Attributes); }
            set { ImportErrorManagementPolicyProperty.Instance.SetValue(Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(ImportFromCsvLayoutObjectProperty))]
        public KBObjectReference ImportFromCsvLayoutObject
        {
            get { return ImportFromCsvLayoutObjectProperty.Instance.GetValue(Attributes); }
            set { ImportFromCsvLayoutObjectProperty.Instance.SetValue(Attributes, value); }
        }

        // Builds a new object on every read, so a copy taken earlier does not see later property
        // changes.
        public ImportFromCsvInfo ImportFromCsvInfo
        {
            get
            {
                return new ImportFromCsvInfo
                {
                    GeneratedObjectName = this.ImportFromCsvGeneratedObjectName,
                    GeneratedPreviewObjectName = this.ImportFromCsvPreviewGeneratedObjectName,
                    GeneratedPreviewPanelObjectName = this.ImportFromCsvPreviewPanelGeneratedObjectName
                };
            }
        }

        #endregion

        #region Methods
        // Both must hold: the designer setting allows selection, and at least one visible column
        // is hideable. The discards drop the column lists that
        // ShouldGenerateRuntimeColumnSelection builds along the way.
        public bool ShouldGenerateAllowRuntimeColumnSelection()
        {
            return GetAllowRuntimeColumnSelectionValue() &&
                    ShouldGenerateRuntimeColumnSelection(out _, out _, out _);
        }

        // The columns setting counts only when GenerateGridSettings is on or the form uses a
        // non-Responsive generator, and a columns child exists. For example, Responsive with
        // GenerateGridSettings false gives false whatever the columns say. A non-Responsive
        // generator with AllowRuntimeColumnSelection true gives true.
        public bool GetAllowRuntimeColumnSelectionValue()
        {
            if ((this.GenerateGridSettings || (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Responsive) &&
                GetChildByType<GridColumnsNode>() != null)
            {
                return GetChildByType<GridColumnsNode>().AllowRuntimeColumnSelection;
            }

            return false;
        }

        // Off when there is no columns child or its freeze property is disabled; otherwise the
        // columns' own value. Validation, IncludeFreezeColumnTitlesUI and the save code all read
        // this effective value, not the raw property.
        public override FreezeColumnTitlesEnum GetEffectiveFreezeColumnTitles()
        {
            if (GetChildByType<GridColumnsNode>() == null || !GetChildByType<GridColumnsNode>().ISEnabledFreezeColumnTitlesProperty())
            {
                return FreezeColumnTitlesEnum.Off;
            }

            return GetChildByType<GridColumnsNode>().FreezeColumnTitles;
        }

        // No when there is no columns child; otherwise the columns node's setting.
        public override HorizontalScrollEnum GetEffectiveHorizontalScroll()
        {
            if (GetChildByType<GridColumnsNode>() == null)
            {
                return HorizontalScrollEnum.No;
            }

            return GetChildByType<GridColumnsNode>().HorizontalScroll;
        }

        // Any one of three features needs the shared grid configuration: hideable columns with
        // selection allowed, runtime frozen titles, or column reordering other than No. When
        // false, ApplyGridConfiguration returns null, the refresh code skips its Do call, and the
        // save code skips load and save.
        public bool ShouldGenerateGridConfiguration()
        {
            return ShouldGenerateAllowRuntimeColumnSelection() ||
                IncludeFreezeColumnTitlesUI ||
                GetAllowRuntimeColumnOrderCustomizationEffectiveValue() != RuntimeColumnReorderValue.No;
        }

        public override bool IncludeFreezeColumnTitlesUI
        {
            get
            {
                return GetEffectiveFreezeColumnTitles() == FreezeColumnTitlesEnum.Runtime;
            }
        }

        // Null without a columns child, a case HasConditionalRowClasses checks before reading
        // ConditionalClasses.
        public ConditionalThemeClasses ConditionalRowClasses => GetChildByType<GridColumnsNode>()?.ConditionalRowClasses;

        // GenerateOnLineActivateEvent follows the AllowSelection value in the property bag passed
        // in, not this node's stored value. CustomRender shows only outside the Responsive
        // generator. The three spreadsheet export settings follow this node's Export value. Every
        // other name goes to the base class.
        public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "GenerateOnLineActivateEvent":
                    return propertyBag.GetPropertyValue<bool>("AllowSelection");
                case "CustomRender":
                    return ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Responsive);
                case "GeneratedExportObjectName":
                case "ExportLayout":
                case "ExportCondition":
                    return Export;
                default:
                    return base.IsVisibleProperty(propertyName, propertyBag);
            }
        }

        // Handles two properties itself and returns true for both, even when ExportLayout stays
        // null because global settings hold no export layout. For every other name, value is still
        // null at the end, so the result comes from the base class.
        public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;

            switch (propertyName)
            {
                case "ExportLayout":
                    {
                        value = null;
                        if (GlobalSettings.GetExportLayout(ResolverHelper.GetModel(properties)) != null)
                        {
                            value = new KBObjectReference(GlobalSettings.GetExportLayout(ResolverHelper.GetModel(properties)));
                        }
                        return true;
                    }
                case "GeneratedExportObjectName":
                    {
                        // The name joins the object name and the grid's InternalName and replaces
                        // <ObjectName> in the format from global settings. For example, object
                        // Customers with grid Grid1 gives CustomersGrid1, so a format
                        // Export<ObjectName> yields ExportCustomersGrid1.
                        string name = ((KBObject)KBObject).Name + InternalName;
                        value = Strings.ReplaceKeyword(GlobalSettings.GetGeneratedReportObjectNameFormat(ResolverHelper.GetModel(properties)), "<ObjectName>", name);
                        return true;
                    }
            }

            // No switch case leaves without returning, so value is null here and the expression
            // reduces to the base call.
            return (value != null) || base.GetDefaultValue(propertyName, properties, out value);
        }

        // The BusinessAnalysisViewNode child type is offered only when
        // SupportsBusinessAnalysisViewNode allows it; every other supported child type passes
        // through unchanged.
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            if (SupportsBusinessAnalysisViewNode())
                return base.GetSupportChildsTypes();
            else
                return base.GetSupportChildsTypes().Where(c => c != typeof(BusinessAnalysisViewNode));

        }

        // Builds a grid-rendered selection summary with one field per IGridItem column, each
        // naming its column by InternalName. The candidate name is the grid's name plus
        // _SelectionSummary, and SetNewInternalName then settles the final name in the part. A
        // columns child is required, since it is read without a null check.
        internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
        {
            SelectionSummaryNode selectionSummary = new SelectionSummaryNode(this, FormDesignerPart) { CandidateInternalName = this.InternalName + "_SelectionSummary", GridSummaryRender = SelectionSummaryNode.GridSummaryRender_Enum.Grid };
            FormDesignerPart.SetNewInternalName(selectionSummary);

            foreach (IGridItem item in GetChildByType<GridColumnsNode>().Children.OfType<IGridItem>())
            {
                SelectionSummaryFieldNode summaryField = new SelectionSummaryFieldNode(selectionSummary, FormDesignerPart) { GridFieldName = item.InternalName };
                selectionSummary.Children.Add(summaryField);
            }

            return selectionSummary;
        }

        // Nested grids never need a grid key. Other grids need one when any action under the
        // columns node, at any depth, has Confirm set to Conditional, or when new row selection is
        // generated.
        internal override bool NeedGenerateGridKey
        {
            get
            {
                if (IsNestedGrid)
                    return false;

                return GetChildByType<GridColumnsNode>().SelectElements<ActionNode>(@".//Action[@Confirm = ""Conditional""]").Any() || ShouldGenerateNewRowSelection();
            }
        }

        // The new check-all is used only when the form does not use the deprecated multirow logic,
        // the grid's multirow selection uses an SDT or keys, and paging is one page at a time. The
        // GridContainsMultirrowVariables result is not read.
        public override bool ShouldGenerateNewCheckAll()
        {
            if (!(FormDesignerPart.RootElement as WebFormNode).ShouldGenerateDeprecatedMultirowLogic())
            {
                bool useSDT, useKeys, GridContainsMultirrowVariables;
                HasMultirrow(out GridContainsMultirrowVariables, out useSDT, out useKeys);
                return (useSDT || useKeys) && GetPagingMode() == PagingMode.OnePageAtATime;
            }

            return false;
        }

        // For the classic form, returns an empty string unless column selection will be generated
        // and the K2BSelectColumn image exists in the model. The image's click raises this grid's
        // SelectColumns event.
        protected override string GetRuntimeColumnSelectionWebForm(WebFormPart webFormPart)
        {
            if (ShouldGenerateAllowRuntimeColumnSelection() == false)
            {
                return string.Empty;
            }

            Image image = Image.Get(FormDesignerPart.Model, "K2BSelectColumn");
            if (image == null)
            {
                return string.Empty;
            }
            return WebForm.Image(GetControlNameFromId("SelectColumns"), "K2BActionGridImage", image.Key.ToString(), GetEventNameFromId("SelectColumns"));
        }

        // Builds classic grid markup. Row selection turns client sorting off and fixes the
        // check-box column at width 20 without auto-resize. Otherwise client sorting follows
        // ActivateSortableGrids, unless header sorting runs on the server, which turns it off.
        // Multi-selection drag and drop turns on both drag and drop; otherwise each follows its
        // own flag.
        protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
            WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

            StringBuilder sb = new StringBuilder();

            Dictionary<string, object> gridProperties = new Dictionary<string, object>(2);
            Dictionary<string, object> gridControlProperties = new Dictionary<string, object>(2);
            if (ShouldIncludeRowSelection())
            {
                gridProperties.Add("Sortable", false);
                gridControlProperties.Add("ColAutoResize", false);
                gridControlProperties.Add("ColWidth", 20);
            }
            else if (!settings.GenerateColumnHeaderSortingInServer)
            {
                gridProperties.Add("Sortable", settings.ActivateSortableGrids);
            }
            else
            {
                gridProperties.Add("Sortable", false);
            }
            if (CustomRender != null)
            {
                gridProperties.Add("SflRender", CustomRender.Id);
            }
            gridProperties.Add("AllowSelection", this.AllowSelection);
            if (HasMultipleSelectionDragAndDrop())
            {
                gridProperties.Add("AllowDrag", true);
                gridProperties.Add("AllowDrop", true);
            }
            else
            {
                if (AllowDrag)
                {
                    gridProperties.Add("AllowDrag", true);
                }
                if (AllowDrop)
                {
                    gridProperties.Add("AllowDrop", true);
                }
            }
            if (GridType == GridType_Enum.SDTGrid)
            {
                gridProperties.Add("SdtColMember", GetSDTCollection());
            }

            if (BaseTrn != null && GridType == GridType_Enum.WithBaseTable)
            {
                gridProperties.Add("ControlBaseTable", BaseTrn.GetFullQualifiedName(FormDesignerPart.Model));
            }
            // With check-all or the order-by control, the grid is wrapped in a one-row table.
            // Check-all takes the first cell and a new cell is opened for the grid, while the
            // order-by control gets its own cell after the grid. With both, the cells are
            // CheckAll, Grid, OrderBy; with only order-by, Grid, OrderBy.
            if (ShouldGenerateNewCheckAll() || ShouldGenerateOrderByUserControl())
            {
                sb.Append(WebForm.BeginTable(GetControlNameFromId("TableGridContainer"), settings.CheckAllAndGridContainerClass));
                sb.Append(WebForm.BeginTableRow());
                sb.Append(WebForm.BeginTableCell());
                if (ShouldGenerateNewCheckAll())
                {
                    sb.Append(WebForm.Variable(GetVariableNameFromId("CheckAll"), settings.CheckAllClass));
                    sb.Append(WebForm.EndTableCell());
                    sb.Append(WebForm.BeginTableCell());
                }
            }

            // Takes the theme text, the conditions, orders and maxRows passed in, and fixed style
            // and border arguments.
            sb.Append(WebForm.BeginGrid(GetControlNameFromId("Grid"), Theme.ToString(),
                        conditions, orders, maxRows, BackColorStyle_Enum.RedHeaderSilverLines, 1, 0, gridProperties));

            // The selection check box is written before the columns node's markup, so it becomes
            // the grid's first column.
            if (ShouldIncludeRowSelection())
            {
                sb.Append(WebForm.GridVariable(GetVariableNameFromId("ItemSelected"), string.Empty, string.Empty, true, null, gridControlProperties));
            }

            sb.Append(GetChildByType<GridColumnsNode>().GetWebForm(webFormPart));
            sb.Append(WebForm.EndGrid());

            // Closes the wrapper table opened above under the same condition, so the table tags
            // pair up.
            if (ShouldGenerateNewCheckAll() || ShouldGenerateOrderByUserControl())
            {
                if (ShouldGenerateOrderByUserControl())
                {
                    sb.Append(WebForm.EndTableCell());
                    sb.Append(WebForm.BeginTableCell());
                    // The & is written as &amp; because the element is emitted as XML text. The
                    // attributes bind the control to this grid's order list and selected-order
                    // variables.
                    sb.Append("<gxK2BOrderBy " +
                                    "ControlName =\"" + GetControlNameFromId(GridNode.ControlIds.OrderByUC) + "\" " +
                                    "GridOrders=\"&amp;" + GetVariableNameFromId("GridOrders") + "\" " +
                                    "SelectedOrderBy=\"&amp;" + GetVariableNameFromId("SelectedOrderBy") + "\" " +
                                    "/>");
                }

                sb.Append(WebForm.EndTableCell());
                sb.Append(WebForm.EndTableRow());
                sb.Append(WebForm.EndTable());
            }

            return sb.ToString();
        }

        // The order-by and column-order events keep the parameters the user wrote in their
        // signatures; every other method follows the base rule.
        public override bool KeepUserParameters(MethodDefAttribute method)
        {
            if (method.InternalId == GridNode.EventIds.OrderByUCClick || method.InternalId == GridNode.EventIds.ColumnOrderChanged)
            {
                return true;
            }

            return base.KeepUserParameters(method);
        }

        // Abstract-form counterpart of GetRuntimeColumnSelectionWebForm with its own rule. The
        // image appears when selection is allowed and grid settings are not generated, and no
        // hideable-column check is made. It returns null, not an empty string, when nothing is
        // produced.
        protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
        {
            if (this.GetAllowRuntimeColumnSelectionValue() && !ShouldGenerateGridSettings())
            {
                Image image = (Image)KBObject.Get(webFormPart.Model, ObjClass.Image, new QualifiedName("K2BSelectColumn"));
                if (image != null)
                {
                    var eventDictionary = new Dictionary<string, object>()
                    {
                        ["eventGX"] = GetEventNameFromId("SelectColumns")
                    };

                    return WebLayoutHelper.Image(GetControlNameFromId("SelectColumns"), "K2BActionGridImage", image.Key.ToString(), eventDictionary);
                }
            }
            return null;
        }

        // Builds the abstract (responsive) grid markup. It uses the same sorting and drag rules as
        // GridWebForm, plus BackStyle 3 under row selection, paging mode properties and MaxRows.
        // For SDT grids it sets collection instead of SdtColMember.
        protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
            WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

            Dictionary<string, object> properties = new Dictionary<string, object>(2);
            Dictionary<string, object> controlProperties = new Dictionary<string, object>(2);

            if (ShouldIncludeRowSelection())
            {
                properties.Add("Sortable", false);

                properties.Add("BackStyle", 3);
                controlProperties.Add("ColAutoResize", false);
                controlProperties.Add("ColWidth", 20);
            }
            else if (!settings.GenerateColumnHeaderSortingInServer)
            {
                properties.Add("Sortable", settings.ActivateSortableGrids);
            }
            else
            {
                properties.Add("Sortable", false);
            }

            // The helper reads this node's paging settings and adds the matching entries to the
            // same property dictionary.
            ContentPagePropertiesBasicFunctions.AddPagingModeProperties(this, properties);

            properties.Add("AllowSelection", this.AllowSelection);
            if (GridType == GridType_Enum.SDTGrid)
            {
                properties.Add("collection", GetSDTCollection());
            }
            if (BaseTrn != null && GridType == GridType_Enum.WithBaseTable)
            {
                properties.Add("ControlBaseTable", BaseTrn.GetFullQualifiedName(FormDesignerPart.Model));
            }
            properties.Add("MaxRows", maxRows);
            if (HasMultipleSelectionDragAndDrop())
            {
                properties.Add("AllowDrag", true);
                properties.Add("AllowDrop", true);
            }
            else
            {
                if (AllowDrag)
                {
                    properties.Add("AllowDrag", true);
                }
                if (AllowDrop)
                {
                    properties.Add("AllowDrop", true);
                }
            }

            StringBuilder sb = new StringBuilder();

            // AllowSelection prepends a class, so theme Grid_WorkWith becomes "Grid_AllowSelection
            // Grid_WorkWith".
            string gridThemeClass = Theme.ToString();
            if (AllowSelection)
            {
                gridThemeClass = $"Grid_AllowSelection {gridThemeClass}";
            }

            // When any of these features is on, a container section opens with a first item that
            // will hold the grid; check-all, when present, takes its own item before the grid's.
            bool generateResponsiveGrid = ShouldGenerateNewCheckAll() ||
                                          ShouldGenerateOrderByUserControl() ||
                                          GridContainsAggregations() ||
                                          GridContainsColumnFilters() ||
                                          ContainsOverflowActionMenu() ||
                                          ContainsActionGroups() ||
                                          this.ShouldGenerateGridExtensionUC();

            if (generateResponsiveGrid)
            {
                sb.Append(WebLayoutHelper.BeginSection(GetControlNameFromId("TableGridContainer"), settings.CheckAllAndGridContainerClass));
                sb.Append(WebLayoutHelper.BeginSectionItem());

                if (ShouldGenerateNewCheckAll())
                {
                    Dictionary<string, object> controlPropertiesVariableCheckAll = new Dictionary<string, object>()
                    {
                        ["labelPosition"] = "None"
                    };
                    sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId("CheckAll"), settings.CheckAllClass, string.Empty, null, controlPropertiesVariableCheckAll));
                    sb.Append(WebLayoutHelper.EndSectionItem());
                    sb.Append(WebLayoutHelper.BeginSectionItem());
                }
            }

            // The Unique property is not supported for Extended Tables yet.
            if (GridType == GridType_Enum.WithBaseTable)
            {
                // The helper receives this node's Unique value and adds the property to the grid's
                // set only when needed.
                UniqueHelper.AddUniquePropertyIfNeeded(this.Unique, properties);
            }

            sb.Append(WebLayoutHelper.BeginSimpleGrid(GetControlNameFromId("Grid"), gridThemeClass,
                        conditions, orders, properties));

            // The selection check box comes first, at width 20 and height 17, styled with the
            // check-box column class from the designer settings.
            if (ShouldIncludeRowSelection())
            {
                Dictionary<string, object> controlPropertiesVariable = new Dictionary<string, object>()
                {
                    ["ColAutoResize"] = false,
                    ["ColWidth"] = 20,
                    ["Height"] = 17,
                    ["ColVisible"] = true,
                    ["ColumnClass"] = settings.CheckBoxColumnClass
                };
                sb.Append(WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("ItemSelected"), "CheckBoxInGrid", string.Empty, null, controlPropertiesVariable));
            }

            SELDAZOGeneralSettings generalSettings = SELDAZOGeneralSettings.Get(Model);

            // The row-detail expand action goes before or after the columns according to the
            // overflow menu position in the general settings; each branch adds it at most once.
            if (generalSettings.OverflowMenuPosition == OverflowMenuPositionEnum.BeforeColumns)
            {
                RowDetailWebComponentHelper.AppendRowDetailExpandActionWebForm(GetChildByType<GridColumnsNode>(), sb);
            }

            sb.Append(GetChildByType<GridColumnsNode>().GetAbstractWebForm(webFormPart));

            if (generalSettings.OverflowMenuPosition == OverflowMenuPositionEnum.AfterColumns)
            {
                RowDetailWebComponentHelper.AppendRowDetailExpandActionWebForm(GetChildByType<GridColumnsNode>(), sb);
            }

            sb.Append(WebLayoutHelper.EndSimpleGrid());

            // Closes the grid's section item, then adds the extension control item, the column
            // filter sections and the row-detail section as needed, and closes the container
            // section.
            if (ShouldGenerateNewCheckAll() ||
                this.ShouldGenerateGridExtensionUC() ||
                RowDetailWebComponentHelper.ShouldGenerateRowDetailComponent(GetChildByType<GridColumnsNode>()))
            {
                sb.Append(WebLayoutHelper.EndSectionItem());

                if (this.ShouldGenerateGridExtensionUC())
                {
                    sb.Append(WebLayoutHelper.BeginSectionItem());
                    this.AppendGridExtensionUCWebForm(sb);
                    sb.Append(WebLayoutHelper.EndSectionItem());
                }

                if (GridContainsColumnFilters())
                {
                    AppendColumnFilterSections(sb);
                }

                if (RowDetailWebComponentHelper.ShouldGenerateRowDetailComponent(GetChildByType<GridColumnsNode>()))
                {
                    sb.Append(WebLayoutHelper.BeginSectionItem());
                    RowDetailWebComponentHelper.AppendRowDetailSectionWebForm(GetChildByType<GridColumnsNode>(), sb);
                    sb.Append(WebLayoutHelper.EndSectionItem());
                }

                sb.Append(WebLayoutHelper.EndSection());
            }

            return sb.ToString();
        }

        // False when the grid has no filters; otherwise true when the filters node lists at least
        // one column filter for the given item.
        internal bool ColumnFiltersExistForColumn(IGridItem item)
        {
            FiltersNode filtersNode = GetChildByType<FiltersNode>();

            if (filtersNode == null)
            {
                return false;
            }

            return !filtersNode.GetColumnFiltersForColumn(item).IsEmpty();
        }

        // For each grid item with column filters, adds a section item holding a section named by
        // the item, with one item per filter variable; items without filters add nothing. A
        // FiltersNode child is required, and GetGridAbstractWebForm calls this only after
        // GridContainsColumnFilters returned true.
        private void AppendColumnFilterSections(StringBuilder sb)
        {
            FiltersNode filtersNode = GetChildByType<FiltersNode>();
            foreach (IGridItem item in this.GridItems)
            {
                IEnumerable<VariableNode> columnFiltersForColumn = filtersNode.GetColumnFiltersForColumn(item);

                if (!columnFiltersForColumn.IsEmpty())
                {
                    sb.Append(WebLayoutHelper.BeginSectionItem());
                    sb.Append(WebLayoutHelper.BeginSection(item.GetColumnFiltersSectionControlName(), "K2BT_GridColumnFilterSection K2BT_EditableForm"));
                    foreach (VariableNode varNode in columnFiltersForColumn)
                    {
                        sb.Append(WebLayoutHelper.BeginSectionItem());
                        varNode.AppendGridColumnFilterAbstractWebForm(sb);
                        sb.Append(WebLayoutHelper.EndSectionItem());
                    }
                    sb.Append(WebLayoutHelper.EndSection());
                    sb.Append(WebLayoutHelper.EndSectionItem());
                }
            }
        }

        // True when any column implementing IDataItemWithPills actually has pills; false without a
        // columns child.
        public bool GridContainsPillsInColumns()
        {
            GridColumnsNode grid = GetChildByType<GridColumnsNode>();

            if (grid == null)
            {
                return false;
            }

            return grid.Children.OfType<IDataItemWithPills>().Any(i => DataItemWithPillsHelper.HasPills(i));
        }

        public bool GridContainsColumnFilters()
        {
            FiltersNode filtersNode = GetChildByType<FiltersNode>();

            return filtersNode?.ContainsColumnFilters() ?? false;
        }

        // An action counts unless its MoveToOverflowMenu is exactly "Never", a case-sensitive
        // ordinal compare; false without a columns child.
        public bool ContainsOverflowActionMenu()
        {
            return GetChildByType<GridColumnsNode>()?.GetChildrenByType<ActionNode>()?.Any(a => a.MoveToOverflowMenu != "Never") ?? false;
        }

        public bool ContainsActionGroups()
        {
            return GetChildByType<GridColumnsNode>()?.GetChildrenByType<ActionGroupNode>()?.Any() ?? false;
        }

        // Every condition must hold: smooth UX, server-side header sorting, and an Orders child
        // that needs a user choice. Some order option's attribute must also be on the grid, as an
        // attribute column with the same key or as a variable based on it. For example, an order
        // on CustomerName shows the control only if CustomerName, or a variable based on it, is a
        // column.
        public bool ShouldGenerateOrderByUserControl()
        {
            WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            OrdersNode ordersNode = GetChildByType<OrdersNode>();

            return (FormDesignerPart.RootElement as WebFormNode).HasSmoothUX() &&
                   settings.GenerateColumnHeaderSortingInServer &&
                   ordersNode != null &&
                   ordersNode.NeedsUserChoice() &&
                   ordersNode.GecyviLorptions().Any(or => or.Attribute != null &&
                                                          (GridAttributes.Any(att => (att.Attribute.EntityKey == or.Attribute.Key)) ||
                                                           GridVariables.Any(var => var.BasedOn != null && var.BasedOn.BasedOn == BasedOnType.Attribute && var.BasedOn.ObjKey == or.Attribute.Key)));
        }

        // The order matters: the base start code comes first, then a blank line, the grid
        // extension setup, the row-detail control setup and, last, the order-by list.
        internal override void AppendGridStartEventCode(StringBuilder sb)
        {
            base.AppendGridStartEventCode(sb);
            sb.AppendLine();
            this.AppendGridExtensionsInitializationCode(sb);
            RowDetailWebComponentHelper.AppendRowDetailUCInitialization(GetChildByType<GridColumnsNode>(), sb);
            AppendOrderByUCInitializationCode(sb);
        }

        // Only for the wizard-flow generator. Fills GridOrders with one item per column that has
        // an ascending or descending order option. Ascending and descending hold indexes into
        // GecyviLorptions, or -1 when that direction is missing. GridColumnIndex is 1-based and
        // counts only columns that have orders. For example, if the columns are A (ordered), B
        // (unordered) and C (ordered), A gets index 1 and C gets index 2.
        private void AppendOrderByUCInitializationCode(StringBuilder sb)
        {
            if (RootNode.WebFormGenerator == WebFormGenerators_Enum.acWWizardFlow &&
                ShouldGenerateOrderByUserControl())
            {
                // Points the order-by control at the grid's runtime name, then starts a fresh
                // GridOrders list for the items below.
                sb.AppendLine(GetControlNameFromId(GridNode.ControlIds.OrderByUC) + ".GridControlName = " + GetControlNameFromId("Grid") + ".InternalName");
                sb.AppendLine("&" + GetVariableNameFromId("GridOrders") + " = new()");
                int i = 0;
                foreach (BaseDesignerNode item in GetChildByType<GridColumnsNode>().Children)
                {
                    int ascendingIndex = -1, descendingIndex = -1;
                    if (item is AttributeNode)
                    {
                        AttributeNode att = item as AttributeNode;
                        // FindIndex returns the first match, so when two order options share an
                        // attribute and direction only the first index is used. GecyviLorptions is
                        // called anew for each lookup.
                        ascendingIndex = GetChildByType<OrdersNode>().GecyviLorptions()
                             .FindIndex(o => o.Attribute != null &&
                                         o.Attribute.Key == att.Attribute.EntityKey &&
                                         o.Ascending);
                        descendingIndex = GetChildByType<OrdersNode>().GecyviLorptions()
                             .FindIndex(o => o.Attribute != null &&
                                     o.Attribute.Key == att.Attribute.EntityKey &&
                                     !o.Ascending);
                    }
                    else if (item is VariableNode)
                    {
                        VariableNode var = item as VariableNode;
                        // A variable column is matched only when it is based on an attribute, by
                        // comparing that attribute's key with each option's attribute.
                        if (var.IsBasedOnAttribute())
                        {
                            ascendingIndex = GetChildByType<OrdersNode>().GecyviLorptions()
                                 .FindIndex(o => o.Attribute != null &&
                                         o.Attribute.Key == var.BasedOn.ObjKey &&
                                         o.Ascending);
                            descendingIndex = GetChildByType<OrdersNode>().GecyviLorptions()
                                 .FindIndex(o => o.Attribute != null &&
                                         o.Attribute.Key == var.BasedOn.ObjKey &&
                                         !o.Ascending);
                        }
                    }

                    if (descendingIndex != -1 || ascendingIndex != -1)
                    {
                        //column has order options, add to grid orders
                        i++;
                        // For example, the second ordered column with ascending index 0 and
                        // descending index 3 emits AscendingOrder = 0, DescendingOrder = 3 and
                        // GridColumnIndex = 2, and then adds the item to GridOrders.
                        sb.AppendLine("&" + GetVariableNameFromId("GridOrder") + " = new()");
                        sb.AppendLine($"&{GetVariableNameFromId("GridOrder")}.AscendingOrder = {ascendingIndex}");
                        sb.AppendLine($"&{GetVariableNameFromId("GridOrder")}.DescendingOrder = {descendingIndex}");
                        sb.AppendLine($"&{GetVariableNameFromId("GridOrder")}.GridColumnIndex = {i}");
                        sb.AppendLine("&" + GetVariableNameFromId("GridOrders") + ".Add(&" + GetVariableNameFromId("GridOrder") + ")");
                    }
                }
            }
        }

        // The three import and export events each map to a report type, and their bodies come from
        // the matching generator.
        [BaseDesignerNodeMethodImplementer(Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.GridNode.EventIds.ExportEvent)]
        public string GenerateExportEvent()
        {
            return GenerateReportEvent(Report.ReportTypes.Export);
        }

        [BaseDesignerNodeMethodImplementer(Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.GridNode.EventIds.ExportToCsv)]
        public string GenerateExportToCsvEvent()
        {
            return GenerateReportEvent(Report.ReportTypes.ExportToCsv);
        }

        [BaseDesignerNodeMethodImplementer(Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.GridNode.EventIds.ImportFromCsv)]
        public string GenerateImportFromCsvEvent()
        {
            return GenerateReportEvent(Report.ReportTypes.ImportFromCsv);
        }

        // Returns the generator's caller event code when it will be generated, else null so no
        // event body is emitted. Get must return a generator for each of the three types, since
        // its result is used without a null check.
        private string GenerateReportEvent(Report.ReportTypes exportAction)
        {
            ImportExportGenerator generator = ExportGenerators.Get(exportAction);
            if (generator.ShouldBeGenerated)
            {
                return generator.CollectionProcessingObject.CallerObjectEventCode();
            }

            return null;
        }

        // Only Yes produces a body; every other value emits nothing.
        [BaseDesignerNodeMethodImplementer(Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.GridNode.EventIds.ColumnOrderChanged)]
        public string GenerateColumnOrderChangedEvent()
        {
            if (GetAllowRuntimeColumnOrderCustomizationEffectiveValue() == RuntimeColumnReorderValue.Yes)
            {
                StringBuilder sb = new StringBuilder();
                this.AppendColumnOrderChangedEventCode(sb);
                return sb.ToString();
            }

            return null;
        }

        // The generated handler copies the user's choice into OrderedBy and mirrors it into the
        // grid settings variable when the settings include an order UI, then reloads the grid.
        // Base-table, no-base-table and data-provider grids either reset CurrentPage to 1 and
        // Refresh, or only Refresh, according to OnChangeOrder. SDT grids reach the second branch
        // and call FirstPage or Refresh.
        [BaseDesignerNodeMethodImplementer(Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.GridNode.EventIds.OrderByUCClick)]
        public string GenerateHeaderOrderByUCClickHandlerEvent()
        {
            if (ShouldGenerateOrderByUserControl())
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("&" + GetVariableNameFromId("OrderedBy") + " = &" + GetVariableNameFromId("SelectedOrderBy"));

                if (ShouldGenerateGridSettings() && ShouldGenerateOrderByUI())
                {
                    sb.AppendLine("&" + GetVariableNameFromId("GridSettingsOrderedBy") + " = &" + GetVariableNameFromId("OrderedBy"));
                }

                GridType_Enum gridType = GridType;
                WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                if ((gridType == GridType_Enum.WithBaseTable || gridType == GridType_Enum.WithoutBaseTable || gridType == GridType_Enum.DataProviderGrid))
                {
                    if (settings.OnChangeOrder == "GoToFirstPage")
                    {
                        // For a data-provider grid with GoToFirstPage, the body ends with the
                        // CurrentPage variable set to 1 followed by the grid control's Refresh().
                        sb.AppendLine("&" + GetVariableNameFromId("CurrentPage") + " = 1");
                        sb.AppendLine(GetControlNameFromId("Grid") + ".Refresh()");
                    }
                    else
                    {
                        sb.AppendLine(GetControlNameFromId("Grid") + ".Refresh()");
                    }
                }
                else if (gridType == GridType_Enum.WithBaseTable || gridType == GridType_Enum.SDTGrid)
                {
                    if (settings.OnChangeOrder == "GoToFirstPage")
                    {
                        sb.AppendLine(GetControlNameFromId("Grid") + ".FirstPage()");
                    }
                    else
                    {
                        sb.AppendLine(GetControlNameFromId("Grid") + ".Refresh()");
                    }
                }
                else
                {
                    sb.AppendLine(GetControlNameFromId("Grid") + ".Refresh()");
                }
                return sb.ToString();
            }

            return null;
        }

        // Builds the list of columns the user may hide into the form's GridColumns variable, then
        // stores it in GridConfiguration.GridColumns. Each entry holds a key, a title and its
        // default visibility. The keys use the name for attributes, an & prefix for variables and
        // an SDT: prefix for SDT variables. HideShowColumns and the save code match on the same
        // keys, so all three must change together.
        [BaseDesignerNodeMethodImplementer("LoadAvailableColumns")]
        public string GenerateLoadAvailableColumns()
        {
            if (GetAllowRuntimeColumnSelectionValue() &&
                ShouldGenerateRuntimeColumnSelection(out IEnumerable<AttributeNode> hideableAtts, out IEnumerable<VariableNode> hideableVars, out IEnumerable<SDTVariableNode> hideableSDTVars))
            {
                StringBuilder sb = new StringBuilder();
                WebFormNode webForm = this.FormDesignerPart.RootElement as WebFormNode;
                sb.AppendLine("&" + webForm.GetVariableNameFromId("GridColumns") + " = new()");
                foreach (AttributeNode att in hideableAtts)
                {
                    sb.AppendLine("&" + webForm.GetVariableNameFromId("GridColumn") + " = new()");
                    // The !"..." form is a string literal in the generated code, so attribute
                    // CustomerName gives !"CustomerName", variable Total gives !"&Total", and SDT
                    // variable Item gives !"SDT:Item".
                    sb.AppendLine("&" + webForm.GetVariableNameFromId("GridColumn") + ".AttributeName = !\"" + att.InternalName + "\"");
                    sb.AppendLine("&" + webForm.GetVariableNameFromId("GridColumn") + ".ColumnTitle = " + Strings.DelimitText(att.GetDescriptionValue()));
                    // The C# bool is interpolated as True or False in the generated code.
                    sb.AppendLine($"&{webForm.GetVariableNameFromId("GridColumn")}.ShowAttribute = {att.SelectedByDefault}");
                    sb.AppendLine("&" + webForm.GetVariableNameFromId("GridColumns") + ".Add(&" + webForm.GetVariableNameFromId("GridColumn") + ")");
                }

                foreach (VariableNode var in hideableVars)
                {
                    sb.AppendLine("&" + webForm.GetVariableNameFromId("GridColumn") + " = new()");
                    sb.AppendLine("&" + webForm.GetVariableNameFromId("GridColumn") + ".AttributeName = !\"&" + var.InternalName + "\"");
                    sb.AppendLine("&" + webForm.GetVariableNameFromId("GridColumn") + ".ColumnTitle = " + Strings.DelimitText(var.GetDescriptionValue()));
                    sb.AppendLine($"&{webForm.GetVariableNameFromId("GridColumn")}.ShowAttribute = {var.SelectedByDefault}");
                    sb.AppendLine("&" + webForm.GetVariableNameFromId("GridColumns") + ".Add(&" + webForm.GetVariableNameFromId("GridColumn") + ")");
                }

                foreach (SDTVariableNode var in hideableSDTVars)
                {
                    sb.AppendLine("&" + webForm.GetVariableNameFromId("GridColumn") + " = new()");
                    sb.AppendLine("&" + webForm.GetVariableNameFromId("GridColumn") + ".AttributeName = !\"SDT:" + var.InternalName + "\"");
                    sb.AppendLine("&" + webForm.GetVariableNameFromId("GridColumn") + ".ColumnTitle = " + Strings.DelimitText(var.GetDescriptionValue()));
                    sb.AppendLine($"&{webForm.GetVariableNameFromId("GridColumn")}.ShowAttribute = {var.SelectedByDefault}");
                    sb.AppendLine("&" + webForm.GetVariableNameFromId("GridColumns") + ".Add(&" + webForm.GetVariableNameFromId("GridColumn") + ")");
                }
                // Overwrites the configuration's column list with the one just built, which the
                // load call in ApplyGridConfiguration then receives.
                sb.AppendLine("&" + webForm.GetVariableNameFromId("GridConfiguration") + ".GridColumns = &" + webForm.GetVariableNameFromId("GridColumns"));

                return sb.ToString();
            }

            return null;
        }

        // Copies FreezeColumnTitles from the loaded grid configuration into this grid's variable,
        // then the helper emits the code that applies it using the ClassCollection variable.
        [BaseDesignerNodeMethodImplementer("ApplyFreezeColumnTitles")]
        public string ApplyFreezeColumnTitles()
        {
            if (IncludeFreezeColumnTitlesUI)
            {
                StringBuilder sb = new StringBuilder();
                WebFormNode webForm = this.FormDesignerPart.RootElement as WebFormNode;
                sb.AppendLine("&" + GetVariableNameFromId("FreezeColumnTitles") + $" = &{webForm.GetVariableNameFromId("GridConfiguration")}.FreezeColumnTitles");

                GridContainerClassesHelper.AppendFreezeColumnTitlesInRuntime(sb, GetVariableNameFromId("FreezeColumnTitles"), GetVariableNameFromId("ClassCollection"));

                return sb.ToString();
            }

            return null;
        }

        // Emits the steps in a fixed order. LoadAvailableColumns first fills GridColumns, then the
        // stored configuration for this grid is loaded into the same variable. Frozen titles are
        // applied next, the stored column order is taken when reordering is Yes, and
        // HideShowColumns runs last. Moving HideShowColumns before the load would hide columns
        // from stale data.
        [BaseDesignerNodeMethodImplementer("ApplyGridConfiguration")]
        public string ApplyGridConfiguration()
        {
            if (ShouldGenerateGridConfiguration())
            {
                WebFormNode webForm = this.FormDesignerPart.RootElement as WebFormNode;
                StringBuilder sb = new StringBuilder();

                if (ShouldGenerateAllowRuntimeColumnSelection())
                {
                    sb.AppendLine($"Do {GetEventNameFromId("LoadAvailableColumns")}");
                }

                // The grid's InternalName is the key of its stored configuration, so two grids on
                // one panel load separate settings into the shared variable.
                sb.AppendLine($"K2BLoadGridConfiguration.Call(&Pgmname,!\"{InternalName}\",&{webForm.GetVariableNameFromId("GridConfiguration")})");

                if (IncludeFreezeColumnTitlesUI)
                {
                    sb.AppendLine($"Do {GetEventNameFromId("ApplyFreezeColumnTitles")}");
                }

                if (GetAllowRuntimeColumnOrderCustomizationEffectiveValue() == RuntimeColumnReorderValue.Yes)
                {
                    sb.AppendLine($"&{GetVariableNameFromId("SelectedColumnOrder")} = &{webForm.GetVariableNameFromId("GridConfiguration")}.GridColumnsOrder");
                }

                if (ShouldGenerateAllowRuntimeColumnSelection())
                {
                    sb.AppendLine($"Do {GetEventNameFromId("HideShowColumns")}");
                }

                return sb.ToString();
            }

            return null;
        }

        // The generated code first makes every hideable column visible again, also setting its
        // IsVisible variable when grid settings are generated. It then saves the configuration
        // with false and hides each column whose ShowAttribute is False through a Do Case on the
        // key. The Case branches are gathered in toBeHidden during the same loops and inserted
        // inside the loop at the end.
        [BaseDesignerNodeMethodImplementer("HideShowColumns")]
        public string GenerateHideShowColumnsMethod()
        {
            if (GetAllowRuntimeColumnSelectionValue() &&
                ShouldGenerateRuntimeColumnSelection(out IEnumerable<AttributeNode> hideableAtts, out IEnumerable<VariableNode> hideableVars, out IEnumerable<SDTVariableNode> hideableSDTVars))
            {
                StringBuilder sb = new StringBuilder();
                WebFormNode webForm = this.FormDesignerPart.RootElement as WebFormNode;
                // This line is written into the generated source as a comment there.
                sb.AppendLine("// Snyc columns (important if the program changed from the last time the columns were saved)");
                StringBuilder toBeHidden = new StringBuilder();
                foreach (AttributeNode att in hideableAtts)
                {
                    sb.AppendLine(att.Attribute.GetName(FormDesignerPart.Model) + ".Visible = true");
                    if (ShouldGenerateGridSettings())
                    {
                        sb.AppendLine($"&{att.GetVariableNameFromId("IsVisibleVariable")} = true");
                    }
                    toBeHidden.AppendLine($"Case &{webForm.GetVariableNameFromId("GridColumn")}.AttributeName =!\"{att.InternalName}\"");
                    toBeHidden.AppendLine(att.Attribute.GetName(FormDesignerPart.Model) + ".Visible = False");
                    if (ShouldGenerateGridSettings())
                    {
                        toBeHidden.AppendLine($"&{att.GetVariableNameFromId("IsVisibleVariable")} = false");
                    }
                }

                foreach (VariableNode var in hideableVars)
                {
                    sb.AppendLine($"&{var.GetEffectiveVariableName()}.Visible = true");
                    if (ShouldGenerateGridSettings())
                    {
                        sb.AppendLine($"&{var.GetVariableNameFromId("IsVisibleVariable")} = true");
                    }
                    toBeHidden.AppendLine($"Case &{webForm.GetVariableNameFromId("GridColumn")}.AttributeName =!\"&{var.InternalName}\"");
                    toBeHidden.AppendLine($"&{var.GetEffectiveVariableName()}.Visible = False");
                    if (ShouldGenerateGridSettings())
                    {
                        toBeHidden.AppendLine($"&{var.GetVariableNameFromId("IsVisibleVariable")} = false");
                    }
                }

                foreach (SDTVariableNode var in hideableSDTVars)
                {
                    sb.AppendLine(var.GetControlNameFromId("Variable") + ".Visible = true");
                    if (ShouldGenerateGridSettings())
                    {
                        sb.AppendLine($"&{var.GetVariableNameFromId("IsVisibleSDTVariable")} = true");
                    }
                    toBeHidden.AppendLine($"Case &{webForm.GetVariableNameFromId("GridColumn")}.AttributeName =!\"SDT:{var.InternalName}\"");
                    toBeHidden.AppendLine(var.GetControlNameFromId("Variable") + ".Visible = False");
                    if (ShouldGenerateGridSettings())
                    {
                        toBeHidden.AppendLine($"&{var.GetVariableNameFromId("IsVisibleSDTVariable")} = false");
                    }
                }

                // For a single attribute CustomerName, the emitted loop reads: For GridColumn in
                // GridConfiguration.GridColumns, If ShowAttribute = False, Do Case, Case
                // AttributeName =!"CustomerName", CustomerName.Visible = False, EndCase, EndIf,
                // EndFor.
                sb.AppendLine("K2BSaveGridConfiguration.Call(&Pgmname, !\"" + InternalName + "\",&" + webForm.GetVariableNameFromId("GridConfiguration") + ", false)");
                sb.AppendLine("For &" + webForm.GetVariableNameFromId("GridColumn") + " in &" + webForm.GetVariableNameFromId("GridConfiguration") + ".GridColumns");
                sb.AppendLine("If &" + webForm.GetVariableNameFromId("GridColumn") + ".ShowAttribute = False");
                sb.AppendLine("Do Case");
                sb.AppendLine(toBeHidden.ToString());
                sb.AppendLine("EndCase");
                sb.AppendLine("EndIf");
                sb.AppendLine("EndFor");
                return sb.ToString();
            }

            return null;
        }

        // Popup-based column selection, used only when grid settings are not generated; the popup
        // call is followed by refresh so the grid reloads. The first condition is also checked
        // inside ShouldGenerateAllowRuntimeColumnSelection.
        [BaseDesignerNodeMethodImplementer("SelectColumns")]
        public string GenerateSelectColumnsMethod()
        {
            if (GetAllowRuntimeColumnSelectionValue() &&
                    !ShouldGenerateGridSettings() &&
                    ShouldGenerateAllowRuntimeColumnSelection())
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("K2BSelectColumns.Popup(&Pgmname,!\"" + this.InternalName + "\")");
                sb.AppendLine("refresh");
                return sb.ToString();
            }

            return null;
        }

        // Returns an empty string, not null, when enabled, so the subroutine exists with no
        // generated body; as with this class's other generator methods, null leaves it out.
        [BaseDesignerNodeMethodImplementer("OnLineActivateSubroutine")]
        public string GenerateOnLineActivateEventSubroutine()
        {
            if (AllowSelection && GenerateOnLineActivateEvent)
            {
                return string.Empty;
            }
            return null;
        }

        // The event only calls the subroutine, and both use the same condition, so one never
        // appears without the other.
        [BaseDesignerNodeMethodImplementer("OnLineActivateEvent")]
        public string GenerateOnLineActivateEventCode()
        {
            if (AllowSelection && GenerateOnLineActivateEvent)
            {
                return "Do " + GetEventNameFromId("OnLineActivateSubroutine");
            }
            return null;
        }

        // The generated save step runs load available columns, then load stored configuration,
        // then copies each hideable column's IsVisible variable into ShowAttribute. It then copies
        // the frozen-titles value and saves with True. For order-by, SelectedOrderBy is set from
        // GridSettingsOrderedBy.
        protected override void AppendSpecificSaveSettingsCode(StringBuilder sb)
        {
            base.AppendSpecificSaveSettingsCode(sb);

            if (ShouldGenerateGridConfiguration())
            {
                WebFormNode webForm = this.FormDesignerPart.RootElement as WebFormNode;
                // Refreshes the column list so columns added to the program since the last save
                // are present before the stored values are loaded over it.
                if (ShouldGenerateAllowRuntimeColumnSelection())
                {
                    sb.AppendLine($"Do {GetEventNameFromId("LoadAvailableColumns")}");
                }

                sb.AppendLine($"K2BLoadGridConfiguration.Call(&Pgmname, !\"{InternalName}\", &{webForm.GetVariableNameFromId("GridConfiguration")})");

                if (GetAllowRuntimeColumnSelectionValue() &&
                        ShouldGenerateRuntimeColumnSelection(out IEnumerable<AttributeNode> hideableAtts, out IEnumerable<VariableNode> hideableVars, out IEnumerable<SDTVariableNode> hideableSDTVars))
                {
                    // Each emitted case pairs a key with its visibility variable, for example Case
                    // on !"&Total" followed by ShowAttribute set from the Total column's IsVisible
                    // variable.
                    sb.AppendLine($"For &{webForm.GetVariableNameFromId("GridColumn")} In &{webForm.GetVariableNameFromId("GridConfiguration") + ".GridColumns"}");
                    sb.AppendLine("\tDo Case");
                    foreach (AttributeNode att in hideableAtts)
                    {
                        sb.AppendLine($"\tCase &{webForm.GetVariableNameFromId("GridColumn")}.AttributeName = !\"{att.InternalName}\"");
                        sb.AppendLine($"\t\t&{webForm.GetVariableNameFromId("GridColumn")}.ShowAttribute = &{att.GetVariableNameFromId("IsVisibleVariable")}");
                    }

                    foreach (VariableNode var in hideableVars)
                    {
                        sb.AppendLine($"\tCase &{webForm.GetVariableNameFromId("GridColumn")}.AttributeName = !\"&{var.InternalName}\"");
                        sb.AppendLine($"\t\t&{webForm.GetVariableNameFromId("GridColumn")}.ShowAttribute = &{var.GetVariableNameFromId("IsVisibleVariable")}");
                    }

                    foreach (SDTVariableNode var in hideableSDTVars)
                    {
                        sb.AppendLine($"\tCase &{webForm.GetVariableNameFromId("GridColumn")}.AttributeName = !\"SDT:{var.InternalName}\"");
                        sb.AppendLine($"\t\t&{webForm.GetVariableNameFromId("GridColumn")}.ShowAttribute = &{var.GetVariableNameFromId("IsVisibleSDTVariable")}");
                    }

                    sb.AppendLine("\t\tEndCase");
                    sb.AppendLine("EndFor");
                }

                if (GetEffectiveFreezeColumnTitles() == FreezeColumnTitlesEnum.Runtime)
                {
                    sb.AppendLine($"&{webForm.GetVariableNameFromId("GridConfiguration")}.FreezeColumnTitles = &{GetVariableNameFromId("FreezeColumnTitles")}");
                }

                sb.AppendLine($"K2BSaveGridConfiguration.Call(&Pgmname, !\"{InternalName}\",&{webForm.GetVariableNameFromId("GridConfiguration")}, True)");
            }

            // Both the order-by control and the order UI in grid settings must be generated, since
            // the line reads GridSettingsOrderedBy.
            if (ShouldGenerateOrderByUserControl() && ShouldGenerateOrderByUI())
            {
                sb.AppendLine("&" + GetVariableNameFromId("SelectedOrderBy") + " = &" + GetVariableNameFromId("GridSettingsOrderedBy"));
            }
        }

        // A column is hideable when Visible is true and its AllowRuntimeColumnSelection is set;
        // variable columns that reuse an existing variable are excluded. ToList makes each list
        // concrete, so callers can enumerate it more than once and call Contains on it. A columns
        // child is required. Returns true when any of the three lists is non-empty.
        public bool ShouldGenerateRuntimeColumnSelection(out IEnumerable<AttributeNode> hideableAtts, out IEnumerable<VariableNode> hideableVars, out IEnumerable<SDTVariableNode> hideableSDTVars)
        {
            hideableAtts =
                GetChildByType<GridColumnsNode>().GetChildrenByType<AttributeNode>()
                .Where(att => att.Visible == true && att.AllowRuntimeColumnSelection).ToList();
            hideableVars =
                GetChildByType<GridColumnsNode>().GetChildrenByType<VariableNode>()
                .Where(var => var.Visible == true && !var.ShouldUseExistingVariable() && var.AllowRuntimeColumnSelection).ToList();

            hideableSDTVars =
                GetChildByType<GridColumnsNode>().GetChildrenByType<SDTVariableNode>()
                .Where(var => var.Visible == true && var.AllowRuntimeColumnSelection).ToList();

            return !hideableAtts.IsEmpty() || !hideableVars.IsEmpty() || !hideableSDTVars.IsEmpty();
        }

        // Emits the load-event initialization of each action group placed directly under Columns.
        internal override void LoadComboActions(StringBuilder sb)
        {
            foreach (IInitialize item in SelectElements<ActionGroupNode>("Columns/ActionGroup").OfType<IInitialize>())
            {
                sb.Append(item.Initialize(string.Empty, Event_Type.Load, null, null));
            }
        }
        // Lazily yields grid variables that are selection keys or are shown in the selected-items
        // grid.
        internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
        {
            foreach (IGridVariableNode var in GridVariables.OfType<VariableNode>())
            {
                if (var.IsSelectedKey() || var.ShouldShowInSelectedGrid())
                {
                    yield return var;
                }
            }
        }

        // Each getter builds a new collection from a path query under Columns on every read, so
        // callers looping over it repeatedly pay for the query each time.
        public override BaseCollection<IGridVariableNode> GridVariables
        {
            get
            {
                BaseCollection<IGridVariableNode> grdVarCollection = new BaseCollection<IGridVariableNode>();
                foreach (VariableNode item in SelectElements<VariableNode>("Columns/Variable").OfType<VariableNode>())
                {
                    grdVarCollection.Add(item);
                }
                return grdVarCollection;
            }
        }

        public override BaseCollection<IGridSDTVariableNode> GridSDTVariables
        {
            get
            {
                BaseCollection<IGridSDTVariableNode> sdtCollection = new BaseCollection<IGridSDTVariableNode>();
                foreach (SDTVariableNode item in SelectElements<SDTVariableNode>("Columns/SDTVariable"))
                {
                    sdtCollection.Add(item);
                }
                return sdtCollection;
            }
        }

        public override BaseCollection<IGridAttributeNode> GridAttributes
        {
            get
            {
                BaseCollection<IGridAttributeNode> attCollection = new BaseCollection<IGridAttributeNode>();
                foreach (AttributeNode item in SelectElements<AttributeNode>("Columns/Attribute"))
                {
                    attCollection.Add(item);
                }
                return attCollection;
            }
        }

        // Wizard-flow forms initialize whole action groups; other generators take the actions
        // inside groups along with the top-level actions.
        internal override BaseCollection<IInitialize> InGridActions
        {
            get
            {
                BaseCollection<IInitialize> array = new BaseCollection<IInitialize>();
                if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.acWWizardFlow)
                {
                    array.AddRange(SelectElements<IInitialize>("Columns/Action | Columns/ActionGroup"));
                }
                else
                {
                    array.AddRange(SelectElements<IInitialize>("Columns/Action | Columns/ActionGroup/Action"));
                }

                return array;
            }
        }

        // This grid always handles order selection inside the grid.
        internal override bool HandlesOrderSelectionInGrid()
        {
            return true;
        }

        // When any row or cell conditional class exists, row classes emit a Do Case in which each
        // condition applies its class to every cell and Otherwise applies none; with only cell
        // classes, the cell code is emitted once without a row class. Pill load code then follows
        // for every data item with pills. For example, one row class RowLate gives Do Case, Case
        // condition, cells with RowLate, Otherwise, cells without, EndCase.
        internal override void AppendSpecificLoadCode(StringBuilder sb)
        {
            GridColumnsNode cols = GetChildByType<GridColumnsNode>();

            if (HasConditionalRowOrCellClasses(cols))
            {
                if (HasConditionalRowClasses())
                {
                    sb.AppendLine("Do Case");

                    foreach (ConditionalThemeClass conditionalClass in this.ConditionalRowClasses.ConditionalClasses)
                    {
                        sb.AppendLine("Case " + conditionalClass.Condition);
                        AppendChildConditionalClassCodeForRowClass(sb, conditionalClass.ClassName);
                    }

                    sb.AppendLine("Otherwise");
                    AppendChildConditionalClassCodeForRowClass(sb, null);
                    sb.AppendLine("EndCase");
                }
                else
                {
                    AppendChildConditionalClassCodeForRowClass(sb, null);
                }
            }

            foreach (IDataItemWithPills dataItem in cols.Children.OfType<IDataItemWithPills>())
            {
                DataItemWithPillsHelper.AppendLoadEventAfterAttributePillLoad(dataItem, sb);
            }
        }

        // For the selection column, joins "StyleClass:" plus each class with a literal space, so
        // classes CheckCol and RowLate give StyleClass:CheckCol + !" " + StyleClass:RowLate. Then
        // every action group, action, attribute, variable and SDT variable emits its own cell
        // class code for the same row class.
        private void AppendChildConditionalClassCodeForRowClass(StringBuilder sb, string rowClass)
        {
            if (ShouldIncludeRowSelection())
            {
                List<string> checkBoxClasses = new List<string>() { FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().CheckBoxColumnClass };

                if (!string.IsNullOrEmpty(rowClass))
                {
                    checkBoxClasses.Add(rowClass);
                }

                string colVarClassCode = string.Join(" + !\" \" + ",
                                        checkBoxClasses
                                        .Select(s => "StyleClass:" + s)
                                        .ToArray());

                sb.AppendLine("&" + GetVariableNameFromId("ItemSelected") + ".ColumnClass = " + colVarClassCode);
            }

            foreach (ActionGroupNode actionGroupNode in this.GetChildByType<GridColumnsNode>().GetChildrenByType<ActionGroupNode>())
            {
                actionGroupNode.AppendConditionalCellClassCode(sb, rowClass);
            }

            foreach (ActionNode actionNode in this.GetChildByType<GridColumnsNode>().GetChildrenByType<ActionNode>())
            {
                actionNode.AppendConditionalCellClassCode(sb, rowClass);
            }

            foreach (AttributeNode attributeNode in GridAttributes.OfType<AttributeNode>())
            {
                attributeNode.AppendConditionalCellClassCode(sb, rowClass);
            }

            foreach (VariableNode variableNode in GridVariables.OfType<VariableNode>())
            {
                variableNode.AppendConditionalCellClassCode(sb, rowClass);
            }

            foreach (SDTVariableNode sdtVariableNode in GridSDTVariables.OfType<SDTVariableNode>())
            {
                sdtVariableNode.AppendConditionalCellClassCode(sb, rowClass);
            }
        }

        // Row classes settle it at once; otherwise the columns are scanned for any non-empty cell
        // class list, skipping variables that reuse an existing variable.
        private bool HasConditionalRowOrCellClasses(GridColumnsNode cols)
        {
            if (HasConditionalRowClasses())
            {
                return true;
            }

            foreach (BaseDesignerNode node in cols.Children)
            {
                if (node is AttributeNode && (node as AttributeNode).ConditionalCellClasses != null && !(node as AttributeNode).ConditionalCellClasses.ConditionalClasses.IsEmpty())
                {
                    return true;
                }

                if (node is VariableNode && !(node as VariableNode).ShouldUseExistingVariable() && (node as VariableNode).ConditionalCellClasses != null && !(node as VariableNode).ConditionalCellClasses.ConditionalClasses.IsEmpty())
                {
                    return true;
                }

                if (node is SDTVariableNode && (node as SDTVariableNode).ConditionalCellClasses != null && !(node as SDTVariableNode).ConditionalCellClasses.ConditionalClasses.IsEmpty())
                {
                    return true;
                }
            }

            return false;
        }

        private bool HasConditionalRowClasses()
        {
            return this.ConditionalRowClasses != null && this.ConditionalRowClasses.ConditionalClasses != null && !this.ConditionalRowClasses.ConditionalClasses.IsEmpty();
        }

        // On refresh the generated code keeps the order-by control in step with OrderedBy, applies
        // the grid configuration, sets column header classes and then loads grid metadata, in that
        // order.
        internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
        {
            if (ShouldGenerateOrderByUserControl())
            {
                sb.AppendLine("&" + GetVariableNameFromId("SelectedOrderBy") + " = &" + GetVariableNameFromId("OrderedBy"));
            }
            if (ShouldGenerateGridConfiguration())
            {
                sb.AppendLine($"Do {GetEventNameFromId("ApplyGridConfiguration")}");
            }

            AppendConditionalRowClassesInitializationCode(sb);
            this.AppendLoadGridMetadataCode(sb, this.Model);
        }

        // Header classes are set only when some conditional row or cell class exists; the
        // selection column header gets the check-box column class.
        private void AppendConditionalRowClassesInitializationCode(StringBuilder sb)
        {
            GridColumnsNode collection = GetChildByType<GridColumnsNode>();

            if (HasConditionalRowOrCellClasses(collection))
            {
                if (this.ShouldIncludeRowSelection())
                {
                    sb.AppendLine("&" + GetVariableNameFromId("ItemSelected") + ".ColumnHeaderClass = StyleClass:" + this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().CheckBoxColumnClass);
                }

                foreach (AttributeNode att in collection.GetChildrenByType<AttributeNode>())
                {
                    att.AppendColumnHeaderInitialization(sb);
                }
                foreach (VariableNode var in collection.GetChildrenByType<VariableNode>())
                {
                    var.AppendColumnHeaderInitialization(sb);
                }
                foreach (SDTVariableNode var in collection.GetChildrenByType<SDTVariableNode>())
                {
                    var.AppendColumnHeaderInitialization(sb);
                }

                foreach (ActionNode action in collection.GetChildrenByType<ActionNode>())
                {
                    action.AppendColumnHeaderInitialization(sb);
                }

                foreach (ActionGroupNode actionGroup in collection.GetChildrenByType<ActionGroupNode>())
                {
                    actionGroup.AppendColumnHeaderInitialization(sb);
                }
            }
        }

        // Deprecated check-all: the ItemSelected column title becomes an HTML check box whose
        // click passes this variable's name to checkallgrid; its class attribute is empty.
        internal override void GenerateDeprecatedCheckAllCode(StringBuilder sb)
        {
            sb.AppendLine($@"&{GetVariableNameFromId("ItemSelected")}.TitleFormat = 1");
            sb.AppendLine($@"&{GetVariableNameFromId("ItemSelected")}.Title = !'<input name=""allbox"" type=""checkbox"" onClick=""checkallgrid(event,' + !""'{GetVariableNameFromId("ItemSelected")}'"" +  !');"" class=""{string.Empty}"" >'");
        }

        // The grid metadata variable definitions come from the extensions helper for this grid and
        // model.
        public IEnumerable<VariableDefinition> GetVariables()
        {
            return GridExtensionsHelper.DefineGridMetadataVariables(this, Model);
        }

        // Yields the base variables first, then SelectedOrderBy as character when the order-by
        // control is generated. Wizard-flow forms with that control also get the GridOrders list
        // and its item type. Next come each active generator's caller variables, and last
        // FreezeColumnTitles as long text for runtime freezing. The list flag in each tuple is not
        // read.
        public override IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            foreach (FormVariable v in base.GetVariables(varPart))
            {
                yield return v;
            }

            if (this.ShouldGenerateOrderByUserControl())
            {
                Variable var = new Variable(varPart).SetDefaultDescription();
                var.Type = eDBType.CHARACTER;
                yield return new FormVariable(var, GridNode.VariableIds.SelectedOrderBy);
            }
            if (this.RootNode.WebFormGenerator == WebFormGenerators_Enum.acWWizardFlow && this.ShouldGenerateOrderByUserControl())
            {
                Variable var = new Variable(varPart).SetDefaultDescription();
                DataType.ParseInto(this.FormDesignerPart.Model, "K2BGridOrders", var);
                yield return new FormVariable(var, GridNode.VariableIds.GridOrders);
                var = new Variable(varPart).SetDefaultDescription();
                DataType.ParseInto(this.FormDesignerPart.Model, "K2BGridOrders.K2BGridOrdersItem", var);
                yield return new FormVariable(var, GridNode.VariableIds.GridOrder);
            }
            foreach (ImportExportGenerator generator in ExportGenerators.List)
            {
                if (generator.ShouldBeGenerated)
                {
                    // Each definition is written into a fresh Variable on the same part; these
                    // FormVariables carry no id, unlike the ones above.
                    foreach ((VariableDefinition callerObjectVariable, bool list) in generator.CallerObjectVariables)
                    {
                        VariableDefinition variableDefinition = callerObjectVariable;
                        Variable var = new Variable(varPart).SetDefaultDescription();
                        variableDefinition.ToVariable(var);
                        yield return new FormVariable(var);
                    }
                }
            }

            if (this.IncludeFreezeColumnTitlesUI)
            {
                var fct = new Variable(varPart).SetDefaultDescription();
                fct.Type = eDBType.LONGVARCHAR;
                yield return new FormVariable(fct, GridNode.VariableIds.FreezeColumnTitles);
            }
        }

        // Yields the base columns, then this grid's hideable columns in their order under the
        // columns node, not grouped by kind.
        public override IEnumerable<ICustomizableColumn> GetRuntimeColumnSelectionColumns()
        {
            foreach (ICustomizableColumn customizableColumn in base.GetRuntimeColumnSelectionColumns())
            {
                yield return customizableColumn;
            }

            if (GetAllowRuntimeColumnSelectionValue() &&
                ShouldGenerateRuntimeColumnSelection(out IEnumerable<AttributeNode> hideableAtts, out IEnumerable<VariableNode> hideableVars, out IEnumerable<SDTVariableNode> hideableSDTVars))
            {
                foreach (BaseDesignerNode column in GetChildByType<GridColumnsNode>().Children)
                {
                    if (column is AttributeNode && hideableAtts.Contains(column as AttributeNode))
                    {
                        yield return column as AttributeNode;
                    }
                    else if (column is VariableNode && hideableVars.Contains(column as VariableNode))
                    {
                        yield return column as VariableNode;
                    }
                    else if (column is SDTVariableNode && hideableSDTVars.Contains(column as SDTVariableNode))
                    {
                        yield return column as SDTVariableNode;
                    }
                }
            }
        }

        public override string FreezeGridColumnTitles => GetControlNameFromId(GridNode.ControlIds.FreezeColumnTitlesControlContainer);

        public override string FreezeGridColumnTitleVariableName => GetVariableNameFromId(GridNode.VariableIds.FreezeColumnTitles);
        #endregion

        // Export needs the Responsive generator and a base-table or inferred for-each grid, the
        // same grid kinds as ForEachCollection.
        public bool IsExportSupported()
        {
            return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive &&
                    (this.GridType == GridType_Enum.WithBaseTable || this.GridType == GridType_Enum.WithoutBaseTableForEachInfered);
        }

        // Flattens the generated objects of every generator; ShouldBeGenerated is not checked
        // here.
        public IEnumerable<IObjectGenerator> GetObjectGenerators()
        {
            return ExportGenerators.List.SelectMany(ie => ie.GetGeneratedObjects());
        }

        // Null when no generator exists for the given type.
        public IBaseReportHelper GetReportHelper(Report.ReportTypes exportAction)
        {
            return ExportGenerators.Get(exportAction)?.BaseReportHelper;
        }

        // These strings are the ids used in the ControlDef attributes, not the final control
        // names, which come from the templates there.
        internal static class ControlIds
        {
            public const string OrderByUC = "OrderByUC";
            public const string ExportControl = "ExportControl";
            public const string ExportToCsvControl = "ExportToCsvControl";
            public const string ImportFromCsvControl = "ImportFromCsvCtl";
            public const string ColumnFilterSections = "ColumnFilterSections";
            public const string FreezeColumnTitlesControlContainer = "FreezeColumnTitlesControlContainer";
        }

        // The ExportToCsv member holds "ExportToCsvEvent", which differs from its member name; the
        // id is what the attributes match on.
        internal static class EventIds
        {
            public const string OrderByUCClick = "OrderByUCClick";
            public const string ExportEvent = "ExportEvent";
            public const string ExportToCsv = "ExportToCsvEvent";
            public const string ImportFromCsv = "ImportFromCsv";
            public const string ColumnOrderChanged = "ColumnOrderChanged";
        }

        // GetVariables yields FormVariables tagged with these ids, and they must match the
        // VariableDef ids at the top of the class.
        internal static class VariableIds
        {
            public const string GridOrders = "GridOrders";
            public const string GridOrder = "GridOrder";
            public const string SelectedOrderBy = "SelectedOrderBy";
            public const string FreezeColumnTitles = "FreezeColumnTitles";
        }
    }
}
