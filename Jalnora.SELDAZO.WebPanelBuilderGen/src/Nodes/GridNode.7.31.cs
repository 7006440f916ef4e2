/*
 * Defines a designer grid node whose class attributes declare the controls, variables and events
 * that generated panel code may reference, each name built from the node's InternalName.
 * GetVariables adds to the base variable list only the variables that active features need: the
 * order-by control, aggregations, column filters, and an export that is not sent in the HTTP
 * response. Columns walks the child node tree to collect the action columns that show a selection
 * control. ShowSelectColumsButton uses generation settings and the grid configuration to decide
 * whether a column chooser button is offered.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Design;
using Jalnora.SELDAZO.ObjectDesigner.Program;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.WWP;
using Artech.Genexus.Common.Objects.WWP;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Artech.Genexus.Common.Types;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The {InternalName} placeholder keeps generated identifiers unique per grid, so a grid named
	// Orders gets GridTotals_Orders and OrderByUC_Orders, and a second grid on the same panel does
	// not collide with it.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	[ControlDef("ColumnFilterSections", ControlType.ListView, visibility: ControlVisibilityType.SourceCode, name: "ColumnFilterSections_{InternalName}")]
	[ControlDef("OrderByUC", ControlType.ListView, visibility: ControlVisibilityType.SourceCode, name: "OrderByUC_{InternalName}")]
	[ControlDef("GridTotalsUC", ControlType.ListView, visibility: ControlVisibilityType.SourceCode, name: "GridTotalsUC_{InternalName}")]
	[ControlDef("GridFiltersUC", ControlType.ListView, visibility: ControlVisibilityType.SourceCode, name: "GridFiltersUC_{InternalName}")]
	[ControlDef("SelectColumns", ControlType.ListView, visibility: ControlVisibilityType.SourceCode, name: "K2BSelectColumns{InternalName}")]
	[ControlDef("ExportControl", ControlType.ListView, visibility: ControlVisibilityType.SourceCode, name: "Export_{InternalName}")]
	[VariableDef("SelectedOrderBy", VariableVisibilityType.SourceCode, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType.SourceCode, "GridTotals_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType.SourceCode, "GridOrders_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType.SourceCode, "GridColumns_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType.SourceCode, "GridColumn_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType.SourceCode, "GridOrder_{InternalName}", true)]
	[VariableDef("GridTotal", VariableVisibilityType.SourceCode, "GridTotal_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType.SourceCode, "ExcelErr_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType.SourceCode, "ExcelFileName_{InternalName}", true)]
	[MethodDef("HideShowColumns", type: MethodType.Property, visibility: MethodVisibilityType.SourceCode, name: "'E_HideShowColumns({InternalName})'", needAutoGeneration: true)]
	[MethodDef("OnLineActivateSubroutine", type: MethodType.Property, visibility: MethodVisibilityType.Designer, name: "'U_OnLineActivate({InternalName})'", needAutoGeneration: true)]
	[MethodDef("OnLineActivateEvent", type: MethodType.Event, visibility: MethodVisibilityType.SourceCode, name: "{InternalName}.OnLineActivate", needAutoGeneration: true)]
	[MethodDef("SelectColumns", type: MethodType.Event, visibility: MethodVisibilityType.SourceCode, name: "'E_SelectColumns({InternalName})'", needAutoGeneration: true)]
	[MethodDef("OrderByUCClick", type: MethodType.Event, visibility: MethodVisibilityType.SourceCode, name: "OrderByUC_{InternalName}.OrderByChanged", needAutoGeneration: true)]
	[MethodDef("ExportEvent", type: MethodType.Event, visibility: MethodVisibilityType.SourceCode, name: "'Export_{InternalName}'", needAutoGeneration: true)]
	[MethodDef("SwitchToGridView", type: MethodType.Event, visibility: MethodVisibilityType.Overridable, name: "'ToggleContentView_{InternalName}'", needAutoGeneration: true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IGenerateObject
	{
		// As an iterator this runs only when the caller enumerates, so the feature checks use the
		// state at that moment; base variables come first, then each conditional group in a fixed
		// order, and each FormVariable's key matches a VariableDef on the class.
		public override System.Collections.Generic.IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> GetVariables(VariablesPart varPart)
		{
			foreach (FormVariable variable in base.GetVariables(varPart))
			{
				yield return variable;
			}

			if (this.ShouldGenerateOrderByUserControl())
			{
				// The selected order key is plain VARCHAR; no length is set here.
				yield return new FormVariable(new Variable(varPart)
				{
					Type = eDBType.VARCHAR,
				}, "SelectedOrderBy");

				// The collection type is resolved by name from the model, and the next variable
				// uses the dotted path to its item type, giving a list variable plus one variable
				// for a single element.
				Variable gridOrders = new Variable(varPart);
				DataType.ParseInto(this.FormDesignerPart.Model, "K2BGridOrders", gridOrders);
				yield return new FormVariable(gridOrders, "GridOrders");

				Variable gridOrder = new Variable(varPart);
				DataType.ParseInto(this.FormDesignerPart.Model, "K2BGridOrders.K2BGridOrdersItem", gridOrder);
				yield return new FormVariable(gridOrder, "GridOrder");
			}

			// Totals and their per-column item are emitted together, only when
			// GridContainsAggregations is true.
			if (GridContainsAggregations())
			{
				Variable gridTotals = new Variable(varPart);
				DataType.ParseInto(this.FormDesignerPart.Model, "K2BGridTotals", gridTotals);
				yield return new FormVariable(gridTotals, "GridTotals");

				Variable gridTotal = new Variable(varPart);
				DataType.ParseInto(this.FormDesignerPart.Model, "K2BGridTotals.Column", gridTotal);
				yield return new FormVariable(gridTotal, "GridTotal");
			}

			if (GridContainsColumnFilters())
			{
				Variable gridColumns = new Variable(varPart);
				DataType.ParseInto(this.FormDesignerPart.Model, "K2BGridColumnInfo", gridColumns);
				yield return new FormVariable(gridColumns, "GridColumns");

				Variable gridColumn = new Variable(varPart);
				DataType.ParseInto(this.FormDesignerPart.Model, "K2BGridColumnInfo.Column", gridColumn);
				yield return new FormVariable(gridColumn, "GridColumn");
			}

			// These two variables are needed only when the spreadsheet is not included in the HTTP
			// response: the file location is typed by the GeneXus Url domain and the error text
			// gets its own variable.
			if (this.ShouldGenerateExport() && !this.ExportGenerator.ExportSpreadSheet.IncludeInHttpResponse)
			{
				yield return new FormVariable(new Variable(varPart)
				{
					DomainBasedOn = Domain.Get(this.FormDesignerPart.Model, new Jalnora.Architecture.Common.Objects.QualifiedName("GeneXus", "Url")),
				}, "ExcelFileName");

				// Error text is LONGVARCHAR capped at 512 characters.
				yield return new FormVariable(new Variable(varPart)
				{
					Type = eDBType.LONGVARCHAR,
					Length = 512
				}, "ErrorMesasge");
			}
		}

		 // A new list is built on every get, so each caller receives its own snapshot; each direct
		 // child is passed down the recursive walk, which appends to the same list.
		 public System.Collections.Generic.IEnumerable<IColumnNode> Columns
		{
			get 
			{ 
				List<IColumnNode> list = new List<IColumnNode>();
				foreach (BaseNode node in this.GetChildren(NodeChildren.Nodes))
				{ 
					list = GetColumnsToDisplay(node, list);
				}
				return list;
			}
		}

		// Pre-order depth-first walk: a node is added before its descendants, and only when it is
		// an IGridActionColumn with ShowSelectionControl and ColumnVisible both true; other nodes
		// are still searched. The list passed in is mutated and returned as the same instance.
		private List<IColumnNode> GetColumnsToDisplay(BaseNode baseNode, List<IColumnNode> List)
		{
			IGridActionColumn gridActionColumn = baseNode as IGridActionColumn;
			if (gridActionColumn != null && gridActionColumn.ShowSelectionControl && gridActionColumn.PropertiesObject.ColumnVisible)
			{
				List.Add(gridActionColumn);
			}
			foreach (BaseNode node in baseNode.GetChildren(NodeChildren.Nodes))
				List = GetColumnsToDisplay(node, List);
			return List;
		}

		// Always null; no customizable columns are exposed.
		public ICustomizableColumn[] ColumnsCustomiz { get { return null; } }

		// Checks run in order: if select columns are generated the answer is true; otherwise only
		// in current-columns customization mode does KeepCurrentColumns matter, where User_Only
		// gives true and Application defers to the pattern's CustomizeSoftware setting; any other
		// value, or any other mode, gives false.
		public bool ShowSelectColumsButton
		{
			get 
			{ 
				if(this.ShouldGenerateSelectColumns()) 
				{
					 return true;
				}
				if(this.GetGridNodeConfiguration().IsCurrentColumnsCustomizationMode) 
				{
					if(this.Definition.KeepCurrentColumns == KeepCurrentColumsType.User_Only) 
					   return true;

					if(this.Definition.KeepCurrentColumns == KeepCurrentColumsType.Application) 
						return this.FormPattern.Settings.CustomizeSoftware;
				}
				 return false;
			}
		}
	}	
}
