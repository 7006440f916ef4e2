/*
 * Describes a query viewer control that a designer places on a web panel, and turns its settings
 * into page markup. Each setting lives in the node's property bag under a key equal to its
 * property name. The two form generators read those settings and emit them either as a
 * gxQueryViewer tag with attributes or as a key-to-value dictionary handed to
 * WebLayoutHelper.UserControl. Event data attributes on both paths refer to the page variables
 * that GetVariables supplies under the ids declared in the VariableDef attributes, so those ids,
 * the variable list and the generated values must stay in step. IsVisibleProperty hides ChartType
 * whenever Type selects a pivot table or a plain table.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Resolvers;
using System.Drawing;
using Artech.Genexus.Common.Types;
using LanviRa.Resources;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Objects;
using System.Text;
using System.Collections;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region Variables Definition

	// Ten internal variables are declared, each named from the node's InternalName plus a suffix.
	// The ids in the first argument are the ones GetVariables yields and GetVariableNameFromId is
	// asked for, so renaming one means changing it in all three places.
	[VariableDef("Parameters", VariableVisibilityType_Enum.Internal, "{InternalName}_Parameters")]
	[VariableDef("Axis", VariableVisibilityType_Enum.Internal, "{InternalName}_Axis")]
	[VariableDef("Axes", VariableVisibilityType_Enum.Internal, "{InternalName}_Axes")]
	[VariableDef("ItemDoubleClickData", VariableVisibilityType_Enum.Internal, "{InternalName}_ItemDoubleClickData")]
	[VariableDef("ItemClickData", VariableVisibilityType_Enum.Internal, "{InternalName}_ItemClickData")]
	[VariableDef("Parameter", VariableVisibilityType_Enum.Internal, "{InternalName}_Parameter")]
	[VariableDef("ItemExpandData", VariableVisibilityType_Enum.Internal, "{InternalName}_ItemExpandData")]
	[VariableDef("DragAndDropData", VariableVisibilityType_Enum.Internal, "{InternalName}_DragAndDropData")]
	[VariableDef("FilterChangedData", VariableVisibilityType_Enum.Internal, "{InternalName}_FilterChangedData")]
	[VariableDef("ItemCollapseData", VariableVisibilityType_Enum.Internal, "{InternalName}_ItemCollapseData")]

	#endregion

	#region Controls Definition

	[ControlDef("QueryViewer", ControlType_Enum.BodySection, ControlVisibilityType_Enum.GenexusControlAPI, "QueryViewer_{InternalName}")]

	#endregion
	[NodeDefinition("QueryViewer", false, "LanviRa.Resources.Icons, QueryViewer", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	public partial class QueryViewerNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, INodeIsVisibleProperty
	{
		/// <summary>
		/// Empty by default. The HTML form writes it even when empty, while the abstract form
		/// leaves the key out in that case.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue("")]
		[Category("General")]
		public string AutoRefreshGroup
		{
			// Every property in this class reads and writes the bag under a string key identical
			// to its name. IsVisibleProperty looks up Type by that same literal, so a key and its
			// property name must be renamed together.
			get { return GetPropertyValue<string>("AutoRefreshGroup"); }
			set { SetPropertyValue("AutoRefreshGroup", value); }
		}

		/// <summary>
		/// Shows the control name once one is set, and falls back to the base caption when
		/// InternalName is null or empty.
		/// </summary>
		public override String InternalCaption
		{
			get
			{
				if (!string.IsNullOrEmpty(this.InternalName)) { return this.InternalName; }
				else { return base.InternalCaption; }
			}
		}

		/// <summary>
		/// Holds a reference to a query object. When it is null, both generators skip the Object
		/// and ObjectName entries; otherwise they resolve it against the web form part's model to
		/// read the object's name.
		/// </summary>
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Jalnora.GXplorer.Common.Objects.QueryObject))]
		[Category("Data Bindings")]
		[DefaultValue("")]
		public KBObjectReference Object
		{
			get { return GetPropertyValue<KBObjectReference>("Object"); }
			set { SetPropertyValue("Object", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue("false")]
		[Category("Data Bindings")]
		public bool UseCache
		{
			get { return GetPropertyValue<bool>("UseCache"); }
			set { SetPropertyValue("UseCache", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue("false")]
		[Category("Appearance")]
		public bool ShrinkToFit
		{
			get { return GetPropertyValue<bool>("ShrinkToFit"); }
			set { SetPropertyValue("ShrinkToFit", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue("false")]
		[Category("Appearance")]
		public bool AutoResize
		{
			get { return GetPropertyValue<bool>("AutoResize"); }
			set { SetPropertyValue("AutoResize", value); }
		}

		/// <summary>
		/// Width, Height, FontSize, ExportHeaderSize and PageSize are kept as strings checked by
		/// MeasureValidResolver and copied into the output unchanged, so the default 580 is written
		/// as the text 580.
		/// </summary>
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[DefaultValue("580")]
		[Category("Appearance")]
		public string Width
		{
			get { return GetPropertyValue<string>("Width"); }
			set { SetPropertyValue("Width", value); }
		}

		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[DefaultValue("470")]
		[Category("Appearance")]
		public string Height
		{
			get { return GetPropertyValue<string>("Height"); }
			set { SetPropertyValue("Height", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue("false")]
		[Category("Appearance")]
		public bool HideMeasuresPropertiesBox
		{
			get { return GetPropertyValue<bool>("HideMeasuresPropertiesBox"); }
			set { SetPropertyValue("HideMeasuresPropertiesBox", value); }
		}

		/// <summary>
		/// The generators translate each of its four handled members into a ShowAxesSelectors
		/// value, with different spellings for the HTML and abstract outputs.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Appearance")]
		public AxesSelectorsEnum AxesSelectors
		{
			get { return GetPropertyValue<AxesSelectorsEnum>("AxesSelectors"); }
			set { SetPropertyValue("AxesSelectors", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue("false")]
		[Category("Appearance")]
		public bool DisableExpandCollapse
		{
			get { return GetPropertyValue<bool>("DisableExpandCollapse"); }
			set { SetPropertyValue("DisableExpandCollapse", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue("false")]
		[Category("Appearance")]
		public bool AllowChangeAxesOrder
		{
			get { return GetPropertyValue<bool>("AllowChangeAxesOrder"); }
			set { SetPropertyValue("AllowChangeAxesOrder", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue("false")]
		[Category("Appearance")]
		public bool DisableColumnSort
		{
			get { return GetPropertyValue<bool>("DisableColumnSort"); }
			set { SetPropertyValue("DisableColumnSort", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue("Verdana")]
		[Category("Appearance/Font")]
		public string FontFamily
		{
			get { return GetPropertyValue<string>("FontFamily"); }
			set { SetPropertyValue("FontFamily", value); }
		}

		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[DefaultValue("11")]
		[Category("Appearance/Font")]
		public string FontSize
		{
			get { return GetPropertyValue<string>("FontSize"); }
			set { SetPropertyValue("FontSize", value); }
		}

		/// <summary>
		/// Sent out as Color.Name, so the default Black yields Black, while a color built from ARGB
		/// values comes out as its hexadecimal name, such as ff336699.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue("Black")]
		[Category("Appearance/Font")]
		public Color FontColor
		{
			get { return GetPropertyValue<Color>("FontColor"); }
			set { SetPropertyValue("FontColor", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue("")]
		[Category("Export")]
		public string ExportHeader
		{
			get { return GetPropertyValue<string>("ExportHeader"); }
			set { SetPropertyValue("ExportHeader", value); }
		}

		/// <summary>
		/// Emitted under the name ExportHeaderHeight, not ExportHeaderSize, on both output paths.
		/// </summary>
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[DefaultValue("0")]
		[Category("Export")]
		public string ExportHeaderSize
		{
			get { return GetPropertyValue<string>("ExportHeaderSize"); }
			set { SetPropertyValue("ExportHeaderSize", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(true)]
		[Category("Export")]
		public bool ExportToXML
		{
			get { return GetPropertyValue<bool>("ExportToXML"); }
			set { SetPropertyValue("ExportToXML", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(true)]
		[Category("Export")]
		public bool ExportToHTML
		{
			get { return GetPropertyValue<bool>("ExportToHTML"); }
			set { SetPropertyValue("ExportToHTML", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(true)]
		[Category("Export")]
		public bool ExportToXLS
		{
			get { return GetPropertyValue<bool>("ExportToXLS"); }
			set { SetPropertyValue("ExportToXLS", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(true)]
		[Category("Export")]
		public bool ExportToXLSX
		{
			get { return GetPropertyValue<bool>("ExportToXLSX"); }
			set { SetPropertyValue("ExportToXLSX", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(true)]
		[Category("Export")]
		public bool ExportToPDF
		{
			get { return GetPropertyValue<bool>("ExportToPDF"); }
			set { SetPropertyValue("ExportToPDF", value); }
		}

		/// <summary>
		/// Type drives ChartType's visibility through IsVisibleProperty and is written as its enum
		/// member name in the Type attribute.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Output")]
		public TypeEnum Type
		{
			get { return GetPropertyValue<TypeEnum>("Type"); }
			set { SetPropertyValue("Type", value); }
		}

		/// <summary>
		/// The visible resolver names Type as its parent, and IsVisibleProperty hides this property
		/// when Type is PivotTable or Table. The generators still write a ChartType value in those
		/// cases, because their switches do not look at Type.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Type")]
		[Category("Output")]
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

		/// <summary>
		/// Both renderer preferences reduce to two outcomes, AdobeFlashPlayer or anything else,
		/// through GetValueForQueryRenderEnumHTML and GetValueForQueryRenderEnumAbstract.
		/// </summary>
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

		/// <summary>
		/// Paging defaults to true and PageSize to 10. Each is written independently of the other,
		/// so a page size still appears when Paging is False.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(true)]
		[Category("Output")]
		public bool Paging
		{
			get { return GetPropertyValue<bool>("Paging"); }
			set { SetPropertyValue("Paging", value); }
		}

		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[DefaultValue("10")]
		[Category("Output")]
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
		[DefaultValue(true)]
		[Category("Output")]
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

		[NodePropertyDefinition]
		[DefaultValue(true)]
		[Category("State management")]
		public bool RememberLayout
		{
			get { return GetPropertyValue<bool>("RememberLayout"); }
			set { SetPropertyValue("RememberLayout", value); }
		}

		#region IWebFormGenerator, IAbstractWebFormGenerator

		/// <summary>
		/// Builds the markup form of the control as one self-closing gxQueryViewer element whose
		/// attribute text comes entirely from GetUserControlProperties.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			// Every attribute pair ends with a space, so the finished tag has a space before the
			// closing slash.
			return String.Format("<gxQueryViewer {0} />", GetUserControlProperties(webFormPart));
		}

		/// <summary>
		/// Appends one name="value" pair per setting. Most pairs are always written; Object and
		/// ObjectName depend on a bound query, and ChartType, ShowAxesSelectors and
		/// ShowDataLabelsIn appear only when the current enum value matches a case.
		/// </summary>
		private string GetUserControlProperties(WebFormPart webFormPart)
		{
			StringBuilder webControlProperties = new StringBuilder();

			// The id passed here is the one declared by the ControlDef attribute on the class;
			// GetAbstractWebForm asks for the same id.
			webControlProperties.AppendFormat("ControlName=\"{0}\" ", GetControlNameFromId("QueryViewer"));
			webControlProperties.AppendFormat("Height=\"{0}\" ", this.Height);
			webControlProperties.AppendFormat("Width=\"{0}\" ", this.Width);
			webControlProperties.AppendFormat("FontFamily=\"{0}\" ", this.FontFamily);
			webControlProperties.AppendFormat("FontSize=\"{0}\" ", this.FontSize);
			webControlProperties.AppendFormat("FontColor=\"{0}\" ", this.FontColor.Name);
			webControlProperties.AppendFormat("XAxisTitle=\"{0}\" ", this.xAxisTitle);
			webControlProperties.AppendFormat("YAxisTitle=\"{0}\" ", this.yAxisTitle);
			webControlProperties.AppendFormat("AutoRefreshGroup=\"{0}\" ", this.AutoRefreshGroup);
			webControlProperties.AppendFormat("PageSize=\"{0}\" ", this.PageSize);
			webControlProperties.AppendFormat("ExportHeader=\"{0}\" ", this.ExportHeader);
			// Booleans are spelled out as True or False with a capital letter, the same text the
			// abstract path stores.
			webControlProperties.AppendFormat("HideMeasuresPropertiesBox=\"{0}\" ", this.HideMeasuresPropertiesBox ? "True" : "False");
			webControlProperties.AppendFormat("ExportToPDF=\"{0}\" ", this.ExportToPDF ? "True" : "False");
			webControlProperties.AppendFormat("UseCache=\"{0}\" ", this.UseCache ? "True" : "False");
			webControlProperties.AppendFormat("RememberLayout=\"{0}\" ", this.RememberLayout ? "True" : "False");
			webControlProperties.AppendFormat("DisableExpandCollapse=\"{0}\" ", this.DisableExpandCollapse ? "True" : "False");
			webControlProperties.AppendFormat("DisableColumnSort=\"{0}\" ", this.DisableColumnSort ? "True" : "False");
			webControlProperties.AppendFormat("ShowValues=\"{0}\" ", this.ShowValues ? "True" : "False");
			webControlProperties.AppendFormat("AutoResize=\"{0}\" ", this.AutoResize ? "True" : "False");
			webControlProperties.AppendFormat("Paging=\"{0}\" ", this.Paging ? "True" : "False");
			webControlProperties.AppendFormat("ExportToXML=\"{0}\" ", this.ExportToXML ? "True" : "False");
			webControlProperties.AppendFormat("ExportToHTML=\"{0}\" ", this.ExportToHTML ? "True" : "False");
			webControlProperties.AppendFormat("ExportToXLS=\"{0}\" ", this.ExportToXLS ? "True" : "False");
			webControlProperties.AppendFormat("ExportToXLSX=\"{0}\" ", this.ExportToXLSX ? "True" : "False");
			webControlProperties.AppendFormat("ShrinkToFit=\"{0}\" ", this.ShrinkToFit ? "True" : "False");
			// Runs only when a query is bound. GetKBObject resolves the reference in the web
			// form's model so that the object's name can be written next to the reference's own
			// text.
			if (this.Object != null)
			{
				KBObject kbObject = this.Object.GetKBObject(webFormPart.Model);
				webControlProperties.AppendFormat("Object=\"{0}\" ", this.Object.ToString());
				webControlProperties.AppendFormat("ObjectName=\"{0}\" ", kbObject.Name);
			}
			// Event data attributes point at the page variables declared for this node. The
			// ampersand that marks a variable reference is written escaped because this text is
			// placed straight inside markup, so a control named Q1 yields Axes="&amp;Q1_Axes" in
			// the output.
			webControlProperties.AppendFormat("Axes=\"&amp;{0}\" ", GetVariableNameFromId("Axes"));
			webControlProperties.AppendFormat("DragAndDropData=\"&amp;{0}\" ", GetVariableNameFromId("DragAndDropData"));
			webControlProperties.AppendFormat("FilterChangedData=\"&amp;{0}\" ", GetVariableNameFromId("FilterChangedData"));
			webControlProperties.AppendFormat("ItemClickData=\"&amp;{0}\" ", GetVariableNameFromId("ItemClickData"));
			webControlProperties.AppendFormat("ItemCollapseData=\"&amp;{0}\" ", GetVariableNameFromId("ItemCollapseData"));
			webControlProperties.AppendFormat("ItemDoubleClickData=\"&amp;{0}\" ", GetVariableNameFromId("ItemDoubleClickData"));
			webControlProperties.AppendFormat("ItemExpandData=\"&amp;{0}\" ", GetVariableNameFromId("ItemExpandData"));
			webControlProperties.AppendFormat("Parameters=\"&amp;{0}\" ", GetVariableNameFromId("Parameters"));
			webControlProperties.AppendFormat("AllowChangeAxesOrder=\"{0}\" ", this.AllowChangeAxesOrder ? "True" : "False");
			webControlProperties.AppendFormat("ExportHeaderHeight=\"{0}\" ", ExportHeaderSize);
			// The enum member name is written as is, so the control receives the same spelling as
			// the XAxisLabelsEnum member.
			webControlProperties.AppendFormat("XAxisLabels=\"{0}\" ", this.XAxisLabels.ToString());

			// Maps each chart type to the display text the tag expects, with spaces between words.
			// A value not listed in the cases writes no ChartType attribute at all.
			switch (this.ChartType)
			{
				case QueryViewerNode.ChartTypeEnum.Column:
					webControlProperties.AppendFormat("ChartType=\"Column\" ");
					break;
				case QueryViewerNode.ChartTypeEnum.Column3D:
					webControlProperties.AppendFormat("ChartType=\"Column 3D\" ");
					break;
				case QueryViewerNode.ChartTypeEnum.StackedColumn:
					webControlProperties.AppendFormat("ChartType=\"Stacked column\" ");
					break;
				case QueryViewerNode.ChartTypeEnum.StackedColumn3D:
					webControlProperties.AppendFormat("ChartType=\"Stacked column 3D\" ");
					break;
				case QueryViewerNode.ChartTypeEnum.Bar:
					webControlProperties.AppendFormat("ChartType=\"Bar\" ");
					break;
				case QueryViewerNode.ChartTypeEnum.StackedBar:
					webControlProperties.AppendFormat("ChartType=\"Stacked bar\" ");
					break;
				case QueryViewerNode.ChartTypeEnum.Area:
					webControlProperties.AppendFormat("ChartType=\"Area\" ");
					break;
				case QueryViewerNode.ChartTypeEnum.StackedArea:
					webControlProperties.AppendFormat("ChartType=\"Stacked area\" ");
					break;
				case QueryViewerNode.ChartTypeEnum.Line:
					webControlProperties.AppendFormat("ChartType=\"Line\" ");
					break;
				case QueryViewerNode.ChartTypeEnum.Timeline:
					webControlProperties.AppendFormat("ChartType=\"Timeline\" ");
					break;
				case QueryViewerNode.ChartTypeEnum.Pie:
					webControlProperties.AppendFormat("ChartType=\"Pie\" ");
					break;
				case QueryViewerNode.ChartTypeEnum.Pie3D:
					webControlProperties.AppendFormat("ChartType=\"Pie3D\" ");
					break;
				case QueryViewerNode.ChartTypeEnum.Doughnut:
					webControlProperties.AppendFormat("ChartType=\"Doughnut\" ");
					break;
				case QueryViewerNode.ChartTypeEnum.Funnel:
					webControlProperties.AppendFormat("ChartType=\"Funnel\" ");
					break;
				case QueryViewerNode.ChartTypeEnum.ColumnLine:
					// The two combined chart types contain an ampersand, written as &amp; inside
					// the attribute, so ColumnLine produces ChartType="Column &amp; Line".
					webControlProperties.AppendFormat("ChartType=\"Column &amp; Line\" ");
					break;
				case QueryViewerNode.ChartTypeEnum.Column3DLine:
					webControlProperties.AppendFormat("ChartType=\"Column 3D &amp; Line\" ");
					break;
			}

			// The HTML spellings differ from the member names: BothSelectors becomes All and
			// OnlyFunctionTypeSelector becomes Indicators only. An unlisted value omits the
			// attribute.
			switch (this.AxesSelectors)
			{
				case QueryViewerNode.AxesSelectorsEnum.BothSelectors:
					webControlProperties.AppendFormat("ShowAxesSelectors=\"All\" ");
					break;
				case QueryViewerNode.AxesSelectorsEnum.OnlyValuesSelector:
					webControlProperties.AppendFormat("ShowAxesSelectors=\"Values only\" ");
					break;
				case QueryViewerNode.AxesSelectorsEnum.OnlyFunctionTypeSelector:
					webControlProperties.AppendFormat("ShowAxesSelectors=\"Indicators only\" ");
					break;
				case QueryViewerNode.AxesSelectorsEnum.NoneSelector:
					webControlProperties.AppendFormat("ShowAxesSelectors=\"None\" ");
					break;
			}

			// Only ColumnsArea and RowsArea produce ShowDataLabelsIn; any other value leaves the
			// attribute out.
			switch (this.ShowDataLabels)
			{
				case QueryViewerNode.ShowDataLabelsEnum.ColumnsArea:
					webControlProperties.AppendFormat("ShowDataLabelsIn=\"Columns\" ");
					break;
				case QueryViewerNode.ShowDataLabelsEnum.RowsArea:
					webControlProperties.AppendFormat("ShowDataLabelsIn=\"Rows\" ");
					break;
			}
			// Type goes out as its enum member name, while the two renderer preferences are mapped
			// through GetValueForQueryRenderEnumHTML to AdobeFlashPlayer or JavaScript.
			webControlProperties.AppendFormat("Type=\"{0}\" ", this.Type.ToString());
			webControlProperties.AppendFormat("PreferredRendererForQueryViewerCharts=\"{0}\" ", GetValueForQueryRenderEnumHTML(this.PreferredRendererForQueryViewerCharts));
			webControlProperties.AppendFormat("PreferredRendererForQueryViewerPivotsAndTables=\"{0}\" ", GetValueForQueryRenderEnumHTML(this.PreferredRendererForQueryViewerPivotsAndTables));
			return webControlProperties.ToString();
		}

		/// <summary>
		/// Builds the abstract layout form. It collects the settings as a dictionary and hands it
		/// to WebLayoutHelper.UserControl, together with the same control id as the HTML path and
		/// the type name QueryViewer.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			Dictionary<string, object> controlProperties = GetQueryPropertiesAbstract(webFormPart);

			// Uses this.FormDesignerPart.Model for the layout call, whereas the Object lookup
			// inside GetQueryPropertiesAbstract uses the model of the web form part passed in.
			return WebLayoutHelper.UserControl(this.FormDesignerPart.Model, GetControlNameFromId("QueryViewer"), "QueryViewer", controlProperties);
		}

		/// <summary>
		/// Collects the same settings as GetUserControlProperties, but as dictionary entries. It
		/// uses compact member-style spellings for ChartType, ShowAxesSelectors and the renderers,
		/// and plain ampersands before variable names. Dictionary.Add throws ArgumentException on a
		/// repeated key, so each key must be added at most once.
		/// </summary>
		private Dictionary<string, object> GetQueryPropertiesAbstract(WebFormPart webFormPart)
		{
			Dictionary<string, object> queryProperties = new Dictionary<string, object>();

			queryProperties.Add("Height", this.Height);
			queryProperties.Add("Width", this.Width);
			queryProperties.Add("FontFamily", this.FontFamily);
			queryProperties.Add("FontSize", this.FontSize);
			queryProperties.Add("FontColor", this.FontColor.Name);

			// Unlike the HTML path, the axis titles and AutoRefreshGroup are added only when
			// non-empty, so a null or empty title yields no XAxisTitle or YAxisTitle entry.
			if (!string.IsNullOrEmpty(this.xAxisTitle))
			{
				queryProperties.Add("XAxisTitle", this.xAxisTitle);
			}

			if (!string.IsNullOrEmpty(this.yAxisTitle))
			{
				queryProperties.Add("YAxisTitle", this.yAxisTitle);
			}

			if (!string.IsNullOrEmpty(this.AutoRefreshGroup))
			{
				queryProperties.Add("AutoRefreshGroup", this.AutoRefreshGroup);
			}

			// PageSize and ExportHeader are added even when empty, as on the HTML path.
			queryProperties.Add("PageSize", this.PageSize);
			queryProperties.Add("ExportHeader", this.ExportHeader);
			queryProperties.Add("HideMeasuresPropertiesBox", this.HideMeasuresPropertiesBox ? "True" : "False");
			queryProperties.Add("ExportToPDF", this.ExportToPDF ? "True" : "False");
			queryProperties.Add("UseCache", this.UseCache ? "True" : "False");
			queryProperties.Add("RememberLayout", this.RememberLayout ? "True" : "False");
			queryProperties.Add("DisableExpandCollapse", this.DisableExpandCollapse ? "True" : "False");
			queryProperties.Add("DisableColumnSort", this.DisableColumnSort ? "True" : "False");
			queryProperties.Add("ShowValues", this.ShowValues ? "True" : "False");
			queryProperties.Add("AutoResize", this.AutoResize ? "True" : "False");
			queryProperties.Add("Paging", this.Paging ? "True" : "False");
			queryProperties.Add("ExportToXML", this.ExportToXML ? "True" : "False");
			queryProperties.Add("ExportToHTML", this.ExportToHTML ? "True" : "False");
			queryProperties.Add("ExportToXLS", this.ExportToXLS ? "True" : "False");
			queryProperties.Add("ExportToXLSX", this.ExportToXLSX ? "True" : "False");
			queryProperties.Add("ShrinkToFit", this.ShrinkToFit ? "True" : "False");
			queryProperties.Add("AllowChangeAxesOrder", this.AllowChangeAxesOrder ? "True" : "False");
			// Stored under ExportHeaderHeight, matching the attribute name used on the HTML path.
			queryProperties.Add("ExportHeaderHeight", ExportHeaderSize);

			// The Object and ObjectName keys exist only when a query is bound; otherwise the
			// dictionary has no entry for either.
			if (this.Object != null)
			{
				KBObject kbObject = this.Object.GetKBObject(webFormPart.Model);
				queryProperties.Add("Object", this.Object.ToString());
				queryProperties.Add("ObjectName", kbObject.Name);
			}

			// The ampersand is kept raw here, so each value is & followed by the variable name,
			// not the escaped &amp; form that the HTML path writes.
			queryProperties.Add("Axes", string.Format("&{0}", GetVariableNameFromId("Axes")));
			queryProperties.Add("DragAndDropData", string.Format("&{0}", GetVariableNameFromId("DragAndDropData")));
			queryProperties.Add("FilterChangedData", string.Format("&{0}", GetVariableNameFromId("FilterChangedData")));
			queryProperties.Add("ItemClickData", string.Format("&{0}", GetVariableNameFromId("ItemClickData")));
			queryProperties.Add("ItemCollapseData", string.Format("&{0}", GetVariableNameFromId("ItemCollapseData")));
			queryProperties.Add("ItemDoubleClickData", string.Format("&{0}", GetVariableNameFromId("ItemDoubleClickData")));
			queryProperties.Add("ItemExpandData", string.Format("&{0}", GetVariableNameFromId("ItemExpandData")));
			queryProperties.Add("Parameters", string.Format("&{0}", GetVariableNameFromId("Parameters")));
			// This path uses the lower-case tokens flash and htmlandjs for the renderer
			// preferences.
			queryProperties.Add("PreferredRendererForQueryViewerCharts", GetValueForQueryRenderEnumAbstract(this.PreferredRendererForQueryViewerCharts));
			queryProperties.Add("PreferredRendererForQueryViewerPivotsAndTables", GetValueForQueryRenderEnumAbstract(this.PreferredRendererForQueryViewerPivotsAndTables));
			queryProperties.Add("XAxisLabels", this.XAxisLabels.ToString());
			// Chart types are passed as member-style names without spaces, so ColumnLine stays
			// ColumnLine instead of the HTML text Column &amp; Line. An unlisted value adds no
			// ChartType key.
			switch (this.ChartType)
			{
				case QueryViewerNode.ChartTypeEnum.Column:
					queryProperties.Add("ChartType", "Column");
					break;
				case QueryViewerNode.ChartTypeEnum.Column3D:
					queryProperties.Add("ChartType", "Column3D");
					break;
				case QueryViewerNode.ChartTypeEnum.StackedColumn:
					queryProperties.Add("ChartType", "StackedColumn");
					break;
				case QueryViewerNode.ChartTypeEnum.StackedColumn3D:
					queryProperties.Add("ChartType", "StackedColumn3D");
					break;
				case QueryViewerNode.ChartTypeEnum.Bar:
					queryProperties.Add("ChartType", "Bar");
					break;
				case QueryViewerNode.ChartTypeEnum.StackedBar:
					queryProperties.Add("ChartType", "StackedBar");
					break;
				case QueryViewerNode.ChartTypeEnum.Area:
					queryProperties.Add("ChartType", "Area");
					break;
				case QueryViewerNode.ChartTypeEnum.StackedArea:
					queryProperties.Add("ChartType", "StackedArea");
					break;
				case QueryViewerNode.ChartTypeEnum.Line:
					queryProperties.Add("ChartType", "Line");
					break;
				case QueryViewerNode.ChartTypeEnum.Timeline:
					queryProperties.Add("ChartType", "Timeline");
					break;
				case QueryViewerNode.ChartTypeEnum.Pie:
					queryProperties.Add("ChartType", "Pie");
					break;
				case QueryViewerNode.ChartTypeEnum.Pie3D:
					queryProperties.Add("ChartType", "Pie3D");
					break;
				case QueryViewerNode.ChartTypeEnum.Doughnut:
					queryProperties.Add("ChartType", "Doughnut");
					break;
				case QueryViewerNode.ChartTypeEnum.Funnel:
					queryProperties.Add("ChartType", "Funnel");
					break;
				case QueryViewerNode.ChartTypeEnum.ColumnLine:
					queryProperties.Add("ChartType", "ColumnLine");
					break;
				case QueryViewerNode.ChartTypeEnum.Column3DLine:
					queryProperties.Add("ChartType", "Column3DLine");
					break;
			}
			// Here the ShowAxesSelectors value repeats the AxesSelectorsEnum member name, for
			// example OnlyValuesSelector, rather than the HTML text Values only.
			switch (this.AxesSelectors)
			{
				case QueryViewerNode.AxesSelectorsEnum.BothSelectors:
					queryProperties.Add("ShowAxesSelectors", "BothSelectors");
					break;
				case QueryViewerNode.AxesSelectorsEnum.OnlyValuesSelector:
					queryProperties.Add("ShowAxesSelectors", "OnlyValuesSelector");
					break;
				case QueryViewerNode.AxesSelectorsEnum.OnlyFunctionTypeSelector:
					queryProperties.Add("ShowAxesSelectors", "OnlyFunctionTypeSelector");
					break;
				case QueryViewerNode.AxesSelectorsEnum.NoneSelector:
					queryProperties.Add("ShowAxesSelectors", "NoneSelector");
					break;
			}
			// Same rule as the HTML path: only ColumnsArea and RowsArea add a ShowDataLabelsIn
			// entry.
			switch (this.ShowDataLabels)
			{
				case QueryViewerNode.ShowDataLabelsEnum.ColumnsArea:
					queryProperties.Add("ShowDataLabelsIn", "Columns");
					break;
				case QueryViewerNode.ShowDataLabelsEnum.RowsArea:
					queryProperties.Add("ShowDataLabelsIn", "Rows");
					break;
			}
			// Type is added last, as its enum member name, matching the Type attribute text on the
			// HTML path.
			queryProperties.Add("Type", this.Type.ToString());
			return queryProperties;
		}

		/// <summary>
		/// Only AdobeFlashPlayer maps to flash; every other QueryRenderEnum value falls through to
		/// htmlandjs.
		/// </summary>
		private string GetValueForQueryRenderEnumAbstract(QueryRenderEnum render)
		{
			if (render == QueryRenderEnum.AdobeFlashPlayer)
			{
				return "flash";
			}
			return "htmlandjs";
		}

		/// <summary>
		/// HTML counterpart of GetValueForQueryRenderEnumAbstract: AdobeFlashPlayer stays
		/// AdobeFlashPlayer and every other value becomes JavaScript.
		/// </summary>
		private string GetValueForQueryRenderEnumHTML(QueryRenderEnum render)
		{
			if (render == QueryRenderEnum.AdobeFlashPlayer)
			{
				return "AdobeFlashPlayer";
			}
			return "JavaScript";
		}

		#endregion

		#region IVariablesGenerator
		/// <summary>
		/// Supplies the page variables behind the event data attributes, one per VariableDef id,
		/// each typed by parsing a type name into a new Variable of the web panel. Because it is an
		/// iterator, each variable is created only as the caller enumerates, and enumerating again
		/// creates new Variable objects.
		/// </summary>
		IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varParts)
		{
			// The variables part is expected to belong to a WebPanel; its Variables collection and
			// Model are used for every variable created below.
			WebPanel webPanel = varParts.KBObject as WebPanel;
			Variable variable;

			// Each variable is built against the panel's variable collection and then typed by
			// DataType.ParseInto. The second FormVariable argument matches the id in the
			// VariableDef attributes and in the generators' GetVariableNameFromId calls.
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
			// The dotted name refers to a type under QueryViewerAxes, giving a single Axis
			// variable next to the Axes one; Parameter is built the same way from
			// QueryViewerParameters.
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

		#region INodeIsVisibleProperty Members
		/// <summary>
		/// Called with a property name and the bag holding the current values. Only ChartType can
		/// be hidden; every other name returns true.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Reads Type from the supplied bag rather than from this.Type, so the answer reflects
			// the values being edited. ChartType is shown for every Type except PivotTable and
			// Table.
			if (propertyName == "ChartType")
				return propertyBag.GetPropertyValue<TypeEnum>("Type") != TypeEnum.PivotTable
				&& propertyBag.GetPropertyValue<TypeEnum>("Type") != TypeEnum.Table;

			return true;
		}
		#endregion

		/// <summary>
		/// Returns a fixed help page number for this node type.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 20183;
		}
	}
}
