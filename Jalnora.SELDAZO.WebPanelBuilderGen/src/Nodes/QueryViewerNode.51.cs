/*
 * Defines the designer node for a query viewer control on a web panel. It keeps the control's
 * settings in a property bag, declares the control and its event-data variables through class
 * attributes, and turns the settings into markup. GetWebForm wraps the attribute string built by
 * GetUserControlProperties in a gxQueryViewer tag, while GetAbstractWebForm passes the key/value
 * dictionary from GetQueryPropertiesAbstract to WebLayoutHelper.UserControl; the two outputs spell
 * several values differently. Both outputs bind event-data properties to variables named from the
 * InternalName templates, and GetVariables supplies typed definitions for those same variable ids.
 * IsVisibleProperty hides ChartType when the output type is a pivot table or a table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.Types;
using Artech.GXplorer.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The ids declared here are the same strings passed to GetControlNameFromId and
	// GetVariableNameFromId and yielded by GetVariables. The templates expand with InternalName,
	// so InternalName "QV1" gives the control name "QueryViewer_QV1" and variables such as
	// "QV1_ItemClickData".
	[ControlDefAttribute("QueryViewer", ControlType_Enum.MMUserControl, ControlVisibilityType_Enum.ForEvents, "QueryViewer_{InternalName}")]
	[VariableDefAttribute("FilterChangedData", VariableVisibilityType_Enum.Always, "{InternalName}_FilterChangedData")]
	[VariableDefAttribute("ItemClickData", VariableVisibilityType_Enum.Always, "{InternalName}_ItemClickData")]
	[VariableDefAttribute("ItemDoubleClickData", VariableVisibilityType_Enum.Always, "{InternalName}_ItemDoubleClickData")]
	[VariableDefAttribute("AggregationChangedData", VariableVisibilityType_Enum.Always, "{InternalName}_AggregationChangedData")]
	[VariableDefAttribute("ItemCollapseData", VariableVisibilityType_Enum.Always, "{InternalName}_ItemCollapseData")]
	[VariableDefAttribute("ItemExpandData", VariableVisibilityType_Enum.Always, "{InternalName}_ItemExpandData")]
	[VariableDefAttribute("DragAndDropData", VariableVisibilityType_Enum.Always, "{InternalName}_DragAndDropData")]
	[VariableDefAttribute("Parameter", VariableVisibilityType_Enum.Always, "{InternalName}_Parameter")]
	[VariableDefAttribute("Axis", VariableVisibilityType_Enum.Always, "{InternalName}_Axis")]
	[VariableDefAttribute("Axes", VariableVisibilityType_Enum.Always, "{InternalName}_Axes")]
	[VariableDefAttribute("Parameters", VariableVisibilityType_Enum.Always, "{InternalName}_Parameters")]
	[NodeDefinitionAttribute("QueryViewer", false, "LanviRa.Resources.Icons, QueryViewer", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName" )]
	public partial class QueryViewerNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, INodeIsVisibleProperty
	{

        #region Properties
		// Shows InternalName as the designer caption when it is set; a null or empty name falls
		// back to the base caption.
		public override string InternalCaption
		{
			get
			{
                if (!String.IsNullOrEmpty((string)InternalName))
                {
                    return (string)InternalName;
                }
                else
                {
                    return (string)base.InternalCaption;
                }
			}
		}

		#region General
        // Each property reads and writes the node's property bag under a string key equal to its
        // own name, so the key string and the property name have to be changed together.
        [NodePropertyDefinition]
        [Category("General")]
        [DefaultValue("")]
        public string AutoRefreshGroup { get => GetPropertyValue<string>("AutoRefreshGroup"); set => SetPropertyValue("AutoRefreshGroup", value); }
		#endregion 

		#region Data Bindings
        // A null reference leaves both Object and ObjectName out of both outputs. When it is set,
        // the referenced object is resolved against the web form part's model so its name can be
        // read.
        [NodePropertyDefinition]
        [Category("Data Bindings")]
		[KBObjectReferenceSettingsAttribute(typeof(QueryObject))]
		[DefaultValue("")]
        public KBObjectReference Object { get => GetPropertyValue<KBObjectReference>("Object"); set => SetPropertyValue("Object", value); }
        [NodePropertyDefinition]
        [Category("Data Bindings")]
		[DefaultValue("false")]
        public bool UseCache { get => GetPropertyValue<bool>("UseCache"); set => SetPropertyValue("UseCache", value); }
		#endregion 

		#region Appearance
        // Width, Height, FontSize, PageSize and ExportHeaderSize are kept as strings checked by
        // MeasureValidResolver, and both outputs copy them through without escaping.
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [Category("Appearance")]
		[DefaultValue("580")]
        public string Width { get => GetPropertyValue<string>("Width"); set => SetPropertyValue("Width", value); }
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [Category("Appearance")]
		[DefaultValue("470")]
        public string Height { get => GetPropertyValue<string>("Height"); set => SetPropertyValue("Height", value); }
        [NodePropertyDefinition]
        [Category("Appearance")]
		[DefaultValue("false")]
        public bool ShrinkToFit { get => GetPropertyValue<bool>("ShrinkToFit"); set => SetPropertyValue("ShrinkToFit", value); }
        [NodePropertyDefinition]
        [Category("Appearance")]
		[DefaultValue("false")]
        public bool AutoResize { get => GetPropertyValue<bool>("AutoResize"); set => SetPropertyValue("AutoResize", value); }
        [NodePropertyDefinition]
        [Category("Appearance")]
        public AxesSelectorsEnum AxesSelectors { get => GetPropertyValue<AxesSelectorsEnum>("AxesSelectors"); set => SetPropertyValue("AxesSelectors", value); }
        [NodePropertyDefinition]
        [Category("Appearance")]
		[DefaultValue("false")]
        public bool HideMeasuresPropertiesBox { get => GetPropertyValue<bool>("HideMeasuresPropertiesBox"); set => SetPropertyValue("HideMeasuresPropertiesBox", value); }
        [NodePropertyDefinition]
        [Category("Appearance")]
		[DefaultValue("false")]
        public bool AllowChangeAxesOrder { get => GetPropertyValue<bool>("AllowChangeAxesOrder"); set => SetPropertyValue("AllowChangeAxesOrder", value); }
        [NodePropertyDefinition]
        [Category("Appearance")]
		[DefaultValue("false")]
        public bool DisableColumnSort { get => GetPropertyValue<bool>("DisableColumnSort"); set => SetPropertyValue("DisableColumnSort", value); }
        [NodePropertyDefinition]
        [Category("Appearance")]
		[DefaultValue("false")]
        public bool DisableExpandCollapse { get => GetPropertyValue<bool>("DisableExpandCollapse"); set => SetPropertyValue("DisableExpandCollapse", value); }
		#endregion 

		#region Appearance:Font
        [NodePropertyDefinition]
        [Category("Appearance/Font")]
		[DefaultValue("Verdana")]
        public string FontFamily { get => GetPropertyValue<string>("FontFamily"); set => SetPropertyValue("FontFamily", value); }
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [Category("Appearance/Font")]
		[DefaultValue("11")]
        public string FontSize { get => GetPropertyValue<string>("FontSize"); set => SetPropertyValue("FontSize", value); }
        // Written out as Color.Name, which is "Black" for a known color such as Black and the hex
        // ARGB value for a color that has no name.
        [NodePropertyDefinition]
        [Category("Appearance/Font")]
		[DefaultValue("Black")]
        public Color FontColor { get => GetPropertyValue<Color>("FontColor"); set => SetPropertyValue("FontColor", value); }
		#endregion 

		#region Export
        [NodePropertyDefinition]
        [Category("Export")]
		[DefaultValue("")]
        public string ExportHeader { get => GetPropertyValue<string>("ExportHeader"); set => SetPropertyValue("ExportHeader", value); }
        // Emitted under the key ExportHeaderHeight in both the markup and the abstract form, not
        // under its property name.
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [Category("Export")]
		[DefaultValue("0")]
        public string ExportHeaderSize { get => GetPropertyValue<string>("ExportHeaderSize"); set => SetPropertyValue("ExportHeaderSize", value); }
        [NodePropertyDefinition]
        [Category("Export")]
		[DefaultValue(true)]
        public bool ExportToXML { get => GetPropertyValue<bool>("ExportToXML"); set => SetPropertyValue("ExportToXML", value); }
        [NodePropertyDefinition]
        [Category("Export")]
		[DefaultValue(true)]
        public bool ExportToHTML { get => GetPropertyValue<bool>("ExportToHTML"); set => SetPropertyValue("ExportToHTML", value); }
        [NodePropertyDefinition]
        [Category("Export")]
		[DefaultValue(true)]
        public bool ExportToXLS { get => GetPropertyValue<bool>("ExportToXLS"); set => SetPropertyValue("ExportToXLS", value); }
        [NodePropertyDefinition]
        [Category("Export")]
		[DefaultValue(true)]
        public bool ExportToXLSX { get => GetPropertyValue<bool>("ExportToXLSX"); set => SetPropertyValue("ExportToXLSX", value); }
        [NodePropertyDefinition]
        [Category("Export")]
		[DefaultValue(true)]
        public bool ExportToPDF { get => GetPropertyValue<bool>("ExportToPDF"); set => SetPropertyValue("ExportToPDF", value); }
		#endregion 

		#region Output
        // Also read by IsVisibleProperty, from the property bag passed in, to decide whether
        // ChartType is shown.
        [NodePropertyDefinition]
        [Category("Output")]
        public TypeEnum Type { get => GetPropertyValue<TypeEnum>("Type"); set => SetPropertyValue("Type", value); }
        // The resolver attribute names Type, and Type's value decides in IsVisibleProperty whether
        // this property is shown.
        [NodePropertyDefinition]
        [Category("Output")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Type")]
        public ChartTypeEnum ChartType { get => GetPropertyValue<ChartTypeEnum>("ChartType"); set => SetPropertyValue("ChartType", value); }
        [NodePropertyDefinition]
        [Category("Output")]
        public string xAxisTitle { get => GetPropertyValue<string>("xAxisTitle"); set => SetPropertyValue("xAxisTitle", value); }
        [NodePropertyDefinition]
        [Category("Output")]
        public string yAxisTitle { get => GetPropertyValue<string>("yAxisTitle"); set => SetPropertyValue("yAxisTitle", value); }
        // Both renderer properties are mapped through GetValueForQueryRenderEnumHTML or
        // GetValueForQueryRenderEnumAbstract, which spell the renderer differently for each
        // output.
        [NodePropertyDefinition]
        [Category("Output")]
        public QueryRenderEnum PreferredRendererForQueryViewerCharts { get => GetPropertyValue<QueryRenderEnum>("PreferredRendererForQueryViewerCharts"); set => SetPropertyValue("PreferredRendererForQueryViewerCharts", value); }
        [NodePropertyDefinition]
        [Category("Output")]
        public QueryRenderEnum PreferredRendererForQueryViewerPivotsAndTables { get => GetPropertyValue<QueryRenderEnum>("PreferredRendererForQueryViewerPivotsAndTables"); set => SetPropertyValue("PreferredRendererForQueryViewerPivotsAndTables", value); }
        [NodePropertyDefinition]
        [Category("Output")]
		[DefaultValue(true)]
        public bool Paging { get => GetPropertyValue<bool>("Paging"); set => SetPropertyValue("Paging", value); }
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [Category("Output")]
		[DefaultValue("10")]
        public string PageSize { get => GetPropertyValue<string>("PageSize"); set => SetPropertyValue("PageSize", value); }
        [NodePropertyDefinition]
        [Category("Output")]
        public XAxisLabelsEnum XAxisLabels { get => GetPropertyValue<XAxisLabelsEnum>("XAxisLabels"); set => SetPropertyValue("XAxisLabels", value); }
        [NodePropertyDefinition]
        [Category("Output")]
		[DefaultValue(true)]
        public bool ShowValues { get => GetPropertyValue<bool>("ShowValues"); set => SetPropertyValue("ShowValues", value); }
        // Only ColumnsArea and RowsArea produce a ShowDataLabelsIn value; any other value writes
        // no key or attribute.
        [NodePropertyDefinition]
        [Category("Output")]
        public ShowDataLabelsEnum ShowDataLabels { get => GetPropertyValue<ShowDataLabelsEnum>("ShowDataLabels"); set => SetPropertyValue("ShowDataLabels", value); }
		#endregion 

		#region State management
        [NodePropertyDefinition]
        [Category("State management")]
		[DefaultValue(true)]
        public bool RememberLayout { get => GetPropertyValue<bool>("RememberLayout"); set => SetPropertyValue("RememberLayout", value); }
		#endregion 

		#endregion

        #region Web form generation
		// Produces a single self-closing tag, for example <gxQueryViewer
		// ControlName="QueryViewer_QV1" Height="470" ... />. The attribute string already ends
		// with a space before the closing />.
		public string GetWebForm(WebFormPart webFormPart)
		{

			return String.Format("<gxQueryViewer {0} />", GetUserControlProperties(webFormPart));
		}

		// Builds the property dictionary and passes it to WebLayoutHelper.UserControl, together
		// with the designer part's model and the control name expanded from the QueryViewer
		// template.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			Dictionary<string, object> properties = GetQueryPropertiesAbstract(webFormPart);
			return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.UserControl(FormDesignerPart.Model, (string)GetControlNameFromId("QueryViewer"), "QueryViewer", properties);
		}


		// Collects the control's settings as string-keyed values for the abstract form.
		// Dictionary.Add throws on a repeated key, so each key is added at most once across the
		// whole method, including inside the switches.
		private Dictionary<string, object> GetQueryPropertiesAbstract(WebFormPart webFormPart)
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>();

			dictionary.Add("Height", this.Height);
			dictionary.Add("Width", this.Width);

			dictionary.Add("FontFamily", this.FontFamily);
			dictionary.Add("FontSize", this.FontSize);
			dictionary.Add("FontColor", this.FontColor.Name);

			// The two axis titles and AutoRefreshGroup are added only when non-empty, whereas the
			// markup path always writes them. These values are also stored unescaped here, while
			// the markup escapes them.
			if (!String.IsNullOrEmpty(this.xAxisTitle))
			{
				dictionary.Add("XAxisTitle", this.xAxisTitle);
			}
			if (!String.IsNullOrEmpty(this.yAxisTitle))
			{
				dictionary.Add("YAxisTitle", this.yAxisTitle);
			}
			if (!String.IsNullOrEmpty(this.AutoRefreshGroup))
			{
				dictionary.Add("AutoRefreshGroup", this.AutoRefreshGroup);
			}


			// PageSize and ExportHeader are always added, even when they are empty.
			dictionary.Add("PageSize", this.PageSize);

			dictionary.Add("ExportHeader", this.ExportHeader);

			// Flags become the strings "True" and "False", the same text the markup path writes.
			dictionary.Add("HideMeasuresPropertiesBox", HideMeasuresPropertiesBox ? "True" : "False");
			dictionary.Add("ExportToPDF", this.ExportToPDF ? "True" : "False");
			dictionary.Add("UseCache", this.UseCache ? "True" : "False");
			dictionary.Add("RememberLayout", this.RememberLayout ? "True" : "False");
			dictionary.Add("DisableExpandCollapse", this.DisableExpandCollapse ? "True" : "False");
			dictionary.Add("DisableColumnSort", this.DisableColumnSort ? "True" : "False");
			dictionary.Add("ShowValues", this.ShowValues ? "True" : "False");
			dictionary.Add("AutoResize", this.AutoResize ? "True" : "False");
			dictionary.Add("Paging", this.Paging ? "True" : "False");
			dictionary.Add("ExportToXML", this.ExportToXML ? "True" : "False");
			dictionary.Add("ExportToHTML", this.ExportToHTML ? "True" : "False");
			dictionary.Add("ExportToXLS", this.ExportToXLS ? "True" : "False");
			dictionary.Add("ExportToXLSX", this.ExportToXLSX ? "True" : "False");
			dictionary.Add("ShrinkToFit", this.ShrinkToFit ? "True" : "False");
			dictionary.Add("AllowChangeAxesOrder", this.AllowChangeAxesOrder ? "True" : "False");
			dictionary.Add("ExportHeaderHeight", this.ExportHeaderSize);

			// Object.ToString() supplies the reference's own text and queryKbObject.Name supplies
			// the resolved object's name. Both keys appear together or not at all.
			if (this.Object != null)
			{
				KBObject queryKbObject = this.Object.GetKBObject(webFormPart.Model);
				dictionary.Add("Object", this.Object.ToString());
				dictionary.Add("ObjectName", queryKbObject.Name);
			}

			// Each event-data property is bound to its variable by putting "&" before the name
			// from GetVariableNameFromId. The Axis and Parameter ids have variables in
			// GetVariables but no property entry here.
			dictionary.Add("Axes", String.Format("&{0}", GetVariableNameFromId("Axes")));
			
			dictionary.Add("AggregationChangedData", String.Format("&{0}", GetVariableNameFromId("AggregationChangedData")));
			dictionary.Add("DragAndDropData", String.Format("&{0}", GetVariableNameFromId("DragAndDropData")));
			dictionary.Add("FilterChangedData", String.Format("&{0}", GetVariableNameFromId("FilterChangedData")));
			dictionary.Add("ItemClickData", String.Format("&{0}", GetVariableNameFromId("ItemClickData")));
			dictionary.Add("ItemCollapseData", String.Format("&{0}", GetVariableNameFromId("ItemCollapseData")));
			dictionary.Add("ItemDoubleClickData", String.Format("&{0}", GetVariableNameFromId("ItemDoubleClickData")));
			dictionary.Add("ItemExpandData", String.Format("&{0}", GetVariableNameFromId("ItemExpandData")));
			dictionary.Add("Parameters", String.Format("&{0}", GetVariableNameFromId("Parameters")));
			// Renderers use the abstract spelling, "htmlandjs" or "flash".
			dictionary.Add("PreferredRendererForQueryViewerCharts", GetValueForQueryRenderEnumAbstract(this.PreferredRendererForQueryViewerCharts));
			dictionary.Add("PreferredRendererForQueryViewerPivotsAndTables", GetValueForQueryRenderEnumAbstract(this.PreferredRendererForQueryViewerPivotsAndTables));
			dictionary.Add("XAxisLabels", this.XAxisLabels.ToString());

			// Chart types use compact names here, such as Column3D and StackedColumn, unlike the
			// spaced names in the markup, and a value not listed adds no ChartType key. The two
			// combined types keep the literal "&amp;" text in the value.
			switch (this.ChartType)
			{
				case ChartTypeEnum.Column:
					dictionary.Add("ChartType", "Column");
					break;
				case ChartTypeEnum.Column3D:
					dictionary.Add("ChartType", "Column3D");
					break;
				case ChartTypeEnum.StackedColumn:
					dictionary.Add("ChartType", "StackedColumn");
					break;
				case ChartTypeEnum.StackedColumn3D:
					dictionary.Add("ChartType", "StackedColumn3D");
					break;
				case ChartTypeEnum.Bar:
					dictionary.Add("ChartType", "Bar");
					break;
				case ChartTypeEnum.StackedBar:
					dictionary.Add("ChartType", "StackedBar");
					break;
				case ChartTypeEnum.Area:
					dictionary.Add("ChartType", "Area");
					break;
				case ChartTypeEnum.StackedArea:
					dictionary.Add("ChartType", "StackedArea");
					break;
				case ChartTypeEnum.Line:
					dictionary.Add("ChartType", "Line");
					break;
				case ChartTypeEnum.Timeline:
					dictionary.Add("ChartType", "Timeline");
					break;
				case ChartTypeEnum.Pie:
					dictionary.Add("ChartType", "Pie");
					break;
				case ChartTypeEnum.Pie3D:
					dictionary.Add("ChartType", "Pie3D");
					break;
				case ChartTypeEnum.Doughnut:
					dictionary.Add("ChartType", "Doughnut");
					break;
				case ChartTypeEnum.Funnel:
					dictionary.Add("ChartType", "Funnel");
					break;
				case ChartTypeEnum.ColumnLine:
					dictionary.Add("ChartType", "Column &amp; Line");
					break;
				case ChartTypeEnum.Column3DLine:
					dictionary.Add("ChartType", "Column 3D &amp; Line");
					break;
			}

			// Selector values here are the enum member names, while the markup writes All, Values
			// only, Indicators only or None.
			switch (this.AxesSelectors)
			{
				case AxesSelectorsEnum.BothSelectors:
					dictionary.Add("ShowAxesSelectors", "BothSelectors");
					break;
				case AxesSelectorsEnum.OnlyValuesSelector:
					dictionary.Add("ShowAxesSelectors", "OnlyValuesSelector");
					break;
				case AxesSelectorsEnum.OnlyFunctionTypeSelector:
					dictionary.Add("ShowAxesSelectors", "OnlyFunctionTypeSelector");
					break;
				case AxesSelectorsEnum.NoneSelector:
					dictionary.Add("ShowAxesSelectors", "NoneSelector");
					break;
			}

			switch (this.ShowDataLabels)
			{
				case (ShowDataLabelsEnum.ColumnsArea):
					dictionary.Add("ShowDataLabelsIn", "Columns");
					break;
				case (ShowDataLabelsEnum.RowsArea):
					dictionary.Add("ShowDataLabelsIn", "Rows");
					break;
			}

			// Type and XAxisLabels are written as their enum member names via ToString.
			dictionary.Add("Type", this.Type.ToString());

			return dictionary;
		}

		// Any value other than AdobeFlashPlayer, including JavaScript and any unlisted member,
		// maps to "htmlandjs".
		private string GetValueForQueryRenderEnumAbstract(QueryRenderEnum render)
		{
			switch (render)
			{
				case QueryRenderEnum.JavaScript:
					return "htmlandjs";
				case QueryRenderEnum.AdobeFlashPlayer:
					return "flash";
				default:
					return "htmlandjs";
			}
		}

		// Performs the same mapping for the markup attributes: every value except AdobeFlashPlayer
		// yields "JavaScript".
		private string GetValueForQueryRenderEnumHTML(QueryRenderEnum render)
		{
			switch (render)
			{
				case QueryRenderEnum.JavaScript:
					return "JavaScript";
				case QueryRenderEnum.AdobeFlashPlayer:
					return "AdobeFlashPlayer";
				default:
					return "JavaScript";
			}
		}

		// Builds the attribute list for the gxQueryViewer tag. Each attribute is written as
		// Name="value" followed by a space, so attributes can be appended in any order and the
		// result ends with a space.
		private string GetUserControlProperties(WebFormPart webFormPart)
		{
			StringBuilder builder = new StringBuilder();
			builder.AppendFormat("ControlName=\"{0}\" ", this.GetControlNameFromId("QueryViewer"));

			builder.AppendFormat("Height=\"{0}\" ", this.Height);
			builder.AppendFormat("Width=\"{0}\" ", this.Width);
			builder.AppendFormat("FontFamily=\"{0}\" ", this.FontFamily);
			builder.AppendFormat("FontSize=\"{0}\" ", this.FontSize);
			builder.AppendFormat("FontColor=\"{0}\" ", this.FontColor.Name);
			// SecurityElement.Escape encodes the XML special characters in free text so that the
			// text stays inside its quoted attribute. For example, a title A & "B" is written as A
			// &amp; &quot;B&quot;.
			builder.AppendFormat("XAxisTitle=\"{0}\" ", System.Security.SecurityElement.Escape(this.xAxisTitle));
            builder.AppendFormat("YAxisTitle=\"{0}\" ", System.Security.SecurityElement.Escape(this.yAxisTitle));
            builder.AppendFormat("AutoRefreshGroup=\"{0}\" ", System.Security.SecurityElement.Escape(this.AutoRefreshGroup));
			builder.AppendFormat("PageSize=\"{0}\" ", this.PageSize);
			builder.AppendFormat("ExportHeader=\"{0}\" ", System.Security.SecurityElement.Escape(this.ExportHeader));
			builder.AppendFormat("HideMeasuresPropertiesBox=\"{0}\" ", HideMeasuresPropertiesBox ? "True" : "False");
			builder.AppendFormat("ExportToPDF=\"{0}\" ", this.ExportToPDF ? "True" : "False");
			builder.AppendFormat("UseCache=\"{0}\" ", this.UseCache ? "True" : "False");
			builder.AppendFormat("RememberLayout=\"{0}\" ", this.RememberLayout ? "True" : "False");
			builder.AppendFormat("DisableExpandCollapse=\"{0}\" ", this.DisableExpandCollapse ? "True" : "False");
			builder.AppendFormat("DisableColumnSort=\"{0}\" ", this.DisableColumnSort ? "True" : "False");
			builder.AppendFormat("ShowValues=\"{0}\" ", this.ShowValues ? "True" : "False");
			builder.AppendFormat("AutoResize=\"{0}\" ", this.AutoResize ? "True" : "False");
			builder.AppendFormat("Paging=\"{0}\" ", this.Paging ? "True" : "False");
			builder.AppendFormat("ExportToXML=\"{0}\" ", this.ExportToXML ? "True" : "False");
			builder.AppendFormat("ExportToHTML=\"{0}\" ", this.ExportToHTML ? "True" : "False");
			builder.AppendFormat("ExportToXLS=\"{0}\" ", this.ExportToXLS ? "True" : "False");
			builder.AppendFormat("ExportToXLSX=\"{0}\" ", this.ExportToXLSX ? "True" : "False");
			builder.AppendFormat("ShrinkToFit=\"{0}\" ", this.ShrinkToFit ? "True" : "False");

			// This is the same null check as in the abstract form: with no Object reference,
			// neither Object nor ObjectName is written.
			if (this.Object != null)
			{
				KBObject queryKbObject = this.Object.GetKBObject(webFormPart.Model);
				builder.AppendFormat("Object=\"{0}\" ", this.Object.ToString());
				builder.AppendFormat("ObjectName=\"{0}\" ", queryKbObject.Name);
			}

			// The "&amp;" becomes "&" once the markup is read, which marks the value as a variable
			// reference. It matches the "&" prefix in the abstract form. With InternalName "QV1"
			// and the class-level template, this writes Axes="&amp;QV1_Axes".
			builder.AppendFormat("Axes=\"&amp;{0}\" ", this.GetVariableNameFromId("Axes"));
			builder.AppendFormat("AggregationChangedData=\"&amp;{0}\" ", this.GetVariableNameFromId("AggregationChangedData"));
			builder.AppendFormat("DragAndDropData=\"&amp;{0}\" ", this.GetVariableNameFromId("DragAndDropData"));
			builder.AppendFormat("FilterChangedData=\"&amp;{0}\" ", this.GetVariableNameFromId("FilterChangedData"));
			builder.AppendFormat("ItemClickData=\"&amp;{0}\" ", this.GetVariableNameFromId("ItemClickData"));
			builder.AppendFormat("ItemCollapseData=\"&amp;{0}\" ", this.GetVariableNameFromId("ItemCollapseData"));
			builder.AppendFormat("ItemDoubleClickData=\"&amp;{0}\" ", this.GetVariableNameFromId("ItemDoubleClickData"));
			builder.AppendFormat("ItemExpandData=\"&amp;{0}\" ", this.GetVariableNameFromId("ItemExpandData"));
			builder.AppendFormat("Parameters=\"&amp;{0}\" ", this.GetVariableNameFromId("Parameters"));
			builder.AppendFormat("AllowChangeAxesOrder=\"{0}\" ", this.AllowChangeAxesOrder ? "True" : "False");
			builder.AppendFormat("ExportHeaderHeight=\"{0}\" ", ExportHeaderSize);

			builder.AppendFormat("XAxisLabels=\"{0}\" ", this.XAxisLabels.ToString());

			// Chart types use display names with spaces and lowercase words, such as "Stacked
			// column 3D", and an unlisted value writes no ChartType attribute.
			if (this.ChartType == ChartTypeEnum.Column)
			{
				builder.AppendFormat("ChartType=\"Column\" ");
			}
			else if (this.ChartType == ChartTypeEnum.Column3D)
			{
				builder.AppendFormat("ChartType=\"Column 3D\" ");
			}
			else if (this.ChartType == ChartTypeEnum.StackedColumn)
			{
				builder.AppendFormat("ChartType=\"Stacked column\" ");
			}
			else if (this.ChartType == ChartTypeEnum.StackedColumn3D)
			{
				builder.AppendFormat("ChartType=\"Stacked column 3D\" ");
			}
			else if (this.ChartType == ChartTypeEnum.Bar)
			{
				builder.AppendFormat("ChartType=\"Bar\" ");
			}
			else if (this.ChartType == ChartTypeEnum.StackedBar)
			{
				builder.AppendFormat("ChartType=\"Stacked bar\" ");
			}
			else if (this.ChartType == ChartTypeEnum.Area)
			{
				builder.AppendFormat("ChartType=\"Area\" ");
			}
			else if (this.ChartType == ChartTypeEnum.StackedArea)
			{
				builder.AppendFormat("ChartType=\"Stacked area\" ");
			}
			else if (this.ChartType == ChartTypeEnum.Line)
			{
				builder.AppendFormat("ChartType=\"Line\" ");
			}
			else if (this.ChartType == ChartTypeEnum.Timeline)
			{
				builder.AppendFormat("ChartType=\"Timeline\" ");
			}
			else if (this.ChartType == ChartTypeEnum.Pie)
			{
				builder.AppendFormat("ChartType=\"Pie\" ");
			}
			else if (this.ChartType == ChartTypeEnum.Pie3D)
			{
				builder.AppendFormat("ChartType=\"Pie3D\" ");
			}
			else if (this.ChartType == ChartTypeEnum.Doughnut)
			{
				builder.AppendFormat("ChartType=\"Doughnut\" ");
			}
			else if (this.ChartType == ChartTypeEnum.Funnel)
			{
				builder.AppendFormat("ChartType=\"Funnel\" ");
			}
			else if (this.ChartType == ChartTypeEnum.ColumnLine)
			{
				builder.AppendFormat("ChartType=\"Column &amp; Line\" ");
			}
			else if (this.ChartType == ChartTypeEnum.Column3DLine)
			{
				builder.AppendFormat("ChartType=\"Column 3D &amp; Line\" ");
			}

			// BothSelectors is written as All and OnlyFunctionTypeSelector as Indicators only; the
			// abstract form uses the member names instead.
			if (this.AxesSelectors == AxesSelectorsEnum.BothSelectors)
			{
				builder.AppendFormat("ShowAxesSelectors=\"All\" ");
			}
			else if (this.AxesSelectors == AxesSelectorsEnum.OnlyValuesSelector)
			{
				builder.AppendFormat("ShowAxesSelectors=\"Values only\" ");
			}
			else if (this.AxesSelectors == AxesSelectorsEnum.OnlyFunctionTypeSelector)
			{
				builder.AppendFormat("ShowAxesSelectors=\"Indicators only\" ");
			}
			else if (this.AxesSelectors == AxesSelectorsEnum.NoneSelector)
			{
				builder.AppendFormat("ShowAxesSelectors=\"None\" ");
			}

			if (this.ShowDataLabels == ShowDataLabelsEnum.ColumnsArea)
			{
				builder.AppendFormat("ShowDataLabelsIn=\"Columns\" ");
			}
			else if (this.ShowDataLabels == ShowDataLabelsEnum.RowsArea)
			{
				builder.AppendFormat("ShowDataLabelsIn=\"Rows\" ");
			}

			builder.AppendFormat("Type=\"{0}\" ", this.Type.ToString());

			// Renderer attributes go through GetValueForQueryRenderEnumHTML, which gives
			// JavaScript or AdobeFlashPlayer.
			builder.AppendFormat("PreferredRendererForQueryViewerCharts=\"{0}\" ", this.GetValueForQueryRenderEnumHTML(this.PreferredRendererForQueryViewerCharts));
			builder.AppendFormat("PreferredRendererForQueryViewerPivotsAndTables=\"{0}\" ", this.GetValueForQueryRenderEnumHTML(this.PreferredRendererForQueryViewerPivotsAndTables));

			return builder.ToString();
		}
        #endregion

        #region IVariablesGenerator Members

        // Lazily yields one typed variable for each id declared by the class attributes, eleven in
        // all. Each variable is created against the web panel's variable collection and typed by
        // name through DataType.ParseInto. The second FormVariable argument is the id that the
        // attribute templates expand into the final variable name. The part is expected to belong
        // to a WebPanel, because its Variables and Model are read for every entry.
        IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varParts)
        {
            WebPanel webPanel = varParts.KBObject as WebPanel;

            {
                // Each block has its own braces, so the local names cannot clash and each type
                // name, variable and id stay together.
                Variable varDragAndDropData = new Variable(webPanel.Variables);
                DataType.ParseInto(webPanel.Model, "QueryViewerDragAndDropData", varDragAndDropData);
                yield return new FormVariable(varDragAndDropData, "DragAndDropData");
            }

            {
                Variable varItemExpandData = new Variable(webPanel.Variables);
                DataType.ParseInto(webPanel.Model, "QueryViewerItemExpandData", varItemExpandData);
                yield return new FormVariable(varItemExpandData, "ItemExpandData");
            }

            {
                Variable varItemCollapseData = new Variable(webPanel.Variables);
                DataType.ParseInto(webPanel.Model, "QueryViewerItemCollapseData", varItemCollapseData);
                yield return new FormVariable(varItemCollapseData, "ItemCollapseData");
            }

            {
                Variable varFilterChangedData = new Variable(webPanel.Variables);
                DataType.ParseInto(webPanel.Model, "QueryViewerFilterChangedData", varFilterChangedData);
                yield return new FormVariable(varFilterChangedData, "FilterChangedData");
            }

            {
                Variable varAggregationChangedData = new Variable(webPanel.Variables);
                DataType.ParseInto(webPanel.Model, "QueryViewerAggregationChangedData", varAggregationChangedData);
                yield return new FormVariable(varAggregationChangedData, "AggregationChangedData");
            }

            {
                Variable varItemClickData = new Variable(webPanel.Variables);
                DataType.ParseInto(webPanel.Model, "QueryViewerItemClickData", varItemClickData);
                yield return new FormVariable(varItemClickData, "ItemClickData");
            }

            {
                Variable varItemDoubleClickData = new Variable(webPanel.Variables);
                DataType.ParseInto(webPanel.Model, "QueryViewerItemDoubleClickData", varItemDoubleClickData);
                yield return new FormVariable(varItemDoubleClickData, "ItemDoubleClickData");
            }

            {
                Variable varAxes = new Variable(webPanel.Variables);
                DataType.ParseInto(webPanel.Model, "QueryViewerAxes", varAxes);
                yield return new FormVariable(varAxes, "Axes");
            }

            {
                // The dotted type names here and for Parameter refer to the Axis level within
                // QueryViewerAxes and the Parameter level within QueryViewerParameters.
                Variable varAxes_Axis = new Variable(webPanel.Variables);
                DataType.ParseInto(webPanel.Model, "QueryViewerAxes.Axis", varAxes_Axis);
                yield return new FormVariable(varAxes_Axis, "Axis");
            }

            {
                Variable varParameters = new Variable(webPanel.Variables);
                DataType.ParseInto(webPanel.Model, "QueryViewerParameters", varParameters);
                yield return new FormVariable(varParameters, "Parameters");
            }

            {
                Variable varParameters_Parameter = new Variable(webPanel.Variables);
                DataType.ParseInto(webPanel.Model, "QueryViewerParameters.Parameter", varParameters_Parameter);
                yield return new FormVariable(varParameters_Parameter, "Parameter");
            }
        }

        #endregion

		// Every property is visible except ChartType, which is hidden when Type in the given bag
		// is PivotTable or Table. For example, propertyName "ChartType" with Type Table evaluates
		// as false || (true && false), which is false.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			return (!(propertyName == "ChartType") || (!(propertyBag.GetPropertyValue<TypeEnum>("Type") == TypeEnum.PivotTable)) && (!(propertyBag.GetPropertyValue<TypeEnum>("Type") == TypeEnum.Table)));
		}

		// Returns a fixed help page id for this node.
		public override int GetHelpPageId()
		{
			return 20183;
		}
    }
}
