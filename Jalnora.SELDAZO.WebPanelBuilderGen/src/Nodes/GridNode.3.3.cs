/*
 * Defines the Grid node of the web panel builder. The class attributes declare the variables,
 * controls and events the grid needs, and the node's settings are kept in its property bag. Most
 * column-level decisions (runtime column selection, frozen titles, horizontal scroll, row classes)
 * go to the GridColumnsNode child, and fall back to false or Disabled when that child is missing.
 * The rest of the class answers designer questions about which properties are visible and what
 * their defaults are. It also builds a selection summary and the HTML for the column-selection
 * image.
 */
#region Imports

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Jalnora.Architecture.Common.Attributes;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.UI.Framework.Helpers.RedirectorSource;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Framework.Extensions;
using Jalnora.Common.Framework.Helpers;
using Jalnora.Common.Framework.Services;
using Jalnora.Common.Framework.Widgets;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Errors;
using Jalnora.Common.Helpers.Languages.DotNet;
using Jalnora.Common.Helpers.Types;
using Jalnora.Core.UI.Helpers;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CodeProperties;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Objects.Procedure;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.Layout;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Common.Properties;
using Jalnora.Common.Helpers.Resources;
using Jalnora.Common.Helpers.Debug;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Painter;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanel.WebControls.Objects.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;

