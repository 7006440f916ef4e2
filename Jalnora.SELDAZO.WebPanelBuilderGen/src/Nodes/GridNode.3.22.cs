/*
 * Describes the grid node of a web panel designer: its attributes declare the user controls,
 * variables, events and subroutines the grid brings along, and its members answer designer and
 * generator questions about it. Most answers come from the grid's GridColumnsNode child, looked up
 * with GetChildByType each time it is needed, with a fallback when that child is absent. Other
 * members decide which properties are shown and what defaults they get, and build a selection
 * summary from the grid's columns.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Every control, variable and method name template in these attributes includes
	// {InternalName}, so each grid node gets its own set of generated names.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid",
				typeof(LanviRa.Resources.Icons),
				InternalNameVisible = true,
				InternalNameDescription = "Name",
				CaptionProperties = "InternalName",
				ManagesChildrenSet = true
	)]

	// Controls

	[ControlDef("OrderByUC", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.InitializeControls, "OrderByUC_{InternalName}")]

	// Generate SwitchToGridView()
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Public,
			"'ToggleContentView_{InternalName}'"
			, true)]

	[ControlDef("GridTotalsUC", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.InitializeControls, "GridTotalsUC_{InternalName}")]
	[ControlDef("SelectColumns", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.InitializeControls, "K2BSelectColumns{InternalName}")]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.InitializeControls, "FreezeColumnTitlesContainer_{InternalName}")]

	// Variable definition

	[VariableDef("GridOrders", VariableVisibilityType_Enum.Protected, "GridOrders_{InternalName}", true)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.InitializeControls, "ImportFromCsvControl_{InternalName}")]
	[ControlDef("ColumnFilterSections", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.InitializeControls, "ColumnFilterSections_{InternalName}")]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.Protected, "GridTotal_{InternalName}", true)]
	[ControlDef("ExportControl", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.InitializeControls, "Export_{InternalName}")]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Protected, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.Protected, "GridTotals_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Protected, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Protected, "GridColumn_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Protected, "ExcelFileName_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Protected, "ExcelErr_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Protected, "GridColumns_{InternalName}", true)]
	[ControlDef("OverflowMenuUC", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.InitializeControls, "OverflowMenuUC_{InternalName}")]
	[ControlDef("ExportToCsvControl", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.InitializeControls, "ExportToCsv_{InternalName}")]
	[ControlDef("GridFiltersUC", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.InitializeControls, "GridFiltersUC_{InternalName}")]

	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'E_HideShowColumns({InternalName})'", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Protected, "GridOrder_{InternalName}", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "{InternalName}.OnLineActivate", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'Export_{InternalName}'", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ExportToCsv_{InternalName}'", true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ImportFromCsv_{InternalName}'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "OrderByUC_{InternalName}.OrderByChanged", true)]

	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject
	{
		// The columns child's setting is used only when that child exists and has sub-fixed
		// columns; in every other case the result is SameAsParent.
		public override FreezeColumnTitlesEnum GetEffectiveFreezeColumnTitles()
		{
			if (GetChildByType<GridColumnsNode>() != null && GetChildByType<GridColumnsNode>().HasSubFixedColumns())
			{
				return GetChildByType<GridColumnsNode>().FreezeColumnTitles;
			}
			return FreezeColumnTitlesEnum.SameAsParent;
		}

		// With no columns child there is nothing to read, so the value falls back to Inherited.
		protected override HorizontalScrollEnum GetEffectiveHorizontalScroll()
		{
			if (GetChildByType<GridColumnsNode>() == null)
			{
				return HorizontalScrollEnum.Inherited;
			}
			return GetChildByType<GridColumnsNode>().HorizontalScroll;
		}

		// Grid configuration is needed as soon as either runtime column selection or the popup
		// core is generated.
		public bool ShouldGenerateGridConfiguration()
		{
			return ShouldGenerateAllowRuntimeColumnSelection() || ShouldGeneratePopupCore;
		}

		// Reads this node's own FreezeColumnTitles setting and not the effective one, so
		// SameAsParent or any value other than Yes leaves the UI out.
		public override bool IncludeFreezeColumnTitlesUI
		{
			get { return FreezeColumnTitles == FreezeColumnTitlesEnum.Yes; }
		} 

		public ConditionalThemeClasses ConditionalRowClasses {
			// The null-conditional yields null when the grid has no columns child.
			get { return GetChildByType<GridColumnsNode>()?.ConditionalRowClasses; }
		}

		// Visibility depends on other settings: the OnLineActivate flag shows only while
		// AllowSelection in the bag is true, CustomRender only inside a web form node, and the
		// three export settings only when an Html export generator is registered.
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "GenerateOnLineActivateEvent":
					return propertyBag.GetPropertyValue<bool>("AllowSelection");
				case "CustomRender":
					return this.FindWebFormNode() != null;
				case "Export":
					return IsExportSupported();
				case "ExportLayout":
				case "ExportCondition":
				case "GeneratedExportObjectName":
					return ExportGenerators.FindFirst(x => x.Type == ReportTypes.Html) != null;
				default:
					return base.IsVisibleProperty(propertyName, propertyBag);
			}
		}

		// Both handled cases return true, meaning a default was supplied, even when ExportLayout's
		// default is null because no exported layout exists.
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch(propertyName)
			{
				case "ExportLayout":
					value = null;
					if (ExportedLayout != null)
					{
						value = new KBObjectReference(ExportedLayout);
					}
					return true;
				case "GeneratedExportObjectName":
					// For example, object name "Customers" with internal name "Grid1" gives
					// "CustomersGrid1", and an ExportPrefix of "Export<ObjectName>" then yields
					// "ExportCustomersGrid1".
					string defaultValue = KBObject.Name + RequestedVariableInternalName;
					value = ExportPrefix.Replace("<ObjectName>", defaultValue);
					return true;
				default: 
					return base.GetDefaultValue(propertyName, properties, out value);
			}
		}

		// Builds a grid-rendered summary named after this grid, for example
		// "Grid1_SelectionSummary", with one field per column that is an IGridItem. A
		// GridColumnsNode child is required, since its Elements are read without a null check.
		internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
		{
			SelectionSummaryNode newSelectionSummary = new SelectionSummaryNode(this, FormOrControl);
			newSelectionSummary.RequestedVariableInternalName = RequestedVariableInternalName + "_SelectionSummary";
			//This order is necessary to generate correctly code dependencies 
			FormOrControl.InsertFirstChild(newSelectionSummary);
			newSelectionSummary.SetGridSummaryRender(SelectionSummaryNode.GridSummaryRender_Enum.Grid);
			// Foreach field that should be include
			foreach (IGridItem item in GetChildByType<GridColumnsNode>().Elements.Where(i => i is IGridItem))
			{
				SelectionSummaryFieldNode field = new SelectionSummaryFieldNode(newSelectionSummary, FormOrControl);
				field.VariableReference = item.GetVariableReference();
				newSelectionSummary.Elements.Add(field);
			}

			return newSelectionSummary;
		}

		// Nested grids never need a grid key; otherwise a key is needed when any Action under the
		// columns child has Confirm set to "Conditional", or when new row selection is generated.
		internal override bool NeedGenerateGridKey
		{
			get
			{
				if (IsNestedGrid)
				{
					return false;
				}
				else
				{
					// A missing columns child is treated as having no conditional-confirm actions.
					return (GetChildByType<GridColumnsNode>()?.SelectElements(@".//Action[@Confirm = ""Conditional""]").Any() ?? false) || ShouldGenerateNewRowSelection();
				}
			}
		}

		// Check-all generation is ruled out first when the root web form paginates by popup by
		// default.
		public override bool ShouldGenerateNewCheckAll()
		{
			bool shouldGenMultirow = false,
				hasMultirow = false,
				maybeMultirow = false;

			if (WebFormNode.IsPopupPaginationByDefault(FormOrControl.RootNode as WebFormNode))
			{
				return false;
			}

			// Only the should-generate and maybe-multirow results are used; either one then makes
			// the answer depend on the paging mode being one page at a time.
			HasMultirrow(out hasMultirow, out maybeMultirow, out shouldGenMultirow);
			if (shouldGenMultirow || maybeMultirow)
			{
				return GetPagingMode() == PagingMode.OnePageAtATime;
			}
			return false;
		}

		// BusinessAnalysisViewNode is dropped from the allowed child types when it is not
		// supported for this grid; otherwise the base list is used unchanged.
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			if (!BusinessAnalysisViewNode.IsSupported(this))
			{
				return base.GetSupportChildsTypes().Where(c => c != typeof(BusinessAnalysisViewNode));
			}
			else
			{
				return base.GetSupportChildsTypes();
			}
		}

		// Returns an empty string when runtime column selection is not generated, so no menu item
		// is emitted.
		protected override string getRuntimeColumnSelectionWebForm(WebFormPart webFormPart)
		{
			if (!ShouldGenerateAllowRuntimeColumnSelection())
			{
				return string.Empty;
			}
			// The select-columns icon is looked up by name in the model, and its name then feeds
			// the menu item built for the user control.
			Jalnora.Genexus.Common.Objects.Image selectIcon = ((Jalnora.Genexus.Common.Objects.Image)Jalnora.Genexus.Common.Objects.Image.Get(FormOrControl.Model, "K2BSelectColumn"));
			return CreateMenuItemDefinitionForUC(GetTableOptionVariableName("SelectColumns"), "K2BActionGridImage", selectIcon.Name.ToString(), GetTableOption("SelectColumns"));
		}
	}
}
