/*
 * Defines the designer node for a query viewer control on a web panel, and turns its settings into
 * generated output. Each setting is a thin wrapper over the node's property bag, read and written
 * by a string key. GetWebForm renders the settings as attributes of a self-closing gxQueryViewer
 * tag. GetAbstractWebForm puts the same settings into a dictionary for
 * WebLayoutHelper.UserControl, using different spellings for several values. The event-data
 * attributes in both outputs point at the variables that GetVariables creates under the ids
 * declared by the VariableDef attributes. IsVisibleProperty hides ChartType while Type is a table.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Udm.Framework;
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The first argument of each VariableDef is the id later passed to GetVariableNameFromId, and
	// its pattern builds the variable name from InternalName. For a node named Sales, the control
	// pattern gives QueryViewer_Sales and the Axes pattern gives Sales_Axes.
	[ControlDef("QueryViewer", ControlType_Enum.QueryViewer, ControlVisibilityType_Enum.Special, "QueryViewer_{InternalName}", false)]
	[NodeDefinition("QueryViewer", false, "LanviRa.Resources.Icons, QueryViewer", typeof(LanviRa.Resources.Icons),
		InternalNameVisible = true,
		InternalNameDescription = "ControlName",
		CaptionProperties = "InternalName"
		)]
    [VariableDef("Axes", VariableVisibilityType_Enum.Local, "{InternalName}_Axes", false)]
    [VariableDef("Axis", VariableVisibilityType_Enum.Local, "{InternalName}_Axis", false)]
    [VariableDef("AggregationChangedData", VariableVisibilityType_Enum.Local, "{InternalName}_AggregationChangedData", false)]
	[VariableDef("DragAndDropData", VariableVisibilityType_Enum.Local, "{InternalName}_DragAndDropData", false)]
	[VariableDef("FilterChangedData", VariableVisibilityType_Enum.Local, "{InternalName}_FilterChangedData", false)]
	[VariableDef("ItemClickData", VariableVisibilityType_Enum.Local, "{InternalName}_ItemClickData", false)]
	[VariableDef("ItemCollapseData", VariableVisibilityType_Enum.Local, "{InternalName}_ItemCollapseData", false)]
	[VariableDef("ItemDoubleClickData", VariableVisibilityType_Enum.Local, "{InternalName}_ItemDoubleClickData", false)]
	[VariableDef("ItemExpandData", VariableVisibilityType_Enum.Local, "{InternalName}_ItemExpandData", false)]
    [VariableDef("Parameters", VariableVisibilityType_Enum.Local, "{InternalName}_Parameters", false)]
    [VariableDef("Parameter", VariableVisibilityType_Enum.Local, "{InternalName}_Parameter", false)]
	public partial class QueryViewerNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator,
                             IVariablesGenerator, INodeIsVisibleProperty
	{
		// Shown in the designer tree: the node's InternalName once it is set, otherwise the base
		// caption. A null or empty InternalName both fall back to the base.
		public override string InternalCaption
		{
			get
			{
				// IsNullOrEmpty treats a null name and an empty name the same, so a cleared name
				// brings back the base caption.
				if (String.IsNullOrEmpty(InternalName))
					return base.InternalCaption;
				return InternalName;
			}
		}

        // Every property below stores its value under a string key equal to its own name.
        // IsVisibleProperty reads "Type" by that literal key, so renaming a key without updating
        // those reads would break the lookup.
        [Category("General")]
        [NodePropertyDefinition]
        [DefaultValue("")]
        public string AutoRefreshGroup
        {
            // Written unescaped into markup. In the abstract dictionary it is added only when not
            // null or empty.
            get { return GetPropertyValue<string>("AutoRefreshGroup"); }
            set { SetPropertyValue("AutoRefreshGroup", value); }
        }

        // Reference to the query object that the viewer shows. When null, neither output gets
        // Object or ObjectName.
        [NodePropertyDefinition]
        [Category("Data Bindings")]
        [KBObjectReferenceSettings(typeof(Jalnora.GXplorer.Common.Objects.QueryObject))]
        [DefaultValue("")]
        public Jalnora.Architecture.Common.Objects.KBObjectReference Object
        {
            get { return GetPropertyValue<KBObjectReference>("Object"); }
            set { SetPropertyValue("Object", value); }
        }
        // Like every bool setting here, written to both outputs as the literal text "True" or
        // "False", not as the lowercase text of bool.ToString.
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

        // Kept as a string checked by MeasureValidResolver and copied verbatim into both outputs.
        // The default 580 appears as Width="580".
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [Category("Appearance")]
        [DefaultValue("580")]
        public string Width
        {
            get { return GetPropertyValue<string>("Width"); }
            set { SetPropertyValue("Width", value); }
        }

        // Same handling as Width: a validated string copied as is, with a default of 470.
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
        // Unlike most settings, this one has no DefaultValue attribute. Its four members each map
        // to a ShowAxesSelectors value, and the two outputs spell those values differently.
        [NodePropertyDefinition]
        [Category("Appearance")]
        public AxesSelectorsEnum AxesSelectors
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
        // Copied verbatim into both outputs with no escaping, so a value containing a double quote
        // would end the markup attribute early.
        [NodePropertyDefinition]
        [Category("Appearance/Font")]
        [DefaultValue("Verdana")]
        public string FontFamily
        {
            get { return GetPropertyValue<string>("FontFamily"); }
            set { SetPropertyValue("FontFamily", value); }
        }
        // A measure-validated string, like Width. It is emitted as is, and the default appears as
        // FontSize="11".
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [Category("Appearance/Font")]
        [DefaultValue("11")]
        public string FontSize
        {
            get { return GetPropertyValue<string>("FontSize"); }
            set { SetPropertyValue("FontSize", value); }
        }
        // Both outputs write Color.Name. A named color gives its name, such as "Black". A custom
        // color gives its hexadecimal ARGB text instead.
        [NodePropertyDefinition]
        [Category("Appearance/Font")]
        [DefaultValue("Black")]
        public Color FontColor
        {
            get { return GetPropertyValue<Color>("FontColor"); }
            set { SetPropertyValue("FontColor", value); }
        }
		// One of only three values escaped in the markup, through SecurityElement.Escape. The
		// abstract dictionary receives it raw, even when it is null or empty.
		[NodePropertyDefinition]
		[Category("Export")]
		[DefaultValue("")]
		public string ExportHeader
		{
			get { return GetPropertyValue<string>("ExportHeader"); }
			set { SetPropertyValue("ExportHeader", value); }
		}

		// Emitted under the attribute name ExportHeaderHeight in both outputs, not under this
		// property's own name.
		[NodePropertyDefinition(ValidResolverType= typeof(MeasureValidResolver))]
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
        // Chooses the output kind and is written with ToString(), so the enum member name appears
        // verbatim. It also decides, through IsVisibleProperty, whether ChartType is shown.
        [NodePropertyDefinition]
        [Category("Output")]
        public TypeEnum Type
        {
            get { return GetPropertyValue<TypeEnum>("Type"); }
            set { SetPropertyValue("Type", value); }
        }

        // The resolver argument "OnParentChange:Type" ties this property's visibility to changes
        // of Type, and IsVisibleProperty gives the answer. Both outputs still write ChartType even
        // when it is hidden.
        [NodePropertyDefinition]
        [Category("Output")]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Type")]
        public ChartTypeEnum ChartType
        {
            get { return GetPropertyValue<ChartTypeEnum>("ChartType"); }
            set { SetPropertyValue("ChartType", value); }
        }
        // The lower-case property name is mapped to the attribute XAxisTitle. The markup escapes
        // the value, while the dictionary omits it when empty.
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
		// Only the AdobeFlashPlayer member is told apart. Every other member becomes JavaScript in
		// the markup and htmlandjs in the dictionary.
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
        [Category("Output")]
        [DefaultValue(true)]
        public bool Paging
        {
            get { return GetPropertyValue<bool>("Paging"); }
            set { SetPropertyValue("Paging", value); }
        }

        // Kept as a validated string, not a number, and copied as is into both outputs. Paging is
        // written separately, so PageSize is emitted even when paging is off.
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [Category("Output")]
        [DefaultValue("10")]
        public string PageSize
        {
            get { return GetPropertyValue<string>("PageSize"); }
            set { SetPropertyValue("PageSize", value); }
        }
        // Written with ToString(), so the enum member name becomes the attribute value unchanged.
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
        // Only ColumnsArea and RowsArea produce a ShowDataLabelsIn entry, with the values Columns
        // and Rows. Any other member leaves the entry out of both outputs.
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

		#region IWebFormGenerator Members

        /// <summary>
        /// Generates the web form markup of the query viewer control
        /// </summary>
        /// <param name="webFormPart"></param>
        /// <returns></returns>
		public string GetWebForm(WebFormPart webFormPart)
		{
			// Every attribute fragment ends with a space, so the result reads like <gxQueryViewer
			// ControlName="..." Height="470" ... /> with no need to trim.
			return string.Format("<gxQueryViewer {0} />", GetUserControlProperties(webFormPart));
		}


		// Attributes are appended in a fixed order, and each one carries its own trailing space.
		// Only the two axis titles and ExportHeader pass through SecurityElement.Escape. For
		// example, the title Sales & "Cost" becomes Sales &amp; &quot;Cost&quot;. All other values
		// are inserted raw.
		private string GetUserControlProperties(WebFormPart webFormPart)
		{
            StringBuilder sb = new StringBuilder();

			// The id "QueryViewer" matches the ControlDef attribute, whose pattern gives names
			// like QueryViewer_Sales.
			sb.AppendFormat("ControlName=\"{0}\" ", GetControlNameFromId("QueryViewer"));
			sb.AppendFormat("Height=\"{0}\" ", Height);
			sb.AppendFormat("Width=\"{0}\" ", Width);
			sb.AppendFormat("FontFamily=\"{0}\" ", FontFamily);
			sb.AppendFormat("FontSize=\"{0}\" ", FontSize);
			// Writes Color.Name, so a custom color appears as hexadecimal ARGB text rather than a
			// color word.
			sb.AppendFormat("FontColor=\"{0}\" ", FontColor.Name);

			// SecurityElement.Escape returns null for a null title, and AppendFormat writes null
			// as nothing, so an unset title gives XAxisTitle="".
			sb.AppendFormat("XAxisTitle=\"{0}\" ", System.Security.SecurityElement.Escape(xAxisTitle));
			sb.AppendFormat("YAxisTitle=\"{0}\" ", System.Security.SecurityElement.Escape(yAxisTitle));
            sb.AppendFormat("AutoRefreshGroup=\"{0}\" ", AutoRefreshGroup);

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
            // The Object attribute uses the reference's own text and is written even when the
            // reference cannot be resolved in the model. ObjectName is added only when GetKBObject
            // finds the object. The Object check is the only place this method reads webFormPart.
            if (Object != null)
            {
                KBObject selectedObject = Object.GetKBObject(webFormPart.Model);
				sb.AppendFormat("Object=\"{0}\" ", Object.ToString());
                if (selectedObject != null)
                    sb.AppendFormat("ObjectName=\"{0}\" ", selectedObject.Name);
            }

            // Event data attributes point at the node's variables; "&amp;" is the escaped "&"
            // variable prefix inside the markup. For a node named QV1, Axes becomes
            // "&amp;QV1_Axes".
            sb.AppendFormat("Axes=\"&amp;{0}\" ", GetVariableNameFromId("Axes"));
			sb.AppendFormat("AggregationChangedData=\"&amp;{0}\" ", GetVariableNameFromId("AggregationChangedData"));
			sb.AppendFormat("DragAndDropData=\"&amp;{0}\" ", GetVariableNameFromId("DragAndDropData"));
			sb.AppendFormat("FilterChangedData=\"&amp;{0}\" ", GetVariableNameFromId("FilterChangedData"));
			sb.AppendFormat("ItemClickData=\"&amp;{0}\" ", GetVariableNameFromId("ItemClickData"));
			sb.AppendFormat("ItemCollapseData=\"&amp;{0}\" ", GetVariableNameFromId("ItemCollapseData"));
			sb.AppendFormat("ItemDoubleClickData=\"&amp;{0}\" ", GetVariableNameFromId("ItemDoubleClickData"));
			sb.AppendFormat("ItemExpandData=\"&amp;{0}\" ", GetVariableNameFromId("ItemExpandData"));
			sb.AppendFormat("Parameters=\"&amp;{0}\" ", GetVariableNameFromId("Parameters"));

			// Two more settings, written after the event-data references. Their place in the
			// sequence only affects the attribute order.
			sb.AppendFormat("AllowChangeAxesOrder=\"{0}\" ", AllowChangeAxesOrder ? "True" : "False");
			sb.AppendFormat("ExportHeaderHeight=\"{0}\" ", ExportHeaderSize);

			sb.AppendFormat("XAxisLabels=\"{0}\" ", XAxisLabels.ToString());
			// Chart Type
			switch (ChartType)
			{
				case ChartTypeEnum.Column:
					{
						sb.Append("ChartType=\"Column\" ");
						break;
					}
				case ChartTypeEnum.Column3D:
					{
						sb.Append("ChartType=\"Column 3D\" ");
						break;
					}
				case ChartTypeEnum.StackedColumn:
					{
						sb.Append("ChartType=\"Stacked column\" ");
						break;
					}
				case ChartTypeEnum.StackedColumn3D:
					{
						sb.Append("ChartType=\"Stacked column 3D\" ");
						break;
					}
				case ChartTypeEnum.Bar:
					{
						sb.Append("ChartType=\"Bar\" ");
						break;
					}
				case ChartTypeEnum.StackedBar:
					{
						sb.Append("ChartType=\"Stacked bar\" ");
						break;
					}
				case ChartTypeEnum.Area:
					{
						sb.Append("ChartType=\"Area\" ");
						break;
					}
				case ChartTypeEnum.StackedArea:
					{
						sb.Append("ChartType=\"Stacked area\" ");
						break;
					}
				case ChartTypeEnum.Line:
					{
						sb.Append("ChartType=\"Line\" ");
						break;
					}
				case ChartTypeEnum.Timeline:
					{
						sb.Append("ChartType=\"Timeline\" ");
						break;
					}
				case ChartTypeEnum.Pie:
					{
						sb.Append("ChartType=\"Pie\" ");
						break;
					}
				case ChartTypeEnum.Pie3D:
					{
						sb.Append("ChartType=\"Pie3D\" ");
						break;
					}
				case ChartTypeEnum.Doughnut:
					{
						sb.Append("ChartType=\"Doughnut\" ");
						break;
					}
				case ChartTypeEnum.Funnel:
					{
						sb.Append("ChartType=\"Funnel\" ");
						break;
					}
				case ChartTypeEnum.ColumnLine:
					{
						sb.Append("ChartType=\"Column &amp; Line\" ");
						break;
					}
				case ChartTypeEnum.Column3DLine:
					{
						sb.Append("ChartType=\"Column 3D &amp; Line\" ");
						break;
					}
			}
			// Axes Selectors
			switch (AxesSelectors)
			{
				// The markup names differ from the enum names: BothSelectors becomes All, and
				// OnlyFunctionTypeSelector becomes "Indicators only".
				case AxesSelectorsEnum.BothSelectors:
					{
						sb.Append("ShowAxesSelectors=\"All\" ");
						break;
					}
				case AxesSelectorsEnum.OnlyValuesSelector:
					{
						sb.Append("ShowAxesSelectors=\"Values only\" ");
						break;
					}
				case AxesSelectorsEnum.OnlyFunctionTypeSelector:
					{
						sb.Append("ShowAxesSelectors=\"Indicators only\" ");
						break;
					}
				case AxesSelectorsEnum.NoneSelector:
					{
						sb.Append("ShowAxesSelectors=\"None\" ");
						break;
					}
			}
			//ShowDataLabelsin
			switch (ShowDataLabels)
			{
				// Only the two area members emit ShowDataLabelsIn; any other member adds nothing.
				case ShowDataLabelsEnum.ColumnsArea:
					{
						sb.Append("ShowDataLabelsIn=\"Columns\" ");
						break;
					}
				case ShowDataLabelsEnum.RowsArea:
					{
						sb.Append("ShowDataLabelsIn=\"Rows\" ");
						break;
					}
			}

			sb.AppendFormat("Type=\"{0}\" ", Type.ToString());

			// Both renderer settings go through GetValueForQueryRenderEnumHTML, so their values
			// are AdobeFlashPlayer or JavaScript.
			sb.AppendFormat("PreferredRendererForQueryViewerCharts=\"{0}\" ",
				GetValueForQueryRenderEnumHTML(PreferredRendererForQueryViewerCharts));
			sb.AppendFormat("PreferredRendererForQueryViewerPivotsAndTables=\"{0}\" ",
				 GetValueForQueryRenderEnumHTML(PreferredRendererForQueryViewerPivotsAndTables));
			return sb.ToString();
		}
        /// <summary>
        /// Generates the abstract layout of the query viewer control
        /// </summary>
        /// <param name="webFormPart"></param>
        /// <returns></returns>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			// The dictionary builder resolves Object against webFormPart.Model. The layout helper,
			// however, receives FormDesignerPart.Model together with the same control name used by
			// the markup.
			Dictionary<string, object> properties = GetQueryPropertiesAbstract(webFormPart);
            return WebLayoutHelper.UserControl(FormDesignerPart.Model, GetControlNameFromId("QueryViewer"), "QueryViewer", properties);
		}

        // Carries the same settings as the markup, with these differences: values are not escaped,
        // event-data references use a plain "&", and the axis titles and AutoRefreshGroup are
        // added only when non-empty. Dictionary.Add throws on a duplicate key, so each key must be
        // added at most once. Each switch below adds at most one entry.
        private Dictionary<string, object> GetQueryPropertiesAbstract(WebFormPart webFormPart)
		{
            Dictionary<string, object> properties = new Dictionary<string, object>();
			properties.Add("Height", Height);
			properties.Add("Width", Width);
			properties.Add("FontFamily", FontFamily);
			properties.Add("FontSize", FontSize);
			properties.Add("FontColor", FontColor.Name);

			// Unlike the markup, which always writes XAxisTitle, a null or empty title leaves the
			// key out entirely.
			if (!String.IsNullOrEmpty(xAxisTitle))
				properties.Add("XAxisTitle", xAxisTitle);

			if (!String.IsNullOrEmpty(yAxisTitle))
				properties.Add("YAxisTitle", yAxisTitle);

            if (!string.IsNullOrEmpty(AutoRefreshGroup))
                properties.Add("AutoRefreshGroup", AutoRefreshGroup);

			properties.Add("PageSize", PageSize);
			// Added raw and without an emptiness check, so a null ExportHeader is stored as a null
			// value.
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
			properties.Add("ExportHeaderHeight", ExportHeaderSize);
			// The same rule as the markup: Object is added whenever the reference is set, and
			// ObjectName only when it resolves in webFormPart.Model.
			if (Object != null)
            {
                KBObject selectedObject = Object.GetKBObject(webFormPart.Model);
                properties.Add("Object", Object.ToString());
				if (selectedObject != null)
					properties.Add("ObjectName", selectedObject.Name);
			}
            // A plain "&" is used here because the dictionary is not markup. For a node named QV1,
            // Axes maps to "&QV1_Axes".
            properties.Add("Axes", string.Format("&{0}", GetVariableNameFromId("Axes")));
            properties.Add("AggregationChangedData", string.Format("&{0}", GetVariableNameFromId("AggregationChangedData")));
            properties.Add("DragAndDropData", string.Format("&{0}", GetVariableNameFromId("DragAndDropData")));
            properties.Add("FilterChangedData", string.Format("&{0}", GetVariableNameFromId("FilterChangedData")));
            properties.Add("ItemClickData", string.Format("&{0}", GetVariableNameFromId("ItemClickData")));
            properties.Add("ItemCollapseData", string.Format("&{0}", GetVariableNameFromId("ItemCollapseData")));
            properties.Add("ItemDoubleClickData", string.Format("&{0}", GetVariableNameFromId("ItemDoubleClickData")));
            properties.Add("ItemExpandData", string.Format("&{0}", GetVariableNameFromId("ItemExpandData")));
            properties.Add("Parameters", string.Format("&{0}", GetVariableNameFromId("Parameters")));

			// The abstract form uses its own renderer names, flash or htmlandjs, produced by
			// GetValueForQueryRenderEnumAbstract.
			properties.Add("PreferredRendererForQueryViewerCharts", GetValueForQueryRenderEnumAbstract(PreferredRendererForQueryViewerCharts));
			properties.Add("PreferredRendererForQueryViewerPivotsAndTables",
					 GetValueForQueryRenderEnumAbstract(PreferredRendererForQueryViewerPivotsAndTables));

			properties.Add("XAxisLabels", XAxisLabels.ToString());

			// Except for the two combined types, the compact names equal the ChartTypeEnum member
			// names, so Column3D stays "Column3D" instead of becoming "Column 3D".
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
					// These two entries keep the escaped "&amp;" as in the markup form, while the
					// other chart types use compact names such as "Column3D".
					properties.Add("ChartType", "Column &amp; Line");
					break;
				case ChartTypeEnum.Column3DLine:
					properties.Add("ChartType", "Column 3D &amp; Line");
					break;

			}


			// Here the values equal the enum member names, unlike the markup's All, Values only,
			// Indicators only and None.
			switch (AxesSelectors)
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
			switch (ShowDataLabels)
			{
				case ShowDataLabelsEnum.ColumnsArea:
					properties.Add("ShowDataLabelsIn", "Columns");
					break;
				case ShowDataLabelsEnum.RowsArea:
					properties.Add("ShowDataLabelsIn", "Rows");
					break;
			}
			// Added last. Like the markup, it uses the enum member name.
			properties.Add("Type", Type.ToString());
			return properties;
		}

		// AdobeFlashPlayer maps to "flash". Every other QueryRenderEnum value, including any added
		// later, maps to "htmlandjs".
		private string GetValueForQueryRenderEnumAbstract(QueryRenderEnum render)
		{
			return (render == QueryRenderEnum.AdobeFlashPlayer) ? "flash" : "htmlandjs";
		}
		// The markup counterpart of the helper above: AdobeFlashPlayer stays "AdobeFlashPlayer",
		// and everything else becomes "JavaScript".
		private string GetValueForQueryRenderEnumHTML(QueryRenderEnum render)
		{
			return (render == QueryRenderEnum.AdobeFlashPlayer) ? "AdobeFlashPlayer" : "JavaScript";
		}

		#endregion

		#region IVariablesGenerator Members

		/// <summary>
		/// Creates the variables used by the query viewer, each one typed with the
		/// data type the query viewer uses for it.
		/// </summary>
		/// <param name="varParts">Variables part of the object</param>
		/// <returns>Enumerable of variables to be created in the form</returns>
		IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varParts)
		{
			// This is an iterator, so nothing runs until the caller enumerates it, and each step
			// creates one variable. It yields 11 variables, one for each VariableDef id on the
			// class. Each pairs a new variable of the panel with the type named by the string
			// passed to DataType.ParseInto. The owner is cast with "as", and its Variables and
			// Model are then read directly.
			Jalnora.Genexus.Common.Objects.WebPanel targetPanel = varParts.KBObject as Jalnora.Genexus.Common.Objects.WebPanel;
			Variable variable;

			// A new Variable is created for every entry. Reusing one instance would make all
			// yielded FormVariables share the same object and the type parsed last.
			variable = new Variable(targetPanel.Variables);
			DataType.ParseInto(targetPanel.Model, "QueryViewerDragAndDropData", variable);
			// The second argument of FormVariable is the VariableDef id, and GetVariableNameFromId
			// uses that same id in the attributes.
			yield return new FormVariable(variable, "DragAndDropData");

			variable = new Variable(targetPanel.Variables);
			DataType.ParseInto(targetPanel.Model, "QueryViewerItemExpandData", variable);
			yield return new FormVariable(variable, "ItemExpandData");

			variable = new Variable(targetPanel.Variables);
			DataType.ParseInto(targetPanel.Model, "QueryViewerItemCollapseData", variable);
			yield return new FormVariable(variable, "ItemCollapseData");

			variable = new Variable(targetPanel.Variables);
			DataType.ParseInto(targetPanel.Model, "QueryViewerFilterChangedData", variable);
			yield return new FormVariable(variable, "FilterChangedData");

			variable = new Variable(targetPanel.Variables);
			DataType.ParseInto(targetPanel.Model, "QueryViewerAggregationChangedData", variable);
			yield return new FormVariable(variable, "AggregationChangedData");

			variable = new Variable(targetPanel.Variables);
			DataType.ParseInto(targetPanel.Model, "QueryViewerItemClickData", variable);
			yield return new FormVariable(variable, "ItemClickData");

			variable = new Variable(targetPanel.Variables);
			DataType.ParseInto(targetPanel.Model, "QueryViewerItemDoubleClickData", variable);
			yield return new FormVariable(variable, "ItemDoubleClickData");

			variable = new Variable(targetPanel.Variables);
			DataType.ParseInto(targetPanel.Model, "QueryViewerAxes", variable);
			yield return new FormVariable(variable, "Axes");

			variable = new Variable(targetPanel.Variables);
			// The dotted type names "QueryViewerAxes.Axis" and, further down,
			// "QueryViewerParameters.Parameter" are parsed the same way as the plain names.
			DataType.ParseInto(targetPanel.Model, "QueryViewerAxes.Axis", variable);
			yield return new FormVariable(variable, "Axis");

			variable = new Variable(targetPanel.Variables);
			DataType.ParseInto(targetPanel.Model, "QueryViewerParameters", variable);
			yield return new FormVariable(variable, "Parameters");

			variable = new Variable(targetPanel.Variables);
			DataType.ParseInto(targetPanel.Model, "QueryViewerParameters.Parameter", variable);
			yield return new FormVariable(variable, "Parameter");
		}


		#endregion

		#region Implementation of INodeIsVisibleProperty

		// Returns false only when propertyName is "ChartType" and Type is PivotTable or Table.
		// Every other property name returns true without reading the bag. For example, ChartType
		// with Type = Table is hidden, while ChartType with a chart Type stays visible.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			return !(propertyName == "ChartType" && (propertyBag.GetPropertyValue<TypeEnum>("Type") == TypeEnum.PivotTable
				|| propertyBag.GetPropertyValue<TypeEnum>("Type") == TypeEnum.Table));

		}

		#endregion
		#region Help

		/// <summary>
		/// Return the help id.
		/// </summary>
		/// <returns>Help id</returns>
		public override int GetHelpPageId()
		{
			// The same constant is returned for every instance, and the base implementation is not
			// called.
			return 20183;
		}

		#endregion
	}
}
