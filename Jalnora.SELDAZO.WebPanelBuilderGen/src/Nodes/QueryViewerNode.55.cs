/*
 * Defines the designer node for a query viewer control on a web panel and turns its settings into
 * two generated forms. Every setting is stored in the node's property bag under a string key equal
 * to the property name. GetWebForm turns the settings into a gxQueryViewer markup tag, while
 * GetAbstractWebForm builds a key/value dictionary that WebLayoutHelper.UserControl consumes. Both
 * forms refer to variables by the ids declared in the VariableDef attributes, and GetVariables
 * yields one typed variable for each of those eleven ids. IsVisibleProperty hides ChartType unless
 * Type is Chart.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Security;
using System.Text;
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

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The first argument of each VariableDef is the id that GetVariableNameFromId looks up in both
	// generators and that GetVariables passes to FormVariable, so renaming one means renaming it
	// in all three places.
	[ControlDef("QueryViewer", ControlType_Enum.ContainerAndReference, ControlVisibilityType_Enum.NoneVisible, "QueryViewer_{InternalName}", false)]
	[VariableDef("Axes", VariableVisibilityType_Enum.Public, "{InternalName}_Axes", false)]
	[VariableDef("AggregationChangedData", VariableVisibilityType_Enum.Public, "{InternalName}_AggregationChangedData", false)]
	[VariableDef("DragAndDropData", VariableVisibilityType_Enum.Public, "{InternalName}_DragAndDropData", false)]
	[VariableDef("FilterChangedData", VariableVisibilityType_Enum.Public, "{InternalName}_FilterChangedData", false)]
	[VariableDef("ItemClickData", VariableVisibilityType_Enum.Public, "{InternalName}_ItemClickData", false)]
	[VariableDef("ItemCollapseData", VariableVisibilityType_Enum.Public, "{InternalName}_ItemCollapseData", false)]
	[VariableDef("ItemDoubleClickData", VariableVisibilityType_Enum.Public, "{InternalName}_ItemDoubleClickData", false)]
	[VariableDef("ItemExpandData", VariableVisibilityType_Enum.Public, "{InternalName}_ItemExpandData", false)]
	[VariableDef("Parameters", VariableVisibilityType_Enum.Public, "{InternalName}_Parameters", false)]
	[VariableDef("Axis", VariableVisibilityType_Enum.Public, "{InternalName}_Axis", false)]
	[VariableDef("Parameter", VariableVisibilityType_Enum.Public, "{InternalName}_Parameter", false)]
	[NodeDefinition("QueryViewer", false, "LanviRa.Resources.Icons, QueryViewer", typeof(Icons), InternalNameDescription="ControlName", InternalNameVisible= true, CaptionProperties="InternalName")]
	public class QueryViewerNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, INodeIsVisibleProperty
	{
		// Falls back to the base caption while InternalName is null or empty, so a node shows a
		// caption before it is named.
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(InternalName)) {
					return base.InternalCaption;
				}
				return this.InternalName;
			}
		}

		// Each property reads and writes the property bag through a literal key that repeats the
		// property name; IsVisibleProperty reads "Type" by that string, so the key and the name
		// must stay in step.
		[NodePropertyDefinition]
		[Category("General")]
		[DefaultValue("")]
		public string AutoRefreshGroup { get => GetPropertyValue<string>("AutoRefreshGroup"); set => SetPropertyValue("AutoRefreshGroup", value); }
		// Optional reference to a query object; both generators emit Object and ObjectName only
		// when this is not null.
		[NodePropertyDefinition]
		[Category("Data Bindings")]
		[DefaultValue("")]
		[KBObjectReferenceSettings(typeof(QueryObject))]
		public KBObjectReference Object { get => GetPropertyValue<KBObjectReference>("Object"); set => SetPropertyValue("Object", value); }
		[NodePropertyDefinition]
		[Category("Data Bindings")]
		[DefaultValue("false")]
		public bool UseCache { get => GetPropertyValue<bool>("UseCache"); set => SetPropertyValue("UseCache", value); }
		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue("false")]
		public bool ShrinkToFit { get => GetPropertyValue<bool>("ShrinkToFit"); set => SetPropertyValue("ShrinkToFit", value); }
		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue("false")]
		public bool AutoResize { get => GetPropertyValue<bool>("AutoResize"); set => SetPropertyValue("AutoResize", value); }
		// Width is a string checked by MeasureValidResolver rather than a number, and both
		// generators copy it unchanged, so a value such as "580" reaches the output exactly as
		// typed.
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
		public bool HideMeasuresPropertiesBox { get => GetPropertyValue<bool>("HideMeasuresPropertiesBox"); set => SetPropertyValue("HideMeasuresPropertiesBox", value); }
		// Has no DefaultValue attribute; both generators translate its value through a switch,
		// each into its own vocabulary.
		[NodePropertyDefinition]
		[Category("Appearance")]
		public AxesSelectorsEnum AxesSelectors { get => GetPropertyValue<AxesSelectorsEnum>("AxesSelectors"); set => SetPropertyValue("AxesSelectors", value); }
		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue("false")]
		public bool DisableExpandCollapse { get => GetPropertyValue<bool>("DisableExpandCollapse"); set => SetPropertyValue("DisableExpandCollapse", value); }
		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue("false")]
		public bool AllowChangeAxesOrder { get => GetPropertyValue<bool>("AllowChangeAxesOrder"); set => SetPropertyValue("AllowChangeAxesOrder", value); }
		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue("false")]
		public bool DisableColumnSort { get => GetPropertyValue<bool>("DisableColumnSort"); set => SetPropertyValue("DisableColumnSort", value); }
		// Font values are copied straight into the output; only FontColor is converted, through
		// Color.Name.
		[NodePropertyDefinition]
		[Category("Appearance/Font")]
		[DefaultValue("Verdana")]
		public string FontFamily { get => GetPropertyValue<string>("FontFamily"); set => SetPropertyValue("FontFamily", value); }
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Appearance/Font")]
		[DefaultValue("11")]
		public string FontSize { get => GetPropertyValue<string>("FontSize"); set => SetPropertyValue("FontSize", value); }
		[NodePropertyDefinition]
		[Category("Appearance/Font")]
		[DefaultValue("Black")]
		public Color FontColor { get => GetPropertyValue<Color>("FontColor"); set => SetPropertyValue("FontColor", value); }
		[NodePropertyDefinition]
		[Category("Export")]
		[DefaultValue("")]
		public string ExportHeader { get => GetPropertyValue<string>("ExportHeader"); set => SetPropertyValue("ExportHeader", value); }
		// Written under the attribute and key name ExportHeaderHeight in both forms, not
		// ExportHeaderSize.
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
		// Written with ToString in both forms, so the output is the enum member name, for example
		// "PivotTable"; it also controls whether ChartType is shown in the editor.
		[NodePropertyDefinition]
		[Category("Output")]
		public TypeEnum Type { get => GetPropertyValue<TypeEnum>("Type"); set => SetPropertyValue("Type", value); }
		// Hidden in the editor for PivotTable and Table by IsVisibleProperty, but both generators
		// still emit a ChartType value whatever Type holds.
		[NodePropertyDefinition]
		[Category("Output")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Type")]
		public ChartTypeEnum ChartType { get => GetPropertyValue<ChartTypeEnum>("ChartType"); set => SetPropertyValue("ChartType", value); }
		// Escaped in the markup and left out of the abstract dictionary when null or empty.
		[NodePropertyDefinition]
		[Category("Output")]
		public string xAxisTitle { get => GetPropertyValue<string>("xAxisTitle"); set => SetPropertyValue("xAxisTitle", value); }
		[NodePropertyDefinition]
		[Category("Output")]
		public string yAxisTitle { get => GetPropertyValue<string>("yAxisTitle"); set => SetPropertyValue("yAxisTitle", value); }
		// Each of the two renderer choices is translated by a separate helper for each form, so
		// the markup and the dictionary carry different strings for the same value.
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
		// Validated as a measure even though it is a row count; it is copied unchanged into both
		// forms.
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Output")]
		[DefaultValue("10")]
		public string PageSize { get => GetPropertyValue<string>("PageSize"); set => SetPropertyValue("PageSize", value); }
		// Emitted with ToString, giving "Diagonal" or "Horizontal" in both forms.
		[NodePropertyDefinition]
		[Category("Output")]
		public XAxisLabelsEnum XAxisLabels { get => GetPropertyValue<XAxisLabelsEnum>("XAxisLabels"); set => SetPropertyValue("XAxisLabels", value); }
		[NodePropertyDefinition]
		[Category("Output")]
		[DefaultValue(true)]
		public bool ShowValues { get => GetPropertyValue<bool>("ShowValues"); set => SetPropertyValue("ShowValues", value); }
		// Translated to "Columns" or "Rows" under the ShowDataLabelsIn name in both forms.
		[NodePropertyDefinition]
		[Category("Output")]
		public ShowDataLabelsEnum ShowDataLabels { get => GetPropertyValue<ShowDataLabelsEnum>("ShowDataLabels"); set => SetPropertyValue("ShowDataLabels", value); }
		[NodePropertyDefinition]
		[Category("State management")]
		[DefaultValue(true)]
		public bool RememberLayout { get => GetPropertyValue<bool>("RememberLayout"); set => SetPropertyValue("RememberLayout", value); }


		// Member names matter because Type is emitted with ToString, so renaming a member changes
		// the generated output.
		[TypeConverter(typeof(CustomEnumConverter))]
		public enum TypeEnum
		{
			PivotTable,
			Chart,
			Table
		}

		// Each member has a case in both ChartType switches, and neither switch has a default, so
		// a new member without a case in each produces no ChartType entry at all.
		[TypeConverter(typeof(CustomEnumConverter))]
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

		// Markup labels are "All", "Values only", "Indicators only" and "None"; the abstract form
		// uses the member names themselves.
		[TypeConverter(typeof(CustomEnumConverter))]
		public enum AxesSelectorsEnum
		{
			BothSelectors,
			OnlyValuesSelector,
			OnlyFunctionTypeSelector,
			NoneSelector
		}

		// Both helpers test only for AdobeFlashPlayer, so every other value maps to the
		// HTML/JavaScript string.
		[TypeConverter(typeof(CustomEnumConverter))]
		public enum QueryRenderEnum
		{
			AdobeFlashPlayer,
			HTMLAndJavaScript
		}

		[TypeConverter(typeof(CustomEnumConverter))]
		public enum XAxisLabelsEnum
		{
			Diagonal,
			Horizontal
		}

		// Only these two members produce a ShowDataLabelsIn entry; the generators emit nothing for
		// any other value.
		[TypeConverter(typeof(CustomEnumConverter))]
		public enum ShowDataLabelsEnum
		{
			ColumnsArea,
			RowsArea
		}

		public override int GetHelpPageId()
		{
			return 20183;
		}

		// Each attribute fragment from GetUserControlProperties ends with a space, so the
		// fragments join without separators and the tag closes after the last one.
		public string GetWebForm(WebFormPart webFormPart)
		{
			return string.Format("<gxQueryViewer {0} />", this.GetUserControlProperties(webFormPart));
		}

		// Builds the attribute list in a fixed order. Of the free-text values, only the two axis
		// titles and ExportHeader pass through SecurityElement.Escape; all other strings are
		// written as stored. The event-data variables are bound by name, and the enum settings are
		// mapped to display labels.
		private string GetUserControlProperties(WebFormPart webFormPart)
		{
			StringBuilder stringBuilder = new StringBuilder();
			// The "QueryViewer" id matches the ControlDef attribute, so this resolves the same
			// control name that GetAbstractWebForm passes separately.
			stringBuilder.AppendFormat("ControlName=\"{0}\" ", base.GetControlNameFromId("QueryViewer"));
			stringBuilder.AppendFormat("Height=\"{0}\" ", this.Height);
			stringBuilder.AppendFormat("Width=\"{0}\" ", this.Width);
			stringBuilder.AppendFormat("FontFamily=\"{0}\" ", this.FontFamily);
			stringBuilder.AppendFormat("FontSize=\"{0}\" ", this.FontSize);
			// Color.Name gives the known name, such as "Black", for a named color, and the ARGB
			// hex digits, such as "ff102030", for a color made from components.
			stringBuilder.AppendFormat("FontColor=\"{0}\" ", this.FontColor.Name);
			// SecurityElement.Escape replaces XML special characters with entities, so "Sales &
			// Cost" becomes "Sales &amp; Cost"; a null title comes back null and AppendFormat then
			// writes an empty value.
			stringBuilder.AppendFormat("XAxisTitle=\"{0}\" ", SecurityElement.Escape(this.xAxisTitle));
			stringBuilder.AppendFormat("YAxisTitle=\"{0}\" ", SecurityElement.Escape(this.yAxisTitle));
			stringBuilder.AppendFormat("AutoRefreshGroup=\"{0}\" ", this.AutoRefreshGroup);
			stringBuilder.AppendFormat("PageSize=\"{0}\" ", this.PageSize);
			stringBuilder.AppendFormat("ExportHeader=\"{0}\" ", SecurityElement.Escape(this.ExportHeader));
			// Booleans are written as the literals "True" and "False", the same spelling the
			// abstract dictionary uses.
			stringBuilder.AppendFormat("HideMeasuresPropertiesBox=\"{0}\" ", this.HideMeasuresPropertiesBox ? "True" : "False");
			stringBuilder.AppendFormat("ExportToPDF=\"{0}\" ", this.ExportToPDF ? "True" : "False");
			stringBuilder.AppendFormat("UseCache=\"{0}\" ", this.UseCache ? "True" : "False");
			stringBuilder.AppendFormat("RememberLayout=\"{0}\" ", this.RememberLayout ? "True" : "False");
			stringBuilder.AppendFormat("DisableExpandCollapse=\"{0}\" ", this.DisableExpandCollapse ? "True" : "False");
			stringBuilder.AppendFormat("DisableColumnSort=\"{0}\" ", this.DisableColumnSort ? "True" : "False");
			stringBuilder.AppendFormat("ShowValues=\"{0}\" ", this.ShowValues ? "True" : "False");
			stringBuilder.AppendFormat("AutoResize=\"{0}\" ", this.AutoResize ? "True" : "False");
			stringBuilder.AppendFormat("Paging=\"{0}\" ", this.Paging ? "True" : "False");
			stringBuilder.AppendFormat("ExportToXML=\"{0}\" ", this.ExportToXML ? "True" : "False");
			stringBuilder.AppendFormat("ExportToHTML=\"{0}\" ", this.ExportToHTML ? "True" : "False");
			stringBuilder.AppendFormat("ExportToXLS=\"{0}\" ", this.ExportToXLS ? "True" : "False");
			stringBuilder.AppendFormat("ExportToXLSX=\"{0}\" ", this.ExportToXLSX ? "True" : "False");
			stringBuilder.AppendFormat("ShrinkToFit=\"{0}\" ", this.ShrinkToFit ? "True" : "False");
			// The reference is resolved against the model of the web form part being generated;
			// Object carries the reference's ToString text and ObjectName the resolved object's
			// name.
			if (this.Object != null) {
				KBObject kBObject = this.Object.GetKBObject(webFormPart.Model);
				stringBuilder.AppendFormat("Object=\"{0}\" ", this.Object.ToString());
				stringBuilder.AppendFormat("ObjectName=\"{0}\" ", kBObject.Name);
			}
			// The markup form writes the entity &amp; so that the attribute text carries a leading
			// '&', which marks the value as a variable reference, e.g. Axes="&amp;QV1_Axes".
			// GetQueryPropertiesAbstract passes the same values with a plain '&'. Only the nine
			// event-data variables are bound here; Axis and Parameter are declared but never
			// written into the markup.
			stringBuilder.AppendFormat("Axes=\"&amp;{0}\" ", base.GetVariableNameFromId("Axes"));
			stringBuilder.AppendFormat("AggregationChangedData=\"&amp;{0}\" ", base.GetVariableNameFromId("AggregationChangedData"));
			stringBuilder.AppendFormat("DragAndDropData=\"&amp;{0}\" ", base.GetVariableNameFromId("DragAndDropData"));
			stringBuilder.AppendFormat("FilterChangedData=\"&amp;{0}\" ", base.GetVariableNameFromId("FilterChangedData"));
			stringBuilder.AppendFormat("ItemClickData=\"&amp;{0}\" ", base.GetVariableNameFromId("ItemClickData"));
			stringBuilder.AppendFormat("ItemCollapseData=\"&amp;{0}\" ", base.GetVariableNameFromId("ItemCollapseData"));
			stringBuilder.AppendFormat("ItemDoubleClickData=\"&amp;{0}\" ", base.GetVariableNameFromId("ItemDoubleClickData"));
			stringBuilder.AppendFormat("ItemExpandData=\"&amp;{0}\" ", base.GetVariableNameFromId("ItemExpandData"));
			stringBuilder.AppendFormat("Parameters=\"&amp;{0}\" ", base.GetVariableNameFromId("Parameters"));
			// Placed after the variable bindings; attribute order here differs from the dictionary
			// order, which matters only to readers comparing the two outputs.
			stringBuilder.AppendFormat("AllowChangeAxesOrder=\"{0}\" ", this.AllowChangeAxesOrder ? "True" : "False");
			stringBuilder.AppendFormat("ExportHeaderHeight=\"{0}\" ", this.ExportHeaderSize);
			stringBuilder.AppendFormat("XAxisLabels=\"{0}\" ", this.XAxisLabels.ToString());
			// The markup uses spaced display labels, such as Column3D giving "Column 3D". The two
			// combined types carry "&amp;", which the markup reader takes as a single '&', so
			// ColumnLine yields ChartType="Column &amp; Line".
			switch (this.ChartType) {
			case ChartTypeEnum.Column:
				stringBuilder.AppendFormat("ChartType=\"{0}\" ", "Column");
				break;
			case ChartTypeEnum.Column3D:
				stringBuilder.AppendFormat("ChartType=\"{0}\" ", "Column 3D");
				break;
			case ChartTypeEnum.StackedColumn:
				stringBuilder.AppendFormat("ChartType=\"{0}\" ", "Stacked column");
				break;
			case ChartTypeEnum.StackedColumn3D:
				stringBuilder.AppendFormat("ChartType=\"{0}\" ", "Stacked column 3D");
				break;
			case ChartTypeEnum.Bar:
				stringBuilder.AppendFormat("ChartType=\"{0}\" ", "Bar");
				break;
			case ChartTypeEnum.StackedBar:
				stringBuilder.AppendFormat("ChartType=\"{0}\" ", "Stacked bar");
				break;
			case ChartTypeEnum.Area:
				stringBuilder.AppendFormat("ChartType=\"{0}\" ", "Area");
				break;
			case ChartTypeEnum.StackedArea:
				stringBuilder.AppendFormat("ChartType=\"{0}\" ", "Stacked area");
				break;
			case ChartTypeEnum.Line:
				stringBuilder.AppendFormat("ChartType=\"{0}\" ", "Line");
				break;
			case ChartTypeEnum.Timeline:
				stringBuilder.AppendFormat("ChartType=\"{0}\" ", "Timeline");
				break;
			case ChartTypeEnum.Pie:
				stringBuilder.AppendFormat("ChartType=\"{0}\" ", "Pie");
				break;
			case ChartTypeEnum.Pie3D:
				stringBuilder.AppendFormat("ChartType=\"{0}\" ", "Pie3D");
				break;
			case ChartTypeEnum.Doughnut:
				stringBuilder.AppendFormat("ChartType=\"{0}\" ", "Doughnut");
				break;
			case ChartTypeEnum.Funnel:
				stringBuilder.AppendFormat("ChartType=\"{0}\" ", "Funnel");
				break;
			case ChartTypeEnum.ColumnLine:
				stringBuilder.AppendFormat("ChartType=\"{0}\" ", "Column &amp; Line");
				break;
			case ChartTypeEnum.Column3DLine:
				stringBuilder.AppendFormat("ChartType=\"{0}\" ", "Column 3D &amp; Line");
				break;
			}
			// For example, OnlyFunctionTypeSelector becomes ShowAxesSelectors="Indicators only".
			switch (this.AxesSelectors) {
			case AxesSelectorsEnum.BothSelectors:
				stringBuilder.AppendFormat("ShowAxesSelectors=\"{0}\" ", "All");
				break;
			case AxesSelectorsEnum.OnlyValuesSelector:
				stringBuilder.AppendFormat("ShowAxesSelectors=\"{0}\" ", "Values only");
				break;
			case AxesSelectorsEnum.OnlyFunctionTypeSelector:
				stringBuilder.AppendFormat("ShowAxesSelectors=\"{0}\" ", "Indicators only");
				break;
			case AxesSelectorsEnum.NoneSelector:
				stringBuilder.AppendFormat("ShowAxesSelectors=\"{0}\" ", "None");
				break;
			}
			// Works as a two-case switch: ColumnsArea takes the else branch and writes "Columns",
			// RowsArea writes "Rows", and any other value writes no attribute.
			ShowDataLabelsEnum showDataLabels = this.ShowDataLabels;
			if (showDataLabels != ShowDataLabelsEnum.ColumnsArea) {
				if (showDataLabels == ShowDataLabelsEnum.RowsArea) {
					stringBuilder.AppendFormat("ShowDataLabelsIn=\"{0}\" ", "Rows");
				}
			}
			else {
				stringBuilder.AppendFormat("ShowDataLabelsIn=\"{0}\" ", "Columns");
			}
			stringBuilder.AppendFormat("Type=\"{0}\" ", this.Type.ToString());
			// The markup gets "AdobeFlashPlayer" or "JavaScript"; the abstract form uses "flash"
			// or "htmlandjs" for the same choices.
			stringBuilder.AppendFormat("PreferredRendererForQueryViewerCharts=\"{0}\" ", this.GetValueForQueryRenderEnumHTML(this.PreferredRendererForQueryViewerCharts));
			stringBuilder.AppendFormat("PreferredRendererForQueryViewerPivotsAndTables=\"{0}\" ", this.GetValueForQueryRenderEnumHTML(this.PreferredRendererForQueryViewerPivotsAndTables));
			return stringBuilder.ToString();
		}

		// The control name is passed as its own argument rather than as a dictionary entry. The
		// layout helper receives the model of this node's FormDesignerPart, while Object inside
		// the dictionary is resolved against webFormPart.Model.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			Dictionary<string, object> queryPropertiesAbstract = this.GetQueryPropertiesAbstract(webFormPart);
			return WebLayoutHelper.UserControl(this.FormDesignerPart.Model, base.GetControlNameFromId("QueryViewer"), "QueryViewer", queryPropertiesAbstract);
		}

		// Holds the same settings as the markup, with three differences: values are raw rather
		// than entity-escaped, the titles and AutoRefreshGroup are left out when empty, and the
		// enum values use their own vocabulary. Dictionary.Add throws on a repeated key, so each
		// key must be added only once on any path.
		private Dictionary<string, object> GetQueryPropertiesAbstract(WebFormPart webFormPart)
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			dictionary.Add("Height", this.Height);
			dictionary.Add("Width", this.Width);
			dictionary.Add("FontFamily", this.FontFamily);
			dictionary.Add("FontSize", this.FontSize);
			dictionary.Add("FontColor", this.FontColor.Name);
			// Empty titles are skipped here, while the markup always writes XAxisTitle and
			// YAxisTitle, with an empty value when they are empty.
			if (!string.IsNullOrEmpty(this.xAxisTitle)) {
				dictionary.Add("XAxisTitle", this.xAxisTitle);
			}
			if (!string.IsNullOrEmpty(this.yAxisTitle)) {
				dictionary.Add("YAxisTitle", this.yAxisTitle);
			}
			if (!string.IsNullOrEmpty(this.AutoRefreshGroup)) {
				dictionary.Add("AutoRefreshGroup", this.AutoRefreshGroup);
			}
			dictionary.Add("PageSize", this.PageSize);
			// Unlike the titles, ExportHeader is always added, even when empty, and it is not
			// escaped.
			dictionary.Add("ExportHeader", this.ExportHeader);
			dictionary.Add("HideMeasuresPropertiesBox", this.HideMeasuresPropertiesBox ? "True" : "False");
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
			// Mirrors the markup branch: both keys appear only when a query reference is set.
			if (this.Object != null) {
				KBObject kBObject = this.Object.GetKBObject(webFormPart.Model);
				dictionary.Add("Object", this.Object.ToString());
				dictionary.Add("ObjectName", kBObject.Name);
			}
			dictionary.Add("Axes", string.Format("&{0}", base.GetVariableNameFromId("Axes")));
			dictionary.Add("AggregationChangedData", string.Format("&{0}", base.GetVariableNameFromId("AggregationChangedData")));
			dictionary.Add("DragAndDropData", string.Format("&{0}", base.GetVariableNameFromId("DragAndDropData")));
			dictionary.Add("FilterChangedData", string.Format("&{0}", base.GetVariableNameFromId("FilterChangedData")));
			dictionary.Add("ItemClickData", string.Format("&{0}", base.GetVariableNameFromId("ItemClickData")));
			dictionary.Add("ItemCollapseData", string.Format("&{0}", base.GetVariableNameFromId("ItemCollapseData")));
			dictionary.Add("ItemDoubleClickData", string.Format("&{0}", base.GetVariableNameFromId("ItemDoubleClickData")));
			dictionary.Add("ItemExpandData", string.Format("&{0}", base.GetVariableNameFromId("ItemExpandData")));
			dictionary.Add("Parameters", string.Format("&{0}", base.GetVariableNameFromId("Parameters")));
			// Both renderer keys go through the abstract helper, so AdobeFlashPlayer becomes
			// "flash" and every other value "htmlandjs".
			dictionary.Add("PreferredRendererForQueryViewerCharts", this.GetValueForQueryRenderEnumAbstract(this.PreferredRendererForQueryViewerCharts));
			dictionary.Add("PreferredRendererForQueryViewerPivotsAndTables", this.GetValueForQueryRenderEnumAbstract(this.PreferredRendererForQueryViewerPivotsAndTables));
			// XAxisLabels uses the member name here, as in the markup.
			dictionary.Add("XAxisLabels", this.XAxisLabels.ToString());
			// Here the labels are the enum member names without spaces, such as "StackedColumn3D",
			// where the markup uses "Stacked column 3D"; the two combined types are the exception.
			switch (this.ChartType) {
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
			// These two entries keep the "&amp;" form used by the markup builder, unlike the raw
			// '&' used for the variable references above.
			case ChartTypeEnum.ColumnLine:
				dictionary.Add("ChartType", "Column &amp; Line");
				break;
			case ChartTypeEnum.Column3DLine:
				dictionary.Add("ChartType", "Column 3D &amp; Line");
				break;
			}
			// Uses the enum member names, so NoneSelector gives "NoneSelector" here but "None" in
			// the markup.
			switch (this.AxesSelectors) {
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
			// Same mapping as the markup builder: ColumnsArea gives "Columns", RowsArea gives
			// "Rows", and any other value adds no key.
			ShowDataLabelsEnum showDataLabels = this.ShowDataLabels;
			if (showDataLabels != ShowDataLabelsEnum.ColumnsArea) {
				if (showDataLabels == ShowDataLabelsEnum.RowsArea) {
					dictionary.Add("ShowDataLabelsIn", "Rows");
				}
			}
			else {
				dictionary.Add("ShowDataLabelsIn", "Columns");
			}
			// Added last, with the same ToString text as the markup Type attribute.
			dictionary.Add("Type", this.Type.ToString());
			return dictionary;
		}

		// Value vocabulary for the abstract dictionary; any value other than AdobeFlashPlayer
		// gives "htmlandjs".
		private string GetValueForQueryRenderEnumAbstract(QueryRenderEnum render)
		{
			if (QueryRenderEnum.AdobeFlashPlayer == render) {
				return "flash";
			}
			return "htmlandjs";
		}

		// Value vocabulary for the markup tag; any value other than AdobeFlashPlayer gives
		// "JavaScript".
		private string GetValueForQueryRenderEnumHTML(QueryRenderEnum render)
		{
			if (QueryRenderEnum.AdobeFlashPlayer == render) {
				return "AdobeFlashPlayer";
			}
			return "JavaScript";
		}

		// An iterator, so nothing runs until the caller enumerates it, and each enumeration builds
		// fresh Variable objects. varParts.KBObject must be a WebPanel; otherwise the cast gives
		// null and the first step throws when it reads Variables. Each variable gets its type by
		// parsing a type name against the panel's model and is paired with the VariableDef id used
		// by the generators.
		IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varParts)
		{
			WebPanel webPanel = varParts.KBObject as WebPanel;

			Variable variable = new Variable(webPanel.Variables);
			// The second FormVariable argument must equal the id passed to GetVariableNameFromId,
			// for example "DragAndDropData", or the name bound in the markup will not match this
			// variable.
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
			DataType.ParseInto(webPanel.Model, "QueryViewerAggregationChangedData", variable);
			yield return new FormVariable(variable, "AggregationChangedData");

			variable = new Variable(webPanel.Variables);
			DataType.ParseInto(webPanel.Model, "QueryViewerItemClickData", variable);
			yield return new FormVariable(variable, "ItemClickData");

			variable = new Variable(webPanel.Variables);
			DataType.ParseInto(webPanel.Model, "QueryViewerItemDoubleClickData", variable);
			yield return new FormVariable(variable, "ItemDoubleClickData");

			variable = new Variable(webPanel.Variables);
			// Axes and Parameters are the two variables bound in the markup. Axis and Parameter,
			// which follow each of them, parse dotted type names under those same types.
			DataType.ParseInto(webPanel.Model, "QueryViewerAxes", variable);
			yield return new FormVariable(variable, "Axes");

			variable = new Variable(webPanel.Variables);
			DataType.ParseInto(webPanel.Model, "QueryViewerAxes.Axis", variable);
			yield return new FormVariable(variable, "Axis");

			variable = new Variable(webPanel.Variables);
			DataType.ParseInto(webPanel.Model, "QueryViewerParameters", variable);
			yield return new FormVariable(variable, "Parameters");

			variable = new Variable(webPanel.Variables);
			DataType.ParseInto(webPanel.Model, "QueryViewerParameters.Parameter", variable);
			yield return new FormVariable(variable, "Parameter");
		}

		// Returns true for every property except ChartType, which is visible only when Type is
		// Chart. For example, with Type = Table the first comparison is false and the Table test
		// fails, so ChartType is hidden. Type is read from the property bag being edited, not from
		// this node.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			return propertyName != "ChartType" || (propertyBag.GetPropertyValue<TypeEnum>("Type") != TypeEnum.PivotTable && propertyBag.GetPropertyValue<TypeEnum>("Type") != TypeEnum.Table);
		}
	}
}
