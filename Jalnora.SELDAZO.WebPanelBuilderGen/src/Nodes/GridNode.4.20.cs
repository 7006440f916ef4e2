/*
 * Builds generated source for the grid node's order-by user control, its export and import events,
 * its runtime column reordering and its order-change handler. Each generator method writes text
 * into a StringBuilder and resolves names through GetControlName and GetVariableName.
 * ShouldGenerateOrderByUserControl gates both the control's initialization, which is appended to
 * the grid start event, and its OrderByChanged handler, so the two are emitted together or not at
 * all. The export and import events hand off to the ImportExportGenerator registered for each
 * report type.
 */
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.PanelWithGrid;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// These class attributes declare the methods, controls and variables the node contributes,
	// each with a name template that carries the {InternalName} placeholder; the
	// BaseDesignerNodeMethodImplementer attributes below refer to these method names.
	[MethodDef("SwitchToGridView", MethodType_Enum.Behavior, MethodVisibilityType_Enum.Internal, "'ToggleContentView_{InternalName}'", appendSuccess: true)]
	[ControlDef("SelectColumns", ControlType_Enum.Both, ControlVisibilityType_Enum.Public, "SELDAZOSelectColumns{InternalName}")]
	[MethodDef("ImportFromCsv", MethodType_Enum.Behavior, MethodVisibilityType_Enum.Public, "'ImportFromCsv_{InternalName}'", appendSuccess: true)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.Both, ControlVisibilityType_Enum.Public, "ImportFromCsvControl_{InternalName}")]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Behavior, MethodVisibilityType_Enum.Public, "'ExportToCsv_{InternalName}'", appendSuccess: true)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.Both, ControlVisibilityType_Enum.Public, "ExportToCsv_{InternalName}")]
	[ControlDef("ColumnFilterSections", ControlType_Enum.Both, ControlVisibilityType_Enum.Public, "ColumnFilterSections_{InternalName}")]
	[ControlDef("ExportControl", ControlType_Enum.Both, ControlVisibilityType_Enum.Public, "Export_{InternalName}")]
	[ControlDef("ExtendedGridUC", ControlType_Enum.Both, ControlVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}")]
	[ControlDef("OrderByUC", ControlType_Enum.Both, ControlVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}")]
	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Public, "GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Public, "SelectedColumnOrder_{InternalName}", true)]
	[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Public, "GridMetadataColumn_{InternalName}", true)]
	[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Public, "GridMetadataActionGroup_{InternalName}", true)]
	[VariableDef("GridMetadata", VariableVisibilityType_Enum.Public, "GridMetadata_{InternalName}", true)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Both, ControlVisibilityType_Enum.Public, "FreezeColumnTitlesContainer_{InternalName}")]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Public, "GridOrders_{InternalName}", true)]
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Public, "GridOrder_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Public, "ExcelErr_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Public, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Public, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Public, "ExcelFileName_{InternalName}", true)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_ApplyGridConfiguration({InternalName})'", appendSuccess: true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_ApplyFreezeColumnTitles({InternalName})'", appendSuccess: true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", appendSuccess: true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Behavior, MethodVisibilityType_Enum.Public, "{InternalName}.OnLineActivate", appendSuccess: true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_HideShowColumns({InternalName})'", appendSuccess: true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Behavior, MethodVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}.OrderByChanged", appendSuccess: true)]
	[MethodDef("ExportEvent", MethodType_Enum.Behavior, MethodVisibilityType_Enum.Public, "'Export_{InternalName}'", appendSuccess: true)]
	[MethodDef("ColumnOrderChanged", MethodType_Enum.Behavior, MethodVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", appendSuccess: true)]
	[MethodDef("SelectColumns", MethodType_Enum.Behavior, MethodVisibilityType_Enum.Public, "'E_SelectColumns({InternalName})'", appendSuccess: true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, Common.IGrid, Common.IStandardActionsSecurity, Common.Interop.IGenerateObject, IVariablesDefinitionGenerator
	{
		// Returns true only if the root is a WebFormNode, the OrderByUserControlSetting is on, an
		// OrdersNode child exists with order options, and at least one option points at an
		// attribute or variable shown in this grid.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool ShouldGenerateOrderByUserControl()
		{
			// The cast to FormDesignerPart throws InvalidCastException if the designer is some
			// other type, and this runs before any of the early returns.
			WebPanelDesignerSettings settingsProperties = ((FormDesignerPart)base.FormDesigner).GetSettingsProperties<WebPanelDesignerSettings>();
			OrdersNode childByType = GetChildByType<OrdersNode>();
			if (!(base.FormDesigner.RootNode is WebFormNode))
			{
				return false;
			}
			if (!settingsProperties.OrderByUserControlSetting)
			{
				return false;
			}
			if (childByType == null || !childByType.HasOrderOptions)
			{
				return false;
			}
			// Any returns false for an empty option list, so options alone are not enough; each
			// needs a matching grid member.
			return childByType.GecyviLorptions().Any((OrderOption @or) =>
			{
				// Options with no generic attribute node are rejected before any ID comparison.
				if (@or.GetGenericAttributeNode() == null)
				{
					return false;
				}
				// Attribute options are matched through AttributeNodeIDPropDef and variable
				// options through ObjectNodeIDPropDef, so each kind is compared only against its
				// own grid collection.
				if (GridAttributes.Any((IGridAttributeNode a) => a.ID == @or.GetPropertyValue<Guid>(PropertyDefinitions.AttributeNodeIDPropDef)))
				{
					return true;
				}
				return GridVariables.Any((IGridVariableNode v) => v.ID == @or.GetPropertyValue<Guid>(PropertyDefinitions.ObjectNodeIDPropDef));
			});
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void AppendGridStartEventCode(StringBuilder sb)
		{
			// The base start code is written first, then a blank line, then the selected order-by
			// code and the user control setup, so the generated statements follow that order.
			base.AppendGridStartEventCode(sb);
			sb.AppendLine();
			AppendSelectedOrderByCode(sb);
			AppendOrderByUCInitializationCode(sb);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendOrderByUCInitializationCode(StringBuilder sb)
		{
			// Initialization is written only for the WebPanelGridUC generator; other generators
			// get no order-by control setup here.
			if (RootNode.Generator != WebFormGenerators_Enum.WebPanelGridUC)
			{
				return;
			}
			if (!ShouldGenerateOrderByUserControl())
			{
				return;
			}
			// Binds the control to the grid by its internal name and starts a fresh GridOrders
			// collection before any entries are added.
			sb.AppendLine(GetControlName("OrderByUC") + ".GridControlName = " + GetControlName("Grid") + ".InternalName");
			sb.AppendLine("&" + GetVariableName("GridOrders") + " = new()");
			// Counts only the columns that get an entry and is incremented before use, so
			// GridColumnIndex is 1-based over orderable columns. Example: columns A (no options),
			// B (asc at 0, desc at 1) and C (asc at 2 only) give B index 1 and C index 2, with C's
			// DescendingOrder written as -1.
			int columnIndex = 0;
			foreach (BaseDesignerNode currentNode in GetChildByType<GridColumnsNode>().Children)
			{
				// -1 is what FindIndex returns when nothing matches, and it is written into the
				// generated code as is when only one direction exists.
				int ascendingIndex = -1;
				int descendingIndex = -1;
				if (currentNode is AttributeNode)
				{
					AttributeNode attributeNode = currentNode as AttributeNode;
					// The indices are positions in the list GecyviLorptions returns, so they
					// depend on the order of that list.
					ascendingIndex = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex((OrderOption @or) => !@or.Descending && @or.GetPropertyValue<Guid>(PropertyDefinitions.AttributeNodeIDPropDef) == attributeNode.ID);
					descendingIndex = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex((OrderOption @or) => @or.Descending && @or.GetPropertyValue<Guid>(PropertyDefinitions.AttributeNodeIDPropDef) == attributeNode.ID);
				}
				else if (currentNode is VariableNode)
				{
					VariableNode variableNode = currentNode as VariableNode;
					// Variables are considered only when flagged IsGridOrderByVariable; any other
					// variable column keeps both indices at -1 and is skipped.
					if (variableNode.IsGridOrderByVariable)
					{
						ascendingIndex = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex((OrderOption @or) => !@or.Descending && @or.GetPropertyValue<Guid>(PropertyDefinitions.ObjectNodeIDPropDef) == variableNode.ID);
						descendingIndex = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex((OrderOption @or) => @or.Descending && @or.GetPropertyValue<Guid>(PropertyDefinitions.ObjectNodeIDPropDef) == variableNode.ID);
					}
				}
				// A column with no ascending or descending option is skipped without advancing
				// columnIndex.
				if (ascendingIndex == -1 && descendingIndex == -1)
				{
					continue;
				}
				columnIndex++;
				// The single GridOrder variable is reassigned with new() for every column before
				// its fields are set and it is added to GridOrders.
				sb.AppendLine("&" + GetVariableName("GridOrder") + " = new()");
				sb.AppendLine(string.Format("&{0}.AscendingOrder = {1}", GetVariableName("GridOrder"), ascendingIndex));
				sb.AppendLine(string.Format("&{0}.DescendingOrder = {1}", GetVariableName("GridOrder"), descendingIndex));
				sb.AppendLine(string.Format("&{0}.GridColumnIndex = {1}", GetVariableName("GridOrder"), columnIndex));
				sb.AppendLine("&" + GetVariableName("GridOrders") + ".Add(&" + GetVariableName("GridOrder") + ")");
			}
		}

		// Backs the ExportEvent method declared on the class and produces the Excel export event.
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("ExportEvent")]
		public string GenerateExportEvent()
		{
			return this.GenerateReportEvent(ReportTypes.Excel);
		}

		// Backs ExportToCsvEvent and produces the CSV export event.
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("ExportToCsvEvent")]
		public string GenerateExportToCsvEvent()
		{
			return this.GenerateReportEvent(ReportTypes.CSV);
		}

		// Backs ImportFromCsv and runs through the same path with the ImportFromCSV report type.
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("ImportFromCsv")]
		public string GenerateImportFromCsvEvent()
		{
			return this.GenerateReportEvent(ReportTypes.ImportFromCSV);
		}

		// Looks up the generator for the report type and returns its ExportEvent text, or null
		// when the entry is null. A direct cast is used, so an entry of another type throws
		// instead of giving null.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GenerateReportEvent(ReportTypes exportAction)
		{
			ImportExportGenerator importExportGenerator = (ImportExportGenerator)ExportGenerators[exportAction];
			if (importExportGenerator != null)
			{
				return importExportGenerator.ExportEvent().ToString();
			}
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("ColumnOrderChanged")]
		public string GenerateColumnOrderChangedEvent()
		{
			// Returns null, so no handler is emitted, unless the effective runtime column reorder
			// value is Enabled.
			if (this.GetAllowRuntimeColumnOrderCustomizationEffectiveValue() != PropertyDefinitions.RuntimeColumnReorderValue.Enabled)
			{
				return null;
			}
			StringBuilder sb = new StringBuilder();
			this.AppendColumnOrderChangedEvent(sb);
			return sb.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("OrderByUCClick")]
		public string GenerateHeaderOrderByUCClickHandlerEvent()
		{
			// Uses the same check as the initialization code, so no OrderByChanged handler is
			// emitted for a control that was never set up.
			if (!ShouldGenerateOrderByUserControl())
			{
				return null;
			}
			StringBuilder sb = new StringBuilder();
			// Copies the user's selection into the grid's OrderedBy variable before any refresh,
			// so the refreshed grid uses the new order.
			sb.AppendLine("&" + GetVariableName("OrderedBy") + " = &" + GetVariableName("SelectedOrderBy"));
			// When grid settings exist with order-by UI, the settings copy of the order is kept in
			// step as well.
			if (HasGridSettings() && ShouldGenerateOrderByUI())
			{
				sb.AppendLine("&" + GetVariableName("GridSettingsOrderedBy") + " = &" + GetVariableName("OrderedBy"));
			}
			BaseGridNode.GridType_Enum gridType = GridType;
			WebPanelDesignerSettings settingsProperties = ((FormDesignerPart)base.FormDesigner).GetSettingsProperties<WebPanelDesignerSettings>();
			// For these grid types, the GoToFirstPage setting resets CurrentPage to 1 before
			// Refresh; otherwise the grid refreshes on its current page.
			if (gridType == BaseGridNode.GridType_Enum.Default || gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.DataProviderGrid)
			{
				if (settingsProperties.OrderChangedBehavior == "GoToFirstPage")
				{
					sb.AppendLine("&" + GetVariableName("CurrentPage") + " = 1");
				}
				sb.AppendLine(GetControlName("Grid") + ".Refresh()");
			}
			else if ((gridType == BaseGridNode.GridType_Enum.WithBaseTable || gridType == BaseGridNode.GridType_Enum.SDTGrid) && settingsProperties.OrderChangedBehavior == "GoToFirstPage")
			{
				// Grids of type WithBaseTable or SDTGrid move to the first page through FirstPage
				// instead of resetting a page variable.
				sb.AppendLine(GetControlName("Grid") + ".FirstPage()");
			}
			else
			{
				// Reached for WithBaseTable or SDTGrid when OrderChangedBehavior is not
				// GoToFirstPage, and for any other grid type.
				sb.AppendLine(GetControlName("Grid") + ".Refresh()");
			}
			return sb.ToString();
		}
	}
}
