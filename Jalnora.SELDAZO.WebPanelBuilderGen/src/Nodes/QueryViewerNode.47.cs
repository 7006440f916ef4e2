/*
 * Describes a query viewer user control as a designer node and turns its settings into web panel
 * output. Each property reads and writes a named entry through GetPropertyValue and
 * SetPropertyValue, and the attributes on the class declare the control and ten panel variables,
 * each keyed by an id such as "Axes". GetWebForm builds a single gxQueryViewer tag as attribute
 * text, while GetAbstractWebForm collects the same settings into a dictionary and hands it to
 * WebLayoutHelper.UserControl. Both point their event-data entries at panel variables that
 * GetVariables creates under the same ids. IsVisibleProperty hides ChartType in the designer when
 * the output type is a pivot table or a plain table.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Security;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Artech.Genexus.Common.Types;
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
[VariableDef("ItemDoubleClickData", VariableVisibilityType.EvenWhenEmpty, "{InternalName}_ItemDoubleClickData")]
[VariableDef("Axes", VariableVisibilityType.EvenWhenEmpty, "{InternalName}_Axes")]
[VariableDef("ItemCollapseData", VariableVisibilityType.EvenWhenEmpty, "{InternalName}_ItemCollapseData")]
[VariableDef("ItemClickData", VariableVisibilityType.EvenWhenEmpty, "{InternalName}_ItemClickData")]
[ControlDef("QueryViewer", ControlType.UserControl, visibilityType: ControlVisibilityType.EvenWhenEmpty, name: "QueryViewer_{InternalName}")]
[NodeDefinition("QueryViewer", false, "LanviRa.Resources.Icons, QueryViewer", typeof(Icons),InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]

[VariableDef("Parameter", VariableVisibilityType.EvenWhenEmpty, "{InternalName}_Parameter")]
[VariableDef("Parameters", VariableVisibilityType.EvenWhenEmpty, "{InternalName}_Parameters")]
[VariableDef("Axis", VariableVisibilityType.EvenWhenEmpty, "{InternalName}_Axis")]
[VariableDef("FilterChangedData", VariableVisibilityType.EvenWhenEmpty, "{InternalName}_FilterChangedData")]
[VariableDef("DragAndDropData", VariableVisibilityType.EvenWhenEmpty, "{InternalName}_DragAndDropData")]
[VariableDef("ItemExpandData", VariableVisibilityType.EvenWhenEmpty, "{InternalName}_ItemExpandData")]
public partial class QueryViewerNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, INodeIsVisibleProperty
   {
      public override string InternalCaption
      {
         get  
         { 
            // Falls back to the base caption when InternalName is null or empty, so an unnamed
            // node still shows a caption; once a name such as Sales is set, that name is the
            // caption.
            if (string.IsNullOrEmpty(InternalName)) return base.InternalCaption; else return InternalName; 
         }
      }
       /// <summary>General/AutoRefreshGroup (type:string) </summary>
	  [NodePropertyDefinition]
	  [DefaultValue("")]
      [Category("General")]
      public string AutoRefreshGroup { get { return GetPropertyValue<string>("AutoRefreshGroup"); } set { SetPropertyValue("AutoRefreshGroup", value); } }
       /// <summary>Data Bindings/Object (type:KBObjectReference) </summary>
       /// <value>Query Name</value>
      [Category("Data Bindings")]
	  [KBObjectReferenceSettings(typeof(Jalnora.GXplorer.Common.Objects.QueryObject))]
	  [NodePropertyDefinition]
	  [DefaultValue("")]
      public KBObjectReference Object { get { return GetPropertyValue<KBObjectReference>("Object"); } set { SetPropertyValue("Object", value); } }
       /// <summary>Data Bindings/UseCache (type:bool) </summary>
      [Category("Data Bindings")]
	  [NodePropertyDefinition]
	  [DefaultValue("false")]
      public bool UseCache { get { return GetPropertyValue<bool>("UseCache"); } set { SetPropertyValue("UseCache", value); } }
       /// <summary>Appearance/ShrinkToFit (type:bool) </summary>
      [Category("Appearance")]
	  [NodePropertyDefinition]
	  [DefaultValue("false")]     
      public bool ShrinkToFit { get { return GetPropertyValue<bool>("ShrinkToFit"); } set { SetPropertyValue("ShrinkToFit", value); } }
       /// <summary>Appearance/AutoResize (type:bool) </summary>
      [Category("Appearance")]
	  [NodePropertyDefinition]
	  [DefaultValue("false")]     
      public bool AutoResize { get { return GetPropertyValue<bool>("AutoResize"); } set { SetPropertyValue("AutoResize", value); } }
       /// <summary>Appearance/Width (type:string) </summary>
      [Category("Appearance")]
	  [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
	  [DefaultValue("580")]
      public string Width { get { return GetPropertyValue<string>("Width"); } set { SetPropertyValue("Width", value); } }
       /// <summary>Appearance/Height (type:string) </summary>
      [Category("Appearance")]
	  [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
	  [DefaultValue("470")]
      public string Height { get { return GetPropertyValue<string>("Height"); } set { SetPropertyValue("Height", value); } }
       /// <summary>Appearance/HideMeasuresPropertiesBox (type:bool) </summary>
      [Category("Appearance")]
	  [NodePropertyDefinition]
	  [DefaultValue("false")]     
      public bool HideMeasuresPropertiesBox { get { return GetPropertyValue<bool>("HideMeasuresPropertiesBox"); } set { SetPropertyValue("HideMeasuresPropertiesBox", value); } }
       /// <summary>Appearance/AxesSelectors (type:enum) </summary>
      [Category("Appearance")]
      [NodePropertyDefinition] 
      public AxesSelectorsEnum AxesSelectors { get { return GetPropertyValue<AxesSelectorsEnum>("AxesSelectors"); } set { SetPropertyValue("AxesSelectors", value); } }
       /// <summary>Appearance/DisableExpandCollapse (type:bool) </summary>
      [Category("Appearance")]
	  [NodePropertyDefinition]
	  [DefaultValue("false")]     
      public bool DisableExpandCollapse { get { return GetPropertyValue<bool>("DisableExpandCollapse"); } set { SetPropertyValue("DisableExpandCollapse", value); } }
       /// <summary>Appearance/AllowChangeAxesOrder</summary>
      [Category("Appearance")]
	  [NodePropertyDefinition]
	  [DefaultValue("false")]     
      public bool AllowChangeAxesOrder { get { return GetPropertyValue<bool>("AllowChangeAxesOrder"); } set { SetPropertyValue("AllowChangeAxesOrder", value); } }
       /// <summary>Appearance/DisableColumnSort (type:bool) </summary>
      [Category("Appearance")]
	  [NodePropertyDefinition]
	  [DefaultValue("false")]     
      public bool DisableColumnSort { get { return GetPropertyValue<bool>("DisableColumnSort"); } set { SetPropertyValue("DisableColumnSort", value); } }
       /// <summary>Appearance/Font/FontFamily (type:string) </summary>
      [Category("Appearance/Font")]
	  [NodePropertyDefinition]
	  [DefaultValue("Verdana")]
      public string FontFamily { get { return GetPropertyValue<string>("FontFamily"); } set { SetPropertyValue("FontFamily", value); } }
       /// <summary>Appearance/Font/FontSize (type:string) </summary>
      [Category("Appearance/Font")]
	  [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
	  [DefaultValue("11")]
      public string FontSize { get { return GetPropertyValue<string>("FontSize"); } set { SetPropertyValue("FontSize", value); } }
       /// <summary>Appearance/Font/FontColor (type:Color) </summary>
      [Category("Appearance/Font")]
	  [NodePropertyDefinition]
	  [DefaultValue("Black")]
      public Color FontColor { get { return GetPropertyValue<Color>("FontColor"); } set { SetPropertyValue("FontColor", value); } }
       /// <summary>Export/ExportHeader (type:string) </summary>
      [Category("Export")]
	  [NodePropertyDefinition]
	  [DefaultValue("")]
      public string ExportHeader { get { return GetPropertyValue<string>("ExportHeader"); } set { SetPropertyValue("ExportHeader", value); } }
       /// <summary>Export/ExportHeaderSize (type:string) </summary>
      [Category("Export")]
	  [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
	  [DefaultValue("0")]     
      public string ExportHeaderSize { get { return GetPropertyValue<string>("ExportHeaderSize"); } set { SetPropertyValue("ExportHeaderSize", value); } }
       /// <summary>Export/ExportToXML (type:bool) </summary>
      [Category("Export")]
	  [NodePropertyDefinition]
	  [DefaultValue(true)]     
      public bool ExportToXML { get { return GetPropertyValue<bool>("ExportToXML"); } set { SetPropertyValue("ExportToXML", value); } }
       /// <summary>Export/ExportToHTML (type:bool) </summary>
      [Category("Export")]
	  [NodePropertyDefinition]
	  [DefaultValue(true)]     
      public bool ExportToHTML { get { return GetPropertyValue<bool>("ExportToHTML"); } set { SetPropertyValue("ExportToHTML", value); } }
       /// <summary>Export/ExportToXLS (type:bool) </summary>
      [Category("Export")]
	  [NodePropertyDefinition]
	  [DefaultValue(true)]     
      public bool ExportToXLS { get { return GetPropertyValue<bool>("ExportToXLS"); } set { SetPropertyValue("ExportToXLS", value); } }
       /// <summary>Export/ExportToXLSX (type:bool) </summary>
      [Category("Export")]
	  [NodePropertyDefinition]
	  [DefaultValue(true)]     
      public bool ExportToXLSX { get { return GetPropertyValue<bool>("ExportToXLSX"); } set { SetPropertyValue("ExportToXLSX", value); } }
       /// <summary>Export/ExportToPDF (type:bool) </summary>
      [Category("Export")]
	  [NodePropertyDefinition]
	  [DefaultValue(true)]     
      public bool ExportToPDF { get { return GetPropertyValue<bool>("ExportToPDF"); } set { SetPropertyValue("ExportToPDF", value); } }
       /// <summary>Output/Type (type:enum)</summary>
      [Category("Output")]
      [NodePropertyDefinition] 
      public TypeEnum Type { get { return GetPropertyValue<TypeEnum>("Type"); } set { SetPropertyValue("Type", value); } }
       /// <summary>Output/ChartType (type:enum)</summary>
      [Category("Output")]
      [NodePropertyDefinition] 
      [BaseDesignerNodeVisibleResolver("OnParentChange:Type")]
      public ChartTypeEnum ChartType { get { return GetPropertyValue<ChartTypeEnum>("ChartType"); } set { SetPropertyValue("ChartType", value); } }
       /// <summary>Output/xAxisTitle (type:string) </summary>
      [Category("Output")]
	  [NodePropertyDefinition]     
      public string xAxisTitle { get { return GetPropertyValue<string>("xAxisTitle"); } set { SetPropertyValue("xAxisTitle", value); } }
       /// <summary>Output/yAxisTitle (type:string) </summary>
      [Category("Output")]
	  [NodePropertyDefinition]     
      public string yAxisTitle { get { return GetPropertyValue<string>("yAxisTitle"); } set { SetPropertyValue("yAxisTitle", value); } }
       /// <summary>Output/PreferredRendererForQueryViewerCharts (type:enum) </summary>
      [Category("Output")]
      [NodePropertyDefinition] 
      public QueryRenderEnum PreferredRendererForQueryViewerCharts { get { return GetPropertyValue<QueryRenderEnum>("PreferredRendererForQueryViewerCharts"); } set { SetPropertyValue("PreferredRendererForQueryViewerCharts", value); } }
       /// <summary>Output/PreferredRendererForQueryViewerPivotsAndTables (type:enum) </summary>
      [Category("Output")]
      [NodePropertyDefinition] 
      public QueryRenderEnum PreferredRendererForQueryViewerPivotsAndTables { get { return GetPropertyValue<QueryRenderEnum>("PreferredRendererForQueryViewerPivotsAndTables"); } set { SetPropertyValue("PreferredRendererForQueryViewerPivotsAndTables", value); } }
       /// <summary>Output/Paging (type:bool) </summary>
      [Category("Output")]
	  [NodePropertyDefinition]
	  [DefaultValue(true)]     
      public bool Paging { get { return GetPropertyValue<bool>("Paging"); } set { SetPropertyValue("Paging", value); } }
       /// <summary>Output/PageSize (type:string) </summary>
      [Category("Output")]
	  [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
	  [DefaultValue("10")]
      public string PageSize { get { return GetPropertyValue<string>("PageSize"); } set { SetPropertyValue("PageSize", value); } }
       /// <summary>Output/XAxisLabels (type:enum) </summary>
      [Category("Output")]
      [NodePropertyDefinition] 
      public XAxisLabelsEnum XAxisLabels { get { return GetPropertyValue<XAxisLabelsEnum>("XAxisLabels"); } set { SetPropertyValue("XAxisLabels", value); } }
       /// <summary>Output/ShowValues (type:bool) </summary>
      [Category("Output")]
	  [NodePropertyDefinition]
	  [DefaultValue(true)]     
      public bool ShowValues { get { return GetPropertyValue<bool>("ShowValues"); } set { SetPropertyValue("ShowValues", value); } }
       /// <summary>Output/ShowDataLabels (type:enum) </summary>
      [Category("Output")]
      [NodePropertyDefinition] 
      public ShowDataLabelsEnum ShowDataLabels { get { return GetPropertyValue<ShowDataLabelsEnum>("ShowDataLabels"); } set { SetPropertyValue("ShowDataLabels", value); } }
       /// <summary>State management/RememberLayout (type:bool) </summary>
      [Category("State management")]
	  [NodePropertyDefinition]
	  [DefaultValue(true)]     
      public bool RememberLayout { get { return GetPropertyValue<bool>("RememberLayout"); } set { SetPropertyValue("RememberLayout", value); } }

      //projection/WebForm
	  
      public string GetWebForm( WebFormPart webFormPart)
      {
         // Wraps the attribute text from GetUserControlProperties in one self-closing
         // gxQueryViewer element, so the result looks like <gxQueryViewer ControlName="..."
         // Height="470" ... />.
         return string.Format("<gxQueryViewer {0} />", GetUserControlProperties(webFormPart));
      }

      /// <summary>
      /// Builds the attribute list in a fixed order: control name, sizes and font, text settings,
      /// boolean flags, the query reference, the event-data variables, then the enum-driven
      /// attributes. Every fragment is name="value" followed by one space, so a fragment can be
      /// added or moved without touching any separator.
      /// </summary>
      string GetUserControlProperties(WebFormPart webFormPart)
      {
         StringBuilder retVal = new StringBuilder();

         // The id passed here is the first argument of the ControlDef attribute on the class, and
         // GetAbstractWebForm passes the same id, so both projections name the control alike.
         retVal.AppendFormat("ControlName=\"{0}\" ", GetControlNameFromId("QueryViewer"));

         // The axis titles, export header and group name are XML-escaped before being written
         // into their attributes.
         retVal.AppendFormat("Height=\"{0}\" ", Height);
         // Width, Height, FontSize and PageSize are strings whose property definitions use
         // MeasureValidResolver, and they are written exactly as stored; with the declared
         // defaults this gives Width="580", Height="470", FontSize="11" and PageSize="10".
         retVal.AppendFormat("Width=\"{0}\" ", Width);
         retVal.AppendFormat("FontFamily=\"{0}\" ", FontFamily);
         retVal.AppendFormat("FontSize=\"{0}\" ", FontSize);
         // Color.Name gives the known name for a named color, such as Black for the default, and
         // the eight-digit hexadecimal ARGB value for any other color, for example ff336699 for an
         // opaque RGB(51, 102, 153).
         retVal.AppendFormat("FontColor=\"{0}\" ", FontColor.Name);
         // SecurityElement.Escape turns <, >, &, double quotes and apostrophes into entities, so a
         // title like Sales & Costs becomes Sales &amp; Costs and cannot close the attribute
         // early. A null title comes back null, and AppendFormat writes it as an empty value, so
         // XAxisTitle="" is still present.
         retVal.AppendFormat("XAxisTitle=\"{0}\" ", SecurityElement.Escape(xAxisTitle));
         retVal.AppendFormat("YAxisTitle=\"{0}\" ", SecurityElement.Escape(yAxisTitle));
         retVal.AppendFormat("AutoRefreshGroup=\"{0}\" ", SecurityElement.Escape(AutoRefreshGroup));
         retVal.AppendFormat("PageSize=\"{0}\" ", PageSize);
         retVal.AppendFormat("ExportHeader=\"{0}\" ", SecurityElement.Escape(ExportHeader));
         // Flags are spelled as the literals True and False. ExportToXML, ExportToHTML,
         // ExportToXLS, ExportToXLSX, ExportToPDF, Paging, ShowValues and RememberLayout carry
         // DefaultValue(true); the other flags written here carry DefaultValue("false").
         retVal.AppendFormat("HideMeasuresPropertiesBox=\"{0}\" ", HideMeasuresPropertiesBox ? "True" : "False");
         retVal.AppendFormat("ExportToPDF=\"{0}\" ", ExportToPDF ? "True" : "False");
         retVal.AppendFormat("UseCache=\"{0}\" ", UseCache ? "True" : "False");
         retVal.AppendFormat("RememberLayout=\"{0}\" ", RememberLayout ? "True" : "False");
         retVal.AppendFormat("DisableExpandCollapse=\"{0}\" ", DisableExpandCollapse ? "True" : "False");
         retVal.AppendFormat("DisableColumnSort=\"{0}\" ", DisableColumnSort ? "True" : "False");
         retVal.AppendFormat("ShowValues=\"{0}\" ", ShowValues ? "True" : "False");
         retVal.AppendFormat("AutoResize=\"{0}\" ", AutoResize ? "True" : "False");
         retVal.AppendFormat("Paging=\"{0}\" ", Paging ? "True" : "False");
         retVal.AppendFormat("ExportToXML=\"{0}\" ", ExportToXML ? "True" : "False");
         retVal.AppendFormat("ExportToHTML=\"{0}\" ", ExportToHTML ? "True" : "False");
         retVal.AppendFormat("ExportToXLS=\"{0}\" ", ExportToXLS ? "True" : "False");
         retVal.AppendFormat("ExportToXLSX=\"{0}\" ", ExportToXLSX ? "True" : "False");
         // ShrinkToFit closes the run of flags taken straight from properties;
         // AllowChangeAxesOrder is the one flag written later, after the event-data variables.
         retVal.AppendFormat("ShrinkToFit=\"{0}\" ", ShrinkToFit ? "True" : "False");

         // Object and ObjectName are written only when a query reference is set; an unset
         // reference produces neither attribute.
         if (Object != null)
         {
            // If GetKBObject returns null, for example because the query was deleted, ObjectName
            // is left out.
            KBObject obj = Object.GetKBObject(webFormPart.Model);
            // Object is written from the reference's own string form and ObjectName from the
            // resolved object's Name, and neither goes through SecurityElement.Escape.
            retVal.AppendFormat("Object=\"{0}\" ", Object);
            if (obj != null)
               retVal.AppendFormat("ObjectName=\"{0}\" ", obj.Name);
         }

         // The event-data attributes point at the panel variables declared by the VariableDef
         // attributes and by GetVariables. Here the ampersand that marks a variable has to be
         // written as &amp; because the text is XML attribute content. With InternalName Sales,
         // this gives Axes="&amp;Sales_Axes".
         retVal.AppendFormat("Axes=\"&amp;{0}\" ", GetVariableNameFromId("Axes"));
         retVal.AppendFormat("DragAndDropData=\"&amp;{0}\" ", GetVariableNameFromId("DragAndDropData"));
         retVal.AppendFormat("FilterChangedData=\"&amp;{0}\" ", GetVariableNameFromId("FilterChangedData"));
         retVal.AppendFormat("ItemClickData=\"&amp;{0}\" ", GetVariableNameFromId("ItemClickData"));
         retVal.AppendFormat("ItemCollapseData=\"&amp;{0}\" ", GetVariableNameFromId("ItemCollapseData"));
         retVal.AppendFormat("ItemDoubleClickData=\"&amp;{0}\" ", GetVariableNameFromId("ItemDoubleClickData"));
         retVal.AppendFormat("ItemExpandData=\"&amp;{0}\" ", GetVariableNameFromId("ItemExpandData"));
         // Only eight of the ten declared variables appear as attributes: Axis and Parameter are
         // declared on the class and created by GetVariables, but the tag never refers to them.
         retVal.AppendFormat("Parameters=\"&amp;{0}\" ", GetVariableNameFromId("Parameters"));

         retVal.AppendFormat("AllowChangeAxesOrder=\"{0}\" ", AllowChangeAxesOrder ? "True" : "False");
         // The property is ExportHeaderSize, but the attribute is named ExportHeaderHeight, in
         // both projections; renaming either side changes what the control receives.
         retVal.AppendFormat("ExportHeaderHeight=\"{0}\" ", ExportHeaderSize);

         // Enum ToString gives the member name, so the attribute carries the XAxisLabels
         // identifier exactly as declared in its enum, and renaming a member changes the output.
         retVal.AppendFormat("XAxisLabels=\"{0}\" ", XAxisLabels.ToString());

         // Chart type captions are the display strings the classic control expects, with spaces
         // and words such as "Stacked column". A value with no case here produces no ChartType
         // attribute at all. The two combined types carry a literal "&amp;" so that the tag stays
         // well-formed.
         switch (ChartType)
         {
            // Each case maps to a caption; for example ChartTypeEnum.StackedColumn3D is written as
            // ChartType="Stacked column 3D", while GetQueryPropertiesAbstract writes
            // StackedColumn3D for the same value. ChartType is written whatever Type holds, even
            // for PivotTable or Table, where IsVisibleProperty hides it in the designer.
            case ChartTypeEnum.Column:
               retVal.Append("ChartType=\"Column\" ");
               break;
            case ChartTypeEnum.Column3D:
               retVal.Append("ChartType=\"Column 3D\" ");
               break;
            case ChartTypeEnum.StackedColumn:
               retVal.Append("ChartType=\"Stacked column\" ");
               break;
            case ChartTypeEnum.StackedColumn3D:
               retVal.Append("ChartType=\"Stacked column 3D\" ");
               break;
            case ChartTypeEnum.Bar:
               retVal.Append("ChartType=\"Bar\" ");
               break;
            case ChartTypeEnum.StackedBar:
               retVal.Append("ChartType=\"Stacked bar\" ");
               break;
            case ChartTypeEnum.Area:
               retVal.Append("ChartType=\"Area\" ");
               break;
            case ChartTypeEnum.StackedArea:
               retVal.Append("ChartType=\"Stacked area\" ");
               break;
            case ChartTypeEnum.Line:
               retVal.Append("ChartType=\"Line\" ");
               break;
            case ChartTypeEnum.Timeline:
               retVal.Append("ChartType=\"Timeline\" ");
               break;
            case ChartTypeEnum.Pie:
               retVal.Append("ChartType=\"Pie\" ");
               break;
            case ChartTypeEnum.Pie3D:
               // Pie3D is the one three-dimensional caption written without a space, unlike
               // "Column 3D" and "Stacked column 3D".
               retVal.Append("ChartType=\"Pie3D\" ");
               break;
            case ChartTypeEnum.Doughnut:
               retVal.Append("ChartType=\"Doughnut\" ");
               break;
            case ChartTypeEnum.Funnel:
               retVal.Append("ChartType=\"Funnel\" ");
               break;
            case ChartTypeEnum.ColumnLine:
               // The stored text is Column &amp; Line, which an XML parser reads back as Column &
               // Line.
               retVal.Append("ChartType=\"Column &amp; Line\" ");
               break;
            case ChartTypeEnum.Column3DLine:
               retVal.Append("ChartType=\"Column 3D &amp; Line\" ");
               break;
         }

         // Selector captions differ from the enum names: BothSelectors becomes All and
         // OnlyFunctionTypeSelector becomes Indicators only. A value with no case writes no
         // ShowAxesSelectors attribute.
         switch (AxesSelectors)
         {
            case AxesSelectorsEnum.BothSelectors:
               retVal.Append("ShowAxesSelectors=\"All\" ");
               break;
            case AxesSelectorsEnum.OnlyValuesSelector:
               retVal.Append("ShowAxesSelectors=\"Values only\" ");
               break;
            case AxesSelectorsEnum.OnlyFunctionTypeSelector:
               retVal.Append("ShowAxesSelectors=\"Indicators only\" ");
               break;
            case AxesSelectorsEnum.NoneSelector:
               retVal.Append("ShowAxesSelectors=\"None\" ");
               break;
         }

         // Only the two area values are mapped; any other ShowDataLabels value leaves
         // ShowDataLabelsIn out of the tag.
         switch (ShowDataLabels)
         {
            case ShowDataLabelsEnum.ColumnsArea:
               retVal.Append("ShowDataLabelsIn=\"Columns\" ");
               break;
            case ShowDataLabelsEnum.RowsArea:
               retVal.Append("ShowDataLabelsIn=\"Rows\" ");
               break;
         }

         // Type is written with its enum member name, such as PivotTable or Table, the same
         // members IsVisibleProperty tests.
         retVal.AppendFormat("Type=\"{0}\" ", Type.ToString());

         // Both renderer settings go through the same mapping: AdobeFlashPlayer is written under
         // that name, and every other value, including one added to the enum later, falls to
         // JavaScript.
         retVal.AppendFormat("PreferredRendererForQueryViewerCharts=\"{0}\" ",
                GetValueForQueryRenderEnumHTML(PreferredRendererForQueryViewerCharts));
         retVal.AppendFormat("PreferredRendererForQueryViewerPivotsAndTables=\"{0}\" ",
                GetValueForQueryRenderEnumHTML(PreferredRendererForQueryViewerPivotsAndTables));

         // The text ends with a trailing space, which lands just before the closing /> in
         // GetWebForm.
         return retVal.ToString();
      }

      //projection/AbstractWebForm
	  
      public string GetAbstractWebForm(WebFormPart webFormPart)
      {
         // Collects this node's settings into a name-to-value dictionary instead of attribute
         // text, then leaves the final rendering to WebLayoutHelper.UserControl.
         Dictionary<string, object> userControlPropertiesForWeb = GetQueryPropertiesAbstract(webFormPart);
         // The model passed here comes from FormDesignerPart, while the query lookup in
         // GetQueryPropertiesAbstract uses webFormPart.Model; "QueryViewer" is passed both as the
         // id for the control name and as the control type argument.
         return WebLayoutHelper.UserControl( FormDesignerPart.Model, GetControlNameFromId("QueryViewer"), "QueryViewer", userControlPropertiesForWeb);
      }

      /// <summary>
      /// Mirrors GetUserControlProperties but stores raw values, not escaped attribute text, and
      /// has no ControlName entry because the caller passes the name separately. Dictionary.Add
      /// throws ArgumentException on a repeated key, so each key must be added once; each switch
      /// branch below adds at most one key.
      /// </summary>
      private Dictionary<string, object> GetQueryPropertiesAbstract(WebFormPart webFormPart)
      {

         Dictionary<string, object> userControlProperties = new Dictionary<string, object>();

         userControlProperties.Add("Height", Height);
         userControlProperties.Add("Width", Width);
         userControlProperties.Add("FontFamily", FontFamily);
         userControlProperties.Add("FontSize", FontSize);
         userControlProperties.Add("FontColor", FontColor.Name);
         // Unlike the classic tag, the axis titles and the refresh group are left out entirely
         // when null or empty, and no value is escaped. ExportHeader, by contrast, is always added
         // whatever its value.
         if (!String.IsNullOrEmpty(xAxisTitle)) userControlProperties.Add("XAxisTitle", xAxisTitle);
         if (!String.IsNullOrEmpty(yAxisTitle)) userControlProperties.Add("YAxisTitle", yAxisTitle);
         if (!String.IsNullOrEmpty(AutoRefreshGroup)) userControlProperties.Add("AutoRefreshGroup", AutoRefreshGroup);
         userControlProperties.Add("PageSize", PageSize);
         userControlProperties.Add("ExportHeader", ExportHeader);
         // Flags use the same True and False strings as the classic tag, so both projections give
         // the control identical text for a flag.
         userControlProperties.Add("HideMeasuresPropertiesBox", HideMeasuresPropertiesBox ? "True" : "False");
         userControlProperties.Add("ExportToPDF", ExportToPDF ? "True" : "False");
         userControlProperties.Add("UseCache", UseCache ? "True" : "False");
         userControlProperties.Add("RememberLayout", RememberLayout ? "True" : "False");
         userControlProperties.Add("DisableExpandCollapse", DisableExpandCollapse ? "True" : "False");
         userControlProperties.Add("DisableColumnSort", DisableColumnSort ? "True" : "False");
         userControlProperties.Add("ShowValues", ShowValues ? "True" : "False");
         userControlProperties.Add("AutoResize", AutoResize ? "True" : "False");
         userControlProperties.Add("Paging", Paging ? "True" : "False");
         userControlProperties.Add("ExportToXML", ExportToXML ? "True" : "False");
         userControlProperties.Add("ExportToHTML", ExportToHTML ? "True" : "False");
         userControlProperties.Add("ExportToXLS", ExportToXLS ? "True" : "False");
         userControlProperties.Add("ExportToXLSX", ExportToXLSX ? "True" : "False");
         userControlProperties.Add("ShrinkToFit", ShrinkToFit ? "True" : "False");
         userControlProperties.Add("AllowChangeAxesOrder", AllowChangeAxesOrder ? "True" : "False");
         userControlProperties.Add("ExportHeaderHeight", ExportHeaderSize);
         // Comparing against default(KBObjectReference) is the same null check as in the classic
         // projection, because KBObjectReference is a reference type here. ObjectName is
         // likewise left out when the reference does not resolve.
         if (Object != default(KBObjectReference))
         {
            // The parentheses around webFormPart change nothing; the lookup matches the classic
            // projection's.
            KBObject obj = Object.GetKBObject((webFormPart).Model);
            // Object is stored as its ToString text, so the dictionary holds a string, like every
            // other entry added in this method.
            userControlProperties.Add("Object", Object.ToString());
            if (obj != null)
               userControlProperties.Add("ObjectName", obj.Name);
         }
         // No &amp; escaping is applied here, unlike the classic tag. The value is a plain "&"
         // plus the variable name, for example "&Sales_Axes".
         userControlProperties.Add("Axes", string.Format("&{0}", GetVariableNameFromId("Axes")));
         userControlProperties.Add("DragAndDropData", string.Format("&{0}", GetVariableNameFromId("DragAndDropData")));
         userControlProperties.Add("FilterChangedData", string.Format("&{0}", GetVariableNameFromId("FilterChangedData")));
         userControlProperties.Add("ItemClickData", string.Format("&{0}", GetVariableNameFromId("ItemClickData")));
         userControlProperties.Add("ItemCollapseData", string.Format("&{0}", GetVariableNameFromId("ItemCollapseData")));
         userControlProperties.Add("ItemDoubleClickData", string.Format("&{0}", GetVariableNameFromId("ItemDoubleClickData")));
         userControlProperties.Add("ItemExpandData", string.Format("&{0}", GetVariableNameFromId("ItemExpandData")));
         userControlProperties.Add("Parameters", string.Format("&{0}", GetVariableNameFromId("Parameters")));
         // Renderer choices become the lowercase codes flash and htmlandjs here, not the
         // AdobeFlashPlayer and JavaScript words of the classic tag.
         userControlProperties.Add("PreferredRendererForQueryViewerCharts",
                     GetValueForQueryRenderEnumAbstract(
                     PreferredRendererForQueryViewerCharts));
         userControlProperties.Add("PreferredRendererForQueryViewerPivotsAndTables",
                     GetValueForQueryRenderEnumAbstract(
                     PreferredRendererForQueryViewerPivotsAndTables));
         userControlProperties.Add("XAxisLabels", XAxisLabels.ToString());

         // Chart types use compact identifiers, such as "Column3D" and "StackedBar", rather than
         // the captions used in the classic tag. The two combined types still carry the escaped
         // "&amp;" text.
         switch (ChartType)
         {
            // These are the same ChartTypeEnum cases as the classic switch, so a member added to
            // the enum needs a case in both switches to appear in either output.
            case ChartTypeEnum.Column:
               userControlProperties.Add("ChartType", "Column");
               break;
            case ChartTypeEnum.Column3D:
               userControlProperties.Add("ChartType", "Column3D");
               break;
            case ChartTypeEnum.StackedColumn:
               userControlProperties.Add("ChartType", "StackedColumn");
               break;
            case ChartTypeEnum.StackedColumn3D:
               userControlProperties.Add("ChartType", "StackedColumn3D");
               break;
            case ChartTypeEnum.Bar:
               userControlProperties.Add("ChartType", "Bar");
               break;
            case ChartTypeEnum.StackedBar:
               userControlProperties.Add("ChartType", "StackedBar");
               break;
            case ChartTypeEnum.Area:
               userControlProperties.Add("ChartType", "Area");
               break;
            case ChartTypeEnum.StackedArea:
               userControlProperties.Add("ChartType", "StackedArea");
               break;
            case ChartTypeEnum.Line:
               userControlProperties.Add("ChartType", "Line");
               break;
            case ChartTypeEnum.Timeline:
               userControlProperties.Add("ChartType", "Timeline");
               break;
            case ChartTypeEnum.Pie:
               userControlProperties.Add("ChartType", "Pie");
               break;
            case ChartTypeEnum.Pie3D:
               userControlProperties.Add("ChartType", "Pie3D");
               break;
            case ChartTypeEnum.Doughnut:
               userControlProperties.Add("ChartType", "Doughnut");
               break;
            case ChartTypeEnum.Funnel:
               userControlProperties.Add("ChartType", "Funnel");
               break;
            case ChartTypeEnum.ColumnLine:
               userControlProperties.Add("ChartType", "Column &amp; Line");
               break;
            case ChartTypeEnum.Column3DLine:
               userControlProperties.Add("ChartType", "Column 3D &amp; Line");
               break;
         }

         // Selector values here are the enum member names, for example NoneSelector, where the
         // classic tag writes None.
         switch (AxesSelectors)
         {
            case AxesSelectorsEnum.BothSelectors:
               userControlProperties.Add("ShowAxesSelectors", "BothSelectors");
               break;
            case AxesSelectorsEnum.OnlyValuesSelector:
               userControlProperties.Add("ShowAxesSelectors", "OnlyValuesSelector");
               break;
            case AxesSelectorsEnum.OnlyFunctionTypeSelector:
               userControlProperties.Add("ShowAxesSelectors", "OnlyFunctionTypeSelector");
               break;
            case AxesSelectorsEnum.NoneSelector:
               userControlProperties.Add("ShowAxesSelectors", "NoneSelector");
               break;
         }

         // Same two mappings as the classic tag; any other value adds no ShowDataLabelsIn key.
         switch (ShowDataLabels)
         {
            case ShowDataLabelsEnum.ColumnsArea:
               userControlProperties.Add("ShowDataLabelsIn", "Columns");
               break;
            case ShowDataLabelsEnum.RowsArea:
               userControlProperties.Add("ShowDataLabelsIn", "Rows");
               break;
         }

         // Type uses the enum member name, the same text the classic tag writes for it.
         userControlProperties.Add("Type", Type.ToString());

         return userControlProperties;
      }

      /// <summary>
      /// Maps a renderer choice to the code used by the abstract projection. The default arm
      /// returns the same code as JavaScriptAndHTML, so only AdobeFlashPlayer yields flash.
      /// </summary>
      private string GetValueForQueryRenderEnumAbstract(QueryRenderEnum render)
      {
         switch (render)
         {
            case QueryRenderEnum.AdobeFlashPlayer: return "flash";
            case QueryRenderEnum.JavaScriptAndHTML: return "htmlandjs";
            default: return "htmlandjs";
         }
      }

      /// <summary>
      /// Counterpart of GetValueForQueryRenderEnumAbstract for the classic tag: AdobeFlashPlayer
      /// keeps its enum name, and JavaScriptAndHTML and any other value become JavaScript.
      /// </summary>
      private string GetValueForQueryRenderEnumHTML(QueryRenderEnum render)
      {
         switch (render)
         {
            case QueryRenderEnum.AdobeFlashPlayer: return "AdobeFlashPlayer";
            case QueryRenderEnum.JavaScriptAndHTML: return "JavaScript";
            default: return "JavaScript";
         }
      }

      //projection/Variables
	
      IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varParts)
      {
         // The VariablesPart must belong to a WebPanel, because each new Variable below is built
         // on pnl.Variables and typed against pnl.Model. As an iterator, this body runs only while
         // the result is enumerated, one variable per step.
         WebPanel pnl = varParts.KBObject as WebPanel;

         // Each step creates a variable on the panel's variable collection, types it by parsing a
         // type name with DataType.ParseInto, and yields it with the id used by one of the
         // VariableDef attributes, here DragAndDropData.
         Variable dragAndDropDataVar = new Variable(pnl.Variables);
         DataType.ParseInto(pnl.Model, "QueryViewerDragAndDropData", dragAndDropDataVar);
         yield return new FormVariable(dragAndDropDataVar, "DragAndDropData");
         Variable itemExpandDataVar = new Variable(pnl.Variables);
         DataType.ParseInto(pnl.Model, "QueryViewerItemExpandData", itemExpandDataVar);
         yield return new FormVariable(itemExpandDataVar, "ItemExpandData");
         Variable itemCollapseDataVar = new Variable(pnl.Variables);
         DataType.ParseInto(pnl.Model, "QueryViewerItemCollapseData", itemCollapseDataVar);
         yield return new FormVariable(itemCollapseDataVar, "ItemCollapseData");
         Variable filterChangedDataVar = new Variable(pnl.Variables);
         DataType.ParseInto(pnl.Model, "QueryViewerFilterChangedData", filterChangedDataVar);
         yield return new FormVariable(filterChangedDataVar, "FilterChangedData");
         Variable itemClickDataVar = new Variable(pnl.Variables);
         DataType.ParseInto(pnl.Model, "QueryViewerItemClickData", itemClickDataVar);
         yield return new FormVariable(itemClickDataVar, "ItemClickData");
         Variable itemDoubleClickDataVar = new Variable(pnl.Variables);
         DataType.ParseInto(pnl.Model, "QueryViewerItemDoubleClickData", itemDoubleClickDataVar);
         yield return new FormVariable(itemDoubleClickDataVar, "ItemDoubleClickData");
         Variable axesVar = new Variable(pnl.Variables);
         DataType.ParseInto(pnl.Model, "QueryViewerAxes", axesVar);
         yield return new FormVariable(axesVar, "Axes");
         // Axis and Parameter are typed with dotted names, QueryViewerAxes.Axis and
         // QueryViewerParameters.Parameter, built on the type names that the Axes and Parameters
         // variables use.
         Variable axisVar = new Variable(pnl.Variables);
         DataType.ParseInto(pnl.Model, "QueryViewerAxes.Axis", axisVar);
         yield return new FormVariable(axisVar, "Axis");
         Variable parametersVar = new Variable(pnl.Variables);
         DataType.ParseInto(pnl.Model, "QueryViewerParameters", parametersVar);
         yield return new FormVariable(parametersVar, "Parameters");
         Variable parameterVar = new Variable(pnl.Variables);
         DataType.ParseInto(pnl.Model, "QueryViewerParameters.Parameter", parameterVar);
         yield return new FormVariable(parameterVar, "Parameter");
      }

      /// <summary>
      /// Answers the designer's visibility query for one property name. The Type value comes from
      /// the supplied property bag, not from this node's own Type property.
      /// </summary>
      public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
      {
         // ChartType is hidden when Type is PivotTable or Table and shown for every other Type
         // value. ChartType also carries a BaseDesignerNodeVisibleResolver attribute whose
         // argument refers to Type.
         if (propertyName == "ChartType")
            if (propertyBag.GetPropertyValue<TypeEnum>("Type") == TypeEnum.PivotTable || propertyBag.GetPropertyValue<TypeEnum>("Type") == TypeEnum.Table)
               return false;

         // Every other property name, including an unknown one, is reported visible.
         return true;
      }

      

      public override int GetHelpPageId()
      {
         // Returns a fixed help page identifier for this node type.
         return 20183;
      }
   }
}
