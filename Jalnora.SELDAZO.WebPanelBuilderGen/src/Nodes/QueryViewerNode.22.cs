/*
 * Defines a designer node for a query viewer user control placed on a web panel. Its settings live
 * in the node's property bag behind typed properties. It renders them in two forms: attribute
 * markup through GetWebForm, or a name-to-value map handed to WebLayoutHelper through
 * GetAbstractWebForm. Both forms point at the same helper variables. GetVariables yields those as
 * typed variables under the same ids as the class's VariableDef attributes. Switches translate
 * enum settings into the strings each form expects, and IsVisibleProperty hides chart and map
 * settings that do not apply to the chosen Type.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using Artech.Architecture.Common.Objects;
	using Artech.Genexus.Common;
	using Artech.Genexus.Common.Objects;
	using Artech.Genexus.Common.Parts;
	using Artech.Genexus.Common.Properties;
	using Artech.Genexus.Common.Resolvers;
	using Artech.Genexus.Common.Types;
	using Artech.GXplorer.Common.Objects;
	using Jalnora.SELDAZO.Common.Helpers;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Generator.Layout;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
	using System.Linq;
	using System.Reflection;
	using System.Security;
	using System.Text;

	[VariableDef("Axis", VariableVisibilityType_Enum.Client, "{InternalName}_Axis", false)]
	[ControlDef("QueryViewer", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Outer, "QueryViewer_{InternalName}", false)]
	[NodeDefinition("QueryViewer", false, "LanviRa.Resources.Icons, QueryViewer", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	[VariableDef("ItemDoubleClickData", VariableVisibilityType_Enum.Client, "{InternalName}_ItemDoubleClickData", false)]
	[VariableDef("Axes", VariableVisibilityType_Enum.Client, "{InternalName}_Axes", false)]
	[VariableDef("Parameters", VariableVisibilityType_Enum.Client, "{InternalName}_Parameters", false)]
	[VariableDef("ItemClickData", VariableVisibilityType_Enum.Client, "{InternalName}_ItemClickData", false)]
	[VariableDef("ItemExpandData", VariableVisibilityType_Enum.Client, "{InternalName}_ItemExpandData", false)]
	[VariableDef("DragAndDropData", VariableVisibilityType_Enum.Client, "{InternalName}_DragAndDropData", false)]
	[VariableDef("Parameter", VariableVisibilityType_Enum.Client, "{InternalName}_Parameter", false)]
	[VariableDef("FilterChangedData", VariableVisibilityType_Enum.Client, "{InternalName}_FilterChangedData", false)]
	[VariableDef("ItemCollapseData", VariableVisibilityType_Enum.Client, "{InternalName}_ItemCollapseData", false)]
	public partial class QueryViewerNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, INodeIsVisibleProperty
	{
		// Shows the control's InternalName as its caption, falling back to the base caption when
		// InternalName is null or empty.
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(InternalName))
					return base.InternalCaption;
				return InternalName;
			}
		}

		// Each setting reads and writes the property bag under a key equal to its own name, so the
		// key string and the property name must stay in step. IsVisibleProperty, for one, reads
		// Type from the bag by that key.
		[NodePropertyDefinition]
		[Category("General")]
		[DefaultValue("")]
		public string AutoRefreshGroup
		{
			get { return GetPropertyValue<string>("AutoRefreshGroup"); }
			set { SetPropertyValue("AutoRefreshGroup", value); }
		}

		// Limited to QueryObject references; when it is null, neither output writes an Object or
		// ObjectName attribute.
		[NodePropertyDefinition]
		[Category("Data Bindings")]
		[KBObjectReferenceSettings(typeof(QueryObject))]
		[DefaultValue("")]
		public KBObjectReference Object
		{
			get { return GetPropertyValue<KBObjectReference>("Object"); }
			set { SetPropertyValue("Object", value); }
		}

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

		// Width, Height, FontSize, ExportHeaderSize and PageSize are strings checked by
		// MeasureValidResolver and copied into both outputs unchanged, so the default Width is
		// written as Width="580".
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

		// Written as Color.Name: a known color gives its name such as Black, a custom color gives
		// an ARGB hex string such as ffff0000.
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

		// Both outputs emit this under the name ExportHeaderHeight, not ExportHeaderSize.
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

		// Type drives the visibility of the chart and map settings in IsVisibleProperty. Only the
		// Map value makes the abstract output add map options.
		[NodePropertyDefinition]
		[Category("Output")]
		public TypeEnum Type
		{
			get { return GetPropertyValue<TypeEnum>("Type"); }
			set { SetPropertyValue("Type", value); }
		}

		// Shown only when Type is not PivotTable, Table or Map, as IsVisibleProperty decides; the
		// resolver argument names Type as the property it follows.
		[NodePropertyDefinition]
		[Category("Output")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Type")]
		public ChartTypeEnum ChartType
		{
			get { return GetPropertyValue<ChartTypeEnum>("ChartType"); }
			set { SetPropertyValue("ChartType", value); }
		}

		// The axis titles are XML-escaped in the markup output but stored raw in the abstract map,
		// where they are added only when non-empty.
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

		// Each output uses its own words for the renderer: AdobeFlashPlayer or JavaScript in the
		// markup, flash or htmlandjs in the abstract map.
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

		// Only ColumnsArea and RowsArea produce a ShowDataLabelsIn entry; any other value leaves
		// it out of both outputs.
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

		// The map settings are visible only when Type is Map. Only the abstract output writes
		// them; GetWebForm never does. The resolver arguments name Type, and Type:Region for the
		// two below, the same properties IsVisibleProperty reads for them.
		[NodePropertyDefinition]
		[Category("Map options")]
		[BaseDesignerNodeVisibleResolver("Type")]
		[DefaultValue(QueryObjectPropertiesObject.MapType_Enum.Normal)]
		public QueryObjectPropertiesObject.MapType_Enum MapType
		{
			get { return GetPropertyValue<QueryObjectPropertiesObject.MapType_Enum>("MapType"); }
			set { SetPropertyValue("MapType", value); }
		}

		[NodePropertyDefinition]
		[Category("Map options")]
		[DefaultValue(QueryObjectPropertiesObject.Region_Enum.World)]
		[BaseDesignerNodeVisibleResolver("Type")]
		public QueryObjectPropertiesObject.Region_Enum Region
		{
			get { return GetPropertyValue<QueryObjectPropertiesObject.Region_Enum>("Region"); }
			set { SetPropertyValue("Region", value); }
		}

		// Visible and emitted only when Type is Map and Region is Country; the abstract output
		// turns it into a code through GetCountryCode.
		[NodePropertyDefinition]
		[Category("Map options")]
		[DefaultValue(QueryObjectPropertiesObject.Country_Enum.us)]
		[BaseDesignerNodeVisibleResolver("Type:Region")]
		public QueryObjectPropertiesObject.Country_Enum Country
		{
			get { return GetPropertyValue<QueryObjectPropertiesObject.Country_Enum>("Country"); }
			set { SetPropertyValue("Country", value); }
		}

		// Visible and emitted only when Type is Map and Region is Europe, written as the enum
		// member name.
		[NodePropertyDefinition]
		[Category("Map options")]
		[DefaultValue(QueryObjectPropertiesObject.Continent_Enum.Europe)]
		[BaseDesignerNodeVisibleResolver("Type:Region")]
		public QueryObjectPropertiesObject.Continent_Enum Continent
		{
			get { return GetPropertyValue<QueryObjectPropertiesObject.Continent_Enum>("Continent"); }
			set { SetPropertyValue("Continent", value); }
		}

		// Wraps the attribute list in a self-closing gxQueryViewer element, e.g. <gxQueryViewer
		// ControlName="..." Height="470" ... />. Each attribute already ends with a space, so two
		// spaces come before the closing />.
		public string GetWebForm(WebFormPart webFormPart)
		{
			return string.Format("<gxQueryViewer {0} />", GetUserControlProperties(webFormPart));
		}

		private string GetUserControlProperties(WebFormPart webFormPart)
		{
			// Attributes are appended in a fixed order, each as Name="value" plus a space. Only
			// the axis titles and ExportHeader are escaped; every other value goes in as it is.
			StringBuilder properties = new StringBuilder();

			// The id QueryViewer matches the id in the class's ControlDef attribute.
			properties.AppendFormat("ControlName=\"{0}\" ", GetControlNameFromId("QueryViewer"));
			properties.AppendFormat("Height=\"{0}\" ", Height);
			properties.AppendFormat("Width=\"{0}\" ", Width);
			properties.AppendFormat("FontFamily=\"{0}\" ", FontFamily);
			properties.AppendFormat("FontSize=\"{0}\" ", FontSize);
			properties.AppendFormat("FontColor=\"{0}\" ", FontColor.Name);
			
			//chart properties
			properties.AppendFormat("XAxisTitle=\"{0}\" ", SecurityElement.Escape(xAxisTitle));
			// SecurityElement.Escape turns <, >, &, " and ' into entities, so a title A&B is
			// written as A&amp;B. A null title comes back null, and AppendFormat writes it as
			// empty text.
			properties.AppendFormat("YAxisTitle=\"{0}\" ", SecurityElement.Escape(yAxisTitle));
			properties.AppendFormat("AutoRefreshGroup=\"{0}\" ", AutoRefreshGroup);
			properties.AppendFormat("PageSize=\"{0}\" ", PageSize);
			properties.AppendFormat("ExportHeader=\"{0}\" ", SecurityElement.Escape(ExportHeader));
			// Booleans are written as the literal words True and False, the same words the
			// abstract output stores.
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

			// Object is read only when a query is referenced. The reference text is written, and
			// the object's name too when it resolves. The same guards appear in the abstract
			// layout, so both outputs include or omit the same attributes.
			if (Object != null)
			{
				// The reference is resolved against the web form part's model. The Object
				// attribute is the reference formatted through its ToString, whether or not it
				// resolves.
				KBObject cObject = Object.GetKBObject(webFormPart.Model);
				properties.AppendFormat("Object=\"{0}\" ", Object);
				if (cObject != null) properties.AppendFormat("ObjectName=\"{0}\" ", cObject.Name);
			}

			// Event and data attributes point at the helper variables declared in GetVariables.
			// "&amp;" is the XML-escaped form of the "&" variable prefix, because this text is
			// placed inside an attribute of the generated markup. The abstract layout uses a plain
			// "&".
			properties.AppendFormat("Axes=\"&amp;{0}\" ", GetVariableNameFromId("Axes"));
			properties.AppendFormat("DragAndDropData=\"&amp;{0}\" ", GetVariableNameFromId("DragAndDropData"));
			properties.AppendFormat("FilterChangedData=\"&amp;{0}\" ", GetVariableNameFromId("FilterChangedData"));
			properties.AppendFormat("ItemClickData=\"&amp;{0}\" ", GetVariableNameFromId("ItemClickData"));
			properties.AppendFormat("ItemCollapseData=\"&amp;{0}\" ", GetVariableNameFromId("ItemCollapseData"));
			properties.AppendFormat("ItemDoubleClickData=\"&amp;{0}\" ", GetVariableNameFromId("ItemDoubleClickData"));
			properties.AppendFormat("ItemExpandData=\"&amp;{0}\" ", GetVariableNameFromId("ItemExpandData"));
			properties.AppendFormat("Parameters=\"&amp;{0}\" ", GetVariableNameFromId("Parameters"));

			properties.AppendFormat("AllowChangeAxesOrder=\"{0}\" ", AllowChangeAxesOrder ? "True" : "False");
			
			properties.AppendFormat("ExportHeaderHeight=\"{0}\" ", ExportHeaderSize);

			// Written as the enum member name, as in the abstract output.
			properties.AppendFormat("XAxisLabels=\"{0}\" ", XAxisLabels.ToString());
			
			// Maps each chart type to its display label. The & in the two combined labels is
			// written as &amp; because the text sits inside an attribute. A ChartType value with
			// no case adds no ChartType attribute at all.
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

			// The markup labels differ from the enum names: BothSelectors becomes All and
			// OnlyFunctionTypeSelector becomes Indicators only. A value with no case omits
			// ShowAxesSelectors.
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

			// Type goes out as its enum member name, the same text the abstract output stores
			// under Type.
			properties.AppendFormat("Type=\"{0}\" ", Type.ToString());

			properties.AppendFormat("PreferredRendererForQueryViewerCharts=\"{0}\" ", GetValueForQueryRenderEnumHTML(PreferredRendererForQueryViewerCharts));
			properties.AppendFormat("PreferredRendererForQueryViewerPivotsAndTables=\"{0}\" ", GetValueForQueryRenderEnumHTML(PreferredRendererForQueryViewerPivotsAndTables));
			return properties.ToString();
		}

		// Builds the property map and passes it to WebLayoutHelper.UserControl with the same
		// control name as the markup and the user control type QueryViewer. The Object reference
		// is resolved against webFormPart.Model, but the helper receives FormDesignerPart.Model.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			Dictionary<string, object> properties = GetQueryPropertiesAbstract(webFormPart);
			return WebLayoutHelper.UserControl(FormDesignerPart.Model, GetControlNameFromId("QueryViewer"), "QueryViewer", properties);
		}

		private Dictionary<string, object> GetQueryPropertiesAbstract(WebFormPart webFormPart)
		{
			// Keys are added with Dictionary.Add, which throws on a repeated key, so each key may
			// be added only once. Each switch below adds its key in at most one case.
			Dictionary<string, object> properties = new Dictionary<string, object>();

			properties.Add("Height", Height);
			properties.Add("Width", Width);
			properties.Add("FontFamily", FontFamily);
			properties.Add("FontSize", FontSize);
			properties.Add("FontColor", FontColor.Name);

			//chart properties
			if (!string.IsNullOrEmpty(xAxisTitle))
				properties.Add("XAxisTitle", xAxisTitle);
			if (!string.IsNullOrEmpty(yAxisTitle))
				properties.Add("YAxisTitle", yAxisTitle);
			// Unlike the markup output, the titles and AutoRefreshGroup are skipped when null or
			// empty. ExportHeader is always added and may hold null.
			if (!string.IsNullOrEmpty(AutoRefreshGroup))
				properties.Add("AutoRefreshGroup", AutoRefreshGroup);
			properties.Add("PageSize", PageSize);
			properties.Add("ExportHeader", ExportHeader);
			properties.Add("HideMeasuresPropertiesBox", HideMeasuresPropertiesBox ? "True" : "False");
			properties.Add("ExportToPDF", ExportToPDF ? "True" : "False");
			properties.Add("UseCache", UseCache ? "True" : "False");
			properties.Add("RememberLayout", RememberLayout ? "True" : "False");
			properties.Add("DisableExpandCollapse", DisableExpandCollapse ? "True" : "False");
			properties.Add("DisableColumnSort", DisableColumnSort ? "True" : "False");
			properties.Add("ShowValues", ShowValues ? "True" : "False");
			properties.Add("AutoResize", AutoResize ? "True" : "False");
			properties.Add("Paging", Paging ? "True" : "False");
			properties.Add("ExportToXML", ExportToXML ? "True" : "False");
			properties.Add("ExportToHTML", ExportToHTML ? "True" : "False");
			properties.Add("ExportToXLS", ExportToXLS ? "True" : "False");
			properties.Add("ExportToXLSX", ExportToXLSX ? "True" : "False");
			properties.Add("ShrinkToFit", ShrinkToFit ? "True" : "False");
			properties.Add("AllowChangeAxesOrder", AllowChangeAxesOrder ? "True" : "False");
			properties.Add("ExportHeaderHeight", ExportHeaderSize);

			if (Object != null)
			{
				KBObject cObject = Object.GetKBObject(webFormPart.Model);
				properties.Add("Object", Object.ToString());
				if (cObject != null) properties.Add("ObjectName", cObject.Name);
			}

			properties.Add("Axes", string.Format("&{0}", GetVariableNameFromId("Axes")));
			properties.Add("DragAndDropData", string.Format("&{0}", GetVariableNameFromId("DragAndDropData")));
			properties.Add("FilterChangedData", string.Format("&{0}", GetVariableNameFromId("FilterChangedData")));
			properties.Add("ItemClickData", string.Format("&{0}", GetVariableNameFromId("ItemClickData")));
			properties.Add("ItemCollapseData", string.Format("&{0}", GetVariableNameFromId("ItemCollapseData")));
			properties.Add("ItemDoubleClickData", string.Format("&{0}", GetVariableNameFromId("ItemDoubleClickData")));
			properties.Add("ItemExpandData", string.Format("&{0}", GetVariableNameFromId("ItemExpandData")));
			properties.Add("Parameters", string.Format("&{0}", GetVariableNameFromId("Parameters")));

			properties.Add("PreferredRendererForQueryViewerCharts", GetValueForQueryRenderEnumAbstract(PreferredRendererForQueryViewerCharts));
			properties.Add("PreferredRendererForQueryViewerPivotsAndTables", GetValueForQueryRenderEnumAbstract(PreferredRendererForQueryViewerPivotsAndTables));
			properties.Add("XAxisLabels", XAxisLabels.ToString());

			// Abstract chart type values are the enum member names without spaces, e.g. ColumnLine
			// where the markup has Column &amp; Line. A ChartType with no case adds no ChartType
			// key.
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
					properties.Add("ChartType", "ColumnLine");
					break;
				case ChartTypeEnum.Column3DLine:
					properties.Add("ChartType", "Column3DLine");
					break;
			}

			// Here ShowAxesSelectors holds the enum member name, while the markup uses labels such
			// as All or Values only.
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

			properties.Add("Type", Type.ToString());
			// Region decides the extra key. Europe adds Continent, Country adds Country, and any
			// other region, such as the default World, adds neither. E.g. Type Map with Region
			// Country adds MapType, Region=Country and Country=GetCountryCode(Country).
			if (Type == TypeEnum.Map)
			{
				properties.Add("MapType", MapType.ToString());
				properties.Add("Region", Region.ToString());
				if (Region == QueryObjectPropertiesObject.Region_Enum.Europe)
					properties.Add("Continent", Continent.ToString());
				else if (Region == QueryObjectPropertiesObject.Region_Enum.Country)
					properties.Add("Country", GetCountryCode(Country));
			}
			return properties;
		}

		// Uses reflection to find the public const fields of Country_Values (IsLiteral and not
		// IsInitOnly) whose name equals the enum member name, and takes the first one's string
		// value. Every occurrence of id_ is removed, so a value id_xx yields xx. Returns null when
		// no constant has that name, and that null is stored as the Country value. A matching
		// constant that is not a string makes Cast throw.
		private string GetCountryCode(QueryObjectPropertiesObject.Country_Enum countryEnum)
		{
			var memberInfo = (from x in typeof(QueryObjectPropertiesObject.Country_Values).GetFields(BindingFlags.Static | BindingFlags.Public)
							  where x.IsLiteral && !x.IsInitOnly && x.Name == countryEnum.ToString()
							  select x.GetValue(null)).Cast<string>().FirstOrDefault();
			if (memberInfo != null)
				return memberInfo.Replace("id_", "");
			return null;
		}

		// Abstract vocabulary: AdobeFlashPlayer maps to flash, and every other renderer value,
		// including any added later, falls to htmlandjs.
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

		// Markup vocabulary: AdobeFlashPlayer stays AdobeFlashPlayer, and every other value falls
		// to JavaScript.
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

		// Yields one typed variable for each helper id, ten in all, matching the ten VariableDef
		// ids on the class. Both outputs reference eight of them. Axis and Parameter take the item
		// types QueryViewerAxes.Axis and QueryViewerParameters.Parameter. As an iterator, this
		// runs only while the caller enumerates it.
		IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varParts)
		{
			// The part's object must be a WebPanel. For any other object the cast yields null, and
			// reading webPanel.Variables throws once enumeration starts.
			WebPanel webPanel = varParts.KBObject as WebPanel;

			// Each id gets a new Variable on the panel's variable collection. ParseInto receives
			// that id's type name in the panel's model, so no two ids share a Variable instance.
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
			DataType.ParseInto(webPanel.Model, "QueryViewerItemClickData", var);
			yield return new FormVariable(var, "ItemClickData");

			var = new Variable(webPanel.Variables);
			DataType.ParseInto(webPanel.Model, "QueryViewerItemDoubleClickData", var);
			yield return new FormVariable(var, "ItemDoubleClickData");

			var = new Variable(webPanel.Variables);
			DataType.ParseInto(webPanel.Model, "QueryViewerAxes", var);
			yield return new FormVariable(var, "Axes");

			var = new Variable(webPanel.Variables);
			DataType.ParseInto(webPanel.Model, "QueryViewerAxes.Axis", var);
			yield return new FormVariable(var, "Axis");

			var = new Variable(webPanel.Variables);
			DataType.ParseInto(webPanel.Model, "QueryViewerParameters", var);
			yield return new FormVariable(var, "Parameters");

			var = new Variable(webPanel.Variables);
			DataType.ParseInto(webPanel.Model, "QueryViewerParameters.Parameter", var);
			yield return new FormVariable(var, "Parameter");
		}

		// Decides which settings are shown. ChartType reads Type from the supplied property bag,
		// while the map settings read this node's own Type and Region properties. Any property not
		// named here is always visible.
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			//Controls Properties depending of Type
			if ((propertyName == "ChartType"))
			{
				// Example: Type PivotTable, Table or Map hides ChartType; any other Type shows it.
				if (propertyBag.GetPropertyValue<TypeEnum>("Type") == TypeEnum.PivotTable)
					return false;
				if (propertyBag.GetPropertyValue<TypeEnum>("Type") == TypeEnum.Table)
					return false;
				return !(propertyBag.GetPropertyValue<TypeEnum>("Type") == TypeEnum.Map);
			}

			if ((propertyName == "MapType"))
				return (Type == TypeEnum.Map);

			if ((propertyName == "Region"))
				return (Type == TypeEnum.Map);

			// Each else binds to the inner if. So Country is hidden whenever Type is not Map, and
			// for Map it is shown only when Region is Country. Continent follows the same shape
			// with Europe.
			if ((propertyName == "Country"))
				if (Type == TypeEnum.Map)
					return (Region == QueryObjectPropertiesObject.Region_Enum.Country);
				else
					return false;

			if ((propertyName == "Continent"))
				if (Type == TypeEnum.Map)
					return (Region == QueryObjectPropertiesObject.Region_Enum.Europe);
				else
					return false;
			return true;
		}

		public override int GetHelpPageId()
		{
			return 20183;
		}
	}

}
