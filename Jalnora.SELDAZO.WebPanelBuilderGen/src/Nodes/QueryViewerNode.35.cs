/*
 * Defines a designer node for a query viewer user control and turns its property values into page
 * output in two forms: a tag with double-quoted attributes, and a name-to-value dictionary handed
 * to WebLayoutHelper.UserControl. Both writers read the same node properties and point to the same
 * page variables by id. GetVariables builds those variables against the owning web panel, typing
 * each one with a QueryViewer data type. The class attributes supply the name templates that turn
 * the internal name into control and variable names. IsVisibleProperty hides the chart type
 * whenever the output type is a pivot table or a table.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.Helpers;

using LanviRa.Resources;

using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.Types;
using Artech.GXplorer.Common.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using System.ComponentModel;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Artech.Udm.Framework;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("QueryViewer", false, "LanviRa.Resources.Icons, QueryViewer",
		typeof(Icons), InternalNameDescription = "ControlName", CaptionProperties = "InternalName", InternalNameVisible = true)]
    [ControlDef("QueryViewer", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Invisible, "QueryViewer_{InternalName}", false)]
    [VariableDef("Axes", VariableVisibilityType_Enum.Invisible, "{InternalName}_Axes", false)]
    [VariableDef("Axis", VariableVisibilityType_Enum.Invisible, "{InternalName}_Axis", false)]
    [VariableDef("DragAndDropData", VariableVisibilityType_Enum.Invisible, "{InternalName}_DragAndDropData", false)]
    [VariableDef("FilterChangedData", VariableVisibilityType_Enum.Invisible, "{InternalName}_FilterChangedData", false)]
    [VariableDef("ItemClickData", VariableVisibilityType_Enum.Invisible, "{InternalName}_ItemClickData", false)]
    [VariableDef("ItemCollapseData", VariableVisibilityType_Enum.Invisible, "{InternalName}_ItemCollapseData", false)]
    [VariableDef("ItemDoubleClickData", VariableVisibilityType_Enum.Invisible, "{InternalName}_ItemDoubleClickData", false)]
    [VariableDef("ItemExpandData", VariableVisibilityType_Enum.Invisible, "{InternalName}_ItemExpandData", false)]
    [VariableDef("Parameter", VariableVisibilityType_Enum.Invisible, "{InternalName}_Parameter", false)]
    [VariableDef("Parameters", VariableVisibilityType_Enum.Invisible, "{InternalName}_Parameters", false)]
    public partial class QueryViewerNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, INodeIsVisibleProperty
    {

        #region Properties

        // Shows the internal name when one is set. A null or empty InternalName falls back to the
        // base caption, so a node named Sales reads Sales while an unnamed node keeps the default
        // caption.
        public override string InternalCaption
        {
            get
            {
                return (string.IsNullOrEmpty(this.InternalName)) ? base.InternalCaption : this.InternalName;
            }
        }

        //General
        [NodePropertyDefinition]
        [DefaultValue("")]
        [Category("General")]
        public string AutoRefreshGroup
        {
            // Each property reads and writes the node's property bag under a key that spells the
            // property's own name. The getter key and the setter key must stay identical, or a
            // value that was set is not read back. The markup writer always emits
            // AutoRefreshGroup, even when empty, while the dictionary writer adds it only when it
            // is not empty.
            get { return base.GetPropertyValue<string>("AutoRefreshGroup"); }
            set { this.SetPropertyValue("AutoRefreshGroup", value); }
        }

        //Data bindings

        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(QueryObject))]
        [Category("Data Bindings")]
        [DefaultValue("")]
        public KBObjectReference Object
        {
            // A reference to a query object. Both writers emit its text form as Object. When it
            // resolves in the web form's model, they also emit the object's name as ObjectName.
            get { return base.GetPropertyValue<KBObjectReference>("Object"); }
            set { this.SetPropertyValue("Object", value); }
        }

        // Both writers emit this flag, and every other bool property, as the text True or False.
        [NodePropertyDefinition]
        [DefaultValue("false")]
        [Category("Data Bindings")]
        public bool UseCache
        {
            get { return base.GetPropertyValue<bool>("UseCache"); }
            set { this.SetPropertyValue("UseCache", value); }
        }

        // Appearance

        [NodePropertyDefinition]
        [DefaultValue("false")]
        [Category("Appearance")]
        public bool ShrinkToFit
        {
            get { return base.GetPropertyValue<bool>("ShrinkToFit"); }
            set { this.SetPropertyValue("ShrinkToFit", value); }
        }

        [NodePropertyDefinition]
        [DefaultValue("false")]
        [Category("Appearance")]
        public bool AutoResize
        {
            get { return base.GetPropertyValue<bool>("AutoResize"); }
            set { this.SetPropertyValue("AutoResize", value); }
        }

        // Width, Height, FontSize, PageSize and ExportHeaderSize are kept as text checked by
        // MeasureValidResolver. Both writers copy the text unchanged, so a default node gets
        // Width="580" and Height="470".
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [DefaultValue("580")]
        [Category("Appearance")]
        public string Width
        {
            get { return base.GetPropertyValue<string>("Width"); }
            set { this.SetPropertyValue("Width", value); }
        }

        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [DefaultValue("470")]
        [Category("Appearance")]
        public string Height
        {
            get { return base.GetPropertyValue<string>("Height"); }
            set { this.SetPropertyValue("Height", value); }
        }

        [NodePropertyDefinition]
        [DefaultValue("false")]
        [Category("Appearance")]
        public bool HideMeasuresPropertiesBox
        {
            get { return base.GetPropertyValue<bool>("HideMeasuresPropertiesBox"); }
            set { this.SetPropertyValue("HideMeasuresPropertiesBox", value); }
        }

        // The descriptions are the exact texts the markup writer puts in ShowAxesSelectors; for
        // example, OnlyValuesSelector becomes Values only. The dictionary writer uses the member
        // names instead.
        public enum AxesSelectorsEnum
        {
            [Description("All")]
            BothSelectors,
            [Description("Values only")]
            OnlyValuesSelector,
            [Description("Indicators only")]
            OnlyFunctionTypeSelector,
            [Description("None")]
            NoneSelector
        }

        [NodePropertyDefinition]
        [Category("Appearance")]
        public AxesSelectorsEnum AxesSelectors
        {
            get { return base.GetPropertyValue<AxesSelectorsEnum>("AxesSelectors"); }
            set { this.SetPropertyValue("AxesSelectors", value); }
        }

        [NodePropertyDefinition]
        [DefaultValue("false")]
        [Category("Appearance")]
        public bool DisableExpandCollapse
        {
            get { return base.GetPropertyValue<bool>("DisableExpandCollapse"); }
            set { this.SetPropertyValue("DisableExpandCollapse", value); }
        }

        [NodePropertyDefinition]
        [DefaultValue("false")]
        [Category("Appearance")]
        public bool AllowChangeAxesOrder
        {
            get { return base.GetPropertyValue<bool>("AllowChangeAxesOrder"); }
            set { this.SetPropertyValue("AllowChangeAxesOrder", value); }
        }

        [NodePropertyDefinition]
        [DefaultValue("false")]
        [Category("Appearance")]
        public bool DisableColumnSort
        {
            get { return base.GetPropertyValue<bool>("DisableColumnSort"); }
            set { this.SetPropertyValue("DisableColumnSort", value); }
        }

        [NodePropertyDefinition]
        [DefaultValue("Verdana")]
        [Category("Appearance/Font")]
        public string FontFamily
        {
            get { return base.GetPropertyValue<string>("FontFamily"); }
            set { this.SetPropertyValue("FontFamily", value); }
        }

        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [DefaultValue("11")]
        [Category("Appearance/Font")]
        public string FontSize
        {
            get { return base.GetPropertyValue<string>("FontSize"); }
            set { this.SetPropertyValue("FontSize", value); }
        }

        // Both writers emit Color.Name. For a named color this is a name such as Black; for a
        // color built from ARGB values it is a hexadecimal string.
        [NodePropertyDefinition]
        [DefaultValue("Black")]
        [Category("Appearance/Font")]
        public Color FontColor
        {
            get { return base.GetPropertyValue<Color>("FontColor"); }
            set { this.SetPropertyValue("FontColor", value); }
        }

        //Export

        [NodePropertyDefinition]
        [DefaultValue("")]
        [Category("Export")]
        public string ExportHeader
        {
            get { return base.GetPropertyValue<string>("ExportHeader"); }
            set { this.SetPropertyValue("ExportHeader", value); }
        }

        // Written under the attribute and key ExportHeaderHeight in both outputs, not under
        // ExportHeaderSize.
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [DefaultValue("0")]
        [Category("Export")]
        public string ExportHeaderSize
        {
            get { return base.GetPropertyValue<string>("ExportHeaderSize"); }
            set { this.SetPropertyValue("ExportHeaderSize", value); }
        }

        [NodePropertyDefinition]
        [DefaultValue(true)]
        [Category("Export")]
        public bool ExportToXML
        {
            get { return base.GetPropertyValue<bool>("ExportToXML"); }
            set { this.SetPropertyValue("ExportToXML", value); }
        }

        [NodePropertyDefinition]
        [DefaultValue(true)]
        [Category("Export")]
        public bool ExportToHTML
        {
            get { return base.GetPropertyValue<bool>("ExportToHTML"); }
            set { this.SetPropertyValue("ExportToHTML", value); }
        }

        [NodePropertyDefinition]
        [DefaultValue(true)]
        [Category("Export")]
        public bool ExportToXLS
        {
            get { return base.GetPropertyValue<bool>("ExportToXLS"); }
            set { this.SetPropertyValue("ExportToXLS", value); }
        }

        [NodePropertyDefinition]
        [DefaultValue(true)]
        [Category("Export")]
        public bool ExportToXLSX
        {
            get { return base.GetPropertyValue<bool>("ExportToXLSX"); }
            set { this.SetPropertyValue("ExportToXLSX", value); }
        }

        [NodePropertyDefinition]
        [DefaultValue(true)]
        [Category("Export")]
        public bool ExportToPDF
        {
            get { return base.GetPropertyValue<bool>("ExportToPDF"); }
            set { this.SetPropertyValue("ExportToPDF", value); }
        }

        //Output
        public enum AxisTypeEnum
        {
            [Description("")]
            Grouping,
            [Description("Columns")]
            GroupingInCols,
            [Description("Rows")]
            GroupingInRows,
            [Description("Filter")]
            Filter,
            [Description("")]
            FuncType,
            [Description("Function")]
            Function,
        }

        // Neither writer uses these descriptions. Both emit ShowDataLabelsIn as Columns or Rows.
        public enum ShowDataLabelsEnum
        {
            [Description("Columns area")]
            ColumnsArea,
            [Description("Rows area")]
            RowsArea
        };

        // The descriptions match the markup writer's ChartType text except Pie 3D, which the
        // markup writes as Pie3D. The dictionary writer uses member names, except for ColumnLine
        // and Column3DLine, which keep their description text.
        public enum ChartTypeEnum
        {
            [Description("Pie 3D")]
            Pie3D,
            [Description("Column & Line")]
            ColumnLine,
            [Description("Line")]
            Line,
            [Description("Column")]
            Column,
            [Description("Bar")]
            Bar,
            [Description("Timeline")]
            Timeline,
            [Description("Area")]
            Area,
            [Description("Stacked bar")]
            StackedBar,
            [Description("Stacked area")]
            StackedArea,
            [Description("Stacked column")]
            StackedColumn,
            [Description("Column 3D & Line")]
            Column3DLine,
            [Description("Stacked column 3D")]
            StackedColumn3D,
            [Description("Funnel")]
            Funnel,
            [Description("Doughnut")]
            Doughnut,
            [Description("Pie")]
            Pie,
            [Description("Column 3D")]
            Column3D
        }

        // Each writer maps these values through its own helper. The markup gets JavaScript or
        // AdobeFlashPlayer, and the dictionary gets htmlandjs or flash.
        public enum QueryRenderEnum
        {
            [Description(@"Javascript")]
            JavascriptChart,
            [Description("Adobe Flash Player")]
            AdobeFlashPlayer
        }

        // Both writers emit this as its enum member name. IsVisibleProperty reads it from the
        // property bag to decide whether ChartType is shown.
        [NodePropertyDefinition]
        [Category("Output")]
        public TypeEnum Type
        {
            get { return base.GetPropertyValue<TypeEnum>("Type"); }
            set { this.SetPropertyValue("Type", value); }
        }

        // The resolver's argument names Type, the property this one depends on. The visibility
        // rule itself is in IsVisibleProperty.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Type")]
        [Category("Output")]
        public ChartTypeEnum ChartType
        {
            get { return base.GetPropertyValue<ChartTypeEnum>("ChartType"); }
            set { this.SetPropertyValue("ChartType", value); }
        }

        // The markup escapes both titles with SecurityElement.Escape, so a title such as A < B & C
        // is written as A &lt; B &amp; C. The dictionary writer passes them unescaped and leaves
        // them out when empty.
        [NodePropertyDefinition]
        [Category("Output")]
        public string xAxisTitle
        {
            get { return base.GetPropertyValue<string>("xAxisTitle"); }
            set { this.SetPropertyValue("xAxisTitle", value); }
        }

        [NodePropertyDefinition]
        [Category("Output")]
        public string yAxisTitle
        {
            get { return base.GetPropertyValue<string>("yAxisTitle"); }
            set { this.SetPropertyValue("yAxisTitle", value); }
        }

        [NodePropertyDefinition]
        [Category("Output")]
        public QueryRenderEnum PreferredRendererForQueryViewerCharts
        {
            get { return base.GetPropertyValue<QueryRenderEnum>("PreferredRendererForQueryViewerCharts"); }
            set { this.SetPropertyValue("PreferredRendererForQueryViewerCharts", value); }
        }

        [NodePropertyDefinition]
        [Category("Output")]
        public QueryRenderEnum PreferredRendererForQueryViewerPivotsAndTables
        {
            get { return base.GetPropertyValue<QueryRenderEnum>("PreferredRendererForQueryViewerPivotsAndTables"); }
            set { this.SetPropertyValue("PreferredRendererForQueryViewerPivotsAndTables", value); }
        }

        [NodePropertyDefinition]
        [DefaultValue(true)]
        [Category("Output")]
        public bool Paging
        {
            get { return base.GetPropertyValue<bool>("Paging"); }
            set { this.SetPropertyValue("Paging", value); }
        }

        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [DefaultValue("10")]
        [Category("Output")]
        public string PageSize
        {
            get { return base.GetPropertyValue<string>("PageSize"); }
            set { this.SetPropertyValue("PageSize", value); }
        }

        // Both writers emit the member name through ToString, so the 45 degrees choice is written
        // as degrees45, not as its description.
        public enum XAxisLabelsEnum
        {
            [Description("Horizontal")]
            Horizontal,
            [Description("45 degrees")]
            degrees45,
            [Description("Vertical")]
            Vertical
        };


        [NodePropertyDefinition]
        [Category("Output")]
        public XAxisLabelsEnum XAxisLabels
        {
            get { return base.GetPropertyValue<XAxisLabelsEnum>("XAxisLabels"); }
            set { this.SetPropertyValue("XAxisLabels", value); }
        }

        [NodePropertyDefinition]
        [DefaultValue(true)]
        [Category("Output")]
        public bool ShowValues
        {
            get { return base.GetPropertyValue<bool>("ShowValues"); }
            set { this.SetPropertyValue("ShowValues", value); }
        }

        [NodePropertyDefinition]
        [Category("Output")]
        public ShowDataLabelsEnum ShowDataLabels
        {
            get { return base.GetPropertyValue<ShowDataLabelsEnum>("ShowDataLabels"); }
            set { this.SetPropertyValue("ShowDataLabels", value); }
        }

        [NodePropertyDefinition]
        [DefaultValue(true)]
        [Category("State management")]
        public bool RememberLayout
        {
            get { return base.GetPropertyValue<bool>("RememberLayout"); }
            set { this.SetPropertyValue("RememberLayout", value); }
        }
        #endregion

        // Produces the markup tag for the viewer. Every value goes into a double-quoted attribute,
        // so an ampersand is written as "&amp;", as in the variable references and the combined
        // chart type names.
        public string GetWebForm(WebFormPart webFormPart)
        {
            // Every attribute appended by GetUserControlProperties ends with a space, so the
            // attribute list always ends in one before the closing />.
            return String.Format("<gxQueryViewer {0} />", this.GetUserControlProperties(webFormPart));
        }

        // Builds the attribute list in a fixed order, one name="value" pair per append, each
        // followed by a space. Attributes chosen by a switch are left out when the property holds
        // a value the switch does not list. All other attributes are always written, even when
        // empty.
        private string GetUserControlProperties(WebFormPart webFormPart)
        {
            StringBuilder builder = new StringBuilder();
            // The id QueryViewer matches the ControlDef entry on the class, whose template is
            // QueryViewer_{InternalName}.
            builder.AppendFormat("ControlName=\"{0}\" ", this.GetControlNameFromId("QueryViewer"));

            builder.AppendFormat("Height=\"{0}\" ", this.Height);
            builder.AppendFormat("Width=\"{0}\" ", this.Width);
            builder.AppendFormat("FontFamily=\"{0}\" ", this.FontFamily);
            builder.AppendFormat("FontSize=\"{0}\" ", this.FontSize);
            builder.AppendFormat("FontColor=\"{0}\" ", this.FontColor.Name);
            // SecurityElement.Escape returns null for a null title, and AppendFormat writes a null
            // argument as nothing, so the attribute comes out as XAxisTitle="".
            builder.AppendFormat("XAxisTitle=\"{0}\" ", System.Security.SecurityElement.Escape(this.xAxisTitle));
            builder.AppendFormat("YAxisTitle=\"{0}\" ", System.Security.SecurityElement.Escape(this.yAxisTitle));
            builder.AppendFormat("AutoRefreshGroup=\"{0}\" ", this.AutoRefreshGroup);
            builder.AppendFormat("PageSize=\"{0}\" ", this.PageSize);
            builder.AppendFormat("ExportHeader=\"{0}\" ", System.Security.SecurityElement.Escape(this.ExportHeader));
            // From here on, each flag is written as the literal True or False. The dictionary
            // writer uses the same two texts, so both outputs agree on these values.
            builder.AppendFormat("HideMeasuresPropertiesBox=\"{0}\" ", this.HideMeasuresPropertiesBox ? "True" : "False");
            builder.AppendFormat("ExportToPDF=\"{0}\" ", this.ExportToPDF ? "True" : "False");
            builder.AppendFormat("UseCache=\"{0}\" ", this.UseCache ? "True" : "False");
            builder.AppendFormat("RememberLayout=\"{0}\" ", this.RememberLayout ? "True" : "False");
            builder.AppendFormat("DisableExpandCollapse=\"{0}\" ", this.DisableExpandCollapse ? "True" : "False");
            builder.AppendFormat("DisableColumnSort=\"{0}\" ", this.DisableColumnSort ? "True" : "False");
            builder.AppendFormat("ShowValues=\"{0}\" ", this.ShowValues ? "True" : "False");
            builder.AppendFormat("AutoResize=\"{0}\" ", this.AutoResize ? "True" : "False");
            builder.AppendFormat("Paging=\"{0}\" ", this.Paging ? "True" : "False");
            builder.AppendFormat("ExportToXML=\"{0}\" ", this.ExportToXML ? "True" : "False");
            builder.AppendFormat("ExportToHTML=\"{0}\" ", this.ExportToHTML ? "True" : "False");
            builder.AppendFormat("ExportToXLS=\"{0}\" ", this.ExportToXLS ? "True" : "False");
            builder.AppendFormat("ExportToXLSX=\"{0}\" ", this.ExportToXLSX ? "True" : "False");
            builder.AppendFormat("ShrinkToFit=\"{0}\" ", this.ShrinkToFit ? "True" : "False");

            // With no reference set, neither Object nor ObjectName is written.
            if (Object != null)
            {
                // ObjectName is written only when this reference resolves to an object in the
                // model.
                KBObject queryObject = Object.GetKBObject(webFormPart.Model);

                // Object is written from the reference's own text even when the reference does not
                // resolve in the model; only ObjectName depends on resolution.
                builder.AppendFormat("Object=\"{0}\" ", Object.ToString());
                if (queryObject != null)
                    builder.AppendFormat("ObjectName=\"{0}\" ", queryObject.Name);
            }

            // Each event and data attribute points to a page variable declared in GetVariables.
            // The id maps through the VariableDef template, so "Axes" on a node named "Sales"
            // becomes "&amp;Sales_Axes". The variable ids here must match the names yielded there.
            builder.AppendFormat("Axes=\"&amp;{0}\" ", this.GetVariableNameFromId("Axes"));
            builder.AppendFormat("DragAndDropData=\"&amp;{0}\" ", this.GetVariableNameFromId("DragAndDropData"));
            builder.AppendFormat("FilterChangedData=\"&amp;{0}\" ", this.GetVariableNameFromId("FilterChangedData"));
            builder.AppendFormat("ItemClickData=\"&amp;{0}\" ", this.GetVariableNameFromId("ItemClickData"));
            builder.AppendFormat("ItemCollapseData=\"&amp;{0}\" ", this.GetVariableNameFromId("ItemCollapseData"));
            builder.AppendFormat("ItemDoubleClickData=\"&amp;{0}\" ", this.GetVariableNameFromId("ItemDoubleClickData"));
            builder.AppendFormat("ItemExpandData=\"&amp;{0}\" ", this.GetVariableNameFromId("ItemExpandData"));
            builder.AppendFormat("Parameters=\"&amp;{0}\" ", this.GetVariableNameFromId("Parameters"));
            builder.AppendFormat("AllowChangeAxesOrder=\"{0}\" ", this.AllowChangeAxesOrder ? "True" : "False");
            builder.AppendFormat("ExportHeaderHeight=\"{0}\" ", this.ExportHeaderSize);
            builder.AppendFormat("XAxisLabels=\"{0}\" ", this.XAxisLabels.ToString());

            // The markup expects the display text of the chart type, with spaces and "&amp;" for
            // "&". Pie3D is the exception and is written without a space. Any value not listed
            // writes no ChartType attribute.
            switch (this.ChartType)
            {
               
                case ChartTypeEnum.Column:
                    builder.Append("ChartType=\"Column\" ");
                    break;
                case ChartTypeEnum.Column3D:
                    builder.Append("ChartType=\"Column 3D\" ");
                    break;
                case ChartTypeEnum.StackedColumn:
                    builder.Append("ChartType=\"Stacked column\" ");
                    break;
                case ChartTypeEnum.StackedColumn3D:
                    builder.Append("ChartType=\"Stacked column 3D\" ");
                    break;
                case ChartTypeEnum.Bar:
                    builder.Append("ChartType=\"Bar\" ");
                    break;
                case ChartTypeEnum.StackedBar:
                    builder.Append("ChartType=\"Stacked bar\" ");
                    break;
                case ChartTypeEnum.Area:
                    builder.Append("ChartType=\"Area\" ");
                    break;
                case ChartTypeEnum.StackedArea:
                    builder.Append("ChartType=\"Stacked area\" ");
                    break;
                case ChartTypeEnum.Line:
                    builder.Append("ChartType=\"Line\" ");
                    break;
                case ChartTypeEnum.Timeline:
                    builder.Append("ChartType=\"Timeline\" ");
                    break;
                case ChartTypeEnum.Pie:
					builder.Append("ChartType=\"Pie\" ");
                    break;
                case ChartTypeEnum.Pie3D:
                    builder.Append("ChartType=\"Pie3D\" ");
                    break;
                case ChartTypeEnum.Doughnut:
					builder.Append("ChartType=\"Doughnut\" ");
                    break;
                case ChartTypeEnum.Funnel:
                    builder.Append("ChartType=\"Funnel\" ");
                    break;
                case ChartTypeEnum.ColumnLine:
                    builder.Append("ChartType=\"Column &amp; Line\" ");
                    break;
                case ChartTypeEnum.Column3DLine:
                    builder.Append("ChartType=\"Column 3D &amp; Line\" ");
                    break;
            }


            // Writes the description text of each selector choice. A value outside the four
            // members writes no ShowAxesSelectors attribute.
            switch (this.AxesSelectors)
            {
                case AxesSelectorsEnum.BothSelectors:
                    builder.Append("ShowAxesSelectors=\"All\" ");
                    break;
                case AxesSelectorsEnum.OnlyValuesSelector:
                    builder.Append("ShowAxesSelectors=\"Values only\" ");
                    break;
                case AxesSelectorsEnum.OnlyFunctionTypeSelector:
                    builder.Append("ShowAxesSelectors=\"Indicators only\" ");
                    break;
                case AxesSelectorsEnum.NoneSelector:
                    builder.Append("ShowAxesSelectors=\"None\" ");
                    break;
            }
            // A value other than the two areas leaves ShowDataLabelsIn out of the tag.
            switch (this.ShowDataLabels)
            {
                case ShowDataLabelsEnum.ColumnsArea:
					builder.Append("ShowDataLabelsIn=\"Columns\" ");
                    break;
                case ShowDataLabelsEnum.RowsArea:
                    builder.Append("ShowDataLabelsIn=\"Rows\" ");
                    break;
            }



            // Type is written as its enum member name, the same text the dictionary writer uses.
            builder.AppendFormat("Type=\"{0}\" ", this.Type.ToString());
            // Both renderer settings go through the same helper. JavascriptChart gives JavaScript
            // and AdobeFlashPlayer gives AdobeFlashPlayer.
            builder.AppendFormat("PreferredRendererForQueryViewerCharts=\"{0}\" ", this.GetValueForQueryRenderEnumHTML(this.PreferredRendererForQueryViewerCharts));
            builder.AppendFormat("PreferredRendererForQueryViewerPivotsAndTables=\"{0}\" ", this.GetValueForQueryRenderEnumHTML(this.PreferredRendererForQueryViewerPivotsAndTables));

            return builder.ToString();
        }

        // Builds the property dictionary and passes it to WebLayoutHelper.UserControl with the
        // same control name the markup writer uses and the control type QueryViewer. The model
        // passed here comes from FormDesignerPart, while the query reference inside the dictionary
        // is resolved against the web form part's model.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            Dictionary<string, object> parameters = this.GetQueryPropertiesAbstract(webFormPart);

            return WebLayoutHelper.UserControl(this.FormDesignerPart.Model, this.GetControlNameFromId("QueryViewer"), "QueryViewer", parameters);
        }

        // Collects the same settings as GetUserControlProperties, as raw values keyed by attribute
        // name. Unlike the markup, it escapes no text and writes no &amp;, leaves out empty titles
        // and AutoRefreshGroup, and uses member names for ShowAxesSelectors. Each key goes in
        // through Dictionary.Add, which throws ArgumentException if the same key is added twice,
        // so every new setting needs a key not used here.
        private Dictionary<string, object> GetQueryPropertiesAbstract(WebFormPart webFormPart)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();


            parameters.Add("Height", this.Height);
            parameters.Add("Width", this.Width);
            parameters.Add("FontFamily", this.FontFamily);
            parameters.Add("FontSize", this.FontSize);
            parameters.Add("FontColor", this.FontColor.Name);

            // Null or empty titles are left out here, whereas the markup always writes XAxisTitle
            // and YAxisTitle.
            if (!string.IsNullOrEmpty(this.xAxisTitle))
                parameters.Add("XAxisTitle", this.xAxisTitle);
            if (!string.IsNullOrEmpty(this.yAxisTitle))
                parameters.Add("YAxisTitle", this.yAxisTitle);
            if (!string.IsNullOrEmpty(this.AutoRefreshGroup)) 
                parameters.Add("AutoRefreshGroup", this.AutoRefreshGroup);


            parameters.Add("PageSize", this.PageSize);
            // ExportHeader is always added, even when empty, and is not escaped.
            parameters.Add("ExportHeader", this.ExportHeader);
            parameters.Add("HideMeasuresPropertiesBox", this.HideMeasuresPropertiesBox ? "True" : "False");
            parameters.Add("ExportToPDF", this.ExportToPDF ? "True" : "False");
            parameters.Add("UseCache", this.UseCache ? "True" : "False");
            parameters.Add("RememberLayout", this.RememberLayout ? "True" : "False");
            parameters.Add("DisableExpandCollapse", this.DisableExpandCollapse ? "True" : "False");
            parameters.Add("DisableColumnSort", this.DisableColumnSort ? "True" : "False");
            parameters.Add("ShowValues", this.ShowValues ? "True" : "False");
            parameters.Add("AutoResize", this.AutoResize ? "True" : "False");
            parameters.Add("Paging", this.Paging ? "True" : "False");
            parameters.Add("ExportToXML", this.ExportToXML ? "True" : "False");
            parameters.Add("ExportToHTML", this.ExportToHTML ? "True" : "False");
            parameters.Add("ExportToXLS", this.ExportToXLS ? "True" : "False");
            parameters.Add("ExportToXLSX", this.ExportToXLSX ? "True" : "False");
            parameters.Add("ShrinkToFit", this.ShrinkToFit ? "True" : "False");
            parameters.Add("AllowChangeAxesOrder", this.AllowChangeAxesOrder ? "True" : "False");
            parameters.Add("ExportHeaderHeight", this.ExportHeaderSize);

            // Same rule as the markup: Object is added whenever a reference is set, and ObjectName
            // only when the reference resolves in the model.
            if (Object != null)
            {
                KBObject queryObject = Object.GetKBObject(webFormPart.Model);

                parameters.Add("Object", Object.ToString());
                if (queryObject != null)
                    parameters.Add("ObjectName", queryObject.Name);
            }

            // Variable references start with a plain ampersand here, since the dictionary values
            // are not markup. The ids must match those yielded by GetVariables, just as in the
            // markup writer.
            parameters.Add("Axes", string.Format("&{0}", GetVariableNameFromId("Axes")));
            parameters.Add("DragAndDropData", string.Format("&{0}", GetVariableNameFromId("DragAndDropData")));
            parameters.Add("FilterChangedData", string.Format("&{0}", GetVariableNameFromId("FilterChangedData")));
            parameters.Add("ItemClickData", string.Format("&{0}", GetVariableNameFromId("ItemClickData")));
            parameters.Add("ItemCollapseData", string.Format("&{0}", GetVariableNameFromId("ItemCollapseData")));
            parameters.Add("ItemDoubleClickData", string.Format("&{0}", GetVariableNameFromId("ItemDoubleClickData")));
            parameters.Add("ItemExpandData", string.Format("&{0}", GetVariableNameFromId("ItemExpandData")));
            parameters.Add("Parameters", string.Format("&{0}", GetVariableNameFromId("Parameters")));
            // Renderer values use the dictionary's own vocabulary: htmlandjs for anything but
            // AdobeFlashPlayer, and flash for that value.
            parameters.Add("PreferredRendererForQueryViewerCharts", this.GetValueForQueryRenderEnumAbstract(this.PreferredRendererForQueryViewerCharts));
            parameters.Add("PreferredRendererForQueryViewerPivotsAndTables", this.GetValueForQueryRenderEnumAbstract(this.PreferredRendererForQueryViewerPivotsAndTables));
            parameters.Add("XAxisLabels", XAxisLabels.ToString());

            // Chart types use member names, for example StackedColumn3D. ColumnLine and
            // Column3DLine are the exception and use their description text with a raw ampersand.
            // Values not listed add no ChartType key.
            switch (this.ChartType)
            {

                case ChartTypeEnum.Column:
                    parameters.Add("ChartType", "Column");
                    break;
                case ChartTypeEnum.Column3D:
                    parameters.Add("ChartType", "Column3D");
                    break;
                case ChartTypeEnum.StackedColumn:
                    parameters.Add("ChartType", "StackedColumn");
                    break;
                case ChartTypeEnum.StackedColumn3D:
                    parameters.Add("ChartType", "StackedColumn3D");
                    break;
                case ChartTypeEnum.Bar:
                    parameters.Add("ChartType", "Bar");
                    break;
                case ChartTypeEnum.StackedBar:
                    parameters.Add("ChartType", "StackedBar");
                    break;
                case ChartTypeEnum.Area:
                    parameters.Add("ChartType", "Area");
                    break;
                case ChartTypeEnum.StackedArea:
                    parameters.Add("ChartType", "StackedArea");
                    break;
                case ChartTypeEnum.Line:
                    parameters.Add("ChartType", "Line");
                    break;
                case ChartTypeEnum.Timeline:
                    parameters.Add("ChartType", "Timeline");
                    break;
                case ChartTypeEnum.Pie:
                    parameters.Add("ChartType", "Pie");
                    break;
                case ChartTypeEnum.Pie3D:
                    parameters.Add("ChartType", "Pie3D");
                    break;
                case ChartTypeEnum.Doughnut:
                    parameters.Add("ChartType", "Doughnut");
                    break;
                case ChartTypeEnum.Funnel:
                    parameters.Add("ChartType", "Funnel");
                    break;
                case ChartTypeEnum.ColumnLine:
                    parameters.Add("ChartType", "Column & Line");
                    break;
                case ChartTypeEnum.Column3DLine:
                    parameters.Add("ChartType", "Column 3D & Line");
                    break;
            }

            // Selector choices use the member names here, where the markup uses the descriptions,
            // so NoneSelector is passed as NoneSelector rather than None.
            switch (this.AxesSelectors)
            {
                case AxesSelectorsEnum.BothSelectors:
                    parameters.Add("ShowAxesSelectors", "BothSelectors");
                    break;
                case AxesSelectorsEnum.OnlyValuesSelector:
                    parameters.Add("ShowAxesSelectors", "OnlyValuesSelector");
                    break;
                case AxesSelectorsEnum.OnlyFunctionTypeSelector:
                    parameters.Add("ShowAxesSelectors", "OnlyFunctionTypeSelector");
                    break;
                case AxesSelectorsEnum.NoneSelector:
                    parameters.Add("ShowAxesSelectors", "NoneSelector");
                    break;
            }
            // A value other than the two areas adds no ShowDataLabelsIn key.
            switch (this.ShowDataLabels)
            {
                case ShowDataLabelsEnum.ColumnsArea:
                    parameters.Add("ShowDataLabelsIn", "Columns");
                    break;
                case ShowDataLabelsEnum.RowsArea:
                    parameters.Add("ShowDataLabelsIn", "Rows");
                    break;
            }

            parameters.Add("Type", this.Type.ToString());

            return parameters;
        }

        // Treats every value other than AdobeFlashPlayer, including JavascriptChart and any
        // out-of-range value, as the htmlandjs renderer.
        private string GetValueForQueryRenderEnumAbstract(QueryRenderEnum render)
        {
            if (render != QueryRenderEnum.AdobeFlashPlayer)
                return "htmlandjs";
            else
                return "flash";
        }

        // Same split as the dictionary helper, but with the markup's texts: anything but
        // AdobeFlashPlayer becomes JavaScript.
        private string GetValueForQueryRenderEnumHTML(QueryRenderEnum render)
        {
            if (render != QueryRenderEnum.AdobeFlashPlayer)
                return "JavaScript";
            else
                return "AdobeFlashPlayer";
        }

        // Lazily yields ten variables, each created against the web panel's variable collection
        // and typed by name through DataType.ParseInto. The second FormVariable argument is the id
        // that the VariableDef templates turn into the final name; for example, Axes becomes
        // {InternalName}_Axes. Nothing runs until the caller enumerates, and each new enumeration
        // creates new Variable objects.
        IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varParts)
        {
            // The code expects the VariablesPart's owner to be a WebPanel, because panel.Variables
            // and panel.Model are read from it for every variable.
            WebPanel panel = varParts.KBObject as WebPanel;

            // Declare DragAndDropData Variables
            Variable tempVar = new Variable(panel.Variables);
            DataType.ParseInto(panel.Model, "QueryViewerDragAndDropData", tempVar);
            yield return new FormVariable(tempVar, "DragAndDropData");

            // Declare ItemExpandData Variables
            tempVar = new Variable(panel.Variables);
            DataType.ParseInto(panel.Model, "QueryViewerItemExpandData", tempVar);
            yield return new FormVariable(tempVar, "ItemExpandData");

            // Declare ItemCollapseData Variables
            tempVar = new Variable(panel.Variables);
            DataType.ParseInto(panel.Model, "QueryViewerItemCollapseData", tempVar);
            yield return new FormVariable(tempVar, "ItemCollapseData");

            // Declare FilterChangedData Variables
            tempVar = new Variable(panel.Variables);
            DataType.ParseInto(panel.Model, "QueryViewerFilterChangedData", tempVar);
            yield return new FormVariable(tempVar, "FilterChangedData");

            // Declare ItemClickData Variables
            tempVar = new Variable(panel.Variables);
            DataType.ParseInto(panel.Model, "QueryViewerItemClickData", tempVar);
            yield return new FormVariable(tempVar, "ItemClickData");

            // Declare ItemDoubleClickData Variables
            tempVar = new Variable(panel.Variables);
            DataType.ParseInto(panel.Model, "QueryViewerItemDoubleClickData", tempVar);
            yield return new FormVariable(tempVar, "ItemDoubleClickData");

            // Declare Axes Variables
            tempVar = new Variable(panel.Variables);
            DataType.ParseInto(panel.Model, "QueryViewerAxes", tempVar);
            yield return new FormVariable(tempVar, "Axes");

            // Declare Axis Variables
            tempVar = new Variable(panel.Variables);
            // Axis is typed with a dotted name built on QueryViewerAxes, the type yielded just
            // before it.
            DataType.ParseInto(panel.Model, "QueryViewerAxes.Axis", tempVar);
            yield return new FormVariable(tempVar, "Axis");

            // Declare Parameters Variables
            tempVar = new Variable(panel.Variables);
            DataType.ParseInto(panel.Model, "QueryViewerParameters", tempVar);
            yield return new FormVariable(tempVar, "Parameters");

            // Declare Parameter Variables
            tempVar = new Variable(panel.Variables);
            // Parameter is typed with a dotted name built on QueryViewerParameters, in the same
            // way as Axis.
            DataType.ParseInto(panel.Model, "QueryViewerParameters.Parameter", tempVar);
            yield return new FormVariable(tempVar, "Parameter");
        }

        // Returns false only when the property is ChartType and Type is PivotTable or Table. Every
        // other property name, and ChartType with any other Type, is visible. Type is read from
        // the passed property bag, not from this node.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            return (propertyName != "ChartType" || (propertyBag.GetPropertyValue<TypeEnum>("Type") != TypeEnum.PivotTable &&
                propertyBag.GetPropertyValue<TypeEnum>("Type") != TypeEnum.Table));
        }

        public override int GetHelpPageId()
        {
            // A constant, so every QueryViewer node opens the same help page.
            return 20183; 
        }
    }
}
