/*
 * Defines a query viewer control for a web panel designer and turns its settings into page markup.
 * Each setting is stored in the node's property bag under its own name. GetWebForm wraps the
 * string built by GetUserControlProperties in a self-closing gxQueryViewer element.
 * GetAbstractWebForm builds nearly the same settings as a dictionary for
 * WebLayoutHelper.UserControl, using enum-style names and a bare "&" for variable bindings. The
 * class attributes declare one control id and eleven variable ids. GetVariables creates a typed
 * variable for each of those variable ids, and both generators refer to the control and to nine of
 * the variables by the same ids.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Framework.Selection;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Structures;
using Jalnora.Common.Properties;
using Jalnora.Core.UI;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Types;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Jalnora.Genexus.Common.Resolvers;
using System.Drawing;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each id in these attribute strings must match, character for character, the id passed to
    // GetVariableNameFromId, GetControlNameFromId or the FormVariable constructor below. The name
    // template holds an {InternalName} placeholder, so two viewers on one panel get different
    // names. The Axis and Parameter ids are declared and created in GetVariables, but neither
    // generator writes them as attributes.
    [VariableDef("ItemClickData", VariableVisibilityType.Internal, "{InternalName}_ItemClickData", false)]
    [VariableDef("FilterChangedData", VariableVisibilityType.Internal, "{InternalName}_FilterChangedData", false)]
    [VariableDef("AggregationChangedData", VariableVisibilityType.Internal, "{InternalName}_AggregationChangedData", false)]
    [VariableDef("DragAndDropData", VariableVisibilityType.Internal, "{InternalName}_DragAndDropData", false)]
    [NodeDefinition("QueryViewer", false, "LanviRa.Resources.Icons, QueryViewer", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
    [VariableDef("ItemCollapseData", VariableVisibilityType.Internal, "{InternalName}_ItemCollapseData", false)]
    [VariableDef("ItemExpandData", VariableVisibilityType.Internal, "{InternalName}_ItemExpandData", false)]
    [VariableDef("Axis", VariableVisibilityType.Internal, "{InternalName}_Axis", false)]
    [VariableDef("Parameter", VariableVisibilityType.Internal, "{InternalName}_Parameter", false)]
    [ControlDef("QueryViewer", ControlType.Plugin, ControlVisibilityType.Internal, "QueryViewer_{InternalName}", false)]
    [VariableDef("ItemDoubleClickData", VariableVisibilityType.Internal, "{InternalName}_ItemDoubleClickData", false)]
    [VariableDef("Axes", VariableVisibilityType.Internal, "{InternalName}_Axes", false)]
    [VariableDef("Parameters", VariableVisibilityType.Internal, "{InternalName}_Parameters", false)]

    public partial class QueryViewerNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, INodeIsVisibleProperty
    {
        #region Node Properties
        // The caption shown for the node is the control's InternalName whenever one has been
        // entered. A null or empty name falls back to the base caption.
        public override string InternalCaption
        {
            get
            {
                if (!string.IsNullOrEmpty(InternalName))
                    return InternalName;
                return base.InternalCaption;
            }
        }

        // This property and every one after it keep their value in the node's property bag under a
        // key equal to the property name. Renaming a property without renaming its key string
        // would break reads of values that are already saved.
        [NodePropertyDefinition]
        [DefaultValue("")]
        [Category("General")]
        public string AutoRefreshGroup
        {
            get { return (GetPropertyValue<string>("AutoRefreshGroup")); }
            set { SetPropertyValue("AutoRefreshGroup", value); }
        }

        // The reference is limited to query objects by the settings attribute. A null value means
        // no query is bound, and both generators then leave out Object and ObjectName.
        [NodePropertyDefinition]
        [DefaultValue("")]
        [KBObjectReferenceSettings(typeof(Jalnora.GXplorer.Common.Objects.QueryObject))]
        [Category("Data Bindings")]
        public Jalnora.Architecture.Common.Objects.KBObjectReference Object
        {
            get { return (GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("Object")); }
            set { SetPropertyValue("Object", value); }
        }

        // Like the other boolean settings, this is written to the output as the literal text
        // "True" or "False".
        [NodePropertyDefinition]
        [DefaultValue("false")]
        [Category("Data Bindings")]
        public bool UseCache
        {
            get { return (GetPropertyValue<bool>("UseCache")); }
            set { SetPropertyValue("UseCache", value); }
        }

        [NodePropertyDefinition]
        [DefaultValue("false")]
        [Category("Appearance")]
        public bool ShrinkToFit
        {
            get { return (GetPropertyValue<bool>("ShrinkToFit")); }
            set { SetPropertyValue("ShrinkToFit", value); }
        }

        [NodePropertyDefinition]
        [DefaultValue("false")]
        [Category("Appearance")]
        public bool AutoResize
        {
            get { return (GetPropertyValue<bool>("AutoResize")); }
            set { SetPropertyValue("AutoResize", value); }
        }

        // The width is kept as text and checked by MeasureValidResolver. Both generators copy it
        // unchanged, so the default of 580 is written as Width="580".
        [NodePropertyDefinition(ValidResolverType = typeof(Jalnora.Genexus.Common.Resolvers.MeasureValidResolver))]
        [DefaultValue("580")]
        [Category("Appearance")]
        public string Width
        {
            get { return (GetPropertyValue<string>("Width")); }
            set { SetPropertyValue("Width", value); }
        }

        // Height is written before Width in both outputs. Like Width, it is copied as it stands.
        [NodePropertyDefinition(ValidResolverType = typeof(Jalnora.Genexus.Common.Resolvers.MeasureValidResolver))]
        [DefaultValue("470")]
        [Category("Appearance")]
        public string Height
        {
            get { return (GetPropertyValue<string>("Height")); }
            set { SetPropertyValue("Height", value); }
        }

        [NodePropertyDefinition]
        [DefaultValue("false")]
        [Category("Appearance")]
        public bool HideMeasuresPropertiesBox
        {
            get { return (GetPropertyValue<bool>("HideMeasuresPropertiesBox")); }
            set { SetPropertyValue("HideMeasuresPropertiesBox", value); }
        }

        // No DefaultValue is declared here. Each of the four selector values maps to its own text
        // in each generator, and a value matching none of the cases writes no ShowAxesSelectors at
        // all.
        [NodePropertyDefinition]
        [Category("Appearance")]
        public AxesSelectorsEnum AxesSelectors
        {
            get { return (GetPropertyValue<AxesSelectorsEnum>("AxesSelectors")); }
            set { SetPropertyValue("AxesSelectors", value); }
        }

        [NodePropertyDefinition]
        [DefaultValue("false")]
        [Category("Appearance")]
        public bool DisableExpandCollapse
        {
            get { return (GetPropertyValue<bool>("DisableExpandCollapse")); }
            set { SetPropertyValue("DisableExpandCollapse", value); }
        }

        [NodePropertyDefinition]
        [DefaultValue("false")]
        [Category("Appearance")]
        public bool AllowChangeAxesOrder
        {
            get { return (GetPropertyValue<bool>("AllowChangeAxesOrder")); }
            set { SetPropertyValue("AllowChangeAxesOrder", value); }
        }

        [NodePropertyDefinition]
        [DefaultValue("false")]
        [Category("Appearance")]
        public bool DisableColumnSort
        {
            get { return (GetPropertyValue<bool>("DisableColumnSort")); }
            set { SetPropertyValue("DisableColumnSort", value); }
        }

        // The font family, size and color are written in both generators whether or not they
        // differ from their defaults.
        [NodePropertyDefinition]
        [DefaultValue("Verdana")]
        [Category("Appearance/Font")]
        public string FontFamily
        {
            get { return (GetPropertyValue<string>("FontFamily")); }
            set { SetPropertyValue("FontFamily", value); }
        }

        // FontSize is stored as text and validated as a measure, so with the default it goes out
        // as FontSize="11".
        [NodePropertyDefinition(ValidResolverType = typeof(Jalnora.Genexus.Common.Resolvers.MeasureValidResolver))]
        [DefaultValue("11")]
        [Category("Appearance/Font")]
        public string FontSize
        {
            get { return (GetPropertyValue<string>("FontSize")); }
            set { SetPropertyValue("FontSize", value); }
        }

        // Both generators write this through Color.Name. A known color such as the default Black
        // gives its name, while a color built from ARGB values gives its hex digits.
        [NodePropertyDefinition]
        [DefaultValue("Black")]
        [Category("Appearance/Font")]
        public System.Drawing.Color FontColor
        {
            get { return (GetPropertyValue<System.Drawing.Color>("FontColor")); }
            set { SetPropertyValue("FontColor", value); }
        }

        // ExportHeader is always written, even when it is empty. The abstract form adds it without
        // the empty-string check used for the axis titles.
        [NodePropertyDefinition]
        [DefaultValue("")]
        [Category("Export")]
        public string ExportHeader
        {
            get { return (GetPropertyValue<string>("ExportHeader")); }
            set { SetPropertyValue("ExportHeader", value); }
        }

        // This value is written under the attribute name ExportHeaderHeight, not ExportHeaderSize.
        [NodePropertyDefinition(ValidResolverType = typeof(Jalnora.Genexus.Common.Resolvers.MeasureValidResolver))]
        [DefaultValue("0")]
        [Category("Export")]
        public string ExportHeaderSize
        {
            get { return (GetPropertyValue<string>("ExportHeaderSize")); }
            set { SetPropertyValue("ExportHeaderSize", value); }
        }

        // Each of these five export flags defaults to true and becomes its own attribute in both
        // outputs.
        [NodePropertyDefinition]
        [DefaultValue(true)]
        [Category("Export")]
        public bool ExportToXML
        {
            get { return (GetPropertyValue<bool>("ExportToXML")); }
            set { SetPropertyValue("ExportToXML", value); }
        }

        [NodePropertyDefinition]
        [DefaultValue(true)]
        [Category("Export")]
        public bool ExportToHTML
        {
            get { return (GetPropertyValue<bool>("ExportToHTML")); }
            set { SetPropertyValue("ExportToHTML", value); }
        }

        [NodePropertyDefinition]
        [DefaultValue(true)]
        [Category("Export")]
        public bool ExportToXLS
        {
            get { return (GetPropertyValue<bool>("ExportToXLS")); }
            set { SetPropertyValue("ExportToXLS", value); }
        }

        [NodePropertyDefinition]
        [DefaultValue(true)]
        [Category("Export")]
        public bool ExportToXLSX
        {
            get { return (GetPropertyValue<bool>("ExportToXLSX")); }
            set { SetPropertyValue("ExportToXLSX", value); }
        }

        [NodePropertyDefinition]
        [DefaultValue(true)]
        [Category("Export")]
        public bool ExportToPDF
        {
            get { return (GetPropertyValue<bool>("ExportToPDF")); }
            set { SetPropertyValue("ExportToPDF", value); }
        }

        // Type is written using its enum member name in both outputs. IsVisibleProperty also reads
        // it to decide whether ChartType is offered in the designer.
        [NodePropertyDefinition]
        [Category("Output")]
        public TypeEnum Type
        {
            get { return (GetPropertyValue<TypeEnum>("Type")); }
            set { SetPropertyValue("Type", value); }
        }

        // ChartType is hidden when Type is PivotTable or Table, but the stored value is still
        // written by both generators in that case.
        [NodePropertyDefinition]
        [Category("Output")]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Type")]
        public ChartTypeEnum ChartType
        {
            get { return (GetPropertyValue<ChartTypeEnum>("ChartType")); }
            set { SetPropertyValue("ChartType", value); }
        }

        // The lower-case property name is kept as the bag key, but the output attributes are named
        // XAxisTitle and YAxisTitle. The abstract form omits a title that is null or empty.
        [NodePropertyDefinition]
        [Category("Output")]
        public string xAxisTitle
        {
            get { return (GetPropertyValue<string>("xAxisTitle")); }
            set { SetPropertyValue("xAxisTitle", value); }
        }

        [NodePropertyDefinition]
        [Category("Output")]
        public string yAxisTitle
        {
            get { return (GetPropertyValue<string>("yAxisTitle")); }
            set { SetPropertyValue("yAxisTitle", value); }
        }

        // Both renderer settings pass through a mapping: AdobeFlashPlayer keeps a Flash value, and
        // every other member falls to the HTML/JavaScript value.
        [NodePropertyDefinition]
        [Category("Output")]
        public QueryRenderEnum PreferredRendererForQueryViewerCharts
        {
            get { return (GetPropertyValue<QueryRenderEnum>("PreferredRendererForQueryViewerCharts")); }
            set { SetPropertyValue("PreferredRendererForQueryViewerCharts", value); }
        }

        [NodePropertyDefinition]
        [Category("Output")]
        public QueryRenderEnum PreferredRendererForQueryViewerPivotsAndTables
        {
            get { return (GetPropertyValue<QueryRenderEnum>("PreferredRendererForQueryViewerPivotsAndTables")); }
            set { SetPropertyValue("PreferredRendererForQueryViewerPivotsAndTables", value); }
        }

        // Paging and PageSize are written independently, so PageSize goes out even when Paging is
        // false.
        [NodePropertyDefinition]
        [DefaultValue(true)]
        [Category("Output")]
        public bool Paging
        {
            get { return (GetPropertyValue<bool>("Paging")); }
            set { SetPropertyValue("Paging", value); }
        }
        [NodePropertyDefinition(ValidResolverType = typeof(Jalnora.Genexus.Common.Resolvers.MeasureValidResolver))]
        [DefaultValue("10")]
        [Category("Output")]
        public string PageSize
        {
            get { return (GetPropertyValue<string>("PageSize")); }
            set { SetPropertyValue("PageSize", value); }
        }

        // XAxisLabels is written with its enum member name in both outputs.
        [NodePropertyDefinition]
        [Category("Output")]
        public XAxisLabelsEnum XAxisLabels
        {
            get { return (GetPropertyValue<XAxisLabelsEnum>("XAxisLabels")); }
            set { SetPropertyValue("XAxisLabels", value); }
        }

        [NodePropertyDefinition]
        [DefaultValue(true)]
        [Category("Output")]
        public bool ShowValues
        {
            get { return (GetPropertyValue<bool>("ShowValues")); }
            set { SetPropertyValue("ShowValues", value); }
        }

        // Only the ColumnsArea and RowsArea values write anything. Every other value leaves
        // ShowDataLabelsIn out of both outputs.
        [NodePropertyDefinition]
        [Category("Output")]
        public ShowDataLabelsEnum ShowDataLabels
        {
            get { return (GetPropertyValue<ShowDataLabelsEnum>("ShowDataLabels")); }
            set { SetPropertyValue("ShowDataLabels", value); }
        }

        // RememberLayout defaults to true and is written as the text "True" or "False", like the
        // other flags.
        [NodePropertyDefinition]
        [DefaultValue(true)]
        [Category("State management")]
        public bool RememberLayout
        {
            get { return (GetPropertyValue<bool>("RememberLayout")); }
            set { SetPropertyValue("RememberLayout", value); }
        }
        #endregion

        #region Override Methods

        // Produces the full element text. For example, a node whose attribute string starts with
        // ControlName="X" Height="470" becomes <gxQueryViewer ControlName="X" Height="470" ... />.
        public string GetWebForm(WebFormPart webFormPart)
        {
            return string.Format("<gxQueryViewer {0} />", GetUserControlProperties(webFormPart));
        }
        // Appends one name="value" pair after another. Each pair ends with a space, so the result
        // always ends in a space before the closing "/>". The order of attributes is fixed by the
        // order of these calls.
        private string GetUserControlProperties(WebFormPart webFormPart)
        {
            StringBuilder props = new StringBuilder();
            props.AppendFormat("ControlName=\"{0}\" ", GetControlNameFromId("QueryViewer"));
            props.AppendFormat("Height=\"{0}\" ", Height);
            props.AppendFormat("Width=\"{0}\" ", Width);
            props.AppendFormat("FontFamily=\"{0}\" ", FontFamily);
            props.AppendFormat("FontSize=\"{0}\" ", FontSize);
            props.AppendFormat("FontColor=\"{0}\" ", FontColor.Name);
            props.AppendFormat("XAxisTitle=\"{0}\" ", xAxisTitle);
            props.AppendFormat("YAxisTitle=\"{0}\" ", yAxisTitle);
            props.AppendFormat("AutoRefreshGroup=\"{0}\" ", AutoRefreshGroup);

            props.AppendFormat("PageSize=\"{0}\" ", PageSize);
            props.AppendFormat("ExportHeader=\"{0}\" ", ExportHeader);
            props.AppendFormat("HideMeasuresPropertiesBox=\"{0}\" ", HideMeasuresPropertiesBox ? "True" : "False");
            props.AppendFormat("ExportToPDF=\"{0}\" ", ExportToPDF ? "True" : "False");
            props.AppendFormat("UseCache=\"{0}\" ", UseCache ? "True" : "False");
            props.AppendFormat("RememberLayout=\"{0}\" ", RememberLayout ? "True" : "False");
            props.AppendFormat("DisableExpandCollapse=\"{0}\" ", DisableExpandCollapse ? "True" : "False");
            props.AppendFormat("DisableColumnSort=\"{0}\" ", DisableColumnSort ? "True" : "False");
            props.AppendFormat("ShowValues=\"{0}\" ", ShowValues ? "True" : "False");
            props.AppendFormat("AutoResize=\"{0}\" ", AutoResize ? "True" : "False");
            props.AppendFormat("Paging=\"{0}\" ", Paging ? "True" : "False");
            props.AppendFormat("ExportToXML=\"{0}\" ", ExportToXML ? "True" : "False");
            props.AppendFormat("ExportToHTML=\"{0}\" ", ExportToHTML ? "True" : "False");
            props.AppendFormat("ExportToXLS=\"{0}\" ", ExportToXLS ? "True" : "False");
            props.AppendFormat("ExportToXLSX=\"{0}\" ", ExportToXLSX ? "True" : "False");
            props.AppendFormat("ShrinkToFit=\"{0}\" ", ShrinkToFit ? "True" : "False");
            // Object is optional. When it is unset, neither Object nor ObjectName is written. When
            // it is set but does not resolve in this model, only Object is written.
            if (Object != null)
            {
                // The reference is resolved against the model of the part being generated. If the
                // query is not found, the lookup yields null, and only ObjectName is skipped.
                KBObject query = Object.GetKBObject(webFormPart.Model);
                props.AppendFormat("Object=\"{0}\" ", Object.ToString());
                if (query != null)
                    props.AppendFormat("ObjectName=\"{0}\" ", query.Name);
            }

            // Each event-data property is bound to a page variable, not a literal. The value is
            // "&" plus the variable name, and the ampersand is written as "&amp;" because the
            // value sits inside markup attributes. The abstract form uses a bare "&" instead.
            props.AppendFormat("Axes=\"&amp;{0}\" ", GetVariableNameFromId("Axes"));
            props.AppendFormat("AggregationChangedData=\"&amp;{0}\" ", GetVariableNameFromId("AggregationChangedData"));
            props.AppendFormat("DragAndDropData=\"&amp;{0}\" ", GetVariableNameFromId("DragAndDropData"));
            props.AppendFormat("FilterChangedData=\"&amp;{0}\" ", GetVariableNameFromId("FilterChangedData"));
            props.AppendFormat("ItemClickData=\"&amp;{0}\" ", GetVariableNameFromId("ItemClickData"));
            props.AppendFormat("ItemCollapseData=\"&amp;{0}\" ", GetVariableNameFromId("ItemCollapseData"));
            props.AppendFormat("ItemDoubleClickData=\"&amp;{0}\" ", GetVariableNameFromId("ItemDoubleClickData"));
            props.AppendFormat("ItemExpandData=\"&amp;{0}\" ", GetVariableNameFromId("ItemExpandData"));
            props.AppendFormat("Parameters=\"&amp;{0}\" ", GetVariableNameFromId("Parameters"));
            // AllowChangeAxesOrder and ExportHeaderHeight come after the variable bindings here,
            // but before the Object entries in the abstract form. The order differs, but the
            // values are the same.
            props.AppendFormat("AllowChangeAxesOrder=\"{0}\" ", AllowChangeAxesOrder ? "True" : "False");
            props.AppendFormat("ExportHeaderHeight=\"{0}\" ", ExportHeaderSize);
            props.AppendFormat("XAxisLabels=\"{0}\" ", XAxisLabels.ToString());

            // The enum is mapped to display text with spaces. The two combined types contain
            // "&amp;" because the text sits inside an attribute. For example, ColumnLine gives
            // ChartType="Column &amp; Line". A value outside these sixteen cases writes no
            // ChartType attribute.
            switch (ChartType)
            {
                case ChartTypeEnum.Column:
                    props.Append("ChartType=\"Column\" ");
                    break;
                case ChartTypeEnum.Column3D:
                    props.Append("ChartType=\"Column 3D\" ");
                    break;
                case ChartTypeEnum.StackedColumn:
                    props.Append("ChartType=\"Stacked column\" ");
                    break;
                case ChartTypeEnum.StackedColumn3D:
                    props.Append("ChartType=\"Stacked column 3D\" ");
                    break;
                case ChartTypeEnum.Bar:
                    props.Append("ChartType=\"Bar\" ");
                    break;
                case ChartTypeEnum.StackedBar:
                    props.Append("ChartType=\"Stacked bar\" ");
                    break;
                case ChartTypeEnum.Area:
                    props.Append("ChartType=\"Area\" ");
                    break;
                case ChartTypeEnum.StackedArea:
                    props.Append("ChartType=\"Stacked area\" ");
                    break;
                case ChartTypeEnum.Line:
                    props.Append("ChartType=\"Line\" ");
                    break;
                case ChartTypeEnum.Timeline:
                    props.Append("ChartType=\"Timeline\" ");
                    break;
                case ChartTypeEnum.Pie:
                    props.Append("ChartType=\"Pie\" ");
                    break;
                case ChartTypeEnum.Pie3D:
                    props.Append("ChartType=\"Pie3D\" ");
                    break;
                case ChartTypeEnum.Doughnut:
                    props.Append("ChartType=\"Doughnut\" ");
                    break;
                case ChartTypeEnum.Funnel:
                    props.Append("ChartType=\"Funnel\" ");
                    break;
                case ChartTypeEnum.ColumnLine:
                    props.Append("ChartType=\"Column &amp; Line\" ");
                    break;
                case ChartTypeEnum.Column3DLine:
                    props.Append("ChartType=\"Column 3D &amp; Line\" ");
                    break;
            }
            // The selector values use wording different from the enum names. For example,
            // BothSelectors gives "All" and OnlyFunctionTypeSelector gives "Indicators only",
            // whereas the abstract form writes the member names themselves.
            switch (AxesSelectors)
            {
                case AxesSelectorsEnum.NoneSelector:
                    props.Append("ShowAxesSelectors=\"None\" ");
                    break;
                case AxesSelectorsEnum.OnlyValuesSelector:
                    props.Append("ShowAxesSelectors=\"Values only\" ");
                    break;
                case AxesSelectorsEnum.BothSelectors:
                    props.Append("ShowAxesSelectors=\"All\" ");
                    break;
                case AxesSelectorsEnum.OnlyFunctionTypeSelector:
                    props.Append("ShowAxesSelectors=\"Indicators only\" ");
                    break;
            }


            // The value is read once into a local variable, and then only two of its cases produce
            // output. The abstract form does the same with a switch.
            ShowDataLabelsEnum showDataLabels = ShowDataLabels;
            if (showDataLabels == ShowDataLabelsEnum.ColumnsArea)
                props.Append("ShowDataLabelsIn=\"Columns\" ");
            else if (showDataLabels == ShowDataLabelsEnum.RowsArea)
                props.Append("ShowDataLabelsIn=\"Rows\" ");

            props.AppendFormat("Type=\"{0}\" ", Type.ToString());
            // The HTML form uses "AdobeFlashPlayer" or "JavaScript", while the abstract form uses
            // "flash" or "htmlandjs" for the same setting.
            props.AppendFormat("PreferredRendererForQueryViewerCharts=\"{0}\" ", GetValueForQueryRenderEnumHTML(PreferredRendererForQueryViewerCharts));
            props.AppendFormat("PreferredRendererForQueryViewerPivotsAndTables=\"{0}\" ", GetValueForQueryRenderEnumHTML(PreferredRendererForQueryViewerPivotsAndTables));

            return props.ToString();
        }

        // The control name comes from the same "QueryViewer" id used by the HTML form. The layout
        // helper receives the designer part's model, while the query lookup inside
        // GetQueryPropertiesAbstract uses the model of the web form part.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            Dictionary<string, object> props = GetQueryPropertiesAbstract(webFormPart);

            return WebLayoutHelper.UserControl(FormDesignerPart.Model, GetControlNameFromId("QueryViewer"), "QueryViewer", props);
        }
        // Builds the settings as key/value pairs in place of attribute text. Dictionary.Add throws
        // if a key is added twice, and each key appears at most once on any path through this
        // method. Unlike the HTML form, XAxisTitle, YAxisTitle and AutoRefreshGroup are left out
        // when null or empty.
        private Dictionary<string, object> GetQueryPropertiesAbstract(WebFormPart webFormPart)
        {
            Dictionary<string, object> dic = new Dictionary<string, object>();

            dic.Add("Height", Height);
            dic.Add("Width", Width);
           
            dic.Add("FontFamily", FontFamily);
            dic.Add("FontSize", FontSize);
            dic.Add("FontColor", FontColor.Name);
            if (!string.IsNullOrEmpty(xAxisTitle))
                dic.Add("XAxisTitle", xAxisTitle);
            if (!string.IsNullOrEmpty(yAxisTitle))
                dic.Add("YAxisTitle", yAxisTitle);
            if (!string.IsNullOrEmpty(AutoRefreshGroup))
                dic.Add("AutoRefreshGroup", AutoRefreshGroup);

            dic.Add("PageSize", PageSize);
            dic.Add("ExportHeader", ExportHeader);
            dic.Add("HideMeasuresPropertiesBox", HideMeasuresPropertiesBox ? "True" : "False");
            dic.Add("ExportToPDF", ExportToPDF ? "True" : "False");
            dic.Add("UseCache", UseCache ? "True" : "False");
            dic.Add("RememberLayout", RememberLayout ? "True" : "False");
            dic.Add("DisableExpandCollapse", DisableExpandCollapse ? "True" : "False");
            dic.Add("DisableColumnSort", DisableColumnSort ? "True" : "False");
            dic.Add("ShowValues", ShowValues ? "True" : "False");
            dic.Add("AutoResize", AutoResize ? "True" : "False");
            dic.Add("Paging", Paging ? "True" : "False");
            dic.Add("ExportToXML", ExportToXML ? "True" : "False");
            dic.Add("ExportToHTML", ExportToHTML ? "True" : "False");
            dic.Add("ExportToXLS", ExportToXLS ? "True" : "False");
            dic.Add("ExportToXLSX", ExportToXLSX ? "True" : "False");
            dic.Add("ShrinkToFit", ShrinkToFit ? "True" : "False");
            dic.Add("AllowChangeAxesOrder", AllowChangeAxesOrder ? "True" : "False");
            dic.Add("ExportHeaderHeight", ExportHeaderSize);
            if (Object != null)
            {
                // As in the HTML form, an unresolved query still adds Object but not ObjectName.
                KBObject query = Object.GetKBObject(webFormPart.Model);
                dic.Add("Object", Object.ToString());
                if (query != null)
                    dic.Add("ObjectName", query.Name);
            }

            // The bindings are "&" plus the variable name, with no entity encoding. For example, a
            // variable named V gives "&V" here but "&amp;V" in the HTML form.
            dic.Add("Axes", string.Format("&{0}", GetVariableNameFromId("Axes")));
            dic.Add("AggregationChangedData", string.Format("&{0}", GetVariableNameFromId("AggregationChangedData")));
            dic.Add("DragAndDropData", string.Format("&{0}", GetVariableNameFromId("DragAndDropData")));
            dic.Add("FilterChangedData", string.Format("&{0}", GetVariableNameFromId("FilterChangedData")));

            dic.Add("ItemClickData", string.Format("&{0}", GetVariableNameFromId("ItemClickData")));
            dic.Add("ItemCollapseData", string.Format("&{0}", GetVariableNameFromId("ItemCollapseData")));
            dic.Add("ItemDoubleClickData", string.Format("&{0}", GetVariableNameFromId("ItemDoubleClickData")));
            dic.Add("ItemExpandData", string.Format("&{0}", GetVariableNameFromId("ItemExpandData")));
            dic.Add("Parameters", string.Format("&{0}", GetVariableNameFromId("Parameters")));
            dic.Add("PreferredRendererForQueryViewerCharts", GetValueForQueryRenderEnumAbstract(PreferredRendererForQueryViewerCharts));
            dic.Add("PreferredRendererForQueryViewerPivotsAndTables", GetValueForQueryRenderEnumAbstract(PreferredRendererForQueryViewerPivotsAndTables));
            dic.Add("XAxisLabels", XAxisLabels.ToString());

            // Enum-style names are used here. The two combined chart types still carry "&amp;" as
            // written in their values.
            switch (ChartType)
            {
                case ChartTypeEnum.Column:
                    dic.Add("ChartType", "Column");
                    break;
                case ChartTypeEnum.Column3D:
                    dic.Add("ChartType", "Column3D");
                    break;
                case ChartTypeEnum.StackedColumn:
                    dic.Add("ChartType", "StackedColumn");
                    break;
                case ChartTypeEnum.StackedColumn3D:
                    dic.Add("ChartType", "StackedColumn3D");
                    break;
                case ChartTypeEnum.Bar:
                    dic.Add("ChartType", "Bar");
                    break;
                case ChartTypeEnum.StackedBar:
                    dic.Add("ChartType", "StackedBar");
                    break;
                case ChartTypeEnum.Area:
                    dic.Add("ChartType", "Area");
                    break;
                case ChartTypeEnum.StackedArea:
                    dic.Add("ChartType", "StackedArea");
                    break;
                case ChartTypeEnum.Line:
                    dic.Add("ChartType", "Line");
                    break;
                case ChartTypeEnum.Timeline:
                    dic.Add("ChartType", "Timeline");
                    break;
                case ChartTypeEnum.Pie:
                    dic.Add("ChartType", "Pie");
                    break;
                case ChartTypeEnum.Pie3D:
                    dic.Add("ChartType", "Pie3D");
                    break;
                case ChartTypeEnum.Doughnut:
                    dic.Add("ChartType", "Doughnut");
                    break;
                case ChartTypeEnum.Funnel:
                    dic.Add("ChartType", "Funnel");
                    break;
                case ChartTypeEnum.ColumnLine:
                    dic.Add("ChartType", "Column &amp; Line");
                    break;
                case ChartTypeEnum.Column3DLine:
                    dic.Add("ChartType", "Column 3D &amp; Line");
                    break;
            }
            // Each selector value is written with its own enum member name, so a renamed enum
            // member would change this output only if the string literal here is changed too.
            switch (AxesSelectors)
            {
                case AxesSelectorsEnum.BothSelectors:
                    dic.Add("ShowAxesSelectors", "BothSelectors");
                    break;
                case AxesSelectorsEnum.OnlyValuesSelector:
                    dic.Add("ShowAxesSelectors", "OnlyValuesSelector");
                    break;
                case AxesSelectorsEnum.OnlyFunctionTypeSelector:
                    dic.Add("ShowAxesSelectors", "OnlyFunctionTypeSelector");
                    break;
                case AxesSelectorsEnum.NoneSelector:
                    dic.Add("ShowAxesSelectors", "NoneSelector");
                    break;
            }

            // Any ShowDataLabels value other than the two handled here adds no ShowDataLabelsIn
            // key.
            switch (ShowDataLabels)
            {
                case ShowDataLabelsEnum.ColumnsArea:
                    dic.Add("ShowDataLabelsIn", "Columns");
                    break;
                case ShowDataLabelsEnum.RowsArea:
                    dic.Add("ShowDataLabelsIn", "Rows");
                    break;
            }
            dic.Add("Type", Type.ToString());
            return dic;
        }

        // Maps the renderer for the abstract form. AdobeFlashPlayer becomes "flash", and every
        // other value, including ones added to the enum later, becomes "htmlandjs".
        private string GetValueForQueryRenderEnumAbstract(QueryRenderEnum render)
        {
            switch (render)
            {
                case QueryRenderEnum.AdobeFlashPlayer:
                    return "flash";
                default:
                    return "htmlandjs";
            }
        }
        // Maps the renderer for the HTML form. AdobeFlashPlayer becomes "AdobeFlashPlayer", and
        // every other value becomes "JavaScript".
        private string GetValueForQueryRenderEnumHTML(QueryRenderEnum render)
        {
            switch (render)
            {
                case QueryRenderEnum.AdobeFlashPlayer:
                    return "AdobeFlashPlayer";
                default:
                    return "JavaScript";
            }
        }

        // This is an iterator, so nothing runs until the caller enumerates it, and each variable
        // is built only when it is reached. It expects the part's object to be a WebPanel. The
        // "as" cast gives null otherwise, and the first step of enumeration would then throw on
        // webPanel.Variables.
        IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varParts)
        {
            WebPanel webPanel = varParts.KBObject as WebPanel;

            // Each variable is created against the panel's variable collection and then given its
            // type by DataType.ParseInto from a type name. The FormVariable pairs it with the id
            // declared in the class attributes.
            Variable var = new Variable(webPanel.Variables);
            DataType.ParseInto(webPanel.Model, "QueryViewerDragAndDropData", var);
            yield return new FormVariable(var, "DragAndDropData");

            var = new Variable(webPanel.Variables);
            DataType.ParseInto(webPanel.Model, "QueryViewerItemExpandData", var);
            yield return new FormVariable(var, "ItemExpandData");

            var = new Variable(webPanel.Variables);
            DataType.ParseInto(webPanel.Model, "QueryViewerItemCollapseData", var);
            yield return new FormVariable(var, "ItemCollapseData");

            var = new Variable(webPanel.Variables);
            DataType.ParseInto(webPanel.Model, "QueryViewerFilterChangedData", var);
            yield return new FormVariable(var, "FilterChangedData");

            var = new Variable(webPanel.Variables);
            DataType.ParseInto(webPanel.Model, "QueryViewerAggregationChangedData", var);
            yield return new FormVariable(var, "AggregationChangedData");

            var = new Variable(webPanel.Variables);
            DataType.ParseInto(webPanel.Model, "QueryViewerItemClickData", var);
            yield return new FormVariable(var, "ItemClickData");

            var = new Variable(webPanel.Variables);
            DataType.ParseInto(webPanel.Model, "QueryViewerItemDoubleClickData", var);
            yield return new FormVariable(var, "ItemDoubleClickData");

            //Axes
            var = new Variable(webPanel.Variables);
            // The eight variables yielded up to this point are the event-data ones bound by both
            // generators. From here on come the collection variables Axes and Parameters, each
            // followed by its single-item companion.
            DataType.ParseInto(webPanel.Model, "QueryViewerAxes", var);
            yield return new FormVariable(var, "Axes");

            var = new Variable(webPanel.Variables);
            // The dotted type name is passed to ParseInto as written. The Axis variable that
            // results is declared and created, but it is not bound as an attribute by either
            // generator.
            DataType.ParseInto(webPanel.Model, "QueryViewerAxes.Axis", var);
            yield return new FormVariable(var, "Axis");

            var = new Variable(webPanel.Variables);
            DataType.ParseInto(webPanel.Model, "QueryViewerParameters", var);
            yield return new FormVariable(var, "Parameters");

            var = new Variable(webPanel.Variables);
            DataType.ParseInto(webPanel.Model, "QueryViewerParameters.Parameter", var);
            // Parameter is the last of the eleven ids, so the sequence yields exactly one variable
            // per VariableDef attribute on the class.
            yield return new FormVariable(var, "Parameter");
        }

        // Only ChartType is ever hidden. It is hidden when the bag's Type is PivotTable or Table,
        // so Type = Table gives false. Every other property name, and ChartType under any other
        // Type, gives true.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "ChartType" && (propertyBag.GetPropertyValue<TypeEnum>("Type") == TypeEnum.PivotTable || propertyBag.GetPropertyValue<TypeEnum>("Type") == TypeEnum.Table))
                return false;
            return true;
        }
        #endregion

        #region overriden methods
        // The value is a constant, the same for every QueryViewer node whatever its properties.
        public override int GetHelpPageId()
        {
            return 20183;
        }
        #endregion
    }
}
