/*
 * Defines a designer node for a query viewer control: it keeps its settings as node properties,
 * turns them into control markup for a web form, and declares the variables the control binds to.
 * Every property getter and setter reads or writes a named entry through
 * GetPropertyValue/SetPropertyValue, except AutoResizeType, which goes through a shared property
 * helper. GetWebForm builds a self-closing tag from GetUserControlProperties. GetAbstractWebForm
 * builds a name/value dictionary and hands it to WebLayoutHelper.UserControl. Both forms resolve
 * the query reference against the web form's model and use the variable ids declared in the
 * VariableDef attributes. IsVisibleProperty hides options whose meaning depends on Type, Region or
 * the auto-resize settings.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects.Properties;
using Artech.Architecture.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.Types;
using System.Drawing;
using System.Diagnostics.CodeAnalysis;
using Artech.Genexus.Common.Parts;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.Helpers;
using System.Reflection;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDef("QueryViewer", ControlType_Enum.Custom, ControlVisibilityType_Enum.Visible, "QueryViewer_{InternalName}", false)]
	[VariableDef("DragAndDropData", VariableVisibilityType_Enum.Public, "{InternalName}_DragAndDropData", false)]
	[VariableDef("Axis", VariableVisibilityType_Enum.Public, "{InternalName}_Axis", false)]
	[VariableDef("Parameters", VariableVisibilityType_Enum.Public, "{InternalName}_Parameters", false)]
	[VariableDef("ItemClickData", VariableVisibilityType_Enum.Public, "{InternalName}_ItemClickData", false)]
	[VariableDef("ItemCollapseData", VariableVisibilityType_Enum.Public, "{InternalName}_ItemCollapseData", false)]
	[VariableDef("FilterChangedData", VariableVisibilityType_Enum.Public, "{InternalName}_FilterChangedData", false)]
	[VariableDef("ItemExpandData", VariableVisibilityType_Enum.Public, "{InternalName}_ItemExpandData", false)]
	[VariableDef("ItemDoubleClickData", VariableVisibilityType_Enum.Public, "{InternalName}_ItemDoubleClickData", false)]
	[VariableDef("Parameter", VariableVisibilityType_Enum.Public, "{InternalName}_Parameter", false)]
	[VariableDef("Axes", VariableVisibilityType_Enum.Public, "{InternalName}_Axes", false)]
	[NodeDefinition("QueryViewer", false, "LanviRa.Resources.Icons, QueryViewer", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	public partial class QueryViewerNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, INodeIsVisibleProperty
	{
		// Shows the internal name as the caption when one is set; a null or empty name falls back
		// to the base caption.
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(base.InternalName))
				{
					return base.InternalCaption;
				}
				return base.InternalName;
			}
		}

		#region Properties

		// The markup form always writes this attribute, even when empty. The abstract form adds it
		// only when the value is non-empty.
		[NodePropertyDefinition]
		[Category("General")]
		[DefaultValue("")]
		public string AutoRefreshGroup
		{
			get { return GetPropertyValue<string>("AutoRefreshGroup"); }
			set { SetPropertyValue("AutoRefreshGroup", value); }
		}

		// Reference to the query object the viewer shows. When it is set, both forms resolve it
		// against the web form part's model so they can write its name next to its reference text.
		[NodePropertyDefinition()]
		[DefaultValue("")]
		[KBObjectReferenceSettingsAttribute(typeof(Jalnora.GXplorer.Common.Objects.QueryObject))]
		[Category("Data Bindings")]
		public KBObjectReference Object
		{
			get { return GetPropertyValue<KBObjectReference>("Object"); }
			set { SetPropertyValue("Object", value); }
		}

		// Like the other boolean settings, this is written to both forms as the text "True" or
		// "False".
		[NodePropertyDefinition]
		[DefaultValue("false")]
		[Category("Data Bindings")]
		public bool UseCache
		{
			get
			{
				return GetPropertyValue<bool>("UseCache");
			}
			set
			{
				SetPropertyValue("UseCache", value);
			}
		}

		[NodePropertyDefinition]
		[DefaultValue("false")]
		[Category("Appearance")]
		public bool ShrinkToFit
		{
			get
			{
				return GetPropertyValue<bool>("ShrinkToFit");
			}
			set
			{
				SetPropertyValue("ShrinkToFit", value);
			}
		}

		[NodePropertyDefinition]
		[DefaultValue("false")]
		[Category("Appearance")]
		public bool AutoResize
		{
			get
			{
				return GetPropertyValue<bool>("AutoResize");
			}
			set
			{
				SetPropertyValue("AutoResize", value);
			}
		}

		// Has no NodePropertyDefinition and is stored through the shared
		// QueryViewerAutoResizeTypeProperty helper on Attributes rather than by property name.
		// Only the abstract form writes it. IsVisibleProperty reads it from the property bag to
		// decide whether Width and Height are shown.
		public QueryViewerAutoResizeType AutoResizeType
		{
			get
			{
				return QueryViewerAutoResizeTypeProperty.Instance.GetValue(Attributes);
			}
			set
			{
				QueryViewerAutoResizeTypeProperty.Instance.SetValue(Attributes, value);
			}
		}

		// Kept as text so a measure string can be entered; MeasureValidResolver validates it.
		// IsVisibleProperty hides it when AutoResize is on, unless the resize type is Vertical.
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[DefaultValue("580")]
		[BaseDesignerNodeVisibleResolver("AutoResize:AutoResizeType")]
		[Category("Appearance")]
		public string Width
		{
			get { return GetPropertyValue<string>("Width"); }
			set { SetPropertyValue("Width", value); }
		}

		// Mirrors Width: IsVisibleProperty hides it when AutoResize is on, unless the resize type
		// is Horizontal.
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[DefaultValue("470")]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("AutoResize:AutoResizeType")]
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
			get
			{
				return GetPropertyValue<bool>("HideMeasuresPropertiesBox");
			}
			set
			{
				SetPropertyValue("HideMeasuresPropertiesBox", value);
			}
		}

		// Has no DefaultValue attribute. Each of the four enum members maps to a ShowAxesSelectors
		// value that differs between the markup form and the abstract form.
		[NodePropertyDefinition()]
		[Category("Appearance")]
		public AxesSelectorsEnum AxesSelectors
		{
			get
			{
				return GetPropertyValue<AxesSelectorsEnum>("AxesSelectors");
			}
			set
			{
				SetPropertyValue("AxesSelectors", value);
			}
		}

		[NodePropertyDefinition]
		[DefaultValue("false")]
		[Category("Appearance")]
		public bool DisableExpandCollapse
		{
			get
			{
				return GetPropertyValue<bool>("DisableExpandCollapse");
			}
			set
			{
				SetPropertyValue("DisableExpandCollapse", value);
			}
		}

		[NodePropertyDefinition]
		[DefaultValue("false")]
		[Category("Appearance")]
		public bool AllowChangeAxesOrder
		{
			get
			{
				return GetPropertyValue<bool>("AllowChangeAxesOrder");
			}
			set
			{
				SetPropertyValue("AllowChangeAxesOrder", value);
			}
		}

		[NodePropertyDefinition]
		[DefaultValue("false")]
		[Category("Appearance")]
		public bool DisableColumnSort
		{
			get
			{
				return GetPropertyValue<bool>("DisableColumnSort");
			}
			set
			{
				SetPropertyValue("DisableColumnSort", value);
			}
		}

		// Font settings are copied as they stand into both forms.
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

		// Both forms write Color.Name, which is the known color name for named colors such as the
		// default Black, and a hex ARGB string otherwise.
		[NodePropertyDefinition]
		[DefaultValue("Black")]
		[Category("Appearance/Font")]
		public Color FontColor
		{
			get
			{
				return GetPropertyValue<Color>("FontColor");
			}
			set
			{
				SetPropertyValue("FontColor", value);
			}
		}

		[NodePropertyDefinition]
		[DefaultValue("")]
		[Category("Export")]
		public string ExportHeader
		{
			get { return GetPropertyValue<string>("ExportHeader"); }
			set { SetPropertyValue("ExportHeader", value); }
		}

		// Both forms write this under the attribute name ExportHeaderHeight, not ExportHeaderSize.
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
			get
			{
				return GetPropertyValue<bool>("ExportToXML");
			}
			set
			{
				SetPropertyValue("ExportToXML", value);
			}
		}

		[NodePropertyDefinition]
		[DefaultValue(true)]
		[Category("Export")]
		public bool ExportToHTML
		{
			get
			{
				return GetPropertyValue<bool>("ExportToHTML");
			}
			set
			{
				SetPropertyValue("ExportToHTML", value);
			}
		}

		[NodePropertyDefinition]
		[DefaultValue(true)]
		[Category("Export")]
		public bool ExportToXLS
		{
			get
			{
				return GetPropertyValue<bool>("ExportToXLS");
			}
			set
			{
				SetPropertyValue("ExportToXLS", value);
			}
		}

		[NodePropertyDefinition]
		[DefaultValue(true)]
		[Category("Export")]
		public bool ExportToXLSX
		{
			get
			{
				return GetPropertyValue<bool>("ExportToXLSX");
			}
			set
			{
				SetPropertyValue("ExportToXLSX", value);
			}
		}

		[NodePropertyDefinition]
		[DefaultValue(true)]
		[Category("Export")]
		public bool ExportToPDF
		{
			get
			{
				return GetPropertyValue<bool>("ExportToPDF");
			}
			set
			{
				SetPropertyValue("ExportToPDF", value);
			}
		}

		// Decides which other options apply. Map turns on the map options, while Table, PivotTable
		// and Map hide ChartType. Both forms write the enum member name.
		[NodePropertyDefinition]
		[Category("Output")]
		public TypeEnum Type
		{
			get
			{
				return GetPropertyValue<TypeEnum>("Type");
			}
			set
			{
				SetPropertyValue("Type", value);
			}
		}

		// Shown only for chart output types. Each listed member is written as a fixed chart name;
		// a value outside the listed cases writes no ChartType entry at all.
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Type")]
		[Category("Output")]
		public ChartTypeEnum ChartType
		{
			get
			{
				return GetPropertyValue<ChartTypeEnum>("ChartType");
			}
			set
			{
				SetPropertyValue("ChartType", value);
			}
		}

		// Written as XAxisTitle in both forms. The abstract form leaves it out when empty; the
		// markup form always includes it.
		[NodePropertyDefinition]
		[Category("Output")]
		public string xAxisTitle
		{
			get
			{
				return GetPropertyValue<string>("xAxisTitle");
			}
			set
			{
				SetPropertyValue("xAxisTitle", value);
			}
		}

		[NodePropertyDefinition]
		[Category("Output")]
		public string yAxisTitle
		{
			get
			{
				return GetPropertyValue<string>("yAxisTitle");
			}
			set
			{
				SetPropertyValue("yAxisTitle", value);
			}
		}

		// Only AdobeFlashPlayer gets its own output value; every other renderer value is written
		// as the JavaScript/htmlandjs choice.
		[NodePropertyDefinition]
		[Category("Output")]
		public QueryRenderEnum PreferredRendererForQueryViewerCharts
		{
			get
			{
				return GetPropertyValue<QueryRenderEnum>("PreferredRendererForQueryViewerCharts");
			}
			set
			{
				SetPropertyValue("PreferredRendererForQueryViewerCharts", value);
			}
		}

		[NodePropertyDefinition]
		[Category("Output")]
		public QueryRenderEnum PreferredRendererForQueryViewerPivotsAndTables
		{
			get
			{
				return GetPropertyValue<QueryRenderEnum>("PreferredRendererForQueryViewerPivotsAndTables");
			}
			set
			{
				SetPropertyValue("PreferredRendererForQueryViewerPivotsAndTables", value);
			}
		}

		[NodePropertyDefinition]
		[DefaultValue(true)]
		[Category("Output")]
		public bool Paging
		{
			get
			{
				return GetPropertyValue<bool>("Paging");
			}
			set
			{
				SetPropertyValue("Paging", value);
			}
		}

		// Paging size kept as a measure-validated string and written unchanged.
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[DefaultValue("10")]
		[Category("Output")]
		public string PageSize
		{
			get { return GetPropertyValue<string>("PageSize"); }
			set { SetPropertyValue("PageSize", value); }
		}

		// Written as the enum member name in both forms.
		[NodePropertyDefinition()]
		[Category("Output")]
		public XAxisLabelsEnum XAxisLabels
		{
			get
			{
				return GetPropertyValue<XAxisLabelsEnum>("XAxisLabels");
			}
			set
			{
				SetPropertyValue("XAxisLabels", value);
			}
		}

		[NodePropertyDefinition()]
		[DefaultValue(true)]
		[Category("Output")]
		public bool ShowValues
		{
			get
			{
				return GetPropertyValue<bool>("ShowValues");
			}
			set
			{
				SetPropertyValue("ShowValues", value);
			}
		}

		// Only ColumnsArea and RowsArea produce a ShowDataLabelsIn entry; any other value writes
		// nothing.
		[NodePropertyDefinition()]
		[Category("Output")]
		public ShowDataLabelsEnum ShowDataLabels
		{
			get
			{
				return GetPropertyValue<ShowDataLabelsEnum>("ShowDataLabels");
			}
			set
			{
				SetPropertyValue("ShowDataLabels", value);
			}
		}

		[NodePropertyDefinition]
		[DefaultValue(true)]
		[Category("State management")]
		public bool RememberLayout
		{
			get
			{
				return GetPropertyValue<bool>("RememberLayout");
			}
			set
			{
				SetPropertyValue("RememberLayout", value);
			}
		}

		// Map options are written only by the abstract form, and only when Type is Map. The
		// resolver argument names Type, which IsVisibleProperty checks to show this option.
		[NodePropertyDefinition]
		[DefaultValue(QueryObjectPropertiesObject.MapType_Enum.GoogleMaps)]
		[BaseDesignerNodeVisibleResolver("Type")]
		[Category("Map options")]
		public QueryObjectPropertiesObject.MapType_Enum MapType
		{
			get
			{
				return GetPropertyValue<QueryObjectPropertiesObject.MapType_Enum>("MapType");
			}
			set
			{
				SetPropertyValue("MapType", value);
			}
		}

		[NodePropertyDefinition]
		[DefaultValue(QueryObjectPropertiesObject.Region_Enum.World)]
		[BaseDesignerNodeVisibleResolver("Type")]
		[Category("Map options")]
		public QueryObjectPropertiesObject.Region_Enum Region
		{
			get
			{
				return GetPropertyValue<QueryObjectPropertiesObject.Region_Enum>("Region");
			}
			set
			{
				SetPropertyValue("Region", value);
			}
		}

		// Shown only for a Map of Region Country. In the abstract form, GetCountryCode translates
		// the enum member to its code through reflection.
		[NodePropertyDefinition]
		[DefaultValue(QueryObjectPropertiesObject.Country_Enum.unitedStates)]
		[BaseDesignerNodeVisibleResolver("Type:Region")]
		[Category("Map options")]
		public QueryObjectPropertiesObject.Country_Enum Country
		{
			get
			{
				return GetPropertyValue<QueryObjectPropertiesObject.Country_Enum>("Country");
			}
			set
			{
				SetPropertyValue("Country", value);
			}
		}

		[NodePropertyDefinition]
		[DefaultValue(QueryObjectPropertiesObject.Continent_Enum.NorthAmerica)]
		[BaseDesignerNodeVisibleResolver("Type:Region")]
		[Category("Map options")]
		public QueryObjectPropertiesObject.Continent_Enum Continent
		{
			get
			{
				return GetPropertyValue<QueryObjectPropertiesObject.Continent_Enum>("Continent");
			}
			set
			{
				SetPropertyValue("Continent", value);
			}
		}

		#endregion

		#region IWebFormGenerator

		// Wraps the attribute list in a single self-closing tag. For example, attributes "A=\"1\"
		// " give "<gxQueryViewer A=\"1\"  />".
		[SuppressMessage("NativeRuleSetViolation", "GAMA0032")]
		public string GetWebForm(WebFormPart webFormPart)
		{
			return string.Format("<gxQueryViewer {0} />", GetUserControlProperties(webFormPart));
		}

		// Every attribute is appended as name="value" followed by one space, so the pieces join
		// with no separator logic. Values are inserted as they stand, and booleans become "True"
		// or "False".
		private string GetUserControlProperties(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			// The control name comes from the id "QueryViewer", matching the ControlDef attribute
			// on the class.
			sb.AppendFormat("ControlName=\"{0}\" ", GetControlNameFromId("QueryViewer"));
			 sb.AppendFormat("Height=\"{0}\" ", this.Height);
			 sb.AppendFormat("Width=\"{0}\" ", this.Width);
			sb.AppendFormat("FontFamily=\"{0}\" ", this.FontFamily);
			sb.AppendFormat("FontSize=\"{0}\" ", this.FontSize);
			sb.AppendFormat("FontColor=\"{0}\" ", this.FontColor.Name);
			sb.AppendFormat("XAxisTitle=\"{0}\" ", this.xAxisTitle);
			sb.AppendFormat("YAxisTitle=\"{0}\" ", this.yAxisTitle);
			 sb.AppendFormat("AutoRefreshGroup=\"{0}\" ", this.AutoRefreshGroup);
			 sb.AppendFormat("PageSize=\"{0}\" ", this.PageSize);
			 sb.AppendFormat("ExportHeader=\"{0}\" ", this.ExportHeader);
			 sb.AppendFormat("HideMeasuresPropertiesBox=\"{0}\" ", this.HideMeasuresPropertiesBox ? "True" : "False");
			 sb.AppendFormat("ExportToPDF=\"{0}\" ", this.ExportToPDF ? "True" : "False");
			 sb.AppendFormat("UseCache=\"{0}\" ", this.UseCache ? "True" : "False");
			 sb.AppendFormat("RememberLayout=\"{0}\" ", this.RememberLayout ? "True" : "False");
			 sb.AppendFormat("DisableExpandCollapse=\"{0}\" ", this.DisableExpandCollapse ? "True" : "False");
			 sb.AppendFormat("DisableColumnSort=\"{0}\" ", this.DisableColumnSort ? "True" : "False");
			 sb.AppendFormat("ShowValues=\"{0}\" ", this.ShowValues ? "True" : "False");
			 sb.AppendFormat("AutoResize=\"{0}\" ", this.AutoResize ? "True" : "False");
			 sb.AppendFormat("Paging=\"{0}\" ", this.Paging ? "True": "False");
			 sb.AppendFormat("ExportToXML=\"{0}\" ", this.ExportToXML ? "True" : "False");
			 sb.AppendFormat("ExportToHTML=\"{0}\" ", this.ExportToHTML ? "True" : "False");
			 sb.AppendFormat("ExportToXLS=\"{0}\" ", this.ExportToXLS ? "True" : "False");
			 sb.AppendFormat("ExportToXLSX=\"{0}\" ", this.ExportToXLSX ? "True" : "False");
			 sb.AppendFormat("ShrinkToFit=\"{0}\" ", this.ShrinkToFit ? "True" : "False");
			// The reference is resolved against the web form part's model, so the object's name
			// can be written next to the reference text. Both entries are skipped when no object
			// is set.
			if (this.Object != null)
			{
				KBObject baseObject = this.Object.GetKBObject(webFormPart.Model);
				sb.AppendFormat("Object=\"{0}\" ", this.Object.ToString());
				sb.AppendFormat("ObjectName=\"{0}\" ", baseObject.Name);
			}

			// The ampersand that marks a variable reference is written as the entity "&amp;"
			// because this text is markup. In the abstract form the plain "&" is used.
			sb.AppendFormat("Axes=\"&amp;{0}\" ", GetVariableNameFromId("Axes"));
			sb.AppendFormat("DragAndDropData=\"&amp;{0}\" ", GetVariableNameFromId("DragAndDropData"));
			sb.AppendFormat("FilterChangedData=\"&amp;{0}\" ", GetVariableNameFromId("FilterChangedData"));
			sb.AppendFormat("ItemClickData=\"&amp;{0}\" ", GetVariableNameFromId("ItemClickData"));
			sb.AppendFormat("ItemCollapseData=\"&amp;{0}\" ", GetVariableNameFromId("ItemCollapseData"));
			sb.AppendFormat("ItemDoubleClickData=\"&amp;{0}\" ", GetVariableNameFromId("ItemDoubleClickData"));
			sb.AppendFormat("ItemExpandData=\"&amp;{0}\" ", GetVariableNameFromId("ItemExpandData"));
			sb.AppendFormat("Parameters=\"&amp;{0}\" ", GetVariableNameFromId("Parameters"));
			 sb.AppendFormat("AllowChangeAxesOrder=\"{0}\" ", this.AllowChangeAxesOrder ? "True" : "False");
			 // The ExportHeaderSize property is emitted under the name ExportHeaderHeight.
			 sb.AppendFormat("ExportHeaderHeight=\"{0}\" ", this.ExportHeaderSize);
			// Writes the enum member name directly, with no mapping table.
			sb.AppendFormat("XAxisLabels=\"{0}\" ", this.XAxisLabels.ToString());
			// No default case: an unlisted ChartType writes no ChartType attribute. The "&amp;" in
			// the combined types stands for a literal "&" inside the attribute value.
			switch (this.ChartType)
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
			// Markup labels: BothSelectors becomes "All", OnlyValuesSelector "Values only",
			// OnlyFunctionTypeSelector "Indicators only", NoneSelector "None". Any other value
			// writes no attribute.
			switch (this.AxesSelectors)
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
			// Only two data label areas produce an attribute; other values leave ShowDataLabelsIn
			// out.
			switch (this.ShowDataLabels)
			{
				case ShowDataLabelsEnum.ColumnsArea:
					sb.Append("ShowDataLabelsIn=\"Columns\" ");
					break;
				case ShowDataLabelsEnum.RowsArea:
					sb.Append("ShowDataLabelsIn=\"Rows\" ");
					break;
			}
			// The markup form writes Type but none of the map options; those appear only in the
			// abstract form.
			sb.AppendFormat("Type=\"{0}\" ", this.Type.ToString());
			// The markup form uses the labels "AdobeFlashPlayer" and "JavaScript", while the
			// abstract form uses "flash" and "htmlandjs".
			sb.AppendFormat("PreferredRendererForQueryViewerCharts=\"{0}\" ", GetValueForQueryRenderEnumHTML(this.PreferredRendererForQueryViewerCharts));
			sb.AppendFormat("PreferredRendererForQueryViewerPivotsAndTables=\"{0}\" ", GetValueForQueryRenderEnumHTML(this.PreferredRendererForQueryViewerPivotsAndTables));

			return sb.ToString();
		}

		#endregion

		#region IAbstractWebFormGenerator

		// Builds the attribute dictionary and passes it with the control name and the control type
		// "QueryViewer" to WebLayoutHelper.UserControl, which produces the result string.
		[SuppressMessage("NativeRuleSetViolation", "GAMA0033")]
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			Dictionary<string, object> userControlAttributes = this.GetQueryPropertiesAbstract(webFormPart);

			return WebLayoutHelper.UserControl(FormDesignerPart.Model, this.GetControlNameFromId("QueryViewer"), "QueryViewer", userControlAttributes);
		}

		// Dictionary.Add throws on a duplicate key, so each key is added at most once on every
		// path. The switches add at most one entry each, and the map entries are exclusive by
		// Region.
		private Dictionary<string, object> GetQueryPropertiesAbstract(WebFormPart webFormPart)
		{
			Dictionary<string, object> properties = new Dictionary<string, object>();

			properties.Add("Height", this.Height);
			properties.Add("Width", this.Width);
			properties.Add("FontFamily", this.FontFamily);
			properties.Add("FontSize", this.FontSize);
			properties.Add("FontColor", this.FontColor.Name);
			// The axis titles and AutoRefreshGroup are optional here: a null or empty value leaves
			// the key out entirely instead of adding an empty value.
			if (!string.IsNullOrEmpty(xAxisTitle))
			{
				properties.Add("XAxisTitle", this.xAxisTitle);
			}

			if (!string.IsNullOrEmpty(yAxisTitle))
			{
				properties.Add("YAxisTitle", this.yAxisTitle);
			}

			if (!string.IsNullOrEmpty(AutoRefreshGroup))
			{
				properties.Add("AutoRefreshGroup", AutoRefreshGroup);
			}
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
			// Only this form carries AutoResizeType, as the enum member name.
			properties.Add("AutoResizeType", AutoResizeType.ToString());
			properties.Add("Paging", Paging ? "True" : "False");
			properties.Add("ExportToXML", ExportToXML ? "True" : "False");
			properties.Add("ExportToHTML", ExportToHTML ? "True" : "False");
			properties.Add("ExportToXLS", ExportToXLS ? "True" : "False");
			properties.Add("ExportToXLSX", ExportToXLSX ? "True" : "False");
			properties.Add("ShrinkToFit", ShrinkToFit ? "True" : "False");
			properties.Add("AllowChangeAxesOrder", AllowChangeAxesOrder ? "True" : "False");
			properties.Add("ExportHeaderHeight", this.ExportHeaderSize);

			// Same resolution as in the markup form. Object and ObjectName are added only when a
			// reference is set.
			if (this.Object != null)
			{
				KBObject baseObject = this.Object.GetKBObject(webFormPart.Model);
				properties.Add("Object", this.Object.ToString());
				properties.Add("ObjectName", baseObject.Name);
			}

			// Variable bindings use a plain "&" prefix, since the dictionary values are not
			// markup. For example, a variable named Q1_Axes becomes "&Q1_Axes".
			properties.Add("Axes", string.Format("&{0}", GetVariableNameFromId("Axes")));
			properties.Add("DragAndDropData", string.Format("&{0}", GetVariableNameFromId("DragAndDropData")));
			properties.Add("FilterChangedData", string.Format("&{0}", GetVariableNameFromId("FilterChangedData")));
			properties.Add("ItemClickData", string.Format("&{0}", GetVariableNameFromId("ItemClickData")));
			properties.Add("ItemCollapseData", string.Format("&{0}", GetVariableNameFromId("ItemCollapseData")));
			properties.Add("ItemDoubleClickData", string.Format("&{0}", GetVariableNameFromId("ItemDoubleClickData")));
			properties.Add("ItemExpandData", string.Format("&{0}", GetVariableNameFromId("ItemExpandData")));
			properties.Add("Parameters", string.Format("&{0}", GetVariableNameFromId("Parameters")));
			// Renderer values use the abstract names "flash" and "htmlandjs".
			properties.Add("PreferredRendererForQueryViewerCharts", GetValueForQueryRenderEnumAbstract(PreferredRendererForQueryViewerCharts));
			properties.Add("PreferredRendererForQueryViewerPivotsAndTables", GetValueForQueryRenderEnumAbstract(PreferredRendererForQueryViewerPivotsAndTables));
			properties.Add("XAxisLabels", XAxisLabels.ToString());

			// Abstract chart names are the enum member names without spaces (for example
			// "Column3DLine"), unlike the spaced labels in the markup form.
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
			// Abstract ShowAxesSelectors values are the enum member names themselves.
			switch (this.AxesSelectors)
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
			switch (this.ShowDataLabels)
			{
				case ShowDataLabelsEnum.ColumnsArea:
					properties.Add("ShowDataLabelsIn", "Columns");
					break;
				case ShowDataLabelsEnum.RowsArea:
					properties.Add("ShowDataLabelsIn", "Rows");
					break;
			}

			properties.Add("Type", this.Type.ToString());
			// Map options are added only for the Map type. MapType and Region always go in;
			// Continent or Country is added depending on the region.
			if (Type == TypeEnum.Map)
			{
				properties.Add("MapType", MapType.ToString());
				properties.Add("Region", Region.ToString());
				// A Region other than Continent or Country adds neither key.
				if (Region == Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.Region_Enum.Continent)
				{
					properties.Add("Continent", Continent.ToString());
				}
				else if (Region == Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.Region_Enum.Country)
				{
					// The country entry holds the code from GetCountryCode, which is null when no
					// matching constant is found.
					properties.Add("Country", this.GetCountryCode(Country));
				}
			}

			return properties;
		}

		// Finds the string constant in Country_Values whose field name equals the enum member
		// name, and returns its value with "id_" removed. For example, a member X matched to a
		// constant X with value "id_ab" returns "ab".
		private string GetCountryCode(Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.Country_Enum countryEnum)
		{
			// Reads only public static fields, so instance members of Country_Values are never
			// matched.
			var countryFields = typeof(Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.Country_Values).GetFields(BindingFlags.Public | BindingFlags.Static);
			// IsLiteral with !IsInitOnly keeps only const fields, not readonly statics.
			// GetValue(null) reads the constant, Cast<string> expects it to be a string, and
			// FirstOrDefault gives null when no name matches.
			var selectedCountry = countryFields.Where(x => x.IsLiteral && !x.IsInitOnly && countryEnum.ToString() == x.Name).Select(x => x.GetValue(null)).Cast<string>().FirstOrDefault();
			if (selectedCountry != null)
			{
				// Replace removes every occurrence of "id_" in the value, not only a leading one.
				return selectedCountry.Replace("id_", "");
			}
			return null;
		}

		// AdobeFlashPlayer maps to "flash"; every other value, including any added later, falls to
		// "htmlandjs".
		private string GetValueForQueryRenderEnumAbstract(QueryRenderEnum render)
		{
			switch (render)
			{
				case QueryRenderEnum.AdobeFlashPlayer: return "flash";
				default: return "htmlandjs";
			}
		}

		// Markup counterpart of the abstract mapping: AdobeFlashPlayer stays as is, and everything
		// else becomes "JavaScript".
		private string GetValueForQueryRenderEnumHTML(QueryRenderEnum render)
		{
			switch (render)
			{
				case QueryRenderEnum.AdobeFlashPlayer: return "AdobeFlashPlayer";
				default: return "JavaScript";
			}
		}

		#endregion

		#region IVariablesGenerator

		// Iterator method, so each variable is created only as the caller enumerates. The ten ids
		// yielded match the ten VariableDef ids on the class, including Axis and Parameter, which
		// the markup does not bind.
		[SuppressMessage("NativeRuleSetViolation", "GAMA0036")]
		IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varPart)
		{
			// The owning object of the variables part is expected to be a web panel; its variable
			// collection and model are used for every variable below.
			var webPanel = varPart.KBObject as WebPanel;

			// A new Variable is built for each id, so every FormVariable gets its own instance.
			// DataType.ParseInto sets its type from the given type name.
			var variable = new Variable(webPanel.Variables);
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
			// The dotted name refers to a type nested under QueryViewerAxes, the same pattern used
			// for QueryViewerParameters.Parameter below.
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

		#region INodeIsVisibleProperty

		// Decides whether the designer shows a property. Names not listed here are always visible.
		// AutoResize and the map options are read from this node, while AutoResizeType and, for
		// ChartType, Type are read from the passed property bag.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Width":
					// For example, with AutoResize on and resize type Vertical, Width stays
					// visible and Height is hidden. With AutoResize off, both are visible.
					return (!(this.AutoResize) || (QueryViewerAutoResizeTypeProperty.Instance.GetValue(propertyBag) == QueryViewerAutoResizeType.Vertical));
				case "MapType":
				case "Region":
					// MapType and Region share one rule: visible only for the Map type.
					return (Type == TypeEnum.Map);
				case "Continent":
					return ((Type == TypeEnum.Map) && Region == Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.Region_Enum.Continent);
				case "Country":
					return ((Type == TypeEnum.Map) && Region == Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.Region_Enum.Country);
				case "ChartType":
					// ChartType stays visible for every Type except Table, PivotTable and Map,
					// with Type read from the property bag rather than from this node.
					return (propertyBag.GetPropertyValue<TypeEnum>("Type") != TypeEnum.Table && propertyBag.GetPropertyValue<TypeEnum>("Type") != TypeEnum.PivotTable && propertyBag.GetPropertyValue<TypeEnum>("Type") != TypeEnum.Map);
				case "Height":
					// Height is shown when AutoResize is off or the resize type is Horizontal.
					return (!(this.AutoResize) || (QueryViewerAutoResizeTypeProperty.Instance.GetValue(propertyBag) == QueryViewerAutoResizeType.Horizontal));
			}
			// Any other property name is visible.
			return true;
		}

		#endregion

		// Returns a fixed help page identifier for this node.
		public override int GetHelpPageId()
		{
			return 20183;
		}
	}
}
