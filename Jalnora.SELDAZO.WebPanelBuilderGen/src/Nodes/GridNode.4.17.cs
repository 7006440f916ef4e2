/*
 * Generates event and subroutine source text for a grid node in a web panel designer. The class
 * attributes declare controls, variables and events whose names are templated on the node's
 * InternalName. Each method tagged BaseDesignerNodeMethodImplementer supplies the body for one
 * declared method, and returning null skips that method. ShouldGenerateOrderByUserControl gates
 * both the order-by click handler and the order-by initialization code appended to the grid's
 * Start event. The export, CSV export and CSV import events are each delegated to a generator
 * looked up by report type.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Properties;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.UI;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Settings;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Interop.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using Artech.Udm.Framework.Types;
using LanviRa.Resources;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The {InternalName} placeholder in each template is replaced with the node's name, so every
	// grid gets its own controls, variables and events. Note that OrderByUCClick is bound to the
	// OrderByChanged event of the ExtendedGridUC control.
	[NodeDefinition(
		"Grid",
		false,
		"LanviRa.Resources.Icons, Grid",
		typeof(Icons),
		InternalNameVisible = true,
		InternalNameDescription = "Name",
		CaptionProperties = "InternalName", ManagesChildrenSet = true
	)]
	[ControlDef("SelectColumns", ControlType_Enum.Button, ControlVisibilityType_Enum.Internal, "SELDAZOSelectColumns{InternalName}", false)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.Button, ControlVisibilityType_Enum.Internal, "ImportFromCsvControl_{InternalName}", false)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.Button, ControlVisibilityType_Enum.Internal, "ExportToCsv_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.Button, ControlVisibilityType_Enum.Internal, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("ExportControl", ControlType_Enum.Button, ControlVisibilityType_Enum.Internal, "Export_{InternalName}", false)]
	[ControlDef("ExtendedGridUC", ControlType_Enum.Button, ControlVisibilityType_Enum.Internal, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.Button, ControlVisibilityType_Enum.Internal, "ExtendedGridUC_{InternalName}", false)]

	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Button, ControlVisibilityType_Enum.Internal, "FreezeColumnTitlesContainer_{InternalName}", false)]

	[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Internal, "GridMetadataActionGroup_{InternalName}", true)]
	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Internal, "GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDef("GridMetadata", VariableVisibilityType_Enum.Internal, "GridMetadata_{InternalName}", true)]
	[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Internal, "GridMetadataColumn_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Internal, "GridOrder_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Internal, "GridOrders_{InternalName}", true)]
	[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Internal, "SelectedColumnOrder_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Internal, "ExcelErr_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Internal, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Internal, "ExcelFileName_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Internal, "SelectedOrderBy_{InternalName}", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'Export_{InternalName}'", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'ExportToCsv_{InternalName}'", true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'ImportFromCsv_{InternalName}'", true)]
	[MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.ReadonlyPublic, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "{InternalName}.OnLineActivate", true)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, "'E_HideShowColumns({InternalName})'", true)]
	public class GridNode : BaseGridNode,
							IVariablesGenerator,
							IGrid,
							IStandardActionsSecurity, IGenerateObject,
							IVariablesDefinitionGenerator
	{
		#region OrderByUC

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool ShouldGenerateOrderByUserControl()
		{
			// Designer-wide settings supply the UseOrderByUserControl flag tested below.
			WebPanelDesignerSettings settings = this.GetFormDesigner().GetSettingsProperties<WebPanelDesignerSettings>();
			// May be null when the grid has no orders child; the final return checks for that.
			OrdersNode order = this.GetChildByType<OrdersNode>();

			WebFormNode webForm = this.GetFormDesigner().RootNode as WebFormNode;
			// The control is generated only for an abstract-layout form with UseOrderByUserControl
			// turned on, whatever the order options are.
			if (!webForm.IsAbstractLayout() || !settings.UseOrderByUserControl)
			{
				return false;
			}

			// The control is emitted only when at least one enabled order option sorts by
			// something shown in the grid. Options without an attribute count through their
			// variable name.
			return order != null && order.Enabled && order.GecyviLorptions().Any(or =>
			{
				if (or.Attribute == null)
					return GridVariables.Any(var => var.Name == or.VariableName);
				// An option with an attribute that is not among the grid attributes can still
				// qualify through its variable name.
				if (GridAttributes.Any(attr => attr.Name == or.Attribute.Name))
					return true;
				return GridVariables.Any(var => var.Name == or.VariableName);
			});
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void AppendGridStartEventCode(StringBuilder sb)
		{
			// Base Start code comes first, so the sort order and order-by control setup lines are
			// emitted after it.
			base.AppendGridStartEventCode(sb);
			sb.AppendLine();
			this.AppendStartSortOrderInitialization(sb);
			this.AppendOrderByUCInitializationCode(sb);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("OrderByUCClick")]
		public string GenerateHeaderOrderByUCClickHandlerEvent()
		{
			// Returning null means no OrderByChanged handler is generated at all.
			if (!this.ShouldGenerateOrderByUserControl())
				return null;

			StringBuilder sb = new StringBuilder();
			// The user's pick from the control becomes the grid's active OrderedBy value.
			sb.AppendLine("&" + this.GetGeneratedName("OrderedBy") + " = &" + this.GetGeneratedName("SelectedOrderBy"));
			// When grid settings are saved, the new order is also stored in the settings variable
			// so it can be restored later.
			if (this.ShouldSaveGridSettings() && this.ShouldGenerateOrderByUI())
			{
				sb.AppendLine("&" + this.GetGeneratedName("GridSettingsOrderedBy") + " = &" + this.GetGeneratedName("OrderedBy"));
			}

			GridType_Enum gridType = this.GridType;
			WebPanelDesignerSettings settings = this.GetFormDesigner().GetSettingsProperties<WebPanelDesignerSettings>();
			// The value 0 is the enum default and is handled like the grids without a base table.
			// These grid types are paged through the CurrentPage variable, so going to the first
			// page means resetting it to 1 before Refresh.
			if (gridType == 0 || gridType == GridType_Enum.WithoutBaseTable || gridType == GridType_Enum.DataProviderGrid)
			{
				if (settings.OrderByChangeBehavior == "GoToFirstPage")
				{
					sb.AppendLine("&" + this.GetGeneratedName("CurrentPage") + " = 1");
				}
				sb.AppendLine(this.GetControlName("Grid") + ".Refresh()");
			}
			else if ((gridType == GridType_Enum.WithBaseTable || gridType == GridType_Enum.SDTGrid) && settings.OrderByChangeBehavior == "GoToFirstPage")
			{
				// Grids with a base table and SDT grids page themselves, so FirstPage() both
				// resets paging and reloads.
				sb.AppendLine(this.GetControlName("Grid") + ".FirstPage()");
			}
			else
			{
				// Refreshing keeps the current page when the setting is anything other than
				// GoToFirstPage.
				sb.AppendLine(this.GetControlName("Grid") + ".Refresh()");
			}
			return sb.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendOrderByUCInitializationCode(StringBuilder sb)
		{
			// This only applies to the AdvancedSegmentedProjects generator. A true
			// ShouldGenerateOrderByUserControl also guarantees that the OrdersNode used below
			// exists.
			if (this.RootNode.WebGenerator == WebFormGenerators_Enum.AdvancedSegmentedProjects && this.ShouldGenerateOrderByUserControl())
			{
				// The control is told at runtime which grid it sorts.
				sb.AppendLine(string.Format("{0}.GridControlName = {1}.InternalName", this.GetControlName("OrderByUC"), this.GetControlName("Grid")));
				// The GridOrders collection is rebuilt from scratch each time the Start event
				// runs.
				sb.AppendLine("&" + this.GetGeneratedName("GridOrders") + " = new()");

				// The position is 1-based and counts only sortable columns. For columns A
				// (sortable), B (no option) and C (sortable), A gets index 1 and C gets index 2.
				int pos = 0;
				foreach (BaseDesignerNode column in this.GetChildByType<GridColumnsNode>().Children)
				{
					// A value of -1 means there is no order option for that direction. Otherwise
					// it is the zero-based index into the order option list.
					int ascendingOrderPosition = -1;
					int descendingOrderPosition = -1;
					if (column is AttributeNode)
					{
						var attr = column as AttributeNode;

						// Attribute columns match only options whose attribute has the same name.
						// For options [A asc, A desc, X asc], attribute column A gets ascending 0
						// and descending 1.
						ascendingOrderPosition  = this.GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(or => (or.Attribute != null && or.Attribute.Name == attr.Attribute.Name && or.Ascending));
						descendingOrderPosition = this.GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(or => (or.Attribute != null && or.Attribute.Name == attr.Attribute.Name && !or.Ascending));
					}
					else if (column is VariableNode)
					{
						var var = column as VariableNode;
						// Hidden variable columns keep -1 for both directions and are skipped. In
						// the example above, a visible variable X gets ascending 2 and descending
						// -1.
						if (var.Visible)
						{
							ascendingOrderPosition  = this.GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(or => (or.VariableName == var.Name && or.Ascending));
							descendingOrderPosition = this.GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(or => (or.VariableName == var.Name && !or.Ascending));
						}
					}

					// Columns with no option in either direction produce no entry and do not
					// advance the position.
					if (ascendingOrderPosition == -1 && descendingOrderPosition == -1)
						continue;

					pos++;
					// A new GridOrder object is created for every column, so entries already added
					// to the collection are not overwritten.
					sb.AppendLine("&" + this.GetGeneratedName("GridOrder") + " = new()");
					sb.AppendLine(string.Format("&{0}.AscendingOrder = {1}", this.GetGeneratedName("GridOrder"), ascendingOrderPosition));
					sb.AppendLine(string.Format("&{0}.DescendingOrder = {1}", this.GetGeneratedName("GridOrder"), descendingOrderPosition));
					sb.AppendLine(string.Format("&{0}.GridColumnIndex = {1}", this.GetGeneratedName("GridOrder"), pos));
					sb.AppendLine("&" + this.GetGeneratedName("GridOrders") + ".Add(&" + this.GetGeneratedName("GridOrder") + ")");
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("ColumnOrderChanged")]
		public string GenerateColumnOrderChangedEvent()
		{
			StringBuilder sb;
			// The handler exists only when the effective runtime column reordering setting is
			// Allow. Any other value yields null, and no event is generated.
			if (this.GetAllowRuntimeColumnOrderCustomizationEffectiveValue() != RuntimeColumnReorderValue.Allow)
				return null;

			sb = new StringBuilder();
			this.AppendColumnOrderChangedEventCode(sb);
			return sb.ToString();
		}

		#endregion

		#region Export and import

		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("ExportEvent")]
		public string GenerateExportEvent()
		{
			// Excel export, dispatched through the shared report helper.
			return this.GenerateReportEvent(ReportTypes.Excel);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("ExportToCsvEvent")]
		public string GenerateExportToCsvEvent()
		{
			// CSV export uses the same path with the Csv report type.
			return this.GenerateReportEvent(ReportTypes.Csv);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("ImportFromCsv")]
		public string GenerateImportFromCsvEvent()
		{
			// CSV import also goes through the export generator table, keyed by ImportCsv.
			return this.GenerateReportEvent(ReportTypes.ImportCsv);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GenerateReportEvent(ReportTypes exportAction)
		{
			// Indexed lookup by report type, cast to ImportExportGenerator so the event methods
			// below are available.
			ImportExportGenerator generator = (ImportExportGenerator)this.ExportGenerators[exportAction];
			// The generator decides whether the event is needed. If it is not, null suppresses the
			// event.
			if (generator.ShouldGenerateEvent())
			{
				return generator.GetEvent().ToString();
			}
			return null;
		}

		#endregion
	}
}
