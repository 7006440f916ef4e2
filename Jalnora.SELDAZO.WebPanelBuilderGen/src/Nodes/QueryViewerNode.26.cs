/*
 * Describes a query viewer control as a designer node. Its settings are stored through
 * GetPropertyValue and SetPropertyValue under keys equal to the property names, and the class
 * attributes declare one control and ten VariableDef entries with Node visibility, named from the
 * node's InternalName. Two generators read the same settings. GetWebForm wraps the attribute text
 * from GetUserControlProperties in a gxQueryViewer element, and GetAbstractWebForm passes a
 * name-to-value dictionary from GetQueryPropertiesAbstract to WebLayoutHelper.UserControl. Both
 * bind control events to variables that GetVariables creates under matching ids, so renaming an id
 * means changing the attribute, both generators and GetVariables together. IsVisibleProperty hides
 * chart and map settings that do not fit the chosen output Type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Reflection;
using System.Drawing;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.Types;
using Artech.GXplorer.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region VariableNodes
	// Each VariableDef gives an id, Node visibility and a name template. For a node whose
	// InternalName is Sales, this entry names its variable Sales_ItemDoubleClickData. The same id
	// strings are passed to GetVariableNameFromId in both generators and used as the second
	// argument of each FormVariable in GetVariables.
	[VariableDef("ItemDoubleClickData", VariableVisibilityType_Enum.Node, "{InternalName}_ItemDoubleClickData", false)]
	#endregion

	#region VariableNodes
	[VariableDef("ItemClickData", VariableVisibilityType_Enum.Node, "{InternalName}_ItemClickData", false)]
	#endregion

	#region VariableNodes
	[VariableDef("Axis", VariableVisibilityType_Enum.Node, "{InternalName}_Axis", false)]
	#endregion

	#region VariableNodes
	[VariableDef("Axes", VariableVisibilityType_Enum.Node, "{InternalName}_Axes", false)]
	#endregion

	#region VariableNodes
	[VariableDef("ItemExpandData", VariableVisibilityType_Enum.Node, "{InternalName}_ItemExpandData", false)]
	#endregion

	#region VariableNodes
	[VariableDef("DragAndDropData", VariableVisibilityType_Enum.Node, "{InternalName}_DragAndDropData", false)]
	#endregion

	#region VariableNodes
	[VariableDef("FilterChangedData", VariableVisibilityType_Enum.Node, "{InternalName}_FilterChangedData", false)]
	#endregion

	#region VariableNodes
	[VariableDef("ItemCollapseData", VariableVisibilityType_Enum.Node, "{InternalName}_ItemCollapseData", false)]
	#endregion

	#region ControlNodes
	[ControlDef("QueryViewer", ControlType_Enum.Default, ControlVisibilityType_Enum.Node, "QueryViewer_{InternalName}", false)]
	#endregion

	#region ControlDesignerNodes
	[NodeDefinition("QueryViewer", false, "LanviRa.Resources.Icons, QueryViewer", typeof(LanviRa.Resources.Icons), InternalNameVisible=true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	[VariableDef("Parameter", VariableVisibilityType_Enum.Node, "{InternalName}_Parameter", false)]
	[VariableDef("Parameters", VariableVisibilityType_Enum.Node, "{InternalName}_Parameters", false)]
	public partial class QueryViewerNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator , IVariablesGenerator, INodeIsVisibleProperty
	{
		#region InternalCaption
		public override string InternalCaption 
		{
			get
			{
				// Shows the InternalName once one is set, and falls back to the base caption while
				// InternalName is null or empty.
				if (string.IsNullOrEmpty(this.InternalName)){return base.InternalCaption;}else{return InternalName;}
			}
		}
		#endregion

		/// <summary>General Category Properties</summary>
		#region AutoRefreshGroup
		[Category("General")]
		[DefaultValue("")]
		[NodePropertyDefinition()]
		public  string AutoRefreshGroup
		{
			get
			{
				// The key string must equal the property name. The HTML path always writes this
				// value, even when empty, while the abstract path leaves the key out for null or
				// empty.
				return GetPropertyValue<string>("AutoRefreshGroup");
			}
			set
			{
				SetPropertyValue("AutoRefreshGroup", value);
			}
		}
		#endregion

		/// <summary>Data Bindings Category Properties</summary>
		#region Object
		[Category("Data Bindings")]
		[DefaultValue("")]
		[KBObjectReferenceSettings(typeof(QueryObject))]
		[NodePropertyDefinition()]
		public Jalnora.Architecture.Common.Objects.KBObjectReference Object
		{
			get
			{
				// The reference is limited by KBObjectReferenceSettings to QueryObject and may be
				// null. When it is null, both generators emit neither Object nor ObjectName.
				return GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("Object");
			}
			set
			{
				SetPropertyValue("Object", value);
			}
		}
		#endregion

		#region UseCache
		[Category("Data Bindings")]
		[DefaultValue("false")]
		[NodePropertyDefinition()]
		public  bool UseCache
		{
			get
			{
				// The default is given as the string "false". Both generators turn the stored bool
				// into the text True or False.
				return GetPropertyValue<bool>("UseCache");
			}
			set
			{
				SetPropertyValue("UseCache", value);
			}
		}
		#endregion

		/// <summary>Appearance Category Properties</summary>
		#region ShrinkToFit
		[Category("Appearance")]
		[DefaultValue("false")]
		[NodePropertyDefinition()]
		public  bool ShrinkToFit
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
		#endregion

		#region AutoResize
		[Category("Appearance")]
		[DefaultValue("false")]
		[NodePropertyDefinition()]
		public  bool AutoResize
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
		#endregion

		#region Width
		/// <summary>
		/// Change the width of the Query Viewer   (values are Auto, empty(auto fill), or a number in pixel or %)
		/// </summary>
		[Category("Appearance")]
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[DefaultValue(@"580")]
		public  string Width
		{
			get
			{
				// Stored as text, not as a number, and checked by MeasureValidResolver. Both
				// generators copy it unchanged, so the default gives Width="580" in markup and a
				// Width entry of "580" in the dictionary.
				return GetPropertyValue<string>("Width");
			}
			set
			{
				SetPropertyValue("Width", value);
			}
		}
		#endregion

		#region Height
		/// <summary>
		/// Change the height of the Query Viewer (values are Auto, empty(auto fill), or a number in pixel or %)
		/// </summary>
		[Category("Appearance")]
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[DefaultValue(@"470")]
		public  string Height
		{
			get
			{
				// Same handling as Width, with 470 as the default text.
				return GetPropertyValue<string>("Height");
			}
			set
			{
				SetPropertyValue("Height", value);
			}
		}
		#endregion

		#region HideMeasuresPropertiesBox
		/// <summary>
		/// Hide measures properties box
		/// </summary>
		[Category("Appearance")]
		[DefaultValue("false")]
		[NodePropertyDefinition()]
		public  bool HideMeasuresPropertiesBox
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
		#endregion

		#region AxesSelectors
		[Category("Appearance")]
		[NodePropertyDefinition()]
		public  AxesSelectorsEnum AxesSelectors
		{
			get
			{
				// Unlike most settings here, this has no DefaultValue attribute. Each of the four
				// members that the generators test maps to a ShowAxesSelectors value, and any
				// other value writes no ShowAxesSelectors at all.
				return GetPropertyValue<AxesSelectorsEnum>("AxesSelectors");
			}
			set
			{
				SetPropertyValue("AxesSelectors", value);
			}
		}
		#endregion

		#region DisableExpandCollapse
		[Category("Appearance")]
		[DefaultValue(@"false")]
		[NodePropertyDefinition()]
		public  bool DisableExpandCollapse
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
		#endregion

		#region AllowChangeAxesOrder
		[Category("Appearance")]
		[DefaultValue("false")]
		[NodePropertyDefinition()]
		public  bool AllowChangeAxesOrder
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
		#endregion

		#region DisableColumnSort
		[Category("Appearance")]
		[DefaultValue("false")]
		[NodePropertyDefinition()]
		public  bool DisableColumnSort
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
		#endregion

		/// <summary>Appearance/Font Category Properties</summary>
		#region FontFamily
		[Category("Appearance/Font")]
		[DefaultValue(@"Verdana")]
		[NodePropertyDefinition()]
		public  string FontFamily
		{
			get
			{
				return GetPropertyValue<string>("FontFamily");
			}
			set
			{
				SetPropertyValue("FontFamily", value);
			}
		}
		#endregion

		#region FontSize
		[Category("Appearance/Font")]
		[DefaultValue(@"11")]
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		public  string FontSize
		{
			get
			{
				return GetPropertyValue<string>("FontSize");
			}
			set
			{
				SetPropertyValue("FontSize", value);
			}
		}
		#endregion

		#region FontColor
		[Category("Appearance/Font")]
		[DefaultValue("Black")]
		[NodePropertyDefinition()]
		public  System.Drawing.Color FontColor
		{
			get
			{
				// Written out through Color.Name. A named color such as Black gives "Black", while
				// a color built from ARGB values gives its eight hex digits instead.
				return GetPropertyValue<System.Drawing.Color>("FontColor");
			}
			set
			{
				SetPropertyValue("FontColor", value);
			}
		}
		#endregion

		/// <summary>Export Category Properties</summary>
		#region ExportHeader
		[Category("Export")]
		[DefaultValue("")]
		[NodePropertyDefinition()]
		public  string ExportHeader
		{
			get
			{
				return GetPropertyValue<string>("ExportHeader");
			}
			set
			{
				SetPropertyValue("ExportHeader", value);
			}
		}
		#endregion

		#region ExportHeaderSize
		[Category("Export")]
		[DefaultValue(@"0")]
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		public  string ExportHeaderSize
		{
			get
			{
				// Both generators emit this under the name ExportHeaderHeight, not
				// ExportHeaderSize.
				return GetPropertyValue<string>("ExportHeaderSize");
			}
			set
			{
				SetPropertyValue("ExportHeaderSize", value);
			}
		}
		#endregion

		#region ExportToXML
		[Category("Export")]
		[DefaultValue(true)]
		[NodePropertyDefinition()]
		public  bool ExportToXML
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
		#endregion

		#region ExportToHTML
		[Category("Export")]
		[DefaultValue(true)]
		[NodePropertyDefinition()]
		public  bool ExportToHTML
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
		#endregion

		#region ExportToXLS
		[Category("Export")]
		[DefaultValue(true)]
		[NodePropertyDefinition()]
		public  bool ExportToXLS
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
		#endregion

		#region ExportToXLSX
		[Category("Export")]
		[DefaultValue(true)]
		[NodePropertyDefinition()]
		public  bool ExportToXLSX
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
		#endregion

		#region ExportToPDF
		[Category("Export")]
		[DefaultValue(true)]
		[NodePropertyDefinition()]
		public  bool ExportToPDF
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
		#endregion

		/// <summary>Output Category Properties</summary>
		#region Type
		[Category("Output")]
		[NodePropertyDefinition()]
		public  TypeEnum Type
		{
			get
			{
				// Drives IsVisibleProperty and the map block in GetQueryPropertiesAbstract. Both
				// outputs write it as its enum member name.
				return GetPropertyValue<TypeEnum>("Type");
			}
			set
			{
				SetPropertyValue("Type", value);
			}
		}
		#endregion

		#region ChartType
		[Category("Output")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Type")]
		public  ChartTypeEnum ChartType
		{
			get
			{
				// The resolver argument OnParentChange:Type ties visibility to Type.
				// IsVisibleProperty hides this setting when Type is PivotTable, Table or Map, yet
				// both generators still write a ChartType value.
				return GetPropertyValue<ChartTypeEnum>("ChartType");
			}
			set
			{
				SetPropertyValue("ChartType", value);
			}
		}
		#endregion

		#region xAxisTitle
		/// <summary>
		/// X Axis Title
		/// </summary>
		[Category("Output")]
		[NodePropertyDefinition()]
		public  string xAxisTitle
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
		#endregion

		#region yAxisTitle
		/// <summary>
		/// Y Axis Title
		/// </summary>
		[Category("Output")]
		[NodePropertyDefinition()]
		public  string yAxisTitle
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
		#endregion

		#region PreferredRendererForQueryViewerCharts
		[Category("Output")]
		[NodePropertyDefinition()]
		public  QueryRenderEnum PreferredRendererForQueryViewerCharts
		{
			get
			{
				// Each generator translates this differently, through
				// GetValueForQueryRenderEnumHTML or GetValueForQueryRenderEnumAbstract. The same
				// holds for the pivots-and-tables renderer below.
				return GetPropertyValue<QueryRenderEnum>("PreferredRendererForQueryViewerCharts");
			}
			set
			{
				SetPropertyValue("PreferredRendererForQueryViewerCharts", value);
			}
		}
		#endregion

		#region PreferredRendererForQueryViewerPivotsAndTables
		[Category("Output")]
		[NodePropertyDefinition()]
		public  QueryRenderEnum PreferredRendererForQueryViewerPivotsAndTables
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
		#endregion

		#region Paging
		[Category("Output")]
		[DefaultValue(true)]
		[NodePropertyDefinition()]
		public  bool Paging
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
		#endregion

		#region PageSize
		[Category("Output")]
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[DefaultValue(@"10")]
		public  string PageSize
		{
			get
			{
				// Text checked by MeasureValidResolver. Both generators emit it even when Paging
				// is false.
				return GetPropertyValue<string>("PageSize");
			}
			set
			{
				SetPropertyValue("PageSize", value);
			}
		}
		#endregion

		#region XAxisLabels
		[Category("Output")]
		[NodePropertyDefinition()]
		public  XAxisLabelsEnum XAxisLabels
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
		#endregion

		#region ShowValues
		[Category("Output")]
		[DefaultValue(true)]
		[NodePropertyDefinition()]
		public  bool ShowValues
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
		#endregion

		#region ShowDataLabels
		[Category("Output")]
		[NodePropertyDefinition()]
		public  ShowDataLabelsEnum ShowDataLabels
		{
			get
			{
				// Only ColumnsArea and RowsArea produce a ShowDataLabelsIn value. Any other value
				// leaves that attribute or key out in both generators.
				return GetPropertyValue<ShowDataLabelsEnum>("ShowDataLabels");
			}
			set
			{
				SetPropertyValue("ShowDataLabels", value);
			}
		}
		#endregion

		/// <summary>State management Category Properties</summary>
		#region RememberLayout
		/// <summary>
		/// Leave this option checked if you want to store the pivot or chart layout set by the user
		/// when the parent object (grid, form or panel) is reloaded.
		/// </summary>
		[Category("State management")]
		[DefaultValue(true)]
		[NodePropertyDefinition()]
		public  bool RememberLayout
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
		#endregion

		/// <summary>Map options Category Properties</summary>
		#region MapType
		/// <summary>
		/// Regional or marker map
		/// </summary>
		[Category("Map options")]
		[DefaultValue(QueryObjectPropertiesObject.MapType_Enum.Regional)]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("Type")]
		public  Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.MapType_Enum MapType
		{
			get
			{
				// The map settings reach output only through GetQueryPropertiesAbstract, and only
				// when Type is Map. GetUserControlProperties writes none of MapType, Region,
				// Continent or Country.
				return GetPropertyValue<Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.MapType_Enum>("MapType");
			}
			set
			{
				SetPropertyValue("MapType", value);
			}
		}
		#endregion

		#region Region
		/// <summary>
		///  Region
		/// </summary>
		[Category("Map options")]
		[DefaultValue(QueryObjectPropertiesObject.Region_Enum.World)]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("Type")]
		public Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.Region_Enum Region
		{
			get
			{
				return GetPropertyValue<Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.Region_Enum>("Region");
			}
			set
			{
				SetPropertyValue("Region", value);
			}
		}
		#endregion

		#region Country
		/// <summary>
		/// Country
		/// </summary>
		[Category("Map options")]
		[DefaultValue(QueryObjectPropertiesObject.Country_Enum.UnitedStates)]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("Type:Region")]
		public Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.Country_Enum Country
		{
			get
			{
				// Visible only for a Map whose Region is Country. It is written as the code
				// returned by GetCountryCode, not as the enum name.
				return GetPropertyValue<Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.Country_Enum>("Country");
			}
			set
			{
				SetPropertyValue("Country", value);
			}
		}
		#endregion

		#region Continent
		/// <summary>
		/// Continent
		/// </summary>
		[Category("Map options")]
		[DefaultValue(QueryObjectPropertiesObject.Continent_Enum.NorthAmerica)]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("Type:Region")]
		public Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.Continent_Enum Continent
		{
			get
			{
				// Written as its enum member name, and only when Type is Map and Region is
				// Continent.
				return GetPropertyValue<Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.Continent_Enum>("Continent");
			}
			set
			{
				SetPropertyValue("Continent", value);
			}
		}
		#endregion

		#region Web Form

		#region GetWebForm
		public string GetWebForm(WebFormPart webFormPart)
		{
			// Because every attribute from GetUserControlProperties ends with a space, the result
			// reads like <gxQueryViewer ControlName="…" Height="470" Width="580" … />.
			return string.Format("<gxQueryViewer {0} />", GetUserControlProperties(webFormPart));
		}
		#endregion

		#region GetUserControlProperties
		private string GetUserControlProperties(WebFormPart webFormPart)
		{
			// Builds one run of name="value" pairs in a fixed order. Each AppendFormat ends with a
			// space so the next pair follows directly. Stored values are inserted as they are, and
			// flags are spelled True or False.
			StringBuilder properties = new StringBuilder();
			//ControlName
			properties.AppendFormat("ControlName=\"{0}\" ", this.GetControlNameFromId("QueryViewer"));

			properties.AppendFormat("Height=\"{0}\" ", Height);
			properties.AppendFormat("Width=\"{0}\" ", Width);
			properties.AppendFormat("FontFamily=\"{0}\" ", FontFamily);
			properties.AppendFormat("FontSize=\"{0}\" ", FontSize);
			properties.AppendFormat("FontColor=\"{0}\" ", FontColor.Name);
			// A null or empty title still produces the attribute, because formatting a null
			// argument gives an empty string, e.g. XAxisTitle="".
			properties.AppendFormat("XAxisTitle=\"{0}\" ", xAxisTitle);
			properties.AppendFormat("YAxisTitle=\"{0}\" ", yAxisTitle);
			properties.AppendFormat("AutoRefreshGroup=\"{0}\" ", AutoRefreshGroup);
			properties.AppendFormat("PageSize=\"{0}\" ", PageSize);
			properties.AppendFormat("ExportHeader=\"{0}\" ", ExportHeader);
			// The flags are spelled True or False the same way in the abstract path, so both
			// outputs agree on these values.
			properties.AppendFormat("HideMeasuresPropertiesBox=\"{0}\" ", (HideMeasuresPropertiesBox) ? "True" : "False");
			properties.AppendFormat("ExportToPDF=\"{0}\" ", (ExportToPDF) ? "True" : "False");

			// cache //
			properties.AppendFormat("UseCache=\"{0}\" ", (this.UseCache) ? "True" : "False");

			properties.AppendFormat("RememberLayout=\"{0}\" ", (RememberLayout) ? "True" : "False");
			properties.AppendFormat("DisableExpandCollapse=\"{0}\" ", (DisableExpandCollapse) ? "True" : "False");
			properties.AppendFormat("DisableColumnSort=\"{0}\" ", (DisableColumnSort) ? "True" : "False");
			properties.AppendFormat("ShowValues=\"{0}\" ", (ShowValues) ? "True" : "False");
			properties.AppendFormat("AutoResize=\"{0}\" ", (AutoResize) ? "True" : "False");
			properties.AppendFormat("Paging=\"{0}\" ", (Paging) ? "True" : "False");
			properties.AppendFormat("ExportToXML=\"{0}\" ", (ExportToXML) ? "True" : "False");
			properties.AppendFormat("ExportToHTML=\"{0}\" ", (ExportToHTML) ? "True" : "False");
			properties.AppendFormat("ExportToXLS=\"{0}\" ", (ExportToXLS) ? "True" : "False");
			properties.AppendFormat("ExportToXLSX=\"{0}\" ", (ExportToXLSX) ? "True" : "False");
			properties.AppendFormat("ShrinkToFit=\"{0}\" ", (ShrinkToFit) ? "True" : "False");

			//ObjectName
			if (this.Object != null)
			{
				// GetKBObject is called with the model of the part being generated. If the
				// reference no longer resolves, obj is null and ObjectName is left out. Only a
				// null Object reference skips this block.
				KBObject obj = Object.GetKBObject(webFormPart.Model);
				// Object is written from the reference's ToString before the lookup result is
				// checked. It therefore appears whenever the reference is set, even when
				// ObjectName does not.
				properties.AppendFormat("Object=\"{0}\" ", this.Object.ToString());
				if (obj != null)
					properties.AppendFormat("ObjectName=\"{0}\" ", obj.Name);
			}

			// These bind control events to the node's variables. The "&amp;" is the escaped "&"
			// variable prefix that this markup needs. For a node named Sales, this gives
			// Axes="&amp;Sales_Axes", following the VariableDef template.
			properties.AppendFormat("Axes=\"&amp;{0}\" ", this.GetVariableNameFromId("Axes"));
			properties.AppendFormat("DragAndDropData=\"&amp;{0}\" ", this.GetVariableNameFromId("DragAndDropData"));
			properties.AppendFormat("FilterChangedData=\"&amp;{0}\" ", this.GetVariableNameFromId("FilterChangedData"));
			properties.AppendFormat("ItemClickData=\"&amp;{0}\" ", this.GetVariableNameFromId("ItemClickData"));
			properties.AppendFormat("ItemCollapseData=\"&amp;{0}\" ", this.GetVariableNameFromId("ItemCollapseData"));
			properties.AppendFormat("ItemDoubleClickData=\"&amp;{0}\" ", this.GetVariableNameFromId("ItemDoubleClickData"));
			properties.AppendFormat("ItemExpandData=\"&amp;{0}\" ", this.GetVariableNameFromId("ItemExpandData"));
			properties.AppendFormat("Parameters=\"&amp;{0}\" ", this.GetVariableNameFromId("Parameters"));
			properties.AppendFormat("AllowChangeAxesOrder=\"{0}\" ", (AllowChangeAxesOrder)? "True" : "False");
			properties.AppendFormat("ExportHeaderHeight=\"{0}\" ", ExportHeaderSize);
			// XAxisLabels here, and Type further down, are written as enum member names from
			// ToString.
			properties.AppendFormat("XAxisLabels=\"{0}\" ", XAxisLabels.ToString());

			// Maps each chart type to the display text this element uses, with spaces; for
			// example, StackedColumn3D becomes "Stacked column 3D". A value missing from the
			// switch writes no ChartType, and ChartType is written even when Type is a table or
			// map.
			ChartTypeEnum chartTypeEnumValue = this.ChartType;

			switch(chartTypeEnumValue)
			{
				case ChartTypeEnum.Column:
					// These calls pass a literal with no arguments, but AppendFormat still parses
					// it as a format string. A literal containing a brace would throw a
					// FormatException.
					properties.AppendFormat("ChartType=\"Column\" ");
					break;
				case ChartTypeEnum.Column3D:
					properties.AppendFormat("ChartType=\"Column 3D\" ");
					break;
				case ChartTypeEnum.StackedColumn:
					properties.AppendFormat("ChartType=\"Stacked column\" ");
					break;
				case ChartTypeEnum.StackedColumn3D:
					properties.AppendFormat("ChartType=\"Stacked column 3D\" ");
					break;
				case ChartTypeEnum.Bar:
					properties.AppendFormat("ChartType=\"Bar\" ");
					break;
				case ChartTypeEnum.StackedBar:
					properties.AppendFormat("ChartType=\"Stacked bar\" ");
					break;
				case ChartTypeEnum.Area:
					properties.AppendFormat("ChartType=\"Area\" ");
					break;
				case ChartTypeEnum.StackedArea:
					properties.AppendFormat("ChartType=\"Stacked area\" ");
					break;
				case ChartTypeEnum.Line:
					properties.AppendFormat("ChartType=\"Line\" ");
					break;
				case ChartTypeEnum.Timeline:
					properties.AppendFormat("ChartType=\"Timeline\" ");
					break;
				case ChartTypeEnum.Pie:
					properties.AppendFormat("ChartType=\"Pie\" ");
					break;
				case ChartTypeEnum.Pie3D:
					properties.AppendFormat("ChartType=\"Pie3D\" ");
					break;
				case ChartTypeEnum.Doughnut:
					properties.AppendFormat("ChartType=\"Doughnut\" ");
					break;
				case ChartTypeEnum.Funnel:
					properties.AppendFormat("ChartType=\"Funnel\" ");
					break;
				case ChartTypeEnum.ColumnLine:
					// The ampersand is written already escaped as &amp; because the text lands
					// inside attribute markup.
					properties.AppendFormat("ChartType=\"Column &amp; Line\" ");
					break;
				case ChartTypeEnum.Column3DLine:
					properties.AppendFormat("ChartType=\"Column 3D &amp; Line\" ");
					break;
			}

			// The four selector values map to readable text such as "Values only". The abstract
			// path writes the enum member names instead.
			AxesSelectorsEnum axesSelectorsEnumValue = this.AxesSelectors;
			//check ShowAxesSelectors (All)
			if (axesSelectorsEnumValue == AxesSelectorsEnum.BothSelectors)
			{
				properties.AppendFormat("ShowAxesSelectors=\"All\" ");
			}
			// check ShowAxesSelectors (ValuesOnly)
			else if (axesSelectorsEnumValue == AxesSelectorsEnum.OnlyValuesSelector)
			{
				properties.AppendFormat("ShowAxesSelectors=\"Values only\" ");
			}
			// check ShowAxesSelectors (IndicatorsOnly)
			else if (axesSelectorsEnumValue == AxesSelectorsEnum.OnlyFunctionTypeSelector)
			{
				properties.AppendFormat("ShowAxesSelectors=\"Indicators only\" ");
			}
			// check ShowAxesSelectors (None)
			else if (axesSelectorsEnumValue == AxesSelectorsEnum.NoneSelector)
			{
				properties.AppendFormat("ShowAxesSelectors=\"None\" ");
			}

			ShowDataLabelsEnum showDataLabelsEnumValue = this.ShowDataLabels;

			if (showDataLabelsEnumValue == ShowDataLabelsEnum.ColumnsArea)
			{
				properties.AppendFormat("ShowDataLabelsIn=\"Columns\" ");
			}
			else if (showDataLabelsEnumValue == ShowDataLabelsEnum.RowsArea)
			{
				properties.AppendFormat("ShowDataLabelsIn=\"Rows\" ");
			}

			properties.AppendFormat("Type=\"{0}\" ", Type.ToString());

			// check PreferredRendererForQueryViewerCharts
			string preferredRendererEnumValue = GetValueForQueryRenderEnumHTML(this.PreferredRendererForQueryViewerCharts);
			properties.AppendFormat("PreferredRendererForQueryViewerCharts=\"{0}\" ", preferredRendererEnumValue);

			// check PreferredRendererForQueryViewerPivotsAndTables
			preferredRendererEnumValue = GetValueForQueryRenderEnumHTML(this.PreferredRendererForQueryViewerPivotsAndTables);
			properties.AppendFormat("PreferredRendererForQueryViewerPivotsAndTables=\"{0}\" ", preferredRendererEnumValue);

			// The text ends with a trailing space, which GetWebForm places just before "/>".
			return properties.ToString();
		}
		#endregion

		// Builds the settings dictionary, then passes it to WebLayoutHelper.UserControl with the
		// control name and the type name QueryViewer. The model given here comes from
		// FormDesignerPart, while the object lookup inside GetQueryPropertiesAbstract uses
		// webFormPart.Model.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{		
			Dictionary<string, object> props = this.GetQueryPropertiesAbstract(webFormPart);			
			return WebLayoutHelper.UserControl(this.FormDesignerPart.Model, this.GetControlNameFromId("QueryViewer"), "QueryViewer", props);
		}

		#region GetQueryPropertiesAbstract
		/// <returns>Dictionary</returns>
		private Dictionary<string, object> GetQueryPropertiesAbstract(WebFormPart webFormPart)
		{
			// Every key is added with Dictionary.Add, which throws ArgumentException on a repeated
			// key. A new entry must use a key that no other line in this method adds.
			Dictionary<string, object> properties = new Dictionary<string, object>();
			properties.Add("Height", this.Height);
			properties.Add("Width", this.Width);
			properties.Add("FontFamily", this.FontFamily);
			properties.Add("FontSize", this.FontSize);
			properties.Add("FontColor", this.FontColor.Name);
			// Unlike the HTML path, the two axis titles and AutoRefreshGroup are skipped when null
			// or empty, so the dictionary then has no key for them.
			if (!string.IsNullOrEmpty(xAxisTitle))
				properties.Add("XAxisTitle", xAxisTitle);
			if (!string.IsNullOrEmpty(yAxisTitle))
				properties.Add("YAxisTitle", yAxisTitle);
			if (!string.IsNullOrEmpty(AutoRefreshGroup))
				properties.Add("AutoRefreshGroup", AutoRefreshGroup);
			properties.Add("PageSize", PageSize);
			// PageSize and ExportHeader go in as stored, even when null or empty, so their keys
			// are always present.
			properties.Add("ExportHeader", ExportHeader);
			properties.Add("HideMeasuresPropertiesBox",(this.HideMeasuresPropertiesBox)?"True":"False");
			properties.Add("ExportToPDF",(this.ExportToPDF)?"True":"False");
			properties.Add("UseCache",(this.UseCache)?"True":"False");
			properties.Add("RememberLayout", (this.RememberLayout)?"True":"False");
			properties.Add("DisableExpandCollapse",(this.DisableExpandCollapse)?"True":"False");
			properties.Add("DisableColumnSort",(this.DisableColumnSort)?"True":"False");
			properties.Add("ShowValues",(this.ShowValues)?"True":"False");
			properties.Add("AutoResize",(this.AutoResize)?"True":"False");
			properties.Add("Paging",(this.Paging)?"True":"False");
			properties.Add("ExportToXML",(this.ExportToXML)?"True":"False");
			properties.Add("ExportToHTML",(this.ExportToHTML)?"True":"False");
			properties.Add("ExportToXLS",(this.ExportToXLS)?"True":"False");
			properties.Add("ExportToXLSX",(this.ExportToXLSX)?"True":"False");
			properties.Add("ShrinkToFit",(this.ShrinkToFit)?"True":"False");
			properties.Add("AllowChangeAxesOrder",(this.AllowChangeAxesOrder)?"True":"False");
			properties.Add("ExportHeaderHeight", this.ExportHeaderSize);

			if (this.Object != null)
			{
				// Same rule as the HTML path: the Object key appears whenever the reference is
				// set, and ObjectName appears only when the reference resolves in
				// webFormPart.Model.
				Jalnora.Architecture.Common.Objects.KBObject obj = Object.GetKBObject(webFormPart.Model);
				properties.Add("Object", this.Object.ToString());
				if (obj != null)
					properties.Add("ObjectName",obj.Name);
			}

			// This uses a plain "&" prefix and not "&amp;", because these values are not written
			// into attribute text directly. For a node named Sales this gives "&Sales_Axes".
			properties.Add("Axes", string.Format("&{0}", this.GetVariableNameFromId("Axes")));
			properties.Add("DragAndDropData", string.Format("&{0}", this.GetVariableNameFromId("DragAndDropData")));
			properties.Add("FilterChangedData", string.Format("&{0}", this.GetVariableNameFromId("FilterChangedData")));
			properties.Add("ItemClickData", string.Format("&{0}", this.GetVariableNameFromId("ItemClickData")));
			properties.Add("ItemCollapseData", string.Format("&{0}", this.GetVariableNameFromId("ItemCollapseData")));
			properties.Add("ItemDoubleClickData", string.Format("&{0}", this.GetVariableNameFromId("ItemDoubleClickData")));
			properties.Add("ItemExpandData", string.Format("&{0}", this.GetVariableNameFromId("ItemExpandData")));
			properties.Add("Parameters", string.Format("&{0}", this.GetVariableNameFromId("Parameters")));
			// Renderer entries use the short forms flash and htmlandjs, not the AdobeFlashPlayer
			// and JavaScript text of the HTML path.
			properties.Add("PreferredRendererForQueryViewerCharts", this.GetValueForQueryRenderEnumAbstract(this.PreferredRendererForQueryViewerCharts));
			properties.Add("PreferredRendererForQueryViewerPivotsAndTables", this.GetValueForQueryRenderEnumAbstract(this.PreferredRendererForQueryViewerPivotsAndTables));
			properties.Add("XAxisLabels", this.XAxisLabels.ToString());

			// Here the names have no spaces, e.g. "StackedColumn3D", except for the two combined
			// types. Those keep the markup-style "&amp;" text.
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

			// Here ShowAxesSelectors holds the enum member name, e.g. OnlyValuesSelector, not
			// "Values only" as in markup. A value outside the four cases adds no key.
			switch (AxesSelectors)
            {
                case AxesSelectorsEnum.BothSelectors:
                    properties.Add("ShowAxesSelectors", AxesSelectorsEnum.BothSelectors.ToString());
                    break;

                case AxesSelectorsEnum.OnlyValuesSelector:
                    properties.Add("ShowAxesSelectors", AxesSelectorsEnum.OnlyValuesSelector.ToString());
                    break;

                case AxesSelectorsEnum.OnlyFunctionTypeSelector:
                    properties.Add("ShowAxesSelectors", AxesSelectorsEnum.OnlyFunctionTypeSelector.ToString());
                    break;

                case AxesSelectorsEnum.NoneSelector:
                    properties.Add("ShowAxesSelectors", AxesSelectorsEnum.NoneSelector.ToString());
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

			// Map options are added only when Type is Map. Region is always added then, and at
			// most one of Continent or Country follows it. For Region Country, the value comes
			// from GetCountryCode.
			if(this.Type == TypeEnum.Map)
            {
                properties.Add("MapType", this.MapType.ToString());
                properties.Add("Region", this.Region.ToString());
			   if(Region == QueryObjectPropertiesObject.Region_Enum.Continent)
			   {
					properties.Add("Continent", this.Continent.ToString());
			   }

			   else if (Region == QueryObjectPropertiesObject.Region_Enum.Country)
			   {
					properties.Add("Country", this.GetCountryCode(Country));
			   }
			}
			
			return properties;
		}
		#endregion

		#endregion

		#region Get Values

		#region GetCountryCode
		// Uses reflection to find the public static fields of Country_Values that are const
		// (IsLiteral and not IsInitOnly, so static readonly fields are skipped) and whose name
		// equals the enum member's name. It reads the first match's value and strips "id_" from
		// it.
		private string GetCountryCode(QueryObjectPropertiesObject.Country_Enum countryEnum)
		{
			// FirstOrDefault gives null when no field has that name. Cast<string> throws
			// InvalidCastException if a matching constant is not a string.
			string annotationCountryCode = typeof(QueryObjectPropertiesObject.Country_Values).GetFields(BindingFlags.Static | BindingFlags.Public)
				.Where(x => x.IsLiteral && !x.IsInitOnly && x.Name == countryEnum.ToString()).Select(x => x.GetValue(null)).Cast<string>().FirstOrDefault();

			if (annotationCountryCode != null)
			{
				// Replace removes every occurrence of "id_", not only a leading one. A value made
				// of "id_" followed by a code yields just the code.
				return annotationCountryCode.Replace("id_", "");
			}
			// When null is returned, the dictionary stores null under the Country key.
			return null;
		}
		#endregion

		#region Get Values
		// Any member other than AdobeFlashPlayer falls to the default branch and gives htmlandjs.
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

        // Same decision as the abstract mapping, but with the longer attribute text:
        // AdobeFlashPlayer, or JavaScript for any other member.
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

		#endregion

		#region IVariablesGenerator
		#region GetVariables
		// This is an iterator, so nothing runs until the caller enumerates, and the WebPanel cast
		// happens on the first MoveNext. Each step creates a new Variable in the panel's Variables
		// collection, types it by parsing a data type name in the panel's model, and pairs it with
		// a VariableDef id. Ten variables result, one per VariableDef on the class.
		IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varParts)   
		{   
			WebPanel webPanel = varParts.KBObject as WebPanel;
			Variable variable;

			// Reusing the single local is harmless, because each step assigns a fresh Variable
			// before yielding it.
			variable = new Variable(webPanel.Variables);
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
			// The dotted type names are parsed in the same way as the plain ones. Axis and
			// Parameter get ids of their own that match their VariableDef entries.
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
		#endregion
		#region INodeIsVisibleProperty
		// Answers, by property name, whether a property is shown; any name not tested here is
		// visible. ChartType reads Type from the supplied propertyBag, while the map checks read
		// this node's own Type and Region. Example: with Type Map and Region Country, Region and
		// Country show, and Continent and ChartType are hidden.
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
            if (propertyName == "ChartType")
            {
                // ChartType is hidden for PivotTable, Table and Map, and shown for every other
                // Type.
                if (propertyBag.GetPropertyValue<TypeEnum>("Type") == TypeEnum.PivotTable || propertyBag.GetPropertyValue<TypeEnum>("Type") == TypeEnum.Table)
                    return false;
                else
                    return propertyBag.GetPropertyValue<TypeEnum>("Type") != TypeEnum.Map;
            }

            if (propertyName == "MapType")
            {
                return Type == TypeEnum.Map;
            }

            // Continent needs both conditions. With Type Map and Region World it stays hidden, and
            // Country is likewise shown only for a Map whose Region is Country.
            if (propertyName == "Continent")
            {
                if (Type == TypeEnum.Map && Region == QueryObjectPropertiesObject.Region_Enum.Continent)
                    return true;
                else
                    return false;
            }
            else if (propertyName == "Country")
            {
                if(Type == TypeEnum.Map)
                    return Region == QueryObjectPropertiesObject.Region_Enum.Country;
                else
                    return false;
            }
            else if(propertyName == "Region")
            {
				// Region shows for any Map, whatever its current value.
				if(Type == TypeEnum.Map)
                	return true;
				else
					return false;
            }

            else
                return true;
		}
		#endregion
		#region GetHelpPageId
		// Returns a constant that is the same for every node, whatever its settings.
		public override int GetHelpPageId()
		{
			return 20183;
		}
		#endregion
	}
	#endregion
}
