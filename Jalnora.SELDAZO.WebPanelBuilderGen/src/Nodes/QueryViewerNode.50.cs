/*
 * Defines the designer node for a query viewer control placed on web panels, with its settings and
 * the output generated from them. Each setting lives in the node's property bag under its own name
 * and is read back when the control is rendered. Rendering takes one of two paths: GetWebForm
 * builds a gxQueryViewer markup element, and GetAbstractWebForm builds a key/value dictionary for
 * WebLayoutHelper.UserControl. The variables named in the VariableDef attributes are created in
 * GetVariables, and both render paths bind to them by reference. IsVisibleProperty hides ChartType
 * whenever the output Type is a table or pivot table.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using System.ComponentModel;
using Jalnora.Elderen.Common;
using Jalnora.Elderen.Common.Objects;
using Jalnora.Elderen.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Elderen.Common.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner.Documentation;
using Jalnora.Architecture.Common.Objects;
using LanviRa.Resources;
using System.Drawing;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Packages.Common;
using Jalnora.Common.Properties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    #region Node definition

    // Registers the node type with the designer; CaptionProperties points at InternalName, which
    // is also what the InternalCaption override below returns once it is set.
    [NodeDefinition(
        "QueryViewer", false,
        "LanviRa.Resources.Icons, QueryViewer",
        typeof(Icons),
        InternalNameVisible = true,
        InternalNameDescription = "ControlName",
        CaptionProperties = "InternalName")]
    #endregion

    #region Control definition

    [ControlDef("QueryViewer", ControlType_Enum.Server, ControlVisibilityType_Enum.Both, "QueryViewer_{InternalName}", false)]
    #endregion

    #region Variables definition

    [VariableDef("Axes",VariableVisibilityType_Enum.Both, "{InternalName}_Axes", false)]
	[VariableDef("AggregationChangedData", VariableVisibilityType_Enum.Both, "{InternalName}_AggregationChangedData", false)]
	[VariableDef("DragAndDropData", VariableVisibilityType_Enum.Both, "{InternalName}_DragAndDropData", false)]
	[VariableDef("FilterChangedData", VariableVisibilityType_Enum.Both, "{InternalName}_FilterChangedData", false)]
	[VariableDef("ItemClickData", VariableVisibilityType_Enum.Both, "{InternalName}_ItemClickData", false)]
	[VariableDef("ItemCollapseData", VariableVisibilityType_Enum.Both, "{InternalName}_ItemCollapseData", false)]
	[VariableDef("ItemDoubleClickData", VariableVisibilityType_Enum.Both, "{InternalName}_ItemDoubleClickData", false)]
	[VariableDef("ItemExpandData", VariableVisibilityType_Enum.Both, "{InternalName}_ItemExpandData", false)]
	[VariableDef("Parameters", VariableVisibilityType_Enum.Both, "{InternalName}_Parameters", false)]
	[VariableDef("Parameter", VariableVisibilityType_Enum.Both, "{InternalName}_Parameter", false)]
	[VariableDef("Axis", VariableVisibilityType_Enum.Both, "{InternalName}_Axis", false)]

	#endregion Variables definition

    public partial class QueryViewerNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, INodeIsVisibleProperty
    {
        // Shows the internal name as the node's caption, falling back to the base caption while
        // that name is null or empty, as for a node that has not been named yet.
        public override string InternalCaption
        {
            get
            {
                if (string.IsNullOrEmpty(this.InternalName))
                {
                    return base.InternalCaption;
                }
                return this.InternalName;
            }
        }

        // Written into the markup exactly as stored, and left out of the abstract dictionary
        // entirely when it is empty.
        [NodePropertyDefinition]
        [Category("General")]
        [DefaultValue("")]
        public string AutoRefreshGroup
        {
            // Like every property on this node, the getter and setter share one string key equal
            // to the property name; the two strings must stay identical or the setter's value will
            // not be read back.
            get { return this.GetPropertyValue<string>("AutoRefreshGroup"); }
            set { this.SetPropertyValue("AutoRefreshGroup", value); }
        }

		// Stores a reference limited to query objects; when it is set, both render paths resolve
		// it against a model to emit the object's name next to the reference text.
		[NodePropertyDefinition]
		[Category("Data Bindings")]
		[DefaultValue("")]
		[KBObjectReferenceSettings(typeof(Jalnora.GXplorer.Common.Objects.QueryObject))]
		public KBObjectReference Object
		{
			get { return this.GetPropertyValue<KBObjectReference>("Object"); }
			set { this.SetPropertyValue("Object", value); }
		}

		[NodePropertyDefinition]
		[Category("Data Bindings")]
		[DefaultValue("false")]
		public bool UseCache
		{
			get { return this.GetPropertyValue<bool>("UseCache"); }
			set { this.SetPropertyValue("UseCache", value); }
		}

		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue("false")]
		public bool ShrinkToFit
		{
			get { return this.GetPropertyValue<bool>("ShrinkToFit"); }
			set { this.SetPropertyValue("ShrinkToFit", value); }
		}

        [NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue("false")]

		public bool AutoResize
        {
            get { return this.GetPropertyValue<bool>("AutoResize"); }
            set { this.SetPropertyValue("AutoResize", value); }
        }

		// Kept as a string checked by MeasureValidResolver rather than as a number, and copied
		// verbatim into the Width attribute and dictionary entry; Height, FontSize,
		// ExportHeaderSize and PageSize are handled the same way.
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Appearance")]
		[DefaultValue("580")]
		public string Width
        {
            get { return this.GetPropertyValue<string>("Width"); }
            set { this.SetPropertyValue("Width", value); }
        }

        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Appearance")]
		[DefaultValue("470")]
		public string Height
        {
            get { return this.GetPropertyValue<string>("Height"); }
            set { this.SetPropertyValue("Height", value); }
        }

        [NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue("false")]
		public bool HideMeasuresPropertiesBox
        {
            get { return this.GetPropertyValue<bool>("HideMeasuresPropertiesBox"); }
            set { this.SetPropertyValue("HideMeasuresPropertiesBox", value); }
        }

		// Has no declared default; each member maps to display text in the markup ("All", "Values
		// only", and so on) but to its own member name in the abstract dictionary.
		[NodePropertyDefinition]
		[Category("Appearance")]
		public AxesSelectorsEnum AxesSelectors
        {
            get { return this.GetPropertyValue<AxesSelectorsEnum>("AxesSelectors"); }
            set { this.SetPropertyValue("AxesSelectors", value); }
        }

		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue("false")]
		public bool DisableExpandCollapse
        {
            get { return this.GetPropertyValue<bool>("DisableExpandCollapse"); }
            set { this.SetPropertyValue("DisableExpandCollapse", value); }
        }

		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue("false")]
		public bool AllowChangeAxesOrder
        {
            get { return this.GetPropertyValue<bool>("AllowChangeAxesOrder"); }
            set { this.SetPropertyValue("AllowChangeAxesOrder", value); }
        }

		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue("false")]
		public bool DisableColumnSort
        {
            get { return this.GetPropertyValue<bool>("DisableColumnSort"); }
            set { this.SetPropertyValue("DisableColumnSort", value); }
        }

		[NodePropertyDefinition]
		[Category("Appearance/Font")]
		[DefaultValue("Verdana")]
		public string FontFamily
        {
            get { return this.GetPropertyValue<string>("FontFamily"); }
            set { this.SetPropertyValue("FontFamily", value); }
        }

        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Appearance/Font")]
		[DefaultValue("11")]
		public string FontSize
        {
            get { return this.GetPropertyValue<string>("FontSize"); }
            set { this.SetPropertyValue("FontSize", value); }
        }

        // Stored as a Color but emitted through Color.Name, so the default Black is written as
        // "Black", while a color that is not a named one comes out as its ARGB hex string.
        [NodePropertyDefinition]
		[Category("Appearance/Font")]
		[DefaultValue("Black")]
		public Color FontColor
        {
            get { return this.GetPropertyValue<Color>("FontColor"); }
            set { this.SetPropertyValue("FontColor", value); }
        }

		// Escaped for the attribute in the markup path but added raw, and even when empty, in the
		// abstract path.
		[NodePropertyDefinition]
		[Category("Export")]
		[DefaultValue("")]
		public string ExportHeader
        {
            get { return this.GetPropertyValue<string>("ExportHeader"); }
            set { this.SetPropertyValue("ExportHeader", value); }
        }

		// Emitted under the name ExportHeaderHeight in both outputs, not under this property's own
		// name.
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Export")]
		[DefaultValue("0")]
		public string ExportHeaderSize
        {
            get { return this.GetPropertyValue<string>("ExportHeaderSize"); }
            set { this.SetPropertyValue("ExportHeaderSize", value); }
        }

        [NodePropertyDefinition]
		[Category("Export")]
		[DefaultValue(true)]
		public bool ExportToXML
        {
            get { return this.GetPropertyValue<bool>("ExportToXML"); }
            set { this.SetPropertyValue("ExportToXML", value); }
        }

        [NodePropertyDefinition]
		[Category("Export")]
		[DefaultValue(true)]
		public bool ExportToHTML
        {
            get { return this.GetPropertyValue<bool>("ExportToHTML"); }
            set { this.SetPropertyValue("ExportToHTML", value); }
        }

        [NodePropertyDefinition]
		[Category("Export")]
		[DefaultValue(true)]
		public bool ExportToXLS
        {
            get { return this.GetPropertyValue<bool>("ExportToXLS"); }
            set { this.SetPropertyValue("ExportToXLS", value); }
        }

        [NodePropertyDefinition]
		[Category("Export")]
		[DefaultValue(true)]
		public bool ExportToXLSX
        {
            get { return this.GetPropertyValue<bool>("ExportToXLSX"); }
            set { this.SetPropertyValue("ExportToXLSX", value); }
        }

        [NodePropertyDefinition]
		[Category("Export")]
		[DefaultValue(true)]
		public bool ExportToPDF
        {
            get { return this.GetPropertyValue<bool>("ExportToPDF"); }
            set { this.SetPropertyValue("ExportToPDF", value); }
        }

		// Emitted by its enum member name, and read by IsVisibleProperty to decide whether
		// ChartType is shown in the property grid.
		[NodePropertyDefinition]
		[Category("Output")]
		public TypeEnum Type
        {
            get { return this.GetPropertyValue<TypeEnum>("Type"); }
            set { this.SetPropertyValue("Type", value); }
        }

        // The visibility resolver names Type, the same property IsVisibleProperty reads to hide
        // this one for table outputs; the chart type is still written to both outputs whatever
        // Type is.
        [NodePropertyDefinition]
		[Category("Output")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Type")]
		public ChartTypeEnum ChartType
        {
            get { return this.GetPropertyValue<ChartTypeEnum>("ChartType"); }
            set { this.SetPropertyValue("ChartType", value); }
        }

        // The property name starts in lower case, but both outputs emit it as XAxisTitle;
        // yAxisTitle becomes YAxisTitle the same way.
        [NodePropertyDefinition]
		[Category("Output")]
		public string xAxisTitle
        {
            get { return this.GetPropertyValue<string>("xAxisTitle"); }
            set { this.SetPropertyValue("xAxisTitle", value); }
        }

        [NodePropertyDefinition]
		[Category("Output")]
		public string yAxisTitle
        {
            get { return this.GetPropertyValue<string>("yAxisTitle"); }
            set { this.SetPropertyValue("yAxisTitle", value); }
        }

		// Each renderer choice maps to different text per output: "AdobeFlashPlayer" or
		// "JavaScript" in the markup, "flash" or "htmlandjs" in the dictionary.
		[NodePropertyDefinition]
		[Category("Output")]
		public QueryRenderEnum PreferredRendererForQueryViewerCharts
        {
            get { return this.GetPropertyValue<QueryRenderEnum>("PreferredRendererForQueryViewerCharts"); }
            set { this.SetPropertyValue("PreferredRendererForQueryViewerCharts", value); }
        }

		[NodePropertyDefinition]
		[Category("Output")]
		public QueryRenderEnum PreferredRendererForQueryViewerPivotsAndTables
        {
            get { return this.GetPropertyValue<QueryRenderEnum>("PreferredRendererForQueryViewerPivotsAndTables"); }
            set { this.SetPropertyValue("PreferredRendererForQueryViewerPivotsAndTables", value); }
        }

		[NodePropertyDefinition]
		[Category("Output")]
		[DefaultValue(true)]
		public bool Paging
        {
            get { return this.GetPropertyValue<bool>("Paging"); }
            set { this.SetPropertyValue("Paging", value); }
        }

		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Output")]
		[DefaultValue("10")]
		public string PageSize
        {
            get { return this.GetPropertyValue<string>("PageSize"); }
            set { this.SetPropertyValue("PageSize", value); }
        }

		[NodePropertyDefinition]
		[Category("Output")]
		public XAxisLabelsEnum XAxisLabels
        {
            get { return this.GetPropertyValue<XAxisLabelsEnum>("XAxisLabels"); }
            set { this.SetPropertyValue("XAxisLabels", value); }
        }

		[NodePropertyDefinition]
		[Category("Output")]
		[DefaultValue(true)]
		public bool ShowValues
        {
            get { return this.GetPropertyValue<bool>("ShowValues"); }
            set { this.SetPropertyValue("ShowValues", value); }
        }

		// Only the ColumnsArea and RowsArea members produce a ShowDataLabelsIn value; any other
		// value leaves that attribute and key out.
		[NodePropertyDefinition]
		[Category("Output")]
		public ShowDataLabelsEnum ShowDataLabels
        {
            get { return this.GetPropertyValue<ShowDataLabelsEnum>("ShowDataLabels"); }
            set { this.SetPropertyValue("ShowDataLabels", value); }
        }

        [NodePropertyDefinition]
		[Category("State management")]
		[DefaultValue(true)]
		public bool RememberLayout
        {
			get { return this.GetPropertyValue<bool>("RememberLayout"); }
			set { this.SetPropertyValue("RememberLayout", value); }
		}

		// Wraps the attribute string in a self-closing element; because every attribute ends in a
		// space, the result looks like <gxQueryViewer ControlName="..." ... Type="..." ... />.
		public string GetWebForm(WebFormPart webFormPart)
		{
			return string.Format("<gxQueryViewer {0} />", GetUserControlProperties(webFormPart));
		}

		// Text properties such as ExportHeader and the axis titles are escaped for the
		// attribute. Every attribute carries a trailing space, so the pieces can be concatenated
		// directly.
		private string GetUserControlProperties(WebFormPart webFormPart)
		{
			// Attributes are appended in a fixed order, so the generated markup for two nodes with
			// the same settings is identical text.
			StringBuilder sb = new StringBuilder();
			sb.AppendFormat("ControlName=\"{0}\" ", this.GetControlNameFromId("QueryViewer"));
			sb.AppendFormat("Height=\"{0}\" ", Height);
			sb.AppendFormat("Width=\"{0}\" ", Width);
			sb.AppendFormat("FontFamily=\"{0}\" ", FontFamily);
			sb.AppendFormat("FontSize=\"{0}\" ", FontSize);
			// Named colors give readable values such as "Black"; other colors come out as hex
			// digits.
			sb.AppendFormat("FontColor=\"{0}\" ", FontColor.Name);
			// SecurityElement.Escape turns a title like A & B into A &amp; B; a null title yields
			// null, which AppendFormat writes as an empty attribute value.
			sb.AppendFormat("XAxisTitle=\"{0}\" ", System.Security.SecurityElement.Escape(xAxisTitle));
			sb.AppendFormat("YAxisTitle=\"{0}\" ", System.Security.SecurityElement.Escape(yAxisTitle));
			sb.AppendFormat("AutoRefreshGroup=\"{0}\" ", AutoRefreshGroup);
			sb.AppendFormat("PageSize=\"{0}\" ", PageSize);
			sb.AppendFormat("ExportHeader=\"{0}\" ", System.Security.SecurityElement.Escape(ExportHeader));
			// Boolean settings are written as the literal text "True" or "False" rather than
			// formatted by the runtime, and the abstract path uses the same two strings.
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
			// With no query object selected, neither Object nor ObjectName is written; when one
			// is, the reference is resolved against the web form part's model to read its name.
			if (Object != null)
			{
				KBObject AuxSqlObject = Object.GetKBObject(webFormPart.Model);
				sb.AppendFormat("Object=\"{0}\" ", Object);
				sb.AppendFormat("ObjectName=\"{0}\" ", AuxSqlObject.Name);
            }
			// Event variables are bound by reference with a leading "&". This output is markup, so
			// the ampersand is written as the "&amp;" entity. For a control named QV1, the result
			// is Axes="&amp;QV1_Axes", using the "{InternalName}_Axes" pattern declared on the
			// class.
			sb.AppendFormat("Axes=\"&amp;{0}\" ", this.GetVariableNameFromId("Axes"));
			sb.AppendFormat("AggregationChangedData=\"&amp;{0}\" ", this.GetVariableNameFromId("AggregationChangedData"));
			sb.AppendFormat("DragAndDropData=\"&amp;{0}\" ", this.GetVariableNameFromId("DragAndDropData"));
			sb.AppendFormat("FilterChangedData=\"&amp;{0}\" ", this.GetVariableNameFromId("FilterChangedData"));
			sb.AppendFormat("ItemClickData=\"&amp;{0}\" ", this.GetVariableNameFromId("ItemClickData"));
			sb.AppendFormat("ItemCollapseData=\"&amp;{0}\" ", this.GetVariableNameFromId("ItemCollapseData"));
			sb.AppendFormat("ItemDoubleClickData=\"&amp;{0}\" ", this.GetVariableNameFromId("ItemDoubleClickData"));
			sb.AppendFormat("ItemExpandData=\"&amp;{0}\" ", this.GetVariableNameFromId("ItemExpandData"));
			sb.AppendFormat("Parameters=\"&amp;{0}\" ", this.GetVariableNameFromId("Parameters"));
			// AllowChangeAxesOrder comes after the variable bindings here, while in the abstract
			// dictionary it sits among the other flags; only the position differs, not the value.
			sb.AppendFormat("AllowChangeAxesOrder=\"{0}\" ", AllowChangeAxesOrder ? "True" : "False");
			sb.AppendFormat("ExportHeaderHeight=\"{0}\" ", ExportHeaderSize);
			sb.AppendFormat("XAxisLabels=\"{0}\" ", XAxisLabels.ToString());
			// Maps each chart type to display text with spaces, such as "Stacked column 3D"; a
			// ChartType value not listed here writes no ChartType attribute at all.
			switch (this.ChartType)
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
				case ChartTypeEnum.Timeline:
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
					// The ampersand in the combined chart names is written as "&amp;" because this
					// text lands inside a markup attribute.
					sb.AppendFormat("ChartType=\"Column &amp; Line\" ");
					break;
				case ChartTypeEnum.Column3DLine:
					sb.AppendFormat("ChartType=\"Column 3D &amp; Line\" ");
					break;
			}

			// BothSelectors becomes "All", OnlyValuesSelector "Values only",
			// OnlyFunctionTypeSelector "Indicators only" and NoneSelector "None"; any other value
			// writes no ShowAxesSelectors attribute.
			switch (this.AxesSelectors)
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

			// Only these two members add the attribute, so other values leave the label placement
			// to the control.
			switch (this.ShowDataLabels)
			{
				case ShowDataLabelsEnum.ColumnsArea:
					sb.AppendFormat("ShowDataLabelsIn=\"Columns\" ");
					break;
				case ShowDataLabelsEnum.RowsArea:
					sb.AppendFormat("ShowDataLabelsIn=\"Rows\" ");
					break;
			}
			// The two renderer settings go through the markup-side mapping, so an unlisted value
			// is written as "JavaScript".
			sb.AppendFormat("Type=\"{0}\" ", Type.ToString());
			sb.AppendFormat("PreferredRendererForQueryViewerCharts=\"{0}\" ", GetValueForQueryRenderEnumHTML(this.PreferredRendererForQueryViewerCharts));
			sb.AppendFormat("PreferredRendererForQueryViewerPivotsAndTables=\"{0}\" ", GetValueForQueryRenderEnumHTML(this.PreferredRendererForQueryViewerPivotsAndTables));
			return sb.ToString();
		}

		// Builds the same control as a dictionary and hands it, with the control name and the
		// "QueryViewer" type, to WebLayoutHelper.UserControl, using the designer part's model
		// rather than the web form part's.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			Dictionary<string, object> obj = GetQueryPropertiesAbstract(webFormPart);
			return WebLayoutHelper.UserControl(this.FormDesignerPart.Model, this.GetControlNameFromId("QueryViewer"), "QueryViewer", obj);
		}

		private Dictionary<string, object> GetQueryPropertiesAbstract(WebFormPart webFormPart)
		{
			// Dictionary.Add throws on a repeated key; each key below is added at most once, since
			// every switch adds a single entry, so new entries must not reuse a key.
			Dictionary<string, object> obj = new Dictionary<string, object>();
			obj.Add("Height", this.Height);
			obj.Add("Width", this.Width);
			obj.Add("FontFamily", this.FontFamily);
			obj.Add("FontSize", this.FontSize);
			obj.Add("FontColor", this.FontColor.Name);
			// Unlike the markup path, which always writes these attributes, empty titles and an
			// empty AutoRefreshGroup are left out of the dictionary.
			if (!string.IsNullOrEmpty(this.xAxisTitle))
				obj.Add("XAxisTitle", this.xAxisTitle);
			if (!string.IsNullOrEmpty(this.yAxisTitle))
				obj.Add("YAxisTitle", this.yAxisTitle);
			if (!string.IsNullOrEmpty(this.AutoRefreshGroup))
				obj.Add("AutoRefreshGroup", this.AutoRefreshGroup);
			obj.Add("PageSize", this.PageSize);
			obj.Add("ExportHeader", this.ExportHeader);
			obj.Add("HideMeasuresPropertiesBox", this.HideMeasuresPropertiesBox ? "True" : "False");
			obj.Add("ExportToPDF", this.ExportToPDF ? "True" : "False");
			obj.Add("UseCache", this.UseCache ? "True" : "False");
			obj.Add("RememberLayout", this.RememberLayout ? "True" : "False");
			obj.Add("DisableExpandCollapse", this.DisableExpandCollapse ? "True" : "False");
			obj.Add("DisableColumnSort", this.DisableColumnSort ? "True" : "False");
			obj.Add("ShowValues", this.ShowValues ? "True" : "False");
			obj.Add("AutoResize", this.AutoResize ? "True" : "False");
			obj.Add("Paging", this.Paging ? "True" : "False");
			obj.Add("ExportToXML", this.ExportToXML ? "True" : "False");
			obj.Add("ExportToHTML", this.ExportToHTML ? "True" : "False");
			obj.Add("ExportToXLS", this.ExportToXLS ? "True" : "False");
			obj.Add("ExportToXLSX", this.ExportToXLSX ? "True" : "False");
			obj.Add("ShrinkToFit", this.ShrinkToFit ? "True" : "False");
			obj.Add("AllowChangeAxesOrder", this.AllowChangeAxesOrder ? "True" : "False");
			obj.Add("ExportHeaderHeight", this.ExportHeaderSize);
			// Same rule as the markup path: both keys are present only when a query object is set,
			// and the name comes from resolving the reference in the web form part's model.
			if (Object != null)
			{
				KBObject AuxSqlObject = Object.GetKBObject(webFormPart.Model);
				obj.Add("Object", this.Object.ToString());
				obj.Add("ObjectName", AuxSqlObject.Name);
			}
			// The variable prefix is a plain "&" here because this is not markup; for a control
			// named QV1 this gives "&QV1_Axes".
			obj.Add("Axes", string.Format("&{0}", this.GetVariableNameFromId("Axes")));
			obj.Add("AggregationChangedData", string.Format("&{0}", this.GetVariableNameFromId("AggregationChangedData")));
			obj.Add("DragAndDropData", string.Format("&{0}", this.GetVariableNameFromId("DragAndDropData")));
			obj.Add("FilterChangedData", string.Format("&{0}", this.GetVariableNameFromId("FilterChangedData")));
			obj.Add("ItemClickData", string.Format("&{0}", this.GetVariableNameFromId("ItemClickData")));
			obj.Add("ItemCollapseData", string.Format("&{0}", this.GetVariableNameFromId("ItemCollapseData")));
			obj.Add("ItemDoubleClickData", string.Format("&{0}", this.GetVariableNameFromId("ItemDoubleClickData")));
			obj.Add("ItemExpandData", string.Format("&{0}", this.GetVariableNameFromId("ItemExpandData")));
			obj.Add("Parameters", string.Format("&{0}", this.GetVariableNameFromId("Parameters")));
			// Uses the abstract-side mapping, so the values are "flash" or "htmlandjs" instead of
			// the markup names.
			obj.Add("PreferredRendererForQueryViewerCharts", GetValueForQueryRenderEnumAbstract(this.PreferredRendererForQueryViewerCharts));
			obj.Add("PreferredRendererForQueryViewerPivotsAndTables", GetValueForQueryRenderEnumAbstract(this.PreferredRendererForQueryViewerPivotsAndTables));
			obj.Add("XAxisLabels", this.XAxisLabels.ToString());
			// Chart types are added as compact names without spaces, such as "StackedColumn3D",
			// rather than the markup display text; an unlisted value adds no ChartType key.
			switch (this.ChartType)
			{
				case ChartTypeEnum.Column:
					obj.Add("ChartType", "Column");
					break;
				case ChartTypeEnum.Column3D:
					obj.Add("ChartType", "Column3D");
					break;
				case ChartTypeEnum.StackedColumn:
					obj.Add("ChartType", "StackedColumn");
					break;
				case ChartTypeEnum.StackedColumn3D:
					obj.Add("ChartType", "StackedColumn3D");
					break;
				case ChartTypeEnum.Bar:
					obj.Add("ChartType", "Bar");
					break;
				case ChartTypeEnum.StackedBar:
					obj.Add("ChartType", "StackedBar");
					break;
				case ChartTypeEnum.Area:
					obj.Add("ChartType", "Area");
					break;
				case ChartTypeEnum.StackedArea:
					obj.Add("ChartType", "StackedArea");
					break;
				case ChartTypeEnum.Line:
					obj.Add("ChartType", "Line");
					break;
				case ChartTypeEnum.Timeline:
					obj.Add("ChartType", "Timeline");
					break;
				case ChartTypeEnum.Pie:
					obj.Add("ChartType", "Pie");
					break;
				case ChartTypeEnum.Pie3D:
					obj.Add("ChartType", "Pie3D");
					break;
				case ChartTypeEnum.Doughnut:
					obj.Add("ChartType", "Doughnut");
					break;
				case ChartTypeEnum.Funnel:
					obj.Add("ChartType", "Funnel");
					break;
				case ChartTypeEnum.ColumnLine:
					// This value keeps the "&amp;" entity in the raw dictionary, unlike the "&"
					// variable prefixes above. This matches the markup text exactly, so a change
					// to one should be made to the other too.
					obj.Add("ChartType", "Column &amp; Line");
					break;
				case ChartTypeEnum.Column3DLine:
					obj.Add("ChartType", "Column 3D &amp; Line");
					break;
			}

			// The abstract output uses the enum member names directly, so BothSelectors stays
			// "BothSelectors" instead of "All".
			switch (this.AxesSelectors)
			{
				case AxesSelectorsEnum.BothSelectors:
					obj.Add("ShowAxesSelectors", "BothSelectors");
					break;
				case AxesSelectorsEnum.OnlyValuesSelector:
					obj.Add("ShowAxesSelectors", "OnlyValuesSelector");
					break;
				case AxesSelectorsEnum.OnlyFunctionTypeSelector:
					obj.Add("ShowAxesSelectors", "OnlyFunctionTypeSelector");
					break;
				case AxesSelectorsEnum.NoneSelector:
					obj.Add("ShowAxesSelectors", "NoneSelector");
					break;
			}

			switch (this.ShowDataLabels)
			{
				case ShowDataLabelsEnum.ColumnsArea:
					obj.Add("ShowDataLabelsIn", "Columns");
					break;
				case ShowDataLabelsEnum.RowsArea:
					obj.Add("ShowDataLabelsIn", "Rows");
					break;
			}

			// Type is the last key added and, as in the markup, is the enum member name.
			obj.Add("Type", this.Type.ToString());
			return obj;
		}

		// Only AdobeFlashPlayer maps to "flash"; JavaScript and any other value fall through to
		// "htmlandjs".
		private string GetValueForQueryRenderEnumAbstract(QueryRenderEnum render)
		{
			string value = string.Empty;

			switch (render)
			{
				case QueryRenderEnum.AdobeFlashPlayer:
					value = "flash";
					break;
				case QueryRenderEnum.JavaScript:
				default:
					value = "htmlandjs";
					break;
			}

			return value;
		}

		// Same choice as the abstract mapping but with the markup spellings; every value other
		// than AdobeFlashPlayer becomes "JavaScript".
		private string GetValueForQueryRenderEnumHTML(QueryRenderEnum render)
		{
			string value = string.Empty;

			switch (render)
			{
				case QueryRenderEnum.AdobeFlashPlayer:
					value = "AdobeFlashPlayer";
					break;
				case QueryRenderEnum.JavaScript:
				default:
					value = "JavaScript";
					break;
			}

			return value;
		}

		// An iterator, so nothing runs until the result is enumerated; it then yields eleven
		// variables, one for each VariableDef on the class, each labelled with the id the render
		// paths pass to GetVariableNameFromId.
		IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varParts)
		{
			// The owning object is expected to be a web panel; if the cast gives null, the first
			// access to webPanel.Variables throws when enumeration starts.
			WebPanel webPanel = varParts.KBObject as WebPanel;

			Variable variable;

			// Each variable is created in the web panel's variable collection, then its type is
			// set by parsing a data type name in that panel's model.
			variable = new Variable(webPanel.Variables);
			Jalnora.Elderen.Common.Types.DataType.ParseInto(webPanel.Model, "QueryViewerDragAndDropData", variable);
			yield return new FormVariable(variable, "DragAndDropData");

			variable = new Variable(webPanel.Variables);
			Jalnora.Elderen.Common.Types.DataType.ParseInto(webPanel.Model, "QueryViewerItemExpandData", variable);
			yield return new FormVariable(variable, "ItemExpandData");

			variable = new Variable(webPanel.Variables);
			Jalnora.Elderen.Common.Types.DataType.ParseInto(webPanel.Model, "QueryViewerItemCollapseData", variable);
			yield return new FormVariable(variable, "ItemCollapseData");

			variable = new Variable(webPanel.Variables);
			Jalnora.Elderen.Common.Types.DataType.ParseInto(webPanel.Model, "QueryViewerFilterChangedData", variable);
			yield return new FormVariable(variable, "FilterChangedData");

			variable = new Variable(webPanel.Variables);
			Jalnora.Elderen.Common.Types.DataType.ParseInto(webPanel.Model, "QueryViewerAggregationChangedData", variable);
			yield return new FormVariable(variable, "AggregationChangedData");

			variable = new Variable(webPanel.Variables);
			Jalnora.Elderen.Common.Types.DataType.ParseInto(webPanel.Model, "QueryViewerItemClickData", variable);
			yield return new FormVariable(variable, "ItemClickData");

			variable = new Variable(webPanel.Variables);
			Jalnora.Elderen.Common.Types.DataType.ParseInto(webPanel.Model, "QueryViewerItemDoubleClickData", variable);
			yield return new FormVariable(variable, "ItemDoubleClickData");

			variable = new Variable(webPanel.Variables);
			Jalnora.Elderen.Common.Types.DataType.ParseInto(webPanel.Model, "QueryViewerAxes", variable);
			yield return new FormVariable(variable, "Axes");

			variable = new Variable(webPanel.Variables);
			// Axis and Parameter take the item types of the Axes and Parameters collections,
			// written as "Collection.Item"; neither render path binds these two variables to the
			// control.
			Jalnora.Elderen.Common.Types.DataType.ParseInto(webPanel.Model, "QueryViewerAxes.Axis", variable);
			yield return new FormVariable(variable, "Axis");

			variable = new Variable(webPanel.Variables);
			Jalnora.Elderen.Common.Types.DataType.ParseInto(webPanel.Model, "QueryViewerParameters", variable);
			yield return new FormVariable(variable, "Parameters");

			variable = new Variable(webPanel.Variables);
			Jalnora.Elderen.Common.Types.DataType.ParseInto(webPanel.Model, "QueryViewerParameters.Parameter", variable);
			yield return new FormVariable(variable, "Parameter");
		}

		// Answers the property grid's visibility question; every property except ChartType is
		// always visible.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{

			if (propertyName == "ChartType")
			{
				// Reads Type from the bag passed in, not from this node, so ChartType is hidden
				// when that bag's Type is PivotTable or Table and shown for every other type.
				return (propertyBag.GetPropertyValue<TypeEnum>("Type") != TypeEnum.PivotTable && propertyBag.GetPropertyValue<TypeEnum>("Type") != TypeEnum.Table);
			}
			return true;

		}

		public override int GetHelpPageId()
		{
			return 20183;
		}

	}
}
