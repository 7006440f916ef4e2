/*
 * Describes a query viewer control for a web panel designer and turns its settings into form
 * output. Each setting is kept in the node's property bag under its own name string and read back
 * through typed getters. GetWebForm writes those settings as attributes of a self-closing
 * gxQueryViewer element. GetAbstractWebForm collects the same settings into a dictionary and
 * passes it to WebLayoutHelper.UserControl. The two builders write a few values in different
 * spellings, such as chart types, axis selectors and renderers. GetVariables yields the ten
 * variables the control binds to, and IsVisibleProperty hides ChartType when Type shows a pivot
 * table or a table.
 */
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Action;
using System;
using System.Collections.Generic;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using System.ComponentModel;
using Artech.GXplorer.Common.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using LanviRa.Resources;
using Artech.Genexus.Common;
using System.Drawing;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDef("QueryViewer", ControlType_Enum.normal, ControlVisibilityType_Enum.onlyProject, "QueryViewer_{InternalName}")]
	[NodeDefinition("QueryViewer", false, "LanviRa.Resources.Icons, QueryViewer", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	[VariableDef("ItemDoubleClickData", VariableVisibilityType_Enum.persist, "{InternalName}_ItemDoubleClickData")]
	[VariableDef("Axes", VariableVisibilityType_Enum.persist, "{InternalName}_Axes")]
	[VariableDef("ItemCollapseData", VariableVisibilityType_Enum.persist, "{InternalName}_ItemCollapseData")]
	[VariableDef("ItemClickData", VariableVisibilityType_Enum.persist, "{InternalName}_ItemClickData")]
	[VariableDef("Parameter", VariableVisibilityType_Enum.persist, "{InternalName}_Parameter")]
	[VariableDef("Parameters", VariableVisibilityType_Enum.persist, "{InternalName}_Parameters")]
	[VariableDef("Axis", VariableVisibilityType_Enum.persist, "{InternalName}_Axis")]
	[VariableDef("FilterChangedData", VariableVisibilityType_Enum.persist, "{InternalName}_FilterChangedData")]
	[VariableDef("DragAndDropData", VariableVisibilityType_Enum.persist, "{InternalName}_DragAndDropData")]
	[VariableDef("ItemExpandData", VariableVisibilityType_Enum.persist, "{InternalName}_ItemExpandData")]
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2216:DisposableTypesShouldDeclareFinalizer")]
	public partial class QueryViewerNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, INodeIsVisibleProperty
	{
	    // Uses InternalName as the caption whenever it is set and falls back to the base caption
	    // when it is null or empty.
	    public override string InternalCaption =>
		    string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName;

		#region Properties

		[DefaultValue("")]
		[Category("General")]
		[NodePropertyDefinition]
		public string AutoRefreshGroup
		{
			// The key string passed to the property bag must match the one used by the setter, or
			// the value is stored under one key and read from another.
			get { return GetPropertyValue<string>("AutoRefreshGroup"); }
			set { SetPropertyValue("AutoRefreshGroup", value); }
		}


		// Limited to query objects by the reference settings. When no reference is set, both form
		// builders leave out the Object and ObjectName entries.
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
			// Read by both form builders and written as the text True or False.
			get { return GetPropertyValue<bool>("UseCache"); }
			set { SetPropertyValue("UseCache", value); }
		}

		[DefaultValue("false")]
		[NodePropertyDefinition]
		[Category("Appearance")]
		public bool ShrinkToFit
		{
			// Like every flag here, the property bag holds a typed bool, and the form builders
			// convert it to the text True or False.
			get { return base.GetPropertyValue<bool>("ShrinkToFit"); }
			set { base.SetPropertyValue("ShrinkToFit", value); }
		}

		[DefaultValue("false")]
		[NodePropertyDefinition]
		[Category("Appearance")]
		public bool AutoResize
		{
			// Written as AutoResize in both forms, next to ShowValues and Paging.
			get { return GetPropertyValue<bool>("AutoResize"); }
			set { SetPropertyValue("AutoResize", value); }
		}

		// Kept as a string and checked by MeasureValidResolver, then copied as-is into both forms.
		// The default is "580".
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
			// Kept as a string like Width, with "470" as the default. Both builders copy it
			// exactly as entered.
			get { return GetPropertyValue<string>("Height"); }
			set { SetPropertyValue("Height", value); }
		}

		[DefaultValue("false")]
		[NodePropertyDefinition]
		[Category("Appearance")]
		public bool HideMeasuresPropertiesBox
		{
			get { return GetPropertyValue<bool>("HideMeasuresPropertiesBox"); }
			set { SetPropertyValue("HideMeasuresPropertiesBox", value); }
		}

		// Has no DefaultValue. The form builders map the four known members to text, and any other
		// value writes no ShowAxesSelectors entry.
		[NodePropertyDefinition]
		[Category("Appearance")]
		public AxesSelectorsEnum AxesSelectors
		{
			get { return GetPropertyValue<AxesSelectorsEnum>("AxesSelectors"); }
			set { SetPropertyValue("AxesSelectors", value); }
		}

		[DefaultValue("false")]
		[NodePropertyDefinition]
		[Category("Appearance")]
		public bool DisableExpandCollapse
		{
			get { return GetPropertyValue<bool>("DisableExpandCollapse"); }
			set { SetPropertyValue("DisableExpandCollapse", value); }
		}

		[DefaultValue("false")]
		[NodePropertyDefinition]
		[Category("Appearance")]
		public bool AllowChangeAxesOrder
		{
			get { return GetPropertyValue<bool>("AllowChangeAxesOrder"); }
			set { SetPropertyValue("AllowChangeAxesOrder", value); }
		}

		[DefaultValue("false")]
		[NodePropertyDefinition]
		[Category("Appearance")]
		public bool DisableColumnSort
		{
			get { return GetPropertyValue<bool>("DisableColumnSort"); }
			set { SetPropertyValue("DisableColumnSort", value); }
		}

		[DefaultValue("Verdana")]
		[NodePropertyDefinition]
		[Category("Appearance/Font")]
		public string FontFamily
		{
			// Copied into both forms exactly as entered. The default is "Verdana".
			get { return GetPropertyValue<string>("FontFamily"); }
			set { SetPropertyValue("FontFamily", value); }
		}

		[DefaultValue("11")]
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Appearance/Font")]
		public string FontSize
		{
			// A string checked by MeasureValidResolver, like Width and Height. The default is
			// "11".
			get { return GetPropertyValue<string>("FontSize"); }
			set { SetPropertyValue("FontSize", value); }
		}

		[DefaultValue("Black")]
		[NodePropertyDefinition]
		[Category("Appearance/Font")]
		public Color FontColor
		{
			// Written out through Color.Name, so Black becomes "Black". A color built from raw
			// ARGB values comes out as its hex ARGB name instead.
			get { return GetPropertyValue<Color>("FontColor"); }
			set { SetPropertyValue("FontColor", value); }
		}

		[DefaultValue("")]
		[NodePropertyDefinition]
		[Category("Export")]
		public string ExportHeader
		{
			// Always written in both forms, even when empty, unlike the axis titles and
			// AutoRefreshGroup.
			get { return GetPropertyValue<string>("ExportHeader"); }
			set { SetPropertyValue("ExportHeader", value); }
		}

		[DefaultValue("0")]
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Export")]
		public string ExportHeaderSize
		{
            // Both builders write this under the name ExportHeaderHeight, not ExportHeaderSize.
            get { return GetPropertyValue<string>("ExportHeaderSize"); }
            set { SetPropertyValue("ExportHeaderSize", value); }
		}

		[DefaultValue(true)]
		[NodePropertyDefinition]
		[Category("Export")]
		public bool ExportToXML
		{
			get { return GetPropertyValue<bool>("ExportToXML"); }
			set { SetPropertyValue("ExportToXML", value); }
		}

		[DefaultValue(true)]
		[NodePropertyDefinition]
		[Category("Export")]
		public bool ExportToHTML
		{
            get { return GetPropertyValue<bool>("ExportToHTML"); }
            set { SetPropertyValue("ExportToHTML", value); }
		}

		[DefaultValue(true)]
		[NodePropertyDefinition]
		[Category("Export")]
		public bool ExportToXLS
		{
			get { return GetPropertyValue<bool>("ExportToXLS"); }
			set { SetPropertyValue("ExportToXLS", value); }
		}

		[DefaultValue(true)]
		[NodePropertyDefinition]
		[Category("Export")]
		public bool ExportToXLSX
		{
			get { return GetPropertyValue<bool>("ExportToXLSX"); }
			set { SetPropertyValue("ExportToXLSX", value); }
		}

		[DefaultValue(true)]
		[NodePropertyDefinition]
		[Category("Export")]
		public bool ExportToPDF
		{
			get { return GetPropertyValue<bool>("ExportToPDF"); }
			set { SetPropertyValue("ExportToPDF", value); }
		}

		[NodePropertyDefinition]
		[Category("Output")]
		public TypeEnum Type
		{
			// Written through ToString, so the enum member name appears in the output.
			// IsVisibleProperty also reads it to decide whether ChartType is shown.
			get { return GetPropertyValue<TypeEnum>("Type"); }
			set { SetPropertyValue("Type", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Type")]
		[Category("Output")]
		public ChartTypeEnum ChartType
		{
			// The visibility resolver re-checks this property when Type changes. The actual
			// decision is made in IsVisibleProperty.
			get { return GetPropertyValue<ChartTypeEnum>("ChartType"); }
			set { SetPropertyValue("ChartType", value); }
		}

		[NodePropertyDefinition]
		[Category("Output")]
		public string xAxisTitle
		{
			// The property name starts with a lower-case letter, but both builders write it as
			// XAxisTitle. The markup form always includes it, while the abstract form adds it only
			// when it is non-empty.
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

		[NodePropertyDefinition]
		[Category("Output")]
		public QueryRenderEnum PreferredRendererForQueryViewerCharts
		{
			// Only AdobeFlashPlayer is told apart when this is written out. Every other value maps
			// to the JavaScript or htmlandjs renderer.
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

		[DefaultValue(true)]
		[NodePropertyDefinition]
		[Category("Output")]
		public bool Paging
		{
			get { return GetPropertyValue<bool>("Paging"); }
			set { SetPropertyValue("Paging", value); }
		}

		[DefaultValue("10")]
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Output")]
		public string PageSize
		{
			// A string checked by MeasureValidResolver, with "10" as the default. It is written in
			// both forms whether or not Paging is on.
			get { return GetPropertyValue<string>("PageSize"); }
			set { SetPropertyValue("PageSize", value); }
		}

		[NodePropertyDefinition]
		[Category("Output")]
		public XAxisLabelsEnum XAxisLabels
		{
			// Written through ToString in both forms, so the output uses the enum member name.
			get { return GetPropertyValue<XAxisLabelsEnum>("XAxisLabels"); }
			set { SetPropertyValue("XAxisLabels", value); }
		}

		[DefaultValue(true)]
		[NodePropertyDefinition]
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
			// Only ColumnsArea and RowsArea produce a ShowDataLabelsIn entry. Any other value
			// leaves it out.
			get { return GetPropertyValue<ShowDataLabelsEnum>("ShowDataLabels"); }
			set { SetPropertyValue("ShowDataLabels", value); }
		}

		[DefaultValue(true)]
		[NodePropertyDefinition]
		[Category("State management")]
		public bool RememberLayout
		{
			// Written as True or False in both forms, like the other flags.
			get { return GetPropertyValue<bool>("RememberLayout"); }
			set { SetPropertyValue("RememberLayout", value); }
		}
		#endregion


		#region IWebFormGenerator Members

		// Every attribute from GetUserControlProperties ends with a space, so the result looks
		// like <gxQueryViewer ControlName="…" … />.
		public string GetWebForm(WebFormPart webFormPart)
		{
			return string.Format("<gxQueryViewer {0} />", GetUserControlProperties(webFormPart));
		}

		private string GetUserControlProperties(WebFormPart webFormPart)
		{
			// Attributes are added in a fixed order: layout, fonts, axis titles, flags, query
			// reference, variable bindings, chart options, type and renderers.
			StringBuilder sb = new StringBuilder();
			// GetAbstractWebForm uses the same id, "QueryViewer", so both forms name the control
			// the same way.
			sb.AppendFormat("ControlName=\"{0}\" ", GetControlNameFromId("QueryViewer"));
			sb.AppendFormat("Height=\"{0}\" ", Height);
			sb.AppendFormat("Width=\"{0}\" ", Width);
			sb.AppendFormat("FontFamily=\"{0}\" ", FontFamily);
			sb.AppendFormat("FontSize=\"{0}\" ", FontSize);
			sb.AppendFormat("FontColor=\"{0}\" ", FontColor.Name);

			// Chart properties
			sb.AppendFormat("XAxisTitle=\"{0}\" ", xAxisTitle);
			sb.AppendFormat("YAxisTitle=\"{0}\" ", yAxisTitle);

			// Text values are placed between quotes without escaping, so a value that holds a
			// quote character ends up inside the attribute as written.
			sb.AppendFormat("AutoRefreshGroup=\"{0}\" ", AutoRefreshGroup);
			sb.AppendFormat("PageSize=\"{0}\" ", PageSize);
			sb.AppendFormat("ExportHeader=\"{0}\" ", ExportHeader);
			// Each flag is written as the literal text True or False, not through a format string.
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

			// With no query reference, both Object and ObjectName are left out.
			if (Object != null)
			{
				// Resolved against the model of the web form part. If the reference does not
				// resolve, Object is still written but ObjectName is not.
				KBObject queryObject = Object.GetKBObject(webFormPart.Model);
				sb.AppendFormat("Object=\"{0}\" ", Object.ToString());
				if (queryObject != null)
					sb.AppendFormat("ObjectName=\"{0}\" ", queryObject.Name);
			}

			// The ampersand is written as "&amp;" because this text sits inside markup. The
			// abstract form adds the same bindings with a plain "&". The names come from
			// GetVariableNameFromId, so they must match the ids in the VariableDef attributes on
			// the class and the FormVariable names in GetVariables. Renaming one side alone breaks
			// the binding.
			sb.AppendFormat("Axes=\"&amp;{0}\" ", GetVariableNameFromId("Axes"));
			sb.AppendFormat("DragAndDropData=\"&amp;{0}\" ", GetVariableNameFromId("DragAndDropData"));
			sb.AppendFormat("FilterChangedData=\"&amp;{0}\" ", GetVariableNameFromId("FilterChangedData"));
			sb.AppendFormat("ItemClickData=\"&amp;{0}\" ", GetVariableNameFromId("ItemClickData"));
			sb.AppendFormat("ItemCollapseData=\"&amp;{0}\" ", GetVariableNameFromId("ItemCollapseData"));
			sb.AppendFormat("ItemDoubleClickData=\"&amp;{0}\" ", GetVariableNameFromId("ItemDoubleClickData"));
			sb.AppendFormat("ItemExpandData=\"&amp;{0}\" ", GetVariableNameFromId("ItemExpandData"));
			sb.AppendFormat("Parameters=\"&amp;{0}\" ", GetVariableNameFromId("Parameters"));

			sb.AppendFormat("AllowChangeAxesOrder=\"{0}\" ", AllowChangeAxesOrder ? "True" : "False");
			// ExportHeaderSize is written under this attribute name.
			sb.AppendFormat("ExportHeaderHeight=\"{0}\" ", ExportHeaderSize);

			// Uses the enum member name, the same text the abstract form gets.
			sb.AppendFormat("XAxisLabels=\"{0}\" ", XAxisLabels.ToString());

			// Chart Options
			switch (ChartType)
			{
				// Chart types are written as display text with spaces, for example StackedColumn3D
				// becomes "Stacked column 3D". A value matching no case writes no ChartType
				// attribute.
				case ChartTypeEnum.Column:
					sb.AppendFormat("ChartType=\"Column\" ");
					break;
				case ChartTypeEnum.Column3D:
					sb.AppendFormat("ChartType=\"Column 3D\" ");
					break;
				case ChartTypeEnum.StackedColumn:
					sb.AppendFormat("ChartType=\"Stacked column\" ");
					break;
				case ChartTypeEnum.StackedColumn3D:
					sb.AppendFormat("ChartType=\"Stacked column 3D\" ");
					break;
				case ChartTypeEnum.Bar:
					sb.AppendFormat("ChartType=\"Bar\" ");
					break;
				case ChartTypeEnum.StackedBar:
					sb.AppendFormat("ChartType=\"Stacked bar\" ");
					break;
				case ChartTypeEnum.Area:
					sb.AppendFormat("ChartType=\"Area\" ");
					break;
				case ChartTypeEnum.StackedArea:
					sb.AppendFormat("ChartType=\"Stacked area\" ");
					break;
				case ChartTypeEnum.Line:
					sb.AppendFormat("ChartType=\"Line\" ");
					break;
				case ChartTypeEnum.Timeline:
					sb.AppendFormat("ChartType=\"Timeline\" ");
					break;
				case ChartTypeEnum.Pie:
					sb.AppendFormat("ChartType=\"Pie\" ");
					break;
				case ChartTypeEnum.Pie3D:
					sb.AppendFormat("ChartType=\"Pie3D\" ");
					break;
				case ChartTypeEnum.Doughnut:
					sb.AppendFormat("ChartType=\"Doughnut\" ");
					break;
				case ChartTypeEnum.Funnel:
					sb.AppendFormat("ChartType=\"Funnel\" ");
					break;
				case ChartTypeEnum.ColumnLine:
					// The ampersand in the combined chart types is escaped because the value sits
					// inside markup.
					sb.AppendFormat("ChartType=\"Column &amp; Line\" ");
					break;
				case ChartTypeEnum.Column3DLine:
					sb.AppendFormat("ChartType=\"Column 3D &amp; Line\" ");
					break;
				default:
					break;
			}



			// Chart axis
			switch (AxesSelectors)
			{
				// These display texts differ from the abstract form. For example,
				// OnlyFunctionTypeSelector becomes "Indicators only" here but
				// "OnlyFunctionTypeSelector" there.
				case AxesSelectorsEnum.BothSelectors:
					sb.AppendFormat("ShowAxesSelectors=\"All\" ");
					break;
				case AxesSelectorsEnum.OnlyValuesSelector:
					sb.AppendFormat("ShowAxesSelectors=\"Values only\" ");
					break;
				case AxesSelectorsEnum.OnlyFunctionTypeSelector:
					sb.AppendFormat("ShowAxesSelectors=\"Indicators only\" ");
					break;
				case AxesSelectorsEnum.NoneSelector:
					sb.AppendFormat("ShowAxesSelectors=\"None\" ");
					break;
				default:
					break;
			}

			// Chart data labels
			switch (ShowDataLabels)
			{
				// Only two values are mapped. Any other member writes no ShowDataLabelsIn
				// attribute.
				case ShowDataLabelsEnum.ColumnsArea:
					sb.AppendFormat("ShowDataLabelsIn=\"Columns\" ");
					break;
				case ShowDataLabelsEnum.RowsArea:
					sb.AppendFormat("ShowDataLabelsIn=\"Rows\" ");
					break;
				default:
					break;
			}
			// Query render
			sb.AppendFormat("Type=\"{0}\" ", Type.ToString());

			// Uses the markup spelling of the renderer, either JavaScript or AdobeFlashPlayer.
			sb.AppendFormat("PreferredRendererForQueryViewerCharts=\"{0}\" ", GetValueForQueryRenderEnumHTML(PreferredRendererForQueryViewerCharts));
			sb.AppendFormat("PreferredRendererForQueryViewerPivotsAndTables=\"{0}\" ", GetValueForQueryRenderEnumHTML(PreferredRendererForQueryViewerPivotsAndTables));

			// The string keeps its trailing space, and GetWebForm places it directly before the
			// closing "/>".
			return sb.ToString();
		}

		// The property dictionary resolves Object against webFormPart.Model, while the helper gets
		// FormDesignerPart.Model.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			Dictionary<string, object> properties = GetQueryPropertiesAbstract(webFormPart);
			return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.UserControl(FormDesignerPart.Model, GetControlNameFromId("QueryViewer"), "QueryViewer", properties);
		}

		private Dictionary<string, object> GetQueryPropertiesAbstract(WebFormPart webFormPart)
		{
			// Dictionary.Add throws on a duplicate key. Each key here is added at most once per
			// call, because every switch adds at most one entry.
			Dictionary<string, object> properties = new Dictionary<string, object>();

			// Layout and font values are added exactly as stored, the same as in the markup form.
			properties.Add("Height", Height);
			properties.Add("Width", Width);
			properties.Add("FontFamily", FontFamily);
			properties.Add("FontSize", FontSize);
			properties.Add("FontColor", FontColor.Name);

			// Unlike the markup form, empty axis titles and an empty AutoRefreshGroup are left out
			// of the dictionary.
			if (!String.IsNullOrEmpty(xAxisTitle)) properties.Add("XAxisTitle", xAxisTitle);
			if (!String.IsNullOrEmpty(yAxisTitle)) properties.Add("YAxisTitle", yAxisTitle);
			if (!String.IsNullOrEmpty(AutoRefreshGroup)) properties.Add("AutoRefreshGroup", AutoRefreshGroup);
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
			properties.Add("Paging", Paging ? "True" : "False");
			properties.Add("ExportToXML", ExportToXML ? "True" : "False");
			properties.Add("ExportToHTML", ExportToHTML ? "True" : "False");
			properties.Add("ExportToXLS", ExportToXLS ? "True" : "False");
			properties.Add("ExportToXLSX", ExportToXLSX ? "True" : "False");
			properties.Add("ShrinkToFit", ShrinkToFit ? "True" : "False");
			properties.Add("AllowChangeAxesOrder", AllowChangeAxesOrder ? "True" : "False");
			// Keeps the same ExportHeaderHeight name as the markup form, so ExportHeaderSize is
			// renamed in both outputs.
			properties.Add("ExportHeaderHeight", ExportHeaderSize);
			if (Object != null)
			{
				// If the reference does not resolve, Object is still added but ObjectName is not.
				KBObject queryObject = Object.GetKBObject(webFormPart.Model);
				properties.Add("Object", Object.ToString());
				if (queryObject != null)
					properties.Add("ObjectName", queryObject.Name);
			}

			// A plain "&" is used here because the dictionary values are not markup text.
			properties.Add("Axes", string.Format("&{0}", GetVariableNameFromId("Axes")));
			properties.Add("DragAndDropData", string.Format("&{0}", GetVariableNameFromId("DragAndDropData")));
			properties.Add("FilterChangedData", string.Format("&{0}", GetVariableNameFromId("FilterChangedData")));
			properties.Add("ItemClickData", string.Format("&{0}", GetVariableNameFromId("ItemClickData")));
			properties.Add("ItemCollapseData", string.Format("&{0}", GetVariableNameFromId("ItemCollapseData")));
			properties.Add("ItemDoubleClickData", string.Format("&{0}", GetVariableNameFromId("ItemDoubleClickData")));
			properties.Add("ItemExpandData", string.Format("&{0}", GetVariableNameFromId("ItemExpandData")));
			properties.Add("Parameters", string.Format("&{0}", GetVariableNameFromId("Parameters")));

			// Uses the abstract spelling of the renderer, either htmlandjs or flash.
			properties.Add("PreferredRendererForQueryViewerCharts", GetValueForQueryRenderEnumAbstract(PreferredRendererForQueryViewerCharts));
			properties.Add("PreferredRendererForQueryViewerPivotsAndTables", GetValueForQueryRenderEnumAbstract(PreferredRendererForQueryViewerPivotsAndTables));
			properties.Add("XAxisLabels", XAxisLabels.ToString());

			// Chart Options
			switch (ChartType)
			{
				// Chart types are written as compact names without spaces, such as
				// "StackedColumn3D", where the markup form writes "Stacked column 3D". An
				// unmatched value adds no ChartType key.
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
				default:
					break;
			}

			// Chart axis
			switch (AxesSelectors)
			{
				// The abstract form uses the enum member names as the values.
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

			// Chart data labels
			switch (ShowDataLabels)
			{
				// Uses the same "Columns" and "Rows" text as the markup form. Other members add no
				// key.
				case ShowDataLabelsEnum.ColumnsArea:
					properties.Add("ShowDataLabelsIn", "Columns");
					break;
				case ShowDataLabelsEnum.RowsArea:
					properties.Add("ShowDataLabelsIn", "Rows");
					break;
				default:
					break;
			}

			// Added last. The enum member name is used as it is in the markup form.
			properties.Add("Type", Type.ToString());

			return properties;
		}

		// Any value other than AdobeFlashPlayer gives "htmlandjs". For example, a renderer set to
		// JavaScript gives "htmlandjs", and only AdobeFlashPlayer gives "flash".
		private string GetValueForQueryRenderEnumAbstract(QueryRenderEnum render)
		{
			if (render != QueryRenderEnum.AdobeFlashPlayer)
				return "htmlandjs";

			return "flash";
		}

		// The same test as the abstract version, but with the markup spellings. Any value other
		// than AdobeFlashPlayer gives "JavaScript".
		private string GetValueForQueryRenderEnumHTML(QueryRenderEnum render)
		{
			if (render != QueryRenderEnum.AdobeFlashPlayer)
				return "JavaScript";

			return "AdobeFlashPlayer";
		}

		#endregion

		#region IVariablesGenerator Members

		// An iterator, so nothing runs until the caller enumerates. Each variable is built against
		// the web panel's variable collection and typed by ParseInto from a type name. The second
		// FormVariable argument is the id that must match a VariableDef attribute and the binding
		// names in the form builders.
		IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varParts)
		{
			// The code that follows reads Variables and Model from this object, so it relies on
			// the part belonging to a WebPanel.
			var webPanel = varParts.KBObject as Jalnora.Genexus.Common.Objects.WebPanel;

            // FormVariables
            {
                // A new Variable is created for each yield. Only the local reference is reused, so
                // callers get ten separate objects.
                Jalnora.Genexus.Common.Variable variable = new Jalnora.Genexus.Common.Variable(webPanel.Variables);
                Jalnora.Genexus.Common.Types.DataType.ParseInto(webPanel.Model, "QueryViewerDragAndDropData", variable);
                yield return new FormVariable(variable, "DragAndDropData");

                variable = new Jalnora.Genexus.Common.Variable(webPanel.Variables);
                Jalnora.Genexus.Common.Types.DataType.ParseInto(webPanel.Model, "QueryViewerItemExpandData", variable);
                yield return new FormVariable(variable, "ItemExpandData");

                variable = new Jalnora.Genexus.Common.Variable(webPanel.Variables);
                Jalnora.Genexus.Common.Types.DataType.ParseInto(webPanel.Model, "QueryViewerItemCollapseData", variable);
                yield return new FormVariable(variable, "ItemCollapseData");

                variable = new Jalnora.Genexus.Common.Variable(webPanel.Variables);
                Jalnora.Genexus.Common.Types.DataType.ParseInto(webPanel.Model, "QueryViewerFilterChangedData", variable);
                yield return new FormVariable(variable, "FilterChangedData");

                variable = new Jalnora.Genexus.Common.Variable(webPanel.Variables);
                Jalnora.Genexus.Common.Types.DataType.ParseInto(webPanel.Model, "QueryViewerItemClickData", variable);
                yield return new FormVariable(variable, "ItemClickData");

                variable = new Jalnora.Genexus.Common.Variable(webPanel.Variables);
                Jalnora.Genexus.Common.Types.DataType.ParseInto(webPanel.Model, "QueryViewerItemDoubleClickData", variable);
                yield return new FormVariable(variable, "ItemDoubleClickData");

                variable = new Jalnora.Genexus.Common.Variable(webPanel.Variables);
                // The collection type and its item type, "QueryViewerAxes.Axis", are yielded as
                // two variables. Only Axes is bound as an attribute in the form builders.
                Jalnora.Genexus.Common.Types.DataType.ParseInto(webPanel.Model, "QueryViewerAxes", variable);
                yield return new FormVariable(variable, "Axes");

                variable = new Jalnora.Genexus.Common.Variable(webPanel.Variables);
                Jalnora.Genexus.Common.Types.DataType.ParseInto(webPanel.Model, "QueryViewerAxes.Axis", variable);
                yield return new FormVariable(variable, "Axis");

                variable = new Jalnora.Genexus.Common.Variable(webPanel.Variables);
                // Parameters is bound in both forms. Parameter, the item type yielded next, is
                // declared by VariableDef but not bound as an attribute.
                Jalnora.Genexus.Common.Types.DataType.ParseInto(webPanel.Model, "QueryViewerParameters", variable);
                yield return new FormVariable(variable, "Parameters");

                variable = new Jalnora.Genexus.Common.Variable(webPanel.Variables);
                Jalnora.Genexus.Common.Types.DataType.ParseInto(webPanel.Model, "QueryViewerParameters.Parameter", variable);
                yield return new FormVariable(variable, "Parameter");
            }
		}

		#endregion

		#region INodeIsVisibleProperty Members

		// Returns false only for ChartType when Type is PivotTable or Table. For example, with
		// Type set to Table, ChartType is hidden, while every other property, or any other Type,
		// stays visible. Type is read from the given bag, not from this node's getter.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if(propertyName == "ChartType" && (propertyBag.GetPropertyValue<TypeEnum>("Type") == TypeEnum.PivotTable || propertyBag.GetPropertyValue<TypeEnum>("Type") == TypeEnum.Table)) 
				return false;
			else
				return true;
		}

		#endregion

		#region Help

        // Overrides the base implementation with a fixed help page id.
        public override int GetHelpPageId()
        {
			return 20183;
        }

        #endregion
    }

}
