/*
 * Defines a designer node that keeps the settings of a query viewer user control in its property
 * bag and turns them into web form output. Each typed property reads and writes a bag entry keyed
 * by its own name. The class attributes declare the control and the helper variables whose
 * generated names come from the node's InternalName. GetWebForm emits a gxQueryViewer markup tag
 * built by GetUserControlProperties, while GetAbstractWebForm passes a dictionary from
 * GetQueryPropertiesAbstract to WebLayoutHelper, and the two encode several values differently.
 * GetVariables supplies typed variables for the ids the control binds to, and IsVisibleProperty
 * hides settings that do not apply to the current choices.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;

using Artech.Core.UI;
using Artech.Common.Framework.UI;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Encoders;
using Artech.Common.Facilities;
using Artech.Common.Properties;
using Artech.Architecture.UI.Framework.RefactorHandlers;
using Artech.Architecture.UI.Framework.Packaging;
using Artech.Architecture.UI.Framework.Controls;
using Artech.Architecture.UI.Framework.Caches;
using Artech.Architecture.UI.Framework.Handlers;
using Artech.Architecture.UI.Framework.Importing;
using Artech.Architecture.UI.Framework.LocalizationMethods;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common;
using Artech.Genexus.Common.WebFormControls;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Objects.External;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Expressions;
using Artech.GXplorer.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using Artech.Common.Framework;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each VariableDef id here, and the ControlDef id QueryViewer, is the key later passed to
	// GetVariableNameFromId or GetControlNameFromId. The templates combine that id with the node's
	// InternalName. With the templates shown, a node whose InternalName is Sales gets the pattern
	// Sales_Axes for a variable and QueryViewer_Sales for the control. Renaming an id means
	// changing the same string in both generators and in GetVariables, or the lookups and the
	// yielded variables no longer line up.
	[VariableDef("DragAndDropData", VariableVisibilityType_Enum.DoNotGenerateAnything, "{InternalName}_DragAndDropData", false)]
	[VariableDef("Parameters", VariableVisibilityType_Enum.DoNotGenerateAnything, "{InternalName}_Parameters", false)]
	[VariableDef("ItemClickData", VariableVisibilityType_Enum.DoNotGenerateAnything, "{InternalName}_ItemClickData", false)]
	[VariableDef("ItemCollapseData", VariableVisibilityType_Enum.DoNotGenerateAnything, "{InternalName}_ItemCollapseData", false)]
	[VariableDef("FilterChangedData", VariableVisibilityType_Enum.DoNotGenerateAnything, "{InternalName}_FilterChangedData", false)]
	[VariableDef("ItemExpandData", VariableVisibilityType_Enum.DoNotGenerateAnything, "{InternalName}_ItemExpandData", false)]
	[VariableDef("ItemDoubleClickData", VariableVisibilityType_Enum.DoNotGenerateAnything, "{InternalName}_ItemDoubleClickData", false)]
	[VariableDef("Parameter", VariableVisibilityType_Enum.DoNotGenerateAnything, "{InternalName}_Parameter", false)]
	[ControlDef("QueryViewer", ControlType_Enum.UserControl, ControlVisibilityType_Enum.DoNotGenerateAnything, "QueryViewer_{InternalName}", false)]
	[VariableDef("Axis", VariableVisibilityType_Enum.DoNotGenerateAnything, "{InternalName}_Axis", false)]
	[NodeDefinition("QueryViewer", false, "LanviRa.Resources.Icons, QueryViewer", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	[VariableDef("Axes", VariableVisibilityType_Enum.DoNotGenerateAnything, "{InternalName}_Axes", false)]
	public partial class QueryViewerNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, INodeIsVisibleProperty
	{
		// Uses the node's InternalName as its caption, and falls back to the base caption only
		// when that name is null or empty.
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(InternalName))
				{
					return base.InternalCaption;
				}
				return InternalName;
			}
		}

		// Like every NodePropertyDefinition property below, the getter and setter go through the
		// node's property bag under a key equal to the property name, so the string literal must
		// stay in step with the name. An empty group is left out of the abstract form, but the
		// markup form still writes it as an empty attribute.
		[NodePropertyDefinition()]
		[System.ComponentModel.Category("General")]
		[DefaultValue("")]
		public string AutoRefreshGroup
		{
			get
			{
				return GetPropertyValue<string>("AutoRefreshGroup");
			}

			set
			{
				SetPropertyValue("AutoRefreshGroup", value);
			}
		}

		// Reference to a query object, typed through KBObjectReferenceSettings for QueryObject.
		// When it is set, both generators resolve it against the web form's model and emit the
		// resolved object's Name next to the reference text. When it is null, neither the Object
		// entry nor the ObjectName entry is produced.
		[KBObjectReferenceSettings(typeof(QueryObject))]
		[DefaultValue("")]
		[System.ComponentModel.Category("Data Bindings")]
		[NodePropertyDefinition]
		public KBObjectReference Object
		{
			get
			{
				return GetPropertyValue<KBObjectReference>("Object");
			}

			set
			{
				SetPropertyValue("Object", value);
			}
		}

		// Booleans such as this one are written to both outputs as the literal strings True or
		// False, chosen inline at each use.
		[NodePropertyDefinition()]
		[DefaultValue("false")]
		[System.ComponentModel.Category("Data Bindings")]
		public bool UseCache
		{
			get
			{
				return GetPropertyValue<bool>("UseCache");
			}

			set
			{
				SetPropertyValue("UseCache", value);
			}
		}

		[NodePropertyDefinition()]
		[DefaultValue("false")]
		[System.ComponentModel.Category("Appearance")]
		public bool ShrinkToFit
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

		// AutoResize controls whether Width and Height are editable through IsVisibleProperty.
		// Both forms still emit Width and Height whatever its value.
		[NodePropertyDefinition()]
		[DefaultValue("false")]
		[System.ComponentModel.Category("Appearance")]
		public bool AutoResize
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

		// Unlike the other settings, this one has no NodePropertyDefinition attribute and is
		// stored through the QueryViewerAutoResizeTypeProperty singleton against the node's
		// Attributes. Only the abstract form emits it. IsVisibleProperty reads the same property
		// from the bag it is handed to decide whether Width and Height are shown.
		public QueryViewerAutoResizeType AutoResizeType
		{
			get
			{
				return QueryViewerAutoResizeTypeProperty.Instance.GetValue(Attributes);
			}
			set
			{
				QueryViewerAutoResizeTypeProperty.Instance.SetValue(Attributes, value);
			}
		}

		// Kept as a string, checked by MeasureValidResolver and emitted verbatim in both forms,
		// with a default of 580. IsVisibleProperty shows it only while AutoResize is off or the
		// resize type is Vertical.
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[System.ComponentModel.Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("AutoResize:AutoResizeType")]
		[DefaultValue("580")]
		public string Width
		{
			get
			{
				return GetPropertyValue<string>("Width");
			}

			set
			{
				SetPropertyValue("Width", value);
			}
		}

		// Default 470. It is visible only while AutoResize is off or the resize type is
		// Horizontal, which mirrors the Width rule.
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[DefaultValue("470")]
		[System.ComponentModel.Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("AutoResize:AutoResizeType")]
		public string Height
		{
			get
			{
				return GetPropertyValue<string>("Height");
			}

			set
			{
				SetPropertyValue("Height", value);
			}
		}

		[NodePropertyDefinition()]
		[DefaultValue("false")]
		[System.ComponentModel.Category("Appearance")]
		public bool HideMeasuresPropertiesBox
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

		// Has no DefaultValue attribute. Each of the four handled members gets a different wording
		// in each form: NoneSelector becomes None in the markup but NoneSelector in the
		// dictionary, and BothSelectors becomes All against BothSelectors. A member outside the
		// four adds no ShowAxesSelectors entry at all.
		[NodePropertyDefinition()]
		[System.ComponentModel.Category("Appearance")]
		public AxesSelectorsEnum AxesSelectors
		{
			get
			{
				return GetPropertyValue<AxesSelectorsEnum>("AxesSelectors");
			}

			set
			{
				SetPropertyValue("AxesSelectors", value);
			}
		}

		[NodePropertyDefinition()]
		[DefaultValue("false")]
		[System.ComponentModel.Category("Appearance")]
		public bool DisableExpandCollapse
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

		[NodePropertyDefinition()]
		[DefaultValue("false")]
		[System.ComponentModel.Category("Appearance")]
		public bool AllowChangeAxesOrder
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

		[NodePropertyDefinition()]
		[DefaultValue("false")]
		[System.ComponentModel.Category("Appearance")]
		public bool DisableColumnSort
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

		[NodePropertyDefinition()]
		[DefaultValue("Verdana")]
		[System.ComponentModel.Category("Appearance/Font")]
		public string FontFamily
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

		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[DefaultValue("11")]
		[System.ComponentModel.Category("Appearance/Font")]
		public string FontSize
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

		// Emitted through Color.Name, which gives the known name for named colors such as the
		// default Black and a hexadecimal ARGB string for other colors. Both spellings can
		// therefore reach the output.
		[NodePropertyDefinition()]
		[DefaultValue("Black")]
		[System.ComponentModel.Category("Appearance/Font")]
		public System.Drawing.Color FontColor
		{
			get
			{
				return GetPropertyValue<System.Drawing.Color>("FontColor");
			}

			set
			{
				SetPropertyValue("FontColor", value);
			}
		}

		[NodePropertyDefinition()]
		[DefaultValue("")]
		[System.ComponentModel.Category("Export")]
		public string ExportHeader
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

		// The output key differs from the property name: both generators write this value under
		// ExportHeaderHeight.
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[DefaultValue("0")]
		[System.ComponentModel.Category("Export")]
		public string ExportHeaderSize
		{
			get
			{
				return GetPropertyValue<string>("ExportHeaderSize");
			}

			set
			{
				SetPropertyValue("ExportHeaderSize", value);
			}
		}

		// The five ExportTo flags default to true, and each becomes its own True or False entry in
		// both outputs.
		[NodePropertyDefinition()]
		[DefaultValue(true)]
		[System.ComponentModel.Category("Export")]
		public bool ExportToXML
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

		[NodePropertyDefinition()]
		[DefaultValue(true)]
		[System.ComponentModel.Category("Export")]
		public bool ExportToHTML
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

		[NodePropertyDefinition()]
		[DefaultValue(true)]
		[System.ComponentModel.Category("Export")]
		public bool ExportToXLS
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

		[NodePropertyDefinition()]
		[DefaultValue(true)]
		[System.ComponentModel.Category("Export")]
		public bool ExportToXLSX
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

		[NodePropertyDefinition()]
		[DefaultValue(true)]
		[System.ComponentModel.Category("Export")]
		public bool ExportToPDF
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

		// Drives several other settings. IsVisibleProperty hides ChartType for PivotTable, Table
		// and Map and shows the map options only for Map. The abstract form adds MapType, Region
		// and Continent or Country only when this is Map. Both forms emit the enum member name
		// under Type.
		[NodePropertyDefinition()]
		[System.ComponentModel.Category("Output")]
		public TypeEnum Type
		{
			get
			{
				return GetPropertyValue<TypeEnum>("Type");
			}

			set
			{
				SetPropertyValue("Type", value);
			}
		}

		// The two generators spell the same member differently: spaced captions in the markup and
		// identifier-like names in the abstract form. A member that neither switch lists produces
		// no ChartType entry.
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Type")]
		[System.ComponentModel.Category("Output")]
		public ChartTypeEnum ChartType
		{
			get
			{
				return GetPropertyValue<ChartTypeEnum>("ChartType");
			}

			set
			{
				SetPropertyValue("ChartType", value);
			}
		}

		// The lower-case property name is kept as is; both outputs use the key XAxisTitle, and
		// yAxisTitle likewise becomes YAxisTitle.
		[NodePropertyDefinition()]
		[System.ComponentModel.Category("Output")]
		public string xAxisTitle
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

		[NodePropertyDefinition()]
		[System.ComponentModel.Category("Output")]
		public string yAxisTitle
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

		// Both renderer settings collapse to two outputs. AdobeFlashPlayer stays distinct, and
		// every other QueryRenderEnum member is written as the JavaScript or htmlandjs choice.
		[NodePropertyDefinition()]
		[System.ComponentModel.Category("Output")]
		public QueryRenderEnum PreferredRendererForQueryViewerCharts
		{
			get
			{
				return GetPropertyValue<QueryRenderEnum>("PreferredRendererForQueryViewerCharts");
			}

			set
			{
				SetPropertyValue("PreferredRendererForQueryViewerCharts", value);
			}
		}

		[NodePropertyDefinition()]
		[System.ComponentModel.Category("Output")]
		public QueryRenderEnum PreferredRendererForQueryViewerPivotsAndTables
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

		// Paging and PageSize are emitted independently, so PageSize is written even when Paging
		// is False.
		[NodePropertyDefinition()]
		[DefaultValue(true)]
		[System.ComponentModel.Category("Output")]
		public bool Paging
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

		// A string measure that defaults to 10 and is emitted verbatim in both forms.
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[DefaultValue("10")]
		[System.ComponentModel.Category("Output")]
		public string PageSize
		{
			get
			{
				return GetPropertyValue<string>("PageSize");
			}

			set
			{
				SetPropertyValue("PageSize", value);
			}
		}

		// Written as the enum member name, the same text in both forms.
		[NodePropertyDefinition()]
		[System.ComponentModel.Category("Output")]
		public XAxisLabelsEnum XAxisLabels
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

		[NodePropertyDefinition()]
		[DefaultValue(true)]
		[System.ComponentModel.Category("Output")]
		public bool ShowValues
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

		// DoNotShow, and any member the generators do not list, produces no ShowDataLabelsIn
		// entry. ColumnsArea and RowsArea become Columns and Rows in both forms.
		[NodePropertyDefinition()]
		[System.ComponentModel.Category("Output")]
		public ShowDataLabelsEnum ShowDataLabels
		{
			get
			{
				return GetPropertyValue<ShowDataLabelsEnum>("ShowDataLabels");
			}

			set
			{
				SetPropertyValue("ShowDataLabels", value);
			}
		}

		[NodePropertyDefinition()]
		[DefaultValue(true)]
		[System.ComponentModel.Category("State management")]
		public bool RememberLayout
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

		// The map options are emitted only by the abstract form and only when Type is Map; the
		// markup form never writes them.
		[BaseDesignerNodeVisibleResolver("Type")]
		[NodePropertyDefinition()]
		[System.ComponentModel.Category("Map options")]
		[DefaultValue(QueryObjectPropertiesObject.MapType_Enum.WorldMap)]
		public QueryObjectPropertiesObject.MapType_Enum MapType
		{
			get
			{
				return GetPropertyValue<QueryObjectPropertiesObject.MapType_Enum>("MapType");
			}

			set
			{
				SetPropertyValue("MapType", value);
			}
		}

		// Decides which of Continent or Country the abstract form adds. Continent adds the
		// continent name, Country adds the code from GetCountryCode, and any other region adds
		// neither. The default is given by a numeric cast of the enum.
		[BaseDesignerNodeVisibleResolver("Type")]
		[NodePropertyDefinition()]
		[System.ComponentModel.Category("Map options")]
		[DefaultValue((QueryObjectPropertiesObject.Region_Enum)2)]
		public QueryObjectPropertiesObject.Region_Enum Region
		{
			get
			{
				return GetPropertyValue<QueryObjectPropertiesObject.Region_Enum>("Region");
			}

			set
			{
				SetPropertyValue("Region", value);
			}
		}

		// Stored as an enum member. Its output text is looked up by name in Country_Values through
		// GetCountryCode rather than taken from the member name itself.
		[BaseDesignerNodeVisibleResolver("Type:Region")]
		[NodePropertyDefinition()]
		[System.ComponentModel.Category("Map options")]
		[DefaultValue(QueryObjectPropertiesObject.Country_Enum.id_ALL)]
		public QueryObjectPropertiesObject.Country_Enum Country
		{
			get
			{
				return GetPropertyValue<QueryObjectPropertiesObject.Country_Enum>("Country");
			}

			set
			{
				SetPropertyValue("Country", value);
			}
		}

		[BaseDesignerNodeVisibleResolver("Type:Region")]
		[NodePropertyDefinition()]
		[System.ComponentModel.Category("Map options")]
		[DefaultValue(QueryObjectPropertiesObject.Continent_Enum.WORLD)]
		public QueryObjectPropertiesObject.Continent_Enum Continent
		{
			get
			{
				return GetPropertyValue<QueryObjectPropertiesObject.Continent_Enum>("Continent");
			}

			set
			{
				SetPropertyValue("Continent", value);
			}
		}

		// Wraps the attribute list in a self-closing gxQueryViewer tag. Every appended attribute
		// ends with a space, so one space separates the last attribute from the closing slash.
		public string GetWebForm(WebFormPart webFormPart)
		{
			return string.Format("<gxQueryViewer {0} />", GetUserControlProperties(webFormPart));
		}

		// Builds a string of name="value" attributes, appending one per setting in a fixed order,
		// each followed by a space. Empty strings still produce attributes; for example, an unset
		// AutoRefreshGroup gives AutoRefreshGroup="". The only map-related value written here is
		// Type. MapType, Region, Continent, Country and AutoResizeType are never written.
		private string GetUserControlProperties(WebFormPart webFormPart)
		{
			StringBuilder javaScriptProperties = new StringBuilder();

			// The id QueryViewer matches the ControlDef on the class, so the markup refers to the
			// same control name the designer generates.
			javaScriptProperties.AppendFormat("ControlName=\"{0}\" ", this.GetControlNameFromId("QueryViewer"));

			/* Common properties FixedSize */
			javaScriptProperties.AppendFormat("Height=\"{0}\" ", Height);
			javaScriptProperties.AppendFormat("Width=\"{0}\" ", Width);

			/* Common properties */
			javaScriptProperties.AppendFormat("FontFamily=\"{0}\" ", FontFamily);
			javaScriptProperties.AppendFormat("FontSize=\"{0}\" ", FontSize);
			javaScriptProperties.AppendFormat("FontColor=\"{0}\" ", FontColor.Name);
			javaScriptProperties.AppendFormat("XAxisTitle=\"{0}\" ", xAxisTitle);
			javaScriptProperties.AppendFormat("YAxisTitle=\"{0}\" ", yAxisTitle);
			javaScriptProperties.AppendFormat("AutoRefreshGroup=\"{0}\" ", AutoRefreshGroup);
			/* end Common properties */
			javaScriptProperties.AppendFormat("PageSize=\"{0}\" ", PageSize);
			javaScriptProperties.AppendFormat("ExportHeader=\"{0}\" ", ExportHeader);
			javaScriptProperties.AppendFormat("HideMeasuresPropertiesBox=\"{0}\" ", HideMeasuresPropertiesBox ? "True" : "False");
			javaScriptProperties.AppendFormat("ExportToPDF=\"{0}\" ", ExportToPDF ? "True" : "False");
			javaScriptProperties.AppendFormat("UseCache=\"{0}\" ", UseCache ? "True" : "False");
			javaScriptProperties.AppendFormat("RememberLayout=\"{0}\" ", RememberLayout ? "True" : "False");
			javaScriptProperties.AppendFormat("DisableExpandCollapse=\"{0}\" ", DisableExpandCollapse ? "True" : "False");
			javaScriptProperties.AppendFormat("DisableColumnSort=\"{0}\" ", DisableColumnSort ? "True" : "False");
			javaScriptProperties.AppendFormat("ShowValues=\"{0}\" ", ShowValues ? "True" : "False");
			javaScriptProperties.AppendFormat("AutoResize=\"{0}\" ", AutoResize ? "True" : "False");
			javaScriptProperties.AppendFormat("Paging=\"{0}\" ", Paging ? "True" : "False");
			javaScriptProperties.AppendFormat("ExportToXML=\"{0}\" ", ExportToXML ? "True" : "False");
			javaScriptProperties.AppendFormat("ExportToHTML=\"{0}\" ", ExportToHTML ? "True" : "False");
			javaScriptProperties.AppendFormat("ExportToXLS=\"{0}\" ", ExportToXLS ? "True" : "False");
			javaScriptProperties.AppendFormat("ExportToXLSX=\"{0}\" ", ExportToXLSX ? "True" : "False");
			javaScriptProperties.AppendFormat("ShrinkToFit=\"{0}\" ", ShrinkToFit ? "True" : "False");
			// Both the reference text and the resolved object's Name are written. ObjectName
			// depends on GetKBObject resolving the reference in webFormPart.Model.
			if (Object != null)
			{
				KBObject queryObject = Object.GetKBObject(webFormPart.Model);
				javaScriptProperties.AppendFormat("Object=\"{0}\" ", Object.ToString());
				javaScriptProperties.AppendFormat("ObjectName=\"{0}\" ", queryObject.Name);
			}

			// These attributes bind to page variables. The ampersand that marks a variable
			// reference is escaped as "&amp;" because it sits inside markup; the abstract form
			// adds a plain "&" instead.
			javaScriptProperties.AppendFormat("Axes=\"&amp;{0}\" ", this.GetVariableNameFromId("Axes")); 
			javaScriptProperties.AppendFormat("DragAndDropData=\"&amp;{0}\" ", this.GetVariableNameFromId("DragAndDropData")); 
			javaScriptProperties.AppendFormat("FilterChangedData=\"&amp;{0}\" ", this.GetVariableNameFromId("FilterChangedData")); 
			javaScriptProperties.AppendFormat("ItemClickData=\"&amp;{0}\" ", this.GetVariableNameFromId("ItemClickData")); 
			javaScriptProperties.AppendFormat("ItemCollapseData=\"&amp;{0}\" ", this.GetVariableNameFromId("ItemCollapseData")); 
			javaScriptProperties.AppendFormat("ItemDoubleClickData=\"&amp;{0}\" ", this.GetVariableNameFromId("ItemDoubleClickData")); 
			javaScriptProperties.AppendFormat("ItemExpandData=\"&amp;{0}\" ", this.GetVariableNameFromId("ItemExpandData")); 
			javaScriptProperties.AppendFormat("Parameters=\"&amp;{0}\" ", this.GetVariableNameFromId("Parameters")); 
			javaScriptProperties.AppendFormat("AllowChangeAxesOrder=\"{0}\" ", AllowChangeAxesOrder ? "True" : "False");
			javaScriptProperties.AppendFormat("ExportHeaderHeight=\"{0}\" ", ExportHeaderSize);

			// Enum member name, the same text as in the abstract form.
			javaScriptProperties.AppendFormat("XAxisLabels=\"{0}\" ", XAxisLabels.ToString());
			// Markup captions use spaces and sentence case; for example, StackedColumn3D becomes
			// Stacked column 3D, while Pie3D keeps its compact spelling. The two combined charts
			// contain an ampersand, written as &amp; because the value sits inside an attribute.
			switch (ChartType)
			{
				case ChartTypeEnum.Column:
					javaScriptProperties.Append("ChartType=\"Column\" ");
					break;
				case ChartTypeEnum.Column3D:
					javaScriptProperties.Append("ChartType=\"Column 3D\" ");
					break;
				case ChartTypeEnum.StackedColumn:
					javaScriptProperties.Append("ChartType=\"Stacked column\" ");
					break;
				case ChartTypeEnum.StackedColumn3D:
					javaScriptProperties.Append("ChartType=\"Stacked column 3D\" ");
					break;
				case ChartTypeEnum.Bar:
					javaScriptProperties.Append("ChartType=\"Bar\" ");
					break;
				case ChartTypeEnum.StackedBar:
					javaScriptProperties.Append("ChartType=\"Stacked bar\" ");
					break;
				case ChartTypeEnum.Area:
					javaScriptProperties.Append("ChartType=\"Area\" ");
					break;
				case ChartTypeEnum.StackedArea:
					javaScriptProperties.Append("ChartType=\"Stacked area\" ");
					break;
				case ChartTypeEnum.Line:
					javaScriptProperties.Append("ChartType=\"Line\" ");
					break;
				case ChartTypeEnum.Timeline:
					javaScriptProperties.Append("ChartType=\"Timeline\" ");
					break;
				case ChartTypeEnum.Pie:
					javaScriptProperties.Append("ChartType=\"Pie\" ");
					break;
				case ChartTypeEnum.Pie3D:
					javaScriptProperties.Append("ChartType=\"Pie3D\" ");
					break;
				case ChartTypeEnum.Doughnut:
					javaScriptProperties.Append("ChartType=\"Doughnut\" ");
					break;
				case ChartTypeEnum.Funnel:
					javaScriptProperties.Append("ChartType=\"Funnel\" ");
					break;
				case ChartTypeEnum.ColumnLine:
					javaScriptProperties.Append("ChartType=\"Column &amp; Line\" ");
					break;
				case ChartTypeEnum.Column3DLine:
					javaScriptProperties.Append("ChartType=\"Column 3D &amp; Line\" ");
					break;
			}
			// Uses the viewer's captions: BothSelectors becomes All, OnlyFunctionTypeSelector
			// becomes Indicators only, and OnlyValuesSelector becomes Values only.
			switch (this.AxesSelectors)
			{
				case AxesSelectorsEnum.NoneSelector:
					javaScriptProperties.Append("ShowAxesSelectors=\"None\" ");
					break;
				case AxesSelectorsEnum.BothSelectors:
					javaScriptProperties.Append("ShowAxesSelectors=\"All\" ");
					break;
				case AxesSelectorsEnum.OnlyFunctionTypeSelector:
					javaScriptProperties.Append("ShowAxesSelectors=\"Indicators only\" ");
					break;
				case AxesSelectorsEnum.OnlyValuesSelector:
					javaScriptProperties.Append("ShowAxesSelectors=\"Values only\" ");
					break;
			}
			// DoNotShow falls through with no attribute, so ShowDataLabelsIn is present only for
			// the columns or rows area.
			switch (this.ShowDataLabels)
			{
				case ShowDataLabelsEnum.DoNotShow:
					break;
				case ShowDataLabelsEnum.ColumnsArea:
					javaScriptProperties.Append("ShowDataLabelsIn=\"Columns\" ");
					break;
				case ShowDataLabelsEnum.RowsArea:
					javaScriptProperties.Append("ShowDataLabelsIn=\"Rows\" ");
					break;
			}
			javaScriptProperties.AppendFormat("Type=\"{0}\" ", Type.ToString());

			// The markup names the renderer JavaScript or AdobeFlashPlayer. The abstract form uses
			// htmlandjs or flash for the same two choices.
			javaScriptProperties.AppendFormat("PreferredRendererForQueryViewerCharts=\"{0}\" ", GetValueForQueryRenderEnumHTML(PreferredRendererForQueryViewerCharts));
			javaScriptProperties.AppendFormat("PreferredRendererForQueryViewerPivotsAndTables=\"{0}\" ", GetValueForQueryRenderEnumHTML(PreferredRendererForQueryViewerPivotsAndTables));

			return javaScriptProperties.ToString();
		}

		// Produces the layout-neutral form by handing the control name, the control type name
		// QueryViewer and the settings dictionary to WebLayoutHelper.UserControl. The model for
		// that call comes from FormDesignerPart, while the query object inside the dictionary is
		// resolved against the model of the webFormPart argument.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			Dictionary<string, object> properties = GetQueryPropertiesAbstract(webFormPart);
			return WebLayoutHelper.UserControl(FormDesignerPart.Model, this.GetControlNameFromId("QueryViewer"), "QueryViewer", properties);
		}

		// Builds the settings with Dictionary.Add, which throws ArgumentException if a key is
		// added twice, so each key must be reached on only one path. Compared with the markup
		// form, it leaves out empty axis titles and an empty AutoRefreshGroup, and adds
		// AutoResizeType and the map options. It also writes variable bindings with a plain
		// ampersand and uses identifier-style enum names.
		private Dictionary<string, object> GetQueryPropertiesAbstract(WebFormPart webFormPart)
		{
			Dictionary<string, object> properties = new Dictionary<string, object>();

			properties.Add("Height", Height);
			properties.Add("Width", Width);

			properties.Add("FontFamily", FontFamily);
			properties.Add("FontSize", FontSize);
			properties.Add("FontColor", FontColor.Name);
			// Empty or null titles and refresh groups are omitted rather than stored as empty
			// strings.
			if (!string.IsNullOrEmpty(xAxisTitle))
			{
				properties.Add("XAxisTitle", xAxisTitle);
			}
			if (!string.IsNullOrEmpty(yAxisTitle))
			{
				properties.Add("YAxisTitle", yAxisTitle);
			}
			if (!string.IsNullOrEmpty(AutoRefreshGroup))
			{
				properties.Add("AutoRefreshGroup", AutoRefreshGroup);
			}
			properties.Add("PageSize", PageSize);
			properties.Add("ExportHeader", ExportHeader);
			properties.Add("HideMeasuresPropertiesBox", HideMeasuresPropertiesBox ? "True" : "False");
			properties.Add("ExportToPDF", ExportToPDF ? "True" : "False");
			properties.Add("UseCache", UseCache ? "True" : "False");
			properties.Add("RememberLayout", RememberLayout ? "True" : "False");
			properties.Add("DisableExpandCollapse", DisableExpandCollapse ? "True" : "False");
			properties.Add("DisableColumnSort", DisableColumnSort ? "True" : "False");
			properties.Add("ShowValues", ShowValues ? "True" : "False");
			properties.Add("AutoResize", AutoResize ? "True" : "False");
			// AutoResizeType appears only here; the markup form carries AutoResize alone.
			properties.Add("AutoResizeType", AutoResizeType.ToString());
			properties.Add("Paging", Paging ? "True" : "False");
			properties.Add("ExportToXML", ExportToXML ? "True" : "False");
			properties.Add("ExportToHTML", ExportToHTML ? "True" : "False");
			properties.Add("ExportToXLS", ExportToXLS ? "True" : "False");
			properties.Add("ExportToXLSX", ExportToXLSX ? "True" : "False");
			properties.Add("ShrinkToFit", ShrinkToFit ? "True" : "False");
			properties.Add("AllowChangeAxesOrder", AllowChangeAxesOrder ? "True" : "False");
			properties.Add("ExportHeaderHeight", ExportHeaderSize);
			if (Object != null)
			{
				KBObject queryObject = Object.GetKBObject(webFormPart.Model);
				properties.Add("Object", Object.ToString());
				properties.Add("ObjectName", queryObject.Name);
			}

			// A plain & prefix is used here because these values are not placed inside markup text
			// by this method, unlike the &amp; form above.
			properties.Add("Axes", string.Format("&{0}", this.GetVariableNameFromId("Axes"))); 
			properties.Add("DragAndDropData", string.Format("&{0}", this.GetVariableNameFromId("DragAndDropData"))); 
			properties.Add("FilterChangedData", string.Format("&{0}", this.GetVariableNameFromId("FilterChangedData"))); 
			properties.Add("ItemClickData", string.Format("&{0}", this.GetVariableNameFromId("ItemClickData"))); 
			properties.Add("ItemCollapseData", string.Format("&{0}", this.GetVariableNameFromId("ItemCollapseData"))); 
			properties.Add("ItemDoubleClickData", string.Format("&{0}", this.GetVariableNameFromId("ItemDoubleClickData"))); 
			properties.Add("ItemExpandData", string.Format("&{0}", this.GetVariableNameFromId("ItemExpandData"))); 
			properties.Add("Parameters", string.Format("&{0}", this.GetVariableNameFromId("Parameters")));
			
			properties.Add("PreferredRendererForQueryViewerCharts", GetValueForQueryRenderEnumAbstract(PreferredRendererForQueryViewerCharts));
			properties.Add("PreferredRendererForQueryViewerPivotsAndTables", GetValueForQueryRenderEnumAbstract(PreferredRendererForQueryViewerPivotsAndTables));
			properties.Add("XAxisLabels", XAxisLabels.ToString());
			
			
			// Identifier-style names equal to the ChartTypeEnum member names, so the combined
			// charts need no ampersand. An unlisted member adds no ChartType key.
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
					properties.Add("ChartType", "ColumnLine");
					break;
				case ChartTypeEnum.Column3DLine:
					properties.Add("ChartType", "Column3DLine");
					break;
			}
			switch (this.AxesSelectors)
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
			switch (ShowDataLabels)
			{
				case ShowDataLabelsEnum.ColumnsArea:
					properties.Add("ShowDataLabelsIn", "Columns");
					break;
				case ShowDataLabelsEnum.RowsArea:
					properties.Add("ShowDataLabelsIn", "Rows");
					break;
			}
			properties.Add("Type", Type.ToString());
			// Map-only settings. If Region is Continent, the continent name is added; if it is
			// Country, the code from GetCountryCode is added. If that lookup finds no field, the
			// Country key is still added, with a null value.
			if (Type == TypeEnum.Map)
			{
				properties.Add("MapType", MapType.ToString());
				properties.Add("Region", Region.ToString());
				if (Region == QueryObjectPropertiesObject.Region_Enum.Continent)
				{
					properties.Add("Continent", Continent.ToString());
				}
				else if (Region == QueryObjectPropertiesObject.Region_Enum.Country)
				{
					properties.Add("Country", GetCountryCode(Country));
				}
			}
			return properties;
		}

		// Finds by reflection the public static constant of Country_Values whose field name equals
		// the enum member's name, and returns its string value with id_ removed. IsLiteral
		// together with !IsInitOnly keeps const fields and skips static readonly ones. Without a
		// matching field it returns null. A matching constant that is not a string makes
		// Cast<string> throw InvalidCastException.
		private string GetCountryCode(QueryObjectPropertiesObject.Country_Enum countryEnum)
		{
			// GetValue(null) reads a static field, so no instance is needed. The scan over all
			// fields runs again on every call.
			var enumValue = typeof(QueryObjectPropertiesObject.Country_Values).GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public)
							.Where(x => x.IsLiteral && !x.IsInitOnly && x.Name == countryEnum.ToString()).Select(x => x.GetValue(null)).Cast<string>().FirstOrDefault();

			if (enumValue != null)
			{
				// Replace removes id_ wherever it occurs, not only at the start; a value written
				// as id_ followed by a code comes back as the code alone.
				return enumValue.Replace("id_", "");
			}

			return null;
		}

		// Token for the abstract form. Every member other than AdobeFlashPlayer maps to htmlandjs.
		private string GetValueForQueryRenderEnumAbstract(QueryRenderEnum render)
		{
			if (render != QueryRenderEnum.AdobeFlashPlayer)
			{
				return "htmlandjs";
			}
			else
			{
				return "flash";
			}
		}

		// Markup counterpart of GetValueForQueryRenderEnumAbstract, with the same two-way split.
		private string GetValueForQueryRenderEnumHTML(QueryRenderEnum render)
		{
			if (render != QueryRenderEnum.AdobeFlashPlayer)
			{
				return "JavaScript";
			}
			else
			{
				return "AdobeFlashPlayer";
			}
		}

		// Iterator that yields one FormVariable per helper id declared on the class, ten in all.
		// Each is a new Variable in the web panel's collection, typed by parsing a type name
		// against the panel's model. The second FormVariable argument is the id that the
		// VariableDef templates turn into the final name. Because the method is lazy, nothing is
		// created until the caller enumerates, and each enumeration creates fresh variables. The
		// part is expected to belong to a WebPanel.
		IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varPart)
		{
			WebPanel webPanel = varPart.KBObject as WebPanel;
			Variable data;
			// A new Variable is created before each ParseInto, so every yielded FormVariable owns
			// its own instance. Reusing one object would leave all entries sharing the last parsed
			// type.
			data = new Variable(webPanel.Variables);
			DataType.ParseInto(webPanel.Model, "QueryViewerDragAndDropData", data);
			yield return new FormVariable(data, "DragAndDropData");
			data = new Variable(webPanel.Variables);
			DataType.ParseInto(webPanel.Model, "QueryViewerItemExpandData", data);
			yield return new FormVariable(data, "ItemExpandData");
			data = new Variable(webPanel.Variables);
			DataType.ParseInto(webPanel.Model, "QueryViewerItemCollapseData", data);
			yield return new FormVariable(data, "ItemCollapseData");
			data = new Variable(webPanel.Variables);
			DataType.ParseInto(webPanel.Model, "QueryViewerFilterChangedData", data);
			yield return new FormVariable(data, "FilterChangedData");
			data = new Variable(webPanel.Variables);
			DataType.ParseInto(webPanel.Model, "QueryViewerItemClickData", data);
			yield return new FormVariable(data, "ItemClickData");
			data = new Variable(webPanel.Variables);
			DataType.ParseInto(webPanel.Model, "QueryViewerItemDoubleClickData", data);
			yield return new FormVariable(data, "ItemDoubleClickData");
			data = new Variable(webPanel.Variables);
			DataType.ParseInto(webPanel.Model, "QueryViewerAxes", data);
			yield return new FormVariable(data, "Axes");
			data = new Variable(webPanel.Variables);
			// Axis and Parameter are typed by dotted names under QueryViewerAxes and
			// QueryViewerParameters, unlike the other eight, which use top-level type names.
			DataType.ParseInto(webPanel.Model, "QueryViewerAxes.Axis", data);
			yield return new FormVariable(data, "Axis");
			data = new Variable(webPanel.Variables);
			DataType.ParseInto(webPanel.Model, "QueryViewerParameters", data);
			yield return new FormVariable(data, "Parameters");
			data = new Variable(webPanel.Variables);
			DataType.ParseInto(webPanel.Model, "QueryViewerParameters.Parameter", data);
			yield return new FormVariable(data, "Parameter");
		}

		// Returns false to hide a setting in the designer; any name not listed is visible. The
		// sources are mixed: the AutoResize flag and the map settings are read from this node,
		// while AutoResizeType, and Type for the ChartType case, are read from propertyBag.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
			    case "Height":
					// Height stays visible when auto-resize is off or the type is Horizontal. With
					// AutoResize true and type Vertical, this gives false or false, so Height is
					// hidden.
					return !AutoResize || ((Property<QueryViewerAutoResizeType>)QueryViewerAutoResizeTypeProperty.Instance).GetValue(propertyBag) == QueryViewerAutoResizeType.Horizontal;
			    case "ChartType":
				    // ChartType is hidden for PivotTable, Table and Map, so it is shown for every
				    // other TypeEnum member.
				    return propertyBag.GetPropertyValue<TypeEnum>("Type") != TypeEnum.PivotTable && propertyBag.GetPropertyValue<TypeEnum>("Type") != TypeEnum.Table && propertyBag.GetPropertyValue<TypeEnum>("Type") != TypeEnum.Map;
			    case "Continent":
					// Continent and Country each need Type Map plus their own Region value, so at
					// most one of the two is visible at a time.
					return Type == TypeEnum.Map && Region == QueryObjectPropertiesObject.Region_Enum.Continent;
				case "Country":
					return Type == TypeEnum.Map && Region == QueryObjectPropertiesObject.Region_Enum.Country;
				case "MapType":
				case "Region":
					return Type == TypeEnum.Map;
			    case "Width":
					// The mirror of the Height rule: AutoResize true with type Horizontal hides
					// Width, and type Vertical keeps it visible.
					return !AutoResize || ((Property<QueryViewerAutoResizeType>)QueryViewerAutoResizeTypeProperty.Instance).GetValue(propertyBag) == QueryViewerAutoResizeType.Vertical;
			    default:
					return true;
			}
		}

		// Returns a fixed help page id that does not depend on any setting of the node.
		public override int GetHelpPageId()
		{
			return 20183;
		}
	}
}
