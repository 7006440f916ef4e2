/*
 * Describes a query viewer control for a web panel designer and turns its settings into form
 * output. Each public property keeps its value in the node's property bag under a key equal to its
 * own name, and both output paths read the values back through those getters. GetWebForm renders a
 * single gxQueryViewer markup tag. GetAbstractWebForm builds a name-to-value dictionary that
 * WebLayoutHelper turns into a user control, and it spells several of the same settings
 * differently. GetVariables creates the variables named by the class attributes, and both outputs
 * refer to eight of them by name, with an ampersand in front.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Text;

using Artech.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Layout;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.Types;
using Artech.GXplorer.Common.Objects;
using Artech.Common.Properties;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Selection;
using Artech.Common.Framework;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework.References;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Architecture.Common;
using Jalnora.SELDAZO.ObjectDesigner.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [VariableDef("Axes", VariableVisibilityType_Enum.Invisible, "{InternalName}_Axes")]
    [VariableDef("ItemExpandData", VariableVisibilityType_Enum.Invisible, "{InternalName}_ItemExpandData")]
    [VariableDef("ItemDoubleClickData", VariableVisibilityType_Enum.Invisible, "{InternalName}_ItemDoubleClickData")]
    [VariableDef("ItemClickData", VariableVisibilityType_Enum.Invisible, "{InternalName}_ItemClickData")]
    [VariableDef("ItemCollapseData", VariableVisibilityType_Enum.Invisible, "{InternalName}_ItemCollapseData")]
    [VariableDef("DragAndDropData", VariableVisibilityType_Enum.Invisible, "{InternalName}_DragAndDropData")]
    [VariableDef("FilterChangedData", VariableVisibilityType_Enum.Invisible, "{InternalName}_FilterChangedData")]
    [ControlDef("QueryViewer", ControlType_Enum.Composite, ControlVisibilityType_Enum.Design, "QueryViewer_{InternalName}")]
    [NodeDefinition("QueryViewer",false, "LanviRa.Resources.Icons, QueryViewer", typeof(LanviRa.Resources.Icons), InternalNameVisible=true, InternalNameDescription="ControlName", CaptionProperties = "InternalName")]
    [VariableDef("Parameter", VariableVisibilityType_Enum.Invisible, "{InternalName}_Parameter")]
    [VariableDef("Parameters", VariableVisibilityType_Enum.Invisible, "{InternalName}_Parameters")]
    [VariableDef("Axis", VariableVisibilityType_Enum.Invisible, "{InternalName}_Axis")]
    public partial class QueryViewerNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, INodeIsVisibleProperty
    {		
        #region Rebuilt
		// Once a control name is set, the caption shows it. With a null or empty InternalName the
		// base caption is used, so a new, unnamed node still displays something.
		public override string InternalCaption
        {
            get 
            {
                return string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName;
            }
        }
		#region Generated

        // Every property below uses the same pattern: the getter and setter go through the
        // property bag, keyed by the property's own name. A rename must change the string key as
        // well, or stored values and lookups such as the "Type" read in IsVisibleProperty stop
        // matching.
        [NodePropertyDefinition()]
        [DefaultValue("")]
        [Category("General")]
        public string AutoRefreshGroup
        {
            get { return GetPropertyValue<string>("AutoRefreshGroup"); }
            set { SetPropertyValue("AutoRefreshGroup", value); }
        }
		
        // Holds a reference to the bound query, and the settings attribute limits the choices to
        // QueryObject. The reference can outlive its target, which is why both output methods
        // resolve it against a model before writing ObjectName.
        [NodePropertyDefinition()]
        [KBObjectReferenceSettings(typeof(QueryObject))]
        [Category("Data Bindings")]
        [DefaultValue("")]
        public KBObjectReference Object
        {
            get { return GetPropertyValue<KBObjectReference>("Object"); }
            set { SetPropertyValue("Object", value); }
        }

        [NodePropertyDefinition]
        [DefaultValue("false")]
        [Category("Data Bindings")]
        public bool UseCache
        {
            get { return GetPropertyValue<bool>("UseCache"); }
            set { SetPropertyValue("UseCache", value); }
        }

        [NodePropertyDefinition]
        [DefaultValue("false")]
        [Category("Appearance")]
        public bool ShrinkToFit
        {
            get { return GetPropertyValue<bool>("ShrinkToFit"); }
            set { SetPropertyValue("ShrinkToFit", value); }
        }

        [NodePropertyDefinition]
        [DefaultValue("false")]
        [Category("Appearance")]
        public bool AutoResize
        {
            get { return GetPropertyValue<bool>("AutoResize"); }
            set { SetPropertyValue("AutoResize", value); }
        }

        // Width, Height, FontSize, ExportHeaderSize and PageSize are strings checked by
        // MeasureValidResolver rather than numbers. Both output methods copy them unchanged, so
        // with the defaults the markup reads Width="580" Height="470".
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [DefaultValue("580")]
        [Category("Appearance")]
        public string Width
        {
            get { return GetPropertyValue<string>("Width"); }
            set { SetPropertyValue("Width", value); }
        }

        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [DefaultValue("470")]
        [Category("Appearance")]
        public string Height
        {
            get { return GetPropertyValue<string>("Height"); }
            set { SetPropertyValue("Height", value); }
        }

        [NodePropertyDefinition]
        [DefaultValue("false")]
        [Category("Appearance")]
        public bool HideMeasuresPropertiesBox
        {
            get { return GetPropertyValue<bool>("HideMeasuresPropertiesBox"); }
            set { SetPropertyValue("HideMeasuresPropertiesBox", value); }
        }

        // The output switches handle four AxesSelectorsEnum values, and each one maps to a
        // different ShowAxesSelectors text in the markup than in the abstract form.
        [NodePropertyDefinition]
        [Category("Appearance")]
        public AxesSelectorsEnum AxesSelectors
        {
            get { return GetPropertyValue<AxesSelectorsEnum>("AxesSelectors"); }
            set { SetPropertyValue("AxesSelectors", value); }
        }

        [NodePropertyDefinition]
        [DefaultValue("false")]
        [Category("Appearance")]
        public bool DisableExpandCollapse
        {
            get { return GetPropertyValue<bool>("DisableExpandCollapse"); }
            set { SetPropertyValue("DisableExpandCollapse", value); }
        }

        [NodePropertyDefinition]
        [DefaultValue("false")]
        [Category("Appearance")]
        public bool AllowChangeAxesOrder
        {
            get { return GetPropertyValue<bool>("AllowChangeAxesOrder"); }
            set { SetPropertyValue("AllowChangeAxesOrder", value); }
        }

        [NodePropertyDefinition]
        [DefaultValue("false")]
        [Category("Appearance")]
        public bool DisableColumnSort
        {
            get { return GetPropertyValue<bool>("DisableColumnSort"); }
            set { SetPropertyValue("DisableColumnSort", value); }
        }

        [NodePropertyDefinition]
        [DefaultValue("Verdana")]
        [Category("Appearance/Font")]
        public string FontFamily
        {
            get { return GetPropertyValue<string>("FontFamily"); }
            set { SetPropertyValue("FontFamily", value); }
        }

        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [DefaultValue("11")]
        [Category("Appearance/Font")]
        public string FontSize
        {
            get { return GetPropertyValue<string>("FontSize"); }
            set { SetPropertyValue("FontSize", value); }
        }

        // Stored as a Color but written out through Color.Name. The default Black therefore emits
        // FontColor="Black", while a color with no known name comes out as its hexadecimal ARGB
        // text.
        [NodePropertyDefinition]
        [DefaultValue("Black")]
        [Category("Appearance/Font")]
        public Color FontColor
        {
            get { return GetPropertyValue<Color>("FontColor"); }
            set { SetPropertyValue("FontColor", value); }
        }

        [NodePropertyDefinition]
        [DefaultValue("")]
        [Category("Export")]
        public string ExportHeader
        {
            get { return GetPropertyValue<string>("ExportHeader"); }
            set { SetPropertyValue("ExportHeader", value); }
        }

        // Both outputs write this value under the attribute name ExportHeaderHeight, so a search
        // of the output for ExportHeaderSize finds nothing.
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [DefaultValue("0")]
        [Category("Export")]
        public string ExportHeaderSize
        {
            get { return GetPropertyValue<string>("ExportHeaderSize"); }
            set { SetPropertyValue("ExportHeaderSize", value); }
        }

        // The five ExportTo flags default to true, so a new node emits True for all five until one
        // is switched off.
        [NodePropertyDefinition]
        [DefaultValue(true)]
        [Category("Export")]
        public bool ExportToXML
        {
            get { return GetPropertyValue<bool>("ExportToXML"); }
            set { SetPropertyValue("ExportToXML", value); }
        }

        [NodePropertyDefinition]
        [DefaultValue(true)]
        [Category("Export")]
        public bool ExportToHTML
        {
            get { return GetPropertyValue<bool>("ExportToHTML"); }
            set { SetPropertyValue("ExportToHTML", value); }
        }

        [NodePropertyDefinition]
        [DefaultValue(true)]
        [Category("Export")]
        public bool ExportToXLS
        {
            get { return GetPropertyValue<bool>("ExportToXLS"); }
            set { SetPropertyValue("ExportToXLS", value); }
        }

        [NodePropertyDefinition]
        [DefaultValue(true)]
        [Category("Export")]
        public bool ExportToXLSX
        {
            get { return GetPropertyValue<bool>("ExportToXLSX"); }
            set { SetPropertyValue("ExportToXLSX", value); }
        }

        [NodePropertyDefinition]
        [DefaultValue(true)]
        [Category("Export")]
        public bool ExportToPDF
        {
            get { return GetPropertyValue<bool>("ExportToPDF"); }
            set { SetPropertyValue("ExportToPDF", value); }
        }

        // Type decides whether ChartType is offered in the designer: IsVisibleProperty hides
        // ChartType when Type is PivotTable or Table. Both outputs write the Type enum member name
        // verbatim.
        [NodePropertyDefinition]
        [Category("Output")]
        public TypeEnum Type
        {
            get { return GetPropertyValue<TypeEnum>("Type"); }
            set { SetPropertyValue("Type", value); }
        }

        // The visibility resolver here names Type, the property whose value IsVisibleProperty
        // checks before hiding this one.
        [NodePropertyDefinition()]
        [Category("Output")]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Type")]
        public ChartTypeEnum ChartType
        {
            get { return GetPropertyValue<ChartTypeEnum>("ChartType"); }
            set { SetPropertyValue("ChartType", value); }
        }

        // The name is lowercase in code but emitted as XAxisTitle, and yAxisTitle likewise as
        // YAxisTitle. The markup always writes both, even when empty, whereas the abstract form
        // drops the empty ones.
        [NodePropertyDefinition()]
        [Category("Output")]
        public string xAxisTitle
        {
            get { return GetPropertyValue<string>("xAxisTitle"); }
            set { SetPropertyValue("xAxisTitle", value); }
        }

        [NodePropertyDefinition()]
        [Category("Output")]
        public string yAxisTitle
        {
            get { return GetPropertyValue<string>("yAxisTitle"); }
            set { SetPropertyValue("yAxisTitle", value); }
        }

        // Both renderer preferences go through GetValueForQueryRenderEnumHTML or
        // GetValueForQueryRenderEnumAbstract, and each of these separates only AdobeFlashPlayer
        // from every other value.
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

        [NodePropertyDefinition]
        [DefaultValue(true)]
        [Category("Output")]
        public bool Paging
        {
            get { return GetPropertyValue<bool>("Paging"); }
            set { SetPropertyValue("Paging", value); }
        }
		
        // PageSize is emitted whatever Paging holds, so the page size still reaches the control
        // when Paging is false.
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [Category("Output")]
        [DefaultValue("10")]
        public string PageSize
        {
            get { return GetPropertyValue<string>("PageSize"); }
            set { SetPropertyValue("PageSize", value); }
        }
		
        [NodePropertyDefinition]
        [Category("Output")]
        public XAxisLabelsEnum XAxisLabels
        {
            get { return GetPropertyValue<XAxisLabelsEnum>("XAxisLabels"); }
            set { SetPropertyValue("XAxisLabels", value); }
        }

        [NodePropertyDefinition]
        [DefaultValue(true)]
        [Category("Output")]
        public bool ShowValues
        {
            get { return GetPropertyValue<bool>("ShowValues"); }
            set { SetPropertyValue("ShowValues", value); }
        }

        // Only ColumnsArea and RowsArea produce a ShowDataLabelsIn entry. Any other value of this
        // enum leaves that attribute out of both outputs entirely.
        [NodePropertyDefinition]
        [Category("Output")]
        public ShowDataLabelsEnum ShowDataLabels
        {
            get { return GetPropertyValue<ShowDataLabelsEnum>("ShowDataLabels"); }
            set { SetPropertyValue("ShowDataLabels", value); }
        }

        [NodePropertyDefinition]
        [DefaultValue(true)]
        [Category("State management")]
        public bool RememberLayout
        {
            get { return GetPropertyValue<bool>("RememberLayout"); }
            set { SetPropertyValue("RememberLayout", value); }
        }

        #endregion

        /// <summary>
        /// Returns the HTML for the User Control placeholder
        /// </summary>
        /// <param name="webFormPart"></param>
        /// <returns>The query viewer tag with its properties</returns>
        public string GetWebForm(WebFormPart webFormPart)
        {
            // Every attribute that GetUserControlProperties appends ends in a space, so the result
            // is one self-closing tag. With InternalName "Sales" and the ControlDef pattern, it
            // would read <gxQueryViewer ControlName="QueryViewer_Sales" Height="470" ... />.
            return String.Format("<gxQueryViewer {0} />", GetUserControlProperties(webFormPart));
        }

        // Builds the attribute list in a fixed order: size and font, titles, paging and export
        // flags, the bound object, the event variables, then the attributes driven by enums. Any
        // enum value that a switch does not list adds no attribute at all.
        private string GetUserControlProperties(WebFormPart webFormPart)
        {  
            StringBuilder properties = new StringBuilder();
          #region HTML Properties
                // The id matches the ControlDef attribute on the class, so the emitted name
                // follows its QueryViewer_{InternalName} pattern and agrees with the name
                // GetAbstractWebForm passes.
                properties.AppendFormat("ControlName=\"{0}\" ", GetControlNameFromId("QueryViewer"));
               
                properties.AppendFormat("Height=\"{0}\" ", Height);
                properties.AppendFormat("Width=\"{0}\" ", Width);
				properties.AppendFormat("FontFamily=\"{0}\" ", FontFamily);
                properties.AppendFormat("FontSize=\"{0}\" ", FontSize);
                properties.AppendFormat("FontColor=\"{0}\" ", FontColor.Name);

                // These three are written even when empty, so the markup can carry XAxisTitle="";
                // GetQueryPropertiesAbstract skips them when empty.
                properties.AppendFormat("XAxisTitle=\"{0}\" ", xAxisTitle);
				properties.AppendFormat("YAxisTitle=\"{0}\" ", yAxisTitle);
				properties.AppendFormat("AutoRefreshGroup=\"{0}\" ", AutoRefreshGroup);

                properties.AppendFormat("PageSize=\"{0}\" ", PageSize);
                properties.AppendFormat("ExportHeader=\"{0}\" ", ExportHeader);
                // Each boolean is mapped by hand to the capitalized words True and False, the same
                // text that GetQueryPropertiesAbstract stores for the same key.
                properties.AppendFormat("HideMeasuresPropertiesBox=\"{0}\" ", HideMeasuresPropertiesBox ? "True" : "False");
                properties.AppendFormat("ExportToPDF=\"{0}\" ", ExportToPDF ? "True" : "False");
                properties.AppendFormat("UseCache=\"{0}\" ", UseCache ? "True" : "False");
                properties.AppendFormat("RememberLayout=\"{0}\" ", RememberLayout ? "True" : "False");
                properties.AppendFormat("DisableExpandCollapse=\"{0}\" ", DisableExpandCollapse ? "True" : "False");
                properties.AppendFormat("DisableColumnSort=\"{0}\" ", DisableColumnSort ? "True" : "False");
                properties.AppendFormat("ShowValues=\"{0}\" ", ShowValues ? "True" : "False");
                properties.AppendFormat("AutoResize=\"{0}\" ", AutoResize ? "True" : "False");
                properties.AppendFormat("Paging=\"{0}\" ", Paging ? "True" : "False");
                properties.AppendFormat("ExportToXML=\"{0}\" ", ExportToXML ? "True" : "False");
                properties.AppendFormat("ExportToHTML=\"{0}\" ", ExportToHTML ? "True" : "False");
                properties.AppendFormat("ExportToXLS=\"{0}\" ", ExportToXLS ? "True" : "False");
                properties.AppendFormat("ExportToXLSX=\"{0}\" ", ExportToXLSX ? "True" : "False");
                properties.AppendFormat("ShrinkToFit=\"{0}\" ", ShrinkToFit ? "True" : "False");

                // The object attributes are emitted only when a query is bound. When Object is
                // set but no longer resolves in webFormPart.Model, ObjectName is left out.
                if (Object != null)
                {
                    KBObject objRef = Object.GetKBObject(webFormPart.Model);
                    // The Object attribute comes from the reference's own text, so it does not
                    // depend on the lookup above succeeding.
                    properties.AppendFormat("Object=\"{0}\" ", Object.ToString());
                    if (objRef != null)
                        properties.AppendFormat("ObjectName=\"{0}\" ", objRef.Name);
                }

                // The ampersand marks a variable reference. It is escaped as "&amp;" because this
                // output is markup, whereas the abstract form at GetQueryPropertiesAbstract uses a
                // bare "&". For example, with InternalName "Sales" this would read
                // Axes="&amp;Sales_Axes" per the VariableDef pattern.
                properties.AppendFormat("Axes=\"&amp;{0}\" ", GetVariableNameFromId("Axes"));
                properties.AppendFormat("DragAndDropData=\"&amp;{0}\" ", GetVariableNameFromId("DragAndDropData"));
                properties.AppendFormat("FilterChangedData=\"&amp;{0}\" ", GetVariableNameFromId("FilterChangedData"));
                properties.AppendFormat("ItemClickData=\"&amp;{0}\" ", GetVariableNameFromId("ItemClickData"));
                properties.AppendFormat("ItemCollapseData=\"&amp;{0}\" ", GetVariableNameFromId("ItemCollapseData"));
                properties.AppendFormat("ItemDoubleClickData=\"&amp;{0}\" ", GetVariableNameFromId("ItemDoubleClickData"));
                properties.AppendFormat("ItemExpandData=\"&amp;{0}\" ", GetVariableNameFromId("ItemExpandData"));
                properties.AppendFormat("Parameters=\"&amp;{0}\" ", GetVariableNameFromId("Parameters"));

                properties.AppendFormat("AllowChangeAxesOrder=\"{0}\" ", AllowChangeAxesOrder ? "True" : "False");
                properties.AppendFormat("ExportHeaderHeight=\"{0}\" ", ExportHeaderSize);
                // XAxisLabels is written as its raw enum member name, the same text in both
                // outputs, unlike ChartType and AxesSelectors.
                properties.AppendFormat("XAxisLabels=\"{0}\" ", XAxisLabels.ToString());

                // Maps each chart type to display text with spaces; for example, StackedColumn3D
                // becomes ChartType="Stacked column 3D". A value that is not listed adds no
                // ChartType attribute.
                switch (ChartType)
                {
                    case ChartTypeEnum.Column: properties.Append("ChartType=\"Column\" "); break;
                    case ChartTypeEnum.Column3D: properties.Append("ChartType=\"Column 3D\" "); break;
                    case ChartTypeEnum.StackedColumn: properties.Append("ChartType=\"Stacked column\" "); break;
                    case ChartTypeEnum.StackedColumn3D: properties.Append("ChartType=\"Stacked column 3D\" "); break;
                    case ChartTypeEnum.Bar: properties.Append("ChartType=\"Bar\" "); break;
                    case ChartTypeEnum.StackedBar: properties.Append("ChartType=\"Stacked bar\" "); break;
                    case ChartTypeEnum.Area: properties.Append("ChartType=\"Area\" "); break;
                    case ChartTypeEnum.StackedArea: properties.Append("ChartType=\"Stacked area\" "); break;
                    case ChartTypeEnum.Line: properties.Append("ChartType=\"Line\" "); break;
                    case ChartTypeEnum.Timeline: properties.Append("ChartType=\"Timeline\" "); break;
                    case ChartTypeEnum.Pie: properties.Append("ChartType=\"Pie\" "); break;
                    case ChartTypeEnum.Pie3D: properties.Append("ChartType=\"Pie3D\" "); break;
                    case ChartTypeEnum.Doughnut: properties.Append("ChartType=\"Doughnut\" "); break;
                    case ChartTypeEnum.Funnel: properties.Append("ChartType=\"Funnel\" "); break;
                    // The two combined chart types contain an ampersand, which is escaped as &amp;
                    // because this text goes into markup, as with the variable references.
                    case ChartTypeEnum.ColumnLine: properties.Append("ChartType=\"Column &amp; Line\" "); break;
                    case ChartTypeEnum.Column3DLine: properties.Append("ChartType=\"Column 3D &amp; Line\" "); break;
                }

           #endregion

           // This switch and the next sit outside the HTML Properties region but feed the same
           // builder. BothSelectors becomes "All" and OnlyFunctionTypeSelector becomes "Indicators
           // only", whereas the abstract form writes the enum names.
           switch (AxesSelectors)
			{
				case AxesSelectorsEnum.BothSelectors: properties.Append("ShowAxesSelectors=\"All\" "); break;
				case AxesSelectorsEnum.OnlyValuesSelector: properties.Append("ShowAxesSelectors=\"Values only\" "); break;
				case AxesSelectorsEnum.OnlyFunctionTypeSelector: properties.Append("ShowAxesSelectors=\"Indicators only\" "); break;
				case AxesSelectorsEnum.NoneSelector: properties.Append("ShowAxesSelectors=\"None\" "); break;
			}

			switch (ShowDataLabels)
			{
				case ShowDataLabelsEnum.ColumnsArea: properties.Append("ShowDataLabelsIn=\"Columns\" "); break;
				case ShowDataLabelsEnum.RowsArea: properties.Append("ShowDataLabelsIn=\"Rows\" "); break;
			}

            // Type and then the two renderer choices close the attribute list. A renderer set to
            // AdobeFlashPlayer reads "AdobeFlashPlayer", and any other choice reads "JavaScript".
            properties.AppendFormat("Type=\"{0}\" ", Type.ToString());
            properties.AppendFormat( "PreferredRendererForQueryViewerCharts=\"{0}\" ", GetValueForQueryRenderEnumHTML(PreferredRendererForQueryViewerCharts));
            properties.AppendFormat( "PreferredRendererForQueryViewerPivotsAndTables=\"{0}\" ", GetValueForQueryRenderEnumHTML(PreferredRendererForQueryViewerPivotsAndTables));
            return properties.ToString();
       }
        #endregion

        #region IAbstractWebFormGenerator Members
        // Hands the dictionary to WebLayoutHelper.UserControl together with the control name and
        // the control type "QueryViewer". The layout model comes from FormDesignerPart, while the
        // object lookup inside GetQueryPropertiesAbstract uses webFormPart.Model.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            Dictionary<string, object> queryViewerProperties = GetQueryPropertiesAbstract(webFormPart);
            return WebLayoutHelper.UserControl(this.FormDesignerPart.Model, GetControlNameFromId("QueryViewer"), "QueryViewer", queryViewerProperties);
        }

        // Dictionary.Add throws on a repeated key, so each key must be added at most once; each
        // switch below contributes at most one entry. Values are plain text with no &amp;
        // escaping, and empty titles or an empty AutoRefreshGroup are left out rather than stored
        // as empty strings.
        private Dictionary<string, object> GetQueryPropertiesAbstract(WebFormPart webFormPart)
        {
            Dictionary<string, object> queryViewerProps = new Dictionary<string, object>();

			queryViewerProps.Add("Height", Height);
            queryViewerProps.Add("Width", Width);
            queryViewerProps.Add("FontFamily", FontFamily);
            queryViewerProps.Add("FontSize", FontSize);
            queryViewerProps.Add("FontColor", FontColor.Name);

            // An empty or null xAxisTitle leaves the XAxisTitle key absent rather than mapped to
            // an empty string.
            if (!string.IsNullOrEmpty(xAxisTitle))
                queryViewerProps.Add("XAxisTitle", xAxisTitle);

			if(!string.IsNullOrEmpty(yAxisTitle))
				queryViewerProps.Add("YAxisTitle", yAxisTitle);
			
			if (!string.IsNullOrEmpty(AutoRefreshGroup))
				queryViewerProps.Add("AutoRefreshGroup", AutoRefreshGroup);

            queryViewerProps.Add("PageSize", PageSize);
            queryViewerProps.Add("ExportHeader", ExportHeader);
            queryViewerProps.Add("HideMeasuresPropertiesBox", HideMeasuresPropertiesBox ? "True" : "False");
            queryViewerProps.Add("ExportToPDF", ExportToPDF ? "True" : "False");
            queryViewerProps.Add("UseCache", UseCache ? "True" : "False");
            queryViewerProps.Add("RememberLayout", RememberLayout ? "True" : "False");
            queryViewerProps.Add("DisableExpandCollapse", DisableExpandCollapse ? "True" : "False");
            queryViewerProps.Add("DisableColumnSort", DisableColumnSort ? "True" : "False");
            queryViewerProps.Add("ShowValues", ShowValues ? "True" : "False");
            queryViewerProps.Add("AutoResize", AutoResize ? "True" : "False");
            queryViewerProps.Add("Paging", Paging ? "True" : "False");
            queryViewerProps.Add("ExportToXML", ExportToXML ? "True" : "False");
            queryViewerProps.Add("ExportToHTML", ExportToHTML ? "True" : "False");
            queryViewerProps.Add("ExportToXLS", ExportToXLS ? "True" : "False");
            queryViewerProps.Add("ExportToXLSX", ExportToXLSX ? "True" : "False");
            queryViewerProps.Add("ShrinkToFit", ShrinkToFit ? "True" : "False");
            queryViewerProps.Add("AllowChangeAxesOrder", AllowChangeAxesOrder ? "True" : "False");
            queryViewerProps.Add("ExportHeaderHeight", ExportHeaderSize);

            if (Object != null)
            {
                KBObject objRef = Object.GetKBObject(webFormPart.Model);
                queryViewerProps.Add("Object", Object.ToString());
                if (objRef != null)
                    queryViewerProps.Add("ObjectName", objRef.Name);
            }

			queryViewerProps.Add("Axes",string.Format("&{0}", GetVariableNameFromId("Axes")));
			queryViewerProps.Add("DragAndDropData",string.Format("&{0}", GetVariableNameFromId("DragAndDropData")));
			queryViewerProps.Add("FilterChangedData",string.Format("&{0}", GetVariableNameFromId("FilterChangedData")));
			queryViewerProps.Add("ItemClickData", string.Format("&{0}", GetVariableNameFromId("ItemClickData")));
			queryViewerProps.Add("ItemCollapseData", string.Format("&{0}", GetVariableNameFromId("ItemCollapseData")));
			queryViewerProps.Add("ItemDoubleClickData", string.Format("&{0}", GetVariableNameFromId("ItemDoubleClickData")));
			queryViewerProps.Add("ItemExpandData", string.Format("&{0}", GetVariableNameFromId("ItemExpandData")));
			queryViewerProps.Add("Parameters", string.Format("&{0}", GetVariableNameFromId("Parameters")));
			// Renderer values use the short abstract spellings: "flash" for AdobeFlashPlayer and
			// "htmlandjs" for every other choice.
			queryViewerProps.Add("PreferredRendererForQueryViewerCharts", GetValueForQueryRenderEnumAbstract(PreferredRendererForQueryViewerCharts));
            queryViewerProps.Add("PreferredRendererForQueryViewerPivotsAndTables", GetValueForQueryRenderEnumAbstract(PreferredRendererForQueryViewerPivotsAndTables));
            queryViewerProps.Add("XAxisLabels", XAxisLabels.ToString());

			// Chart types map to names without spaces, so StackedColumn3D stays "StackedColumn3D"
			// rather than the markup's "Stacked column 3D". A value that is not listed adds no
			// ChartType key.
			switch (ChartType)
			{
				case ChartTypeEnum.Column: queryViewerProps.Add("ChartType", "Column"); break;
				case ChartTypeEnum.Column3D: queryViewerProps.Add("ChartType", "Column3D"); break;
				case ChartTypeEnum.StackedColumn: queryViewerProps.Add("ChartType", "StackedColumn"); break;
				case ChartTypeEnum.StackedColumn3D: queryViewerProps.Add("ChartType", "StackedColumn3D"); break;
				case ChartTypeEnum.Bar: queryViewerProps.Add("ChartType", "Bar"); break;
				case ChartTypeEnum.StackedBar: queryViewerProps.Add("ChartType", "StackedBar"); break;
				case ChartTypeEnum.Area: queryViewerProps.Add("ChartType", "Area"); break;
				case ChartTypeEnum.StackedArea: queryViewerProps.Add("ChartType", "StackedArea"); break;
				case ChartTypeEnum.Line: queryViewerProps.Add("ChartType", "Line"); break;
				case ChartTypeEnum.Timeline: queryViewerProps.Add("ChartType", "Timeline"); break;
				case ChartTypeEnum.Pie: queryViewerProps.Add("ChartType", "Pie"); break;
				case ChartTypeEnum.Pie3D: queryViewerProps.Add("ChartType", "Pie3D"); break;
				case ChartTypeEnum.Doughnut: queryViewerProps.Add("ChartType", "Doughnut"); break;
				case ChartTypeEnum.Funnel: queryViewerProps.Add("ChartType", "Funnel"); break;
				// These values use the plain enum-style names, like the cases around them.
				case ChartTypeEnum.ColumnLine: queryViewerProps.Add("ChartType", "ColumnLine"); break;
				case ChartTypeEnum.Column3DLine: queryViewerProps.Add("ChartType", "Column3DLine"); break;
			}

			// Here the selector values keep their enum names, such as "BothSelectors", instead of
			// the markup's "All" or "Values only".
			switch (AxesSelectors)
			{
				case AxesSelectorsEnum.BothSelectors: queryViewerProps.Add("ShowAxesSelectors", "BothSelectors"); break;
				case AxesSelectorsEnum.OnlyValuesSelector: queryViewerProps.Add("ShowAxesSelectors", "OnlyValuesSelector"); break;
				case AxesSelectorsEnum.OnlyFunctionTypeSelector: queryViewerProps.Add("ShowAxesSelectors", "OnlyFunctionTypeSelector"); break;
				case AxesSelectorsEnum.NoneSelector: queryViewerProps.Add("ShowAxesSelectors", "NoneSelector"); break;
			}

			// Data label placement uses the same texts, "Columns" and "Rows", as the markup does.
			switch (ShowDataLabels)
			{
				case ShowDataLabelsEnum.ColumnsArea: queryViewerProps.Add("ShowDataLabelsIn", "Columns"); break;
				case ShowDataLabelsEnum.RowsArea: queryViewerProps.Add("ShowDataLabelsIn", "Rows"); break;
			}
            
			queryViewerProps.Add("Type", Type.ToString());

            return queryViewerProps;
        }

        // Any value other than AdobeFlashPlayer falls to the default branch, so further members of
        // QueryRenderEnum would get "htmlandjs" without a change here.
        private string GetValueForQueryRenderEnumAbstract(QueryRenderEnum render)
        {
            switch(render)
            {
                case QueryRenderEnum.AdobeFlashPlayer: return "flash";
                default: return "htmlandjs";
            }
        }

        // The markup counterpart of GetValueForQueryRenderEnumAbstract, with the same two-way
        // split but the words "AdobeFlashPlayer" and "JavaScript".
        private string GetValueForQueryRenderEnumHTML(QueryRenderEnum render)
        {
            switch (render)
            {
                case QueryRenderEnum.AdobeFlashPlayer: return "AdobeFlashPlayer";
                default: return "JavaScript";
            }
        }
        #endregion

        #region IVariablesGenerator Members
        // Runs lazily as an iterator, so nothing is built until the caller enumerates. The owner
        // of varParts must be a WebPanel; otherwise wp is null and the first step throws a
        // NullReferenceException. It yields ten variables, one for each VariableDef attribute on
        // the class, each typed by name through DataType.ParseInto.
        IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varParts)
        {
            WebPanel wp = varParts.KBObject as WebPanel;
            Variable v;

            // Each variable is a new instance attached to the panel's variable collection. The
            // second FormVariable argument is the id that ties it to a VariableDef attribute and
            // so to its {InternalName}_Id name, for example Sales_DragAndDropData.
            v = new Variable(wp.Variables);
            DataType.ParseInto(wp.Model, "QueryViewerDragAndDropData", v);
            yield return new FormVariable(v, "DragAndDropData");            

            v = new Variable(wp.Variables);
            DataType.ParseInto(wp.Model, "QueryViewerItemExpandData", v);
            yield return new FormVariable(v, "ItemExpandData");

            v = new Variable(wp.Variables);
            DataType.ParseInto(wp.Model, "QueryViewerItemCollapseData", v);
            yield return new FormVariable(v, "ItemCollapseData");

            v = new Variable(wp.Variables);
            DataType.ParseInto(wp.Model, "QueryViewerFilterChangedData", v);
            yield return new FormVariable(v, "FilterChangedData");
            
            v = new Variable(wp.Variables);
            DataType.ParseInto(wp.Model, "QueryViewerItemClickData", v);
            yield return new FormVariable(v, "ItemClickData");

            v = new Variable(wp.Variables);
            DataType.ParseInto(wp.Model, "QueryViewerItemDoubleClickData", v);
            yield return new FormVariable(v, "ItemDoubleClickData");

            v = new Variable(wp.Variables);
            DataType.ParseInto(wp.Model, "QueryViewerAxes", v);
            yield return new FormVariable(v, "Axes");            

            v = new Variable(wp.Variables);
            // The dotted type name gives Axis the item type of the QueryViewerAxes collection
            // rather than the collection type. Parameter below does the same for
            // QueryViewerParameters.
            DataType.ParseInto(wp.Model, "QueryViewerAxes.Axis", v);
            yield return new FormVariable(v, "Axis");

            v = new Variable(wp.Variables);
            DataType.ParseInto(wp.Model, "QueryViewerParameters", v);
            yield return new FormVariable(v, "Parameters");

            v = new Variable(wp.Variables);
            DataType.ParseInto(wp.Model, "QueryViewerParameters.Parameter", v);
            yield return new FormVariable(v, "Parameter");
        }
        #endregion

        // Reads Type from the propertyBag that is passed in rather than from this node's getter,
        // so the answer follows the bag being inspected. ChartType is the only property ever
        // hidden, and only while Type is PivotTable or Table; ChartType with any other Type, and
        // every other property, stays visible.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "ChartType" && (propertyBag.GetPropertyValue<TypeEnum>("Type") == TypeEnum.PivotTable
                || propertyBag.GetPropertyValue<TypeEnum>("Type") == TypeEnum.Table))
                return false;
            else return true;
        }

        public override int GetHelpPageId() { return 20183; }
    }
}
