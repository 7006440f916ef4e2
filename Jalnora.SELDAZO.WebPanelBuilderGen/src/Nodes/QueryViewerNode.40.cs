/*
 * Defines a designer node for a query viewer control placed on a web panel. It turns the node's
 * settings into two kinds of form output and into the variables the control binds to. Every
 * setting is a property stored in the node's property bag under a key spelled like the property,
 * and the generator methods read those values back through the same accessors. GetWebForm wraps
 * the attribute string from GetUserControlProperties in a gxQueryViewer tag, while
 * GetAbstractWebForm hands a dictionary from GetQueryPropertiesAbstract to
 * WebLayoutHelper.UserControl; the two paths spell several values differently. GetVariables
 * creates typed variables whose ids match the VariableDef attributes, and IsVisibleProperty hides
 * ChartType when the output is a table or pivot table.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using System.Drawing;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Types;
using Artech.Common.Properties;
using Artech.Udm.Framework;
using LanviRa.Resources;
using Artech.GXplorer.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The class attributes declare the node, its control and its variables by id. The same ids are
    // passed elsewhere in this class: GetControlNameFromId("QueryViewer"), GetVariableNameFromId
    // with ids such as "Axes", and the second argument of each FormVariable in GetVariables. Keep
    // these ids in step when adding or renaming one. With InternalName "Sales", the control
    // pattern gives "QueryViewer_Sales" and the ItemClickData pattern gives "Sales_ItemClickData".
    [NodeDefinition("QueryViewer", false, "LanviRa.Resources.Icons, QueryViewer", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
    [ControlDef("QueryViewer", ControlType_Enum.WebControl, ControlVisibilityType_Enum.ReferencedInHTML, "QueryViewer_{InternalName}", false)]
    [VariableDef("FilterChangedData", VariableVisibilityType_Enum.ReferencedInDotNet, "{InternalName}_FilterChangedData", false)]
    [VariableDef("Parameters", VariableVisibilityType_Enum.ReferencedInDotNet, "{InternalName}_Parameters", false)]
    [VariableDef("DragAndDropData", VariableVisibilityType_Enum.ReferencedInDotNet, "{InternalName}_DragAndDropData", false)]
    [VariableDef("Axes", VariableVisibilityType_Enum.ReferencedInDotNet, "{InternalName}_Axes", false)]
    [VariableDef("ItemClickData", VariableVisibilityType_Enum.ReferencedInDotNet, "{InternalName}_ItemClickData", false)]
    [VariableDef("ItemDoubleClickData", VariableVisibilityType_Enum.ReferencedInDotNet, "{InternalName}_ItemDoubleClickData", false)]
    [VariableDef("Axis", VariableVisibilityType_Enum.ReferencedInDotNet, "{InternalName}_Axis", false)]
    [VariableDef("Parameter", VariableVisibilityType_Enum.ReferencedInDotNet, "{InternalName}_Parameter", false)]
    [VariableDef("ItemExpandData", VariableVisibilityType_Enum.ReferencedInDotNet, "{InternalName}_ItemExpandData", false)]
    [VariableDef("ItemCollapseData", VariableVisibilityType_Enum.ReferencedInDotNet, "{InternalName}_ItemCollapseData", false)]
    public partial class QueryViewerNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, INodeIsVisibleProperty
    {
        #region WebPanelQueryViewer
        #region Method Override
        /// <summary>
        /// The node's caption is its InternalName, which is the property named in
        /// CaptionProperties. When InternalName is null or empty, the base caption is returned
        /// instead.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if (string.IsNullOrEmpty(this.InternalName))
                {
                    return (string)base.InternalCaption;
                }
                return (string)this.InternalName;
            }
        }
        #endregion
        #region Properties
        /// <summary>
        /// Each property below is a thin wrapper that reads and writes the property bag under a
        /// string key equal to its own name; the attributes supply the designer default and the
        /// category it is listed under. AutoRefreshGroup is written to the markup even when empty,
        /// but the abstract form adds it only when it is non-empty.
        /// </summary>
        [NodePropertyDefinition, DefaultValue(""), Category("General")]
        public string AutoRefreshGroup
        {
            get { return this.GetPropertyValue<string>("AutoRefreshGroup"); }
            set { this.SetPropertyValue("AutoRefreshGroup", value); }
        }

        /// <summary>
        /// Reference to a query object, limited by KBObjectReferenceSettings to QueryObject. When
        /// it is null, neither output contains an Object or ObjectName entry.
        /// </summary>
        [NodePropertyDefinition, KBObjectReferenceSettings(typeof(QueryObject)), DefaultValue(""), Category("Data Bindings")]
        public KBObjectReference Object
        {
            get { return this.GetPropertyValue<KBObjectReference>("Object"); }
            set { this.SetPropertyValue("Object", value); }
        }

        /// <summary>
        /// UseCache and the Appearance flags give their default as the string "false", while the
        /// export flags below use the bool true. Both outputs write every boolean as the string
        /// "True" or "False" under the same name.
        /// </summary>
        [NodePropertyDefinition, DefaultValue("false"), Category("Data Bindings")]
        public bool UseCache
        {
            get { return this.GetPropertyValue<bool>("UseCache"); }
            set { this.SetPropertyValue("UseCache", value); }
        }

        /// <summary>
        /// ShrinkToFit and AutoResize are independent flags; both are written to each output
        /// whatever the other's value.
        /// </summary>
        [NodePropertyDefinition, DefaultValue("false"), Category("Appearance")]
        public bool ShrinkToFit
        {
            get { return this.GetPropertyValue<bool>("ShrinkToFit"); }
            set { this.SetPropertyValue("ShrinkToFit", value); }
        }

        [NodePropertyDefinition, DefaultValue("false"), Category("Appearance")]
        public bool AutoResize
        {
            get { return this.GetPropertyValue<bool>("AutoResize"); }
            set { this.SetPropertyValue("AutoResize", value); }
        }

        /// <summary>
        /// Width is a string checked by MeasureValidResolver, not a number, and is copied verbatim
        /// into both outputs with no conversion; its default is the text "580".
        /// </summary>
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver)), DefaultValue("580"), Category("Appearance")]
        public string Width
        {
            get
            {
                return this.GetPropertyValue<string>("Width");
            }
            set
            {
                this.SetPropertyValue("Width", value);
            }
        }

        /// <summary>
        /// Height follows the same rule as Width: a validated string copied verbatim, defaulting to
        /// the text "470".
        /// </summary>
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver)), DefaultValue("470"), Category("Appearance")]
        public string Height
        {
            get
            {
                return this.GetPropertyValue<string>("Height");
            }
            set
            {
                this.SetPropertyValue("Height", value);
            }
        }

        /// <summary>
        /// HideMeasuresPropertiesBox, DisableExpandCollapse, AllowChangeAxesOrder and
        /// DisableColumnSort all default to false, so a fresh node writes each of them as "False".
        /// </summary>
        [NodePropertyDefinition, DefaultValue("false"), Category("Appearance")]
        public bool HideMeasuresPropertiesBox
        {
            get { return this.GetPropertyValue<bool>("HideMeasuresPropertiesBox"); }
            set { this.SetPropertyValue("HideMeasuresPropertiesBox", value); }
        }

        /// <summary>
        /// No DefaultValue is given for this property. Each output translates it with a switch: the
        /// markup gets "All", "Values only", "Indicators only" or "None", and the abstract form
        /// gets the enum member name, both under the key ShowAxesSelectors.
        /// </summary>
        [NodePropertyDefinition, Category("Appearance")]
        public AxesSelectorsEnum AxesSelectors
        {
            get { return this.GetPropertyValue<AxesSelectorsEnum>("AxesSelectors"); }
            set { this.SetPropertyValue("AxesSelectors", value); }
        }

        [NodePropertyDefinition, DefaultValue("false"), Category("Appearance")]
        public bool DisableExpandCollapse
        {
            get { return this.GetPropertyValue<bool>("DisableExpandCollapse"); }
            set { this.SetPropertyValue("DisableExpandCollapse", value); }
        }

        [NodePropertyDefinition, DefaultValue("false"), Category("Appearance")]
        public bool AllowChangeAxesOrder
        {
            get { return this.GetPropertyValue<bool>("AllowChangeAxesOrder"); }
            set { this.SetPropertyValue("AllowChangeAxesOrder", value); }
        }

        [NodePropertyDefinition, DefaultValue("false"), Category("Appearance")]
        public bool DisableColumnSort
        {
            get { return this.GetPropertyValue<bool>("DisableColumnSort"); }
            set { this.SetPropertyValue("DisableColumnSort", value); }
        }

        /// <summary>
        /// FontFamily and FontSize are strings copied as they are. FontSize uses the same measure
        /// validation as Width and defaults to the text "11".
        /// </summary>
        [NodePropertyDefinition, DefaultValue("Verdana"), Category("Appearance/Font")]
        public string FontFamily
        {
            get { return this.GetPropertyValue<string>("FontFamily"); }
            set { this.SetPropertyValue("FontFamily", value); }
        }

        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver)), DefaultValue("11"), Category("Appearance/Font")]
        public string FontSize
        {
            get { return this.GetPropertyValue<string>("FontSize"); }
            set { this.SetPropertyValue("FontSize", value); }
        }

        /// <summary>
        /// The color is emitted through Color.Name, so the default Black is written as "Black". A
        /// color built from ARGB values has no known name, and Color.Name then gives its ARGB value
        /// in hexadecimal.
        /// </summary>
        [NodePropertyDefinition, DefaultValue("Black"), Category("Appearance/Font")]
        public Color FontColor
        {
            get { return this.GetPropertyValue<System.Drawing.Color>("FontColor"); }
            set { this.SetPropertyValue("FontColor", value); }
        }

        /// <summary>
        /// ExportHeader is written to both outputs even when it is empty.
        /// </summary>
        [NodePropertyDefinition, DefaultValue(""), Category("Export")]
        public string ExportHeader
        {
            get { return this.GetPropertyValue<string>("ExportHeader"); }
            set { this.SetPropertyValue("ExportHeader", value); }
        }

        /// <summary>
        /// Stored as ExportHeaderSize but emitted under the name ExportHeaderHeight in both
        /// outputs; search for that name when tracing the generated attribute back here.
        /// </summary>
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver)), DefaultValue("0"), Category("Export")]
        public string ExportHeaderSize
        {
            get { return this.GetPropertyValue<string>("ExportHeaderSize"); }
            set { this.SetPropertyValue("ExportHeaderSize", value); }
        }

        /// <summary>
        /// The five export flags default to true, and each becomes its own "True"/"False" entry of
        /// the same name; turning all of them off writes five "False" values rather than omitting
        /// them.
        /// </summary>
        [NodePropertyDefinition, DefaultValue(true), Category("Export")]
        public bool ExportToXML
        {
            get { return this.GetPropertyValue<bool>("ExportToXML"); }
            set { this.SetPropertyValue("ExportToXML", value); }
        }

        [NodePropertyDefinition, DefaultValue(true), Category("Export")]
        public bool ExportToHTML
        {
            get { return this.GetPropertyValue<bool>("ExportToHTML"); }
            set { this.SetPropertyValue("ExportToHTML", value); }
        }

        [NodePropertyDefinition, DefaultValue(true), Category("Export")]
        public bool ExportToXLS
        {
            get { return this.GetPropertyValue<bool>("ExportToXLS"); }
            set { this.SetPropertyValue("ExportToXLS", value); }
        }

        [NodePropertyDefinition, DefaultValue(true), Category("Export")]
        public bool ExportToXLSX
        {
            get { return this.GetPropertyValue<bool>("ExportToXLSX"); }
            set { this.SetPropertyValue("ExportToXLSX", value); }
        }

        [NodePropertyDefinition, DefaultValue(true), Category("Export")]
        public bool ExportToPDF
        {
            get { return this.GetPropertyValue<bool>("ExportToPDF"); }
            set { this.SetPropertyValue("ExportToPDF", value); }
        }

        /// <summary>
        /// Type is emitted through Enum.ToString, so both the markup and the abstract form carry
        /// the enum member name. It also drives IsVisibleProperty: when Type is PivotTable or
        /// Table, ChartType is hidden in the designer.
        /// </summary>
        [NodePropertyDefinition, Category("Output")]
        public TypeEnum Type
        {
            get { return this.GetPropertyValue<TypeEnum>("Type"); }
            set { this.SetPropertyValue("Type", value); }
        }

        /// <summary>
        /// The visible-resolver attribute names Type as the property this one depends on; the
        /// decision itself is made in IsVisibleProperty. Neither generator method checks Type
        /// before writing ChartType, so the value is emitted even when the property is hidden.
        /// </summary>
        [NodePropertyDefinition, BaseDesignerNodeVisibleResolver(@"OnParentChange:Type"), Category("Output")]
        public ChartTypeEnum ChartType
        {
            get { return this.GetPropertyValue<ChartTypeEnum>("ChartType"); }
            set { this.SetPropertyValue("ChartType", value); }
        }

        /// <summary>
        /// The property names start in lower case, but both outputs write them as XAxisTitle and
        /// YAxisTitle. The markup always includes them; the abstract form includes them only when
        /// they are non-empty.
        /// </summary>
        [NodePropertyDefinition, Category("Output")]
        public string xAxisTitle
        {
            get { return this.GetPropertyValue<string>("xAxisTitle"); }
            set { this.SetPropertyValue("xAxisTitle", value); }
        }

        [NodePropertyDefinition, Category("Output")]
        public string yAxisTitle
        {
            get { return this.GetPropertyValue<string>("yAxisTitle"); }
            set { this.SetPropertyValue("yAxisTitle", value); }
        }

        /// <summary>
        /// The two renderer settings are mapped by helper methods rather than ToString. In markup,
        /// AdobeFlashPlayer becomes "AdobeFlashPlayer" and every other value "JavaScript"; in the
        /// abstract form they become "flash" and "htmlandjs".
        /// </summary>
        [NodePropertyDefinition, Category("Output")]
        public QueryRenderEnum PreferredRendererForQueryViewerCharts
        {
            get { return this.GetPropertyValue<QueryRenderEnum>("PreferredRendererForQueryViewerCharts"); }
            set { this.SetPropertyValue("PreferredRendererForQueryViewerCharts", value); }
        }

        [NodePropertyDefinition, Category("Output")]
        public QueryRenderEnum PreferredRendererForQueryViewerPivotsAndTables
        {
            get { return this.GetPropertyValue<QueryRenderEnum>("PreferredRendererForQueryViewerPivotsAndTables"); }
            set { this.SetPropertyValue("PreferredRendererForQueryViewerPivotsAndTables", value); }
        }

        /// <summary>
        /// Paging and PageSize are emitted independently, so PageSize is written even when Paging
        /// is false. PageSize is a validated string defaulting to the text "10".
        /// </summary>
        [NodePropertyDefinition, DefaultValue(true), Category("Output")]
        public bool Paging
        {
            get { return this.GetPropertyValue<bool>("Paging"); }
            set { this.SetPropertyValue("Paging", value); }
        }

        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver)), DefaultValue("10"), Category("Output")]
        public string PageSize
        {
            get
            {
                return this.GetPropertyValue<string>("PageSize");
            }
            set
            {
                this.SetPropertyValue("PageSize", value);
            }
        }

        /// <summary>
        /// Emitted in both outputs through Enum.ToString, so the member name is the value written.
        /// </summary>
        [NodePropertyDefinition, Category("Output")]
        public XAxisLabelsEnum XAxisLabels
        {
            get { return this.GetPropertyValue<XAxisLabelsEnum>("XAxisLabels"); }
            set { this.SetPropertyValue("XAxisLabels", value); }
        }

        /// <summary>
        /// ShowValues defaults to true, so a fresh node writes ShowValues="True".
        /// </summary>
        [NodePropertyDefinition, DefaultValue(true), Category("Output")]
        public bool ShowValues
        {
            get { return this.GetPropertyValue<bool>("ShowValues"); }
            set { this.SetPropertyValue("ShowValues", value); }
        }

        /// <summary>
        /// Only ColumnsArea and RowsArea are translated, to "Columns" and "Rows" under
        /// ShowDataLabelsIn; any other value adds no such entry in either output.
        /// </summary>
        [NodePropertyDefinition, Category("Output")]
        public ShowDataLabelsEnum ShowDataLabels
        {
            get { return this.GetPropertyValue<ShowDataLabelsEnum>("ShowDataLabels"); }
            set { this.SetPropertyValue("ShowDataLabels", value); }
        }

        /// <summary>
        /// RememberLayout is on by default, unlike the Appearance flags, which all default to
        /// false.
        /// </summary>
        [NodePropertyDefinition, DefaultValue(true), Category("State management")]
        public bool RememberLayout
        {
            get { return this.GetPropertyValue<bool>("RememberLayout"); }
            set { this.SetPropertyValue("RememberLayout", value); }
        }
        #endregion
        #region Non-Standard API
        /// <summary>
        /// Wraps the attribute list in a self-closing gxQueryViewer element. Each attribute ends in
        /// a space, so the tag ends with two spaces before "/&gt;". The form part is passed through
        /// only so the Object reference can be resolved against its model.
        /// </summary>
        public string GetWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
        {
            return (string)string.Format("<gxQueryViewer {0} />", this.GetUserControlProperties(webFormPart));
        }
        /// <summary>
        /// Builds the attribute list as name="value" pairs, each followed by one space, in a fixed
        /// order. Values are inserted as stored. Booleans are spelled "True" or "False", Type and
        /// XAxisLabels go through ToString, and the chart type, axes selectors and data-label
        /// setting go through switches. The two renderer settings go through
        /// GetValueForQueryRenderEnumHTML.
        /// </summary>
        private string GetUserControlProperties(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
        {
            StringBuilder attributes = new StringBuilder();
            // The control name is looked up by the "QueryViewer" id of the ControlDef attribute,
            // so with InternalName "Sales" this attribute reads ControlName="QueryViewer_Sales".
            attributes.AppendFormat("ControlName=\"{0}\" ", (string)(base.GetControlNameFromId("QueryViewer")));
            attributes.AppendFormat("Height=\"{0}\" ", this.Height);
            attributes.AppendFormat("Width=\"{0}\" ", this.Width);
            attributes.AppendFormat("FontFamily=\"{0}\" ", this.FontFamily);
            attributes.AppendFormat("FontSize=\"{0}\" ", this.FontSize);
            attributes.AppendFormat("FontColor=\"{0}\" ", this.FontColor.Name);
            attributes.AppendFormat("XAxisTitle=\"{0}\" ", this.xAxisTitle);
            attributes.AppendFormat("YAxisTitle=\"{0}\" ", this.yAxisTitle);
            attributes.AppendFormat("AutoRefreshGroup=\"{0}\" ", this.AutoRefreshGroup);
            attributes.AppendFormat("PageSize=\"{0}\" ", this.PageSize);
            attributes.AppendFormat("ExportHeader=\"{0}\" ", this.ExportHeader);
            attributes.AppendFormat("HideMeasuresPropertiesBox=\"{0}\" ", this.HideMeasuresPropertiesBox ? "True" : "False");
            attributes.AppendFormat("ExportToPDF=\"{0}\" ", this.ExportToPDF ? "True" : "False");
            attributes.AppendFormat("UseCache=\"{0}\" ", this.UseCache ? "True" : "False");
            attributes.AppendFormat("RememberLayout=\"{0}\" ", this.RememberLayout ? "True" : "False");
            attributes.AppendFormat("DisableExpandCollapse=\"{0}\" ", this.DisableExpandCollapse ? "True" : "False");
            attributes.AppendFormat("DisableColumnSort=\"{0}\" ", this.DisableColumnSort ? "True" : "False");
            attributes.AppendFormat("ShowValues=\"{0}\" ", this.ShowValues ? "True" : "False");
            attributes.AppendFormat("AutoResize=\"{0}\" ", this.AutoResize ? "True" : "False");
            attributes.AppendFormat("Paging=\"{0}\" ", this.Paging ? "True" : "False");
            attributes.AppendFormat("ExportToXML=\"{0}\" ", this.ExportToXML ? "True" : "False");
            attributes.AppendFormat("ExportToHTML=\"{0}\" ", this.ExportToHTML ? "True" : "False");
            attributes.AppendFormat("ExportToXLS=\"{0}\" ", this.ExportToXLS ? "True" : "False");
            attributes.AppendFormat("ExportToXLSX=\"{0}\" ", this.ExportToXLSX ? "True" : "False");
            attributes.AppendFormat("ShrinkToFit=\"{0}\" ", this.ShrinkToFit ? "True" : "False");
            if (this.Object != (KBObjectReference)null)
            {
                // GetKBObject resolves the stored reference in the model of the form part being
                // generated. Object carries the reference's own text, while ObjectName carries the
                // name of the resolved query.
                KBObject entity = (KBObject)this.Object.GetKBObject((KBModel)webFormPart.Model);
                attributes.AppendFormat("Object=\"{0}\" ", this.Object.ToString());
                attributes.AppendFormat("ObjectName=\"{0}\" ", (string)entity.Name);
            }
            // Variables are bound with a leading "&", written as the entity "&amp;" because it
            // sits inside markup. Each name comes from the VariableDef pattern; with InternalName
            // "Sales" this gives Axes="&amp;Sales_Axes".
            attributes.AppendFormat("Axes=\"&amp;{0}\" ", this.GetVariableNameFromId("Axes"));
            attributes.AppendFormat("DragAndDropData=\"&amp;{0}\" ", this.GetVariableNameFromId("DragAndDropData"));
            attributes.AppendFormat("FilterChangedData=\"&amp;{0}\" ", this.GetVariableNameFromId("FilterChangedData"));
            attributes.AppendFormat("ItemClickData=\"&amp;{0}\" ", this.GetVariableNameFromId("ItemClickData"));
            attributes.AppendFormat("ItemCollapseData=\"&amp;{0}\" ", this.GetVariableNameFromId("ItemCollapseData"));
            attributes.AppendFormat("ItemDoubleClickData=\"&amp;{0}\" ", this.GetVariableNameFromId("ItemDoubleClickData"));
            attributes.AppendFormat("ItemExpandData=\"&amp;{0}\" ", this.GetVariableNameFromId("ItemExpandData"));
            attributes.AppendFormat("Parameters=\"&amp;{0}\" ", this.GetVariableNameFromId("Parameters"));
            // AllowChangeAxesOrder and ExportHeaderHeight come after the variable bindings here,
            // whereas the abstract form adds them among the other flags; only their position
            // differs.
            attributes.AppendFormat("AllowChangeAxesOrder=\"{0}\" ", this.AllowChangeAxesOrder ? "True" : "False");
            attributes.AppendFormat("ExportHeaderHeight=\"{0}\" ", this.ExportHeaderSize);
            attributes.AppendFormat("XAxisLabels=\"{0}\" ", this.XAxisLabels.ToString());
            // The markup uses the viewer's display names, such as "Column 3D" and "Stacked
            // column", not the enum member names. The ampersand in the combined types is escaped
            // as "&amp;". There is no default branch, so a value not listed here emits no
            // ChartType attribute.
            switch (this.ChartType)
            {
                case ChartTypeEnum.Column:
                    {
                        attributes.AppendFormat("ChartType=\"Column\" ");
                        break;
                    }
                case ChartTypeEnum.Column3D:
                    {
                        attributes.AppendFormat("ChartType=\"Column 3D\" ");
                        break;
                    }
                case ChartTypeEnum.StackedColumn:
                    {
                        attributes.AppendFormat("ChartType=\"Stacked column\" ");
                        break;
                    }
                case ChartTypeEnum.StackedColumn3D:
                    {
                        attributes.AppendFormat("ChartType=\"Stacked column 3D\" ");
                        break;
                    }
                case ChartTypeEnum.Bar:
                    {
                        attributes.AppendFormat("ChartType=\"Bar\" ");
                        break;
                    }
                case ChartTypeEnum.StackedBar:
                    {
                        attributes.AppendFormat("ChartType=\"Stacked bar\" ");
                        break;
                    }
                case ChartTypeEnum.Area:
                    {
                        attributes.AppendFormat("ChartType=\"Area\" ");
                        break;
                    }
                case ChartTypeEnum.StackedArea:
                    {
                        attributes.AppendFormat("ChartType=\"Stacked area\" ");
                        break;
                    }
                case ChartTypeEnum.Line:
                    {
                        attributes.AppendFormat("ChartType=\"Line\" ");
                        break;
                    }
                case ChartTypeEnum.Timeline:
                    {
                        attributes.AppendFormat("ChartType=\"Timeline\" ");
                        break;
                    }
                case ChartTypeEnum.Pie:
                    {
                        attributes.AppendFormat("ChartType=\"Pie\" ");
                        break;
                    }
                case ChartTypeEnum.Pie3D:
                    {
                        // Pie3D keeps the member name with no space, unlike "Column 3D" and
                        // "Stacked column 3D" above.
                        attributes.AppendFormat("ChartType=\"Pie3D\" ");
                        break;
                    }
                case ChartTypeEnum.Doughnut:
                    {
                        attributes.AppendFormat("ChartType=\"Doughnut\" ");
                        break;
                    }
                case ChartTypeEnum.Funnel:
                    {
                        attributes.AppendFormat("ChartType=\"Funnel\" ");
                        break;
                    }
                case ChartTypeEnum.ColumnLine:
                    {
                        // With ColumnLine selected, the attribute text is ChartType="Column &amp;
                        // Line", which reads as "Column & Line" once the markup is parsed.
                        attributes.AppendFormat("ChartType=\"Column &amp; Line\" ");
                        break;
                    }
                case ChartTypeEnum.Column3DLine:
                    {
                        attributes.AppendFormat("ChartType=\"Column 3D &amp; Line\" ");
                        break;
                    }
            }
            // The markup uses the viewer's display texts for the selector setting; for example,
            // OnlyFunctionTypeSelector becomes "Indicators only". As with the chart type switch,
            // there is no default branch, so an unlisted value writes no ShowAxesSelectors.
            switch (this.AxesSelectors)
            {
                case AxesSelectorsEnum.BothSelectors:
                    {
                        attributes.AppendFormat("ShowAxesSelectors=\"All\" ");
                        break;
                    }
                case AxesSelectorsEnum.OnlyValuesSelector:
                    {
                        attributes.AppendFormat("ShowAxesSelectors=\"Values only\" ");
                        break;
                    }
                case AxesSelectorsEnum.OnlyFunctionTypeSelector:
                    {
                        attributes.AppendFormat("ShowAxesSelectors=\"Indicators only\" ");
                        break;
                    }
                case AxesSelectorsEnum.NoneSelector:
                    {
                        attributes.AppendFormat("ShowAxesSelectors=\"None\" ");
                        break;
                    }
            }
            switch (this.ShowDataLabels)
            {
                case ShowDataLabelsEnum.ColumnsArea:
                    {
                        attributes.AppendFormat("ShowDataLabelsIn=\"Columns\" ");
                        break;
                    }
                case ShowDataLabelsEnum.RowsArea:
                    {
                        attributes.AppendFormat("ShowDataLabelsIn=\"Rows\" ");
                        break;
                    }
            }
            // Type and the two renderer settings close the list. Type uses the enum member name,
            // so PivotTable is written as Type="PivotTable".
            attributes.AppendFormat("Type=\"{0}\" ", this.Type.ToString());
            attributes.AppendFormat("PreferredRendererForQueryViewerCharts=\"{0}\" ", GetValueForQueryRenderEnumHTML(this.PreferredRendererForQueryViewerCharts));
            attributes.AppendFormat("PreferredRendererForQueryViewerPivotsAndTables=\"{0}\" ", GetValueForQueryRenderEnumHTML(this.PreferredRendererForQueryViewerPivotsAndTables));
            return (string)attributes.ToString();
        }
        /// <summary>
        /// Produces the abstract layout for the control by passing the property dictionary to
        /// WebLayoutHelper.UserControl, with the control name from the "QueryViewer" id and the
        /// control type "QueryViewer". The model given to the helper comes from FormDesignerPart,
        /// while the Object reference inside the dictionary is resolved through webFormPart's
        /// model.
        /// </summary>
        public string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
        {
            Dictionary<string, object> propertiesAbstract = GetQueryPropertiesAbstract(webFormPart);
            return WebLayoutHelper.UserControl((KBModel)this.FormDesignerPart.Model, (string)this.GetControlNameFromId("QueryViewer"), "QueryViewer", propertiesAbstract);
        }
        /// <summary>
        /// Collects the same settings as GetUserControlProperties into a dictionary keyed by
        /// attribute name. Dictionary.Add throws ArgumentException on a repeated key, so each key
        /// must be added at most once; each switch adds its key in one branch only. Unlike the
        /// markup path, titles and AutoRefreshGroup are skipped when null or empty, variable
        /// references use a bare "&amp;" because they are values rather than markup text, and chart
        /// types and selectors use enum-style names.
        /// </summary>
        private Dictionary<string, object> GetQueryPropertiesAbstract(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
        {
            Dictionary<string, object> properties = new Dictionary<string, object>();
            properties.Add("Height", this.Height);
            properties.Add("Width", this.Width);
            properties.Add("FontFamily", this.FontFamily);
            properties.Add("FontSize", this.FontSize);
            properties.Add("FontColor", this.FontColor.Name);
            // An empty title is left out entirely rather than stored as "". With xAxisTitle
            // "Month" and yAxisTitle empty, only XAxisTitle is added.
            if (!string.IsNullOrEmpty(this.xAxisTitle))
            {
                properties.Add("XAxisTitle", this.xAxisTitle);
            }
            if (!string.IsNullOrEmpty(this.yAxisTitle))
            {
                properties.Add("YAxisTitle", this.yAxisTitle);
            }
            if (!string.IsNullOrEmpty(this.AutoRefreshGroup))
            {
                properties.Add("AutoRefreshGroup", this.AutoRefreshGroup);
            }
            // PageSize and ExportHeader are added unconditionally, so an empty ExportHeader is
            // stored as an empty string.
            properties.Add("PageSize", this.PageSize);
            properties.Add("ExportHeader", this.ExportHeader);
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
            properties.Add("ExportHeaderHeight", this.ExportHeaderSize);
            if (this.Object != (KBObjectReference)null)
            {
                KBObject entity = (KBObject)this.Object.GetKBObject((KBModel)webFormPart.Model);
                properties.Add("Object", this.Object.ToString());
                properties.Add("ObjectName", (string)entity.Name);
            }
            // The ampersand is not escaped here: with InternalName "Sales" the value is
            // "&Sales_Axes", where the markup path writes "&amp;Sales_Axes".
            properties.Add("Axes", string.Format("&{0}", (string)(base.GetVariableNameFromId("Axes"))));
            properties.Add("DragAndDropData", string.Format("&{0}", (string)(base.GetVariableNameFromId("DragAndDropData"))));
            properties.Add("FilterChangedData", string.Format("&{0}", (string)(base.GetVariableNameFromId("FilterChangedData"))));
            properties.Add("ItemClickData", string.Format("&{0}", (string)(base.GetVariableNameFromId("ItemClickData"))));
            properties.Add("ItemCollapseData", string.Format("&{0}", (string)(base.GetVariableNameFromId("ItemCollapseData"))));
            properties.Add("ItemDoubleClickData", string.Format("&{0}", (string)(base.GetVariableNameFromId("ItemDoubleClickData"))));
            properties.Add("ItemExpandData", string.Format("&{0}", (string)(base.GetVariableNameFromId("ItemExpandData"))));
            properties.Add("Parameters", string.Format("&{0}", (string)(base.GetVariableNameFromId("Parameters"))));
            properties.Add("PreferredRendererForQueryViewerCharts", GetValueForQueryRenderEnumAbstract(this.PreferredRendererForQueryViewerCharts));
            properties.Add("PreferredRendererForQueryViewerPivotsAndTables", GetValueForQueryRenderEnumAbstract(this.PreferredRendererForQueryViewerPivotsAndTables));
            properties.Add("XAxisLabels", this.XAxisLabels.ToString());
            // Chart types are stored under their enum member names without spaces, so Column3DLine
            // stays "Column3DLine" rather than the markup text "Column 3D &amp; Line". There is no
            // default branch, so an unlisted value adds no ChartType key.
            switch (this.ChartType)
            {
                case ChartTypeEnum.Column:
                    {
                        properties.Add("ChartType", "Column");
                        break;
                    }
                case ChartTypeEnum.Column3D:
                    {
                        properties.Add("ChartType", "Column3D");
                        break;
                    }
                case ChartTypeEnum.StackedColumn:
                    {
                        properties.Add("ChartType", "StackedColumn");
                        break;
                    }
                case ChartTypeEnum.StackedColumn3D:
                    {
                        properties.Add("ChartType", "StackedColumn3D");
                        break;
                    }
                case ChartTypeEnum.Bar:
                    {
                        properties.Add("ChartType", "Bar");
                        break;
                    }
                case ChartTypeEnum.StackedBar:
                    {
                        properties.Add("ChartType", "StackedBar");
                        break;
                    }
                case ChartTypeEnum.Area:
                    {
                        properties.Add("ChartType", "Area");
                        break;
                    }
                case ChartTypeEnum.StackedArea:
                    {
                        properties.Add("ChartType", "StackedArea");
                        break;
                    }
                case ChartTypeEnum.Line:
                    {
                        properties.Add("ChartType", "Line");
                        break;
                    }
                case ChartTypeEnum.Timeline:
                    {
                        properties.Add("ChartType", "Timeline");
                        break;
                    }
                case ChartTypeEnum.Pie:
                    {
                        properties.Add("ChartType", "Pie");
                        break;
                    }
                case ChartTypeEnum.Pie3D:
                    {
                        properties.Add("ChartType", "Pie3D");
                        break;
                    }
                case ChartTypeEnum.Doughnut:
                    {
                        properties.Add("ChartType", "Doughnut");
                        break;
                    }
                case ChartTypeEnum.Funnel:
                    {
                        properties.Add("ChartType", "Funnel");
                        break;
                    }
                case ChartTypeEnum.ColumnLine:
                    {
                        properties.Add("ChartType", "ColumnLine");
                        break;
                    }
                case ChartTypeEnum.Column3DLine:
                    {
                        properties.Add("ChartType", "Column3DLine");
                        break;
                    }
            }
            // Selector values are the enum member names, such as "OnlyFunctionTypeSelector", where
            // the markup path writes "Indicators only".
            switch (this.AxesSelectors)
            {
                case AxesSelectorsEnum.BothSelectors:
                    {
                        properties.Add("ShowAxesSelectors", "BothSelectors");
                        break;
                    }
                case AxesSelectorsEnum.OnlyValuesSelector:
                    {
                        properties.Add("ShowAxesSelectors", "OnlyValuesSelector");
                        break;
                    }
                case AxesSelectorsEnum.OnlyFunctionTypeSelector:
                    {
                        properties.Add("ShowAxesSelectors", "OnlyFunctionTypeSelector");
                        break;
                    }
                case AxesSelectorsEnum.NoneSelector:
                    {
                        properties.Add("ShowAxesSelectors", "NoneSelector");
                        break;
                    }
            }
            // Data-label placement uses the same "Columns" and "Rows" texts as the markup path.
            switch (this.ShowDataLabels)
            {
                case ShowDataLabelsEnum.ColumnsArea:
                    {
                        properties.Add("ShowDataLabelsIn", "Columns");
                        break;
                    }
                case ShowDataLabelsEnum.RowsArea:
                    {
                        properties.Add("ShowDataLabelsIn", "Rows");
                        break;
                    }
            }
            // Type is added last, again as the enum member name.
            properties.Add("Type", this.Type.ToString());
            return properties;
        }
        /// <summary>
        /// Maps a renderer setting for the abstract form: AdobeFlashPlayer gives "flash", and every
        /// other value falls to the default branch, "htmlandjs".
        /// </summary>
        private string GetValueForQueryRenderEnumAbstract(QueryRenderEnum render)
        {
            switch (render)
            {
                case QueryRenderEnum.AdobeFlashPlayer: return @"flash";
                default: return @"htmlandjs";
            }
        }
        /// <summary>
        /// Markup counterpart of the method above: AdobeFlashPlayer gives "AdobeFlashPlayer" and
        /// any other value "JavaScript". A new enum member falls to "JavaScript" here and
        /// "htmlandjs" above unless a case is added to both.
        /// </summary>
        private string GetValueForQueryRenderEnumHTML(QueryRenderEnum render)
        {
            switch (render)
            {
                case QueryRenderEnum.AdobeFlashPlayer: return @"AdobeFlashPlayer";
                default: return @"JavaScript";
            }
        }
        /// <summary>
        /// Supplies the variables the control binds to, as a lazy iterator, so nothing is created
        /// until the caller enumerates. Each step builds a fresh Variable in the web panel's
        /// variable collection, sets its type by parsing a type name in the panel's model, and
        /// yields it with the id used by the VariableDef attributes. A new Variable is made for
        /// each yield, so later steps do not change earlier results. Ten variables are produced,
        /// and the variables part must belong to a WebPanel.
        /// </summary>
        IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varParts)
        {
            WebPanel webPanel = varParts.KBObject as WebPanel;
            Variable var = new Variable(webPanel.Variables);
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
            // "QueryViewerAxes.Axis" names the item type of the Axes collection, giving a
            // single-axis variable with id "Axis"; the Parameters pair below works the same way.
            // Neither output writes these two ids.
            DataType.ParseInto(webPanel.Model, "QueryViewerAxes.Axis", var);
            yield return new FormVariable(var, "Axis");

            var = new Variable(webPanel.Variables);
            DataType.ParseInto(webPanel.Model, "QueryViewerParameters", var);
            yield return new FormVariable(var, "Parameters");

            var = new Variable(webPanel.Variables);
            DataType.ParseInto(webPanel.Model, "QueryViewerParameters.Parameter", var);
            yield return new FormVariable(var, "Parameter");
        }
        /// <summary>
        /// Decides designer visibility by property name, reading Type from the property bag passed
        /// in rather than from this node. Only ChartType can be hidden, and only when Type is
        /// PivotTable or Table; for example, Type = Table returns false, while any other Type keeps
        /// it visible. Every other property name returns true.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "ChartType")
            {
                if (propertyBag.GetPropertyValue<TypeEnum>("Type") == TypeEnum.PivotTable || propertyBag.GetPropertyValue<TypeEnum>("Type") == TypeEnum.Table)
                {
                    return (false);
                }
            }
            return (true);
        }
        /// <summary>
        /// Returns a fixed help page id that does not depend on any property of the node.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 20183;
        }
        #endregion
        #endregion
    }
}
