/*
 * Defines a designer node for a grid on a web form, built on BaseGridNode. Class-level attributes
 * declare the controls, procedures, events and variables tied to the grid, each with a name
 * template that embeds the node's InternalName. The instance properties hold the grid's settings
 * for selection, spreadsheet export, CSV export and CSV import. Some settings live in the base
 * property store under string keys, while the CSV settings are read and written through shared
 * property-definition objects. InternalValidateData runs the base checks first, then the
 * grid-settings, responsive-layout and CSV-import checks in order, and stops at the first failure.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Diagnostics;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using LanviRa.Resources;
using System.ComponentModel;
using ObjectType = Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each ControlDef, MethodDef and VariableDef below pairs a logical name with a generated-name
    // template containing {InternalName}, together with a type and a visibility value such as
    // DuringUpdate, VisibleInHTML or VisibleInOpenAPI. The quoted templates are passed exactly as
    // written, so a change to any text here changes the names the attribute receives.
    [ControlDef("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.DuringUpdate, "ColumnFilterSections_{InternalName}", false)]
    [ControlDef("ExtendedGridUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.DuringUpdate, "ExtendedGridUC_{InternalName}", false)]
    [ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.DuringUpdate, "ExtendedGridUC_{InternalName}", false)]
    [ControlDef("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.DuringUpdate, "Export_{InternalName}", false)]
    [ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.UserControl, ControlVisibilityType_Enum.DuringUpdate, "FreezeColumnTitlesContainer_{InternalName}", false)]
    [ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.DuringUpdate, "SELDAZOSelectColumns{InternalName}", false)]
    [MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.VisibleInHTML, "'ExportToCsv_{InternalName}'", true)]
    [ControlDef("ExportToCsvControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.DuringUpdate, "ExportToCsv_{InternalName}", false)]

    [MethodDef("ApplyGridConfiguration", MethodType_Enum.Procedure, MethodVisibilityType_Enum.VisibleInHTML, "'E_ApplyGridConfiguration({InternalName})'", true)]
    [MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Procedure, MethodVisibilityType_Enum.VisibleInHTML, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Procedure, MethodVisibilityType_Enum.VisibleInOpenAPI, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.VisibleInHTML, "{InternalName}.OnLineActivate", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.Procedure, MethodVisibilityType_Enum.VisibleInHTML, "'E_HideShowColumns({InternalName})'", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.VisibleInHTML, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
    [MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.VisibleInHTML, "'Export_{InternalName}'", true)]
    [MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.VisibleInHTML, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.VisibleInHTML, "'E_SelectColumns({InternalName})'", true)]
    [MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.VisibleInHTML, "'ImportFromCsv_{InternalName}'", true)]
    [ControlDef("ImportFromCsvCtl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.DuringUpdate, "ImportFromCsvControl_{InternalName}", false)]
    [MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.VisibleInHTMLAndOpenAPI, "'ToggleContentView_{InternalName}'", true)]

    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.VisibleInOpenAPI, "ExcelErr_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.VisibleInOpenAPI, "ExcelFileName_{InternalName}", true)]
    [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.VisibleInOpenAPI, "FreezeColumnTitles_{InternalName}", true)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.VisibleInOpenAPI, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("GridMetadata", VariableVisibilityType_Enum.VisibleInOpenAPI, "GridMetadata_{InternalName}", true)]
    [VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.VisibleInOpenAPI, "GridMetadataColumn_{InternalName}", true)]
    [VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.VisibleInOpenAPI, "GridMetadataActionGroup_{InternalName}", true)]
    [VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.VisibleInOpenAPI, "GridMetadataColumnGroup_{InternalName}", true)]
    [VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.VisibleInOpenAPI, "SelectedColumnOrder_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.VisibleInOpenAPI, "GridOrder_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.VisibleInOpenAPI, "GridOrders_{InternalName}", true)]

    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons),
    InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = nameof(InternalName),
    ManagesChildrenSet = true)]

    public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
    {
        // Shows the Description as the caption when one is set, and otherwise uses the base
        // caption. For example, an empty Description gives base.InternalCaption, while a
        // Description of "Orders" gives "Orders".
        public override string InternalCaption
        {
            get { return string.IsNullOrEmpty(base.Description) ? base.InternalCaption : base.Description; }
        }

        // Whether the designer shows this property is resolved from the Scroll property. The value
        // is stored under the key "Theme" and cast back to ClassType when read, so that key must
        // stay the same in both accessors.
        [BaseClassTypeAttribute(BaseClassTypesEnum.WorkWith)]
        [DefaultValue("Grid_WorkWith")]
        [Category("Appearance")]
        [NodePropertyDefinition(),
        Description("Class")]
        [BaseDesignerNodeVisibleResolver(nameof(Scroll))]
        public override ClassType Theme
        {
            get { return (ClassType)base.GetPropertyValue("Theme"); }
            set { base.SetPropertyValue("Theme", value); }
        }

        // Holds a reference to a user control. It has a visibility resolver with an empty
        // argument, unlike the properties keyed to Scroll or Export.
        [NodePropertyDefinition(), BaseDesignerNodeVisibleResolver("")]
        public Jalnora.Genexus.Common.CustomTypes.UserControlReference CustomRender
        {
            get { return base.GetPropertyValue<Jalnora.Genexus.Common.CustomTypes.UserControlReference>("CustomRender"); }
            set { base.SetPropertyValue("CustomRender", value); }
        }

        #region API
        // This defaults to false. It also controls whether GenerateOnLineActivateEvent is shown,
        // because that property's visibility resolver names it.
        [NodePropertyDefinition()]
        [Category("Behavior")]
        [DefaultValue(false)]
        public bool AllowSelection
        {
            get { return base.GetPropertyValue<bool>("AllowSelection"); }
            set { base.SetPropertyValue("AllowSelection", value); }
        }

        // This defaults to true but is only shown when AllowSelection is on. Its value is stored
        // and read whether or not selection is enabled.
        [Category("Behavior")]
        [DefaultValue(true)]
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver(nameof(AllowSelection))]
        public bool GenerateOnLineActivateEvent
        {
            get { return base.GetPropertyValue<bool>("GenerateOnLineActivateEvent"); }
            set { base.SetPropertyValue("GenerateOnLineActivateEvent", value); }
        }
        #endregion

        // This flag is the visibility key for GeneratedExportObjectName, ExportCondition and
        // ExportLayout, so turning it off hides all three in the designer. It defaults to false.
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("")]
        [DescriptionHelper(typeof(Messages), nameof(Messages.ExportCaptionHelper))]
        [Category("Export to spreadsheet")]
        [Description("Export to spreadsheet enabled")]
        [DefaultValue(false)]
        public bool Export
        {
            get { return base.GetPropertyValue<bool>("Export"); }
            set { base.SetPropertyValue("Export", value); }
        }

        // The default-value resolver is given "OnParentChange". The value is read and written as a
        // plain string under the same key name as the property.
        [Category("Export to spreadsheet")]
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver(nameof(Export))]
        public string GeneratedExportObjectName
        {
            get { return base.GetPropertyValue<string>("GeneratedExportObjectName"); }
            set { base.SetPropertyValue("GeneratedExportObjectName", value); }
        }

        // The condition is kept as a plain string here, while the CSV export condition below uses
        // the Code type.
        [Category("Export to spreadsheet")]
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver(nameof(Export))]
        public string ExportCondition
        {
            get { return base.GetPropertyValue<string>("ExportCondition"); }
            set { base.SetPropertyValue("ExportCondition", value); }
        }

        // The settings attribute names Procedure as the object type for this reference. The
        // default-value resolver and the visibility key are the same as those of
        // GeneratedExportObjectName.
        [Category("Export to spreadsheet")]
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver(nameof(Export))]
        [KBObjectReferenceSettings(typeof(Procedure))]
        public KBObjectReference ExportLayout
        {
            get { return base.GetPropertyValue<KBObjectReference>("ExportLayout"); }
            set { base.SetPropertyValue("ExportLayout", value); }
        }

        // The CSV export properties keep no value in this class. Each accessor gets the matching
        // definition object through ExportToCsvProperty.GetProperty<T>() and passes this node to
        // GetValue or SetValue. The same attribute Definition type is named on the property, so
        // the attribute and the accessor must be changed together.
        [NodePropertyDefinition(Definition = typeof(ExportToCsvProperty))]
        public bool ExportToCsv
        {
            get { return ExportToCsvProperty.GetProperty<ExportToCsvProperty>().GetValue(this); }
            set { ExportToCsvProperty.GetProperty<ExportToCsvProperty>().SetValue(this, value); }
        }

        [NodePropertyDefinition(Definition = typeof(ExportToCsvGeneratedObjectNameProperty))]
        public string ExportToCsvGeneratedObjectName
        {
            get { return ExportToCsvProperty.GetProperty<ExportToCsvGeneratedObjectNameProperty>().GetValue(this); }
            set { ExportToCsvProperty.GetProperty<ExportToCsvGeneratedObjectNameProperty>().SetValue(this, value); }
        }

        [NodePropertyDefinition(Definition = typeof(ExportToCsvConditionProperty))]
        public Code ExportToCsvCondition
        {
            get { return ExportToCsvProperty.GetProperty<ExportToCsvConditionProperty>().GetValue(this); }
            set { ExportToCsvProperty.GetProperty<ExportToCsvConditionProperty>().SetValue(this, value); }
        }

        [NodePropertyDefinition(Definition = typeof(ExportToCsvLayoutObjectProperty))]
        public KBObjectReference ExportToCsvLayoutObject
        {
            get { return ExportToCsvProperty.GetProperty<ExportToCsvLayoutObjectProperty>().GetValue(this); }
            set { ExportToCsvProperty.GetProperty<ExportToCsvLayoutObjectProperty>().SetValue(this, value); }
        }

        // Reads and writes through ImportFromCsvProperty, as the other import settings do. Unlike
        // its siblings, it carries no NodePropertyDefinition attribute.
        public bool ImportFromCsvEnabled
        {
            get { return ImportFromCsvProperty.GetProperty<ImportFromCsvProperty>().GetValue(this); }
            set { ImportFromCsvProperty.GetProperty<ImportFromCsvProperty>().SetValue(this, value); }
        }

        [NodePropertyDefinition(Definition = typeof(ImportFromCsvGeneratedObjectNameProperty))]
        public string ImportFromCsvGeneratedObjectName
        {
            get { return ImportFromCsvProperty.GetProperty<ImportFromCsvGeneratedObjectNameProperty>().GetValue(this); }
            set { ImportFromCsvProperty.GetProperty<ImportFromCsvGeneratedObjectNameProperty>().SetValue(this, value); }
        }

        [NodePropertyDefinition(Definition = typeof(ImportFromCsvPreviewGeneratedObjectNameProperty))]
        public string ImportFromCsvPreviewGeneratedObjectName
        {
            get { return ImportFromCsvProperty.GetProperty<ImportFromCsvPreviewGeneratedObjectNameProperty>().GetValue(this); }
            set { ImportFromCsvProperty.GetProperty<ImportFromCsvPreviewGeneratedObjectNameProperty>().SetValue(this, value); }
        }

        [NodePropertyDefinition(Definition = typeof(ImportFromCsvPreviewPanelGeneratedObjectNameProperty))]
        public string ImportFromCsvPreviewPanelGeneratedObjectName
        {
            get { return ImportFromCsvProperty.GetProperty<ImportFromCsvPreviewPanelGeneratedObjectNameProperty>().GetValue(this); }
            set { ImportFromCsvProperty.GetProperty<ImportFromCsvPreviewPanelGeneratedObjectNameProperty>().SetValue(this, value); }
        }

        // The chosen policy comes from ImportErrorManagementPolicyOptions and is stored through
        // its own definition object, separate from the object-name properties above.
        [NodePropertyDefinition(Definition = typeof(ImportErrorManagementPolicyProperty))]
        public ImportErrorManagementPolicyOptions ImportErrorManagementPolicy
        {
            get { return ImportFromCsvProperty.GetProperty<ImportErrorManagementPolicyProperty>().GetValue(this); }
            set { ImportFromCsvProperty.GetProperty<ImportErrorManagementPolicyProperty>().SetValue(this, value); }
        }

        [NodePropertyDefinition(Definition = typeof(ImportFromCsvLayoutObjectProperty))]
        public KBObjectReference ImportFromCsvLayoutObject
        {
            get { return ImportFromCsvProperty.GetProperty<ImportFromCsvLayoutObjectProperty>().GetValue(this); }
            set { ImportFromCsvProperty.GetProperty<ImportFromCsvLayoutObjectProperty>().SetValue(this, value); }
        }

        // Adds errors to output and returns whether the node passed every check. The checks run in
        // a fixed order, and a failed check stops the later ones, except for the aggregation error
        // noted below.
        protected override bool InternalValidateData(OutputMessages output)
        {
            // Base validation runs first, and its result gates every later check in this method.
            bool valid = base.InternalValidateData(output);

            if (valid)
            {
                // Grid settings are required unless IsGridSettingsOptional says otherwise. When
                // they are optional, they are needed again only if column titles are always
                // frozen.
                bool gridSettingsRequired = true;
                if (IsGridSettingsOptional())
                {
                    // Infinite scrolling together with aggregations adds an error here, but valid
                    // is left unchanged and validation goes on. The method can therefore return
                    // true while output holds this error.
                    if (GetPagingMode() == PagingMode.InfiniteScrolling && GridContainsAggregations())
                    {
                        output.Add(new OutputError(Messages.EditableGridAgregations, MessageLevel.Error, new FormDesignerPosition(this)));
                    }
                    // Worked example with optional settings. FreezeColumnTitles Always makes the
                    // value true, so GenerateGridSettings must be on. Any other freeze value makes
                    // it false, and the check below is skipped even when GenerateGridSettings is
                    // off.
                    gridSettingsRequired = GetFreezeColumnTitles() == FreezeColumnTitlesEnum.Always;
                }
                if (gridSettingsRequired && !GenerateGridSettings)
                {
                    // A required but missing grid setting ends validation at once. The layout and
                    // CSV-import checks are not run, so their errors will not appear alongside
                    // this one.
                    output.Add(new OutputError(Messages.InfiniteScrollingGridSettingsError, MessageLevel.Error, new FormDesignerPosition(this)));
                    return false;
                }
            }

            // The responsive-layout check only applies when some ancestor is a
            // BusinessAnalysisViewNode. Its result replaces valid, which was true at this point.
            if (valid && this.FindParentByType(typeof(BusinessAnalysisViewNode)) != null)
            {
                valid = GetLayoutObject().CanGenerateResponsiveLayout(output);
            }

            // The && keeps the import check from running once valid is false. The first argument
            // joins the layout object's descriptor and the node's Name. When
            // ResponsiveLayoutObject is null, ?. gives null and string concatenation treats it as
            // empty, so only Name is passed. The boolean is true only when the parent form's
            // generator is Web.
            valid = valid && ImportFromCsvProperty.GetProperty<ImportFromCsvProperty>().InternalValidateData(this.ResponsiveLayoutObject?.GetObjectDescriptor() + this.Name, this, ((GetForm().Parent as WebFormNode).Generator == ObjectType.Web), output, new FormDesignerPosition(this));

            return valid;
        }
    }
}
