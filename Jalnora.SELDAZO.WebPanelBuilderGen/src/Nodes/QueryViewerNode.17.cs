/*
 * Defines a web panel designer node for a query viewer control. Its settings live in the node's
 * property bag, and two generators turn them into output. GetWebForm wraps the attribute text
 * built by GetUserControlProperties in a single gxQueryViewer tag. GetAbstractWebForm instead
 * passes a name-to-value dictionary from GetQueryPropertiesAbstract to
 * WebLayoutHelper.UserControl. Both read the same properties but encode them differently: the
 * markup escapes free text and uses display labels, while the dictionary keeps raw text and enum
 * names and adds map options. GetVariables supplies the typed variables that the event and axis
 * bindings refer to, and IsVisibleProperty hides chart and map settings that do not apply to the
 * selected Type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Drawing;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Objects;
using Artech.GXplorer.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UI;
using Artech.Genexus.Common.Resolvers;

using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Types;
using LanviRa.Resources;
using Artech.Architecture.UI.Framework;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common.Properties;
using Artech.Udm.Framework;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
  // Each VariableDef id here, such as Axes or Parameter, is the same id that GetVariables gives
  // its FormVariable and that the generators pass to GetVariableNameFromId. The third argument is
  // a name pattern built on {InternalName}. Axis and Parameter are declared and generated but are
  // not written by either generator; the other eight ids are bound in both forms.
  [ControlDef("QueryViewer", ControlType_Enum.QueryViewer,
  ControlVisibilityType_Enum.VisibleInDTDDTP,
  "QueryViewer_{InternalName}", false)]


  [VariableDef("Axis", VariableVisibilityType_Enum.VisibleInDTDDTP, "{InternalName}_Axis", false)]
  [NodeDefinition("QueryViewer", false, "LanviRa.Resources.Icons, QueryViewer", typeof(Icons),
  InternalNameVisible = true,  InternalNameDescription = "ControlName",   CaptionProperties = "InternalName")]
  [VariableDef("ItemDoubleClickData", VariableVisibilityType_Enum.VisibleInDTDDTP, "{InternalName}_ItemDoubleClickData", false)]
  [VariableDef("Axes", VariableVisibilityType_Enum.VisibleInDTDDTP, "{InternalName}_Axes", false)]
  [VariableDef("Parameters", VariableVisibilityType_Enum.VisibleInDTDDTP, "{InternalName}_Parameters", false)]
  [VariableDef("ItemClickData", VariableVisibilityType_Enum.VisibleInDTDDTP, "{InternalName}_ItemClickData", false)]
  [VariableDef("ItemExpandData", VariableVisibilityType_Enum.VisibleInDTDDTP, "{InternalName}_ItemExpandData", false)]
  [VariableDef("DragAndDropData", VariableVisibilityType_Enum.VisibleInDTDDTP, "{InternalName}_DragAndDropData", false)]
  [VariableDef("Parameter", VariableVisibilityType_Enum.VisibleInDTDDTP, "{InternalName}_Parameter", false)]
  [VariableDef("FilterChangedData", VariableVisibilityType_Enum.VisibleInDTDDTP, "{InternalName}_FilterChangedData", false)]  
  [VariableDef("ItemCollapseData", VariableVisibilityType_Enum.VisibleInDTDDTP, "{InternalName}_ItemCollapseData", false)]  
  public class QueryViewerNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, INodeIsVisibleProperty
  {
    // Shows the control name in the designer once one is set. An empty or null InternalName falls
    // back to the base caption.
    public override string InternalCaption
    {
      get
      {
        if (string.IsNullOrEmpty(InternalName))        
          return base.InternalCaption;
        else
          return InternalName;
      }
    }

    // Every settings property below is a thin wrapper over the node's property bag, keyed by a
    // string identical to the property name. That key has to stay in step with the name, because
    // IsVisibleProperty and the visibility attributes refer to properties by these strings.
    // AutoRefreshGroup is escaped in the markup and left out of the dictionary when empty.
    [NodePropertyDefinitionAttribute]
    [DefaultValueAttribute("")]
    [CategoryAttribute("General")]
    public string AutoRefreshGroup
    {
      get { return GetPropertyValue<string>("AutoRefreshGroup"); }
      set { SetPropertyValue("AutoRefreshGroup", value); }
    }


    // Holds a reference to a query object, not the object itself. Both generators resolve it
    // against the web form part's model, writing the reference text and, when the reference
    // resolves, the object's name. A null reference leaves out both Object and ObjectName.
    [NodePropertyDefinitionAttribute]
    [DefaultValueAttribute("")]
    [KBObjectReferenceSettingsAttribute(typeof(QueryObject))]
    [CategoryAttribute("Data Bindings")]
    public KBObjectReference Object
    {
      get { return GetPropertyValue<KBObjectReference>("Object"); }
      set { SetPropertyValue("Object", value); }
    }

    // Boolean settings are written as the literal text True or False in both the markup and the
    // dictionary, never as bool values.
    [NodePropertyDefinitionAttribute]
    [DefaultValueAttribute("false")]
    [CategoryAttribute("Data Bindings")]
    public bool UseCache
    {
      get { return GetPropertyValue<bool>("UseCache"); }
      set { SetPropertyValue("UseCache", value); }
    }

    [NodePropertyDefinitionAttribute]
    [DefaultValueAttribute("false")]
    [CategoryAttribute("Appearance")]
    public bool ShrinkToFit
    {
      get { return GetPropertyValue<bool>("ShrinkToFit"); }
      set { SetPropertyValue("ShrinkToFit", value); }
    }

    [NodePropertyDefinitionAttribute]
    [DefaultValueAttribute("false")]
    [CategoryAttribute("Appearance")]
    public bool AutoResize
    {
      get { return GetPropertyValue<bool>("AutoResize"); }
      set { SetPropertyValue("AutoResize", value); }
    }

    // Stored as text and checked by MeasureValidResolver, then written exactly as given in both
    // forms, so the default 580 appears verbatim in the Width attribute.
    [NodePropertyDefinitionAttribute(ValidResolverType =typeof(MeasureValidResolver))]
    [DefaultValueAttribute("580")]
    [CategoryAttribute("Appearance")]
    public string Width
    {
      get { return GetPropertyValue<string>("Width"); }
      set { SetPropertyValue("Width", value); }
    }

    [NodePropertyDefinitionAttribute(ValidResolverType =typeof(MeasureValidResolver))]
    [DefaultValueAttribute("470")]
    [CategoryAttribute("Appearance")]
    public string Height
    {
      get { return GetPropertyValue<string>("Height"); }
      set { SetPropertyValue("Height", value); }
    }

    [NodePropertyDefinitionAttribute]
    [DefaultValueAttribute("false")]
    [CategoryAttribute("Appearance")]
    public bool HideMeasuresPropertiesBox
    {
      get { return GetPropertyValue<bool>("HideMeasuresPropertiesBox"); }
      set { SetPropertyValue("HideMeasuresPropertiesBox", value); }
    }

    // The markup maps these members to the labels All, Values only, Indicators only and None. The
    // dictionary uses the member names unchanged, so renaming a member changes the abstract value.
    public enum AxesSelectorsEnum { BothSelectors, OnlyValuesSelector, OnlyFunctionTypeSelector, NoneSelector }
    [NodePropertyDefinitionAttribute]
    [CategoryAttribute("Appearance")]
    public AxesSelectorsEnum AxesSelectors
    {
      get { return GetPropertyValue<AxesSelectorsEnum>("AxesSelectors"); }
      set { SetPropertyValue("AxesSelectors", value); }
    }

    [NodePropertyDefinitionAttribute]
    [DefaultValueAttribute("false")]
    [CategoryAttribute("Appearance")]
    public bool DisableExpandCollapse
    {
      get { return GetPropertyValue<bool>("DisableExpandCollapse"); }
      set { SetPropertyValue("DisableExpandCollapse", value); }
    }

    [NodePropertyDefinitionAttribute]
    [DefaultValueAttribute("false")]
    [CategoryAttribute("Appearance")]
    public bool AllowChangeAxesOrder
    {
      get { return GetPropertyValue<bool>("AllowChangeAxesOrder"); }
      set { SetPropertyValue("AllowChangeAxesOrder", value); }
    }

    [NodePropertyDefinitionAttribute]
    [DefaultValueAttribute("false")]
    [CategoryAttribute("Appearance")]
    public bool DisableColumnSort
    {
      get { return GetPropertyValue<bool>("DisableColumnSort"); }
      set { SetPropertyValue("DisableColumnSort", value); }
    }
    
    // FontFamily, FontSize and FontColor go to both forms under their own names; only the color
    // needs converting to text.
    [NodePropertyDefinitionAttribute]
    [DefaultValueAttribute("Verdana")]
    [CategoryAttribute("Appearance/Font")]
    public string FontFamily
    {
      get { return GetPropertyValue<string>("FontFamily"); }
      set { SetPropertyValue("FontFamily", value); }
    }

    [NodePropertyDefinitionAttribute(ValidResolverType = typeof(MeasureValidResolver))]
    [DefaultValueAttribute("11")]
    [CategoryAttribute("Appearance/Font")]
    public string FontSize
    {
      get { return GetPropertyValue<string>("FontSize"); }
      set { SetPropertyValue("FontSize", value); }
    }

    // Written as Color.Name, which is the known color name for named colors such as the default
    // Black and an eight-digit hex ARGB string otherwise. For example, an unnamed color with RGB
    // 16, 32, 48 is written as ff102030.
    [NodePropertyDefinitionAttribute]
    [DefaultValueAttribute("Black")]
    [CategoryAttribute("Appearance/Font")]
    public System.Drawing.Color FontColor
    {
      get { return GetPropertyValue<Color>("FontColor"); }
      set { SetPropertyValue("FontColor", value); }
    }

    // Escaped in the markup, but always passed raw into the dictionary, even when empty, unlike
    // the axis titles and AutoRefreshGroup.
    [NodePropertyDefinitionAttribute]
    [DefaultValueAttribute("")]
    [CategoryAttribute("Export")]
    public string ExportHeader
    {
      get { return GetPropertyValue<string>("ExportHeader"); }
      set { SetPropertyValue("ExportHeader", value); }
    }

    // Published under the name ExportHeaderHeight in both forms, not ExportHeaderSize.
    [NodePropertyDefinitionAttribute(ValidResolverType = typeof(MeasureValidResolver))]
    [DefaultValueAttribute("0")]
    [CategoryAttribute("Export")]
    public string ExportHeaderSize
    {
      get { return GetPropertyValue<string>("ExportHeaderSize"); }
      set { SetPropertyValue("ExportHeaderSize", value); }
    }

    // The five export flags all declare true as their default, and each is written as its own True
    // or False attribute.
    [NodePropertyDefinitionAttribute]
    [DefaultValueAttribute(true)]
    [CategoryAttribute("Export")]
    public bool ExportToXML
    {
      get { return GetPropertyValue<bool>("ExportToXML"); }
      set { SetPropertyValue("ExportToXML", value); }
    }

    [NodePropertyDefinitionAttribute]
    [DefaultValueAttribute(true)]
    [CategoryAttribute("Export")]
    public bool ExportToHTML
    {
      get { return GetPropertyValue<bool>("ExportToHTML"); }
      set { SetPropertyValue("ExportToHTML", value); }
    }

    [NodePropertyDefinitionAttribute]
    [DefaultValueAttribute(true)]
    [CategoryAttribute("Export")]
    public bool ExportToXLS
    {
      get { return GetPropertyValue<bool>("ExportToXLS"); }
      set { SetPropertyValue("ExportToXLS", value); }
    }

    [NodePropertyDefinitionAttribute]
    [DefaultValueAttribute(true)]
    [CategoryAttribute("Export")]
    public bool ExportToXLSX
    {
      get { return GetPropertyValue<bool>("ExportToXLSX"); }
      set { SetPropertyValue("ExportToXLSX", value); }
    }

    [NodePropertyDefinitionAttribute]
    [DefaultValueAttribute(true)]
    [CategoryAttribute("Export")]
    public bool ExportToPDF
    {
      get { return GetPropertyValue<bool>("ExportToPDF"); }
      set { SetPropertyValue("ExportToPDF", value); }
    }

    // Type is written with Enum.ToString, so the member names themselves are the output values. It
    // also decides which chart and map settings are visible and, in the dictionary only, whether
    // the map keys are added.
    public enum TypeEnum { Table, PivotTable, Chart, Map, Timeline }
    [NodePropertyDefinitionAttribute]
    [CategoryAttribute("Output")]
    public TypeEnum Type
    {
      get { return GetPropertyValue<TypeEnum>("Type"); }
      set { SetPropertyValue("Type", value); }
    }

    // Member names never contain spaces. The markup switch turns them into spaced labels such as
    // Stacked column 3D, while the dictionary keeps most of them as the bare names.
    public enum ChartTypeEnum { Column, Column3D, StackedColumn, StackedColumn3D, Bar, StackedBar, Area, StackedArea, Line, Timeline, Pie, Pie3D, Doughnut, Funnel, ColumnLine, Column3DLine }
    // Shown only for the Chart and Timeline types, according to IsVisibleProperty. The value is
    // still written by both generators whatever Type is selected.
    [BaseDesignerNodeVisibleResolverAttribute("OnParentChange:Type")]
    [NodePropertyDefinitionAttribute]
    [CategoryAttribute("Output")]
    public ChartTypeEnum ChartType
    {
      get { return GetPropertyValue<ChartTypeEnum>("ChartType"); }
      set { SetPropertyValue("ChartType", value); }
    }

    // Axis titles are escaped into the markup. In the dictionary they are added only when
    // non-empty, so an empty title leaves the XAxisTitle or YAxisTitle key out rather than storing
    // an empty string.
    [NodePropertyDefinitionAttribute]
    [CategoryAttribute("Output")]
    public string xAxisTitle
    {
      get { return GetPropertyValue<string>("xAxisTitle"); }
      set { SetPropertyValue("xAxisTitle", value); }
    }

    [NodePropertyDefinitionAttribute]
    [CategoryAttribute("Output")]
    public string yAxisTitle
    {
      get { return GetPropertyValue<string>("yAxisTitle"); }
      set { SetPropertyValue("yAxisTitle", value); }
    }

    // Both renderer properties share this enum, which is mapped by two helpers. The markup gets
    // AdobeFlashPlayer or JavaScript, and the dictionary gets flash or htmlandjs.
    public enum QueryRenderEnum { AdobeFlashPlayer, JavaScriptandHTML5 }
    [NodePropertyDefinitionAttribute]
    [CategoryAttribute("Output")]
    public QueryRenderEnum PreferredRendererForQueryViewerCharts
    {
      get { return GetPropertyValue<QueryRenderEnum>("PreferredRendererForQueryViewerCharts"); }
      set { SetPropertyValue("PreferredRendererForQueryViewerCharts", value); }
    }

    [NodePropertyDefinitionAttribute]
    [CategoryAttribute("Output")]
    public QueryRenderEnum PreferredRendererForQueryViewerPivotsAndTables
    {
      get { return GetPropertyValue<QueryRenderEnum>("PreferredRendererForQueryViewerPivotsAndTables"); }
      set { SetPropertyValue("PreferredRendererForQueryViewerPivotsAndTables", value); }
    }

    [NodePropertyDefinitionAttribute]
    [DefaultValueAttribute(true)]
    [CategoryAttribute("Output")]
    public bool Paging
    {
      get { return GetPropertyValue<bool>("Paging"); }
      set { SetPropertyValue("Paging", value); }
    }

    // Text checked by MeasureValidResolver. It is written in both forms regardless of Paging, so
    // with Paging off the default 10 is still sent.
    [NodePropertyDefinitionAttribute(ValidResolverType = typeof(MeasureValidResolver))]
    [DefaultValueAttribute("10")]
    [CategoryAttribute("Output")]
    public string PageSize
    {
      get { return GetPropertyValue<string>("PageSize"); }
      set { SetPropertyValue("PageSize", value); }
    }

    // Written as the member name via ToString in both forms.
    public enum XAxisLabelsEnum { VerticalLabels, DiagonalLabels, HorizontalLabels }
    [NodePropertyDefinitionAttribute]
    [CategoryAttribute("Output")]
    public XAxisLabelsEnum XAxisLabels
    {
      get { return GetPropertyValue<XAxisLabelsEnum>("XAxisLabels"); }
      set { SetPropertyValue("XAxisLabels", value); }
    }

    [NodePropertyDefinitionAttribute]
    [DefaultValueAttribute(true)]
    [CategoryAttribute("Output")]
    public bool ShowValues
    {
      get { return GetPropertyValue<bool>("ShowValues"); }
      set { SetPropertyValue("ShowValues", value); }
    }

    // Both forms map this to Columns or Rows under the key ShowDataLabelsIn.
    public enum ShowDataLabelsEnum { ColumnsArea, RowsArea }
     [NodePropertyDefinitionAttribute]
    [CategoryAttribute("Output")]
    public ShowDataLabelsEnum ShowDataLabels
    {
      get { return GetPropertyValue<ShowDataLabelsEnum>("ShowDataLabels"); }
      set { SetPropertyValue("ShowDataLabels", value); }
    }

    [NodePropertyDefinitionAttribute]
    [DefaultValueAttribute(true)]
    [CategoryAttribute("State management")]
    public bool RememberLayout
    {
      get { return GetPropertyValue<bool>("RememberLayout"); }
      set { SetPropertyValue("RememberLayout", value); }
    }

    // The default is given as a cast number rather than a member name. The map options appear in
    // the dictionary only when Type is Map, and the markup tag never includes them.
    [NodePropertyDefinitionAttribute]
    [DefaultValueAttribute((QueryObjectPropertiesObject.MapType_Enum)1)]
    [CategoryAttribute("Map options")]
    [BaseDesignerNodeVisibleResolverAttribute("Type")]
    public QueryObjectPropertiesObject.MapType_Enum MapType
    {
      get { return GetPropertyValue<QueryObjectPropertiesObject.MapType_Enum>("MapType"); }
      set { SetPropertyValue("MapType", value); }
    }

    [NodePropertyDefinitionAttribute]
    [DefaultValueAttribute((QueryObjectPropertiesObject.Region_Enum)2)]
    [CategoryAttribute("Map options")]
    [BaseDesignerNodeVisibleResolverAttribute("Type")]
    public QueryObjectPropertiesObject.Region_Enum Region
    {
      get { return GetPropertyValue<QueryObjectPropertiesObject.Region_Enum>("Region"); }
      set { SetPropertyValue("Region", value); }
    }

    // Visible and written only when Type is Map and Region is Country. The dictionary stores the
    // code returned by GetCountryCode, not the enum name.
    [NodePropertyDefinitionAttribute]
    [DefaultValueAttribute((QueryObjectPropertiesObject.Country_Enum)191)]
    [CategoryAttribute("Map options")]
    [BaseDesignerNodeVisibleResolverAttribute("Type:Region")]
    public QueryObjectPropertiesObject.Country_Enum Country
    {
      get { return GetPropertyValue<QueryObjectPropertiesObject.Country_Enum>("Country"); }
      set { SetPropertyValue("Country", value); }
    }

    // Counterpart of Country for Region Continent, but written as the enum member name.
    [NodePropertyDefinitionAttribute]
    [DefaultValueAttribute((QueryObjectPropertiesObject.Continent_Enum)4)]
    [CategoryAttribute("Map options")]
    [BaseDesignerNodeVisibleResolverAttribute("Type:Region")]
    public QueryObjectPropertiesObject.Continent_Enum Continent
    {
      get { return GetPropertyValue<QueryObjectPropertiesObject.Continent_Enum>("Continent"); }
      set { SetPropertyValue("Continent", value); }
    }

    // Produces one self-closing tag. Every attribute fragment carries its own trailing space, so
    // the fragments join without extra separators.
    public string GetWebForm(WebFormPart webFormPart)
    {

      return string.Format("<gxQueryViewer {0} />", GetUserControlProperties(webFormPart));
    }

    // Builds the attribute list in a fixed order by appending name="value" fragments. Each getter
    // reads the property bag at call time, so the output reflects the current settings. Enum
    // settings go through switches or ToString, and booleans through explicit True or False text.
    private string GetUserControlProperties(WebFormPart webFormPart)
    {
      StringBuilder sb = new StringBuilder();

      // Free-text values (axis titles, refresh group and export header) are XML-escaped before
      // they are inserted into the tag.
      sb.AppendFormat("ControlName=\"{0}\" ", GetControlNameFromId("QueryViewer")); //BaseDesignerNode

      // Size and font values are copied as stored text; the only checking is MeasureValidResolver
      // on the properties themselves.
      sb.AppendFormat("Height=\"{0}\" ", Height);
      sb.AppendFormat("Width=\"{0}\" ", Width);

      sb.AppendFormat("FontFamily=\"{0}\" ", FontFamily);
      sb.AppendFormat("FontSize=\"{0}\" ", FontSize);

      sb.AppendFormat("FontColor=\"{0}\" ", FontColor.Name);

      sb.AppendFormat("XAxisTitle=\"{0}\" ", System.Security.SecurityElement.Escape(xAxisTitle));
      sb.AppendFormat("YAxisTitle=\"{0}\" ", System.Security.SecurityElement.Escape(yAxisTitle));
      sb.AppendFormat("AutoRefreshGroup=\"{0}\" ", System.Security.SecurityElement.Escape(AutoRefreshGroup));

      sb.AppendFormat("PageSize=\"{0}\" ", PageSize);
      sb.AppendFormat("ExportHeader=\"{0}\" ", System.Security.SecurityElement.Escape(ExportHeader));      
      sb.AppendFormat("HideMeasuresPropertiesBox=\"{0}\" ", HideMeasuresPropertiesBox ? "True" : "False");
      sb.AppendFormat("ExportToPDF=\"{0}\" ", ExportToPDF ? "True" : "False");
      sb.AppendFormat("UseCache=\"{0}\" ", UseCache ? "True" : "False");
      sb.AppendFormat("RememberLayout=\"{0}\" ", RememberLayout ? "True" : "False");

      sb.AppendFormat("DisableExpandCollapse=\"{0}\" ", DisableExpandCollapse ? "True" : "False");
      sb.AppendFormat("DisableColumnSort=\"{0}\" ", DisableColumnSort ? "True" : "False");
      sb.AppendFormat("ShowValues=\"{0}\" ", ShowValues ? "True" : "False");
      sb.AppendFormat("AutoResize=\"{0}\" ", AutoResize ? "True" : "False");
      sb.AppendFormat("Paging=\"{0}\" ", Paging ? "True" : "False");
      
      sb.AppendFormat("ExportToXML=\"{0}\" ", ExportToXML ? "True" : "False");
      sb.AppendFormat("ExportToHTML=\"{0}\" ", ExportToHTML ? "True" : "False");
      sb.AppendFormat("ExportToXLS=\"{0}\" ", ExportToXLS ? "True" : "False");
      sb.AppendFormat("ExportToXLSX=\"{0}\" ", ExportToXLSX ? "True" : "False");
      
      sb.AppendFormat("ShrinkToFit=\"{0}\" ", ShrinkToFit ? "True" : "False");

      // Object and ObjectName are written only when a query is bound. ObjectName is omitted when
      // the reference does not resolve in this model.
      if (this.Object != null)
      {
        // Object.ToString() supplies the reference text written to Object. The resolved KBObject
        // is needed only for its Name.
        KBObject theObject = Object.GetKBObject(webFormPart.Model);

        sb.AppendFormat("Object=\"{0}\" ", Object.ToString());
        if (theObject != null)
          sb.AppendFormat("ObjectName=\"{0}\" ", theObject.Name); 
      }

      // Event and axis data are bound to variables. "&amp;" is the escaped form of the "&"
      // variable prefix, while the abstract form uses a bare "&".
      sb.AppendFormat("Axes=\"&amp;{0}\" ", GetVariableNameFromId("Axes"));
      sb.AppendFormat("DragAndDropData=\"&amp;{0}\" ", GetVariableNameFromId("DragAndDropData"));
      sb.AppendFormat("FilterChangedData=\"&amp;{0}\" ", GetVariableNameFromId("FilterChangedData"));
      sb.AppendFormat("ItemClickData=\"&amp;{0}\" ", GetVariableNameFromId("ItemClickData"));
      sb.AppendFormat("ItemCollapseData=\"&amp;{0}\" ", GetVariableNameFromId("ItemCollapseData"));            
      sb.AppendFormat("ItemDoubleClickData=\"&amp;{0}\" ", GetVariableNameFromId("ItemDoubleClickData"));
      sb.AppendFormat("ItemExpandData=\"&amp;{0}\" ", GetVariableNameFromId("ItemExpandData"));
      sb.AppendFormat("Parameters=\"&amp;{0}\" ", GetVariableNameFromId("Parameters"));

      sb.AppendFormat("AllowChangeAxesOrder=\"{0}\" ", AllowChangeAxesOrder ? "True" : "False");

      sb.AppendFormat("ExportHeaderHeight=\"{0}\" ", ExportHeaderSize);

      sb.AppendFormat("XAxisLabels=\"{0}\" ", XAxisLabels.ToString());

      // There is no default branch, so an integer cast to ChartTypeEnum that matches no member
      // writes no ChartType attribute at all. The two combined types contain &amp; so that the
      // attribute value reads Column & Line once parsed.
      switch (ChartType)
      {
        case ChartTypeEnum.Column:
          sb.AppendFormat("ChartType=\"Column\" ");
          break;
        case ChartTypeEnum.Column3D:
          sb.AppendFormat("ChartType=\"Column 3D\" ");
          break;
        case ChartTypeEnum.StackedColumn:
          sb.AppendFormat("ChartType=\"Stacked column\" ");
          break;
        case ChartTypeEnum.StackedColumn3D:
          sb.AppendFormat("ChartType=\"Stacked column 3D\" ");
          break;
        case ChartTypeEnum.Bar:
          sb.AppendFormat("ChartType=\"Bar\" ");
          break;
        case ChartTypeEnum.StackedBar:
          sb.AppendFormat("ChartType=\"Stacked bar\" ");
          break;
        case ChartTypeEnum.Area:
          sb.AppendFormat("ChartType=\"Area\" ");
          break;
        case ChartTypeEnum.StackedArea:
          sb.AppendFormat("ChartType=\"Stacked area\" ");
          break;
        case ChartTypeEnum.Line:
          sb.AppendFormat("ChartType=\"Line\" ");
          break;
        case ChartTypeEnum.Timeline: // Case sensitive: "Timeline" is not the same as "TimeLine".
          sb.AppendFormat("ChartType=\"Timeline\" ");
          break;
        case ChartTypeEnum.Pie:
          sb.AppendFormat("ChartType=\"Pie\" ");
          break;
        case ChartTypeEnum.Pie3D:
          sb.AppendFormat("ChartType=\"Pie3D\" ");
          break;
        case ChartTypeEnum.Doughnut:
          sb.AppendFormat("ChartType=\"Doughnut\" ");
          break;
        case ChartTypeEnum.Funnel:
          sb.AppendFormat("ChartType=\"Funnel\" ");
          break;
        case ChartTypeEnum.ColumnLine:
          sb.AppendFormat("ChartType=\"Column &amp; Line\" ");
          break;
        case ChartTypeEnum.Column3DLine:
          sb.AppendFormat("ChartType=\"Column 3D &amp; Line\" ");
          break;
      }

      // The property is named AxesSelectors but the attribute is ShowAxesSelectors. As with
      // ChartType, an unmatched value writes no attribute.
      switch (AxesSelectors)
      {
        case AxesSelectorsEnum.BothSelectors:
          sb.AppendFormat("ShowAxesSelectors=\"All\" ");
          break;
        case AxesSelectorsEnum.OnlyValuesSelector:
          sb.AppendFormat("ShowAxesSelectors=\"Values only\" ");
          break;
        case AxesSelectorsEnum.OnlyFunctionTypeSelector:
          sb.AppendFormat("ShowAxesSelectors=\"Indicators only\" ");
          break;
        case AxesSelectorsEnum.NoneSelector:
          sb.AppendFormat("ShowAxesSelectors=\"None\" ");
          break;
      }

      // ShowDataLabels is written as ShowDataLabelsIn. An unmatched value again writes nothing.
      switch (ShowDataLabels)
      {
        case ShowDataLabelsEnum.ColumnsArea:
          sb.AppendFormat("ShowDataLabelsIn=\"Columns\" ");
          break;
        case ShowDataLabelsEnum.RowsArea:
          sb.AppendFormat("ShowDataLabelsIn=\"Rows\" ");
          break;
      }

      sb.AppendFormat("Type=\"{0}\" ", Type.ToString());

      // Both renderer attributes go through GetValueForQueryRenderEnumHTML, so JavaScriptandHTML5
      // is written as JavaScript.
      sb.AppendFormat("PreferredRendererForQueryViewerCharts=\"{0}\" ", GetValueForQueryRenderEnumHTML(PreferredRendererForQueryViewerCharts));
      sb.AppendFormat("PreferredRendererForQueryViewerPivotsAndTables=\"{0}\" ", GetValueForQueryRenderEnumHTML(PreferredRendererForQueryViewerPivotsAndTables));

      return sb.ToString();
    }

    // Uses the same control name as the markup and the control type QueryViewer, hands the
    // dictionary to WebLayoutHelper.UserControl, and returns its result unchanged.
    public string GetAbstractWebForm(WebFormPart webFormPart)
    {
      Dictionary<string, object> genericProperties = GetQueryPropertiesAbstract(webFormPart);

      return WebLayoutHelper.UserControl(FormDesignerPart.Model, GetControlNameFromId("QueryViewer"), "QueryViewer", genericProperties);
    }

    // Each key is added with Dictionary.Add, which throws on a duplicate, so a new key must not
    // repeat one already added on the same path. Each switch adds its key in only one branch.
    // Values are raw strings, not escaped as in the markup.
    private Dictionary<string, object> GetQueryPropertiesAbstract(WebFormPart webFormPart)
    {
      Dictionary<string, object> d = new Dictionary<string, object>();
      d.Add("Height", this.Height);
      d.Add("Width", this.Width);
      d.Add("FontFamily", this.FontFamily);
      d.Add("FontSize", this.FontSize);
      d.Add("FontColor", this.FontColor.Name);

      if (!String.IsNullOrEmpty(xAxisTitle)) d.Add("XAxisTitle", xAxisTitle);
      if (!String.IsNullOrEmpty(yAxisTitle)) d.Add("YAxisTitle", yAxisTitle);
      
      if (!String.IsNullOrEmpty(AutoRefreshGroup))
      {
        d.Add("AutoRefreshGroup", AutoRefreshGroup);
      }

      // PageSize and ExportHeader are always added, even when empty, unlike the titles and refresh
      // group above.
      d.Add("PageSize", this.PageSize);
      d.Add("ExportHeader", this.ExportHeader);
      // Booleans are stored as True or False strings rather than bool objects, matching the markup
      // text.
      d.Add("HideMeasuresPropertiesBox", this.HideMeasuresPropertiesBox ? "True" : "False");
      d.Add("ExportToPDF", this.ExportToPDF ? "True" : "False");
      d.Add("UseCache", this.UseCache ? "True" : "False");
      d.Add("RememberLayout", this.RememberLayout ? "True" : "False");

      d.Add("DisableExpandCollapse", this.DisableExpandCollapse ? "True" : "False");
      d.Add("DisableColumnSort", this.DisableColumnSort ? "True" : "False");
      d.Add("ShowValues", this.ShowValues ? "True" : "False");
      d.Add("AutoResize", this.AutoResize ? "True" : "False");
      d.Add("Paging", this.Paging ? "True" : "False");
      
      d.Add("ExportToXML", this.ExportToXML ? "True" : "False");
      d.Add("ExportToHTML", this.ExportToHTML ? "True" : "False");
      d.Add("ExportToXLS", this.ExportToXLS ? "True" : "False");
      d.Add("ExportToXLSX", this.ExportToXLSX ? "True" : "False");

      d.Add("ShrinkToFit", this.ShrinkToFit ? "True" : "False");
      d.Add("AllowChangeAxesOrder", this.AllowChangeAxesOrder ? "True" : "False");

      d.Add("ExportHeaderHeight", this.ExportHeaderSize);

      if (this.Object != null)
      {
        KBObject theObject = Object.GetKBObject(webFormPart.Model);

        d.Add("Object", Object.ToString());
        if (theObject != null)
          d.Add("ObjectName", theObject.Name); 
      }

      // Each event and axis key holds an ampersand followed by the name that GetVariableNameFromId
      // returns for the matching VariableDef id. Only the same eight ids used by the markup are
      // added.
      d.Add("Axes", string.Format("&{0}", GetVariableNameFromId("Axes")));
      d.Add("DragAndDropData", string.Format("&{0}", GetVariableNameFromId("DragAndDropData")));
      d.Add("FilterChangedData", string.Format("&{0}", GetVariableNameFromId("FilterChangedData")));
      d.Add("ItemClickData", string.Format("&{0}", GetVariableNameFromId("ItemClickData")));      
      d.Add("ItemCollapseData", string.Format("&{0}", GetVariableNameFromId("ItemCollapseData")));

      d.Add("ItemDoubleClickData", string.Format("&{0}", GetVariableNameFromId("ItemDoubleClickData")));
      d.Add("ItemExpandData", string.Format("&{0}", GetVariableNameFromId("ItemExpandData")));
      d.Add("Parameters", string.Format("&{0}", GetVariableNameFromId("Parameters")));
      
      // The abstract helper gives flash or htmlandjs instead of the markup labels.
      d.Add("PreferredRendererForQueryViewerCharts", GetValueForQueryRenderEnumAbstract(PreferredRendererForQueryViewerCharts));
      d.Add("PreferredRendererForQueryViewerPivotsAndTables", GetValueForQueryRenderEnumAbstract(PreferredRendererForQueryViewerPivotsAndTables));

      d.Add("XAxisLabels", XAxisLabels.ToString());
      
      // Abstract ChartType values are the enum names without spaces (e.g. "Column3D"). The two
      // combined types still carry the escaped "&amp;" text used in the markup, unlike the other
      // abstract values.
      switch (ChartType)
      {
        case ChartTypeEnum.Column:
          d.Add("ChartType", "Column");
          break;
        case ChartTypeEnum.Column3D:
          d.Add("ChartType", "Column3D");
          break;
        case ChartTypeEnum.StackedColumn:
          d.Add("ChartType", "StackedColumn");
          break;
        case ChartTypeEnum.StackedColumn3D:
          d.Add("ChartType", "StackedColumn3D");
          break;
        case ChartTypeEnum.Bar:
          d.Add("ChartType", "Bar");
          break;
        case ChartTypeEnum.StackedBar:
          d.Add("ChartType", "StackedBar");
          break;
        case ChartTypeEnum.Area:
          d.Add("ChartType", "Area");
          break;
        case ChartTypeEnum.StackedArea:
          d.Add("ChartType", "StackedArea");
          break;
        case ChartTypeEnum.Line:
          d.Add("ChartType", "Line");
          break;
        case ChartTypeEnum.Timeline: // Case sensitive: "Timeline" is not the same as "TimeLine".
          d.Add("ChartType", "Timeline");
          break;
        case ChartTypeEnum.Pie:
          d.Add("ChartType", "Pie");
          break;
        case ChartTypeEnum.Pie3D:
          d.Add("ChartType", "Pie3D");
          break;
        case ChartTypeEnum.Doughnut:
          d.Add("ChartType", "Doughnut");
          break;
        case ChartTypeEnum.Funnel:
          d.Add("ChartType", "Funnel");
          break;
        case ChartTypeEnum.ColumnLine:
          d.Add("ChartType", "Column &amp; Line");
          break;
        case ChartTypeEnum.Column3DLine:
          d.Add("ChartType", "Column 3D &amp; Line");
          break;
      }

      // Abstract values are the enum member names, such as OnlyFunctionTypeSelector, not the
      // labels used in the markup.
      switch (AxesSelectors)
      {
        case AxesSelectorsEnum.BothSelectors:
          d.Add("ShowAxesSelectors", "BothSelectors");
          break;
        case AxesSelectorsEnum.OnlyValuesSelector:
          d.Add("ShowAxesSelectors", "OnlyValuesSelector");
          break;
        case AxesSelectorsEnum.OnlyFunctionTypeSelector:
          d.Add("ShowAxesSelectors", "OnlyFunctionTypeSelector");
          break;
        case AxesSelectorsEnum.NoneSelector:
          d.Add("ShowAxesSelectors", "NoneSelector");
          break;
      }

      switch (ShowDataLabels)
      {
        case ShowDataLabelsEnum.ColumnsArea:
          d.Add("ShowDataLabelsIn", "Columns");
          break;
        case ShowDataLabelsEnum.RowsArea:
          d.Add("ShowDataLabelsIn", "Rows");
          break;
      }

      d.Add("Type", this.Type.ToString());

      // Map keys are added only when Type is Map. Region decides which extra key follows:
      // Continent adds the continent name, Country adds the code from GetCountryCode, and any
      // other region adds neither.
      if (Type == TypeEnum.Map)
      {
        d.Add("MapType", this.MapType.ToString());
        d.Add("Region", this.Region.ToString());
        if (Region == QueryObjectPropertiesObject.Region_Enum.Continent)
        {
          d.Add("Continent", this.Continent.ToString());
        }
        else if (Region == QueryObjectPropertiesObject.Region_Enum.Country)
        {
          // If GetCountryCode finds no matching constant it returns null, and the Country key is
          // still added with a null value.
          d.Add("Country", this.GetCountryCode(Country));
        }
      }
      
      return d;
    }


    // Uses reflection to find the public static field of Country_Values whose name equals the enum
    // member's name. IsLiteral true with IsInitOnly false selects constants rather than static
    // readonly fields. The method reads that field's string value and removes "id_". For example,
    // a constant named like the member with value "id_xy" returns "xy". Replace removes every
    // occurrence of "id_", not only a leading one.
    private string GetCountryCode(QueryObjectPropertiesObject.Country_Enum countryEnum)
    {
      string name = typeof(QueryObjectPropertiesObject.Country_Values).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static)
      .Where(x => x.IsLiteral && !x.IsInitOnly && x.Name == countryEnum.ToString())
      .Select(x => x.GetValue(null))
      .Cast<string>()
      .FirstOrDefault();

      // A null name means no constant carries the enum member's name.
      if (name != null)
        return name.Replace("id_", "");
      else
        return null;
    }

    // Any value other than AdobeFlashPlayer, including JavaScriptandHTML5 and undefined casts,
    // maps to htmlandjs.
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

    // Same split as the abstract helper but with the markup labels. The default branch covers
    // every non-Flash value.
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

    // Explicit interface implementation that forwards to the private iterator, so outside callers
    // reach it only through IVariablesGenerator.
    IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varParts)
    {
      return this.GetVariables(varParts);
    }
    
    #region IVariablesGenerator Members

    // Lazy iterator, so nothing runs until the result is enumerated. parts.KBObject must be a
    // WebPanel; otherwise webPanel is null and the first step throws a NullReferenceException when
    // reading its Variables. Each step creates a Variable against the panel's variable collection,
    // lets DataType.ParseInto type it from the named type, and pairs it with the id of one
    // VariableDef attribute.
    IEnumerable<FormVariable> GetVariables(VariablesPart parts)
    {

      WebPanel webPanel = parts.KBObject as WebPanel;
      Variable variable;

      // A new Variable is created for every yield, so no two returned FormVariables share one
      // Variable object.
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
      // Axis and Parameter take dotted type names under QueryViewerAxes and QueryViewerParameters.
      // These two ids are not bound in either generated form.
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
        #region INodeIsVisibleProperty Members

    // Returns true for any property not listed, so only chart and map options can be hidden.
    // ChartType reads Type from the passed property bag, while the map cases read this node's own
    // Type and Region. For example, Type Map with Region Continent shows MapType, Region and
    // Continent but hides Country and ChartType.
    public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
    {
      switch (propertyName)
      {
        case "ChartType":
          // Three of the five TypeEnum members are excluded, so ChartType is visible only when
          // Type is Chart or Timeline.
          return (propertyBag.GetPropertyValue<TypeEnum>("Type") != TypeEnum.PivotTable && propertyBag.GetPropertyValue<TypeEnum>("Type") != TypeEnum.Table && propertyBag.GetPropertyValue<TypeEnum>("Type") != TypeEnum.Map);
        case "MapType":
          return Type == TypeEnum.Map ? true : false;
        case "Region":
          return Type == TypeEnum.Map ? true : false;
        case "Country":
          // Nested conditionals: true only when Type is Map and Region is Country, and false for
          // every other combination.
          return Type == TypeEnum.Map ? Region == QueryObjectPropertiesObject.Region_Enum.Country ? true : false : false;
        case "Continent":
          return Type == TypeEnum.Map ? Region == QueryObjectPropertiesObject.Region_Enum.Continent ? true : false : false;
      }

      return true;
    }
    #endregion

    #region Help Helkp Page Id
    // Returns a fixed help page id for this node type.
    public override int GetHelpPageId()
    {
      return 20183;
    }
    #endregion Help Helkp Page Id
  }
}
