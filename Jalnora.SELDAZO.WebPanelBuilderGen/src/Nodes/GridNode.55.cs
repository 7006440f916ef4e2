/*
 * Describes a grid element for a generated web panel and turns it into web form markup. The class
 * attributes declare the variables, controls, events and subroutines that belong to each grid, and
 * each name template has {InternalName} replaced by the grid's own name. Designer-facing overrides
 * decide which properties are visible and supply default values. GridWebForm builds the grid tag
 * from panel settings and the grid's own flags, and adds a wrapper table around it when a
 * check-all variable or an order-by control must sit beside the grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Properties;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;

using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

using MethodDefAttribute = Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute;
using MethodType_Enum = Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum;
using MethodVisibilityType_Enum = Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Name templates such as "GridFiltersUC_{InternalName}" give a grid with InternalName "Grid1"
	// the control name "GridFiltersUC_Grid1", so several grids on one panel do not clash.
	[ControlDef("GridFiltersUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Both, "GridFiltersUC_{InternalName}", false)]
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Both, "ExcelErr_{InternalName}")]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Both, "ExcelFileName_{InternalName}")]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.Both, "GridTotal_{InternalName}")]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Both, "GridColumns_{InternalName}")]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.Both, "GridTotals_{InternalName}")]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Both, "GridColumn_{InternalName}")]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Both, "'Export_{InternalName}'")]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.GeneratedOnly, "'ToggleContentView_{InternalName}'")]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Both, "'E_SelectColumns({InternalName})'")]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Both, "OrderByUC_{InternalName}.OrderByChanged")]
	[ControlDef("GridTotalsUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Both, "GridTotalsUC_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Both, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Both, "SELDAZOSelectColumns{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Both, "OrderByUC_{InternalName}", false)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Both, "SelectedOrderBy_{InternalName}")]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Both, "GridOrder_{InternalName}")]
	[ControlDef("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Both, "Export_{InternalName}", false)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.NotGenerated, "'U_OnLineActivate({InternalName})'")]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Both, "'E_HideShowColumns({InternalName})'")]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Both, "GridOrders_{InternalName}")]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Both, "{InternalName}.OnLineActivate")]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
	{
		// Decides visibility for a few grid-specific properties, each tied to another property or
		// condition, and leaves every other property to the base class.
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// The online-activate event option is only shown when the same property bag has
			// AllowSelection set to true.
			if (propertyName == "GenerateOnLineActivateEvent")
				return propertyBag.GetPropertyValue<bool>("AllowSelection");

			if (propertyName == "ExportLayout" || propertyName == "GeneratedExportObjectName" || propertyName == "ExportCondition")
				return ShouldGenerateExport();

			if (propertyName == "Export")
				return IsExportSupported();

			// A custom render is only offered when the grid's parent panel is a WebFormNode.
			if(propertyName == "CustomRender")
				return ParentPanel is WebFormNode;

			return base.IsVisibleProperty(propertyName, propertyBag);
		}

		// Returns true when this override has settled the default, even when the settled value is
		// null. Returning false or deferring lets the base class handle the property.
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;

			if (propertyName == "AllowRuntimeColumnSelection")
			{
				// The default for runtime column selection comes from the generator settings of
				// the current knowledge base model, not from the grid itself.
				value = WebPanelBuilderGenerator.GetSettings(this.GetDesigner().KBModel).AllowRuntimeColumnSelection;
				return true;
			}

			if(propertyName=="ExportLayout")
			{
				// When no default export layout exists, the default stays null. The method still
				// returns true, so the base class is not asked for this property.
				value = null;

				if (WebPanelBuilderGenerator.GetDefaultExportLayout() != null)
					value = new KBObjectReference(WebPanelBuilderGenerator.GetDefaultExportLayout());

				return true;
			}

			if (propertyName == "GeneratedExportObjectName")
			{
				// For an object named "Customers" and a grid "Grid1", gridName is
				// "CustomersGrid1". A suggested template "Export<ObjectName>" would then give
				// "ExportCustomersGrid1".
				string gridName = this.KBObject.Name + this.InternalName;
				value = WebPanelBuilderGenerator.GetExportObjectSuggestedName().Replace("<ObjectName>", gridName);
				return true;
			}

			if (value != null)
				return value != null;

			return base.GetDefaultValue(propertyName, properties, out value);
		}

		// Creates a selection summary child named InternalName + "_SelectionSummary" and sets it
		// to render as a grid. It then adds one summary field for each grid item, linked by the
		// item's identifier.
		internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
		{
			SelectionSummaryNode selectionSummary;
			selectionSummary = new SelectionSummaryNode(this, this.GetDesigner());
			selectionSummary.SetName(this.InternalName + "_SelectionSummary");
			this.Add(selectionSummary);

			selectionSummary.Render = SelectionSummaryNode.GridSummaryRender_Enum.Grid;
			
			foreach (IGridItem gridItem in this.GridItems)
			{
				SelectionSummaryFieldNode selectionSummaryField;
				selectionSummaryField = new SelectionSummaryFieldNode(selectionSummary, this.GetDesigner());
				selectionSummaryField.DataItemIdentifier = gridItem.Identifier;
				selectionSummary.Add(selectionSummaryField);
			}

			return selectionSummary;
		}

		// Nested grids never need a grid key. Other grids need one when any column action has
		// Confirm="Conditional" or when the new row selection is generated.
		internal override bool NeedGenerateGridKey
		{
			get
			{
				if (IsNestedGrid)
					return false;
				else				
					return this.GetChildByType<GridColumnsNode>().SelectElements(".//Action[@Confirm = \"Conditional\"]").Count() > 0 || ShouldGenerateNewRowSelection();
			}
		}

		// Panels whose parent is a WebFormNode never get the new check-all. Otherwise check-all is
		// needed for a multi-row page or a multiple-row list with check-all. The validCheckAll
		// output is not consulted.
		public override bool ShouldGenerateNewCheckAll()
		{
			if (ParentPanel is WebFormNode)
				return false;
			else
			{
				bool validCheckAll, multipleRowListWithCheckAll, multiRowPage;
				HasMultirrow(out validCheckAll, out multipleRowListWithCheckAll, out multiRowPage);

				return multiRowPage || multipleRowListWithCheckAll;
			}
		}

		// The BusinessAnalysisViewNode child type is removed from the allowed children when the
		// view is not supported for this grid.
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			if (!BusinessAnalysisViewNode.IsSupported(this))
				return base.GetSupportChildsTypes().Where(c => c != typeof(BusinessAnalysisViewNode));
			else
				return base.GetSupportChildsTypes();
		}

		// Returns an empty string when runtime column selection is off. Otherwise it returns an
		// image control bound to the SelectColumns event.
		protected override string getRuntimeColumnSelectionWebForm(WebFormPart webFormPart)
		{
			if (!this.AllowRuntimeColumnSelection)
				return string.Empty;

			Image imgBase = WebPanelBuilderGenerator.GetImage(this.GetDesigner().KBModel, "SELDAZOSelectColumn");
			return WebLayoutHelper.Image(WebPanelBuilderGenerator.GetControlName(this, "SelectColumns"), "SELDAZOActionGridImage", imgBase.Guid.ToString(), WebPanelBuilderGenerator.GetEventName(this, "SelectColumns"));
		}

		// Builds the grid markup. Settings and the grid's own flags become grid attributes, and
		// the grid is optionally wrapped in a one-row table with extra cells.
		protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			WebPanelDesignerSettings settingsProperties = this.GetDesigner().GetSettingsProperties<WebPanelDesignerSettings>();
			StringBuilder sbWebForm = new StringBuilder();
			
			Dictionary<string, object> gridAttributes = new Dictionary<string, object>(2);
			var GridRowSelectionVariable = new Dictionary<string, object>(2);
			
			// Sorting priority is row selection first (always unsortable), then
			// DisableGridSorting, then the GridSortable setting. The row-selection column also
			// gets a fixed width of 20 with auto-resize off.
			if (this.ShouldIncludeRowSelection())
			{
				gridAttributes.Add("Sortable", false);

				GridRowSelectionVariable.Add("ColAutoResize", false);
				GridRowSelectionVariable.Add("ColWidth", 20);
			}
			else if (settingsProperties.DisableGridSorting)
				gridAttributes.Add("Sortable", false);
			else
				gridAttributes.Add("Sortable", settingsProperties.GridSortable);

			if (this.CustomRender != null)
				gridAttributes.Add("SflRender", this.CustomRender.Value);

			gridAttributes.Add("AllowSelection", AllowSelection);

			// Multiple-selection drag-and-drop turns on both drag and drop. Without it, each flag
			// is copied on its own.
			if (this.HasMultipleSelectionDragAndDrop())
			{
				gridAttributes.Add("AllowDrag", true);
				gridAttributes.Add("AllowDrop", true);
			}
			else
			{
				if (this.AllowDrag)
					gridAttributes.Add("AllowDrag", true);

				if (this.AllowDrop)
					gridAttributes.Add("AllowDrop", true);
			}

			if (this.GridType == GridType_Enum.SDTGrid)
				gridAttributes.Add("SdtColMember", this.GetSDTCollection());

			// ControlBaseTable is only set for a grid with a base table whose base transaction is
			// known.
			if (this.BaseTrn != null && this.GridType == GridType_Enum.WithBaseTable)
				gridAttributes.Add("ControlBaseTable", this.BaseTrn.GetBaseTableName(this.GetDesigner().KBModel));

			// Cell layout: check-all and order-by give [CheckAll][Grid][OrderBy]. Only order-by
			// gives [Grid][OrderBy]. Only check-all gives [CheckAll][Grid].
			if (this.ShouldGenerateNewCheckAll() || this.ShouldGenerateOrderByUserControl())
			{
				sbWebForm.AppendLine(WebForm.BeginTable(WebPanelBuilderGenerator.GetControlName(this, "TableGridContainer"), settingsProperties.GridContainerClass));
				sbWebForm.AppendLine(WebForm.BeginRow());
				sbWebForm.AppendLine(WebForm.BeginCell());

				if (this.ShouldGenerateNewCheckAll())
				{
					sbWebForm.AppendLine(WebForm.Variable(WebPanelBuilderGenerator.GetVariableName(this, "CheckAll"), settingsProperties.CheckAllClass));
					sbWebForm.AppendLine(WebForm.EndCell());
					sbWebForm.AppendLine(WebForm.BeginCell());
				}
			}

			sbWebForm.AppendLine(WebForm.BeginGrid(WebPanelBuilderGenerator.GetControlName(this, "Grid"), this.Name.ToString(), conditions, orders, maxRows, HTMLSFL.BackColorStyle_Enum.Uniform, 1, 0, gridAttributes));

			// The ItemSelected variable is written before the column markup, so it becomes the
			// grid's first column.
			if (this.ShouldIncludeRowSelection())
				sbWebForm.AppendLine(WebForm.GridVariable(WebPanelBuilderGenerator.GetVariableName(this, "ItemSelected"), string.Empty, string.Empty, true, null, GridRowSelectionVariable));

			sbWebForm.AppendLine(this.GetChildByType<GridColumnsNode>().GetColumnsWebForm(webFormPart));
			sbWebForm.AppendLine(WebForm.EndGrid());

			// This repeats the opening condition so that the wrapper's row and table tags are
			// closed exactly when they were opened.
			if (this.ShouldGenerateNewCheckAll() || this.ShouldGenerateOrderByUserControl())
			{
				if (this.ShouldGenerateOrderByUserControl())
				{
					sbWebForm.AppendLine(WebForm.EndCell());
					sbWebForm.AppendLine(WebForm.BeginCell());
					// The order-by control is written as raw markup, so the ampersand before each
					// variable name is escaped as &amp; to stay valid inside the attribute value.
					sbWebForm.AppendLine("<gxSELDAZOOrderBy ControlName =\"" + WebPanelBuilderGenerator.GetControlName(this, "OrderByUC") + "\" GridOrders=\"&amp;" + WebPanelBuilderGenerator.GetVariableName(this, "GridOrders") + "\" SelectedOrderBy=\"&amp;" + WebPanelBuilderGenerator.GetVariableName(this, "SelectedOrderBy") + "\" />");
				}

				sbWebForm.AppendLine(WebForm.EndCell());
				sbWebForm.AppendLine(WebForm.EndRow());
				sbWebForm.AppendLine(WebForm.EndTable());
			}

			return sbWebForm.ToString();
		}

		// The OrderByUCClick event keeps the parameters the user wrote. Every other method follows
		// the base class rule.
		public override bool KeepUserParameters(MethodDefAttribute method)
		{
			if (WebPanelBuilderGenerator.GetMethodName(method) == "OrderByUCClick")
				return true;
			else
				return base.KeepUserParameters(method);
		}

		// Returns null when column selection is off, when the grid is nested, or when the
		// knowledge base has no "SELDAZOSelectColumn" image. In those cases the abstract layout
		// gets no select-columns icon.
		protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
		{
			if (!this.AllowRuntimeColumnSelection)
				return null;

			if (this.IsNestedGrid)
				return null;

			Image imgSelectColumns = (Image)webFormPart.KBModel.Objects.Get(ObjClass.Image, new QualifiedName("SELDAZOSelectColumn"));
			if (imgSelectColumns == null)
				return null;

			var properties = new Dictionary<string, object>();
			// Here the event name goes in through the properties dictionary under "eventGX",
			// instead of as a direct argument as in getRuntimeColumnSelectionWebForm.
			properties["eventGX"] = WebPanelBuilderGenerator.GetEventName(this, "SelectColumns");

			return WebLayoutHelper.Image(WebPanelBuilderGenerator.GetControlName(this, "SelectColumns"), "SELDAZOActionGridImage", imgSelectColumns.Guid.ToString(), properties);
		}
	}
}
