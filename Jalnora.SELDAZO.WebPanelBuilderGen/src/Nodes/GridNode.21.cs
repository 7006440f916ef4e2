/*
 * Models a grid element in a web panel designer. The class attributes declare the events,
 * procedures, controls and variables generated for each grid, and each name is built from the
 * node's InternalName. The methods decide which grid features get generated and what the designer
 * shows, such as runtime column selection, grid configuration, freeze column titles, horizontal
 * scroll, export and selection summaries. Most answers come from the child GridColumnsNode, and
 * several methods fall back to an "off" value when that child is missing. Other methods control
 * property visibility and defaults in the designer's property bag.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Artech.Architecture.Common.Objects;

using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.InternalProperties;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Logging;
using Jalnora.SELDAZO.ObjectDesigner.Nodes.Properties.TypeConverter;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Common.Properties;
using Artech.Udm.Framework;
using Artech.Common.Helpers;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Every ControlName, MethodSignature and VarName below embeds {InternalName}, so two grids on
    // one panel get distinct generated names only when their internal names differ. OrderByUC and
    // ExtendedGridUC both resolve to the same control name, ExtendedGridUC_{InternalName}, so both
    // refer to one control.
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = new string[] { "InternalName" }, 
                    ManagesChildrenSet = true)]
    [MethodDef(Name = "SwitchToGridView",
        Type = MethodType_Enum.Event,
        Visibility = MethodVisibilityType_Enum.Private,
        MethodSignature = "'ToggleContentView_{InternalName}'",
        LineBreakAfter = true)]
    [ControlDef(Name = "SelectColumns",
         Type = ControlType_Enum.WebControl,
         Visibility = ControlVisibilityType_Enum.Public,
         ControlName = "SELDAZOSelectColumns{InternalName}",
         OwnerClass = false)]
    [MethodDef(Name = "OnLineActivateSubroutine",
      Type = MethodType_Enum.Procedure,
      Visibility = MethodVisibilityType_Enum.Protected,
      MethodSignature = "'U_OnLineActivate({InternalName})'",
      LineBreakAfter = true)]
    [MethodDef(Name = "OnLineActivateEvent",
     Type = MethodType_Enum.Event,
     Visibility = MethodVisibilityType_Enum.Public,
     MethodSignature = "{InternalName}.OnLineActivate",
     LineBreakAfter = true)]
    [ControlDef(Name = "ExtendedGridUC",
         Type = ControlType_Enum.WebControl,
         Visibility = ControlVisibilityType_Enum.Public,
         ControlName = "ExtendedGridUC_{InternalName}",
         OwnerClass = false)]
    [ControlDef(Name = "ExportToCsvControl",
         Type = ControlType_Enum.WebControl,
         Visibility = ControlVisibilityType_Enum.Public,
         ControlName = "ExportToCsv_{InternalName}",
         OwnerClass = false)]
    [ControlDef(Name = "ImportFromCsvCtl",
         Type = ControlType_Enum.WebControl,
         Visibility = ControlVisibilityType_Enum.Public,
         ControlName = "ImportFromCsvControl_{InternalName}",
         OwnerClass = false)]
    [ControlDef(Name = "OrderByUC",
        Type = ControlType_Enum.WebControl,
        Visibility = ControlVisibilityType_Enum.Public,
        ControlName = "ExtendedGridUC_{InternalName}",
        OwnerClass = false)]
    [ControlDef(Name = "ExportControl",
         Type = ControlType_Enum.WebControl,
         Visibility = ControlVisibilityType_Enum.Public,
         ControlName = "Export_{InternalName}",
         OwnerClass = false)]
    [MethodDef(Name = "ApplyGridConfiguration",
        Type = MethodType_Enum.Procedure,
        Visibility = MethodVisibilityType_Enum.Public,
        MethodSignature = "'E_ApplyGridConfiguration({InternalName})'",
        LineBreakAfter = true)]
    [MethodDef(Name = "ExportEvent",
        Type = MethodType_Enum.Event,
        Visibility = MethodVisibilityType_Enum.Public,
        MethodSignature = "'Export_{InternalName}'",
        LineBreakAfter = true)]
    [MethodDef(Name = "OrderByUCClick",
        Type = MethodType_Enum.Event,
        Visibility = MethodVisibilityType_Enum.Public,
        MethodSignature = "ExtendedGridUC_{InternalName}.OrderByChanged",
        LineBreakAfter = true)]
    [MethodDef(Name = "ImportFromCsv",
        Type = MethodType_Enum.Event,
        Visibility = MethodVisibilityType_Enum.Public,
        MethodSignature = "'ImportFromCsv_{InternalName}'",
        LineBreakAfter = true)]
    [MethodDef(Name = "ExportToCsvEvent",
        Type = MethodType_Enum.Event,
        Visibility = MethodVisibilityType_Enum.Public,
        MethodSignature = "'ExportToCsv_{InternalName}'",
        LineBreakAfter = true)]
    [MethodDef(Name = "ColumnOrderChanged",
        Type = MethodType_Enum.Event,
        Visibility = MethodVisibilityType_Enum.Public,
        MethodSignature = "ExtendedGridUC_{InternalName}.ColumnOrderChanged",
        LineBreakAfter = true)]
    [MethodDef(Name = "HideShowColumns",
        Type = MethodType_Enum.Procedure,
        Visibility = MethodVisibilityType_Enum.Public,
        MethodSignature = "'E_HideShowColumns({InternalName})'",
        LineBreakAfter = true)]
    [MethodDef(Name = "ApplyFreezeColumnTitles",
        Type = MethodType_Enum.Procedure,
        Visibility = MethodVisibilityType_Enum.Public,
        MethodSignature = "'E_ApplyFreezeColumnTitles({InternalName})'",
        LineBreakAfter = true)]
    [MethodDef(Name = "SelectColumns",
        Type = MethodType_Enum.Event,
        Visibility = MethodVisibilityType_Enum.Public,
        MethodSignature = "'E_SelectColumns({InternalName})'",
        LineBreakAfter = true)]
    [VariableDef(Name = "SelectedColumnOrder",
        VarName = "SelectedColumnOrder_{InternalName}",
        Visibility = VariableVisibilityType_Enum.UserDefined,
        UseInternalName = true)]
    [VariableDef(Name = "GridMetadataActionGroup",
        VarName = "GridMetadataActionGroup_{InternalName}",
        Visibility = VariableVisibilityType_Enum.UserDefined,
        UseInternalName = true)]
    [VariableDef(Name = "GridMetadataColumnGroup",
        VarName = "GridMetadataColumnGroup_{InternalName}",
        Visibility = VariableVisibilityType_Enum.UserDefined,
        UseInternalName = true)]
    [VariableDef(Name = "GridMetadataColumn",
        VarName = "GridMetadataColumn_{InternalName}",
        Visibility = VariableVisibilityType_Enum.UserDefined,
        UseInternalName = true)]
    [VariableDef(Name = "GridOrders",
        VarName = "GridOrders_{InternalName}",
        Visibility = VariableVisibilityType_Enum.UserDefined,
        UseInternalName = true)]
    [VariableDef(Name = "GridOrder",
        VarName = "GridOrder_{InternalName}",
        Visibility = VariableVisibilityType_Enum.UserDefined,
        UseInternalName = true)]
    [ControlDef(Name = "ColumnFilterSections",
        Type = ControlType_Enum.WebControl,
        Visibility = ControlVisibilityType_Enum.Public,
        ControlName = "ColumnFilterSections_{InternalName}",
        OwnerClass = false)]
    [ControlDef(Name = "FreezeColumnTitlesControlContainer",
        Type = ControlType_Enum.WebControl,
        Visibility = ControlVisibilityType_Enum.Public,
        ControlName = "FreezeColumnTitlesContainer_{InternalName}",
        OwnerClass = false)]
    [VariableDef(Name = "SelectedOrderBy",
        VarName = "SelectedOrderBy_{InternalName}",
        Visibility = VariableVisibilityType_Enum.UserDefined,
        UseInternalName = true)]
    [VariableDef(Name = "GridMetadata",
        VarName = "GridMetadata_{InternalName}",
        Visibility = VariableVisibilityType_Enum.UserDefined,
        UseInternalName = true)]
    [VariableDef(Name = "FreezeColumnTitles",
        VarName = "FreezeColumnTitles_{InternalName}",
        Visibility = VariableVisibilityType_Enum.UserDefined,
        UseInternalName = true)]
    [VariableDef(Name = "ExcelFileName",
        VarName = "ExcelFileName_{InternalName}",
        Visibility = VariableVisibilityType_Enum.UserDefined,
        UseInternalName = true)]
    [VariableDef(Name = "ErrorMesasge",
        VarName = "ExcelErr_{InternalName}",
        Visibility = VariableVisibilityType_Enum.UserDefined,
        UseInternalName = true)]
    public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator 
    {
        // Builds a new ImportFromCsvInfo on every read by copying the three generated object
        // names. Changing the returned object does not change this node.
        public ImportFromCsvInfo ImportFromCsvInfo
        {
            get
            {
                ImportFromCsvInfo info = new ImportFromCsvInfo();
                info.GeneratedObjectName = ImportFromCsvGeneratedObjectName;
                info.GeneratedPreviewObjectName = ImportFromCsvPreviewGeneratedObjectName;
                info.GeneratedPreviewPanelObjectName = ImportFromCsvPreviewPanelGeneratedObjectName;
                return info;
            }
        }

        // The && short-circuits, so ShouldGenerateRuntimeColumnSelection runs only when the column
        // node allows runtime selection. Its out lists of attribute, variable and SDT variable
        // nodes are discarded, because only the yes/no answer is needed here.
        public bool ShouldGenerateAllowRuntimeColumnSelection()
        {
            IEnumerable<AttributeNode> attributesnodes;
            IEnumerable<VariableNode> variablenodes;
            IEnumerable<SDTVariableNode> sdtvariablenodes;
            return GetAllowRuntimeColumnSelectionValue() && this.ShouldGenerateRuntimeColumnSelection(out attributesnodes, out variablenodes, out sdtvariablenodes); 
        }

        // Returns false in two cases: grid settings are off and the web form has no source
        // generator (NONE), or the grid has no GridColumnsNode. In every other case the answer is
        // the column node's own runtime column selection setting.
        public bool GetAllowRuntimeColumnSelectionValue()
        {
            if (!GenerateGridSettings && this.GetSourceWebFormTypeValue(this.GetWebForm() as WebFormNode) == WebFormGenerators_Enum.NONE)
                return false;

            if (GetChildByType<GridColumnsNode>() == null)
                return false;

            var e = this.GetChildByType<GridColumnsNode>();
            return (e as WebFormNodeBase).GetRuntimeColumnSelectionValue();
        }

        // Returns Yes only if a GridColumnsNode exists and at least one descendant column has
        // FreezeColumnTitles set to Yes. In that case the final value comes from the column node's
        // own effective value. A grid with no columns node, or with no such column, gets No.
        public override FreezeColumnTitlesEnum GetEffectiveFreezeColumnTitles()
        {
            if ((GetChildByType<GridColumnsNode>() != null) &&
                (GetChildByType<GridColumnsNode>().DescendantColumnExists(PropertyDefinitions.FreezeColumnTitlesValue.Yes))) {

                return GetChildByType<GridColumnsNode>().GetEffectiveFreezeColumnTitles();
            }
            else {
                return FreezeColumnTitlesValue.No;
            }
        }

        // A grid without a GridColumnsNode never scrolls horizontally. Otherwise the column node
        // decides.
        protected override HorizontalScrollEnum GetEffectiveHorizontalScroll()
        {

            return GetChildByType<GridColumnsNode>() == null ? HorizontalScrollValue.No : GetChildByType<GridColumnsNode>().GetEffectiveHorizontalScroll();
        }

        // Grid configuration is generated if any of three tests holds, checked in order with
        // short-circuiting. The tests are: runtime column selection is generated, an ordered-by
        // list is generated, or the effective runtime column reorder value is anything other than
        // Yes.
        public bool ShouldGenerateGridConfiguration()
        {
            return this.ShouldGenerateAllowRuntimeColumnSelection() ||
                this.ShouldGenerateOrderedByList() ||
                (GetAllowRuntimeColumnOrderCustomizationEffectiveValue() != PropertyDefinitions.RuntimeColumnReorderValue.Yes);
        }

        #region Freeze Column Titles
        // Gives the same result as comparing GetEffectiveFreezeColumnTitles with Yes, so it
        // follows the column node's settings.
        public override bool IncludeFreezeColumnTitlesUI => this.GetEffectiveFreezeColumnTitles() == FreezeColumnTitlesValue.Yes;

        #endregion
        #region Conditional row classes
        // Is null when the grid has no GridColumnsNode child, because of the ?. operator.
        public ConditionalThemeClasses ConditionalRowClasses
        {
            get
            {
                return GetChildByType<GridColumnsNode>()?.ConditionalRowClasses;
            }
        }        
        #endregion


        // Property names are compared with string.Equals(string, string), which is ordinal and
        // case-sensitive. GenerateOnLineActivateEvent is shown only while AllowSelection is true
        // in the same bag. CustomRender is shown only when the web form has a source generator.
        // Export uses the parameterless IsExportSupported, while the three export detail
        // properties use the overload that takes ExportGenerators.
        public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (string.Equals(propertyName, "Export"))
                return this.IsExportSupported();
            else if (string.Equals(propertyName, "GenerateOnLineActivateEvent"))
                return propertyBag.GetPropertyValue<bool>("AllowSelection");
            else if (string.Equals(propertyName, "CustomRender"))
                return this.GetSourceWebFormTypeValue(this.GetWebForm() as WebFormNode) != WebFormGenerators_Enum.NONE;
            else if (string.Equals(propertyName, "GeneratedExportObjectName") ||
               string.Equals(propertyName, "ExportLayout") ||
               string.Equals(propertyName, "ExportCondition"))
                return this.IsExportSupported(ExportGenerators);

            // Any property not matched above keeps the base class's visibility rule.
            return base.IsVisibleProperty(propertyName, propertyBag);
        }

        // Returning true tells the caller this node supplied the default. Only ExportLayout and
        // GeneratedExportObjectName are handled here, and every other name goes to the base class.
        public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (String.Equals(propertyName, "ExportLayout"))
            {
                value = null;
                // The default is a KBObjectReference wrapping the currently chosen layout object,
                // or null when no layout is chosen.
                if ((propertyName == "ExportLayout") &&
                    (properties.GetPropertyValue<KBObject>("ExportLayout") != null))
                {
                    value = new KBObjectReference(properties.GetPropertyValue<KBObject>("ExportLayout"));
                }
                return true;
            }
            else if (String.Equals(propertyName, "GeneratedExportObjectName"))
            {
                var baseName = this.GridExportNameTemplate();
                // The layout object's name is treated as a template. For example, a layout named
                // "<ObjectName>Export" with a base name of "CustomersGrid" gives
                // "CustomersGridExport". With no layout chosen, the ?. makes the value null, and
                // true is still returned.
                value = properties.GetPropertyValue<KBObject>("ExportLayout")?.Name.Replace("<ObjectName>", baseName);
                return true;
            }
            return base.GetDefaultValue(propertyName, properties, out value);
        }

        // Builds a summary node named after the grid, for example "Grid1_SelectionSummary", and
        // renders it in grid mode. Each IGridItem directly under the GridColumnsNode becomes one
        // summary field, copying its Left, Top and Text in enumeration order. This method requires
        // a GridColumnsNode child, since it is used without a null check.
        internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
        {
            SelectionSummaryNode summaryNode = new SelectionSummaryNode(this, PartAsFormDesignerPart());

            summaryNode.Name = this.Name + "_SelectionSummary";

            summaryNode.SummaryRenderMode = Nodes.SelectionSummaryNode.GridSummaryRender_Enum.Grid;

            SelectionSummaryFieldNode summaryFieldNode;
            foreach (IGridItem attNode in this.GetChildByType<GridColumnsNode>().OfType<IGridItem>())
            {
                summaryFieldNode = new SelectionSummaryFieldNode(summaryNode, PartAsFormDesignerPart());
                summaryFieldNode.Left = attNode.Left;
                summaryFieldNode.Top = attNode.Top;
                summaryFieldNode.Text = attNode.Text;

                summaryNode.Items.Add(summaryFieldNode);
            }
            return summaryNode;
        }

        // Nested grids never need a grid key. Other grids need one when the relative XPath
        // .//Action finds at least one action anywhere under the columns whose Confirm attribute
        // is "Conditional", or when new row selection is generated.
        internal override bool NeedGenerateGridKey
        {
            get
            {
                if (this.IsNestedGrid)
                    return false;
                // Any() stops at the first matching action. ShouldGenerateNewRowSelection is
                // evaluated only when no such action exists.
                return GetChildByType<GridColumnsNode>().SelectElements<ActionNode>(".//Action[@Confirm = \"Conditional\"]").Any() ||
                     ShouldGenerateNewRowSelection();
            }
        }

        // A check-all control is generated only when three things hold: the grid has multirow
        // actions or for-all actions, paging is one page at a time, and BAV is not enabled. The
        // non-short-circuit | is harmless here, because both flags are already computed by
        // HasMultirrow.
        public override bool ShouldGenerateNewCheckAll()
        {
            bool hasMultirrow;
            bool hasmultirrowActions;
            bool hasForAllActions;

            this.HasMultirrow(out hasMultirrow, out hasmultirrowActions, out hasForAllActions);

            return (hasmultirrowActions | hasForAllActions) && ((this.GetPagingMode() == PagingMode.OnePageAtATime)
                && !this.IsBAVEnabled());
        }

        // When BusinessAnalysisView is not supported for this grid, that type is filtered out of
        // the child types the base class allows, so the designer cannot add one. All other child
        // types are unchanged.
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            if (BusinessAnalysisViewNode.IsSupported(this))
                return base.GetSupportChildsTypes();
            else
                return base.GetSupportChildsTypes().Where(c => c != typeof(BusinessAnalysisViewNode));
        }

        #region Runtime column selection
        // Returns an empty string unless runtime column selection is generated. Otherwise it
        // returns the SelectColumns tag followed by an img element. The image name is wrapped on
        // both sides by EncodeChar (format slot {2}), and the SelectColumns method call is placed
        // inside the element (slot {3}).
        protected override string getRuntimeColumnSelectionWebForm(WebFormPart webFormPart)
        {
            if (!this.ShouldGenerateAllowRuntimeColumnSelection())
                return string.Empty;

            // The pattern image lookup result is cast directly to Image, so this code expects the
            // knowledge base to hold an image under this key.
            var i = (Image)PatternsBL.GetImagePatternByKB(this, "SELDAZOSelectColumn");

            return string.Format("{0}<img src={2}{1}{2} {3}/>", this.GetTag("SelectColumns"), i.Name.ToString(), this.EncodeChar(), this.GetMethodsCall("SelectColumns"));
        }
        #endregion
    }
}
