/*
 * Defines a query viewer control node for a web panel designer: it stores the control's settings
 * in the node's property bag, declares the web panel variables the control needs, and turns both
 * into form output. GetWebForm builds a self-closing gxQueryViewer markup tag from attribute text.
 * GetAbstractWebForm hands a name-to-value dictionary to WebLayoutHelper.UserControl. Both paths
 * read the same properties, resolve the same variable names and share one enum-to-text helper
 * pair, so a new setting has to be added to both builders to reach both outputs. GetVariables
 * creates the typed variables that these bindings name, and IsVisibleProperty hides ChartType when
 * Type is a pivot table or a table.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Security;
using Jalnora.Genexus.Common.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Udm.Framework;
using Jalnora.Common.Properties;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Types;
using System.Drawing;
using Jalnora.Common.Resources;
using LanviRa.Resources;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.GXplorer.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[VariableDef("ItemDoubleClickData", VariableVisibilityType_Enum.ProtectedLike, "{InternalName}_ItemDoubleClickData")]
	[VariableDef("Axes", VariableVisibilityType_Enum.ProtectedLike, "{InternalName}_Axes")]
	[VariableDef("ItemCollapseData", VariableVisibilityType_Enum.ProtectedLike, "{InternalName}_ItemCollapseData")]
	[VariableDef("ItemClickData", VariableVisibilityType_Enum.ProtectedLike, "{InternalName}_ItemClickData")]
	[ControlDefAttribute("QueryViewer", ControlType_Enum.UserControl, ControlVisibilityType_Enum.ProtectedLike, "QueryViewer_{InternalName}")]
	[NodeDefinition("QueryViewer", false, "LanviRa.Resources.Icons, QueryViewer", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	[VariableDef("Parameter", VariableVisibilityType_Enum.ProtectedLike, "{InternalName}_Parameter")]
	[VariableDef("Parameters", VariableVisibilityType_Enum.ProtectedLike, "{InternalName}_Parameters")]
	[VariableDef("Axis", VariableVisibilityType_Enum.ProtectedLike, "{InternalName}_Axis")]
	[VariableDef("FilterChangedData", VariableVisibilityType_Enum.ProtectedLike, "{InternalName}_FilterChangedData")]
	[VariableDef("DragAndDropData", VariableVisibilityType_Enum.ProtectedLike, "{InternalName}_DragAndDropData")]
	[VariableDef("ItemExpandData", VariableVisibilityType_Enum.ProtectedLike, "{InternalName}_ItemExpandData")]
	public partial class QueryViewerNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, INodeIsVisibleProperty
	{
		// The caption is the node's InternalName once one is set. For example, a node named
		// SalesView shows "SalesView". A node with a null or empty name falls back to the base
		// caption.
		public override string InternalCaption
		{
			get
			{
				if ((string.IsNullOrEmpty(base.InternalName)))
					return base.InternalCaption;
				return base.InternalName;
			}
		}

		[DefaultValue("")]
		[Category("General")]
		[NodePropertyDefinition]
		public string AutoRefreshGroup
		{
			// Each property getter and setter reads and writes the property bag under one string
			// key equal to the property name, so the two strings in a pair have to stay identical.
			get { return GetPropertyValue<string>("AutoRefreshGroup"); }
			set { this.SetPropertyValue("AutoRefreshGroup", value); }
		}

		// The reference is limited to QueryObject items by its settings attribute. When it is
		// null, both form builders leave out the Object and ObjectName entries.
		[KBObjectReferenceSettings(typeof(QueryObject))]
		[Category("Data Bindings")]
		[NodePropertyDefinition]
		[DefaultValue("")]
		public KBObjectReference Object
		{
			get { return GetPropertyValue<KBObjectReference>("Object"); }
			set { this.SetPropertyValue("Object", value); }
		}

		[Category("Data Bindings")]
		[NodePropertyDefinition]
		[DefaultValue("false")]
		public bool UseCache
		{
			get { return GetPropertyValue<bool>("UseCache"); }
			set { this.SetPropertyValue("UseCache", value); }
		}
		
		[DefaultValue("false")]
		[Category("Appearance")]
		[NodePropertyDefinition]
		public bool ShrinkToFit
		{
			get { return GetPropertyValue<bool>("ShrinkToFit"); }
			set { this.SetPropertyValue("ShrinkToFit", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue("false")]
		[Category("Appearance")]
		public bool AutoResize
		{
			get { return GetPropertyValue<bool>("AutoResize"); }
			set { this.SetPropertyValue("AutoResize", value); }
		}

		// Width, Height, FontSize, ExportHeaderSize and PageSize are kept as strings and name
		// MeasureValidResolver as their resolver. Both builders copy them into the output as they
		// are, so the text entered here is the text that is emitted.
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[DefaultValue("580")]
		[Category("Appearance")]
		public string Width
		{
			get { return GetPropertyValue<string>("Width"); }
			set { this.SetPropertyValue("Width", value); }
		}

		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[DefaultValue("470")]
		[Category("Appearance")]
		public string Height
		{
			get { return GetPropertyValue<string>("Height"); }
			set { this.SetPropertyValue("Height", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue("false")]
		[Category("Appearance")]
		public bool HideMeasuresPropertiesBox
		{
			get { return GetPropertyValue<bool>("HideMeasuresPropertiesBox"); }
			set { this.SetPropertyValue("HideMeasuresPropertiesBox", value); }
		}

		[NodePropertyDefinition]
		[Category("Appearance")]
		public AxesSelectorsEnum AxesSelectors
		{
			get { return GetPropertyValue<AxesSelectorsEnum>("AxesSelectors"); }
			set { this.SetPropertyValue("AxesSelectors", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue("false")]
		[Category("Appearance")]
		public bool DisableExpandCollapse
		{
			get { return GetPropertyValue<bool>("DisableExpandCollapse"); }
			set { this.SetPropertyValue("DisableExpandCollapse", value); }
		}

		[DefaultValue("false")]
		[Category("Appearance")]
		[NodePropertyDefinition]
		public bool AllowChangeAxesOrder
		{
			get { return GetPropertyValue<bool>("AllowChangeAxesOrder"); }
			set { this.SetPropertyValue("AllowChangeAxesOrder", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue("false")]
		[Category("Appearance")]
		public bool DisableColumnSort
		{
			get { return GetPropertyValue<bool>("DisableColumnSort"); }
			set { this.SetPropertyValue("DisableColumnSort", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue("Verdana")]
		[Category("Appearance/Font")]
		public string FontFamily
		{
			get { return GetPropertyValue<string>("FontFamily"); }
			set { this.SetPropertyValue("FontFamily", value); }
		}

		[DefaultValue("11")]
		[Category("Appearance/Font")]
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		public string FontSize
		{
			get { return GetPropertyValue<string>("FontSize"); }
			set { this.SetPropertyValue("FontSize", value); }
		}

		// Only the color's Name reaches the output. A known color such as the default Black gives
		// "Black". A color that is not a named one gives its ARGB hex text instead.
		[NodePropertyDefinition]
		[DefaultValue("Black")]
		[Category("Appearance/Font")]
		public Color FontColor
		{
			get { return GetPropertyValue<Color>("FontColor"); }
			set { this.SetPropertyValue("FontColor", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue("")]
		[Category("Export")]
		public string ExportHeader
		{
			get { return GetPropertyValue<string>("ExportHeader"); }
			set { this.SetPropertyValue("ExportHeader", value); }
		}

		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[DefaultValue("0")]
		[Category("Export")]
		public string ExportHeaderSize
		{
			get { return GetPropertyValue<string>("ExportHeaderSize"); }
			set { this.SetPropertyValue("ExportHeaderSize", value); }
		}

		[DefaultValue(true)]
		[NodePropertyDefinition]
		[Category("Export")]
		public bool ExportToXML
		{
			get { return GetPropertyValue<bool>("ExportToXML"); }
			set { this.SetPropertyValue("ExportToXML", value); }
		}

		[Category("Export")]
		[DefaultValue(true)]
		[NodePropertyDefinition]
		public bool ExportToHTML
		{
			get { return GetPropertyValue<bool>("ExportToHTML"); }
			set { this.SetPropertyValue("ExportToHTML", value); }
		}

		[DefaultValue(true)]
		[NodePropertyDefinition]
		[Category("Export")]
		public bool ExportToXLS
		{
			get { return GetPropertyValue<bool>("ExportToXLS"); }
			set { this.SetPropertyValue("ExportToXLS", value); }
		}

		[NodePropertyDefinition]
		[Category("Export")]
		[DefaultValue(true)]
		public bool ExportToXLSX
		{
			get { return GetPropertyValue<bool>("ExportToXLSX"); }
			set { this.SetPropertyValue("ExportToXLSX", value); }
		}

		[DefaultValue(true)]
		[NodePropertyDefinition]
		[Category("Export")]
		public bool ExportToPDF
		{
			get { return GetPropertyValue<bool>("ExportToPDF"); }
			set { this.SetPropertyValue("ExportToPDF", value); }
		}

		// Type is written out through its enum name, and IsVisibleProperty also reads it to decide
		// whether ChartType is offered.
		[NodePropertyDefinition]
		[Category("Output")]
		public TypeEnum Type
		{
			get { return GetPropertyValue<TypeEnum>("Type"); }
			set { this.SetPropertyValue("Type", value); }
		}

		// ChartType's visibility resolver names Type. IsVisibleProperty at the end of this class
		// decides the result.
		[BaseDesignerNodeVisibleResolver("OnParentChange:Type")]
		[Category("Output")]
		[NodePropertyDefinition]
		public ChartTypeEnum ChartType
		{
			get { return GetPropertyValue<ChartTypeEnum>("ChartType"); }
			set { this.SetPropertyValue("ChartType", value); }
		}

		[NodePropertyDefinition]
		[Category("Output")]
		public string xAxisTitle
		{
			get { return GetPropertyValue<string>("xAxisTitle"); }
			set { this.SetPropertyValue("xAxisTitle", value); }
		}

		[Category("Output")]
		[NodePropertyDefinition]
		public string yAxisTitle
		{
			get { return GetPropertyValue<string>("yAxisTitle"); }
			set { this.SetPropertyValue("yAxisTitle", value); }
		}

		// The two renderer settings are mapped to output text through
		// GetValueForQueryRenderEnumHTML or GetValueForQueryRenderEnumAbstract, not through the
		// enum name.
		[NodePropertyDefinition]
		[Category("Output")]
		public QueryRenderEnum PreferredRendererForQueryViewerCharts
		{
			get { return GetPropertyValue<QueryRenderEnum>("PreferredRendererForQueryViewerCharts"); }
			set { this.SetPropertyValue("PreferredRendererForQueryViewerCharts", value); }
		}

		[NodePropertyDefinition]
		[Category("Output")]
		public QueryRenderEnum PreferredRendererForQueryViewerPivotsAndTables
		{
			get { return GetPropertyValue<QueryRenderEnum>("PreferredRendererForQueryViewerPivotsAndTables"); }
			set { this.SetPropertyValue("PreferredRendererForQueryViewerPivotsAndTables", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(true)]
		[Category("Output")]
		public bool Paging
		{
			get { return GetPropertyValue<bool>("Paging"); }
			set { this.SetPropertyValue("Paging", value); }
		}

		[DefaultValue("10")]
		[Category("Output")]
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		public string PageSize
		{
			get { return GetPropertyValue<string>("PageSize"); }
			set { this.SetPropertyValue("PageSize", value); }
		}

		[Category("Output")]
		[NodePropertyDefinition]
		public XAxisLabelsEnum XAxisLabels
		{
			get { return GetPropertyValue<XAxisLabelsEnum>("XAxisLabels"); }
			set { this.SetPropertyValue("XAxisLabels", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(true)]
		[Category("Output")]
		public bool ShowValues
		{
			get { return GetPropertyValue<bool>("ShowValues"); }
			set { this.SetPropertyValue("ShowValues", value); }
		}

		[NodePropertyDefinition]
		[Category("Output")]
		public ShowDataLabelsEnum ShowDataLabels
		{
			get { return GetPropertyValue<ShowDataLabelsEnum>("ShowDataLabels"); }
			set { this.SetPropertyValue("ShowDataLabels", value); }
		}

		[Category("State management")]
		[DefaultValue(true)]
		[NodePropertyDefinition]
		public bool RememberLayout
		{
			get { return GetPropertyValue<bool>("RememberLayout"); }
			set { this.SetPropertyValue("RememberLayout", value); }
		}


		// Wraps the attribute list in a self-closing tag. Each attribute ends with a space, so the
		// result has the form <gxQueryViewer Name="v" Name2="v2"  />.
		public string GetWebForm(WebFormPart webFormPart)
		{
			return string.Format("<gxQueryViewer {0} />", GetUserControlProperties(webFormPart));
		}
		// Appends one Name="value" pair per setting, in a fixed order. Boolean settings become the
		// literal text True or False. Enum settings become either their enum name or a display
		// label chosen by a switch. Variable bindings become references to the variables that
		// GetVariables declares.
		private string GetUserControlProperties(WebFormPart webFormPart)
		{
			StringBuilder queryBuilder = new StringBuilder();
			// The control name is resolved from the "QueryViewer" id. The class's control
			// attribute gives it the pattern QueryViewer_{InternalName}.
			queryBuilder.AppendFormat("ControlName=\"{0}\" ", GetControlNameFromId("QueryViewer"));
			// The free-text values (axis titles, AutoRefreshGroup, ExportHeader) are escaped so that
			// quotes and angle brackets in them stay inside the attribute.
			queryBuilder.AppendFormat("Height=\"{0}\" ", this.Height);
			queryBuilder.AppendFormat("Width=\"{0}\" ", this.Width);
			queryBuilder.AppendFormat("FontFamily=\"{0}\" ", this.FontFamily);
			queryBuilder.AppendFormat("FontSize=\"{0}\" ", this.FontSize);
			queryBuilder.AppendFormat("FontColor=\"{0}\" ", this.FontColor.Name);
			queryBuilder.AppendFormat("XAxisTitle=\"{0}\" ", SecurityElement.Escape(this.xAxisTitle));
			queryBuilder.AppendFormat("YAxisTitle=\"{0}\" ", SecurityElement.Escape(this.yAxisTitle));
			queryBuilder.AppendFormat("AutoRefreshGroup=\"{0}\" ", SecurityElement.Escape(AutoRefreshGroup));
			queryBuilder.AppendFormat("PageSize=\"{0}\" ", this.PageSize);
			queryBuilder.AppendFormat("ExportHeader=\"{0}\" ", SecurityElement.Escape(this.ExportHeader));
			// Each boolean here and below is written as an explicit "True"/"False" literal, so the
			// output spelling is fixed in this method and does not depend on the property type.
			queryBuilder.AppendFormat("HideMeasuresPropertiesBox=\"{0}\" ", this.HideMeasuresPropertiesBox ? "True" : "False");
			queryBuilder.AppendFormat("ExportToPDF=\"{0}\" ", this.ExportToPDF ? "True" : "False");
			queryBuilder.AppendFormat("UseCache=\"{0}\" ", this.UseCache ? "True" : "False");
			queryBuilder.AppendFormat("RememberLayout=\"{0}\" ", this.RememberLayout ? "True" : "False");
			queryBuilder.AppendFormat("DisableExpandCollapse=\"{0}\" ", this.DisableExpandCollapse ? "True" : "False");
			queryBuilder.AppendFormat("DisableColumnSort=\"{0}\" ", this.DisableColumnSort ? "True" : "False");
			queryBuilder.AppendFormat("ShowValues=\"{0}\" ", this.ShowValues ? "True" : "False");
			queryBuilder.AppendFormat("AutoResize=\"{0}\" ", this.AutoResize ? "True" : "False");
			queryBuilder.AppendFormat("Paging=\"{0}\" ", this.Paging ? "True" : "False");

			queryBuilder.AppendFormat("ExportToXML=\"{0}\" ", this.ExportToXML ? "True" : "False");
			queryBuilder.AppendFormat("ExportToHTML=\"{0}\" ", this.ExportToHTML ? "True" : "False");
			queryBuilder.AppendFormat("ExportToXLS=\"{0}\" ", this.ExportToXLS ? "True" : "False");
			queryBuilder.AppendFormat("ExportToXLSX=\"{0}\" ", this.ExportToXLSX ? "True" : "False");
			queryBuilder.AppendFormat("ShrinkToFit=\"{0}\" ", this.ShrinkToFit ? "True" : "False");
			// The query is resolved against the model of the web form part being generated. Object
			// carries the reference's own text, and ObjectName carries the resolved object's name.
			if (this.Object != null)
			{
				KBObject queryObject = this.Object.GetKBObject(webFormPart.Model);
				queryBuilder.AppendFormat("Object=\"{0}\" ", Object.ToString());
				queryBuilder.AppendFormat("ObjectName=\"{0}\" ", queryObject.Name);
			}
			// Event and data attributes bind to web panel variables: "&amp;" becomes "&" in the
			// markup, which marks a variable reference. For example, a node named Sales whose
			// variable resolves to Sales_Axes yields Axes="&Sales_Axes".
			queryBuilder.AppendFormat("Axes=\"&amp;{0}\" ", GetVariableNameFromId("Axes"));
			queryBuilder.AppendFormat("DragAndDropData=\"&amp;{0}\" ", GetVariableNameFromId("DragAndDropData"));
			queryBuilder.AppendFormat("FilterChangedData=\"&amp;{0}\" ", GetVariableNameFromId("FilterChangedData"));
			queryBuilder.AppendFormat("ItemClickData=\"&amp;{0}\" ", GetVariableNameFromId("ItemClickData"));
			queryBuilder.AppendFormat("ItemCollapseData=\"&amp;{0}\" ", GetVariableNameFromId("ItemCollapseData"));
			queryBuilder.AppendFormat("ItemDoubleClickData=\"&amp;{0}\" ", GetVariableNameFromId("ItemDoubleClickData"));
			queryBuilder.AppendFormat("ItemExpandData=\"&amp;{0}\" ", GetVariableNameFromId("ItemExpandData"));
			queryBuilder.AppendFormat("Parameters=\"&amp;{0}\" ", GetVariableNameFromId("Parameters"));
			queryBuilder.AppendFormat("AllowChangeAxesOrder=\"{0}\" ", this.AllowChangeAxesOrder ? "True" : "False");
			queryBuilder.AppendFormat("ExportHeaderHeight=\"{0}\" ", this.ExportHeaderSize);
			queryBuilder.AppendFormat("XAxisLabels=\"{0}\" ", this.XAxisLabels.ToString());
			// The markup uses display labels with spaces for the chart type. A value with no
			// matching case falls to the empty default and leaves out the ChartType attribute
			// entirely.
			switch (this.ChartType)
			{
				case ChartTypeEnum.Column:
					queryBuilder.Append("ChartType=\"Column\" ");
					break;
				case ChartTypeEnum.Column3D:
					queryBuilder.Append("ChartType=\"Column 3D\" ");
					break;
				case ChartTypeEnum.StackedColumn:
					queryBuilder.Append("ChartType=\"Stacked column\" ");
					break;
				case ChartTypeEnum.StackedColumn3D:
					queryBuilder.Append("ChartType=\"Stacked column 3D\" ");
					break;
				case ChartTypeEnum.Bar:
					queryBuilder.Append("ChartType=\"Bar\" ");
					break;
				case ChartTypeEnum.StackedBar:
					queryBuilder.Append("ChartType=\"Stacked bar\" ");
					break;
				case ChartTypeEnum.Area:
					queryBuilder.Append("ChartType=\"Area\" ");
					break;
				case ChartTypeEnum.StackedArea:
					queryBuilder.Append("ChartType=\"Stacked area\" ");
					break;
				case ChartTypeEnum.Line:
					queryBuilder.Append("ChartType=\"Line\" ");
					break;
				case ChartTypeEnum.Timeline:
					queryBuilder.Append("ChartType=\"Timeline\" ");
					break;
				case ChartTypeEnum.Pie:
					queryBuilder.Append("ChartType=\"Pie\" ");
					break;
				case ChartTypeEnum.Pie3D:
					queryBuilder.Append("ChartType=\"Pie3D\" ");
					break;
				case ChartTypeEnum.Doughnut:
					queryBuilder.Append("ChartType=\"Doughnut\" ");
					break;
				case ChartTypeEnum.Funnel:
					queryBuilder.Append("ChartType=\"Funnel\" ");
					break;
				// Inside the attribute the ampersand is entity-encoded, so the markup value reads
				// "Column & Line" once parsed.
				case ChartTypeEnum.ColumnLine:
					queryBuilder.Append("ChartType=\"Column &amp; Line\" ");
					break;
				case ChartTypeEnum.Column3DLine:
					queryBuilder.Append("ChartType=\"Column 3D &amp; Line\" ");
					break;
				default:
					break;
			}
			// The selector setting is emitted under the attribute name ShowAxesSelectors with
			// display labels. For example, OnlyFunctionTypeSelector becomes "Indicators only".
			// Unmatched values emit nothing.
			switch (this.AxesSelectors)
			{
				case AxesSelectorsEnum.BothSelectors:
					queryBuilder.Append("ShowAxesSelectors=\"All\" ");
					break;
				case AxesSelectorsEnum.OnlyValuesSelector:
					queryBuilder.Append("ShowAxesSelectors=\"Values only\" ");
					break;
				case AxesSelectorsEnum.OnlyFunctionTypeSelector:
					queryBuilder.Append("ShowAxesSelectors=\"Indicators only\" ");
					break;
				case AxesSelectorsEnum.NoneSelector:
					queryBuilder.Append("ShowAxesSelectors=\"None\" ");
					break;
				default:
					break;
			}
			// Only the two area values produce ShowDataLabelsIn, as "Columns" or "Rows". Any other
			// value leaves the attribute out.
			switch (this.ShowDataLabels)
			{
				case ShowDataLabelsEnum.ColumnsArea:
					queryBuilder.Append("ShowDataLabelsIn=\"Columns\" ");
					break;
				case ShowDataLabelsEnum.RowsArea:
					queryBuilder.Append("ShowDataLabelsIn=\"Rows\" ");
					break;
				default:
					break;
			}
			// Type goes out as its enum name. The renderer settings go through the HTML helper,
			// which yields only "AdobeFlashPlayer" or "JavaScript".
			queryBuilder.AppendFormat("Type=\"{0}\" ", this.Type.ToString());
			queryBuilder.AppendFormat("PreferredRendererForQueryViewerCharts=\"{0}\" ", GetValueForQueryRenderEnumHTML(this.PreferredRendererForQueryViewerCharts));	
			queryBuilder.AppendFormat("PreferredRendererForQueryViewerPivotsAndTables=\"{0}\" ", GetValueForQueryRenderEnumHTML(this.PreferredRendererForQueryViewerPivotsAndTables));
			return queryBuilder.ToString();
		}

		// Builds the same control from a property dictionary instead of markup text. The control
		// name and the "QueryViewer" control type are passed separately to
		// WebLayoutHelper.UserControl, together with the form designer part's model.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			var properties = GetQueryPropertiesAbstract(webFormPart);
			return WebLayoutHelper.UserControl(this.FormDesignerPart.Model, this.GetControlNameFromId("QueryViewer"), "QueryViewer", properties);
		}
		// Mirrors GetUserControlProperties with a few differences. Values are raw strings, not
		// escaped attribute text. Variable references use a plain "&" because no markup encoding
		// applies. The axis titles and AutoRefreshGroup are included only when they have text.
		private Dictionary<string, object> GetQueryPropertiesAbstract(WebFormPart webFormPart)
		{
			// Dictionary.Add throws on a repeated key, so each key must be added once. The
			// switches below add at most one ChartType, ShowAxesSelectors and ShowDataLabelsIn
			// entry.
			var queryProps = new Dictionary<string, object>();
			queryProps.Add("Height", this.Height);
			queryProps.Add("Width", this.Width);
			queryProps.Add("FontFamily", this.FontFamily);
			queryProps.Add("FontSize", this.FontSize);
			queryProps.Add("FontColor", this.FontColor.Name);
			// An empty or null title leaves the key out here, whereas the markup path always
			// writes XAxisTitle and YAxisTitle, even when they are empty.
			if (!string.IsNullOrEmpty(xAxisTitle))
			{
				queryProps.Add("XAxisTitle", this.xAxisTitle);
			}
			if (!string.IsNullOrEmpty(yAxisTitle))
			{
				queryProps.Add("YAxisTitle", this.yAxisTitle);
			}
			if (!string.IsNullOrEmpty(this.AutoRefreshGroup))
			{
				queryProps.Add("AutoRefreshGroup", this.AutoRefreshGroup);
			}
			queryProps.Add("PageSize", this.PageSize);
			// ExportHeader is always added, even when it is empty, and it is added unescaped
			// because the value stays a dictionary entry.
			queryProps.Add("ExportHeader", this.ExportHeader);
			queryProps.Add("HideMeasuresPropertiesBox", this.HideMeasuresPropertiesBox ? "True" : "False");
			queryProps.Add("ExportToPDF", this.ExportToPDF ? "True" : "False");
			queryProps.Add("UseCache", this.UseCache ? "True" : "False");
			queryProps.Add("RememberLayout", this.RememberLayout ? "True" : "False");
			queryProps.Add("DisableExpandCollapse", this.DisableExpandCollapse ? "True" : "False");
			queryProps.Add("DisableColumnSort", this.DisableColumnSort ? "True" : "False");
			queryProps.Add("ShowValues", this.ShowValues ? "True" : "False");
			queryProps.Add("AutoResize", this.AutoResize ? "True" : "False");
			queryProps.Add("Paging", this.Paging ? "True" : "False");
			queryProps.Add("ExportToXML", this.ExportToXML ? "True" : "False");
			queryProps.Add("ExportToHTML", this.ExportToHTML ? "True" : "False");
			queryProps.Add("ExportToXLS", this.ExportToXLS ? "True" : "False");
			queryProps.Add("ExportToXLSX", this.ExportToXLSX ? "True" : "False");

			queryProps.Add("ShrinkToFit", this.ShrinkToFit ? "True" : "False");
			queryProps.Add("AllowChangeAxesOrder", this.AllowChangeAxesOrder ? "True" : "False");
			queryProps.Add("ExportHeaderHeight", this.ExportHeaderSize);

			// Same resolution as in the markup path, using the part's model. A null reference
			// leaves out both keys.
			if (this.Object != null)
			{
				KBObject queryObject = this.Object.GetKBObject(webFormPart.Model);
				queryProps.Add("Object", Object.ToString());
				queryProps.Add("ObjectName", queryObject.Name);
			}
			// Each binding value is "&" plus the resolved variable name. For example, with a
			// variable named Sales_Axes this gives "&Sales_Axes", which matches the decoded form
			// of the markup attribute.
			queryProps.Add("Axes",  string.Format("&{0}", GetVariableNameFromId("Axes")));
			queryProps.Add("DragAndDropData", string.Format("&{0}", GetVariableNameFromId("DragAndDropData")));
			queryProps.Add("FilterChangedData", string.Format("&{0}", GetVariableNameFromId("FilterChangedData")));
			queryProps.Add("ItemClickData", string.Format("&{0}", GetVariableNameFromId("ItemClickData")));
			queryProps.Add("ItemCollapseData", string.Format("&{0}", GetVariableNameFromId("ItemCollapseData")));
			queryProps.Add("ItemDoubleClickData", string.Format("&{0}", GetVariableNameFromId("ItemDoubleClickData")));
			queryProps.Add("ItemExpandData", string.Format("&{0}", GetVariableNameFromId("ItemExpandData")));
			queryProps.Add("Parameters", string.Format("&{0}", GetVariableNameFromId("Parameters")));
			queryProps.Add("PreferredRendererForQueryViewerCharts", GetValueForQueryRenderEnumAbstract(this.PreferredRendererForQueryViewerCharts));
			queryProps.Add("PreferredRendererForQueryViewerPivotsAndTables", GetValueForQueryRenderEnumAbstract(this.PreferredRendererForQueryViewerPivotsAndTables));
			queryProps.Add("XAxisLabels", this.XAxisLabels.ToString());
			// The chart type values here are the enum identifiers without spaces, so ColumnLine
			// stays "ColumnLine" rather than the markup label. Unmatched values add no key.
			switch (this.ChartType)
			{
				case ChartTypeEnum.Column:
					queryProps.Add("ChartType", "Column");
					break;
				case ChartTypeEnum.Column3D:
					queryProps.Add("ChartType", "Column3D");
					break;
				case ChartTypeEnum.StackedColumn:
					queryProps.Add("ChartType", "StackedColumn");
					break;
				case ChartTypeEnum.StackedColumn3D:
					queryProps.Add("ChartType", "StackedColumn3D");
					break;
				case ChartTypeEnum.Bar:
					queryProps.Add("ChartType", "Bar");
					break;
				case ChartTypeEnum.StackedBar:
					queryProps.Add("ChartType", "StackedBar");
					break;
				case ChartTypeEnum.Area:
					queryProps.Add("ChartType", "Area");
					break;
				case ChartTypeEnum.StackedArea:
					queryProps.Add("ChartType", "StackedArea");
					break;
				case ChartTypeEnum.Line:
					queryProps.Add("ChartType", "Line");
					break;
				case ChartTypeEnum.Timeline:
					queryProps.Add("ChartType", "Timeline");
					break;
				case ChartTypeEnum.Pie:
					queryProps.Add("ChartType", "Pie");
					break;
				case ChartTypeEnum.Pie3D:
					queryProps.Add("ChartType", "Pie3D");
					break;
				case ChartTypeEnum.Doughnut:
					queryProps.Add("ChartType", "Doughnut");
					break;
				case ChartTypeEnum.Funnel:
					queryProps.Add("ChartType", "Funnel");
					break;
				case ChartTypeEnum.ColumnLine:
					// The abstract form uses the identifier spelling, as for the other chart
					// types.
					queryProps.Add("ChartType", "ColumnLine");
					break;
				case ChartTypeEnum.Column3DLine:
					queryProps.Add("ChartType", "Column3DLine");
					break;
				default:
					break;
			}
			// Selector values also use the enum identifiers here, for example
			// "OnlyFunctionTypeSelector" where the markup has "Indicators only".
			switch (this.AxesSelectors)
			{
				case AxesSelectorsEnum.BothSelectors:
					queryProps.Add("ShowAxesSelectors", "BothSelectors");
					break;
				case AxesSelectorsEnum.OnlyValuesSelector:
					queryProps.Add("ShowAxesSelectors", "OnlyValuesSelector");
					break;
				case AxesSelectorsEnum.OnlyFunctionTypeSelector:
					queryProps.Add("ShowAxesSelectors", "OnlyFunctionTypeSelector");
					break;
				case AxesSelectorsEnum.NoneSelector:
					queryProps.Add("ShowAxesSelectors", "NoneSelector");
					break;
				default:
					break;
			}
			// Same two-case mapping as the markup path. Other values add no ShowDataLabelsIn key.
			switch (this.ShowDataLabels)
			{
				case ShowDataLabelsEnum.ColumnsArea:
					queryProps.Add("ShowDataLabelsIn", "Columns");
					break;
				case ShowDataLabelsEnum.RowsArea:
					queryProps.Add("ShowDataLabelsIn", "Rows");
					break;
				default:
					break;
			}
			// Type is added last. The key set ends up depending on which optional entries and
			// switch cases matched above.
			queryProps.Add("Type", this.Type.ToString());
			return queryProps;
		}
		
		// Only AdobeFlashPlayer maps to "flash". Every other renderer value, including any value
		// added later, maps to "htmlandjs".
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

		// The markup counterpart of the abstract helper. AdobeFlashPlayer gives "AdobeFlashPlayer"
		// and every other value gives "JavaScript", so the two helpers must change together.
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

		// Implemented as an iterator, so nothing runs until the caller enumerates. Each step then
		// builds one variable. Ten variables are yielded, one for each VariableDef id on the
		// class, and each id is what GetVariableNameFromId resolves in the builders.
		IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varParts)
		{

			// Because of deferred execution, this cast happens on the first MoveNext, not when
			// GetVariables is called.
			WebPanel webpanel = varParts.KBObject as WebPanel;

			// Each variable is created in the web panel's variable collection and then typed by
			// DataType.ParseInto from a data type name. Reassigning data before each yield gives
			// every FormVariable its own Variable.
			Variable data = new Variable(webpanel.Variables);
			DataType.ParseInto(webpanel.Model, "QueryViewerDragAndDropData", data);
			yield return new FormVariable(data, "DragAndDropData");

			data = new Variable(webpanel.Variables);
			DataType.ParseInto(webpanel.Model, "QueryViewerItemExpandData", data);
			yield return new FormVariable(data, "ItemExpandData");

			data = new Variable(webpanel.Variables);
			DataType.ParseInto(webpanel.Model, "QueryViewerItemCollapseData", data);
			yield return new FormVariable(data, "ItemCollapseData");

			data = new Variable(webpanel.Variables);
			DataType.ParseInto(webpanel.Model, "QueryViewerFilterChangedData", data);
			yield return new FormVariable(data, "FilterChangedData");

			data = new Variable(webpanel.Variables);
			DataType.ParseInto(webpanel.Model, "QueryViewerItemClickData", data);
			yield return new FormVariable(data, "ItemClickData");

			data = new Variable(webpanel.Variables);
			DataType.ParseInto(webpanel.Model, "QueryViewerItemDoubleClickData", data);
			yield return new FormVariable(data, "ItemDoubleClickData");

			data = new Variable(webpanel.Variables);
			DataType.ParseInto(webpanel.Model, "QueryViewerAxes", data);
			yield return new FormVariable(data, "Axes");
			data = new Variable(webpanel.Variables);
			// The Axis variable is typed from the item type inside QueryViewerAxes. Parameter
			// below is typed the same way from QueryViewerParameters.
			DataType.ParseInto(webpanel.Model, "QueryViewerAxes.Axis", data);
			yield return new FormVariable(data, "Axis");

			data = new Variable(webpanel.Variables);
			DataType.ParseInto(webpanel.Model, "QueryViewerParameters", data);
			yield return new FormVariable(data, "Parameters");
			data = new Variable(webpanel.Variables);
			DataType.ParseInto(webpanel.Model, "QueryViewerParameters.Parameter", data);
			yield return new FormVariable(data, "Parameter");

		}

		// Reads Type from the property bag it is given, not from this node's own getter, so the
		// answer follows whatever bag the caller passes.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// ChartType is hidden when Type is PivotTable or Table and shown for any other Type.
			// For example, Type Table gives false here.
			if (propertyName == "ChartType")
				return !(propertyBag.GetPropertyValue<TypeEnum>("Type") == TypeEnum.PivotTable || propertyBag.GetPropertyValue<TypeEnum>("Type") == TypeEnum.Table);
			// Every property other than ChartType is always reported as visible.
			return true;
		}

		// Returns a constant id, independent of the node's state.
		public override int GetHelpPageId()
		{
			return 20183;
		}
		
	}
}
