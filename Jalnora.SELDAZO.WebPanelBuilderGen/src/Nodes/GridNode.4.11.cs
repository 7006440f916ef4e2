/*
 * Generates the source text for a grid node's events and subroutines in a web panel designer:
 * ordering through the order-by control, export and import handlers, and the handler for column
 * order changes. The class attributes declare the controls, variables and methods this node
 * contributes, and each method marked with BaseDesignerNodeMethodImplementerAttribute builds the
 * body for the MethodDef whose key it names. ShouldGenerateOrderByUserControl gates both the
 * order-by initialization in the grid start code and the OrderByChanged handler, so the two stay
 * consistent. Export and import bodies come from generators looked up by report type.
 */
using System;
using System.Linq;
using System.Text;
using System.CodeDom;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

using Jalnora.SELDAZO.Common;
using Jalnora.Common.Collections;
using Jalnora.Common.Diagnostics;
using Jalnora.Common;
using Jalnora.Architecture.Common.Types;
using Jalnora.Genexus.Common.Types;
using Jalnora.Common.Services;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Security;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Grid;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Notifications;
using Jalnora.SELDAZO.Common.Parameter;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Text;
using Jalnora.SELDAZO.Common.CodeParseHelper;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef, VariableDef and MethodDef pairs a key used in code, such as "OrderByUC" or
	// "GridOrder", with a name template containing {InternalName}. The OrderByUC and
	// ExtendedGridUC controls share the same template, and the OrderByUCClick and
	// ColumnOrderChanged events hook members of that control.
	[ControlDef("ImportFromCsvCtl",
		ControlType_Enum.WebControl,
		ControlVisibilityType_Enum.Internal,
		"ImportFromCsvControl_{InternalName}",
		false)]
	[ControlDef("ExportToCsvControl",
		ControlType_Enum.WebControl,
		ControlVisibilityType_Enum.Internal,
		"ExportToCsv_{InternalName}",
		false)]
	[ControlDef("ColumnFilterSections",
		ControlType_Enum.WebControl,
		ControlVisibilityType_Enum.Internal,
		"ColumnFilterSections_{InternalName}",
		false)]
	[ControlDef("FreezeColumnTitlesControlContainer",
		ControlType_Enum.WebControl,
		ControlVisibilityType_Enum.Internal,
		"FreezeColumnTitlesContainer_{InternalName}",
		false)]
	[ControlDef("OrderByUC",
		ControlType_Enum.WebControl,
		ControlVisibilityType_Enum.Internal,
		"ExtendedGridUC_{InternalName}",
		false)]
	[ControlDef("ExportControl",
		ControlType_Enum.WebControl,
		ControlVisibilityType_Enum.Internal,
		"Export_{InternalName}",
		false)]
	[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Internal, "SelectedColumnOrder_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Internal, "GridOrder_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Internal, "GridOrders_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Internal, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Internal, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("GridMetadata", VariableVisibilityType_Enum.Internal, "GridMetadata_{InternalName}", true)]
	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Internal, "GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Internal, "GridMetadataColumn_{InternalName}", true)]
	[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Internal, "GridMetadataActionGroup_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Internal, "ExcelFileName_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Internal, "ExcelErr_{InternalName}", true)]
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'Export_{InternalName}'", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'ExportToCsv_{InternalName}'", true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'ImportFromCsv_{InternalName}'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "{InternalName}.OnLineActivate", true)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, "'E_HideShowColumns({InternalName})'", true)]
	[ControlDef("SelectColumns", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Internal, "SELDAZOSelectColumns{InternalName}", false)]
	[ControlDef("ExtendedGridUC", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Internal, "ExtendedGridUC_{InternalName}", false)]

	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, Jalnora.SELDAZO.Common.Interop.IGenerateObject, IVariablesDefinitionGenerator
	{
		//Since this method checks if there are attributes or variables to show in the user control
		//it is not possible to cache the result.
		public bool ShouldGenerateOrderByUserControl()
		{
			// Settings are read again on every call, so a settings change affects the next
			// generation without any invalidation.
			WebPanelDesignerSettings gridSettings = ((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>();
			// Only grids with a base table whose settings enable the order-by control can get it,
			// and every other case falls through to false.
			if (BaseGridNode.GridType_Enum.WithBaseTable == GridType && gridSettings.ShowOrderByUserControl)
			{
				OrdersNode ordersNode = this.GetChildByType<OrdersNode>();
				if (ordersNode != null)
				{
					// Returns true when any order option either matches a grid attribute of this
					// root with the same sequence number, or matches a grid variable with that
					// sequence number.
					return ordersNode.GecyviLorptions().Any((OrderOption or) =>
					{
						// An attribute counts only when it belongs to this node's own root, so
						// attributes from another root that share a sequence number do not enable
						// the control.
						if (this.GridAttributes.Any(x => (IRootNode)x.RootNode == this.RootNode && x.SequenceNumber == or.SequenceNumber))
							return true;
						return this.GridVariables.Any(x => x.SequenceNumber == or.SequenceNumber);
					});
				}

				// Without an OrdersNode, a WebFormNode root still gets the control even though
				// there are no order options to match.
				if (RootNode is WebFormNode)
					return true;
			}
			return false;
		}

		// The base start code is appended first, so the order-by initialization lines always come
		// after it in the generated event.
		internal override void AppendGridStartEventCode(StringBuilder sb)
		{
			base.AppendGridStartEventCode(sb);
			AppendOrderByUCInitializationCode(sb);
		}

		private void AppendOrderByUCInitializationCode(StringBuilder sb)
		{
			if (ShouldGenerateOrderByUserControl())
			{
				// GridControlName is only wired when the referenced data provider is a web form.
				if (GetReferencedElement(this, ReferencedElementType.DataProvider) is Jalnora.SELDAZO.ObjectDesigner.Interop.IWebForm)
				{
					sb.AppendLine(GetControlVariableName("OrderByUC") + ".GridControlName = " + GetControlVariableName("Grid") + ".InternalName");
				}
				// The generated code recreates the GridOrders collection at each start, so entries
				// from an earlier run are not carried over.
				sb.AppendLine(string.Concat("&", GetInternalNameFor("GridOrders"), " = new()"));

				// The index counts only orderable columns and starts at 1. With columns A (not
				// orderable), B and C, B gets 1 and C gets 2, and A's position is never counted.
				int gridColumnIndex = 0;
				OrdersNode ordersNode = this.GetChildByType<OrdersNode>();
				// The loop is skipped when ordersNode is null.
				// ShouldGenerateOrderByUserControl can return true for a WebFormNode root when
				// there is no OrdersNode child.
				if (ordersNode != null)
				foreach (BaseDesignerNode node in this.GetChildByType<GridColumnsNode>().Children)
				{
					// Columns that are neither attributes nor variables keep both values at -1 and
					// are dropped by the filter below.
					int ascending = -1;
					int descending = -1;
					if (node is AttributeNode)
					{
						AttributeNode attribute = (AttributeNode)node;
						// Both indexes are positions in the list returned by GecyviLorptions, and
						// -1 means that direction has no matching option. A match needs the
						// sequence number and the attribute name to agree, and the Descending flag
						// picks the direction.
						ascending = ordersNode.GecyviLorptions().FindIndex(or => or.SequenceNumber == attribute.SequenceNumber && or.Attribute.AttName == attribute.Attribute.AttName && !or.Descending);
						descending = ordersNode.GecyviLorptions().FindIndex(or => or.SequenceNumber == attribute.SequenceNumber && or.Attribute.AttName == attribute.Attribute.AttName && or.Descending);
					}
					else if (node is VariableNode)
					{
						VariableNode variable = (VariableNode)node;
						// Variables are matched on Variable.Order rather than on a name, together
						// with the sequence number.
						ascending = ordersNode.GecyviLorptions().FindIndex(or => or.SequenceNumber == variable.SequenceNumber && or.Variable.Order == variable.Variable.Order && !or.Descending);
						descending = ordersNode.GecyviLorptions().FindIndex(or => or.SequenceNumber == variable.SequenceNumber && or.Variable.Order == variable.Variable.Order && or.Descending);
					}

					// Filter out columns that are not orderable
					if (ascending == -1 && descending == -1)
					{
						continue;
					}
					// The counter is incremented only after the filter, which is what keeps the
					// numbering free of gaps.
					++gridColumnIndex;

					// Each orderable column emits five lines: a new GridOrder, its two option
					// indexes, its column index, and the Add into GridOrders. If the option list
					// is [X ascending, X descending], column X gets AscendingOrder = 0 and
					// DescendingOrder = 1.
					sb.AppendLine(string.Concat("&", GetInternalNameFor("GridOrder"), " = new()"));
					sb.AppendLine(string.Format("&{0}.AscendingOrder = {1}", GetInternalNameFor("GridOrder"), ascending));
					sb.AppendLine(string.Format("&{0}.DescendingOrder = {1}", GetInternalNameFor("GridOrder"), descending));
					sb.AppendLine(string.Format("&{0}.GridColumnIndex = {1}", GetInternalNameFor("GridOrder"), gridColumnIndex));
					sb.AppendLine(string.Concat("&", GetInternalNameFor("GridOrders"), ".Add(&", GetInternalNameFor("GridOrder"), ")"));
				}
			}
		}

		// The three export and import events differ only in the report type used to pick the
		// generator.
		[BaseDesignerNodeMethodImplementerAttribute("ExportEvent")]
		public string GenerateExportEvent()
		{
			return GenerateReportEvent(Common.Report.ReportTypes.XLSX);
		}

		[BaseDesignerNodeMethodImplementerAttribute("ExportToCsvEvent")]
		public string GenerateExportToCsvEvent()
		{
			return GenerateReportEvent(Common.Report.ReportTypes.CSV);
		}

		[BaseDesignerNodeMethodImplementerAttribute("ImportFromCsv")]
		public string GenerateImportFromCsvEvent()
		{
			return GenerateReportEvent(Common.Report.ReportTypes.ImportFromCsv);
		}

		// The entry for the report type is cast to ImportExportGenerator. If the lookup yields
		// null, the method returns null instead of an event body.
		private string GenerateReportEvent(ReportTypes exportAction)
		{
			ImportExportGenerator generator = (ImportExportGenerator)ExportGenerators[exportAction];
			if (generator != null)
				return generator.GenerateExportEvent();
			return null;
		}

		[BaseDesignerNodeMethodImplementerAttribute("ColumnOrderChanged")]
		public string GenerateColumnOrderChangedEvent()
		{
			// A body is produced only when the effective runtime column reorder value is Page. It
			// re-applies the freeze column titles code after the columns are reordered, and any
			// other value returns null.
			if (RuntimeColumnReorderValue.Page == GetAllowRuntimeColumnOrderCustomizationEffectiveValue())
			{
				StringBuilder sb = new StringBuilder();
				AppendFreezeColumnTitlesMethodCode(sb);
				return sb.ToString();
			}
			return null;
		}

		[BaseDesignerNodeMethodImplementerAttribute("OrderByUCClick")]
		public string GenerateHeaderOrderByUCClickHandlerEvent()
		{
			// Uses the same check as the start event initialization, so no OrderByChanged handler
			// is emitted for a control that is never set up.
			if (!ShouldGenerateOrderByUserControl())
				return null;

			StringBuilder sb = new StringBuilder();
			// The order chosen in the control becomes the grid's OrderedBy value.
			sb.AppendLine("&" + GetInternalNameFor("OrderedBy") + " = &" + GetInternalNameFor("SelectedOrderBy"));
			if (this.ShouldGenerateOrderByUI())
			{
				// When the order-by UI is also generated, its settings variable is updated as
				// well, so both places show the same order.
				sb.AppendLine("&" + GetInternalNameFor("GridSettingsOrderedBy") + " = &" + GetInternalNameFor("OrderedBy"));
			}
			WebPanelDesignerSettings gridSettings = ((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>();
			switch (GridType)
			{
				// For these grid types the grid control pages itself, so GoToFirstPage picks
				// between FirstPage() and a plain Refresh().
				case GridType_Enum.WithBaseTable:
				case GridType_Enum.SDTGrid:
					if (gridSettings.GoToFirstPage)
						sb.AppendLine(GetControlVariableName("Grid") + ".FirstPage()");
					else
						sb.AppendLine(GetControlVariableName("Grid") + ".Refresh()");
					break;
				// For these grid types the page number is held in the CurrentPage variable. Going
				// to the first page therefore means setting it to 1 before Refresh().
				case GridType_Enum.WithoutBaseTable:
				case GridType_Enum.DataProviderGrid:
					if (gridSettings.GoToFirstPage)
					{
						sb.AppendLine("&" + GetInternalNameFor("CurrentPage") + " = 1");
						sb.AppendLine(GetControlVariableName("Grid") + ".Refresh()");
					}
					else
						sb.AppendLine(GetControlVariableName("Grid") + ".Refresh()");
					break;
				// Any other grid type only refreshes and ignores GoToFirstPage.
				default:
					sb.AppendLine(GetControlVariableName("Grid") + ".Refresh()");
					break;
			}
			return sb.ToString();
		}
	}
}
