/*
 * Models a query viewer control as a web panel designer node and turns its settings into web form
 * output. Each property reads and writes its value through the base class's GetPropertyValue and
 * SetPropertyValue, keyed by the property's own name. GetWebForm turns those values into one
 * gxQueryViewer markup element. GetAbstractWebForm turns the same values into a name/value
 * dictionary and hands it to WebLayoutHelper.UserControl. Both forms point at supporting variables
 * whose ids match the VariableDef attributes, GetVariables creates those variables with their
 * types, and IsVisibleProperty hides ChartType for table-style output.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Descriptors;
using Artech.Genexus.Common.Objects;
using Artech.GXplorer.Common.Objects;
using Artech.Genexus.Common.Resolvers;
using LanviRa.Resources;
using System.Drawing;
using System.Xml.Serialization;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The ids declared in these VariableDef attributes are the same strings that both form
    // builders pass to GetVariableNameFromId and that GetVariables passes to FormVariable, so
    // renaming one means renaming it in all three places. Axis and Parameter are declared and
    // created as variables, but neither builder writes them as control attributes; only the eight
    // other ids are bound to the control.
    [VariableDef("ItemExpandData", VariableVisibilityType_Enum.SupportingVariable, "{InternalName}_ItemExpandData", false)]
    [VariableDef("ItemCollapseData", VariableVisibilityType_Enum.SupportingVariable, "{InternalName}_ItemCollapseData", false)]
    [NodeDefinition("QueryViewer", false, "LanviRa.Resources.Icons, QueryViewer", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
    [VariableDef("DragAndDropData", VariableVisibilityType_Enum.SupportingVariable, "{InternalName}_DragAndDropData", false)]
    [VariableDef("FilterChangedData", VariableVisibilityType_Enum.SupportingVariable, "{InternalName}_FilterChangedData", false)]
    [VariableDef("Axis", VariableVisibilityType_Enum.SupportingVariable, "{InternalName}_Axis", false)]
    [VariableDef("Parameter", VariableVisibilityType_Enum.SupportingVariable, "{InternalName}_Parameter", false)]
    [ControlDef("QueryViewer", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Property, "QueryViewer_{InternalName}", false)]
    [VariableDef("Parameters", VariableVisibilityType_Enum.SupportingVariable, "{InternalName}_Parameters", false)]
    [VariableDef("ItemClickData", VariableVisibilityType_Enum.SupportingVariable, "{InternalName}_ItemClickData", false)]
    [VariableDef("ItemDoubleClickData", VariableVisibilityType_Enum.SupportingVariable, "{InternalName}_ItemDoubleClickData", false)]
    [VariableDef("Axes", VariableVisibilityType_Enum.SupportingVariable, "{InternalName}_Axes", false)]
    public partial class QueryViewerNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, INodeIsVisibleProperty
    {
        #region Overridden Properties

        // Shows the control name once one is set and falls back otherwise. For example, an
        // InternalName of "Sales" gives the caption "Sales", while a null or empty name gives
        // base.InternalCaption.
        public override string InternalCaption
        {
            get
            {
                if (String.IsNullOrEmpty(InternalName))
                    return base.InternalCaption;
                return this.InternalName;
            }
        }
        #endregion

        #region Properties
        // Escaped with SecurityElement.Escape in the markup form. In the dictionary form it is
        // left out entirely when null or empty.
        [NodePropertyDefinition()]
        [Category("General")]
        [DefaultValue("")]
        public string AutoRefreshGroup
        {
            get { return GetPropertyValue<string>("AutoRefreshGroup"); }
            set { SetPropertyValue("AutoRefreshGroup", value); }
        }

        // Its attribute limits the reference to QueryObject entries. When it is not null, both
        // builders resolve it against the web form part's model and write both the reference text
        // and the resolved object's Name.
        [KBObjectReferenceSettings(typeof(QueryObject))]
        [NodePropertyDefinition()]
        [Category("Data Bindings")]
        [DefaultValue("")]
        public KBObjectReference Object
        {
            get { return GetPropertyValue<KBObjectReference>("Object"); }
            set { SetPropertyValue("Object", value); }
        }

        [Category("Data Bindings")]
        [NodePropertyDefinition()]
        [DefaultValue("false")]
        public bool UseCache
        {
            get { return GetPropertyValue<bool>("UseCache"); }
            set { SetPropertyValue("UseCache", value); }
        }

        [NodePropertyDefinition()]
        [DefaultValue("false")]
        [Category("Appearance")]
        public bool ShrinkToFit
        {
            get { return GetPropertyValue<bool>("ShrinkToFit"); }
            set { SetPropertyValue("ShrinkToFit", value); }
        }

        [DefaultValue("false")]
        [Category("Appearance")]
        [NodePropertyDefinition()]
        public bool AutoResize
        {
            get { return GetPropertyValue<bool>("AutoResize"); }
            set { SetPropertyValue("AutoResize", value); }
        }

        // Stored as text and checked by MeasureValidResolver. Both builders write it without
        // escaping, as do Height, FontSize, PageSize and ExportHeaderSize.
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

        [NodePropertyDefinition()]
        [DefaultValue("false")]
        [Category("Appearance")]
        public bool HideMeasuresPropertiesBox
        {
            get { return GetPropertyValue<bool>("HideMeasuresPropertiesBox"); }
            set { SetPropertyValue("HideMeasuresPropertiesBox", value); }
        }

        // Has no DefaultValue attribute. Each of its four members maps to a ShowAxesSelectors
        // value, and the markup and dictionary builders spell those values differently.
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
        public bool DisableExpandCollapse
        {
            get { return GetPropertyValue<bool>("DisableExpandCollapse"); }
            set { SetPropertyValue("DisableExpandCollapse", value); }
        }

        [NodePropertyDefinition()]
        [DefaultValue("false")]
        [Category("Appearance")]
        public bool AllowChangeAxesOrder
        {
            get { return GetPropertyValue<bool>("AllowChangeAxesOrder"); }
            set { SetPropertyValue("AllowChangeAxesOrder", value); }
        }

        [NodePropertyDefinition()]
        [DefaultValue("false")]
        [Category("Appearance")]
        public bool DisableColumnSort
        {
            get { return GetPropertyValue<bool>("DisableColumnSort"); }
            set { SetPropertyValue("DisableColumnSort", value); }
        }

        [NodePropertyDefinition()]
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

        // Both builders write this through Color.Name, so the default gives "Black" and a named
        // color gives its name. A color built from ARGB components gives its hex ARGB string
        // instead.
        [NodePropertyDefinition()]
        [DefaultValue("Black")]
        [Category("Appearance/Font")]
        public Color FontColor
        {
            get { return GetPropertyValue<Color>("FontColor"); }
            set { SetPropertyValue("FontColor", value); }
        }

        [NodePropertyDefinition()]
        [DefaultValue("")]
        [Category("Export")]
        public string ExportHeader
        {
            get { return GetPropertyValue<string>("ExportHeader"); }
            set { SetPropertyValue("ExportHeader", value); }
        }
        // Emitted under a different key, ExportHeaderHeight, in both builders, so searching the
        // output for ExportHeaderSize finds nothing.
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [DefaultValue("0")]
        [Category("Export")]
        public string ExportHeaderSize
        {
            get { return GetPropertyValue<string>("ExportHeaderSize"); }
            set { SetPropertyValue("ExportHeaderSize", value); }
        }

        // This and the other ExportTo flags are written as the literal strings True or False in
        // both builders.
        [NodePropertyDefinition()]
        [DefaultValue(true)]
        [Category("Export")]
        public bool ExportToXML
        {
            get { return GetPropertyValue<bool>("ExportToXML"); }
            set { SetPropertyValue("ExportToXML", value); }
        }

        [NodePropertyDefinition()]
        [DefaultValue(true)]
        [Category("Export")]
        public bool ExportToHTML
        {
            get { return GetPropertyValue<bool>("ExportToHTML"); }
            set { SetPropertyValue("ExportToHTML", value); }
        }

        [NodePropertyDefinition()]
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

        [NodePropertyDefinition()]
        [DefaultValue(true)]
        [Category("Export")]
        public bool ExportToPDF
        {
            get { return GetPropertyValue<bool>("ExportToPDF"); }
            set { SetPropertyValue("ExportToPDF", value); }
        }

        // Read by IsVisibleProperty to decide whether ChartType is shown. Both builders write it
        // by enum member name through ToString.
        [NodePropertyDefinition()]
        [Category("Output")]
        public TypeEnum Type
        {
            get { return GetPropertyValue<TypeEnum>("Type"); }
            set { SetPropertyValue("Type", value); }
        }

        // Neither builder checks Type before its ChartType switch, so a ChartType attribute or key
        // is still written when this property is hidden for PivotTable or Table output.
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Type")]
        [Category("Output")]
        public ChartTypeEnum ChartType
        {
            get { return GetPropertyValue<ChartTypeEnum>("ChartType"); }
            set { SetPropertyValue("ChartType", value); }
        }

        // Written under the key XAxisTitle, with a capital X. The markup escapes it, while the
        // dictionary keeps the raw text and leaves the key out when the title is empty; yAxisTitle
        // is handled the same way.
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

        // The markup builder translates this through GetValueForQueryRenderEnumHTML and the
        // dictionary builder through GetValueForQueryRenderEnumAbstract. The two methods return
        // different words for the same member.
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
        [DefaultValue(true)]
        [Category("Output")]
        public bool Paging
        {
            get { return GetPropertyValue<bool>("Paging"); }
            set { SetPropertyValue("Paging", value); }
        }

        // Stored as text with a default of 10 and written unchanged into the PageSize attribute or
        // key, whatever the Paging flag is.
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [DefaultValue("10")]
        [Category("Output")]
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
        [DefaultValue(true)]
        [Category("Output")]
        public bool ShowValues
        {
            get { return GetPropertyValue<bool>("ShowValues"); }
            set { SetPropertyValue("ShowValues", value); }
        }

        // Only ColumnsArea and RowsArea produce a ShowDataLabelsIn output. Any other value writes
        // nothing for this property.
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
        public bool RememberLayout
        {
            get { return GetPropertyValue<bool>("RememberLayout"); }
            set { SetPropertyValue("RememberLayout", value); }
        }
        #endregion

        #region Interfaces implementations

        // Wraps the attribute list in a self-closing element. Every attribute ends with a space,
        // so the result looks like <gxQueryViewer ControlName="..." Height="470" ... />.
        public string GetWebForm(WebFormPart webFormPart)
        {
            return String.Format("<gxQueryViewer {0} />", GetUserControlProperties(webFormPart));
        }

        // Appends one name="value" pair per setting, each followed by a space, in a fixed order.
        // Free text such as titles, AutoRefreshGroup and ExportHeader goes through
        // SecurityElement.Escape, which turns <, >, &, " and ' into entities; for example, "A & B"
        // becomes "A &amp; B". The variable-bound attributes below write &amp; before the variable
        // name, which is the markup form of a leading "&"; the dictionary builder uses a plain "&"
        // instead.
        private string GetUserControlProperties(WebFormPart webFormPart)
        {
            StringBuilder attrBuilder = new StringBuilder();

            // "QueryViewer" is the id given in the ControlDef attribute on the class, so the
            // control name comes from that definition.
            attrBuilder.AppendFormat("ControlName=\"{0}\" ", GetControlNameFromId("QueryViewer"));
            attrBuilder.AppendFormat("Height=\"{0}\" ", this.Height);
            attrBuilder.AppendFormat("Width=\"{0}\" ", this.Width);
            attrBuilder.AppendFormat("FontFamily=\"{0}\" ", FontFamily);
            attrBuilder.AppendFormat("FontSize=\"{0}\" ", FontSize);
            attrBuilder.AppendFormat("FontColor=\"{0}\" ", FontColor.Name);
            attrBuilder.AppendFormat("XAxisTitle=\"{0}\" ", System.Security.SecurityElement.Escape(xAxisTitle));
            attrBuilder.AppendFormat("YAxisTitle=\"{0}\" ", System.Security.SecurityElement.Escape(yAxisTitle));
            attrBuilder.AppendFormat("AutoRefreshGroup=\"{0}\" ", System.Security.SecurityElement.Escape(AutoRefreshGroup));
            attrBuilder.AppendFormat("PageSize=\"{0}\" ", this.PageSize);
            attrBuilder.AppendFormat("ExportHeader=\"{0}\" ", System.Security.SecurityElement.Escape(ExportHeader));
            attrBuilder.AppendFormat("HideMeasuresPropertiesBox=\"{0}\" ", HideMeasuresPropertiesBox ? "True" : "False");
            attrBuilder.AppendFormat("ExportToPDF=\"{0}\" ", ExportToPDF ? "True" : "False");
            attrBuilder.AppendFormat("UseCache=\"{0}\" ", UseCache ? "True" : "False");
            attrBuilder.AppendFormat("RememberLayout=\"{0}\" ", this.RememberLayout ? "True" : "False");
            attrBuilder.AppendFormat("DisableExpandCollapse=\"{0}\" ", DisableExpandCollapse ? "True" : "False");
            attrBuilder.AppendFormat("DisableColumnSort=\"{0}\" ", DisableColumnSort ? "True" : "False");
            attrBuilder.AppendFormat("ShowValues=\"{0}\" ", ShowValues ? "True" : "False");
            attrBuilder.AppendFormat("AutoResize=\"{0}\" ", AutoResize ? "True" : "False");
            attrBuilder.AppendFormat("Paging=\"{0}\" ", Paging ? "True" : "False");
            attrBuilder.AppendFormat("ExportToXML=\"{0}\" ", ExportToXML ? "True" : "False");
            attrBuilder.AppendFormat("ExportToHTML=\"{0}\" ", ExportToHTML ? "True" : "False");
            attrBuilder.AppendFormat("ExportToXLS=\"{0}\" ", ExportToXLS ? "True" : "False");
            attrBuilder.AppendFormat("ExportToXLSX=\"{0}\" ", ExportToXLSX ? "True" : "False");
            attrBuilder.AppendFormat("ShrinkToFit=\"{0}\" ", ShrinkToFit ? "True" : "False");
            // Resolution uses the model of the web form part being generated. The Object attribute
            // carries the reference text, and the ObjectName attribute carries the resolved
            // object's Name.
            if (this.Object != null)
            {
                KBObject obj = this.Object.GetKBObject(webFormPart.Model);
                attrBuilder.AppendFormat("Object=\"{0}\" ", this.Object.ToString());
                attrBuilder.AppendFormat("ObjectName=\"{0}\" ", obj.Name);
            }

            // Axes
            attrBuilder.AppendFormat("Axes=\"&amp;{0}\" ", GetVariableNameFromId("Axes"));


            // DragAndDropData
            attrBuilder.AppendFormat("DragAndDropData=\"&amp;{0}\" ", GetVariableNameFromId("DragAndDropData"));

            // FilterChanged
            attrBuilder.AppendFormat("FilterChangedData=\"&amp;{0}\" ", GetVariableNameFromId("FilterChangedData"));

            // ItemClick
            attrBuilder.AppendFormat("ItemClickData=\"&amp;{0}\" ", GetVariableNameFromId("ItemClickData"));

            // ItemCollapse
            attrBuilder.AppendFormat("ItemCollapseData=\"&amp;{0}\" ", GetVariableNameFromId("ItemCollapseData"));

            // ItemDoubleClick
            attrBuilder.AppendFormat("ItemDoubleClickData=\"&amp;{0}\" ", GetVariableNameFromId("ItemDoubleClickData"));

            // ItemExpand
            attrBuilder.AppendFormat("ItemExpandData=\"&amp;{0}\" ", GetVariableNameFromId("ItemExpandData"));

            // Paremeters
            attrBuilder.AppendFormat("Parameters=\"&amp;{0}\" ", GetVariableNameFromId("Parameters"));

            // XAxisLabels is written by enum member name, while ExportHeaderSize goes out under
            // the name ExportHeaderHeight.
            attrBuilder.AppendFormat("AllowChangeAxesOrder=\"{0}\" ", AllowChangeAxesOrder ? "True" : "False");
            attrBuilder.AppendFormat("ExportHeaderHeight=\"{0}\" ", ExportHeaderSize);
            attrBuilder.AppendFormat("XAxisLabels=\"{0}\" ", XAxisLabels.ToString());

            // Chart type
            switch (ChartType)
            {
                // Maps each chart member to a spaced display spelling; for example,
                // StackedColumn3D becomes ChartType="Stacked column 3D". A value not listed in
                // this switch writes no ChartType attribute at all.
                case ChartTypeEnum.Column:
                    attrBuilder.Append("ChartType=\"Column\" ");
                    break;
                case ChartTypeEnum.Column3D:
                    attrBuilder.Append("ChartType=\"Column 3D\" ");
                    break;
                case ChartTypeEnum.StackedColumn:
                    attrBuilder.Append("ChartType=\"Stacked column\" ");
                    break;
                case ChartTypeEnum.StackedColumn3D:
                    attrBuilder.Append("ChartType=\"Stacked column 3D\" ");
                    break;
                case ChartTypeEnum.Bar:
                    attrBuilder.Append("ChartType=\"Bar\" ");
                    break;
                case ChartTypeEnum.StackedBar:
                    attrBuilder.Append("ChartType=\"Stacked bar\" ");
                    break;
                case ChartTypeEnum.Area:
                    attrBuilder.Append("ChartType=\"Area\" ");
                    break;
                case ChartTypeEnum.StackedArea:
                    attrBuilder.Append("ChartType=\"Stacked area\" ");
                    break;
                case ChartTypeEnum.Line:
                    attrBuilder.Append("ChartType=\"Line\" ");
                    break;
                case ChartTypeEnum.Timeline:
                    attrBuilder.Append("ChartType=\"Timeline\" ");
                    break;
                case ChartTypeEnum.Pie:
                    attrBuilder.Append("ChartType=\"Pie\" ");
                    break;
                case ChartTypeEnum.Pie3D:
                    attrBuilder.Append("ChartType=\"Pie3D\" ");
                    break;
                case ChartTypeEnum.Doughnut:
                    attrBuilder.Append("ChartType=\"Doughnut\" ");
                    break;
                case ChartTypeEnum.Funnel:
                    attrBuilder.Append("ChartType=\"Funnel\" ");
                    break;
                case ChartTypeEnum.ColumnLine:
                    // &amp; keeps the attribute valid markup, and the value it stands for reads
                    // "Column & Line".
                    attrBuilder.Append("ChartType=\"Column &amp; Line\" ");
                    break;
                case ChartTypeEnum.Column3DLine:
                    attrBuilder.Append("ChartType=\"Column 3D &amp; Line\" ");
                    break;
            }

            switch (AxesSelectors)
            {
                // The markup vocabulary differs from the member names: BothSelectors becomes
                // "All", and OnlyFunctionTypeSelector becomes "Indicators only". A member not
                // listed here writes no ShowAxesSelectors attribute.
                case AxesSelectorsEnum.BothSelectors:
                    attrBuilder.Append("ShowAxesSelectors=\"All\" ");
                    break;
                case AxesSelectorsEnum.OnlyValuesSelector:
                    attrBuilder.Append("ShowAxesSelectors=\"Values only\" ");
                    break;
                case AxesSelectorsEnum.OnlyFunctionTypeSelector:
                    attrBuilder.Append("ShowAxesSelectors=\"Indicators only\" ");
                    break;
                case AxesSelectorsEnum.NoneSelector:
                    attrBuilder.Append("ShowAxesSelectors=\"None\" ");
                    break;
            }

            // The value is read once into a local and then compared against the two label areas;
            // every other value leaves ShowDataLabelsIn out.
            ShowDataLabelsEnum showDataLabels = ShowDataLabels;
            if (showDataLabels.Equals(ShowDataLabelsEnum.ColumnsArea))
            {
                attrBuilder.Append("ShowDataLabelsIn=\"Columns\" ");
            }
            else if (showDataLabels.Equals(ShowDataLabelsEnum.RowsArea))
            {
                attrBuilder.Append("ShowDataLabelsIn=\"Rows\" ");
            }

            // Type is written by member name. The two renderer settings are translated, so
            // HTML5JavaScript becomes "JavaScript" and AdobeFlashPlayer becomes
            // "AdobeFlashPlayer".
            attrBuilder.AppendFormat("Type=\"{0}\" ", Type.ToString());
            attrBuilder.AppendFormat("PreferredRendererForQueryViewerCharts=\"{0}\" ", GetValueForQueryRenderEnumHTML(PreferredRendererForQueryViewerCharts));
            attrBuilder.AppendFormat("PreferredRendererForQueryViewerPivotsAndTables=\"{0}\" ", GetValueForQueryRenderEnumHTML(PreferredRendererForQueryViewerPivotsAndTables));

            return attrBuilder.ToString();
        }

        // Builds the settings as a dictionary and passes it, together with the control name and
        // the control type "QueryViewer", to WebLayoutHelper.UserControl. The helper receives
        // FormDesignerPart.Model, while resolving Object inside the dictionary builder uses
        // webFormPart.Model.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            Dictionary<string, object> properties = GetQueryPropertiesAbstract(webFormPart);
            return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.UserControl(this.FormDesignerPart.Model,
                GetControlNameFromId("QueryViewer"), "QueryViewer", properties);
        }

        // Dictionary.Add throws ArgumentException on a repeated key, so each key here must be
        // added once; each switch branch adds its key at most once. Text values are stored raw
        // rather than escaped. The only exceptions are the two combined chart-type strings, which
        // already contain &amp;.
        private Dictionary<string, object> GetQueryPropertiesAbstract(WebFormPart webFormPart)
        {
            Dictionary<string, object> properties = new Dictionary<string, object>();

            // Sizes
            properties.Add("Height", this.Height);
            properties.Add("Width", this.Width);

            // Font
            properties.Add("FontFamily", this.FontFamily);
            properties.Add("FontSize", this.FontSize);
            properties.Add("FontColor", this.FontColor.Name);

            // Titles
            if (!string.IsNullOrEmpty(xAxisTitle))
            {
                properties.Add("XAxisTitle", xAxisTitle);
            }
            // When a title is empty its key is left out, rather than set to an empty string as the
            // markup form does.
            if (!string.IsNullOrEmpty(yAxisTitle))
            {
                properties.Add("YAxisTitle", yAxisTitle);
            }

            // As with the titles, an empty AutoRefreshGroup leaves the key absent, while the
            // markup form always writes the attribute, even when it is empty.
            if (!string.IsNullOrEmpty(AutoRefreshGroup))
            {
                properties.Add("AutoRefreshGroup", AutoRefreshGroup);
            }

            // Extra properties            
            properties.Add("PageSize", this.PageSize);
            // ExportHeader is added even when empty, and is not escaped, unlike in the markup
            // form.
            properties.Add("ExportHeader", this.ExportHeader);
            properties.Add("HideMeasuresPropertiesBox", (HideMeasuresPropertiesBox ? "True" : "False"));
            properties.Add("ExportToPDF", (ExportToPDF ? "True" : "False"));
            properties.Add("UseCache", (UseCache ? "True" : "False"));
            properties.Add("RememberLayout", (RememberLayout ? "True" : "False"));
            properties.Add("DisableExpandCollapse", (DisableExpandCollapse ? "True" : "False"));
            properties.Add("DisableColumnSort", (DisableColumnSort ? "True" : "False"));
            properties.Add("ShowValues", (ShowValues ? "True" : "False"));
            properties.Add("AutoResize", (AutoResize ? "True" : "False"));
            properties.Add("Paging", (Paging ? "True" : "False"));
            properties.Add("ExportToXML", (ExportToXML ? "True" : "False"));
            properties.Add("ExportToHTML", (ExportToHTML ? "True" : "False"));
            properties.Add("ExportToXLS", (ExportToXLS ? "True" : "False"));
            properties.Add("ExportToXLSX", (ExportToXLSX ? "True" : "False"));
            properties.Add("ShrinkToFit", (ShrinkToFit ? "True" : "False"));
            properties.Add("AllowChangeAxesOrder", (AllowChangeAxesOrder ? "True" : "False"));
            properties.Add("ExportHeaderHeight", this.ExportHeaderSize);
            // Same resolution as in the markup builder: the reference text goes under Object and
            // the resolved Name under ObjectName.
            if (this.Object != null)
            {
                KBObject obj = this.Object.GetKBObject(webFormPart.Model);
                properties.Add("Object", Object.ToString());
                properties.Add("ObjectName", obj.Name);
            }

            // Axes
            properties.Add("Axes", string.Format("&{0}", GetVariableNameFromId("Axes")));
            // DragAndDropData
            properties.Add("DragAndDropData", string.Format("&{0}", GetVariableNameFromId("DragAndDropData")));
            // FilterChanged
            properties.Add("FilterChangedData", string.Format("&{0}", GetVariableNameFromId("FilterChangedData")));
            // ItemClick
            properties.Add("ItemClickData", string.Format("&{0}", GetVariableNameFromId("ItemClickData")));
            // ItemCollapse
            properties.Add("ItemCollapseData", string.Format("&{0}", GetVariableNameFromId("ItemCollapseData")));
            // ItemDoubleClick
            properties.Add("ItemDoubleClickData", string.Format("&{0}", GetVariableNameFromId("ItemDoubleClickData")));
            // ItemExpand
            properties.Add("ItemExpandData", string.Format("&{0}", GetVariableNameFromId("ItemExpandData")));
            // Paremeters
            properties.Add("Parameters", string.Format("&{0}", GetVariableNameFromId("Parameters")));
            
            // Uses the abstract vocabulary, so HTML5JavaScript becomes "htmlandjs" and
            // AdobeFlashPlayer becomes "flash".
            properties.Add("PreferredRendererForQueryViewerCharts", GetValueForQueryRenderEnumAbstract(PreferredRendererForQueryViewerCharts));
            properties.Add("PreferredRendererForQueryViewerPivotsAndTables", GetValueForQueryRenderEnumAbstract(PreferredRendererForQueryViewerPivotsAndTables));
            properties.Add("XAxisLabels", XAxisLabels.ToString());

            // Dictionary chart names are the member names without spaces, such as Column3D or
            // StackedBar. The exceptions are the two combined types, which keep the spaced
            // spelling with &amp;. An unlisted value adds no ChartType key.
            switch (ChartType)
            {
                case ChartTypeEnum.Column:
                    properties.Add("ChartType", "Column");
                    break;
                case ChartTypeEnum.Column3D:
                    properties.Add("ChartType", "Column3D");
                    break;
                case ChartTypeEnum.StackedColumn:
                    properties.Add("ChartType", "StackedColumn");
                    break;
                case ChartTypeEnum.StackedColumn3D:
                    properties.Add("ChartType", "StackedColumn3D");
                    break;
                case ChartTypeEnum.Bar:
                    properties.Add("ChartType", "Bar");
                    break;
                case ChartTypeEnum.StackedBar:
                    properties.Add("ChartType", "StackedBar");
                    break;
                case ChartTypeEnum.Area:
                    properties.Add("ChartType", "Area");
                    break;
                case ChartTypeEnum.StackedArea:
                    properties.Add("ChartType", "StackedArea");
                    break;
                case ChartTypeEnum.Line:
                    properties.Add("ChartType", "Line");
                    break;
                case ChartTypeEnum.Timeline:
                    properties.Add("ChartType", "Timeline");
                    break;
                case ChartTypeEnum.Pie:
                    properties.Add("ChartType", "Pie");
                    break;
                case ChartTypeEnum.Pie3D:
                    properties.Add("ChartType", "Pie3D");
                    break;
                case ChartTypeEnum.Doughnut:
                    properties.Add("ChartType", "Doughnut");
                    break;
                case ChartTypeEnum.Funnel:
                    properties.Add("ChartType", "Funnel");
                    break;
                case ChartTypeEnum.ColumnLine:
                    properties.Add("ChartType", "Column &amp; Line");
                    break;
                case ChartTypeEnum.Column3DLine:
                    properties.Add("ChartType", "Column 3D &amp; Line");
                    break;
            }

            // Unlike the markup's "All" or "Values only", the dictionary stores the enum member
            // name itself; for example, OnlyValuesSelector stays "OnlyValuesSelector".
            switch (AxesSelectors)
            {
                case AxesSelectorsEnum.BothSelectors:
                    properties.Add("ShowAxesSelectors", "BothSelectors");
                    break;
                case AxesSelectorsEnum.OnlyValuesSelector:
                    properties.Add("ShowAxesSelectors", "OnlyValuesSelector");
                    break;
                case AxesSelectorsEnum.OnlyFunctionTypeSelector:
                    properties.Add("ShowAxesSelectors", "OnlyFunctionTypeSelector");
                    break;
                case AxesSelectorsEnum.NoneSelector:
                    properties.Add("ShowAxesSelectors", "NoneSelector");
                    break;
            }

            // Same rule as in the markup builder: ColumnsArea gives Columns, RowsArea gives Rows,
            // and any other value adds no key.
            ShowDataLabelsEnum showDataLabels = ShowDataLabels;
            if (showDataLabels.Equals(ShowDataLabelsEnum.ColumnsArea))
            {
                properties.Add("ShowDataLabelsIn", "Columns");
            }
            else if (showDataLabels.Equals(ShowDataLabelsEnum.RowsArea))
            {
                properties.Add("ShowDataLabelsIn", "Rows");
            }

            // Stored by enum member name, the same text the markup builder writes for Type.
            properties.Add("Type", Type.ToString());

            return properties;
        }

        // Any member other than AdobeFlashPlayer, including values outside the two listed cases,
        // falls back to "htmlandjs".
        private string GetValueForQueryRenderEnumAbstract(QueryRenderEnum render)
        {
            switch (render)
            {
                case QueryRenderEnum.HTML5JavaScript:
                    return "htmlandjs";
                case QueryRenderEnum.AdobeFlashPlayer:
                    return "flash";
                default:
                    return "htmlandjs";
            }
        }

        // The markup counterpart of the method above: AdobeFlashPlayer gives "AdobeFlashPlayer",
        // and everything else gives "JavaScript".
        private string GetValueForQueryRenderEnumHTML(QueryRenderEnum render)
        {
            switch (render)
            {
                case QueryRenderEnum.HTML5JavaScript:
                    return "JavaScript";
                case QueryRenderEnum.AdobeFlashPlayer:
                    return "AdobeFlashPlayer";
                default:
                    return "JavaScript";
            }
        }

        // This is an iterator, so none of the body runs until the caller enumerates it, and each
        // variable is created only when it is reached. The body relies on varParts.KBObject being
        // a WebPanel, because it reads Variables and Model from it. It yields ten variables, one
        // per VariableDef id on the class, each typed by a named data type.
        IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varParts)
        {
            WebPanel panel = varParts.KBObject as Jalnora.Genexus.Common.Objects.WebPanel;

            // A new Variable is created before every ParseInto call, so each FormVariable yielded
            // keeps its own type. Reusing one instance would let later parses change variables
            // already handed out.
            Variable variable = new Variable(panel.Variables);
            Jalnora.Genexus.Common.Types.DataType.ParseInto(panel.Model, "QueryViewerDragAndDropData", variable);
            yield return new FormVariable(variable, "DragAndDropData");

            variable = new Variable(panel.Variables);
            Jalnora.Genexus.Common.Types.DataType.ParseInto(panel.Model, "QueryViewerItemExpandData", variable);
            yield return new FormVariable(variable, "ItemExpandData");

            variable = new Variable(panel.Variables);
            Jalnora.Genexus.Common.Types.DataType.ParseInto(panel.Model, "QueryViewerItemCollapseData", variable);
            yield return new FormVariable(variable, "ItemCollapseData");

            variable = new Variable(panel.Variables);
            Jalnora.Genexus.Common.Types.DataType.ParseInto(panel.Model, "QueryViewerFilterChangedData", variable);
            yield return new FormVariable(variable, "FilterChangedData");

            variable = new Variable(panel.Variables);
            Jalnora.Genexus.Common.Types.DataType.ParseInto(panel.Model, "QueryViewerItemClickData", variable);
            yield return new FormVariable(variable, "ItemClickData");

            variable = new Variable(panel.Variables);
            Jalnora.Genexus.Common.Types.DataType.ParseInto(panel.Model, "QueryViewerItemDoubleClickData", variable);
            yield return new FormVariable(variable, "ItemDoubleClickData");

            variable = new Variable(panel.Variables);
            Jalnora.Genexus.Common.Types.DataType.ParseInto(panel.Model, "QueryViewerAxes", variable);
            yield return new FormVariable(variable, "Axes");

            variable = new Variable(panel.Variables);
            // The dotted type names here and for Parameter are passed to ParseInto exactly as
            // written. Their ids, Axis and Parameter, are declared as variables but never bound as
            // control attributes.
            Jalnora.Genexus.Common.Types.DataType.ParseInto(panel.Model, "QueryViewerAxes.Axis", variable);
            yield return new FormVariable(variable, "Axis");

            variable = new Variable(panel.Variables);
            Jalnora.Genexus.Common.Types.DataType.ParseInto(panel.Model, "QueryViewerParameters", variable);
            yield return new FormVariable(variable, "Parameters");

            variable = new Variable(panel.Variables);
            Jalnora.Genexus.Common.Types.DataType.ParseInto(panel.Model, "QueryViewerParameters.Parameter", variable);
            yield return new FormVariable(variable, "Parameter");
        }

        // Reads Type from the property bag being edited rather than from this node, so the check
        // follows the bag's current value. For example, with Type set to Table or PivotTable,
        // ChartType is hidden. Any other Type, and any other property name, returns true.
        public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            if (propertyName == "ChartType")
            {
                return !(propertyBag.GetPropertyValue<TypeEnum>("Type") == TypeEnum.PivotTable ||
                        propertyBag.GetPropertyValue<TypeEnum>("Type") == TypeEnum.Table);
            }

            return true;
        }

        #endregion

        #region Help related methods
        // Returns a fixed help page id, the same for every instance and independent of all
        // properties.
        public override int GetHelpPageId()
        {
            return 20183;
        }
        #endregion

    }
}
