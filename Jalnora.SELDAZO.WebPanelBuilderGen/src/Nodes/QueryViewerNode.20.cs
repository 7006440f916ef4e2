/*
 * Defines a form designer node for a query viewer control whose settings live in the node's
 * property store and are turned into output in two shapes. GetWebForm writes one self-closing
 * gxQueryViewer markup element whose attributes come from GetUserControlProperties.
 * GetAbstractWebForm hands a name-to-value dictionary from GetQueryPropertiesAbstract to
 * WebLayoutHelper.UserControl. Both read the same properties but spell several values differently,
 * and only the abstract form emits map options. GetVariables supplies the typed variables that
 * both forms reference by name, and IsVisibleProperty hides chart and map settings that do not
 * apply to the chosen Type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Design;
using System.Drawing;
using System.Runtime.CompilerServices;

using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common;
using Artech.GXplorer.Common.Objects;

using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using LanviRa.Resources;

using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Properties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("QueryViewer", false, "LanviRa.Resources.Icons, QueryViewer", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	[ControlDef("QueryViewer", ControlType_Enum.User, ControlVisibilityType_Enum.Visible, "QueryViewer_{InternalName}", false)]
    [VariableDef("Axes", VariableVisibilityType_Enum.Public, "{InternalName}_Axes", false)]
    [VariableDef("Axis", VariableVisibilityType_Enum.Public, "{InternalName}_Axis", false)]
    [VariableDef("DragAndDropData", VariableVisibilityType_Enum.Public, "{InternalName}_DragAndDropData", false)]
    [VariableDef("FilterChangedData", VariableVisibilityType_Enum.Public, "{InternalName}_FilterChangedData", false)]
    [VariableDef("ItemClickData", VariableVisibilityType_Enum.Public, "{InternalName}_ItemClickData", false)]
    [VariableDef("ItemCollapseData", VariableVisibilityType_Enum.Public, "{InternalName}_ItemCollapseData", false)]
    [VariableDef("ItemDoubleClickData", VariableVisibilityType_Enum.Public, "{InternalName}_ItemDoubleClickData", false)]
    [VariableDef("ItemExpandData", VariableVisibilityType_Enum.Public, "{InternalName}_ItemExpandData", false)]
    [VariableDef("Parameter", VariableVisibilityType_Enum.Public, "{InternalName}_Parameter", false)]
    [VariableDef("Parameters", VariableVisibilityType_Enum.Public, "{InternalName}_Parameters", false)]
    public partial class QueryViewerNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, INodeIsVisibleProperty
    {
        // Every accessor and method in this class carries this option, so the runtime never
        // inlines any of them into their callers.
        private const MethodImplOptions InliningAttribute = MethodImplOptions.NoInlining;

        #region Overrided methods
        // Uses the node's InternalName as its caption once one is set; a null or empty name falls
        // back to the base caption.
        public override string InternalCaption
        {
            [MethodImpl(InliningAttribute)]
            get {
				if (string.IsNullOrEmpty(InternalName))
				{
					return base.InternalCaption;
				}
				else
				{
					return InternalName;
				}
			}
        }
        #endregion

        #region IWebFormGenerator Members
		// Each property below stores its value in the node's property bag under a key equal to its
		// own name, through GetPropertyValue and SetPropertyValue. IsVisibleProperty and the
		// visibility resolver attributes match on those same strings, so the getter key, the
		// setter key and those names must stay in step. This group setting is always written to
		// markup but is added to the abstract form only when it is non-empty.
		[NodePropertyDefinition]		[DefaultValue("")]
		[Category("General")]
		public string AutoRefreshGroup
		{
			[MethodImpl(InliningAttribute)]
			get { return GetPropertyValue<string>("AutoRefreshGroup"); }
			[MethodImpl(InliningAttribute)]
			set { SetPropertyValue("AutoRefreshGroup", value); }
		}

		// Query reference, limited by the settings attribute to QueryObject. Both form builders
		// skip it when null, and otherwise resolve it against the web form part's model to look up
		// the object's name.
		[NodePropertyDefinition]		[KBObjectReferenceSettings(typeof(QueryObject))]
		[DefaultValue("")]
		[Category("Data Bindings")]
		public KBObjectReference Object
		{
			[MethodImpl(InliningAttribute)]
			get { return GetPropertyValue<KBObjectReference>("Object"); }
			[MethodImpl(InliningAttribute)]
			set { SetPropertyValue("Object", value); }
		}

		// Like every boolean setting, this flag is written out as the text "True" or "False" in
		// both outputs.
		[NodePropertyDefinition]		[DefaultValue("false")]
		[Category("Data Bindings")]
		public bool UseCache
		{
			[MethodImpl(InliningAttribute)]
			get { return GetPropertyValue<bool>("UseCache"); }
			[MethodImpl(InliningAttribute)]
			set { SetPropertyValue("UseCache", value); }
		}

		[NodePropertyDefinition]		[DefaultValue("false")]
		[Category("Appearance")]
		public bool ShrinkToFit
		{
			[MethodImpl(InliningAttribute)]
			get { return GetPropertyValue<bool>("ShrinkToFit"); }
			[MethodImpl(InliningAttribute)]
			set { SetPropertyValue("ShrinkToFit", value); }
		}

		[NodePropertyDefinition]		[DefaultValue("false")]
		[Category("Appearance")]
		public bool AutoResize
		{
			[MethodImpl(InliningAttribute)]
			get { return GetPropertyValue<bool>("AutoResize"); }
			[MethodImpl(InliningAttribute)]
			set { SetPropertyValue("AutoResize", value); }
		}

		// Width, Height, FontSize, ExportHeaderSize and PageSize are kept as strings and checked
		// by MeasureValidResolver. Both outputs copy the text as it stands, so defaults such as
		// "580" and "470" reach the form unchanged.
		[NodePropertyDefinition(ValidResolverType=typeof(MeasureValidResolver))]
		[DefaultValue("580")]
		[Category("Appearance")]
		public string Width
		{
			[MethodImpl(InliningAttribute)]
			get { return GetPropertyValue<string>("Width"); }
			[MethodImpl(InliningAttribute)]
			set { SetPropertyValue("Width", value); }
		}

		[NodePropertyDefinition(ValidResolverType=typeof(MeasureValidResolver))]
		[DefaultValue("470")]
		[Category("Appearance")]
		public string Height
		{
			[MethodImpl(InliningAttribute)]
			get { return GetPropertyValue<string>("Height"); }
			[MethodImpl(InliningAttribute)]
			set { SetPropertyValue("Height", value); }
		}

		[NodePropertyDefinition]		[DefaultValue("false")]
		[Category("Appearance")]
		public bool HideMeasuresPropertiesBox
		{
			[MethodImpl(InliningAttribute)]
			get { return GetPropertyValue<bool>("HideMeasuresPropertiesBox"); }
			[MethodImpl(InliningAttribute)]
			set { SetPropertyValue("HideMeasuresPropertiesBox", value); }
		}

		// Has no DefaultValue, unlike most settings here. Both outputs map only the four listed
		// members, and they write no axes-selector value for any other member.
		[NodePropertyDefinition]
		[Category("Appearance")]
		public AxesSelectorsEnum AxesSelectors
		{
			[MethodImpl(InliningAttribute)]
			get { return GetPropertyValue<AxesSelectorsEnum>("AxesSelectors"); }
			[MethodImpl(InliningAttribute)]
			set { SetPropertyValue("AxesSelectors", value); }
		}

		[NodePropertyDefinition]		[DefaultValue("false")]
		[Category("Appearance")]
		public bool DisableExpandCollapse
		{
			[MethodImpl(InliningAttribute)]
			get { return GetPropertyValue<bool>("DisableExpandCollapse"); }
			[MethodImpl(InliningAttribute)]
			set { SetPropertyValue("DisableExpandCollapse", value); }
		}

		[NodePropertyDefinition]		[DefaultValue("false")]
		[Category("Appearance")]
		public bool AllowChangeAxesOrder
		{
			[MethodImpl(InliningAttribute)]
			get { return GetPropertyValue<bool>("AllowChangeAxesOrder"); }
			[MethodImpl(InliningAttribute)]
			set { SetPropertyValue("AllowChangeAxesOrder", value); }
		}

		[NodePropertyDefinition]		[DefaultValue("false")]
		[Category("Appearance")]
		public bool DisableColumnSort
		{
			[MethodImpl(InliningAttribute)]
			get { return GetPropertyValue<bool>("DisableColumnSort"); }
			[MethodImpl(InliningAttribute)]
			set { SetPropertyValue("DisableColumnSort", value); }
		}

		[NodePropertyDefinition]		[DefaultValue("Verdana")]
		[Category("Appearance/Font")]
		public string FontFamily
		{
			[MethodImpl(InliningAttribute)]
			get { return GetPropertyValue<string>("FontFamily"); }
			[MethodImpl(InliningAttribute)]
			set { SetPropertyValue("FontFamily", value); }
		}

		[NodePropertyDefinition(ValidResolverType=typeof(MeasureValidResolver))]
		[DefaultValue("11")]
		[Category("Appearance/Font")]
		public string FontSize
		{
			[MethodImpl(InliningAttribute)]
			get { return GetPropertyValue<string>("FontSize"); }
			[MethodImpl(InliningAttribute)]
			set { SetPropertyValue("FontSize", value); }
		}

		[NodePropertyDefinition]		[DefaultValue("Black")]
		[Category("Appearance/Font")]
		public Color FontColor
		{
			[MethodImpl(InliningAttribute)]
			get { return GetPropertyValue<Color>("FontColor"); }
			[MethodImpl(InliningAttribute)]
			set { SetPropertyValue("FontColor", value); }
		}

		[NodePropertyDefinition]		[DefaultValue("")]
		[Category("Export")]
		public string ExportHeader
		{
			[MethodImpl(InliningAttribute)]
			get { return GetPropertyValue<string>("ExportHeader"); }
			[MethodImpl(InliningAttribute)]
			set { SetPropertyValue("ExportHeader", value); }
		}

		// Stored as ExportHeaderSize but written out under the name ExportHeaderHeight in both the
		// markup and the abstract form.
		[NodePropertyDefinition(ValidResolverType=typeof(MeasureValidResolver))]
		[DefaultValue("0")]
		[Category("Export")]
		public string ExportHeaderSize
		{
			[MethodImpl(InliningAttribute)]
			get { return GetPropertyValue<string>("ExportHeaderSize"); }
			[MethodImpl(InliningAttribute)]
			set { SetPropertyValue("ExportHeaderSize", value); }
		}

		// The export flags default to true, while the appearance flags above default to false.
		[NodePropertyDefinition]		[DefaultValue(true)]
		[Category("Export")]
		public bool ExportToXML
		{
			[MethodImpl(InliningAttribute)]
			get { return GetPropertyValue<bool>("ExportToXML"); }
			[MethodImpl(InliningAttribute)]
			set { SetPropertyValue("ExportToXML", value); }
		}

		[NodePropertyDefinition]		[DefaultValue(true)]
		[Category("Export")]
		public bool ExportToHTML
		{
			[MethodImpl(InliningAttribute)]
			get { return GetPropertyValue<bool>("ExportToHTML"); }
			[MethodImpl(InliningAttribute)]
			set { SetPropertyValue("ExportToHTML", value); }
		}

		[NodePropertyDefinition]		[DefaultValue(true)]
		[Category("Export")]
		public bool ExportToXLS
		{
			[MethodImpl(InliningAttribute)]
			get { return GetPropertyValue<bool>("ExportToXLS"); }
			[MethodImpl(InliningAttribute)]
			set { SetPropertyValue("ExportToXLS", value); }
		}

		[NodePropertyDefinition]		[DefaultValue(true)]
		[Category("Export")]
		public bool ExportToXLSX
		{
			[MethodImpl(InliningAttribute)]
			get { return GetPropertyValue<bool>("ExportToXLSX"); }
			[MethodImpl(InliningAttribute)]
			set { SetPropertyValue("ExportToXLSX", value); }
		}

		[NodePropertyDefinition]		[DefaultValue(true)]
		[Category("Export")]
		public bool ExportToPDF
		{
			[MethodImpl(InliningAttribute)]
			get { return GetPropertyValue<bool>("ExportToPDF"); }
			[MethodImpl(InliningAttribute)]
			set { SetPropertyValue("ExportToPDF", value); }
		}

		// Type drives visibility: IsVisibleProperty hides the map options unless Type is Map, and
		// it hides ChartType for Map, PivotTable and Table. Both outputs write Type as its enum
		// member name via ToString.
		[NodePropertyDefinition]
		[Category("Output")]
		public TypeEnum Type
		{
			[MethodImpl(InliningAttribute)]
			get { return GetPropertyValue<TypeEnum>("Type"); }
			[MethodImpl(InliningAttribute)]
			set { SetPropertyValue("Type", value); }
		}

		// Its visibility comes from the ChartType case in IsVisibleProperty. That case reads Type
		// from the property bag passed in rather than from this node's own value.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Type")]
		[Category("Output")]
		public ChartTypeEnum ChartType
		{
			[MethodImpl(InliningAttribute)]
			get { return GetPropertyValue<ChartTypeEnum>("ChartType"); }
			[MethodImpl(InliningAttribute)]
			set { SetPropertyValue("ChartType", value); }
		}

		[NodePropertyDefinition]
		[Category("Output")]
		public string xAxisTitle
		{
			[MethodImpl(InliningAttribute)]
			get { return GetPropertyValue<string>("xAxisTitle"); }
			[MethodImpl(InliningAttribute)]
			set { SetPropertyValue("xAxisTitle", value); }
		}

		[NodePropertyDefinition]
		[Category("Output")]
		public string yAxisTitle
		{
			[MethodImpl(InliningAttribute)]
			get { return GetPropertyValue<string>("yAxisTitle"); }
			[MethodImpl(InliningAttribute)]
			set { SetPropertyValue("yAxisTitle", value); }
		}

		// Both renderer settings are translated by two helper methods, each with its own spelling
		// for the markup and abstract outputs. Any member other than AdobeFlashPlayer ends up as
		// the HTML-and-JavaScript value.
		[NodePropertyDefinition]
		[Category("Output")]
		public QueryRenderEnum PreferredRendererForQueryViewerCharts
		{
			[MethodImpl(InliningAttribute)]
			get { return GetPropertyValue<QueryRenderEnum>("PreferredRendererForQueryViewerCharts"); }
			[MethodImpl(InliningAttribute)]
			set { SetPropertyValue("PreferredRendererForQueryViewerCharts", value); }
		}

		[NodePropertyDefinition]
		[Category("Output")]
		public QueryRenderEnum PreferredRendererForQueryViewerPivotsAndTables
		{
			[MethodImpl(InliningAttribute)]
			get { return GetPropertyValue<QueryRenderEnum>("PreferredRendererForQueryViewerPivotsAndTables"); }
			[MethodImpl(InliningAttribute)]
			set { SetPropertyValue("PreferredRendererForQueryViewerPivotsAndTables", value); }
		}

		[NodePropertyDefinition]		[DefaultValue(true)]
		[Category("Output")]
		public bool Paging
		{
			[MethodImpl(InliningAttribute)]
			get { return GetPropertyValue<bool>("Paging"); }
			[MethodImpl(InliningAttribute)]
			set { SetPropertyValue("Paging", value); }
		}

		// PageSize is written in both outputs whether or not Paging is on.
		[NodePropertyDefinition(ValidResolverType=typeof(MeasureValidResolver))]
		[DefaultValue("10")]
		[Category("Output")]
		public string PageSize
		{
			[MethodImpl(InliningAttribute)]
			get { return GetPropertyValue<string>("PageSize"); }
			[MethodImpl(InliningAttribute)]
			set { SetPropertyValue("PageSize", value); }
		}

		[NodePropertyDefinition]
		[Category("Output")]
		public XAxisLabelsEnum XAxisLabels
		{
			[MethodImpl(InliningAttribute)]
			get { return GetPropertyValue<XAxisLabelsEnum>("XAxisLabels"); }
			[MethodImpl(InliningAttribute)]
			set { SetPropertyValue("XAxisLabels", value); }
		}

		[NodePropertyDefinition]		[DefaultValue(true)]
		[Category("Output")]
		public bool ShowValues
		{
			[MethodImpl(InliningAttribute)]
			get { return GetPropertyValue<bool>("ShowValues"); }
			[MethodImpl(InliningAttribute)]
			set { SetPropertyValue("ShowValues", value); }
		}

		[NodePropertyDefinition]
		[Category("Output")]
		public ShowDataLabelsEnum ShowDataLabels
		{
			[MethodImpl(InliningAttribute)]
			get { return GetPropertyValue<ShowDataLabelsEnum>("ShowDataLabels"); }
			[MethodImpl(InliningAttribute)]
			set { SetPropertyValue("ShowDataLabels", value); }
		}

		[NodePropertyDefinition]		[DefaultValue(true)]
		[Category("State management")]
		public bool RememberLayout
		{
			[MethodImpl(InliningAttribute)]
			get { return GetPropertyValue<bool>("RememberLayout"); }
			[MethodImpl(InliningAttribute)]
			set { SetPropertyValue("RememberLayout", value); }
		}

		// The four map options are emitted only by the abstract form, and only when Type is Map;
		// the markup form never writes them.
		[NodePropertyDefinition]		[BaseDesignerNodeVisibleResolver("Type")]
		[DefaultValue(Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.MapType_Enum.normal)]
		[Category("Map options")]
		public Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.MapType_Enum MapType
		{
			[MethodImpl(InliningAttribute)]
			get { return GetPropertyValue<Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.MapType_Enum>("MapType"); }
			[MethodImpl(InliningAttribute)]
			set { SetPropertyValue("MapType", value); }
		}

		[NodePropertyDefinition]		[BaseDesignerNodeVisibleResolver("Type")]
		[DefaultValue(Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.Region_Enum.world)]
		[Category("Map options")]
		public Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.Region_Enum Region
		{
			[MethodImpl(InliningAttribute)]
			get { return GetPropertyValue<Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.Region_Enum>("Region"); }
			[MethodImpl(InliningAttribute)]
			set { SetPropertyValue("Region", value); }
		}

		// Country and Continent name Type and Region in their visibility attribute, the same two
		// values IsVisibleProperty checks. Each one shows only when Type is Map and Region selects
		// it.
		[NodePropertyDefinition]		[BaseDesignerNodeVisibleResolver("Type:Region")]
		[DefaultValue(Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.Country_Enum.id_us)]
		[Category("Map options")]
		public Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.Country_Enum Country
		{
			[MethodImpl(InliningAttribute)]
			get { return GetPropertyValue<Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.Country_Enum>("Country"); }
			[MethodImpl(InliningAttribute)]
			set { SetPropertyValue("Country", value); }
		}

		[NodePropertyDefinition]		[BaseDesignerNodeVisibleResolver("Type:Region")]
		[DefaultValue(Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.Continent_Enum.world)]
		[Category("Map options")]
		public Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.Continent_Enum Continent
		{
			[MethodImpl(InliningAttribute)]
			get { return GetPropertyValue<Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.Continent_Enum>("Continent"); }
			[MethodImpl(InliningAttribute)]
			set { SetPropertyValue("Continent", value); }
		}

		// Wraps the attribute list in one self-closing element. Every attribute ends in a space,
		// so with default sizes the result reads like <gxQueryViewer ControlName="..."
		// Height="470" Width="580" ... />.
		[MethodImpl(InliningAttribute)]
        public string GetWebForm(WebFormPart webFormPart)
        {
			return string.Format("<gxQueryViewer {0} />", GetUserControlProperties(webFormPart));
        }

		// Builds the markup attribute list by appending name="value" pairs in a fixed order, each
		// followed by a space. Booleans become "True" or "False". Enum settings go through
		// switches that write display text, and a value with no case writes no attribute at all.
		[MethodImpl(InliningAttribute)]
		private string GetUserControlProperties(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			// The id "QueryViewer" matches the ControlDef declared on the class, whose name
			// pattern is QueryViewer_{InternalName}.
			sb.AppendFormat("ControlName=\"{0}\" ", this.GetControlNameFromId("QueryViewer"));
			sb.AppendFormat("Height=\"{0}\" ", this.Height);
			sb.AppendFormat("Width=\"{0}\" ", this.Width);
			sb.AppendFormat("FontFamily=\"{0}\" ", this.FontFamily);
			sb.AppendFormat("FontSize=\"{0}\" ", this.FontSize);
			// Color.Name gives a known color's name, such as "Black" for the default. A color that
			// has no name gives an eight-digit hex ARGB string instead.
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
			sb.AppendFormat("Paging=\"{0}\" ", this.Paging ? "True" : "False");
			sb.AppendFormat("ExportToXML=\"{0}\" ", this.ExportToXML ? "True" : "False");
			sb.AppendFormat("ExportToHTML=\"{0}\" ", this.ExportToHTML ? "True" : "False");
			sb.AppendFormat("ExportToXLS=\"{0}\" ", this.ExportToXLS ? "True" : "False");
			sb.AppendFormat("ExportToXLSX=\"{0}\" ", this.ExportToXLSX ? "True" : "False");
			sb.AppendFormat("ShrinkToFit=\"{0}\" ", this.ShrinkToFit ? "True" : "False");
			// Object and ObjectName are both written only when a query reference is set.
			// ObjectName is left out when the reference no longer resolves in the model.
			if(this.Object!= null)
			{
                KBObject kbObject = this.Object.GetKBObject(webFormPart.Model);
				sb.AppendFormat("Object=\"{0}\" ", this.Object.ToString());
				if (kbObject != null)
					sb.AppendFormat("ObjectName=\"{0}\" ", kbObject.Name);
			}
			// Each of these attributes points at a form variable. The "&amp;" prefix is the
			// escaped form of the ampersand that marks a variable, and each id matches a
			// VariableDef on the class.
			sb.AppendFormat("Axes=\"&amp;{0}\" ", this.GetVariableNameFromId("Axes"));
			sb.AppendFormat("DragAndDropData=\"&amp;{0}\" ", this.GetVariableNameFromId("DragAndDropData"));
			sb.AppendFormat("FilterChangedData=\"&amp;{0}\" ", this.GetVariableNameFromId("FilterChangedData"));
			sb.AppendFormat("ItemClickData=\"&amp;{0}\" ", this.GetVariableNameFromId("ItemClickData"));
			sb.AppendFormat("ItemCollapseData=\"&amp;{0}\" ", this.GetVariableNameFromId("ItemCollapseData"));
			sb.AppendFormat("ItemDoubleClickData=\"&amp;{0}\" ", this.GetVariableNameFromId("ItemDoubleClickData"));
			sb.AppendFormat("ItemExpandData=\"&amp;{0}\" ", this.GetVariableNameFromId("ItemExpandData"));
			sb.AppendFormat("Parameters=\"&amp;{0}\" ", this.GetVariableNameFromId("Parameters"));
			sb.AppendFormat("AllowChangeAxesOrder=\"{0}\" ", this.AllowChangeAxesOrder ? "True" : "False");
			sb.AppendFormat("ExportHeaderHeight=\"{0}\" ", this.ExportHeaderSize);
			// XAxisLabels goes out as its enum member name, unlike ChartType and AxesSelectors
			// below, which are translated to display text.
			sb.AppendFormat("XAxisLabels=\"{0}\" ", this.XAxisLabels.ToString());
			// Maps each chart type to the display text the control expects. The two combined types
			// are written with "&amp;" because the attribute sits inside markup. A value with no
			// case writes no ChartType attribute.
			switch (this.ChartType)
			{
				case ChartTypeEnum.Column:
					sb.AppendFormat("ChartType=\"Column\" ");
					break;
				case ChartTypeEnum.StackedArea:
					sb.AppendFormat("ChartType=\"Stacked area\" ");
					break;
				case ChartTypeEnum.Timeline:
					sb.AppendFormat("ChartType=\"Timeline\" ");
					break;
				case ChartTypeEnum.Pie3D:
					sb.AppendFormat("ChartType=\"Pie3D\" ");
					break;
				case ChartTypeEnum.Column3DLine:
					sb.AppendFormat("ChartType=\"Column 3D &amp; Line\" ");
					break;
				case ChartTypeEnum.Column3D:
					sb.AppendFormat("ChartType=\"Column 3D\" ");
					break;
				case ChartTypeEnum.Line:
					sb.AppendFormat("ChartType=\"Line\" ");
					break;
				case ChartTypeEnum.Funnel:
					sb.AppendFormat("ChartType=\"Funnel\" ");
					break;
				case ChartTypeEnum.ColumnLine:
					sb.AppendFormat("ChartType=\"Column &amp; Line\" ");
					break;
				case ChartTypeEnum.Area:
					sb.AppendFormat("ChartType=\"Area\" ");
					break;
				case ChartTypeEnum.StackedColumn3D:
					sb.AppendFormat("ChartType=\"Stacked column 3D\" ");
					break;
				case ChartTypeEnum.StackedBar:
					sb.AppendFormat("ChartType=\"Stacked bar\" ");
					break;
				case ChartTypeEnum.Doughnut:
					sb.AppendFormat("ChartType=\"Doughnut\" ");
					break;
				case ChartTypeEnum.Pie:
					sb.AppendFormat("ChartType=\"Pie\" ");
					break;
				case ChartTypeEnum.StackedColumn:
					sb.AppendFormat("ChartType=\"Stacked column\" ");
					break;
				case ChartTypeEnum.Bar:
					sb.AppendFormat("ChartType=\"Bar\" ");
					break;
			}
			// The markup names for the axes selectors differ from the abstract form's. For
			// example, BothSelectors becomes "All" here but stays "BothSelectors" there.
			switch (this.AxesSelectors)
			{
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
			}
			// Only two label placements are mapped; any other ShowDataLabels value leaves out
			// ShowDataLabelsIn.
			switch (this.ShowDataLabels)
			{
				case ShowDataLabelsEnum.ColumnsArea:
					sb.AppendFormat("ShowDataLabelsIn=\"Columns\" ");
					break;
				case ShowDataLabelsEnum.RowsArea:
					sb.AppendFormat("ShowDataLabelsIn=\"Rows\" ");
					break;
			}
			sb.AppendFormat("Type=\"{0}\" ", this.Type.ToString());
			// Renderer preferences use the markup spelling: AdobeFlashPlayer stays as it is, and
			// every other value becomes "JavaScript".
			sb.AppendFormat("PreferredRendererForQueryViewerCharts=\"{0}\" ", GetValueForQueryRenderEnumHTML(this.PreferredRendererForQueryViewerCharts));
			sb.AppendFormat("PreferredRendererForQueryViewerPivotsAndTables=\"{0}\" ", GetValueForQueryRenderEnumHTML(this.PreferredRendererForQueryViewerPivotsAndTables));

			return sb.ToString();
		}

        // Produces the abstract layout by passing four things to WebLayoutHelper.UserControl: the
        // designer part's model, the control name, the fixed type "QueryViewer" and the property
        // dictionary. The query reference inside the dictionary is resolved against webFormPart's
        // model instead.
        [MethodImpl(InliningAttribute)]
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            Dictionary<string, object> queryProperties = GetQueryPropertiesAbstract(webFormPart);
            return WebLayoutHelper.UserControl(this.FormDesignerPart.Model, this.GetControlNameFromId("QueryViewer"), "QueryViewer", queryProperties);
        }

		// Collects the same settings as the markup form into a dictionary keyed by attribute name.
		// Dictionary.Add throws on a repeated key, so each key is added at most once per call, and
		// the switches below add nothing for unmapped values. Unlike the markup form, empty axis
		// titles and an empty AutoRefreshGroup are left out, and map options are added only for a
		// Map.
		[MethodImpl(InliningAttribute)]
		private Dictionary<string, object> GetQueryPropertiesAbstract(WebFormPart webFormPart)
		{
			Dictionary<string, object> properties = new Dictionary<string, object>();
			// String properties
			properties.Add("Height", this.Height);
			properties.Add("Width", this.Width);
			properties.Add("FontFamily", this.FontFamily);
			properties.Add("FontSize", this.FontSize);
			properties.Add("FontColor", this.FontColor.Name);
			// A null or empty title adds no key here, while the markup form always writes the
			// attribute, even when it is empty.
			if(!string.IsNullOrEmpty(this.xAxisTitle))
				properties.Add("XAxisTitle", this.xAxisTitle);
			if(!string.IsNullOrEmpty(this.yAxisTitle))
				properties.Add("YAxisTitle", this.yAxisTitle);
			if(!string.IsNullOrEmpty(this.AutoRefreshGroup))
				properties.Add("AutoRefreshGroup", this.AutoRefreshGroup);
			properties.Add("PageSize", this.PageSize);
			properties.Add("ExportHeader", this.ExportHeader);

			// Boolean properties
			properties.Add("HideMeasuresPropertiesBox", this.HideMeasuresPropertiesBox ? "True" : "False");
			properties.Add("ExportToPDF", this.ExportToPDF ? "True" : "False");
			properties.Add("UseCache", this.UseCache ? "True" : "False");
			properties.Add("RememberLayout", this.RememberLayout ? "True" : "False");
			properties.Add("DisableExpandCollapse", this.DisableExpandCollapse ? "True" : "False");
			properties.Add("DisableColumnSort", this.DisableColumnSort ? "True" : "False");
			properties.Add("ShowValues", this.ShowValues ? "True" : "False");
			properties.Add("AutoResize", this.AutoResize ? "True" : "False");
			properties.Add("Paging", this.Paging ? "True" : "False");
			properties.Add("ExportToXML", this.ExportToXML ? "True" : "False");
			properties.Add("ExportToHTML", this.ExportToHTML ? "True" : "False");
			properties.Add("ExportToXLS", this.ExportToXLS ? "True" : "False");
			properties.Add("ExportToXLSX", this.ExportToXLSX ? "True" : "False");
			properties.Add("ShrinkToFit", this.ShrinkToFit ? "True" : "False");
			properties.Add("AllowChangeAxesOrder", this.AllowChangeAxesOrder ? "True" : "False");
			properties.Add("ExportHeaderHeight", this.ExportHeaderSize);

			if(this.Object != null)
			{
				// Same lookup as the HTML form; ObjectName is left out when the reference no longer
				// resolves.
				KBObject kbObject = this.Object.GetKBObject(webFormPart.Model);
				properties.Add("Object", this.Object.ToString());
				if (kbObject != null)
					properties.Add("ObjectName", kbObject.Name);
			}
			// Here the variable references use a bare "&". The HTML form writes "&amp;" because
			// that text goes straight into markup.
			properties.Add("Axes", string.Format("&{0}", this.GetVariableNameFromId("Axes")));
			properties.Add("DragAndDropData", string.Format("&{0}", this.GetVariableNameFromId("DragAndDropData")));
			properties.Add("FilterChangedData", string.Format("&{0}", this.GetVariableNameFromId("FilterChangedData")));
			properties.Add("ItemClickData", string.Format("&{0}", this.GetVariableNameFromId("ItemClickData")));
			properties.Add("ItemCollapseData", string.Format("&{0}", this.GetVariableNameFromId("ItemCollapseData")));
			properties.Add("ItemDoubleClickData", string.Format("&{0}", this.GetVariableNameFromId("ItemDoubleClickData")));
			properties.Add("ItemExpandData", string.Format("&{0}", this.GetVariableNameFromId("ItemExpandData")));
			properties.Add("Parameters", string.Format("&{0}", this.GetVariableNameFromId("Parameters")));
			properties.Add("PreferredRendererForQueryViewerCharts", GetValueForQueryRenderEnumAbstract(this.PreferredRendererForQueryViewerCharts));
			properties.Add("PreferredRendererForQueryViewerPivotsAndTables", GetValueForQueryRenderEnumAbstract(this.PreferredRendererForQueryViewerPivotsAndTables));
			properties.Add("XAxisLabels", this.XAxisLabels.ToString());
			
			// A ChartType with no case here adds no ChartType key. Both combined types keep
			// "&amp;" in the value, unlike the plain names used for the others.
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
					properties.Add("ChartType", "Column &amp; Line");
					break;
				case ChartTypeEnum.Column3DLine:
					properties.Add("ChartType", "Column 3D &amp; Line");
					break;
			}

			// AxesSelectors values go out under their own member names here, not as the display
			// text used in markup.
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

			// Region decides which extra key follows: continent adds Continent, country adds
			// Country, and any other region adds neither. For example, Type Map with Region world
			// gives only MapType and Region.
			if (this.Type == TypeEnum.Map)
			{
				properties.Add("MapType", this.MapType.ToString());
				properties.Add("Region", this.Region.ToString());
				if (this.Region == Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.Region_Enum.continent)
					properties.Add("Continent", this.Continent.ToString());
				else if (this.Region == Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.Region_Enum.country)
					properties.Add("Country", this.GetCountryCode(this.Country));
			}
			return properties;
		}

		// Finds the public constant on Country_Values whose field name equals the enum member's
		// name. It returns that constant's string value with every "id_" removed, so a value
		// "id_ab" would give "ab". With no matching constant it returns null, and the caller still
		// adds the Country key with that null value.
		[MethodImpl(InliningAttribute)]
		private string GetCountryCode(Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.Country_Enum countryEnum)
		{
			// IsLiteral together with !IsInitOnly keeps only const fields, so static readonly
			// fields are never matched. GetValue(null) works because const fields need no
			// instance.
			string countryValue = typeof(Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.Country_Values).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static)
				.Where(x => x.IsLiteral && !x.IsInitOnly && x.Name == countryEnum.ToString())
				.Select(x => x.GetValue(null))
				.Cast<string>()
				.FirstOrDefault();
			// Replace removes "id_" wherever it appears in the value, not only at the start.
			if (countryValue != null)
				return countryValue.Replace("id_", "");
			return null;
		}

		// Abstract spelling of a renderer: AdobeFlashPlayer gives "flash". HTMLAndJavaScript and
		// any unlisted value fall through to "htmlandjs".
		[MethodImpl(InliningAttribute)]
		private string GetValueForQueryRenderEnumAbstract(QueryRenderEnum render)
		{
			switch (render)
			{
				case QueryRenderEnum.AdobeFlashPlayer:
					return "flash";
				case QueryRenderEnum.HTMLAndJavaScript:
				default:
					return "htmlandjs";
			}
		}

		// Markup counterpart of the abstract mapping: "AdobeFlashPlayer" for that member, and
		// "JavaScript" for every other value.
		[MethodImpl(InliningAttribute)]
		private string GetValueForQueryRenderEnumHTML(QueryRenderEnum render)
		{
			switch (render)
			{
				case QueryRenderEnum.AdobeFlashPlayer:
					return "AdobeFlashPlayer";
				case QueryRenderEnum.HTMLAndJavaScript:
				default:
					return "JavaScript";
			}
		}

		#endregion

        // Lazily yields ten variables in a fixed order, one for each VariableDef id on the class,
        // and passes that id as the second FormVariable argument. Each variable is typed by
        // parsing a type name against the web panel's model. Nothing runs until the result is
        // enumerated, so any failure shows up during enumeration, not at the call.
        [MethodImpl(InliningAttribute)]
        IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varParts)
        {
            // The part's object is expected to be a WebPanel. The as cast yields null for any
            // other type, and the first use of webPanel would then throw NullReferenceException.
            WebPanel webPanel = varParts.KBObject as WebPanel;
            Variable var = null;
			// A new Variable is created before each yield, so each FormVariable holds its own
			// instance with its own parsed type.
			var = new Jalnora.Genexus.Common.Variable(webPanel.Variables);
            DataType.ParseInto(webPanel.Model, "QueryViewerDragAndDropData", var);
            yield return new FormVariable(var, "DragAndDropData");
			var = new Jalnora.Genexus.Common.Variable(webPanel.Variables);
            DataType.ParseInto(webPanel.Model, "QueryViewerItemExpandData", var);
            yield return new FormVariable(var, "ItemExpandData");
			var = new Jalnora.Genexus.Common.Variable(webPanel.Variables);
            DataType.ParseInto(webPanel.Model, "QueryViewerItemCollapseData", var);
            yield return new FormVariable(var, "ItemCollapseData");
			var = new Jalnora.Genexus.Common.Variable(webPanel.Variables);
            DataType.ParseInto(webPanel.Model, "QueryViewerFilterChangedData", var);
            yield return new FormVariable(var, "FilterChangedData");
			var = new Jalnora.Genexus.Common.Variable(webPanel.Variables);
            DataType.ParseInto(webPanel.Model, "QueryViewerItemClickData", var);
            yield return new FormVariable(var, "ItemClickData");
			var = new Jalnora.Genexus.Common.Variable(webPanel.Variables);
            DataType.ParseInto(webPanel.Model, "QueryViewerItemDoubleClickData", var);
            yield return new FormVariable(var, "ItemDoubleClickData");
			var = new Jalnora.Genexus.Common.Variable(webPanel.Variables);
            DataType.ParseInto(webPanel.Model, "QueryViewerAxes", var);
            yield return new FormVariable(var, "Axes");
			var = new Jalnora.Genexus.Common.Variable(webPanel.Variables);
            // Axis and Parameter are typed with the dotted item names of the Axes and Parameters
            // types, one level below the collection variables.
            DataType.ParseInto(webPanel.Model, "QueryViewerAxes.Axis", var);
            yield return new FormVariable(var, "Axis");
			var = new Jalnora.Genexus.Common.Variable(webPanel.Variables);
            DataType.ParseInto(webPanel.Model, "QueryViewerParameters", var);
            yield return new FormVariable(var, "Parameters");
			var = new Jalnora.Genexus.Common.Variable(webPanel.Variables);
            DataType.ParseInto(webPanel.Model, "QueryViewerParameters.Parameter", var);
            yield return new FormVariable(var, "Parameter");

            // Ends the sequence explicitly; this behaves the same as reaching the end of the
            // method.
            yield break;
        }

		// Decides whether the designer shows a property. The map options are checked against this
		// node's own Type and Region, while ChartType reads Type from the supplied property bag.
		// Every name not listed returns true. For example, with Type Map and Region continent,
		// Continent, Region and MapType are shown and Country is hidden.
		[MethodImpl(InliningAttribute)]
		#region IVisiblePropertyGenerator Members
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
			switch (propertyName)
			{
				case "Continent":
					if (this.Type == TypeEnum.Map)
						return this.Region == Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.Region_Enum.continent;
					else
						return false;
				case "Region":
					return this.Type == TypeEnum.Map;
				case "Country":
					if (this.Type == TypeEnum.Map)
						return this.Region == Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.Region_Enum.country;
					else
						return false;
				case "MapType":
					return this.Type == TypeEnum.Map;
				// ChartType is hidden for Map, PivotTable and Table; for any other Type the break
				// drops to the final return true.
				case "ChartType":
					if (propertyBag.GetPropertyValue<TypeEnum>("Type") == TypeEnum.Map ||
						propertyBag.GetPropertyValue<TypeEnum>("Type") == TypeEnum.PivotTable ||
						propertyBag.GetPropertyValue<TypeEnum>("Type") == TypeEnum.Table)
						return false;
					break;
			}
			return true;
       }
		#endregion

		// Returns a fixed help page id for this node, replacing the base value.
		[MethodImpl(InliningAttribute)]
		public override int GetHelpPageId() { return 20183; }
    }
}
