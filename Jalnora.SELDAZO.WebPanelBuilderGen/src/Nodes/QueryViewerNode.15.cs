/*
 * Defines the designer node for a query viewer control on a web panel, keeping its settings in the
 * node's property bag through GetPropertyValue and SetPropertyValue. The same settings feed two
 * outputs: GetWebForm writes a self-closing gxQueryViewer markup tag, and GetAbstractWebForm
 * builds a name-to-value dictionary that WebLayoutHelper.UserControl turns into the abstract
 * layout. Control and variable names come from the ControlDef and VariableDef attributes, whose
 * patterns embed {InternalName}, so both outputs and GetVariables agree on names such as
 * "Q1_Axes". GetVariables declares the typed form variables that the event-data attributes bind
 * to, and IsVisibleProperty hides map and chart options that do not apply to the chosen output
 * Type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Drawing.Design;
using System.ComponentModel;
using System.Drawing;

using Artech.Udm.Framework;
using Artech.Udm.Framework.Design;
using Artech.Udm.Framework.Attributes;

using Artech.Architecture.UI.Framework.Services;

using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Design;

using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Properties;
using static Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject;

using Artech.GXplorer.Common.Objects;

using msc = Jalnora.SELDAZO.Common;
using MSCommon = Artech.Genexus.Common.Helpers;

using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Objects;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
  [NodeDefinition("QueryViewer", false, "LanviRa.Resources.Icons, QueryViewer", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]

  [ControlDef("QueryViewer", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Visible, "QueryViewer_{InternalName}")]

  [VariableDef("Axis", VariableVisibilityType_Enum.Visible, "{InternalName}_Axis")]
  [VariableDef("Axes", VariableVisibilityType_Enum.Visible, "{InternalName}_Axes")]
  [VariableDef("DragAndDropData", VariableVisibilityType_Enum.Visible, "{InternalName}_DragAndDropData")]
  [VariableDef("Parameter", VariableVisibilityType_Enum.Visible, "{InternalName}_Parameter")]
  [VariableDef("Parameters", VariableVisibilityType_Enum.Visible, "{InternalName}_Parameters")]
  [VariableDef("FilterChangedData", VariableVisibilityType_Enum.Visible, "{InternalName}_FilterChangedData")]

  [VariableDef("ItemClickData", VariableVisibilityType_Enum.Visible, "{InternalName}_ItemClickData")]
  [VariableDef("ItemCollapseData", VariableVisibilityType_Enum.Visible, "{InternalName}_ItemCollapseData")]
  [VariableDef("ItemDoubleClickData", VariableVisibilityType_Enum.Visible, "{InternalName}_ItemDoubleClickData")]
  [VariableDef("ItemExpandData", VariableVisibilityType_Enum.Visible, "{InternalName}_ItemExpandData")]

  public partial class QueryViewerNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, INodeIsVisibleProperty
  {
    /// <summary>
    /// Once InternalName is set it becomes the designer caption; an empty or null InternalName
    /// falls back to the base caption.
    /// </summary>
    public override string InternalCaption
    {
      get
      {
        if (!string.IsNullOrEmpty(this.InternalName))
          return this.InternalName;

        return base.InternalCaption;
      }
    }
    
    #region Propiedades

    /// <summary>
    /// Reference to the query object the viewer displays, restricted to QueryObject by the
    /// reference settings. When it is null, both generators leave out the Object and ObjectName
    /// attributes entirely.
    /// </summary>
    [NodePropertyDefinition]
    [Category("Data Bindings")]
    [KBObjectReferenceSettings(typeof(QueryObject))]
    [DefaultValue("")]
    public KBObjectReference Object
    {
      get { return base.GetPropertyValue<KBObjectReference>("Object"); }
      set { SetPropertyValue("Object", value); }
    }

    /// <summary>
    /// Written as "True" or "False" under the same name in both the markup and the abstract
    /// dictionary, like the other boolean settings below.
    /// </summary>
    [NodePropertyDefinition]
    [Category("Data Bindings")]
    [DefaultValue("false")]
    public bool UseCache
    {
      get { return base.GetPropertyValue<bool>("UseCache"); }
      set { SetPropertyValue("UseCache", value); }
    }

    /// <summary>
    /// Written unconditionally into the markup, but added to the abstract dictionary only when it
    /// is not null or empty.
    /// </summary>
    [NodePropertyDefinition]
    [Category("General")]
    [DefaultValue("")]
    public string AutoRefreshGroup
    {
      get { return base.GetPropertyValue<string>("AutoRefreshGroup"); }
      set { SetPropertyValue("AutoRefreshGroup", value); }
    }

    /// <summary>
    /// Kept as a string so the MeasureValidResolver can check the entry; the text is copied
    /// unchanged into both outputs, so the default gives Width="580".
    /// </summary>
    [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
    [Category("Appearance")]
    [DefaultValue("580")]
    public string Width
    {
      get { return base.GetPropertyValue<string>("Width"); }
      set { SetPropertyValue("Width", value); }
    }

    /// <summary>
    /// Same handling as Width; the default gives Height="470".
    /// </summary>
    [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
    [Category("Appearance")]
    [DefaultValue("470")]
    public string Height
    {
      get { return base.GetPropertyValue<string>("Height"); }
      set { SetPropertyValue("Height", value); }
    }

    [NodePropertyDefinition]
    [Category("Appearance")]
    [DefaultValue("false")]
    public bool ShrinkToFit
    {
      get { return base.GetPropertyValue<bool>("ShrinkToFit"); }
      set { SetPropertyValue("ShrinkToFit", value); }
    }

    [NodePropertyDefinition]
    [Category("Appearance")]
    [DefaultValue("false")]
    public bool AutoResize
    {
      get { return base.GetPropertyValue<bool>("AutoResize"); }
      set { SetPropertyValue("AutoResize", value); }
    }

    [NodePropertyDefinition]
    [Category("Appearance")]
    [DefaultValue("false")]
    public bool HideMeasuresPropertiesBox
    {
      get { return base.GetPropertyValue<bool>("HideMeasuresPropertiesBox"); }
      set { SetPropertyValue("HideMeasuresPropertiesBox", value); }
    }

    /// <summary>
    /// Has no declared default. Each of its four values maps to a ShowAxesSelectors attribute: the
    /// markup uses display text such as "Values only", while the abstract dictionary uses the
    /// member name such as "OnlyValuesSelector".
    /// </summary>
    [NodePropertyDefinition]
    [Category("Appearance")]
    public AxesSelectorsEnum AxesSelectors
    {
      get { return base.GetPropertyValue<AxesSelectorsEnum>("AxesSelectors"); }
      set { SetPropertyValue("AxesSelectors", value); }
    }

    [NodePropertyDefinition]
    [Category("Appearance")]
    [DefaultValue("false")]
    public bool DisableExpandCollapse
    {
      get { return base.GetPropertyValue<bool>("DisableExpandCollapse"); }
      set { SetPropertyValue("DisableExpandCollapse", value); }
    }

    [NodePropertyDefinition]
    [Category("Appearance")]
    [DefaultValue("false")]
    public bool AllowChangeAxesOrder
    {
      get { return base.GetPropertyValue<bool>("AllowChangeAxesOrder"); }
      set { SetPropertyValue("AllowChangeAxesOrder", value); }
    }

    [NodePropertyDefinition]
    [Category("Appearance")]
    [DefaultValue("false")]
    public bool DisableColumnSort
    {
      get { return base.GetPropertyValue<bool>("DisableColumnSort"); }
      set { SetPropertyValue("DisableColumnSort", value); }
    }

		/// <summary>
		/// Copied as text into both outputs; a family name with spaces is written unchanged inside
		/// the quotes.
		/// </summary>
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

		/// <summary>
		/// Both outputs use Color.Name, so a named color gives its name, such as "Black", and a
		/// color built from ARGB values gives its hexadecimal ARGB string instead.
		/// </summary>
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

		/// <summary>
		/// Emitted under the attribute name ExportHeaderHeight in both outputs, not under its own
		/// property name.
		/// </summary>
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
    [Category("Export")]
    [DefaultValue("0")]
		public string ExportHeaderSize
		{
			get { return GetPropertyValue<string>("ExportHeaderSize"); }
			set { SetPropertyValue("ExportHeaderSize", value); }
		}

		/// <summary>
		/// The five ExportTo flags are independent and each defaults to true, so a new node emits
		/// all of them as "True".
		/// </summary>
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
    
    /// <summary>
    /// Drives visibility and output elsewhere: IsVisibleProperty hides ChartType for Table,
    /// PivotTable and Map, and the abstract dictionary gets the map settings only when this is Map.
    /// Its member name is emitted as the Type attribute.
    /// </summary>
    [NodePropertyDefinition]
    [Category("Output")]
    public TypeEnum Type
    {
      get { return base.GetPropertyValue<TypeEnum>("Type"); }
      set { SetPropertyValue("Type", value); }
    }

    /// <summary>
    /// Hidden by IsVisibleProperty when Type is Table, PivotTable or Map, but both generators still
    /// emit a ChartType attribute for it whenever its value is one of the listed cases.
    /// </summary>
    [NodePropertyDefinition]
    [BaseDesignerNodeVisibleResolver("OnParentChange:Type")]
    [Category("Output")]
    public ChartTypeEnum ChartType
    {
      get { return base.GetPropertyValue<ChartTypeEnum>("ChartType"); }
      set { SetPropertyValue("ChartType", value); }
    }

    //Map properties
    [NodePropertyDefinition]
    [BaseDesignerNodeVisibleResolver("Type")]
    [DefaultValue(MapType_Enum.MapBubble)]
    [Category("Map options")]
    public MapType_Enum MapType
    {
      // Map visualization style, defaulting to MapBubble. It is visible only when Type is Map and
      // is written only into the abstract dictionary, never into the markup tag.
      get { return this.GetPropertyValue<MapType_Enum>("MapType"); }
      set { this.SetPropertyValue("MapType", value); }
    }

    [NodePropertyDefinition]
    [BaseDesignerNodeVisibleResolver("Type")]
    [DefaultValue(Region_Enum.World)]
    [Category("Map options")]
    public Region_Enum Region
    {
      // Selects which sub-setting applies: Continent makes the Continent property relevant and
      // Country makes the Country property relevant. Any other region, such as the default World,
      // uses neither.
      get { return this.GetPropertyValue<Region_Enum>("Region"); }
      set { this.SetPropertyValue("Region", value); }
    }
    
    [NodePropertyDefinition]
    [BaseDesignerNodeVisibleResolver("Type:Region")]
    [DefaultValue(Country_Enum.Australia)]
    [Category("Map options")]
    public Country_Enum Country
    {
      // Visible only when Type is Map and Region is Country. In the abstract dictionary it is
      // written as a code from GetCountryCode, not as the enum name.
      get { return this.GetPropertyValue<Country_Enum>("Country"); }
      set { this.SetPropertyValue("Country", value); }
    }
    
    [NodePropertyDefinition]
    [BaseDesignerNodeVisibleResolver("Type:Region")]
    [DefaultValue(Continent_Enum.SouthAmerica)]
    [Category("Map options")]
    public Continent_Enum Continent
    {
      // Visible only when Type is Map and Region is Continent. In the abstract dictionary it is
      // written as the enum member name.
      get { return this.GetPropertyValue<Continent_Enum>("Continent"); }
      set { this.SetPropertyValue("Continent", value); }
    }

    [NodePropertyDefinition]
    [Category("Output")]
    public string xAxisTitle
    {
      // The markup always writes XAxisTitle, which comes out empty when the value is null or
      // empty, while the abstract dictionary leaves the key out in that case. yAxisTitle follows
      // the same rule.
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

    [NodePropertyDefinition]
    [Category("Output")]
    public QueryRenderEnum PreferredRendererForQueryViewerCharts
    {
      // The markup writes the renderer as its enum name, and the abstract dictionary writes it as
      // the token "flash" or "htmlandjs". The pivots-and-tables property below is handled the same
      // way.
      get { return base.GetPropertyValue<QueryRenderEnum>("PreferredRendererForQueryViewerCharts"); }
      set { SetPropertyValue("PreferredRendererForQueryViewerCharts", value); }
    }

    [NodePropertyDefinition]
    [Category("Output")]
    public QueryRenderEnum PreferredRendererForQueryViewerPivotsAndTables
    {
      get { return base.GetPropertyValue<QueryRenderEnum>("PreferredRendererForQueryViewerPivotsAndTables"); }
      set { SetPropertyValue("PreferredRendererForQueryViewerPivotsAndTables", value); }
    }

    [NodePropertyDefinition]
    [Category("Output")]
    [DefaultValue(true)]
    public bool Paging
    {
      get { return base.GetPropertyValue<bool>("Paging"); }
      set { SetPropertyValue("Paging", value); }
    }

    [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
    [Category("Output")]
    [DefaultValue("10")]
    public string PageSize
    {
      // A string checked by MeasureValidResolver and emitted unchanged in both outputs, so the
      // default gives PageSize="10" whether or not Paging is on.
      get { return base.GetPropertyValue<string>("PageSize"); }
      set { SetPropertyValue("PageSize", value); }
    }

    [NodePropertyDefinition]
    [Category("Output")]
    public XAxisLabelsEnum XAxisLabels
    {
      get { return base.GetPropertyValue<XAxisLabelsEnum>("XAxisLabels"); }
      set { SetPropertyValue("XAxisLabels", value); }
    }

    [NodePropertyDefinition]
    [Category("Output")]
    [DefaultValue(true)]
    public bool ShowValues
    {
      get { return base.GetPropertyValue<bool>("ShowValues"); }
      set { SetPropertyValue("ShowValues", value); }
    }

    [NodePropertyDefinition]
    [Category("Output")]
    public ShowDataLabelsEnum ShowDataLabels
    {
      // Only ColumnsArea and RowsArea produce a ShowDataLabelsIn attribute, as "Columns" or
      // "Rows"; any other value emits nothing in either output.
      get { return base.GetPropertyValue<ShowDataLabelsEnum>("ShowDataLabels"); }
      set { SetPropertyValue("ShowDataLabels", value); }
    }

    [NodePropertyDefinition]
    [Category("State management")]
    [DefaultValue(true)]
    public bool RememberLayout
    {
      get { return base.GetPropertyValue<bool>("RememberLayout"); }
      set { SetPropertyValue("RememberLayout", value); }
    }
    
    #endregion

    #region Metodo GetWebForm

    /// <summary>
    /// Wraps the attribute string in a self-closing tag. Because every attribute ends with a space,
    /// the result looks like &lt;gxQueryViewer ControlName="QueryViewer_Q1" Height="470" ... /&gt;.
    /// </summary>
    public string GetWebForm(WebFormPart webFormPart)
    {
      string userCtrlProperties = this.GetUserControlProperties(webFormPart);
      return string.Format("<gxQueryViewer {0} />", userCtrlProperties);
    }

    /// <summary>
    /// Builds the tag's attributes in a fixed order, each written as Name="value" with a trailing
    /// space. Booleans are written as the literals "True" and "False", and enum-backed settings go
    /// through switches that map to display text.
    /// </summary>
    private string GetUserControlProperties(WebFormPart webFormPart)
    {
      StringBuilder properties = new StringBuilder();

      // "QueryViewer" is the id declared by the ControlDef attribute on the class, whose pattern
      // gives names such as QueryViewer_Q1.
      properties.AppendFormat("ControlName=\"{0}\" ", this.GetControlNameFromId("QueryViewer"));

      properties.AppendFormat("Height=\"{0}\" ", Height);
      properties.AppendFormat("Width=\"{0}\" ", Width);
      properties.AppendFormat("FontFamily=\"{0}\" ", FontFamily);
      properties.AppendFormat("FontSize=\"{0}\" ", FontSize);
      properties.AppendFormat("FontColor=\"{0}\" ", FontColor.Name);
      properties.AppendFormat("XAxisTitle=\"{0}\" ", xAxisTitle);
      properties.AppendFormat("YAxisTitle=\"{0}\" ", yAxisTitle);
      properties.AppendFormat("AutoRefreshGroup=\"{0}\" ", AutoRefreshGroup);
      properties.AppendFormat("PageSize=\"{0}\" ", PageSize);
      properties.AppendFormat("ExportHeader=\"{0}\" ", ExportHeader);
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

      // Object and ObjectName are only emitted when a query is referenced. ObjectName is left
      // out when the referenced object is not in the model.
      if (Object != null)
      {
        // The reference is resolved against the model of the form part being generated, so
        // ObjectName reflects the query's current name in that model.
        KBObject objReference = Object.GetKBObject(webFormPart.Model);
        properties.AppendFormat("Object=\"{0}\" ", Object.ToString());
        if (objReference != null)
          properties.AppendFormat("ObjectName=\"{0}\" ", objReference.Name);
      }

      // Event-data attributes bind to form variables. In markup the variable prefix "&" has to be
      // written as "&amp;"; the abstract layout uses a bare "&". The names come from the
      // VariableDef attributes on the class, so an InternalName of "Q1" gives "&amp;Q1_Axes".
      properties.AppendFormat("Axes=\"&amp;{0}\" ", this.GetVariableNameFromId("Axes"));
      // Only the collection variables and the event-data variables are bound here. The singular
      // Axis and Parameter variables that GetVariables declares have no attribute in the tag.
      properties.AppendFormat("DragAndDropData=\"&amp;{0}\" ", this.GetVariableNameFromId("DragAndDropData"));
      properties.AppendFormat("FilterChangedData=\"&amp;{0}\" ", this.GetVariableNameFromId("FilterChangedData"));
      properties.AppendFormat("ItemClickData=\"&amp;{0}\" ", this.GetVariableNameFromId("ItemClickData"));
      properties.AppendFormat("ItemCollapseData=\"&amp;{0}\" ", this.GetVariableNameFromId("ItemCollapseData"));
      properties.AppendFormat("ItemDoubleClickData=\"&amp;{0}\" ", this.GetVariableNameFromId("ItemDoubleClickData"));
      properties.AppendFormat("ItemExpandData=\"&amp;{0}\" ", this.GetVariableNameFromId("ItemExpandData"));
      properties.AppendFormat("Parameters=\"&amp;{0}\" ", this.GetVariableNameFromId("Parameters"));

      properties.AppendFormat("AllowChangeAxesOrder=\"{0}\" ", AllowChangeAxesOrder ? "True" : "False");
      properties.AppendFormat("ExportHeaderHeight=\"{0}\" ", ExportHeaderSize);
      // Emitted as the enum member name with no mapping, unlike ChartType and AxesSelectors.
      properties.AppendFormat("XAxisLabels=\"{0}\" ", XAxisLabels.ToString());

      // The markup uses display text with spaces, so StackedColumn3D becomes ChartType="Stacked
      // column 3D". The combined types write "&amp;" so the attribute stays valid markup. A value
      // with no case here adds no ChartType attribute.
      switch (ChartType)
      {
        case ChartTypeEnum.Column:
          properties.Append("ChartType=\"Column\" ");
          break;
        case ChartTypeEnum.Column3D:
          properties.Append("ChartType=\"Column 3D\" ");
          break;
        case ChartTypeEnum.StackedColumn:
          properties.Append("ChartType=\"Stacked column\" ");
          break;
        case ChartTypeEnum.StackedColumn3D:
          properties.Append("ChartType=\"Stacked column 3D\" ");
          break;
        case ChartTypeEnum.Bar:
          properties.Append("ChartType=\"Bar\" ");
          break;
        case ChartTypeEnum.StackedBar:
          properties.Append("ChartType=\"Stacked bar\" ");
          break;
        case ChartTypeEnum.Area:
          properties.Append("ChartType=\"Area\" ");
          break;
        case ChartTypeEnum.StackedArea:
          properties.Append("ChartType=\"Stacked area\" ");
          break;
        case ChartTypeEnum.Line:
          properties.Append("ChartType=\"Line\" ");
          break;
        case ChartTypeEnum.Timeline:
          properties.Append("ChartType=\"Timeline\" ");
          break;
        case ChartTypeEnum.Pie:
          properties.Append("ChartType=\"Pie\" ");
          break;
        case ChartTypeEnum.Pie3D:
          properties.Append("ChartType=\"Pie3D\" ");
          break;
        case ChartTypeEnum.Doughnut:
          properties.Append("ChartType=\"Doughnut\" ");
          break;
        case ChartTypeEnum.Funnel:
          properties.Append("ChartType=\"Funnel\" ");
          break;
        case ChartTypeEnum.ColumnLine:
          properties.Append("ChartType=\"Column &amp; Line\" ");
          break;
        case ChartTypeEnum.Column3DLine:
          properties.Append("ChartType=\"Column 3D &amp; Line\" ");
          break;
      }

      // Markup wording differs from the member names: BothSelectors becomes "All" and
      // OnlyFunctionTypeSelector becomes "Indicators only".
      switch (AxesSelectors)
      {
        case AxesSelectorsEnum.BothSelectors:
          properties.Append("ShowAxesSelectors=\"All\" ");
          break;
        case AxesSelectorsEnum.OnlyValuesSelector:
          properties.Append("ShowAxesSelectors=\"Values only\" ");
          break;
        case AxesSelectorsEnum.OnlyFunctionTypeSelector:
          properties.Append("ShowAxesSelectors=\"Indicators only\" ");
          break;
        case AxesSelectorsEnum.NoneSelector:
          properties.Append("ShowAxesSelectors=\"None\" ");
          break;
      }

      switch (ShowDataLabels)
      {
        case ShowDataLabelsEnum.ColumnsArea:
          properties.Append("ShowDataLabelsIn=\"Columns\" ");
          break;
        case ShowDataLabelsEnum.RowsArea:
          properties.Append("ShowDataLabelsIn=\"Rows\" ");
          break;
      }

      // The markup path writes no map settings; MapType, Region, Continent and Country appear only
      // in the abstract dictionary.
      properties.AppendFormat("Type=\"{0}\" ", Type.ToString());
      properties.AppendFormat("PreferredRendererForQueryViewerCharts=\"{0}\" ", GetValueForQueryRenderEnumHTML(this.PreferredRendererForQueryViewerCharts));
      properties.AppendFormat("PreferredRendererForQueryViewerPivotsAndTables=\"{0}\" ", GetValueForQueryRenderEnumHTML(this.PreferredRendererForQueryViewerPivotsAndTables));

      return properties.ToString();
    }
    #endregion

    #region GetAbstractUserControl

    /// <summary>
    /// Builds the abstract form of the same control through the dictionary. The model passed to the
    /// helper is taken from FormDesignerPart, while the query reference inside the dictionary is
    /// resolved against webFormPart.Model.
    /// </summary>
    public string GetAbstractWebForm(WebFormPart webFormPart)
    {
      Dictionary<string, object> views = this.GetQueryPropertiesAbstract(webFormPart);
      return msc.Helpers.WebLayoutHelper.UserControl(this.FormDesignerPart.Model, (string)this.GetControlNameFromId("QueryViewer"), "QueryViewer", views);
    }

    /// <summary>
    /// Dictionary.Add throws on a duplicate key, so each key may be added at most once along any
    /// path through this method. Unlike the markup, empty axis titles and an empty AutoRefreshGroup
    /// are left out here.
    /// </summary>
    private Dictionary<string, object> GetQueryPropertiesAbstract(WebFormPart webFormPart)
    {
      Dictionary<string, object> properties = new Dictionary<string, object>();

      properties.Add("Height", this.Height);
      properties.Add("Width", this.Width);
      properties.Add("FontFamily", this.FontFamily);
      properties.Add("FontSize", this.FontSize);
      properties.Add("FontColor", this.FontColor.Name);

      if (!string.IsNullOrEmpty(xAxisTitle))
        properties.Add("XAxisTitle", this.xAxisTitle);
      if (!string.IsNullOrEmpty(yAxisTitle))
        properties.Add("YAxisTitle", this.yAxisTitle);
      if (!string.IsNullOrEmpty(AutoRefreshGroup))
        properties.Add("AutoRefreshGroup", this.AutoRefreshGroup);

      properties.Add("PageSize", this.PageSize);

      properties.Add("ExportHeader", this.ExportHeader);

      properties.Add("HideMeasuresPropertiesBox", this.HideMeasuresPropertiesBox ? "True" : "False");
      properties.Add("ExportToPDF", this.ExportToPDF ? "True" : "False");

      properties.Add("UseCache", this.UseCache ? "True" : "False");
      properties.Add("RememberLayout", this.RememberLayout ? "True" : "False");
      properties.Add("DisableExpandCollapse", this.DisableExpandCollapse ? "True" : "False");
      properties.Add("DisableColumnSort", this.DisableColumnSort ? "True" : "False");
      properties.Add("ShowValues", this.ShowValues ? "True" : "False");
      properties.Add("AutoResize", this.AutoResize ? "True" : "False");
      properties.Add("Paging", this.Paging ? "True" : "False");
      properties.Add("ExportToXML", this.ExportToXML ? "True" : "False");
      properties.Add("ExportToHTML", this.ExportToHTML ? "True" : "False");
      properties.Add("ExportToXLS", this.ExportToXLS ? "True" : "False");
      properties.Add("ExportToXLSX", this.ExportToXLSX ? "True" : "False");
      properties.Add("ShrinkToFit", this.ShrinkToFit ? "True" : "False");
      properties.Add("AllowChangeAxesOrder", this.AllowChangeAxesOrder ? "True" : "False");
      properties.Add("ExportHeaderHeight", this.ExportHeaderSize);

      // Same rule as the markup: Object is added only when a reference is set, and ObjectName only
      // when that reference resolves in the model.
      if (this.Object != null)
      {
        KBObject objReference = Object.GetKBObject(webFormPart.Model);
        properties.Add("Object", this.Object.ToString());
        if (objReference != null)
          properties.Add("ObjectName", objReference.Name);
      }

      // The abstract layout takes a bare "&" before the variable name, so an InternalName of "Q1"
      // gives "&Q1_Axes".
      properties.Add("Axes", string.Format("&{0}", this.GetVariableNameFromId("Axes")));
      properties.Add("DragAndDropData", string.Format("&{0}", this.GetVariableNameFromId("DragAndDropData")));
      properties.Add("FilterChangedData", string.Format("&{0}", this.GetVariableNameFromId("FilterChangedData")));
      properties.Add("ItemClickData", string.Format("&{0}", this.GetVariableNameFromId("ItemClickData")));
      properties.Add("ItemCollapseData", string.Format("&{0}", this.GetVariableNameFromId("ItemCollapseData")));
      properties.Add("ItemDoubleClickData", string.Format("&{0}", this.GetVariableNameFromId("ItemDoubleClickData")));
      properties.Add("ItemExpandData", string.Format("&{0}", this.GetVariableNameFromId("ItemExpandData")));
      properties.Add("Parameters", string.Format("&{0}", this.GetVariableNameFromId("Parameters")));

      // Any renderer other than AdobeFlashPlayer maps to "htmlandjs", so unknown values fall back
      // to the JavaScript renderer.
      properties.Add("PreferredRendererForQueryViewerCharts", GetValueForQueryRenderEnumAbstract(this.PreferredRendererForQueryViewerCharts));
      properties.Add("PreferredRendererForQueryViewerPivotsAndTables", GetValueForQueryRenderEnumAbstract(this.PreferredRendererForQueryViewerPivotsAndTables));

      properties.Add("XAxisLabels", XAxisLabels.ToString());

      // The abstract names are compact, so StackedColumn3D becomes "StackedColumn3D" rather than
      // the spaced markup text. A value with no case adds no ChartType key.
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
          // This string keeps the "&amp;" escape even though the other values in the dictionary
          // are unescaped. A change here must match what WebLayoutHelper.UserControl expects.
          properties.Add("ChartType", "Column &amp; Line");
          break;
        case ChartTypeEnum.Column3DLine:
          properties.Add("ChartType", "Column 3D &amp; Line");
          break;
      }

      // The abstract form uses the enum member names as they stand, unlike the display text used
      // in the markup.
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

      switch (ShowDataLabels)
      {
        case ShowDataLabelsEnum.ColumnsArea:
          properties.Add("ShowDataLabelsIn", "Columns");
          break;
        case ShowDataLabelsEnum.RowsArea:
          properties.Add("ShowDataLabelsIn", "Rows");
          break;
      }

      // Map settings are added only for the Map type. Continent is added only for a Continent
      // region and Country only for a Country region, so Region World yields just MapType and
      // Region. If GetCountryCode finds no match, the Country value stored is null.
      properties.Add("Type", this.Type.ToString());
      if (this.Type == TypeEnum.Map)
      {
        properties.Add("MapType", this.MapType.ToString());
        properties.Add("Region", this.Region.ToString());
        if (this.Region == Region_Enum.Continent)
          properties.Add("Continent", this.Continent.ToString());
        else if (this.Region == Region_Enum.Country)
          properties.Add("Country", GetCountryCode(this.Country));
      }
      return properties;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Looks up the public constant fields of Country_Values (IsLiteral and not IsInitOnly) whose
    /// field name equals the enum member name, then reads the first match. Every occurrence of
    /// "id_" is removed, so a value of the form "id_X" becomes "X". It returns null when no field
    /// matches, and each matching constant must be a string for the cast to succeed.
    /// </summary>
    string GetCountryCode(Country_Enum countryEnum)
    {
      System.Type type = typeof(Country_Values);
      string countryString = (string)type.GetFields()
        .Where(x => (x.IsLiteral && !x.IsInitOnly) && (x.Name == countryEnum.ToString()))
        .Select(x => x.GetValue(null))
        .FirstOrDefault();

      if (countryString != null)
        return countryString.Replace("id_", "");
      
      return null;
    }

    /// <summary>
    /// Maps the renderer to the abstract-layout token: only AdobeFlashPlayer gives "flash", and
    /// JavaScript or any other value gives "htmlandjs".
    /// </summary>
    private string GetValueForQueryRenderEnumAbstract(QueryRenderEnum render)
    {
      switch (render)
      {
        case QueryRenderEnum.AdobeFlashPlayer: return "flash";
        case QueryRenderEnum.JavaScript:
        default:
          return "htmlandjs";
      }
    }

    /// <summary>
    /// Maps the renderer to the markup value: only AdobeFlashPlayer gives "AdobeFlashPlayer", and
    /// everything else gives "JavaScript".
    /// </summary>
    private string GetValueForQueryRenderEnumHTML(QueryRenderEnum render)
    {
      switch (render)
      {
        case QueryRenderEnum.AdobeFlashPlayer: return "AdobeFlashPlayer";
        case QueryRenderEnum.JavaScript:
        default:
          return "JavaScript";
      }
    }

    #endregion

    #region IVariablesGenerator Members

    /// <summary>
    /// An iterator that yields ten form variables lazily, and nothing runs until the result is
    /// enumerated. The owning KBObject must be a WebPanel, because the as-cast gives null otherwise
    /// and the first step then fails when it reads Variables. Each yielded id matches a VariableDef
    /// id on the class, which gives the name pattern such as {InternalName}_Axes.
    /// </summary>
    IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varParts)
    {
        var webPanel = varParts.KBObject as WebPanel;

        // A new Variable is created before each ParseInto, so every FormVariable keeps its own
        // typed instance instead of all sharing the one last parsed.
        var variables = new Variable(webPanel.Variables);
        // ParseInto resolves the data type name in the web panel's model and applies it to the
        // variable; each event-data variable gets the matching QueryViewer data type.
        DataType.ParseInto(webPanel.Model, "QueryViewerDragAndDropData", variables);
        yield return new FormVariable(variables, "DragAndDropData");

        variables = new Variable(webPanel.Variables);
        DataType.ParseInto(webPanel.Model, "QueryViewerItemExpandData", variables);
        yield return new FormVariable(variables, "ItemExpandData");

        variables = new Variable(webPanel.Variables);
        DataType.ParseInto(webPanel.Model, "QueryViewerItemCollapseData", variables);
        yield return new FormVariable(variables, "ItemCollapseData");

        variables = new Variable(webPanel.Variables);
        DataType.ParseInto(webPanel.Model, "QueryViewerFilterChangedData", variables);
        yield return new FormVariable(variables, "FilterChangedData");

        variables = new Variable(webPanel.Variables);
        DataType.ParseInto(webPanel.Model, "QueryViewerItemClickData", variables);
        yield return new FormVariable(variables, "ItemClickData");

        variables = new Variable(webPanel.Variables);
        DataType.ParseInto(webPanel.Model, "QueryViewerItemDoubleClickData", variables);
        yield return new FormVariable(variables, "ItemDoubleClickData");

        variables = new Variable(webPanel.Variables);
        DataType.ParseInto(webPanel.Model, "QueryViewerAxes", variables);
        yield return new FormVariable(variables, "Axes");

        variables = new Variable(webPanel.Variables);
        // "QueryViewerAxes.Axis" names the item type of the QueryViewerAxes collection, giving the
        // singular Axis variable. Parameter below is derived the same way from
        // QueryViewerParameters.
        DataType.ParseInto(webPanel.Model, "QueryViewerAxes.Axis", variables);
        yield return new FormVariable(variables, "Axis");

        variables = new Variable(webPanel.Variables);
        DataType.ParseInto(webPanel.Model, "QueryViewerParameters", variables);
        yield return new FormVariable(variables, "Parameters");

        variables = new Variable(webPanel.Variables);
        DataType.ParseInto(webPanel.Model, "QueryViewerParameters.Parameter", variables);
        yield return new FormVariable(variables, "Parameter");
    }
    #endregion

    #region INodeIsVisibleProperty Members

    /// <summary>
    /// Map properties are judged from this node's own values, while ChartType reads Type from the
    /// supplied property bag. For example, with Type Map and Region World, Region and MapType are
    /// visible while Continent, Country and ChartType are hidden. Every other property name is
    /// visible.
    /// </summary>
    public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
    {
      if (propertyName == "Continent")
        return this.Region == Region_Enum.Continent && this.Type == TypeEnum.Map;
      else if (propertyName == "Country")
        return this.Region == Region_Enum.Country && this.Type == TypeEnum.Map;
      else if (propertyName == "Region")
        return this.Type == TypeEnum.Map;
      else if (propertyName == "MapType")
        return this.Type == TypeEnum.Map;
      else if (propertyName == "ChartType")
        return propertyBag.GetPropertyValue<TypeEnum>("Type") != TypeEnum.Table &&
               propertyBag.GetPropertyValue<TypeEnum>("Type") != TypeEnum.PivotTable &&
               propertyBag.GetPropertyValue<TypeEnum>("Type") != TypeEnum.Map;
      return true;
    }

    #endregion

    #region Overrides
    /// <summary>
    /// Returns a fixed help page id for this node.
    /// </summary>
    public override int GetHelpPageId()
    {
      return 20183;
    }

    #endregion
  }
}
