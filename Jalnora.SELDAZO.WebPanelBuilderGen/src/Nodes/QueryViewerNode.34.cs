/*
 * Describes a query viewer user control as a node in a web panel designer, and turns its settings
 * into form output. Each design-time property is read from and written to the base node's store
 * under a string key equal to its own name. GetWebForm builds a self-closing gxQueryViewer markup
 * tag from those values. GetAbstractWebForm builds a name-to-value dictionary from the same values
 * and hands it to WebLayoutHelper.UserControl. Both outputs bind eight control properties to
 * companion variables whose ids and name patterns come from the VariableDef attributes, and
 * GetVariables supplies the data types for all ten ids. IsVisibleProperty hides ChartType while
 * the output Type is a table or pivot table.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using System.Drawing;
using Artech.Udm.Framework;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Resolvers;
using Artech.Common.Framework.Selection;
using Artech.Common.Properties;
using Artech.Core.Helpers;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Diff;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common.CategoryDefinition;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Encoding;
using LanviRa.Resources;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[VariableDef("ItemDoubleClickData", VariableVisibilityType_Enum.ForRead, "{InternalName}_ItemDoubleClickData", false)]
	[VariableDef("Axes", VariableVisibilityType_Enum.ForRead, "{InternalName}_Axes", false)]
	[VariableDef("Parameters", VariableVisibilityType_Enum.ForRead, "{InternalName}_Parameters", false)]
	[ControlDef("QueryViewer", ControlType_Enum.UserControl, ControlVisibilityType_Enum.ForReadWrite, "QueryViewer_{InternalName}", false)]
	[VariableDef("Parameter", VariableVisibilityType_Enum.ForRead, "{InternalName}_Parameter", false)]
	[VariableDef("Axis", VariableVisibilityType_Enum.ForRead, "{InternalName}_Axis", false)]
	[NodeDefinition("QueryViewer", false, "LanviRa.Resources.Icons, QueryViewer", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties ="InternalName")]
	[VariableDef("ItemClickData", VariableVisibilityType_Enum.ForRead, "{InternalName}_ItemClickData", false)]
	[VariableDef("ItemExpandData", VariableVisibilityType_Enum.ForRead, "{InternalName}_ItemExpandData", false)]
	[VariableDef("DragAndDropData", VariableVisibilityType_Enum.ForRead, "{InternalName}_DragAndDropData", false)]
	[VariableDef("FilterChangedData", VariableVisibilityType_Enum.ForRead, "{InternalName}_FilterChangedData", false)]
	[VariableDef("ItemCollapseData", VariableVisibilityType_Enum.ForRead, "{InternalName}_ItemCollapseData", false)]
	public partial class QueryViewerNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, INodeIsVisibleProperty
	{
		#region "Overrides"
		// A node with a null or empty InternalName falls back to the base caption; any other name
		// is shown as the caption itself.
		public override	string InternalCaption{ get { return (string.IsNullOrEmpty(InternalName)) ? base.InternalCaption : InternalName; } }
		#endregion"Overrides"
		#region Datos_Tiempo_de_diseño
		// The string key passed to GetPropertyValue and SetPropertyValue must stay equal to the
		// property name. IsVisibleProperty, for one, reads Type from a property bag by the literal
		// key "Type".
		[NodePropertyDefinition]
		[DefaultValue("")]
		[Category("General")]
		public string AutoRefreshGroup 
		{
			// XML-escaped in the HTML tag. It is left out of the abstract dictionary entirely
			// while it is null or empty, which is the case for its default "".
			get{return GetPropertyValue<string>("AutoRefreshGroup");}
			set{SetPropertyValue("AutoRefreshGroup", value);}
		}
		
		// The reference is limited to QueryObject objects. When it is set, both outputs resolve it
		// against the web form part's model to emit the object's name next to the reference text.
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Jalnora.GXplorer.Common.Objects.QueryObject))]
		[Category("Data Bindings")]
		[DefaultValue("")]
		public Jalnora.Architecture.Common.Objects.KBObjectReference Object 
		{
			get{return GetPropertyValue<KBObjectReference>("Object");}
			set{SetPropertyValue("Object", value);}
		}
		
		// Like every boolean here, it reaches both outputs as the literal string "True" or
		// "False".
		[NodePropertyDefinition]
		[DefaultValue( "false"  )]
		[Category("Data Bindings")]
		public bool UseCache 
		{
			get{return GetPropertyValue<bool>("UseCache");}
			set{SetPropertyValue("UseCache", value);}
		}
		
		#endregion Datos_Tiempo_de_diseño

		#region Aspecto

		[NodePropertyDefinition]
		[DefaultValue( "false"  )]
		[Category("Appearance")]
		public bool ShrinkToFit 
		{
			get{return GetPropertyValue<bool>("ShrinkToFit");}
			set{SetPropertyValue("ShrinkToFit", value);}
		}
		
		[NodePropertyDefinition]
		[DefaultValue( "false"  )]
		[Category("Appearance")]
		public bool AutoResize 
		{
			get{return GetPropertyValue<bool>("AutoResize");}
			set{SetPropertyValue("AutoResize", value);}
		}
		
		// Kept as a string checked by MeasureValidResolver and copied into both outputs without
		// conversion; the default is "580".
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[DefaultValue("580") ]
		[Category("Appearance")]
		public string Width 
		{
			get{return GetPropertyValue<string>("Width");}
			set{SetPropertyValue("Width", value);}
		}
		
		// The same handling as Width, with a default of "470".
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[DefaultValue("470") ]
		[Category("Appearance")]
		public string Height 
		{
			get{return GetPropertyValue<string>("Height");}
			set{SetPropertyValue("Height", value);}
		}

		[NodePropertyDefinition]
		[DefaultValue( "false"  )]
		[Category("Appearance")]
		public bool HideMeasuresPropertiesBox 
		{
			get{return GetPropertyValue<bool>("HideMeasuresPropertiesBox");}
			set{SetPropertyValue("HideMeasuresPropertiesBox", value);}
		}

		// It has no DefaultValue attribute. The two outputs spell it differently:
		// OnlyFunctionTypeSelector becomes "Indicators only" in the HTML tag but
		// "OnlyFunctionTypeSelector" in the abstract dictionary, and a value outside the four
		// mapped members emits no ShowAxesSelectors at all.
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

        // Copied as it stands into the FontFamily attribute and the dictionary entry.
        [NodePropertyDefinition]
		[DefaultValue("Verdana") ]
		[Category("Appearance/Font")]
		public string FontFamily 
		{
			get{return GetPropertyValue<string>("FontFamily");}
			set{SetPropertyValue("FontFamily", value);}
		}
		
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[DefaultValue("11")]
		[Category("Appearance/Font")]
		public string FontSize 
		{
			get{return GetPropertyValue<string>("FontSize");}
			set{SetPropertyValue("FontSize", value);}
		}
		
		// Emitted through Color.Name, so the default Black gives "Black", while a color built from
		// ARGB values gives its hexadecimal name, such as "ff336699".
		[NodePropertyDefinition]
		[DefaultValue("Black")]
		[Category("Appearance/Font")]
		public System.Drawing.Color FontColor 
		{
			get{return GetPropertyValue<System.Drawing.Color>("FontColor");}
			set{SetPropertyValue("FontColor", value);}
		}

		#endregion Aspecto

		#region Export

		// Escaped in the HTML tag. Unlike the axis titles, it is always added to the abstract
		// dictionary, even when empty.
		[NodePropertyDefinition]
		[DefaultValue("")]
		[Category("Export")]
		public string ExportHeader
		{
			get { return GetPropertyValue<string>("ExportHeader"); }
			set { SetPropertyValue("ExportHeader", value); }
		}

		// Both outputs emit this value under the name ExportHeaderHeight, not ExportHeaderSize.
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
			get{return GetPropertyValue<bool>("ExportToXML");}
			set{SetPropertyValue("ExportToXML", value);}
		}
		
		[NodePropertyDefinition]
		[DefaultValue( true )]
		[Category("Export")]
		public bool ExportToHTML 
		{
			get{return GetPropertyValue<bool>("ExportToHTML");}
			set{SetPropertyValue("ExportToHTML", value);}
		}
		
		[NodePropertyDefinition]
		[DefaultValue( true  )]
		[Category("Export")]
		public bool ExportToXLS 
		{
			get{return GetPropertyValue<bool>("ExportToXLS");}
			set{SetPropertyValue("ExportToXLS", value);}
		}
		
		[NodePropertyDefinition]
		[DefaultValue( true )]
		[Category("Export")]
		public bool ExportToXLSX 
		{
			get{return GetPropertyValue<bool>("ExportToXLSX");}
			set{SetPropertyValue("ExportToXLSX", value);}
		}
		
		[NodePropertyDefinition]
		[DefaultValue( true )]
		[Category("Export")]
		public bool ExportToPDF 
		{
			get{return GetPropertyValue<bool>("ExportToPDF");}
			set{SetPropertyValue("ExportToPDF", value);}
		}		

		#endregion Export

		#region Output

		// Emitted through Type.ToString(), so the enum member names are the exact values the
		// control receives. IsVisibleProperty also compares against two of them.
		[NodePropertyDefinition]
		[Category("Output")]
		public TypeEnum Type
		{
			get { return GetPropertyValue<TypeEnum>("Type"); }
			set { SetPropertyValue("Type", value); }
		}

		// The resolver attribute ties this property to Type. Only its visibility in the designer
		// depends on Type: both outputs still emit ChartType whatever Type holds.
		[NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Type")]
        [Category("Output")]
        public ChartTypeEnum ChartType
        {
			get { return GetPropertyValue<ChartTypeEnum>("ChartType"); }
			set { SetPropertyValue("ChartType", value); }
		}

		// The property name starts in lower case, but both outputs emit it as XAxisTitle. In the
		// abstract dictionary it is skipped when null or empty.
		[NodePropertyDefinition]
		[Category("Output")]
		public string xAxisTitle
		{
			get { return GetPropertyValue<string>("xAxisTitle"); }
			set { SetPropertyValue("xAxisTitle", value); }
		}

		// Emitted as YAxisTitle, with the same escaping and empty-value rule as xAxisTitle.
		[NodePropertyDefinition]
		[Category("Output")]
		public string yAxisTitle
		{
			get { return GetPropertyValue<string>("yAxisTitle"); }
			set { SetPropertyValue("yAxisTitle", value); }
		}

		// Each output translates this through its own helper: AdobeFlashPlayer gives
		// "AdobeFlashPlayer" in HTML and "flash" in the abstract form, and every other value gives
		// "JavaScript" and "htmlandjs" respectively.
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

		// Kept as a measure-validated string, default "10", and copied unchanged into both
		// outputs.
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[DefaultValue("10")]
		[Category("Output")]
		public string PageSize
		{
			get { return GetPropertyValue<string>("PageSize"); }
			set { SetPropertyValue("PageSize", value); }
		}

		// Emitted through ToString(), so the enum member name is the value written in both
		// outputs.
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


		// Only ColumnsArea and RowsArea produce a ShowDataLabelsIn entry ("Columns" or "Rows");
		// any other value emits nothing for it.
		[NodePropertyDefinition]
		[Category("Output")]
		public ShowDataLabelsEnum ShowDataLabels
        {
			get { return GetPropertyValue<ShowDataLabelsEnum>("ShowDataLabels"); }
			set { SetPropertyValue("ShowDataLabels", value); }
		}

		#endregion Output
		#region Behavior

		[NodePropertyDefinition]
		[DefaultValue(true)]
		[Category("State management")]
		public bool RememberLayout
        {
			get { return GetPropertyValue<bool>("RememberLayout"); }
			set { SetPropertyValue("RememberLayout", value); }
		}
		#endregion Behavior
		#region Getters
		// Wraps the attribute list in a self-closing element. Every pair ends in a space, so the
		// result looks like <gxQueryViewer ControlName="..." ... Type="Chart" ... />.
		public string GetWebForm(WebFormPart webFormPart)
		{
			return string.Format("<gxQueryViewer {0} />", GetUserControlProperties(webFormPart));
		}

		// Collects every attribute of the tag as name="value" pairs. Free-text property values are
		// XML-escaped; the others are inserted as they stand.
		private string GetUserControlProperties(WebFormPart webFormPart)
        {
			// Attributes are appended in a fixed order, and each one carries its own trailing
			// space so the next pair stays separated.
			StringBuilder parameters = new StringBuilder();

			// The id "QueryViewer" must match the ControlDef attribute, whose name pattern is
			// QueryViewer_{InternalName}.
			parameters.AppendFormat("ControlName=\"{0}\" ", GetControlNameFromId("QueryViewer"));
			parameters.AppendFormat("Height=\"{0}\" ", Height);
			parameters.AppendFormat("Width=\"{0}\" ", Width);
			parameters.AppendFormat("FontFamily=\"{0}\" ", FontFamily);
			parameters.AppendFormat("FontSize=\"{0}\" ", FontSize);
			parameters.AppendFormat("FontColor=\"{0}\" ", FontColor.Name);
			// SecurityElement.Escape turns &, <, >, " and ' into entities, so a title of A & B is
			// written as A &amp; B. A null title yields null, which AppendFormat writes as an
			// empty value.
			parameters.AppendFormat("XAxisTitle=\"{0}\" ", System.Security.SecurityElement.Escape(xAxisTitle));
			parameters.AppendFormat("YAxisTitle=\"{0}\" ", System.Security.SecurityElement.Escape(yAxisTitle));
			parameters.AppendFormat("AutoRefreshGroup=\"{0}\" ", System.Security.SecurityElement.Escape(AutoRefreshGroup));
			parameters.AppendFormat("PageSize=\"{0}\" ", PageSize);
			parameters.AppendFormat("ExportHeader=\"{0}\" ", System.Security.SecurityElement.Escape(ExportHeader));
			// From here to ShrinkToFit, every boolean property is written as the literal True or
			// False.
			parameters.AppendFormat("HideMeasuresPropertiesBox=\"{0}\" ", HideMeasuresPropertiesBox ? "True" : "False");
			parameters.AppendFormat("ExportToPDF=\"{0}\" ", ExportToPDF ? "True" : "False");
			parameters.AppendFormat("UseCache=\"{0}\" ", UseCache ? "True" : "False");
			parameters.AppendFormat("RememberLayout=\"{0}\" ", RememberLayout ? "True" : "False");
			parameters.AppendFormat("DisableExpandCollapse=\"{0}\" ", DisableExpandCollapse ? "True" : "False");
			parameters.AppendFormat("DisableColumnSort=\"{0}\" ", DisableColumnSort ? "True" : "False");
			parameters.AppendFormat("ShowValues=\"{0}\" ", ShowValues ? "True" : "False");
			parameters.AppendFormat("AutoResize=\"{0}\" ", AutoResize ? "True" : "False");
			parameters.AppendFormat("Paging=\"{0}\" ", Paging ? "True" : "False");
			parameters.AppendFormat("ExportToXML=\"{0}\" ", ExportToXML ? "True" : "False");
			parameters.AppendFormat("ExportToHTML=\"{0}\" ", ExportToHTML ? "True" : "False");
			parameters.AppendFormat("ExportToXLS=\"{0}\" ", ExportToXLS ? "True" : "False");
			parameters.AppendFormat("ExportToXLSX=\"{0}\" ", ExportToXLSX ? "True" : "False");
			parameters.AppendFormat("ShrinkToFit=\"{0}\" ", ShrinkToFit ? "True" : "False");

			// With no query reference, both Object and ObjectName are omitted. Otherwise Object
			// takes the reference's text and ObjectName takes the Name of the object resolved in
			// the part's model.
			if (this.Object != null)
			{
				var obj = Object.GetKBObject(webFormPart.Model);
				parameters.AppendFormat("Object=\"{0}\" ", Object.ToString());
				parameters.AppendFormat("ObjectName=\"{0}\" ", obj.Name);
			}

			// The HTML form is XML markup, so the ampersand that marks a variable reference is
			// written as "&amp;"; the control receives "&" followed by the variable name, which
			// binds the property to that companion variable rather than to a literal.
			parameters.AppendFormat("Axes=\"&amp;{0}\" ", GetVariableNameFromId("Axes"));
			parameters.AppendFormat("DragAndDropData=\"&amp;{0}\" ", GetVariableNameFromId("DragAndDropData"));
			parameters.AppendFormat("FilterChangedData=\"&amp;{0}\" ", GetVariableNameFromId("FilterChangedData"));
			parameters.AppendFormat("ItemClickData=\"&amp;{0}\" ", GetVariableNameFromId("ItemClickData"));
			parameters.AppendFormat("ItemCollapseData=\"&amp;{0}\" ", GetVariableNameFromId("ItemCollapseData"));
			parameters.AppendFormat("ItemDoubleClickData=\"&amp;{0}\" ", GetVariableNameFromId("ItemDoubleClickData"));
			parameters.AppendFormat("ItemExpandData=\"&amp;{0}\" ", GetVariableNameFromId("ItemExpandData"));
			// Only the collection-level ids are bound here; the Axis and Parameter variables
			// declared by the attributes get no attribute in this tag.
			parameters.AppendFormat("Parameters=\"&amp;{0}\" ", GetVariableNameFromId("Parameters"));

			parameters.AppendFormat("AllowChangeAxesOrder=\"{0}\" ", AllowChangeAxesOrder ? "True" : "False");
			// ExportHeaderSize goes out under the attribute name ExportHeaderHeight.
			parameters.AppendFormat("ExportHeaderHeight=\"{0}\" ", ExportHeaderSize);
			
			parameters.AppendFormat("XAxisLabels=\"{0}\" ", XAxisLabels.ToString());
			
			// The HTML tag uses display labels with spaces, so StackedColumn3D becomes "Stacked
			// column 3D". ColumnLine carries "&amp;" because it sits inside markup and decodes to
			// "Column & Line". A value outside these 16 cases adds no ChartType attribute.
			switch (ChartType)
			{
				case ChartTypeEnum.Column:
					parameters.Append("ChartType=\"Column\" ");
					break;
				case ChartTypeEnum.Column3D:
					parameters.Append("ChartType=\"Column 3D\" ");
					break;
				case ChartTypeEnum.StackedColumn:
					parameters.Append("ChartType=\"Stacked column\" ");
					break;
				case ChartTypeEnum.StackedColumn3D:
					parameters.Append("ChartType=\"Stacked column 3D\" ");
					break;
				case ChartTypeEnum.Bar:
					parameters.Append("ChartType=\"Bar\" ");
					break;
				case ChartTypeEnum.StackedBar:
					parameters.Append("ChartType=\"Stacked bar\" ");
					break;
				case ChartTypeEnum.Area:
					parameters.Append("ChartType=\"Area\" ");
					break;
				case ChartTypeEnum.StackedArea:
					parameters.Append("ChartType=\"Stacked area\" ");
					break;
				case ChartTypeEnum.Line:
					parameters.Append("ChartType=\"Line\" ");
					break;
				case ChartTypeEnum.Timeline:
					parameters.Append("ChartType=\"Timeline\" ");
					break;
				case ChartTypeEnum.Pie:
					parameters.Append("ChartType=\"Pie\" ");
					break;
				case ChartTypeEnum.Pie3D:
					parameters.Append("ChartType=\"Pie3D\" ");
					break;
				case ChartTypeEnum.Doughnut:
					parameters.Append("ChartType=\"Doughnut\" ");
					break;
				case ChartTypeEnum.Funnel:
					parameters.Append("ChartType=\"Funnel\" ");
					break;
				case ChartTypeEnum.ColumnLine:
					parameters.Append("ChartType=\"Column &amp; Line\" ");
					break;
				case ChartTypeEnum.Column3DLine:
					parameters.Append("ChartType=\"Column 3D &amp; Line\" ");
					break;
			}

			// At most one ShowAxesSelectors attribute is added, using the labels the HTML control
			// expects, not the enum names.
			switch (AxesSelectors)
            {
				case AxesSelectorsEnum.BothSelectors:
					parameters.Append("ShowAxesSelectors=\"All\" ");
					break;
				case AxesSelectorsEnum.OnlyValuesSelector:
					parameters.Append("ShowAxesSelectors=\"Values only\" ");
					break;
				case AxesSelectorsEnum.OnlyFunctionTypeSelector:
					parameters.Append("ShowAxesSelectors=\"Indicators only\" ");
					break;
				case AxesSelectorsEnum.NoneSelector:
					parameters.Append("ShowAxesSelectors=\"None\" ");
					break;
            }

			// A ShowDataLabels value other than these two members leaves the attribute out.
			switch (ShowDataLabels)
			{
				case ShowDataLabelsEnum.ColumnsArea:
					parameters.Append("ShowDataLabelsIn=\"Columns\" ");
					break;
				case ShowDataLabelsEnum.RowsArea:
					parameters.Append("ShowDataLabelsIn=\"Rows\" ");
					break;
			}

			parameters.AppendFormat("Type=\"{0}\" ", Type.ToString());

			// Both renderer properties go through the same HTML mapping, so Flash is the only
			// choice that does not produce "JavaScript".
			parameters.AppendFormat("PreferredRendererForQueryViewerCharts=\"{0}\" ", GetValueForQueryRenderEnumHTML(PreferredRendererForQueryViewerCharts));
			parameters.AppendFormat("PreferredRendererForQueryViewerPivotsAndTables=\"{0}\" ", GetValueForQueryRenderEnumHTML(PreferredRendererForQueryViewerPivotsAndTables));

			// The string ends with a trailing space, which GetWebForm places just before "/>".
			return parameters.ToString();
		}

		// The dictionary is built against webFormPart's model, where the query reference is
		// resolved. The layout call itself receives this node's FormDesignerPart model, the
		// ControlDef-based control name and the control type "QueryViewer".
		public string GetAbstractWebForm(WebFormPart webFormPart)
        {
			var parameters = GetQueryPropertiesAbstract(webFormPart);
            return WebLayoutHelper.UserControl(this.FormDesignerPart.Model, GetControlNameFromId("QueryViewer"), "QueryViewer", parameters);
        }

		// Dictionary.Add throws ArgumentException on a repeated key, so each key may be added only
		// once. Every switch below adds at most one entry. Values here are plain text with no XML
		// escaping, and empty axis titles and auto-refresh group are omitted rather than written
		// as "".
		private Dictionary<string, object> GetQueryPropertiesAbstract(WebFormPart webFormPart)
        {
			Dictionary<string, object> parametros = new Dictionary<string, object>();

			parametros.Add("Height", Height);
			parametros.Add("Width", Width);
			parametros.Add("FontFamily", FontFamily);
			parametros.Add("FontSize", FontSize);
			parametros.Add("FontColor", FontColor.Name);

			// For example, an empty xAxisTitle leaves no XAxisTitle key, whereas the HTML tag
			// would still carry XAxisTitle="".
			if (!string.IsNullOrEmpty(xAxisTitle))
				parametros.Add("XAxisTitle", xAxisTitle);

			if (!string.IsNullOrEmpty(yAxisTitle))
				parametros.Add("YAxisTitle", yAxisTitle);

			if (!string.IsNullOrEmpty(AutoRefreshGroup))
				parametros.Add("AutoRefreshGroup", AutoRefreshGroup);

			parametros.Add("PageSize", PageSize);
			parametros.Add("ExportHeader", ExportHeader);
			parametros.Add("HideMeasuresPropertiesBox", HideMeasuresPropertiesBox ? "True" : "False");
			parametros.Add("ExportToPDF", ExportToPDF ? "True" : "False");
			parametros.Add("UseCache", UseCache ? "True" : "False");
			parametros.Add("RememberLayout", RememberLayout ? "True" : "False");
			parametros.Add("DisableExpandCollapse", DisableExpandCollapse ? "True" : "False");
			parametros.Add("DisableColumnSort", DisableColumnSort ? "True" : "False");
			parametros.Add("ShowValues", ShowValues ? "True" : "False");
			parametros.Add("AutoResize", AutoResize ? "True" : "False");
			parametros.Add("Paging", Paging ? "True" : "False");
			parametros.Add("ExportToXML", ExportToXML ? "True" : "False");
			parametros.Add("ExportToHTML", ExportToHTML ? "True" : "False");
			parametros.Add("ExportToXLS", ExportToXLS ? "True" : "False");
			parametros.Add("ExportToXLSX", ExportToXLSX ? "True" : "False");
			parametros.Add("ShrinkToFit", ShrinkToFit ? "True" : "False");
			parametros.Add("AllowChangeAxesOrder", AllowChangeAxesOrder ? "True" : "False");
			parametros.Add("ExportHeaderHeight", ExportHeaderSize);

			// Mirrors the HTML branch: no query reference means neither the Object nor the
			// ObjectName key is present.
			if (this.Object != null)
			{
				var obj = Object.GetKBObject(webFormPart.Model);
				parametros.Add("Object", Object.ToString());
				parametros.Add("ObjectName", obj.Name);
			}

			// This is a bare "&" prefix, because the dictionary is not markup. The same binding is
			// written as "&amp;" in the HTML tag.
			parametros.Add("Axes", string.Format("&{0}", GetVariableNameFromId("Axes")));
			parametros.Add("DragAndDropData", string.Format("&{0}", GetVariableNameFromId("DragAndDropData")));
			parametros.Add("FilterChangedData", string.Format("&{0}", GetVariableNameFromId("FilterChangedData")));
			parametros.Add("ItemClickData", string.Format("&{0}", GetVariableNameFromId("ItemClickData")));
			parametros.Add("ItemCollapseData", string.Format("&{0}", GetVariableNameFromId("ItemCollapseData")));
			parametros.Add("ItemDoubleClickData", string.Format("&{0}", GetVariableNameFromId("ItemDoubleClickData")));
			parametros.Add("ItemExpandData", string.Format("&{0}", GetVariableNameFromId("ItemExpandData")));
			parametros.Add("Parameters", string.Format("&{0}", GetVariableNameFromId("Parameters")));

			// Uses the abstract vocabulary "flash" or "htmlandjs" rather than the HTML labels.
			parametros.Add("PreferredRendererForQueryViewerCharts", GetValueForQueryRenderEnumAbstract(PreferredRendererForQueryViewerCharts));
			parametros.Add("PreferredRendererForQueryViewerPivotsAndTables", GetValueForQueryRenderEnumAbstract(PreferredRendererForQueryViewerPivotsAndTables));
			
			parametros.Add("XAxisLabels", XAxisLabels.ToString());

			// The abstract form uses identifiers without spaces, so ColumnLine stays "ColumnLine"
			// here but becomes "Column &amp; Line" in the HTML tag. As in HTML, an unmapped value
			// adds no ChartType key.
			switch (ChartType)
			{
				case ChartTypeEnum.Column:
					parametros.Add("ChartType", "Column");
					break;
				case ChartTypeEnum.Column3D:
					parametros.Add("ChartType", "Column3D");
					break;
				case ChartTypeEnum.StackedColumn:
					parametros.Add("ChartType", "StackedColumn");
					break;
				case ChartTypeEnum.StackedColumn3D:
					parametros.Add("ChartType", "StackedColumn3D");
					break;
				case ChartTypeEnum.Bar:
					parametros.Add("ChartType", "Bar");
					break;
				case ChartTypeEnum.StackedBar:
					parametros.Add("ChartType", "StackedBar");
					break;
				case ChartTypeEnum.Area:
					parametros.Add("ChartType", "Area");
					break;
				case ChartTypeEnum.StackedArea:
					parametros.Add("ChartType", "StackedArea");
					break;
				case ChartTypeEnum.Line:
					parametros.Add("ChartType", "Line");
					break;
				case ChartTypeEnum.Timeline:
					parametros.Add("ChartType", "Timeline");
					break;
				case ChartTypeEnum.Pie:
					parametros.Add("ChartType", "Pie");
					break;
				case ChartTypeEnum.Pie3D:
					parametros.Add("ChartType", "Pie3D");
					break;
				case ChartTypeEnum.Doughnut:
					parametros.Add("ChartType", "Doughnut");
					break;
				case ChartTypeEnum.Funnel:
					parametros.Add("ChartType", "Funnel");
					break;
				case ChartTypeEnum.ColumnLine:
					parametros.Add("ChartType", "ColumnLine");
					break;
				case ChartTypeEnum.Column3DLine:
					parametros.Add("ChartType", "Column3DLine");
					break;
			}

			// Here the values are the enum member names themselves, for example "NoneSelector"
			// instead of HTML's "None".
			switch (AxesSelectors)
			{
				case AxesSelectorsEnum.BothSelectors:
					parametros.Add("ShowAxesSelectors", "BothSelectors");
					break;
				case AxesSelectorsEnum.OnlyValuesSelector:
					parametros.Add("ShowAxesSelectors", "OnlyValuesSelector");
					break;
				case AxesSelectorsEnum.OnlyFunctionTypeSelector:
					parametros.Add("ShowAxesSelectors", "OnlyFunctionTypeSelector");
					break;
				case AxesSelectorsEnum.NoneSelector:
					parametros.Add("ShowAxesSelectors", "NoneSelector");
					break;
			}

			// Produces the same "Columns" or "Rows" values as the HTML tag, and likewise adds
			// nothing for any other member.
			switch (ShowDataLabels)
			{
				case ShowDataLabelsEnum.ColumnsArea:
					parametros.Add("ShowDataLabelsIn", "Columns");
					break;
				case ShowDataLabelsEnum.RowsArea:
					parametros.Add("ShowDataLabelsIn", "Rows");
					break;
			}

			// Type is added last; its key is distinct from every earlier key, so Add does not
			// throw.
			parametros.Add("Type", Type.ToString());

			return parametros;
		}

		// Only AdobeFlashPlayer maps to "flash". Every other member, whatever it is, falls to the
		// default "htmlandjs".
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

		// HTML counterpart of the helper above: AdobeFlashPlayer gives "AdobeFlashPlayer", and
		// every other member gives "JavaScript".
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

		#endregion Getters

		#region IVariablesGenerator implementation
		// An iterator, so none of this runs until the caller enumerates it. It yields ten
		// variables, one for each VariableDef id on the class. Each is created in the web panel's
		// variable collection, given a data type by parsing a type name, and paired with its id.
		IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varParts)
		{
			WebPanel webPanel = varParts.KBObject as WebPanel;

			// A fresh Variable is created before each yield, so every FormVariable holds its own
			// instance even though the local is reused.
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
			// Axes takes the whole QueryViewerAxes type, and Axis just below takes the type named
			// by the dotted form QueryViewerAxes.Axis. The Parameters and Parameter pair follows
			// the same scheme.
			DataType.ParseInto(webPanel.Model, "QueryViewerAxes", variable);
			yield return new FormVariable(variable, "Axes");

			variable = new Variable(webPanel.Variables);
			DataType.ParseInto(webPanel.Model, "QueryViewerAxes.Axis", variable);
			yield return new FormVariable(variable, "Axis");

			variable = new Variable(webPanel.Variables);
			DataType.ParseInto(webPanel.Model, "QueryViewerParameters", variable);
			yield return new FormVariable(variable, "Parameters");

			variable = new Variable(webPanel.Variables);
			DataType.ParseInto(webPanel.Model, "QueryViewerParameters.Parameter", variable);
			yield return new FormVariable(variable, "Parameter");
		}
		#endregion IVariablesGenerator implementation

		#region INodeIsVisibleProperty implementation
		// Reads Type from the property bag passed in, not from this node's own properties, so the
		// check follows the values currently being edited. ChartType is hidden when Type is
		// PivotTable or Table, visible for any other Type, and every other property is always
		// visible.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
			if (propertyName == "ChartType")
            {			
				return (propertyBag.GetPropertyValue<TypeEnum>("Type") != TypeEnum.PivotTable &&
						propertyBag.GetPropertyValue<TypeEnum>("Type") != TypeEnum.Table);
			}

			return true;
		}
		#endregion INodeIsVisibleProperty implementation

		// Returns a fixed help page id for this node type.
		public override int GetHelpPageId()
        {
			return 20183;
        }
    }

}