#endregion

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each VariableDef, ControlDef and MethodDef name is a template on {InternalName}, so two
    // grids on one form get distinct names; a grid named Orders gets variable GridOrder_Orders and
    // event 'Export_Orders'. OrderByUC and ExtendedGridUC resolve to the same
    // ExtendedGridUC_{InternalName} control.
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof (LanviRa.Resources.Icons),
        CaptionProperties = "InternalName", InternalNameVisible = true, InternalNameDescription = "Name",
        ManagesChildrenSet = true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.InternalProtected, "ExcelErr_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.InternalProtected, "ExcelFileName_{InternalName}", true)]
    [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.InternalProtected,
        "FreezeColumnTitles_{InternalName}", true)]
    [VariableDef("GridMetadata", VariableVisibilityType_Enum.InternalProtected, "GridMetadata_{InternalName}", true)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.InternalProtected, "SelectedOrderBy_{InternalName}", true)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.Local, ControlVisibilityType_Enum.InternalProtected, "ColumnFilterSections_{InternalName}")]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.InternalProtected, "GridOrder_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.InternalProtected, "GridOrders_{InternalName}", true)]
    [VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.InternalProtected, "GridMetadataColumn_{InternalName}", true)]
    [VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.InternalProtected, "GridMetadataColumnGroup_{InternalName}", true)]
    [VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.InternalProtected, "GridMetadataActionGroup_{InternalName}", true)]
    [VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.InternalProtected, "SelectedColumnOrder_{InternalName}",
        true)]
    [ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Local, ControlVisibilityType_Enum.InternalProtected,
        "FreezeColumnTitlesContainer_{InternalName}")]
    [MethodDef("ExportToCsvEvent", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.InternalProtected,
        "'ExportToCsv_{InternalName}'", true)]
    [MethodDef("ExportEvent", MethodType_Enum.EventHandler,
        MethodVisibilityType_Enum.InternalProtected, "'Export_{InternalName}'", true)]
    [MethodDef("ApplyGridConfiguration", MethodType_Enum.PrivateMethod,
        MethodVisibilityType_Enum.InternalProtected, "'E_ApplyGridConfiguration({InternalName})'", true)]
    [MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.PrivateMethod,
        MethodVisibilityType_Enum.InternalProtected, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.EventHandler,
        MethodVisibilityType_Enum.InternalProtected, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
    [MethodDef("ImportFromCsv", MethodType_Enum.EventHandler,
        MethodVisibilityType_Enum.InternalProtected, "'ImportFromCsv_{InternalName}'", true)]
    [MethodDef("ColumnOrderChanged", MethodType_Enum.EventHandler,
        MethodVisibilityType_Enum.InternalProtected, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
    [MethodDef("OnLineActivateEvent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.EventHandler, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.InternalProtected, "{InternalName}.OnLineActivate")]
    [MethodDef("OnLineActivateSubroutine", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.PrivateMethod, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'")]
    [MethodDef("HideShowColumns", MethodType_Enum.PrivateMethod,
        MethodVisibilityType_Enum.InternalProtected, "'E_HideShowColumns({InternalName})'", true)]
    [MethodDef("SelectColumns", MethodType_Enum.EventHandler,
        MethodVisibilityType_Enum.InternalProtected, "'E_SelectColumns({InternalName})'", true)]
    [MethodDef("SwitchToGridView", MethodType_Enum.EventHandler,
        MethodVisibilityType_Enum.Protected, "'ToggleContentView_{InternalName}'", true)]
    [ControlDef("SelectColumns", ControlType_Enum.Local, ControlVisibilityType_Enum.InternalProtected,
        "SELDAZOSelectColumns{InternalName}")]
    [ControlDef("ImportFromCsvCtl", ControlType_Enum.Local, ControlVisibilityType_Enum.InternalProtected,
        "ImportFromCsvControl_{InternalName}")]
    [ControlDef("ExportToCsvControl", ControlType_Enum.Local, ControlVisibilityType_Enum.InternalProtected,
        "ExportToCsv_{InternalName}")]
    [ControlDef("ExportControl", ControlType_Enum.Local, ControlVisibilityType_Enum.InternalProtected,
        "Export_{InternalName}")]
    [ControlDef("ExtendedGridUC", ControlType_Enum.Local, ControlVisibilityType_Enum.InternalProtected,
        "ExtendedGridUC_{InternalName}")]
    [ControlDef("OrderByUC", ControlType_Enum.Local, ControlVisibilityType_Enum.InternalProtected,
        "ExtendedGridUC_{InternalName}")]
    public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
    {
        /// <summary>
        /// Has no backing field; the value is read from and written to the node's Properties bag
        /// through the property definition.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(PropertyDefinitions.ImportErrorManagementPolicyProperty))]
        public ImportErrorManagementPolicyOptions ImportErrorManagementPolicy
        {
            get { return PropertyDefinitions.ImportErrorManagementPolicyProperty.Property.GetValue(Properties); }
            set { PropertyDefinitions.ImportErrorManagementPolicyProperty.Property.SetValue(Properties, value); }
        }

        [NodePropertyDefinition(Definition = typeof(PropertyDefinitions.ImportFromCsvLayoutObjectProperty))]
        public KBObjectReference ImportFromCsvLayoutObject
        {
            get { return PropertyDefinitions.ImportFromCsvLayoutObjectProperty.Property.GetValue(Properties); }
            set { PropertyDefinitions.ImportFromCsvLayoutObjectProperty.Property.SetValue(Properties, value); }
        }

        /// <summary>
        /// Collects the three generated object names on every read and caches nothing, so it always
        /// matches the current name properties.
        /// </summary>
        public ImportFromCsvInfo ImportFromCsvInfo
        {
            get
            {
                ImportFromCsvInfo info = default(ImportFromCsvInfo);
                info.GeneratedObjectName = ImportFromCsvGeneratedObjectName;
                info.GeneratedPreviewObjectName = ImportFromCsvPreviewGeneratedObjectName;
                info.GeneratedPreviewPanelObjectName = ImportFromCsvPreviewPanelGeneratedObjectName;
                return info;
            }
        }

        /// <summary>
        /// Hides the base member with new, so calls through a base-typed reference do not reach
        /// this version. Because of &amp;&amp;, the column scan runs only when the allow value is
        /// true, and the nested column lists it returns are discarded.
        /// </summary>
        public new bool ShouldGenerateAllowRuntimeColumnSelection()
        {
            IEnumerable<AttributeNode> nestedAttributeColumns;
            IEnumerable<VariableNode> nestedVariableColumns;
            IEnumerable<SDTVariableNode> nestedSdtVariableColumns;

            return GetAllowRuntimeColumnSelectionValue() && ShouldGenerateRuntimeColumnSelection(out nestedAttributeColumns, out nestedVariableColumns, out nestedSdtVariableColumns);
        }

        /// <summary>
        /// GenerateGridSettings is checked first, so the host's generator type is read only when
        /// grid settings are off. Tabs forms without grid settings never allow runtime column
        /// selection.
        /// </summary>
        public new bool GetAllowRuntimeColumnSelectionValue()
        {
            if (!GenerateGridSettings && (GetHost() as WebFormNode).GeneratorType == WebFormGenerators_Enum.Tabs)
                return false;

            // With no GridColumnsNode child there are no columns to select, so the answer is
            // false; otherwise the child decides whether full column selection applies.
            if (GetChildByType<GridColumnsNode>() == null)
                return false;
            else
                return GetChildByType<GridColumnsNode>().HasFullColumnSelection();
        }
        
        /// <summary>
        /// Gives Disabled when there is no columns child or no column asks for a frozen title; only
        /// then does the child's own effective value count.
        /// </summary>
        public override FreezeColumnTitlesEnum GetEffectiveFreezeColumnTitles()
        {
            return this.GetChildByType<GridColumnsNode>() == null || !this.GetChildByType<GridColumnsNode>().HasFreezeColumnTitle() ? FreezeColumnTitlesEnum.Disabled : this.GetChildByType<GridColumnsNode>().GetEffectiveFreezeColumnTitles();
        }

        protected override HorizontalScrollEnum GetEffectiveHorizontalScroll()
        {
            // A grid with no columns child never scrolls horizontally.
            return GetChildByType<GridColumnsNode>() == null ? HorizontalScrollEnum.Disabled : GetChildByType<GridColumnsNode>().GetEffectiveHorizontalScroll();
        }

        /// <summary>
        /// Grid configuration is generated if any one of three features is on: runtime column
        /// selection, new row selection, or column reordering that is not Disabled. The || stops at
        /// the first feature found.
        /// </summary>
        new public bool ShouldGenerateGridConfiguration()
        {
            return ShouldGenerateAllowRuntimeColumnSelection() || ((IGrid)(this)).ShouldGenerateNewRowSelection()
                   || GetAllowRuntimeColumnOrderCustomizationEffectiveValue() != RuntimeColumnReorderValue.Disabled;
        }

        /// <summary>
        /// The frozen-title UI is included only when the effective value is exactly Enabled; every
        /// other value leaves it out.
        /// </summary>
        public override bool IncludeFreezeColumnTitlesUI
        {
            get { return GetEffectiveFreezeColumnTitles() == FreezeColumnTitlesEnum.Enabled; }
        }

        public ConditionalThemeClasses ConditionalRowClasses
        {
            // Gives null rather than throwing when the grid has no columns child.
            get { return GetChildByType<GridColumnsNode>()?.ConditionalRowClasses; }
        }

        /// <summary>
        /// Rules are matched by property name, and any name not listed falls through to the base
        /// class. GenerateOnLineActivateEvent follows AllowSelection in the same bag, so it shows
        /// only when selection is allowed. CustomRender is hidden on Tabs forms. Export depends on
        /// IsExportSupported, and the three export detail properties show only when the Excel
        /// export generator is selected.
        /// </summary>
        public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "GenerateOnLineActivateEvent")
                return propertyBag.GetPropertyValue<bool>("AllowSelection");

            if (propertyName == "CustomRender")
                return (GetHost() as WebFormNode).GeneratorType != WebFormGenerators_Enum.Tabs;

            if (propertyName == "Export")
                return IsExportSupported();

            if (propertyName == "GeneratedExportObjectName" || propertyName == "ExportLayout" || propertyName == "ExportCondition")
                return ExportGenerators.GetGenerator(ReportTypes.Excel).IsSelected;

            return base.IsVisibleProperty(propertyName, propertyBag);
        }

        /// <summary>
        /// value is set to null first so the out parameter is assigned on every path.
        /// </summary>
        public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;

            if (propertyName == "ExportLayout")
            {
                // Returns true even when the settings hold no export layout, so the default is
                // then null and the base class is never asked.
                KBObject exportLayout = SettingsHelper.GetSettings(properties).ExportLayout;
                if (exportLayout != null)
                    value = new KBObjectReference(exportLayout);
                return true;
            }

            if (propertyName == "GeneratedExportObjectName")
            {
                // The KB object name and the grid's internal name are joined and put in place of
                // <ObjectName> in the settings template; object Customers with grid Grid1 and
                // template Export<ObjectName> gives ExportCustomersGrid1.
                string objectName = GetKBObject().Name + InternalName;
                value = SettingsHelper.GetSettings(properties).ExportObjectName.Replace("<ObjectName>", objectName);
                return true;
            }

            return base.GetDefaultValue(propertyName, properties, out value);
        }

        /// <summary>
        /// Expects a GridColumnsNode child. The summary is named InternalName_SelectionSummary and
        /// added to the form layout right away, before its render mode and fields are set.
        /// </summary>
        internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
        {
            SelectionSummaryNode result = new SelectionSummaryNode(this, GetWebFormPart());
            result.Name = InternalName + "_SelectionSummary";
            GetWebFormPart().Layout.Items.Add(result);

            result.GridSummaryRender = SelectionSummaryNode.GridSummaryRender_Enum.Grid;

            // Adds one summary field per column that implements IGridItem, named after that
            // column; other column items are skipped.
            foreach (IGridItem column in this.GetChildByType<GridColumnsNode>().Items.OfType<IGridItem>())
            {
                SelectionSummaryFieldNode field = new SelectionSummaryFieldNode(result, GetWebFormPart());
                field.Name = column.Name;
                result.Items.Add(field);
            }

            return result;
        }

        internal override bool NeedGenerateGridKey
        {
            get
            {
                // Nested grids never generate a grid key.
                if (IsNestedGrid)
                    return false;

                // The XPath looks for any Action under the columns with Confirm="Conditional"; the
                // ?. with == true counts a missing columns child as false. New row selection also
                // needs the key.
                return GetChildByType<GridColumnsNode>()?.SelectElements<ActionNode>(".//Action[@Confirm = \"Conditional\"]").Any() == true || (((IGrid)(this)).ShouldGenerateNewRowSelection());
            }
        }

        public override bool ShouldGenerateNewCheckAll()
        {
            // Grids hosted on a form built from a business component never get the new check-all
            // control.
            if (this.GetHost() is WebFormNode &&
                ((WebFormNode) this.GetHost()).FromBC)
                return false;

            bool hasEditable, hasCheckBox, hasRadioButton;
            // Only the checkbox and radio-button flags matter here; hasEditable is filled but not
            // used in the decision.
            HasMultirrow(out hasEditable, out hasCheckBox, out hasRadioButton);

            if (hasCheckBox || hasRadioButton)
            {
                // Check-all is offered only when whole pages are loaded one at a time.
                return this.GetPagingMode() == PagingMode.OnePageAtATime;
            }
            return false;
        }

        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            // Removes BusinessAnalysisViewNode from the allowed child types when this grid cannot
            // support it; the other base types are left as they are.
            if (!BusinessAnalysisViewNode.IsSupported(this))
                return base.GetSupportChildsTypes().Where(childType => childType != typeof(BusinessAnalysisViewNode));

            return base.GetSupportChildsTypes();
        }

        protected override string getRuntimeColumnSelectionWebForm(WebFormPart webFormPart)
        {
            // With runtime column selection off, no HTML is produced, so the form carries no
            // select-columns image.
            if (!ShouldGenerateAllowRuntimeColumnSelection())
                return string.Empty;

            // The image is looked up in the model of this node's own web form part, not the part
            // passed in. Its GUID, the SelectColumns control name, the CSS class and the
            // SelectColumns event name go into the image HTML, so clicking the image raises that
            // event.
            Jalnora.Genexus.Common.Objects.Image selectColumnImage = Jalnora.Genexus.Common.Objects.Image.Get(GetWebFormPart().Model, "SELDAZOSelectColumn");
            return WebFormHelper.GetImageHtml(GetControlName("SelectColumns"), "SELDAZOActionGridImage", selectColumnImage.Guid.ToString(), GetMethodName("SelectColumns"));
        }
    }
}
