/*
 * Generates the source text for a web-panel grid node, and its attributes declare the controls,
 * variables and events it contributes, each named from the node's InternalName.
 * AppendGridStartEventCode adds column hiding, column-title handling and order-by control setup to
 * the base start code. ShouldGenerateOrderByUserControl decides whether the sort control is used
 * at all, and both the start-code setup and the OrderByUCClick handler check it. Each event
 * generator returns code text, or null when its feature does not apply. The export and import
 * events pass the ExportGenerators entry's method text through unchanged.
 */
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Collections;
using Jalnora.Common.Controls;
using Jalnora.Core.UI;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.WebPanel;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Attributes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.References;
using LanviRa.Resources;
using System;
using System.Linq;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each template replaces {InternalName} with the node's name, so two grids on one panel get
    // separate names. OrderByUC and ExtendedGridUC both expand to ExtendedGridUC_{InternalName},
    // so they name the same generated control.
    [NodeDefinition("Grid",false,"LanviRa.Resources.Icons, Grid", typeof(Icons),InternalNameVisible=true, InternalNameDescription="Name",CaptionProperties ="InternalName",ManagesChildrenSet=true)]
    [ControlDef("ImportFromCsvCtl", ControlType_Enum.Ghost, ControlVisibilityType_Enum.PrivateWebPanel, "ImportFromCsvControl_{InternalName}")]
    [ControlDef("ExportToCsvControl", ControlType_Enum.Ghost, ControlVisibilityType_Enum.PrivateWebPanel, "ExportToCsv_{InternalName}")]				
    [ControlDef("ColumnFilterSections", ControlType_Enum.Ghost, ControlVisibilityType_Enum.PrivateWebPanel, "ColumnFilterSections_{InternalName}")]
    [ControlDef("SelectColumns", ControlType_Enum.Ghost, ControlVisibilityType_Enum.PrivateWebPanel, "SELDAZOSelectColumns{InternalName}")]
    [ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Ghost, ControlVisibilityType_Enum.PrivateWebPanel, "FreezeColumnTitlesContainer_{InternalName}")]
    [ControlDef("OrderByUC", ControlType_Enum.Ghost, ControlVisibilityType_Enum.PrivateWebPanel, "ExtendedGridUC_{InternalName}")]
    [ControlDef("ExportControl", ControlType_Enum.Ghost, ControlVisibilityType_Enum.PrivateWebPanel, "Export_{InternalName}")]
    [ControlDef("ExtendedGridUC", ControlType_Enum.Ghost, ControlVisibilityType_Enum.PrivateWebPanel, "ExtendedGridUC_{InternalName}")]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Global, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("GridMetadata", VariableVisibilityType_Enum.Global, "GridMetadata_{InternalName}", true)]
    [VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Global, "GridMetadataColumnGroup_{InternalName}", true)]
    [VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Global, "GridMetadataColumn_{InternalName}", true)]
    [VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Global, "GridMetadataActionGroup_{InternalName}", true)]
    [VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Global, "SelectedColumnOrder_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.Global, "ExcelFileName_{InternalName}", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Global, "ExcelErr_{InternalName}", true)]    
    [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Global, "FreezeColumnTitles_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Global, "GridOrder_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Global, "GridOrders_{InternalName}", true)]
    [MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.PrivateWebPanel, "'ImportFromCsv_{InternalName}'", true)]
    [MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.PrivateWebPanel, "'Export_{InternalName}'", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.PrivateWebPanel, "{InternalName}.OnLineActivate", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.PrivateWebPanel, "'E_SelectColumns({InternalName})'", true)]
    [MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.PrivateWebPanel, "'ExportToCsv_{InternalName}'", true)]
    [MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.PrivateStructure, "'ToggleContentView_{InternalName}'", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PrivateWebPanel, "'E_HideShowColumns({InternalName})'", true)]
    [MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PrivateWebPanel, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
    [MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PrivateWebPanel, "'E_ApplyGridConfiguration({InternalName})'", true)]
    [MethodDef("OnLineActivateSubroutine" , MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.PrivateWebPanel, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.PrivateWebPanel, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]		
    public class GridNode : BaseGridNode, IVariablesGenerator
    {

        // Returns true only if three conditions all hold: an OrdersNode child exists, the parent
        // form's method security is enabled, and at least one order option sorts by something
        // shown in the grid.
        public bool ShouldGenerateOrderByUserControl()
        {
            OrdersNode ordersNode = null;
            ordersNode = GetChildByType<OrdersNode>();
            if (ordersNode == null)
            {
                return false;
            }
            WebPanelDesignerSettings settings = ((FormDesignerPart)Parent).GetSettingsProperties<WebPanelDesignerSettings>();
            if (!(Parent as WebFormNode ).Method.GetSecurity().Enabled())
            {
                return false;
            }
            // An option counts when its SortAttribute equals a grid attribute column or a grid
            // variable's name. For example, an option sorting by CustomerName counts only if
            // CustomerName is one of the grid's attributes or variables. Options with a null
            // SortAttribute never count.
            return ordersNode.GecyviLorptions().Any(or => or.SortAttribute != null && (GridAttributes.Any(c => c.Attribute == or.SortAttribute) || GridVariables.Any(v => v.GridVariable.Name == or.SortAttribute)));   
        }

        // The base start code is emitted first, and the grid-specific additions follow in a fixed
        // order: column hiding, then column titles, then order-by setup.
        internal override void AppendGridStartEventCode(StringBuilder sb)
        {
            base.AppendGridStartEventCode(sb);

            AppendHideUnhideColumnsCode(sb);

            AppendHideUnhideColumnTitlesCode(sb);

            AppendOrderByUCInitializationCode(sb);
        }

        private void AppendOrderByUCInitializationCode(StringBuilder sb)
        {
            // The setup is emitted only for the LumenWorks generator, and only when the order-by
            // control applies.
            if (((FormNode)RootNode).WebFormGenerator == WebFormGenerators_Enum.LumenWorks && ShouldGenerateOrderByUserControl())
            {
                GridColumnsNode columnsNode = GetChildByType<GridColumnsNode>();
                // index counts only the columns that have a matching order option, so
                // GridColumnIndex is the 1-based position among sortable columns, not among all
                // columns. With columns A, B and C where only A and C have options, A gets 1 and C
                // gets 2.
                int index = 0;
                // The generated code points the control at the grid and resets the GridOrders
                // collection before any entries are added, so earlier contents never carry over.
                sb.AppendFormatWithoutIdent("{0}.GridControlName = {1}.InternalName", GetParent().GetReference("OrderByUC").GetIdentifierString(), GetParent().GetReference("Grid").GetIdentifierString());
                sb.AppendFormatWithoutIdent("&{0} = new()", GetParent().GetReference("GridOrders").GetIdentifierString());

                foreach (BaseDesignerNode node in columnsNode)
                {
                    VariableNode variableNode;
                    AttributeNode attributeNode;
                    // Both positions start at -1, meaning no match. Columns that are neither
                    // attribute nor variable nodes keep -1 and are skipped without advancing
                    // index.
                    int idx = -1;
                    int index2 = -1;
                    if (node is AttributeNode)
                    {
                        attributeNode = node as AttributeNode;
                        // The ascending option is found by exact name and the descending one by
                        // the name plus "_D". Both results are zero-based positions in the order
                        // option list. With options [Name, Name_D, Date], column Name gets 0 and
                        // 1, and column Date gets 2 and -1.
                        idx = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(or => or.SortAttribute == attributeNode.Attribute);
                        index2 = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(or => or.SortAttribute == attributeNode.Attribute + "_D");
                    }
                    else if (node is VariableNode)
                    { 
                        variableNode = node as VariableNode;
                        idx = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(or => or.SortAttribute == variableNode.GridVariable.Name);
                        index2 = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(or => or.SortAttribute == variableNode.GridVariable.Name + "_D");
                    }
                    // One direction is enough for an entry to be written. A direction with no
                    // option is written into the generated code as -1.
                    if (idx != -1 || index2 != -1)
                    {
                        index++;
                        // A fresh GridOrder is created for each column before its fields are set,
                        // so every Add call appends a separate item.
                        sb.AppendFormatWithoutIdent("&{0} = new()", GetParent().GetReference("GridOrder").GetIdentifierString());
                        sb.AppendFormatWithoutIdent("&{0}.AscendingOrder = {1}", GetParent().GetReference("GridOrder").GetIdentifierString(), idx);
                        sb.AppendFormatWithoutIdent("&{0}.DescendingOrder = {1}", GetParent().GetReference("GridOrder").GetIdentifierString(), index2);
                        sb.AppendFormatWithoutIdent("&{0}.GridColumnIndex = {1}", GetParent().GetReference("GridOrder").GetIdentifierString(), index);
                        sb.AppendFormatWithoutIdent("&{0}.Add(&{1})", GetParent().GetReference("GridOrders").GetIdentifierString(), GetParent().GetReference("GridOrder").GetIdentifierString());
                    }
                }

            }
        }

        [BaseDesignerNodeMethodImplementer("ExportEvent")]
        public string GenerateExportEvent()
        {
            return GenerateReportEvent(ReportTypes.Excel);
        }

        [BaseDesignerNodeMethodImplementer("ExportToCsvEvent")]
        public string GenerateExportToCsvEvent()
        {
            return GenerateReportEvent(ReportTypes.CSV);
        }

        [BaseDesignerNodeMethodImplementer("ImportFromCsv")]
        public string GenerateImportFromCsvEvent()
        {
            return GenerateReportEvent(ReportTypes.ImportFromCsv);
        }

        // Looks up the generator stored for the requested report type and returns its generated
        // method text. Returns null when that entry is null.
        private string GenerateReportEvent(ReportTypes exportAction)
        {
            ImportExportGenerator expGen = (ImportExportGenerator)ExportGenerators[exportAction];
            if (expGen != null)
            {
                return expGen.MethodPart.Method;
            }
            return null;
        }

        [BaseDesignerNodeMethodImplementer("ColumnOrderChanged")]
        public string GenerateColumnOrderChangedEvent()
        {
            StringBuilder sb;
            // Column-order change handling is generated only when runtime column reordering is
            // effectively Automatic. Otherwise null is returned and no event body is produced.
            if (GetAllowRuntimeColumnOrderCustomizationEffectiveValue() != RuntimeColumnReorderValue.Automatic)
            {
                return null;
            }
            sb = new StringBuilder();
            // The whole handler body is the column data update code built for this grid.
            AppendGridColumnDataUpdateCode(this, sb);
            return sb.ToString();
        }

        [BaseDesignerNodeMethodImplementer("OrderByUCClick")]
        public string GenerateHeaderOrderByUCClickHandlerEvent()
        {
            StringBuilder sb;
            GridType_Enum navType;
            WebPanelDesignerSettings settings;
	        // The handler uses the same condition as the order-by setup. When that condition
	        // fails, null is returned and no handler is emitted.
	        if(ShouldGenerateOrderByUserControl())
	        {
                sb = new StringBuilder();
                // The order chosen in the control is copied into OrderedBy. When the order-by UI
                // is also generated, the grid-settings copy is updated from OrderedBy so the two
                // stay equal.
                sb.AppendFormatWithoutIdent("&{0} = &{1}", GetParent().GetReference("OrderedBy").GetIdentifierString(), GetParent().GetReference("SelectedOrderBy").GetIdentifierString());
                if (this.ShouldGenerateOrderByUI())
                {
                    sb.AppendFormatWithoutIdent("&{0} = &{1}", GetParent().GetReference("GridSettingsOrderedBy").GetIdentifierString(), GetParent().GetReference("OrderedBy").GetIdentifierString());
                }
                navType = GridType;
                settings = ((FormDesignerPart)Parent).GetSettingsProperties<WebPanelDesignerSettings>();
                // For these grid types, paging is driven by the CurrentPage variable. Setting it
                // to 1 sends the refresh back to the first page, and Refresh is emitted in both
                // cases.
                if (navType == GridType_Enum.WithoutBaseTable || navType == GridType_Enum.DataProviderGrid)
                {
                    // This is an exact, case-sensitive comparison with "GoToFirstPage". Any other
                    // setting value keeps the current page.
                    if (settings.ExcelLikeTitle.GoToFirstPage.Equals("GoToFirstPage"))
                    {
                        sb.AppendFormatWithoutIdent("&{0} = 1", GetParent().GetReference("CurrentPage").GetIdentifierString());
                    }
                    sb.AppendFormatWithoutIdent("{0}.Refresh()", GetParent().GetReference("Grid").GetIdentifierString());
                }
                else if (navType == GridType_Enum.WithBaseTable || navType == GridType_Enum.SDTGrid)
                {
                    if (settings.ExcelLikeTitle.GoToFirstPage.Equals("GoToFirstPage"))
                    {
			            sb.AppendFormatWithoutIdent("{0}.FirstPage()", GetParent().GetReference("Grid").GetIdentifierString());
                    }
                    else
                    {
                        sb.AppendFormatWithoutIdent("{0}.Refresh()", GetParent().GetReference("Grid").GetIdentifierString());
                    }
                }
                else
                {
                    // Any other grid type only refreshes and ignores the first-page setting.
                    sb.AppendFormatWithoutIdent("{0}.Refresh()", GetParent().GetReference("Grid").GetIdentifierString());
                }
                return sb.ToString();
            }
            return null;
        }

    }
}
