/*
 * Defines a designer node for a query viewer user control on a web panel. Its settings are stored
 * as node properties, some under string keys and some through shared property-definition
 * singletons that read and write Attributes. GetWebForm renders the settings as a self-closing
 * gxQueryViewer markup tag. GetAbstractWebForm gathers them into a dictionary that
 * WebLayoutHelper.UserControl turns into a control definition. Both renderings bind the control's
 * events, axes and parameters to "&" plus the names of the hidden variables that GetVariables
 * creates. IsVisibleProperty hides map, size and chart settings in the designer according to
 * output type, region and auto-resize.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Types;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using Artech.GXplorer.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions.QueryViewerProperties;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.VisibilityResolvers;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using LanviRa.Resources;
using static Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject;
using Variable = Artech.Genexus.Common.Variable;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // ControlDef declares the control and VariableDef declares ten hidden variables, each with a
    // name pattern built on {InternalName}. The ids in these attributes ("QueryViewer", "Axes",
    // "ItemClickData" and so on) are the ones passed to GetControlNameFromId and
    // GetVariableNameFromId below and yielded by GetVariables, so renaming one means changing it
    // in all three places.
    [ControlDef("QueryViewer", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Conditional, "QueryViewer_{InternalName}")]
    [VariableDef("Axes", VariableVisibilityType_Enum.HiddenWithDefinition, "{InternalName}_Axes")]
    [VariableDef("Axis", VariableVisibilityType_Enum.HiddenWithDefinition, "{InternalName}_Axis")]
    [VariableDef("Parameter", VariableVisibilityType_Enum.HiddenWithDefinition, "{InternalName}_Parameter")]
    [VariableDef("Parameters", VariableVisibilityType_Enum.HiddenWithDefinition, "{InternalName}_Parameters")]
    [VariableDef("ItemDoubleClickData", VariableVisibilityType_Enum.HiddenWithDefinition, "{InternalName}_ItemDoubleClickData")]
    [VariableDef("FilterChangedData", VariableVisibilityType_Enum.HiddenWithDefinition, "{InternalName}_FilterChangedData")]
    [VariableDef("ItemCollapseData", VariableVisibilityType_Enum.HiddenWithDefinition, "{InternalName}_ItemCollapseData")]
    [VariableDef("ItemExpandData", VariableVisibilityType_Enum.HiddenWithDefinition, "{InternalName}_ItemExpandData")]
    [VariableDef("DragAndDropData", VariableVisibilityType_Enum.HiddenWithDefinition, "{InternalName}_DragAndDropData")]
    [VariableDef("ItemClickData", VariableVisibilityType_Enum.HiddenWithDefinition, "{InternalName}_ItemClickData")]
    [NodeDefinition("QueryViewer", false, "LanviRa.Resources.Icons, QueryViewer", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName:Object")]
    public partial class QueryViewerNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, INodeIsVisibleProperty
    {
        // Chooses the caption in three steps. With no InternalName it falls back to the base
        // caption. With a name but no resolvable binding it shows the name alone. Otherwise it
        // joins both, so an InternalName "Sales" bound to a query whose qualified name is "Q1"
        // shows "Sales - Q1".
        public override string InternalCaption
        {
            get
            {
                if (String.IsNullOrEmpty(InternalName))
                    return base.InternalCaption;

                // Object is null when no query is bound, and bindingName then stays null, so the
                // caption becomes the bare InternalName.
                string bindingName = (Object == null) ? null : Object.GetFullQualifiedName(Model);

                if (String.IsNullOrEmpty(bindingName))
                    return InternalName;

                return InternalName + " - " + bindingName;
            }
        }

        #region Node properties
        // The five ExportTo* flags are written to the markup tag as True or False and added to the
        // abstract dictionary as booleans under the same names.
        [NodePropertyDefinition]
        [Category("Behavior\\Export")]
        [DefaultValue(true)]
        public bool ExportToPDF
        {
            get { return GetPropertyValue<bool>("ExportToPDF"); }
            set { SetPropertyValue("ExportToPDF", value); }
        }
        // Has no attributes of its own and is stored through the shared definition in Attributes.
        // IsVisibleProperty reads it from the property bag it receives to decide whether Width and
        // Height are shown, and the abstract dictionary includes it as "AutoResizeType".
        public QueryViewerAutoResizeType AutoResizeType
        {
            get { return QueryViewerAutoResizeTypeProperty.Instance.GetValue(Attributes); }
            set { QueryViewerAutoResizeTypeProperty.Instance.SetValue(Attributes, value); }
        }

        [Category("Behavior")]
        [NodePropertyDefinition]
        [DefaultValue("false")]
        public bool DisableColumnSort
        {
            get { return GetPropertyValue<bool>("DisableColumnSort"); }
            set { SetPropertyValue("DisableColumnSort", value); }
        }

        [Category("Appearance")]
        [NodePropertyDefinition]
        [DefaultValue("false")]
        public bool AutoResize
        {
            get { return GetPropertyValue<bool>("AutoResize"); }
            set { SetPropertyValue("AutoResize", value); }
        }

        // Properties declared with a Definition type keep their value in Attributes through that
        // definition's singleton, and the abstract dictionary keys them by the definition's Name
        // rather than by a literal string.
        [NodePropertyDefinition(Definition = typeof(AllowSelectionProperty))]
        public bool AllowSelection
        {
            get { return AllowSelectionProperty.Instance.GetValue(Attributes); }
            set { AllowSelectionProperty.Instance.SetValue(Attributes, value); }
        }

        [Category("Behavior")]
        [NodePropertyDefinition]
        [DefaultValue(true)]
        public bool RememberLayout
        {
            get { return GetPropertyValue<bool>("RememberLayout"); }
            set { SetPropertyValue("RememberLayout", value); }
        }

        // IsVisibleProperty hides this for Table, PivotTable and Map output. In markup it is
        // written through the switch in GetUserControlProperties, and in the abstract form it is
        // added as the enum value.
        [BaseDesignerNodeVisibleResolver("OnParentChange:Type")]
        [Category("Output\\Chart options")]
        [DefaultValue(ChartType_Enum.Line)]
        [NodePropertyDefinition]
        public ChartType_Enum ChartType
        {
            get { return GetPropertyValue<ChartType_Enum>("ChartType"); }
            set { SetPropertyValue("ChartType", value); }
        }

        [NodePropertyDefinition(Definition = typeof(ShowDataAsProperty))]
        public ShowDataAs_Enum ShowDataAs
        {
            get { return ShowDataAsProperty.Instance.GetValue(Attributes); }
            set { ShowDataAsProperty.Instance.SetValue(Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(OrientationProperty))]
        public Orientation_Enum Orientation
        {
            get { return OrientationProperty.Instance.GetValue(Attributes); }
            set { OrientationProperty.Instance.SetValue(Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(IncludeTrendProperty))]
        public bool IncludeTrend
        {
            get { return IncludeTrendProperty.Instance.GetValue(Attributes); }
            set { IncludeTrendProperty.Instance.SetValue(Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(TrendPeriodProperty))]
        public TrendPeriod_Enum TrendPeriod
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

        [NodePropertyDefinition(Definition = typeof(MapTypeProperty))]
        public MapType_Enum MapType
        {
            get { return MapTypeProperty.Instance.GetValue(Attributes); }
            set { MapTypeProperty.Instance.SetValue(Attributes, value); }
        }

        // Added to the abstract dictionary only when not null, empty or whitespace.
        [NodePropertyDefinition]
        [Category("Output")]
        public string Title
        {
            get { return GetPropertyValue<string>("Title"); }
            set { SetPropertyValue("Title", value); }
        }

        // Kept as a string and checked by MeasureValidResolver. Both renderings pass it on as it
        // stands, for example "10".
        [Category("Output\\Pivot table and table options")]
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [DefaultValue("10")]
        public string PageSize
        {
            get { return GetPropertyValue<string>("PageSize"); }
            set { SetPropertyValue("PageSize", value); }
        }

        [NodePropertyDefinition]
        [Category("Behavior\\Export")]
        [DefaultValue(true)]
        public bool ExportToHTML
        {
            get { return GetPropertyValue<bool>("ExportToHTML"); }
            set { SetPropertyValue("ExportToHTML", value); }
        }

        [NodePropertyDefinition]
        [Category("Behavior\\Export")]
        [DefaultValue(false)]
        public bool ExportToXLS
        {
            get { return GetPropertyValue<bool>("ExportToXLS"); }
            set { SetPropertyValue("ExportToXLS", value); }
        }

        [NodePropertyDefinition]
        [Category("Behavior\\Export")]
        [DefaultValue(true)]
        public bool ExportToXLSX
        {
            get { return GetPropertyValue<bool>("ExportToXLSX"); }
            set { SetPropertyValue("ExportToXLSX", value); }
        }

        [NodePropertyDefinition]
        [Category("Behavior\\Export")]
        [DefaultValue(false)]
        public bool ExportToXML
        {
            get { return GetPropertyValue<bool>("ExportToXML"); }
            set { SetPropertyValue("ExportToXML", value); }
        }

        [Category("Output\\Chart options")]
        [NodePropertyDefinition]
        public XAxisLabels_Enum XAxisLabels
        {
            get { return GetPropertyValue<XAxisLabels_Enum>("XAxisLabels"); }
            set { SetPropertyValue("XAxisLabels", value); }
        }

        [Category("Output\\Chart options")]
        [NodePropertyDefinition]
        [DefaultValue(false)]
        public bool XAxisIntersectionAtZero
        {
            get { return GetPropertyValue<bool>("XAxisIntersectionAtZero"); }
            set { SetPropertyValue("XAxisIntersectionAtZero", value); }
        }

        // In markup this is passed through SecurityElement.Escape, as is YAxisTitle. The abstract
        // form adds it only when non-empty, so an empty title leaves the key out rather than
        // adding "".
        [Category("Output\\Chart options")]
        [NodePropertyDefinition]
        public string XAxisTitle
        {
            get { return GetPropertyValue<string>("XAxisTitle"); }
            set { SetPropertyValue("XAxisTitle", value); }
        }

        [Category("Output\\Chart options")]
        [NodePropertyDefinition]
        public string YAxisTitle
        {
            get { return GetPropertyValue<string>("YAxisTitle"); }
            set { SetPropertyValue("YAxisTitle", value); }
        }

        // Added to the abstract dictionary only; the markup tag carries no PlotSeries attribute.
        [BaseDesignerNodeVisibleResolver("OnParentChange:Type")]
        [Category("Output\\Chart options")]
        [DefaultValue(PlotSeries_Enum.Columns)]
        [NodePropertyDefinition]
        public PlotSeries_Enum PlotSeries
        {
            get { return GetPropertyValue<PlotSeries_Enum>("PlotSeries"); }
            set { SetPropertyValue("PlotSeries", value); }
        }

        // Columns and Rows are the only values that produce a markup attribute. The abstract form
        // always adds the value.
        [Category("Output\\Pivot table and table options")]
        [DefaultValue(ShowDataLabelsIn_Enum.Columns)]
        [NodePropertyDefinition]
        public ShowDataLabelsIn_Enum ShowDataLabelsIn
        {
            get { return GetPropertyValue<ShowDataLabelsIn_Enum>("ShowDataLabelsIn"); }
            set { SetPropertyValue("ShowDataLabelsIn", value); }
        }

        [NodePropertyDefinition]
        [Category("Output\\Pivot table and table options")]
        [DefaultValue(true)]
        public bool Paging
        {
            get { return GetPropertyValue<bool>("Paging"); }
            set { SetPropertyValue("Paging", value); }
        }

        [Category("Output\\Pivot table and table options")]
        [DefaultValue(TotalForRows_Enum.NoTotals)]
        [NodePropertyDefinition]
        public TotalForRows_Enum TotalForRows
        {
            get { return GetPropertyValue<TotalForRows_Enum>("TotalForRows"); }
            set { SetPropertyValue("TotalForRows", value); }
        }

        [Category("Output\\Pivot table and table options")]
        [DefaultValue(TotalForColumns_Enum.NoTotals)]
        [NodePropertyDefinition]
        public TotalForColumns_Enum TotalForColumns
        {
            get { return GetPropertyValue<TotalForColumns_Enum>("TotalForColumns"); }
            set { SetPropertyValue("TotalForColumns", value); }
        }

        [Category("Output")]
        [DefaultValue(false)]
        [NodePropertyDefinition]
        public bool ShowValues
        {
            get { return GetPropertyValue<bool>("ShowValues"); }
            set { SetPropertyValue("ShowValues", value); }
        }

        // Restricted by KBObjectReferenceSettings to query objects. Null means nothing is bound,
        // in which case both renderings skip the Object and ObjectName entries and the caption
        // shows only InternalName.
        [Category("Data Bindings")]
        [DefaultValue("")]
        [KBObjectReferenceSettings(typeof(QueryObject))]
        [NodePropertyDefinition]
        public KBObjectReference Object
        {
            get { return GetPropertyValue<KBObjectReference>("Object"); }
            set { SetPropertyValue("Object", value); }
        }

        // Drives the visibility of Region, Country, Continent and ChartType, decides whether the
        // abstract form includes map settings, and is written to markup as Type using the enum
        // member name.
        [NodePropertyDefinition(Definition = typeof(OutputTypeProperty))]
        public QueryObjectPropertiesObject.OutputType_Enum OutputType
        {
            get { return OutputTypeProperty.Instance.GetValue(Attributes); }
            set { OutputTypeProperty.Instance.SetValue(Attributes, value); }
        }

        // IsVisibleProperty shows this only when OutputType is Map. The resolver argument names
        // OutputType, the one property that check depends on.
        [BaseDesignerNodeVisibleResolver("OutputType")]
        [Category("Output\\Map options")]
        [DefaultValue(Region_Enum.World)]
        [NodePropertyDefinition]
        public Region_Enum Region
        {
            get { return GetPropertyValue<Region_Enum>("Region"); }
            set { SetPropertyValue("Region", value); }
        }

        // Shown only for Map output with Region set to Country. The abstract form turns the enum
        // into a code string through GetCountryCode instead of adding the enum value.
        [BaseDesignerNodeVisibleResolver("OutputType:Region")]
        [NodePropertyDefinition]
        [Category("Output\\Map options")]
        [DefaultValue(Country_Enum.Spain)]
        public Country_Enum Country
        {
            get { return GetPropertyValue<Country_Enum>("Country"); }
            set { SetPropertyValue("Country", value); }
        }

        [BaseDesignerNodeVisibleResolver("OutputType:Region")]
        [NodePropertyDefinition]
        [Category("Output\\Map options")]
        [DefaultValue(Continent_Enum.WorldMap)]
        public Continent_Enum Continent
        {
            get { return GetPropertyValue<Continent_Enum>("Continent"); }
            set { SetPropertyValue("Continent", value); }
        }

        // Shown when AutoResize is off, or when the auto-resize type is Vertical. Height follows
        // the same rule with Horizontal, so with vertical auto-resize the width stays editable and
        // the height does not.
        [Category("Appearance")]
        [DefaultValue("100%")]
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [BaseDesignerNodeVisibleResolver("AutoResize:AutoResizeType")]
        public string Width
        {
            get { return GetPropertyValue<string>("Width"); }
            set { SetPropertyValue("Width", value); }
        }

        [Category("Appearance")]
        [DefaultValue("100%")]
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [BaseDesignerNodeVisibleResolver("AutoResize:AutoResizeType")]
        public string Height
        {
            get { return GetPropertyValue<string>("Height"); }
            set { SetPropertyValue("Height", value); }
        }

        // Written to markup even when empty, but added to the abstract dictionary only when it is
        // not blank.
        [NodePropertyDefinition(Definition = typeof(AutoRefreshGroupProperty))]
        public string AutoRefreshGroup
        {
            get { return AutoRefreshGroupProperty.Instance.GetValue(Attributes); }
            set { AutoRefreshGroupProperty.Instance.SetValue(Attributes, value); }
        }

        [NodePropertyDefinition]
        [Description("Allow Elements Order Change")]
        [Category("Data Bindings")]
        [DefaultValue("false")]
        public bool AllowChangeAxesOrder
        {
            get { return GetPropertyValue<bool>("AllowChangeAxesOrder"); }
            set { SetPropertyValue("AllowChangeAxesOrder", value); }
        }

        // Always the first key added to the abstract dictionary.
        [NodePropertyDefinition(Definition = typeof(ClassProperty))]
        public GenericThemeClassReference Class
        {
            get { return ClassProperty.Instance.GetValue(Attributes); }
            set { ClassProperty.Instance.SetValue(Attributes, value); }
        }
        #endregion
    }

    #region Code generation
    public partial class QueryViewerNode
    {
        #region IWebFormGenerator Members

        /// <summary>
        /// Wraps the attribute string in a self-closing tag. Each attribute is appended with a
        /// trailing space, so the result ends with a space before "/&gt;".
        /// </summary>
        public string GetWebForm(WebFormPart webFormPart)
        {
            return string.Format(@"<gxQueryViewer {0} />", GetUserControlProperties(webFormPart));
        }

        /// <summary>
        /// Builds the attributes in a fixed order. Values are enclosed in double quotes, so only
        /// the two axis titles go through escaping; every other string value is inserted as it
        /// stands.
        /// </summary>
        private string GetUserControlProperties(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            // Resolves the control name from the "QueryViewer" id declared in ControlDef.
            sb.AppendFormat("ControlName=\"{0}\" ", GetControlNameFromId("QueryViewer"));
            sb.AppendFormat("Height=\"{0}\" ", Height);
            sb.AppendFormat("Width=\"{0}\" ", Width);
            // SecurityElement.Escape replaces &, <, >, double quote and apostrophe with XML
            // entities, so a title such as A & B becomes A &amp; B and cannot close the attribute
            // early.
            sb.AppendFormat("XAxisTitle=\"{0}\" ", System.Security.SecurityElement.Escape(XAxisTitle));
            sb.AppendFormat("YAxisTitle=\"{0}\" ", System.Security.SecurityElement.Escape(YAxisTitle));
            sb.AppendFormat("AutoRefreshGroup=\"{0}\" ", AutoRefreshGroup);
            sb.AppendFormat("PageSize=\"{0}\" ", PageSize);
            // Booleans are written as the literals True or False.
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

            // The reference is copied to a local so it is read and null-checked once before
            // resolving.
            KBObjectReference objectReference = Object;
            if (objectReference != null)
            {
                // Resolves the reference in the web form part's model. The result may be null even
                // when the reference itself is not.
                KBObject obj = objectReference.GetKBObject(webFormPart.Model);
                // Object is written from the reference's string form whenever a reference exists.
                // ObjectName is added only if it resolved to an object.
                sb.AppendFormat("Object=\"{0}\" ", Object.ToString());
                if (obj != null)
                    sb.AppendFormat("ObjectName=\"{0}\" ", obj.Name);
            }

            // Event and axis bindings point at the node's generated variables. In markup the "&"
            // variable prefix must be escaped as "&amp;"; the abstract form below uses a plain
            // "&".
            sb.AppendFormat("Axes=\"&amp;{0}\" ", GetVariableNameFromId("Axes"));
            sb.AppendFormat("DragAndDropData=\"&amp;{0}\" ", GetVariableNameFromId("DragAndDropData"));
            sb.AppendFormat("FilterChangedData=\"&amp;{0}\" ", GetVariableNameFromId("FilterChangedData"));
            sb.AppendFormat("ItemClickData=\"&amp;{0}\" ", GetVariableNameFromId("ItemClickData"));
            sb.AppendFormat("ItemCollapseData=\"&amp;{0}\" ", GetVariableNameFromId("ItemCollapseData"));
            sb.AppendFormat("ItemDoubleClickData=\"&amp;{0}\" ", GetVariableNameFromId("ItemDoubleClickData"));
            sb.AppendFormat("ItemExpandData=\"&amp;{0}\" ", GetVariableNameFromId("ItemExpandData"));
            sb.AppendFormat("Parameters=\"&amp;{0}\" ", GetVariableNameFromId("Parameters"));

            // Written after the variable bindings. Because the attributes are separated by spaces,
            // this order does not affect how they are read.
            sb.AppendFormat("AllowChangeAxesOrder=\"{0}\" ", AllowChangeAxesOrder ? "True" : "False");
            // Formatting the enum writes its member name.
            sb.AppendFormat("XAxisLabels=\"{0}\" ", XAxisLabels);

            QueryObjectPropertiesObject.ChartType_Enum chartType = ChartType;

            // Maps each enum member to the display string the control expects. Several of these
            // contain spaces or an ampersand written as "&amp;" because the result is embedded in
            // markup. A member not listed here writes no ChartType attribute at all.
            switch (chartType)
            {
                case ChartType_Enum.Pie3D:
                    sb.Append("ChartType=\"Pie3D\" ");
                    break;
                case ChartType_Enum.Bar:
                    sb.Append("ChartType=\"Bar\" ");
                    break;
                case ChartType_Enum.Line:
                    sb.Append("ChartType=\"Line\" ");
                    break;
                case ChartType_Enum.Pie:
                    sb.Append("ChartType=\"Pie\" ");
                    break;
                case ChartType_Enum.Column_Line:
                    sb.Append("ChartType=\"Column &amp; Line\" ");
                    break;
                case ChartType_Enum.StackedColumn3D:
                    sb.Append("ChartType=\"Stacked column 3D\" ");
                    break;
                case ChartType_Enum.Column3D_Line:
                    sb.Append("ChartType=\"Column 3D &amp; Line\" ");
                    break;
                case ChartType_Enum.StackedColumn:
                    sb.Append("ChartType=\"Stacked column\" ");
                    break;
                case ChartType_Enum.StackedBar:
                    sb.Append("ChartType=\"Stacked bar\" ");
                    break;
                case ChartType_Enum.Doughnut:
                    sb.Append("ChartType=\"Doughnut\" ");
                    break;
                case ChartType_Enum.Area:
                    sb.Append("ChartType=\"Area\" ");
                    break;
                case ChartType_Enum.StackedArea:
                    sb.Append("ChartType=\"Stacked area\" ");
                    break;
                case ChartType_Enum.Funnel:
                    sb.Append("ChartType=\"Funnel\" ");
                    break;
                case ChartType_Enum.Timeline:
                    sb.Append("ChartType=\"Timeline\" ");
                    break;
                case ChartType_Enum.Column3D:
                    sb.Append("ChartType=\"Column 3D\" ");
                    break;
                case ChartType_Enum.Column:
                    sb.Append("ChartType=\"Column\" ");
                    break;
                default:
                    break;
            }

            // Any other value writes no ShowDataLabelsIn attribute.
            if (ShowDataLabelsIn == ShowDataLabelsIn_Enum.Columns)
                sb.Append("ShowDataLabelsIn=\"Columns\" ");
            else if (ShowDataLabelsIn == ShowDataLabelsIn_Enum.Rows)
                sb.Append("ShowDataLabelsIn=\"Rows\" ");

            // Writes the member name, so Map output gives Type="Map".
            sb.AppendFormat("Type=\"{0}\" ", OutputType.ToString());

            return sb.ToString();
        }

        /// <summary>
        /// Finds the country's code by reflection. Among the public fields of Country_Values it
        /// keeps only constants (IsLiteral and not IsInitOnly) whose field name equals the enum
        /// member's name. It reads the value with a null instance because constants are static and
        /// casts it to string, so a matching constant must be a string. It returns null when no
        /// constant matches.
        /// </summary>
        private string GetCountryCode(Country_Enum countryEnum)
        {
            string countryValue =
                typeof (QueryObjectPropertiesObject.Country_Values)
                    .GetFields()
                    .Where(x => x.IsLiteral && !x.IsInitOnly && x.Name == countryEnum.ToString())
                    .Select(x => x.GetValue(null))
                    .Cast<string>().FirstOrDefault();
            // Strips every "id_" occurrence, so a constant with value "id_ab" yields "ab"; a
            // missing constant stays null.
            return countryValue == null ? null : countryValue.Replace("id_", "");
        }

        #endregion

        #region IAbstractWebFormGenerator
        /// <summary>
        /// The dictionary is built from the web form part's model, but the control itself is
        /// created against FormDesignerPart.Model.
        /// </summary>
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            Dictionary<string, object> properties = GetQueryPropertiesAbstract(webFormPart);
            return WebLayoutHelper.UserControl(FormDesignerPart.Model, GetControlNameFromId("QueryViewer"), "QueryViewer", properties);
        }

        /// <summary>
        /// Dictionary.Add throws on a repeated key, so each key is added at most once. Optional
        /// entries are skipped rather than added with an empty value, and enums and booleans go in
        /// as their typed values rather than as text.
        /// </summary>
        private Dictionary<string, object> GetQueryPropertiesAbstract(WebFormPart webFormPart)
        {
            Dictionary<string, object> prop = new Dictionary<string, object>();
            prop.Add(ClassProperty.Instance.Name, Class);

            // Blank or whitespace-only groups are left out.
            if (!String.IsNullOrWhiteSpace(AutoRefreshGroup))
                prop.Add(AutoRefreshGroupProperty.Instance.Name, AutoRefreshGroup);
            
            prop.Add(AllowSelectionProperty.Instance.Name, AllowSelection);
            prop.Add(ShowDataAsProperty.Instance.Name, ShowDataAs);
            prop.Add(OrientationProperty.Instance.Name, Orientation);
            prop.Add(IncludeTrendProperty.Instance.Name, IncludeTrend);
            prop.Add(TrendPeriodProperty.Instance.Name, TrendPeriod);
            prop.Add(IncludeSparklineProperty.Instance.Name, IncludeSparkline);
            prop.Add(IncludeMaxAndMinProperty.Instance.Name, IncludeMaxAndMin);
            prop.Add(MapTypeProperty.Instance.Name, this.MapType);
            
            // Height and Width are always added, whatever their visibility in the designer.
            prop.Add("Height", Height);
            prop.Add("Width", Width);

            if (!String.IsNullOrWhiteSpace(Title))
                prop.Add("Title", Title);

            // Always added, unlike the axis titles, which depend on content.
            prop.Add("XAxisIntersectionAtZero", XAxisIntersectionAtZero);

            if (!String.IsNullOrEmpty(XAxisTitle))
                prop.Add("XAxisTitle", XAxisTitle);

            if (!String.IsNullOrEmpty(YAxisTitle))
                prop.Add("YAxisTitle", YAxisTitle);

            prop.Add("PageSize", PageSize);
            prop.Add("ExportToPDF", ExportToPDF);
            prop.Add("RememberLayout", RememberLayout);
            prop.Add("DisableColumnSort", DisableColumnSort);
            prop.Add("ShowValues", ShowValues);
            prop.Add("AutoResize", AutoResize);
            prop.Add("AutoResizeType", AutoResizeType);
            prop.Add("Paging", Paging);
            prop.Add("ExportToXML", ExportToXML);
            prop.Add("ExportToHTML", ExportToHTML);
            prop.Add("ExportToXLS", ExportToXLS);
            prop.Add("ExportToXLSX", ExportToXLSX);
            prop.Add("AllowChangeAxesOrder", AllowChangeAxesOrder);

            // Follows the markup logic: Object is added whenever a reference exists, and
            // ObjectName only when it resolves in webFormPart.Model.
            KBObjectReference objectReference = Object;
            if (objectReference != null)
            {
                KBObject obj = objectReference.GetKBObject(webFormPart.Model);
                prop.Add("Object", Object.ToString());
                if (obj != null)
                    prop.Add("ObjectName", obj.Name);
            }

            // Added as enum values, not as the display strings the markup switch writes, so
            // Column_Line stays the enum member here.
            prop.Add("XAxisLabels", XAxisLabels);
            prop.Add("ChartType", ChartType);
            prop.Add("PlotSeries", PlotSeries);
            prop.Add("ShowDataLabelsIn", ShowDataLabelsIn);
            prop.Add(OutputTypeProperty.Instance.Name, OutputType);

            // Map settings are added only for Map output. Region is always added then; Continent
            // only for the Continent region and Country only for the Country region. With Region
            // World, for example, only Region is added.
            if (OutputType == QueryObjectPropertiesObject.OutputType_Enum.Map)
            {
                prop.Add("Region", Region);
                if (Region == Region_Enum.Continent)
                    prop.Add("Continent", Continent);
                else if (Region == Region_Enum.Country)
                    prop.Add("Country", GetCountryCode(Country));
            }

            // The same eight bindings as in markup, using a plain "&" prefix. The result is "&"
            // followed by whatever GetVariableNameFromId returns for the id.
            prop.Add("Axes", String.Format("&{0}", GetVariableNameFromId("Axes")));
            prop.Add("DragAndDropData", String.Format("&{0}", GetVariableNameFromId("DragAndDropData")));
            prop.Add("FilterChangedData", String.Format("&{0}", GetVariableNameFromId("FilterChangedData")));
            prop.Add("ItemClickData", String.Format("&{0}", GetVariableNameFromId("ItemClickData")));
            prop.Add("ItemCollapseData", String.Format("&{0}", GetVariableNameFromId("ItemCollapseData")));
            prop.Add("ItemDoubleClickData", String.Format("&{0}", GetVariableNameFromId("ItemDoubleClickData")));
            prop.Add("ItemExpandData", String.Format("&{0}", GetVariableNameFromId("ItemExpandData")));
            prop.Add("Parameters", String.Format("&{0}", GetVariableNameFromId("Parameters")));

            return prop;
        }

        #endregion

        #region IVariablesGenerator
        /// <summary>
        /// An iterator, so nothing runs until enumeration, and each variable is built only when
        /// requested. Each block creates a new Variable in the web panel's variable collection,
        /// sets its type by parsing a type name in the object's model, and yields it paired with
        /// the id the renderings use.
        /// </summary>
        IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varPart)
        {
            // The as-cast yields null for anything other than a WebPanel, and part.Variables is
            // used for every variable below.
            var part = varPart.KBObject as WebPanel;

            KBModel model = varPart.KBObject.Model;
            Variable qvVar;

            #region DragAndDropData
            // The same local is reassigned in each block. Each yielded FormVariable receives its
            // own Variable instance, so later blocks do not change earlier results.
            qvVar = new Variable(part.Variables);
            Jalnora.Genexus.Common.Types.DataType.ParseInto(model, "QueryViewerDragAndDropData", qvVar);

            yield return new FormVariable(qvVar, "DragAndDropData");
            #endregion

            #region ItemExpandData
            qvVar = new Variable(part.Variables);
            Jalnora.Genexus.Common.Types.DataType.ParseInto(model, "QueryViewerItemExpandData", qvVar);

            yield return new FormVariable(qvVar, "ItemExpandData");
            #endregion

            #region ItemCollapseData
            qvVar = new Variable(part.Variables);
            Jalnora.Genexus.Common.Types.DataType.ParseInto(model, "QueryViewerItemCollapseData", qvVar);

            yield return new FormVariable(qvVar, "ItemCollapseData");
            #endregion

            #region FilterChangedData
            qvVar = new Variable(part.Variables);
            Jalnora.Genexus.Common.Types.DataType.ParseInto(model, "QueryViewerFilterChangedData", qvVar);

            yield return new FormVariable(qvVar, "FilterChangedData");
            #endregion

            #region ItemClickData
            qvVar = new Variable(part.Variables);
            Jalnora.Genexus.Common.Types.DataType.ParseInto(model, "QueryViewerItemClickData", qvVar);

            yield return new FormVariable(qvVar, "ItemClickData");
            #endregion

            #region ItemDoubleClickData
            qvVar = new Variable(part.Variables);
            Jalnora.Genexus.Common.Types.DataType.ParseInto(model, "QueryViewerItemDoubleClickData", qvVar);

            yield return new FormVariable(qvVar, "ItemDoubleClickData");
            #endregion

            #region Axes
            qvVar = new Variable(part.Variables);
            Jalnora.Genexus.Common.Types.DataType.ParseInto(model, "QueryViewerAxes", qvVar);

            yield return new FormVariable(qvVar, "Axes");
            #endregion

            #region Axis
            // Axis and Parameter use the dotted type names QueryViewerAxes.Axis and
            // QueryViewerParameters.Parameter and are parsed the same way. Neither is referenced
            // by the renderings, which bind only the other eight variables.
            qvVar = new Variable(part.Variables);
            Jalnora.Genexus.Common.Types.DataType.ParseInto(model, "QueryViewerAxes.Axis", qvVar);

            yield return new FormVariable(qvVar, "Axis");
            #endregion

            #region Parameters
            qvVar = new Variable(part.Variables);
            Jalnora.Genexus.Common.Types.DataType.ParseInto(model, "QueryViewerParameters", qvVar);

            yield return new FormVariable(qvVar, "Parameters");
            #endregion

            #region Parameter
            qvVar = new Variable(part.Variables);
            Jalnora.Genexus.Common.Types.DataType.ParseInto(model, "QueryViewerParameters.Parameter", qvVar);
            yield return new FormVariable(qvVar, "Parameter");
            #endregion
        }
        #endregion

        #region INodeIsVisibleProperty Members

        /// <summary>
        /// Answers the designer's visibility question per property name. Names not listed fall
        /// through to true, so every other property is always shown.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // The three map checks form a hierarchy: Region needs Map output, while Country and
            // Continent also need the matching Region. With Map output and Region Continent,
            // Region and Continent are shown and Country is hidden.
            if (propertyName == "Region")
                return (OutputType == QueryObjectPropertiesObject.OutputType_Enum.Map);

            if (propertyName == "Country")
                return (OutputType == QueryObjectPropertiesObject.OutputType_Enum.Map) && (Region == Region_Enum.Country);

            if (propertyName == "Continent")
                return (OutputType == QueryObjectPropertiesObject.OutputType_Enum.Map) && (Region == Region_Enum.Continent);

            // Reads AutoResize from the node but the auto-resize type from the property bag passed
            // in. Height is hidden only when auto-resize is on and the type is not Horizontal.
            if (propertyName == "Height")
                return !AutoResize || QueryViewerAutoResizeTypeProperty.Instance.GetValue(propertyBag) == QueryViewerAutoResizeType.Horizontal;

            if (propertyName == "Width")
                return !AutoResize || QueryViewerAutoResizeTypeProperty.Instance.GetValue(propertyBag) == QueryViewerAutoResizeType.Vertical;

            // ChartType is shown for every output type except Table, PivotTable and Map.
            if (propertyName == "ChartType")
                return OutputType != QueryObjectPropertiesObject.OutputType_Enum.Table && OutputType != QueryObjectPropertiesObject.OutputType_Enum.PivotTable && OutputType != QueryObjectPropertiesObject.OutputType_Enum.Map;

            return true;
        }

        #endregion

        /// <summary>
        /// Returns a fixed help page id for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 20183;
        }
    }

    #endregion
}
