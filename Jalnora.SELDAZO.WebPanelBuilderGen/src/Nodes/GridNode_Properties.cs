/*
 * Declares the designer-facing properties of one part of GridNode, a grid element in a web panel
 * design. The class attributes map logical control, method and variable names to patterns built
 * from the node's InternalName. The properties cover appearance, row selection, spreadsheet
 * export, CSV export and CSV import. Values are stored in two ways. The first group passes a
 * string key to GetPropertyValue and SetPropertyValue. The CSV group goes through static
 * definition objects in DefinitionsUtil that act on DesignerPropertiesPropertyBag.
 * Visibility-resolver attributes link dependent settings to a controlling property such as
 * AllowSelection or Export.
 */
using System.ComponentModel;
using System.Drawing.Design;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Udm.Framework;
using Artech.Common.Helpers;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common.CustomTypes;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Types;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef name pattern is expanded with this node's InternalName, so two grids on one
	// panel get distinct control names. OrderByUC and ExtendedGridUC share the same pattern and so
	// resolve to the same control name.
	[ControlDef("SelectColumns", ControlType_Enum.GXC, ControlVisibilityType_Enum.None, "K2BSelectColumns{InternalName}", false)]
	[ControlDef("ExtendedGridUC", ControlType_Enum.GXC, ControlVisibilityType_Enum.None, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.GXC, ControlVisibilityType_Enum.None, "ExportToCsv_{InternalName}", false)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.GXC, ControlVisibilityType_Enum.None, "ImportFromCsvControl_{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.GXC, ControlVisibilityType_Enum.None, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("ExportControl", ControlType_Enum.GXC, ControlVisibilityType_Enum.None, "Export_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.GXC, ControlVisibilityType_Enum.None, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.GXC, ControlVisibilityType_Enum.None, "FreezeColumnTitlesContainer_{InternalName}", false)]

	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Method, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Method, MethodVisibilityType_Enum.Private, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ImportFromCsv_{InternalName}'", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ExportToCsv_{InternalName}'", true)]
	[MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Method, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Method, MethodVisibilityType_Enum.Private, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ToggleContentView_{InternalName}'", true)]

	[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Private, "SelectedColumnOrder_{InternalName}", true)]
	[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Private, "GridMetadataActionGroup_{InternalName}", true)]
	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Private, "GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Private, "GridMetadataColumn_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridMetadata", VariableVisibilityType_Enum.Private, "GridMetadata_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Private, "FreezeColumnTitles_{InternalName}", true)]

	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}", true)]

	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	public partial class GridNode : BaseGridNode, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
	{
		// When ExcelFileName has a value, the designer caption shows it in place of the usual
		// caption. A null or empty value falls back to the base caption.
		public override string InternalCaption => (!string.IsNullOrEmpty(ExcelFileName)) ? ExcelFileName : base.InternalCaption;

		// Theme defaults to the Grid_WorkWith class and is visible only while Scroll applies.
		[NodePropertyDefinition]
		[DefaultValue("Grid_WorkWith")]
		[BaseClassType(BaseClassTypesEnum.Processor)]
		[BaseDesignerNodeVisibleResolver("Scroll")]
		[System.ComponentModel.Description("Class")]
		[System.ComponentModel.Category("Appearance")]
		public override ClassType Theme
		{
			// The stored value is found by the string key passed here, not by the C# property
			// name. Renaming the property means changing the getter and setter keys together, or
			// they stop addressing the same value.
			get { return GetPropertyValue<ClassType>("Theme"); }
			set { SetPropertyValue("Theme", value); }
		}

		#region Behavior

		// An empty visibility resolver name is used here and on Export, unlike the properties tied
		// to a named controlling property.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		public Artech.Genexus.Common.CustomTypes.UserControlReference CustomRender
		{
			// The value type is UserControlReference, and both accessors use the "CustomRender"
			// key. Unlike Theme, this property has no DefaultValue attribute.
			get { return GetPropertyValue<UserControlReference>("CustomRender"); }
			set { SetPropertyValue("CustomRender", value); }
		}

		// AllowSelection defaults to false, and it is the controlling property named by
		// GenerateOnLineActivateEvent's visibility resolver. On a new grid, that option stays
		// hidden until selection is switched on.
		[NodePropertyDefinition]
		[DefaultValue(false)]
		[Category("Behavior")]
		public bool AllowSelection
		{
			get { return GetPropertyValue<bool>("AllowSelection"); }
			set { SetPropertyValue("AllowSelection", value); }
		}

		// This is shown only while AllowSelection is on. It defaults to true, so enabling
		// selection also produces the OnLineActivate event and subroutine unless it is cleared.
		[NodePropertyDefinition]
		[DefaultValue(true)]
		[Category("Behavior")]
		[BaseDesignerNodeVisibleResolver("AllowSelection")]
		public bool GenerateOnLineActivateEvent
		{
			// The getter and setter share the "GenerateOnLineActivateEvent" key, which must match
			// the name given to the visibility resolver's counterpart.
			get { return GetPropertyValue<bool>("GenerateOnLineActivateEvent"); }
			set { SetPropertyValue("GenerateOnLineActivateEvent", value); }
		}

		#endregion Behavior

		#region Specific

		#region SpreadSheet

		// Export defaults to false. It is the controlling property for the resolvers on
		// GeneratedExportObjectName, ExportLayout and ExportCondition, so all three stay hidden on
		// a new grid until export is turned on. Its description text comes through
		// DescriptionHelper from the Messages resources.
		[DescriptionHelper(typeof(Messages), "ExportCaptionHelper")]
		[NodePropertyDefinition]
		[DefaultValue(false)]
		[Category("Export to spreadsheet")]
		[BaseDesignerNodeVisibleResolver("")]
		[System.ComponentModel.Description("Export to spreadsheet enabled")]
		public bool Export
		{
			get { return GetPropertyValue<bool>("Export"); }
			set { SetPropertyValue("Export", value); }
		}

		// The default comes from the OnParentChange resolver, so it is recomputed when the node's
		// parent changes rather than fixed once.
		[NodePropertyDefinition]
		[Category("Export to spreadsheet")]
		[BaseDesignerNodeVisibleResolver("Export")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string GeneratedExportObjectName
		{
			// Both accessors use the same "GeneratedExportObjectName" key. Writing a value here
			// sets it directly, whatever the OnParentChange resolver would supply.
			get { return GetPropertyValue<string>("GeneratedExportObjectName"); }
			set { SetPropertyValue("GeneratedExportObjectName", value); }
		}

		// The reference is restricted to Procedure objects and is visible only while Export is
		// enabled.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Export")]
		[Category("Export to spreadsheet")]
		[KBObjectReferenceSettings(typeof(Procedure))]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public KBObjectReference ExportLayout
		{
			// The value is held as a KBObjectReference rather than a name.
			// GeneratedExportObjectName above it is a plain string.
			get { return GetPropertyValue<KBObjectReference>("ExportLayout"); }
			set { SetPropertyValue("ExportLayout", value); }
		}

		// This is a plain string, while the CSV export condition is a Code value.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Export")]
		[Category("Export to spreadsheet")]
		public string ExportCondition
		{
			// ExportCondition has no DefaultValue and no default-value resolver, unlike the export
			// name and layout properties above it.
			get { return GetPropertyValue<string>("ExportCondition"); }
			set { SetPropertyValue("ExportCondition", value); }
		}
		#endregion

		// The CSV properties keep their values in DesignerPropertiesPropertyBag through the shared
		// definitions in DefinitionsUtil, not through GetPropertyValue. Any other code reading
		// that bag sees the same values.
		[NodePropertyDefinition(Definition = typeof(ExportToCsvProperty))]
		public bool ExportToCsv
		{
			// None of the CSV properties carries DefaultValue, Category or visibility attributes
			// in this file. Their only attribute is NodePropertyDefinition, which names a
			// definition type.
			get
			{
				// The DefinitionsUtil member is reached statically, but it reads from this node's
				// own bag. One definition object therefore serves every GridNode, and values stay
				// per instance.
				return Definitions.DefinitionsUtil.ExportToCsvProperty.GetValue(DesignerPropertiesPropertyBag);
			}
			set
			{
				// The setter writes through the same definition object the getter reads from, so
				// the two always address the same bag entry.
				Definitions.DefinitionsUtil.ExportToCsvProperty.SetValue(DesignerPropertiesPropertyBag, value);
			}
		}

		// The definition type in the attribute and the DefinitionsUtil member used in the
		// accessors both refer to the generated-object-name property. If they were paired wrongly,
		// the designer and the code would address different entries.
		[NodePropertyDefinition(Definition = typeof(ExportToCsvGeneratedObjectNameProperty))]
		public string ExportToCsvGeneratedObjectName
		{
			get
			{
				// This returns a string, the same shape as GeneratedExportObjectName for the
				// spreadsheet export, but it is kept in the shared bag instead of under a
				// GetPropertyValue key.
				return Definitions.DefinitionsUtil.ExportToCsvGeneratedObjectNameProperty.GetValue(DesignerPropertiesPropertyBag);
			}
			set
			{
				Definitions.DefinitionsUtil.ExportToCsvGeneratedObjectNameProperty.SetValue(DesignerPropertiesPropertyBag, value);
			}
		}

		// Here too the attribute's definition type and the DefinitionsUtil member name the same
		// property, ExportToCsvConditionProperty.
		[NodePropertyDefinition(Definition = typeof(ExportToCsvConditionProperty))]
		public Code ExportToCsvCondition
		{
			get
			{
				// The Code value comes straight from the bag through the definition. Nothing in
				// this accessor changes or checks it.
				return Definitions.DefinitionsUtil.ExportToCsvConditionProperty.GetValue(DesignerPropertiesPropertyBag);
			}
			set
			{
				Definitions.DefinitionsUtil.ExportToCsvConditionProperty.SetValue(DesignerPropertiesPropertyBag, value);
			}
		}

		// This is the CSV counterpart of ExportLayout. It has no KBObjectReferenceSettings
		// attribute in this file, so no Procedure restriction is declared here.
		[NodePropertyDefinition(Definition = typeof(ExportToCsvLayoutObjectProperty))]
		public KBObjectReference ExportToCsvLayoutObject
		{
			get
			{
				// The reference is read from the bag by ExportToCsvLayoutObjectProperty. Code that
				// reads the bag directly through the same definition gets the same object.
				return Definitions.DefinitionsUtil.ExportToCsvLayoutObjectProperty.GetValue(DesignerPropertiesPropertyBag);
			}
			set
			{
				Definitions.DefinitionsUtil.ExportToCsvLayoutObjectProperty.SetValue(DesignerPropertiesPropertyBag, value);
			}
		}

		#region Import from CSV properties

		// Unlike its neighbours, this property has no NodePropertyDefinition attribute. Its value
		// is still read from and written to the same bag through ImportFromCsvProperty.
		public bool ImportFromCsvEnabled
		{
			// Because there is no NodePropertyDefinition attribute, no definition type is declared
			// for this property here. Its accessors still point to ImportFromCsvProperty.
			get
			{
				// The DefinitionsUtil member is ImportFromCsvProperty, without the "Enabled"
				// suffix. Getter and setter are paired by that member, not by the property name.
				return Definitions.DefinitionsUtil.ImportFromCsvProperty.GetValue(DesignerPropertiesPropertyBag);
			}
			set
			{
				Definitions.DefinitionsUtil.ImportFromCsvProperty.SetValue(DesignerPropertiesPropertyBag, value);
			}
		}

		// Three generated-object-name properties follow for CSV import. Each is stored through its
		// own DefinitionsUtil definition, so the names are set independently of each other.
		[NodePropertyDefinition(Definition = typeof(ImportFromCsvGeneratedObjectNameProperty))]
		public string ImportFromCsvGeneratedObjectName
		{
			get
			{
				return Definitions.DefinitionsUtil.ImportFromCsvGeneratedObjectNameProperty.GetValue(DesignerPropertiesPropertyBag);
			}
			set
			{
				Definitions.DefinitionsUtil.ImportFromCsvGeneratedObjectNameProperty.SetValue(DesignerPropertiesPropertyBag, value);
			}
		}

		[NodePropertyDefinition(Definition = typeof(ImportFromCsvPreviewGeneratedObjectNameProperty))]
		public string ImportFromCsvPreviewGeneratedObjectName
		{
			get
			{
				// The preview name uses a separate definition from
				// ImportFromCsvGeneratedObjectNameProperty, so changing one name leaves the other
				// alone.
				return Definitions.DefinitionsUtil.ImportFromCsvPreviewGeneratedObjectNameProperty.GetValue(DesignerPropertiesPropertyBag);

			}
			set
			{
				Definitions.DefinitionsUtil.ImportFromCsvPreviewGeneratedObjectNameProperty.SetValue(DesignerPropertiesPropertyBag, value);
			}
		}

		// The attribute's definition type matches the DefinitionsUtil member in the accessors,
		// ImportFromCsvPreviewPanelGeneratedObjectNameProperty.
		[NodePropertyDefinition(Definition = typeof(ImportFromCsvPreviewPanelGeneratedObjectNameProperty))]
		public string ImportFromCsvPreviewPanelGeneratedObjectName
		{
			get
			{
				return Definitions.DefinitionsUtil.ImportFromCsvPreviewPanelGeneratedObjectNameProperty.GetValue(DesignerPropertiesPropertyBag);

			}
			set
			{
				// As with the other CSV import properties, the write goes to
				// DesignerPropertiesPropertyBag through the definition and not through
				// SetPropertyValue.
				Definitions.DefinitionsUtil.ImportFromCsvPreviewPanelGeneratedObjectNameProperty.SetValue(DesignerPropertiesPropertyBag, value);
			}
		}
		#endregion Import from CSV properties

		#endregion Specific
	}
}
