/*
 * Turns a QueryViewer designer node into web panel output in two forms: page markup text for a
 * gxQueryViewer tag, and a property dictionary handed to WebLayoutHelper.UserControl for the
 * abstract layout. Both paths read the same node properties, which are stored in and fetched from
 * the node's property bag by name. Both also refer to the control and its companion variables by
 * the ids declared in the class attributes. The variables behind those ids come from GetVariables,
 * which creates one typed variable for each declared VariableDef, while IsVisibleProperty hides
 * the chart type setting for table-style outputs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Drawing;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Resolvers;
using Artech.Architecture.Common.Objects;
using Artech.GXplorer.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Utils;

using Artech.Udm.Framework;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each VariableDef declares an internal variable by id, with a name pattern built from the
	// node's InternalName, and the ControlDef does the same for the control. These id strings
	// ("Axes", "ItemClickData" and so on) are the ones later passed to GetVariableNameFromId,
	// GetControlNameFromId and FormVariable, so renaming an id means changing every one of those
	// places together. All eleven ids here are produced by GetVariables, but the markup binds only
	// nine of them; Axis and Parameter are not bound.
	[VariableDef("ItemClickData", VariableVisibilityType_Enum.Internal, "{InternalName}_ItemClickData", false)]
	[VariableDef("FilterChangedData", VariableVisibilityType_Enum.Internal, "{InternalName}_FilterChangedData", false)]
	[VariableDef("AggregationChangedData", VariableVisibilityType_Enum.Internal, "{InternalName}_AggregationChangedData", false)]
	[VariableDef("DragAndDropData", VariableVisibilityType_Enum.Internal, "{InternalName}_DragAndDropData", false)]
	[NodeDefinition("QueryViewer", false, "LanviRa.Resources.Icons, QueryViewer", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	[VariableDef("ItemCollapseData", VariableVisibilityType_Enum.Internal, "{InternalName}_ItemCollapseData", false)]
	[VariableDef("ItemExpandData", VariableVisibilityType_Enum.Internal, "{InternalName}_ItemExpandData", false)]
	[VariableDef("Axis", VariableVisibilityType_Enum.Internal, "{InternalName}_Axis", false)]
	[VariableDef("Parameter", VariableVisibilityType_Enum.Internal, "{InternalName}_Parameter", false)]
	[ControlDef("QueryViewer", ControlType_Enum.QueryViewer, ControlVisibilityType_Enum.Control, "QueryViewer_{InternalName}", false)]
	[VariableDef("ItemDoubleClickData", VariableVisibilityType_Enum.Internal, "{InternalName}_ItemDoubleClickData", false)]
	[VariableDef("Axes", VariableVisibilityType_Enum.Internal, "{InternalName}_Axes", false)]
	[VariableDef("Parameters", VariableVisibilityType_Enum.Internal, "{InternalName}_Parameters", false)]
	public partial class QueryViewerNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, INodeIsVisibleProperty
	{
		#region InternalCaption
		// Shows the InternalName as the caption once one is set; a null or empty name falls back
		// to the base caption, so a new node still has a readable label.
		public override string InternalCaption
		{
			get 
			{
				if (string.IsNullOrEmpty(InternalName))
				{
					return base.InternalCaption;
				}
				return InternalName;
			}
		}
		#endregion
		
		#region Properties
		
		#region AutoRefreshGroup
		/// <summary>
		/// QueryViewerNode AutoRefreshGroup default value: ""
		/// Defines valid values to trigger the QueryViewer automatic refresh. This refresh is triggered by any Web component in the Work Panel that has the same AutoRefreshGroup value. .
		/// </summary>	
		[NodePropertyDefinition]
		[DefaultValue("")]
		[Category("General")]
		public string AutoRefreshGroup
		{
			// Every property in this region stores its value in the node's property bag under a
			// key string equal to the property name, and the getter and setter must use the same
			// key. The two output builders read values only through these getters. An empty group
			// is still written to the markup, but it is left out of the abstract dictionary.
			get { return GetPropertyValue<string>("AutoRefreshGroup"); }
			set { SetPropertyValue("AutoRefreshGroup", value); }
		}
		
		#endregion
		
		#region Object
		/// <summary>
		/// QueryViewerNode Object default value: ""
		/// Select the query that the QueryViewer will display.
		/// </summary>	
		[NodePropertyDefinition]
		[DefaultValue("")]
		[Category("Data Bindings")]
		[KBObjectReferenceSettingsAttribute(typeof(QueryObject))]
		public KBObjectReference Object
		{
			// The settings attribute limits the reference to query objects. Both builders emit it
			// only when it is non-null, and then they write both the reference's own text and the
			// name of the object it resolves to in the model.
			get { return GetPropertyValue<KBObjectReference>("Object"); }
			set { SetPropertyValue("Object", value); }
		}
		
		#endregion
		
		#region UseCache
		/// <summary>
		/// QueryViewerNode UseCache default value: false
		/// UseCache.
		/// </summary>	
		[NodePropertyDefinition]
		[DefaultValue("false")]
		[Category("Data Bindings")]
		public bool UseCache
		{
			get { return GetPropertyValue<bool>("UseCache"); }
			set { SetPropertyValue("UseCache", value); }
		}
		
		#endregion
		
		#region ShrinkToFit
		/// <summary>
		/// QueryViewerNode ShrinkToFit default value: false
		/// Defines if the QueryViewer will be resized to fit the content.
		/// </summary>	
		[NodePropertyDefinition]
		[DefaultValue("false")]
		[Category("Appearance")]
		public bool ShrinkToFit
		{
			get { return GetPropertyValue<bool>("ShrinkToFit"); }
			set { SetPropertyValue("ShrinkToFit", value); }
		}
		
		#endregion
		
		#region AutoResize
		/// <summary>
		/// QueryViewerNode AutoResize default value: false
		/// AutoResize.
		/// </summary>	
		[NodePropertyDefinition]
		[DefaultValue("false")]
		[Category("Appearance")]
		public bool AutoResize
		{
			get { return GetPropertyValue<bool>("AutoResize"); }
			set { SetPropertyValue("AutoResize", value); }
		}
		
		#endregion
		
		#region Width
		/// <summary>
		/// QueryViewerNode Width default value: 580
		/// Width.
		/// </summary>	
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[DefaultValue("580")]
		[Category("Appearance")]
		public string Width
		{
			// Kept as a string and checked by MeasureValidResolver, then copied unchanged into
			// both outputs; with the default, the markup gets Width="580".
			get { return GetPropertyValue<string>("Width"); }
			set { SetPropertyValue("Width", value); }
		}
		
		#endregion
		
		#region Height
		/// <summary>
		/// QueryViewerNode Height default value: 470
		/// Height.
		/// </summary>	
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[DefaultValue("470")]
		[Category("Appearance")]
		public string Height
		{
			get { return GetPropertyValue<string>("Height"); }
			set { SetPropertyValue("Height", value); }
		}
		
		#endregion
		
		#region HideMeasuresPropertiesBox
		/// <summary>
		/// QueryViewerNode HideMeasuresPropertiesBox default value: false
		/// Hide measures properties box.
		/// </summary>	
		[NodePropertyDefinition]
		[DefaultValue("false")]
		[Category("Appearance")]
		public bool HideMeasuresPropertiesBox
		{
			get { return GetPropertyValue<bool>("HideMeasuresPropertiesBox"); }
			set { SetPropertyValue("HideMeasuresPropertiesBox", value); }
		}
		
		#endregion
		
		#region AxesSelectors
		/// <summary>
		/// QueryViewerNode AxesSelectors
		/// Axes selectors.
		/// </summary>	
		[NodePropertyDefinition]
		[Category("Appearance")]
		public AxesSelectorsEnum AxesSelectors
		{
			// Has no DefaultValue attribute. Each of its four members maps to a display text in
			// the markup ("All", "Values only", "Indicators only", "None") but to the member's own
			// name in the abstract dictionary.
			get { return GetPropertyValue<AxesSelectorsEnum>("AxesSelectors"); }
			set { SetPropertyValue("AxesSelectors", value); }
		}
		
		#endregion
		
		#region DisableExpandCollapse
		/// <summary>
		/// QueryViewerNode DisableExpandCollapse default value: false
		/// Disable expand and collapse .
		/// </summary>	
		[NodePropertyDefinition]
		[DefaultValue("false")]
		[Category("Appearance")]
		public bool DisableExpandCollapse
		{
			get { return GetPropertyValue<bool>("DisableExpandCollapse"); }
			set { SetPropertyValue("DisableExpandCollapse", value); }
		}
		
		#endregion
		
		#region AllowChangeAxesOrder
		/// <summary>
		/// QueryViewerNode AllowChangeAxesOrder default value: false
		/// Allow drag and drop axes .
		/// </summary>	
		[NodePropertyDefinition]
		[DefaultValue("false")]
		[Category("Appearance")]
		public bool AllowChangeAxesOrder
		{
			get { return GetPropertyValue<bool>("AllowChangeAxesOrder"); }
			set { SetPropertyValue("AllowChangeAxesOrder", value); }
		}
		
		#endregion
		
		#region DisableColumnSort
		/// <summary>
		/// QueryViewerNode DisableColumnSort default value: false
		/// DisableColumnSort.
		/// </summary>	
		[NodePropertyDefinition]
		[DefaultValue("false")]
		[Category("Appearance")]
		public bool DisableColumnSort
		{
			get { return GetPropertyValue<bool>("DisableColumnSort"); }
			set { SetPropertyValue("DisableColumnSort", value); }
		}
		
		#endregion
		
		#region FontFamily
		/// <summary>
		/// QueryViewerNode FontFamily default value: Verdana
		/// Font family.
		/// </summary>	
		[NodePropertyDefinition]
		[DefaultValue("Verdana")]
		[Category("Appearance/Font")]
		public string FontFamily
		{
			get { return GetPropertyValue<string>("FontFamily"); }
			set { SetPropertyValue("FontFamily", value); }
		}
		
		#endregion
		
		#region FontSize
		/// <summary>
		/// QueryViewerNode FontSize default value: 11
		/// Font size.
		/// </summary>	
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[DefaultValue("11")]
		[Category("Appearance/Font")]
		public string FontSize
		{
			// A string like the other size fields, so whatever measure the resolver accepts is
			// passed through as typed, for example "11".
			get { return GetPropertyValue<string>("FontSize"); }
			set { SetPropertyValue("FontSize", value); }
		}
		
		#endregion
		
		#region FontColor
		/// <summary>
		/// QueryViewerNode FontColor default value: Black
		/// Font color.
		/// </summary>	
		[NodePropertyDefinition]
		[DefaultValue("Black")]
		[Category("Appearance/Font")]
		public Color FontColor
		{
			// Written through Color.Name: a named color such as the default Black becomes "Black",
			// while a color with no known name yields its ARGB value as hex digits.
			get { return GetPropertyValue<Color>("FontColor"); }
			set { SetPropertyValue("FontColor", value); }
		}
		
		#endregion
		
		#region ExportHeader
		/// <summary>
		/// QueryViewerNode ExportHeader default value: ""
		/// Export header.
		/// </summary>	
		[NodePropertyDefinition]
		[DefaultValue("")]
		[Category("Export")]
		public string ExportHeader
		{
			get { return GetPropertyValue<string>("ExportHeader"); }
			set { SetPropertyValue("ExportHeader", value); }
		}
		
		#endregion
		
		#region ExportHeaderSize
		/// <summary>
		/// QueryViewerNode ExportHeaderSize default value: 0
		/// Export header size.
		/// </summary>	
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[DefaultValue("0")]
		[Category("Export")]
		public string ExportHeaderSize
		{
			// Emitted under the name ExportHeaderHeight in both outputs, not under its own
			// property name, so a search for ExportHeaderSize in the generated output finds
			// nothing.
			get { return GetPropertyValue<string>("ExportHeaderSize"); }
			set { SetPropertyValue("ExportHeaderSize", value); }
		}
		
		#endregion
		
		#region ExportToXML
		/// <summary>
		/// QueryViewerNode ExportToXML default value: true
		/// Export as Xml.
		/// </summary>	
		[NodePropertyDefinition]
		[DefaultValue(true)]
		[Category("Export")]
		public bool ExportToXML
		{
			get { return GetPropertyValue<bool>("ExportToXML"); }
			set { SetPropertyValue("ExportToXML", value); }
		}
		
		#endregion
		
		#region ExportToHTML
		/// <summary>
		/// QueryViewerNode ExportToHTML default value: true
		/// Export as HTML.
		/// </summary>	
		[NodePropertyDefinition]
		[DefaultValue(true)]
		[Category("Export")]
		public bool ExportToHTML
		{
			get { return GetPropertyValue<bool>("ExportToHTML"); }
			set { SetPropertyValue("ExportToHTML", value); }
		}
		
		#endregion
		
		#region ExportToXLS
		/// <summary>
		/// QueryViewerNode ExportToXLS default value: true
		/// Export as XLS.
		/// </summary>	
		[NodePropertyDefinition]
		[DefaultValue(true)]
		[Category("Export")]
		public bool ExportToXLS
		{
			get { return GetPropertyValue<bool>("ExportToXLS"); }
			set { SetPropertyValue("ExportToXLS", value); }
		}
		
		#endregion
		
		#region ExportToXLSX
		/// <summary>
		/// QueryViewerNode ExportToXLSX default value: true
		/// Export as XLSX.
		/// </summary>	
		[NodePropertyDefinition]
		[DefaultValue(true)]
		[Category("Export")]
		public bool ExportToXLSX
		{
			get { return GetPropertyValue<bool>("ExportToXLSX"); }
			set { SetPropertyValue("ExportToXLSX", value); }
		}
		
		#endregion
		
		#region ExportToPDF
		/// <summary>
		/// QueryViewerNode ExportToPDF default value: true
		/// Export as PDF.
		/// </summary>	
		[NodePropertyDefinition]
		[DefaultValue(true)]
		[Category("Export")]
		public bool ExportToPDF
		{
			get { return GetPropertyValue<bool>("ExportToPDF"); }
			set { SetPropertyValue("ExportToPDF", value); }
		}
		
		#endregion
		
		#region Type
		/// <summary>
		/// QueryViewerNode Type
		/// Type.
		/// </summary>	
		[NodePropertyDefinition]
		[Category("Output")]
		public TypeEnum Type
		{
			// Written with ToString in both outputs. It also decides, through IsVisibleProperty,
			// whether ChartType is shown in the property grid.
			get { return GetPropertyValue<TypeEnum>("Type"); }
			set { SetPropertyValue("Type", value); }
		}
		
		#endregion
		
		#region ChartType
		/// <summary>
		/// QueryViewerNode ChartType
		/// Chart type.
		/// </summary>	
		[NodePropertyDefinition]
		[Category("Output")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Type")]
		public ChartTypeEnum ChartType
		{
			// The resolver attribute names Type as the property this one depends on, and
			// IsVisibleProperty hides it for PivotTable and Table. Its value is still written when
			// hidden, because both builders switch on it without looking at Type.
			get { return GetPropertyValue<ChartTypeEnum>("ChartType"); }
			set { SetPropertyValue("ChartType", value); }
		}
		
		#endregion
		
		#region xAxisTitle
		/// <summary>
		/// QueryViewerNode xAxisTitle
		/// X axis title.
		/// </summary>	
		[NodePropertyDefinition]
		[Category("Output")]
		public string xAxisTitle
		{
			// Written as XAxisTitle. The markup writes it even when empty, while the abstract
			// dictionary adds it only when it is non-empty.
			get { return GetPropertyValue<string>("xAxisTitle"); }
			set { SetPropertyValue("xAxisTitle", value); }
		}
		
		#endregion
		
		#region YAxisTitle
		/// <summary>
		/// QueryViewerNode YAxisTitle
		/// Y axis title.
		/// </summary>	
		[NodePropertyDefinition]
		[Category("Output")]
		public string yAxisTitle
		{
			// Written as YAxisTitle, with the same empty-value handling as xAxisTitle.
			get { return GetPropertyValue<string>("yAxisTitle"); }
			set { SetPropertyValue("yAxisTitle", value); }
		}
		
		#endregion
		
		#region PreferredRendererForQueryViewerCharts
		/// <summary>
		/// QueryViewerNode PreferredRendererForQueryViewerCharts
		/// Preferred Renderer For QueryViewerCharts.
		/// </summary>	
		[NodePropertyDefinition]
		[Category("Output")]
		public QueryRenderEnum PreferredRendererForQueryViewerCharts
		{
			// The renderer converters at the end of the class single out one member. Every other
			// member of QueryRenderEnum falls into the second output value, so adding members here
			// changes nothing in the output unless the converters change.
			get { return GetPropertyValue<QueryRenderEnum>("PreferredRendererForQueryViewerCharts"); }
			set { SetPropertyValue("PreferredRendererForQueryViewerCharts", value); }
		}
		
		#endregion
		
		#region PreferredRendererForQueryViewerPivotsAndTables
		/// <summary>
		/// QueryViewerNode PreferredRendererForQueryViewerPivotsAndTables
		/// Preferred Renderer For QueryViewer Pivots And Tables.
		/// </summary>	
		[NodePropertyDefinition]
		[Category("Output")]
		public QueryRenderEnum PreferredRendererForQueryViewerPivotsAndTables
		{
			get { return GetPropertyValue<QueryRenderEnum>("PreferredRendererForQueryViewerPivotsAndTables"); }
			set { SetPropertyValue("PreferredRendererForQueryViewerPivotsAndTables", value); }
		}
		
		#endregion
		
		#region Paging
		/// <summary>
		/// QueryViewerNode Paging default value: true
		/// Paging.
		/// </summary>	
		[NodePropertyDefinition]
		[DefaultValue(true)]
		[Category("Output")]
		public bool Paging
		{
			get { return GetPropertyValue<bool>("Paging"); }
			set { SetPropertyValue("Paging", value); }
		}
		
		#endregion
		
		#region PageSize
		/// <summary>
		/// QueryViewerNode PageSize default value: 10
		/// Page size.
		/// </summary>	
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[DefaultValue("10")]
		[Category("Output")]
		public string PageSize
		{
			// Validated by MeasureValidResolver like the size fields even though it counts rows;
			// the default "10" is copied as text into both outputs.
			get { return GetPropertyValue<string>("PageSize"); }
			set { SetPropertyValue("PageSize", value); }
		}
		
		#endregion
		
		#region XAxisLabels
		/// <summary>
		/// QueryViewerNode XAxisLabels
		/// X axis labels.
		/// </summary>	
		[NodePropertyDefinition]
		[Category("Output")]
		public XAxisLabelsEnum XAxisLabels
		{
			get { return GetPropertyValue<XAxisLabelsEnum>("XAxisLabels"); }
			set { SetPropertyValue("XAxisLabels", value); }
		}
		
		#endregion
		
		#region ShowValues
		/// <summary>
		/// QueryViewerNode ShowValues default value: true
		/// Show values.
		/// </summary>	
		[NodePropertyDefinition]
		[DefaultValue(true)]
		[Category("Output")]
		public bool ShowValues
		{
			get { return GetPropertyValue<bool>("ShowValues"); }
			set { SetPropertyValue("ShowValues", value); }
		}
		
		#endregion
		
		#region ShowDataLabels
		/// <summary>
		/// QueryViewerNode ShowDataLabels
		/// Show data labels.
		/// </summary>	
		[NodePropertyDefinition]
		[Category("Output")]
		public ShowDataLabelsEnum ShowDataLabels
		{
			get { return GetPropertyValue<ShowDataLabelsEnum>("ShowDataLabels"); }
			set { SetPropertyValue("ShowDataLabels", value); }
		}
		
		#endregion
		
		#region RememberLayout
		/// <summary>
		/// QueryViewerNode RememberLayout default value: true
		/// Remember layout.
		/// </summary>	
		[NodePropertyDefinition]
		[DefaultValue(true)]
		[Category("State management")]
		public bool RememberLayout
		{
			get { return GetPropertyValue<bool>("RememberLayout"); }
			set { SetPropertyValue("RememberLayout", value); }
		}
		
		#endregion
		
		#endregion
		
		public string GetWebForm(WebFormPart webFormPart)
		{
			// Wraps the attribute list in a self-closing tag. Every attribute ends with a space,
			// so the result reads like <gxQueryViewer ControlName="..." Height="470" ... />, with
			// one extra space before the closing slash.
			return String.Format("<gxQueryViewer {0} />", GetUserControlProperties(webFormPart));
		}
		// Builds the markup attributes in a fixed order, one AppendFormat per property. Values are
		// inserted as they are, so the text of each string property ends up directly inside double
		// quotes.
		private string GetUserControlProperties(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			#region ControlName
			// The control name comes from the "QueryViewer" id declared in the ControlDef
			// attribute; the abstract form passes the same name as a separate argument instead.
			sb.AppendFormat("ControlName=\"{0}\" ", GetControlNameFromId("QueryViewer"));
			#endregion
			#region Height
			sb.AppendFormat("Height=\"{0}\" ", Height);
			#endregion
			#region Width
			sb.AppendFormat("Width=\"{0}\" ", Width);
			#endregion
			#region FontFamily
			sb.AppendFormat("FontFamily=\"{0}\" ", FontFamily);
			#endregion
			#region FontSize
			sb.AppendFormat("FontSize=\"{0}\" ", FontSize);
			#endregion
			#region FontColor
			sb.AppendFormat("FontColor=\"{0}\" ", FontColor.Name);
			#endregion
			#region XAxisTitle
			sb.AppendFormat("XAxisTitle=\"{0}\" ", xAxisTitle);
			#endregion
			#region YAxisTitle
			sb.AppendFormat("YAxisTitle=\"{0}\" ", yAxisTitle);
			#endregion
			#region AutoRefreshGroup
			sb.AppendFormat("AutoRefreshGroup=\"{0}\" ", AutoRefreshGroup);
			#endregion
			#region PageSize
			sb.AppendFormat("PageSize=\"{0}\" ", PageSize);
			#endregion
			#region ExportHeader
			sb.AppendFormat("ExportHeader=\"{0}\" ", ExportHeader);
			#endregion
			#region HideMeasuresPropertiesBox
			// Booleans are written as the fixed words "True" and "False" in both outputs, so the
			// markup and the dictionary always agree on spelling.
			sb.AppendFormat("HideMeasuresPropertiesBox=\"{0}\" ", HideMeasuresPropertiesBox ? "True" : "False");
			#endregion
			#region ExportToPDF
			sb.AppendFormat("ExportToPDF=\"{0}\" ", ExportToPDF ? "True" : "False");
			#endregion
			#region UseCache
			sb.AppendFormat("UseCache=\"{0}\" ", UseCache ? "True" : "False");
			#endregion
			#region RememberLayout
			sb.AppendFormat("RememberLayout=\"{0}\" ", RememberLayout ? "True" : "False");
			#endregion
			#region DisableExpandCollapse
			sb.AppendFormat("DisableExpandCollapse=\"{0}\" ", DisableExpandCollapse ? "True" : "False");
			#endregion
			#region DisableColumnSort
			sb.AppendFormat("DisableColumnSort=\"{0}\" ", DisableColumnSort ? "True" : "False");
			#endregion
			#region ShowValues
			sb.AppendFormat("ShowValues=\"{0}\" ", ShowValues ? "True" : "False");
			#endregion
			#region AutoResize
			sb.AppendFormat("AutoResize=\"{0}\" ", AutoResize ? "True" : "False");
			#endregion
			#region Paging
			sb.AppendFormat("Paging=\"{0}\" ", Paging ? "True" : "False");
			#endregion
			#region ExportToXML
			sb.AppendFormat("ExportToXML=\"{0}\" ", ExportToXML ? "True" : "False");
			#endregion
			#region ExportToHTML
			sb.AppendFormat("ExportToHTML=\"{0}\" ", ExportToHTML ? "True" : "False");
			#endregion
			#region ExportToXLS
			sb.AppendFormat("ExportToXLS=\"{0}\" ", ExportToXLS ? "True" : "False");
			#endregion
			#region ExportToXLSX
			sb.AppendFormat("ExportToXLSX=\"{0}\" ", ExportToXLSX ? "True" : "False");
			#endregion
			#region ShrinkToFit
			sb.AppendFormat("ShrinkToFit=\"{0}\" ", ShrinkToFit ? "True" : "False");
			#endregion
			#region Object
			// With no query selected, both Object and ObjectName are left out of the tag entirely,
			// rather than written as empty attributes.
			if (Object != null)
			{
				// Resolves the reference against the web form's model to get the object's name;
				// the reference's own ToString supplies the Object value.
				KBObject obj = Object.GetKBObject(webFormPart.Model);
				sb.AppendFormat("Object=\"{0}\" ", Object.ToString());
				sb.AppendFormat("ObjectName=\"{0}\" ", obj.Name);
			}
			#endregion
			#region Axes
			// The ampersand that marks a variable reference is written as "&amp;" because this
			// text is page markup. The abstract layout below stores a plain "&" instead.
			sb.AppendFormat("Axes=\"&amp;{0}\" ", GetVariableNameFromId("Axes"));
			#endregion
			#region AggregationChangedData
			sb.AppendFormat("AggregationChangedData=\"&amp;{0}\" ", GetVariableNameFromId("AggregationChangedData"));
			#endregion
			#region DragAndDropData
			sb.AppendFormat("DragAndDropData=\"&amp;{0}\" ", GetVariableNameFromId("DragAndDropData"));
			#endregion
			#region FilterChangedData
			sb.AppendFormat("FilterChangedData=\"&amp;{0}\" ", GetVariableNameFromId("FilterChangedData"));
			#endregion
			#region ItemClickData
			sb.AppendFormat("ItemClickData=\"&amp;{0}\" ", GetVariableNameFromId("ItemClickData"));
			#endregion
			#region ItemCollapseData
			sb.AppendFormat("ItemCollapseData=\"&amp;{0}\" ", GetVariableNameFromId("ItemCollapseData"));
			#endregion
			#region ItemDoubleClickData
			sb.AppendFormat("ItemDoubleClickData=\"&amp;{0}\" ", GetVariableNameFromId("ItemDoubleClickData"));
			#endregion
			#region ItemExpandData
			sb.AppendFormat("ItemExpandData=\"&amp;{0}\" ", GetVariableNameFromId("ItemExpandData"));
			#endregion
			#region Parameters
			sb.AppendFormat("Parameters=\"&amp;{0}\" ", GetVariableNameFromId("Parameters"));
			#endregion
			#region AllowChangeAxesOrder
			sb.AppendFormat("AllowChangeAxesOrder=\"{0}\" ", AllowChangeAxesOrder ? "True" : "False");
			#endregion
			#region ExportHeaderHeight
			// The attribute is named ExportHeaderHeight but carries the ExportHeaderSize property.
			sb.AppendFormat("ExportHeaderHeight=\"{0}\" ", ExportHeaderSize);
			#endregion
			#region XAxisLabels
			// Uses the enum member name as it is, unlike ChartType and AxesSelectors, which get
			// mapped texts.
			sb.AppendFormat("XAxisLabels=\"{0}\" ", XAxisLabels.ToString());
			#endregion
			#region ChartType
			// The markup uses display texts with spaces, for example StackedColumn3D becomes
			// "Stacked column 3D". A value not listed here adds no ChartType attribute at all.
			switch (ChartType)
			{
				case ChartTypeEnum.Column:
					sb.Append("ChartType=\"Column\" ");
					break;
				case ChartTypeEnum.Column3D:
					sb.Append("ChartType=\"Column 3D\" ");
					break;
				case ChartTypeEnum.StackedColumn:
					sb.Append("ChartType=\"Stacked column\" ");
					break;
				case ChartTypeEnum.StackedColumn3D:
					sb.Append("ChartType=\"Stacked column 3D\" ");
					break;
				case ChartTypeEnum.Bar:
					sb.Append("ChartType=\"Bar\" ");
					break;
				case ChartTypeEnum.StackedBar:
					sb.Append("ChartType=\"Stacked bar\" ");
					break;
				case ChartTypeEnum.Area:
					sb.Append("ChartType=\"Area\" ");
					break;
				case ChartTypeEnum.StackedArea:
					sb.Append("ChartType=\"Stacked area\" ");
					break;
				case ChartTypeEnum.Line:
					sb.Append("ChartType=\"Line\" ");
					break;
				case ChartTypeEnum.Timeline:
					sb.Append("ChartType=\"Timeline\" ");
					break;
				case ChartTypeEnum.Pie:
					sb.Append("ChartType=\"Pie\" ");
					break;
				case ChartTypeEnum.Pie3D:
					sb.Append("ChartType=\"Pie3D\" ");
					break;
				case ChartTypeEnum.Doughnut:
					sb.Append("ChartType=\"Doughnut\" ");
					break;
				case ChartTypeEnum.Funnel:
					sb.Append("ChartType=\"Funnel\" ");
					break;
				case ChartTypeEnum.ColumnLine:
					// The ampersand is written as an entity because it sits inside markup, so
					// after parsing the value reads "Column & Line".
					sb.Append("ChartType=\"Column &amp; Line\" ");
					break;
				case ChartTypeEnum.Column3DLine:
					sb.Append("ChartType=\"Column 3D &amp; Line\" ");
					break;
			}
			#endregion
			#region AxesSelectors
			// Maps each member to the display text the control expects; the abstract dictionary
			// uses the member names instead.
			switch (AxesSelectors)
			{
				case AxesSelectorsEnum.BothSelectors:
					sb.Append("ShowAxesSelectors=\"All\" ");
					break;
				case AxesSelectorsEnum.OnlyValuesSelector:
					sb.Append("ShowAxesSelectors=\"Values only\" ");
					break;
				case AxesSelectorsEnum.OnlyFunctionTypeSelector:
					sb.Append("ShowAxesSelectors=\"Indicators only\" ");
					break;
				case AxesSelectorsEnum.NoneSelector:
					sb.Append("ShowAxesSelectors=\"None\" ");
					break;
			}
			#endregion
			#region ShowDataLabels
			// Only ColumnsArea and RowsArea produce a ShowDataLabelsIn attribute; any other member
			// writes nothing, so the control keeps its own default.
			switch (ShowDataLabels)
			{
				case ShowDataLabelsEnum.ColumnsArea:
					sb.Append("ShowDataLabelsIn=\"Columns\" ");
					break;
				case ShowDataLabelsEnum.RowsArea:
					sb.Append("ShowDataLabelsIn=\"Rows\" ");
					break;
			}
			#endregion
			#region Type
			sb.AppendFormat("Type=\"{0}\" ", Type.ToString());
			#endregion
			#region PreferredRendererForQueryViewerCharts
			// Goes through the markup converter, which gives "AdobeFlashPlayer" or "JavaScript",
			// unlike the abstract form's "flash" or "htmlandjs".
			sb.AppendFormat("PreferredRendererForQueryViewerCharts=\"{0}\" ", GetValueForQueryRenderEnumHTML(PreferredRendererForQueryViewerCharts));
			#endregion
			#region PreferredRendererForQueryViewerPivotsAndTables
			sb.AppendFormat("PreferredRendererForQueryViewerPivotsAndTables=\"{0}\" ", GetValueForQueryRenderEnumHTML(PreferredRendererForQueryViewerPivotsAndTables));
			#endregion
			// The string keeps a trailing space from the last attribute; GetWebForm adds the tag
			// around it.
			return sb.ToString();
		}
		
		#region IAbstractWebForm members
		// Produces the abstract layout entry. The control name is passed as its own argument, so
		// the dictionary carries no ControlName key. The model comes from FormDesignerPart, while
		// the query object is still resolved against webFormPart.Model inside the dictionary
		// builder.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			Dictionary<string, object> queryProperties = GetQueryPropertiesAbstract(webFormPart);
			return WebLayoutHelper.UserControl(FormDesignerPart.Model, GetControlNameFromId("QueryViewer"), "QueryViewer", queryProperties);
		}
		private Dictionary<string, object> GetQueryPropertiesAbstract(WebFormPart webFormPart)
		{
			// Dictionary.Add throws on a duplicate key, so each key must be added only once. Each
			// switch below adds its key in at most one case, which keeps this true.
			Dictionary<string, object> queryProperties = new Dictionary<string, object>();
			queryProperties.Add("Height", Height);
			queryProperties.Add("Width", Width);
			queryProperties.Add("FontFamily", FontFamily);
			queryProperties.Add("FontSize", FontSize);
			queryProperties.Add("FontColor", FontColor.Name);
			// Empty axis titles and an empty refresh group are left out here, while the markup
			// writes them as empty attributes.
			if(!string.IsNullOrEmpty(xAxisTitle))
			{
				queryProperties.Add("XAxisTitle", xAxisTitle);
			}
			if(!string.IsNullOrEmpty(yAxisTitle))
			{
				queryProperties.Add("YAxisTitle", yAxisTitle);
			}
			if (!string.IsNullOrEmpty(AutoRefreshGroup))
			{
				queryProperties.Add("AutoRefreshGroup", AutoRefreshGroup);
			}
			queryProperties.Add("PageSize", PageSize);
			// ExportHeader is added even when empty, unlike the titles above.
			queryProperties.Add("ExportHeader", ExportHeader);
			queryProperties.Add("HideMeasuresPropertiesBox", HideMeasuresPropertiesBox ? "True" : "False");
			queryProperties.Add("ExportToPDF", ExportToPDF ? "True" : "False");
			queryProperties.Add("UseCache", UseCache ? "True" : "False");
			queryProperties.Add("RememberLayout", RememberLayout ? "True" : "False");
			queryProperties.Add("DisableExpandCollapse", DisableExpandCollapse ? "True" : "False");
			queryProperties.Add("DisableColumnSort", DisableColumnSort ? "True" : "False");
			queryProperties.Add("ShowValues", ShowValues ? "True" : "False");
			queryProperties.Add("AutoResize", AutoResize ? "True" : "False");
			queryProperties.Add("Paging", Paging ? "True" : "False");
			queryProperties.Add("ExportToXML", ExportToXML ? "True" : "False");
			queryProperties.Add("ExportToHTML", ExportToHTML ? "True" : "False");
			queryProperties.Add("ExportToXLS", ExportToXLS ? "True" : "False");
			queryProperties.Add("ExportToXLSX", ExportToXLSX ? "True" : "False");
			queryProperties.Add("ShrinkToFit", ShrinkToFit ? "True" : "False");
			queryProperties.Add("AllowChangeAxesOrder", AllowChangeAxesOrder ? "True" : "False");
			queryProperties.Add("ExportHeaderHeight", ExportHeaderSize);
			// As in the markup, both Object and ObjectName are added only when a query is
			// selected; the name comes from the object resolved in the web form's model.
			if (Object != null)
			{
				KBObject obj = Object.GetKBObject(webFormPart.Model);
				queryProperties.Add("Object", Object.ToString());
				queryProperties.Add("ObjectName", obj.Name);
			}
			// Variable references use a plain "&" here because the dictionary is not page markup.
			// Axis and Parameter are not bound, just as in the tag.
			queryProperties.Add("Axes", string.Format("&{0}", GetVariableNameFromId("Axes")));
			queryProperties.Add("AggregationChangedData", string.Format("&{0}", GetVariableNameFromId("AggregationChangedData")));
			queryProperties.Add("DragAndDropData", string.Format("&{0}", GetVariableNameFromId("DragAndDropData")));
			queryProperties.Add("FilterChangedData", string.Format("&{0}", GetVariableNameFromId("FilterChangedData")));
			queryProperties.Add("ItemClickData", string.Format("&{0}", GetVariableNameFromId("ItemClickData")));
			queryProperties.Add("ItemCollapseData", string.Format("&{0}", GetVariableNameFromId("ItemCollapseData")));
			queryProperties.Add("ItemDoubleClickData", string.Format("&{0}", GetVariableNameFromId("ItemDoubleClickData")));
			queryProperties.Add("ItemExpandData", string.Format("&{0}", GetVariableNameFromId("ItemExpandData")));
			queryProperties.Add("Parameters", string.Format("&{0}", GetVariableNameFromId("Parameters")));
			// Renderer values use the abstract tokens "flash" or "htmlandjs", not the markup
			// words.
			queryProperties.Add("PreferredRendererForQueryViewerCharts", GetValueForQueryRenderEnumAbstract(PreferredRendererForQueryViewerCharts));
			queryProperties.Add("PreferredRendererForQueryViewerPivotsAndTables", GetValueForQueryRenderEnumAbstract(PreferredRendererForQueryViewerPivotsAndTables));
			queryProperties.Add("XAxisLabels", XAxisLabels.ToString());
			// Stores the enum-style names without spaces, for example StackedColumn3D stays
			// "StackedColumn3D". A value not listed leaves the ChartType key absent.
			switch (ChartType)
			{
				case ChartTypeEnum.Column:
					queryProperties.Add("ChartType", "Column");
					break;
				case ChartTypeEnum.Column3D:
					queryProperties.Add("ChartType", "Column3D");
					break;
				case ChartTypeEnum.StackedColumn:
					queryProperties.Add("ChartType", "StackedColumn");
					break;
				case ChartTypeEnum.StackedColumn3D:
					queryProperties.Add("ChartType", "StackedColumn3D");
					break;
				case ChartTypeEnum.Bar:
					queryProperties.Add("ChartType", "Bar");
					break;
				case ChartTypeEnum.StackedBar:
					queryProperties.Add("ChartType", "StackedBar");
					break;
				case ChartTypeEnum.Area:
					queryProperties.Add("ChartType", "Area");
					break;
				case ChartTypeEnum.StackedArea:
					queryProperties.Add("ChartType", "StackedArea");
					break;
				case ChartTypeEnum.Line:
					queryProperties.Add("ChartType", "Line");
					break;
				case ChartTypeEnum.Timeline:
					queryProperties.Add("ChartType", "Timeline");
					break;
				case ChartTypeEnum.Pie:
					queryProperties.Add("ChartType", "Pie");
					break;
				case ChartTypeEnum.Pie3D:
					queryProperties.Add("ChartType", "Pie3D");
					break;
				case ChartTypeEnum.Doughnut:
					queryProperties.Add("ChartType", "Doughnut");
					break;
				case ChartTypeEnum.Funnel:
					queryProperties.Add("ChartType", "Funnel");
					break;
				case ChartTypeEnum.ColumnLine:
					// This entry holds the enum-style name, like every other entry here.
					queryProperties.Add("ChartType", "ColumnLine");
					break;
				case ChartTypeEnum.Column3DLine:
					queryProperties.Add("ChartType", "Column3DLine");
					break;
			}
			#region AxesSelectors
			// Uses the member names as values, for example OnlyFunctionTypeSelector stays
			// "OnlyFunctionTypeSelector", while the markup writes "Indicators only".
			switch (AxesSelectors)
			{
				case AxesSelectorsEnum.BothSelectors:
					queryProperties.Add("ShowAxesSelectors", "BothSelectors");
					break;
				case AxesSelectorsEnum.OnlyValuesSelector:
					queryProperties.Add("ShowAxesSelectors", "OnlyValuesSelector");
					break;
				case AxesSelectorsEnum.OnlyFunctionTypeSelector:
					queryProperties.Add("ShowAxesSelectors", "OnlyFunctionTypeSelector");
					break;
				case AxesSelectorsEnum.NoneSelector:
					queryProperties.Add("ShowAxesSelectors", "NoneSelector");
					break;
			}
			#endregion
			#region ShowDataLabels
			// Same two texts as the markup, "Columns" and "Rows"; other members add no key.
			switch (ShowDataLabels)
			{
				case ShowDataLabelsEnum.ColumnsArea:
					queryProperties.Add("ShowDataLabelsIn", "Columns");
					break;
				case ShowDataLabelsEnum.RowsArea:
					queryProperties.Add("ShowDataLabelsIn", "Rows");
					break;
			}
			#endregion
			// Type is added last; the builder returns the dictionary without sorting it, so
			// entries appear in the order they were added.
			queryProperties.Add("Type", Type.ToString());
			return queryProperties;
		}
		// Gives the lowercase token used by the abstract layout: the single member tested here
		// becomes "flash", and every other member becomes "htmlandjs".
		private string GetValueForQueryRenderEnumAbstract(QueryRenderEnum render)
		{
			if (render == QueryRenderEnum.AdobeFlashPlayer)
			{
				return "flash";
			}
			else
			{
				return "htmlandjs";
			}
		}
		// Markup counterpart of the converter above: the same member becomes "AdobeFlashPlayer",
		// and every other member becomes "JavaScript".
		private string GetValueForQueryRenderEnumHTML(QueryRenderEnum render)
		{
			if (render == QueryRenderEnum.AdobeFlashPlayer)
			{
				return "AdobeFlashPlayer";
			}
			else
			{
				return "JavaScript";
			}
		}
		#endregion
		#region IVariablesGenerator
		// An iterator, so no variable is created until the caller enumerates it. Each step makes a
		// new Variable on the web panel's Variables part, sets its type by parsing a type name,
		// and pairs it with the VariableDef id whose name pattern it fills. The local is given a
		// new object before each yield, so each FormVariable gets its own Variable instance.
		IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varParts)
		{
			Variable variable;

			// The owning object is taken as a WebPanel; its model and Variables part are then used
			// for every variable below.
			WebPanel wp = varParts.KBObject as WebPanel;
			#region DragAndDropData
			variable = new Variable((VariablesPart)wp.Variables);
			// ParseInto sets the new variable's data type from the named type in the web panel's
			// model.
			DataType.ParseInto(wp.Model, "QueryViewerDragAndDropData", variable);
			yield return new FormVariable(variable, "DragAndDropData");
			#endregion
			#region ItemExpandData
			variable = new Variable((VariablesPart)wp.Variables);
			DataType.ParseInto(wp.Model, "QueryViewerItemExpandData", variable);
			yield return new FormVariable(variable, "ItemExpandData");
			#endregion
			#region ItemCollapseData
			variable = new Variable((VariablesPart)wp.Variables);
			DataType.ParseInto(wp.Model, "QueryViewerItemCollapseData", variable);
			yield return new FormVariable(variable, "ItemCollapseData");
			#endregion
			#region FilterChangedData
			variable = new Variable((VariablesPart)wp.Variables);
			DataType.ParseInto(wp.Model, "QueryViewerFilterChangedData", variable);
			yield return new FormVariable(variable, "FilterChangedData");
			#endregion
			#region AggregationChangedData
			variable = new Variable((VariablesPart)wp.Variables);
			DataType.ParseInto(wp.Model, "QueryViewerAggregationChangedData", variable);
			yield return new FormVariable(variable, "AggregationChangedData");
			#endregion
			#region ItemClickData
			variable = new Variable((VariablesPart)wp.Variables);
			DataType.ParseInto(wp.Model, "QueryViewerItemClickData", variable);
			yield return new FormVariable(variable, "ItemClickData");
			#endregion
			#region ItemDoubleClickData
			variable = new Variable((VariablesPart)wp.Variables);
			DataType.ParseInto(wp.Model, "QueryViewerItemDoubleClickData", variable);
			yield return new FormVariable(variable, "ItemDoubleClickData");
			#endregion
			#region Axes
			// The collection type for the axes bound to the control's Axes attribute.
			variable = new Variable((VariablesPart)wp.Variables);
			DataType.ParseInto(wp.Model, "QueryViewerAxes", variable);
			yield return new FormVariable(variable, "Axes");
			#endregion
			#region Axis
			variable = new Variable((VariablesPart)wp.Variables);
			// The dotted name selects the item type inside the axes collection, so this variable
			// can hold one element of the Axes variable.
			DataType.ParseInto(wp.Model, "QueryViewerAxes.Axis", variable);
			yield return new FormVariable(variable, "Axis");
			#endregion
			#region Parameters
			variable = new Variable((VariablesPart)wp.Variables);
			DataType.ParseInto(wp.Model, "QueryViewerParameters", variable);
			yield return new FormVariable(variable, "Parameters");
			#endregion
			#region Parameter
			variable = new Variable((VariablesPart)wp.Variables);
			// Item type of the parameters collection, in the same way as Axis above.
			DataType.ParseInto(wp.Model, "QueryViewerParameters.Parameter", variable);
			yield return new FormVariable(variable, "Parameter");
			#endregion
		}
		#endregion
		#region INodeIsVisibleProperty
		// Decides property grid visibility for a single property. Only ChartType is ever hidden;
		// every other name returns true.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "ChartType")
			{
				// Reads Type from the property bag passed in, not from this node's getter. For
				// example, Type set to Table hides ChartType, while any other Type shows it.
				if (propertyBag.GetPropertyValue<TypeEnum>("Type") == TypeEnum.PivotTable || (
					 propertyBag.GetPropertyValue<TypeEnum>("Type") == TypeEnum.Table))
				return false;
			}
			return true;
		}
		#endregion
		// Returns a fixed help page id for this node type.
		public override int GetHelpPageId()
		{
			return 20183;
		}
	}
}
