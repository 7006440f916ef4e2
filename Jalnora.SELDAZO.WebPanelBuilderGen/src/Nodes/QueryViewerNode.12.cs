using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Text;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using Artech.GXplorer.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using LanviRa.Resources;
using Artech.Genexus.Common.Objects;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[VariableDef("DragAndDropData", VariableVisibilityType_Enum.Public, "{InternalName}_DragAndDropData")]
	[VariableDef("Parameters", VariableVisibilityType_Enum.Public, "{InternalName}_Parameters")]
	[VariableDef("ItemClickData", VariableVisibilityType_Enum.Public, "{InternalName}_ItemClickData")]
	[VariableDef("ItemCollapseData", VariableVisibilityType_Enum.Public, "{InternalName}_ItemCollapseData")]
	[VariableDef("FilterChangedData", VariableVisibilityType_Enum.Public, "{InternalName}_FilterChangedData")]
	[VariableDef("ItemExpandData", VariableVisibilityType_Enum.Public, "{InternalName}_ItemExpandData")]
	[VariableDef("ItemDoubleClickData", VariableVisibilityType_Enum.Public, "{InternalName}_ItemDoubleClickData")]
	[VariableDef("Parameter", VariableVisibilityType_Enum.Public, "{InternalName}_Parameter")]
	[ControlDef("QueryViewer", ControlType_Enum.UserControl, ControlVisibilityType_Enum.PublicAndPrivate, "QueryViewer_{InternalName}")]
	[VariableDef("Axis", VariableVisibilityType_Enum.Public, "{InternalName}_Axis")]
	[NodeDefinition("QueryViewer", false, "LanviRa.Resources.Icons, QueryViewer", typeof(Icons),
		InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	[VariableDef("Axes", VariableVisibilityType_Enum.Public, "{InternalName}_Axes")]
	public partial class QueryViewerNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, INodeIsVisibleProperty
	{
		/// <summary>
		/// Falls back to the base caption while no internal name is set.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				return string.IsNullOrEmpty(this.InternalName) ? base.InternalCaption : this.InternalName;
			}
		}
		// General
		/// <summary>
		/// The grid refresh group that will automatically refresh this grid when the Refresh method is called on a grid in the same group. Click the combo to select from available auto refresh groups.
		/// </summary>
		[NodePropertyDefinition()]
		[Category("General")]
		[DefaultValue("")]
		public string AutoRefreshGroup
		{
			get { return this.GetPropertyValue<string>("AutoRefreshGroup"); }
			set { this.SetPropertyValue("AutoRefreshGroup", value); }
		}
		// Data Bindings
		/// <summary>
		/// Specifies the internal QueryViewer object that is used to generate the IUserControl for the aspx or 
		/// component users' control.
		/// </summary>
		[KBObjectReferenceSettings(typeof(QueryObject))]
		[NodePropertyDefinition()]
		[Category("Data Bindings")]
		[DefaultValue("")]
		public KBObjectReference Object
		{
			get { return this.GetPropertyValue<KBObjectReference>("Object"); }
			set { this.SetPropertyValue("Object", value); }
		}
		/// <summary>
		/// Specifies whether query results should be used from cache or executed against the database each time the QueryViewer is 
		/// displayed
		/// </summary>
		[Category("Data Bindings")]
		[NodePropertyDefinition()]
		[DefaultValue("false")]
		public bool UseCache
		{
			get { return this.GetPropertyValue<bool>("UseCache"); }
			set { this.SetPropertyValue("UseCache", value); }
		}
		// Appearance
		/// <summary>
		/// Enable/Disable the centering of the elements that the QueryViewer contains.
		/// </summary>
		[Category("Appearance")]
		[NodePropertyDefinition()]
		[DefaultValue("false")]
		public bool ShrinkToFit
		{
			get { return this.GetPropertyValue<bool>("ShrinkToFit"); }
			set { this.SetPropertyValue("ShrinkToFit", value); }
		}
		/// <summary>
		/// Cuando se ejecuta el queryViewer ajusta el tamaño al contendor padre
		/// </summary>
		[Category("Appearance")]
		[NodePropertyDefinition()]
		[DefaultValue("false")]
		public bool AutoResize
		{
			get { return this.GetPropertyValue<bool>("AutoResize"); }
			set { this.SetPropertyValue("AutoResize", value); }
		}
		/// <summary>
		/// Tipo de auto resize que se aplica 
		/// </summary>
		public QueryViewerAutoResizeType AutoResizeType
		{
			get { return QueryViewerAutoResizeTypeProperty.Instance.GetValue(Attributes); }
			set { QueryViewerAutoResizeTypeProperty.Instance.SetValue(Attributes, value); }
		}
		/// <summary>
		/// Specifies the width of the QueryViewer. Allowable values: Any pixel, 0-100 percentage or 0* (w-h proportional)
		/// </summary>
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Appearance")]
		[DefaultValue("580")]
		[BaseDesignerNodeVisibleResolver("AutoResize:AutoResizeType")]
		public string Width
		{
			get { return this.GetPropertyValue<string>("Width"); }
			set { this.SetPropertyValue("Width", value); }
		}
		/// <summary>
		/// Specifies the height of the QueryViewer. Allowable values: Any pixel, 0-100 percentage or 0* (w-h proportional)
		/// </summary>
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Appearance")]
		[DefaultValue("470")]
		[BaseDesignerNodeVisibleResolver("AutoResize:AutoResizeType")]
		public string Height
		{
			get { return this.GetPropertyValue<string>("Height"); }
			set { this.SetPropertyValue("Height", value); }
		}
		/// <summary>
		/// Specifies whether the Layout tab should be visible or not. The End User can configure on runtime from displayed properties
		/// </summary>
		[Category("Appearance")]
		[NodePropertyDefinition()]
		[DefaultValue("false")]
		public bool HideMeasuresPropertiesBox
		{
			get { return this.GetPropertyValue<bool>("HideMeasuresPropertiesBox"); }
			set { this.SetPropertyValue("HideMeasuresPropertiesBox", value); }
		}
		/// <summary>
		/// Enables or disables the user from opening (and changing) the selectors. Allowable Values:
		/// 
		/// Selectors.None : There is no configurable options - they use the static options 
		/// defined in the GeneXus Object
		/// 
		/// Selectors.Function : AxesSelectorDisplayMode.ValueOnly
		/// 
		/// Selectors.Values : (Default) AxesSelectorDisplayMode.Function
		/// 
		/// Selectors.Both : Both Selectors
		/// 
		/// Note: All possible combinations for types of charts:
		/// Tables : HideMeasuresPropertiesBox=false, ShowAxesSelectors=Both
		/// Pivots : HideMeasuresPropertiesBox=false, ShowAxesSelectors=Both
		/// Charts : HideMeasuresPropertiesBox=false, ShowAxesSelectors=Both
		/// Maps : HideMeasuresPropertiesBox=true/false, ShowAxesSelectors=None
		/// </summary>
		[NodePropertyDefinition()]
		[Category("Appearance")]
		public AxesSelectorsEnum AxesSelectors
		{
			get { return this.GetPropertyValue<AxesSelectorsEnum>("AxesSelectors"); }
			set { this.SetPropertyValue("AxesSelectors", value); }
		}
		/// <summary>
		/// Enable/Disable the click event of the collapse/expand of the axes.
		/// </summary>
		[NodePropertyDefinition()]
		[Category("Appearance")]
		[DefaultValue("false")]
		public bool DisableExpandCollapse
		{
			get { return this.GetPropertyValue<bool>("DisableExpandCollapse"); }
			set { this.SetPropertyValue("DisableExpandCollapse", value); }
		}
		/// <summary>
		/// Specifies whether the end user can interchange xAxis and YAxis
		/// </summary>
		[NodePropertyDefinition()]
		[Category("Appearance")]
		[DefaultValue("false")]
		public bool AllowChangeAxesOrder
		{
			get { return this.GetPropertyValue<bool>("AllowChangeAxesOrder"); }
			set { this.SetPropertyValue("AllowChangeAxesOrder", value); }
		}
		/// <summary>
		/// Enables/Disable sorting the columns if any of the columns is a dimension with a sort option
		/// </summary>
		[NodePropertyDefinition()]
		[Category("Appearance")]
		[DefaultValue("false")]
		public bool DisableColumnSort

		{
			get { return this.GetPropertyValue<bool>("DisableColumnSort"); }
			set { this.SetPropertyValue("DisableColumnSort", value); }
		}
		// Font
		/// <summary>
		/// Specifies the font of the content that is displayed em the QueryViewer
		/// </summary>
		[NodePropertyDefinition()]
		[Category("Appearance/Font")]
		[DefaultValue("Verdana")]
		public string FontFamily
		{
			get { return this.GetPropertyValue<string>("FontFamily"); }
			set { this.SetPropertyValue("FontFamily", value); }
		}
		/// <summary>
		/// Specifies the font size of the content that is displayed em the QueryViewer
		/// </summary>
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Appearance/Font")]
		[DefaultValue("11")]
		public string FontSize
		{
			get { return this.GetPropertyValue<string>("FontSize"); }
			set { this.SetPropertyValue("FontSize", value); }
		}
		/// <summary>
		/// Specifies the fontcolor of the content that is displayed em the QueryViewer
		/// </summary>
		[NodePropertyDefinition()]
		[Category("Appearance/Font")]
		[DefaultValue("Black")]
		public Color FontColor
		{
			get { return this.GetPropertyValue<Color>("FontColor"); }
			set { this.SetPropertyValue("FontColor", value); }
		}
		/// <summary>
		/// Exports a header in pdf or excel files
		/// </summary>
		[NodePropertyDefinition()]
		[Category("Export")]
		[DefaultValue("")]
		public string ExportHeader
		{
			get { return this.GetPropertyValue<string>("ExportHeader"); }
			set { this.SetPropertyValue("ExportHeader", value); }
		}
		/// <summary>
		/// Height of the exported header
		/// </summary>
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Export")]
		[DefaultValue("0")]
		public string ExportHeaderSize
		{
			get { return this.GetPropertyValue<string>("ExportHeaderSize"); }
			set { this.SetPropertyValue("ExportHeaderSize", value); }
		}
		/// <summary>
		/// Shows or hides the ExportXML option
		/// </summary>
		[NodePropertyDefinition()]
		[Category("Export")]
		[DefaultValue(true)]
		public bool ExportToXML
		{
			get { return this.GetPropertyValue<bool>("ExportToXML"); }
			set { this.SetPropertyValue("ExportToXML", value); }
		}
		/// <summary>
		/// Shows hides the ExportHTML option
		/// </summary>
		[NodePropertyDefinition()]
		[Category("Export")]
		[DefaultValue(true)]
		public bool ExportToHTML
		{
			get { return this.GetPropertyValue<bool>("ExportToHTML"); }
			set { this.SetPropertyValue("ExportToHTML", value); }
		}
		/// <summary>
		/// Shows or hides the ExportXLS option
		/// </summary>
		[NodePropertyDefinition()]
		[Category("Export")]
		[DefaultValue(true)]
		public bool ExportToXLS
		{
			get { return this.GetPropertyValue<bool>("ExportToXLS"); }
			set { this.SetPropertyValue("ExportToXLS", value); }
		}
		/// <summary>
		/// Shows or hides the ExportXLSX option
		/// </summary>
		[NodePropertyDefinition()]
		[Category("Export")]
		[DefaultValue(true)]
		public bool ExportToXLSX
		{
			get { return this.GetPropertyValue<bool>("ExportToXLSX"); }
			set { this.SetPropertyValue("ExportToXLSX", value); }
		}
		/// <summary>
		/// Shows or hides the ExportPDF option
		/// </summary>
		[NodePropertyDefinition()]
		[Category("Export")]
		[DefaultValue(true)]
		public bool ExportToPDF
		{
			get { return this.GetPropertyValue<bool>("ExportToPDF"); }
			set { this.SetPropertyValue("ExportToPDF", value); }
		}
		// Output
		/// <summary>
		/// Specifies what kind of QueryViewer to show. Allowable values: Table (Standard Table format) Pivot (Pivot Table)
		/// or Chart (Chart - See the ChartType Property for more options). The End User can configure on runtime from displayed properties
		/// </summary>
		[NodePropertyDefinition()]
		[Category("Output")]
		public TypeEnum Type
		{
			get { return this.GetPropertyValue<TypeEnum>("Type"); }
			set { this.SetPropertyValue("Type", value); }
		}
		/// <summary>
		/// Specifies what kind of chart is visible. Allowed Charts are Area,Bar,Column,Line and Pie.
		/// </summary>
		[NodePropertyDefinition()]
		[Category("Output")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Type")]
		public ChartTypeEnum ChartType
		{
			get { return this.GetPropertyValue<ChartTypeEnum>("ChartType"); }
			set { this.SetPropertyValue("ChartType", value); }
		}
		/// <summary>
		/// Specifies a title that is displayed over the xAxis.
		/// </summary>
		[NodePropertyDefinition()]
		[Category("Output")]
		public string xAxisTitle
		{
			get { return this.GetPropertyValue<string>("xAxisTitle"); }
			set { this.SetPropertyValue("xAxisTitle", value); }
		}
		/// <summary>
		/// Specifies a title that is displayed over the yAxis.
		/// </summary>
		[NodePropertyDefinition()]
		[Category("Output")]
		public string yAxisTitle
		{
			get { return this.GetPropertyValue<string>("yAxisTitle"); }
			set { this.SetPropertyValue("yAxisTitle", value); }
		}
		/// <summary>
		/// Written as "flash" or "htmlandjs" in the abstract layout and as "AdobeFlashPlayer" or
		/// "JavaScript" in the markup.
		/// </summary>
		[NodePropertyDefinition()]
		[Category("Output")]
		public QueryRenderEnum PreferredRendererForQueryViewerCharts
		{
			get { return this.GetPropertyValue<QueryRenderEnum>("PreferredRendererForQueryViewerCharts"); }
			set { this.SetPropertyValue("PreferredRendererForQueryViewerCharts", value); }
		}
		[NodePropertyDefinition()]
		[Category("Output")]
		public QueryRenderEnum PreferredRendererForQueryViewerPivotsAndTables
		{
			get { return this.GetPropertyValue<QueryRenderEnum>("PreferredRendererForQueryViewerPivotsAndTables"); }
			set { this.SetPropertyValue("PreferredRendererForQueryViewerPivotsAndTables", value); }
		}
		/// <summary>
		/// Specifies whether paging will be supported or not.
		/// </summary>
		[NodePropertyDefinition()]
		[Category("Output")]
		[DefaultValue(true)]
		public bool Paging
		{
			get { return this.GetPropertyValue<bool>("Paging"); }
			set { this.SetPropertyValue("Paging", value); }
		}
		/// <summary>
		/// Specifies the size of the page for splitting query results
		/// </summary>
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Output")]
		[DefaultValue("10")]
		public string PageSize
		{
			get { return this.GetPropertyValue<string>("PageSize"); }
			set { this.SetPropertyValue("PageSize", value); }
		}
		/// <summary>
		/// Specifies whether the xAxis values should be shown or hidden under the chart. Algorithms are applied to ensure 
		/// minimum demand of screen estate, and as much as possible of information shown.
		/// </summary>
		[NodePropertyDefinition()]
		[Category("Output")]
		public XAxisLabelsEnum XAxisLabels
		{
			get { return this.GetPropertyValue<XAxisLabelsEnum>("XAxisLabels"); }
			set { this.SetPropertyValue("XAxisLabels", value); }
		}
		/// <summary>
		/// Specifies whether Values should be displayed
		/// </summary>
		[NodePropertyDefinition()]
		[Category("Output")]
		[DefaultValue(true)]
		public bool ShowValues
		{
			get { return this.GetPropertyValue<bool>("ShowValues"); }
			set { this.SetPropertyValue("ShowValues", value); }
		}
		/// <summary>
		/// Only ColumnsArea and RowsArea produce a ShowDataLabelsIn value. Any other value produces
		/// none.
		/// </summary>
		[NodePropertyDefinition()]
		[Category("Output")]
		public ShowDataLabelsEnum ShowDataLabels
		{
			get { return this.GetPropertyValue<ShowDataLabelsEnum>("ShowDataLabels"); }
			set { this.SetPropertyValue("ShowDataLabels", value); }
		}
		// State management
		/// <summary>
		/// Specifies whether to remember the last layout that user has done, when the user closes browser then reopens the same
		/// page later.
		/// </summary>
		[NodePropertyDefinition()]
		[Category("State management")]
		[DefaultValue(true)]
		public bool RememberLayout
		{
			get { return this.GetPropertyValue<bool>("RememberLayout"); }
			set { this.SetPropertyValue("RememberLayout", value); }
		}
		// Map options
		/// <summary>
		/// Specifies the type of the map properties. Map options appear only when the Type is Map.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("Type")]
		[NodePropertyDefinition()]
		[Category("Map options")]
		[DefaultValue(QueryObjectPropertiesObject.MapType_Enum.Location)]
		public Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.MapType_Enum MapType
		{
			get { return this.GetPropertyValue<QueryObjectPropertiesObject.MapType_Enum>("MapType"); }
			set { this.SetPropertyValue("MapType", value); }
		}
		/// <summary>
		/// Specifies the region of the map. Map options appear only when the Type is Map.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("Type")]
		[NodePropertyDefinition()]
		[Category("Map options")]
		[DefaultValue(QueryObjectPropertiesObject.Region_Enum.World)]
		public Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.Region_Enum Region
		{
			get { return this.GetPropertyValue<QueryObjectPropertiesObject.Region_Enum>("Region"); }
			set { this.SetPropertyValue("Region", value); }
		}
		/// <summary>
		/// Specifies the country of the map. Map options appear only when the Type and Region has the appropriate value
		/// </summary>
		[BaseDesignerNodeVisibleResolver("Type:Region")]
		[NodePropertyDefinition()]
		[Category("Map options")]
		[DefaultValue(QueryObjectPropertiesObject.Country_Enum.United_States)]
		public Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.Country_Enum Country
		{
			get { return this.GetPropertyValue<QueryObjectPropertiesObject.Country_Enum>("Country"); }
			set { this.SetPropertyValue("Country", value); }
		}
		/// <summary>
		/// Specifies the continent of the map. Map options appear only when the Type and Region has the appropriate value
		/// </summary>
		[BaseDesignerNodeVisibleResolver("Type:Region")]
		[NodePropertyDefinition()]
		[Category("Map options")]
		[DefaultValue(QueryObjectPropertiesObject.Continent_Enum.North_America)]
		public Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.Continent_Enum Continent
		{
			get { return this.GetPropertyValue<QueryObjectPropertiesObject.Continent_Enum>("Continent"); }
			set { this.SetPropertyValue("Continent", value); }
		}

		/// <summary>
		/// Builds the page markup for the viewer as a single self-closing gxQueryViewer tag. Its
		/// attributes come from GetUserControlProperties, so every attribute that tag needs must be
		/// written there.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			return string.Format("<gxQueryViewer {0} />", GetUserControlProperties(webFormPart));
		}

		/// <summary>
		/// Writes every configured property as an attribute of the form Name="value", each followed
		/// by a space. Booleans are always written as the literal strings "True" or "False", never
		/// through bool.ToString. Apart from Object and ObjectName, which depend on a bound object,
		/// and the three enum blocks that can write nothing, every attribute is always written,
		/// even when its value is empty. This differs from GetQueryPropertiesAbstract, which leaves
		/// out empty titles and an empty AutoRefreshGroup.
		/// </summary>
		private string GetUserControlProperties(WebFormPart webFormPart)
		{
			StringBuilder userControlStringBuilder = new StringBuilder();
			// The control name is derived from the "QueryViewer" ControlDef id declared on the
			// class. The same id is passed in GetAbstractWebForm, so renaming it in only one place
			// would break the link between the two forms.
			userControlStringBuilder.AppendFormat(@"ControlName=""{0}"" ", GetControlNameFromId("QueryViewer"));
			userControlStringBuilder.AppendFormat(@"Height=""{0}"" ", Height);
			userControlStringBuilder.AppendFormat(@"Width=""{0}"" ", Width);
			userControlStringBuilder.AppendFormat(@"FontFamily=""{0}"" ", FontFamily);
			userControlStringBuilder.AppendFormat(@"FontSize=""{0}"" ", FontSize);
			// Color.Name gives a known color's name, such as "Black", and a hex string for colors
			// without a name.
			userControlStringBuilder.AppendFormat(@"FontColor=""{0}"" ", FontColor.Name);
			userControlStringBuilder.AppendFormat(@"XAxisTitle=""{0}"" ", xAxisTitle);
			userControlStringBuilder.AppendFormat(@"YAxisTitle=""{0}"" ", yAxisTitle);
			userControlStringBuilder.AppendFormat(@"AutoRefreshGroup=""{0}"" ", AutoRefreshGroup);
			userControlStringBuilder.AppendFormat(@"PageSize=""{0}"" ", PageSize);
			userControlStringBuilder.AppendFormat(@"ExportHeader=""{0}"" ", ExportHeader);

			userControlStringBuilder.AppendFormat(@"HideMeasuresPropertiesBox=""{0}"" ", HideMeasuresPropertiesBox ? "True" : "False");
			userControlStringBuilder.AppendFormat(@"ExportToPDF=""{0}"" ", ExportToPDF ? "True" : "False");
			userControlStringBuilder.AppendFormat(@"UseCache=""{0}"" ", UseCache ? "True" : "False");
			userControlStringBuilder.AppendFormat(@"RememberLayout=""{0}"" ", RememberLayout ? "True" : "False");
			userControlStringBuilder.AppendFormat(@"DisableExpandCollapse=""{0}"" ", DisableExpandCollapse ? "True" : "False");
			userControlStringBuilder.AppendFormat(@"DisableColumnSort=""{0}"" ", DisableColumnSort ? "True" : "False");
			userControlStringBuilder.AppendFormat(@"ShowValues=""{0}"" ", ShowValues ? "True" : "False");
			userControlStringBuilder.AppendFormat(@"AutoResize=""{0}"" ", AutoResize ? "True" : "False");
			userControlStringBuilder.AppendFormat(@"Paging=""{0}"" ", Paging ? "True" : "False");
			userControlStringBuilder.AppendFormat(@"ExportToXML=""{0}"" ", ExportToXML ? "True" : "False");
			userControlStringBuilder.AppendFormat(@"ExportToHTML=""{0}"" ", ExportToHTML ? "True" : "False");
			userControlStringBuilder.AppendFormat(@"ExportToXLS=""{0}"" ", ExportToXLS ? "True" : "False");
			userControlStringBuilder.AppendFormat(@"ExportToXLSX=""{0}"" ", ExportToXLSX ? "True" : "False");
			userControlStringBuilder.AppendFormat(@"ShrinkToFit=""{0}"" ", ShrinkToFit ? "True" : "False");

			// With no query object bound, both Object and ObjectName are left out of the markup.
			// When an object is set, its reference and its resolved KB object name are written
			// side by side.
			if (Object != null)
			{
				KBObject kbObject = Object.GetKBObject(webFormPart.Model);
				userControlStringBuilder.AppendFormat(@"Object=""{0}"" ", Object);
				userControlStringBuilder.AppendFormat(@"ObjectName=""{0}"" ", kbObject.Name);
			}

			//Sent as Value + Parameters="&Parameters" will try to print the value
			userControlStringBuilder.AppendFormat(@"Axes=""&amp;{0}"" ", GetVariableNameFromId("Axes"));
			// The leading & marks the value as a reference to a page variable, not a literal. It
			// is written as &amp; because this text is markup. The names come from the VariableDef
			// ids declared on the class, and each one must match a FormVariable id yielded by
			// GetVariables.
			userControlStringBuilder.AppendFormat(@"DragAndDropData=""&amp;{0}"" ", GetVariableNameFromId("DragAndDropData"));
			userControlStringBuilder.AppendFormat(@"FilterChangedData=""&amp;{0}"" ", GetVariableNameFromId("FilterChangedData"));
			userControlStringBuilder.AppendFormat(@"ItemClickData=""&amp;{0}"" ", GetVariableNameFromId("ItemClickData"));
			userControlStringBuilder.AppendFormat(@"ItemCollapseData=""&amp;{0}"" ", GetVariableNameFromId("ItemCollapseData"));
			userControlStringBuilder.AppendFormat(@"ItemDoubleClickData=""&amp;{0}"" ", GetVariableNameFromId("ItemDoubleClickData"));
			userControlStringBuilder.AppendFormat(@"ItemExpandData=""&amp;{0}"" ", GetVariableNameFromId("ItemExpandData"));
			userControlStringBuilder.AppendFormat(@"Parameters=""&amp;{0}"" ", GetVariableNameFromId("Parameters"));

			// The export header height is read from ExportHeaderSize but written under the
			// attribute name ExportHeaderHeight.
			userControlStringBuilder.AppendFormat(@"AllowChangeAxesOrder=""{0}"" ", AllowChangeAxesOrder ? "True" : "False");
			userControlStringBuilder.AppendFormat(@"ExportHeaderHeight=""{0}"" ", ExportHeaderSize);
			userControlStringBuilder.AppendFormat(@"XAxisLabels=""{0}"" ", XAxisLabels.ToString());

			// Markup chart type names are display strings with spaces, such as "Stacked column
			// 3D", and "&" is escaped as &amp;. These spellings differ from the ones
			// GetQueryPropertiesAbstract produces, for example "StackedColumn3D", so each map has
			// to be kept in step with its own consumer. A ChartType value not listed here writes
			// no ChartType attribute at all.
			if (ChartType == ChartTypeEnum.Column) userControlStringBuilder.Append(@"ChartType=""Column"" ");
			else if (ChartType == ChartTypeEnum.Column3D) userControlStringBuilder.Append(@"ChartType=""Column 3D"" ");
			else if (ChartType == ChartTypeEnum.StackedColumn) userControlStringBuilder.Append(@"ChartType=""Stacked column"" ");
			else if (ChartType == ChartTypeEnum.StackedColumn3D) userControlStringBuilder.Append(@"ChartType=""Stacked column 3D"" ");
			else if (ChartType == ChartTypeEnum.Bar) userControlStringBuilder.Append(@"ChartType=""Bar"" ");
			else if (ChartType == ChartTypeEnum.StackedBar) userControlStringBuilder.Append(@"ChartType=""Stacked bar"" ");
			else if (ChartType == ChartTypeEnum.Area) userControlStringBuilder.Append(@"ChartType=""Area"" ");
			else if (ChartType == ChartTypeEnum.StackedArea) userControlStringBuilder.Append(@"ChartType=""Stacked area"" ");
			else if (ChartType == ChartTypeEnum.Line) userControlStringBuilder.Append(@"ChartType=""Line"" ");
			else if (ChartType == ChartTypeEnum.Timeline) userControlStringBuilder.Append(@"ChartType=""Timeline"" ");
			else if (ChartType == ChartTypeEnum.Pie) userControlStringBuilder.Append(@"ChartType=""Pie"" ");
			else if (ChartType == ChartTypeEnum.Pie3D) userControlStringBuilder.Append(@"ChartType=""Pie3D"" ");
			else if (ChartType == ChartTypeEnum.Doughnut) userControlStringBuilder.Append(@"ChartType=""Doughnut"" ");
			else if (ChartType == ChartTypeEnum.Funnel) userControlStringBuilder.Append(@"ChartType=""Funnel"" ");
			else if (ChartType == ChartTypeEnum.ColumnLine) userControlStringBuilder.Append(@"ChartType=""Column &amp; Line"" ");
			else if (ChartType == ChartTypeEnum.Column3DLine) userControlStringBuilder.Append(@"ChartType=""Column 3D &amp; Line"" ");

			// The enum is translated to the viewer's own wording. BothSelectors becomes "All" and
			// OnlyFunctionTypeSelector becomes "Indicators only". Any other value writes no
			// attribute.
			if (AxesSelectors == AxesSelectorsEnum.BothSelectors) userControlStringBuilder.Append(@"ShowAxesSelectors=""All"" ");
			else if (AxesSelectors == AxesSelectorsEnum.OnlyValuesSelector) userControlStringBuilder.Append(@"ShowAxesSelectors=""Values only"" ");
			else if (AxesSelectors == AxesSelectorsEnum.OnlyFunctionTypeSelector) userControlStringBuilder.Append(@"ShowAxesSelectors=""Indicators only"" ");
			else if (AxesSelectors == AxesSelectorsEnum.NoneSelector) userControlStringBuilder.Append(@"ShowAxesSelectors=""None"" ");

			// Only the two area values write ShowDataLabelsIn. Any other value leaves the
			// attribute out.
			if (ShowDataLabels == ShowDataLabelsEnum.ColumnsArea) userControlStringBuilder.Append(@"ShowDataLabelsIn=""Columns"" ");
			else if (ShowDataLabels == ShowDataLabelsEnum.RowsArea) userControlStringBuilder.Append(@"ShowDataLabelsIn=""Rows"" ");

			// Type is written by its enum name. Map options (MapType, Region, Continent, Country)
			// are never written to the markup; only the abstract form carries them.
			userControlStringBuilder.AppendFormat(@"Type=""{0}"" ", Type.ToString());
			// Any renderer other than AdobeFlashPlayer is written as "JavaScript".
			userControlStringBuilder.AppendFormat(@"PreferredRendererForQueryViewerCharts=""{0}"" ",
				GetValueForQueryRenderEnumHTML(PreferredRendererForQueryViewerCharts));
			userControlStringBuilder.AppendFormat(@"PreferredRendererForQueryViewerPivotsAndTables=""{0}"" ",
				GetValueForQueryRenderEnumHTML(PreferredRendererForQueryViewerPivotsAndTables));

			return userControlStringBuilder.ToString();
		}

		/// <summary>
		/// Builds the abstract layout as a user control of type "QueryViewer". It is named by the
		/// same control id as the markup and carries the property dictionary as its attributes.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			// Generate the properties which are valid as per the type of QueryViewer
			Dictionary<string, object> properties = GetQueryPropertiesAbstract(webFormPart);

			// Create a UserControl which has the above properties as attributes
			return WebLayoutHelper.UserControl(FormDesignerPart.Model, GetControlNameFromId("QueryViewer"), "QueryViewer", properties);
		}

		/// <summary>
		/// Collects the abstract layout attributes. Dictionary.Add throws on a duplicate key, so
		/// each name must be added at most once along any path through this method. Unlike the
		/// markup, this form leaves out empty axis titles and an empty AutoRefreshGroup. It
		/// includes AutoResizeType, which the markup never writes, and it adds the map options only
		/// when Type is Map.
		/// </summary>
		private Dictionary<string, object> GetQueryPropertiesAbstract(WebFormPart webFormPart)
		{
			Dictionary<string, object> properties = new Dictionary<string, object>();

			properties.Add("Height", Height);
			properties.Add("Width", Width);


			properties.Add("FontFamily", FontFamily);
			properties.Add("FontSize", FontSize);
			properties.Add("FontColor", FontColor.Name);

			if (!string.IsNullOrEmpty(xAxisTitle)) properties.Add("XAxisTitle", xAxisTitle);
			if (!string.IsNullOrEmpty(yAxisTitle)) properties.Add("YAxisTitle", yAxisTitle);

			if (!string.IsNullOrEmpty(AutoRefreshGroup)) properties.Add("AutoRefreshGroup", AutoRefreshGroup);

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
			// AutoResizeType is stored through its own property helper on Attributes, not through
			// GetPropertyValue, and it is written by its enum name.
			properties.Add("AutoResizeType", AutoResizeType.ToString());
			properties.Add("Paging", Paging ? "True" : "False");

			properties.Add("ExportToXML", ExportToXML ? "True" : "False");
			properties.Add("ExportToHTML", ExportToHTML ? "True" : "False");
			properties.Add("ExportToXLS", ExportToXLS ? "True" : "False");
			properties.Add("ExportToXLSX", ExportToXLSX ? "True" : "False");
			properties.Add("ShrinkToFit", ShrinkToFit ? "True" : "False");
			properties.Add("AllowChangeAxesOrder", AllowChangeAxesOrder ? "True" : "False");

			properties.Add("ExportHeaderHeight", ExportHeaderSize);

			// Standard Properties
			if (Object != null)
			{
				KBObject kbObject = Object.GetKBObject(webFormPart.Model);
				properties.Add("Object", Object.ToString());
				properties.Add("ObjectName", kbObject.Name);
			}
			// Here the variable reference uses a plain &, because the layout helper receives raw
			// values and not markup text.
			properties.Add("Axes", string.Format("&{0}", GetVariableNameFromId("Axes")));
			properties.Add("DragAndDropData", string.Format("&{0}", GetVariableNameFromId("DragAndDropData")));
			properties.Add("FilterChangedData", string.Format("&{0}", GetVariableNameFromId("FilterChangedData")));
			properties.Add("ItemClickData", string.Format("&{0}", GetVariableNameFromId("ItemClickData")));
			properties.Add("ItemCollapseData", string.Format("&{0}", GetVariableNameFromId("ItemCollapseData")));
			properties.Add("ItemDoubleClickData", string.Format("&{0}", GetVariableNameFromId("ItemDoubleClickData")));
			properties.Add("ItemExpandData", string.Format("&{0}", GetVariableNameFromId("ItemExpandData")));
			properties.Add("Parameters", string.Format("&{0}", GetVariableNameFromId("Parameters")));
			// The abstract form uses the tokens "flash" and "htmlandjs", which differ from the
			// markup tokens produced for the same setting.
			properties.Add("PreferredRendererForQueryViewerCharts",
				GetValueForQueryRenderEnumAbstract(PreferredRendererForQueryViewerCharts));
			properties.Add("PreferredRendererForQueryViewerPivotsAndTables",
				GetValueForQueryRenderEnumAbstract(PreferredRendererForQueryViewerPivotsAndTables));

			properties.Add("XAxisLabels", XAxisLabels.ToString());

			// Abstract chart type names are the compact enum-like spellings. The two combined
			// types keep the already escaped "&amp;" text. Values not listed add no ChartType
			// entry.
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
					properties.Add("ChartType", "Column &amp; Line");
					break;
				case ChartTypeEnum.Column3DLine:
					properties.Add("ChartType", "Column 3D &amp; Line");
					break;
			}
			// Abstract selector names are the enum member names, unlike the markup wording such as
			// "All".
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
				default:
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
			// Map options are sent only for map viewers. Continent is added only when Region is
			// Continent, and Country only when Region is Country. Any other region sends neither.
			if (Type == TypeEnum.Map)
			{
				properties.Add("MapType", MapType.ToString());
				properties.Add("Region", Region.ToString());
				if (Region == QueryObjectPropertiesObject.Region_Enum.Continent)
				{
					properties.Add("Continent", Continent.ToString());
				}
				else if (Region == QueryObjectPropertiesObject.Region_Enum.Country)
				{
					// The value can be null when no matching constant is found, and it is added to
					// the dictionary as null.
					properties.Add("Country", GetCountryCode(Country));
				}
			}
			return properties;
		}

		/// <summary>
		/// Maps a Country_Enum member to a country code by reflection. It looks for a public static
		/// constant string field on Country_Values whose field name equals the enum member's name,
		/// then removes every "id_" from that constant's value. This relies on the two types
		/// sharing member names. If no field matches, it returns null.
		/// </summary>
		private string GetCountryCode(QueryObjectPropertiesObject.Country_Enum countryEnum)
		{
			var countryEnumName = countryEnum.ToString();
			// IsLiteral combined with !IsInitOnly keeps only const fields, so static readonly
			// fields and properties are ignored. FirstOrDefault yields null when nothing matches.
			var countryName = typeof(QueryObjectPropertiesObject.Country_Values).GetFields(BindingFlags.Static | BindingFlags.Public).Where(x => x.IsLiteral && !x.IsInitOnly && x.Name == countryEnumName).Select(x => x.GetValue(null)).Cast<string>().FirstOrDefault();
			if (countryName != null)
				return countryName.Replace("id_", "");
			return null;
		}

		/// <summary>
		/// Tokens used by the abstract layout. Only AdobeFlashPlayer maps to "flash"; every other
		/// value, including any future one, maps to "htmlandjs".
		/// </summary>
		private string GetValueForQueryRenderEnumAbstract(QueryRenderEnum render)
		{
			return render == QueryRenderEnum.AdobeFlashPlayer ? "flash" : "htmlandjs";
		}

		/// <summary>
		/// Tokens used by the markup. AdobeFlashPlayer is written by its enum name; every other
		/// value is written as "JavaScript".
		/// </summary>
		private string GetValueForQueryRenderEnumHTML(QueryRenderEnum render)
		{
			return render == QueryRenderEnum.AdobeFlashPlayer ? QueryRenderEnum.AdobeFlashPlayer.ToString() : "JavaScript";
		}

		/// <summary>
		/// Declares the variables the viewer's events and parameters bind to. Each FormVariable id
		/// must match a VariableDef id on the class, because the markup refers to them through
		/// GetVariableNameFromId. The method is an iterator, so nothing runs until the caller
		/// enumerates it. A new Variable is created for every entry, so entries never share an
		/// instance. The variables part is expected to belong to a WebPanel.
		/// </summary>
		IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varPart)
		{
			WebPanel webPanel = varPart.KBObject as WebPanel;
			Variable variable;

			variable = new Variable(webPanel.Variables);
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

			// "QueryViewerAxes.Axis" is the item type of the Axes collection. It gives a
			// single-axis variable for iterating over Axes.
			variable = new Variable(webPanel.Variables);
			DataType.ParseInto(webPanel.Model, "QueryViewerAxes.Axis", variable);
			yield return new FormVariable(variable, "Axis");

			variable = new Variable(webPanel.Variables);
			DataType.ParseInto(webPanel.Model, "QueryViewerParameters", variable);
			yield return new FormVariable(variable, "Parameters");

			// "QueryViewerParameters.Parameter" is the item type of the Parameters collection. It
			// gives a single-parameter variable.
			variable = new Variable(webPanel.Variables);
			DataType.ParseInto(webPanel.Model, "QueryViewerParameters.Parameter", variable);
			yield return new FormVariable(variable, "Parameter");
		}

		/// <summary>
		/// Decides which properties the designer shows, in line with the
		/// BaseDesignerNodeVisibleResolver attributes on those properties. Any property not listed
		/// is always visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				/*Si es PivotTable // Si es TABLE*/
				case "ChartType":
					// ChartType is visible only for Type values other than PivotTable, Table and
					// Map. This case reads Type from the property bag passed in, while the map
					// cases below read this node's own values.
					if (propertyBag.GetPropertyValue<TypeEnum>("Type") == TypeEnum.PivotTable) return false;
					if (propertyBag.GetPropertyValue<TypeEnum>("Type") == TypeEnum.Table) return false;
					return (propertyBag.GetPropertyValue<TypeEnum>("Type") != TypeEnum.Map);
				case "Width":
					// When AutoResize is on, Width stays editable only for the Vertical resize
					// type. When AutoResize is off, Width is always shown.
					if (this.AutoResize) return ((QueryViewerAutoResizeType)QueryViewerAutoResizeTypeProperty.Instance.GetValue(propertyBag)) == QueryViewerAutoResizeType.Vertical;
					return true;
				case "Height":
					// The mirror of Width. Under AutoResize, Height stays editable only for the
					// Horizontal resize type.
					if (this.AutoResize) return ((QueryViewerAutoResizeType)QueryViewerAutoResizeTypeProperty.Instance.GetValue(propertyBag)) == QueryViewerAutoResizeType.Horizontal;
					return true;

				// Continent and Country are shown only for map viewers whose Region selects them.
				// This matches the entries GetQueryPropertiesAbstract emits.
				case "Continent":
					if (this.Type == TypeEnum.Map)
					{
						return this.Region == QueryObjectPropertiesObject.Region_Enum.Continent;
					}
					return false;
				case "Region":
					return this.Type == TypeEnum.Map;
				case "Country":
					if (this.Type == TypeEnum.Map)
					{
						return this.Region == QueryObjectPropertiesObject.Region_Enum.Country;
					}
					return false;
				case "MapType":
					return this.Type == TypeEnum.Map;
				default:
					return true;
			}
		}

		public override int GetHelpPageId()
		{
			return 20183;
		}
	}
}
