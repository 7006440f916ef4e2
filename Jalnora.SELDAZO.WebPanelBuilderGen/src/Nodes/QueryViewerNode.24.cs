/*
 * Defines a web panel designer node for a query viewer control, storing its settings in the node's
 * property bag and turning them into layout output. There are two output paths. GetWebForm wraps
 * the attribute string from GetUserControlProperties in a self-closing gxQueryViewer tag, with
 * text values XML-escaped. GetAbstractWebForm passes a name/value dictionary from
 * GetQueryPropertiesAbstract to WebLayoutHelper.UserControl, and only this path carries the map
 * options. Both paths refer to client variables by the ids declared in the VariableDef attributes,
 * and GetVariables creates those variables with QueryViewer data types. IsVisibleProperty hides
 * chart and map settings that do not apply to the chosen Type and Region.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Attributes;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.Types;
using LanviRa.Resources;
using System.ComponentModel;
using System.Drawing;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.GXplorer.Common.Objects;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[VariableDef("Axes", VariableVisibilityType_Enum.Client, "{InternalName}_Axes", false)]
	[VariableDef("ItemDoubleClickData", VariableVisibilityType_Enum.Client, "{InternalName}_ItemDoubleClickData", false)]
	[VariableDef("ItemExpandData", VariableVisibilityType_Enum.Client, "{InternalName}_ItemExpandData", false)]
	[VariableDef("FilterChangedData", VariableVisibilityType_Enum.Client, "{InternalName}_FilterChangedData", false)]
	[VariableDef("ItemClickData", VariableVisibilityType_Enum.Client, "{InternalName}_ItemClickData", false)]
	[VariableDef("ItemCollapseData", VariableVisibilityType_Enum.Client, "{InternalName}_ItemCollapseData", false)]
	[VariableDef("Axis", VariableVisibilityType_Enum.Client, "{InternalName}_Axis", false)]
	[NodeDefinition("QueryViewer", false, "LanviRa.Resources.Icons, QueryViewer", typeof(Icons),
			InternalNameVisible = true,
			InternalNameDescription = "ControlName",
			CaptionProperties = "InternalName")]
	[VariableDef("DragAndDropData", VariableVisibilityType_Enum.Client, "{InternalName}_DragAndDropData", false)]
	[VariableDef("Parameters", VariableVisibilityType_Enum.Client, "{InternalName}_Parameters", false)]
	[ControlDef("QueryViewer", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.Client, "QueryViewer_{InternalName}", false)]
	[VariableDef("Parameter", VariableVisibilityType_Enum.Client, "{InternalName}_Parameter", false)]
	public partial class QueryViewerNode : 
		BaseDesignerNode,
		IWebFormGenerator,
		IAbstractWebFormGenerator,
		IVariablesGenerator,
		INodeIsVisibleProperty
	{
		// The designer caption is the InternalName once one is set, and the base caption while
		// InternalName is null or empty.
		public override string InternalCaption
		{
			get { return String.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName; }
		}
		// In markup this value is XML-escaped. The abstract form leaves it out entirely when it is
		// null or empty.
		[DefaultValue("")]
		[NodePropertyDefinition]
		[Category("General")]
		public string AutoRefreshGroup
		{
			get { return GetPropertyValue<string>("AutoRefreshGroup"); }
			set { SetPropertyValue("AutoRefreshGroup", value); }
		}
		// This is a reference to a query object, and it may be null. When it is set, both outputs
		// resolve it against the web form part's model to emit both the reference text and the
		// object's name.
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(QueryObject))]
		[DefaultValue("")]
		[Category("Data Bindings")]
		public Jalnora.Architecture.Common.Objects.KBObjectReference Object
		{
			get { return GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("Object"); }
			set { SetPropertyValue("Object", value); }
		}
		// Both outputs emit this flag as the literal text "True" or "False", like the other
		// boolean settings of the control.
		[NodePropertyDefinition]
		[Category("Data Bindings")]
		[DefaultValue("false")]
		public bool UseCache
		{
			get { return GetPropertyValue<bool>("UseCache"); }
			set { SetPropertyValue("UseCache", value); }
		}
		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue("false")]
		public bool ShrinkToFit
		{
			get { return GetPropertyValue<bool>("ShrinkToFit"); }
			set { SetPropertyValue("ShrinkToFit", value); }
		}
		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue("false")]
		public bool AutoResize
		{
			get { return GetPropertyValue<bool>("AutoResize"); }
			set { SetPropertyValue("AutoResize", value); }
		}
		// Width is a string checked by MeasureValidResolver and is copied unchanged into both
		// outputs. With the default, the markup gets Width="580".
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Appearance")]
		[DefaultValue("580")]
		public string Width
		{
			get { return GetPropertyValue<string>("Width"); }
			set { SetPropertyValue("Width", value); }
		}
		// Height is a measure string like Width and is emitted unchanged. The default produces
		// Height="470".
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Appearance")]
		[DefaultValue("470")]
		public string Height
		{
			get { return GetPropertyValue<string>("Height"); }
			set { SetPropertyValue("Height", value); }
		}
		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue("false")]
		public bool HideMeasuresPropertiesBox
		{
			get { return GetPropertyValue<bool>("HideMeasuresPropertiesBox"); }
			set { SetPropertyValue("HideMeasuresPropertiesBox", value); }
		}
		// This property has no DefaultValue attribute. Its value is translated differently per
		// output: "All"/"Values only"/"Indicators only"/"None" in markup, and the enum member
		// names in the abstract form.
		[NodePropertyDefinition]
		[Category("Appearance")]
		public  AxesSelectorsEnum AxesSelectors
		{
			get { return GetPropertyValue<AxesSelectorsEnum>("AxesSelectors"); }
			set { SetPropertyValue("AxesSelectors", value); }
		}
		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue("false")]
		public bool DisableExpandCollapse
		{
			get { return GetPropertyValue<bool>("DisableExpandCollapse"); }
			set { SetPropertyValue("DisableExpandCollapse", value); }
		}
		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue("false")]
		public bool AllowChangeAxesOrder
		{
			get { return GetPropertyValue<bool>("AllowChangeAxesOrder"); }
			set { SetPropertyValue("AllowChangeAxesOrder", value); }
		}
		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue("false")]
		public bool DisableColumnSort
		{
			get { return GetPropertyValue<bool>("DisableColumnSort"); }
			set { SetPropertyValue("DisableColumnSort", value); }
		}
		// The font family, size and colour are emitted in both outputs. FontSize goes through the
		// same measure validation as Width and Height.
		[NodePropertyDefinition]
		[Category("Appearance/Font")]
		[DefaultValue("Verdana")]
		public string FontFamily
		{
			get { return GetPropertyValue<string>("FontFamily"); }
			set { SetPropertyValue("FontFamily", value); }
		}
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Appearance/Font")]
		[DefaultValue("11")]
		public string FontSize
		{
			get { return GetPropertyValue<string>("FontSize"); }
			set { SetPropertyValue("FontSize", value); }
		}
		// Only the colour's Name is written out. Color.Black gives "Black", while an unnamed
		// colour yields its ARGB value as hex digits.
		[NodePropertyDefinition]
		[Category("Appearance/Font")]
		[DefaultValue("Black")]
		public Color FontColor
		{
			get { return GetPropertyValue<Color>("FontColor"); }
			set { SetPropertyValue("FontColor", value); }
		}
		// In markup the header is XML-escaped. In the abstract form it is always added, even when
		// empty.
		[NodePropertyDefinition]
		[Category("Export")]
		[DefaultValue("")]
		public string ExportHeader
		{
			get { return GetPropertyValue<string>("ExportHeader"); }
			set { SetPropertyValue("ExportHeader", value); }
		}
		// Both outputs emit this value under the attribute name ExportHeaderHeight, not
		// ExportHeaderSize.
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Export")]
		[DefaultValue("0")]
		public string ExportHeaderSize
		{
			get { return GetPropertyValue<string>("ExportHeaderSize"); }
			set { SetPropertyValue("ExportHeaderSize", value); }
		}
		[NodePropertyDefinition]
		[Category("Export")]
		[DefaultValue(true)]
		public bool ExportToXML
		{
			get { return GetPropertyValue<bool>("ExportToXML"); }
			set { SetPropertyValue("ExportToXML", value); }
		}
		[NodePropertyDefinition]
		[Category("Export")]
		[DefaultValue(true)]
		public bool ExportToHTML
		{
			get { return GetPropertyValue<bool>("ExportToHTML"); }
			set { SetPropertyValue("ExportToHTML", value); }
		}
		[NodePropertyDefinition]
		[Category("Export")]
		[DefaultValue(true)]
		public bool ExportToXLS
		{
			get { return GetPropertyValue<bool>("ExportToXLS"); }
			set { SetPropertyValue("ExportToXLS", value); }
		}
		[NodePropertyDefinition]
		[Category("Export")]
		[DefaultValue(true)]
		public bool ExportToXLSX
		{
			get { return GetPropertyValue<bool>("ExportToXLSX"); }
			set { SetPropertyValue("ExportToXLSX", value); }
		}
		[NodePropertyDefinition]
		[Category("Export")]
		[DefaultValue(true)]
		public bool ExportToPDF
		{
			get { return GetPropertyValue<bool>("ExportToPDF"); }
			set { SetPropertyValue("ExportToPDF", value); }
		}
		// Type is written through ToString, so the output carries the enum member name. Type also
		// decides whether the chart and map properties are shown and whether map options reach the
		// abstract form.
		[NodePropertyDefinition]
		[Category("Output")]
		public  TypeEnum Type
		{
			get { return GetPropertyValue<TypeEnum>("Type"); }
			set { SetPropertyValue("Type", value); }
		}
		// IsVisibleProperty shows this property only when Type is none of PivotTable, Table or
		// Map. In the two outputs, each listed chart type becomes a fixed label text.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange:Type")]
		[Category("Output")]
		public  ChartTypeEnum ChartType
		{
			get { return GetPropertyValue<ChartTypeEnum>("ChartType"); }
			set { SetPropertyValue("ChartType", value); }
		}
		// The axis titles are XML-escaped in markup and left out of the abstract form when null or
		// empty.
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
		// Both renderer preferences are reduced to two outcomes: AdobeFlashPlayer, or anything
		// else. Which strings are emitted depends on the output path.
		[NodePropertyDefinition]
		[Category("Output")]
		public  QueryRenderEnum PreferredRendererForQueryViewerCharts
		{
			get { return GetPropertyValue<QueryRenderEnum>("PreferredRendererForQueryViewerCharts"); }
			set { SetPropertyValue("PreferredRendererForQueryViewerCharts", value); }
		}
		[NodePropertyDefinition]
		[Category("Output")]
		public  QueryRenderEnum PreferredRendererForQueryViewerPivotsAndTables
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
		// PageSize is a validated measure string, emitted as given alongside the Paging flag, with
		// a default of "10".
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Output")]
		[DefaultValue("10")]
		public string PageSize
		{
			get { return GetPropertyValue<string>("PageSize"); }
			set { SetPropertyValue("PageSize", value); }
		}
		[NodePropertyDefinition]
		[Category("Output")]
		public  XAxisLabelsEnum XAxisLabels
		{
			get { return GetPropertyValue<XAxisLabelsEnum>("XAxisLabels"); }
			set { SetPropertyValue("XAxisLabels", value); }
		}
		[NodePropertyDefinition]
		[Category("Output")]
		[DefaultValue(true)]
		public bool ShowValues
		{
			get { return GetPropertyValue<bool>("ShowValues"); }
			set { SetPropertyValue("ShowValues", value); }
		}
		// Only the ColumnsArea and RowsArea values produce a ShowDataLabelsIn entry. Any other
		// value leaves the entry out of both outputs.
		[NodePropertyDefinition]
		[Category("Output")]
		public  ShowDataLabelsEnum ShowDataLabels
		{
			get { return GetPropertyValue<ShowDataLabelsEnum>("ShowDataLabels"); }
			set { SetPropertyValue("ShowDataLabels", value); }
		}
		[NodePropertyDefinition]
		[Category("State management")]
		[DefaultValue(true)]
		public bool RememberLayout
		{
			get { return GetPropertyValue<bool>("RememberLayout"); }
			set { SetPropertyValue("RememberLayout", value); }
		}
		// MapType is shown only when Type is Map. It is written, as its enum name, only to the
		// abstract form.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Type")]
		[DefaultValue(QueryObjectPropertiesObject.MapType_Enum.FillRegion)]
		[Category("Map options")]
		public Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.MapType_Enum MapType
		{
			get { return GetPropertyValue<QueryObjectPropertiesObject.MapType_Enum>("MapType"); }
			set { SetPropertyValue("MapType", value); }
		}
		// Region decides which of Continent or Country is shown and emitted. World is the default,
		// and it emits neither.
		[BaseDesignerNodeVisibleResolver("Type")]
		[NodePropertyDefinition]
		[DefaultValue(QueryObjectPropertiesObject.Region_Enum.World)]
		[Category("Map options")]
		public Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.Region_Enum Region
		{
			get { return GetPropertyValue<QueryObjectPropertiesObject.Region_Enum>("Region"); }
			set { SetPropertyValue("Region", value); }
		}
		// Country is visible and emitted only for a Map whose Region is Country. It is emitted as
		// a code looked up by GetCountryCode, not as the enum name.
		[BaseDesignerNodeVisibleResolver("Type:Region")]
		[NodePropertyDefinition]
		[DefaultValue(Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.Country_Enum.UnitedStates)]
		[Category("Map options")]
		public Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.Country_Enum Country
		{
			get { return GetPropertyValue<QueryObjectPropertiesObject.Country_Enum>("Country"); }
			set { SetPropertyValue("Country", value); }
		}
		// Continent is visible and emitted only for a Map whose Region is Continent. It is written
		// as its enum member name.
		[BaseDesignerNodeVisibleResolver("Type:Region")]
		[NodePropertyDefinition]
		[DefaultValue(QueryObjectPropertiesObject.Continent_Enum.NorthAmerica)]
		[Category("Map options")]
		public Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.Continent_Enum Continent
		{
			get { return GetPropertyValue<QueryObjectPropertiesObject.Continent_Enum>("Continent"); }
			set { SetPropertyValue("Continent", value); }
		}
		// The attribute string already ends in a space, so the result looks like <gxQueryViewer
		// ControlName="..." ... /> with no further separators needed.
		public string GetWebForm(WebFormPart webFormPart)
		{
			return String.Format("<gxQueryViewer {0} />", 
				this.GetUserControlProperties(webFormPart));
		}

		// Each attribute is appended as name="value" followed by a space, so the attributes can go
		// straight inside the tag. Free-text values go through SecurityElement.Escape, which turns
		// <, >, &, " and ' into entities so they cannot break the attribute quoting.
		private string GetUserControlProperties(WebFormPart webFormPart)
		{
			StringBuilder controlProperties = new StringBuilder();
			{
				// The id "QueryViewer" matches the ControlDef attribute on the class. The control
				// name is therefore derived from the same definition as the declared control.
				controlProperties.AppendFormat("ControlName=\"{0}\" ", this.GetControlNameFromId("QueryViewer"));
				controlProperties.AppendFormat("Height=\"{0}\" ", this.Height);
				controlProperties.AppendFormat("Width=\"{0}\" ", this.Width);
				controlProperties.AppendFormat("FontFamily=\"{0}\" ", this.FontFamily);
				controlProperties.AppendFormat("FontSize=\"{0}\" ", this.FontSize);
				controlProperties.AppendFormat("FontColor=\"{0}\" ", this.FontColor.Name);
				// SecurityElement.Escape returns null for a null title. AppendFormat writes a null
				// argument as an empty string, so an unset title yields XAxisTitle="".
				controlProperties.AppendFormat("XAxisTitle=\"{0}\" ", System.Security.SecurityElement.Escape(this.xAxisTitle));
				controlProperties.AppendFormat("YAxisTitle=\"{0}\" ", System.Security.SecurityElement.Escape(this.yAxisTitle));
				controlProperties.AppendFormat("AutoRefreshGroup=\"{0}\" ", System.Security.SecurityElement.Escape(this.AutoRefreshGroup));
				controlProperties.AppendFormat("PageSize=\"{0}\" ", this.PageSize);
				controlProperties.AppendFormat("ExportHeader=\"{0}\" ", System.Security.SecurityElement.Escape(this.ExportHeader));
				// Booleans are written as the capitalised strings "True" and "False", the same
				// form the abstract dictionary uses.
				controlProperties.AppendFormat("HideMeasuresPropertiesBox=\"{0}\" ", this.HideMeasuresPropertiesBox ? "True" : "False");
				controlProperties.AppendFormat("ExportToPDF=\"{0}\" ", this.ExportToPDF ? "True" : "False");
				controlProperties.AppendFormat("UseCache=\"{0}\" ", this.UseCache ? "True" : "False");
				controlProperties.AppendFormat("RememberLayout=\"{0}\" ", this.RememberLayout ? "True" : "False");
				controlProperties.AppendFormat("DisableExpandCollapse=\"{0}\" ", this.DisableExpandCollapse ? "True" : "False");
				controlProperties.AppendFormat("DisableColumnSort=\"{0}\" ", this.DisableColumnSort ? "True" : "False");
				controlProperties.AppendFormat("ShowValues=\"{0}\" ", this.ShowValues ? "True" : "False");
				controlProperties.AppendFormat("AutoResize=\"{0}\" ", this.AutoResize ? "True" : "False");
				controlProperties.AppendFormat("Paging=\"{0}\" ", this.Paging ? "True" : "False");
				controlProperties.AppendFormat("ExportToXML=\"{0}\" ", this.ExportToXML ? "True" : "False");
				controlProperties.AppendFormat("ExportToHTML=\"{0}\" ", this.ExportToHTML ? "True" : "False");
				controlProperties.AppendFormat("ExportToXLS=\"{0}\" ", this.ExportToXLS ? "True" : "False");
				controlProperties.AppendFormat("ExportToXLSX=\"{0}\" ", this.ExportToXLSX ? "True" : "False");
				controlProperties.AppendFormat("ShrinkToFit=\"{0}\" ", this.ShrinkToFit ? "True" : "False");
				// Without a query object reference, neither the Object attribute nor the
				// ObjectName attribute is written.
				if (this.Object != null)
				{
					// The reference is resolved against the web form part's model so that the
					// object's current Name can be emitted next to the reference text.
					KBObject queryObject = this.Object.GetKBObject(webFormPart.Model);
					controlProperties.AppendFormat("Object=\"{0}\" ", this.Object.ToString());
					controlProperties.AppendFormat("ObjectName=\"{0}\" ", queryObject.Name);
				}
				// Inside markup the ampersand that marks a variable reference must be escaped as
				// &amp;. The abstract layout passes the same values with a bare "&" instead. The
				// variable ids used here must match the VariableDef attributes on the class.
				controlProperties.AppendFormat("Axes=\"&amp;{0}\" ", this.GetVariableNameFromId("Axes"));
				controlProperties.AppendFormat("DragAndDropData=\"&amp;{0}\" ", this.GetVariableNameFromId("DragAndDropData"));
				controlProperties.AppendFormat("FilterChangedData=\"&amp;{0}\" ", this.GetVariableNameFromId("FilterChangedData"));
				controlProperties.AppendFormat("ItemClickData=\"&amp;{0}\" ", this.GetVariableNameFromId("ItemClickData"));
				controlProperties.AppendFormat("ItemCollapseData=\"&amp;{0}\" ", this.GetVariableNameFromId("ItemCollapseData"));
				controlProperties.AppendFormat("ItemDoubleClickData=\"&amp;{0}\" ", this.GetVariableNameFromId("ItemDoubleClickData"));
				controlProperties.AppendFormat("ItemExpandData=\"&amp;{0}\" ", this.GetVariableNameFromId("ItemExpandData"));
				// Only the collection-valued variables are bound here. The single Axis and
				// Parameter variables are declared and created, but are not attributes of the
				// control.
				controlProperties.AppendFormat("Parameters=\"&amp;{0}\" ", this.GetVariableNameFromId("Parameters"));
				controlProperties.AppendFormat("AllowChangeAxesOrder=\"{0}\" ", this.AllowChangeAxesOrder ? "True" : "False");
				// This keeps the attribute name ExportHeaderHeight while reading ExportHeaderSize,
				// matching the abstract form.
				controlProperties.AppendFormat("ExportHeaderHeight=\"{0}\" ", this.ExportHeaderSize);
				controlProperties.AppendFormat("XAxisLabels=\"{0}\" ", this.XAxisLabels.ToString());
				// Maps each chart type to the display label the control expects, such as "Column
				// &amp; Line". A ChartType value not listed here emits no ChartType attribute at
				// all.
				switch (this.ChartType)
				{
					case ChartTypeEnum.ColumnLine:
					{
					controlProperties.Append("ChartType=\"Column &amp; Line\" ");
					break;
					}
					case ChartTypeEnum.Bar:
					{
					controlProperties.Append("ChartType=\"Bar\" ");
					break;
					}
					case ChartTypeEnum.StackedColumn3D:
					{
					controlProperties.Append("ChartType=\"Stacked column 3D\" ");
					break;
					}
					case ChartTypeEnum.Funnel:
					{
					controlProperties.Append("ChartType=\"Funnel\" ");
					break;
					}
					case ChartTypeEnum.Column3DLine:
					{
					controlProperties.Append("ChartType=\"Column 3D &amp; Line\" ");
					break;
					}
					case ChartTypeEnum.StackedBar:
					{
					controlProperties.Append("ChartType=\"Stacked bar\" ");
					break;
					}
					case ChartTypeEnum.Pie3D:
					{
					controlProperties.Append("ChartType=\"Pie3D\" ");
					break;
					}
					case ChartTypeEnum.Column:
					{
					controlProperties.Append("ChartType=\"Column\" ");
					break;
					}
					case ChartTypeEnum.Area:
					{
					controlProperties.Append("ChartType=\"Area\" ");
					break;
					}
					case ChartTypeEnum.Column3D:
					{
					controlProperties.Append("ChartType=\"Column 3D\" ");
					break;
					}
					case ChartTypeEnum.StackedColumn:
					{
					controlProperties.Append("ChartType=\"Stacked column\" ");
					break;
					}
					case ChartTypeEnum.Line:
					{
					controlProperties.Append("ChartType=\"Line\" ");
					break;
					}
					case ChartTypeEnum.Pie:
					{
					controlProperties.Append("ChartType=\"Pie\" ");
					break;
					}
					case ChartTypeEnum.Doughnut:
					{
					controlProperties.Append("ChartType=\"Doughnut\" ");
					break;
					}
					case ChartTypeEnum.StackedArea:
					{
					controlProperties.Append("ChartType=\"Stacked area\" ");
					break;
					}
					case ChartTypeEnum.Timeline:
					{
					controlProperties.Append("ChartType=\"Timeline\" ");
					break;
					}
				}
				// Each selector setting maps to the label the control expects; for example,
				// OnlyFunctionTypeSelector becomes "Indicators only". A value outside these four
				// cases writes no ShowAxesSelectors attribute.
				switch (this.AxesSelectors)
				{
					case QueryViewerNode.AxesSelectorsEnum.BothSelectors:
					{
					controlProperties.Append("ShowAxesSelectors=\"All\" ");
					break;
					}
					case QueryViewerNode.AxesSelectorsEnum.OnlyValuesSelector:
					{
					controlProperties.Append("ShowAxesSelectors=\"Values only\" ");
					break;
					}
					case QueryViewerNode.AxesSelectorsEnum.OnlyFunctionTypeSelector:
					{
					controlProperties.Append("ShowAxesSelectors=\"Indicators only\" ");
					break;
					}
					case QueryViewerNode.AxesSelectorsEnum.NoneSelector:
					{
					controlProperties.Append("ShowAxesSelectors=\"None\" ");
					break;
					}
				}
				// ColumnsArea becomes "Columns" and RowsArea becomes "Rows". Any other value emits
				// no ShowDataLabelsIn attribute.
				switch (this.ShowDataLabels)
				{
					case Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.QueryViewerNode.ShowDataLabelsEnum.ColumnsArea:
					{
					controlProperties.Append("ShowDataLabelsIn=\"Columns\" ");
					break;
					}
					case Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.QueryViewerNode.ShowDataLabelsEnum.RowsArea:
					{
					controlProperties.Append("ShowDataLabelsIn=\"Rows\" ");
					break;
					}
				}
				controlProperties.AppendFormat("Type=\"{0}\" ", this.Type.ToString());
				// The markup form uses the renderer names "AdobeFlashPlayer" or "JavaScript",
				// produced by GetValueForQueryRenderEnumHTML.
				controlProperties.AppendFormat("PreferredRendererForQueryViewerCharts=\"{0}\" ", GetValueForQueryRenderEnumHTML(this.PreferredRendererForQueryViewerCharts));
				controlProperties.AppendFormat("PreferredRendererForQueryViewerPivotsAndTables=\"{0}\" ", GetValueForQueryRenderEnumHTML(this.PreferredRendererForQueryViewerPivotsAndTables));
			}
			return controlProperties.ToString();
		}
		// The dictionary is built first and then handed over, along with the model, the control
		// name derived from the "QueryViewer" id, and the control type "QueryViewer".
		// WebLayoutHelper.UserControl produces the abstract layout text from these.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			Dictionary<string,object> queryProperties = GetQueryPropertiesAbstract(webFormPart);
			return WebLayoutHelper.UserControl(this.FormDesignerPart.Model, this.GetControlNameFromId("QueryViewer"), "QueryViewer", queryProperties);
		}

		// This holds the same settings as GetUserControlProperties, with these differences: values
		// are not escaped, empty axis titles and AutoRefreshGroup are left out, and variable
		// references use a bare "&". Chart and selector names also differ, and map options are
		// added. Dictionary.Add throws on a repeated key, so each key may be added only once.
		private Dictionary<string,object> GetQueryPropertiesAbstract(WebFormPart webFormPart)
		{
			Dictionary<string,object> propertiesObjects = new Dictionary<string, object>();
			propertiesObjects.Add("Height", Height);
			propertiesObjects.Add("Width", Width);
			propertiesObjects.Add("FontFamily", FontFamily);
			propertiesObjects.Add("FontSize", FontSize);
			// As in markup, only the colour's Name reaches the layout.
			propertiesObjects.Add("FontColor", FontColor.Name);
			// Unlike the markup path, empty titles are skipped here rather than emitted as empty
			// strings.
			if (!string.IsNullOrEmpty(xAxisTitle))
			{
				propertiesObjects.Add("XAxisTitle", xAxisTitle);
			}
			if (!string.IsNullOrEmpty(yAxisTitle))
			{
				propertiesObjects.Add("YAxisTitle", yAxisTitle);
			}
			if (!string.IsNullOrEmpty(AutoRefreshGroup))
			{
				propertiesObjects.Add("AutoRefreshGroup", AutoRefreshGroup);
			}
			propertiesObjects.Add("PageSize", PageSize);
			propertiesObjects.Add("ExportHeader", ExportHeader);
			propertiesObjects.Add("HideMeasuresPropertiesBox", this.HideMeasuresPropertiesBox ? "True" : "False");
			propertiesObjects.Add("ExportToPDF", this.ExportToPDF ? "True" : "False");
			propertiesObjects.Add("UseCache", this.UseCache ? "True" : "False");
			propertiesObjects.Add("RememberLayout", this.RememberLayout ? "True" : "False");
			propertiesObjects.Add("DisableExpandCollapse", this.DisableExpandCollapse ? "True" : "False");
			propertiesObjects.Add("DisableColumnSort", this.DisableColumnSort ? "True" : "False");
			propertiesObjects.Add("ShowValues", this.ShowValues ? "True" : "False");
			propertiesObjects.Add("AutoResize", this.AutoResize ? "True" : "False");
			propertiesObjects.Add("Paging", this.Paging ? "True" : "False");
			propertiesObjects.Add("ExportToXML", this.ExportToXML ? "True" : "False");
			propertiesObjects.Add("ExportToHTML", this.ExportToHTML ? "True" : "False");
			propertiesObjects.Add("ExportToXLS", this.ExportToXLS ? "True" : "False");
			propertiesObjects.Add("ExportToXLSX", this.ExportToXLSX ? "True" : "False");
			propertiesObjects.Add("ShrinkToFit", this.ShrinkToFit ? "True" : "False");
			propertiesObjects.Add("AllowChangeAxesOrder", this.AllowChangeAxesOrder ? "True" : "False");
			propertiesObjects.Add("ExportHeaderHeight", this.ExportHeaderSize);
			// The query object is resolved from the model just as in the markup path. Without a
			// reference, the Object and ObjectName keys are absent.
			if (this.Object != null)
			{
				KBObject queryObject = this.Object.GetKBObject(webFormPart.Model);
				propertiesObjects.Add("Object", this.Object.ToString());
				propertiesObjects.Add("ObjectName", queryObject.Name);
			}
			// With a variable named, for example, QV1_Axes, the value is "&QV1_Axes". The markup
			// form of the same reference is "&amp;QV1_Axes".
			propertiesObjects.Add("Axes", String.Format("&{0}", this.GetVariableNameFromId("Axes")));        
			propertiesObjects.Add("DragAndDropData", String.Format("&{0}", this.GetVariableNameFromId("DragAndDropData")));
			propertiesObjects.Add("FilterChangedData", String.Format("&{0}", this.GetVariableNameFromId("FilterChangedData")));
			propertiesObjects.Add("ItemClickData", String.Format("&{0}", this.GetVariableNameFromId("ItemClickData")));
			propertiesObjects.Add("ItemCollapseData", String.Format("&{0}", this.GetVariableNameFromId("ItemCollapseData")));
			propertiesObjects.Add("ItemDoubleClickData", String.Format("&{0}", this.GetVariableNameFromId("ItemDoubleClickData")));
			propertiesObjects.Add("ItemExpandData", String.Format("&{0}", this.GetVariableNameFromId("ItemExpandData")));
			propertiesObjects.Add("Parameters", String.Format("&{0}", this.GetVariableNameFromId("Parameters")));
			// The abstract form uses the renderer codes "flash" or "htmlandjs" instead of the
			// names used in markup.
			propertiesObjects.Add("PreferredRendererForQueryViewerCharts", GetValueForQueryRenderEnumAbstract(PreferredRendererForQueryViewerCharts));
			propertiesObjects.Add("PreferredRendererForQueryViewerPivotsAndTables", GetValueForQueryRenderEnumAbstract(PreferredRendererForQueryViewerPivotsAndTables));
			propertiesObjects.Add("XAxisLabels", XAxisLabels.ToString());
			// Chart types use compact names such as "StackedColumn3D". The two combined types keep
			// the spaced label with an escaped ampersand, as in markup. An unlisted value adds no
			// ChartType key.
			switch (this.ChartType)
			{
				case ChartTypeEnum.Column:
					propertiesObjects.Add("ChartType", "Column");
					break;
				case ChartTypeEnum.Column3D:
					propertiesObjects.Add("ChartType", "Column3D");
					break;
				case ChartTypeEnum.StackedColumn:
					propertiesObjects.Add("ChartType", "StackedColumn");
					break;
				case ChartTypeEnum.StackedColumn3D:
					propertiesObjects.Add("ChartType", "StackedColumn3D");
					break;
				case ChartTypeEnum.Bar:
					propertiesObjects.Add("ChartType", "Bar");
					break;
				case ChartTypeEnum.StackedBar:
					propertiesObjects.Add("ChartType", "StackedBar");
					break;
				case ChartTypeEnum.Area:
					propertiesObjects.Add("ChartType", "Area");
					break;
				case ChartTypeEnum.StackedArea:
					propertiesObjects.Add("ChartType", "StackedArea");
					break;
				case ChartTypeEnum.Line:
					propertiesObjects.Add("ChartType", "Line");
					break;
				case ChartTypeEnum.Timeline:
					propertiesObjects.Add("ChartType", "Timeline");
					break;
				case ChartTypeEnum.Pie:
					propertiesObjects.Add("ChartType", "Pie");
					break;
				case ChartTypeEnum.Pie3D:
					propertiesObjects.Add("ChartType", "Pie3D");
					break;
				case ChartTypeEnum.Doughnut:
					propertiesObjects.Add("ChartType", "Doughnut");
					break;
				case ChartTypeEnum.Funnel:
					propertiesObjects.Add("ChartType", "Funnel");
					break;
				case ChartTypeEnum.ColumnLine:
					propertiesObjects.Add("ChartType", "Column &amp; Line");
					break;
				case ChartTypeEnum.Column3DLine:
					propertiesObjects.Add("ChartType", "Column 3D &amp; Line");
					break;
			}
			// The selector is passed as its enum member name; for example, BothSelectors stays
			// "BothSelectors" rather than becoming "All".
			switch (this.AxesSelectors)
			{
				case QueryViewerNode.AxesSelectorsEnum.BothSelectors:
					propertiesObjects.Add("ShowAxesSelectors", "BothSelectors");
					break;
				case QueryViewerNode.AxesSelectorsEnum.OnlyValuesSelector:
					propertiesObjects.Add("ShowAxesSelectors", "OnlyValuesSelector");
					break;
				case QueryViewerNode.AxesSelectorsEnum.OnlyFunctionTypeSelector:
					propertiesObjects.Add("ShowAxesSelectors", "OnlyFunctionTypeSelector");
					break;
				case QueryViewerNode.AxesSelectorsEnum.NoneSelector:
					propertiesObjects.Add("ShowAxesSelectors", "NoneSelector");
					break;
			}
			// As in markup, only the two data-label areas add a ShowDataLabelsIn key.
			switch (ShowDataLabels)
			{
				case ShowDataLabelsEnum.ColumnsArea:
					propertiesObjects.Add("ShowDataLabelsIn", "Columns");
					break;
				case ShowDataLabelsEnum.RowsArea:
					propertiesObjects.Add("ShowDataLabelsIn", "Rows");
					break;
			}
			propertiesObjects.Add("Type", this.Type.ToString());
			// Map options reach the output only for the Map type. For any other Type, none of
			// MapType, Region, Continent or Country is added.
			if (this.Type == QueryViewerNode.TypeEnum.Map)
			{
				propertiesObjects.Add("MapType", this.MapType.ToString());
				propertiesObjects.Add("Region", this.Region.ToString());
				// Only one of Continent or Country is added, chosen by Region. A Region such as
				// World adds neither key.
				if (this.Region == QueryObjectPropertiesObject.Region_Enum.Continent)
				{
					propertiesObjects.Add("Continent", this.Continent.ToString());
				}
				else if (this.Region == QueryObjectPropertiesObject.Region_Enum.Country)
				{
					propertiesObjects.Add("Country", GetCountryCode(this.Country));
				}
			}
			return propertiesObjects;
		}

		// Reflection finds a public static constant field of Country_Values whose name equals the
		// enum member name, reads its string value, and removes every "id_" from it. For example,
		// a constant holding "id_ab" gives "ab". If no field matches, FirstOrDefault yields null,
		// the null-conditional call returns null, and the Country value is null.
		private string GetCountryCode(QueryObjectPropertiesObject.Country_Enum countryEnum)
		{
			var Property = typeof(QueryObjectPropertiesObject.Country_Values).GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public).Where(x => x.IsLiteral && !x.IsInitOnly && x.Name == countryEnum.ToString()).Select(x => x.GetValue(null)).Cast<string>().FirstOrDefault();
			return Property?.Replace("id_", "");
		}

		// AdobeFlashPlayer gives "flash". Every other renderer value, including any added later,
		// falls through to "htmlandjs".
		private string GetValueForQueryRenderEnumAbstract(QueryViewerNode.QueryRenderEnum render)
		{
			if(render == QueryRenderEnum.AdobeFlashPlayer) 
			{
				return "flash";
			}
			return "htmlandjs";
		}

		// This is the markup counterpart: AdobeFlashPlayer gives "AdobeFlashPlayer" and every
		// other value gives "JavaScript".
		private string GetValueForQueryRenderEnumHTML(QueryViewerNode.QueryRenderEnum render)
		{
			if(render == QueryRenderEnum.AdobeFlashPlayer) 
			{
				return "AdobeFlashPlayer";
			}
			return "JavaScript";
		}

		// This is an iterator, so no variable is created until the caller enumerates the result.
		// It expects the part's KBObject to be a WebPanel. Each step creates a new Variable in the
		// panel's variable collection, sets its type from a QueryViewer data type name, and yields
		// it under the id that matches a VariableDef attribute. Ten variables are yielded in a
		// fixed order.
		IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varParts)
		{            
			WebPanel webPanel = varParts.KBObject as WebPanel;
			{
				// The local is reassigned to a fresh Variable before each type parse, so every
				// yielded FormVariable wraps its own instance.
				Variable variable = new Variable(webPanel.Variables);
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
				// The "QueryViewerAxes.Axis" type name types this variable as a single item of the
				// axes collection, which is why it is yielded separately from Axes.
				DataType.ParseInto(webPanel.Model, "QueryViewerAxes.Axis", variable);
				yield return new FormVariable(variable, "Axis");
				variable = new Variable(webPanel.Variables);
				DataType.ParseInto(webPanel.Model, "QueryViewerParameters", variable);
				yield return new FormVariable(variable, "Parameters");
				variable = new Variable(webPanel.Variables);
				// Likewise, "QueryViewerParameters.Parameter" gives a single item of the
				// Parameters collection.
				DataType.ParseInto(webPanel.Model, "QueryViewerParameters.Parameter", variable);
				yield return new FormVariable(variable, "Parameter");
				yield break;
			}
		}
		// Names not listed below are always visible. The map cases depend on Type and Region, and
		// ChartType depends on Type.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch(propertyName)
			{
				case "ChartType":
				{
					// For ChartType, Type is read from the property bag passed in. The map cases
					// read this node's own Type and Region properties instead.
					return propertyBag.GetPropertyValue<QueryViewerNode.TypeEnum>("Type") != QueryViewerNode.TypeEnum.PivotTable
						&& propertyBag.GetPropertyValue<QueryViewerNode.TypeEnum>("Type") != QueryViewerNode.TypeEnum.Table
						&& propertyBag.GetPropertyValue<QueryViewerNode.TypeEnum>("Type") != QueryViewerNode.TypeEnum.Map;
				}
				case "MapType":
				{
					return this.Type == QueryViewerNode.TypeEnum.Map;
				}
				case "Region":
				{
					return this.Type == QueryViewerNode.TypeEnum.Map;
				}
				case "Country":
				{
					// Country appears only for a Map whose Region is Country, matching when the
					// abstract form emits a Country value.
					return this.Type == QueryViewerNode.TypeEnum.Map && this.Region == QueryObjectPropertiesObject.Region_Enum.Country;
				}
				case "Continent":
				{
					return this.Type == QueryViewerNode.TypeEnum.Map && this.Region == QueryObjectPropertiesObject.Region_Enum.Continent;
				}
				default:
				{
					return true;
				}
			}
		}
		// This returns a fixed help page id for this node type.
		public override int GetHelpPageId() { return 20183; }
	}
}
