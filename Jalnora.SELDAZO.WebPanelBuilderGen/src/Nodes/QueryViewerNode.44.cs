/*
 * Describes a query viewer control placed in a web panel designer and turns its settings into
 * output in two forms. The settings are properties read and written through the base node under
 * keys equal to their names. GetWebForm builds a gxQueryViewer markup element whose attributes
 * come from GetUserControlProperties, while GetAbstractWebForm hands a name-to-value dictionary
 * from GetQueryPropertiesAbstract to WebLayoutHelper.UserControl. In both forms the event and data
 * attributes point at page variables, and GetVariables supplies those variables, with their data
 * types, to the owning web panel. IsVisibleProperty hides the chart type setting while the output
 * type is a pivot table or a table.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework.References;
using Artech.Genexus.Common.Properties;
using LanviRa.Resources;
using System.Text;
using System.ComponentModel.Design;
using Artech.Architecture.UI.Framework.Services;
using Artech.Udm.Framework.Handlers;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using G = Artech.Genexus.Common;
using Artech.GXplorer.Common.Objects;
using Artech.Genexus.Common;
using Artech.Common.Properties;
using Artech.Common.Commands;
using Artech.Common.Services;
using Artech.Common.Framework.Commands;
using Artech.Common.UI.Controls;
using Artech.Core.UI;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Resolvers;
using System.Drawing;
using System.Linq;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{

	[NodeDefinition("QueryViewer", false, "LanviRa.Resources.Icons, QueryViewer", typeof(Icons), CaptionProperties = "InternalName", InternalNameVisible = true, InternalNameDescription = "ControlName"), ControlDef("QueryViewer", ControlType_Enum.QueryViewer, ControlVisibilityType_Enum.Visible, "QueryViewer_{InternalName}", false),
	VariableDef("Axes", VariableVisibilityType_Enum.Visible, "{InternalName}_Axes", false),
	VariableDef("Parameters", VariableVisibilityType_Enum.Visible, "{InternalName}_Parameters", false),
	VariableDef("Axis", VariableVisibilityType_Enum.Visible, "{InternalName}_Axis", false),
	VariableDef("Parameter", VariableVisibilityType_Enum.Visible, "{InternalName}_Parameter", false),
	VariableDef("DragAndDropData", VariableVisibilityType_Enum.Visible, "{InternalName}_DragAndDropData", false),
	VariableDef("FilterChangedData", VariableVisibilityType_Enum.Visible, "{InternalName}_FilterChangedData", false),
	VariableDef("ItemCollapseData", VariableVisibilityType_Enum.Visible, "{InternalName}_ItemCollapseData", false),
	VariableDef("ItemClickData", VariableVisibilityType_Enum.Visible, "{InternalName}_ItemClickData", false),
	VariableDef("ItemDoubleClickData", VariableVisibilityType_Enum.Visible, "{InternalName}_ItemDoubleClickData", false),
	VariableDef("ItemExpandData", VariableVisibilityType_Enum.Visible, "{InternalName}_ItemExpandData", false)]
	public partial class QueryViewerNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, INodeIsVisibleProperty
	{

		// The shown caption is the InternalName when one is set. A null or empty InternalName
		// falls back to the base caption, so an unnamed node still has a label.
		public override string InternalCaption
		{
			get
			{
				return string.IsNullOrEmpty(base.InternalName) ? base.InternalCaption : base.InternalName;
			}
		}

		// The markup always writes AutoRefreshGroup, even as an empty value. The abstract
		// dictionary leaves the key out when the value is null or empty.
		[NodePropertyDefinition, DefaultValue(""), Category("General")]
		public string AutoRefreshGroup
		{
			get { return GetPropertyValue<string>("AutoRefreshGroup"); }
			set { SetPropertyValue("AutoRefreshGroup", value); }
		}

		// Bound query reference. When it is null, neither output writes Object or ObjectName. When
		// it is set, the object's name is looked up through the web form part's model each time
		// output is generated, not stored here.
		[KBObjectReferenceSettings(typeof(QueryObject)), NodePropertyDefinition, CategoryAttribute("Data Bindings"), DefaultValue("")]
		public KBObjectReference Object
		{
			get { return GetPropertyValue<KBObjectReference>("Object"); }
			set { SetPropertyValue("Object", value); }
		}
		
		// Flags like this one reach both outputs as the strings True or False, picked by a
		// conditional on the bool value.
		[NodePropertyDefinition, DefaultValue ("false"), Category("Data Bindings")]
		public bool UseCache
		{
			get { return GetPropertyValue<bool>("UseCache"); }
			set { SetPropertyValue("UseCache", value); }
		}

		[NodePropertyDefinition, DefaultValue("false"), Category("Appearance")]
		public bool ShrinkToFit
		{
			get { return GetPropertyValue<bool>("ShrinkToFit"); }
			set { SetPropertyValue("ShrinkToFit", value); }
		}

		[NodePropertyDefinition, DefaultValue("false"), Category("Appearance")]
		public bool AutoResize
		{
			get { return GetPropertyValue<bool>("AutoResize"); }
			set { SetPropertyValue("AutoResize", value); }
		}

		// Sizes are kept as strings checked by MeasureValidResolver and copied into both outputs
		// as typed. With the declared defaults, Width is 580 and Height is 470.
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver)), DefaultValue("580"), CategoryAttribute("Appearance")]
		public string Width
		{
			get { return GetPropertyValue<string>("Width"); }
			set { SetPropertyValue("Width", value); }
		}

		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver)), DefaultValue("470"), CategoryAttribute("Appearance")]
		public string Height
		{
			get { return GetPropertyValue<string>("Height"); }
			set { SetPropertyValue("Height", value); }
		}

		[NodePropertyDefinition, DefaultValue("false"), CategoryAttribute("Appearance")]
		public bool HideMeasuresPropertiesBox
		{
			get { return GetPropertyValue<bool>("HideMeasuresPropertiesBox"); }
			set { SetPropertyValue("HideMeasuresPropertiesBox", value); }
		}

		// No DefaultValue is declared here. Both outputs write ShowAxesSelectors only for the four
		// members their switches list.
		[NodePropertyDefinition, Category("Appearance")]
		public AxesSelectorsEnum AxesSelectors
		{
			get { return GetPropertyValue<AxesSelectorsEnum>("AxesSelectors"); }
			set { SetPropertyValue("AxesSelectors", value); }
		}

		[NodePropertyDefinition, DefaultValue("false"), CategoryAttribute("Appearance")]
		public bool DisableExpandCollapse
		{
			get { return GetPropertyValue<bool>("DisableExpandCollapse"); }
			set { SetPropertyValue("DisableExpandCollapse", value); }
		}

		[NodePropertyDefinition, DefaultValue("false"), CategoryAttribute("Appearance")]
		public bool AllowChangeAxesOrder
		{
			get { return GetPropertyValue<bool>("AllowChangeAxesOrder"); }
			set { SetPropertyValue("AllowChangeAxesOrder", value); }
		}

		[NodePropertyDefinition, DefaultValue("false"), CategoryAttribute("Appearance")]
		public bool DisableColumnSort
		{
			get { return GetPropertyValue<bool>("DisableColumnSort"); }
			set { SetPropertyValue("DisableColumnSort", value); }
		}

		[NodePropertyDefinition, DefaultValue("Verdana"), CategoryAttribute("Appearance/Font")]
		public string FontFamily
		{
			get { return GetPropertyValue<string>("FontFamily"); }
			set { SetPropertyValue("FontFamily", value); }
		}

		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver)), DefaultValue("11"), CategoryAttribute("Appearance/Font")]
		public string FontSize
		{
			get { return GetPropertyValue<string>("FontSize"); }
			set { SetPropertyValue("FontSize", value); }
		}

		// Output uses Color.Name. A named color such as the default Black gives Black, while an
		// unnamed color gives its ARGB hex digits, for example ff336699.
		[NodePropertyDefinition, DefaultValue("Black"), CategoryAttribute("Appearance/Font")]
		public Color FontColor
		{
			get { return GetPropertyValue<Color>("FontColor"); }
			set { SetPropertyValue("FontColor", value); }
		}

		// Escaped in the markup but added raw to the abstract dictionary. Unlike the axis titles,
		// it is added there even when empty.
		[NodePropertyDefinition, DefaultValue(""), CategoryAttribute("Export")]
		public string ExportHeader
		{
			get { return GetPropertyValue<string>("ExportHeader"); }
			set { SetPropertyValue("ExportHeader", value); }
		}

		// Written under the attribute name ExportHeaderHeight in both outputs, not under
		// ExportHeaderSize.
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver)), DefaultValue("0"), CategoryAttribute("Export")]
		public string ExportHeaderSize
		{
			get { return GetPropertyValue<string>("ExportHeaderSize"); }
			set { SetPropertyValue("ExportHeaderSize", value); }
		}

		// Each export format flag is written as its own attribute, so turning one off changes only
		// that attribute.
		[NodePropertyDefinition, DefaultValue(true), CategoryAttribute("Export")]
		public bool ExportToXML
		{
			get { return GetPropertyValue<bool>("ExportToXML"); }
			set { SetPropertyValue("ExportToXML", value); }
		}

		[NodePropertyDefinition, DefaultValue(true), CategoryAttribute("Export")]
		public bool ExportToHTML
		{
			get { return GetPropertyValue<bool>("ExportToHTML"); }
			set { SetPropertyValue("ExportToHTML", value); }
		}

		[NodePropertyDefinition, DefaultValue(true), CategoryAttribute("Export")]
		public bool ExportToXLS
		{
			get { return GetPropertyValue<bool>("ExportToXLS"); }
			set { SetPropertyValue("ExportToXLS", value); }
		}

		[NodePropertyDefinition, DefaultValue(true), CategoryAttribute("Export")]
		public bool ExportToXLSX
		{
			get { return GetPropertyValue<bool>("ExportToXLSX"); }
			set { SetPropertyValue("ExportToXLSX", value); }
		}

		[NodePropertyDefinition, DefaultValue(true), CategoryAttribute("Export")]
		public bool ExportToPDF
		{
			get { return GetPropertyValue<bool>("ExportToPDF"); }
			set { SetPropertyValue("ExportToPDF", value); }
		}

		// Written as the enum member name in both outputs. IsVisibleProperty also reads it from
		// the property bag to decide whether ChartType is shown.
		[NodePropertyDefinition, CategoryAttribute("Output")]
		public TypeEnum Type
		{
			get { return GetPropertyValue<TypeEnum>("Type"); }
			set { SetPropertyValue("Type", value); }
		}
	
		// The resolver attribute names Type as its trigger, but the visibility rule itself is in
		// IsVisibleProperty. Both generators write ChartType whatever Type is, as long as the
		// value has a case in their switch.
		[NodePropertyDefinition, BaseDesignerNodeVisibleResolver("OnParentChange:Type"), CategoryAttribute("Output")]
		public ChartTypeEnum ChartType
		{
			get { return GetPropertyValue<ChartTypeEnum>("ChartType"); }
			set { SetPropertyValue("ChartType", value); }
		}
		
		// Free text, escaped with SecurityElement.Escape in the markup. The dictionary keeps it
		// raw and skips it when it is null or empty.
		[NodePropertyDefinition, CategoryAttribute("Output")]
		public string xAxisTitle
		{
			get { return GetPropertyValue<string>("xAxisTitle"); }
			set { SetPropertyValue("xAxisTitle", value); }
		}
		
		[NodePropertyDefinition, CategoryAttribute("Output")]
		public string yAxisTitle
		{
			get { return GetPropertyValue<string>("yAxisTitle"); }
			set { SetPropertyValue("yAxisTitle", value); }
		}

		// The two renderer choices are mapped by a separate helper for each output. The markup
		// gets AdobeFlashPlayer or JavaScript, and the dictionary gets flash or htmlandjs.
		[NodePropertyDefinition, CategoryAttribute("Output")]
		public QueryRenderEnum PreferredRendererForQueryViewerCharts
		{
			get { return GetPropertyValue<QueryRenderEnum>("PreferredRendererForQueryViewerCharts"); }
			set { SetPropertyValue("PreferredRendererForQueryViewerCharts", value); }
		}

		[NodePropertyDefinition, CategoryAttribute("Output")]
		public QueryRenderEnum PreferredRendererForQueryViewerPivotsAndTables
		{
			get { return GetPropertyValue<QueryRenderEnum>("PreferredRendererForQueryViewerPivotsAndTables"); }
			set { SetPropertyValue("PreferredRendererForQueryViewerPivotsAndTables", value); }
		}

		[NodePropertyDefinition, DefaultValue(true), CategoryAttribute("Output")]
		public bool Paging
		{
			get { return GetPropertyValue<bool>("Paging"); }
			set { SetPropertyValue("Paging", value); }
		}

		// Kept as a string. With the declared default it is written as 10 in both outputs, whether
		// or not Paging is on.
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver)), DefaultValue("10"), CategoryAttribute("Output")]
		public string PageSize
		{
			get { return GetPropertyValue<string>("PageSize"); }
			set { SetPropertyValue("PageSize", value); }
		}

		[NodePropertyDefinition, CategoryAttribute("Output")]
		public XAxisLabelsEnum XAxisLabels
		{
			get { return GetPropertyValue<XAxisLabelsEnum>("XAxisLabels"); }
			set { SetPropertyValue("XAxisLabels", value); }
		}

		[NodePropertyDefinition, DefaultValue(true), CategoryAttribute("Output")]
		public bool ShowValues
		{
			get { return GetPropertyValue<bool>("ShowValues"); }
			set { SetPropertyValue("ShowValues", value); }
		}


		[NodePropertyDefinition, CategoryAttribute("Output")]
		public ShowDataLabelsEnum ShowDataLabels
		{
			get { return GetPropertyValue<ShowDataLabelsEnum>("ShowDataLabels"); }
			set { SetPropertyValue("ShowDataLabels", value); }
		}

		[NodePropertyDefinition, CategoryAttribute("State management"), DefaultValue(true)]
		public bool RememberLayout
		{
			get { return GetPropertyValue<bool>("RememberLayout"); }
			set { SetPropertyValue("RememberLayout", value); }
		}


		// Wraps the attribute string in a self-closing gxQueryViewer element. Since every
		// attribute ends with a space, the result has two spaces before the closing slash.
		public string GetWebForm(WebFormPart webFormPart)
		{
			return string.Format("<gxQueryViewer {0} />", GetUserControlProperties(webFormPart));
		}

		// Builds the attribute list for GetWebForm by reading each property once per call. The
		// result is a flat string of name="value" pairs in a fixed order that ends with the two
		// renderer attributes.
		private string GetUserControlProperties(WebFormPart webFormPart)
		{
			// Each attribute ends with a trailing space so that the next Append can follow
			// directly; free-text values are XML-escaped, and the rest are concatenated as they are.
			StringBuilder keywordParts = new StringBuilder();
			
			// Uses the control id declared by ControlDef on the class, the same id
			// GetAbstractWebForm passes to WebLayoutHelper.UserControl.
			keywordParts.Append("ControlName=\"" + GetControlNameFromId("QueryViewer") + "\" ");
			keywordParts.Append("Height=\"" + Height + "\" ");
			keywordParts.Append("Width=\"" + Width + "\" ");
			keywordParts.Append("FontFamily=\"" + FontFamily + "\" ");
			keywordParts.Append("FontSize=\"" + FontSize + "\" ");
			keywordParts.Append("FontColor=\"" + FontColor.Name + "\" ");
			// SecurityElement.Escape replaces the XML special characters, so a title of Sales &
			// Costs is written as Sales &amp; Costs. A null title escapes to null and concatenates
			// as an empty value.
			keywordParts.Append("XAxisTitle=\"" + System.Security.SecurityElement.Escape(xAxisTitle) + "\" ");
			keywordParts.Append("YAxisTitle=\"" + System.Security.SecurityElement.Escape(yAxisTitle) + "\" ");
			keywordParts.Append("AutoRefreshGroup=\"" + AutoRefreshGroup + "\" ");
			keywordParts.Append("PageSize=\"" + PageSize + "\" ");
			keywordParts.Append("ExportHeader=\"" + System.Security.SecurityElement.Escape(ExportHeader) + "\" ");
			// The flags are written in a fixed order that differs from the abstract dictionary,
			// which is built on its own.
			keywordParts.Append("HideMeasuresPropertiesBox=\"" + ((HideMeasuresPropertiesBox) ? "True" : "False") + "\" ");
			keywordParts.Append("ExportToPDF=\"" + ((ExportToPDF) ? "True" : "False") + "\" ");
			keywordParts.Append("UseCache=\"" + ((UseCache) ? "True" : "False") + "\" ");
			keywordParts.Append("RememberLayout=\"" + ((RememberLayout) ? "True" : "False") + "\" ");
			keywordParts.Append("DisableExpandCollapse=\"" + ((DisableExpandCollapse) ? "True" : "False") + "\" ");
			keywordParts.Append("DisableColumnSort=\"" + ((DisableColumnSort) ? "True" : "False") + "\" ");
			keywordParts.Append("ShowValues=\"" + ((ShowValues) ? "True" : "False") + "\" ");
			keywordParts.Append("AutoResize=\"" + ((AutoResize) ? "True" : "False") + "\" ");
			keywordParts.Append("Paging=\"" + ((Paging) ? "True" : "False") + "\" ");
			keywordParts.Append("ExportToXML=\"" + ((ExportToXML) ? "True" : "False") + "\" ");
			keywordParts.Append("ExportToHTML=\"" + ((ExportToHTML) ? "True" : "False") + "\" ");
			keywordParts.Append("ExportToXLS=\"" + ((ExportToXLS) ? "True" : "False") + "\" ");
			keywordParts.Append("ExportToXLSX=\"" + ((ExportToXLSX) ? "True" : "False") + "\" ");
			keywordParts.Append("ShrinkToFit=\"" + ((ShrinkToFit) ? "True" : "False") + "\" ");
			
			// Object and ObjectName are written only when a query is bound. GetKBObject is
			// resolved against the page's model, and ObjectName is written only when it resolves.
			if (Object != null)
			{
				KBObject targetObject = ((KBObjectReference)Object).GetKBObject(webFormPart.Model);
				
				keywordParts.Append("Object=\"" + Object.ToString() + "\" ");
				if (targetObject != null)
					keywordParts.Append("ObjectName=\"" + targetObject.Name + "\" ");
			}

			// The "&amp;" is the escaped form of "&", which marks the value as a reference to a
			// page variable rather than a literal. For example, with an InternalName of Sales, the
			// Axes attribute refers to the variable declared as Sales_Axes.
			keywordParts.AppendFormat("Axes=\"&amp;{0}\" ", GetVariableNameFromId("Axes"));
			keywordParts.AppendFormat("DragAndDropData=\"&amp;{0}\" ", GetVariableNameFromId("DragAndDropData"));
			keywordParts.AppendFormat("FilterChangedData=\"&amp;{0}\" ", GetVariableNameFromId("FilterChangedData"));
			keywordParts.AppendFormat("ItemClickData=\"&amp;{0}\" ", GetVariableNameFromId("ItemClickData"));
			keywordParts.AppendFormat("ItemCollapseData=\"&amp;{0}\" ", GetVariableNameFromId("ItemCollapseData"));
			keywordParts.AppendFormat("ItemDoubleClickData=\"&amp;{0}\" ", GetVariableNameFromId("ItemDoubleClickData"));
			keywordParts.AppendFormat("ItemExpandData=\"&amp;{0}\" ", GetVariableNameFromId("ItemExpandData"));
			keywordParts.AppendFormat("Parameters=\"&amp;{0}\" ", GetVariableNameFromId("Parameters"));

			keywordParts.Append("AllowChangeAxesOrder=\"" + ((AllowChangeAxesOrder) ? "True" : "False") + "\" ");
			keywordParts.Append("ExportHeaderHeight=\"" + ExportHeaderSize + "\" ");
			// ToString gives the enum member name, so the written value changes if a member of
			// XAxisLabelsEnum is renamed.
			keywordParts.Append("XAxisLabels=\"" + XAxisLabels.ToString() + "\" ");

			// Maps each chart type to display text. For example, StackedColumn3D becomes Stacked
			// column 3D, and Pie3D stays Pie3D. A value with no case writes no ChartType attribute
			// at all.
			switch (ChartType)
			{
				case ChartTypeEnum.Column:
					keywordParts.Append("ChartType=\"Column\" ");
					break;
				case ChartTypeEnum.Column3D:
					keywordParts.Append("ChartType=\"Column 3D\" ");
					break;
				case ChartTypeEnum.StackedColumn:
					keywordParts.Append("ChartType=\"Stacked column\" ");
					break;
				case ChartTypeEnum.StackedColumn3D:
					keywordParts.Append("ChartType=\"Stacked column 3D\" ");
					break;
				case ChartTypeEnum.Bar:
					keywordParts.Append("ChartType=\"Bar\" ");
					break;
				case ChartTypeEnum.StackedBar:
					keywordParts.Append("ChartType=\"Stacked bar\" ");
					break;
				case ChartTypeEnum.Area:
					keywordParts.Append("ChartType=\"Area\" ");
					break;
				case ChartTypeEnum.StackedArea:
					keywordParts.Append("ChartType=\"Stacked area\" ");
					break;
				case ChartTypeEnum.Line:
					keywordParts.Append("ChartType=\"Line\" ");
					break;
				case ChartTypeEnum.Timeline:
					keywordParts.Append("ChartType=\"Timeline\" ");
					break;
				case ChartTypeEnum.Pie:
					keywordParts.Append("ChartType=\"Pie\" ");
					break;
				case ChartTypeEnum.Pie3D:
					keywordParts.Append("ChartType=\"Pie3D\" ");
					break;
				case ChartTypeEnum.Doughnut:
					keywordParts.Append("ChartType=\"Doughnut\" ");
					break;
				case ChartTypeEnum.Funnel:
					keywordParts.Append("ChartType=\"Funnel\" ");
					break;
				case ChartTypeEnum.ColumnLine:
					// An XML reader decodes this value to Column & Line.
					keywordParts.Append("ChartType=\"Column &amp; Line\" ");
					break;
				case ChartTypeEnum.Column3DLine:
					keywordParts.Append("ChartType=\"Column 3D &amp; Line\" ");
					break;
			}

			// The markup uses display text, so OnlyFunctionTypeSelector becomes Indicators only
			// and BothSelectors becomes All. An unlisted value writes no ShowAxesSelectors.
			switch (AxesSelectors)
			{
				case AxesSelectorsEnum.BothSelectors:
					keywordParts.Append("ShowAxesSelectors=\"All\" ");
					break;
				case AxesSelectorsEnum.OnlyFunctionTypeSelector:
					keywordParts.Append("ShowAxesSelectors=\"Indicators only\" ");
					break;
				case AxesSelectorsEnum.NoneSelector:
					keywordParts.Append("ShowAxesSelectors=\"None\" ");
					break;
				case AxesSelectorsEnum.OnlyValuesSelector:
					keywordParts.Append("ShowAxesSelectors=\"Values only\" ");
					break;
			}

			// The attribute is named ShowDataLabelsIn. ColumnsArea gives Columns and RowsArea
			// gives Rows, and any other value leaves the attribute out.
			switch (ShowDataLabels)
			{
				case ShowDataLabelsEnum.ColumnsArea:
					keywordParts.Append("ShowDataLabelsIn=\"Columns\" ");
					break;
				case ShowDataLabelsEnum.RowsArea:
					keywordParts.Append("ShowDataLabelsIn=\"Rows\" ");
					break;
			}

			// Written after the switches. With Type set to PivotTable, the attribute reads
			// Type="PivotTable".
			keywordParts.Append("Type=\"" + Type.ToString() + "\" ");

			// Both renderer settings go through the markup mapper, so every value other than
			// AdobeFlashPlayer becomes JavaScript.
			keywordParts.AppendFormat("PreferredRendererForQueryViewerCharts=\"{0}\" ", GetValueForQueryRenderEnumHTML(this.PreferredRendererForQueryViewerCharts));
			keywordParts.AppendFormat("PreferredRendererForQueryViewerPivotsAndTables=\"{0}\" ", GetValueForQueryRenderEnumHTML(this.PreferredRendererForQueryViewerPivotsAndTables));

			return keywordParts.ToString();
		}

		// The dictionary's query reference is resolved against webFormPart.Model. The control
		// itself is emitted with the designer part's model, the name for the QueryViewer id and
		// the user control type QueryViewer.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			Dictionary<string, object> layoutProperties = GetQueryPropertiesAbstract(webFormPart);
			
			return WebLayoutHelper.UserControl(FormDesignerPart.Model, GetControlNameFromId("QueryViewer"), "QueryViewer", layoutProperties);
		}

		// Builds the key-to-value map for the abstract form and returns a new dictionary on each
		// call. Every key goes in through Dictionary.Add, which throws ArgumentException on a
		// duplicate, so each key may appear only once, including across the switch blocks below.
		// Most values are the same strings the markup uses, without XML escaping.
		private Dictionary<string, object> GetQueryPropertiesAbstract(WebFormPart webFormPart)
		{
			Dictionary<string, object> properties = new Dictionary<string, object>();
			properties.Add("Height", Height);
			properties.Add("Width", Width);
			properties.Add("FontFamily", FontFamily);
			properties.Add("FontSize", FontSize);
			properties.Add("FontColor", FontColor.Name);
			// An empty title or AutoRefreshGroup produces no key here, unlike the markup, which
			// always writes these attributes.
			if (!string.IsNullOrEmpty(xAxisTitle))
				properties.Add("XAxisTitle", xAxisTitle);
			if (!string.IsNullOrEmpty(yAxisTitle))
				properties.Add("YAxisTitle", yAxisTitle);
			if (!string.IsNullOrEmpty(AutoRefreshGroup))
				properties.Add("AutoRefreshGroup", AutoRefreshGroup);
			properties.Add("PageSize", PageSize);
			properties.Add("ExportHeader", ExportHeader);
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
			// Same renaming as the markup: the ExportHeaderSize property is stored under the key
			// ExportHeaderHeight.
			properties.Add("ExportHeaderHeight", ExportHeaderSize);
			
			// Same binding rule as the markup. The Object key is added whenever a reference is
			// set, and ObjectName is added only when the reference resolves in webFormPart.Model.
			if (Object != null)
			{
				KBObject targetObject = ((KBObjectReference)Object).GetKBObject(webFormPart.Model);

				properties.Add("Object", Object.ToString());
				if (targetObject != null)
					properties.Add("ObjectName", targetObject.Name);
			}

			// A plain & prefixes the variable name here because the value is not yet XML text. The
			// markup writes the same reference with &amp;.
			properties.Add("Axes", string.Format("&{0}", GetVariableNameFromId("Axes")));
			properties.Add("DragAndDropData", string.Format("&{0}", GetVariableNameFromId("DragAndDropData")));
			properties.Add("FilterChangedData", string.Format("&{0}", GetVariableNameFromId("FilterChangedData")));
			properties.Add("ItemClickData", string.Format("&{0}", GetVariableNameFromId("ItemClickData")));
			properties.Add("ItemCollapseData", string.Format("&{0}", GetVariableNameFromId("ItemCollapseData")));
			properties.Add("ItemDoubleClickData", string.Format("&{0}", GetVariableNameFromId("ItemDoubleClickData")));
			properties.Add("ItemExpandData", string.Format("&{0}", GetVariableNameFromId("ItemExpandData")));
			properties.Add("Parameters", string.Format("&{0}", GetVariableNameFromId("Parameters")));
			// Renderer values use the abstract mapper: flash for AdobeFlashPlayer, htmlandjs for
			// anything else.
			properties.Add("PreferredRendererForQueryViewerCharts", GetValueForQueryRenderEnumAbstract(this.PreferredRendererForQueryViewerCharts));
			properties.Add("PreferredRendererForQueryViewerPivotsAndTables", GetValueForQueryRenderEnumAbstract(this.PreferredRendererForQueryViewerPivotsAndTables));
			properties.Add("XAxisLabels", XAxisLabels.ToString());

			// A ChartType value with no case adds no key, as in the markup. For example,
			// StackedArea gives StackedArea here and Stacked area in the markup.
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
					// Unlike the other abstract chart names, which use compact names such as
					// "Column3D", these two keep the spaces of the markup writer, with a plain
					// "&" since dictionary values are escaped on output.
					properties.Add("ChartType", "Column & Line");
					break;
				case ChartTypeEnum.Column3DLine:
					properties.Add("ChartType", "Column 3D & Line");
					break;
			}
			
			// Abstract selector values are the enum member names themselves. For example,
			// NoneSelector stays NoneSelector here, where the markup writes None.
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

			// Same Columns and Rows text as the markup. Values other than ColumnsArea and RowsArea
			// add no key.
			switch (ShowDataLabels)
			{
				case ShowDataLabelsEnum.ColumnsArea:
					properties.Add("ShowDataLabelsIn", "Columns");
					break;
				case ShowDataLabelsEnum.RowsArea:
					properties.Add("ShowDataLabelsIn", "Rows");
					break;
			}
			
			// Type goes in last. Since the dictionary is created fresh on each call, a caller can
			// change it without touching the node's properties.
			properties.Add("Type", Type.ToString());

			return properties;
		}

		// AdobeFlashPlayer maps to flash, and every other member of QueryRenderEnum maps to
		// htmlandjs.
		private string GetValueForQueryRenderEnumAbstract(QueryRenderEnum render)
		{
			return render == QueryRenderEnum.AdobeFlashPlayer ? "flash" : "htmlandjs";
		}

		// Markup counterpart of the abstract mapper. AdobeFlashPlayer keeps its name, and every
		// other value becomes JavaScript.
		private string GetValueForQueryRenderEnumHTML(QueryRenderEnum render)
		{
			return render == QueryRenderEnum.AdobeFlashPlayer ? "AdobeFlashPlayer" : "JavaScript";
		}
		
		// Declares the ten variables named in the class's VariableDef list, each tagged with its
		// VariableDef id. As an iterator, the method builds nothing until the caller enumerates
		// it. Each step constructs a new Variable with the web panel's Variables collection,
		// parses its data type by name against the panel's model and yields it before the next one
		// is built.
		IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varParts)
		{
			// Expects varParts to belong to a WebPanel, whose Variables collection and Model serve
			// every variable below.
			WebPanel webPanel = varParts.KBObject as WebPanel;
			
			Variable variable = new Variable(webPanel.Variables);
			Jalnora.Genexus.Common.Types.DataType.ParseInto(webPanel.Model, "QueryViewerDragAndDropData", variable);
			// The second argument is the id the generators pass to GetVariableNameFromId, so the
			// two must stay in step.
			yield return new FormVariable(variable, "DragAndDropData");

			variable = new Variable(webPanel.Variables);
			Jalnora.Genexus.Common.Types.DataType.ParseInto(webPanel.Model, "QueryViewerItemExpandData", variable);
			yield return new FormVariable(variable, "ItemExpandData");

			variable = new Variable(webPanel.Variables);
			Jalnora.Genexus.Common.Types.DataType.ParseInto(webPanel.Model, "QueryViewerItemCollapseData", variable);
			yield return new FormVariable(variable, "ItemCollapseData");

			variable = new Variable(webPanel.Variables);
			Jalnora.Genexus.Common.Types.DataType.ParseInto(webPanel.Model, "QueryViewerFilterChangedData", variable);
			yield return new FormVariable(variable, "FilterChangedData");

			variable = new Variable(webPanel.Variables);
			Jalnora.Genexus.Common.Types.DataType.ParseInto(webPanel.Model, "QueryViewerItemClickData", variable);
			yield return new FormVariable(variable, "ItemClickData");

			variable = new Variable(webPanel.Variables);
			Jalnora.Genexus.Common.Types.DataType.ParseInto(webPanel.Model, "QueryViewerItemDoubleClickData", variable);
			yield return new FormVariable(variable, "ItemDoubleClickData");

			variable = new Variable(webPanel.Variables);
			Jalnora.Genexus.Common.Types.DataType.ParseInto(webPanel.Model, "QueryViewerAxes", variable);
			yield return new FormVariable(variable, "Axes");

			variable = new Variable(webPanel.Variables);
			Jalnora.Genexus.Common.Types.DataType.ParseInto(webPanel.Model, "QueryViewerAxes.Axis", variable);
			yield return new FormVariable(variable, "Axis");

			variable = new Variable(webPanel.Variables);
			Jalnora.Genexus.Common.Types.DataType.ParseInto(webPanel.Model, "QueryViewerParameters", variable);
			yield return new FormVariable(variable, "Parameters");

			variable = new Variable(webPanel.Variables);
			Jalnora.Genexus.Common.Types.DataType.ParseInto(webPanel.Model, "QueryViewerParameters.Parameter", variable);
			yield return new FormVariable(variable, "Parameter");
		}

		// Hides only ChartType, and only while Type is PivotTable or Table. Every other property,
		// and ChartType under any other Type, stays visible. Type is read from the passed property
		// bag, not from this node's Type property.
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			// For example, with Type set to Table the first test fails and the second holds, so
			// false is returned for ChartType.
			if ((propertyName == "ChartType") && ((propertyBag.GetPropertyValue<TypeEnum>("Type") == TypeEnum.PivotTable) || (propertyBag.GetPropertyValue<TypeEnum>("Type") == TypeEnum.Table)))  
				 return false;
			return true;
		}

		// Returns a fixed id that does not depend on the node's state.
		public override int GetHelpPageId()
		{
			return 20183;
		}
	}
}
