/*
 * GridNode is a designer node that describes a grid inside a web panel. Its class attributes
 * declare the controls, variables and methods tied to the grid, each named from a template that
 * contains {InternalName}. Its properties read and write a shared property bag, either by string
 * key or through singleton property-definition objects. InternalValidateData runs the base checks
 * first and then rejects some combinations of paging, aggregation and frozen titles. The last two
 * methods decide whether runtime column selection is offered, based on the GridColumnsNode child.
 */
using System.ComponentModel;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.ExtendProperties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common.CustomTypes;

using LanviRa.Utils;

using Jalnora.SELDAZO.WebPanelBuilderGen.ExtendProperties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = nameof(InternalName), ManagesChildrenSet = true)]
	[ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Panel, "OrderByUC_{InternalName}", (false))]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ToggleContentView_{InternalName}'", true)]
	[ControlDef("GridTotalsUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Panel, "GridTotalsUC_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Panel, "SELDAZOSelectColumns{InternalName}", false)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Panel, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Panel, "ImportFromCsvControl_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Panel, "ColumnFilterSections_{InternalName}", false)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.Private, "GridTotal_{InternalName}", true)]
	[ControlDef("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Panel, "Export_{InternalName}", false)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.Private, "GridTotals_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Private, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns_{InternalName}", true)]
	[ControlDef("OverflowMenuUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Panel, "OverflowMenuUC_{InternalName}", false)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Panel, "ExportToCsv_{InternalName}", false)]
	[ControlDef("GridFiltersUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Panel, "GridFiltersUC_{InternalName}", false)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Utility, MethodVisibilityType_Enum.Public, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Utility, MethodVisibilityType_Enum.Public, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Utility, MethodVisibilityType_Enum.Public, "'E_HideShowColumns({InternalName})'", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "{InternalName}.OnLineActivate", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Utility, MethodVisibilityType_Enum.External, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Export_{InternalName}'", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ExportToCsv_{InternalName}'", true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ImportFromCsv_{InternalName}'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "OrderByUC_{InternalName}.OrderByChanged", true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject
	{
		// Checks run in a fixed order and stop at the first failure, so each call adds at most one
		// error of its own, though the base call may already have added others. An invalid base
		// result returns false before any grid-specific rule is checked.
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool eventDataValid = base.InternalValidateData(output);
			if (!eventDataValid)
				return false;

			// Infinite scrolling combined with aggregations in the grid is rejected, and the error
			// is reported at this node's position in the form designer.
			if (GetPagingMode() == PagingMode.InfiniteScrolling && GridContainsAggregations())
			{
				output.AddError(WorkWithPlusForWeb.FreezeColumnTitlesWithInfiniteScrollingNotSupported, new FormDesignerPosition(this));
				return false;
			}
			// Frozen column titles are allowed only when GenerateGridSettings is on. With Yes and
			// no generated settings, validation fails here.
			if (GetFreezeColumnTitles() == FreezeColumnTitlesEnum.Yes && !GenerateGridSettings)
			{
				output.AddError(WorkWithPlusForWeb.GridFreezeError, new FormDesignerPosition(this));
				return false;
			}

			// Under a BusinessAnalysisViewNode ancestor, the result depends entirely on the layout
			// object's own validation. In every other location the grid is valid once the checks
			// above pass.
			if (this.FindAncestor<BusinessAnalysisViewNode>() != null)
				return GetLayoutObject().ValidateObjectLayout(output);

			return true;
		}
		// The caption falls back to the base caption only when InternalName is null or empty. For
		// example, InternalName "Orders" gives the caption "Orders".
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(InternalName))
					return base.InternalCaption;
				else
					return InternalName;
			}
		}

		// The default class is "Grid_WorkWith", chosen from the SdtThemeBase classes. Designer
		// visibility is resolved through the "Scroll" resolver.
		[NodePropertyDefinition]
		[Category("Appearance")]
		[Description("Class")]
		[DefaultValue("Grid_WorkWith")]
		[BaseClassType(BaseClassTypesEnum.SdtThemeBase)]
		[BaseDesignerNodeVisibleResolver("Scroll")]
		public override ClassType Theme
		{
			// The stored value is cast straight to ClassType, so the bag entry under "Theme" must
			// hold that type.
			get => (ClassType)GetPropertyValue("Theme");
			set => SetPropertyValue("Theme", value);
		}
		// The value is stored under the "CustomRender" key. Visibility uses a resolver with an
		// empty name, like Export.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolverAttribute("")]
		public UserControlReference CustomRender
		{
			get => GetPropertyValue<UserControlReference>("CustomRender");
			set => SetPropertyValue("CustomRender", value);
		}
		[Category("Behavior")]
		[NodePropertyDefinition]
		[DefaultValue(false)]
		public bool AllowSelection
		{
			get { return GetPropertyValue<bool>("AllowSelection"); }
			set { SetPropertyValue("AllowSelection", value); }
		}

		// Shown in the designer only when AllowSelection is set. It defaults to true, so enabling
		// selection also generates the OnLineActivate event unless it is turned off.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver(nameof(AllowSelection))]
		[Category("Behavior")]
		[DefaultValue(true)]
		public bool GenerateOnLineActivateEvent
		{
			get { return GetPropertyValue<bool>("GenerateOnLineActivateEvent"); }
			set { SetPropertyValue("GenerateOnLineActivateEvent", value); }
		}
		#region Export to spreadsheet
		// This flag controls whether the other "Export to spreadsheet" properties below are
		// visible, since each of them uses nameof(Export) as its visibility resolver.
		[NodePropertyDefinition]
		[Description("Export to spreadsheet enabled")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.DescriptionHelper(typeof(LanviRa.Resources.Messages), "ExportCaptionHelper")]
		[Category("Export to spreadsheet")]
		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("")]
		public bool Export
		{
			get { return GetPropertyValue<bool>("Export"); }
			set { SetPropertyValue("Export", value); }
		}

		// The default comes from the "OnParentChange" resolver rather than a fixed DefaultValue,
		// so it follows the parent node.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Export to spreadsheet")]
		[BaseDesignerNodeVisibleResolver(nameof(Export))]
		public string GeneratedExportObjectName
		{
			get { return GetPropertyValue<string>("GeneratedExportObjectName"); }
			set { SetPropertyValue("GeneratedExportObjectName", value); }
		}

		// Stored as a plain string under "ExportCondition". Unlike ExportToCsvCondition, it is not
		// typed as Code.
		[BaseDesignerNodeVisibleResolver(nameof(Export))]
		[Category("Export to spreadsheet")]
		[NodePropertyDefinition]
		public string ExportCondition
		{
			get { return GetPropertyValue<string>("ExportCondition"); }
			set { SetPropertyValue("ExportCondition", value); }
		}

		// Only Procedure objects can be chosen as the layout reference. Its default is also
		// resolved on parent change.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver(nameof(Export))]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Procedure))]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Export to spreadsheet")]
		public KBObjectReference ExportLayout
		{
			get => GetPropertyValue<KBObjectReference>("ExportLayout");
			set { SetPropertyValue("ExportLayout", value); }
		}
		#endregion

		// The CSV export and import properties do not use string keys. They go through singleton
		// definition objects (Instance) that read and write the same property bag, so any key or
		// default lives in those definition types.
		[NodePropertyDefinition(Definition = typeof(ExportToCsvProperty))]
		public bool ExportToCsv
		{
			get { return ExportToCsvProperty.Instance.GetValue(GetPropertyBag()); }
			set { ExportToCsvProperty.Instance.SetValue(GetPropertyBag(), value); }
		}
		[NodePropertyDefinition(Definition = typeof(ExportToCsvGeneratedObjectNameProperty))]
		public string ExportToCsvGeneratedObjectName
		{
			get { return ExportToCsvGeneratedObjectNameProperty.Instance.GetValue(GetPropertyBag()); }
			set { ExportToCsvGeneratedObjectNameProperty.Instance.SetValue(GetPropertyBag(), value); }
		}
		// Typed as Code, unlike the string ExportCondition used for spreadsheet export.
		[NodePropertyDefinition(Definition = typeof(ExportToCsvConditionProperty))]
		public Code ExportToCsvCondition
		{
			get => ExportToCsvConditionProperty.Instance.GetValue(GetPropertyBag());
			set { ExportToCsvConditionProperty.Instance.SetValue(GetPropertyBag(), value); }
		}
		[NodePropertyDefinition(Definition = typeof(ExportToCsvLayoutObjectProperty))]
		public KBObjectReference ExportToCsvLayoutObject
		{
			get => ExportToCsvLayoutObjectProperty.Instance.GetValue(GetPropertyBag());
			set { ExportToCsvLayoutObjectProperty.Instance.SetValue(GetPropertyBag(), value); }
		}

		[NodePropertyDefinition(Definition = typeof(ImportFromCsvProperty))]
		public bool ImportFromCsvEnabled
		{
			get { return ImportFromCsvProperty.Instance.GetValue(GetPropertyBag()); }
			set { ImportFromCsvProperty.Instance.SetValue(GetPropertyBag(), value); }
		}
		[NodePropertyDefinition(Definition = typeof(ImportFromCsvGeneratedObjectNameProperty))]
		public string ImportFromCsvGeneratedObjectName
		{
			get { return ImportFromCsvGeneratedObjectNameProperty.Instance.GetValue(GetPropertyBag()); }
			set { ImportFromCsvGeneratedObjectNameProperty.Instance.SetValue(GetPropertyBag(), value); }
		}
		// Chooses how import errors are handled, using the options of
		// ImportErrorManagementPolicyOptions.
		[NodePropertyDefinition(Definition = typeof(ImportErrorManagementPolicyProperty))]
		public ImportErrorManagementPolicyOptions ImportErrorManagementPolicy
		{
			get { return ImportErrorManagementPolicyProperty.Instance.GetValue(GetPropertyBag()); }
			set { ImportErrorManagementPolicyProperty.Instance.SetValue(GetPropertyBag(), value); }
		}
		[NodePropertyDefinition(Definition = typeof(ImportFromCsvLayoutObjectProperty))]
		public KBObjectReference ImportFromCsvLayoutObject
		{
			get => ImportFromCsvLayoutObjectProperty.Instance.GetValue(GetPropertyBag());
			set { ImportFromCsvLayoutObjectProperty.Instance.SetValue(GetPropertyBag(), value); }
		}
		// Each read builds a new ImportFromCsvInfo holding only the generated object name. Changes
		// made to the returned object are not written back to the node.
		public ImportFromCsvInfo ImportFromCsvInfo
		{
			get => new ImportFromCsvInfo
			{
				GeneratedObjectName = ImportFromCsvGeneratedObjectName
			};
		}
		// The && short-circuits, so ShouldGenerateRuntimeColumnSelection is only evaluated when
		// the grid has visible columns. Its three out values are discarded; only its boolean
		// result counts.
		public bool ShouldGenerateAllowRuntimeColumnSelection()
		{
			return GetAllowRuntimeColumnSelectionValue() &&
				ShouldGenerateRuntimeColumnSelection(out _, out _, out _);
		}
		// Returns false when there is no GridColumnsNode child. Otherwise the result is that
		// child's HasVisibleColumns.
		public bool GetAllowRuntimeColumnSelectionValue()
		{
			// The child lookup runs twice, once for the null check and once for the call. The node
			// tree must not change between the two lookups.
			if (GetChildByType<GridColumnsNode>() == null)
				return false;
			return GetChildByType<GridColumnsNode>().HasVisibleColumns();
		}
	}
}
