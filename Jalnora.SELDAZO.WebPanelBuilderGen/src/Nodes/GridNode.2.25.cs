/*
 * Defines the designer node for a grid in the web panel builder. Its class attributes declare the
 * user controls, events, subroutines and variables the grid contributes, each with a name built
 * from the `{InternalName}` template. The overrides decide which properties the designer shows and
 * what defaults they get. Other overrides build a selection summary from the grid's columns and
 * decide when a grid key and the new check-all are needed. A final override trims the supported
 * child types and emits the runtime column-selection markup.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Tasks;
using Artech.Common.Properties;
using Artech.Common.Util;
using Artech.Core;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Exceptions;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Controls;
using Artech.Genexus.Common.Objects.Types;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Types.Description;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.AttContainer;
using Jalnora.SELDAZO.Common.BusinessAnalysis;
using Jalnora.SELDAZO.Common.BusinessAnalysis.TestCases;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Domain;
using Jalnora.SELDAZO.Common.Extensions;
using Jalnora.SELDAZO.Common.Extensions.Filters;
using Jalnora.SELDAZO.Common.Extensions.Order;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.LoadConfiguration;
using Jalnora.SELDAZO.Common.Markers;
using Jalnora.SELDAZO.Common.Objects.CustomProperties;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.StandardActions;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.VariableDefinition;
using Jalnora.SELDAZO.Common.VariableRequirements;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.KBTypes;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Services;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Registers the node as "Grid", captioned by its internal name. Each declared control, method
	// and variable name replaces `{InternalName}` with the grid's name, so a grid named Grid1 gets
	// `OrderByUC_Grid1`, `'E_SelectColumns(Grid1)'` and `GridOrder_Grid1`.
	[NodeDefinition(
		"Grid",
		typeof(Icons),
		InternalNameVisible = true, 
		InternalNameDescription = "Name",
		CaptionProperties = "InternalName",
		ManagesChildrenSet = true)]
	
	[ControlDef("OverflowMenuUC", ControlType_Enum.Usercontrol, InternalName = "OverflowMenuUC_{InternalName}", Regenerate=false, CodeVisibility = ControlVisibilityType_Enum.Always)]
	[ControlDef("SelectColumns", ControlType_Enum.Usercontrol, InternalName = "SELDAZOSelectColumns{InternalName}", Regenerate=false, CodeVisibility = ControlVisibilityType_Enum.Always)]
	[ControlDef("OrderByUC", ControlType_Enum.Usercontrol, InternalName = "OrderByUC_{InternalName}", Regenerate=false, CodeVisibility = ControlVisibilityType_Enum.Always)]
	[ControlDef("GridFiltersUC", ControlType_Enum.Usercontrol, InternalName = "GridFiltersUC_{InternalName}", Regenerate=false, CodeVisibility = ControlVisibilityType_Enum.Always)]
	[ControlDef("GridTotalsUC", ControlType_Enum.Usercontrol, InternalName = "GridTotalsUC_{InternalName}", Regenerate=false, CodeVisibility = ControlVisibilityType_Enum.Always)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Usercontrol, InternalName = "FreezeColumnTitlesContainer_{InternalName}", Regenerate=false, CodeVisibility = ControlVisibilityType_Enum.Always)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.Usercontrol, InternalName = "ExportToCsv_{InternalName}", Regenerate=false, CodeVisibility = ControlVisibilityType_Enum.Always)]
	[ControlDef("ExportControl", ControlType_Enum.Usercontrol, InternalName = "Export_{InternalName}", Regenerate=false, CodeVisibility = ControlVisibilityType_Enum.Always)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.Usercontrol, InternalName = "ColumnFilterSections_{InternalName}", Regenerate=false, CodeVisibility = ControlVisibilityType_Enum.Always)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.Usercontrol, InternalName = "ImportFromCsvControl_{InternalName}", Regenerate = false, CodeVisibility = ControlVisibilityType_Enum.Always)]

	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, InternalName = "'E_HideShowColumns({InternalName})'", IsVariable=true, Visibility=MethodVisibilityType_Enum.Public)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, InternalName = "OrderByUC_{InternalName}.OrderByChanged", IsVariable=true, Visibility=MethodVisibilityType_Enum.Public)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, InternalName = "'ToggleContentView_{InternalName}'", IsVariable=true, Visibility=MethodVisibilityType_Enum.Private)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, InternalName = "'E_SelectColumns({InternalName})'", IsVariable=true, Visibility=MethodVisibilityType_Enum.Public)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, InternalName = "'E_ApplyFreezeColumnTitles({InternalName})'", IsVariable=true, Visibility=MethodVisibilityType_Enum.Public)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, InternalName = "{InternalName}.OnLineActivate", IsVariable=true, Visibility=MethodVisibilityType_Enum.Public)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, InternalName = "'U_OnLineActivate({InternalName})'", IsVariable=true, Visibility=MethodVisibilityType_Enum.Protected)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, InternalName = "'E_ApplyGridConfiguration({InternalName})'", IsVariable=true, Visibility=MethodVisibilityType_Enum.Public)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, InternalName = "'Export_{InternalName}'", IsVariable=true, Visibility=MethodVisibilityType_Enum.Public)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, InternalName = "'ExportToCsv_{InternalName}'", IsVariable=true, Visibility=MethodVisibilityType_Enum.Public)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, InternalName = "'ImportFromCsv_{InternalName}'", IsVariable = true, Visibility = MethodVisibilityType_Enum.Public)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.NeverGenerate, InternalName = "GridOrder_{InternalName}", IsVariable = true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.NeverGenerate, InternalName = "GridOrders_{InternalName}", IsVariable = true)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.NeverGenerate, InternalName = "GridTotal_{InternalName}", IsVariable=true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.NeverGenerate, InternalName = "GridTotals_{InternalName}", IsVariable=true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.NeverGenerate, InternalName = "SelectedOrderBy_{InternalName}", IsVariable=true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.NeverGenerate, InternalName = "FreezeColumnTitles_{InternalName}", IsVariable=true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.NeverGenerate, InternalName = "ExcelErr_{InternalName}", IsVariable = true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.NeverGenerate, InternalName = "ExcelFileName_{InternalName}", IsVariable = true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.NeverGenerate, InternalName = "GridColumns_{InternalName}", IsVariable = true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.NeverGenerate, InternalName = "GridColumn_{InternalName}", IsVariable = true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject
    {
		// The freeze-column-titles UI is included only when the property is set to
		// `UserConfigured`, not for any other setting of that enum.
		public override bool IncludeFreezeColumnTitlesUI => this.FreezeColumnTitles == FreezeColumnTitlesEnum.UserConfigured;
		// Read from the `GridColumnsNode` child, so it is null when the grid has no such child.
		public ConditionalThemeClasses ConditionalRowClasses => this.GetChildByType<GridColumnsNode>()?.ConditionalRowClasses;

		// Handles export and selection properties here by name and leaves every other property to
		// the base class.
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				// Export and CustomRender share one rule and are visible only when
				// `IsExportSupported` says export applies to this grid.
				case PropertyNames.Export:
				case PropertyNames.CustomRender:
					return this.IsExportSupported();
				// Reads `AllowSelection` from the same property bag, so this option is hidden
				// while selection is off.
				case PropertyNames.GenerateOnLineActivateEvent:
					return propertyBag.GetPropertyValue<bool>(PropertyNames.AllowSelection);
				case PropertyNames.GeneratedExportObjectName:
				case PropertyNames.ExportCondition:
				case PropertyNames.ExportLayout:
					// The export object name, condition and layout are shown only when at least
					// one export generator of the Export report type exists.
					return this.ExportGenerators.Count(ReportTypes.Export) > 0;
				default:
					return base.IsVisibleProperty(propertyName, propertyBag);
			}
		}

		// Returns true with a value for the two property names handled here. For any other name it
		// returns whatever the base class returns, along with the value the base class sets.
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				// The default export object name is the name of the KB object owning the nearest
				// `GridDesignerPart` ancestor, plus the export postfix. For an object named
				// Customers, it is "Customers" followed by `ExportObjectPostfix`.
				case PropertyNames.GeneratedExportObjectName:
					var gridDesigner = this.GetFirstParent<GridDesignerPart>();
					var objectNameSpace = gridDesigner.KBObject.Name;
					value = objectNameSpace + PropertyValues.ExportObjectPostfix;
					break;
				// `ExportLayout` counts as handled and returns true with a null value, so the base
				// class default is never consulted for it.
				case PropertyNames.ExportLayout:
					value = null;
					break;
				default:
					value = null;
					return base.GetDefaultValue(propertyName, properties, out value);
			}
			return true;
		}

		// Builds a new summary node named after the grid, so Grid1 yields
		// "Grid1_SelectionSummary". It adds one field per grid item of the columns node, in column
		// order, sets the render mode to Grid and returns the node.
		internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
		{
			var selectionSummaryNode = new SelectionSummaryNode(this, this.GetDesignerPart());
			selectionSummaryNode.Name = InternalName + "_SelectionSummary";

			// The summary node is attached to the grid before any fields are added to it.
			this.AddChild(selectionSummaryNode);

			// Only children of the columns node that implement `IGridItem` become summary fields;
			// the rest are skipped.
			IEnumerable<IGridItem> items = this.GetChildByType<GridColumnsNode>().Where(i =>i is IGridItem).Cast<IGridItem>();

			foreach (IGridItem item in items)
			{
				// Each field takes its settings from its grid item through `FromGridItem` before
				// it is added to the summary.
				var node = new SelectionSummaryFieldNode(selectionSummaryNode, this.GetDesignerPart());
				node.FromGridItem(item);
				selectionSummaryNode.Add(node);
			}

			selectionSummaryNode.SelectionSummaryRender = SelectionSummaryNode.GridSummaryRender_Enum.Grid;

			return selectionSummaryNode;
		}

		// Decides whether the generated grid needs a key column.
		internal override bool NeedGenerateGridKey
		{
			get
			{
				// A nested grid never needs a grid key, whatever its actions or selection
				// settings.
				if (this.IsNestedGrid)
					return false;
				// The XPath looks for any `Action` element below the columns node with `Confirm`
				// set to "Conditional". If it finds one, or new row selection is generated, a key
				// is needed.
				return this.GetChildByType<GridColumnsNode>().SelectElements(@".//Action[@Confirm = ""Conditional""]").Any() || this.ShouldGenerateNewRowSelection();
			}
		}

		// New check-all is generated only when three things hold together: custom or automatic
		// multirow is present, a visible web form exists, and paging shows one page at a time.
		public override bool ShouldGenerateNewCheckAll()
		{
			bool bHasMultirrow = false;
			bool bHasCustomMultirrow = false;
			bool bHasAutoMultirrow = false;
			HasMultirrow(out bHasMultirrow, out bHasCustomMultirrow, out bHasAutoMultirrow);
			// Only the custom and automatic multirow flags decide the result here.
			bool bReturn = (bHasCustomMultirrow || bHasAutoMultirrow);
			if (!bReturn)
				return false;
			WebFormPart webFormPart = this.GetVisibleWebForm();

			if (webFormPart == null)
				return false;

			// With any other paging mode the method returns false even when multirow and a web
			// form are present.
			return this.GetPagingMode() == PagingMode.OnePageAtATime;
		}

		// When business analysis views are not supported for this grid, that node type is removed
		// from the child types the base class allows. Otherwise the base list is returned
		// unchanged.
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			if (!BusinessAnalysisViewNode.IsSupported(this))
				return base.GetSupportChildsTypes().Where(c => c != typeof(BusinessAnalysisViewNode));
			 return base.GetSupportChildsTypes();
		}

		// Produces the HTML for runtime column selection, or an empty string when the grid should
		// not offer it.
		protected override string getRuntimeColumnSelectionWebForm(WebFormPart webFormPart)
		{
			if (!this.ShouldGenerateAllowRuntimeColumnSelection())
				return string.Empty;

			// The icon is resolved by the full name of a compatible `Image` object called
			// "SELDAZOSelectColumn" in the web form's objects library. Its string form becomes the
			// image input's src.
			var icon = this.WebForm.ObjectsLibrary.GetCompatibleObjectFullName<Image>("SELDAZOSelectColumn");

			// The markup is the SelectColumns control followed by an image input. The input uses
			// the compatible SELDAZOSelectColumn image as its source, and its value carries the
			// style definition of the SelectColumns part attribute.
			return (this.SelectColumns + @"<input type=""image"" name=""SELDAZOActionGridImage"" class=""SELDAZOActionGridImage"" src=""" + 
				icon.ToString() + @""" value=""" + this.GetPartAttributeStyleDefinition("SelectColumns") + @""" />");
		}
	}
}
