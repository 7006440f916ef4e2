/*
 * Turns one query viewer control placed in the designer into the output a web panel needs, from
 * settings kept in the node's property bag. Every property reads and writes a named bag entry, and
 * three readers consume those values. GetWebForm renders a markup element. GetAbstractWebForm
 * builds a key/value dictionary and passes it to WebLayoutHelper.UserControl. IsVisibleProperty
 * decides which settings the property grid shows. GetVariables supplies the hidden variables that
 * the class-level VariableDef attributes declare, and both form outputs bind to those variables by
 * the same ids, so ids must stay identical across attributes, bindings and yields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using Artech.Common.Framework.Commands;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Helper;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.Helpers;
using LanviRa.Resources;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using Artech.GXplorer.Common.Objects;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("QueryViewer", false, "LanviRa.Resources.Icons, QueryViewer", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties="InternalName")]
	[ControlDef("QueryViewer", ControlType_Enum.UserControl, ControlVisibilityType_Enum.IDEVisible, "QueryViewer_{InternalName}", false)]

	[VariableDef("Parameter", VariableVisibilityType_Enum.Hidden, "{InternalName}_Parameter", false)]
	[VariableDef("Parameters", VariableVisibilityType_Enum.Hidden, "{InternalName}_Parameters", false)]
	[VariableDef("Axis", VariableVisibilityType_Enum.Hidden, "{InternalName}_Axis", false)]
	[VariableDef("Axes", VariableVisibilityType_Enum.Hidden, "{InternalName}_Axes", false)]
	[VariableDef("FilterChangedData", VariableVisibilityType_Enum.Hidden, "{InternalName}_FilterChangedData", false)]
	[VariableDef("ItemClickData", VariableVisibilityType_Enum.Hidden, "{InternalName}_ItemClickData", false)]
	[VariableDef("ItemExpandData", VariableVisibilityType_Enum.Hidden, "{InternalName}_ItemExpandData", false)]
	[VariableDef("ItemCollapseData", VariableVisibilityType_Enum.Hidden, "{InternalName}_ItemCollapseData", false)]
	[VariableDef("ItemDoubleClickData", VariableVisibilityType_Enum.Hidden, "{InternalName}_ItemDoubleClickData", false)]
	[VariableDef("DragAndDropData", VariableVisibilityType_Enum.Hidden, "{InternalName}_DragAndDropData", false)]
	public partial class QueryViewerNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, INodeIsVisibleProperty
	{
		// Falls back to the base caption when InternalName is null or empty, so an unnamed control
		// still gets a caption.
		public override string InternalCaption { get { return (string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName); } }

		// Points at the query object the viewer displays. Both form builders check it for null
		// and, if it is missing, simply omit the Object and ObjectName entries.
		[NodePropertyDefinition()]
		[KBObjectReferenceSettings(typeof(QueryObject))]
		[Category("Data Bindings")]
		[DefaultValue("")]
		public KBObjectReference Object
		{
			// Each accessor reads or writes the bag entry whose key is the literal property name.
			// IsVisibleProperty reads "Type" from a bag by that literal, so renaming a key without
			// updating its readers breaks the lookup.
			get { return GetPropertyValue<KBObjectReference>("Object"); }
			set { SetPropertyValue("Object", value); }
		}

		[NodePropertyDefinition()]
		[Category("Data Bindings")]
		[DefaultValue("false")]
		public bool UseCache
		{
			get { return GetPropertyValue<bool>("UseCache"); }
			set { SetPropertyValue("UseCache", value); }
		}

		[NodePropertyDefinition()]
		[Category("Appearance")]
		[DefaultValue("false")]
		public bool ShrinkToFit
		{
			get { return GetPropertyValue<bool>("ShrinkToFit"); }
			set { SetPropertyValue("ShrinkToFit", value); }
		}

		[NodePropertyDefinition()]
		[Category("Appearance")]
		[DefaultValue("false")]
		public bool AutoResize
		{
			get { return GetPropertyValue<bool>("AutoResize"); }
			set { SetPropertyValue("AutoResize", value); }
		}

		// Kept as a string checked by MeasureValidResolver and copied unchanged into both outputs;
		// the default "580" is written as Width="580".
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Appearance")]
		[DefaultValue("580")]
		public string Width
		{
			get { return GetPropertyValue<string>("Width"); }
			set { SetPropertyValue("Width", value); }
		}

		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Appearance")]
		[DefaultValue("470")]
		public string Height
		{
			get { return GetPropertyValue<string>("Height"); }
			set { SetPropertyValue("Height", value); }
		}

		[NodePropertyDefinition()]
		[Category("Appearance")]
		[DefaultValue("false")]
		public bool HideMeasuresPropertiesBox
		{
			get { return GetPropertyValue<bool>("HideMeasuresPropertiesBox"); }
			set { SetPropertyValue("HideMeasuresPropertiesBox", value); }
		}

		// Has no DefaultValue attribute. Both builders translate it through a switch, and a value
		// outside the four handled members produces no ShowAxesSelectors entry at all.
		[NodePropertyDefinition()]
		[Category("Appearance")]
		public AxesSelectorsEnum AxesSelectors
		{
			get { return GetPropertyValue<AxesSelectorsEnum>("AxesSelectors"); }
			set { SetPropertyValue("AxesSelectors", value); }
		}

		[NodePropertyDefinition()]
		[Category("Appearance")]
		[DefaultValue("false")]
		public bool DisableExpandCollapse
		{
			get { return GetPropertyValue<bool>("DisableExpandCollapse"); }
			set { SetPropertyValue("DisableExpandCollapse", value); }
		}

		[NodePropertyDefinition()]
		[Category("Appearance")]
		[DefaultValue("false")]
		public bool AllowChangeAxesOrder
		{
			get { return GetPropertyValue<bool>("AllowChangeAxesOrder"); }
			set { SetPropertyValue("AllowChangeAxesOrder", value); }
		}

		[NodePropertyDefinition()]
		[Category("Appearance")]
		[DefaultValue("false")]
		public bool DisableColumnSort
		{
			get { return GetPropertyValue<bool>("DisableColumnSort"); }
			set { SetPropertyValue("DisableColumnSort", value); }
		}

		[NodePropertyDefinition()]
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

		[NodePropertyDefinition()]
		[Category("Appearance/Font")]
		[DefaultValue("Black")]
		public Color FontColor
		{
			get { return GetPropertyValue<Color>("FontColor"); }
			set { SetPropertyValue("FontColor", value); }
		}

		[NodePropertyDefinition()]
		[Category("Export")]
		[DefaultValue("")]
		public string ExportHeader
		{
			get { return GetPropertyValue<string>("ExportHeader"); }
			set { SetPropertyValue("ExportHeader", value); }
		}

		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Export")]
		[DefaultValue("0")]
		public string ExportHeaderSize
		{
			get { return GetPropertyValue<string>("ExportHeaderSize"); }
			set { SetPropertyValue("ExportHeaderSize", value); }
		}

		[NodePropertyDefinition()]
		[Category("Export")]
		[DefaultValue(true)]
		public bool ExportToXML
		{
			get { return GetPropertyValue<bool>("ExportToXML"); }
			set { SetPropertyValue("ExportToXML", value); }
		}

		[NodePropertyDefinition()]
		[Category("Export")]
		[DefaultValue(true)]
		public bool ExportToHTML
		{
			get { return GetPropertyValue<bool>("ExportToHTML"); }
			set { SetPropertyValue("ExportToHTML", value); }
		}

		[NodePropertyDefinition()]
		[Category("Export")]
		[DefaultValue(true)]
		public bool ExportToXLS
		{
			get { return GetPropertyValue<bool>("ExportToXLS"); }
			set { SetPropertyValue("ExportToXLS", value); }
		}

		[NodePropertyDefinition()]
		[Category("Export")]
		[DefaultValue(true)]
		public bool ExportToXLSX
		{
			get { return GetPropertyValue<bool>("ExportToXLSX"); }
			set { SetPropertyValue("ExportToXLSX", value); }
		}

		[NodePropertyDefinition()]
		[Category("Export")]
		[DefaultValue(true)]
		public bool ExportToPDF
		{
			get { return GetPropertyValue<bool>("ExportToPDF"); }
			set { SetPropertyValue("ExportToPDF", value); }
		}

		// Drives several other parts: IsVisibleProperty hides ChartType for Table, PivotTable and
		// Map, shows the map options only for Map, and GetQueryPropertiesAbstract adds map entries
		// only when this is Map.
		[NodePropertyDefinition()]
		[Category("Output")]
		public TypeEnum Type
		{
			get { return GetPropertyValue<TypeEnum>("Type"); }
			set { SetPropertyValue("Type", value); }
		}

		// Shown or hidden by IsVisibleProperty depending on Type. The resolver argument names Type
		// as the property it depends on.
		[NodePropertyDefinition()]
		[Category("Output")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Type")]
		public ChartTypeEnum ChartType
		{
			get { return GetPropertyValue<ChartTypeEnum>("ChartType"); }
			set { SetPropertyValue("ChartType", value); }
		}

		// The property name starts in lower case but is written under the key "XAxisTitle". The
		// markup always writes it, even when empty, while the abstract dictionary skips empty
		// values.
		[NodePropertyDefinition()]
		[Category("Output")]
		public string xAxisTitle
		{
			get { return GetPropertyValue<string>("xAxisTitle"); }
			set { SetPropertyValue("xAxisTitle", value); }
		}
		
		[NodePropertyDefinition()]
		[Category("Output")]
		public string yAxisTitle
		{
			get { return GetPropertyValue<string>("yAxisTitle"); }
			set { SetPropertyValue("yAxisTitle", value); }
		}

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

		[NodePropertyDefinition()]
		[Category("Output")]
		[DefaultValue(true)]
		public bool Paging
		{
			get { return GetPropertyValue<bool>("Paging"); }
			set { SetPropertyValue("Paging", value); }
		}

		// A string validated as a measure and written as-is, so the default appears as
		// PageSize="10" in both outputs.
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Output")]
		[DefaultValue("10")]
		public string PageSize
		{
			get { return GetPropertyValue<string>("PageSize"); }
			set { SetPropertyValue("PageSize", value); }
		}

		[NodePropertyDefinition()]
		[Category("Output")]
		public XAxisLabelsEnum XAxisLabels
		{
			get { return GetPropertyValue<XAxisLabelsEnum>("XAxisLabels"); }
			set { SetPropertyValue("XAxisLabels", value); }
		}

		[NodePropertyDefinition()]
		[Category("Output")]
		[DefaultValue(true)]
		public bool ShowValues
		{
			get { return GetPropertyValue<bool>("ShowValues"); }
			set { SetPropertyValue("ShowValues", value); }
		}

		[NodePropertyDefinition()]
		[Category("Output")]
		public ShowDataLabelsEnum ShowDataLabels
		{
			get { return GetPropertyValue<ShowDataLabelsEnum>("ShowDataLabels"); }
			set { SetPropertyValue("ShowDataLabels", value); }
		}

		[NodePropertyDefinition()]
		[Category("State management")]
		[DefaultValue(true)]
		public bool RememberLayout
		{
			get { return GetPropertyValue<bool>("RememberLayout"); }
			set { SetPropertyValue("RememberLayout", value); }
		}

		// Visible only when Type is Map, and used only by the abstract dictionary; the markup
		// builder never writes it.
		[NodePropertyDefinition()]
		[Category("Map options")]
		[DefaultValue(QueryObjectPropertiesObject.MapType_Enum.Bubbles)]
		[BaseDesignerNodeVisibleResolver("Type")]
		public QueryObjectPropertiesObject.MapType_Enum MapType
		{
			get { return GetPropertyValue<QueryObjectPropertiesObject.MapType_Enum>("MapType"); }
			set { SetPropertyValue("MapType", value); }
		}

		[NodePropertyDefinition()]
		[Category("Map options")]
		[DefaultValue(QueryObjectPropertiesObject.Region_Enum.World)]
		[BaseDesignerNodeVisibleResolver("Type")]
		public QueryObjectPropertiesObject.Region_Enum Region
		{
			get { return GetPropertyValue<QueryObjectPropertiesObject.Region_Enum>("Region"); }
			set { SetPropertyValue("Region", value); }
		}

		// Visible only for a Map whose Region is Country. In the abstract output it is written as
		// a code looked up by GetCountryCode, not as the enum name.
		[NodePropertyDefinition()]
		[Category("Map options")]
		[DefaultValue(QueryObjectPropertiesObject.Country_Enum.Uruguay)]
		[BaseDesignerNodeVisibleResolver("Type:Region")]
		public QueryObjectPropertiesObject.Country_Enum Country
		{
			get { return GetPropertyValue<QueryObjectPropertiesObject.Country_Enum>("Country"); }
			set { SetPropertyValue("Country", value); }
		}
		
		// Visible only for a Map whose Region is Continent, and written there as the enum member
		// name.
		[NodePropertyDefinition()]
		[Category("Map options")]
		[DefaultValue(QueryObjectPropertiesObject.Continent_Enum.SouthAmerica)]
		[BaseDesignerNodeVisibleResolver("Type:Region")]
		public QueryObjectPropertiesObject.Continent_Enum Continent
		{
			get { return GetPropertyValue<QueryObjectPropertiesObject.Continent_Enum>("Continent"); }
			set { SetPropertyValue("Continent", value); }
		}	

		// Written as an empty attribute in markup when blank, but left out of the abstract
		// dictionary in that case.
		[NodePropertyDefinition()]
		[Category("General")]
		[DefaultValue("")]
		public string AutoRefreshGroup
		{
			get { return GetPropertyValue<string>("AutoRefreshGroup"); }
			set { SetPropertyValue("AutoRefreshGroup", value); }
		}
		
		// Wraps the attribute list in a self-closing element. For example, an attribute text of
		// ControlName="X" Height="470" becomes <gxQueryViewer ControlName="X" Height="470"  />,
		// keeping the trailing space each attribute carries.
		public string GetWebForm(WebFormPart webFormPart)
		{
			return string.Format("<gxQueryViewer {0} />", GetUserControlProperties(webFormPart));
		}

		// Builds the attribute list for the form markup. Booleans are written as the literals
		// "True" and "False". Variable bindings use the escaped "&amp;" prefix because the result
		// is markup. Keep attribute names in step with GetQueryPropertiesAbstract, which writes
		// the same settings in another vocabulary.
		private string GetUserControlProperties(WebFormPart webFormPart)
		{
			StringBuilder queryPropertiesBuilder = new StringBuilder();
			// Resolves the id declared by the ControlDef attribute, whose pattern is
			// "QueryViewer_{InternalName}", into the concrete control name.
			queryPropertiesBuilder.AppendFormat("ControlName=\"{0}\" ", GetControlNameFromId("QueryViewer"));
			queryPropertiesBuilder.AppendFormat("Height=\"{0}\" ", Height);
			queryPropertiesBuilder.AppendFormat("Width=\"{0}\" ", Width);
			queryPropertiesBuilder.AppendFormat("FontFamily=\"{0}\" ", FontFamily);
			queryPropertiesBuilder.AppendFormat("FontSize=\"{0}\" ", FontSize);
			// Color.Name gives the known color name, such as "Black" for the default. For a color
			// built from ARGB values it gives the hex digits instead, such as "ff336699".
			queryPropertiesBuilder.AppendFormat("FontColor=\"{0}\" ", FontColor.Name);
			queryPropertiesBuilder.AppendFormat("XAxisTitle=\"{0}\" ", xAxisTitle);
			queryPropertiesBuilder.AppendFormat("YAxisTitle=\"{0}\" ", yAxisTitle);
			queryPropertiesBuilder.AppendFormat("AutoRefreshGroup=\"{0}\" ", AutoRefreshGroup);
			queryPropertiesBuilder.AppendFormat("PageSize=\"{0}\" ", PageSize);
			queryPropertiesBuilder.AppendFormat("ExportHeader=\"{0}\" ", ExportHeader);
			queryPropertiesBuilder.AppendFormat("HideMeasuresPropertiesBox=\"{0}\" ", HideMeasuresPropertiesBox ? "True" : "False");
			queryPropertiesBuilder.AppendFormat("ExportToPDF=\"{0}\" ", ExportToPDF ? "True" : "False");		
			queryPropertiesBuilder.AppendFormat("UseCache=\"{0}\" ", UseCache ? "True" : "False");
			queryPropertiesBuilder.AppendFormat("RememberLayout=\"{0}\" ", RememberLayout ? "True" : "False");
			queryPropertiesBuilder.AppendFormat("DisableExpandCollapse=\"{0}\" ", DisableExpandCollapse ? "True" : "False");
			queryPropertiesBuilder.AppendFormat("DisableColumnSort=\"{0}\" ", DisableColumnSort ? "True" : "False");
			queryPropertiesBuilder.AppendFormat("ShowValues=\"{0}\" ", ShowValues ? "True" : "False");
			queryPropertiesBuilder.AppendFormat("AutoResize=\"{0}\" ", AutoResize ? "True" : "False");
			queryPropertiesBuilder.AppendFormat("Paging=\"{0}\" ", Paging ? "True" : "False");
			queryPropertiesBuilder.AppendFormat("ExportToXML=\"{0}\" ", ExportToXML ? "True" : "False");
			queryPropertiesBuilder.AppendFormat("ExportToHTML=\"{0}\" ", ExportToHTML ? "True" : "False");
			queryPropertiesBuilder.AppendFormat("ExportToXLS=\"{0}\" ", ExportToXLS ? "True" : "False");
			queryPropertiesBuilder.AppendFormat("ExportToXLSX=\"{0}\" ", ExportToXLSX ? "True" : "False");
			queryPropertiesBuilder.AppendFormat("ShrinkToFit=\"{0}\" ", ShrinkToFit ? "True" : "False");
			
			// A reference that no longer resolves in the model still writes Object from the
			// reference's own text, but ObjectName is left out because obj is null.
			if(Object != null)
			{
				KBObject obj = Object.GetKBObject(webFormPart.Model);
				queryPropertiesBuilder.AppendFormat("Object=\"{0}\" ", Object.ToString());
				if(obj != null)
					queryPropertiesBuilder.AppendFormat("ObjectName=\"{0}\" ", obj.Name);
			}
			// Each binding points at a hidden variable declared by a VariableDef attribute on the
			// class. With the pattern "{InternalName}_Axes" and an InternalName of "Sales", this
			// attribute refers to "Sales_Axes". The leading "&" marks a variable and is escaped as
			// "&amp;" inside the markup.
			queryPropertiesBuilder.AppendFormat("Axes=\"&amp;{0}\" ", GetVariableNameFromId("Axes"));
			queryPropertiesBuilder.AppendFormat("DragAndDropData=\"&amp;{0}\" ", GetVariableNameFromId("DragAndDropData"));
			queryPropertiesBuilder.AppendFormat("FilterChangedData=\"&amp;{0}\" ", GetVariableNameFromId("FilterChangedData"));
			queryPropertiesBuilder.AppendFormat("ItemClickData=\"&amp;{0}\" ", GetVariableNameFromId("ItemClickData"));
			queryPropertiesBuilder.AppendFormat("ItemCollapseData=\"&amp;{0}\" ", GetVariableNameFromId("ItemCollapseData"));
			queryPropertiesBuilder.AppendFormat("ItemDoubleClickData=\"&amp;{0}\" ", GetVariableNameFromId("ItemDoubleClickData"));
			queryPropertiesBuilder.AppendFormat("ItemExpandData=\"&amp;{0}\" ", GetVariableNameFromId("ItemExpandData"));
			queryPropertiesBuilder.AppendFormat("Parameters=\"&amp;{0}\" ", GetVariableNameFromId("Parameters"));
			queryPropertiesBuilder.AppendFormat("AllowChangeAxesOrder=\"{0}\" ", AllowChangeAxesOrder ? "True" : "False");
			// The ExportHeaderSize property is written under the attribute name
			// ExportHeaderHeight, and the abstract dictionary uses the same key.
			queryPropertiesBuilder.AppendFormat("ExportHeaderHeight=\"{0}\" ", ExportHeaderSize);
			// Writes the enum member name as produced by ToString, with no translation table.
			queryPropertiesBuilder.AppendFormat("XAxisLabels=\"{0}\" ", XAxisLabels.ToString());

			// Translates the enum into display strings that contain spaces. In the two combined
			// types, "&amp;" decodes to "&", so ColumnLine reads as "Column & Line". A value that
			// matches no case writes no ChartType attribute.
			switch(ChartType)
			{
				case ChartTypeEnum.Column:
					queryPropertiesBuilder.Append("ChartType=\"Column\" ");
					break;
				case ChartTypeEnum.Column3D:
					queryPropertiesBuilder.Append("ChartType=\"Column 3D\" ");
					break;
				case ChartTypeEnum.StackedColumn:
					queryPropertiesBuilder.Append("ChartType=\"Stacked column\" ");
					break;
				case ChartTypeEnum.StackedColumn3D:
					queryPropertiesBuilder.Append("ChartType=\"Stacked column 3D\" ");
					break;
				case ChartTypeEnum.Bar:
					queryPropertiesBuilder.Append("ChartType=\"Bar\" ");
					break;
				case ChartTypeEnum.StackedBar:
					queryPropertiesBuilder.Append("ChartType=\"Stacked bar\" ");
					break;
				case ChartTypeEnum.Area:
					queryPropertiesBuilder.Append("ChartType=\"Area\" ");
					break;
				case ChartTypeEnum.StackedArea:
					queryPropertiesBuilder.Append("ChartType=\"Stacked area\" ");
					break;
				case ChartTypeEnum.Line:
					queryPropertiesBuilder.Append("ChartType=\"Line\" ");
					break;
				case ChartTypeEnum.Timeline:
					queryPropertiesBuilder.Append("ChartType=\"Timeline\" ");
					break;
				case ChartTypeEnum.Pie:
					queryPropertiesBuilder.Append("ChartType=\"Pie\" ");
					break;
				case ChartTypeEnum.Pie3D:
					queryPropertiesBuilder.Append("ChartType=\"Pie3D\" ");
					break;
				case ChartTypeEnum.Doughnut:
					queryPropertiesBuilder.Append("ChartType=\"Doughnut\" ");
					break;
				case ChartTypeEnum.Funnel:
					queryPropertiesBuilder.Append("ChartType=\"Funnel\" ");
					break;
				case ChartTypeEnum.ColumnLine:
					queryPropertiesBuilder.Append("ChartType=\"Column &amp; Line\" ");
					break;
				case ChartTypeEnum.Column3DLine:
					queryPropertiesBuilder.Append("ChartType=\"Column 3D &amp; Line\" ");
					break;
			}

			// OnlyFunctionTypeSelector is written as "Indicators only" and BothSelectors as "All",
			// so the enum names do not match the written text.
			switch(AxesSelectors)
			{
				case AxesSelectorsEnum.BothSelectors:
					queryPropertiesBuilder.Append("ShowAxesSelectors=\"All\" ");
					break;
				case AxesSelectorsEnum.OnlyValuesSelector:
					queryPropertiesBuilder.Append("ShowAxesSelectors=\"Values only\" ");
					break;
				case AxesSelectorsEnum.OnlyFunctionTypeSelector:
					queryPropertiesBuilder.Append("ShowAxesSelectors=\"Indicators only\" ");
					break;
				case AxesSelectorsEnum.NoneSelector:
					queryPropertiesBuilder.Append("ShowAxesSelectors=\"None\" ");
					break;
			}

			// Only ColumnsArea and RowsArea produce the attribute; any other value of
			// ShowDataLabels leaves it out.
			switch(ShowDataLabels)
			{
				case ShowDataLabelsEnum.ColumnsArea:
					queryPropertiesBuilder.Append("ShowDataLabelsIn=\"Columns\" ");
					break;
				case ShowDataLabelsEnum.RowsArea:
					queryPropertiesBuilder.Append("ShowDataLabelsIn=\"Rows\" ");
					break;
			}

			// Writes the Type enum member name unchanged. The map-only settings are not appended
			// here, unlike in the abstract dictionary.
			queryPropertiesBuilder.AppendFormat("Type=\"{0}\" ", Type.ToString()); 
			// Both renderer properties go through the markup mapping, which has exactly two
			// outputs.
			queryPropertiesBuilder.AppendFormat("PreferredRendererForQueryViewerCharts=\"{0}\" ", GetValueForQueryRenderEnumHTML(PreferredRendererForQueryViewerCharts));
			queryPropertiesBuilder.AppendFormat("PreferredRendererForQueryViewerPivotsAndTables=\"{0}\" ", GetValueForQueryRenderEnumHTML(PreferredRendererForQueryViewerPivotsAndTables));
			return queryPropertiesBuilder.ToString();
		}

		// Uses the model of FormDesignerPart for the layout call, while webFormPart only serves
		// the object lookup inside GetQueryPropertiesAbstract.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			Dictionary<string, Object> queryPropertiesAbstract = GetQueryPropertiesAbstract(webFormPart);
			return WebLayoutHelper.UserControl(FormDesignerPart.Model, GetControlNameFromId("QueryViewer"), "QueryViewer", queryPropertiesAbstract);
		}

		// Mirrors GetUserControlProperties with the differences a dictionary needs: blank titles
		// and group are skipped, bindings use a raw "&", and enum values use compact identifiers.
		// Map options are added only for the Map type. Dictionary.Add throws on a repeated key, so
		// each key must be added exactly once on every path.
		private Dictionary<string, Object> GetQueryPropertiesAbstract(WebFormPart webFormPart)
		{
			Dictionary<string, Object> queryPropAbstract = new Dictionary<string, Object>();
			queryPropAbstract.Add("Height", Height);
			queryPropAbstract.Add("Width", Width);
			queryPropAbstract.Add("FontFamily", FontFamily);
			queryPropAbstract.Add("FontSize", FontSize);
			queryPropAbstract.Add("FontColor", FontColor.Name);

			// Skipped when null or empty, so the consumer sees no XAxisTitle key instead of an
			// empty value.
			if(!string.IsNullOrEmpty(xAxisTitle))
				queryPropAbstract.Add("XAxisTitle", xAxisTitle);

			if(!string.IsNullOrEmpty(yAxisTitle))
				queryPropAbstract.Add("YAxisTitle", yAxisTitle);

			if(!string.IsNullOrEmpty(AutoRefreshGroup))
				queryPropAbstract.Add("AutoRefreshGroup", AutoRefreshGroup);

			queryPropAbstract.Add("PageSize", PageSize);
			queryPropAbstract.Add("ExportHeader", ExportHeader);
			queryPropAbstract.Add("HideMeasuresPropertiesBox", HideMeasuresPropertiesBox ? "True" : "False");
			queryPropAbstract.Add("ExportToPDF", ExportToPDF ? "True" : "False");
			queryPropAbstract.Add("UseCache", UseCache ? "True" : "False");
			queryPropAbstract.Add("RememberLayout", RememberLayout ? "True" : "False");
			queryPropAbstract.Add("DisableExpandCollapse", DisableExpandCollapse ? "True" : "False");
			queryPropAbstract.Add("DisableColumnSort", DisableColumnSort ? "True" : "False");
			queryPropAbstract.Add("ShowValues", ShowValues ? "True" : "False");
			queryPropAbstract.Add("AutoResize", AutoResize ? "True" : "False");
			queryPropAbstract.Add("Paging", Paging ? "True" : "False");
			queryPropAbstract.Add("ExportToXML", ExportToXML ? "True" : "False");
			queryPropAbstract.Add("ExportToHTML", ExportToHTML ? "True" : "False");
			queryPropAbstract.Add("ExportToXLS", ExportToXLS ? "True" : "False");
			queryPropAbstract.Add("ExportToXLSX", ExportToXLSX ? "True" : "False");
			queryPropAbstract.Add("ShrinkToFit", ShrinkToFit ? "True" : "False");
			queryPropAbstract.Add("AllowChangeAxesOrder", AllowChangeAxesOrder ? "True" : "False");
			queryPropAbstract.Add("ExportHeaderHeight", ExportHeaderSize);

			if(Object != null)
			{
				// Same resolution rule as the markup path: Object is added whenever the reference
				// exists, and ObjectName only when the model returns the object.
				KBObject obj = Object.GetKBObject(webFormPart.Model);
				queryPropAbstract.Add("Object", Object.ToString());
				if(obj != null)
					queryPropAbstract.Add("ObjectName", obj.Name);
			}
			// The value is plain text here, not markup, so the variable marker stays a bare "&".
			// With InternalName "Sales" this gives "&Sales_Axes", matching the
			// "{InternalName}_Axes" pattern.
			queryPropAbstract.Add("Axes", string.Format("&{0}", GetVariableNameFromId("Axes")));
			queryPropAbstract.Add("DragAndDropData", string.Format("&{0}", GetVariableNameFromId("DragAndDropData")));
			queryPropAbstract.Add("FilterChangedData", string.Format("&{0}", GetVariableNameFromId("FilterChangedData")));
			queryPropAbstract.Add("ItemClickData", string.Format("&{0}", GetVariableNameFromId("ItemClickData")));
			queryPropAbstract.Add("ItemCollapseData", string.Format("&{0}", GetVariableNameFromId("ItemCollapseData")));
			queryPropAbstract.Add("ItemDoubleClickData", string.Format("&{0}", GetVariableNameFromId("ItemDoubleClickData")));
			queryPropAbstract.Add("ItemExpandData", string.Format("&{0}", GetVariableNameFromId("ItemExpandData")));
			queryPropAbstract.Add("Parameters", string.Format("&{0}", GetVariableNameFromId("Parameters")));
			// Uses the abstract mapping, which yields "flash" or "htmlandjs" instead of the names
			// written into markup.
			queryPropAbstract.Add("PreferredRendererForQueryViewerCharts", GetValueForQueryRenderEnumAbstract(PreferredRendererForQueryViewerCharts));
			queryPropAbstract.Add("PreferredRendererForQueryViewerPivotsAndTables", GetValueForQueryRenderEnumAbstract(PreferredRendererForQueryViewerPivotsAndTables));
			queryPropAbstract.Add("XAxisLabels", XAxisLabels.ToString());

			// Uses identifiers without spaces, such as "Column3DLine" where the markup writes
			// "Column 3D &amp; Line". Unmatched values again add no key.
			switch(ChartType)
			{
				case ChartTypeEnum.Column:
					queryPropAbstract.Add("ChartType", "Column");
					break;
				case ChartTypeEnum.Column3D:
					queryPropAbstract.Add("ChartType", "Column3D");
					break;
				case ChartTypeEnum.StackedColumn:
					queryPropAbstract.Add("ChartType", "StackedColumn");
					break;
				case ChartTypeEnum.StackedColumn3D:
					queryPropAbstract.Add("ChartType", "StackedColumn3D");	
					break;
				case ChartTypeEnum.Bar:
					queryPropAbstract.Add("ChartType", "Bar");
					break;
				case ChartTypeEnum.StackedBar:
					queryPropAbstract.Add("ChartType", "StackedBar");
					break;
				case ChartTypeEnum.Area:
					queryPropAbstract.Add("ChartType", "Area");
					break;
				case ChartTypeEnum.StackedArea:
					queryPropAbstract.Add("ChartType", "StackedArea");	
					break;
				case ChartTypeEnum.Line:
					queryPropAbstract.Add("ChartType", "Line");	
					break;
				case ChartTypeEnum.Timeline:
					queryPropAbstract.Add("ChartType", "Timeline");
					break;
				case ChartTypeEnum.Pie:
					queryPropAbstract.Add("ChartType", "Pie");
					break;
				case ChartTypeEnum.Pie3D:
					queryPropAbstract.Add("ChartType", "Pie3D");
					break;
				case ChartTypeEnum.Doughnut:
					queryPropAbstract.Add("ChartType", "Doughnut");
					break;
				case ChartTypeEnum.Funnel:
					queryPropAbstract.Add("ChartType", "Funnel");
					break;
				case ChartTypeEnum.ColumnLine:
					queryPropAbstract.Add("ChartType", "ColumnLine");
					break;
				case ChartTypeEnum.Column3DLine:
					queryPropAbstract.Add("ChartType", "Column3DLine");
					break;
			}

			// Here the written value equals the enum member name, unlike the display text used in
			// markup.
			switch(AxesSelectors)
			{
				case AxesSelectorsEnum.BothSelectors:
					queryPropAbstract.Add("ShowAxesSelectors", "BothSelectors");
					break;
				case AxesSelectorsEnum.OnlyValuesSelector:
					queryPropAbstract.Add("ShowAxesSelectors", "OnlyValuesSelector");
					break;
				case AxesSelectorsEnum.OnlyFunctionTypeSelector:
					queryPropAbstract.Add("ShowAxesSelectors", "OnlyFunctionTypeSelector");
					break;
				case AxesSelectorsEnum.NoneSelector:
					queryPropAbstract.Add("ShowAxesSelectors", "NoneSelector");
					break;
			}

			switch(ShowDataLabels)
			{
				case ShowDataLabelsEnum.ColumnsArea:
					queryPropAbstract.Add("ShowDataLabelsIn", "Columns");
					break;
				case ShowDataLabelsEnum.RowsArea:
					queryPropAbstract.Add("ShowDataLabelsIn", "Rows");
					break;
			}

			// Type is always added, and it is added before the Map check that may append up to
			// three more keys.
			queryPropAbstract.Add("Type", Type.ToString());

			// For a Map, MapType and Region are always added. Continent adds its name and Country
			// adds a looked-up code. Any other region, such as the default World, adds neither.
			// For example, Region Country with the default Country adds MapType, Region and
			// Country.
			if(Type == QueryViewerNode.TypeEnum.Map)
			{
				queryPropAbstract.Add("MapType", MapType.ToString());
				queryPropAbstract.Add("Region", Region.ToString());
				
				if(Region == Genexus.Common.Properties.QueryObjectPropertiesObject.Region_Enum.Continent)
					queryPropAbstract.Add("Continent", Continent.ToString());
				else if(Region == Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.Region_Enum.Country)
					queryPropAbstract.Add("Country", GetCountryCode(Country));
			}

			return queryPropAbstract;
		}

		// Finds, by reflection, the public static fields of Country_Values that are compile-time
		// constants (IsLiteral and not IsInitOnly) and whose name equals the enum member name. It
		// reads the first match as a string and removes "id_". A hypothetical constant with value
		// "id_AB" yields "AB". Replace removes every occurrence of "id_", not just a leading one.
		// No match returns null, and that null is then stored as the Country value.
		private string GetCountryCode(QueryObjectPropertiesObject.Country_Enum countryEnum){
			string fieldVal = typeof(QueryObjectPropertiesObject.Country_Values).GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public)
				.Where(x => x.IsLiteral && !x.IsInitOnly && x.Name == countryEnum.ToString())
				.Select(x => x.GetValue(null)).Cast<string>().FirstOrDefault();

			if(fieldVal != null)
				return fieldVal.Replace("id_", "");
			else
				return null;
		}

		// Only the one named enum member maps to "flash"; every other value, whatever it is, falls
		// to the default "htmlandjs".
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

		// The markup counterpart of GetValueForQueryRenderEnumAbstract, with the same two-way
		// split but different output strings, so the two must change together.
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

		// An iterator, so nothing runs until the caller enumerates it. It yields ten variables,
		// one for each VariableDef id on the class. Each one is a new Variable attached to the web
		// panel's variable collection, typed by parsing a type name, and paired with the id the
		// bindings resolve through GetVariableNameFromId.
		IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varParts)
		{
			// Requires that the part belongs to a WebPanel. The as cast yields null for any other
			// object, and the next line dereferences wp once enumeration starts.
			WebPanel wp = varParts.KBObject as WebPanel;

			// A fresh Variable is created before each parse, so every yielded FormVariable owns
			// its own instance even though the local is reused.
			Genexus.Common.Variable variable = new Genexus.Common.Variable(wp.Variables);
			DataType.ParseInto(wp.Model, "QueryViewerDragAndDropData", variable);
			yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(variable, "DragAndDropData");

			variable = new Genexus.Common.Variable(wp.Variables);
			DataType.ParseInto(wp.Model, "QueryViewerItemExpandData", variable);
			yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(variable, "ItemExpandData");

			variable = new Genexus.Common.Variable(wp.Variables);
			DataType.ParseInto(wp.Model, "QueryViewerItemCollapseData", variable);
			yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(variable, "ItemCollapseData");

			variable = new Genexus.Common.Variable(wp.Variables);
			DataType.ParseInto(wp.Model, "QueryViewerFilterChangedData", variable);
			yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(variable, "FilterChangedData");

			variable = new Genexus.Common.Variable(wp.Variables);
			DataType.ParseInto(wp.Model, "QueryViewerItemClickData", variable);
			yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(variable, "ItemClickData");

			variable = new Genexus.Common.Variable(wp.Variables);
			DataType.ParseInto(wp.Model, "QueryViewerItemDoubleClickData", variable);
			yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(variable, "ItemDoubleClickData");

			variable = new Genexus.Common.Variable(wp.Variables);
			// Axes and Parameters are collection types. The two dotted names that follow parse a
			// type named under each collection for the single Axis and Parameter variables.
			DataType.ParseInto(wp.Model, "QueryViewerAxes", variable);
			yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(variable, "Axes");

			variable = new Genexus.Common.Variable(wp.Variables);
			DataType.ParseInto(wp.Model, "QueryViewerAxes.Axis", variable);
			yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(variable, "Axis");

			variable = new Genexus.Common.Variable(wp.Variables);
			DataType.ParseInto(wp.Model, "QueryViewerParameters", variable);
			yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(variable, "Parameters");

			variable = new Genexus.Common.Variable(wp.Variables);
			DataType.ParseInto(wp.Model, "QueryViewerParameters.Parameter", variable);
			yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(variable, "Parameter");
		}

		// Returns true for every property name it does not handle. Names are compared with
		// ordinal, case-sensitive string.Equals, so a differently cased name also falls through to
		// true. For example, with Type Map and Region Continent, Continent is visible, Country is
		// hidden and ChartType is hidden.
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			if (string.Equals(propertyName, "ChartType"))
			{
				// Reads Type from the supplied property bag, while the map checks below read this
				// node's own Type and Region properties. The two sources can differ if the bag is
				// not this node's bag.
				return propertyBag.GetPropertyValue<QueryViewerNode.TypeEnum>("Type") != QueryViewerNode.TypeEnum.Table && propertyBag.GetPropertyValue<QueryViewerNode.TypeEnum>("Type") != QueryViewerNode.TypeEnum.PivotTable && propertyBag.GetPropertyValue<QueryViewerNode.TypeEnum>("Type") != Nodes.QueryViewerNode.TypeEnum.Map;
			}

			if (string.Equals(propertyName, "MapType") || string.Equals(propertyName, "Region"))
			{
				return Type == Nodes.QueryViewerNode.TypeEnum.Map;
			}

			if (string.Equals(propertyName, "Country"))
			{
				// Requires both conditions. A Country value left over from an earlier Region
				// choice stays stored but hidden once Region changes.
				return Type == Nodes.QueryViewerNode.TypeEnum.Map && Region == Genexus.Common.Properties.QueryObjectPropertiesObject.Region_Enum.Country;
			}

			if (string.Equals(propertyName, "Continent"))
			{
				return Type == Nodes.QueryViewerNode.TypeEnum.Map && Region == Genexus.Common.Properties.QueryObjectPropertiesObject.Region_Enum.Continent;
			}

			return true;
		}

		public override int GetHelpPageId()
		{
			return 20183;
		}
	}
}
