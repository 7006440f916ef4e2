/*
 * Describes a query viewer control placed on a web panel in the designer, and turns its settings
 * into markup for that panel. Every setting is kept in the node's property bag under a key equal
 * to the property's own name, through GetPropertyValue and SetPropertyValue. GetWebForm renders
 * the settings as one self-closing gxQueryViewer element built by GetUserControlProperties.
 * GetAbstractWebForm collects them into a dictionary built by GetQueryPropertiesAbstract and
 * passes it to WebLayoutHelper.UserControl. Both outputs bind the control's event and axis data to
 * the panel variables that GetVariables creates, and they look those variables up by the same ids
 * the VariableDef attributes declare. IsVisibleProperty hides chart and map options in the
 * designer, depending on Type and Region.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.Genexus.Common.Parts;
    using Jalnora.Common.Properties;
    using Jalnora.Architecture.Common.Objects;
    using Jalnora.Architecture.Common.Descriptors;
    using Jalnora.SELDAZO.Common.Attributes;
    using Jalnora.SELDAZO.Common.Helpers;
    using Jalnora.GXplorer.Common.Objects;
    using Jalnora.Genexus.Common;
    using Jalnora.Genexus.Common.Objects;
    using Jalnora.Genexus.Common.Types;
    using Jalnora.Genexus.Common.Resolvers;
    using System.Drawing;
    using Jalnora.SELDAZO.ObjectDesigner.Interop.InterfaceGenerator;
    using Jalnora.Genexus.Common.Properties;
    using CategoryAttribute = System.ComponentModel.CategoryAttribute;
    using DefaultValueAttribute = System.ComponentModel.DefaultValueAttribute;

    // Each VariableDef declares a panel variable slot whose default id is built from InternalName,
    // so a control named "Sales" gets "Sales_Axes", "Sales_Parameters" and so on. ControlDef
    // likewise gives the control id "QueryViewer_Sales". The ten VariableDef names match, one for
    // one, the second argument of the ten FormVariable objects that GetVariables yields. Eight of
    // them are also bound in the markup. Axis and Parameter are declared and created but bound to
    // no attribute in either output.
    [NodeDefinition("QueryViewer", false, "LanviRa.Resources.Icons, QueryViewer", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
    [VariableDef("Axis", VariableVisibilityType_Enum.Visible, VariableEditInPlace = false, VariableIdDefaultValueFormat = "{InternalName}_Axis")]
    [VariableDef("Axes", VariableVisibilityType_Enum.Visible, VariableEditInPlace = false, VariableIdDefaultValueFormat = "{InternalName}_Axes")]
    [VariableDef("Parameters", VariableVisibilityType_Enum.Visible, VariableEditInPlace = false, VariableIdDefaultValueFormat = "{InternalName}_Parameters")]
    [VariableDef("ItemClickData", VariableVisibilityType_Enum.Visible, VariableEditInPlace = false, VariableIdDefaultValueFormat = "{InternalName}_ItemClickData")]
    [VariableDef("ItemExpandData", VariableVisibilityType_Enum.Visible, VariableEditInPlace = false, VariableIdDefaultValueFormat = "{InternalName}_ItemExpandData")]
    [VariableDef("DragAndDropData", VariableVisibilityType_Enum.Visible, VariableEditInPlace = false, VariableIdDefaultValueFormat = "{InternalName}_DragAndDropData")]
    [VariableDef("Parameter", VariableVisibilityType_Enum.Visible, VariableEditInPlace = false, VariableIdDefaultValueFormat = "{InternalName}_Parameter")]
    [VariableDef("FilterChangedData", VariableVisibilityType_Enum.Visible, VariableEditInPlace = false, VariableIdDefaultValueFormat = "{InternalName}_FilterChangedData")]
    [VariableDef("ItemCollapseData", VariableVisibilityType_Enum.Visible, VariableEditInPlace = false, VariableIdDefaultValueFormat = "{InternalName}_ItemCollapseData")]
    [VariableDef("ItemDoubleClickData", VariableVisibilityType_Enum.Visible, VariableEditInPlace = false, VariableIdDefaultValueFormat = "{InternalName}_ItemDoubleClickData")]
    [ControlDef("QueryViewer", ControlType_Enum.Panel, ControlVisibilityType_Enum.VisibleOnDemand, AllowNoneLocation = false,
        ControlIdDefaultValueFormat = "QueryViewer_{InternalName}")]

    public partial class QueryViewerNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, INodeIsVisibleProperty
    {
        #region Properties
        // Falls back to the base caption while InternalName is null or empty, so a freshly dropped
        // control that has no name yet still shows a caption.
        public override string InternalCaption
        {
            get
            {
                return string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName;
            }
        }

        // GetWebForm writes this value into its attribute as it stands. The abstract dictionary
        // gets an AutoRefreshGroup entry only when the value is non-empty.
        [NodePropertyDefinition]
        [DefaultValue("")]
        [Category("General")]
        public string AutoRefreshGroup
        {
            get
            {
                return GetPropertyValue<string>("AutoRefreshGroup");
            }
            set
            {
                this.SetPropertyValue("AutoRefreshGroup", value);
            }
        }

        // KBObjectReferenceSettings limits the pick to QueryObject references. When this is null,
        // both outputs leave out Object and ObjectName. When it is set, the reference is resolved
        // against the web form part's model to read the object's Name.
        [NodePropertyDefinition]
        [DefaultValue("")]
        [Category("Data Bindings")]
        [KBObjectReferenceSettings(typeof(QueryObject))]
        public KBObjectReference Object
        {
            get
            {
                return GetPropertyValue<KBObjectReference>("Object");
            }
            set
            {
                this.SetPropertyValue("Object", value);
            }
        }

        // Like every boolean below, this is written as the literal text "True" or "False" in both
        // outputs, never as a bare flag.
        [NodePropertyDefinition]
        [DefaultValue("false")]
        [Category("Data Bindings")]
        public bool UseCache
        {
            get
            {
                return GetPropertyValue<bool>("UseCache");
            }
            set
            {
                this.SetPropertyValue("UseCache", value);
            }
        }

        [NodePropertyDefinition]
        [DefaultValue("false")]
        [Category("Appearance")]
        public bool ShrinkToFit
        {
            get
            {
                return GetPropertyValue<bool>("ShrinkToFit");
            }
            set
            {
                this.SetPropertyValue("ShrinkToFit", value);
            }
        }

        [NodePropertyDefinition]
        [DefaultValue("false")]
        [Category("Appearance")]
        public bool AutoResize
        {
            get
            {
                return GetPropertyValue<bool>("AutoResize");
            }
            set
            {
                this.SetPropertyValue("AutoResize", value);
            }
        }

        // Kept as a string and checked by MeasureValidResolver. Whatever text passes that check
        // goes to both outputs unchanged, so the default "580" is emitted as Width="580".
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [DefaultValue("580")]
        [Category("Appearance")]
        public string Width
        {
            get
            {
                return GetPropertyValue<string>("Width");
            }
            set
            {
                this.SetPropertyValue("Width", value);
            }
        }

        // Same handling as Width, with a default of "470".
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [DefaultValue("470")]
        [Category("Appearance")]
        public string Height
        {
            get
            {
                return GetPropertyValue<string>("Height");
            }
            set
            {
                this.SetPropertyValue("Height", value);
            }
        }

        [NodePropertyDefinition]
        [DefaultValue("false")]
        [Category("Appearance")]
        public bool HideMeasuresPropertiesBox
        {
            get
            {
                return GetPropertyValue<bool>("HideMeasuresPropertiesBox");
            }
            set
            {
                this.SetPropertyValue("HideMeasuresPropertiesBox", value);
            }
        }

        // Has no DefaultValue. Each output maps it to its own wording: display labels such as
        // "Values only" in the element attribute, and enum member names such as
        // "OnlyValuesSelector" in the abstract dictionary.
        [NodePropertyDefinition]
        [Category("Appearance")]
        public AxesSelectorsEnum AxesSelectors
        {
            get
            {
                return GetPropertyValue<AxesSelectorsEnum>("AxesSelectors");
            }
            set
            {
                this.SetPropertyValue("AxesSelectors", value);
            }
        }

        [NodePropertyDefinition]
        [DefaultValue("false")]
        [Category("Appearance")]
        public bool DisableExpandCollapse
        {
            get
            {
                return GetPropertyValue<bool>("DisableExpandCollapse");
            }
            set
            {
                this.SetPropertyValue("DisableExpandCollapse", value);
            }
        }

        [NodePropertyDefinition]
        [DefaultValue("false")]
        [Category("Appearance")]
        public bool AllowChangeAxesOrder
        {
            get
            {
                return GetPropertyValue<bool>("AllowChangeAxesOrder");
            }
            set
            {
                this.SetPropertyValue("AllowChangeAxesOrder", value);
            }
        }

        [NodePropertyDefinition]
        [DefaultValue("false")]
        [Category("Appearance")]
        public bool DisableColumnSort
        {
            get
            {
                return GetPropertyValue<bool>("DisableColumnSort");
            }
            set
            {
                this.SetPropertyValue("DisableColumnSort", value);
            }
        }

        // Passed through unchanged. The default "Verdana" applies while no value has been set.
        [NodePropertyDefinition]
        [DefaultValue("Verdana")]
        [Category("Appearance/Font")]
        public string FontFamily
        {
            get
            {
                return GetPropertyValue<string>("FontFamily");
            }
            set
            {
                this.SetPropertyValue("FontFamily", value);
            }
        }

        // Validated like Width. The default "11" is emitted as the text "11", with no unit added.
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [DefaultValue("11")]
        [Category("Appearance/Font")]
        public string FontSize
        {
            get
            {
                return GetPropertyValue<string>("FontSize");
            }
            set
            {
                this.SetPropertyValue("FontSize", value);
            }
        }

        // Both outputs write Color.Name. A named color such as Black gives "Black", while a color
        // built from ARGB components gives its hex form, for example "ff336699".
        [NodePropertyDefinition]
        [DefaultValue("Black")]
        [Category("Appearance/Font")]
        public Color FontColor
        {
            get
            {
                return GetPropertyValue<Color>("FontColor");
            }
            set
            {
                this.SetPropertyValue("FontColor", value);
            }
        }

        // GetWebForm passes this through SecurityElement.Escape before writing it into an
        // attribute. The abstract dictionary stores the raw text.
        [NodePropertyDefinition]
        [DefaultValue("")]
        [Category("Export")]
        public string ExportHeader
        {
            get
            {
                return GetPropertyValue<string>("ExportHeader");
            }
            set
            {
                this.SetPropertyValue("ExportHeader", value);
            }
        }

        // Written under the attribute and dictionary key ExportHeaderHeight in both outputs, not
        // under its own property name.
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [DefaultValue("0")]
        [Category("Export")]
        public string ExportHeaderSize
        {
            get
            {
                return GetPropertyValue<string>("ExportHeaderSize");
            }
            set
            {
                this.SetPropertyValue("ExportHeaderSize", value);
            }
        }

        // The export flags declare their default as the bool true rather than the string "true"
        // used by the other boolean properties.
        [NodePropertyDefinition]
        [DefaultValue(true)]
        [Category("Export")]
        public bool ExportToXML
        {
            get
            {
                return GetPropertyValue<bool>("ExportToXML");
            }
            set
            {
                this.SetPropertyValue("ExportToXML", value);
            }
        }

        [NodePropertyDefinition]
        [DefaultValue(true)]
        [Category("Export")]
        public bool ExportToHTML
        {
            get
            {
                return GetPropertyValue<bool>("ExportToHTML");
            }
            set
            {
                this.SetPropertyValue("ExportToHTML", value);
            }
        }

        [NodePropertyDefinition]
        [DefaultValue(true)]
        [Category("Export")]
        public bool ExportToXLS
        {
            get
            {
                return GetPropertyValue<bool>("ExportToXLS");
            }
            set
            {
                this.SetPropertyValue("ExportToXLS", value);
            }
        }

        [NodePropertyDefinition]
        [DefaultValue(true)]
        [Category("Export")]
        public bool ExportToXLSX
        {
            get
            {
                return GetPropertyValue<bool>("ExportToXLSX");
            }
            set
            {
                this.SetPropertyValue("ExportToXLSX", value);
            }
        }

        [NodePropertyDefinition]
        [DefaultValue(true)]
        [Category("Export")]
        public bool ExportToPDF
        {
            get
            {
                return GetPropertyValue<bool>("ExportToPDF");
            }
            set
            {
                this.SetPropertyValue("ExportToPDF", value);
            }
        }

        // Has no DefaultValue. It drives IsVisibleProperty for ChartType and the map options. It
        // is written as its enum member name in both outputs, and only the abstract output adds
        // the map settings, and only when this is Map.
        [NodePropertyDefinition]
        [Category("Output")]
        public TypeEnum Type
        {
            get
            {
                return GetPropertyValue<TypeEnum>("Type");
            }
            set
            {
                this.SetPropertyValue("Type", value);
            }
        }

        // IsVisibleProperty hides this whenever Type is PivotTable, Table or Map. Both outputs
        // still write a ChartType value whenever the stored value matches a case in their switch.
        [NodePropertyDefinition]
        [Category("Output")]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Type")]
        public ChartTypeEnum ChartType
        {
            get
            {
                return GetPropertyValue<ChartTypeEnum>("ChartType");
            }
            set
            {
                this.SetPropertyValue("ChartType", value);
            }
        }

        // Stored under the lower-case key "xAxisTitle" but emitted as XAxisTitle. It is escaped in
        // GetWebForm and left out of the abstract dictionary when empty. yAxisTitle behaves the
        // same way.
        [NodePropertyDefinition]
        [Category("Output")]
        public string xAxisTitle
        {
            get
            {
                return GetPropertyValue<string>("xAxisTitle");
            }
            set
            {
                this.SetPropertyValue("xAxisTitle", value);
            }
        }

        [NodePropertyDefinition]
        [Category("Output")]
        public string yAxisTitle
        {
            get
            {
                return GetPropertyValue<string>("yAxisTitle");
            }
            set
            {
                this.SetPropertyValue("yAxisTitle", value);
            }
        }

        // Mapped to two vocabularies: "AdobeFlashPlayer" or "JavaScript" for the element, and
        // "flash" or "htmlandjs" for the abstract dictionary. The pivots-and-tables renderer below
        // uses the same mapping.
        [NodePropertyDefinition]
        [Category("Output")]
        public QueryRenderEnum PreferredRendererForQueryViewerCharts
        {
            get
            {
                return GetPropertyValue<QueryRenderEnum>("PreferredRendererForQueryViewerCharts");
            }
            set
            {
                this.SetPropertyValue("PreferredRendererForQueryViewerCharts", value);
            }
        }

        [NodePropertyDefinition]
        [Category("Output")]
        public QueryRenderEnum PreferredRendererForQueryViewerPivotsAndTables
        {
            get
            {
                return GetPropertyValue<QueryRenderEnum>("PreferredRendererForQueryViewerPivotsAndTables");
            }
            set
            {
                this.SetPropertyValue("PreferredRendererForQueryViewerPivotsAndTables", value);
            }
        }

        [NodePropertyDefinition]
        [DefaultValue(true)]
        [Category("Output")]
        public bool Paging
        {
            get
            {
                return GetPropertyValue<bool>("Paging");
            }
            set
            {
                this.SetPropertyValue("Paging", value);
            }
        }

        // A string checked by MeasureValidResolver, default "10". It is emitted unchanged as
        // PageSize in both outputs.
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [DefaultValue("10")]
        [Category("Output")]
        public string PageSize
        {
            get
            {
                return GetPropertyValue<string>("PageSize");
            }
            set
            {
                this.SetPropertyValue("PageSize", value);
            }
        }

        // Written as its enum member name in both outputs, with no translation table.
        [NodePropertyDefinition]
        [Category("Output")]
        public XAxisLabelsEnum XAxisLabels
        {
            get
            {
                return GetPropertyValue<XAxisLabelsEnum>("XAxisLabels");
            }
            set
            {
                this.SetPropertyValue("XAxisLabels", value);
            }
        }

        [NodePropertyDefinition]
        [DefaultValue(true)]
        [Category("Output")]
        public bool ShowValues
        {
            get
            {
                return GetPropertyValue<bool>("ShowValues");
            }
            set
            {
                this.SetPropertyValue("ShowValues", value);
            }
        }

        // The None value adds nothing to either output. ColumnsArea and RowsArea become a
        // ShowDataLabelsIn value of "Columns" or "Rows".
        [NodePropertyDefinition]
        [Category("Output")]
        public ShowDataLabelsEnum ShowDataLabels
        {
            get
            {
                return GetPropertyValue<ShowDataLabelsEnum>("ShowDataLabels");
            }
            set
            {
                this.SetPropertyValue("ShowDataLabels", value);
            }
        }

        [NodePropertyDefinition]
        [DefaultValue(true)]
        [Category("State management")]
        public bool RememberLayout
        {
            get
            {
                return GetPropertyValue<bool>("RememberLayout");
            }
            set
            {
                this.SetPropertyValue("RememberLayout", value);
            }
        }

        // Read only by GetQueryPropertiesAbstract, and only when Type is Map. The element markup
        // never carries it.
        [NodePropertyDefinition]
        [DefaultValue(QueryObjectPropertiesObject.MapType_Enum.MapType_Choropleth)]
        [Category("Map options")]
        [BaseDesignerNodeVisibleResolver("Type")]
        public QueryObjectPropertiesObject.MapType_Enum MapType
        {
            get
            {
                return GetPropertyValue<QueryObjectPropertiesObject.MapType_Enum>("MapType");
            }
            set
            {
                this.SetPropertyValue("MapType", value);
            }
        }

        // The default is given as a numeric cast to Region_Enum, not as a named member. When Type
        // is Map, the chosen region decides whether Continent, Country or neither is added to the
        // abstract dictionary.
        [NodePropertyDefinition]
        [DefaultValue((QueryObjectPropertiesObject.Region_Enum)2)]
        [Category("Map options")]
        [BaseDesignerNodeVisibleResolver("Type")]
        public QueryObjectPropertiesObject.Region_Enum Region
        {
            get
            {
                return GetPropertyValue<QueryObjectPropertiesObject.Region_Enum>("Region");
            }
            set
            {
                this.SetPropertyValue("Region", value);
            }
        }

        // The resolver argument names both Type and Region, matching IsVisibleProperty, which
        // shows this only for a Map with Region_Countries. It is emitted as a code from
        // GetCountryCode, not as its enum name.
        [NodePropertyDefinition]
        [DefaultValue(QueryObjectPropertiesObject.Country_Enum.Any)]
        [Category("Map options")]
        [BaseDesignerNodeVisibleResolver("Type:Region")]
        public QueryObjectPropertiesObject.Country_Enum Country
        {
            get
            {
                return GetPropertyValue<QueryObjectPropertiesObject.Country_Enum>("Country");
            }
            set
            {
                this.SetPropertyValue("Country", value);
            }
        }

        // Shown and emitted only for a Map whose Region is Region_Continents. It is written as its
        // enum member name.
        [NodePropertyDefinition]
        [DefaultValue(QueryObjectPropertiesObject.Continent_Enum.Any)]
        [Category("Map options")]
        [BaseDesignerNodeVisibleResolver("Type:Region")]
        public QueryObjectPropertiesObject.Continent_Enum Continent
        {
            get
            {
                return GetPropertyValue<QueryObjectPropertiesObject.Continent_Enum>("Continent");
            }
            set
            {
                this.SetPropertyValue("Continent", value);
            }
        }
        #endregion

        #region IWebFormGenerator members
        // Wraps the attribute string in a self-closing element, for example <gxQueryViewer
        // ControlName="..." Height="470" ... />. Each attribute pair ends in a space, so the
        // element closes with a double space before "/>".
        public string GetWebForm(WebFormPart webFormPart)
        {
            string properties = GetUserControlProperties(webFormPart);
            return string.Format(@"<gxQueryViewer {0} />", properties);
        }

        // Builds the attribute list in a fixed order, one name="value" pair per AppendFormat. Only
        // the two axis titles and ExportHeader are run through SecurityElement.Escape, which turns
        // a title such as A & B into A &amp; B. Every other value is written as it stands.
        // Optional attributes (Object, ChartType, ShowAxesSelectors, ShowDataLabelsIn) are simply
        // left out when their case does not apply.
        private string GetUserControlProperties(WebFormPart webFormPart)
        {
            StringBuilder stringBuilder = new StringBuilder();
            // The control id "QueryViewer" is the one declared in ControlDef, and it resolves to
            // the name the panel gives this control instance.
            stringBuilder.AppendFormat("ControlName=\"{0}\" ", this.GetControlNameFromId("QueryViewer"));
            stringBuilder.AppendFormat("Height=\"{0}\" ", this.Height);
            stringBuilder.AppendFormat("Width=\"{0}\" ", this.Width);
            stringBuilder.AppendFormat("FontFamily=\"{0}\" ", this.FontFamily);
            stringBuilder.AppendFormat("FontSize=\"{0}\" ", this.FontSize);
            stringBuilder.AppendFormat("FontColor=\"{0}\" ", this.FontColor.Name);
            stringBuilder.AppendFormat("XAxisTitle=\"{0}\" ", System.Security.SecurityElement.Escape(this.xAxisTitle));
            stringBuilder.AppendFormat("YAxisTitle=\"{0}\" ", System.Security.SecurityElement.Escape(this.yAxisTitle));
            stringBuilder.AppendFormat("AutoRefreshGroup=\"{0}\" ", this.AutoRefreshGroup);
            stringBuilder.AppendFormat("PageSize=\"{0}\" ", this.PageSize);
            stringBuilder.AppendFormat("ExportHeader=\"{0}\" ", System.Security.SecurityElement.Escape(this.ExportHeader));
            // Booleans are spelled "True" or "False" explicitly through a conditional rather than
            // relying on formatting.
            stringBuilder.AppendFormat("HideMeasuresPropertiesBox=\"{0}\" ", this.HideMeasuresPropertiesBox ? "True" : "False");
            stringBuilder.AppendFormat("ExportToPDF=\"{0}\" ", this.ExportToPDF ? "True" : "False");
            stringBuilder.AppendFormat("UseCache=\"{0}\" ", this.UseCache ? "True" : "False");
            stringBuilder.AppendFormat("RememberLayout=\"{0}\" ", this.RememberLayout ? "True" : "False");
            stringBuilder.AppendFormat("DisableExpandCollapse=\"{0}\" ", this.DisableExpandCollapse ? "True" : "False");
            stringBuilder.AppendFormat("DisableColumnSort=\"{0}\" ", this.DisableColumnSort ? "True" : "False");
            stringBuilder.AppendFormat("ShowValues=\"{0}\" ", this.ShowValues ? "True" : "False");
            stringBuilder.AppendFormat("AutoResize=\"{0}\" ", this.AutoResize ? "True" : "False");
            stringBuilder.AppendFormat("Paging=\"{0}\" ", this.Paging ? "True" : "False");
            stringBuilder.AppendFormat("ExportToXML=\"{0}\" ", this.ExportToXML ? "True" : "False");
            stringBuilder.AppendFormat("ExportToHTML=\"{0}\" ", this.ExportToHTML ? "True" : "False");
            stringBuilder.AppendFormat("ExportToXLS=\"{0}\" ", this.ExportToXLS ? "True" : "False");
            stringBuilder.AppendFormat("ExportToXLSX=\"{0}\" ", this.ExportToXLSX ? "True" : "False");
            stringBuilder.AppendFormat("ShrinkToFit=\"{0}\" ", this.ShrinkToFit ? "True" : "False");
            // Object is checked for null before it is resolved against webFormPart.Model. The
            // Object attribute receives the reference's string form, and ObjectName receives the
            // resolved object's Name.
            if (this.Object != null)
            {
                KBObject queryObject = this.Object.GetKBObject(webFormPart.Model);
                stringBuilder.AppendFormat("Object=\"{0}\" ", Object);
                stringBuilder.AppendFormat("ObjectName=\"{0}\" ", queryObject.Name);
            }
            // Event and axis data are bound to the panel variables declared in VariableDef. The
            // "&" prefix marks a variable reference and is written as "&amp;" because it sits
            // inside a markup attribute value.
            stringBuilder.AppendFormat("Axes=\"&amp;{0}\" ", this.GetVariableNameFromId("Axes"));
            stringBuilder.AppendFormat("DragAndDropData=\"&amp;{0}\" ", this.GetVariableNameFromId("DragAndDropData"));
            stringBuilder.AppendFormat("FilterChangedData=\"&amp;{0}\" ", this.GetVariableNameFromId("FilterChangedData"));
            stringBuilder.AppendFormat("ItemClickData=\"&amp;{0}\" ", this.GetVariableNameFromId("ItemClickData"));
            stringBuilder.AppendFormat("ItemCollapseData=\"&amp;{0}\" ", this.GetVariableNameFromId("ItemCollapseData"));
            stringBuilder.AppendFormat("ItemDoubleClickData=\"&amp;{0}\" ", this.GetVariableNameFromId("ItemDoubleClickData"));
            stringBuilder.AppendFormat("ItemExpandData=\"&amp;{0}\" ", this.GetVariableNameFromId("ItemExpandData"));
            stringBuilder.AppendFormat("Parameters=\"&amp;{0}\" ", this.GetVariableNameFromId("Parameters"));
            // ExportHeaderSize is emitted under the name ExportHeaderHeight, and XAxisLabels as
            // its enum member name.
            stringBuilder.AppendFormat("AllowChangeAxesOrder=\"{0}\" ", this.AllowChangeAxesOrder ? "True" : "False");
            stringBuilder.AppendFormat("ExportHeaderHeight=\"{0}\" ", this.ExportHeaderSize);
            stringBuilder.AppendFormat("XAxisLabels=\"{0}\" ", this.XAxisLabels.ToString());
            // Translates the chart enum into display wording with spaces, for example
            // StackedColumn3D gives "Stacked column 3D". The two combined types write "&amp;"
            // because the ampersand sits inside an attribute value. A value that has no case here
            // produces no ChartType attribute.
            switch (this.ChartType)
            {
                case ChartTypeEnum.Bar:
                    stringBuilder.Append("ChartType=\"Bar\" ");
                    break;
                case ChartTypeEnum.StackedBar:
                    stringBuilder.Append("ChartType=\"Stacked bar\" ");
                    break;
                case ChartTypeEnum.Column:
                    stringBuilder.Append("ChartType=\"Column\" ");
                    break;
                case ChartTypeEnum.StackedColumn:
                    stringBuilder.Append("ChartType=\"Stacked column\" ");
                    break;
                case ChartTypeEnum.Area:
                    stringBuilder.Append("ChartType=\"Area\" ");
                    break;
                case ChartTypeEnum.StackedArea:
                    stringBuilder.Append("ChartType=\"Stacked area\" ");
                    break;
                case ChartTypeEnum.Line:
                    stringBuilder.Append("ChartType=\"Line\" ");
                    break;
                case ChartTypeEnum.Timeline:
                    stringBuilder.Append("ChartType=\"Timeline\" ");
                    break;
                case ChartTypeEnum.Pie:
                    stringBuilder.Append("ChartType=\"Pie\" ");
                    break;
                case ChartTypeEnum.Pie3D:
                    stringBuilder.Append("ChartType=\"Pie3D\" ");
                    break;
                case ChartTypeEnum.Column3D:
                    stringBuilder.Append("ChartType=\"Column 3D\" ");
                    break;
                case ChartTypeEnum.StackedColumn3D:
                    stringBuilder.Append("ChartType=\"Stacked column 3D\" ");
                    break;
                case ChartTypeEnum.Doughnut:
                    stringBuilder.Append("ChartType=\"Doughnut\" ");
                    break;
                case ChartTypeEnum.Funnel:
                    stringBuilder.Append("ChartType=\"Funnel\" ");
                    break;
                case ChartTypeEnum.ColumnLine:
                    stringBuilder.Append("ChartType=\"Column &amp; Line\" ");
                    break;
                case ChartTypeEnum.Column3DLine:
                    stringBuilder.Append("ChartType=\"Column 3D &amp; Line\" ");
                    break;
            }

            // Writes the selector setting as a display label: BothSelectors gives "All" and
            // OnlyFunctionTypeSelector gives "Indicators only".
            switch (this.AxesSelectors)
            {
                case AxesSelectorsEnum.BothSelectors:
                    stringBuilder.Append("ShowAxesSelectors=\"All\" ");
                    break;
                case AxesSelectorsEnum.OnlyValuesSelector:
                    stringBuilder.Append("ShowAxesSelectors=\"Values only\" ");
                    break;
                case AxesSelectorsEnum.OnlyFunctionTypeSelector:
                    stringBuilder.Append("ShowAxesSelectors=\"Indicators only\" ");
                    break;
                case AxesSelectorsEnum.NoneSelector:
                    stringBuilder.Append("ShowAxesSelectors=\"None\" ");
                    break;
            }

            // The None case breaks without appending anything, so no ShowDataLabelsIn attribute
            // appears.
            switch (this.ShowDataLabels)
            {
                case ShowDataLabelsEnum.None:
                    break;
                case ShowDataLabelsEnum.ColumnsArea:
                    stringBuilder.Append("ShowDataLabelsIn=\"Columns\" ");
                    break;
                case ShowDataLabelsEnum.RowsArea:
                    stringBuilder.Append("ShowDataLabelsIn=\"Rows\" ");
                    break;
            }
            // Type goes out as its enum member name, and both renderer choices go through the HTML
            // vocabulary of GetValueForQueryRenderEnumHTML.
            stringBuilder.AppendFormat("Type=\"{0}\" ", this.Type.ToString());
            stringBuilder.AppendFormat("PreferredRendererForQueryViewerCharts=\"{0}\" ", GetValueForQueryRenderEnumHTML(this.PreferredRendererForQueryViewerCharts));
            stringBuilder.AppendFormat("PreferredRendererForQueryViewerPivotsAndTables=\"{0}\" ", GetValueForQueryRenderEnumHTML(this.PreferredRendererForQueryViewerPivotsAndTables));

            return stringBuilder.ToString();
        }
        #endregion

        #region IAbstractWebFormGenerator
        // Builds the property dictionary from webFormPart, then hands it to
        // WebLayoutHelper.UserControl together with the model of FormDesignerPart, the resolved
        // control name and the control type "QueryViewer".
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            Dictionary<string, Object> properties = GetQueryPropertiesAbstract(webFormPart);
            string abstractForHtml = WebLayoutHelper.UserControl(this.FormDesignerPart.Model,
                this.GetControlNameFromId("QueryViewer"), "QueryViewer", properties);
            return abstractForHtml;
        }

        // Collects the same settings as GetUserControlProperties, but as dictionary entries. The
        // titles and AutoRefreshGroup are added only when non-empty, nothing is escaped, variable
        // references use a bare "&", enum settings use member names, and the map options are added
        // when Type is Map. Dictionary.Add throws on a repeated key, so each key is added at most
        // once on every path, and each switch adds at most one entry.
        private Dictionary<string, Object> GetQueryPropertiesAbstract(WebFormPart webFormPart)
        {
            Dictionary<string, Object> result = new Dictionary<string, object>();
            result.Add("Height", this.Height);
            result.Add("Width", this.Width);
            result.Add("FontFamily", this.FontFamily);
            result.Add("FontSize", this.FontSize);
            result.Add("FontColor", this.FontColor.Name);
            // Empty or null titles are skipped, so the key is absent rather than present with an
            // empty value.
            if (!string.IsNullOrEmpty(this.xAxisTitle))
            {
                result.Add("XAxisTitle", this.xAxisTitle);
            }
            if (!string.IsNullOrEmpty(this.yAxisTitle))
            {
                result.Add("YAxisTitle", this.yAxisTitle);
            }
            if (!string.IsNullOrEmpty(this.AutoRefreshGroup))
            {
                result.Add("AutoRefreshGroup", this.AutoRefreshGroup);
            }
            result.Add("PageSize", this.PageSize);
            result.Add("ExportHeader", this.ExportHeader);
            result.Add("HideMeasuresPropertiesBox", this.HideMeasuresPropertiesBox ? "True" : "False");
            result.Add("ExportToPDF", this.ExportToPDF ? "True" : "False");
            result.Add("UseCache", this.UseCache ? "True" : "False");
            result.Add("RememberLayout", this.RememberLayout ? "True" : "False");
            result.Add("DisableExpandCollapse", this.DisableExpandCollapse ? "True" : "False");
            result.Add("DisableColumnSort", this.DisableColumnSort ? "True" : "False");
            result.Add("ShowValues", this.ShowValues ? "True" : "False");
            result.Add("AutoResize", this.AutoResize ? "True" : "False");
            result.Add("Paging", this.Paging ? "True" : "False");
            result.Add("ExportToXML", this.ExportToXML ? "True" : "False");
            result.Add("ExportToHTML", this.ExportToHTML ? "True" : "False");
            result.Add("ExportToXLS", this.ExportToXLS ? "True" : "False");
            result.Add("ExportToXLSX", this.ExportToXLSX ? "True" : "False");
            result.Add("ShrinkToFit", this.ShrinkToFit ? "True" : "False");
            result.Add("AllowChangeAxesOrder", this.AllowChangeAxesOrder ? "True" : "False");
            result.Add("ExportHeaderHeight", this.ExportHeaderSize);
            // Same null guard as the markup path. Here the reference's ToString is stored
            // explicitly, together with the resolved object's Name.
            if (this.Object != null)
            {
                KBObject queryObject = this.Object.GetKBObject(webFormPart.Model);
                result.Add("Object", this.Object.ToString());
                result.Add("ObjectName", queryObject.Name);
            }
            // The values carry a bare "&" before the variable name, unlike the "&amp;" written
            // into the element attributes. The variable ids match the FormVariable names yielded
            // by GetVariables.
            result.Add("Axes", String.Format("&{0}", this.GetVariableNameFromId("Axes")));
            result.Add("DragAndDropData", String.Format("&{0}", this.GetVariableNameFromId("DragAndDropData")));
            result.Add("FilterChangedData", String.Format("&{0}", this.GetVariableNameFromId("FilterChangedData")));
            result.Add("ItemClickData", String.Format("&{0}", this.GetVariableNameFromId("ItemClickData")));
            result.Add("ItemCollapseData", String.Format("&{0}", this.GetVariableNameFromId("ItemCollapseData")));
            result.Add("ItemDoubleClickData", String.Format("&{0}", this.GetVariableNameFromId("ItemDoubleClickData")));
            result.Add("ItemExpandData", String.Format("&{0}", this.GetVariableNameFromId("ItemExpandData")));
            result.Add("Parameters", String.Format("&{0}", this.GetVariableNameFromId("Parameters")));
            result.Add("PreferredRendererForQueryViewerCharts", GetValueForQueryRenderEnumAbstract(this.PreferredRendererForQueryViewerCharts));
            result.Add("PreferredRendererForQueryViewerPivotsAndTables", GetValueForQueryRenderEnumAbstract(this.PreferredRendererForQueryViewerPivotsAndTables));
            result.Add("XAxisLabels", this.XAxisLabels.ToString());
            // Uses enum-style names without spaces, for example StackedBar gives "StackedBar". The
            // two combined chart types still keep the spaced "&amp;" wording used by the markup
            // path.
            switch (this.ChartType)
            {
                case ChartTypeEnum.Column:
                    result.Add("ChartType", "Column");
                    break;
                case ChartTypeEnum.Column3D:
                    result.Add("ChartType", "Column3D");
                    break;
                case ChartTypeEnum.StackedColumn:
                    result.Add("ChartType", "StackedColumn");
                    break;
                case ChartTypeEnum.StackedColumn3D:
                    result.Add("ChartType", "StackedColumn3D");
                    break;
                case ChartTypeEnum.Bar:
                    result.Add("ChartType", "Bar");
                    break;
                case ChartTypeEnum.StackedBar:
                    result.Add("ChartType", "StackedBar");
                    break;
                case ChartTypeEnum.Area:
                    result.Add("ChartType", "Area");
                    break;
                case ChartTypeEnum.StackedArea:
                    result.Add("ChartType", "StackedArea");
                    break;
                case ChartTypeEnum.Line:
                    result.Add("ChartType", "Line");
                    break;
                case ChartTypeEnum.Timeline:
                    result.Add("ChartType", "Timeline");
                    break;
                case ChartTypeEnum.Pie:
                    result.Add("ChartType", "Pie");
                    break;
                case ChartTypeEnum.Pie3D:
                    result.Add("ChartType", "Pie3D");
                    break;
                case ChartTypeEnum.Doughnut:
                    result.Add("ChartType", "Doughnut");
                    break;
                case ChartTypeEnum.Funnel:
                    result.Add("ChartType", "Funnel");
                    break;
                case ChartTypeEnum.ColumnLine:
                    result.Add("ChartType", "Column &amp; Line");
                    break;
                case ChartTypeEnum.Column3DLine:
                    result.Add("ChartType", "Column 3D &amp; Line");
                    break;
            }
            // Stores the enum member names themselves, such as "NoneSelector", rather than the
            // display labels the element attribute uses.
            switch (this.AxesSelectors)
            {
                case AxesSelectorsEnum.BothSelectors:
                    result.Add("ShowAxesSelectors", "BothSelectors");
                    break;
                case AxesSelectorsEnum.OnlyValuesSelector:
                    result.Add("ShowAxesSelectors", "OnlyValuesSelector");
                    break;
                case AxesSelectorsEnum.OnlyFunctionTypeSelector:
                    result.Add("ShowAxesSelectors", "OnlyFunctionTypeSelector");
                    break;
                case AxesSelectorsEnum.NoneSelector:
                    result.Add("ShowAxesSelectors", "NoneSelector");
                    break;
            }
            switch (this.ShowDataLabels)
            {
                case ShowDataLabelsEnum.None:
                    break;
                case ShowDataLabelsEnum.ColumnsArea:
                    result.Add("ShowDataLabelsIn", "Columns");
                    break;
                case ShowDataLabelsEnum.RowsArea:
                    result.Add("ShowDataLabelsIn", "Rows");
                    break;
            }
            result.Add("Type", this.Type.ToString());
            // The map block runs only for a Map. For example, Type Map with Region_Countries adds
            // MapType, Region and Country. With Region_Continents it adds MapType, Region and
            // Continent. Any other region adds only MapType and Region.
            if (this.Type == TypeEnum.Map)
            {
                result.Add("MapType", this.MapType.ToString());
                result.Add("Region", this.Region.ToString());
                if (this.Region == QueryObjectPropertiesObject.Region_Enum.Region_Continents)
                {
                    result.Add("Continent", this.Continent.ToString());
                }
                else if (this.Region == QueryObjectPropertiesObject.Region_Enum.Region_Countries)
                {
                    // GetCountryCode returns null when no constant matches, and that null is
                    // stored as the value under the Country key.
                    result.Add("Country", GetCountryCode(this.Country));
                }
            }
            return result;
        }

        // Uses reflection over the public static fields of Country_Values. The test IsLiteral &&
        // !IsInitOnly keeps only const fields, and a field is matched when its name equals the
        // enum member's name. GetValue(null) reads the constant, FirstOrDefault yields null when
        // nothing matches, and Replace removes every "id_" in the value, so a constant holding
        // "id_ABC" returns "ABC".
        private string GetCountryCode(QueryObjectPropertiesObject.Country_Enum countryEnum)
        {
            string validCountryString = typeof(QueryObjectPropertiesObject.Country_Values).GetFields(
                System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static).Where(
                    x => x.IsLiteral && !x.IsInitOnly && string.Equals(x.Name, countryEnum.ToString())).Select(x => x.GetValue(null)).Cast<string>().FirstOrDefault();
            if(validCountryString != null)
            {
                return validCountryString.Replace("id_", "");
            }
            return null;
        }

        // Only AdobeFlashPlayer maps to "flash". Every other renderer value maps to "htmlandjs".
        private string GetValueForQueryRenderEnumAbstract(QueryRenderEnum render)
        {
            return render == QueryRenderEnum.AdobeFlashPlayer ? "flash" : "htmlandjs"; ;
        }

        // HTML vocabulary for the same choice: AdobeFlashPlayer keeps its name, and every other
        // value becomes "JavaScript".
        private string GetValueForQueryRenderEnumHTML(QueryRenderEnum render)
        {
            return render == QueryRenderEnum.AdobeFlashPlayer ? "AdobeFlashPlayer" : "JavaScript";
        }
        #endregion

        #region IVariableGenerator members
        // This is an iterator, so its body runs only as the caller enumerates, one variable per
        // step, and always in the same ten-step order. varParts.KBObject must be a WebPanel,
        // because the cast result is dereferenced on the next line. Each FormVariable pairs a
        // typed Variable with the id that VariableDef declares and GetVariableNameFromId later
        // resolves.
        IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varParts)
        {
           WebPanel webPanel = varParts.KBObject as WebPanel;
           // A new Variable is created before each ParseInto. Reusing one instance would let every
           // yielded FormVariable share the object whose type the last ParseInto set.
           Variable variable = new Variable(webPanel.Variables);
           // ParseInto gives the variable the data type named by the string, resolved in the
           // panel's model.
           DataType.ParseInto(webPanel.Model, "QueryViewerDragAndDropData", variable);
           yield return new FormVariable(variable, "DragAndDropData");
           variable = new Variable(webPanel.Variables);
           DataType.ParseInto(webPanel.Model, "QueryViewerItemExpandData", variable);
           yield return new FormVariable(variable, "ItemExpandData");
           variable = new Variable(webPanel.Variables);
           DataType.ParseInto(webPanel.Model, "QueryViewerItemCollapseData", variable);
           yield return new FormVariable(variable, "ItemCollapseData");
           variable = new Variable(webPanel.Variables);
           DataType.ParseInto(webPanel.Model, "QueryViewerFilterChangedData", variable);
           yield return new FormVariable(variable, "FilterChangedData");
           variable = new Variable(webPanel.Variables);
           DataType.ParseInto(webPanel.Model, "QueryViewerItemClickData", variable);
           yield return new FormVariable(variable, "ItemClickData");
           variable = new Variable(webPanel.Variables);
           DataType.ParseInto(webPanel.Model, "QueryViewerItemDoubleClickData", variable);
           yield return new FormVariable(variable, "ItemDoubleClickData");
           variable = new Variable(webPanel.Variables);
           DataType.ParseInto(webPanel.Model, "QueryViewerAxes", variable);
           yield return new FormVariable(variable, "Axes");
           variable = new Variable(webPanel.Variables);
           // The type names here are dotted, QueryViewerAxes.Axis and, below,
           // QueryViewerParameters.Parameter, giving the single-item variables Axis and Parameter.
           DataType.ParseInto(webPanel.Model, "QueryViewerAxes.Axis", variable);
           yield return new FormVariable(variable, "Axis");
           variable = new Variable(webPanel.Variables);
           DataType.ParseInto(webPanel.Model, "QueryViewerParameters", variable);
           yield return new FormVariable(variable, "Parameters");
           variable = new Variable(webPanel.Variables);
           DataType.ParseInto(webPanel.Model, "QueryViewerParameters.Parameter", variable);
           yield return new FormVariable(variable, "Parameter");
        }
        #endregion

        #region IIsVisibleProperty members
        // ChartType reads Type from the property bag passed in, while the map checks read
        // this.Type and this.Region from the node. For Type Map: ChartType is hidden, MapType and
        // Region are shown, Country is shown only for Region_Countries, and Continent only for
        // Region_Continents. For PivotTable or Table, all of these are hidden. For any chart type,
        // ChartType is shown and the map options are hidden. Every other property name is shown.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "ChartType")
            {
                TypeEnum type = propertyBag.GetPropertyValue<TypeEnum>("Type");
                return type != TypeEnum.PivotTable && type != TypeEnum.Table && type != TypeEnum.Map;
            }
            else if (propertyName == "Country" && this.Type != TypeEnum.Map)
            {
                return false;
            }
            // Country is handled in the branch above, so this check covers only the remaining
            // three map options.
            if((propertyName == "MapType" || propertyName == "Region" || propertyName == "Continent") && this.Type != TypeEnum.Map)
            {
                return false;
            }
            // Reached for Country or Continent only when Type is Map, because the earlier checks
            // already returned false otherwise.
            if (propertyName == "Country")
            {
                return this.Region == QueryObjectPropertiesObject.Region_Enum.Region_Countries;
            }
            else if (propertyName == "Continent")
            {
                return this.Region == QueryObjectPropertiesObject.Region_Enum.Region_Continents;
            }
            else if (propertyName == "Region" && this.Type == TypeEnum.Map)
            {
                return true;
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
