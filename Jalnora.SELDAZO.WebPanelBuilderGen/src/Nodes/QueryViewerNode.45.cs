/*
 * Defines the designer node for a query viewer control on a web panel. Each setting lives in the
 * node's property bag under a string key equal to its property name. GetWebForm writes those
 * settings as attributes of a gxQueryViewer tag, and GetAbstractWebForm writes them as a key/value
 * dictionary handed to WebLayoutHelper.UserControl; the two builders read the same properties but
 * format many values differently, so a new setting needs an entry in both. GetVariables supplies
 * the typed event variables that both builders reference by id, and IsVisibleProperty hides
 * ChartType whenever the output Type is a table or pivot table.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Genexus.Common.Types;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Genexus.Common.Resolvers;
using LanviRa.Resources;
using Jalnora.Architecture.Common.Attributes;
using System.Drawing;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [ControlDef("QueryViewer", ControlType_Enum.Control, ControlVisibilityType_Enum.Control, "QueryViewer_{InternalName}")]
    [VariableDef("ItemClickData", VariableVisibilityType_Enum.Event, "{InternalName}_ItemClickData", false)]
    [VariableDef("ItemDoubleClickData", VariableVisibilityType_Enum.Event, "{InternalName}_ItemDoubleClickData", false)]
    [VariableDef("ItemCollapseData", VariableVisibilityType_Enum.Event, "{InternalName}_ItemCollapseData", false)]
    [VariableDef("Axes", VariableVisibilityType_Enum.Event, "{InternalName}_Axes", false)]
    [VariableDef("Parameter", VariableVisibilityType_Enum.Event, "{InternalName}_Parameter", false)]
    [VariableDef("Parameters", VariableVisibilityType_Enum.Event, "{InternalName}_Parameters", false)]
    [VariableDef("DragAndDropData", VariableVisibilityType_Enum.Event, "{InternalName}_DragAndDropData", false)]
    [VariableDef("Axis", VariableVisibilityType_Enum.Event, "{InternalName}_Axis", false)]
    [VariableDef("ItemExpandData", VariableVisibilityType_Enum.Event, "{InternalName}_ItemExpandData", false)]
    [VariableDef("FilterChangedData", VariableVisibilityType_Enum.Event, "{InternalName}_FilterChangedData", false)]
    [NodeDefinition("QueryViewer", false, "LanviRa.Resources.Icons, QueryViewer", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
    public partial class QueryViewerNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, INodeIsVisibleProperty
    {
        // The caption shown for the node is the control's internal name when one is set, so two
        // viewers on one panel can be told apart; for example, an InternalName of QV1 gives the
        // caption QV1.
        public override string InternalCaption
        {
            // A null or empty InternalName falls back to the base caption, so the caption is never
            // blank just because no name has been typed yet.
            get { return string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName; }
        }

        // Every property in this class follows the same pattern: the getter and setter pass a
        // string key identical to the property name to the bag, and IsVisibleProperty reads "Type"
        // by that same key, so renaming a key breaks lookups that use the old string.
        [NodePropertyDefinition()]
        [Category("General")]
        [DefaultValue("")]
        public string AutoRefreshGroup
        {
            get { return GetPropertyValue<string>("AutoRefreshGroup"); }
            set { SetPropertyValue("AutoRefreshGroup", value); }
        }

        // The reference is restricted to query objects. When it is set, both builders resolve it
        // against the model to write the object's name, so a reference that no longer resolves
        // fails at generation time.
        [NodePropertyDefinition()]
        [Category("Data Bindings")]
        [KBObjectReferenceSettings(typeof(Jalnora.GXplorer.Common.Objects.QueryObject))]
        [DefaultValue("")]
        public KBObjectReference Object
        {
            get { return GetPropertyValue<KBObjectReference>("Object"); }
            set { SetPropertyValue("Object", value); }
        }

        [NodePropertyDefinition()]
        [Category("Data Bindings")]
        [DefaultValue("false")]
        public bool UseCache
        {
            get { return GetPropertyValue<bool>("UseCache"); }
            set { SetPropertyValue("UseCache", value); }
        }


        #region Appearance

        [NodePropertyDefinition()]
        [Category("Appearance")]
        [DefaultValue("false")]
        public bool ShrinkToFit
        {
            get { return GetPropertyValue<bool>("ShrinkToFit"); }
            set { SetPropertyValue("ShrinkToFit", value); }
        }

        [NodePropertyDefinition()]
        [Category("Appearance")]
        [DefaultValue("false")]
        public bool AutoResize
        {
            get { return GetPropertyValue<bool>("AutoResize"); }
            set { SetPropertyValue("AutoResize", value); }
        }

        // Width, Height, FontSize, ExportHeaderSize and PageSize are strings checked by
        // MeasureValidResolver. Both builders copy them verbatim, without escaping or unit
        // conversion, so a value of 580 appears in the markup as Width="580".
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [Category("Appearance")]
        [DefaultValue("580")]
        public string Width
        {
            get { return GetPropertyValue<string>("Width"); }
            set { SetPropertyValue("Width", value); }
        }

        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [Category("Appearance")]
        [DefaultValue("470")]
        public string Height
        {
            get { return GetPropertyValue<string>("Height"); }
            set { SetPropertyValue("Height", value); }
        }

        [NodePropertyDefinition()]
        [Category("Appearance")]
        [DefaultValue("false")]
        public bool HideMeasuresPropertiesBox
        {
            get { return GetPropertyValue<bool>("HideMeasuresPropertiesBox"); }
            set { SetPropertyValue("HideMeasuresPropertiesBox", value); }
        }

        // AxesSelectors has no DefaultValue attribute. Each builder maps only four of its values;
        // any other value writes no ShowAxesSelectors entry.
        [NodePropertyDefinition()]
        [Category("Appearance")]
        public AxesSelectorsEnum AxesSelectors
        {
            get { return GetPropertyValue<AxesSelectorsEnum>("AxesSelectors"); }
            set { SetPropertyValue("AxesSelectors", value); }
        }

        [NodePropertyDefinition()]
        [Category("Appearance")]
        [DefaultValue("false")]
        public bool DisableExpandCollapse
        {
            get { return GetPropertyValue<bool>("DisableExpandCollapse"); }
            set { SetPropertyValue("DisableExpandCollapse", value); }
        }

        [NodePropertyDefinition()]
        [Category("Appearance")]
        [DefaultValue("false")]
        public bool AllowChangeAxesOrder
        {
            get { return GetPropertyValue<bool>("AllowChangeAxesOrder"); }
            set { SetPropertyValue("AllowChangeAxesOrder", value); }
        }

        [NodePropertyDefinition()]
        [Category("Appearance")]
        [DefaultValue("false")]
        public bool DisableColumnSort
        {
            get { return GetPropertyValue<bool>("DisableColumnSort"); }
            set { SetPropertyValue("DisableColumnSort", value); }
        }

        [NodePropertyDefinition()]
        [Category("Appearance/Font")]
        [DefaultValue("Verdana")]
        public string FontFamily
        {
            get { return GetPropertyValue<string>("FontFamily"); }
            set { SetPropertyValue("FontFamily", value); }
        }

        // FontSize is text rather than a number, so the default "11" reaches the output as the
        // string 11.
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [Category("Appearance/Font")]
        [DefaultValue("11")]
        public string FontSize
        {
            get { return GetPropertyValue<string>("FontSize"); }
            set { SetPropertyValue("FontSize", value); }
        }

        // Both builders emit FontColor through Color.Name: a known colour such as Black gives
        // "Black", while a colour built from ARGB values gives its hex form, for example
        // "ff336699".
        [NodePropertyDefinition()]
        [Category("Appearance/Font")]
        [DefaultValue("Black")]
        public Color FontColor
        {
            get { return GetPropertyValue<Color>("FontColor"); }
            set { SetPropertyValue("FontColor", value); }
        }
        #endregion

        #region Export
        // ExportHeader is XML-escaped in the markup but stored raw in the layout dictionary. A
        // value such as Sales & Q1 becomes Sales &amp; Q1 only in the markup.
        [NodePropertyDefinition()]
        [Category("Export")]
        [DefaultValue("")]
        public string ExportHeader
        {
            get { return GetPropertyValue<string>("ExportHeader"); }
            set { SetPropertyValue("ExportHeader", value); }
        }

        // The property is named ExportHeaderSize here, but both builders emit it under the key
        // ExportHeaderHeight.
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [Category("Export")]
        [DefaultValue("0")]
        public string ExportHeaderSize
        {
            get { return GetPropertyValue<string>("ExportHeaderSize"); }
            set { SetPropertyValue("ExportHeaderSize", value); }
        }

        [NodePropertyDefinition()]
        [Category("Export")]
        [DefaultValue(true)]
        public bool ExportToXML
        {
            get { return GetPropertyValue<bool>("ExportToXML"); }
            set { SetPropertyValue("ExportToXML", value); }
        }

        [NodePropertyDefinition()]
        [Category("Export")]
        [DefaultValue(true)]
        public bool ExportToHTML
        {
            get { return GetPropertyValue<bool>("ExportToHTML"); }
            set { SetPropertyValue("ExportToHTML", value); }
        }

        [NodePropertyDefinition()]
        [Category("Export")]
        [DefaultValue(true)]
        public bool ExportToXLS
        {
            get { return GetPropertyValue<bool>("ExportToXLS"); }
            set { SetPropertyValue("ExportToXLS", value); }
        }

        [NodePropertyDefinition()]
        [Category("Export")]
        [DefaultValue(true)]
        public bool ExportToXLSX
        {
            get { return GetPropertyValue<bool>("ExportToXLSX"); }
            set { SetPropertyValue("ExportToXLSX", value); }
        }

        [NodePropertyDefinition()]
        [Category("Export")]
        [DefaultValue(true)]
        public bool ExportToPDF
        {
            get { return GetPropertyValue<bool>("ExportToPDF"); }
            set { SetPropertyValue("ExportToPDF", value); }
        }
        #endregion

        #region Output
        // Type is written in both outputs as the enum's own name, so TypeEnum.PivotTable appears
        // as PivotTable. It also drives whether ChartType is shown in the designer.
        [NodePropertyDefinition()]
        [Category("Output")]
        public TypeEnum Type
        {
            get { return GetPropertyValue<TypeEnum>("Type"); }
            set { SetPropertyValue("Type", value); }
        }

        // The visible-resolver attribute names Type as the parent property; IsVisibleProperty in
        // this class is the method that returns false for ChartType when Type is PivotTable or
        // Table.
        [NodePropertyDefinition()]
        [Category("Output")]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Type")]
        public ChartTypeEnum ChartType
        {
            get { return GetPropertyValue<ChartTypeEnum>("ChartType"); }
            set { SetPropertyValue("ChartType", value); }
        }

        // The axis titles are escaped in the markup and left raw in the dictionary. In the
        // dictionary they are left out entirely when empty, whereas the markup always writes them.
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

        // Both renderer properties pass through the two mapping helpers below, which single out
        // only AdobeFlashPlayer and treat every other value as the script renderer.
        [NodePropertyDefinition()]
        [Category("Output")]
        public QueryRenderEnum PreferredRendererForQueryViewerCharts
        {
            get { return GetPropertyValue<QueryRenderEnum>("PreferredRendererForQueryViewerCharts"); }
            set { SetPropertyValue("PreferredRendererForQueryViewerCharts", value); }
        }

        [NodePropertyDefinition()]
        [Category("Output")]
        public QueryRenderEnum PreferredRendererForQueryViewerPivotsAndTables
        {
            get { return GetPropertyValue<QueryRenderEnum>("PreferredRendererForQueryViewerPivotsAndTables"); }
            set { SetPropertyValue("PreferredRendererForQueryViewerPivotsAndTables", value); }
        }

        [NodePropertyDefinition()]
        [Category("Output")]
        [DefaultValue(true)]
        public bool Paging
        {
            get { return GetPropertyValue<bool>("Paging"); }
            set { SetPropertyValue("Paging", value); }
        }

        // PageSize is written in both outputs whatever Paging is set to, so turning Paging off
        // does not remove it.
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [Category("Output")]
        [DefaultValue("10")]
        public string PageSize
        {
            get { return GetPropertyValue<string>("PageSize"); }
            set { SetPropertyValue("PageSize", value); }
        }

        [NodePropertyDefinition()]
        [Category("Output")]
        public XAxisLabelsEnum XAxisLabels
        {
            get { return GetPropertyValue<XAxisLabelsEnum>("XAxisLabels"); }
            set { SetPropertyValue("XAxisLabels", value); }
        }

        [NodePropertyDefinition()]
        [Category("Output")]
        [DefaultValue(true)]
        public bool ShowValues
        {
            get { return GetPropertyValue<bool>("ShowValues"); }
            set { SetPropertyValue("ShowValues", value); }
        }

        // Only ColumnsArea and RowsArea produce a ShowDataLabelsIn entry; every other value of
        // this enum writes nothing in either builder.
        [NodePropertyDefinition()]
        [Category("Output")]
        public ShowDataLabelsEnum ShowDataLabels
        {
            get { return GetPropertyValue<ShowDataLabelsEnum>("ShowDataLabels"); }
            set { SetPropertyValue("ShowDataLabels", value); }
        }

        #endregion

        #region State management

        // RememberLayout is stored as a bool but emitted as the text True or False, like every
        // other boolean setting in both builders.
        [NodePropertyDefinition()]
        [Category("State management")]
        [DefaultValue(true)]
        public bool RememberLayout
        {
            get { return GetPropertyValue<bool>("RememberLayout"); }
            set { SetPropertyValue("RememberLayout", value); }
        }

        #endregion

        #region Methods

        // Wraps the attribute string in a self-closing tag. Each attribute already ends with a
        // space, so the result looks like <gxQueryViewer ControlName="…" … Type="Table"  /> with
        // two spaces before the closing slash.
        public string GetWebForm(WebFormPart webFormPart)
        {
            return string.Format("<gxQueryViewer {0} />",
                                GetUserControlProperties(webFormPart));
        }

        // Builds the attribute list in a fixed order. Scalars come first, then the optional object
        // reference, then the event-variable bindings, and last the enum-mapped settings. Each
        // fragment is name="value" followed by a space, and the method adds no line breaks.
        private string GetUserControlProperties(WebFormPart webFormPart)
        {
            StringBuilder sb;

            sb = new StringBuilder();
            // The control name comes from the ControlDef id "QueryViewer". The same id is used in
            // GetAbstractWebForm, so the markup and the layout name the same control.
            sb.AppendFormat("ControlName=\"{0}\" ", GetControlNameFromId("QueryViewer"));
            // Measures and the font family are inserted unescaped; a value containing a double
            // quote would end the attribute early.
            sb.AppendFormat("Height=\"{0}\" ", this.Height);
            sb.AppendFormat("Width=\"{0}\" ", this.Width);
            sb.AppendFormat("FontFamily=\"{0}\" ", this.FontFamily);
            sb.AppendFormat("FontSize=\"{0}\" ", FontSize);
            // The colour name is taken from Color.Name, so known colours appear by name and others
            // appear as eight hex digits.
            sb.AppendFormat("FontColor=\"{0}\" ", this.FontColor.Name);
            // SecurityElement.Escape turns <, >, ", ' and & into XML entities, so a title of A "B"
            // becomes A &quot;B&quot;. It returns null for null input, and string.Format writes
            // null as an empty string, so an unset title gives XAxisTitle="".
            sb.AppendFormat("XAxisTitle=\"{0}\" ", System.Security.SecurityElement.Escape(xAxisTitle));
            sb.AppendFormat("YAxisTitle=\"{0}\" ", System.Security.SecurityElement.Escape(yAxisTitle));
            sb.AppendFormat("AutoRefreshGroup=\"{0}\" ", System.Security.SecurityElement.Escape(AutoRefreshGroup));
            sb.AppendFormat("PageSize=\"{0}\" ", this.PageSize);
            sb.AppendFormat("ExportHeader=\"{0}\" ", System.Security.SecurityElement.Escape(this.ExportHeader));
            // Each boolean is written as the literal text True or False rather than through the
            // current culture, so the output does not vary by machine.
            sb.AppendFormat("HideMeasuresPropertiesBox=\"{0}\" ", (this.HideMeasuresPropertiesBox) ? "True" : "False");
            sb.AppendFormat("ExportToPDF=\"{0}\" ", (this.ExportToPDF) ? "True" : "False");
            sb.AppendFormat("UseCache=\"{0}\" ", (this.UseCache) ? "True" : "False");
            sb.AppendFormat("RememberLayout=\"{0}\" ", (this.RememberLayout) ? "True" : "False");
            sb.AppendFormat("DisableExpandCollapse=\"{0}\" ", (this.DisableExpandCollapse) ? "True" : "False");
            sb.AppendFormat("DisableColumnSort=\"{0}\" ", (this.DisableColumnSort) ? "True" : "False");
            sb.AppendFormat("ShowValues=\"{0}\" ", (this.ShowValues) ? "True" : "False");
            sb.AppendFormat("AutoResize=\"{0}\" ", (this.AutoResize) ? "True" : "False");
            sb.AppendFormat("Paging=\"{0}\" ", (this.Paging) ? "True" : "False");
            sb.AppendFormat("ExportToXML=\"{0}\" ", (this.ExportToXML) ? "True" : "False");
            sb.AppendFormat("ExportToHTML=\"{0}\" ", (this.ExportToHTML) ? "True" : "False");
            sb.AppendFormat("ExportToXLS=\"{0}\" ", (this.ExportToXLS) ? "True" : "False");
            sb.AppendFormat("ExportToXLSX=\"{0}\" ", (this.ExportToXLSX) ? "True" : "False");
            sb.AppendFormat("ShrinkToFit=\"{0}\" ", (this.ShrinkToFit) ? "True" : "False");

            // Both the Object and ObjectName attributes are written only when a reference is set.
            // With no reference the tag carries neither attribute.
            if (Object != null)
            {
                // The reference is resolved against the model of the part being generated. If it
                // resolves to null, reading Name throws, so the referenced query must exist in
                // that model.
                KBObject kbObject = Object.GetKBObject(webFormPart.Model);
                sb.AppendFormat("Object=\"{0}\" ", this.Object.ToString());
                sb.AppendFormat("ObjectName=\"{0}\" ", kbObject.Name);
            }

            // The variable references go out as "&amp;" plus the variable name, so the markup text
            // carries an escaped ampersand. The layout dictionary below stores the raw "&". Each
            // name comes from the VariableDef ids on the class, so the name passed here must match
            // one of those ids.
            sb.AppendFormat("Axes=\"&amp;{0}\" ", GetVariableNameFromId("Axes"));
            sb.AppendFormat("DragAndDropData=\"&amp;{0}\" ", GetVariableNameFromId("DragAndDropData"));
            sb.AppendFormat("FilterChangedData=\"&amp;{0}\" ", GetVariableNameFromId("FilterChangedData"));
            sb.AppendFormat("ItemClickData=\"&amp;{0}\" ", GetVariableNameFromId("ItemClickData"));
            sb.AppendFormat("ItemCollapseData=\"&amp;{0}\" ", GetVariableNameFromId("ItemCollapseData"));
            sb.AppendFormat("ItemDoubleClickData=\"&amp;{0}\" ", GetVariableNameFromId("ItemDoubleClickData"));
            sb.AppendFormat("ItemExpandData=\"&amp;{0}\" ", GetVariableNameFromId("ItemExpandData"));
            sb.AppendFormat("Parameters=\"&amp;{0}\" ", GetVariableNameFromId("Parameters"));
            // AllowChangeAxesOrder and ExportHeaderHeight come after the variable bindings;
            // attribute order only affects the text produced, since each value stands on its own.
            sb.AppendFormat("AllowChangeAxesOrder=\"{0}\" ", (this.AllowChangeAxesOrder) ? "True" : "False");
            sb.AppendFormat("ExportHeaderHeight=\"{0}\" ", this.ExportHeaderSize);
            // XAxisLabels uses the enum name directly, with no mapping table, so renaming an enum
            // member changes the emitted value.
            sb.AppendFormat("XAxisLabels=\"{0}\" ", XAxisLabels.ToString());

            // The markup uses spaced display names ("Stacked column", "Column 3D &amp; Line"). The
            // layout uses joined enum-style names. A ChartTypeEnum value without a case falls to
            // default and writes no ChartType attribute at all. A new chart type needs a case here
            // and in the layout switch.
            switch (this.ChartType)
            {
                case ChartTypeEnum.StackedColumn:
                    sb.Append("ChartType=\"Stacked column\" "); break;
                case ChartTypeEnum.StackedBar:
                    sb.Append("ChartType=\"Stacked bar\" "); break;
                case ChartTypeEnum.Area:
                    sb.Append("ChartType=\"Area\" "); break;
                case ChartTypeEnum.Bar:
                    sb.Append("ChartType=\"Bar\" "); break;
                case ChartTypeEnum.Column:
                    sb.Append("ChartType=\"Column\" "); break;
                case ChartTypeEnum.StackedColumn3D:
                    sb.Append("ChartType=\"Stacked column 3D\" "); break;
                case ChartTypeEnum.StackedArea:
                    sb.Append("ChartType=\"Stacked area\" "); break;
                case ChartTypeEnum.Line:
                    sb.Append("ChartType=\"Line\" "); break;
                case ChartTypeEnum.Timeline:
                    sb.Append("ChartType=\"Timeline\" "); break;
                case ChartTypeEnum.Pie:
                    sb.Append("ChartType=\"Pie\" "); break;
                case ChartTypeEnum.Pie3D:
                    sb.Append("ChartType=\"Pie3D\" "); break;
                case ChartTypeEnum.Column3D:
                    sb.Append("ChartType=\"Column 3D\" "); break;
                case ChartTypeEnum.Doughnut:
                    sb.Append("ChartType=\"Doughnut\" "); break;
                case ChartTypeEnum.Funnel:
                    sb.Append("ChartType=\"Funnel\" "); break;
                case ChartTypeEnum.ColumnLine:
                    sb.Append("ChartType=\"Column &amp; Line\" "); break;
                case ChartTypeEnum.Column3DLine:
                    sb.Append("ChartType=\"Column 3D &amp; Line\" "); break;
                default: break;
            }

            // The markup uses readable labels. For example, OnlyFunctionTypeSelector becomes
            // "Indicators only" and BothSelectors becomes "All", while the dictionary builder
            // keeps the enum names. A value not listed here writes no attribute.
            switch (AxesSelectors)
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

            // The value is read once into a local so both comparisons test the same snapshot. When
            // neither area is chosen, the attribute is omitted rather than written empty.
            ShowDataLabelsEnum showDataLabels = ShowDataLabels;
            if (showDataLabels == ShowDataLabelsEnum.ColumnsArea)
            {
                sb.AppendFormat("ShowDataLabelsIn=\"Columns\" ");
            }
            else if (showDataLabels == ShowDataLabelsEnum.RowsArea)
            {
                sb.AppendFormat("ShowDataLabelsIn=\"Rows\" ");
            }

            // Type and the two renderer settings are written last. The renderers go through
            // GetValueForQueryRenderEnumHTML, which yields AdobeFlashPlayer or JavaScript.
            sb.AppendFormat("Type=\"{0}\" ", Type.ToString());
            sb.AppendFormat("PreferredRendererForQueryViewerCharts=\"{0}\" ", GetValueForQueryRenderEnumHTML(this.PreferredRendererForQueryViewerCharts));
            sb.AppendFormat("PreferredRendererForQueryViewerPivotsAndTables=\"{0}\" ", GetValueForQueryRenderEnumHTML(this.PreferredRendererForQueryViewerPivotsAndTables));

            return sb.ToString();
        }

        // Builds the layout form of the control from the same settings as GetWebForm. Here the
        // values stay unescaped and are keyed by name rather than joined into one string.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            Dictionary<string, object> properties = GetQueryPropertiesAbstract(webFormPart);

            // The user control is created against the designer part's model, while
            // GetQueryPropertiesAbstract resolves the object reference against webFormPart's
            // model.
            return WebLayoutHelper.UserControl(this.FormDesignerPart.Model, GetControlNameFromId("QueryViewer"), "QueryViewer", properties);
        }

        // Collects every setting into a dictionary keyed by attribute name. Dictionary.Add throws
        // on a repeated key, so each key must be added at most once per call. The switches below
        // add at most one entry each, which keeps this true.
        private Dictionary<string, object> GetQueryPropertiesAbstract(WebFormPart webFormPart)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();

            // Measures, font and colour are added as the same strings the markup uses. For
            // example, FontColor Black gives "Black" and an ARGB colour gives its hex name.
            parameters.Add("Height", this.Height);
            parameters.Add("Width", this.Width);
            parameters.Add("FontFamily", this.FontFamily);
            parameters.Add("FontSize", this.FontSize);
            parameters.Add("FontColor", FontColor.Name);

            // Unlike the markup, these three text settings are skipped when null or empty, so the
            // layout receives no XAxisTitle, YAxisTitle or AutoRefreshGroup key at all in that
            // case.
            if (!string.IsNullOrEmpty(xAxisTitle))
                parameters.Add("XAxisTitle", xAxisTitle);

            if (!string.IsNullOrEmpty(yAxisTitle))
                parameters.Add("YAxisTitle", yAxisTitle);

            if (!string.IsNullOrEmpty(AutoRefreshGroup))
                parameters.Add("AutoRefreshGroup", AutoRefreshGroup);

            parameters.Add("PageSize", this.PageSize);
            // ExportHeader is always added, even when null or empty, and without XML escaping.
            parameters.Add("ExportHeader", ExportHeader);
            parameters.Add("HideMeasuresPropertiesBox", (this.HideMeasuresPropertiesBox) ? "True" : "False");
            parameters.Add("ExportToPDF", (this.ExportToPDF) ? "True" : "False");
            parameters.Add("UseCache", (this.UseCache) ? "True" : "False");
            parameters.Add("RememberLayout", (this.RememberLayout) ? "True" : "False");
            parameters.Add("DisableExpandCollapse", (this.DisableExpandCollapse) ? "True" : "False");
            parameters.Add("DisableColumnSort", (this.DisableColumnSort) ? "True" : "False");
            parameters.Add("ShowValues", (this.ShowValues) ? "True" : "False");
            parameters.Add("AutoResize", (this.AutoResize) ? "True" : "False");
            parameters.Add("Paging", (this.Paging) ? "True" : "False");
            parameters.Add("ExportToXML", (this.ExportToXML) ? "True" : "False");
            parameters.Add("ExportToHTML", (this.ExportToHTML) ? "True" : "False");
            parameters.Add("ExportToXLS", (this.ExportToXLS) ? "True" : "False");
            parameters.Add("ExportToXLSX", (this.ExportToXLSX) ? "True" : "False");
            parameters.Add("ShrinkToFit", (this.ShrinkToFit) ? "True" : "False");
            parameters.Add("AllowChangeAxesOrder", (this.AllowChangeAxesOrder) ? "True" : "False");
            // The value of ExportHeaderSize is stored under ExportHeaderHeight, matching the
            // attribute name the markup uses.
            parameters.Add("ExportHeaderHeight", this.ExportHeaderSize);

            // As in the markup builder, the reference must resolve in webFormPart's model, or
            // reading the resolved object's Name throws.
            if (Object != null)
            {
                KBObject kbObject = Object.GetKBObject(webFormPart.Model);
                parameters.Add("Object", this.Object.ToString());
                parameters.Add("ObjectName", kbObject.Name);
            }

            // With a resolved variable name such as QV1_Axes, the entry is &QV1_Axes, while the
            // markup carries &amp;QV1_Axes for the same binding.
            parameters.Add("Axes", string.Format("&{0}", GetVariableNameFromId("Axes")));
            parameters.Add("DragAndDropData", string.Format("&{0}", GetVariableNameFromId("DragAndDropData")));
            parameters.Add("FilterChangedData", string.Format("&{0}", GetVariableNameFromId("FilterChangedData")));
            parameters.Add("ItemClickData", string.Format("&{0}", GetVariableNameFromId("ItemClickData")));
            parameters.Add("ItemCollapseData", string.Format("&{0}", GetVariableNameFromId("ItemCollapseData")));
            parameters.Add("ItemDoubleClickData", string.Format("&{0}", GetVariableNameFromId("ItemDoubleClickData")));
            parameters.Add("ItemExpandData", string.Format("&{0}", GetVariableNameFromId("ItemExpandData")));
            parameters.Add("Parameters", string.Format("&{0}", GetVariableNameFromId("Parameters")));

            // The layout receives flash for AdobeFlashPlayer and htmlandjs for every other
            // renderer, unlike the markup, which receives AdobeFlashPlayer or JavaScript.
            parameters.Add("PreferredRendererForQueryViewerCharts", GetValueForQueryRenderEnumAbstract(this.PreferredRendererForQueryViewerCharts));
            parameters.Add("PreferredRendererForQueryViewerPivotsAndTables", GetValueForQueryRenderEnumAbstract(this.PreferredRendererForQueryViewerPivotsAndTables));
            parameters.Add("XAxisLabels", XAxisLabels.ToString());

            // Most entries are the enum member names, for example StackedColumn3D. ColumnLine and
            // Column3DLine store the same text as the markup, including the &amp; entity. An
            // unmatched value adds no ChartType key.
            switch (this.ChartType)
            {
                case ChartTypeEnum.Column:
                    parameters.Add("ChartType", "Column");
                    break;
                case ChartTypeEnum.Column3D:
                    parameters.Add("ChartType", "Column3D");
                    break;
                case ChartTypeEnum.StackedColumn:
                    parameters.Add("ChartType", "StackedColumn");
                    break;
                case ChartTypeEnum.StackedColumn3D:
                    parameters.Add("ChartType", "StackedColumn3D");
                    break;
                case ChartTypeEnum.Bar:
                    parameters.Add("ChartType", "Bar");
                    break;
                case ChartTypeEnum.StackedBar:
                    parameters.Add("ChartType", "StackedBar");
                    break;
                case ChartTypeEnum.Area:
                    parameters.Add("ChartType", "Area");
                    break;
                case ChartTypeEnum.StackedArea:
                    parameters.Add("ChartType", "StackedArea");
                    break;
                case ChartTypeEnum.Line:
                    parameters.Add("ChartType", "Line");
                    break;
                case ChartTypeEnum.Timeline:
                    parameters.Add("ChartType", "Timeline");
                    break;
                case ChartTypeEnum.Pie:
                    parameters.Add("ChartType", "Pie");
                    break;
                case ChartTypeEnum.Pie3D:
                    parameters.Add("ChartType", "Pie3D");
                    break;
                case ChartTypeEnum.Doughnut:
                    parameters.Add("ChartType", "Doughnut");
                    break;
                case ChartTypeEnum.Funnel:
                    parameters.Add("ChartType", "Funnel");
                    break;
                case ChartTypeEnum.ColumnLine:
                    parameters.Add("ChartType", "Column &amp; Line");
                    break;
                case ChartTypeEnum.Column3DLine:
                    parameters.Add("ChartType", "Column 3D &amp; Line");
                    break;
                default: break;
            }

            // The layout keeps the enum names, such as OnlyFunctionTypeSelector, where the markup
            // writes "Indicators only". Any other value adds no key.
            switch (AxesSelectors)
            {
                case AxesSelectorsEnum.BothSelectors:
                    parameters.Add("ShowAxesSelectors", "BothSelectors");
                    break;
                case AxesSelectorsEnum.OnlyValuesSelector:
                    parameters.Add("ShowAxesSelectors", "OnlyValuesSelector");
                    break;
                case AxesSelectorsEnum.OnlyFunctionTypeSelector:
                    parameters.Add("ShowAxesSelectors", "OnlyFunctionTypeSelector");
                    break;
                case AxesSelectorsEnum.NoneSelector:
                    parameters.Add("ShowAxesSelectors", "NoneSelector");
                    break;
            }

            // The same two-value mapping as the markup; any other ShowDataLabels value leaves the
            // key out.
            switch (ShowDataLabels)
            {
                case ShowDataLabelsEnum.ColumnsArea:
                    parameters.Add("ShowDataLabelsIn", "Columns");
                    break;
                case ShowDataLabelsEnum.RowsArea:
                    parameters.Add("ShowDataLabelsIn", "Rows");
                    break;
            }

            // Type is added last and always present; unlike ChartType it has no conditional
            // mapping.
            parameters.Add("Type", Type.ToString());

            return parameters;
        }

        // Maps a renderer choice to the layout token. Only AdobeFlashPlayer gives flash; every
        // other value, including any added to the enum later, gives htmlandjs.
        private string GetValueForQueryRenderEnumAbstract(QueryRenderEnum render)
        {
            switch (render)
            {
                case QueryRenderEnum.AdobeFlashPlayer: { return "flash"; }
                default: { return "htmlandjs"; }
            }
        }

        // Markup counterpart of the helper above. AdobeFlashPlayer gives AdobeFlashPlayer, and
        // every other value gives JavaScript.
        private string GetValueForQueryRenderEnumHTML(QueryRenderEnum render)
        {
            switch (render)
            {
                case QueryRenderEnum.AdobeFlashPlayer: { return "AdobeFlashPlayer"; }
                default: { return "JavaScript"; }
            }
        }

        // Declares the variables the control binds to, one per VariableDef id on the class.
        // Because it is an iterator, nothing is created until the caller enumerates it, and each
        // enumeration builds fresh Variable objects.
        IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varParts)
        {
            Variable variable;
            // The cast uses as, so the parts must belong to a WebPanel. Otherwise webPanel is null
            // and the first access to webPanel.Variables throws when enumeration starts.
            WebPanel webPanel = varParts.KBObject as WebPanel;

            // Each variable is created in the panel's variable collection and given its data type
            // by parsing a type name against the panel's model. It is then paired with the
            // VariableDef id that the builders pass to GetVariableNameFromId.
            variable = new Variable(webPanel.Variables);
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
            // The dotted name selects the item type inside the QueryViewerAxes collection type,
            // giving a single-axis variable. QueryViewerParameters.Parameter below works the same
            // way for one parameter.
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

        #region Metadata

        // Decides whether the designer shows a property. It returns false only for ChartType when
        // the bag's Type is PivotTable or Table, and true for every other property and every other
        // Type value.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Type is read from the bag passed in rather than from this node, so the check
            // reflects the values being edited. The property name is matched by exact,
            // case-sensitive string comparison.
            if (propertyName == "ChartType" && (propertyBag.GetPropertyValue<TypeEnum>("Type") == TypeEnum.PivotTable || propertyBag.GetPropertyValue<TypeEnum>("Type") == TypeEnum.Table))
                return false;

            return true;
        }

        // Returns a fixed help page id for this node type; nothing in the class computes or varies
        // it.
        public override int GetHelpPageId()
        {
            return 20183;
        }
        #endregion

    }
}
