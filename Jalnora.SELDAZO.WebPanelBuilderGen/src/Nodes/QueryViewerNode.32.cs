/*
 * Defines a web panel designer node for a query viewer control, with settings for size, font,
 * export, output and layout. Each property reads and writes a named entry through GetPropertyValue
 * and SetPropertyValue. The same settings are turned into output two ways. GetWebForm writes a
 * self-closing gxQueryViewer tag from an attribute string. GetAbstractWebForm passes a property
 * dictionary to WebLayoutHelper.UserControl. Both writers point event and axis attributes at panel
 * variables, which GetVariables creates under the ids declared in the VariableDef attributes.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.Parts;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
  [VariableDef("Axes", VariableVisibilityType_Enum.None, "{InternalName}_Axes", false)]
  [VariableDef("DragAndDropData", VariableVisibilityType_Enum.None, "{InternalName}_DragAndDropData", false)]
  [VariableDef("FilterChangedData", VariableVisibilityType_Enum.None, "{InternalName}_FilterChangedData", false)]
  [VariableDef("ItemClickData", VariableVisibilityType_Enum.None, "{InternalName}_ItemClickData", false)]
  [VariableDef("ItemCollapseData", VariableVisibilityType_Enum.None, "{InternalName}_ItemCollapseData", false)]
  [VariableDef("ItemDoubleClickData", VariableVisibilityType_Enum.None, "{InternalName}_ItemDoubleClickData", false)]
  [VariableDef("ItemExpandData", VariableVisibilityType_Enum.None, "{InternalName}_ItemExpandData", false)]
  [VariableDef("Parameters", VariableVisibilityType_Enum.None, "{InternalName}_Parameters", false)]
  [VariableDef("Parameter", VariableVisibilityType_Enum.None, "{InternalName}_Parameter", false)]
  [VariableDef("Axis", VariableVisibilityType_Enum.None, "{InternalName}_Axis", false)]
  [NodeDefinition("QueryViewer", false,
    "LanviRa.Resources.Icons, QueryViewer",
    typeof(LanviRa.Resources.Icons),
    InternalNameVisible = true,
    InternalNameDescription = "ControlName",
    CaptionProperties = "InternalName")]
  [ControlDef("QueryViewer", ControlType_Enum.NotThemable, ControlVisibilityType_Enum.All, "QueryViewer_{InternalName}", false)]
  public partial class QueryViewerNode :
  BaseDesignerNode,
  IWebFormGenerator,
  IAbstractWebFormGenerator,
  IVariablesGenerator,
  INodeIsVisibleProperty
  {

    // Falls back to the base caption when InternalName is null or empty, so an unnamed node still
    // shows a caption.
    public override string InternalCaption
    {
      get
      {
        return string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName;
      }
    }


    // The markup writer escapes this value. The abstract writer leaves it out entirely when it is
    // null or empty.
    [NodePropertyDefinition]
    [Category("General")]
    [DefaultValue("")]
    public string AutoRefreshGroup
    {
      get { return GetPropertyValue<string>("AutoRefreshGroup"); }
      set { SetPropertyValue("AutoRefreshGroup", value); }
    }


    // When this is null, neither writer emits Object or ObjectName. When it is set but does not
    // resolve in the part's model, only Object is written.
    [NodePropertyDefinition]
    [KBObjectReferenceSettings(typeof(Jalnora.GXplorer.Common.Objects.QueryObject))]
    [Category("Data Bindings")]
    [DefaultValue("")]
    public KBObjectReference Object
    {
      get { return GetPropertyValue<KBObjectReference>("Object"); }
      set { SetPropertyValue("Object", value); }
    }


    // Written as the literal "True" or "False" in both writers, like every other bool here, rather
    // than as a lowercase bool.ToString() value.
    [NodePropertyDefinition]
    [Category("Data Bindings")]
    [DefaultValue("false")]
    public bool UseCache
    {
      get { return GetPropertyValue<bool>("UseCache"); }
      set { SetPropertyValue("UseCache", value); }
    }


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


    // Kept as a string and checked by MeasureValidResolver. Both writers pass it through
    // unchanged, without escaping, as they do Height, FontSize, PageSize and ExportHeaderSize.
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


    [NodePropertyDefinition]
    [Category("Appearance")]
    [DefaultValue("false")]
    public bool HideMeasuresPropertiesBox
    {
      get { return GetPropertyValue<bool>("HideMeasuresPropertiesBox"); }
      set { SetPropertyValue("HideMeasuresPropertiesBox", value); }
    }


    // Has no DefaultValue attribute. A value outside the four handled enum members produces no
    // ShowAxesSelectors entry in either writer.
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


    // Both writers emit Color.Name. For a known color this is its name, such as "Black". For an
    // unnamed ARGB color it is the hex value, such as "ff336699".
    [NodePropertyDefinition]
    [Category("Appearance/Font")]
    [DefaultValue("Black")]
    public Color FontColor
    {
      get { return GetPropertyValue<Color>("FontColor"); }
      set { SetPropertyValue("FontColor", value); }
    }


    [NodePropertyDefinition]
    [Category("Export")]
    [DefaultValue("")]
    public string ExportHeader
    {
      get { return GetPropertyValue<string>("ExportHeader"); }
      set { SetPropertyValue("ExportHeader", value); }
    }


    // Both writers emit this under the key ExportHeaderHeight, not ExportHeaderSize.
    [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
    [Category("Export")]
    [DefaultValue("0")]
    public string ExportHeaderSize
    {
      get { return GetPropertyValue<string>("ExportHeaderSize"); }
      set { SetPropertyValue("ExportHeaderSize", value); }
    }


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


    // Written by its enum name. It also drives IsVisibleProperty, which hides ChartType when this
    // is PivotTable or Table.
    [NodePropertyDefinition]
    [Category("Output")]
    public TypeEnum Type
    {
      get { return GetPropertyValue<TypeEnum>("Type"); }
      set { SetPropertyValue("Type", value); }
    }


    // Visibility is decided by IsVisibleProperty below, based on the bag's Type value. Each writer
    // also has its own string mapping for this enum.
    [NodePropertyDefinition]
    [Category("Output")]
    [BaseDesignerNodeVisibleResolver("OnParentChange:Type")]
    public ChartTypeEnum ChartType
    {
      get { return GetPropertyValue<ChartTypeEnum>("ChartType"); }
      set { SetPropertyValue("ChartType", value); }
    }


    // Stored under a lowercase key but emitted as XAxisTitle. The markup writer always writes it,
    // while the abstract writer drops it when empty.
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


    // Only AdobeFlashPlayer is told apart. Every other member falls through to the JavaScript or
    // "htmlandjs" value in the helper methods below.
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



    // Each attribute the builder appends ends in a space. With the attributes "a" and "b", the
    // result is "<gxQueryViewer a b  />", a valid self-closing tag.
    public string GetWebForm(WebFormPart webFormPart)
    {
      return string.Format("<gxQueryViewer {0} />", GetUserControlProperties(webFormPart));
    }



    // Builds the tag's attribute list in a fixed order. Free-text values are escaped with
    // SecurityElement.Escape. Enum values go through switch mappings into the display strings the
    // control expects.
    private string GetUserControlProperties(WebFormPart webFormPart)
    {
      StringBuilder builder = new StringBuilder();

      // Looks up the control name by the id "QueryViewer", the same id given as the first argument
      // of the ControlDef attribute.
      builder.AppendFormat("ControlName=\"{0}\" ", this.GetControlNameFromId("QueryViewer"));
      builder.AppendFormat("Height=\"{0}\" ", Height);
      builder.AppendFormat("Width=\"{0}\" ", Width);
      builder.AppendFormat("FontFamily=\"{0}\" ", FontFamily);
      builder.AppendFormat("FontSize=\"{0}\" ", FontSize);
      builder.AppendFormat("FontColor=\"{0}\" ", FontColor.Name);
      // SecurityElement.Escape turns <, >, &, " and ' into XML entities, so a title containing a
      // quote cannot end the attribute early. It returns null for null input, and AppendFormat
      // then writes an empty value.
      builder.AppendFormat("XAxisTitle=\"{0}\" ", System.Security.SecurityElement.Escape(xAxisTitle));
      builder.AppendFormat("YAxisTitle=\"{0}\" ", System.Security.SecurityElement.Escape(yAxisTitle));
      builder.AppendFormat("AutoRefreshGroup=\"{0}\" ", System.Security.SecurityElement.Escape(AutoRefreshGroup));
      // Not escaped, unlike the free-text values around it. It is written exactly as stored.
      builder.AppendFormat("PageSize=\"{0}\" ", PageSize);
      builder.AppendFormat("ExportHeader=\"{0}\" ", System.Security.SecurityElement.Escape(ExportHeader));
      // Booleans are mapped by hand to "True" or "False". The abstract writer uses the same
      // literals, so the two outputs match for these keys.
      builder.AppendFormat("HideMeasuresPropertiesBox=\"{0}\" ", HideMeasuresPropertiesBox ? "True" : "False");
      builder.AppendFormat("ExportToPDF=\"{0}\" ", ExportToPDF ? "True" : "False");
		  builder.AppendFormat("UseCache=\"{0}\" ", UseCache ? "True" : "False");
      builder.AppendFormat("RememberLayout=\"{0}\" ", RememberLayout ? "True" : "False");
      builder.AppendFormat("DisableExpandCollapse=\"{0}\" ", DisableExpandCollapse ? "True" : "False");
      builder.AppendFormat("DisableColumnSort=\"{0}\" ", DisableColumnSort ? "True" : "False");
      builder.AppendFormat("ShowValues=\"{0}\" ", ShowValues ? "True" : "False");
      builder.AppendFormat("AutoResize=\"{0}\" ", AutoResize ? "True" : "False");
      builder.AppendFormat("Paging=\"{0}\" ", Paging ? "True" : "False");
      builder.AppendFormat("ExportToXML=\"{0}\" ", ExportToXML ? "True" : "False");
      builder.AppendFormat("ExportToHTML=\"{0}\" ", ExportToHTML ? "True" : "False");
      builder.AppendFormat("ExportToXLS=\"{0}\" ", ExportToXLS ? "True" : "False");
      builder.AppendFormat("ExportToXLSX=\"{0}\" ", ExportToXLSX ? "True" : "False");
      builder.AppendFormat("ShrinkToFit=\"{0}\" ", ShrinkToFit ? "True" : "False");

      // Both the KB object reference and its resolved name are written. A reference that does
      // not resolve in this model leaves ObjectName out.
      if(Object != null)
      {
        // Resolved against the web form part's model. A reference that resolves to nothing there
        // still produces the Object attribute on the next line.
        KBObject queryObject = Object.GetKBObject(webFormPart.Model);
        builder.AppendFormat("Object=\"{0}\" ", Object.ToString());
        if(queryObject != null)
          builder.AppendFormat("ObjectName=\"{0}\" ", queryObject.Name);
      }

      // The text "&amp;" is the XML entity for "&". An XML reader sees Axes="&amp;V" as the value
      // "&V", which binds the attribute to the panel variable V. Writing a bare "&" here would
      // make the markup malformed.
      builder.AppendFormat("Axes=\"&amp;{0}\" ", this.GetVariableNameFromId("Axes"));
      // The variable name comes from the id passed to GetVariableNameFromId. Each id here must
      // match one declared in a VariableDef attribute and yielded by GetVariables.
      builder.AppendFormat("DragAndDropData=\"&amp;{0}\" ", this.GetVariableNameFromId("DragAndDropData"));
      builder.AppendFormat("FilterChangedData=\"&amp;{0}\" ", this.GetVariableNameFromId("FilterChangedData"));
      builder.AppendFormat("ItemClickData=\"&amp;{0}\" ", this.GetVariableNameFromId("ItemClickData"));
      builder.AppendFormat("ItemCollapseData=\"&amp;{0}\" ", this.GetVariableNameFromId("ItemCollapseData"));
      builder.AppendFormat("ItemDoubleClickData=\"&amp;{0}\" ", this.GetVariableNameFromId("ItemDoubleClickData"));
      builder.AppendFormat("ItemExpandData=\"&amp;{0}\" ", this.GetVariableNameFromId("ItemExpandData"));
      builder.AppendFormat("Parameters=\"&amp;{0}\" ", this.GetVariableNameFromId("Parameters"));
      builder.AppendFormat("AllowChangeAxesOrder=\"{0}\" ", AllowChangeAxesOrder ? "True" : "False");
		  builder.AppendFormat("ExportHeaderHeight=\"{0}\" ", ExportHeaderSize);
      // Emitted by enum member name. A renamed member changes the emitted value without any
      // compile error.
      builder.AppendFormat("XAxisLabels=\"{0}\" ", XAxisLabels.ToString());

      // Maps each chart type to its display text, such as StackedColumn3D to "Stacked column 3D".
      // A member not listed adds no ChartType attribute. AppendFormat is safe with these literals
      // because none of them contains braces.
      switch(ChartType)
      {
        case ChartTypeEnum.Column:
          builder.AppendFormat("ChartType=\"Column\" ");
          break;
        case ChartTypeEnum.StackedColumn:
          builder.AppendFormat("ChartType=\"Stacked column\" ");
          break;
        case ChartTypeEnum.Column3D:
          builder.AppendFormat("ChartType=\"Column 3D\" ");
          break;
        case ChartTypeEnum.StackedColumn3D:
          builder.AppendFormat("ChartType=\"Stacked column 3D\" ");
          break;
        case ChartTypeEnum.Bar:
          builder.AppendFormat("ChartType=\"Bar\" ");
          break;
        case ChartTypeEnum.StackedBar:
          builder.AppendFormat("ChartType=\"Stacked bar\" ");
          break;
        case ChartTypeEnum.Area:
          builder.AppendFormat("ChartType=\"Area\" ");
          break;
        case ChartTypeEnum.StackedArea:
          builder.AppendFormat("ChartType=\"Stacked area\" ");
          break;
        case ChartTypeEnum.Line:
          builder.AppendFormat("ChartType=\"Line\" ");
          break;
        case ChartTypeEnum.Timeline:
          builder.AppendFormat("ChartType=\"Timeline\" ");
          break;
        case ChartTypeEnum.Pie:
          builder.AppendFormat("ChartType=\"Pie\" ");
          break;
        case ChartTypeEnum.Pie3D:
          builder.AppendFormat("ChartType=\"Pie3D\" ");
          break;
        case ChartTypeEnum.Doughnut:
          builder.AppendFormat("ChartType=\"Doughnut\" ");
          break;
        case ChartTypeEnum.Funnel:
          builder.AppendFormat("ChartType=\"Funnel\" ");
          break;
        case ChartTypeEnum.ColumnLine:
          // The "&" in the display text "Column & Line" is written as "&amp;" because it sits
          // inside an XML attribute value.
          builder.AppendFormat("ChartType=\"Column &amp; Line\" ");
          break;
        case ChartTypeEnum.Column3DLine:
          builder.AppendFormat("ChartType=\"Column 3D &amp; Line\" ");
          break;
      }

      // The markup uses human-readable labels such as "Indicators only". The abstract writer emits
      // the raw enum member names instead.
      AxesSelectorsEnum axesSelectors = AxesSelectors;
      switch(axesSelectors)
      {
        case AxesSelectorsEnum.NoneSelector:
          builder.Append("ShowAxesSelectors=\"None\" ");
          break;
        case AxesSelectorsEnum.OnlyFunctionTypeSelector:
          builder.Append("ShowAxesSelectors=\"Indicators only\" ");
          break;
        case AxesSelectorsEnum.OnlyValuesSelector:
          builder.Append("ShowAxesSelectors=\"Values only\" ");
          break;
        case AxesSelectorsEnum.BothSelectors:
          builder.Append("ShowAxesSelectors=\"All\" ");
          break;
      }
      // Only the columns and rows cases produce an attribute. Any other value omits
      // ShowDataLabelsIn.
      switch(ShowDataLabels)
      {
        case ShowDataLabelsEnum.ColumnsArea:
          builder.AppendFormat("ShowDataLabelsIn=\"Columns\" ");
          break;
        case ShowDataLabelsEnum.RowsArea:
          builder.AppendFormat("ShowDataLabelsIn=\"Rows\" ");
          break;
      }
      builder.AppendFormat("Type=\"{0}\" ", Type.ToString());
      // Both renderer settings go through GetValueForQueryRenderEnumHTML, giving
      // "AdobeFlashPlayer" or "JavaScript".
      builder.AppendFormat("PreferredRendererForQueryViewerCharts=\"{0}\" ", GetValueForQueryRenderEnumHTML(PreferredRendererForQueryViewerCharts));
      builder.AppendFormat("PreferredRendererForQueryViewerPivotsAndTables=\"{0}\" ", GetValueForQueryRenderEnumHTML(PreferredRendererForQueryViewerPivotsAndTables));

      return builder.ToString();
    }



    // The property dictionary resolves Object against webFormPart.Model. The helper call itself is
    // given FormDesignerPart.Model.
    public string GetAbstractWebForm(WebFormPart webFormPart)
    {
      Dictionary<string, object> props = GetQueryPropertiesAbstract(webFormPart);

      return WebLayoutHelper.UserControl(this.FormDesignerPart.Model, this.GetControlNameFromId("QueryViewer"), "QueryViewer", props);
    }



    // Each key is added at most once on any path. Dictionary.Add throws ArgumentException on a
    // repeated key, so a new entry needs a new key and must not be added on two branches.
    private Dictionary<string, object> GetQueryPropertiesAbstract(WebFormPart webFormPart)
    {
      Dictionary<string, object> props = new Dictionary<string, object>();

      // Values go in unescaped. Only the markup writer applies SecurityElement.Escape.
      props.Add("Height", Height);
      props.Add("Width", Width);
      props.Add("FontFamily", FontFamily);
      props.Add("FontSize", FontSize);
      props.Add("FontColor", FontColor.Name);
      // The two titles and AutoRefreshGroup are skipped when null or empty. The markup writer
      // always writes them, even as empty attributes.
      if(!string.IsNullOrEmpty(xAxisTitle))
        props.Add("XAxisTitle", xAxisTitle);
      if(!string.IsNullOrEmpty(yAxisTitle))
        props.Add("YAxisTitle", yAxisTitle);
      if(!String.IsNullOrEmpty(AutoRefreshGroup))
        props.Add("AutoRefreshGroup", AutoRefreshGroup);
      props.Add("PageSize", PageSize);
      // Added unconditionally, unlike the titles above, so an empty export header still appears as
      // a key.
      props.Add("ExportHeader", ExportHeader);
      props.Add("HideMeasuresPropertiesBox", HideMeasuresPropertiesBox ? "True" : "False");
      props.Add("ExportToPDF", ExportToPDF ? "True" : "False");
      props.Add("UseCache", UseCache ? "True" : "False");
      props.Add("RememberLayout", RememberLayout ? "True" : "False");
      props.Add("DisableExpandCollapse", DisableExpandCollapse ? "True" : "False");
      props.Add("DisableColumnSort", DisableColumnSort ? "True" : "False");
      props.Add("ShowValues", ShowValues ? "True" : "False");
      props.Add("AutoResize", AutoResize ? "True" : "False");
      props.Add("Paging", Paging ? "True" : "False");
      props.Add("ExportToXML", ExportToXML ? "True" : "False");
      props.Add("ExportToHTML", ExportToHTML ? "True" : "False");
      props.Add("ExportToXLS", ExportToXLS ? "True" : "False");
      props.Add("ExportToXLSX", ExportToXLSX ? "True" : "False");
      props.Add("ShrinkToFit", ShrinkToFit ? "True" : "False");
      props.Add("AllowChangeAxesOrder", AllowChangeAxesOrder ? "True" : "False");
      // Uses the key ExportHeaderHeight, as in the markup writer, so both outputs share one name
      // for this setting.
      props.Add("ExportHeaderHeight", ExportHeaderSize);
      // Same rule as in the markup writer: an unresolved object leaves ObjectName out. Object
      // and ObjectName are added only when a reference is set.
      if(Object != null)
      {
        var reportObject = Object.GetKBObject(webFormPart.Model);
        props.Add("Object", Object.ToString());
        if(reportObject != null)
          props.Add("ObjectName", reportObject.Name);
      }
      // Unlike the markup writer, these values carry a plain "&", not "&amp;". Escaping here would
      // put an escaped ampersand in the value, unlike the ChartType cases below, which pass
      // "&amp;" through as literal text.
      props.Add("Axes", string.Format("&{0}", this.GetVariableNameFromId("Axes")));
      props.Add("DragAndDropData", string.Format("&{0}", this.GetVariableNameFromId("DragAndDropData")));
      props.Add("FilterChangedData", string.Format("&{0}", this.GetVariableNameFromId("FilterChangedData")));
      props.Add("ItemClickData", string.Format("&{0}", this.GetVariableNameFromId("ItemClickData")));
      props.Add("ItemCollapseData", string.Format("&{0}", this.GetVariableNameFromId("ItemCollapseData")));
      props.Add("ItemDoubleClickData", string.Format("&{0}", this.GetVariableNameFromId("ItemDoubleClickData")));
      props.Add("ItemExpandData", string.Format("&{0}", this.GetVariableNameFromId("ItemExpandData")));
      props.Add("Parameters", string.Format("&{0}", this.GetVariableNameFromId("Parameters")));
      // Uses the abstract mapping, which gives "flash" or "htmlandjs" instead of the markup
      // writer's "AdobeFlashPlayer" or "JavaScript".
      props.Add("PreferredRendererForQueryViewerCharts", GetValueForQueryRenderEnumAbstract(PreferredRendererForQueryViewerCharts));
      props.Add("PreferredRendererForQueryViewerPivotsAndTables", GetValueForQueryRenderEnumAbstract(PreferredRendererForQueryViewerPivotsAndTables));
      // Emitted as the enum member name, the same as in the markup writer.
      props.Add("XAxisLabels", XAxisLabels.ToString());

    // Emits compact names such as "Column3D" rather than the spaced labels in the markup. The two
    // combination types keep the "&amp;" text as literal characters in the value.
    switch(ChartType)
    {
        case ChartTypeEnum.Column:
          props.Add("ChartType", "Column");
          break;
        case ChartTypeEnum.Column3D:
          props.Add("ChartType", "Column3D");
          break;
        case ChartTypeEnum.StackedColumn:
          props.Add("ChartType", "StackedColumn");
          break;
        case ChartTypeEnum.StackedColumn3D:
          props.Add("ChartType", "StackedColumn3D");
          break;
        case ChartTypeEnum.Bar:
          props.Add("ChartType", "Bar");
          break;
        case ChartTypeEnum.StackedBar:
          props.Add("ChartType", "StackedBar");
          break;
        case ChartTypeEnum.Area:
          props.Add("ChartType", "Area");
          break;
        case ChartTypeEnum.StackedArea:
          props.Add("ChartType", "StackedArea");
          break;
        case ChartTypeEnum.Line:
          props.Add("ChartType", "Line");
          break;
        case ChartTypeEnum.Timeline:
          props.Add("ChartType", "Timeline");
          break;
        case ChartTypeEnum.Pie:
          props.Add("ChartType", "Pie");
          break;
        case ChartTypeEnum.Pie3D:
          props.Add("ChartType", "Pie3D");
          break;
        case ChartTypeEnum.Doughnut:
          props.Add("ChartType", "Doughnut");
          break;
        case ChartTypeEnum.Funnel:
          props.Add("ChartType", "Funnel");
          break;
        case ChartTypeEnum.ColumnLine:
          props.Add("ChartType", "Column &amp; Line");
          break;
        case ChartTypeEnum.Column3DLine:
          props.Add("ChartType", "Column 3D &amp; Line");
          break;
    }

      // Emits the enum member names as they are, such as "OnlyValuesSelector". Any other value
      // adds no ShowAxesSelectors key.
      switch(AxesSelectors)
      {
        case AxesSelectorsEnum.BothSelectors:
          props.Add("ShowAxesSelectors", "BothSelectors");
          break;
        case AxesSelectorsEnum.OnlyValuesSelector:
          props.Add("ShowAxesSelectors", "OnlyValuesSelector");
          break;
        case AxesSelectorsEnum.OnlyFunctionTypeSelector:
          props.Add("ShowAxesSelectors", "OnlyFunctionTypeSelector");
          break;
        case AxesSelectorsEnum.NoneSelector:
          props.Add("ShowAxesSelectors", "NoneSelector");
          break;
      }
      // Same two-case mapping as in the markup writer. Any other value omits ShowDataLabelsIn.
      switch(ShowDataLabels)
      {
        case ShowDataLabelsEnum.ColumnsArea:
          props.Add("ShowDataLabelsIn", "Columns");
          break;
        case ShowDataLabelsEnum.RowsArea:
          props.Add("ShowDataLabelsIn", "Rows");
          break;
      }
      // Added last. Nothing depends on the order, since the result is a dictionary.
      props.Add("Type", Type.ToString());

      return props;
    }



    // Any value other than AdobeFlashPlayer maps to "htmlandjs", including the enum default and
    // any members added later.
    private string GetValueForQueryRenderEnumAbstract(QueryRenderEnum render)
    {
      if(render != QueryRenderEnum.AdobeFlashPlayer)
        return "htmlandjs";
      return "flash";
    }



    // Mirrors the abstract mapping with the markup writer's spelling. AdobeFlashPlayer gives
    // "AdobeFlashPlayer", and every other value gives "JavaScript".
    private string GetValueForQueryRenderEnumHTML(QueryRenderEnum render)
    {
      if(render != QueryRenderEnum.AdobeFlashPlayer)
        return "JavaScript";
      return "AdobeFlashPlayer";
    }



    #region IVariablesGenerator Members
    // An iterator, so nothing runs until the caller enumerates it. It expects the part's KBObject
    // to be a WebPanel. Each Variable is created against the panel's variable collection and typed
    // by parsing a type name in the panel's model. It is then paired with the id that the
    // VariableDef attributes and the writers' GetVariableNameFromId calls use.
    IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varParts)
    {
      WebPanel panel = varParts.KBObject as WebPanel;

      // Each variable gets its own new Variable instance, so one parsed type is never shared
      // between two form variables.
      Variable dragAndDrop = new Variable(panel.Variables);
      DataType.ParseInto(panel.Model, "QueryViewerDragAndDropData", dragAndDrop);
      yield return new FormVariable(dragAndDrop, "DragAndDropData");

      Variable itemExpand = new Variable(panel.Variables);
      DataType.ParseInto(panel.Model, "QueryViewerItemExpandData", itemExpand);
      yield return new FormVariable(itemExpand, "ItemExpandData");

      Variable itemCollapse = new Variable(panel.Variables);
      DataType.ParseInto(panel.Model, "QueryViewerItemCollapseData", itemCollapse);
      yield return new FormVariable(itemCollapse, "ItemCollapseData");

      Variable filterChanged = new Variable(panel.Variables);
      DataType.ParseInto(panel.Model, "QueryViewerFilterChangedData", filterChanged);
      yield return new FormVariable(filterChanged, "FilterChangedData");

      Variable itemClick = new Variable(panel.Variables);
      DataType.ParseInto(panel.Model, "QueryViewerItemClickData", itemClick);
      yield return new FormVariable(itemClick, "ItemClickData");

      Variable itemDoubleClick = new Variable(panel.Variables);
      DataType.ParseInto(panel.Model, "QueryViewerItemDoubleClickData", itemDoubleClick);
      yield return new FormVariable(itemDoubleClick, "ItemDoubleClickData");

      Variable axes = new Variable(panel.Variables);
      DataType.ParseInto(panel.Model, "QueryViewerAxes", axes);
      yield return new FormVariable(axes, "Axes");
      // Typed as the Axis member of QueryViewerAxes. Neither writer emits an attribute for the
      // Axis id, unlike Axes.
      Variable axis = new Variable(panel.Variables);
      DataType.ParseInto(panel.Model, "QueryViewerAxes.Axis", axis);
      yield return new FormVariable(axis, "Axis");

      Variable parameters = new Variable(panel.Variables);
      DataType.ParseInto(panel.Model, "QueryViewerParameters", parameters);
      yield return new FormVariable(parameters, "Parameters");
      // Typed as the Parameter member of QueryViewerParameters. As with Axis, only the collection
      // id Parameters appears in the writers' output.
      Variable parameter = new Variable(panel.Variables);
      DataType.ParseInto(panel.Model, "QueryViewerParameters.Parameter", parameter);
      yield return new FormVariable(parameter, "Parameter");
    }
    #endregion



    #region IPropertyValueIsVisibleResolver Members
    // Reads Type from the property bag passed in, not from this node's own getter. It returns
    // false only for ChartType when that Type is PivotTable or Table, and every other property
    // stays visible.
    public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
    {
      if(propertyName == "ChartType" &&
        (propertyBag.GetPropertyValue<TypeEnum>("Type") == TypeEnum.PivotTable || propertyBag.GetPropertyValue<TypeEnum>("Type") == TypeEnum.Table))
        return false;

      return true;
    }
    #endregion



    // Returns a fixed help page id, not one derived from the node's properties.
    public override int GetHelpPageId()
    {
      return 20183;
    }
  }
}
