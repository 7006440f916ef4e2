/*
 * Defines a grid node for a web panel designer. Class-level attributes declare the methods,
 * variables and controls tied to the grid, with names built from its InternalName. Properties are
 * stored either under string keys through GetPropertyValue/SetPropertyValue, or through shared
 * property-definition singletons given this node. Validation rejects infinite scrolling with
 * aggregations, and a UI freeze-column-titles setting without grid settings, and adds a layout
 * optimization check inside an analysis view. The column-related helpers look up the
 * GridColumnsNode child on every call and fall back to "off" values when that child is absent.
 */
using System.Collections.Generic;
using System.ComponentModel;
using LanviRa.Resources;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.ExtendProperties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.WebPanelBuilderGen.ExtendProperties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each name pattern contains {InternalName}, which keeps one grid's names apart from
	// another's. For a grid named Orders, the GridOrder pattern reads GridOrder_Orders and the CSV
	// export event reads 'ExportToCsv_Orders'. Renaming the grid therefore changes every one of
	// these names.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name",
		CaptionProperties = nameof(InternalName), ManagesChildrenSet = true)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.Protected, "GridTotals_{InternalName}", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, @"{InternalName}.OnLineActivate", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Protected, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Protected, "GridOrder_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Protected, "GridOrders_{InternalName}", true)]
	[ControlDef("GridTotalsUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Protected, "GridTotalsUC_{InternalName}", useTag: false)]
	[ControlDef("GridFiltersUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Protected, "GridFiltersUC_{InternalName}", useTag: false)]
	[ControlDef("OverflowMenuUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Protected, "OverflowMenuUC_{InternalName}", useTag: false)]
	[ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Protected, "OrderByUC_{InternalName}", useTag: false)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ExportToCsv_{InternalName}'", true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ImportFromCsv_{InternalName}'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ToggleContentView_{InternalName}'", true)]
	[ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Protected, "SELDAZOSelectColumns{InternalName}", useTag: false)]
	[ControlDef("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Protected, "Export_{InternalName}", useTag: false)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'Export_{InternalName}'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'E_HideShowColumns({InternalName})'", true)]
	public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject
	{
		// A failing base validation returns false before any grid-specific check runs, so only the
		// base messages are written in that case.
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (!base.InternalValidateData(output))
				return false;

			bool valid = true;
			// This check records an error but does not return, so the later checks still run and
			// can add their own messages. For example, an infinite-scrolling grid with a totals
			// column gets this error and may still get the freeze-column-titles error.
			if (GetPagingMode() == PagingMode.InfiniteScrolling && GridContainsAggregations())
			{
				output.Write(new OutputError(Messages.GridWithAggregationsNotAllowedWithInfiniteScrolling, MessageLevel.Error, new FormDesignerPosition(this)));
				valid = false;
			}

			// Unlike the aggregation check, this one returns immediately. The ancestor walk and
			// the layout optimization check are skipped, and their messages are not written for
			// this grid.
			if (this.FreezeColumnTitles == FreezeColumnTitlesEnum.UI && !GenerateGridSettings)
			{
				output.Write(new OutputError(Messages.FreezeColumnTitlesRequiredGridPropertiesMsgFormat, MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}

			bool insideAnalysisView = false;
			Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode parent = this.GetParentNode();
			// Walks up the parent chain until it reaches the root (a null parent). The walk stops
			// at the first BusinessAnalysisViewNode ancestor, so a grid nested at any depth inside
			// an analysis view counts as inside it.
			while (parent != null)
			{
				if (parent is BusinessAnalysisViewNode)
				{
					insideAnalysisView = true;
					break;
				}
				parent = parent.GetParentNode();
			}

			// Only grids inside an analysis view get the layout optimization check, and its result
			// is combined with the aggregation check above. Any other grid that reaches this point
			// is valid unless the aggregation check failed.
			if (insideAnalysisView)
				return GetLayoutObject().IsValidForGridOptimization(output) && valid;

			// Reached only outside an analysis view; the result depends solely on the aggregation
			// check.
			return valid;
		}

		// Falls back to the literal "Grid" when InternalName is null or empty, so the node always
		// has a non-empty caption.
		public override string InternalCaption { get { return string.IsNullOrEmpty(InternalName) ? "Grid" : InternalName; } }

		#region Generate Data
		// Stored under the "Theme" key, with Grid_WorkWith as the declared default; its designer
		// visibility is tied to the Scroll property.
		[BaseClassType(BaseClassTypesEnum.Grid)]
		[NodePropertyDefinition, DefaultValue("Grid_WorkWith")]
		[BaseDesignerNodeVisibleResolver(nameof(Scroll))]
		[Category("Appearance")]
		[Description("Class")]
		public override ClassType Theme
		{
			get { return (ClassType)GetPropertyValue("Theme"); }
			set { SetPropertyValue("Theme", value); }
		}

		[NodePropertyDefinition, BaseDesignerNodeVisibleResolver("")]
		public UserControlReference CustomRender
		{
			get { return GetPropertyValue<UserControlReference>("CustomRender"); }
			set { SetPropertyValue("CustomRender", value); }
		}
		
		[NodePropertyDefinition, DefaultValue(false)]
		[Category("Behavior")]
		public bool AllowSelection
		{
			get { return GetPropertyValue<bool>("AllowSelection"); }
			set { SetPropertyValue("AllowSelection", value); }
		}

		// Shown in the designer only while AllowSelection is set. The stored value stays true by
		// default even when selection is off.
		[NodePropertyDefinition, DefaultValue(true)]
		[Category("Behavior")]
		[BaseDesignerNodeVisibleResolver(nameof(AllowSelection))]
		public bool GenerateOnLineActivateEvent
		{
			get { return GetPropertyValue<bool>("GenerateOnLineActivateEvent"); }
			set { SetPropertyValue("GenerateOnLineActivateEvent", value); }
		}

		#region Export to spreadsheet properties
		// This flag also drives ShouldGenerateGridConfiguration below, so enabling it alone is
		// enough to request grid configuration.
		[Category("Export to spreadsheet")]
		[NodePropertyDefinition, DefaultValue(false)]
		[DescriptionHelper(typeof(Messages), "ExportCaptionHelper")]
		[Description("Export to spreadsheet enabled")]
		[BaseDesignerNodeVisibleResolver("")]
		public bool Export
		{
			get { return GetPropertyValue<bool>("Export"); }
			set { SetPropertyValue("Export", value); }
		}

		// Visible only while Export is set; its default is tied to the "OnParentChange" resolver
		// named on the attribute.
		[NodePropertyDefinition]
		[Category("Export to spreadsheet")]
		[BaseDesignerNodeVisibleResolver(nameof(Export))]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string GeneratedExportObjectName
		{
			get { return GetPropertyValue<string>("GeneratedExportObjectName"); }
			set { SetPropertyValue("GeneratedExportObjectName", value); }
		}

		[NodePropertyDefinition]
		[Category("Export to spreadsheet")]
		[BaseDesignerNodeVisibleResolver(nameof(Export))]
		public string ExportCondition
		{
			get { return GetPropertyValue<string>("ExportCondition"); }
			set { SetPropertyValue("ExportCondition", value); }
		}

		[NodePropertyDefinition]
		[Category("Export to spreadsheet")]
		[BaseDesignerNodeVisibleResolver(nameof(Export))]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[KBObjectReferenceSettings(typeof(Procedure))]
		public KBObjectReference ExportLayout
		{
			get { return GetPropertyValue<KBObjectReference>("ExportLayout"); }
			set { SetPropertyValue("ExportLayout", value); }
		}
		#endregion Export properties

		#region ExportToCsv properties
		// These accessors hold no state of their own: the shared Instance definition reads and
		// writes the value for the node passed as this. Changing a definition class therefore
		// affects every grid that uses it.
		[NodePropertyDefinition(Definition = typeof(ExportToCsvProperty))]
		public bool ExportToCsv
		{
			get { return ExportToCsvProperty.Instance.GetValue(this); }
			set { ExportToCsvProperty.Instance.SetValue(this, value); }
		}

		[NodePropertyDefinition(Definition = typeof(ExportToCsvGeneratedObjectNameProperty))]
		public string ExportToCsvGeneratedObjectName
		{
			get { return ExportToCsvGeneratedObjectNameProperty.Instance.GetValue(this); }
			set { ExportToCsvGeneratedObjectNameProperty.Instance.SetValue(this, value); }
		}

		[NodePropertyDefinition(Definition = typeof(ExportToCsvConditionProperty))]
		public Code ExportToCsvCondition
		{
			get { return ExportToCsvConditionProperty.Instance.GetValue(this); }
			set { ExportToCsvConditionProperty.Instance.SetValue(this, value); }
		}

		[NodePropertyDefinition(Definition = typeof(ExportToCsvLayoutObjectProperty))]
		public KBObjectReference ExportToCsvLayoutObject
		{
			get { return ExportToCsvLayoutObjectProperty.Instance.GetValue(this); }
			set { ExportToCsvLayoutObjectProperty.Instance.SetValue(this, value); }
		}
		#endregion ExportToCsv

		#region ImportFromCsv properties
		[NodePropertyDefinition(Definition = typeof(ImportFromCsvProperty))]
		public bool ImportFromCsvEnabled
		{
			get { return ImportFromCsvProperty.Instance.GetValue(this); }
			set { ImportFromCsvProperty.Instance.SetValue(this, value); }
		}

		[NodePropertyDefinition(Definition = typeof(ImportFromCsvGeneratedObjectNameProperty))]
		public string ImportFromCsvGeneratedObjectName
		{
			get { return ImportFromCsvGeneratedObjectNameProperty.Instance.GetValue(this); }
			set { ImportFromCsvGeneratedObjectNameProperty.Instance.SetValue(this, value); }
		}

		[NodePropertyDefinition(Definition = typeof(ImportErrorManagementPolicyProperty))]
		public ImportErrorManagementPolicyOptions ImportErrorManagementPolicy
		{
			get { return ImportErrorManagementPolicyProperty.Instance.GetValue(this); }
			set { ImportErrorManagementPolicyProperty.Instance.SetValue(this, value); }
		}

		[NodePropertyDefinition(Definition = typeof(ImportFromCsvLayoutObjectProperty))]
		public KBObjectReference ImportFromCsvLayoutObject
		{
			get { return ImportFromCsvLayoutObjectProperty.Instance.GetValue(this); }
			set { ImportFromCsvLayoutObjectProperty.Instance.SetValue(this, value); }
		}

		// Builds a new object on every read and sets only GeneratedObjectName. Changes made to the
		// returned object are not written back to the node.
		public ImportFromCsvInfo ImportFromCsvInfo
		{
			get
			{
				ImportFromCsvInfo info = new ImportFromCsvInfo();
				info.GeneratedObjectName = this.ImportFromCsvGeneratedObjectName;
				return info;
			}
		}
		#endregion ImportFromCsv properties

		// The out results are discarded; only the boolean matters. Because && short-circuits,
		// ShouldGenerateRuntimeColumnSelection is not called at all when the stored setting is
		// already false.
		public bool ShouldGenerateAllowRuntimeColumnSelection()
		{
			IEnumerable<AttributeNode> columnAttributes;
			IEnumerable<VariableNode> columnVariables;
			IEnumerable<SDTVariableNode> columnSdtVariables;

			return GetAllowRuntimeColumnSelectionValue() && ShouldGenerateRuntimeColumnSelection(out columnAttributes, out columnVariables, out columnSdtVariables);
		}

        // The checks run in order. First, without grid settings, a form whose root element is a
        // WebFormNode using the native generator yields false. Next, a missing GridColumnsNode
        // child yields false. Otherwise the child's AllowRuntimeColumnSelection flag decides. For
        // example, GenerateGridSettings off on a native form returns false even if the columns
        // node allows selection.
        public bool GetAllowRuntimeColumnSelectionValue()
		{
			if(!this.GenerateGridSettings)
			{
				// The web form is the designer part's root element, so a grid nested in another
				// container (a group, a tab) is checked against its form's generator as well.
				if((FormDesignerPart.RootElement as WebFormNode)?.GetGenerator() == WebFormGenerators_Enum.Native)
					return false;
			}

			if(this.GetChildByType<GridColumnsNode>() == null)
				return false;

			return this.GetChildByType<GridColumnsNode>().AllowRuntimeColumnSelection;
		}

		// Returns N when there is no columns node or it has no columns; otherwise the columns node
		// supplies the effective value. An empty grid therefore never reports frozen titles,
		// whatever the node's own setting.
		public override FreezeColumnTitlesEnum GetEffectiveFreezeColumnTitles()
		{
			if (this.GetChildByType<GridColumnsNode>() == null || !this.GetChildByType<GridColumnsNode>().HasColumns)
				return FreezeColumnTitlesEnum.N;

			return this.GetChildByType<GridColumnsNode>().EffectiveFreezeColumnTitles;
		}

		// With no columns node there is nothing to scroll, so N is returned; otherwise the columns
		// node's effective value is used.
		protected override HorizontalScrollEnum GetEffectiveHorizontalScroll()
		{
			if (this.GetChildByType<GridColumnsNode>() == null)
				return HorizontalScrollEnum.N;

			return this.GetChildByType<GridColumnsNode>().GetEffectiveHorizontalScroll();
		}

		// True when either runtime column selection is generated or spreadsheet export is on.
		// Turning off both is the only way to get false.
		public bool ShouldGenerateGridConfiguration()
		{
			return this.ShouldGenerateAllowRuntimeColumnSelection() || this.Export;
		}

		// Compares the node's own FreezeColumnTitles setting, not GetEffectiveFreezeColumnTitles.
		// It can be true for a grid whose effective value is N because it has no columns, and it
		// is the same condition the validation checks against GenerateGridSettings.
		public override bool IncludeFreezeColumnTitlesUI
		{
			get 
			{ 
				return (this.FreezeColumnTitles == FreezeColumnTitlesEnum.UI);
			}
		}
		#endregion
	}
}
