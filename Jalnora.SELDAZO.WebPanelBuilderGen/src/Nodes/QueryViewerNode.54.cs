/*
 * Defines a designer node for a query viewer user control on a web panel: its persisted settings,
 * two ways to turn them into form output, and the variables the control binds to. Each property
 * reads and writes a named entry through GetPropertyValue and SetPropertyValue. GetWebForm wraps
 * the attribute string from GetUserControlProperties in a self-closing tag. GetAbstractWebForm
 * hands the dictionary from GetQueryPropertiesAbstract to WebLayoutHelper.UserControl; the two
 * builders map the same settings but spell several enum values differently, and only the tag
 * builder escapes text. GetVariables creates the typed variables named by the VariableDef
 * attributes, and IsVisibleProperty hides ChartType for table-like output types.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using Jalnora.Common.Properties;
using Jalnora.Architecture.Common;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[VariableDef("FilterChangedData", VariableVisibilityType_Enum.Public, "{InternalName}_FilterChangedData")]
	[VariableDef("AggregationChangedData", VariableVisibilityType_Enum.Public, "{InternalName}_AggregationChangedData")]
	[VariableDef("ItemClickData", VariableVisibilityType_Enum.Public, "{InternalName}_ItemClickData")]
	[VariableDef("Parameter", VariableVisibilityType_Enum.Public, "{InternalName}_Parameter")]
	[ControlDef("QueryViewer", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "QueryViewer_{InternalName}")]
	[NodeDefinition("QueryViewer", false, "LanviRa.Resources.Icons, QueryViewer", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	[VariableDef("Axis", VariableVisibilityType_Enum.Public, "{InternalName}_Axis")]
	[VariableDef("ItemDoubleClickData", VariableVisibilityType_Enum.Public, "{InternalName}_ItemDoubleClickData")]
	[VariableDef("Axes", VariableVisibilityType_Enum.Public, "{InternalName}_Axes")]
	[VariableDef("Parameters", VariableVisibilityType_Enum.Public, "{InternalName}_Parameters")]
	[VariableDef("ItemCollapseData", VariableVisibilityType_Enum.Public, "{InternalName}_ItemCollapseData")]
	[VariableDef("ItemExpandData", VariableVisibilityType_Enum.Public, "{InternalName}_ItemExpandData")]
	[VariableDef("DragAndDropData", VariableVisibilityType_Enum.Public, "{InternalName}_DragAndDropData")]
	public partial class QueryViewerNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, INodeIsVisibleProperty
	{
				
		// Caption shown for the node: the control name once InternalName has text, and the base
		// caption while it is null or empty, so a node without a name still shows a label.
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(InternalName))
					return (string)base.InternalCaption;
				
				return (string)this.InternalName;
					
			}
		}
		
		// Group name passed straight to the control; the tag builder escapes it, and the abstract
		// builder leaves the key out entirely when it is empty.
		[NodePropertyDefinition]
		[Category("General")]
		[DefaultValue("")]
		public string AutoRefreshGroup
		{
			// Every property here follows this pattern: the string key passed to GetPropertyValue
			// and SetPropertyValue is the storage name, so both keys must stay identical or reads
			// and writes split apart.
			get { return GetPropertyValue<string>("AutoRefreshGroup"); }
			set { SetPropertyValue("AutoRefreshGroup", value); }
		}
		// Reference to the query object that supplies the data; the settings attribute limits the
		// picker to query objects, and both builders resolve it against the form's model to add
		// the object's name.
		[NodePropertyDefinition]
		[Category("Data Bindings")]
		[KBObjectReferenceSettings(typeof(Jalnora.GXplorer.Common.Objects.QueryObject))]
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
		// Width is kept as text checked by MeasureValidResolver rather than as a number, and both
		// builders copy the stored text unchanged, so what is stored here is exactly what the
		// control receives.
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
		// No DefaultValue attribute here, so the starting value comes from the property bag; both
		// builders map each of the four members, but with different spellings.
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
		// Stored as a Color, but both builders emit only its Name: the color name for a named
		// color such as Black, and an eight-digit hexadecimal ARGB string for a color built from
		// components.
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
		// Validated as a measure and emitted under the attribute name ExportHeaderHeight, not
		// ExportHeaderSize, in both outputs.
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Export")]
		[DefaultValue("0")]
		public string ExportHeaderSize
		{
			get { return GetPropertyValue<string>("ExportHeaderSize"); }
			set { SetPropertyValue("ExportHeaderSize", value); }
		}
		// Each export format flag defaults to true and becomes its own True or False attribute in
		// both outputs.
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
		// Output kind, emitted by both builders as its enum member name; IsVisibleProperty also
		// reads it to decide whether ChartType is shown in the designer.
		[NodePropertyDefinition]
		[Category("Output")]
		public TypeEnum Type
		{
			get { return GetPropertyValue<TypeEnum>("Type"); }
			set { SetPropertyValue("Type", value); }
		}
		// Shown only when Type is neither PivotTable nor Table (see IsVisibleProperty), yet both
		// builders still write a chart type whatever Type holds.
		[NodePropertyDefinition]
		[Category("Output")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Type")]
		public ChartTypeEnum ChartType
		{
			get { return GetPropertyValue<ChartTypeEnum>("ChartType"); }
			set { SetPropertyValue("ChartType", value); }
		}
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
		// Each renderer preference is reduced to one of two output strings, by
		// GetValueForQueryRenderEnumHTML for the tag and by GetValueForQueryRenderEnumAbstract for
		// the dictionary.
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
		// When true, paging is requested together with the PageSize below; both values are emitted
		// independently.
		[NodePropertyDefinition]
		[Category("Output")]
		[DefaultValue(true)]
		public bool Paging
		{
			get { return GetPropertyValue<bool>("Paging"); }
			set { SetPropertyValue("Paging", value); }
		}
		// Kept as text validated as a measure, like Width, and emitted without any conversion.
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
		// Defaults to true and is written as True or False in both outputs.
		[NodePropertyDefinition]
		[Category("State management")]
		[DefaultValue(true)]
		public bool RememberLayout
		{
			get { return GetPropertyValue<bool>("RememberLayout"); }
			set { SetPropertyValue("RememberLayout", value); }
		}
		// Returns the whole control as one self-closing tag; every attribute ends in a space, so
		// the result looks like <gxQueryViewer ControlName="..." Height="470" ... />.
		public string GetWebForm(WebFormPart webFormPart)
		{
			return string.Format("<gxQueryViewer {0} />", GetUserControlProperties(webFormPart));
		}
		
		// Builds the tag's attribute list as name="value" pairs, each followed by a space.
		// Settings are read fresh from the property bag, the query reference is resolved against
		// the form's model, and event data attributes point at the node's variables.
		private string GetUserControlProperties(WebFormPart webFormPart)
		{
			StringBuilder properties = new StringBuilder();
			
			// The ControlDef on the class pairs the id QueryViewer with the pattern
			// QueryViewer_{InternalName}, so for a node named Sales the name is derived from
			// QueryViewer_Sales.
			properties.AppendFormat("ControlName=\"{0}\" ", GetControlNameFromId("QueryViewer"));
			
			properties.AppendFormat("Height=\"{0}\" ", Height);
			properties.AppendFormat("Width=\"{0}\" ", Width);
			
			properties.AppendFormat("FontFamily=\"{0}\" ", FontFamily);
			properties.AppendFormat("FontSize=\"{0}\" ", FontSize);
			properties.AppendFormat("FontColor=\"{0}\" ", FontColor.Name);
			
			// Titles and other free text are escaped before being placed inside double quotes, so
			// a quote or ampersand in the value stays valid markup.
			properties.AppendFormat("XAxisTitle=\"{0}\" ", System.Security.SecurityElement.Escape(xAxisTitle));
			properties.AppendFormat("YAxisTitle=\"{0}\" ", System.Security.SecurityElement.Escape(yAxisTitle));
			
			// Escape turns a value such as A&B into A&amp;B; for a null value Escape returns null,
			// which AppendFormat writes as an empty attribute.
			properties.AppendFormat("AutoRefreshGroup=\"{0}\" ", System.Security.SecurityElement.Escape(AutoRefreshGroup));
			
			properties.AppendFormat("PageSize=\"{0}\" ", PageSize);
			
			properties.AppendFormat("ExportHeader=\"{0}\" ", System.Security.SecurityElement.Escape(ExportHeader));
			
			// From here on, each flag is written as the literal text True or False through the
			// same conditional, one attribute per flag.
			properties.AppendFormat("HideMeasuresPropertiesBox=\"{0}\" ", HideMeasuresPropertiesBox? "True" : "False");
			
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
			
			// The object name is read from the resolved knowledge base object, so the reference
			// has to resolve against the form's model; when GetKBObject returns null the
			// ObjectName attribute is left out.
			if (Object != null)
			{
				// Object is written with its ToString form whether or not this lookup finds an
				// object, so an unresolved reference still yields an Object attribute.
				KBObject kbObject = Object.GetKBObject(webFormPart.Model);
				properties.AppendFormat("Object=\"{0}\" ", Object.ToString());
				if (kbObject != null)
					properties.AppendFormat("ObjectName=\"{0}\" ", kbObject.Name);
			}
			
			// "&amp;" is the escaped form of "&", the prefix that marks a variable name, because
			// this text goes inside an XML attribute. Each name comes from the matching
			// VariableDef on the class, for example "{InternalName}_Axes".
			properties.AppendFormat("Axes=\"&amp;{0}\" ", GetVariableNameFromId("Axes"));
			
			// Each event data attribute gets its own variable; Axis and Parameter, which
			// GetVariables also creates, are not referenced in the tag.
			properties.AppendFormat("AggregationChangedData=\"&amp;{0}\" ", GetVariableNameFromId("AggregationChangedData"));
			
			properties.AppendFormat("DragAndDropData=\"&amp;{0}\" ", GetVariableNameFromId("DragAndDropData"));
			
			properties.AppendFormat("FilterChangedData=\"&amp;{0}\" ", GetVariableNameFromId("FilterChangedData"));
			
			properties.AppendFormat("ItemClickData=\"&amp;{0}\" ", GetVariableNameFromId("ItemClickData"));
			
			properties.AppendFormat("ItemCollapseData=\"&amp;{0}\" ", GetVariableNameFromId("ItemCollapseData"));
			
			properties.AppendFormat("ItemDoubleClickData=\"&amp;{0}\" ", GetVariableNameFromId("ItemDoubleClickData"));
			
			properties.AppendFormat("ItemExpandData=\"&amp;{0}\" ", GetVariableNameFromId("ItemExpandData"));
			
			properties.AppendFormat("Parameters=\"&amp;{0}\" ", GetVariableNameFromId("Parameters"));
			
			// AllowChangeAxesOrder follows the same True or False convention as the earlier flags.
			properties.AppendFormat("AllowChangeAxesOrder=\"{0}\" ", AllowChangeAxesOrder? "True" : "False");
			
			// The stored ExportHeaderSize text goes out under the name ExportHeaderHeight,
			// matching the abstract builder.
			properties.AppendFormat("ExportHeaderHeight=\"{0}\" ", ExportHeaderSize);
			
			// Written as the enum member name through ToString, with no mapping table, unlike
			// ChartType and AxesSelectors below.
			properties.AppendFormat("XAxisLabels=\"{0}\" ", XAxisLabels.ToString());
			
			// Maps each chart type to the display spelling with spaces that the tag uses, such as
			// Stacked column 3D; a value that no case lists adds no ChartType attribute at all.
			ChartTypeEnum chartType = ChartType;
			switch (chartType)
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
					// The ampersand in Column & Line is written as &amp; because the value sits
					// inside an attribute; the abstract builder sidesteps this by spelling the
					// name ColumnLine.
					properties.Append("ChartType=\"Column &amp; Line\" ");
					break;
				case ChartTypeEnum.Column3DLine:
					properties.Append("ChartType=\"Column 3D &amp; Line\" ");
					break;
			}
			
			// Writes the text values All, Values only, Indicators only and None;
			// OnlyFunctionTypeSelector maps to Indicators only. Any member not listed adds no
			// attribute.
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
			
			// Only the two listed members add ShowDataLabelsIn; any other member of
			// ShowDataLabelsEnum leaves the attribute out.
			ShowDataLabelsEnum showDataLabels = ShowDataLabels;
			switch (showDataLabels)
			{
				case ShowDataLabelsEnum.ColumnsArea:
					properties.Append("ShowDataLabelsIn=\"Columns\" ");
					break;
				case ShowDataLabelsEnum.RowsArea:
					properties.Append("ShowDataLabelsIn=\"Rows\" ");
					break;
					
			}
			
			// Type goes out as its enum member name, with no mapping.
			properties.AppendFormat("Type=\"{0}\" ", Type.ToString());
			
			// The chart preference and the pivot-and-table preference are mapped independently,
			// each through GetValueForQueryRenderEnumHTML.
			properties.AppendFormat("PreferredRendererForQueryViewerCharts=\"{0}\" ", GetValueForQueryRenderEnumHTML(PreferredRendererForQueryViewerCharts));
			
			properties.AppendFormat("PreferredRendererForQueryViewerPivotsAndTables=\"{0}\" ", GetValueForQueryRenderEnumHTML(PreferredRendererForQueryViewerPivotsAndTables));
			
			return properties.ToString();
		}
		
		// Produces the abstract layout form of the same control by passing the dictionary, the
		// control name and the type name QueryViewer to WebLayoutHelper.UserControl. The helper
		// gets the model from FormDesignerPart, while the query object inside the dictionary is
		// resolved against webFormPart.Model.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			Dictionary<string, object> props = GetQueryPropertiesAbstract(webFormPart);
			
			return WebLayoutHelper.UserControl(FormDesignerPart.Model, GetControlNameFromId("QueryViewer"), "QueryViewer", props);
		}
		
		// Builds the same settings as GetUserControlProperties, but as name and value pairs with
		// no entity escaping, and with several enum values spelled as member names. Each key is
		// added at most once, which matters because Dictionary.Add throws ArgumentException on a
		// duplicate key.
		private Dictionary<string, object> GetQueryPropertiesAbstract(WebFormPart webFormPart)
		{
			Dictionary<string, object> properties = new Dictionary<string, object>();
			
			properties.Add("Height", Height);
			properties.Add("Width", Width);
			
			properties.Add("FontFamily", FontFamily);
			properties.Add("FontSize", FontSize);
			properties.Add("FontColor", FontColor.Name);
			
			// The two axis titles and AutoRefreshGroup are added only when they have text, whereas
			// the tag builder always writes them; ExportHeader below is added even when it is
			// empty.
			if (!(string.IsNullOrEmpty(xAxisTitle)))
				properties.Add("XAxisTitle", xAxisTitle);
			
			if (!(string.IsNullOrEmpty(yAxisTitle)))
				properties.Add("YAxisTitle", yAxisTitle);
			
			if (!(string.IsNullOrEmpty(AutoRefreshGroup)))
				properties.Add("AutoRefreshGroup", AutoRefreshGroup);
			
			properties.Add("PageSize", PageSize);
			
			// ExportHeader is stored as it stands, with no escaping, unlike in the tag builder.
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
			
			// Same resolution as in the tag builder: Object is always added when set, and
			// ObjectName only when GetKBObject finds the object in the form's model.
			if (Object != null)
			{
				KBObject kbObject = Object.GetKBObject(webFormPart.Model);
				properties.Add("Object", Object.ToString());
				if (kbObject != null)
					properties.Add("ObjectName", kbObject.Name);
			}
			
			// Variable references carry a plain & here rather than &amp;; under the VariableDef
			// pattern {InternalName}_Axes, a node named Sales would give &Sales_Axes.
			properties.Add("Axes", string.Format("&{0}", GetVariableNameFromId("Axes")));
			
			properties.Add("AggregationChangedData", string.Format("&{0}", GetVariableNameFromId("AggregationChangedData")));
			
			properties.Add("DragAndDropData", string.Format("&{0}", GetVariableNameFromId("DragAndDropData")));
			
			properties.Add("FilterChangedData", string.Format("&{0}", GetVariableNameFromId("FilterChangedData")));
			
			properties.Add("ItemClickData", string.Format("&{0}", GetVariableNameFromId("ItemClickData")));
			
			properties.Add("ItemCollapseData", string.Format("&{0}", GetVariableNameFromId("ItemCollapseData")));
			
			properties.Add("ItemDoubleClickData", string.Format("&{0}", GetVariableNameFromId("ItemDoubleClickData")));
			
			properties.Add("ItemExpandData", string.Format("&{0}", GetVariableNameFromId("ItemExpandData")));
			
			properties.Add("Parameters", string.Format("&{0}", GetVariableNameFromId("Parameters")));
			
			// Yields the lowercase tokens flash or htmlandjs rather than the strings the tag
			// builder uses.
			properties.Add("PreferredRendererForQueryViewerCharts", GetValueForQueryRenderEnumAbstract(PreferredRendererForQueryViewerCharts));
			
			properties.Add("PreferredRendererForQueryViewerPivotsAndTables", GetValueForQueryRenderEnumAbstract(PreferredRendererForQueryViewerPivotsAndTables));
			
			properties.Add("XAxisLabels", XAxisLabels.ToString());
			
			// Chart type names here are compact, such as "Column3D", and the two combined types
			// follow the same spelling ("ColumnLine", "Column3DLine").
			switch (ChartType)
			{
				// Chart names here have no spaces and are the same spelling as the enum members,
				// so this switch matches ChartTypeEnum one for one; an unlisted value adds no key.
				case ChartTypeEnum.Column:
					properties.Add("ChartType", "Column");
					break;
				case ChartTypeEnum.Column3D:
					properties.Add("ChartType","Column3D");
					break;
				case ChartTypeEnum.StackedColumn:
					properties.Add("ChartType","StackedColumn");
					break;
				case ChartTypeEnum.StackedColumn3D:
					properties.Add("ChartType","StackedColumn3D");
					break;
				case ChartTypeEnum.Bar:
					properties.Add("ChartType","Bar");
					break;
				case ChartTypeEnum.StackedBar:
					properties.Add("ChartType","StackedBar");
					break;
				case ChartTypeEnum.Area:
					properties.Add("ChartType","Area");
					break;
				case ChartTypeEnum.StackedArea:
					properties.Add("ChartType","StackedArea");
					break;
				case ChartTypeEnum.Line:
					properties.Add("ChartType","Line");
					break;
				case ChartTypeEnum.Timeline:
					properties.Add("ChartType","Timeline");
					break;
				case ChartTypeEnum.Pie:
					properties.Add("ChartType","Pie");
					break;
				case ChartTypeEnum.Pie3D:
					properties.Add("ChartType","Pie3D");
					break;
				case ChartTypeEnum.Doughnut:
					properties.Add("ChartType","Doughnut");
					break;
				case ChartTypeEnum.Funnel:
					properties.Add("ChartType","Funnel");
					break;
				case ChartTypeEnum.ColumnLine:
					properties.Add("ChartType","ColumnLine");
					break;
				case ChartTypeEnum.Column3DLine:
					properties.Add("ChartType","Column3DLine");
					break;
			}
			
			// Unlike the tag builder, which writes All or Values only, the value here is the
			// member name itself, for example OnlyFunctionTypeSelector.
			switch (AxesSelectors)
			{
				case AxesSelectorsEnum.BothSelectors:
					properties.Add("ShowAxesSelectors","BothSelectors");
					break;
				case AxesSelectorsEnum.OnlyValuesSelector:
					properties.Add("ShowAxesSelectors","OnlyValuesSelector");
					break;
				case AxesSelectorsEnum.OnlyFunctionTypeSelector:
					properties.Add("ShowAxesSelectors","OnlyFunctionTypeSelector");
					break;
				case AxesSelectorsEnum.NoneSelector:
					properties.Add("ShowAxesSelectors","NoneSelector");
					break;				
			}
			
			// Uses the same two values as the tag builder; any other member adds no key.
			switch (ShowDataLabels)
			{
				case ShowDataLabelsEnum.ColumnsArea:
					properties.Add("ShowDataLabelsIn","Columns");
					break;
				case ShowDataLabelsEnum.RowsArea:
					properties.Add("ShowDataLabelsIn","Rows");
					break;
			}
			// Type is added last; the order of keys does not affect lookups in the dictionary.
			properties.Add("Type", Type.ToString());
			
			return properties;
		}

		// Returns flash for exactly one member of QueryRenderEnum and htmlandjs for every other
		// member, so any member other than the single one compared falls to the second string.
		private string GetValueForQueryRenderEnumAbstract(QueryRenderEnum render)
		{
			return (string)((render == QueryRenderEnum.AdobeFlashPlayer) ? "flash" : "htmlandjs");
		}
		
		// Makes the same two-way choice as GetValueForQueryRenderEnumAbstract, but with the
		// spellings the tag attribute uses; every member other than the compared one becomes
		// JavaScript.
		private string GetValueForQueryRenderEnumHTML(QueryRenderEnum render)
		{
			return (string)((render == QueryRenderEnum.AdobeFlashPlayer) ? "AdobeFlashPlayer" : "JavaScript");
		}
		
		// Supplies eleven variables, one for each VariableDef id on the class. Each is a new
		// Variable in the panel's variable collection, with its type parsed from a data type name
		// and paired with its id. Because this is an iterator, nothing runs until the result is
		// enumerated, and each Variable is created only when the consumer reaches it.
		IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varParts)
		{
			// The part's object is used as a web panel; its Variables collection and Model are
			// needed by every variable created below.
			WebPanel webPanel = varParts.KBObject as WebPanel;
			Jalnora.Genexus.Common.Variable var;
			
			// A new Variable is made before each yield, because the same local is reassigned;
			// reusing one object would hand out the same variable under several ids.
			var = new Variable(webPanel.Variables);
			Jalnora.Genexus.Common.Types.DataType.ParseInto(webPanel.Model, "QueryViewerDragAndDropData", var);
			yield return new FormVariable(var, "DragAndDropData");
			
			var = new Variable(webPanel.Variables);
			Jalnora.Genexus.Common.Types.DataType.ParseInto(webPanel.Model, "QueryViewerItemExpandData", var);
			yield return new FormVariable(var, "ItemExpandData");
			
			var = new Variable(webPanel.Variables);
			Jalnora.Genexus.Common.Types.DataType.ParseInto(webPanel.Model, "QueryViewerItemCollapseData", var);
			yield return new FormVariable(var, "ItemCollapseData");
			
			var = new Variable(webPanel.Variables);
			Jalnora.Genexus.Common.Types.DataType.ParseInto(webPanel.Model, "QueryViewerFilterChangedData", var);
			yield return new FormVariable(var, "FilterChangedData");
			
			var = new Variable(webPanel.Variables);
			Jalnora.Genexus.Common.Types.DataType.ParseInto(webPanel.Model, "QueryViewerAggregationChangedData", var);
			yield return new FormVariable(var, "AggregationChangedData");
			
			var = new Variable(webPanel.Variables);
			Jalnora.Genexus.Common.Types.DataType.ParseInto(webPanel.Model, "QueryViewerItemClickData", var);
			yield return new FormVariable(var, "ItemClickData");
			
			var = new Variable(webPanel.Variables);
			Jalnora.Genexus.Common.Types.DataType.ParseInto(webPanel.Model, "QueryViewerItemDoubleClickData", var);
			yield return new FormVariable(var, "ItemDoubleClickData");
			
			var = new Variable(webPanel.Variables);
			Jalnora.Genexus.Common.Types.DataType.ParseInto(webPanel.Model, "QueryViewerAxes", var);
			yield return new FormVariable(var, "Axes");
			
			var = new Variable(webPanel.Variables);
			// Axis takes the item type of the QueryViewerAxes collection type, written with a dot;
			// Parameter below does the same with QueryViewerParameters.
			Jalnora.Genexus.Common.Types.DataType.ParseInto(webPanel.Model, "QueryViewerAxes.Axis", var);
			yield return new FormVariable(var, "Axis");
			
			var = new Variable(webPanel.Variables);
			Jalnora.Genexus.Common.Types.DataType.ParseInto(webPanel.Model, "QueryViewerParameters", var);
			yield return new FormVariable(var, "Parameters");
			
			var = new Variable(webPanel.Variables);
			Jalnora.Genexus.Common.Types.DataType.ParseInto(webPanel.Model, "QueryViewerParameters.Parameter", var);
			yield return new FormVariable(var, "Parameter");
		}
		// Returns true for every property except ChartType. ChartType is visible only when Type is
		// neither PivotTable nor Table: Type set to Table hides it, and any other Type value shows
		// it. The bag is read once for each comparison.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			return (propertyName != "ChartType") || ((propertyBag.GetPropertyValue<TypeEnum>("Type") != TypeEnum.PivotTable) && (propertyBag.GetPropertyValue<TypeEnum>("Type") != TypeEnum.Table));
		}
		public override int GetHelpPageId() { return 20183; }
	}
}
