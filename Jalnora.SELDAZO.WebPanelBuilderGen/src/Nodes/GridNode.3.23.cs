/*
 * Produces the web-form markup for a grid node, and its attributes declare the controls, variables
 * and methods that belong to that grid. GridWebForm fills one dictionary with grid-level
 * properties and a second with properties for a row-selection variable column. It then emits the
 * grid and its child columns, wrapped when needed in a one-row layout table. That table has a
 * check-all cell before the grid and an order-by user control cell after it. KeepUserParameters
 * keeps user parameters for the order-by event, and GetRuntimeColumnSelectionAbstractWebForm adds
 * an optional column-chooser image wired to the SelectColumns event.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.BaseTypes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Properties.Attributes;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator.ControlGenerators;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Common.Helpers.Structure;
using Artech.Common.Extensions;
using Jalnora.SELDAZO.Common.Controls.PropertiesEditors;
using Jalnora.SELDAZO.Common.Properties;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The name templates embed {InternalName}, so each grid node gets its own control, variable
	// and method names; for a grid named Orders, the order-by control template reads
	// OrderByUC_Orders and its click event OrderByUC_Orders.OrderByChanged.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Container, ControlVisibilityType_Enum.InsideDataProvider, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[ControlDef("ExportControl", ControlType_Enum.Container, ControlVisibilityType_Enum.InsideDataProvider, "Export_{InternalName}", false)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.Container, ControlVisibilityType_Enum.InsideDataProvider, "ExportToCsv_{InternalName}", false)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.Container, ControlVisibilityType_Enum.InsideDataProvider, "ImportFromCsvControl_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.Container, ControlVisibilityType_Enum.InsideDataProvider, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.Container, ControlVisibilityType_Enum.InsideDataProvider, "OrderByUC_{InternalName}", false)]
	[ControlDef("OverflowMenuUC", ControlType_Enum.Container, ControlVisibilityType_Enum.InsideDataProvider, "OverflowMenuUC_{InternalName}", false)]
	[ControlDef("GridFiltersUC", ControlType_Enum.Container, ControlVisibilityType_Enum.InsideDataProvider, "GridFiltersUC_{InternalName}", false)]
	[ControlDef("GridTotalsUC", ControlType_Enum.Container, ControlVisibilityType_Enum.InsideDataProvider, "GridTotalsUC_{InternalName}", false)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.InsideTransaction, "GridOrders_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.InsideTransaction, "GridOrder_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.InsideTransaction, "SelectedOrderBy_{InternalName}", true)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.UserControl, MethodVisibilityType_Enum.InsideDataProvider, "'E_ApplyGridConfiguration({InternalName})'", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.InsideDataProvider, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.UserControl, MethodVisibilityType_Enum.InsideDataProvider, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.InsideParent, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.InsideDataProvider, "'ImportFromCsv_{InternalName}'", true)]
	[ControlDef("SelectColumns", ControlType_Enum.Container, ControlVisibilityType_Enum.InsideDataProvider, "SELDAZOSelectColumns{InternalName}", false)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.InsideDataProvider, "'E_SelectColumns({InternalName})'", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.InsideTransaction, "GridColumn_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.InsideTransaction, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.InsideTransaction, "GridColumns_{InternalName}", true)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.InsideTransaction, "GridTotal_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.InsideTransaction, "GridTotals_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.InsideTransaction, "ExcelFileName_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.InsideTransaction, "ExcelErr_{InternalName}", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.InsideDataProvider, "'Export_{InternalName}'", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.InsideDataProvider, "'ExportToCsv_{InternalName}'", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.UserControl, MethodVisibilityType_Enum.InsideDataProvider, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.UserControl, MethodVisibilityType_Enum.InsideTransaction, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.InsideDataProvider, "{InternalName}.OnLineActivate", true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject
	{
        // The result is one markup string built in order: an optional opening layout table, then
        // BeginGrid, then an optional ItemSelected column, then the child columns and EndGrid,
        // then the optional order-by cell and table close. The orders, conditions and maxRows
        // arguments go unchanged to BeginGrid, together with a fixed uniform back-color style and
        // the values 1 and 0.
        protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
            WebPanelDesignerSettings settings = this.Part.GetSettingsProperties<WebPanelDesignerSettings>();
            StringBuilder stringBuilder = new StringBuilder();
            // dictionary holds the properties of the grid itself; dictionary2 holds those of the
            // ItemSelected variable column and is only filled, and used, when row selection is
            // included.
            Dictionary<string, object> dictionary = new Dictionary<string, object>(2);
            Dictionary<string, object> dictionary2 = new Dictionary<string, object>(2);

            // Row selection takes precedence over the sorting settings: the grid is never sortable
            // then, and the selection column gets a fixed width of 20 with auto-resize off.
            if (this.ShouldIncludeRowSelection())
            {
                dictionary.Add("Sortable", false);
                dictionary2.Add("ColAutoResize", false);
                dictionary2.Add("ColWidth", 20);
            }
            else if (settings.DisableSorting)
            {
                dictionary.Add("Sortable", false);
            }
            else
            {
                // Only when there is no row selection and DisableSorting is false does the
                // settings' Sortable value decide.
                dictionary.Add("Sortable", settings.Sortable);
            }

            if (base.CustomRender != null)
            {
                // SflRender is added only when a custom render is set, and it carries that entry's
                // selected name.
                dictionary.Add("SflRender", base.CustomRender.SelectedEntryName);
            }
            dictionary.Add("AllowSelection", base.AllowSelection);

            // Multiple-selection drag and drop forces both AllowDrag and AllowDrop on. Otherwise
            // each flag follows its own base property, and a false flag leaves its key out of the
            // dictionary rather than setting it to false.
            if (this.HasMultipleSelectionDragAndDrop())
            {
                dictionary.Add("AllowDrag", true);
                dictionary.Add("AllowDrop", true);
            }
            else
            {
                if (base.AllowDrag)
                {
                    dictionary.Add("AllowDrag", true);
                }
                if (base.AllowDrop)
                {
                    dictionary.Add("AllowDrop", true);
                }
            }

            // Only the grid type selects the extra source key: an SDT grid passes its collection
            // member, and a base-table grid passes its table name, but only when a base
            // transaction exists.
            if (this.GridType == GridType_Enum.SDTGrid)
            {
                dictionary.Add("SdtColMember", base.GetSDTCollection());
            }
            if (base.BaseTrn != null && this.GridType == GridType_Enum.WithBaseTable)
            {
                dictionary.Add("ControlBaseTable", base.BaseTrn.GetNameOrTableNameByType(this.Part.ChildrenSet));
            }

            // The layout table opens when either extra is needed. With check-all, the first cell
            // holds the check-all control and a second cell is opened for the grid. With only the
            // order-by control, the grid sits in the first cell.
            if (this.ShouldGenerateCheckAllHtml() || this.ShouldGenerateOrderByUserControl())
            {
                stringBuilder.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTable(this.GetControlName("TableGridContainer"), settings.GridContainerClass));
                stringBuilder.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginRow());
                stringBuilder.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginCell());
                if (this.ShouldGenerateCheckAllHtml())
                {
                    stringBuilder.Append(GenerateHtmlForCheckAll(this.GetVariableName("CheckAll"), settings.CheckAllIcon));
                    stringBuilder.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndCell());
                    stringBuilder.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginCell());
                }
            }

            // The ControlBaseTABLE value goes into BeginGrid as text, while the ControlBaseTable
            // property set above is only passed when the grid has a base table.
            stringBuilder.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginGrid(this.GetControlName("Grid"), base.ControlBaseTABLE.ToString(), conditions, orders, new int?(maxRows), new HTMLSFL.BackColorStyle_Enum?(HTMLSFL.BackColorStyle_Enum.Uniform), new int?(1), new int?(0), dictionary));
            // This repeats the test that filled dictionary2, so the ItemSelected variable column
            // comes before every column produced by the child GridColumnsNode.
            if (this.ShouldIncludeRowSelection())
            {
                stringBuilder.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(this.GetVariableName("ItemSelected"), string.Empty, string.Empty, new bool?(true), null, dictionary2));
            }
            stringBuilder.Append(base.GetChildByType<GridColumnsNode>().GenerateWebForm(webFormPart));
            stringBuilder.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndGrid());

            // The closing test matches the opening one at the top, so the table, row and cell tags
            // stay balanced in every combination of check-all and order-by.
            if (this.ShouldGenerateCheckAllHtml() || this.ShouldGenerateOrderByUserControl())
            {
                // The order-by control gets a cell of its own after the grid cell, so it appears
                // to the right of the grid.
                if (this.ShouldGenerateOrderByUserControl())
                {
                    stringBuilder.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndCell());
                    stringBuilder.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginCell());
                    // Each "&amp;" is the escaped "&" that marks a variable reference in the
                    // control's attribute values, pointing at this grid's GridOrders and
                    // SelectedOrderBy variables.
                    stringBuilder.Append("<gxSELDAZOOrderBy ControlName =\"" + this.GetControlName("OrderByUC") + "\" GridOrders=\"&amp;" + this.GetVariableName("GridOrders") + "\" SelectedOrderBy=\"&amp;" + this.GetVariableName("SelectedOrderBy") + "\" />");
                }
                // This closes whichever cell is open last: the order-by cell when present,
                // otherwise the grid cell.
                stringBuilder.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndCell());
                stringBuilder.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndRow());
                stringBuilder.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
            }

            return stringBuilder.ToString();
        }

        // For the order-by event (OrderByUCClick), user parameters are always kept. Every other
        // method defers to the base class.
        public override bool KeepUserParameters(MethodDefAttribute method)
        {
            if (!(method.Name == "OrderByUCClick"))
            {
                return base.KeepUserParameters(method);
            }
            return true;
        }

        // Returns markup for the column-chooser image, or null when none should appear: run-time
        // column selection is off, the columns come from the style, or the image object
        // "SELDAZOSelectColumn" is missing from the knowledge base.
        protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
        {
            if (!this.GetAllowRuntimeColumnSelectionValue())
            {
                return null;
            }
            if (this.AreColumnsDefinedByStyle())
            {
                return null;
            }
            Jalnora.Genexus.Common.Objects.Image image = (Jalnora.Genexus.Common.Objects.Image)Root.GetAnother(webFormPart.ChildrenSet, Jalnora.Genexus.Common.ObjClass.Image, new Jalnora.Architecture.Common.Objects.QualifiedName("SELDAZOSelectColumn"));
            if (image == null)
            {
                return null;
            }
            Dictionary<string, object> dictionary = new Dictionary<string, object>();
            // The eventGX entry links a click on the image to the SelectColumns method declared in
            // the attributes, whose event text reads 'E_SelectColumns({InternalName})'.
            dictionary["eventGX"] = this.RegisterInEvent("SelectColumns");
            // GetControlName("SelectColumns") resolves the SelectColumns control definition, so
            // the image name follows the template SELDAZOSelectColumns{InternalName}, and it is
            // styled with the SELDAZOActionGridImage class.
            return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(this.GetControlName("SelectColumns"), "SELDAZOActionGridImage", image.Name, dictionary);
        }
    }
}
