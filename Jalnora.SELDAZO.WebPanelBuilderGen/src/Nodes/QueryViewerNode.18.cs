/*
 * Defines a web panel designer node that places a query viewer user control on a form and
 * generates everything that control needs. The class attributes declare the control and ten
 * private variables, and each of their names is built from the node's InternalName. GetVariables
 * supplies the data types for those variables. Each designer property is read and written through
 * GetPropertyValue and SetPropertyValue, using a string key equal to the property's own name. The
 * same values are emitted in two ways: GetWebForm renders them as attributes of a gxQueryViewer
 * tag, and GetAbstractWebForm collects them into a dictionary for WebLayoutHelper.UserControl.
 * IsVisibleProperty hides map and chart options that do not apply to the chosen output Type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Services.Node.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Common.Properties;
using Artech.Common.Collections;
using Artech.Common.Helpers;
using Artech.Udm.Framework;

using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;

using LanviRa.Resources;
using LanviRa.Utils;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Parts.CompositePart;
using Artech.Genexus.Common.Parts.UI;
using Artech.Genexus.Common.Parts;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[VariableDef("Parameters", VariableVisibilityType_Enum.Private, "{InternalName}_Parameters", false)]
	[ControlDef("QueryViewer", ControlType_Enum.UserControl, ControlVisibilityType_Enum.NonInteractive, "QueryViewer_{InternalName}", false)]
	[NodeDefinition("QueryViewer", false, "LanviRa.Resources.Icons, QueryViewer", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	[VariableDef("ItemExpandData", VariableVisibilityType_Enum.Private, "{InternalName}_ItemExpandData", false)]
	[VariableDef("ItemDoubleClickData", VariableVisibilityType_Enum.Private, "{InternalName}_ItemDoubleClickData", false)]
	[VariableDef("Axis", VariableVisibilityType_Enum.Private, "{InternalName}_Axis", false)]
	[VariableDef("Axes", VariableVisibilityType_Enum.Private, "{InternalName}_Axes", false)]
	[VariableDef("ItemClickData", VariableVisibilityType_Enum.Private, "{InternalName}_ItemClickData", false)]
	[VariableDef("ItemCollapseData", VariableVisibilityType_Enum.Private, "{InternalName}_ItemCollapseData", false)]
	[VariableDef("DragAndDropData", VariableVisibilityType_Enum.Private, "{InternalName}_DragAndDropData", false)]
	[VariableDef("Parameter", VariableVisibilityType_Enum.Private, "{InternalName}_Parameter", false)]
	[VariableDef("FilterChangedData", VariableVisibilityType_Enum.Private, "{InternalName}_FilterChangedData", false)]
	public partial class QueryViewerNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, INodeIsVisibleProperty
	{
		// Uses the InternalName as the node caption once one is set. A null or empty InternalName
		// falls back to the base caption, so a newly added node still shows a label.
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(InternalName))
				{
					return base.InternalCaption;
				}
				else
				{
					return InternalName;
				}
			}
		}

		// Each property below keeps its value in the node's property bag under a key that must
		// equal the property name. IsVisibleProperty reads Type back from a bag by that exact
		// string. AutoRefreshGroup is written escaped in the tag form and is left out of the
		// abstract form when empty.
		[NodePropertyDefinition]
		[Category("General")]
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

		// Reference to the query object the viewer displays, restricted by
		// KBObjectReferenceSettings to that object type. Both generators skip it when it is null.
		// When it is set, they write its ToString text as Object and, if it resolves in the model,
		// the resolved object's Name as ObjectName.
		[KBObjectReferenceSettings(typeof(Jalnora.GXplorer.Common.Objects.QueryObject))]
		[Category("Data Bindings")]
		[NodePropertyDefinition]
		[DefaultValue("")]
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

		[Category("Data Bindings")]
		[NodePropertyDefinition]
		[DefaultValue("false")]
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

		[Category("Appearance")]
		[NodePropertyDefinition]
		[DefaultValue("false")]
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

		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue("false")]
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

		// Width, Height, FontSize, ExportHeaderSize and PageSize are kept as strings checked by
		// MeasureValidResolver. They are copied unchanged into both forms, and the defaults give a
		// control of 580 by 470.
		[Category("Appearance")]
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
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

		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Appearance")]
		[DefaultValue("470")]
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

		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue("false")]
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

		// Has no DefaultValue attribute. Both generators map each of its four members to text, and
		// a value outside those four writes no ShowAxesSelectors entry at all.
		[NodePropertyDefinition]
		[Category("Appearance")]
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

		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue("false")]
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

		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue("false")]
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

		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue("false")]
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

		[NodePropertyDefinition]
		[Category("Appearance/Font")]
		[DefaultValue("Verdana")]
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
		[Category("Appearance/Font")]
		[DefaultValue("11")]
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

		// Emitted through Color.Name, so a named color such as the default Black is written as its
		// name. A color built from ARGB components is written as its hexadecimal name instead.
		[NodePropertyDefinition]
		[Category("Appearance/Font")]
		[DefaultValue("Black")]
		public Color FontColor
		{
			get
			{
				return GetPropertyValue<Color>("FontColor");
			}
			set
			{
				SetPropertyValue("FontColor", value);
			}
		}

		[NodePropertyDefinition]
		[Category("Export")]
		[DefaultValue("")]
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

		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Export")]
		[DefaultValue("0")]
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

		// The five ExportTo flags default to true, and each is written as True or False in both
		// forms.
		[Category("Export")]
		[DefaultValue(true)]
		[NodePropertyDefinition]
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

		[Category("Export")]
		[DefaultValue(true)]
		[NodePropertyDefinition]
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

		[Category("Export")]
		[DefaultValue(true)]
		[NodePropertyDefinition]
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

		[NodePropertyDefinition]
		[DefaultValue(true)]
		[Category("Export")]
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

		[NodePropertyDefinition]
		[Category("Export")]
		[DefaultValue(true)]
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

		// The output kind of the viewer. It decides whether ChartType and the map options appear
		// in the designer, and only a Map value lets the abstract form carry MapType, Region,
		// Continent and Country.
		[Category("Output")]
		[NodePropertyDefinition]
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

		// Shown only for output types other than Table, PivotTable and Map, as decided in
		// IsVisibleProperty. Each member has its own text mapping in both generators, so a new
		// member needs a case in both switches.
		[Category("Output")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Type")]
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

		[Category("Output")]
		[NodePropertyDefinition]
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

		[Category("Output")]
		[NodePropertyDefinition]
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

		// The two renderer properties go through a separate helper for each form, because the tag
		// form and the abstract form use different words for the same choice.
		[Category("Output")]
		[NodePropertyDefinition]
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

		[Category("Output")]
		[NodePropertyDefinition]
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

		[NodePropertyDefinition]
		[Category("Output")]
		[DefaultValue(true)]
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

		[Category("Output")]
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[DefaultValue("10")]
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

		[Category("Output")]
		[NodePropertyDefinition]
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

		[NodePropertyDefinition]
		[Category("Output")]
		[DefaultValue(true)]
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

		[Category("Output")]
		[NodePropertyDefinition]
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

		[NodePropertyDefinition]
		[Category("State management")]
		[DefaultValue(true)]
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

		// Map options are written only by the abstract form, and only when Type is Map; the tag
		// form leaves them out. Their visibility in the designer is decided in IsVisibleProperty.
		[NodePropertyDefinition]
		[Category("Map options")]
		[BaseDesignerNodeVisibleResolver("Type")]
		[DefaultValue((Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.MapType_Enum)1)]
		public Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.MapType_Enum MapType
		{
			get
			{
				return GetPropertyValue<Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.MapType_Enum>("MapType");
			}
			set
			{
				SetPropertyValue("MapType", value);
			}
		}

		[NodePropertyDefinition]
		[Category("Map options")]
		[DefaultValue(Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.Region_Enum.World)]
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

		// Shown and emitted only when Region is Country. Its enum member is turned into a code
		// string by GetCountryCode before it goes into the abstract form.
		[NodePropertyDefinition]
		[Category("Map options")]
		[DefaultValue((Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.Country_Enum)191)]
		[BaseDesignerNodeVisibleResolver("Type:Region")]
		public Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.Country_Enum Country
		{
			get
			{
				return GetPropertyValue<Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.Country_Enum>("Country");
			}
			set
			{
				SetPropertyValue("Country", value);
			}
		}

		[NodePropertyDefinition]
		[Category("Map options")]
		[DefaultValue((Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.Continent_Enum)4)]
		[BaseDesignerNodeVisibleResolver("Type:Region")]
		public Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.Continent_Enum Continent
		{
			get
			{
				return GetPropertyValue<Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.Continent_Enum>("Continent");
			}
			set
			{
				SetPropertyValue("Continent", value);
			}
		}

		// Wraps the attribute text in a single self-closing gxQueryViewer element. Every attribute
		// ends with a space, so the element closes with a space before the slash.
		public string GetWebForm(WebFormPart webFormPart)
		{
			string template = "<gxQueryViewer {0} />";

			return string.Format(template, GetUserControlProperties(webFormPart));
		}

		// Builds the attribute list for the gxQueryViewer tag. Free-text string properties are
		// escaped for use inside attribute values.
		private string GetUserControlProperties(WebFormPart webFormPart)
		{
			// Each attribute is appended as name, equals sign, quoted value and a trailing space.
			// The order of the calls only sets the attribute order, and any new attribute needs
			// the same trailing space to stay separated from the next one.
			StringBuilder props = new StringBuilder();

			// The control name comes from the id given in the ControlDef attribute, so the same
			// name is used in the tag form and in the abstract form.
			props.AppendFormat("ControlName=\"{0}\" ", GetControlNameFromId("QueryViewer"));
			props.AppendFormat("Height=\"{0}\" ", Height);
			props.AppendFormat("Width=\"{0}\" ", Width);
			props.AppendFormat("FontFamily=\"{0}\" ", FontFamily);
			props.AppendFormat("FontSize=\"{0}\" ", FontSize);
			props.AppendFormat("FontColor=\"{0}\" ", FontColor.Name);
			// SecurityElement.Escape replaces XML special characters with entities, so a title
			// containing a quote or an angle bracket cannot end the attribute early. A null title
			// is returned as null, and AppendFormat then writes an empty value.
			props.AppendFormat("XAxisTitle=\"{0}\" ", System.Security.SecurityElement.Escape(xAxisTitle));
			props.AppendFormat("YAxisTitle=\"{0}\" ", System.Security.SecurityElement.Escape(yAxisTitle));
			props.AppendFormat("AutoRefreshGroup=\"{0}\" ", System.Security.SecurityElement.Escape(AutoRefreshGroup));
			props.AppendFormat("PageSize=\"{0}\" ", PageSize);
			props.AppendFormat("ExportHeader=\"{0}\" ", System.Security.SecurityElement.Escape(ExportHeader));

			// Flags are written as the words True or False. The abstract form uses the same words,
			// so both outputs agree for every flag.
			props.AppendFormat("HideMeasuresPropertiesBox=\"{0}\" ", HideMeasuresPropertiesBox ? "True" : "False");
			props.AppendFormat("ExportToPDF=\"{0}\" ", ExportToPDF ? "True" : "False");
			props.AppendFormat("UseCache=\"{0}\" ", UseCache ? "True" : "False");
			props.AppendFormat("RememberLayout=\"{0}\" ", RememberLayout ? "True" : "False");

			props.AppendFormat("DisableExpandCollapse=\"{0}\" ", DisableExpandCollapse ? "True" : "False");

			props.AppendFormat("DisableColumnSort=\"{0}\" ", DisableColumnSort ? "True" : "False");
			props.AppendFormat("ShowValues=\"{0}\" ", ShowValues ? "True" : "False");

			props.AppendFormat("AutoResize=\"{0}\" ", AutoResize ? "True" : "False");

			props.AppendFormat("Paging=\"{0}\" ", Paging ? "True" : "False");

			props.AppendFormat("ExportToXML=\"{0}\" ", ExportToXML ? "True" : "False");
			props.AppendFormat("ExportToHTML=\"{0}\" ", ExportToHTML ? "True" : "False");
			props.AppendFormat("ExportToXLS=\"{0}\" ", ExportToXLS ? "True" : "False");
			props.AppendFormat("ExportToXLSX=\"{0}\" ", ExportToXLSX ? "True" : "False");

			props.AppendFormat("ShrinkToFit=\"{0}\" ", ShrinkToFit ? "True" : "False");

			// The reference is resolved against the web form part's model. A reference that does
			// not resolve still writes Object but writes no ObjectName.
			if (Object != null)
			{
				KBObject obj = ((KBObject)Object.GetKBObject(webFormPart.Model));
				props.AppendFormat("Object=\"{0}\" ", Object.ToString());
				if (obj != null)
				{
					props.AppendFormat("ObjectName=\"{0}\" ", obj.Name);
				}
			}

			// The "&amp;" entity is the markup-escaped "&" that marks the value as a variable
			// reference. The abstract form writes a plain "&" instead. The ids passed to
			// GetVariableNameFromId must match the VariableDef ids on the class.
			props.AppendFormat("Axes=\"&amp;{0}\" ", GetVariableNameFromId("Axes"));
			props.AppendFormat("DragAndDropData=\"&amp;{0}\" ", GetVariableNameFromId("DragAndDropData"));
			props.AppendFormat("FilterChangedData=\"&amp;{0}\" ", GetVariableNameFromId("FilterChangedData"));
			props.AppendFormat("ItemClickData=\"&amp;{0}\" ", GetVariableNameFromId("ItemClickData"));
			props.AppendFormat("ItemCollapseData=\"&amp;{0}\" ", GetVariableNameFromId("ItemCollapseData"));
			props.AppendFormat("ItemDoubleClickData=\"&amp;{0}\" ", GetVariableNameFromId("ItemDoubleClickData"));
			props.AppendFormat("ItemExpandData=\"&amp;{0}\" ", GetVariableNameFromId("ItemExpandData"));
			props.AppendFormat("Parameters=\"&amp;{0}\" ", GetVariableNameFromId("Parameters"));

			// AllowChangeAxesOrder is written after the variable bindings. Attribute order carries
			// no meaning here beyond the text layout.
			props.AppendFormat("AllowChangeAxesOrder=\"{0}\" ", AllowChangeAxesOrder ? "True" : "False");

			// The ExportHeaderSize property is written under the name ExportHeaderHeight, and the
			// abstract form uses the same name.
			props.AppendFormat("ExportHeaderHeight=\"{0}\" ", ExportHeaderSize);
			// XAxisLabels is written as its enum member name, without any mapping table.
			props.AppendFormat("XAxisLabels=\"{0}\" ", XAxisLabels.ToString());

			// The tag form uses readable chart names with spaces; for example, StackedColumn3D
			// becomes Stacked column 3D. The combined types carry an escaped ampersand. There is
			// no default branch, so a value that is not listed emits no ChartType attribute.
			switch (ChartType)
			{
				case ChartTypeEnum.ColumnLine:
					props.Append("ChartType=\"Column &amp; Line\" ");
					break;
				case ChartTypeEnum.Line:
					props.Append("ChartType=\"Line\" ");
					break;
				case ChartTypeEnum.StackedColumn3D:
					props.Append("ChartType=\"Stacked column 3D\" ");
					break;
				case ChartTypeEnum.Column3D:
					props.Append("ChartType=\"Column 3D\" ");
					break;
				case ChartTypeEnum.Column:
					props.Append("ChartType=\"Column\" ");
					break;
				case ChartTypeEnum.Column3DLine:
					props.Append("ChartType=\"Column 3D &amp; Line\" ");
					break;
				case ChartTypeEnum.Doughnut:
					props.Append("ChartType=\"Doughnut\" ");
					break;
				case ChartTypeEnum.StackedBar:
					props.Append("ChartType=\"Stacked bar\" ");
					break;
				case ChartTypeEnum.StackedArea:
					props.Append("ChartType=\"Stacked area\" ");
					break;
				case ChartTypeEnum.Funnel:
					props.Append("ChartType=\"Funnel\" ");
					break;
				case ChartTypeEnum.Timeline:
					props.Append("ChartType=\"Timeline\" ");
					break;
				case ChartTypeEnum.Area:
					props.Append("ChartType=\"Area\" ");
					break;
				case ChartTypeEnum.StackedColumn:
					props.Append("ChartType=\"Stacked column\" ");
					break;
				case ChartTypeEnum.Bar:
					props.Append("ChartType=\"Bar\" ");
					break;
				case ChartTypeEnum.Pie3D:
					props.Append("ChartType=\"Pie3D\" ");
					break;
				case ChartTypeEnum.Pie:
					props.Append("ChartType=\"Pie\" ");
					break;
			}

			// The selector choice is written under ShowAxesSelectors as display text. For example,
			// OnlyFunctionTypeSelector becomes Indicators only and BothSelectors becomes All.
			switch (AxesSelectors)
			{
				case AxesSelectorsEnum.NoneSelector:
					props.Append("ShowAxesSelectors=\"None\" ");
					break;
				case AxesSelectorsEnum.OnlyValuesSelector:
					props.Append("ShowAxesSelectors=\"Values only\" ");
					break;
				case AxesSelectorsEnum.OnlyFunctionTypeSelector:
					props.Append("ShowAxesSelectors=\"Indicators only\" ");
					break;
				case AxesSelectorsEnum.BothSelectors:
					props.Append("ShowAxesSelectors=\"All\" ");
					break;
			}

			// Only ColumnsArea and RowsArea produce ShowDataLabelsIn; any other value of
			// ShowDataLabels writes nothing.
			switch (ShowDataLabels)
			{
				case ShowDataLabelsEnum.ColumnsArea:
					props.Append("ShowDataLabelsIn=\"Columns\" ");
					break;
				case ShowDataLabelsEnum.RowsArea:
					props.Append("ShowDataLabelsIn=\"Rows\" ");
					break;
			}

			// Type is written by member name. The map options that go with a Map type are not part
			// of this attribute list.
			props.AppendFormat("Type=\"{0}\" ", Type.ToString());

			// These use the HTML helper, so AdobeFlashPlayer is written as AdobeFlashPlayer and
			// every other choice becomes JavaScript.
			props.AppendFormat("PreferredRendererForQueryViewerCharts=\"{0}\" ", GetValueForQueryRenderEnumHTML(PreferredRendererForQueryViewerCharts));
			props.AppendFormat("PreferredRendererForQueryViewerPivotsAndTables=\"{0}\" ", GetValueForQueryRenderEnumHTML(PreferredRendererForQueryViewerPivotsAndTables));

			return props.ToString();
		}
		// Passes the property dictionary to WebLayoutHelper.UserControl with the same control name
		// as the tag form and the control type QueryViewer. The model comes from FormDesignerPart,
		// while the webFormPart argument is used only to resolve Object.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			Dictionary<string, object> properties = GetQueryPropertiesAbstract(webFormPart);

			return WebLayoutHelper.UserControl(FormDesignerPart.Model, GetControlNameFromId("QueryViewer"), "QueryViewer", properties);
		}

		private Dictionary<string, object> GetQueryPropertiesAbstract(WebFormPart webFormPart)
		{
			// Dictionary.Add throws on a repeated key, so each name may be added only once per
			// call. Each switch below breaks after its case, so ChartType, ShowAxesSelectors and
			// ShowDataLabelsIn are added at most once.
			Dictionary<string, object> properties = new Dictionary<string, object>();

			properties.Add("Height", Height);
			properties.Add("Width", Width);
			properties.Add("FontFamily", FontFamily);
			properties.Add("FontSize", FontSize);
			properties.Add("FontColor", FontColor.Name);

			// Unlike the tag form, empty axis titles and an empty AutoRefreshGroup are omitted
			// here. ExportHeader below is always added, even when it is empty or null. Values in
			// this dictionary are not passed through SecurityElement.Escape.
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
				KBObject obj = ((KBObject)Object.GetKBObject(webFormPart.Model));
				properties.Add("Object", Object.ToString());
			    if (obj != null)
			    {
                    properties.Add("ObjectName", obj.Name);
			    }
			}
			
			// Variable bindings are written as a plain ampersand followed by the generated
			// variable name, which comes from the matching VariableDef pattern such as
			// {InternalName}_Axes.
			properties.Add("Axes", string.Format("&{0}", GetVariableNameFromId("Axes")));
			properties.Add("DragAndDropData", string.Format("&{0}", GetVariableNameFromId("DragAndDropData")));
			properties.Add("FilterChangedData", string.Format("&{0}", GetVariableNameFromId("FilterChangedData")));
			properties.Add("ItemClickData", string.Format("&{0}", GetVariableNameFromId("ItemClickData")));
			properties.Add("ItemCollapseData", string.Format("&{0}", GetVariableNameFromId("ItemCollapseData")));
			properties.Add("ItemDoubleClickData", string.Format("&{0}", GetVariableNameFromId("ItemDoubleClickData")));
			properties.Add("ItemExpandData", string.Format("&{0}", GetVariableNameFromId("ItemExpandData")));
			properties.Add("Parameters", string.Format("&{0}", GetVariableNameFromId("Parameters")));
			// The abstract renderer values are lower-case tokens: flash for AdobeFlashPlayer and
			// htmlandjs for anything else.
			properties.Add("PreferredRendererForQueryViewerCharts", GetValueForQueryRenderEnumAbstract(PreferredRendererForQueryViewerCharts));
			properties.Add("PreferredRendererForQueryViewerPivotsAndTables", GetValueForQueryRenderEnumAbstract(PreferredRendererForQueryViewerPivotsAndTables));
			properties.Add("XAxisLabels", XAxisLabels.ToString());

			// Here chart types are passed as identifier-like names without spaces; for example,
			// StackedColumn3D stays StackedColumn3D. There is no default branch, so an unlisted
			// value adds no ChartType key.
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
					// Unlike the other abstract chart types, the two combined types are passed as
					// display text with the ampersand already written as the "&amp;" entity.
					properties.Add("ChartType", "Column &amp; Line");
					break;
				case ChartTypeEnum.Column3DLine:
					properties.Add("ChartType", "Column 3D &amp; Line");
					break;
			}

			// The abstract form passes the enum member names themselves, while the tag form uses
			// display text such as Values only.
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

			// Map options are added only for a Map viewer. In that case Region is always included,
			// followed by at most one of Continent or Country: Continent when Region is Continent,
			// Country when Region is Country, and neither for any other region such as World.
			if (Type == TypeEnum.Map)
			{
				properties.Add("MapType", MapType.ToString());

				properties.Add("Region", Region.ToString());
				if (Region == Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.Region_Enum.Continent)
				{
					properties.Add("Continent", Continent.ToString());
				}
				else if (Region == Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.Region_Enum.Country)
				{
					// Country is passed as the code string from GetCountryCode rather than as the
					// enum member name. If no code is found, the stored value is null.
					properties.Add("Country", GetCountryCode(Country));
				}
			}

			return properties;
		}

		// Looks for a public const field of Country_Values whose name equals the enum member's
		// name and returns its string value with every occurrence of id_ removed. For example, a
		// constant valued id_AB gives AB. IsLiteral without IsInitOnly keeps only compile-time
		// constants. No match gives null, which the null-conditional Replace passes through. A
		// matching constant that is not a string makes Cast throw.
		private string GetCountryCode(Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.Country_Enum countryEnum)
		{
			string retVal = typeof(Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.Country_Values)
							.GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static)
							.Where(x => x.IsLiteral && !x.IsInitOnly && x.Name == countryEnum.ToString()).Select(x => x.GetValue(null)).Cast<string>().FirstOrDefault();

			return retVal?.Replace("id_", "");
		}

		// Maps a renderer choice for the abstract form. Only AdobeFlashPlayer is singled out, and
		// any other value falls through to htmlandjs.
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

		// Maps a renderer choice for the tag form. AdobeFlashPlayer keeps its name, and any other
		// value becomes JavaScript.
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

		#region IVariablesGenerator Members
		// Supplies the data types for the ten variables declared on the class. Each FormVariable
		// id must match a VariableDef id so that the generated names line up with those the form
		// generators reference. The method is an iterator, so nothing runs until the result is
		// enumerated. It expects the part's object to be a WebPanel; for anything else formDef is
		// null and the first step throws a NullReferenceException.
		IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varParts)
		{
			Jalnora.Genexus.Common.Objects.WebPanel formDef = varParts.KBObject as Jalnora.Genexus.Common.Objects.WebPanel;

			// Each variable is created in the panel's variable collection and typed by parsing a
			// type name against the model. Each one is yielded right after it is typed, so a
			// caller that stops early gets only the variables created so far.
			Variable varDragAndDropData = new Variable(formDef.Variables);
			DataType.ParseInto(formDef.Model, "QueryViewerDragAndDropData", varDragAndDropData);

			yield return new FormVariable(varDragAndDropData, "DragAndDropData");

			Variable varItemExpandData = new Variable(formDef.Variables);
			DataType.ParseInto(formDef.Model, "QueryViewerItemExpandData", varItemExpandData);

			yield return new FormVariable(varItemExpandData, "ItemExpandData");

			Variable varItemCollapseData = new Variable(formDef.Variables);
			DataType.ParseInto(formDef.Model, "QueryViewerItemCollapseData", varItemCollapseData);

			yield return new FormVariable(varItemCollapseData, "ItemCollapseData");

			Variable varFilterChangedData = new Variable(formDef.Variables);
			DataType.ParseInto(formDef.Model, "QueryViewerFilterChangedData", varFilterChangedData);

			yield return new FormVariable(varFilterChangedData, "FilterChangedData");

			Variable varItemClickData = new Variable(formDef.Variables);
			DataType.ParseInto(formDef.Model, "QueryViewerItemClickData", varItemClickData);

			yield return new FormVariable(varItemClickData, "ItemClickData");

			Variable varItemDoubleClickData = new Variable(formDef.Variables);
			DataType.ParseInto(formDef.Model, "QueryViewerItemDoubleClickData", varItemDoubleClickData);

			yield return new FormVariable(varItemDoubleClickData, "ItemDoubleClickData");

			Variable varAxes = new Variable(formDef.Variables);
			DataType.ParseInto(formDef.Model, "QueryViewerAxes", varAxes);

			yield return new FormVariable(varAxes, "Axes");

			// The dotted names for Axis and Parameter refer to a member of QueryViewerAxes and
			// QueryViewerParameters. Neither variable is bound to a control property in either
			// form.
			Variable varAxis = new Variable(formDef.Variables);
			DataType.ParseInto(formDef.Model, "QueryViewerAxes.Axis", varAxis);

			yield return new FormVariable(varAxis, "Axis");

			Variable varParameters = new Variable(formDef.Variables);
			DataType.ParseInto(formDef.Model, "QueryViewerParameters", varParameters);

			yield return new FormVariable(varParameters, "Parameters");

			Variable varParameter = new Variable(formDef.Variables);
			DataType.ParseInto(formDef.Model, "QueryViewerParameters.Parameter", varParameter);

			yield return new FormVariable(varParameter, "Parameter");
		}
		#endregion

		#region INodeIsVisibleProperty Members

		// Hides properties that do not apply to the current output. MapType and Region need Type
		// to be Map, and Country and Continent also need the matching Region. For example, Type
		// Map with Region Continent shows Continent but hides Country. Any property not listed is
		// always visible.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "MapType":
				case "Region":
					return Type == TypeEnum.Map;

				case "Country":
					return Type == TypeEnum.Map &&
						   Region == Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.Region_Enum.Country;

				case "Continent":
					return Type == TypeEnum.Map &&
						   Region == Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.Region_Enum.Continent;

				// ChartType reads Type from the supplied property bag instead of this node's Type
				// property. It is shown for every type except Table, PivotTable and Map.
				case "ChartType":
					return propertyBag.GetPropertyValue<TypeEnum>("Type") != TypeEnum.Table &&
						   propertyBag.GetPropertyValue<TypeEnum>("Type") != TypeEnum.PivotTable &&
						   propertyBag.GetPropertyValue<TypeEnum>("Type") != TypeEnum.Map;

				default:
					return true;
			}
		}

		#endregion
		// Returns a fixed help page id for this node type.
		public override int GetHelpPageId()
		{
			return 20183;
		}
	}
}
