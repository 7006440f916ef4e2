using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Generators;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.ObjectDesigner.Generators;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.BusinessComponents;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Grids;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.AttributesUtils;
using Jalnora.SELDAZO.WebPanelBuilderGen.BC;
using Jalnora.SELDAZO.WebPanelBuilderGen.Grids;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Actions;
using Jalnora.SELDAZO.WebPanelBuilderGen.StructureGeneration;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utils;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each VariableDef, MethodDef and ControlDef name is built from a template with {InternalName}
    // replaced, so every grid on a form gets its own distinct variables, events and controls.
    // ExtendedGridUC and OrderByUC resolve to the same control name.
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), ManagesChildrenSet = true, InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Internal, "GridOrder_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Internal, "GridOrders_{InternalName}", true)]
    [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Internal, "FreezeColumnTitles_{InternalName}", true)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Internal, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Internal, "SelectedColumnOrder_{InternalName}", true)]
    [VariableDef("GridMetadata", VariableVisibilityType_Enum.Internal, "GridMetadata_{InternalName}", true)]
    [VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Internal, "GridMetadataColumnGroup_{InternalName}", true)]
    [VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Internal, "GridMetadataColumn_{InternalName}", true)]
    [VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Internal, "GridMetadataActionGroup_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.Internal, "ExcelFileName_{InternalName}", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Internal, "ExcelErr_{InternalName}", true)]
    [MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
    [MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
    [MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ExportToCsv_{InternalName}'", true)]
    [MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.ClientMethodRegistration, "'ToggleContentView_{InternalName}'", true)]
    [MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ImportFromCsv_{InternalName}'", true)]
    [MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_ApplyGridConfiguration({InternalName})'", true)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]
    [MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", true)]
    [ControlDef("ExportControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "Export_{InternalName}", false)]
    [ControlDef("ColumnFilterSections",
                ControlType_Enum.Control,
                ControlVisibilityType_Enum.Internal,
                "ColumnFilterSections_{InternalName}", false)]
    [ControlDef("FreezeColumnTitlesControlContainer",
                ControlType_Enum.Control,
                ControlVisibilityType_Enum.Internal,
                "FreezeColumnTitlesContainer_{InternalName}", false)]
    [ControlDef("ExportToCsvControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "ExportToCsv_{InternalName}", false)]
    [ControlDef("ExtendedGridUC", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "ExtendedGridUC_{InternalName}", false)]
    [ControlDef("SelectColumns", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "SELDAZOSelectColumns{InternalName}", false)]
    [ControlDef("ImportFromCsvCtl", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "ImportFromCsvControl_{InternalName}", false)]
    [ControlDef("OrderByUC", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "ExtendedGridUC_{InternalName}", false)]
    public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
    {
        #region "Overrides"

        public ImportFromCsvInfo ImportFromCsvInfo
        {
            get
            {
                return new ImportFromCsvInfo
                {
                    GeneratedObjectName = ImportFromCsvGeneratedObjectName,
                    GeneratedPreviewObjectName = ImportFromCsvPreviewGeneratedObjectName,
                    GeneratedPreviewPanelObjectName = ImportFromCsvPreviewPanelGeneratedObjectName
                };
            }
        }

        public bool ShouldGenerateAllowRuntimeColumnSelection()
        {
            // Column selection needs two things: the property value must allow it, and the base
            // class must agree that runtime column selection can be generated. The three out
            // values are not used here.
            return GetAllowRuntimeColumnSelectionValue() && ShouldGenerateRuntimeColumnSelection(out _, out _, out _);
        }

        public bool GetAllowRuntimeColumnSelectionValue()
        {
            // An HTML-generated form without grid settings cannot offer runtime column selection,
            // whatever the columns node says.
            if (!GenerateGridSettings && (GetWebForm().RootNode as WebFormNode).Generator == WebFormGenerators_Enum.Html)
            {
                return false;
            }
            // Without a columns node there is nothing to show or hide, so the answer is false.
            if (GetChildByType<GridColumnsNode>() != null)
            {
                return GetChildByType<GridColumnsNode>().ColumnsCanBeInvisible;
            }
            return false;
        }

        public override FreezeColumnTitlesEnum GetEffectiveFreezeColumnTitles()
        {
            // Frozen titles stay Off unless a columns node exists and invisible columns are shown
            // as disabled. Only then is the columns-based setting consulted.
            if (GetChildByType<GridColumnsNode>() == null || !ShowInvisibleColumnsAsDisabled(GetChildByType<GridColumnsNode>()))
            {
                return FreezeColumnTitlesEnum.Off;
            }

            return GetEffectiveFreezeColumnTitles(GetChildByType<GridColumnsNode>());
        }

        protected override HorizontalScrollEnum GetEffectiveHorizontalScroll()
        {
            // With no columns node there is nothing to scroll, so horizontal scroll is forced Off.
            if (GetChildByType<GridColumnsNode>() == null) { return HorizontalScrollEnum.Off; }
            return GetEffectiveHorizontalScroll(GetChildByType<GridColumnsNode>());
        }

        public bool ShouldGenerateGridConfiguration()
        {
            // A configuration subroutine is needed when at least one runtime feature applies:
            // column selection, filters, or column reordering that is not explicitly false.
            return ShouldGenerateAllowRuntimeColumnSelection() ||
                    HasFilters() ||
                    GetAllowRuntimeColumnOrderCustomizationEffectiveValue() != RuntimeColumnReorderValue.FalseValue;
        }

        public override bool IncludeFreezeColumnTitlesUI
        {
            get
            {
                // The UI for freezing titles is included only when the effective value is On, not
                // merely when it is enabled in the properties.
                return GetEffectiveFreezeColumnTitles() == FreezeColumnTitlesEnum.On;
            }
        }

        public ConditionalThemeClasses ConditionalRowClasses
        {
            get
            {
                // This returns null when the grid has no columns node.
                return GetChildByType<GridColumnsNode>()?.ConditionalRowClasses;
            }
        }

        public override bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            // The export object name and layout are shown only when an Excel report generator is
            // among the export generators.
            if (StringUtil.EqualsIgnoreCase(propertyName, "GeneratedExportObjectName") ||
                StringUtil.EqualsIgnoreCase(propertyName, "ExportLayout"))
            {
                return IsDefinedReportSupported(ExportGenerators, ReportTypes.Excel);

            }
            if (StringUtil.EqualsIgnoreCase(propertyName,"ExportCondition"))
            {
                return IsDefinedReportSupported(ExportGenerators, ReportTypes.Excel);
            }
            else if (StringUtil.EqualsIgnoreCase(propertyName, "Export"))
            {
                return IsExportSupported();
            }
            else if (StringUtil.EqualsIgnoreCase(propertyName, "CustomRender"))
            {
                // Custom rendering is offered only for forms that are not produced by the HTML
                // generator.
                return (GetWebForm().RootNode as WebFormNode).Generator != WebFormGenerators_Enum.Html;
            }
            if (StringUtil.EqualsIgnoreCase(propertyName, "GenerateOnLineActivateEvent"))
            {
                // The OnLineActivate option matters only when row selection is allowed, so its
                // visibility follows the AllowSelection value in the same property bag.
                return propertyBag.GetPropertyValue<bool>("AllowSelection");
            }

            return base.IsVisibleProperty(propertyName, propertyBag);
        }

        public override bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            string webPanelObjectName;
            value = null;

            if (StringUtil.EqualsIgnoreCase(propertyName, "GeneratedExportObjectName"))
            {
                // For example, a source named "Customers" with a grid named "Grid1" gives
                // "CustomersGrid1", which replaces <ObjectName> in the resource template.
                webPanelObjectName = Source.Name + Name;
                value = Properties.Resources.GenerateExportGeneratedExportObjectNameDefaultValue.Replace("<ObjectName>", webPanelObjectName);
                return true;
            }
            else if (StringUtil.EqualsIgnoreCase(propertyName, "ExportLayout"))
            {
                var defaultLayout = GetDefaultLayout();
                // When no default layout exists, the value stays null but true is still returned.
                // The property then has an empty default rather than falling through to the base
                // class.
                if (defaultLayout != null)
                {
                    value = new KBObjectReference(defaultLayout);
                }
                return true;
            }

            return base.GetDefaultValue(propertyName, properties, out value);
        }

        internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
        {
            var newName = Name + "_SelectionSummary";
            var selectionSummaryNode = new SelectionSummaryNode(this, GetWebForm());
            // The summary node is renamed and added to the form before its fields are built. Each
            // field is named after a grid item, so it mirrors the grid's columns in their current
            // order.
            selectionSummaryNode.AddNameChaged(newName);
            GetWebForm().AddNode(selectionSummaryNode);
            selectionSummaryNode.Render = SelectionSummaryNode.GridSummaryRender_Enum.Grid;
            foreach (IGridItem item in GetChildByType<GridColumnsNode>().Children.OfType<IGridItem>())
            {
                SelectionSummaryFieldNode selectionSummaryFieldNode = new SelectionSummaryFieldNode(selectionSummaryNode, GetWebForm());
                selectionSummaryFieldNode.InternalName = item.Name;
                selectionSummaryNode.Children.Add(selectionSummaryFieldNode);
            }
            return selectionSummaryNode;
        }

        internal override bool NeedGenerateGridKey
        {
            get
            {
                // Nested grids never generate their own key, even when they have conditional
                // actions or row selection.
                if (IsNestedGrid)
                {
                    return false;
                }
                else
                {
                    // This assumes a GridColumnsNode child exists. Nested grids return before
                    // reaching it, but a top-level grid without columns would throw here.
                    var actions = GetChildByType<GridColumnsNode>().SelectElements<ActionNode>(@".//Action[@Confirm = ""Conditional""]");
                    // The predicate always returns true, so this only checks whether any action
                    // with conditional confirmation exists. That, or new-style row selection,
                    // needs a grid key to identify the row.
                    if (actions.Any(a => true) ||
                        ShouldGenerateNewRowSelection())
                    {
                        return true;
                    }
                }

                return false;
            }
        }
        #endregion

        public override bool ShouldGenerateNewCheckAll()
        {
            // Prompt forms never get the new check-all.
            if ((GetWebForm().RootNode as WebFormNode).IsPrompt)
            {
                return false;
            }

            HasMultirrow(out var hasBCPagination, out var isRowSelection, out var hasInternalGroupInGrid);

            // Check-all is produced only for row selection or internal grouping, and only when
            // paging shows one page at a time. The BC pagination result is ignored.
            return (isRowSelection || hasInternalGroupInGrid) && GetPagingMode() == PagingMode.OnePageAtATime;
        }

        #region "Supported Childs Skipped"

        protected override System.Collections.Generic.IEnumerable<System.Type> GetSupportChildsTypes()
        {
            // A business analysis view cannot be added as a child where it is not supported for
            // this grid.
            if (!BusinessAnalysisViewNode.IsSupported(this))
            {
                return base.GetSupportChildsTypes().Where(c => c != typeof(BusinessAnalysisViewNode));
            }

            return base.GetSupportChildsTypes();
        }

        #endregion

        protected override string getRuntimeColumnSelectionWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
        {
            // An empty string means no column-selection markup is added to the web form.
            if (!ShouldGenerateAllowRuntimeColumnSelection())
            {
                return string.Empty;
            }

            // The column-selection button uses the image registered as "SELDAZOSelectColumn" on
            // the form. The cast assumes that image is present.
            Jalnora.Genexus.Common.Objects.Image image = (Jalnora.Genexus.Common.Objects.Image)GetWebForm().GetImages().Get("SELDAZOSelectColumn");
            return this.GetMethodDefinition("SelectColumns").Format(
                "SELDAZOActionGridImage",
                image.ImageId.ToString(),
                this.GetObjectDefinition("SelectColumns"));
        }
    }
}
