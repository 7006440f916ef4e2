/*
 * Describes a query viewer element in a web panel designer and turns its settings into web panel
 * output. Each setting lives in the base node's property bag under a string key, read and written
 * by the typed properties below; IsVisibleProperty reads the "Type" key from a bag by that name,
 * so the keys and property names must stay in step. Two output paths read the same settings.
 * GetWebForm builds a single gxQueryViewer tag with the values as attributes, and
 * GetAbstractWebForm passes a name-to-value dictionary to WebLayoutHelper.UserControl.
 * GetVariables supplies typed variables for the ids declared in the class attributes, and both
 * outputs refer to those variables by the same ids.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.Controls;
using Artech.Architecture.UI.Framework.Selectors;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.ObjectSets;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structures;
using Artech.Common.Properties;
using Artech.Core.UI.Framework.Controls;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Types;
using Artech.GXplorer.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Data.Loaders;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using System.Drawing;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.SDT.Structures;
using Artech.Architecture.Common.References.Items;
using Jalnora.SELDAZO.Commands.References;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Compatibility;
using Jalnora.SELDAZO.ObjectDesigner.OD.ObjectDesignerProperties;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.OD.ObjectDesignerPropertiesDefinition;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Utils;
using LanviRa.Resources;
using Artech.Genexus.Common.References.Items;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common.Controls;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each VariableDef pairs an id with a name template that puts the node's InternalName before a
	// fixed suffix, as in "{InternalName}_Axes". GetVariables yields one variable for each of
	// these ten ids. The output methods look up eight of them by the same id strings, all but Axis
	// and Parameter. An id that is added or renamed here must change in those places too. The
	// ControlDef id "QueryViewer" is the one passed to GetControlNameFromId.
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly")]
	[NodeDefinitionAttribute("QueryViewer", false, "LanviRa.Resources.Icons, QueryViewer", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	[VariableDef("Axes", VariableVisibilityType_Enum.Private, "{InternalName}_Axes", false)]
	[VariableDef("Parameters", VariableVisibilityType_Enum.Private, "{InternalName}_Parameters", false)]
	[VariableDef("Axis", VariableVisibilityType_Enum.Private, "{InternalName}_Axis", false)]
	[VariableDef("Parameter", VariableVisibilityType_Enum.Private, "{InternalName}_Parameter", false)]
	[VariableDef("FilterChangedData", VariableVisibilityType_Enum.Private, "{InternalName}_FilterChangedData", false)]
	[VariableDef("ItemCollapseData", VariableVisibilityType_Enum.Private, "{InternalName}_ItemCollapseData", false)]
	[VariableDef("ItemDoubleClickData", VariableVisibilityType_Enum.Private, "{InternalName}_ItemDoubleClickData", false)]
	[VariableDef("ItemClickData", VariableVisibilityType_Enum.Private, "{InternalName}_ItemClickData", false)]
	[ControlDef("QueryViewer", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Local, "QueryViewer_{InternalName}", false)]
	[VariableDef("DragAndDropData", VariableVisibilityType_Enum.Private, "{InternalName}_DragAndDropData", false)]
	[VariableDef("ItemExpandData", VariableVisibilityType_Enum.Private, "{InternalName}_ItemExpandData", false)]
	public partial class QueryViewerNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, INodeIsVisibleProperty
	{
		// Shows the InternalName as the caption once it is set. While it is null or empty the base
		// caption is used instead, so a new, unnamed node still has a label.
		public override string InternalCaption
		{
			get
			{
				return (string.IsNullOrEmpty(InternalName) ? base.InternalCaption : this.InternalName);
			}
		}

		[NodePropertyDefinitionAttribute()]
		[DefaultValue("")]
		[Category("General")]
		public string AutoRefreshGroup
		{
			// Every accessor in this class reads or writes the base node's property bag under a
			// string key equal to the property's own name.
			get
			{
				// Written as it is into the tag, even when empty. The abstract dictionary only
				// gets this key when the value is non-empty, so the default empty string adds no
				// entry there.
				return base.GetPropertyValue<string>("AutoRefreshGroup");
			}
			set
			{
				base.SetPropertyValue("AutoRefreshGroup", value);
			}
		}

		// Reference to the query object the viewer shows; the settings attribute limits it to
		// QueryObject. When it is null, neither output emits Object or ObjectName. When it is set,
		// both outputs resolve it against the web form part's model and read the resolved object's
		// Name.
		[NodePropertyDefinitionAttribute()]
		[KBObjectReferenceSettings(typeof(QueryObject))]
		[DefaultValue("")]
		[Category("Data Bindings")]
		public KBObjectReference Object
		{
			get
			{
				return base.GetPropertyValue<KBObjectReference>("Object");
			}
			set
			{
				base.SetPropertyValue("Object", value);
			}
		}

		[NodePropertyDefinitionAttribute()]
		[DefaultValue("false")]
		[Category("Data Bindings")]
		public bool UseCache
		{
			get
			{
				return base.GetPropertyValue<bool>("UseCache");
			}
			set
			{
				base.SetPropertyValue("UseCache", value);
			}
		}

		[NodePropertyDefinitionAttribute()]
		[DefaultValue("false")]
		[Category("Appearance")]
		public bool ShrinkToFit
		{
			get
			{
				return base.GetPropertyValue<bool>("ShrinkToFit");
			}
			set
			{
				base.SetPropertyValue("ShrinkToFit", value);
			}
		}

		[NodePropertyDefinitionAttribute()]
		[DefaultValue("false")]
		[Category("Appearance")]
		public bool AutoResize
		{
			get
			{
				return base.GetPropertyValue<bool>("AutoResize");
			}
			set
			{
				base.SetPropertyValue("AutoResize", value);
			}
		}

		// A string checked by MeasureValidResolver rather than a number. Its text, like Height's,
		// is copied unchanged into both outputs.
		[NodePropertyDefinitionAttribute(ValidResolverType = typeof(MeasureValidResolver))]
		[DefaultValue("580")]
		[Category("Appearance")]
		public string Width
		{
			get
			{
				return base.GetPropertyValue<string>("Width");
			}
			set
			{
				base.SetPropertyValue("Width", value);
			}
		}

		[NodePropertyDefinitionAttribute(ValidResolverType = typeof(MeasureValidResolver))]
		[DefaultValue("470")]
		[Category("Appearance")]
		public string Height
		{
			get
			{
				return base.GetPropertyValue<string>("Height");
			}
			set
			{
				base.SetPropertyValue("Height", value);
			}
		}

		[NodePropertyDefinitionAttribute()]
		[DefaultValue("false")]
		[Category("Appearance")]
		public bool HideMeasuresPropertiesBox
		{
			get
			{
				return base.GetPropertyValue<bool>("HideMeasuresPropertiesBox");
			}
			set
			{
				base.SetPropertyValue("HideMeasuresPropertiesBox", value);
			}
		}

		// Has no DefaultValue attribute. Both outputs translate its four handled values into text,
		// and any value outside those cases adds no ShowAxesSelectors entry.
		[NodePropertyDefinitionAttribute()]
		[Category("Appearance")]
		public AxesSelectorsEnum AxesSelectors
		{
			get
			{
				return base.GetPropertyValue<AxesSelectorsEnum>("AxesSelectors");
			}
			set
			{
				base.SetPropertyValue("AxesSelectors", value);
			}
		}

		[NodePropertyDefinitionAttribute()]
		[DefaultValue("false")]
		[Category("Appearance")]
		public bool DisableExpandCollapse
		{
			get
			{
				return base.GetPropertyValue<bool>("DisableExpandCollapse");
			}
			set
			{
				base.SetPropertyValue("DisableExpandCollapse", value);
			}
		}

		[NodePropertyDefinitionAttribute()]
		[DefaultValue("false")]
		[Category("Appearance")]
		public bool AllowChangeAxesOrder
		{
			get
			{
				return base.GetPropertyValue<bool>("AllowChangeAxesOrder");
			}
			set
			{
				base.SetPropertyValue("AllowChangeAxesOrder", value);
			}
		}

		[NodePropertyDefinitionAttribute()]
		[DefaultValue("false")]
		[Category("Appearance")]
		public bool DisableColumnSort
		{
			get
			{
				return base.GetPropertyValue<bool>("DisableColumnSort");
			}
			set
			{
				base.SetPropertyValue("DisableColumnSort", value);
			}
		}

		[DefaultValue("Verdana")]
		[NodePropertyDefinitionAttribute()]
		[Category("Appearance/Font")]
		public string FontFamily
		{
			get
			{
				return base.GetPropertyValue<string>("FontFamily");
			}
			set
			{
				base.SetPropertyValue("FontFamily", value);
			}
		}

		[NodePropertyDefinitionAttribute(ValidResolverType = typeof(MeasureValidResolver))]
		[DefaultValue("11")]
		[Category("Appearance/Font")]
		public string FontSize
		{
			get
			{
				return base.GetPropertyValue<string>("FontSize");
			}
			set
			{
				base.SetPropertyValue("FontSize", value);
			}
		}

		// Emitted through Color.Name, which gives a known name such as Black for named colors and
		// an ARGB hex string for colors without a name.
		[DefaultValue("Black")]
		[NodePropertyDefinitionAttribute()]
		[Category("Appearance/Font")]
		public Color FontColor
		{
			get
			{
				return base.GetPropertyValue<Color>("FontColor");
			}
			set
			{
				base.SetPropertyValue("FontColor", value);
			}
		}

		[NodePropertyDefinitionAttribute()]
		[DefaultValue("")]
		[Category("Export")]
		public string ExportHeader
		{
			get
			{
				return base.GetPropertyValue<string>("ExportHeader");
			}
			set
			{
				base.SetPropertyValue("ExportHeader", value);
			}
		}

		// Emitted under the name ExportHeaderHeight in both outputs, not under its own name.
		[NodePropertyDefinitionAttribute(ValidResolverType = typeof(MeasureValidResolver))]
		[DefaultValue("0")]
		[Category("Export")]
		public string ExportHeaderSize
		{
			get
			{
				return base.GetPropertyValue<string>("ExportHeaderSize");
			}
			set
			{
				base.SetPropertyValue("ExportHeaderSize", value);
			}
		}

		// The five ExportTo flags default to true, and each is written as True or False in both
		// outputs.
		[NodePropertyDefinitionAttribute()]
		[DefaultValue(true)]
		[Category("Export")]
		public bool ExportToXML
		{
			get
			{
				return base.GetPropertyValue<bool>("ExportToXML");
			}
			set
			{
				base.SetPropertyValue("ExportToXML", value);
			}
		}

		[NodePropertyDefinitionAttribute()]
		[DefaultValue(true)]
		[Category("Export")]
		public bool ExportToHTML
		{
			get
			{
				return base.GetPropertyValue<bool>("ExportToHTML");
			}
			set
			{
				base.SetPropertyValue("ExportToHTML", value);
			}
		}

		[NodePropertyDefinitionAttribute()]
		[DefaultValue(true)]
		[Category("Export")]
		public bool ExportToXLS
		{
			get
			{
				return base.GetPropertyValue<bool>("ExportToXLS");
			}
			set
			{
				base.SetPropertyValue("ExportToXLS", value);
			}
		}

		[NodePropertyDefinitionAttribute()]
		[DefaultValue(true)]
		[Category("Export")]
		public bool ExportToXLSX
		{
			get
			{
				return base.GetPropertyValue<bool>("ExportToXLSX");
			}
			set
			{
				base.SetPropertyValue("ExportToXLSX", value);
			}
		}

		[NodePropertyDefinitionAttribute()]
		[DefaultValue(true)]
		[Category("Export")]
		public bool ExportToPDF
		{
			get
			{
				return base.GetPropertyValue<bool>("ExportToPDF");
			}
			set
			{
				base.SetPropertyValue("ExportToPDF", value);
			}
		}

		// Chooses the output kind. Its enum member name is written as Type in both outputs. It
		// also drives IsVisibleProperty and decides whether the abstract form emits the map
		// options.
		[NodePropertyDefinitionAttribute()]
		[Category("Output")]
		public QueryViewerNode.TypeEnum Type
		{
			get
			{
				return base.GetPropertyValue<QueryViewerNode.TypeEnum>("Type");
			}
			set
			{
				base.SetPropertyValue("Type", value);
			}
		}

		// The visibility attribute names Type, and IsVisibleProperty hides this property for
		// PivotTable, Table and Map. Both outputs still write a chart type for any Type, provided
		// the value is one of the sixteen handled cases.
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange:Type")]
		[NodePropertyDefinitionAttribute()]
		[Category("Output")]
		public QueryViewerNode.ChartTypeEnum ChartType
		{
			get
			{
				return base.GetPropertyValue<QueryViewerNode.ChartTypeEnum>("ChartType");
			}
			set
			{
				base.SetPropertyValue("ChartType", value);
			}
		}

		// The property name starts in lower case, but both outputs write the key as XAxisTitle.
		// The abstract form leaves it out when it is empty.
		[NodePropertyDefinitionAttribute()]
		[Category("Output")]
		public string xAxisTitle
		{
			get
			{
				return base.GetPropertyValue<string>("xAxisTitle");
			}
			set
			{
				base.SetPropertyValue("xAxisTitle", value);
			}
		}

		[NodePropertyDefinitionAttribute()]
		[Category("Output")]
		public string yAxisTitle
		{
			get
			{
				return base.GetPropertyValue<string>("yAxisTitle");
			}
			set
			{
				base.SetPropertyValue("yAxisTitle", value);
			}
		}

		// Mapped by two helpers. AdobeFlashPlayer becomes "flash" in the abstract form and
		// "AdobeFlashPlayer" in the tag; any other value becomes "htmlandjs" or "JavaScript".
		[NodePropertyDefinitionAttribute()]
		[Category("Output")]
		public QueryViewerNode.QueryRenderEnum PreferredRendererForQueryViewerCharts
		{
			get
			{
				return base.GetPropertyValue<QueryViewerNode.QueryRenderEnum>("PreferredRendererForQueryViewerCharts");
			}
			set
			{
				base.SetPropertyValue("PreferredRendererForQueryViewerCharts", value);
			}
		}

		[NodePropertyDefinitionAttribute()]
		[Category("Output")]
		public QueryViewerNode.QueryRenderEnum PreferredRendererForQueryViewerPivotsAndTables
		{
			get
			{
				return base.GetPropertyValue<QueryViewerNode.QueryRenderEnum>("PreferredRendererForQueryViewerPivotsAndTables");
			}
			set
			{
				base.SetPropertyValue("PreferredRendererForQueryViewerPivotsAndTables", value);
			}
		}

		[NodePropertyDefinitionAttribute()]
		[DefaultValue(true)]
		[Category("Output")]
		public bool Paging
		{
			get
			{
				return base.GetPropertyValue<bool>("Paging");
			}
			set
			{
				base.SetPropertyValue("Paging", value);
			}
		}

		// A string with a MeasureValidResolver check. It is written to both outputs whether Paging
		// is on or off.
		[DefaultValue("10")]
		[NodePropertyDefinitionAttribute(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Output")]
		public string PageSize
		{
			get
			{
				return base.GetPropertyValue<string>("PageSize");
			}
			set
			{
				base.SetPropertyValue("PageSize", value);
			}
		}

		[NodePropertyDefinitionAttribute()]
		[Category("Output")]
		public QueryViewerNode.XAxisLabelsEnum XAxisLabels
		{
			get
			{
				return base.GetPropertyValue<QueryViewerNode.XAxisLabelsEnum>("XAxisLabels");
			}
			set
			{
				base.SetPropertyValue("XAxisLabels", value);
			}
		}

		[NodePropertyDefinitionAttribute()]
		[Category("Output")]
		[DefaultValue(true)]
		public bool ShowValues
		{
			get
			{
				return base.GetPropertyValue<bool>("ShowValues");
			}
			set
			{
				base.SetPropertyValue("ShowValues", value);
			}
		}

		// Only ColumnsArea and RowsArea produce a ShowDataLabelsIn entry, as Columns or Rows. Any
		// other value leaves that entry out of both outputs.
		[NodePropertyDefinitionAttribute()]
		[Category("Output")]
		public QueryViewerNode.ShowDataLabelsEnum ShowDataLabels
		{
			get
			{
				return base.GetPropertyValue<QueryViewerNode.ShowDataLabelsEnum>("ShowDataLabels");
			}
			set
			{
				base.SetPropertyValue("ShowDataLabels", value);
			}
		}

		[NodePropertyDefinitionAttribute()]
		[Category("State management")]
		[DefaultValue(true)]
		public bool RememberLayout
		{
			get
			{
				return base.GetPropertyValue<bool>("RememberLayout");
			}
			set
			{
				base.SetPropertyValue("RememberLayout", value);
			}
		}

		// Map options are emitted only by the abstract form, and only when Type is Map. The tag
		// string from GetWebForm carries none of them.
		[NodePropertyDefinitionAttribute()]
		[BaseDesignerNodeVisibleResolverAttribute("Type")]
		[DefaultValue(Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.MapType_Enum.GlobalMap)]
		[Category("Map options")]
		public Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.MapType_Enum MapType
		{
			get
			{
				return base.GetPropertyValue<Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.MapType_Enum>("MapType");
			}
			set
			{
				base.SetPropertyValue("MapType", value);
			}
		}

		[BaseDesignerNodeVisibleResolverAttribute("Type")]
		[NodePropertyDefinitionAttribute()]
		[DefaultValue(Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.Region_Enum.World)]
		[Category("Map options")]
		public Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.Region_Enum Region
		{
			get
			{
				return base.GetPropertyValue<Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.Region_Enum>("Region");
			}
			set
			{
				base.SetPropertyValue("Region", value);
			}
		}

		// Emitted only when Type is Map and Region is Country. It is written as the code returned
		// by GetCountryCode, not as the enum name.
		[BaseDesignerNodeVisibleResolverAttribute("Type:Region")]
		[NodePropertyDefinitionAttribute()]
		[DefaultValue(Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.Country_Enum.Portugal)]
		[Category("Map options")]
		public Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.Country_Enum Country
		{
			get
			{
				return base.GetPropertyValue<Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.Country_Enum>("Country");
			}
			set
			{
				base.SetPropertyValue("Country", value);
			}
		}

		// Emitted by its enum name when Type is Map and Region is Continent. With any other region
		// only MapType and Region are written, plus Country when the region is Country.
		[BaseDesignerNodeVisibleResolverAttribute("Type:Region")]
		[NodePropertyDefinitionAttribute()]
		[DefaultValue(Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.Continent_Enum.Europe)]
		[Category("Map options")]
		public Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.Continent_Enum Continent
		{
			get
			{
				return base.GetPropertyValue<Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.Continent_Enum>("Continent");
			}
			set
			{
				base.SetPropertyValue("Continent", value);
			}
		}

		// Wraps the attribute string in a self-closing gxQueryViewer tag. Every attribute is
		// appended as name="value" followed by a space, so the result reads like <gxQueryViewer
		// ControlName="..." Height="470" ... />, with a space before the closing "/>".
		public string GetWebForm(WebFormPart webFormPart)
		{
			return string.Format("<gxQueryViewer {0} />", this.GetUserControlProperties(webFormPart));
		}

		// Builds the attribute list in a fixed order: scalar settings, then the optional object
		// reference, then the variable references, then enum settings turned into display text.
		// Booleans are spelled True or False. Unlike the abstract dictionary, empty titles and an
		// empty group name are still written as empty attributes, and no map options are written.
		private string GetUserControlProperties(WebFormPart webFormPart)
		{
			var sb = new System.Text.StringBuilder();
			// The control name is looked up by the id "QueryViewer", the same id the ControlDef
			// attribute on the class declares.
			sb.AppendFormat("ControlName=\"{0}\" ", GetControlNameFromId("QueryViewer"));
			sb.AppendFormat("Height=\"{0}\" ", this.Height);
			sb.AppendFormat("Width=\"{0}\" ", this.Width);
			sb.AppendFormat("FontFamily=\"{0}\" ", this.FontFamily);
			sb.AppendFormat("FontSize=\"{0}\" ", this.FontSize);
			sb.AppendFormat("FontColor=\"{0}\" ", this.FontColor.Name);
			sb.AppendFormat("XAxisTitle=\"{0}\" ", this.xAxisTitle);
			sb.AppendFormat("YAxisTitle=\"{0}\" ", this.yAxisTitle);
			sb.AppendFormat("AutoRefreshGroup=\"{0}\" ", this.AutoRefreshGroup);
			sb.AppendFormat("PageSize=\"{0}\" ", this.PageSize);
			sb.AppendFormat("ExportHeader=\"{0}\" ", this.ExportHeader);
			sb.AppendFormat("HideMeasuresPropertiesBox=\"{0}\" ", this.HideMeasuresPropertiesBox ? "True" : "False");
			sb.AppendFormat("ExportToPDF=\"{0}\" ", this.ExportToPDF ? "True" : "False");
			{
				sb.AppendFormat("UseCache=\"{0}\" ", this.UseCache ? "True" : "False");
				sb.AppendFormat("RememberLayout=\"{0}\" ", this.RememberLayout ? "True" : "False");
				sb.AppendFormat("DisableExpandCollapse=\"{0}\" ", this.DisableExpandCollapse ? "True" : "False");
				sb.AppendFormat("DisableColumnSort=\"{0}\" ", this.DisableColumnSort ? "True" : "False");
				sb.AppendFormat("ShowValues=\"{0}\" ", this.ShowValues ? "True" : "False");
				sb.AppendFormat("AutoResize=\"{0}\" ", this.AutoResize ? "True" : "False");
				sb.AppendFormat("Paging=\"{0}\" ", this.Paging ? "True" : "False");
				sb.AppendFormat("ExportToXML=\"{0}\" ", this.ExportToXML ? "True" : "False");
				sb.AppendFormat("ExportToHTML=\"{0}\" ", this.ExportToHTML ? "True" : "False");
				sb.AppendFormat("ExportToXLS=\"{0}\" ", this.ExportToXLS ? "True" : "False");
				sb.AppendFormat("ExportToXLSX=\"{0}\" ", this.ExportToXLSX ? "True" : "False");
				sb.AppendFormat("ShrinkToFit=\"{0}\" ", this.ShrinkToFit ? "True" : "False");
			}
			// With a reference set, the object is resolved in the web form part's model and its
			// Name is read directly from the result. The reference therefore has to resolve to an
			// object in that model.
			if (this.Object != null)
			{
				KBObject queryObject = this.Object.GetKBObject(webFormPart.Model);
				sb.AppendFormat("Object=\"{0}\" ", this.Object.ToString());
				sb.AppendFormat("ObjectName=\"{0}\" ", queryObject.Name);
			}
			// The event and state attributes point at the node's private variables. "&amp;" is the
			// escaped "&" that marks a variable reference inside the markup, so Axes becomes "&"
			// plus the variable named from "{InternalName}_Axes".
			sb.AppendFormat("Axes=\"&amp;{0}\" ", this.GetVariableNameFromId("Axes"));
			sb.AppendFormat("DragAndDropData=\"&amp;{0}\" ", this.GetVariableNameFromId("DragAndDropData"));
			sb.AppendFormat("FilterChangedData=\"&amp;{0}\" ", this.GetVariableNameFromId("FilterChangedData"));
			sb.AppendFormat("ItemClickData=\"&amp;{0}\" ", this.GetVariableNameFromId("ItemClickData"));
			sb.AppendFormat("ItemCollapseData=\"&amp;{0}\" ", this.GetVariableNameFromId("ItemCollapseData"));
			sb.AppendFormat("ItemDoubleClickData=\"&amp;{0}\" ", this.GetVariableNameFromId("ItemDoubleClickData"));
			sb.AppendFormat("ItemExpandData=\"&amp;{0}\" ", this.GetVariableNameFromId("ItemExpandData"));
			sb.AppendFormat("Parameters=\"&amp;{0}\" ", this.GetVariableNameFromId("Parameters"));
			sb.AppendFormat("AllowChangeAxesOrder=\"{0}\" ", this.AllowChangeAxesOrder ? "True" : "False");
			sb.AppendFormat("ExportHeaderHeight=\"{0}\" ", this.ExportHeaderSize);
			// Written by enum member name through ToString, so renaming a member of
			// XAxisLabelsEnum changes the emitted text.
			sb.AppendFormat("XAxisLabels=\"{0}\" ", this.XAxisLabels.ToString());
			// Maps each chart type to the display text used in the tag, with spaces; for example,
			// StackedColumn3D becomes "Stacked column 3D". A value outside these cases writes no
			// ChartType attribute. The abstract form maps the same values to names without spaces.
			switch (this.ChartType)
			{
				case QueryViewerNode.ChartTypeEnum.Column:
					sb.AppendFormat("ChartType=\"Column\" ");
					break;
				case QueryViewerNode.ChartTypeEnum.Column3D:
					sb.AppendFormat("ChartType=\"Column 3D\" ");
					break;
				case QueryViewerNode.ChartTypeEnum.StackedColumn:
					sb.AppendFormat("ChartType=\"Stacked column\" ");
					break;
				case QueryViewerNode.ChartTypeEnum.StackedColumn3D:
					sb.AppendFormat("ChartType=\"Stacked column 3D\" ");
					break;
				case QueryViewerNode.ChartTypeEnum.Bar:
					sb.AppendFormat("ChartType=\"Bar\" ");
					break;
				case QueryViewerNode.ChartTypeEnum.StackedBar:
					sb.AppendFormat("ChartType=\"Stacked bar\" ");
					break;
				case QueryViewerNode.ChartTypeEnum.Area:
					sb.AppendFormat("ChartType=\"Area\" ");
					break;
				case QueryViewerNode.ChartTypeEnum.StackedArea:
					sb.AppendFormat("ChartType=\"Stacked area\" ");
					break;
				case QueryViewerNode.ChartTypeEnum.Line:
					sb.AppendFormat("ChartType=\"Line\" ");
					break;
				case QueryViewerNode.ChartTypeEnum.Timeline:
					sb.AppendFormat("ChartType=\"Timeline\" ");
					break;
				case QueryViewerNode.ChartTypeEnum.Pie:
					sb.AppendFormat("ChartType=\"Pie\" ");
					break;
				case QueryViewerNode.ChartTypeEnum.Pie3D:
					sb.AppendFormat("ChartType=\"Pie3D\" ");
					break;
				case QueryViewerNode.ChartTypeEnum.Doughnut:
					sb.AppendFormat("ChartType=\"Doughnut\" ");
					break;
				case QueryViewerNode.ChartTypeEnum.Funnel:
					sb.AppendFormat("ChartType=\"Funnel\" ");
					break;
				case QueryViewerNode.ChartTypeEnum.ColumnLine:
					// The "&" in these chart names must be escaped as "&amp;" in the tag markup.
					sb.AppendFormat("ChartType=\"Column &amp; Line\" ");
					break;
				case QueryViewerNode.ChartTypeEnum.Column3DLine:
					sb.AppendFormat("ChartType=\"Column 3D &amp; Line\" ");
					break;
			}
			// Maps the selector choice to display text, such as BothSelectors to "All" and
			// OnlyFunctionTypeSelector to "Indicators only". The abstract form passes the enum
			// member names instead.
			switch (this.AxesSelectors)
			{
				case QueryViewerNode.AxesSelectorsEnum.BothSelectors:
					sb.AppendFormat("ShowAxesSelectors=\"All\" ");
					break;
				case QueryViewerNode.AxesSelectorsEnum.OnlyValuesSelector:
					sb.AppendFormat("ShowAxesSelectors=\"Values only\" ");
					break;
				case QueryViewerNode.AxesSelectorsEnum.OnlyFunctionTypeSelector:
					sb.AppendFormat("ShowAxesSelectors=\"Indicators only\" ");
					break;
				case QueryViewerNode.AxesSelectorsEnum.NoneSelector:
					sb.AppendFormat("ShowAxesSelectors=\"None\" ");
					break;
			}
			switch (this.ShowDataLabels)
			{
				case QueryViewerNode.ShowDataLabelsEnum.ColumnsArea:
					sb.AppendFormat("ShowDataLabelsIn=\"Columns\" ");
					break;
				case QueryViewerNode.ShowDataLabelsEnum.RowsArea:
					sb.AppendFormat("ShowDataLabelsIn=\"Rows\" ");
					break;
			}
			// Type is written by enum member name, the same as in the abstract form.
			sb.AppendFormat("Type=\"{0}\" ", this.Type.ToString());
			// Both renderer settings go through the tag helper, which gives AdobeFlashPlayer or
			// JavaScript. The abstract form uses a separate helper that returns different strings.
			sb.AppendFormat("PreferredRendererForQueryViewerCharts=\"{0}\" ", GetValueForQueryRenderEnumHTML(PreferredRendererForQueryViewerCharts));
			sb.AppendFormat("PreferredRendererForQueryViewerPivotsAndTables=\"{0}\" ", GetValueForQueryRenderEnumHTML(PreferredRendererForQueryViewerPivotsAndTables));
			return sb.ToString();
		}

		// Gathers the settings into a dictionary and hands it to WebLayoutHelper.UserControl,
		// together with the control name and the type name "QueryViewer". The model passed here
		// comes from the node's FormDesignerPart, while the object lookup inside the dictionary
		// builder uses the web form part's model.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			Dictionary<string, object> queryProperties = GetQueryPropertiesAbstract(webFormPart);
			return WebLayoutHelper.UserControl(this.FormDesignerPart.Model, GetControlNameFromId("QueryViewer"), "QueryViewer", queryProperties);
		}

		// Builds one entry per setting. Dictionary.Add throws on a repeated key, so each key may
		// be added only once per call, and each switch below adds at most one entry. Optional
		// entries are left out rather than added empty: empty titles and group name, Object and
		// ObjectName without a reference, enum values with no case, and map entries unless Type is
		// Map.
		private Dictionary<string, object> GetQueryPropertiesAbstract(WebFormPart webFormPart)
		{
			Dictionary<string, object> queryProperties = new Dictionary<string, object>();
			queryProperties.Add("Height", this.Height);
			queryProperties.Add("Width", this.Width);
			queryProperties.Add("FontFamily", this.FontFamily);
			queryProperties.Add("FontSize", this.FontSize);
			queryProperties.Add("FontColor", this.FontColor.Name);
			// An empty or null title adds no key at all, whereas the tag form writes an empty
			// attribute.
			if (!string.IsNullOrEmpty(this.xAxisTitle))
			{
				queryProperties.Add("XAxisTitle", this.xAxisTitle);
			}
			if (!string.IsNullOrEmpty(this.yAxisTitle))
			{
				queryProperties.Add("YAxisTitle", this.yAxisTitle);
			}
			if (!string.IsNullOrEmpty(AutoRefreshGroup))
			{
				queryProperties.Add("AutoRefreshGroup", this.AutoRefreshGroup);
			}
			queryProperties.Add("PageSize", this.PageSize);
			queryProperties.Add("ExportHeader", this.ExportHeader);
			queryProperties.Add("HideMeasuresPropertiesBox", this.HideMeasuresPropertiesBox ? "True" : "False");
			queryProperties.Add("ExportToPDF", this.ExportToPDF ? "True" : "False");
			queryProperties.Add("UseCache", this.UseCache ? "True" : "False");
			queryProperties.Add("RememberLayout", this.RememberLayout ? "True" : "False");
			queryProperties.Add("DisableExpandCollapse", this.DisableExpandCollapse ? "True" : "False");
			queryProperties.Add("DisableColumnSort", this.DisableColumnSort ? "True" : "False");
			queryProperties.Add("ShowValues", this.ShowValues ? "True" : "False");
			queryProperties.Add("AutoResize", this.AutoResize ? "True" : "False");
			queryProperties.Add("Paging", this.Paging ? "True" : "False");
			queryProperties.Add("ExportToXML", this.ExportToXML ? "True" : "False");
			queryProperties.Add("ExportToHTML", this.ExportToHTML ? "True" : "False");
			queryProperties.Add("ExportToXLS", this.ExportToXLS ? "True" : "False");
			queryProperties.Add("ExportToXLSX", this.ExportToXLSX ? "True" : "False");
			queryProperties.Add("ShrinkToFit", this.ShrinkToFit ? "True" : "False");
			queryProperties.Add("AllowChangeAxesOrder", this.AllowChangeAxesOrder ? "True" : "False");
			queryProperties.Add("ExportHeaderHeight", this.ExportHeaderSize);
			// As in the tag form, the resolved object's Name is read without a null check, so the
			// reference has to resolve in the web form part's model.
			if (this.Object != null)
			{
				KBObject queryObject = this.Object.GetKBObject(webFormPart.Model);
				queryProperties.Add("Object", this.Object.ToString());
				queryProperties.Add("ObjectName", queryObject.Name);
			}
			// Here a variable reference is a plain "&" followed by the variable name looked up by
			// id. The tag form writes the escaped "&amp;" at this point instead.
			queryProperties.Add("Axes", string.Format("&{0}", GetVariableNameFromId("Axes")));
			queryProperties.Add("DragAndDropData", string.Format("&{0}", GetVariableNameFromId("DragAndDropData")));
			queryProperties.Add("FilterChangedData", string.Format("&{0}", GetVariableNameFromId("FilterChangedData")));
			queryProperties.Add("ItemClickData", string.Format("&{0}", GetVariableNameFromId("ItemClickData")));
			queryProperties.Add("ItemCollapseData", string.Format("&{0}", GetVariableNameFromId("ItemCollapseData")));
			queryProperties.Add("ItemDoubleClickData", string.Format("&{0}", GetVariableNameFromId("ItemDoubleClickData")));
			queryProperties.Add("ItemExpandData", string.Format("&{0}", GetVariableNameFromId("ItemExpandData")));
			queryProperties.Add("Parameters", string.Format("&{0}", GetVariableNameFromId("Parameters")));
			// AdobeFlashPlayer gives "flash" here, and any other renderer value gives "htmlandjs".
			queryProperties.Add("PreferredRendererForQueryViewerCharts", GetValueForQueryRenderEnumAbstract(PreferredRendererForQueryViewerCharts));
			queryProperties.Add("PreferredRendererForQueryViewerPivotsAndTables", GetValueForQueryRenderEnumAbstract(PreferredRendererForQueryViewerPivotsAndTables));
			queryProperties.Add("XAxisLabels", this.XAxisLabels.ToString());
			// Chart names here are enum-style names with no spaces, unlike the display text in the
			// tag form. A value with no matching case adds no ChartType key.
			switch (this.ChartType)
			{
				case QueryViewerNode.ChartTypeEnum.Column:
					queryProperties.Add("ChartType", "Column");
					break;
				case QueryViewerNode.ChartTypeEnum.Column3D:
					queryProperties.Add("ChartType", "Column3D");
					break;
				case QueryViewerNode.ChartTypeEnum.StackedColumn:
					queryProperties.Add("ChartType", "StackedColumn");
					break;
				case QueryViewerNode.ChartTypeEnum.StackedColumn3D:
					queryProperties.Add("ChartType", "StackedColumn3D");
					break;
				case QueryViewerNode.ChartTypeEnum.Bar:
					queryProperties.Add("ChartType", "Bar");
					break;
				case QueryViewerNode.ChartTypeEnum.StackedBar:
					queryProperties.Add("ChartType", "StackedBar");
					break;
				case QueryViewerNode.ChartTypeEnum.Area:
					queryProperties.Add("ChartType", "Area");
					break;
				case QueryViewerNode.ChartTypeEnum.StackedArea:
					queryProperties.Add("ChartType", "StackedArea");
					break;
				case QueryViewerNode.ChartTypeEnum.Line:
					queryProperties.Add("ChartType", "Line");
					break;
				case QueryViewerNode.ChartTypeEnum.Timeline:
					queryProperties.Add("ChartType", "Timeline");
					break;
				case QueryViewerNode.ChartTypeEnum.Pie:
					queryProperties.Add("ChartType", "Pie");
					break;
				case QueryViewerNode.ChartTypeEnum.Pie3D:
					queryProperties.Add("ChartType", "Pie3D");
					break;
				case QueryViewerNode.ChartTypeEnum.Doughnut:
					queryProperties.Add("ChartType", "Doughnut");
					break;
				case QueryViewerNode.ChartTypeEnum.Funnel:
					queryProperties.Add("ChartType", "Funnel");
					break;
				case QueryViewerNode.ChartTypeEnum.ColumnLine:
					// These two chart names use the enum-style value, like the other chart types.
					queryProperties.Add("ChartType", "ColumnLine");
					break;
				case QueryViewerNode.ChartTypeEnum.Column3DLine:
					queryProperties.Add("ChartType", "Column3DLine");
					break;
			}
			// Each selector choice is passed by its member name; for example, OnlyValuesSelector
			// stays "OnlyValuesSelector", where the tag form writes "Values only".
			switch (this.AxesSelectors)
			{
				case QueryViewerNode.AxesSelectorsEnum.BothSelectors:
					queryProperties.Add("ShowAxesSelectors", "BothSelectors");
					break;
				case QueryViewerNode.AxesSelectorsEnum.OnlyValuesSelector:
					queryProperties.Add("ShowAxesSelectors", "OnlyValuesSelector");
					break;
				case QueryViewerNode.AxesSelectorsEnum.OnlyFunctionTypeSelector:
					queryProperties.Add("ShowAxesSelectors", "OnlyFunctionTypeSelector");
					break;
				case QueryViewerNode.AxesSelectorsEnum.NoneSelector:
					queryProperties.Add("ShowAxesSelectors", "NoneSelector");
					break;
			}
			switch (ShowDataLabels)
			{
				case QueryViewerNode.ShowDataLabelsEnum.ColumnsArea:
					queryProperties.Add("ShowDataLabelsIn", "Columns");
					break;
				case QueryViewerNode.ShowDataLabelsEnum.RowsArea:
					queryProperties.Add("ShowDataLabelsIn", "Rows");
					break;
			}
			queryProperties.Add("Type", this.Type.ToString());
			// Region decides which extra key is added. Continent adds the continent's enum name,
			// Country adds the code from GetCountryCode, and any other region adds neither. For
			// example, Type Map, Region Continent and Continent Europe add MapType, Region
			// "Continent" and Continent "Europe".
			if (Type == QueryViewerNode.TypeEnum.Map)
			{
				queryProperties.Add("MapType", this.MapType.ToString());
				queryProperties.Add("Region", this.Region.ToString());
				if (Region == QueryObjectPropertiesObject.Region_Enum.Continent)
				{
					queryProperties.Add("Continent", this.Continent.ToString());
				}
				else if (Region == QueryObjectPropertiesObject.Region_Enum.Country)
				{
					// GetCountryCode returns null when no matching constant exists, and in that
					// case null is stored as the Country value.
					queryProperties.Add("Country", this.GetCountryCode(this.Country));
				}
			}
			return queryProperties;
		}

		// Uses reflection to find the public static field of Country_Values whose name equals the
		// enum member's name; IsLiteral together with !IsInitOnly keeps only const fields. Each
		// Country_Enum member therefore relies on a constant with the same name. The constant must
		// be a string, because Cast<string> throws otherwise. Every "id_" is removed from the
		// value, so a constant "id_XX" gives "XX". With no match the result is null.
		private string GetCountryCode(QueryObjectPropertiesObject.Country_Enum countryEnum)
		{
			var pi = typeof(QueryObjectPropertiesObject.Country_Values).GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public).Where(x => x.IsLiteral && !x.IsInitOnly && x.Name == countryEnum.ToString());
			string value = pi.Select(x => x.GetValue(null)).Cast<string>().FirstOrDefault();
			if (value != null)
			{
				return value.Replace("id_", "");
			}
			return null;
		}

		// Any value other than AdobeFlashPlayer, including the default one, maps to "htmlandjs".
		private string GetValueForQueryRenderEnumAbstract(QueryRenderEnum render)
		{
			if (render == QueryViewerNode.QueryRenderEnum.AdobeFlashPlayer)
			{
				return "flash";
			}
			return "htmlandjs";
		}

		// Makes the same choice as the abstract helper, but with the tag's spelling:
		// AdobeFlashPlayer, or JavaScript for anything else.
		private string GetValueForQueryRenderEnumHTML(QueryRenderEnum render)
		{
			if (render == QueryViewerNode.QueryRenderEnum.AdobeFlashPlayer)
			{
				return "AdobeFlashPlayer";
			}
			return "JavaScript";
		}

		// Works as an iterator, so nothing runs until the caller enumerates it. Each step creates
		// a Variable in the web panel's variable collection, sets its type by parsing a type name
		// into it, and pairs it with one of the class's VariableDef ids. Ten variables are yielded
		// in total. The owning object must be a WebPanel: for any other object the as cast gives
		// null, and the first step fails on webPanel.Variables.
		IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varParts)
		{
			WebPanel webPanel = varParts.KBObject as WebPanel;
			Variable param;
			// param is reassigned to a fresh Variable before each parse, so every yielded
			// FormVariable gets its own instance.
			param = new Variable(webPanel.Variables);
			DataType.ParseInto(webPanel.Model, "QueryViewerDragAndDropData", param);
			yield return new FormVariable(param, "DragAndDropData");
			param = new Variable(webPanel.Variables);
			DataType.ParseInto(webPanel.Model, "QueryViewerItemExpandData", param);
			yield return new FormVariable(param, "ItemExpandData");
			param = new Variable(webPanel.Variables);
			DataType.ParseInto(webPanel.Model, "QueryViewerItemCollapseData", param);
			yield return new FormVariable(param, "ItemCollapseData");
			param = new Variable(webPanel.Variables);
			DataType.ParseInto(webPanel.Model, "QueryViewerFilterChangedData", param);
			yield return new FormVariable(param, "FilterChangedData");
			param = new Variable(webPanel.Variables);
			DataType.ParseInto(webPanel.Model, "QueryViewerItemClickData", param);
			yield return new FormVariable(param, "ItemClickData");
			param = new Variable(webPanel.Variables);
			DataType.ParseInto(webPanel.Model, "QueryViewerItemDoubleClickData", param);
			yield return new FormVariable(param, "ItemDoubleClickData");
			param = new Variable(webPanel.Variables);
			DataType.ParseInto(webPanel.Model, "QueryViewerAxes", param);
			yield return new FormVariable(param, "Axes");
			param = new Variable(webPanel.Variables);
			// Axis and Parameter take the item types of the Axes and Parameters collections,
			// written as the collection type name, a dot and the item name. Neither id is
			// referenced by the web form outputs.
			DataType.ParseInto(webPanel.Model, "QueryViewerAxes.Axis", param);
			yield return new FormVariable(param, "Axis");
			param = new Variable(webPanel.Variables);
			DataType.ParseInto(webPanel.Model, "QueryViewerParameters", param);
			yield return new FormVariable(param, "Parameters");
			param = new Variable(webPanel.Variables);
			DataType.ParseInto(webPanel.Model, "QueryViewerParameters.Parameter", param);
			yield return new FormVariable(param, "Parameter");
		}

		// Decides which designer properties are shown. ChartType is hidden for PivotTable, Table
		// and Map and shown for any other Type. MapType and Region show only for Map, and Country
		// and Continent need Map plus the matching Region. Any other property name returns true.
		// For example, Type Map with Region Country shows MapType, Region and Country and hides
		// Continent and ChartType.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "ChartType")
			{
				if (propertyBag.GetPropertyValue<QueryViewerNode.TypeEnum>("Type") == QueryViewerNode.TypeEnum.PivotTable)
				{
					return false;
				}
				if (propertyBag.GetPropertyValue<QueryViewerNode.TypeEnum>("Type") == QueryViewerNode.TypeEnum.Table)
				{
					return false;
				}
				return propertyBag.GetPropertyValue<QueryViewerNode.TypeEnum>("Type") != QueryViewerNode.TypeEnum.Map;
			}
			// These map branches read this node's own Type and Region properties, not the
			// propertyBag argument that the ChartType branch uses.
			if ((propertyName == "MapType") || (propertyName == "Region"))
			{
				return Type == QueryViewerNode.TypeEnum.Map;
			}
			if (propertyName == "Country")
			{
				if (Type != QueryViewerNode.TypeEnum.Map)
				{
					return false;
				}
				return Region == QueryObjectPropertiesObject.Region_Enum.Country;
			}
			if (propertyName == "Continent")
			{
				if (Type != QueryViewerNode.TypeEnum.Map)
				{
					return false;
				}
				return Region == QueryObjectPropertiesObject.Region_Enum.Continent;
			}
			return true;
		}

		// Returns a fixed help page id for this kind of node.
		public override int GetHelpPageId()
		{
			return 20183;
		}
	}
}
