/*
 * Defines the designer node for a query viewer control on a web panel. The node stores the
 * viewer's settings as node properties and turns them into output for the web form generator.
 * GetWebForm writes the settings as attributes of a single gxQueryViewer markup element.
 * GetAbstractWebForm passes them as a name-to-value dictionary to WebLayoutHelper.UserControl.
 * Both forms bind the control's event and data attributes to the auto-created variables declared
 * on the class, GetVariables supplies those variables with their data types, and IsVisibleProperty
 * hides settings that do not apply to the current output type, region or resize mode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.GXplorer.Common;
using Artech.GXplorer.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Types;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.Common.PropertyDefinitions.QueryViewerProperties;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The {InternalName} templates take the node's internal name, so a node named Sales declares a
    /// control QueryViewer_Sales and variables such as Sales_Axes. The last argument of each
    /// VariableDef (Parameter, Axes, ItemClickData and so on) is the same id that GetVariables
    /// passes to each FormVariable and that the form builders pass to GetVariableNameFromId. The
    /// ten ids must stay matched across all three places, or a variable would be declared without a
    /// type or referenced without being declared.
    /// </summary>
    [NodeDefinition("QueryViewer", CaptionProperties = "InternalName:Object", InternalNameDescription = "ControlName", InternalNameVisible = true, Resources = typeof(LanviRa.Resources.Icons))]
	[ControlDef("QueryViewer_{InternalName}", ControlType_Enum.Text, ControlVisibilityType_Enum.ReadOnly)]
	[VariableDef("{InternalName}_Parameter", VariableVisibilityType_Enum.PrivateAutoCreated, "Parameter")]
	[VariableDef("{InternalName}_Parameters", VariableVisibilityType_Enum.PrivateAutoCreated, "Parameters")]
	[VariableDef("{InternalName}_Axis", VariableVisibilityType_Enum.PrivateAutoCreated, "Axis")]
	[VariableDef("{InternalName}_Axes", VariableVisibilityType_Enum.PrivateAutoCreated, "Axes")]
	[VariableDef("{InternalName}_ItemClickData", VariableVisibilityType_Enum.PrivateAutoCreated, "ItemClickData")]
	[VariableDef("{InternalName}_ItemDoubleClickData", VariableVisibilityType_Enum.PrivateAutoCreated, "ItemDoubleClickData")]
	[VariableDef("{InternalName}_FilterChangedData", VariableVisibilityType_Enum.PrivateAutoCreated, "FilterChangedData")]
	[VariableDef("{InternalName}_ItemExpandData", VariableVisibilityType_Enum.PrivateAutoCreated, "ItemExpandData")]
	[VariableDef("{InternalName}_ItemCollapseData", VariableVisibilityType_Enum.PrivateAutoCreated, "ItemCollapseData")]
	[VariableDef("{InternalName}_DragAndDropData", VariableVisibilityType_Enum.PrivateAutoCreated, "DragAndDropData")]
	public class QueryViewerNode:BaseDesignerNode, IWebFormGenerator,IAbstractWebFormGenerator, IVariablesGenerator, INodeIsVisibleProperty
	{
		// The caption combines the internal name with the referenced query's fully qualified name
		// when both exist. For example, "Grid1" and "Module.Query" give "Grid1 - Module.Query".
		// With only a name it shows the name alone, and with no name it falls back to the base
		// caption.
		public override string InternalCaption
        {
            get
            {
                string objString = null;

                if (!string.IsNullOrEmpty(InternalName))
                {
                    // A missing reference leaves objString null, so the caption shows only the
                    // internal name.
                    if (Object != null)
                    {
                        objString = Object.GetFullQualifiedName(Model);
                    }

					if (!string.IsNullOrEmpty(objString))
					{
						return InternalName + " - " + objString;
					}

					return InternalName;
                }
                
				return base.InternalCaption;
            }
        }

		// Holds the reference to the query object the viewer displays. Both form builders resolve
		// it against the web form's model to add its name.
		[NodePropertyDefinition(), DefaultValue("")]
		[Category("Data Bindings")]
		[KBObjectReferenceSettings(typeof (QueryObject))]
		public KBObjectReference Object
		{
			// This accessor and the plain ones below store values under a string key. Each key
			// must equal the property name exactly, or the getter and setter would read and write
			// different entries.
			get { return GetPropertyValue<KBObjectReference>("Object"); }
			set { SetPropertyValue("Object", value); }
		}

		[NodePropertyDefinition]
        [DefaultValue("false")]
		[Category("Data Bindings")]
		[Description("Allow Elements Order Change")]
		public bool AllowChangeAxesOrder
		{
			get { return GetPropertyValue<bool>("AllowChangeAxesOrder"); }
			set { SetPropertyValue("AllowChangeAxesOrder", value); }
		}


		// This accessor and others like it delegate to a shared property definition that reads and
		// writes the node's Attributes bag. In the abstract form, those definitions also supply
		// the dictionary key through their Name.
		[NodePropertyDefinition(Definition=typeof(ClassProperty))]
		public GenericThemeClassReference Class
		{
			get { return ClassProperty.Instance.GetValue(this.Attributes); }
			set { ClassProperty.Instance.SetValue(this.Attributes, value); }
		}
		
		[NodePropertyDefinition]
		[DefaultValue("false")]
		[Category("Appearance")]
		public bool AutoResize
		{
			get { return GetPropertyValue<bool>("AutoResize"); }
			set { SetPropertyValue("AutoResize", value); }
		}

		// Has no NodePropertyDefinition of its own. It is read through its property definition by
		// IsVisibleProperty and is passed only into the abstract form, never into the markup.
		public QueryViewerAutoResizeType AutoResizeType
		{
			get { return QueryViewerAutoResizeTypeProperty.Instance.GetValue(this.Attributes); }
			set { QueryViewerAutoResizeTypeProperty.Instance.SetValue(this.Attributes, value); }
		}

		// IsVisibleProperty reads both AutoResize and AutoResizeType to decide whether Width is
		// shown. Height below follows the same rule with the opposite resize direction.
		[NodePropertyDefinition(ValidResolverType = typeof (Jalnora.Genexus.Common.Resolvers.MeasureValidResolver))]
		[BaseDesignerNodeVisibleResolver("AutoResize:AutoResizeType")]
		[DefaultValue("100%")]
		[Category("Appearance")]
		public string Width
		{
			get { return GetPropertyValue<string>("Width"); }
			set { SetPropertyValue("Width", value); }
		}

		[NodePropertyDefinition(ValidResolverType = typeof (Jalnora.Genexus.Common.Resolvers.MeasureValidResolver))]
		[BaseDesignerNodeVisibleResolver("AutoResize:AutoResizeType")]
		[DefaultValue("100%")]
		[Category("Appearance")]
		public string Height
		{
			get { return GetPropertyValue<string>("Height"); }
			set { SetPropertyValue("Height", value); }
		}

		[NodePropertyDefinition(Definition=typeof(AutoRefreshGroupProperty))]
		public string AutoRefreshGroup
		{
			get { return AutoRefreshGroupProperty.Instance.GetValue(this.Attributes); }
			set { AutoRefreshGroupProperty.Instance.SetValue(this.Attributes, value); }
		}

		[NodePropertyDefinition]
		[DefaultValue("false")]
		[Category("Behavior")]
		public bool DisableColumnSort
		{
			get { return GetPropertyValue<bool>("DisableColumnSort"); }
			set { SetPropertyValue("DisableColumnSort", value); }
		}

		[NodePropertyDefinition(Definition=typeof(AllowSelectionProperty))]
		public bool AllowSelection
		{
			get { return AllowSelectionProperty.Instance.GetValue(this.Attributes); }
			set { AllowSelectionProperty.Instance.SetValue(this.Attributes, value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(true)]
		[Category("Behavior")]
		public bool RememberLayout
		{
			get { return GetPropertyValue<bool>("RememberLayout"); }
			set { SetPropertyValue("RememberLayout", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(false)]
		[Category("Behavior\\Export")]
		public bool ExportToXML
		{
			get { return GetPropertyValue<bool>("ExportToXML"); }
			set { SetPropertyValue("ExportToXML", value); }
		}
	
		[NodePropertyDefinition]
		[DefaultValue(true)]
		[Category("Behavior\\Export")]
		public bool ExportToHTML
		{
			get { return GetPropertyValue<bool>("ExportToHTML"); }
			set { SetPropertyValue("ExportToHTML", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(false)]
		[Category("Behavior\\Export")]
		public bool ExportToXLS
		{
			get { return GetPropertyValue<bool>("ExportToXLS"); }
			set { SetPropertyValue("ExportToXLS", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(true)]
		[Category("Behavior\\Export")]
		public bool ExportToXLSX
		{
			get { return GetPropertyValue<bool>("ExportToXLSX"); }
			set { SetPropertyValue("ExportToXLSX", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(true)]
		[Category("Behavior\\Export")]
		public bool ExportToPDF
		{
			get { return GetPropertyValue<bool>("ExportToPDF"); }
			set { SetPropertyValue("ExportToPDF", value); }
		}

		[NodePropertyDefinition(Definition=typeof(OutputTypeProperty))]
		public QueryObjectPropertiesObject.OutputType_Enum OutputType
		{
			get { return OutputTypeProperty.Instance.GetValue(this.Attributes); }
			set { OutputTypeProperty.Instance.SetValue(this.Attributes, value); }
		}

		[NodePropertyDefinition]
		[Category("Output")]
		public string Title
		{
			get { return GetPropertyValue<string>("Title"); }
			set { SetPropertyValue("Title", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(false)]
		[Category("Output")]
		public bool ShowValues
		{
			get { return GetPropertyValue<bool>("ShowValues"); }
			set { SetPropertyValue("ShowValues", value); }
		}

		[NodePropertyDefinition(Definition=typeof(ShowDataAsProperty))]
		public QueryObjectPropertiesObject.ShowDataAs_Enum ShowDataAs
		{
			get { return ShowDataAsProperty.Instance.GetValue(this.Attributes); }
			set { ShowDataAsProperty.Instance.SetValue(this.Attributes, value); }
		}

		[NodePropertyDefinition(Definition=typeof(OrientationProperty))]
		public QueryObjectPropertiesObject.Orientation_Enum Orientation
		{
			get { return OrientationProperty.Instance.GetValue(this.Attributes); }
			set { OrientationProperty.Instance.SetValue(this.Attributes, value); }
		}

		[NodePropertyDefinition(Definition=typeof(IncludeTrendProperty))]
		public bool IncludeTrend
		{
			get { return IncludeTrendProperty.Instance.GetValue(this.Attributes); }
			set { IncludeTrendProperty.Instance.SetValue(this.Attributes, value); }
		}

		[NodePropertyDefinition(Definition=typeof(TrendPeriodProperty))]
		public QueryObjectPropertiesObject.TrendPeriod_Enum TrendPeriod
		{
			get { return TrendPeriodProperty.Instance.GetValue(this.Attributes); }
			set { TrendPeriodProperty.Instance.SetValue(this.Attributes, value); }
		}

		[NodePropertyDefinition(Definition=typeof(IncludeSparklineProperty))]
		public bool IncludeSparkline
		{
			get { return IncludeSparklineProperty.Instance.GetValue(this.Attributes); }
			set { IncludeSparklineProperty.Instance.SetValue(this.Attributes, value); }
		}

		[NodePropertyDefinition(Definition=typeof(IncludeMaxAndMinProperty))]
		public bool IncludeMaxAndMin
		{
			get { return IncludeMaxAndMinProperty.Instance.GetValue(this.Attributes); }
			set { IncludeMaxAndMinProperty.Instance.SetValue(this.Attributes, value); }
		}

		// The default is Line. IsVisibleProperty hides this setting for table, pivot table and map
		// output, but GetAbstractWebForm always includes it whatever the output type.
		[NodePropertyDefinition()]
		[DefaultValue(QueryObjectPropertiesObject.ChartType_Enum.Line)]
		[Category("Output\\Chart options")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Type")]
		public QueryObjectPropertiesObject.ChartType_Enum ChartType
		{
			get { return GetPropertyValue<QueryObjectPropertiesObject.ChartType_Enum>("ChartType"); }
			set { SetPropertyValue("ChartType", value); }
		}

		[NodePropertyDefinition()]
		[DefaultValue(QueryObjectPropertiesObject.PlotSeries_Enum.Each_element_of_the_collection)]
		[Category("Output\\Chart options")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Type")]
		public QueryObjectPropertiesObject.PlotSeries_Enum PlotSeries
		{
			get { return GetPropertyValue<QueryObjectPropertiesObject.PlotSeries_Enum>("PlotSeries"); }
			set { SetPropertyValue("PlotSeries", value); }
		}

		[NodePropertyDefinition()]
		[Category("Output\\Chart options")]
		public QueryObjectPropertiesObject.XAxisLabels_Enum XAxisLabels
		{
			get { return GetPropertyValue<QueryObjectPropertiesObject.XAxisLabels_Enum>("XAxisLabels"); }
			set { SetPropertyValue("XAxisLabels", value); }
		}

		[NodePropertyDefinition()]
		[Category("Output\\Chart options")]
		[DefaultValue(false)]
		public bool XAxisIntersectionAtZero
		{
			get { return GetPropertyValue<bool>("XAxisIntersectionAtZero"); }
			set { SetPropertyValue("XAxisIntersectionAtZero", value); }
		}

		[NodePropertyDefinition()]
		[Category("Output\\Chart options")]
		public string XAxisTitle
		{
			get { return GetPropertyValue<string>("XAxisTitle"); }
			set { SetPropertyValue("XAxisTitle", value); }
		}

		[NodePropertyDefinition()]
		[Category("Output\\Chart options")]
		public string YAxisTitle
		{
			get { return GetPropertyValue<string>("YAxisTitle"); }
			set { SetPropertyValue("YAxisTitle", value); }
		}

		[NodePropertyDefinition()]
		[DefaultValue(true)]
		[Category("Output\\Pivot table and table options")]
		public bool Paging
		{
			get { return GetPropertyValue<bool>("Paging"); }
			set { SetPropertyValue("Paging", value); }
		}

		[NodePropertyDefinition(ValidResolverType = typeof (Jalnora.Genexus.Common.Resolvers.MeasureValidResolver))]
		[DefaultValue("10")]
		[Category("Output\\Pivot table and table options")]
		public string PageSize
		{
			get { return GetPropertyValue<string>("PageSize"); }
			set { SetPropertyValue("PageSize", value); }
		}

		[NodePropertyDefinition()]
		[DefaultValue(QueryObjectPropertiesObject.ShowDataLabelsIn_Enum.Columns)]
		[Category("Output\\Pivot table and table options")]
		public QueryObjectPropertiesObject.ShowDataLabelsIn_Enum ShowDataLabelsIn
		{
			get { return GetPropertyValue<QueryObjectPropertiesObject.ShowDataLabelsIn_Enum>("ShowDataLabelsIn"); }
			set { SetPropertyValue("ShowDataLabelsIn", value); }
		}

		[NodePropertyDefinition()]
		[DefaultValue(QueryObjectPropertiesObject.TotalForRows_Enum.Totals)]
		[Category("Output\\Pivot table and table options")]
		public QueryObjectPropertiesObject.TotalForRows_Enum TotalForRows
		{
			get { return GetPropertyValue<QueryObjectPropertiesObject.TotalForRows_Enum>("TotalForRows"); }
			set { SetPropertyValue("TotalForRows", value); }
		}

		[NodePropertyDefinition()]
		[DefaultValue(QueryObjectPropertiesObject.TotalForColumns_Enum.Totals)]
		[Category("Output\\Pivot table and table options")]
		public QueryObjectPropertiesObject.TotalForColumns_Enum TotalForColumns
		{
			get { return GetPropertyValue<QueryObjectPropertiesObject.TotalForColumns_Enum>("TotalForColumns"); }
			set { SetPropertyValue("TotalForColumns", value); }
		}

		[NodePropertyDefinition(Definition=typeof(MapTypeProperty))]
		public QueryObjectPropertiesObject.MapType_Enum MapType
		{
			get { return MapTypeProperty.Instance.GetValue(this.Attributes); }
			set { MapTypeProperty.Instance.SetValue(this.Attributes, value); }
		}

		// Region is only consulted when OutputType is Map, both for visibility and when building
		// the abstract form.
		[NodePropertyDefinition()]
		[DefaultValue(QueryObjectPropertiesObject.Region_Enum.World)]
		[Category("Output\\Map options")]
		[BaseDesignerNodeVisibleResolver("OutputType")]
		public QueryObjectPropertiesObject.Region_Enum Region
		{
			get { return GetPropertyValue<QueryObjectPropertiesObject.Region_Enum>("Region"); }
			set { SetPropertyValue("Region", value); }
		}

		// Continent and Country are mutually exclusive. Which one is used depends on Region, and
		// both are ignored unless the output is a map.
		[NodePropertyDefinition()]
		[DefaultValue(QueryObjectPropertiesObject.Continent_Enum.Asia)]
		[Category("Output\\Map options")]
		[BaseDesignerNodeVisibleResolver("OutputType:Region")]
		public QueryObjectPropertiesObject.Continent_Enum Continent
		{
			get { return GetPropertyValue<QueryObjectPropertiesObject.Continent_Enum>("Continent"); }
			set { SetPropertyValue("Continent", value); }
		}

		[NodePropertyDefinition()]
		[DefaultValue(QueryObjectPropertiesObject.Country_Enum.United_States_of_America)]
		[Category("Output\\Map options")]
		[BaseDesignerNodeVisibleResolver("OutputType:Region")]
		public QueryObjectPropertiesObject.Country_Enum Country
		{
			get { return GetPropertyValue<QueryObjectPropertiesObject.Country_Enum>("Country"); }
			set { SetPropertyValue("Country", value); }
		}

		// Wraps the attribute string in a self-closing gxQueryViewer element. Each attribute ends
		// with a space, so the result reads like `<gxQueryViewer ControlName="..." ... />`.
		public string GetWebForm(WebFormPart webFormPart)
		{
			return string.Format(
				"<gxQueryViewer {0} />",
				GetUserControlProperties(webFormPart));
		}

		// Writes every attribute as Name="value" followed by a space. Property values are inserted
		// into the attribute text as they stand, and booleans are written as True or False.
		private string GetUserControlProperties(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			
			// Uses the same id, "QueryViewer", as GetAbstractWebForm, so both forms name the same
			// control.
			sb.AppendFormat("ControlName=\"{0}\" ", GetControlNameFromId("QueryViewer"));

			sb.AppendFormat("Height=\"{0}\" ", Height);
			sb.AppendFormat("Width=\"{0}\" ", Width);

			sb.AppendFormat("XAxisTitle=\"{0}\" ", XAxisTitle);
			sb.AppendFormat("YAxisTitle=\"{0}\" ", YAxisTitle);

			sb.AppendFormat("AutoRefreshGroup=\"{0}\" ", AutoRefreshGroup);

			sb.AppendFormat("PageSize=\"{0}\" ", PageSize);

			sb.AppendFormat("ExportToPDF=\"{0}\" ", ExportToPDF ? "True" : "False");

			sb.AppendFormat("RememberLayout=\"{0}\" ", RememberLayout ? "True" : "False");

			sb.AppendFormat("DisableColumnSort=\"{0}\" ", DisableColumnSort ? "True" : "False");

			sb.AppendFormat("ShowValues=\"{0}\" ", ShowValues ? "True" : "False");

			sb.AppendFormat("AutoResize=\"{0}\" ", AutoResize ? "True" : "False");

			sb.AppendFormat("Paging=\"{0}\" ", Paging ? "True" : "False");

			sb.AppendFormat("ExportToXML=\"{0}\" ", ExportToXML ? "True" : "False");
			sb.AppendFormat("ExportToHTML=\"{0}\" ", ExportToHTML ? "True" : "False");
			sb.AppendFormat("ExportToXLS=\"{0}\" ", ExportToXLS ? "True" : "False");
			sb.AppendFormat("ExportToXLSX=\"{0}\" ", ExportToXLSX ? "True" : "False");

			// Object is written from the reference itself. ObjectName is added only when the
			// reference resolves to a KB object in the web form's model.
			if (Object != (KBObjectReference)null)
			{
				var objRef = Object.GetKBObject(webFormPart.Model);
				sb.AppendFormat("Object=\"{0}\" ", Object.ToString());
				if (objRef != null)
					sb.AppendFormat("ObjectName=\"{0}\" ", objRef.Name);
			}

			// Event and data attributes bind to the auto-created variables declared on the class.
			// The "&amp;" prefix makes the attribute read "&Name", a variable reference, once the
			// markup is parsed. For example, InternalName "Sales" would give something like
			// Axes="&amp;Sales_Axes", depending on what GetVariableNameFromId returns.
			sb.AppendFormat("Axes=\"&amp;{0}\" ", GetVariableNameFromId("Axes"));
			sb.AppendFormat("DragAndDropData=\"&amp;{0}\" ", GetVariableNameFromId("DragAndDropData"));
			sb.AppendFormat("FilterChangedData=\"&amp;{0}\" ", GetVariableNameFromId("FilterChangedData"));
			sb.AppendFormat("ItemClickData=\"&amp;{0}\" ", GetVariableNameFromId("ItemClickData"));
			sb.AppendFormat("ItemCollapseData=\"&amp;{0}\" ", GetVariableNameFromId("ItemCollapseData"));
			sb.AppendFormat("ItemDoubleClickData=\"&amp;{0}\" ", GetVariableNameFromId("ItemDoubleClickData"));
			sb.AppendFormat("ItemExpandData=\"&amp;{0}\" ", GetVariableNameFromId("ItemExpandData"));
			sb.AppendFormat("Parameters=\"&amp;{0}\" ", GetVariableNameFromId("Parameters"));

			sb.AppendFormat("AllowChangeAxesOrder=\"{0}\" ", AllowChangeAxesOrder ? "True" : "False");

			// XAxisLabels is written as the enum member name, with no translation.
			sb.AppendFormat("XAxisLabels=\"{0}\" ", XAxisLabels.ToString());
			// Only some chart types produce a ChartType attribute, and several use a display
			// spelling that differs from the enum name. For example, Pie_3D becomes "Pie3D" and
			// Stacked_column_3D becomes "Stacked column 3D".
			switch (ChartType)
			{
				case QueryObjectPropertiesObject.ChartType_Enum.Area:
					sb.Append("ChartType=\"Area\" ");
					break;
				case QueryObjectPropertiesObject.ChartType_Enum.Bar:
					sb.Append("ChartType=\"Bar\" ");
					break;
				// Values whose case only breaks, like this one, and any value not listed write no
				// ChartType attribute at all.
				case QueryObjectPropertiesObject.ChartType_Enum.Bubble:
					break;
				case QueryObjectPropertiesObject.ChartType_Enum.Column:
					sb.Append("ChartType=\"Column\" ");
					break;
				case QueryObjectPropertiesObject.ChartType_Enum.Column_3D:
					sb.Append("ChartType=\"Column 3D\" ");
					break;
				// The ampersand is written as "&amp;" because the value sits inside a markup
				// attribute; an unescaped "&" would break the attribute text.
				case QueryObjectPropertiesObject.ChartType_Enum.Column_3d____amp_Line:
					sb.Append("ChartType=\"Column 3D &amp; Line\" ");
					break;
				case QueryObjectPropertiesObject.ChartType_Enum.Column_____amp_Line:
					sb.Append("ChartType=\"Column &amp; Line\" ");
					break;
				case QueryObjectPropertiesObject.ChartType_Enum.Doughnut:
					sb.Append("ChartType=\"Doughnut\" ");
					break;
				case QueryObjectPropertiesObject.ChartType_Enum.Doughnut_2D:
					break;
				case QueryObjectPropertiesObject.ChartType_Enum.Funnel:
					sb.Append("ChartType=\"Funnel\" ");
					break;
				case QueryObjectPropertiesObject.ChartType_Enum.Line:
					sb.Append("ChartType=\"Line\" ");
					break;
				case QueryObjectPropertiesObject.ChartType_Enum.Object:
					break;
				case QueryObjectPropertiesObject.ChartType_Enum.Pie:
					sb.Append("ChartType=\"Pie\" ");
					break;
				case QueryObjectPropertiesObject.ChartType_Enum.Pie_3D:
					sb.Append("ChartType=\"Pie3D\" ");
					break;
				case QueryObjectPropertiesObject.ChartType_Enum.Pie_2D:
					break;
				case QueryObjectPropertiesObject.ChartType_Enum.Radar:
					break;
				case QueryObjectPropertiesObject.ChartType_Enum.Radar_Bar:
					break;
				case QueryObjectPropertiesObject.ChartType_Enum.Radar_Line:
					break;
				case QueryObjectPropertiesObject.ChartType_Enum.Range:
					break;
				case QueryObjectPropertiesObject.ChartType_Enum.Stacked_area:
					sb.Append("ChartType=\"Stacked area\" ");
					break;
				case QueryObjectPropertiesObject.ChartType_Enum.Stacked_area_2D:
					break;
				case QueryObjectPropertiesObject.ChartType_Enum.Stacked_bar:
					sb.Append("ChartType=\"Stacked bar\" ");
					break;
				case QueryObjectPropertiesObject.ChartType_Enum.Stacked_bar_2D:
					break;
				case QueryObjectPropertiesObject.ChartType_Enum.Stacked_column:
					sb.Append("ChartType=\"Stacked column\" ");
					break;
				case QueryObjectPropertiesObject.ChartType_Enum.Stacked_column_2D:
					break;
				case QueryObjectPropertiesObject.ChartType_Enum.Stacked_column_3D:
					sb.Append("ChartType=\"Stacked column 3D\" ");
					break;
				case QueryObjectPropertiesObject.ChartType_Enum.Stacked_column_3D_2D:
					break;
				case QueryObjectPropertiesObject.ChartType_Enum.Timeline:
					sb.Append("ChartType=\"Timeline\" ");	
					break;
			}

			// Only Columns and Rows produce an attribute. Any other value leaves ShowDataLabelsIn
			// out of the markup.
			switch (ShowDataLabelsIn)
			{
				case QueryObjectPropertiesObject.ShowDataLabelsIn_Enum.Columns:
					sb.Append("ShowDataLabelsIn=\"Columns\" ");
					break;
				case QueryObjectPropertiesObject.ShowDataLabelsIn_Enum.Rows:
					sb.Append("ShowDataLabelsIn=\"Rows\" ");
					break;
			}

			// Type is the output type's enum member name, so Pivot_table is written with its
			// underscore.
			sb.AppendFormat("Type=\"{0}\" ", OutputType.ToString());

			return sb.ToString();
		}

		// Builds the abstract form from the property dictionary, using the same control name as
		// GetWebForm and the control type "QueryViewer".
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			var webFormDict = this.GetQueryPropertiesAbstract(webFormPart);

			return WebLayoutHelper.UserControl(this.FormDesignerPart.Model, GetControlNameFromId("QueryViewer"), "QueryViewer", webFormDict);
		}

		// Unlike the markup form, this dictionary holds typed values (enums, booleans, the class
		// reference) rather than strings. It also carries settings the markup omits, such as
		// Class, ShowDataAs, Orientation, trend options, Title, AutoResizeType, PlotSeries and the
		// map options. Dictionary.Add throws on a duplicate key, so each property definition's
		// Name must differ from every literal key added here.
		private Dictionary<string, object> GetQueryPropertiesAbstract(WebFormPart webFormPart)
		{
			var queryWebPart = new Dictionary<string, object>();

			queryWebPart.Add(ClassProperty.Instance.Name, Class);
			// AutoRefreshGroup and Title are skipped when null, empty or whitespace only.
			// XAxisTitle and YAxisTitle use IsNullOrEmpty instead, so a title of only spaces is
			// still added.
			if (!String.IsNullOrWhiteSpace(AutoRefreshGroup))
				queryWebPart.Add(AutoRefreshGroupProperty.Instance.Name, AutoRefreshGroup);
		
			queryWebPart.Add(AllowSelectionProperty.Instance.Name, AllowSelection);
			queryWebPart.Add(ShowDataAsProperty.Instance.Name, ShowDataAs);
			queryWebPart.Add(OrientationProperty.Instance.Name, Orientation);
			queryWebPart.Add(IncludeTrendProperty.Instance.Name, IncludeTrend);
			queryWebPart.Add(TrendPeriodProperty.Instance.Name, TrendPeriod);
			queryWebPart.Add(IncludeSparklineProperty.Instance.Name, IncludeSparkline);
			queryWebPart.Add(IncludeMaxAndMinProperty.Instance.Name, IncludeMaxAndMin);
			queryWebPart.Add(MapTypeProperty.Instance.Name, MapType);

			queryWebPart.Add("Height", Height);
			queryWebPart.Add("Width", Width);

			if (!String.IsNullOrWhiteSpace(Title))
				queryWebPart.Add("Title", Title);
			queryWebPart.Add("XAxisIntersectionAtZero", XAxisIntersectionAtZero);
			if (!String.IsNullOrEmpty(XAxisTitle))
				queryWebPart.Add("XAxisTitle", XAxisTitle);
			if (!String.IsNullOrEmpty(YAxisTitle))
				queryWebPart.Add("YAxisTitle", YAxisTitle);
			queryWebPart.Add("PageSize", PageSize);
			queryWebPart.Add("ExportToPDF", ExportToPDF);
			queryWebPart.Add("RememberLayout", RememberLayout);
			queryWebPart.Add("DisableColumnSort", DisableColumnSort);
			queryWebPart.Add("ShowValues", ShowValues);
			queryWebPart.Add("AutoResize", AutoResize);
			queryWebPart.Add("AutoResizeType", AutoResizeType);
			queryWebPart.Add("Paging", Paging);
			queryWebPart.Add("ExportToXML", ExportToXML);
			queryWebPart.Add("ExportToHTML", ExportToHTML);
			queryWebPart.Add("ExportToXLS", ExportToXLS);
			queryWebPart.Add("ExportToXLSX", ExportToXLSX);
			queryWebPart.Add("AllowChangeAxesOrder", AllowChangeAxesOrder);

			// The referenced object is resolved against the web form's model. A reference that
			// does not resolve leaves objRef null, and ObjectName is then left out.
			if (Object != null)
			{
				var objRef = Object.GetKBObject(webFormPart.Model);
				queryWebPart.Add("Object", Object.ToString());
				if (objRef != null)
					queryWebPart.Add("ObjectName", objRef.Name);
			}

			queryWebPart.Add("XAxisLabels", XAxisLabels);
			// ChartType is always added here, including the values for which the markup form
			// writes nothing.
			queryWebPart.Add("ChartType", ChartType);
			queryWebPart.Add("PlotSeries", PlotSeries);
			queryWebPart.Add("ShowDataLabelsIn", ShowDataLabelsIn);
			queryWebPart.Add(OutputTypeProperty.Instance.Name, OutputType);

			// Map settings are nested by condition. Region is added only for map output, then
			// either Continent or the converted country code depending on Region. For example, Map
			// with Region World adds Region alone, and Map with Region Country adds Region and
			// Country.
			if (OutputType == QueryObjectPropertiesObject.OutputType_Enum.Map)
			{
				queryWebPart.Add("Region", Region);
				if (Region == QueryObjectPropertiesObject.Region_Enum.Continent)
				{
					queryWebPart.Add("Continent", Continent);
				}
				else if (Region == QueryObjectPropertiesObject.Region_Enum.Country)
				{
					// Country is stored as a code string from GetCountryCode, not as the enum. It
					// may be null when no matching constant exists.
					queryWebPart.Add("Country", GetCountryCode(Country));
				}
			}

			// The abstract form holds raw values rather than markup, so the variable reference
			// uses a plain "&" prefix here, unlike the escaped "&amp;" in
			// GetUserControlProperties.
			queryWebPart.Add("Axes", string.Format("&{0}", GetVariableNameFromId("Axes")));
			queryWebPart.Add("DragAndDropData", string.Format("&{0}", GetVariableNameFromId("DragAndDropData")));
			queryWebPart.Add("FilterChangedData", string.Format("&{0}", GetVariableNameFromId("FilterChangedData")));
			queryWebPart.Add("ItemClickData", string.Format("&{0}", GetVariableNameFromId("ItemClickData")));
			queryWebPart.Add("ItemCollapseData", string.Format("&{0}", GetVariableNameFromId("ItemCollapseData")));
			queryWebPart.Add("ItemDoubleClickData", string.Format("&{0}", GetVariableNameFromId("ItemDoubleClickData")));
			queryWebPart.Add("ItemExpandData", string.Format("&{0}", GetVariableNameFromId("ItemExpandData")));
			queryWebPart.Add("Parameters", string.Format("&{0}", GetVariableNameFromId("Parameters")));

			return queryWebPart;
		}

		// Converts a Country_Enum member to a code by reflection over the public static fields of
		// Country_Values. It picks the field whose name equals the enum member's name and returns
		// that field's string value.
		private string GetCountryCode(QueryObjectPropertiesObject.Country_Enum countryEnum)
		{
			string countryId = typeof(QueryObjectPropertiesObject.Country_Values)
				.GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static)
				.Where(x => x.IsLiteral && !x.IsInitOnly && x.Name.ToString() == countryEnum.ToString())
				.Select(x => x.GetValue(null))
				.Cast<string>()
				.FirstOrDefault();

			// No constant with that name gives null, and the caller stores that null under the
			// Country key.
			if (countryId == null)
				return null;
			
			// Replace removes every "id_" in the value, not just a leading one. A value "id_abc"
			// gives "abc".
			return countryId.Replace("id_", "");
		}

		// Requires varPart.KBObject to be a WebPanel, since every variable is created in that
		// panel's variable collection and typed against its model. The method is an iterator, so
		// each variable is created only when the caller advances to it.
		IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varPart)
		{
			WebPanel wworigin = varPart.KBObject as WebPanel;

			// Each block creates a variable, sets its data type by parsing a type name against the
			// model, and wraps it in a FormVariable. The FormVariable carries the id matching the
			// class's VariableDef declarations.
			Variable draganddropdatavar = new Variable(wworigin.Variables);
			DataType.ParseInto(wworigin.Model, "QueryViewerDragAndDropData", draganddropdatavar);
			yield return new FormVariable(draganddropdatavar, "DragAndDropData");

			Variable itemexpanddatavar = new Variable(wworigin.Variables);
			DataType.ParseInto(wworigin.Model, "QueryViewerItemExpandData", itemexpanddatavar);
			yield return new FormVariable(itemexpanddatavar, "ItemExpandData");

			Variable itemcollapsedatavar = new Variable(wworigin.Variables);
			DataType.ParseInto(wworigin.Model, "QueryViewerItemCollapseData", itemcollapsedatavar);
			yield return new FormVariable(itemcollapsedatavar, "ItemCollapseData");

			Variable filterchangeddatavar = new Variable(wworigin.Variables);
			DataType.ParseInto(wworigin.Model, "QueryViewerFilterChangedData", filterchangeddatavar);
			yield return new FormVariable(filterchangeddatavar, "FilterChangedData");

			Variable itemclickdatavar = new Variable(wworigin.Variables);
			DataType.ParseInto(wworigin.Model, "QueryViewerItemClickData", itemclickdatavar);
			yield return new FormVariable(itemclickdatavar, "ItemClickData");

			Variable itemdoubleclickdatavar = new Variable(wworigin.Variables);
			DataType.ParseInto(wworigin.Model, "QueryViewerItemDoubleClickData", itemdoubleclickdatavar);
			yield return new FormVariable(itemdoubleclickdatavar, "ItemDoubleClickData");

			Variable axesvar = new Variable(wworigin.Variables);
			DataType.ParseInto(wworigin.Model, "QueryViewerAxes", axesvar);
			yield return new FormVariable(axesvar, "Axes");

			Variable axisvar = new Variable(wworigin.Variables);
			// The item variables use a dotted type name. It is parsed the same way as the
			// collection types above and gives the single Axis variable its type.
			DataType.ParseInto(wworigin.Model, "QueryViewerAxes.Axis", axisvar);
			yield return new FormVariable(axisvar, "Axis");

			Variable parametersvar = new Variable(wworigin.Variables);
			DataType.ParseInto(wworigin.Model, "QueryViewerParameters", parametersvar);
			yield return new FormVariable(parametersvar, "Parameters");

			Variable parametervar = new Variable(wworigin.Variables);
			DataType.ParseInto(wworigin.Model, "QueryViewerParameters.Parameter", parametervar);
			yield return new FormVariable(parametervar, "Parameter");
		}

		// Answers visibility for the settings that depend on other values and returns true for
		// every other property. AutoResize is read from this node, while AutoResizeType comes from
		// the supplied property bag.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "Width")
			{
				// With AutoResize on, Width stays visible only for vertical resizing, when the
				// width is still fixed. With AutoResize off, the check falls through and Width is
				// shown.
				if (AutoResize)
					return QueryViewerAutoResizeTypeProperty.Instance.GetValue(propertyBag) == QueryViewerAutoResizeType.Vertical;
			}

			if (propertyName == "Height")
			{
				// Mirrors the Width rule: Height stays visible only for horizontal resizing. For
				// example, AutoResize on with type Horizontal hides Width and shows Height.
				if (AutoResize)
					return QueryViewerAutoResizeTypeProperty.Instance.GetValue(propertyBag) == QueryViewerAutoResizeType.Horizontal;
			}

			if (propertyName == "ChartType")
			{
				// ChartType is hidden for pivot tables and tables.
				if (OutputType == QueryObjectPropertiesObject.OutputType_Enum.Pivot_table || OutputType == QueryObjectPropertiesObject.OutputType_Enum.Table)
					return false;

				// Of the remaining output types, only Map hides ChartType, so chart output shows
				// it.
				return OutputType != QueryObjectPropertiesObject.OutputType_Enum.Map;
			}

			if (propertyName == "Region")
			{
				// Region is shown only for map output. Otherwise it falls through to the final
				// true.
				if (OutputType != QueryObjectPropertiesObject.OutputType_Enum.Map)
					return false;
			}

			if (propertyName == "Continent")
			{
				// Continent needs both map output and Region set to Continent. Country below needs
				// Region set to Country, so at most one of the two is shown.
				if (OutputType != QueryObjectPropertiesObject.OutputType_Enum.Map || Region != QueryObjectPropertiesObject.Region_Enum.Continent)
					return false;
			}

			if (propertyName == "Country")
			{
				if (OutputType != QueryObjectPropertiesObject.OutputType_Enum.Map || Region != QueryObjectPropertiesObject.Region_Enum.Country)
					return false;
			}

			return true;
		}

		// Returns a fixed help page id for this node type.
		public override int GetHelpPageId()
        {
            return 20183;
        }
	}
}
