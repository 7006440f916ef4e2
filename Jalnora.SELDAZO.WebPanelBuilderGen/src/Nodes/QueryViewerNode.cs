/*
 * Represents a query viewer control in a web panel designer and turns its settings into generated
 * output. Settings are properties on the node: plain ones are stored by name through the base
 * node, and the rest go through shared property-definition instances against Attributes.
 * GetWebForm writes the control as one self-closing markup element. GetAbstractWebForm sends a
 * dictionary of typed values to WebLayoutHelper.UserControl. GetVariables yields the companion
 * variables the control binds to, and IsVisibleProperty hides chart, map and size settings based
 * on OutputType, Region and AutoResize.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common.Types;
using Artech.Architecture.Common.Objects;
using Artech.GXplorer.Common.Objects;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // NodeDefinition and ControlDef tie the node to one user control whose name template is
    // "{InternalName}". Each VariableDef names a companion variable by joining the internal-name
    // template, an underscore and one VariablesInternalId value, so the axes template reads
    // {InternalName}_Axes. The final boolean argument is false on all eleven of these
    // declarations.
    [NodeDefinition("QueryViewer", false, "QueryViewer", InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName:Object")]
	[ControlDef(ControlsId.QueryViewer, ControlType_Enum.UserControl, ControlVisibilityType_Enum.VisibleByDefault, "{InternalName}", false, new string[] { "QueryViewer_{InternalName}" })]
	[VariableDef(VariablesInternalId.DragAndDropData, VariableVisibilityType_Enum.Genexus, "{InternalName}_" + VariablesInternalId.DragAndDropData, false)]
	[VariableDef(VariablesInternalId.ItemExpandData, VariableVisibilityType_Enum.Genexus, "{InternalName}_" + VariablesInternalId.ItemExpandData, false)]
	[VariableDef(VariablesInternalId.ItemCollapseData, VariableVisibilityType_Enum.Genexus, "{InternalName}_" + VariablesInternalId.ItemCollapseData, false)]
	[VariableDef(VariablesInternalId.FilterChangedData, VariableVisibilityType_Enum.Genexus, "{InternalName}_" + VariablesInternalId.FilterChangedData, false)]
	[VariableDef(VariablesInternalId.ItemClickData, VariableVisibilityType_Enum.Genexus, "{InternalName}_" + VariablesInternalId.ItemClickData, false)]
	[VariableDef(VariablesInternalId.ItemDoubleClickData, VariableVisibilityType_Enum.Genexus, "{InternalName}_" + VariablesInternalId.ItemDoubleClickData, false)]
	[VariableDef(VariablesInternalId.Axes, VariableVisibilityType_Enum.Genexus, "{InternalName}_" + VariablesInternalId.Axes, false)]
	[VariableDef(VariablesInternalId.Parameters, VariableVisibilityType_Enum.Genexus, "{InternalName}_" + VariablesInternalId.Parameters, false)]
	[VariableDef(VariablesInternalId.Axis, VariableVisibilityType_Enum.Genexus, "{InternalName}_" + VariablesInternalId.Axis, false)]
    [VariableDef(VariablesInternalId.Parameter, VariableVisibilityType_Enum.Genexus, "{InternalName}_" + VariablesInternalId.Parameter, false)]
    public class QueryViewerNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, INodeIsVisibleProperty
    {
        // This id appears in the ControlDef attribute and in the GetControlNameFromId call of both
        // generators. All three places must use the same value, or the markup and abstract outputs
        // name a different control from the one declared.
        internal static class ControlsId
        {
            public const string QueryViewer = "QueryViewer";
        }

        // Each constant's value is the same as its own name. The values are joined into the
        // VariableDef name templates above. Axis and Parameter also equal the literal second
        // arguments passed to FormVariable for the two element variables in GetVariables.
        internal static class VariablesInternalId
        {
            public const string DragAndDropData = "DragAndDropData";
            public const string ItemExpandData = "ItemExpandData";
            public const string ItemCollapseData = "ItemCollapseData";
            public const string FilterChangedData = "FilterChangedData";
            public const string ItemClickData = "ItemClickData";
            public const string ItemDoubleClickData = "ItemDoubleClickData";
            public const string Axes = "Axes";
            public const string Parameters = "Parameters";
            public const string Axis = "Axis";
            public const string Parameter = "Parameter";
        }

        // These are the keys for the plain properties. They are also reused as dictionary keys in
        // GetQueryPropertiesAbstract and as case labels in IsVisibleProperty, which is why they
        // must be constants. Two values differ from their field names: ShowDataLabelsPropertyName
        // holds "ShowDataLabelsIn" and ExportToPdfPropertyName holds "ExportToPDF". Changing
        // either value renames the stored key and the abstract output key together.
        private const string ObjectPropertyName = "Object";
        private const string AllowChangeAxesOrderPropertyName = "AllowChangeAxesOrder";
        private const string DisableColumnSortPropertyName = "DisableColumnSort";
        private const string RememberLayoutPropertyName = "RememberLayout";
        private const string ExportToXMLPropertyName = "ExportToXML";
        private const string ExportToHTMLPropertyName = "ExportToHTML";
        private const string ExportToXLSPropertyName = "ExportToXLS";
        private const string ExportToXLSXPropertyName = "ExportToXLSX";
        private const string ExportToPdfPropertyName = "ExportToPDF";
        private const string TitlePropertyName = "Title";
        private const string ShowValuesPropertyName = "ShowValues";
        private const string ChartTypePropertyName = "ChartType";
        private const string PlotSeriesPropertyName = "PlotSeries";
        private const string XAxisLabelsPropertyName = "XAxisLabels";
        private const string XAxisIntersectionAtZeroPropertyName = "XAxisIntersectionAtZero";
        private const string XAxisTitlePropertyName = "XAxisTitle";
        private const string YAxisTitlePropertyName = "YAxisTitle";
        private const string PagingPropertyName = "Paging";
        private const string PageSizePropertyName = "PageSize";
        private const string ShowDataLabelsPropertyName = "ShowDataLabelsIn";
        private const string TotalForRowsPropertyName = "TotalForRows";
        private const string TotalForColumnsPropertyName = "TotalForColumns";
        private const string RegionPropertyName = "Region";
        private const string CountryPropertyName = "Country";
        private const string ContinentPropertyName = "Continent";

        // The class declares no instance fields, so every setting below is held through the base
        // node. The constructor only passes the parent and the form designer part on.
        public QueryViewerNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
            : base(parent, formDesignerPart)
        {
        }

        // When an internal name is set, the caption joins it to the bound object's qualified name
        // with " - ". For example, an internal name Q1 and a qualified name Sales give "Q1 -
        // Sales".
        public override string InternalCaption
        {
            get
            {
                if (!String.IsNullOrEmpty(InternalName))
                {
                    // The null-conditional call yields null when no object is bound, and an empty
                    // qualified name is treated the same way. In both cases the caption falls back
                    // to the internal name alone.
                    string objectDescription = Object?.GetFullQualifiedName(Model);
                    if (!String.IsNullOrEmpty(objectDescription))
                        return String.Format("{0} - {1}", InternalName, objectDescription);
                    return InternalName;
                }
                // The base caption is used only when the internal name is null or empty.
                return base.InternalCaption;
            }
        }

        // This is the data source. Its reference settings list QueryObject and DataProvider as the
        // object types. Both generators treat a null value as "no object bound" and then write no
        // Object or ObjectName.
        [Category("Data Bindings")]
        [DefaultValue("")]
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(QueryObject), typeof(Artech.Genexus.Common.Objects.DataProvider))]
        public KBObjectReference Object
        {
            get { return GetPropertyValue<KBObjectReference>(ObjectPropertyName); }
            set { SetPropertyValue(ObjectPropertyName, value); }
        }

        [Category("Data Bindings")]
        [Description("Allow Elements Order Change")]
        [DefaultValue("false")]
        [NodePropertyDefinition]
        public bool AllowChangeAxesOrder
        {
            get { return GetPropertyValue<bool>(AllowChangeAxesOrderPropertyName); }
            set { SetPropertyValue(AllowChangeAxesOrderPropertyName, value); }
        }

        // Like every property whose NodePropertyDefinition names a Definition type, this one reads
        // and writes through that definition's shared Instance against Attributes, not through
        // GetPropertyValue. The abstract dictionary uses the definition's Instance.Name as the
        // key.
        [NodePropertyDefinition(Definition = typeof(Common.PropertyDefinitions.QueryViewerProperties.ClassProperty))]
        public GenericThemeClassReference Class
        {
            get { return Common.PropertyDefinitions.QueryViewerProperties.ClassProperty.Instance.GetValue(Attributes); }
            set { Common.PropertyDefinitions.QueryViewerProperties.ClassProperty.Instance.SetValue(Attributes, value); }
        }

        // AutoResize is written under the literal key "AutoResize" in both outputs. In
        // IsVisibleProperty, when it is false, both Width and Height stay visible whatever the
        // resize type.
        [Category("Appearance")]
        [DefaultValue("false")]
        [NodePropertyDefinition]
        public bool AutoResize
        {
            get { return GetPropertyValue<bool>("AutoResize"); }
            set { SetPropertyValue("AutoResize", value); }
        }

        // This getter reads the resize type from the node's own Attributes. IsVisibleProperty
        // instead reads it from the property bag it is handed when it decides on Width and Height.
        [NodePropertyDefinition(Definition = typeof(QueryViewerAutoResizeTypeProperty))]
        public QueryViewerAutoResizeType AutoResizeType
        {
            get { return QueryViewerAutoResizeTypeProperty.Instance.GetValue(Attributes); }
            set { QueryViewerAutoResizeTypeProperty.Instance.SetValue(Attributes, value); }
        }

        // The resolver names the two values IsVisibleProperty checks for Width. Width is shown
        // when auto-resize is off, or when it is on with resize type Vertical. The default "100%"
        // is written exactly as stored in both outputs.
        [Category("Appearance")]
        [BaseDesignerNodeVisibleResolver("AutoResize:AutoResizeType")]
        [DefaultValue("100%")]
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        public string Width
        {
            get { return GetPropertyValue<string>("Width"); }
            set { SetPropertyValue("Width", value); }
        }

        // Height mirrors Width with the other direction. With auto-resize on, type Vertical leaves
        // Width visible and Height hidden, and Horizontal does the reverse. Both outputs still
        // write Height and Width whether or not they are visible.
        [Category("Appearance")]
        [BaseDesignerNodeVisibleResolver("AutoResize:AutoResizeType")]
        [DefaultValue("100%")]
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        public string Height
        {
            get { return GetPropertyValue<string>("Height"); }
            set { SetPropertyValue("Height", value); }
        }

        // The abstract output drops the group when it is null, empty or whitespace. The markup
        // always writes the attribute, and it is empty when unset because Escape of null gives
        // null, which AppendFormat writes as nothing.
        [NodePropertyDefinition(Definition = typeof(Common.PropertyDefinitions.QueryViewerProperties.AutoRefreshGroupProperty))]
        public string AutoRefreshGroup
        {
            get { return Common.PropertyDefinitions.QueryViewerProperties.AutoRefreshGroupProperty.Instance.GetValue(Attributes); }
            set { Common.PropertyDefinitions.QueryViewerProperties.AutoRefreshGroupProperty.Instance.SetValue(Attributes, value); }
        }

        // This is written as the literal True or False in the markup and as a bool in the abstract
        // dictionary, like the other plain flags below.
        [Category("Behavior")]
        [DefaultValue("false")]
        [NodePropertyDefinition]
        public bool DisableColumnSort
        {
            get { return GetPropertyValue<bool>(DisableColumnSortPropertyName); }
            set { SetPropertyValue(DisableColumnSortPropertyName, value); }
        }

        [NodePropertyDefinition(Definition = typeof(Common.PropertyDefinitions.QueryViewerProperties.AllowSelectionProperty))]
        public bool AllowSelection
        {
            get { return Common.PropertyDefinitions.QueryViewerProperties.AllowSelectionProperty.Instance.GetValue(Attributes); }
            set { Common.PropertyDefinitions.QueryViewerProperties.AllowSelectionProperty.Instance.SetValue(Attributes, value); }
        }

        // RememberLayout defaults to true, unlike AllowChangeAxesOrder and DisableColumnSort. Both
        // outputs always carry it.
        [Category("Behavior")]
        [DefaultValue(true)]
        [NodePropertyDefinition]
        public bool RememberLayout
        {
            get { return GetPropertyValue<bool>(RememberLayoutPropertyName); }
            set { SetPropertyValue(RememberLayoutPropertyName, value); }
        }

        // The five export flags have mixed defaults: XML and XLS are off, while HTML, XLSX and PDF
        // are on. Each flag is always present in both outputs, never omitted.
        [Category("Behavior\\Export")]
        [DefaultValue(false)]
        [NodePropertyDefinition]
        public bool ExportToXML
        {
            get { return GetPropertyValue<bool>(ExportToXMLPropertyName); }
            set { SetPropertyValue(ExportToXMLPropertyName, value); }
        }

        [Category("Behavior\\Export")]
        [DefaultValue(true)]
        [NodePropertyDefinition]
        public bool ExportToHTML
        {
            get { return GetPropertyValue<bool>(ExportToHTMLPropertyName); }
            set { SetPropertyValue(ExportToHTMLPropertyName, value); }
        }

        [Category("Behavior\\Export")]
        [DefaultValue(false)]
        [NodePropertyDefinition]
        public bool ExportToXLS
        {
            get { return GetPropertyValue<bool>(ExportToXLSPropertyName); }
            set { SetPropertyValue(ExportToXLSPropertyName, value); }
        }

        [Category("Behavior\\Export")]
        [DefaultValue(true)]
        [NodePropertyDefinition]
        public bool ExportToXLSX
        {
            get { return GetPropertyValue<bool>(ExportToXLSXPropertyName); }
            set { SetPropertyValue(ExportToXLSXPropertyName, value); }
        }

        [Category("Behavior\\Export")]
        [DefaultValue(true)]
        [NodePropertyDefinition]
        public bool ExportToPDF
        {
            get { return GetPropertyValue<bool>(ExportToPdfPropertyName); }
            set { SetPropertyValue(ExportToPdfPropertyName, value); }
        }

        // OutputType controls which chart and map settings IsVisibleProperty shows and whether the
        // map keys join the abstract dictionary. The markup writes its enum member name last, as
        // the Type attribute.
        [NodePropertyDefinition(Definition = typeof(Common.PropertyDefinitions.QueryViewerProperties.OutputTypeProperty))]
        public QueryObjectPropertiesObject.OutputType_Enum OutputType
        {
            get { return Common.PropertyDefinitions.QueryViewerProperties.OutputTypeProperty.Instance.GetValue(Attributes); }
            set { Common.PropertyDefinitions.QueryViewerProperties.OutputTypeProperty.Instance.SetValue(Attributes, value); }
        }

        // Only the abstract dictionary carries Title, and only when it is not null, empty or
        // whitespace. The markup element has no Title attribute.
        [Category("Output")]
        [NodePropertyDefinition]
        public string Title
        {
            get { return GetPropertyValue<string>(TitlePropertyName); }
            set { SetPropertyValue(TitlePropertyName, value); }
        }

        [Category("Output")]
        [DefaultValue(false)]
        [NodePropertyDefinition]
        public bool ShowValues
        {
            get { return GetPropertyValue<bool>(ShowValuesPropertyName); }
            set { SetPropertyValue(ShowValuesPropertyName, value); }
        }

        // ShowDataAs and the other definition-backed display settings appear only in the abstract
        // dictionary. GetUserControlProperties never writes ShowDataAs, Orientation, the trend,
        // sparkline or max-and-min settings, MapType, Class or AllowSelection.
        [NodePropertyDefinition(Definition = typeof(Common.PropertyDefinitions.QueryViewerProperties.ShowDataAsProperty))]
        public QueryObjectPropertiesObject.ShowDataAs_Enum ShowDataAs
        {
            get { return Common.PropertyDefinitions.QueryViewerProperties.ShowDataAsProperty.Instance.GetValue(Attributes); }
            set { Common.PropertyDefinitions.QueryViewerProperties.ShowDataAsProperty.Instance.SetValue(Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(Common.PropertyDefinitions.QueryViewerProperties.OrientationProperty))]
        public QueryObjectPropertiesObject.Orientation_Enum Orientation
        {
            get { return Common.PropertyDefinitions.QueryViewerProperties.OrientationProperty.Instance.GetValue(Attributes); }
            set { Common.PropertyDefinitions.QueryViewerProperties.OrientationProperty.Instance.SetValue(Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(Common.PropertyDefinitions.QueryViewerProperties.IncludeTrendProperty))]
        public bool IncludeTrend
        {
            get { return Common.PropertyDefinitions.QueryViewerProperties.IncludeTrendProperty.Instance.GetValue(Attributes); }
            set { Common.PropertyDefinitions.QueryViewerProperties.IncludeTrendProperty.Instance.SetValue(Attributes, value); }
        }

        // TrendPeriod is added to the abstract dictionary unconditionally, even when IncludeTrend
        // is false.
        [NodePropertyDefinition(Definition = typeof(Common.PropertyDefinitions.QueryViewerProperties.TrendPeriodProperty))]
        public QueryObjectPropertiesObject.TrendPeriod_Enum TrendPeriod
        {
            get { return Common.PropertyDefinitions.QueryViewerProperties.TrendPeriodProperty.Instance.GetValue(Attributes); }
            set { Common.PropertyDefinitions.QueryViewerProperties.TrendPeriodProperty.Instance.SetValue(Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(Common.PropertyDefinitions.QueryViewerProperties.IncludeSparklineProperty))]
        public bool IncludeSparkline
        {
            get { return Common.PropertyDefinitions.QueryViewerProperties.IncludeSparklineProperty.Instance.GetValue(Attributes); }
            set { Common.PropertyDefinitions.QueryViewerProperties.IncludeSparklineProperty.Instance.SetValue(Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(Common.PropertyDefinitions.QueryViewerProperties.IncludeMaxAndMinProperty))]
        public bool IncludeMaxAndMin
        {
            get { return Common.PropertyDefinitions.QueryViewerProperties.IncludeMaxAndMinProperty.Instance.GetValue(Attributes); }
            set { Common.PropertyDefinitions.QueryViewerProperties.IncludeMaxAndMinProperty.Instance.SetValue(Attributes, value); }
        }

        // ChartType is visible only for output types other than Pivot, Table and Map. In the
        // markup the switch maps the value to a display name, while the abstract dictionary
        // receives the enum value itself.
        [Category("Output\\Chart options")]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Type")]
        [DefaultValue(QueryObjectPropertiesObject.ChartType_Enum.Line)]
        [NodePropertyDefinition]
        public QueryObjectPropertiesObject.ChartType_Enum ChartType
        {
            get { return GetPropertyValue<QueryObjectPropertiesObject.ChartType_Enum>(ChartTypePropertyName); }
            set { SetPropertyValue(ChartTypePropertyName, value); }
        }

        // IsVisibleProperty has no case for PlotSeries, so it reaches the default branch and stays
        // visible. Only the abstract dictionary carries it.
        [Category("Output\\Chart options")]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Type")]
        [DefaultValue(QueryObjectPropertiesObject.PlotSeries_Enum.Rows)]
        [NodePropertyDefinition]
        public QueryObjectPropertiesObject.PlotSeries_Enum PlotSeries
        {
            get { return GetPropertyValue<QueryObjectPropertiesObject.PlotSeries_Enum>(PlotSeriesPropertyName); }
            set { SetPropertyValue(PlotSeriesPropertyName, value); }
        }

        // XAxisLabels has no DefaultValue attribute. The markup writes its member name through
        // ToString, and the abstract dictionary receives the enum value.
        [Category("Output\\Chart options")]
        [NodePropertyDefinition]
        public QueryObjectPropertiesObject.XAxisLabels_Enum XAxisLabels
        {
            get { return GetPropertyValue<QueryObjectPropertiesObject.XAxisLabels_Enum>(XAxisLabelsPropertyName); }
            set { SetPropertyValue(XAxisLabelsPropertyName, value); }
        }

        // Only the abstract dictionary carries this flag; the markup has no attribute for it.
        [Category("Output\\Chart options")]
        [DefaultValue(false)]
        [NodePropertyDefinition]
        public bool XAxisIntersectionAtZero
        {
            get { return GetPropertyValue<bool>(XAxisIntersectionAtZeroPropertyName); }
            set { SetPropertyValue(XAxisIntersectionAtZeroPropertyName, value); }
        }

        // The abstract dictionary keeps an axis title that is only spaces, because it checks
        // IsNullOrEmpty rather than IsNullOrWhiteSpace as it does for Title. The markup escapes
        // the value before writing it.
        [Category("Output\\Chart options")]
        [NodePropertyDefinition]
        public string XAxisTitle
        {
            get { return GetPropertyValue<string>(XAxisTitlePropertyName); }
            set { SetPropertyValue(XAxisTitlePropertyName, value); }
        }

        [Category("Output\\Chart options")]
        [NodePropertyDefinition]
        public string YAxisTitle
        {
            get { return GetPropertyValue<string>(YAxisTitlePropertyName); }
            set { SetPropertyValue(YAxisTitlePropertyName, value); }
        }

        // Paging defaults to true. Both outputs always write it, independently of PageSize.
        [Category("Output\\Pivot table and table options")]
        [DefaultValue(true)]
        [NodePropertyDefinition]
        public bool Paging
        {
            get { return GetPropertyValue<bool>(PagingPropertyName); }
            set { SetPropertyValue(PagingPropertyName, value); }
        }

        // PageSize is a string with a default of "10". Both outputs write it exactly as stored,
        // with no numeric conversion.
        [Category("Output\\Pivot table and table options")]
        [DefaultValue("10")]
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        public string PageSize
        {
            get { return GetPropertyValue<string>(PageSizePropertyName); }
            set { SetPropertyValue(PageSizePropertyName, value); }
        }

        // The storage key and output key are "ShowDataLabelsIn", which is the constant's value,
        // not its field name. In the markup only the Columns and Rows members produce an
        // attribute.
        [Category("Output\\Pivot table and table options")]
        [DefaultValue(QueryObjectPropertiesObject.ShowDataLabelsIn_Enum.Columns)]
        [NodePropertyDefinition]
        public QueryObjectPropertiesObject.ShowDataLabelsIn_Enum ShowDataLabelsIn
        {
            get { return GetPropertyValue<QueryObjectPropertiesObject.ShowDataLabelsIn_Enum>(ShowDataLabelsPropertyName); }
            set { SetPropertyValue(ShowDataLabelsPropertyName, value); }
        }

        [Category("Output\\Pivot table and table options")]
        [DefaultValue(QueryObjectPropertiesObject.TotalForRows_Enum.Values)]
        [NodePropertyDefinition]
        public QueryObjectPropertiesObject.TotalForRows_Enum TotalForRows
        {
            get { return GetPropertyValue<QueryObjectPropertiesObject.TotalForRows_Enum>(TotalForRowsPropertyName); }
            set { SetPropertyValue(TotalForRowsPropertyName, value); }
        }

        [Category("Output\\Pivot table and table options")]
        [DefaultValue(QueryObjectPropertiesObject.TotalForColumns_Enum.Values)]
        [NodePropertyDefinition]
        public QueryObjectPropertiesObject.TotalForColumns_Enum TotalForColumns
        {
            get { return GetPropertyValue<QueryObjectPropertiesObject.TotalForColumns_Enum>(TotalForColumnsPropertyName); }
            set { SetPropertyValue(TotalForColumnsPropertyName, value); }
        }

        // Only the abstract dictionary carries MapType, and it adds it for every output type, not
        // only Map.
        [NodePropertyDefinition(Definition = typeof(Common.PropertyDefinitions.QueryViewerProperties.MapTypeProperty))]
        public QueryObjectPropertiesObject.MapType_Enum MapType
        {
            get { return Common.PropertyDefinitions.QueryViewerProperties.MapTypeProperty.Instance.GetValue(Attributes); }
            set { Common.PropertyDefinitions.QueryViewerProperties.MapTypeProperty.Instance.SetValue(Attributes, value); }
        }

        // Region is visible and written only when OutputType is Map. Its value also decides
        // whether Continent (for World) or Country (for Country) follows it. With the default
        // value Continent, neither follows.
        [Category("Output\\Map options")]
        [DefaultValue(QueryObjectPropertiesObject.Region_Enum.Continent)]
        [BaseDesignerNodeVisibleResolver("OutputType")]
        [NodePropertyDefinition]
        public QueryObjectPropertiesObject.Region_Enum Region
        {
            get { return GetPropertyValue<QueryObjectPropertiesObject.Region_Enum>(RegionPropertyName); }
            set { SetPropertyValue(RegionPropertyName, value); }
        }

        // Country is visible and written only when OutputType is Map and Region is Country. It is
        // converted through GetCountryCode first, so the dictionary receives a string code, not
        // the enum value.
        [Category("Output\\Map options")]
        [DefaultValue(QueryObjectPropertiesObject.Country_Enum.CountryUnitedStatesofAmerica)]
        [BaseDesignerNodeVisibleResolver("OutputType:Region")]
        [NodePropertyDefinition]
        public QueryObjectPropertiesObject.Country_Enum Country
        {
            get { return GetPropertyValue<QueryObjectPropertiesObject.Country_Enum>(CountryPropertyName); }
            set { SetPropertyValue(CountryPropertyName, value); }
        }

        // Continent is visible and written only when Region is World, not when Region is the
        // Continent member.
        [Category("Output\\Map options")]
        [DefaultValue(QueryObjectPropertiesObject.Continent_Enum.NorthAmerica)]
        [BaseDesignerNodeVisibleResolver("OutputType:Region")]
        [NodePropertyDefinition]
        public QueryObjectPropertiesObject.Continent_Enum Continent
        {
            get { return GetPropertyValue<QueryObjectPropertiesObject.Continent_Enum>(ContinentPropertyName); }
            set { SetPropertyValue(ContinentPropertyName, value); }
        }

        // This names the variable bound to the Axes attribute. GetVariables uses it as the name of
        // the axes collection variable, and both outputs prefix it with an ampersand to form the
        // binding. The seven event-data variable properties below follow the same pattern.
        [NodePropertyDefinition(Definition = typeof(AxesVariableProperty))]
        public string AxesVariable
        {
            get { return AxesVariableProperty.Instance.GetValue(Attributes); }
            set { AxesVariableProperty.Instance.SetValue(Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(ParametersVariableProperty))]
        public string ParametersVariable
        {
            get { return ParametersVariableProperty.Instance.GetValue(Attributes); }
            set { ParametersVariableProperty.Instance.SetValue(Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(ItemClickDataVariableProperty))]
        public string ItemClickVariable
        {
            get { return ItemClickDataVariableProperty.Instance.GetValue(Attributes); }
            set { ItemClickDataVariableProperty.Instance.SetValue(Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(ItemDoubleClickDataVariableProperty))]
        public string ItemDoubleClickVariable
        {
            get { return ItemDoubleClickDataVariableProperty.Instance.GetValue(Attributes); }
            set { ItemDoubleClickDataVariableProperty.Instance.SetValue(Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(DragAndDropDataVariableProperty))]
        public string DragAndDropVariable
        {
            get { return DragAndDropDataVariableProperty.Instance.GetValue(Attributes); }
            set { DragAndDropDataVariableProperty.Instance.SetValue(Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(FilterChangedDataVariableProperty))]
        public string FilterChangedVariable
        {
            get { return FilterChangedDataVariableProperty.Instance.GetValue(Attributes); }
            set { FilterChangedDataVariableProperty.Instance.SetValue(Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(ItemExpandDataVariableProperty))]
        public string ItemExpandVariable
        {
            get { return ItemExpandDataVariableProperty.Instance.GetValue(Attributes); }
            set { ItemExpandDataVariableProperty.Instance.SetValue(Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(ItemCollapseDataVariableProperty))]
        public string ItemCollapseVariable
        {
            get { return ItemCollapseDataVariableProperty.Instance.GetValue(Attributes); }
            set { ItemCollapseDataVariableProperty.Instance.SetValue(Attributes, value); }
        }

        // The trailing space after the last attribute leaves two spaces before the closing slash.
        // For example, the output ends with Type="Chart"  />. webFormPart is used only to resolve
        // the bound object.
        public string GetWebForm(WebFormPart webFormPart)
        {
            return string.Format("<gxQueryViewer {0} />",
                this.GetUserControlProperties(webFormPart));
        }

        // Each attribute ends with a trailing space so the next one can be appended directly.
        // Booleans are written as the literals True and False. Axis titles and the refresh group
        // are XML-escaped, so a quote inside one does not end the attribute early.
        private string GetUserControlProperties(WebFormPart webFormPart)
        {
            // Attributes appear in the order they are appended. Any consumer that reads the
            // element in sequence sees ControlName first and Type last.
            StringBuilder stb = new StringBuilder();

            // This uses the same GetControlNameFromId call as GetAbstractWebForm, so both outputs
            // name the control identically.
            stb.AppendFormat(@"ControlName=""{0}"" ", this.GetControlNameFromId(ControlsId.QueryViewer));
            stb.AppendFormat(@"Height=""{0}"" ", Height);
            stb.AppendFormat(@"Width=""{0}"" ", Width);
            stb.AppendFormat(@"XAxisTitle=""{0}"" ", System.Security.SecurityElement.Escape(XAxisTitle));
            stb.AppendFormat(@"YAxisTitle=""{0}"" ", System.Security.SecurityElement.Escape(YAxisTitle));
            stb.AppendFormat(@"AutoRefreshGroup=""{0}"" ", System.Security.SecurityElement.Escape(AutoRefreshGroup));
            stb.AppendFormat(@"PageSize=""{0}"" ", PageSize);
            stb.AppendFormat(@"ExportToPDF=""{0}"" ", ExportToPDF ? "True" : "False");
            stb.AppendFormat(@"RememberLayout=""{0}"" ", RememberLayout ? "True" : "False");
            stb.AppendFormat(@"DisableColumnSort=""{0}"" ", DisableColumnSort ? "True" : "False");
            stb.AppendFormat(@"ShowValues=""{0}"" ", ShowValues ? "True" : "False");
            stb.AppendFormat(@"AutoResize=""{0}"" ", AutoResize ? "True" : "False");
            stb.AppendFormat(@"Paging=""{0}"" ", Paging ? "True" : "False");
            stb.AppendFormat(@"ExportToXML=""{0}"" ", ExportToXML ? "True" : "False");
            stb.AppendFormat(@"ExportToHTML=""{0}"" ", ExportToHTML ? "True" : "False");
            stb.AppendFormat(@"ExportToXLS=""{0}"" ", ExportToXLS ? "True" : "False");
            stb.AppendFormat(@"ExportToXLSX=""{0}"" ", ExportToXLSX ? "True" : "False");

            // Object and ObjectName are left out entirely when no data source is bound, so the
            // markup carries no object reference in that case; ObjectName is also left out when
            // the bound object no longer resolves in the model.
            if (Object != null)
            {
                // The reference is resolved against the model of the web form part being
                // generated, not the designer part's model.
                KBObject queryObject = Object.GetKBObject(webFormPart.Model);
                // The Object attribute is the reference's ToString text. ObjectName, appended
                // next, is the resolved object's Name.
                stb.AppendFormat(@"Object=""{0}"" ", Object.ToString());
                if (queryObject != null)
                    stb.AppendFormat(@"ObjectName=""{0}"" ", queryObject.Name);
            }
            // In XML, "&amp;" decodes to a single ampersand. An AxesVariable of MyAxes therefore
            // reads back as Axes="&MyAxes", which is the ampersand form that refers to a variable.
            // A null variable name leaves just "&amp;". The seven bindings that follow are built
            // the same way.
            stb.AppendFormat(@"Axes=""&amp;{0}"" ", AxesVariable);
            stb.AppendFormat(@"DragAndDropData=""&amp;{0}"" ", DragAndDropVariable);
            stb.AppendFormat(@"FilterChangedData=""&amp;{0}"" ", FilterChangedVariable);
            stb.AppendFormat(@"ItemClickData=""&amp;{0}"" ", ItemClickVariable);
            stb.AppendFormat(@"ItemCollapseData=""&amp;{0}"" ", ItemCollapseVariable);
            stb.AppendFormat(@"ItemDoubleClickData=""&amp;{0}"" ", ItemDoubleClickVariable);
            stb.AppendFormat(@"ItemExpandData=""&amp;{0}"" ", ItemExpandVariable);
            stb.AppendFormat(@"Parameters=""&amp;{0}"" ", ParametersVariable);
            // AllowChangeAxesOrder follows the bindings and uses the same True/False literals as
            // the earlier flags.
            stb.AppendFormat(@"AllowChangeAxesOrder=""{0}"" ", AllowChangeAxesOrder ? "True" : "False");

            // The member name comes from ToString, so renaming an XAxisLabels_Enum member changes
            // the attribute text.
            stb.AppendFormat(@"XAxisLabels=""{0}"" ", XAxisLabels.ToString());

            // The markup uses display names rather than enum names: "Column 3D", "Stacked column",
            // "Pie3D" without a space, and "&amp;" for the ampersand in the combined charts. A
            // ChartType value not listed here writes no ChartType attribute at all, because there
            // is no default branch.
            switch (ChartType)
            {
                case QueryObjectPropertiesObject.ChartType_Enum.Column:
                    stb.Append("ChartType=\"Column\" ");
                    break;
                case QueryObjectPropertiesObject.ChartType_Enum.Column_3D:
                    stb.Append("ChartType=\"Column 3D\" ");
                    break;
                case QueryObjectPropertiesObject.ChartType_Enum.StackedColumn:
                    stb.Append("ChartType=\"Stacked column\" ");
                    break;
                case QueryObjectPropertiesObject.ChartType_Enum.StackedColumn_3D:
                    stb.Append("ChartType=\"Stacked column 3D\" ");
                    break;
                case QueryObjectPropertiesObject.ChartType_Enum.Bar:
                    stb.Append("ChartType=\"Bar\" ");
                    break;
                case QueryObjectPropertiesObject.ChartType_Enum.StackedBar:
                    stb.Append("ChartType=\"Stacked bar\" ");
                    break;
                case QueryObjectPropertiesObject.ChartType_Enum.Area:
                    stb.Append("ChartType=\"Area\" ");
                    break;
                case QueryObjectPropertiesObject.ChartType_Enum.StackedArea:
                    stb.Append("ChartType=\"Stacked area\" ");
                    break;
                // The default chart type Line takes this case and produces ChartType="Line".
                case QueryObjectPropertiesObject.ChartType_Enum.Line:
                    stb.Append("ChartType=\"Line\" ");
                    break;
                case QueryObjectPropertiesObject.ChartType_Enum.Timeline:
                    stb.Append("ChartType=\"Timeline\" ");
                    break;
                case QueryObjectPropertiesObject.ChartType_Enum.Pie:
                    stb.Append("ChartType=\"Pie\" ");
                    break;
                case QueryObjectPropertiesObject.ChartType_Enum.Pie_3D:
                    stb.Append("ChartType=\"Pie3D\" ");
                    break;
                case QueryObjectPropertiesObject.ChartType_Enum.Doughnut:
                    stb.Append("ChartType=\"Doughnut\" ");
                    break;
                case QueryObjectPropertiesObject.ChartType_Enum.Funnel:
                    stb.Append("ChartType=\"Funnel\" ");
                    break;
                case QueryObjectPropertiesObject.ChartType_Enum.ColumnAndLine:
                    stb.Append("ChartType=\"Column &amp; Line\" ");
                    break;
                case QueryObjectPropertiesObject.ChartType_Enum.Column_3DAndLine:
                    stb.Append("ChartType=\"Column 3D &amp; Line\" ");
                    break;
            }

            // Only Columns and Rows produce an attribute. Any other member hits the explicit
            // default branch and writes nothing.
            switch (ShowDataLabelsIn)
            {
                case QueryObjectPropertiesObject.ShowDataLabelsIn_Enum.Columns:
                    stb.Append("ShowDataLabelsIn=\"Columns\" ");
                    break;
                case QueryObjectPropertiesObject.ShowDataLabelsIn_Enum.Rows:
                    stb.Append("ShowDataLabelsIn=\"Rows\" ");
                    break;
                default:
                    break;
            }

            // Type is always the last attribute and holds OutputType's member name, so Map gives
            // Type="Map".
            stb.AppendFormat(@"Type=""{0}"" ", OutputType.ToString());
            return stb.ToString();
        }

        // The dictionary is built with typed values and handed to WebLayoutHelper.UserControl
        // along with the control name and the type name "QueryViewer". The helper receives
        // FormDesignerPart's model, while the object lookup inside the dictionary uses
        // webFormPart's model.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            Dictionary<string, object> userControlsProperties = GetQueryPropertiesAbstract(webFormPart);
            return WebLayoutHelper.UserControl(FormDesignerPart.Model, GetControlNameFromId(ControlsId.QueryViewer), "QueryViewer", userControlsProperties);
        }

        private Dictionary<string, object> GetQueryPropertiesAbstract(WebFormPart webFormPart)
        {
            // Dictionary.Add throws ArgumentException on a repeated key, so every key is added
            // exactly once. A definition whose Instance.Name equals a literal key used below, such
            // as "Height", would make this method throw.
            Dictionary<string, object> props = new Dictionary<string, object>();

            // Values go in as their own types (theme class reference, bools, enums), unlike the
            // markup, which turns everything into attribute text.
            props.Add(Common.PropertyDefinitions.QueryViewerProperties.ClassProperty.Instance.Name, Class);

            // A blank refresh group is omitted entirely rather than added as an empty value.
            if (!String.IsNullOrWhiteSpace(AutoRefreshGroup))
            {
                props.Add(Common.PropertyDefinitions.QueryViewerProperties.AutoRefreshGroupProperty.Instance.Name, AutoRefreshGroup);
            }

            props.Add(Common.PropertyDefinitions.QueryViewerProperties.AllowSelectionProperty.Instance.Name, AllowSelection);
            props.Add(Common.PropertyDefinitions.QueryViewerProperties.ShowDataAsProperty.Instance.Name, ShowDataAs);
            props.Add(Common.PropertyDefinitions.QueryViewerProperties.OrientationProperty.Instance.Name, Orientation);
            props.Add(Common.PropertyDefinitions.QueryViewerProperties.IncludeTrendProperty.Instance.Name, IncludeTrend);
            props.Add(Common.PropertyDefinitions.QueryViewerProperties.TrendPeriodProperty.Instance.Name, TrendPeriod);
            props.Add(Common.PropertyDefinitions.QueryViewerProperties.IncludeSparklineProperty.Instance.Name, IncludeSparkline);
            props.Add(Common.PropertyDefinitions.QueryViewerProperties.IncludeMaxAndMinProperty.Instance.Name, IncludeMaxAndMin);
            props.Add(Common.PropertyDefinitions.QueryViewerProperties.MapTypeProperty.Instance.Name, MapType);

            // Height and Width are always added, even when IsVisibleProperty hides them under
            // auto-resize.
            props.Add("Height", Height);
            props.Add("Width", Width);

            // Title is omitted when it is null, empty or only whitespace.
            if (!String.IsNullOrWhiteSpace(Title))
            {
                props.Add(TitlePropertyName, Title);
            }

            props.Add(XAxisIntersectionAtZeroPropertyName, XAxisIntersectionAtZero);

            // Here the title is a plain dictionary value and is not escaped, unlike in the markup.
            if (!String.IsNullOrEmpty(XAxisTitle))
            {
                props.Add(XAxisTitlePropertyName, XAxisTitle);
            }

            if (!String.IsNullOrEmpty(YAxisTitle))
            {
                props.Add(YAxisTitlePropertyName, YAxisTitle);
            }
            // PageSize is added as the stored string, with no check against Paging.
            props.Add(PageSizePropertyName, PageSize);
            props.Add(ExportToPdfPropertyName, ExportToPDF);
            props.Add(RememberLayoutPropertyName, RememberLayout);
            props.Add(DisableColumnSortPropertyName, DisableColumnSort);
            props.Add(ShowValuesPropertyName, ShowValues);
            // AutoResize and AutoResizeType use literal keys. AutoResizeType is read through the
            // node's own Attributes, not the property bag used by IsVisibleProperty.
            props.Add("AutoResize", AutoResize);
            props.Add("AutoResizeType", AutoResizeType);
            props.Add(PagingPropertyName, Paging);
            props.Add(ExportToXMLPropertyName, ExportToXML);
            props.Add(ExportToHTMLPropertyName, ExportToHTML);
            props.Add(ExportToXLSPropertyName, ExportToXLS);
            props.Add(ExportToXLSXPropertyName, ExportToXLSX);
            props.Add(AllowChangeAxesOrderPropertyName, AllowChangeAxesOrder);
            // As in the markup, both Object and ObjectName are present only when a data source is
            // bound, and ObjectName only when it resolves.
            if (Object != null)
            {
                // The same resolution as in the markup: Object always appears when a reference is
                // bound, and ObjectName appears only when the reference resolves in webFormPart's
                // model.
                KBObject queryObject = Object.GetKBObject(webFormPart.Model);
                props.Add(ObjectPropertyName, Object.ToString());
                if (queryObject != null)
                    props.Add("ObjectName", queryObject.Name);
            }

            // ChartType is added as the enum value without the markup's display-name switch, so
            // every member reaches the dictionary, including any the switch lacks.
            props.Add(XAxisLabelsPropertyName, XAxisLabels);
            props.Add(ChartTypePropertyName, ChartType);
            props.Add(PlotSeriesPropertyName, PlotSeries);
            props.Add(ShowDataLabelsPropertyName, ShowDataLabelsIn);

            // OutputType goes in under the definition's name, whereas the markup writes the same
            // value under the attribute name Type.
            props.Add(Common.PropertyDefinitions.QueryViewerProperties.OutputTypeProperty.Instance.Name, OutputType);

            // Map settings are added only for the Map output type, which matches what
            // IsVisibleProperty shows for Region.
            if (OutputType == QueryObjectPropertiesObject.OutputType_Enum.Map)
            {
                props.Add(RegionPropertyName, Region);

                // For example, Map with World adds Region and Continent, Map with Country adds
                // Region and a country code, and Map with the Continent region adds Region alone.
                if (Region == QueryObjectPropertiesObject.Region_Enum.World)
                    props.Add(ContinentPropertyName, Continent);
                else if (Region == QueryObjectPropertiesObject.Region_Enum.Country)
                    props.Add(CountryPropertyName, GetCountryCode(Country));
            }

            // A bare ampersand is used here because the value is a plain string in the dictionary,
            // not markup text. MyAxes becomes "&MyAxes".
            props.Add("Axes", String.Format(@"&{0}", AxesVariable));
            props.Add("DragAndDropData", String.Format(@"&{0}", DragAndDropVariable));
            props.Add("FilterChangedData", String.Format(@"&{0}", FilterChangedVariable));
            props.Add("ItemClickData", String.Format(@"&{0}", ItemClickVariable));
            props.Add("ItemCollapseData", String.Format(@"&{0}", ItemCollapseVariable));
            props.Add("ItemDoubleClickData", String.Format(@"&{0}", ItemDoubleClickVariable));
            props.Add("ItemExpandData", String.Format(@"&{0}", ItemExpandVariable));
            props.Add("Parameters", String.Format(@"&{0}", ParametersVariable));
            return props;
        }

        // The code is found by matching the enum member's name to a same-named constant on
        // Country_Values and returning that constant's text without "id_". An enum member with no
        // matching constant returns null, and the Country key is then added with a null value.
        private string GetCountryCode(QueryObjectPropertiesObject.Country_Enum countryEnum)
        {
            // The IsLiteral && !IsInitOnly test keeps only const fields, so static readonly fields
            // never match. Cast<string> throws InvalidCastException if the matching constant is
            // not a string. FirstOrDefault returns the first match or null.
            string resultFieldValue = typeof(QueryObjectPropertiesObject.Country_Values).GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public)
                .Where(x => (x.IsLiteral && !x.IsInitOnly) && (x.Name == countryEnum.ToString()))
                .Select(x => x.GetValue(null))
                .Cast<string>().FirstOrDefault();
            // Replace removes every occurrence of "id_", not only a leading one. A value of the
            // form id_ followed by a code keeps just the code.
            return resultFieldValue == null ? null : resultFieldValue.Replace("id_", "");
        }

        // This is an iterator, so nothing runs until a caller enumerates it, and each step creates
        // one variable. It yields ten variables in a fixed order. Eight take their names from the
        // binding properties, and the two element types are given no name.
        IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varPart)
        {
            // The as-cast yields null when the part does not belong to a web panel. The first
            // access to webPanelVar.Variables then throws NullReferenceException during
            // enumeration, not when the method is called.
            Artech.Genexus.Common.Objects.WebPanel webPanelVar = varPart.KBObject as Artech.Genexus.Common.Objects.WebPanel;

            Variable var = new Variable(webPanelVar.Variables) { Name = DragAndDropVariable };
            // ParseInto is given the web panel's model, a "type, module" string and the variable.
            // The type is therefore resolved in that model.
            DataType.ParseInto(webPanelVar.Model, "QueryViewerDragAndDropData, GeneXusReporting", var);
            yield return new FormVariable(var);

            // A new Variable is created for each step, so each yielded FormVariable holds its own
            // instance even though the local var is reused.
            var = new Variable(webPanelVar.Variables) { Name = ItemExpandVariable };
            DataType.ParseInto(webPanelVar.Model, "QueryViewerItemExpandData, GeneXusReporting", var);
            yield return new FormVariable(var);

            var = new Variable(webPanelVar.Variables) { Name = ItemCollapseVariable };
            DataType.ParseInto(webPanelVar.Model, "QueryViewerItemCollapseData, GeneXusReporting", var);
            yield return new FormVariable(var);

            var = new Variable(webPanelVar.Variables) { Name = FilterChangedVariable };
            DataType.ParseInto(webPanelVar.Model, "QueryViewerFilterChangedData, GeneXusReporting", var);
            yield return new FormVariable(var);

            var = new Variable(webPanelVar.Variables) { Name = ItemClickVariable };
            DataType.ParseInto(webPanelVar.Model, "QueryViewerItemClickData, GeneXusReporting", var);
            yield return new FormVariable(var);

            var = new Variable(webPanelVar.Variables) { Name = ItemDoubleClickVariable };
            DataType.ParseInto(webPanelVar.Model, "QueryViewerItemDoubleClickData, GeneXusReporting", var);
            yield return new FormVariable(var);

            // The axes variable receives the collection type, and the Axis variable after it
            // receives that collection's element type.
            var = new Variable(webPanelVar.Variables) { Name = AxesVariable };
            DataType.ParseInto(webPanelVar.Model, "QueryViewerElements, GeneXusReporting", var);
            yield return new FormVariable(var);

            // No Name is set on this variable. FormVariable gets "Axis" as its second argument
            // instead, which equals VariablesInternalId.Axis.
            var = new Variable(webPanelVar.Variables);
            DataType.ParseInto(webPanelVar.Model, "QueryViewerElements.Element, GeneXusReporting", var);
            yield return new FormVariable(var, "Axis");

            var = new Variable(webPanelVar.Variables) { Name = ParametersVariable };
            DataType.ParseInto(webPanelVar.Model, "QueryViewerParameters, GeneXusReporting", var);
            yield return new FormVariable(var);

            // Like Axis, this element variable has no Name and is passed "Parameter", which equals
            // VariablesInternalId.Parameter.
            var = new Variable(webPanelVar.Variables);
            DataType.ParseInto(webPanelVar.Model, "QueryViewerParameters.Parameter, GeneXusReporting", var);
            yield return new FormVariable(var, "Parameter");
        }

        // The case labels are the name constants and two literals, so only these six properties
        // can ever be hidden. OutputType, Region and AutoResize are read from the node itself,
        // while AutoResizeType is read from the propertyBag argument.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case ChartTypePropertyName:
                    // ChartType is hidden for Pivot, Table and Map. Every other output type,
                    // including any chart type, shows it.
                    return OutputType != QueryObjectPropertiesObject.OutputType_Enum.Pivot &&
                           OutputType != QueryObjectPropertiesObject.OutputType_Enum.Table &&
                           OutputType != QueryObjectPropertiesObject.OutputType_Enum.Map;
                case RegionPropertyName:
                    return OutputType == QueryObjectPropertiesObject.OutputType_Enum.Map;
                case CountryPropertyName:
                    // Country needs both conditions: with Map and Region World, Country is hidden
                    // and Continent is shown.
                    return OutputType == QueryObjectPropertiesObject.OutputType_Enum.Map && Region == QueryObjectPropertiesObject.Region_Enum.Country;
                case ContinentPropertyName:
                    return OutputType == QueryObjectPropertiesObject.OutputType_Enum.Map && Region == QueryObjectPropertiesObject.Region_Enum.World;
                case "Width":
                    // This is equivalent to !AutoResize || type == Vertical. With auto-resize on
                    // and type Horizontal, Width is hidden. With auto-resize off, Width is shown
                    // whatever the type.
                    return (AutoResize && QueryViewerAutoResizeTypeProperty.Instance.GetValue(propertyBag) == QueryViewerAutoResizeType.Vertical) || !AutoResize;
                case "Height":
                    // This is the mirror of Width. With auto-resize on, only the Horizontal type
                    // keeps Height visible.
                    return (AutoResize && QueryViewerAutoResizeTypeProperty.Instance.GetValue(propertyBag) == QueryViewerAutoResizeType.Horizontal) || !AutoResize;
                // Every other property is always visible, including PlotSeries despite its own
                // resolver attribute.
                default:
                    return true;
            }
        }

        // This returns a fixed help page number; nothing in the node derives or changes it.
        public override int GetHelpPageId() { return 20183; }
    }
}
