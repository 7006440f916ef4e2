/*
 * Generates source text for a web panel grid: a handler that applies a newly chosen ordering and
 * then refreshes or repages the grid, and a routine that fills a collection describing the columns
 * a user may show or hide at run time. Both generators return null when their feature check fails,
 * and otherwise return lines built in a StringBuilder. The order-by handler branches on the grid
 * type and on a designer setting read from the owning part. The column routine writes into
 * variables named by the root web form rather than by this grid.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Nodes.Connections;
using Jalnora.SELDAZO.WebPanelBuilderGen.Extensions;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each control, variable and method entry pairs a logical name with a template that embeds
	// {InternalName}, tying the generated name to this node's name.
	[NodeDefinitionAttribute("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), 
	InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	[ControlDefAttribute("ColumnFilterSections", ControlType_Enum.Container, ControlVisibilityType_Enum.WhenAvailable, "ColumnFilterSections_{InternalName}", false)]
	[ControlDefAttribute("ExportControl", ControlType_Enum.Container, ControlVisibilityType_Enum.WhenAvailable, "Export_{InternalName}", false)]
	[ControlDefAttribute("OrderByUC", ControlType_Enum.Container, ControlVisibilityType_Enum.WhenAvailable, "OrderByUC_{InternalName}", false)]
	[ControlDefAttribute("GridTotalsUC", ControlType_Enum.Container, ControlVisibilityType_Enum.WhenAvailable, "GridTotalsUC_{InternalName}", false)]
	[ControlDefAttribute("GridFiltersUC", ControlType_Enum.Container, ControlVisibilityType_Enum.WhenAvailable, "GridFiltersUC_{InternalName}", false)]
	[ControlDefAttribute("SelectColumns", ControlType_Enum.Container, ControlVisibilityType_Enum.WhenAvailable, "SELDAZOSelectColumns{InternalName}", false)]
	[VariableDefAttribute("GridTotal", VariableVisibilityType_Enum.WhenAvailable, "GridTotal_{InternalName}", true)]
	[VariableDefAttribute("GridTotals", VariableVisibilityType_Enum.WhenAvailable, "GridTotals_{InternalName}", true)]
	[VariableDefAttribute("GridOrders", VariableVisibilityType_Enum.WhenAvailable, "GridOrders_{InternalName}", true)]
	[VariableDefAttribute("SelectedOrderBy", VariableVisibilityType_Enum.WhenAvailable, "SelectedOrderBy_{InternalName}", true)]
	[VariableDefAttribute("GridOrder", VariableVisibilityType_Enum.WhenAvailable, "GridOrder_{InternalName}", true)]
	[VariableDefAttribute("GridColumns", VariableVisibilityType_Enum.WhenAvailable, "GridColumns_{InternalName}", true)]
	[VariableDefAttribute("ErrorMesasge", VariableVisibilityType_Enum.WhenAvailable, "ExcelErr_{InternalName}", true)]
    [VariableDefAttribute("GridColumn", VariableVisibilityType_Enum.WhenAvailable, "GridColumn_{InternalName}", true)]
    [VariableDefAttribute("ExcelFileName", VariableVisibilityType_Enum.WhenAvailable, "ExcelFileName_{InternalName}", true)]
    [MethodDefAttribute("HideShowColumns", MethodType_Enum.update, MethodVisibilityType_Enum.WhenAvailable, "'E_HideShowColumns({InternalName})'", true)]
    [MethodDefAttribute("OnLineActivateSubroutine", MethodType_Enum.update, MethodVisibilityType_Enum.WhenAvailableInContainer, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDefAttribute("OnLineActivateEvent", MethodType_Enum.view, MethodVisibilityType_Enum.WhenAvailable, "{InternalName}.OnLineActivate", true)]
    [MethodDefAttribute("SelectColumns", MethodType_Enum.view, MethodVisibilityType_Enum.WhenAvailable, "'E_SelectColumns({InternalName})'", true)]
    [MethodDefAttribute("OrderByUCClick", MethodType_Enum.view, MethodVisibilityType_Enum.WhenAvailable, "OrderByUC_{InternalName}.OrderByChanged", true)]
    [MethodDefAttribute("ExportEvent", MethodType_Enum.view, MethodVisibilityType_Enum.WhenAvailable, "'Export_{InternalName}'", true)]
    [MethodDefAttribute("SwitchToGridView", MethodType_Enum.view, MethodVisibilityType_Enum.Always, "'ToggleContentView_{InternalName}'", true)]
    public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IGenerateObject
    {
        // Bound to the "OrderByUCClick" entry declared on the class; returns null when no order-by
        // user control is generated.
        [BaseDesignerNodeMethodImplementer("OrderByUCClick")]
        public string GenerateHeaderOrderByUCClickHandlerEvent()
        {
            StringBuilder stListener = null;
            BaseGridNode.GridType_Enum gridType;
            WebPanelDesignerSettings settings;

            if (ShouldGenerateOrderByUserControl())
            {
                stListener = new StringBuilder();
                // The new ordering is assigned before any refresh line is appended, so the emitted
                // refresh runs after OrderedBy already holds the selected value.
                stListener.AppendLine($"&{OrderedBy} = &{SelectedOrderBy}");

                // The saved-state copy requires both state saving and the order-by UI; it comes
                // after the line above, so it receives the new ordering.
                if (ShouldSaveGridState() && ShouldGenerateOrderByUI())
                {
                    stListener.AppendLine($"&{GridSettingsOrderedBy} = &{OrderedBy}");
                }

                gridType = this.GridType;
                // Part must be a FormDesignerPart; any other part type makes this cast throw
                // InvalidCastException.
                settings = ((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>();

                // For example, an EasyGrid with GridStyleOnOrderBy set to "GoToFirstPage" yields
                // three lines: the OrderedBy assignment, "&CurrentPage = 1" (using the CurrentPage
                // name), then the Refresh call.
                switch (gridType)
                {
                    // These grid types reset the page through the CurrentPage variable and always
                    // end with Refresh.
                    case GridType_Enum.EasyGrid:
                    case BaseGridNode.GridType_Enum.WithoutBaseTable:
                    case BaseGridNode.GridType_Enum.DataProviderGrid:
                        if (settings.GridStyleOnOrderBy == "GoToFirstPage")
                        {
                            stListener.AppendLine($"&{CurrentPage} = 1");
                        }
                        stListener.AppendLine($"{Grid}.Refresh()");
                        break;
                    // These types move to the first page with FirstPage instead of Refresh, so
                    // exactly one of the two calls is emitted.
                    case BaseGridNode.GridType_Enum.WithBaseTable:
                    case BaseGridNode.GridType_Enum.SDTGrid:
                        if (settings.GridStyleOnOrderBy == "GoToFirstPage")
                        {
                            stListener.AppendLine($"{Grid}.FirstPage()");
                        }
                        else
                        {
                            stListener.AppendLine($"{Grid}.Refresh()");
                        }
                        break;
                    // Any other grid type refreshes whatever the setting holds.
                    default:
                        stListener.AppendLine($"{Grid}.Refresh()");
                        break;
                }
				
				return stListener.ToString();
            }
            // When the control is not generated, null is returned rather than an empty string.
            return null;
        }

        [BaseDesignerNodeMethodImplementer("LoadAvailableColumns")]
        public string GenerateLoadAvailableColumns()
        {
            StringBuilder code = null;
            IEnumerable<AttributeNode> referencedAtt;
            IEnumerable<VariableNode> iVariables;
            IEnumerable<SDTVariableNode> sDTVariables;

            // Without runtime column selection, nothing is built and null is returned.
            if (GetAllowRuntimeColumnSelectionValue())
            {
                code = new StringBuilder();
                // Splits the hideable columns into three sequences, attributes, plain variables
                // and SDT variables, which are emitted in that order.
                GetHideableColumns(out referencedAtt, out iVariables, out sDTVariables);
                // The as-cast gives null when the root is not a WebFormNode, and the next line
                // would then throw NullReferenceException.
                WebFormNode webForm = this.Part.RootNode as WebFormNode;
                // The collection is reassigned to a new instance before any item is added, so the
                // generated list starts empty each time it runs.
                code.AppendLine($"&{webForm.GridColumns} = new()");
                foreach (AttributeNode att in referencedAtt)
                {
                    code.AppendLine($"&{webForm.GridColumn} = new()");
                    // Attributes use their bare name here; variables get an "&" prefix and SDT
                    // variables an "SDT:" prefix, which keeps the three kinds distinct within one
                    // collection.
                    code.AppendLine($"&{webForm.GridColumn}.AttributeName = !\"{att.Name}\"");
                    // AsStringLiteral turns the description into a literal for the generated code
                    // instead of pasting raw text.
                    code.AppendLine($"&{webForm.GridColumn}.ColumnTitle = {att.GetTextualDescription().AsStringLiteral()}");
                    code.AppendLine($"&{webForm.GridColumn}.ShowAttribute = {att.IsHideableOnRun()}");
                    // Every column emits the same five lines: create the item, set its name, title
                    // and visibility, then add it.
                    code.AppendLine($"&{webForm.GridColumns}.Add(&{webForm.GridColumn})");
                }

                foreach (VariableNode varNode in iVariables)
                {
                    code.AppendLine($"&{webForm.GridColumn} = new()");
                    // For example, a variable named Total produces AttributeName = !"&Total".
                    code.AppendLine($"&{webForm.GridColumn}.AttributeName = !\"&{varNode.Name}\"");
                    // Variables take their title from metadata description, not the textual
                    // description used for attributes.
                    code.AppendLine($"&{webForm.GridColumn}.ColumnTitle = {varNode.GetMetadataDescription().AsStringLiteral()}");
                    code.AppendLine($"&{webForm.GridColumn}.ShowAttribute = {varNode.IsHideableOnRun()}");
                    code.AppendLine($"&{webForm.GridColumns}.Add(&{webForm.GridColumn})");
                }

                foreach (SDTVariableNode sdtVariable in sDTVariables)
                {
                    code.AppendLine($"&{webForm.GridColumn} = new()");
                    // An SDT variable named Items produces AttributeName = !"SDT:Items".
                    code.AppendLine($"&{webForm.GridColumn}.AttributeName = !\"SDT:{sdtVariable.Name}\"");
                    // SDT columns use GetTitle for the displayed title.
                    code.AppendLine($"&{webForm.GridColumn}.ColumnTitle = {sdtVariable.GetTitle().AsStringLiteral()}");
                    code.AppendLine($"&{webForm.GridColumn}.ShowAttribute = {sdtVariable.IsHideableOnRun()}");
                    code.AppendLine($"&{webForm.GridColumns}.Add(&{webForm.GridColumn})");
                }
                return code.ToString();
            }
            // Null is returned when runtime column selection is off.
            return null;
        }
    }
}
