/*
 * Describes a QueryViewer control placed in a web panel designer and turns its settings into
 * generated form code. Its settings are read and written either through the node's
 * GetPropertyValue/SetPropertyValue pair or through shared property-definition singletons working
 * on Attributes. GetWebForm renders them as a self-closing gxQueryViewer tag string, and
 * GetAbstractWebForm passes them as a name/value dictionary to WebLayoutHelper.UserControl; both
 * resolve the bound query against the web form part's model. GetVariables yields ten typed
 * variables whose ids match the class's VariableDef attributes, and both outputs refer to them
 * through GetVariableNameFromId. IsVisibleProperty hides size, map and chart settings depending on
 * the values of other settings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Security;
using System.Text;
using System.Windows.Forms;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// QueryViewer definition
    /// </summary>
    [NodeDefinition("QueryViewer", false, "LanviRa.Resources.Icons, QueryViewer", typeof(LanviRa.Resources.Icons),
        CaptionProperties = "InternalName:Object",
        InternalNameDescription = "ControlName",
        InternalNameVisible = true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("QueryViewer", ControlType_Enum.Instantiable, ControlVisibilityType_Enum.Visible, "QueryViewer_{InternalName}")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Parameter", VariableVisibilityType_Enum.DevelopmentUse, "{InternalName}_Parameter")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Parameters", VariableVisibilityType_Enum.DevelopmentUse, "{InternalName}_Parameters")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Axis", VariableVisibilityType_Enum.DevelopmentUse, "{InternalName}_Axis")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Axes", VariableVisibilityType_Enum.DevelopmentUse, "{InternalName}_Axes")]

    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ItemClickData", VariableVisibilityType_Enum.DevelopmentUse, "{InternalName}_ItemClickData")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ItemDoubleClickData", VariableVisibilityType_Enum.DevelopmentUse, "{InternalName}_ItemDoubleClickData")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("DragAndDropData", VariableVisibilityType_Enum.DevelopmentUse, "{InternalName}_DragAndDropData")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ItemExpandData", VariableVisibilityType_Enum.DevelopmentUse, "{InternalName}_ItemExpandData")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ItemCollapseData", VariableVisibilityType_Enum.DevelopmentUse, "{InternalName}_ItemCollapseData")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("FilterChangedData", VariableVisibilityType_Enum.DevelopmentUse, "{InternalName}_FilterChangedData")]
    public class QueryViewerNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, INodeIsVisibleProperty
    {
        /// <summary>
        /// Gets the caption of this node
        /// </summary>
        public override string InternalCaption
        {
            // The caption combines the control name with the bound query's qualified name. For
            // example, InternalName "QV1" with a query named "Sales" gives "QV1 - Sales". With no
            // query, or a query whose name resolves to empty, it gives just "QV1". An empty
            // InternalName falls back to the base caption and ignores the query entirely.
            get
            {
                if (string.IsNullOrEmpty(this.InternalName))
                {
                    return base.InternalCaption;
                }
                // A null Object reference is treated the same as an unresolved name, so the
                // caption never dereferences a missing binding.
                string objectName = this.Object != null ? this.Object.GetFullQualifiedName(this.Model) : string.Empty;
                if (!string.IsNullOrEmpty(objectName))
                {
                    return this.InternalName + " - " + objectName;
                }
                return this.InternalName;
            }
        }
        #region Data Bindings

        /// <summary>
        /// Gets or sets the object related to this query.
        /// </summary>
        [NodePropertyDefinition()]
        [DefaultValue("")]
        [Category("Data Bindings")]
        [KBObjectReferenceSettings(typeof(Jalnora.GXplorer.Common.Objects.QueryObject))]
        public KBObjectReference Object { get { return this.GetPropertyValue<KBObjectReference>("Object"); } set { this.SetPropertyValue("Object", value); } }




        // Written to the tag as "True"/"False" and to the abstract dictionary as a bool, so both
        // outputs carry it.
        [DefaultValue("false")]
        [NodePropertyDefinition()]
        [Description("Allow Elements Order Change")]
        [Category("Data Bindings")]
        public bool AllowChangeAxesOrder { get { return this.GetPropertyValue<bool>("AllowChangeAxesOrder"); } set { this.SetPropertyValue("AllowChangeAxesOrder", value); } }
        #endregion

        #region Appearance

        /// <summary>
        /// Class attribute.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(Jalnora.SELDAZO.Common.PropertyDefinitions.QueryViewerProperties.ClassProperty))]
        public Jalnora.Genexus.Common.CustomTypes.GenericThemeClassReference Class
        {
            // Stored through the ClassProperty singleton over Attributes rather than
            // GetPropertyValue. The singleton's Name is also the dictionary key in the abstract
            // form. The gxQueryViewer tag string carries no Class attribute.
            get { return Jalnora.SELDAZO.Common.PropertyDefinitions.QueryViewerProperties.ClassProperty.Instance.GetValue(this.Attributes); }
            set { Jalnora.SELDAZO.Common.PropertyDefinitions.QueryViewerProperties.ClassProperty.Instance.SetValue(this.Attributes, value); }
        }

        // When true, IsVisibleProperty hides Width or Height depending on AutoResizeType. The flag
        // itself is written to both outputs.
        [Category("Appearance")]
        [NodePropertyDefinition()]
        [DefaultValue("false")]
        public bool AutoResize { get { return this.GetPropertyValue<bool>("AutoResize"); } set { this.SetPropertyValue("AutoResize", value); } }

        // Kept in Attributes through its property-definition singleton. It is sent only in the
        // abstract dictionary. IsVisibleProperty reads the resize type from the property bag it is
        // given, not through this accessor.
        public QueryViewerAutoResizeType AutoResizeType { get { return PropertyDefinitions.QueryViewerAutoResizeTypeProperty.Instance.GetValue(this.Attributes); } set { PropertyDefinitions.QueryViewerAutoResizeTypeProperty.Instance.SetValue(this.Attributes, value); } }

        /// <summary>
        /// Gets or sets the width.
        /// </summary>
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [BaseDesignerNodeVisibleResolver("AutoResize:AutoResizeType")]
        [DefaultValue("100%")]
        [Category("Appearance")]
        public string Width { get { return this.GetPropertyValue<string>("Width"); } set { this.SetPropertyValue("Width", value); } }

        /// <summary>
        /// Gets or sets the height.
        /// </summary>
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [BaseDesignerNodeVisibleResolver("AutoResize:AutoResizeType")]
        [DefaultValue("100%")]
        [Category("Appearance")]
        public string Height { get { return this.GetPropertyValue<string>("Height"); } set { this.SetPropertyValue("Height", value); } }
        #endregion

        #region Behavior

        /// <summary>
        /// Group attribute.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(Jalnora.SELDAZO.Common.PropertyDefinitions.QueryViewerProperties.AutoRefreshGroupProperty))]
        public string AutoRefreshGroup
        {
            // In the tag this value is passed through SecurityElement.Escape, so "A&B" becomes
            // "A&amp;B". In the abstract form it is added only when it holds something other than
            // whitespace.
            get { return Jalnora.SELDAZO.Common.PropertyDefinitions.QueryViewerProperties.AutoRefreshGroupProperty.Instance.GetValue(this.Attributes); }
            set { Jalnora.SELDAZO.Common.PropertyDefinitions.QueryViewerProperties.AutoRefreshGroupProperty.Instance.SetValue(this.Attributes, value); }
        }
        /// <summary>
        /// Gets or sets a value indicating whether the columns are sorted.
        /// </summary>
        [DefaultValue("false")]
        [NodePropertyDefinition()]
        [Category("Behavior")]
        public bool DisableColumnSort { get { return this.GetPropertyValue<bool>("DisableColumnSort"); } set { this.SetPropertyValue("DisableColumnSort", value); } }

        /// <summary>
        /// Gets or sets a value indicating whether the records are selected with a click.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(Jalnora.SELDAZO.Common.PropertyDefinitions.QueryViewerProperties.AllowSelectionProperty))]
        public bool AllowSelection
        {
            // Appears only in the abstract dictionary, keyed by the AllowSelectionProperty name.
            get { return Jalnora.SELDAZO.Common.PropertyDefinitions.QueryViewerProperties.AllowSelectionProperty.Instance.GetValue(this.Attributes); }
            set { Jalnora.SELDAZO.Common.PropertyDefinitions.QueryViewerProperties.AllowSelectionProperty.Instance.SetValue(this.Attributes, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to save the layout of pivot tables.
        /// </summary>
        [DefaultValue(true)]
        [NodePropertyDefinition()]
        [Category("Behavior")]
        public bool RememberLayout { get { return this.GetPropertyValue<bool>("RememberLayout"); } set { this.SetPropertyValue("RememberLayout", value); } }
        #endregion

        #region Export

        /// <summary>
        /// Gets or sets a value indicating whether the output may be downloaded in XLS format.
        /// </summary>
        [DefaultValue(false)]
        [NodePropertyDefinition()]
        [Category(@"Behavior\Export")]
        public bool ExportToXLS { get { return this.GetPropertyValue<bool>("ExportToXLS"); } set { this.SetPropertyValue("ExportToXLS", value); } }

        /// <summary>
        /// Gets or sets a value indicating whether the output may be downloaded in XML format.
        /// </summary>
        [DefaultValue(false)]
        [NodePropertyDefinition()]
        [Category(@"Behavior\Export")]
        public bool ExportToXML { get { return this.GetPropertyValue<bool>("ExportToXML"); } set { this.SetPropertyValue("ExportToXML", value); } }

        /// <summary>
        /// Gets or sets a value indicating whether the output may be downloaded in HTML format.
        /// </summary>
        [DefaultValue(true)]
        [NodePropertyDefinition()]
        [Category(@"Behavior\Export")]
        public bool ExportToHTML { get { return this.GetPropertyValue<bool>("ExportToHTML"); } set { this.SetPropertyValue("ExportToHTML", value); } }

        /// <summary>
        /// Gets or sets a value indicating whether the output may be downloaded in XLSX format.
        /// </summary>
        [DefaultValue(true)]
        [NodePropertyDefinition()]
        [Category(@"Behavior\Export")]
        public bool ExportToXLSX { get { return this.GetPropertyValue<bool>("ExportToXLSX"); } set { this.SetPropertyValue("ExportToXLSX", value); } }

        /// <summary>
        /// Gets or sets a value indicating whether the output may be downloaded in PDF format.
        /// </summary>
        [DefaultValue(true)]
        [NodePropertyDefinition()]
        [Category(@"Behavior\Export")]
        public bool ExportToPDF { get { return this.GetPropertyValue<bool>("ExportToPDF"); } set { this.SetPropertyValue("ExportToPDF", value); } }
        #endregion

        #region Output

        /// <summary>
        /// Gets or sets the OutputType attribute of the query.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(Jalnora.SELDAZO.Common.PropertyDefinitions.QueryViewerProperties.OutputTypeProperty))]
        public Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.OutputType_Enum OutputType
        {
            // The tag writes this value's enum name as the Type attribute, not as OutputType. The
            // abstract form keys it by the OutputTypeProperty name. A value of Map is what enables
            // the Region, Continent and Country entries and their visibility.
            get { return Jalnora.SELDAZO.Common.PropertyDefinitions.QueryViewerProperties.OutputTypeProperty.Instance.GetValue(this.Attributes); }
            set { Jalnora.SELDAZO.Common.PropertyDefinitions.QueryViewerProperties.OutputTypeProperty.Instance.SetValue(this.Attributes, value); }
        }

        /// <summary>
        /// Gets or sets the Title attribute of the query.
        /// </summary>
        [NodePropertyDefinition()]
        [Category("Output")]
        public string Title { get { return this.GetPropertyValue<string>("Title"); } set { this.SetPropertyValue("Title", value); } }

        /// <summary>
        /// Gets or sets a value indicating whether to show the measures next to the dimension values.
        /// </summary>
        [DefaultValue(false)]
        [NodePropertyDefinition()]
        [Category("Output")]
        public bool ShowValues { get { return this.GetPropertyValue<bool>("ShowValues"); } set { this.SetPropertyValue("ShowValues", value); } }

        /// <summary>
        /// Gets or sets a value indicating how the measures will be displayed in the result.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(Jalnora.SELDAZO.Common.PropertyDefinitions.QueryViewerProperties.ShowDataAsProperty))]
        public Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.ShowDataAs_Enum ShowDataAs
        {
            // Sent only in the abstract dictionary, as the enum value itself.
            get { return Jalnora.SELDAZO.Common.PropertyDefinitions.QueryViewerProperties.ShowDataAsProperty.Instance.GetValue(this.Attributes); }
            set { Jalnora.SELDAZO.Common.PropertyDefinitions.QueryViewerProperties.ShowDataAsProperty.Instance.SetValue(this.Attributes, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating the row orientation.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(Jalnora.SELDAZO.Common.PropertyDefinitions.QueryViewerProperties.OrientationProperty))]
        public Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.Orientation_Enum Orientation
        {
            // Sent only in the abstract dictionary, as the enum value itself.
            get { return Jalnora.SELDAZO.Common.PropertyDefinitions.QueryViewerProperties.OrientationProperty.Instance.GetValue(this.Attributes); }
            set { Jalnora.SELDAZO.Common.PropertyDefinitions.QueryViewerProperties.OrientationProperty.Instance.SetValue(this.Attributes, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to show the trend in the first measure.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(Jalnora.SELDAZO.Common.PropertyDefinitions.QueryViewerProperties.IncludeTrendProperty))]
        public bool IncludeTrend
        {
            // Sent only in the abstract dictionary; the gxQueryViewer tag has no trend attribute.
            get { return Jalnora.SELDAZO.Common.PropertyDefinitions.QueryViewerProperties.IncludeTrendProperty.Instance.GetValue(this.Attributes); }
            set { Jalnora.SELDAZO.Common.PropertyDefinitions.QueryViewerProperties.IncludeTrendProperty.Instance.SetValue(this.Attributes, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating the trend evaluation time period.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(Jalnora.SELDAZO.Common.PropertyDefinitions.QueryViewerProperties.TrendPeriodProperty))]
        public Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.TrendPeriod_Enum TrendPeriod
        {
            // Sent only in the abstract dictionary, whether or not IncludeTrend is set.
            get { return Jalnora.SELDAZO.Common.PropertyDefinitions.QueryViewerProperties.TrendPeriodProperty.Instance.GetValue(this.Attributes); }
            set { Jalnora.SELDAZO.Common.PropertyDefinitions.QueryViewerProperties.TrendPeriodProperty.Instance.SetValue(this.Attributes, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to show a linear graph in the first measure.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(Jalnora.SELDAZO.Common.PropertyDefinitions.QueryViewerProperties.IncludeSparklineProperty))]
        public bool IncludeSparkline
        {
            // Sent only in the abstract dictionary.
            get { return Jalnora.SELDAZO.Common.PropertyDefinitions.QueryViewerProperties.IncludeSparklineProperty.Instance.GetValue(this.Attributes); }
            set { Jalnora.SELDAZO.Common.PropertyDefinitions.QueryViewerProperties.IncludeSparklineProperty.Instance.SetValue(this.Attributes, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to show the maximum and minimum values of the first measure.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(Jalnora.SELDAZO.Common.PropertyDefinitions.QueryViewerProperties.IncludeMaxAndMinProperty))]
        public bool IncludeMaxAndMin
        {
            // Sent only in the abstract dictionary.
            get { return Jalnora.SELDAZO.Common.PropertyDefinitions.QueryViewerProperties.IncludeMaxAndMinProperty.Instance.GetValue(this.Attributes); }
            set { Jalnora.SELDAZO.Common.PropertyDefinitions.QueryViewerProperties.IncludeMaxAndMinProperty.Instance.SetValue(this.Attributes, value); }
        }

        #region Chart options

        /// <summary>
        /// Gets or sets the chart type.
        /// </summary>
        [NodePropertyDefinition()]
        [DefaultValue(Genexus.Common.Properties.QueryObjectPropertiesObject.ChartType_Enum.Line)]
        [Category(@"Output\Chart options")]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Type")]
        public Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.ChartType_Enum ChartType { get { return this.GetPropertyValue<Genexus.Common.Properties.QueryObjectPropertiesObject.ChartType_Enum>("ChartType"); } set { this.SetPropertyValue("ChartType", value); } }

        /// <summary>
        /// Gets or sets the plot options for linear graphs.
        /// </summary>
        [NodePropertyDefinition()]
        [DefaultValue(Genexus.Common.Properties.QueryObjectPropertiesObject.PlotSeries_Enum.Bar)]
        [Category(@"Output\Chart options")]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Type")]
        public Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.PlotSeries_Enum PlotSeries { get { return this.GetPropertyValue<Genexus.Common.Properties.QueryObjectPropertiesObject.PlotSeries_Enum>("PlotSeries"); } set { this.SetPropertyValue("PlotSeries", value); } }

        /// <summary>
        /// Gets or sets a value indicating how the values of the X axis will be displayed.
        /// </summary>
        [NodePropertyDefinition()]
        [Category(@"Output\Chart options")]
        public Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.XAxisLabels_Enum XAxisLabels { get { return this.GetPropertyValue<Genexus.Common.Properties.QueryObjectPropertiesObject.XAxisLabels_Enum>("XAxisLabels"); } set { this.SetPropertyValue("XAxisLabels", value); } }

        /// <summary>
        /// Gets or sets a value indicating whether the intersection between the value of the axis of the abscissa and the value of the axis of the ordinate is located at zero.
        /// </summary>
        [NodePropertyDefinition()]
        [DefaultValue(false)]
        [Category(@"Output\Chart options")]
        public bool XAxisIntersectionAtZero { get { return this.GetPropertyValue<bool>("XAxisIntersectionAtZero"); } set { this.SetPropertyValue("XAxisIntersectionAtZero", value); } }

        /// <summary>
        /// Gets or sets the title of the X axis.
        /// </summary>
        [NodePropertyDefinition()]
        [Category(@"Output\Chart options")]
        public string XAxisTitle { get { return this.GetPropertyValue<string>("XAxisTitle"); } set { this.SetPropertyValue("XAxisTitle", value); } }

        /// <summary>
        /// Gets or sets the title of the Y axis.
        /// </summary>
        [NodePropertyDefinition()]
        [Category(@"Output\Chart options")]
        public string YAxisTitle { get { return this.GetPropertyValue<string>("YAxisTitle"); } set { this.SetPropertyValue("YAxisTitle", value); } }
        #endregion

        #region Pivot table and table options

        /// <summary>
        /// Gets or sets a value indicating whether to split the content in several pages.
        /// </summary>
        [NodePropertyDefinition()]
        [DefaultValue(true)]
        [Category(@"Output\Pivot table and table options")]
        public bool Paging { get { return this.GetPropertyValue<bool>("Paging"); } set { this.SetPropertyValue("Paging", value); } }

        /// <summary>
        /// Gets or sets the number of registers that will be displayed in each page. Only valid when paging is true.
        /// </summary>
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [DefaultValue("10")]
        [Category(@"Output\Pivot table and table options")]
        public string PageSize { get { return this.GetPropertyValue<string>("PageSize"); } set { this.SetPropertyValue("PageSize", value); } }

        /// <summary>
        /// Gets or sets a value indicating where the data labels will appear.
        /// </summary>
        [NodePropertyDefinition()]
        [DefaultValue(Genexus.Common.Properties.QueryObjectPropertiesObject.ShowDataLabelsIn_Enum.Columns)]
        [Category(@"Output\Pivot table and table options")]
        public Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.ShowDataLabelsIn_Enum ShowDataLabelsIn { get { return this.GetPropertyValue<Genexus.Common.Properties.QueryObjectPropertiesObject.ShowDataLabelsIn_Enum>("ShowDataLabelsIn"); } set { this.SetPropertyValue("ShowDataLabelsIn", value); } }

        /// <summary>
        /// Gets or sets a value indicating whether the rows total will appear.
        /// </summary>
        [NodePropertyDefinition()]
        [DefaultValue(Genexus.Common.Properties.QueryObjectPropertiesObject.TotalForRows_Enum.Show)]
        [Category(@"Output\Pivot table and table options")]
        public Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.TotalForRows_Enum TotalForRows { get { return this.GetPropertyValue<Genexus.Common.Properties.QueryObjectPropertiesObject.TotalForRows_Enum>("TotalForRows"); } set { this.SetPropertyValue("TotalForRows", value); } }

        /// <summary>
        /// Gets or sets a value indicating whether the columns total will appear.
        /// </summary>
        [NodePropertyDefinition()]
        [DefaultValue(Genexus.Common.Properties.QueryObjectPropertiesObject.TotalForColumns_Enum.Show)]
        [Category(@"Output\Pivot table and table options")]
        public Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.TotalForColumns_Enum TotalForColumns { get { return this.GetPropertyValue<Genexus.Common.Properties.QueryObjectPropertiesObject.TotalForColumns_Enum>("TotalForColumns"); } set { this.SetPropertyValue("TotalForColumns", value); } }
        #endregion

        #region Map options

        /// <summary>
        /// Gets or sets the render type.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(Jalnora.SELDAZO.Common.PropertyDefinitions.QueryViewerProperties.MapTypeProperty))]
        public Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.MapType_Enum MapType
        {
            // Added to the abstract dictionary for every output type, unlike Region, which is
            // added only for maps.
            get { return Jalnora.SELDAZO.Common.PropertyDefinitions.QueryViewerProperties.MapTypeProperty.Instance.GetValue(this.Attributes); }
            set { Jalnora.SELDAZO.Common.PropertyDefinitions.QueryViewerProperties.MapTypeProperty.Instance.SetValue(this.Attributes, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating the map region.
        /// </summary>
        [NodePropertyDefinition()]
        [DefaultValue(Genexus.Common.Properties.QueryObjectPropertiesObject.Region_Enum.World)]
        [Category(@"Output\Map options")]
        [BaseDesignerNodeVisibleResolver("OutputType")]
        public Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.Region_Enum Region { get { return this.GetPropertyValue<Genexus.Common.Properties.QueryObjectPropertiesObject.Region_Enum>("Region"); } set { this.SetPropertyValue("Region", value); } }

        /// <summary>
        /// Gets or sets a value indicating the country to be drawn.
        /// </summary>
        [NodePropertyDefinition()]
        [DefaultValue(Genexus.Common.Properties.QueryObjectPropertiesObject.Country_Enum.UnitedStatesOfAmerica_US)]
        [Category(@"Output\Map options")]
        [BaseDesignerNodeVisibleResolver("OutputType:Region")]
        public Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.Country_Enum Country { get { return this.GetPropertyValue<Genexus.Common.Properties.QueryObjectPropertiesObject.Country_Enum>("Country"); } set { this.SetPropertyValue("Country", value); } }

        /// <summary>
        /// Gets or sets a value indicating the continent to be drawn.
        /// </summary>
        [NodePropertyDefinition()]
        [DefaultValue(Genexus.Common.Properties.QueryObjectPropertiesObject.Continent_Enum.SouthAmerica)]
        [Category(@"Output\Map options")]
        [BaseDesignerNodeVisibleResolver("OutputType:Region")]
        public Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.Continent_Enum Continent { get { return this.GetPropertyValue<Genexus.Common.Properties.QueryObjectPropertiesObject.Continent_Enum>("Continent"); } set { this.SetPropertyValue("Continent", value); } }
        #endregion
        #endregion

        #region Interface Implementation

        /// <summary>
        /// Gets the generated code for the web panel.
        /// </summary>
        /// <param name="webFormPart">The part on which construct the code.</param>
        /// <returns>A string containing the code.</returns>
        public string GetWebForm(WebFormPart webFormPart)
        {
            // Every attribute from GetUserControlProperties ends with a space, so the result looks
            // like <gxQueryViewer ControlName="..." ... Type="Chart"  />. Note the two spaces
            // before the closing "/>".
            return string.Format("<gxQueryViewer {0} />", GetUserControlProperties(webFormPart));
        }

        /// <summary>
        /// Returns the object properties in a format that is common to WebForm and Panel properties
        /// </summary>
        /// <param name="webFormPart"></param>
        /// <returns></returns>
        private string GetUserControlProperties(WebFormPart webFormPart)
        {
            // Builds the attribute list for the gxQueryViewer tag. Each entry ends with a space so
            // that they can be concatenated. Booleans are written as "True"/"False", and the
            // axis titles and refresh group are XML-escaped.
            StringBuilder sb = new StringBuilder();

            // The id "QueryViewer" matches the ControlDef attribute on the class.
            // GetAbstractWebForm uses the same call, so both outputs name the control identically.
            sb.AppendFormat("ControlName=\"{0}\" ", this.GetControlNameFromId("QueryViewer"));
            // Height, Width and PageSize are written exactly as stored, without the escaping
            // applied to the titles and refresh group.
            sb.AppendFormat("Height=\"{0}\" ", this.Height);
            sb.AppendFormat("Width=\"{0}\" ", this.Width);
            sb.AppendFormat("XAxisTitle=\"{0}\" ", SecurityElement.Escape(this.XAxisTitle));
            sb.AppendFormat("YAxisTitle=\"{0}\" ", SecurityElement.Escape(this.YAxisTitle));
            sb.AppendFormat("AutoRefreshGroup=\"{0}\" ", SecurityElement.Escape(this.AutoRefreshGroup));
            // PageSize is a string property, so whatever text is stored lands in the attribute
            // unchanged, for example "10".
            sb.AppendFormat("PageSize=\"{0}\" ", this.PageSize);
            // This and the following flags spell booleans explicitly as "True" or "False" rather
            // than formatting the bool.
            sb.AppendFormat("ExportToPDF=\"{0}\" ", this.ExportToPDF ? "True" : "False");
            sb.AppendFormat("RememberLayout=\"{0}\" ", RememberLayout ? "True" : "False");
            sb.AppendFormat("DisableColumnSort=\"{0}\" ", this.DisableColumnSort ? "True" : "False");
            sb.AppendFormat("ShowValues=\"{0}\" ", this.ShowValues ? "True" : "False");
            sb.AppendFormat("AutoResize=\"{0}\" ", this.AutoResize ? "True" : "False");
            sb.AppendFormat("Paging=\"{0}\" ", this.Paging ? "True" : "False");
            sb.AppendFormat("ExportToXML=\"{0}\" ", this.ExportToXML ? "True" : "False");
            sb.AppendFormat("ExportToHTML=\"{0}\" ", this.ExportToHTML ? "True" : "False");
            sb.AppendFormat("ExportToXLS=\"{0}\" ", this.ExportToXLS ? "True" : "False");
            sb.AppendFormat("ExportToXLSX=\"{0}\" ", this.ExportToXLSX ? "True" : "False");

            // Object and ObjectName are emitted only when a query is bound. If the reference does
            // not resolve in this model, query is null and ObjectName is left out.
            if (this.Object != null)
            {
                // The query is resolved against the web form part's model before anything is
                // written. The Object attribute itself comes from the reference's ToString, so it
                // is written even when the lookup fails.
                KBObject query = this.Object.GetKBObject(webFormPart.Model);
                sb.AppendFormat("Object=\"{0}\" ", this.Object.ToString());
                if (query != null)
                    sb.AppendFormat("ObjectName=\"{0}\" ", query.Name);

            }


            // In the markup the "&" of a variable reference is written as "&amp;" because the
            // value sits inside an XML attribute. The abstract form stores a raw "&" instead.
            sb.AppendFormat("Axes=\"&amp;{0}\" ", this.GetVariableNameFromId("Axes"));
            sb.AppendFormat("DragAndDropData=\"&amp;{0}\" ", this.GetVariableNameFromId("DragAndDropData"));
            sb.AppendFormat("FilterChangedData=\"&amp;{0}\" ", this.GetVariableNameFromId("FilterChangedData"));
            sb.AppendFormat("ItemClickData=\"&amp;{0}\" ", this.GetVariableNameFromId("ItemClickData"));
            sb.AppendFormat("ItemCollapseData=\"&amp;{0}\" ", this.GetVariableNameFromId("ItemCollapseData"));
            sb.AppendFormat("ItemDoubleClickData=\"&amp;{0}\" ", this.GetVariableNameFromId("ItemDoubleClickData"));
            sb.AppendFormat("ItemExpandData=\"&amp;{0}\" ", this.GetVariableNameFromId("ItemExpandData"));
            // Only the collection and event-data variables are bound here. The Axis and Parameter
            // variables produced by GetVariables appear in neither this tag nor the abstract
            // dictionary.
            sb.AppendFormat("Parameters=\"&amp;{0}\" ", this.GetVariableNameFromId("Parameters"));
            // This flag sits after the variable bindings, but attribute order has no effect on how
            // XML attributes are read.
            sb.AppendFormat("AllowChangeAxesOrder=\"{0}\" ", this.AllowChangeAxesOrder ? "True" : "False");
            // The enum member name is written verbatim, so renaming an XAxisLabels member changes
            // the generated markup.
            sb.AppendFormat("XAxisLabels=\"{0}\" ", this.XAxisLabels.ToString());
            // Chart types are mapped to display strings, some with spaces or "&amp;". An enum
            // member with no case here writes no ChartType attribute at all.
            switch (this.ChartType)
            {
                case Genexus.Common.Properties.QueryObjectPropertiesObject.ChartType_Enum.Bar:
                    sb.Append("ChartType=\"Bar\" ");
                    break;
                case Genexus.Common.Properties.QueryObjectPropertiesObject.ChartType_Enum.Line:
                    sb.Append("ChartType=\"Line\" ");
                    break;
                case Genexus.Common.Properties.QueryObjectPropertiesObject.ChartType_Enum.StackedBar:
                    sb.Append("ChartType=\"Stacked bar\" ");
                    break;
                case Genexus.Common.Properties.QueryObjectPropertiesObject.ChartType_Enum.StackedArea:
                    sb.Append("ChartType=\"Stacked area\" ");
                    break;
                case Genexus.Common.Properties.QueryObjectPropertiesObject.ChartType_Enum.Doughnut:
                    sb.Append("ChartType=\"Doughnut\" ");
                    break;
                case Genexus.Common.Properties.QueryObjectPropertiesObject.ChartType_Enum.Pie:
                    sb.Append("ChartType=\"Pie\" ");
                    break;
                case Genexus.Common.Properties.QueryObjectPropertiesObject.ChartType_Enum.Pie3d:
                    sb.Append("ChartType=\"Pie3D\" ");
                    break;
                case Genexus.Common.Properties.QueryObjectPropertiesObject.ChartType_Enum.Funnel:
                    sb.Append("ChartType=\"Funnel\" ");
                    break;
                case Genexus.Common.Properties.QueryObjectPropertiesObject.ChartType_Enum.Area:
                    sb.Append("ChartType=\"Area\" ");
                    break;
                case Genexus.Common.Properties.QueryObjectPropertiesObject.ChartType_Enum.Column:
                    sb.Append("ChartType=\"Column\" ");
                    break;
                case Genexus.Common.Properties.QueryObjectPropertiesObject.ChartType_Enum.Column3d:
                    // Display strings differ from the enum names. For example, Column3d is written
                    // as "Column 3D" and Pie3d as "Pie3D".
                    sb.Append("ChartType=\"Column 3D\" ");
                    break;
                case Genexus.Common.Properties.QueryObjectPropertiesObject.ChartType_Enum.ColumnAndLine:
                    // The ampersand is pre-escaped because it sits inside an attribute value; an
                    // XML reader returns "Column & Line".
                    sb.Append("ChartType=\"Column &amp; Line\" ");
                    break;
                case Genexus.Common.Properties.QueryObjectPropertiesObject.ChartType_Enum.ColumnAndLine3d:
                    sb.Append("ChartType=\"Column 3D &amp; Line\" ");
                    break;
                case Genexus.Common.Properties.QueryObjectPropertiesObject.ChartType_Enum.StackedColumn:
                    sb.Append("ChartType=\"Stacked column\" ");
                    break;
                case Genexus.Common.Properties.QueryObjectPropertiesObject.ChartType_Enum.StackedColumn3d:
                    sb.Append("ChartType=\"Stacked column 3D\" ");
                    break;
                case Genexus.Common.Properties.QueryObjectPropertiesObject.ChartType_Enum.Timeline:
                    sb.Append("ChartType=\"Timeline\" ");
                    break;
            }

            // These are two independent checks. A ShowDataLabelsIn value other than Rows or
            // Columns writes no attribute, while the abstract form always passes the enum value.
            if (this.ShowDataLabelsIn == Genexus.Common.Properties.QueryObjectPropertiesObject.ShowDataLabelsIn_Enum.Rows)
                sb.Append("ShowDataLabelsIn=\"Rows\" ");
            if (this.ShowDataLabelsIn == Genexus.Common.Properties.QueryObjectPropertiesObject.ShowDataLabelsIn_Enum.Columns)
                sb.Append("ShowDataLabelsIn=\"Columns\" ");

            // Emitted last, so the tag always ends with Type followed by a trailing space.
            sb.AppendFormat("Type=\"{0}\" ", this.OutputType.ToString());

            // The string keeps its trailing space, which GetWebForm places directly before "/>".
            return sb.ToString();
        }

        // The control is created with the designer part's model. The Object lookup inside the
        // dictionary uses webFormPart.Model instead.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            Dictionary<string, object> userControlProperties = GetQueryPropertiesAbstract(webFormPart);
            return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.UserControl(this.FormDesignerPart.Model, this.GetControlNameFromId("QueryViewer"), "QueryViewer", userControlProperties);
        }

        private Dictionary<string, object> GetQueryPropertiesAbstract(WebFormPart webFormPart)
        {
            // Dictionary.Add throws on a duplicate key, so each key may be added only once. The
            // property-definition names used below must also not clash with literal keys such as
            // "Height" or "ChartType".
            Dictionary<string, object> dict = new Dictionary<string, object>();
            // Class is always added, even when it holds its default value.
            dict.Add(Jalnora.SELDAZO.Common.PropertyDefinitions.QueryViewerProperties.ClassProperty.Instance.Name, this.Class);
            // The whitespace test drops a group made only of spaces. XAxisTitle and YAxisTitle
            // below use IsNullOrEmpty, so a title of "  " is kept.
            if (!string.IsNullOrWhiteSpace(this.AutoRefreshGroup))
                dict.Add(Jalnora.SELDAZO.Common.PropertyDefinitions.QueryViewerProperties.AutoRefreshGroupProperty.Instance.Name, this.AutoRefreshGroup);
            dict.Add(Jalnora.SELDAZO.Common.PropertyDefinitions.QueryViewerProperties.AllowSelectionProperty.Instance.Name, this.AllowSelection);
            dict.Add(Jalnora.SELDAZO.Common.PropertyDefinitions.QueryViewerProperties.ShowDataAsProperty.Instance.Name, this.ShowDataAs);
            dict.Add(Jalnora.SELDAZO.Common.PropertyDefinitions.QueryViewerProperties.OrientationProperty.Instance.Name, this.Orientation);
            dict.Add(Jalnora.SELDAZO.Common.PropertyDefinitions.QueryViewerProperties.IncludeTrendProperty.Instance.Name, this.IncludeTrend);
            dict.Add(Jalnora.SELDAZO.Common.PropertyDefinitions.QueryViewerProperties.TrendPeriodProperty.Instance.Name, this.TrendPeriod);
            dict.Add(Jalnora.SELDAZO.Common.PropertyDefinitions.QueryViewerProperties.IncludeSparklineProperty.Instance.Name, this.IncludeSparkline);
            dict.Add(Jalnora.SELDAZO.Common.PropertyDefinitions.QueryViewerProperties.IncludeMaxAndMinProperty.Instance.Name, this.IncludeMaxAndMin);
            dict.Add(Jalnora.SELDAZO.Common.PropertyDefinitions.QueryViewerProperties.MapTypeProperty.Instance.Name, this.MapType);


            // Height and Width are always added as raw strings, whatever the AutoResize setting.
            dict.Add("Height", this.Height);
            dict.Add("Width", this.Width);

            // Title reaches only this dictionary, never the gxQueryViewer tag. A whitespace-only
            // title is skipped.
            if (!string.IsNullOrWhiteSpace(this.Title))
                dict.Add("Title", this.Title);
            // Sent only in the abstract form and always added.
            dict.Add("XAxisIntersectionAtZero", this.XAxisIntersectionAtZero);
            // An empty title is omitted, but a title of a single space passes this check and is
            // added.
            if (!string.IsNullOrEmpty(this.XAxisTitle))
                dict.Add("XAxisTitle", this.XAxisTitle);
            if (!string.IsNullOrEmpty(this.YAxisTitle))
                dict.Add("YAxisTitle", this.YAxisTitle);




            // PageSize is added as its stored string, not converted to a number.
            dict.Add("PageSize", this.PageSize);
            dict.Add("ExportToPDF", this.ExportToPDF);
            dict.Add("RememberLayout", this.RememberLayout);

            dict.Add("DisableColumnSort", this.DisableColumnSort);
            dict.Add("ShowValues", this.ShowValues);
            dict.Add("AutoResize", this.AutoResize);
            // AutoResizeType is added only here; the tag string carries AutoResize alone.
            dict.Add("AutoResizeType", this.AutoResizeType);
            dict.Add("Paging", this.Paging);
            dict.Add("ExportToXML", this.ExportToXML);
            dict.Add("ExportToHTML", this.ExportToHTML);
            dict.Add("ExportToXLS", this.ExportToXLS);
            dict.Add("ExportToXLSX", this.ExportToXLSX);
            dict.Add("AllowChangeAxesOrder", this.AllowChangeAxesOrder);

            // The KB object is resolved against the web form part's model. If the reference cannot
            // be resolved, query is null and ObjectName is not added.
            if (this.Object != null)
            {
                KBObject query = this.Object.GetKBObject(webFormPart.Model);
                dict.Add("Object", this.Object.ToString());
                if (query != null)
                    dict.Add("ObjectName", query.Name);
            }
            // Enum settings are stored as enum objects, whereas the tag path converts them to
            // strings.
            dict.Add("XAxisLabels", this.XAxisLabels);
            // ChartType goes in as the enum value, not as the display strings from the tag switch.
            // PlotSeries is added only in this dictionary.
            dict.Add("ChartType", this.ChartType);
            dict.Add("PlotSeries", this.PlotSeries);
            dict.Add("ShowDataLabelsIn", this.ShowDataLabelsIn);

            dict.Add(Jalnora.SELDAZO.Common.PropertyDefinitions.QueryViewerProperties.OutputTypeProperty.Instance.Name, this.OutputType);
            // Region is added only for Map output. A Continent region then adds Continent, a
            // Country region adds a country code, and any other region, such as World, adds
            // neither.
            if (this.OutputType == Genexus.Common.Properties.QueryObjectPropertiesObject.OutputType_Enum.Map)
            {
                dict.Add("Region", Region);
                if (Region == Genexus.Common.Properties.QueryObjectPropertiesObject.Region_Enum.Continent)
                {
                    dict.Add("Continent", this.Continent);
                }
                else if (Region == Genexus.Common.Properties.QueryObjectPropertiesObject.Region_Enum.Country)
                {
                    // GetCountryCode returns null when no constant matches. The entry is still
                    // added, because a Dictionary accepts null values.
                    dict.Add("Country", this.GetCountryCode(this.Country));
                }
            }

            // Unlike the tag, the reference uses a raw "&" with no XML escaping, so a variable
            // name N becomes "&N".
            dict.Add("Axes", "&" + this.GetVariableNameFromId("Axes"));
            dict.Add("DragAndDropData", "&" + this.GetVariableNameFromId("DragAndDropData"));
            dict.Add("FilterChangedData", "&" + this.GetVariableNameFromId("FilterChangedData"));
            dict.Add("ItemClickData", "&" + this.GetVariableNameFromId("ItemClickData"));
            dict.Add("ItemCollapseData", "&" + this.GetVariableNameFromId("ItemCollapseData"));
            dict.Add("ItemDoubleClickData", "&" + this.GetVariableNameFromId("ItemDoubleClickData"));
            dict.Add("ItemExpandData", "&" + this.GetVariableNameFromId("ItemExpandData"));
            dict.Add("Parameters", "&" + this.GetVariableNameFromId("Parameters"));
            // All keys are added unconditionally except AutoRefreshGroup, Title, the axis titles,
            // ObjectName, Object and the map-specific entries.
            return dict;

        }


        // Finds the country code for an enum value by reflection over the public fields of
        // Country_Values. It matches a constant (IsLiteral and not IsInitOnly) whose field name
        // equals the enum member's name, and the first match wins. Every "id_" in the value is
        // removed, so a constant holding "id_XY" yields "XY". Returns null when no field matches.
        private string GetCountryCode(Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.Country_Enum countryEnum)
        {
            string country = (from x in typeof(Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.Country_Values).GetFields()
                where (x.IsLiteral && (!x.IsInitOnly) && (x.Name == countryEnum.ToString()))
                select (string)x.GetValue(null)).FirstOrDefault();
            // A missing match leaves country null from FirstOrDefault and is passed back as null
            // rather than raising.
            if (country != null)
                return country.Replace("id_", "");
            else
                return null;
        }
        #endregion

        #region Interface Implementation

        /// <summary>
        /// Gets the variables to generate
        /// </summary>
        /// <param name="varPart"></param>
        /// <returns></returns>
        IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varPart)
        {
            // This is an iterator, so nothing runs until the caller enumerates it. Each step
            // creates a variable in the web panel's Variables collection, types it with
            // DataType.ParseInto using a type name, and pairs it with an id. That id is the one
            // GetVariableNameFromId later resolves.
            WebPanel webForm = varPart.KBObject as WebPanel;

            // A fresh Variable is built before each yield, so every FormVariable owns its own
            // instance even though the local is reused.
            Variable variable = new Variable(webForm.Variables);
            DataType.ParseInto(webForm.Model, "QueryViewerDragAndDropData", variable);
            yield return new FormVariable(variable, "DragAndDropData");

            variable = new Variable(webForm.Variables);
            DataType.ParseInto(webForm.Model, "QueryViewerItemExpandData", variable);
            yield return new FormVariable(variable, "ItemExpandData");

            variable = new Variable(webForm.Variables);
            DataType.ParseInto(webForm.Model, "QueryViewerItemCollapseData", variable);
            yield return new FormVariable(variable, "ItemCollapseData");

            variable = new Variable(webForm.Variables);
            DataType.ParseInto(webForm.Model, "QueryViewerFilterChangedData", variable);
            yield return new FormVariable(variable, "FilterChangedData");

            variable = new Variable(webForm.Variables);
            DataType.ParseInto(webForm.Model, "QueryViewerItemClickData", variable);
            yield return new FormVariable(variable, "ItemClickData");

            variable = new Variable(webForm.Variables);
            DataType.ParseInto(webForm.Model, "QueryViewerItemDoubleClickData", variable);
            yield return new FormVariable(variable, "ItemDoubleClickData");

            variable = new Variable(webForm.Variables);
            // Axes and Parameters are the variables bound in both outputs. Axis and Parameter,
            // typed from dotted names below, are produced here only.
            DataType.ParseInto(webForm.Model, "QueryViewerAxes", variable);
            yield return new FormVariable(variable, "Axes");

            variable = new Variable(webForm.Variables);
            // The type is given as a dotted name string, which ParseInto resolves against the
            // model.
            DataType.ParseInto(webForm.Model, "QueryViewerAxes.Axis", variable);
            yield return new FormVariable(variable, "Axis");

            variable = new Variable(webForm.Variables);
            DataType.ParseInto(webForm.Model, "QueryViewerParameters", variable);
            yield return new FormVariable(variable, "Parameters");

            variable = new Variable(webForm.Variables);
            DataType.ParseInto(webForm.Model, "QueryViewerParameters.Parameter", variable);
            yield return new FormVariable(variable, "Parameter");
        }
        /// <summary>
        /// Indicate when some properties are visible or invisible in ObjectExplorer.
        /// </summary>
        /// <param name="propertyName"></param>
        /// <param name="propertyBag"></param>
        /// <returns></returns>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {

            // Names with no case here are always visible. Width and Height read AutoResize from
            // this node but read the resize type from the supplied property bag.
            switch (propertyName)
            {
                // While auto-resize is off, Width is always shown. Once it is on, Width shows only
                // for the Vertical resize type; for example, a Horizontal type hides Width and
                // shows Height.
                case "Width":
                    if (!this.AutoResize)
                        return true;
                    else
                        return QueryViewerAutoResizeTypeProperty.Instance.GetValue(propertyBag) == QueryViewerAutoResizeType.Vertical;
                case "Height":
                    if (!this.AutoResize)
                        return true;
                    else
                        return QueryViewerAutoResizeTypeProperty.Instance.GetValue(propertyBag) == QueryViewerAutoResizeType.Horizontal;
                case "Region":
                    // Seleccionables solo en caso de que sea Mapa
                    return OutputType == Genexus.Common.Properties.QueryObjectPropertiesObject.OutputType_Enum.Map;
                // Country is shown only for Map output with a Country region, and Continent only
                // for Map output with a Continent region, matching the entries
                // GetQueryPropertiesAbstract adds.
                case "Country":
                    if (OutputType == Genexus.Common.Properties.QueryObjectPropertiesObject.OutputType_Enum.Map)
                        return Region == Genexus.Common.Properties.QueryObjectPropertiesObject.Region_Enum.Country;
                    else return false;
                case "Continent":
                    if (OutputType == Genexus.Common.Properties.QueryObjectPropertiesObject.OutputType_Enum.Map)
                        return Region == Genexus.Common.Properties.QueryObjectPropertiesObject.Region_Enum.Continent;
                    else return false;
                // ChartType is visible for any output type other than Map, PivotTable and Table,
                // so a newly added output type shows it by default.
                case "ChartType":
                    return OutputType != Genexus.Common.Properties.QueryObjectPropertiesObject.OutputType_Enum.Map &&
                           OutputType != Genexus.Common.Properties.QueryObjectPropertiesObject.OutputType_Enum.PivotTable &&
                           OutputType != Genexus.Common.Properties.QueryObjectPropertiesObject.OutputType_Enum.Table;
                // Every other property, including PlotSeries and the export flags, stays visible.
                default:
                    return true;
            }
        }
        #endregion

        /// <summary>
        /// Gets the help page for this node.
        /// </summary>
        /// <returns>The help page for this node.</returns>
        public override int GetHelpPageId()
        {
            // Returns a fixed help page id, independent of the node's settings.
            return 20183;
        }
    }
}
