/*
 * Describes a query viewer control placed on a web panel designer and turns its settings into
 * generated output. Each setting is a property read and written by key through GetPropertyValue
 * and SetPropertyValue, so the key strings are the stored names. GetWebForm renders the settings
 * as attributes of a gxQueryViewer markup element. GetAbstractWebForm collects the same settings
 * in a dictionary for WebLayoutHelper.UserControl. Both bind eight attributes to page variables
 * through GetVariableNameFromId. The VariableDef ids on the class, the ids passed to
 * GetVariableNameFromId and the ids yielded by GetVariables form one shared set and must stay in
 * step, while IsVisibleProperty hides chart and map settings that do not apply to the chosen Type
 * and Region.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Exceptions;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Common.Properties;
using Jalnora.Common.Collections;
using Genexus = Jalnora.Genexus.Common;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using Jalnora.GXplorer.Common;
using Jalnora.GXplorer.Common.Objects;
using Jalnora.Genexus.Common.Properties;
using Jalnora.Genexus.Common.Resolvers;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [VariableDef("Axis", VariableVisibilityType_Enum.ByConfiguration, "{InternalName}_Axis")]
    [ControlDef("QueryViewer", ControlType_Enum.UserControl, ControlVisibilityType_Enum.ServerSide, "QueryViewer_{InternalName}")]
    [NodeDefinition("QueryViewer", false, "LanviRa.Resources.Icons, QueryViewer", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
    [VariableDef("ItemDoubleClickData", VariableVisibilityType_Enum.ByConfiguration, "{InternalName}_ItemDoubleClickData")]    
    [VariableDef("Axes", VariableVisibilityType_Enum.ByConfiguration, "{InternalName}_Axes")]
    [VariableDef("Parameters", VariableVisibilityType_Enum.ByConfiguration, "{InternalName}_Parameters")]
    [VariableDef("ItemClickData", VariableVisibilityType_Enum.ByConfiguration, "{InternalName}_ItemClickData")]
    [VariableDef("ItemExpandData", VariableVisibilityType_Enum.ByConfiguration, "{InternalName}_ItemExpandData")]
    [VariableDef("DragAndDropData", VariableVisibilityType_Enum.ByConfiguration, "{InternalName}_DragAndDropData")]
    [VariableDef("Parameter", VariableVisibilityType_Enum.ByConfiguration, "{InternalName}_Parameter")]
    [VariableDef("FilterChangedData", VariableVisibilityType_Enum.ByConfiguration, "{InternalName}_FilterChangedData")]
    [VariableDef("ItemCollapseData", VariableVisibilityType_Enum.ByConfiguration, "{InternalName}_ItemCollapseData")]
    public partial class QueryViewerNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, INodeIsVisibleProperty
    {
        // The caption prefers the control name the user typed; when InternalName is null or empty,
        // the base caption is used instead.
        public override string InternalCaption
        {
            get { return string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName; }
        }        

        #region Properties

        //QUERYVIEWER PROPERTIES

        [NodePropertyDefinition]
        [Category("General")]
        [DefaultValue("")]
        public string AutoRefreshGroup
        {
            // The key passed to GetPropertyValue and SetPropertyValue is what the value is stored
            // under, so the getter and setter must use the same string; every property below
            // follows this pattern. The refresh group is always written to the markup, even when
            // empty, but is added to the abstract form only when it is non-empty.
            get { return GetPropertyValue<string>("AutoRefreshGroup"); }
            set { SetPropertyValue("AutoRefreshGroup", value); }
        }

        // Reference to a query object, limited to QueryObject by the settings attribute. When it
        // is set, both generators resolve it against a model to write Object and ObjectName; when
        // it is null, neither attribute is written.
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(QueryObject))]
        [Category("Data Bindings")]
        [DefaultValue("")]

        public KBObjectReference Object
        {
            get { return GetPropertyValue<KBObjectReference>("Object"); }
            set { SetPropertyValue("Object", value); }
        }

        // Passed through as the text "True" or "False" in both outputs, under the same name
        // UseCache.
        [NodePropertyDefinition]
        [Category("Data Bindings")]
        [DefaultValue("false")]

        public bool UseCache
        {
            get { return GetPropertyValue<bool>("UseCache"); }
            set { SetPropertyValue("UseCache", value); }
        }


        // Like the other boolean settings, ShrinkToFit reaches both outputs only as "True" or
        // "False".
        [NodePropertyDefinition]
        [Category("Appearance")]
        [DefaultValue("false")]

        public bool ShrinkToFit
        {
            get { return GetPropertyValue<bool>("ShrinkToFit"); }
            set { SetPropertyValue("ShrinkToFit", value); }
        }

        [NodePropertyDefinition]
        [Category("Appearance")]
        [DefaultValue("false")]

        public bool AutoResize
        {
            get { return GetPropertyValue<bool>("AutoResize"); }
            set { SetPropertyValue("AutoResize", value); }
        }

        // Width is kept as text, with MeasureValidResolver as its validity resolver, rather than
        // stored as a number. It is copied into the Width attribute exactly as entered; the
        // default is 580.
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [Category("Appearance")]
        [DefaultValue("580")]

        public string Width
        {
            get { return GetPropertyValue<string>("Width"); }
            set { SetPropertyValue("Width", value); }
        }

        // Handled the same way as Width, with a default of 470; Height is written before Width in
        // both outputs.
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [Category("Appearance")]
        [DefaultValue("470")]

        public string Height
        {
            get { return GetPropertyValue<string>("Height"); }
            set { SetPropertyValue("Height", value); }
        }

        [NodePropertyDefinition]
        [Category("Appearance")]
        [DefaultValue("false")]

        //HideMeasuresPropertiesBox

        public bool HideMeasuresPropertiesBox
        {
            get { return GetPropertyValue<bool>("HideMeasuresPropertiesBox"); }
            set { SetPropertyValue("HideMeasuresPropertiesBox", value); }
        }

        // No DefaultValue is declared here. Each generator maps the value to its own text:
        // OnlyFunctionTypeSelector becomes "Indicators only" in the markup but
        // "OnlyFunctionTypeSelector" in the abstract form, and BothSelectors becomes "All" versus
        // "BothSelectors".
        [NodePropertyDefinition]
        [Category("Appearance")]

        public AxesSelectorsEnum AxesSelectors
        {
            get { return GetPropertyValue<AxesSelectorsEnum>("AxesSelectors"); }
            set { SetPropertyValue("AxesSelectors", value); }
        }

        [NodePropertyDefinition]
        [Category("Appearance")]
        [DefaultValue("false")]        
        public bool DisableExpandCollapse
        {
            get { return GetPropertyValue<bool>("DisableExpandCollapse"); }
            set { SetPropertyValue("DisableExpandCollapse", value); }
        }

        [NodePropertyDefinition]
        [Category("Appearance")]
        [DefaultValue("false")]
        public bool AllowChangeAxesOrder
        {            
            get { return GetPropertyValue<bool>("AllowChangeAxesOrder"); }
            set { SetPropertyValue("AllowChangeAxesOrder", value); }
        }

        [NodePropertyDefinition]
        [Category("Appearance")]
        [DefaultValue("false")]
        public bool DisableColumnSort
        {
            get { return GetPropertyValue<bool>("DisableColumnSort"); }
            set { SetPropertyValue("DisableColumnSort", value); }
        }


        // The font settings are copied straight into FontFamily, FontSize and FontColor in both
        // outputs. FontSize is text with the same measure resolver as the sizes above.
        [NodePropertyDefinition]
        [Category("Appearance/Font")]
        [DefaultValue("Verdana")]

        public string FontFamily
        {
            get { return GetPropertyValue<string>("FontFamily"); }
            set { SetPropertyValue("FontFamily", value); }
        }

        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [Category("Appearance/Font")]
        [DefaultValue("11")]

        public string FontSize
        {
            get { return GetPropertyValue<string>("FontSize"); }
            set { SetPropertyValue("FontSize", value); }
        }

        // Stored as a Color but written through Color.Name, so the default Black is emitted as
        // "Black".
        [NodePropertyDefinition]
        [Category("Appearance/Font")]
        [DefaultValue("Black")]

        public Color FontColor
        {
            get { return GetPropertyValue<Color>("FontColor"); }
            set { SetPropertyValue("FontColor", value); }
        }        

        //EXPORT OPTIONS

        [NodePropertyDefinition]
        [Category("Export")]
        [DefaultValue("")]

        public string ExportHeader
        {
            // Header text for exports, written as ExportHeader in both outputs even when empty.
            get { return GetPropertyValue<string>("ExportHeader"); }
            set { SetPropertyValue("ExportHeader", value); }
        }

        // The size is written under the attribute name ExportHeaderHeight, not ExportHeaderSize,
        // in both outputs. Like the other measures it is kept as text; the default is 0.
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [Category("Export")]
        [DefaultValue("0")]

        public string ExportHeaderSize
        {
            get { return GetPropertyValue<string>("ExportHeaderSize"); }
            set { SetPropertyValue("ExportHeaderSize", value); }
        }

        // The five ExportTo flags default to true and are each written as "True" or "False".
        // ExportToPDF is emitted earlier than the other four in both outputs, so attribute order
        // does not follow declaration order.
        [NodePropertyDefinition]
        [Category("Export")]
        [DefaultValue(true)]

        public bool ExportToXML
        {
            get { return GetPropertyValue<bool>("ExportToXML"); }
            set { SetPropertyValue("ExportToXML", value); }
        }

        [NodePropertyDefinition]
        [Category("Export")]       
        [DefaultValue(true)]
        
        public bool ExportToHTML
        {
            get { return GetPropertyValue<bool>("ExportToHTML"); }
            set { SetPropertyValue("ExportToHTML", value); }
        }

        [NodePropertyDefinition]
        [Category("Export")]
        [DefaultValue(true)]

        public bool ExportToXLS
        {
            get { return GetPropertyValue<bool>("ExportToXLS"); }
            set { SetPropertyValue("ExportToXLS", value); }
        }

        [NodePropertyDefinition]
        [Category("Export")]
        [DefaultValue(true)]

        public bool ExportToXLSX
        {
            get { return GetPropertyValue<bool>("ExportToXLSX"); }
            set { SetPropertyValue("ExportToXLSX", value); }
        }

        [NodePropertyDefinition]
        [Category("Export")]
        [DefaultValue(true)]

        public bool ExportToPDF
        {
            get { return GetPropertyValue<bool>("ExportToPDF"); }
            set { SetPropertyValue("ExportToPDF", value); }
        }

        // The output kind of the viewer. IsVisibleProperty uses it to hide ChartType for
        // PivotTable, Table and Map and to show the map options only for Map. The abstract form
        // includes map keys only when it is Map. It is written in both outputs by its enum member
        // name.
        [NodePropertyDefinition]        
        [Category("Output")]

        public TypeEnum Type
        {
            get { return GetPropertyValue<TypeEnum>("Type"); }
            set { SetPropertyValue("Type", value); }
        }

        // The visibility resolver is keyed to changes of Type. IsVisibleProperty shows this
        // property only when Type is none of PivotTable, Table or Map.
        [NodePropertyDefinition]
        [Category("Output")]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Type")]

        public ChartTypeEnum ChartType
        {
            get { return GetPropertyValue<ChartTypeEnum>("ChartType"); }
            set { SetPropertyValue("ChartType", value); }
        }

        // The property name starts in lower case, but both outputs write it as XAxisTitle. The
        // markup always writes it, while the abstract form skips an empty title; yAxisTitle below
        // follows the same rule.
        [NodePropertyDefinition]        
        [Category("Output")]

        public string xAxisTitle
        {
            get { return GetPropertyValue<string>("xAxisTitle"); }
            set { SetPropertyValue("xAxisTitle", value); }
        }

        [NodePropertyDefinition]
        [Category("Output")]

        public string yAxisTitle
        {
            get { return GetPropertyValue<string>("yAxisTitle"); }
            set { SetPropertyValue("yAxisTitle", value); }
        }

        // The renderer choice is translated rather than written by name.
        // GetValueForQueryRenderEnumHTML feeds the markup and GetValueForQueryRenderEnumAbstract
        // feeds the abstract form. So AdobeFlashPlayer becomes "AdobeFlashPlayer" or "flash", and
        // every other value becomes "JavaScript" or "htmlandjs"; the pivots and tables renderer
        // below works the same way.
        [NodePropertyDefinition]
        [Category("Output")]

        public QueryRenderEnum PreferredRendererForQueryViewerCharts
        {
            get { return GetPropertyValue<QueryRenderEnum>("PreferredRendererForQueryViewerCharts"); }
            set { SetPropertyValue("PreferredRendererForQueryViewerCharts", value); }
        }

        [NodePropertyDefinition]
        [Category("Output")]

        public QueryRenderEnum PreferredRendererForQueryViewerPivotsAndTables
        {
            get { return GetPropertyValue<QueryRenderEnum>("PreferredRendererForQueryViewerPivotsAndTables"); }
            set { SetPropertyValue("PreferredRendererForQueryViewerPivotsAndTables", value); }
        }

        // Paging defaults to true and PageSize to the text 10. Both are written in both outputs,
        // whatever the other one holds.
        [NodePropertyDefinition]
        [Category("Output")]
        [DefaultValue(true)]

        public bool Paging
        {
            get { return GetPropertyValue<bool>("Paging"); }
            set { SetPropertyValue("Paging", value); }
        }

        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [Category("Output")]
        [DefaultValue("10")]

        public string PageSize
        {
            get { return GetPropertyValue<string>("PageSize"); }
            set { SetPropertyValue("PageSize", value); }
        }

        // Written by enum member name in both outputs; no mapping table is applied to this value.
        [NodePropertyDefinition]
        [Category("Output")]

        public XAxisLabelsEnum XAxisLabels
        {
            get { return GetPropertyValue<XAxisLabelsEnum>("XAxisLabels"); }
            set { SetPropertyValue("XAxisLabels", value); }
        }

        [NodePropertyDefinition]
        [Category("Output")]
        [DefaultValue(true)]

        public bool ShowValues
        {
            get { return GetPropertyValue<bool>("ShowValues"); }
            set { SetPropertyValue("ShowValues", value); }
        }

        // Only ColumnsArea and RowsArea produce output, as ShowDataLabelsIn with "Columns" or
        // "Rows"; any other value leaves the attribute out in both generators.
        [NodePropertyDefinition]
        [Category("Output")]

        public ShowDataLabelsEnum ShowDataLabels
        {
            get { return GetPropertyValue<ShowDataLabelsEnum>("ShowDataLabels"); }
            set { SetPropertyValue("ShowDataLabels", value); }
        }

        [NodePropertyDefinition]
        [Category("State management")]
        [DefaultValue(true)]

        public bool RememberLayout
        {
            get { return GetPropertyValue<bool>("RememberLayout"); }
            set { SetPropertyValue("RememberLayout", value); }
        }

        #region Map

        // The map options are visible only when Type is Map. The abstract form writes MapType and
        // Region only for a Map, and the markup built by GetUserControlProperties writes none of
        // the map options.
        [NodePropertyDefinition]
        [Category("Map options")]
        [DefaultValue(QueryObjectPropertiesObject.MapType_Enum.Dots)]
        [BaseDesignerNodeVisibleResolver("Type")]
        public QueryObjectPropertiesObject.MapType_Enum MapType
        {
            get { return GetPropertyValue<QueryObjectPropertiesObject.MapType_Enum>("MapType"); }
            set { SetPropertyValue("MapType", value); }
        }

        // Region decides which detail follows: RegionalCountry adds Continent, Country adds
        // Country, and any other region, including the World default, adds neither.
        [NodePropertyDefinition]
        [Category("Map options")]
        [DefaultValue(QueryObjectPropertiesObject.Region_Enum.World)]
        [BaseDesignerNodeVisibleResolver("Type")]

        public QueryObjectPropertiesObject.Region_Enum Region
        {
            get { return GetPropertyValue<QueryObjectPropertiesObject.Region_Enum>("Region"); }
            set { SetPropertyValue("Region", value); }
        }       

        // Visible only for a Map whose Region is Country. It is written as the code that
        // GetCountryCode finds for the enum member, not as the member name.
        [NodePropertyDefinition]
        [Category("Map options")]
        [DefaultValue(QueryObjectPropertiesObject.Country_Enum.Argentina)]
        [BaseDesignerNodeVisibleResolver("Type:Region")]
        public QueryObjectPropertiesObject.Country_Enum Country
        {
            get { return GetPropertyValue<QueryObjectPropertiesObject.Country_Enum>("Country"); }
            set { SetPropertyValue("Country", value); }
        }

        // Visible only for a Map whose Region is RegionalCountry, and then written by enum member
        // name under the key Continent.
        [NodePropertyDefinition]
        [Category("Map options")]
        [DefaultValue(QueryObjectPropertiesObject.Continent_Enum.NorthAmerica)]
        [BaseDesignerNodeVisibleResolver("Type:Region")]
        public QueryObjectPropertiesObject.Continent_Enum Continent
        {
            get { return GetPropertyValue<QueryObjectPropertiesObject.Continent_Enum>("Continent"); }
            set { SetPropertyValue("Continent", value); }
        }

        #endregion

        #endregion

        #region IWebFormGenerator Members

        // Produces one self-closing gxQueryViewer element whose attributes all come from
        // GetUserControlProperties. Every attribute ends with a space, so the element ends with a
        // space followed by the closing slash.
        public string GetWebForm(WebFormPart webFormPart)
        {
            return string.Format("<gxQueryViewer {0} />", GetUserControlProperties(webFormPart));            
        }

        // Builds the attribute list as a single string, writing each attribute as Name="value"
        // with a trailing space so the next one can be appended directly. Booleans become "True"
        // or "False", enum settings go through switches or ToString, and the eight variable
        // bindings are escaped for markup. The order of the appends is the order of the attributes
        // in the element.
        private string GetUserControlProperties(WebFormPart webFormPart)
        {
            StringBuilder addOnProperties = new StringBuilder();

            //ALL PROPERTIES

            addOnProperties.AppendFormat("ControlName=\"{0}\" ", GetControlNameFromId("QueryViewer"));
            addOnProperties.AppendFormat("Height=\"{0}\" ", Height);
            addOnProperties.AppendFormat("Width=\"{0}\" ", Width);

            addOnProperties.AppendFormat("FontFamily=\"{0}\" ", FontFamily);
            addOnProperties.AppendFormat("FontSize=\"{0}\" ", FontSize);
            addOnProperties.AppendFormat("FontColor=\"{0}\" ", FontColor.Name);
            addOnProperties.AppendFormat("XAxisTitle=\"{0}\" ", this.xAxisTitle);
            addOnProperties.AppendFormat("YAxisTitle=\"{0}\" ", this.yAxisTitle);

            addOnProperties.AppendFormat("AutoRefreshGroup=\"{0}\" ", this.AutoRefreshGroup);            

            
            addOnProperties.AppendFormat("PageSize=\"{0}\" ", this.PageSize);
            addOnProperties.AppendFormat("ExportHeader=\"{0}\" ", this.ExportHeader);            

            addOnProperties.AppendFormat("HideMeasuresPropertiesBox=\"{0}\" ", HideMeasuresPropertiesBox ? "True" : "False");
            addOnProperties.AppendFormat("ExportToPDF=\"{0}\" ", ExportToPDF ? "True" : "False");
            addOnProperties.AppendFormat("UseCache=\"{0}\" ", this.UseCache ? "True" : "False");
            addOnProperties.AppendFormat("RememberLayout=\"{0}\" ", RememberLayout ? "True" : "False");
            addOnProperties.AppendFormat("DisableExpandCollapse=\"{0}\" ", DisableExpandCollapse ? "True" : "False");                        
            addOnProperties.AppendFormat("DisableColumnSort=\"{0}\" ", DisableColumnSort ? "True" : "False");            
            addOnProperties.AppendFormat("ShowValues=\"{0}\" ", ShowValues ? "True" : "False");
            addOnProperties.AppendFormat("AutoResize=\"{0}\" ", AutoResize ? "True" : "False");
            addOnProperties.AppendFormat("Paging=\"{0}\" ", Paging ? "True" : "False");

            addOnProperties.AppendFormat("ExportToXML=\"{0}\" ", ExportToXML ? "True" : "False");
            addOnProperties.AppendFormat("ExportToHTML=\"{0}\" ", ExportToHTML ? "True" : "False");
            addOnProperties.AppendFormat("ExportToXLS=\"{0}\" ", ExportToXLS ? "True" : "False");
            addOnProperties.AppendFormat("ExportToXLSX=\"{0}\" ", ExportToXLSX ? "True" : "False");
            addOnProperties.AppendFormat("ShrinkToFit=\"{0}\" ", ShrinkToFit ? "True" : "False");            

            // The reference is resolved against the model reached by casting webFormPart to
            // KBObjectPart; the abstract version reads webFormPart.Model directly instead. Object
            // carries the reference text and ObjectName carries the resolved object's name.
            if (this.Object != null)
            {
                KBObject obj = this.Object.GetKBObject(((KBObjectPart)webFormPart).Model);
                addOnProperties.AppendFormat("Object=\"{0}\" ", this.Object.ToString());
                addOnProperties.AppendFormat("ObjectName=\"{0}\" ", obj.Name);
            }

           
            // Each event and data attribute points to a page variable, so its value is "&" plus
            // the variable name. Inside markup the ampersand must be escaped as "&amp;". For
            // example, a variable named Q1_Axes is written as Axes="&amp;Q1_Axes". The ids used
            // here must match the VariableDef ids on the class and the names yielded by
            // GetVariables.
            addOnProperties.AppendFormat("Axes=\"&amp;{0}\" ", this.GetVariableNameFromId("Axes"));            
            addOnProperties.AppendFormat("DragAndDropData=\"&amp;{0}\" ", this.GetVariableNameFromId("DragAndDropData"));
            addOnProperties.AppendFormat("FilterChangedData=\"&amp;{0}\" ", this.GetVariableNameFromId("FilterChangedData"));
            addOnProperties.AppendFormat("ItemClickData=\"&amp;{0}\" ", this.GetVariableNameFromId("ItemClickData"));
            addOnProperties.AppendFormat("ItemCollapseData=\"&amp;{0}\" ", this.GetVariableNameFromId("ItemCollapseData"));
            addOnProperties.AppendFormat("ItemDoubleClickData=\"&amp;{0}\" ", this.GetVariableNameFromId("ItemDoubleClickData"));
            addOnProperties.AppendFormat("ItemExpandData=\"&amp;{0}\" ", this.GetVariableNameFromId("ItemExpandData"));
            addOnProperties.AppendFormat("Parameters=\"&amp;{0}\" ", this.GetVariableNameFromId("Parameters"));

            addOnProperties.AppendFormat("AllowChangeAxesOrder=\"{0}\" ", AllowChangeAxesOrder ? "True" : "False");
            addOnProperties.AppendFormat("ExportHeaderHeight=\"{0}\" ", this.ExportHeaderSize);

            addOnProperties.AppendFormat("XAxisLabels=\"{0}\" ", XAxisLabels.ToString());

            // In the markup the chart type is written as its display text, with spaces and "&amp;"
            // for the combined types. If the value matches no case, no ChartType attribute is
            // written.
            switch(ChartType)
            {
                case ChartTypeEnum.Column:
                    addOnProperties.Append("ChartType=\"Column\" ");
                    break;
                case ChartTypeEnum.Column3D:
                    addOnProperties.Append("ChartType=\"Column 3D\" ");
                    break;
                case ChartTypeEnum.StackedColumn:
                    addOnProperties.Append("ChartType=\"Stacked column\" ");
                    break;
                case ChartTypeEnum.StackedColumn3D:
                    addOnProperties.Append("ChartType=\"Stacked column 3D\" ");
                    break;
                case ChartTypeEnum.Bar:
                    addOnProperties.Append("ChartType=\"Bar\" ");
                    break;
                case ChartTypeEnum.StackedBar:
                    addOnProperties.Append("ChartType=\"Stacked bar\" ");
                    break;
                case ChartTypeEnum.Area:
                    addOnProperties.Append("ChartType=\"Area\" ");
                    break;
                case ChartTypeEnum.StackedArea:
                    addOnProperties.Append("ChartType=\"Stacked area\" ");
                    break;
                case ChartTypeEnum.Line:
                    addOnProperties.Append("ChartType=\"Line\" ");
                    break;
                case ChartTypeEnum.Timeline:
                    addOnProperties.Append("ChartType=\"Timeline\" ");
                    break;
                case ChartTypeEnum.Pie:
                    addOnProperties.Append("ChartType=\"Pie\" ");
                    break;
                case ChartTypeEnum.Pie3D:
                    addOnProperties.Append("ChartType=\"Pie3D\" ");
                    break;
                case ChartTypeEnum.Doughnut:
                    addOnProperties.Append("ChartType=\"Doughnut\" ");
                    break;
                case ChartTypeEnum.Funnel:
                    addOnProperties.Append("ChartType=\"Funnel\" ");
                    break;
                case ChartTypeEnum.ColumnLine:
                    addOnProperties.Append("ChartType=\"Column &amp; Line\" ");
                    break;
                case ChartTypeEnum.Column3DLine:
                    addOnProperties.Append("ChartType=\"Column 3D &amp; Line\" ");
                    break;
            }

            // The markup uses display texts for the selector setting; for example, NoneSelector is
            // written as ShowAxesSelectors="None". A value outside the four cases writes no
            // ShowAxesSelectors attribute.
            switch(this.AxesSelectors)
            {
                case AxesSelectorsEnum.BothSelectors:
                    addOnProperties.Append("ShowAxesSelectors=\"All\" ");
                    break;
                case AxesSelectorsEnum.OnlyValuesSelector:
                    addOnProperties.Append("ShowAxesSelectors=\"Values only\" ");
                    break;
                case AxesSelectorsEnum.OnlyFunctionTypeSelector:
                    addOnProperties.Append("ShowAxesSelectors=\"Indicators only\" ");
                    break;
                case AxesSelectorsEnum.NoneSelector:
                    addOnProperties.Append("ShowAxesSelectors=\"None\" ");
                    break;
            }


            // ShowDataLabelsIn uses the same "Columns" and "Rows" texts here as in the abstract
            // form.
            switch(this.ShowDataLabels)
            {
                case ShowDataLabelsEnum.ColumnsArea:
                    addOnProperties.Append("ShowDataLabelsIn=\"Columns\" ");
                    break;
                case ShowDataLabelsEnum.RowsArea:
                    addOnProperties.Append("ShowDataLabelsIn=\"Rows\" ");
                    break;
            }
            // Type is written by enum member name, just before the two renderer attributes.
            addOnProperties.AppendFormat("Type=\"{0}\" ", this.Type.ToString());

            //-------------------------------------------------------------------
            // el valor HTML5 - Render using the native browser capabilities on charts
            // se debe poner en AdobeFlashPlayer o en JavaScript.
            //------------------------------------------------------------------

            addOnProperties.AppendFormat("PreferredRendererForQueryViewerCharts=\"{0}\" ", GetValueForQueryRenderEnumHTML(this.PreferredRendererForQueryViewerCharts));
            // Both renderer settings go through the markup helper. A Flash choice yields
            // "AdobeFlashPlayer", and any other value, including GetLayoutWithHTML5Support, yields
            // "JavaScript".
            addOnProperties.AppendFormat("PreferredRendererForQueryViewerPivotsAndTables=\"{0}\" ", GetValueForQueryRenderEnumHTML(PreferredRendererForQueryViewerPivotsAndTables));
            return addOnProperties.ToString();
        }

        // Builds the abstract form in two steps. The property dictionary is filled first, then
        // handed to WebLayoutHelper.UserControl together with the control name and the control
        // type QueryViewer. The model passed here comes from FormDesignerPart, while the
        // dictionary resolves the query object through webFormPart's model.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            Dictionary<string, object> queryViewerProperties = GetQueryPropertiesAbstract(webFormPart);
            return WebLayoutHelper.UserControl(FormDesignerPart.Model, GetControlNameFromId("QueryViewer"), "QueryViewer", queryViewerProperties);
        }

        // Collects the same settings as the markup in a dictionary keyed by attribute name.
        // Dictionary.Add throws ArgumentException on a repeated key, so each key may be added only
        // once, and a new setting needs a key not used elsewhere in this method. Values differ
        // from the markup in places: enums are written by member name, renderers use the abstract
        // helper, variable bindings carry a plain ampersand, and empty titles and an empty refresh
        // group are skipped.
        private Dictionary<string, object> GetQueryPropertiesAbstract(WebFormPart webFormPart)
        {
            Dictionary<string, object> queryViewerProperties = new Dictionary<string, object>();
            queryViewerProperties.Add("Height", this.Height);
            queryViewerProperties.Add("Width", this.Width);
            queryViewerProperties.Add("FontFamily", this.FontFamily);
            queryViewerProperties.Add("FontSize", this.FontSize);
            queryViewerProperties.Add("FontColor", this.FontColor.Name);

            // These keys are optional: a null or empty title is left out rather than added as an
            // empty value.
            if (!string.IsNullOrEmpty(this.xAxisTitle))
                queryViewerProperties.Add("XAxisTitle", this.xAxisTitle);

            if (!string.IsNullOrEmpty(this.yAxisTitle))
                queryViewerProperties.Add("YAxisTitle", this.yAxisTitle);

            if (!string.IsNullOrEmpty(this.AutoRefreshGroup))
                queryViewerProperties.Add("AutoRefreshGroup", this.AutoRefreshGroup);            

            queryViewerProperties.Add("PageSize", this.PageSize);
            queryViewerProperties.Add("ExportHeader", this.ExportHeader);            
            queryViewerProperties.Add("HideMeasuresPropertiesBox", HideMeasuresPropertiesBox ? "True" : "False");
            queryViewerProperties.Add("ExportToPDF", ExportToPDF ? "True" : "False");
            queryViewerProperties.Add("UseCache", this.UseCache ? "True" : "False");
            queryViewerProperties.Add("RememberLayout", RememberLayout ? "True" : "False");
            queryViewerProperties.Add("DisableExpandCollapse", DisableExpandCollapse ? "True" : "False");                        
            queryViewerProperties.Add("DisableColumnSort", DisableColumnSort ? "True" : "False");            
            queryViewerProperties.Add("ShowValues", ShowValues ? "True" : "False");
            queryViewerProperties.Add("AutoResize", AutoResize ? "True" : "False");
            queryViewerProperties.Add("Paging", Paging ? "True" : "False");
            queryViewerProperties.Add("ExportToXML", ExportToXML ? "True" : "False");
            queryViewerProperties.Add("ExportToHTML", ExportToHTML ? "True" : "False");
            queryViewerProperties.Add("ExportToXLS", ExportToXLS ? "True" : "False");
            queryViewerProperties.Add("ExportToXLSX", ExportToXLSX ? "True" : "False");
            queryViewerProperties.Add("ShrinkToFit", ShrinkToFit ? "True" : "False");            
            queryViewerProperties.Add("AllowChangeAxesOrder", AllowChangeAxesOrder ? "True" : "False");
            queryViewerProperties.Add("ExportHeaderHeight", this.ExportHeaderSize);

            // Resolution uses webFormPart.Model; when Object is null, neither Object nor
            // ObjectName is added.
            if (this.Object != null)
            {
                KBObject obj = this.Object.GetKBObject(webFormPart.Model);
                queryViewerProperties.Add("Object", this.Object.ToString());
                queryViewerProperties.Add("ObjectName", obj.Name);
            }

            // Variable bindings take a plain ampersand here, with no markup escaping. A variable
            // named Sales_Axes therefore gives "&Sales_Axes", where the markup writes the escaped
            // form.
            queryViewerProperties.Add("Axes", string.Format("&{0}", this.GetVariableNameFromId("Axes")));
            queryViewerProperties.Add("DragAndDropData", string.Format("&{0}", this.GetVariableNameFromId("DragAndDropData")));
            queryViewerProperties.Add("FilterChangedData", string.Format("&{0}", this.GetVariableNameFromId("FilterChangedData")));
            queryViewerProperties.Add("ItemClickData", string.Format("&{0}", this.GetVariableNameFromId("ItemClickData")));
            queryViewerProperties.Add("ItemCollapseData", string.Format("&{0}", this.GetVariableNameFromId("ItemCollapseData")));
            queryViewerProperties.Add("ItemDoubleClickData", string.Format("&{0}", this.GetVariableNameFromId("ItemDoubleClickData")));
            queryViewerProperties.Add("ItemExpandData", string.Format("&{0}", this.GetVariableNameFromId("ItemExpandData")));
            queryViewerProperties.Add("Parameters", string.Format("&{0}", this.GetVariableNameFromId("Parameters")));

            //-------------------------------------------------------------------
            // el valor HTML5 - Render using the native browser capabilities on charts
            // se debe poner en AdobeFlashPlayer o en JavaScript.
            //------------------------------------------------------------------

            queryViewerProperties.Add("PreferredRendererForQueryViewerCharts", GetValueForQueryRenderEnumAbstract(PreferredRendererForQueryViewerCharts));
            // A Flash renderer becomes "flash" and anything else becomes "htmlandjs".
            queryViewerProperties.Add("PreferredRendererForQueryViewerPivotsAndTables", GetValueForQueryRenderEnumAbstract(PreferredRendererForQueryViewerPivotsAndTables));
                    
            queryViewerProperties.Add("XAxisLabels", XAxisLabels.ToString());

            // Chart types are written by enum member name without spaces. For example,
            // Column3DLine stays "Column3DLine", where the markup writes "Column 3D &amp; Line". A
            // value that matches no case adds no ChartType key.
            switch (ChartType)
            {
                case ChartTypeEnum.Column:
                    queryViewerProperties.Add("ChartType", "Column");
                    break;
                case ChartTypeEnum.Column3D:
                    queryViewerProperties.Add("ChartType", "Column3D");                    
                    break;
                case ChartTypeEnum.StackedColumn:
                    queryViewerProperties.Add("ChartType", "StackedColumn");
                    break;
                case ChartTypeEnum.StackedColumn3D:
                    queryViewerProperties.Add("ChartType", "StackedColumn3D");
                    break;
                case ChartTypeEnum.Bar:
                    queryViewerProperties.Add("ChartType", "Bar");
                    break;
                case ChartTypeEnum.StackedBar:
                    queryViewerProperties.Add("ChartType", "StackedBar");
                    break;
                case ChartTypeEnum.Area:
                    queryViewerProperties.Add("ChartType", "Area");
                    break;
                case ChartTypeEnum.StackedArea:
                    queryViewerProperties.Add("ChartType", "StackedArea");
                    break;
                case ChartTypeEnum.Line:
                    queryViewerProperties.Add("ChartType", "Line");
                    break;
                case ChartTypeEnum.Timeline:
                    queryViewerProperties.Add("ChartType", "Timeline");
                    break;
                case ChartTypeEnum.Pie:
                    queryViewerProperties.Add("ChartType", "Pie");
                    break;
                case ChartTypeEnum.Pie3D:
                    queryViewerProperties.Add("ChartType", "Pie3D");
                    break;
                case ChartTypeEnum.Doughnut:
                    queryViewerProperties.Add("ChartType", "Doughnut");
                    break;
                case ChartTypeEnum.Funnel:
                    queryViewerProperties.Add("ChartType", "Funnel");
                    break;
                case ChartTypeEnum.ColumnLine:
                    queryViewerProperties.Add("ChartType", "ColumnLine");
                    break;
                case ChartTypeEnum.Column3DLine:
                    queryViewerProperties.Add("ChartType", "Column3DLine");
                    break;
            }

            // Selector values are written by enum member name, unlike the display texts used in
            // the markup.
            switch (this.AxesSelectors)
            {
                case AxesSelectorsEnum.BothSelectors:
                    queryViewerProperties.Add("ShowAxesSelectors", "BothSelectors");
                    break;
                case AxesSelectorsEnum.OnlyValuesSelector:
                    queryViewerProperties.Add("ShowAxesSelectors", "OnlyValuesSelector");
                    break;
                case AxesSelectorsEnum.OnlyFunctionTypeSelector:
                    queryViewerProperties.Add("ShowAxesSelectors", "OnlyFunctionTypeSelector");
                    break;
                case AxesSelectorsEnum.NoneSelector:
                    queryViewerProperties.Add("ShowAxesSelectors", "NoneSelector");
                    break;
            }

            switch (this.ShowDataLabels)
            {
                case ShowDataLabelsEnum.ColumnsArea:
                    queryViewerProperties.Add("ShowDataLabelsIn", "Columns");
                    break;
                case ShowDataLabelsEnum.RowsArea:
                    queryViewerProperties.Add("ShowDataLabelsIn", "Rows");
                    break;
            }

            queryViewerProperties.Add("Type", this.Type.ToString());

            // Map keys are added only for the Map type. For example, Type Map with Region World
            // adds only MapType and Region. Region RegionalCountry also adds Continent, and Region
            // Country also adds the code returned by GetCountryCode.
            if (this.Type == TypeEnum.Map)
            {
                queryViewerProperties.Add("MapType", this.MapType.ToString());
                queryViewerProperties.Add("Region", this.Region.ToString());
                if (this.Region == QueryObjectPropertiesObject.Region_Enum.RegionalCountry)
                    queryViewerProperties.Add("Continent", this.Continent.ToString());
                else if (this.Region == QueryObjectPropertiesObject.Region_Enum.Country)
                    queryViewerProperties.Add("Country", GetCountryCode(this.Country));
            }
            return queryViewerProperties;
        }

        // Looks up the country code by reflection. It scans the public static fields of
        // Country_Values, keeps the constants (literal and not readonly) whose field name equals
        // the enum member name, and returns the first match with every "id_" removed; a matching
        // constant with the value "id_XY" yields "XY". When no field matches, null is returned and
        // stored as the Country value. The loop variable is typed string, so a matching constant
        // of another type would throw InvalidCastException.
        private string GetCountryCode(QueryObjectPropertiesObject.Country_Enum countryEnum)
        {
            foreach (string item in typeof(QueryObjectPropertiesObject.Country_Values).GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public).Where(x => x.IsLiteral && !x.IsInitOnly && x.Name == countryEnum.ToString()).Select(x => x.GetValue(null)))
            {
                return item.Replace("id_", "");
            }
            return null;
        }

        // Any value other than AdobeFlashPlayer, including values outside the enum, falls to the
        // default label. That label shares the GetLayoutWithHTML5Support case and returns
        // "htmlandjs".
        private string GetValueForQueryRenderEnumAbstract(QueryRenderEnum render)
        {
            switch (render)
            {
                case QueryRenderEnum.AdobeFlashPlayer: return "flash";                
                default:
                case QueryRenderEnum.GetLayoutWithHTML5Support: return "htmlandjs";
            }
        }

        // Same shape as the abstract helper but with the markup texts: AdobeFlashPlayer stays
        // "AdobeFlashPlayer" and every other value becomes "JavaScript".
        private string GetValueForQueryRenderEnumHTML(QueryRenderEnum render)
        {
            switch (render)
            {
                case QueryRenderEnum.AdobeFlashPlayer: return "AdobeFlashPlayer";
                default:
                case QueryRenderEnum.GetLayoutWithHTML5Support: return "JavaScript";
            }
        }

        #endregion

        #region IVariablesGenerator members

        // An iterator, so nothing here runs until the caller enumerates the result, and each step
        // yields one variable. The variables part must belong to a WebPanel; otherwise the as-cast
        // gives null and the first use of webLayout throws NullReferenceException during
        // enumeration. Each block constructs a Variable with the panel's variable collection,
        // types it by parsing a type name against the panel's model, and pairs it with an id. The
        // ten ids match the ten VariableDef ids on the class.
        IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varParts)
        {
            WebPanel webLayout = varParts.KBObject as WebPanel;
            Jalnora.Genexus.Common.Variable var;

            //QueryViewer variables

            var = new Jalnora.Genexus.Common.Variable(webLayout.Variables);
            // Only the type name and the id change from block to block. The local var is
            // reassigned to a fresh Variable in each block, so the yielded FormVariable objects
            // never share one Variable.
            Genexus.Types.DataType.ParseInto(webLayout.Model, "QueryViewerDragAndDropData", var);
            yield return new FormVariable(var, "DragAndDropData");

            var = new Jalnora.Genexus.Common.Variable(webLayout.Variables);
            Genexus.Types.DataType.ParseInto(webLayout.Model, "QueryViewerItemExpandData", var);
            yield return new FormVariable(var, "ItemExpandData");

            var = new Jalnora.Genexus.Common.Variable(webLayout.Variables);
            Genexus.Types.DataType.ParseInto(webLayout.Model, "QueryViewerItemCollapseData", var);
            yield return new FormVariable(var, "ItemCollapseData");

            var = new Jalnora.Genexus.Common.Variable(webLayout.Variables);
            Genexus.Types.DataType.ParseInto(webLayout.Model, "QueryViewerFilterChangedData", var);
            yield return new FormVariable(var, "FilterChangedData");

            var = new Jalnora.Genexus.Common.Variable(webLayout.Variables);
            Genexus.Types.DataType.ParseInto(webLayout.Model, "QueryViewerItemClickData", var);
            yield return new FormVariable(var, "ItemClickData");

            var = new Jalnora.Genexus.Common.Variable(webLayout.Variables);
            Genexus.Types.DataType.ParseInto(webLayout.Model, "QueryViewerItemDoubleClickData", var);
            yield return new FormVariable(var, "ItemDoubleClickData");

            var = new Jalnora.Genexus.Common.Variable(webLayout.Variables);
            Genexus.Types.DataType.ParseInto(webLayout.Model, "QueryViewerAxes", var);
            yield return new FormVariable(var, "Axes");

            //Axis variable

            var = new Jalnora.Genexus.Common.Variable(webLayout.Variables);
            // The dotted type name refers to Axis inside QueryViewerAxes; Parameter below uses the
            // same form with QueryViewerParameters.
            Genexus.Types.DataType.ParseInto(webLayout.Model, "QueryViewerAxes.Axis", var);
            yield return new FormVariable(var, "Axis");

            var = new Jalnora.Genexus.Common.Variable(webLayout.Variables);
            Genexus.Types.DataType.ParseInto(webLayout.Model, "QueryViewerParameters", var);
            yield return new FormVariable(var, "Parameters");

            //Parameter variable

            var = new Jalnora.Genexus.Common.Variable(webLayout.Variables);
            Genexus.Types.DataType.ParseInto(webLayout.Model, "QueryViewerParameters.Parameter", var);
            yield return new FormVariable(var, "Parameter");
        }
        #endregion

        #region INodeIsVisibleProperty members

        // Decides visibility by property name. The ChartType case reads Type from the supplied
        // property bag, while the map cases read this node's own Type and Region. For example,
        // Type Map with Region Country shows MapType, Region and Country but hides Continent and
        // ChartType. Every other name is visible.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "ChartType":
                    return (propertyBag.GetPropertyValue<TypeEnum>("Type") != TypeEnum.PivotTable && propertyBag.GetPropertyValue<TypeEnum>("Type") != TypeEnum.Table && propertyBag.GetPropertyValue<TypeEnum>("Type") != TypeEnum.Map);
                case "MapType":
                    return Type == TypeEnum.Map;
                case "Region":
                    return Type == TypeEnum.Map;
                case "Continent":
                    return (Type == TypeEnum.Map && Region == QueryObjectPropertiesObject.Region_Enum.RegionalCountry);
                case "Country":
                    return (Type == TypeEnum.Map && Region == QueryObjectPropertiesObject.Region_Enum.Country);
                default:
                    return true;
            }
        }
        #endregion

        #region BaseDesignerNode members

        // Returns a constant help page id; no property affects it.
        public override int GetHelpPageId()
        {
            return 20183;
        }

        #endregion
    }
}
