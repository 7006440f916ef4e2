/*
 * Describes a query-viewer user control as a designer node and turns its settings into a markup
 * tag, a dictionary for the abstract layout, and the typed variables its bindings need. Every
 * setting is kept in the node's attribute store, either by name through
 * GetPropertyValue/SetPropertyValue or through a property definition's shared Instance. GetWebForm
 * and GetAbstractWebForm read that same state, resolving the bound query or data provider against
 * a model, but differ in which settings they include and how they encode them. GetVariables
 * creates one variable per bound name, and IsVisibleProperty hides options that do not fit the
 * current output type, region or resize mode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common.Attributes;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions.QueryViewerProperties;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Artech.Udm.Framework;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The class attributes register the node and its control, and declare variables whose names
    /// are built from the node's internal name, such as {InternalName}_Axes. The names Axis and
    /// Parameter declared here are the same strings GetVariables passes to FormVariable for the two
    /// unnamed element variables.
    /// </summary>
    [NodeDefinition("QueryViewer", false, "QueryViewer", InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName:Object")]
    [ControlDef("QueryViewer", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Abstract, "{InternalName}", false, "QueryViewer_{InternalName}")]
    [VariableDef("Axes", VariableVisibilityType_Enum.Public, "{InternalName}_Axes", false)]
    [VariableDef("Axis", VariableVisibilityType_Enum.Public, "{InternalName}_Axis", false)]
    [VariableDef("FilterChangedData", VariableVisibilityType_Enum.Public, "{InternalName}_FilterChangedData", false)]
    [VariableDef("ItemClickData", VariableVisibilityType_Enum.Public, "{InternalName}_ItemClickData", false)]
    [VariableDef("ItemCollapseData", VariableVisibilityType_Enum.Public, "{InternalName}_ItemCollapseData", false)]
    [VariableDef("ItemDoubleClickData", VariableVisibilityType_Enum.Public, "{InternalName}_ItemDoubleClickData", false)]
    [VariableDef("ItemExpandData", VariableVisibilityType_Enum.Public, "{InternalName}_ItemExpandData", false)]
    [VariableDef("DragAndDropData", VariableVisibilityType_Enum.Public, "{InternalName}_DragAndDropData", false)]
    [VariableDef("Parameters", VariableVisibilityType_Enum.Public, "{InternalName}_Parameters", false)]
    [VariableDef("Parameter", VariableVisibilityType_Enum.Public, "{InternalName}_Parameter", false)]
    public class QueryViewerNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, INodeIsVisibleProperty
    {
        #region Properties

        // When an internal name is set, the caption is that name, followed by " - " and the bound
        // object's qualified name if one comes back non-empty. For example, an internal name QV1
        // bound to an object whose qualified name is Sales.Totals gives "QV1 - Sales.Totals". With
        // no object, or an empty qualified name, the caption is QV1 alone. With no internal name,
        // the base caption is used and Object is not consulted.
        public override string InternalCaption
        {
            get
            {
                string objectName = null;
                if (!String.IsNullOrEmpty(InternalName))
                {
                    if (Object != null)
                    {
                        objectName = Object.GetFullQualifiedName(Model);
                    }

                    if (String.IsNullOrEmpty(objectName))
                    {
                        return InternalName;
                    }
                    return InternalName + " - " + objectName;
                }

                return base.InternalCaption;
            }
        }

        // Reference to the object that feeds the control; the settings attribute limits it to a
        // query object or a data provider. It is null when unbound, and then both generators leave
        // out Object and ObjectName.
        [NodePropertyDefinition]
        [Category("Data Bindings")]
        [DefaultValue("")]
        [KBObjectReferenceSettings(typeof (Jalnora.GXplorer.Common.Objects.QueryObject), typeof (Jalnora.Genexus.Common.Objects.DataProvider))]
        public KBObjectReference Object { get { return GetPropertyValue<KBObjectReference>("Object"); } set { SetPropertyValue("Object", value); } }

        [Category("Data Bindings")]
        [DefaultValue("false")]
        [NodePropertyDefinition]
        [Description("Allow Elements Order Change")]
        public Boolean AllowChangeAxesOrder { get { return GetPropertyValue<Boolean>("AllowChangeAxesOrder"); } set { SetPropertyValue("AllowChangeAxesOrder", value); } }

        // Settings declared with a Definition type are read and written through that definition's
        // shared Instance against Attributes instead of by a literal name.
        // GetQueryPropertiesAbstract reuses the same Instance.Name as the dictionary key for these
        // settings.
        [NodePropertyDefinition(Definition = typeof(Jalnora.SELDAZO.Common.PropertyDefinitions.QueryViewerProperties.ClassProperty))]
        public GenericThemeClassReference Class { get { return Jalnora.SELDAZO.Common.PropertyDefinitions.QueryViewerProperties.ClassProperty.Instance.GetValue(Attributes); } set { Jalnora.SELDAZO.Common.PropertyDefinitions.QueryViewerProperties.ClassProperty.Instance.SetValue(Attributes, value); } }

        // When true, IsVisibleProperty hides Width or Height depending on AutoResizeType. The
        // markup carries only this flag, while the abstract form carries both the flag and
        // AutoResizeType.
        [NodePropertyDefinition]
        [Category("Appearance")]
        [DefaultValue("false")]
        public Boolean AutoResize { get { return GetPropertyValue<Boolean>("AutoResize"); } set { SetPropertyValue("AutoResize", value); } }

        // This property has no NodePropertyDefinition attribute and is reached only through its
        // definition instance. IsVisibleProperty reads it from the supplied property bag rather
        // than from this node's attributes.
        public QueryViewerAutoResizeType AutoResizeType { get { return QueryViewerAutoResizeTypeProperty.Instance.GetValue(Attributes); } set { QueryViewerAutoResizeTypeProperty.Instance.SetValue(Attributes, value); } }

        // Width and Height default to 100% and are checked by MeasureValidResolver. The
        // visible-resolver attribute lists AutoResize and AutoResizeType, which are the two inputs
        // IsVisibleProperty uses for this property.
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [Category("Appearance")]
        [DefaultValue("100%")]
        [BaseDesignerNodeVisibleResolver("AutoResize:AutoResizeType")]
        public String Width { get { return GetPropertyValue<String>("Width"); } set { SetPropertyValue("Width", value); } }

        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [Category("Appearance")]
        [DefaultValue("100%")]
        [BaseDesignerNodeVisibleResolver("AutoResize:AutoResizeType")]
        public String Height { get { return GetPropertyValue<String>("Height"); } set { SetPropertyValue("Height", value); } }

        // The markup writes this value even when it is empty. The abstract dictionary gets it only
        // when it has non-whitespace text.
        [NodePropertyDefinition(Definition = typeof(AutoRefreshGroupProperty))]
        public String AutoRefreshGroup { get { return AutoRefreshGroupProperty.Instance.GetValue(Attributes); } set { AutoRefreshGroupProperty.Instance.SetValue(Attributes, value); } }

        // AllowSelection and Class reach only the abstract form; the markup tag does not write
        // them.
        [NodePropertyDefinition(Definition = typeof(AllowSelectionProperty))]
        public Boolean AllowSelection { get { return AllowSelectionProperty.Instance.GetValue(Attributes); } set { AllowSelectionProperty.Instance.SetValue(Attributes, value); } }

        [Category("Behavior")]
        [DefaultValue("false")]
        [NodePropertyDefinition]
        public Boolean DisableColumnSort { get { return GetPropertyValue<Boolean>("DisableColumnSort"); } set { SetPropertyValue("DisableColumnSort", value); } }

        // ShowDataAs, Orientation, the trend, sparkline and max/min flags, and MapType are added
        // only to the abstract dictionary, each under its definition's Name.
        [NodePropertyDefinition(Definition = typeof(ShowDataAsProperty))]
        public QueryObjectPropertiesObject.ShowDataAs_Enum ShowDataAs { get { return ShowDataAsProperty.Instance.GetValue(Attributes); } set { ShowDataAsProperty.Instance.SetValue(Attributes, value); } }

        [NodePropertyDefinition(Definition = typeof(OrientationProperty))]
        public QueryObjectPropertiesObject.Orientation_Enum Orientation { get { return OrientationProperty.Instance.GetValue(Attributes); } set { OrientationProperty.Instance.SetValue(Attributes, value); } }

        [NodePropertyDefinition(Definition = typeof(IncludeTrendProperty))]
        public Boolean IncludeTrend { get { return IncludeTrendProperty.Instance.GetValue(Attributes); } set { IncludeTrendProperty.Instance.SetValue(Attributes, value); } }

        [NodePropertyDefinition(Definition = typeof(TrendPeriodProperty))]
        public QueryObjectPropertiesObject.TrendPeriod_Enum TrendPeriod { get { return TrendPeriodProperty.Instance.GetValue(Attributes); } set { TrendPeriodProperty.Instance.SetValue(Attributes, value); } }

        [NodePropertyDefinition(Definition = typeof(IncludeSparklineProperty))]
        public Boolean IncludeSparkline { get { return IncludeSparklineProperty.Instance.GetValue(Attributes); } set { IncludeSparklineProperty.Instance.SetValue(Attributes, value); } }

        [NodePropertyDefinition(Definition = typeof(IncludeMaxAndMinProperty))]
        public Boolean IncludeMaxAndMin { get { return IncludeMaxAndMinProperty.Instance.GetValue(Attributes); } set { IncludeMaxAndMinProperty.Instance.SetValue(Attributes, value); } }

        [NodePropertyDefinition(Definition = typeof(MapTypeProperty))]
        public QueryObjectPropertiesObject.MapType_Enum MapType { get { return MapTypeProperty.Instance.GetValue(Attributes); } set { MapTypeProperty.Instance.SetValue(Attributes, value); } }

        [NodePropertyDefinition]
        [Category("Behavior")]
        [DefaultValue(true)]
        public Boolean RememberLayout { get { return GetPropertyValue<bool>("RememberLayout"); } set { SetPropertyValue("RememberLayout", value); } }

        // Export flags differ in their defaults: XML and XLS start false, while HTML, XLSX and PDF
        // start true. Each one is written to the markup as True or False and to the abstract form
        // as a boolean.
        [NodePropertyDefinition]
        [Category("Behavior\\Export")]
        [DefaultValue(false)]
        public Boolean ExportToXML { get { return GetPropertyValue<bool>("ExportToXML"); } set { SetPropertyValue("ExportToXML", value); } }

        [NodePropertyDefinition]
        [Category("Behavior\\Export")]
        [DefaultValue(true)]
        public Boolean ExportToHTML { get { return GetPropertyValue<bool>("ExportToHTML"); } set { SetPropertyValue("ExportToHTML", value); } }

        [NodePropertyDefinition]
        [Category("Behavior\\Export")]
        [DefaultValue(false)]
        public Boolean ExportToXLS { get { return GetPropertyValue<bool>("ExportToXLS"); } set { SetPropertyValue("ExportToXLS", value); } }

        [NodePropertyDefinition]
        [Category("Behavior\\Export")]
        [DefaultValue(true)]
        public Boolean ExportToXLSX { get { return GetPropertyValue<bool>("ExportToXLSX"); } set { SetPropertyValue("ExportToXLSX", value); } }

        [NodePropertyDefinition]
        [Category("Behavior\\Export")]
        [DefaultValue(true)]
        public Boolean ExportToPDF { get { return GetPropertyValue<bool>("ExportToPDF"); } set { SetPropertyValue("ExportToPDF", value); } }

        // Decides whether ChartType, Region, Country and Continent are visible, and whether map
        // details enter the abstract form. The markup writes its enum member name under the
        // attribute Type.
        [NodePropertyDefinition(Definition = typeof(OutputTypeProperty))]
        public QueryObjectPropertiesObject.OutputType_Enum OutputType { get { return OutputTypeProperty.Instance.GetValue(Attributes); } set { OutputTypeProperty.Instance.SetValue(Attributes, value); } }

        // Only the abstract form carries the title, and only when it has non-whitespace text.
        [NodePropertyDefinition]
        [Category("Output")]
        public String Title { get { return GetPropertyValue<String>("Title"); } set { SetPropertyValue("Title", value); } }

        [NodePropertyDefinition]
        [Category("Output")]
        [DefaultValue(false)]
        public Boolean ShowValues { get { return GetPropertyValue<bool>("ShowValues"); } set { SetPropertyValue("ShowValues", value); } }

        // These properties hold the names of the variables bound to the control's data and event
        // arguments. GetVariables creates a variable under each name, and both generators refer to
        // each one as an ampersand followed by the name.
        public string AxesVariable
        {
            get { return AxesVariableProperty.Instance.GetValue(Attributes); }
            set { AxesVariableProperty.Instance.SetValue(Attributes, value); }
        }

        public string ParametersVariable
        {
            get { return ParametersVariableProperty.Instance.GetValue(Attributes); }
            set { ParametersVariableProperty.Instance.SetValue(Attributes, value); }
        }

        public string ItemClickVariable
        {
            get { return ItemClickDataVariableProperty.Instance.GetValue(Attributes); }
            set { ItemClickDataVariableProperty.Instance.SetValue(Attributes, value); }
        }

        public string ItemDoubleClickVariable
        {
            get { return ItemDoubleClickDataVariableProperty.Instance.GetValue(Attributes); }
            set { ItemDoubleClickDataVariableProperty.Instance.SetValue(Attributes, value); }
        }

        public string DragAndDropVariable
        {
            get { return DragAndDropDataVariableProperty.Instance.GetValue(Attributes); }
            set { DragAndDropDataVariableProperty.Instance.SetValue(Attributes, value); }
        }

        public string FilterChangedVariable
        {
            get { return FilterChangedDataVariableProperty.Instance.GetValue(Attributes); }
            set { FilterChangedDataVariableProperty.Instance.SetValue(Attributes, value); }
        }

        public string ItemExpandVariable
        {
            get { return ItemExpandDataVariableProperty.Instance.GetValue(Attributes); }
            set { ItemExpandDataVariableProperty.Instance.SetValue(Attributes, value); }
        }

        public string ItemCollapseVariable
        {
            get { return ItemCollapseDataVariableProperty.Instance.GetValue(Attributes); }
            set { ItemCollapseDataVariableProperty.Instance.SetValue(Attributes, value); }
        }

        // Shown only for outputs other than PivotTable, Table and Map, as decided in
        // IsVisibleProperty. The markup translates it to a display label, while the abstract form
        // passes the enum value unchanged.
        [NodePropertyDefinition]
        [Category("Output\\Chart options")]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Type")]
        [DefaultValue(QueryObjectPropertiesObject.ChartType_Enum.Line)]
        public QueryObjectPropertiesObject.ChartType_Enum ChartType { get { return GetPropertyValue<QueryObjectPropertiesObject.ChartType_Enum>("ChartType"); } set { SetPropertyValue("ChartType", value); } }

        // Only the abstract form includes PlotSeries.
        [NodePropertyDefinition]
        [Category("Output\\Chart options")]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Type")]
        [DefaultValue(QueryObjectPropertiesObject.PlotSeries_Enum.Columns)]
        public QueryObjectPropertiesObject.PlotSeries_Enum PlotSeries { get { return GetPropertyValue<QueryObjectPropertiesObject.PlotSeries_Enum>("PlotSeries"); } set { SetPropertyValue("PlotSeries", value); } }

        // Written in both forms; the markup uses the enum member's name as text.
        [NodePropertyDefinition]
        [Category("Output\\Chart options")]
        public QueryObjectPropertiesObject.XAxisLabels_Enum XAxisLabels { get { return GetPropertyValue<QueryObjectPropertiesObject.XAxisLabels_Enum>("XAxisLabels"); } set { SetPropertyValue("XAxisLabels", value); } }

        // Only the abstract form includes this flag.
        [NodePropertyDefinition]
        [Category("Output\\Chart options")]
        [DefaultValue(false)]
        public Boolean XAxisIntersectionAtZero { get { return GetPropertyValue<bool>("XAxisIntersectionAtZero"); } set { SetPropertyValue("XAxisIntersectionAtZero", value); } }

        // Axis titles are always written to the markup, even when empty. They enter the abstract
        // form only when non-empty, and there whitespace-only text still counts, unlike Title and
        // AutoRefreshGroup.
        [NodePropertyDefinition]
        [Category("Output\\Chart options")]
        public String XAxisTitle { get { return GetPropertyValue<String>("XAxisTitle"); } set { SetPropertyValue("XAxisTitle", value); } }

        [NodePropertyDefinition]
        [Category("Output\\Chart options")]
        public String YAxisTitle { get { return GetPropertyValue<String>("YAxisTitle"); } set { SetPropertyValue("YAxisTitle", value); } }

        [NodePropertyDefinition]
        [Category("Output\\Pivot table and table options")]
        [DefaultValue(true)]
        public Boolean Paging { get { return GetPropertyValue<bool>("Paging"); } set { SetPropertyValue("Paging", value); } }

        // Kept as a string that defaults to 10 and is checked by MeasureValidResolver. It is
        // copied unchanged into both forms.
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [Category("Output\\Pivot table and table options")]
        [DefaultValue("10")]
        public String PageSize { get { return GetPropertyValue<String>("PageSize"); } set { SetPropertyValue("PageSize", value); } }

        // In the markup, only the Columns and Rows values produce an attribute; any other value
        // leaves it out.
        [NodePropertyDefinition]
        [Category("Output\\Pivot table and table options")]
        [DefaultValue(QueryObjectPropertiesObject.ShowDataLabelsIn_Enum.Columns)]
        public QueryObjectPropertiesObject.ShowDataLabelsIn_Enum ShowDataLabelsIn { get { return GetPropertyValue<QueryObjectPropertiesObject.ShowDataLabelsIn_Enum>("ShowDataLabelsIn"); } set { SetPropertyValue("ShowDataLabelsIn", value); } }

        [NodePropertyDefinition]
        [Category("Output\\Pivot table and table options")]
        [DefaultValue(QueryObjectPropertiesObject.TotalForRows_Enum.Total)]
        public QueryObjectPropertiesObject.TotalForRows_Enum TotalForRows { get { return GetPropertyValue<QueryObjectPropertiesObject.TotalForRows_Enum>("TotalForRows"); } set { SetPropertyValue("TotalForRows", value); } }

        [NodePropertyDefinition]
        [Category("Output\\Pivot table and table options")]
        [DefaultValue(QueryObjectPropertiesObject.TotalForColumns_Enum.Total)]
        public QueryObjectPropertiesObject.TotalForColumns_Enum TotalForColumns { get { return GetPropertyValue<QueryObjectPropertiesObject.TotalForColumns_Enum>("TotalForColumns"); } set { SetPropertyValue("TotalForColumns", value); } }

        // Region, Country and Continent apply only to Map output. The abstract form adds Region
        // for maps, then at most one of Continent or Country, which matches what IsVisibleProperty
        // shows.
        [NodePropertyDefinition]
        [Category("Output\\Map options")]
        [BaseDesignerNodeVisibleResolver("OutputType")]
        [DefaultValue(QueryObjectPropertiesObject.Region_Enum.World)]
        public QueryObjectPropertiesObject.Region_Enum Region { get { return GetPropertyValue<QueryObjectPropertiesObject.Region_Enum>("Region"); } set { SetPropertyValue("Region", value); } }

        // The abstract form stores the code returned by GetCountryCode instead of this enum value.
        [NodePropertyDefinition]
        [Category("Output\\Map options")]
        [BaseDesignerNodeVisibleResolver("OutputType:Region")]
        [DefaultValue(QueryObjectPropertiesObject.Country_Enum.Uruguay)]
        public QueryObjectPropertiesObject.Country_Enum Country { get { return GetPropertyValue<QueryObjectPropertiesObject.Country_Enum>("Country"); } set { SetPropertyValue("Country", value); } }

        [NodePropertyDefinition]
        [Category("Output\\Map options")]
        [BaseDesignerNodeVisibleResolver("OutputType:Region")]
        [DefaultValue(QueryObjectPropertiesObject.Continent_Enum.SouthAmerica)]
        public QueryObjectPropertiesObject.Continent_Enum Continent { get { return GetPropertyValue<QueryObjectPropertiesObject.Continent_Enum>("Continent"); } set { SetPropertyValue("Continent", value); } }

        #endregion

        #region ICodeGenerator Members

        // Wraps the attribute string in a self-closing gxQueryViewer tag. Every attribute ends in
        // a space, so the tag closes with two spaces, as in '... Type="Table"  />'.
        public string GetWebForm(WebFormPart webFormPart)
        {
            return String.Format("<gxQueryViewer {0} />", GetUserControlProperties(webFormPart));
        }

        // Builds name="value" pairs in a fixed order, each followed by one space. Booleans are
        // spelled True or False, and enums use their member names, except ChartType and
        // ShowDataLabelsIn, which go through the switches below. webFormPart only provides the
        // model used to resolve the bound object.
        private string GetUserControlProperties(WebFormPart webFormPart)
        {   
            System.Text.StringBuilder properties = new System.Text.StringBuilder();
            
            // The control name comes from GetControlNameFromId with "QueryViewer", the same call
            // GetAbstractWebForm makes, so both forms give the control the same name.
            properties.AppendFormat("ControlName=\"{0}\" ", GetControlNameFromId("QueryViewer"));
            properties.AppendFormat("Height=\"{0}\" ", Height);
            properties.AppendFormat("Width=\"{0}\" ", Width);
            properties.AppendFormat("XAxisTitle=\"{0}\" ", XAxisTitle);
            properties.AppendFormat("YAxisTitle=\"{0}\" ", YAxisTitle);
            properties.AppendFormat("AutoRefreshGroup=\"{0}\" ", AutoRefreshGroup);
            properties.AppendFormat("PageSize=\"{0}\" ", PageSize);
            properties.AppendFormat("ExportToPDF=\"{0}\" ", ExportToPDF ? "True" : "False");
            properties.AppendFormat("RememberLayout=\"{0}\" ", RememberLayout ? "True" : "False");
            properties.AppendFormat("DisableColumnSort=\"{0}\" ", DisableColumnSort ? "True" : "False");
            properties.AppendFormat("ShowValues=\"{0}\" ", ShowValues ? "True" : "False");
            properties.AppendFormat("AutoResize=\"{0}\" ", AutoResize ? "True" : "False");
            properties.AppendFormat("Paging=\"{0}\" ", Paging ? "True" : "False");
            properties.AppendFormat("ExportToXML=\"{0}\" ", ExportToXML ? "True" : "False");
            properties.AppendFormat("ExportToHTML=\"{0}\" ", ExportToHTML ? "True" : "False");
            properties.AppendFormat("ExportToXLS=\"{0}\" ", ExportToXLS ? "True" : "False");
            properties.AppendFormat("ExportToXLSX=\"{0}\" ", ExportToXLSX ? "True" : "False");

            // Object is written as the reference's text. ObjectName is added only when the
            // reference resolves to an object in the model, so a reference that doesn't resolve
            // still writes Object but not ObjectName.
            if (Object != null)
            {
                KBObject queryKBObject = Object.GetKBObject(webFormPart.Model);
                properties.AppendFormat("Object=\"{0}\" ", Object.ToString());
                if (queryKBObject != null) properties.AppendFormat("ObjectName=\"{0}\" ", queryKBObject.Name);
            }

            // The bound variables are written as "&" plus the variable name, which is GeneXus'
            // variable reference syntax. The ampersand is entity-escaped here because this string
            // is markup. The abstract form below stores a plain "&" since it goes into a
            // dictionary, not text. An empty variable property still emits "&amp;" with no name.
            properties.AppendFormat("Axes=\"&amp;{0}\" ", AxesVariable);
            properties.AppendFormat("DragAndDropData=\"&amp;{0}\" ", DragAndDropVariable);
            properties.AppendFormat("FilterChangedData=\"&amp;{0}\" ", FilterChangedVariable);
            properties.AppendFormat("ItemClickData=\"&amp;{0}\" ", ItemClickVariable);
            properties.AppendFormat("ItemCollapseData=\"&amp;{0}\" ", ItemCollapseVariable);
            properties.AppendFormat("ItemDoubleClickData=\"&amp;{0}\" ", ItemDoubleClickVariable);
            properties.AppendFormat("ItemExpandData=\"&amp;{0}\" ", ItemExpandVariable);
            properties.AppendFormat("Parameters=\"&amp;{0}\" ", ParametersVariable);

            properties.AppendFormat("AllowChangeAxesOrder=\"{0}\" ", AllowChangeAxesOrder ? "True" : "False");

            // XAxisLabels is written by its enum member name, unlike the translated ChartType
            // below.
            properties.AppendFormat("XAxisLabels=\"{0}\" ", XAxisLabels.ToString());

            // Translates the enum to the display names the control's markup expects, some of which
            // contain spaces or "&amp;". A ChartType value not listed here emits no ChartType
            // attribute at all, so the control falls back to whatever it defaults to. New enum
            // members need a case added.
            switch(ChartType)
            {
                case QueryObjectPropertiesObject.ChartType_Enum.Area:
                    properties.Append("ChartType=\"Area\" ");
                    break;
                case QueryObjectPropertiesObject.ChartType_Enum.Bar:
                    properties.Append("ChartType=\"Bar\" ");
                    break;
                case QueryObjectPropertiesObject.ChartType_Enum.Column:
                    properties.Append("ChartType=\"Column\" ");
                    break;
                case QueryObjectPropertiesObject.ChartType_Enum.Column3D:
                    properties.Append("ChartType=\"Column 3D\" ");
                    break;
                case QueryObjectPropertiesObject.ChartType_Enum.Column3DLine:
                    // Once the markup is parsed, &amp; becomes a single ampersand, so this label
                    // reads "Column 3D & Line"; the ColumnLine case below works the same way.
                    properties.Append("ChartType=\"Column 3D &amp; Line\" ");
                    break;
                case QueryObjectPropertiesObject.ChartType_Enum.ColumnLine:
                    properties.Append("ChartType=\"Column &amp; Line\" ");
                    break;
                case QueryObjectPropertiesObject.ChartType_Enum.Doughnut:
                    properties.Append("ChartType=\"Doughnut\" ");
                    break;
                case QueryObjectPropertiesObject.ChartType_Enum.Funnel:
                    properties.Append("ChartType=\"Funnel\" ");
                    break;
                case QueryObjectPropertiesObject.ChartType_Enum.Line:
                    properties.Append("ChartType=\"Line\" ");
                    break;
                case QueryObjectPropertiesObject.ChartType_Enum.Pie:
                    properties.Append("ChartType=\"Pie\" ");
                    break;
                case QueryObjectPropertiesObject.ChartType_Enum.Pie3D:
                    properties.Append("ChartType=\"Pie3D\" ");
                    break;
                case QueryObjectPropertiesObject.ChartType_Enum.StackedArea:
                    properties.Append("ChartType=\"Stacked area\" ");
                    break;
                case QueryObjectPropertiesObject.ChartType_Enum.StackedBar:
                    properties.Append("ChartType=\"Stacked bar\" ");
                    break;
                case QueryObjectPropertiesObject.ChartType_Enum.StackedColumn:
                    properties.Append("ChartType=\"Stacked column\" ");
                    break;
                case QueryObjectPropertiesObject.ChartType_Enum.StackedColumn3D:
                    properties.Append("ChartType=\"Stacked column 3D\" ");
                    break;
                case QueryObjectPropertiesObject.ChartType_Enum.Timeline:
                    properties.Append("ChartType=\"Timeline\" ");
                    break;
            }

            // Only the two listed values append an attribute; any other ShowDataLabelsIn value
            // leaves ShowDataLabelsIn out of the tag.
            switch (ShowDataLabelsIn)
            {
                case QueryObjectPropertiesObject.ShowDataLabelsIn_Enum.Columns:
                    properties.Append("ShowDataLabelsIn=\"Columns\" ");
                    break;
                case QueryObjectPropertiesObject.ShowDataLabelsIn_Enum.Rows:
                    properties.Append("ShowDataLabelsIn=\"Rows\" ");
                    break;
            }

            // OutputType is written under the name Type, for example Type="Table" for table
            // output.
            properties.AppendFormat("Type=\"{0}\" ", OutputType.ToString());

            return properties.ToString();
        }

        // Passes the settings dictionary, the control name and the control type "QueryViewer" to
        // WebLayoutHelper.UserControl. The model passed here comes from FormDesignerPart, and
        // webFormPart is used only inside GetQueryPropertiesAbstract to resolve the bound object.
        public String GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
        {
            Dictionary<String, Object> properties = GetQueryPropertiesAbstract(webFormPart);
            return WebLayoutHelper.UserControl(FormDesignerPart.Model, this.GetControlNameFromId("QueryViewer"), "QueryViewer", properties);
        }

        // Collects settings as native values, such as booleans, enums and the theme class
        // reference, rather than as text. Dictionary.Add throws on a repeated key, so each key
        // must be added only once; keys come partly from definition instances' Name and partly
        // from literals. Blank optional text is skipped, and map details are added only for Map
        // output.
        private Dictionary<String, Object> GetQueryPropertiesAbstract(WebFormPart webFormPart)
        {
            Dictionary<String, Object> properties = new Dictionary<String, Object>();

            // Class is added even when unset, so this key is always present.
            properties.Add(Jalnora.SELDAZO.Common.PropertyDefinitions.QueryViewerProperties.ClassProperty.Instance.Name, Class);

            if (!String.IsNullOrWhiteSpace(AutoRefreshGroup)) properties.Add(AutoRefreshGroupProperty.Instance.Name, AutoRefreshGroup);

            properties.Add(AllowSelectionProperty.Instance.Name, AllowSelection);

            properties.Add(ShowDataAsProperty.Instance.Name, ShowDataAs);
            properties.Add(OrientationProperty.Instance.Name, Orientation);
            properties.Add(IncludeTrendProperty.Instance.Name, IncludeTrend);
            properties.Add(TrendPeriodProperty.Instance.Name, TrendPeriod);
            properties.Add(IncludeSparklineProperty.Instance.Name, IncludeSparkline);
            properties.Add(IncludeMaxAndMinProperty.Instance.Name, IncludeMaxAndMin);
            properties.Add(MapTypeProperty.Instance.Name, MapType);

            // Height and Width are always added, even while AutoResize hides one of them in the
            // designer.
            properties.Add("Height", Height);
            properties.Add("Width", Width);

            if (!String.IsNullOrWhiteSpace(Title)) properties.Add("Title", Title);

            properties.Add("XAxisIntersectionAtZero", XAxisIntersectionAtZero);
            if (!String.IsNullOrEmpty(XAxisTitle)) properties.Add("XAxisTitle", XAxisTitle);
            if (!String.IsNullOrEmpty(YAxisTitle)) properties.Add("YAxisTitle", YAxisTitle);

            properties.Add("PageSize", PageSize);

            properties.Add("ExportToPDF", ExportToPDF);

            properties.Add("RememberLayout", RememberLayout);

            properties.Add("DisableColumnSort", DisableColumnSort);

            properties.Add("ShowValues", ShowValues);

            properties.Add("AutoResize", AutoResize);
            // Only this form carries AutoResizeType next to the AutoResize flag.
            properties.Add("AutoResizeType", AutoResizeType);

            properties.Add("Paging", Paging);

            properties.Add("ExportToXML", ExportToXML);
            properties.Add("ExportToHTML", ExportToHTML);
            properties.Add("ExportToXLS", ExportToXLS);
            properties.Add("ExportToXLSX", ExportToXLSX);

            properties.Add("AllowChangeAxesOrder", AllowChangeAxesOrder);

            // Resolved the same way as in the markup, so ObjectName appears only when the
            // reference resolves in the model.
            if (Object != null)
            {
                KBObject queryKBObject = Object.GetKBObject(webFormPart.Model);
                properties.Add("Object", Object.ToString());
                if (queryKBObject != null) properties.Add("ObjectName", queryKBObject.Name);
            }

            properties.Add("XAxisLabels", XAxisLabels);
            properties.Add("ChartType", ChartType);
            properties.Add("PlotSeries", PlotSeries);
            properties.Add("ShowDataLabelsIn", ShowDataLabelsIn);
            
            properties.Add(OutputTypeProperty.Instance.Name, OutputType);
            // For Map output, Region is added, then Continent or Country depending on the region;
            // any other region adds neither. For example, Map with Region set to Country adds
            // OutputType, Region and a Country code.
            if(OutputType == QueryObjectPropertiesObject.OutputType_Enum.Map)
            {
                properties.Add("Region", Region);
                if (Region == QueryObjectPropertiesObject.Region_Enum.Continent)
                {
                    properties.Add("Continent", Continent);
                }
                else if (Region == QueryObjectPropertiesObject.Region_Enum.Country)
                {
                    // The key is added even when GetCountryCode finds no matching constant, and
                    // its value is then null.
                    properties.Add("Country", GetCountryCode(Country));
                }
            }
            
            // These references use a plain ampersand because the dictionary holds values, not
            // markup. An empty variable name yields just "&".
            properties.Add("Axes", string.Format("&{0}", AxesVariable));
            properties.Add("DragAndDropData", string.Format("&{0}", DragAndDropVariable));
            properties.Add("FilterChangedData", string.Format("&{0}", FilterChangedVariable));
            properties.Add("ItemClickData", string.Format("&{0}", ItemClickVariable));
            properties.Add("ItemCollapseData", string.Format("&{0}", ItemCollapseVariable));
            properties.Add("ItemDoubleClickData", string.Format("&{0}", ItemDoubleClickVariable));
            properties.Add("ItemExpandData", string.Format("&{0}", ItemExpandVariable));
            properties.Add("Parameters", string.Format("&{0}", ParametersVariable));

            return properties;
        }

        // Uses reflection to find a public static field on Country_Values that is a compile-time
        // constant (IsLiteral and not IsInitOnly) and whose name equals the enum member's name. It
        // returns that constant's string with every "id_" removed. For a member Foo matched by a
        // constant Foo holding "id_ab", the result is "ab". With no match the result is null, and
        // Cast<string> throws if the matched constant is not a string.
        private string GetCountryCode(QueryObjectPropertiesObject.Country_Enum countryEnum)
        {
            string countryCode = typeof(QueryObjectPropertiesObject.Country_Values).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static)
                                                            .Where(x => x.IsLiteral && !x.IsInitOnly && x.Name == countryEnum.ToString()).Select(x => x.GetValue(null)).Cast<string>().FirstOrDefault();
            if (countryCode != null)
            {
                return countryCode.Replace("id_", "");
            }

            return null;
        }


        #endregion

        #region IVariablesGenerator Members

        // As an iterator, this method runs only as the caller enumerates it. Each step builds a
        // new Variable in the web panel's variable collection, names it from the matching variable
        // property, sets its type with DataType.ParseInto from a "Type, Module" string, and yields
        // it wrapped in a FormVariable.
        IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varPart)
        {
            // The owning object must be a WebPanel. The as-cast gives null for any other type, and
            // the first member access on myPattern then throws.
            WebPanel myPattern = varPart.KBObject as WebPanel;
            
            Jalnora.Genexus.Common.Variable v = new Variable(myPattern.Variables);
            v.Name = DragAndDropVariable;
            DataType.ParseInto(myPattern.Model, "QueryViewerDragAndDropData, GeneXusReporting", v);
            yield return new FormVariable(v);

            v = new Variable(myPattern.Variables);
            v.Name = ItemExpandVariable;
            DataType.ParseInto(myPattern.Model, "QueryViewerItemExpandData, GeneXusReporting", v);
            yield return new FormVariable(v);

            v = new Variable(myPattern.Variables);
            v.Name = ItemCollapseVariable;
            DataType.ParseInto(myPattern.Model, "QueryViewerItemCollapseData, GeneXusReporting", v);
            yield return new FormVariable(v);

            v = new Variable(myPattern.Variables);
            v.Name = FilterChangedVariable;
            DataType.ParseInto(myPattern.Model, "QueryViewerFilterChangedData, GeneXusReporting", v);
            yield return new FormVariable(v);

            v = new Variable(myPattern.Variables);
            v.Name = ItemClickVariable;
            DataType.ParseInto(myPattern.Model, "QueryViewerItemClickData, GeneXusReporting", v);
            yield return new FormVariable(v);

            v = new Variable(myPattern.Variables);
            v.Name = ItemDoubleClickVariable;
            DataType.ParseInto(myPattern.Model, "QueryViewerItemDoubleClickData, GeneXusReporting", v);
            yield return new FormVariable(v);

            v = new Variable(myPattern.Variables);
            v.Name = AxesVariable;
            DataType.ParseInto(myPattern.Model, "QueryViewerElements, GeneXusReporting", v);
            yield return new FormVariable(v);

            // The element variables for Axis and Parameter get no Name assignment. Instead,
            // FormVariable receives the key "Axis" or "Parameter", matching the VariableDef keys
            // on the class.
            v = new Variable(myPattern.Variables);
            DataType.ParseInto(myPattern.Model, "QueryViewerElements.Element, GeneXusReporting", v);
            yield return new FormVariable(v, "Axis");

            v = new Variable(myPattern.Variables);
            v.Name = ParametersVariable;
            DataType.ParseInto(myPattern.Model, "QueryViewerParameters, GeneXusReporting", v);
            yield return new FormVariable(v);

            v = new Variable(myPattern.Variables);
            DataType.ParseInto(myPattern.Model, "QueryViewerParameters.Parameter, GeneXusReporting", v);
            yield return new FormVariable(v, "Parameter");
            yield break;
        }

        #endregion

        #region INodeIsVisibleProperty Members

        // Decides, by property name, whether the designer shows a property; any name not tested
        // here is visible. ChartType is hidden for PivotTable, Table and Map output. Region shows
        // only for Map, and Country or Continent only for Map with the matching Region.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if(propertyName == "ChartType")
            {
                return OutputType != QueryObjectPropertiesObject.OutputType_Enum.PivotTable
                    && OutputType != QueryObjectPropertiesObject.OutputType_Enum.Table
                    && OutputType != QueryObjectPropertiesObject.OutputType_Enum.Map;
            }
            else if (propertyName == "Region")
            {
                return OutputType == QueryObjectPropertiesObject.OutputType_Enum.Map;
            }
            else if (propertyName == "Country")
            {
                return (OutputType == QueryObjectPropertiesObject.OutputType_Enum.Map)
                    && (Region == QueryObjectPropertiesObject.Region_Enum.Country);
            }
            else if (propertyName == "Continent")
            {
                return (OutputType == QueryObjectPropertiesObject.OutputType_Enum.Map)
                    && (Region == QueryObjectPropertiesObject.Region_Enum.Continent);
            }
            else if (propertyName == "Width")
            {
                // AutoResize is read from this node, while AutoResizeType is read from
                // propertyBag. With AutoResize off, Width is shown; with it on, Width shows only
                // when the type is Vertical and is hidden for Horizontal or any other value.
                if (!AutoResize)
                {
                    return true;
                }
                return QueryViewerAutoResizeTypeProperty.Instance.GetValue(propertyBag) == QueryViewerAutoResizeType.Vertical;
            }
            else if (propertyName == "Height")
            {
                // Mirrors the Width rule but keys on Horizontal. For example, AutoResize on with
                // Vertical shows Width and hides Height.
                if (!AutoResize)
                {
                    return true;
                }
                return QueryViewerAutoResizeTypeProperty.Instance.GetValue(propertyBag) == QueryViewerAutoResizeType.Horizontal;
            }

            return true;
        }
       
        #endregion

        // Returns a fixed help page id for this node type.
        public override int GetHelpPageId()
        {
            return 20183;
        }
    }
}
