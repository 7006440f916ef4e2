/*
 * Decides, for one grid in a form designer, which runtime grid features get generated and how the
 * grid's properties behave in the editor. Most answers come from the grid's GridColumnsNode child,
 * looked up again on each call rather than stored. The part's web form generator setting also
 * counts, and a WebPanel generator turns off several features. When there is no columns node, the
 * members fall back to fixed values such as false, None or Page. The class attributes declare the
 * events, subroutines, variables and controls that generation emits, each named from the grid's
 * InternalName.
 */
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Errors;
using Jalnora.Common.Helpers.IO;
using Jalnora.Common.Properties;
using Jalnora.Common.Properties.Dynamic;
using Jalnora.Common.Text;
using Jalnora.Common.Util;
using Jalnora.Core.UI.Common.Helpers;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.ClientGeneratorMetadata;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.NodeWrapperInterop;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.SD;
using Jalnora.SELDAZO.Common.Settings;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.DesigntimeCheckers;
using Jalnora.SELDAZO.Packages.Editors.Service;
using Jalnora.SELDAZO.WebPanelBuilderGen.UI.ExtendedGridUC;
using Jalnora.SELDAZO.WebPanelBuilderGen.UI.GridViewCustomization;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.DesigntimeCheckers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utils;
using SELDAZO.Packages.Editors.UI.Helpers;
using LanviRa.Resources.Images;
using LanviRa.Utils.UI.Design;
using LanviRa.Utils.UI.Forms;
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Linq;

using Action = Jalnora.SELDAZO.Common.CodeParseHelper.Action;
using ContainerControl = Jalnora.SELDAZO.Common.CodeParseHelper.ContainerControl;
using ControlType = Jalnora.SELDAZO.Common.CodeParseHelper.ControlType;
using Event = Jalnora.SELDAZO.Common.CodeParseHelper.Event;
using KBCategories = Jalnora.Common.Properties.Categories;
using SELDAZOCategories = Jalnora.SELDAZO.ObjectDesigner.Generator.Categories;
using MethodVisibilityType_Enum = Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum;
using RuleType = Jalnora.SELDAZO.Common.Rule.RuleType;
using propertyDescriptors = Jalnora.SELDAZO.Common.PropertyDefinitions.PropertyDefinitions;
using Resources = LanviRa.Resources.Images.Images;
using sei = Jalnora.Architecture.UI.Framework.Services;
using String = System.String;
using Type = System.Type;
using WebFormGenerators_Enum = Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum;



namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each name template replaces {InternalName}, so a grid named Grid1 gets the variable
	// GridOrders_Grid1 and the event 'ExportToCsv_Grid1'. ExtendedGridUC and OrderByUC share the
	// template ExtendedGridUC_{InternalName}, so both resolve to one control name.
	// ColumnOrderChanged and OrderByUCClick are events raised by that control.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = Common.PropertyDefinitions.PropertyDefinitions.InternalName, ManagesChildrenSet = true)]
	[MethodDef(Event.SwitchToGridView, MethodType_Enum.Event, MethodVisibilityType_Enum.WebPageClassAndPartial, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef(Event.SelectColumns, MethodType_Enum.Event, MethodVisibilityType_Enum.WebPageClass, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef(Event.ImportFromCsv, MethodType_Enum.Event, MethodVisibilityType_Enum.WebPageClass, "'ImportFromCsv_{InternalName}'", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.WebPageClass, "'ExportToCsv_{InternalName}'", true)]
	[MethodDef(Event.ApplyGridConfiguration, MethodType_Enum.Subroutine, MethodVisibilityType_Enum.WebPageClass, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef(Event.ApplyFreezeColumnTitles, MethodType_Enum.Subroutine, MethodVisibilityType_Enum.WebPageClass, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef(Event.HideShowColumns, MethodType_Enum.Subroutine, MethodVisibilityType_Enum.WebPageClass, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef(Event.OnLineActivateSubroutine, MethodType_Enum.Subroutine, MethodVisibilityType_Enum.WebPagePartial, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef(Event.OnLineActivateEvent, MethodType_Enum.Event, MethodVisibilityType_Enum.WebPageClass, "{InternalName}.OnLineActivate", true)]
	[MethodDef(Event.ExportEvent, MethodType_Enum.Event, MethodVisibilityType_Enum.WebPageClass, "'Export_{InternalName}'", true)]
	[MethodDef(Event.ColumnOrderChanged, MethodType_Enum.Event, MethodVisibilityType_Enum.WebPageClass, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.WebPageClass, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[VariableDef(VariableNames.ErrorMesasge, VariableVisibilityType_Enum.WebPageClass, "ExcelErr_{InternalName}", true)]
	[VariableDef(VariableNames.ExcelFileName, VariableVisibilityType_Enum.WebPageClass, "ExcelFileName_{InternalName}", true)]
	[VariableDef(VariableNames.FreezeColumnTitles, VariableVisibilityType_Enum.WebPageClass, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef(VariableNames.GridMetadata, VariableVisibilityType_Enum.WebPageClass, "GridMetadata_{InternalName}", true)]
	[VariableDef(VariableNames.GridMetadataActionGroup, VariableVisibilityType_Enum.WebPageClass, "GridMetadataActionGroup_{InternalName}", true)]
	[VariableDef(VariableNames.GridMetadataColumn, VariableVisibilityType_Enum.WebPageClass, "GridMetadataColumn_{InternalName}", true)]
	[VariableDef(VariableNames.GridMetadataColumnGroup, VariableVisibilityType_Enum.WebPageClass, "GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDef(VariableNames.GridOrder, VariableVisibilityType_Enum.WebPageClass, "GridOrder_{InternalName}", true)]
	[VariableDef(VariableNames.GridOrders, VariableVisibilityType_Enum.WebPageClass, "GridOrders_{InternalName}", true)]
	[VariableDef(VariableNames.SelectedColumnOrder, VariableVisibilityType_Enum.WebPageClass, "SelectedColumnOrder_{InternalName}", true)]
	[VariableDef(VariableNames.SelectedOrderBy , VariableVisibilityType_Enum.WebPageClass, "SelectedOrderBy_{InternalName}", true)]
	[ControlDef(ControlDefinitions.ColumnFilterSections , ControlType_Enum.Same, ControlVisibilityType_Enum.WebFormContainer, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef(ControlDefinitions.ExportControl, ControlType_Enum.Same, ControlVisibilityType_Enum.WebFormContainer, "Export_{InternalName}", false)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.Same, ControlVisibilityType_Enum.WebFormContainer, "ExportToCsv_{InternalName}", false)]
	[ControlDef(ControlDefinitions.ExtendedGridUC, ControlType_Enum.Same, ControlVisibilityType_Enum.WebFormContainer, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef(ControlDefinitions.FreezeColumnTitlesControlContainer, ControlType_Enum.Same, ControlVisibilityType_Enum.WebFormContainer, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[ControlDef(ControlDefinitions.ImportFromCsvCtl, ControlType_Enum.Same, ControlVisibilityType_Enum.WebFormContainer, "ImportFromCsvControl_{InternalName}", false)]
	[ControlDef(ControlDefinitions.OrderByUC, ControlType_Enum.Same, ControlVisibilityType_Enum.WebFormContainer, "ExtendedGridUC_{InternalName}", false)]

	[ControlDef(ControlDefinitions.SelectColumns, ControlType_Enum.Same, ControlVisibilityType_Enum.WebFormContainer, "SELDAZOSelectColumns{InternalName}", false)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
	{
		public ImportFromCsvInfo ImportFromCsvInfo
		{
			get
			{
				// A new ImportFromCsvInfo is built on every read from the three current
				// generated-object names, so changing the returned object does not change the
				// node.
				return new ImportFromCsvInfo { GeneratedObjectName = ImportFromCsvGeneratedObjectName, GeneratedPreviewObjectName = ImportFromCsvPreviewGeneratedObjectName, GeneratedPreviewPanelObjectName = ImportFromCsvPreviewPanelGeneratedObjectName };
			}
		}

		public bool ShouldGenerateAllowRuntimeColumnSelection()
		{
			// Both checks must pass; the three out values from
			// ShouldGenerateRuntimeColumnSelection are not needed here and are discarded.
			return GetAllowRuntimeColumnSelectionValue() && ShouldGenerateRuntimeColumnSelection(out _, out _, out _);
		}

		public bool GetAllowRuntimeColumnSelectionValue()
		{
			// The web panel exclusion only applies when grid settings are not generated. If the
			// part is not a WebFormNode, webFormGenerators is null, the comparison below is false
			// and the method falls through to the columns check.
			if (!GenerateGridSettings)
			{
				WebFormNode webFormNode = GetActualPartNode() as WebFormNode;
				WebFormGenerators_Enum? webFormGenerators = webFormNode?.WebFormGenerators;

				if (webFormGenerators == WebFormGenerators_Enum.WebPanel)
					return false;
			}

			// With no columns node there are no columns to choose from, so the setting is false.
			if (GetChildByType<GridColumnsNode>() == null)
				return false;

			return GetChildByType<GridColumnsNode>().AllowRuntimeColumnSelection;
		}

		public override FreezeColumnTitlesEnum GetEffectiveFreezeColumnTitles()
		{
			// Freezing column titles depends on the columns node pinning the select column; if it
			// does not, or the node is missing, the result is None whatever the stored value is.
			if (GetChildByType<GridColumnsNode>() == null || !GetChildByType<GridColumnsNode>().ShouldPinSelectColumn())
				return FreezeColumnTitlesEnum.None;

			return GetChildByType<GridColumnsNode>().GetEffectiveFreezeColumnTitlesValue();
		}

		protected override HorizontalScrollEnum GetEffectiveHorizontalScroll()
		{
			if (GetChildByType<GridColumnsNode>() == null)
			{
				// Page is the fallback horizontal scroll when there is no columns node.
				return HorizontalScrollEnum.Page;
			}

			return GetChildByType<GridColumnsNode>().GetEffectiveHorizontalScrollValue();
		}

		public bool ShouldGenerateGridConfiguration()
		{
			// Any one of the three runtime customizations needs the grid configuration code. The
			// checks run left to right and stop at the first true one, so column selection is
			// tested first.
			return ShouldGenerateAllowRuntimeColumnSelection()
				|| ShouldGenerateAllowRuntimeColumnOrderCustomization()
				|| GetAllowRuntimeColumnOrderCustomizationEffectiveValue() != RuntimeColumnReorderValue.NotAllowed;
		}

		// Only the Selected value includes the freeze column titles UI; every other value leaves
		// it out.
		public override bool IncludeFreezeColumnTitlesUI => GetGridFreezeColumnTitlesValue() == FreezeColumnTitlesEnum.Selected;

		#region IGrid Members
				
		// Null when the grid has no columns node.
		public Common.Types.ConditionalThemeClasses ConditionalRowClasses => GetChildByType<GridColumnsNode>()?.ConditionalRowClasses;

		#endregion

		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// The export object name, layout and condition are shown only when ExportGenerators
			// includes the NativeExcel flag.
			if (propertyName == PropertyDefinitions.GeneratedExportObjectName || propertyName == PropertyDefinitions.ExportLayout || propertyName == PropertyDefinitions.ExportCondition)
				return ExportGenerators.HasFlag(ReportTypes.NativeExcel);
			
			if (propertyName == PropertyDefinitions.GenerateOnLineActivateEvent)
				return propertyBag.GetPropertyValue<bool>(PropertyDefinitions.AllowSelection);

			if (propertyName == PropertyDefinitions.CustomRender)
			{
				WebFormNode webFormNode = GetActualPartNode() as WebFormNode;
				WebFormGenerators_Enum? webFormGenerators = webFormNode?.WebFormGenerators;

				// CustomRender is hidden only for the WebPanel generator; a part that is not a
				// WebFormNode gives null here and the property stays visible.
				return webFormGenerators != WebFormGenerators_Enum.WebPanel;
			}
			if (propertyName == PropertyDefinitions.Export)
				return IsExportSupported();

			return base.IsVisibleProperty(propertyName, propertyBag);
		}

		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// value starts as null, so a branch that returns without setting it hands back null.
			value = null;

			if (propertyName == PropertyDefinitions.ExportLayout)
			{
				// The method returns true even when there is no default layout, so the default is
				// then reported as a null reference.
				if (GetDefaultExportLayout() != null)
					value = new KBObjectReference(GetDefaultExportLayout());
				return true;
			}

			if (propertyName == PropertyDefinitions.GeneratedExportObjectName)
			{
				// The node's object name and the grid name are joined with no separator, so object
				// Customers with grid Grid1 gives CustomersGrid1. That text replaces <ObjectName>
				// in the default name expression.
				string generatePropertyValue = KBObject.Name + InternalName;
				value = ConditionalTextElement.SubstituteMultiple(ExportLayoutDefaultWebObjectNameExpression, "<ObjectName>", generatePropertyValue);
				return true;
			}

			return base.GetDefaultValue(propertyName, properties, out value);
		}

		internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
		{
			SelectionSummaryNode parent;

			// The summary node is named after the grid, for example Grid1_SelectionSummary. It is
			// added to the part before its fields are filled and is set to render as a grid.
			parent = new SelectionSummaryNode(this, (FormDesignerPart)GetActualPartNode());
			parent.Name = $"{this.InternalName}_SelectionSummary";
			GetActualPartNode().AddNode(parent);
			parent.GridSummaryRender = SelectionSummaryNode.GridSummaryRender_Enum.Grid;

			SelectionSummaryFieldNode gridHeader;
			// One summary field is created per column item that implements IGridItem, in column
			// order; other items are skipped. Each field takes the column's content as its
			// AreaPart.
			foreach (IGridItem column in GetChildByType<GridColumnsNode>().Items.Where(i => i is IGridItem))
			{
				gridHeader = new SelectionSummaryFieldNode(parent, (FormDesignerPart)GetActualPartNode());
				gridHeader.AreaPart = ((IGridItem)column).GetGridColumnContent();

				parent.Items.Add(gridHeader);
			}

			return parent;
		}

		internal override bool NeedGenerateGridKey
		{
			get
			{
				// Nested grids return false before the action and selection checks run.
				if (IsNestedGrid)
					return false;

				// A key is needed when any action below the columns has a conditional
				// confirmation, or when the new row selection is generated. Without a columns
				// node, only the new row selection counts.
				return GetChildByType<GridColumnsNode>()?.SelectElements(@".//Action[@Confirm = ""Conditional""]").Any() == true
					|| ShouldGenerateNewRowSelection();
			}
		}

		#region IStandardActionsSecurity Members

		public override bool ShouldGenerateNewCheckAll()
		{
			// Web panels never get the new check-all.
			if ((GetActualPartNode() as WebFormNode)?.IsWebPanel ?? false)
			{
				return false;
			}

			// Only the classic and the new web form multirow flags matter; the first out value is
			// discarded.
			HasMultirrow(out _, out var hasClassicMultirow, out var hasNewMultirowForWebForm);
			bool isMultirow = hasClassicMultirow || hasNewMultirowForWebForm; 

			if (!isMultirow)
			{
				return false;
			}

			// A multirow grid gets the new check-all only with one-page-at-a-time paging; any
			// other paging mode returns false.
			return GetPagingMode() == PagingMode.OnePageAtATime;
		}

		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// When business analysis views are not supported for this grid, that child type is
			// filtered out of the allowed child types, so the designer cannot add one.
			if (!BusinessAnalysisViewNode.IsSupported(this))
			{
				return base.GetSupportChildsTypes().Where(c => c != typeof(BusinessAnalysisViewNode));
			}

			return base.GetSupportChildsTypes();
		}

		#endregion

		protected override string getRuntimeColumnSelectionWebForm(WebFormPart webFormPart)
		{
			// When runtime column selection is not generated, the method returns an empty string
			// and adds no markup.
			if (!ShouldGenerateAllowRuntimeColumnSelection())
				return string.Empty;

			// Assumes the part's images contain "SELDAZOSelectColumn". The cast and the .ID
			// access fail if the lookup returns null.
			Image imgColumnIDSelection = (Image)webFormPart.Images.Get("SELDAZOSelectColumn");

			// The image element takes the SelectColumns control name and the SelectColumns event
			// name, which ties a click on the image to the column selection event declared on the
			// class. It also takes the action image class and the ID of the part's image.
			return HtmlElement.GenImg(GetControlName("SelectColumns"), "SELDAZOActionGridImage", imgColumnIDSelection.ID.ToString(), GetEventName("SelectColumns"));
		}
	}
}
