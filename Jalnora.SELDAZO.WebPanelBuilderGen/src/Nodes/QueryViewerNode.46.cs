/*
 * Describes a query viewer user control placed on a web panel, keeps its settings and turns them
 * into two outputs. Each property reads and writes a value in the node's property store under a
 * key equal to its own name. GetWebForm and GetAbstractWebForm both read those same values, so a
 * new setting must be added to both builders to appear in both outputs. GetWebForm writes one
 * gxQueryViewer tag with escaped attribute text, while GetAbstractWebForm fills a dictionary for
 * WebLayoutHelper.UserControl. Both outputs point at the helper variables that GetVariables
 * declares, named through the VariableDef patterns on the class, and IsVisibleProperty hides
 * ChartType when the output Type is a pivot table or a plain table.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;

using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.GXplorer.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("QueryViewer", false, "LanviRa.Resources.Icons, QueryViewer", typeof(LanviRa.Resources.Icons), InternalNameVisible = true,
		InternalNameDescription = "ControlName",
		CaptionProperties = "InternalName")]
	[ControlDef("QueryViewer", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Basic, "QueryViewer_{InternalName}", false)]
	[VariableDef("Axes", VariableVisibilityType_Enum.NeverVisible, "{InternalName}_Axes", false)]
	[VariableDef("Axis", VariableVisibilityType_Enum.NeverVisible, "{InternalName}_Axis", false)]
	[VariableDef("DragAndDropData", VariableVisibilityType_Enum.NeverVisible, "{InternalName}_DragAndDropData", false)]
	[VariableDef("FilterChangedData", VariableVisibilityType_Enum.NeverVisible, "{InternalName}_FilterChangedData", false)]
	[VariableDef("ItemClickData", VariableVisibilityType_Enum.NeverVisible, "{InternalName}_ItemClickData", false)]
	[VariableDef("ItemCollapseData", VariableVisibilityType_Enum.NeverVisible, "{InternalName}_ItemCollapseData", false)]
	[VariableDef("ItemDoubleClickData", VariableVisibilityType_Enum.NeverVisible, "{InternalName}_ItemDoubleClickData", false)]
	[VariableDef("ItemExpandData", VariableVisibilityType_Enum.NeverVisible, "{InternalName}_ItemExpandData", false)]
	[VariableDef("Parameter", VariableVisibilityType_Enum.NeverVisible, "{InternalName}_Parameter", false)]
	[VariableDef("Parameters", VariableVisibilityType_Enum.NeverVisible, "{InternalName}_Parameters", false)]
	public partial class QueryViewerNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, INodeIsVisibleProperty
	{
		// The caption follows the control name: with an InternalName of "Sales" the node shows
		// "Sales", and only an empty or null name falls back to the base caption.
		public override string InternalCaption
		{
			get
			{
				return !string.IsNullOrEmpty(this.InternalName) ? InternalName : base.InternalCaption;
			}
		}

		// Both outputs pass this group name through, but the abstract bag leaves the key out when
		// it is null or empty, while the markup always writes AutoRefreshGroup, even as an empty
		// attribute.
		[NodePropertyDefinition]
		[DefaultValue("")]
		[Category("General")]
		public string AutoRefreshGroup
		{
			get { return GetPropertyValue<string>("AutoRefreshGroup"); }
			set { SetPropertyValue("AutoRefreshGroup", value); }
		}

		// Holds a reference limited to query objects. When set, both outputs write its ToString
		// text as Object and add ObjectName only if the reference resolves to an object in the web
		// form's model; when null, neither key is written.
		[KBObjectReferenceSettings(typeof(QueryObject))]
		[Category("Data Bindings")]
		[NodePropertyDefinition]
		[DefaultValue("")]
		public KBObjectReference Object
		{
			get { return GetPropertyValue<KBObjectReference>("Object"); }
			set { SetPropertyValue("Object", value); }
		}

		[Category("Data Bindings")]
		[NodePropertyDefinition]
		[DefaultValue("false")]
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

		// Width and Height are kept as strings checked by MeasureValidResolver rather than as
		// numbers, and both outputs copy them as typed, so the defaults give Height="470" and
		// Width="580" in the markup.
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

		// Has no DefaultValue attribute; its four enum values map to different spellings in each
		// output, and a value outside those four writes no ShowAxesSelectors entry at all.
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

		// Only the color's Name reaches the outputs, so the default Black is written as
		// FontColor="Black".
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

		// Stored under ExportHeaderSize but written to both outputs under the key
		// ExportHeaderHeight.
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

		// Chooses the kind of output; both builders write its enum name verbatim, and
		// IsVisibleProperty reads it to decide whether ChartType is shown.
		[NodePropertyDefinition]
		[Category("Output")]
		public TypeEnum Type
		{
			get { return GetPropertyValue<TypeEnum>("Type"); }
			set { SetPropertyValue("Type", value); }
		}

		// The resolver argument names Type, the property whose value IsVisibleProperty checks
		// before showing this one.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Type")]
		[Category("Output")]
		public ChartTypeEnum ChartType
		{
			get { return GetPropertyValue<ChartTypeEnum>("ChartType"); }
			set { SetPropertyValue("ChartType", value); }
		}

		// The axis titles are escaped before going into markup attributes, while the abstract bag
		// receives them raw and leaves them out when empty.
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

		// There are two separate renderer choices, one for charts and one for pivots and tables,
		// and each output translates them with its own helper.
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

		[NodePropertyDefinition]
		[DefaultValue(true)]
		[Category("Output")]
		public bool Paging
		{
			get { return GetPropertyValue<bool>("Paging"); }
			set { SetPropertyValue("Paging", value); }
		}

		// Kept as a string checked by MeasureValidResolver and copied unchanged into both outputs,
		// so the default writes PageSize="10".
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

		// Wraps the attribute list in a self-closing tag. Every attribute the builder writes ends
		// in a space, so the result looks like <gxQueryViewer ControlName="..." Height="470" ...
		// /> with one extra space before the closing slash.
		public string GetWebForm(WebFormPart webFormPart)
		{
			return string.Format("<gxQueryViewer {0} />", GetUserControlProperties(webFormPart));
		}

		// Builds the attribute text in a fixed order: plain values, spelled-out booleans, the
		// query reference, the variable references, then the values chosen by enum switches. The
		// axis titles and export header go through SecurityElement.Escape so that quotes,
		// ampersands and angle brackets in them cannot break the attribute.
		private string GetUserControlProperties(WebFormPart webFormPart)
		{
			StringBuilder builder = new StringBuilder();

			// The id QueryViewer matches the ControlDef entry on the class, whose pattern is
			// QueryViewer_{InternalName}, and GetAbstractWebForm passes the same id, so both
			// outputs name the control alike.
			builder.AppendFormat("ControlName=\"{0}\" ", GetControlNameFromId("QueryViewer"));
			builder.AppendFormat("Height=\"{0}\" ", Height);
			builder.AppendFormat("Width=\"{0}\" ", Width);
			builder.AppendFormat("FontFamily=\"{0}\" ", FontFamily);
			builder.AppendFormat("FontSize=\"{0}\" ", FontSize);
			builder.AppendFormat("FontColor=\"{0}\" ", FontColor.Name);
			builder.AppendFormat("XAxisTitle=\"{0}\" ", System.Security.SecurityElement.Escape(xAxisTitle));
			builder.AppendFormat("YAxisTitle=\"{0}\" ", System.Security.SecurityElement.Escape(yAxisTitle));
			builder.AppendFormat("AutoRefreshGroup=\"{0}\" ", AutoRefreshGroup);
			builder.AppendFormat("PageSize=\"{0}\" ", PageSize);
			builder.AppendFormat("ExportHeader=\"{0}\" ", System.Security.SecurityElement.Escape(ExportHeader));

			// Each boolean is written as the word True or False, and the abstract bag uses the
			// same two words for the same settings.
			builder.AppendFormat("HideMeasuresPropertiesBox=\"{0}\" ", HideMeasuresPropertiesBox ? "True" : "False");
			builder.AppendFormat("ExportToPDF=\"{0}\" ", ExportToPDF ? "True" : "False");
			builder.AppendFormat("UseCache=\"{0}\" ", UseCache ? "True" : "False");
			builder.AppendFormat("RememberLayout=\"{0}\" ", RememberLayout ? "True" : "False");
			builder.AppendFormat("DisableExpandCollapse=\"{0}\" ", DisableExpandCollapse ? "True" : "False");
			builder.AppendFormat("DisableColumnSort=\"{0}\" ", DisableColumnSort ? "True" : "False");
			builder.AppendFormat("ShowValues=\"{0}\" ", ShowValues ? "True" : "False");
			builder.AppendFormat("AutoResize=\"{0}\" ", AutoResize ? "True" : "False");
			builder.AppendFormat("Paging=\"{0}\" ", Paging ? "True" : "False");
			builder.AppendFormat("ExportToXML=\"{0}\" ", ExportToXML ? "True" : "False");
			builder.AppendFormat("ExportToHTML=\"{0}\" ", ExportToHTML ? "True" : "False");
			builder.AppendFormat("ExportToXLS=\"{0}\" ", ExportToXLS ? "True" : "False");
			builder.AppendFormat("ExportToXLSX=\"{0}\" ", ExportToXLSX ? "True" : "False");
			builder.AppendFormat("ShrinkToFit=\"{0}\" ", ShrinkToFit ? "True" : "False");

			// The reference is resolved against webFormPart.Model; when it does not resolve,
			// Object is still written but ObjectName is left out.
			if (Object != null)
			{
				KBObject o = Object.GetKBObject(webFormPart.Model);
				builder.AppendFormat("Object=\"{0}\" ", Object.ToString());
				if (o != null)
					builder.AppendFormat("ObjectName=\"{0}\" ", o.Name);
			}

			// The variable references are written as "&amp;" because this text becomes markup
			// inside an attribute value. The abstract property bag below uses a bare "&" for the
			// same references. Each name comes from its VariableDef pattern, so an InternalName of
			// "Sales" yields "&amp;Sales_Axes".
			builder.AppendFormat("Axes=\"&amp;{0}\" ", GetVariableNameFromId("Axes"));
			builder.AppendFormat("DragAndDropData=\"&amp;{0}\" ", GetVariableNameFromId("DragAndDropData"));
			builder.AppendFormat("FilterChangedData=\"&amp;{0}\" ", GetVariableNameFromId("FilterChangedData"));
			builder.AppendFormat("ItemClickData=\"&amp;{0}\" ", GetVariableNameFromId("ItemClickData"));
			builder.AppendFormat("ItemCollapseData=\"&amp;{0}\" ", GetVariableNameFromId("ItemCollapseData"));
			builder.AppendFormat("ItemDoubleClickData=\"&amp;{0}\" ", GetVariableNameFromId("ItemDoubleClickData"));
			builder.AppendFormat("ItemExpandData=\"&amp;{0}\" ", GetVariableNameFromId("ItemExpandData"));
			builder.AppendFormat("Parameters=\"&amp;{0}\" ", GetVariableNameFromId("Parameters"));

			builder.AppendFormat("AllowChangeAxesOrder=\"{0}\" ", AllowChangeAxesOrder ? "True" : "False");
			builder.AppendFormat("ExportHeaderHeight=\"{0}\" ", ExportHeaderSize);
			// XAxisLabels is written as its enum name, with no translation table, and the abstract
			// bag does the same.
			builder.AppendFormat("XAxisLabels=\"{0}\" ", XAxisLabels.ToString());

			// The markup uses spaced display names such as "Stacked column 3D". A ChartType not
			// listed here writes no ChartType attribute.
			switch (ChartType)
			{
				case ChartTypeEnum.Column:
					builder.AppendFormat("ChartType=\"Column\" ");
					break;
				case ChartTypeEnum.Column3D:
					builder.AppendFormat("ChartType=\"Column 3D\" ");
					break;
				case ChartTypeEnum.StackedColumn:
					builder.AppendFormat("ChartType=\"Stacked column\" ");
					break;
				case ChartTypeEnum.StackedColumn3D:
					builder.AppendFormat("ChartType=\"Stacked column 3D\" ");
					break;
				case ChartTypeEnum.Bar:
					builder.AppendFormat("ChartType=\"Bar\" ");
					break;
				case ChartTypeEnum.StackedBar:
					builder.AppendFormat("ChartType=\"Stacked bar\" ");
					break;
				case ChartTypeEnum.Area:
					builder.AppendFormat("ChartType=\"Area\" ");
					break;
				case ChartTypeEnum.StackedArea:
					builder.AppendFormat("ChartType=\"Stacked area\" ");
					break;
				case ChartTypeEnum.Line:
					builder.AppendFormat("ChartType=\"Line\" ");
					break;
				case ChartTypeEnum.Timeline:
					builder.AppendFormat("ChartType=\"Timeline\" ");
					break;
				case ChartTypeEnum.Pie:
					builder.AppendFormat("ChartType=\"Pie\" ");
					break;
				case ChartTypeEnum.Pie3D:
					builder.AppendFormat("ChartType=\"Pie3D\" ");
					break;
				case ChartTypeEnum.Doughnut:
					builder.AppendFormat("ChartType=\"Doughnut\" ");
					break;
				case ChartTypeEnum.Funnel:
					builder.AppendFormat("ChartType=\"Funnel\" ");
					break;
				case ChartTypeEnum.ColumnLine:
					// The ampersand is written already as &amp; because this literal goes straight
					// into an attribute value and, unlike the titles, does not pass through
					// SecurityElement.Escape.
					builder.AppendFormat("ChartType=\"Column &amp; Line\" ");
					break;
				case ChartTypeEnum.Column3DLine:
					builder.AppendFormat("ChartType=\"Column 3D &amp; Line\" ");
					break;
			}

			// OnlyFunctionTypeSelector is written as "Indicators only" and BothSelectors as "All",
			// so the markup wording does not follow the enum names that the abstract bag uses.
			switch (AxesSelectors)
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

			// Only the two listed areas write ShowDataLabelsIn; any other ShowDataLabels value
			// leaves the attribute out.
			switch (ShowDataLabels)
			{
				case ShowDataLabelsEnum.ColumnsArea:
					builder.Append("ShowDataLabelsIn=\"Columns\" ");
					break;
				case ShowDataLabelsEnum.RowsArea:
					builder.Append("ShowDataLabelsIn=\"Rows\" ");
					break;
			}

			builder.AppendFormat("Type=\"{0}\" ", Type.ToString());
			// Both renderer settings pass through GetValueForQueryRenderEnumHTML, so the markup
			// only ever holds AdobeFlashPlayer or JavaScript for them.
			builder.AppendFormat("PreferredRendererForQueryViewerCharts=\"{0}\" ", GetValueForQueryRenderEnumHTML(PreferredRendererForQueryViewerCharts));
			builder.AppendFormat("PreferredRendererForQueryViewerPivotsAndTables=\"{0}\" ", GetValueForQueryRenderEnumHTML(PreferredRendererForQueryViewerPivotsAndTables));

			return builder.ToString();
		}

		// The property bag and the control name are handed to WebLayoutHelper.UserControl together
		// with the model from FormDesignerPart, while the query reference inside the bag is
		// resolved against webFormPart.Model.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			Dictionary<string, object> queryProperties = GetQueryPropertiesAbstract(webFormPart);
			return WebLayoutHelper.UserControl(FormDesignerPart.Model,
				GetControlNameFromId("QueryViewer"), "QueryViewer", queryProperties);
		}

		// Collects the same settings as the markup builder, but as key/value pairs. Dictionary.Add
		// throws on a key that is already present, so each key must be added at most once here.
		// Values go in unescaped, and variable references carry a bare ampersand.
		private Dictionary<string, object> GetQueryPropertiesAbstract(WebFormPart webFormPart)
		{
			Dictionary<string, object> propertyBag = new Dictionary<string, object>();

			propertyBag.Add("Height", Height);
			propertyBag.Add("Width", Width);

			propertyBag.Add("FontFamily", FontFamily);
			propertyBag.Add("FontSize", FontSize);
			propertyBag.Add("FontColor", FontColor.Name);
			// The titles and the refresh group are left out of the bag when null or empty, whereas
			// PageSize and ExportHeader are always added, even when empty.
			if (!string.IsNullOrEmpty(xAxisTitle))
				propertyBag.Add("XAxisTitle", xAxisTitle);

			if (!string.IsNullOrEmpty(yAxisTitle))
				propertyBag.Add("YAxisTitle", yAxisTitle);

			if (!string.IsNullOrEmpty(AutoRefreshGroup))
				propertyBag.Add("AutoRefreshGroup", AutoRefreshGroup);

			propertyBag.Add("PageSize", PageSize);
			propertyBag.Add("ExportHeader", ExportHeader);

			propertyBag.Add("HideMeasuresPropertiesBox", HideMeasuresPropertiesBox ? "True" : "False");
			propertyBag.Add("ExportToPDF", ExportToPDF ? "True" : "False");
			propertyBag.Add("UseCache", UseCache ? "True" : "False");
			propertyBag.Add("RememberLayout", RememberLayout ? "True" : "False");
			propertyBag.Add("DisableExpandCollapse", DisableExpandCollapse ? "True" : "False");
			propertyBag.Add("DisableColumnSort", DisableColumnSort ? "True" : "False");
			propertyBag.Add("ShowValues", ShowValues ? "True" : "False");
			propertyBag.Add("AutoResize", AutoResize ? "True" : "False");
			propertyBag.Add("Paging", Paging ? "True" : "False");
			propertyBag.Add("ExportToXML", ExportToXML ? "True" : "False");
			propertyBag.Add("ExportToHTML", ExportToHTML ? "True" : "False");
			propertyBag.Add("ExportToXLS", ExportToXLS ? "True" : "False");
			propertyBag.Add("ExportToXLSX", ExportToXLSX ? "True" : "False");
			propertyBag.Add("ShrinkToFit", ShrinkToFit ? "True" : "False");
			propertyBag.Add("AllowChangeAxesOrder", AllowChangeAxesOrder ? "True" : "False");
			propertyBag.Add("ExportHeaderHeight", ExportHeaderSize);

			// Same resolution rule as the markup: Object is added whenever a reference is set, and
			// ObjectName only when it resolves in webFormPart.Model.
			if (Object != null)
			{
				KBObject o = Object.GetKBObject(webFormPart.Model);
				propertyBag.Add("Object", Object.ToString());
				if (o != null)
					propertyBag.Add("ObjectName", o.Name);
			}

			// For a node named Sales this adds the value "&Sales_Axes", the bare form of the
			// reference that the markup writes as "&amp;Sales_Axes".
			propertyBag.Add("Axes", string.Format("&{0}", GetVariableNameFromId("Axes")));
			propertyBag.Add("DragAndDropData", string.Format("&{0}", GetVariableNameFromId("DragAndDropData")));
			propertyBag.Add("FilterChangedData", string.Format("&{0}", GetVariableNameFromId("FilterChangedData")));
			propertyBag.Add("ItemClickData", string.Format("&{0}", GetVariableNameFromId("ItemClickData")));
			propertyBag.Add("ItemCollapseData", string.Format("&{0}", GetVariableNameFromId("ItemCollapseData")));
			propertyBag.Add("ItemDoubleClickData", string.Format("&{0}", GetVariableNameFromId("ItemDoubleClickData")));
			propertyBag.Add("ItemExpandData", string.Format("&{0}", GetVariableNameFromId("ItemExpandData")));
			propertyBag.Add("Parameters", string.Format("&{0}", GetVariableNameFromId("Parameters")));

			// The abstract renderer values are the lower-case tokens from
			// GetValueForQueryRenderEnumAbstract, not the names used in the markup.
			propertyBag.Add("PreferredRendererForQueryViewerCharts", GetValueForQueryRenderEnumAbstract(PreferredRendererForQueryViewerCharts));
			propertyBag.Add("PreferredRendererForQueryViewerPivotsAndTables", GetValueForQueryRenderEnumAbstract(PreferredRendererForQueryViewerPivotsAndTables));
			propertyBag.Add("XAxisLabels", XAxisLabels.ToString());

			// Abstract chart names are the enum names without spaces, unlike the spaced
			// spellings used in the markup. An unlisted value adds no ChartType key.
			switch (ChartType)
			{
				case ChartTypeEnum.Column:
					propertyBag.Add("ChartType", "Column");
					break;
				case ChartTypeEnum.Column3D:
					propertyBag.Add("ChartType", "Column3D");
					break;
				case ChartTypeEnum.StackedColumn:
					propertyBag.Add("ChartType", "StackedColumn");
					break;
				case ChartTypeEnum.StackedColumn3D:
					propertyBag.Add("ChartType", "StackedColumn3D");
					break;
				case ChartTypeEnum.Bar:
					propertyBag.Add("ChartType", "Bar");
					break;
				case ChartTypeEnum.StackedBar:
					propertyBag.Add("ChartType", "StackedBar");
					break;
				case ChartTypeEnum.Area:
					propertyBag.Add("ChartType", "Area");
					break;
				case ChartTypeEnum.StackedArea:
					propertyBag.Add("ChartType", "StackedArea");
					break;
				case ChartTypeEnum.Line:
					propertyBag.Add("ChartType", "Line");
					break;
				case ChartTypeEnum.Timeline:
					propertyBag.Add("ChartType", "Timeline");
					break;
				case ChartTypeEnum.Pie:
					propertyBag.Add("ChartType", "Pie");
					break;
				case ChartTypeEnum.Pie3D:
					propertyBag.Add("ChartType", "Pie3D");
					break;
				case ChartTypeEnum.Doughnut:
					propertyBag.Add("ChartType", "Doughnut");
					break;
				case ChartTypeEnum.Funnel:
					propertyBag.Add("ChartType", "Funnel");
					break;
				case ChartTypeEnum.ColumnLine:
					propertyBag.Add("ChartType", "ColumnLine");
					break;
				case ChartTypeEnum.Column3DLine:
					propertyBag.Add("ChartType", "Column3DLine");
					break;
			}

			// Here the selector values are the enum names themselves, so BothSelectors stays
			// "BothSelectors" where the markup says "All".
			switch (AxesSelectors)
			{
				case AxesSelectorsEnum.BothSelectors:
					propertyBag.Add("ShowAxesSelectors", "BothSelectors");
					break;
				case AxesSelectorsEnum.OnlyValuesSelector:
					propertyBag.Add("ShowAxesSelectors", "OnlyValuesSelector");
					break;
				case AxesSelectorsEnum.OnlyFunctionTypeSelector:
					propertyBag.Add("ShowAxesSelectors", "OnlyFunctionTypeSelector");
					break;
				case AxesSelectorsEnum.NoneSelector:
					propertyBag.Add("ShowAxesSelectors", "NoneSelector");
					break;
			}

			// Same two label areas and the same Columns and Rows values as the markup; any other
			// value adds no ShowDataLabelsIn key.
			switch (ShowDataLabels)
			{
				case ShowDataLabelsEnum.ColumnsArea:
					propertyBag.Add("ShowDataLabelsIn", "Columns");
					break;
				case ShowDataLabelsEnum.RowsArea:
					propertyBag.Add("ShowDataLabelsIn", "Rows");
					break;
			}

			// Type is added last and, as in the markup, holds its enum name.
			propertyBag.Add("Type", Type.ToString());

			return propertyBag;
		}

		// Only AdobeFlashPlayer maps to "flash"; every other renderer value, including any value
		// added to the enum later, maps to "htmlandjs".
		private string GetValueForQueryRenderEnumAbstract(QueryRenderEnum render)
		{
			return render == QueryRenderEnum.AdobeFlashPlayer ? "flash" : "htmlandjs";
		}

		// Same two-way split as the abstract helper: AdobeFlashPlayer stays "AdobeFlashPlayer" and
		// every other value becomes "JavaScript".
		private string GetValueForQueryRenderEnumHTML(QueryRenderEnum render)
		{
			return render == QueryRenderEnum.AdobeFlashPlayer ? "AdobeFlashPlayer" : "JavaScript";
		}

		// Declares the ten helper variables that the VariableDef attributes name, one FormVariable
		// per id. Being an iterator, it does nothing until enumerated, and each variable is
		// created and typed only when the caller asks for the next item.
		IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varParts)
		{
			// The cast expects the variables part to belong to a web panel, because the new
			// variables are attached to that panel's variable collection and typed from its model.
			WebPanel panel = varParts.KBObject as WebPanel;

			// Each step builds a new Variable on the panel's collection, sets its type from a type
			// name with ParseInto, and tags it with the id that GetVariableNameFromId turns into
			// the generated name in both outputs.
			Variable variable = new Variable(panel.Variables);
			Jalnora.Genexus.Common.Types.DataType.ParseInto(panel.Model, "QueryViewerDragAndDropData", variable);
			yield return new FormVariable(variable, "DragAndDropData");

			variable = new Variable(panel.Variables);
			Jalnora.Genexus.Common.Types.DataType.ParseInto(panel.Model, "QueryViewerItemExpandData", variable);
			yield return new FormVariable(variable, "ItemExpandData");

			variable = new Variable(panel.Variables);
			Jalnora.Genexus.Common.Types.DataType.ParseInto(panel.Model, "QueryViewerItemCollapseData", variable);
			yield return new FormVariable(variable, "ItemCollapseData");

			variable = new Variable(panel.Variables);
			Jalnora.Genexus.Common.Types.DataType.ParseInto(panel.Model, "QueryViewerFilterChangedData", variable);
			yield return new FormVariable(variable, "FilterChangedData");

			variable = new Variable(panel.Variables);
			Jalnora.Genexus.Common.Types.DataType.ParseInto(panel.Model, "QueryViewerItemClickData", variable);
			yield return new FormVariable(variable, "ItemClickData");

			variable = new Variable(panel.Variables);
			Jalnora.Genexus.Common.Types.DataType.ParseInto(panel.Model, "QueryViewerItemDoubleClickData", variable);
			yield return new FormVariable(variable, "ItemDoubleClickData");

			variable = new Variable(panel.Variables);
			Jalnora.Genexus.Common.Types.DataType.ParseInto(panel.Model, "QueryViewerAxes", variable);
			yield return new FormVariable(variable, "Axes");

			variable = new Variable(panel.Variables);
			// Axis and Parameter are typed from dotted names under QueryViewerAxes and
			// QueryViewerParameters rather than from names of their own.
			Jalnora.Genexus.Common.Types.DataType.ParseInto(panel.Model, "QueryViewerAxes.Axis", variable);
			yield return new FormVariable(variable, "Axis");

			variable = new Variable(panel.Variables);
			Jalnora.Genexus.Common.Types.DataType.ParseInto(panel.Model, "QueryViewerParameters", variable);
			yield return new FormVariable(variable, "Parameters");

			variable = new Variable(panel.Variables);
			Jalnora.Genexus.Common.Types.DataType.ParseInto(panel.Model, "QueryViewerParameters.Parameter", variable);
			yield return new FormVariable(variable, "Parameter");
		}

		// Returns false only for ChartType when the stored Type is PivotTable or Table; every
		// other property, and ChartType for any other Type, stays visible. For example, with Type
		// set to PivotTable the ChartType row is hidden, yet both builders still write the stored
		// ChartType value.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if ((propertyName == "ChartType") && (propertyBag.GetPropertyValue<TypeEnum>("Type") == TypeEnum.PivotTable || propertyBag.GetPropertyValue<TypeEnum>("Type") == TypeEnum.Table))
				return false;

			return true;
		}

		// Returns a fixed help page id for this node.
		public override int GetHelpPageId()
		{
			return 20183;
		}
	}
}
