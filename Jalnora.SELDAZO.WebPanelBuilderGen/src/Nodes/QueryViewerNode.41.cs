/*
 * Turns one designer node into the markup, or the property dictionary, that places a query viewer
 * user control on a web panel, and declares the form variables that control is bound to. Every
 * setting lives in the node's property bag under a string key, and both output paths read those
 * same values. GetWebForm builds an attribute string inside a gxQueryViewer tag, while
 * GetAbstractWebForm hands a dictionary to WebLayoutHelper.UserControl, with its own spelling for
 * several enum values. Variable names come from GetVariableNameFromId, which must match the ids
 * declared in the VariableDef attributes and yielded by GetVariables. IsVisibleProperty hides
 * ChartType when the output is a table or pivot table.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Udm.Framework;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Types;
using Artech.GXplorer.Common.Objects;
using Artech.Genexus.Common.Parts;
using System.ComponentModel;
using System.Drawing;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Common.Services;
using Artech.Common.Properties;
using Artech.Genexus.Common.Resolvers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("QueryViewer", false, "LanviRa.Resources.Icons, QueryViewer", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
    [ControlDef("QueryViewer", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.HideAttribute, "QueryViewer_{InternalName}", false)]
    [VariableDef("ItemDoubleClickData", VariableVisibilityType_Enum.EditableAttribute, "{InternalName}_ItemDoubleClickData", false)]
    [VariableDef("Axes", VariableVisibilityType_Enum.EditableAttribute, "{InternalName}_Axes", false)]
    [VariableDef("ItemCollapseData", VariableVisibilityType_Enum.EditableAttribute, "{InternalName}_ItemCollapseData", false)]
    [VariableDef("ItemClickData", VariableVisibilityType_Enum.EditableAttribute, "{InternalName}_ItemClickData", false)]
    [VariableDef("Parameter", VariableVisibilityType_Enum.EditableAttribute, "{InternalName}_Parameter", false)]
    [VariableDef("Parameters", VariableVisibilityType_Enum.EditableAttribute, "{InternalName}_Parameters", false)]
    [VariableDef("Axis", VariableVisibilityType_Enum.EditableAttribute, "{InternalName}_Axis", false)]
    [VariableDef("DragAndDropData", VariableVisibilityType_Enum.EditableAttribute, "{InternalName}_DragAndDropData", false)]
    [VariableDef("FilterChangedData", VariableVisibilityType_Enum.EditableAttribute, "{InternalName}_FilterChangedData", false)]
    [VariableDef("ItemExpandData", VariableVisibilityType_Enum.EditableAttribute, "{InternalName}_ItemExpandData", false)]
    public partial class QueryViewerNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, INodeIsVisibleProperty
    {

        // Falls back to the base caption whenever InternalName is null or empty, so a node with no
        // name still shows a caption; once named, the name alone is shown.
        public override string InternalCaption { get { return string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName; } }

        // Each property below keeps its value in the property bag under a key spelled exactly like
        // the property, so renaming a key string detaches any value already stored under the old
        // one.
        [Category("General")]
        [NodePropertyDefinition]
        [DefaultValue("")]
        public string AutoRefreshGroup
        {
            get { return GetPropertyValue<string>("AutoRefreshGroup"); }
            set { SetPropertyValue("AutoRefreshGroup", value); }
        }

        // Holds a reference to a query object, not the object itself; the form builders resolve it
        // against the model each time they run and may get null back.
        [Category("Data Bindings")]
        [NodePropertyDefinition]
        [DefaultValue("")]
        [KBObjectReferenceSettingsAttribute(typeof(QueryObject))]
        public KBObjectReference Object
        {
            get { return GetPropertyValue<KBObjectReference>("Object"); }
            set { SetPropertyValue("Object", value); }
        }

        [Category("Data Bindings")]
        [NodePropertyDefinition]
        [DefaultValue("false")]
        public bool UseCache
        {
            get { return GetPropertyValue<bool>("UseCache"); }
            set { SetPropertyValue("UseCache", value); }
        }

        [Category("Appearance")]
        [NodePropertyDefinition]
        [DefaultValue("false")]
        public bool ShrinkToFit
        {
            get { return GetPropertyValue<bool>("ShrinkToFit"); }
            set { SetPropertyValue("ShrinkToFit", value); }
        }

        [Category("Appearance")]
        [NodePropertyDefinition]
        [DefaultValue("false")]
        public bool AutoResize
        {
            get { return GetPropertyValue<bool>("AutoResize"); }
            set { SetPropertyValue("AutoResize", value); }
        }

        // Width and Height are strings checked by MeasureValidResolver rather than numbers, and
        // they are copied into the output as entered, so a default node renders 580 by 470.
        [Category("Appearance")]
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [DefaultValue("580")]
        public string Width
        {
            get { return GetPropertyValue<string>("Width"); }
            set { SetPropertyValue("Width", value); }
        }

        [Category("Appearance")]
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [DefaultValue("470")]
        public string Height
        {
            get { return GetPropertyValue<string>("Height"); }
            set { SetPropertyValue("Height", value); }
        }

        [Category("Appearance")]
        [NodePropertyDefinition]
        [DefaultValue("false")]
        public bool HideMeasuresPropertiesBox
        {
            get { return GetPropertyValue<bool>("HideMeasuresPropertiesBox"); }
            set { SetPropertyValue("HideMeasuresPropertiesBox", value); }
        }

        // Has no DefaultValue attribute, so its initial value is whatever the property bag returns
        // for an unset enum.
        [Category("Appearance")]
        [NodePropertyDefinition]
        public AxesSelectorsEnum AxesSelectors
        {
            get { return GetPropertyValue<AxesSelectorsEnum>("AxesSelectors"); }
            set { SetPropertyValue("AxesSelectors", value); }
        }

        [Category("Appearance")]
        [NodePropertyDefinition]
        [DefaultValue("false")]
        public bool DisableExpandCollapse
        {
            get { return GetPropertyValue<bool>("DisableExpandCollapse"); }
            set { SetPropertyValue("DisableExpandCollapse", value); }
        }

        [Category("Appearance")]
        [NodePropertyDefinition]
        [DefaultValue("false")]
        public bool AllowChangeAxesOrder
        {
            get { return GetPropertyValue<bool>("AllowChangeAxesOrder"); }
            set { SetPropertyValue("AllowChangeAxesOrder", value); }
        }

        [Category("Appearance")]
        [NodePropertyDefinition]
        [DefaultValue("false")]
        public bool DisableColumnSort
        {
            get { return GetPropertyValue<bool>("DisableColumnSort"); }
            set { SetPropertyValue("DisableColumnSort", value); }
        }

        [Category("Appearance/Font")]
        [NodePropertyDefinition]
        [DefaultValue("Verdana")]
        public string FontFamily
        {
            get { return GetPropertyValue<string>("FontFamily"); }
            set { SetPropertyValue("FontFamily", value); }
        }

        [Category("Appearance/Font")]
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [DefaultValue("11")]
        public string FontSize
        {
            get { return GetPropertyValue<string>("FontSize"); }
            set { SetPropertyValue("FontSize", value); }
        }

        // Only the Color's Name reaches the output: a named color such as Black gives "Black",
        // while a color built from ARGB values gives its hex ARGB digits instead.
        [Category("Appearance/Font")]
        [NodePropertyDefinition]
        [DefaultValue("Black")]
        public Color FontColor
        {
            get { return GetPropertyValue<Color>("FontColor"); }
            set { SetPropertyValue("FontColor", value); }
        }

        [Category("Export")]
        [NodePropertyDefinition]
        [DefaultValue("")]
        public string ExportHeader
        {
            get { return GetPropertyValue<string>("ExportHeader"); }
            set { SetPropertyValue("ExportHeader", value); }
        }

        // Stored as ExportHeaderSize but written to both outputs under the key ExportHeaderHeight.
        [Category("Export")]
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [DefaultValue("0")]
        public string ExportHeaderSize
        {
            get { return GetPropertyValue<string>("ExportHeaderSize"); }
            set { SetPropertyValue("ExportHeaderSize", value); }
        }

        [Category("Export")]
        [NodePropertyDefinition]
        [DefaultValue(true)]
        public bool ExportToXML
        {
            get { return GetPropertyValue<bool>("ExportToXML"); }
            set { SetPropertyValue("ExportToXML", value); }
        }

        [Category("Export")]
        [NodePropertyDefinition]
        [DefaultValue(true)]
        public bool ExportToHTML
        {
            get { return GetPropertyValue<bool>("ExportToHTML"); }
            set { SetPropertyValue("ExportToHTML", value); }
        }

        [Category("Export")]
        [NodePropertyDefinition]
        [DefaultValue(true)]
        public bool ExportToXLS
        {
            get { return GetPropertyValue<bool>("ExportToXLS"); }
            set { SetPropertyValue("ExportToXLS", value); }
        }

        [Category("Export")]
        [NodePropertyDefinition]
        [DefaultValue(true)]
        public bool ExportToXLSX
        {
            get { return GetPropertyValue<bool>("ExportToXLSX"); }
            set { SetPropertyValue("ExportToXLSX", value); }
        }

        [Category("Export")]
        [NodePropertyDefinition]
        [DefaultValue(true)]
        public bool ExportToPDF
        {
            get { return GetPropertyValue<bool>("ExportToPDF"); }
            set { SetPropertyValue("ExportToPDF", value); }
        }

        // Type drives two things: its enum name is written as the Type attribute, and
        // IsVisibleProperty reads it to decide whether ChartType is shown.
        [Category("Output")]
        [NodePropertyDefinition]
        public TypeEnum Type
        {
            get { return GetPropertyValue<TypeEnum>("Type"); }
            set { SetPropertyValue("Type", value); }
        }

        // The resolver attribute names Type, the property whose value IsVisibleProperty checks
        // before showing this one.
        [Category("Output")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Type")]
        public ChartTypeEnum ChartType
        {
            get { return GetPropertyValue<ChartTypeEnum>("ChartType"); }
            set { SetPropertyValue("ChartType", value); }
        }

        // The property is spelled with a lowercase x, but the outputs write it as XAxisTitle; the
        // same holds for yAxisTitle.
        [Category("Output")]
        [NodePropertyDefinition]
        public string xAxisTitle
        {
            get { return GetPropertyValue<string>("xAxisTitle"); }
            set { SetPropertyValue("xAxisTitle", value); }
        }

        [Category("Output")]
        [NodePropertyDefinition]
        public string yAxisTitle
        {
            get { return GetPropertyValue<string>("yAxisTitle"); }
            set { SetPropertyValue("yAxisTitle", value); }
        }

        // The two renderer properties are written through helper methods that map each enum value
        // to a different string for the markup and for the dictionary.
        [Category("Output")]
        [NodePropertyDefinition]
        public QueryRenderEnum PreferredRendererForQueryViewerCharts
        {
            get { return GetPropertyValue<QueryRenderEnum>("PreferredRendererForQueryViewerCharts"); }
            set { SetPropertyValue("PreferredRendererForQueryViewerCharts", value); }
        }

        [Category("Output")]
        [NodePropertyDefinition]
        public QueryRenderEnum PreferredRendererForQueryViewerPivotsAndTables
        {
            get { return GetPropertyValue<QueryRenderEnum>("PreferredRendererForQueryViewerPivotsAndTables"); }
            set { SetPropertyValue("PreferredRendererForQueryViewerPivotsAndTables", value); }
        }

        [Category("Output")]
        [NodePropertyDefinition]
        [DefaultValue(true)]
        public bool Paging
        {
            get { return GetPropertyValue<bool>("Paging"); }
            set { SetPropertyValue("Paging", value); }
        }

        // Kept as a measure string and copied out unchanged, whether or not Paging is on.
        [Category("Output")]
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [DefaultValue("10")]
        public string PageSize
        {
            get { return GetPropertyValue<string>("PageSize"); }
            set { SetPropertyValue("PageSize", value); }
        }

        [Category("Output")]
        [NodePropertyDefinition]
        public XAxisLabelsEnum XAxisLabels
        {
            get { return GetPropertyValue<XAxisLabelsEnum>("XAxisLabels"); }
            set { SetPropertyValue("XAxisLabels", value); }
        }

        [Category("Output")]
        [NodePropertyDefinition]
        [DefaultValue(true)]
        public bool ShowValues
        {
            get { return GetPropertyValue<bool>("ShowValues"); }
            set { SetPropertyValue("ShowValues", value); }
        }

        [Category("Output")]
        [NodePropertyDefinition]
        public ShowDataLabelsEnum ShowDataLabels
        {
            get { return GetPropertyValue<ShowDataLabelsEnum>("ShowDataLabels"); }
            set { SetPropertyValue("ShowDataLabels", value); }
        }

        [Category("State management")]
        [NodePropertyDefinition]
        [DefaultValue(true)]
        public bool RememberLayout
        {
            get { return GetPropertyValue<bool>("RememberLayout"); }
            set { SetPropertyValue("RememberLayout", value); }
        }

        // Wraps the attribute string in a self-closing gxQueryViewer tag; the attribute text
        // already ends with a space, so the result reads as "<gxQueryViewer ... />".
        public string GetWebForm(WebFormPart webFormPart)
        {
            return string.Format("<gxQueryViewer {0} />", this.GetUserControlProperties(webFormPart));
        }

        // Builds one long attribute list, each entry written as Name="value" followed by a space.
        // Booleans become "True" or "False", enum values become display text, and bound variables
        // become ampersand references. Unlike the dictionary path, empty titles and an empty
        // AutoRefreshGroup are still written as empty attributes.
        private string GetUserControlProperties(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            // The id passed here is the one declared in the ControlDef attribute, so both must
            // change together.
            sb.AppendFormat("ControlName=\"{0}\" ", this.GetControlNameFromId("QueryViewer"));
            sb.AppendFormat("Height=\"{0}\" ", Height);
            sb.AppendFormat("Width=\"{0}\" ", Width);
            sb.AppendFormat("FontFamily=\"{0}\" ", FontFamily);
            sb.AppendFormat("FontSize=\"{0}\" ", FontSize);
            sb.AppendFormat("FontColor=\"{0}\" ", FontColor.Name);
            sb.AppendFormat("XAxisTitle=\"{0}\" ", xAxisTitle);
            sb.AppendFormat("YAxisTitle=\"{0}\" ", yAxisTitle);
            sb.AppendFormat("AutoRefreshGroup=\"{0}\" ", AutoRefreshGroup);
            sb.AppendFormat("PageSize=\"{0}\" ", PageSize);
            sb.AppendFormat("ExportHeader=\"{0}\" ", ExportHeader);
            // Each flag is written as the literal text "True" or "False" rather than through
            // bool.ToString, which keeps the casing fixed; for example, HideMeasuresPropertiesBox
            // left at false gives HideMeasuresPropertiesBox="False".
            sb.AppendFormat("HideMeasuresPropertiesBox=\"{0}\" ", HideMeasuresPropertiesBox ? "True" : "False");
            sb.AppendFormat("ExportToPDF=\"{0}\" ", ExportToPDF ? "True" : "False");
            sb.AppendFormat("UseCache=\"{0}\" ", UseCache ? "True" : "False");
            sb.AppendFormat("RememberLayout=\"{0}\" ", RememberLayout ? "True" : "False");
            sb.AppendFormat("DisableExpandCollapse=\"{0}\" ", DisableExpandCollapse ? "True" : "False");
            sb.AppendFormat("DisableColumnSort=\"{0}\" ", DisableColumnSort ? "True" : "False");
            sb.AppendFormat("ShowValues=\"{0}\" ", ShowValues ? "True" : "False");
            sb.AppendFormat("AutoResize=\"{0}\" ", AutoResize ? "True" : "False");
            sb.AppendFormat("Paging=\"{0}\" ", Paging ? "True" : "False");
            sb.AppendFormat("ExportToXML=\"{0}\" ", ExportToXML ? "True" : "False");
            sb.AppendFormat("ExportToHTML=\"{0}\" ", ExportToHTML ? "True" : "False");
            sb.AppendFormat("ExportToXLS=\"{0}\" ", ExportToXLS ? "True" : "False");
            sb.AppendFormat("ExportToXLSX=\"{0}\" ", ExportToXLSX ? "True" : "False");
            sb.AppendFormat("ShrinkToFit=\"{0}\" ", this.ShrinkToFit ? "True" : "False");

            // With no object reference set, neither Object nor ObjectName is written.
            if (this.Object != null)
            {
                KBObject o = this.Object.GetKBObject(webFormPart.Model);
                sb.AppendFormat("Object=\"{0}\" ", this.Object.ToString());
                // ObjectName is added only when the reference resolves in the web form's model; a
                // dangling reference still yields the Object attribute but no name.
                if (o != null) sb.AppendFormat("ObjectName=\"{0}\" ", o.Name);
            }

            // The bound variables are written as "&name". The ampersand is entered as "&amp;"
            // because this text is markup. Each name is resolved from the matching VariableDef id
            // above, so these ids must stay in step with the attributes and with GetVariables.
            sb.AppendFormat("Axes=\"&amp;{0}\" ", GetVariableNameFromId("Axes"));
            sb.AppendFormat("DragAndDropData=\"&amp;{0}\" ", GetVariableNameFromId("DragAndDropData"));
            sb.AppendFormat("FilterChangedData=\"&amp;{0}\" ", GetVariableNameFromId("FilterChangedData"));
            sb.AppendFormat("ItemClickData=\"&amp;{0}\" ", GetVariableNameFromId("ItemClickData"));
            sb.AppendFormat("ItemCollapseData=\"&amp;{0}\" ", GetVariableNameFromId("ItemCollapseData"));
            sb.AppendFormat("ItemDoubleClickData=\"&amp;{0}\" ", GetVariableNameFromId("ItemDoubleClickData"));
            sb.AppendFormat("ItemExpandData=\"&amp;{0}\" ", GetVariableNameFromId("ItemExpandData"));
            sb.AppendFormat("Parameters=\"&amp;{0}\" ", GetVariableNameFromId("Parameters"));

            sb.AppendFormat("AllowChangeAxesOrder=\"{0}\" ", this.AllowChangeAxesOrder ? "True" : "False");
            // The node property is ExportHeaderSize, yet the attribute is named
            // ExportHeaderHeight, and the dictionary path uses the same key.
            sb.AppendFormat("ExportHeaderHeight=\"{0}\" ", this.ExportHeaderSize);

            // Written through the enum's ToString, so the attribute carries the member name of
            // XAxisLabelsEnum.
            sb.AppendFormat("XAxisLabels=\"{0}\" ", XAxisLabels.ToString());

            // Maps each chart type to its display text. A value that matches none of the cases
            // writes no ChartType attribute at all, rather than failing.
            switch (ChartType)
            {
                case ChartTypeEnum.Column:
                    sb.Append("ChartType=\"Column\" ");
                    break;
                case ChartTypeEnum.Column3D:
                    sb.Append("ChartType=\"Column 3D\" ");
                    break;
                case ChartTypeEnum.StackedColumn:
                    sb.Append("ChartType=\"Stacked column\" ");
                    break;
                case ChartTypeEnum.StackedColumn3D:
                    sb.Append("ChartType=\"Stacked column 3D\" ");
                    break;
                case ChartTypeEnum.Bar:
                    sb.Append("ChartType=\"Bar\" ");
                    break;
                case ChartTypeEnum.StackedBar:
                    sb.Append("ChartType=\"Stacked bar\" ");
                    break;
                case ChartTypeEnum.Area:
                    sb.Append("ChartType=\"Area\" ");
                    break;
                case ChartTypeEnum.StackedArea:
                    sb.Append("ChartType=\"Stacked area\" ");
                    break;
                case ChartTypeEnum.Line:
                    sb.Append("ChartType=\"Line\" ");
                    break;
                case ChartTypeEnum.Timeline:
                    sb.Append("ChartType=\"Timeline\" ");
                    break;
                case ChartTypeEnum.Pie:
                    sb.Append("ChartType=\"Pie\" ");
                    break;
                case ChartTypeEnum.Pie3D:
                    sb.Append("ChartType=\"Pie3D\" ");
                    break;
                case ChartTypeEnum.Doughnut:
                    sb.Append("ChartType=\"Doughnut\" ");
                    break;
                case ChartTypeEnum.Funnel:
                    sb.Append("ChartType=\"Funnel\" ");
                    break;
                case ChartTypeEnum.ColumnLine:
                    // The ampersand in the display text is written as "&amp;" because it sits
                    // inside markup; Column3DLine below follows the same rule.
                    sb.Append("ChartType=\"Column &amp; Line\" ");
                    break;
                case ChartTypeEnum.Column3DLine:
                    sb.Append("ChartType=\"Column 3D &amp; Line\" ");
                    break;
            }

            // The markup uses readable labels here, while the dictionary path uses the enum member
            // names; for example, OnlyFunctionTypeSelector becomes "Indicators only" here but
            // stays "OnlyFunctionTypeSelector" there. Unmatched values write nothing.
            switch (AxesSelectors)
            {
                case AxesSelectorsEnum.BothSelectors:
                    sb.Append("ShowAxesSelectors=\"All\" ");
                    break;
                case AxesSelectorsEnum.OnlyValuesSelector:
                    sb.Append("ShowAxesSelectors=\"Values only\" ");
                    break;
                case AxesSelectorsEnum.OnlyFunctionTypeSelector:
                    sb.Append("ShowAxesSelectors=\"Indicators only\" ");
                    break;
                case AxesSelectorsEnum.NoneSelector:
                    sb.Append("ShowAxesSelectors=\"None\" ");
                    break;
            }

            // Only the two area values have cases, so any other ShowDataLabels value leaves out
            // the ShowDataLabelsIn attribute.
            switch (ShowDataLabels)
            {
                case ShowDataLabelsEnum.ColumnsArea:
                    sb.Append("ShowDataLabelsIn=\"Columns\" ");
                    break;
                case ShowDataLabelsEnum.RowsArea:
                    sb.Append("ShowDataLabelsIn=\"Rows\" ");
                    break;
            }

            // Type's enum member name is written directly, with no mapping table.
            sb.AppendFormat("Type=\"{0}\" ", Type.ToString());

            // Both renderer attributes go through the HTML mapping, which returns enum-style names
            // rather than the short codes the dictionary path uses.
            sb.AppendFormat("PreferredRendererForQueryViewerCharts=\"{0}\" ", GetValueForQueryRenderEnumHTML(PreferredRendererForQueryViewerCharts));
            sb.AppendFormat("PreferredRendererForQueryViewerPivotsAndTables=\"{0}\" ", GetValueForQueryRenderEnumHTML(PreferredRendererForQueryViewerPivotsAndTables));

            return sb.ToString();
        }

        // Builds the same control as GetWebForm but as a key-value dictionary passed to
        // WebLayoutHelper.UserControl. The control name comes from the same ControlDef id, and the
        // model comes from FormDesignerPart rather than from the webFormPart argument.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            Dictionary<string, object> properties = this.GetQueryPropertiesAbstract(webFormPart);
            // webFormPart is used only inside GetQueryPropertiesAbstract to resolve the query
            // object; the model passed here comes from the node's own designer part.
            return WebLayoutHelper.UserControl(this.FormDesignerPart.Model, this.GetControlNameFromId("QueryViewer"), "QueryViewer", properties);
        }

        // Collects the control's properties as strings keyed by attribute name. Each key is added
        // once per call, which matters because Dictionary.Add throws on a repeated key, so a
        // second Add of any key here would raise an exception. Several values differ from the
        // markup path: enums use member names and renderers use short codes.
        private Dictionary<string, object> GetQueryPropertiesAbstract(WebFormPart webFormPart)
        {
            Dictionary<string, object> properties = new Dictionary<string, object>();

            properties.Add("Height", Height);
            properties.Add("Width", Width);
            properties.Add("FontFamily", FontFamily);
            properties.Add("FontSize", FontSize);
            properties.Add("FontColor", FontColor.Name);
            // Unlike the markup path, empty titles and an empty AutoRefreshGroup are left out
            // instead of being added as empty strings; for example, xAxisTitle "" adds no
            // XAxisTitle key at all.
            if (!string.IsNullOrEmpty(xAxisTitle)) properties.Add("XAxisTitle", xAxisTitle);
            if (!string.IsNullOrEmpty(yAxisTitle)) properties.Add("YAxisTitle", yAxisTitle);
            if (!string.IsNullOrEmpty(AutoRefreshGroup)) properties.Add("AutoRefreshGroup", AutoRefreshGroup);
            // PageSize and ExportHeader are added even when empty, unlike the optional keys just
            // above.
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

            // Same resolution rule as the markup path: Object is added whenever a reference is
            // set, and ObjectName only if it resolves in webFormPart's model.
            if (this.Object != null)
            {
                KBObject o = this.Object.GetKBObject(webFormPart.Model);
                properties.Add("Object", this.Object.ToString());
                if (o != null) properties.Add("ObjectName", o.Name);
            }
            // The ampersand is plain here, not "&amp;", because these values go into a dictionary
            // instead of being written into markup text.
            properties.Add("Axes", string.Format("&{0}", GetVariableNameFromId("Axes")));
            properties.Add("DragAndDropData", string.Format("&{0}", GetVariableNameFromId("DragAndDropData")));
            properties.Add("FilterChangedData", string.Format("&{0}", GetVariableNameFromId("FilterChangedData")));
            properties.Add("ItemClickData", string.Format("&{0}", GetVariableNameFromId("ItemClickData")));
            properties.Add("ItemCollapseData", string.Format("&{0}", GetVariableNameFromId("ItemCollapseData")));
            properties.Add("ItemDoubleClickData", string.Format("&{0}", GetVariableNameFromId("ItemDoubleClickData")));
            properties.Add("ItemExpandData", string.Format("&{0}", GetVariableNameFromId("ItemExpandData")));
            properties.Add("Parameters", string.Format("&{0}", GetVariableNameFromId("Parameters")));

            // These use the short renderer codes, so JavaScript is stored as "htmlandjs" here but
            // written as "JavaScript" in the markup.
            properties.Add("PreferredRendererForQueryViewerCharts", GetValueForQueryRenderEnumAbstract(PreferredRendererForQueryViewerCharts));
            properties.Add("PreferredRendererForQueryViewerPivotsAndTables", GetValueForQueryRenderEnumAbstract(PreferredRendererForQueryViewerPivotsAndTables));

            properties.Add("XAxisLabels", XAxisLabels.ToString());

            // The dictionary stores compact chart names such as "StackedColumn3D", where the
            // markup writes display text like "Stacked column 3D"; a chart type matching no case
            // adds no ChartType key.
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
                    properties.Add("ChartType", "Column &amp; Line");
                    break;
                case ChartTypeEnum.Column3DLine:
                    properties.Add("ChartType", "Column 3D &amp; Line");
                    break;
            }

            // Stores the enum member name for each selector choice; any other value adds no
            // ShowAxesSelectors key.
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


            // Uses the same "Columns" and "Rows" values as the markup, and likewise adds no key
            // for other values.
            switch (ShowDataLabels)
            {
                case ShowDataLabelsEnum.ColumnsArea:
                    properties.Add("ShowDataLabelsIn", "Columns");
                    break;
                case ShowDataLabelsEnum.RowsArea:
                    properties.Add("ShowDataLabelsIn", "Rows");
                    break;
            }

            // Type is added last and always present, as its enum member name.
            properties.Add("Type", Type.ToString());
            return properties;
        }

        // Maps a renderer choice to the short code used in the dictionary. Only AdobeFlashPlayer
        // gets "flash"; JavaScript and any other value, including one outside the enum, fall
        // through to "htmlandjs".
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

        // Same mapping as the method above, but it returns the names used in the markup
        // attributes. Anything other than AdobeFlashPlayer, including an out-of-range value,
        // yields "JavaScript".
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

        // Yields one form variable for each of the ten VariableDef ids. As an iterator it does no
        // work until enumerated, and each variable is created and typed only as the caller reaches
        // it. The second FormVariable argument is the id that the VariableDef attributes and
        // GetVariableNameFromId also use, so the three must stay in step.
        IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varParts)
        {
            // The as-cast gives null when the part belongs to anything other than a WebPanel; the
            // first access to p.Variables then throws a NullReferenceException on the first
            // MoveNext, not at the call.
            WebPanel p = varParts.KBObject as WebPanel;
            Variable varTemp;

            // Each variable is built against the panel's own variable collection, and ParseInto
            // then sets its type from the named data type in the panel's model.
            varTemp = new Variable(p.Variables);
            DataType.ParseInto(p.Model, "QueryViewerDragAndDropData", varTemp);
            yield return new FormVariable(varTemp, "DragAndDropData");

            varTemp = new Variable(p.Variables);
            DataType.ParseInto(p.Model, "QueryViewerItemExpandData", varTemp);
            yield return new FormVariable(varTemp, "ItemExpandData");

            varTemp = new Variable(p.Variables);
            DataType.ParseInto(p.Model, "QueryViewerItemCollapseData", varTemp);
            yield return new FormVariable(varTemp, "ItemCollapseData");

            varTemp = new Variable(p.Variables);
            DataType.ParseInto(p.Model, "QueryViewerFilterChangedData", varTemp);
            yield return new FormVariable(varTemp, "FilterChangedData");

            varTemp = new Variable(p.Variables);
            DataType.ParseInto(p.Model, "QueryViewerItemClickData", varTemp);
            yield return new FormVariable(varTemp, "ItemClickData");

            varTemp = new Variable(p.Variables);
            DataType.ParseInto(p.Model, "QueryViewerItemDoubleClickData", varTemp);
            yield return new FormVariable(varTemp, "ItemDoubleClickData");

            varTemp = new Variable(p.Variables);
            DataType.ParseInto(p.Model, "QueryViewerAxes", varTemp);
            yield return new FormVariable(varTemp, "Axes");

            varTemp = new Variable(p.Variables);
            // The dotted name selects the Axis member of the QueryViewerAxes type, giving a
            // single-axis variable alongside the collection; Parameter below is built the same way
            // from QueryViewerParameters.
            DataType.ParseInto(p.Model, "QueryViewerAxes.Axis", varTemp);
            yield return new FormVariable(varTemp, "Axis");

            varTemp = new Variable(p.Variables);
            DataType.ParseInto(p.Model, "QueryViewerParameters", varTemp);
            yield return new FormVariable(varTemp, "Parameters");

            varTemp = new Variable(p.Variables);
            DataType.ParseInto(p.Model, "QueryViewerParameters.Parameter", varTemp);
            yield return new FormVariable(varTemp, "Parameter");
        }

        #region INodeIsVisibleProperty Members

        // Only ChartType is ever hidden, and only when the property bag's Type is PivotTable or
        // Table; for example, Type set to Table makes this return false for ChartType, while every
        // other property name returns true.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Type is read from the property bag that is passed in, not from this node, so the
            // answer reflects the bag being edited.
            if (propertyName == "ChartType")
            {
                if (propertyBag.GetPropertyValue<TypeEnum>("Type") == TypeEnum.PivotTable)
                    return false;
                if (propertyBag.GetPropertyValue<TypeEnum>("Type") == TypeEnum.Table)
                    return false;
            }
            // Reached for every other property, and for ChartType under any other Type value.
            return true;
        }

        #endregion



        // Returns a fixed help page number for this node type.
        public override int GetHelpPageId()
        {
            return 20183;
        }
    }
}
