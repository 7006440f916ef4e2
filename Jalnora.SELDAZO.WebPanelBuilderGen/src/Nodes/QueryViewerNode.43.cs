/*
 * Describes a web panel designer node that places a query viewer user control and turns its
 * settings into markup. Every property reads and writes a property bag entry with the same name
 * through GetPropertyValue and SetPropertyValue. GetWebForm builds a self-closing gxQueryViewer
 * tag from those values. GetAbstractWebForm puts the same settings into a dictionary and hands it
 * to a layout helper. GetVariables yields the private variables that both builders reference by
 * id, and IsVisibleProperty hides ChartType when the output type is a table or pivot table.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Types;
using Artech.GXplorer.Common.Objects;
using System.Drawing;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The ten VariableDef ids declared here are the same ten ids that GetVariables yields as
    /// FormVariables, and eight of them are looked up by GetVariableNameFromId in both builders.
    /// Renaming an id therefore means changing it in the attribute, in GetVariables and in every
    /// GetVariableNameFromId call. Each name template embeds {InternalName}.
    /// </summary>
    [VariableDef("ItemDoubleClickData", VariableVisibilityType_Enum.Private, "{InternalName}_ItemDoubleClickData", false)]
    [VariableDef("Axes", VariableVisibilityType_Enum.Private, "{InternalName}_Axes", false)]
    [VariableDef("ItemCollapseData", VariableVisibilityType_Enum.Private, "{InternalName}_ItemCollapseData", false)]
    [VariableDef("ItemClickData", VariableVisibilityType_Enum.Private, "{InternalName}_ItemClickData", false)]
    [ControlDef("QueryViewer", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "QueryViewer_{InternalName}", false)]
    [NodeDefinition("QueryViewer", false, "LanviRa.Resources.Icons, QueryViewer", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
    [VariableDef("Parameter", VariableVisibilityType_Enum.Private, "{InternalName}_Parameter", false)]
    [VariableDef("Parameters", VariableVisibilityType_Enum.Private, "{InternalName}_Parameters", false)]
    [VariableDef("Axis", VariableVisibilityType_Enum.Private, "{InternalName}_Axis", false)]
    [VariableDef("FilterChangedData", VariableVisibilityType_Enum.Private, "{InternalName}_FilterChangedData", false)]
    [VariableDef("DragAndDropData", VariableVisibilityType_Enum.Private, "{InternalName}_DragAndDropData", false)]
    [VariableDef("ItemExpandData", VariableVisibilityType_Enum.Private, "{InternalName}_ItemExpandData", false)]
    public class QueryViewerNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, INodeIsVisibleProperty
    {
        // Shows the node's internal name when it has one and falls back to the base caption when
        // it is null or empty. A node named "Sales" is captioned "Sales", and an unnamed node
        // keeps the base caption.
        public override string InternalCaption
		{
            get
            {
                return string.IsNullOrEmpty(base.InternalName) ? base.InternalCaption : base.InternalName;
            }
        }

#region Properties

 #region General

 [NodePropertyDefinition]
 [DefaultValue("")]
 [Category("General")]
 public string AutoRefreshGroup
 {
     // Stored as free text, so the markup builder escapes it, and the abstract builder leaves it
     // out entirely when it is empty.
     get { return GetPropertyValue<string>("AutoRefreshGroup"); }
     set { this.SetPropertyValue("AutoRefreshGroup", value); }
 }

 /// <summary>
 /// Query name to be executed
 /// </summary>
 [KBObjectReferenceSettings(typeof(QueryObject))]
 [Category("Data Bindings")]
 [NodePropertyDefinition]
 [DefaultValue("")]
 public Jalnora.Architecture.Common.Objects.KBObjectReference Object
 {
     // A null reference means no query is chosen, and both builders then omit the Object and
     // ObjectName entries.
     get { return GetPropertyValue<KBObjectReference>("Object"); }
     set { this.SetPropertyValue("Object", value); }
 }

 [Category("Data Bindings")]
 [NodePropertyDefinition]
 [DefaultValue("false")]
 public bool UseCache
 {
     // Like the other boolean settings, the builders write it as the literal text "True" or
     // "False" rather than through bool.ToString.
     get { return GetPropertyValue<bool>("UseCache"); }
     set { this.SetPropertyValue("UseCache", value); }
 }


#endregion

#region Appearance

 [NodePropertyDefinition]
 [DefaultValue("false")]
 [Category("Appearance")]
 public bool ShrinkToFit
 {
     // Written to both outputs under the same name, as "True" or "False".
     get { return GetPropertyValue<bool>("ShrinkToFit"); }
     set { this.SetPropertyValue("ShrinkToFit", value); }
 }

 [NodePropertyDefinition]
 [DefaultValue("false")]
 [Category("Appearance")]
 public bool AutoResize
 {
     get { return GetPropertyValue<bool>("AutoResize"); }
     set { this.SetPropertyValue("AutoResize", value); }
 }

 // Kept as a string and checked by MeasureValidResolver. Both builders copy the value as it is,
 // with no escaping or unit conversion.
 [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
 [DefaultValue("580")]
 [Category("Appearance")]
 public string Width
 {
     get { return GetPropertyValue<string>("Width"); }
     set { this.SetPropertyValue("Width", value); }
 }

 // Same handling as Width: a validated measure string that is copied unchanged into both outputs.
 [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
 [DefaultValue("470")]
 [Category("Appearance")]
 public string Height
 {
     get { return GetPropertyValue<string>("Height"); }
     set { this.SetPropertyValue("Height", value); }
 }

 [NodePropertyDefinition]
 [DefaultValue("false")]
 [Category("Appearance")]
 public bool HideMeasuresPropertiesBox
 {
     get { return GetPropertyValue<bool>("HideMeasuresPropertiesBox"); }
     set { this.SetPropertyValue("HideMeasuresPropertiesBox", value); }
 }

 [NodePropertyDefinition]
 [Category("Appearance")]
 public AxesSelectorsEnum AxesSelectors
 {
     // This property has no DefaultValue attribute. The builders map the four known values to
     // ShowAxesSelectors text, and any other value produces no ShowAxesSelectors entry.
     get { return GetPropertyValue<AxesSelectorsEnum>("AxesSelectors"); }
     set { this.SetPropertyValue("AxesSelectors", value); }
 }

 [NodePropertyDefinition]
 [DefaultValue("false")]
 [Category("Appearance")]
 public bool DisableExpandCollapse
 {
     // Emitted as "True"/"False" under the same name in both outputs.
     get { return GetPropertyValue<bool>("DisableExpandCollapse"); }
     set { this.SetPropertyValue("DisableExpandCollapse", value); }
 }

 [NodePropertyDefinition]
 [DefaultValue("false")]
 [Category("Appearance")]
 public bool AllowChangeAxesOrder
 {
     // In the markup this attribute is written after the variable references instead of next to
     // the other flags. Attribute order has no effect on the value.
     get { return GetPropertyValue<bool>("AllowChangeAxesOrder"); }
     set { this.SetPropertyValue("AllowChangeAxesOrder", value); }
 }

 [NodePropertyDefinition]
 [DefaultValue("false")]
 [Category("Appearance")]
 public bool DisableColumnSort
 {
     // Emitted as "True"/"False" under the same name in both outputs.
     get { return GetPropertyValue<bool>("DisableColumnSort"); }
     set { this.SetPropertyValue("DisableColumnSort", value); }
 }

 #region Font

  [NodePropertyDefinition]
  [DefaultValue("Verdana")]
  [Category("Appearance/Font")]
  public string FontFamily
  {
      // Copied as plain text into both outputs without escaping.
      get { return GetPropertyValue<string>("FontFamily"); }
      set { this.SetPropertyValue("FontFamily", value); }
  }

  [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
  [DefaultValue("11")]
  [Category("Appearance/Font")]
  public string FontSize
  {
      // A measure string validated by MeasureValidResolver and copied as is.
      get { return GetPropertyValue<string>("FontSize"); }
      set { this.SetPropertyValue("FontSize", value); }
  }
  [NodePropertyDefinition]
  [DefaultValue("Black")]
  [Category("Appearance/Font")]
  public Color FontColor
  {
      // Both builders output Color.Name. A known color gives its name, for example "Black". A
      // color without a name gives its ARGB hex digits instead, so an ARGB of 255,51,102,153 comes
      // out as "ff336699".
      get { return GetPropertyValue<Color>("FontColor"); }
      set { this.SetPropertyValue("FontColor", value); }
  }
 #endregion
#endregion

#region Export

 [NodePropertyDefinition]
 [DefaultValue("")]
 [Category("Export")]
 public string ExportHeader
 {
     // Free text that GetWebForm escapes. The abstract builder adds it unescaped and includes it
     // even when it is empty.
     get { return GetPropertyValue<string>("ExportHeader"); }
     set { this.SetPropertyValue("ExportHeader", value); }
 }

 [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
 [DefaultValue("0")]
 [Category("Export")]
 public string ExportHeaderSize
 {
     // Both builders write this value under the key ExportHeaderHeight, not ExportHeaderSize.
     get { return GetPropertyValue<string>("ExportHeaderSize"); }
     set { this.SetPropertyValue("ExportHeaderSize", value); }
 }

 [NodePropertyDefinition]
 [DefaultValue(true)]
 [Category("Export")]
 public bool ExportToXML
 {
     // Emitted as "True"/"False" in both outputs.
     get { return GetPropertyValue<bool>("ExportToXML"); }
     set { this.SetPropertyValue("ExportToXML", value); }
 }
 
 [NodePropertyDefinition]
 [DefaultValue(true)]
 [Category("Export")]
 public bool ExportToHTML
 {
     // Emitted as "True"/"False" in both outputs.
     get { return GetPropertyValue<bool>("ExportToHTML"); }
     set { this.SetPropertyValue("ExportToHTML", value); }
 }

 [NodePropertyDefinition]
 [DefaultValue(true)]
 [Category("Export")]
 public bool ExportToXLS
 {
     // Emitted as "True"/"False" in both outputs.
     get { return GetPropertyValue<bool>("ExportToXLS"); }
     set { this.SetPropertyValue("ExportToXLS", value); }
 }
 [NodePropertyDefinition]
 [DefaultValue(true)]
 [Category("Export")]
 public bool ExportToXLSX
 {
     // Emitted as "True"/"False" in both outputs.
     get { return GetPropertyValue<bool>("ExportToXLSX"); }
     set { this.SetPropertyValue("ExportToXLSX", value); }
 }

 [NodePropertyDefinition]
 [DefaultValue(true)]
 [Category("Export")]
 public bool ExportToPDF
 {
     // Emitted as "True"/"False" in both outputs.
     get { return GetPropertyValue<bool>("ExportToPDF"); }
     set { this.SetPropertyValue("ExportToPDF", value); }
 }

#endregion

#region Output

 [NodePropertyDefinition]
 [Category("Output")]
 public TypeEnum Type
 {
     // Written with ToString, so the output is the enum member name. IsVisibleProperty also reads
     // this value to decide whether ChartType is shown.
     get { return GetPropertyValue<TypeEnum>("Type"); }
     set { this.SetPropertyValue("Type", value); }
 }

 [NodePropertyDefinition]
 [Category("Output")]
 [BaseDesignerNodeVisibleResolver("OnParentChange:Type")]
 public ChartTypeEnum ChartType
 {
     // The visible resolver names Type, which is the property IsVisibleProperty checks before it
     // hides ChartType for PivotTable and Table.
     get { return GetPropertyValue<ChartTypeEnum>("ChartType"); }
     set { this.SetPropertyValue("ChartType", value); }
 }

 [NodePropertyDefinition]
 [Category("Output")]
 public string xAxisTitle
 {
     // The property name is lower-case, but the output key is XAxisTitle. It is escaped in the
     // markup and left out of the abstract form when empty.
     get { return GetPropertyValue<string>("xAxisTitle"); }
     set { this.SetPropertyValue("xAxisTitle", value); }
 }

 [NodePropertyDefinition]
 [Category("Output")]
 public string yAxisTitle
 {
     // Same handling as xAxisTitle, with the output key YAxisTitle.
     get { return GetPropertyValue<string>("yAxisTitle"); }
     set { this.SetPropertyValue("yAxisTitle", value); }
 }

 [NodePropertyDefinition]
 [Category("Output")]
 public QueryRenderEnum PreferredRendererForQueryViewerCharts
 {
     // Only the AdobeFlashPlayer value is treated specially by the two mapping helpers, and every
     // other value maps to the script-based renderer text.
     get { return GetPropertyValue<QueryRenderEnum>("PreferredRendererForQueryViewerCharts"); }
     set { this.SetPropertyValue("PreferredRendererForQueryViewerCharts", value); }
 }

 [NodePropertyDefinition]
 [Category("Output")]
 public QueryRenderEnum PreferredRendererForQueryViewerPivotsAndTables
 {
     // Mapped by the same two helpers as the chart renderer setting.
     get { return GetPropertyValue<QueryRenderEnum>("PreferredRendererForQueryViewerPivotsAndTables"); }
     set { this.SetPropertyValue("PreferredRendererForQueryViewerPivotsAndTables", value); }
 }

 [NodePropertyDefinition]
 [DefaultValue(true)]
 [Category("Output")]
 public bool Paging
 {
     // Emitted as "True"/"False" in both outputs.
     get { return GetPropertyValue<bool>("Paging"); }
     set { this.SetPropertyValue("Paging", value); }
 }

 [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
 [DefaultValue("10")]
 [Category("Output")]
 public string PageSize
 {
     // A validated string copied as is into both outputs.
     get { return GetPropertyValue<string>("PageSize"); }
     set { this.SetPropertyValue("PageSize", value); }
 }

 [NodePropertyDefinition]
 [Category("Output")]
 public XAxisLabelsEnum XAxisLabels
 {
     // Written with ToString, so the output is the enum member name.
     get { return GetPropertyValue<XAxisLabelsEnum>("XAxisLabels"); }
     set { this.SetPropertyValue("XAxisLabels", value); }
 }

 [NodePropertyDefinition]
 [DefaultValue(true)]
 [Category("Output")]
 public bool ShowValues
 {
     // Emitted as "True"/"False" in both outputs.
     get { return GetPropertyValue<bool>("ShowValues"); }
     set { this.SetPropertyValue("ShowValues", value); }
 }

 [NodePropertyDefinition]
 [Category("Output")]
 public ShowDataLabelsEnum ShowDataLabels
 {
     // Only ColumnsArea and RowsArea produce a ShowDataLabelsIn entry. Any other value leaves the
     // key out of both outputs.
     get { return GetPropertyValue<ShowDataLabelsEnum>("ShowDataLabels"); }
     set { this.SetPropertyValue("ShowDataLabels", value); }
 }

#endregion

#region State managements

 [NodePropertyDefinition]
 [DefaultValue(true)]
 [Category("State management")]
 public bool RememberLayout
 {
     // Emitted as "True"/"False" in both outputs.
     get { return GetPropertyValue<bool>("RememberLayout"); }
     set { this.SetPropertyValue("RememberLayout", value); }
 }


#endregion

#endregion

        #region GetWebForm
        // Wraps the attribute string in a self-closing gxQueryViewer tag. Each attribute already
        // ends in a space, so attribute order and spacing come entirely from
        // GetUserControlProperties.
        public string GetWebForm(WebFormPart webFormPart)
        {
            return string.Format("<gxQueryViewer {0} />", GetUserControlProperties(webFormPart));
        }

        // Appends one name="value" pair at a time, each followed by a space. Booleans are written
        // as "True"/"False", and free-text fields go through SecurityElement.Escape. Optional
        // pairs are skipped, which happens for Object/ObjectName and for enum values outside the
        // handled cases.
        private string GetUserControlProperties(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            // The control name is derived from the ControlDef id "QueryViewer" declared on the
            // class.
            sb.AppendFormat("ControlName=\"{0}\" ", this.GetControlNameFromId("QueryViewer"));
            sb.AppendFormat("Height=\"{0}\" ", this.Height);
            sb.AppendFormat("Width=\"{0}\" ", this.Width);
            sb.AppendFormat("FontFamily=\"{0}\" ", this.FontFamily);
            sb.AppendFormat("FontSize=\"{0}\" ", this.FontSize);
            sb.AppendFormat("FontColor=\"{0}\" ", this.FontColor.Name);
            // The titles, refresh group and export header are user text, so quotes, ampersands and
            // angle brackets are escaped to keep the attribute well formed. For example, a title
            // of A & "B" becomes A &amp; &quot;B&quot;.
            sb.AppendFormat("XAxisTitle=\"{0}\" ", System.Security.SecurityElement.Escape(this.xAxisTitle));
            sb.AppendFormat("YAxisTitle=\"{0}\" ", System.Security.SecurityElement.Escape(this.yAxisTitle));
            sb.AppendFormat("AutoRefreshGroup=\"{0}\" ", System.Security.SecurityElement.Escape(this.AutoRefreshGroup));
            sb.AppendFormat("PageSize=\"{0}\" ", this.PageSize);
            sb.AppendFormat("ExportHeader=\"{0}\" ", System.Security.SecurityElement.Escape(this.ExportHeader));
            // The nullable checks are not needed here because these are plain bools. Each one maps
            // true to "True" and false to "False".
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

            // Object holds the reference text. ObjectName is added only when the reference
            // resolves to an object in the web form part's model, so an unresolved reference still
            // writes Object but not ObjectName.
            if (this.Object != null)
            {
                KBObject searchObject = this.Object.GetKBObject(webFormPart.Model);
                sb.AppendFormat("Object=\"{0}\" ", this.Object.ToString());
                if (searchObject != null)
                    sb.AppendFormat("ObjectName=\"{0}\" ", searchObject.Name);
            }

            // The ampersand is written as "&amp;" because it sits inside a markup attribute. The
            // leading ampersand marks the value as a reference to a page variable rather than a
            // literal.
            sb.AppendFormat("Axes=\"&amp;{0}\" ", this.GetVariableNameFromId("Axes"));
            // The remaining event data variables are referenced in the same way. The Axis and
            // Parameter variables that GetVariables creates are not referenced anywhere in the
            // markup.
            sb.AppendFormat("DragAndDropData=\"&amp;{0}\" ", this.GetVariableNameFromId("DragAndDropData"));
            sb.AppendFormat("FilterChangedData=\"&amp;{0}\" ", this.GetVariableNameFromId("FilterChangedData"));
            sb.AppendFormat("ItemClickData=\"&amp;{0}\" ", this.GetVariableNameFromId("ItemClickData"));
            sb.AppendFormat("ItemCollapseData=\"&amp;{0}\" ", this.GetVariableNameFromId("ItemCollapseData"));
            sb.AppendFormat("ItemDoubleClickData=\"&amp;{0}\" ", this.GetVariableNameFromId("ItemDoubleClickData"));
            sb.AppendFormat("ItemExpandData=\"&amp;{0}\" ", this.GetVariableNameFromId("ItemExpandData"));
            sb.AppendFormat("Parameters=\"&amp;{0}\" ", this.GetVariableNameFromId("Parameters"));
            sb.AppendFormat("AllowChangeAxesOrder=\"{0}\" ", this.AllowChangeAxesOrder ? "True" : "False");
            // The value of ExportHeaderSize goes out under the attribute name ExportHeaderHeight.
            sb.AppendFormat("ExportHeaderHeight=\"{0}\" ", this.ExportHeaderSize);
            sb.AppendFormat("XAxisLabels=\"{0}\" ", this.XAxisLabels.ToString());

            // Maps each chart type to a display label with spaces, such as StackedColumn3D
            // becoming "Stacked column 3D". A value that matches none of the cases writes no
            // ChartType attribute at all.
            switch (this.ChartType)
            {
                case ChartTypeEnum.Column: sb.AppendFormat("ChartType=\"{0}\" ", "Column"); break;
                case ChartTypeEnum.Column3D: sb.AppendFormat("ChartType=\"{0}\" ", "Column 3D"); break;
                case ChartTypeEnum.StackedColumn: sb.AppendFormat("ChartType=\"{0}\" ", "Stacked column"); break;
                case ChartTypeEnum.StackedColumn3D: sb.AppendFormat("ChartType=\"{0}\" ", "Stacked column 3D"); break;
                case ChartTypeEnum.Bar: sb.AppendFormat("ChartType=\"{0}\" ", "Bar"); break;
                case ChartTypeEnum.StackedBar: sb.AppendFormat("ChartType=\"{0}\" ", "Stacked bar"); break;
                case ChartTypeEnum.Area: sb.AppendFormat("ChartType=\"{0}\" ", "Area"); break;
                case ChartTypeEnum.StackedArea: sb.AppendFormat("ChartType=\"{0}\" ", "Stacked area"); break;
                case ChartTypeEnum.Line: sb.AppendFormat("ChartType=\"{0}\" ", "Line"); break;
                case ChartTypeEnum.Timeline: sb.AppendFormat("ChartType=\"{0}\" ", "Timeline"); break;
                case ChartTypeEnum.Pie: sb.AppendFormat("ChartType=\"{0}\" ", "Pie"); break;
                case ChartTypeEnum.Pie3D: sb.AppendFormat("ChartType=\"{0}\" ", "Pie3D"); break;
                case ChartTypeEnum.Doughnut: sb.AppendFormat("ChartType=\"{0}\" ", "Doughnut"); break;
                case ChartTypeEnum.Funnel: sb.AppendFormat("ChartType=\"{0}\" ", "Funnel"); break;
                // The label is inserted without going through Escape, so the ampersand is written
                // here already in its escaped form.
                case ChartTypeEnum.ColumnLine: sb.AppendFormat("ChartType=\"{0}\" ", "Column &amp; Line"); break;
                case ChartTypeEnum.Column3DLine: sb.AppendFormat("ChartType=\"{0}\" ", "Column 3D &amp; Line"); break;
            }

            // Maps the selector setting to display labels, for example OnlyFunctionTypeSelector to
            // "Indicators only". An unmatched value writes no ShowAxesSelectors attribute.
            switch (this.AxesSelectors)
            {
                case AxesSelectorsEnum.BothSelectors: sb.AppendFormat("ShowAxesSelectors=\"{0}\" ", "All"); break;
                case AxesSelectorsEnum.OnlyValuesSelector: sb.AppendFormat("ShowAxesSelectors=\"{0}\" ", "Values only"); break;
                case AxesSelectorsEnum.OnlyFunctionTypeSelector: sb.AppendFormat("ShowAxesSelectors=\"{0}\" ", "Indicators only"); break;
                case AxesSelectorsEnum.NoneSelector: sb.AppendFormat("ShowAxesSelectors=\"{0}\" ", "None"); break;
            }

            // Writes "Columns" or "Rows". Any other value of ShowDataLabels writes no
            // ShowDataLabelsIn attribute.
            switch (this.ShowDataLabels)
            {
                case ShowDataLabelsEnum.ColumnsArea:
                    sb.AppendFormat("ShowDataLabelsIn=\"{0}\" ", "Columns");

                    break;
                case ShowDataLabelsEnum.RowsArea:
                    sb.AppendFormat("ShowDataLabelsIn=\"{0}\" ", "Rows");

                    break;
            }

            sb.AppendFormat("Type=\"{0}\" ", this.Type.ToString());
            // The HTML helper maps renderer values to the names "AdobeFlashPlayer" and
            // "JavaScript", not the short codes used in the abstract form.
            sb.AppendFormat("PreferredRendererForQueryViewerCharts=\"{0}\" ", GetValueForQueryRenderEnumHTML(PreferredRendererForQueryViewerCharts));
            sb.AppendFormat("PreferredRendererForQueryViewerPivotsAndTables=\"{0}\" ", GetValueForQueryRenderEnumHTML(PreferredRendererForQueryViewerPivotsAndTables));
            
            return sb.ToString();
        }
        #endregion

        #region GetAbstractWebForm

        // Builds the property dictionary and passes it to the layout helper together with the
        // designer part's model, the control name from the "QueryViewer" id and the type name
        // "QueryViewer".
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            Dictionary<string, object> queryPoperties = GetQueryPropertiesAbstract(webFormPart);
            return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.UserControl(this.FormDesignerPart.Model, this.GetControlNameFromId("QueryViewer"), "QueryViewer", queryPoperties);
        }

        // Mirrors the markup builder with three differences. Values are not escaped, both axis
        // titles and AutoRefreshGroup are left out when empty, and enum settings use compact
        // names. Dictionary.Add throws on a repeated key, so each key must be added only once.
        private Dictionary<string, object> GetQueryPropertiesAbstract(WebFormPart webFormPart)
        {
            Dictionary<string, object> propertiesAbstract = new Dictionary<string, object>();

            propertiesAbstract.Add("Height", this.Height);
            propertiesAbstract.Add("Width", this.Width);
            propertiesAbstract.Add("FontFamily", this.FontFamily);
            propertiesAbstract.Add("FontSize", this.FontSize);
            propertiesAbstract.Add("FontColor", this.FontColor.Name);

            // Empty or null titles are skipped here, while the markup builder always writes the
            // attribute.
            if (!string.IsNullOrEmpty(this.xAxisTitle))
            {
                propertiesAbstract.Add("XAxisTitle", this.xAxisTitle);
            }

            if (!string.IsNullOrEmpty(this.yAxisTitle))
            {
                propertiesAbstract.Add("YAxisTitle", this.yAxisTitle);
            }

            if (!string.IsNullOrEmpty(this.AutoRefreshGroup))
            {
                propertiesAbstract.Add("AutoRefreshGroup", this.AutoRefreshGroup);
            }

            propertiesAbstract.Add("PageSize", this.PageSize);
            // Unlike the titles, ExportHeader is added even when it is empty.
            propertiesAbstract.Add("ExportHeader", this.ExportHeader);
            propertiesAbstract.Add("HideMeasuresPropertiesBox", this.HideMeasuresPropertiesBox ? "True" : "False");
            propertiesAbstract.Add("ExportToPDF", this.ExportToPDF ? "True" : "False");
            propertiesAbstract.Add("UseCache", this.UseCache ? "True" : "False");
            propertiesAbstract.Add("RememberLayout", this.RememberLayout ? "True" : "False");
            propertiesAbstract.Add("DisableExpandCollapse", this.DisableExpandCollapse ? "True" : "False");
            propertiesAbstract.Add("DisableColumnSort", this.DisableColumnSort ? "True" : "False");
            propertiesAbstract.Add("ShowValues", this.ShowValues ? "True" : "False");
            propertiesAbstract.Add("AutoResize", this.AutoResize ? "True" : "False");
            propertiesAbstract.Add("Paging", this.Paging ? "True" : "False");
            propertiesAbstract.Add("ExportToXML", this.ExportToXML ? "True" : "False");
            propertiesAbstract.Add("ExportToHTML", this.ExportToHTML ? "True" : "False");
            propertiesAbstract.Add("ExportToXLS", this.ExportToXLS ? "True" : "False");
            propertiesAbstract.Add("ExportToXLSX", this.ExportToXLSX ? "True" : "False");
            propertiesAbstract.Add("ShrinkToFit", this.ShrinkToFit ? "True" : "False");
            propertiesAbstract.Add("AllowChangeAxesOrder", this.AllowChangeAxesOrder ? "True" : "False");           

            propertiesAbstract.Add("ExportHeaderHeight", this.ExportHeaderSize);
            
            if (this.Object != null)
            {
                // Resolves the reference against the web form part's model. ObjectName is added
                // only if that lookup finds an object.
                KBObject searchObject = this.Object.GetKBObject(webFormPart.Model);
                propertiesAbstract.Add("Object", this.Object.ToString());
                if (searchObject != null)
                    propertiesAbstract.Add("ObjectName", searchObject.Name);
            }

            // These are dictionary values, not markup text, so the variable reference takes a
            // plain "&" prefix instead of "&amp;".
            propertiesAbstract.Add("Axes", @"&" + this.GetVariableNameFromId("Axes"));
            propertiesAbstract.Add("DragAndDropData", @"&" + this.GetVariableNameFromId("DragAndDropData"));
            propertiesAbstract.Add("FilterChangedData", @"&" + this.GetVariableNameFromId("FilterChangedData"));
            propertiesAbstract.Add("ItemClickData", @"&" + this.GetVariableNameFromId("ItemClickData"));
            propertiesAbstract.Add("ItemCollapseData", @"&" + this.GetVariableNameFromId("ItemCollapseData"));
            propertiesAbstract.Add("ItemDoubleClickData", @"&" + this.GetVariableNameFromId("ItemDoubleClickData"));
            propertiesAbstract.Add("ItemExpandData", @"&" + this.GetVariableNameFromId("ItemExpandData"));
            propertiesAbstract.Add("Parameters", @"&" + this.GetVariableNameFromId("Parameters"));
            propertiesAbstract.Add("PreferredRendererForQueryViewerCharts", GetValueForQueryRenderEnumAbstract(PreferredRendererForQueryViewerCharts));
            propertiesAbstract.Add("PreferredRendererForQueryViewerPivotsAndTables", GetValueForQueryRenderEnumAbstract(PreferredRendererForQueryViewerPivotsAndTables));

            propertiesAbstract.Add("XAxisLabels", this.XAxisLabels.ToString());

            // Maps each chart type to a compact name with no spaces, for example StackedColumn3D
            // to "StackedColumn3D". An unmatched value adds no ChartType key.
            switch (this.ChartType)
            {
                case ChartTypeEnum.Column: propertiesAbstract.Add("ChartType", "Column"); break;
                case ChartTypeEnum.Column3D: propertiesAbstract.Add("ChartType", "Column3D"); break;
                case ChartTypeEnum.StackedColumn: propertiesAbstract.Add("ChartType", "StackedColumn"); break;
                case ChartTypeEnum.StackedColumn3D: propertiesAbstract.Add("ChartType", "StackedColumn3D"); break;
                case ChartTypeEnum.Bar: propertiesAbstract.Add("ChartType", "Bar"); break;
                case ChartTypeEnum.StackedBar: propertiesAbstract.Add("ChartType", "StackedBar"); break;
                case ChartTypeEnum.Area: propertiesAbstract.Add("ChartType", "Area"); break;
                case ChartTypeEnum.StackedArea: propertiesAbstract.Add("ChartType", "StackedArea"); break;
                case ChartTypeEnum.Line: propertiesAbstract.Add("ChartType", "Line"); break;
                case ChartTypeEnum.Timeline: propertiesAbstract.Add("ChartType", "Timeline"); break;
                case ChartTypeEnum.Pie: propertiesAbstract.Add("ChartType", "Pie"); break;
                case ChartTypeEnum.Pie3D: propertiesAbstract.Add("ChartType", "Pie3D"); break;
                case ChartTypeEnum.Doughnut: propertiesAbstract.Add("ChartType", "Doughnut"); break;
                case ChartTypeEnum.Funnel: propertiesAbstract.Add("ChartType", "Funnel"); break;
                // The two combined chart types keep the same "&amp;" text that the markup builder
                // uses.
                case ChartTypeEnum.ColumnLine: propertiesAbstract.Add("ChartType", "Column &amp; Line"); break;
                case ChartTypeEnum.Column3DLine: propertiesAbstract.Add("ChartType", "Column 3D &amp; Line"); break;
            }

            // The abstract form uses the enum member names themselves, such as
            // "OnlyValuesSelector", instead of the display labels used in the markup.
            switch (this.AxesSelectors)
            {
                case AxesSelectorsEnum.BothSelectors: propertiesAbstract.Add("ShowAxesSelectors", "BothSelectors"); break;
                case AxesSelectorsEnum.OnlyValuesSelector: propertiesAbstract.Add("ShowAxesSelectors", "OnlyValuesSelector"); break;
                case AxesSelectorsEnum.OnlyFunctionTypeSelector: propertiesAbstract.Add("ShowAxesSelectors", "OnlyFunctionTypeSelector"); break;
                case AxesSelectorsEnum.NoneSelector: propertiesAbstract.Add("ShowAxesSelectors", "NoneSelector"); break;
            }

            // Only the two area values add ShowDataLabelsIn, so the key can never be added twice.
            switch (this.ShowDataLabels)
            {
                case ShowDataLabelsEnum.ColumnsArea:
                    propertiesAbstract.Add("ShowDataLabelsIn", "Columns");

                    break;
                case ShowDataLabelsEnum.RowsArea:
                    propertiesAbstract.Add("ShowDataLabelsIn", "Rows");

                    break;
            }

            propertiesAbstract.Add("Type", this.Type.ToString());

            return propertiesAbstract;
        }

        // Returns "flash" for AdobeFlashPlayer and "htmlandjs" for every other value, including
        // any value added to the enum later.
        private string GetValueForQueryRenderEnumAbstract(QueryRenderEnum render)
        {
            switch (render)
            {
                case QueryRenderEnum.AdobeFlashPlayer: return "flash";
                default:
                    {
                        return "htmlandjs";
                    }
            }
        }

        // Returns "AdobeFlashPlayer" for that member and "JavaScript" for every other value.
        private string GetValueForQueryRenderEnumHTML(QueryRenderEnum render)
        {
            switch (render)
            {
                case QueryRenderEnum.AdobeFlashPlayer: return "AdobeFlashPlayer";
                default:
                    {
                        return "JavaScript";
                    }
            }
        }

        #endregion

        #region IVariablesGenerator

        // An iterator, so none of this runs until the caller enumerates the result. It expects the
        // part's KBObject to be a WebPanel, and each variable is created in that panel's variable
        // collection. It yields ten variables whose ids match the class's VariableDef attributes.
        IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varParts)
        {
            WebPanel wp = varParts.KBObject as WebPanel;

            {
                // Each block creates a new Variable, has DataType.ParseInto apply the named data
                // type to it within the panel's model, and pairs it with its VariableDef id
                // through FormVariable.
                Variable var = new Variable(wp.Variables);
                DataType.ParseInto(wp.Model, @"QueryViewerDragAndDropData", var);
                yield return new FormVariable(var, "DragAndDropData");
            }
            {
                Variable var = new Variable(wp.Variables);
                DataType.ParseInto(wp.Model, @"QueryViewerItemExpandData", var);
                yield return new FormVariable(var, "ItemExpandData");
            }
            {
                Variable var = new Variable(wp.Variables);
                DataType.ParseInto(wp.Model, @"QueryViewerItemCollapseData", var);
                yield return new FormVariable(var, "ItemCollapseData");
            }
            {
                Variable var = new Variable(wp.Variables);
                DataType.ParseInto(wp.Model, @"QueryViewerFilterChangedData", var);
                yield return new FormVariable(var, "FilterChangedData");
            }
            {
                Variable var = new Variable(wp.Variables);
                DataType.ParseInto(wp.Model, @"QueryViewerItemClickData", var);
                yield return new FormVariable(var, "ItemClickData");
            }
            {
                Variable var = new Variable(wp.Variables);
                DataType.ParseInto(wp.Model, @"QueryViewerItemDoubleClickData", var);
                yield return new FormVariable(var, "ItemDoubleClickData");
            }

            // Axes
            {
                // The Axes variable is the one the markup references. The Axis variable below uses
                // the dotted type name QueryViewerAxes.Axis.
                Variable var = new Variable(wp.Variables);
                DataType.ParseInto(wp.Model, @"QueryViewerAxes", var);
                yield return new FormVariable(var, "Axes");
            }
            {
                Variable var = new Variable(wp.Variables);
                DataType.ParseInto(wp.Model, @"QueryViewerAxes.Axis", var);
                yield return new FormVariable(var, "Axis");
            }

            // Parameters
            {
                // Parameters is referenced in the markup. Parameter uses the dotted type name
                // QueryViewerParameters.Parameter and, like Axis, is only declared here.
                Variable var = new Variable(wp.Variables);
                DataType.ParseInto(wp.Model, @"QueryViewerParameters", var);
                yield return new FormVariable(var, "Parameters");
            }
            {
                Variable var = new Variable(wp.Variables);
                DataType.ParseInto(wp.Model, @"QueryViewerParameters.Parameter", var);
                yield return new FormVariable(var, "Parameter");
            }
        }

        #endregion

        // Hides only ChartType, and only when the bag's Type is PivotTable or Table. For example,
        // Type=Table returns false for "ChartType", and every other property name returns true.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "ChartType" &&
                (propertyBag.GetPropertyValue<TypeEnum>("Type") == TypeEnum.PivotTable ||
                propertyBag.GetPropertyValue<TypeEnum>("Type") == TypeEnum.Table))
                return false;
            return true;
        }

        // Returns a fixed help page id that does not depend on any property value.
        public override int GetHelpPageId()
        {
            return 20183;
        }
    }
}
