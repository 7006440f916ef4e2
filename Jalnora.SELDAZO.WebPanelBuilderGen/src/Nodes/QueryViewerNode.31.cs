/*
 * Defines a designer node that places a query viewer control on a web panel and renders it in two
 * ways from the same stored property values. GetWebForm wraps attribute text from
 * GetUserControlProperties in a self-closing gxQueryViewer tag. GetAbstractWebForm gathers the
 * same settings into a name-to-value dictionary and hands it to WebLayoutHelper.UserControl. Both
 * forms bind the viewer's data and event attributes to panel variables named through
 * GetVariableNameFromId, and GetVariables creates those variables with their data types.
 * IsVisibleProperty reports ChartType as not visible while Type is a pivot table or a table.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.Genexus.Common.Types;
using Jalnora.GXplorer.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("QueryViewer", false, "LanviRa.Resources.Icons, QueryViewer", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = new string[1]
	{
		"InternalName"
	})]
	[ControlDef("QueryViewer", ControlType_Enum.Instance, ControlVisibilityType_Enum.Property, "QueryViewer_{InternalName}", false)]
	[VariableDef("Axes", VariableVisibilityType_Enum.WithProperty, "{InternalName}_Axes", false)]
	[VariableDef("DragAndDropData", VariableVisibilityType_Enum.WithProperty, "{InternalName}_DragAndDropData", false)]
	[VariableDef("FilterChangedData", VariableVisibilityType_Enum.WithProperty, "{InternalName}_FilterChangedData", false)]
	[VariableDef("ItemClickData", VariableVisibilityType_Enum.WithProperty, "{InternalName}_ItemClickData", false)]
	[VariableDef("ItemCollapseData", VariableVisibilityType_Enum.WithProperty, "{InternalName}_ItemCollapseData", false)]
	[VariableDef("ItemDoubleClickData", VariableVisibilityType_Enum.WithProperty, "{InternalName}_ItemDoubleClickData", false)]
	[VariableDef("ItemExpandData", VariableVisibilityType_Enum.WithProperty, "{InternalName}_ItemExpandData", false)]
	[VariableDef("Parameters", VariableVisibilityType_Enum.WithProperty, "{InternalName}_Parameters", false)]
	[VariableDef("Parameter", VariableVisibilityType_Enum.WithProperty, "{InternalName}_Parameter", false)]
	[VariableDef("Axis", VariableVisibilityType_Enum.WithProperty, "{InternalName}_Axis", false)]
	public partial class QueryViewerNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, INodeIsVisibleProperty
	{
		// Shows the node by its InternalName once one is set; a null or empty name falls back to
		// the base caption.
		public override string InternalCaption
		{
			get
			{
				if (!string.IsNullOrEmpty(base.InternalName))
				{
					return base.InternalName;
				}
				return base.InternalCaption;
			}
		}

		// Written to the tag as AutoRefreshGroup even when empty, but left out of the abstract
		// dictionary when null or empty.
		[NodePropertyDefinition]
		[DefaultValue("")]
		[Category("General")]
		public string AutoRefreshGroup
		{
			get
			{
				return GetPropertyValue<string>("AutoRefreshGroup");
			}
			set
			{
				SetPropertyValue("AutoRefreshGroup", value);
			}
		}

		// Reference to a query object. When it is null, neither form writes Object or ObjectName.
		// When it is set, both forms resolve it against the web form part's model and read Name
		// from the result.
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(QueryObject))]
		[Category("Data Bindings")]
		[DefaultValue("")]
		public KBObjectReference Object
		{
			get
			{
				return GetPropertyValue<KBObjectReference>("Object");
			}
			set
			{
				SetPropertyValue("Object", value);
			}
		}

		[NodePropertyDefinition]
		[DefaultValue("false")]
		[Category("Data Bindings")]
		public bool UseCache
		{
			get
			{
				return GetPropertyValue<bool>("UseCache");
			}
			set
			{
				SetPropertyValue("UseCache", value);
			}
		}

		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue("false")]
		public bool ShrinkToFit
		{
			get
			{
				return GetPropertyValue<bool>("ShrinkToFit");
			}
			set
			{
				SetPropertyValue("ShrinkToFit", value);
			}
		}

		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue("false")]
		public bool AutoResize
		{
			get
			{
				return GetPropertyValue<bool>("AutoResize");
			}
			set
			{
				SetPropertyValue("AutoResize", value);
			}
		}

		// Kept as a string checked by MeasureValidResolver and written unchanged into both forms,
		// so the default gives Width="580"; Height, FontSize, PageSize and ExportHeaderSize are
		// handled the same way.
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Appearance")]
		[DefaultValue("580")]
		public string Width
		{
			get
			{
				return GetPropertyValue<string>("Width");
			}
			set
			{
				SetPropertyValue("Width", value);
			}
		}

		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Appearance")]
		[DefaultValue("470")]
		public string Height
		{
			get
			{
				return GetPropertyValue<string>("Height");
			}
			set
			{
				SetPropertyValue("Height", value);
			}
		}

		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue("false")]
		public bool HideMeasuresPropertiesBox
		{
			get
			{
				return GetPropertyValue<bool>("HideMeasuresPropertiesBox");
			}
			set
			{
				SetPropertyValue("HideMeasuresPropertiesBox", value);
			}
		}

		// Has no DefaultValue. The two forms spell its values differently: the tag uses phrases
		// such as "Indicators only", while the abstract dictionary uses the enum member names.
		[NodePropertyDefinition]
		[Category("Appearance")]
		public AxesSelectorsEnum AxesSelectors
		{
			get
			{
				return GetPropertyValue<AxesSelectorsEnum>("AxesSelectors");
			}
			set
			{
				SetPropertyValue("AxesSelectors", value);
			}
		}

		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue("false")]
		public bool DisableExpandCollapse
		{
			get
			{
				return GetPropertyValue<bool>("DisableExpandCollapse");
			}
			set
			{
				SetPropertyValue("DisableExpandCollapse", value);
			}
		}

		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue("false")]
		public bool AllowChangeAxesOrder
		{
			get
			{
				return GetPropertyValue<bool>("AllowChangeAxesOrder");
			}
			set
			{
				SetPropertyValue("AllowChangeAxesOrder", value);
			}
		}

		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue("false")]
		public bool DisableColumnSort
		{
			get
			{
				return GetPropertyValue<bool>("DisableColumnSort");
			}
			set
			{
				SetPropertyValue("DisableColumnSort", value);
			}
		}

		[NodePropertyDefinition]
		[Category("Appearance/Font")]
		[DefaultValue("Verdana")]
		public string FontFamily
		{
			get
			{
				return GetPropertyValue<string>("FontFamily");
			}
			set
			{
				SetPropertyValue("FontFamily", value);
			}
		}

		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Appearance/Font")]
		[DefaultValue("11")]
		public string FontSize
		{
			get
			{
				return GetPropertyValue<string>("FontSize");
			}
			set
			{
				SetPropertyValue("FontSize", value);
			}
		}

		// Both forms write Color.Name, so the default Black appears as "Black", while a color
		// built from ARGB values with no known name appears as its hex text, for example ff123456.
		[NodePropertyDefinition]
		[Category("Appearance/Font")]
		[DefaultValue("Black")]
		public Color FontColor
		{
			get
			{
				return GetPropertyValue<Color>("FontColor");
			}
			set
			{
				SetPropertyValue("FontColor", value);
			}
		}

		[NodePropertyDefinition]
		[Category("Export")]
		[DefaultValue("")]
		public string ExportHeader
		{
			get
			{
				return GetPropertyValue<string>("ExportHeader");
			}
			set
			{
				SetPropertyValue("ExportHeader", value);
			}
		}

		// Emitted under the name ExportHeaderHeight in both forms, not ExportHeaderSize, so the
		// default writes ExportHeaderHeight="0".
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Export")]
		[DefaultValue("0")]
		public string ExportHeaderSize
		{
			get
			{
				return GetPropertyValue<string>("ExportHeaderSize");
			}
			set
			{
				SetPropertyValue("ExportHeaderSize", value);
			}
		}

		// The five export flags default to true and are written as separate True/False entries in
		// both forms.
		[NodePropertyDefinition]
		[Category("Export")]
		[DefaultValue(true)]
		public bool ExportToXML
		{
			get
			{
				return GetPropertyValue<bool>("ExportToXML");
			}
			set
			{
				SetPropertyValue("ExportToXML", value);
			}
		}

		[NodePropertyDefinition]
		[Category("Export")]
		[DefaultValue(true)]
		public bool ExportToHTML
		{
			get
			{
				return GetPropertyValue<bool>("ExportToHTML");
			}
			set
			{
				SetPropertyValue("ExportToHTML", value);
			}
		}

		[NodePropertyDefinition]
		[Category("Export")]
		[DefaultValue(true)]
		public bool ExportToXLS
		{
			get
			{
				return GetPropertyValue<bool>("ExportToXLS");
			}
			set
			{
				SetPropertyValue("ExportToXLS", value);
			}
		}

		[NodePropertyDefinition]
		[Category("Export")]
		[DefaultValue(true)]
		public bool ExportToXLSX
		{
			get
			{
				return GetPropertyValue<bool>("ExportToXLSX");
			}
			set
			{
				SetPropertyValue("ExportToXLSX", value);
			}
		}

		[NodePropertyDefinition]
		[Category("Export")]
		[DefaultValue(true)]
		public bool ExportToPDF
		{
			get
			{
				return GetPropertyValue<bool>("ExportToPDF");
			}
			set
			{
				SetPropertyValue("ExportToPDF", value);
			}
		}

		// Drives IsVisibleProperty, where PivotTable or Table hides ChartType. Both forms write
		// the enum member name through ToString, so TypeEnum.Table becomes "Table".
		[NodePropertyDefinition]
		[Category("Output")]
		public TypeEnum Type
		{
			get
			{
				return GetPropertyValue<TypeEnum>("Type");
			}
			set
			{
				SetPropertyValue("Type", value);
			}
		}

		// The visible resolver names Type as the value it reacts to, and IsVisibleProperty gives
		// the answer. ChartType is still written to both forms while hidden, because neither
		// switch checks Type.
		[BaseDesignerNodeVisibleResolver("OnParentChange:Type")]
		[NodePropertyDefinition]
		[Category("Output")]
		public ChartTypeEnum ChartType
		{
			get
			{
				return GetPropertyValue<ChartTypeEnum>("ChartType");
			}
			set
			{
				SetPropertyValue("ChartType", value);
			}
		}

		// The property name starts with a lower-case x, but both forms emit it as XAxisTitle. An
		// empty title is written as XAxisTitle="" in the tag and left out of the abstract
		// dictionary; yAxisTitle behaves the same.
		[NodePropertyDefinition]
		[Category("Output")]
		public string xAxisTitle
		{
			get
			{
				return GetPropertyValue<string>("xAxisTitle");
			}
			set
			{
				SetPropertyValue("xAxisTitle", value);
			}
		}

		[NodePropertyDefinition]
		[Category("Output")]
		public string yAxisTitle
		{
			get
			{
				return GetPropertyValue<string>("yAxisTitle");
			}
			set
			{
				SetPropertyValue("yAxisTitle", value);
			}
		}

		// Only AdobeFlashPlayer is handled apart; any other value is written as JavaScript in the
		// tag and htmlandjs in the abstract form.
		[NodePropertyDefinition]
		[Category("Output")]
		public QueryRenderEnum PreferredRendererForQueryViewerCharts
		{
			get
			{
				return GetPropertyValue<QueryRenderEnum>("PreferredRendererForQueryViewerCharts");
			}
			set
			{
				SetPropertyValue("PreferredRendererForQueryViewerCharts", value);
			}
		}

		[NodePropertyDefinition]
		[Category("Output")]
		public QueryRenderEnum PreferredRendererForQueryViewerPivotsAndTables
		{
			get
			{
				return GetPropertyValue<QueryRenderEnum>("PreferredRendererForQueryViewerPivotsAndTables");
			}
			set
			{
				SetPropertyValue("PreferredRendererForQueryViewerPivotsAndTables", value);
			}
		}

		[NodePropertyDefinition]
		[Category("Output")]
		[DefaultValue(true)]
		public bool Paging
		{
			get
			{
				return GetPropertyValue<bool>("Paging");
			}
			set
			{
				SetPropertyValue("Paging", value);
			}
		}

		// Written in both forms whatever Paging holds, so PageSize="10" still appears when Paging
		// is false.
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Output")]
		[DefaultValue("10")]
		public string PageSize
		{
			get
			{
				return GetPropertyValue<string>("PageSize");
			}
			set
			{
				SetPropertyValue("PageSize", value);
			}
		}

		[NodePropertyDefinition]
		[Category("Output")]
		public XAxisLabelsEnum XAxisLabels
		{
			get
			{
				return GetPropertyValue<XAxisLabelsEnum>("XAxisLabels");
			}
			set
			{
				SetPropertyValue("XAxisLabels", value);
			}
		}

		[NodePropertyDefinition]
		[Category("Output")]
		[DefaultValue(true)]
		public bool ShowValues
		{
			get
			{
				return GetPropertyValue<bool>("ShowValues");
			}
			set
			{
				SetPropertyValue("ShowValues", value);
			}
		}

		// Only ColumnsArea and RowsArea produce a ShowDataLabelsIn entry, in both forms; any other
		// value leaves it out.
		[NodePropertyDefinition]
		[Category("Output")]
		public ShowDataLabelsEnum ShowDataLabels
		{
			get
			{
				return GetPropertyValue<ShowDataLabelsEnum>("ShowDataLabels");
			}
			set
			{
				SetPropertyValue("ShowDataLabels", value);
			}
		}

		[NodePropertyDefinition]
		[Category("State management")]
		[DefaultValue(true)]
		public bool RememberLayout
		{
			get
			{
				return GetPropertyValue<bool>("RememberLayout");
			}
			set
			{
				SetPropertyValue("RememberLayout", value);
			}
		}

		// Every attribute ends with a space, and the format adds one more, so the tag ends with
		// two spaces before the slash, e.g.
		// ...PreferredRendererForQueryViewerPivotsAndTables="JavaScript"  />.
		public string GetWebForm(WebFormPart webFormPart)
		{
			return string.Format("<gxQueryViewer {0} />", GetUserControlProperties(webFormPart));
		}

		// Builds the attribute text in a fixed order: plain properties first, then the query
		// object when set, the variable bindings, and finally the enum-driven attributes. Unlike
		// the abstract form, empty strings are still written as empty attributes here.
		private string GetUserControlProperties(WebFormPart webFormPart)
		{
			StringBuilder stringBuilder = new StringBuilder();
			// The id passed here matches the QueryViewer control id declared by the ControlDef
			// attribute on the class.
			stringBuilder.AppendFormat("ControlName=\"{0}\" ", GetControlNameFromId("QueryViewer"));
			stringBuilder.AppendFormat("Height=\"{0}\" ", Height);
			stringBuilder.AppendFormat("Width=\"{0}\" ", Width);
			stringBuilder.AppendFormat("FontFamily=\"{0}\" ", FontFamily);
			stringBuilder.AppendFormat("FontSize=\"{0}\" ", FontSize);
			stringBuilder.AppendFormat("FontColor=\"{0}\" ", FontColor.Name);
			stringBuilder.AppendFormat("XAxisTitle=\"{0}\" ", xAxisTitle);
			stringBuilder.AppendFormat("YAxisTitle=\"{0}\" ", yAxisTitle);
			stringBuilder.AppendFormat("AutoRefreshGroup=\"{0}\" ", AutoRefreshGroup);
			stringBuilder.AppendFormat("PageSize=\"{0}\" ", PageSize);
			stringBuilder.AppendFormat("ExportHeader=\"{0}\" ", ExportHeader);
			// Booleans are spelled out as explicit True/False text, the same as in the abstract
			// dictionary, rather than left to default bool formatting.
			stringBuilder.AppendFormat("HideMeasuresPropertiesBox=\"{0}\" ", HideMeasuresPropertiesBox ? "True" : "False");
			stringBuilder.AppendFormat("ExportToPDF=\"{0}\" ", ExportToPDF ? "True" : "False");
			stringBuilder.AppendFormat("UseCache=\"{0}\" ", UseCache ? "True" : "False");
			stringBuilder.AppendFormat("RememberLayout=\"{0}\" ", RememberLayout ? "True" : "False");
			stringBuilder.AppendFormat("DisableExpandCollapse=\"{0}\" ", DisableExpandCollapse ? "True" : "False");
			stringBuilder.AppendFormat("DisableColumnSort=\"{0}\" ", DisableColumnSort ? "True" : "False");
			stringBuilder.AppendFormat("ShowValues=\"{0}\" ", ShowValues ? "True" : "False");
			stringBuilder.AppendFormat("AutoResize=\"{0}\" ", AutoResize ? "True" : "False");
			stringBuilder.AppendFormat("Paging=\"{0}\" ", Paging ? "True" : "False");
			stringBuilder.AppendFormat("ExportToXML=\"{0}\" ", ExportToXML ? "True" : "False");
			stringBuilder.AppendFormat("ExportToHTML=\"{0}\" ", ExportToHTML ? "True" : "False");
			stringBuilder.AppendFormat("ExportToXLS=\"{0}\" ", ExportToXLS ? "True" : "False");
			stringBuilder.AppendFormat("ExportToXLSX=\"{0}\" ", ExportToXLSX ? "True" : "False");
			stringBuilder.AppendFormat("ShrinkToFit=\"{0}\" ", ShrinkToFit ? "True" : "False");
			// Object takes the reference's own ToString text, and ObjectName takes the Name of the
			// object resolved from the model.
			if (Object != null)
			{
				KBObject kBObject = Object.GetKBObject(webFormPart.Model);
				stringBuilder.AppendFormat("Object=\"{0}\" ", Object.ToString());
				stringBuilder.AppendFormat("ObjectName=\"{0}\" ", kBObject.Name);
			}
			// "&amp;" is the escaped form of "&" inside the tag. It marks the value as a reference
			// to the panel variable rather than a literal, e.g. "&amp;Viewer1_Axes" for a node
			// named Viewer1.
			stringBuilder.AppendFormat("Axes=\"&amp;{0}\" ", GetVariableNameFromId("Axes"));
			stringBuilder.AppendFormat("DragAndDropData=\"&amp;{0}\" ", GetVariableNameFromId("DragAndDropData"));
			stringBuilder.AppendFormat("FilterChangedData=\"&amp;{0}\" ", GetVariableNameFromId("FilterChangedData"));
			stringBuilder.AppendFormat("ItemClickData=\"&amp;{0}\" ", GetVariableNameFromId("ItemClickData"));
			stringBuilder.AppendFormat("ItemCollapseData=\"&amp;{0}\" ", GetVariableNameFromId("ItemCollapseData"));
			stringBuilder.AppendFormat("ItemDoubleClickData=\"&amp;{0}\" ", GetVariableNameFromId("ItemDoubleClickData"));
			stringBuilder.AppendFormat("ItemExpandData=\"&amp;{0}\" ", GetVariableNameFromId("ItemExpandData"));
			// Eight of the ten declared variables are bound as attributes. GetVariables also
			// creates Axis and Parameter, but no attribute here refers to them.
			stringBuilder.AppendFormat("Parameters=\"&amp;{0}\" ", GetVariableNameFromId("Parameters"));
			stringBuilder.AppendFormat("AllowChangeAxesOrder=\"{0}\" ", AllowChangeAxesOrder ? "True" : "False");
			stringBuilder.AppendFormat("ExportHeaderHeight=\"{0}\" ", ExportHeaderSize);
			// XAxisLabels uses the plain enum member name, unlike the ChartType and AxesSelectors
			// text below.
			stringBuilder.AppendFormat("XAxisLabels=\"{0}\" ", XAxisLabels.ToString());
			// The HTML form uses the spaced display names, for example "Stacked column 3D". A
			// value not listed here writes no ChartType attribute at all. Because "&" must be
			// escaped in the tag, "Column & Line" is written as "&amp;".
			switch (ChartType)
			{
			case ChartTypeEnum.Column:
				stringBuilder.Append("ChartType=\"Column\" ");
				break;
			case ChartTypeEnum.Column3D:
				stringBuilder.Append("ChartType=\"Column 3D\" ");
				break;
			case ChartTypeEnum.StackedColumn:
				stringBuilder.Append("ChartType=\"Stacked column\" ");
				break;
			case ChartTypeEnum.StackedColumn3D:
				stringBuilder.Append("ChartType=\"Stacked column 3D\" ");
				break;
			case ChartTypeEnum.Bar:
				stringBuilder.Append("ChartType=\"Bar\" ");
				break;
			case ChartTypeEnum.StackedBar:
				stringBuilder.Append("ChartType=\"Stacked bar\" ");
				break;
			case ChartTypeEnum.Area:
				stringBuilder.Append("ChartType=\"Area\" ");
				break;
			case ChartTypeEnum.StackedArea:
				stringBuilder.Append("ChartType=\"Stacked area\" ");
				break;
			case ChartTypeEnum.Line:
				stringBuilder.Append("ChartType=\"Line\" ");
				break;
			case ChartTypeEnum.Timeline:
				stringBuilder.Append("ChartType=\"Timeline\" ");
				break;
			case ChartTypeEnum.Pie:
				stringBuilder.Append("ChartType=\"Pie\" ");
				break;
			case ChartTypeEnum.Pie3D:
				stringBuilder.Append("ChartType=\"Pie3D\" ");
				break;
			case ChartTypeEnum.Doughnut:
				stringBuilder.Append("ChartType=\"Doughnut\" ");
				break;
			case ChartTypeEnum.Funnel:
				stringBuilder.Append("ChartType=\"Funnel\" ");
				break;
			case ChartTypeEnum.ColumnLine:
				stringBuilder.Append("ChartType=\"Column &amp; Line\" ");
				break;
			case ChartTypeEnum.Column3DLine:
				stringBuilder.Append("ChartType=\"Column 3D &amp; Line\" ");
				break;
			}
			// The display text differs from the member names: OnlyValuesSelector becomes "Values
			// only", OnlyFunctionTypeSelector "Indicators only" and BothSelectors "All". Any other
			// value writes no ShowAxesSelectors attribute.
			switch (AxesSelectors)
			{
			case AxesSelectorsEnum.OnlyValuesSelector:
				stringBuilder.Append("ShowAxesSelectors=\"Values only\" ");
				break;
			case AxesSelectorsEnum.OnlyFunctionTypeSelector:
				stringBuilder.Append("ShowAxesSelectors=\"Indicators only\" ");
				break;
			case AxesSelectorsEnum.BothSelectors:
				stringBuilder.Append("ShowAxesSelectors=\"All\" ");
				break;
			case AxesSelectorsEnum.NoneSelector:
				stringBuilder.Append("ShowAxesSelectors=\"None\" ");
				break;
			}
			switch (ShowDataLabels)
			{
			case ShowDataLabelsEnum.ColumnsArea:
				stringBuilder.Append("ShowDataLabelsIn=\"Columns\" ");
				break;
			case ShowDataLabelsEnum.RowsArea:
				stringBuilder.Append("ShowDataLabelsIn=\"Rows\" ");
				break;
			}
			stringBuilder.AppendFormat("Type=\"{0}\" ", Type.ToString());
			// Each renderer property is mapped on its own, so charts and pivots can differ. For
			// example, AdobeFlashPlayer for charts writes "AdobeFlashPlayer", and any other value
			// writes "JavaScript".
			stringBuilder.AppendFormat("PreferredRendererForQueryViewerCharts=\"{0}\" ", GetValueForQueryRenderEnumHTML(PreferredRendererForQueryViewerCharts));
			stringBuilder.AppendFormat("PreferredRendererForQueryViewerPivotsAndTables=\"{0}\" ", GetValueForQueryRenderEnumHTML(PreferredRendererForQueryViewerPivotsAndTables));
			return stringBuilder.ToString();
		}

		// The dictionary resolves Object against the web form part's model, but
		// FormDesignerPart.Model goes to WebLayoutHelper.UserControl. The control name and the
		// QueryViewer type are passed separately, so ControlName never appears in the dictionary.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			Dictionary<string, object> queryProperties = GetQueryPropertiesAbstract(webFormPart);
			return WebLayoutHelper.UserControl(FormDesignerPart.Model, GetControlNameFromId("QueryViewer"), "QueryViewer", queryProperties);
		}

		// Each key is added once. Dictionary.Add throws ArgumentException on a repeated key, so
		// any new entry needs a name not already used here.
		private Dictionary<string, object> GetQueryPropertiesAbstract(WebFormPart webFormPart)
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			dictionary.Add("Height", (object)Height);
			dictionary.Add("Width", (object)Width);
			dictionary.Add("FontFamily", (object)FontFamily);
			dictionary.Add("FontSize", (object)FontSize);
			dictionary.Add("FontColor", (object)FontColor.Name);
			// Null or empty titles and auto-refresh group are left out here, whereas the tag form
			// writes them as empty attributes.
			if (!string.IsNullOrEmpty(xAxisTitle))
			{
				dictionary.Add("XAxisTitle", (object)xAxisTitle);
			}
			if (!string.IsNullOrEmpty(yAxisTitle))
			{
				dictionary.Add("YAxisTitle", (object)yAxisTitle);
			}
			if (!string.IsNullOrEmpty(AutoRefreshGroup))
			{
				dictionary.Add("AutoRefreshGroup", (object)AutoRefreshGroup);
			}
			dictionary.Add("PageSize", (object)PageSize);
			// ExportHeader is added even when empty, unlike the titles above.
			dictionary.Add("ExportHeader", (object)ExportHeader);
			dictionary.Add("HideMeasuresPropertiesBox", HideMeasuresPropertiesBox ? "True" : "False");
			dictionary.Add("ExportToPDF", ExportToPDF ? "True" : "False");
			dictionary.Add("UseCache", UseCache ? "True" : "False");
			dictionary.Add("RememberLayout", RememberLayout ? "True" : "False");
			dictionary.Add("DisableExpandCollapse", DisableExpandCollapse ? "True" : "False");
			dictionary.Add("DisableColumnSort", DisableColumnSort ? "True" : "False");
			dictionary.Add("ShowValues", ShowValues ? "True" : "False");
			dictionary.Add("AutoResize", AutoResize ? "True" : "False");
			dictionary.Add("Paging", Paging ? "True" : "False");
			dictionary.Add("ExportToXML", ExportToXML ? "True" : "False");
			dictionary.Add("ExportToHTML", ExportToHTML ? "True" : "False");
			dictionary.Add("ExportToXLS", ExportToXLS ? "True" : "False");
			dictionary.Add("ExportToXLSX", ExportToXLSX ? "True" : "False");
			dictionary.Add("ShrinkToFit", ShrinkToFit ? "True" : "False");
			dictionary.Add("AllowChangeAxesOrder", AllowChangeAxesOrder ? "True" : "False");
			dictionary.Add("ExportHeaderHeight", ExportHeaderSize);
			// Same guard as the tag form, so no Object or ObjectName key exists without a
			// reference.
			if (Object != null)
			{
				KBObject kBObject = Object.GetKBObject(webFormPart.Model);
				dictionary.Add("Object", (object)Object.ToString());
				dictionary.Add("ObjectName", kBObject.Name);
			}
			// A single & marks a variable reference, because this form does no XML escaping,
			// unlike the &amp; written into the tag. For a node named Viewer1, Axes would hold
			// "&Viewer1_Axes".
			dictionary.Add("Axes", string.Format("&{0}", (object)GetVariableNameFromId("Axes")));
			dictionary.Add("DragAndDropData", string.Format("&{0}", (object)GetVariableNameFromId("DragAndDropData")));
			dictionary.Add("FilterChangedData", string.Format("&{0}", (object)GetVariableNameFromId("FilterChangedData")));
			dictionary.Add("ItemClickData", string.Format("&{0}", (object)GetVariableNameFromId("ItemClickData")));
			dictionary.Add("ItemCollapseData", string.Format("&{0}", (object)GetVariableNameFromId("ItemCollapseData")));
			dictionary.Add("ItemDoubleClickData", string.Format("&{0}", (object)GetVariableNameFromId("ItemDoubleClickData")));
			dictionary.Add("ItemExpandData", string.Format("&{0}", (object)GetVariableNameFromId("ItemExpandData")));
			dictionary.Add("Parameters", string.Format("&{0}", (object)GetVariableNameFromId("Parameters")));
			dictionary.Add("PreferredRendererForQueryViewerCharts", GetValueForQueryRenderEnumAbstract(PreferredRendererForQueryViewerCharts));
			dictionary.Add("PreferredRendererForQueryViewerPivotsAndTables", GetValueForQueryRenderEnumAbstract(PreferredRendererForQueryViewerPivotsAndTables));
			dictionary.Add("XAxisLabels", XAxisLabels.ToString());
			// Abstract values carry no spaces, so StackedColumn3D gives "StackedColumn3D" where
			// the tag writes "Stacked column 3D". An unlisted value adds no ChartType key.
			switch (ChartType)
			{
			case ChartTypeEnum.Column:
				dictionary.Add("ChartType", (object)"Column");
				break;
			case ChartTypeEnum.Column3D:
				dictionary.Add("ChartType", (object)"Column3D");
				break;
			case ChartTypeEnum.Line:
				dictionary.Add("ChartType", (object)"Line");
				break;
			case ChartTypeEnum.Area:
				dictionary.Add("ChartType", (object)"Area");
				break;
			case ChartTypeEnum.Funnel:
				dictionary.Add("ChartType", (object)"Funnel");
				break;
			case ChartTypeEnum.Doughnut:
				dictionary.Add("ChartType", (object)"Doughnut");
				break;
			case ChartTypeEnum.Bar:
				dictionary.Add("ChartType", (object)"Bar");
				break;
			case ChartTypeEnum.Pie:
				dictionary.Add("ChartType", (object)"Pie");
				break;
			case ChartTypeEnum.Pie3D:
				dictionary.Add("ChartType", (object)"Pie3D");
				break;
			case ChartTypeEnum.StackedColumn:
				dictionary.Add("ChartType", (object)"StackedColumn");
				break;
			case ChartTypeEnum.StackedBar:
				dictionary.Add("ChartType", (object)"StackedBar");
				break;
			case ChartTypeEnum.StackedColumn3D:
				dictionary.Add("ChartType", (object)"StackedColumn3D");
				break;
			case ChartTypeEnum.StackedArea:
				dictionary.Add("ChartType", (object)"StackedArea");
				break;
			case ChartTypeEnum.Timeline:
				dictionary.Add("ChartType", (object)"Timeline");
				break;
			case ChartTypeEnum.ColumnLine:
				// These two use the enum-style names, like the other abstract values.
				dictionary.Add("ChartType", (object)"ColumnLine");
				break;
			case ChartTypeEnum.Column3DLine:
				dictionary.Add("ChartType", (object)"Column3DLine");
				break;
			}
			// Member names are written as they stand here, so BothSelectors stays "BothSelectors"
			// where the tag form writes "All".
			switch (AxesSelectors)
			{
			case AxesSelectorsEnum.BothSelectors:
				dictionary.Add("ShowAxesSelectors", (object)"BothSelectors");
				break;
			case AxesSelectorsEnum.OnlyValuesSelector:
				dictionary.Add("ShowAxesSelectors", (object)"OnlyValuesSelector");
				break;
			case AxesSelectorsEnum.OnlyFunctionTypeSelector:
				dictionary.Add("ShowAxesSelectors", (object)"OnlyFunctionTypeSelector");
				break;
			case AxesSelectorsEnum.NoneSelector:
				dictionary.Add("ShowAxesSelectors", (object)"NoneSelector");
				break;
			}
			// Uses the same Columns and Rows text as the tag form; other values add no key.
			switch (ShowDataLabels)
			{
			case ShowDataLabelsEnum.ColumnsArea:
				dictionary.Add("ShowDataLabelsIn", (object)"Columns");
				break;
			case ShowDataLabelsEnum.RowsArea:
				dictionary.Add("ShowDataLabelsIn", (object)"Rows");
				break;
			}
			dictionary.Add("Type", (object)Type.ToString());
			return dictionary;
		}

		// Any member other than AdobeFlashPlayer maps to htmlandjs, including members added to the
		// enum later.
		private string GetValueForQueryRenderEnumAbstract(QueryRenderEnum render)
		{
			if (render == QueryRenderEnum.AdobeFlashPlayer)
			{
				return "flash";
			}
			return "htmlandjs";
		}

		// Same split as the abstract helper, but with the tag's spelling: AdobeFlashPlayer or
		// JavaScript.
		private string GetValueForQueryRenderEnumHTML(QueryRenderEnum render)
		{
			if (render == QueryRenderEnum.AdobeFlashPlayer)
			{
				return "AdobeFlashPlayer";
			}
			return "JavaScript";
		}

		// Runs lazily as an iterator, so nothing is created until the caller enumerates it. The
		// part's object must be a WebPanel; otherwise the cast yields null and the first MoveNext
		// throws NullReferenceException. Each step makes a fresh Variable on the panel's variable
		// collection, sets its data type by name, and pairs it with the id used in the VariableDef
		// attributes and GetVariableNameFromId.
		IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varParts)
		{
			WebPanel webPanel = varParts.KBObject as WebPanel;
			Variable variable = new Variable(webPanel.Variables);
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
			// The dotted name QueryViewerAxes.Axis is parsed as the type of the Axis variable;
			// QueryViewerParameters.Parameter below does the same for Parameter.
			DataType.ParseInto(webPanel.Model, "QueryViewerAxes.Axis", variable);
			yield return new FormVariable(variable, "Axis");
			variable = new Variable(webPanel.Variables);
			DataType.ParseInto(webPanel.Model, "QueryViewerParameters", variable);
			yield return new FormVariable(variable, "Parameters");
			variable = new Variable(webPanel.Variables);
			DataType.ParseInto(webPanel.Model, "QueryViewerParameters.Parameter", variable);
			yield return new FormVariable(variable, "Parameter");
		}

		// Only ChartType is ever reported as hidden, and only when Type in the given bag is
		// PivotTable or Table; any other Type keeps it visible. The answer depends on the passed
		// bag, not on this node's own Type property.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (!(propertyName == "ChartType"))
			{
				return true;
			}
			if (propertyBag.GetPropertyValue<TypeEnum>("Type") != TypeEnum.PivotTable && !(propertyBag.GetPropertyValue<TypeEnum>("Type") == TypeEnum.Table))
			{
				return true;
			}
			return false;
		}

		// Returns a fixed id, the same for every instance.
		public override int GetHelpPageId()
		{
			return 20183;
		}
	}
}
