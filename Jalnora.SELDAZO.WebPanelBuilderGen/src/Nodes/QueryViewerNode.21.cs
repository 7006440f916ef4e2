/*
 * Describes a query viewer user control that can be placed on a web panel, and turns its settings
 * into web form output. Each property reads and writes a named value in the node's shared property
 * bag. GetWebForm builds a gxQueryViewer tag with escaped attributes through
 * GetUserControlProperties. GetAbstractWebForm passes a dictionary of raw values from
 * GetQueryPropertiesAbstract to WebLayoutHelper.UserControl. GetVariables yields the typed
 * variables whose ids match the VariableDef attributes, which both outputs bind to.
 * IsVisibleProperty shows chart and map settings only when Type and Region make them apply.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Settings;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Udm.Framework;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Resolvers;
using System.ComponentModel;
using LanviRa.Resources;
using Artech.Common;
using Artech.Udm.Framework.References;
using Artech.Common.Events;
using Artech.GXplorer.Common.Objects;
using Artech.GXplorer.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [VariableDef("Axis", VariableVisibilityType_Enum.Output, "{InternalName}_Axis", false)]
    [VariableDef("ItemDoubleClickData", VariableVisibilityType_Enum.Output, "{InternalName}_ItemDoubleClickData", false)]
    [VariableDef("Axes", VariableVisibilityType_Enum.Output, "{InternalName}_Axes", false)]
    [VariableDef("Parameters", VariableVisibilityType_Enum.Output, "{InternalName}_Parameters", false)]
    [VariableDef("ItemClickData", VariableVisibilityType_Enum.Output, "{InternalName}_ItemClickData", false)]
    [VariableDef("ItemExpandData", VariableVisibilityType_Enum.Output, "{InternalName}_ItemExpandData", false)]
    [VariableDef("DragAndDropData", VariableVisibilityType_Enum.Output, "{InternalName}_DragAndDropData", false)]
    [VariableDef("Parameter", VariableVisibilityType_Enum.Output, "{InternalName}_Parameter", false)]
    [VariableDef("FilterChangedData", VariableVisibilityType_Enum.Output, "{InternalName}_FilterChangedData", false)]
    [VariableDef("ItemCollapseData", VariableVisibilityType_Enum.Output, "{InternalName}_ItemCollapseData", false)]
    [ControlDef("QueryViewer", ControlType_Enum.UserControl, ControlVisibilityType_Enum.AllWebPanel, "QueryViewer_{InternalName}", false)]
    [NodeDefinition("QueryViewer", false, "LanviRa.Resources.Icons, QueryViewer", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
    public partial class QueryViewerNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, INodeIsVisibleProperty
    {
        // Gives the caption shown for the node: the InternalName when one is set, otherwise the
        // base caption. For example, InternalName "Sales" gives "Sales", and an empty or null name
        // falls back to base.InternalCaption.
        public override string InternalCaption
        {
            get
            {
                if (String.IsNullOrEmpty(base.InternalName))
                    return base.InternalCaption;
                else
                    return base.InternalName;
            }

        }

        // Free text that the tag output escapes for markup. The abstract output leaves it out
        // entirely when it is null or empty.
        [Category("General")]
        [DefaultValue("")]
        [NodePropertyDefinition]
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

        // Reference to the query object the viewer shows, limited to QueryObject by its settings.
        // When it is null, neither Object nor ObjectName appears in either output.
        [DefaultValue("")]
        [NodePropertyDefinition]
        [Category("Data Bindings")]
        [KBObjectReferenceSettings(typeof(QueryObject))]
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

        // Like the other boolean settings, both outputs write it as the text "True" or "False".
        [Category("Data Bindings")]
        [DefaultValue("false")]
        [NodePropertyDefinition]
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

        // Written to both outputs as "True" or "False" under the same name.
        [NodePropertyDefinition]
        [DefaultValue("false")]
        [Category("Appearance")]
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

        // Written to both outputs as "True" or "False".
        [NodePropertyDefinition]
        [DefaultValue("false")]
        [Category("Appearance")]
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


        // Kept as a string so that any measure accepted by MeasureValidResolver passes through
        // unchanged into both outputs. The default is "580".
        [Category("Appearance")]
        [DefaultValue("580")]
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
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

        // String measure, validated like Width. The default is "470" and it is copied unchanged
        // into both outputs.
        [DefaultValue("470")]
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [Category("Appearance")]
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

        // Written to both outputs as "True" or "False".
        [DefaultValue("false")]
        [NodePropertyDefinition]
        [Category("Appearance")]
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

        // Has no DefaultValue attribute. The two outputs spell it differently: the tag uses labels
        // such as "Values only", while the abstract map uses the enum member names. A value
        // outside the four handled cases adds no ShowAxesSelectors entry.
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

        // Written to both outputs as "True" or "False".
        [NodePropertyDefinition]
        [DefaultValue("false")]
        [Category("Appearance")]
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

        // Written to both outputs as "True" or "False"; in the tag it comes after the data-binding
        // attributes.
        [Category("Appearance")]
        [NodePropertyDefinition]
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

        // Written to both outputs as "True" or "False".
        [Category("Appearance")]
        [NodePropertyDefinition]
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

        // Font name with default "Verdana". It is copied into both outputs without escaping.
        [NodePropertyDefinition]
        [DefaultValue("Verdana")]
        [Category("Appearance/Font")]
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

        // String measure validated by MeasureValidResolver, with default "11". It is written as
        // is.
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

        // Both outputs write Color.Name, so a known color gives its name, such as "Black". A color
        // built from ARGB values gives its hexadecimal name instead.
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

        // The tag output escapes this text. The abstract output adds it raw and even when empty,
        // unlike the axis titles.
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

        // Written to both outputs under the key ExportHeaderHeight, not under this property's
        // name.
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

        // Defaults to true, like the other export format switches. It is written as "True" or
        // "False".
        [NodePropertyDefinition]
        [DefaultValue(true)]
        [Category("Export")]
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

        // Defaults to true and is written as "True" or "False".
        [NodePropertyDefinition]
        [DefaultValue(true)]
        [Category("Export")]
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

        // Defaults to true and is written as "True" or "False".
        [NodePropertyDefinition]
        [DefaultValue(true)]
        [Category("Export")]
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

        // Defaults to true and is written as "True" or "False".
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

        // Defaults to true and is written as "True" or "False".
        [NodePropertyDefinition]
        [DefaultValue(true)]
        [Category("Export")]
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

        // Selects the kind of output. Its value decides whether ChartType, MapType, Region,
        // Country and Continent are visible. Only in the abstract output does it also decide
        // whether the map keys are added. Both outputs write it with ToString.
        [NodePropertyDefinition]
        [Category("Output")]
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

        // Its visibility is resolved again whenever Type changes. IsVisibleProperty hides it for
        // PivotTable, Table and Map.
        [BaseDesignerNodeVisibleResolver("OnParentChange:Type")]
        [NodePropertyDefinition]
        [Category("Output")]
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

        // The tag output escapes it, so "A & B" becomes "A &amp; B". The abstract output adds it
        // raw, and only when it is not null or empty.
        [NodePropertyDefinition]
        [Category("Output")]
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

        // Handled the same way as xAxisTitle: escaped in the tag, and left out of the abstract map
        // when empty.
        [NodePropertyDefinition]
        [Category("Output")]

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

        // The two outputs encode it differently: the tag gets "AdobeFlashPlayer" or "JavaScript",
        // and the abstract map gets "flash" or "htmlandjs".
        [NodePropertyDefinition]
        [Category("Output")]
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

        // Encoded in the same two ways as the chart renderer, through the same helper methods.
        [NodePropertyDefinition]
        [Category("Output")]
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

        // Defaults to true and is written as "True" or "False".
        [NodePropertyDefinition]
        [DefaultValue(true)]
        [Category("Output")]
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

        // A string with default "10", validated by MeasureValidResolver and copied as is.
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [DefaultValue("10")]
        [Category("Output")]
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
        
        // Both outputs write it by its enum member name through ToString.
        [NodePropertyDefinition]
        [Category("Output")]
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
        
        // Defaults to true and is written as "True" or "False".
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
        
        // Only ColumnsArea and RowsArea produce a ShowDataLabelsIn entry, as "Columns" or "Rows".
        // Any other value writes nothing.
        [NodePropertyDefinition]
        [Category("Output")]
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
        
        // Defaults to true and is written as "True" or "False".
        [NodePropertyDefinition]
        [DefaultValue(true)]
        [Category("State management")]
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

        // Used only by the abstract output, and only when Type is Map. The tag output never writes
        // MapType, Region, Country or Continent.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Type")]
        [DefaultValue(QueryObjectPropertiesObject.MapType_Enum.World)]
        [Category("Map options")]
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


        // When Type is Map, it decides whether Continent, Country or neither of them is added to
        // the abstract map.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Type")]
        [DefaultValue(QueryObjectPropertiesObject.Region_Enum.World)]
        [Category("Map options")]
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

        // Default is Mexico. GetCountryCode turns it into a code before it is added, and only when
        // Type is Map and Region is Countries.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Type:Region")]
        [DefaultValue(QueryObjectPropertiesObject.Country_Enum.Mexico)]
        [Category("Map options")]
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

        // Written by enum name only when Type is Map and Region is Continents.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Type:Region")]
        [DefaultValue(QueryObjectPropertiesObject.Continent_Enum.NorthAmerica)]
        [Category("Map options")]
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

        // Puts the attribute string into a self-closing tag. Each attribute ends with a space, so
        // the result ends with two spaces before "/>".
        public string GetWebForm(WebFormPart webFormPart)
        {
            return string.Format("<gxQueryViewer {0} />", GetUserControlProperties(webFormPart));
        }

        // Builds the attribute list for the gxQueryViewer tag. Every attribute ends with a space
        // so they can be joined without separators. Free-text properties such as ExportHeader are
        // escaped for markup before they are inserted.
        private string GetUserControlProperties(WebFormPart webFormPart)
        {
            // Attributes are appended in a fixed order and the output keeps that order.
            StringBuilder result = new StringBuilder();

            // The id "QueryViewer" matches the id declared in the ControlDef attribute on this
            // class.
            result.AppendFormat("ControlName=\"{0}\" ", GetControlNameFromId("QueryViewer"));
            result.AppendFormat("Height=\"{0}\" ", Height);
            result.AppendFormat("Width=\"{0}\" ", Width);
            result.AppendFormat("FontFamily=\"{0}\" ", FontFamily);
            result.AppendFormat("FontSize=\"{0}\" ", FontSize);
            // Writes the color name rather than an RGB value, so a custom color appears in its
            // hexadecimal name form.
            result.AppendFormat("FontColor=\"{0}\" ", FontColor.Name);
            // SecurityElement.Escape replaces <, >, &, " and ' with entities, so user text cannot
            // break the quoted attribute.
            result.AppendFormat("XAxisTitle=\"{0}\" ", System.Security.SecurityElement.Escape(xAxisTitle));
            result.AppendFormat("YAxisTitle=\"{0}\" ", System.Security.SecurityElement.Escape(yAxisTitle));
            result.AppendFormat("AutoRefreshGroup=\"{0}\" ", System.Security.SecurityElement.Escape(AutoRefreshGroup));
            // PageSize, Height, Width and the font fields are not escaped; they are written
            // exactly as stored.
            result.AppendFormat("PageSize=\"{0}\" ", PageSize);
            result.AppendFormat("ExportHeader=\"{0}\" ", System.Security.SecurityElement.Escape(ExportHeader));
            // Booleans are turned into the literal words "True" and "False".
            result.AppendFormat("HideMeasuresPropertiesBox=\"{0}\" ", HideMeasuresPropertiesBox ? "True" : "False");
            result.AppendFormat("ExportToPDF=\"{0}\" ", ExportToPDF ? "True" : "False");
            result.AppendFormat("UseCache=\"{0}\" ", UseCache ? "True" : "False");
            result.AppendFormat("RememberLayout=\"{0}\" ", RememberLayout ? "True" : "False");
            result.AppendFormat("DisableExpandCollapse=\"{0}\" ", DisableExpandCollapse ? "True" : "False");
            result.AppendFormat("DisableColumnSort=\"{0}\" ", DisableColumnSort ? "True" : "False");
            result.AppendFormat("ShowValues=\"{0}\" ", ShowValues ? "True" : "False");
            result.AppendFormat("AutoResize=\"{0}\" ", AutoResize ? "True" : "False");
            result.AppendFormat("Paging=\"{0}\" ", Paging ? "True" : "False");
            result.AppendFormat("ExportToXML=\"{0}\" ", ExportToXML ? "True" : "False");
            result.AppendFormat("ExportToHTML=\"{0}\" ", ExportToHTML ? "True" : "False");
            result.AppendFormat("ExportToXLS=\"{0}\" ", ExportToXLS ? "True" : "False");
            result.AppendFormat("ExportToXLSX=\"{0}\" ", ExportToXLSX ? "True" : "False");
            result.AppendFormat("ShrinkToFit=\"{0}\" ", ShrinkToFit ? "True" : "False");

            // Resolves the reference against the model of the web form part being generated.
            // Object.ToString() gives the reference text and kbObj.Name gives the object's name;
            // both are written.
            if (Object != null)
            {
                KBObject kbObj = Object.GetKBObject(webFormPart.Model);
                result.AppendFormat("Object=\"{0}\" ", Object.ToString());
                result.AppendFormat("ObjectName=\"{0}\" ", kbObj.Name);
            }

            // Each data attribute binds to the variable declared in GetVariables; "&amp;" is the
            // escaped '&' that marks a variable reference inside markup.
            result.AppendFormat("Axes=\"&amp;{0}\" ", GetVariableNameFromId("Axes"));
            // Each data id here is also yielded by GetVariables, so the attribute points at a
            // variable that the panel declares.
            result.AppendFormat("DragAndDropData=\"&amp;{0}\" ", GetVariableNameFromId("DragAndDropData"));
            result.AppendFormat("FilterChangedData=\"&amp;{0}\" ", GetVariableNameFromId("FilterChangedData"));
            result.AppendFormat("ItemClickData=\"&amp;{0}\" ", GetVariableNameFromId("ItemClickData"));
            result.AppendFormat("ItemCollapseData=\"&amp;{0}\" ", GetVariableNameFromId("ItemCollapseData"));
            result.AppendFormat("ItemDoubleClickData=\"&amp;{0}\" ", GetVariableNameFromId("ItemDoubleClickData"));
            result.AppendFormat("ItemExpandData=\"&amp;{0}\" ", GetVariableNameFromId("ItemExpandData"));
            result.AppendFormat("Parameters=\"&amp;{0}\" ", GetVariableNameFromId("Parameters"));
            // Placed after the data bindings; the tag keeps this order.
            result.AppendFormat("AllowChangeAxesOrder=\"{0}\" ", AllowChangeAxesOrder ? "True" : "False");
            // The property ExportHeaderSize goes out under the attribute name ExportHeaderHeight.
            result.AppendFormat("ExportHeaderHeight=\"{0}\" ", ExportHeaderSize);
            // The enum member name is written directly, with no translation table.
            result.AppendFormat("XAxisLabels=\"{0}\" ", XAxisLabels.ToString());
            
            // The tag uses display labels with spaces, such as "Stacked column 3D". The two
            // combined types carry "&amp;" because the text sits inside a quoted attribute. Pie3D
            // has no space, unlike "Column 3D". A value outside these cases writes no ChartType
            // attribute.
            switch (ChartType)
            {
                case ChartTypeEnum.Column:
                    result.AppendFormat("ChartType=\"Column\" ");
                    break;
                case ChartTypeEnum.Column3D:
                    result.AppendFormat("ChartType=\"Column 3D\" ");
                    break;
                case ChartTypeEnum.StackedColumn:
                    result.AppendFormat("ChartType=\"Stacked column\" ");
                    break;
                case ChartTypeEnum.StackedColumn3D:
                    result.AppendFormat("ChartType=\"Stacked column 3D\" ");
                    break;
                case ChartTypeEnum.Bar:
                    result.AppendFormat("ChartType=\"Bar\" ");
                    break;
                case ChartTypeEnum.StackedBar:
                    result.AppendFormat("ChartType=\"Stacked bar\" ");
                    break;
                case ChartTypeEnum.Area:
                    result.AppendFormat("ChartType=\"Area\" ");
                    break;
                case ChartTypeEnum.StackedArea:
                    result.AppendFormat("ChartType=\"Stacked area\" ");
                    break;
                case ChartTypeEnum.Line:
                    result.AppendFormat("ChartType=\"Line\" ");
                    break;
                case ChartTypeEnum.Timeline:
                    result.AppendFormat("ChartType=\"Timeline\" ");
                    break;
                case ChartTypeEnum.Pie:
                    result.AppendFormat("ChartType=\"Pie\" ");
                    break;
                case ChartTypeEnum.Pie3D:
                    result.AppendFormat("ChartType=\"Pie3D\" ");
                    break;
                case ChartTypeEnum.Doughnut:
                    result.AppendFormat("ChartType=\"Doughnut\" ");
                    break;
                case ChartTypeEnum.Funnel:
                    result.AppendFormat("ChartType=\"Funnel\" ");
                    break;
                case ChartTypeEnum.ColumnLine:
                    result.AppendFormat("ChartType=\"Column &amp; Line\" ");
                    break;
                case ChartTypeEnum.Column3DLine:
                    result.AppendFormat("ChartType=\"Column 3D &amp; Line\" ");
                    break;
            }

            // Each enum value maps to a display label; for example, OnlyFunctionTypeSelector
            // becomes "Indicators only".
            switch (AxesSelectors)
            {
                case AxesSelectorsEnum.BothSelectors:
                    result.AppendFormat("ShowAxesSelectors=\"All\" ");
                    break;
                case AxesSelectorsEnum.OnlyValuesSelector:
                    result.AppendFormat("ShowAxesSelectors=\"Values only\" ");
                    break;
                case AxesSelectorsEnum.OnlyFunctionTypeSelector:
                    result.AppendFormat("ShowAxesSelectors=\"Indicators only\" ");
                    break;
                case AxesSelectorsEnum.NoneSelector:
                    result.AppendFormat("ShowAxesSelectors=\"None\" ");
                    break;
            }

            // Any other value adds no ShowDataLabelsIn attribute.
            switch (ShowDataLabels)
            {
                case ShowDataLabelsEnum.ColumnsArea:
                    result.AppendFormat("ShowDataLabelsIn=\"Columns\" ");
                    break;
                case ShowDataLabelsEnum.RowsArea:
                    result.AppendFormat("ShowDataLabelsIn=\"Rows\" ");
                    break;
            }

            // Type is written by enum name. Unlike the abstract output, the tag adds no map
            // options after it.
            result.AppendFormat("Type=\"{0}\" ", Type.ToString());
            // GetValueForQueryRenderEnumHTML gives the tag spelling, not the short tokens used in
            // the abstract map.
            result.AppendFormat("PreferredRendererForQueryViewerCharts=\"{0}\" ", GetValueForQueryRenderEnumHTML(this.PreferredRendererForQueryViewerCharts));
            result.AppendFormat("PreferredRendererForQueryViewerPivotsAndTables=\"{0}\" ", GetValueForQueryRenderEnumHTML(this.PreferredRendererForQueryViewerPivotsAndTables));

            return result.ToString();
        }

        /// <summary>
        /// Get the country code based on the selected country
        /// </summary>
        /// <param name="countryEnum"></param>
        /// <returns></returns>
        private string GetCountryCode(QueryObjectPropertiesObject.Country_Enum countryEnum)
        {
            // Reflects over the public static fields of Country_Values. IsLiteral together with
            // !IsInitOnly keeps only constants. It picks the constant whose field name equals the
            // enum member's name and reads its value as a string. For example, a constant named
            // like the member with value "id_abc" yields "abc".
            var fieldCountryName = typeof(QueryObjectPropertiesObject.Country_Values).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static)
                                .Where(x => (x.IsLiteral && !x.IsInitOnly && x.Name == countryEnum.ToString()))
                                .Select(x => x.GetValue(null)).Cast<string>().FirstOrDefault();

            // When no constant has the member's name, the method returns null, and that null goes
            // into the abstract map as Country.
            if (fieldCountryName != null)
            {
                // Replace removes every "id_" in the value, not only a leading one.
                return fieldCountryName.Replace("id_", "");
            }

            return null;
        }

        // Returns the short token for the abstract output. JavaScript and any value not listed
        // both give "htmlandjs", so only AdobeFlashPlayer gives "flash".
        private string GetValueForQueryRenderEnumAbstract(QueryRenderEnum render)
        {
            switch (render)
            {
                case QueryRenderEnum.AdobeFlashPlayer:
                    return "flash";
                case QueryRenderEnum.JavaScript:
                default:
                    return "htmlandjs";
            }
        }

        // Returns the tag spelling, which is the enum member name. Any value other than
        // AdobeFlashPlayer gives "JavaScript".
        private string GetValueForQueryRenderEnumHTML(QueryRenderEnum render)
        {
            switch (render)
            {
                case QueryRenderEnum.AdobeFlashPlayer:
                    return "AdobeFlashPlayer";
                case QueryRenderEnum.JavaScript:
                default:
                    return "JavaScript";
            }
        }

        // The properties are built against webFormPart, but the control is created on
        // FormDesignerPart.Model. The control name comes from the same ControlDef id as in the tag
        // output.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            Dictionary<string, object> properties = GetQueryPropertiesAbstract(webFormPart);

            return WebLayoutHelper.UserControl(this.FormDesignerPart.Model, GetControlNameFromId("QueryViewer"), "QueryViewer", properties);
        }

        // Values here are raw, with no markup escaping, because WebLayoutHelper receives a
        // dictionary rather than text. Dictionary.Add throws on a repeated key, and each key is
        // added at most once on every branch.
        private Dictionary<string, object> GetQueryPropertiesAbstract(WebFormPart webFormPart)
        {
            Dictionary<string, object> properties = new Dictionary<string, object>();

            properties.Add("Height", this.Height);
            properties.Add("Width", this.Width);
            properties.Add("FontFamily", this.FontFamily);
            properties.Add("FontSize", this.FontSize);
            properties.Add("FontColor", this.FontColor.Name);

            // Empty or null titles are left out here, while the tag output always writes them.
            if (!string.IsNullOrEmpty(this.xAxisTitle))
            {
                properties.Add("XAxisTitle", this.xAxisTitle);
            }

            if (!string.IsNullOrEmpty(this.yAxisTitle))
            {
                properties.Add("YAxisTitle", this.yAxisTitle);
            }
            // An empty AutoRefreshGroup adds no key at all.
            if (!string.IsNullOrEmpty(AutoRefreshGroup))
            {
                properties.Add("AutoRefreshGroup", this.AutoRefreshGroup);
            }           
            properties.Add("PageSize", this.PageSize);

            // Added even when empty, and without the escaping the tag output applies.
            properties.Add("ExportHeader", this.ExportHeader);

            // The same "True"/"False" words as the tag output, stored as strings rather than bool
            // values.
            properties.Add("HideMeasuresPropertiesBox", this.HideMeasuresPropertiesBox ? "True" : "False");
            properties.Add("ExportToPDF", this.ExportToPDF ? "True" : "False");
            properties.Add("UseCache", this.UseCache ? "True" : "False");
            properties.Add("RememberLayout", this.RememberLayout ? "True" : "False");
            properties.Add("DisableExpandCollapse", this.DisableExpandCollapse ? "True" : "False");
            properties.Add("DisableColumnSort", this.DisableColumnSort ? "True" : "False");
            properties.Add("ShowValues", this.ShowValues ? "True" : "False");
            properties.Add("AutoResize", this.AutoResize ? "True" : "False");
            properties.Add("Paging", this.Paging ? "True" : "False");  
            properties.Add("ExportToXML", this.ExportToXML ? "True" : "False");
            properties.Add("ExportToHTML", this.ExportToHTML ? "True" : "False");
            properties.Add("ExportToXLS", this.ExportToXLS ? "True" : "False");
            properties.Add("ExportToXLSX", this.ExportToXLSX ? "True" : "False");
            properties.Add("ShrinkToFit", this.ShrinkToFit ? "True" : "False");
            properties.Add("AllowChangeAxesOrder", this.AllowChangeAxesOrder ? "True" : "False");
            // Stored under ExportHeaderHeight, matching the tag output.
            properties.Add("ExportHeaderHeight", this.ExportHeaderSize);              

            // Same resolution as in the tag output; kbObj comes from webFormPart.Model.
            if (this.Object != null)
            {
                KBObject kbObj = this.Object.GetKBObject(webFormPart.Model);
                properties.Add("Object", this.Object.ToString());
                properties.Add("ObjectName", kbObj.Name);
            }

            // Uses a plain '&' before the variable name, since this value is raw and not markup.
            // For example, a variable named Q_Axes becomes "&Q_Axes".
            properties.Add("Axes", string.Format("&{0}", GetVariableNameFromId("Axes")));
            properties.Add("DragAndDropData", string.Format("&{0}", GetVariableNameFromId("DragAndDropData")));
            properties.Add("FilterChangedData", string.Format("&{0}", GetVariableNameFromId("FilterChangedData")));
            properties.Add("ItemClickData", string.Format("&{0}", GetVariableNameFromId("ItemClickData")));
            properties.Add("ItemCollapseData", string.Format("&{0}", GetVariableNameFromId("ItemCollapseData")));
            properties.Add("ItemDoubleClickData", string.Format("&{0}", GetVariableNameFromId("ItemDoubleClickData")));
            properties.Add("ItemExpandData", string.Format("&{0}", GetVariableNameFromId("ItemExpandData")));
            properties.Add("Parameters", string.Format("&{0}", GetVariableNameFromId("Parameters")));
            // Short renderer tokens from GetValueForQueryRenderEnumAbstract, not the names used in
            // the tag.
            properties.Add("PreferredRendererForQueryViewerCharts", this.GetValueForQueryRenderEnumAbstract(this.PreferredRendererForQueryViewerCharts));
            properties.Add("PreferredRendererForQueryViewerPivotsAndTables", this.GetValueForQueryRenderEnumAbstract(this.PreferredRendererForQueryViewerPivotsAndTables));
            // Enum member name, the same as in the tag output.
            properties.Add("XAxisLabels", this.XAxisLabels.ToString());

            // The names have no spaces here, for example "StackedColumn3D". The combined types are
            // the exception. Any other value adds no ChartType key.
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
                    // These two values keep the escaped "&amp;" even though the map holds raw
                    // values, so they differ from the unescaped '&' used for the variable
                    // references above.
                    properties.Add("ChartType", "Column &amp; Line");
                    break;
                case ChartTypeEnum.Column3DLine:
                    properties.Add("ChartType", "Column 3D &amp; Line");
                    break;
            }

            // The abstract map stores enum member names, whereas the tag used display labels.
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

            // As in the tag output, only two values produce a key.
            switch (ShowDataLabels)
            {
                case ShowDataLabelsEnum.ColumnsArea:
                    properties.Add("ShowDataLabelsIn", "Columns");
                    break;
                case ShowDataLabelsEnum.RowsArea:
                    properties.Add("ShowDataLabelsIn", "Rows");
                    break;
            }

            // Type is always present; the map keys that follow depend on it.
            properties.Add("Type", this.Type.ToString());

            // Map settings are added only for the Map type, which matches IsVisibleProperty
            // showing MapType and Region only in that case.
            if (this.Type == TypeEnum.Map)
            {
                properties.Add("MapType", this.MapType.ToString());
                properties.Add("Region", this.Region.ToString());

                // Continents adds Continent and Countries adds Country. Any other region adds
                // neither key.
                if (this.Region == QueryObjectPropertiesObject.Region_Enum.Continents)
                {
                    properties.Add("Continent", this.Continent.ToString());
                }
                else if (this.Region == QueryObjectPropertiesObject.Region_Enum.Countries)
                {
                    // The country is stored as the code from GetCountryCode, which can be null,
                    // not as its enum name.
                    properties.Add("Country", this.GetCountryCode(this.Country));
                }
            }           

            return properties;
        }

        // An iterator, so nothing runs until a caller enumerates it. The KBObject is cast to
        // WebPanel, and each step creates a new Variable in that panel's variable collection.
        // ParseInto gives the variable the named data type. Each FormVariable id matches a
        // VariableDef on this class. Axis and Parameter use the item types of the Axes and
        // Parameters collections.
        IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varParts)
        {
            // The as-cast returns null for an object that is not a WebPanel.
            WebPanel webPanel = varParts.KBObject as WebPanel;

            // One local is reused for every variable, but each step assigns it a new Variable, so
            // the yielded objects are all different.
            Variable var = null;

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
            // The dotted name selects the item type inside QueryViewerAxes.
            DataType.ParseInto(webPanel.Model, "QueryViewerAxes.Axis", var);
            yield return new FormVariable(var, "Axis");

            var = new Variable(webPanel.Variables);
            DataType.ParseInto(webPanel.Model, "QueryViewerParameters", var);
            yield return new FormVariable(var, "Parameters");

            var = new Variable(webPanel.Variables);
            // The dotted name selects the item type inside QueryViewerParameters.
            DataType.ParseInto(webPanel.Model, "QueryViewerParameters.Parameter", var);
            yield return new FormVariable(var, "Parameter");
        }

        // Returns true for any property name not listed. For ChartType it reads Type from the
        // given property bag. For the map properties it reads Type and Region from this node's own
        // properties.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "ChartType":
                    // For example, Type PivotTable or Table hides ChartType, and Map also hides
                    // it. Every other Type shows it.
                    if (propertyBag.GetPropertyValue<TypeEnum>("Type") == TypeEnum.PivotTable)
                        return false;
                    else if (propertyBag.GetPropertyValue<TypeEnum>("Type") == TypeEnum.Table)
                        return false;
                    else
                        return propertyBag.GetPropertyValue<TypeEnum>("Type") != TypeEnum.Map;

                case "Continent":
                    // Shown only when Type is Map and Region is Continents, the same condition
                    // under which the abstract output adds Continent.
                    if (this.Type == TypeEnum.Map && this.Region == QueryObjectPropertiesObject.Region_Enum.Continents)
                        return true;
                    else
                        return false;

                case "Country":
                    // Shown only when Type is Map and Region is Countries, the same condition
                    // under which Country is added.
                    if (this.Type == TypeEnum.Map && this.Region == QueryObjectPropertiesObject.Region_Enum.Countries)
                        return true;
                    else
                        return false;

                // Both are shown exactly when Type is Map.
                case "MapType":
                case "Region":
                    if (this.Type == TypeEnum.Map)
                        return true;
                    else
                        return false;
            }

            return true;
        }
        
        // Returns a fixed help page id that does not depend on any property.
        public override int GetHelpPageId()
        {
            return 20183;
        }
    }
}
