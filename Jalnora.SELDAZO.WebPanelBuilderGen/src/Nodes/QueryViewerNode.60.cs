/*
 * Describes a QueryViewer control placed on a web panel designer and turns its settings into
 * generated form content. Each property reads and writes a shared property bag through
 * GetPropertyValue and SetPropertyValue, keyed by the property's own name. GetWebForm and
 * GetAbstractWebForm build two renderings from the same settings: a gxQueryViewer markup tag, and
 * a dictionary handed to WebLayoutHelper.UserControl. The two renderings spell several values
 * differently. Event-data attributes in both point at companion variables that GetVariables
 * creates. IsVisibleProperty hides ChartType whenever Type is a pivot table or a table.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using System;
    using System.Collections.Generic;
    using System.Drawing.Design;
    using System.ComponentModel;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.Common.Properties;
    using Jalnora.Architecture.Common.Objects;
    using Jalnora.SELDAZO.Common.Enums;
    using Jalnora.SELDAZO.Common.Helpers;
    using Jalnora.Architecture.Common.Descriptors;
    using Jalnora.Genexus.Common;
    using Jalnora.Genexus.Common.Objects;
    using Jalnora.Genexus.Common.Parts;
    using Jalnora.Genexus.Common.Types;
    using Jalnora.Genexus.Common.Variables;
    using Jalnora.Genexus.Common.Resolvers;
    using LanviRa.Utils;
    using System.Text;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Model;
    using System.Linq;
    using Jalnora.Architecture.Common.Services;
    using Jalnora.SELDAZO.ObjectDesigner.Resources;
    using LanviRa.Resources;
    using Jalnora.Udm.Framework;
    using Jalnora.Architecture.Common.Collections;
    using Jalnora.GXplorer.Common.Objects;

    // The ControlDef attribute gives the control id QueryViewer, which GetControlNameFromId
    // resolves. The eleven VariableDef attributes give the variable ids used by
    // GetVariableNameFromId, and each name pattern embeds InternalName, so two viewers on one
    // panel get distinct variables. For example, InternalName Chart1 yields Chart1_Parameters.
    // Every id declared here matches exactly one FormVariable id yielded by GetVariables, so
    // adding or renaming an id means changing both places.
    [NodeDefinition("QueryViewer", false, "LanviRa.Resources.Icons, QueryViewer", typeof(LanviRa.Resources.Icons),
                    InternalNameVisible = true,
                    InternalNameDescription = "ControlName",
                    CaptionProperties = "InternalName")]

    [ControlDef("QueryViewer", "QueryViewer_{InternalName}", ControlVisibilityType.VisibleAliasWithEventsAndProperties)]

    [VariableDef("Axes", VariableVisibilityType.VisibleNoAlias, "{InternalName}_Axes")]
    [VariableDef("AggregationChangedData", VariableVisibilityType.VisibleNoAlias, "{InternalName}_AggregationChangedData")]
    [VariableDef("DragAndDropData", VariableVisibilityType.VisibleNoAlias, "{InternalName}_DragAndDropData")]
    [VariableDef("FilterChangedData", VariableVisibilityType.VisibleNoAlias, "{InternalName}_FilterChangedData")]
    [VariableDef("ItemClickData", VariableVisibilityType.VisibleNoAlias, "{InternalName}_ItemClickData")]
    [VariableDef("ItemCollapseData", VariableVisibilityType.VisibleNoAlias, "{InternalName}_ItemCollapseData")]
    [VariableDef("ItemDoubleClickData", VariableVisibilityType.VisibleNoAlias, "{InternalName}_ItemDoubleClickData")]
    [VariableDef("ItemExpandData", VariableVisibilityType.VisibleNoAlias, "{InternalName}_ItemExpandData")]
    [VariableDef("Parameters", VariableVisibilityType.VisibleNoAlias, "{InternalName}_Parameters")]
    [VariableDef("Axis", VariableVisibilityType.VisibleNoAlias, "{InternalName}_Axis")]
    [VariableDef("Parameter", VariableVisibilityType.VisibleNoAlias, "{InternalName}_Parameter")]
    public partial class QueryViewerNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, INodeIsVisibleProperty
    {
        // Falls back to the base caption while InternalName is null or empty, so a freshly dropped
        // node still shows a caption. Once InternalName is set, for example to Sales, the caption
        // becomes Sales.
        public override string InternalCaption
        {
            get { return (String.IsNullOrEmpty(InternalName)) ? base.InternalCaption : InternalName; }
        }
 
        // The string passed to GetPropertyValue and SetPropertyValue is the property bag key and
        // must stay equal to the property name, as in every property below. The markup rendering
        // always writes this value, even when empty, giving AutoRefreshGroup="". The abstract
        // rendering adds the key only when it is non-empty.
        [NodePropertyDefinition()]
        [DefaultValue("")]
        [Category("General")]
        public String AutoRefreshGroup
        {
            get { return GetPropertyValue<String>("AutoRefreshGroup"); }
            set { SetPropertyValue("AutoRefreshGroup", value); }  
        }
 
        // Holds a reference to a QueryObject, as set by KBObjectReferenceSettings. When it is
        // null, both renderings leave out the Object and ObjectName entries entirely. When it is
        // set, the reference is resolved against the web form part's model to read the object's
        // name.
        [NodePropertyDefinition()]
        [KBObjectReferenceSettings(typeof(QueryObject))]
        [DefaultValue("")]
        [Category("Data Bindings")]
        public KBObjectReference Object
        {
            get { return GetPropertyValue<KBObjectReference>("Object"); }
            set { SetPropertyValue("Object", value); } 
        }
 
        // Like every Boolean property here, this is rendered as the literal text True or False in
        // both renderings, not as a lowercase or numeric value.
        [NodePropertyDefinition()]
        [DefaultValue("false")] 
        [Category("Data Bindings")]
        public Boolean UseCache
        {
            get { return GetPropertyValue<Boolean>("UseCache"); }
            set { SetPropertyValue("UseCache", value); } 
        }
 
        [NodePropertyDefinition()]
        [DefaultValue("false")] 
        [Category("Appearance")]
        public Boolean ShrinkToFit
        {
            get { return GetPropertyValue<Boolean>("ShrinkToFit"); }
            set { SetPropertyValue("ShrinkToFit", value); } 
        }
 
        [NodePropertyDefinition()]
        [DefaultValue("false")] 
        [Category("Appearance")]
        public Boolean AutoResize
        {
            get { return GetPropertyValue<Boolean>("AutoResize"); }
            set { SetPropertyValue("AutoResize", value); } 
        }
 
        // A string checked by MeasureValidResolver and passed to both renderings unchanged, so
        // whatever text the resolver accepts is exactly what lands in the Width attribute.
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [DefaultValue("580")]
        [Category("Appearance")]
        public String Width
        {
            get { return GetPropertyValue<String>("Width"); }
            set { SetPropertyValue("Width", value); }
        }
 
        // Also a string checked by MeasureValidResolver. The markup rendering writes Height before
        // Width, and that attribute order is fixed by GetUserControlProperties.
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [DefaultValue("470")]
        [Category("Appearance")]
        public String Height
        {
            get { return GetPropertyValue<String>("Height"); }
            set { SetPropertyValue("Height", value); }
        }
 
        [NodePropertyDefinition()]
        [DefaultValue("false")]
        [Category("Appearance")]
        public Boolean HideMeasuresPropertiesBox
        {
            get { return GetPropertyValue<Boolean>("HideMeasuresPropertiesBox"); }
            set { SetPropertyValue("HideMeasuresPropertiesBox", value); }
        }
 
        // Has no DefaultValue attribute, unlike most properties here. Each rendering maps the four
        // known members to its own spelling. A value outside those four cases writes no
        // ShowAxesSelectors entry at all.
        [NodePropertyDefinition()]
        [Category("Appearance")]
        public AxesSelectorsEnum AxesSelectors
        {
            get { return GetPropertyValue<AxesSelectorsEnum>("AxesSelectors"); }
            set { SetPropertyValue("AxesSelectors", value); }
        }
 
        [NodePropertyDefinition()]
        [DefaultValue("false")]
        [Category("Appearance")]
        public Boolean DisableExpandCollapse
        {
            get { return GetPropertyValue<Boolean>("DisableExpandCollapse"); }
            set { SetPropertyValue("DisableExpandCollapse", value); }
        }
 
        [NodePropertyDefinition()]
        [DefaultValue("false")]
        [Category("Appearance")]
        public Boolean AllowChangeAxesOrder
        {
            get { return GetPropertyValue<Boolean>("AllowChangeAxesOrder"); }
            set { SetPropertyValue("AllowChangeAxesOrder", value); }
        }
 
        [NodePropertyDefinition()]
        [DefaultValue("false")] 
        [Category("Appearance")]
        public Boolean DisableColumnSort
        {
            get { return GetPropertyValue<Boolean>("DisableColumnSort"); }
            set { SetPropertyValue("DisableColumnSort", value); }
        }
 
        // Passed through as plain text in both renderings, without any check against the installed
        // fonts.
        [NodePropertyDefinition()]
        [DefaultValue("Verdana")]
        [Category("Appearance/Font")]
        public String FontFamily
        {
            get { return GetPropertyValue<String>("FontFamily"); }
            set { SetPropertyValue("FontFamily", value); }
        }
 
        // Validated by MeasureValidResolver like the size properties and emitted as typed.
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [DefaultValue("11")]
        [Category("Appearance/Font")]
        public String FontSize
        {
            get { return GetPropertyValue<String>("FontSize"); }
            set { SetPropertyValue("FontSize", value); }
        }

        // Emitted through Color.Name, so a named colour such as Black gives "Black". A colour
        // built from raw components gives its hexadecimal ARGB text instead of a name.
        [NodePropertyDefinition()]
        [DefaultValue("Black")]
        [Category("Appearance/Font")]
        public System.Drawing.Color FontColor
        {
            get { return GetPropertyValue<System.Drawing.Color>("FontColor"); }
            set { SetPropertyValue("FontColor", value); }
        }
 
        [NodePropertyDefinition()]
        [DefaultValue("")]
        [Category("Export")]
        public String ExportHeader
        {
            get { return GetPropertyValue<String>("ExportHeader"); }
            set { SetPropertyValue("ExportHeader", value); }
        }
 
        // Stored under the bag key ExportHeaderSize, but both renderings emit it under the name
        // ExportHeaderHeight. A rename on either side has to keep that mapping.
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [DefaultValue("0")]
        [Category("Export")]
        public String ExportHeaderSize
        {
            get { return GetPropertyValue<String>("ExportHeaderSize"); }
            set { SetPropertyValue("ExportHeaderSize", value); }
        }
 
        [NodePropertyDefinition()]
        [DefaultValue(true)]
        [Category("Export")]
        public Boolean ExportToXML
        {
            get { return GetPropertyValue<Boolean>("ExportToXML"); }
            set { SetPropertyValue("ExportToXML", value); }
        }
 
        [NodePropertyDefinition()]
        [DefaultValue(true)]
        [Category("Export")]
        public Boolean ExportToHTML
        {
            get { return GetPropertyValue<Boolean>("ExportToHTML"); }
            set { SetPropertyValue("ExportToHTML", value); }
        }
 
        [NodePropertyDefinition()]
        [DefaultValue(true)]
        [Category("Export")]
        public Boolean ExportToXLS
        {
            get { return GetPropertyValue<Boolean>("ExportToXLS"); }
            set { SetPropertyValue("ExportToXLS", value); }
        }
 
        [NodePropertyDefinition()]
        [DefaultValue(true)]
        [Category("Export")]
        public Boolean ExportToXLSX
        {
            get { return GetPropertyValue<Boolean>("ExportToXLSX"); }
            set { SetPropertyValue("ExportToXLSX", value); }
        }
 
        [NodePropertyDefinition()]
        [DefaultValue(true)]
        [Category("Export")]
        public Boolean ExportToPDF
        {
            get { return GetPropertyValue<Boolean>("ExportToPDF"); }
            set { SetPropertyValue("ExportToPDF", value); }
        }

        // Written in both renderings through the enum's ToString. It also drives whether ChartType
        // is shown, through IsVisibleProperty and the visibility resolver on ChartType.
        [NodePropertyDefinition()]
        [Category("Output")]
        public TypeEnum Type
        {
            get { return GetPropertyValue<TypeEnum>("Type"); }
            set { SetPropertyValue("Type", value); }
        }
 
        // The OnParentChange:Type resolver re-evaluates this property's visibility whenever Type
        // changes, and IsVisibleProperty decides the outcome. A hidden ChartType still has a
        // stored value, and both renderings still write it.
        [NodePropertyDefinition()]
        [Category("Output")]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Type")]
        public ChartTypeEnum ChartType
        {
            get { return GetPropertyValue<ChartTypeEnum>("ChartType"); }
            set { SetPropertyValue("ChartType", value); }
        }
 
        // The lowercase property name is also the bag key, while the renderings emit XAxisTitle
        // with a capital X. Renaming the property changes the stored key.
        [NodePropertyDefinition()]
        [Category("Output")]
        public String xAxisTitle
        {
            get { return GetPropertyValue<String>("xAxisTitle"); }
            set { SetPropertyValue("xAxisTitle", value); }
        }
 
        // Works the same way as xAxisTitle: the bag key is yAxisTitle and the emitted name is
        // YAxisTitle. The abstract rendering skips it when empty.
        [NodePropertyDefinition()]
        [Category("Output")]
        public String yAxisTitle
        {
            get { return GetPropertyValue<String>("yAxisTitle"); }
            set { SetPropertyValue("yAxisTitle", value); }
        }
 
        // Converted by GetValueForQueryRenderEnumHTML for the markup and by
        // GetValueForQueryRenderEnumAbstract for the dictionary, so one stored value yields two
        // different spellings.
        [NodePropertyDefinition()]
        [Category("Output")]
        public QueryRenderEnum PreferredRendererForQueryViewerCharts
        {
            get { return GetPropertyValue<QueryRenderEnum>("PreferredRendererForQueryViewerCharts"); }
            set { SetPropertyValue("PreferredRendererForQueryViewerCharts", value); }
        }
 
        // Converted through the same two helpers as the chart renderer setting, so only
        // AdobeFlashPlayer is told apart from every other member.
        [NodePropertyDefinition()]
        [Category("Output")]
        public QueryRenderEnum PreferredRendererForQueryViewerPivotsAndTables
        {
            get { return GetPropertyValue<QueryRenderEnum>("PreferredRendererForQueryViewerPivotsAndTables"); }
            set { SetPropertyValue("PreferredRendererForQueryViewerPivotsAndTables", value); }
        }
 
        [NodePropertyDefinition()]
        [DefaultValue(true)]
        [Category("Output")]
        public Boolean Paging
        {
            get { return GetPropertyValue<Boolean>("Paging"); }
            set { SetPropertyValue("Paging", value); }
        }
 
        // A string validated by MeasureValidResolver and emitted unchanged in both renderings,
        // even when Paging is False.
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [DefaultValue("10")]
        [Category("Output")]
        public String PageSize
        {
            get { return GetPropertyValue<String>("PageSize"); }
            set { SetPropertyValue("PageSize", value); }
        }
 
        // Emitted through ToString in both renderings, so the enum member names themselves are the
        // attribute values.
        [NodePropertyDefinition()]
        [Category("Output")]
        public XAxisLabelsEnum XAxisLabels
        {
            get { return GetPropertyValue<XAxisLabelsEnum>("XAxisLabels"); }
            set { SetPropertyValue("XAxisLabels", value); }
        }
 
        [NodePropertyDefinition()]
        [DefaultValue(true)]
        [Category("Output")]
        public Boolean ShowValues
        {
            get { return GetPropertyValue<Boolean>("ShowValues"); }
            set { SetPropertyValue("ShowValues", value); }
        }
 
        // Has no DefaultValue. Only ColumnsArea and RowsArea produce a ShowDataLabelsIn entry,
        // written as Columns or Rows. Any other value omits the entry.
        [NodePropertyDefinition()]
        [Category("Output")]
        public ShowDataLabelsEnum ShowDataLabels
        {
            get { return GetPropertyValue<ShowDataLabelsEnum>("ShowDataLabels"); }
            set { SetPropertyValue("ShowDataLabels", value); }
        }
 
        [NodePropertyDefinition()]
        [DefaultValue(true)]
        [Category("State management")]
        public Boolean RememberLayout
        {
            get { return GetPropertyValue<Boolean>("RememberLayout"); }
            set { SetPropertyValue("RememberLayout", value); }
        }
 
        // Every attribute from GetUserControlProperties ends with a trailing space. The result
        // therefore ends in two spaces before the closing slash, for example <gxQueryViewer
        // ControlName="QueryViewer_Sales" ... Type="..."  />.
        public String GetWebForm(WebFormPart webFormPart)
        {
            return String.Format("<gxQueryViewer {0} />", GetUserControlProperties(webFormPart));
        }

        // Builds the attribute list as name="value" pairs in a fixed order. First come the scalar
        // settings, then the optional object reference, then the event-data variable bindings,
        // then the enum mappings. Property values are inserted as typed, and only the hard-coded
        // event references and chart names carry entity-encoded ampersands.
        private String GetUserControlProperties(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            // Resolves the ControlDef pattern QueryViewer_{InternalName}. This must match the
            // control that the base class registers, or events will not bind to this tag.
            sb.AppendFormat("ControlName=\"{0}\" ", GetControlNameFromId("QueryViewer"));
            sb.AppendFormat("Height=\"{0}\" ", this.Height);  
            sb.AppendFormat("Width=\"{0}\" ", this.Width);
            sb.AppendFormat("FontFamily=\"{0}\" ", this.FontFamily);
            sb.AppendFormat("FontSize=\"{0}\" ", this.FontSize);
            // Uses the colour name rather than the Color struct's ToString, which would render as
            // Color [Black] instead of Black.
            sb.AppendFormat("FontColor=\"{0}\" ", this.FontColor.Name);
            sb.AppendFormat("XAxisTitle=\"{0}\" ", this.xAxisTitle);
            sb.AppendFormat("YAxisTitle=\"{0}\" ", this.yAxisTitle);
            sb.AppendFormat("AutoRefreshGroup=\"{0}\" ", this.AutoRefreshGroup);
            sb.AppendFormat("PageSize=\"{0}\" ", this.PageSize);  
            sb.AppendFormat("ExportHeader=\"{0}\" ", this.ExportHeader);
            // A fixed ternary is used instead of Boolean.ToString, so every Boolean attribute is
            // spelled exactly True or False.
            sb.AppendFormat("HideMeasuresPropertiesBox=\"{0}\" ", this.HideMeasuresPropertiesBox ? "True" : "False");
            sb.AppendFormat("ExportToPDF=\"{0}\" ", this.ExportToPDF ? "True" : "False");
            sb.AppendFormat("UseCache=\"{0}\" ", this.UseCache ? "True" : "False");
            sb.AppendFormat("RememberLayout=\"{0}\" ", this.RememberLayout ? "True" : "False");
            sb.AppendFormat("DisableExpandCollapse=\"{0}\" ", this.DisableExpandCollapse ? "True" : "False");
            sb.AppendFormat("DisableColumnSort=\"{0}\" ", this.DisableColumnSort ? "True" : "False");
            sb.AppendFormat("ShowValues=\"{0}\" ", this.ShowValues ? "True" : "False");
            sb.AppendFormat("AutoResize=\"{0}\" ", this.AutoResize ? "True" : "False");
            sb.AppendFormat("Paging=\"{0}\" ", this.Paging ? "True" : "False");
            sb.AppendFormat("ExportToXML=\"{0}\" ", this.ExportToXML ? "True" : "False");
            sb.AppendFormat("ExportToHTML=\"{0}\" ", this.ExportToHTML ? "True" : "False");
            sb.AppendFormat("ExportToXLS=\"{0}\" ", this.ExportToXLS ? "True" : "False");
            sb.AppendFormat("ExportToXLSX=\"{0}\" ", this.ExportToXLSX ? "True" : "False");
            sb.AppendFormat("ShrinkToFit=\"{0}\" ", this.ShrinkToFit ? "True" : "False");

            // Object is resolved only when a reference is set, so a node with no query bound still
            // renders a tag without Object and ObjectName attributes.
            if (this.Object != null)
            {
                // Resolution uses the model of the web form part being generated, not the designer
                // part that GetAbstractWebForm uses.
                KBObject queryObj = this.Object.GetKBObject(webFormPart.Model);
 
                // Object is written as the reference's ToString text, and ObjectName as the
                // resolved object's Name. That gives two forms of the same binding.
                sb.AppendFormat("Object=\"{0}\" ", this.Object.ToString());
                sb.AppendFormat("ObjectName=\"{0}\" ", queryObj.Name);
            }

            // Each event-data binding points at a companion variable declared by the VariableDef
            // attributes and created in GetVariables. In this markup form the reference is written
            // as "&amp;" followed by the variable name, so the ampersand is entity-encoded in the
            // attribute. With InternalName "Sales", Axes resolves to the Sales_Axes variable.
            sb.AppendFormat("Axes=\"&amp;{0}\" ", base.GetVariableNameFromId("Axes"));
            sb.AppendFormat("AggregationChangedData=\"&amp;{0}\" ", base.GetVariableNameFromId("AggregationChangedData"));
            sb.AppendFormat("DragAndDropData=\"&amp;{0}\" ", base.GetVariableNameFromId("DragAndDropData"));
            sb.AppendFormat("FilterChangedData=\"&amp;{0}\" ", base.GetVariableNameFromId("FilterChangedData"));
            sb.AppendFormat("ItemClickData=\"&amp;{0}\" ", base.GetVariableNameFromId("ItemClickData"));
            sb.AppendFormat("ItemCollapseData=\"&amp;{0}\" ", base.GetVariableNameFromId("ItemCollapseData"));
            sb.AppendFormat("ItemDoubleClickData=\"&amp;{0}\" ", base.GetVariableNameFromId("ItemDoubleClickData"));
            sb.AppendFormat("ItemExpandData=\"&amp;{0}\" ", base.GetVariableNameFromId("ItemExpandData"));
            sb.AppendFormat("Parameters=\"&amp;{0}\" ", base.GetVariableNameFromId("Parameters"));
            // Appears after the event bindings here, but before them in the abstract rendering.
            // Order only matters for the markup text, not for the dictionary.
            sb.AppendFormat("AllowChangeAxesOrder=\"{0}\" ", this.AllowChangeAxesOrder ? "True" : "False");
            // The bag key ExportHeaderSize is emitted as ExportHeaderHeight, matching the abstract
            // rendering.
            sb.AppendFormat("ExportHeaderHeight=\"{0}\" ", this.ExportHeaderSize);
            // The enum member name becomes the attribute value verbatim.
            sb.AppendFormat("XAxisLabels=\"{0}\" ", this.XAxisLabels.ToString());

            // Maps each chart member to a display name with spaces. For example, StackedColumn3D
            // becomes "Stacked column 3D" and Pie3D stays "Pie3D". A member not listed among these
            // sixteen cases writes no ChartType attribute.
            switch (this.ChartType)
            {
                case ChartTypeEnum.Column:
                    sb.Append("ChartType=\"Column\" ");
                    break;
                case ChartTypeEnum.Column3D:
                    sb.Append("ChartType=\"Column 3D\" ");
                    break;
                case ChartTypeEnum.StackedColumn:
                    sb.Append("ChartType=\"Stacked column\" ");
                    break;
                case ChartTypeEnum.StackedColumn3D:
                    sb.Append("ChartType=\"Stacked column 3D\" ");
                    break;
                case ChartTypeEnum.Bar:
                    sb.Append("ChartType=\"Bar\" ");
                    break;
                case ChartTypeEnum.StackedBar:
                    sb.Append("ChartType=\"Stacked bar\" ");
                    break;
                case ChartTypeEnum.Area:
                    sb.Append("ChartType=\"Area\" ");
                    break;
                case ChartTypeEnum.StackedArea:
                    sb.Append("ChartType=\"Stacked area\" ");
                    break;
                case ChartTypeEnum.Line:
                    sb.Append("ChartType=\"Line\" ");
                    break;
                case ChartTypeEnum.Timeline:
                    sb.Append("ChartType=\"Timeline\" ");
                    break;
                case ChartTypeEnum.Pie:
                    sb.Append("ChartType=\"Pie\" ");
                    break;
                case ChartTypeEnum.Pie3D:
                    sb.Append("ChartType=\"Pie3D\" ");
                    break;
                case ChartTypeEnum.Doughnut:
                    sb.Append("ChartType=\"Doughnut\" ");
                    break;
                case ChartTypeEnum.Funnel:
                    sb.Append("ChartType=\"Funnel\" ");
                    break;
                case ChartTypeEnum.ColumnLine:
                    // The ampersand in the chart name is written as "&amp;" so the attribute stays
                    // well-formed inside the generated tag.
                    sb.Append("ChartType=\"Column &amp; Line\" ");
                    break;
                case ChartTypeEnum.Column3DLine:
                    sb.Append("ChartType=\"Column 3D &amp; Line\" ");
                    break;
            }

            // Maps the selector enum to display text. For example, OnlyFunctionTypeSelector
            // becomes "Indicators only" and BothSelectors becomes "All".
            switch (this.AxesSelectors)
            {
                case AxesSelectorsEnum.BothSelectors:
                    sb.Append("ShowAxesSelectors=\"All\" ");
                    break;
                case AxesSelectorsEnum.OnlyValuesSelector:
                    sb.Append("ShowAxesSelectors=\"Values only\" ");
                    break;
                case AxesSelectorsEnum.OnlyFunctionTypeSelector:
                    sb.Append("ShowAxesSelectors=\"Indicators only\" ");
                    break;
                case AxesSelectorsEnum.NoneSelector:
                    sb.Append("ShowAxesSelectors=\"None\" ");
                    break;
            }

            // Only the two area members produce an attribute. Any other ShowDataLabels value
            // leaves ShowDataLabelsIn out of the tag.
            switch (this.ShowDataLabels)
            {
                case ShowDataLabelsEnum.ColumnsArea:
                    sb.Append("ShowDataLabelsIn=\"Columns\" ");
                    break;
                case ShowDataLabelsEnum.RowsArea:
                    sb.Append("ShowDataLabelsIn=\"Rows\" ");
                    break;
            }

            // Written after the mapped enums through ToString, so it is the member name.
            sb.AppendFormat("Type=\"{0}\" ", this.Type.ToString());

            // Each renderer setting is reduced to AdobeFlashPlayer or JavaScript by
            // GetValueForQueryRenderEnumHTML.
            sb.AppendFormat("PreferredRendererForQueryViewerCharts=\"{0}\" ", GetValueForQueryRenderEnumHTML(this.PreferredRendererForQueryViewerCharts));
            sb.AppendFormat("PreferredRendererForQueryViewerPivotsAndTables=\"{0}\" ", GetValueForQueryRenderEnumHTML(this.PreferredRendererForQueryViewerPivotsAndTables));

            return sb.ToString();
        }

        // The property dictionary is built against webFormPart, but the layout helper receives
        // base.FormDesignerPart.Model. The control name comes from the same ControlDef lookup as
        // the markup rendering, so it is passed separately rather than stored as a dictionary
        // entry.
        public String GetAbstractWebForm(WebFormPart webFormPart)
        {
            Dictionary<String, Object> properties = GetQueryPropertiesAbstract(webFormPart);

            return WebLayoutHelper.UserControl(base.FormDesignerPart.Model, GetControlNameFromId("QueryViewer"), "QueryViewer", properties);
        }

        // Builds the same settings as GetUserControlProperties, as unescaped values keyed by
        // attribute name. Dictionary.Add throws on a repeated key, and each key is added at most
        // once on every path. XAxisTitle, YAxisTitle and AutoRefreshGroup are left out when empty,
        // while the markup rendering always writes them.
        private Dictionary<String, Object> GetQueryPropertiesAbstract(WebFormPart webFormPart)
        {
            Dictionary<String, Object> record = new Dictionary<string, Object>();

            record.Add("Height", this.Height);
            record.Add("Width", this.Width);
            record.Add("FontFamily", this.FontFamily);
            record.Add("FontSize", this.FontSize);
            record.Add("FontColor", this.FontColor.Name);

            // Skipping empty titles means the key is absent, rather than present with an empty
            // string.
            if (!String.IsNullOrEmpty(this.xAxisTitle))
            {
                record.Add("XAxisTitle", this.xAxisTitle);
            }

            if (!String.IsNullOrEmpty(this.yAxisTitle))
            {
                record.Add("YAxisTitle", this.yAxisTitle);
            }

            if (!String.IsNullOrEmpty(this.AutoRefreshGroup))
            {
                record.Add("AutoRefreshGroup", this.AutoRefreshGroup);
            }

            // PageSize and ExportHeader are added even when empty, unlike the titles above.
            record.Add("PageSize", this.PageSize);
            record.Add("ExportHeader", this.ExportHeader);
            // The same fixed True/False spelling as in the markup rendering keeps both renderings
            // consistent.
            record.Add("HideMeasuresPropertiesBox", this.HideMeasuresPropertiesBox ? "True" : "False");
            record.Add("ExportToPDF", this.ExportToPDF ? "True" : "False");
            record.Add("UseCache", this.UseCache ? "True" : "False");
            record.Add("RememberLayout", this.RememberLayout ? "True" : "False");
            record.Add("DisableExpandCollapse", this.DisableExpandCollapse ? "True" : "False");
            record.Add("DisableColumnSort", this.DisableColumnSort ? "True" : "False");
            record.Add("ShowValues", this.ShowValues ? "True" : "False");
            record.Add("AutoResize", this.AutoResize ? "True" : "False");
            record.Add("Paging", this.Paging ? "True" : "False");
            record.Add("ExportToXML", this.ExportToXML ? "True" : "False");
            record.Add("ExportToHTML", this.ExportToHTML ? "True" : "False");
            record.Add("ExportToXLS", this.ExportToXLS ? "True" : "False");
            record.Add("ExportToXLSX", this.ExportToXLSX ? "True" : "False");
            record.Add("ShrinkToFit", this.ShrinkToFit ? "True" : "False");
            record.Add("AllowChangeAxesOrder", this.AllowChangeAxesOrder ? "True" : "False");
	        // Like the markup rendering, this stores the ExportHeaderSize value under the name
	        // ExportHeaderHeight.
	        record.Add("ExportHeaderHeight", this.ExportHeaderSize);

            // Same rule as the markup rendering: both Object entries are added only when a
            // reference is set. The reference is resolved against webFormPart.Model.
            if (this.Object != null)
            {
                KBObject queryObj = this.Object.GetKBObject(webFormPart.Model);
 
                record.Add("Object", this.Object.ToString());
                record.Add("ObjectName", queryObj.Name);
            }

            // Here the variable reference uses a raw ampersand, because dictionary values are not
            // markup. With InternalName Sales this stores "&Sales_Axes", against "&amp;Sales_Axes"
            // in the tag.
            record.Add("Axes", string.Format("&{0}", base.GetVariableNameFromId("Axes")));
            record.Add("AggregationChangedData", string.Format("&{0}", base.GetVariableNameFromId("AggregationChangedData")));
            record.Add("DragAndDropData", string.Format("&{0}", base.GetVariableNameFromId("DragAndDropData")));
            record.Add("FilterChangedData", string.Format("&{0}", base.GetVariableNameFromId("FilterChangedData")));
            record.Add("ItemClickData", string.Format("&{0}", base.GetVariableNameFromId("ItemClickData")));
            record.Add("ItemCollapseData", string.Format("&{0}", base.GetVariableNameFromId("ItemCollapseData")));
            record.Add("ItemDoubleClickData", string.Format("&{0}", base.GetVariableNameFromId("ItemDoubleClickData")));
            record.Add("ItemExpandData", string.Format("&{0}", base.GetVariableNameFromId("ItemExpandData")));
            record.Add("Parameters", string.Format("&{0}", base.GetVariableNameFromId("Parameters")));
            // Stored as flash or htmlandjs, not the AdobeFlashPlayer/JavaScript spelling used in
            // the markup.
            record.Add("PreferredRendererForQueryViewerCharts", GetValueForQueryRenderEnumAbstract(this.PreferredRendererForQueryViewerCharts));
            record.Add("PreferredRendererForQueryViewerPivotsAndTables", GetValueForQueryRenderEnumAbstract(this.PreferredRendererForQueryViewerPivotsAndTables));
            // Matches the markup rendering: the enum member name is used verbatim.
            record.Add("XAxisLabels", this.XAxisLabels.ToString());

            // Most chart types are stored under their compact enum spelling. For example,
            // StackedColumn3D stays "StackedColumn3D", where the markup rendering writes "Stacked
            // column 3D". An unlisted value adds no ChartType key.
            switch (this.ChartType)
            {
                case ChartTypeEnum.Column:
                    record.Add("ChartType", "Column");
                    break;
                case ChartTypeEnum.Column3D:
                    record.Add("ChartType", "Column3D");
                    break;
                case ChartTypeEnum.StackedColumn:
                    record.Add("ChartType", "StackedColumn");
                    break;
                case ChartTypeEnum.StackedColumn3D:
                    record.Add("ChartType", "StackedColumn3D");
                    break;
                case ChartTypeEnum.Bar:
                    record.Add("ChartType", "Bar");
                    break;
                case ChartTypeEnum.StackedBar:
                    record.Add("ChartType", "StackedBar");
                    break;
                case ChartTypeEnum.Area:
                    record.Add("ChartType", "Area");
                    break;
                case ChartTypeEnum.StackedArea:
                    record.Add("ChartType", "StackedArea");
                    break;
                case ChartTypeEnum.Line:
                    record.Add("ChartType", "Line");
                    break;
                case ChartTypeEnum.Timeline:
                    record.Add("ChartType", "Timeline");
                    break;
                case ChartTypeEnum.Pie:
                    record.Add("ChartType", "Pie");
                    break;
                case ChartTypeEnum.Pie3D:
                    record.Add("ChartType", "Pie3D");
                    break;
                case ChartTypeEnum.Doughnut:
                    record.Add("ChartType", "Doughnut");
                    break;
                case ChartTypeEnum.Funnel:
                    record.Add("ChartType", "Funnel");
                    break;
                case ChartTypeEnum.ColumnLine:
                    // These two chart names keep the display text with a raw "&", since the
                    // abstract form stores unescaped values, while every other chart name here
                    // uses the compact enum spelling.
                    record.Add("ChartType", "Column & Line");
                    break;
                case ChartTypeEnum.Column3DLine:
                    record.Add("ChartType", "Column 3D & Line");
                    break;
            }

            // The abstract rendering keeps the enum member names, where the markup rendering uses
            // display text. For example, OnlyValuesSelector here versus "Values only" there.
            switch (this.AxesSelectors)
            {
                case AxesSelectorsEnum.BothSelectors:
                    record.Add("ShowAxesSelectors", "BothSelectors");
                    break;
                case AxesSelectorsEnum.OnlyValuesSelector:
                    record.Add("ShowAxesSelectors", "OnlyValuesSelector");
                    break;
                case AxesSelectorsEnum.OnlyFunctionTypeSelector:
                    record.Add("ShowAxesSelectors", "OnlyFunctionTypeSelector");
                    break;
                case AxesSelectorsEnum.NoneSelector:
                    record.Add("ShowAxesSelectors", "NoneSelector");
                    break;

            }

            // The same two-case rule as the markup rendering: other values add no ShowDataLabelsIn
            // key.
            switch (this.ShowDataLabels)
            {
                case ShowDataLabelsEnum.ColumnsArea:
                    record.Add("ShowDataLabelsIn", "Columns");
                    break;
                case ShowDataLabelsEnum.RowsArea:
                    record.Add("ShowDataLabelsIn", "Rows");
                    break;

            }

            // Type is added last, after all the mapped enums.
            record.Add("Type", this.Type.ToString());
	
            return record;
        }

        // Only AdobeFlashPlayer maps to flash. Every other member, including any added to
        // QueryRenderEnum later, maps to htmlandjs.
        private string GetValueForQueryRenderEnumAbstract(QueryRenderEnum render)
        {
            if (render == QueryRenderEnum.AdobeFlashPlayer)
                return "flash";

            return "htmlandjs";
        }

        // The markup counterpart of the abstract helper: AdobeFlashPlayer keeps its name, and
        // every other member becomes JavaScript.
        private string GetValueForQueryRenderEnumHTML(QueryRenderEnum render)
        {
            if (render == QueryRenderEnum.AdobeFlashPlayer)
                return "AdobeFlashPlayer";

            return "JavaScript";
        }

        // An iterator, so nothing runs until the caller enumerates it. Each step creates a
        // variable in the panel's variable collection, gives it a type by parsing a type name, and
        // yields it paired with a VariableDef id. The base machinery presumably names each
        // variable from that id's pattern, which is what GetVariableNameFromId later returns to
        // both renderings. The eleven ids yielded here are exactly the eleven declared on the
        // class.
        IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varParts)
        {
            // The as-cast gives null when the owning object is not a WebPanel. Because this is an
            // iterator, the resulting exception surfaces on the first MoveNext, not when
            // GetVariables is called.
            WebPanel panel = varParts.KBObject as WebPanel;

            // A fresh Variable is needed for every yield. Reusing one instance would make every
            // FormVariable share a single variable object.
            Variable variable = new Variable(panel.Variables);
            DataType.ParseInto(panel.Model, "QueryViewerDragAndDropData", variable);
            yield return new FormVariable(variable, "DragAndDropData");

            //... Variable to store item expand event.
            variable = new Variable(panel.Variables);
            DataType.ParseInto(panel.Model, "QueryViewerItemExpandData", variable);
            yield return new FormVariable(variable, "ItemExpandData");

            //... Variable to store item collapse event.
            variable = new Variable(panel.Variables);
            DataType.ParseInto(panel.Model, "QueryViewerItemCollapseData", variable);
            yield return new FormVariable(variable, "ItemCollapseData");

            // Backs the FilterChangedData id referenced by both renderings.
            variable = new Variable(panel.Variables);
            DataType.ParseInto(panel.Model, "QueryViewerFilterChangedData", variable);
            yield return new FormVariable(variable, "FilterChangedData");

            //... Aggregation changed.
            variable = new Variable(panel.Variables);
            DataType.ParseInto(panel.Model, "QueryViewerAggregationChangedData", variable);
            yield return new FormVariable(variable, "AggregationChangedData");

            //... Variable to store item click event.
            variable = new Variable(panel.Variables);
            DataType.ParseInto(panel.Model, "QueryViewerItemClickData", variable);
            yield return new FormVariable(variable, "ItemClickData");

            //... Variable to store item double click event.
            variable = new Variable(panel.Variables);
            DataType.ParseInto(panel.Model, "QueryViewerItemDoubleClickData", variable);
            yield return new FormVariable(variable, "ItemDoubleClickData");

            // Backs the Axes binding. The Axis variable after it is typed from the dotted name
            // QueryViewerAxes.Axis.
            variable = new Variable(panel.Variables);
            DataType.ParseInto(panel.Model, "QueryViewerAxes", variable);
            yield return new FormVariable(variable, "Axes");

            variable = new Variable(panel.Variables);
            DataType.ParseInto(panel.Model, "QueryViewerAxes.Axis", variable);
            yield return new FormVariable(variable, "Axis");

            // Parameters is bound in both renderings. Parameter, typed from
            // QueryViewerParameters.Parameter, is declared and created here but is not referenced
            // in either rendering.
            variable = new Variable(panel.Variables);
            DataType.ParseInto(panel.Model, "QueryViewerParameters", variable);
            yield return new FormVariable(variable, "Parameters");

            variable = new Variable(panel.Variables);
            DataType.ParseInto(panel.Model, "QueryViewerParameters.Parameter", variable);
            yield return new FormVariable(variable, "Parameter");
        }
 
        // Every property except ChartType is always visible. ChartType is hidden when the bag's
        // Type value is PivotTable or Table. For example, Type set to Table makes
        // IsVisibleProperty("ChartType", bag) return false, and any other Type returns true. The
        // bag is read by the key "Type", so that key must stay equal to the Type property's name.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            return propertyName != "ChartType" || (propertyBag.GetPropertyValue<TypeEnum>("Type") != TypeEnum.PivotTable && propertyBag.GetPropertyValue<TypeEnum>("Type") != TypeEnum.Table);
        }

        // Returns a constant help page id, the same for every instance of this node.
        public override Int32 GetHelpPageId()
        {
            return 20183;
        }
    }
}
