/*
 * Defines a designer node that lets a web panel host a query viewer control and turns its settings
 * into generated output. Each setting lives in the node's property bag under a key spelled like
 * its property, read and written through GetPropertyValue and SetPropertyValue. GetWebForm wraps
 * the attribute string from GetUserControlProperties in a self-closing gxQueryViewer tag, while
 * GetAbstractWebForm hands a key/value dictionary of the same settings to
 * WebLayoutHelper.UserControl. The variables generator yields ten typed variables whose keys match
 * the VariableDef attributes on the class, and the event-data entries in both outputs point at
 * those variables through the Id constants of the nested classes. IsVisibleProperty hides
 * ChartType when the output is a table or pivot table.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UI.Editors;
using Artech.GXplorer.Common.Objects;
using System.Xml.Serialization;
using Artech.Genexus.Common.Parts;
using LanviRa.Resources;
using System.ComponentModel;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Types;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using System.Drawing;
using System.Security;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects.Patterns;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("QueryViewer", false, "LanviRa.Resources.Icons, QueryViewer", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	[ControlDef("QueryViewer", ControlType_Enum.QueryViewer, ControlVisibilityType_Enum.Parent, "QueryViewer_{InternalName}", false)]
	[VariableDefAttribute("ItemDoubleClickData", VariableVisibilityType_Enum.Private, "{InternalName}_ItemDoubleClickData")]
	[VariableDefAttribute("Axes", VariableVisibilityType_Enum.Private, "{InternalName}_Axes")]
	[VariableDefAttribute("ItemCollapseData", VariableVisibilityType_Enum.Private, "{InternalName}_ItemCollapseData")]
	[VariableDefAttribute("ItemClickData", VariableVisibilityType_Enum.Private, "{InternalName}_ItemClickData")]
	[VariableDefAttribute("Parameter", VariableVisibilityType_Enum.Private, "{InternalName}_Parameter")]
	[VariableDefAttribute("Parameters", VariableVisibilityType_Enum.Private, "{InternalName}_Parameters")]
	[VariableDefAttribute("Axis", VariableVisibilityType_Enum.Private, "{InternalName}_Axis")]
	[VariableDefAttribute("FilterChangedData", VariableVisibilityType_Enum.Private, "{InternalName}_FilterChangedData")]
	[VariableDefAttribute("DragAndDropData", VariableVisibilityType_Enum.Private, "{InternalName}_DragAndDropData")]
	[VariableDefAttribute("ItemExpandData", VariableVisibilityType_Enum.Private, "{InternalName}_ItemExpandData")]
	public partial class QueryViewerNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, INodeIsVisibleProperty
	{
		// Shows the internal name as the caption once one is set; a null or empty name falls back
		// to the base caption.
		public override string InternalCaption
		{
			get
			{
				return String.IsNullOrEmpty(InternalName) ?
					base.InternalCaption :
					InternalName;
			}
		}

		#region Properties
		// Every property in this region stores its value in the property bag under a key spelled
		// exactly like the property, so renaming one means changing both the property name and its
		// key string together. AutoRefreshGroup is escaped in the tag and left out of the abstract
		// dictionary when empty.
		[DefaultValue("")]
		[Category("General")]
		[NodePropertyDefinition]
		public string AutoRefreshGroup { get { return GetPropertyValue<string>("AutoRefreshGroup"); } set { SetPropertyValue("AutoRefreshGroup", value); } }

		// Its settings attribute limits the reference to query objects. Both generators write it
		// only when it is not null, and add ObjectName only when the reference resolves to a KB
		// object in the model.
		[KBObjectReferenceSettings(typeof(QueryObject))]
		[Category("Data Bindings")]
		[NodePropertyDefinition]
		[DefaultValue("")]
		public KBObjectReference Object { get { return GetPropertyValue<KBObjectReference>("Object"); } set { SetPropertyValue("Object", value); } }

		[Category("Data Bindings")]
		[NodePropertyDefinition]
		[DefaultValue("false")]
		public bool UseCache { get { return GetPropertyValue<bool>("UseCache"); } set { SetPropertyValue("UseCache", value); } }

		[DefaultValue("false")]
		[Category("Appearance")]
		[NodePropertyDefinition]
		public bool ShrinkToFit { get { return GetPropertyValue<bool>("ShrinkToFit"); } set { SetPropertyValue("ShrinkToFit", value); } }

		[DefaultValue("false")]
		[Category("Appearance")]
		[NodePropertyDefinition]
		public bool AutoResize { get { return GetPropertyValue<bool>("AutoResize"); } set { SetPropertyValue("AutoResize", value); } }

		// Width, Height, FontSize, ExportHeaderSize and PageSize are strings checked by
		// MeasureValidResolver, and both generators copy them out as they stand, without escaping;
		// with the defaults the tag carries Height="470" Width="580".
		[Category("Appearance")]
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[DefaultValue("580")]
		public string Width { get { return GetPropertyValue<string>("Width"); } set { SetPropertyValue("Width", value); } }

		[Category("Appearance")]
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[DefaultValue("470")]
		public string Height { get { return GetPropertyValue<string>("Height"); } set { SetPropertyValue("Height", value); } }

		[DefaultValue("false")]
		[Category("Appearance")]
		[NodePropertyDefinition]
		public bool HideMeasuresPropertiesBox { get { return GetPropertyValue<bool>("HideMeasuresPropertiesBox"); } set { SetPropertyValue("HideMeasuresPropertiesBox", value); } }

		// Has no DefaultValue attribute; each generator translates it through its own switch, and
		// a value matched by no case adds no ShowAxesSelectors entry at all.
		[Category("Appearance")]
		[NodePropertyDefinition]
		public AxesSelectorsEnum AxesSelectors { get { return GetPropertyValue<AxesSelectorsEnum>("AxesSelectors"); } set { SetPropertyValue("AxesSelectors", value); } }

		[Category("Appearance")]
		[DefaultValue("false")]
		[NodePropertyDefinition]
		public bool DisableExpandCollapse { get { return GetPropertyValue<bool>("DisableExpandCollapse"); } set { SetPropertyValue("DisableExpandCollapse", value); } }

		[Category("Appearance")]
		[DefaultValue("false")]
		[NodePropertyDefinition]
		public bool AllowChangeAxesOrder { get { return GetPropertyValue<bool>("AllowChangeAxesOrder"); } set { SetPropertyValue("AllowChangeAxesOrder", value); } }

		[Category("Appearance")]
		[DefaultValue("false")]
		[NodePropertyDefinition]
		public bool DisableColumnSort { get { return GetPropertyValue<bool>("DisableColumnSort"); } set { SetPropertyValue("DisableColumnSort", value); } }

		[Category("Appearance/Font")]
		[DefaultValue("Verdana")]
		[NodePropertyDefinition]
		public string FontFamily { get { return GetPropertyValue<string>("FontFamily"); } set { SetPropertyValue("FontFamily", value); } }

		[Category("Appearance/Font")]
		[DefaultValue("11")]
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		public string FontSize { get { return GetPropertyValue<string>("FontSize"); } set { SetPropertyValue("FontSize", value); } }

		// Both outputs use Color.Name, so a named color such as the default Black appears as
		// Black, while a color built from ARGB values appears as its hexadecimal ARGB text.
		[Category("Appearance/Font")]
		[DefaultValue("Black")]
		[NodePropertyDefinition]
		public Color FontColor { get { return GetPropertyValue<Color>("FontColor"); } set { SetPropertyValue("FontColor", value); } }

		[Category("Export")]
		[DefaultValue("")]
		[NodePropertyDefinition]
		public string ExportHeader { get { return GetPropertyValue<string>("ExportHeader"); } set { SetPropertyValue("ExportHeader", value); } }

		// Stored as ExportHeaderSize but emitted under the key ExportHeaderHeight in both the tag
		// and the dictionary.
		[Category("Export")]
		[DefaultValue("0")]
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		public string ExportHeaderSize { get { return GetPropertyValue<string>("ExportHeaderSize"); } set { SetPropertyValue("ExportHeaderSize", value); } }
		
		// The five export flags default to true and reach both outputs as the text True or False.
		[Category("Export")]
		[DefaultValue(true)]
		[NodePropertyDefinition]
		public bool ExportToXML { get { return GetPropertyValue<bool>("ExportToXML"); } set { SetPropertyValue("ExportToXML", value); } }

		[Category("Export")]
		[DefaultValue(true)]
		[NodePropertyDefinition]
		public bool ExportToHTML { get { return GetPropertyValue<bool>("ExportToHTML"); } set { SetPropertyValue("ExportToHTML", value); } }

		[Category("Export")]
		[DefaultValue(true)]
		[NodePropertyDefinition]
		public bool ExportToXLS { get { return GetPropertyValue<bool>("ExportToXLS"); } set { SetPropertyValue("ExportToXLS", value); } }

		[Category("Export")]
		[DefaultValue(true)]
		[NodePropertyDefinition]
		public bool ExportToXLSX { get { return GetPropertyValue<bool>("ExportToXLSX"); } set { SetPropertyValue("ExportToXLSX", value); } }

		[Category("Export")]
		[DefaultValue(true)]
		[NodePropertyDefinition]
		public bool ExportToPDF { get { return GetPropertyValue<bool>("ExportToPDF"); } set { SetPropertyValue("ExportToPDF", value); } }

		// Selects the output kind; both generators emit its enum member name, and
		// IsVisibleProperty reads it back to decide whether ChartType is shown.
		[Category("Output")]
		[NodePropertyDefinition]
		public TypeEnum Type { get { return GetPropertyValue<TypeEnum>("Type"); } set { SetPropertyValue("Type", value); } }

		// Visibility is re-evaluated when Type changes; IsVisibleProperty hides it for PivotTable
		// and Table outputs, but both generators still emit its value whatever Type is.
		[Category("Output")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Type")]
		public ChartTypeEnum ChartType { get { return GetPropertyValue<ChartTypeEnum>("ChartType"); } set { SetPropertyValue("ChartType", value); } }

		// The lower-case names here are also the property bag keys, while the emitted keys are
		// XAxisTitle and YAxisTitle.
		[Category("Output")]
		[NodePropertyDefinition]
		public string xAxisTitle { get { return GetPropertyValue<string>("xAxisTitle"); } set { SetPropertyValue("xAxisTitle", value); } }

		[Category("Output")]
		[NodePropertyDefinition]
		public string yAxisTitle { get { return GetPropertyValue<string>("yAxisTitle"); } set { SetPropertyValue("yAxisTitle", value); } }

		// The two renderer preferences go through GetValueForQueryRenderEnumHTML for the tag and
		// GetValueForQueryRenderEnumAbstract for the dictionary, which spell the same choice
		// differently.
		[Category("Output")]
		[NodePropertyDefinition]
		public QueryRenderEnum PreferredRendererForQueryViewerCharts { get { return GetPropertyValue<QueryRenderEnum>("PreferredRendererForQueryViewerCharts"); } set { SetPropertyValue("PreferredRendererForQueryViewerCharts", value); } }

		[Category("Output")]
		[NodePropertyDefinition]
		public QueryRenderEnum PreferredRendererForQueryViewerPivotsAndTables { get { return GetPropertyValue<QueryRenderEnum>("PreferredRendererForQueryViewerPivotsAndTables"); } set { SetPropertyValue("PreferredRendererForQueryViewerPivotsAndTables", value); } }

		// PageSize is emitted even when Paging is False.
		[Category("Output")]
		[NodePropertyDefinition]
		[DefaultValue(true)]
		public bool Paging { get { return GetPropertyValue<bool>("Paging"); } set { SetPropertyValue("Paging", value); } }

		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[DefaultValue("10")]
		[Category("Output")]
		public string PageSize { get { return GetPropertyValue<string>("PageSize"); } set { SetPropertyValue("PageSize", value); } }

		// Emitted with ToString, so both outputs carry the enum member name.
		[Category("Output")]
		[NodePropertyDefinition]
		public XAxisLabelsEnum XAxisLabels { get { return GetPropertyValue<XAxisLabelsEnum>("XAxisLabels"); } set { SetPropertyValue("XAxisLabels", value); } }
		
		[Category("Output")]
		[NodePropertyDefinition]
		[DefaultValue(true)]
		public bool ShowValues { get { return GetPropertyValue<bool>("ShowValues"); } set { SetPropertyValue("ShowValues", value); } }

		// Only ColumnsArea and RowsArea produce a ShowDataLabelsIn entry; any other value leaves
		// the key out.
		[Category("Output")]
		[NodePropertyDefinition]
		public ShowDataLabelsEnum ShowDataLabels { get { return GetPropertyValue<ShowDataLabelsEnum>("ShowDataLabels"); } set { SetPropertyValue("ShowDataLabels", value); } }

		[Category("State management")]
		[NodePropertyDefinition]
		[DefaultValue(true)]
		public bool RememberLayout { get { return GetPropertyValue<bool>("RememberLayout"); } set { SetPropertyValue("RememberLayout", value); } }

		#endregion

		#region Generator interfaces

		// Produces the markup for the control as a single self-closing gxQueryViewer tag; every
		// attribute, including the event-data variable references, comes from
		// GetUserControlProperties.
		public string GetWebForm(WebFormPart webFormPart)
		{
			return String.Format("<gxQueryViewer {0} />", GetUserControlProperties(webFormPart));
		}

		// Builds the attribute list for the gxQueryViewer tag. Every entry ends in a space, so the
		// pieces can be appended in any order, and the trailing space is harmless inside the
		// self-closing tag. The titles, refresh group and export header are escaped for use
		// inside an attribute.
		private string GetUserControlProperties(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			//Definition
			sb.AppendFormat("ControlName=\"{0}\" ", GetControlNameFromId(QueryViewerControl.Id));
			sb.AppendFormat("Height=\"{0}\" ", Height);
			sb.AppendFormat("Width=\"{0}\" ", Width);
			sb.AppendFormat("FontFamily=\"{0}\" ", FontFamily);
			sb.AppendFormat("FontSize=\"{0}\" ", FontSize);
			sb.AppendFormat("FontColor=\"{0}\" ", FontColor.Name);
			// SecurityElement.Escape turns quotes, ampersands and angle brackets into entities, so
			// a title like A&B becomes A&amp;B and cannot end the attribute early; a null title
			// comes back null, and AppendFormat writes it as an empty value.
			sb.AppendFormat("XAxisTitle=\"{0}\" ", SecurityElement.Escape(xAxisTitle));
			sb.AppendFormat("YAxisTitle=\"{0}\" ", SecurityElement.Escape(yAxisTitle));
			sb.AppendFormat("AutoRefreshGroup=\"{0}\" ", SecurityElement.Escape(AutoRefreshGroup));
			sb.AppendFormat("PageSize=\"{0}\" ", PageSize);
			sb.AppendFormat("ExportHeader=\"{0}\" ", SecurityElement.Escape(ExportHeader));
			// Each boolean becomes the literal text True or False; the abstract dictionary uses
			// the same spellings.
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

			// The Object attribute is written even when the reference cannot be resolved; only
			// ObjectName depends on GetKBObject finding the query in the web form part's model, so
			// an unresolved reference yields Object without ObjectName.
			if (Object != null)
			{
				KBObject query = Object.GetKBObject(webFormPart.Model);
				sb.AppendFormat("Object=\"{0}\" ", Object.ToString());
				if (query != null)
					sb.AppendFormat("ObjectName=\"{0}\" ", query.Name);
			}

			//Actions
			sb.AppendFormat("Axes=\"&amp;{0}\" ", GetVariableNameFromId(AxesOutputAction.Id));
			// Each event-data attribute holds an ampersand, written as the entity &amp; because it
			// sits inside markup, followed by the variable name looked up from an Id constant;
			// those Ids equal the keys of the VariableDef attributes and of the variables yielded
			// by GetVariables.
			sb.AppendFormat("DragAndDropData=\"&amp;{0}\" ", GetVariableNameFromId(DragAndDropDataOutputAction.Id));
			sb.AppendFormat("FilterChangedData=\"&amp;{0}\" ", GetVariableNameFromId(FilterChangedDataOutputAction.Id));
			sb.AppendFormat("ItemClickData=\"&amp;{0}\" ", GetVariableNameFromId(ItemClickDataOutputAction.Id));
			sb.AppendFormat("ItemCollapseData=\"&amp;{0}\" ", GetVariableNameFromId(ItemCollapseDataOutputAction.Id));
			sb.AppendFormat("ItemDoubleClickData=\"&amp;{0}\" ", GetVariableNameFromId(ItemDoubleClickDataOutputAction.Id));
			sb.AppendFormat("ItemExpandData=\"&amp;{0}\" ", GetVariableNameFromId(ItemExpandDataOutputAction.Id));
			sb.AppendFormat("Parameters=\"&amp;{0}\" ", GetVariableNameFromId(ParametersOutputAction.Id));
			sb.AppendFormat("AllowChangeAxesOrder=\"{0}\" ", AllowChangeAxesOrder ? "True" : "False");
			sb.AppendFormat("ExportHeaderHeight=\"{0}\" ", ExportHeaderSize);
			sb.AppendFormat("XAxisLabels=\"{0}\" ", XAxisLabels.ToString());

			// Translates the chart type into the display text the tag uses, with spaces between
			// words; the two combined types write &amp; so the ampersand stays valid inside the
			// attribute. A value matched by no case writes no ChartType attribute.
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
					sb.Append("ChartType=\"Column &amp; Line\" ");
					break;
				case ChartTypeEnum.Column3DLine:
					sb.Append("ChartType=\"Column 3D &amp; Line\" ");
					break;
			}
			// Maps the selector choice to the tag's wording: BothSelectors becomes All and
			// OnlyFunctionTypeSelector becomes Indicators only.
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
			switch (ShowDataLabels)
			{
				case ShowDataLabelsEnum.ColumnsArea:
					sb.Append("ShowDataLabelsIn=\"Columns\" ");
					break;
				case ShowDataLabelsEnum.RowsArea:
					sb.Append("ShowDataLabelsIn=\"Rows\" ");
					break;
			}
			// Type goes out by enum name, unlike ChartType and AxesSelectors, which are translated
			// above.
			sb.AppendFormat("Type=\"{0}\" ", Type.ToString());
			sb.AppendFormat("PreferredRendererForQueryViewerCharts=\"{0}\" ", GetValueForQueryRenderEnumHTML(PreferredRendererForQueryViewerCharts));
			sb.AppendFormat("PreferredRendererForQueryViewerPivotsAndTables=\"{0}\" ", GetValueForQueryRenderEnumHTML(PreferredRendererForQueryViewerPivotsAndTables));
			
			// The result ends with a space, which GetWebForm places just before the closing slash.
			return sb.ToString();
		}

		// Builds the same control for the abstract layout, passing a dictionary of raw values to
		// WebLayoutHelper.UserControl under the control name from the QueryViewer Id. The helper
		// receives the model of FormDesignerPart, while the query reference inside the dictionary
		// is resolved against the model of webFormPart.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			Dictionary<string, object> properties = GetQueryPropertiesAbstract(webFormPart);
			return WebLayoutHelper.UserControl(FormDesignerPart.Model, GetControlNameFromId(QueryViewerControl.Id), "QueryViewer", properties);
		}

		// Mirrors GetUserControlProperties but keeps values unescaped and spells some enums
		// differently. Dictionary.Add throws on a repeated key, so each key may be added only
		// once; every switch below adds its key in a single case.
		private Dictionary<string, object> GetQueryPropertiesAbstract(WebFormPart webFormPart)
		{
			Dictionary<string, object> properties = new Dictionary<string, object>();

			properties.Add("Height", Height);
			properties.Add("Width", Width);
			properties.Add("FontFamily", FontFamily);
			properties.Add("FontSize", FontSize);
			properties.Add("FontColor", FontColor.Name);
			// Unlike the tag, which always writes these three attributes, the dictionary omits the
			// titles and refresh group when they are null or empty.
			if (!String.IsNullOrEmpty(xAxisTitle))
				properties.Add("XAxisTitle", xAxisTitle);
			if (!String.IsNullOrEmpty(yAxisTitle))
				properties.Add("YAxisTitle", yAxisTitle);
			if (!String.IsNullOrEmpty(AutoRefreshGroup))
				properties.Add("AutoRefreshGroup", AutoRefreshGroup);
			
			properties.Add("PageSize", PageSize);
			// ExportHeader is added even when empty or null, and it is not escaped here.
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
				KBObject query = Object.GetKBObject(webFormPart.Model);
				properties.Add("Object", Object.ToString());
				if (query != null)
					properties.Add("ObjectName", query.Name);
			}

			//Actions
			properties.Add("Axes", String.Format("&{0}", GetVariableNameFromId(AxesOutputAction.Id)));
			// The variable references here use a bare ampersand, since the dictionary holds plain
			// values rather than markup text.
			properties.Add("DragAndDropData", String.Format("&{0}", GetVariableNameFromId(DragAndDropDataOutputAction.Id)));
			properties.Add("FilterChangedData", String.Format("&{0}", GetVariableNameFromId(FilterChangedDataOutputAction.Id)));
			properties.Add("ItemClickData", String.Format("&{0}", GetVariableNameFromId(ItemClickDataOutputAction.Id)));
			properties.Add("ItemCollapseData", String.Format("&{0}", GetVariableNameFromId(ItemCollapseDataOutputAction.Id)));
			properties.Add("ItemDoubleClickData", String.Format("&{0}", GetVariableNameFromId(ItemDoubleClickDataOutputAction.Id)));
			properties.Add("ItemExpandData", String.Format("&{0}", GetVariableNameFromId(ItemExpandDataOutputAction.Id)));
			properties.Add("Parameters", String.Format("&{0}", GetVariableNameFromId(ParametersOutputAction.Id)));
			properties.Add("PreferredRendererForQueryViewerCharts", GetValueForQueryRenderEnumAbstract(PreferredRendererForQueryViewerCharts));
			properties.Add("PreferredRendererForQueryViewerPivotsAndTables", GetValueForQueryRenderEnumAbstract(PreferredRendererForQueryViewerPivotsAndTables));
			properties.Add("XAxisLabels", XAxisLabels.ToString());

			// Abstract chart type values are the enum member names without spaces, such as
			// Column3DLine where the tag has Column 3D &amp; Line.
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
			// The abstract form uses the enum member names, for example OnlyValuesSelector where
			// the tag writes Values only.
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
			// Same two mappings as in the tag; any other value adds no ShowDataLabelsIn key.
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

			return properties;
		}

		// Maps a renderer choice to the short value used by the abstract form: AdobeFlashPlayer
		// gives flash, and JavaScript or any unlisted value gives htmlandjs.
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

		// Tag counterpart of GetValueForQueryRenderEnumAbstract: AdobeFlashPlayer gives
		// AdobeFlashPlayer, and JavaScript or any other value falls through to JavaScript.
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

		// Iterator that yields the ten variables named by the VariableDef attributes. Each one is
		// created in the web panel's variable collection, given a data type parsed from a type
		// name, and tagged with the key the attributes use. None of this runs until the caller
		// enumerates the result.
		IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varParts)
		{
			// Expects the variables part to belong to a WebPanel, whose Variables collection and
			// Model every block below uses.
			WebPanel thisObject = varParts.KBObject as WebPanel;
			{
				// Each block follows the same steps: create the variable in the panel's
				// collection, let DataType.ParseInto set its type from the name string, and wrap
				// it with the key that matches a VariableDef attribute.
				Variable variableDragAndDropData = new Variable(thisObject.Variables);
				DataType.ParseInto(thisObject.Model, "QueryViewerDragAndDropData", variableDragAndDropData);
				yield return new FormVariable(variableDragAndDropData, "DragAndDropData");
			}
			{
				Variable variableItemExpandData = new Variable(thisObject.Variables);
				DataType.ParseInto(thisObject.Model, "QueryViewerItemExpandData", variableItemExpandData);
				yield return new FormVariable(variableItemExpandData, "ItemExpandData");
			}
			{
				Variable variableItemCollapseData = new Variable(thisObject.Variables);
				DataType.ParseInto(thisObject.Model, "QueryViewerItemCollapseData", variableItemCollapseData);
				yield return new FormVariable(variableItemCollapseData, "ItemCollapseData");
			}
			{
				Variable variableFilterChangedData = new Variable(thisObject.Variables);
				DataType.ParseInto(thisObject.Model, "QueryViewerFilterChangedData", variableFilterChangedData);
				yield return new FormVariable(variableFilterChangedData, "FilterChangedData");
			}
			{
				Variable variableItemClickData = new Variable(thisObject.Variables);
				DataType.ParseInto(thisObject.Model, "QueryViewerItemClickData", variableItemClickData);
				yield return new FormVariable(variableItemClickData, "ItemClickData");
			}
			{
				Variable variableItemDoubleClickData = new Variable(thisObject.Variables);
				DataType.ParseInto(thisObject.Model, "QueryViewerItemDoubleClickData", variableItemDoubleClickData);
				yield return new FormVariable(variableItemDoubleClickData, "ItemDoubleClickData");
			}
			{
				Variable variableAxes = new Variable(thisObject.Variables);
				DataType.ParseInto(thisObject.Model, "QueryViewerAxes", variableAxes);
				yield return new FormVariable(variableAxes, "Axes");
			}
			{
				// Axis and Parameter take dotted type names and, unlike the other eight, have no
				// Id class and no attribute in either generated form.
				Variable variableAxis = new Variable(thisObject.Variables);
				DataType.ParseInto(thisObject.Model, "QueryViewerAxes.Axis", variableAxis);
				yield return new FormVariable(variableAxis, "Axis");
			}
			{
				Variable variableParameters = new Variable(thisObject.Variables);
				DataType.ParseInto(thisObject.Model, "QueryViewerParameters", variableParameters);
				yield return new FormVariable(variableParameters, "Parameters");
			}
			{
				Variable variableParameter = new Variable(thisObject.Variables);
				DataType.ParseInto(thisObject.Model, "QueryViewerParameters.Parameter", variableParameter);
				yield return new FormVariable(variableParameter, "Parameter");
			}
		}

		#endregion

		#region INodeIsVisibleProperty Members

		// Reads Type from the property bag passed in, not from this node, so visibility follows
		// the values being edited. ChartType is hidden when Type is PivotTable or Table; every
		// other property, and ChartType under any other Type, stays visible.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "ChartType" &&
				(propertyBag.GetPropertyValue<TypeEnum>("Type") == TypeEnum.PivotTable ||
				propertyBag.GetPropertyValue<TypeEnum>("Type") == TypeEnum.Table)
				)
				return false;
			return true;
		}

		#endregion

		#region BaseDesignerNode members

		// Returns a fixed help page identifier for this node.
		public override int GetHelpPageId()
		{
			return 20183;
		}
		#endregion
		// Id constants used to look up the control and variable names; each value matches a name
		// in the ControlDef or VariableDef attributes on the class.
		private sealed class QueryViewerControl { public const string Id = "QueryViewer"; };
		// The eight OutputAction classes cover the event-data variables referenced in the tag and
		// the dictionary; Axis and Parameter have none.
		private sealed class ParametersOutputAction { public const string Id = "Parameters"; };
		private sealed class AxesOutputAction { public const string Id = "Axes"; };
		private sealed class ItemClickDataOutputAction { public const string Id = "ItemClickData"; };
		private sealed class ItemDoubleClickDataOutputAction { public const string Id = "ItemDoubleClickData"; };
		private sealed class ItemExpandDataOutputAction { public const string Id = "ItemExpandData"; };
		private sealed class ItemCollapseDataOutputAction { public const string Id = "ItemCollapseData"; };
		private sealed class FilterChangedDataOutputAction { public const string Id = "FilterChangedData"; };
		private sealed class DragAndDropDataOutputAction { public const string Id = "DragAndDropData"; };
	}
}
