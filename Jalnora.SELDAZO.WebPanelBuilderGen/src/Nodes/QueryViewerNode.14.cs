/*
 * Defines a designer node for a query viewer user control and turns its settings into web form
 * output. The settings live in the node's property bag, read and written by key through the typed
 * properties. They are emitted in one of two forms. GetWebForm writes a self-closing gxQueryViewer
 * tag with name="value" attributes. GetAbstractWebForm builds a name-value dictionary and hands it
 * to WebLayoutHelper.UserControl. Both forms reference form variables named by the class
 * attributes' "{InternalName}_X" patterns, which GetVariables creates with their data types.
 * IsVisibleProperty hides dependent settings according to Type, Region and the auto-resize
 * settings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common.Parts;
using Artech.GXplorer.Common.Objects;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [VariableDef("DragAndDropData", VariableVisibilityType_Enum.AlwaysVisible, "{InternalName}_DragAndDropData")]
    [VariableDef("Parameters", VariableVisibilityType_Enum.AlwaysVisible, "{InternalName}_Parameters")]
    [VariableDef("ItemClickData", VariableVisibilityType_Enum.AlwaysVisible, "{InternalName}_ItemClickData")]
    [VariableDef("ItemCollapseData", VariableVisibilityType_Enum.AlwaysVisible, "{InternalName}_ItemCollapseData")]
    [VariableDef("FilterChangedData", VariableVisibilityType_Enum.AlwaysVisible, "{InternalName}_FilterChangedData")]
    [VariableDef("ItemExpandData", VariableVisibilityType_Enum.AlwaysVisible, "{InternalName}_ItemExpandData")]
    [VariableDef("ItemDoubleClickData", VariableVisibilityType_Enum.AlwaysVisible, "{InternalName}_ItemDoubleClickData")]
    [VariableDef("Parameter", VariableVisibilityType_Enum.AlwaysVisible, "{InternalName}_Parameter")]
    [ControlDef("QueryViewer", ControlType_Enum.UserControl, ControlVisibilityType_Enum.PanelOnlyAndInWebForm, "QueryViewer_{InternalName}")]
    [VariableDef("Axis", VariableVisibilityType_Enum.AlwaysVisible, "{InternalName}_Axis")]
    [NodeDefinition("QueryViewer", false, "LanviRa.Resources.Icons, QueryViewer", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
    [VariableDef("Axes", VariableVisibilityType_Enum.AlwaysVisible, "{InternalName}_Axes")]
    public partial class QueryViewerNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, INodeIsVisibleProperty
    {
        #region Properties

        // Falls back to the base caption whenever InternalName is null or empty, so an unnamed
        // node still shows a caption.
        public override string InternalCaption
        {
            get
            {
                return string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName;
            }
        }

        #region Appearance
        // Each property stores its value in the property bag under a string key equal to its own
        // name, so renaming a property also means changing both key strings. An empty group is
        // still written as an empty attribute in the markup, but it is left out of the abstract
        // dictionary.
        [Category("General")]
        [NodePropertyDefinition]
        [DefaultValue("")]
        public string AutoRefreshGroup
        {
            get { return GetPropertyValue<string>("AutoRefreshGroup"); }
            set { SetPropertyValue("AutoRefreshGroup", value); }
        }

        // Holds a reference to a query object. When it is set, both generators resolve it against
        // the web form part's model and emit both the reference text and the resolved object's
        // name.
        [Category("Data Bindings")]
        [NodePropertyDefinition]
        [DefaultValue("")]
        [KBObjectReferenceSettings(typeof(QueryObject))]
        public KBObjectReference Object
        {
            get { return GetPropertyValue<KBObjectReference>("Object"); }
            set { SetPropertyValue("Object", value); }
        }

        [Category("Data Bindings")]
        [NodePropertyDefinition]
        [DefaultValue("false")]
        public bool UseCache
        {
            get { return GetPropertyValue<bool>("UseCache"); }
            set { SetPropertyValue("UseCache", value); }
        }

        // Booleans in this class are emitted as the literal text "True" or "False" in both output
        // forms, never as a bare flag.
        [Category("Appearance")]
        [NodePropertyDefinition]
        [DefaultValue("false")]
        public bool ShrinkToFit
        {
            get { return GetPropertyValue<bool>("ShrinkToFit"); }
            set { SetPropertyValue("ShrinkToFit", value); }
        }

        [Category("Appearance")]
        [NodePropertyDefinition]
        [DefaultValue("false")]
        public bool AutoResize
        {
            get { return GetPropertyValue<bool>("AutoResize"); }
            set { SetPropertyValue("AutoResize", value); }
        }

        // Unlike the other settings, this is read and written through
        // QueryViewerAutoResizeTypeProperty on Attributes, not by a bag key. Only the abstract
        // dictionary emits it, as its enum name.
        public QueryViewerAutoResizeType AutoResizeType { get { return QueryViewerAutoResizeTypeProperty.Instance.GetValue(Attributes); } set { QueryViewerAutoResizeTypeProperty.Instance.SetValue(Attributes, value); } }

        // IsVisibleProperty shows Width only when AutoResize is off or the resize type is
        // Vertical. The resolver attribute names the two properties that this check reads.
        [Category("Appearance")]
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [DefaultValue("580")]
        [BaseDesignerNodeVisibleResolver("AutoResize:AutoResizeType")]
        public string Width
        {
            get { return GetPropertyValue<string>("Width"); }
            set { SetPropertyValue("Width", value); }
        }

        // Height is shown only when AutoResize is off or the resize type is Horizontal. For
        // example, with AutoResize on and type Vertical, Width stays visible and Height is hidden.
        [Category("Appearance")]
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [DefaultValue("470")]
        [BaseDesignerNodeVisibleResolver("AutoResize:AutoResizeType")]
        public string Height
        {
            get { return GetPropertyValue<string>("Height"); }
            set { SetPropertyValue("Height", value); }
        }

        [Category("Appearance")]
        [NodePropertyDefinition]
        [DefaultValue("false")]
        public bool HideMeasuresPropertiesBox
        {
            get { return GetPropertyValue<bool>("HideMeasuresPropertiesBox"); }
            set { SetPropertyValue("HideMeasuresPropertiesBox", value); }
        }

        // Has no default attribute. Both generators map only four members to output text, and any
        // other value writes no ShowAxesSelectors entry at all.
        [Category("Appearance")]
        [NodePropertyDefinition]
        public AxesSelectorsEnum AxesSelectors
        {
            get { return GetPropertyValue<AxesSelectorsEnum>("AxesSelectors"); }
            set { SetPropertyValue("AxesSelectors", value); }
        }

        [Category("Appearance")]
        [NodePropertyDefinition]
        [DefaultValue("false")]
        public bool DisableExpandCollapse
        {
            get { return GetPropertyValue<bool>("DisableExpandCollapse"); }
            set { SetPropertyValue("DisableExpandCollapse", value); }
        }

        [Category("Appearance")]
        [NodePropertyDefinition]
        [DefaultValue("false")]
        public bool AllowChangeAxesOrder
        {
            get { return GetPropertyValue<bool>("AllowChangeAxesOrder"); }
            set { SetPropertyValue("AllowChangeAxesOrder", value); }
        }

        [Category("Appearance")]
        [NodePropertyDefinition]
        [DefaultValue("false")]
        public bool DisableColumnSort
        {
            get { return GetPropertyValue<bool>("DisableColumnSort"); }
            set { SetPropertyValue("DisableColumnSort", value); }
        }

        [Category("Appearance/Font")]
        [NodePropertyDefinition]
        [DefaultValue("Verdana")]
        public string FontFamily
        {
            get { return GetPropertyValue<string>("FontFamily"); }
            set { SetPropertyValue("FontFamily", value); }
        }

        // Kept as a string checked by MeasureValidResolver and written out exactly as entered.
        // Width, Height, ExportHeaderSize and PageSize work the same way.
        [Category("Appearance/Font")]
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [DefaultValue("11")]
        public string FontSize
        {
            get { return GetPropertyValue<string>("FontSize"); }
            set { SetPropertyValue("FontSize", value); }
        }

        // Both generators emit Color.Name. A known color such as the default gives "Black", while
        // a color built from ARGB values yields its eight-digit hex form.
        [Category("Appearance/Font")]
        [NodePropertyDefinition]
        [DefaultValue("Black")]
        public Color FontColor
        {
            get { return GetPropertyValue<Color>("FontColor"); }
            set { SetPropertyValue("FontColor", value); }
        }
        #endregion

        #region Export
        // Written unconditionally by both generators, even when empty.
        [Category("Export")]
        [NodePropertyDefinition]
        [DefaultValue("")]
        public string ExportHeader
        {
            get { return GetPropertyValue<string>("ExportHeader"); }
            set { SetPropertyValue("ExportHeader", value); }
        }

        // Both generators emit this under the name ExportHeaderHeight, not ExportHeaderSize.
        [Category("Export")]
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [DefaultValue("0")]
        public string ExportHeaderSize
        {
            get { return GetPropertyValue<string>("ExportHeaderSize"); }
            set { SetPropertyValue("ExportHeaderSize", value); }
        }

        [Category("Export")]
        [NodePropertyDefinition]
        [DefaultValue(true)]
        public bool ExportToXML
        {
            get { return GetPropertyValue<bool>("ExportToXML"); }
            set { SetPropertyValue("ExportToXML", value); }
        }

        [Category("Export")]
        [NodePropertyDefinition]
        [DefaultValue(true)]
        public bool ExportToHTML
        {
            get { return GetPropertyValue<bool>("ExportToHTML"); }
            set { SetPropertyValue("ExportToHTML", value); }
        }

        [Category("Export")]
        [NodePropertyDefinition]
        [DefaultValue(true)]
        public bool ExportToXLS
        {
            get { return GetPropertyValue<bool>("ExportToXLS"); }
            set { SetPropertyValue("ExportToXLS", value); }
        }

        [Category("Export")]
        [NodePropertyDefinition]
        [DefaultValue(true)]
        public bool ExportToXLSX
        {
            get { return GetPropertyValue<bool>("ExportToXLSX"); }
            set { SetPropertyValue("ExportToXLSX", value); }
        }

        [Category("Export")]
        [NodePropertyDefinition]
        [DefaultValue(true)]
        public bool ExportToPDF
        {
            get { return GetPropertyValue<bool>("ExportToPDF"); }
            set { SetPropertyValue("ExportToPDF", value); }
        }
        #endregion

        #region Output
        // Emitted as its enum name. It also decides whether ChartType and the map options are
        // visible, and whether the abstract dictionary carries map settings.
        [Category("Output")]
        [NodePropertyDefinition]
        public TypeEnum Type
        {
            get { return GetPropertyValue<TypeEnum>("Type"); }
            set { SetPropertyValue("Type", value); }
        }

        // Visible only while Type is none of PivotTable, Table or Map.
        [Category("Output")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Type")]
        public ChartTypeEnum ChartType
        {
            get { return GetPropertyValue<ChartTypeEnum>("ChartType"); }
            set { SetPropertyValue("ChartType", value); }
        }

        // The lowercase property name is emitted as XAxisTitle. The abstract form omits it when
        // empty, while the markup always writes it.
        [Category("Output")]
        [NodePropertyDefinition]
        public string xAxisTitle
        {
            get { return GetPropertyValue<string>("xAxisTitle"); }
            set { SetPropertyValue("xAxisTitle", value); }
        }

        [Category("Output")]
        [NodePropertyDefinition]
        public string yAxisTitle
        {
            get { return GetPropertyValue<string>("yAxisTitle"); }
            set { SetPropertyValue("yAxisTitle", value); }
        }

        // Only AdobeFlashPlayer is singled out by the render helpers. Every other value becomes
        // the JavaScript or "htmlandjs" renderer.
        [Category("Output")]
        [NodePropertyDefinition]
        public QueryRenderEnum PreferredRendererForQueryViewerCharts
        {
            get { return GetPropertyValue<QueryRenderEnum>("PreferredRendererForQueryViewerCharts"); }
            set { SetPropertyValue("PreferredRendererForQueryViewerCharts", value); }
        }

        [Category("Output")]
        [NodePropertyDefinition]
        public QueryRenderEnum PreferredRendererForQueryViewerPivotsAndTables
        {
            get { return GetPropertyValue<QueryRenderEnum>("PreferredRendererForQueryViewerPivotsAndTables"); }
            set { SetPropertyValue("PreferredRendererForQueryViewerPivotsAndTables", value); }
        }

        [Category("Output")]
        [NodePropertyDefinition]
        [DefaultValue(true)]
        public bool Paging
        {
            get { return GetPropertyValue<bool>("Paging"); }
            set { SetPropertyValue("Paging", value); }
        }

        [Category("Output")]
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [DefaultValue("10")]
        public string PageSize
        {
            get { return GetPropertyValue<string>("PageSize"); }
            set { SetPropertyValue("PageSize", value); }
        }

        [Category("Output")]
        [NodePropertyDefinition]
        public XAxisLabelsEnum XAxisLabels
        {
            get { return GetPropertyValue<XAxisLabelsEnum>("XAxisLabels"); }
            set { SetPropertyValue("XAxisLabels", value); }
        }

        [Category("Output")]
        [NodePropertyDefinition]
        [DefaultValue(true)]
        public bool ShowValues
        {
            get { return GetPropertyValue<bool>("ShowValues"); }
            set { SetPropertyValue("ShowValues", value); }
        }

        // Only ColumnsArea and RowsArea produce a ShowDataLabelsIn entry. Any other value leaves
        // the entry out of both outputs.
        [Category("Output")]
        [NodePropertyDefinition]
        public ShowDataLabelsEnum ShowDataLabels
        {
            get { return GetPropertyValue<ShowDataLabelsEnum>("ShowDataLabels"); }
            set { SetPropertyValue("ShowDataLabels", value); }
        }
        #endregion

        #region State mangement
        [Category("State management")]
        [NodePropertyDefinition]
        [DefaultValue(true)]
        public bool RememberLayout
        {
            get { return GetPropertyValue<bool>("RememberLayout"); }
            set { SetPropertyValue("RememberLayout", value); }
        }
        #endregion

        #region Map options
        // Visible only when Type is Map. It is emitted only by the abstract form, and only for the
        // Map type.
        [Category("Map options")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Type")]
        [DefaultValue(QueryObjectPropertiesObject.MapType_Enum.id_MAP)]
        public QueryObjectPropertiesObject.MapType_Enum MapType
        {
            get { return GetPropertyValue<QueryObjectPropertiesObject.MapType_Enum>("MapType"); }
            set { SetPropertyValue("MapType", value); }
        }

        [Category("Map options")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Type")]
        [DefaultValue(QueryObjectPropertiesObject.Region_Enum.World)]
        public QueryObjectPropertiesObject.Region_Enum Region
        {
            get { return GetPropertyValue<QueryObjectPropertiesObject.Region_Enum>("Region"); }
            set { SetPropertyValue("Region", value); }
        }

        // Visible only for a Map with Region set to Specific_Country. In the abstract form it is
        // translated by GetCountryCode, not written as the enum name.
        [Category("Map options")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Type:Region")]
        [DefaultValue(QueryObjectPropertiesObject.Country_Enum.id_UY)]
        public QueryObjectPropertiesObject.Country_Enum Country
        {
            get { return GetPropertyValue<QueryObjectPropertiesObject.Country_Enum>("Country"); }
            set { SetPropertyValue("Country", value); }
        }

        // Visible only for a Map with Region set to Continent, and emitted then as its enum name.
        [Category("Map options")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Type:Region")]
        [DefaultValue(QueryObjectPropertiesObject.Continent_Enum.America)]
        public QueryObjectPropertiesObject.Continent_Enum Continent
        {
            get { return GetPropertyValue<QueryObjectPropertiesObject.Continent_Enum>("Continent"); }
            set { SetPropertyValue("Continent", value); }
        }
        #endregion

        #endregion Properties

        // Wraps the attribute string in a self-closing tag. The attribute builder ends with a
        // trailing space, so the result reads like <gxQueryViewer ControlName="..." ... />.
        public string GetWebForm(WebFormPart webFormPart)
        {
            return string.Format("<gxQueryViewer {0} />", GetUserControlProperties(webFormPart));
        }

        // Appends each setting as name="value" followed by a space. The attribute order in the tag
        // follows the order of these calls. Variable references get an escaped "&amp;" prefix, and
        // enums go through either a ToString call or a hand-written mapping to display text.
        private string GetUserControlProperties(WebFormPart webFormPart)
        {
            StringBuilder str = new StringBuilder();
            // The control name is derived from the "QueryViewer" control id declared by the
            // ControlDef attribute, following its "QueryViewer_{InternalName}" pattern.
            str.AppendFormat("ControlName=\"{0}\" ", this.GetControlNameFromId("QueryViewer"));
            str.AppendFormat("Height=\"{0}\" ", this.Height);
            str.AppendFormat("Width=\"{0}\" ", this.Width);
            str.AppendFormat("FontFamily=\"{0}\" ", this.FontFamily);
            str.AppendFormat("FontSize=\"{0}\" ", this.FontSize);
            str.AppendFormat("FontColor=\"{0}\" ", this.FontColor.Name);
            str.AppendFormat("XAxisTitle=\"{0}\" ", this.xAxisTitle);
            str.AppendFormat("YAxisTitle=\"{0}\" ", this.yAxisTitle);
            str.AppendFormat("AutoRefreshGroup=\"{0}\" ", this.AutoRefreshGroup);
            str.AppendFormat("PageSize=\"{0}\" ", this.PageSize);
            str.AppendFormat("ExportHeader=\"{0}\" ", this.ExportHeader);
            str.AppendFormat("HideMeasuresPropertiesBox=\"{0}\" ", this.HideMeasuresPropertiesBox ? "True" : "False");
            str.AppendFormat("ExportToPDF=\"{0}\" ", this.ExportToPDF ? "True" : "False");
            str.AppendFormat("UseCache=\"{0}\" ", this.UseCache ? "True" : "False");
            str.AppendFormat("RememberLayout=\"{0}\" ", this.RememberLayout ? "True" : "False");
            str.AppendFormat("DisableExpandCollapse=\"{0}\" ", this.DisableExpandCollapse ? "True" : "False");
            str.AppendFormat("DisableColumnSort=\"{0}\" ", this.DisableColumnSort ? "True" : "False");
            str.AppendFormat("ShowValues=\"{0}\" ", this.ShowValues ? "True" : "False");
            str.AppendFormat("AutoResize=\"{0}\" ", this.AutoResize ? "True" : "False");
            str.AppendFormat("Paging=\"{0}\" ", this.Paging ? "True" : "False");
            str.AppendFormat("ExportToXML=\"{0}\" ", this.ExportToXML ? "True" : "False");
            str.AppendFormat("ExportToHTML=\"{0}\" ", this.ExportToHTML ? "True" : "False");
            str.AppendFormat("ExportToXLS=\"{0}\" ", this.ExportToXLS ? "True" : "False");
            str.AppendFormat("ExportToXLSX=\"{0}\" ", this.ExportToXLSX ? "True" : "False");
            str.AppendFormat("ShrinkToFit=\"{0}\" ", this.ShrinkToFit ? "True" : "False");

            // The reference must resolve in the form part's model, because the resolved object's
            // Name is read directly. An unset reference simply leaves both Object attributes out.
            if (this.Object != null)
            {
                KBObject objQuery;
                objQuery = this.Object.GetKBObject(webFormPart.Model);
                str.AppendFormat("Object=\"{0}\" ", this.Object.ToString());
                str.AppendFormat("ObjectName=\"{0}\" ", objQuery.Name);
            }

            // Event-data attributes point at form variables. The "&" prefix marks a variable
            // reference, and it is written as "&amp;" because it appears inside markup. For
            // example, the id "Axes" on a node named Grid1 becomes Axes="&amp;Grid1_Axes",
            // following the VariableDef pattern "{InternalName}_Axes".
            str.AppendFormat("Axes=\"&amp;{0}\" ", this.GetVariableNameFromId("Axes"));
            str.AppendFormat("DragAndDropData=\"&amp;{0}\" ", this.GetVariableNameFromId("DragAndDropData"));
            str.AppendFormat("FilterChangedData=\"&amp;{0}\" ", this.GetVariableNameFromId("FilterChangedData"));
            str.AppendFormat("ItemClickData=\"&amp;{0}\" ", this.GetVariableNameFromId("ItemClickData"));
            str.AppendFormat("ItemCollapseData=\"&amp;{0}\" ", this.GetVariableNameFromId("ItemCollapseData"));
            str.AppendFormat("ItemDoubleClickData=\"&amp;{0}\" ", this.GetVariableNameFromId("ItemDoubleClickData"));
            str.AppendFormat("ItemExpandData=\"&amp;{0}\" ", this.GetVariableNameFromId("ItemExpandData"));
            str.AppendFormat("Parameters=\"&amp;{0}\" ", this.GetVariableNameFromId("Parameters"));
            str.AppendFormat("AllowChangeAxesOrder=\"{0}\" ", this.AllowChangeAxesOrder ? "True" : "False");
            // The property ExportHeaderSize is written out under the attribute name
            // ExportHeaderHeight.
            str.AppendFormat("ExportHeaderHeight=\"{0}\" ", this.ExportHeaderSize);
            // Written as the plain enum member name, with no mapping to display text.
            str.AppendFormat("XAxisLabels=\"{0}\" ", this.XAxisLabels.ToString());

            // Maps each chart type to the display text the viewer expects, which is partly spaced,
            // for example "Stacked column 3D". The "&" in the combined chart types is escaped as
            // "&amp;" for the markup. A ChartType value with no branch here writes no ChartType
            // attribute at all.
            if (ChartType == ChartTypeEnum.Pie3D)
                str.Append("ChartType=\"Pie3D\" ");
            else if (ChartType == ChartTypeEnum.StackedColumn3D)
                str.Append("ChartType=\"Stacked column 3D\" ");
            else if (ChartType == ChartTypeEnum.StackedBar)
                str.Append("ChartType=\"Stacked bar\" ");
            else if (ChartType == ChartTypeEnum.StackedArea)
                str.Append("ChartType=\"Stacked area\" ");
            else if (ChartType == ChartTypeEnum.Line)
                str.Append("ChartType=\"Line\" ");
            else if (ChartType == ChartTypeEnum.Timeline)
                str.Append("ChartType=\"Timeline\" ");
            else if (ChartType == ChartTypeEnum.Pie)
                str.Append("ChartType=\"Pie\" ");
            else if ((ChartType == ChartTypeEnum.Column))
                str.Append("ChartType=\"Column\" ");
            else if ((ChartType == ChartTypeEnum.Column3D))
                str.Append("ChartType=\"Column 3D\" ");
            else if ((ChartType == ChartTypeEnum.StackedColumn))
                str.Append("ChartType=\"Stacked column\" ");
            else if ((ChartType == ChartTypeEnum.Bar))
                str.Append("ChartType=\"Bar\" ");
            else if ((ChartType == ChartTypeEnum.Area))
                str.Append("ChartType=\"Area\" ");
            else if ((ChartType == ChartTypeEnum.Doughnut))
                str.Append("ChartType=\"Doughnut\" ");
            else if ((ChartType == ChartTypeEnum.Funnel))
                str.Append("ChartType=\"Funnel\" ");
            else if ((ChartType == ChartTypeEnum.ColumnLine))
                str.Append("ChartType=\"Column &amp; Line\" ");
            else if ((ChartType == ChartTypeEnum.Column3DLine))
                str.Append("ChartType=\"Column 3D &amp; Line\" ");

            // Maps the selector choice to the viewer's display text. For example, BothSelectors
            // becomes "All" and OnlyFunctionTypeSelector becomes "Indicators only". An unmatched
            // value reaches the empty default and writes nothing.
            QueryViewerNode.AxesSelectorsEnum d = AxesSelectors;

            switch (d)
            {
                case QueryViewerNode.AxesSelectorsEnum.BothSelectors:
                    str.Append("ShowAxesSelectors=\"All\" ");
                    break;
                case QueryViewerNode.AxesSelectorsEnum.OnlyValuesSelector:
                    str.Append("ShowAxesSelectors=\"Values only\" ");
                    break;
                case QueryViewerNode.AxesSelectorsEnum.OnlyFunctionTypeSelector:
                    str.Append("ShowAxesSelectors=\"Indicators only\" ");
                    break;
                case QueryViewerNode.AxesSelectorsEnum.NoneSelector:
                    str.Append("ShowAxesSelectors=\"None\" ");
                    break;
                default:
                    break;
            }

            // Only two of the label settings produce an attribute. Any other value leaves
            // ShowDataLabelsIn out of the tag.
            if (ShowDataLabels == ShowDataLabelsEnum.ColumnsArea)
                str.Append("ShowDataLabelsIn=\"Columns\" ");
            else if (ShowDataLabels == ShowDataLabelsEnum.RowsArea)
                str.Append("ShowDataLabelsIn=\"Rows\" ");

            // Type is the last enum written as its name. The map settings (MapType, Region,
            // Country, Continent) are not written into the markup at all. They appear only in the
            // abstract dictionary.
            str.AppendFormat("Type=\"{0}\" ", this.Type.ToString());
            // Each renderer choice becomes "AdobeFlashPlayer" or "JavaScript" through
            // GetValueForQueryRenderEnumHTML.
            str.AppendFormat("PreferredRendererForQueryViewerCharts=\"{0}\" ", GetValueForQueryRenderEnumHTML(this.PreferredRendererForQueryViewerCharts));
            str.AppendFormat("PreferredRendererForQueryViewerPivotsAndTables=\"{0}\" ", GetValueForQueryRenderEnumHTML(this.PreferredRendererForQueryViewerPivotsAndTables));

            return str.ToString();
        }

        // Builds the property dictionary, then renders it through WebLayoutHelper using the model
        // of FormDesignerPart. The query reference inside the dictionary is resolved against the
        // web form part's model instead.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            Dictionary<string, object> parms = GetQueryPropertiesAbstract(webFormPart);
            return WebLayoutHelper.UserControl(this.FormDesignerPart.Model, this.GetControlNameFromId("QueryViewer"), "QueryViewer", parms);
        }

        // Carries the same settings as the markup builder, with these differences. The titles and
        // AutoRefreshGroup are omitted when empty. AutoResizeType and the map options are added.
        // Variable references use a bare "&". Chart types and selectors use compact names.
        // Dictionary.Add throws on a repeated key, so each key may be added only once.
        private Dictionary<string, object> GetQueryPropertiesAbstract(WebFormPart webFormPart)
        {
            Dictionary<string, object> parms = new Dictionary<string, object>();

            parms.Add("Height", this.Height);
            parms.Add("Width", this.Width);
            parms.Add("FontFamily", this.FontFamily);
            parms.Add("FontSize", this.FontSize);
            parms.Add("FontColor", this.FontColor.Name);
            if (!string.IsNullOrEmpty(this.xAxisTitle))
                parms.Add("XAxisTitle", this.xAxisTitle);
            if (!string.IsNullOrEmpty(this.yAxisTitle))
                parms.Add("YAxisTitle", this.yAxisTitle);

            if (!string.IsNullOrEmpty(this.AutoRefreshGroup))
                parms.Add("AutoRefreshGroup", this.AutoRefreshGroup);

            parms.Add("PageSize", this.PageSize);
            parms.Add("ExportHeader", this.ExportHeader);
            parms.Add("HideMeasuresPropertiesBox", this.HideMeasuresPropertiesBox ? "True" : "False");
            parms.Add("ExportToPDF", this.ExportToPDF ? "True" : "False");
            parms.Add("UseCache", this.UseCache ? "True" : "False");
            parms.Add("RememberLayout", this.RememberLayout ? "True" : "False");
            parms.Add("DisableExpandCollapse", this.DisableExpandCollapse ? "True" : "False");
            parms.Add("DisableColumnSort", this.DisableColumnSort ? "True" : "False");
            parms.Add("ShowValues", this.ShowValues ? "True" : "False");
            parms.Add("AutoResize", this.AutoResize ? "True" : "False");
            // This setting appears only in the abstract dictionary.
            parms.Add("AutoResizeType", this.AutoResizeType.ToString());
            parms.Add("Paging", this.Paging ? "True" : "False");
            parms.Add("ExportToXML", this.ExportToXML ? "True" : "False");
            parms.Add("ExportToHTML", this.ExportToHTML ? "True" : "False");
            parms.Add("ExportToXLS", this.ExportToXLS ? "True" : "False");
            parms.Add("ExportToXLSX", this.ExportToXLSX ? "True" : "False");
            parms.Add("ShrinkToFit", this.ShrinkToFit ? "True" : "False");
            parms.Add("AllowChangeAxesOrder", this.AllowChangeAxesOrder ? "True" : "False");
            parms.Add("ExportHeaderHeight", this.ExportHeaderSize);

            if (this.Object != null)
            {
                // As in the markup path, the reference must resolve in this model, because Name is
                // read from the result without a check.
                KBObject objQuery = this.Object.GetKBObject(webFormPart.Model);
                parms.Add("Object", this.Object.ToString());
                parms.Add("ObjectName", objQuery.Name);
            }

            // Unlike the markup path, the prefix is a bare "&". For example, a node named Grid1
            // gives "&Grid1_Axes".
            parms.Add("Axes", string.Format("&{0}", GetVariableNameFromId("Axes")));
            parms.Add("DragAndDropData", string.Format("&{0}", GetVariableNameFromId("DragAndDropData")));
            parms.Add("FilterChangedData", string.Format("&{0}", GetVariableNameFromId("FilterChangedData")));
            parms.Add("ItemClickData", string.Format("&{0}", GetVariableNameFromId("ItemClickData")));
            parms.Add("ItemCollapseData", string.Format("&{0}", GetVariableNameFromId("ItemCollapseData")));
            parms.Add("ItemDoubleClickData", string.Format("&{0}", GetVariableNameFromId("ItemDoubleClickData")));
            parms.Add("ItemExpandData", string.Format("&{0}", GetVariableNameFromId("ItemExpandData")));
            parms.Add("Parameters", string.Format("&{0}", GetVariableNameFromId("Parameters")));

            // Renderers map to "flash" for AdobeFlashPlayer and to "htmlandjs" for every other
            // value.
            parms.Add("PreferredRendererForQueryViewerCharts", GetValueForQueryRenderEnumAbstract(this.PreferredRendererForQueryViewerCharts));
            parms.Add("PreferredRendererForQueryViewerPivotsAndTables", GetValueForQueryRenderEnumAbstract(this.PreferredRendererForQueryViewerPivotsAndTables));

            parms.Add("XAxisLabels", this.XAxisLabels.ToString());
            // Chart types become compact names such as "Column3D" and "StackedBar". The two
            // combined types still carry the escaped "&amp;" text used in the markup. A value with
            // no case adds no ChartType key.
            switch (this.ChartType)
            {
                case ChartTypeEnum.Column:
                    parms.Add("ChartType", "Column");
                    break;
                case ChartTypeEnum.Column3D:
                    parms.Add("ChartType", "Column3D");
                    break;
                case ChartTypeEnum.StackedColumn:
                    parms.Add("ChartType", "StackedColumn");
                    break;
                case ChartTypeEnum.StackedColumn3D:
                    parms.Add("ChartType", "StackedColumn3D");
                    break;
                case ChartTypeEnum.Bar:
                    parms.Add("ChartType", "Bar");
                    break;
                case ChartTypeEnum.StackedBar:
                    parms.Add("ChartType", "StackedBar");
                    break;
                case ChartTypeEnum.Area:
                    parms.Add("ChartType", "Area");
                    break;
                case ChartTypeEnum.StackedArea:
                    parms.Add("ChartType", "StackedArea");
                    break;
                case ChartTypeEnum.Line:
                    parms.Add("ChartType", "Line");
                    break;
                case ChartTypeEnum.Timeline:
                    parms.Add("ChartType", "Timeline");
                    break;
                case ChartTypeEnum.Pie:
                    parms.Add("ChartType", "Pie");
                    break;
                case ChartTypeEnum.Pie3D:
                    parms.Add("ChartType", "Pie3D");
                    break;
                case ChartTypeEnum.Doughnut:
                    parms.Add("ChartType", "Doughnut");
                    break;
                case ChartTypeEnum.Funnel:
                    parms.Add("ChartType", "Funnel");
                    break;
                case ChartTypeEnum.ColumnLine:
                    parms.Add("ChartType", "Column &amp; Line");
                    break;
                case ChartTypeEnum.Column3DLine:
                    parms.Add("ChartType", "Column 3D &amp; Line");
                    break;
            }

            // Selectors are passed as their enum member names, for example "OnlyValuesSelector",
            // not as the markup's display text.
            QueryViewerNode.AxesSelectorsEnum d = AxesSelectors;

            switch (d)
            {
                case QueryViewerNode.AxesSelectorsEnum.BothSelectors:
                    parms.Add("ShowAxesSelectors", "BothSelectors");
                    break;
                case QueryViewerNode.AxesSelectorsEnum.OnlyValuesSelector:
                    parms.Add("ShowAxesSelectors", "OnlyValuesSelector");
                    break;
                case QueryViewerNode.AxesSelectorsEnum.OnlyFunctionTypeSelector:
                    parms.Add("ShowAxesSelectors", "OnlyFunctionTypeSelector");
                    break;
                case QueryViewerNode.AxesSelectorsEnum.NoneSelector:
                    parms.Add("ShowAxesSelectors", "NoneSelector");
                    break;
                default:
                    break;
            }

            // Mirrors the markup rule: only ColumnsArea and RowsArea add ShowDataLabelsIn.
            switch (this.ShowDataLabels)
            {
                case ShowDataLabelsEnum.ColumnsArea:
                    parms.Add("ShowDataLabelsIn", "Columns");
                    break;
                case ShowDataLabelsEnum.RowsArea:
                    parms.Add("ShowDataLabelsIn", "Rows");
                    break;
            }

            parms.Add("Type", this.Type.ToString());
            // Map settings are added only for the Map type. MapType and Region are always added
            // for a Map. Continent is added only for the Continent region and Country only for
            // Specific_Country, so a World map gets just the first two keys. Example: Map,
            // Specific_Country and id_UY put the GetCountryCode result under "Country".
            if (this.Type == TypeEnum.Map)
            {
                parms.Add("MapType", this.MapType.ToString());
                parms.Add("Region", this.Region.ToString());
                if (this.Region == QueryObjectPropertiesObject.Region_Enum.Continent)
                    parms.Add("Continent", this.Continent.ToString());
                else if (this.Region == QueryObjectPropertiesObject.Region_Enum.Specific_Country)
                    parms.Add("Country", GetCountryCode(this.Country));
            }

            return parms;
        }

        // Uses reflection to find the public constant in Country_Values whose field name equals
        // the enum member's name. IsLiteral with !IsInitOnly matches const fields only. It takes
        // the constant's string value and removes every "id_" in it. If the value were "id_UY",
        // the result would be "UY". With no matching field it returns null, and that null is
        // stored as the Country value.
        private String GetCountryCode(Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.Country_Enum countryEnum)
        {
            FieldInfo[] fields = typeof(Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.Country_Values).GetFields(BindingFlags.Public | BindingFlags.Static);
            var countryField = fields.Where(x => x.IsLiteral && !x.IsInitOnly && x.Name == countryEnum.ToString()).Select(x => x.GetValue(null)).Cast<String>().FirstOrDefault();
            if (countryField != null)
                return countryField.Replace("id_", "");
            return null;
        }

        // Value for the abstract form. AdobeFlashPlayer gives "flash", and any other renderer,
        // including values added to the enum later, gives "htmlandjs".
        private String GetValueForQueryRenderEnumAbstract(QueryViewerNode.QueryRenderEnum render)
        {
            if (render == QueryViewerNode.QueryRenderEnum.AdobeFlashPlayer)
                return "flash";
            else
                return "htmlandjs";
        }

        // Markup counterpart of the helper above. AdobeFlashPlayer gives "AdobeFlashPlayer", and
        // every other value gives "JavaScript".
        private String GetValueForQueryRenderEnumHTML(QueryViewerNode.QueryRenderEnum render)
        {
            if (render == QueryViewerNode.QueryRenderEnum.AdobeFlashPlayer)
                return "AdobeFlashPlayer";
            else
                return "JavaScript";
        }
        
        // This iterator runs lazily, so nothing is created until the caller enumerates it. The
        // variables part must belong to a WebPanel, because the result of the "as" cast is used
        // without a null check. Each step creates a fresh Variable in the panel's variable
        // collection and parses a data type name into it. It is then paired with the id that a
        // VariableDef attribute on the class also declares. For example, "Axes" later gets the
        // name "{InternalName}_Axes".
        IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varPart)
        {
            WebPanel rule = varPart.KBObject as WebPanel;
            {
                Variable variable = new Variable(rule.Variables);
                DataType.ParseInto(rule.Model, "QueryViewerDragAndDropData", variable);
                yield return new FormVariable(variable, "DragAndDropData");
                variable = new Variable(rule.Variables);
                DataType.ParseInto(rule.Model, "QueryViewerItemExpandData", variable);
                yield return new FormVariable(variable, "ItemExpandData");
                variable = new Variable(rule.Variables);
                DataType.ParseInto(rule.Model, "QueryViewerItemCollapseData", variable);
                yield return new FormVariable(variable, "ItemCollapseData");
                variable = new Variable(rule.Variables);
                DataType.ParseInto(rule.Model, "QueryViewerFilterChangedData", variable);
                yield return new FormVariable(variable, "FilterChangedData");
                variable = new Variable(rule.Variables);
                DataType.ParseInto(rule.Model, "QueryViewerItemClickData", variable);
                yield return new FormVariable(variable, "ItemClickData");
                variable = new Variable(rule.Variables);
                DataType.ParseInto(rule.Model, "QueryViewerItemDoubleClickData", variable);
                yield return new FormVariable(variable, "ItemDoubleClickData");
                variable = new Variable(rule.Variables);
                DataType.ParseInto(rule.Model, "QueryViewerAxes", variable);
                yield return new FormVariable(variable, "Axes");
                variable = new Variable(rule.Variables);
                // The dotted type names for Axis and Parameter are passed to ParseInto exactly as
                // they stand, next to their collection types Axes and Parameters.
                DataType.ParseInto(rule.Model, "QueryViewerAxes.Axis", variable);
                yield return new FormVariable(variable, "Axis");
                variable = new Variable(rule.Variables);
                DataType.ParseInto(rule.Model, "QueryViewerParameters", variable);
                yield return new FormVariable(variable, "Parameters");
                variable = new Variable(rule.Variables);
                DataType.ParseInto(rule.Model, "QueryViewerParameters.Parameter", variable);
                yield return new FormVariable(variable, "Parameter");
            }
        }

        public override int GetHelpPageId()
        {
            return 20183;
        }

        // Answers visibility for the dependent settings, and any property not listed is visible.
        // ChartType reads Type from the supplied bag. Country, Continent, MapType and Region read
        // this node's own properties. Width and Height combine this node's AutoResize with the
        // bag's AutoResizeType.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "ChartType":
                    // Visible for any Type other than PivotTable, Table or Map, meaning the
                    // chart-style outputs.
                    return propertyBag.GetPropertyValue<TypeEnum>("Type") != TypeEnum.PivotTable
                        && propertyBag.GetPropertyValue<TypeEnum>("Type") != TypeEnum.Table
                        && propertyBag.GetPropertyValue<TypeEnum>("Type") != TypeEnum.Map;
                case "Country":
                    return this.Type == TypeEnum.Map && this.Region == QueryObjectPropertiesObject.Region_Enum.Specific_Country;
                case "Continent":
                    return this.Type == TypeEnum.Map && this.Region == QueryObjectPropertiesObject.Region_Enum.Continent;
                case "MapType":
                    return this.Type == TypeEnum.Map;
                case "Region":
                    return this.Type == TypeEnum.Map;
                case "Width":
                    // Example: with AutoResize on and type Horizontal, Width is hidden while the
                    // Height check below passes, so only Height can be edited.
                    return !AutoResize || QueryViewerAutoResizeTypeProperty.Instance.GetValue(propertyBag) == QueryViewerAutoResizeType.Vertical;
                case "Height":
                    return !AutoResize || QueryViewerAutoResizeTypeProperty.Instance.GetValue(propertyBag) == QueryViewerAutoResizeType.Horizontal;
                default:
                    return true;
            }
        }
    }
}
