/*
 * Describes a query viewer control that a web panel builder places on a generated web panel,
 * keeping its settings as named node properties and turning them into form markup. The class
 * attributes declare one visible user control and ten hidden variables, each named from the node's
 * internal name. GetVariables creates those ten variables with their data types, and both form
 * generators bind eight of them to the control by the same ids. GetWebForm emits a gxQueryViewer
 * tag whose attributes come from GetUserControlProperties. GetAbstractWebForm passes a
 * name-to-value dictionary to WebLayoutHelper.UserControl, and the two paths spell several enum
 * values differently. IsVisibleProperty hides the chart type setting when the output type is a
 * pivot table or a table.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Resolvers;
using Artech.GXplorer.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[VariableDef("ItemDoubleClickData", VariableVisibilityType_Enum.Hidden, "{InternalName}_ItemDoubleClickData", false)]
	[VariableDef("Axes", VariableVisibilityType_Enum.Hidden, "{InternalName}_Axes", false)]
	[VariableDef("Parameters", VariableVisibilityType_Enum.Hidden, "{InternalName}_Parameters", false)]
	[ControlDef("QueryViewer", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Visible, "QueryViewer_{InternalName}", false)]
	[VariableDef("Parameter", VariableVisibilityType_Enum.Hidden, "{InternalName}_Parameter", false)]
	[VariableDef("Axis", VariableVisibilityType_Enum.Hidden, "{InternalName}_Axis", false)]
	[NodeDefinition("QueryViewer", false, "LanviRa.Resources.Icons, QueryViewer", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	[VariableDef("ItemClickData", VariableVisibilityType_Enum.Hidden, "{InternalName}_ItemClickData", false)]
	[VariableDef("ItemExpandData", VariableVisibilityType_Enum.Hidden, "{InternalName}_ItemExpandData", false)]
	[VariableDef("DragAndDropData", VariableVisibilityType_Enum.Hidden, "{InternalName}_DragAndDropData", false)]
	[VariableDef("FilterChangedData", VariableVisibilityType_Enum.Hidden, "{InternalName}_FilterChangedData", false)]
	[VariableDef("ItemCollapseData", VariableVisibilityType_Enum.Hidden, "{InternalName}_ItemCollapseData", false)]
	public partial class QueryViewerNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, INodeIsVisibleProperty
	{
		#region Internal Properties
		// The node's caption is its internal name once one is set; with a null or empty internal
		// name it falls back to the base class caption.
		public override string InternalCaption
		{
			get
			{
				if ( String.IsNullOrEmpty(this.InternalName) )
				{
					return base.InternalCaption;
				}
				return this.InternalName;
			}
		}

		#endregion
		#region Properties

		// Stored in the node's property bag under the key "AutoRefreshGroup", like every property
		// below. Each getter and setter passes its own name as the key, so renaming a property
		// without also changing the string would detach it from its stored value. The HTML form
		// XML-escapes this value, and the abstract form leaves it out when it is empty.
		[NodePropertyDefinition]
		[DefaultValue("")]
		[Category("General")]
		public string AutoRefreshGroup
		{
			get { return GetPropertyValue<string>("AutoRefreshGroup"); }
			set { SetPropertyValue("AutoRefreshGroup", value); }
		}
		// Reference restricted by its settings attribute to a QueryObject. When it is set, both
		// form generators resolve it against the form part's model and write its string form as
		// Object and the resolved object's name as ObjectName. When it is null, neither entry is
		// written.
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(QueryObject))]
		[Category("Data Bindings")]
		[DefaultValue("")]
		public KBObjectReference Object
		{
			get { return GetPropertyValue<KBObjectReference>("Object"); }
			set { SetPropertyValue("Object", value); }
		}

		// Like the other boolean settings, this is written in both forms as the literal text True
		// or False; for example, UseCache switched on gives UseCache="True".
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

		// Width, Height, FontSize, PageSize and ExportHeaderSize are strings checked by
		// MeasureValidResolver. They are copied into both forms without escaping, and the default
		// size is 580 wide by 470 high.
		[NodePropertyDefinition(ValidResolverType=typeof(MeasureValidResolver))]
		[DefaultValue("580")]
		[Category("Appearance")]
		public string Width
		{
			get { return GetPropertyValue<string>("Width"); }
			set { SetPropertyValue("Width", value); }
		}

		[NodePropertyDefinition(ValidResolverType=typeof(MeasureValidResolver))]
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

		// AxesSelectors has no DefaultValue attribute. Its four values are spelled differently per
		// form: BothSelectors becomes ShowAxesSelectors="All" in the HTML form but "BothSelectors"
		// in the abstract form.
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

		// The font family defaults to Verdana and, like the size, is written as it is, without
		// escaping.
		[NodePropertyDefinition]
		[DefaultValue("Verdana")]
		[Category("Appearance/Font")]
		public string FontFamily
		{
			get { return GetPropertyValue<string>("FontFamily"); }
			set { SetPropertyValue("FontFamily", value); }
		}

		[NodePropertyDefinition(ValidResolverType=typeof(MeasureValidResolver))]
		[DefaultValue("11")]
		[Category("Appearance/Font")]
		public string FontSize
		{
			get { return GetPropertyValue<string>("FontSize"); }
			set { SetPropertyValue("FontSize", value); }
		}

		// Written using Color.Name, so the default Black is written as Black, while a color that
		// is not a named one is written as its ARGB hex digits.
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
		// Both forms write this value under the name ExportHeaderHeight, not ExportHeaderSize.
		[NodePropertyDefinition(ValidResolverType= typeof(MeasureValidResolver) )]
		[DefaultValue("0")]
		[Category("Export")]
		public string ExportHeaderSize
		{
			get { return GetPropertyValue<string>("ExportHeaderSize"); }
			set { SetPropertyValue("ExportHeaderSize", value); }
		}

		// The five export-format flags all default to true and are written as True or False in
		// both forms.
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

		// The output Type is written as its enum member name in both forms. Through
		// IsVisibleProperty, it also decides whether ChartType is visible.
		[NodePropertyDefinition]
		[Category("Output")]
		public TypeEnum Type
		{
			get { return GetPropertyValue<TypeEnum>("Type"); }
			set { SetPropertyValue("Type", value); }
		}

		// Visible only when Type is neither PivotTable nor Table (see IsVisibleProperty); the
		// resolver attribute names Type as the property it depends on. Both forms still write a
		// ChartType value even when the property is hidden.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange:Type")]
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

		// Both renderer preferences go through GetValueForQueryRenderEnumHTML or
		// GetValueForQueryRenderEnumAbstract, which give different strings for the same value.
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

		// Defaults to 10 and is written as it is, whether or not Paging is on.
		[NodePropertyDefinition(ValidResolverType=typeof(MeasureValidResolver))]
		[DefaultValue("10")]
		[Category("Output")]
		public string PageSize
		{
			get { return GetPropertyValue<string>("PageSize"); }
			set { SetPropertyValue("PageSize", value); }
		}

		// Written as the enum member name in both forms.
		[NodePropertyDefinition]
		[Category("Output")]
		public XAxisLabelsEnum XAxisLabels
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

		// Only ColumnsArea and RowsArea produce a ShowDataLabelsIn entry; any other value of this
		// enum leaves it out of both forms.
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

		#endregion

		// Yields one FormVariable per hidden VariableDef on the class, in a fixed order. The
		// second argument of each FormVariable is the same id string that the attribute declares
		// and that the form generators pass to GetVariableNameFromId. Because this is an iterator,
		// no variable is created until the caller enumerates the result.
		System.Collections.Generic.IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varParts)
		{
			// The owner of the variables part is cast to WebPanel with as. Every variable below is
			// created in that panel's variable collection and typed from its model.
			WebPanel webPanel = varParts.KBObject as WebPanel;

			{
				// Each block builds a fresh Variable and lets ParseInto set its type from a type
				// name resolved in the panel's model. The surrounding braces let every block reuse
				// the local name variable.
				Variable variable = new Variable(webPanel.Variables);
				Jalnora.Genexus.Common.Types.DataType.ParseInto(webPanel.Model, "QueryViewerDragAndDropData", variable);
				yield return new FormVariable(variable, "DragAndDropData");
			}

			{
				Variable variable = new Variable(webPanel.Variables);
				Jalnora.Genexus.Common.Types.DataType.ParseInto(webPanel.Model, "QueryViewerItemExpandData", variable);
				yield return new FormVariable(variable, "ItemExpandData");
			}

			{
				Variable variable = new Variable(webPanel.Variables);
				Jalnora.Genexus.Common.Types.DataType.ParseInto(webPanel.Model, "QueryViewerItemCollapseData", variable);
				yield return new FormVariable(variable, "ItemCollapseData");
			}

			{
				Variable variable = new Variable(webPanel.Variables);
				Jalnora.Genexus.Common.Types.DataType.ParseInto(webPanel.Model, "QueryViewerFilterChangedData", variable);
				yield return new FormVariable(variable, "FilterChangedData");
			}

			{
				Variable variable = new Variable(webPanel.Variables);
				Jalnora.Genexus.Common.Types.DataType.ParseInto(webPanel.Model, "QueryViewerItemClickData", variable);
				yield return new FormVariable(variable, "ItemClickData");
			}

			{
				Variable variable = new Variable(webPanel.Variables);
				Jalnora.Genexus.Common.Types.DataType.ParseInto(webPanel.Model, "QueryViewerItemDoubleClickData", variable);
				yield return new FormVariable(variable, "ItemDoubleClickData");
			}

			{
				Variable variable = new Variable(webPanel.Variables);
				Jalnora.Genexus.Common.Types.DataType.ParseInto(webPanel.Model, "QueryViewerAxes", variable);
				yield return new FormVariable(variable, "Axes");
			}

			{
				Variable variable = new Variable(webPanel.Variables);
				// The Axis and Parameter variables use dotted type names that refer to a member
				// type inside the QueryViewerAxes and QueryViewerParameters types. They are parsed
				// the same way as the others.
				Jalnora.Genexus.Common.Types.DataType.ParseInto(webPanel.Model, "QueryViewerAxes.Axis", variable);
				yield return new FormVariable(variable, "Axis");
			}

			{
				Variable variable = new Variable(webPanel.Variables);
				Jalnora.Genexus.Common.Types.DataType.ParseInto(webPanel.Model, "QueryViewerParameters", variable);
				yield return new FormVariable(variable, "Parameters");
			}

			{
				Variable variable = new Variable(webPanel.Variables);
				Jalnora.Genexus.Common.Types.DataType.ParseInto(webPanel.Model, "QueryViewerParameters.Parameter", variable);
				yield return new FormVariable(variable, "Parameter");
			}
		}

		// Produces the control's HTML form as a single self-closing gxQueryViewer element. Every
		// attribute comes from GetUserControlProperties, and each attribute already ends with a
		// space.
		public string GetWebForm(WebFormPart webFormPart)
		{
			return string.Format("<gxQueryViewer {0} />", GetUserControlProperties(webFormPart));
		}

		// Builds the HTML-form attribute list in a fixed order. The free-text values (axis titles,
		// AutoRefreshGroup and ExportHeader) pass through SecurityElement.Escape, so characters
		// such as & or quotes cannot end the attribute early; for example, a title Q1 & Q2 is
		// written as XAxisTitle="Q1 &amp; Q2". Sizes, font settings and enum names are written as
		// they are. Unlike the abstract form, the titles and AutoRefreshGroup are written even
		// when empty.
		private string GetUserControlProperties(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			// The control name is looked up by the id QueryViewer, the same id as in the class's
			// ControlDef attribute.
			sb.AppendFormat("ControlName=\"{0}\" ", this.GetControlNameFromId("QueryViewer"));
			sb.AppendFormat("Height=\"{0}\" ", this.Height);
			sb.AppendFormat("Width=\"{0}\" ", this.Width);
			sb.AppendFormat("FontFamily=\"{0}\" ", this.FontFamily);
			sb.AppendFormat("FontSize=\"{0}\" ", this.FontSize);
			sb.AppendFormat("FontColor=\"{0}\" ", this.FontColor.Name);

			sb.AppendFormat("XAxisTitle=\"{0}\" ", System.Security.SecurityElement.Escape(this.xAxisTitle));
			sb.AppendFormat("YAxisTitle=\"{0}\" ", System.Security.SecurityElement.Escape(this.yAxisTitle));
			sb.AppendFormat("AutoRefreshGroup=\"{0}\" ", System.Security.SecurityElement.Escape(this.AutoRefreshGroup));

			sb.AppendFormat("PageSize=\"{0}\" ", PageSize);
			sb.AppendFormat("ExportHeader=\"{0}\" ", System.Security.SecurityElement.Escape(ExportHeader));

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

			// Both lines run only when a reference is set. The query is resolved against the form
			// part's model so that its name can be written.
			if (Object != null)
			{
				KBObject queryKbObject = Object.GetKBObject(webFormPart.Model);
				sb.AppendFormat("Object=\"{0}\" ", Object.ToString());
				sb.AppendFormat("ObjectName=\"{0}\" ", queryKbObject.Name);
			}

			// Each variable binding is written as &amp; followed by the variable name, which reads
			// as a leading & once the markup is parsed. The abstract form writes a plain &
			// instead.
			sb.AppendFormat("Axes=\"&amp;{0}\" ", GetVariableNameFromId("Axes"));
			sb.AppendFormat("DragAndDropData=\"&amp;{0}\" ", this.GetVariableNameFromId("DragAndDropData"));
			sb.AppendFormat("FilterChangedData=\"&amp;{0}\" ", this.GetVariableNameFromId("FilterChangedData"));
			sb.AppendFormat("ItemClickData=\"&amp;{0}\" ", this.GetVariableNameFromId("ItemClickData"));
			sb.AppendFormat("ItemCollapseData=\"&amp;{0}\" ", this.GetVariableNameFromId("ItemCollapseData"));
			sb.AppendFormat("ItemDoubleClickData=\"&amp;{0}\" ", this.GetVariableNameFromId("ItemDoubleClickData"));
			sb.AppendFormat("ItemExpandData=\"&amp;{0}\" ", this.GetVariableNameFromId("ItemExpandData"));
			sb.AppendFormat("Parameters=\"&amp;{0}\" ", this.GetVariableNameFromId("Parameters"));
			sb.AppendFormat("AllowChangeAxesOrder=\"{0}\" ", AllowChangeAxesOrder ? "True" : "False");
			sb.AppendFormat("ExportHeaderHeight=\"{0}\" ", this.ExportHeaderSize);
			sb.AppendFormat("XAxisLabels=\"{0}\" ", this.XAxisLabels.ToString());

			// Maps each chart type to the label the HTML form expects, with spaces and sentence
			// case; for example, StackedColumn3D becomes "Stacked column 3D". The ampersand in the
			// two combined chart types is pre-escaped as &amp;. A value not listed here writes no
			// ChartType attribute.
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
			// The HTML labels differ from the enum names; for example, OnlyFunctionTypeSelector is
			// written as "Indicators only". A value matching none of the four cases writes no
			// attribute.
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

			switch (this.ShowDataLabels)
			{
				case ShowDataLabelsEnum.ColumnsArea:
					sb.Append("ShowDataLabelsIn=\"Columns\" ");
					break;
				case ShowDataLabelsEnum.RowsArea:
					sb.Append("ShowDataLabelsIn=\"Rows\" ");
					break;
			}

			// Type and the two renderer preferences close the attribute list, and the renderers
			// use the HTML spellings AdobeFlashPlayer or JavaScript.
			sb.AppendFormat("Type=\"{0}\" ", this.Type.ToString());
			sb.AppendFormat("PreferredRendererForQueryViewerCharts=\"{0}\" ", GetValueForQueryRenderEnumHTML(this.PreferredRendererForQueryViewerCharts));
			sb.AppendFormat("PreferredRendererForQueryViewerPivotsAndTables=\"{0}\" ", GetValueForQueryRenderEnumHTML(this.PreferredRendererForQueryViewerPivotsAndTables));

			return sb.ToString();
		}

		// Produces the abstract-layout form of the same control. It hands the property dictionary,
		// the control name from the QueryViewer id and the user-control type name QueryViewer to
		// WebLayoutHelper.UserControl together with the designer part's model.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			Dictionary<string, object> properties = GetQueryPropertiesAbstract(webFormPart);

			return WebLayoutHelper.UserControl(FormDesignerPart.Model, this.GetControlNameFromId("QueryViewer"), "QueryViewer", properties);
		}

		// Collects the same settings as GetUserControlProperties into a dictionary, with
		// differences that must be kept in step when either side changes. Here values are not
		// XML-escaped, empty axis titles and an empty AutoRefreshGroup are left out, and enum
		// values use compact names. Every key is added with Dictionary.Add, which throws on a
		// duplicate key; each key here is added once, and each switch adds at most one value.
		private Dictionary<string, object> GetQueryPropertiesAbstract(WebFormPart webFormPart)
		{
			Dictionary<string, object> properties = new Dictionary<string, object>();

			properties.Add("Height", Height);
			properties.Add("Width", Width);
			properties.Add("FontFamily", FontFamily);
			properties.Add("FontSize", FontSize);
			properties.Add("FontColor", FontColor.Name);
			// Only non-empty titles are added, so a blank title produces no XAxisTitle or
			// YAxisTitle key at all, whereas the HTML form writes an empty attribute.
			if (!string.IsNullOrEmpty(this.xAxisTitle))
				properties.Add("XAxisTitle", this.xAxisTitle);
			if (!string.IsNullOrEmpty(this.yAxisTitle))
				properties.Add("YAxisTitle", this.yAxisTitle);
			if (!string.IsNullOrEmpty(this.AutoRefreshGroup))
				properties.Add("AutoRefreshGroup", this.AutoRefreshGroup);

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
			properties.Add("ExportHeaderHeight", this.ExportHeaderSize);

			// Same rule as the HTML form: Object and ObjectName appear only when a query reference
			// is set.
			if (Object != null)
			{
				KBObject queryKbObject = Object.GetKBObject(webFormPart.Model);
				properties.Add("Object", Object.ToString());
				properties.Add("ObjectName", queryKbObject.Name);
			}

			// Each variable binding is the variable name prefixed by a plain &, for example &Name
			// for a variable called Name, where the HTML form writes &amp;Name.
			properties.Add("Axes", string.Format("&{0}", GetVariableNameFromId("Axes")));
			properties.Add("DragAndDropData", string.Format("&{0}", this.GetVariableNameFromId("DragAndDropData")));
			properties.Add("FilterChangedData", string.Format("&{0}", this.GetVariableNameFromId("FilterChangedData")));
			properties.Add("ItemClickData", string.Format("&{0}", this.GetVariableNameFromId("ItemClickData")));
			properties.Add("ItemCollapseData", string.Format("&{0}", this.GetVariableNameFromId("ItemCollapseData")));
			properties.Add("ItemDoubleClickData", string.Format("&{0}", this.GetVariableNameFromId("ItemDoubleClickData")));
			properties.Add("ItemExpandData", string.Format("&{0}", this.GetVariableNameFromId("ItemExpandData")));
			properties.Add("Parameters", string.Format("&{0}", this.GetVariableNameFromId("Parameters")));
			// The renderer preferences use the abstract spellings flash or htmlandjs.
			properties.Add("PreferredRendererForQueryViewerCharts", GetValueForQueryRenderEnumAbstract(this.PreferredRendererForQueryViewerCharts));
			properties.Add("PreferredRendererForQueryViewerPivotsAndTables", GetValueForQueryRenderEnumAbstract(this.PreferredRendererForQueryViewerPivotsAndTables));
			properties.Add("XAxisLabels", this.XAxisLabels.ToString());

			// Compact chart names without spaces; for example, Column3DLine stays Column3DLine,
			// where the HTML form writes Column 3D &amp; Line. A value not listed here adds no
			// ChartType key.
			switch (this.ChartType)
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

			// The selector keeps its enum member name here, for example OnlyFunctionTypeSelector,
			// where the HTML form writes Indicators only.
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
			// Same two cases as the HTML form; any other value adds no ShowDataLabelsIn key.
			switch (this.ShowDataLabels)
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
		// Maps a renderer preference to its abstract-form string. AdobeFlashPlayer gives flash,
		// and JavaScriptHTML or any other value gives htmlandjs, so an unset or unknown value
		// falls back to the HTML and JavaScript renderer.
		private string GetValueForQueryRenderEnumAbstract(QueryRenderEnum render)
		{
			switch (render)
			{
				case QueryRenderEnum.AdobeFlashPlayer:
					return "flash";
				case QueryRenderEnum.JavaScriptHTML:
				default:
					return "htmlandjs";
			}
		}

		// HTML-form counterpart of GetValueForQueryRenderEnumAbstract: AdobeFlashPlayer gives
		// AdobeFlashPlayer, and every other value gives JavaScript.
		private string GetValueForQueryRenderEnumHTML(QueryRenderEnum render)
		{
			switch (render)
			{
				case QueryRenderEnum.AdobeFlashPlayer:
					return "AdobeFlashPlayer";
				case QueryRenderEnum.JavaScriptHTML:
				default:
					return "JavaScript";
			}
		}


		// Returns a fixed help page id for this node type.
		public override int GetHelpPageId()
		{
			return 20183;
		}

		// Implements INodeIsVisibleProperty. Only ChartType can be hidden, and only when the
		// current Type is PivotTable or Table; every other property, and ChartType with any other
		// Type, is reported visible.
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			// Type is read from the property bag that is passed in rather than from this node, so
			// the answer follows the values being edited.
			if (propertyName == "ChartType" && (propertyBag.GetPropertyValue<TypeEnum>("Type") == TypeEnum.PivotTable || propertyBag.GetPropertyValue<TypeEnum>("Type") == TypeEnum.Table))
				return false;
			return true;
		}
	}
}
