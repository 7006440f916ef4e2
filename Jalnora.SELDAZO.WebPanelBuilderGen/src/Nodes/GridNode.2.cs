/*
 * Validates a grid node and exposes its designer properties for theme, row selection, spreadsheet
 * export, CSV export and CSV import. The class attributes declare the events, subroutines,
 * variables and controls tied to the grid, each named from a template carrying {InternalName}.
 * Plain properties are stored under a string key through GetValue, GetPropertyValue and SetValue,
 * while the export and import properties delegate to a singleton property definition that reads
 * and writes the value for this node. InternalValidateData runs the base checks first, then the
 * grid-specific rules, and runs the CSV import layout check last.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Diagnostics;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Validations;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.NodeDefinitions;
using Jalnora.SELDAZO.WebPanelBuilderGen.NodeDefinitions.Forms;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;
using System.ComponentModel;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// OrderByUC and ExtendedGridUC share the template ExtendedGridUC_{InternalName}, and both the
	// ColumnOrderChanged and OrderByUCClick events are bound to members of that same control name.
	[NodeDefinition("Grid", false, "Grid", InternalNameVisible = true, InternalNameDescription = "Name", ManagesChildrenSet = true, CaptionProperties = "InternalName:GridSDT:LevelGridSDT")]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PublicFromSubClass, "'E_ApplyGridConfiguration({InternalName})'")]
	[MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicFromSubClass, "ExtendedGridUC_{InternalName}.ColumnOrderChanged")]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicFromSubClass, "'Export_{InternalName}'")]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicFromSubClass, "ExtendedGridUC_{InternalName}.OrderByChanged")]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'")]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicFromSubClass, "{InternalName}.OnLineActivate")]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PublicFromSubClass, "'E_HideShowColumns({InternalName})'")]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PublicFromSubClass, "'E_ApplyFreezeColumnTitles({InternalName})'")]
	[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.InProcedure, "GridMetadataColumn_{InternalName}")]
	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.InProcedure, "GridMetadataColumnGroup_{InternalName}")]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.InProcedure, "GridOrder_{InternalName}")]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.InProcedure, "GridOrders_{InternalName}")]
	[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.InProcedure, "SelectedColumnOrder_{InternalName}")]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.InProcedure, "SelectedOrderBy_{InternalName}")]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.InProcedure, "ExcelErr_{InternalName}")]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.InProcedure, "ExcelFileName_{InternalName}")]
	[VariableDef("GridMetadata", VariableVisibilityType_Enum.InProcedure, "GridMetadata_{InternalName}")]
	[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.InProcedure, "GridMetadataActionGroup_{InternalName}")]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.InProcedure, "FreezeColumnTitles_{InternalName}")]
	[ControlDef("ExportControl", ControlType_Enum.Grid, ControlVisibilityType_Enum.InProcedure, "Export_{InternalName}", false)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.Grid, ControlVisibilityType_Enum.InProcedure, "ExportToCsv_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.Grid, ControlVisibilityType_Enum.InProcedure, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.Grid, ControlVisibilityType_Enum.InProcedure, "ImportFromCsvControl_{InternalName}", false)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicFromSubClass, "'ImportFromCsv_{InternalName}'")]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicFromSubClass, "'ExportToCsv_{InternalName}'")]
	[ControlDef("OrderByUC", ControlType_Enum.Grid, ControlVisibilityType_Enum.InProcedure, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.Grid, ControlVisibilityType_Enum.InProcedure, "SELDAZOSelectColumns{InternalName}", false)]
	[ControlDef("ExtendedGridUC", ControlType_Enum.Grid, ControlVisibilityType_Enum.InProcedure, "ExtendedGridUC_{InternalName}", false)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicFromSubClass, "'E_SelectColumns({InternalName})'")]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Grid, ControlVisibilityType_Enum.InProcedure, "FreezeColumnTitlesContainer_{InternalName}", false)]
	public partial class GridNode : BaseGridNode, IGrid, IFilterContext, IStandardActionsSecurity, ICollectionView, IGenerateObject, IVariablesDefinitionGenerator, IVariablesGenerator
	{
		#region Validation
		// Returns true only when the base checks and every grid rule pass, adding an OutputError
		// positioned at this node for each failed grid rule. Most checks run even after an earlier
		// grid rule failed, so several errors can be reported in one pass. The freeze-titles rule
		// ends validation at once instead.
		protected override bool InternalValidateData(OutputMessages output)
		{
			// The base result gates everything: when it is false, none of the grid rules or the
			// CSV import check run, and false is returned.
			bool ret = base.InternalValidateData(output);
			if (ret)
			{
				// Aggregations are not supported together with infinite scrolling. This adds an
				// error and sets ret to false, while the remaining checks still run and can report
				// their own errors beside it.
				if (GetPagingMode() == PagingMode.InfiniteScrolling && GridContainsAggregations())
				{
					output.Add(new OutputError(MessagesValidation.AGGREGATIONS_NOT_SUPPORTED_WITH_INFINITE_SCROLLING, MessageLevel.Error, new FormDesignerPosition(this)));
					ret = false;
				}
				// Freezing the column titles in the header needs GenerateGridSettings. Returning
				// here, instead of setting ret, skips the business analysis check and the CSV
				// import check, so their errors cannot appear alongside this one.
				if (FreezeColumnTitles == FreezeColumnTitlesEnum.Header && !GenerateGridSettings)
				{
					output.Add(new OutputError(MessagesValidation.FREEZE_COLUMN_TITLES_REQUIRES_GRID_SETTINGS, MessageLevel.Error, new FormDesignerPosition(this)));
					return false;
				}
				// Only grids placed inside a business analysis view must have a grid collection in
				// their layout object. Here ret is combined with that result.
				if (HasAscendantOfType(typeof(BusinessAnalysisViewNode)))
					ret = GetLayoutObject().HasGridCollection(output) && ret;
			}
			// The CSV import layout check runs only after all earlier checks passed. Its errors
			// therefore show up only once the other problems are resolved.
			if (ret)
			{
				// The layout object is looked up from the Genexus key of ResponsiveLayoutObject,
				// which is null when that object is null, together with the Model. The boolean
				// argument tells ValidateLayout whether the root web form generates Standard
				// controls. Its result replaces ret.
				ret = ImportFromCsvProperty.Instance.ValidateLayout(LayoutObjectHelper.GetLayoutObject(ResponsiveLayoutObject?.GetGenexusKey(), Model), this, (GetDesigner().RootNode as WebFormNode).GeneratedControlsVersion == WebFormGenerators_Enum.Standard, output, new FormDesignerPosition(this));
			}
			return ret;
		}
		#endregion Validation

		#region Properties
		// Overrides the base Theme with a default class of Grid_WorkWith. Its visibility in the
		// designer is resolved through the Scroll property. The stored value is cast to ClassType
		// on read.
		[BaseClassType(BaseClassTypesEnum.Grid)]
		[DefaultValue("Grid_WorkWith")]
		[Description("Class")]
		[NodePropertyDefinitionAttribute()]
		[BaseDesignerNodeVisibleResolverAttribute("Scroll")]
		[Category("Appearance")]
		public override ClassType Theme
		{
			get
			{
				return (ClassType)GetValue("Theme");
			}
			set
			{
				SetValue("Theme", value);
			}
		}

		// Read with the typed GetPropertyValue, so no cast is needed, unlike Theme.
		[BaseDesignerNodeVisibleResolverAttribute("")]
		[NodePropertyDefinitionAttribute()]
		public UserControlReference CustomRender
		{
			get
			{
				return GetPropertyValue<Jalnora.Genexus.Common.CustomTypes.UserControlReference>("CustomRender");
			}
			set
			{
				SetValue("CustomRender", value);
			}
		}

		// Besides its own value, this flag drives whether GenerateOnLineActivateEvent is shown,
		// through that property's visibility resolver.
		[DefaultValue(false)]
		[NodePropertyDefinitionAttribute()]
		[Category("Behavior")]
		public bool AllowSelection
		{
			get
			{
				return GetPropertyValue<bool>("AllowSelection");
			}
			set
			{
				SetValue("AllowSelection", value);
			}
		}

		// Defaults to true, so a grid that allows selection generates the OnLineActivate event
		// unless this is turned off.
		[DefaultValue(true)]
		[NodePropertyDefinitionAttribute()]
		[Category("Behavior")]
		[BaseDesignerNodeVisibleResolverAttribute("AllowSelection")]
		public bool GenerateOnLineActivateEvent
		{
			get
			{
				return GetPropertyValue<bool>("GenerateOnLineActivateEvent");
			}
			set
			{
				SetValue("GenerateOnLineActivateEvent", value);
			}
		}
		#endregion Properties


		#region EF Spreadsheet
		// Backed by the ExportToSpreadsheetProperty definition instead of a string key. The cast
		// to Property<bool> must match that definition's value type, or it throws
		// InvalidCastException. GeneratedExportObjectName, ExportCondition and ExportLayout use
		// Export as their visibility resolver.
		[NodePropertyDefinitionAttribute(Definition = typeof(ExportToSpreadsheetProperty))]
		public bool Export
		{
			get
			{
				return ((Property<bool>)ExportToSpreadsheetProperty.Instance).GetValue(this);
			}
			set
			{
				((Property<bool>)ExportToSpreadsheetProperty.Instance).SetValue(this, value);
			}
		}

		// Uses the OnParentChange default value resolver, the same one ExportLayout uses.
		[BaseDesignerNodeVisibleResolverAttribute("Export")]
		[NodePropertyDefinitionAttribute()]
		[BaseDesignerNodeDefaultValueResolverAttribute("OnParentChange")]
		[Category("Export to spreadsheet")]
		public string GeneratedExportObjectName
		{
			get
			{
				return GetPropertyValue<string>("GeneratedExportObjectName");
			}
			set
			{
				SetValue("GeneratedExportObjectName", value);
			}
		}

		// Kept as a plain string, whereas the CSV counterpart ExportToCsvCondition is a Code
		// value.
		[BaseDesignerNodeVisibleResolverAttribute("Export")]
		[NodePropertyDefinitionAttribute()]
		[Category("Export to spreadsheet")]
		public string ExportCondition
		{
			get
			{
				return GetPropertyValue<string>("ExportCondition");
			}
			set
			{
				SetValue("ExportCondition", value);
			}
		}

		// The reference settings limit the selectable object to Procedure objects.
		[KBObjectReferenceSettingsAttribute(typeof(Procedure))]
		[BaseDesignerNodeVisibleResolverAttribute("Export")]
		[NodePropertyDefinitionAttribute()]
		[BaseDesignerNodeDefaultValueResolverAttribute("OnParentChange")]
		[Category("Export to spreadsheet")]
		public KBObjectReference ExportLayout
		{
			get
			{
				return GetPropertyValue<KBObjectReference>("ExportLayout");
			}
			set
			{
				SetValue("ExportLayout", value);
			}
		}
		#endregion EF Spreadsheet

		#region ExportToCsv

		// Each CSV export property delegates to the definition named in its attribute, casting
		// Instance to Property<T> for the value type it exposes. A mismatch between T and the
		// definition's type would throw InvalidCastException.
		[NodePropertyDefinitionAttribute(Definition = typeof(ExportToCsvProperty))]
		public bool ExportToCsv
		{
			get
			{
				return ((Property<bool>)ExportToCsvProperty.Instance).GetValue(this);
			}
			set
			{
				((Property<bool>)ExportToCsvProperty.Instance).SetValue(this, value);
			}
		}

		[NodePropertyDefinitionAttribute(Definition = typeof(ExportToCsvGeneratedObjectNameProperty))]
		public string ExportToCsvGeneratedObjectName
		{
			get
			{
				return ((Property<string>)ExportToCsvGeneratedObjectNameProperty.Instance).GetValue(this);
			}
			set
			{
				((Property<string>)ExportToCsvGeneratedObjectNameProperty.Instance).SetValue(this, value);
			}
		}

		// Typed as Code rather than string, unlike the spreadsheet ExportCondition.
		[NodePropertyDefinitionAttribute(Definition = typeof(ExportToCsvConditionProperty))]
		public Jalnora.SELDAZO.Common.Code ExportToCsvCondition
		{
			get
			{
				return ((Property<Jalnora.SELDAZO.Common.Code>)ExportToCsvConditionProperty.Instance).GetValue(this);
			}
			set
			{
				((Property<Jalnora.SELDAZO.Common.Code>)ExportToCsvConditionProperty.Instance).SetValue(this, value);
			}
		}

		// The getter and setter go through a SELDAZOObjectReference property while the public
		// type is KBObjectReference, so the setter depends on an implicit conversion from the
		// value assigned.
		[NodePropertyDefinitionAttribute(Definition = typeof(ExportToCsvLayoutObjectProperty))]
		public KBObjectReference ExportToCsvLayoutObject
		{
			get
			{
				return ((Property<SELDAZOObjectReference>)ExportToCsvLayoutObjectProperty.Instance).GetValue(this);
			}
			set
			{
				((Property<SELDAZOObjectReference>)ExportToCsvLayoutObjectProperty.Instance).SetValue(this, value);
			}
		}
		#endregion ExportToCsv		

		#region ImportFromCsv
		// Reads and writes ImportFromCsvProperty, the same definition whose ValidateLayout runs
		// last in InternalValidateData.
		public bool ImportFromCsvEnabled
		{
			get
			{
				return ((Property<bool>)ImportFromCsvProperty.Instance).GetValue(this);
			}
			set
			{
				((Property<bool>)ImportFromCsvProperty.Instance).SetValue(this, value);
			}
		}

		[NodePropertyDefinitionAttribute(Definition = typeof(ImportFromCsvGeneratedObjectNameProperty))]
		public string ImportFromCsvGeneratedObjectName
		{
			get
			{
				return ((Property<string>)ImportFromCsvGeneratedObjectNameProperty.Instance).GetValue(this);
			}
			set
			{
				((Property<string>)ImportFromCsvGeneratedObjectNameProperty.Instance).SetValue(this, value);
			}
		}

		[NodePropertyDefinitionAttribute(Definition = typeof(ImportFromCsvPreviewGeneratedObjectNameProperty))]
		public string ImportFromCsvPreviewGeneratedObjectName
		{
			get
			{
				return ((Property<string>)ImportFromCsvPreviewGeneratedObjectNameProperty.Instance).GetValue(this);
			}
			set
			{
				((Property<string>)ImportFromCsvPreviewGeneratedObjectNameProperty.Instance).SetValue(this, value);
			}
		}
		
		[NodePropertyDefinitionAttribute(Definition = typeof(ImportFromCsvPreviewPanelGeneratedObjectNameProperty))]
		public string ImportFromCsvPreviewPanelGeneratedObjectName
		{
			get
			{
				return ((Property<string>)ImportFromCsvPreviewPanelGeneratedObjectNameProperty.Instance).GetValue(this);
			}
			set
			{
				((Property<string>)ImportFromCsvPreviewPanelGeneratedObjectNameProperty.Instance).SetValue(this, value);
			}
		}

		[NodePropertyDefinitionAttribute(Definition = typeof(ImportErrorManagementPolicyProperty))]
		public Jalnora.SELDAZO.Common.PropertyDefinitions.ImportErrorManagementPolicyOptions ImportErrorManagementPolicy
		{
			get
			{
				return ((Property<Jalnora.SELDAZO.Common.PropertyDefinitions.ImportErrorManagementPolicyOptions>)ImportErrorManagementPolicyProperty.Instance).GetValue(this);
			}
			set
			{
				((Property<Jalnora.SELDAZO.Common.PropertyDefinitions.ImportErrorManagementPolicyOptions>)ImportErrorManagementPolicyProperty.Instance).SetValue(this, value);
			}
		}

		// Follows the same SELDAZOObjectReference pattern as ExportToCsvLayoutObject, relying on
		// the same conversions in both directions.
		[NodePropertyDefinitionAttribute(Definition = typeof(ImportFromCsvLayoutObjectProperty))]
		public KBObjectReference ImportFromCsvLayoutObject
		{
			get
			{
				return ((Property<SELDAZOObjectReference>)ImportFromCsvLayoutObjectProperty.Instance).GetValue(this);
			}
			set
			{
				((Property<SELDAZOObjectReference>)ImportFromCsvLayoutObjectProperty.Instance).SetValue(this, value);
			}
		}

		// Builds a new ImportFromCsvInfo on every get from the three generated object names only.
		// The error policy and layout object are not copied. The node does not keep the returned
		// object.
		public ImportFromCsvInfo ImportFromCsvInfo
		{
			get
			{
				ImportFromCsvInfo info = new ImportFromCsvInfo();
				info.GeneratedObjectName = ImportFromCsvGeneratedObjectName;
				info.GeneratedPreviewObjectName = ImportFromCsvPreviewGeneratedObjectName;
				info.GeneratedPreviewPanelObjectName = ImportFromCsvPreviewPanelGeneratedObjectName;
				return info;
			}
		}
		#endregion ImportFromCsv
	}
}
