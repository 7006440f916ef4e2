/*
 * Defines the designer node for a query viewer control on a web panel and turns its settings into
 * generated output. The settings are properties kept in the node's property storage, some through
 * GetPropertyValue and SetPropertyValue and some through shared property-definition instances.
 * GetWebForm writes them as attributes on a single gxQueryViewer markup tag. GetAbstractWebForm
 * collects a larger set into a dictionary and passes it to WebLayoutHelper.UserControl. Both forms
 * bind event and data attributes to the node's generated variables, which GetVariables creates
 * with their data types. IsVisibleProperty hides settings in the designer according to AutoResize,
 * OutputType and Region.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Genexus.Common.Types;
using Artech.GXplorer.Common.Objects;
using Artech.Genexus.Common.Categories;
using Artech.Common.Properties;
using LanviRa.Utils;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common.PropertyDefinitions.QueryViewerProperties;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Properties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ControlDef pattern "QueryViewer_{InternalName}" gives a control named QueryViewer_Sales
	/// for a node named Sales. Each VariableDef pattern "{InternalName}_&lt;id&gt;" gives variables
	/// such as Sales_Axes and Sales_Parameters. The ids in these attributes are the same ids that
	/// GetVariables yields and that the generation methods pass to GetVariableNameFromId.
	/// </summary>
	[NodeDefinition("QueryViewer", false, "LanviRa.Resources.Icons, QueryViewer", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName:Object"), ControlDef("QueryViewer", ControlType_Enum.Web, ControlVisibilityType_Enum.Runtime, "QueryViewer_{InternalName}", false)]
	[VariableDef("Parameter", VariableVisibilityType_Enum.None, "{InternalName}_Parameter", false)]
	[VariableDef("Axis", VariableVisibilityType_Enum.None, "{InternalName}_Axis", false)]
	[VariableDef("Axes", VariableVisibilityType_Enum.None, "{InternalName}_Axes", false)]
	[VariableDef("Parameters", VariableVisibilityType_Enum.None, "{InternalName}_Parameters", false)]
	[VariableDef("ItemDoubleClickData", VariableVisibilityType_Enum.None, "{InternalName}_ItemDoubleClickData", false)]
	[VariableDef("FilterChangedData", VariableVisibilityType_Enum.None, "{InternalName}_FilterChangedData", false)]
	[VariableDef("ItemCollapseData", VariableVisibilityType_Enum.None, "{InternalName}_ItemCollapseData", false)]
	[VariableDef("ItemExpandData", VariableVisibilityType_Enum.None, "{InternalName}_ItemExpandData", false)]
	[VariableDef("DragAndDropData", VariableVisibilityType_Enum.None, "{InternalName}_DragAndDropData", false)]
	[VariableDef("ItemClickData", VariableVisibilityType_Enum.None, "{InternalName}_ItemClickData", false)]
	public class QueryViewerNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, INodeIsVisibleProperty
	{
		
		// The designer caption joins the internal name with the bound object's qualified name. For
		// example, InternalName "Sales" with an object whose qualified name is "Reports.Sales"
		// gives "Sales - Reports.Sales".
		public override string InternalCaption
		{
			get
			{ 
				// A node without an internal name falls back to the base caption and never looks
				// at the bound object.
				if (string.IsNullOrEmpty(this.InternalName))
				{
					return base.InternalCaption;
				}

				string captionValue = null;
				Jalnora.Architecture.Common.Objects.KBObjectReference objectReference = this.Object;
				if (objectReference != null)
				{
					// The name is resolved against this node's Model. With no bound object,
					// captionValue stays null.
					captionValue = objectReference.GetFullQualifiedName(this.Model);
				}

				// Either no object or an empty qualified name leaves the caption as the internal
				// name alone, with no trailing separator.
				if (String.IsNullOrEmpty(captionValue))
				{
					return this.InternalName;
				}
				return (this.InternalName + " - " + captionValue);
			}
		}

		// The settings attribute limits the bound object to a QueryObject or a DataProvider. The
		// value is null until one is chosen, and both generation paths check for null before they
		// resolve it.
		[NodePropertyDefinition]
		[System.ComponentModel.Category("Data Bindings")]
		[System.ComponentModel.DefaultValue("")]
		[Jalnora.Architecture.Common.Objects.KBObjectReferenceSettings(new Type[] { typeof(Jalnora.GXplorer.Common.Objects.QueryObject), typeof(Jalnora.Genexus.Common.Objects.DataProvider) })]
		public Jalnora.Architecture.Common.Objects.KBObjectReference Object
		{
			get { return this.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("Object"); }
			set { SetPropertyValue("Object", value); }
		}

		// Both forms emit this flag under the name AllowChangeAxesOrder, even though its
		// description speaks of element order.
		[NodePropertyDefinition]
		[System.ComponentModel.Category("Data Bindings")]
		[System.ComponentModel.Description("Allow Elements Order Change")]
		[System.ComponentModel.DefaultValue("false")]
		public bool AllowChangeAxesOrder
		{
			get { return this.GetPropertyValue<bool>("AllowChangeAxesOrder"); }
			set { SetPropertyValue("AllowChangeAxesOrder", value); }
		}

		// The value is stored through the shared ClassProperty definition on Attributes rather
		// than under a key of this node. Only the abstract form sends it.
		[NodePropertyDefinition(Definition=typeof(ClassProperty))]
		public Jalnora.Genexus.Common.CustomTypes.GenericThemeClassReference Class
		{
			get { return ClassProperty.Instance.GetValue(this.Attributes); }
			set { ClassProperty.Instance.SetValue(this.Attributes, value); }
		}

		[System.ComponentModel.DefaultValue("false")]
		[NodePropertyDefinition]
		[System.ComponentModel.Category("Appearance")]
		public bool AutoResize
		{
			get { return this.GetPropertyValue<bool>("AutoResize"); }
			set { SetPropertyValue("AutoResize", value); }
		}

		// This property has no NodePropertyDefinition attribute of its own. IsVisibleProperty
		// reads it from the property bag it is given, and only the abstract form sends it.
		public Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.QueryViewerAutoResizeType AutoResizeType
		{
			get { return Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.QueryViewerAutoResizeTypeProperty.Instance.GetValue(this.Attributes); }
			set { Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.QueryViewerAutoResizeTypeProperty.Instance.SetValue(this.Attributes, value); }
		}

		// When AutoResize is off, Width is always shown. When AutoResize is on, IsVisibleProperty
		// shows it only if AutoResizeType is Vertical, so the dimension that is not auto-sized
		// stays editable.
		[BaseDesignerNodeVisibleResolver("AutoResize:AutoResizeType")]
		[NodePropertyDefinition(ValidResolverType=typeof(MeasureValidResolver))]
		[System.ComponentModel.Category("Appearance")]
		[System.ComponentModel.DefaultValue("100%")]
		public string Width
		{
			get { return this.GetPropertyValue<string>("Width"); }
			set { SetPropertyValue("Width", value); }
		}

		// This mirrors Width: with AutoResize on, Height is shown only when AutoResizeType is
		// Horizontal.
		[BaseDesignerNodeVisibleResolver("AutoResize:AutoResizeType")]
		[NodePropertyDefinition(ValidResolverType=typeof(MeasureValidResolver))]
		[System.ComponentModel.Category("Appearance")]
		[System.ComponentModel.DefaultValue("100%")]
		public string Height
		{
			get { return this.GetPropertyValue<string>("Height"); }
			set { SetPropertyValue("Height", value); }
		}

		// The markup form always writes this value, even when it is empty. The abstract form
		// leaves it out when it is null, empty or whitespace.
		[NodePropertyDefinition(Definition=typeof(AutoRefreshGroupProperty))]
		public string AutoRefreshGroup
		{
			get { return AutoRefreshGroupProperty.Instance.GetValue(this.Attributes); }
			set { AutoRefreshGroupProperty.Instance.SetValue(this.Attributes, value); }
		}

		[NodePropertyDefinition]
		[System.ComponentModel.Category("Behavior")]
		[System.ComponentModel.DefaultValue("false")]
		public bool DisableColumnSort
		{
			get { return this.GetPropertyValue<bool>("DisableColumnSort"); }
			set { SetPropertyValue("DisableColumnSort", value); }
		}

		// AllowSelection is sent only in the abstract form.
		[NodePropertyDefinition(Definition=typeof(AllowSelectionProperty))]
		public bool AllowSelection
		{
			get { return AllowSelectionProperty.Instance.GetValue(this.Attributes); }
			set { AllowSelectionProperty.Instance.SetValue(this.Attributes, value); }
		}

		[System.ComponentModel.DefaultValue(true)]
		[NodePropertyDefinition]
		[System.ComponentModel.Category("Behavior")]
		public bool RememberLayout
		{
			get { return this.GetPropertyValue<bool>("RememberLayout"); }
			set { SetPropertyValue("RememberLayout", value); }
		}

		// Each export flag is written as the text "True" or "False" in the markup form and as a
		// bool in the abstract form.
		[System.ComponentModel.DefaultValue(false)]
		[NodePropertyDefinition]
		[System.ComponentModel.Category("Behavior\\Export")]
		public bool ExportToXML
		{
			get { return this.GetPropertyValue<bool>("ExportToXML"); }
			set { SetPropertyValue("ExportToXML", value); }
		}

		[System.ComponentModel.DefaultValue(true)]
		[NodePropertyDefinition]
		[System.ComponentModel.Category("Behavior\\Export")]
		public bool ExportToHTML
		{
			get { return this.GetPropertyValue<bool>("ExportToHTML"); }
			set { SetPropertyValue("ExportToHTML", value); }
		}

		[System.ComponentModel.DefaultValue(false)]
		[NodePropertyDefinition]
		[System.ComponentModel.Category("Behavior\\Export")]
		public bool ExportToXLS
		{
			get { return this.GetPropertyValue<bool>("ExportToXLS"); }
			set { SetPropertyValue("ExportToXLS", value); }
		}

		[System.ComponentModel.DefaultValue(true)]
		[NodePropertyDefinition]
		[System.ComponentModel.Category("Behavior\\Export")]
		public bool ExportToXLSX
		{
			get { return this.GetPropertyValue<bool>("ExportToXLSX"); }
			set { SetPropertyValue("ExportToXLSX", value); }
		}

		[System.ComponentModel.DefaultValue(true)]
		[NodePropertyDefinition]
		[System.ComponentModel.Category("Behavior\\Export")]
		public bool ExportToPDF
		{
			get { return this.GetPropertyValue<bool>("ExportToPDF"); }
			set { SetPropertyValue("ExportToPDF", value); }
		}

		// This setting drives several outputs: the markup "Type" attribute, the "Type" entry
		// (OutputTypeProperty's name) in the abstract form, whether the map settings are sent, and
		// whether ChartType, Region, Country and Continent are visible.
		[NodePropertyDefinition(Definition=typeof(OutputTypeProperty))]
		public Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.OutputType_Enum OutputType
		{
			get { return OutputTypeProperty.Instance.GetValue(this.Attributes); }
			set { OutputTypeProperty.Instance.SetValue(this.Attributes, value); }
		}

		// Title is sent only in the abstract form, and only when it is not blank.
		[NodePropertyDefinition]
		[System.ComponentModel.Category("Output")]
		public string Title
		{
			get { return this.GetPropertyValue<string>("Title"); }
			set { SetPropertyValue("Title", value); }
		}

		[NodePropertyDefinition]
		[System.ComponentModel.Category("Output")]
		[System.ComponentModel.DefaultValue(false)]
		public bool ShowValues
		{
			get { return this.GetPropertyValue<bool>("ShowValues"); }
			set { SetPropertyValue("ShowValues", value); }
		}

		// ShowDataAs, Orientation, IncludeTrend, TrendPeriod, IncludeSparkline and
		// IncludeMaxAndMin are all stored through their own definitions on Attributes. The
		// abstract form always includes them, and the markup form never writes them.
		[NodePropertyDefinition(Definition=typeof(ShowDataAsProperty))]
		public Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.ShowDataAs_Enum ShowDataAs
		{
			get { return ShowDataAsProperty.Instance.GetValue(this.Attributes); }
			set { ShowDataAsProperty.Instance.SetValue(this.Attributes, value); }
		}

		[NodePropertyDefinition(Definition=typeof(OrientationProperty))]
		public Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.Orientation_Enum Orientation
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
		public Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.TrendPeriod_Enum TrendPeriod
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

		// The markup form turns this enum into display text through the switch in
		// GetUserControlProperties. The abstract form passes the enum value itself.
		[System.ComponentModel.DefaultValue(Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.ChartType_Enum.Line)]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Type")]
		[System.ComponentModel.Category("Output\\Chart options")]
		public Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.ChartType_Enum ChartType
		{
			get { return this.GetPropertyValue<Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.ChartType_Enum>("ChartType"); }
			set { SetPropertyValue("ChartType", value); }
		}

		// PlotSeries is sent only in the abstract form.
		[System.ComponentModel.Category("Output\\Chart options")]
		[System.ComponentModel.DefaultValue(Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.PlotSeries_Enum.None)]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Type")]
		public Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.PlotSeries_Enum PlotSeries
		{
			get { return this.GetPropertyValue<Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.PlotSeries_Enum>("PlotSeries"); }
			set { SetPropertyValue("PlotSeries", value); }
		}

		// The markup form writes the enum member name as text.
		[NodePropertyDefinition]
		[System.ComponentModel.Category("Output\\Chart options")]
		public Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.XAxisLabels_Enum XAxisLabels
		{
			get { return this.GetPropertyValue<Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.XAxisLabels_Enum>("XAxisLabels"); }
			set { SetPropertyValue("XAxisLabels", value); }
		}

		[System.ComponentModel.Category("Output\\Chart options")]
		[System.ComponentModel.DefaultValue(false)]
		[NodePropertyDefinition]
		public bool XAxisIntersectionAtZero
		{
			get { return this.GetPropertyValue<bool>("XAxisIntersectionAtZero"); }
			set { SetPropertyValue("XAxisIntersectionAtZero", value); }
		}

		[System.ComponentModel.Category("Output\\Chart options")]
		[NodePropertyDefinition]
		public string XAxisTitle
		{
			get { return this.GetPropertyValue<string>("XAxisTitle"); }
			set { SetPropertyValue("XAxisTitle", value); }
		}

		[System.ComponentModel.Category("Output\\Chart options")]
		[NodePropertyDefinition]
		public string YAxisTitle
		{
			get { return this.GetPropertyValue<string>("YAxisTitle"); }
			set { SetPropertyValue("YAxisTitle", value); }
		}

		[System.ComponentModel.Category("Output\\Pivot table and table options")]
		[NodePropertyDefinition]
		[System.ComponentModel.DefaultValue(true)]
		public bool Paging
		{
			get { return this.GetPropertyValue<bool>("Paging"); }
			set { SetPropertyValue("Paging", value); }
		}

		// The page size is held as a string with a default of "10" and is written unchanged into
		// both forms.
		[System.ComponentModel.DefaultValue("10")]
		[NodePropertyDefinition(ValidResolverType=typeof(MeasureValidResolver))]
		[System.ComponentModel.Category("Output\\Pivot table and table options")]
		public string PageSize
		{
			get { return this.GetPropertyValue<string>("PageSize"); }
			set { SetPropertyValue("PageSize", value); }
		}

		// In the markup form only the Columns and Rows values produce an attribute. The abstract
		// form always passes the enum value.
		[NodePropertyDefinition]
		[System.ComponentModel.Category("Output\\Pivot table and table options")]
		[System.ComponentModel.DefaultValue(Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.ShowDataLabelsIn_Enum.Columns)]
		public Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.ShowDataLabelsIn_Enum ShowDataLabelsIn
		{
			get { return this.GetPropertyValue<Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.ShowDataLabelsIn_Enum>("ShowDataLabelsIn"); }
			set { SetPropertyValue("ShowDataLabelsIn", value); }
		}

		[NodePropertyDefinition]
		[System.ComponentModel.Category("Output\\Pivot table and table options")]
		[System.ComponentModel.DefaultValue(Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.TotalForRows_Enum.Full)]
		public Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.TotalForRows_Enum TotalForRows
		{
			get { return this.GetPropertyValue<Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.TotalForRows_Enum>("TotalForRows"); }
			set { SetPropertyValue("TotalForRows", value); }
		}

		[System.ComponentModel.DefaultValue(Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.TotalForColumns_Enum.Full)]
		[NodePropertyDefinition]
		[System.ComponentModel.Category("Output\\Pivot table and table options")]
		public Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.TotalForColumns_Enum TotalForColumns
		{
			get { return this.GetPropertyValue<Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.TotalForColumns_Enum>("TotalForColumns"); }
			set { SetPropertyValue("TotalForColumns", value); }
		}

		// MapType is always added to the abstract form, whatever the OutputType. It never appears
		// in the markup form.
		[NodePropertyDefinition(Definition=typeof(MapTypeProperty))]
		public Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.MapType_Enum MapType
		{
			get { return MapTypeProperty.Instance.GetValue(this.Attributes); }
			set { MapTypeProperty.Instance.SetValue(this.Attributes, value); }
		}

		// Region is sent only when OutputType is Map. Its value then chooses whether Continent or
		// Country is also sent.
		[System.ComponentModel.DefaultValue(Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.Region_Enum.World)]
		[System.ComponentModel.Category("Output\\Map options")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OutputType")]
		public Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.Region_Enum Region
		{
			get { return this.GetPropertyValue<Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.Region_Enum>("Region"); }
			set { SetPropertyValue("Region", value); }
		}

		// Before it is sent, the enum is converted into a text code by GetCountryCode.
		[System.ComponentModel.DefaultValue(Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.Country_Enum.United_States)]
		[BaseDesignerNodeVisibleResolver("OutputType:Region")]
		[System.ComponentModel.Category("Output\\Map options")]
		[NodePropertyDefinition]
		public Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.Country_Enum Country
		{
			get { return this.GetPropertyValue<Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.Country_Enum>("Country"); }
			set { SetPropertyValue("Country", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OutputType:Region")]
		[System.ComponentModel.Category("Output\\Map options")]
		[System.ComponentModel.DefaultValue(Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.Continent_Enum.South_America)]
		public Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.Continent_Enum Continent
		{
			get { return this.GetPropertyValue<Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.Continent_Enum>("Continent"); }
			set { SetPropertyValue("Continent", value); }
		}

		// The result is one self-closing tag, for example <gxQueryViewer
		// ControlName="QueryViewer_Sales" Height="100%" ... />, with all attributes built by
		// GetUserControlProperties.
		public string GetWebForm(WebFormPart webFormPart)
		{
			return string.Format("<gxQueryViewer {0} />", GetUserControlProperties(webFormPart));
		}

		// Builds the space-separated attribute list for the markup tag. The order is fixed: layout
		// and text values first, then flags, the bound object, variable bindings, chart settings
		// and finally the output type. The abstract path in GetQueryPropertiesAbstract carries a
		// wider set of settings, and this list holds only the ones written here.
		private string GetUserControlProperties(WebFormPart webFormPart)
		{
			System.Text.StringBuilder userControlProperties = new System.Text.StringBuilder();

			// The control name comes from the "QueryViewer" control id, which the ControlDef
			// pattern on the class names.
			userControlProperties.AppendFormat("ControlName=\"{0}\" ", GetControlNameFromId("QueryViewer"));
			// Height and Width are written whatever AutoResize says. Hiding them in the designer
			// does not remove them from the output.
			userControlProperties.AppendFormat("Height=\"{0}\" ", this.Height);
			userControlProperties.AppendFormat("Width=\"{0}\" ", this.Width);
			userControlProperties.AppendFormat("XAxisTitle=\"{0}\" ", XAxisTitle);
			userControlProperties.AppendFormat("YAxisTitle=\"{0}\" ", YAxisTitle);
			userControlProperties.AppendFormat("AutoRefreshGroup=\"{0}\" ", AutoRefreshGroup);
			userControlProperties.AppendFormat("PageSize=\"{0}\" ", PageSize);
			// Each flag is written as the literal text True or False.
			userControlProperties.AppendFormat("ExportToPDF=\"{0}\" ", ExportToPDF ? "True" : "False");
			userControlProperties.AppendFormat("RememberLayout=\"{0}\" ", RememberLayout ? "True" : "False");
			userControlProperties.AppendFormat("DisableColumnSort=\"{0}\" ", DisableColumnSort ? "True" : "False");
			userControlProperties.AppendFormat("ShowValues=\"{0}\" ", ShowValues ? "True" : "False");
			userControlProperties.AppendFormat("AutoResize=\"{0}\" ", AutoResize ? "True" : "False");
			userControlProperties.AppendFormat("Paging=\"{0}\" ", Paging ? "True" : "False");
			userControlProperties.AppendFormat("ExportToXML=\"{0}\" ", ExportToXML ? "True" : "False");
			userControlProperties.AppendFormat("ExportToHTML=\"{0}\" ", ExportToHTML ? "True" : "False");
			userControlProperties.AppendFormat("ExportToXLS=\"{0}\" ", ExportToXLS ? "True" : "False");
			userControlProperties.AppendFormat("ExportToXLSX=\"{0}\" ", ExportToXLSX ? "True" : "False");

			// With no bound object, neither Object nor ObjectName is written.
			if (this.Object != null)
			{
				KBObject objRef = this.Object.GetKBObject(webFormPart.Model);
				userControlProperties.AppendFormat("Object=\"{0}\" ", this.Object.ToString());
				// ObjectName is added only when the reference resolves to an object in the part's
				// model. A stale reference still writes Object but leaves out ObjectName.
				if (objRef != null) userControlProperties.AppendFormat("ObjectName=\"{0}\" ", objRef.Name);
			}

			// Event and data properties are bound to the node's generated variables with a leading
			// "&amp;", the escaped form of "&" that marks a variable reference. The names come
			// from the VariableDef attributes on the class, for example "{InternalName}_Axes".
			userControlProperties.AppendFormat("Axes=\"&amp;{0}\" ", this.GetVariableNameFromId("Axes"));
			userControlProperties.AppendFormat("DragAndDropData=\"&amp;{0}\" ", this.GetVariableNameFromId("DragAndDropData"));
			userControlProperties.AppendFormat("FilterChangedData=\"&amp;{0}\" ", this.GetVariableNameFromId("FilterChangedData"));
			userControlProperties.AppendFormat("ItemClickData=\"&amp;{0}\" ", this.GetVariableNameFromId("ItemClickData"));
			userControlProperties.AppendFormat("ItemCollapseData=\"&amp;{0}\" ", this.GetVariableNameFromId("ItemCollapseData"));
			userControlProperties.AppendFormat("ItemDoubleClickData=\"&amp;{0}\" ", this.GetVariableNameFromId("ItemDoubleClickData"));
			userControlProperties.AppendFormat("ItemExpandData=\"&amp;{0}\" ", this.GetVariableNameFromId("ItemExpandData"));
			userControlProperties.AppendFormat("Parameters=\"&amp;{0}\" ", this.GetVariableNameFromId("Parameters"));
			// This flag is written after the variable bindings, not with the other flags.
			userControlProperties.AppendFormat("AllowChangeAxesOrder=\"{0}\" ", AllowChangeAxesOrder ? "True" : "False");
			
			// The member name of the enum is written as is, with no mapping to display text.
			userControlProperties.AppendFormat("XAxisLabels=\"{0}\" ", XAxisLabels.ToString());
			QueryObjectPropertiesObject.ChartType_Enum currentChartType = ChartType;

			// Maps each chart enum to the display text the control expects, for example
			// Column3D_Line to "Column 3D &amp; Line". Ampersands are pre-escaped as &amp; because
			// the text goes straight into markup. A value with no case adds no ChartType attribute
			// at all.
			switch (currentChartType)
			{
				case QueryObjectPropertiesObject.ChartType_Enum.Area:
					userControlProperties.Append("ChartType=\"Area\" ");
					break;
				case QueryObjectPropertiesObject.ChartType_Enum.Bar:
					userControlProperties.Append("ChartType=\"Bar\" ");
					break;
				case QueryObjectPropertiesObject.ChartType_Enum.Column:
					userControlProperties.Append("ChartType=\"Column\" ");
					break;
				case QueryObjectPropertiesObject.ChartType_Enum.Column3D:
					userControlProperties.Append("ChartType=\"Column 3D\" ");
					break;
				case QueryObjectPropertiesObject.ChartType_Enum.Column_Line:
					userControlProperties.Append("ChartType=\"Column &amp; Line\" ");
					break;
				case QueryObjectPropertiesObject.ChartType_Enum.Column3D_Line:
					userControlProperties.Append("ChartType=\"Column 3D &amp; Line\" ");
					break;
				case QueryObjectPropertiesObject.ChartType_Enum.Doughnut:
					userControlProperties.Append("ChartType=\"Doughnut\" ");
					break;
				case QueryObjectPropertiesObject.ChartType_Enum.Funnel:
					userControlProperties.Append("ChartType=\"Funnel\" ");
					break;
				case QueryObjectPropertiesObject.ChartType_Enum.Line:
					userControlProperties.Append("ChartType=\"Line\" ");
					break;
				case QueryObjectPropertiesObject.ChartType_Enum.Pie:
					userControlProperties.Append("ChartType=\"Pie\" ");
					break;
				case QueryObjectPropertiesObject.ChartType_Enum.Pie3D:
					userControlProperties.Append("ChartType=\"Pie3D\" ");
					break;
				case QueryObjectPropertiesObject.ChartType_Enum.Stacked_Area:
					userControlProperties.Append("ChartType=\"Stacked area\" ");
					break;
				case QueryObjectPropertiesObject.ChartType_Enum.Stacked_Bar:
					userControlProperties.Append("ChartType=\"Stacked bar\" ");
					break;
				case QueryObjectPropertiesObject.ChartType_Enum.Stacked_Column:
					userControlProperties.Append("ChartType=\"Stacked column\" ");
					break;
				case QueryObjectPropertiesObject.ChartType_Enum.Stacked_Column3D:
					userControlProperties.Append("ChartType=\"Stacked column 3D\" ");
					break;
				case QueryObjectPropertiesObject.ChartType_Enum.Timeline:
					userControlProperties.Append("ChartType=\"Timeline\" ");
					break;
			}

			QueryObjectPropertiesObject.ShowDataLabelsIn_Enum currentShowDataLabelsIn = ShowDataLabelsIn;
			// Any ShowDataLabelsIn value other than Columns or Rows adds no attribute.
			if (currentShowDataLabelsIn == QueryObjectPropertiesObject.ShowDataLabelsIn_Enum.Columns)
			{
				userControlProperties.Append("ShowDataLabelsIn=\"Columns\" ");
			}
			else if (currentShowDataLabelsIn == QueryObjectPropertiesObject.ShowDataLabelsIn_Enum.Rows)
			{
				userControlProperties.Append("ShowDataLabelsIn=\"Rows\" ");
			}

			// The output type is written as its enum member name. For example, Pivot_Table gives
			// Type="Pivot_Table".
			userControlProperties.Append(String.Format("Type=\"{0}\" ", this.OutputType.ToString()));

			// Every attribute was appended with a trailing space, so the string ends in a space.
			// GetWebForm keeps that space before the closing "/>".
			return userControlProperties.ToString();
		}

		// The layout helper receives the model of the node's FormDesignerPart, the generated
		// control name, the control type "QueryViewer" and the settings dictionary built for the
		// given web form part.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			Dictionary<string, object> properties = GetQueryPropertiesAbstract(webFormPart);
			return WebLayoutHelper.UserControl(this.FormDesignerPart.Model, this.GetControlNameFromId("QueryViewer"), "QueryViewer", properties);
		}

		// Collects settings as name-to-value pairs and keeps enums and bools as typed values
		// instead of text. Dictionary.Add throws on a key it already holds, so each key is added
		// exactly once. Some entries are added only under a condition.
		private Dictionary<string, object> GetQueryPropertiesAbstract(WebFormPart webFormPart)
		{
			Dictionary<string, object> properties = new Dictionary<string, object>();

			// Keys for properties that have definition classes are taken from each definition's
			// Name, so they follow the definitions rather than literal strings.
			properties.Add(ClassProperty.Instance.Name, Class);

			// A group that is null, empty or whitespace only is left out entirely.
			if (!string.IsNullOrWhiteSpace(AutoRefreshGroup))
			{
				properties.Add(AutoRefreshGroupProperty.Instance.Name, AutoRefreshGroup);
			}

			properties.Add(AllowSelectionProperty.Instance.Name, AllowSelection);
			properties.Add(ShowDataAsProperty.Instance.Name, ShowDataAs);
			properties.Add(OrientationProperty.Instance.Name, Orientation);
			properties.Add(IncludeTrendProperty.Instance.Name, IncludeTrend);
			properties.Add(TrendPeriodProperty.Instance.Name, TrendPeriod);
			properties.Add(IncludeSparklineProperty.Instance.Name, IncludeSparkline);
			properties.Add(IncludeMaxAndMinProperty.Instance.Name, IncludeMaxAndMin);
			properties.Add(MapTypeProperty.Instance.Name, MapType);
			
			// Height and Width are sent together with AutoResize and AutoResizeType further down,
			// so the receiver gets both the sizes and the resize mode.
			properties.Add("Height", Height);
			properties.Add("Width", Width);

			if (!string.IsNullOrWhiteSpace(Title))
			{
				properties.Add("Title", Title);
			}

			properties.Add("XAxisIntersectionAtZero", XAxisIntersectionAtZero);

			// The axis titles are tested with IsNullOrEmpty, so a title made only of spaces is
			// still sent, unlike Title and AutoRefreshGroup.
			if (!String.IsNullOrEmpty(XAxisTitle))
			{
				properties.Add("XAxisTitle", XAxisTitle);
			}

			if (!String.IsNullOrEmpty(YAxisTitle))
			{
				properties.Add("YAxisTitle", YAxisTitle);
			}

			properties.Add("PageSize", PageSize);
			properties.Add("ExportToPDF", ExportToPDF);
			properties.Add("RememberLayout", RememberLayout);
			properties.Add("DisableColumnSort", DisableColumnSort);
			properties.Add("ShowValues", ShowValues);
			properties.Add("AutoResize", AutoResize);
			properties.Add("AutoResizeType", AutoResizeType);
			properties.Add("Paging", Paging);
			properties.Add("ExportToXML", ExportToXML);
			properties.Add("ExportToHTML", ExportToHTML);
			properties.Add("ExportToXLS", ExportToXLS);
			properties.Add("ExportToXLSX", ExportToXLSX);
			properties.Add("AllowChangeAxesOrder", AllowChangeAxesOrder);
			
			// Object and ObjectName follow the same rule as the markup form: Object is sent
			// whenever a reference exists, and ObjectName only when it resolves in the part's
			// model.
			if (this.Object != null)
			{
				KBObject objRef = this.Object.GetKBObject(webFormPart.Model);
				properties.Add("Object", Object.ToString());
				if (objRef != null) properties.Add("ObjectName", objRef.Name);
			}

			properties.Add("XAxisLabels", XAxisLabels);
			properties.Add("ChartType", ChartType);
			properties.Add("PlotSeries", PlotSeries);
			properties.Add("ShowDataLabelsIn", ShowDataLabelsIn);
			properties.Add(OutputTypeProperty.Instance.Name, OutputType);

			// The map settings form a nested choice. For example, with OutputType Map and Region
			// Continent the entries are Region and Continent. With Region Country they are Region
			// and the country code. With any other region, only Region is sent.
			if (OutputType == QueryObjectPropertiesObject.OutputType_Enum.Map)
			{
				properties.Add("Region", Region);
				if (Region == QueryObjectPropertiesObject.Region_Enum.Continent)
				{
					properties.Add("Continent", Continent);
				}
				else if (Region == QueryObjectPropertiesObject.Region_Enum.Country)
				{
					// GetCountryCode returns null when no constant matches, and in that case the
					// Country entry is added with a null value.
					properties.Add("Country", GetCountryCode(Country));
				}
			}

			// Unlike the markup path, the variable references here begin with a plain & and no
			// entity escaping.
			properties.Add("Axes", String.Format("&{0}", GetVariableNameFromId("Axes")));
			properties.Add("DragAndDropData", String.Format("&{0}", GetVariableNameFromId("DragAndDropData")));
			properties.Add("FilterChangedData", String.Format("&{0}", GetVariableNameFromId("FilterChangedData")));
			properties.Add("ItemClickData", String.Format("&{0}", GetVariableNameFromId("ItemClickData")));
			properties.Add("ItemCollapseData", String.Format("&{0}", GetVariableNameFromId("ItemCollapseData")));
			properties.Add("ItemDoubleClickData", String.Format("&{0}", GetVariableNameFromId("ItemDoubleClickData")));
			properties.Add("ItemExpandData", String.Format("&{0}", GetVariableNameFromId("ItemExpandData")));
			properties.Add("Parameters", String.Format("&{0}", GetVariableNameFromId("Parameters")));

			return properties;
		}

		// Maps a Country_Enum member to a text code. It looks up the constant with the same name
		// in QueryObjectPropertiesObject.Country_Values and strips the "id_" text from its value.
		private string GetCountryCode(QueryObjectPropertiesObject.Country_Enum countryEnum)
		{
			// IsLiteral together with !IsInitOnly selects const fields only. The match is on the
			// exact enum member name, and Cast<string> throws if a matching constant is not a
			// string. FirstOrDefault gives null when nothing matches.
			string countryName = (from x in typeof(QueryObjectPropertiesObject.Country_Values).GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public)
						where x.IsLiteral && !x.IsInitOnly && x.Name == countryEnum.ToString()
						select (x.GetValue(null))).Cast<string>().FirstOrDefault();

			if (countryName != null)
			{
				// Replace removes every occurrence of "id_", not only a leading one. For example,
				// a constant holding "id_xy" yields "xy".
				return countryName.Replace("id_", "");
			}
			else
			{
				return null;
			}
		}

		// Yields one typed variable for each of the ten VariableDef ids on the class. Each
		// Variable is created against the web panel's variable collection, and its type is set by
		// parsing a data type name in that panel's model. Because this is an iterator, nothing is
		// created until a caller enumerates the result.
		IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varPart)
		{
			// The part must belong to a WebPanel. Otherwise wp is null, and the exception appears
			// only on the first step of enumeration, not when this method is called.
			WebPanel wp = varPart.KBObject as WebPanel;
			Variable var;

			// A fresh Variable is built for each entry, so no two FormVariable instances share one
			// object.
			var = new Variable(wp.Variables);
			DataType.ParseInto(wp.Model, "QueryViewerDragAndDropData", var);
			yield return new FormVariable(var, "DragAndDropData");

			var = new Variable(wp.Variables);
			DataType.ParseInto(wp.Model, "QueryViewerItemExpandData", var);
			yield return new FormVariable(var, "ItemExpandData");

			var = new Variable(wp.Variables);
			DataType.ParseInto(wp.Model, "QueryViewerItemCollapseData", var);
			yield return new FormVariable(var, "ItemCollapseData");

			var = new Variable(wp.Variables);
			DataType.ParseInto(wp.Model, "QueryViewerFilterChangedData", var);
			yield return new FormVariable(var, "FilterChangedData");

			var = new Variable(wp.Variables);
			DataType.ParseInto(wp.Model, "QueryViewerItemClickData", var);
			yield return new FormVariable(var, "ItemClickData");

			var = new Variable(wp.Variables);
			DataType.ParseInto(wp.Model, "QueryViewerItemDoubleClickData", var);
			yield return new FormVariable(var, "ItemDoubleClickData");

			var = new Variable(wp.Variables);
			DataType.ParseInto(wp.Model, "QueryViewerAxes", var);
			yield return new FormVariable(var, "Axes");

			var = new Variable(wp.Variables);
			// Axis and Parameter use the member types QueryViewerAxes.Axis and
			// QueryViewerParameters.Parameter. Unlike the other eight ids, neither form binds them
			// to a control attribute.
			DataType.ParseInto(wp.Model, "QueryViewerAxes.Axis", var);
			yield return new FormVariable(var, "Axis");

			var = new Variable(wp.Variables);
			DataType.ParseInto(wp.Model, "QueryViewerParameters", var);
			yield return new FormVariable(var, "Parameters");

			var = new Variable(wp.Variables);
			DataType.ParseInto(wp.Model, "QueryViewerParameters.Parameter", var);
			yield return new FormVariable(var, "Parameter");
		}

		// Decides designer visibility by property name, and any name not listed is visible. The
		// Width and Height cases read AutoResizeType from the given property bag, while
		// AutoResize, OutputType and Region are read from this node.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Width":
				{
					// With AutoResize on, Width stays visible only for the Vertical resize type.
					// Horizontal auto-resize hides it.
					if (this.AutoResize) return Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.QueryViewerAutoResizeTypeProperty.Instance.GetValue(propertyBag) == Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.QueryViewerAutoResizeType.Vertical;
					return true;
				}

				case "Height":
				{
					if (this.AutoResize) return Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.QueryViewerAutoResizeTypeProperty.Instance.GetValue(propertyBag) == Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.QueryViewerAutoResizeType.Horizontal;
					return true;
				}

				case "Continent":
				{
					// Continent needs both a Map output type and the Continent region. With any
					// other output type it is hidden whatever the region is.
					if (this.OutputType == QueryObjectPropertiesObject.OutputType_Enum.Map) return this.Region == QueryObjectPropertiesObject.Region_Enum.Continent;
					return false;
				}

				case "Region":
				{
					return this.OutputType == QueryObjectPropertiesObject.OutputType_Enum.Map;
				}

				case "Country":
				{
					if (this.OutputType == QueryObjectPropertiesObject.OutputType_Enum.Map) return this.Region == QueryObjectPropertiesObject.Region_Enum.Country;
					return false;
				}

				case "ChartType":
				{
					// ChartType is hidden for Pivot_Table, Table and Map output and shown for
					// every other output type.
					if (this.OutputType == QueryObjectPropertiesObject.OutputType_Enum.Pivot_Table || this.OutputType == QueryObjectPropertiesObject.OutputType_Enum.Table) return false;
					return  !(this.OutputType == QueryObjectPropertiesObject.OutputType_Enum.Map);
				}
			}

			// Names without a rule here, such as Title or PageSize, are always shown.
			return true;
		}

		public override int GetHelpPageId()
		{
			return 20183;
		}
	}
}
