/*
 * Defines the designer node for a web panel grid. Its attributes declare the variables, controls,
 * events and subroutines that a grid adds to generated code, each named by a pattern that contains
 * the {InternalName} placeholder. The spreadsheet-export settings are kept in the node's property
 * bag, and IsVisibleProperty and GetDefaultValue decide when they are shown and what they default
 * to. Most decisions about runtime column selection, frozen titles and horizontal scroll read the
 * GridColumnsNode child. When that child is absent, those decisions fall back to false, Disabled
 * or No. ShouldGenerateAllowRuntimeColumnSelection gates both the configuration block and the
 * select-columns web form fragment.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Artech.Common;
using Artech.Common.Collections;
using Artech.Common.Classes;
using Artech.Common.Diagnostics;
using Artech.Common.Exceptions;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Events;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Action;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers.Types;
using Artech.Common.Helpers.TypesConstruction;
using Artech.Common.Helpers.UI;
using Artech.Common.Helpers.UserObject;
using Artech.Common.Messages;
using Artech.Common.Services;
using Artech.Common.Properties;
using Artech.Common.Objects;
using Artech.Common.Options;
using Artech.Common.UI;
using Artech.Core.UI;
using Artech.Core.UI.Gui;
using Artech.Core.Utils;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Categories;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Diagnostics;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Properties;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Services;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.RbClass.Forms;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UI;
using Jalnora.SELDAZO.ObjectDesigner.Validations;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.INodes;
using Jalnora.SELDAZO.Common.INodes.Utils;
using Jalnora.SELDAZO.Common.DesignerNodeServices;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using System.ComponentModel;
using System.Drawing;
using Jalnora.SELDAZO.Common.Types.UI;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.DesignSurface;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each generated name embeds the grid's internal name, so two grids on one panel get distinct
    // names. With InternalName "Orders", for example, GridOrder_Orders and 'Export_Orders' are
    // produced.
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Subroutine, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Subroutine, "GridOrder_{InternalName}", true)]
    [VariableDef("GridTotals", VariableVisibilityType_Enum.Subroutine, "GridTotals_{InternalName}", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Subroutine, "ExcelErr_{InternalName}", true)]
    [VariableDef("GridTotal", VariableVisibilityType_Enum.Subroutine, "GridTotal_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Subroutine, "GridOrders_{InternalName}", true)]
    [ControlDef("OverflowMenuUC", ControlType_Enum.Module, ControlVisibilityType_Enum.Subroutine, "OverflowMenuUC_{InternalName}", false)]
    [ControlDef("GridFiltersUC", ControlType_Enum.Module, ControlVisibilityType_Enum.Subroutine, "GridFiltersUC_{InternalName}", false)]
    [ControlDef("ExportControl", ControlType_Enum.Module, ControlVisibilityType_Enum.Subroutine, "Export_{InternalName}", false)]
    [ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Module, ControlVisibilityType_Enum.Subroutine, "FreezeColumnTitlesContainer_{InternalName}", false)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.Module, ControlVisibilityType_Enum.Subroutine, "ColumnFilterSections_{InternalName}", false)]
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Subroutine, "GridColumn_{InternalName}", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Subroutine, "GridColumns_{InternalName}", true)]
    [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Subroutine, "FreezeColumnTitles_{InternalName}", true)]
    [ControlDef("GridTotalsUC", ControlType_Enum.Module, ControlVisibilityType_Enum.Subroutine, "GridTotalsUC_{InternalName}", false)]
    [ControlDef("SelectColumns", ControlType_Enum.Module, ControlVisibilityType_Enum.Subroutine, "K2BSelectColumns{InternalName}", false)]
    [ControlDef("OrderByUC", ControlType_Enum.Module, ControlVisibilityType_Enum.Subroutine, "OrderByUC_{InternalName}", false)]
    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Subroutine, "'E_HideShowColumns({InternalName})'", true)]
    [MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Both, "'ToggleContentView_{InternalName}'", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Subroutine, "'E_SelectColumns({InternalName})'", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Subroutine, "OrderByUC_{InternalName}.OrderByChanged", true)]
    [MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Subroutine, "'Export_{InternalName}'", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Subroutine, "{InternalName}.OnLineActivate", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.Subroutine, "ExcelFileName_{InternalName}", true)]
    [MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Subroutine, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
    [MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Subroutine, "'E_ApplyGridConfiguration({InternalName})'", true)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.None, "'U_OnLineActivate({InternalName})'", true)]
    public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IGenerateObject
    {
        /// <summary>
        /// Know if the grid has export to spreadsheet enabled. Can be overridden by Design Settings
        /// </summary>
        [NodePropertyDefinition]
        [Description("Export (Spreadsheet)")]
        [DescriptionHelper(typeof(Messages), "ExportCaptionHelper")]
        [System.ComponentModel.DefaultValue(false)]
        [Category("Modes")]
        [BaseDesignerNodeVisibleResolver("")]
        public bool Export
        {
            // The value is read from the property bag under the key "Export", and its declared
            // default is false. IsVisibleProperty hides this property whenever IsExportSupported
            // returns false.
            get { return GetPropertyValue<bool>("Export"); }
            set
            {
                // The key string must match the one used by the getter and the one checked in
                // IsVisibleProperty, or the value and its visibility come apart.
                SetPropertyValue("Export", value);
            }
        }

        /// <summary>
        /// Exporting procedure generated by the grid
        /// </summary>
        [BaseDesignerNodeVisibleResolver("Export")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [NodePropertyDefinition]
        [Category("Modes")]
        public string GeneratedExportObjectName
        {
            // When no value is stored, GetDefaultValue builds the name from the knowledge base
            // prefix, the letter "G", the part's friendly name and the internal name.
            get { return GetPropertyValue<string>("GeneratedExportObjectName"); }
            set
            {
                SetPropertyValue("GeneratedExportObjectName", value);
            }
        }

        /// <summary>
        /// Determines under which condition the current grid will export its recordset to spreadsheet
        /// </summary>
        [NodePropertyDefinition]
        [Category("Modes")]
        [BaseDesignerNodeVisibleResolver("Export")]
        public string ExportCondition
        {
            // IsVisibleProperty shows this only when ShouldGenerateExport returns true, which is
            // the same rule used for the export object name and the export layout.
            get { return GetPropertyValue<string>("ExportCondition"); }
            set
            {
                SetPropertyValue("ExportCondition", value);
            }
        }

        /// <summary>
        /// Trasnsaction layout used for export activity
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [KBObjectReferenceSettings(typeof(Procedure))]
        [BaseDesignerNodeVisibleResolver("Export")]
        [Category("Modes")]
        public KBObjectReference ExportLayout
        {
            // The default is a reference to the UEXPORT transaction layout when that object
            // exists, and null otherwise.
            get { return GetPropertyValue<KBObjectReference>("ExportLayout"); }
            set
            {
                SetPropertyValue("ExportLayout", value);
            }
        }

        /// <summary>
        /// Indicates if the grid is also having the property allowRuntimeColumnSelection set.
        /// It depends on the setting Generate grid setting not allowRuntimeColumnSelection.
        /// </summary>
        /// <returns></returns>
        public bool ShouldGenerateAllowRuntimeColumnSelection()
        {
            // ShouldGenerateRuntimeColumnSelection requires these out parameters. Their values are
            // not used here.
            IEnumerable<AttributeNode> attributes; //Ignore this
            IEnumerable<VariableNode> variables;
            IEnumerable<SDTVariableNode> sdts;
            // Because && short-circuits, the column check runs only when
            // GetAllowRuntimeColumnSelectionValue returns true.
            return GetAllowRuntimeColumnSelectionValue() && this.ShouldGenerateRuntimeColumnSelection(out attributes, out variables, out sdts);
        }

        /// <summary>
        /// The grid will set the property allowRuntimeColumnSelection if the grid has column to allow it.
        /// </summary>
        /// <returns></returns>
        public bool GetAllowRuntimeColumnSelectionValue()
        {
            // With GenerateGridSettings off, a web form whose generator type equals the enum's
            // default value disallows column selection no matter what the columns say. In every
            // other case the columns child decides.
            if (!this.GenerateGridSettings)
            {
                // The cast requires Part to be a WebFormPart; any other part type throws
                // InvalidCastException.
                WebFormPart webFormPart = (WebFormPart)Part;
                WebFormNode webFormNode = webFormPart.BaseNode as WebFormNode;
                // If the base node is not a WebFormNode, the generator check is skipped and the
                // columns child still decides.
                if (webFormNode != null && (webFormNode.GeneratorType == default(WebFormGenerators_Enum)))
                {
                    return false;
                }
            }
            GridColumnsNode gridCoumns = GetChildByType<GridColumnsNode>();
            // A grid with no columns child never allows runtime column selection.
            if (gridCoumns == null)
            {
                return false;
            }
            return gridCoumns.AllowRuntimeColumnSelection;
        }

        /// <summary>
        /// Frozen titles come only from the columns child's nullable setting. A missing child or an
        /// unset value both yield Disabled, which also turns off IncludeFreezeColumnTitlesUI.
        /// </summary>
        public override FreezeColumnTitlesEnum GetEffectiveFreezeColumnTitles()
        {
            if (GetChildByType<GridColumnsNode>() != null && GetChildByType<GridColumnsNode>().FreezeColumnTitles.HasValue)
            {
                return GetChildByType<GridColumnsNode>().FreezeColumnTitles.Value;
            }
            return FreezeColumnTitlesEnum.Disabled;

        }
        /// <summary>
        /// Without a columns child there is nothing to scroll, so the result is No.
        /// </summary>
        protected override HorizontalScrollEnum GetEffectiveHorizontalScroll()
        {
            if (GetChildByType<GridColumnsNode>() == null)
            {
                return HorizontalScrollEnum.No;
            }
            return GetChildByType<GridColumnsNode>().HorizontalScroll;
        }

        /// <summary>
        /// Returns true if the grid has a configuration block
        /// </summary>
        /// <returns></returns>
        public bool ShouldGenerateGridConfiguration()
        {
            // The horizontal-scroll check is evaluated only when column selection is not
            // generated. Either condition alone is enough to emit the block.
            return ShouldGenerateAllowRuntimeColumnSelection() || this.ShouldGenerateHorizontalScroll();
        }

        public override bool IncludeFreezeColumnTitlesUI
        {
            // The freeze UI is included only for the Enabled value; Disabled and any other value
            // leave it out.
            get { return this.GetEffectiveFreezeColumnTitles() == FreezeColumnTitlesEnum.Enabled; }
        }

        public ConditionalThemeClasses ConditionalRowClasses
        {
            get
            {
                // The null-conditional operator makes this null when the grid has no columns
                // child.
                return this.GetChildByType<GridColumnsNode>()?.ConditionalRowClasses;
            }
        }

        public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // The Export and CustomRender cases return directly. All other names fall through to
            // the checks below.
            switch (propertyName)
            {
                case "Export":
                    return IsExportSupported();
                case "CustomRender":
                    // CustomRender is shown only when the root web form's type is Mobile.
                    return (WebPanel.GetWebFormType(GetRootParentNode() as WebFormNode) == WebFormTypes_Enum.Mobile);
                default:
                    break;
            }
            // These three export-detail properties share one visibility rule, so they appear and
            // disappear together.
            if (propertyName == "ExportCondition"
                    || propertyName == "GeneratedExportObjectName"
                    || propertyName == "ExportLayout")
            {
                return ShouldGenerateExport();
            }
            if (propertyName == "GenerateOnLineActivateEvent")
            {
                // AllowSelection is read from the passed bag rather than from this node. This
                // makes the visibility follow the values held in that bag.
                return propertyBag.GetPropertyValue<bool>("AllowSelection");
            }
            // Any property not handled above uses the base class's visibility rules.
            return base.IsVisibleProperty(propertyName, propertyBag);
        }

        public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // The name is built as prefix + "G" + friendly name + internal name. For example,
            // prefix "K2B", part friendly name "Customers" and internal name "Grid1" give
            // "K2BGCustomersGrid1".
            if (propertyName == "GeneratedExportObjectName")
            {
                string generatedObjName;
                generatedObjName = (string)KnowledgeBase.Current.GetFriendlyName(Part, WebPanel.SANITIZE_OPTIONS);
                value = string.Concat(EnvironmentHelper.GetEnvironment(KBObject.Current.KB).KBObjPrefix, "G", generatedObjName, this.InternalName);
                return true;
            }

            if (propertyName == "ExportLayout")
            {
                value = null;
                // If the UEXPORT layout is not found, value stays null but the method still
                // returns true, so null is reported as the default.
                KBObject exportLayout = Customization.GetKBObject("UEXPORT", ObjClass.TransactionLayout);
                if (exportLayout != null)
                {
                    value = new KBObjectReference(exportLayout);
                }
                return true;
            }

            // Properties without a grid-specific default defer to the base class.
            return base.GetDefaultValue(propertyName, properties, out value);
        }

        internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
        {
            // Builds a selection summary that mirrors the grid's columns. It depends on a
            // GridColumnsNode child existing; without one, the loop below dereferences null.
            SelectionSummaryNode selectionSummaryNode = new SelectionSummaryNode(this, (FormDesignerPart)this.Part);

            GridColumnsNode gridColumnsNode = this.GetChildByType<GridColumnsNode>();
            // Only children that implement IGridItem are copied, in their existing order. Other
            // column children are skipped.
            foreach (IGridItem gridItem in gridColumnsNode.Children.Where(i => i is IGridItem))
            {
                SelectionSummaryFieldNode selectionSummaryNodeField = new SelectionSummaryFieldNode(selectionSummaryNode, (FormDesignerPart)this.Part);
                // Each summary field takes its settings from the column through
                // GetUpdateFromObject, so the fields start in sync with the grid.
                selectionSummaryNodeField.Update(gridItem.GetUpdateFromObject());
                selectionSummaryNode.Children.Add(selectionSummaryNodeField);
            }

            // The summary is rendered as a grid and named after this grid. InternalName "Grid1",
            // for example, gives "Grid1_SelectionSummary".
            selectionSummaryNode.Summaries.Add(SelectionSummaryNode.GridSummaryRender_Enum.Grid);
            selectionSummaryNode.SelectionSummaryName = this.InternalName + "_SelectionSummary";

            return selectionSummaryNode;
        }

        internal override bool NeedGenerateGridKey
        {
            get
            {
                if (IsNestedGrid)      // IsNestedGrid is used in order to avoid including grid strings in the generator for nested Grids
                    return false;

                // A key is needed when any descendant Action under the columns has
                // Confirm="Conditional", or when new row selection is generated. Any() stops at
                // the first matching Action.
                return GetChildByType<GridColumnsNode>().SelectElements(".//Action[@Confirm = \"Conditional\"]").Any() || ShouldGenerateNewRowSelection();
            }
        }
        public override bool ShouldGenerateNewCheckAll()
        {
            // Dashboard web forms never get the new check-all, whatever their paging mode.
            if (WebPanel.IsDashboard(GetRootParentNode() as WebFormNode))
                return false;
            bool HaveMultirow;
            bool IsMultiMonitor;
            bool IsMobile;
            // HasMultirrow fills three flags; only IsMultiMonitor and IsMobile take part in the
            // decision below.
            this.HasMultirrow(out HaveMultirow, out IsMultiMonitor, out IsMobile);
            if (!(IsMultiMonitor || IsMobile))
                return false;
            // Even with one of those flags set, check-all is generated only in one-page-at-a-time
            // paging.
            return (this.GetPagingMode() == Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.PagingMode.OnePageAtATime);
        }

        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            // When BusinessAnalysisViewNode is not supported for this grid, it is filtered out of
            // the base list, so it cannot be added as a child.
            if (!BusinessAnalysisViewNode.IsSupported(this))
                return base.GetSupportChildsTypes().Where(c => !c.Equals(typeof(BusinessAnalysisViewNode)));
            return base.GetSupportChildsTypes();
        }
        protected override string getRuntimeColumnSelectionWebForm(WebFormPart webFormPart)
        {
            // An empty string adds no attributes to the web form when column selection is not
            // generated.
            if (!this.ShouldGenerateAllowRuntimeColumnSelection())
            {
                return string.Empty;
            }
            // Looks up the K2BSelectColumn image by name. The result is the SelectColumns
            // generation events, then an ImageBitmap attribute holding the image path, then the
            // SelectColumns control events, concatenated in that order.
            Image image = (Image)KnowledgeBase.Current.GetObject("K2BSelectColumn", ObjClass.Image);
            return GenerationEvents("SelectColumns", true) + "ImageBitmap=\"" + GxPath.GetPath(image).ToString() + "\"" + GetGenerationControlEvents("SelectColumns");
        }
    }
}
