/*
 * Generates script text for a grid node's order-by change handler and for the list of columns a
 * user can show or hide at run time. Each generator checks a feature flag first and returns null
 * when that feature is off. The code text is built by formatting names returned by Get into
 * assignment and call lines. The class-level attributes declare the variables, controls and
 * methods those names refer to.
 */
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using System.Text;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using System.Collections.Generic;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ModelJSon;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Newtonsoft.Json;
using Jalnora.Udm.Framework;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
		// Each VariableDef, ControlDef and MethodDef declares an item whose naming template
		// contains {InternalName}. This way, two grids on the same form produce distinct names.
		[VariableDef("GridTotal", visibility: VariableVisibilityType_Enum.None, naming: "GridTotal_{InternalName}", bdc: true)]
	    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
		[VariableDef("GridTotals", visibility: VariableVisibilityType_Enum.None, naming: "GridTotals_{InternalName}", bdc: true)]
		[VariableDef("GridOrders", visibility: VariableVisibilityType_Enum.None, naming: "GridOrders_{InternalName}", bdc: true)]
		[ControlDef("ColumnFilterSections", visibility: ControlVisibilityType_Enum.None, naming: "ColumnFilterSections_{InternalName}")]
		[VariableDef("SelectedOrderBy", visibility: VariableVisibilityType_Enum.None, naming: "SelectedOrderBy_{InternalName}", bdc: true)]
		[VariableDef("GridOrder", visibility: VariableVisibilityType_Enum.None, naming: "GridOrder_{InternalName}", bdc: true)]
		[VariableDef("GridColumns", visibility: VariableVisibilityType_Enum.None, naming: "GridColumns_{InternalName}", bdc: true)]
		[VariableDef("ErrorMesasge", visibility: VariableVisibilityType_Enum.None, naming: "ExcelErr_{InternalName}", bdc: true)]
		[VariableDef("GridColumn", visibility: VariableVisibilityType_Enum.None, naming: "GridColumn_{InternalName}", bdc: true)]
		[VariableDef("ExcelFileName", visibility: VariableVisibilityType_Enum.None, naming: "ExcelFileName_{InternalName}", bdc: true)]
		[ControlDef("ExportControl", visibility: ControlVisibilityType_Enum.None, naming: "Export_{InternalName}",isControl:false)]
		[MethodDef("HideShowColumns", type: MethodType_Enum.Subroutine, visibility: MethodVisibilityType_Enum.None, naming: "'E_HideShowColumns({InternalName})'", generate: true)]
		[MethodDef("OnLineActivateSubroutine", type: MethodType_Enum.Subroutine, visibility: MethodVisibilityType_Enum.Public, naming: "'U_OnLineActivate({InternalName})'", generate: true)]
		[MethodDef("OnLineActivateEvent", type: MethodType_Enum.Event, visibility: MethodVisibilityType_Enum.None, naming: "{InternalName}.OnLineActivate", generate: true)]
		[MethodDef("SelectColumns", type: MethodType_Enum.Event, visibility: MethodVisibilityType_Enum.None, naming: "'E_SelectColumns({InternalName})'", generate: true)]
		[MethodDef("OrderByUCClick", type: MethodType_Enum.Event, visibility: MethodVisibilityType_Enum.None, naming: "OrderByUC_{InternalName}.OrderByChanged", generate: true)]
		[ControlDef("OrderByUC", visibility: ControlVisibilityType_Enum.None, naming: "OrderByUC_{InternalName}")]
		[ControlDef("GridTotalsUC", visibility: ControlVisibilityType_Enum.None, naming: "GridTotalsUC_{InternalName}")]
		[ControlDef("GridFiltersUC", visibility: ControlVisibilityType_Enum.None, naming: "GridFiltersUC_{InternalName}")]
		[MethodDef("ExportEvent", type: MethodType_Enum.Event, visibility: MethodVisibilityType_Enum.None, naming: "'Export_{InternalName}'", generate: true)]
		[MethodDef("SwitchToGridView", type: MethodType_Enum.Event, visibility: MethodVisibilityType_Enum.Private, naming: "'ToggleContentView_{InternalName}'", generate: true)]
		[ControlDef("SelectColumns", visibility: ControlVisibilityType_Enum.None, naming: "SELDAZOSelectColumns{InternalName}")]
	public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IGenerateObject
	{
		// Emits the body of the OrderByUC OrderByChanged event. It copies the selected order into
		// the ordered-by variable, then either refreshes the grid or jumps to its first page,
		// depending on grid type and the GoToFirstPage setting.
		[BaseDesignerNodeMethodImplementer("OrderByUCClick")]
		public string GenerateHeaderOrderByUCClickHandlerEvent()
		{
			// No order-by control means no handler body, so null is returned rather than an empty
			// string.
			if (ShouldGenerateOrderByUserControl())
			{
				StringBuilder handlerBody = new StringBuilder();
				GridType_Enum gridType = this.GridType;
				// Settings are read from the owning part on every call, so a changed GoToFirstPage
				// takes effect at the next generation.
				WebPanelDesignerSettings settings = Part.GetSettingsProperties<WebPanelDesignerSettings>();
				handlerBody.AppendLine(string.Format("&{0} = &{1}", this.Get("OrderedBy"), this.Get("SelectedOrderBy")));
				// SDT grids that also show the order-by UI keep a second copy of the order in the
				// grid settings. It is assigned after OrderedBy so it receives the new value.
				if (gridType == GridType_Enum.SDTGrid && ShouldGenerateOrderByUI())
				{
					handlerBody.AppendLine(string.Format("&{0} = &{1}", this.Get("GridSettingsOrderedBy"), this.Get("OrderedBy")));
				}
				// The default enum value is handled the same way as WithoutBaseTable and
				// DataProviderGrid. These types page through a CurrentPage variable, so going to
				// the first page means setting it to 1 before Refresh.
				if (gridType == default(GridType_Enum) || gridType == GridType_Enum.WithoutBaseTable || gridType == GridType_Enum.DataProviderGrid)
				{
					if (settings.GoToFirstPage)
					{
						handlerBody.AppendLine(string.Format("&{0} = 1", this.Get("CurrentPage")));
					}
					handlerBody.AppendLine(string.Format("{0}.Refresh()", this.Get("Grid")));
				}
				else if ((gridType == GridType_Enum.WithBaseTable || gridType == GridType_Enum.SDTGrid) && settings.GoToFirstPage)
				{
					handlerBody.AppendLine(string.Format("{0}.FirstPage()", this.Get("Grid")));
				}
				else
				{
					handlerBody.AppendLine(string.Format("{0}.Refresh()", this.Get("Grid")));
				}
				return handlerBody.ToString();
			}
			return null;
		}

		// Emits code that rebuilds the GridColumns collection with one entry per hideable column.
		// Attributes come first, then variables, then SDT fields, and that order carries into the
		// collection.
		[BaseDesignerNodeMethodImplementer("LoadAvailableColumns")]
		public string GenerateLoadAvailableColumns()
		{
			if (GetAllowRuntimeColumnSelectionValue())
			{
				IEnumerable<AttributeNode> gridAttributes;
				IEnumerable<VariableNode> gridVariables;
				IEnumerable<SDTVariableNode> sdtVariables;
				// GetHideableColumns fills three separate sequences, one per column kind, which
				// the loops below consume in turn.
				GetHideableColumns(out gridAttributes, out gridVariables, out sdtVariables);
				// Column variable names are resolved through the parent web form node, not the
				// grid itself.
				WebFormNode webFormModel = ParentObject.Part as WebFormNode;
				StringBuilder sb = new StringBuilder();

				// The collection is recreated before adding, so repeated runs do not accumulate
				// duplicate entries.
				sb.AppendLine(string.Format("&{0} = new()", webFormModel.Get("GridColumns")));
				foreach (var gridAttribute in gridAttributes)
				{
					sb.AppendLine(string.Format("&{0} = new()", webFormModel.Get("GridColumn")));
					// An attribute column is keyed by its bare attribute name. ShowAttribute then
					// takes its initial value from HideableAttribute.
					sb.AppendLine(string.Format("&{0}.AttributeName = !\"{1}\"", webFormModel.Get("GridColumn"), gridAttribute.AttName));
					sb.AppendLine(string.Format("&{0}.ColumnTitle = {1}", webFormModel.Get("GridColumn"), gridAttribute.Name.ToH()));
					sb.AppendLine(string.Format("&{0}.ShowAttribute = {1}", webFormModel.Get("GridColumn"), gridAttribute.HideableAttribute ? "True" : "False"));
					sb.AppendLine(string.Format("&{0}.Add(&{1})", webFormModel.Get("GridColumns"), webFormModel.Get("GridColumn")));
				}

				foreach (var gridVariable in gridVariables)
				{
					sb.AppendLine(string.Format("&{0} = new()", webFormModel.Get("GridColumn")));
					// Variable keys are prefixed with an ampersand, so a variable named Total
					// becomes !"&Total" and cannot clash with an attribute named Total.
					sb.AppendLine(string.Format("&{0}.AttributeName = !\"&{1}\"", webFormModel.Get("GridColumn"), gridVariable.Name));
					sb.AppendLine(string.Format("&{0}.ColumnTitle = {1}", webFormModel.Get("GridColumn"), gridVariable.Title.ToH()));
					sb.AppendLine(string.Format("&{0}.ShowAttribute = {1}", webFormModel.Get("GridColumn"), gridVariable.HideableVariableField ? "True" : "False"));
					sb.AppendLine(string.Format("&{0}.Add(&{1})", webFormModel.Get("GridColumns"), webFormModel.Get("GridColumn")));
				}

				foreach (var sdtVariable in sdtVariables)
				{
					sb.AppendLine(string.Format("&{0} = new()", webFormModel.Get("GridColumn")));
					// SDT fields are keyed with an "SDT:" prefix to keep them apart from both
					// attributes and variables.
					sb.AppendLine(string.Format("&{0}.AttributeName = !\"SDT:{1}\"", webFormModel.Get("GridColumn"), sdtVariable.AttName));
					sb.AppendLine(string.Format("&{0}.ColumnTitle = {1}", webFormModel.Get("GridColumn"), sdtVariable.Title.ToH()));
					sb.AppendLine(string.Format("&{0}.ShowAttribute = {1}", webFormModel.Get("GridColumn"), sdtVariable.HideableSDT ? "True" : "False"));
					sb.AppendLine(string.Format("&{0}.Add(&{1})", webFormModel.Get("GridColumns"), webFormModel.Get("GridColumn")));
				}

				return sb.ToString();

			}

			// When runtime column selection is off, null is returned and no load code is
			// generated.
			return null;
		}
	}
}
