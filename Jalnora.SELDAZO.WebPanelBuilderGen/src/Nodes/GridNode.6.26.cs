/*
 * Builds the source text for one grid's generated events: the export call, the argument list for
 * that call, the handler run when the order-by control changes, and the routine that fills the
 * list of columns the user can pick. The class attributes declare the per-grid variables, controls
 * and methods. Each name pattern contains {InternalName}, which keys that name to this node's
 * internal name. Each method marked BaseDesignerNodeMethodImplementer returns the body for the
 * named method, or null when its feature is off. GenerateExportEvent takes its arguments from
 * GetExportParameters, which extends GetReportBaseParameters, so the three must agree on order and
 * on when the file-name variables are included.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Artech.Common.Collections;
using Artech.Common.Helpers.Structure;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using System.Linq;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Menus;
using System.Windows.Forms;
using Jalnora.SELDAZO.WebPanelBuilderGen.Widgets;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utils;
using System.IO;
using Jalnora.SELDAZO.Common.Menus;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Panels.Tabs;
using Artech.Genexus.Common.Objects.Panels;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utils.UserInterface;
using Jalnora.SELDAZO.Common.Settings;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The first string of each attribute is the key later looked up through
    // GetVariablePropertyValue or GetPropertiesList, so keys must match exactly, including
    // "ErrorMesasge" as spelled here.
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.File, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.File, "GridOrder_{InternalName}", true)]
    [VariableDef("GridTotals", VariableVisibilityType_Enum.File, "GridTotals_{InternalName}", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.File, "ExcelErr_{InternalName}", true)]
    [VariableDef("GridTotal", VariableVisibilityType_Enum.File, "GridTotal_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.File, "GridOrders_{InternalName}", true)]
    [ControlDef("OverflowMenuUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.File, "OverflowMenuUC_{InternalName}", false)]
    [ControlDef("GridFiltersUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.File, "GridFiltersUC_{InternalName}", false)]
    [ControlDef("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.File, "Export_{InternalName}", false)]
    [ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.UserControl, ControlVisibilityType_Enum.File, "FreezeColumnTitlesContainer_{InternalName}", false)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.File, "ColumnFilterSections_{InternalName}", false)]
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
    [VariableDefAttribute("GridColumn", VariableVisibilityType_Enum.File, "GridColumn_{InternalName}", true)]
    [VariableDefAttribute("GridColumns", VariableVisibilityType_Enum.File, "GridColumns_{InternalName}", true)]
    [VariableDefAttribute("FreezeColumnTitles", VariableVisibilityType_Enum.File, "FreezeColumnTitles_{InternalName}", true)]
    //Controls
    [ControlDefAttribute("GridTotalsUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.File, "GridTotalsUC_{InternalName}", false)]
    [ControlDefAttribute("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.File, "SELDAZOSelectColumns{InternalName}", false)]
    [ControlDefAttribute("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.File, "OrderByUC_{InternalName}", false)]
    [MethodDefAttribute("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.File, "'E_HideShowColumns({InternalName})'", true)]
    [MethodDefAttribute("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.WebPreviousFunction, "'ToggleContentView_{InternalName}'", true)]
    [MethodDefAttribute("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.File, "'E_SelectColumns({InternalName})'", true)]
    [MethodDefAttribute("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.File, "OrderByUC_{InternalName}.OrderByChanged", true)]
    [MethodDefAttribute("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.File, "'Export_{InternalName}'", true)]
    [MethodDefAttribute("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.File, "{InternalName}.OnLineActivate", true)]
    [VariableDefAttribute("ExcelFileName", VariableVisibilityType_Enum.File, "ExcelFileName_{InternalName}", true)]
    [MethodDefAttribute("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.File, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
    [MethodDefAttribute("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.File, "'E_ApplyGridConfiguration({InternalName})'", true)]
    //OnLineActivate U-subs
    [MethodDefAttribute("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Object, "'U_OnLineActivate({InternalName})'", true)]
    public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IGenerateObject
    {
        #region Method Implementations

        #region Generation Methods

        #region Code Generation

        // Supplies the body for the "ExportEvent" declaration above, whose name pattern is
        // 'Export_{InternalName}'.
        [BaseDesignerNodeMethodImplementer("ExportEvent")]
        public string GenerateExportEvent()
        {
            // A null result means no export event body is produced for this grid.
            if (!ShouldGenerateExport())
                return null;

            StringBuilder exportEvent = new StringBuilder();

            string exportReference = this.ExportObjectName;
            // Checked once here; GetExportParameters checks the same condition independently to
            // decide whether it appends the file-name and error variables this block reads back.
            bool excelLinkExists = ExportNode.IsExportFilenameSpecified(this.ExportGenerator);
            bool conditionWritten = false;

            // When the export call is conditional, the whole body is wrapped in an If, and
            // conditionWritten records that a closing EndIf is owed at the end.
            if (!ExportNode.ShouldCallExport(this.ExportGenerator))
            {
                exportEvent.AppendLine($"If {this.ExportGenerator.GetShouldCallExportConditionExpression()}");
                conditionWritten = true;
            }

            // Example: a conditional export with a file name gives "If <condition>", this Call
            // line, the inner If/Link/Else/msg/EndIf block, then the outer EndIf.
            exportEvent.AppendLine($"{exportReference}.Call({GetExportParameters()})");

            // The export call fills the ExcelFileName variable (passed as an argument). A
            // non-empty name is opened with Link, and an empty one shows the error-message
            // variable instead.
            if (excelLinkExists)
            {
                exportEvent.AppendLine($"If &{GetVariablePropertyValue("ExcelFileName", Attribute.ACTUAL_NAME)} <> ''");
                exportEvent.AppendLine($"Link(&{GetVariablePropertyValue("ExcelFileName", Attribute.ACTUAL_NAME)})");
                exportEvent.AppendLine("Else");
                exportEvent.AppendLine($"msg(&{GetVariablePropertyValue("ErrorMesasge", Attribute.ACTUAL_NAME)})");
                exportEvent.AppendLine("EndIf");
            }

            // Closes the wrapper opened at the top, after the inner block, so the nesting of the
            // generated If statements stays balanced.
            if (conditionWritten)
                exportEvent.AppendLine("EndIf");

            return exportEvent.ToString();
        }

        // Joins the base report arguments with ", ". When an export file name is configured, it
        // then appends the file-name and error-message variables, in that order, to match what
        // GenerateExportEvent reads after the call.
        public string GetExportParameters()
        {
            BaseCollection<string> reportParameters = GetReportBaseParameters();

            if (ExportNode.IsExportFilenameSpecified(this.ExportGenerator))
            {
                // Example: base arguments "&F1" and "&Ord" plus a configured file name give "&F1,
                // &Ord, &<ExcelFileName actual name>, &<ErrorMesasge actual name>".
                reportParameters.Add("&" + GetVariablePropertyValue("ExcelFileName", Attribute.ACTUAL_NAME));
                reportParameters.Add("&" + GetVariablePropertyValue("ErrorMesasge", Attribute.ACTUAL_NAME));
            }

            // An empty list yields an empty string, so the generated call has no arguments.
            return (reportParameters.Count > 0 ? string.Join(", ", reportParameters) : string.Empty);
        }

        #endregion

        #region Filters

        // Builds the positional arguments shared by report-style calls. Filter arguments come
        // first, then the generic filter variable, then the order-by variable, and callers rely on
        // this order.
        public BaseCollection<string> GetReportBaseParameters()
        {
            BaseCollection<string> reportBaseParameters = new BaseCollection<string>();

            // Without a filters node, neither the filter attributes nor the generic filter are
            // passed, even if the order-by variable still is.
            if (this.FiltersNode != null)
            {
                FilterHelper.AddFilterRelatedArguments(((IGrid)this).FilterAttributes, reportBaseParameters, false);

                // Only the generic filter gets a "&" prefix here. The order-by entry is added
                // exactly as OrderByVariableName returns it.
                if (this.FiltersNode.ShouldIncludeGenericFilter())
                    reportBaseParameters.Add("&" + ((IGrid)this).GenericFilterVariableName);
            }

            if (HasOrderSelection)
                reportBaseParameters.Add(this.OrderByVariableName);

            return reportBaseParameters;
        }

        #endregion

        #region UI Events


        // Supplies the body for OrderByUC_{InternalName}.OrderByChanged. It returns null when the
        // order-by user control is not generated.
        [BaseDesignerNodeMethodImplementer("OrderByUCClick")]
        public string GenerateHeaderOrderByUCClickHandlerEvent()
        {
            if (ShouldGenerateOrderByUserControl())
            {
                StringBuilder methodImplementation = new StringBuilder();

                // Copies the user's selection into the ordered-by variable first, because the
                // settings line and the grid refresh below read that variable.
                methodImplementation.AppendLine($"&{this.OrderedByVariableName} = &{this.SelectedOrderByVariableName}");

                // Also stores the new order in the grid-settings variable, but only when both grid
                // settings and the order-by UI are generated.
                if (ShouldGenerateGridSettings() && ShouldGenerateOrderByUI())
                    methodImplementation.AppendLine($"&{GetVariablePropertyValue("GridSettingsOrderedBy", Attribute.ACTUAL_NAME)} = &{this.OrderedByVariableName}");

                GridType_Enum gridType = this.GridType;
                // The cast to FormDesignerPart throws if the designer is not one, so this handler
                // assumes a form-designer context.
                WebPanelDesignerSettings settings = ((FormDesignerPart)FormDesigner).GetSettingsProperties<WebPanelDesignerSettings>();

                // The default grid type is grouped with the grids without a base table and
                // data-provider grids. For these, going to the first page means resetting the page
                // variable and refreshing.
                if (gridType == default(GridType_Enum) || gridType == GridType_Enum.WithoutBaseTable || gridType == GridType_Enum.DataProviderGrid)
                {
                    if (settings.NavigationSelect == "GoToFirstPage")
                    {
                        // Example: a data-provider grid with NavigationSelect "GoToFirstPage"
                        // gives "&<page var> = 1" followed by "<grid>.Refresh()".
                        methodImplementation.AppendLine($"&{this.CurrentPageVariableName} = 1");
                        // Indexes the first "Grid" property entry, so that list must have at least
                        // one element or this throws.
                        methodImplementation.AppendLine($"{GetPropertiesList("Grid")[0].GetPropertyReference()}.Refresh()");
                    }
                    else
                    {
                        methodImplementation.AppendLine($"{GetPropertiesList("Grid")[0].GetPropertyReference()}.Refresh()");
                    }
                }
                else if ((gridType == GridType_Enum.WithBaseTable || gridType == GridType_Enum.SDTGrid) && settings.NavigationSelect == "GoToFirstPage")
                    methodImplementation.AppendLine($"{GetPropertiesList("Grid")[0].GetPropertyReference()}.FirstPage()");
                else
                    methodImplementation.AppendLine($"{GetPropertiesList("Grid")[0].GetPropertyReference()}.Refresh()");

                return methodImplementation.ToString();
            }
            else
                return null;
        }

        #endregion

        #region Column Selection

        // Returns null unless runtime column selection is both allowed and possible. The out
        // sequences are assigned only when the first check passes, thanks to && short-circuiting,
        // and they are used only inside the if.
        [BaseDesignerNodeMethodImplementer("LoadAvailableColumns")]
        public string GenerateLoadAvailableColumns()
        {
            IEnumerable<AttributeNode> availableAttributes;
            IEnumerable<VariableNode> variablesOrder;
            IEnumerable<SDTVariableNode> sdtVariablesOrder;
            if (GetAllowRuntimeColumnSelectionValue() && ShouldGenerateRuntimeColumnSelection(out availableAttributes, out variablesOrder, out sdtVariablesOrder))
            {
                StringBuilder loadAvailableColumnsMethod = new StringBuilder();

                // The column variables are resolved on the web form node rather than on this grid.
                // The "as" cast gives null for any other form type, and the next line would then
                // throw.
                WebFormNode currentWebForm = FormDesigner.WebForm as WebFormNode;
                // Resets the collection before adding, so each run rebuilds the list from scratch.
                loadAvailableColumnsMethod.AppendLine($"&{currentWebForm.GetPropertiesList("GridColumns")[0].GetPropertyReference()} = new()");

                // Attributes are added first, then variables, then SDT variables. This fixes the
                // order of entries in the generated collection.
                foreach (var attrOrd in availableAttributes)
                {
                    loadAvailableColumnsMethod.AppendLine($"&{currentWebForm.GetPropertiesList("GridColumn")[0].GetPropertyReference()} = new()");
                    loadAvailableColumnsMethod.AppendLine($"&{currentWebForm.GetPropertiesList("GridColumn")[0].GetPropertyReference()}.AttributeName = !\"{attrOrd.Attribute.ActualName}\"");
                    loadAvailableColumnsMethod.AppendLine($"&{currentWebForm.GetPropertiesList("GridColumn")[0].GetPropertyReference()}.ColumnTitle = " + RuleFormatUtils.ToString(attrOrd.Title));
                    // A C# bool interpolates as "True" or "False", and that text is what goes into
                    // the generated assignment.
                    loadAvailableColumnsMethod.AppendLine($"&{currentWebForm.GetPropertiesList("GridColumn")[0].GetPropertyReference()}.ShowAttribute = {attrOrd.IsTitleVisible}");
                    loadAvailableColumnsMethod.AppendLine($"&{currentWebForm.GetPropertiesList("GridColumns")[0].GetPropertyReference()}.Add(&{currentWebForm.GetPropertiesList("GridColumn")[0].GetPropertyReference()})");
                }

                foreach (var varOrd in variablesOrder)
                {
                    loadAvailableColumnsMethod.AppendLine($"&{currentWebForm.GetPropertiesList("GridColumn")[0].GetPropertyReference()} = new()");
                    // Variable entries are marked with a leading "&" in AttributeName (for
                    // example, !"&Total"), which tells them apart from plain attribute names.
                    loadAvailableColumnsMethod.AppendLine($"&{currentWebForm.GetPropertiesList("GridColumn")[0].GetPropertyReference()}.AttributeName = !\"&{varOrd.Variable.ActualName}\"");
                    loadAvailableColumnsMethod.AppendLine($"&{currentWebForm.GetPropertiesList("GridColumn")[0].GetPropertyReference()}.ColumnTitle = " + RuleFormatUtils.ToString(varOrd.Title));
                    loadAvailableColumnsMethod.AppendLine($"&{currentWebForm.GetPropertiesList("GridColumn")[0].GetPropertyReference()}.ShowAttribute = {varOrd.IsTitleVisible}");
                    loadAvailableColumnsMethod.AppendLine($"&{currentWebForm.GetPropertiesList("GridColumns")[0].GetPropertyReference()}.Add(&{currentWebForm.GetPropertiesList("GridColumn")[0].GetPropertyReference()})");
                }

                foreach (var sdtOrd in sdtVariablesOrder)
                {
                    loadAvailableColumnsMethod.AppendLine($"&{currentWebForm.GetPropertiesList("GridColumn")[0].GetPropertyReference()} = new()");
                    // SDT variable entries use an "SDT:" prefix in AttributeName, the third form
                    // alongside bare attribute names and "&" variables.
                    loadAvailableColumnsMethod.AppendLine($"&{currentWebForm.GetPropertiesList("GridColumn")[0].GetPropertyReference()}.AttributeName = !\"SDT:{sdtOrd.Variable.ActualName}\"");
                    loadAvailableColumnsMethod.AppendLine($"&{currentWebForm.GetPropertiesList("GridColumn")[0].GetPropertyReference()}.ColumnTitle = " + RuleFormatUtils.ToString(sdtOrd.Title));
                    loadAvailableColumnsMethod.AppendLine($"&{currentWebForm.GetPropertiesList("GridColumn")[0].GetPropertyReference()}.ShowAttribute = {sdtOrd.IsTitleVisible}");
                    loadAvailableColumnsMethod.AppendLine($"&{currentWebForm.GetPropertiesList("GridColumns")[0].GetPropertyReference()}.Add(&{currentWebForm.GetPropertiesList("GridColumn")[0].GetPropertyReference()})");
                }

                // Assigned once after all three loops, so the configuration receives the complete
                // collection.
                loadAvailableColumnsMethod.AppendLine($"&{currentWebForm.GetPropertiesList("GridConfiguration")[0].GetPropertyReference()}.GridColumns = &{currentWebForm.GetPropertiesList("GridColumns")[0].GetPropertyReference()}");

                return loadAvailableColumnsMethod.ToString();
            }
            else
                return null;
        }

        #endregion

        #endregion

        #endregion
    }
}
