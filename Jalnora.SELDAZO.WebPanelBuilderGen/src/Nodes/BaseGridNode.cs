// GridNode, FreeStyleGridNode and LayoutGridNode derive from it and the web panel nodes, services and commands call it (014's SD panel BaseGridNode is the sibling).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Variable = Artech.Genexus.Common.Variable;
using Code = Jalnora.SELDAZO.Common.Code;
using BasedOnType = Jalnora.SELDAZO.Common.Types.BasedOnType;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using static Jalnora.SELDAZO.Common.Helpers.Parameters;
using VariableDefinition = LanviRa.Utils.VariableDefinition;
using AttributeReferenceList = Jalnora.SELDAZO.Common.Types.AttributeReferenceList;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each VariableDef / ControlDef maps a logical id to a name built from the grid's name, so two
    // grids on one form get distinct names such as ItemSelected_Grid1 and ItemSelected_Grid2.
    [VariableDef(BaseGridNode.VariablesId.ItemSelected, VariableVisibilityType_Enum.Protected, "ItemSelected_{InternalName}", true)]
    [VariableDef(BaseGridNode.VariablesId.SDTVariable, VariableVisibilityType_Enum.Protected, "{InternalName}_SDT", true)]
    [VariableDef(BaseGridNode.VariablesId.OrderedBy, VariableVisibilityType_Enum.Protected, "OrderedBy_{InternalName}", true)]
    [VariableDef(BaseGridNode.VariablesId.GridSettingsOrderedBy, VariableVisibilityType_Enum.Protected, "GridSettingsOrderedBy_{InternalName}", true)]
    [VariableDef(BaseGridNode.VariablesId.CurrentPage, VariableVisibilityType_Enum.Protected, "CurrentPage_{InternalName}", true)]
    [VariableDef(BaseGridNode.VariablesId.CheckAll, VariableVisibilityType_Enum.Protected, "CheckAll_{InternalName}", true)]
    [VariableDef(BaseGridNode.VariablesId.DataProviderSdtItem, VariableVisibilityType_Enum.Protected, "DP_SDT_ITEM_{InternalName}", true)]
    [VariableDef(BaseGridNode.VariablesId.SelectedContentView, VariableVisibilityType_Enum.Protected, "SelectedContentView_{InternalName}", true)]
    [VariableDef(BaseGridNode.VariablesId.PopOverControlsSDT, VariableVisibilityType_Enum.Protected, "PopOverControls_{InternalName}", true)]
    [VariableDef(BaseGridNode.VariablesId.PopOverControlsSDTItem, VariableVisibilityType_Enum.Protected, "PopOverControlsItem_{InternalName}", true)]
    [VariableDef(BaseGridNode.VariablesId.PopOverSelectedUrl, VariableVisibilityType_Enum.Protected, "PopOverSelectedUrl_{InternalName}", true)]
    // Row selection: the multirow iterator walks the selected rows one at a time (MultiRowIterator counts the
    // rows already visited, MultiRowHasNext tells whether one more was found); the newer selection model keeps
    // the selected rows' keys in AllSelectedItems, one SelectedItem per row, and an action copies the rows it
    // works on into SelectedItems. SelectedRows counts ticked lines; Reload = False keeps a grid without base
    // table from reloading its lines when an action stops early.
    [VariableDef(BaseGridNode.VariablesId.SelectedItem, VariableVisibilityType_Enum.Protected, "SelectedItem_{InternalName}", true)]
    [VariableDef(BaseGridNode.VariablesId.AllSelectedItems, VariableVisibilityType_Enum.Protected, "AllSelectedItems_{InternalName}", true)]
    [VariableDef(BaseGridNode.VariablesId.SelectedItems, VariableVisibilityType_Enum.Protected, "SelectedItems_{InternalName}", true)]
    [VariableDef(BaseGridNode.VariablesId.SelectedRows, VariableVisibilityType_Enum.Protected, "SelectedRows_{InternalName}", true)]
    [VariableDef(BaseGridNode.VariablesId.MultiRowHasNext, VariableVisibilityType_Enum.Protected, "MultiRowHasNext_{InternalName}", true)]
    [VariableDef(BaseGridNode.VariablesId.MultiRowIterator, VariableVisibilityType_Enum.Protected, "MultiRowIterator_{InternalName}", true)]
    [VariableDef(BaseGridNode.VariablesId.MultiRowCount, VariableVisibilityType_Enum.Protected, "MultiRowCount_{InternalName}", true)]
    [VariableDef(BaseGridNode.VariablesId.Reload, VariableVisibilityType_Enum.Protected, "Reload_{InternalName}", true)]
    // Paging: LoadCount counts the lines loaded on the current page, HasNextPage says whether one more page exists.
    [VariableDef(BaseGridNode.VariablesId.HasNextPage, VariableVisibilityType_Enum.Protected, "HasNextPage_{InternalName}", true)]
    [VariableDef(BaseGridNode.VariablesId.LoadCount, VariableVisibilityType_Enum.Protected, "LoadCount_{InternalName}", true)]
    // The rows per page the user chose, loaded at start (RowsPerPageLoaded says whether one was stored) and kept in the grid settings.
    [VariableDef(BaseGridNode.VariablesId.RowsPerPage, VariableVisibilityType_Enum.Protected, "RowsPerPage_{InternalName}", true)]
    [VariableDef(BaseGridNode.VariablesId.RowsPerPageLoaded, VariableVisibilityType_Enum.Protected, "RowsPerPageLoaded_{InternalName}", true)]
    [VariableDef(BaseGridNode.VariablesId.GridSettingsRowsPerPage, VariableVisibilityType_Enum.Protected, "GridSettingsRowsPerPage_{InternalName}", true)]
    [MethodDef(BaseGridNode.EventsId.Load, MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "{InternalName}.Load", true)]
    [MethodDef(BaseGridNode.EventsId.StandardActionsInitializationSubroutine, MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'E_StandardActionsInitialization({InternalName})'", true)]
    [MethodDef(BaseGridNode.EventsId.ResetMultirowIterator, MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'E_ResetMultirowIterator({InternalName})'", true)]
    [MethodDef(BaseGridNode.EventsId.GetNextMultirowItem, MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'E_GetNextMultirowItem({InternalName})'", true)]
    // The paging controls' update, under the id and name the grid layout definition gives it; the form's start and refresh call it.
    [MethodDef(LayoutNodes.LayoutDefinitionRootNode.EventsId.UpdatePagingControls, MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'UpdatePagingControls({InternalName})'", true)]
    [ControlDef(BaseGridNode.ControlsId.ContentsContainer, ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "ContentsContainer_{InternalName}")]
    [ControlDef(BaseGridNode.ControlsId.ViewSwitchToolbar, ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "{InternalName}_ViewSwitchToolbar")]
    [ControlDef(BaseGridNode.ControlsId.PopOverUserControlName, ControlType_Enum.Control, ControlVisibilityType_Enum.Hidden, "PopOver_UC_{InternalName}")]
    [ControlDef(BaseGridNode.ControlsId.PopOverWebComponent, ControlType_Enum.Control, ControlVisibilityType_Enum.Hidden, "PopOver_WC_{InternalName}")]
    [ControlDef(BaseGridNode.ControlsId.PopOverSection, ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "PopOver_Section_{InternalName}")]
    [ControlDef(BaseGridNode.ControlsId.Grid, ControlType_Enum.Grid, ControlVisibilityType_Enum.Hidden, "{InternalName}")]
    [ControlDef(BaseGridNode.ControlsId.TableGridContainer, ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "TableGridContainer_{InternalName}")]
    [ControlDef(BaseGridNode.ControlsId.MainGridResponsiveTable, ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "MainGridResponsiveTable_{InternalName}")]
    [ControlDef(BaseGridNode.ControlsId.FreeStyleContainerTable, ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "FreeStyleContainerTable_{InternalName}")]
    [ControlDef(BaseGridNode.ControlsId.MainFreeStyleResponsiveTable, ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "MainFreeStyleResponsiveTable_{InternalName}")]
    [ControlDef(BaseGridNode.ControlsId.NoResultsFoundTable, ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "NoResultsFoundTable_{InternalName}")]
    public abstract class BaseGridNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IMethodsGenerator, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IPopOverGenerator
    {
        /// <summary>
        /// How the grid is loaded. The first values keep the numbers of the SD panel grid types.
        /// </summary>
        public enum GridType_Enum
        {
            [Description("Without Base Table (For each infered)")]
            WithoutBaseTableForEachInfered = 0,
            [Description("Without Base Table")]
            WithoutBaseTable = 1,
            [Description("With Base Table")]
            WithBaseTable = 2,
            [Description("Data Provider")]
            DataProviderGrid = 3,
            [Description("SDT")]
            SDTGrid = 4,
            Empty,
            WithHardcodedBaseTable,
            Undefined,
            NonBaseTableWithServiceName,
            NoSecurity,
            HtmlFragment,
            Folder,
            // The form's grid initialization has a branch for a grid shown as a combo.
            Combo
        }

        internal static class ControlsId
        {
            public const string Grid = "Grid";
            public const string TableGridContainer = "TableGridContainer";
            public const string MainGridResponsiveTable = "MainGridResponsiveTable";
            public const string FreeStyleContainerTable = "FreeStyleContainerTable";
            public const string MainFreeStyleResponsiveTable = "MainFreeStyleResponsiveTable";
            public const string ContentsContainer = "ContentsContainer";
            public const string ViewSwitchToolbar = "ViewSwitchToolbar";
            public const string PopOverUserControlName = "PopOverUserControlName";
            public const string PopOverWebComponent = "PopOverWebComponent";
            public const string PopOverSection = "PopOverSection";
            // The form's refresh code shows this table when the grid is empty.
            public const string NoResultsFoundTable = "NoResultsFoundTable";
        }

        internal static class VariablesId
        {
            public const string ItemSelected = "ItemSelected";
            public const string SDTVariable = "SDTVariable";
            public const string OrderedBy = "OrderedBy";
            public const string GridSettingsOrderedBy = "GridSettingsOrderedBy";
            public const string CurrentPage = "CurrentPage";
            public const string CheckAll = "CheckAll";
            public const string DataProviderSdtItem = "DataProviderSdtItem";
            public const string SelectedContentView = "SelectedContentView";
            public const string PopOverControlsSDT = "PopOverControlsSDT";
            public const string PopOverControlsSDTItem = "PopOverControlsSDTItem";
            public const string PopOverSelectedUrl = "PopOverSelectedUrl";
            public const string SelectedItem = "SelectedItem";
            public const string AllSelectedItems = "AllSelectedItems";
            public const string SelectedItems = "SelectedItems";
            public const string SelectedRows = "SelectedRows";
            public const string MultiRowHasNext = "MultiRowHasNext";
            public const string MultiRowIterator = "MultiRowIterator";
            public const string MultiRowCount = "MultiRowCount";
            public const string Reload = "Reload";
            public const string HasNextPage = "HasNextPage";
            public const string LoadCount = "LoadCount";
            public const string RowsPerPage = "RowsPerPage";
            public const string RowsPerPageLoaded = "RowsPerPageLoaded";
            public const string GridSettingsRowsPerPage = "GridSettingsRowsPerPage";
        }

        internal static class EventsId
        {
            public const string ResetMultirowIterator = "ResetMultirowIterator";
            public const string GetNextMultirowItem = "GetNextMultirowItem";
            public const string StandardActionsInitializationSubroutine = "StandardActionsInitializationSubroutine";
            public const string Load = "Load";
        }

        protected BaseGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart)
        {
        }

        #region Members each kind of grid supplies

        public abstract bool GenerateStandardActionsSubroutine();

        public abstract string StandardActionSubroutineCode();

        /// <summary>The view shown by default (columns, free-style section or layout content).</summary>
        protected abstract IGridElementContent GetMainGridView();

        /// <summary>The grid's ActionsNode, or null when it has none.</summary>
        public abstract ActionsNode ActionsNode { get; }

        /// <summary>The child holding the paging settings (Page, PagingMode, ScrollBar).</summary>
        public abstract IContentPageProperties GetContentPageProperties();

        protected abstract string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows);

        protected abstract string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows);

        protected abstract string GetRuntimeColumnSelectionWebForm(WebFormPart webFormPart);

        protected abstract string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart);

        internal abstract SelectionSummaryNode GenerateSelectionSummaryBasedOnContent();

        public abstract BaseCollection<IGridVariableNode> GridVariables { get; }

        public abstract BaseCollection<IGridAttributeNode> GridAttributes { get; }

        public abstract BaseCollection<IGridSDTVariableNode> GridSDTVariables { get; }

        internal abstract BaseCollection<IInitialize> InGridActions { get; }

        internal abstract bool HandlesOrderSelectionInGrid();

        internal abstract void GenerateDeprecatedCheckAllCode(StringBuilder sb);

        internal abstract bool NeedGenerateGridKey { get; }

        public abstract bool ShouldGenerateNewCheckAll();

        internal abstract void LoadComboActions(StringBuilder sb);

        internal abstract IEnumerable<IGridVariableNode> GetMultirowSDTVariables();

        public abstract ClassType Theme { get; set; }

        internal abstract void AppendSpecificLoadCode(StringBuilder sb);

        internal virtual void AppendSpecificGridRefreshCode(StringBuilder sb)
        {
        }

        // The grid's part of the Refresh event: what each kind of grid needs refreshed.
        internal void AppendGridRefreshCode(StringBuilder sb)
        {
            AppendSpecificGridRefreshCode(sb);
        }

        internal virtual void AppendItemUIUpdateAfterSelectionUpdate(StringBuilder sb)
        {
        }

        // Extra code of the grid's Start event; the base writes nothing, kinds of grid add theirs.
        internal virtual void AppendGridStartEventCode(StringBuilder sb)
        {
        }

        // Extra code run before the grid settings are saved; the base writes nothing.
        protected virtual void AppendSpecificSaveSettingsCode(StringBuilder sb)
        {
        }

        /// <summary>Columns the user can show or hide at runtime; none by default.</summary>
        public virtual IEnumerable<ICustomizableColumn> GetRuntimeColumnSelectionColumns()
        {
            yield break;
        }

        public virtual FreezeColumnTitlesEnum GetEffectiveFreezeColumnTitles()
        {
            return FreezeColumnTitlesEnum.Off;
        }

        public virtual HorizontalScrollEnum GetEffectiveHorizontalScroll()
        {
            return HorizontalScrollEnum.No;
        }

        public virtual bool IncludeFreezeColumnTitlesUI
        {
            get { return false; }
        }

        // Name of the control holding the frozen column titles, and of the variable keeping their
        // runtime state; grids without frozen titles have none.
        public virtual string FreezeGridColumnTitles => null;

        public virtual string FreezeGridColumnTitleVariableName => null;

        #endregion

        public override string InternalCaption
        {
            get
            {
                if (!string.IsNullOrEmpty(InternalName))
                    return InternalName;
                return base.InternalCaption;
            }
        }

        public WebFormNode RootNode => FormDesignerPart.RootElement as WebFormNode;

        #region Properties

        [Category("Data Source")]
        [KBObjectReferenceSettings(typeof(Transaction))]
        [BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
        [NodePropertyDefinition()]
        public KBObjectReference BaseTrn
        {
            get { return GetPropertyValue<KBObjectReference>("BaseTrn"); }
            set { SetPropertyValue("BaseTrn", value); }
        }

        [Category("Data Source")]
        [KBObjectReferenceSettings(typeof(DataProvider))]
        [NodePropertyDefinition()]
        public KBObjectReference DataProvider
        {
            get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
            set { SetPropertyValue("DataProvider", value); }
        }

        /// <summary>The SDT or transaction (business component) whose collection loads the grid.</summary>
        [NodePropertyDefinition(Definition = typeof(GridSdtOrBcProperty))]
        public KBObjectReference SdtOrBC
        {
            get { return GetPropertyValue<KBObjectReference>(GridSdtOrBcProperty.Name); }
            set { SetPropertyValue(GridSdtOrBcProperty.Name, value); }
        }

        /// <summary>The level inside SdtOrBC that feeds the grid; empty for the root.</summary>
        [NodePropertyDefinition(Definition = typeof(GridSdtOrBcLevelProperty))]
        public string SdtOrBcLevel
        {
            get { return GetPropertyValue<string>(GridSdtOrBcLevelProperty.Name); }
            set { SetPropertyValue(GridSdtOrBcLevelProperty.Name, value); }
        }

        [NodePropertyDefinition(Definition = typeof(SdtOrBcVariableNameProperty))]
        public string SdtOrBcVariableName
        {
            get { return SdtOrBcVariableNameProperty.Instance.GetValue(Attributes); }
            set { SdtOrBcVariableNameProperty.Instance.SetValue(Attributes, value); }
        }

        [DefaultValue("")]
        [BaseDesignerNodeVisibleResolver("")]
        [NodePropertyDefinition()]
        public Code AdvancedConditions
        {
            get { return GetPropertyValue<Code>("AdvancedConditions"); }
            set { SetPropertyValue("AdvancedConditions", value); }
        }

        /// <summary>The grid's conditions as the web form conversion writes them.</summary>
        [NodePropertyDefinition]
        public Jalnora.SELDAZO.Common.Types.ConditionType Conditions
        {
            get { return GetPropertyValue<Jalnora.SELDAZO.Common.Types.ConditionType>("Conditions"); }
            set { SetPropertyValue("Conditions", value); }
        }

        [NodePropertyDefinition(Definition = typeof(UniqueProperty))]
        public UniqueType Unique
        {
            get { return UniqueProperty.Instance.GetValue(Attributes); }
            set { UniqueProperty.Instance.SetValue(Attributes, value); }
        }

        [Category("Behavior")]
        [DefaultValue(false)]
        [NodePropertyDefinition()]
        public bool AllowDrag
        {
            get { return GetPropertyValue<bool>("AllowDrag"); }
            set { SetPropertyValue("AllowDrag", value); }
        }

        [Category("Behavior")]
        [DefaultValue(false)]
        [NodePropertyDefinition()]
        public bool AllowDrop
        {
            get { return GetPropertyValue<bool>("AllowDrop"); }
            set { SetPropertyValue("AllowDrop", value); }
        }

        /// <summary>Forces the row selection checkbox even when no action selects rows.</summary>
        [Category("MultiRow")]
        [DefaultValue(false)]
        [NodePropertyDefinition()]
        public bool ForceMultirow
        {
            get { return GetPropertyValue<bool>("ForceMultirow"); }
            set { SetPropertyValue("ForceMultirow", value); }
        }

        [Category("Behavior")]
        [DefaultValue(false)]
        [NodePropertyDefinition()]
        public bool GenerateGridSettings
        {
            get { return GetPropertyValue<bool>("GenerateGridSettings"); }
            set { SetPropertyValue("GenerateGridSettings", value); }
        }

        [Category("Behavior")]
        [DefaultValue(false)]
        [NodePropertyDefinition()]
        public bool GenerateSelectionSummary
        {
            get { return GetPropertyValue<bool>("GenerateSelectionSummary"); }
            set { SetPropertyValue("GenerateSelectionSummary", value); }
        }

        /// <summary>The user can save and restore views (filters, orders, columns) of the grid.</summary>
        [Category("Behavior")]
        [DefaultValue(false)]
        [NodePropertyDefinition()]
        public bool AllowGridViewPersistence
        {
            get { return GetPropertyValue<bool>("AllowGridViewPersistence"); }
            set { SetPropertyValue("AllowGridViewPersistence", value); }
        }

        /// <summary>The record count also shows the number of pages.</summary>
        [Category("Paging")]
        [DefaultValue(false)]
        [NodePropertyDefinition()]
        public bool DisplayPageCount
        {
            get { return GetPropertyValue<bool>("DisplayPageCount"); }
            set { SetPropertyValue("DisplayPageCount", value); }
        }

        /// <summary>Title of the card the grid is shown in.</summary>
        [Category("Card")]
        [DefaultValue("")]
        [NodePropertyDefinition()]
        public string Title
        {
            get { return GetPropertyValue<string>("Title"); }
            set { SetPropertyValue("Title", value); }
        }

        [Category("Card")]
        [DefaultValue(false)]
        [NodePropertyDefinition()]
        public bool Collapsible
        {
            get { return GetPropertyValue<bool>("Collapsible"); }
            set { SetPropertyValue("Collapsible", value); }
        }

        /// <summary>The layout object the grid is drawn with (responsive generator).</summary>
        [KBObjectReferenceSettings(typeof(WebPanel))]
        [NodePropertyDefinition()]
        public KBObjectReference ResponsiveLayoutObject
        {
            get { return GetPropertyValue<KBObjectReference>("ResponsiveLayoutObject"); }
            set { SetPropertyValue("ResponsiveLayoutObject", value); }
        }

        #endregion

        #region Grid kind and contents

        // Decides how the grid is loaded; the order of the checks is the priority. An SDT or
        // business component overrides a data provider, which overrides attributes. Without
        // attributes, a grid becomes an inferred For each grid only if some variable is based on
        // an attribute and loads from it. A grid with nothing at all counts as WithoutBaseTable.
        public GridType_Enum GridType
        {
            get
            {
                if (SdtOrBC != null)
                    return GridType_Enum.SDTGrid;

                if (DataProvider != null)
                    return GridType_Enum.DataProviderGrid;

                if (!GridAttributes.IsEmpty())
                    return GridType_Enum.WithBaseTable;

                if (GridVariables.Any(varNode => varNode.BasedOn != null && varNode.BasedOn.BasedOn == BasedOnType.Attribute && varNode.ShouldLoadFromAttribute()))
                    return GridType_Enum.WithoutBaseTableForEachInfered;

                return GridType_Enum.WithoutBaseTable;
            }
        }

        /// <summary>Every attribute, variable and SDT variable of the grid.</summary>
        public IEnumerable<IGridItem> GridItems
        {
            get
            {
                return GridAttributes.Cast<IGridItem>()
                    .Concat(GridVariables.Cast<IGridItem>())
                    .Concat(GridSDTVariables.Cast<IGridItem>());
            }
        }

        /// <summary>The items that identify a selected row.</summary>
        public IEnumerable<IGridItem> GetSelectedKeyItems()
        {
            return GridItems.Where(item => item.IsSelectedKey());
        }

        public bool ContainsGridItemInSummary(IGridItem item)
        {
            SelectionSummaryNode summary = GetChildByType<SelectionSummaryNode>();
            return summary != null && summary.GetChildrenByType<SelectionSummaryFieldNode>().Any(f => f.GridFieldName == item.InternalName);
        }

        /// <summary>A grid placed inside another grid.</summary>
        public bool IsNestedGrid
        {
            get { return GetParent<BaseGridNode>() != null; }
        }

        /// <summary>An SDT grid inside another grid, loaded from a level of the outer item.</summary>
        public bool IsNestedSDTGrid()
        {
            return IsNestedGrid && GridType == GridType_Enum.SDTGrid;
        }

        // The grid declares its own SDT variable when it is an SDT grid on the root level.
        internal bool GridDefinesSDT()
        {
            return GridType == GridType_Enum.SDTGrid && string.IsNullOrEmpty(SdtOrBcLevel);
        }

        // Goes up through the SDT definer nodes to reach the variable that owns the data.
        internal string GetMainSDT()
        {
            if (!GridDefinesSDT())
            {
                BaseGridNode outer = GetParent<BaseGridNode>();
                if (outer != null && outer.SdtOrBC != null)
                    return outer.GetMainSDT();
            }
            return SdtOrBcVariableName;
        }

        // Adds the level member to the main SDT variable when a level is set. Example:
        // "&Grid1_SDT.Items".
        internal string GetSDTCollection()
        {
            string mainSDT = "&" + GetMainSDT();
            if (!string.IsNullOrEmpty(SdtOrBcLevel))
                return mainSDT + "." + SdtOrBcLevel;
            return mainSDT;
        }

        public bool HasOrders()
        {
            OrdersNode orders = GetChildByType<OrdersNode>();
            return orders != null && orders.GecyviLorptions().Count > 0;
        }

        // The order choice is shown in the grid only by grids that handle it and when there is
        // more than one order to choose from.
        public bool ShouldGenerateOrderByUI()
        {
            OrdersNode orders = GetChildByType<OrdersNode>();
            return HandlesOrderSelectionInGrid() && orders != null && orders.NeedsUserChoice();
        }

        public bool GridContainsAggregations()
        {
            return GridItems.Any(item => item.IncludeAggregation != IncludeAggregation_Enum.No);
        }

        // A business analysis view reads the grid's base table, so only base-table grids can
        // hold one.
        public bool SupportsBusinessAnalysisViewNode()
        {
            return GridType == GridType_Enum.WithBaseTable;
        }

        internal virtual bool HasActionWithPosition(string region)
        {
            ActionsNode actions = ActionsNode;
            return actions != null && actions.Children.OfType<IWebFormAction>().Any(a => a.Position == region);
        }

        #endregion

        #region Paging and settings

        public PagingMode GetPagingMode()
        {
            IContentPageProperties content = GetContentPageProperties();
            return content != null ? content.PagingMode : PagingMode.OnePageAtATime;
        }

        public ScrollBar GetScrollBar()
        {
            IContentPageProperties content = GetContentPageProperties();
            return content != null ? content.ScrollBar : ScrollBar.Grid;
        }

        /// <summary>Rows per page; 0 means no paging.</summary>
        public int GetRowsPerPage()
        {
            IContentPageProperties content = GetContentPageProperties();
            return content != null ? content.Page : 0;
        }

        /// <summary>Rows per page, on the paging child; the web form conversion sets them before the child is added, and
        /// then they stay on the grid's own "Page" value.</summary>
        public void SetPageValue(int rows)
        {
            IContentPageProperties content = GetContentPageProperties();
            if (content != null)
                content.Page = rows;
            else
                SetPropertyValue("Page", rows);
        }

        /// <summary>The page sizes the user can choose from, as one string; empty when none.</summary>
        public string GetPageOptionsValue()
        {
            return GetContentPageProperties()?.PageOptions ?? string.Empty;
        }

        // Paging controls exist only when there is a page size and the grid is not loaded from
        // the current item of an outer SDT grid.
        public bool ShouldGeneratePaging()
        {
            return GetRowsPerPage() > 0 && !IsNestedSDTGrid();
        }

        public bool ShouldGenerateGridSettings()
        {
            return GenerateGridSettings && !IsNestedGrid;
        }

        /// <summary>The grid's own layout object, or the form's when the grid names none.</summary>
        public LayoutObject GetLayoutObject()
        {
            KBObjectReference layout = ResponsiveLayoutObject ?? RootNode?.ResponsiveLayoutObject;
            return LayoutObjectCache.GetLayoutObject(layout?.EntityKey, Model);
        }

        #endregion

        #region Row selection

        /// <summary>
        /// The standalone actions of the grid: those in its ActionsNode (directly or in an action
        /// group there) and the in-grid actions.
        /// </summary>
        public IEnumerable<BaseStandaloneAction> GetAllActions()
        {
            IEnumerable<BaseStandaloneAction> gridActions = Enumerable.Empty<BaseStandaloneAction>();
            ActionsNode actions = GetChildByType<ActionsNode>();
            if (actions != null)
            {
                gridActions = actions.Children.OfType<BaseStandaloneAction>()
                    .Concat(actions.Children.OfType<ActionGroupNode>().SelectMany(g => g.Children.OfType<BaseStandaloneAction>()));
            }
            return gridActions.Concat(InGridActions.OfType<BaseStandaloneAction>()).Distinct();
        }

        // Standalone actions of the grid that act on the selected rows.
        private IEnumerable<BaseStandaloneAction> GetMultiRowActions()
        {
            return GetAllActions().Where(a => a.EffectiveRowSelection() == BaseStandaloneAction.RowSelectionEnum.Multiple);
        }

        /// <summary>A multiple selection panel holding this grid lets rows be dragged to the selection.</summary>
        public bool HasMultipleSelectionDragAndDrop()
        {
            return Parent is MultipleSelectionNode && ((MultipleSelectionNode)Parent).AllowDragAndDrop;
        }

        // gridContainsMultirowVariables: some variable is a selected key or shown in the
        // selected-items grid. useSDT: the selection is kept in an SDT (multiple selection panel).
        // useKeys: actions work on the selected rows through their keys.
        public void HasMultirrow(out bool gridContainsMultirowVariables, out bool useSDT, out bool useKeys)
        {
            gridContainsMultirowVariables = GetMultirowSDTVariables().Any();
            useSDT = Parent is MultipleSelectionNode;
            useKeys = ForceMultirow || GetMultiRowActions().Any();
        }

        /// <summary>The ItemSelected checkbox is drawn in each row.</summary>
        public bool ShouldIncludeRowSelection()
        {
            bool variables, useSDT, useKeys;
            HasMultirrow(out variables, out useSDT, out useKeys);
            return useSDT || useKeys;
        }

        /// <summary>A selection summary shows the selected rows, so a grid can have one when its rows are selected.</summary>
        public bool SupportsSelectionSummary()
        {
            return ShouldIncludeRowSelection();
        }

        /// <summary>Row selection with the current (not deprecated) multirow logic.</summary>
        public bool ShouldGenerateNewRowSelection()
        {
            return ShouldIncludeRowSelection() && RootNode != null && !RootNode.ShouldGenerateDeprecatedMultirowLogic();
        }

        #region Row selection code

        // Single selection: the code between Start and End runs on the ticked line of the grid.
        public void StartForeachSelected(StringBuilder sb)
        {
            sb.AppendLine("For Each Line in " + GetControlNameFromId(ControlsId.Grid));
            sb.AppendLine("If &" + GetVariableNameFromId(VariablesId.ItemSelected));
        }

        public void EndForeachSelected(StringBuilder sb)
        {
            sb.AppendLine("EndIf");
            sb.AppendLine("EndFor");
        }

        // The same loop, commented out, for the help text of a user subroutine.
        public void StartCommentedForeachSelected(StringBuilder sb)
        {
            sb.AppendLine("// For Each Line in " + GetControlNameFromId(ControlsId.Grid));
            sb.AppendLine("//\tIf &" + GetVariableNameFromId(VariablesId.ItemSelected));
        }

        public void EndCommentedForeachSelected(StringBuilder sb)
        {
            sb.AppendLine("//\tEndIf");
            sb.AppendLine("// EndFor");
        }

        // Multiple selection: the multirow iterator visits the selected rows one at a time; inside the loop
        // the row-selection variables of the grid items hold the values of the current row.
        public void StartForeachMultirowSelection(StringBuilder sb)
        {
            sb.AppendLine("Do " + GetEventNameFromId(EventsId.ResetMultirowIterator));
            sb.AppendLine("Do " + GetEventNameFromId(EventsId.GetNextMultirowItem));
            sb.AppendLine("Do While &" + GetVariableNameFromId(VariablesId.MultiRowHasNext) + " = True");
        }

        public void EndForeachMultirowSelection(StringBuilder sb)
        {
            sb.AppendLine("Do " + GetEventNameFromId(EventsId.GetNextMultirowItem));
            sb.AppendLine("EndDo");
        }

        // The same loop, commented out ("////" as the help lines written between them), for the help text.
        public void StartCommentedForeachMultirowSelection(StringBuilder sb)
        {
            sb.AppendLine("//// Do " + GetEventNameFromId(EventsId.ResetMultirowIterator));
            sb.AppendLine("//// Do " + GetEventNameFromId(EventsId.GetNextMultirowItem));
            sb.AppendLine("//// Do While &" + GetVariableNameFromId(VariablesId.MultiRowHasNext) + " = True");
        }

        public void EndCommentedForeachMultirowSelection(StringBuilder sb)
        {
            sb.AppendLine("////\tDo " + GetEventNameFromId(EventsId.GetNextMultirowItem));
            sb.AppendLine("//// EndDo");
        }

        [BaseDesignerNodeMethodImplementer(EventsId.ResetMultirowIterator)]
        public string GenerateResetMultirowIteratorCode()
        {
            if (!ShouldIncludeRowSelection())
                return null;
            return "&" + GetVariableNameFromId(VariablesId.MultiRowIterator) + " = 0" + Environment.NewLine;
        }

        // Moves the iterator to the next selected row. With the newer selection model the rows come from
        // SelectedItems (filled by the action from AllSelectedItems) and their keys are copied to the
        // row-selection variables; otherwise the ticked lines of the grid are counted and the loop stops on
        // the first one past those already visited, leaving the grid variables on that line.
        [BaseDesignerNodeMethodImplementer(EventsId.GetNextMultirowItem)]
        public string GenerateGetNextMultirowItemCode()
        {
            if (!ShouldIncludeRowSelection())
                return null;
            string iterator = "&" + GetVariableNameFromId(VariablesId.MultiRowIterator);
            string hasNext = "&" + GetVariableNameFromId(VariablesId.MultiRowHasNext);
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(hasNext + " = False");
            if (ShouldGenerateNewRowSelection())
            {
                string selectedItems = "&" + GetVariableNameFromId(VariablesId.SelectedItems);
                string selectedItem = "&" + GetVariableNameFromId(VariablesId.SelectedItem);
                sb.AppendLine("If " + iterator + " < " + selectedItems + ".Count");
                sb.AppendLine(iterator + " += 1");
                sb.AppendLine(selectedItem + " = " + selectedItems + ".Item(" + iterator + ")");
                foreach (IGridItem item in GridItems.Where(i => i.GenerateRowSelectionVariable))
                    sb.AppendLine("&" + item.GridRowSelectionVariableName + " = " + selectedItem + "." + item.InternalName);
                sb.AppendLine(hasNext + " = True");
                sb.AppendLine("EndIf");
            }
            else
            {
                string count = "&" + GetVariableNameFromId(VariablesId.MultiRowCount);
                sb.AppendLine(count + " = 0");
                sb.AppendLine("For Each Line in " + GetControlNameFromId(ControlsId.Grid));
                sb.AppendLine("If &" + GetVariableNameFromId(VariablesId.ItemSelected));
                sb.AppendLine(count + " += 1");
                sb.AppendLine("If " + count + " > " + iterator);
                sb.AppendLine(iterator + " = " + count);
                sb.AppendLine(hasNext + " = True");
                sb.AppendLine("Exit");
                sb.AppendLine("EndIf");
                sb.AppendLine("EndIf");
                sb.AppendLine("EndFor");
            }
            return sb.ToString();
        }

        // Keeps the selected keys of the current line in the grid-key variables, so that the line can be
        // found again after a confirmation dialog (see BaseStandaloneAction's SetRowPosition subroutine,
        // which compares the same expressions the other way round).
        public void SetSelectedKeysSource(StringBuilder sb)
        {
            if (GridType == GridType_Enum.WithBaseTable)
            {
                foreach (IGridAttributeNode item in GridAttributes.Where(a => a.IsSelectedKey()))
                    sb.AppendLine("&" + item.GridKeyVariableName + " = " + item.Attribute.GetName(FormDesignerPart.Model));
            }
            else if (GridType == GridType_Enum.SDTGrid)
            {
                foreach (SDTVariableNode item in GridSDTVariables.Where(a => a.IsSelectedKey()).OfType<SDTVariableNode>())
                    sb.AppendLine("&" + item.GridKeyVariableName + " = &" + item.GetVariableSDT() + ".CurrentItem." + item.Field);
            }
            else
            {
                foreach (IGridVariableNode item in GridVariables.Where(a => a.IsSelectedKey()))
                    sb.AppendLine("&" + item.GridKeyVariableName + " = &" + item.GetEffectiveVariableName());
            }
        }

        // The selected keys of the grid as pairs (member of a selection item, value of the current line).
        public IEnumerable<KeyValuePair<string, string>> ConvertKeyMatchCollectionToValueExpressionCollection()
        {
            return GetSelectedKeyItems().Select(item => new KeyValuePair<string, string>(item.InternalName, item.ValueExpression)).ToList();
        }

        // Opens an If that holds when the selection item in the given SDT variable has the keys of the
        // current line; the caller writes the matching EndIf.
        public void GenerateSelectedKeysMatchSDTConditionInIf(StringBuilder sb, IEnumerable<KeyValuePair<string, string>> keyValues, string sdtItemVariableName)
        {
            IEnumerable<string> conditions = keyValues.Select(k => "&" + sdtItemVariableName + "." + k.Key + " = " + k.Value);
            sb.AppendLine("If " + string.Join(" and ", conditions.ToArray()));
        }

        // After a row was moved to a multiple selection panel, its selection item is taken out of
        // AllSelectedItems, so the row is no longer shown as selected in this grid.
        public void GenerateRemoveItemSubroutine(StringBuilder sb)
        {
            string allSelectedItems = "&" + GetVariableNameFromId(VariablesId.AllSelectedItems);
            string selectedItem = GetVariableNameFromId(VariablesId.SelectedItem);
            string index = "&" + GetVariableNameFromId(VariablesId.MultiRowIterator);
            sb.AppendLine(index + " = 0");
            sb.AppendLine("For &" + selectedItem + " in " + allSelectedItems);
            sb.AppendLine(index + " += 1");
            GenerateSelectedKeysMatchSDTConditionInIf(sb, ConvertKeyMatchCollectionToValueExpressionCollection(), selectedItem);
            sb.AppendLine(allSelectedItems + ".Remove(" + index + ")");
            sb.AppendLine("Exit");
            sb.AppendLine("EndIf");
            sb.AppendLine("EndFor");
        }

        #endregion

        #region Generation helpers used by the form

        // The grid type the generated web grid has.
        public GridType_Enum GetGeneratedWebGridType()
        {
            return GridType;
        }

        public GridType_Enum GridMode
        {
            get { return GridType; }
        }

        public bool IsPagingEnabled()
        {
            return ShouldGeneratePaging();
        }

        public bool IsInfiniteScrollingPaging()
        {
            return GetPagingMode() == PagingMode.InfiniteScrolling;
        }

        // Page by page paging shows paging controls; infinite scrolling loads more lines instead.
        public bool HasPagingControls
        {
            get { return IsPagingEnabled() && !IsInfiniteScrollingPaging(); }
        }

        // Generated names the form's refresh code uses.
        public string CurrentPage
        {
            get { return GetVariableNameFromId(VariablesId.CurrentPage); }
        }

        public string SDTVariable
        {
            get { return GetVariableNameFromId(VariablesId.SDTVariable); }
        }

        // The filters' summary update subroutine (null without filters).
        public string UpdateFilterSummary
        {
            get { return GetChildByType<FiltersNode>()?.GetEventNameFromId(FiltersNode.EventsInternalId.UpdateFilterSummary); }
        }

        // The user's load subroutine of the grid's SDT (in its attributes node; null without one).
        public string UserSDTLoad
        {
            get { return GetChildByType<AttributesNode>()?.GetEventNameFromId(AttributesNode.EventsInternalId.UserSDTLoad); }
        }

        // Without a page count the grid does not know the number of pages, and tracks whether a
        // next page exists (HasNextPage and LoadCount variables) instead.
        public bool HasNextPage
        {
            get { return IsPagingEnabled() && !DisplayPageCount; }
        }

        // The grid's state (filters, order, page) is kept between visits, as the designer settings say.
        public bool SaveGridState
        {
            get { return FormDesignerPart.GetSettingsProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>().SaveGridState; }
        }

        public bool HasMultiRowActions
        {
            get { return GetMultiRowActions().Any(); }
        }

        public bool HasFilterSummary
        {
            get { return GetChildByType<FiltersNode>()?.ShouldGenerateFilterSummary() ?? false; }
        }

        // Some filter of the grid takes several values.
        public bool HasMultipleValueFilters
        {
            get
            {
                FiltersNode filters = GetChildByType<FiltersNode>();
                return filters != null && filters.SelectElements<VariableNode>(".//Variable").Any(v => v.Type == FilterType.Multiple);
            }
        }

        // Some filter of the grid is a date range offering the semantic ranges (today, this week, ...).
        public bool SemanticDateRangeFilter()
        {
            return GetChildByType<FiltersNode>()?.IncludesSemanticDateRangeFilter() ?? false;
        }

        // The multiple selection panel that holds the grid, where the user picks rows at run time (null when none).
        public MultipleSelectionNode RunTimeSelection
        {
            get { return Parent as MultipleSelectionNode; }
        }

        // The grid's filters in the form's Refresh event: their values are fixed up and their summary
        // updated before the grid loads (as a collection view does in its RefreshContents).
        public void CodeRefreshEvent(StringBuilder sb)
        {
            FiltersNode filters = GetChildByType<FiltersNode>();
            if (filters != null)
            {
                filters.AppendGridRefreshEventInitializationCode(sb);
                filters.AppendUpdateFilterSummaryInvokation(sb);
            }
        }

        // The form's refresh code shows or hides the grid's "no results" table.
        // Its control is named like the grid's other tables ("NoResultsFoundTable_<grid>").
        public string NoResultsFoundTableName
        {
            get { return GetControlNameFromId(ControlsId.NoResultsFoundTable); }
        }

        // The form's Refresh restores, on the first load (GET) only, the state
        // of each grid that keeps it (SaveGridState), as the sibling pattern generator (008's
        // CommonGridGenerationHelper 'LoadGridState') does.
        public bool HasApplyCode()
        {
            return SaveGridState;
        }

        // Loads the grid's saved state (keyed by the grid's control name) into the form's GridState
        // variable and restores the order it kept.
        public void CodeApplyStatement(StringBuilder sb)
        {
            string gridStateKey = "&" + RootNode.GetVariableNameFromId("GridStateKey");
            string gridState = "&" + RootNode.GetVariableNameFromId("GridState");
            sb.AppendLine(gridStateKey + " = !\"" + GetControlNameFromId(ControlsId.Grid) + "\"");
            sb.AppendLine("SELDAZOLoadGridState.Call(&PgmName, " + gridStateKey + ", " + gridState + ")");
            if (HasOrders())
            {
                sb.AppendLine("&" + GetVariableNameFromId(VariablesId.OrderedBy) + " = " + gridState + ".OrderedBy");
            }
        }

        // The form takes conditional blocks ("//+ If.<slot>" ... "//-") of a
        // layout event and writes them once per grid. The layout names its grid "Grid" (the
        // layout extraction renames the extracted grid so); in this grid's copy of the code the
        // name becomes the grid's control name.
        public LayoutCode GetCodeInloadedFromLayout()
        {
            return new LayoutCode(GetControlNameFromId(ControlsId.Grid));
        }

        // A layout event's code as one grid uses it.
        public class LayoutCode
        {
            private readonly string gridControlName;

            internal LayoutCode(string gridControlName)
            {
                this.gridControlName = gridControlName;
            }

            // The block without its slot marker lines, the layout's grid control named as this grid's
            // (not a variable "&Grid", nor a member or a part of a longer name); empty for no block.
            public string Get(string block)
            {
                if (string.IsNullOrEmpty(block))
                {
                    return string.Empty;
                }
                List<string> lines = block.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None).ToList();
                if (lines.Count > 0 && lines[0].Trim().StartsWith("//+"))
                {
                    lines.RemoveAt(0);
                }
                if (lines.Count > 0 && lines[lines.Count - 1].Trim().StartsWith("//-"))
                {
                    lines.RemoveAt(lines.Count - 1);
                }
                return System.Text.RegularExpressions.Regex.Replace(string.Join(Environment.NewLine, lines), @"(?<![&\w.])Grid\b", gridControlName);
            }
        }

        // The generated name of a variable or of a subroutine of the grid, by internal id.
        public string GetParameterValueAsString(string internalId)
        {
            if (GetMethodDefinitionDictionary().ContainsKey(internalId))
                return GetEventNameFromId(internalId);
            return GetVariableNameFromId(internalId);
        }

        // The grid's load event, run for each line loaded: the actions initialized per line, then what the kind of grid
        // adds (its conditional row and cell classes, the pills of its columns).
        [BaseDesignerNodeMethodImplementer(EventsId.Load)]
        public string GenerateLoadEvent()
        {
            StringBuilder sb = new StringBuilder();
            LoadComboActions(sb);
            AppendSpecificLoadCode(sb);
            return sb.ToString();
        }

        // The standard actions' visibility set-up, run when the form starts.
        [BaseDesignerNodeMethodImplementer(EventsId.StandardActionsInitializationSubroutine)]
        public string GenerateStandardActionsInitializationSubroutine()
        {
            return GenerateStandardActionsSubroutine() ? StandardActionSubroutineCode() : null;
        }

        // A paged grid's paging controls subroutine, completed by the user (as a grid layout's events complete it); none without paging.
        [BaseDesignerNodeMethodImplementer(LayoutNodes.LayoutDefinitionRootNode.EventsId.UpdatePagingControls)]
        public string GenerateUpdatePagingControlsSubroutine()
        {
            return IsPagingEnabled() ? string.Empty : null;
        }

        // After the actions' visibility changed, the regions holding them update their own visibility.
        public void AppendRegionVisiblityUpdatesInvokationAfterActionsVisibilityUpdate(StringBuilder sb, IEnumerable<IWebFormAction> actions)
        {
            GetChildByType<ActionsNode>()?.AppendRegionVisiblityUpdatesInvokationAfterActionsVisibilityUpdate(sb, actions);
        }

        // The selected keys of the grid that the wizard's level for the grid stores too.
        private IEnumerable<IGridItem> GetSelectedKeyItemsIn(IEnumerable<string> levelFields)
        {
            return GetSelectedKeyItems().Where(item => levelFields.Contains(item.InternalName)).ToList();
        }

        // A wizard step shows again the rows chosen before: every row stored in the wizard's level
        // for the grid becomes a selected item.
        public void LoadSelectionFromSDT(StringBuilder sb, string wizardSdtVariable, string wizardItemVariable, string levelName, IEnumerable<string> levelFields)
        {
            string allSelectedItems = "&" + GetVariableNameFromId(VariablesId.AllSelectedItems);
            string selectedItem = "&" + GetVariableNameFromId(VariablesId.SelectedItem);
            sb.AppendLine(allSelectedItems + " = new()");
            sb.AppendLine("For &" + wizardItemVariable + " in &" + wizardSdtVariable + "." + levelName);
            sb.AppendLine(selectedItem + " = new()");
            foreach (IGridItem item in GetSelectedKeyItemsIn(levelFields))
                sb.AppendLine(selectedItem + "." + item.InternalName + " = &" + wizardItemVariable + "." + item.InternalName);
            sb.AppendLine(selectedItem + ".IsSelected = True");
            sb.AppendLine(allSelectedItems + ".Add(" + selectedItem + ")");
            sb.AppendLine("EndFor");
        }

        // The rows selected in the grid are kept in the wizard's level for the grid: a newly selected
        // row is added, a row no longer selected is removed (found by its keys; the index counts the
        // level's items up to the match).
        public void SaveSelectionToSDT(StringBuilder sb, string wizardSdtVariable, string wizardItemVariable, string levelName, IEnumerable<string> levelFields, string itemInCollectionVariable, string indexVariable)
        {
            IEnumerable<IGridItem> keys = GetSelectedKeyItemsIn(levelFields);
            string level = "&" + wizardSdtVariable + "." + levelName;
            string selectedItem = "&" + GetVariableNameFromId(VariablesId.SelectedItem);
            string wizardItem = "&" + wizardItemVariable;
            string inCollection = "&" + itemInCollectionVariable;
            string index = "&" + indexVariable;
            sb.AppendLine("For " + selectedItem + " in &" + GetVariableNameFromId(VariablesId.AllSelectedItems));
            sb.AppendLine(inCollection + " = False");
            sb.AppendLine(index + " = 0");
            sb.AppendLine("For " + wizardItem + " in " + level);
            sb.AppendLine(index + " += 1");
            sb.AppendLine("If " + string.Join(" and ", keys.Select(k => wizardItem + "." + k.InternalName + " = " + selectedItem + "." + k.InternalName).ToArray()));
            sb.AppendLine(inCollection + " = True");
            sb.AppendLine("Exit");
            sb.AppendLine("EndIf");
            sb.AppendLine("EndFor");
            sb.AppendLine("If " + selectedItem + ".IsSelected and not " + inCollection);
            sb.AppendLine(wizardItem + " = new()");
            foreach (IGridItem item in keys)
                sb.AppendLine(wizardItem + "." + item.InternalName + " = " + selectedItem + "." + item.InternalName);
            sb.AppendLine(level + ".Add(" + wizardItem + ")");
            sb.AppendLine("Else");
            sb.AppendLine("If not " + selectedItem + ".IsSelected and " + inCollection);
            sb.AppendLine(level + ".Remove(" + index + ")");
            sb.AppendLine("EndIf");
            sb.AppendLine("EndIf");
            sb.AppendLine("EndFor");
        }

        #endregion

        #region Filters (previous values)

        // The generic filter's previous value starts equal to the restored filter value.
        public void AppendPreviousValueGenericFilterAssignment(StringBuilder sb)
        {
            FiltersNode filters = GetChildByType<FiltersNode>();
            if (filters != null)
                sb.AppendLine("&" + filters.GetVariableNameFromId("LanviRaGenericSearchField_PreviousValue") + " = &" + filters.GetVariableNameFromId("LanviRaGenericSearchField"));
        }

        #endregion

        #endregion

        #region Filters (IFilterContext)

        public IFiltersComponent Filters
        {
            get { return GetChildByType<FiltersNode>(); }
        }

        // A filter value change reloads the grid.
        public void AppendForceRefreshAfterFilterValueChange(StringBuilder sb)
        {
            AppendForceRefresh(sb);
        }

        public void AppendForceRefresh(StringBuilder sb)
        {
            sb.AppendLine(GetControlNameFromId(ControlsId.Grid) + ".Refresh()");
        }

        // A paged grid keeps the previous filter values, so a changed filter can bring the grid
        // back to its first page.
        public bool ShouldGeneratePreviousValueFilters()
        {
            return ShouldGeneratePaging();
        }

        // Automatic refresh is emulated only when the object's AUTO_REFRESH property is exactly
        // "VARS_CHANGE".
        public bool NeedsAutomaticRefreshEmulation()
        {
            return FormDesignerPart.KBObject.GetPropertyValue<string>("AUTO_REFRESH") == "VARS_CHANGE";
        }

        public bool ShowConditionProperties()
        {
            return true;
        }

        // The filters' conditions first, then the advanced ones (as 014's grid and the collection view take them).
        public IEnumerable<string> AllContextConditions
        {
            get
            {
                return (Filters?.GetFilterConditions() ?? Enumerable.Empty<string>()).Concat(ConditionsHelper.GetConditionList(AdvancedConditions?.StrCode)).ToList();
            }
        }

        public AttributeReferenceList GetConditionAttributesDefaultList()
        {
            return new AttributeReferenceList(
                Children.OfType<ICollectionViewDefaultGenericdFilterAttributesProvider>()
                    .SelectMany(provider => provider.GetConditionAttributesDefaultList())
                    .ToList());
        }

        // The filter state is kept with the grid settings.
        public bool HasSaveFilterState()
        {
            return ShouldGenerateGridSettings();
        }

        #endregion

        #region Views (ICollectionView)

        public string GetContentsContainerControlName()
        {
            return GetControlNameFromId(ControlsId.ContentsContainer);
        }

        public string GetViewSwitchToolbarControlName()
        {
            return GetControlNameFromId(ControlsId.ViewSwitchToolbar);
        }

        public string ViewSelectorVariableName()
        {
            return GetVariableNameFromId(VariablesId.SelectedContentView);
        }

        /// <summary>The main view first, then the alternative views (calendar, business analysis).</summary>
        public IEnumerable<IGridElementContent> GetAvailableContentViewOptions()
        {
            IGridElementContent main = GetMainGridView();
            if (main != null)
                yield return main;
            foreach (IGridElementContent view in Children.OfType<IGridElementContent>())
            {
                if (view != main)
                    yield return view;
            }
        }

        #endregion

        #region Data provider and orders (IGrid)

        public DataProvider DataProviderObject
        {
            get { return DataProvider?.GetKBObject(Model) as DataProvider; }
        }

        public string DataProviderItemVariableName
        {
            get { return GetVariableNameFromId(VariablesId.DataProviderSdtItem); }
        }

        // The item variable is typed on the data provider's output SDT; when the data provider
        // does not return a collection it is typed on the SDT root's collection item level.
        public VariableDefinition GetDataProviderItemVariableDefinition()
        {
            DataProvider dataProvider = DataProviderObject;
            if (dataProvider == null)
                return null;

            SDT sdt = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT")?.GetKBObject(Model) as SDT;
            if (sdt == null)
                return null;

            if (!dataProvider.GetPropertyValue<bool>("OutputCollection"))
                return new VariableDefinition(DataProviderItemVariableName, sdt, sdt.SDTStructure.Root.CollectionItemName);
            return new VariableDefinition(DataProviderItemVariableName, sdt);
        }

        /// <summary>One variable for each data provider parameter that is not predefined.</summary>
        public IEnumerable<VariableDefinition> GetDataProviderParameterVariables()
        {
            DataProvider dataProvider = DataProviderObject;
            if (dataProvider == null)
                yield break;

            foreach (Parameter parameter in DataProviders.NotPredefinedParameters(dataProvider))
            {
                yield return new VariableDefinition(parameter.Name, parameter.Object);
            }
        }

        // Parameter variables start empty on every load, so values from an earlier load never
        // carry over; the PrepareDataProvider user code sets them.
        public void InitializeDataProviderParameters(StringBuilder sb)
        {
            foreach (VariableDefinition parameter in GetDataProviderParameterVariables())
            {
                sb.AppendLine("&" + parameter.Name + ".SetEmpty()");
            }
        }

        // A single option is written unconditionally. Otherwise each option gets a
        // "when &OrderedBy = i" guard, where i is its index in the options list.
        public void GenerateOrderExpressionForForEach(StringBuilder sb)
        {
            OrdersNode orders = GetChildByType<OrdersNode>();
            if (orders == null)
                return;

            List<OrderOption> options = orders.GecyviLorptions();
            if (options.Count == 1)
            {
                sb.AppendLine("order " + options[0].GenerateExpression());
            }
            else
            {
                for (int i = 0; i < options.Count; i++)
                {
                    sb.AppendLine(string.Format("order {0} when &{1} = {2}", options[i].GenerateExpression(), GetVariableNameFromId(VariablesId.OrderedBy), i));
                }
            }
        }

        #endregion

        #region Pop-overs (IPopOverGenerator)

        public string PopOverUCName => GetControlNameFromId(ControlsId.PopOverUserControlName);

        public string PopOverWebComponentName => GetControlNameFromId(ControlsId.PopOverWebComponent);

        public string PopOverSectionName => GetControlNameFromId(ControlsId.PopOverSection);

        public string PopOverControlsSDT => GetVariableNameFromId(VariablesId.PopOverControlsSDT);

        public string PopOverControlsSDTITem => GetVariableNameFromId(VariablesId.PopOverControlsSDTItem);

        public string PopOverSelectedUrl => GetVariableNameFromId(VariablesId.PopOverSelectedUrl);

        // A grid always sits in a form (or in another grid).
        public bool HasParent => true;

        /// <summary>The grids directly nested in this one.</summary>
        public IEnumerable<IPopOverGenerator> GetPopOverGenerators()
        {
            return SelectElements<BaseGridNode>(".//*").Where(grid => grid.GetParent<BaseGridNode>() == this).Cast<IPopOverGenerator>();
        }

        /// <summary>The pop-overs of this grid; those of nested grids are reached through them.</summary>
        public IEnumerable<IPopOverNode> GetPopOverDirectElements()
        {
            return SelectElements(".//PopOver")
                .Where(popOver => popOver.GetParent<BaseGridNode>() == this)
                .Cast<IPopOverNode>();
        }

        #endregion

        #region IWebFormGenerator / IAbstractWebFormGenerator

        // The default order: the first order option, used when the user chooses none.
        private string GetDefaultOrderExpression()
        {
            OrdersNode orders = GetChildByType<OrdersNode>();
            OrderOption first = orders?.GecyviLorptions().FirstOrDefault();
            return first != null && (first.Attribute != null || !string.IsNullOrEmpty(first.Expression)) ? first.GenerateExpression() : string.Empty;
        }

        private string GetConditionsExpression()
        {
            return ConditionsHelper.DefineConditionsForWebFormProperty(AllContextConditions);
        }

        public string GetWebForm(WebFormPart webFormPart)
        {
            return GridWebForm(webFormPart, GetDefaultOrderExpression(), GetConditionsExpression(), GetRowsPerPage())
                + GetRuntimeColumnSelectionWebForm(webFormPart);
        }

        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            return GetGridAbstractWebForm(webFormPart, GetDefaultOrderExpression(), GetConditionsExpression(), GetRowsPerPage())
                + GetRuntimeColumnSelectionAbstractWebForm(webFormPart);
        }

        #endregion

        #region IMethodsGenerator / IVariablesGenerator

        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        public virtual bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        // The row selection checkbox variable and, for a root-level SDT grid, the SDT variable
        // holding the collection.
        public virtual IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (ShouldIncludeRowSelection())
            {
                Variable itemSelected = new Variable(varPart) { Type = eDBType.Boolean };
                yield return new FormVariable(itemSelected, VariablesId.ItemSelected);
                // The multirow iterator's counters and flag, and the count of ticked lines.
                foreach (string counterId in new[] { VariablesId.MultiRowIterator, VariablesId.MultiRowCount, VariablesId.SelectedRows })
                    yield return new FormVariable(new Variable(varPart) { Type = eDBType.NUMERIC, Length = 4 }, counterId);
                yield return new FormVariable(new Variable(varPart) { Type = eDBType.Boolean }, VariablesId.MultiRowHasNext);
            }

            // Reload tells the grid's refresh whether to load its lines again.
            yield return new FormVariable(new Variable(varPart) { Type = eDBType.Boolean }, VariablesId.Reload);

            if (IsPagingEnabled())
            {
                yield return new FormVariable(new Variable(varPart) { Type = eDBType.Boolean }, VariablesId.HasNextPage);
                yield return new FormVariable(new Variable(varPart) { Type = eDBType.NUMERIC, Length = 4 }, VariablesId.LoadCount);
                yield return new FormVariable(new Variable(varPart) { Type = eDBType.NUMERIC, Length = 5 }, VariablesId.CurrentPage);
                // The rows per page the user chose, which the form's start loads when the grid offers page sizes.
                if (!string.IsNullOrEmpty(GetPageOptionsValue()))
                {
                    yield return new FormVariable(new Variable(varPart) { Type = eDBType.NUMERIC, Length = 4 }, VariablesId.RowsPerPage);
                    yield return new FormVariable(new Variable(varPart) { Type = eDBType.Boolean }, VariablesId.RowsPerPageLoaded);
                    yield return new FormVariable(new Variable(varPart) { Type = eDBType.NUMERIC, Length = 4 }, VariablesId.GridSettingsRowsPerPage);
                }
            }

            // The selector variable holds the code of the active view; it exists only when the
            // grid has alternate views.
            if (GetAvailableContentViewOptions().Skip(1).Any())
            {
                Variable selector = new Variable(varPart) { Type = eDBType.VARCHAR, Length = 100 };
                yield return new FormVariable(selector, VariablesId.SelectedContentView);
            }

            if (GridDefinesSDT() && SdtOrBC.Type == ObjClass.SDT)
            {
                Variable sdtVariable = new Variable(varPart);
                VariableDefinitionHelper.DefineVariableOnSDT(sdtVariable, SdtOrBC.GetKBObject(Model) as SDT);
                yield return new FormVariable(sdtVariable, VariablesId.SDTVariable);
            }
        }

        #endregion

        #region INodeIsVisibleProperty / INodeGetDefaultValue

        public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "BaseTrn":
                    // A data provider or SDT grid never reads BaseTrn.
                    return DataProvider == null && SdtOrBC == null;
                case "AllowDrag":
                case "AllowDrop":
                    return !HasMultipleSelectionDragAndDrop();
                default:
                    return true;
            }
        }

        public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            return false;
        }

        #endregion
    }
}
