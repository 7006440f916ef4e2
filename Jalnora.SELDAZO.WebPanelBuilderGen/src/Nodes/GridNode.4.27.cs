/*
 * Builds the code text for a grid node's start event and its export event, appending lines to a
 * StringBuilder. The start-event text begins with the base class output. It then optionally adds
 * code that fills a column collection for the filters user control, then a per-column order
 * collection for the order-by user control. The order-by part is gated by
 * ShouldGenerateOrderByUserControl, which checks the root form, the designer settings and the
 * orders child node. Export text calls the generated export object with arguments built from
 * filters, the generic filter and order selection. Non-dynamic reports also get a file-name and
 * error-message pair, which the generated code uses to either link the file or show the message.
 */
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Definitions;
using System;
using System.Text;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Entities.Handlers.UI;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Types;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common;
using Artech.Common.Collections;
using Artech.Common.Helpers.Structures;
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner.Enums;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Genexus.Common.Orders;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.WebForm.ColumnFilter;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each entry pairs a key with a name template containing {InternalName}, so two grids on one
	// form get distinct names. The keys match the strings passed to GetVariableName,
	// GetControlName and BaseDesignerNodeMethodImplementer below.
	[VariableDef("GridTotal", VariableVisibilityType.Hidden, "GridTotal_{InternalName}")]
	[VariableDef("GridTotals", VariableVisibilityType.Hidden, "GridTotals_{InternalName}")]
	[VariableDef("GridOrders", VariableVisibilityType.Hidden, "GridOrders_{InternalName}")]
	[ControlDef("ColumnFilterSections", ControlType.Generic, ControlVisibilityType.Hidden, "ColumnFilterSections_{InternalName}")]
	[VariableDef("SelectedOrderBy", VariableVisibilityType.Hidden, "SelectedOrderBy_{InternalName}")]
	[VariableDef("GridOrder", VariableVisibilityType.Hidden, "GridOrder_{InternalName}")]
	[VariableDef("GridColumns", VariableVisibilityType.Hidden, "GridColumns_{InternalName}")]
	[VariableDef("ErrorMesasge", VariableVisibilityType.Hidden, "ExcelErr_{InternalName}")]
	[VariableDef("GridColumn", VariableVisibilityType.Hidden, "GridColumn_{InternalName}")]
	[VariableDef("ExcelFileName", VariableVisibilityType.Hidden, "ExcelFileName_{InternalName}")]
	[ControlDef("ExportControl", ControlType.Generic, ControlVisibilityType.Hidden, "Export_{InternalName}")]
	[MethodDef("HideShowColumns", MethodType.External, MethodVisibilityType.Hidden, "'E_HideShowColumns({InternalName})'")]
	[MethodDef("OnLineActivateSubroutine", MethodType.External, MethodVisibilityType.Subroutine, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType.Event, MethodVisibilityType.Hidden, "{InternalName}.OnLineActivate", true)]
	[MethodDef("SelectColumns", MethodType.Event, MethodVisibilityType.Hidden, "'E_SelectColumns({InternalName})'")]
	[MethodDef("OrderByUCClick", MethodType.Event, MethodVisibilityType.Hidden, "OrderByUC_{InternalName}.OrderByChanged")]
	[ControlDef("OrderByUC", ControlType.Generic, ControlVisibilityType.Hidden, "OrderByUC_{InternalName}")]
	[ControlDef("GridTotalsUC", ControlType.Generic, ControlVisibilityType.Hidden, "GridTotalsUC_{InternalName}")]
	[ControlDef("GridFiltersUC", ControlType.Generic, ControlVisibilityType.Hidden, "GridFiltersUC_{InternalName}")]
	[MethodDef("ExportEvent", MethodType.Event, MethodVisibilityType.Hidden, "'Export_{InternalName}'")]
	[MethodDef("SwitchToGridView", MethodType.Event, MethodVisibilityType.Internal, "'ToggleContentView_{InternalName}'")]
	[ControlDef("SelectColumns", ControlType.Generic, ControlVisibilityType.Hidden, "K2BSelectColumns{InternalName}")]
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IGenerateObject
	{
		#region Code Generator

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal bool ShouldGenerateOrderByUserControl()
		{
			// Settings and the orders node are read first. The checks below then return false at
			// the first unmet condition, before any option scan runs.
			WebPanelDesignerSettings wpDesignerSettings = ((FormDesignerPart)FormDesignerExtended).GetSettingsProperties<WebPanelDesignerSettings>();
			OrdersNode ordersNode = GetChildByType<OrdersNode>();
			if (!(FormDesignerExtended.RootNode as WebFormNode).IsResponsive) return false;
			if (!wpDesignerSettings.UseOrderByUserControl) return false;
			if (ordersNode == null) return false;
			if (!ordersNode.Visible) return false;

			// Only options whose VariableAttribute names a grid variable, or whose AttributeAttribute
			// names a grid attribute, count. An option with a null VariableAttribute enables the
			// control when its attribute is shown in the grid.
			return ordersNode.GecyviLorptions().Any(or =>
				(or.VariableAttribute != null && GridVariables.Any(v => v.VariableName == or.VariableAttribute.Name)) ||
				(or.VariableAttribute == null && or.AttributeAttribute != null && GridAttributes.Any(a => a.AttributeName == or.AttributeAttribute.QualifiedName)));
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal override void AppendGridStartEventCode(StringBuilder sb)
		{
			// The base output comes first, so the filters initialization and then the order-by
			// initialization follow it in the generated event.
			base.AppendGridStartEventCode(sb);
			AppendGridFiltersUCInitializationCode(sb);
			AppendOrderByUCInitializationCode(sb);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AppendGridFiltersUCInitializationCode(StringBuilder sb)
		{
			// Without column filters, no filters-control code is emitted at all.
			if (!GridContainsColumnFilters())
				return;

			FiltersNode filtersNode = GetChildByType<FiltersNode>();
			// The emitted code links the control to the grid by the grid's InternalName and resets
			// the column collection before filling it.
			sb.AppendLine(GetControlName("GridFiltersUC") + ".GridControlName = " + GetControlName("Grid") + ".InternalName");

			sb.AppendLine("&" + GetVariableName("GridColumns") + " = new()");

			// i counts only the columns that pass IncludeInGridControlling, starting at 1. With
			// columns A (included), B (excluded) and C (included), A gets index 1 and C gets index
			// 2.
			int i = 0;
			foreach (IGridItem column in GetChildByType<GridColumnsNode>().Children.Where(x => ((GridColumnNode)x).IncludeInGridControlling()))
			{
				i++;
				sb.AppendLine("&" + GetVariableName("GridColumn") + " = new()");
				sb.AppendLine("&" + GetVariableName("GridColumn") + ".ColumnFilterSectionInternalName = " + column.ColumnFilterSection + ".InternalName");
				sb.AppendLine(string.Format("&{0}.GridColumnIndex = {1}", GetVariableName("GridColumn"), i));
				// A C# bool concatenated into a string becomes "True" or "False", and that text is
				// what lands in the generated assignment.
				sb.AppendLine("&" + GetVariableName("GridColumn") + ".ContainsActiveFilter = " + filtersNode.IsFilterAttributeActive(column));
				sb.AppendLine("&" + GetVariableName("GridColumns") + ".Add(&" + GetVariableName("GridColumn") + ")");
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AppendOrderByUCInitializationCode(StringBuilder sb)
		{
			if (ShouldGenerateOrderByUserControl())
			{
				// order is the 1-based position written for each column that has at least one
				// matching order option. Columns with no match are skipped and do not advance it.
				int order = 0;
				sb.AppendLine(GetControlName("OrderByUC") + ".GridControlName = " + GetControlName("Grid") + ".InternalName");
				sb.AppendLine("&" + GetVariableName("GridOrders") + " = new()");
				foreach (var childNode in GetChildByType<GridColumnsNode>().Children)
				{
					BaseDesignerNode node = childNode;

					// Both stay -1 for child nodes that are neither AttributeNode nor
					// VariableNode, so such columns emit nothing.
					int id = -1;
					int dd = -1;

					if (node is AttributeNode)
					{
						var attribute = node as AttributeNode;
						// dd is the index of the first order option for this attribute, whether or
						// not it is reversed. id is the index of the first reversed one. Each is
						// -1 when there is no match. These are positions in GecyviLorptions() and
						// are written into the generated code as they are.
						dd = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(x => x.VariableAttribute == null && x.AttributeAttribute != null && x.AttributeAttribute.QualifiedName == attribute.AttributeName);
						id = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(x => x.VariableAttribute == null && x.AttributeAttribute != null && x.AttributeAttribute.QualifiedName == attribute.AttributeName && x.IsReverseOrder);
					}
					else
					{
						if (node is VariableNode)
						{
							var attribute = node as VariableNode;
							if (attribute != null)
							{
								// Variable columns match options by
								// VariableAttribute.QualifiedName. Attribute columns above match
								// only options whose VariableAttribute is null.
								dd = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(x => x.VariableAttribute != null && x.VariableAttribute.QualifiedName == attribute.VariableName);
								id = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(x => x.VariableAttribute != null && x.VariableAttribute.QualifiedName == attribute.VariableName && x.IsReverseOrder);
							}
						}
					}

					// If a column's options sit at positions 2 (ascending) and 5 (reversed), then
					// dd = 2 and id = 5. If only a reversed option exists at position 3, dd and id
					// are both 3, because dd does not filter on direction.
					if (dd != -1 || id != -1)
					{
						order++;
						sb.AppendLine("&" + GetVariableName("GridOrder") + " = new()");
						sb.AppendLine(string.Format("&{0}.GridColumnIndex = {1}", GetVariableName("GridOrder"), order));
						sb.AppendLine(string.Format("&{0}.AscendingOrder = {1}", GetVariableName("GridOrder"), dd));
						sb.AppendLine(string.Format("&{0}.DescendingOrder = {1}", GetVariableName("GridOrder"), id));
						sb.AppendLine("&" + GetVariableName("GridOrders") + ".Add(&" + GetVariableName("GridOrder") + ")");
					}
				}
			}
		}
		#endregion
		#region Export Excel / PDF

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("ExportEvent")]
		public string GenerateExportEvent()
		{
			StringBuilder sb;
			bool addENDIF;
			string export;
			// A null result signals that no export event body is generated.
			if (!ShouldGenerateExport())
				return null;
			sb = new StringBuilder();
			addENDIF = false;
			// When the export format is driven by a variable, the whole body is wrapped in an If
			// on it. addENDIF records that the wrapper must be closed at the end.
			if (ExportGenerator.ExportFormat.HasVariable)
			{
				sb.AppendLine("If " + ExportGenerator.ExportFormat.Variable());
				addENDIF = true;
			}
			// The export object's name is qualified through the form's module before the Call is
			// written.
			export = FormDesignerExtended.Module.GetQualifiedName(GeneratedExportObjectName);
			sb.AppendLine(export + ".Call(" + GetExportParameters() + ")");
			// For non-dynamic reports, the called object fills the file-name and error variables.
			// The emitted code links to the file when a name came back and otherwise shows the
			// error message.
			if (!ExportGenerator.ExportFormat.IsDynamicReport)
			{
				sb.AppendLine("If &" + GetVariableName("ExcelFileName") + " <> ''");
				sb.AppendLine("Link(&" + GetVariableName("ExcelFileName") + ")");
				sb.AppendLine("Else");
				sb.AppendLine("msg(&" + GetVariableName("ErrorMesasge") + ")");
				sb.AppendLine("EndIf");
			}
			// This closes the format-variable If opened above. It sits after the inner EndIf so
			// the blocks nest correctly.
			if (addENDIF)
			{
				sb.AppendLine("EndIf");
			}
			return sb.ToString();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GetExportParameters()
		{
			// The file-name and error-message variables are appended after the base parameters, so
			// they are the last two arguments. They are used only for non-dynamic reports,
			// matching the check in GenerateExportEvent.
			BaseCollection<string> parameters = GetReportBaseParameters();
			if (!ExportGenerator.ExportFormat.IsDynamicReport)
			{
				parameters.Add("&" + GetVariableName("ExcelFileName"));
				parameters.Add("&" + GetVariableName("ErrorMesasge"));
			}
			// The collection is joined as "a, b, c". An empty collection yields an empty string,
			// which gives an argument-less Call.
			if (parameters.Count > 0)
				return String.Join(", ", parameters);
			return String.Empty;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public BaseCollection<string> GetReportBaseParameters()
		{
			BaseCollection<string> parameters = new BaseCollection<string>();
			// Filter arguments come only when a filters node exists. The generic filter variable,
			// if included, follows the other filter arguments.
			if (FiltersNode != null)
			{
				FilterHelper.AddFilterRelatedArguments(((IGrid)this).FilterAttributes, parameters, false);
				if (FiltersNode.ShouldIncludeGenericFilter())
					parameters.Add("&" + ((IGrid)this).GenericFilterVariableName);
			}
			// When order selection is present, the order variable is always the last base
			// parameter.
			if (HasOrderSelection)
			{
				parameters.Add(OrderByVariableName);
			}
			return parameters;
		}
		#endregion
	}
}
