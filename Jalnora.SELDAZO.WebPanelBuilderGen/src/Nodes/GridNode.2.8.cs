/*
 * Describes one grid node in a web-panel designer and decides what gets generated for it. The
 * class attributes declare the controls, variables, events and subroutines generated for each
 * grid. Node properties live in the PropertyBag through property-definition accessors rather than
 * fields. Most grid decisions (runtime column selection, frozen titles, horizontal scroll, row
 * classes) are delegated to the child GridColumnsNode, with fixed fallbacks when that child is
 * absent. The node also builds a selection-summary node mirroring its columns, and answers the
 * designer's property-visibility and default-value queries.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using System;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using System.Collections.Generic;
using System.Linq;
using Jalnora.SELDAZO.Common;
using LanviRa.Utils;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.Common.Types;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using System.Xml.XPath;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using CommandBarGenerators = Jalnora.SELDAZO.Common.CommandBarGenerators;
using ExportGenerators = Jalnora.SELDAZO.Common.ExportGenerators;
using static Jalnora.SELDAZO.Common.ExportGenerators;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Every control, variable and method name template below includes {InternalName}, and the
	// method templates also fix whether each entry is generated as an event or a subroutine.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons),
		InternalNameVisible = true,
		InternalNameDescription = "Name",
		CaptionProperties = "InternalName",
		ManagesChildrenSet = true)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.Dynamic, ControlVisibilityType_Enum.Private, "ImportFromCsvControl_{InternalName}", false)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.Dynamic, ControlVisibilityType_Enum.Private, "ExportToCsv_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.Dynamic, ControlVisibilityType_Enum.Private, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Dynamic, ControlVisibilityType_Enum.Private, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.Dynamic, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.Dynamic, ControlVisibilityType_Enum.Private, "K2BSelectColumns{InternalName}", false)]
	[ControlDef("ExportControl", ControlType_Enum.Dynamic, ControlVisibilityType_Enum.Private, "Export_{InternalName}", false)]
	[ControlDef("ExtendedGridUC", ControlType_Enum.Dynamic, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}", false)]

	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Private, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("GridMetadata", VariableVisibilityType_Enum.Private, "GridMetadata_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}", true)]
	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Private, "GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Private, "SelectedColumnOrder_{InternalName}", true)]
	[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Private, "GridMetadataColumn_{InternalName}", true)]
	[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Private, "GridMetadataActionGroup_{InternalName}", true)]

	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.PrivateOverride, "'Export_{InternalName}'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.PrivateOverride, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.PrivateOverride, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.PrivateOverride, "'ExportToCsv_{InternalName}'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicOverride, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.PrivateOverride, "'ImportFromCsv_{InternalName}'", true)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PrivateOverride, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PublicOperation, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.PrivateOverride, "{InternalName}.OnLineActivate", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PrivateOverride, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.PrivateOverride, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PrivateOverride, "'E_HideShowColumns({InternalName})'", true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, Common.Interop.IGenerateObject, IVariablesDefinitionGenerator
	{
		// Stored in the PropertyBag through the property definition's ValueProp, so the value
		// travels with the node's property bag and has no backing field.
		[NodePropertyDefinition(Definition = typeof(ImportErrorManagementPolicyProperty))]
		public ImportErrorManagementPolicyOptions ImportErrorManagementPolicy
		{
			get { return PropertyDefinitions.ImportErrorManagementPolicyProperty.ValueProp.GetValue(this.PropertyBag); }
			set { PropertyDefinitions.ImportErrorManagementPolicyProperty.ValueProp.SetValue(this.PropertyBag, value); }
		}


		// Same PropertyBag-backed pattern as ImportErrorManagementPolicy, holding a reference to a
		// KB object rather than the object itself.
		[NodePropertyDefinition(Definition = typeof(ImportFromCsvLayoutObjectProperty))]
		public KBObjectReference ImportFromCsvLayoutObject
		{
			get { return PropertyDefinitions.ImportFromCsvLayoutObjectProperty.ValueProp.GetValue(this.PropertyBag); }
			set { PropertyDefinitions.ImportFromCsvLayoutObjectProperty.ValueProp.SetValue(this.PropertyBag, value); }
		}

		// Expression-bodied, so every read builds a new ImportFromCsvInfo from the three current
		// generated-name properties; changes made to a returned instance are not kept.
		public ImportFromCsvInfo ImportFromCsvInfo =>
				new ImportFromCsvInfo
				{
					GeneratedObjectName = ImportFromCsvGeneratedObjectName,
					GeneratedPreviewObjectName = ImportFromCsvPreviewGeneratedObjectName,
					GeneratedPreviewPanelObjectName = ImportFromCsvPreviewPanelGeneratedObjectName
				};

		// The out lists from ShouldGenerateRuntimeColumnSelection are only needed to satisfy its
		// signature and are discarded here.
		public bool ShouldGenerateAllowRuntimeColumnSelection()
		{
			IEnumerable<AttributeNode> selectColumnAttributes;
			IEnumerable<VariableNode> selectColumnVariables;
			IEnumerable<SDTVariableNode> selectColumnSDTVariables;

			// The && short-circuits, so the column scan in ShouldGenerateRuntimeColumnSelection
			// runs only when the configured flag is already true.
			return GetAllowRuntimeColumnSelectionValue() &&
				ShouldGenerateRuntimeColumnSelection(out selectColumnAttributes, out selectColumnVariables, out selectColumnSDTVariables);
		}

		public bool GetAllowRuntimeColumnSelectionValue()
		{
			// When Parent is not a WebFormNode, ?. yields null, the comparison with Angular is
			// false, and only the missing-columns check can force false.
			if ((!GenerateGridSettings && (this.Parent as WebFormNode)?.GetWebFormGenerator() == WebFormGenerators_Enum.Angular) || GetChildByType<GridColumnsNode>() == null)
			{
				return false;
			}

			return GetChildByType<GridColumnsNode>().AllowRuntimeColumnSelection;
		}

		// Yields the columns child's freeze setting only when that child exists and explicitly
		// specifies one; otherwise freezing is off.
		public override FreezeColumnTitlesEnum GetEffectiveFreezeColumnTitles()
		{
			if (GetChildByType<GridColumnsNode>() != null && GetChildByType<GridColumnsNode>().FreezeColumnTitlesSpecified)
			{
				return GetChildByType<GridColumnsNode>().GetFreezeColumnTitles();
			}
			else
			{
				return FreezeColumnTitlesEnum.No;
			}

		}

		protected override HorizontalScrollEnum GetEffectiveHorizontalScroll()
		{
			// With no GridColumnsNode child, Block is the fallback scroll mode.
			return GetChildByType<GridColumnsNode>() == null ? HorizontalScrollEnum.Block : GetChildByType<GridColumnsNode>().GetHorizontalScroll();
		}

		// Any one of the three conditions is enough: runtime column selection, unknown columns, or
		// a column reorder value other than NotAllowed.
		public bool ShouldGenerateGridConfiguration()
		{
			return ShouldGenerateAllowRuntimeColumnSelection() || this.HasUnknownColumns() ||
				GetAllowRuntimeColumnOrderCustomizationEffectiveValue() != RuntimeColumnReorderValue.NotAllowed;
		}

		// Only vertical freezing needs the extra UI, so any other effective value, including the
		// No fallback, leaves it out.
		public override bool IncludeFreezeColumnTitlesUI
		{
			get
			{
				return GetEffectiveFreezeColumnTitles() == FreezeColumnTitlesEnum.Vertical;
			}
		}

		// Null when the grid has no GridColumnsNode child.
		public ConditionalThemeClasses ConditionalRowClasses => GetChildByType<GridColumnsNode>()?.ConditionalRowClasses;

		// Designer visibility per property name; names not handled here fall through to the base
		// rules.
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Reads AllowSelection from the bag passed in, not from this node's own PropertyBag.
			if (propertyName == "GenerateOnLineActivateEvent")
				return propertyBag.GetPropertyValue<bool>("AllowSelection");

			// A parent that is not a WebFormNode gives null, which is not Angular, so CustomRender
			// stays visible.
			if (propertyName == "CustomRender")
				return (this.Parent as WebFormNode)?.GetWebFormGenerator() != WebFormGenerators_Enum.Angular;

			else if (propertyName == "Export")
				return IsExportSupported();

			else if (propertyName == "ExportCondition" || propertyName == "ExportLayout" || propertyName == "GeneratedExportObjectName")
				return ExportGenerators.CommandBarHasAnyReportSettings(ExportGenerators, Common.Report.ReportTypes.Grid);
			return base.IsVisibleProperty(propertyName, propertyBag);
		}

		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// Returning true marks the default as supplied even when no default export layout
			// exists and the value stays null.
			if (propertyName == "ExportLayout")
			{
				value = null;
				if (BuildObject.GetDefaultExportLayout() != null)
					value = new KBObjectReference(BuildObject.GetDefaultExportLayout());
				return true;
			}
			else if (propertyName == "GeneratedExportObjectName")
			{
				// Replaces the <ObjectName> placeholder in the export name pattern with the KB
				// object name followed by the grid name, e.g. object Customers and grid Grid1 give
				// CustomersGrid1.
				value = FormatCustomPropertyName(BuildObject.GetExportWorkWithName(),"<ObjectName>", KBObject.Name + Name);
				return true;
			}

			return base.GetDefaultValue(propertyName, properties, out value);
		}

		internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
		{
			// The summary node is created against this grid and its part, and is added to the
			// part's children before any fields are attached.
			SelectionSummaryNode selSummary = new SelectionSummaryNode(this, (FormDesignerPart)this.Part);

			selSummary.Name = $"{this.Name}_SelectionSummary";

			this.Part.Children.Add(selSummary);


			selSummary.RenderMethod = SelectionSummaryNode.GridSummaryRender_Enum.Grid;
			// One summary field per IGridItem child of the columns node, named after the column,
			// so the summary mirrors the grid's column order.
			foreach (IGridItem col in this.GetChildByType<GridColumnsNode>().Children.OfType<IGridItem>())
			{
				SelectionSummaryFieldNode selSummaryField = new SelectionSummaryFieldNode(selSummary, (FormDesignerPart)this.Part);

				selSummaryField.Name = col.Name;
				selSummary.Children.Add(selSummaryField);
			}

			return selSummary;
		}

		// Nested grids never get a grid key; otherwise a key is needed when any Action at any
		// depth under the columns node (the .// XPath) has Confirm set to Conditional, or when new
		// row selection is generated.
		internal override bool NeedGenerateGridKey =>
			!IsNestedGrid &&
			(GetChildByType<GridColumnsNode>().SelectElements<ActionNode>(".//Action[@Confirm = \"Conditional\"]").Any()
			|| ShouldGenerateNewRowSelection());

		public override bool ShouldGenerateNewCheckAll()
		{
			// Master pages never get the new check-all.
			if ((this.Parent as WebFormNode)?.IsMasterPage == true)
				return false;

			bool horizontalScroll; bool verticalScroll; bool gridMode;
			// HasMultirrow fills all three flags; horizontalScroll is not used by this decision.
			HasMultirrow(out horizontalScroll, out verticalScroll, out gridMode);

			// With vertical scroll or grid mode, check-all is generated only for
			// one-page-at-a-time paging; without either, it is never generated.
			if (verticalScroll || gridMode)
				return GetPagingMode() == PagingMode.OnePageAtATime;

			return false;
		}
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// Removes BusinessAnalysisViewNode from the allowed child types when this grid cannot
			// support it, leaving the base list unchanged otherwise.
			if (!BusinessAnalysisViewNode.IsSupported(this))
				return base.GetSupportChildsTypes().Where(c => c != typeof(BusinessAnalysisViewNode));
			return base.GetSupportChildsTypes();
		}

		protected override string getRuntimeColumnSelectionWebForm(WebFormPart webFormPart)
		{
			// An empty string adds no markup when runtime column selection is not generated.
			if (!ShouldGenerateAllowRuntimeColumnSelection())
			{
				return string.Empty;
			}
			// The image is looked up by key in the KB's pattern images and cast directly to Image.
			Image selectColumnsImage = (Image)WebPanelBuilderGeneratorModule.GetPatternImage(webFormPart.GetKB()).Get("K2BSelectColumn");
			// The IMAGE_ATTRIBUTE template is filled with the SelectColumns image URL property,
			// the K2BActionGridImage CSS class, the image's Guid, and the IndentNd result for the
			// SelectColumns control.
			return string.Format(WAMLTags.IMAGE_ATTRIBUTE,
										AbsoluteUrl.PropertyDefinition_IMAGE("SelectColumns"),
										"K2BActionGridImage",
										selectColumnsImage.Guid.ToString(),
										IndentNd("SelectColumns"));
		}
	}
}
