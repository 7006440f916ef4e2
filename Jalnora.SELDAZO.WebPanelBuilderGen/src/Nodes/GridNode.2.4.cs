/*
 * Produces the web form markup for a grid node and the settings that go with it. GridWebForm
 * builds a property dictionary from the designer settings and the node's flags, emits the grid and
 * its columns, and can wrap the grid in a one-row container table that also holds a check-all
 * variable and an order-by user control. KeepUserParameters keeps user parameters for two event
 * methods. GetRuntimeColumnSelectionAbstractWebForm emits an image that triggers column selection.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;

using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.GridColumns;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

using BasePart = Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Every method, control and variable template below embeds {InternalName}, so the generated
    // names can differ from one grid to another.
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons),
                InternalNameVisible = true,
                InternalNameDescription = "Name",
                CaptionProperties = "InternalName",
                ManagesChildrenSet = true)]
    [MethodDef("SwitchToGridView", MethodType_Enum.Variable, MethodVisibilityType_Enum.Protected, "'ToggleContentView_{InternalName}'", true)]
    [ControlDef("SelectColumns", ControlType_Enum.LiteralText, ControlVisibilityType_Enum.Public, "K2BSelectColumns{InternalName}", false)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Function, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Variable, MethodVisibilityType_Enum.Public, "{InternalName}.OnLineActivate", true)]
    [ControlDef("ExtendedGridUC", ControlType_Enum.LiteralText, ControlVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}", false)]
    [ControlDef("ExportToCsvControl", ControlType_Enum.LiteralText, ControlVisibilityType_Enum.Public, "ExportToCsv_{InternalName}", false)]
    [ControlDef("ImportFromCsvCtl", ControlType_Enum.LiteralText, ControlVisibilityType_Enum.Public, "ImportFromCsvControl_{InternalName}", false)]
    [ControlDef("OrderByUC", ControlType_Enum.LiteralText, ControlVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}", false)]
    [ControlDef("ExportControl", ControlType_Enum.LiteralText, ControlVisibilityType_Enum.Public, "Export_{InternalName}", false)]
    [MethodDef("ApplyGridConfiguration", MethodType_Enum.Function, MethodVisibilityType_Enum.Public, "'E_ApplyGridConfiguration({InternalName})'", true)]
    [MethodDef("ExportEvent", MethodType_Enum.Variable, MethodVisibilityType_Enum.Public, "'Export_{InternalName}'", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Variable, MethodVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
    [MethodDef("ImportFromCsv", MethodType_Enum.Variable, MethodVisibilityType_Enum.Public, "'ImportFromCsv_{InternalName}'", true)]
    [MethodDef("ExportToCsvEvent", MethodType_Enum.Variable, MethodVisibilityType_Enum.Public, "'ExportToCsv_{InternalName}'", true)]
    [MethodDef("ColumnOrderChanged", MethodType_Enum.Variable, MethodVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.Function, MethodVisibilityType_Enum.Public, "'E_HideShowColumns({InternalName})'", true)]
    [MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Function, MethodVisibilityType_Enum.Public, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Variable, MethodVisibilityType_Enum.Public, "'E_SelectColumns({InternalName})'", true)]
    [VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Public, "SelectedColumnOrder_{InternalName}", true)]
    [VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Public, "GridMetadataActionGroup_{InternalName}", true)]
    [VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Public, "GridMetadataColumnGroup_{InternalName}", true)]
    [VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Public, "GridMetadataColumn_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Public, "GridOrders_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Public, "GridOrder_{InternalName}", true)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.LiteralText, ControlVisibilityType_Enum.Public, "ColumnFilterSections_{InternalName}", false)]
    [ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.LiteralText, ControlVisibilityType_Enum.Public, "FreezeColumnTitlesContainer_{InternalName}", false)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Public, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("GridMetadata", VariableVisibilityType_Enum.Public, "GridMetadata_{InternalName}", true)]
    [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Public, "FreezeColumnTitles_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.Public, "ExcelFileName_{InternalName}", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Public, "ExcelErr_{InternalName}", true)]
    public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
    {
        // Builds the grid markup in three steps: it fills the grid properties, opens the optional
        // container table, then emits the grid and closes the table. The open and close steps test
        // the same conditions, which keeps the table balanced.
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
            // The designer settings of the owning part supply the sorting flags and the CSS
            // classes for the container table and the check-all variable.
            WebPanelDesignerSettings webPanelFormDesignerSettings = ((BasePart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>();
            StringBuilder output = new StringBuilder();

            // The capacity of 2 is only a starting size, and both dictionaries grow as properties
            // are added.
            Dictionary<string, object> props = new Dictionary<string, object>(2);
            Dictionary<string, object> itemSelectedProps = new Dictionary<string, object>(2);

            // Row selection turns off column sorting whatever the settings say. It also gives the
            // ItemSelected column a fixed width of 20 with auto-resize off.
            if (ShouldIncludeRowSelection())
            {
                props.Add("Sortable", false);
                itemSelectedProps.Add("ColAutoResize", false);
                itemSelectedProps.Add("ColWidth", 20);
            }
            else if (webPanelFormDesignerSettings.DisableColumnsSorting)
            {
                // DisableColumnsSorting takes precedence, so sorting is off even when
                // EnableColumnsSorting is also set.
                props.Add("Sortable", false);
            }
            else
            {
                // With no row selection and no disable flag, sorting follows EnableColumnsSorting
                // directly.
                props.Add("Sortable", webPanelFormDesignerSettings.EnableColumnsSorting);
            }

            if (CustomRender != null)
            {
                // The custom renderer is passed by its full control name, not by the object.
                props.Add("SflRender", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.CreateControlFullName(CustomRender));
            }

            // AllowSelection is added in every case, even when it is false.
            props.Add("AllowSelection", AllowSelection);

            // Multiple-selection drag and drop forces both drag and drop on. Otherwise each is
            // added only when its own flag is set, and a flag that is off is left out rather than
            // added as false.
            if (HasMultipleSelectionDragAndDrop())
            {
                props.Add("AllowDrag", true);
                props.Add("AllowDrop", true);
            }
            else
            {
                if (AllowDrag)
                {
                    props.Add("AllowDrag", true);
                }
                if (AllowDrop)
                {
                    props.Add("AllowDrop", true);
                }
            }

            if (GridType == GridType_Enum.SDTGrid)
            {
                // An SDT grid gets the collection member it iterates over.
                props.Add("SdtColMember", GetSDTCollection());
            }

            if (BaseTrn != null && GridType == GridType_Enum.WithBaseTable)
            {
                // The base table is set only when a base transaction exists and the grid type is
                // WithBaseTable, and it is resolved through the owning part.
                props.Add("ControlBaseTable", ((BasePart)this.Part).IdentifyBaseTable(BaseTrn));
            }

            if (ShouldIncludeCheckAll() || ShouldGenerateOrderByUserControl())
            {
                // The table, row and first cell open here. If both check-all and order-by are
                // shown, the cells end up as check-all, then grid, then order-by. With order-by
                // only the grid cell comes first, and with check-all only the order-by cell is
                // left out.
                output.Append(WebForm.BeginTable(GetControlName("TableGridContainer"), webPanelFormDesignerSettings.TableGridContainerClass));
                output.Append(WebForm.BeginRow());
                output.Append(WebForm.BeginCell());

                if (ShouldIncludeCheckAll())
                {
                    // Check-all gets its own cell, and a new cell is opened for the grid that
                    // follows.
                    output.Append(WebForm.Variable(GetVariableName("CheckAll"), webPanelFormDesignerSettings.CheckAllClass));
                    output.Append(WebForm.EndCell());
                    output.Append(WebForm.BeginCell());
                }
            }

            // The grid gets its conditions, orders, row limit and the property dictionary built
            // above.
            output.Append(WebForm.BeginGrid(GetControlName("Grid"), Id.ToString(), conditions, orders, maxRows, HTMLSFL.BackColorStyle_Enum.Report, 1, 0, props));

            if (ShouldIncludeRowSelection())
            {
                // ItemSelected is emitted before the child columns, so it comes first in the
                // grid's markup. Its empty strings and the itemSelectedProps set earlier give it
                // the fixed 20-wide layout.
                output.Append(WebForm.GridVariable(GetVariableName("ItemSelected"), String.Empty, String.Empty, true, null, itemSelectedProps));
            }

            // Column markup comes from the GridColumnsNode child, which receives the same web form
            // part.
            output.Append(base.GetChildByType<GridColumnsNode>().WebForm(webFormPart));
            output.Append(WebForm.EndGrid());

            // This test repeats the opening condition, so each BeginTable is matched by EndTable.
            if (ShouldIncludeCheckAll() || ShouldGenerateOrderByUserControl())
            {
                if (ShouldGenerateOrderByUserControl())
                {
                    output.Append(WebForm.EndCell());
                    // The grid's cell is closed and a new cell holds the order-by control after
                    // the grid.
                    output.Append(WebForm.BeginCell());
                    // The GridOrders and SelectedOrderBy attributes carry the escaped "&amp;"
                    // before the variable name, so the markup refers to the variables rather than
                    // to literal text.
                    output.Append(String.Concat(new string[]
                    {
                        "<gxK2BOrderBy ControlName =\"", GetControlName("OrderByUC"),
                        "\" GridOrders=\"&amp;", GetVariableName("GridOrders"),
                        "\" SelectedOrderBy=\"&amp;", GetVariableName("SelectedOrderBy"),
                        "\" />"
                    }));
                }

                // This closes whichever cell was opened last: the grid's cell, or the order-by
                // cell when that control is present.
                output.Append(WebForm.EndCell());
                output.Append(WebForm.EndRow());
                output.Append(WebForm.EndTable());
            }

            return output.ToString();

        }

        // Returns true for OrderByUCClick and ColumnOrderChanged, both of which map to
        // ExtendedGridUC events. Every other method is decided by the base class.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool KeepUserParameters(MethodDefAttribute method)
        {
            if (method.Name == "OrderByUCClick" || method.Name == "ColumnOrderChanged")
            {
                return true;
            }

            return base.KeepUserParameters(method);
        }

        // Emits the column-selection image only when runtime column selection is allowed and the
        // grid is not an SDT grid. The image is looked up in the model under the fixed name
        // K2BSelectColumn, and its eventGX property names the SelectColumns method, so clicking it
        // raises that event.
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override String GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
        {
            Image image;
            Dictionary<string, object> props;

            if (GetAllowRuntimeColumnSelectionValue() && !IsSDTGrid())
            {
                image = (Image)KBObject.Get(webFormPart.Model, ObjClass.Image, new QualifiedName("K2BSelectColumn"));

                if (image != null)
                {
                    props = new Dictionary<string, object>();
                    props["eventGX"] = GetMethodName("SelectColumns");

                    return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(GetControlName("SelectColumns"), "K2BActionGridImage", image.Guid.ToString(), props);
                }
            }

            // Null is returned when selection is not allowed, when the grid is an SDT grid, or
            // when the model has no such image.
            return null;
        }
    }
}
