/*
 * Defines the designer node for a query viewer user control on a web panel, and turns its settings
 * into generated output. Settings live in the node's attribute bag, through name-keyed
 * GetPropertyValue/SetPropertyValue calls or through shared property-definition singletons.
 * GetWebForm writes them as attributes of a gxQueryViewer markup tag. GetAbstractWebForm passes
 * them as a typed dictionary to WebLayoutHelper.UserControl. GetVariables declares the page
 * variables that the control's event data attributes bind to, and IsVisibleProperty hides size,
 * chart and map settings depending on AutoResize and OutputType.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Collections.Generic;
using System.Text;

using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions.QueryViewerProperties;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Controls;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Artech.Udm.Framework;
using LanviRa.Utils.Service;
using LanviRa.Utils;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common.Properties;
using Artech.GXplorer.Common.Objects;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Ten VariableDef ids and one ControlDef id are declared here, each with a name template built
    // from InternalName. The same ids must be used by GetVariableNameFromId, GetControlNameFromId
    // and the FormVariable ids in GetVariables. For example, with an InternalName of Sales the
    // Axes template reads Sales_Axes.
    [VariableDef("Axis", VariableVisibilityType_Enum.BasedOnProperty, "{InternalName}_Axis", false)]
    [VariableDef("Parameter", VariableVisibilityType_Enum.BasedOnProperty, "{InternalName}_Parameter", false)]
    [ControlDef("QueryViewer", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Visible, "{InternalName}", false, new string[] { "QueryViewer_{InternalName}" })]
    [VariableDef("ItemDoubleClickData", VariableVisibilityType_Enum.BasedOnProperty, "{InternalName}_ItemDoubleClickData", false)]
    [VariableDef("Axes", VariableVisibilityType_Enum.BasedOnProperty, "{InternalName}_Axes", false)]
    [VariableDef("Parameters", VariableVisibilityType_Enum.BasedOnProperty, "{InternalName}_Parameters", false)]
    [VariableDef("ItemClickData", VariableVisibilityType_Enum.BasedOnProperty, "{InternalName}_ItemClickData", false)]
    [VariableDef("ItemExpandData", VariableVisibilityType_Enum.BasedOnProperty, "{InternalName}_ItemExpandData", false)]
    [VariableDef("ItemCollapseData", VariableVisibilityType_Enum.BasedOnProperty, "{InternalName}_ItemCollapseData", false)]
	[NodeDefinition("QueryViewer", false, "QueryViewer", CaptionProperties = "InternalName:Object", InternalNameVisible = true, InternalNameDescription = "ControlName")]
    [VariableDef("FilterChangedData", VariableVisibilityType_Enum.BasedOnProperty, "{InternalName}_FilterChangedData", false)]
    [VariableDef("DragAndDropData", VariableVisibilityType_Enum.BasedOnProperty, "{InternalName}_DragAndDropData", false)]
    public class QueryViewerNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, INodeIsVisibleProperty
    {
        // Falls back to the base caption while the node has no InternalName. Otherwise it shows
        // the InternalName, followed by " - " and the bound object's qualified name when there is
        // one. For example, QV1 bound to an object qualified as Module.SalesQuery shows "QV1 -
        // Module.SalesQuery", and with no bound object it shows just "QV1".
        public override string InternalCaption
        {
            get
            {
                if (String.IsNullOrEmpty(InternalName))
                    return base.InternalCaption;

                // The qualified name is resolved against the node's Model, and an unset Object
                // yields null, so the caption falls back to the InternalName alone.
                var obj = Object != null ? Object.GetFullQualifiedName(Model) : null;
                return String.IsNullOrEmpty(obj) ? InternalName : string.Concat(InternalName, " - ", obj);
            }
        }

        #region Data Binding Properties

		// The reference picker is limited to query objects and data providers. Both GetWebForm and
		// GetAbstractWebForm resolve this reference against the model of the part being generated.
		[NodePropertyDefinition()]
		[KBObjectReferenceSettings(new Type[] { typeof(QueryObject), typeof(Jalnora.Genexus.Common.Objects.DataProvider) })]
		[DefaultValue("")]
		[Category("Data Bindings")]
		public KBObjectReference Object
		{
			get { return GetPropertyValue<KBObjectReference>("Object"); }
			set { SetPropertyValue("Object", value); }
		}

		// Written as the literal text "True" or "False" in markup, and as a bool in the abstract
		// form.
		[NodePropertyDefinition()]
		[Category("Data Bindings")]
		[DefaultValue("false")]
        [Description("Allow Elements Order Change")]
		public bool AllowChangeAxesOrder
		{
			get { return GetPropertyValue<bool>("AllowChangeAxesOrder"); }
			set { SetPropertyValue("AllowChangeAxesOrder", value); }
		}
        #endregion

        #region Appearance Properties

		// Properties declared with a Definition type read and write through that definition's
		// singleton on the Attributes bag, not through a name key. In the abstract form their
		// dictionary key is the definition's Name.
		[NodePropertyDefinition(Definition = typeof(ClassProperty))]
		public GenericThemeClassReference Class
		{
            get { return ClassProperty.Instance.GetValue(Attributes); }
            set { ClassProperty.Instance.SetValue(Attributes, value); }
		}

		[NodePropertyDefinition()]
		[Category("Appearance")]
		[DefaultValue("false")]
		public bool AutoResize
		{
			get { return GetPropertyValue<bool>("AutoResize"); }
			set { SetPropertyValue("AutoResize", value); }
		}
		// Has no NodePropertyDefinition attribute of its own. IsVisibleProperty reads it from the
		// property bag to choose between Width and Height, and only the abstract form outputs it.
		public QueryViewerAutoResizeType AutoResizeType
		{
			get { return QueryViewerAutoResizeTypeProperty.Instance.GetValue(this.Attributes); }
			set { QueryViewerAutoResizeTypeProperty.Instance.SetValue(this.Attributes, value); }
		}

		// The visibility resolver lists AutoResize and AutoResizeType as the properties this
		// depends on, and IsVisibleProperty makes the decision. Width stays visible unless
		// AutoResize is on with a type other than Vertical. Values are checked by
		// MeasureValidResolver and written through as stored text.
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Appearance")]
		[DefaultValue("100%")]
		[BaseDesignerNodeVisibleResolver("AutoResize:AutoResizeType")]
		public string Width
		{
			get { return GetPropertyValue<string>("Width"); }
			set { SetPropertyValue("Width", value); }
		}

		// This mirrors Width. Height stays visible unless AutoResize is on with a type other than
		// Horizontal.
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Appearance")]
		[DefaultValue("100%")]
		[BaseDesignerNodeVisibleResolver("AutoResize:AutoResizeType")]
		public string Height
		{
			get { return GetPropertyValue<string>("Height"); }
			set { SetPropertyValue("Height", value); }
		}
        #endregion

        #region "Behavior Properties"

		// The markup always writes this attribute, even when it is empty. The abstract form leaves
		// the key out when the value is null or whitespace.
		[NodePropertyDefinition(Definition = typeof(AutoRefreshGroupProperty))]
		public string AutoRefreshGroup
		{
            get { return AutoRefreshGroupProperty.Instance.GetValue(Attributes); }
            set { AutoRefreshGroupProperty.Instance.SetValue(Attributes, value); }
		}

		// Both output forms always carry this flag.
		[NodePropertyDefinition()]
		[Category("Behavior")]
		[DefaultValue("false")]
		public bool DisableColumnSort
		{
			get { return GetPropertyValue<bool>("DisableColumnSort"); }
			set { SetPropertyValue("DisableColumnSort", value); }
		}

		[NodePropertyDefinition(Definition = typeof(AllowSelectionProperty))]
		public bool AllowSelection
		{
			get { return AllowSelectionProperty.Instance.GetValue(Attributes); }
			set { AllowSelectionProperty.Instance.SetValue(Attributes, value); }
		}

		// Defaults to true, so a fresh node remembers the viewer layout unless it is turned off.
		[NodePropertyDefinition()]
		[Category("Behavior")]
		[DefaultValue(true)]
		public bool RememberLayout
		{
			get { return GetPropertyValue<bool>("RememberLayout"); }
			set { SetPropertyValue("RememberLayout", value); }
		}

        // The five export flags are always written to both forms. In markup they appear as
        // "True"/"False" text, and in the abstract form as bools. With the defaults, only HTML,
        // XLSX and PDF are on.
        [NodePropertyDefinition()]
        [Category("Behavior\\Export")]
        [DefaultValue(false)]
        public bool ExportToXML
        {
            get { return GetPropertyValue<bool>("ExportToXML"); }
            set { SetPropertyValue("ExportToXML", value); }
        }

        [NodePropertyDefinition()]
        [Category("Behavior\\Export")]
        [DefaultValue(true)]
        public bool ExportToHTML
        {
            get { return GetPropertyValue<bool>("ExportToHTML"); }
            set { SetPropertyValue("ExportToHTML", value); }
        }

        [NodePropertyDefinition()]
        [Category("Behavior\\Export")]
        [DefaultValue(false)]
        public bool ExportToXLS
        {
            get { return GetPropertyValue<bool>("ExportToXLS"); }
            set { SetPropertyValue("ExportToXLS", value); }
        }

        [NodePropertyDefinition()]
        [Category("Behavior\\Export")]
        [DefaultValue(true)]
        public bool ExportToXLSX
        {
            get { return GetPropertyValue<bool>("ExportToXLSX"); }
            set { SetPropertyValue("ExportToXLSX", value); }
        }

        [NodePropertyDefinition()]
        [Category("Behavior\\Export")]
        [DefaultValue(true)]
        public bool ExportToPDF
        {
            get { return GetPropertyValue<bool>("ExportToPDF"); }
            set { SetPropertyValue("ExportToPDF", value); }
        }

        #endregion

        #region "Output Properties"

		// OutputType decides whether ChartType, Region, Country and Continent are visible, and
		// whether the map keys are added to the abstract form. In markup it is written as its enum
		// member name in the Type attribute.
		[NodePropertyDefinition(Definition=typeof(OutputTypeProperty))]
		public QueryObjectPropertiesObject.OutputType_Enum OutputType
		{
			get { return OutputTypeProperty.Instance.GetValue(Attributes); }
			set { OutputTypeProperty.Instance.SetValue(Attributes, value); }
		}

		// Only the abstract form uses this, and only when it is not null or whitespace.
		[NodePropertyDefinition()]
		[Category("Output")]
		public string Title
		{
			get { return GetPropertyValue<string>("Title"); }
			set { SetPropertyValue("Title", value); }
		}

		[NodePropertyDefinition()]
		[Category("Output")]
		[DefaultValue(false)]
		public bool ShowValues
		{
			get { return GetPropertyValue<bool>("ShowValues"); }
			set { SetPropertyValue("ShowValues", value); }
		}

		// ShowDataAs, Orientation, the trend, sparkline and max/min settings, and MapType are
		// passed only through the abstract form. The markup tag does not carry them.
		[NodePropertyDefinition(Definition = typeof(ShowDataAsProperty))]
		public QueryObjectPropertiesObject.ShowDataAs_Enum ShowDataAs
		{
			get { return ShowDataAsProperty.Instance.GetValue(Attributes); }
			set { ShowDataAsProperty.Instance.SetValue(Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(OrientationProperty))]
		public QueryObjectPropertiesObject.Orientation_Enum Orientation
		{
			get { return OrientationProperty.Instance.GetValue(Attributes); }
			set { OrientationProperty.Instance.SetValue(Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(IncludeTrendProperty))]
		public bool IncludeTrend
		{
            get { return IncludeTrendProperty.Instance.GetValue(Attributes);  }
            set { IncludeTrendProperty.Instance.SetValue(Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(TrendPeriodProperty))]
		public QueryObjectPropertiesObject.TrendPeriod_Enum TrendPeriod
		{
			get { return TrendPeriodProperty.Instance.GetValue(Attributes); }
			set { TrendPeriodProperty.Instance.SetValue(Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(IncludeSparklineProperty))]
		public bool IncludeSparkline
		{
			get { return IncludeSparklineProperty.Instance.GetValue(Attributes); }
			set { IncludeSparklineProperty.Instance.SetValue(Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(IncludeMaxAndMinProperty))]
		public bool IncludeMaxAndMin
		{
			get { return IncludeMaxAndMinProperty.Instance.GetValue(Attributes); }
			set { IncludeMaxAndMinProperty.Instance.SetValue(Attributes, value); }
		}

		// The markup form maps each value to a display label, and the abstract form passes the
		// enum value itself. IsVisibleProperty hides this setting when the output is a pivot
		// table, a table or a map.
		[Category("Output\\Chart options")]
		[NodePropertyDefinition()]
		[DefaultValue(QueryObjectPropertiesObject.ChartType_Enum.Line)]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Type")]
		public QueryObjectPropertiesObject.ChartType_Enum ChartType
		{
			get { return GetPropertyValue<QueryObjectPropertiesObject.ChartType_Enum>("ChartType"); }
			set { SetPropertyValue("ChartType", value); }
		}

		// Only the abstract form passes this.
		[Category("Output\\Chart options")]
		[NodePropertyDefinition()]
		[DefaultValue(QueryObjectPropertiesObject.PlotSeries_Enum.Horizontal)]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Type")]
		public QueryObjectPropertiesObject.PlotSeries_Enum PlotSeries
		{
			get { return GetPropertyValue<QueryObjectPropertiesObject.PlotSeries_Enum>("PlotSeries"); }
			set { SetPropertyValue("PlotSeries", value); }
		}

		// Both forms use it. The markup writes the enum member name.
		[Category("Output\\Chart options")]
		[NodePropertyDefinition()]
		public QueryObjectPropertiesObject.XAxisLabels_Enum XAxisLabels
		{
			get { return GetPropertyValue<QueryObjectPropertiesObject.XAxisLabels_Enum>("XAxisLabels"); }
			set { SetPropertyValue("XAxisLabels", value); }
		}

		// Only the abstract form passes this, always as a bool.
		[Category("Output\\Chart options")]
		[NodePropertyDefinition()]
		[DefaultValue(false)]
		public bool XAxisIntersectionAtZero
		{
			get { return GetPropertyValue<bool>("XAxisIntersectionAtZero"); }
			set { SetPropertyValue("XAxisIntersectionAtZero", value); }
		}

		// The markup always writes the axis titles. The abstract form skips a title only when it
		// is null or empty, so a title of spaces is still passed.
		[Category("Output\\Chart options")]
		[NodePropertyDefinition()]
		public string XAxisTitle
		{
			get { return GetPropertyValue<string>("XAxisTitle"); }
			set { SetPropertyValue("XAxisTitle", value); }
		}

		[Category("Output\\Chart options")]
		[NodePropertyDefinition()]
		public string YAxisTitle
		{
			get { return GetPropertyValue<string>("YAxisTitle"); }
			set { SetPropertyValue("YAxisTitle", value); }
		}

		[Category("Output\\Pivot table and table options")]
		[NodePropertyDefinition()]
		[DefaultValue(true)]
		public bool Paging
		{
			get { return GetPropertyValue<bool>("Paging"); }
			set { SetPropertyValue("Paging", value); }
		}

		// Kept as text with a default of "10", validated by MeasureValidResolver, and written
		// unchanged to both forms.
		[Category("Output\\Pivot table and table options")]
		[NodePropertyDefinition(ValidResolverType = typeof (MeasureValidResolver))]
		[DefaultValue("10")]
		public string PageSize
		{
			get { return GetPropertyValue<string>("PageSize"); }
			set { SetPropertyValue("PageSize", value); }
		}

		// The markup writes only Columns or Rows. Any other value gives no ShowDataLabelsIn
		// attribute there, while the abstract form passes the enum as is.
		[Category("Output\\Pivot table and table options")]
		[NodePropertyDefinition()]
		[DefaultValue(QueryObjectPropertiesObject.ShowDataLabelsIn_Enum.Columns)]
		public QueryObjectPropertiesObject.ShowDataLabelsIn_Enum ShowDataLabelsIn
		{
			get { return GetPropertyValue<QueryObjectPropertiesObject.ShowDataLabelsIn_Enum>("ShowDataLabelsIn"); }
			set { SetPropertyValue("ShowDataLabelsIn", value); }
		}

		[Category("Output\\Pivot table and table options")]
		[NodePropertyDefinition()]
		[DefaultValue(QueryObjectPropertiesObject.TotalForRows_Enum.After)]
		public QueryObjectPropertiesObject.TotalForRows_Enum TotalForRows
		{
			get { return GetPropertyValue<QueryObjectPropertiesObject.TotalForRows_Enum>("TotalForRows"); }
			set { SetPropertyValue("TotalForRows", value); }
		}

		[Category("Output\\Pivot table and table options")]
		[NodePropertyDefinition()]
		[DefaultValue(QueryObjectPropertiesObject.TotalForColumns_Enum.Before)]
		public QueryObjectPropertiesObject.TotalForColumns_Enum TotalForColumns
		{
			get { return GetPropertyValue<QueryObjectPropertiesObject.TotalForColumns_Enum>("TotalForColumns"); }
			set { SetPropertyValue("TotalForColumns", value); }
		}

		// Only the abstract form passes this. Unlike Region, it is added for every output type.
		[NodePropertyDefinition(Definition = typeof(MapTypeProperty))]
		public QueryObjectPropertiesObject.MapType_Enum MapType
		{
			get { return MapTypeProperty.Instance.GetValue(Attributes); }
			set { MapTypeProperty.Instance.SetValue(Attributes, value); }
		}

		// Visible only when OutputType is Map, and the abstract form adds it only in that case.
		[Category("Output\\Map options")]
		[NodePropertyDefinition()]
		[DefaultValue(QueryObjectPropertiesObject.Region_Enum.World)]
		[BaseDesignerNodeVisibleResolver("OutputType")]
		public QueryObjectPropertiesObject.Region_Enum Region
		{
			get { return GetPropertyValue<QueryObjectPropertiesObject.Region_Enum>("Region"); }
			set { SetPropertyValue("Region", value); }
		}

		// Visible only for Map output with Region set to Country. The abstract form passes it as
		// the code from GetCountryCode, not as the enum.
		[Category("Output\\Map options")]
		[NodePropertyDefinition()]
		[DefaultValue(QueryObjectPropertiesObject.Country_Enum.UnitedStates)]
		[BaseDesignerNodeVisibleResolver("OutputType:Region")]
		public QueryObjectPropertiesObject.Country_Enum Country
		{
			get { return GetPropertyValue<QueryObjectPropertiesObject.Country_Enum>("Country"); }
			set { SetPropertyValue("Country", value); }
		}

		// Visible only for Map output with Region set to Continent, and passed in the abstract
		// form as the enum value.
		[Category("Output\\Map options")]
		[NodePropertyDefinition()]
		[DefaultValue(QueryObjectPropertiesObject.Continent_Enum.NorthAmerica)]
		[BaseDesignerNodeVisibleResolver("OutputType:Region")]
		public QueryObjectPropertiesObject.Continent_Enum Continent
		{
			get { return GetPropertyValue<QueryObjectPropertiesObject.Continent_Enum>("Continent"); }
			set { SetPropertyValue("Continent", value); }
		}
        #endregion


		// Wraps the attribute text in a self-closing tag. Each attribute already ends in a space,
		// so the result looks like <gxQueryViewer ControlName="..." ... Type="Table"  /> with two
		// spaces before the closing "/>".
		public string GetWebForm(WebFormPart webFormPart)
		{
			return String.Format("<gxQueryViewer {0} />", GetUserControlProperties(webFormPart));
		}

		// Builds the attribute list in a fixed order. Text settings are copied as stored, bools
		// become "True" or "False", and enums use their member names. The exception is ChartType,
		// which uses display labels.
		private string GetUserControlProperties(WebFormPart webFormPart)
		{
			var userControlProps = new StringBuilder();

			// The control id "QueryViewer" must match the ControlDef id on the class so the tag
			// gets the generated control name.
			userControlProps.AppendFormat("ControlName=\"{0}\" ", GetControlNameFromId("QueryViewer"));
			userControlProps.AppendFormat("Height=\"{0}\" ", Height);
			userControlProps.AppendFormat("Width=\"{0}\" ", Width);
			userControlProps.AppendFormat("XAxisTitle=\"{0}\" ", XAxisTitle);
			userControlProps.AppendFormat("YAxisTitle=\"{0}\" ", YAxisTitle);
			userControlProps.AppendFormat("AutoRefreshGroup=\"{0}\" ", AutoRefreshGroup);
			userControlProps.AppendFormat("PageSize=\"{0}\" ", PageSize);
            userControlProps.AppendFormat("ExportToPDF=\"{0}\" ", ExportToPDF ? "True" : "False");
			userControlProps.AppendFormat("RememberLayout=\"{0}\" ", RememberLayout ? "True" : "False");
			userControlProps.AppendFormat("DisableColumnSort=\"{0}\" ", DisableColumnSort ? "True" : "False");
			userControlProps.AppendFormat("ShowValues=\"{0}\" ", ShowValues ? "True" : "False");
			userControlProps.AppendFormat("AutoResize=\"{0}\" ", AutoResize ? "True" : "False");
			userControlProps.AppendFormat("Paging=\"{0}\" ", Paging ? "True" : "False");
			userControlProps.AppendFormat("ExportToXML=\"{0}\" ", ExportToXML ? "True" : "False");
			userControlProps.AppendFormat("ExportToHTML=\"{0}\" ", ExportToHTML ? "True" : "False");
			userControlProps.AppendFormat("ExportToXLS=\"{0}\" ", ExportToXLS ? "True" : "False");
			userControlProps.AppendFormat("ExportToXLSX=\"{0}\" ", ExportToXLSX ? "True" : "False");

			// The referenced object is resolved against the model of the part being generated. If
			// the reference cannot be resolved, obj is null and ObjectName is left out. The cast
			// requires webFormPart to be a KBObjectPart.
			if (Object != null)
			{
				KBObject obj = Object.GetKBObject(((KBObjectPart)webFormPart).Model);
				// The Object attribute is written from the reference's own text, even when the
				// lookup found no object and ObjectName is left out.
				userControlProps.AppendFormat("Object=\"{0}\" ", Object.ToString());
				if (obj != null)
					userControlProps.AppendFormat("ObjectName=\"{0}\" ", obj.Name);
			}

			// Event data attributes bind to the page variables declared by GetVariables. The
			// leading "&" marks a variable reference and is written as "&amp;" because it sits
			// inside markup. These ids must match the VariableDef ids on the class.
			userControlProps.AppendFormat("Axes=\"&amp;{0}\" ", GetVariableNameFromId("Axes"));
			userControlProps.AppendFormat("DragAndDropData=\"&amp;{0}\" ", GetVariableNameFromId("DragAndDropData"));
			userControlProps.AppendFormat("FilterChangedData=\"&amp;{0}\" ", GetVariableNameFromId("FilterChangedData"));
			userControlProps.AppendFormat("ItemClickData=\"&amp;{0}\" ", GetVariableNameFromId("ItemClickData"));
			userControlProps.AppendFormat("ItemCollapseData=\"&amp;{0}\" ", GetVariableNameFromId("ItemCollapseData"));
			userControlProps.AppendFormat("ItemDoubleClickData=\"&amp;{0}\" ", GetVariableNameFromId("ItemDoubleClickData"));
			userControlProps.AppendFormat("ItemExpandData=\"&amp;{0}\" ", GetVariableNameFromId("ItemExpandData"));
			userControlProps.AppendFormat("Parameters=\"&amp;{0}\" ", GetVariableNameFromId("Parameters"));
			userControlProps.AppendFormat("AllowChangeAxesOrder=\"{0}\" ", AllowChangeAxesOrder ? "True" : "False");
            // The enum member name is written directly. This differs from ChartType, which is
            // translated into a label first.
            userControlProps.AppendFormat("XAxisLabels=\"{0}\" ", XAxisLabels.ToString());

			// The chart type is written as the display text the viewer expects, not as the enum
			// name. Some labels contain spaces or "&amp;", for example "Column &amp; Line" for
			// ColumnAndLine. Any enum value not listed here writes no ChartType attribute at all.
			if (ChartType == QueryObjectPropertiesObject.ChartType_Enum.ColumnAndLine)
				userControlProps.Append("ChartType=\"Column &amp; Line\" ");
			else if (ChartType == QueryObjectPropertiesObject.ChartType_Enum.Area)
				userControlProps.Append("ChartType=\"Area\" ");
			else if (ChartType == QueryObjectPropertiesObject.ChartType_Enum.Bar)
				userControlProps.Append("ChartType=\"Bar\" ");
			else if (ChartType == QueryObjectPropertiesObject.ChartType_Enum.Column)
				userControlProps.Append("ChartType=\"Column\" ");
			else if (ChartType == QueryObjectPropertiesObject.ChartType_Enum.Funnel)
				userControlProps.Append("ChartType=\"Funnel\" ");
			else if (ChartType == QueryObjectPropertiesObject.ChartType_Enum.Line)
				userControlProps.Append("ChartType=\"Line\" ");
			else if (ChartType == QueryObjectPropertiesObject.ChartType_Enum.Pie)
				userControlProps.Append("ChartType=\"Pie\" ");
			else if (ChartType == QueryObjectPropertiesObject.ChartType_Enum.Pie3D)
				userControlProps.Append("ChartType=\"Pie3D\" ");
			else if (ChartType == QueryObjectPropertiesObject.ChartType_Enum.StackedArea)
				userControlProps.Append("ChartType=\"Stacked area\" ");
			else if (ChartType == QueryObjectPropertiesObject.ChartType_Enum.StackedColumn)
				userControlProps.Append("ChartType=\"Stacked column\" ");
			else if (ChartType == QueryObjectPropertiesObject.ChartType_Enum.StackedBar)
				userControlProps.Append("ChartType=\"Stacked bar\" ");
			else if (ChartType == QueryObjectPropertiesObject.ChartType_Enum.StackedColumn3D)
				userControlProps.Append("ChartType=\"Stacked column 3D\" ");
			else if (ChartType == QueryObjectPropertiesObject.ChartType_Enum.ColumnAndLine3D)
				userControlProps.Append("ChartType=\"Column 3D &amp; Line\" ");
			else if (ChartType == QueryObjectPropertiesObject.ChartType_Enum.Column3D)
				userControlProps.Append("ChartType=\"Column 3D\" ");
			else if (ChartType == QueryObjectPropertiesObject.ChartType_Enum.Doughnut)
				userControlProps.Append("ChartType=\"Doughnut\" ");
			else if (ChartType == QueryObjectPropertiesObject.ChartType_Enum.Timeline)
				userControlProps.Append("ChartType=\"Timeline\" ");

			// Only the two named values are translated. Any other value adds nothing, so the
			// viewer falls back to its own behaviour for that attribute.
			if (ShowDataLabelsIn == QueryObjectPropertiesObject.ShowDataLabelsIn_Enum.Columns)
				userControlProps.Append("ShowDataLabelsIn=\"Columns\" ");
			else if (ShowDataLabelsIn == QueryObjectPropertiesObject.ShowDataLabelsIn_Enum.Rows)
				userControlProps.Append("ShowDataLabelsIn=\"Rows\" ");

			// The output type goes last. For example, a pivot table output gives
			// Type="PivotTable".
			userControlProps.AppendFormat("Type=\"{0}\" ", OutputType.ToString());

			return userControlProps.ToString();
		}

		// The abstract dictionary is handed to WebLayoutHelper together with the form designer
		// part's model, the generated control name and the user-control type name "QueryViewer".
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			var userControlProps = GetQueryPropertiesAbstract(webFormPart);
			return WebLayoutHelper.UserControl(FormDesignerPart.Model, GetControlNameFromId("QueryViewer"), "QueryViewer", userControlProps);
		}

		// Values keep their types here: enums stay enums and bools stay bools, unlike the text in
		// the markup path. Dictionary.Add throws on a repeated key, so each key may be added only
		// once. A new setting therefore needs a key that is not already used below.
		private Dictionary<string, object> GetQueryPropertiesAbstract(WebFormPart webFormPart)
		{
			var userControlProps = new Dictionary<string, object>();

			// Settings with a definition singleton are keyed by the definition's Name. All other
			// keys are literal strings that must match what the layout helper expects.
			userControlProps.Add(ClassProperty.Instance.Name, Class);
			
			// The optional keys differ in how blanks are tested. AutoRefreshGroup and Title use a
			// null-or-whitespace test, while the axis titles further down use a null-or-empty
			// test.
			if (!String.IsNullOrWhiteSpace(AutoRefreshGroup))
				userControlProps.Add(AutoRefreshGroupProperty.Instance.Name, AutoRefreshGroup);
			
			userControlProps.Add(AllowSelectionProperty.Instance.Name, AllowSelection);
			userControlProps.Add(ShowDataAsProperty.Instance.Name, ShowDataAs);
			userControlProps.Add(OrientationProperty.Instance.Name, Orientation);
			userControlProps.Add(IncludeTrendProperty.Instance.Name, IncludeTrend);
			userControlProps.Add(TrendPeriodProperty.Instance.Name, TrendPeriod);
			userControlProps.Add(IncludeSparklineProperty.Instance.Name, IncludeSparkline);
			userControlProps.Add(IncludeMaxAndMinProperty.Instance.Name, IncludeMaxAndMin);
			userControlProps.Add(MapTypeProperty.Instance.Name, MapType);
			userControlProps.Add("Height", Height);
			userControlProps.Add("Width", Width);

			if (!String.IsNullOrWhiteSpace(Title))
				userControlProps.Add("Title", Title);

			userControlProps.Add("XAxisIntersectionAtZero", XAxisIntersectionAtZero);

			if (!String.IsNullOrEmpty(XAxisTitle))
				userControlProps.Add("XAxisTitle", XAxisTitle);

			if (!String.IsNullOrEmpty(YAxisTitle))
				userControlProps.Add("YAxisTitle", YAxisTitle);

			userControlProps.Add("PageSize", PageSize);
			userControlProps.Add("ExportToPDF", ExportToPDF);
			userControlProps.Add("RememberLayout", RememberLayout);
			userControlProps.Add("DisableColumnSort", DisableColumnSort);		
			userControlProps.Add("ShowValues", ShowValues);
			userControlProps.Add("AutoResize", AutoResize);
			userControlProps.Add("AutoResizeType", AutoResizeType);
			userControlProps.Add("Paging", Paging);
			userControlProps.Add("ExportToXML", ExportToXML);
			userControlProps.Add("ExportToHTML", ExportToHTML);
			userControlProps.Add("ExportToXLS", ExportToXLS);
			userControlProps.Add("ExportToXLSX", ExportToXLSX);
			userControlProps.Add("AllowChangeAxesOrder", AllowChangeAxesOrder);
			
			// Resolves the object exactly as the markup path does. The cast again requires the
			// part to be a KBObjectPart, and ObjectName is added only when the lookup succeeds.
			if (Object != null)
			{
				KBObject obj = Object.GetKBObject(((KBObjectPart)webFormPart).Model);
				userControlProps.Add("Object", Object.ToString());
				if (obj != null)
					userControlProps.Add("ObjectName", obj.Name);
			}
			
			userControlProps.Add("XAxisLabels", XAxisLabels);
			// ChartType is passed as the enum here, not as the spaced display label used in the
			// markup.
			userControlProps.Add("ChartType", ChartType);
			userControlProps.Add("PlotSeries", PlotSeries);
			userControlProps.Add("ShowDataLabelsIn", ShowDataLabelsIn);
			userControlProps.Add(OutputTypeProperty.Instance.Name, OutputType);

			// Map keys are added only for Map output. Region is always added; Continent or Country
			// follows only when Region selects one of them, and a region such as World adds
			// neither.
			if (OutputType == QueryObjectPropertiesObject.OutputType_Enum.Map)
			{
				userControlProps.Add("Region", Region);
				if (Region == QueryObjectPropertiesObject.Region_Enum.Continent)
					userControlProps.Add("Continent", Continent);
				else if (Region == QueryObjectPropertiesObject.Region_Enum.Country)
					userControlProps.Add("Country", GetCountryCode(Country));
			}
			
			// The event data bindings use a plain "&" prefix here. These values are not inside
			// markup, so the "&amp;" escape used by the markup path is not applied.
			userControlProps.Add("Axes", string.Format("&{0}", GetVariableNameFromId("Axes")));
			userControlProps.Add("DragAndDropData", string.Format("&{0}", GetVariableNameFromId("DragAndDropData")));
			userControlProps.Add("FilterChangedData", string.Format("&{0}", GetVariableNameFromId("FilterChangedData")));
			userControlProps.Add("ItemClickData", string.Format("&{0}", GetVariableNameFromId("ItemClickData")));
			userControlProps.Add("ItemCollapseData", string.Format("&{0}", GetVariableNameFromId("ItemCollapseData")));
			userControlProps.Add("ItemDoubleClickData", string.Format("&{0}", GetVariableNameFromId("ItemDoubleClickData")));
			userControlProps.Add("ItemExpandData", string.Format("&{0}", GetVariableNameFromId("ItemExpandData")));
			userControlProps.Add("Parameters", string.Format("&{0}", GetVariableNameFromId("Parameters")));
			return userControlProps;
		}

		// Looks up the Country_Values field whose name equals the enum member's name, for example
		// UnitedStates. The IsLiteral and !IsInitOnly test keeps only const fields, and the value
		// is read with GetValue(null) because the fields are static. Replace removes every "id_"
		// in the value, not only a prefix, so a const holding id_AB would yield AB. It returns
		// null when no field matches.
		private string GetCountryCode(QueryObjectPropertiesObject.Country_Enum countryEnum)
		{
			var enumKeyValueString = typeof(QueryObjectPropertiesObject.Country_Values).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static).Where(x => x.IsLiteral && !x.IsInitOnly && x.Name == countryEnum.ToString()).Select(x => x.GetValue(null)).Cast<string>().FirstOrDefault();
			if (enumKeyValueString != null)
				return enumKeyValueString.Replace("id_", "");
			else
				return null;
		}

        #region IVariablesGenerator Members

		// This is an iterator, so nothing runs until the caller enumerates it, and each step
		// creates one variable in the web panel's collection. The part must belong to a WebPanel,
		// because the as cast yields null for any other object. Each variable is typed by parsing
		// a type name into it, then paired with the VariableDef id that the markup and abstract
		// bindings refer to.
		IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varPart)
        {
			// The local is reassigned before each yield, and every FormVariable gets its own new
			// Variable, so returned variables never share an instance.
			Variable var = null;
			
			WebPanel webPanel = varPart.KBObject as WebPanel;
			
			var = new Variable(webPanel.Variables);
			DataType.ParseInto(webPanel.Model, "QueryViewerDragAndDropData", var);
			yield return new FormVariable(var, "DragAndDropData");
			
			var = new Variable(webPanel.Variables);
			DataType.ParseInto(webPanel.Model, "QueryViewerItemExpandData", var);
			yield return new FormVariable(var, "ItemExpandData");
			
			var = new Variable(webPanel.Variables);
			DataType.ParseInto(webPanel.Model, "QueryViewerItemCollapseData", var);
			yield return new FormVariable(var, "ItemCollapseData");
			
			var = new Variable(webPanel.Variables);
			DataType.ParseInto(webPanel.Model, "QueryViewerFilterChangedData", var);
			yield return new FormVariable(var, "FilterChangedData");
			
			var = new Variable(webPanel.Variables);
			DataType.ParseInto(webPanel.Model, "QueryViewerItemClickData", var);
			yield return new FormVariable(var, "ItemClickData");
			
			var = new Variable(webPanel.Variables);
			DataType.ParseInto(webPanel.Model, "QueryViewerItemDoubleClickData", var);
			yield return new FormVariable(var, "ItemDoubleClickData");
			
			var = new Variable(webPanel.Variables);
			DataType.ParseInto(webPanel.Model, "QueryViewerAxes", var);
			yield return new FormVariable(var, "Axes");
			
			var = new Variable(webPanel.Variables);
			// Axis is typed by the item type nested in QueryViewerAxes, so the page gets both the
			// collection variable and a single-item variable. Parameter is built the same way
			// further down.
			DataType.ParseInto(webPanel.Model, "QueryViewerAxes.Axis", var);
			yield return new FormVariable(var, "Axis");
			
			var = new Variable(webPanel.Variables);
			DataType.ParseInto(webPanel.Model, "QueryViewerParameters", var);
			yield return new FormVariable(var, "Parameters");
			
			var = new Variable(webPanel.Variables);
			DataType.ParseInto(webPanel.Model, "QueryViewerParameters.Parameter", var);
			yield return new FormVariable(var, "Parameter");
        }

        #endregion

		// AutoResize is read from this node, but AutoResizeType is read from the property bag that
		// is passed in. For example, with AutoResize on and type Vertical, Width is visible and
		// Height is hidden; with AutoResize off both are visible. Any property not named here is
		// always visible.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
            if (propertyName == "Width")
            {
                if (AutoResize)
                    return (QueryViewerAutoResizeTypeProperty.Instance.GetValue(propertyBag) == QueryViewerAutoResizeType.Vertical);
                else
                    return true;
            }
            else if (propertyName == "Height")
            {
                if (!AutoResize)
                    return true;
                else
                    return (QueryViewerAutoResizeTypeProperty.Instance.GetValue(propertyBag) == QueryViewerAutoResizeType.Horizontal);
            }
            else if (propertyName == "Region")
				return (this.OutputType == QueryObjectPropertiesObject.OutputType_Enum.Map);
			else if(propertyName == "Country")
				return (this.OutputType == QueryObjectPropertiesObject.OutputType_Enum.Map && this.Region == QueryObjectPropertiesObject.Region_Enum.Country);
			else if (propertyName == "ChartType")
				return this.OutputType != QueryObjectPropertiesObject.OutputType_Enum.PivotTable && this.OutputType != QueryObjectPropertiesObject.OutputType_Enum.Table && this.OutputType != QueryObjectPropertiesObject.OutputType_Enum.Map;
			else if (propertyName == "Continent")
				return (this.OutputType == QueryObjectPropertiesObject.OutputType_Enum.Map && this.Region == QueryObjectPropertiesObject.Region_Enum.Continent);
			else
				return true;
		}

        // Returns a fixed help page id for this node type.
        public override int GetHelpPageId()
        {
            return 20183;
        }
	}
}
