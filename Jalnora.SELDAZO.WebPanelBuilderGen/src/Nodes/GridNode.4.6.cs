/*
 * Generates source text for a grid node's events and subroutines in a web panel designer, either
 * appending lines to a shared StringBuilder or returning them as a string. The attributes on the
 * class declare the methods, controls and variables a grid contributes, each named from a template
 * containing the grid's internal name. The generator methods refer to those same names through
 * VariableName and PathVariableName. ShouldGenerateOrderByUserControl gates both the order-by
 * start-event initialization and its click handler, and the initialization also requires the
 * responsive generator. The report events delegate to per-type generators, and a null result means
 * no code for that event.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using LanviRa.Resources;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Helpers;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Collections;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Model.WebStandard;
using Jalnora.SELDAZO.Common.UDM.Actions;
using Jalnora.SELDAZO.Common.UDM.Controls;
using Jalnora.SELDAZO.Common.UDM.Events;
using Jalnora.SELDAZO.Common.UDM.WebStandard;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM.WebStandard;
using Jalnora.SELDAZO.Resources;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Structure.DependencyAnalysis;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.Interop;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region GridNodeDef Attribute

	// Each template replaces {InternalName} with the node's internal name, so a grid named Orders
	// yields names such as Export_Orders and GridOrders_Orders. OrderByUC and ExtendedGridUC share
	// one template and so produce the same control name. The OrderByUCClick event is bound to
	// OrderByChanged on that control.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true,
	InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ToggleContentView_{InternalName}'", true)]
	[ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "SELDAZOSelectColumns{InternalName}", false)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "{InternalName}.OnLineActivate", true)]
	[ControlDef("ExtendedGridUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "ExportToCsv_{InternalName}", false)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "ImportFromCsvControl_{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "Export_{InternalName}", false)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Export_{InternalName}'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ImportFromCsv_{InternalName}'", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ExportToCsv_{InternalName}'", true)]
	[MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_SelectColumns({InternalName})'", true)]
	[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Private, "SelectedColumnOrder_{InternalName}", true)]
	[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Private, "GridMetadataActionGroup_{InternalName}", true)]
	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Private, "GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Private, "GridMetadataColumn_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridMetadata", VariableVisibilityType_Enum.Private, "GridMetadata_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Private, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}", true)]
	#endregion
	public class GridNode : BaseGridNode,
		Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesGenerator,
		Jalnora.SELDAZO.Common.IGrid,
		Jalnora.SELDAZO.Common.IStandardActionsSecurity,
		Jalnora.SELDAZO.Common.Interop.IGenerateObject,
		IVariablesDefinitionGenerator
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool ShouldGenerateOrderByUserControl()
		{
			// The explicit cast assumes the root node is a FormDesignerPart, and it throws for any
			// other root type.
			Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings settingsProperties = ((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)RootNode).GetSettingsProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>();
			if (settingsProperties != null)
			{
				// True only when the root is a WebFormNode, an OrdersNode child exists, and at
				// least one of its order options targets an attribute or variable that this grid
				// shows. An order option on an attribute the grid does not display does not count.
				return (RootNode is Jalnora.SELDAZO.ObjectDesigner.UDM.WebStandard.WebFormNode) && GetChildByType<OrdersNode>() is OrdersNode orderOptions && orderOptions.GecyviLorptions().Any((OrderOption or) =>
					 this.GridAttributes.Any((IGridAttributeNode att) => or.Attribute == att.Attribute) || this.GridVariables.Any((IGridVariableNode var) => var.Variable == or.Variable));

			}
			// Missing settings disable the order-by control, and callers then emit nothing for it.
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void AppendGridStartEventCode(StringBuilder sb)
		{
			// Each helper appends to the same builder, so the generated code follows this call
			// order, with the order-by setup last.
			base.AppendGridStartEventCode(sb);
			AppendSetupGridFiltersCode(sb);
			AppendAttributeFormatter(sb);
			AppendOrderByUCInitializationCode(sb);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void AppendOrderByUCInitializationCode(StringBuilder sb)
		{
			// The order-by initialization is emitted only for the responsive web form generator.
			if (this.RootNode.WebFormGenerator == WebFormGenerators_Enum.Responsive
				&& ShouldGenerateOrderByUserControl())
			{
				// Binds the control to the grid by name and creates a fresh order collection each
				// time the start event runs.
				sb.AppendLine($"{PathVariableName("OrderByUC")}.GridControlName = {PathVariableName("Grid")}.InternalName");
				sb.AppendLine($"&{this.VariableName("GridOrders")} = new()");
				// colIdx counts only the columns with at least one matching order option and is
				// incremented before use, so it starts at 1.
				int colIdx = 0;

				// The columns node is dereferenced without a check, so the grid is expected to
				// have one.
				foreach (BaseDesignerNode child in GetChildByType<GridColumnsNode>().GetChildren())
				{
					// -1 means no matching order option. Children that are neither attribute nor
					// variable nodes keep both values at -1 and are skipped.
					int gridAscIdx = -1, gridDescIdx = -1;

					if (child is AttributeNode gridAttNode)
					{
						// The first ascending option on this attribute, as a zero-based position
						// in the order option list. It is emitted unchanged, unlike the one-based
						// column counter.
						gridAscIdx = ((OrdersNode)GetChildByType<OrdersNode>()).GecyviLorptions().FindIndex((or) => gridAttNode.Attribute == or.Attribute && or.Ascending);
						// The descending index is the first descending order option on this attribute.
						gridDescIdx = ((OrdersNode)GetChildByType<OrdersNode>()).GecyviLorptions().FindIndex((or) => gridAttNode.Attribute == or.Attribute && !or.Ascending);
					}
					else if (child is VariableNode gridVarNode)
					{
						// Same pair of searches for a variable column, matching on the variable
						// instead of the attribute.
						gridAscIdx = ((OrdersNode)GetChildByType<OrdersNode>()).GecyviLorptions().FindIndex((or) => gridVarNode.Variable == or.Variable && or.Ascending);
						gridDescIdx = ((OrdersNode)GetChildByType<OrdersNode>()).GecyviLorptions().FindIndex((or) => gridVarNode.Variable == or.Variable && !or.Ascending);
					}

					// Example: for columns A with orders at 0 (asc) and 1 (desc), B with no order,
					// and C with only an ascending order at 2, A gets GridColumnIndex 1 with 0 and
					// 1, B is skipped, and C gets GridColumnIndex 2 with 2 and -1.
					if (gridAscIdx == -1 && gridDescIdx == -1) continue;
					colIdx++;
					// Each sortable column gets a new GridOrder item filled with both indexes and
					// the counter, which is then added to GridOrders.
					sb.AppendLine($"&{this.VariableName("GridOrder")} = new()");
					sb.AppendLine($"&{this.VariableName("GridOrder")}.AscendingOrder = {gridAscIdx}");
					sb.AppendLine($"&{this.VariableName("GridOrder")}.DescendingOrder = {gridDescIdx}");
					sb.AppendLine($"&{this.VariableName("GridOrder")}.GridColumnIndex = {colIdx}");
					sb.AppendLine($"&{this.VariableName("GridOrders")}.Add(&{this.VariableName("GridOrder")})");
				}
			}

		}

		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementer("ExportEvent")]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GenerateExportEvent()
		{
			// Export, CSV export and CSV import all share GenerateReportEvent and differ only in
			// the report type passed.
			return GenerateReportEvent(ReportTypes.Export);
		}

		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementer("ExportToCsvEvent")]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GenerateExportToCsvEvent()
		{
			return GenerateReportEvent(ReportTypes.ExportToCsv);

		}

		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementer("ImportFromCsv")]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GenerateImportFromCsvEvent()
		{
			return GenerateReportEvent(ReportTypes.ImportFromCsv);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		string GenerateReportEvent(ReportTypes exportAction)
		{
			// The stored generator must be an ImportExportGenerator, otherwise the cast throws.
			ImportExportGenerator currentExportGenerator = (ImportExportGenerator)ExportGenerators[exportAction];

			if (currentExportGenerator != null)
				return currentExportGenerator.E_ExportGenerateCallerCall().ToString();

			// A null return means no code is generated for this report event.
			return null;
		}

		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementer("ColumnOrderChanged")]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GenerateColumnOrderChangedEvent()
		{
			// The handler is produced only when the effective runtime reorder setting is True; any
			// other value yields null.
			if (GetAllowRuntimeColumnOrderCustomizationEffectiveValue() == RuntimeColumnReorderValue.True)
			{
				StringBuilder sb = new StringBuilder();
				AppendColumnOrderChangedHandlerEvent(sb);
				return sb.ToString();
			}
			return null;
		}

		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementer("OrderByUCClick")]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GenerateHeaderOrderByUCClickHandlerEvent()
		{
			// The gate also ensures that the settings read below were non-null, because
			// ShouldGenerateOrderByUserControl returns false when they are missing.
			if (!ShouldGenerateOrderByUserControl())
				return null;

			StringBuilder orderByClickEvtCode = new StringBuilder();
			// Copies the order chosen in the control into the grid's current ordering variable.
			orderByClickEvtCode.AppendLine($"&{this.VariableName("OrderedBy")} = &{this.VariableName("SelectedOrderBy")}");

			if (ShouldGenerateOrderByUI())
			{
				// Mirrors the new order into the grid settings variable used by the order-by UI.
				orderByClickEvtCode.AppendLine($"&{VariableName("GridSettingsOrderedBy")} = &{VariableName("OrderedBy")}");
			}

			GridType_Enum gridType = GridType;

			// No null check here; the method relies on the gate at the top.
			Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings settingsProperties = ((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)RootNode).GetSettingsProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>();
			switch (gridType)
			{
				// default(GridType_Enum) is the enum's zero value and is handled like a grid
				// without a base table.
				case default(GridType_Enum):
				case GridType_Enum.WithoutBaseTable:
				case GridType_Enum.DataProviderGrid:
					// For these grid types, paging is reset by assigning CurrentPage = 1 before
					// Refresh, so the refresh starts on page 1.
					if (settingsProperties.GoToFirstPage == GoToFirstPage.True)
					{
						orderByClickEvtCode.AppendLine($"&{VariableName("CurrentPage")} = 1");
					}
					orderByClickEvtCode.AppendLine($"{this.PathVariableName("Grid")}.Refresh()");
					break;
				case GridType_Enum.WithBaseTable:
				case GridType_Enum.SDTGrid:
					// Base-table and SDT grids call the grid's own FirstPage() when going to the
					// first page. Otherwise Refresh runs without changing the page.
					if (settingsProperties.GoToFirstPage == GoToFirstPage.True)
					{
						orderByClickEvtCode.AppendLine($"{this.PathVariableName("Grid")}.FirstPage()");
					}
					else
					{
						orderByClickEvtCode.AppendLine($"{this.PathVariableName("Grid")}.Refresh()");
					}
					break;
				// Any other grid type only refreshes and ignores the GoToFirstPage setting.
				default:
					orderByClickEvtCode.AppendLine($"{this.PathVariableName("Grid")}.Refresh()");
					break;
			}

			return orderByClickEvtCode.ToString();
		}
	}
}
