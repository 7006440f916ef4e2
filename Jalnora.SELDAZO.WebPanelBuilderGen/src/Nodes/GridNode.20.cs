/*
 * Models a grid in a web panel designer, driving code generation for the grid's columns, exports
 * and runtime customisation. Most decisions read the child GridColumnsNode, so column selection,
 * freeze column titles, horizontal scroll and row classes fall back to off, None or null when that
 * child is absent. The class attributes declare the generated events, controls and variables, with
 * {InternalName} substituted into each name template. Property visibility and default values are
 * adjusted per property name before deferring to BaseGridNode. The node can also build and
 * register a selection summary that mirrors its columns.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Diagnostics;
    using System;
    using Jalnora.Architecture.Common.Objects;
    using Jalnora.Common.Framework.Commands;
    using Jalnora.Common.Properties;
    using Jalnora.Genexus.Common;
    using Jalnora.Genexus.Common.Entities;
    using Jalnora.Genexus.Common.Objects;
    using Jalnora.Genexus.Common.Parts;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.CodeParseHelper;
    using Jalnora.SELDAZO.Common.Data;
    using Jalnora.SELDAZO.Common.Extensions;
    using Jalnora.SELDAZO.Common.Interop;
    using Jalnora.SELDAZO.Common.Parts.Layout;
    using Jalnora.SELDAZO.Common.PropertyDefinitions;
    using Jalnora.SELDAZO.Common.Report;
    using Jalnora.SELDAZO.Common.Types;
    using Jalnora.SELDAZO.Design.WebPanel.Layout.Actions;
    using Jalnora.SELDAZO.ObjectDesigner;
    using Jalnora.SELDAZO.ObjectDesigner.Design.WebPanel.Layout.SelectionSummary;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.Layout;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.ObjectDesigner.WebFormPanel.Grid;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Winform;

    // Each name template embeds {InternalName}, so two grids in one panel get distinct generated
    // names, e.g. InternalName "Grid1" gives control "ExportToCsv_Grid1" and event
    // "'ExportToCsv_Grid1'".
    [NodeDefinition("Grid",
        false,
        "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons),
        InternalNameVisible = true,
        InternalNameDescription = "Name",
        CaptionProperties = "InternalName",
        ManagesChildrenSet = true)]
    [MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ToggleContentView_{InternalName}'", true)]
    [ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Protected, "SELDAZOSelectColumns{InternalName}", false)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Private, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "{InternalName}.OnLineActivate", true)]
    [ControlDef("ExtendedGridUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Protected, "ExtendedGridUC_{InternalName}", false)]
    [ControlDef("ExportToCsvControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Protected, "ExportToCsv_{InternalName}", false)]
    [ControlDef("ImportFromCsvCtl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Protected, "ImportFromCsvControl_{InternalName}", false)]
    [ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Protected, "ExtendedGridUC_{InternalName}", false)]
    [ControlDef("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Protected, "Export_{InternalName}", false)]
    [MethodDef("ApplyGridConfiguration", MethodType_Enum.Private, MethodVisibilityType_Enum.Protected, "'E_ApplyGridConfiguration({InternalName})'", true)]
    [MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'Export_{InternalName}'", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
    [MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ImportFromCsv_{InternalName}'", true)]
    [MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ExportToCsv_{InternalName}'", true)]
    [MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.Private, MethodVisibilityType_Enum.Protected, "'E_HideShowColumns({InternalName})'", true)]
    [MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Private, MethodVisibilityType_Enum.Protected, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'E_SelectColumns({InternalName})'", true)]
    [VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Protected, "SelectedColumnOrder_{InternalName}", true)]
    [VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Protected, "GridMetadataActionGroup_{InternalName}", true)]
    [VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Protected, "GridMetadataColumnGroup_{InternalName}", true)]
    [VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Protected, "GridMetadataColumn_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Protected, "GridOrders_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Protected, "GridOrder_{InternalName}", true)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Protected, "ColumnFilterSections_{InternalName}", false)]
    [ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Protected, "FreezeColumnTitlesContainer_{InternalName}", false)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Protected, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("GridMetadata", VariableVisibilityType_Enum.Protected, "GridMetadata_{InternalName}", true)]
    [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Protected, "FreezeColumnTitles_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.Protected, "ExcelFileName_{InternalName}", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Protected, "ExcelErr_{InternalName}", true)]
    public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
    {
        // A new ImportFromCsvInfo is built on every get from the three generated object name
        // properties, so changing the returned instance does not change the node.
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

        // The out lists are only needed to call ShouldGenerateRuntimeColumnSelection and are
        // discarded here.
        public bool ShouldGenerateAllowRuntimeColumnSelection()
        {
            IEnumerable<AttributeNode> attNodes;
            IEnumerable<VariableNode> varNodes;
            IEnumerable<SDTVariableNode> varSDTNodes;

            // Short-circuit evaluation skips the column scan entirely when the columns node
            // disallows runtime selection.
            return GetAllowRuntimeColumnSelectionValue() &&
                ShouldGenerateRuntimeColumnSelection(out attNodes, out varNodes, out varSDTNodes);
        }

        // Returns false when Gaming extensions are used without generated grid settings, or when
        // there is no columns child; otherwise returns the columns node's
        // AllowRuntimeColumnSelection flag.
        public bool GetAllowRuntimeColumnSelectionValue()
        {
            // Can't enable on Gaming extensions unless grid settings are generated
            if (!GenerateGridSettings &&
                (GetWebFormType() == WebFormGenerators_Enum.GamingExtensions))
                return false;

            // Columns has to be specified
            if (this.GetChildByType<GridColumnsNode>() == null)
                return false;

            return this.GetChildByType<GridColumnsNode>().AllowRuntimeColumnSelection;
        }

        // Always return FreezeColumnTitles from column node
        public override FreezeColumnTitlesEnum GetEffectiveFreezeColumnTitles()
        {
            // Returns None when there is no columns child, or when that child does not carry the
            // FreezeColumnTitlesVariable property; the grid node's own value is not consulted.
            if (this.GetChildByType<GridColumnsNode>() == null ||
                !this.GetChildByType<GridColumnsNode>().HasProperty(PropertyDefinitions.FreezeColumnTitlesVariable))
                return FreezeColumnTitlesEnum.None;

            return this.GetChildByType<GridColumnsNode>().GetPropertyValue<FreezeColumnTitlesEnum>(PropertyDefinitions.FreezeColumnTitlesVariable); ;
        }

        // Horizontal scroll is read only from the columns child; without one the grid reports
        // None.
        protected override HorizontalScrollEnum GetEffectiveHorizontalScroll()
        {
            if (this.GetChildByType<GridColumnsNode>() == null)
                return HorizontalScrollEnum.None;

            return this.GetChildByType<GridColumnsNode>().GetPropertyValue<HorizontalScrollEnum>(PropertyDefinitions.HorizontalScrollVariable);
        }

        // True as soon as any one feature needs configuration, e.g. column selection off and
        // scrollbar off but column reordering at any value other than False still gives true.
        public bool ShouldGenerateGridConfiguration()
        {
            return ShouldGenerateAllowRuntimeColumnSelection() ||
                ShouldGenerateShowHorizontalScrollbar() ||
                GetAllowRuntimeColumnOrderCustomizationEffectiveValue() != RuntimeColumnReorderValue.False;
        }

        public override bool IncludeFreezeColumnTitlesUI
        {
            // Only the Control mode adds the freeze-titles UI; None and every other mode give
            // false.
            get { return this.GetEffectiveFreezeColumnTitles() == FreezeColumnTitlesEnum.Control; }
        }

        public ConditionalThemeClasses ConditionalRowClasses
        {
            get
            {
                // Evaluates to null when no columns child exists, thanks to the null-conditional
                // access.
                return this.GetChildByType<GridColumnsNode>()?.ConditionalRowClasses;
            }
        }

        // Each listed property name returns its own visibility rule directly; any other name falls
        // through to the base class.
        public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "GeneratedExportObjectName" ||
                propertyName == "ExportCondition")
                return ExportGenerators.HasFlag(ReportTypes.Excel);

            if (propertyName == "CustomRender")
                return (this.GetWebFormType() != WebFormGenerators_Enum.GamingExtensions);

            if (propertyName == nameof(this.Export))
                return IsExportSupported();

            if (propertyName == "ExportLayout")
                return ExportGenerators.HasFlag(ReportTypes.Excel);

            // This reads AllowSelection from the property bag being edited rather than from this
            // node, so the toggle reacts to the value shown in the editor.
            if (propertyName == "GenerateOnLineActivateEvent")
                return propertyBag.GetPropertyValue<bool>("AllowSelection");

            return base.IsVisibleProperty(propertyName, propertyBag);
        }

        public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // The out parameter is cleared first because every return path must assign it.
            value = null;
            // Returns true even when no Source object is set, which makes null the default layout
            // instead of letting the base class supply one.
            if (propertyName == "ExportLayout")
            {
                value = null;
                if (properties.GetPropertyValue<KBObject>(PropertyDefinitions.Source) != null)
                    value = new KBObjectReference(properties.GetPropertyValue<KBObject>(PropertyDefinitions.Source));
                return true;
            }

            if (propertyName == "GeneratedExportObjectName")
            {
                // For example, object "Customers", grid "Grid1" and template "<ObjectName>Export"
                // give "CustomersGrid1Export".
                string exportName = this.KBObject.Name + this.InternalName;
                value = properties.GetPropertyValue<string>(PropertyDefinitions.GenerateExportObjectName)
                                .Replace("<ObjectName>", exportName);
                return true;
            }

            return base.GetDefaultValue(propertyName, properties, out value);
        }

        // The summary node is named after the grid, registered with the web panel and set to grid
        // rendering, then receives one field per grid column, linked by the column's Name.
        internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
        {
            SelectionSummaryNode sSummaryNode = new SelectionSummaryNode(this, this.GetWebPanel());
            sSummaryNode.SetPropertyValue(PropertyDefinitions.ControlName, this.InternalName + "_SelectionSummary");
            // Registration happens before any field is added; fields are attached afterwards
            // through the node's Children collection.
            this.GetWebPanel().RegisterNode(sSummaryNode);
            sSummaryNode.SetPropertyValue(PropertyDefinitions.GridSummaryRender, SelectionSummaryNode.GridSummaryRender_Enum.Grid);

            //Get all available columns
            using (IEnumerator<IGridItem> columnsList = this.GetChildByType<GridColumnsNode>().Children.OfType<IGridItem>().GetEnumerator())
            {
                // OfType skips children that are not IGridItem, so with columns A and B plus a
                // non-item child only two fields, linked to "A" and "B", are created.
                while (columnsList.MoveNext())
                {
                     SelectionSummaryFieldNode sSummaryField = new SelectionSummaryFieldNode(sSummaryNode, this.GetWebPanel());
                     sSummaryField.SetPropertyValue(PropertyDefinitions.Link, columnsList.Current.Name);
                     sSummaryNode.Children.Add(sSummaryField);
                }
            }
            return sSummaryNode;
        }

        internal override bool NeedGenerateGridKey
        {
            get
            {
                // A nested grid never needs the key; otherwise it is needed when any Action under
                // the columns node has Confirm set to "Conditional" (found by the element query)
                // or when new row selection is generated.
                return !IsNestedGrid && (this.GetChildByType<GridColumnsNode>().SelectElements<ActionNode>(".//Action[@Confirm = \"Conditional\"]").Any()
                    || ShouldGenerateNewRowSelection());
            }
        }

        // A new check-all is generated only outside Gaming extensions, when the grid has a fixed
        // column or a scroll, and paging shows one page at a time; every other combination gives
        // false.
        public override bool ShouldGenerateNewCheckAll()
        {
            bool isGridMultirow, hasFixedCol, hasScroll;

            if (this.GetWebFormType() == WebFormGenerators_Enum.GamingExtensions)
                return false;
            HasMultirrow(out isGridMultirow, out hasFixedCol, out hasScroll);
            if (hasFixedCol || hasScroll)
                return this.GetPagingMode() == PagingMode.OnePageAtATime;
            return false;
        }
        
        //For BI scenario static grid nested into other objects(user controls for DV) and containing bi control
        //is present but not supported by ADM, therefore we just remove it from possible children
        protected override System.Collections.Generic.IEnumerable<Type> GetSupportChildsTypes()
        {
            
            // The filter removes only BusinessAnalysisViewNode and keeps every other supported
            // child type unchanged.
            if (!BusinessAnalysisViewNode.IsSupported(this))
                return base.GetSupportChildsTypes().Where(c => c != typeof(BusinessAnalysisViewNode));

            return base.GetSupportChildsTypes();
        }

        // Returns an empty string when runtime column selection will not be generated; otherwise
        // it returns HTML for an image action that uses the system image "SELDAZOSelectColumn" and
        // the control and method names looked up under the SelectColumns key.
        protected override string getRuntimeColumnSelectionWebForm(WebFormPart webFormPart)
        {
            if (!ShouldGenerateAllowRuntimeColumnSelection())
                return string.Empty;

            Image editImage = Common.ArtifactManagement.UserInterfaceGenerator.ImageUtilities.GetImageFromSistemResource(this.GetWebPanel().Model, "SELDAZOSelectColumn");
            // The image is passed by its Guid string, with the class "SELDAZOActionGridImage"
            // applied to the action.
            return Common.ArtifactManagement.UserInterfaceGenerator.ImageUtilities.GetImageActionHtml(this.GetReferencedControlName("SelectColumns"), "SELDAZOActionGridImage", editImage.Guid.ToString(), this.GetReferencedMethodName("SelectColumns"));
        }
    }
}
