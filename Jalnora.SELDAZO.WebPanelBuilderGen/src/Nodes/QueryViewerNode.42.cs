/*
 * Places a query viewer user control on a web panel form and turns its settings into form output
 * and control variables. Each setting is a property stored through GetPropertyValue and
 * SetPropertyValue under a key equal to its own name. GetWebForm builds a literal gxQueryViewer
 * tag through GetUserControlProperties. GetAbstractWebForm gathers the same settings into a
 * dictionary through GetQueryPropertiesAbstract and hands it to WebLayoutHelper.UserControl. The
 * ids in the VariableDef attributes are the same strings that IVariablesGenerator.GetVariables
 * yields and that both form builders pass to GetVariableNameFromId, so renaming one means renaming
 * all of them.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using Artech.Architecture.Common.Collections;
	using Artech.Architecture.Common.Descriptors;
	using Artech.Architecture.Common.Events;
	using Artech.Architecture.Common.Objects;
	using Artech.Architecture.Common.Services;
	using Artech.Architecture.UI.Framework.Services;
	using Artech.Common.Properties;
	using Artech.Genexus.Common;
	using Artech.Genexus.Common.Objects;
	using Artech.Genexus.Common.Parts;
	using Artech.Genexus.Common.Resolvers;
	using Artech.Genexus.Common.Types;
	using Artech.GXplorer.Common.Objects;
	using Jalnora.SELDAZO.Common.Helpers;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Artech.Udm.Framework;
	using LanviRa.Resources;
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
	using System.Text;

	[VariableDef("ItemDoubleClickData", VariableVisibilityType_Enum.StartUp, "{InternalName}_ItemDoubleClickData", false)]
	[VariableDef("Axes", VariableVisibilityType_Enum.StartUp, "{InternalName}_Axes", false)]
	[VariableDef("ItemCollapseData", VariableVisibilityType_Enum.StartUp, "{InternalName}_ItemCollapseData", false)]
	[VariableDef("ItemClickData", VariableVisibilityType_Enum.StartUp, "{InternalName}_ItemClickData", false)]
	[ControlDef("QueryViewer", ControlType_Enum.UserControls, ControlVisibilityType_Enum.MainTable, "QueryViewer_{InternalName}", false)]
	[NodeDefinition("QueryViewer", false, "LanviRa.Resources.Icons, QueryViewer", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties="InternalName")]
	[VariableDef("Parameter", VariableVisibilityType_Enum.StartUp, "{InternalName}_Parameter", false)]
	[VariableDef("Parameters", VariableVisibilityType_Enum.StartUp, "{InternalName}_Parameters", false)]
	[VariableDef("Axis", VariableVisibilityType_Enum.StartUp, "{InternalName}_Axis", false)]
	[VariableDef("FilterChangedData", VariableVisibilityType_Enum.StartUp, "{InternalName}_FilterChangedData", false)]
	[VariableDef("DragAndDropData", VariableVisibilityType_Enum.StartUp, "{InternalName}_DragAndDropData", false)]
	[VariableDef("ItemExpandData", VariableVisibilityType_Enum.StartUp, "{InternalName}_ItemExpandData", false)]
	public partial class QueryViewerNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, INodeIsVisibleProperty
	{
		// Shows the node's internal name as its caption once one is set. While the name is null or
		// empty it falls back to the base caption, so a new unnamed node still has a label.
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
		
		// An empty group is still written as an empty attribute by the markup builder, but the
		// abstract builder leaves the key out entirely.
		[NodePropertyDefinition]
		[DefaultValue("")]
		[Category("General")]
		public string AutoRefreshGroup
		{
			get { return GetPropertyValue<string>("AutoRefreshGroup"); }
			set { SetPropertyValue("AutoRefreshGroup", value); }
		}
		
		// Reference to a query object, limited by KBObjectReferenceSettings to QueryObject. When
		// it is null, both builders omit the Object and ObjectName entries. When it is set, it is
		// resolved against the web form's model to read the object's name.
		[NodePropertyDefinition]
		[DefaultValue("")]
		[Category("Data Bindings")]
		[KBObjectReferenceSettings(typeof(QueryObject))]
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
		
		// Width and Height are strings checked by MeasureValidResolver and copied to the output as
		// stored, so the default 580 reaches the markup as Width="580".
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
		
		// Has no DefaultValue attribute. Both builders map four of its members to a
		// ShowAxesSelectors value and add nothing for any other value.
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
		
		[NodePropertyDefinition(ValidResolverType=typeof(MeasureValidResolver))]
		[DefaultValue("11")]
		[Category("Appearance/Font")]
		public string FontSize
		{
			get { return GetPropertyValue<string>("FontSize"); }
			set { SetPropertyValue("FontSize", value); }
		}
		
		// Written out through Color.Name, so the default Black becomes FontColor="Black". A color
		// built from ARGB values has a hexadecimal name instead.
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
		
		// Emitted under the name ExportHeaderHeight, not under its own name, in both the markup
		// and the abstract form.
		[NodePropertyDefinition(ValidResolverType=typeof(MeasureValidResolver))]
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
		
		// Also read by IsVisibleProperty through the property bag: when it is PivotTable or Table,
		// ChartType is hidden in the property grid.
		[NodePropertyDefinition]
		[Category("Output")]
		public TypeEnum Type
		{
			get { return GetPropertyValue<TypeEnum>("Type"); }
			set { SetPropertyValue("Type", value); }
		}
		
		// The visible resolver reacts to changes of Type, and IsVisibleProperty decides the
		// result. Both builders still emit ChartType whatever Type is.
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
		
		// Each builder maps the two renderer settings to its own strings. AdobeFlashPlayer becomes
		// AdobeFlashPlayer in markup and flash in the abstract form; any other member becomes
		// JavaScript or htmlandjs.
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
		
		// Kept as a string and written as given, whether or not Paging is on.
		[NodePropertyDefinition(ValidResolverType=typeof(MeasureValidResolver))]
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
		
		// Wraps the attribute list in a self-closing gxQueryViewer tag. Because each attribute
		// ends with a space, the result has the shape <gxQueryViewer ControlName="..." ... />.
		public string GetWebForm(WebFormPart webFormPart)
		{
			return string.Format("<gxQueryViewer {0} />", GetUserControlProperties(webFormPart));
		}
		
		// Builds the attribute text in a fixed order, one name="value" pair per call. Only the two
		// axis titles and ExportHeader pass through SecurityElement.Escape, which turns <, >, &, "
		// and ' into entities; every other string property is inserted as stored. Booleans are
		// spelled out as True or False.
		private string GetUserControlProperties(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			// Uses the same id, QueryViewer, as the ControlDef attribute on the class.
			sb.AppendFormat("ControlName=\"{0}\" ", this.GetControlNameFromId("QueryViewer"));
			sb.AppendFormat("Height=\"{0}\" ", this.Height);
			sb.AppendFormat("Width=\"{0}\" ", this.Width);
			sb.AppendFormat("FontFamily=\"{0}\" ", this.FontFamily);
			sb.AppendFormat("FontSize=\"{0}\" ", this.FontSize);
			sb.AppendFormat("FontColor=\"{0}\" ", this.FontColor.Name);
			// Escape turns a title such as Sales & Costs into Sales &amp; Costs, which keeps the
			// attribute well formed. A null title yields null, which AppendFormat writes as an
			// empty value.
			sb.AppendFormat("XAxisTitle=\"{0}\" ", System.Security.SecurityElement.Escape(this.xAxisTitle));
			sb.AppendFormat("YAxisTitle=\"{0}\" ", System.Security.SecurityElement.Escape(this.yAxisTitle));
			sb.AppendFormat("AutoRefreshGroup=\"{0}\" ", this.AutoRefreshGroup);
			sb.AppendFormat("PageSize=\"{0}\" ", this.PageSize);
			sb.AppendFormat("ExportHeader=\"{0}\" ", System.Security.SecurityElement.Escape(this.ExportHeader));
			sb.AppendFormat("HideMeasuresPropertiesBox=\"{0}\" ", this.HideMeasuresPropertiesBox ? "True" : "False");
			sb.AppendFormat("ExportToPDF=\"{0}\" ", this.ExportToPDF ? "True" : "False");
			sb.AppendFormat("UseCache=\"{0}\" ", this.UseCache ? "True" : "False");
			sb.AppendFormat("RememberLayout=\"{0}\" ", this.RememberLayout ? "True" : "False");
			sb.AppendFormat("DisableExpandCollapse=\"{0}\" ", this.DisableExpandCollapse ? "True" : "False");
			sb.AppendFormat("DisableColumnSort=\"{0}\" ", this.DisableColumnSort ? "True" : "False");
			sb.AppendFormat("ShowValues=\"{0}\" ", this.ShowValues ? "True" : "False");
			sb.AppendFormat("AutoResize=\"{0}\" ", this.AutoResize ? "True" : "False");
			sb.AppendFormat("Paging=\"{0}\" ", this.Paging ? "True" : "False");
			sb.AppendFormat("ExportToXML=\"{0}\" ", this.ExportToXML ? "True" : "False");
			sb.AppendFormat("ExportToHTML=\"{0}\" ", this.ExportToHTML ? "True" : "False");
			sb.AppendFormat("ExportToXLS=\"{0}\" ", this.ExportToXLS ? "True" : "False");
			sb.AppendFormat("ExportToXLSX=\"{0}\" ", this.ExportToXLSX ? "True" : "False");
			sb.AppendFormat("ShrinkToFit=\"{0}\" ", this.ShrinkToFit ? "True" : "False");
			// The reference's own text goes into Object, and the resolved object's Name goes into
			// ObjectName.
			if(this.Object != null)
			{
				KBObject control = this.Object.GetKBObject(webFormPart.Model);
				sb.AppendFormat("Object=\"{0}\" ", this.Object.ToString());
				sb.AppendFormat("ObjectName=\"{0}\" ", control.Name);
			}
			// These values are written into markup, so the ampersand that marks a variable
			// reference is escaped as "&amp;". For example, a variable named Chart1_Axes is
			// written as Axes="&amp;Chart1_Axes". The abstract form at GetQueryPropertiesAbstract
			// passes a dictionary rather than text and uses a bare "&".
			sb.AppendFormat("Axes=\"&amp;{0}\" ", this.GetVariableNameFromId("Axes"));
			sb.AppendFormat("DragAndDropData=\"&amp;{0}\" ", this.GetVariableNameFromId("DragAndDropData"));
			sb.AppendFormat("FilterChangedData=\"&amp;{0}\" ", this.GetVariableNameFromId("FilterChangedData"));
			sb.AppendFormat("ItemClickData=\"&amp;{0}\" ", this.GetVariableNameFromId("ItemClickData"));
			sb.AppendFormat("ItemCollapseData=\"&amp;{0}\" ", this.GetVariableNameFromId("ItemCollapseData"));
			sb.AppendFormat("ItemDoubleClickData=\"&amp;{0}\" ", this.GetVariableNameFromId("ItemDoubleClickData"));
			sb.AppendFormat("ItemExpandData=\"&amp;{0}\" ", this.GetVariableNameFromId("ItemExpandData"));
			sb.AppendFormat("Parameters=\"&amp;{0}\" ", this.GetVariableNameFromId("Parameters"));
			sb.AppendFormat("AllowChangeAxesOrder=\"{0}\" ", this.AllowChangeAxesOrder ? "True" : "False");
			sb.AppendFormat("ExportHeaderHeight=\"{0}\" ", ExportHeaderSize);
			// Both builders write the enum member name here, so the markup and the abstract form
			// carry the same text.
			sb.AppendFormat("XAxisLabels=\"{0}\" ", this.XAxisLabels.ToString());
			// ChartType members map to display text with spaces; for example, StackedColumn3D
			// becomes Stacked column 3D. A value not listed here writes no ChartType attribute.
			switch (this.ChartType)
			{
				case ChartTypeEnum.Column : sb.AppendFormat("ChartType=\"Column\" "); break;
				case ChartTypeEnum.Column3D : sb.AppendFormat("ChartType=\"Column 3D\" "); break;
				case ChartTypeEnum.StackedColumn : sb.AppendFormat("ChartType=\"Stacked column\" "); break;
				case ChartTypeEnum.StackedColumn3D : sb.AppendFormat("ChartType=\"Stacked column 3D\" "); break;
				case ChartTypeEnum.Bar : sb.AppendFormat("ChartType=\"Bar\" "); break;
				case ChartTypeEnum.StackedBar : sb.AppendFormat("ChartType=\"Stacked bar\" "); break;
				case ChartTypeEnum.Area : sb.AppendFormat("ChartType=\"Area\" "); break;
				case ChartTypeEnum.StackedArea : sb.AppendFormat("ChartType=\"Stacked area\" "); break;
				case ChartTypeEnum.Line : sb.AppendFormat("ChartType=\"Line\" "); break;
				case ChartTypeEnum.Timeline : sb.AppendFormat("ChartType=\"Timeline\" "); break;
				case ChartTypeEnum.Pie : sb.AppendFormat("ChartType=\"Pie\" "); break;
				case ChartTypeEnum.Pie3D : sb.AppendFormat("ChartType=\"Pie3D\" "); break;
				case ChartTypeEnum.Doughnut : sb.AppendFormat("ChartType=\"Doughnut\" "); break;
				case ChartTypeEnum.Funnel : sb.AppendFormat("ChartType=\"Funnel\" "); break;
				// This value contains an ampersand, so it is written escaped as "&amp;" to keep
				// the markup well formed.
				case ChartTypeEnum.ColumnLine : sb.AppendFormat("ChartType=\"Column &amp; Line\" "); break;
				case ChartTypeEnum.Column3DLine : sb.AppendFormat("ChartType=\"Column 3D &amp; Line\" "); break;
			}
			// Writes the ShowAxesSelectors attribute, with OnlyFunctionTypeSelector spelled as
			// Indicators only. An unlisted value adds nothing.
			switch (this.AxesSelectors)
			{
				case AxesSelectorsEnum.BothSelectors : sb.AppendFormat("ShowAxesSelectors=\"All\" "); break;
				case AxesSelectorsEnum.OnlyValuesSelector : sb.AppendFormat("ShowAxesSelectors=\"Values only\" "); break;
				case AxesSelectorsEnum.OnlyFunctionTypeSelector : sb.AppendFormat("ShowAxesSelectors=\"Indicators only\" "); break;
				case AxesSelectorsEnum.NoneSelector : sb.AppendFormat("ShowAxesSelectors=\"None\" "); break;
			}
			// Only ColumnsArea and RowsArea produce a ShowDataLabelsIn attribute; any other
			// ShowDataLabels value leaves it out.
			switch (this.ShowDataLabels)
			{
				case ShowDataLabelsEnum.ColumnsArea : sb.AppendFormat("ShowDataLabelsIn=\"Columns\" "); break;
				case ShowDataLabelsEnum.RowsArea : sb.AppendFormat("ShowDataLabelsIn=\"Rows\" "); break;
			}
			// Type is written as its enum member name.
			sb.AppendFormat("Type=\"{0}\" ", this.Type.ToString());
			// The renderer settings go through GetValueForQueryRenderEnumHTML here, not through
			// the mapping the abstract form uses.
			sb.AppendFormat("PreferredRendererForQueryViewerCharts=\"{0}\" ", this.GetValueForQueryRenderEnumHTML(this.PreferredRendererForQueryViewerCharts));
			sb.AppendFormat("PreferredRendererForQueryViewerPivotsAndTables=\"{0}\" ", this.GetValueForQueryRenderEnumHTML(this.PreferredRendererForQueryViewerPivotsAndTables));
			return sb.ToString();
		}
		
		// Produces the abstract form by passing the control name, the type name QueryViewer and
		// the property dictionary to WebLayoutHelper.UserControl. The model comes from
		// FormDesignerPart, while the Object reference in the dictionary is resolved against
		// webFormPart.Model.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			Dictionary<string, object> properties = GetQueryPropertiesAbstract(webFormPart);
			return WebLayoutHelper.UserControl(this.FormDesignerPart.Model, this.GetControlNameFromId("QueryViewer"), "QueryViewer", properties);
		}
		
		// Collects the same settings as GetUserControlProperties as key/value pairs, keeping the
		// values as plain unescaped strings. Dictionary.Add throws ArgumentException on a repeated
		// key, so each key must be added only once; each switch below adds at most one entry.
		private Dictionary<string, object> GetQueryPropertiesAbstract(WebFormPart webFormPart)
		{
			Dictionary<string, object> prop = new Dictionary<string, object>();
			prop.Add("Height", this.Height);
			prop.Add("Width", this.Width);
			prop.Add("FontFamily", this.FontFamily);
			prop.Add("FontSize", this.FontSize);
			prop.Add("FontColor", this.FontColor.Name);
			// The two titles and AutoRefreshGroup are added only when non-empty, so a blank
			// setting leaves no key rather than an empty value. The markup builder writes them
			// either way.
			if (!string.IsNullOrEmpty(this.xAxisTitle))
			{
				prop.Add("XAxisTitle", this.xAxisTitle);
			}
			if (!string.IsNullOrEmpty(this.yAxisTitle))
			{
				prop.Add("YAxisTitle", this.yAxisTitle);
			}
			if (!string.IsNullOrEmpty(this.AutoRefreshGroup))
			{
				prop.Add("AutoRefreshGroup", this.AutoRefreshGroup);
			}
			prop.Add("PageSize", this.PageSize);
			// Unlike the titles, ExportHeader is added even when it is empty, and it is not
			// escaped.
			prop.Add("ExportHeader", this.ExportHeader);
			prop.Add("HideMeasuresPropertiesBox", this.HideMeasuresPropertiesBox ? "True" : "False");
			prop.Add("ExportToPDF", this.ExportToPDF ? "True" : "False");
			prop.Add("UseCache", this.UseCache ? "True" : "False");
			prop.Add("RememberLayout", this.RememberLayout ? "True" : "False");
			prop.Add("DisableExpandCollapse", this.DisableExpandCollapse ? "True" : "False");
			prop.Add("DisableColumnSort", this.DisableColumnSort ? "True" : "False");
			prop.Add("ShowValues", this.ShowValues ? "True" : "False");
			prop.Add("AutoResize", this.AutoResize ? "True" : "False");
			prop.Add("Paging", this.Paging ? "True" : "False");
			prop.Add("ExportToXML", this.ExportToXML ? "True" : "False");
			prop.Add("ExportToHTML", this.ExportToHTML ? "True" : "False");
			prop.Add("ExportToXLS", this.ExportToXLS ? "True" : "False");
			prop.Add("ExportToXLSX", this.ExportToXLSX ? "True" : "False");
			prop.Add("ShrinkToFit", this.ShrinkToFit ? "True" : "False");
			prop.Add("AllowChangeAxesOrder", this.AllowChangeAxesOrder ? "True" : "False");
			// Kept under the key ExportHeaderHeight to match the markup attribute.
			prop.Add("ExportHeaderHeight", ExportHeaderSize);
			if(this.Object != null)
			{
				KBObject control = this.Object.GetKBObject(webFormPart.Model);
				prop.Add("Object", this.Object.ToString());
				prop.Add("ObjectName", control.Name);
			}
			prop.Add("Axes", string.Format("&{0}", this.GetVariableNameFromId("Axes")));
			prop.Add("DragAndDropData", string.Format("&{0}", this.GetVariableNameFromId("DragAndDropData")));
			prop.Add("FilterChangedData", string.Format("&{0}", this.GetVariableNameFromId("FilterChangedData")));
			prop.Add("ItemClickData", string.Format("&{0}", this.GetVariableNameFromId("ItemClickData")));
			prop.Add("ItemCollapseData", string.Format("&{0}", this.GetVariableNameFromId("ItemCollapseData")));
			prop.Add("ItemDoubleClickData", string.Format("&{0}", this.GetVariableNameFromId("ItemDoubleClickData")));
			prop.Add("ItemExpandData", string.Format("&{0}", this.GetVariableNameFromId("ItemExpandData")));
			prop.Add("Parameters", string.Format("&{0}", this.GetVariableNameFromId("Parameters")));
			// The abstract form takes the flash and htmlandjs spellings for the renderers, through
			// GetValueForQueryRenderEnumAbstract.
			prop.Add("PreferredRendererForQueryViewerCharts", this.GetValueForQueryRenderEnumAbstract(this.PreferredRendererForQueryViewerCharts));
			prop.Add("PreferredRendererForQueryViewerPivotsAndTables", this.GetValueForQueryRenderEnumAbstract(this.PreferredRendererForQueryViewerPivotsAndTables));
			prop.Add("XAxisLabels", this.XAxisLabels.ToString());
			// Here ChartType values are the enum member names without spaces, so ColumnLine is
			// passed as ColumnLine rather than as the markup's Column &amp; Line. An unlisted
			// value adds no key.
			switch (this.ChartType)
			{
				case ChartTypeEnum.Column : 
					prop.Add("ChartType", "Column");
					break;
				case ChartTypeEnum.Column3D : 
					prop.Add("ChartType", "Column3D");
					break;
				case ChartTypeEnum.StackedColumn : 
					prop.Add("ChartType", "StackedColumn");
					break;
				case ChartTypeEnum.StackedColumn3D : 
					prop.Add("ChartType", "StackedColumn3D");
					break;
				case ChartTypeEnum.Bar : 
					prop.Add("ChartType", "Bar");
					break;
				case ChartTypeEnum.StackedBar : 
					prop.Add("ChartType", "StackedBar");
					break;
				case ChartTypeEnum.Area : 
					prop.Add("ChartType", "Area");
					break;
				case ChartTypeEnum.StackedArea : 
					prop.Add("ChartType", "StackedArea");
					break;
				case ChartTypeEnum.Line : 
					prop.Add("ChartType", "Line");
					break;
				case ChartTypeEnum.Timeline : 
					prop.Add("ChartType", "Timeline");
					break;
				case ChartTypeEnum.Pie : 
					prop.Add("ChartType", "Pie");
					break;
				case ChartTypeEnum.Pie3D : 
					prop.Add("ChartType", "Pie3D");
					break;
				case ChartTypeEnum.Doughnut : 
					prop.Add("ChartType", "Doughnut");
					break;
				case ChartTypeEnum.Funnel : 
					prop.Add("ChartType", "Funnel");
					break;
				case ChartTypeEnum.ColumnLine : 
					prop.Add("ChartType", "ColumnLine");
					break;
				case ChartTypeEnum.Column3DLine : 
					prop.Add("ChartType", "Column3DLine");
					break;
			}
			// ShowAxesSelectors likewise carries member names here; for example, NoneSelector is
			// passed instead of None.
			switch (this.AxesSelectors)
			{
				case AxesSelectorsEnum.BothSelectors : 
					prop.Add("ShowAxesSelectors", "BothSelectors");
					break;
				case AxesSelectorsEnum.OnlyValuesSelector : 
					prop.Add("ShowAxesSelectors", "OnlyValuesSelector");
					break;
				case AxesSelectorsEnum.OnlyFunctionTypeSelector : 
					prop.Add("ShowAxesSelectors", "OnlyFunctionTypeSelector");
					break;
				case AxesSelectorsEnum.NoneSelector : 
					prop.Add("ShowAxesSelectors", "NoneSelector");
					break;
			}
			// ShowDataLabelsIn uses the same Columns and Rows text as the markup builder.
			switch (this.ShowDataLabels)
			{
				case ShowDataLabelsEnum.ColumnsArea : 
					prop.Add("ShowDataLabelsIn", "Columns");
					break;
				case ShowDataLabelsEnum.RowsArea : 
					prop.Add("ShowDataLabelsIn", "Rows");
					break;
			}
			prop.Add("Type", this.Type.ToString());
			return prop;
		}
		
		// Only AdobeFlashPlayer maps to flash; every other member falls to the default and yields
		// htmlandjs.
		private string GetValueForQueryRenderEnumAbstract(QueryRenderEnum render)
		{
			switch (render)
			{
				case QueryRenderEnum.AdobeFlashPlayer : 
					return "flash";
				default : 
					return "htmlandjs";
			}
		}
		
		// Markup counterpart of GetValueForQueryRenderEnumAbstract: AdobeFlashPlayer stays
		// AdobeFlashPlayer, and every other member becomes JavaScript.
		private string GetValueForQueryRenderEnumHTML(QueryRenderEnum render)
		{
			switch (render)
			{
				case QueryRenderEnum.AdobeFlashPlayer : 
					return "AdobeFlashPlayer";
				default : 
					return "JavaScript";
			}
		}
		
		// Yields the ten variables the control binds to, in a fixed order. Each is a fresh
		// Variable attached to the web panel's Variables collection and typed by
		// DataType.ParseInto from a type name; Axis and Parameter use dotted names such as
		// QueryViewerAxes.Axis. The second FormVariable argument is the id also used in the
		// VariableDef attributes.
		IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varParts)
		{
			// This is an iterator method, so the cast and everything after it run only when the
			// caller starts enumerating, and then step by step as each item is requested.
			WebPanel part = varParts.KBObject as WebPanel;

			// A new Variable is created before every yield, so no two FormVariable entries are
			// given the same instance.
			Variable variable = new Variable(part.Variables);
			DataType.ParseInto(part.Model, "QueryViewerDragAndDropData", variable);
			yield return new FormVariable(variable, "DragAndDropData");

			variable = new Variable(part.Variables);
			DataType.ParseInto(part.Model, "QueryViewerItemExpandData", variable);
			yield return new FormVariable(variable, "ItemExpandData");

			variable = new Variable(part.Variables);
			DataType.ParseInto(part.Model, "QueryViewerItemCollapseData", variable);
			yield return new FormVariable(variable, "ItemCollapseData");

			variable = new Variable(part.Variables);
			DataType.ParseInto(part.Model, "QueryViewerFilterChangedData", variable);
			yield return new FormVariable(variable, "FilterChangedData");

			variable = new Variable(part.Variables);
			DataType.ParseInto(part.Model, "QueryViewerItemClickData", variable);
			yield return new FormVariable(variable, "ItemClickData");

			variable = new Variable(part.Variables);
			DataType.ParseInto(part.Model, "QueryViewerItemDoubleClickData", variable);
			yield return new FormVariable(variable, "ItemDoubleClickData");

			variable = new Variable(part.Variables);
			DataType.ParseInto(part.Model, "QueryViewerAxes", variable);
			yield return new FormVariable(variable, "Axes");

			variable = new Variable(part.Variables);
			DataType.ParseInto(part.Model, "QueryViewerAxes.Axis", variable);
			yield return new FormVariable(variable, "Axis");

			variable = new Variable(part.Variables);
			DataType.ParseInto(part.Model, "QueryViewerParameters", variable);
			yield return new FormVariable(variable, "Parameters");

			variable = new Variable(part.Variables);
			DataType.ParseInto(part.Model, "QueryViewerParameters.Parameter", variable);
			yield return new FormVariable(variable, "Parameter");
		}
		
		// Returns true for every property except ChartType. ChartType is shown only when the bag's
		// Type is neither PivotTable nor Table; for example, Type set to PivotTable hides it, and
		// any other Type value shows it.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			return (!(propertyName == "ChartType") || ((!(propertyBag.GetPropertyValue<TypeEnum>("Type") == TypeEnum.PivotTable)) && (!(propertyBag.GetPropertyValue<TypeEnum>("Type") == TypeEnum.Table))));
		}
		
		// Returns a fixed help page id for this node type.
		public override int GetHelpPageId()
		{
			return 20183;
		}
	}
}
