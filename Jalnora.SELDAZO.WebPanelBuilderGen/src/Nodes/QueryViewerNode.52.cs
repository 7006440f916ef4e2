/*
 * Defines a web panel designer node for a query viewer control and turns its stored settings into
 * form output. Each public property reads and writes a named entry in the node's property bag. The
 * NodeDefinition, ControlDef and VariableDef attributes on the class declare the node, a
 * design-only control, and eleven invisible variables whose names are built from InternalName.
 * GetWebForm writes the settings as attributes of one gxQueryViewer tag, while GetAbstractWebForm
 * passes a dictionary of nearly the same settings to WebLayoutHelper.UserControl, and the two
 * forms spell several values differently. GetVariables supplies the typed variables that both
 * forms bind by id, and IsVisibleProperty hides ChartType for pivot and table outputs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Resolvers;
using Artech.GXplorer.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.OutputTypes;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[VariableDef("FilterChangedData", VariableVisibilityType_Enum.Invisible, "{InternalName}_FilterChangedData")]
	[VariableDef("AggregationChangedData", VariableVisibilityType_Enum.Invisible, "{InternalName}_AggregationChangedData")]
	[VariableDef("ItemClickData", VariableVisibilityType_Enum.Invisible, "{InternalName}_ItemClickData")]
	[VariableDef("Parameter", VariableVisibilityType_Enum.Invisible, "{InternalName}_Parameter")]
	[ControlDef("QueryViewer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.OnlyDesign, "QueryViewer_{InternalName}")]
	[NodeDefinition("QueryViewer", false, "LanviRa.Resources.Icons, QueryViewer", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	[VariableDef("Axis", VariableVisibilityType_Enum.Invisible, "{InternalName}_Axis")]
	[VariableDef("ItemDoubleClickData", VariableVisibilityType_Enum.Invisible, "{InternalName}_ItemDoubleClickData")]
	[VariableDef("Axes", VariableVisibilityType_Enum.Invisible, "{InternalName}_Axes")]
	[VariableDef("Parameters", VariableVisibilityType_Enum.Invisible, "{InternalName}_Parameters")]
	[VariableDef("ItemCollapseData", VariableVisibilityType_Enum.Invisible, "{InternalName}_ItemCollapseData")]
	[VariableDef("ItemExpandData", VariableVisibilityType_Enum.Invisible, "{InternalName}_ItemExpandData")]
	[VariableDef("DragAndDropData", VariableVisibilityType_Enum.Invisible, "{InternalName}_DragAndDropData")]
	public partial class QueryViewerNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, INodeIsVisibleProperty
	{
		// Shows the control name as the caption once one is set. An empty or null InternalName
		// falls back to the base caption, so the node always has some label.
		public override string InternalCaption
		{
			get
			{
				return string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName;
			}
		}
		
		// Every property below stores its value under a key string equal to its own name. The
		// getter and setter must use the same key. Type's key is also read directly by
		// IsVisibleProperty, so changing that string there alone would break the ChartType
		// visibility check.
		[NodePropertyDefinition]
		[Category("General")]
		[DefaultValue("")]
		public string AutoRefreshGroup
		{
			get { return GetPropertyValue<string>("AutoRefreshGroup"); }
			set { SetPropertyValue("AutoRefreshGroup", value); }
		}
		
		
		// Points at a QueryObject. When set, both generators resolve it and emit two entries: the
		// reference's ToString text under Object and the resolved object's Name under ObjectName.
		// When it is null, neither entry appears.
		[Category("Data Bindings")]
		[DefaultValue("")]
		[KBObjectReferenceSettings(typeof(QueryObject))]
		[NodePropertyDefinition]
		public KBObjectReference Object
		{
			get { return GetPropertyValue<KBObjectReference>("Object"); }
			set { SetPropertyValue("Object", value); }
		}
		
		// Boolean settings like this one reach both output forms as the text "True" or "False",
		// never as bool values.
		[Category("Data Bindings")]
		[DefaultValue("false")]
		[NodePropertyDefinition]
		public bool UseCache
		{
			get { return GetPropertyValue<bool>("UseCache"); }
			set { SetPropertyValue("UseCache", value); }
		}
		
		[Category("Appearance")]
		[DefaultValue("false")]
		[NodePropertyDefinition]
		public bool ShrinkToFit
		{
			get { return GetPropertyValue<bool>("ShrinkToFit"); }
			set { SetPropertyValue("ShrinkToFit", value); }
		}
		
		[Category("Appearance")]
		[DefaultValue("false")]
		[NodePropertyDefinition]
		public bool AutoResize
		{
			get { return GetPropertyValue<bool>("AutoResize"); }
			set { SetPropertyValue("AutoResize", value); }
		}
		
		// Kept as text and checked by MeasureValidResolver, then written unchanged. With the
		// defaults, the markup begins ControlName="...", then Height="470" Width="580".
		[Category("Appearance")]
		[DefaultValue("580")]
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		public string Width
		{
			get { return GetPropertyValue<string>("Width"); }
			set { SetPropertyValue("Width", value); }
		}
		
		[Category("Appearance")]
		[DefaultValue("470")]
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver) )]
		public string Height
		{
			get { return GetPropertyValue<string>("Height"); }
			set { SetPropertyValue("Height", value); }
		}
		
		[Category("Appearance")]
		[DefaultValue("false")]
		[NodePropertyDefinition]
		public bool HideMeasuresPropertiesBox
		{
			get { return GetPropertyValue<bool>("HideMeasuresPropertiesBox"); }
			set { SetPropertyValue("HideMeasuresPropertiesBox", value); }
		}
		
		[Category("Appearance")]
		[NodePropertyDefinition]
		public AxesSelectorsEnum AxesSelectors
		{
			get { return GetPropertyValue<AxesSelectorsEnum>("AxesSelectors"); }
			set { SetPropertyValue("AxesSelectors", value); }
		}
		
		[Category("Appearance")]
		[DefaultValue("false")]
		[NodePropertyDefinition]
		public bool DisableExpandCollapse
		{
			get { return GetPropertyValue<bool>("DisableExpandCollapse"); }
			set { SetPropertyValue("DisableExpandCollapse", value); }
		}
		
		[Category("Appearance")]
		[DefaultValue("false")]
		[NodePropertyDefinition]
		public bool AllowChangeAxesOrder
		{
			get { return GetPropertyValue<bool>("AllowChangeAxesOrder"); }
			set { SetPropertyValue("AllowChangeAxesOrder", value); }
		}
		
		[Category("Appearance")]
		[DefaultValue("false")]
		[NodePropertyDefinition]
		public bool DisableColumnSort
		{
			get { return GetPropertyValue<bool>("DisableColumnSort"); }
			set { SetPropertyValue("DisableColumnSort", value); }
		}
		
		[Category("Appearance/Font")]
		[DefaultValue("Verdana")]
		[NodePropertyDefinition]
		public string FontFamily
		{
			get { return GetPropertyValue<string>("FontFamily"); }
			set { SetPropertyValue("FontFamily", value); }
		}
		
		[Category("Appearance/Font")]
		[DefaultValue("11")]
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		public string FontSize
		{
			get { return GetPropertyValue<string>("FontSize"); }
			set { SetPropertyValue("FontSize", value); }
		}
		
		// Written through Color.Name. A known color such as the default Black gives "Black", while
		// a color built from ARGB values gives its eight hex digits instead.
		[Category("Appearance/Font")]
		[DefaultValue("Black")]
		[NodePropertyDefinition]
		public Color FontColor
		{
			get { return GetPropertyValue<Color>("FontColor"); }
			set { SetPropertyValue("FontColor", value); }
		}
		
		// Written in both forms even when empty. In the abstract form, by contrast,
		// AutoRefreshGroup and the axis titles are left out when empty.
		[Category("Export")]
		[DefaultValue("")]
		[NodePropertyDefinition]
		public string ExportHeader
		{
			get { return GetPropertyValue<string>("ExportHeader"); }
			set { SetPropertyValue("ExportHeader", value); }
		}
		
		// Emitted under the attribute name ExportHeaderHeight in both forms, not under
		// ExportHeaderSize.
		[Category("Export")]
		[DefaultValue("0")]
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		public string ExportHeaderSize
		{
			get { return GetPropertyValue<string>("ExportHeaderSize"); }
			set { SetPropertyValue("ExportHeaderSize", value); }
		}
		
		[Category("Export")]
		[DefaultValue(true)]
		[NodePropertyDefinition]
		public bool ExportToXML
		{
			get { return GetPropertyValue<bool>("ExportToXML"); }
			set { SetPropertyValue("ExportToXML", value); }
		}
		
		[Category("Export")]
		[DefaultValue(true)]
		[NodePropertyDefinition]
		public bool ExportToHTML
		{
			get { return GetPropertyValue<bool>("ExportToHTML"); }
			set { SetPropertyValue("ExportToHTML", value); }
		}
		
		[Category("Export")]
		[DefaultValue(true)]
		[NodePropertyDefinition]
		public bool ExportToXLS
		{
			get { return GetPropertyValue<bool>("ExportToXLS"); }
			set { SetPropertyValue("ExportToXLS", value); }
		}
		
		[Category("Export")]
		[DefaultValue(true)]
		[NodePropertyDefinition]
		public bool ExportToXLSX
		{
			get { return GetPropertyValue<bool>("ExportToXLSX"); }
			set { SetPropertyValue("ExportToXLSX", value); }
		}
		
		[Category("Export")]
		[DefaultValue(true)]
		[NodePropertyDefinition]
		public bool ExportToPDF
		{
			get { return GetPropertyValue<bool>("ExportToPDF"); }
			set { SetPropertyValue("ExportToPDF", value); }
		}
		
		// Written as its enum member name in both forms. IsVisibleProperty reads it from the
		// property bag to decide whether ChartType is shown.
		[Category("Output")]
		[NodePropertyDefinition]
		public TypeEnum Type
		{
			get { return GetPropertyValue<TypeEnum>("Type"); }
			set { SetPropertyValue("Type", value); }
		}
		
		// The resolver argument names Type, the property whose PivotTable or Table value makes
		// IsVisibleProperty hide this one.
		[Category("Output")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Type")]
		public ChartTypeEnum ChartType
		{
			get { return GetPropertyValue<ChartTypeEnum>("ChartType"); }
			set { SetPropertyValue("ChartType", value); }
		}
		
		// The lowercase-x property is written under the key XAxisTitle. The markup form always
		// includes it, and the abstract map includes it only when it is non-empty. yAxisTitle
		// below behaves the same way.
		[Category("Output")]
		[NodePropertyDefinition]
		public string xAxisTitle
		{
			get { return GetPropertyValue<string>("xAxisTitle"); }
			set { SetPropertyValue("xAxisTitle", value); }
		}
		
		[Category("Output")]
		[NodePropertyDefinition]
		public string yAxisTitle
		{
			get { return GetPropertyValue<string>("yAxisTitle"); }
			set { SetPropertyValue("yAxisTitle", value); }
		}
		
		// Both renderer settings go through a pair of helpers. AdobeFlashPlayer is the only value
		// with its own text; every other value becomes JavaScript in markup or htmlandjs in the
		// abstract form.
		[Category("Output")]
		[NodePropertyDefinition]
		public QueryRenderEnum PreferredRendererForQueryViewerCharts
		{
			get { return GetPropertyValue<QueryRenderEnum>("PreferredRendererForQueryViewerCharts"); }
			set { SetPropertyValue("PreferredRendererForQueryViewerCharts", value); }
		}
		
		[Category("Output")]
		[NodePropertyDefinition]
		public QueryRenderEnum PreferredRendererForQueryViewerPivotsAndTables
		{
			get { return GetPropertyValue<QueryRenderEnum>("PreferredRendererForQueryViewerPivotsAndTables"); }
			set { SetPropertyValue("PreferredRendererForQueryViewerPivotsAndTables", value); }
		}
		
		[Category("Output")]
		[DefaultValue(true)]
		[NodePropertyDefinition]
		public bool Paging
		{
			get { return GetPropertyValue<bool>("Paging"); }
			set { SetPropertyValue("Paging", value); }
		}
		
		[Category("Output")]
		[DefaultValue("10")]
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		public string PageSize
		{
			get { return GetPropertyValue<string>("PageSize"); }
			set { SetPropertyValue("PageSize", value); }
		}
		
		// Has no mapping helper, so its enum member name is written as is in both forms.
		[Category("Output")]
		[NodePropertyDefinition]
		public XAxisLabelsEnum XAxisLabels
		{
			get { return GetPropertyValue<XAxisLabelsEnum>("XAxisLabels"); }
			set { SetPropertyValue("XAxisLabels", value); }
		}
		
		[Category("Output")]
		[DefaultValue(true)]
		[NodePropertyDefinition]
		public bool ShowValues
		{
			get { return GetPropertyValue<bool>("ShowValues"); }
			set { SetPropertyValue("ShowValues", value); }
		}
		
		// Only ColumnsArea and RowsArea produce an entry, under the name ShowDataLabelsIn. Any
		// other value leaves that entry out of both forms.
		[Category("Output")]
		[NodePropertyDefinition]
		public ShowDataLabelsEnum ShowDataLabels
		{
			get { return GetPropertyValue<ShowDataLabelsEnum>("ShowDataLabels"); }
			set { SetPropertyValue("ShowDataLabels", value); }
		}
		
		[Category("State management")]
		[DefaultValue(true)]
		[NodePropertyDefinition]
		public bool RememberLayout
		{
			get { return GetPropertyValue<bool>("RememberLayout"); }
			set { SetPropertyValue("RememberLayout", value); }
		}
		
		// Wraps the attribute text in a single self-closing tag. Each attribute already ends with
		// a space, so the result looks like <gxQueryViewer ControlName="..." Height="470" ... />.
		public string GetWebForm(WebFormPart webFormPart)
		{
			return	string.Format("<gxQueryViewer {0} />",GetUserControlProperties(webFormPart));
		}
		
		// Builds the attribute text by appending name="value" pairs in a fixed order, each
		// followed by one space. Unlike the abstract form, it writes every scalar setting even
		// when empty, and it uses spelled-out names for chart type and axis selectors.
		private string GetUserControlProperties(WebFormPart webFormPart)
		{
			StringBuilder builder = new StringBuilder();
			
			//--Mandatory Props
			builder.AppendFormat("ControlName=\"{0}\" ", GetControlNameFromId("QueryViewer"));
			
			//Appearance properties.
			builder.AppendFormat("Height=\"{0}\" ", Height);
			builder.AppendFormat("Width=\"{0}\" ", Width);
			
			//Font properties.
			builder.AppendFormat("FontFamily=\"{0}\" ", FontFamily);
			// FontSize and the other measure-validated strings (Width, Height, PageSize,
			// ExportHeaderSize) are written as their raw text, for example the default "11".
			builder.AppendFormat("FontSize=\"{0}\" ", FontSize);
			builder.AppendFormat("FontColor=\"{0}\" ", FontColor.Name);
			
			//--Chart Output Props
			builder.AppendFormat("XAxisTitle=\"{0}\" ", xAxisTitle);
			builder.AppendFormat("YAxisTitle=\"{0}\" ", yAxisTitle);
			
			//--Layout Properties.
			builder.AppendFormat("AutoRefreshGroup=\"{0}\" ", AutoRefreshGroup);
			builder.AppendFormat("PageSize=\"{0}\" ", PageSize);
			
			//Export Properties.			
			builder.AppendFormat("ExportHeader=\"{0}\" ", ExportHeader);
			builder.AppendFormat("HideMeasuresPropertiesBox=\"{0}\" ", HideMeasuresPropertiesBox? "True" : "False");
			builder.AppendFormat("ExportToPDF=\"{0}\" ", ExportToPDF? "True":"False");
			
			//Cache Properties.
			builder.AppendFormat("UseCache=\"{0}\" ", UseCache? "True":"False");
			
			//State Management properties.
			builder.AppendFormat("RememberLayout=\"{0}\" ", RememberLayout? "True":"False");
			builder.AppendFormat("DisableExpandCollapse=\"{0}\" ", DisableExpandCollapse? "True":"False");
			builder.AppendFormat("DisableColumnSort=\"{0}\" ", DisableColumnSort? "True":"False");
			
			builder.AppendFormat("ShowValues=\"{0}\" ", ShowValues? "True":"False");
			builder.AppendFormat("AutoResize=\"{0}\" ", AutoResize? "True" : "False");
			builder.AppendFormat("Paging=\"{0}\" ", Paging? "True":"False");
			
			//Export properties.
			builder.AppendFormat("ExportToXML=\"{0}\" ", ExportToXML? "True":"False");
			builder.AppendFormat("ExportToHTML=\"{0}\" ", ExportToHTML? "True":"False");
			builder.AppendFormat("ExportToXLS=\"{0}\" ", ExportToXLS? "True":"False");
			builder.AppendFormat("ExportToXLSX=\"{0}\" ", ExportToXLSX? "True":"False");
			
			builder.AppendFormat("ShrinkToFit=\"{0}\" ", ShrinkToFit? "True" : "False");
			
			//--Pivot/Table/Chart Props
			if (Object != null)
			{
				// The reference is resolved against webFormPart.Model. That is the only use of the
				// parameter in this method.
				KBObject test = Object.GetKBObject(webFormPart.Model);
				builder.AppendFormat("Object=\"{0}\" ", Object.ToString());
				builder.AppendFormat("ObjectName=\"{0}\" ", test.Name);
			}
			
			// Variable bindings use "&amp;" because this is raw markup, and it decodes to the "&"
			// prefix for a variable. The abstract form passes a plain "&" instead. Each id must
			// match a VariableDef on the class and a FormVariable yielded by GetVariables.
			builder.AppendFormat("Axes=\"&amp;{0}\" ", GetVariableNameFromId("Axes"));
			builder.AppendFormat("AggregationChangedData=\"&amp;{0}\" ", GetVariableNameFromId("AggregationChangedData"));
			builder.AppendFormat("DragAndDropData=\"&amp;{0}\" ", GetVariableNameFromId("DragAndDropData"));
			builder.AppendFormat("FilterChangedData=\"&amp;{0}\" ", GetVariableNameFromId("FilterChangedData"));
			builder.AppendFormat("ItemClickData=\"&amp;{0}\" ", GetVariableNameFromId("ItemClickData"));
			builder.AppendFormat("ItemCollapseData=\"&amp;{0}\" ", GetVariableNameFromId("ItemCollapseData"));
			builder.AppendFormat("ItemDoubleClickData=\"&amp;{0}\" ", GetVariableNameFromId("ItemDoubleClickData"));
			builder.AppendFormat("ItemExpandData=\"&amp;{0}\" ", GetVariableNameFromId("ItemExpandData"));
			builder.AppendFormat("Parameters=\"&amp;{0}\" ", GetVariableNameFromId("Parameters"));
			
			builder.AppendFormat("AllowChangeAxesOrder=\"{0}\" ", AllowChangeAxesOrder? "True":"False");
			builder.AppendFormat("ExportHeaderHeight=\"{0}\" ", ExportHeaderSize);
			
			builder.AppendFormat("XAxisLabels=\"{0}\" ", XAxisLabels.ToString());
			
			// Maps the enum to the viewer's spelled-out chart names, for example StackedColumn3D
			// to "Stacked column 3D". The two combined types write "&amp;", which the markup
			// decodes to "Column & Line". A value not listed here writes no ChartType attribute at
			// all.
			switch(ChartType)
			{
				case(QueryViewerNode.ChartTypeEnum.Bar):
					builder.Append("ChartType=\"Bar\" ");
					break;
				case(QueryViewerNode.ChartTypeEnum.Column):
					builder.Append("ChartType=\"Column\" ");
					break;
				case(QueryViewerNode.ChartTypeEnum.Column3D):
					builder.Append("ChartType=\"Column 3D\" ");
					break;
				case(QueryViewerNode.ChartTypeEnum.StackedColumn):
					builder.Append("ChartType=\"Stacked column\" ");
					break;
				case(QueryViewerNode.ChartTypeEnum.StackedColumn3D):
					builder.Append("ChartType=\"Stacked column 3D\" ");
					break;
				case(QueryViewerNode.ChartTypeEnum.StackedBar):
					builder.Append("ChartType=\"Stacked bar\" ");
					break;
				case(QueryViewerNode.ChartTypeEnum.Area):
					builder.Append("ChartType=\"Area\" ");
					break;
				case(QueryViewerNode.ChartTypeEnum.StackedArea):
					builder.Append("ChartType=\"Stacked area\" ");
					break;
				case(QueryViewerNode.ChartTypeEnum.Line):
					builder.Append("ChartType=\"Line\" ");
					break;
				case(QueryViewerNode.ChartTypeEnum.Timeline):
					builder.Append("ChartType=\"Timeline\" ");
					break;
				case(QueryViewerNode.ChartTypeEnum.Pie):
					builder.Append("ChartType=\"Pie\" ");
					break;
				case(QueryViewerNode.ChartTypeEnum.Pie3D):
					builder.Append("ChartType=\"Pie3D\" ");
					break;
				case(QueryViewerNode.ChartTypeEnum.Doughnut):
					builder.Append("ChartType=\"Doughnut\" ");
					break;
				case(QueryViewerNode.ChartTypeEnum.Funnel):
					builder.Append("ChartType=\"Funnel\" ");
					break;
				case(QueryViewerNode.ChartTypeEnum.ColumnLine):
					builder.Append("ChartType=\"Column &amp; Line\" ");
					break;
				case(QueryViewerNode.ChartTypeEnum.Column3DLine):
					builder.Append("ChartType=\"Column 3D &amp; Line\" ");
					break;
			}
			
			// Translates the selector choice to display text, for example OnlyFunctionTypeSelector
			// to "Indicators only". A value outside these four cases writes no ShowAxesSelectors
			// attribute.
			switch(AxesSelectors)
			{
				case AxesSelectorsEnum.BothSelectors:
					builder.Append("ShowAxesSelectors=\"All\" ");
					break;
				case AxesSelectorsEnum.OnlyValuesSelector:
					builder.Append("ShowAxesSelectors=\"Values only\" ");
					break;
				case AxesSelectorsEnum.OnlyFunctionTypeSelector:
					builder.Append("ShowAxesSelectors=\"Indicators only\" ");
					break;
				case AxesSelectorsEnum.NoneSelector:
					builder.Append("ShowAxesSelectors=\"None\" ");
					break;
			}
			
			switch(ShowDataLabels)
			{
				case ShowDataLabelsEnum.ColumnsArea:
					builder.Append("ShowDataLabelsIn=\"Columns\" ");
					break;
				case ShowDataLabelsEnum.RowsArea:
					builder.Append("ShowDataLabelsIn=\"Rows\" ");
					break;
			}
			
			builder.AppendFormat("Type=\"{0}\" ", Type.ToString());
			
			// Both renderer attributes share one helper, so changing
			// GetValueForQueryRenderEnumHTML changes the two attributes together.
			builder.AppendFormat("PreferredRendererForQueryViewerCharts=\"{0}\" ", GetValueForQueryRenderEnumHTML(PreferredRendererForQueryViewerCharts));
			builder.AppendFormat("PreferredRendererForQueryViewerPivotsAndTables=\"{0}\" ", GetValueForQueryRenderEnumHTML(PreferredRendererForQueryViewerPivotsAndTables));
			
			return builder.ToString();
		}
		
		// Builds the same settings as a name-to-value map and hands it to
		// WebLayoutHelper.UserControl, together with the control name and the "QueryViewer" type.
		// The model given to the helper comes from FormDesignerPart, while the object reference
		// inside the map is resolved with webFormPart.Model.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			Dictionary<string,object> properties = GetQueryPropertiesAbstract(webFormPart);
			return WebLayoutHelper.UserControl(FormDesignerPart.Model, GetControlNameFromId("QueryViewer"), "QueryViewer", properties);
		}
		
		// Fills a dictionary whose keys match the markup attribute names. Dictionary.Add throws on
		// a repeated key, so each key must be added at most once. The conditional entries and the
		// switch entries keep to this by adding inside a single branch.
		private Dictionary<string,object> GetQueryPropertiesAbstract(WebFormPart webFormPart)
		{
			Dictionary<string,object> properties = new Dictionary<string, object>();
			
			//Appearance properties.
			properties.Add("Height", Height);
			properties.Add("Width", Width);

			//Font properties.
			properties.Add("FontFamily", FontFamily);
			properties.Add("FontSize", FontSize);
			properties.Add("FontColor", FontColor.Name);
			
			//--Output Chart properties.
			if(!String.IsNullOrEmpty(xAxisTitle))
				properties.Add("XAxisTitle", xAxisTitle);
			// Empty or null titles are skipped here, so the receiving helper sees no XAxisTitle or
			// YAxisTitle key rather than an empty one. The markup form writes them regardless.
			if(!String.IsNullOrEmpty(yAxisTitle))
				properties.Add("YAxisTitle", yAxisTitle);
			
			//Layout properties.
			if(!String.IsNullOrEmpty(AutoRefreshGroup))
				properties.Add("AutoRefreshGroup", AutoRefreshGroup);
			// PageSize and Paging are added independently, so PageSize is present even when Paging
			// is False.
			properties.Add("PageSize", PageSize);
			//Export properties.
			properties.Add("ExportHeader", ExportHeader);
			
			// Booleans are stored as "True" or "False" strings rather than bool values, matching
			// the text the markup form writes.
			properties.Add("HideMeasuresPropertiesBox", HideMeasuresPropertiesBox? "True":"False");
			properties.Add("ExportToPDF", ExportToPDF? "True":"False");
			properties.Add("UseCache", UseCache? "True":"False");
			
			//State Management properties.
			properties.Add("RememberLayout", RememberLayout? "True":"False");
			//Layout properties.			
			properties.Add("DisableExpandCollapse", DisableExpandCollapse? "True":"False");
			properties.Add("DisableColumnSort", DisableColumnSort? "True":"False");
			
			properties.Add("ShowValues", ShowValues? "True" : "False");
			properties.Add("AutoResize", AutoResize? "True" : "False");
			properties.Add("Paging", Paging? "True":"False");
			
			//Export properties.
			properties.Add("ExportToXML", ExportToXML? "True":"False");
			properties.Add("ExportToHTML", ExportToHTML? "True":"False");
			properties.Add("ExportToXLS", ExportToXLS? "True":"False");
			properties.Add("ExportToXLSX", ExportToXLSX? "True":"False");
			
			properties.Add("ShrinkToFit", ShrinkToFit? "True":"False");
			properties.Add("AllowChangeAxesOrder", AllowChangeAxesOrder? "True":"False");
			properties.Add("ExportHeaderHeight", ExportHeaderSize);
			
			if (Object != null)
			{
				// Same resolution as the markup form. With no Object set, the map holds neither
				// the Object key nor the ObjectName key.
				KBObject test = Object.GetKBObject(webFormPart.Model);
				properties.Add("Object", Object.ToString());
				properties.Add("ObjectName", test.Name);
				
			}
			// These are plain "&" prefixes. The markup form needs "&amp;", but this map does not.
			properties.Add("Axes", string.Format("&{0}", GetVariableNameFromId("Axes")));
			properties.Add("AggregationChangedData", string.Format("&{0}", GetVariableNameFromId("AggregationChangedData")));
			properties.Add("DragAndDropData", string.Format("&{0}", GetVariableNameFromId("DragAndDropData")));
			properties.Add("FilterChangedData", string.Format("&{0}", GetVariableNameFromId("FilterChangedData")));
			properties.Add("ItemClickData", string.Format("&{0}", GetVariableNameFromId("ItemClickData")));
			properties.Add("ItemCollapseData", string.Format("&{0}", GetVariableNameFromId("ItemCollapseData")));
			properties.Add("ItemDoubleClickData", string.Format("&{0}", GetVariableNameFromId("ItemDoubleClickData")));
			properties.Add("ItemExpandData", string.Format("&{0}", GetVariableNameFromId("ItemExpandData")));
			properties.Add("Parameters", string.Format("&{0}", GetVariableNameFromId("Parameters")));
			// Renderer values use the lowercase tokens flash or htmlandjs here, not the markup
			// names AdobeFlashPlayer and JavaScript.
			properties.Add("PreferredRendererForQueryViewerCharts", GetValueForQueryRenderEnumAbstract(PreferredRendererForQueryViewerCharts));
			properties.Add("PreferredRendererForQueryViewerPivotsAndTables", GetValueForQueryRenderEnumAbstract(PreferredRendererForQueryViewerPivotsAndTables));
			
			properties.Add("XAxisLabels", XAxisLabels.ToString());
			
			// Compact names without spaces are used here, for example "StackedColumn3D". Only the
			// two combined chart types keep the "&amp;" text. An unlisted value adds no ChartType
			// key.
			switch(ChartType)
			{
				case(QueryViewerNode.ChartTypeEnum.Bar):
					properties.Add("ChartType", "Bar");
					break;
				case(QueryViewerNode.ChartTypeEnum.Column):
					properties.Add("ChartType", "Column");
					break;
				case(QueryViewerNode.ChartTypeEnum.Column3D):
					properties.Add("ChartType", "Column3D");
					break;
				case(QueryViewerNode.ChartTypeEnum.StackedColumn):
					properties.Add("ChartType", "StackedColumn");
					break;
				// With ChartType StackedColumn3D the map gets "StackedColumn3D", while the markup
				// form writes "Stacked column 3D" for the same value.
				case(QueryViewerNode.ChartTypeEnum.StackedColumn3D):
					properties.Add("ChartType", "StackedColumn3D");
					break;
				case(QueryViewerNode.ChartTypeEnum.StackedBar):
					properties.Add("ChartType", "StackedBar");
					break;
				case(QueryViewerNode.ChartTypeEnum.Area):
					properties.Add("ChartType", "Area");
					break;
				case(QueryViewerNode.ChartTypeEnum.StackedArea):
					properties.Add("ChartType", "StackedArea");
					break;
				case(QueryViewerNode.ChartTypeEnum.Line):
					properties.Add("ChartType", "Line");
					break;
				case(QueryViewerNode.ChartTypeEnum.Timeline):
					properties.Add("ChartType", "Timeline");
					break;
				case(QueryViewerNode.ChartTypeEnum.Pie):
					properties.Add("ChartType", "Pie");
					break;
				case(QueryViewerNode.ChartTypeEnum.Pie3D):
					properties.Add("ChartType", "Pie3D");
					break;
				case(QueryViewerNode.ChartTypeEnum.Doughnut):
					properties.Add("ChartType", "Doughnut");
					break;
				case(QueryViewerNode.ChartTypeEnum.Funnel):
					properties.Add("ChartType", "Funnel");
					break;
				case(QueryViewerNode.ChartTypeEnum.ColumnLine):
					properties.Add("ChartType", "Column &amp; Line");
					break;
				case(QueryViewerNode.ChartTypeEnum.Column3DLine):
					properties.Add("ChartType", "Column 3D &amp; Line");
					break;
			}
			
			// The map takes the raw enum member names, for example OnlyFunctionTypeSelector, where
			// the markup writes "Indicators only". Any other value adds no ShowAxesSelectors key.
			switch(AxesSelectors)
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
			
			// As in the markup form, only the two area values add a key, and any other value
			// leaves ShowDataLabelsIn out.
			switch(ShowDataLabels)
			{
				case ShowDataLabelsEnum.ColumnsArea:
					properties.Add("ShowDataLabelsIn", "Columns");
					break;
				case ShowDataLabelsEnum.RowsArea:
					properties.Add("ShowDataLabelsIn", "Rows");
					break;
			}
			
			// Type is the last entry and uses the enum member name, the same text the markup form
			// writes.
			properties.Add("Type", Type.ToString());
			
			// A new dictionary is built on every call, so a caller that changes it does not affect
			// the node or later calls.
			return properties;
		}
		
		// Maps a renderer choice to the token used in the abstract map. AdobeFlashPlayer gives
		// "flash", and the default branch sends every other value, including any enum member added
		// later, to "htmlandjs".
		private string GetValueForQueryRenderEnumAbstract(QueryRenderEnum render)
		{
			switch(render)
			{
				case QueryRenderEnum.AdobeFlashPlayer:
					return "flash";
				default:
					return "htmlandjs";
			}
		}
		
		// Markup counterpart of the helper above. AdobeFlashPlayer keeps its name, and every other
		// value becomes "JavaScript".
		private string GetValueForQueryRenderEnumHTML(QueryRenderEnum render)
		{
			switch(render)
			{
				case QueryRenderEnum.AdobeFlashPlayer:
					return "AdobeFlashPlayer";
				default:
					return "JavaScript";
			}
		}
		
		// Supplies the eleven typed variables, one per VariableDef on the class, each tagged with
		// the id used by the attributes and by GetVariableNameFromId. It is an iterator, so each
		// Variable is created only as the caller enumerates.
		IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varParts)
		{
			// Each variable is attached to the web panel's variable collection, and the panel's
			// model is used when parsing each data type name.
			WebPanel p = varParts.KBObject as WebPanel;
			Variable v;
			// A fresh Variable is made before every yield. Without the new, every FormVariable
			// would wrap the same object, and its last parsed type would win.
			v = new Variable(p.Variables);
			// Parses the named type, here QueryViewerDragAndDropData, into v. The id passed to
			// FormVariable must match the VariableDef id, here DragAndDropData, or the generated
			// bindings would point at no variable.
			Types.DataType.ParseInto(p.Model, "QueryViewerDragAndDropData", v);
			yield return new FormVariable(v, "DragAndDropData");
			
			v = new Variable(p.Variables);
			Types.DataType.ParseInto(p.Model, "QueryViewerItemExpandData", v);
			yield return new FormVariable(v, "ItemExpandData");
			
			v = new Variable(p.Variables);
			Types.DataType.ParseInto(p.Model, "QueryViewerItemCollapseData", v);
			yield return new FormVariable(v, "ItemCollapseData");
			
			v = new Variable(p.Variables);
			Types.DataType.ParseInto(p.Model, "QueryViewerFilterChangedData", v);
			yield return new FormVariable(v, "FilterChangedData");
			
			v = new Variable(p.Variables);
			Types.DataType.ParseInto(p.Model, "QueryViewerAggregationChangedData", v);
			yield return new FormVariable(v, "AggregationChangedData");
			
			v = new Variable(p.Variables);
			Types.DataType.ParseInto(p.Model, "QueryViewerItemClickData", v);
			yield return new FormVariable(v, "ItemClickData");
			
			v = new Variable(p.Variables);
			Types.DataType.ParseInto(p.Model, "QueryViewerItemDoubleClickData", v);
			yield return new FormVariable(v, "ItemDoubleClickData");
			
			v = new Variable(p.Variables);
			Types.DataType.ParseInto(p.Model, "QueryViewerAxes", v);
			yield return new FormVariable(v, "Axes");
			
			// Axis takes the item type of the Axes collection, written as the dotted name
			// QueryViewerAxes.Axis. It is declared as a variable, but neither generator binds it
			// to a control attribute.
			v = new Variable(p.Variables);
			Types.DataType.ParseInto(p.Model, "QueryViewerAxes.Axis", v);
			yield return new FormVariable(v, "Axis");
			
			v = new Variable(p.Variables);
			Types.DataType.ParseInto(p.Model, "QueryViewerParameters", v);
			yield return new FormVariable(v, "Parameters");
			
			// Same pattern for Parameter, the item type of QueryViewerParameters. Like Axis, it is
			// created but not bound in the markup or the map.
			v = new Variable(p.Variables);
			Types.DataType.ParseInto(p.Model, "QueryViewerParameters.Parameter", v);
			yield return new FormVariable(v, "Parameter");
		}
		
		// Answers visibility by property name. ChartType is hidden when the bag's Type is
		// PivotTable or Table; ChartType with any other Type, and every other property, is
		// visible. The values come from the passed bag, not from this node's own properties.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Type is read from the bag twice. For any Type other than PivotTable or Table, both
			// tests fail and control falls through to return true.
			if (propertyName == "ChartType")
			{
				//If the QueryViewer is a Pivot or Table return false.
				if(propertyBag.GetPropertyValue<QueryViewerNode.TypeEnum>("Type")==QueryViewerNode.TypeEnum.PivotTable ||
				   propertyBag.GetPropertyValue<QueryViewerNode.TypeEnum>("Type")==QueryViewerNode.TypeEnum.Table)
				{
					// This only reports visibility. Both generators still write ChartType whatever
					// Type holds.
					return false;
				}
			}
			return true;
		}
		
		// Returns a fixed help page id for this node.
		public override int GetHelpPageId()
		{
			return 20183;
		}
	}
}
