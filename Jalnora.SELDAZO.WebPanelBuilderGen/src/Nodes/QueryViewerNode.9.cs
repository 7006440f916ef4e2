/*
 * Defines the designer node for a query viewer control on a web panel. Its settings are stored as
 * named node properties and turned into two outputs. GetWebForm wraps the attribute text built by
 * GetUserControlProperties in a self-closing gxQueryViewer tag. GetAbstractWebForm passes a
 * name-to-value map of the same settings to WebLayoutHelper.UserControl, with different spellings
 * for several enums. Both outputs bind their event and data attributes to page variables whose ids
 * match the VariableDef attributes and the FormVariable ids yielded by GetVariables.
 * IsVisibleProperty hides size, chart and map settings in the property grid depending on
 * AutoResize, AutoResizeType, Type and Region.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Drawing.Design;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms.Design;
using Artech.Architecture.Common.Design;
using System.Windows.Forms;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Forms;
using Artech.Architecture.Common.Objects.Properties;
using Artech.Common.Controls;
using Artech.Common.Helpers;
using Artech.GXplorer.Common;
using Artech.GXplorer.Common.Objects;
using Artech.GXplorer.Common.PropertyBagWrappers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Resolvers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Attributes;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.PropertyBagWrappers;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Descriptors;
using LanviRa.Resources;
using FormLayoutHelper = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper;
using Artech.Genexus.Common;
using System.Reflection;
using Artech.Common.Framework.Selection;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region Enums

	#region Old values

	/// <summary>
	/// The VariableDef ids on this class, ten in all, are the same strings GetVariables yields as
	/// FormVariable ids. The data ids among them are also what GetVariableNameFromId receives when
	/// both forms are built. "Axis" and "Parameter" are declared and generated but bound to no
	/// attribute in either output. The ControlDef id "QueryViewer" is the id both generators pass
	/// to GetControlNameFromId, so the same literal appears in each of these places.
	/// </summary>
	[VariableDef("DragAndDropData", VariableVisibilityType_Enum.Normal, "{InternalName}_DragAndDropData")]
	[VariableDef("Parameters", VariableVisibilityType_Enum.Normal, "{InternalName}_Parameters")]
	[VariableDef("ItemClickData", VariableVisibilityType_Enum.Normal, "{InternalName}_ItemClickData")]
	[VariableDef("ItemCollapseData", VariableVisibilityType_Enum.Normal, "{InternalName}_ItemCollapseData")]
	[VariableDef("FilterChangedData", VariableVisibilityType_Enum.Normal, "{InternalName}_FilterChangedData")]
	[VariableDef("ItemExpandData", VariableVisibilityType_Enum.Normal, "{InternalName}_ItemExpandData")]
	[VariableDef("ItemDoubleClickData", VariableVisibilityType_Enum.Normal, "{InternalName}_ItemDoubleClickData")]
	[VariableDef("Parameter", VariableVisibilityType_Enum.Normal, "{InternalName}_Parameter")]
	[ControlDef("QueryViewer", ControlType_Enum.WinFormControl, ControlVisibilityType_Enum.Web, "QueryViewer_{InternalName}")]
	[VariableDef("Axis", VariableVisibilityType_Enum.Normal, "{InternalName}_Axis")]
	[NodeDefinition("QueryViewer", false, "LanviRa.Resources.Icons, QueryViewer", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	[VariableDef("Axes", VariableVisibilityType_Enum.Normal, "{InternalName}_Axes")]
	public class QueryViewerNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, INodeIsVisibleProperty
	{
		#endregion

		/// <summary>
		/// The markup writes these as display text, so BothSelectors becomes "All" and
		/// OnlyFunctionTypeSelector becomes "Indicators only". The abstract form writes the member
		/// name instead. Every member has a case in both switches.
		/// </summary>
		public enum AxesSelectorsEnum
		{
			BothSelectors,
			OnlyValuesSelector,
			OnlyFunctionTypeSelector,
			NoneSelector
		}

		/// <summary>
		/// Both outputs map this to the ShowDataLabelsIn value "Columns" or "Rows", using the same
		/// text in each.
		/// </summary>
		public enum ShowDataLabelsEnum
		{
			ColumnsArea,
			RowsArea
		}

		/// <summary>
		/// The markup writes the member name, while the abstract form writes "flash" or
		/// "htmlandjs". Both helpers treat any value other than AdobeFlashPlayer as JavaScript.
		/// </summary>
		public enum QueryRenderEnum
		{
			AdobeFlashPlayer,
			JavaScript
		}

		/// <summary>
		/// Written by member name as the Type attribute, so PivotTable gives Type="PivotTable". Map
		/// turns on the map options in the abstract form and in the grid. PivotTable, Table and Map
		/// hide ChartType in the grid.
		/// </summary>
		public enum TypeEnum
		{
			Grid,
			Chart,
			PivotTable,
			Map,
			Table
		}

		/// <summary>
		/// Each of the sixteen members has a case in both switches. The markup uses spaced text
		/// such as "Stacked column 3D", while the abstract form mostly uses the member name. A
		/// member added without matching cases gets no ChartType entry in either output.
		/// </summary>
		public enum ChartTypeEnum
		{
			Column,
			Column3D,
			StackedColumn,
			StackedColumn3D,
			Bar,
			StackedBar,
			Area,
			StackedArea,
			Line,
			Timeline,
			Pie,
			Pie3D,
			Doughnut,
			Funnel,
			ColumnLine,
			Column3DLine
		}

		/// <summary>
		/// Written with ToString, so the value in both outputs is the member name itself, such as
		/// ShowLabelEveryThirdDataValue.
		/// </summary>
		public enum XAxisLabelsEnum
		{
			Never,
			Always,
			ShowLabelEverySecondDataValue,
			ShowLabelEveryThirdDataValue,
			OnlyOccasionally
		}

		#endregion


		#region Public Properties

		/* Internal Caption */
		public override string InternalCaption
		{
			// Uses the node's InternalName when it is a non-empty string; a null or empty name
			// falls back to the base class caption.
			get { return !String.IsNullOrEmpty((string)InternalName) ? (string)InternalName : base.InternalCaption; }
		}

		/*Group Property*/
		[NodePropertyDefinition]
		[Category("General")]
		[DefaultValue("")] //No specific default Value.                     
		public string AutoRefreshGroup
		{
			// The markup writes AutoRefreshGroup even when it is empty, but the abstract arguments
			// include it only when it is non-empty.
			get { return this.GetPropertyValue<string>("AutoRefreshGroup"); }
			set { this.SetPropertyValue("AutoRefreshGroup", value); }
		}
		
		/* Object */
		[KBObjectReferenceSettings(typeof(QueryObject))]
		[DefaultValue("")]
		[Category("Data Bindings")]
		[NodePropertyDefinition]
		public KBObjectReference Object
		{
			// Holds a reference rather than the object itself. Both generators resolve it against
			// the form part's model; a reference that fails to resolve still writes Object but
			// adds no ObjectName.
			get { return this.GetPropertyValue<KBObjectReference>("Object"); }
			set { this.SetPropertyValue("Object", value); }
		}
				
		[NodePropertyDefinition]
		[DefaultValue("false")]
		[Category("Data Bindings")]
		public bool UseCache 
		{
			// The getter and setter share the key "UseCache", and each output writes it as the
			// literal "True" or "False".
			get { return (bool)this.GetPropertyValue<bool>("UseCache"); }
			set { this.SetPropertyValue("UseCache", value); }
		}
		
		/* ShrinkToFit */
		[NodePropertyDefinition]
		[DefaultValue("false")]
		[Category("Appearance")]
		public bool ShrinkToFit
		{
			// Sent to both outputs as "True" or "False"; it does not affect visibility or the size
			// values.
			get { return this.GetPropertyValue<bool>("ShrinkToFit"); }
			set { this.SetPropertyValue("ShrinkToFit", value); }
		}

		[Category("Appearance")]
		[NodePropertyDefinition]
		[DefaultValue("false")]
		public bool AutoResize
		{
			// When on, IsVisibleProperty hides Width or Height according to AutoResizeType. Both
			// generators still write both sizes whatever this is set to.
			get { return this.GetPropertyValue<bool>("AutoResize"); }
			set { this.SetPropertyValue("AutoResize", value); }
		}

		public QueryViewerAutoResizeType AutoResizeType
		{
			// Read and written through QueryViewerAutoResizeTypeProperty over this node's
			// Attributes instead of the keyed calls. IsVisibleProperty reads it through the same
			// helper from the bag it is given. Only the abstract form sends it, as the enum's
			// ToString text.
			get { return QueryViewerAutoResizeTypeProperty.Instance.GetValue(this.Attributes); }
			set { QueryViewerAutoResizeTypeProperty.Instance.SetValue(this.Attributes, value); }
		}

		/* Width */
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[DefaultValue("580")]
		[BaseDesignerNodeVisibleResolver("AutoResize:AutoResizeType")]
		[Category("Appearance")]
		public string Width
		{
			// A string, checked by MeasureValidResolver and copied verbatim into both outputs; the
			// declared default is "580". The visible resolver lists AutoResize and AutoResizeType,
			// the two inputs IsVisibleProperty reads for this property.
			get { return this.GetPropertyValue<string>("Width"); }
			set { this.SetPropertyValue("Width", value); }
		}

		/* Height */
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[DefaultValue("470")]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("AutoResize:AutoResizeType")]
		public string Height
		{
			// Default "470", copied verbatim like Width. It is shown when AutoResize is off or
			// AutoResizeType is Horizontal.
			get { return this.GetPropertyValue<string>("Height"); }
			set { this.SetPropertyValue("Height", value); }
		}

		/* HideMeasuresPropertiesBox */
		[DefaultValue("false")]
		[Category("Appearance")]
		[NodePropertyDefinition]
		public bool HideMeasuresPropertiesBox
		{
			// Written as the literal "True" or "False" in both outputs.
			get { return this.GetPropertyValue<bool>("HideMeasuresPropertiesBox"); }
			set { this.SetPropertyValue("HideMeasuresPropertiesBox", value); }
		}

		/* AxesSelectors */
		[NodePropertyDefinition]
		[Category("Appearance")]
		public AxesSelectorsEnum AxesSelectors
		{
			// No DefaultValue is declared here. Each generator's switch turns the stored member
			// into its own selector text.
			get { return this.GetPropertyValue<AxesSelectorsEnum>("AxesSelectors"); }
			set { this.SetPropertyValue("AxesSelectors", value); }
		}

		/* DisableExpandCollapse */
		[NodePropertyDefinition]
		[DefaultValue("false")]
		[Category("Appearance")]
		public bool DisableExpandCollapse
		{
			get { return this.GetPropertyValue<bool>("DisableExpandCollapse"); }
			set { this.SetPropertyValue("DisableExpandCollapse", value); }
		}

		[DefaultValue("false")]
		[NodePropertyDefinition]
		[Category("Appearance")]
		public bool AllowChangeAxesOrder
		{
			get { return this.GetPropertyValue<bool>("AllowChangeAxesOrder"); }
			set { this.SetPropertyValue("AllowChangeAxesOrder", value); }
		}

		/* DisableColumnSort */
		[NodePropertyDefinition]
		[DefaultValue("false")]
		[Category("Appearance")]
		public bool DisableColumnSort
		{
			get { return this.GetPropertyValue<bool>("DisableColumnSort"); }
			set { this.SetPropertyValue("DisableColumnSort", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue("Verdana")]
		[Category("Appearance/Font")]
		public string FontFamily
		{
			// Default "Verdana", written verbatim in both outputs.
			get { return this.GetPropertyValue<string>("FontFamily"); }
			set { this.SetPropertyValue("FontFamily", value); }
		}

		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[DefaultValue("11")]
		[Category("Appearance/Font")]
		public string FontSize
		{
			// Kept as a string checked by MeasureValidResolver, with default "11", and passed
			// through unchanged.
			get { return this.GetPropertyValue<string>("FontSize"); }
			set { this.SetPropertyValue("FontSize", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue("Black")]
		[Category("Appearance/Font")]
		public Color FontColor
		{
			// Only Color.Name reaches the outputs. A named color gives its name, such as "Black",
			// while a color built from ARGB values gives its hex ARGB text.
			get { return this.GetPropertyValue<Color>("FontColor"); }
			set { this.SetPropertyValue("FontColor", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue("")]
		[Category("Export")]
		public string ExportHeader
		{
			get { return this.GetPropertyValue<string>("ExportHeader"); }
			set { this.SetPropertyValue("ExportHeader", value); }
		}

		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[DefaultValue("0")]
		[Category("Export")]
		public string ExportHeaderSize
		{
			// Stored under "ExportHeaderSize" but written as ExportHeaderHeight in both outputs;
			// the default is "0".
			get { return this.GetPropertyValue<string>("ExportHeaderSize"); }
			set { this.SetPropertyValue("ExportHeaderSize", value); }
		}

		/* Togle Export to XML */
		[NodePropertyDefinition]
		[DefaultValue(true)]
		[Category("Export")]
		public bool ExportToXML
		{
			// All five export toggles default to true, and each is written as "True" or "False"
			// under its own name.
			get { return this.GetPropertyValue<bool>("ExportToXML"); }
			set { this.SetPropertyValue("ExportToXML", value); }
		}
        
		/* Togle Export to HTML */
		[NodePropertyDefinition]
		[DefaultValue(true)]
		[Category("Export")]
		public bool ExportToHTML
		{
			get { return this.GetPropertyValue<bool>("ExportToHTML"); }
			set { this.SetPropertyValue("ExportToHTML", value); }
		}
        
		/* Togle Export to XLS */
		[NodePropertyDefinition]
		[DefaultValue(true)]
		[Category("Export")]
		public bool ExportToXLS
		{
			get { return this.GetPropertyValue<bool>("ExportToXLS"); }
			set { this.SetPropertyValue("ExportToXLS", value); }
		}
		
		/* Togle Export to XLSX */
		[NodePropertyDefinition]
		[DefaultValue(true)]
		[Category("Export")]
		public bool ExportToXLSX
		{
			get { return this.GetPropertyValue<bool>("ExportToXLSX"); }
			set { this.SetPropertyValue("ExportToXLSX", value); }
		}

		/* Togle Export to PDF */
		[NodePropertyDefinition]
		[DefaultValue(true)]
		[Category("Export")]
		public bool ExportToPDF
		{
			get { return this.GetPropertyValue<bool>("ExportToPDF"); }
			set { this.SetPropertyValue("ExportToPDF", value); }
		}

		/* Type*/
		[NodePropertyDefinition]
		[Category("Output")]
		public TypeEnum Type
		{
			// Drives map options and ChartType visibility. The value itself goes out by member
			// name.
			get { return this.GetPropertyValue<TypeEnum>("Type"); }
			set { this.SetPropertyValue("Type", value); }
		}

		/* ChartType*/
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Type")]
		[Category("Output")]
		public ChartTypeEnum ChartType
		{
			// Hidden in the grid when the bag's Type is PivotTable, Table or Map. Both generators
			// still write a ChartType value whatever Type is.
			get { return this.GetPropertyValue<ChartTypeEnum>("ChartType"); }
			set { this.SetPropertyValue("ChartType", value); }
		}

		// Configures the chart title for the X and Y axes.
		[NodePropertyDefinition]
		[Category("Output")]
		public string xAxisTitle
		{
			// The markup writes XAxisTitle even when empty, while the abstract form leaves out
			// null or empty titles.
			get { return this.GetPropertyValue<string>("xAxisTitle"); }
			set { this.SetPropertyValue("xAxisTitle", value); }
		}

		// Configures the chart title for the X and Y axes.
		[NodePropertyDefinition]
		[Category("Output")]
		public string yAxisTitle
		{
			get { return this.GetPropertyValue<string>("yAxisTitle"); }
			set { this.SetPropertyValue("yAxisTitle", value); }
		}

		/* PreferredRendererForQueryViewerCharts*/
		[NodePropertyDefinition]
		[Category("Output")]
		public QueryRenderEnum PreferredRendererForQueryViewerCharts
		{
			// The two renderer settings are converted separately, each through the helper that
			// matches its output.
			get { return this.GetPropertyValue<QueryRenderEnum>("PreferredRendererForQueryViewerCharts"); }
			set { this.SetPropertyValue("PreferredRendererForQueryViewerCharts", value); }
		}

		/* PreferredRendererForQueryViewerPivotsAndTables*/
		[NodePropertyDefinition]
		[Category("Output")]
		public QueryRenderEnum PreferredRendererForQueryViewerPivotsAndTables
		{
			get { return this.GetPropertyValue<QueryRenderEnum>("PreferredRendererForQueryViewerPivotsAndTables"); }
			set { this.SetPropertyValue("PreferredRendererForQueryViewerPivotsAndTables", value); }
		}

		/* Paging */
		[NodePropertyDefinition]
		[DefaultValue(true)]  
		[Category("Output")]
		public bool Paging
		{
			get { return this.GetPropertyValue<bool>("Paging"); }
			set { this.SetPropertyValue("Paging", value); }
		}
		
		/* PageSize */
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[DefaultValue("10")]
		[Category("Output")]
		public string PageSize
		{
			// A string checked by MeasureValidResolver, with default "10", written verbatim
			// whether Paging is on or off.
			get { return this.GetPropertyValue<string>("PageSize"); }
			set { this.SetPropertyValue("PageSize", value); }
		}

		[NodePropertyDefinition]
		[Category("Output")]
		public XAxisLabelsEnum XAxisLabels
		{
			// Written through ToString in both outputs.
			get { return this.GetPropertyValue<XAxisLabelsEnum>("XAxisLabels"); }
			set { this.SetPropertyValue("XAxisLabels", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(true)]
		[Category("Output")]
		public bool ShowValues
		{
			// Written as "True" or "False" in both outputs, with default true.
			get { return this.GetPropertyValue<bool>("ShowValues"); }
			set { this.SetPropertyValue("ShowValues", value); }
		}

		[NodePropertyDefinition]
		[Category("Output")]
		public ShowDataLabelsEnum ShowDataLabels
		{
			get { return this.GetPropertyValue<ShowDataLabelsEnum>("ShowDataLabels"); }
			set { this.SetPropertyValue("ShowDataLabels", value); }
		}
        
		/* RememberLayout */
		[NodePropertyDefinition]
		[DefaultValue(true)]
		[Category("State management")]
		public bool RememberLayout
		{
			// Written as "True" or "False" in both outputs, with default true.
			get { return (bool)this.GetPropertyValue<bool>("RememberLayout"); }
			set { this.SetPropertyValue("RememberLayout", value); }
		}

		[DefaultValue(QueryObjectPropertiesObject.MapType_Enum.Continents)]
		[BaseDesignerNodeVisibleResolver("Type")]
		[NodePropertyDefinition]
		[Category("Map options")]
		public QueryObjectPropertiesObject.MapType_Enum MapType
		{
			// The map options are shown in the grid, and added to the abstract form, only when
			// Type is Map. The markup form writes none of them.
			get { return this.GetPropertyValue<QueryObjectPropertiesObject.MapType_Enum>("MapType"); }
			set { this.SetPropertyValue("MapType", value); }
		}

		[DefaultValue(QueryObjectPropertiesObject.Region_Enum.World)]
		[BaseDesignerNodeVisibleResolver("Type")]
		[NodePropertyDefinition]
		[Category("Map options")]
		public QueryObjectPropertiesObject.Region_Enum Region
		{
			// Region decides whether Continent, Country or neither follows it in the abstract
			// arguments.
			get { return this.GetPropertyValue<QueryObjectPropertiesObject.Region_Enum>("Region"); }
			set { this.SetPropertyValue("Region", value); }
		}

		[DefaultValue(QueryObjectPropertiesObject.Country_Enum.id_AR)]
		[BaseDesignerNodeVisibleResolver("Type:Region")]
		[NodePropertyDefinition]
		[Category("Map options")]
		public QueryObjectPropertiesObject.Country_Enum Country
		{
			// Visible only for a Map whose Region is Country. It is sent as the code from
			// GetCountryCode, not as the enum name.
			get { return this.GetPropertyValue<QueryObjectPropertiesObject.Country_Enum>("Country"); }
			set { this.SetPropertyValue("Country", value); }
		}

		[DefaultValue(QueryObjectPropertiesObject.Continent_Enum.SouthAmerica)]
		[BaseDesignerNodeVisibleResolver("Type:Region")]
		[NodePropertyDefinition]
		[Category("Map options")]
		public QueryObjectPropertiesObject.Continent_Enum Continent
		{
			// Visible only for a Map whose Region is Continent, and then sent by member name.
			get { return this.GetPropertyValue<QueryObjectPropertiesObject.Continent_Enum>("Continent"); }
			set { this.SetPropertyValue("Continent", value); }
		}

		#endregion

		#region GetWebForm
		/// <summary>
		/// Every attribute appended by GetUserControlProperties ends with a space, so the tag
		/// always has a space before "/&gt;".
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			return string.Format("<gxQueryViewer {0} />", this.GetUserControlProperties(webFormPart));
		}

		/// <summary>
		/// Builds one attribute list by appending name="value" pairs in a fixed order. Setting
		/// values are inserted as they are, and the order here is the order of attributes in the
		/// tag.
		/// </summary>
		private string GetUserControlProperties(WebFormPart webFormPart)
		{
			StringBuilder properties = new StringBuilder();

			// The control name is resolved from the ControlDef id "QueryViewer", the same id the
			// abstract form uses.
			properties.AppendFormat("ControlName=\"{0}\" ", this.GetControlNameFromId("QueryViewer"));

			properties.AppendFormat("Height=\"{0}\" ", this.Height);
			properties.AppendFormat("Width=\"{0}\" ", this.Width);
			properties.AppendFormat("FontFamily=\"{0}\" ", FontFamily);
			properties.AppendFormat("FontSize=\"{0}\" ", FontSize);
			properties.AppendFormat("FontColor=\"{0}\" ", FontColor.Name);
			properties.AppendFormat("XAxisTitle=\"{0}\" ", this.xAxisTitle);
			properties.AppendFormat("YAxisTitle=\"{0}\" ", this.yAxisTitle);
			properties.AppendFormat("AutoRefreshGroup=\"{0}\" ", this.AutoRefreshGroup);
			properties.AppendFormat("PageSize=\"{0}\" ", this.PageSize);
			properties.AppendFormat("ExportHeader=\"{0}\" ", this.ExportHeader);
			// Each boolean becomes the literal "True" or "False"; for example, ExportToPDF turned
			// off gives ExportToPDF="False".
			properties.AppendFormat("HideMeasuresPropertiesBox=\"{0}\" ", this.HideMeasuresPropertiesBox ? "True" : "False");
			properties.AppendFormat("ExportToPDF=\"{0}\" ", this.ExportToPDF ? "True" : "False");

			properties.AppendFormat("UseCache=\"{0}\" ", UseCache ? "True" : "False");
			properties.AppendFormat("RememberLayout=\"{0}\" ", RememberLayout ? "True" : "False");
			properties.AppendFormat("DisableExpandCollapse=\"{0}\" ", this.DisableExpandCollapse ? "True" : "False");
			properties.AppendFormat("DisableColumnSort=\"{0}\" ", this.DisableColumnSort ? "True" : "False");

			properties.AppendFormat("ShowValues=\"{0}\" ", this.ShowValues ? "True" : "False");
			properties.AppendFormat("AutoResize=\"{0}\" ", this.AutoResize ? "True" : "False");
			properties.AppendFormat("Paging=\"{0}\" ", this.Paging ? "True" : "False");
			properties.AppendFormat("ExportToXML=\"{0}\" ", this.ExportToXML ? "True" : "False");
			properties.AppendFormat("ExportToHTML=\"{0}\" ", this.ExportToHTML ? "True" : "False");
			properties.AppendFormat("ExportToXLS=\"{0}\" ", this.ExportToXLS ? "True" : "False");
			properties.AppendFormat("ExportToXLSX=\"{0}\" ", this.ExportToXLSX ? "True" : "False");
			properties.AppendFormat("ShrinkToFit=\"{0}\" ", ShrinkToFit ? "True" : "False");

			// The query reference is optional. When set but not found in the part's model,
			// ObjectName is left out.
			if (Object != null)
			{
				// The lookup uses webFormPart.Model, and Object is written from the reference text
				// before the null check on the resolved object.
				KBObject queryObject = Object.GetKBObject(webFormPart.Model);
				properties.AppendFormat("Object=\"{0}\" ", Object.ToString());
				if (queryObject != null)
				{
					properties.AppendFormat("ObjectName=\"{0}\" ", queryObject.Name);
				}
			}

			// Event and data attributes bind to page variables: "&amp;" is the escaped ampersand,
			// so the markup reads Axes="&MyViewer_Axes" once parsed. The names come from the
			// VariableDef patterns on the class, for example "{InternalName}_Axes".
			properties.AppendFormat("Axes=\"&amp;{0}\" ", this.GetVariableNameFromId("Axes"));
			properties.AppendFormat("DragAndDropData=\"&amp;{0}\" ", this.GetVariableNameFromId("DragAndDropData"));
			properties.AppendFormat("FilterChangedData=\"&amp;{0}\" ", this.GetVariableNameFromId("FilterChangedData"));
			properties.AppendFormat("ItemClickData=\"&amp;{0}\" ", this.GetVariableNameFromId("ItemClickData"));
			properties.AppendFormat("ItemCollapseData=\"&amp;{0}\" ", this.GetVariableNameFromId("ItemCollapseData"));
			properties.AppendFormat("ItemDoubleClickData=\"&amp;{0}\" ", this.GetVariableNameFromId("ItemDoubleClickData"));
			properties.AppendFormat("ItemExpandData=\"&amp;{0}\" ", this.GetVariableNameFromId("ItemExpandData"));
			properties.AppendFormat("Parameters=\"&amp;{0}\" ", this.GetVariableNameFromId("Parameters"));
			properties.AppendFormat("AllowChangeAxesOrder=\"{0}\" ", this.AllowChangeAxesOrder ? "True" : "False");
			// This is where the stored ExportHeaderSize value is renamed to the ExportHeaderHeight
			// attribute.
			properties.AppendFormat("ExportHeaderHeight=\"{0}\" ", this.ExportHeaderSize);
			properties.AppendFormat("XAxisLabels=\"{0}\" ", this.XAxisLabels.ToString());

			// Chart names in the markup use spaced display text, and the ampersand is escaped as
			// "&amp;" so the attribute stays valid XML. A value not listed adds no ChartType
			// attribute.
			switch (this.ChartType)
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

			// A value outside the four members matches no case and adds no ShowAxesSelectors
			// attribute.
			switch (this.AxesSelectors)
			{
				case AxesSelectorsEnum.OnlyValuesSelector:
					properties.Append("ShowAxesSelectors=\"Values only\" ");
					break;

				case AxesSelectorsEnum.BothSelectors:
					properties.Append("ShowAxesSelectors=\"All\" ");
					break;

				case AxesSelectorsEnum.OnlyFunctionTypeSelector:
					properties.Append("ShowAxesSelectors=\"Indicators only\" ");
					break;

				case AxesSelectorsEnum.NoneSelector:
					properties.Append("ShowAxesSelectors=\"None\" ");
					break;
			}


			// As with the selectors, a value outside the two members adds no ShowDataLabelsIn
			// attribute.
			switch (this.ShowDataLabels)
			{
				case ShowDataLabelsEnum.ColumnsArea:
					properties.Append("ShowDataLabelsIn=\"Columns\" ");
					break;

				case ShowDataLabelsEnum.RowsArea:
					properties.Append("ShowDataLabelsIn=\"Rows\" ");
					break;
			}

			// Type goes out by member name. The renderer attributes go through
			// GetValueForQueryRenderEnumHTML, so AdobeFlashPlayer gives "AdobeFlashPlayer" and
			// anything else gives "JavaScript".
			properties.AppendFormat("Type=\"{0}\" ", this.Type.ToString());
			properties.AppendFormat("PreferredRendererForQueryViewerCharts=\"{0}\" ", this.GetValueForQueryRenderEnumHTML(this.PreferredRendererForQueryViewerCharts));
			properties.AppendFormat("PreferredRendererForQueryViewerPivotsAndTables=\"{0}\" ", this.GetValueForQueryRenderEnumHTML(this.PreferredRendererForQueryViewerPivotsAndTables));

			return properties.ToString();
		}
		#endregion

		#region GetAbstractWebForm

		/// <summary>
		/// Builds the arguments first, then passes them to WebLayoutHelper.UserControl together
		/// with the form designer part's model, the control name and the type name "QueryViewer".
		/// The result of that call is returned unchanged.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			Dictionary<string, object> constructorArgs = GetQueryPropertiesAbstract(webFormPart);
			return WebLayoutHelper.UserControl(this.FormDesignerPart.Model, base.GetControlNameFromId("QueryViewer"), "QueryViewer", constructorArgs);
		}

		/// <summary>
		/// Collects the same settings as the markup into a name-to-value map. Empty titles and an
		/// empty AutoRefreshGroup are left out, AutoResizeType and map options are added, and enums
		/// use member names or short codes. Dictionary.Add throws on a repeated key, so each name
		/// may be added only once. The switches and the Map branch keep to this by adding at most
		/// one value per key.
		/// </summary>
		private Dictionary<string, object> GetQueryPropertiesAbstract(WebFormPart webFormPart)
		{
			Dictionary<string, object> constructorArgs = new Dictionary<string, Object>();
			constructorArgs.Add("Height", Height);
			constructorArgs.Add("Width", Width);
			constructorArgs.Add("FontFamily", FontFamily);
			constructorArgs.Add("FontSize", FontSize);
			constructorArgs.Add("FontColor", FontColor.Name);
			// Null or empty titles are omitted, not passed as empty strings. The markup writes
			// them in either case.
			if (!string.IsNullOrEmpty(xAxisTitle))
			{
				constructorArgs.Add("XAxisTitle", xAxisTitle);
			}
			if (!string.IsNullOrEmpty(yAxisTitle))
			{
				constructorArgs.Add("YAxisTitle", yAxisTitle);
			}
			if (!string.IsNullOrEmpty(AutoRefreshGroup))
			{
				constructorArgs.Add("AutoRefreshGroup", AutoRefreshGroup);
			}
			constructorArgs.Add("PageSize", PageSize);
			constructorArgs.Add("ExportHeader", this.ExportHeader);
			constructorArgs.Add("HideMeasuresPropertiesBox", this.HideMeasuresPropertiesBox ? "True" : "False");
			constructorArgs.Add("ExportToPDF", this.ExportToPDF ? "True" : "False");
			constructorArgs.Add("UseCache", UseCache ? "True" : "False");
			constructorArgs.Add("RememberLayout", RememberLayout ? "True" : "False");
			constructorArgs.Add("DisableExpandCollapse", DisableExpandCollapse ? "True" : "False");
			constructorArgs.Add("DisableColumnSort", DisableColumnSort ? "True" : "False");
			constructorArgs.Add("ShowValues", ShowValues ? "True" : "False");
			constructorArgs.Add("AutoResize", AutoResize ? "True" : "False");
			// Only this form carries AutoResizeType.
			constructorArgs.Add("AutoResizeType", AutoResizeType.ToString());
			constructorArgs.Add("Paging", Paging ? "True" : "False");
			constructorArgs.Add("ExportToXML", ExportToXML ? "True" : "False");
			constructorArgs.Add("ExportToHTML", ExportToHTML ? "True" : "False");
			constructorArgs.Add("ExportToXLS", ExportToXLS ? "True" : "False");
			constructorArgs.Add("ExportToXLSX", ExportToXLSX ? "True" : "False");
			constructorArgs.Add("ShrinkToFit", ShrinkToFit ? "True" : "False");
			constructorArgs.Add("AllowChangeAxesOrder", AllowChangeAxesOrder ? "True" : "False");
			constructorArgs.Add("ExportHeaderHeight", ExportHeaderSize);
			
			// This mirrors the markup path: the Object text is always added when set, and
			// ObjectName only when the reference resolves in the part's model.
			if (this.Object != null)
			{
				KBObject queryObject = this.Object.GetKBObject(webFormPart.Model);
				constructorArgs.Add("Object", this.Object.ToString());
				if (queryObject != null)
				{
					constructorArgs.Add("ObjectName", queryObject.Name);
				}
			}

			// The abstract form takes a plain "&" prefix, while the markup uses "&amp;" because it
			// is XML text.
			constructorArgs.Add("Axes", string.Format("&{0}", this.GetVariableNameFromId("Axes")));
			constructorArgs.Add("DragAndDropData", string.Format("&{0}", this.GetVariableNameFromId("DragAndDropData")));
			constructorArgs.Add("FilterChangedData", string.Format("&{0}", this.GetVariableNameFromId("FilterChangedData")));
			constructorArgs.Add("ItemClickData", string.Format("&{0}", this.GetVariableNameFromId("ItemClickData")));
			constructorArgs.Add("ItemCollapseData", string.Format("&{0}", this.GetVariableNameFromId("ItemCollapseData")));
			constructorArgs.Add("ItemDoubleClickData", string.Format("&{0}", this.GetVariableNameFromId("ItemDoubleClickData")));
			constructorArgs.Add("ItemExpandData", string.Format("&{0}", this.GetVariableNameFromId("ItemExpandData")));
			constructorArgs.Add("Parameters", string.Format("&{0}", this.GetVariableNameFromId("Parameters")));
			// The renderers use the short codes "flash" and "htmlandjs" here, instead of the
			// member names the markup writes.
			constructorArgs.Add("PreferredRendererForQueryViewerCharts", this.GetValueForQueryRenderEnumAbstract(this.PreferredRendererForQueryViewerCharts));
			constructorArgs.Add("PreferredRendererForQueryViewerPivotsAndTables", this.GetValueForQueryRenderEnumAbstract(this.PreferredRendererForQueryViewerPivotsAndTables));
			constructorArgs.Add("XAxisLabels", this.XAxisLabels.ToString());

			// Unlike the markup, most chart values here are the member names without spaces, so
			// StackedColumn3D stays "StackedColumn3D" rather than "Stacked column 3D".
			switch (this.ChartType)
			{
				case ChartTypeEnum.Column:
					constructorArgs.Add("ChartType", "Column");
					break;

				case ChartTypeEnum.Column3D:
					constructorArgs.Add("ChartType", "Column3D");
					break;

				case ChartTypeEnum.StackedColumn:
					constructorArgs.Add("ChartType", "StackedColumn");
					break;

				case ChartTypeEnum.StackedColumn3D:
					constructorArgs.Add("ChartType", "StackedColumn3D");
					break;

				case ChartTypeEnum.Bar:
					constructorArgs.Add("ChartType", "Bar");
					break;

				case ChartTypeEnum.StackedBar:
					constructorArgs.Add("ChartType", "StackedBar");
					break;

				case ChartTypeEnum.Area:
					constructorArgs.Add("ChartType", "Area");
					break;

				case ChartTypeEnum.StackedArea:
					constructorArgs.Add("ChartType", "StackedArea");
					break;

				case ChartTypeEnum.Line:
					constructorArgs.Add("ChartType", "Line");
					break;

				case ChartTypeEnum.Timeline:
					constructorArgs.Add("ChartType", "Timeline");
					break;

				case ChartTypeEnum.Pie:
					constructorArgs.Add("ChartType", "Pie");
					break;

				case ChartTypeEnum.Pie3D:
					constructorArgs.Add("ChartType", "Pie3D");
					break;

				case ChartTypeEnum.Doughnut:
					constructorArgs.Add("ChartType", "Doughnut");
					break;

				case ChartTypeEnum.Funnel:
					constructorArgs.Add("ChartType", "Funnel");
					break;

				case ChartTypeEnum.ColumnLine:
					// Here the ampersand stays escaped as "&amp;" even though the other abstract
					// values are raw, so the stored value is the escaped text.
					constructorArgs.Add("ChartType", "Column &amp; Line");
					break;

				case ChartTypeEnum.Column3DLine:
					constructorArgs.Add("ChartType", "Column 3D &amp; Line");
					break;
			}

			// The abstract form sends selector member names, so NoneSelector is sent as
			// "NoneSelector" where the markup writes "None".
			switch (this.AxesSelectors)
			{
				case AxesSelectorsEnum.BothSelectors:
					constructorArgs.Add("ShowAxesSelectors", "BothSelectors");
					break;

				case AxesSelectorsEnum.OnlyValuesSelector:
					constructorArgs.Add("ShowAxesSelectors", "OnlyValuesSelector");
					break;

				case AxesSelectorsEnum.OnlyFunctionTypeSelector:
					constructorArgs.Add("ShowAxesSelectors", "OnlyFunctionTypeSelector");
					break;

				case AxesSelectorsEnum.NoneSelector:
					constructorArgs.Add("ShowAxesSelectors", "NoneSelector");
					break;
			}

			switch (this.ShowDataLabels)
			{
				case ShowDataLabelsEnum.ColumnsArea:
					constructorArgs.Add("ShowDataLabelsIn", "Columns");
					break;

				case ShowDataLabelsEnum.RowsArea:
					constructorArgs.Add("ShowDataLabelsIn", "Rows");
					break;
			}

			// Type is added after the switches and before the map options, all under distinct
			// keys.
			constructorArgs.Add("Type", this.Type.ToString());

			// For maps, MapType and Region are always added, then Continent when Region is
			// Continent or Country when it is Country. Other regions add neither; for example,
			// Type Map with Region World adds only MapType and Region.
			if (this.Type == TypeEnum.Map)
			{
				constructorArgs.Add("MapType", this.MapType.ToString());
				constructorArgs.Add("Region", this.Region.ToString());
				if (this.Region == QueryObjectPropertiesObject.Region_Enum.Continent)
				{
					constructorArgs.Add("Continent", this.Continent.ToString());
				}
				else if (this.Region == QueryObjectPropertiesObject.Region_Enum.Country)
				{
					// GetCountryCode returns null when no constant matches, in which case the
					// Country key is still added, with a null value.
					constructorArgs.Add("Country", this.GetCountryCode(this.Country));
				}
			}

			return constructorArgs;
		}

		/// <summary>
		/// Uses reflection to find the public static constant on Country_Values whose field name
		/// equals the enum member's name, then returns its text with every "id_" removed. Only
		/// literal fields qualify, so static readonly fields are skipped, and no match gives null.
		/// A constant whose text is "id_XX" would yield "XX". Cast&lt;string&gt; throws if the
		/// matching constant is not a string.
		/// </summary>
		private string GetCountryCode(QueryObjectPropertiesObject.Country_Enum countryEnum)
		{
			string stringValue = typeof(QueryObjectPropertiesObject.Country_Values).GetFields(BindingFlags.Static | BindingFlags.Public)
			   .Where(x => x.IsLiteral && !x.IsInitOnly && x.Name == countryEnum.ToString())
			   .Select(x => x.GetValue(null))
			   .Cast<string>()
			   .FirstOrDefault();
			// The null check covers the case where no field name equals the member name.
			if(stringValue != null)
			{
				return stringValue.Replace("id_", "");
			}
			return null;
		}

		/// <summary>
		/// Gives the abstract form's short renderer code. The JavaScript case shares the default,
		/// so any value not equal to AdobeFlashPlayer gives "htmlandjs".
		/// </summary>
		private string GetValueForQueryRenderEnumAbstract(QueryRenderEnum render)
		{
			switch (render)
			{
				case QueryRenderEnum.AdobeFlashPlayer:
					return "flash";


				case QueryRenderEnum.JavaScript:
				default:
					return "htmlandjs";

			}
		}

		/// <summary>
		/// The markup counterpart of the helper above: it returns the member-name text, and any
		/// value other than AdobeFlashPlayer gives "JavaScript".
		/// </summary>
		private string GetValueForQueryRenderEnumHTML(QueryRenderEnum render)
		{
			switch (render)
			{
				case QueryRenderEnum.AdobeFlashPlayer:
					return "AdobeFlashPlayer";

				case QueryRenderEnum.JavaScript:
				default:
					return "JavaScript";

			}
		}
		#endregion

		#region IVariablesGenerator Members

		/// <summary>
		/// An iterator, so nothing runs until the caller enumerates it. Each step creates a new
		/// Variable in the web panel's variable collection, lets DataType.ParseInto type it from a
		/// type name against the panel's model, and yields it under an id from the class's
		/// VariableDef list. Ten variables are yielded, one for each VariableDef.
		/// </summary>
		IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varPart)
		{
			// The variables part's object is cast to WebPanel. Every variable below is created in
			// that panel's collection and parsed against its model.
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

			variable = new Variable(webPanel.Variables);
			// Axis and Parameter are typed from the dotted names QueryViewerAxes.Axis and
			// QueryViewerParameters.Parameter rather than from the collection names. Neither is
			// bound to an attribute in either form output.
			DataType.ParseInto(webPanel.Model, "QueryViewerAxes.Axis", variable);
			yield return new FormVariable(variable, "Axis");

			variable = new Variable(webPanel.Variables);
			DataType.ParseInto(webPanel.Model, "QueryViewerParameters", variable);
			yield return new FormVariable(variable, "Parameters");

			variable = new Variable(webPanel.Variables);
			DataType.ParseInto(webPanel.Model, "QueryViewerParameters.Parameter", variable);
			yield return new FormVariable(variable, "Parameter");
		}
		#endregion

		#region Visible Resolver

		/// <summary>
		/// Checks if a given property of this element is visible or not.
		/// </summary>
		/// <param name="propertyName">The property name.</param>
		/// <param name="propertyBag">The property bag that owns the property.</param>
		/// <returns>True if the property should be shown, false if not.</returns>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Names that are not listed fall to the default and are shown. Height, Width and
			// ChartType read Type or AutoResizeType from the passed bag, while AutoResize and the
			// map checks read this node's own values.
			switch (propertyName)
			{
				case "Height":
					// Height stays visible when AutoResize is off, or when the resize type is
					// Horizontal. For example, AutoResize on with Vertical hides Height and keeps
					// Width.
					return !AutoResize || QueryViewerAutoResizeTypeProperty.Instance.GetValue(propertyBag) == QueryViewerAutoResizeType.Horizontal;
				case "Width":
					// This is the mirror of Height: Width stays visible when AutoResize is off or
					// the resize type is Vertical.
					return !AutoResize || QueryViewerAutoResizeTypeProperty.Instance.GetValue(propertyBag) == QueryViewerAutoResizeType.Vertical;
				case "ChartType":
					{
						// Type is read three times from the bag, and ChartType ends up shown only
						// when Type is Grid or Chart, the two members not excluded here.
						return propertyBag.GetPropertyValue<TypeEnum>("Type") != TypeEnum.PivotTable && propertyBag.GetPropertyValue<TypeEnum>("Type") != TypeEnum.Table && propertyBag.GetPropertyValue<TypeEnum>("Type") != TypeEnum.Map;
					}
				case "Region":
					{
						// Region and MapType share this rule and appear only for maps.
						return this.Type == TypeEnum.Map;
					}
				case "Continent":
					{
						// Continent needs both conditions, so a Map set to the World region shows
						// neither Continent nor Country.
						return this.Type == TypeEnum.Map && this.Region == QueryObjectPropertiesObject.Region_Enum.Continent;
					}
				case "Country":
					{
						return this.Type == TypeEnum.Map && this.Region == QueryObjectPropertiesObject.Region_Enum.Country;
					}
				case "MapType":
					{
						return this.Type == TypeEnum.Map;
					}
				default:
					return true;
			}
		}

		#endregion

		public override int GetHelpPageId()
		{
			// Returns a fixed value that does not depend on any setting of the node.
			return 20183;
		}
	}
}
