/*
 * Describes a query viewer control for a web panel designer and turns its settings into three
 * outputs. Each public property reads and writes a named entry in the node's property bag.
 * GetWebForm builds a gxQueryViewer tag from those values. GetAbstractWebForm builds a key-value
 * dictionary and passes it to WebLayoutHelper. GetVariables yields one typed form variable for
 * each VariableDef on the class. Both form builders refer to those variables by name, so the
 * VariableDef ids, the GetVariableNameFromId calls and the ids yielded by GetVariables must stay
 * in step. IsVisibleProperty hides ChartType whenever Type shows a table instead of a chart.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework;
using Artech.Architecture.UI.Framework.Helpers;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.Packages;
using Artech.Core.UI;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Udm.Framework;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects.Properties;
using Artech.Genexus.Common.Parts;
using System.Drawing;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using System.ComponentModel;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.Types;
using LanviRa.Resources;
using Artech.Common.Properties;
using Artech.GXplorer.Common.Objects;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("QueryViewer", false, "LanviRa.Resources.Icons, QueryViewer", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	[ControlDef("QueryViewer", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Right, "QueryViewer_{InternalName}", false)]
	[VariableDef("Axes", VariableVisibilityType_Enum.Default, "{InternalName}_Axes")]
	[VariableDef("Axis", VariableVisibilityType_Enum.Default, "{InternalName}_Axis")]
	[VariableDef("Parameters", VariableVisibilityType_Enum.Default, "{InternalName}_Parameters")]
	[VariableDef("Parameter", VariableVisibilityType_Enum.Default, "{InternalName}_Parameter")]
	[VariableDef("AggregationChangedData", VariableVisibilityType_Enum.Default, "{InternalName}_AggregationChangedData")]
	[VariableDef("DragAndDropData", VariableVisibilityType_Enum.Default, "{InternalName}_DragAndDropData")]
	[VariableDef("FilterChangedData", VariableVisibilityType_Enum.Default, "{InternalName}_FilterChangedData")]
	[VariableDef("ItemClickData", VariableVisibilityType_Enum.Default, "{InternalName}_ItemClickData")]
	[VariableDef("ItemDoubleClickData", VariableVisibilityType_Enum.Default, "{InternalName}_ItemDoubleClickData")]
	[VariableDef("ItemCollapseData", VariableVisibilityType_Enum.Default, "{InternalName}_ItemCollapseData")]
	[VariableDef("ItemExpandData", VariableVisibilityType_Enum.Default, "{InternalName}_ItemExpandData")]
	public partial class QueryViewerNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, INodeIsVisibleProperty
	{
		// Falls back to the base caption when InternalName is null or empty, so an unnamed node
		// still shows a caption. With an InternalName of "Sales", the caption is "Sales".
		public override string InternalCaption
		{
			get { return String.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName; }
		}

		[NodePropertyDefinition()]
		[DefaultValue("")]
		[Category("General")]
		public string AutoRefreshGroup
		{
			// Every property below follows this pattern: the getter and setter use the same string
			// key, which matches the property name. Renaming a property without changing both keys
			// splits what is read from what is written.
			get { return GetPropertyValue<string>("AutoRefreshGroup"); }
			set { SetPropertyValue("AutoRefreshGroup", value); }
		}
		
		// When this reference is set, both form builders resolve it against the part's model and
		// write its string form and the resolved object's name. When it is null, both Object and
		// ObjectName are left out.
		[KBObjectReferenceSettings(typeof(QueryObject))]
		[Category("Data Bindings")]
		[DefaultValue("")]
		[NodePropertyDefinition()]
		public KBObjectReference Object
		{
			get { return GetPropertyValue<KBObjectReference>("Object"); }
			set { SetPropertyValue("Object", value); }
		}
		
		[DefaultValue("false")]
		[NodePropertyDefinition()]
		[Category("Data Bindings")]
		public Boolean UseCache
		{
			get { return GetPropertyValue<Boolean>("UseCache"); }
			set { SetPropertyValue("UseCache", value); }
		}
		
		[DefaultValue("false")]
		[NodePropertyDefinition()]
		[Category("Appearance")]
		public Boolean ShrinkToFit
		{
			get { return GetPropertyValue<Boolean>("ShrinkToFit"); }
			set { SetPropertyValue("ShrinkToFit", value); }
		}
		
		[DefaultValue("false")]
		[NodePropertyDefinition()]
		[Category("Appearance")]
		public Boolean AutoResize
		{
			get { return GetPropertyValue<Boolean>("AutoResize"); }
			set { SetPropertyValue("AutoResize", value); }
		}
		
		// Stored as a string instead of a number and checked by MeasureValidResolver. Both
		// builders copy the text as it stands, so "580" becomes Width="580".
		[DefaultValue("580")]
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Appearance")]
		public string Width
		{
			get { return GetPropertyValue<string>("Width"); }
			set { SetPropertyValue("Width", value); }
		}
		
		[DefaultValue("470")]
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Appearance")]
		public string Height
		{
			get { return GetPropertyValue<string>("Height"); }
			set { SetPropertyValue("Height", value); }
		}
		
		[DefaultValue("false")]
		[NodePropertyDefinition()]
		[Category("Appearance")]
		public Boolean HideMeasuresPropertiesBox
		{
			get { return GetPropertyValue<Boolean>("HideMeasuresPropertiesBox"); }
			set { SetPropertyValue("HideMeasuresPropertiesBox", value); }
		}
		
		// This property has no DefaultValue attribute. Each of its four values is written with
		// different text in the two outputs: display phrases in the tag and enum member names in
		// the dictionary.
		[NodePropertyDefinition()]
		[Category("Appearance")]
		public AxesSelectorsEnum AxesSelectors
		{
			get { return GetPropertyValue<AxesSelectorsEnum>("AxesSelectors"); }
			set { SetPropertyValue("AxesSelectors", value); }
		}
		
		[DefaultValue("false")]
		[NodePropertyDefinition()]
		[Category("Appearance")]
		public Boolean DisableExpandCollapse
		{
			get { return GetPropertyValue<Boolean>("DisableExpandCollapse"); }
			set { SetPropertyValue("DisableExpandCollapse", value); }
		}
		
		[DefaultValue("false")]
		[NodePropertyDefinition()]
		[Category("Appearance")]
		public Boolean AllowChangeAxesOrder
		{
			get { return GetPropertyValue<Boolean>("AllowChangeAxesOrder"); }
			set { SetPropertyValue("AllowChangeAxesOrder", value); }
		}
		
		[DefaultValue("false")]
		[NodePropertyDefinition()]
		[Category("Appearance")]
		public Boolean DisableColumnSort
		{
			get { return GetPropertyValue<Boolean>("DisableColumnSort"); }
			set { SetPropertyValue("DisableColumnSort", value); }
		}
		
		
		[DefaultValue("Verdana")]
		[NodePropertyDefinition()]
		[Category("Appearance/Font")]
		public string FontFamily
		{
			get { return GetPropertyValue<string>("FontFamily"); }
			set { SetPropertyValue("FontFamily", value); }
		}
		
		[DefaultValue("11")]
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Appearance/Font")]
		public string FontSize
		{
			get { return GetPropertyValue<string>("FontSize"); }
			set { SetPropertyValue("FontSize", value); }
		}
		
		// Only Color.Name reaches either output. For a named color such as Black this is "Black";
		// for a color built from raw components, System.Drawing gives a hexadecimal ARGB string.
		[DefaultValue("Black")]
		[NodePropertyDefinition()]
		[Category("Appearance/Font")]
		public Color FontColor
		{
			get { return GetPropertyValue<Color>("FontColor"); }
			set { SetPropertyValue("FontColor", value); }
		}
		
		[DefaultValue("")]
		[NodePropertyDefinition()]
		[Category("Export")]
		public string ExportHeader
		{
			get { return GetPropertyValue<string>("ExportHeader"); }
			set { SetPropertyValue("ExportHeader", value); }
		}
		
		// Both builders write this value under the key ExportHeaderHeight, not ExportHeaderSize.
		[DefaultValue("0")]
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Export")]
		public string ExportHeaderSize
		{
			get { return GetPropertyValue<string>("ExportHeaderSize"); }
			set { SetPropertyValue("ExportHeaderSize", value); }
		}
		
		[DefaultValue(true)]
		[NodePropertyDefinition()]
		[Category("Export")]
		public Boolean ExportToXML
		{
			get { return GetPropertyValue<Boolean>("ExportToXML"); }
			set { SetPropertyValue("ExportToXML", value); }
		}	
		[DefaultValue(true)]
		[NodePropertyDefinition()]
		[Category("Export")]
		public Boolean ExportToHTML
		{
			get { return GetPropertyValue<Boolean>("ExportToHTML"); }
			set { SetPropertyValue("ExportToHTML", value); }
		}
		[DefaultValue(true)]
		[NodePropertyDefinition()]
		[Category("Export")]
		public Boolean ExportToXLS
		{
			get { return GetPropertyValue<Boolean>("ExportToXLS"); }
			set { SetPropertyValue("ExportToXLS", value); }
		}
		[DefaultValue(true)]
		[NodePropertyDefinition()]
		[Category("Export")]
		public Boolean ExportToXLSX
		{
			get { return GetPropertyValue<Boolean>("ExportToXLSX"); }
			set { SetPropertyValue("ExportToXLSX", value); }
		}
		[DefaultValue(true)]
		[NodePropertyDefinition()]
		[Category("Export")]
		public Boolean ExportToPDF
		{
			get { return GetPropertyValue<Boolean>("ExportToPDF"); }
			set { SetPropertyValue("ExportToPDF", value); }
		}

		
		// Written through ToString, so the output carries the enum member name. IsVisibleProperty
		// also reads it, under the key "Type", to decide whether ChartType is shown.
		[NodePropertyDefinition()]
		[Category("Output")]
		public TypeEnum Type
		{
			get { return GetPropertyValue<TypeEnum>("Type"); }
			set { SetPropertyValue("Type", value); }
		}
		
		// The resolver attribute names Type as the property it depends on. The show/hide rule
		// itself is in IsVisibleProperty: ChartType is hidden when Type is PivotTable or Table.
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Type")]
		[Category("Output")]
		public ChartTypeEnum ChartType
		{
			get { return GetPropertyValue<ChartTypeEnum>("ChartType"); }
			set { SetPropertyValue("ChartType", value); }
		}
		
		// The property name is lower case, but the output key is XAxisTitle. The tag always
		// carries this key, even when it is empty. The dictionary leaves it out when the value is
		// null or empty.
		[NodePropertyDefinition()]
		[Category("Output")]
		public string xAxisTitle
		{
			get { return GetPropertyValue<string>("xAxisTitle"); }
			set { SetPropertyValue("xAxisTitle", value); }
		}
		
		[NodePropertyDefinition()]
		[Category("Output")]
		public string yAxisTitle
		{
			get { return GetPropertyValue<string>("yAxisTitle"); }
			set { SetPropertyValue("yAxisTitle", value); }
		}
		
		// Only AdobeFlashPlayer is told apart from the other values. Any other value produces the
		// JavaScript output in the tag and htmlandjs in the dictionary.
		[NodePropertyDefinition()]
		[Category("Output")]
		public QueryRenderEnum PreferredRendererForQueryViewerCharts
		{
			get { return GetPropertyValue<QueryRenderEnum>("PreferredRendererForQueryViewerCharts"); }
			set { SetPropertyValue("PreferredRendererForQueryViewerCharts", value); }
		}
		
		[NodePropertyDefinition()]
		[Category("Output")]
		public QueryRenderEnum PreferredRendererForQueryViewerPivotsAndTables
		{
			get { return GetPropertyValue<QueryRenderEnum>("PreferredRendererForQueryViewerPivotsAndTables"); }
			set { SetPropertyValue("PreferredRendererForQueryViewerPivotsAndTables", value); }
		}
		
		[DefaultValue(true)]
		[NodePropertyDefinition()]
		[Category("Output")]
		public Boolean Paging
		{
			get { return GetPropertyValue<Boolean>("Paging"); }
			set { SetPropertyValue("Paging", value); }
		}		
		// A string checked by MeasureValidResolver. It is written as it stands whether or not
		// Paging is on.
		[DefaultValue("10")]
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Output")]
		public string PageSize
		{
			get { return GetPropertyValue<string>("PageSize"); }
			set { SetPropertyValue("PageSize", value); }
		}
		
		
		// Both outputs use the enum member name through ToString, so renaming a member changes the
		// generated text.
		[NodePropertyDefinition()]
		[Category("Output")]
		public XAxisLabelsEnum XAxisLabels
		{
			get { return GetPropertyValue<XAxisLabelsEnum>("XAxisLabels"); }
			set { SetPropertyValue("XAxisLabels", value); }
		}
		
		[DefaultValue(true)]
		[NodePropertyDefinition()]
		[Category("Output")]
		public Boolean ShowValues
		{
			get { return GetPropertyValue<Boolean>("ShowValues"); }
			set { SetPropertyValue("ShowValues", value); }
		}
		
		// Only ColumnsArea and RowsArea produce a ShowDataLabelsIn entry. Any other value leaves
		// the key out of both outputs.
		[NodePropertyDefinition()]
		[Category("Output")]
		public ShowDataLabelsEnum ShowDataLabels
		{
			get { return GetPropertyValue<ShowDataLabelsEnum>("ShowDataLabels"); }
			set { SetPropertyValue("ShowDataLabels", value); }
		}
		
		[DefaultValue(true)]
		[NodePropertyDefinition()]
		[Category("State management")]
		public Boolean RememberLayout
		{
			get { return GetPropertyValue<Boolean>("RememberLayout"); }
			set { SetPropertyValue("RememberLayout", value); }
		}
		
		/////////////////////////////////////////////////////////////////////////////
		///// IWebFormGenerator
		/////////////////////////////////////////////////////////////////////////////
		public string GetWebForm(WebFormPart webFormPart)
		{
			// Every attribute from GetUserControlProperties ends with a space, so the result reads
			// like <gxQueryViewer ControlName="..." ... /> with one space before the closing
			// slash.
			return $"<gxQueryViewer {GetUserControlProperties(webFormPart)} />";
		}

		// Builds the attribute list in a fixed order as space-separated name="value" pairs: plain
		// settings first, then the object reference, the variable bindings, and finally the mapped
		// enum values. Boolean settings become the literal words True or False.
		private string GetUserControlProperties(WebFormPart webFormPart)
		{
			StringBuilder result = new StringBuilder();
			
			// Resolved before any attribute is written. The null-conditional gives null when
			// Object is null, and in that case the value is read only inside the Object != null
			// block below.
			var kbObject = Object?.GetKBObject(webFormPart.Model);
			
			// The ControlDef on the class pairs the id QueryViewer with the pattern
			// QueryViewer_{InternalName}. GetAbstractWebForm uses the same id, so both outputs
			// name the same control.
			result.AppendFormat("ControlName=\"{0}\" ", GetControlNameFromId("QueryViewer"));
			result.AppendFormat("Height=\"{0}\" ", Height);
			result.AppendFormat("Width=\"{0}\" ", Width);
			result.AppendFormat("FontFamily=\"{0}\" ", FontFamily);
			result.AppendFormat("FontSize=\"{0}\" ", FontSize);
			// Writes the color's Name, not its numeric value. With the default Black, the result
			// is FontColor="Black".
			result.AppendFormat("FontColor=\"{0}\" ", this.FontColor.Name);
			result.AppendFormat("XAxisTitle=\"{0}\" ", xAxisTitle);
			result.AppendFormat("YAxisTitle=\"{0}\" ", yAxisTitle);
			result.AppendFormat("AutoRefreshGroup=\"{0}\" ", AutoRefreshGroup);
			result.AppendFormat("PageSize=\"{0}\" ", PageSize);
			result.AppendFormat("ExportHeader=\"{0}\" ", ExportHeader);
			// The true and false words are written out in full with a capital letter, and the
			// dictionary builder uses the same words. The two outputs must agree if either one
			// changes.
			result.AppendFormat("HideMeasuresPropertiesBox=\"{0}\" ", HideMeasuresPropertiesBox ? "True" : "False");
			result.AppendFormat("ExportToPDF=\"{0}\" ", ExportToPDF ? "True" : "False");
			result.AppendFormat("UseCache=\"{0}\" ", UseCache ? "True" : "False");
			result.AppendFormat("RememberLayout=\"{0}\" ", RememberLayout ? "True" : "False");
			result.AppendFormat("DisableExpandCollapse=\"{0}\" ", DisableExpandCollapse ? "True" : "False");
			result.AppendFormat("DisableColumnSort=\"{0}\" ", DisableColumnSort ? "True" : "False");
			result.AppendFormat("ShowValues=\"{0}\" ", ShowValues ? "True" : "False");
			result.AppendFormat("AutoResize=\"{0}\" ", AutoResize ? "True" : "False");
			result.AppendFormat("Paging=\"{0}\" ", Paging ? "True" : "False");
			result.AppendFormat("ExportToXML=\"{0}\" ", ExportToXML ? "True" : "False");
			result.AppendFormat("ExportToHTML=\"{0}\" ", ExportToHTML ? "True" : "False");
			result.AppendFormat("ExportToXLS=\"{0}\" ", ExportToXLS ? "True" : "False");
			result.AppendFormat("ExportToXLSX=\"{0}\" ", ExportToXLSX ? "True" : "False");
			result.AppendFormat("ShrinkToFit=\"{0}\" ", ShrinkToFit ? "True" : "False");
			// Writes both Object and ObjectName, or neither. ObjectName comes from the object
			// resolved against webFormPart.Model.
			if (Object != null)
			{
				result.AppendFormat("Object=\"{0}\" ", Object.ToString());
				result.AppendFormat("ObjectName=\"{0}\" ", kbObject.Name);
			}
			// The leading ampersand marks the value as a variable reference. It is written as
			// &amp; because this string becomes an attribute inside the screen markup. The names
			// follow the VariableDef patterns on the class: an InternalName of "Sales" gives
			// Axes="&amp;Sales_Axes".
			result.AppendFormat("Axes=\"&amp;{0}\" ", GetVariableNameFromId("Axes"));
			result.AppendFormat("AggregationChangedData=\"&amp;{0}\" ", GetVariableNameFromId("AggregationChangedData"));
			result.AppendFormat("DragAndDropData=\"&amp;{0}\" ", GetVariableNameFromId("DragAndDropData"));
			result.AppendFormat("FilterChangedData=\"&amp;{0}\" ", GetVariableNameFromId("FilterChangedData"));
			result.AppendFormat("ItemClickData=\"&amp;{0}\" ", GetVariableNameFromId("ItemClickData"));
			result.AppendFormat("ItemCollapseData=\"&amp;{0}\" ", GetVariableNameFromId("ItemCollapseData"));
			result.AppendFormat("ItemDoubleClickData=\"&amp;{0}\" ", GetVariableNameFromId("ItemDoubleClickData"));
			result.AppendFormat("ItemExpandData=\"&amp;{0}\" ", GetVariableNameFromId("ItemExpandData"));
			// The Axis and Parameter variables also exist through VariableDef and GetVariables,
			// but no attribute here refers to them. Only the collection variables and the event
			// data variables are bound to the tag.
			result.AppendFormat("Parameters=\"&amp;{0}\" ", GetVariableNameFromId("Parameters"));
			result.AppendFormat("AllowChangeAxesOrder=\"{0}\" ", AllowChangeAxesOrder ? "True" : "False");
			// The stored ExportHeaderSize goes out under the name ExportHeaderHeight. With the
			// default, the result is ExportHeaderHeight="0".
			result.AppendFormat("ExportHeaderHeight=\"{0}\" ", ExportHeaderSize);
			result.AppendFormat("XAxisLabels=\"{0}\" ", this.XAxisLabels.ToString());
			// Maps each chart type to a display phrase that can contain spaces, and escapes the
			// ampersand because the text sits inside an attribute. For example, ColumnLine gives
			// ChartType="Column &amp; Line". A value not listed here writes no ChartType
			// attribute.
			switch (ChartType)
			{
				case ChartTypeEnum.Bar:
					result.Append("ChartType=\"Bar\" ");
					break;
				case ChartTypeEnum.StackedBar:
					result.Append("ChartType=\"Stacked bar\" ");
					break;
				case ChartTypeEnum.Line:
					result.Append("ChartType=\"Line\" ");
					break;
				case ChartTypeEnum.Pie:
					result.Append("ChartType=\"Pie\" ");
					break;
				case ChartTypeEnum.Pie3D:
					result.Append("ChartType=\"Pie3D\" ");
					break;
				case ChartTypeEnum.Funnel:
					result.Append("ChartType=\"Funnel\" ");
					break;
				case ChartTypeEnum.Column3DLine:
					result.Append("ChartType=\"Column 3D &amp; Line\" ");
					break;
				case ChartTypeEnum.Area:
					result.Append("ChartType=\"Area\" ");
					break;
				case ChartTypeEnum.ColumnLine:
					result.Append("ChartType=\"Column &amp; Line\" ");
					break;
				case ChartTypeEnum.Timeline:
					result.Append("ChartType=\"Timeline\" ");
					break;
				case ChartTypeEnum.StackedColumn3D:
					result.Append("ChartType=\"Stacked column 3D\" ");
					break;
				case ChartTypeEnum.Column:
					result.Append("ChartType=\"Column\" ");
					break;
				case ChartTypeEnum.StackedColumn:
					result.Append("ChartType=\"Stacked column\" ");
					break;
				case ChartTypeEnum.StackedArea:
					result.Append("ChartType=\"Stacked area\" ");
					break;
				case ChartTypeEnum.Column3D:
					result.Append("ChartType=\"Column 3D\" ");
					break;
				case ChartTypeEnum.Doughnut:
					result.Append("ChartType=\"Doughnut\" ");
					break;
			}
			// The display phrases do not follow the enum names. For example, BothSelectors becomes
			// "All" and OnlyFunctionTypeSelector becomes "Indicators only".
			switch (AxesSelectors)
			{
				case AxesSelectorsEnum.NoneSelector:
					result.Append("ShowAxesSelectors=\"None\" ");
					break;
				case AxesSelectorsEnum.OnlyFunctionTypeSelector:
					result.Append("ShowAxesSelectors=\"Indicators only\" ");
					break;
				case AxesSelectorsEnum.BothSelectors:
					result.Append("ShowAxesSelectors=\"All\" ");
					break;
				case AxesSelectorsEnum.OnlyValuesSelector:
					result.Append("ShowAxesSelectors=\"Values only\" ");
					break;
			}
			switch (ShowDataLabels)
			{
				case ShowDataLabelsEnum.ColumnsArea:
					result.Append("ShowDataLabelsIn=\"Columns\" ");
					break;
				case ShowDataLabelsEnum.RowsArea:
					result.Append("ShowDataLabelsIn=\"Rows\" ");
					break;
			}
			// Type is written as its enum member name, with no mapping. The chart and table
			// renderer choices are mapped separately by GetValueForQueryRenderEnumHTML.
			result.AppendFormat("Type=\"{0}\" ", this.Type.ToString());
			result.AppendFormat("PreferredRendererForQueryViewerCharts=\"{0}\" ", GetValueForQueryRenderEnumHTML(PreferredRendererForQueryViewerCharts));
			result.AppendFormat("PreferredRendererForQueryViewerPivotsAndTables=\"{0}\" ", GetValueForQueryRenderEnumHTML(PreferredRendererForQueryViewerPivotsAndTables));
			
			return result.ToString();
		}
		
		/////////////////////////////////////////////////////////////////////////////
		///// IAbstractWebFormGenerator
		/////////////////////////////////////////////////////////////////////////////
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			// Builds the abstract layout from the dictionary. It uses the model of this node's
			// FormDesignerPart, while the Object lookup inside the dictionary builder uses
			// webFormPart.Model.
			Dictionary<string, object> properties = GetQueryPropertiesAbstract(webFormPart);
			return WebLayoutHelper.UserControl(this.FormDesignerPart.Model, GetControlNameFromId("QueryViewer"), "QueryViewer", properties);
		}
		
		// Holds the same settings as GetUserControlProperties as plain values. Dictionary.Add
		// throws on a repeated key, so each key must be added only once; each switch below adds
		// its key at most once.
		private Dictionary<string, object> GetQueryPropertiesAbstract(WebFormPart webFormPart)
		{
			Dictionary<string, object> ret = new Dictionary<string, object>();
			
			ret.Add("Height", this.Height);
			ret.Add("Width", this.Width);
			ret.Add("FontFamily", this.FontFamily);
			ret.Add("FontSize", this.FontSize);
			ret.Add("FontColor", this.FontColor.Name);
			
			// The titles and AutoRefreshGroup are added only when they are non-empty. An empty
			// xAxisTitle therefore means the key is missing, not that it holds an empty string.
			if (!(String.IsNullOrEmpty(this.xAxisTitle)))
			{
				ret.Add("XAxisTitle", this.xAxisTitle);
			}
			if (!(String.IsNullOrEmpty(this.yAxisTitle)))
			{
				ret.Add("YAxisTitle", this.yAxisTitle);
			}
			if (!(String.IsNullOrEmpty(this.AutoRefreshGroup)))
			{
				ret.Add("AutoRefreshGroup", this.AutoRefreshGroup);
			}
			
			// Unlike the titles, PageSize and ExportHeader are always added, even when they are
			// empty.
			ret.Add("PageSize", this.PageSize);
			ret.Add("ExportHeader", this.ExportHeader);
			ret.Add("HideMeasuresPropertiesBox", (this.HideMeasuresPropertiesBox ? "True" : "False"));
			ret.Add("ExportToPDF", (this.ExportToPDF ? "True" : "False"));
			ret.Add("UseCache", (this.UseCache ? "True" : "False"));
			ret.Add("RememberLayout", (this.RememberLayout ? "True" : "False"));
			ret.Add("DisableExpandCollapse", (this.DisableExpandCollapse ? "True" : "False"));
			ret.Add("DisableColumnSort", (this.DisableColumnSort ? "True" : "False"));
			ret.Add("ShowValues", (this.ShowValues ? "True" : "False"));
			ret.Add("AutoResize", (this.AutoResize ? "True" : "False"));
			ret.Add("Paging", (this.Paging ? "True" : "False"));
			ret.Add("ExportToXML", (this.ExportToXML ? "True" : "False"));
			ret.Add("ExportToHTML", (this.ExportToHTML ? "True" : "False"));
			ret.Add("ExportToXLS", (this.ExportToXLS ? "True" : "False"));
			ret.Add("ExportToXLSX", (this.ExportToXLSX ? "True" : "False"));
			ret.Add("ShrinkToFit", (this.ShrinkToFit ? "True" : "False"));
			ret.Add("AllowChangeAxesOrder", (this.AllowChangeAxesOrder ? "True" : "False"));
			ret.Add("ExportHeaderHeight", this.ExportHeaderSize);
			// The object is resolved only on this branch, so a null Object skips both the lookup
			// and the Object and ObjectName keys.
			if (this.Object != null)
			{
				var kbObject = this.Object.GetKBObject(webFormPart.Model);
				ret.Add("Object", this.Object.ToString());
				ret.Add("ObjectName", kbObject.Name);
			}
			// The abstract form stores a raw "&" prefix here, unlike the escaped &amp; in
			// GetUserControlProperties. Keep the two forms apart when editing.
			ret.Add("Axes", $"&{GetVariableNameFromId("Axes")}");
			ret.Add("AggregationChangedData", $"&{GetVariableNameFromId("AggregationChangedData")}");
			ret.Add("DragAndDropData", $"&{GetVariableNameFromId("DragAndDropData")}");
			ret.Add("FilterChangedData", $"&{GetVariableNameFromId("FilterChangedData")}");
			ret.Add("ItemClickData", $"&{GetVariableNameFromId("ItemClickData")}");
			ret.Add("ItemCollapseData", $"&{GetVariableNameFromId("ItemCollapseData")}");
			ret.Add("ItemDoubleClickData", $"&{GetVariableNameFromId("ItemDoubleClickData")}");
			ret.Add("ItemExpandData", $"&{GetVariableNameFromId("ItemExpandData")}");
			ret.Add("Parameters", $"&{GetVariableNameFromId("Parameters")}");
			ret.Add("PreferredRendererForQueryViewerCharts", GetValueForQueryRenderEnumAbstract(PreferredRendererForQueryViewerCharts));
			ret.Add("PreferredRendererForQueryViewerPivotsAndTables", GetValueForQueryRenderEnumAbstract(PreferredRendererForQueryViewerPivotsAndTables));
			ret.Add("XAxisLabels", this.XAxisLabels.ToString());
			
			// The abstract names are compact identifiers such as "StackedColumn3D", including the two
			// combined charts. Any unlisted value leaves the key out of the dictionary.
			switch (ChartType)
			{
				case ChartTypeEnum.Bar:
					ret.Add("ChartType", "Bar");
					break;
				case ChartTypeEnum.StackedBar:
					ret.Add("ChartType", "StackedBar");
					break;
				case ChartTypeEnum.Line:
					ret.Add("ChartType", "Line");
					break;
				case ChartTypeEnum.Pie:
					ret.Add("ChartType", "Pie");
					break;
				case ChartTypeEnum.Pie3D:
					ret.Add("ChartType", "Pie3D");
					break;
				case ChartTypeEnum.Funnel:
					ret.Add("ChartType", "Funnel");
					break;
				case ChartTypeEnum.Column3DLine:
					ret.Add("ChartType", "Column3DLine");
					break;
				case ChartTypeEnum.Area:
					ret.Add("ChartType", "Area");
					break;
				case ChartTypeEnum.ColumnLine:
					ret.Add("ChartType", "ColumnLine");
					break;
				case ChartTypeEnum.Timeline:
					ret.Add("ChartType", "Timeline");
					break;
				case ChartTypeEnum.StackedColumn3D:
					ret.Add("ChartType", "StackedColumn3D");
					break;
				case ChartTypeEnum.Column:
					ret.Add("ChartType", "Column");
					break;
				case ChartTypeEnum.StackedColumn:
					ret.Add("ChartType", "StackedColumn");
					break;
				case ChartTypeEnum.StackedArea:
					ret.Add("ChartType", "StackedArea");
					break;
				case ChartTypeEnum.Column3D:
					ret.Add("ChartType", "Column3D");
					break;
				case ChartTypeEnum.Doughnut:
					ret.Add("ChartType", "Doughnut");
					break;
			}
			// Here the dictionary stores the enum member names themselves: BothSelectors stays
			// "BothSelectors", while the tag output shows "All".
			switch (AxesSelectors)
			{
				case AxesSelectorsEnum.BothSelectors:
					ret.Add("ShowAxesSelectors", "BothSelectors");
					break;
				case AxesSelectorsEnum.OnlyValuesSelector:
					ret.Add("ShowAxesSelectors", "OnlyValuesSelector");
					break;
				case AxesSelectorsEnum.OnlyFunctionTypeSelector:
					ret.Add("ShowAxesSelectors", "OnlyFunctionTypeSelector");
					break;
				case AxesSelectorsEnum.NoneSelector:
					ret.Add("ShowAxesSelectors", "NoneSelector");
					break;
			}
			// Uses the same short words as the tag output, Columns or Rows. Any other value adds
			// no ShowDataLabelsIn key.
			switch (ShowDataLabels)
			{
				case ShowDataLabelsEnum.ColumnsArea:
					ret.Add("ShowDataLabelsIn", "Columns");
					break;
				case ShowDataLabelsEnum.RowsArea:
					ret.Add("ShowDataLabelsIn", "Rows");
					break;
			}
			// Added last and always present, as the enum member name.
			ret.Add("Type", this.Type.ToString());

			return ret;
		}
		
		// Maps a renderer choice to the abstract form's short code: AdobeFlashPlayer gives
		// "flash", and every other value gives "htmlandjs".
		private string GetValueForQueryRenderEnumAbstract(QueryRenderEnum render)
		{
			return render == QueryRenderEnum.AdobeFlashPlayer ? "flash" : "htmlandjs";
		}
		
		// Same split as the abstract mapping, but with the tag's spelling: AdobeFlashPlayer gives
		// "AdobeFlashPlayer", and every other value gives "JavaScript".
		private string GetValueForQueryRenderEnumHTML(QueryRenderEnum render)
		{
			return render == QueryRenderEnum.AdobeFlashPlayer ? "AdobeFlashPlayer" : "JavaScript";
		}
		/////////////////////////////////////////////////////////////////////////////
		///// IVariablesGenerator
		/////////////////////////////////////////////////////////////////////////////
		IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varParts)
		{
			// Uses an as-cast. The method reads the Variables and Model of the result, so it
			// expects the variables part to belong to a web panel.
			var kbObject = varParts.KBObject as Jalnora.Genexus.Common.Objects.WebPanel;

			// A new Variable is created before each yield and then assigned again, so each yielded
			// FormVariable has its own instance. Reusing one instance would make all eleven share
			// the last type parsed.
			Variable variable = new Jalnora.Genexus.Common.Variable(kbObject.Variables);
			DataType.ParseInto(kbObject.Model, "QueryViewerDragAndDropData", variable);
			yield return new FormVariable(variable, "DragAndDropData");
			
			variable = new Jalnora.Genexus.Common.Variable(kbObject.Variables);
			DataType.ParseInto(kbObject.Model, "QueryViewerItemExpandData", variable);
			yield return new FormVariable(variable, "ItemExpandData");
			
			variable = new Jalnora.Genexus.Common.Variable(kbObject.Variables);
			DataType.ParseInto(kbObject.Model, "QueryViewerItemCollapseData", variable);
			yield return new FormVariable(variable, "ItemCollapseData");
			
			variable = new Jalnora.Genexus.Common.Variable(kbObject.Variables);
			DataType.ParseInto(kbObject.Model, "QueryViewerFilterChangedData", variable);
			yield return new FormVariable(variable, "FilterChangedData");
			
			variable = new Jalnora.Genexus.Common.Variable(kbObject.Variables);
			DataType.ParseInto(kbObject.Model, "QueryViewerAggregationChangedData", variable);
			yield return new FormVariable(variable, "AggregationChangedData");
			
			variable = new Jalnora.Genexus.Common.Variable(kbObject.Variables);
			DataType.ParseInto(kbObject.Model, "QueryViewerItemClickData", variable);
			yield return new FormVariable(variable, "ItemClickData");
			
			variable = new Jalnora.Genexus.Common.Variable(kbObject.Variables);
			DataType.ParseInto(kbObject.Model, "QueryViewerItemDoubleClickData", variable);
			yield return new FormVariable(variable, "ItemDoubleClickData");
			
			variable = new Jalnora.Genexus.Common.Variable(kbObject.Variables);
			DataType.ParseInto(kbObject.Model, "QueryViewerAxes", variable);
			yield return new FormVariable(variable, "Axes");
			
			variable = new Jalnora.Genexus.Common.Variable(kbObject.Variables);
			// The dotted type name is parsed like the plain names. The result is yielded under the
			// id Axis, which the form builders never bind.
			DataType.ParseInto(kbObject.Model, "QueryViewerAxes.Axis", variable);
			yield return new FormVariable(variable, "Axis");

			variable = new Jalnora.Genexus.Common.Variable(kbObject.Variables);
			DataType.ParseInto(kbObject.Model, "QueryViewerParameters", variable);
			yield return new FormVariable(variable, "Parameters");
			
			variable = new Jalnora.Genexus.Common.Variable(kbObject.Variables);
			// Parameter follows the same dotted pattern under QueryViewerParameters. It is the
			// last variable yielded, and it too has no matching attribute in either form output.
			DataType.ParseInto(kbObject.Model, "QueryViewerParameters.Parameter", variable);
			yield return new FormVariable(variable, "Parameter");
		}

		// Returns false only when the property is ChartType and Type is PivotTable or Table. For
		// example, ChartType with Type Table gives false, ChartType with any other Type gives
		// true, and every other property name gives true without reading Type.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			return !(propertyName == "ChartType") || !(propertyBag.GetPropertyValue<TypeEnum>("Type") == TypeEnum.PivotTable
				|| propertyBag.GetPropertyValue<TypeEnum>("Type") == TypeEnum.Table);
		}
		
		///<Summary>
		///Returns the help page identifier.
		///</Summary>
		public override int GetHelpPageId()
		{
			// A constant: the help page id does not change with any of the node's properties.
			return 20183;
		}
	}
}
