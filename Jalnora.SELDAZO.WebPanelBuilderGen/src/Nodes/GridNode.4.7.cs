/*
 * Emits event and initialization code, as text, for a grid designer node.
 * ShouldGenerateOrderByUserControl is the gate for the order-by user control; both
 * AppendOrderByUCInitializationCode and the OrderByUCClick handler consult it.
 * AppendGridStartEventCode extends the base start code with metadata setup and then order-by
 * setup. The export and import events are delegated to the generator stored in ExportGenerators
 * under the matching report type. The column-order-changed event is generated only when runtime
 * column reordering resolves to True.
 */
using System;
using System.Linq;
using System.Text;

using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Definitions;
using Artech.Common.Framework.Properties;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects.Procedures;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CodeParseHelper.Generators;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Udm.Framework;
using LanviRa.Utils;
using LanviRa.Utils.UI;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generators;
using LanviRa.Resources;
using Artech.Architecture.UI.Framework.Activities;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef, MethodDef and VariableDef name template contains {InternalName}, so two
	// grids on one form get distinct names. The first argument is the key later passed to
	// GetControlName or GetVariableName. OrderByUC and ExtendedGridUC share one template, so they
	// resolve to the same control name.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons),
		InternalNameVisible=true,
		InternalNameDescription="Name",
		CaptionProperties = "InternalName",
		ManagesChildrenSet = true)]
	[ControlDef("SelectColumns", ControlType_Enum.Variable, ControlVisibilityType_Enum.Public,  "SELDAZOSelectColumns{InternalName}", false)]
	[ControlDef("ExtendedGridUC", ControlType_Enum.Variable, ControlVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.Variable, ControlVisibilityType_Enum.Public, "ExportToCsv_{InternalName}", false)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.Variable, ControlVisibilityType_Enum.Public, "ImportFromCsvControl_{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.Variable, ControlVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("ExportControl", ControlType_Enum.Variable, ControlVisibilityType_Enum.Public, "Export_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.Variable, ControlVisibilityType_Enum.Public, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Variable, ControlVisibilityType_Enum.Public, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Export_{InternalName}'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ExportToCsv_{InternalName}'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ImportFromCsv_{InternalName}'", true)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "{InternalName}.OnLineActivate", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected,  "'ToggleContentView_{InternalName}'", true)]
	[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Private, "SelectedColumnOrder_{InternalName}", true)]
	[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Private, "GridMetadataActionGroup_{InternalName}", true)]
	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Private, "GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Private, "GridMetadataColumn_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
	[VariableDef("GridMetadata", VariableVisibilityType_Enum.Private, "GridMetadata_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Private, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}", true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid,IStandardActionsSecurity, Jalnora.SELDAZO.Common.Interop.IGenerateObject, Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesDefinitionGenerator
	{
		// Returns true only if every one of these holds: the root node is a WebFormNode, the
		// settings have IsContentView set, an OrdersNode child exists with HasOrderOptions, and at
		// least one option's OrderByColumn exactly equals the Id of a grid attribute or grid
		// variable. For example, an attribute with Id "Price" and only the option "-Price" gives
		// false, because the descending prefix prevents an exact match.
		public bool ShouldGenerateOrderByUserControl()
		{
			WebPanelDesignerSettings webPanelDesignerSettings = ((FormDesignerPart)this.FormDesigner).GetSettingsProperties<WebPanelDesignerSettings>();
			OrdersNode childByType = base.GetChildByType<OrdersNode>();
			WebFormNode webFormNode = this.FormDesigner.RootNode as WebFormNode;
			// Short-circuit order matters: childByType is tested for null before HasOrderOptions
			// is read.
			if (webFormNode == null || !webPanelDesignerSettings.IsContentView || childByType == null || !childByType.HasOrderOptions)
			{
				return false;
			}
			return childByType.GecyviLorptions().Any(delegate(OrderOption or)
			{
				// An option with no column is skipped, and Any moves on to the next option.
				if (or.OrderByColumn == null)
				{
					return false;
				}
				if (this.GridAttributes.Any((IGridAttributeNode als) => string.Equals(als.Id, or.OrderByColumn)))
				{
					return true;
				}
				return this.GridVariables.Any((IGridVariableNode alt) => string.Equals(alt.Id, or.OrderByColumn));
			});
		}

		internal override void AppendGridStartEventCode(StringBuilder sb)
		{
			// The output order is base start code, a blank line, metadata initialization, then
			// order-by initialization.
			base.AppendGridStartEventCode(sb);
			sb.AppendLine();
			this.AppendGridMetadataInitializationCode(sb);
			this.AppendOrderByUCInitializationCode(sb);
		}

		private void AppendOrderByUCInitializationCode(StringBuilder sb)
		{
			// Nothing is emitted unless the framework is GXWeb and the order-by gate passes.
			if (this.RootNode.Framework != WebFormGenerators_Enum.GXWeb || !this.ShouldGenerateOrderByUserControl())
			{
				return;
			}
			// Binds the user control to the grid through the grid control's InternalName, then
			// starts an empty GridOrders collection that the loop fills.
			sb.AppendLine(this.GetControlName("OrderByUC") + ".GridControlName = " + this.GetControlName("Grid") + ".InternalName");
			sb.AppendLine("&" + this.GetVariableName("GridOrders") + " = new()");
			// num is incremented only for columns that have at least one matching order option.
			// GridColumnIndex is therefore a 1-based position among orderable columns, not among
			// all columns. Example: column A has no option and column B matches "B" at list index
			// 0 and "-B" at index 2. B is emitted with AscendingOrder 0, DescendingOrder 2 and
			// GridColumnIndex 1.
			int num = 0;
			// The loop reads the GridColumnsNode child's Children without a null check.
			foreach (BaseDesignerNode baseDesignerNode in base.GetChildByType<GridColumnsNode>().Children)
			{
				// Both indices start at -1, the FindIndex result for "not found". Nodes that are
				// neither attributes nor visible variables keep these values and are skipped.
				int childAscendingIndex = -1;
				int childDescendingIndex = -1;
				if (baseDesignerNode is AttributeNode)
				{
					AttributeNode att = baseDesignerNode as AttributeNode;
					// The string.Equals comparison here tolerates an option with a null
					// OrderByColumn, as ShouldGenerateOrderByUserControl does.
					childAscendingIndex = base.GetChildByType<OrdersNode>().GecyviLorptions().FindIndex((OrderOption or) => string.Equals(or.OrderByColumn, att.Id));
					// A descending option is matched by the column key prefixed with "-".
					// Ascending and descending options are looked up independently, so either
					// index can be -1.
					childDescendingIndex = base.GetChildByType<OrdersNode>().GecyviLorptions().FindIndex((OrderOption or) => string.Equals(or.OrderByColumn, "-" + att.Id));
				}
				else if (baseDesignerNode is VariableNode)
				{
					VariableNode variableNode = baseDesignerNode as VariableNode;
					if (variableNode.Visible)
					{
						// Variables are matched by GetName(), while attributes are matched by Id.
						childAscendingIndex = base.GetChildByType<OrdersNode>().GecyviLorptions().FindIndex((OrderOption or) => string.Equals(or.OrderByColumn, variableNode.GetName()));
						childDescendingIndex = base.GetChildByType<OrdersNode>().GecyviLorptions().FindIndex((OrderOption or) => string.Equals(or.OrderByColumn, "-" + variableNode.GetName()));
					}
				}
				// A column is skipped when it has neither an ascending nor a descending option, so
				// it adds no entry and does not advance num.
				if (childAscendingIndex == -1 && childDescendingIndex == -1)
				{
					continue;
				}
				num++;
				// A fresh GridOrder is created for each column before its fields are set and it is
				// added to GridOrders.
				sb.AppendLine("&" + this.GetVariableName("GridOrder") + " = new()");
				sb.AppendLine(string.Format("&{0}.AscendingOrder = {1}", this.GetVariableName("GridOrder"), childAscendingIndex));
				sb.AppendLine(string.Format("&{0}.DescendingOrder = {1}", this.GetVariableName("GridOrder"), childDescendingIndex));
				sb.AppendLine(string.Format("&{0}.GridColumnIndex = {1}", this.GetVariableName("GridOrder"), num));
				sb.AppendLine("&" + this.GetVariableName("GridOrders") + ".Add(&" + this.GetVariableName("GridOrder") + ")");
			}
		}

		[BaseDesignerNodeMethodImplementer("ExportEvent")]
		public string GenerateExportEvent() => this.GenerateReportEvent(Jalnora.SELDAZO.Common.Report.ReportTypes.Excel);

		[BaseDesignerNodeMethodImplementer("ExportToCsvEvent")]
		public string GenerateExportToCsvEvent() => this.GenerateReportEvent(Jalnora.SELDAZO.Common.Report.ReportTypes.CSV);

		[BaseDesignerNodeMethodImplementer("ImportFromCsv")]
		public string GenerateImportFromCsvEvent() => this.GenerateReportEvent(Jalnora.SELDAZO.Common.Report.ReportTypes.ImportCSV);

		private string GenerateReportEvent(Jalnora.SELDAZO.Common.Report.ReportTypes exportAction)
		{
			// The generator is looked up by report type. If the stored value is not an
			// ImportExportGenerator, null is returned instead of event text.
			if (this.ExportGenerators[exportAction] is ImportExportGenerator primaryReport)
				return primaryReport.GenerateReportEvent() as string;
			else
				return null;
		}

		/// <summary>
		/// Generates the OnColumnOrderChanged event
		/// </summary>
		/// <returns>String containing the generated event's definition</returns>
		[BaseDesignerNodeMethodImplementer("ColumnOrderChanged")]
		public string GenerateColumnOrderChangedEvent()
		{
			StringBuilder stringBuilder = new StringBuilder();
			// Any effective value other than True yields null instead of an empty string.
			if (this.GetAllowRuntimeColumnOrderCustomizationEffectiveValue() == RuntimeColumnReorderValue.True)
			{
				this.AppendColumnOrderChangedEventCode(stringBuilder);
				return stringBuilder.ToString();
			}
			return null;
		}


		[BaseDesignerNodeMethodImplementer("OrderByUCClick")]
		public string GenerateHeaderOrderByUCClickHandlerEvent()
		{
			// Uses the same gate as the start-event initialization, but without the GXWeb
			// framework check made there.
			if (!this.ShouldGenerateOrderByUserControl())
			{
				return null;
			}
			StringBuilder stringBuilder = new StringBuilder();
			// Copies the order the user picked in the control into the OrderedBy variable before
			// the grid reloads.
			stringBuilder.AppendLine("&" + this.GetVariableName("OrderedBy") + " = &" + this.GetVariableName("SelectedOrderBy"));
			// The persisted settings copy is written only when PersistGridSettings is set and
			// ShouldGenerateOrderByUI also holds.
			if (this.PersistGridSettings && this.ShouldGenerateOrderByUI())
			{
				stringBuilder.AppendLine("&" + this.GetVariableName("GridSettingsOrderedBy") + " = &" + this.GetVariableName("OrderedBy"));
			}
			BaseGridNode.GridType_Enum gridType = this.GridType;
			WebPanelDesignerSettings webPanelDesignerSettings = ((FormDesignerPart)this.FormDesigner).GetSettingsProperties<WebPanelDesignerSettings>();
			// default(GridType_Enum) is the enum's zero value, so that value is handled like
			// WithoutBaseTable and DataProviderGrid grids.
			if (gridType == default(BaseGridNode.GridType_Enum) || gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.DataProviderGrid)
			{
				// The PaginationType match is exact and case-sensitive. Any other value falls
				// through to a plain refresh.
				if (string.Equals(webPanelDesignerSettings.PaginationType, "GoToFirstPage"))
				{
					// For these grid types, going back to the first page means setting the
					// CurrentPage variable to 1 before the refresh reloads the rows.
					stringBuilder.AppendLine("&" + this.GetVariableName("CurrentPage") + " = 1");
					stringBuilder.AppendLine(this.GetControlName("Grid") + ".Refresh()");
				}
				else
				{
					stringBuilder.AppendLine(this.GetControlName("Grid") + ".Refresh()");
				}
			}
			else if ((gridType == BaseGridNode.GridType_Enum.WithBaseTable || gridType == BaseGridNode.GridType_Enum.SDTGrid) && string.Equals(webPanelDesignerSettings.PaginationType, "GoToFirstPage"))
			{
				// Base-table and SDT grids return to the first page through FirstPage() rather
				// than through a page variable.
				stringBuilder.AppendLine(this.GetControlName("Grid") + ".FirstPage()");
			}
			else
			{
				// Covers base-table and SDT grids whose pagination is not "GoToFirstPage", and any
				// other grid type, with a plain refresh.
				stringBuilder.AppendLine(this.GetControlName("Grid") + ".Refresh()");
			}
			return stringBuilder.ToString();
		}
	}
}
