/*
 * Describes one grid on a web panel form and its settings. The class attributes declare the
 * variables, subroutines, events and controls that belong to each grid, and every name template
 * contains {InternalName}. Properties keep their values in the node's property bag, either through
 * GetPropertyValue and SetProperty or through property definition objects. Validation runs the
 * base checks first and then the grid's own rules. Column-related answers come from the
 * GridColumnsNode child, with fixed defaults when that child is missing.
 */
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common;
using Jalnora.Genexus.Common.Objects;
using System.Collections.Generic;
using Jalnora.SELDAZO.Common.Nodes;
using Jalnora.SELDAZO.Common.Nodes.Filters;
using Jalnora.SELDAZO.WebPanelBuilderGen.Parts;
using Jalnora.SELDAZO.Common.CodeValidator;
using Jalnora.Common.Diagnostics;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.Genexus.Common.Interop.UDM;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.CustomTypes;
using LanviRa.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.ExtendProperties;
using Jalnora.SELDAZO.Common.ExtendProperties;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Every generated name below contains {InternalName}, so two grids on the same form get
	// separate names; for a grid named Orders, the "GridColumns" variable template yields
	// "GridColumns_Orders".
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]

	// IVariablesGenerator
	[VariableDefAttribute("ErrorMesasge", VariableVisibilityType_Enum.Protected, "ExcelErr_{InternalName}", true)]
	[VariableDefAttribute("ExcelFileName", VariableVisibilityType_Enum.Protected, "ExcelFileName_{InternalName}", true)]
	[VariableDefAttribute("FreezeColumnTitles", VariableVisibilityType_Enum.Protected, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDefAttribute("GridColumn", VariableVisibilityType_Enum.Protected, "GridColumn_{InternalName}", true)]
	[VariableDefAttribute("GridColumns", VariableVisibilityType_Enum.Protected, "GridColumns_{InternalName}", true)]
	[VariableDefAttribute("GridOrder", VariableVisibilityType_Enum.Protected, "GridOrder_{InternalName}", true)]
	[VariableDefAttribute("GridOrders", VariableVisibilityType_Enum.Protected, "GridOrders_{InternalName}", true)]
	[VariableDefAttribute("GridTotal", VariableVisibilityType_Enum.Protected, "GridTotal_{InternalName}", true)]
	[VariableDefAttribute("GridTotals", VariableVisibilityType_Enum.Protected, "GridTotals_{InternalName}", true)]
	[VariableDefAttribute("SelectedOrderBy", VariableVisibilityType_Enum.Protected, "SelectedOrderBy_{InternalName}", true)]
	// Methods
	[MethodDefAttribute("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDefAttribute("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDefAttribute("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'Export_{InternalName}'", true)]
	[MethodDefAttribute("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ExportToCsv_{InternalName}'", true)]
	[MethodDefAttribute("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDefAttribute("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ImportFromCsv_{InternalName}'", true)]
	[MethodDefAttribute("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "{InternalName}.OnLineActivate", true)]
	[MethodDefAttribute("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDefAttribute("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[MethodDefAttribute("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'E_SelectColumns({InternalName})'", true)]
	[MethodDefAttribute("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.PrivateOverride, "'ToggleContentView_{InternalName}'", true)]
	[ControlDefAttribute("ColumnFilterSections", ControlType_Enum.Private, ControlVisibilityType_Enum.Protected, "ColumnFilterSections_{InternalName}", false)]
	[ControlDefAttribute("ExportControl", ControlType_Enum.Private, ControlVisibilityType_Enum.Protected, "Export_{InternalName}", false)]
	[ControlDefAttribute("ExportToCsvControl", ControlType_Enum.Private, ControlVisibilityType_Enum.Protected, "ExportToCsv_{InternalName}", false)]
	[ControlDefAttribute("FreezeColumnTitlesControlContainer", ControlType_Enum.Private, ControlVisibilityType_Enum.Protected, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[ControlDefAttribute("GridFiltersUC", ControlType_Enum.Private, ControlVisibilityType_Enum.Protected, "GridFiltersUC_{InternalName}", false)]
	[ControlDefAttribute("GridTotalsUC", ControlType_Enum.Private, ControlVisibilityType_Enum.Protected, "GridTotalsUC_{InternalName}", false)]
	[ControlDefAttribute("ImportFromCsvCtl", ControlType_Enum.Private, ControlVisibilityType_Enum.Protected, "ImportFromCsvControl_{InternalName}", false)]
	[ControlDefAttribute("OrderByUC", ControlType_Enum.Private, ControlVisibilityType_Enum.Protected, "OrderByUC_{InternalName}", false)]
	[ControlDefAttribute("OverflowMenuUC", ControlType_Enum.Private, ControlVisibilityType_Enum.Protected, "OverflowMenuUC_{InternalName}", false)]
	[ControlDefAttribute("SelectColumns", ControlType_Enum.Private, ControlVisibilityType_Enum.Protected, "SELDAZOSelectColumns{InternalName}", false)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject
	{

		// Returns false on a base failure, on a totals error, on frozen titles without grid
		// settings, or on a failed export layout check.
		protected override bool InternalValidateData(Jalnora.Common.Diagnostics.OutputMessages output)
		{
			// The result starts as whatever the base validation returned, and later checks can
			// only turn it from true to false, never back.
			bool internalValidateResult = false;
			internalValidateResult = base.InternalValidateData(output);

			// If the base checks fail, no grid-specific messages are written, so the output holds
			// only the base errors.
			if (!internalValidateResult)
			{
				return false;
			}

			// Totals cannot be combined with infinite scrolling. This error only records false and
			// does not return, so the frozen-titles and export-layout checks below still run and
			// can add their own messages in the same pass.
			if (this.GetPagingMode() == PagingMode.InfiniteScrolling && this.GridContainsAggregations())
			{
				output.WriteLine(new OutputError(Messages.CannotUseTotalsInInfiniteScrolling, Jalnora.Common.Diagnostics.MessageLevel.Error, new FormDesignerPosition(this)));
				internalValidateResult = false;
			}

			// Frozen column titles require grid settings. Unlike the totals check, this one
			// returns at once, so the export layout check is skipped for a node that fails here.
			if (this.FreezeColumnTitles == FreezeColumnTitlesEnum.Yes && !this.GenerateGridSettings)
			{
				output.WriteLine(new OutputError(Messages.CannotFreezeColumnTitlesAndVerticalScroll, MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}

			// When the layout object is a business analysis view, the export layout parent check
			// also decides the result, so a view node can still fail validation after every
			// earlier check has passed.
			if (this.GetLayoutObject() is BusinessAnalysisViewNode)
			{
				// CheckExportLayoutParent sits on the left of &&, so it always runs and writes its
				// messages, even when the totals check has already set internalValidateResult to
				// false.
				return GridNode.CheckExportLayoutParent(this.GetLayoutObject(), output) && internalValidateResult;
			}

			return internalValidateResult;
		}

		// Returns the control title when one is set and not empty, and otherwise falls back to the
		// base caption. GetControlTitle is called twice, once for the test and once for the value.
		public override string InternalCaption
		{
			get
			{
				if (!string.IsNullOrEmpty(this.GetControlTitle()))
				{
					return this.GetControlTitle();
				}

				return base.InternalCaption;
			}
		}

		// Theme is read with GetProperty and cast straight to ClassType instead of using the typed
		// GetPropertyValue helper. Whether it is shown is tied to the "Scroll" property through
		// the visibility resolver.
		[NodePropertyDefinition]
		[BaseClassType(BaseClassTypesEnum.Grid)]
		[DefaultValue("Grid_WorkWith")]
		[Category("Appearance")]
		[Description("Class")]
		[BaseDesignerNodeVisibleResolver("Scroll")]
		public override ClassType Theme
		{
			get { return (ClassType)this.GetProperty("Theme"); }
			set { this.SetProperty("Theme", value); }
		}

		// The visibility resolver is given an empty property name here, as it is for Export.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		public UserControlReference CustomRender { get { return base.GetPropertyValue<UserControlReference>("CustomRender"); } set { this.SetProperty("CustomRender", value); } }

		// AllowSelection controls whether GenerateOnLineActivateEvent is shown, because that
		// property names it in its visibility resolver.
		[Category("Behavior")]
		[DefaultValue(false)]
		[NodePropertyDefinition]
		public bool AllowSelection
		{
			get { return base.GetPropertyValue<bool>("AllowSelection"); }
			set { this.SetProperty("AllowSelection", value); }
		}

		// Defaults to true but is shown only when AllowSelection is involved, so a grid that never
		// touches selection still keeps true as its stored default.
		[NodePropertyDefinition]
		[Category("Behavior")]
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("AllowSelection")]
		public bool GenerateOnLineActivateEvent
		{
			get { return base.GetPropertyValue<bool>("GenerateOnLineActivateEvent"); }
			set { this.SetProperty("GenerateOnLineActivateEvent", value); }
		}

		[DescriptionHelper(typeof(Messages), "ExportCaptionHelper")]
		[NodePropertyDefinition]
		[Category("Export to spreadsheet")]
		[Description("Export to spreadsheet enabled")]
		[BaseDesignerNodeVisibleResolver("")]
		[DefaultValue(false)]
		public bool Export
		{
			// Export is the switch that GeneratedExportObjectName, ExportCondition and
			// ExportLayout use in their visibility resolvers.
			get { return base.GetPropertyValue<bool>("Export"); }
			set { this.SetProperty("Export", value); }
		}

		// Its default comes from the "OnParentChange" resolver, so the suggested name can be
		// worked out again when the node's parent changes.
		[BaseDesignerNodeVisibleResolver("Export")]
		[Category("Export to spreadsheet")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string GeneratedExportObjectName
		{
			get { return base.GetPropertyValue<string>("GeneratedExportObjectName"); }
			set { this.SetProperty("GeneratedExportObjectName", value); }
		}

		[BaseDesignerNodeVisibleResolver("Export")]
		[Category("Export to spreadsheet")]
		[NodePropertyDefinition]
		public string ExportCondition
		{
			get { return base.GetPropertyValue<string>("ExportCondition"); }
			set { this.SetProperty("ExportCondition", value); }
		}

		// The reference is limited to Procedure objects by KBObjectReferenceSettings, and its
		// default is resolved again when the parent changes, like GeneratedExportObjectName.
		[BaseDesignerNodeVisibleResolver("Export")]
		[Category("Export to spreadsheet")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[KBObjectReferenceSettings(typeof(Procedure))]
		[NodePropertyDefinition]
		public KBObjectReference ExportLayout
		{
			get { return base.GetPropertyValue<KBObjectReference>("ExportLayout"); }
			set { this.SetProperty("ExportLayout", value); }
		}

		// The CSV export and import properties create a new definition object on every get and
		// set. The value itself lives in NodeProperties, so all reads and writes for a property go
		// through the same bag whichever instance is used.
		[NodePropertyDefinition(Definition = typeof(ExportToCsvProperty))]
		public bool ExportToCsv
		{
			get { return new ExportToCsvProperty().GetValue(this.NodeProperties); }
			set { new ExportToCsvProperty().SetValue(this.NodeProperties, value); }
		}

		[NodePropertyDefinition(Definition = typeof(ExportToCsvGeneratedObjectNameProperty))]
		public string ExportToCsvGeneratedObjectName
		{
			get { return new ExportToCsvGeneratedObjectNameProperty().GetValue(this.NodeProperties); }
			set { new ExportToCsvGeneratedObjectNameProperty().SetValue(this.NodeProperties, value); }
		}

		[NodePropertyDefinition(Definition = typeof(ExportToCsvConditionProperty))]
		public Code ExportToCsvCondition
		{
			get { return new ExportToCsvConditionProperty().GetValue(this.NodeProperties); }
			set { new ExportToCsvConditionProperty().SetValue(this.NodeProperties, value); }
		}

		[NodePropertyDefinition(Definition = typeof(ExportToCsvLayoutObjectProperty))]
		public KBObjectReference ExportToCsvLayoutObject
		{
			get { return new ExportToCsvLayoutObjectProperty().GetValue(this.NodeProperties); }
			set { new ExportToCsvLayoutObjectProperty().SetValue(this.NodeProperties, value); }
		}

		[NodePropertyDefinition(Definition = typeof(ImportFromCsvProperty))]
		public bool ImportFromCsvEnabled
		{
			get { return new ImportFromCsvProperty().GetValue(this.NodeProperties); }
			set { new ImportFromCsvProperty().SetValue(this.NodeProperties, value); }
		}

		[NodePropertyDefinition(Definition = typeof(ImportFromCsvGeneratedObjectNameProperty))]
		public string ImportFromCsvGeneratedObjectName
		{
			get { return new ImportFromCsvGeneratedObjectNameProperty().GetValue(this.NodeProperties); }
			set { new ImportFromCsvGeneratedObjectNameProperty().SetValue(this.NodeProperties, value); }
		}

		[NodePropertyDefinition(Definition = typeof(ImportErrorManagementPolicyProperty))]
		public Jalnora.SELDAZO.Common.ExtendProperties.ImportErrorManagementPolicyOptions ImportErrorManagementPolicy
		{
			// The getter casts the value that GetValue returns to the options enum, while the
			// setter passes the enum in unchanged.
			get { return (Jalnora.SELDAZO.Common.ExtendProperties.ImportErrorManagementPolicyOptions)new ImportErrorManagementPolicyProperty().GetValue(this.NodeProperties); }
			set { new ImportErrorManagementPolicyProperty().SetValue(this.NodeProperties, value); }
		}

		[NodePropertyDefinition(Definition = typeof(ImportFromCsvLayoutObjectProperty))]
		public KBObjectReference ImportFromCsvLayoutObject
		{
			get { return new ImportFromCsvLayoutObjectProperty().GetValue(this.NodeProperties); }
			set { new ImportFromCsvLayoutObjectProperty().SetValue(this.NodeProperties, value); }
		}

		// A new ImportFromCsvInfo is built on every read and carries only the generated object
		// name, so changing the returned object does not change the node.
		public ImportFromCsvInfo ImportFromCsvInfo
		{
			get
			{
				return new ImportFromCsvInfo()
				{
					GeneratedObjectName = this.ImportFromCsvGeneratedObjectName
				};
			}
		}


		// The three out collections are discarded. Because && short-circuits,
		// ShouldGenerateRuntimeColumnSelection runs only when GetAllowRuntimeColumnSelectionValue
		// has already returned true.
		public bool ShouldGenerateAllowRuntimeColumnSelection()
		{
			IEnumerable<AttributeNode> columns;
			IEnumerable<VariableNode> variables;
			IEnumerable<SDTVariableNode> sdts;
			return GetAllowRuntimeColumnSelectionValue() && this.ShouldGenerateRuntimeColumnSelection(out columns, out variables, out sdts);
		}

		/// <summary>
		/// Allow runtime column selection value dependes on many properties, so here we obtain this value.
		/// </summary>
		public bool GetAllowRuntimeColumnSelectionValue()
		{
			// This rule applies only without grid settings: a grid whose reference container is a
			// WebFormNode using the MenuForm generator never allows runtime column selection. Any
			// other container makes the as-cast return null, the comparison is false, and the
			// method goes on to the checks below.
			if (!this.GenerateGridSettings)
			{
				var parent = this.GetReferenceContainerNode() as WebFormNode;
				if (parent?.WebFormGenerator == WebFormGenerators_Enum.MenuForm)
					return false;
			}

			// With no GridColumnsNode child there are no columns to choose from, so the answer is
			// false. Otherwise the column node's own setting decides.
			if (this.GetChildByType<GridColumnsNode>() == null)
				return false;

			return base.GetChildByType<GridColumnsNode>().GetAllowRuntimeColumnSelectionValue();
		}

		public override FreezeColumnTitlesEnum GetEffectiveFreezeColumnTitles()
		{
			// Without a GridColumnsNode, or when the column node has no heading, there are no
			// titles to freeze, so the result is No whatever value the columns node holds.
			if (base.GetChildByType<GridColumnsNode>() == null || !base.GetChildByType<GridColumnsNode>().GetHasHeading())
			{
				return FreezeColumnTitlesEnum.No;
			}

			// When a heading exists, the freeze setting stored on the columns node is returned as
			// it is.
			return base.GetChildByType<GridColumnsNode>().GetFreezeColumnTitles();
		}

		protected override HorizontalScrollEnum GetEffectiveHorizontalScroll()
		{
			if (base.GetChildByType<GridColumnsNode>() == null)
			{
				return HorizontalScrollEnum.Yes;//if horizontal scroll is not defined, returns Yes, it means thas user does not know about this property.
			}

			// When the GridColumnsNode child exists, its horizontal scroll setting replaces the
			// Yes default.
			return base.GetChildByType<GridColumnsNode>().GetHorizontalScroll();
		}

		// Grid configuration code is needed when the user can pick columns at runtime or when any
		// column is sorted. ContainsAnySortedColumn is checked only when runtime column selection
		// is not generated.
		public bool ShouldGenerateGridConfiguration()
		{
			return ShouldGenerateAllowRuntimeColumnSelection() || this.ContainsAnySortedColumn();
		}
	}
}
