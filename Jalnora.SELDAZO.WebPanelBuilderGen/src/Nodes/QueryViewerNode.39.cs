/*
 * Defines a web panel designer node for a query viewer control and turns its settings into three
 * outputs. Every setting is stored in the base node's property bag under its own property name
 * through GetPropertyValue and SetPropertyValue. GetWebForm writes the settings as attributes of a
 * self-closing gxQueryViewer element, and GetAbstractWebForm passes them as a dictionary to
 * WebLayoutHelper.UserControl. The two paths spell some values differently. GetVariables declares
 * the typed data variables that both paths then reference by name, using the ids from the
 * VariableDef attributes. IsVisibleProperty hides ChartType while Type is a pivot table or a
 * table.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Core.UI.Forms;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Resolvers;
using Artech.GXplorer.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("QueryViewer", false, "LanviRa.Resources.Icons, QueryViewer", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	[ControlDef("QueryViewer", ControlType_Enum.On, ControlVisibilityType_Enum.AlwaysVisible, "QueryViewer_{InternalName}", false)]
	[VariableDef("Axes", VariableVisibilityType_Enum.On, "{InternalName}_Axes", false)]
	[VariableDef("Axis", VariableVisibilityType_Enum.On, "{InternalName}_Axis", false)]
	[VariableDef("DragAndDropData", VariableVisibilityType_Enum.On, "{InternalName}_DragAndDropData", false)]
	[VariableDef("FilterChangedData", VariableVisibilityType_Enum.On, "{InternalName}_FilterChangedData", false)]
	[VariableDef("ItemClickData", VariableVisibilityType_Enum.On, "{InternalName}_ItemClickData", false)]
	[VariableDef("ItemCollapseData", VariableVisibilityType_Enum.On, "{InternalName}_ItemCollapseData", false)]
	[VariableDef("ItemDoubleClickData", VariableVisibilityType_Enum.On, "{InternalName}_ItemDoubleClickData", false)]
	[VariableDef("ItemExpandData", VariableVisibilityType_Enum.On, "{InternalName}_ItemExpandData", false)]
	[VariableDef("Parameters", VariableVisibilityType_Enum.On, "{InternalName}_Parameters", false)]
	[VariableDef("Parameter", VariableVisibilityType_Enum.On, "{InternalName}_Parameter", false)]
	public partial class QueryViewerNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, INodeIsVisibleProperty
	{
		#region Properties
		/// <summary>
		/// Falls back to the base caption when InternalName is null or empty, so an unnamed node
		/// still shows a caption.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				return (string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName);
			}
		}

		#region User Interface:General

		/// <summary>
		/// The markup path always writes this value, even as AutoRefreshGroup="". The abstract path
		/// leaves the entry out when it is null or empty.
		/// </summary>
		[NodePropertyDefinition()]
		[DefaultValue("")]
		[Category("General")]
		public string AutoRefreshGroup
		{
			get { return GetPropertyValue<string>("AutoRefreshGroup"); }
			set { SetPropertyValue("AutoRefreshGroup", value); }
		}

		/// <summary>
		/// The reference is restricted to query objects. Null means no query is bound, and both
		/// output paths then skip the Object and ObjectName entries.
		/// </summary>
		[Category("Data Bindings")]
		[NodePropertyDefinition()]
		[DefaultValue("")]
		[KBObjectReferenceSettings(typeof(QueryObject))]
		public KBObjectReference Object
		{
			get { return GetPropertyValue<KBObjectReference>("Object"); }
			set { SetPropertyValue("Object", value); }
		}

		/// <summary>
		/// Written to both outputs as the literal text "True" or "False".
		/// </summary>
		[Category("Data Bindings")]
		[NodePropertyDefinition()]
		[DefaultValue("false")]
		public bool UseCache
		{
			get { return GetPropertyValue<bool>("UseCache"); }
			set { SetPropertyValue("UseCache", value); }
		}

		#endregion



		#region User Interface:Appearance

		/// <summary>
		/// Default false. Both outputs write it as "True" or "False".
		/// </summary>
		[NodePropertyDefinition()]
		[DefaultValue("false")]
		[Category("Appearance")]
		public bool ShrinkToFit
		{
			get { return GetPropertyValue<bool>("ShrinkToFit"); }
			set { SetPropertyValue("ShrinkToFit", value); }
		}

		[NodePropertyDefinition()]
		[DefaultValue("false")]
		[Category("Appearance")]
		public bool AutoResize
		{
			get { return GetPropertyValue<bool>("AutoResize"); }
			set { SetPropertyValue("AutoResize", value); }
		}

		/// <summary>
		/// Kept as text checked by MeasureValidResolver and copied into both outputs unchanged, so
		/// a value such as "580" reaches the control exactly as entered.
		/// </summary>
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[DefaultValue("580")]
		[Category("Appearance")]
		public string Width
		{
			get { return GetPropertyValue<string>("Width"); }
			set { SetPropertyValue("Width", value); }
		}

		/// <summary>
		/// Same handling as Width: validated text with a default of "470", written verbatim.
		/// </summary>
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[DefaultValue("470")]
		[Category("Appearance")]
		public string Height
		{
			get { return GetPropertyValue<string>("Height"); }
			set { SetPropertyValue("Height", value); }
		}

		/// <summary>
		/// Default false. Both paths write it as "True" or "False".
		/// </summary>
		[NodePropertyDefinition()]
		[DefaultValue("false")]
		[Category("Appearance")]
		public bool HideMeasuresPropertiesBox
		{
			get { return GetPropertyValue<bool>("HideMeasuresPropertiesBox"); }
			set { SetPropertyValue("HideMeasuresPropertiesBox", value); }
		}

		/// <summary>
		/// This property has no DefaultValue attribute. Its four members are written with different
		/// spellings by the two outputs, for example BothSelectors becomes "All" in markup and
		/// "BothSelectors" in the dictionary.
		/// </summary>
		[NodePropertyDefinition()]
		[Category("Appearance")]
		public AxesSelectorsEnum AxesSelectors
		{
			get { return GetPropertyValue<AxesSelectorsEnum>("AxesSelectors"); }
			set { SetPropertyValue("AxesSelectors", value); }
		}

		/// <summary>
		/// Default false. Both outputs write it as "True" or "False".
		/// </summary>
		[NodePropertyDefinition()]
		[DefaultValue("false")]
		[Category("Appearance")]
		public bool DisableExpandCollapse
		{
			get { return GetPropertyValue<bool>("DisableExpandCollapse"); }
			set { SetPropertyValue("DisableExpandCollapse", value); }
		}

		/// <summary>
		/// Written after the variable references in the markup path, but with the other flags in
		/// the dictionary path. Attribute order is the only difference.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue("false")]
		[Category("Appearance")]
		public bool AllowChangeAxesOrder
		{
			get { return GetPropertyValue<bool>("AllowChangeAxesOrder"); }
			set { SetPropertyValue("AllowChangeAxesOrder", value); }
		}

		/// <summary>
		/// Default false. Both outputs write it as "True" or "False".
		/// </summary>
		[NodePropertyDefinition()]
		[DefaultValue("false")]
		[Category("Appearance")]
		public bool DisableColumnSort
		{
			get { return GetPropertyValue<bool>("DisableColumnSort"); }
			set { SetPropertyValue("DisableColumnSort", value); }
		}
	
		#endregion


		#region User Interface:Appearance/Font

		/// <summary>
		/// Written verbatim in both paths, default "Verdana".
		/// </summary>
		[NodePropertyDefinition()]
		[DefaultValue("Verdana")]
		[Category("Appearance/Font")]
		public string FontFamily
		{
			get { return GetPropertyValue<string>("FontFamily"); }
			set { SetPropertyValue("FontFamily", value); }
		}

		/// <summary>
		/// Text validated by MeasureValidResolver, like Width, and written verbatim with a default
		/// of "11".
		/// </summary>
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[DefaultValue("11")]
		[Category("Appearance/Font")]
		public string FontSize
		{
			get { return GetPropertyValue<string>("FontSize"); }
			set { SetPropertyValue("FontSize", value); }
		}

		/// <summary>
		/// Both outputs write Color.Name. A known color such as Black gives "Black", while a color
		/// built from ARGB values gives its hex form instead of a word.
		/// </summary>
		[NodePropertyDefinition()]
		[DefaultValue("Black")]
		[Category("Appearance/Font")]
		public System.Drawing.Color FontColor
		{
			get { return GetPropertyValue<System.Drawing.Color>("FontColor"); }
			set { SetPropertyValue("FontColor", value); }
		}
		#endregion



		#region User Interface:Export

		/// <summary>
		/// Added to both outputs even when empty.
		/// </summary>
		[NodePropertyDefinition()]
		[DefaultValue("")]
		[Category("Export")]
		public string ExportHeader
		{
			get { return GetPropertyValue<string>("ExportHeader"); }
			set { SetPropertyValue("ExportHeader", value); }
		}

		/// <summary>
		/// Both outputs write this value under the name ExportHeaderHeight, not ExportHeaderSize.
		/// </summary>
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[DefaultValue("0")]
		[Category("Export")]
		public string ExportHeaderSize
		{
			get { return GetPropertyValue<string>("ExportHeaderSize"); }
			set { SetPropertyValue("ExportHeaderSize", value); }
		}

		/// <summary>
		/// Each export flag defaults to true and is written as "True" or "False" in both outputs.
		/// </summary>
		[NodePropertyDefinition()]
		[DefaultValue(true)]
		[Category("Export")]
		public bool ExportToXML
		{
			get { return GetPropertyValue<bool>("ExportToXML"); }
			set { SetPropertyValue("ExportToXML", value); }
		}

		[NodePropertyDefinition()]
		[DefaultValue(true)]
		[Category("Export")]
		public bool ExportToHTML
		{
			get { return GetPropertyValue<bool>("ExportToHTML"); }
			set { SetPropertyValue("ExportToHTML", value); }
		}

		[NodePropertyDefinition()]
		[DefaultValue(true)]
		[Category("Export")]
		public bool ExportToXLS
		{
			get { return GetPropertyValue<bool>("ExportToXLS"); }
			set { SetPropertyValue("ExportToXLS", value); }
		}

		[NodePropertyDefinition()]
		[DefaultValue(true)]
		[Category("Export")]
		public bool ExportToXLSX
		{
			get { return GetPropertyValue<bool>("ExportToXLSX"); }
			set { SetPropertyValue("ExportToXLSX", value); }
		}

		[NodePropertyDefinition()]
		[DefaultValue(true)]
		[Category("Export")]
		public bool ExportToPDF
		{
			get { return GetPropertyValue<bool>("ExportToPDF"); }
			set { SetPropertyValue("ExportToPDF", value); }
		}
		#endregion



		#region User Interface:Output
			
		/// <summary>
		/// Written through ToString, so the attribute carries the enum member name.
		/// IsVisibleProperty checks this value to decide whether ChartType is shown.
		/// </summary>
		[NodePropertyDefinition()]
		[Category("Output")]
		public TypeEnum Type
		{
			get { return GetPropertyValue<TypeEnum>("Type"); }
			set { SetPropertyValue("Type", value); }
		}

		/// <summary>
		/// The resolver attribute ties this property's visibility to changes of Type. The rule
		/// itself is in IsVisibleProperty, which hides ChartType for PivotTable and Table.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange:Type")]
		[NodePropertyDefinition()]
		[Category("Output")]
		public ChartTypeEnum ChartType
		{
			get { return GetPropertyValue<ChartTypeEnum>("ChartType"); }
			set { SetPropertyValue("ChartType", value); }
		}

		/// <summary>
		/// The property name starts in lower case, but both outputs write it as XAxisTitle. The
		/// markup path writes it even when empty, while the dictionary path leaves it out.
		/// </summary>
		[NodePropertyDefinition()]
		[Category("Output")]
		public string xAxisTitle
		{
			get { return GetPropertyValue<string>("xAxisTitle"); }
			set { SetPropertyValue("xAxisTitle", value); }
		}

		/// <summary>
		/// Same handling as xAxisTitle, written as YAxisTitle.
		/// </summary>
		[NodePropertyDefinition()]
		[Category("Output")]
		public string yAxisTitle
		{
			get { return GetPropertyValue<string>("yAxisTitle"); }
			set { SetPropertyValue("yAxisTitle", value); }
		}

		/// <summary>
		/// Each output path maps this value through its own helper. AdobeFlashPlayer is the only
		/// member that is named there, and every other value takes the default branch.
		/// </summary>
		[NodePropertyDefinition()]
		[Category("Output")]
		public QueryRenderEnum PreferredRendererForQueryViewerCharts
		{
			get { return GetPropertyValue<QueryRenderEnum>("PreferredRendererForQueryViewerCharts"); }
			set { SetPropertyValue("PreferredRendererForQueryViewerCharts", value); }
		}

		[NodePropertyDefinition()]
		[Category("Output")]
		public QueryRenderEnum PreferredRendererForQueryViewerPivotsAndTables
		{
			get { return GetPropertyValue<QueryRenderEnum>("PreferredRendererForQueryViewerPivotsAndTables"); }
			set { SetPropertyValue("PreferredRendererForQueryViewerPivotsAndTables", value); }
		}

		/// <summary>
		/// Default true, written as "True" or "False".
		/// </summary>
		[NodePropertyDefinition()]
		[DefaultValue(true)]
		[Category("Output")]
		public bool Paging
		{
			get { return GetPropertyValue<bool>("Paging"); }
			set { SetPropertyValue("Paging", value); }
		}

		/// <summary>
		/// Kept as validated text with a default of "10" and written verbatim, even when Paging is
		/// false.
		/// </summary>
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[DefaultValue("10")]
		[Category("Output")]
		public string PageSize
		{
			get { return GetPropertyValue<string>("PageSize"); }
			set { SetPropertyValue("PageSize", value); }
		}

		/// <summary>
		/// Both outputs write the enum member name from ToString.
		/// </summary>
		[NodePropertyDefinition()]
		[Category("Output")]
		public XAxisLabelsEnum XAxisLabels
		{
			get { return GetPropertyValue<XAxisLabelsEnum>("XAxisLabels"); }
			set { SetPropertyValue("XAxisLabels", value); }
		}

		[NodePropertyDefinition()]
		[DefaultValue(true)]
		[Category("Output")]
		public bool ShowValues
		{
			get { return GetPropertyValue<bool>("ShowValues"); }
			set { SetPropertyValue("ShowValues", value); }
		}

		/// <summary>
		/// Only ColumnsArea and RowsArea produce a ShowDataLabelsIn entry. Any other value writes
		/// nothing in either output.
		/// </summary>
		[NodePropertyDefinition()]
		[Category("Output")]
		public ShowDataLabelsEnum ShowDataLabels
		{
			get { return GetPropertyValue<ShowDataLabelsEnum>("ShowDataLabels"); }
			set { SetPropertyValue("ShowDataLabels", value); }
		}

		/// <summary>
		/// This property sits in the State management category, although it is grouped with the
		/// Output properties here. It defaults to true.
		/// </summary>
		[NodePropertyDefinition()]
		[DefaultValue(true)]
		[Category("State management")]
		public bool RememberLayout
		{
			get { return GetPropertyValue<bool>("RememberLayout"); }
			set { SetPropertyValue("RememberLayout", value); }
		}
		#endregion


		
		#endregion

		#region Methods

		#region IWebFormGenerator
		/// <summary>
		/// The attribute string already ends with a space, so the result has the form
		/// `&lt;gxQueryViewer ControlName="..." ... /&gt;`. Property values are inserted into the
		/// attribute quotes as they are.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			return string.Format("<gxQueryViewer {0} />", GetUserControlProperties(webFormPart));
		}
		
		/// <summary>
		/// Builds the attribute list in a fixed order. Each entry has the form Name="value"
		/// followed by one space. Unlike the dictionary path, the titles, AutoRefreshGroup and
		/// ExportHeader are always written here, even when empty.
		/// </summary>
		private string GetUserControlProperties(WebFormPart webFormPart)
		{
			StringBuilder stb = new StringBuilder();
			// The id "QueryViewer" matches the first argument of the ControlDef attribute on this
			// class, so the name returned is the one declared there.
			stb.AppendFormat("ControlName=\"{0}\" ", GetControlNameFromId("QueryViewer"));
			stb.AppendFormat("Height=\"{0}\" ", this.Height);
			stb.AppendFormat("Width=\"{0}\" ", this.Width);
			stb.AppendFormat("FontFamily=\"{0}\" ", FontFamily);
			stb.AppendFormat("FontSize=\"{0}\" ", this.FontSize);
			// The Name of a known color, for example "Black".
			stb.AppendFormat("FontColor=\"{0}\" ", this.FontColor.Name);
			stb.AppendFormat("XAxisTitle=\"{0}\" ", xAxisTitle);
			stb.AppendFormat("YAxisTitle=\"{0}\" ", this.yAxisTitle);
			stb.AppendFormat("AutoRefreshGroup=\"{0}\" ", this.AutoRefreshGroup);
			stb.AppendFormat("PageSize=\"{0}\" ", this.PageSize);
			// Written even when empty, giving ExportHeader="".
			stb.AppendFormat("ExportHeader=\"{0}\" ", ExportHeader);
			stb.AppendFormat("HideMeasuresPropertiesBox=\"{0}\" ", (this.HideMeasuresPropertiesBox) ? "True" : "False");
			stb.AppendFormat("ExportToPDF=\"{0}\" ", (this.ExportToPDF) ? "True" : "False");
			stb.AppendFormat("UseCache=\"{0}\" ", this.UseCache ? "True" : "False");
			stb.AppendFormat("RememberLayout=\"{0}\" ", (this.RememberLayout) ? "True" : "False");
			stb.AppendFormat("DisableExpandCollapse=\"{0}\" ", (this.DisableExpandCollapse) ? "True" : "False");
			stb.AppendFormat("DisableColumnSort=\"{0}\" ", (this.DisableColumnSort) ? "True" : "False");
			stb.AppendFormat("ShowValues=\"{0}\" ", (this.ShowValues) ? "True" : "False");
			stb.AppendFormat("AutoResize=\"{0}\" ", (this.AutoResize) ? "True" : "False");
			stb.AppendFormat("Paging=\"{0}\" ", (this.Paging) ? "True" : "False");
			stb.AppendFormat("ExportToXML=\"{0}\" ", (this.ExportToXML) ? "True" : "False");
			stb.AppendFormat("ExportToHTML=\"{0}\" ", (this.ExportToHTML) ? "True" : "False");
			stb.AppendFormat("ExportToXLS=\"{0}\" ", (this.ExportToXLS) ? "True" : "False");
			stb.AppendFormat("ExportToXLSX=\"{0}\" ", (this.ExportToXLSX) ? "True" : "False");
			stb.AppendFormat("ShrinkToFit=\"{0}\" ", (this.ShrinkToFit) ? "True" : "False");

			// Object and ObjectName are written only when a query is bound. ObjectName is left out
			// when the reference no longer resolves in webFormPart.Model.
			if (Object != null)
			{
				KBObject obj = Object.GetKBObject(webFormPart.Model);
				// Object comes from the reference's own ToString. ObjectName, written next, comes
				// from the resolved KBObject.
				stb.AppendFormat("Object=\"{0}\" ", Object.ToString());
				if (obj != null)
					stb.AppendFormat("ObjectName=\"{0}\" ", obj.Name);
			}

			// Each data variable is referenced as "&" plus its name, escaped as "&amp;" inside the
			// attribute. Axis and Parameter are declared as variables but never bound here. Only
			// the collection variables Axes and Parameters reach the control.
			stb.AppendFormat("Axes=\"&amp;{0}\" ", GetVariableNameFromId("Axes"));
			stb.AppendFormat("DragAndDropData=\"&amp;{0}\" ", GetVariableNameFromId("DragAndDropData"));
			stb.AppendFormat("FilterChangedData=\"&amp;{0}\" ", GetVariableNameFromId("FilterChangedData"));
			stb.AppendFormat("ItemClickData=\"&amp;{0}\" ", GetVariableNameFromId("ItemClickData"));
			stb.AppendFormat("ItemCollapseData=\"&amp;{0}\" ", GetVariableNameFromId("ItemCollapseData"));
			stb.AppendFormat("ItemDoubleClickData=\"&amp;{0}\" ", GetVariableNameFromId("ItemDoubleClickData"));
			stb.AppendFormat("ItemExpandData=\"&amp;{0}\" ", GetVariableNameFromId("ItemExpandData"));
			stb.AppendFormat("Parameters=\"&amp;{0}\" ", GetVariableNameFromId("Parameters"));
			stb.AppendFormat("AllowChangeAxesOrder=\"{0}\" ", (this.AllowChangeAxesOrder) ? "True" : "False");
			// The attribute name differs from the property name.
			stb.AppendFormat("ExportHeaderHeight=\"{0}\" ", ExportHeaderSize);
			// The enum member name is written unchanged, with no spelling table like the one used
			// for ChartType.
			stb.AppendFormat("XAxisLabels=\"{0}\" ", this.XAxisLabels.ToString());

			// Each markup spelling has spaces and escaped ampersands, for example "Stacked column
			// 3D" or "Column &amp; Line". A ChartType value with no case writes no ChartType
			// attribute at all. The same applies to the AxesSelectors and ShowDataLabels switches
			// below.
			switch (ChartType)
			{
				case ChartTypeEnum.Line:
					stb.Append("ChartType=\"Line\" ");
					break;
				case ChartTypeEnum.StackedBar:
					stb.Append("ChartType=\"Stacked bar\" ");
					break;
				case ChartTypeEnum.ColumnLine:
					stb.Append("ChartType=\"Column &amp; Line\" ");
					break;
				case ChartTypeEnum.StackedArea:
					stb.Append("ChartType=\"Stacked area\" ");
					break;
				case ChartTypeEnum.StackedColumn3D:
					stb.Append("ChartType=\"Stacked column 3D\" ");
					break;
				case ChartTypeEnum.Area:
					stb.Append("ChartType=\"Area\" ");
					break;
				case ChartTypeEnum.Timeline:
					stb.Append("ChartType=\"Timeline\" ");
					break;
				case ChartTypeEnum.Column:
					stb.Append("ChartType=\"Column\" ");
					break;
				case ChartTypeEnum.Doughnut:
					stb.Append("ChartType=\"Doughnut\" ");
					break;
				case ChartTypeEnum.Pie:
					stb.Append("ChartType=\"Pie\" ");
					break;
				case ChartTypeEnum.Bar:
					stb.Append("ChartType=\"Bar\" ");
					break;
				case ChartTypeEnum.Pie3D:
					stb.Append("ChartType=\"Pie3D\" ");
					break;
				case ChartTypeEnum.Column3DLine:
					stb.Append("ChartType=\"Column 3D &amp; Line\" ");
					break;
				case ChartTypeEnum.Column3D:
					stb.Append("ChartType=\"Column 3D\" ");
					break;
				case ChartTypeEnum.StackedColumn:
					stb.Append("ChartType=\"Stacked column\" ");
					break;
				case ChartTypeEnum.Funnel:
					stb.Append("ChartType=\"Funnel\" ");
					break;
            }

			// The markup spellings differ from the member names. OnlyValuesSelector becomes
			// "Values only", OnlyFunctionTypeSelector becomes "Indicators only", BothSelectors
			// becomes "All" and NoneSelector becomes "None".
			switch (AxesSelectors)
			{
				case AxesSelectorsEnum.OnlyValuesSelector:
					stb.Append("ShowAxesSelectors=\"Values only\" ");
					break;
				case AxesSelectorsEnum.OnlyFunctionTypeSelector:
					stb.Append("ShowAxesSelectors=\"Indicators only\" ");
					break;
				case AxesSelectorsEnum.BothSelectors:
					stb.Append("ShowAxesSelectors=\"All\" ");
					break;
				case AxesSelectorsEnum.NoneSelector:
					stb.Append("ShowAxesSelectors=\"None\" ");
					break;
			}
								
			// Both handled values map to the same words, "Columns" and "Rows", in the dictionary
			// path as well.
			switch (ShowDataLabels)
			{
				case ShowDataLabelsEnum.ColumnsArea:
					stb.Append("ShowDataLabelsIn=\"Columns\" ");
					break;
				case ShowDataLabelsEnum.RowsArea:
					stb.Append("ShowDataLabelsIn=\"Rows\" ");
					break;
			}

			// Type is written unconditionally after the optional switch entries, as its enum
			// member name.
			stb.AppendFormat("Type=\"{0}\" ", Type.ToString());
			// AdobeFlashPlayer maps to "AdobeFlashPlayer". Every other value, including an unset
			// default, maps to "JavaScript".
			stb.AppendFormat("PreferredRendererForQueryViewerCharts=\"{0}\" ", GetValueForQueryRenderEnumHTML(PreferredRendererForQueryViewerCharts));
			stb.AppendFormat("PreferredRendererForQueryViewerPivotsAndTables=\"{0}\" ", GetValueForQueryRenderEnumHTML(PreferredRendererForQueryViewerPivotsAndTables));
						
			return stb.ToString();
		}
		#endregion

		#region IAbstractWebFormGenerator
		/// <summary>
		/// The property dictionary holds no control name. The name goes to the helper as a separate
		/// argument, together with the model taken from FormDesignerPart, while Object inside the
		/// dictionary is resolved against webFormPart.Model.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			Dictionary<string, object> dictionaryProperties = GetQueryPropertiesAbstract(webFormPart);
			
			return WebLayoutHelper.UserControl((KBModel)FormDesignerPart.Model, (string)GetControlNameFromId("QueryViewer"), "QueryViewer", dictionaryProperties);
		}

		/// <summary>
		/// Builds the dictionary with Add, which throws on a duplicate key. Each key must therefore
		/// be added at most once per call; each switch below adds at most one entry. Every value
		/// stored here is a string, even though the dictionary is typed to object.
		/// </summary>
		private Dictionary<string, object> GetQueryPropertiesAbstract(WebFormPart webFormPart)
		{
			Dictionary<string, object> properties = new Dictionary<string, object>();
			properties.Add("Height", Height);
			properties.Add("Width", Width);
			properties.Add("FontFamily", FontFamily);
			properties.Add("FontSize", FontSize);
			properties.Add("FontColor", FontColor.Name);
			// Empty titles are left out here, while the markup path writes them as "".
			if (!string.IsNullOrEmpty(xAxisTitle))
				properties.Add("XAxisTitle", xAxisTitle);
			if (!string.IsNullOrEmpty(yAxisTitle))
				properties.Add("YAxisTitle", yAxisTitle);
			if (!string.IsNullOrEmpty(AutoRefreshGroup))
				properties.Add("AutoRefreshGroup", AutoRefreshGroup);
			// PageSize and ExportHeader are added unconditionally, even when empty.
			properties.Add("PageSize", PageSize);
			properties.Add("ExportHeader", ExportHeader);
			properties.Add("HideMeasuresPropertiesBox", (this.HideMeasuresPropertiesBox) ? "True" : "False");
			properties.Add("ExportToPDF", (this.ExportToPDF) ? "True" : "False");
			properties.Add("UseCache", (this.UseCache) ? "True" : "False");
			properties.Add("RememberLayout", (this.RememberLayout) ? "True" : "False");
			properties.Add("DisableExpandCollapse", (this.DisableExpandCollapse) ? "True" : "False");
			properties.Add("DisableColumnSort", (this.DisableColumnSort) ? "True" : "False");
			properties.Add("ShowValues", (this.ShowValues) ? "True" : "False");
			properties.Add("AutoResize", (this.AutoResize) ? "True" : "False");
			properties.Add("Paging", (this.Paging) ? "True" : "False");
			properties.Add("ExportToXML", (this.ExportToXML) ? "True" : "False");
			properties.Add("ExportToHTML", (this.ExportToHTML) ? "True" : "False");
			properties.Add("ExportToXLS", (this.ExportToXLS) ? "True" : "False");
			properties.Add("ExportToXLSX", (this.ExportToXLSX) ? "True" : "False");
			properties.Add("ShrinkToFit", (this.ShrinkToFit) ? "True" : "False");
			properties.Add("AllowChangeAxesOrder", (this.AllowChangeAxesOrder) ? "True" : "False");
			// Uses the same renamed key as the markup path.
			properties.Add("ExportHeaderHeight", ExportHeaderSize);
			
			if (Object != null)
			{
				// Same rule as the markup path: no Object or ObjectName entries without a binding,
				// and no ObjectName entry for an unresolved reference.
				KBObject obj = Object.GetKBObject(webFormPart.Model);
				properties.Add("Object", Object.ToString());
				if (obj != null)
					properties.Add("ObjectName", obj.Name);
			}

			// This path uses a bare "&" because the helper receives raw values. The markup path
			// writes "&amp;" itself, because it concatenates straight into attribute text.
			properties.Add("Axes", string.Format("&{0}", GetVariableNameFromId("Axes")));
			properties.Add("DragAndDropData", string.Format("&{0}", GetVariableNameFromId("DragAndDropData")));
			properties.Add("FilterChangedData", string.Format("&{0}", GetVariableNameFromId("FilterChangedData")));
			properties.Add("ItemClickData", string.Format("&{0}", GetVariableNameFromId("ItemClickData")));
			properties.Add("ItemCollapseData", string.Format("&{0}", GetVariableNameFromId("ItemCollapseData")));
			properties.Add("ItemDoubleClickData", string.Format("&{0}", GetVariableNameFromId("ItemDoubleClickData")));
			properties.Add("ItemExpandData", string.Format("&{0}", GetVariableNameFromId("ItemExpandData")));
			properties.Add("Parameters", string.Format("&{0}", GetVariableNameFromId("Parameters")));
			// These values use a different vocabulary from the markup path: "flash" or
			// "htmlandjs".
			properties.Add("PreferredRendererForQueryViewerCharts", GetValueForQueryRenderEnumAbstract(PreferredRendererForQueryViewerCharts));
			properties.Add("PreferredRendererForQueryViewerPivotsAndTables", GetValueForQueryRenderEnumAbstract(PreferredRendererForQueryViewerPivotsAndTables));
			// The member name from ToString, the same value the markup path writes.
			properties.Add("XAxisLabels", this.XAxisLabels.ToString());

			// Every string in this switch equals the enum member's own name, so for these sixteen
			// members the result matches ChartType.ToString(). Unlike ToString, any other value
			// adds no ChartType entry at all.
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
					// These two entries use compact names, like the other ChartType values here
					// such as "StackedColumn".
					properties.Add("ChartType", "ColumnLine");
					break;
				case ChartTypeEnum.Column3DLine:
					properties.Add("ChartType", "Column3DLine");
					break;
			}

			// As with ChartType, each entry here is the enum member name itself, not the markup
			// wording such as "Values only".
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

			// Same two words as the markup path. Any other value adds no entry.
			switch (ShowDataLabels)
			{
				case ShowDataLabelsEnum.ColumnsArea:
					properties.Add("ShowDataLabelsIn", "Columns");
					break;
				case ShowDataLabelsEnum.RowsArea:
					properties.Add("ShowDataLabelsIn", "Rows");
					break;
			}

			// Type is always present in the returned dictionary.
			properties.Add("Type", this.Type.ToString());
			return properties;
		}

		/// <summary>
		/// Maps a renderer for the dictionary path. AdobeFlashPlayer gives "flash", and every other
		/// value falls to the default, so a renderer left unset gives "htmlandjs".
		/// </summary>
		private string GetValueForQueryRenderEnumAbstract(QueryRenderEnum render)
		{
			switch (render)
			{
				case QueryRenderEnum.AdobeFlashPlayer:
					return "flash";
				default:
					return "htmlandjs";
			}
		}

		/// <summary>
		/// The markup counterpart of the helper above. AdobeFlashPlayer gives "AdobeFlashPlayer",
		/// and any other value gives "JavaScript".
		/// </summary>
		private string GetValueForQueryRenderEnumHTML(QueryRenderEnum render)
		{
			switch (render)
			{
				case QueryRenderEnum.AdobeFlashPlayer:
					return "AdobeFlashPlayer";
				default:
					return "JavaScript";
			}
		}
		
		#endregion

		#region IVariablesGenerator
		/// <summary>
		/// Runs as a lazy iterator, so nothing runs until the result is enumerated, and each
		/// enumeration builds new Variable objects. The part's object must be a WebPanel. Otherwise
		/// the 'as' cast yields null and the first step throws when it reads webpanel.Variables.
		/// The iterator yields ten variables in a fixed order, each paired with the id used by a
		/// VariableDef attribute and by GetVariableNameFromId.
		/// </summary>
		IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varParts)
		{
			WebPanel webpanel = varParts.KBObject as WebPanel;

			// Each variable is created against the web panel's variable collection and then given
			// its type by parsing a type name in the panel's model.
			Variable varDragAndDropData = new Variable(webpanel.Variables);
			Jalnora.Genexus.Common.Types.DataType.ParseInto(webpanel.Model, "QueryViewerDragAndDropData", varDragAndDropData);
			yield return new FormVariable(varDragAndDropData, "DragAndDropData");

			Variable varItemExpandData = new Variable(webpanel.Variables);
			Jalnora.Genexus.Common.Types.DataType.ParseInto(webpanel.Model, "QueryViewerItemExpandData", varItemExpandData);
			yield return new FormVariable(varItemExpandData, "ItemExpandData");

			Variable varItemCollapseData = new Variable(webpanel.Variables);
			Jalnora.Genexus.Common.Types.DataType.ParseInto(webpanel.Model, "QueryViewerItemCollapseData", varItemCollapseData);
			yield return new FormVariable(varItemCollapseData, "ItemCollapseData");

			Variable varFilterChangedData = new Variable(webpanel.Variables);
			Jalnora.Genexus.Common.Types.DataType.ParseInto(webpanel.Model, "QueryViewerFilterChangedData", varFilterChangedData);
			yield return new FormVariable(varFilterChangedData, "FilterChangedData");

			Variable varItemClickData = new Variable(webpanel.Variables);
			Jalnora.Genexus.Common.Types.DataType.ParseInto(webpanel.Model, "QueryViewerItemClickData", varItemClickData);
			yield return new FormVariable(varItemClickData, "ItemClickData");

			Variable varItemDoubleClickData = new Variable(webpanel.Variables);
			Jalnora.Genexus.Common.Types.DataType.ParseInto(webpanel.Model, "QueryViewerItemDoubleClickData", varItemDoubleClickData);
			yield return new FormVariable(varItemDoubleClickData, "ItemDoubleClickData");

			Variable varAxes = new Variable(webpanel.Variables);
			Jalnora.Genexus.Common.Types.DataType.ParseInto(webpanel.Model, "QueryViewerAxes", varAxes);
			yield return new FormVariable(varAxes, "Axes");

			// Axis takes its type from the dotted name "QueryViewerAxes.Axis", not from a
			// top-level type name. Neither output path references it, since they bind only Axes.
			Variable varAxis = new Variable(webpanel.Variables);
			Jalnora.Genexus.Common.Types.DataType.ParseInto(webpanel.Model, "QueryViewerAxes.Axis", varAxis);
			yield return new FormVariable(varAxis, "Axis");

			Variable varParameters = new Variable(webpanel.Variables);
			Jalnora.Genexus.Common.Types.DataType.ParseInto(webpanel.Model, "QueryViewerParameters", varParameters);
			yield return new FormVariable(varParameters, "Parameters");

			// Like Axis, Parameter gets a dotted type name and is declared but not bound by either
			// output path.
			Variable varParameter = new Variable(webpanel.Variables);
			Jalnora.Genexus.Common.Types.DataType.ParseInto(webpanel.Model, "QueryViewerParameters.Parameter", varParameter);
			yield return new FormVariable(varParameter, "Parameter");
		}
		#endregion
		#region - INodeIsVisibleProperty Members
		
		/// <summary>
		/// Reads Type from the given property bag, not from this node, so the answer follows
		/// whatever the bag holds. For example, with Type set to Table, "ChartType" returns false.
		/// Every other property name, and ChartType under any other Type, returns true.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag )
        {
            if (propertyName == "ChartType" && (propertyBag.GetPropertyValue<QueryViewerNode.TypeEnum>("Type") == QueryViewerNode.TypeEnum.PivotTable || propertyBag.GetPropertyValue<QueryViewerNode.TypeEnum>("Type") == QueryViewerNode.TypeEnum.Table))
                return false;
            return true;
        }

		#endregion
		#region - GetHelpPageId
		/// <summary>
		/// Returns a constant help page id, the same for every instance.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 20183;
		}
		#endregion
		#endregion
	}
}
