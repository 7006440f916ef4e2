/*
 * Declares, through attributes, the events, subroutines, controls and variables a grid contributes
 * to the generated panel, each named from a template that embeds {InternalName} so several grids
 * in one panel get distinct names. The class decides which grid features get generated: runtime
 * column selection, grid configuration, frozen titles, check-all and the grid key. Most of these
 * decisions ask the GridColumnsNode child and fall back to "off" when that child is missing. It
 * also supplies property visibility and default values for the designer, builds a selection
 * summary from the grid's columns, and trims the allowed child types.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Helpers.IO;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Udm.Framework;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common.Services;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Interop;
using Constants = Jalnora.SELDAZO.Common.Constants;
using LabelVisibility = Jalnora.SELDAZO.Common.PropertyDefinitions.LabelVisibility;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[MethodDef("SwitchToGridView", MethodType_Enum.NotEvent, MethodVisibilityType_Enum.Protected, "'ToggleContentView_{InternalName}'", true)]
	[ControlDef("SelectColumns", ControlType_Enum.HtmlControl, ControlVisibilityType_Enum.GenerateObject, "K2BSelectColumns{InternalName}", false)]
	[MethodDef("ImportFromCsv", MethodType_Enum.NotEvent, MethodVisibilityType_Enum.GenerateObject, "'ImportFromCsv_{InternalName}'", true)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.HtmlControl, ControlVisibilityType_Enum.GenerateObject, "ImportFromCsvControl_{InternalName}", false)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.NotEvent, MethodVisibilityType_Enum.GenerateObject, "'ExportToCsv_{InternalName}'", true)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.HtmlControl, ControlVisibilityType_Enum.GenerateObject, "ExportToCsv_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.HtmlControl, ControlVisibilityType_Enum.GenerateObject, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("ExportControl", ControlType_Enum.HtmlControl, ControlVisibilityType_Enum.GenerateObject, "Export_{InternalName}", false)]
	[ControlDef("ExtendedGridUC", ControlType_Enum.HtmlControl, ControlVisibilityType_Enum.GenerateObject, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.HtmlControl, ControlVisibilityType_Enum.GenerateObject, "ExtendedGridUC_{InternalName}", false)]
	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.GenerateObject, "GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.GenerateObject, "SelectedColumnOrder_{InternalName}", true)]
	[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.GenerateObject, "GridMetadataColumn_{InternalName}", true)]
	[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.GenerateObject, "GridMetadataActionGroup_{InternalName}", true)]
	[VariableDef("GridMetadata", VariableVisibilityType_Enum.GenerateObject, "GridMetadata_{InternalName}", true)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.HtmlControl, ControlVisibilityType_Enum.GenerateObject, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.GenerateObject, "GridOrders_{InternalName}", true)]
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.GenerateObject, "GridOrder_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.GenerateObject, "ExcelErr_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.GenerateObject, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.GenerateObject, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.GenerateObject, "ExcelFileName_{InternalName}", true)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.GenerateObject, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.GenerateObject, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.NotEvent, MethodVisibilityType_Enum.GenerateObject, "{InternalName}.OnLineActivate", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.GenerateObject, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.NotEvent, MethodVisibilityType_Enum.GenerateObject, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("ExportEvent", MethodType_Enum.NotEvent, MethodVisibilityType_Enum.GenerateObject, "'Export_{InternalName}'", true)]
	[MethodDef("ColumnOrderChanged", MethodType_Enum.NotEvent, MethodVisibilityType_Enum.GenerateObject, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[MethodDef("SelectColumns", MethodType_Enum.NotEvent, MethodVisibilityType_Enum.GenerateObject, "'E_SelectColumns({InternalName})'", true)]
	public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
	{
		// Both conditions must hold; because of short-circuiting,
		// ShouldGenerateRuntimeColumnSelection only runs when the setting is on, and its three out
		// collections are discarded since only the yes/no answer matters here.
		public bool ShouldGenerateAllowRuntimeColumnSelection()
		{
			return GetAllowRuntimeColumnSelectionValue() && ShouldGenerateRuntimeColumnSelection(out IEnumerable<AttributeNode> _, out IEnumerable<VariableNode> _, out IEnumerable<SDTVariableNode> _);
		}

		// Reads the user setting with two guards before it: with client-controls web forms the
		// answer is false unless GenerateGridSettings is set, and a grid with no GridColumnsNode
		// child has nothing to select. For example, GenerateGridSettings false on a ClientControls
		// form gives false even if the columns allow customization.
		public bool GetAllowRuntimeColumnSelectionValue()
		{
			if (!GenerateGridSettings && TheWebFormNode.GetWebForm() == WebFormGenerators_Enum.ClientControls)
				return false;
			if (GetChildByType<GridColumnsNode>() == null)
				return false;
			return GetChildByType<GridColumnsNode>().HasRuntimeColumnCustomization;
		}

		// Freezing titles needs a columns child that supports it; otherwise None is forced,
		// whatever the columns node's own setting says.
		public override FreezeColumnTitlesEnum GetEffectiveFreezeColumnTitles()
		{
			if (GetChildByType<GridColumnsNode>() == null || !GetChildByType<GridColumnsNode>().SupportsFreezeColumnTitles)
				return FreezeColumnTitlesEnum.None;
			return GetChildByType<GridColumnsNode>().GetEffectiveFreezeColumnTitles();
		}

		// With no columns child there is nothing to scroll horizontally, so Disabled is the
		// fallback.
		protected override HorizontalScrollEnum GetEffectiveHorizontalScroll()
		{
			if (GetChildByType<GridColumnsNode>() == null)
				return HorizontalScrollEnum.Disabled;
			return GetChildByType<GridColumnsNode>().GetEffectiveHorizontalScroll();
		}

		// Grid configuration is generated when any of three features needs it: runtime column
		// selection, runtime column order, or a reorder setting other than UserCanNot. The checks
		// short-circuit left to right.
		public bool ShouldGenerateGridConfiguration()
		{
			return ShouldGenerateAllowRuntimeColumnSelection() ||
				   this.HasRuntimeColumnOrder() ||
				   GetAllowRuntimeColumnOrderCustomizationEffectiveValue() != RuntimeColumnReorderValue.UserCanNot;
		}

		// The freeze UI is offered only when the user can choose; any other effective value,
		// including None, leaves it out.
		public override bool IncludeFreezeColumnTitlesUI => GetFreezeColumnTitlesEffectiveValue() == FreezeColumnTitlesEnum.UserCan;

		// Null when the grid has no columns child, thanks to the null-conditional access.
		public Jalnora.SELDAZO.Common.Types.ConditionalThemeClasses ConditionalRowClasses => GetChildByType<GridColumnsNode>()?.ConditionalRowClasses;

		// Decides which properties the designer shows; names not listed here fall through to the
		// base grid's rules.
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				// The export layout, condition and generated object name are shown only when at
				// least one export generator produces CSV.
				case "ExportLayout":
				case "ExportCondition":
				case "GeneratedExportObjectName":
					return ExportGenerators.Where(g => g.TheReportType == ReportTypes.Csv).Any();
				// Reads AllowSelection from the supplied property bag rather than from the node,
				// so visibility follows the value held in that bag.
				case "GenerateOnLineActivateEvent":
					return propertyBag.GetPropertyValue<bool>("AllowSelection");
				case "CustomRender":
					return TheWebFormNode.GetWebForm() != WebFormGenerators_Enum.ClientControls;
				case "Export":
					return IsExportSupported();
				default:
					return base.IsVisibleProperty(propertyName, propertyBag);
			}
		}

		// Returning true tells the caller this method supplied the default; other property names
		// are left to the base class.
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "ExportLayout":
					// A null default is still reported as supplied (true) when no default export
					// layout exists, so the property defaults to empty.
					value = null;
					if (DefaultExportLayout != null)
					{
						value = new KBObjectReference((KBObject)DefaultExportLayout);
					}
					return true;
				case "GeneratedExportObjectName":
					// The default name joins the knowledge-base object name and the grid name with
					// no separator: an object "Orders" with grid "Grid1" gives "OrdersGrid1",
					// which replaces every "<ObjectName>" in ExportObjectNamePattern.
					string objectName = KBObject.Name + Name;
					value = ExportObjectNamePattern.Replace("<ObjectName>", objectName);
					return true;
				default:
					return base.GetDefaultValue(propertyName, properties, out value);
			}
		}

		// Builds a grid-style selection summary named after the grid with "_SelectionSummary"
		// appended, initialized through the part before its render mode and fields are set.
		internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
		{
			var summary = new SelectionSummaryNode(this, (FormDesignerPart)Part);
			summary.Name = Name + "_SelectionSummary";
			Part.InitializeNode(summary);
			summary.GridSummaryRender = SelectionSummaryNode.GridSummaryRender_Enum.Grid;

			// The grid must have a GridColumnsNode child here, since its result is used directly.
			// One summary field is added per IGridItem child, in child order; other children are
			// skipped.
			foreach (var item in GetChildByType<GridColumnsNode>().Children.Where(i => i is IGridItem)
						.Cast<IGridItem>())
			{
				var summaryField = new SelectionSummaryFieldNode(summary, (FormDesignerPart)Part);
				summaryField.DataItem = item.DataItem;

				summary.Children.Add(summaryField);
			}

			return summary;
		}

		internal override bool NeedGenerateGridKey
		{
			get
			{
				// Nested grids never generate a key, whatever their actions or selection mode.
				if (IsNestedGrid)
					return false;

				// The XPath searches every descendant Action of the columns node for
				// Confirm="Conditional"; a missing columns node counts as no such action, and new
				// row selection alone is also enough to require the key.
				return (GetChildByType<GridColumnsNode>()?.SelectElements(".//Action[@Confirm = \"Conditional\"]").Any() ?? false)
					   || ShouldGenerateNewRowSelection();
			}
		}

		// The new check-all is generated only on non-client-controls forms, only when rows are
		// selectable or have a checkbox column, and only with one-page-at-a-time paging; any other
		// paging mode gives false.
		public override bool ShouldGenerateNewCheckAll()
		{
			if (TheWebFormNode.GetWebForm() == WebFormGenerators_Enum.ClientControls)
				return false;

			HasMultirrow(out var hasMultirow, out var rowSelection, out var rowCheckBoxColumn);
			if (!(rowSelection || rowCheckBoxColumn))
				return false;

			return GetPagingMode() == PagingMode.OnePageAtATime;
		}

		// Removes BusinessAnalysisViewNode from the allowed child types when it is not supported
		// for this grid; otherwise the base list is returned unchanged.
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			if (!BusinessAnalysisViewNode.IsSupported(this))
				return base.GetSupportChildsTypes().Where(c => c != typeof(BusinessAnalysisViewNode));

			return base.GetSupportChildsTypes();
		}
	}
}
