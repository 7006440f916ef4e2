/*
 * Describes a query viewer element for a web panel designer: the node keeps its settings as
 * designer properties and turns them into two outputs for the same control. GetWebForm wraps the
 * attribute text from GetUserControlProperties in a gxQueryViewer tag, while GetAbstractWebForm
 * passes the dictionary from GetQueryPropertiesAbstract to WebLayoutHelper.UserControl. The class
 * attributes declare one control and ten variables, each named from InternalName. GetVariables
 * yields a typed variable for each of those ten ids, and both form builders point to the
 * event-data variables through the same ids. IsVisibleProperty hides size, chart and map settings
 * that don't apply under the current AutoResize and OutputType choices.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Helpers;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.PropertyDefinitions.QueryViewerProperties;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Properties;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Each name template fills in the node's InternalName. With InternalName Sales, the control
	/// becomes QueryViewer_Sales and the Axes variable becomes Sales_Axes. The first argument of
	/// each VariableDef is an id string that also appears in the GetVariableNameFromId calls and in
	/// the FormVariable tags in GetVariables, so renaming one means renaming all three.
	/// </summary>
	[NodeDefinition("QueryViewer", false, "LanviRa.Resources.Icons, QueryViewer", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName:Object")]
	[VariableDef("Parameter", VariableVisibilityType_Enum.Always, "{InternalName}_Parameter", false)]
	[ControlDef("QueryViewer", ControlType_Enum.User, ControlVisibilityType_Enum.WebPanel, "QueryViewer_{InternalName}", false)]
	[VariableDef("Axis", VariableVisibilityType_Enum.Always, "{InternalName}_Axis", false)]
	[VariableDef("Axes", VariableVisibilityType_Enum.Always, "{InternalName}_Axes", false)]
	[VariableDef("Parameters", VariableVisibilityType_Enum.Always, "{InternalName}_Parameters", false)]
	[VariableDef("ItemDoubleClickData", VariableVisibilityType_Enum.Always, "{InternalName}_ItemDoubleClickData", false)]
	[VariableDef("FilterChangedData", VariableVisibilityType_Enum.Always, "{InternalName}_FilterChangedData", false)]
	[VariableDef("ItemCollapseData", VariableVisibilityType_Enum.Always, "{InternalName}_ItemCollapseData", false)]
	[VariableDef("ItemExpandData", VariableVisibilityType_Enum.Always, "{InternalName}_ItemExpandData", false)]
	[VariableDef("DragAndDropData", VariableVisibilityType_Enum.Always, "{InternalName}_DragAndDropData", false)]
	[VariableDef("ItemClickData", VariableVisibilityType_Enum.Always, "{InternalName}_ItemClickData", false)]
	public class QueryViewerNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, INodeIsVisibleProperty
	{
		#region Overrides

		// Builds the caption in three steps. Without an InternalName it falls back to the base
		// caption. Without a resolvable query name it shows InternalName alone. Otherwise it joins
		// both, so InternalName Sales with a query named SalesQuery reads "Sales - SalesQuery".
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(InternalName))
					return base.InternalCaption;

				// The reference may be unset, and then queryName stays null and the caption is
				// just InternalName.
				KBObjectReference query = Object;
				string queryName = query != null ? query.GetFullQualifiedName(this.Model) : null;
				if (string.IsNullOrEmpty(queryName))
					return InternalName;

				return InternalName + " - " + queryName;
			}
		}

		#endregion

		#region Properties

		// Only QueryObject references can be chosen here. Both form builders write the reference's
		// ToString text and, when the reference resolves in the model, the resolved object's name
		// as well.
		[NodePropertyDefinition]
		[DefaultValue("")]
		[Category("Data Bindings")]
		[KBObjectReferenceSettings(typeof(Jalnora.GXplorer.Common.Objects.QueryObject))]
		public KBObjectReference Object
		{
			get { return GetPropertyValue<KBObjectReference>("Object"); }
			set { SetPropertyValue("Object", value); }
		}

		// Plain properties read and write the node's property store under a string key equal to
		// the property name, so the key in the getter and the setter must match the property name
		// exactly.
		[NodePropertyDefinition]
		[DefaultValue("false")]
		[Category("Data Bindings")]
		[Description("Allow Elements Order Change")]
		public bool AllowChangeAxesOrder
		{
			get { return GetPropertyValue<bool>("AllowChangeAxesOrder"); }
			set { SetPropertyValue("AllowChangeAxesOrder", value); }
		}

		// Properties declared with a Definition type keep their value in Attributes through that
		// definition's shared Instance. Their metadata therefore lives in the definition class,
		// and the abstract form keys them by Instance.Name rather than by a literal string.
		[NodePropertyDefinition(Definition = typeof(ClassProperty))]
		public GenericThemeClassReference Class { get { return ClassProperty.Instance.GetValue(this.Attributes); } set { ClassProperty.Instance.SetValue(this.Attributes, value); } }

		[NodePropertyDefinition]
		[DefaultValue("false")]
		[Category("Appearance")]
		public bool AutoResize
		{
			get { return GetPropertyValue<bool>("AutoResize"); }
			set { SetPropertyValue("AutoResize", value); }
		}

		// Has no NodePropertyDefinition attribute of its own. IsVisibleProperty reads it through
		// the property bag to decide whether Width or Height shows, and the abstract form stores
		// it under "AutoResizeType".
		public QueryViewerAutoResizeType AutoResizeType { get { return QueryViewerAutoResizeTypeProperty.Instance.GetValue(this.Attributes); } set { QueryViewerAutoResizeTypeProperty.Instance.SetValue(this.Attributes, value); } }

		// A measure such as the default 100%, checked by MeasureValidResolver. It is written
		// unescaped into the markup and always added to the abstract form. The resolver argument
		// names AutoResize and AutoResizeType, the two settings IsVisibleProperty checks for this
		// property.
		[NodePropertyDefinition(ValidResolverType = typeof(Jalnora.Genexus.Common.Resolvers.MeasureValidResolver))]
		[DefaultValue("100%")]
		[Category("Appearance")]

		[BaseDesignerNodeVisibleResolver("AutoResize:AutoResizeType")]
		public string Width
		{
			get { return GetPropertyValue<string>("Width"); }
			set { SetPropertyValue("Width", value); }
		}

		// Same rules as Width. Under auto resize it stays visible only when the resize type is
		// Horizontal.
		[NodePropertyDefinition(ValidResolverType = typeof(Jalnora.Genexus.Common.Resolvers.MeasureValidResolver))]
		[DefaultValue("100%")]
		[Category("Appearance")]

		[BaseDesignerNodeVisibleResolver("AutoResize:AutoResizeType")]
		public string Height
		{
			get { return GetPropertyValue<string>("Height"); }
			set { SetPropertyValue("Height", value); }
		}


		// Written into the markup even when empty, but left out of the abstract form when it is
		// blank or only whitespace.
		[NodePropertyDefinition(Definition = typeof(AutoRefreshGroupProperty))]
		public string AutoRefreshGroup { get { return AutoRefreshGroupProperty.Instance.GetValue(this.Attributes); } set { AutoRefreshGroupProperty.Instance.SetValue(this.Attributes, value); } }

		[NodePropertyDefinition]
		[DefaultValue("false")]
		[Category("Behavior")]
		public bool DisableColumnSort
		{
			get { return GetPropertyValue<bool>("DisableColumnSort"); }
			set { SetPropertyValue("DisableColumnSort", value); }
		}

		[NodePropertyDefinition(Definition = typeof(AllowSelectionProperty))]
		public bool AllowSelection { get { return AllowSelectionProperty.Instance.GetValue(this.Attributes); } set { AllowSelectionProperty.Instance.SetValue(this.Attributes, value); } }

		// Defaults to true, unlike most of the boolean behavior flags here.
		[NodePropertyDefinition]
		[DefaultValue(true)]
		[Category("Behavior")]
		public bool RememberLayout
		{
			get { return GetPropertyValue<bool>("RememberLayout"); }
			set { SetPropertyValue("RememberLayout", value); }
		}

		// The five export flags go into both outputs. The markup spells each flag as True or
		// False, and the abstract form stores the bool itself.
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

		// Chooses among pivot table, table, chart and map output. It drives which chart and map
		// settings are visible and which map keys enter the abstract form, and the markup writes
		// its member name as the Type attribute.
		[NodePropertyDefinition(Definition = typeof(OutputTypeProperty))]
		public QueryObjectPropertiesObject.OutputType_Enum OutputType { get { return OutputTypeProperty.Instance.GetValue(this.Attributes); } set { OutputTypeProperty.Instance.SetValue(this.Attributes, value); } }

		// Only the abstract form carries the title, and only when it has non-whitespace text.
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

		// ShowDataAs through IncludeMaxAndMin, like Class and AllowSelection, are written only to
		// the abstract form, keyed by their definitions' names.
		[NodePropertyDefinition(Definition = typeof(ShowDataAsProperty))]
		public QueryObjectPropertiesObject.ShowDataAs_Enum ShowDataAs { get { return ShowDataAsProperty.Instance.GetValue(this.Attributes); } set { ShowDataAsProperty.Instance.SetValue(this.Attributes, value); } }

		[NodePropertyDefinition(Definition = typeof(OrientationProperty))]
		public QueryObjectPropertiesObject.Orientation_Enum Orientation { get { return OrientationProperty.Instance.GetValue(this.Attributes); } set { OrientationProperty.Instance.SetValue(this.Attributes, value); } }

		[NodePropertyDefinition(Definition = typeof(IncludeTrendProperty))]
		public bool IncludeTrend { get { return IncludeTrendProperty.Instance.GetValue(this.Attributes); } set { IncludeTrendProperty.Instance.SetValue(this.Attributes, value); } }

		[NodePropertyDefinition(Definition = typeof(TrendPeriodProperty))]
		public QueryObjectPropertiesObject.TrendPeriod_Enum TrendPeriod { get { return TrendPeriodProperty.Instance.GetValue(this.Attributes); } set { TrendPeriodProperty.Instance.SetValue(this.Attributes, value); } }

		[NodePropertyDefinition(Definition = typeof(IncludeSparklineProperty))]
		public bool IncludeSparkline { get { return IncludeSparklineProperty.Instance.GetValue(this.Attributes); } set { IncludeSparklineProperty.Instance.SetValue(this.Attributes, value); } }

		[NodePropertyDefinition(Definition = typeof(IncludeMaxAndMinProperty))]
		public bool IncludeMaxAndMin { get { return IncludeMaxAndMinProperty.Instance.GetValue(this.Attributes); } set { IncludeMaxAndMinProperty.Instance.SetValue(this.Attributes, value); } }


		// Defaults to Line. IsVisibleProperty hides it for pivot table, table and map outputs. The
		// markup translates each member into a display string, while the abstract form stores the
		// enum value.
		[NodePropertyDefinition]
		[DefaultValue(QueryObjectPropertiesObject.ChartType_Enum.Line)]
		[Category("Output\\Chart options")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Type")]
		public QueryObjectPropertiesObject.ChartType_Enum ChartType
		{
			get { return GetPropertyValue<QueryObjectPropertiesObject.ChartType_Enum>("ChartType"); }
			set { SetPropertyValue("ChartType", value); }
		}

		// Only the abstract form carries this value; the markup has no PlotSeries attribute.
		[NodePropertyDefinition]
		[DefaultValue(QueryObjectPropertiesObject.PlotSeries_Enum.AGreaterThanB)]
		[Category("Output\\Chart options")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Type")]
		public QueryObjectPropertiesObject.PlotSeries_Enum PlotSeries
		{
			get { return GetPropertyValue<QueryObjectPropertiesObject.PlotSeries_Enum>("PlotSeries"); }
			set { SetPropertyValue("PlotSeries", value); }
		}

		// Has no DefaultValue attribute. The markup writes the member name via ToString, and the
		// abstract form stores the enum value.
		[NodePropertyDefinition]
		[Category("Output\\Chart options")]
		public QueryObjectPropertiesObject.XAxisLabels_Enum XAxisLabels
		{
			get { return GetPropertyValue<QueryObjectPropertiesObject.XAxisLabels_Enum>("XAxisLabels"); }
			set { SetPropertyValue("XAxisLabels", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(false)]
		[Category("Output\\Chart options")]
		public bool XAxisIntersectionAtZero
		{
			get { return GetPropertyValue<bool>("XAxisIntersectionAtZero"); }
			set { SetPropertyValue("XAxisIntersectionAtZero", value); }
		}

		[NodePropertyDefinition]
		[Category("Output\\Chart options")]
		public string XAxisTitle
		{
			get { return GetPropertyValue<string>("XAxisTitle"); }
			set { SetPropertyValue("XAxisTitle", value); }
		}

		[NodePropertyDefinition]
		[Category("Output\\Chart options")]
		public string YAxisTitle
		{
			get { return GetPropertyValue<string>("YAxisTitle"); }
			set { SetPropertyValue("YAxisTitle", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(true)]
		[Category("Output\\Pivot table and table options")]
		public bool Paging
		{
			get { return GetPropertyValue<bool>("Paging"); }
			set { SetPropertyValue("Paging", value); }
		}

		// Kept as text and checked by the measure resolver, defaulting to "10". It is passed on as
		// text to both outputs.
		[NodePropertyDefinition(ValidResolverType = typeof(Jalnora.Genexus.Common.Resolvers.MeasureValidResolver))]
		[DefaultValue("10")]
		[Category("Output\\Pivot table and table options")]
		public string PageSize
		{
			get { return GetPropertyValue<string>("PageSize"); }
			set { SetPropertyValue("PageSize", value); }
		}

		// The markup writes only the Columns and Rows members; any other value adds no
		// ShowDataLabelsIn attribute.
		[NodePropertyDefinition]
		[DefaultValue(QueryObjectPropertiesObject.ShowDataLabelsIn_Enum.Columns)]
		[Category("Output\\Pivot table and table options")]
		public QueryObjectPropertiesObject.ShowDataLabelsIn_Enum ShowDataLabelsIn
		{
			get { return GetPropertyValue<QueryObjectPropertiesObject.ShowDataLabelsIn_Enum>("ShowDataLabelsIn"); }
			set { SetPropertyValue("ShowDataLabelsIn", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(QueryObjectPropertiesObject.TotalForRows_Enum.Excluding)]
		[Category("Output\\Pivot table and table options")]
		public QueryObjectPropertiesObject.TotalForRows_Enum TotalForRows
		{
			get { return GetPropertyValue<QueryObjectPropertiesObject.TotalForRows_Enum>("TotalForRows"); }
			set { SetPropertyValue("TotalForRows", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(QueryObjectPropertiesObject.TotalForColumns_Enum.Excluding)]
		[Category("Output\\Pivot table and table options")]
		public QueryObjectPropertiesObject.TotalForColumns_Enum TotalForColumns
		{
			get { return GetPropertyValue<QueryObjectPropertiesObject.TotalForColumns_Enum>("TotalForColumns"); }
			set { SetPropertyValue("TotalForColumns", value); }
		}

		// Definition-backed, so its category and default come from MapTypeProperty, and it is
		// written only to the abstract form.
		[NodePropertyDefinition(Definition = typeof(MapTypeProperty))]
		public QueryObjectPropertiesObject.MapType_Enum MapType { get { return MapTypeProperty.Instance.GetValue(this.Attributes); } set { MapTypeProperty.Instance.SetValue(this.Attributes, value); } }


		// Visible, and written to the abstract form, only when OutputType is Map.
		[NodePropertyDefinition]
		[DefaultValue(QueryObjectPropertiesObject.Region_Enum.World)]
		[Category("Output\\Map options")]
		[BaseDesignerNodeVisibleResolver("OutputType")]
		public QueryObjectPropertiesObject.Region_Enum Region
		{
			get { return GetPropertyValue<QueryObjectPropertiesObject.Region_Enum>("Region"); }
			set { SetPropertyValue("Region", value); }
		}

		// Visible only for Map output with Region set to Country. In the abstract form it is
		// replaced by the code from GetCountryCode instead of the enum value.
		[NodePropertyDefinition]
		[DefaultValue(QueryObjectPropertiesObject.Country_Enum.Uruguay)]
		[Category("Output\\Map options")]
		[BaseDesignerNodeVisibleResolver("OutputType:Region")]
		public QueryObjectPropertiesObject.Country_Enum Country
		{
			get { return GetPropertyValue<QueryObjectPropertiesObject.Country_Enum>("Country"); }
			set { SetPropertyValue("Country", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(QueryObjectPropertiesObject.Continent_Enum.SouthAmerica)]
		[Category("Output\\Map options")]
		[BaseDesignerNodeVisibleResolver("OutputType:Region")]
		public QueryObjectPropertiesObject.Continent_Enum Continent
		{
			get { return GetPropertyValue<QueryObjectPropertiesObject.Continent_Enum>("Continent"); }
			set { SetPropertyValue("Continent", value); }
		}

		#endregion

		#region IWebFormGenerator Members

		// Because every attribute ends with a space, the tag ends in two spaces before the closing
		// slash, e.g. <gxQueryViewer ControlName="..." ... Type="Chart"  />.
		public string GetWebForm(WebFormPart webFormPart)
		{
			return string.Format("<gxQueryViewer {0} />", GetUserControlProperties(webFormPart));
		}


		// Each attribute is written as name="value" followed by a space, so the attributes can be
		// appended in any order. Axis titles are escaped; other text values are inserted as they are.
		private string GetUserControlProperties(WebFormPart webFormPart)
		{
			StringBuilder controlProperties = new StringBuilder();

			// The id "QueryViewer" is the one declared by the ControlDef attribute, so the written
			// name follows its QueryViewer_{InternalName} template.
			controlProperties.AppendFormat("ControlName=\"{0}\" ", GetControlNameFromId("QueryViewer"));
			controlProperties.AppendFormat("Height=\"{0}\" ", this.Height);
			controlProperties.AppendFormat("Width=\"{0}\" ", this.Width);
			// Escape replaces &, <, >, quotes and apostrophes with entities, so a title Sales &
			// "Cost" is written as Sales &amp; &quot;Cost&quot;. A null title gives null, which
			// AppendFormat writes as empty text.
			controlProperties.AppendFormat("XAxisTitle=\"{0}\" ", System.Security.SecurityElement.Escape(this.XAxisTitle));
			controlProperties.AppendFormat("YAxisTitle=\"{0}\" ", System.Security.SecurityElement.Escape(this.YAxisTitle));
			controlProperties.AppendFormat("AutoRefreshGroup=\"{0}\" ", this.AutoRefreshGroup);
			controlProperties.AppendFormat("PageSize=\"{0}\" ", this.PageSize);
			// Booleans are spelled out as True or False, so the markup does not depend on the
			// current culture.
			controlProperties.AppendFormat("ExportToPDF=\"{0}\" ", this.ExportToPDF ? "True" : "False");
			controlProperties.AppendFormat("RememberLayout=\"{0}\" ", this.RememberLayout ? "True" : "False");
			controlProperties.AppendFormat("DisableColumnSort=\"{0}\" ", this.DisableColumnSort ? "True" : "False");
			controlProperties.AppendFormat("ShowValues=\"{0}\" ", this.ShowValues ? "True" : "False");
			controlProperties.AppendFormat("AutoResize=\"{0}\" ", this.AutoResize ? "True" : "False");
			controlProperties.AppendFormat("Paging=\"{0}\" ", this.Paging ? "True" : "False");
			controlProperties.AppendFormat("ExportToXML=\"{0}\" ", this.ExportToXML ? "True" : "False");
			controlProperties.AppendFormat("ExportToHTML=\"{0}\" ", this.ExportToHTML ? "True" : "False");
			controlProperties.AppendFormat("ExportToXLS=\"{0}\" ", this.ExportToXLS ? "True" : "False");
			controlProperties.AppendFormat("ExportToXLSX=\"{0}\" ", this.ExportToXLSX ? "True" : "False");

			// The reference text is written whenever a reference is set. ObjectName is added only
			// when the reference resolves to an object in this part's model.
			if (this.Object != null)
			{
				KBObject queryObject = this.Object.GetKBObject(webFormPart.Model);
				controlProperties.AppendFormat("Object=\"{0}\" ", this.Object.ToString());
				if (queryObject != null)
					controlProperties.AppendFormat("ObjectName=\"{0}\" ", queryObject.Name);
			}

			// Variable bindings go into attribute text, so the ampersand is written as "&amp;".
			// Once the markup is parsed the value reads "&Sales_Axes", the same form the abstract
			// layout stores with a plain "&".
			controlProperties.AppendFormat("Axes=\"&amp;{0}\" ", GetVariableNameFromId("Axes"));
			controlProperties.AppendFormat("DragAndDropData=\"&amp;{0}\" ", GetVariableNameFromId("DragAndDropData"));
			controlProperties.AppendFormat("FilterChangedData=\"&amp;{0}\" ", GetVariableNameFromId("FilterChangedData"));
			controlProperties.AppendFormat("ItemClickData=\"&amp;{0}\" ", GetVariableNameFromId("ItemClickData"));
			controlProperties.AppendFormat("ItemCollapseData=\"&amp;{0}\" ", GetVariableNameFromId("ItemCollapseData"));
			controlProperties.AppendFormat("ItemDoubleClickData=\"&amp;{0}\" ", GetVariableNameFromId("ItemDoubleClickData"));
			controlProperties.AppendFormat("ItemExpandData=\"&amp;{0}\" ", GetVariableNameFromId("ItemExpandData"));
			controlProperties.AppendFormat("Parameters=\"&amp;{0}\" ", GetVariableNameFromId("Parameters"));
			controlProperties.AppendFormat("AllowChangeAxesOrder=\"{0}\" ", this.AllowChangeAxesOrder ? "True" : "False");

			// ToString gives the enum member's name.
			controlProperties.AppendFormat("XAxisLabels=\"{0}\" ", XAxisLabels.ToString());

			// Only the listed members produce an attribute, and a value not matched here writes no
			// ChartType at all. The names with an ampersand carry it as &amp; because the text
			// sits inside an attribute.
			switch (ChartType)
			{
				case QueryObjectPropertiesObject.ChartType_Enum.Pie: controlProperties.Append("ChartType=\"Pie\" "); break;
				case QueryObjectPropertiesObject.ChartType_Enum.Bar: controlProperties.Append("ChartType=\"Bar\" "); break;
				case QueryObjectPropertiesObject.ChartType_Enum.StackedBar: controlProperties.Append("ChartType=\"Stacked bar\" "); break;
				case QueryObjectPropertiesObject.ChartType_Enum.Column: controlProperties.Append("ChartType=\"Column\" "); break;
				case QueryObjectPropertiesObject.ChartType_Enum.ColumnLine: controlProperties.Append("ChartType=\"Column &amp; Line\" "); break;
				case QueryObjectPropertiesObject.ChartType_Enum.StackedColumn: controlProperties.Append("ChartType=\"Stacked column\" "); break;
				case QueryObjectPropertiesObject.ChartType_Enum.Line: controlProperties.Append("ChartType=\"Line\" "); break;
				case QueryObjectPropertiesObject.ChartType_Enum.Area: controlProperties.Append("ChartType=\"Area\" "); break;
				case QueryObjectPropertiesObject.ChartType_Enum.StackedArea: controlProperties.Append("ChartType=\"Stacked area\" "); break;
				case QueryObjectPropertiesObject.ChartType_Enum.Doughnut: controlProperties.Append("ChartType=\"Doughnut\" "); break;
				case QueryObjectPropertiesObject.ChartType_Enum.Timeline: controlProperties.Append("ChartType=\"Timeline\" "); break;
				case QueryObjectPropertiesObject.ChartType_Enum.Funnel: controlProperties.Append("ChartType=\"Funnel\" "); break;
				case QueryObjectPropertiesObject.ChartType_Enum.Pie3D: controlProperties.Append("ChartType=\"Pie3D\" "); break;
				case QueryObjectPropertiesObject.ChartType_Enum.Column3D: controlProperties.Append("ChartType=\"Column 3D\" "); break;
				case QueryObjectPropertiesObject.ChartType_Enum.Column3DLine: controlProperties.Append("ChartType=\"Column 3D &amp; Line\" "); break;
				case QueryObjectPropertiesObject.ChartType_Enum.StackedColumn3D: controlProperties.Append("ChartType=\"Stacked column 3D\" "); break;
			}

			if (ShowDataLabelsIn == QueryObjectPropertiesObject.ShowDataLabelsIn_Enum.Columns)
				controlProperties.Append("ShowDataLabelsIn=\"Columns\" ");
			else if (ShowDataLabelsIn == QueryObjectPropertiesObject.ShowDataLabelsIn_Enum.Rows)
				controlProperties.Append("ShowDataLabelsIn=\"Rows\" ");

			// Written last; the member name of OutputType becomes the Type attribute.
			controlProperties.AppendFormat("Type=\"{0}\" ", this.OutputType.ToString());

			return controlProperties.ToString();
		}

		#endregion

		#region IAbstractWebFormGenerator Members
		// Builds the property dictionary first, then hands it with the control name to the layout
		// helper. The helper receives FormDesignerPart.Model, while the query reference inside the
		// dictionary is resolved against webFormPart.Model.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			var queryViewerAbstract = GetQueryPropertiesAbstract(webFormPart);

			string path = GetControlNameFromId("QueryViewer");

			return WebLayoutHelper.UserControl(FormDesignerPart.Model, path, "QueryViewer", queryViewerAbstract);
		}

		// Dictionary.Add throws ArgumentException on a repeated key. Each key added here,
		// including the names taken from the property definitions, must therefore differ from
		// every other.
		private Dictionary<string, object> GetQueryPropertiesAbstract(WebFormPart webFormPart)
		{
			Dictionary<string, object> webFormAbstract = new Dictionary<string, object>();

			// Definition-backed values are stored as their typed values (class reference, bools,
			// enums), not converted to text.
			webFormAbstract.Add(ClassProperty.Instance.Name, this.Class);
			// Blank or whitespace-only refresh groups produce no key at all, rather than an empty
			// entry.
			if (!string.IsNullOrWhiteSpace(this.AutoRefreshGroup))
			{
				webFormAbstract.Add(AutoRefreshGroupProperty.Instance.Name, this.AutoRefreshGroup);
			}
			webFormAbstract.Add(AllowSelectionProperty.Instance.Name, this.AllowSelection);
			webFormAbstract.Add(ShowDataAsProperty.Instance.Name, this.ShowDataAs);
			webFormAbstract.Add(OrientationProperty.Instance.Name, this.Orientation);
			webFormAbstract.Add(IncludeTrendProperty.Instance.Name, this.IncludeTrend);
			webFormAbstract.Add(TrendPeriodProperty.Instance.Name, this.TrendPeriod);
			webFormAbstract.Add(IncludeSparklineProperty.Instance.Name, this.IncludeSparkline);
			webFormAbstract.Add(IncludeMaxAndMinProperty.Instance.Name, this.IncludeMaxAndMin);
			webFormAbstract.Add(MapTypeProperty.Instance.Name, this.MapType);

			webFormAbstract.Add("Height", this.Height);
			webFormAbstract.Add("Width", this.Width);
			if (!string.IsNullOrWhiteSpace(this.Title))
			{
				webFormAbstract.Add("Title", this.Title);
			}
			webFormAbstract.Add("XAxisIntersectionAtZero", this.XAxisIntersectionAtZero);
			// The axis titles use IsNullOrEmpty, so a title made only of spaces is still added,
			// unlike Title and AutoRefreshGroup. The titles are stored raw here, with no escaping.
			if (!String.IsNullOrEmpty(this.XAxisTitle))
			{
				webFormAbstract.Add("XAxisTitle", this.XAxisTitle);
			}
			if (!String.IsNullOrEmpty(this.YAxisTitle))
			{
				webFormAbstract.Add("YAxisTitle", this.YAxisTitle);
			}
			webFormAbstract.Add("PageSize", this.PageSize);
			webFormAbstract.Add("ExportToPDF", this.ExportToPDF);
			webFormAbstract.Add("RememberLayout", this.RememberLayout);
			webFormAbstract.Add("DisableColumnSort", this.DisableColumnSort);
			webFormAbstract.Add("ShowValues", this.ShowValues);
			webFormAbstract.Add("AutoResize", this.AutoResize);
			webFormAbstract.Add("AutoResizeType", this.AutoResizeType);
			webFormAbstract.Add("Paging", this.Paging);
			webFormAbstract.Add("ExportToXML", this.ExportToXML);
			webFormAbstract.Add("ExportToHTML", this.ExportToHTML);
			webFormAbstract.Add("ExportToXLS", this.ExportToXLS);
			webFormAbstract.Add("ExportToXLSX", this.ExportToXLSX);
			webFormAbstract.Add("AllowChangeAxesOrder", this.AllowChangeAxesOrder);

			// Same rule as the markup: the reference text is added when set, and ObjectName only
			// when it resolves in the model.
			if (this.Object != null)
			{
				KBObject queryObject = this.Object.GetKBObject(webFormPart.Model);
				webFormAbstract.Add("Object", this.Object.ToString());
				if (queryObject != null)
					webFormAbstract.Add("ObjectName", queryObject.Name);
			}

			// Enums are stored as values here, so ChartType keeps its member rather than the
			// display strings used in the markup.
			webFormAbstract.Add("XAxisLabels", XAxisLabels);
			webFormAbstract.Add("ChartType", ChartType);
			webFormAbstract.Add("PlotSeries", PlotSeries);
			webFormAbstract.Add("ShowDataLabelsIn", ShowDataLabelsIn);
			webFormAbstract.Add(OutputTypeProperty.Instance.Name, OutputType);
			// Map settings enter only for Map output. Continent is added only for the Continent
			// region and Country only for the Country region, so for other regions only Region
			// itself is stored.
			if (OutputType == QueryObjectPropertiesObject.OutputType_Enum.Map)
			{
				webFormAbstract.Add("Region", Region);
				if (Region == QueryObjectPropertiesObject.Region_Enum.Continent)
				{
					webFormAbstract.Add("Continent", Continent);
				}
				else if (Region == QueryObjectPropertiesObject.Region_Enum.Country)
				{
					// Country goes in as a code string, which is null when GetCountryCode finds no
					// matching constant.
					webFormAbstract.Add("Country", this.GetCountryCode(this.Country));
				}
			}

			// In this dictionary the binding uses a plain ampersand, e.g. "&Sales_Axes", since the
			// value is not written as attribute text here.
			webFormAbstract.Add("Axes", string.Format("&{0}", this.GetVariableNameFromId("Axes")));
			webFormAbstract.Add("DragAndDropData", string.Format("&{0}", this.GetVariableNameFromId("DragAndDropData")));
			webFormAbstract.Add("FilterChangedData", string.Format("&{0}", this.GetVariableNameFromId("FilterChangedData")));
			webFormAbstract.Add("ItemClickData", string.Format("&{0}", this.GetVariableNameFromId("ItemClickData")));
			webFormAbstract.Add("ItemCollapseData", string.Format("&{0}", this.GetVariableNameFromId("ItemCollapseData")));
			webFormAbstract.Add("ItemDoubleClickData", string.Format("&{0}", this.GetVariableNameFromId("ItemDoubleClickData")));
			webFormAbstract.Add("ItemExpandData", string.Format("&{0}", this.GetVariableNameFromId("ItemExpandData")));
			webFormAbstract.Add("Parameters", string.Format("&{0}", this.GetVariableNameFromId("Parameters")));

			return webFormAbstract;
		}

		// Looks up, by reflection, a public static constant on Country_Values whose field name
		// equals the enum member's name. It returns that constant's text with "id_" removed.
		private string GetCountryCode(QueryObjectPropertiesObject.Country_Enum countryEnum)
		{
			// IsLiteral together with !IsInitOnly keeps only const fields. The matched value is
			// cast to string, so a matching constant that isn't a string throws
			// InvalidCastException. With no match, FirstOrDefault yields null.
			String splitVal = typeof(QueryObjectPropertiesObject.Country_Values).GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public)
			.Where(x => x.IsLiteral && !x.IsInitOnly && x.Name == countryEnum.ToString()).Select(x => x.GetValue(null)).Cast<String>().FirstOrDefault();
			if (splitVal == null)
				return null;
			// Replace removes every "id_" in the value, not only a leading one; a value of the
			// form id_XY becomes XY.
			return splitVal.Replace("id_", "");
		}

		#endregion

		#region IVariablesGenerator Members

		// Runs as an iterator, so nothing here executes until the caller enumerates. It expects
		// the part's object to be a WebPanel, because webPanel is dereferenced on the first step.
		// It yields ten variables, one for each VariableDef id on the class, each tagged with that
		// id.
		IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varPart)
		{
			WebPanel webPanel;
			webPanel = varPart.KBObject as WebPanel;

			// Each variable is created against the panel's variable collection, and then ParseInto
			// sets its type from a type name in the panel's model.
			Variable vDragAndDropData = new Variable(webPanel.Variables);
			DataType.ParseInto(webPanel.Model, "QueryViewerDragAndDropData", vDragAndDropData);
			yield return new FormVariable(vDragAndDropData, "DragAndDropData");

			Variable vItemExpandData = new Variable(webPanel.Variables);
			DataType.ParseInto(webPanel.Model, "QueryViewerItemExpandData", vItemExpandData);
			yield return new FormVariable(vItemExpandData, "ItemExpandData");

			Variable vItemCollapseData = new Variable(webPanel.Variables);
			DataType.ParseInto(webPanel.Model, "QueryViewerItemCollapseData", vItemCollapseData);
			yield return new FormVariable(vItemCollapseData, "ItemCollapseData");

			Variable vFilterChangedData = new Variable(webPanel.Variables);
			DataType.ParseInto(webPanel.Model, "QueryViewerFilterChangedData", vFilterChangedData);
			yield return new FormVariable(vFilterChangedData, "FilterChangedData");

			Variable vItemClickData = new Variable(webPanel.Variables);
			DataType.ParseInto(webPanel.Model, "QueryViewerItemClickData", vItemClickData);
			yield return new FormVariable(vItemClickData, "ItemClickData");

			Variable vItemDoubleClickData = new Variable(webPanel.Variables);
			DataType.ParseInto(webPanel.Model, "QueryViewerItemDoubleClickData", vItemDoubleClickData);
			yield return new FormVariable(vItemDoubleClickData, "ItemDoubleClickData");

			Variable vAxes = new Variable(webPanel.Variables);
			DataType.ParseInto(webPanel.Model, "QueryViewerAxes", vAxes);
			yield return new FormVariable(vAxes, "Axes");

			Variable vAxis = new Variable(webPanel.Variables);
			// A dotted name selects the item type, so Axis holds one element of the Axes
			// collection; the same pattern applies to Parameter below.
			DataType.ParseInto(webPanel.Model, "QueryViewerAxes.Axis", vAxis);
			yield return new FormVariable(vAxis, "Axis");

			Variable vParameters = new Variable(webPanel.Variables);
			DataType.ParseInto(webPanel.Model, "QueryViewerParameters", vParameters);
			yield return new FormVariable(vParameters, "Parameters");

			Variable vParameter = new Variable(webPanel.Variables);
			DataType.ParseInto(webPanel.Model, "QueryViewerParameters.Parameter", vParameter);
			yield return new FormVariable(vParameter, "Parameter");
		}

		#endregion

		#region INodeIsVisibleProperty Members

		// propertyName selects the rule. AutoResize and OutputType are read from this node, while
		// the resize type is read from the property bag passed in. Any name not checked here is
		// visible.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "Height")
			{
				// Under auto resize, a size stays editable only when the control does not resize
				// along it. Height shows for a Horizontal resize type, and Width for a Vertical
				// one.
				if (this.AutoResize)
				{
					return QueryViewerAutoResizeTypeProperty.Instance.GetValue(propertyBag) == Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.QueryViewerAutoResizeType.Horizontal;
				}
				return true;
			}

			if (propertyName == "Width")
			{
				if (this.AutoResize)
				{
					return QueryViewerAutoResizeTypeProperty.Instance.GetValue(propertyBag) == Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.QueryViewerAutoResizeType.Vertical;
				}
				return true;
			}

			// Chart type is hidden for PivotTable, Table and Map, and shown for every other output
			// type.
			if (propertyName == "ChartType")
			{
				if (this.OutputType == QueryObjectPropertiesObject.OutputType_Enum.PivotTable || this.OutputType == QueryObjectPropertiesObject.OutputType_Enum.Table)
				{
					return false;
				}

				return this.OutputType != QueryObjectPropertiesObject.OutputType_Enum.Map;
			}

			// Country and Continent each need Map output plus the matching Region value; otherwise
			// they are hidden.
			if (propertyName == "Country")
			{
				if (this.OutputType == QueryObjectPropertiesObject.OutputType_Enum.Map)
				{
					return this.Region == QueryObjectPropertiesObject.Region_Enum.Country;
				}
				return false;
			}

			if (propertyName == "Continent")
			{
				if (this.OutputType == QueryObjectPropertiesObject.OutputType_Enum.Map)
				{
					return this.Region == QueryObjectPropertiesObject.Region_Enum.Continent;
				}

				return false;
			}

			if (propertyName == "Region")
			{
				return this.OutputType == QueryObjectPropertiesObject.OutputType_Enum.Map;
			}

			return true;
		}

		#endregion

		// Returns a constant help page id that does not depend on any node state.
		public override int GetHelpPageId()
		{
			return 20183;
		}
	}
}
